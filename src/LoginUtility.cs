/*
 * Drives the client account flow: it checks credentials, connects to a server looked up by name,
 * and sends login, register, bind, create-character and order messages, then keeps per-server user
 * records in files under the "bak/" data folder. Static busy flags are set by each request method,
 * and OnLogin, OnRegister or the timeout callbacks registered with UIWaitMgr.WaitTime clear some
 * of them. Two UserInfo records, auto and manual, are told apart by the sign of their cookie,
 * which also picks the file that SaveUserInfo writes and GetSavingInfo reads. A successful auto
 * registration in OnRegister goes straight on into Login.
 */
using System;
using System.Text;
using UnityEngine;
using System.IO;

public static class LoginUtility
{
	/// <summary>
	/// MakeUserInfo passes this as the length of the generated password.
	/// </summary>
	const int c_userAccLen = 9;
	const int c_userPswLen = 9;

	/// <summary>
	/// The sign of each record's cookie picks its save file: positive gives the "a.info" name,
	/// negative the "m.info" name. SaveUserInfo and GetSavingInfo both require a nonzero cookie.
	/// </summary>
	public static GameDef.UserInfo s_userAutoInfo = new GameDef.UserInfo(1);
	public static GameDef.UserInfo s_userManualInfo = new GameDef.UserInfo(-1);

	/// <summary>
	/// Busy flags that make a second request of the same kind return false while one is pending.
	/// </summary>
	public static bool s_isLogging = false;
	public static bool s_isReging = false;
	public static bool s_isCreating = false;
	public static bool s_isBinding = false;
	public static bool s_isPaying = false;

	/// <summary>
	/// OnLogin fills these on success, and GetPlatformInfo copies them out; they stay empty before
	/// that.
	/// </summary>
	public static string s_localAccId = string.Empty;
	public static string s_localAccName = string.Empty;
	public static bool s_isLogged = false;


	/// <summary>
	/// Returns 0, 1 or -1 from the two cookies. The first-login test must come first: with auto -1
	/// and manual 1, the abs comparison below would give 1 (|1| is not greater than |-1|).
	/// Examples: auto 2 and manual -3 give -1; auto 2 and manual 1 give 1; auto 3 and manual -2
	/// give -1; any auto above 3 gives -1.
	/// </summary>
	public static int GetLoginWay()
	{
		//first login
		if (s_userAutoInfo.cookie == -1 && s_userManualInfo.cookie == 1)
		{
			return 0;
		}

		if (s_userAutoInfo.cookie < 3)
		{
			if (Math.Abs(s_userManualInfo.cookie) > Math.Abs(s_userAutoInfo.cookie))
			{
				return -1;
			}
			return 1;
		}
		else if (s_userAutoInfo.cookie == 3)
		{
			if (s_userManualInfo.cookie == -2)
			{
				return -1;
			}
			return 1;
		}

		return -1;
	}

