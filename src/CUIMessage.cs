/*
 * Builds and drives one reusable pop-up prompt: Init takes a prompt type, an optional text, a
 * button caption, income and cost display types and extra integers, then fills the labels and
 * attaches the click handler for that type. Init runs in three stages: a switch on the prompt type
 * sets text, prices and the handler, a switch on the income type shows or hides the income area,
 * and a switch on the cost type shows either the plain button or the priced button and appends the
 * click sound. The extra integers are copied into m_ArryAddi so the handlers can read them later,
 * along with itemIndex, vipLevel and kickPlayerID. Most handlers send a CTMsg request to the
 * server, hide the message box through CUIManager, and sometimes open another prompt or re-run
 * Init on this same box.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A single component serves every prompt type; each call to Init overwrites texts, handlers and
/// stored values left by the previous prompt.
/// </summary>
public class CUIMessage : MonoBehaviour
{
    /// <summary>
    /// Selects the text and the click handler that Init attaches. Some values index nAddi directly,
    /// so the caller must pass at least as many extra integers as that case reads, or Init throws.
    /// </summary>
    public enum EM_MessageType
    {
        Common,                         //一般提示
        GetServerListError,             //获取服务器列表失败
        ShopRefresh,                    //商店刷新
        ShopBuy,                        //商店购买
        ShopRefreshFail,                //商店刷新失败
        ShopHasPurchased,               //商店已经购买
        ShopBuyFail,                    //商店购买失败
        PvPShopRefresh,                 //主角竞技场商店刷新
        PvPShopRefreshNoMedal,          //主角竞技场商店元宝不足
        PvPShopBuy,                     //主角竞技场商店购买
        EquipStrengthNoMoney,           //装备强化金币不足
        EquipStrengthNoVipLev,          //装备强化VIP等级不足
        NoMoney,                        //金币不足
        NoRice,                         //元宝不足
        NoStamina,                      //耐力不足
        NoSoul,                         //魂玉不足
        BuyMoney,                       //购买金币
        BuySoul,                        //购买魂玉
        BuyStamina,                     //购买耐力
        BuyJionCount,                   //increase JionCount
        UnlockReset,                    //Unlock Reset
        ResetJionCount,                 // reset joinCount
        UnLockSweep,                    //Unlock Sweep
        UnlockSweepAll,                 //UnlockAllSweep
        FloorReset,                     //层层迎战重置
        FloorResetCount,                //层层迎战重置次数已达上线
        RebirthHero,                    //重生武将
        RebirthAdd,                     //重来添加次数
        VipBuy,                         //VIP购买
        Discharge,
        PVPCDRefresh,                   //PVPCD刷新
        PVPDuelNumRefresh,              //PVP次数刷新
        VipNotEnough,                   //VIP不足      
        NetworkError,
        KickAccount,                    //账号在另一台机器上登录
        BindAccount,                    //账号绑定
        AllianceQuit,                   //军团退出
        AllianceKick,                   //军团踢人
        AllianceDissolve,               //军团解散
        AllianceGetSupport,             //军团获取资助金
        Exit,                           //确定退出
        RefreshGuildPVPCD,              //军团PVP刷新CD
        RefreshGuildPVPNum,             //军团PVP刷新次数
        CloseGuildPVPReady,             //军团PVP准备界面关闭
        RaidDropRoll,                   //掉落RBB铜币显示显示
        NoBuyStaminaCount,              //购买体力次数不足
        NoCountBuyVip,
        UseCountMax,
    }

    /// <summary>
    /// Chooses in Init which action button is visible. Default shows the plain button; every other
    /// value shows the cost button and sets its currency sprite.
    /// </summary>
    public enum EM_MessageCostType
    {
        Default,
        Money,
        Rice,
        Stamina,
        Soul,
        Medal,
    }

    /// <summary>
    /// Chooses in Init whether the income label is visible and which sprite sits beside it.
    /// Original hides the income label and shows only originalLabel.
    /// </summary>
    public enum EM_MessageIncomeType
    {
        Default,
        Money,
        Rice,
        Stamina,
        Soul,
        Medal,
        Original
    }

    public UILabel          message;
    public UILabel          buttonDes;
    /// <summary>
    /// Plain confirm button. Its click chain is set to null at the top of every Init, so a case
    /// that adds with += starts from an empty chain.
    /// </summary>
    public UIImageButton    button;
    /// <summary>
    /// Close button. It is wired to OnClose once in Start; Init only toggles whether it is visible.
    /// </summary>
    public UIButton         close;

    public UILabel          incomeLabel;
    public UISprite         incomeSprite;

    /// <summary>
    /// Action button for priced prompts. Init never clears its chain; each case that uses it
    /// replaces the handler with =.
    /// </summary>
    public UIImageButton    costButton;
    public UILabel          costLabel;
    public UISprite         costSprite;
    /// <summary>
    /// Second price label. Init hides it on every call, and only income type Original shows it
    /// again; VipBuy fills it from nAddi[2].
    /// </summary>
    public UILabel          originalLabel;

    /// <summary>
    /// Type of the prompt currently shown, set first thing in Init.
    /// </summary>
    [HideInInspector]
    public EM_MessageType   emType;
    /// <summary>
    /// Copy of the extra integers from the latest Init, which the click handlers read after Init
    /// has returned. Any nested Init call made from a handler replaces it, so a handler must read
    /// it before calling Init.
    /// </summary>
    private  List<int>      m_ArryAddi  = new List<int>();

    /// <summary>
    /// Shop entry index taken from nAddi[0] by ShopBuy and PvPShopBuy; the shop buy handlers send
    /// it as "id".
    /// </summary>
    [HideInInspector]
    public int              itemIndex;
    /// <summary>
    /// Filled from nAddi[1] only in the ShopBuy case.
    /// </summary>
    [HideInInspector]
    public int              buyType;
    /// <summary>
    /// Filled from nAddi[1] in the VipBuy case; OnClickVipBuy sends it as "nTarget".
    /// </summary>
    [HideInInspector]
    public int              vipLevel;
    /// <summary>
    /// Member id taken from nAddi[0] in the AllianceKick case; OnKickAlliance sends it as
    /// "PlayerID".
    /// </summary>
    [HideInInspector]
    public int              kickPlayerID;

    /// <summary>
    /// The close button's handler never changes, so it is assigned once here instead of in every
    /// Init.
    /// </summary>
    void Start( )
    {
        UIEventListener.Get(close.gameObject).onClick = OnClose;
    }

    /// <summary>
    /// Fills the box for msgType. Calling Init with no extra integers passes an empty array, which
    /// leaves m_ArryAddi empty. The cost switch at the end must run after the type switch, because
    /// some cases reassign costType.
    /// </summary>
    public void Init( EM_MessageType msgType, string szContent = "", string szBtnDes = "",
                      EM_MessageIncomeType incomeType = EM_MessageIncomeType.Default, 
                      EM_MessageCostType costType = EM_MessageCostType.Default, params int[] nAddi )
    {
        // The plain button's chain is cleared first so that handlers from the previous prompt do
        // not fire again; the += additions below then build a fresh chain.
        UIEventListener.Get(button.gameObject).onClick = null;

        emType = msgType;
        // Clear then AddRange replaces the stored extras instead of appending to those of the last
        // prompt.
        m_ArryAddi.Clear();
        m_ArryAddi.AddRange(nAddi);

        // The close button is shown by default; NetworkError, KickAccount and Exit hide it again
        // below, so their only way out is the handler that quits.
        NGUITools.SetActiveSelf(close.gameObject, true);

        // Uses the localized Enter caption when szBtnDes is null or empty. Cases such as
        // GetServerListError, FloorResetCount, NoBuyStaminaCount and NoCountBuyVip overwrite this
        // caption afterwards.
        buttonDes.text = String.IsNullOrEmpty(szBtnDes) ? CStringContainer.Instance.GetStringContent(CStringContainer.EMCONTENT.EMCONTENT_UI_Enter) : szBtnDes;
        switch (emType)
        {
            case EM_MessageType.Common:
                message.text = szContent;

                UIEventListener.Get(button.gameObject).onClick += OnClose;
                break;

            case EM_MessageType.GetServerListError:
                message.text = "获取服务器列表失败!!";
                buttonDes.text = "退出";

                UIEventListener.Get(button.gameObject).onClick += OnClose;
                break;

            case EM_MessageType.NetworkError:
                // Only an exact empty string falls back to the localized network-error text; any
                // other caller text is shown as given.
                if (szContent != string.Empty)
                {
                    message.text = szContent;
                }
                else
                {
                    message.text = CStringContainer.Instance.GetStringContent(CStringContainer.EMCONTENT.EMCONTENT_MsgBox_NetworkError);
                }

                // Confirming this prompt quits through PlatformSdk.
                UIEventListener.Get(button.gameObject).onClick += OnNetworkError;
                NGUITools.SetActiveSelf(close.gameObject, false);
                break;

            case EM_MessageType.KickAccount:
                message.text = CStringContainer.Instance.GetStringContent(CStringContainer.EMCONTENT.EMCONTENT_MsgBox_KickAccount);

                UIEventListener.Get(button.gameObject).onClick += OnKickAccount;
                NGUITools.SetActiveSelf(close.gameObject, false);
                break;

            case EM_MessageType.BindAccount:
                message.text = CStringContainer.Instance.GetStringContent(CStringContainer.EMCONTENT.EMCONTENT_MsgBox_BindAccountSucc);

                UIEventListener.Get(button.gameObject).onClick += OnBindAccount;
                break;

            case EM_MessageType.Exit:
                message.text = CStringContainer.Instance.GetStringContent(CStringContainer.EMCONTENT.EMCONTENT_MsgBox_ReadyToExit);

                UIEventListener.Get(button.gameObject).onClick += OnExit;
                NGUITools.SetActiveSelf(close.gameObject, false);
                break;

            case EM_MessageType.ShopBuy:
                // ShopBuy reads nAddi[0] and nAddi[1], so the caller must pass at least two extra
                // integers; szContent carries the price text for the cost label.
                itemIndex = nAddi[0];
                buyType = nAddi[1];
                message.text = CStringContainer.Instance.GetStringContent(CStringContainer.EMCONTENT.EMCONTENT_UI_ShopBuyByMoney);
                costLabel.text = szContent;

                UIEventListener.Get(costButton.gameObject).onClick = OnClickShopBuy;
                break;

            case EM_MessageType.ShopRefresh:
                // Overriding the parameter forces the cost button with the Rice sprite, whatever
                // cost type the caller passed, because the cost switch below reads this local
                // value.
                costType = EM_MessageCostType.Rice;
                // The refresh price shown here is a fixed label, not read from any table.
                costLabel.text = "50";
                message.text = string.Format( CStringContainer.Instance.GetStringContent(CStringContainer.EMCONTENT.EMCONTENT_UI_ShopRefreshByMoney));

                UIEventListener.Get(costButton.gameObject).onClick = OnClickShopRefresh;
                break;
            case EM_MessageType.ShopRefreshFail:
                message.text = CStringContainer.Instance.GetStringContent(CStringContainer.EMCONTENT.EMCONTENT_UI_ShopNoMoneyRefresh);

                UIEventListener.Get(button.gameObject).onClick = OnClose;
                break;

            case EM_MessageType.ShopBuyFail:
                message.text = CStringContainer.Instance.GetStringContent(CStringContainer.EMCONTENT.EMCONTENT_UI_ShopBuyFail);

                UIEventListener.Get(button.gameObject).onClick = OnClose;
                break;

            case EM_MessageType.ShopHasPurchased:
                message.text = CStringContainer.Instance.GetStringContent(CStringContainer.EMCONTENT.EMCONTENT_UI_ShopIsPurchased);

                UIEventListener.Get(button.gameObject).onClick = OnClose;
                break;

            case EM_MessageType.PvPShopRefresh:
                // Forced to Medal so the cost button appears with the medal sprite; the price
                // comes from GlobalParam.
                costType = EM_MessageCostType.Medal;
                message.text = CStringContainer.Instance.GetStringContent(CStringContainer.EMCONTENT.EMCONTENT_UI_PvPShopRefresh);
                costLabel.text = GlobalParam.Instance.GetInt((int)GlobalParam.emPararmDef_Discharge.emPararmDef_PVPShopRefreshMedal).ToString();
                UIEventListener.Get(costButton.gameObject).onClick = OnClickPvPShopRefresh;
                break;

            case EM_MessageType.PvPShopRefreshNoMedal:
                message.text = CStringContainer.Instance.GetStringContent(CStringContainer.EMCONTENT.EMCONTENT_UI_PvPShopRefreshNoMedal);

                UIEventListener.Get(button.gameObject).onClick = OnClose;
                break;
            case EM_MessageType.PvPShopBuy:
                itemIndex = nAddi[0];
                message.text = CStringContainer.Instance.GetStringContent(CStringContainer.EMCONTENT.EMCONTENT_UI_PvPShopBuy);
                costLabel.text = szContent;

                UIEventListener.Get(costButton.gameObject).onClick = OnClickPvPShopBuy;
                break;
            case EM_MessageType.EquipStrengthNoMoney:
                message.text = CStringContainer.Instance.GetStringContent(CStringContainer.EMCONTENT.EMCONTENT_UI_EquipMsgBoxNoMoney);

                UIEventListener.Get(button.gameObject).onClick = OnClickEquipStrengthNoMoney;
                break;
            case EM_MessageType.EquipStrengthNoVipLev:
                // Builds the text from the VIP level read from GlobalParam, followed by a line
                // asking about the recharge screen.
                message.text = string.Format("VIP{0}级开启该功能", GlobalParam.Instance.GetInt((int)GlobalParam.emEquipAttribute_Icon.emEquipStrengthTenVipLev)) + "\r\n" + "是否跳转到充值界面？";

                UIEventListener.Get(button.gameObject).onClick = OnGotoRecharge;
                break;
            case EM_MessageType.NoRice:
                message.text = "元宝不足，是否跳转到充值界面";

                UIEventListener.Get(button.gameObject).onClick = OnGotoRecharge;
                // If the general info panel is open and visible, its HideAnimation is called with
                // false while this prompt is up.
                CUIBase ui = CUIManager.Instance.GetUI(CClientPreload_UI.UIIdentity.UIIdentity_UIGeneralInfo);
                if (ui != null && ui.GetVisiable())
                {
                    CUIGeneralInfo scUIGeneralInfo = ui.GetObj().GetComponent<CUIGeneralInfo>();
                    scUIGeneralInfo.HideAnimation(false);
                }

                break;
            case EM_MessageType.NoMoney:
                int nMoneyCount = (int)CPlayer.Instance.GetAttr(EM_ATTR_DEFINE.moneybuycount);
                // Price and amount grow with the purchase count. For example, count 3 gives
                // 20+3*5=35 for the price and 15000+300*3=15900 for the amount. BuyMoney and
                // OnClickNoMoney use the same formulas, so the shown price matches the one the
                // handler checks.
                int nBuyMoneyDiamond = 20 + nMoneyCount * 5;    //购买金币要耗费的元宝数量
                int nBuyMoney = 15000 + (int)(300f * nMoneyCount); //购买金币得到的金币数量

                message.text = CStringContainer.Instance.GetStringContent(CStringContainer.EMCONTENT.EMCONTENT_UI_QuickBuyNoMoney) + "\r\n"
                    + string.Format(CStringContainer.Instance.GetStringContent(CStringContainer.EMCONTENT.EMCONTENT_UI_QuickBuyCount), nMoneyCount);
                incomeLabel.text = nBuyMoney.ToString();
                costLabel.text = nBuyMoneyDiamond.ToString();

                UIEventListener.Get(costButton.gameObject).onClick = OnClickNoMoney;
                break;
            case EM_MessageType.NoStamina:
                int nStaminaCount = (int)CPlayer.Instance.GetAttr(EM_ATTR_DEFINE.staminabuycount);
                // Integer division raises the price every second purchase. Counts 0 and 1 cost 50,
                // counts 2 and 3 cost 100, count 5 costs 50*(2+1)=150. The same formula appears in
                // BuyStamina and OnBuyStamina.
                int nBuyStaminaDiamond = 50 * (nStaminaCount / 2 + 1);  //购买耐力要耗费的元宝数量
                int nBuyStamina = 120;  //购买耐力得到的耐力数量

                message.text = CStringContainer.Instance.GetStringContent(CStringContainer.EMCONTENT.EMCONTENT_UI_QuickBuyNoStamina) + "\r\n"
                    + string.Format(CStringContainer.Instance.GetStringContent(CStringContainer.EMCONTENT.EMCONTENT_UI_QuickBuyCount), nStaminaCount);
                incomeLabel.text = nBuyStamina.ToString();
                costLabel.text = nBuyStaminaDiamond.ToString();

                UIEventListener.Get(costButton.gameObject).onClick = OnBuyStamina;
                break;
            case EM_MessageType.NoSoul:
                int nSoulCount = (int)CPlayer.Instance.GetAttr(EM_ATTR_DEFINE.soulbuycount);
                // For example, count 4 gives a price of 20+4*10=60 and 850+(int)(17*4)=918 soul.
                // BuySoul and OnBuySoul compute the amount differently, from a GlobalParam base.
                int nBuySoulDiamond = 20 + nSoulCount * 10; //购买魂玉要耗费的元宝数
                int nBuySoul = 850 + (int)(17f * nSoulCount);//购买魂玉得到的魂玉
                message.text = CStringContainer.Instance.GetStringContent(CStringContainer.EMCONTENT.EMCONTENT_UI_QuickBuyNoSoul) + "\r\n"
                    + string.Format(CStringContainer.Instance.GetStringContent(CStringContainer.EMCONTENT.EMCONTENT_UI_QuickBuyCount), nSoulCount);
                incomeLabel.text = nBuySoul.ToString();
                costLabel.text = nBuySoulDiamond.ToString();

                UIEventListener.Get(costButton.gameObject).onClick = OnBuySoul;

                // Calls HideAnimation(false) on the step-up panel while this prompt is up; OnClose
                // and OnBuySoul later call HideAnimation(true) on the same panel.
                CUIBase uiStepUp = CUIManager.Instance.GetUI(CClientPreload_UI.UIIdentity.UIIdentity_UISoldierStepLevUp);
                if (uiStepUp != null && uiStepUp.GetVisiable())
                {
                    CUIRoleModel_StepUp scUIRoleModel_StepUp = uiStepUp.GetObj().GetComponent<CUIRoleModel_StepUp>();
                    scUIRoleModel_StepUp.HideAnimation(false);
                }
                break;
            case EM_MessageType.BuyMoney:
                // Uses the same price and amount formulas as NoMoney, with a different heading
                // text, and the same handler.
                int nMoneyCount1 = (int)CPlayer.Instance.GetAttr(EM_ATTR_DEFINE.moneybuycount);
                int nBuyMoneyDiamond1 = 20 + nMoneyCount1 * 5;    //购买金币要耗费的元宝数量
                int nBuyMoney1 = 15000 + (int)(300f * nMoneyCount1); //购买金币得到的金币数量

                message.text = CStringContainer.Instance.GetStringContent(CStringContainer.EMCONTENT.EMCONTENT_UI_QuickBuyMoney) + "\r\n"
                    + string.Format(CStringContainer.Instance.GetStringContent(CStringContainer.EMCONTENT.EMCONTENT_UI_QuickBuyCount), nMoneyCount1);
                incomeLabel.text = nBuyMoney1.ToString();
                costLabel.text = nBuyMoneyDiamond1.ToString();

                UIEventListener.Get(costButton.gameObject).onClick = OnClickNoMoney;
                break;
            case EM_MessageType.BuyStamina:
                int nStaminaCount1 = (int)CPlayer.Instance.GetAttr(EM_ATTR_DEFINE.staminabuycount);
                int nBuyStaminaDiamond1 = 50 * (nStaminaCount1 / 2 + 1);  //购买耐力要耗费的元宝数量
                int nBuyStamina1 = 120;  //购买耐力得到的耐力数量

                message.text = CStringContainer.Instance.GetStringContent(CStringContainer.EMCONTENT.EMCONTENT_UI_QuickBuyStamina) + "\r\n"
                    + string.Format(CStringContainer.Instance.GetStringContent(CStringContainer.EMCONTENT.EMCONTENT_UI_QuickBuyCount), nStaminaCount1);
                incomeLabel.text = nBuyStamina1.ToString();
                costLabel.text = nBuyStaminaDiamond1.ToString();

                UIEventListener.Get(costButton.gameObject).onClick = OnBuyStamina;
                break;
            case EM_MessageType.BuySoul:
                int nSoulCount1 = (int)CPlayer.Instance.GetAttr(EM_ATTR_DEFINE.soulbuycount);
                int nBuySoulDiamond1 = 20 + nSoulCount1 * 10; //购买魂玉要耗费的元宝数
                // The amount starts from GlobalParam entry 78 and adds 2% of that base for each
                // earlier purchase; the float product is truncated toward zero by the int cast.
                // OnBuySoul repeats this computation for analytics.
                int nSoldierBuySoul = GlobalParam.Instance.GetInt(78);
                int nBuySoul1 = nSoldierBuySoul + (int)((float)nSoldierBuySoul * 0.02f * nSoulCount1);

                message.text = CStringContainer.Instance.GetStringContent(CStringContainer.EMCONTENT.EMCONTENT_UI_QuickBuySoul) + "\r\n"
                    + string.Format(CStringContainer.Instance.GetStringContent(CStringContainer.EMCONTENT.EMCONTENT_UI_QuickBuyCount), nSoulCount1);
                incomeLabel.text = nBuySoul1.ToString();
                costLabel.text = nBuySoulDiamond1.ToString();

                UIEventListener.Get(costButton.gameObject).onClick = OnBuySoul;
                break;
            case EM_MessageType.VipBuy:
                // VipBuy expects three extra integers: the price in [0], the VIP level in [1] and
                // the original price in [2]. The original price is visible only if the caller also
                // passes income type Original.
                vipLevel = nAddi[1];
                costLabel.text = nAddi[0].ToString();
                originalLabel.text = nAddi[2].ToString();

                message.text = CStringContainer.Instance.GetStringContent(CStringContainer.EMCONTENT.EMCONTENT_UI_VIPPrice);

                UIEventListener.Get(costButton.gameObject).onClick = OnClickVipBuy;
                break;
            case EM_MessageType.BuyJionCount:
                // The text shows the current count and the VIP allowance read from the reset-level
                // config for the player's VIP level.
                int nJionCountNow = (int)CPlayer.Instance.GetAttr(EM_ATTR_DEFINE.rlc);
            CTBLInfo.ST_VipConfig vipConfig = CTBLInfo.Inst.GetVipConfig(CPlayer.Instance.m_info.nVipLevel, CTBLInfo.EM_VipModule.EM_VIP_RESETLEVELCOUNT);
                message.text = CStringContainer.Instance.GetStringContent(CStringContainer.EMCONTENT.EMCONTENT_UI_BuyJionCount) + "\r\n"
                    + string.Format(CStringContainer.Instance.GetStringContent(CStringContainer.EMCONTENT.EMCONTENT_UI_QuickBuyCountAndMaxCount), nJionCountNow, vipConfig.nParam);
                // The price is nAddi[1] plus the count times a GlobalParam increment. For example,
                // a base of 20, a count of 2 and an increment of 10 give 40. OnBuyJionCount
                // recomputes the price from m_ArryAddi[1] and GlobalParam entry 101.
                costLabel.text = (nAddi[1] + nJionCountNow * GlobalParam.Instance.GetInt((int)GlobalParam.emPararmDef.ResetLvelIncr)).ToString();
                UIEventListener.Get(costButton.gameObject).onClick = OnBuyJionCount;
                break;
            case EM_MessageType.Discharge:
                int nNeedRice = 0;
                // Discharge expects at least two extra integers: [1] picks the price entry (0
                // selects the discharge cost, any other value the soldier reset cost), and
                // OnDischarge later sends [0] as "CharID".
                int nType = m_ArryAddi[1];
                if (nType == 0)
                {
                    nNeedRice = GlobalParam.Instance.GetInt((int)GlobalParam.emPararmDef_Discharge.emPararmDef_DischargeCost);
                }
                else
                {
                    nNeedRice = GlobalParam.Instance.GetInt((int)GlobalParam.emPararmDef_Discharge.emPararmDef_SoldierResetCost);
                }
                 message.text = string.Format(CStringContainer.Instance.GetStringContent(CStringContainer.EMCONTENT.EMCONTENT_UI_Discharge));
                 costLabel.text = nNeedRice.ToString();
                 UIEventListener.Get(costButton.gameObject).onClick = OnDischarge;
                break;

            case EM_MessageType.PVPCDRefresh:
                // Forced to Rice so the cost button shows. The price label reads GlobalParam entry
                // 48, the same entry OnPVPCDRefresh checks against the player's gold.
                costType = EM_MessageCostType.Rice;

                message.text = CStringContainer.Instance.GetStringContent(CStringContainer.EMCONTENT.EMCONTENT_UI_PVPDoRefreshCD) ;
                costLabel.text = GlobalParam.Instance.GetInt(48).ToString();
                UIEventListener.Get(costButton.gameObject).onClick = OnPVPCDRefresh;
                break;
            case EM_MessageType.PVPDuelNumRefresh:
                costType = EM_MessageCostType.Rice;
                // The price scales with refreshes already used. For example, with refreshduel at
                // 2, the price is three times GlobalParam entry 49.
                int nRefreshCost = GlobalParam.Instance.GetInt(49)*(1 + (int)CPlayer.Instance.GetAttr(EM_ATTR_DEFINE.refreshduel));
                CTBLInfo.ST_VipConfig vipDuelConfig = CTBLInfo.Inst.GetVipConfig(CPlayer.Instance.m_info.nVipLevel, CTBLInfo.EM_VipModule.EM_VIP_REFRESHPVP);
                // Remaining refreshes are the VIP allowance minus those used. When none remain,
                // the second line is left empty, but the cost button is still shown;
                // OnPVPDuelNumRefresh then rejects the click.
                int nRefreshNum =vipDuelConfig.nParam - (int)CPlayer.Instance.GetAttr(EM_ATTR_DEFINE.refreshduel);
                message.text = String.Format(CStringContainer.Instance.GetStringContent(CStringContainer.EMCONTENT.EMCONTENT_UI_PVPLastRefreshDuelNum), nRefreshNum)
                               + "\r\n" + (nRefreshNum > 0 ? CStringContainer.Instance.GetStringContent(CStringContainer.EMCONTENT.EMCONTENT_UI_PVPDoRefreshDuelNum): String.Empty);
                costLabel.text = nRefreshCost.ToString();
                UIEventListener.Get(costButton.gameObject).onClick = OnPVPDuelNumRefresh;
                break;
            case EM_MessageType.UnlockReset:
                // These cases show the caller's text; the button leads to the recharge screen
                // through OnGotoRecharge.
                message.text = szContent;

                UIEventListener.Get(button.gameObject).onClick = OnGotoRecharge;
                break;
            case EM_MessageType.ResetJionCount:
                message.text = szContent;
                UIEventListener.Get(button.gameObject).onClick = OnGotoRecharge;
                break;
            case EM_MessageType.UnLockSweep:
                message.text =  szContent;
                // OnUnLockSweep acts only when the VIP sweep config has parameter 0; otherwise
                // clicking leaves this box open.
                UIEventListener.Get(button.gameObject).onClick = OnUnLockSweep;
                break;
            case EM_MessageType.UnlockSweepAll:
                message.text = szContent;
                UIEventListener.Get(button.gameObject).onClick = OnUnLockSweepAll;
                break;
            case EM_MessageType.VipNotEnough:
                message.text = CStringContainer.Instance.GetStringContent(CStringContainer.EMCONTENT.EMCONTENT_UI_VIPNotEnough);
                
                UIEventListener.Get(button.gameObject).onClick = OnRollToPay;
                break;
            case EM_MessageType.FloorReset:
                message.text =  CStringContainer.Instance.GetStringContent(CStringContainer.EMCONTENT.EMCONTENT_UI_FloorReset);
                UIEventListener.Get(button.gameObject).onClick = OnTrialsReset;
                break;
            case EM_MessageType.FloorResetCount:
                message.text = CStringContainer.Instance.GetStringContent(CStringContainer.EMCONTENT.EMCONTENT_UI_FloorResetCount);
                // Overrides the default caption set at the top of Init with the recharge caption.
                buttonDes.text = CStringContainer.Instance.GetStringContent(CStringContainer.EMCONTENT.EMCONTENT_UI_GVCharge);
                UIEventListener.Get(button.gameObject).onClick = OnGotoRecharge;
                break;
            case EM_MessageType.RebirthHero:
                message.text = szContent;
                UIEventListener.Get(button.gameObject).onClick = OnRebirthHero;
                break;
            case EM_MessageType.RebirthAdd:
                message.text = CStringContainer.Instance.GetStringContent(CStringContainer.EMCONTENT.EMCONTENT_UI_RebirthAdd);
                UIEventListener.Get(button.gameObject).onClick = OnGotoRecharge;
                break;
            case EM_MessageType.AllianceQuit:
                message.text = szContent;
                UIEventListener.Get(button.gameObject).onClick = OnQuitAlliance;
                break;
            case EM_MessageType.AllianceDissolve:
                message.text = szContent;
                UIEventListener.Get(button.gameObject).onClick = OnDissolveAlliance;
                break;
            case EM_MessageType.AllianceKick:
                message.text = szContent;
                // AllianceKick needs at least one extra integer, the member id.
                kickPlayerID = nAddi[0];
                UIEventListener.Get(button.gameObject).onClick = OnKickAlliance;
                break;
            case EM_MessageType.AllianceGetSupport:
                int nMoney = nAddi[0];
                message.text = string.Format(CStringContainer.Instance.GetStringContent(CStringContainer.EMCONTENT.EMCONTENT_UI_AllianceGetHelp), nMoney);
                // nAddi[0] goes into the message text, and the income label shows it times 5000.
                // For example, 3 gives 15000; the income sprite shows only if the caller passes an
                // income type.
                incomeLabel.text = (nMoney * 5000).ToString();
                UIEventListener.Get(button.gameObject).onClick = OnGetSupport;
                break;
            case EM_MessageType.RefreshGuildPVPCD:
                message.text = String.Format(CStringContainer.Instance.GetStringContent(CStringContainer.EMCONTENT.EMCONTENT_UI_PVPGuildRefreshCD), GlobalParam.Instance.GetInt((int)GlobalParam.emEquipAttribute_Icon.emPVPGuildRefreshCDGold));
                // Concatenating with String.Empty turns the integer into its text form.
                costLabel.text = String.Empty + GlobalParam.Instance.GetInt((int)GlobalParam.emEquipAttribute_Icon.emPVPGuildRefreshCDGold);
                UIEventListener.Get(costButton.gameObject).onClick = OnRefreshGuildPVPCD;
                break;
            case EM_MessageType.RefreshGuildPVPNum:
                CTBLInfo.ST_VipConfig vipGuildDuelConfig = CTBLInfo.Inst.GetVipConfig(CPlayer.Instance.m_info.nVipLevel, CTBLInfo.EM_VipModule.EM_VIP_REFRESHPVP);
                // The remaining count is only shown here; OnRefreshGuildPVPNum checks it again
                // before sending.
                int nGuildRefreshNum = vipGuildDuelConfig.nParam - (int)CPlayer.Instance.GetAttr(EM_ATTR_DEFINE.refreshduel);
                message.text = String.Format(CStringContainer.Instance.GetStringContent(CStringContainer.EMCONTENT.EMCONTENT_UI_PVPGuildRefreshNum), nGuildRefreshNum);
                costLabel.text = String.Empty + GlobalParam.Instance.GetInt((int)GlobalParam.emEquipAttribute_Icon.emPVPGuildRefreshNumGold);
                UIEventListener.Get(costButton.gameObject).onClick = OnRefreshGuildPVPNum;
                break;
            case EM_MessageType.CloseGuildPVPReady:
                message.text = "当前界面退出也会扣除闯营次数，确认退出？";
                UIEventListener.Get(button.gameObject).onClick = OnCloseGuildPVPReady;
                break;
            case EM_MessageType.RaidDropRoll:
                // Builds the drop text only for players with a guild ID above 0; other players get
                // an empty message.
                if (CPlayer.Instance.m_info.nGuildID > 0)
                {
                    // RaidDropRoll reads three extra integers: raid id, floor and the count shown
                    // in the text.
                    int nRaidID = nAddi[0];
                    int nFloor = nAddi[1];
                    int nCount = nAddi[2];
                    CGuildDropItem.DropItem dropItem = CGuildDropItem.Instance.GetRaidDropItem(nRaidID, nFloor);
                    if (dropItem != null)
                    {
                        CTBLInfo.ST_BagObjInfo itemInfo = CTBLInfo.Inst.GetBagObjInfo(dropItem.m_nItemID);
                        if (itemInfo != null)
                        {
                            // The quality index picks a color string from
                            // UIHelpVars.strItemQualityColors to place before the item name.
                            message.text = String.Format(CStringContainer.Instance.GetStringContent(CStringContainer.EMCONTENT.ENCONTENT_UI_ShowDropRoll), UIHelpVars.strItemQualityColors[itemInfo.m_nQuality], itemInfo.m_strName, nCount);
                            UIEventListener.Get(button.gameObject).onClick = OnClose;
                        }
                        // When a drop entry exists, this break leaves the case here. The OnClose
                        // assignment below is then reached only for players without a guild or
                        // when no drop entry is found.
                        break;
                    }
                    
                }
                else
                {
                    message.text = String.Empty;
                }
                UIEventListener.Get(button.gameObject).onClick = OnClose;
                
                break;
            case EM_MessageType.NoBuyStaminaCount:
                message.text = CStringContainer.Instance.GetStringContent(CStringContainer.EMCONTENT.EMCONTENT_UI_BuyStaminaCount);
                buttonDes.text = CStringContainer.Instance.GetStringContent(CStringContainer.EMCONTENT.EMCONTENT_UI_GVCharge);
                // Uses += on the chain that was cleared at the top of Init, so OnGotoRecharge is
                // the only handler before the cost switch adds ClickAudio.
                UIEventListener.Get(button.gameObject).onClick+= OnGotoRecharge;
                break;
            case EM_MessageType.NoCountBuyVip:
                message.text = CStringContainer.Instance.GetStringContent(CStringContainer.EMCONTENT.EMCONTENT_UI_NoCountBuyVip);
                buttonDes.text = CStringContainer.Instance.GetStringContent(CStringContainer.EMCONTENT.EMCONTENT_UI_GVCharge);
                UIEventListener.Get(button.gameObject).onClick += OnGotoRecharge;
                break;
            case EM_MessageType.UseCountMax:
                message.text = CStringContainer.Instance.GetStringContent(CStringContainer.EMCONTENT.EMCONTENT_UI_UseCountMax);
                UIEventListener.Get(button.gameObject).onClick += OnClose;
                break;
                
        }

        // Hidden on every call so an original price from an earlier VipBuy prompt does not linger;
        // only income type Original shows it.
        NGUITools.SetActiveSelf(originalLabel.gameObject, false);

        // Only visibility and the sprite are set here; the income label text must come from the
        // type switch above, or it keeps the previous prompt's value.
        switch (incomeType)
        {
            case EM_MessageIncomeType.Default:
                NGUITools.SetActiveSelf(incomeLabel.gameObject, false);
                break;

            case EM_MessageIncomeType.Money:
                NGUITools.SetActiveSelf(incomeLabel.gameObject, true);
                incomeSprite.spriteName = "SGPIC-069";
                break;

            case EM_MessageIncomeType.Rice:
                NGUITools.SetActiveSelf(incomeLabel.gameObject, true);
                incomeSprite.spriteName = "SGPIC-070";
                break;

            case EM_MessageIncomeType.Stamina:
                NGUITools.SetActiveSelf(incomeLabel.gameObject, true);
                incomeSprite.spriteName = "SGPIC-002";
                break;

            case EM_MessageIncomeType.Soul:
                NGUITools.SetActiveSelf(incomeLabel.gameObject, true);
                incomeSprite.spriteName = "SGPIC-096";
                break;

            case EM_MessageIncomeType.Medal:
                NGUITools.SetActiveSelf(incomeLabel.gameObject, true);
                incomeSprite.spriteName = "SGPIC-100";
                break;

            // Original swaps the income area for the original-price label.
            case EM_MessageIncomeType.Original:
                NGUITools.SetActiveSelf(incomeLabel.gameObject, false);
                NGUITools.SetActiveSelf(originalLabel.gameObject, true);
                break;
        }

        // Runs after the type switch, so ClickAudio is appended after the case's handler. A case
        // that assigns with = therefore does not erase the sound, and the sound plays after the
        // action.
        switch (costType)
        {
            // Default keeps the plain button and hides the cost button, so any costButton handler
            // a case assigned stays unreachable.
            case EM_MessageCostType.Default:
                NGUITools.SetActiveSelf(costButton.gameObject, false);
                NGUITools.SetActiveSelf(button.gameObject, true);
                UIEventListener.Get(button.gameObject).onClick += ClickAudio;
                break;

            case EM_MessageCostType.Money:
                NGUITools.SetActiveSelf(costButton.gameObject, true);
                NGUITools.SetActiveSelf(button.gameObject, false);
                costSprite.spriteName = "SGPIC-069";
                UIEventListener.Get(costButton.gameObject).onClick += ClickAudio;
                break;

            case EM_MessageCostType.Rice:
                NGUITools.SetActiveSelf(costButton.gameObject, true);
                NGUITools.SetActiveSelf(button.gameObject, false);
                costSprite.spriteName = "SGPIC-070";
                UIEventListener.Get(costButton.gameObject).onClick += ClickAudio;
                break;

            case EM_MessageCostType.Stamina:
                NGUITools.SetActiveSelf(costButton.gameObject, true);
                NGUITools.SetActiveSelf(button.gameObject, false);
                costSprite.spriteName = "SGPIC-002";
                UIEventListener.Get(costButton.gameObject).onClick += ClickAudio;
                break;

            case EM_MessageCostType.Soul:
                NGUITools.SetActiveSelf(costButton.gameObject, true);
                NGUITools.SetActiveSelf(button.gameObject, false);
                costSprite.spriteName = "SGPIC-096";
                UIEventListener.Get(costButton.gameObject).onClick += ClickAudio;
                break;

            case EM_MessageCostType.Medal:
                NGUITools.SetActiveSelf(costButton.gameObject, true);
                NGUITools.SetActiveSelf(button.gameObject, false);
                costSprite.spriteName = "SGPIC-100";
                UIEventListener.Get(costButton.gameObject).onClick += ClickAudio;
                break;
        }
    }

    /// <summary>
    /// Plays the shared click sound; Init appends it to whichever button is visible.
    /// </summary>
    void ClickAudio( GameObject go )
    {
        CSGMediaPlayer.Click();
    }

    /// <summary>
    /// Sends m_ArryAddi[0] as the value, so the RebirthHero prompt must be opened with at least one
    /// extra integer. It then closes without the close sound, because null is passed.
    /// </summary>
    void OnRebirthHero( GameObject go )
    {
        CTMsg msg = new CTMsg("MsgValue");
        msg.SetInt("Type", (int)ITMsgProc.ENUM_ResultType.ENUM_ResultType_RebirthHero);
        msg.SetInt("Value", m_ArryAddi[0]);
        CTMsgProc.Instance.SendTMsg(msg);
        OnClose(null);
    }

    /// <summary>
    /// Sends the trials reset request, then closes silently.
    /// </summary>
    void OnTrialsReset( GameObject go )
    {
        CTMsg msg = new CTMsg("MsgValue");
        msg.SetInt("Type", (int)ITMsgProc.ENUM_ResultType.ENUM_ResultType_TrialsReset);
        CTMsgProc.Instance.SendTMsg(msg);
        OnClose(null);
    }

    //去充值界面
    void OnGotoRecharge(GameObject go)
    {
        // Closes this box first, then forces the VIP screen open through CUIManager.
        OnClose(null);
        CUIManager.Instance.EnforceOpenUI(CClientPreload_UI.UIIdentity.UIIdentity_UIVip, null, null,false);
    }

    /// <summary>
    /// Reads the multi-sweep config only in OnUnLockSweepAll; this one reads the single sweep
    /// config. When its parameter is 0, it swaps this prompt for a NoRice box shown through the
    /// manager; any other value does nothing.
    /// </summary>
    void OnUnLockSweep( GameObject go)
    {
        CTBLInfo.ST_VipConfig vipConfig = CTBLInfo.Inst.GetVipConfig(CPlayer.Instance.m_info.nVipLevel, CTBLInfo.EM_VipModule.EM_VIP_SWEEPOPEN);
        if(vipConfig.nParam == 0)
        {   
            OnClose(null);
            CUIMessageBoxMgr.Instance.ShowMsgBox(EM_MessageType.NoRice, "", "", EM_MessageIncomeType.Default, EM_MessageCostType.Default);
        }
    }

    void OnUnLockSweepAll( GameObject go)
    {
        CTBLInfo.ST_VipConfig vipConfig = CTBLInfo.Inst.GetVipConfig(CPlayer.Instance.m_info.nVipLevel, CTBLInfo.EM_VipModule.EM_VIP_SWEEPMULTIOPEN);
        if (vipConfig.nParam == 0)
        {   
            OnClose(null);
            CUIMessageBoxMgr.Instance.ShowMsgBox(EM_MessageType.NoRice, "", "", EM_MessageIncomeType.Default, EM_MessageCostType.Default);
        }
    }

    /// <summary>
    /// Same pattern as OnUnLockSweep, using the reset-level VIP config.
    /// </summary>
    void OnUnlockReset(GameObject go)
    {
        CTBLInfo.ST_VipConfig vipConfig = CTBLInfo.Inst.GetVipConfig(CPlayer.Instance.m_info.nVipLevel,CTBLInfo.EM_VipModule.EM_VIP_RESETLEVELCOUNT);
        if(vipConfig.nParam == 0)
        {
            OnClose(null);
            CUIMessageBoxMgr.Instance.ShowMsgBox(EM_MessageType.NoRice, "", "", EM_MessageIncomeType.Default, EM_MessageCostType.Default);
        }
    }

    /// <summary>
    /// Recomputes the price from the current purchase count instead of trusting the label, so a
    /// count that changed since Init is reflected.
    /// </summary>
    void OnClickNoMoney(GameObject go)
    {
        int nMoneyCount = (int)CPlayer.Instance.GetAttr(EM_ATTR_DEFINE.moneybuycount);
        int nBuyMoneyDiamond = 20 + nMoneyCount * 5;    //购买金币要耗费的元宝数量

        // Compares m_info.nGold against the computed price. If it is short, a NoRice prompt is
        // shown through the manager and no request is sent.
        if (CPlayer.Instance.m_info.nGold >= nBuyMoneyDiamond)
        {
            int nBuyMoney = 15000 + (int)(300f * nMoneyCount); //购买金币得到的金币数量

            // The analytics event is recorded before the request is sent, with the client-side
            // price and amount.
            ProjectAnalytics.GoldPurchase(nBuyMoneyDiamond, nBuyMoney, CurrencyType.Money);
            CTMsg msg = new CTMsg("MsgQuickBuyReq");
            // Quick buy type 2 is the money purchase; OnBuyStamina sends 1 and OnBuySoul sends 3.
            msg.SetInt("nType", 2);
            CTMsgProc.Instance.SendTMsg(msg);

            //关闭提示框 UIMessageBox
            CUIManager.Instance.SetUIVisiable(CClientPreload_UI.UIIdentity.UIIdentity_UIMessageBox, false, true);
            // After hiding the box, starts a UIWaitMgr wait with an empty callback.
            UIWaitMgr.WaitTime(() => { }, 1.0f, 10.0f);
        }
        else
        {
            CUIMessageBoxMgr.Instance.ShowMsgBox(EM_MessageType.NoRice, "", "", EM_MessageIncomeType.Default, EM_MessageCostType.Default);
        }
    }

    /// <summary>
    /// Checks the purchase count against the VIP allowance before buying; at or above the
    /// allowance, no request is sent.
    /// </summary>
    void OnBuyStamina(GameObject go)
    {
        int nStaminaCount = (int)CPlayer.Instance.GetAttr(EM_ATTR_DEFINE.staminabuycount);
        int buyStaminaCount = CTBLInfo.Inst.GetVipConfig(CPlayer.Instance.m_info.nVipLevel, CTBLInfo.EM_VipModule.EM_VIP_BUYSTAMINA).nParam;
        Debug.Log(nStaminaCount + ":" + buyStaminaCount);
        if (nStaminaCount >= buyStaminaCount)
        {
            Debug.Log("Buy Count is Over!!");
            // Re-runs Init on this same open box. At the maximum VIP level from GlobalParam it
            // shows UseCountMax; otherwise it shows NoCountBuyVip, which leads to recharge.
            if (CPlayer.Instance.m_info.nVipLevel == GlobalParam.Instance.GetInt((int)GlobalParam.emPararmDef.VipLvMax))
            {
                Init(EM_MessageType.UseCountMax);
            }
            else
            {
                Init(EM_MessageType.NoCountBuyVip);
            }
        }
        else
        {
            // Same price formula as the NoStamina and BuyStamina cases, recomputed for the
            // analytics record.
            int nBuyStaminaDiamond = 50 * (nStaminaCount / 2 + 1);  //购买耐力要耗费的元宝数量
            int nBuyStamina = 120;  //购买耐力得到的耐力数量

            ProjectAnalytics.GoldPurchase(nBuyStaminaDiamond, nBuyStamina, CurrencyType.Stamina);

            CTMsg msg = new CTMsg("MsgQuickBuyReq");
            msg.SetInt("nType", 1);
            CTMsgProc.Instance.SendTMsg(msg);


            //关闭提示框 UIMessageBox
            CUIManager.Instance.SetUIVisiable(CClientPreload_UI.UIIdentity.UIIdentity_UIMessageBox, false, true);
            UIWaitMgr.WaitTime(() => { }, 1.0f, 10.0f);
        }
    }

    /// <summary>
    /// Sends the soul quick-buy request with no balance check in this handler, then hides the box
    /// and calls HideAnimation(true) on the step-up panel, matching the false set by the NoSoul
    /// case.
    /// </summary>
    void OnBuySoul(GameObject go)
    {
        int nSoulCount = (int)CPlayer.Instance.GetAttr(EM_ATTR_DEFINE.soulbuycount);
        int nBuySoulDiamond = 20 + nSoulCount * 10; //购买魂玉要耗费的元宝数
        int nSoldierBuySoul = GlobalParam.Instance.GetInt(78);
        int nBuySoul = nSoldierBuySoul + (int)((float)nSoldierBuySoul * 0.02f * nSoulCount);

        ProjectAnalytics.GoldPurchase(nBuySoulDiamond, nBuySoul, CurrencyType.Soul);

        CTMsg msg = new CTMsg("MsgQuickBuyReq");
        msg.SetInt("nType", 3);
        CTMsgProc.Instance.SendTMsg(msg);

        //关闭提示框 UIMessageBox
        CUIManager.Instance.SetUIVisiable(CClientPreload_UI.UIIdentity.UIIdentity_UIMessageBox, false, true);
        UIWaitMgr.WaitTime(() => { }, 1.0f, 10.0f);

        CUIBase ui = CUIManager.Instance.GetUI(CClientPreload_UI.UIIdentity.UIIdentity_UISoldierStepLevUp);
        if (ui != null && ui.GetVisiable())
        {
            CUIRoleModel_StepUp scUIRoleModel_StepUp = ui.GetObj().GetComponent<CUIRoleModel_StepUp>();
            scUIRoleModel_StepUp.HideAnimation(true);
        }
    }

    /// <summary>
    /// Reads m_ArryAddi, so the BuyJionCount prompt must have been opened with at least two extra
    /// integers: the amount in [0] and the base price in [1].
    /// </summary>
    void OnBuyJionCount(GameObject go)
    {
        int nJionCountNow = (int)CPlayer.Instance.GetAttr(EM_ATTR_DEFINE.rlc);
        // Price is m_ArryAddi[1] plus the current count times GlobalParam entry 101. For example,
        // a base of 20, a count of 1 and an entry of 15 give 35.
        int nCost = m_ArryAddi[1] + nJionCountNow * GlobalParam.Instance.GetInt(101);
        if(CPlayer.Instance.m_info.nGold < nCost)
        {
            CUIScreenTextMgr.Instance.AddLog(CStringContainer.Instance.GetStringContent(CStringContainer.EMCONTENT.EMCONTENT_UI_ShopBuyFail));
            // Shows an on-screen text, then re-runs Init as NoRice on this box; that call clears
            // m_ArryAddi because it passes no extras.
            Init(EM_MessageType.NoRice);
        }
        else
        {
            ProjectAnalytics.GoldPurchase(nCost, m_ArryAddi[0], CurrencyType.PveJionCount);
            Debug.LogWarning(m_ArryAddi[0]);
            CTMsg msg = new CTMsg("MsgValue");
            msg.SetInt("Type", (int)ITMsgProc.ENUM_ResultType.ENUM_ResultType_ResetQuestJion);
            msg.SetInt("Value", m_ArryAddi[0]);
            CTMsgProc.Instance.SendTMsg(msg);
            // Starts a UIWaitMgr wait with no callback before hiding the box.
            UIWaitMgr.WaitTime(null, 0.0f, 20.0f);
            //关闭提示框 UIMessageBox
            CUIManager.Instance.SetUIVisiable(CClientPreload_UI.UIIdentity.UIIdentity_UIMessageBox, false, true);
        }

    }

    /// <summary>
    /// Sends the normal-shop buy request for itemIndex and hides the box without waiting for the
    /// reply.
    /// </summary>
    void OnClickShopBuy(GameObject go)
    {
        CTMsg msg = new CTMsg("MsgShopBuyReq");
        msg.SetInt("id", itemIndex);
        msg.SetInt("Type", (int)ITMsgProc.ENUM_SHOPTYPE.ENUM_SHOPTYPE_Normal);
        CTMsgProc.Instance.SendTMsg(msg);
        //关闭提示框 UIMessageBox
        CUIManager.Instance.SetUIVisiable(CClientPreload_UI.UIIdentity.UIIdentity_UIMessageBox, false, true);
    }

    /// <summary>
    /// Same as OnClickShopBuy, with the PVP shop type.
    /// </summary>
    void OnClickPvPShopBuy(GameObject go)
    {
        CTMsg msg = new CTMsg("MsgShopBuyReq");
        msg.SetInt("id", itemIndex);
        msg.SetInt("Type", (int)ITMsgProc.ENUM_SHOPTYPE.ENUM_SHOPTYPE_PVP);
        CTMsgProc.Instance.SendTMsg(msg);
        //关闭提示框 UIMessageBox
        CUIManager.Instance.SetUIVisiable(CClientPreload_UI.UIIdentity.UIIdentity_UIMessageBox, false, true);
    }

    /// <summary>
    /// Requests a normal-shop refresh; the fixed price shown by Init is not checked here.
    /// </summary>
    void OnClickShopRefresh(GameObject go)
    {
        CTMsg msg = new CTMsg("MsgShopRefreshReq");
        msg.SetInt("Type", (int)ITMsgProc.ENUM_SHOPTYPE.ENUM_SHOPTYPE_Normal);
        CTMsgProc.Instance.SendTMsg(msg);

        //关闭提示框 UIMessageBox
        CUIManager.Instance.SetUIVisiable(CClientPreload_UI.UIIdentity.UIIdentity_UIMessageBox, false, true);
    }

    /// <summary>
    /// Requests a PVP-shop refresh and hides the box.
    /// </summary>
    void OnClickPvPShopRefresh(GameObject go)
    {
        CTMsg msg = new CTMsg("MsgShopRefreshReq");
        msg.SetInt("Type", (int)ITMsgProc.ENUM_SHOPTYPE.ENUM_SHOPTYPE_PVP);
        CTMsgProc.Instance.SendTMsg(msg);
        //关闭提示框 UIMessageBox
        CUIManager.Instance.SetUIVisiable(CClientPreload_UI.UIIdentity.UIIdentity_UIMessageBox, false, true);
    }
   
    /// <summary>
    /// Only hides the box; nothing is sent.
    /// </summary>
    void OnClickEquipStrengthNoMoney(GameObject go)
    {
        //关闭提示框 UIMessageBox
        CUIManager.Instance.SetUIVisiable(CClientPreload_UI.UIIdentity.UIIdentity_UIMessageBox, false, true);
    }

    /// <summary>
    /// A null argument marks a call from code rather than a click, so the close sound plays only
    /// for real clicks.
    /// </summary>
    void OnClose(GameObject go)
    {
        if (go != null)
        {
            CSGMediaPlayer.Close();
        }

        //关闭提示框 UIMessageBox
        CUIManager.Instance.SetUIVisiable(CClientPreload_UI.UIIdentity.UIIdentity_UIMessageBox, false, true);

        // Calls HideAnimation(true) on the step-up panel when it is visible, pairing with the
        // false set by the NoSoul case; the call also runs for every other prompt closed this way.
        CUIBase ui = CUIManager.Instance.GetUI(CClientPreload_UI.UIIdentity.UIIdentity_UISoldierStepLevUp);
        if (ui != null && ui.GetVisiable())
        {
            CUIRoleModel_StepUp scUIRoleModel_StepUp = ui.GetObj().GetComponent<CUIRoleModel_StepUp>();
            scUIRoleModel_StepUp.HideAnimation(true);
        }
    }

    /// <summary>
    /// Hides the box and quits through PlatformSdk; NetworkError hides the close button, so this is
    /// its only way out.
    /// </summary>
    void OnNetworkError(GameObject go)
    {   
        CUIManager.Instance.SetUIVisiable(CClientPreload_UI.UIIdentity.UIIdentity_UIMessageBox, false, true);
        PlatformSdk.Quit(false);
    }

    /// <summary>
    /// Same exit path as OnNetworkError, used for the KickAccount prompt.
    /// </summary>
    void OnKickAccount(GameObject go)
    {
        CUIManager.Instance.SetUIVisiable(CClientPreload_UI.UIIdentity.UIIdentity_UIMessageBox, false, true);
        PlatformSdk.Quit(false);
    }

    /// <summary>
    /// After hiding the box, disables the bind button on the option panel when that panel exists.
    /// </summary>
    void OnBindAccount(GameObject go)
    {
        CUIManager.Instance.SetUIVisiable(CClientPreload_UI.UIIdentity.UIIdentity_UIMessageBox, false, true);

        CUIOption scUIOption = CUIManager.Instance.GetUIScript<CUIOption>(CClientPreload_UI.UIIdentity.UIIdentity_UIOption);
        if (scUIOption != null)
        {
            scUIOption.bind.isEnabled = false;
        }
    }

    /// <summary>
    /// Hides the box and quits; the Exit prompt has no close button.
    /// </summary>
    void OnExit(GameObject go)
    {
        //退出游戏
        CUIManager.Instance.SetUIVisiable(CClientPreload_UI.UIIdentity.UIIdentity_UIMessageBox, false, true);
        PlatformSdk.Quit(false);
    }

    /// <summary>
    /// Hides the box and calls HideAnimation(true) on the general info panel when it is visible,
    /// the counterpart of the false set by the NoRice case.
    /// </summary>
    void OnClickNoRice(GameObject go)
    {
        //关闭提示框 UIMessageBox
        CUIManager.Instance.SetUIVisiable(CClientPreload_UI.UIIdentity.UIIdentity_UIMessageBox, false, true);

        CUIBase ui = CUIManager.Instance.GetUI(CClientPreload_UI.UIIdentity.UIIdentity_UIGeneralInfo);
        if (ui != null && ui.GetVisiable())
        {
            CUIGeneralInfo scUIGeneralInfo = ui.GetObj().GetComponent<CUIGeneralInfo>();
            scUIGeneralInfo.HideAnimation(true);
        }
    }

    /// <summary>
    /// Sends the VIP reward request with vipLevel from nAddi[1] and type 2, then hides the box.
    /// </summary>
    void OnClickVipBuy(GameObject go)
    {
        CTMsg msg = new CTMsg("MsgVipRewardPickReq");
        msg.SetInt("nTarget", vipLevel);
        msg.SetInt("nType", 2);
        CTMsgProc.Instance.SendTMsg(msg);
        //关闭提示框 UIMessageBox
        CUIManager.Instance.SetUIVisiable(CClientPreload_UI.UIIdentity.UIIdentity_UIMessageBox, false, true);
    }

    /// <summary>
    /// Sends m_ArryAddi[0] as the character and m_ArryAddi[1] as the type, then hides both the
    /// discharge panel and this box.
    /// </summary>
    void OnDischarge(GameObject go)
    {
        CTMsg msg = new CTMsg("MsgDischarge");
        msg.SetInt("CharID", m_ArryAddi[0]);
        msg.SetInt("Type", m_ArryAddi[1]);
        CTMsgProc.Instance.SendTMsg(msg);

        //关闭提示框 UIMessageBox
        CUIManager.Instance.SetUIVisiable(CClientPreload_UI.UIIdentity.UIIdentity_UIDischarge, false, true);
        CUIManager.Instance.SetUIVisiable(CClientPreload_UI.UIIdentity.UIIdentity_UIMessageBox, false, true);
        CUIBase ui = CUIManager.Instance.GetUI(CClientPreload_UI.UIIdentity.UIIdentity_UIGeneralInfo);
        // Unlike the NoRice case, this checks only that the general info panel exists, not that it
        // is visible.
        if (ui != null)
        {
            CUIGeneralInfo scUIGeneralInfo = ui.GetObj().GetComponent<CUIGeneralInfo>();
            scUIGeneralInfo.HideAnimation(true);
        }

    }

    /// <summary>
    /// Checks gold against GlobalParam entry 48, the price Init shows. When short, it shows NoRice
    /// and leaves this box open.
    /// </summary>
    void OnPVPCDRefresh(GameObject go)
    {
        if(CPlayer.Instance.m_info.nGold < GlobalParam.Instance.GetInt(48))
        {
            CUIMessageBoxMgr.Instance.ShowMsgBox(CUIMessage.EM_MessageType.NoRice, "", "", EM_MessageIncomeType.Default, EM_MessageCostType.Default);
            return;
        }

        CCoolDown cooldown = CCoolDownMgr.Inst.Get((int)CCoolDown.EM_COOLDOWN_TYPE.DUEL_PVP);
        // The refresh request is sent only while the PVP cooldown is active; the box is hidden
        // either way.
        if (cooldown.m_bActive)
        {
            CTMsg msg = new CTMsg("MsgDuelEvent");
            msg.SetInt("Type",(int)ITMsgProc.ENUM_DuelEvent.ENUM_DuelEvent_PVPCDRefresh);
            CTMsgProc.Instance.SendTMsg(msg);
        }
        CUIManager.Instance.SetUIVisiable(CClientPreload_UI.UIIdentity.UIIdentity_UIMessageBox, false, true);
    }

    /// <summary>
    /// Checks remaining refreshes first, then price, so a player with none left gets only an
    /// on-screen text and no NoRice prompt.
    /// </summary>
    void OnPVPDuelNumRefresh(GameObject go)
    {
        CTBLInfo.ST_VipConfig vipConfig = CTBLInfo.Inst.GetVipConfig(CPlayer.Instance.m_info.nVipLevel, CTBLInfo.EM_VipModule.EM_VIP_REFRESHPVP);
        int nRefreshNum = vipConfig.nParam - (int)CPlayer.Instance.GetAttr(EM_ATTR_DEFINE.refreshduel);
        if(nRefreshNum <= 0)
        {
            CUIScreenTextMgr.Instance.AddLog(CStringContainer.Instance.GetStringContent(CStringContainer.EMCONTENT.EMCONTENT_UI_PVPNoRefreshDuelNum));
            return;
        }
        //使用的VIP次数
        int nRefreshCost = GlobalParam.Instance.GetInt(49)*(1 + CPlayer.Instance.m_info.nRefreshDuel);

        // The price here uses m_info.nRefreshDuel, while Init computed the shown price from the
        // refreshduel attribute.
        if (CPlayer.Instance.m_info.nGold < nRefreshCost)
        {
            CUIMessageBoxMgr.Instance.ShowMsgBox(CUIMessage.EM_MessageType.NoRice, "", "", EM_MessageIncomeType.Default, EM_MessageCostType.Default);
            return;
        }

        CTMsg msg = new CTMsg("MsgDuelEvent");
        msg.SetInt("Type", (int)ITMsgProc.ENUM_DuelEvent.ENUM_DuelEvent_PVPDuelNumRefresh);
        CTMsgProc.Instance.SendTMsg(msg);
       
        CUIManager.Instance.SetUIVisiable(CClientPreload_UI.UIIdentity.UIIdentity_UIMessageBox, false, true);
    }

    /// <summary>
    /// Hides the box, then forces the VIP screen open.
    /// </summary>
    void OnRollToPay(GameObject go)
    {
        CUIManager.Instance.SetUIVisiable(CClientPreload_UI.UIIdentity.UIIdentity_UIMessageBox, false, true);
        CUIManager.Instance.EnforceOpenUI(CClientPreload_UI.UIIdentity.UIIdentity_UIVip, null, null, false);

        CUIBase ui = CUIManager.Instance.GetUI(CClientPreload_UI.UIIdentity.UIIdentity_UIVip);
    }

    /// <summary>
    /// Same flow as OnPVPCDRefresh, using GlobalParam entry 58 and the guild cooldown, plus the
    /// close sound for real clicks.
    /// </summary>
    void OnRefreshGuildPVPCD( GameObject go )
    {
        if (CPlayer.Instance.m_info.nGold < GlobalParam.Instance.GetInt(58))
        {
            CUIMessageBoxMgr.Instance.ShowMsgBox(CUIMessage.EM_MessageType.NoRice, "", "", EM_MessageIncomeType.Default, EM_MessageCostType.Default);
            return;
        }

        CCoolDown cooldown = CCoolDownMgr.Inst.Get((int)CCoolDown.EM_COOLDOWN_TYPE.DUEL_PVPGUILD);
        if (cooldown.m_bActive)
        {
            CTMsg msg = new CTMsg("MsgDuelEventGuild");
            msg.SetInt("Type", (int)ITMsgProc.ENUM_DuelEventGuild.ENUM_DuelEventGuild_RefreshCD);
            CTMsgProc.Instance.SendTMsg(msg);
        }

        if (go != null)
        {
            CSGMediaPlayer.Close();
        }

        CUIManager.Instance.SetUIVisiable(CClientPreload_UI.UIIdentity.UIIdentity_UIMessageBox, false, true);
    }

    /// <summary>
    /// Checks the remaining refresh count, then gold against GlobalParam entry 59, before sending
    /// the guild refresh request.
    /// </summary>
    void OnRefreshGuildPVPNum(GameObject go)
    {
        CTBLInfo.ST_VipConfig vipConfig = CTBLInfo.Inst.GetVipConfig(CPlayer.Instance.m_info.nVipLevel, CTBLInfo.EM_VipModule.EM_VIP_REFRESHPVP);
        int nRefreshNum = vipConfig.nParam - (int)CPlayer.Instance.GetAttr(EM_ATTR_DEFINE.refreshduel);
        if (nRefreshNum <= 0)
        {
            CUIScreenTextMgr.Instance.AddLog(CStringContainer.Instance.GetStringContent(CStringContainer.EMCONTENT.EMCONTENT_UI_PVPNoRefreshDuelNum));
            return;
        }
        if (CPlayer.Instance.m_info.nGold < GlobalParam.Instance.GetInt(59))
        {
            CUIMessageBoxMgr.Instance.ShowMsgBox(CUIMessage.EM_MessageType.NoRice, "", "", EM_MessageIncomeType.Default, EM_MessageCostType.Default);
            return;
        }

        CTMsg msg = new CTMsg("MsgDuelEventGuild");
        msg.SetInt("Type", (int)ITMsgProc.ENUM_DuelEventGuild.ENUM_DuelEventGuild_RefreshNum);
        CTMsgProc.Instance.SendTMsg(msg);

        if (go != null)
        {
            CSGMediaPlayer.Close();
        }

        CUIManager.Instance.SetUIVisiable(CClientPreload_UI.UIIdentity.UIIdentity_UIMessageBox, false, true);
    }
    /// <summary>
    /// Hides the guild PVP ready panel together with this box.
    /// </summary>
    void OnCloseGuildPVPReady(GameObject go)
    {
        CUIManager.Instance.SetUIVisiable(CClientPreload_UI.UIIdentity.UIIdentity_UIReadyWarPVP, false, true);
        CUIManager.Instance.SetUIVisiable(CClientPreload_UI.UIIdentity.UIIdentity_UIMessageBox, false, true);
    }
    /// <summary>
    /// Sends the leave request and hides the box without waiting for the reply.
    /// </summary>
    void OnQuitAlliance(GameObject go)
    {
        CTMsg msg = new CTMsg("MsgQuitGuild");
        CTMsgProc.Instance.SendTMsg(msg);
        CUIManager.Instance.SetUIVisiable(CClientPreload_UI.UIIdentity.UIIdentity_UIMessageBox, false, true);
    }

    /// <summary>
    /// Sends the dissolve request and hides the box.
    /// </summary>
    void OnDissolveAlliance(GameObject go)
    {
        CTMsg msg = new CTMsg("MsgDissolveGuild");
        CTMsgProc.Instance.SendTMsg(msg);
        CUIManager.Instance.SetUIVisiable(CClientPreload_UI.UIIdentity.UIIdentity_UIMessageBox, false, true);
    }

    /// <summary>
    /// Sends kickPlayerID, which Init set from nAddi[0].
    /// </summary>
    void OnKickAlliance(GameObject go)
    {
        CTMsg msg = new CTMsg("MsgKickMember");
        msg.SetInt("PlayerID", kickPlayerID);
        CTMsgProc.Instance.SendTMsg(msg);
        CUIManager.Instance.SetUIVisiable(CClientPreload_UI.UIIdentity.UIIdentity_UIMessageBox, false, true);
    }

    /// <summary>
    /// Sends the support money request, hides the new-support marker on the alliance panel when it
    /// exists, and then hides the box.
    /// </summary>
    void OnGetSupport(GameObject go)
    {
        CTMsg msg = new CTMsg("MsgGetSupportMoney");
        CTMsgProc.Instance.SendTMsg(msg);

        CUIBase uiAlliance = CUIManager.Instance.GetUI(CClientPreload_UI.UIIdentity.UIIdentity_UIAlliance);
        if (uiAlliance != null)
        {
            NGUITools.SetActiveSelf(uiAlliance.GetObj().GetComponent<CUIAlliance>().newSupport.gameObject, false);
        }
        CUIManager.Instance.SetUIVisiable(CClientPreload_UI.UIIdentity.UIIdentity_UIMessageBox, false, true);
    }
}
