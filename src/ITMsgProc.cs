/*
 * Runs the client side of a framed TCP protocol: it connects asynchronously, sends each message as
 * a compressed, byte-shifted frame, and rebuilds incoming frames into decoded messages that it
 * hands to the m_pdg delegate. SocketCallback and ProcRead handle connect and read completions,
 * which can run on a thread-pool thread, and push complete frames into m_MsgPool under a lock.
 * Update drains that queue on its caller's thread and calls ProcMsg, which decompresses a frame,
 * reads the message id and dispatches the message. Connection state lives in m_emConnState, and
 * completions from a TcpClient that DisConnect has replaced are ignored by comparing it with
 * m_Client. Sending needs EM_Connected, except in EM_MockRemote, where messages go to
 * CTMsgRemoteProc instead of the socket.
 */
using System;
using System.Collections;
using System.IO;
using System.Runtime.InteropServices;
using System.Collections.Generic;
using System.Net;
using System.Diagnostics;
using System.Net.Sockets;
using System.Threading;
using System.Text;

/// <summary>
/// 所有的信息分类决定了解析，要不要丢给逻辑部分
/// </summary>
public class ITMsgProc
{
    /// <summary>
    /// Signature of the handlers on m_pdg; each one receives one fully decoded message from
    /// ProcMsg.
    /// </summary>
    public delegate void ProcMsgDg(CTMsg objMsg);

    public ITMsgProc()
    {
        // ProcTMsg is virtual, so a subclass override is what m_pdg calls for every decoded
        // message; more handlers can be added to m_pdg with +=.
        m_pdg += ProcTMsg;
    }

    //和服务器对应的信息
    public enum ENUM_MsgResult
    {
        //[0-65535] 当需要User提示的错误码
        ENUM_MsgResult_Null = 0,
        /// <summary>
        /// Members without an explicit value count on from the one before, so LayoutComplate is 1
        /// and RaidComplate is 6, just before the explicit 7.
        /// </summary>
        ENUM_MsgResult_LayoutComplate, //布局成功
        ENUM_MsgResult_ResetJionCountComplate,//重置Jion成功
        ENUM_MsgResult_ResetAllJionCountComplate,//重置所有成功

        ENUM_MsgResult_ChapterAwardComplate,//领取章节宝箱成功
        ENUM_MsgResult_TrialsComplate,//试炼模式购买重置
        ENUM_MsgResult_RaidComplate,//重置副本购买重置

        //需要在UI进行跳转需要的信息
        ENUM_MsgResult_LayoutToPVE = 7,// 所有军团都必须上阵
        ENUM_MsgResult_LayoutToPVP = 8,//进行PVP布阵
        ENUM_MsgResult_LayoutToTrials = 9,//进行Trials
        ENUM_MsgResult_LayoutToGuildRaid = 10,// 公会副本进入

        //物品使用报错
        ENUM_MsgResult_NullItem = 11,//物品为空
        ENUM_MsgResult_NullItemInfo = 12,//不存在此物品
        ENUM_MsgResult_ErroeEquipType = 13,
        ENUM_MsgResult_EquipFailed = 14,//装备失败，装备身上与装备要穿戴的位置不符
        ENUM_MsgResult_EquipOver = 15,//不能继续装备,装备数量已达上限
        ENUM_MsgResult_UnEquipFailed = 16,//卸载失败，背包已满
        ENUM_MsgResult_UnEquipOver =17,//卸载装备
        ENUM_MsgResult_MoveItemFailed = 18,// 交换道具失败

        //活动
        ENUM_MsgResult_NoMoney = 19,//金币不足
        ENUM_MsgResult_NoRiece = 20,//粮食不足
        ENUM_MsgResult_LayoutToActiv = 21,// 活动副本进入
        //范围外的错误码
        ENUM_MsgResult_ExceptionMask = 65536,
        /// <summary>
        /// Codes after ExceptionMask also count on from it: ChapterStarLack is 65537 and
        /// ErrorEquipPos, the last member, is 65547, so inserting a member here shifts every value
        /// after it.
        /// </summary>
        ENUM_MsgResult_ChapterStarLack,//不满足领取条件.充值等级不足
        ENUM_MsgResult_ChapterRewardOver,//已经领取光了
        ENUM_MsgResult_ChapterChangeDifficulty,//更换章节难度

        ENUM_MsgResult_BettleHeros,//出战英雄不合法
        Enum_MsgResult_StaminaInvalid,// 体力不足
        ENUM_MsgResult_GlodInvalid,//金钱不足
        ENUM_MsgResult_JionCountInvalid,//次数不足
        ENUM_MsgResult_SweepError,// 不能扫荡

        //出现集结和升迁的运行错误
        ENUM_MsgResult_ReadyWarDonExistCharID, // 集结军团ID在皇后军团中出现
	   ENUM_MsgResult_ErrorProfession,//职业错误
        ENUM_MsgResult_ErrorEquipPos//装备装备位置错误
    };
    // 同服务器定义的类型
    public enum EM_TMSGDEF
    {
	/// <summary>
	/// Every id has an explicit number, so order in the list does not matter; EM_TMSG_GMMsg sits
	/// among the 1017x ids but its value is 16087, and the EM_TDATA ids start at 20001.
	/// </summary>
	EM_TMSG_BEGIN			= 10000,
	EM_TMSG_Test			= 10001,
	EM_TMSG_HandClasp		= 10003,
	EM_TMSG_SynAccId		= 10004,
	EM_TMSG_EntryWorld		= 10007,
	EM_TMSG_EntryWorldRet		= 10008,
	EM_TMSG_CharEntryWorld		= 10009,
	EM_TMSG_CheckSession		= 10010,
	EM_TMSG_CheckSessionAck		= 10011,
	EM_TMSG_Login			= 10012,
	EM_TMSG_LoginRet		= 10013,
	EM_TMSG_BindAccount		= 10014,
	EM_TMSG_CommonAck		= 10020,
	EM_TMSG_MsgValue		= 10025,
	EM_TMSG_SyncQuestBroken		= 10037,
	EM_TMSG_SyncQuestInfo		= 10038,
	EM_TMSG_SyncQuestSucc		= 10039,
	
	EM_TMSG_Cmd			= 10040,
	EM_TMSG_PlayerBriefReq		= 10042,
	EM_TMSG_CreateChar		= 10047,
	EM_TMSG_CreateCharAck		= 10048,
	EM_TMSG_SyncBaseInfo		= 10049,
	EM_TMSG_SynPlayerBrief		= 10050,
	
	EM_TMSG_SynRankList		= 10052,
	EM_TMSG_UnRegPlayerBrief	= 10054,
	EM_TMSG_SynBuildInAttr		= 10055,
	EM_TMSG_DelChar			= 10056,
	EM_TMSG_DelCharAck		= 10057,
	
	EM_TMSG_RMTDATA			= 10060,
	
	EM_TMSG_SynMails		= 10065,
	
