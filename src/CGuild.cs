/*
 * Client-side model of one guild. Its header fields come from a network message or a serialized
 * data record, and it also keeps a member roster, a bounded log and ten quest counters. LoadData
 * is the update path: after refreshing fields it redraws the open alliance UI when this is the
 * player's guild, or otherwise records this guild's ID as the player's guild, and then notifies
 * m_dlg listeners. Quest completion is passed on through m_pdgQuestDone. Members are held in a
 * dictionary for lookup plus a list that keeps insertion order for index access.
 */
using UnityEngine;
using System.Collections.Generic;

//  工会

public class CGuild : ISynAtomComp
{

    //  对应工会成员的类
    public class ST_MemberInfo
    {
        public int nPlayerID;
        public int nLev;
        public string strName;
        public int nStep;
        public int nType;
        public int nArmyID;
    }

    private const int g_nMaxLogCount = 30;
    public delegate void OnGuildChg();
    public OnGuildChg m_dlg = null; //回调       

    public enum EM_GuildStep
    {
        EM_GuildStep_Null = 0,
        EM_GuildStep_President = 1,
        EM_GuildStep_Vicechairman = 2,
        EM_GuildStep_Normal = 3,
    } 
    
    public enum EM_MemberType
    {
        Member = 0,
        Apply = 1,
    }
    public enum EM_GuildQuestType
    {
        EM_GuildQuestType_NUll = 0,
        EM_GuildQuestType_Gold,
        EM_GuildQuestType_Strenth,
        EM_GuildQuestType_Instance01,
        EM_GuildQuestType_Instance02,
        EM_GuildQuestType_Instance03,
        EM_GuildQuestType_WinPoint,
        EM_GuildQuestType_Max,
    }
    
    //  构造器
    public CGuild(CTMsg msg)
        : base(msg.GetInt("ID"), (int)EM_SAtomCompRTTI.EM_SACRTTI_Guild)
    {
        // 用 cmsg 为数据赋值
        this.m_nID = msg.GetInt("ID");
        // This constructor builds the guild from a message without a backing data record, and
        // CurPoint, Rank and Icon stay zero on this path.
        this.m_strName = msg.GetString("Name");
        this.m_nLev = msg.GetInt("Lev");
        this.m_nExp = msg.GetInt("Exp");
        this.m_bVerify = msg.GetInt("Verify") == 0 ? false : true;
        this.m_strRecruitInfo = msg.GetString("RecruitInfo");
        this.m_strNotice = msg.GetString("Notice");
        this.m_nHostility = msg.GetInt("Hostility");
        this.m_nIntegral = msg.GetInt("Integral");
        this.m_strCreateTime = msg.GetString("CreateTime");
        this.m_nWinPoint = msg.GetInt("WinPoint");

        // The array already exists from its field initializer, so all ten slots are filled from
        // the keys QuestVar[0] to QuestVar[9].
        for (int i = 0; i < m_arryQuestVar.Length; i++)
        {
            m_arryQuestVar[i] = msg.GetInt("QuestVar[" + i + "]");
        }
    }

    //  构造器
    public CGuild(int nID)
        : base(nID, (int)EM_SAtomCompRTTI.EM_SACRTTI_Guild)
    {
        this.m_nID = nID;
        // This path only prepares an empty record; fields stay at their defaults until LoadData
        // parses data into it.
        m_pData = new CTData(20052, nID);
    }

