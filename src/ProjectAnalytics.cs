/*
 * Static wrappers that turn game events into TalkingData and TalkingDataGA calls, building Chinese
 * reason, item and parameter strings. Each method returns at once when bEditor is set. Event names
 * and action labels come from three string arrays indexed by the enums declared at the end of the
 * class, so each array's order must follow its enum.
 */
using System.Collections.Generic;
using UnityEngine;


public static class ProjectAnalytics
{
    /// <summary>
    /// These three arrays are indexed by EventName, LoginType and TheFirstType respectively; for
    /// example, EventName.Pve is 2 and selects the third entry. A new enum member needs a string at
    /// the same position, or the lookup goes out of range.
    /// </summary>
    private static string[] aryEventName = { "登录", "新手引导", "推图", "第一次完成", "升级", };
    private static string[] arySignActive = { "启动游戏", "进入游戏主界面", "选择服务器", "注册", "创建游戏昵称", };
    private static string[] aryTheFirst = { "星级奖励领取", "任务", "竞技场战斗", "试炼之路", "日常活动", "元宝抽奖" };

    private static bool bEditor = false;

    public static void RewardGold(int num, OutputType type, int addi)
    {
        if (bEditor)
            return;

        // Only quest rewards get a descriptive reason, built by inserting addi between the two
        // literal parts. Every other type is reported as Unknow.
        string strReason = string.Empty;
        switch (type)
        {
            case OutputType.Quest:
                {
                    strReason = "任务" + addi + "奖励";
                }
                break;
            default:
                {
                    strReason = "Unknow";
                }
                break;
        }
        TalkingData.Instance.OnReward(num,strReason);
    }

    public static void GoldPurchase(int cost, int income, CurrencyType incomeType)
    {
        if (bEditor)
            return;

        string strReason = string.Empty;
        string strItem = string.Empty;
        string strParm = string.Empty;

        // Stamina, Money and Soul use the reason as the purchase name and put income into the item
        // text. PveJionCount and VipReward embed income in the item text and then report a
        // quantity of 1. Any other currency sends nothing.
        switch (incomeType)
        {
            case CurrencyType.Stamina:
                {
                    strParm = strReason = "元宝购买体力";
                    strItem = "体力_" + income;
                }
                break;
            case CurrencyType.Money:
                {
                    strParm = strReason = "元宝换取金币";
                    strItem = "金币_" + income;
                }
                break;
            case CurrencyType.Soul:
                {
                    strParm = strReason = "元宝购买将魂";
                    strItem = "将魂_" + income;
                }
                break;
            case CurrencyType.PveJionCount:
                {
                    strReason = "关卡重置";
                    strParm = strItem = "重置["+income+"]关卡";
                    income = 1;
                }
                break;
            case CurrencyType.VipReward:
                {
                    strReason = "购买VIP礼包";
                    strParm = strItem = "VIP(" + income + ")礼包";
                    // For example, VipReward with income 3 and cost 100: the item text carries 3,
                    // OnPurchase gets quantity 1 and price 100, and the event maps the item text
                    // to 100 followed by the currency suffix.
                    income = 1;
                }
                break;
            default:
                return;
        }

        TalkingData.Instance.OnPurchase(strParm, income, cost);
        Dictionary<string, object> parameters = new Dictionary<string, object>();
        parameters.Add(strItem, cost + "元宝");
        TalkingDataGA.OnEvent(strReason, parameters);
    }

    public static void Shopping(OutputType source, string itemName, int price, CurrencyType priceType)
    {
        if (bEditor)
            return;

        string strShop = string.Empty;
        switch (source)
        {
            case OutputType.NorShop:
                {
                    strShop = "行脚商店";
                }
                break;
            case OutputType.VipShop:
                {
                    strShop = "奇货商店";
                }
                break;
            case OutputType.MedalShop:
                {
                    strShop = "竞技场功勋商店";
                }
                break;
            // Sources other than the three shops return before any call is made.
            default:
                return;
        }

        Dictionary<string, object> parameters = new Dictionary<string, object>();
        parameters.Add(strShop, itemName);

        // A purchase record is sent only for Gold prices, while the shop event is sent for every
        // mapped shop.
        if (priceType == CurrencyType.Gold)
        {
            TalkingData.Instance.OnPurchase(itemName, 1, price);
        }

        TalkingDataGA.OnEvent("商店购买", parameters);
    }

