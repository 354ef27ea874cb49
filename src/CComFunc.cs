/*
 * Static, stateless helpers for copying byte ranges, taking a file name from a path, rounding up,
 * formatting a countdown as its largest whole unit, converting days, hours and minutes to seconds,
 * and setting or testing bit flags.
 */
using UnityEngine;

public static class CComFunc {
    /// <summary>
    /// Copies the smallest of the requested size, the bytes left in the source and the room left in
    /// the target. Example: source length 10 from index 8, size 5, into a target of length 4 at
    /// index 1 gives min(2, 5) and then min(2, 3), so 2 bytes are copied. A zero or negative result
    /// copies nothing.
    /// </summary>
    public static void CopyByte(byte[] srcArry, int nSrcIdx, int nSrcSize, byte[] tgtArry, int nTgtIdx)
    {
        int SizeMin = Mathf.Min(srcArry.Length - nSrcIdx, nSrcSize);
        SizeMin = Mathf.Min(SizeMin, tgtArry.Length - nTgtIdx);

        for (int Idx = 0; Idx < SizeMin; Idx++)
        {
            tgtArry.SetValue(srcArry.GetValue(Idx + nSrcIdx), Idx + nTgtIdx);
        }
    }

    /// <summary>
    /// The result always has nSrcSize bytes; when the source has fewer from nSrcIdx, the tail stays
    /// zero.
    /// </summary>
    public static byte[] SubByte(byte[] srcArry, int nSrcIdx, int nSrcSize)
    {
        byte[] desArry = new byte[nSrcSize];
        CopyByte(srcArry, nSrcIdx, nSrcSize, desArry, 0);
        return desArry;
    }

    /// <summary>
    /// Both separators are turned into backslashes only to find the last one. The substring is
    /// taken from the unchanged strPath, which has the same length, so the name keeps its original
    /// characters. With no separator the whole string is returned.
    /// </summary>
    public static string SplitFileName(string strPath)
    {
        string strResult = strPath;
        strResult = strResult.Replace("/", "\\");  

        int unLastIdx = strResult.LastIndexOf("\\");
        if (unLastIdx != -1)
        {
            strResult = strPath.Substring(unLastIdx + 1);
        }

        return strResult;
    }


    #region 数值处理
    /// <summary>
    /// Rounds toward positive infinity: 2.1 gives 3, 4.0 gives 4, and -2.7 gives -2, because
    /// casting to int truncates toward zero, which already rounds negatives up.
    /// </summary>
    public static int Celling(double fValue)
    {
        double fResult = fValue - (int)fValue;
        if (fResult != 0)
        {
            if (fValue > 0)
                return (int)(fValue + 1);
            else
                return (int)(fValue);
        }
        else
        {
            return (int)(fValue);
        }
    }
    #endregion


    #region 时间处理
    /// <summary>
    /// Only the largest whole unit is printed: 90000 seconds gives 1D, 3700 gives 1H and 125 gives
    /// 2M. Under a minute the seconds are rounded up with Celling, and a positive nSpan adds one
    /// more second first, so 59.3 gives 60S, or 61S with nSpan.
    /// </summary>
    public static string GetCountDownTime(double fTime, double nSpan = 0)
    {
        string CountDownTime = string.Empty;

        double fValue = fTime / (24f * 3600f);
        int nValue = (int)fValue;
        if (nValue > 0)
        {
            CountDownTime = CountDownTime + (int)(fValue) + "D";
            return CountDownTime;
        }

        fValue = fTime / (3600f);
        nValue = (int)fValue;
        if (nValue > 0)
        {
            CountDownTime = CountDownTime + (int)(fValue) + "H";
            return CountDownTime;
        }

        fValue = fTime / 60f;
        nValue = (int)fValue;
        if (nValue > 0)
        {
            CountDownTime = CountDownTime + (int)(fValue) + "M";
            return CountDownTime;
        }

        if (nSpan > 0)
        {
            CountDownTime = CountDownTime + Celling(fTime + 1f) + "S";
        }
        else
        {
            CountDownTime = CountDownTime + Celling(fTime) + "S";
        }

        return CountDownTime;
    }

    /// <summary>
    /// Example: 1 day, 2 hours, 3 minutes and 4 seconds give (26 * 60 + 3) * 60 + 4 = 93784.
    /// </summary>
    public static double GetSecondTime(double fDay, double fHour, double fMinite, double fSecond)
    {
        double fHourTime = fDay * 24 + fHour;
        double fMiniteTime = fHourTime * 60 + fMinite;
        return fMiniteTime * 60 + fSecond;
    }
    #endregion
    #region 标志位处理
    /// <summary>
    /// 测试是否全匹配
    /// a二进制 所有位标志位都为1
    /// </summary>
    public static bool HasFlag(int a, int b)
    {
        // Example: a = 0b1011 with b = 0b0011 gives true and with b = 0b0110 gives false; b = 0
        // always gives true.
        return ((a & b) == b);
    }
    /// <summary>
    /// Example: a = 0b0101 with b = 0b0011 becomes 0b0111 here and 0b0100 in ClsFlag.
    /// </summary>
    public static void SetFlag(ref int a, int b)
    {
        a = a | b;
    }
    public static void ClsFlag(ref int a, int b)
    {
        a = a & (~b);
    }
    #endregion

}
