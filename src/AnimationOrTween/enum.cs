/*
 * Declares the shared enumerations used across the client: player attribute identifiers,
 * currencies and rewards, chat channels, account kinds, message importance and flag bits, quest
 * and AI state-machine codes, gesture phases, frame event bits, tween trigger options and toolbar
 * placement codes. None of them holds state or runs logic, so each enum's meaning lies wholly in
 * its numeric values. Several enums set values explicitly, leave gaps or reuse another enum's
 * values, so reordering or inserting members changes what any stored number means.
 */
using UnityEngine;

public enum EM_ATTR_DEFINE
{
    /// <summary>
    /// EATTR_COUNT sits below money at -1, so the named attributes start at 0, and 0 to 12 are set
    /// explicitly.
    /// </summary>
    EATTR_COUNT = -1,
    money = 0,
    gold = 1,
    lev = 2,
    exp = 3,
    rank = 4,
    ranktrend = 5,
    hisrank = 6,
    stamina = 7,
    viplev = 8,
    soul = 9,
    medal = 10,
    combat = 11,
    supportcount = 12,
    /// <summary>
    /// Jumps to 50, leaving 13 to 49 unused; every member after this counts up by one, so
    /// recruitcount is 51, contribution 110, stl_flag1 111 and stl_flag32 142, and inserting a
    /// member here shifts every later value.
    /// </summary>
    counterdef = 50,
    recruitcount,
    duelnum,
    duelguildnum,
    refreshduel,
    scount,
    power,
    topup,
    cmoney,
    sucount,
    sulev,
    pcount,
    elev,
    equa,
    hslev,
    pslev,
    hqua,
    rfcount,
    plev,
    cgold,
    eqnum,
    hqnum,
    arc,
    hslc,
    pslc,
    bsc,
    rlc,
    daoc,
    datc,
    dtc,
    dnlc,
    delc,
    bmc,
    muc,
    vipResetLevelCount,
    trialsFloor,
    trialsReset,
    trialsRebirth,
    staminabuycount,
    moneybuycount,
    soulbuycount,
    guildpvpnum,
    activity_count_exp,
    activity_count_money,
    activity_count_saber,
    activity_count_rider,
    activity_count_lancer,
    activity_count_archar,
    activity_count_tiger,
    activity_count_tiger_cash,
    guildguest_gold,
    guildquest_strenth,
    guildquest_intance01,
    guildquest_intance02,
    guildquest_intance03,
    guildquest_winpoint,
    usesupportcount,
    getguildreward,
    questfirst,
    recruitriceFirst,
    contribution,

    stl_flag1,
    stl_flag2,
    stl_flag3,
    stl_flag4,
    stl_flag5,
    stl_flag6,
    stl_flag7,
    stl_flag8,
    stl_flag9,
    stl_flag10,
    stl_flag11,
    stl_flag12,
    stl_flag13,
    stl_flag14,
    stl_flag15,
    stl_flag16,
    stl_flag17,
    stl_flag18,
    stl_flag19,
    stl_flag20,
    stl_flag21,
    stl_flag22,
    stl_flag23,
    stl_flag24,
    stl_flag25,
    stl_flag26,
    stl_flag27,
    stl_flag28,
    stl_flag29,
    stl_flag30,
    stl_flag31,
    stl_flag32,

    /// <summary>
    /// max is 143, one past stl_flag32, so an array of length (int)max covers every named attribute
    /// from 0 to 142.
    /// </summary>
    max,
}

public enum emColonyAction
{
	EM_Req_Create = 0,
	EM_Req_Remove ,
	EM_Req_Join ,
	EM_Req_Exit ,
	EM_Req_CreateAndJoin ,
}

public enum OutputType
{
    NorShop = 0,
    VipShop,
    MedalShop,
    VipReward,
    Quest,
}

public enum Gender
{
    UNKNOW = 0,
    MALE,
    FEMALE
}

public enum RewardProp
{
    invalid = 0,
    /// <summary>
    /// exp is pinned to 1, so money is 2, gold 3, medal 4, soul 5 and item 6; CurrencyType starts
    /// Money at 0, so casting between the two enums pairs different kinds.
    /// </summary>
    exp = 1,
    money,          // 金钱
    gold,           // 元宝
    medal,
    soul,
    item

}

public enum emChatChannel
{
    emChatChannel_Null	= 0 ,		//假
	emChatChannel_Global ,		    //世界
	emChatChannel_Private,	        //Private频道
	emChatChannel_Test

}

public enum CurrencyType
{
    Money,      //金钱
    Gold,       //元宝
    Soul,       //灵魂
    Medal,      //军魂

