/*
 * Loads per-VIP-level module settings as VIP level, then module, then ST_VipConfig. GetVipConfig
 * searches downward from the requested level. A module set at a lower level therefore applies to
 * every higher level that does not set it again.
 */
using System.Collections.Generic;

public partial class CTBLInfo
{
	/// <summary>
	/// Values match the numeric module column. Numbers without a member here, such as 6 to 8, are
	/// still stored as unnamed values.
	/// </summary>
	public enum EM_VipModule
	{
		EM_VIP_BUYSTAMINA       = 1,   //购买体力
		EM_VIP_BUYCOIN          = 2,   //购买铜钱
		EM_VIP_SWEEPOPEN        = 3,   //扫荡开启
		EM_VIP_REFRESHPVP		= 4,   //刷新竞技场
		EM_VIP_RESETLEVELCOUNT  = 5,   //节点关卡重置次数
		EM_VIP_SWEEPMULTIOPEN   = 9,   //多倍扫荡开启
		EM_VIP_TRIALSHERO       = 11,  //试练塔领取武将开启
		EM_VIP_EXPMONEYACTIV    = 12,  //经验铜钱本开启
		EM_VIP_SOLDIERACTIV     = 13,  //锻造之战开启
		EM_VIP_BattleSpeed      = 14,  //战斗加速开启  角色战斗动画的播放速度

		EM_VIP_TIGERCOUNT		= 19,	//比武招亲本购买次数
		EM_VIP_RESETTRIALS		= 20,	//试炼塔重置开启
		EM_VIP_TIGERDEFAULTRICE = 21,	//比武招亲开局粮草增加
		EM_VIP_TIGERRICEADT     = 22,	//比武招亲点赞粮草加成
	};
    public class ST_VipConfig
    {
        public int nVipLevel;
        public EM_VipModule emModule;
        public int nParam;
    }

    public class DIC_ModuleInfo
    {
        public Dictionary<EM_VipModule, ST_VipConfig> m_DicInfo = new Dictionary<EM_VipModule, ST_VipConfig>();
    }

    private Dictionary<int, DIC_ModuleInfo> m_mVipConfig = new Dictionary<int, DIC_ModuleInfo>();

    private void LoadVipConfigByLoader(CTBLLoader loader, int nFileIndex = 0)
    {
        int nLineCount = loader.GetLineCount();
        for (int nLine = 0; nLine < nLineCount; nLine++)
        {
            loader.GoToLineByIndex(nLine);
            ST_VipConfig config = new ST_VipConfig();
            loader.GetIntByName("vipLevel", out config.nVipLevel);
            int nModule = 0;
            loader.GetIntByName("module", out nModule);
            // The cast has no range check.
            config.emModule = (EM_VipModule)nModule;
            loader.GetIntByName("param", out config.nParam);

            DIC_ModuleInfo moduleInfo = null;
            if (m_mVipConfig.TryGetValue(config.nVipLevel, out moduleInfo))
            {
                // Each module may appear once per VIP level; a repeat makes Add throw.
                moduleInfo.m_DicInfo.Add(config.emModule, config);
            }
            else
            {
                moduleInfo = new DIC_ModuleInfo();
                moduleInfo.m_DicInfo.Add(config.emModule, config);
                m_mVipConfig.Add(config.nVipLevel, moduleInfo);
            }
        }
    }

    /// <summary>
    /// Example: a module set at levels 2 and 5, queried at level 4, walks levels 4, 3 and 2 and
    /// returns level 2's row. A negative level returns null at once.
    /// </summary>
    public ST_VipConfig GetVipConfig(int nVipLev, EM_VipModule type)
    {
        DIC_ModuleInfo moduleInfo = null;
        for (int nLev = nVipLev; nLev >= 0; nLev--)
        {
            if (m_mVipConfig.TryGetValue(nLev, out moduleInfo))
            {
                ST_VipConfig config = null;
                if (moduleInfo.m_DicInfo.TryGetValue(type, out config))
                    return config;
            }
        }
        return null;
    }
}
