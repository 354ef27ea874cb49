// The game server stand-in's part of the chapter map, the PvE battle and the sweep (see GameServer.cs
// for how it is built): the levels a character's progress opens (the quest variables of CLevelQuest:
// level status, stars, attempts, chapter stars and chapter rewards), MsgBattle answered with the
// level's enemy corps (LevelList -> MonsterTeam -> Monster), the battle's result (MsgFightWinReq:
// money, experience, stamina, stars, the next level opened), the chapters' star rewards
// (MsgChapterAward) and sweeps (MsgSweep, with the level drop's fixed items), each refused as CReturnCode reports it when stamina,
// attempts, stars or VIP don't allow it.
using System.Collections.Generic;
using UnityEngine;

public partial class ServerCharacter
{
    // quest variables (CLevelQuest): by QuestType, by index
    public Dictionary<int, Dictionary<int, int>> m_mQuestVar = new Dictionary<int, Dictionary<int, int>>();
    // the level of the battle that MsgBattle asked for, until its result
    public int m_nBattleLevel;

    public int GetQuestVar(QuestType emType, int nIdx)
    {
        Dictionary<int, int> mVar;
        int nValue;
        return m_mQuestVar.TryGetValue((int)emType, out mVar) && mVar.TryGetValue(nIdx, out nValue) ? nValue : 0;
    }
}

static class BattleHandlers
{
    const int STATUS_UNLOCKANI = (int)CLevelQuest.EM_QuestStatus.UnLockAni;
    const int STATUS_UNLOCK = (int)CLevelQuest.EM_QuestStatus.UnLock;
    const int STATUS_MAXSTAR = (int)CLevelQuest.EM_QuestStatus.MaxStar;

    static void SetQuestVar(ServerSession s, QuestType emType, int nIdx, int nValue)
    {
        Dictionary<int, int> mVar;
        if (!s.Char.m_mQuestVar.TryGetValue((int)emType, out mVar))
        {
            mVar = new Dictionary<int, int>();
            s.Char.m_mQuestVar[(int)emType] = mVar;
        }
        mVar[nIdx] = nValue;
        CTMsg msg = new CTMsg("MsgQuestVarChg");
        msg.SetInt("idQuest", (int)emType);
        msg.SetInt("nIdx", nIdx);
        msg.SetFloat("fValue", nValue);
        s.Send(msg);
    }

    // The character's progress: a new one has the first level to open.
    [InitSync(44)]
    static void SyncLevels(ServerSession s)
    {
        ServerCharacter c = s.Char;
        if (c.m_mQuestVar.Count == 0)
        {
            c.m_mQuestVar[(int)QuestType.QuestStatus] = new Dictionary<int, int>();
            c.m_mQuestVar[(int)QuestType.QuestStatus][FirstLevel().nQuestIdx] = STATUS_UNLOCKANI;
        }
        foreach (KeyValuePair<int, Dictionary<int, int>> kv in c.m_mQuestVar)
        {
            foreach (KeyValuePair<int, int> var in new List<KeyValuePair<int, int>>(kv.Value))
            {
                SetQuestVar(s, (QuestType)kv.Key, var.Key, var.Value);
            }
        }
    }

    static CTBLInfo.LevelInfo FirstLevel()
    {
        return CTBLInfo.Inst.GetLevelInfo(Chapters()[0].LevelList[0]);
    }

    static List<CTBLInfo.ChapterInfo> Chapters()
    {
        List<CTBLInfo.ChapterInfo> list = new List<CTBLInfo.ChapterInfo>();
        for (int i = 0; CTBLInfo.Inst.GetChapterInfo(i) != null; i++)
        {
            list.Add(CTBLInfo.Inst.GetChapterInfo(i));
        }
        return list;
    }

    // A chapter's elite stars and rewards follow its normal ones by half the variables of the chapter
    // star quest (CUIChapterNew.GetQuestVarIdx).
    static int EliteOffset()
    {
        TextAsset quest = (TextAsset)Resources.Load("config/Quest/Quest_" + ((int)QuestType.QuestChapterStar).ToString("D4"), typeof(TextAsset));
        int nVar = 0;
        foreach (string strLine in quest.text.Split('\n'))
        {
            if (strLine.StartsWith("var"))
            {
                nVar++;
            }
        }
        return nVar / 2;
    }