    Stamina,    //体力

    PveJionCount, //参加次数
    VipReward,
    Item          //物品
}

public enum AccountType
{
    ANONYMOUS = 0, // 匿名账户
    REGISTERED = 1, // 注册账户

    SINA_WEIBO = 2, // 新浪微博
    QQ = 3, // 腾讯QQ
    QQ_WEIBO = 4, // 腾讯微博
    ND91 = 5,  


    /// <summary>
    /// Values 6 to 10 are unused; TYPE1 to TYPE10 are fixed at 11 to 20.
    /// </summary>
    TYPE1 = 11,
    TYPE2 = 12,
    TYPE3 = 13,
    TYPE4 = 14,
    TYPE5 = 15,
    TYPE6 = 16,
    TYPE7 = 17,
    TYPE8 = 18,
    TYPE9 = 19,
    TYPE10 = 20,
}

#region 消息类型
/// <summary>
/// 消息重要性
/// </summary>
public enum enumMsgLevel
{
    /// <summary>
    /// Lower numbers mean more important: level_high is 0 and level_low is 2.
    /// </summary>
    level_high		= 0,
	level_normal	= 1,
	level_low		= 2,
}

public enum enumMsgFlag
{
    /// <summary>
    /// Each flag is its own bit, so flags combine with bitwise OR; compress plus encrypt gives 1 |
    /// 2 = 3, and all five bits together give 31, which fits in a byte.
    /// </summary>
    msgflag_normal		= 0	,	// 无特殊格式
    msgflag_compress	= 1	,	// 压缩
    msgflag_encrypt		= 2	,	// 加密
    msgflag_route		= 4	,	// 中间走路
    msgflag_addition	= 8	,	// 用于message内包含附加数据
    msgflag_extern		= 16,		// 扩展字段
}

public enum EM_MsgParamType
{
	EM_null = 0,
	EM_int,
	EM_float,
	EM_string,
	EM_buff,
	EM_otherMsg,
}
#endregion

#region 任务
public enum QuestType
{
	QustMin = 0,
	QuestStatus,
	QuestStar,
	QuestCount,
	QuestChapterStar,
	QuestChapterReward,
	RaidJionCount,
	RaidRollCount,
	QuestMax,
}

public enum EM_QUESTTYPE                 
{
	/// <summary>
	/// Auxiliary is -2 and Task follows at -1, so NewFish is pinned back to 0 and HighEnd becomes
	/// 1; these two are the only negative quest types.
	/// </summary>
	EM_QUESTTYPE_Auxiliary      = -2,
	EM_QUESTTYPE_Task ,	                                
	EM_QUESTTYPE_NewFish        = 0,
	EM_QUESTTYPE_HighEnd
}

public enum EM_QUESTBUILD
{
	EM_BUILD_Var	             ,	//变量创建，每次创建指清空，别的不做处理；	
	EM_BUILD_All		            //全部创建，每次创建先清空之前所有，再重建			
}

public enum EM_PRECDN
{
	EM_PRECDN_NULL = 0,
	EM_PRECDN_ATTR	       ,
	EM_PRECDN_VAR	           ,
	EM_PRECDN_QUEST	
}

public enum EM_QuestCdnType
{
	EM_QuestCdnType_NULL = 0,
	EM_QuestCdnType_Attr	       ,
	EM_QuestCdnType_Var	           ,
	EM_QuestCdnType_Max	
}

public enum EM_QuestRewardType
{
	EM_QuestRewardType_NULL = 0,
	EM_QuestRewardType_Attr		,
	EM_QuestRewardType_Item		,
	EM_QuestRewardType_MAX	
}

#endregion