	EM_TMSG_Chat			= 10070,
	EM_TMSG_ChgHel			= 10073,
	EM_TMSG_ReConn			= 10074,    //重连

	EM_TMSG_SyncChannel		= 10080,  
	EM_TMSG_ClientInit		= 10092, 

	//3D聊天相关
	EM_TMSG_ReqTalking		= 10100,
	EM_TMSG_AckTalking		= 10101,
	EM_TMSG_ReqVersion		= 10102,
	EM_TMSG_AckVersion		= 10103,
	//查找用户
	EM_TMSG_SCHPlayer		= 10105,
	EM_TMSG_AckSchPlayer		= 10106,
	EM_TMSG_ReceiveQuest		= 10107,
	EM_TMSG_QuestVarChg		= 10108,

	//道具相关
	EM_TMSG_Equip			= 10110,
	EM_TMSG_EquipAck		= 10111,
	EM_TMSG_UnEquip			= 10112,
	EM_TMSG_UnEquipAck		= 10113,
	EM_TMSG_UseItem			= 10114,
	EM_TMSG_EquipStrength		= 10115,//装备强化
	EM_TMSG_EquipStrengthAck	= 10116,
	EM_TMSG_BagObjNew		= 10117,
	EM_TMSG_ShowBoxReward		= 10118,//宝箱显示
	EM_TMSG_SynSAtomBuff		= 10119,//吊坠，锅，龙鳞同步buff

	EM_TMSG_ShowCharReward		= 10120,//显示怨灵碎片魂石

	EM_TMSG_CoolDown		= 10130,

	EM_TMSG_MsgSellBagItem		= 10135,  
	EM_TMSG_MsgPostEnterGameEnd	= 10136, 
	EM_TMSG_MsgBuyMoney		= 10137,     //买入金钱
	EM_TMSG_MsgBuyMoneyAck		= 10138,     //买入金钱ACK
	EM_TMSG_MsgSellBagItemAck	= 10139,     

	EM_TMSG_MsgRecruit		= 10140,     //招募 告诉服务器是否概率
	EM_TMSG_MsgRecruitAck		= 10141,     //招募 返回服务器信息
	EM_TMSG_MsgCharSoldier		= 10142,
	EM_TMSG_MsgSoldierLevUp		= 10143,     //招募 晋级
	EM_TMSG_MsgSynSkill		= 10144,     

	//集结相关
	EM_TMSG_MsgSynRaid		= 10147,     //同步集结副本
	EM_TMSG_MsgSynRaidDrop		= 10148,     //同步集结副本掉宝时的信息
	EM_TMSG_MsgRollDropItem		= 10149,     //需求掉的宝物
	EM_TMSG_FightWinReq		= 10150,
	EM_TMSG_FightWinRes		= 10151,
	EM_TMSG_Discharge		= 10152, //升迁兽魂，武器，坐驾，将记录同步到客户端

	//镜像副本
	EM_TMSG_MsgSynMirroring		= 10153, //反应集结集结后掉落的装备同步到客户端

	//商店相关
	EM_TMSG_ShopInfoReq		= 10160,//客户端请求某个商店信息
	EM_TMSG_ShopInfoRes		= 10161,//服务器返回有商店信息
	EM_TMSG_ShopRefreshReq		= 10162,//不在予求、统一刷新
	EM_TMSG_ShopInfoItem		= 10163,//道具信息	商品列表
	EM_TMSG_ShopBuyReq		= 10164,//购买商品请求
	EM_TMSG_QuickBuyReq		= 10165,//站内信件快乐购买请求
	EM_TMSG_QuickBuyRes		= 10166,
	EM_TMSG_PvPShopInfoRes		= 10167,//服务器返回PVP商店信息

	/// GM相關
	EM_TMSG_GMMsg			= 16087,		//GM消息

	EM_TMSG_VipDetailReq		= 10170,		//VIP信息请求
	EM_TMSG_VipDetailRes		= 10171,		//VIP信息相应
	EM_TMSG_VipRewardPickReq	= 10172,		//领取VIP奖励
	EM_TMSG_VipRewardPickRes	= 10173,		//领取VIP奖励

	EM_TMSG_DuelEvent		= 10180,		//PVP事件
	EM_TMSG_DuelRecord		= 10181,		//PVP战报
    //pvp 
    EM_TMSG_DuelEventGuild      = 10182,        //gpvp事件
    EM_TMSG_DuelGuildRankList   = 10183,       //gpvp list
    EM_TMSG_DuelGuildRecordList = 10184,       //战报啊
    EM_TMSG_DuelGuildEnemyInfo  = 10185,       //对手信息
    EM_TMSG_DuelRobotInit       = 10186,           //机器人同步

	EM_TMSG_SignDetailReq		= 10190,		//签到详细信息请求
	EM_TMSG_SignDetailRes		= 10191,		//签到详细信息回应
	EM_TMSG_SignInReq		= 10192,		//签到请求
	EM_TMSG_SignInRes		= 10193,		//签到结果
        EM_TMSG_SignDetailDaily		= 10194,

	//练兵相关
	
	EM_TMSG_PlayerSkillToggleReq	= 10200,  //激活锁定技能请求
	EM_TMSG_PlayerSkillToggleRes	= 10201,  //激活锁定技能相应
	EM_TMSG_PlayerSkillLvUpReq	    = 10202,  //技能升级请求
	EM_TMSG_PlayerSkillLvUpRes	    = 10203,  //技能升级相应
	EM_TMsg_PlayerSkillListRes	    = 10204,//同步人物背法所有技能
  //activity
	EM_TMsg_ActivityListReq		= 10300,
	EM_TMsg_ActivityListRes             = 10301,
	EM_TMsg_ActivityListItem            = 10302,
	EM_TMSG_ActivityTigerUseRes       = 10303,
	EM_TMSG_ActivityBuyInfoRes           = 10304,
	EM_TMSG_ActivityBuyItemRes           = 10305,
	EM_TMSG_ActivityBuyInfoItem          = 10306,

		//game master
		EM_TMSG_DebugCmd		= 15000, // 發送 GM 指令
		EM_TMSG_FlyText                 = 16050,          //marquee浮动文字

		EM_TMSG_SyncHelpVar             = 16060,        //同步env变量值
		EM_TMSG_SetHelpVar              = 16061,        //设置env变量值
		//预订ID
		EM_TMSG_OrderID                 = 16062,           //取预定id
		EM_TMSG_OrderIDAck              = 16063,           //预订回应 
		//战斗
		EM_TMSG_Battle                  = 16064,             //战斗信息
		EM_TMSG_BattleAsk               = 16065,             //战斗ACK
		//扫荡
		EM_TMSG_Sweep                   = 16066,
		EM_TMSG_SweepAck                = 16067,  //扫荡返回
		//阵型改变
		EM_TMSG_ArmyCharChg             =16068,      //阵容变化

