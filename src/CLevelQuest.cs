/// <summary>
/// Singleton that turns quest-variable change events from CRoleQuest into level notifications, and
/// offers static getters for level status, stars, clear counts and chapter data. The constructor
/// subscribes to CRoleQuest.m_dlgtCdnValueChg, so listeners only hear changes once Instance has
/// been accessed; Destroy unsubscribes and clears every registered delegate. Each incoming change
/// goes to one of four per-type delegates. Types from QuestStatus up to, but not including,
/// QuestMax are also forwarded with their quest type to the user delegate. The static getters read
/// through CRoleQuest.QuestSet and do not need the instance.
/// </summary>
public class CLevelQuest
{
    /// <summary>
    /// Values map by declaration order: a stored status of 0 is Lock, 1 is UnLockAni, 2 is UnLock
    /// and 3 is MaxStar.
    /// </summary>
    public enum EM_QuestStatus
    {
        Lock,           //>-没有解锁
        UnLockAni,
        UnLock,         //>-已经解锁
        MaxStar,        //>-已获得最高星级
    };
    public delegate void dlgValueChg(int nIdx, int nValue);
    private dlgValueChg dlgStatusChg;
    private dlgValueChg dlgStarChg;
    private dlgValueChg dlgCountChg;
    private dlgValueChg dlgChapterStarChg;


	public delegate void dlgCdnValueChg(int idQuest, int nIdx, int nValue);
	private dlgCdnValueChg dlgForwardChg;	//>-转发使用者 用

    private CLevelQuest()
    {
        CRoleQuest.m_dlgtCdnValueChg += OnCdnValueChg;
    }

    private static CLevelQuest m_Instance = null;
	public static CLevelQuest Instance
	{
		get
		{
			if(m_Instance == null)
			{
				m_Instance = new CLevelQuest();
			}
			return m_Instance;
		}
	}
	
	public static void Destroy()
	{
        // Unsubscribing before dropping the reference stops the static CRoleQuest delegate from
        // keeping the old instance alive and calling into it.
        if (m_Instance != null)
            m_Instance.UnRegDelegate();
		m_Instance = null;
	}

    private void UnRegDelegate()
    {
        dlgStatusChg = null;
        dlgStarChg = null;
        dlgCountChg = null;
        dlgChapterStarChg = null;

		dlgForwardChg = null;	//>-转发使用者

        CRoleQuest.m_dlgtCdnValueChg -= OnCdnValueChg;
    }

    /// <summary>
    /// Values arrive as double and the int cast truncates them, so 2.9 reaches listeners as 2.
    /// </summary>
    private void OnCdnValueChg(int idQuest, int nIdx, double nValue)
    {
        switch ((QuestType)idQuest)
        {
            case QuestType.QuestStatus:
                if (dlgStatusChg != null)
                {
                    dlgStatusChg(nIdx, (int)nValue);
                }
                break;
            case QuestType.QuestStar:
                if (dlgStarChg != null)
                {
                    dlgStarChg(nIdx, (int)nValue);
                }
                break;
            case QuestType.QuestCount:
                if (dlgCountChg != null)
                {
                    dlgCountChg(nIdx, (int)nValue);
                }
                break;
            case QuestType.QuestChapterStar:
                if (dlgChapterStarChg != null)
                {
                    dlgChapterStarChg(nIdx, (int)nValue);
                }
                break;
            default:
                break;
        }

		//转发
		if((int)QuestType.QuestStatus <= idQuest && idQuest < (int)QuestType.QuestMax)
		{
			// Forwarding is separate from the switch above, so a type with its own delegate is
			// reported to both.
			if(dlgForwardChg != null)
			{
				dlgForwardChg(idQuest, nIdx, (int)nValue);
			
			}
		}
    }

    public void RegQuestStatusDlg(dlgValueChg dlg)
    {
        dlgStatusChg += dlg;
    }

    public void UnregQuestStatusDlg(dlgValueChg dlg)
    {
        dlgStatusChg -= dlg;
    }

    public void RegQuestStarDlg(dlgValueChg dlg)
    {
        dlgStarChg += dlg;
    }

    public void UnregQuestStarDlg(dlgValueChg dlg)
    {
        dlgStarChg -= dlg;
    }

    public void RegQuestCountDlg(dlgValueChg dlg)
    {
        dlgCountChg += dlg;
    }

    public void UnregQuestCountDlg(dlgValueChg dlg)
    {
        dlgCountChg -= dlg;
    }

    public void RegQuestChapterStarDlg(dlgValueChg dlg)
    {
        dlgChapterStarChg += dlg;
    }

    public void UnregQuestChapterStarDlg(dlgValueChg dlg)
    {
        dlgChapterStarChg -= dlg;
    }
	
	/// <summary>
	/// The user delegate also receives the quest type, because it hears every forwarded type.
	/// </summary>
	public void RegUesrDlg(dlgCdnValueChg dlg)
    {
		dlgForwardChg += dlg;
    }
	
	public void UnregUesrDlg(dlgCdnValueChg dlg)
    {
		dlgForwardChg -= dlg;
    }

    // 获得本关卡的状态
    public static EM_QuestStatus GetLevelStatusByLvID(int levelId)
    {
        CTBLInfo.LevelInfo levelInfo = CTBLInfo.Inst.GetLevelInfo(levelId);

        // This is the only by-level lookup that handles a missing level, which it reports as Lock.
        if (null == levelInfo)
            return EM_QuestStatus.Lock;

        return GetLevelStatus(levelInfo.nQuestIdx);
    }

    public static EM_QuestStatus GetLevelStatus(int questID)
    {
        double value1 = -1;
        CRoleQuest.QuestSet.GetQuestVar((int)QuestType.QuestStatus, questID, out value1);
        // The stored double is cast through int to the status enum.
        return (EM_QuestStatus)(int)value1;
    }
    // 获得本关卡星级
    public static int GetLevelStarByLvID(int levelId)
    {
        CTBLInfo.LevelInfo levelInfo = CTBLInfo.Inst.GetLevelInfo(levelId);

        return GetLevelStar(levelInfo.nQuestIdx);
    }
    public static int GetLevelStar(int questID)
    {
        double value1 = -1;
        CRoleQuest.QuestSet.GetQuestVar((int)QuestType.QuestStar, questID, out value1);
        return (int)value1;
    }
    // 获得本关卡通关次数
    public static int GetLevelCountByLvID(int levelId)
    {
        CTBLInfo.LevelInfo levelInfo = CTBLInfo.Inst.GetLevelInfo(levelId);

        return GetLevelCount(levelInfo.nQuestIdx);
    }
    public static int GetLevelCount(int questID)
    {
        double value1 = -1;
        CRoleQuest.QuestSet.GetQuestVar((int)QuestType.QuestCount, questID, out value1);
        return (int)value1;
    }
    // 获得本章节星级 章节ID == 关卡ID
    public static int GetLeveChapterStarByChapterID(int chapterId)
    {
        // The chapter ID is passed straight through as the quest ID.
        return GetLeveChapterStar(chapterId);
    }
    public static int GetLeveChapterStar(int questID)
    {
        double value1 = -1;
        CRoleQuest.QuestSet.GetQuestVar((int)QuestType.QuestChapterStar, questID, out value1);
        return (int)value1;
    }
    // 得到对应章节通关奖励状态
    public static int GetLeveChapterReward(int questID)
    {
        double value1 = -1;
        CRoleQuest.QuestSet.GetQuestVar((int)QuestType.QuestChapterReward, questID, out value1); 
        return (int)value1;
    }
}