	/// <summary>
	/// The server name is looked up with CServerList. MsgLogin goes out only from the connect
	/// callback, so true means only that the request was started, not that it succeeded. The busy
	/// flag is cleared by OnLogin when the server replies, or by OnLoginTimeout.
	/// </summary>
	public static bool Login(string account, string password, string serverName, int platform, string uCode = "", bool checkInfo = true)
	{
		if (s_isLogging)
		{
			return false;
		}
		// SimplyCheckUserInfo shows its own message box when it fails, so this path also shows the
		// error-user-info box after it.
		if (checkInfo && !SimplyCheckUserInfo(account, password))
		{
			CUIMessageBoxMgr.Instance.ShowMsgBox(
				CUIMessage.EM_MessageType.Common,
				CStringContainer.Instance.GetStringContent(CStringContainer.EMCONTENT.EMCONTENT_MsgBox_ErrorUserInfo),
				string.Empty);
			return false;
		}

        XTFile.Instance.Log("the server is " + serverName);

		    CServerList.ServerAddr serverAddr = CServerList.Instance.GetServerInfoByName(serverName);
		    string serIp = serverAddr.ServerIP;
		    int serPort = serverAddr.ServerPort;
		    // The lambda captures account, password, platform and uCode. They are read only once
		    // the connection completes.
		    CTMsgProc.Instance.AsynConnect(serIp, serPort,
			    delegate(ITMsgProc.AsyncOpState aos)
			    {
				    if (aos.isComplete)
				    {
					    CTMsg tMsg = new CTMsg("MsgLogin");
					    tMsg.SetInt("nType", platform);
					    // RegType 0 marks a plain login, as opposed to RegLogin, which sends the
					    // caller's registration type.
					    tMsg.SetInt("RegType", 0);
					    tMsg.SetString("szName", account);
					    tMsg.SetString("szPWD", password);
					    tMsg.SetString("uCode", uCode);
					    tMsg.SetInt("UID", 1);
					    tMsg.SetString("szVersion", CVersionFile.Instance.m_Version);
					    CTMsgProc.Instance.SendTMsg(tMsg);

					    XTFile.Instance.Log("connect to server " + serIp + "@" + serPort);
				    }
				    else
				    {
					    CUIMessageBoxMgr.Instance.ShowMsgBox(
						    CUIMessage.EM_MessageType.Common,
						    CStringContainer.Instance.GetStringContent(CStringContainer.EMCONTENT.EMCONTENT_MsgBox_LoginFailed),
						    string.Empty);
				    }
			    });


		// OnLogin ends this wait with UIWaitMgr.Cancel. Otherwise OnLoginTimeout runs.
		UIWaitMgr.WaitTime(OnLoginTimeout, 1.0f, 10.0f);

		// The assignment sets the flag and also gives the returned true.
		return s_isLogging = true;
	}

	/// <summary>
	/// Clears the registering flag too, because OnRegister's auto branch calls Login while
	/// s_isReging is still set.
	/// </summary>
	static void OnLoginTimeout()
	{
		s_isLogging = false;
		s_isReging = false;
	}

	/// <summary>
	/// Works like Login, but first requires the password to equal confirmPsw, and sends regType as
	/// RegType with an empty uCode. Either OnRegister or OnLogin clears the flag once the server
	/// answers.
	/// </summary>
	public static bool RegLogin(string account, string password, string confirmPsw, string serverName, ITMsgProc.EM_RegType regType, int platform = -1, bool checkInfo = true)
	{
		if (s_isReging)
		{
			return false;
		}
		if (checkInfo && !SimplyCheckUserInfo(account, password))
		{
			return false;
		}
		if (password != confirmPsw)
		{
			CUIMessageBoxMgr.Instance.ShowCommonMsgBox(CStringContainer.EMCONTENT.EMCONTENT_MsgBox_ErrorPasswordInconsistent);
			return false;
		}

		//check server
		CServerList.ServerAddr serverAddr = CServerList.Instance.GetServerInfoByName(serverName);
		string serIp = serverAddr.ServerIP;
		int serPort = serverAddr.ServerPort;

		Debug.Log("connect to server " + serIp + "@" + serPort);
		//connect with server
		CTMsgProc.Instance.AsynConnect(serIp, serPort,
			delegate(ITMsgProc.AsyncOpState aos)
			{
				if (aos.isComplete)
				{
					CTMsg tMsg = new CTMsg("MsgLogin");
					tMsg.SetInt("nType", platform);
					tMsg.SetInt("RegType", (int)regType);
					tMsg.SetString("szName", account);
					tMsg.SetString("szPWD", password);
					tMsg.SetString("uCode", string.Empty);
					tMsg.SetInt("UID", 1);
					tMsg.SetString("szVersion", CVersionFile.Instance.m_Version);
					CTMsgProc.Instance.SendTMsg(tMsg);
				}
				else
				{
					CUIMessageBoxMgr.Instance.ShowMsgBox(
						CUIMessage.EM_MessageType.Common,
						CStringContainer.Instance.GetStringContent(CStringContainer.EMCONTENT.EMCONTENT_MsgBox_RegFailed),
						string.Empty);
				}
			});
	  

		UIWaitMgr.WaitTime(OnRegTimeout, 1.0f, 10.0f);
		return s_isReging = true;
	}

