/*
 * Converts between DateTime values, "yyyy-MM-dd HH:mm:ss" strings and seconds counted from a fixed
 * local epoch of 2000-01-01 00:00:00. CTTime and CTimeProcess are lazily created singletons:
 * Instance builds the object on first use and Destroy clears it, so the next access makes a fresh
 * one. The seconds conversions and GetLeftTime rebuild the same epoch on every call and compare
 * against DateTime.Now, so their results follow the device clock.
 */
using UnityEngine;

public class CTTime
{
    /// <summary>
    /// The epoch used by every seconds and milliseconds conversion in CTTime; changing it changes
    /// every value those methods produce or read.
    /// </summary>
    int m_nTiSecBaseYear = 2000;
    int m_nTiSecBaseMonth = 1;
    int m_nTiSecBaseDay = 1;
    public static CTTime Instance
    {
        get
        {
            if (m_Instance == null)
            {
                m_Instance = new CTTime();
            }
            return m_Instance;
        }
    }

    public static void Destroy()
    {
        m_Instance = null;
    }
    public CTTime()
    {

    }

    /// <summary>
    /// Positive when dt1 is later than dt2; for example, dt1 one second after dt2 gives 1000.
    /// </summary>
    public double GetTimeSpan(System.DateTime dt1, System.DateTime dt2)
    {
        System.TimeSpan span = dt1 - dt2;

        return span.TotalMilliseconds;
    }

    //获取数据，字符串形式
    public string GetDataCharByDT(System.DateTime dt)
    {
        // Builds the string piece by piece and adds a "0" before any month, day, hour, minute or
        // second below 10, so 2024-03-05 07:08:09 keeps a fixed width; the year is not padded.
        string strRet = string.Empty;
        strRet = strRet + dt.Year;
        strRet += "-";
        if (dt.Month < 10)
        {
            strRet += 0;
            strRet += dt.Month;
        }
        else
        {
            strRet += dt.Month;
        }
        strRet += "-";
        if (dt.Day < 10)
        {
            strRet += 0;
            strRet += dt.Day;
        }
        else
        {
            strRet += dt.Day;
        }
        strRet += " ";
        if (dt.Hour < 10)
        {
            strRet += 0;
            strRet += dt.Hour;
        }
        else
        {
            strRet += dt.Hour;
        }
        strRet += ":";
        if (dt.Minute < 10)
        {
            strRet += 0;
            strRet += dt.Minute;
        }
        else
        {
            strRet += dt.Minute;
        }
        strRet += ":";
        if (dt.Second < 10)
        {
            strRet += 0;
            strRet += dt.Second;
        }
        else
        {
            strRet += dt.Second;
        }

        return strRet;
    }


    public string GetCurDataChar()
    {
        return GetDataCharByDT(System.DateTime.Now);
    }

    public System.DateTime GetDTByDataChar(string strDate)
    {
        // Only 19-character strings are parsed, by fixed offsets that skip positions 4, 7, 10, 13
        // and 16 without checking the separators there; any other length yields DateTime.MinValue.
        if (strDate.Length == 19)
        {
            string strYear = strDate.Substring(0, 4);
            string strMonth = strDate.Substring(5, 2);
            string strDay = strDate.Substring(8, 2);

            string strHour = strDate.Substring(11, 2);
            string strMinute = strDate.Substring(14, 2);
            string strSec = strDate.Substring(17, 2);
            // Non-digit fields make Int32.Parse throw, and out-of-range parts such as month 13
            // make the DateTime constructor throw.
            System.DateTime dt = new System.DateTime(System.Int32.Parse(strYear),
                System.Int32.Parse(strMonth), System.Int32.Parse(strDay), System.Int32.Parse(strHour), System.Int32.Parse(strMinute), System.Int32.Parse(strSec));

            return dt;
        }

        return System.DateTime.MinValue;
    }

    //是否为闰年
    public bool IsLeapYear(int nYear)
    {
        // && binds tighter than ||, so this reads (divisible by 4 and not by 100) or divisible by
        // 400: 2024 and 2000 are leap years, 1900 is not.
        return nYear % 4 == 0 && nYear % 100 != 0 || nYear % 400 == 0;
    }

    public int GetDays(int nYear, int nMonth)
    {
        // Years outside 2000–3000 and months outside 1–12 return 0 instead of a day count; for
        // example, GetDays(2024, 2) returns 29 and GetDays(2023, 2) returns 28.
        if(nYear < 2000 || nYear > 3000)
        {
            return 0;
        }

        if (nMonth < 1 || nMonth > 12)
        {
            return 0;
        }

        switch (nMonth)
        {
            case 1:
            case 3:
            case 5:
            case 7:
            case 8:
            case 10:
            case 12:
                return 31;
            case 4:
            case 6:
            case 9:
            case 11:
                return 30;
            case 2:

                if (IsLeapYear(nYear))
                {
                    return 29;
                }

                return 28;
            default:
                break;
        }

        return 0;
    }

    public double GetCurTiMS()
    {
        System.DateTime dtBase = new System.DateTime(m_nTiSecBaseYear, m_nTiSecBaseMonth, m_nTiSecBaseDay);
        System.TimeSpan tspan = System.DateTime.Now - dtBase;

        return tspan.TotalMilliseconds;
    }