		//公会
		EM_TMSG_SynGuildInfo		= 16071,	//　自己公會訊息
		EM_TMSG_SynMemberInfo		= 16072,	//　成員倆表訊息
		EM_TMSG_ApplyInfo               = 16073,	//  同步申請列表
		EM_TMSG_ProcApplyInfo		= 16074,	//	處理申請訊息
		EM_TMSG_CreateGuild		= 16075,	//	請求創建公會
		EM_TMSG_QuitGuild		= 16076,	//	請求退出公會
		EM_TMSG_KickMember		= 16077,	//	請求踢出成員
		EM_TMSG_DissolveGuild		= 16078,	//  請求解散公會
		EM_TMSG_SynLogToClient		= 16079,	//	同步公會日誌
		EM_TMSG_SupportPlayer		= 16080,	//	對成員發送獎勵
		EM_TMSG_GetSupportMoney		= 16081,
		EM_TMSG_AmendGuild		= 16082,	//	修改繿告等
		EM_TMSG_GetQuestReward		= 16083,	//	尋求公會軍團幫助
		EM_TMSG_ChgMemberStep		= 16084,	//	調整公會成員等級
		EM_TMSG_GetGuildReward		= 16085,	//	　領取公會獎勵成功，不能重複領取
		EM_TMSG_SynGuildInfoReq		= 16086,	//　请求公会信息


		//同步TDATA
		EM_TDATA_PlayerBrief		=20001,
		EM_TDATA_MailAttachment		=20007,
		EM_TDATA_Mail             	=20008,
		EM_TDATA_Char			=20009,
		EM_TDATA_Item			=20012,
		EM_TDATA_Bag			=20013,
		EM_TDATA_Equip			=20014,
		EM_TDATA_BagPItem		=20026,
		EM_TDATA_BagCEquip		=20027,
		EM_TDATA_BagPEquip		=20028,
		EM_TDATA_BagPMat		=20029,
		EM_TDATA_RankInfo		=20039,
		EM_TDATA_DuelMgr		=20040,
		EM_TDATA_DuelRecord		=20041,
		EM_TDATA_PropDef		=20044,
		EM_TDATA_RewardDef		=20045,
		EM_TDATA_CoolDown		=20046,
		EM_TDATA_ArmyGroup		=20047,
		EM_TDATA_SKILL			=20048,
		EM_TDATA_PvPShopItem		=20049,
		EM_TDATA_GuildRankInfo		=20050,
		EM_TDATA_GuildPVPRecord		=20051,
		EM_TDATA_Guild			=20052,
		EM_TDATA_GuildInfo		=20053,
		EM_TDATA_MemberInfo		=20054
    };

    // 数字归总
    public enum ENUM_RegisterRet
    {
	/// <summary>
	/// Values follow the listed order from 0: Succ 0, Unknown 1, Duplicated 2.
	/// </summary>
	ENUM_RegisterRet_Succ,
	ENUM_RegisterRet_Unknown,
	ENUM_RegisterRet_Duplicated
    }

    public enum ENUM_LoginRet
    {
	/// <summary>
	/// TransLoginCode casts raw ints straight to this enum, so this order (Succ 0 through Failed 4)
	/// must match the codes it is given.
	/// </summary>
	ENUM_LoginRet_Succ,
	ENUM_LoginRet_UserErr,
	ENUM_LoginRet_AccOLErr,
	ENUM_LoginRet_VersionErr,
	ENUM_LoginRet_Failed
    }

    public enum ENUM_ResultType
    {
	/// <summary>
	/// Implicit values from 0, so ReturnCode is 0 and ActivFight, the last member, is 13.
	/// </summary>
	ENUM_ResultType_ReturnCode = 0,//MessageBox
	ENUM_ResultType_QuestLockAni,//QuestLock
	ENUM_ResultType_ResetQuestJion,//ResetQuest
	ENUM_ResultType_TrialsReq, //Reqult_Trials試驗模式
	ENUM_ResultType_TrialsReset,//Result_TrialsReset試驗模式重設
        ENUM_ResultType_RebirthHero,//升迁武将
	ENUM_ResultType_RaidReq,// 集结副本信息
	ENUM_ResultType_UnlockReq, // 解锁集结副本
	ENUM_ResultType_GuildRaid, // 公会副本
	ENUM_ResultType_RaidDropRoll,//梯护集结副本的掉落宝物NEED
	ENUM_ResultType_ActivTigerUse,// 使用虎符
	ENUM_ResultType_ActivBuyInfo,  // 活动副本购买
	ENUM_ResultType_ActivBuyItem,    //购买活动副本道具（购买次数与武将技能添加同步）
	ENUM_ResultType_ActivFight,   //对战(武将和元素)
 };

 public enum ENUM_EquipStrengthAckCode
 {
	 ENUM_EquipStrengthAckCode_Failed,               //强化失败
	 ENUM_EquipStrengthAckCode_Suc,                 //强化成功
	 ENUM_EquipStrengthAckCode_NoMoney,          //金钱不足
	 ENUM_EquipStrengthAckCode_MaxLev,            //强化等级接近武将等级
	 ENUM_EquipStrengthAckCode_OneStrength,       //一级强化
	 ENUM_EquipStrengthAckCode_TenStrength,       //十级强化
 }
 public enum	ENUM_GuildRaid
 {
	 ENUM_GuildRaid_Lock,//锁住
	 ENUM_GuildRaid_UnlockReq, //解锁
	 ENUM_GuildRaid_ClearRaid,    //进入集结副本
	 ENUM_GuildRaid_SynRaidReq,   //同步集结副本请求
	 ENUM_GuildRaid_ClearRaidDrop,    //清理掉落
	 ENUM_GuildRaid_SynRaidDropReq   //同步掉落
 }

 public enum	ENUM_BattleType
 {
	 /// <summary>
	 /// Explicit values 0 to 7, so these numbers stay fixed if members are reordered.
	 /// </summary>
	 ENUM_BattleType_PVE = 0,
	 ENUM_BattleType_PVP = 1,
	 ENUM_BattleType_Review = 2,
	 ENUM_BattleType_Trials = 3,
	 ENUM_BattleType_PVPGuild = 4,	//战公会
	 ENUM_BattleType_GuildRaid = 5,	//公会副本
	 ENUM_BattleType_ActivityWin = 6,
	 ENUM_BattleType_Activity = 7	//活动副本
 }

 public enum ENUM_SHOPTYPE
 {
	 ENUM_SHOPTYPE_Normal,	//商城
	 ENUM_SHOPTYPE_PVP		//PVP商店
 }

 public enum ENUM_DuelEvent
 {
	 ENUM_DuelEvent_Null,
	 ENUM_DuelEvent_AceptDuel,			//接受决斗
	 ENUM_DuelEvent_Duel,
	 ENUM_DuelEvent_ChallengerList,
	 ENUM_DuelEvent_RankList,
	 ENUM_DuelEvent_ReceiveReward,	//领取奖励
	 ENUM_DuelEvent_ClearColdTime,	//清除冷却
	 ENUM_DuelEvent_EnemyArmy,		//敌方军团信息
     ENUM_DuelEvent_PVPCDRefresh,    //冷却时间刷新
     ENUM_DuelEvent_PVPDuelNumRefresh,//可挑战次数
     ENUM_DuelEvent_DuelRandomPlayer,  //随机生成竞技对手
     ENUM_DuelEvent_BattleStart,       //战斗开始
 }

