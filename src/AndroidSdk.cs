/*
 * Bridges the game's login, payment, role reporting, toolbar, exit and analytics calls to the
 * AnySDK plugin, the Android activity and TalkingData, and keeps the last-used server name in
 * files for non-GF platforms. PlatformSdk is a static facade that forwards its calls to
 * AndroidSdk, and in a GM edition build it returns false or does nothing for payment, analytics,
 * quick login and account binding. SDK results come back through OnUserAction, OnLogin, OnLogout
 * and OnQuit. OnLogin sets the shared logged-in flag that Logout checks, and both the logout and
 * quit callbacks end in PlatformSdk.PS_Exit, which closes the application. StrToEnum and
 * ConvertFmtStr parse enum names and separated reward strings.
 */
using System;
using System.Collections.Generic;
using System.IO;

using Object = System.Object;

public class AndroidSdk
{
    /// <summary>
    /// Set from the platform login result in OnLogin and cleared in Exit; Logout only asks the SDK
    /// to log out while it is true.
    /// </summary>
    public static bool s_isLogged = false;
    /// <summary>
    /// Channel passed as an int to LoginUtility for login, pay and account calls; GF selects the
    /// game's own account path, and any other value selects the AnySDK path.
    /// </summary>
    public static GameDef.emPlatformType m_Platform = GameDef.emPlatformType.emPlatformType_UC;
    /// <summary>
    /// Lock object guarding s_dicEvent in LogEvent.
    /// </summary>
    private static System.Object s_sync = new System.Object();
    /// <summary>
    /// Holds only the most recent event's id and time entries, because LogEvent clears and refills
    /// it on each call.
    /// </summary>
    private static Dictionary<string, string> s_dicEvent = new Dictionary<string, string>();

    public static GameDef.emPlatformType GetPlatform()
    {
        return m_Platform;
    }

    public static void ShowWeb(string url)
    {
        // Reaches the running Unity activity through JNI and calls its Java StartWebView method
        // with the URL; the using blocks release both Java references afterwards.
        using (UnityEngine.AndroidJavaClass jc = new UnityEngine.AndroidJavaClass("com.unity3d.player.UnityPlayer"))
        {
            using (UnityEngine.AndroidJavaObject jo = jc.GetStatic<UnityEngine.AndroidJavaObject>("currentActivity"))
            {
                jo.Call("StartWebView", new Object[] { url });
            }
        }
    }

    /// <summary>
    /// Reached from both OnQuit and OnLogout: it clears the login flag, then PS_Exit stops
    /// analytics, drops the connection and quits the application.
    /// </summary>
    private static void Exit()
    {
        s_isLogged = false;
        PlatformSdk.PS_Exit();
    }

    //login
    public static bool Login(string account, string password, string serverName, string uCode, bool checkLength)
    {
        // An empty uCode means no channel token yet, so the SDK login screen is opened and the
        // token arrives later through OnUserAction; the game's own accounts (GF) need none.
        if (string.IsNullOrEmpty(uCode) && m_Platform != GameDef.emPlatformType.emPlatformType_GF)
        {
            anysdk.AnySDKUser.login();

            UIWaitMgr.WaitTime(null, 1, 10);

            // True here means the SDK login was started, not that the player is logged in.
            return true;
        }
        else
        {
            // With a token, or on GF, the game server login goes through LoginUtility;
            // OnUserAction reaches this branch by passing the SDK token as uCode.
            return LoginUtility.Login(account, password, serverName, (int)m_Platform, uCode, checkLength);
        }
    }

    //sdk用户回调: 登录成功时带着token登录游戏服务器
    public static void OnUserAction(anysdk.UserActionResultCode code, string msg)
    {
        // Only a successful SDK login is handled. Its msg is passed back through PlatformSdk.Login
        // as uCode, with empty account and password and the last saved server name, so Login now
        // takes its LoginUtility branch.
        if (code == anysdk.UserActionResultCode.kLoginSuccess)
        {
            PlatformSdk.Login(string.Empty, string.Empty, LoginUtility.s_userAutoInfo.serverName, msg, false);
        }
    }

    //静默登录
    public static bool QuicklyLogin()
    {
        // Only GF accounts support silent login; other platforms report true without doing
        // anything and leave login to the SDK.
        if (m_Platform == GameDef.emPlatformType.emPlatformType_GF)
        {
            return LoginUtility.QuicklyLogin((int)m_Platform);
        }
        return true;
    }