	/// <summary>
	/// BindAccount also registers this callback, so it clears both the registering and the binding
	/// flag.
	/// </summary>
	static void OnRegTimeout()
	{
		s_isReging = false;
		s_isBinding = false;
	}

	/// <summary>
	/// Re-sends the stored auto record. The password is passed as its own confirmation so the match
	/// check passes, and checkInfo false skips validation of the saved values.
	/// </summary>
	public static bool QuicklyLogin(int platform)
	{
		if (s_userAutoInfo.account == string.Empty)
		{
			CUIMessageBoxMgr.Instance.ShowCommonMsgBox(CStringContainer.EMCONTENT.EMCONTENT_MsgBox_ErrorUserInfo);
			return false;
		}
		return RegLogin(s_userAutoInfo.account, s_userAutoInfo.userPsw, s_userAutoInfo.userPsw, s_userAutoInfo.serverName, ITMsgProc.EM_RegType.EM_RegType_Auto, platform, false);
	}

	/// <summary>
	/// When set, a successful manual registration copies the new account and password into this
	/// screen's input fields.
	/// </summary>
	public static CUILogin s_uiLogin = null;

	/// <summary>
	/// Both pending flags are cleared whether or not the login succeeded. The identity fields
	/// change only on success, so a failed reply keeps any earlier values.
	/// </summary>
	public static void OnLogin(bool isSucc, string userId, string userName, bool isBinding)
	{
		s_isLogging = false;
		s_isReging = false;

		if (isSucc)
		{
			s_isLogged = true;
			s_localAccId = userId;
			s_localAccName = userName;

			//主要用于判断是否绑定账号
			CUILogin.s_isBinding = isBinding;
		}

		UIWaitMgr.Cancel();
	}

	/// <summary>
	/// PS_Exit is called only after a successful login; s_isLogged itself is not reset here.
	/// </summary>
	public static bool Logout()
	{
		if (s_isLogged)
		{
			PlatformSdk.PS_Exit();
			return true;
		}
		return false;
	}

	public static void OnLogout()
	{
	}

	/// <summary>
	/// regRet and regType arrive as raw ints and are cast to their enums. A nonzero result is an
	/// error and stops here.
	/// </summary>
	public static void OnRegister(int regRet, int regType, int accId, string account, string password)
	{
		ITMsgProc.ENUM_RegisterRet enRegRet = (ITMsgProc.ENUM_RegisterRet)regRet;
		ITMsgProc.EM_RegType emRegType = (ITMsgProc.EM_RegType)regType;

		if (enRegRet != 0)
		{
			s_isReging = false;

			if (enRegRet == ITMsgProc.ENUM_RegisterRet.ENUM_RegisterRet_Unknown)
			{
				CUIMessageBoxMgr.Instance.ShowCommonMsgBox(CStringContainer.Instance.GetStringContent(CStringContainer.EMCONTENT.EMCONTENT_MsgBox_OprUnknownError));
			}
			else if (enRegRet == ITMsgProc.ENUM_RegisterRet.ENUM_RegisterRet_Duplicated)
			{
				CUIMessageBoxMgr.Instance.ShowCommonMsgBox(CStringContainer.Instance.GetStringContent(CStringContainer.EMCONTENT.EMCONTENT_MsgBox_DuplicationUser));
			}
			else
			{
				// Any error code other than Unknown or Duplicated trips the check instead of
				// showing a message.
				CTCheck.CHECK(false);
			}
			return;
		}

		// Only manual registration clears s_isReging and cancels the wait here. The auto branch
		// leaves both pending until the chained login reaches OnLogin or its timeout.
		if (emRegType == ITMsgProc.EM_RegType.EM_RegType_Manual)
		{
			CUIMessageBoxMgr.Instance.ShowCommonMsgBox(CStringContainer.Instance.GetStringContent(CStringContainer.EMCONTENT.EMCONTENT_MsgBox_RegisterSucc));
			UIWaitMgr.Cancel();

			s_userManualInfo.accId = accId;
			s_userManualInfo.account = account;
			s_userManualInfo.userPsw = password;

			s_isReging = false;

			if(s_uiLogin != null)
			{
				s_uiLogin.m_user.value = account;
				s_uiLogin.m_psw.value = password;
			}
		}
		else if (emRegType == ITMsgProc.EM_RegType.EM_RegType_Auto)
		{
			s_userAutoInfo.accId = accId;
			s_userAutoInfo.account = account;
			s_userAutoInfo.userPsw = password;

			//sucessive register to login
			if (Login(account, password, s_userAutoInfo.serverName, 0, string.Empty, false))
			{
				s_userAutoInfo.cookie = 2;
			}
		}
		else
		{
			CTCheck.CHECK(false);
		}
	}

