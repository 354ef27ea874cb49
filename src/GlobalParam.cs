/*
 * Keeps one process-wide table of numeric parameters keyed by integer id, filled from a tabular
 * file through CTBLLoader and then read with typed getters. Load walks every row and stores the
 * Id, Int, Float and String columns together in one record, so a caller picks a column by choosing
 * GetInt, GetFloat or GetString. The nested enums and constant classes only name ids; their values
 * are the keys looked up in the table, and several of them alias one another. Until Load has run,
 * every id reads as 0, 0.0f or an empty string.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
	/// 全局参数表类
/// </summary>
public class GlobalParam
{
    // 初始化函数集
    private GlobalParam()
    {
    }

    // Singleton (on demand)
    private static GlobalParam m_Instance = null;
    /// <summary>
    /// Created lazily on first access, so the first caller gets an empty table until Load is called
    /// on it.
    /// </summary>
    public static GlobalParam Instance
    {
        get
        {
            if (m_Instance == null) m_Instance = new GlobalParam();
            return m_Instance;
        }
    }

    /// <summary>
    /// Drops the shared instance. The next access to Instance builds a new, empty table, so
    /// parameters must be loaded again after this.
    /// </summary>
    public static void Destroy()
    {
        m_Instance = null;
    }
    // Singleton (on demand) END

    protected class ST_PARAMINFO
    {
        /// <summary>
        /// Row id from the "Id" column, also used as the dictionary key.
        /// </summary>
        public int nID;

        /// <summary>
        /// Every record carries all three typed columns read from its row, whichever one the
        /// parameter actually uses.
        /// </summary>
        public float fValue;
        public int nValue;
        public string strValue;
    }
    /// <summary>
    /// Maps parameter id to its row record; only Load fills it.
    /// </summary>
    protected Dictionary<int, ST_PARAMINFO> m_dPararm = new Dictionary<int, ST_PARAMINFO>();

    /// <summary>
    /// Reads rows in index order. Entries go in with Dictionary.Add, so a row whose Id is already
    /// present throws ArgumentException and stops the loop, with the earlier rows already stored.
    /// That happens whether the Id is repeated in the file or left over from an earlier Load.
    /// </summary>
    public void Load(CTBLLoader loaderBuild, int nFileIndex = 0)
    {
        int nCount = loaderBuild.GetLineCount();
        for (int i = 0; i < nCount; i++)
        {
            // The GetXByName calls read from the current row, so the loader must be positioned on
            // the row first.
            loaderBuild.GoToLineByIndex(i);

            ST_PARAMINFO info = new ST_PARAMINFO();
            loaderBuild.GetIntByName("Id", out info.nID);
            loaderBuild.GetIntByName("Int", out info.nValue);
            loaderBuild.GetFloatByName("Float", out info.fValue);
            loaderBuild.GetStringByName("String", out info.strValue);

            m_dPararm.Add(info.nID, info);
        }
    }

    public void Init()
    {

    }

    

    // 以下公开函数集
    public int GetInt(int nId)
    {
        // Returns the Int column of the row, or 0 when no row with this id was loaded; a loaded
        // row whose Int column holds 0 looks the same as a missing one.
        ST_PARAMINFO info;
        if (m_dPararm.TryGetValue(nId, out info))
        {
            return info.nValue;
        }

        return 0;
    }

    /// <summary>
    /// Float column of the row, or 0.0f for an unknown id.
    /// </summary>
    public float GetFloat(int nId)
    {
        ST_PARAMINFO info;
        if (m_dPararm.TryGetValue(nId, out info))
        {
            return info.fValue;
        }

        return 0.0f;
    }

    /// <summary>
    /// String column of the row, or string.Empty for an unknown id.
    /// </summary>
    public string GetString(int nId)
    {
        ST_PARAMINFO info;
        if (m_dPararm.TryGetValue(nId, out info))
        {
            return info.strValue;
        }

        return string.Empty;
    }

    //下方枚举中的值就是需要填写的参数ID

    // 时间间刮LUA参数
    public enum emPararmDef_TimeLua : int
    {
        emPararmDef_TimeLua_Interval = 1,     // 时间刮LUA检测间隔
    }
	// 武将晋升用全局参数
	public enum emPararmDef_SoldierStepLevUp : int
	{
		/// <summary>
		/// Ids 11 to 19 are consecutive, so promotion step n maps to id 10 + n, with 20 as the cap
		/// entry.
		/// </summary>
		emPararmDef_SoldierStepLev01 = 11,		// 武将晋升1阶段需要
		emPararmDef_SoldierStepLev02 = 12,		// 武将晋升2阶段需要
		emPararmDef_SoldierStepLev03 = 13,		// 武将晋升3阶段需要
		emPararmDef_SoldierStepLev04 = 14,		// 武将晋升4阶段需要
		emPararmDef_SoldierStepLev05 = 15,		// 武将晋升5阶段需要
		emPararmDef_SoldierStepLev06 = 16,      // 武将晋升6阶段需要
		emPararmDef_SoldierStepLev07 = 17,      // 武将晋升7阶段需要
		emPararmDef_SoldierStepLev08 = 18,      // 武将晋升8阶段需要
		emPararmDef_SoldierStepLev09 = 19,      // 武将晋升9阶段需要
		emPararmDef_SoldierStepLevMax = 20,		// 武将晋升上限需要
	}
	
	// 装备属性升级
	public enum emEquipAttribute_Icon : int
	{
		/// <summary>
		/// Besides the six icon ids 30 to 35, this enum also names strengthening costs,
		/// strengthening tuning values and PVP parameters up to 59; only the numbers matter for
		/// lookups.
		/// </summary>
		emEquipAttribute_Icon_Atk = 30,			// 攻击力的小图标
		emEquipAttribute_Icon_Def = 31,			// 防御力的小图标
		emEquipAttribute_Icon_HP = 32,				// 有效点数的小图标
		emEquipAttribute_Icon_Str = 33,				// 力量的小图标
		emEquipAttribute_Icon_Int = 34,				// 智力的小图标
		emEquipAttribute_Icon_Ord = 35,				// 秩序的小图标
		/// <summary>
		/// Star costs 1 to 5 sit at 35 + star (star 3 is 38), while the eight-star cost is separate
		/// at 43.
		/// </summary>
		emEquipStrengthAddCost_Star1 = 36,		// 一星装备强化消耗
		emEquipStrengthAddCost_Star2 = 37,		// 二星装备强化消耗
		emEquipStrengthAddCost_Star3 = 38,		// 三星装备强化消耗
		emEquipStrengthAddCost_Star4 = 39,			// 四星装备强化消耗
		emEquipStrengthAddCost_Star5 = 40,			// 五星装备强化消耗
		emEquipStrengthBaseCount = 41,			// 装备的属性的强化基础增加值
		emEquipStrengthLevLer = 42,			// 强化的等级修改基值
		emEquipStrengthAddhCost_Star8 = 43,		// 八星装备强化消耗
		emEquipStrengthRage_Start = 44,			// 装备插槽属性影响的开始等级
		emEquipStrengthRage_Lerp = 45,				// 装备插槽属性影响的系数
		emEquipStrengthMaxLev = 46,             // 装备插槽最大强化等级
		/// <summary>
		/// GLOBAL.DUEL_NUM below aliases this id.
		/// </summary>
		emPVPDuelMaxCount = 47,					    // pvp次数基础值
		emPVPRefreshCDTime = 48,					//pvp武将刷新时间
		emPVPRefreshDuelNum = 49,					// pvp武将刷新次数
		emEquipStrengthTenVipLev = 50,				//强化十 vip开放对应等级
		emDuelRandomLvLerp = 51,				    //pvp广场随机列表玩家所有武将hero lev平均值的浮动百分比, 例如20
		emDuelRandomMinLv = 52,						//pvp玩家显示的最低等级
		emDuelRandomMaxLv = 53,						//pvp玩家显示的最高等级
		emPVPMoreRewardVipLev = 54,					//pvp额外奖励需要的vip等级
		emPVPMoreRewardRate = 55,					// pvp额外奖励的倍率 1.1
		emPVPGuildActiveLev = 56,					//pvp打开车头战的等级
		emPVPGuildMaxNum = 57,						//pvp车头战距上一次刷新的最大候选人的个数
		emPVPGuildRefreshCDGold = 58,				//pvp车头战CD清楚消耗金币
		emPVPGuildRefreshNumGold = 59,				//pvp车头战刷新次数的消耗
	}
	
	// 招募用
	public enum emParamDef_RecruitCost : int
	{
		/// <summary>
		/// Single and ten-pull costs alternate by currency: one currency uses 80 and 81, the other
		/// 82 and 83.
		/// </summary>
		emParamDef_RecruitMoneyOnce = 80,       // 金币招募消费   （单次）
		emParamDef_RecruitMoneyTen = 81,        // 金币招募消费   （10连）
		emParamDef_RecruitRiceOnce = 82,        // 粮草招募消费   （单次）
		emParamDef_RecruitRiceTen = 83,         // 粮草招募消费   （10连）
		emParamDef_RecruitCostItem = 84,			// 招募消费道具响应ID 
		emParamDef_RecruitFirst = 85,			//  其他用语气全局参数
	}

	// 主线任务中需要的，兵力消耗为ID初始的参数
	public enum emPararmDef_Discharge : int
	{
		/// <summary>
		/// These ids, 70 to 79, start where emPararmDef.DischargeStart marks 70. Ids 76 and 77 are
		/// reused by EmGlobalType, and id 73 by EMDATA.
		/// </summary>
		emPararmDef_DischargeCost = 70,			// 武将的兵力回复消耗，ID70开始
		emPararmDef_SoldierResetCost = 71,		// 武将的经验卡消耗重置，ID71开始
		emPararmDef_DischargeRate = 72,			// 兵力回复速度
		emPararmDef_SoldierResetRate = 73,		// 经验卡重置比率
		emPararmDef_PlayerStaminaMax = 74,		// 玩家体力上限
		emPararmDef_PVPShopRefreshMedal = 75,	// PVP商店刷新需要武勋
		emPararmDef_PlayerLevUpStaminaBase = 76,	// 玩家升级的体力初始值	
		emPararmDef_PlayerLevUpStaminaAdd = 77,		// 玩家升级的体力增加值	
		emPararmDef_BuyMoney = 78,
		emPararmDef_ExpAddtion = 79,			//卡牌升级时使用的系数
	}

	// 武将经验丹
	public enum emPararmDef_HeroExpPill : int
	{
		/// <summary>
		/// Item ids and experience values interleave: pill k has its item id at 148 + 2k and its
		/// value at 149 + 2k, so pill 2 uses 152 and 153.
		/// </summary>
		emPararmDef_HeroExpPill01       = 150,			// 武将普通经验丹ID
		emPararmDef_HeroExpPill01Value  = 151,			// 武将普通经验丹经验值
		emPararmDef_HeroExpPill02       = 152,			// 武将高级经验丹ID
		emPararmDef_HeroExpPill02Value  = 153,			// 武将高级经验丹经验值
		emPararmDef_HeroExpPill03       = 154,			// 武将传说经验丹ID
		emPararmDef_HeroExpPill03Value  = 155,			// 武将传说经验丹经验值
	}


	//下方的变量定义不能修改Name，可以随意修改Value,Value就是数据库中自己填入的ID的值

	public enum emRaidDifficulty
	{
		/// <summary>
		/// Area ids 530 to 533 and their icon ids 540 to 543 differ by exactly 10, so an area's
		/// icon id is its id plus 10.
		/// </summary>
		First = 530, //第一区
		Second = 531, //第二区
		Third = 532,  //第三区
		Last = 533, //最后区域

		FirstIcon = 540, //第一区
		SecondIcon = 541, //第二区
		ThirdIcon = 542,  //第三区
		LastIcon = 543, //最后区域
	}

    /// <summary>
    /// Mostly range starts and single ids. Each start marker shares its value with the first member
    /// of the matching enum; for example, EquipAttributeStart and emEquipAttribute_Icon_Atk are
    /// both 30.
    /// </summary>
    public enum emPararmDef
    {
		TimeLuaStart = 1,					//时间刮LUA参数的分界线
        SoldierStepLevUpStart = 11, 		// 武将晋升参数的分界线
        EquipAttributeStart = 30,			// 装备属性升级参数的分界线
        DischargeStart = 70,				// 兵力参数的分界线
        RecruitCostStart = 80,				// 招募用的全局参数分界线
        OpenMission = 90,					// 开启任务功能，是主界面中的选项	
        OpenPVP = 91,						// 开启PVP界面，是主界面中的选项	
        OpenTrials = 92,					// 开启试练界面，是主界面中的选项	
        OpenEvent = 93,						// 开启活动界面，是主界面中的选项	
        OpenAlliance = 94,					// 开启同盟总站，是主界面中的选项	
        LayoutWidth = 138,					// 玩家足下UI的宽度总长度，用于拖动用的判断参数，这里以等距来有效化
        LayoutHeight = 139,					// 玩家足下UI的高度总长度，用于拖动用的判断参数，这里以等距来有效化
        NormalLayoutPos = 140,				// 玩家足下UI的普通位置
        InvalidLayoutPos = 141,				// 玩家足下UI的被收纳位置

		/// <summary>
		/// Taken from the pill enum, so it follows emPararmDef_HeroExpPill01 (150) if that value
		/// changes.
		/// </summary>
		HeroExpPillStart = (int)emPararmDef_HeroExpPill.emPararmDef_HeroExpPill01,			// 武将经验丹起始ID
        ResetLvelBaseConsume = 100,			// 重置关卡难度的基础金币消费值
        ResetLvelIncr = 101,			// 重置难度一次以后，下次的递加消费

        /// <summary>
        /// VipLvMax (161) sits just before OpenResetLvel (162), so these four VIP-related ids span
        /// 161 to 164.
        /// </summary>
        OpenResetLvel = 162,            // 开启vip对应等级
        VipLvMax = 161,                 // vip最高级
        OpenSweep = 163,                // 开启扫荡
        OpenSweepAll = 164,             // 开启一键扫荡

        /// <summary>
        /// BattleCount and BattleCountEnd bound ids 165 to 167, the same three ids named in
        /// emPararmDef_BattleNum.
        /// </summary>
        BattleCount = 165,              // 战斗场次开始
        BattleCountEnd = 167,             // 战斗场次结束


        // 平台特有参数ID
        PlatformStart = 200,            // ID开始

        // 通用参数ID
        CommonIconStart = 300,          // ID开始

        /// <summary>
        /// Chat ids 600 to 609 bracket the eight entries of emPararmDef_Chat, 600 to 607.
        /// </summary>
        ChatStart = 600,
        ChatEnd = 609,

        /// <summary>
        /// Misc entries count up from this id, matching emPararmDef_Misc.
        /// </summary>
        MiscStart = 1000,                //ID
    };

    public enum emPararmDef_Chat
    {
        /// <summary>
        /// Global and private chat each use four consecutive ids: cooldown, then prefix, content
        /// and postfix colors. A private setting is its global id plus 4, so 601 and 605 are both
        /// prefix colors.
        /// </summary>
        emPararmDef_Chat_GloalCD = 600,            // CD
        emPararmDef_Chat_GlobalPrefixColor = 601,  //前缀颜色
        emPararmDef_Chat_GlobalContentColor = 602, //内容颜色
        emPararmDef_Chat_GlobalPostfixColor = 603, // 后缀颜色
        emPararmDef_Chat_PrivateCD = 604,          // CD
        emPararmDef_Chat_PrivatePrefixColor = 605, //前缀颜色
        emPararmDef_Chat_PrivateContentColor = 606,//内容颜色
        emPararmDef_Chat_PrivatePostfixColor =607, // 后缀颜色
    }

    public enum emPararmDef_BattleNum
    {
        emPararmDef_BattleBaseNum   = 165,      // 基数
        emPararmDef_BattleNumModulus = 166, // 公式编号
        emPararmDef_BattleNumMax    = 167,      // 标准值
    }

    // 特约ID参数
    public enum emPararmDef_Platform
    {
        /// <summary>
        /// Only entry in the block that starts at emPararmDef.PlatformStart (200).
        /// </summary>
        emPararmDef_Platform_QH_PayCallback = 200,  //91支付回调(服务端)
    }

    // 通用图标ID参数
    public enum emPararmDef_CommonIcon
    {
        emPararmDef_MoneyIcon           = 300,      // 金币图标
        emPararmDef_RiceIcon            = 301,      // 军粮图标
        emPararmDef_BackIcon            = 302,      // 返回图标

        /// <summary>
        /// Ten consecutive star ids, 303 through 312; star n, counted from 0, is 303 + n.
        /// </summary>
        emPararmDef_Stars00             = 303,      // 大星星起始ID（最大10颗）
        emPararmDef_Stars00End          = 312,      // 大星星结束ID（最大10颗）
        
        emPararmDef_MedalIcon           = 319,      // 勋章

        emPararmDef_HelpHero            = 320,      // 救援战傀

        /// <summary>
        /// Board icons 325 to 329 are the ids aliased by IconIndex.
        /// </summary>
        emPararmDef_MoneyBoardIcon      = 325,      // 金币路影图标
        emPararmDef_RiceBoardIcon       = 326,      // 军粮路影图标
        emPararmDef_SoulBoardIcon       = 327,      // 英魂路影图标
        emPararmDef_MedalBoardIcon       = 328,     // 勋章路影图标
        emPararmDef_ExpBoardIcon         = 329,     // 经验值路影图标

        /// <summary>
        /// emPararmDef_HeroQualIconEnd has the same value, 340, as emPararmDef_HeroQualIconBG, so
        /// the two names resolve to one parameter id.
        /// </summary>
        emPararmDef_HeroQualIcon        = 330,      // 武将品阶图标（下方事10个补足按钮）
        emPararmDef_HeroQualIconEnd     = 340,      // 结束编码

        emPararmDef_HeroQualIconBG      = 340,      // 武将品阶逆影图标（和上方的品阶图标一一对应）（下方10个补足按钮）
        emPararmDef_HeroQualIconBGEnd   = 350,      // 结束编码
    }
	
	// 杂项ID参数
    public enum emPararmDef_Misc
    {
        /// <summary>
        /// EM.FIGHTINGFORCE_MODULUS aliases the first id here, and
        /// EMDATA.EMDATA_CHARACTORRESETBACKVALUE aliases the last.
        /// </summary>
        emPararmDef_Misc_FightingForce_Modulus = 1000, //战力跳动
        emPararmDef_Misc_RollingDigit_VerticalTime = 1001,//跳动数字的计时器
        emPararmDef_Misc_RollingDigit_HorizontalTime = 1002,//跳动数字的计时器
        emPararmDef_Misc_CharactorResetRate = 1003,     //武将重置返还比率
    }

    /// <summary>
    /// Second names for existing ids. Each is cast from another enum, so the values stay equal if
    /// those enums change.
    /// </summary>
    public enum EmGlobalType
    {
        EGT_StaminaLevInit = (int)emPararmDef_Discharge.emPararmDef_PlayerLevUpStaminaBase,
        EGT_StaminaLev = (int)emPararmDef_Discharge.emPararmDef_PlayerLevUpStaminaAdd,
        EGT_BattleHeroBase = (int)emPararmDef_BattleNum.emPararmDef_BattleBaseNum,
        EGT_BattleHeroLevStep = (int)emPararmDef_BattleNum.emPararmDef_BattleNumModulus,
        EGT_BattleHeroMax = (int)emPararmDef_BattleNum.emPararmDef_BattleNumMax,
    }

    /// <summary>
    /// Enum values copied as const int so they can be passed where an int id is needed without a
    /// cast at each call; GetInt(EM.CHAT_GLOBAL_CD) reads id 600.
    /// </summary>
    public static class EM
    {
        public const int CHAT_GLOBAL_CD = (int)emPararmDef_Chat.emPararmDef_Chat_GloalCD;
        public const int CHAT_GLOBAL_PREFIX_COLOR = (int)emPararmDef_Chat.emPararmDef_Chat_GlobalPrefixColor;
        public const int CHAT_GLOBAL_CONTENT_COLOR = (int)emPararmDef_Chat.emPararmDef_Chat_GlobalContentColor;
        public const int CHAT_GLOBAL_POSTFIX_COLOR = (int)emPararmDef_Chat.emPararmDef_Chat_GlobalPostfixColor;
        public const int CHAT_PRIVATE_CD = (int)emPararmDef_Chat.emPararmDef_Chat_PrivateCD;
        public const int CHAT_PRIVATE_PREFIX_COLOR = (int)emPararmDef_Chat.emPararmDef_Chat_PrivatePrefixColor;
        public const int CHAT_PRIVATE_CONTENT_COLOR = (int)emPararmDef_Chat.emPararmDef_Chat_PrivateContentColor;
        public const int CHAT_PRIVATE_POSTFIX_COLOR = (int)emPararmDef_Chat.emPararmDef_Chat_PrivatePostfixColor;
        public const int FIGHTINGFORCE_MODULUS = (int)emPararmDef_Misc.emPararmDef_Misc_FightingForce_Modulus;
    }

    public static class EMDATA
    {
        public const int EMDATA_RESETBACKVALUE = (int)emPararmDef_Discharge.emPararmDef_SoldierResetRate;
        public const int EMDATA_CHARACTORRESETBACKVALUE = (int)emPararmDef_Misc.emPararmDef_Misc_CharactorResetRate;
        /// <summary>
        /// 313 and 314 are literal ids, not taken from an enum; they fall between the last star id
        /// 312 and the medal icon 319.
        /// </summary>
        public const int EMDATA_SOULBOTTLETEXTURE = 313;      // 英魂瓶图片
        public const int EMDATA_NULLITEMTEXTURE = 314;        // 空物品图片
        public const int EMDATA_SMALLCHARITEMID = (int)emPararmDef_HeroExpPill.emPararmDef_HeroExpPill01;
        public const int EMDATA_SMALLCHAREXP = (int)emPararmDef_HeroExpPill.emPararmDef_HeroExpPill01Value;
        public const int EMDATA_MIDDLECHARITEMID = (int)emPararmDef_HeroExpPill.emPararmDef_HeroExpPill02;
        public const int EMDATA_MIDDLECHAREXP = (int)emPararmDef_HeroExpPill.emPararmDef_HeroExpPill02Value;
        public const int EMDATA_BIGCHARITEMID = (int)emPararmDef_HeroExpPill.emPararmDef_HeroExpPill03;
        public const int EMDATA_BIGCHAREXP = (int)emPararmDef_HeroExpPill.emPararmDef_HeroExpPill03Value;
    }

    /// <summary>
    /// Constants for the board icon ids 325 to 329.
    /// </summary>
    public static class IconIndex
    {
        public const int IconIndex_Money = (int)emPararmDef_CommonIcon.emPararmDef_MoneyBoardIcon;
        public const int IconIndex_Gold = (int)emPararmDef_CommonIcon.emPararmDef_RiceBoardIcon;
        public const int IconIndex_Soul = (int)emPararmDef_CommonIcon.emPararmDef_SoulBoardIcon;
        public const int IconIndex_Medal = (int)emPararmDef_CommonIcon.emPararmDef_MedalBoardIcon;
        public const int IconIndex_Experience = (int)emPararmDef_CommonIcon.emPararmDef_ExpBoardIcon;
    }

    public static class GLOBAL
    {
        public const int DUEL_NUM = (int)emEquipAttribute_Icon.emPVPDuelMaxCount;
        /// <summary>
        /// Literal 60 with no enum entry behind it, unlike DUEL_NUM, which aliases id 47.
        /// </summary>
        public const int DUEL_GUILD_NUM = 60;                 // 车头战次数
    }
}