    //登录平台通知
    public static void OnLogin(bool isSucc, string userId, string userName, bool isBinding)
    {
        // Must be set before Logout is called, since Logout does nothing while this is false.
        s_isLogged = isSucc;
        LoginUtility.OnLogin(isSucc, userId, userName, isBinding);
    }

    //上传sdk角色信息
    public static void SubmitLoginGameRole()
    {
        // Skipped when the channel's SDK lacks submitLoginGameRole, so in that case no role data
        // is sent or logged.
        if (anysdk.AnySDKUser.isSupportFunction("submitLoginGameRole"))
        {
            Dictionary<string, string> roleInfo = new Dictionary<string, string>();
            roleInfo["roleId"] = CPlayer.Instance.m_PlayerID.ToString();
            roleInfo["roleName"] = CPlayer.Instance.m_info.szName;
            roleInfo["roleLevel"] = CPlayer.Instance.m_info.nLev.ToString();
            //server info
            CServerList.ServerAddr server = CServerList.Instance.GetServerInfoByName(LoginUtility.s_userAutoInfo.serverName);
            // The zone id is the hash of the server IP string, found by the last saved server
            // name, not a numeric server id.
            roleInfo["zoneId"] = server.ServerIP.GetHashCode().ToString();
            roleInfo["zoneName"] = server.ServerName;
            roleInfo["dataType"] = "1";
            roleInfo["ext"] = "login";

            anysdk.AnySDKUser.callFunction("submitLoginGameRole", roleInfo);

            // Builds one "key : value" line per entry, each ended with CRLF, and writes them to
            // the game log.
            string data = string.Empty;
            foreach (KeyValuePair<string, string> keyval in roleInfo)
            {
                data += keyval.Key + " : " + keyval.Value + "\r\n";
            }

            XTFile.Instance.Log(data);
        }
    }

    //register
    public static void OnRegister(int regRet, int regType, int accId, string account, string password)
    {
        if (m_Platform == GameDef.emPlatformType.emPlatformType_GF)
        {
            LoginUtility.OnRegister(regRet, regType, accId, account, password);
        }
    }

    //pay
    public static bool Pay(string productId, string productName)
    {
        string orderId;
        // LoginUtility.Pay must succeed first, and only then is the AnySDK purchase started; a
        // failure returns false without touching the SDK.
        if (LoginUtility.Pay(productId, (int)m_Platform, out orderId))
        {
            Dictionary<string, string> payInfo = new Dictionary<string, string>();

            // productId must be a decimal integer string, since Convert.ToInt32 throws otherwise;
            // it selects the pay table row that supplies the price and description.
            var payLoadInfo = CTBLInfo.Inst.GetPayInfo(Convert.ToInt32(productId));
            // The price is truncated to whole currency units, so an fCurrency of 6.5 is sent as
            // "6".
            payInfo["Product_Price"] = ((int)payLoadInfo.fCurrency).ToString();
            payInfo["Product_Id"] = productId;
            payInfo["Product_Name"] = payLoadInfo.desc;
            // Server id and count are fixed at 1 for every purchase.
            payInfo["Server_Id"] = "1";
            payInfo["Product_Count"] = "1";
            payInfo["Role_Id"] = CPlayer.Instance.m_PlayerID.ToString();
            payInfo["Role_Name"] = CPlayer.Instance.m_info.szName;
            payInfo["Role_Grade"] = CPlayer.Instance.m_info.nLev.ToString();
            payInfo["Role_Balance"] = CPlayer.Instance.m_info.nGold.ToString();

            // True is returned once the purchase request is handed to the SDK; the payment result
            // is not awaited here.
            anysdk.AnySDKIAP.payForProduct(payInfo);
            return true;
        }
        else
            return false;
    }

    public static void OnPay(string orderId)
    {
    }

    //regLogin
    public static bool RegLogin(string account, string password, string confirmPsw, string serverName, ITMsgProc.EM_RegType regType)
    {
        // Registration login and account binding exist only for GF accounts; other platforms get
        // false.
        if (m_Platform == GameDef.emPlatformType.emPlatformType_GF)
        {
            return LoginUtility.RegLogin(account, password, confirmPsw, serverName, regType, (int)m_Platform);
        }
        return false;
    }