 public enum ENUM_DuelEventGuild
 {
	 ENUM_DuelEventGuild_Null,
	 ENUM_DuelEventGuild_Duel,            //决斗
	 ENUM_DuelEventGuild_Enemy,		//守擂人信息
	 ENUM_DuelEventGuild_RankList,		//守擂排名
	 ENUM_DuelEventGuild_RecordList,               //记录
	 ENUM_DuelEventGuild_RefreshCD,              //刷新冷却时间
	 ENUM_DuelEventGuild_RefreshNum   //可挑战次数
 }
    public enum EM_RegType
    {
	EM_RegType_Null,
	EM_RegType_Manual,
	EM_RegType_Auto
    }

    public enum ENUM_CommonRetAck
    {
	/// <summary>
	/// Values follow list order: Null 0, Succ 1, and KckAccount 9.
	/// </summary>
	ENUM_CommonRetAck_Null,	
	ENUM_CommonRetAck_Succ,		// 成功
	ENUM_CommonRetAck_NoMoney,	// 钱不够
	ENUM_CommonRetAck_NoRice,	// 缺粮食	
	ENUM_CommonRetAck_NoItemSpace,	// 背包空间不足	
	ENUM_CommonRetAck_NoCharSpace,	// 布阵空间不足	
	ENUM_CommonRetAck_QuestDone,	// 任务不足完成
	ENUM_CommonRetAck_NoItem,	// 没有相应道具
	ENUM_CommonRetAck_NoSouls,	// 魂石不足
	ENUM_CommonRetAck_KckAccount,	// 被挤号
    ENUM_CommonRetAck_StepUpSucc,   //升迁成功
    ENUM_CommonRetAck_SameName,     //重名

    ENUM_CommonRetAck_ApplyAckNoGuild,  //无此公会
    ENUM_CommonRetAck_QuitGuild,        //退出公共   
    ENUM_CommonRetAck_CreateSucc,       //公会创建成功
    ENUM_CommonRetAck_ProcApplyInfo,    //请求申请仁列表
    ENUM_CommonRetAck_AddLog,           //添加日志
    ENUM_CommonRetAck_DelMember,        //删除成员

    ENUM_CommonRetAck_GetReward,        //领取成功
    ENUM_CommonRetAck_ChgMemberStep,    //修改职位
    ENUM_CommonRetAck_GetGuildReward,   //领取公会公告成功
    ENUM_CommonRetAck_ApplyAck,         //申请入会成功
    ENUM_CommonRetAck_DissolveGuild,    //公会解散成功
    ENUM_CommonRetAck_HasGuild,         //已有工会
    ENUM_CommonRetAck_GuildFull,        //公会人满
    ENUM_CommonRetAck_Vicechairman     //副会长数量已满
    };

    public enum ENUM_CreateCharRet
    {
	/// <summary>
	/// TransCreateCode casts raw ints to this enum, so NoServer must stay 0, Suc 1, Failed 2 and
	/// NameClash 3.
	/// </summary>
	ENUM_CreateCharRet_NoServer,		// 没有服务器
	ENUM_CreateCharRet_Suc,			// 成功	
	ENUM_CreateCharRet_Failed,		// 失败	
	ENUM_CreateCharRet_NameClash		// 名称冲突
    }

    public enum ENUM_EntryWordRet
    {
	/// <summary>
	/// TransEntryWordCode casts raw ints to this enum; NoServer is 0 and Failed is 4.
	/// </summary>
	ENUM_EntryWordRet_NoServer,		// 没有服务器
	ENUM_EntryWordRet_AddFailed,		// 添加角色失败	
	ENUM_EntryWordRet_ReEntry,		// 重复进入
	ENUM_EntryWordRet_NoData,		// 没有角色数据
	ENUM_EntryWordRet_Failed,		// 失败	
    }

    public string TransEntryWordCode(int nCode)
    {
	// Starts from the shared log prefix text and appends one message per code; NoData, Failed and
	// any unlisted value all append the ENW_104 text.
	string str = CStringContainer.Instance.GetStringContent(CStringContainer.EMCONTENT.EMCONTENT_SystemLogStart);
	switch ((ENUM_EntryWordRet)nCode)
	{
	    case ENUM_EntryWordRet.ENUM_EntryWordRet_NoServer:
		str += CStringContainer.Instance.GetStringContent(CStringContainer.EMCONTENT.EMCONTENT__ENW_101);
		break;
	    case ENUM_EntryWordRet.ENUM_EntryWordRet_AddFailed:
		str += CStringContainer.Instance.GetStringContent(CStringContainer.EMCONTENT.EMCONTENT__ENW_102);
		break;
	    case ENUM_EntryWordRet.ENUM_EntryWordRet_ReEntry:
		str += CStringContainer.Instance.GetStringContent(CStringContainer.EMCONTENT.EMCONTENT__ENW_103);
		break;
	    case ENUM_EntryWordRet.ENUM_EntryWordRet_NoData:
		str += CStringContainer.Instance.GetStringContent(CStringContainer.EMCONTENT.EMCONTENT__ENW_104);
		break;
	    case ENUM_EntryWordRet.ENUM_EntryWordRet_Failed:
		str += CStringContainer.Instance.GetStringContent(CStringContainer.EMCONTENT.EMCONTENT__ENW_104);
		break;
	    default:
		str += CStringContainer.Instance.GetStringContent(CStringContainer.EMCONTENT.EMCONTENT__ENW_104);
		break;
	}
	return str;
    }

    public string TransLoginCode(int nCode)
    {
	// Starts from the LGW_101 text; codes other than UserErr, AccOLErr and VersionErr, including
	// values outside the enum, append the ENW_104 text.
	string str = CStringContainer.Instance.GetStringContent(CStringContainer.EMCONTENT.EMCONTENT__LGW_101);
	switch ((ENUM_LoginRet)nCode)
	{
	    case ENUM_LoginRet.ENUM_LoginRet_UserErr:
		str += CStringContainer.Instance.GetStringContent(CStringContainer.EMCONTENT.EMCONTENT__LGW_102);
		break;
	    case ENUM_LoginRet.ENUM_LoginRet_AccOLErr:
		str += CStringContainer.Instance.GetStringContent(CStringContainer.EMCONTENT.EMCONTENT__LGW_103);
		break;
	    case ENUM_LoginRet.ENUM_LoginRet_VersionErr:
		str += CStringContainer.Instance.GetStringContent(CStringContainer.EMCONTENT.EMCONTENT__LGW_104);
		break;
	    case ENUM_LoginRet.ENUM_LoginRet_Failed:
		str += CStringContainer.Instance.GetStringContent(CStringContainer.EMCONTENT.EMCONTENT__ENW_104);
		break;
	    default:
		str += CStringContainer.Instance.GetStringContent(CStringContainer.EMCONTENT.EMCONTENT__ENW_104);
		break;
	}
	return str;
    }

