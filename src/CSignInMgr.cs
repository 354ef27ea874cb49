using System.Collections.Generic;

/// <summary>
/// Daily sign-in records keyed by an integer date.
/// </summary>
public class CSignInMgr
{
    private static CSignInMgr m_Instance;

    public static CSignInMgr Instance
    {
        get
        {
            if (m_Instance == null)
            {
                m_Instance = new CSignInMgr();
            }
            return m_Instance;
        }

    }

    public static void Destroy()
    {
        m_Instance = null;
    }
    /// <summary>
    /// 每日签到信息
    /// </summary>
    private Dictionary<int, CSignInData> m_mSignIn = new Dictionary<int, CSignInData>();

    public class CSignInData
    {
        public int nItem; // 物品
        public int nNum;  // 数量
        public int nSignState; // 详细状态
        public int nVipLevel;  // 当天签到领VIP的  规则是 签领前一天里的奖励  不知一下
        public int nType;
    }  

    /// <summary>
    /// 添加一条签到日志
    /// </summary>
    public void AddSignInDetail(int nDate, CSignInData signIn)
    {
        CSignInData signInData = null;
        if (!m_mSignIn.TryGetValue(nDate , out signInData))
        {
            signInData = signIn;
            m_mSignIn.Add(nDate, signInData);
        }
        else
        {
            m_mSignIn[nDate] = signIn;
        }
    }

    /// <summary>
    /// 更新vip签到状态
    /// </summary>
    public void UpdateSignInDetail(int nDate)
    {
        // Records are keyed by the day before, so the lookup uses nDate - 1. If no record exists,
        // nothing is updated.
        nDate = nDate - 1;         // 历史数据，Key的数据为时间的前一天
        CSignInData signInData = null;
        if (m_mSignIn.TryGetValue(nDate , out signInData))
        {
            signInData.nSignState = 1;
        }
    }

    /// <summary>
    /// 获取对应日期的签到情况
    /// </summary>
    public CSignInData getSignInDetail(int nDate)
    {
        CSignInData signInData = null;
        m_mSignIn.TryGetValue(nDate, out signInData);
        return signInData;
    }

}