    //bindAccount
    public static bool BindAccount(string account, string password, string confirmPsw)
    {
        if (m_Platform == GameDef.emPlatformType.emPlatformType_GF)
        {
            return LoginUtility.BindAccount(account, password, confirmPsw, (int)m_Platform);
        }
        return false;
    }

    /////////////////////////////////////////////////
    //退出
    public static void Quit()
    {
        // Only asks the SDK to show its exit flow; the application itself is closed in OnQuit.
        if (anysdk.AnySDKUser.isSupportFunction("exit"))
        {
            anysdk.AnySDKUser.callFunction("exit");
        }
    }

    //退出
    public static void OnQuit()
    {
        Exit();
    }

    public static void Update()
    {
    }

    //退出
    public static bool Logout()
    {
        // Returns true only when logged in and the SDK supports logout; the flag is cleared
        // afterwards in Exit, which is reached through OnLogout.
        if (s_isLogged)
        {
            if (anysdk.AnySDKUser.isSupportFunction("logout"))
            {
                anysdk.AnySDKUser.callFunction("logout");
                return true;
            }
        }

        return false;
    }

    public static void OnLogout()
    {
        // A logout from the SDK closes the whole application rather than returning to a login
        // screen.
        Exit();
    }


    //工具菜单
    public static void ShowToolBar(anysdk.AnySDKToolBarPlaceEnum align)
    {
        if (anysdk.AnySDKUser.isSupportFunction("showToolBar"))
        {
            // The toolbar position is passed as its enum's integer value in a one-element
            // ArrayList.
            System.Collections.ArrayList list = new System.Collections.ArrayList();
            list.Add((int)align);

            anysdk.AnySDKUser.callFunction("showToolBar", list);
        }
    }

    public static void HideToolBar()
    {
        if (anysdk.AnySDKUser.isSupportFunction("hideToolBar"))
        {
            anysdk.AnySDKUser.callFunction("hideToolBar");
        }
    }

    //Analytics
    //启动统计
    public static void StartAnalytics()
    {
        TalkingData.Instance.OnInit();
    }

    public static void StopAnalytics()
    {
        TalkingData.Instance.OnEnd();
    }

    public static void SetAnalyticsDebug(bool debugMode)
    {
        if (debugMode)
            TalkingDataGA.SetVerboseLogDisabled();
    }

    /// <summary>
    /// 事件统计
    /// </summary>
    /// <param name="ae"></param>
    /// <param name="segment"></param>
    /// <param name="desc"></param>
    public static void LogEvent(GameDef.emAnalyticsEvent ae, int segment,
        string desc)
    {
        lock (s_sync)
        {
            // The event id is the event enum value times 1000 plus the segment, so event 3 with
            // segment 7 becomes 3007; a segment of 1000 or more spills into the next event's
            // range.
            int eType = (int)ae * 1000;
            eType += segment;
            string strTimeKey = "EventTime";
            // Time of the event as text from CTTime, stored under the fixed EventTime key.
            string strTime = CTTime.Instance.GetCurDataChar();
            Dictionary<string, object> dic = new Dictionary<string, object>();

            // s_dicEvent keeps a copy of the same two entries for this event only, while dic is
            // what goes to TalkingData.
            s_dicEvent.Clear();
            s_dicEvent.Add(eType.ToString(), desc);
            s_dicEvent.Add(strTimeKey, strTime);
            dic.Add(eType.ToString(), desc);
            dic.Add(strTimeKey, strTime);

            // The enum member's name is used as the TalkingData event name.
            string name = Enum.GetName(typeof(GameDef.emAnalyticsEvent), ae);
            // The event id, description and time are sent as the event parameters.
            TalkingDataGA.OnEvent(name, dic);
        }
    }