    public double GetCurTiSec()
    {
        System.DateTime dtBase = new System.DateTime(m_nTiSecBaseYear, m_nTiSecBaseMonth, m_nTiSecBaseDay);
        System.TimeSpan tspan = System.DateTime.Now - dtBase;

        return tspan.TotalSeconds;
    }

    /// <summary>
    /// Inverse of GetTiSecByDT: 86400 seconds maps to 2000-01-02 00:00:00, and negative values give
    /// times before the epoch.
    /// </summary>
    public System.DateTime GetDTByTiSec(double sec)
    {

        System.TimeSpan resultTs = System.TimeSpan.FromSeconds(sec);
        System.DateTime dtBase = new System.DateTime(m_nTiSecBaseYear, m_nTiSecBaseMonth, m_nTiSecBaseDay);

        dtBase = dtBase + resultTs;

        return dtBase;
    }

    public double GetTiSecByDT(System.DateTime dt)
    {
        System.DateTime dtBase = new System.DateTime(m_nTiSecBaseYear, m_nTiSecBaseMonth, m_nTiSecBaseDay);
        System.TimeSpan tspan = dt - dtBase;
        return tspan.TotalSeconds;
    }

    public double GetTiSecByDateChar(string strDate)
    {
        // An empty string returns 0, the epoch itself; a non-empty string of the wrong length goes
        // through DateTime.MinValue and so returns a large negative count.
        if (strDate.Length == 0)
        {
            return 0;
        }

        System.DateTime dt = GetDTByDataChar(strDate);

        return GetTiSecByDT(dt);
    }

    public string GetDateCharByTiSec(double sec)
    {
        System.DateTime dt = GetDTByTiSec(sec);

        return GetDataCharByDT(dt);
    }

    //获取剩余时间
    public System.TimeSpan GetLeftTime(int nStartSec, int nSpan)
    {
        // The deadline is epoch + nStartSec + nSpan seconds, with the sum taken in int; the
        // remaining time is clamped, so a deadline already passed returns zero and never a
        // negative span.
        System.DateTime dt = GetDTByTiSec(nStartSec + nSpan);

        System.TimeSpan timespan = dt - System.DateTime.Now;
        System.TimeSpan tsZero = System.TimeSpan.FromSeconds(0);

        if(timespan < tsZero)
        {
            return tsZero;
        }

        return timespan;
    }

    public string GetHHMMSSTime(int nSec)
    {
        string strRet = string.Empty;
        // Hours are not wrapped at 24: 3725 gives 01:02:05 and 90000 gives 25:00:00.
        int nHour = nSec / 3600;
        int nMin = (nSec % 3600) / 60;
        int nSecond = (nSec % 3600) % 60;

        strRet = string.Format("{0:00}:{1:00}:{2:00}", nHour, nMin, nSecond);

        return strRet;
    }
    public string GetChsTime(int nSec)
    {
        string strHour = "小时";
        string strMin = "分";
        string strSec = "秒";
        int nHour = nSec / 3600;
        int nMin = (nSec % 3600) / 60;
        int nSecond = (nSec % 3600) % 60;

        string strRet = string.Empty;
        // Each part is appended with its unit only when it is above zero, so 3605 yields 1小时5秒 and
        // 0 yields an empty string.
        strRet	+=  nHour > 0	? nHour	+ strHour	: string.Empty;
        strRet	+=  nMin  > 0	? nMin	+ strMin	: string.Empty;
        strRet  += nSecond > 0 ? nSecond + strSec : string.Empty;


        return strRet;
    }
    private static CTTime m_Instance;
}

/// <summary>
/// A second singleton with the same epoch written into each method; its constructor is private, so
/// Instance is the only way to create it.
/// </summary>
class CTimeProcess
{
    private CTimeProcess()
    {

    }

    public static CTimeProcess Instance
    {
        get
        {
            if (m_Instance == null)
            {
                m_Instance = new CTimeProcess();
            }
            return m_Instance;
        }
    }

    public static void Destroy()
    {
        m_Instance = null;
    }


    //获取当前时间的秒数
    public System.TimeSpan GetTiSec()
    {
        System.DateTime dtBase = new System.DateTime(2000, 1, 1);
        return System.DateTime.Now - dtBase;
    }

    public System.DateTime GetTiTime(int Sec)
    {
        
        System.TimeSpan resultTs = System.TimeSpan.FromSeconds(Sec);
        System.DateTime dtBase = new System.DateTime(2000, 1, 1);

        dtBase = dtBase + resultTs;
        
        return dtBase;
    }

    //获取剩余时间
    public System.TimeSpan GetLeftTime(int nStartSec, int nSpan)
    {
        // Same computation as CTTime.GetLeftTime, with a passed deadline clamped to zero.
        System.DateTime dt = GetTiTime(nStartSec + nSpan);

        
        System.TimeSpan timespan = dt - System.DateTime.Now;
        
        System.TimeSpan tsZero = System.TimeSpan.FromSeconds(0);
        if (timespan < tsZero)
        {
            return tsZero;
        }

        return timespan;
    }
    private static CTimeProcess m_Instance;
}
