/*
 * Stores VIP experience and state per player, keyed by the current CPlayer instance's ID, so
 * CPlayer.Instance must exist before adding or updating.
 */
using System.Collections.Generic;

public class CVipMgr
{
    private static CVipMgr m_Instance;

    public static CVipMgr Instance
    {
        get
        {
            if (m_Instance == null)
            {
                m_Instance = new CVipMgr();
            }
            return m_Instance;
        }

    }

    public static void Destroy()
    {
        m_Instance = null;
    }
    /// <summary>
    /// vip签到信息
    /// </summary>
    private Dictionary<int, CVipData> m_mVip = new Dictionary<int, CVipData>();

    public class CVipData
    {
        public int nPlayerID;   // 建
        public int nExp;        // 当前经验
        public int[] nCurState;  // 详细状态
    }

    /// <summary>
    /// 登录时添加一条vip日志
    /// </summary>
    public void AddVipDetail(int nExp, int[] nCurState)
    {
        CVipData vipData = null;
        // Creates the record on the first call and overwrites experience and state afterwards; the
        // array reference is stored, not copied, so later changes by the caller show through.
        if (!m_mVip.TryGetValue(CPlayer.Instance.m_PlayerID, out vipData))
        {
            vipData = new CVipData();
            vipData.nPlayerID = CPlayer.Instance.m_PlayerID;
            vipData.nExp = nExp;
            vipData.nCurState = nCurState;
            m_mVip.Add(vipData.nPlayerID, vipData);
        }
        else
        {
            vipData.nExp = nExp;
            vipData.nCurState = nCurState;
        }
    }

    /// <summary>
    /// 更新vip签到状态
    /// </summary>
    /// <param name="nCurState"> 当前详细状态 </param>
    public void UpdateVipDetailState(int[] nCurState)
    {
        CVipData vipData = null;
        // Expects AddVipDetail to have created the current player's record first.
        m_mVip.TryGetValue(CPlayer.Instance.m_PlayerID , out vipData);
        vipData.nCurState = nCurState;
    }

    /// <summary>
    /// 获取玩家的vip详细信息
    /// </summary>
    public CVipData getVipDetail(int nPlayerID)
    {
        CVipData vipData = null;
        // Null when no record exists for that ID.
        m_mVip.TryGetValue(nPlayerID, out vipData);        
        return vipData;
    }

}