    public override int LoadData(byte[] pData, int nSize)
    {
        int nRet = m_pData.LoadData(pData, nSize);

        this.m_nID = m_pData.GetInt("ID");
        this.m_strName = m_pData.GetString("Name");
        this.m_nLev = m_pData.GetInt("Lev");
        this.m_nExp = m_pData.GetInt("Exp");
        this.m_bVerify = m_pData.GetInt("Verify") == 0 ? false : true;
        this.m_strRecruitInfo = m_pData.GetString("RecruitInfo");
        this.m_strNotice = m_pData.GetString("Notice");
        this.m_nHostility = m_pData.GetInt("Hostility");
        this.m_nIntegral = m_pData.GetInt("Integral");
        this.m_strCreateTime = m_pData.GetString("CreateTime");
        this.m_nWinPoint = m_pData.GetInt("WinPoint");
        this.m_nCurPoint = m_pData.GetInt("CurPoint");
        this.m_nRank = m_pData.GetInt("Rank");
        this.m_nIcon = m_pData.GetInt("Icon");
        for (int i = 0; i < m_arryQuestVar.Length; i++)
        {
            // Each slot ends up equal to the record's value; the comparison only skips writes that
            // would not change anything.
            if (m_arryQuestVar[i] != m_pData.GetInt("QuestVar[" + i + "]"))
                m_arryQuestVar[i] = m_pData.GetInt("QuestVar[" + i + "]");
        }

        // When this is the player's guild, the alliance panel is redrawn if it is open; otherwise
        // the player's guild ID is overwritten with this guild's ID.
        if (m_nID == CPlayer.Instance.m_info.nGuildID)
        {
            CUIBase alliance = CUIManager.Instance.GetUI(CClientPreload_UI.UIIdentity.UIIdentity_UIAlliance);
            if (alliance != null)
            {
                alliance.GetObj().GetComponent<CUIAlliance>().RefreshUI(CUIAlliance.AlliancePanel.ALLIANCE_Create);

            }
        }
        else
        {
            CPlayer.Instance.m_info.nGuildID = m_nID;
        }

        // Listeners run after the fields and the UI are updated, so they read the new values.
        if (m_dlg != null)
        {
            m_dlg();
        }
        return nRet;
    }

    //  注册监听回调
    public void RegGuildDlg(OnGuildChg dlg)
    {
        // Delegates are multicast, so registering the same handler twice makes it run twice, and
        // each unregister removes one copy.
        m_dlg += dlg;
    }

	//  反注册监听回调
    public void UnRegGuidlDlg(OnGuildChg dlg)
    {
        m_dlg -= dlg;
    }

    /// <summary>
    /// No sub-component type is handled. Every RTTI value reaches the default branch, which passes
    /// false to CTCheck.CHECK, and null is returned.
    /// </summary>
    public override ISynAtomComp SASCCreator(int nRTTI, int id)
    {
        ISynAtomComp cpt = null;
        EM_SAtomCompRTTI rtti = (EM_SAtomCompRTTI)nRTTI;
        switch (rtti)
        {
            default:
                CTCheck.CHECK(false);
                break;
        }

        return cpt;
    }

    //  重写 OnPostDelSubComp
    public override void OnPostDelSubComp(int nRTTI, int id)
    {
        // As in SASCCreator, every RTTI value falls to the default branch.
        EM_SAtomCompRTTI rtti = (EM_SAtomCompRTTI)nRTTI;
        switch (rtti)
        {
            default:
                CTCheck.CHECK(false);
                break;
        }
    }

    public int ID
    {
        get
        {
            return m_nID;
        }
    }

    public string Name
    {
        get
        {
            return m_strName;
        }
    }
    
	public int Lev
    {
        get
        {
            return m_nLev;
        }
    }
    
	public int Exp
    {
        get
        {
            return m_nExp;
        }
    }
    
	public bool Verify
    {
        get
        {
            return m_bVerify;
        }
    }

    public string RecruitInfo
    {
        get
        {
            return m_strRecruitInfo;
        }
    }

    public string Notice
    {
        get
        {
            return m_strNotice;
        }
    }  
    
	public int Hostility
    {
        get
        {
            return m_nHostility;
        }
    }

    public int Integral
    {
        get
        {
            return m_nIntegral;
        }
    }
    
	public string CreateTime
    {
        get
        {
            return m_strCreateTime;
        }
    }
    
	public int WinPoint
    {
        get
        {
            return m_nWinPoint;
        }
    }

    public int CurPoint
    {
        get
        {
            return m_nCurPoint;
        }
    }
    
	public int Rank
    {
        get
        {
            return m_nRank;
        }
    }
    
	public int nIcon
    {
        get
        {
            return m_nIcon;
        }
    }

    /// <summary>
    /// A player ID that is already present keeps its existing info and the new object is ignored;
    /// new IDs are appended to the ordered list.
    /// </summary>
    public void AddMemberInfo(CGuild.ST_MemberInfo member)
    {
        CGuild.ST_MemberInfo memberFind = null;
        if (!m_mPlayerInfo.TryGetValue(member.nPlayerID, out memberFind))
        {
            m_mPlayerInfo.Add(member.nPlayerID, member);
            m_listPlayerID.Add(member.nPlayerID);
        }
    }

    public CGuild.ST_MemberInfo GetMemberInfo(int nPlayerID)
    {
        CGuild.ST_MemberInfo memberFind = null;
        if (m_mPlayerInfo.TryGetValue(nPlayerID, out memberFind))
        {
            return memberFind;
        }
        return null;
    }