    public string TransCreateCode(int nCode)
    {
	// Starts from the CHW_100 text; codes other than NoServer and NameClash append the ENW_104
	// text.
	string str = CStringContainer.Instance.GetStringContent(CStringContainer.EMCONTENT.EMCONTENT__CHW_100);
	switch ((ENUM_CreateCharRet)nCode)
	{
	    case ENUM_CreateCharRet.ENUM_CreateCharRet_NoServer:
		str += CStringContainer.Instance.GetStringContent(CStringContainer.EMCONTENT.EMCONTENT__CHW_101);
		break;
	    case ENUM_CreateCharRet.ENUM_CreateCharRet_Failed:
		str += CStringContainer.Instance.GetStringContent(CStringContainer.EMCONTENT.EMCONTENT__ENW_104);
		break;
	    case ENUM_CreateCharRet.ENUM_CreateCharRet_NameClash:
		str += CStringContainer.Instance.GetStringContent(CStringContainer.EMCONTENT.EMCONTENT__CHW_103);
		break;
	    default:
		str += CStringContainer.Instance.GetStringContent(CStringContainer.EMCONTENT.EMCONTENT__ENW_104);
		break;
	}
	return str;
    }

    /// <summary>
    /// 连服务器
    /// </summary>
    /// <param name="ip"></param>
    /// <param name="port"></param>
    /// <param name="dlg"></param>
    /// <param name="data"></param>
    public void AsynConnect(Int32 ip,int port, AsyncOpState.DlgOnTcpClientOpState dlg = null, params object[] data)
    {
        //先把整数转换为IP
        IPAddress ipAddr = new IPAddress((long)(uint)ip);
        // Casting to uint before widening stops a negative int from sign-extending into a long
        // that IPAddress rejects; the int's lowest byte becomes the first octet, so 0x0100007F
        // gives 127.0.0.1.
        connectToIP = ipAddr.ToString();
        connectPort = port;
        
        AsynConnect(connectToIP, connectPort, dlg, data);
    }
    

    /// <summary>
    /// One completion handler for both connect and read; the AsyncOpState passed as state says
    /// which operation finished and which TcpClient it was started on.
    /// </summary>
    public void SocketCallback(IAsyncResult ar)
    {
	AsyncOpState aos = ar.AsyncState as AsyncOpState;
	try
	{
	    // A completion from a client that DisConnect has since replaced is ignored, but returning
	    // here still runs the finally block below.
	    if (m_Client != aos.m_Client)
		return;

	    switch (aos.m_emOp)
	    {
		case AsyncOpState.AsyncOp.Connect:
		    // Parsed as (m_emConnState == EM_Connecting) == false, so a connect completion is only
		    // accepted while the state is still EM_Connecting.
		    if (m_emConnState == EM_CONNSTATE.EM_Connecting == false)
			break;
		    // If the socket did not connect, nothing more happens here, and the finally block
		    // reports false to the caller's delegate.
		    if (aos.m_Client.Connected == false)
			break;
		    m_Client.EndConnect(ar);
		    m_emConnState = EM_CONNSTATE.EM_Connected;
		    // Wakes the timeout wait in AsynConnect, which blocks on this event.
		    m_timeoutObject.Set();
		    // The handshake is the first message sent on a new connection, before any read is
		    // posted.
		    CTMsg hand = new CTMsg("MsgHandClasp");
		    hand.SetString("szName", string.Empty);
		    hand.SetInt("nType", 1);
		    SendTMsg(hand);
		    // Starts the read loop: bytes land in m_RecBuff after any leftover partial header, so
		    // at most 1024 - m_CurIndex bytes are requested.
		    m_Client.GetStream().BeginRead(m_RecBuff, m_CurIndex, 1024 - m_CurIndex, SocketCallback,
			    new AsyncOpState(AsyncOpState.AsyncOp.Read, m_Client, null, null));
		    break;
		case AsyncOpState.AsyncOp.Read:
		    int nBytes = m_Client.GetStream().EndRead(ar);
		    // The state becomes EM_Error and no new read is posted, which ends the read loop.
		    if (nBytes == 0)
		    {
			// the server closed the connection
			m_emConnState = EM_CONNSTATE.EM_Error;
			break;
		    }
		    // ProcRead must finish before the next read is posted, because it sets m_CurIndex,
		    // which decides where the next bytes land.
		    ProcRead(nBytes);
		    m_Client.GetStream().BeginRead(m_RecBuff, m_CurIndex, 1024 - m_CurIndex, SocketCallback,
			    new AsyncOpState(AsyncOpState.AsyncOp.Read, m_Client, null, null));
		    break;
		case AsyncOpState.AsyncOp.Write:
		    break;
		default:
		    // Null or any other op is not expected as a completion here.
		    CTCheck.CHECK(false);
		    break;
	    }
	}
	catch (ObjectDisposedException e)
	{
	    // Each of these failures sets EM_Error and keeps the exception text in StrError; a failed
	    // read also ends the loop, because no new read is posted.
	    m_emConnState = EM_CONNSTATE.EM_Error;
	    StrError = e.ToString();
	}
	catch (InvalidOperationException e)
	{
	    m_emConnState = EM_CONNSTATE.EM_Error;
	    StrError = e.ToString();
	}
	catch (SocketException e)
	{
	    m_emConnState = EM_CONNSTATE.EM_Error;
	    StrError = e.ToString();
	}
	catch (IOException e)
	{
	    m_emConnState = EM_CONNSTATE.EM_Error;
	    StrError = e.ToString();
	}
	finally
	{
	    // Connect completions always notify the delegate, whether they succeed or fail, through
	    // AsyncOpState.Call, which fires at most once; it reports the Connected flag of the
	    // current m_Client.
	    if (aos.m_emOp == AsyncOpState.AsyncOp.Connect)
	    {
		aos.Call(m_Client.Connected);
	    }
	}
    }