#region 战斗编辑模式
public enum EM_SMType
{
	EM_SMType_NULL = 0,
	EM_SMType_TestSoldier	,
	EM_SMType_TestFormation	,
	EM_SMType_Max
}
public enum EM_SMMsgType
{
	EM_SMMsgType_NULL = 0,
	EM_SMMsgType_Timeout         ,
	EM_SMMsgType_ChangeState     ,
	EM_SMMsgType_ChangeTarget    ,
	EM_SMMsgType_EnmityUpdate    ,
	EM_SMMsgType_ChargeIntoOpposite,
	EM_SMMsgType_Dead            ,
	EM_SMMsgType_Crash           ,
	EM_SMMsgType_Win             ,
	EM_SMMsgType_ReqFormation,
	EM_SMMsgType_AckFormation,
	EM_SMMsgType_ForceFormation,
	EM_SMMsgType_AckForceFormation,
	EM_SMMsgType_FormationDash
}
public enum EM_AIFact
{
	EM_AIF_NONE = 0,
	EM_AIF_Start            ,
	EM_AIF_SeesEnemy        ,
	EM_AIF_LockEnemy        ,
	EM_AIF_ChgEnemy         ,
	EM_AIF_InAtkRange       ,
	EM_AIF_HaveEnmFirst     ,
	EM_AIF_InvalidTarget    ,
	EM_AIF_WonFight         ,
	EM_AIF_StateTimeOut     ,
	EM_AIF_CurStateFinished ,
	EM_AIF_BeAtk            ,
	EM_AIF_Dead             ,
	EM_AIF_Crash            ,
	EM_AIF_ForceFormation,
	EM_AIF_EnemyAtk,
	EM_AIF_PatrolReadyAtk,
	EM_AIF_ForceFormation_Event_Start,
	EM_AIF_ForceFormation_Event_FormationDash,
	EM_AIF_ForceFormation_Event_FormationSkill,
	EM_AIF_ForceFormation_Event_End,
	EM_AIF_DeadTarget,
	EM_AIF_LeaderDead,
}
/// <summary>
/// Has no access modifier, so it is internal to the assembly, as are EM_SAtomCompRTTI, emIniPos and
/// OnAtkDelegate below. Values run NONE 0, BeginStage 18, Stage1 19, Stage20 38, EndStage 39 and
/// FormationIdle 47.
/// </summary>
enum EM_AIState
{
	EM_AIS_NONE = 0,
	EM_AIS_Initialize       ,
	EM_AIS_Idle         ,
	EM_AIS_Alert            ,   
	EM_AIS_Chase            ,   
	EM_AIS_WaitEnemyAtk     ,
	EM_AIS_StartBattle		,
	EM_AIS_Attack           ,   
	EM_AIS_Escape           ,   
	EM_AIS_Dead             ,   
	EM_AIS_SelectEnemy      ,
	EM_AIS_WaitForCommand   ,
	EM_AIS_Winning          ,
	EM_AIS_Lost             ,
	EM_AIS_Reset            ,
	EM_AIS_ForceFormation		,	//强制阵法
	EM_AIS_Dash					,	//阵法冲刺
	EM_AIS_Skill				,	//阵法技能
	EM_AIS_BeginStage        	,
	EM_AIS_Stage1        	,
	EM_AIS_Stage2        	,
	EM_AIS_Stage3        	,
	EM_AIS_Stage4        	,
	EM_AIS_Stage5        	,
	EM_AIS_Stage6        	,
	EM_AIS_Stage7        	,
	EM_AIS_Stage8        	,
	EM_AIS_Stage9        	,
	EM_AIS_Stage10        	,
	EM_AIS_Stage11        	,
	EM_AIS_Stage12        	,
	EM_AIS_Stage13        	,
	EM_AIS_Stage14        	,
	EM_AIS_Stage15        	,
	EM_AIS_Stage16        	,
	EM_AIS_Stage17        	,
	EM_AIS_Stage18        	,
	EM_AIS_Stage19        	,
	EM_AIS_Stage20        	,
	EM_AIS_EndStage        	,	//阵法战斗环节结束
	EM_AIS_FormationRun		,
	EM_AIS_NeedDestroy		,
	EM_AIS_MoveToEnemy		,
	EM_AIS_Crash			,
	EM_AIS_FormationLooking	,
	EM_AIS_FormationSkillRun	,
	EM_AIS_FormationAtkRun	,
	EM_AIS_FormationIdle	,
	EM_AIS_StateCount = 20,
}

public enum EM_ForceFormationEvent
{
	EM_ForceFormationEvent_Null = 0 ,
	EM_ForceFormationEvent_FormationSkill = 1 , //阵法技能
	EM_ForceFormationEvent_FormationDash = 2 , //阵法冲锋
}

#endregion

#region CAtomCampManager
enum EM_SAtomCompRTTI
{
	/// <summary>
	/// Codes fall into ranges: component kinds 1 to 10 after the start marker 0, atom kinds 1001 to
	/// 1004 after 1000, and 10000 as a third start; because each range start is explicit, adding a
	/// member to one range does not move the next range.
	/// </summary>
	EM_SACRTTI_SynAtomCompBegin			= 0,
	EM_SACRTTI_TCSAC						,
	EM_SACRTTI_ITEM						,
	EM_SACRTTI_EQUIP						,
	EM_SACRTTI_BAG_PLAYER_ITEM				,
	EM_SACRTTI_BAG_PLAYER_EQUIP				,	
	EM_SACRTTI_BAG_PLAYER_MAT				,	
	EM_SACRTTI_BAG_HERO_EQUIP				,
	EM_SACRTTI_CHARACTER					,
	EM_SACRTTI_CHARACTERHERO				,
	EM_SACRTTI_SKILL						,
	EM_SACRTTI_SynAtomBegin				= 1000,
	EM_SACRTTI_TCSA							,
	EM_SACRTTI_Player						,
	EM_SACRTTI_Army							,
	EM_SACRTTI_Guild						,
	EM_SACRTTI_TDataBegin				= 10000,
};