    /// <summary>
    /// Removing from both stores keeps lookups and index order consistent, and an unknown ID is
    /// ignored by both.
    /// </summary>
    public void RemoveMember(int nPlayerID)
    {
        m_mPlayerInfo.Remove(nPlayerID);
        m_listPlayerID.Remove(nPlayerID);
    }
    
    /// <summary>
    /// This count includes applicants as well as members; GetRealMemberCount counts members only.
    /// </summary>
    public int GetMemberCount()
    {
        return m_mPlayerInfo.Count;
    }

    // 获取在工会里玩家的数量
    public int GetRealMemberCount()
    {
        int count = 0;
        foreach (int id in m_mPlayerInfo.Keys)
        {
            if (m_mPlayerInfo[id].nType == (int)EM_MemberType.Member)
            {
                count++;
            }
        }
        return count;
    }

    // 获取具体职级的成员
    public int getMemberCountByStep(EM_GuildStep step)
    {
        // Only entries of type Member whose nStep equals step are counted, so applicants never
        // count toward a rank.
        int count = 0;
        foreach (int id in m_mPlayerInfo.Keys)
        {
            if (m_mPlayerInfo[id].nType == (int)EM_MemberType.Member && m_mPlayerInfo[id].nStep == (int)step)
            {
                count++;
            }
        }
        return count;
    }

    /// <summary>
    /// nIndx follows the insertion order of AddMemberInfo, and an index outside 0 to count-1 makes
    /// the List indexer throw.
    /// </summary>
    public CGuild.ST_MemberInfo GetMemberInfoByIndx(int nIndx)
    {
        return GetMemberInfo(m_listPlayerID[nIndx]);
    }

    /// <summary>
    /// At most 30 entries are kept. With 30 stored, adding one dequeues the oldest first, so the
    /// count stays 30.
    /// </summary>
    public void AddLog(string strLog)
    {
        if (m_Log.Count >= CGuild.g_nMaxLogCount)
        {
            m_Log.Dequeue();
        }
        m_Log.Enqueue(strLog);
        Debug.Log("CGuild.AddLog log = " + strLog);
    }

    /// <summary>
    /// Returns a copy of the log, ordered oldest to newest.
    /// </summary>
    public string[] GetLogArry()
    {
        return m_Log.ToArray();
    }

    /// <summary>
    /// nType indexes the ten-slot array, so valid values are 0 to 9.
    /// </summary>
    public int GetQuestVar(int nType)
    {
        return m_arryQuestVar[nType];
    }

    public delegate void OnQuestDone(int nType);
    public OnQuestDone m_pdgQuestDone = null;
    public void RegistQuestDone(OnQuestDone pdg)
    {
        m_pdgQuestDone += pdg;
    }

    public void UnRegistQuestDone(OnQuestDone pdg)
    {
        m_pdgQuestDone -= pdg;
    }

    /// <summary>
    /// This only notifies listeners; no quest counter is changed here.
    /// </summary>
    public void DoneQuest(int nType)
    {
        if (m_pdgQuestDone != null)
        {
            m_pdgQuestDone(nType);
        }
    }
        
	#region protected
    protected int m_nID; //>- 工会ID
    protected string m_strName; //>- 工会名
    protected int m_nLev; //>- 工会等级
    protected int m_nExp; //>- 工会经验值
    protected bool m_bVerify;//>- 是否审核
    protected string m_strRecruitInfo; //>- 招募公告
    protected string m_strNotice; //>- 宣言
    protected int m_nHostility;//>- 敌对度
    protected int m_nIntegral; //>- 工会积分
    protected string m_strCreateTime; //>- 创建时间
    protected int m_nWinPoint; //>- 胜利点数
    protected int m_nCurPoint; //>- 当前声望
    protected int m_nRank; //>- 排名
    protected int m_nIcon;
    protected CTData m_pData;           // CDBData 对象 用来封装数据
    /// <summary>
    /// Ten quest counters, filled from QuestVar[0] to QuestVar[9].
    /// </summary>
    protected int[] m_arryQuestVar = new int[10];
    /// <summary>
    /// Player IDs in insertion order, kept in step with m_mPlayerInfo for index lookups.
    /// </summary>
    protected List<int> m_listPlayerID = new List<int>();
    protected Dictionary<int, ST_MemberInfo> m_mPlayerInfo = new Dictionary<int, ST_MemberInfo>();
    protected Queue<string> m_Log = new Queue<string>();

	#endregion
}