    //通过异步的方式连接到指定服务器,如果异步状态对象被关闭
    public void AsynConnect(string ip, int port, AsyncOpState.DlgOnTcpClientOpState dlg = null, params object[] data)
    {
        //先断开连接
        DisConnect();
        //连接
        UnityEngine.Debug.Log("IP " + ip + " port " + port);
        // DisConnect, called just above, always leaves the state EM_Disconnected and clears the
        // partial-frame data, so a new connection starts with an empty receive buffer.
        connectToIP = ip;
        connectPort = port;
        // The order of EM_CONNSTATE matters: this check passes for EM_MockRemote, EM_Disconnected
        // and EM_Error.
        if (m_emConnState < EM_CONNSTATE.EM_Connecting)
	{
	    // The state object records the client the connect was started on, so SocketCallback can
	    // tell a stale completion from a current one.
	    AsyncOpState aos = new AsyncOpState(AsyncOpState.AsyncOp.Connect, m_Client, dlg, data);
	    try
	    {
            StrError = string.Empty;
		// The event is reset before BeginConnect, so only this attempt's success can set it.
		m_timeoutObject.Reset();
		m_emConnState = EM_CONNSTATE.EM_Connecting;
		// Returns at once; the result arrives in SocketCallback with aos as its state.
		m_ar = m_Client.BeginConnect(connectToIP, connectPort, SocketCallback, aos);
	    }
	    catch (ObjectDisposedException e)
	    {
		m_emConnState = EM_CONNSTATE.EM_Error;
		StrError = e.ToString();
	    }
	    catch (SocketException e)
	    {
		m_emConnState = EM_CONNSTATE.EM_Error;
		StrError = e.ToString();
	    }
	    catch (Exception e)
	    {
            // For any other exception, the calling thread waits up to m_connTimeout (10000 ms) for
            // the event that a successful connect sets, and sets EM_Error if that does not happen
            // in time.
            StrError = e.ToString();
            XTFile.Instance.Log("[Socket_Exception:" + StrError + "]");
		//超时检查
		if (m_timeoutObject.WaitOne(m_connTimeout, false) == false)
		{
		    m_emConnState = EM_CONNSTATE.EM_Error;
		}
	    }
	    finally
	    {
	    }
	}
	else
	{
	    UnityEngine.Debug.Log("disconnected!!");
	}
    }

    private void OnShowMessageBox(UnityEngine.Object obj, object data)
    {
    }

    /// <summary>
    /// Only an established connection is closed; in every state the partial-frame data is cleared
    /// and the state ends as EM_Disconnected.
    /// </summary>
    public void DisConnect()
    {
	if (m_emConnState == EM_CONNSTATE.EM_Connected)
	{
	    // the new client is in place first, so the old one's callbacks know they are stale
	    TcpClient client = m_Client;
	    m_Client = new TcpClient();
	    // The stream is closed before the client; a read still pending on the old client is
	    // ignored in SocketCallback, because that client no longer matches m_Client.
	    NetworkStream stream = client.GetStream();
	    if (stream != null)
		stream.Close();
	    client.Close();
	}
	// m_CurIndex and m_pGlueMsg describe bytes from the old stream, so they are reset to keep them
	// from being joined to the next connection's data.
	m_CurIndex = 0;
	m_pGlueMsg = null;
	m_emConnState = EM_CONNSTATE.EM_Disconnected;
    }

