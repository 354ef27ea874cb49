// Stands in for the AnySDK user plugin: no account service is behind it, so nothing is supported and login signs nobody in.
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace anysdk
{
    public class AnySDKUser
    {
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
            Debug.Log("AnySDKUser.login: no account service, nobody signed in");
        }
    }
}