	/// <summary>
	/// Sends MsgCreateChar with the account ID from CAccount, character type 1, the sex as an int
	/// and a 32-byte all-zero Avatar buffer. Only OnCreateTimeout clears s_isCreating.
	/// </summary>
	public static bool CreateChar(string charName, GameDef.EM_Sex sex)
	{
		if (s_isCreating)
		{
			return false;
		}
		if (!SimplyCheckCharInfo(charName))
		{
			return false;
		}

		CTMsg tMsg = new CTMsg("MsgCreateChar");
		tMsg.SetInt("nAccountID", CAccount.Instance.m_AccountID);
		tMsg.SetString("CharName", charName);
		tMsg.SetInt("nCharType", 1);
		tMsg.SetInt("Sex", (int)sex);
		byte[] data = new byte[32];
		data[0] = 0;
		data[1] = 0;
		data[2] = 0;
		data[3] = 0;
		data[4] = 0;
		data[6] = 0;
		tMsg.SetBuff("Avatar", data);
		CTMsgProc.Instance.SendTMsg(tMsg);

		UIWaitMgr.WaitTime(OnCreateTimeout, 1.0f, 10.0f);

		s_isCreating = true;

		return true;
	}

	static void OnCreateTimeout()
	{
		s_isCreating = false;
	}

	/// <summary>
	/// Unlike RegLogin, this always validates with length checks. It requires an existing
	/// connection rather than opening one.
	/// </summary>
	public static bool BindAccount(string account, string password, string confirmPsw, int platform)
	{
		if (s_isBinding)
		{
			return false;
		}

		if (!SimplyCheckUserInfo(account, password))
		{
			return false;
		}

		if (password != confirmPsw)
		{
			CUIMessageBoxMgr.Instance.ShowCommonMsgBox(CStringContainer.EMCONTENT.EMCONTENT_MsgBox_ErrorPasswordInconsistent);
			return false;
		}

		CTCheck.CHECK(CTMsgProc.Instance.m_emConnState == ITMsgProc.EM_CONNSTATE.EM_Connected);

		CTMsg tMsg = new CTMsg("MsgBindAccount");
		tMsg.SetInt("Platform", platform);
		tMsg.SetInt("AccountId", CAccount.Instance.m_AccountID);
		tMsg.SetInt("Result", 0);
		tMsg.SetString("szName", account);
		tMsg.SetString("szPWD", password);
		CTMsgProc.Instance.SendTMsg(tMsg);

		// The auto record takes the new credentials as soon as the message is sent, before any
		// reply arrives.
		s_userAutoInfo.account = account;
		s_userAutoInfo.userPsw = password;

		UIWaitMgr.WaitTime(OnRegTimeout, 1.0f, 10.0f);

		return s_isBinding = true;
	}