    public static void Barrack(int price, CurrencyType priceType, bool ten = false)
    {
        if (bEditor)
            return;

        Dictionary<string, object> parameters = new Dictionary<string, object>();
        // Any price type other than Gold gets the second currency label.
        string strCurrency = priceType == CurrencyType.Gold ? "金币" : "元宝";
        string strDraw = ten ? "十连抽" : "单抽";
        TalkingData.Instance.OnPurchase(strCurrency + strDraw, 1, price);
        parameters.Add(strCurrency, strDraw);
        TalkingDataGA.OnEvent("客栈抽武将", parameters);
    }

    public static void SignIn(LoginType type)
    {
        if (bEditor)
            return;

        Dictionary<string, object> parameters = new Dictionary<string, object>();
        parameters.Add("行为", arySignActive[(int)type]);
        TalkingDataGA.OnEvent(aryEventName[(int)EventName.Login], parameters);
    }

    public static void Help(int value)
    {
        if (bEditor)
            return;

        Dictionary<string, object> parameters = new Dictionary<string, object>();
        parameters.Add("进度", value + "步");
        TalkingDataGA.OnEvent(aryEventName[(int)EventName.Help], parameters);
    }

    public static void MissionEnd(int levelID, bool win)
    {
        if (bEditor)
            return;

        if (win)
        {
            // The level id is sent as text, and a loss always carries the same fixed failure
            // reason.
            TalkingData.Instance.MissionComplated(levelID.ToString());
        }
        else
        {
            TalkingData.Instance.MissionFailed(levelID.ToString(), "战斗力不足");
        }

        Dictionary<string, object> parameters = new Dictionary<string, object>();
        parameters.Add("关卡", levelID + "关");
        TalkingDataGA.OnEvent(aryEventName[(int)EventName.Pve], parameters);
    }

    public static void TheFirstDone(TheFirstType type)
    {
        if (bEditor)
            return;

        Dictionary<string, object> parameters = new Dictionary<string, object>();
        parameters.Add("完成", aryTheFirst[(int)type]);
        TalkingDataGA.OnEvent(aryEventName[(int)EventName.TheFirst], parameters);
    }
    
    public static void SetLevel(int level)
    {
        if (bEditor)
            return;

        TalkingData.Instance.SetLevel(level);
        Dictionary<string, object> parameters = new Dictionary<string, object>();
        parameters.Add("等级", level + "级");
        TalkingDataGA.OnEvent(aryEventName[(int)EventName.LevelUp], parameters);
    }

    public static void SetLevel(string accountID, string playerName, int level)
    {
        if (bEditor)
            return;

        // Sets the account and name, then the level. The call to SetLevel(int) sets the level on
        // TalkingData a second time and also sends the level-up event.
        TalkingData.Instance.SetAccount(accountID);
        TalkingData.Instance.RegAccount(playerName);
        TalkingData.Instance.SetLevel(level);
        SetLevel(level);
    }

    /// <summary>
    /// Values serve only as indices into aryEventName.
    /// </summary>
    public enum EventName
    {
        Login = 0,
        Help,
        Pve,
        TheFirst,
        LevelUp,
    }

    public enum LoginType
    {
        StartUp = 0,     //打开应用程序
        EnterGame,       //进入游戏界面
        SelectServer,    //选择服务器
        SignUp,          //注册
        PlayerName,      //创建游戏内昵称
    }

    public enum TheFirstType
    {
        StarReward = 0,
        Quest,
        PVP,
        Trials,
        DailyActivity,
        Lottery,
    }
}