    // The chapter and the list (normal or elite) that hold a level.
    static CTBLInfo.ChapterInfo ChapterOf(int nLevel, out bool bElite)
    {
        foreach (CTBLInfo.ChapterInfo chapter in Chapters())
        {
            if (System.Array.IndexOf(chapter.LevelList, nLevel) >= 0 || System.Array.IndexOf(chapter.LevelElite, nLevel) >= 0)
            {
                bElite = System.Array.IndexOf(chapter.LevelList, nLevel) < 0;
                return chapter;
            }
        }
        bElite = false;
        return null;
    }

    // A level's unlock animation played (CUIChapterNew): the level is open.
    [MsgValueHandler(ITMsgProc.ENUM_ResultType.ENUM_ResultType_QuestLockAni)]
    static void OnLockAni(ServerSession s, int nIdx)
    {
        if (s.Char.GetQuestVar(QuestType.QuestStatus, nIdx) == STATUS_UNLOCKANI)
        {
            SetQuestVar(s, QuestType.QuestStatus, nIdx, STATUS_UNLOCK);
        }
    }

    // Whether a level may be fought (bSweep: swept nCount times); else the code that refuses it.
    static int Check(ServerCharacter c, CTBLInfo.LevelInfo level, int nCount, bool bSweep)
    {
        if (level == null || c.GetQuestVar(QuestType.QuestStatus, level.nQuestIdx) < STATUS_UNLOCK)
        {
            return (int)CReturnCode.ExceptionCode.SweepError;
        }
        if (bSweep && CTBLInfo.Inst.GetVipConfig(c.m_nVipLev, nCount > 1 ? CTBLInfo.EM_VipModule.EM_VIP_SWEEPMULTIOPEN : CTBLInfo.EM_VipModule.EM_VIP_SWEEPOPEN).nParam != 1)
        {
            return (int)CReturnCode.ExceptionCode.SweepError;
        }
        if (bSweep && c.GetQuestVar(QuestType.QuestStar, level.nQuestIdx) != 3)
        {
            return (int)CReturnCode.ExceptionCode.StarInvalid;
        }
        if (c.m_nStamina < level.nStamina * nCount)
        {
            return (int)CReturnCode.ExceptionCode.StaminaInvalid;
        }
        if (c.GetQuestVar(QuestType.QuestCount, level.nQuestIdx) + nCount > level.nJoinCount)
        {
            return (int)CReturnCode.ExceptionCode.JionCountInvalid;
        }
        return 0;
    }

    // MsgBattle for a chapter level: the level's enemy corps and the enemy lord's skills.
    [MsgHandler("MsgBattle")]
    static void OnBattle(ServerSession s, CTMsg msg)
    {
        CTBLInfo.LevelInfo level = CTBLInfo.Inst.GetLevelInfo(msg.GetInt("LevelID"));
        int nCode = Check(s.Char, level, 1, false);
        if (nCode != 0)
        {
            LayoutHandlers.SendReturnCode(s, nCode);
            return;
        }
        s.Char.m_nBattleLevel = level.nID;
        CTMsg ask = new CTMsg("MsgBattleAsk");
        ask.SetInt("Type", (int)ITMsgProc.ENUM_BattleType.ENUM_BattleType_PVE);
        ask.SetInt("LevelID", level.nID);
        ask.SetInt("Combat", level.nCombat);
        PvPServer.AddTeam(s.m_server, ask, level.nMonsterTeamID);
        s.Send(ask);
    }