    //发送消息
    public void SendTMsg(CTMsg objMsg)
    {
        // In EM_MockRemote no socket is used, and the message goes to CTMsgRemoteProc directly.
        if (m_emConnState == ITMsgProc.EM_CONNSTATE.EM_MockRemote)
        {
            CTMsgRemoteProc.ProcTMsg(objMsg);
            return;
        }

	CTCheck.CHECK(m_emConnState == EM_CONNSTATE.EM_Connected, "Socket已断开");
        byte[] byOriginBuff = objMsg.GetBuff();
        //准备要发的消息
        MsgCommDef MsgDef = new MsgCommDef(MsgCommDef.DWTYPE);
        // The MsgCommDef header carries the payload length in nExtSize and is marshalled to raw
        // bytes so it can be placed in front of the payload.
        MsgDef.header.nExtSize = objMsg.GetUsedSize();
        IntPtr structPtr = Marshal.AllocHGlobal(Marshal.SizeOf(MsgDef));
        Marshal.StructureToPtr(MsgDef, structPtr, true);
        byte[] byMsgDef = new byte[Marshal.SizeOf(MsgDef)];
        Marshal.Copy(structPtr, byMsgDef, 0, byMsgDef.Length);
        Marshal.FreeHGlobal(structPtr);
        // A trailing int holding the payload size plus its own four bytes; ProcMsg strips this int
        // when it cuts the payload back out.
        byte[] bySizeTail = BitConverter.GetBytes(objMsg.GetUsedSize() + sizeof(int));
        //被压缩的原始数据
        byte[] byPlain;


        // Plain frame layout is MsgCommDef bytes, then payload, then size tail; with a 40-byte
        // payload the tail holds 44 and the frame is sizeof(MsgCommDef) + 44 bytes long.
        byPlain= new byte[byMsgDef.Length + objMsg.GetUsedSize() + bySizeTail.Length];
       
        int currindex = 0;
        CComFunc.CopyByte(byMsgDef, 0, byMsgDef.Length, byPlain, currindex);
        currindex += byMsgDef.Length;
        CComFunc.CopyByte(byOriginBuff, 0, objMsg.GetUsedSize(), byPlain, currindex);
        currindex += objMsg.GetUsedSize();
        CComFunc.CopyByte(bySizeTail, 0, bySizeTail.Length, byPlain, currindex);
        currindex += bySizeTail.Length;

        //lzo压缩
        byte[] byCompData = new byte[byPlain.Length * 2];
        CTEncrypt objE = CTEncrypt.Instance;
        // The output buffer is twice the plain length; only its first nCompSize bytes are
        // byte-shifted and sent.
        int nCompSize = objE.lzo_compress(ref byPlain, byPlain.Length, ref byCompData);
        objE.Code_ShiftByte(ref byCompData, nCompSize);
        MsgCommonHeader Common;
	Common = new MsgCommonHeader();

        // These flags tell the receiver the body is compressed and carries the MsgCommDef header;
        // ProcMsg checks both bits.
        Common.cMsgFlag = (byte)(enumMsgFlag.msgflag_compress | enumMsgFlag.msgflag_extern);
        int nStructSize = Marshal.SizeOf(Common);
        // Both lengths include this header: stLength is the size on the wire, which ProcRead uses
        // to know where a frame ends, and stNoCLength is the size after decompression, which
        // ProcMsg checks.
        Common.stLength = nCompSize + nStructSize;
        Common.stNoCLength = byPlain.Length + nStructSize;
        //先把MsgHeader填充上
        IntPtr Ptr = Marshal.AllocHGlobal(nStructSize);
        Marshal.StructureToPtr(Common, Ptr, true);
        byte[] byCommonHeader = new byte[nStructSize];
        Marshal.Copy(Ptr, byCommonHeader, 0, byCommonHeader.Length);
        Marshal.FreeHGlobal(Ptr);
        objE.Code_ShiftByte(ref byCommonHeader, byCommonHeader.Length);

        //发送消息
        NetworkStream ns = m_Client.GetStream();
        // The shifted header goes out first, then the compressed body, as two writes on the same
        // stream.
        ns.Write(byCommonHeader, 0, nStructSize);
        ns.Write(byCompData, 0, nCompSize);
        m_TotalSend += (ulong)(nStructSize + nCompSize);
        // The log is trimmed before each add, so it peaks at m_MaxLogSize + 1 entries: at 11, one
        // entry is removed and the new one brings it back to 11.
        if (m_CurMsgSize.Count > m_MaxLogSize)
        {
            m_CurMsgSize.RemoveAt(0);
        }
        MsgInfo Info = new MsgInfo();
        Info.emDir = MsgInfo.MsgDir.Out;
        Info.nId = objMsg.GetDefID();
        // nSize is the number of bytes sent on the wire; nRSize is the payload size before
        // compression.
        Info.nSize = nStructSize + nCompSize;
        Info.nRSize = objMsg.GetUsedSize();
        m_CurMsgSize.Add(Info);
        ns.Flush();
    }
    /// <summary>
    /// Turns one complete frame into a CTMsg: it reads the common header, decompresses or copies
    /// the body, checks the lengths, strips the MsgCommDef prefix and the size tail, reads the id
    /// from the message header and passes the message to m_pdg.
    /// </summary>
    public void ProcMsg(CGlueMsg pGlueMsg)
    {
        CTEncrypt objE = CTEncrypt.Instance;
        byte[] byOriginData = pGlueMsg.GetBuff();

        MsgCommonHeader Common;
        Common = new MsgCommonHeader();
        IntPtr Ptr;
        Ptr = Marshal.AllocHGlobal(Marshal.SizeOf(Common));
        // The frame starts with MsgCommonHeader because ProcRead copies the header bytes into the
        // glue message together with the body; these bytes were already shift-decoded there.
        Marshal.Copy(byOriginData, 0, Ptr, Marshal.SizeOf(Common));
        Common = (MsgCommonHeader)Marshal.PtrToStructure(Ptr, Common.GetType());
        Marshal.FreeHGlobal(Ptr);
        if (m_CurMsgSize.Count > m_MaxLogSize)
        {
            m_CurMsgSize.RemoveAt(0);
        }
        MsgInfo Info = new MsgInfo();
        Info.emDir = MsgInfo.MsgDir.In;
        Info.nSize = byOriginData.Length;
        // Scratch buffer twice the expected uncompressed size.
        byte[] byNoCOrgTemp = new byte[Common.stNoCLength * 2];
        if ((Common.cMsgFlag & (int)enumMsgFlag.msgflag_compress) != 0)
        {
            // Decompression starts after the header; the check confirms that header size plus
            // output equals the sender's stNoCLength.
            int nRet = objE.lzo_decompress(ref byOriginData, Marshal.SizeOf(Common), ref byNoCOrgTemp);
            CTCheck.CHECK(nRet + Marshal.SizeOf(Common) == Common.stNoCLength);
            pGlueMsg = null;
            pGlueMsg = new CGlueMsg(nRet);
            pGlueMsg.Fill(byNoCOrgTemp, 0, nRet);
        }
        else
        {
            // An uncompressed frame must be exactly stNoCLength bytes long; only the body after
            // the header is copied out.
            CTCheck.CHECK(byOriginData.Length == Common.stNoCLength);
            int nDecom = byOriginData.Length - Marshal.SizeOf(Common);
            CComFunc.CopyByte(byOriginData, Marshal.SizeOf(Common), nDecom, byNoCOrgTemp, 0);
            pGlueMsg = null;
            pGlueMsg = new CGlueMsg(nDecom);
            pGlueMsg.Fill(byNoCOrgTemp, 0, nDecom);
        }
        // From here the buffer holds the body alone: MsgCommDef, payload and size tail, as
        // SendTMsg built them.
        byOriginData = pGlueMsg.GetBuff();
        Info.nRSize = byOriginData.Length;
        Msg stMsg = new Msg();
        try
        {
            // If the body is shorter than Msg the copy throws; the error is logged and stMsg keeps
            // its default values.
            IntPtr p = Marshal.AllocHGlobal(Marshal.SizeOf(stMsg));
            Marshal.Copy(byOriginData, 0, p, Marshal.SizeOf(stMsg));
            stMsg = (Msg)Marshal.PtrToStructure(p, stMsg.GetType());
            Marshal.FreeHGlobal(p);
        }
        catch (Exception e)
        {
            UnityEngine.Debug.Log(e.ToString());
        }

        // Only frames whose type is MsgCommDef.DWTYPE are decoded; any other frame is dropped
        // without being logged or dispatched.
        if (stMsg.header.dwType == MsgCommDef.DWTYPE)
        {
            CTCheck.CHECK((Common.cMsgFlag & (int)enumMsgFlag.msgflag_extern) != 0);
            MsgCommDef objData = new MsgCommDef(MsgCommDef.DWTYPE);
            // Removes the MsgCommDef prefix and the trailing size int that SendTMsg added, leaving
            // just the payload.
            byte[] byData = new byte[byOriginData.Length - Marshal.SizeOf(objData) - sizeof(int)];
            CComFunc.CopyByte(byOriginData, Marshal.SizeOf(objData), byData.Length, byData, 0);
            // The payload must be at least as long as the message header definition; shorter
            // payloads are dropped.
            if (byData.Length >= CTMsgDefMgr.Instance.GetDefHeader().nSize)
            {
                CTMsg HeaderMsg = new CTMsg(CTMsgDefMgr.s_strMsgHeaderName, false);
                // The header is read first only to get the id; the full CTMsg for that id is then
                // filled from the whole payload, header included.
                HeaderMsg.Fill(byData, CTMsgDefMgr.Instance.GetDefHeader().nSize);
                int nId = HeaderMsg.GetInt("id");
                CTMsg objT = new CTMsg(nId);
                objT.Fill(byData, byData.Length);
                Info.nId = nId;
                // Inbound entries are added to the log only for messages that get dispatched.
                m_CurMsgSize.Add(Info);
                // Handlers run on whichever thread called Update.
                m_pdg(objT);
            }
        }
    }

