// Stands in for the project's TalkingData analytics wrapper: it only logs what it is given.
using UnityEngine;

public class TalkingData
{
    static TalkingData m_Instance;

    public static TalkingData Instance
    {
        get
        {
            if (m_Instance == null)
            {
                m_Instance = new TalkingData();
            }
            return m_Instance;
        }
    }

    static void Log(string str)
    {
        Debug.Log("TalkingData " + str);
    }


    public void OnInit()
    {
        Log("OnInit");
    }

    public void OnUpdate()
    {
    }

    public void OnEnd()
    {
        Log("OnEnd");
    }

    public void OnDestroy()
    {
        Log("OnDestroy");
    }

    public void SetAccount(string strAccount)
    {
        Log("SetAccount " + strAccount);
    }

    public void RegAccount(string strName)
    {
        Log("RegAccount " + strName);
    }

    public void SetLevel(int nLevel)
    {
        Log("SetLevel " + nLevel);
    }

    public void MissionStart(string strMission)
    {
        Log("MissionStart " + strMission);
    }

    public void MissionComplated(string strMission)
    {
        Log("MissionComplated " + strMission);
    }

    public void MissionFailed(string strMission, string strCause)
    {
        Log("MissionFailed " + strMission + " " + strCause);
    }

    public void OnReward(int nNum, string strReason)
    {
        Log("OnReward " + nNum + " " + strReason);
    }

    public void OnPurchase(string strItem, int nNum, int nPrice)
    {
        Log("OnPurchase " + strItem + " " + nNum + " " + nPrice);
    }
}
