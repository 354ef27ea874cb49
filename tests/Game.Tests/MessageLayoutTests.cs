/*
 * Checks the message layouts that CTMsgDefMgr loads against what the game code relies on, from two
 * sides. Each s_Used entry names a message or synced record and the fields used on it. CheckPath
 * walks every field path through the layout and compares name, type and entry count. The test then
 * goes over the MsgDef table itself. Each row must build a CTMsg with the row's own name and stay
 * within 65536 bytes, and a row whose id is an EM_TMSGDEF message member must be named after that
 * member. Faults are gathered rather than thrown, so one run reports every mismatch.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Xunit;

/// <summary>
/// Sharing the Engine collection with the other engine tests makes xUnit run these classes one at a
/// time rather than in parallel.
/// </summary>
[Collection("Engine")]
public class MessageLayoutTests
{
    // Each message that src/ builds (by name) or handles (by EM_TMSGDEF id, in CTMsgProc / CTMsgRemoteProc), each synced
    // record (CTData by EM_TDATA id), with the fields the code sets or reads on it. "A=B" names one message two ways.
    // Field: name, then [N] for an index the code takes (N: the count it needs, none: a list), then $ string, % float,
    // # buff (else int); "sub[N].a,b" are fields of the sub-message in sub.
    static readonly string[] s_Used =
    {
        "MsgHeader: id size",
        "MsgHandClasp: nType szName$",
        "MsgLogin: nType RegType szName$ szPWD$ uCode$ UID szVersion$",
        "EM_TMSG_SynAccId: ret RegType AccId szName$ szPWD$",
        "EM_TMSG_LoginRet: nResult UserId$ UserName$ IsBind nCount DNS$ DNSPort nIPs[] nPort nAccountID nSession",
        "EM_TMSG_ChgHel: nCount DNS$ DNSPort nIPs[] nPort nAccountID nSession",
        "MsgCheckSession: nSession",
        "EM_TMSG_CheckSessionAck:",
        "MsgEntryWorld: nAccountID",
        "MsgReConn: nAccountID",
        "EM_TMSG_EntryWorldRet: nResult",
        "MsgCreateChar: nAccountID CharName$ nCharType Sex Avatar#",
        "EM_TMSG_CreateCharAck: nResult",
        "EM_TMSG_CharEntryWorld: CharID",
        "MsgClientInit:",
        "EM_TMSG_MsgPostEnterGameEnd:",
        "MsgBindAccount=EM_TMSG_BindAccount: Platform AccountId Result szName$ szPWD$",
        "EM_TMSG_CommonAck: type ackn[4] acks$",
        "EM_TMSG_SyncQuestInfo: questData# questDataRealLen addiAttr# addiAttrRealLen",
        "MsgSyncQuestSucc=EM_TMSG_SyncQuestSucc: questId",
        "EM_TMSG_SyncQuestBroken: questId",
        "MsgValue=EM_TMSG_MsgValue: Type Value",
        "EM_TMSG_QuestVarChg: idQuest nIdx fValue%",
        "EM_TMSG_ReceiveQuest: idQuest",
        "EM_TMSG_SynSAtomBuff: nRTTI id nCount buff#",
        "EM_TMSG_AckTalking: scriptId",
        "EM_TMSG_SyncBaseInfo: name$ Lev Exp Money Gold Sex avatar# Rank HisRank Soul Combat Medal Stamina DuelNum " +
            "RefreshDuel ArmyID VipLev GuildID Support StaminaBuyCount MoneyBuyCount SoulBuyCount IsGM",
        "EM_TMSG_CoolDown: Count msgSub[12].TBLID,Active,Count,LeftTime",
        "EM_TMSG_FlyText: text$",
        "EM_TMSG_SyncHelpVar: nCount stHelpVar[].nValue",
        "EM_TMSG_SynBuildInAttr: Type Value",
        "EM_TMSG_SyncChannel: channel action",
        "MsgChat=EM_TMSG_Chat: channel recverName$ chatString$ system senderName$ time$ vip",
        "MsgOrderID: OrderId$ ProductId$ Platform",
        "EM_TMSG_OrderIDAck: OrderId$ nResult",
        "EM_TMSG_EquipAck: nCharacterID nResult",
        "EM_TMSG_UnEquipAck: nCharacterID nItemId nBagIdx nResult",
        "MsgFightWinReq=EM_TMSG_FightWinReq: type fId chkVal$ star Res PVPPlayerID PVPArmyID redCount blueCount " +
            "redDeads[20].Pos,MonsterID,MonsterHP,SoldierNum blueDeads[20].Pos,MonsterID,MonsterHP,SoldierNum",
        "MsgFightWinRes=EM_TMSG_FightWinRes: star exp coin hExp spOver couOver win",
        "MsgRecruit=EM_TMSG_MsgRecruit: Type",
        "MsgRecruitAck=EM_TMSG_MsgRecruitAck: nRet nNum nID[10]",
        "EM_TMSG_MsgSynSkill:",
        "EM_TMSG_BattleAsk: Type nCount Combat SkillCount SkillID[] SkillLV[] LevelID PlayerID ArmyID szName$ " +
            "Corps[20].Char,Pos,GeneralID,SoldierID,GLv,GHp,GAtk,GDef,SHp,SAtk,SDef,SNum,SkillCount,SkillID[],SkillLV[]",
        "EM_TMSG_EquipStrengthAck: EquipID Type Count Money resCode[10] preLev[10] curLev[10]",
        "EM_TMSG_ShopInfoRes: nRealCount nType nState nowTime " +
            "items[].nID,nItemID,nNum,nBuyType,nPrice,fDiscount%,nIsPurchased,nVipLimit",
        "EM_TMSG_SweepAck: PlayerId LvStage Count Money Exp Soul Hexp SpOver CountOver ItemCount HeroCount Hero[20] " +
            "Item[].ItemID,Count",
        "EM_TMSG_MsgSellBagItemAck: SellMoney",
        "MsgSynMails=EM_TMSG_SynMails: nCount stMails[20].id,ack,event,nBodyFlag,nSendStamp,nType,nSubType,nState," +
            "nForeignKey,szTitle$,szContent$,AttachmentRealSize stMails[20].Attachment[3].fmtStr$",
        "EM_TMSG_VipDetailRes: nNowVipExp arrNowState[10]",
        "EM_TMSG_VipRewardPickRes: nResult arrNowState[10]",
        "EM_TMSG_SynRankList: nCount Type stRankInfo[].Id,nArmyID,nLev,nRank,nHisRank,nRankTrend,nCombat,nType,szName$",
        "EM_TMSG_DuelRecord: nCount stRecords[].Id,PlayerID,EnemyID,EnemyLev,EnemyRank,EnemyCombat,RankLerp,Win,Time," +
            "EnemyName$",
        "EM_TMSG_QuickBuyRes: nResult",
        "EM_TMSG_SignDetailRes: nMonth nDate nSignCount nResignCount arrSignDetailDaily[31].nItem,nNum,nSignState," +
            "nVipLevel,nType",
        "EM_TMSG_SignInRes: nDate nResult",
        "EM_TMSG_PlayerSkillLvUpRes: nResult",
        "EM_TMSG_PlayerSkillToggleRes:",
        "EM_TMsg_PlayerSkillListRes: size skillIDs[] levels[] isActive[]",
        "EM_TMSG_ShowBoxReward: Money Gold Soul Medal Exp Type Count CharCount Items[] ItemNum[] Chars[]",
        "EM_TMSG_ShowCharReward: Count Chars[4]",
        "EM_TMSG_PvPShopInfoRes: nRealCount nType items[].nID,nIsPurchased",
        "EM_TMSG_MsgSynMirroring: Count Type SkillID[3] SkillLev[3] stMirroring[].CharID,CharLev,CharTBID,SoldierTBID," +
            "Pos,Equip0[2],Equip1[2],Equip2[2],Equip3[2],Skill0[2],Skill1[2],Skill2[2],Skill3[2],SkillID[4],SkillLev[4]",
        "MsgDuelEvent=EM_TMSG_DuelEvent: Type ID_A ID_B",
        "EM_TMSG_DuelGuildRankList: nCount BattleNum Round Season stRankInfo[].Id,nLev,nRank,nPoint,nAllWin,nIcon,szName$",
        "EM_TMSG_DuelGuildRecordList: nCount stRecords[].ID,GuildAID,GuildALev,GuildAWin,GuildBID,GuildBLev,GuildBWin," +
            "Win,Type,Time,Season,Round,Battle,GuildAName$,GuildBName$",
        "EM_TMSG_SynGuildInfo: Count stGuildInfo[].ID,Lev,Name$,RecruitInfo$,Rank,Integral,CurPoint,AllPoint,Hostile," +
            "IconID",
        "EM_TMSG_SynMemberInfo: ID Count stMemberInfo[].PlayerID,Lev,Name$,Step,Type,ArmyID",
        "EM_TMSG_DuelGuildEnemyInfo: ID Lev Rank Integral CurPoint AllPoint Icon Name$",
        "EM_TMSG_SynLogToClient: LogInfo$",
        "EM_TMSG_MsgSynRaid: RaidID GuildID RaidDesID Kill PickPro RollCount",
        "EM_TMSG_MsgSynRaidDrop: RaidID DropID ItemID ItemNum Group RollCount Player[] Roll[]",
        "EM_TMSG_ActivityBuyInfoRes: Count Items[].ID,ObjID,ObjNum,ObjTotalNum,ObjectMoney,ObjectGold,IsSold,IsGold",
        "EM_TMSG_ActivityBuyItemRes: Result ObjID Num",
        "MsgRollDropItem=EM_TMSG_MsgRollDropItem: RaidDesID ItemID Roll",
        "EM_TMsg_ActivityListRes: Count Items[].ActivityID,Icon$,IsOpen,AlwaysShow,UnlockLevel,MarkType",
        "EM_TMSG_ActivityTigerUseRes: Result ObjID1 ObjID2 ObjID3",
        "MsgActivityListReq:",
        "MsgAddHeroExp: CharID Count stExpPill[3].ID,Value",
        "MsgAmendGuild: Verify Icon ApplyInfo$ Notice$",
        "MsgApplyInfo: GuildID",
        "MsgArmyCharChg: PlayerID TeamID formPos toPos",
        "MsgBagObjNew: ItemID BagIdx SubID BagType",
        "MsgBattle: PlayerID LevelID Count PVP Sweep",
        "MsgChapterAward: PlayerID Chapter Difficulty",
        "MsgChgMemberStep: PlayerID Step",
        "MsgChgSoldier: CharID SoldierID",
        "MsgCmd: cmd$",
        "MsgCreateGuild: Name$",
        "MsgDischarge: CharID Type",
        "MsgDissolveGuild:",
        "MsgDuelEventGuild: Type",
        "MsgEquip: nCharacterID nBagIdx nItemID nTargetIdx",
        "MsgEquipStrength: ID Pos SubID BagType Count",
        "MsgGMMsg: PlayerID Title$ Content$ Reward0$ Reward1$ Reward2$",
        "MsgGetGuildReward:",
        "MsgGetReward: Type",
        "MsgGetSupportMoney:",
        "MsgKickMember: PlayerID",
        "MsgLayout: Type Count EventEx Corp[20]",
        "MsgPlayerSkillLvUpReq: nSkillID",
        "MsgPlayerSkillToggleReq: nNowSkillID",
        "MsgProcApplyInfo: PlayerID Agree",
        "MsgQuickBuyReq: nType",
        "MsgQuitGuild:",
        "MsgSellBagItem: nBagType nCount nPos[1] nNum[1]",
        "MsgSetHelpVar: nPos nValue",
        "MsgShopBuyReq: Type id",
        "MsgShopInfoReq: Type",
        "MsgShopRefreshReq: Type",
        "MsgSignDetailReq:",
        "MsgSignInReq: nDate nType",
        "MsgSkillLevUp: CharID Count stSkill[4].ID,Value",
        "MsgSoldierLevUp: CharID SoldierTBID",
        "MsgSupportPlayer: PlayerID Type",
        "MsgSweep: PlayerId LevelID Count",
        "MsgSynGuildInfoReq:",
        "MsgUnEquip: nCharacterID nBagIdx nItemID nTargetIdx",
        "MsgUseItem: nPlayerID nDstIndex nNum",
        "MsgVipDetailReq:",
        "MsgVipRewardPickReq: nTarget nType",
        "EM_TDATA_PlayerBrief: szName$ nLev nCharType nVipLev",
        "EM_TDATA_Char: CharTBID CharLev CharExp CharType SoldierTBID arrySoldierTBID[4] SkillID[4] Death[10]",
        "EM_TDATA_Item: id OwnerType OwnerID SubID TBID Num New Bind Time",
        "EM_TDATA_Equip: id OwnerType OwnerID SubID TBID Num New Bind EquipLev Time",
        "EM_TDATA_BagPItem: Id Type OwnerID SubID nCapacity stObjs[]",
        "EM_TDATA_BagCEquip: Id Type OwnerID SubID nCapacity stObjs[4]",
        "EM_TDATA_BagPEquip: Id Type OwnerID SubID nCapacity stObjs[]",
        "EM_TDATA_BagPMat: Id Type OwnerID SubID nCapacity stObjs[]",
        "EM_TDATA_ArmyGroup: ArmyID PlayerID HeroPos0[20] HeroPos1[20] HeroPos2[20] HeroPos3[20] HeroPos4[20] " +
            "HeroPos5[20] HeroPos6[20] HeroPos7[20] HeroPos8[20] HeroPos9[20]",
        "EM_TDATA_SKILL: id OwnerID OwnerType SubID TBID Lev",
        "EM_TDATA_Guild: ID Name$ Lev Exp Verify RecruitInfo$ Notice$ Hostility Integral CreateTime$ WinPoint CurPoint " +
            "Rank Icon QuestVar[10]",
    };

    /// <summary>
    /// Splits one path segment: group 1 is the field name, group 2 the optional brackets, group 3
    /// their count (empty for a list), and group 4 the type mark. For "Attachment[3]" it gives
    /// Attachment, [3], 3 and no mark.
    /// </summary>
    static readonly Regex s_Field = new Regex(@"^(\w+)(\[(\d*)\])?([$%#]?)$");

    // Sending is by name and dispatch by the id in the header, so every message and record the code uses must resolve
    // through CTMsgDefMgr to a layout that has each field it touches, with its type and array count; a record's params
    // are in the order its reader takes them. Every MsgDef row has a layout, and a row whose id is an EM_TMSGDEF message
    // member carries that member's name.
    [Fact]
    public void EveryMessageTheCodeUsesHasItsLayout()
    {
        // Each fault is added here instead of failing at once, so the final assert names every
        // missing row and field together.
        List<string> listError = new List<string>();
        foreach (string strLine in s_Used)
        {
            // Only the first colon splits the key from the fields. A line with nothing after it,
            // such as "MsgClientInit:", has no specs and only checks that its row exists.
            int nColon = strLine.IndexOf(':');
            string strKey = strLine.Substring(0, nColon);
            CTMsgDef def = null;
            try
            {
                // For "A=B" each name must resolve, and the second must reach the same def as the
                // first, which is held in def.
                foreach (string strName in strKey.Split('='))
                {
                    // A name that begins with EM_ is parsed as an EM_TMSGDEF member and looked up
                    // by its number, and that includes the EM_TDATA_ records. Enum.Parse throws
                    // for an unknown member, and the catch below reports that like a missing row.
                    CTMsgDef one = strName.StartsWith("EM_")
                        ? CTMsgDefMgr.Instance.GetDef((int)Enum.Parse(typeof(ITMsgProc.EM_TMSGDEF), strName))
                        : CTMsgDefMgr.Instance.GetDef(strName);
                    // Id 0 is accepted only for the header layout named by s_strMsgHeaderName. Any
                    // other name that lands on id 0 counts as having no row.
                    if (one == null || (one.id == 0 && strName != CTMsgDefMgr.s_strMsgHeaderName) || (def != null && one != def))
                    {
                        throw new Exception("no row for " + strName);
                    }
                    def = one;
                }
            }
            catch (Exception e)
            {
                // A key that fails to resolve skips its fields, since there is no layout to check
                // them against.
                listError.Add(strKey + ": " + e.Message);
                continue;
            }
            // Holds the param index of the previous field, for the order check on records.
            int nLastIdx = -1;
            foreach (string strSpec in strLine.Substring(nColon + 1).Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries))
            {
                // The last dot splits the path prefix from a comma list of leaves.
                // "msgSub[12].TBLID,Active" gives msgSub[12].TBLID and msgSub[12].Active. With no
                // dot, nDot is -1, so the whole spec is the leaf list and each leaf is its own
                // path.
                int nDot = strSpec.LastIndexOf('.');
                foreach (string strLeaf in strSpec.Substring(nDot + 1).Split(','))
                {
                    string strPath = nDot < 0 ? strLeaf : strSpec.Substring(0, nDot + 1) + strLeaf;
                    CTMsgParamInfo info = CheckPath(def, strPath);
                    if (info == null)
                    {
                        listError.Add(strKey + ": " + strPath);
                    }
                    else if (strKey.StartsWith("EM_TDATA_"))
                    {
                        // Record fields are listed in reader order, so each must have a param
                        // index no lower than the one before it; equal indexes pass.
                        if (info.nIdx < nLastIdx)
                        {
                            listError.Add(strKey + ": " + strPath + " out of the reader's order");
                        }
                        nLastIdx = info.nIdx;
                    }
                }
            }
        }

        // This second pass works from the table side, checking each MsgDef row against the enum
        // and against a CTMsg built from its id. The loop starts at index 1, so the table's first
        // row is left out.
        CTBLLoader tbl = new CTBLLoader();
        tbl.LoadFromFile("config/tbl/MsgDef");
        for (int i = 1; i < tbl.GetLineCount(); i++)
        {
            tbl.GoToLineByIndex(i);
            int nID;
            string strName;
            tbl.GetIntByName("ID", out nID);
            tbl.GetStringByName("Name", out strName);
            // Ids with no enum member, and record ids, skip the name rule but still go through the
            // CTMsg check below.
            string strMember = Enum.IsDefined(typeof(ITMsgProc.EM_TMSGDEF), nID) ? ((ITMsgProc.EM_TMSGDEF)nID).ToString() : null;
            if (strMember != null && !strMember.StartsWith("EM_TDATA_"))
            {
                // The expected row name is Msg plus the member's stem, without a doubled Msg.
                // EM_TMSG_LoginRet gives MsgLoginRet. EM_TMSG_MsgValue gives the stem MsgValue,
                // trimmed to Value, so the name is MsgValue. Cutting by the length of EM_TMSG_
                // also fits the EM_TMsg_ members.
                string strStem = strMember.Substring("EM_TMSG_".Length);
                if ("Msg" + (strStem.StartsWith("Msg") ? strStem.Substring(3) : strStem) != strName)
                {
                    listError.Add("row " + nID + " " + strName + " is " + strMember);
                }
            }
            try
            {
                CTMsg msg = new CTMsg(nID);
                // The message built from the id must report the row's own name, and its layout may
                // be at most 65536 bytes. A constructor that throws is reported under the row too.
                if (msg.GetName() != strName || CTMsgDefMgr.Instance.GetDef(nID).nSize > 65536)
                {
                    listError.Add("row " + nID + " " + strName + ": " + msg.GetName() + ", " + CTMsgDefMgr.Instance.GetDef(nID).nSize + " bytes");
                }
            }
            catch (Exception e)
            {
                listError.Add("row " + nID + " " + strName + ": " + e.Message);
            }
        }
        // The failure message lists every fault, one per line.
        Assert.True(listError.Count == 0, string.Join("\n", listError.ToArray()));
    }

    // The param at the end of path (segments "name[N]" joined by '.'), or null when a segment is missing, has another
    // type, or has fewer entries than the code indexes.
    static CTMsgParamInfo CheckPath(CTMsgDef def, string strPath)
    {
        // Every segment before the last must be a sub-message; only the last one's type mark is
        // compared.
        string[] vSeg = strPath.Split('.');
        CTMsgParamInfo info = null;
        for (int i = 0; i < vSeg.Length; i++)
        {
            Match m = s_Field.Match(vSeg[i]);
            // def becomes null once a segment's param has no sub-layout, and the next segment then
            // fails here.
            info = def == null ? null : def.GetParamInfo(m.Groups[1].Value);
            if (info == null)
            {
                return null;
            }
            // A middle segment is expected to be of type msg. The last maps $ to string, % to
            // float, # to buff and no mark to int, while "msg" passes through unchanged.
            string strType = i < vSeg.Length - 1 ? "msg" : m.Groups[4].Value;
            EM_MsgParamType emType = CTMsgParamInfo.GetParamType(strType == "$" ? "string" : strType == "%" ? "float" : strType == "#" ? "buff" : strType == "" ? "int" : strType);
            // The needed entry count is 1 without brackets, N with [N], and 2 for empty brackets,
            // so a list must be a real array. "nIPs[]" therefore needs an int param with at least
            // 2 entries: a layout giving 4 passes, one giving 1 fails.
            int nCount = !m.Groups[2].Success ? 1 : m.Groups[3].Value.Length > 0 ? int.Parse(m.Groups[3].Value) : 2;
            if (info.emType != emType || info.nArrySize < nCount)
            {
                return null;
            }
            // Descends into the sub-message's layout for the next segment; the info returned is
            // the last segment's.
            def = info.subDef;
        }
        return info;
    }
}