enum emIniPos
{
	emIni_SPos	= 0,
	emIni_NPos	= -1,
};
#endregion

public enum ContinuousGesturePhase
{
	None,
	/// <summary>
	/// Started and Updated take GestureRecognitionState's Started (1) and InProgress (2), so those
	/// states cast straight to a phase; Ended is the literal 3, which in GestureRecognitionState is
	/// Failed, not Ended (4).
	/// </summary>
	Started = GestureRecognitionState.Started,
	Updated = GestureRecognitionState.InProgress,
	Ended = 3
}
public enum FingerMotionPhase
{
	None = 0,
	/// <summary>
	/// Same layout as ContinuousGesturePhase: None 0, Started 1, Updated 2, Ended 3.
	/// </summary>
	Started = GestureRecognitionState.Started,
	Updated = GestureRecognitionState.InProgress,
	Ended = 3
}
public enum FingerHoverPhase
{
	None = 0,
	Enter,
	Exit,
}

public enum FrameEvent
{
	Nothing = 0,
	/// <summary>
	/// Bit flags: Attack 1, Effect 2, Audio 4, and All is their OR, 7; a mask such as Attack |
	/// Audio (5) is tested against one flag with a bitwise AND.
	/// </summary>
	Attack = 1 << 0,
	Effect = 1 << 1,
	Audio = 1 << 2,
	All = Attack | Effect | Audio
}

#region rollingdigits
public enum GestureResetMode
{
	Default,
	NextFrame,
	EndOfTouchSequence
}
public enum GestureRecognitionState
{
	/// <summary>
	/// Declared out of order; by value they are Ready 0, Started 1, InProgress 2, Failed 3, and
	/// Recognized and Ended both 4, so a value of 4 compares equal to both and which name ToString
	/// gives for it is not fixed.
	/// </summary>
	Failed = 3,
	Recognized = 4,
	Ready = 0,
	Started = 1,
	InProgress = 2,
	Ended = 4
}
#endregion

#region LoadingUtility
namespace AnimationOrTween
{
	public enum Trigger
	{
		OnClick,
		OnHover,
		OnPress,
		OnHoverTrue,
		OnHoverFalse,
		OnPressTrue,
		OnPressFalse,
		OnActivate,
		OnActivateTrue,
		OnActivateFalse,
		OnDoubleClick,
		OnSelect,
		OnSelectTrue,
		OnSelectFalse,
	}
	public enum Direction
	{
		/// <summary>
		/// Reverse is -1, Toggle 0 and Forward 1; DisableCondition below uses the same -1/0/1
		/// layout, with DisableAfterReverse on Reverse's value and DisableAfterForward on
		/// Forward's.
		/// </summary>
		Reverse = -1,
		Toggle,
		Forward,
	}
	public enum EnableCondition
	{
		DoNothing,
		EnableThenPlay,
	}
	public enum DisableCondition
	{
		DisableAfterReverse = -1,
		DoNotDisable,
		DisableAfterForward,
	}
}
#endregion

#region Package
public enum PaceageType
{
    BaseObj = 0,
    NGUI
}
#endregion


#region anysdk define

namespace anysdk
{
    public enum AnySDKAdsTypeEnum
    {
        AD_TYPE_BANNER,
        AD_TYPE_FULLSCREEN,
        AD_TYPE_MOREAPP,
        AD_TYPE_OFFERWALL
    }

    public enum AnySDKToolBarPlaceEnum
    {
        /// <summary>
        /// Placements run 1 to 6 and kUnkown is -1, so 0 has no name and
        /// default(AnySDKToolBarPlaceEnum) matches no member.
        /// </summary>
        kToolBarTopLeft = 1,
        kToolBarTopRight = 2,
        kToolBarTopLeftMid = 3,
        kToolBarTopRightMid = 4,
        kToolBarTopBottomLeft = 5,
        kToolBarTopBottomRight = 6,
        kUnkown = -1
    };
}



/// <summary>
/// Takes no arguments and returns nothing.
/// </summary>
delegate void OnAtkDelegate();

#endregion