    ////////////////////////////////////////////////////////
    //保存用户信息
    public static void SaveUserInfo(ref GameDef.UserInfo userInfo)
    {
        // GF saves go through LoginUtility; every other platform saves only the server name, in
        // two binary-XML files under the bak folder.
        if (m_Platform == GameDef.emPlatformType.emPlatformType_GF)
        {
            LoginUtility.SaveUserInfo(ref userInfo);
        }
        else
        {
            // The flag is forced to ServerName alone, so the written record holds just the flag
            // and the server name.
            userInfo.flag = GameDef.UserInfo.emFlag.emFlag_ServerName;
            CBinXmlW bxw = new CBinXmlW();
            bxw.Init(32);
            CBinXmlElW root = new CBinXmlElW();
            bxw.CreateRoot(root);

            CBinXmlElW elem = new CBinXmlElW();
            // GetSavingInfo expects child id 1 when reading the record back; the attribute holds
            // the flag int followed by the server name, in the order they are popped.
            root.CreateChild(1, elem);
            CBinAttrW attr = new CBinAttrW();
            elem.CreateAttr(attr);
            attr.PushInt((int)userInfo.flag);
            attr.PushString(userInfo.serverName);

            //save file
            if (!Directory.Exists(XTAppPath.DataFiles + "bak/"))
                Directory.CreateDirectory(XTAppPath.DataFiles + "bak/");

            // The file name comes from the server name's hash, so GetSavingInfo must first learn
            // the name from the meta file before it can find this one.
            string fileName = XTAppPath.DataFiles + "bak/" + userInfo.serverName.GetHashCode() + "_bak.info";
            FileInfo fi = new FileInfo(fileName);
            using (FileStream fsw = fi.OpenWrite())
            {
                byte[] buff = bxw.GetBuffer();
                fsw.Write(buff, 0, (int)bxw.GetSize());
            }

            //save meta
            CBinXmlW bmw = new CBinXmlW();
            bmw.Init(64);
            CBinXmlElW rootm = new CBinXmlElW();
            bmw.CreateRoot(rootm);

            //elem
            CBinXmlElW elemm = new CBinXmlElW();
            // The meta record holds only the server name under child id 1, and GetSavingInfo finds
            // it by the _meta.info suffix.
            rootm.CreateChild(1, elemm);
            CBinAttrW attrm = new CBinAttrW();
            elemm.CreateAttr(attrm);
            attrm.PushString(userInfo.serverName);
            string fileNamem = XTAppPath.DataFiles + "bak/" + userInfo.serverName.GetHashCode() + "_meta.info";
            FileInfo fim = new FileInfo(fileNamem);
            using (FileStream fswm = fim.OpenWrite())
            {
                byte[] buff = bmw.GetBuffer();
                fswm.Write(buff, 0, (int)bmw.GetSize());
            }
        }
    }

    //获取最近一次的存盘信息
    public static bool GetSavingInfo(GameDef.UserInfo userInfo)
    {
        // GF reads go through LoginUtility. Otherwise the server name is read from a meta file and
        // then used to locate and read the matching _bak.info record.
        if (m_Platform == GameDef.emPlatformType.emPlatformType_GF)
        {
            return LoginUtility.GetSavingInfo(userInfo);
        }
        string s_Path = XTAppPath.DataFiles + "bak/";
        if (!Directory.Exists(s_Path))
        {
            return false;
        }

        string[] dirs = Directory.GetFiles(s_Path);
        // Takes the first file whose name contains _meta.info, in the order Directory.GetFiles
        // returns them, and stops after it.
        foreach (string v in dirs)
        {
            string fileName = Path.GetFileName(v);
            if (fileName.IndexOf("_meta.info") != -1)
            {
                string fileName2 = XTAppPath.DataFiles + "bak/" + fileName;
                FileInfo fio = new FileInfo(fileName2);
                if (!fio.Exists)
                {
                    return false;
                }
                using (FileStream fsr = fio.OpenRead())
                {
                    // Only the first 128 bytes are read and parsed.
                    byte[] buf = new byte[128];
                    int readsize = fsr.Read(buf, 0, buf.Length);
                    if (readsize == 0)
                    {
                        return false;
                    }
                    CBinXmlR br = new CBinXmlR(buf, 0, readsize);
                    CBinXmlElR rootr = new CBinXmlElR();
                    if (br.GetRoot(rootr))
                    {
                        CBinXmlElR childr = new CBinXmlElR();
                        if (rootr.PopChild(childr))
                        {
                            CTCheck.CHECK(childr.GetID() == 1);
                            CBinAttrR attr = new CBinAttrR();
                            childr.PopAttr(attr);
                            // Writes the server name straight into the caller's userInfo; the bak
                            // file lookup below depends on it.
                            attr.PopString(out userInfo.serverName);
                        }
                    }

                }
                break;
            }
        }

        // An empty server name at this point, whether read from the meta file or left from the
        // input, ends the lookup with false.
        if (String.Compare(userInfo.serverName, string.Empty) == 0)
        {
            return false;
        }

        // Same hash-based name that SaveUserInfo wrote.
        string s_FileName = XTAppPath.DataFiles + "bak/" + userInfo.serverName.GetHashCode() + "_bak.info";
        FileInfo fi = new FileInfo(s_FileName);
        if (!fi.Exists)
        {
            return false;
        }

        using (FileStream fsr = fi.OpenRead())
        {
            byte[] buf = new byte[128];
            int readsize = fsr.Read(buf, 0, buf.Length);
            if (readsize == 0)
            {
                return false;
            }
            CBinXmlR br = new CBinXmlR(buf, 0, readsize);
            CBinXmlElR root = new CBinXmlElR();
            if (br.GetRoot(root))
            {
                CBinXmlElR child = new CBinXmlElR();
                if (root.PopChild(child))
                {
                    CTCheck.CHECK(child.GetID() == 1);
                    CBinAttrR attr = new CBinAttrR();
                    child.PopAttr(attr);
                    int tmp;
                    attr.PopInt(out tmp);
                    // The stored flag decides whether a server name follows; records written by
                    // SaveUserInfo always set ServerName.
                    userInfo.flag = (GameDef.UserInfo.emFlag)tmp;

                    if (TestFlag.HasFlag<GameDef.UserInfo.emFlag, GameDef.UserInfo.emFlag>(userInfo.flag, GameDef.UserInfo.emFlag.emFlag_ServerName))
                    {
                        attr.PopString(out userInfo.serverName);
                    }

                    // True as soon as the child record is read, even when no server name followed
                    // the flag.
                    return true;
                }
            }
            // Data without a root or child record counts as no saved info.
            return false;
        }
    }