	/// <summary>
	/// Runs the checks in order and stops at the first failure. Each failure shows its own message
	/// box and returns false.
	/// </summary>
	static bool SimplyCheckUserInfo(string userName, string password, bool checkLength = true)
	{
		if (string.IsNullOrEmpty(userName) || string.IsNullOrEmpty(password))
		{
			CUIMessageBoxMgr.Instance.ShowCommonMsgBox(CStringContainer.EMCONTENT.EMCONTENT_MsgBox_ErrorUserInfo);
			return false;
		}
		// In the GM edition, only names found in CGMList are accepted.
		if (GameDef.setup_gm_edition)
		{
		    if (!CGMList.Instance.Exists(userName))
		    {
		        CUIMessageBoxMgr.Instance.ShowCommonMsgBox(CStringContainer.EMCONTENT.EMCONTENT_MsgBox_ErrorUserInfo);
		        return false;
		    }
		}

        // Rejects any name containing "guest" in any letter case; for example, "MyGuest01" fails.
        if (userName.IndexOf("guest", 0, StringComparison.OrdinalIgnoreCase) != -1)
        {
            CUIMessageBoxMgr.Instance.ShowCommonMsgBox(CStringContainer.EMCONTENT.EMCONTENT_MsgBox_ErrorAccountInput);
            return false;
        }
		if (!MathCommon.CommonMath.GetIns().CheckInputWithAhead(userName, MathCommon.CommonMath.EM_AheadType.EM_AheadType_Default))
		{
			CUIMessageBoxMgr.Instance.ShowCommonMsgBox(CStringContainer.EMCONTENT.EMCONTENT_MsgBox_ErrorAccountInput);
			return false;
		}
		if (!MathCommon.CommonMath.GetIns().CheckInputWithAhead(password, MathCommon.CommonMath.EM_AheadType.EM_AheadType_Default))
		{
			CUIMessageBoxMgr.Instance.ShowCommonMsgBox(CStringContainer.EMCONTENT.EMCONTENT_MsgBox_ErrorPasswordInput);
			return false;
		}

		if (checkLength)
		{
			// Byte ranges are 8 to 12 for the name and 6 to 12 for the password. The same bounds
			// are formatted into the error text.
			if (!MathCommon.CommonMath.GetIns().CheckStringByteRange(userName, 8, 12))
			{
				CUIMessageBoxMgr.Instance.ShowCommonMsgBox(
					string.Format(CStringContainer.Instance.GetStringContent(CStringContainer.EMCONTENT.EMCONTENT_MsgBox_ErrorAccountLength), 8, 12), string.Empty);
				return false;
			}

			if (!MathCommon.CommonMath.GetIns().CheckStringByteRange(password, 6, 12))
			{
				CUIMessageBoxMgr.Instance.ShowCommonMsgBox(
					string.Format(CStringContainer.Instance.GetStringContent(CStringContainer.EMCONTENT.EMCONTENT_MsgBox_ErrorPasswordLength), 6, 12), string.Empty);
				return false;
			}
		}

		return true;
	}

	/// <summary>
	/// A name fails if it is null or empty, if CheckUndueWord flags it, or, when checkLength is
	/// true, if CheckStringDigitCountRange rejects it for the range 4 to 12.
	/// </summary>
	static bool SimplyCheckCharInfo(string charName, bool checkLength = true)
	{
		if (string.IsNullOrEmpty(charName) || CTBLInfo.Inst.CheckUndueWord(charName))
		{
			CUIMessageBoxMgr.Instance.ShowCommonMsgBox(CStringContainer.EMCONTENT.EMCONTENT_MsgBox_ErrorCharInput);
			return false;
		}
		if (checkLength)
		{
			if (!CEncoding.CheckStringDigitCountRange(charName, 4, 12))
			{
				CUIMessageBoxMgr.Instance.ShowCommonMsgBox(
					string.Format(CStringContainer.Instance.GetStringContent(CStringContainer.EMCONTENT.EMCONTENT_MsgBox_ErrorCharLength), 4, 12), string.Empty);
				return false;
			}
		}
		return true;
	}

