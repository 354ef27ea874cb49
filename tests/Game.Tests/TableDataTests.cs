/*
 * Loads the game's real tables and checks them against each other and against the source under
 * src. Fresh clears the three singletons (CTBLInfo, GlobalParam, CStringContainer) and runs Init,
 * so a test that needs every table starts from an empty state. Ids reads one column of a table as
 * integers and drives most per-row loops, and SourceFolder finds src from where this file was
 * compiled. The two widest tests gather failure descriptions into a list and assert it empty once
 * at the end, so one run reports every broken row rather than the first. Being in the "Engine"
 * xUnit collection keeps these tests from running in parallel with the others that share those
 * singletons and the data folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

[Collection("Engine")]
public class TableDataTests
{
    // The start: StartUp writes Config/ServerListCfg.txt into the data folder, then CTBLInfo.Init reads every table
    // (a fresh Init refills the global parameters and strings too) and CMNGlobalUpdate the quest scripts.
    [Fact]
    public void StartLoadsEveryTable()
    {
        // A random folder under the temp path means the config file StartUp writes lands somewhere
        // new on every run, so no file from an earlier run is read instead.
        EngineHost.DataFolder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
        StartUp startUp = new GameObject("StartUp").AddComponent<StartUp>();
        // CheckServerCfg is non-public, so it is reached through reflection; it runs before Init
        // so the server list exists when the tables are read, and the GetServerInfo(0) assertions
        // at the end depend on it.
        typeof(StartUp).GetMethod("CheckServerCfg", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(startUp, null);

        List<string> listError = new List<string>();
        // The callback is registered before the singletons are destroyed and reloaded, so every
        // error or exception logged while loading is captured; warnings and plain logs are not
        // collected.
        Application.RegisterLogCallback(delegate(string condition, string stackTrace, LogType type)
        {
            if (type == LogType.Error || type == LogType.Exception)
            {
                listError.Add(condition);
            }
        });
        // All three are cleared so that Init refills them instead of reusing what an earlier test
        // loaded.
        CTBLInfo.Destroy();
        GlobalParam.Destroy();
        CStringContainer.Destroy();
        try
        {
            CTBLInfo.Inst.Init();
            CTBLLoader quest = new CTBLLoader();
            quest.LoadFromFile("config/tbl/quest");
            // Each quest row gives an id and a type, and the script file name pads the id to four
            // digits: id 7 reads config/Quest/Quest_0007.
            for (int i = 0; i < quest.GetLineCount(); i++)
            {
                int nID, nType;
                quest.GoToLineByIndex(i);
                quest.GetIntByName("Id", out nID);
                quest.GetIntByName("Type", out nType);
                Assert.NotNull(CQuestConst.CreateFromFile(string.Format("config/Quest/Quest_{0:0000}", nID), nID, (EM_QUESTTYPE)nType));
            }
        }
        finally
        {
            // Removed in finally so that a throwing load does not leave the callback collecting
            // logs during later tests.
            Application.RegisterLogCallback(null);
        }

        // Checked only after the callback is removed, so this assertion's own failure cannot add
        // to the list.
        Assert.Empty(listError);
        CTBLInfo.CUIPrefab home = CTBLInfo.Inst.GetUI((int)CClientPreload_UI.UIIdentity.UIIdentity_UIHome);
        Assert.Equal("UI/Prefab/UIHome", home.strPath);
        Assert.Equal("UILayer_Stay", home.strLayer);
        Assert.Equal("203.0.113.10", CTBLInfo.Inst.GetServerInfo(0).ip);
        Assert.Equal(21, CTBLInfo.Inst.GetServerInfo(0).port);
    }

    // The login reply as the server sends it: built by name, read back by the id in its header (CTMsg.BuildFrom).
    [Fact]
    public void LoginReplyReadsBackFromItsBytes()
    {
        CTMsg reply = new CTMsg("MsgLoginRet");
        reply.SetString("DNS", "127.0.0.1");
        reply.SetInt("DNSPort", 10007);
        reply.SetInt("nSession", 77);

        // BuildFrom gets the message type only from the id in the header, so the DefID check also
        // confirms that the name "MsgLoginRet" maps to EM_TMSG_LoginRet.
        CTMsg back = CTMsg.BuildFrom(reply.GetBuff());
        Assert.Equal((int)ITMsgProc.EM_TMSGDEF.EM_TMSG_LoginRet, back.GetDefID());
        Assert.Equal("127.0.0.1", back.GetString("DNS"));
        Assert.Equal(10007, back.GetInt("DNSPort"));
        Assert.Equal(77, back.GetInt("nSession"));
    }

    // CUIManager.CreateUI parses each row's Layer by name and opens it by UIIdentity; a bad cell throws there.
    [Fact]
    public void EveryWindowRowNamesALayerAndAnIdentity()
    {
        CTBLLoader tbl = new CTBLLoader();
        tbl.LoadFromFile("config/tbl/UIPrefabList");
        Assert.True(tbl.GetLineCount() > 0);
        for (int i = 0; i < tbl.GetLineCount(); i++)
        {
            tbl.GoToLineByIndex(i);
            int nID;
            string strLayer;
            tbl.GetIntByName("ID", out nID);
            tbl.GetStringByName("Layer", out strLayer);
            // The message names the offending id, since the row index alone would not show which
            // row failed.
            Assert.True(Enum.IsDefined(typeof(CClientPreload_UI.UIIdentity), nID), "ID " + nID);
            // Enum.Parse throws on a name that is not a member (the match is case-sensitive),
            // which fails the test at the same cell that would make CreateUI throw.
            Enum.Parse(typeof(CUIManager.UILayer), strLayer);
        }
    }

    // Every table loaded afresh: CTBLInfo.Init also fills the global parameters and the strings.
    static CTBLInfo Fresh()
    {
        CTBLInfo.Destroy();
        GlobalParam.Destroy();
        CStringContainer.Destroy();
        CTBLInfo.Inst.Init();
        return CTBLInfo.Inst;
    }

    static string SourceFolder([System.Runtime.CompilerServices.CallerFilePath] string strSource = "")
    {
        // CallerFilePath is filled in at compile time with this file's path; two levels up from
        // tests/Game.Tests is the repository root, and src sits under it.
        return Path.GetFullPath(Path.Combine(Path.GetDirectoryName(strSource), "../../src"));
    }

    /// <summary>
    /// Cells are read as strings and parsed, so an empty or non-numeric id cell throws and fails
    /// the calling test; ids come back in file order with duplicates kept.
    /// </summary>
    static List<int> Ids(string strTable, string strColumn = "ID")
    {
        CTBLLoader tbl = new CTBLLoader();
        tbl.LoadFromFile("config/tbl/" + strTable);
        List<int> list = new List<int>();
        for (int i = 0; i < tbl.GetLineCount(); i++)
        {
            string strID;
            tbl.GoToLineByIndex(i);
            tbl.GetStringByName(strColumn, out strID);
            list.Add(int.Parse(strID));
        }
        return list;
    }

    // What the jobs look up from one row in another, followed through CTBLInfo's own getters: the offline army
    // (CUILogin.LocalInit: generals 2, 3, 6, 15, 5, 4; general 6 takes its third soldier), generals -> soldiers, skills,
    // step lists; soldiers -> skills, step costs, animations; levels -> monster teams -> monsters, drops -> items;
    // chapters -> ten levels each; recruit pools (a ten-pull draws nine distinct rows); shops, rewards, item sources;
    // the level quests' variables (one per QuestIdx, level id = QuestIdx + 1); global parameters -> items, pictures, strings.
    [Fact]
    public void EveryReferenceResolves()
    {
        CTBLInfo t = Fresh();
        List<string> f = new List<string>();
        // check records a description instead of asserting, so one failing row does not hide the
        // ones after it.
        Action<bool, string> check = delegate(bool b, string what) { if (!b) f.Add(what); };
        Action<int, string> item = delegate(int nID, string what) { check(t.GetBagObjInfo(nID) != null, what + " item " + nID); };

        foreach (int nID in new int[] { 2, 3, 6, 15, 5, 4 })
        {
            // General 6 needs more than two soldiers because its third (index 2) is taken; every
            // other starting general needs at least one.
            check(t.GetGeneralInfo(nID) != null && t.GetGeneralInfo(nID).listSoldierIDs.Count > (nID == 6 ? 2 : 0), "starting general " + nID);
        }
        foreach (int nID in Ids("General"))
        {
            CTBLInfo.ST_General g = t.GetGeneralInfo(nID);
            check(g.listSkillIDs.Length <= 4 && Array.TrueForAll(g.listSkillIDs, delegate(int s) { return t.GetSkillInfo(s) != null; }), "general skills " + nID);
            // arryType needs two entries because each soldier's step list is looked up below with
            // both arryType[0] and arryType[1].
            check(g.listEquipWeapon != null && g.listEquipHelmet != null && g.listEquipArmor != null && g.arryType.Length >= 2, "general " + nID);
            check(t.GetPictureInfo(g.nIconMID) != null && Array.TrueForAll(g.listSpeaks, delegate(int a) { return t.GetAudioInfo(a) != null; }), "general art " + nID);
            foreach (int nSoldier in g.listSoldierIDs)
            {
                CTBLInfo.ST_Soldier s = t.GetSoliderInfoByID(nSoldier);
                check(s != null && t.GetStepTypeList(s.emAdvancedType, g.arryType[0]) != null && t.GetStepTypeList(s.emAdvancedType, g.arryType[1]) != null, "general soldier " + nID + "/" + nSoldier);
            }
        }
        foreach (int nID in Ids("Soldier"))
        {
            CTBLInfo.ST_Soldier s = t.GetSoliderInfoByID(nID);
            check(Array.TrueForAll(s.strSkills.Split('|'), delegate(string k) { return t.GetSkillInfo(int.Parse(k)) != null; }), "soldier skills " + nID);
            // The three conditions together allow only 2, 4, 6, 8 or 10 for nNum.
            check(s.nNum > 0 && s.nNum <= 10 && s.nNum % 2 == 0 && t.GetAnimationByType(s.emAdvancedType) != null, "soldier " + nID);
            check(t.GetStepUpCost(s.nStepLev) != null && t.GetBagObjInfo(t.GetStepUpCost(s.nStepLev).nMaterial) != null, "soldier step cost " + nID);
        }
        foreach (int nID in Ids("StepType", "SoldierID"))
        {
            CTBLInfo.ST_Soldier s = t.GetSoliderInfoByID(nID);
            // A step type of 0 is looked up as 1, and nStepLev is 1-based: a soldier at step level
            // 3 must be the third entry of its list.
            List<int> list = t.GetStepTypeList(s.emAdvancedType, s.nStepType == 0 ? 1 : s.nStepType);
            check(list[s.nStepLev - 1] == nID, "step list " + nID);
        }
        check(t.GetAnimationByType(CTBLInfo.EM_CharType.EM_CharType_Hero) != null && t.GetAllBeast().Length > 0, "battle art");

        int nLevels = 0;
        foreach (int nID in Ids("LevelList"))
        {
            CTBLInfo.LevelInfo level = t.GetLevelInfo(nID);
            // Level ids and quest indices differ by one, so level 5 has QuestIdx 4, and the lookup
            // by quest index must return the very same object.
            check(level.nQuestIdx == nID - 1 && t.GetLevelInfoByQuestID(nID - 1) == level, "level quest index " + nID);
            CTBLInfo.ST_MonsterTeam team = t.GetMonsterTeam(level.nMonsterTeamID);
            check(team != null && team.lstMonster.Count > 0, "level team " + nID);
            CTBLInfo.DropInfo drop = t.GetDropInfo(level.nDrop);
            check(drop != null, "level drop " + nID);
            nLevels++;
        }
        foreach (int nID in Ids("MonsterTeam", "TeamID"))
        {
            CTBLInfo.ST_MonsterTeam team = t.GetMonsterTeam(nID);
            // A team has exactly one tactic, fetched at the level stored beside it.
            check(team.lstSkillID.Count == 1 && t.GetPlayerSkill(team.lstSkillID[0], team.lstSkillLV[0]) != null, "team tactic " + nID);
            // No monster may appear twice in a team, and every position must lie between 0 and 19.
            check(new HashSet<int>(team.lstMonster).Count == team.lstMonster.Count && team.lstMstPos.TrueForAll(delegate(int p) { return p >= 0 && p < 20; }), "team slots " + nID);
            foreach (int nMonster in team.lstMonster)
            {
                CTBLInfo.ST_Monster m = t.GetMonster(nMonster);
                check(m != null && t.GetGeneralInfo(m.nGeneralID) != null && t.GetSoliderInfoByID(m.nSoldierID) != null
                    && m.lstSkillID.TrueForAll(delegate(int k) { return t.GetSkillInfo(k) != null; }), "monster " + nMonster);
            }
        }
        foreach (int nID in Ids("Drop"))
        {
            t.GetDropInfo(nID).lstMDrop.ForEach(delegate(CTBLInfo.Item i) { item(i.ObjID, "drop " + nID); });
            t.GetDropInfo(nID).lstDrop.ForEach(delegate(CTBLInfo.Item i) { item(i.ObjID, "drop " + nID); });
        }
        List<int> chapters = Ids("ChapterList");
        foreach (int nID in chapters)
        {
            CTBLInfo.ChapterInfo chapter = t.GetChapterInfo(nID);
            check(chapter.LevelList != null && chapter.LevelElite != null, "chapter levels " + nID);
            foreach (int nLevel in chapter.LevelList)
            {
                check(t.GetLevelInfo(nLevel) != null && t.GetChapter(nLevel) == nID, "chapter level " + nID + "/" + nLevel);
            }
            check(Array.TrueForAll(chapter.LevelElite, delegate(int l) { return t.GetLevelInfo(l) != null; }), "chapter elite " + nID);
            foreach (bool bNormal in new bool[] { true, false })
            {
                // Both the normal and the elite award lines of each chapter are checked, and each
                // must be 30 or below.
                check(t.GetChapterLastAwards(nID, bNormal).m_Line <= 30, "chapter stars " + nID);
                t.GetChapterAwardPkg(nID, bNormal).m_AwarPack.ForEach(delegate(CTBLInfo.AwardPack p) { p.m_Awards.ForEach(delegate(CTBLInfo.Award a) { item(a.BagID, "chapter " + nID); }); });
            }
        }
        CQuestConstSet.GetInstance().LoadFromTBL("config/tbl/quest");
        CQuestSet quests = new CQuestSet();
        quests.BuildFromConst(CQuestConstSet.GetInstance());
        // Every quest type from QuestStatus through QuestCount inclusive holds one variable per
        // level, counted as nLevels above, so this loop relies on those enum members being
        // consecutive.
        for (int q = (int)QuestType.QuestStatus; q <= (int)QuestType.QuestCount; q++)
        {
            check(quests.GetQuest(q).GetVarSize() == nLevels, "level quest " + q);
        }
        // Both chapter quests hold twice as many variables as there are chapters.
        check(quests.GetQuest((int)QuestType.QuestChapterStar).GetVarSize() == 2 * chapters.Count && quests.GetQuest((int)QuestType.QuestChapterReward).GetVarSize() == 2 * chapters.Count, "chapter quests");
        foreach (int nID in Ids("Raid"))
        {
            // A raid id must also be a monster team id, and its QstIdx must fall inside the
            // RaidJionCount quest's variables.
            check(t.GetMonsterTeam(nID) != null && quests.GetQuest((int)QuestType.RaidJionCount).GetVarSize() > t.GetRaidInfo(nID).QstIdx, "raid " + nID);
            t.GetRaidInfo(nID).Drop.ForEach(delegate(int i) { item(i, "raid " + nID); });
        }

        foreach (int nID in Ids("Recruit"))
        {
            CTBLInfo.ST_Recruit r = t.GetRecruit(nID);
            check(r.emRewardType == CTBLInfo.EM_RewardType.Hero ? t.GetGeneralInfo(r.nRewardID) != null : t.GetBagObjInfo(r.nRewardID) != null, "recruit " + nID);
        }
        foreach (CTBLInfo.EM_RecruitType type in new CTBLInfo.EM_RecruitType[] { CTBLInfo.EM_RecruitType.MoneyOnce, CTBLInfo.EM_RecruitType.RiceOnce,
            CTBLInfo.EM_RecruitType.MoneyTen, CTBLInfo.EM_RecruitType.RiceTen, CTBLInfo.EM_RecruitType.MoneyTenReward, CTBLInfo.EM_RecruitType.RiceTenReward })
        {
            List<CTBLInfo.ST_Recruit> pool = t.GetRecruitTypeList(type);
            // Ten-pulls need at least nine rows with a positive nPro to draw nine distinct rows;
            // every other pool needs one.
            int nMin = (type == CTBLInfo.EM_RecruitType.MoneyTen || type == CTBLInfo.EM_RecruitType.RiceTen) ? 9 : 1;
            check(pool != null && pool.FindAll(delegate(CTBLInfo.ST_Recruit r) { return r.nPro > 0; }).Count >= nMin, "recruit pool " + type);
        }
        foreach (int nID in Ids("Equipments"))
        {
            // The cast throws if an equipment id resolves to an object that is not
            // ST_BagEquipInfo, failing the test rather than recording it.
            check(t.GetEquipAttribute(((CTBLInfo.ST_BagEquipInfo)t.GetBagObjInfo(nID)).m_nBasePropID) != null, "equipment attribute " + nID);
        }
        foreach (int nID in Ids("Item"))
        {
            CTBLInfo.ST_BagItemInfo info = (CTBLInfo.ST_BagItemInfo)t.GetBagObjInfo(nID);
            // An AdditionItem of 0 means none; any other value must be a known item.
            check(info.m_nAdditionItem == 0 || t.GetBagObjInfo(info.m_nAdditionItem) != null, "item key " + nID);
        }
        Ids("Shop").ForEach(delegate(int nID) { item(t.GetShopInfo(nID).nItemId, "shop " + nID); });
        Ids("PvPShop").ForEach(delegate(int nID) { item(t.GetPvPShopItem(nID).nItemID, "arena shop " + nID); });
        // Tiger rows are numbered from 1 up to the count inclusive.
        for (int i = 1; i <= t.GetActivTigerCount(); i++)
        {
            item(t.getAcitvTiger(i).nObjID, "tiger " + i);
        }
        foreach (int nID in Ids("MaterialDirect"))
        {
            item(nID, "item source");
            // q is a quest index, so its chapter is looked up by level id q + 1.
            t.GetItemSrcInfo(nID).listRoundID.ForEach(delegate(int q) { check(t.GetLevelInfoByQuestID(q) != null && t.GetChapterInfo(t.GetChapter(q + 1)) != null, "item source " + nID + "/" + q); });
        }
        // VIP levels run from 0 through the value of global parameter 161 inclusive.
        for (int nLev = 0; nLev <= GlobalParam.Instance.GetInt(161); nLev++)
        {
            CTBLInfo.CVipReward vip = t.GetVipReward(nLev);
            vip.listFreeContent.ForEach(delegate(int i) { item(i, "vip " + nLev); });
            vip.listBuyContent.ForEach(delegate(int i) { item(i, "vip " + nLev); });
        }
        foreach (CTBLInfo.EM_VipModule module in Enum.GetValues(typeof(CTBLInfo.EM_VipModule)))
        {
            check(t.GetVipConfig(0, module) != null, "vip module " + module);
        }
        for (int nLev = 1; nLev <= 30; nLev++)
        {
            check(t.GetSkillCostInfo(1, nLev) != null && t.GetSkillCostInfo(2, nLev) != null && t.GetRoleLevUpInfo(nLev) != null, "level " + nLev + " costs");
        }
        for (int nLev = 1; nLev <= 100; nLev++)
        {
            // nLevExp is indexed by level directly, so levels 1 to 100 need an array of at least
            // 101 entries.
            check(t.GetTmpLevExp(1).nLevExp[nLev] > 0 && t.GetTmpLevExp(2).nLevExp[nLev] > 0, "exp of level " + nLev);
        }
        foreach (int nID in Ids("PlayerSkill", "skillID"))
        {
            item(t.GetPlayerSkill(nID, 1).nMaterialID, "tactic " + nID);
        }
        foreach (int nID in Ids("ActivFight"))
        {
            check(t.GetMonsterTeam(t.GetActivFightInfo(nID).nMonsterTeam) != null, "activity fight " + nID);
        }
        foreach (int nID in Ids("Activity"))
        {
            CTBLInfo.CActivity a = t.GetActivityInfo(nID);
            check(a.listChildren.TrueForAll(delegate(int c) { return t.GetActivityInfo(c) != null; }) && a.listPic.Count >= a.listChildren.Count, "activity " + nID);
            // && binds tighter than ||: for activities 1 to 6, fights 4n - 3 and 4n must exist,
            // e.g. activity 2 needs fights 5 and 8.
            check(nID > 6 || t.GetActivFightInfo(4 * nID) != null && t.GetActivFightInfo(4 * nID - 3) != null, "activity fights " + nID);
        }
        // Guild levels are walked from 1 until getGuildUpInfo returns null, so the first missing
        // level ends the table.
        for (int nLev = 1; t.getGuildUpInfo(nLev) != null; nLev++)
        {
            foreach (Dictionary<int, CTBLInfo.ST_AllianceReward> dic in new Dictionary<int, CTBLInfo.ST_AllianceReward>[] { t.getGuildUpInfo(nLev).dicReward01, t.getGuildUpInfo(nLev).dicReward02, t.getGuildUpInfo(nLev).dicReward03 })
            {
                foreach (CTBLInfo.ST_AllianceReward r in dic.Values) { item(r.nItemID, "guild reward " + nLev); }
            }
        }
        foreach (int nID in new int[] { 84, 150, 152, 154 })
        {
            item(GlobalParam.Instance.GetInt(nID), "global parameter " + nID);
        }
        foreach (int nID in new int[] { 30, 31, 32, 33, 34, 35, 140, 141, 300, 301, 302, 313, 314, 319, 320, 325, 326, 327, 328, 329 })
        {
            check(t.GetPictureInfo(GlobalParam.Instance.GetInt(nID)) != null, "global picture " + nID);
        }
        // Parameters 530 to 533 and 540 to 543 each name a string that must not be empty.
        for (int i = 0; i < 4; i++)
        {
            check(CStringContainer.Instance.GetStringContent((CStringContainer.EMCONTENT)GlobalParam.Instance.GetInt(530 + i)) != string.Empty
                && CStringContainer.Instance.GetStringContent((CStringContainer.EMCONTENT)GlobalParam.Instance.GetInt(540 + i)) != string.Empty, "raid stage string " + i);
        }
        // The product of parameters 139 and 138 must be 20, and parameter 166 must be positive.
        check(GlobalParam.Instance.GetInt(139) * GlobalParam.Instance.GetInt(138) == 20 && GlobalParam.Instance.GetInt(166) > 0, "layout and hero count parameters");
        Assert.Empty(f);
    }

    // Every EMCONTENT member that src names has a row, and a row takes the arguments of each caller: no placeholder
    // beyond those of the string.Format around it, none where it is shown as it is. Skill texts take the damage.
    [Fact]
    public void EveryStringFitsItsCallers()
    {
        CTBLInfo t = Fresh();
        List<string> f = new List<string>();
        // Returns the highest placeholder index in a string, or -1 when there is none: "{0} of
        // {2}" gives 2.
        Func<string, int> top = delegate(string str)
        {
            int nMax = -1;
            foreach (Match p in Regex.Matches(str, @"\{(\d+)"))
            {
                nMax = Math.Max(nMax, int.Parse(p.Groups[1].Value));
            }
            return nMax;
        };
        // Only calls that pass GetStringContent directly as Format's first argument are found; the
        // match ends at the parenthesis that closes GetStringContent.
        Regex format = new Regex(@"\bFormat\s*\(\s*CStringContainer\.Instance\.GetStringContent\s*\(\s*CStringContainer\.EMCONTENT\.(\w+)\s*\)");
        foreach (string strFile in Directory.GetFiles(SourceFolder(), "*.cs"))
        {
            string strCode = File.ReadAllText(strFile);
            Dictionary<int, int> args = new Dictionary<int, int>();
            foreach (Match m in format.Matches(strCode))
            {
                int nArgs = 0;
                bool bQuote = false;
                // Scanning starts just past that parenthesis with depth 0; a comma at depth 0
                // outside quotes is one argument, and the ')' closing Format takes the depth to -1
                // and ends the loop. For "Format(GetStringContent(EMCONTENT.X), a, f(b, c))" the
                // text scanned is ", a, f(b, c))", giving 2.
                for (int i = m.Index + m.Length, nDepth = 0; nDepth >= 0; i++)
                {
                    char c = strCode[i];
                    bQuote ^= c == '"';
                    nDepth += bQuote ? 0 : c == '(' ? 1 : c == ')' ? -1 : 0;
                    nArgs += !bQuote && c == ',' && nDepth == 0 ? 1 : 0;
                }
                // Keyed by where the member name starts in the file, so the second pass below can
                // find the argument count of that same occurrence.
                args[m.Groups[1].Index] = nArgs;
            }
            foreach (Match m in Regex.Matches(strCode, @"CStringContainer\.EMCONTENT\.(\w+)"))
            {
                // Enum.Parse throws if src names something that is not an EMCONTENT member,
                // failing the test outright.
                string strText = CStringContainer.Instance.GetStringContent((CStringContainer.EMCONTENT)Enum.Parse(typeof(CStringContainer.EMCONTENT), m.Groups[1].Value));
                int nArgs;
                // An occurrence outside such a Format call finds no entry and keeps nArgs at 0.
                args.TryGetValue(m.Groups[1].Index, out nArgs);
                // With n arguments the highest placeholder must be at most n - 1: two arguments
                // allow {1} but not {2}, and a string shown as it is (0 arguments) fails with any
                // placeholder.
                if (strText.Length == 0 || top(strText) >= nArgs)
                {
                    f.Add(Path.GetFileName(strFile) + ": " + m.Groups[1].Value + " \"" + strText + "\" with " + nArgs + " arguments");
                }
            }
        }
        foreach (int nID in Ids("Skill", "id"))
        {
            // Skill texts may use only {0}; any higher placeholder, such as {1}, is a failure.
            if (top(t.GetSkillInfo(nID).strDetail) > 0 || top(t.GetSkillInfo(nID).strLvUpDetail) > 0)
            {
                f.Add("skill text " + nID);
            }
        }
        Assert.Empty(f);
    }
}