    /// <summary>
    /// Called from the read completion with the number of new bytes at m_RecBuff[m_CurIndex]; it
    /// cuts the stream into frames by stLength and queues each complete frame.
    /// </summary>
    private void ProcRead(int bytes)
    {
        m_TotalRecv += (ulong)bytes;
        CTEncrypt objE = CTEncrypt.Instance;
        // Only the new bytes are decoded; the leftover m_CurIndex bytes at the front were already
        // decoded on the previous call.
        objE.Decode_ShiftByte(ref m_RecBuff, m_CurIndex, bytes);
        int nIndex = 0;//读取下标
        byte[] buf = m_RecBuff;
        // From here, bytes counts every valid byte in the buffer, leftover plus new.
        bytes = bytes + m_CurIndex;
        while (nIndex < bytes)
        {
            if (m_pGlueMsg == null)
            {
                MsgCommonHeader heaData;
                heaData = new MsgCommonHeader();
                // A new frame can only start once its whole MsgCommonHeader is present, because
                // stLength inside it gives the frame size.
                if (bytes - nIndex >= Marshal.SizeOf(heaData))
                {
                    IntPtr p = Marshal.AllocHGlobal(Marshal.SizeOf(heaData));
                    Marshal.Copy(buf, nIndex, p, Marshal.SizeOf(heaData));
                    heaData = (MsgCommonHeader)Marshal.PtrToStructure(p, heaData.GetType());
                    // The header is read but not consumed: nIndex stays put, so the Fill below
                    // copies the header into the frame too, as ProcMsg expects.
                    m_pGlueMsg = new CGlueMsg(heaData.stLength);
                    Marshal.FreeHGlobal(p);
                }
                else
                {
                    // With too few bytes for a header, they are moved to the front and m_CurIndex
                    // records how many there are, so the next read appends after them; for
                    // example, 3 bytes left at index 500 move to index 0 and the next read asks
                    // for 1021 bytes.
                    m_CurIndex = bytes - nIndex;
                    if (nIndex > 0)
                    {
                        CComFunc.CopyByte(buf, nIndex, bytes - nIndex, m_RecBuff, 0);
                    }
                    return;
                }
            }
            // Fill copies at most what the frame still needs and returns that count; a frame
            // longer than one read stays in m_pGlueMsg and keeps filling over later calls.
            int ncpyBytes = m_pGlueMsg.Fill(buf, nIndex, bytes - nIndex);
            nIndex += ncpyBytes;
            if (m_pGlueMsg.IsFull() == true)
            {
                // This lock pairs with the one in Update, which takes frames out on another
                // thread.
                lock (m_MsgPool)
                    m_MsgPool.Enqueue(m_pGlueMsg);
                m_pGlueMsg = null;
            }
        }
        // Every byte was either queued or copied into the frame in progress, so nothing is left
        // over at the front.
        m_CurIndex = 0;
    }
    //此函数的功能是从缓冲区中取出时间先进去且未被解析的信息，解析调用ProcMsg
    public virtual void Update()
    {
	// In EM_MockRemote the queue is not drained.
	if (m_emConnState != EM_CONNSTATE.EM_MockRemote)
	{
	    // bDisConnect is only changed here, and is cleared once the state reaches EM_Error.
	    if (bDisConnect == true && m_emConnState == EM_CONNSTATE.EM_Error)
	    {
		bDisConnect = false;
	    }
	    CGlueMsg pGlueMsg = null;
	    // Frames are taken one at a time under the lock and decoded outside it, so ProcRead can
	    // keep queuing while a frame is processed.
	    while (m_MsgPool.Count > 0)
	    {
		lock (m_MsgPool)
		{
		    pGlueMsg = m_MsgPool.Peek();
		    m_MsgPool.Dequeue();
		}
		ProcMsg(pGlueMsg);
	    }
	}
    }

    /// <summary>
    /// Default handler bound to m_pdg in the constructor; it does nothing, so a subclass overrides
    /// it to act on decoded messages.
    /// </summary>
    public virtual void ProcTMsg(CTMsg objTMsg)
    {
    }

    /// <summary>
    /// Carries the operation kind, the TcpClient it was started on, and the caller's delegate and
    /// data through the async callbacks.
    /// </summary>
    public class AsyncOpState
    {
        public enum AsyncOp
        {
            Null,
            Connect,
            Read,
            Write
        }

        public delegate void DlgOnTcpClientOpState(AsyncOpState aos);

        public System.Net.Sockets.TcpClient m_Client;
        public AsyncOp m_emOp;
        public object[] m_data;
        public bool isComplete;
        private DlgOnTcpClientOpState dlgOnConnect;
        private bool hasCalled;

        public AsyncOpState(AsyncOp emOp, TcpClient Client, DlgOnTcpClientOpState dlg, params object[] data)
        {
            m_emOp = emOp;
            m_Client = Client;
            dlgOnConnect = dlg;
            m_data = data;
        }

        //回调只触发一次
        public void Call(bool isComplete)
        {
            // hasCalled is set even when there is no delegate, so no later call ever fires;
            // isComplete is only recorded when a delegate exists.
            if (hasCalled == true)
                return;
            if (dlgOnConnect != null)
            {
                this.isComplete = isComplete;
                dlgOnConnect(this);
            }
            hasCalled = true;
        }
    }

    private bool bDisConnect = true;
    public enum EM_CONNSTATE
    {
        EM_MockRemote,
	EM_Disconnected,
	EM_Error,
	EM_Connecting,
	EM_Connected,
    }

    /// <summary>
    /// Both defaults are overwritten by every AsynConnect call.
    /// </summary>
    private string connectToIP = "127.0.0.1";
    private int connectPort = 10006;
    /// <summary>
    /// In milliseconds; used only by the timeout wait in AsynConnect.
    /// </summary>
    private const int m_connTimeout = 10000;//连接超时
    /// <summary>
    /// Replaced by DisConnect; SocketCallback compares against it to detect stale completions.
    /// </summary>
    protected System.Net.Sockets.TcpClient m_Client = new System.Net.Sockets.TcpClient();
    public EM_CONNSTATE m_emConnState = EM_CONNSTATE.EM_Disconnected;
    /// <summary>
    /// Reset before each connect attempt and set when a connect succeeds.
    /// </summary>
    private ManualResetEvent m_timeoutObject = new ManualResetEvent(false);
    /// <summary>
    /// Complete frames waiting for Update; ProcRead fills it and Update empties it, both under its
    /// lock.
    /// </summary>
    private Queue<CGlueMsg> m_MsgPool = new Queue<CGlueMsg>();
    public string StrError;
    /// <summary>
    /// The frame being assembled across reads, or null between frames.
    /// </summary>
    private CGlueMsg m_pGlueMsg;
    public ProcMsgDg m_pdg;
    private IAsyncResult m_ar;

    /// <summary>
    /// Rolling log of recently sent and received messages, trimmed in SendTMsg and ProcMsg.
    /// </summary>
    public List<MsgInfo> m_CurMsgSize = new List<MsgInfo>();
    public class MsgInfo
    {
        public enum MsgDir
        {
            In,
            Out
        }
        public MsgDir emDir;
        public int nId;
        /// <summary>
        /// For inbound entries, nSize is the frame size as received and nRSize is the body size
        /// after decompression, without the common header.
        /// </summary>
        public int nSize;
        public int nRSize;
        public MsgInfo() { }
    }

    /// <summary>
    /// Trim threshold for m_CurMsgSize.
    /// </summary>
    private const int m_MaxLogSize = 10;
    //TotalSend
    public UInt64 m_TotalSend = 0;
    /// <summary>
    /// Running byte totals: received counts raw socket bytes, and sent counts header plus
    /// compressed body.
    /// </summary>
    public UInt64 m_TotalRecv = 0;
    /// <summary>
    /// Receive buffer; each read asks only for the space after the leftover bytes counted by
    /// m_CurIndex.
    /// </summary>
    private byte[] m_RecBuff = new byte[1024];
    /// <summary>
    /// Number of leftover bytes at the front of m_RecBuff that were too few to form a header; 0
    /// when there are none.
    /// </summary>
    private int m_CurIndex;
}