	/// <summary>
	/// The account name is the device's unique identifier, so on the same device it comes out the
	/// same each time. The password is a random code of length c_userAccLen (9). Only the account
	/// is written to the log.
	/// </summary>
	public static void MakeUserInfo(out string account, out string password)
	{
		string accountGened = SystemInfo.deviceUniqueIdentifier;

		//account = user name         
		Debug.LogWarning("automatically generate user name=" + accountGened);

		string passwordGened = MathCommon.CommonMath.GetIns().CreateBaseRandomCodeWithLetterAhead(c_userAccLen);

		//password = user psw
		Debug.LogWarning("automatically generate user psw");
		account = accountGened;
		password = passwordGened;
	}

	/// <summary>
	/// Writes two files. The first, named from the server name's hash code plus "a.info" or
	/// "m.info", holds one attribute. The second, named from the hash code of "USER", holds just
	/// the server name, so GetSavingInfo can find the first file.
	/// </summary>
	public static void SaveUserInfo(ref GameDef.UserInfo userInfo)
	{
		CTCheck.CHECK(userInfo.cookie != 0);

		CBinXmlW binXmlW = new CBinXmlW();
		binXmlW.Init(512);

		CBinXmlElW elRoot = new CBinXmlElW();
		binXmlW.CreateRoot(elRoot);

		CBinXmlElW elContent = new CBinXmlElW();
		elRoot.CreateChild(1, elContent);

		CBinAttrW attrW = new CBinAttrW();
		elContent.CreateAttr(attrW);

		// Setting every flag bit makes GetSavingInfo pop every field. The push order below must
		// match its pop order.
		userInfo.flag = GameDef.UserInfo.emFlag.emFlag_All;

		attrW.PushInt((int)userInfo.flag);
		attrW.PushInt((int)userInfo.accId);
		attrW.PushInt((int)userInfo.cookie);

		// The account and password bytes go through Code_ShiftByte before they are stored. On read
		// they are passed to Decode_ShiftByte.
		byte[] accBuf = Encoding.Default.GetBytes(userInfo.account);
		CTEncrypt.Instance.Code_ShiftByte(ref accBuf, accBuf.Length);
		attrW.PushBuffer(accBuf);

		byte[] pswBuf = Encoding.Default.GetBytes(userInfo.userPsw);
		CTEncrypt.Instance.Code_ShiftByte(ref pswBuf, pswBuf.Length);
		attrW.PushBuffer(pswBuf);

		attrW.PushString(userInfo.serverName);

		if (!Directory.Exists(XTAppPath.DataFiles + "bak/"))
		{
			Directory.CreateDirectory(XTAppPath.DataFiles + "bak/");
		}

		// The cookie sign gives an auto record the "a.info" suffix and a manual one "m.info";
		// GetSavingInfo rebuilds the same path.
		string filePath = XTAppPath.DataFiles + "bak/" + userInfo.serverName.GetHashCode() + (userInfo.cookie > 0 ? "a.info" : "m.info");
		FileInfo fileInfo = new FileInfo(filePath);
		using (FileStream fileStream = fileInfo.OpenWrite())
		{
			byte[] srcBuf = binXmlW.GetBuffer();
			fileStream.Write(srcBuf, 0, binXmlW.GetSize());
		}

		//write account info
		CBinXmlW binUserNameXmlW = new CBinXmlW();
		binUserNameXmlW.Init(64);

		CBinXmlElW elRootUserName = new CBinXmlElW();
		binUserNameXmlW.CreateRoot(elRootUserName);

		CBinXmlElW elContentUserName = new CBinXmlElW();
		elRootUserName.CreateChild(1, elContentUserName);

		CBinAttrW attrWUserName = new CBinAttrW();
		elContentUserName.CreateAttr(attrWUserName);

		Debug.LogWarning("[SaveSetting]serverName:" + userInfo.serverName);
		attrWUserName.PushString(userInfo.serverName);

		// This file does not depend on the cookie, so it always holds the server name of whichever
		// record was saved last.
		string pathUserName = XTAppPath.DataFiles + "bak/" + "USER".GetHashCode() + ".info";
		FileInfo fileInfoUserName = new FileInfo(pathUserName);
		using (FileStream fileStream = fileInfoUserName.OpenWrite())
		{
			byte[] srcBuf = binUserNameXmlW.GetBuffer();
			fileStream.Write(srcBuf, 0, binUserNameXmlW.GetSize());
		}
	}

