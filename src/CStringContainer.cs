/*
 * Stores text strings keyed by EMCONTENT and supplies them to code and to UILabels. Load reads ID
 * and Content columns from a CTBLLoader into m_mapContent, turning each literal backslash-n pair
 * into a newline. GetStringContent looks a string up by enum value or by member name and returns
 * an empty string on a miss. SetUIStringContent fills labels whose object name starts with "_UI".
 * CSceneMgr calls it for every label once a scene has loaded, so unless Load has run first, those
 * labels keep their existing text.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class CStringContainer
{
    private CStringContainer()
    {
    }
    
    private static CStringContainer m_Instance = null;
    public static CStringContainer Instance
    {
        get
        {
            if (m_Instance == null)
            {
                m_Instance = new CStringContainer();

            }

            return m_Instance;
        }
    }

    public static void Destroy()
    {
        m_Instance = null;
    }

    /// <summary>
    /// The literal "\\n" is the two characters backslash and n, as they appear in table text. Each
    /// pair becomes a real line break, and the result is both written back through the ref and
    /// returned. A null argument throws NullReferenceException.
    /// </summary>
    public static string Replace(ref string strDes)
    {
        strDes = strDes.Replace("\\n", "\n");
        return strDes;
    }

    /// <summary>
    /// Members without an explicit value take the previous value plus one. Each Start marker shares
    /// its value with the member after it, so the two names are the same dictionary key.
    /// </summary>
    public enum EMCONTENT
    {
        EMCONTENT_NULL = 0,
        // 只给UIP用的
        EMCONTENT_ScreenLogStart = 0x1,
		/// <summary>
		/// Alias of ScreenLogStart at 1; NetworkTimeout is then 2 and ChapterAward 3.
		/// </summary>
		EMCONTENT_ScreenLog_NewItems = 0x1,

        EMCONTENT_NetworkTimeout,
        //章节奖励
        EMCONTENT_ChapterAward,
        //无效点击
        EMCONTENT_InvalidClickStart = 0x14,
        /// <summary>
        /// Shares 0x14 = 20 with InvalidClickStart; the implicit members that follow run from
        /// EliteLock 21 to CommonExp 35.
        /// </summary>
        EMCONTENT_LevelLock = 0x14,
        EMCONTENT_EliteLock,
        EMCONTENT_ChapterRewardOver,
        EMCONTENT_ChapterStarLack,
        EMCONTENT_BettleHeroCountError,
        EMCONTENT_GlodInvalid,
        EMCONTENT_StaminaInvalid,
        EMCONTENT_JionCountInvalid,
        EMCONTENT_SweepError,
		EMCONTENT_StarInvalid,

        //等级不够
        EMCONTENT_RewardUnordered,
        //钱
        EMCONTENT_CommonMoney,
        //兵符
        EMCONTENT_CommonGold,
        //将魂
        EMCONTENT_CommonSoul,
        //勋章
        EMCONTENT_CommonMedal,
        //经验
        EMCONTENT_CommonExp,
        /// <summary>
        /// 0x50 is 80 and 0x63 is 99.
        /// </summary>
        EMCONTENT_InvalidClickEnd = 0x50,
        EMCONTENT_ScreenLogEnd = 0x63,

        /// <summary>
        /// 0x64 is 100 and 0xc7 is 199, with no members declared between them.
        /// </summary>
        EMCONTENT_SystemLogStart = 0x64,
        EMCONTENT_SystemLogEnd = 0xc7,

		//宝箱
		EMCONTENT_UIStart = 0xc8,
		/// <summary>
		/// Shares 0xC8 = 200 with UIStart. Counting on from the explicit values gives GVCharge 206
		/// and Return 210 after Close at 0xd1 = 209, then up to DareCount 238, before LevelNormal
		/// jumps to 240.
		/// </summary>
		EMCONTENT_UI_Treasure = 0xC8,
		//材料管理
		EMCONTENT_UI_Material = 0xc9,
		//进入
		EMCONTENT_UI_Enter = 0xcc,
		//VIP的充值
		EMCONTENT_UI_VCharge = 0xcd,
		//GVIP的充值
		EMCONTENT_UI_GVCharge,
		//关闭
		EMCONTENT_UI_Close = 0xd1,
        //返回
        EMCONTENT_UI_Return,
        //系统
        EMCONTENT_UI_System,
        //个人信息
        EMCONTENT_UI_Person,
        //修改名称
        EMCONTENT_UI_Player,
        //Mail
        EMCONTENT_UI_Mail,
        //删除
        EMCONTENT_UI_Delete,
        //卖出
        EMCONTENT_UI_PackSell,
        //卸下
        EMCONTENT_UI_PackBack,
        //已达最大等级
        EMCONTENT_UI_EquipLvOver,
        //铜钱不足
        EMCONTENT_UI_EquipNoMoney,
        //成功概率
        EMCONTENT_UI_EquipChance,
        //已经达到强化等级
        EMCONTENT_UI_EquipTenResOver,
        //铜钱不足
        EMCONTENT_UI_EquipTenResNoMoney,
        //达到最大等级无法强化
        EMCONTENT_UI_EquipTenResLvOver,
        //強化一次增加
        EMCONTENT_UI_EquipTenResGet,
        //一次強化需要花銭
        EMCONTENT_UI_EquipTenMoneyCost,
        //一次強化暴擊
        EMCONTENT_UI_EquipTenCritical,
        //一次強化成功
        EMCONTENT_UI_EquipTenSuccess,
        //一次強化失败
        EMCONTENT_UI_EquipTenFailed,
        //装备空欄位
        EMCONTENT_UI_GeneralListNoEquip,
        //强化成功
        EMCONTENT_UI_EquipOneSuccess,
        //强化失败
        EMCONTENT_UI_EquipOneFailed,
        //卖出获得铜币
        EMCONTENT_UI_PackSellGetMoney,
        //暴击强化
        EMCONTENT_UI_EquipOneCritical,
        //强化铜币不足
        EMCONTENT_UI_EquipMsgBoxNoMoney,
        //vip等级不足
        EMCONTENT_UI_EquipTenVipLevLimit,
        //铜钱不够兌换金钱嗎
        EMCONTENT_UI_EquipTenToBuyGold,
        //试炼开放等级
        EMCONTENT_UI_TrialsLock,
        //武道挑戰次數
        EMCONTENT_UI_DareCount,
        //關卡普通按键
        EMCONTENT_UI_LevelNormal = 240,
        //关卡精英按键
        EMCONTENT_UI_LevelElite,
        //购买次数
        EMCONTENT_UI_BuyJionCount,
        //开始战斗
        EMCONTENT_UI_BattleStart,
        //购买体力
        EMCONTENT_UI_BuyStamina,
        //重置次数
        EMCONTENT_UI_ResetJionCount,
        //请求购买体力
        EMCONTENT_UI_ReqBuyStamina,
        //退出邮件界面时，清除已领附件的已读邮件
        EMCONTENT_UI_ClearOverRead = 250,
        //全领
        EMCONTENT_UI_ReceiveAllAttachments,
        //领取附件
        EMCONTENT_UI_ReceiveAttachments,
        //标记已读
        EMCONTENT_UI_MarkRead,
        //附件(未领取)
        EMCONTENT_UI_Attachments,
        //已读
        EMCONTENT_UI_Read,
        //新的
        EMCONTENT_UI_New,

        //战斗反点
        EMCONTENT_UI_OverRoll = 258,
		//玩家排行榜
		EMCONTENT_UI_PVPPlayerRank = 260,
		//战斗力排行榜
		EMCONTENT_UI_PVPRank,
		//战斗记录
		EMCONTENT_UI_PVPRecord,
		//排名奖励
		EMCONTENT_UI_PVPReward,
		//战斗力倒三
		EMCONTENT_UI_PVPRankR,
		//竞技场
		EMCONTENT_UI_PVPPK,
		//竞技场主界面
		EMCONTENT_UI_PVPMain,
		//别人挑战我之后会刷新
		EMCONTENT_UI_PVPRefresh,
		//排名变化
		EMCONTENT_UI_PVPRecordRank,
		//战斗力变化
		EMCONTENT_UI_PVPRecordCombat,
		//挑战次数
		EMCONTENT_UI_PVPDuelNum,
		//冷却时间
		EMCONTENT_UI_PVPColdTime,
		//刷新倒计时
		EMCONTENT_UI_PVPRefreshCD,
		//剩余挑战	刷新挑战次数
		EMCONTENT_UI_PVPRefreshDuelNum,
		//挑战次数剩余
		EMCONTENT_UI_PVPNoDuelNum,
		//挑战冷却倒计时
		EMCONTENT_UI_PVPDuelInCD,
		//剩余刷新次数
		EMCONTENT_UI_PVPNoRefreshDuelNum,
		//刷新倒计时
		EMCONTENT_UI_PVPDoRefreshCD,
		//对手剩余挑战次		刷新挑战次数
		EMCONTENT_UI_PVPLastRefreshDuelNum,
		//刷新挑战次数
		EMCONTENT_UI_PVPDoRefreshDuelNum,
		//排名奖励
		EMCONTENT_UI_PVPRewardRank,
		//商店
		EMCONTENT_UI_PVPShop,
		//出战成员
		EMCONTENT_UI_PVPGuildMemberNum,
		//本周军团连胜数
		EMCONTENT_UI_PVPGuildCurAllWin,
		//军团积分
		EMCONTENT_UI_PVPGuildPoint,
		//历史连胜数
		EMCONTENT_UI_PVPGuildAllWin,
		//积分规则
		EMCONTENT_UI_PVPGuildRuleShow,	
		//本周军团排名
		EMCONTENT_UI_PVPGuildCurRank,
		//军团排名
		EMCONTENT_UI_PVPGuildNoneRank,	
		//剩余挑战次数
		EMCONTENT_UI_PVPGuildNoneDuelCount,	
		//冷却时间
		EMCONTENT_UI_PVPGuildColdTime,		
		//剩余挑战次数	刷新挑战次数
		EMCONTENT_UI_PVPGuildDuelCount,
        //设置布阵
        EMCONTENT_UI_ReviseLayout,
        /// <summary>
        /// Still counting from PVPPlayerRank at 260: ReviseLayout is 292, InspectEnemy 293 and so
        /// on, up to PVPGuildRefreshNumBtn at 319.
        /// </summary>
        EMCONTENT_UI_InspectEnemy,
        EMCONTENT_UI_MineCombat,
        EMCONTENT_UI_EnemyCombat,
        EMCONTENT_UI_HeroNum,
        EMCONTENT_UI_LackHero,
        EMCONTENT_UI_BattleMax,
        EMCONTENT_UI_SweepCount,
        EMCONTENT_UI_CostSweepCount,
        EMCONTENT_UI_CostStamina,
        EMCONTENT_UI_AddHeroLvUp,
        EMCONTENT_UI_AddHeroCount,
        EMCONTENT_UI_GetExp,
        EMCONTENT_UI_HeroLvUp,
        EMCONTENT_UI_DesLVMax,
        EMCONTENT_UI_BattleNum,
        EMCONTENT_UI_RebirthNum,
        EMCONTENT_UI_FloorResetCount,
        EMCONTENT_UI_FloorReset,
        EMCONTENT_UI_RebirthHero,
        EMCONTENT_UI_RebirthAdd,
        EMCONTENT_UI_NoEnoughItem,
        EMCONTENT_UI_PVPGuildRefreshCD,
        EMCONTENT_UI_PVPGuildRefreshNum,
        EMCONTENT_UI_PVPGuildCurBattleInfo,
        EMCONTENT_UI_PVPGuildDuelStart,
        EMCONTENT_UI_PVPGuildRefreshCDBtn,
        EMCONTENT_UI_PVPGuildRefreshNumBtn,
        /// <summary>
        /// Shop values run 400 to 404, restart at 406 up to 411, and again at 415 and 416.
        /// ShowDropRoll takes 417, and after 420 and 421, Victory and Failure are 422 and 423.
        /// </summary>
        EMCONTENT_UI_ShopRefreshTime = 400,
        EMCONTENT_UI_ShopBuyByMoney,
        EMCONTENT_UI_ShopBuyByGold,
        EMCONTENT_UI_ShopRefreshByMoney,
        EMCONTENT_UI_ShopBuyFail,
        EMCONTENT_UI_ShopNoMoneyRefresh = 406,
        EMCONTENT_UI_ShopIsPurchased,
        EMCONTENT_UI_ShopDiscountPrice,
        EMCONTENT_UI_ShopVipRight,
        EMCONTENT_UI_ShopNormalRight,
        EMCONTENT_UI_ShopVipLimit,
        EMCONTENT_UI_ShopNormalSeller = 415,
        EMCONTENT_UI_ShopVipSeller,

        ENCONTENT_UI_ShowDropRoll,
        EMCONTENT_UI_ItemSrcNormalRound = 420,
        EMCONTENT_UI_ItemSrcHardRound,

        //战斗胜利
        EMCONTENT_UI_Victory,
        //战斗失败
        EMCONTENT_UI_Failure,
        //扫荡
        EMCONTENT_UI_RaidSleep = 435,
        //试炼主标题
        EMCONTENT_UI_TrialsTitle = 440,
        //试炼内容描述
        EMCONTENT_UI_TrialsDes,
        EMCONTENT_UI_SystemUnlockDes = 450,
        //翻牌反点
        EMCONTENT_UI_RollNoCount = 460,
        //大分队扫荡完成
        EMCONTENT_UI_RaidComplate = 461,
        /// <summary>
        /// Declared out of order, but these explicit values land in the 412 to 414 gap the shop
        /// block leaves, so they clash with no other member.
        /// </summary>
        EMCONTENT_UI_PvPShopRefresh = 412,
        EMCONTENT_UI_PvPShopRefreshNoMedal = 413,
        EMCONTENT_UI_PvPShopBuy = 414,
        EMCONTENT_UI_PlayerSkillNextLock = 495,
        EMCONTENT_UI_PlayerSkillMax = 496,
        EMCONTENT_UI_UnlockSkillByStep = 497,
        EMCONTENT_UI_Lack = 498,
        EMCONTENT_UI_HaveReceived = 499,
        EMCONTENT_UI_SkillLevUpLackResources = 500,
        //上阵
        EMCONTENT_UI_GeneralBeFight = 501,
        //未上阵
        EMCONTENT_UI_GeneralNotFight = 502,
        //无材料
        EMCONTENT_UI_NoMaterial = 503,
        /// <summary>
        /// Explicit 504 and 505, continuing the block that began at 501.
        /// </summary>
        EMCONTENT_UI_SoldierNum = 504,
        EMCONTENT_UI_NeedGeneralLev = 505,
        //招募次数
        EMCONTENT_UI_RecruitFreeTimes = 506,
        //招募消耗铜钱
        EMCONTENT_UI_RecruitCostMoney = 507,
        //招募消耗兵粮
        EMCONTENT_UI_RecruitCostRice = 508,
        //戰役結算
        EMCONTENT_UI_QuestDone = 509,
        /// <summary>
        /// Continuing from QuestDone 509, this run reaches HasGet at 529.
        /// </summary>
        EMCONTENT_UI_QuestSucc,
        EMCONTENT_UI_QuestNomal,
        //將魂不足
        EMCONTENT_UI_NoSouls,
        //遣散
        EMCONTENT_UI_Discharge,
        EMCONTENT_UI_SoldierResetInfo,
        EMCONTENT_UI_DischargeInfo,
        EMCONTENT_UI_ExtractExp,
        EMCONTENT_UI_Reset,
        EMCONTENT_UI_DischargeLev,
        EMCONTENT_UI_SoldierResetLev,
        EMCONTENT_UI_HeroToSouls,
        EMCONTENT_UI_HpInfo,
        EMCONTENT_UI_AtkInfo,
        EMCONTENT_UI_DefInfo,
        EMCONTENT_UI_StrInfo,
        EMCONTENT_UI_IntInfo,
        EMCONTENT_UI_OrdInfo,
        EMCONTENT_UI_NoRoll,
        EMCONTENT_UI_NoGet,
        EMCONTENT_UI_HasGet,
        //军团加入偏向
        EMCONTENT_UI_AllianceJoin = 550,
        /// <summary>
        /// Counting on from AllianceJoin at 550, this run ends with AllianceNoName at 580.
        /// </summary>
        EMCONTENT_UI_AllianceJoining,
        EMCONTENT_UI_AllianceNumber,
        EMCONTENT_UI_AllianceNoPve,
        EMCONTENT_UI_AllianceNoPvp,
        EMCONTENT_UI_AllianceNoReward,
        EMCONTENT_UI_AllianceGetHelp,
        EMCONTENT_UI_AllianceQuit,
        EMCONTENT_UI_AllianceName,
        EMCONTENT_UI_AllianceKick,
        EMCONTENT_UI_AllianceSupSuc,
        EMCONTENT_UI_AllianceLeader,
        EMCONTENT_UI_AllianceAssistant,
        EMCONTENT_UI_AllianceMember,
        EMCONTENT_UI_AllianceDissolveBtn,
        EMCONTENT_UI_AllianceQuitBtn,
        EMCONTENT_UI_AllianceSupMoney,
        EMCONTENT_UI_AllianceSupRice,
        EMCONTENT_UI_GuildRaidReward,
        EMCONTENT_UI_AllianceNoRight,
        EMCONTENT_UI_AllianceNoSupCount,
        EMCONTENT_UI_AllianceNoSup,
        EMCONTENT_UI_AllianceJoined,
        EMCONTENT_UI_AllianceJoinSuc,
        EMCONTENT_UI_AllianceJoinBan,
        EMCONTENT_UI_AllianceHelpLow,
        EMCONTENT_UI_AllianceSupUnlock,
        EMCONTENT_UI_AllianceNumLimit,
        EMCONTENT_UI_AllianceLeaderNumLimit,
        EMCONTENT_UI_AllianceSupLeftCount,
        EMCONTENT_UI_AllianceNoName,
        //VIP主界面
        EMCONTENT_UI_VIPMorePay = 600,
        /// <summary>
        /// Counting on from VIPMorePay at 600, this run ends with VIPRechargeMultiRate at 624.
        /// </summary>
        EMCONTENT_UI_VIPGift,
        EMCONTENT_UI_VIPWelfare,
        EMCONTENT_UI_VIPPick,
        EMCONTENT_UI_VIPBuy,
        EMCONTENT_UI_VIPPrice,
        EMCONTENT_UI_VIPSoldOut,
        EMCONTENT_UI_VIPNotEnough,
        EMCONTENT_UI_VIPGetOut,
        EMCONTENT_UI_VIPForFree,
        EMCONTENT_UI_NoCountBuyVip,
        EMCONTENT_UI_UseCountMax,
        EMCONTENT_UI_VIPRechargeRate,
        EMCONTENT_UI_VIPBuyRate,
        EMCONTENT_UI_VIPMonthCard,
        EMCONTENT_UI_VIPMonthCardDetail,
        EMCONTENT_UI_VIPWeekCard,
        EMCONTENT_UI_VIPWeekCardDetail,
        EMCONTENT_UI_VIPRechargeTitle,
        EMCONTENT_UI_VIPRechargeDetail,
        EMCONTENT_UI_VIPRechargeMultiDetail,
        EMCONTENT_UI_VIPHasGotten,
        EMCONTENT_UI_VIPHasBuy,
        EMCONTENT_UI_VIPRechargeNoSendDetail,
        EMCONTENT_UI_VIPRechargeMultiRate,
        //人界面属性提示
        EMCONTENT_UI_RoleLevUp = 650,
        /// <summary>
        /// Role level-up values run 650 to 656; BuyStaminaCount is set apart at 660.
        /// </summary>
        EMCONTENT_UI_RoleLevUpStamina,
        EMCONTENT_UI_RoleLevUpGeneralLev,
        EMCONTENT_UI_RoleLevUpGeneralNum,
        EMCONTENT_UI_RoleLevUpSkillLev,
        EMCONTENT_UI_RoleLevUpSoldierStep,
        EMCONTENT_UI_RoleLevUpAddition,
        EMCONTENT_UI_BuyStaminaCount = 660,

        /// <summary>
        /// Quick-buy values are 699 and then 700 to 708, followed by ActivityBuySold 709 and
        /// ActivityBuyDetail 710.
        /// </summary>
        EMCONTENT_UI_QuickBuyCountAndMaxCount = 699,
        EMCONTENT_UI_QuickBuyStamina = 700,
        EMCONTENT_UI_QuickBuyMoney,
        EMCONTENT_UI_QuickBuySoul,
        EMCONTENT_UI_QuickBuyCount,
        EMCONTENT_UI_QuickBuyNoStamina,
        EMCONTENT_UI_QuickBuyNoMoney,
        EMCONTENT_UI_QuickBuyNoSoul,
        EMCONTENT_UI_QuickBuyFail,
        EMCONTENT_UI_QuickBuySuccess,
        EMCONTENT_UI_ActivityBuySold,
        EMCONTENT_UI_ActivityBuyDetail,

        //签到界面
        EMCONTENT_UI_SignInMonth = 800,
        /// <summary>
        /// Sign-in values run 800 to 805.
        /// </summary>
        EMCONTENT_UI_SignInVip,
        EMCONTENT_UI_SignCounts,
        EMCONTENT_UI_ResignCounts,
        EMCONTENT_UI_SignNotFinish,
        EMCONTENT_UI_SignNote,

        //登录
        EMCONTENT_UI_Account = 810,
        /// <summary>
        /// Login input values run 810 to 815.
        /// </summary>
        EMCONTENT_UI_Password,
        EMCONTENT_UI_ConfirmPsw,
        EMCONTENT_UI_InputCharName,
        EMCONTENT_UI_InputAccount,
        EMCONTENT_UI_InputPassword,

        //活动界面
        EMCONTENT_UI_ActivLeftCount = 820,
        /// <summary>
        /// Activity values run 820 to 827.
        /// </summary>
        EMCONTENT_UI_ActivNeedStamina,
        EMCONTENT_UI_ActivNeedLev,
        EMCONTENT_UI_ActivOpenDays,
        EMCONTENT_UI_ActivCD,
        EMCONTENT_UI_ActivNoCount,
        EMCONTENT_UI_ActivNoLev,
        EMCONTENT_UI_ActivTigerCount,
		/// <summary>
		/// Explicit 900 to 905.
		/// </summary>
		EMCONTENT_UI_PlayerSkillUnlockLevel = 900,
        EMCONTENT_UI_AttrMoney = 901,
        EMCONTENT_UI_AttrRice = 902,
        EMCONTENT_UI_AttrSoul = 903,
        EMCONTENT_UI_AttrExploit = 904,
        EMCONTENT_UI_AttrNum = 905,
      
		/// <summary>
		/// 0x44b is 1099, one below the MsgBox block.
		/// </summary>
		EMCONTENT_UIEND = 0x44b,
        
        /// <summary>
        /// EMCONTENT_MsgBox and UnlockRsetCount are both 1100; the next three are 1101 to 1103.
        /// </summary>
        EMCONTENT_MsgBox = 1100,
        EMCONTENT_MsgBox_UnlockRsetCount = 1100,
        EMCONTENT_MsgBox_ResetCount,
		EMCONTENT_MsgBox_UnlockSweep,
        EMCONTENT_MsgBox_UnlockSweepAll,
        /// <summary>
        /// 0x460 to 0x467 are 1120 to 1127.
        /// </summary>
        EMCONTENT_MsgBox_LoginFailed = 0x460,
        EMCONTENT_MsgBox_ErrorUserInfo = 0x461,
        EMCONTENT_MsgBox_RegFailed = 0x462,
        EMCONTENT_MsgBox_OprUnknownError = 0x463,
        EMCONTENT_MsgBox_KickAccount = 0x464,
        EMCONTENT_MsgBox_VersionMismatch = 0x465,
		EMCONTENT_MsgBox_LoginNoNeed = 0x466,
        EMCONTENT_MsgBox_LogoutFailed = 0x467,

        /// <summary>
        /// 0x46a to 0x46e are 1130 to 1134.
        /// </summary>
        EMCONTENT_MsgBox_RegisterSucc = 0x46a,
        EMCONTENT_MsgBox_DuplicationUser = 0x46b,
        EMCONTENT_MsgBox_DuplicationChar = 0x46c,
        EMCONTENT_MsgBox_BindAccountSucc = 0x46d,
        EMCONTENT_MsgBox_ReadyToExit = 0x46e,

        /// <summary>
        /// 0x474 to 0x477 are 1140 to 1143; the implicit members after them run from ErrorCharInput
        /// 1144 to ErrorPasswordInconsistent 1148.
        /// </summary>
        EMCONTENT_MsgBox_ServerDisconnected = 0x474,
        EMCONTENT_MsgBox_NetworkError = 0x475, 
        EMCONTENT_MsgBox_ErrorAccountInput = 0x476, 
        EMCONTENT_MsgBox_ErrorPasswordInput = 0x477,
		EMCONTENT_MsgBox_ErrorCharInput,
		EMCONTENT_MsgBox_ErrorAccountLength,	
		EMCONTENT_MsgBox_ErrorPasswordLength,
		EMCONTENT_MsgBox_ErrorCharLength,
		EMCONTENT_MsgBox_ErrorPasswordInconsistent,

		/// <summary>
		/// 0x4B0 is 1200.
		/// </summary>
		EMCONTENT_MsgBoxEnd = 0x4B0,
        
        /// <summary>
        /// Shares 0x514 = 1300 with RewardChapter; Clearance and TrialsDone are 1301 and 1302.
        /// </summary>
        EMCONTENT_PlatformSDK = 0x514,
        EMCONTENT_PlatformSDK_RewardChapter = 0x514,
        EMCONTENT_PlatformSDK_Clearance = 0x515,
        EMCONTENT_PlatformSDK_TrialsDone = 0x516,

        /// <summary>
        /// 0x517 is 1303; the members declared after it have larger values.
        /// </summary>
        EMCONTENT_MAX = 0x517,

        EMCONTENT_UI_HeroStage1 = 0x520,    // 0x520起为各阶的提示
        /// <summary>
        /// 0x530 is 1328; the implicit members after it run from CHAT_0 1329 to CHW_103 1340.
        /// </summary>
        EMCONTENT_CHAT_HUAB = 0x530,
        EMCONTENT_CHAT_0,
        EMCONTENT__ENW_101,
        EMCONTENT__ENW_102,
        EMCONTENT__ENW_103,
        EMCONTENT__ENW_104,
        EMCONTENT__LGW_101,
        EMCONTENT__LGW_102,
        EMCONTENT__LGW_103,
        EMCONTENT__LGW_104,
        EMCONTENT__CHW_100,
        EMCONTENT__CHW_101,
        EMCONTENT__CHW_103,
    }

    /// <summary>
    /// One table row: the ID column cast to EMCONTENT and the Content text with line breaks already
    /// converted.
    /// </summary>
    public class ST_StringContent
    {
        public EMCONTENT emID;
        public string szContent = string.Empty;
    }

    /// <summary>
    /// Keyed by enum value, so alias names resolve to the same entry.
    /// </summary>
    protected Dictionary<EMCONTENT, ST_StringContent> m_mapContent = new Dictionary<EMCONTENT, ST_StringContent>();

    /// <summary>
    /// Each row is selected with GoToLineByIndex before its columns are read by name. An ID with no
    /// matching member is still cast and stored under that number. Dictionary.Add throws
    /// ArgumentException on a repeated ID, including IDs already stored by an earlier Load, since
    /// the map is never cleared here.
    /// </summary>
    public void Load(CTBLLoader loaderBuild, int nFileIndex = 0)
    {
        Int32 iLineNum = loaderBuild.GetLineCount();
        for(int i = 0; i < iLineNum; ++i)
        {
            loaderBuild.GoToLineByIndex(i);

            ST_StringContent objContent = new ST_StringContent();
            Int32 nTmp = 0;
            loaderBuild.GetIntByName("ID", out nTmp);
            objContent.emID = (EMCONTENT)nTmp;
            loaderBuild.GetStringByName("Content", out objContent.szContent);

            //替换掉unity上的无效换行
            Replace(ref objContent.szContent);

            m_mapContent.Add(objContent.emID, objContent);
        }

        // Runs once after all rows of this call are stored.
        InitOtherInfo();
    }

    /// <summary>
    /// A miss returns string.Empty rather than null, so callers can use string.IsNullOrEmpty as the
    /// not-found test.
    /// </summary>
    public String GetStringContent(EMCONTENT emID)
    {
        ST_StringContent retContent = null;
        if (m_mapContent.TryGetValue(emID, out retContent))
        {
            return retContent.szContent;
        }

        return string.Empty;
    }

    public String GetStringContent(String strID)
    {
        // The name is parsed by StrToEnum and the resulting value looked up; alias names such as
        // EMCONTENT_UIStart reach the same entry as EMCONTENT_UI_Treasure.
        EMCONTENT emID = (EMCONTENT)StrToEnum<EMCONTENT>.Parse(strID);
        return GetStringContent(emID);
    }

    public void SetUIStringContent(UILabel label)
    {
        //如果别人设置了，就不要设置
        if (label.name.StartsWith("_UI"))
        {
            // Example: a label named "_UI_Close" builds "EMCONTENT_UI_Close", value 209. If no
            // text is stored for it, the label keeps its current text.
            string str = GetStringContent("EMCONTENT" + label.name);
            if (!string.IsNullOrEmpty(str))
            {
                label.text = str;
            }
        }
    }

    public void ResetUILabelName(UILabel label)
    {
        // After renaming, SetUIStringContent skips the label, because "label" does not start with
        // "_UI".
        if (label.name.StartsWith("_UI"))
            label.name = "label";
    }

    public void InitOtherInfo()
    {
        
    }
}
