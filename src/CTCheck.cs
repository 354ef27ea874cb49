/*
 * Runtime assertion helpers for Unity: each overload logs an error and pauses the editor through
 * Debug.Break when its condition is false, then returns either the condition or a caller-chosen
 * code.
 */
using UnityEngine;

public static class CTCheck
{
    public static bool CHECK(bool bCheck)
    {
        if(bCheck ==false)
        {
            Debug.LogError("CHECK ERROR!");
            Debug.Break();
        }
        return bCheck;
    }

    public static bool CHECK(bool bCheck, string szError)
    {
        if (bCheck == false)
        {
            Debug.LogError("[ERROR]:" + szError);
            Debug.Break();
        }
        return bCheck;
    }

    /// <summary>
    /// Returns nError whether or not the check passes; only the logging depends on bCheck.
    /// </summary>
    public static int CHECKT(bool bCheck, int nError)
    {
        if (bCheck == false)
        {
            Debug.LogError("CHECK ERROR!");
            Debug.Break();
        }
        return nError;
    }

    public static int CHECKT(bool bCheck, string szError, int nError)
    {
        if (bCheck == false)
        {
            Debug.LogError("[ERROR]:" + szError);
            Debug.Break();
        }
        return nError;
    }
}