	/// <summary>
	/// Assigns into userInfo's fields and returns true only if both files are found and parsed. The
	/// server name comes from the "USER" file. The cookie already in userInfo must be nonzero,
	/// because its sign picks the "a.info" or "m.info" file.
	/// </summary>
	public static bool GetSavingInfo(GameDef.UserInfo userInfo)
	{
		string dirPath = XTAppPath.DataFiles + "bak/";
		if (!Directory.Exists(dirPath))
		{
			return false;
		}

		foreach (string filePath in Directory.GetFiles(dirPath))
		{
			string fileName = Path.GetFileNameWithoutExtension(filePath);
			// GetFileNameWithoutExtension strips ".info", which leaves the hash code that
			// SaveUserInfo used.
			if (fileName == "USER".GetHashCode().ToString())
			{
				//read account info
				string pathUserName = XTAppPath.DataFiles + "bak/" + Path.GetFileName(filePath);
				FileInfo fileInfoUserName = new FileInfo(pathUserName);
				if (!fileInfoUserName.Exists)
				{
					return false;
				}
				using (FileStream fileStreamUserName = fileInfoUserName.OpenRead())
				{
					byte[] bufUserName = new byte[128];
					int readSizeUserName = fileStreamUserName.Read(bufUserName, 0, bufUserName.Length);
					if (readSizeUserName == 0)
					{
						return false;
					}

					//read role list
					CBinXmlR binXmlRUserName = new CBinXmlR(bufUserName, 0, readSizeUserName);

					CBinXmlElR elRootUserName = new CBinXmlElR();
					if (binXmlRUserName.GetRoot(elRootUserName))
					{
						CBinXmlElR elContentUserName = new CBinXmlElR();
						if (elRootUserName.PopChild(elContentUserName))
						{
							// ID 1 matches the child that SaveUserInfo creates with CreateChild(1,
							// ...).
							CTCheck.CHECK(1 == elContentUserName.GetID());

							CBinAttrR attrRUserName = new CBinAttrR();
							elContentUserName.PopAttr(attrRUserName);
							attrRUserName.PopString(out userInfo.serverName);
							Debug.LogWarning("[GetSetting]serverName:" + userInfo.serverName);
						}
					}
				}
				break;
			}
		}

		//has saving info in local storage
		if (userInfo.serverName == string.Empty)
		{
			return false;
		}
		CTCheck.CHECK(userInfo.cookie != 0);

		//read account info
		string filePath2 = XTAppPath.DataFiles + "bak/" + userInfo.serverName.GetHashCode() + (userInfo.cookie > 0 ? "a.info" : "m.info");
		FileInfo fileInfo = new FileInfo(filePath2);
		if (!fileInfo.Exists)
		{
			return false;
		}
		using (FileStream fileStream = fileInfo.OpenRead())
		{
			byte[] buf = new byte[128];
			int readSize = fileStream.Read(buf, 0, buf.Length);
			if (readSize == 0)
			{
				return false;
			}

			//read role list
			CBinXmlR binXmlR = new CBinXmlR(buf, 0, readSize);

			CBinXmlElR elRoot = new CBinXmlElR();
			if (!binXmlR.GetRoot(elRoot))
			{
				return false;
			}

			CBinXmlElR elContent = new CBinXmlElR();
			if (!elRoot.PopChild(elContent))
			{
				return false;
			}
			CTCheck.CHECK(1 == elContent.GetID());

			CBinAttrR attrR = new CBinAttrR();
			elContent.PopAttr(attrR);
			int flag = 0;
			attrR.PopInt(out flag);
			userInfo.flag = (GameDef.UserInfo.emFlag)flag;
			// Each field is popped only if its flag bit is set, in the same order SaveUserInfo
			// pushed them. A missing bit leaves that field unchanged.
			if (TestFlag.HasFlag(userInfo.flag, GameDef.UserInfo.emFlag.emFlag_AccId))
			{
				attrR.PopInt(out userInfo.accId);
			}
			if (TestFlag.HasFlag(userInfo.flag, GameDef.UserInfo.emFlag.emFlag_Cookie))
			{
				attrR.PopInt(out userInfo.cookie);
			}
			if (TestFlag.HasFlag(userInfo.flag, GameDef.UserInfo.emFlag.emFlag_Account))
			{
				byte[] buffAccount;
				attrR.PopBuffer(out buffAccount);
				CTEncrypt.Instance.Decode_ShiftByte(ref buffAccount, 0, buffAccount.Length);
				userInfo.account = Encoding.Default.GetString(buffAccount);
			}
			if (TestFlag.HasFlag(userInfo.flag, GameDef.UserInfo.emFlag.emFlag_Password))
			{
				byte[] buffPassword;
				attrR.PopBuffer(out buffPassword);
				CTEncrypt.Instance.Decode_ShiftByte(ref buffPassword, 0, buffPassword.Length);
				userInfo.userPsw = Encoding.Default.GetString(buffPassword);
			}
			if (TestFlag.HasFlag(userInfo.flag, GameDef.UserInfo.emFlag.emFlag_ServerName))
			{
				attrR.PopString(out userInfo.serverName);
			}
			return true;
		}
	}

