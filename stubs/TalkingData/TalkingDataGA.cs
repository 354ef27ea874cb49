// Stands in for the TalkingData game analytics plugin: it only logs what it is given.
using System.Collections.Generic;
using UnityEngine;

public class TalkingDataGA
{
    public static void OnEvent(string strName, Dictionary<string, object> dic)
    {
        string str = "TalkingDataGA.OnEvent " + strName;
        foreach (KeyValuePair<string, object> kv in dic)
        {
            str += " " + kv.Key + "=" + kv.Value;
        }
        Debug.Log(str);
    }

    public static void SetVerboseLogDisabled()
    {
        Debug.Log("TalkingDataGA.SetVerboseLogDisabled");
    }
}