    // A level won nCount times with the given stars: its money and experience (the lord's and, per
    // general of the normal formation, the general's, not past the lord's level; the quests that ask for the lord's
    // attributes hear of them), its stamina and attempts; the stars, the level's status, the chapter's stars and the
    // next level opened. Returns the player's level before.
    static int Win(ServerSession s, CTBLInfo.LevelInfo level, int nStar, int nCount)
    {
        ServerCharacter c = s.Char;
        int nLevBefore = c.m_nLev;
        c.m_nMoney += level.nGlod * nCount;
        c.m_nSoul += level.nSoul * nCount;
        c.m_nStamina -= level.nStamina * nCount;
        c.AddExp(level.nExp * nCount);
        CTBLInfo.ST_TmpLevExp generalExp = CTBLInfo.Inst.GetTmpLevExp((int)CTBLInfo.EM_ExpType.EM_ExpType_Tmp2);
        SAtomNode army = ServerSync.ArmyNode(c);
        for (int i = 0; i < CArmy.MAXHEROCOUNT; i++)
        {
            ServerGeneral g = c.GetGeneral(c.m_arryFormation[(int)CArmy.EM_FormationType.EM_FormationType_Normal, i]);
            if (g == null)
            {
                continue;
            }
            g.m_nExp += level.nExp * nCount;
            while (g.m_nLev < c.m_nLev && g.m_nExp >= generalExp.nLevExp[g.m_nLev])
            {
                g.m_nExp -= generalExp.nLevExp[g.m_nLev];
                g.m_nLev++;
            }
            if (g.m_nLev >= c.m_nLev)
            {
                g.m_nExp = 0;
            }
            army.Add(ServerSync.GeneralNode(g, false));
        }
        s.Send(LoginHandlers.BaseInfo(c));
        QuestHandlers.SyncAttrs(s.m_server, c);
        s.SendSAtom(army);

        int nIdx = level.nQuestIdx;
        SetQuestVar(s, QuestType.QuestCount, nIdx, c.GetQuestVar(QuestType.QuestCount, nIdx) + nCount);
        if (nStar > c.GetQuestVar(QuestType.QuestStar, nIdx))
        {
            SetQuestVar(s, QuestType.QuestStar, nIdx, nStar);
        }
        SetQuestVar(s, QuestType.QuestStatus, nIdx, c.GetQuestVar(QuestType.QuestStar, nIdx) == 3 ? STATUS_MAXSTAR : STATUS_UNLOCK);

        bool bElite;
        CTBLInfo.ChapterInfo chapter = ChapterOf(level.nID, out bElite);
        int[] arrLevel = bElite ? chapter.LevelElite : chapter.LevelList;
        int nStars = 0;
        foreach (int nLevel in arrLevel)
        {
            nStars += c.GetQuestVar(QuestType.QuestStar, CTBLInfo.Inst.GetLevelInfo(nLevel).nQuestIdx);
        }
        SetQuestVar(s, QuestType.QuestChapterStar, chapter.ID + (bElite ? EliteOffset() : 0), nStars);
        // the next level of the list, or the first of the next chapter's list
        int nNext = System.Array.IndexOf(arrLevel, level.nID) + 1;
        CTBLInfo.ChapterInfo next = nNext < arrLevel.Length ? chapter : CTBLInfo.Inst.GetChapterInfo(chapter.ID + 1);
        if (next != null)
        {
            CTBLInfo.LevelInfo nextLevel = CTBLInfo.Inst.GetLevelInfo((bElite ? next.LevelElite : next.LevelList)[nNext < arrLevel.Length ? nNext : 0]);
            if (c.GetQuestVar(QuestType.QuestStatus, nextLevel.nQuestIdx) == 0)
            {
                SetQuestVar(s, QuestType.QuestStatus, nextLevel.nQuestIdx, STATUS_UNLOCKANI);
            }
        }
        return nLevBefore;
    }

    // The result of the battle: on a win of the level that MsgBattle asked for, its rewards.
    [MsgHandler("MsgFightWinReq")]
    static void OnFightWin(ServerSession s, CTMsg msg)
    {
        // the other battle types' results are their jobs' (see GameServer.cs); the guild raid's is handed on here
        if (msg.GetInt("type") == (int)ITMsgProc.ENUM_BattleType.ENUM_BattleType_GuildRaid)
        {
            RaidHandlers.OnFightEnd(s, msg);
            return;
        }
        if (msg.GetInt("type") != (int)ITMsgProc.ENUM_BattleType.ENUM_BattleType_PVE)
        {
            return;
        }
        CTMsg res = new CTMsg("MsgFightWinRes");
        CTBLInfo.LevelInfo level = CTBLInfo.Inst.GetLevelInfo(msg.GetInt("fId"));
        bool bWin = msg.GetInt("Res") == 1 && msg.GetInt("type") == (int)ITMsgProc.ENUM_BattleType.ENUM_BattleType_PVE
            && level != null && level.nID == s.Char.m_nBattleLevel;
        s.Char.m_nBattleLevel = 0;
        if (bWin)
        {
            int nStar = Mathf.Clamp(msg.GetInt("star"), 1, 3);
            Win(s, level, nStar, 1);
            QuestHandlers.Count(s.m_server, s.Char, "Battles_won", 1);
            res.SetInt("star", nStar);
            res.SetInt("exp", level.nExp);
            res.SetInt("coin", level.nGlod);
            res.SetInt("hExp", level.nExp);
            res.SetInt("spOver", level.nStamina);
            res.SetInt("couOver", 1);
            res.SetInt("win", 1);
        }
        s.Send(res);
    }

