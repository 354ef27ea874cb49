/*
 * Holds the UI preload progress counters read by CClientPreload and the UIIdentity numbers for UI
 * screens. The singleton is built on first access. This class only reads the counters: they start
 * at zero and, being protected, can be set by a derived class.
 */
using UnityEngine;

public class CClientPreload_UI {
    static CClientPreload_UI m_Instance = null;
    public static CClientPreload_UI Instance
    {
        get {
            if (m_Instance == null)
            {
                m_Instance = new CClientPreload_UI();
            }
            return m_Instance;
        }
    }

    /// <summary>
    /// Count of UI objects loaded so far, compared by CClientPreload with m_nAllCount.
    /// </summary>
    protected int m_nCurCount;
    protected int m_nAllCount;

    /// <summary>
    /// Returned as stored; CClientPreload treats current at or above total, with current above
    /// zero, as complete.
    /// </summary>
    public int GetCurCount()
    {
        return m_nCurCount;
    }

    public int GetAllCount()
    {
        return m_nAllCount;
    }

	/// <summary>
	/// Every member has an explicit value, so the number identifies a screen, not its position;
	/// declaration order is not value order, with 75 placed before 73. Values are sparse, leaving
	/// unnamed ranges such as 45 to 49 and 109 to 199. Casting an undeclared int to this enum still
	/// compiles but matches no name.
	/// </summary>
	public enum UIIdentity {        
        // 资源中不准拥有Identity值为 0 的UI 

		UIIdentity_Null						= 0,

        // 需要在登陆NDK前加载的UI

        UIIdentity_UIHome                   = 1,
		UIIdentity_UIPlayerInfo				= 2,
		UIIdentity_UIAddFeatures			= 3,

		UIIdentity_UIPlayerBag				= 4,
		UIIdentity_UIPlayerHero				= 5,
		UIIdentity_UIReward					= 6,
		UIIdentity_UISignin					= 6,		
		UIIdentity_UIConfig					= 8,
		UIIdentity_UIEvent					= 9,
		UIIdentity_UIMail					= 10,
		UIIdentity_UIRecharge				= 11,
		UIIdentity_UIMenuBarrack			= 12,
		UIIdentity_UIMenuTavern				= 13,
		UIIdentity_UIMenuPK					= 14,
		UIIdentity_UIMenuLayout				= 15,
		UIIdentity_UIMenuWar				= 16,		
		UIIdentity_UIMenuTrials				= 17,
		UIIdentity_UIGMBox					= 18,
		UIIdentity_UIReadyWarPve            = 19,
		UIIdentity_UIRecruitMain            = 20,
		UIIdentity_UIRecruitList			= 21,
		UIIdentity_UIItemInfo               = 22,
		UIIdentity_UIWinLose				= 23,
		UIIdentity_UIFight					= 24,
		UIIdentity_UIRecruitHero			= 25,
		UIIdentity_UIRecruitItem			= 26,
		UIIdentity_UIGeneralInfo			= 27,
		UIIdentity_UIBarrack				= 28,
		UIIdentity_UISoldierChg				= 29,
		UIIdentity_UISoldierStepLevUp		= 30,
		UIIdentity_UIGeneralAddExp			= 31,
		UIIdentity_UIEquipStrength			= 32,
		UIIdentity_UISoldierInfo			= 33,
		UIIdentity_UIEquipStrengthEffect	= 34,
		UIIdentity_UIFightLoading			= 35,
		UIIdentity_UISkillInfo				= 36,
		UIIdentity_UIShop					= 37,
		UIIdentity_UIFightWin				= 38,
		UIIdentity_UIFightLose				= 39,
		UIIdentity_UIGeneralEquipInfo		= 40,
		UIIdentity_UIGeneralEquipList		= 41,
		UIIdentity_UIQuest					= 42,
		UIIdentity_UIDischarge				= 43,
		UIIdentity_UIAttrTip				= 44,

		UIIdentity_UICorpsTip				= 50,

		UIIdentity_UISweep					= 51,			// 扫荡信息
		UIIdentity_UISweepWait				= 52,			// 扫荡等待                         
		UIIdentity_UISweepTip               = 53,           // 扫荡完成