    //获取渠道信息-----
    public static bool GetPlatformInfo(out GameDef.PlatformInfo platformInfo)
    {
        return LoginUtility.GetPlatformInfo(out platformInfo);
    }

    public static void DisConn()
    {
        LoginUtility.Disconnect();
    }

    public static void MakeUserInfo(out string account, out string password)
    {
        account = String.Empty;
        password = String.Empty;
        // Only GF generates default credentials; other platforms get empty strings.
        if (m_Platform == GameDef.emPlatformType.emPlatformType_GF)
        {
            LoginUtility.MakeUserInfo(out account, out password);
        }
    }
}

public static class PlatformSdk
{
    //获取渠道标记
    public static GameDef.emPlatformType GetPlatform()
    {
        return AndroidSdk.GetPlatform();
    }

    //login
    public static bool Login(string account, string password, string serverName, string uCode, bool checkLength)
    {
        return AndroidSdk.Login(account, password, serverName, uCode, checkLength);
    }

    //login call back
    public static void OnLogin(bool isSucc, string userId, string userName, bool isBinding)
    {
        AndroidSdk.OnLogin(isSucc, userId, userName, isBinding);
    }

    //logout
    public static bool Logout()
    {
        return AndroidSdk.Logout();
    }

    //logout call back
    public static void OnLogout()
    {
        AndroidSdk.OnLogout();
    }

    //register call back
    public static void OnRegister(int regRet, int regType, int accId, string account, string password)
    {
        AndroidSdk.OnRegister(regRet, regType, accId, account, password);
    }

    //pay
    public static bool Pay(string productId, string productName)
    {
        if (GameDef.setup_gm_edition == true)
        {
            return false;
        }

        return AndroidSdk.Pay(productId, productName);
    }

    //pay call back
    public static void OnPay(string orderId)
    {
    }

    public static void StartAnalytics()
    {
        if (GameDef.setup_gm_edition == true)
        {
            return;
        }

        AndroidSdk.StartAnalytics();
    }

    public static void StopAnalytics()
    {
        if (GameDef.setup_gm_edition == true)
        {
            return;
        }

        AndroidSdk.StopAnalytics();
    }

    public static void SetAnalyticsDebug(bool debugMode)
    {
        if (GameDef.setup_gm_edition == true)
        {
            return;
        }

        AndroidSdk.SetAnalyticsDebug(debugMode);
    }

    //sendRoleInfo to sdk server
    public static void SubmitLoginGameRole()
    {
        AndroidSdk.SubmitLoginGameRole();
    }