    // A chapter's next star reward (its normal or elite pack), when the chapter's stars reach it: its
    // items go into the player's bags.
    [MsgHandler("MsgChapterAward")]
    static void OnChapterAward(ServerSession s, CTMsg msg)
    {
        ServerCharacter c = s.Char;
        bool bNormal = msg.GetInt("Difficulty") == 0;
        int nChapter = msg.GetInt("Chapter");
        int nIdx = nChapter + (bNormal ? 0 : EliteOffset());
        int nReward = c.GetQuestVar(QuestType.QuestChapterReward, nIdx);
        CTBLInfo.AwardPack pack = CTBLInfo.Inst.GetChapterAwards(nChapter, nReward, bNormal);
        if (pack == null)
        {
            LayoutHandlers.SendReturnCode(s, (int)CReturnCode.ExceptionCode.ChapterRewardOver);
            return;
        }
        if (c.GetQuestVar(QuestType.QuestChapterStar, nIdx) < pack.m_Line)
        {
            LayoutHandlers.SendReturnCode(s, (int)CReturnCode.ExceptionCode.ChapterStarLack);
            return;
        }
        foreach (CTBLInfo.Award award in pack.m_Awards)
        {
            ServerReward.AddItem(s, award.BagID, award.BagNum);
        }
        SetQuestVar(s, QuestType.QuestChapterReward, nIdx, nReward + 1);
        LayoutHandlers.SendReturnCode(s, (int)CReturnCode.Code.ChapterAwardComplate);
    }

    // A cleared level (three stars) swept nCount times: each time its rewards, as a won battle gives
    // them, and its drop's items.
    [MsgHandler("MsgSweep")]
    static void OnSweep(ServerSession s, CTMsg msg)
    {
        ServerCharacter c = s.Char;
        CTBLInfo.LevelInfo level = CTBLInfo.Inst.GetLevelInfo(msg.GetInt("LevelID"));
        int nCount = Mathf.Max(1, msg.GetInt("Count"));
        int nCode = Check(c, level, nCount, true);
        if (nCode != 0)
        {
            LayoutHandlers.SendReturnCode(s, nCode);
            return;
        }
        int nLevBefore = Win(s, level, 3, nCount);
        CTMsg ack = new CTMsg("MsgSweepAck");
        ack.SetInt("PlayerId", c.m_nID);
        ack.SetInt("LvStage", nLevBefore);
        ack.SetInt("Count", nCount);
        ack.SetInt("Money", level.nGlod * nCount);
        ack.SetInt("Exp", level.nExp * nCount);
        ack.SetInt("Soul", level.nSoul * nCount);
        ack.SetInt("Hexp", level.nExp * nCount);
        ack.SetInt("SpOver", level.nStamina * nCount);
        ack.SetInt("CountOver", nCount);
        int nHero = 0;
        for (int i = 0; i < CArmy.MAXHEROCOUNT; i++)
        {
            if (c.m_arryFormation[(int)CArmy.EM_FormationType.EM_FormationType_Normal, i] != 0)
            {
                ack.SetInt("Hero[" + nHero++ + "]", 0);
            }
        }
        ack.SetInt("HeroCount", nHero);
        int nItem = 0;
        CTBLInfo.DropInfo drop = CTBLInfo.Inst.GetDropInfo(level.nDrop);
        for (int n = 0; drop != null && n < nCount; n++)
        {
            foreach (CTBLInfo.Item item in drop.lstMDrop)
            {
                ServerReward.AddItem(s, item.ObjID, item.ObjNum);
                ack.SetInt("Item[" + nItem + "].ItemID", item.ObjID);
                ack.SetInt("Item[" + nItem++ + "].Count", item.ObjNum);
            }
        }
        ack.SetInt("ItemCount", nItem);
        s.Send(ack);
    }
}
