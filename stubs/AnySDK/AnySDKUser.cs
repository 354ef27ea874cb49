// Stands in for the AnySDK user plugin, the channel's sign-in service: nothing else is supported; login signs in the
// service's account (s_strAccount) and answers, a frame later, through the listener the game registers, with a token
// made from the account.
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace anysdk
{
    public enum UserActionResultCode
    {
        kInitSuccess = 0,
        kInitFail,
        kLoginSuccess,
        kLoginNetworkError,
        kLoginNoNeed,
        kLoginFail,
        kLoginCancel,
        kLogoutSuccess,
        kLogoutFail,
    }

    public delegate void UserActionListener(UserActionResultCode code, string msg);

    public class AnySDKUser
    {
        // the account that the service signs in; the token it answers with is "sid-" + the account
        public static string s_strAccount = "player01";
        static UserActionListener s_listener;

        public static void setListener(UserActionListener listener)
        {
            s_listener = listener;
        }

        public static bool isSupportFunction(string strFunc)
        {
            return false;
        }

        public static void callFunction(string strFunc)
        {
            Debug.Log("AnySDKUser.callFunction " + strFunc);
        }

        public static void callFunction(string strFunc, ArrayList list)
        {
            Debug.Log("AnySDKUser.callFunction " + strFunc + " (" + list.Count + " args)");
        }

        public static void callFunction(string strFunc, Dictionary<string, string> dic)
        {
            Debug.Log("AnySDKUser.callFunction " + strFunc + " (" + dic.Count + " args)");
        }

        public static void login()
        {
            Debug.Log("AnySDKUser.login: " + s_strAccount + " signed in");
            new GameObject("AnySDKUser").AddComponent<Answer>().m_strToken = "sid-" + s_strAccount;
        }

        class Answer : MonoBehaviour
        {
            public string m_strToken;

            void Update()
            {
                Destroy(gameObject);
                if (s_listener != null)
                {
                    s_listener(UserActionResultCode.kLoginSuccess, m_strToken);
                }
            }
        }
    }
}