	/// <summary>
	/// Copies the identity stored by OnLogin and always returns true.
	/// </summary>
	public static bool GetPlatformInfo(out GameDef.PlatformInfo platformInfo)
	{
		platformInfo = new GameDef.PlatformInfo();

		platformInfo.platformId = LoginUtility.s_localAccId;
		platformInfo.platformUser = LoginUtility.s_localAccName;

		return true;
	}

	/// <summary>
	/// The current DateTime.Now.Ticks as a decimal string, followed by iterCount random characters.
	/// Pay asks for 4, with letters off.
	/// </summary>
	public static string MakeUniqueId(int iterCount, bool allowLetters)
	{
		string id = System.DateTime.Now.Ticks.ToString();

		id += MathCommon.CommonMath.GetIns().CreateBaseRandomCode(iterCount, allowLetters);

		Debug.LogWarning("生成唯一[" + id + "]");

		return id;
	}

	/// <summary>
	/// orderId is empty whenever the call returns false. On success the generated ID is sent in
	/// MsgOrderID and also returned to the caller.
	/// </summary>
	public static bool Pay(string productId, int platform, out string orderId)
	{
		orderId = string.Empty;

		if (s_isPaying)
		{
			return false;
		}

		orderId = MakeUniqueId(4, false);

		CTMsg tMsg = new CTMsg("MsgOrderID");
		tMsg.SetString("OrderId", orderId);
		tMsg.SetString("ProductId", productId);
		tMsg.SetInt("Platform", platform);
		CTMsgProc.Instance.SendTMsg(tMsg);

		return s_isPaying = true;
	}

	public static void Disconnect()
	{
		CTMsgProc.Instance.DisConnect();
	}
}