		UIIdentity_UIFirstPay								= 60,           // 首充
		UIIdentity_UIVIPDetail                              = 61,			// VIP详细界面
		UIIdentity_UIPVP					                = 62,			// 竞技场
		UIIdentity_UIPVPRank				                = 63,			// 竞技场排行榜
		UIIdentity_UIPVPRecord				                = 64,			// 竞技场记录
		UIIdentity_UIPVPRankReward							= 65,			// 竞技场排行榜奖励
		UIIdentity_UIPVPPreview								= 66,			// 竞技场排行榜前三配置预览
		UIIdentity_UIChapter								= 67,			// 关卡
		UIIdentity_UIQuestReward							= 68,			// 征战奖励
		UIIdentity_UIHelpDialog								= 69,			// 帮助界面
		UIIdentity_UISignIn									= 70,			// 签到
		UIIdentity_UIActivitiy								= 71,			// 活动
		UIIdentity_FailureUpgrade							= 72,			// 补兵
		UIIdentity_UIRewardList								= 75,			// 奖励列表
		UIIdentity_UIPlayerSkill							= 73,			// 技能信息
		UIIdentity_UIPlayerSkillTip							= 74,			// 技能详细信息
		UIIdentity_UIStaminaInfo							= 76,			// 体力原石转换
		UIIdentity_UIPlayerAttrInfo							= 77,			// 玩家属性
		UIIdentity_UIRoleLevUp								= 78,			// 主角升级
		UIIdentity_UINote									= 79,			// 注记
		UIIdentity_UIItemSrc								= 80,			// 物品来源
		UIIdentity_UIPVPShop								= 81,			// 竞技场商店
		UIIdentity_UIBoxReward								= 82,			// 战利品开出
		UIIdentity_UIReadyWarPVP                            = 83,           // 竞技场战前界面
		UIIdentity_UIPVPGuild								= 84,			// 联盟主界面

		UIIdentity_UIPVPGuildInfo							= 85,			// 联盟详细信息

		UIIdentity_UIAlliance								= 86,			// 联盟主界面
		UIIdentity_UIAlliance_Manager						= 87,			// 联盟成员管理
		UIIdentity_UIAlliance_Support						= 88,			// 联盟声援

		UIIdentity_UIGuildHG								= 89,			// 联盟英雄仓库
		UIIdentity_UIGuildHG_Booty							= 90,			// 联盟英雄仓库战利品

		UIIdentity_UIAlliance_Create						= 91,			// 联盟创建
        UIIdentity_UIReadyWarGuildRaid                      = 92,           // 联盟军团战战前界面
        UIIdentity_UIReadyWarActiv                          = 93,           // 活动战前界面
		UIIdentity_UIOption								    = 94,			// 设置界面
		UIIdentity_UIVip								    = 95,			// VIP界面
        UIIdentity_UIReadyWarTrials                         = 96,           // 战前界面－试炼
        UIIdentity_UIActivity_TigerMachine                  = 97,           // 虎牢关活动界面
        UIIdentity_UIShop_Detail                            = 98,           // 商店购买详情
        UIIdentity_UIActivity_Detail                        = 99,           // 活动详情

		UIIdentity_UILoadMap                                = 100,           // 加载地图
		UIIdentity_UIMessageBox                             = 101,          // 消息框
        UIIdentity_UIScreenText                             = 102,          // 跑马灯
        UIIdentity_UIWait                                   = 103,          // 等待界面
        UIIdentity_UIMailTip                                = 104,          // 邮件提示
        UIIdentity_UIRegister                               = 105,          // 注册账号
        UIIdentity_UIServerList                             = 106,          // 服务器列表
        UIIdentity_UIEdit                                   = 107,          // 编辑框
        UIIdentity_UIAd                                     = 108,          // 广告
        UIIdentity_UIActivity_Buy                           = 200,          // 购买活动

		/// <summary>
		/// CardBase, CardStart and CardEnd take 500, 501 and 700, leaving 502 to 699 without names;
		/// RoleModer follows at 701.
		/// </summary>
		UIIdentity_CardBase                                 = 500,
        UIIdentity_CardStart                                = 501,
        UIIdentity_CardEnd                                  = 700,

        //以下需要频繁改动的功能模块UI定义
        UIIdentity_RoleModer                                = 701,
       
	}

}