    public static void ShowToolBar(anysdk.AnySDKToolBarPlaceEnum align)
    {
        AndroidSdk.ShowToolBar(align);
    }

    public static void HideToolBar()
    {
        AndroidSdk.HideToolBar();
    }
    //生成默认用户账号 -----
    public static void MakeUserInfo(out string account, out string password)
    {
        AndroidSdk.MakeUserInfo(out account, out password);
    }

    //保存用户信息
    public static void SaveUserInfo(ref GameDef.UserInfo userInfo)
    {
        AndroidSdk.SaveUserInfo(ref userInfo);
    }

    //获取最近一次的存盘信息
    public static bool GetSavingInfo(GameDef.UserInfo userInfo)
    {
        return AndroidSdk.GetSavingInfo(userInfo);
    }

    //获取渠道信息-----
    public static bool GetPlatformInfo(out GameDef.PlatformInfo platformInfo)
    {
        return AndroidSdk.GetPlatformInfo(out platformInfo);
    }

    //静默登录
    public static bool QuicklyLogin()
    {
        if (GameDef.setup_gm_edition == true)
        {
            return false;
        }
        return AndroidSdk.QuicklyLogin();
    }

    //regLogin
    public static bool RegLogin(string account, string password, string confirmPsw, string serverName, ITMsgProc.EM_RegType regType)
    {
        return AndroidSdk.RegLogin(account, password, confirmPsw, serverName, regType);
    }

    //bindAccount
    public static bool BindAccount(string account, string password, string confirmPsw)
    {
        if (GameDef.setup_gm_edition == true)
        {
            return false;
        }
        return AndroidSdk.BindAccount(account, password, confirmPsw);
    }

    //退出游戏
    public static void Quit(bool showMB)
    {
        AndroidSdk.Quit();
    }

    //退出游戏
    public static void OnQuit()
    {
        AndroidSdk.OnQuit();
    }

    //断开连接
    public static void DisConn()
    {
        AndroidSdk.DisConn();
    }

    /// <summary>
    /// 真正退出
    /// </summary>
    public static void PS_Exit()
    {
        // Analytics are stopped and the server connection dropped before Application.Quit ends the
        // process.
        StopAnalytics();

        DisConn();

        _Quit();
    }

    private static void _Quit()
    {
        UnityEngine.Application.Quit();
    }
}

public static class StrToEnum<TENUM>
{
    /// <summary>
    /// Returns -1 when TENUM is not an enum or the text names no member. Names match without regard
    /// to case, so "abc" and "ABC" give the same value, and numeric text such as "5" also parses
    /// even when no member has that value.
    /// </summary>
    public static int Parse(string strAttr)
    {
        try
        {
            if (!typeof(TENUM).IsEnum)
            {
                return -1;
            }

            return (int)Enum.Parse(typeof(TENUM), strAttr, true);
        }
        catch (Exception e)
        {
            UnityEngine.Debug.Log(e.Message);
            return -1;
        }
    }
}

public static class ConvertFmtStr
{
    //分析类似RewardProp|18|1:RewardProp|1|10000数据
    public static int ParseRewardStr(ref string fmtStr, char sep, out RewardProp rp, out int rid, out int rnum)
    {
        // The outputs start as invalid, 0 and 0, so an early return of 0 leaves them defined.
        rp = RewardProp.invalid;
        rid = 0;
        rnum = 0;
        IniValueComponent val = new IniValueComponent(sep);
        // fmtStr is trimmed in place and split on sep with empty fields dropped; a string with no
        // fields fails and returns 0.
        if (!val.Parse(ref fmtStr, true))
        {
            return 0;
        }

        int num = val.GetValueSize();
        if (num == 0)
        {
            return 0;
        }

        //读取rp
        rp = (RewardProp)StrToEnum<RewardProp>.Parse(val.GetValue(0, 0));
        //读取id
        rid = Convert.ToInt32(val.GetValue(1, 1));
        //读取num
        rnum = Convert.ToInt32(val.GetValue(2, 2));

        // Field 0 is the reward kind by enum name, field 1 the id and field 2 the count. With sep
        // '|', the text name|18|1 gives id 18, count 1 and a return of 2. A missing field comes
        // back as an empty string, and Convert.ToInt32 throws on it.
        return num - 1;
    }
}
