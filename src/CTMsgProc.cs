/*
 * Routes each message the client receives from the server to the code that handles it, keyed by
 * the message's definition ID. ProcTMsg is the single entry point: it casts the ID to
 * ITMsgProc.EM_TMSGDEF and either handles the case inline or calls a private handler. Each handler
 * reads named fields out of the CTMsg, updates a manager such as CPlayer, CGuildMgr, CSkillMgr or
 * CArmyMgr, and then refreshes the matching window, but only if that window is already loaded. The
 * login cases form one chain: LoginRet connects to the gate, then MsgCheckSession,
 * CheckSessionAck, MsgEntryWorld or MsgReConn, CharEntryWorld with MsgClientInit, and finally
 * PostEnterGameEnd. Connect, disconnect and send come from the ITMsgProc base. The static ArmyID
 * and SkillID fix where each battle's enemy army and monster skills are stored.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Holds no per-message state of its own; everything a handler learns is pushed into other
/// singletons, into static UI fields, or into the user data handed to a UI load callback.
/// </summary>
public class CTMsgProc : ITMsgProc
{       
    public CTMsgProc()
    {
    } 
    /// <summary>
    /// Backing field for the lazily created singleton; it stays null until the first read of
    /// Instance and again after Destroy.
    /// </summary>
    static CTMsgProc m_Instance = null;

    /// <summary>
    /// Creates the instance on first read and returns the same object after that. Static callbacks
    /// such as TrySendToGate and the connect lambdas send through this property rather than through
    /// a captured reference.
    /// </summary>
    public static CTMsgProc Instance
    {
        get
        {
            if (m_Instance == null)
            {
                m_Instance = new CTMsgProc();
            }
            return m_Instance;
        }
    }

    /// <summary>
    /// Only drops the stored reference. The next read of Instance builds a fresh object, and that
    /// includes reads from connect callbacks that are still pending when Destroy runs.
    /// </summary>
    public static void Destroy()
    {
        m_Instance = null;
    }
	
    #region processMsg
    /// <summary>
    /// Members take the default values 0 to 3 in the order written: Failed is 0, NoCoin is 1,
    /// NoTimes is 2 and Suc is 3.
    /// </summary>
    enum ENUM_BuyMoneyAck
    {
        ENUM_BuyMoneyAck_Failed,
        ENUM_BuyMoneyAck_NoCoin,
        ENUM_BuyMoneyAck_NoTimes,
        ENUM_BuyMoneyAck_Suc,
    };

    void OnShowMessageBoxLogin(Object obj, object data)
    {
    }


    /// <summary>
    /// Starts at -1. OnTMsgBattleAsk copies it into a local at the start of each battle message.
    /// </summary>
    static int AccountID = -1;
    /// <summary>
    /// Completion callback for the connect by IP address. aos.isComplete reports whether the
    /// connection succeeded, and aos.m_data[0] carries the login or change message that was passed
    /// as the last argument of AsynConnect. On failure it only shows the server-disconnected box
    /// and makes no further attempt. On success it stores the account ID first and then sends
    /// MsgCheckSession with the session value, which matches the success branch of the DNS
    /// callbacks.
    /// </summary>
    public static void TrySendToGate(ITMsgProc.AsyncOpState aos)
    {
        // The cast assumes the first user-data item is a CTMsg. Every AsynConnect call in this
        // class that targets this callback passes objTMsg in that slot.
        CTMsg msg = (CTMsg)aos.m_data[0];
        if (aos.isComplete == false)
        {
            CUIMessageBoxMgr.Instance.ShowMsgBox(CUIMessage.EM_MessageType.NetworkError, CStringContainer.Instance.GetStringContent(CStringContainer.EMCONTENT.EMCONTENT_MsgBox_ServerDisconnected));
        }
        else
        {
            CAccount.Instance.m_AccountID = msg.GetInt("nAccountID");

            CTMsg tMsgActivate = new CTMsg("MsgCheckSession");
            tMsgActivate.SetInt("nSession", msg.GetInt("nSession"));
            Instance.SendTMsg(tMsgActivate);
        }
    }
    /// <summary>
    /// Fixed ID of the enemy army. OnTMsgBattleAsk fetches or creates the army under this ID and
    /// clears it, so all battles share one enemy army object, which is rebuilt on every battle
    /// message.
    /// </summary>
    public static int ArmyID = -100000;
    /// <summary>
    /// Starting value for the monster skill ID counter in OnTMsgBattleAsk. Changing it moves the
    /// whole range of IDs those skills take in CSkillMgr.
    /// </summary>
    public static int SkillID = -1;
    /// <summary>
    /// IDs that match no case leave the switch with nothing done. Most cases forward the message
    /// untouched to a handler, so the field names each handler reads are defined by the server
    /// message for that ID.
    /// </summary>
    public override void ProcTMsg(CTMsg objTMsg)
    {
        ITMsgProc.EM_TMSGDEF def = (ITMsgProc.EM_TMSGDEF)objTMsg.GetDefID();

        switch (def)
        {
            case ITMsgProc.EM_TMSGDEF.EM_TMSG_SynAccId:
                {
                    // Forwards the registration result fields to PlatformSdk.OnRegister exactly as
                    // they were received; this class keeps none of them.
                    PlatformSdk.OnRegister(objTMsg.GetInt("ret"),
                                            objTMsg.GetInt("RegType"),
                                            objTMsg.GetInt("AccId"),
                                            objTMsg.GetString("szName"),
                                            objTMsg.GetString("szPWD"));
                }
                break;
            case ITMsgProc.EM_TMSGDEF.EM_TMSG_LoginRet:
                {
                    // nResult 0 means success. The SDK learns the outcome before either branch
                    // runs, so it hears of failures as well as successes.
                    int nResult = objTMsg.GetInt("nResult");

                    PlatformSdk.OnLogin(nResult == 0,
                                        objTMsg.GetString("UserId"),
                                        objTMsg.GetString("UserName"),
                                        System.Convert.ToBoolean(objTMsg.GetInt("IsBind")));
                    if (nResult == 0)
                    {
                        //正常
                        GameObject goTemp = Resources.Load("Prefab/SavingObj") as GameObject;
                        // The SavingObj prefab is instantiated only on a successful login. The
                        // BindAccount case later removes and recreates such an object.
                        Object.Instantiate(goTemp);

                        // Drops the current connection before the gate connection below is opened,
                        // so the gate session does not run over the login link.
                        DisConnect();
                        
                        int nCount = objTMsg.GetInt("nCount");


                        bool bConn = false;
                        // A non-empty DNS field is tried first, by host name on DNSPort. The IP
                        // path using nIPs[0] and nPort is used directly when DNS is null or empty,
                        // or as the fallback when the DNS connection fails. That allows at most
                        // two attempts per login message.
                        string strDns = objTMsg.GetString("DNS");
                        if (!string.IsNullOrEmpty(strDns))
                        {
                            // The lambda captures objTMsg, so nAccountID, nSession and the
                            // fallback address are read from the login message when the connection
                            // finishes, not at this point.
                            AsynConnect(strDns, objTMsg.GetInt("DNSPort"), delegate(ITMsgProc.AsyncOpState aos)
                            {
                                //只要连的上我就认定没错，不然用IP接的时候就崩溃
                                bConn = aos.isComplete;

                                if (bConn == false)
                                {
                                    Debug.LogWarning("SHEL host is:" + objTMsg.GetInt("nIPs[0]"));
                                    // The fallback passes objTMsg as user data so that
                                    // TrySendToGate can read nAccountID and nSession from it. If
                                    // this second connection also fails, TrySendToGate shows the
                                    // disconnect box.
                                    Instance.AsynConnect(objTMsg.GetInt("nIPs[0]"), objTMsg.GetInt("nPort"), TrySendToGate, objTMsg);
                                }
                                else
                                {
                                    // The account ID is stored before MsgCheckSession goes out
                                    // because the CheckSessionAck case puts
                                    // CAccount.Instance.m_AccountID into its next request.
                                    CAccount.Instance.m_AccountID = objTMsg.GetInt("nAccountID");

                                    CTMsg tMsgActivate = new CTMsg("MsgCheckSession");
                                    tMsgActivate.SetInt("nSession", objTMsg.GetInt("nSession"));
                                    Instance.SendTMsg(tMsgActivate);
                                }
                            });
                        }
                        else
                        {
                            Instance.AsynConnect(objTMsg.GetInt("nIPs[0]"), objTMsg.GetInt("nPort"), TrySendToGate, objTMsg);
                        }
                    }
                    else
                    {
                        // On failure the connection is dropped before any box appears. The box
                        // depends on the code: 3 shows version mismatch, 1 shows wrong user info,
                        // and any other nonzero value, such as 2 or -1, shows the generic
                        // login-failed text.
                        DisConnect();
                        Debug.LogError("LoginRet ERROR! nResult:" + nResult);

                        if (nResult == 3)
                        {
                            CUIMessageBoxMgr.Instance.ShowCommonMsgBox(CStringContainer.Instance.GetStringContent(CStringContainer.EMCONTENT.EMCONTENT_MsgBox_VersionMismatch));
                        }
                        else if (nResult == 1)
                        {
                            CUIMessageBoxMgr.Instance.ShowCommonMsgBox(CStringContainer.Instance.GetStringContent(CStringContainer.EMCONTENT.EMCONTENT_MsgBox_ErrorUserInfo));
                        }
                        else
                        {
                            CUIMessageBoxMgr.Instance.ShowCommonMsgBox(CStringContainer.Instance.GetStringContent(CStringContainer.EMCONTENT.EMCONTENT_MsgBox_LoginFailed));
                        }
                    }
                }
                break;

			case ITMsgProc.EM_TMSGDEF.EM_TMSG_CheckSessionAck:
				// m_bReConn picks the next request: MsgEntryWorld for a normal entry, or MsgReConn
				// to resume. Both carry the account ID stored during the connect step.
				if (!CAccount.Instance.m_bReConn)
				{
					CTMsg tMsgEnterGame=new CTMsg("MsgEntryWorld");
					tMsgEnterGame.SetInt("nAccountID", CAccount.Instance.m_AccountID);
					SendTMsg(tMsgEnterGame);
				}
				else
				{
					CTMsg tMsgEnterGame=new CTMsg("MsgReConn");
					tMsgEnterGame.SetInt("nAccountID", CAccount.Instance.m_AccountID);
					SendTMsg(tMsgEnterGame);
					// The flag is cleared only after MsgReConn is sent, so the reconnect path runs
					// once and the next session ack takes the normal entry path.
					CAccount.Instance.m_bReConn=false;
				}
				break;

			// Repeats the gate connection of a successful LoginRet, including the DNS-first
			// attempt and the IP fallback. It skips the SDK call, the SavingObj prefab and the
			// warning log. Any change to the connect sequence there needs the same change here.
			case ITMsgProc.EM_TMSGDEF.EM_TMSG_ChgHel:
				{
					DisConnect();

					int nCount = objTMsg.GetInt("nCount");

					bool bConn = false;
					string strDns = objTMsg.GetString("DNS");
					if (!string.IsNullOrEmpty(strDns))
					{
						AsynConnect(strDns, objTMsg.GetInt("DNSPort"), delegate(ITMsgProc.AsyncOpState aos)
						{
							//只要连的上我就认定没错，不然用IP接的时候就崩溃
							bConn = aos.isComplete;

							if (bConn == false)
							{
								Instance.AsynConnect(objTMsg.GetInt("nIPs[0]"), objTMsg.GetInt("nPort"), TrySendToGate, objTMsg);
							}
							else
							{
								CAccount.Instance.m_AccountID = objTMsg.GetInt("nAccountID");

								CTMsg tMsgActivate = new CTMsg("MsgCheckSession");
								tMsgActivate.SetInt("nSession", objTMsg.GetInt("nSession"));
								Instance.SendTMsg(tMsgActivate);
							}
						});
					}
					else
					{
						Instance.AsynConnect(objTMsg.GetInt("nIPs[0]"), objTMsg.GetInt("nPort"), TrySendToGate, objTMsg);
					}

				}
				break;

            case ITMsgProc.EM_TMSGDEF.EM_TMSG_EntryWorldRet:
                {
                    // Only result 3 continues, into the character creation scene. Every other
                    // value, 0 included, drops the connection and shows the login-failed box.
                    if (objTMsg.GetInt("nResult") == 3)
                    {
                        //角色界面
                        CSceneMgr.Instance.LoadScene("SG_CreateChar");
                    }
                    else
                    {
                        DisConnect();

                        Debug.LogError("EM_TMSG_EntryWorldRet failed!");
                        CUIMessageBoxMgr.Instance.ShowCommonMsgBox(CStringContainer.Instance.GetStringContent(CStringContainer.EMCONTENT.EMCONTENT_MsgBox_LoginFailed));
                    }
                }
                break;

            case ITMsgProc.EM_TMSGDEF.EM_TMSG_CreateCharAck:
                {
                    // nResult 3 keeps the connection and cancels the wait before showing the
                    // duplicate-character box. nResult 1 does nothing here. Any other value
                    // disconnects and shows the network-error box.
                    if (objTMsg.GetInt("nResult") == 3)
                    {
                        UIWaitMgr.Cancel();
                        CUIMessageBoxMgr.Instance.ShowCommonMsgBox(CStringContainer.Instance.GetStringContent(CStringContainer.EMCONTENT.EMCONTENT_MsgBox_DuplicationChar));
                    }
                    else if (objTMsg.GetInt("nResult") != 1)
                    {
                        DisConnect();
                        CUIMessageBoxMgr.Instance.ShowCommonMsgBox(CStringContainer.Instance.GetStringContent(CStringContainer.EMCONTENT.EMCONTENT_MsgBox_NetworkError));
                    }
                }
                break;

            case ITMsgProc.EM_TMSGDEF.EM_TMSG_CharEntryWorld:
                {
                    // The constructed CPlayer is not kept in a local. Later handlers, such as the
                    // GM check in PostEnterGameEnd, read the player through CPlayer.Instance.
                    new CPlayer(objTMsg.GetInt("CharID"));
                    {
                        //Some Init situation
                        CTMsg tMsg = new CTMsg("MsgClientInit");
                        Instance.SendTMsg(tMsg);
                    }
                }
                break;
            case ITMsgProc.EM_TMSGDEF.EM_TMSG_MsgPostEnterGameEnd:
                {
                    // The wait is cancelled before the GM check, so both the GM and the normal
                    // path end with no wait showing.
                    UIWaitMgr.Cancel();
                    if (CPlayer.Instance.m_info.bIsGM)
                    {
                        CSceneMgr.Instance.LoadScene("SG_GMTool");
                        // A GM account loads the GM tool scene and leaves the case at once. It
                        // skips the ad window and OnTMsgPostEnterGameEnd, so the bag InitSucc call
                        // and the SDK role submit do not run for GMs.
                        break;
                    }

                    // EnforceOpenUI returns the ad window object, which is typed straight away and
                    // given the game ad text in sign-in mode, before the post-entry steps run.
                    CUIADTip AD = CUIManager.Instance.EnforceOpenUI<CUIADTip>(CClientPreload_UI.UIIdentity.UIIdentity_UIAd);
                    AD.SetADdes(GameDef.gameAD, CUIADTip.ADmode.SignInAD);

                    OnTMsgPostEnterGameEnd(objTMsg);
                }
                break;
            case ITMsgProc.EM_TMSGDEF.EM_TMSG_BindAccount:
                {
                    UIWaitMgr.Cancel();
                    // -1 shows the unknown-error box and 0 shows the duplicate-account box. Any
                    // other value counts as success.
                    int nRet = objTMsg.GetInt("Result");
                    if (nRet == -1)
                    {
                        CUIMessageBoxMgr.Instance.ShowCommonMsgBox(CStringContainer.EMCONTENT.EMCONTENT_MsgBox_OprUnknownError);
                    }
                    else if (nRet == 0)
                    {
                        //账号已经存在
                        CUIMessageBoxMgr.Instance.ShowCommonMsgBox(CStringContainer.EMCONTENT.EMCONTENT_MsgBox_DuplicationUser);
                    }
                    else
                    {
                        // A successful bind sets the binding flag, stores the bound name and
                        // password in the auto-login info with cookie set to 3, rebuilds the
                        // SavingObj object, and then shows the bind box.
                        CUILogin.s_isBinding = true;
                        LoginUtility.s_userAutoInfo.cookie = 3;
                        LoginUtility.s_userAutoInfo.account = objTMsg.GetString("szName");
                        LoginUtility.s_userAutoInfo.userPsw = objTMsg.GetString("szPWD");

                        GameObject goTemp = GameObject.Find("SavingObj");
                        // The existing object found by name is destroyed immediately, not at the
                        // end of the frame, before a new copy of the prefab is instantiated just
                        // below.
                        GameObject.DestroyImmediate(goTemp);

                        goTemp = Resources.Load("Prefab/SavingObj") as GameObject;
                        Object.Instantiate(goTemp);

                        CUIMessageBoxMgr.Instance.ShowMsgBox(CUIMessage.EM_MessageType.BindAccount);
                    }
                }
                break;
            case ITMsgProc.EM_TMSGDEF.EM_TMSG_CommonAck:
                {
                    // The type is read twice: once here, and again inside OnTMsgCommonAck, which
                    // does all the work for every type, QuestDone included.
                    ENUM_CommonRetAck ret = (ENUM_CommonRetAck)objTMsg.GetInt("type");
                    if (ret == ENUM_CommonRetAck.ENUM_CommonRetAck_QuestDone)
                    {
                        int ackn = objTMsg.GetInt("ackn[0]");
                    }

                    OnTMsgCommonAck(objTMsg);
                }
                break;
            case ITMsgProc.EM_TMSGDEF.EM_TMSG_SyncQuestInfo:
                {
                    OnTMsgSyncQuestInfo(objTMsg);
                }
                break;
            case ITMsgProc.EM_TMSGDEF.EM_TMSG_SyncQuestSucc:
                {
                    OnTMsgSyncQuestSucc(objTMsg);
                }
                break;
            case ITMsgProc.EM_TMSGDEF.EM_TMSG_SyncQuestBroken:
                {
                    OnTMsgSyncQuestBroken(objTMsg);
                }
                break;
            case ITMsgProc.EM_TMSGDEF.EM_TMSG_MsgValue:
                {
                    // MsgValue packs several notifications into one message. Type chooses the
                    // meaning, and Value carries a return code, an ENUM_GuildRaid value, or a
                    // flag, depending on that type.
                    ENUM_ResultType resType = (ENUM_ResultType)objTMsg.GetInt("Type");
                    switch (resType)
                    {
                        case ENUM_ResultType.ENUM_ResultType_ReturnCode:
                            {
                                int returnCode = objTMsg.GetInt("Value");
                                // For a ReturnCode type the raw Value goes to
                                // CReturnCode.AnalyseCode with nothing else done here.
                                CReturnCode.Instance.AnalyseCode(returnCode);
                            }
                            break;
                        case ENUM_ResultType.ENUM_ResultType_RaidReq:   //团队任务通知
                            {
                                ENUM_GuildRaid guildRaid = (ENUM_GuildRaid)objTMsg.GetInt("Value");
                                switch (guildRaid)
                                {
                                    case ENUM_GuildRaid.ENUM_GuildRaid_Lock:   //团队任务锁住
                                        {
                                            UIWaitMgr.Cancel();
                                            // The lock is applied only when the guild hunt window
                                            // is loaded and visible. A hidden or unloaded window
                                            // is not told, though the wait is cancelled either
                                            // way.
                                            CUIBase guildHunder = CUIManager.Instance.GetUI(CClientPreload_UI.UIIdentity.UIIdentity_UIGuildHG);
                                            if (guildHunder != null && guildHunder.GetVisiable())
                                            {
                                                CUIGuildHunder _guildHunder = guildHunder.GetObj().GetComponent<CUIGuildHunder>();
                                                _guildHunder.TempLock();
                                            }
                                        }
                                        break;
                                    case ENUM_GuildRaid.ENUM_GuildRaid_ClearRaid:  //清空团队任务
                                        {
                                            // The local raid list is cleared first. A MsgValue
                                            // request then goes back with the same Type, RaidReq,
                                            // and Value SynRaidReq, asking the server for fresh
                                            // raid data.
                                            CGuildRaid.Instance.ClearUp();
                                            CTMsg tMsg = new CTMsg((int)ITMsgProc.EM_TMSGDEF.EM_TMSG_MsgValue);
                                            tMsg.SetInt("Type", (int)resType);
                                            tMsg.SetInt("Value", (int)ITMsgProc.ENUM_GuildRaid.ENUM_GuildRaid_SynRaidReq);
                                            Instance.SendTMsg(tMsg);
                                        }
                                        break;
                                    case ENUM_GuildRaid.ENUM_GuildRaid_ClearRaidDrop:  //请空团队战利品
                                        {
                                            // Same pattern for raid loot: clear the local drop
                                            // list, then send a MsgValue request whose Value is
                                            // SynRaidDropReq.
                                            CGuildDropItem.Instance.ClearUp();
                                            CTMsg tMsg = new CTMsg((int)ITMsgProc.EM_TMSGDEF.EM_TMSG_MsgValue);
                                            tMsg.SetInt("Type", (int)resType);
                                            tMsg.SetInt("Value", (int)ITMsgProc.ENUM_GuildRaid.ENUM_GuildRaid_SynRaidDropReq);
                                            Instance.SendTMsg(tMsg);
                                        }
                                        break;
                                }
                            }
                            break;
                        case ENUM_ResultType.ENUM_ResultType_RaidDropRoll:
                            {
                            }
                            break;
                        case ENUM_ResultType.ENUM_ResultType_GuildRaid:
                            {
                                int raid = objTMsg.GetInt("Value");
                                // Value 0 runs the same lock steps as ENUM_GuildRaid_Lock above.
                                // Any nonzero Value is ignored.
                                if (raid == 0)
                                {
                                    UIWaitMgr.Cancel();
                                    CUIBase guildHunder = CUIManager.Instance.GetUI(CClientPreload_UI.UIIdentity.UIIdentity_UIGuildHG);
                                    if (guildHunder != null && guildHunder.GetVisiable())
                                    {
                                        CUIGuildHunder _guildHunder = guildHunder.GetObj().GetComponent<CUIGuildHunder>();
                                        _guildHunder.TempLock();
                                    }
                                }
                            }
                            break;
                        case ENUM_ResultType.ENUM_ResultType_UnlockReq: //开锁
                            {
                            }
                            break;
                    }
                }
                break;
            case ITMsgProc.EM_TMSGDEF.EM_TMSG_QuestVarChg:
                {
                    OnTMsgQuestVarChg(objTMsg);
                }
                break;
            case ITMsgProc.EM_TMSGDEF.EM_TMSG_ReceiveQuest:
                {
                    OnTMsgReceiveQuest(objTMsg);
                }
                break;
            case ITMsgProc.EM_TMSGDEF.EM_TMSG_SynSAtomBuff:
                {
                    OnTMsgSynSAtomBuff(objTMsg);
                }
                break;
            case ITMsgProc.EM_TMSGDEF.EM_TMSG_AckTalking:
                {
                    OnTMsgAckTalking(objTMsg);
                }
                break;
            case ITMsgProc.EM_TMSGDEF.EM_TMSG_SyncBaseInfo:
                {
                    OnTMsgSyncBaseInfo(objTMsg);
                }
                break;
            case ITMsgProc.EM_TMSGDEF.EM_TMSG_CoolDown:
                {
                    OnTMsgCoolDown(objTMsg);
                }
                break;
            case ITMsgProc.EM_TMSGDEF.EM_TMSG_FlyText:
                {
                    OnTMsgFlyText(objTMsg);
                }
                break;
            case ITMsgProc.EM_TMSGDEF.EM_TMSG_SyncHelpVar:
                {
                    OnTMsgHelpVar(objTMsg);
                }
                break;

            case ITMsgProc.EM_TMSGDEF.EM_TMSG_SynBuildInAttr:
                {
                    OnTMsgSynBuildInAttr(objTMsg);
                }
                break;

            case ITMsgProc.EM_TMSGDEF.EM_TMSG_SyncChannel:
                {
                    OnTMsgSyncChannel(objTMsg);
                }
                break;
            case ITMsgProc.EM_TMSGDEF.EM_TMSG_Chat:
                {
                    OnTMsgChat(objTMsg);
                }
                break;
            case ITMsgProc.EM_TMSGDEF.EM_TMSG_OrderIDAck:
                {
                    OnOrderIDAck(objTMsg);
                }
                break;
            case ITMsgProc.EM_TMSGDEF.EM_TMSG_EquipAck:
                {
                    OnTMsgEquipAck(objTMsg);
                }
                break;
            case ITMsgProc.EM_TMSGDEF.EM_TMSG_UnEquipAck:
                {
                    OnTMsgUnEquipAck(objTMsg);
                }
                break;
            case ITMsgProc.EM_TMSGDEF.EM_TMSG_FightWinRes:
                {
                    OnTMsgFightWinRes(objTMsg);
                }
                break;

            case ITMsgProc.EM_TMSGDEF.EM_TMSG_MsgRecruitAck:
                {
                    OnTMsgRecruitAck(objTMsg);
                }
                break;
            case ITMsgProc.EM_TMSGDEF.EM_TMSG_MsgSynSkill:
                {
                    OnTMsgSynSkill(objTMsg);
                }
                break;
            case ITMsgProc.EM_TMSGDEF.EM_TMSG_BattleAsk:
                {
                    OnTMsgBattleAsk(objTMsg);
                }
                break;
            case ITMsgProc.EM_TMSGDEF.EM_TMSG_EquipStrengthAck:
                {
                    OnTMsgEquipStrengthAck(objTMsg);
                }
                break;
            case ITMsgProc.EM_TMSGDEF.EM_TMSG_ShopInfoRes:
                {
                    OnTMsgShopInfo(objTMsg);
                }
                break;
            case ITMsgProc.EM_TMSGDEF.EM_TMSG_SweepAck:
                {
                    OnTMsgSweepAck(objTMsg);
                }
                break;

            case ITMsgProc.EM_TMSGDEF.EM_TMSG_MsgSellBagItemAck:
                {
                    OnTMsgSellBagObjAck(objTMsg);
                }
                break;
            case ITMsgProc.EM_TMSGDEF.EM_TMSG_SynMails:
                {
                    // Mail sync goes straight to the mailbox singleton, which parses the message
                    // itself.
                    CMailBox.GetInstance().ProcMailFromMsg(objTMsg);
                }
                break;
            case ITMsgProc.EM_TMSGDEF.EM_TMSG_VipDetailRes:
                {
                    OnTMsgVipDetail(objTMsg);
                }
                break;
            case ITMsgProc.EM_TMSGDEF.EM_TMSG_VipRewardPickRes:
                {
                    OnTMsgVipRewardPick(objTMsg);
                }
                break;
            case ITMsgProc.EM_TMSGDEF.EM_TMSG_SynRankList:
                {
                    OnTMsgSynRankList(objTMsg);
                }
                break;
            case ITMsgProc.EM_TMSGDEF.EM_TMSG_DuelRecord:
                {
                    OnTMsgDuelRecord(objTMsg);
                }
                break;
            case ITMsgProc.EM_TMSGDEF.EM_TMSG_QuickBuyRes:
                {
                    OnTMsgQuickBuyRes(objTMsg);
                }
                break;
            case ITMsgProc.EM_TMSGDEF.EM_TMSG_SignDetailRes:
                {
                    OnTMsgSignDetail(objTMsg);
                }
                break;
            case ITMsgProc.EM_TMSGDEF.EM_TMSG_SignInRes:
                {
                    OnTMsgSignIn(objTMsg);
                }
                break;
            case ITMsgProc.EM_TMSGDEF.EM_TMSG_PlayerSkillLvUpRes:
                {
                    OnTMsgPlayerSkillLvUpRes(objTMsg);
                }
                break;
            case ITMsgProc.EM_TMSGDEF.EM_TMSG_PlayerSkillToggleRes:
                {
                    OnTMsgPlayerSkillToggleRes(objTMsg);
                }
                break;
            case ITMsgProc.EM_TMSGDEF.EM_TMsg_PlayerSkillListRes:
                {
                    OnTMsgPlayerSkillListRes(objTMsg);
                }
                break;
            case ITMsgProc.EM_TMSGDEF.EM_TMSG_ShowBoxReward:
                {
                    OnTMsgShowBoxReward(objTMsg);
                }
                break;
            case ITMsgProc.EM_TMSGDEF.EM_TMSG_ShowCharReward:
                {
                    OnTMsgShowCharReward(objTMsg);
                }
                break;
            case ITMsgProc.EM_TMSGDEF.EM_TMSG_PvPShopInfoRes:
                {
                    OnTMsgPvPShopInfoReq(objTMsg);
                }
                break;
            case ITMsgProc.EM_TMSGDEF.EM_TMSG_MsgSynMirroring:
                {
                    OnTMsgSynMirroring(objTMsg);
                }
                break;
            case ITMsgProc.EM_TMSGDEF.EM_TMSG_DuelEvent:
                {
                    OnTMsgDuelEventBattleStart(objTMsg);
                }
                break;
            case ITMsgProc.EM_TMSGDEF.EM_TMSG_DuelGuildRankList:
                {
                    OnTMsgDuelGuildRankList(objTMsg);
                }
                break;
            case ITMsgProc.EM_TMSGDEF.EM_TMSG_DuelGuildRecordList:
                {
                    OnTMsgDuelGuildRecordList(objTMsg);
                }
                break;
            case ITMsgProc.EM_TMSGDEF.EM_TMSG_SynGuildInfo:   //公会信息同步
                {
                    OnTMsgSynGuildInfo(objTMsg);
                }
                break;
            case ITMsgProc.EM_TMSGDEF.EM_TMSG_SynMemberInfo: //公会成员信息同步
                {
                    OnTMsgSynMemberInfo(objTMsg);
                }
                break;
            case ITMsgProc.EM_TMSGDEF.EM_TMSG_DuelGuildEnemyInfo: //公会对手信息
                {
                    OnTMSGDuelGuildEnemyInfo(objTMsg);
                }
                break;
            case ITMsgProc.EM_TMSGDEF.EM_TMSG_SynLogToClient: //日志通知
                {
                    OnTMsgSynLogInfo(objTMsg);
                }
                break;
            case ITMsgProc.EM_TMSGDEF.EM_TMSG_MsgSynRaid:  //同步任务
                {
                    // Raid and loot sync messages are parsed by CGuildRaid and CGuildDropItem.
                    // They fill the lists that the clear cases above empty.
                    CGuildRaid.Instance.Refresh(objTMsg);
                }
                break;
            case ITMsgProc.EM_TMSGDEF.EM_TMSG_MsgSynRaidDrop: //同步战利品
                {
                    CGuildDropItem.Instance.Refresh(objTMsg);
                }
                break;
            case ITMsgProc.EM_TMSGDEF.EM_TMSG_ActivityBuyInfoRes: //限时抢购_状态同步
                {
                    OnTMsgActivityBuyInfoRes(objTMsg);
                }
                break;
            case ITMsgProc.EM_TMSGDEF.EM_TMSG_ActivityBuyItemRes: //限时抢购_购买结果
                {
                    OnTMsgActivityBuyItemRes(objTMsg);
                }
                break;
            case ITMsgProc.EM_TMSGDEF.EM_TMSG_MsgRollDropItem:  //掷骰子
                {
                    int raidID = objTMsg.GetInt("RaidDesID");
                    int itemID = objTMsg.GetInt("ItemID");
                    int roll = objTMsg.GetInt("Roll");
                    // The roll box receives raidID, itemID and roll as a three-element int array,
                    // in that order. The receiving window depends on that order.
                    CUIMessageBoxMgr.Instance.ShowMsgBox(CUIMessage.EM_MessageType.RaidDropRoll, null, null, CUIMessage.EM_MessageIncomeType.Default, CUIMessage.EM_MessageCostType.Default, new int[3] {raidID,itemID,roll });
                }
                break;
            case ITMsgProc.EM_TMSGDEF.EM_TMsg_ActivityListRes:    //限时抢购_功能开启
                {
                    OnTMsgActivityListRes(objTMsg);
                }
                break;
            case ITMsgProc.EM_TMSGDEF.EM_TMSG_ActivityTigerUseRes:
                {
                    OnTMsgActivityTigerUseRes(objTMsg);
                }
                break;

        }
    }

    /// <summary>
    /// Builds the enemy side of a battle from a server request and then starts or previews the
    /// battle. It reuses and clears the army stored under ArmyID and installs the enemy lord
    /// skills. Then, for each corps entry, it reads the general and soldier stats plus the corps'
    /// own skills. Non-PVE types record the preview data by position. Types other than Review
    /// register a monster character with negative skill IDs in the army. Last, it stores the battle
    /// type and branches by type into a scene load, a ready-for-war window or a preview window.
    /// </summary>
    void OnTMsgBattleAsk(CTMsg objTMsg)
    {
        ENUM_BattleType emType = (ENUM_BattleType)objTMsg.GetInt("Type");
        int nCount = objTMsg.GetInt("nCount");
        int nBattleScore = objTMsg.GetInt("Combat");

        CArmy army = CArmyMgr.Instance.GetArmy(ArmyID);
        if (army == null)
        {
            army = new CArmy(ArmyID);
            CArmyMgr.Instance.AddArmy(army);
        }
        else
        {
            // Clearing the existing army, instead of making a new one, keeps the single army
            // stored under ArmyID. No characters from the previous battle survive into this one.
            army.Clear();
        }


        // The enemy's lord skills, installed for the battle (none clears the last battle's).
        int nBufCount = objTMsg.GetInt("SkillCount");
        int[] skillIDs = new int[nBufCount];
        int[] skillLvs = new int[nBufCount];
        for (int i = 0; i < nBufCount; i++)
        {
            skillIDs[i] = objTMsg.GetInt("SkillID[" + i + "]");
            skillLvs[i] = objTMsg.GetInt("SkillLV[" + i + "]");
            Debug.Log("Monster Skill[" + skillIDs[i] + "] = " + skillLvs[i]);
        }
        CEnemySkillMgr.Instance.InitSkillInfo(skillIDs, skillLvs, nBufCount);
        

        // Monster skills get IDs counting down from SkillID (-1, -2, -3, ...), so they stay apart
        // from positive server skill IDs. The counter restarts at SkillID on every battle message,
        // so an earlier battle's skill under the same ID is dropped first.
        int skID = SkillID; 
        int acID = AccountID;        
        // Twenty slots indexed by the corps position, not by arrival order. A position outside 0
        // to 19 throws IndexOutOfRangeException in every type other than PVE, the only type that
        // does not index this array. Slots with no corps keep default ST_HeroInfo values.
        CUIPVPPreview.ST_HeroInfo[] corps = new CUIPVPPreview.ST_HeroInfo[20];
        for (int i = 0; i < corps.Length; i++)
        {
            corps[i] = new CUIPVPPreview.ST_HeroInfo();
        }
        
        // nCount 0 leaves the army empty and every preview slot at its default, but the type
        // branches below still run.
        for (int i = 0; i < nCount; i++)
        {
            int nMonterID = objTMsg.GetInt("Corps[" + i + "].Char");
            int nPos = objTMsg.GetInt("Corps[" + i + "].Pos");
            int nGeneralID = objTMsg.GetInt("Corps[" + i + "].GeneralID");
            int nSoldierID = objTMsg.GetInt("Corps[" + i + "].SoldierID");
            int nLev = objTMsg.GetInt("Corps[" + i + "].GLv");
            int nHP = objTMsg.GetInt("Corps[" + i + "].GHp");
            int nATK = objTMsg.GetInt("Corps[" + i + "].GAtk");
            int nDEF = objTMsg.GetInt("Corps[" + i + "].GDef");
            int nSHP = objTMsg.GetInt("Corps[" + i + "].SHp");
            int nSATK = objTMsg.GetInt("Corps[" + i + "].SAtk");
            int nSDEF = objTMsg.GetInt("Corps[" + i + "].SDef");
            int nSNUM = objTMsg.GetInt("Corps[" + i + "].SNum");
            Debug.Log("OnTMsgBattleAsk::Corp[" + nPos + "].MonsterID = " + nMonterID);

            // Each corps carries its own skill count and lists. They are read for every battle
            // type, even Review, which never installs them.
            int nMonsterSkillCount = objTMsg.GetInt("Corps[" + i + "].SkillCount");
            int[] monsterSkillIDs = new int[nMonsterSkillCount];
            int[] monsterSkillLvs = new int[nMonsterSkillCount];
            for (int j = 0; j < nMonsterSkillCount; j++)
            {
                monsterSkillIDs[j] = objTMsg.GetInt("Corps[" + i + "].SkillID[" + j + "]");
                monsterSkillLvs[j] = objTMsg.GetInt("Corps[" + i + "].SkillLV[" + j + "]");
            } 

            // PVE never opens a ready or preview window, so only the other types copy the general
            // table ID, level and soldier ID into the slot at nPos.
            if (emType != ENUM_BattleType.ENUM_BattleType_PVE)
            {
                corps[nPos].nTBID = nGeneralID;
                corps[nPos].nLev = nLev;
                corps[nPos].nCurSoldierID = nSoldierID;
            }

            // Review only shows a preview. For it, no character, skill or army entry is created.
            if (emType != ENUM_BattleType.ENUM_BattleType_Review)
            {
                // The data starts from the general's table ID and level. Its ID is then replaced
                // with the corps Char value, which is the ID the army and the character manager
                // use.
                CCharactorBaseData pCharData = new CCharactorBaseData(nGeneralID, nLev);
                pCharData.nID = nMonterID;
                pCharData.nCharactorType = (int)CCharactorBaseData.CHAR_TYPE.CHAR_MONSTER;
                pCharData.nCurSoldier = nSoldierID;
                CTBLInfo.ST_General data = CTBLInfo.Inst.GetGeneralInfo(nGeneralID);
                for (int j = 0; j < nMonsterSkillCount; j++)
                {
                    
                    // skID carries over from one corps to the next within one message. With
                    // SkillID at -1, a first corps with two skills gets -1 and -2, and a second
                    // corps with three skills gets -3, -4 and -5.
                    CSkill pSkill = new CSkill(skID, monsterSkillIDs[j], monsterSkillLvs[j]);
                    pCharData.m_listSkill.Add(skID);
                    if (CSkillMgr.Instance.GetSkill(skID) != null)
                    {
                        CSkillMgr.Instance.DelSkill(skID);
                    }
                    CSkillMgr.Instance.AddSkill(pSkill);
                    skID--;
                }
                
                // The server-sent general and soldier stats go in after the skill IDs are
                // attached, and the character is registered with the character manager only after
                // that.
                pCharData.RefreshFinalStaticPro(nHP, nATK, nDEF, nSHP, nSATK, nSDEF, nSNUM);
                CCharactorMgr.Instance.AddChar(pCharData);
                
                // The character is placed at its corps position in the army and also added to the
                // army's collected character list.
                army.SetCharID(pCharData.nID, nPos, 0);

                army.AddCollectCharID(pCharData.nID);
            }
        }

        // The battle type is stored before any scene load below, so the battle scene can read it
        // when it starts.
        BattleTest.emBattleType = emType;

        UIWaitMgr.Cancel();

        CSGMediaPlayer.Instance.PlaySoundMulti(CSGMediaPlayer.AudioID.BattleStart);

        // PVE stores the level ID and, when the level table has an entry, that level's map name,
        // and then loads the battle scene directly. A missing level entry leaves lastBGName at its
        // previous value.
        if (emType == ENUM_BattleType.ENUM_BattleType_PVE)
        {
            UIWaitMgr.Cancel();
            int nLevel = objTMsg.GetInt("LevelID");
            CMNGlobalUpdate.BattleValueEx.CurrLevel = nLevel;
            CTBLInfo.LevelInfo level = CTBLInfo.Inst.GetLevelInfo(nLevel);
            if (level != null)
                BattleTest.lastBGName = level.strMapName;
            CSceneMgr.Instance.LoadScene("BattleTest");
        }
        else if (emType == ENUM_BattleType.ENUM_BattleType_PVP || emType == ENUM_BattleType.ENUM_BattleType_PVPGuild)
        {
            // The opponent IDs are stored on BattleTest whatever their values. The ready window
            // opens only when both are positive; a zero or negative ID stores the IDs but opens no
            // window.
            int accountId = objTMsg.GetInt("PlayerID");
            int armyId = objTMsg.GetInt("ArmyID");
            BattleTest.nPVPPlayerID = accountId;
            BattleTest.nPVPArmyID = armyId;

            Debug.LogWarning("ENUM_BattleType_PVP  " + accountId + "   " + armyId);

            if (accountId > 0 && armyId > 0)
            {
                EnemyInfo enemyInfo = new EnemyInfo();
                enemyInfo.HeroCopyfrome(corps);
                enemyInfo.Combat = nBattleScore;
                CUIManager.Instance.EnforceOpenUI(CClientPreload_UI.UIIdentity.UIIdentity_UIReadyWarPVP, new XTLoadTask.OnComplate(SynRefreshPvP), enemyInfo);
            }
        }
        else if (emType == ENUM_BattleType.ENUM_BattleType_Trials)
        {
            int accountId = objTMsg.GetInt("PlayerID");
            int armyId = objTMsg.GetInt("ArmyID");
            Debug.LogWarning("ENUM_BattleType_Trials  " + accountId + "   " + armyId);

            // If either ID is 0, no window opens. A MsgFightWinReq for Trials with Res 1 is sent
            // at once instead, so the trial result is reported without a fight screen.
            if (accountId == 0 || armyId == 0)
            {
                CTMsg tMsg = new CTMsg("MsgFightWinReq");
                tMsg.SetInt("type", (int)ITMsgProc.ENUM_BattleType.ENUM_BattleType_Trials);
                tMsg.SetInt("Res", 1);
                Instance.SendTMsg(tMsg);
            }
            else
            {
                EnemyInfo enemyInfo = new EnemyInfo();
                enemyInfo.strName = objTMsg.GetString("szName");
                enemyInfo.HeroCopyfrome(corps);
                enemyInfo.Combat = nBattleScore;
                CUIManager.Instance.EnforceOpenUI(CClientPreload_UI.UIIdentity.UIIdentity_UIReadyWarTrials, new XTLoadTask.OnComplate(SynRefreshTrials), enemyInfo);
            }
        }
        else if (emType == ENUM_BattleType.ENUM_BattleType_GuildRaid)
        {
            int level = objTMsg.GetInt("LevelID");
            // The raid level goes into the global battle values before the ready window opens, and
            // the ready window receives a copy of the enemy corps.
            CMNGlobalUpdate.BattleValueEx.CurrGuildRaid = level;
            EnemyInfo enemyInfo = new EnemyInfo();
            enemyInfo.HeroCopyfrome(corps);
            enemyInfo.Combat = nBattleScore;
            CUIManager.Instance.EnforceOpenUI(CClientPreload_UI.UIIdentity.UIIdentity_UIReadyWarGuildRaid, new XTLoadTask.OnComplate(SynRefreshGuildRaid), enemyInfo);
        }
        else if (emType == ENUM_BattleType.ENUM_BattleType_Review)
        {
            // Review passes the raw 20-slot corps array itself as the load data, not an EnemyInfo
            // copy.
            CUIManager.Instance.EnforceOpenUI(CClientPreload_UI.UIIdentity.UIIdentity_UIPVPPreview, new XTLoadTask.OnComplate(OnLoadPVPPreviewCompelete), corps);
        }
        else if (emType == ENUM_BattleType.ENUM_BattleType_Activity)   //限时抢购
        {
            EnemyInfo enemyInfo = new EnemyInfo();
            enemyInfo.HeroCopyfrome(corps);
            enemyInfo.Combat = nBattleScore;
            CUIManager.Instance.EnforceOpenUI(CClientPreload_UI.UIIdentity.UIIdentity_UIReadyWarActiv, new XTLoadTask.OnComplate(SynRefreshActiv), enemyInfo);  
        }
    }
    /// <summary>
    /// Carries the enemy's preview slots, combat value and, for Trials, name to a ready-for-war
    /// window through EnforceOpenUI user data. In the code here, nPlayerID and nArmyID are never
    /// assigned, and strName stays empty for every type but Trials.
    /// </summary>
    public class EnemyInfo
    {
        public int nPlayerID;
        public int nArmyID;
        public int Combat;
        public string strName = string.Empty;
        public CUIPVPPreview.ST_HeroInfo[] corps;
        public EnemyInfo()
        {
        }
        /// <summary>
        /// Builds a new array of the same length, 20 when called from OnTMsgBattleAsk, with a new
        /// entry per slot holding the three fields. A null argument throws when its Length is read.
        /// </summary>
        public void HeroCopyfrome(CUIPVPPreview.ST_HeroInfo[] data)
        {
            corps = new CUIPVPPreview.ST_HeroInfo[data.Length];
            for (int i = 0; i < corps.Length; ++i)
            {
                corps[i] = new CUIPVPPreview.ST_HeroInfo();
                corps[i].nTBID = data[i].nTBID;
                corps[i].nLev = data[i].nLev;
                corps[i].nCurSoldierID = data[i].nCurSoldierID;
            }
        }
    }
    public class CLoadReqQuestComplete : ILoadReq
    {
        public int m_nQuestId;
        public CLoadReqQuestComplete()
        {
        }
        /// <summary>
        /// Casts both arguments; an InvalidCastException follows if obj is not a GameObject or data
        /// is not this request type.
        /// </summary>
        public void OnLoadComplete(Object obj, object data)
        {
            GameObject go = (GameObject)obj;
            CLoadReqQuestComplete req = (CLoadReqQuestComplete)data;
        }
    }
    public class CLoadReq_UITalkingBoard : ILoadReq
    {
        public object msgData;
        public int scriptId;
        public CLoadReq_UITalkingBoard()
        {
        }
        public void OnLoadComplete(Object obj, object data)
        {
        }
    }
    /// <summary>
    /// Load-complete callback for the Trials ready window. obj is the loaded window object and data
    /// is the EnemyInfo given to EnforceOpenUI. Each null or missing-component check ends the call
    /// silently. The order is status change, then the enemy name, then the army slots.
    /// </summary>
    void SynRefreshTrials(Object obj, object data)
    {
        if (obj != null)
        {
            GameObject tmpObj = obj as GameObject;
            if (tmpObj != null)
            {
                CUIReadyWarTrials tmpUI = tmpObj.GetComponent<CUIReadyWarTrials>();
                if (tmpUI != null)
                {
                    tmpUI.ChangeUIStatus();
                    EnemyInfo enemy = (EnemyInfo)data;
                    tmpUI.SetBattleName(enemy.strName);
                    tmpUI.RefreshArmy(enemy.corps);
                }
            }
        }
    }
    /// <summary>
    /// Same callback shape for the PVP ready window. It sets only the status and the army slots and
    /// leaves the name out.
    /// </summary>
    void SynRefreshPvP(Object obj, object data)
    {
        if (obj != null)
        {
            GameObject tmpObj = obj as GameObject;
            if (tmpObj != null)
            {
                CUIReadyWarPvP tmpUI = tmpObj.GetComponent<CUIReadyWarPvP>();
                if (tmpUI != null)
                {
                    tmpUI.ChangeUIStatus();
                    EnemyInfo enemy = (EnemyInfo)data;
                    tmpUI.RefreshArmy(enemy.corps);
                }
            }
        }
    }

    /// <summary>
    /// Guild raid ready window: status change, then the enemy army slots from the EnemyInfo.
    /// </summary>
    void SynRefreshGuildRaid(Object obj, object data)
    {
        if (obj != null)
        {
            GameObject tmpObj = obj as GameObject;
            if (tmpObj != null)
            {
                CUIReadyWarGuildRaid tmpUI = tmpObj.GetComponent<CUIReadyWarGuildRaid>();
                if (tmpUI != null)
                {
                    tmpUI.ChangeUIStatus();
                    EnemyInfo enemy = (EnemyInfo)data;
                    tmpUI.RefreshArmy(enemy.corps);
                }
            }
        }
    }

    /// <summary>
    /// Ready window for the activity battle type, handled the same way as the PVP and raid windows.
    /// </summary>
    void SynRefreshActiv(Object obj, object data)
    {
        if (obj != null)
        {
            GameObject tmpObj = obj as GameObject;
            if (tmpObj != null)
            {
                CUIReadyWarActiv tmpUI = tmpObj.GetComponent<CUIReadyWarActiv>();
                if (tmpUI != null)
                {
                    tmpUI.ChangeUIStatus();
                    EnemyInfo enemy = (EnemyInfo)data;
                    tmpUI.RefreshArmy(enemy.corps);
                }
            }
        }
    }



    /// <summary>
    /// Unlike the ready callbacks, this one ignores obj and looks the preview window up again
    /// through CUIManager. It assumes the window and its CUIPVPPreview component exist, with no
    /// null checks. data is the corps array itself.
    /// </summary>
    void OnLoadPVPPreviewCompelete(Object obj, object data)
    {
        CUIPVPPreview.ST_HeroInfo[] corps = (CUIPVPPreview.ST_HeroInfo[])data;
        CUIBase ui = CUIManager.Instance.GetUI(CClientPreload_UI.UIIdentity.UIIdentity_UIPVPPreview);
        CUIPVPPreview pvpPreview = ui.GetObj().GetComponent<CUIPVPPreview>();
        pvpPreview.RefreshArmy(corps);
    }

    void OnTMsgFightWinRes(CTMsg objTMsg)
    {
        // A battle result with no BattleTest instance is dropped without any effect.
        if (BattleTest.Instance == null)
        {
            return;
        }

        int star = objTMsg.GetInt("star");
        int exp = objTMsg.GetInt("exp");
        int coin = objTMsg.GetInt("coin");
        int hExp = objTMsg.GetInt("hExp");
        int spOver = objTMsg.GetInt("spOver");
        int couOver = objTMsg.GetInt("couOver");
        int win = objTMsg.GetInt("win");
        Debug.Log("Star :" + star + "\nMoney :" + coin + " Exp :" + exp + " HeroExp :" + hExp + "   " + spOver + "  Win:" + win);

        // The data-received flag is set before PlayWinLose runs. The fields read above feed only
        // the log line; the battle reads its result from the message passed in.
        BattleTest.Instance.m_bDataRes = true;

        BattleTest.Instance.PlayWinLose(objTMsg);
    }

    void OnTMsgSyncQuestInfo(CTMsg objTMsg)
    {
        CRoleQuest.BuildFromData(objTMsg);
    }
    void OnTMsgSyncQuestSucc(CTMsg objTMsg)
    {
        int cndID = objTMsg.GetInt("questId");
        // The completed condition ID goes to the quest set, and is then logged both to the console
        // and through XTFile.
        CRoleQuest.OnQuestSucc(cndID);
        Debug.LogWarning("CTMsgProc.OnTMsgSyncQuestSucc idQuest = " + cndID);
        XTFile.Instance.Log("CTMsgProc.OnTMsgSyncQuestSucc idQuest = " + cndID);
    }
    void OnTMsgSyncQuestBroken(CTMsg objTMsg)
    {
        int idQuest = objTMsg.GetInt("questId");
        // A quest ID unknown to the quest set is ignored here, unlike in the receive handler
        // below.
        CQuest quest = CRoleQuest.QuestSet.GetQuest(idQuest);
        if (quest != null)
        {
            CRoleQuest.OnQuestBroken(quest);
        }
    }
    void OnTMsgQuestVarChg(CTMsg objTMsg)
    {
        CRoleQuest.ChgQuestCdnVar(objTMsg);
    }
    void OnTMsgReceiveQuest(CTMsg objTMsg)
    {
        int idQuest = objTMsg.GetInt("idQuest");
        // No null check: an idQuest missing from the quest set throws when its state is set.
        CQuest quest = CRoleQuest.QuestSet.GetQuest(idQuest);
        quest.SetState(CQuest.EM_QUESTSTATE.EM_QUESTSTATE_Normal);

        // Quest 1001 changes state and is logged but gets no on-screen line. For any other quest
        // the line is string-table entry 114 followed by the quest title.
        if (idQuest != 1001)
        {
            CUIScreenTextMgr.Instance.AddLog(CStringContainer.Instance.GetStringContent((CStringContainer.EMCONTENT)114) + quest.GetQuestConst().GetTitle());
        }
        Debug.Log("接到" + quest.GetQuestConst().GetTitle() + "任务 任务ID为" + idQuest);
    }

    /// <summary>
    /// Values are explicit, so the int in the mod field maps directly: 1 is Insert, 5 is Clean, and
    /// values outside 0 to 5 become unnamed enum values.
    /// </summary>
    enum ModifyType
    {
        ModifyType_Null = 0,
        ModifyType_Insert = 1,
        ModifyType_Delete = 2,
        ModifyType_DeleteAndInsert = 3,
        ModifyType_Update = 4,
        ModifyType_Clean = 5
    }



    void OnTMsgSyncState(CTMsg tMsg)
    {
        CommonSyncState state = (CommonSyncState)tMsg.GetInt("state");
        ModifyType mod = (ModifyType)tMsg.GetInt("mod");
        // Splitting on '*' with RemoveEmptyEntries drops empty pieces: "a*b**c*" gives "a", "b"
        // and "c".
        string[] strOld = tMsg.GetString("old").Split(new char[] { '*' }, System.StringSplitOptions.RemoveEmptyEntries);
        string[] strNew = tMsg.GetString("new").Split(new char[] { '*' }, System.StringSplitOptions.RemoveEmptyEntries);



        Debug.Log("[" + mod + "]引起状态[" + state + "]同步");
    }
    void OnTMsgSynSAtomBuff(CTMsg msg)
    {
        int nRTTI = msg.GetInt("nRTTI");
        int nId = msg.GetInt("id");
        int nCount = msg.GetInt("nCount");
        // The raw buffer and its count go unparsed to CSynSysBottom, along with the RTTI value and
        // the ID.
        CSynSysBottom.Instance.ProcTopBuff(nRTTI, nId, msg.GetBuff("buff"), nCount);
    }

    void OnTMsgAckTalking(CTMsg msg)
    {
        int scriptId = msg.GetInt("scriptId");
        Debug.Log("[对话]当前对话脚本Id:" + scriptId);
        // The script ID goes to the player; the returned value is kept only in a local.
        int ret = CPlayer.Instance.SetTalkingScriptId(scriptId);
    }

    void OnTMsgSyncBaseInfo(CTMsg msg)
    {
        CPlayer.Instance.SetBaseInfo(msg);
    }

    void OnShowMessageBox(Object obj, object data)
    {
    }

    void OnTMsgCoolDown(CTMsg msg)
    {
        Debug.Log("OnTMsgCoolDown " + msg);
        int nCount = msg.GetInt("Count");
        // The message holds Count sub-messages named msgSub[0] and up. Each updates the cooldown
        // with the same table ID, and each update is checked for the recruit prompt at once.
        for (int i = 0; i < nCount; ++i)
        {
            CTMsg msgSub = msg.GetSubMsg("msgSub[" + i + "]");
            int nBLID = msgSub.GetInt("TBLID");
            int nActive = msgSub.GetInt("Active");
            int nCdCount = msgSub.GetInt("Count");
            int nLeftTime = msgSub.GetInt("LeftTime");
            CCoolDown cd = CCoolDownMgr.Inst.Get(nBLID);
            // Active 0 loads the cooldown as inactive; any other value loads it as active. The
            // cooldown returned by Get is assumed to be non-null.
            cd.Load(nActive == 0 ? false : true, nCdCount, nLeftTime);
            OnDealCoolDown(cd);
            Debug.Log("OnTMsgCoolDown CoolDown=" + nBLID + " LeftTime=" + cd.GetLeftTime());
        }
    }

    /// <summary>
    /// Only the two recruit cooldowns affect anything: they decide whether the home screen shows
    /// the recruit prompt. Both cooldowns are read again from the manager whichever one changed, so
    /// the decision always uses their current states.
    /// </summary>
    void OnDealCoolDown(CCoolDown pc)
    {
        int id = pc.m_nTBLID;
        if (id == (int)EMCOOLDOWNID.RECRUIT_FINITE_CD || id == (int)EMCOOLDOWNID.RECRUIT_INFINITE_CD)
        {
            CCoolDown finiteCd = CCoolDownMgr.Inst.Get((int)EMCOOLDOWNID.RECRUIT_FINITE_CD);
            CCoolDown infiniteCd = CCoolDownMgr.Inst.Get((int)EMCOOLDOWNID.RECRUIT_INFINITE_CD);
            bool show = false;
            int leftTimes = 5 - (int)CPlayer.Instance.GetAttr(EM_ATTR_DEFINE.recruitcount);
            // && binds tighter than ||, so this reads as (free recruits left and finite cooldown
            // inactive) or infinite cooldown inactive. With recruitcount at 5, leftTimes is 0 and
            // only an inactive infinite cooldown shows the prompt. With recruitcount at 2,
            // leftTimes is 3 and an inactive finite cooldown is enough.
            if (leftTimes > 0 && !finiteCd.m_bActive || !infiniteCd.m_bActive)
                show = true;
            // The prompt is updated only when the home window is loaded. Otherwise the computed
            // value is discarded and not stored.
            CUIBase mainMenu = CUIManager.Instance.GetUI(CClientPreload_UI.UIIdentity.UIIdentity_UIHome);
            if (mainMenu != null)
            {
                CUIMainMenu cui = mainMenu.GetObj().GetComponent<CUIMainMenu>();
                NGUITools.SetActive(cui.m_objLodgePrompt, show);
            }
        }
    }


    void OnShowBuyAck(Object obj, object data)
    {
    }


    void OnTMsgFlyText(CTMsg msg)
    {
        string strMsg = msg.GetString("text");
        // Server text goes to the scrolling screen log unchanged.
        CUIScreenTextMgr.Instance.AddLog(strMsg);
    }

    void OnTMsgHelpVar(CTMsg msg)
    {
        int nCount = msg.GetInt("nCount");
        for (int i = 0; i < nCount; ++i)
        {
            // The loop index is also the sign ID passed to GetHelpVarList_Sign, so entry
            // stHelpVar[i] always refers to sign i, whatever its position means elsewhere.
            CTMsg msgSub = msg.GetSubMsg(string.Format("stHelpVar[{0}]", i));
            int nValue = msgSub.GetInt("nValue");
            // Value 2 sets every help variable in that sign's list to 2. Value 1 sets only the
            // first, so that list must not be empty. Any other value changes nothing. For example,
            // stHelpVar[3] with value 1 sets only the first entry of sign 3's list.
            if (nValue == 2)
            {
                List<CTBLInfo.ST_HelpVar> lst = CTBLInfo.Inst.GetHelpVarList_Sign(i);
                for (int j = 0; j < lst.Count; ++j)
                {
                    CPlayer.Instance.SetHelpVar(lst[j].nID, nValue);
                }
            }
            else if (nValue == 1)
            {
                List<CTBLInfo.ST_HelpVar> lst = CTBLInfo.Inst.GetHelpVarList_Sign(i);
                CPlayer.Instance.SetHelpVar(lst[0].nID, nValue);
            }
        }
    }


    void OnTMsgPostEnterGameEnd(CTMsg msg)
    {
        // Bag initialisation completes before the SDK is told the role has entered the game.
        CBagObjMgr.Instance.InitSucc();
        PlatformSdk.SubmitLoginGameRole();
    }

    void OnTMsgSynBuildInAttr(CTMsg msg)
    {
        int nType = msg.GetInt("Type");
        int nValue = msg.GetInt("Value");
        // Type is cast straight to EM_ATTR_DEFINE, so the server's numbering must match that enum.
        CPlayer.Instance.SetAttr((EM_ATTR_DEFINE)nType, nValue);
    }

    void OnTMsgChat(CTMsg objTMsg)
    {
        ChatChannel.Instance.RecvMsg(objTMsg);
    }

    void OnTMsgSyncChannel(CTMsg msg)
    {
        emChatChannel n = (emChatChannel)msg.GetInt("channel");
        emColonyAction action = (emColonyAction)msg.GetInt("action");

        // Channel and action ints are cast to their enums and passed on as a pair.
        ChatChannel.Instance.OnAction(n, action);
    }

    void OnOrderIDAck(CTMsg msg)
    {
        string OrderId = msg.GetString("OrderId");
        int nResult = msg.GetInt("nResult");
        // The paying flag is cleared on every order ack, whatever nResult holds.
        LoginUtility.s_isPaying = false;
    }

    void OnTMsgEquipAck(CTMsg msg)
    {
        int nCharacterID = msg.GetInt("nCharacterID");
        int nResult = msg.GetInt("nResult");

        // Only ER_TypeError produces a message box. Every other listed code and any unlisted code
        // ends silently.
        switch (nResult)
        {
            case (int)EResult.ER_Success:
			case (int)EResult.ER_Failed:
            case (int)EResult.ER_SameEquipType:
            case (int)EResult.R_CHARID_ERR:
                //换装备成功
                break;
            case (int)EResult.ER_Failed_OperObjLocked:
                //请求操作锁定对象
                break;
            case (int)EResult.ER_CorpLocked:
                //请使用者下阵后再进行操作
                break;
            case (int)EResult.ER_BagFull:
                //背包满不需要提示 
                break;
            case (int)EResult.ER_TypeError:
                {
                    //装备类型不匹配,只有非背包装备会返回此错误
                    //换装备失败
                    CUIMessageBoxMgr.Instance.ShowCommonMsgBox("装备类型不符");
                }
                break;
        }
    }

    void OnTMsgUnEquipAck(CTMsg msg)
    {
        int nCharacterID = msg.GetInt("nCharacterID");
        int nItemId = msg.GetInt("nItemId");
        int nBagIdx = msg.GetInt("nBagIdx");
        int nResult = msg.GetInt("nResult");

        // None of the cases takes an action; unequip results produce no visible feedback here.
        switch (nResult)
        {
            case (int)EResult.ER_Success:
            case (int)EResult.ER_Failed_OperObjLocked:
            case (int)EResult.ER_CorpLocked:
            case (int)EResult.ER_Failed:
                break;
            case (int)EResult.ER_BagFull:
                //背包满不需要提示
                break;
            case (int)EResult.R_CHARID_ERR:
                break;
        }
    }

    void OnTMsgRecruitAck(CTMsg msg)
    {
        int nRet = msg.GetInt("nRet");
        Debug.Log("OnTMsgRecruitAck nRet=" + nRet);
        // The wait is cancelled for every result before the switch, so even unlisted codes clear
        // it.
        UIWaitMgr.Cancel();
        switch (nRet)
        {
            case (int)EResult.ER_Success:
                {
                    int nNum = msg.GetInt("nNum");
                    // Room for 10 IDs: an nNum above 10 throws IndexOutOfRangeException, and with
                    // fewer the unused slots stay 0. RecruitReward receives the count alongside.
                    int[] nID = new int[10];
                    for (int i = 0; i < nNum; ++i)
                    {
                        nID[i] = msg.GetInt("nID[" + i + "]");
                    }
                    //招募厅主界面
                    CUIBase ui = CUIManager.Instance.GetUI(CClientPreload_UI.UIIdentity.UIIdentity_UIRecruitMain);
                    if (ui != null)
                    {
                        CUIRecruitMain cui = ui.GetObj().GetComponent<CUIRecruitMain>();
                        cui.RecruitReward(nID, nNum);
                    }
                }
                break;
            case (int)EResult.R_MONEY_ERR:
                {
                    //金钱不足
                    CUIScreenTextMgr.Instance.AddLog(CStringContainer.Instance.GetStringContent(CStringContainer.EMCONTENT.EMCONTENT_UI_EquipNoMoney));
                }
                break;
            case (int)EResult.ER_RECRUITMONEY_ERR:
                {
                    //元宝不足
                    CUIScreenTextMgr.Instance.AddLog(CStringContainer.Instance.GetStringContent(CStringContainer.EMCONTENT.EMCONTENT_GlodInvalid));
                }
                break;
            case (int)EResult.ER_NOHERO:
                {
                    //暂无英雄
                }
                break;
            case (int)EResult.R_FAILED:
                {
                    //失败
                }
                break;
        }
    }

    void OnTMsgSynSkill(CTMsg msg)
    {
    }

    void OnTMsgEquipStrengthAck(CTMsg msg)
    {
        int nEquipId = msg.GetInt("EquipID");
        ENUM_EquipStrengthAckCode stType = (ENUM_EquipStrengthAckCode)msg.GetInt("Type");
        int nCount = msg.GetInt("Count");
        int nMoney = msg.GetInt("Money");

        // The Type field selects between a single upgrade, which reads only index 0 of the result
        // lists, and the ten-upgrade run, which reads Count entries. Any other type logs an error.
        if (stType == ENUM_EquipStrengthAckCode.ENUM_EquipStrengthAckCode_OneStrength)
        {
            ENUM_EquipStrengthAckCode resultCode = (ENUM_EquipStrengthAckCode)msg.GetInt("resCode[0]");
            switch (resultCode)
            {
                case ENUM_EquipStrengthAckCode.ENUM_EquipStrengthAckCode_Suc:
                    {
                        int nPreLev = msg.GetInt("preLev[0]");
                        int nCurLev = msg.GetInt("curLev[0]");
                        Debug.Log("PreLev " + nPreLev + "  CurLev " + nCurLev);
                        CUIBase equipStrength = CUIManager.Instance.GetUI(CClientPreload_UI.UIIdentity.UIIdentity_UIEquipStrength);
                        if (equipStrength != null && equipStrength.GetVisiable())
                        {
                            CUIEquipStrength _equipStrength = equipStrength.GetObj().GetComponent<CUIEquipStrength>();
                            _equipStrength.OnCreateOneEffect();
                        }
                        // The size of the level jump decides the feedback: 4 to 6 is a gain of 2
                        // and plays the critical sound and text, while 4 to 5 is a gain of 1 and
                        // plays the normal success.
                        if ((nCurLev - nPreLev) >= 2)
                        {
                            //大成功
                            CSGMediaPlayer.Instance.PlaySoundMulti(CSGMediaPlayer.AudioID.StrengthenCrit);
                            CUIScreenTextMgr.Instance.AddLog(CStringContainer.Instance.GetStringContent(CStringContainer.EMCONTENT.EMCONTENT_UI_EquipOneCritical));
                        }
                        else
                        {
                            CSGMediaPlayer.Instance.PlaySoundMulti(CSGMediaPlayer.AudioID.StrengthenSuccess);
                            CUIScreenTextMgr.Instance.AddLog(CStringContainer.Instance.GetStringContent(CStringContainer.EMCONTENT.EMCONTENT_UI_EquipOneSuccess));
                        }
                    }
                    break;
                case ENUM_EquipStrengthAckCode.ENUM_EquipStrengthAckCode_Failed:
                    {
                        //失败
                        CSGMediaPlayer.Instance.PlaySoundMulti(CSGMediaPlayer.AudioID.StrengthenFail);
                        CUIScreenTextMgr.Instance.AddLog(CStringContainer.Instance.GetStringContent(CStringContainer.EMCONTENT.EMCONTENT_UI_EquipOneFailed));
                    }
                    break;

            }
        }
        else if (stType == ENUM_EquipStrengthAckCode.ENUM_EquipStrengthAckCode_TenStrength)
        {
            CUIBase equipStrenghtEffect = CUIManager.Instance.GetUI(CClientPreload_UI.UIIdentity.UIIdentity_UIEquipStrengthEffect);
            // Ten-upgrade results are applied only while the effect window is loaded and visible.
            // Otherwise the whole result is dropped.
            if (equipStrenghtEffect != null && equipStrenghtEffect.GetVisiable())
            {
                CUIEquipStrengthEffectTen _equipStrengthEffect = equipStrenghtEffect.GetObj().GetComponent<CUIEquipStrengthEffectTen>();
                CUIEquipStrengthResult _result = _equipStrengthEffect.m_uiResultPanel;
                // The result panel is cleared, given the totals and marked as acknowledged before
                // the records are added, and RefreshRecords runs only after the last record, so
                // the panel redraws once.
                _result.Clear();
                _result.m_nTotalMoney = nMoney;
                _result.m_nCurEquipID = nEquipId;
                _equipStrengthEffect.m_bStrengthAck = true;
                for (int i = 0; i < nCount; ++i)
                {
                    string strCodeName = string.Format("resCode[{0}]", i);
                    string strPreLevName = string.Format("preLev[{0}]", i);
                    string strCurLevName = string.Format("curLev[{0}]", i);
                    ENUM_EquipStrengthAckCode code = (ENUM_EquipStrengthAckCode)msg.GetInt(strCodeName);
                    int nPreLev = msg.GetInt(strPreLevName);
                    int nCurLev = msg.GetInt(strCurLevName);

                    CUIEquipStrengthResult.ST_StrengthRecord record = new CUIEquipStrengthResult.ST_StrengthRecord();
                    record.emResCode = code;
                    record.nPreLev = nPreLev;
                    record.nCurLev = nCurLev;

                    _result.AddRecord(record);
                }
                _result.RefreshRecords();
            }
        }
        else
        {
            Debug.LogError("Error Equip Strength Type");
        }
    }

    void OnTMsgShopInfo(CTMsg msg)
    {
        int nRealCount = msg.GetInt("nRealCount");
        int nType = msg.GetInt("nType");
        int nState = msg.GetInt("nState");
        // Entries are keyed by shop slot ID. Two items with the same nID throw ArgumentException
        // from Dictionary.Add.
        Dictionary<int, CTBLInfo.CShopInfo> dicInfo = new Dictionary<int, CTBLInfo.CShopInfo>();

        for (int i = 0; i < nRealCount; ++i)
        {
            CTBLInfo.CShopInfo info = new CTBLInfo.CShopInfo();
            info.nId = msg.GetInt("items[" + i + "].nID");
            info.nItemId = msg.GetInt("items[" + i + "].nItemID");
            info.nNum = msg.GetInt("items[" + i + "].nNum");
            info.nBuyType = msg.GetInt("items[" + i + "].nBuyType");
            info.nPrice = msg.GetInt("items[" + i + "].nPrice");
            info.fDiscount = msg.GetFloat("items[" + i + "].fDiscount");
            info.nIsPurchased = msg.GetInt("items[" + i + "].nIsPurchased");
            info.nVipLimit = msg.GetInt("items[" + i + "].nVipLimit");

            dicInfo.Add(info.nId, info);
        }

        // With the shop window not loaded, the parsed entries and nowTime are dropped. nowTime is
        // set before the nType dispatch, so every response kind updates it.
        CUIBase ui = CUIManager.Instance.GetUI(CClientPreload_UI.UIIdentity.UIIdentity_UIShop);
        if (ui != null)
        {
            CUIShop cui = ui.GetObj().GetComponent<CUIShop>();
            cui.nowTime = msg.GetInt("nowTime");
            // nType selects initial load, refresh or purchase. nState then selects the outcome
            // inside refresh and purchase; unmatched states do nothing.
            switch ((CUIShop.ShopInfoResType)nType)
            {
                case CUIShop.ShopInfoResType.ShopInfoRes:
                    {
                        cui.Init(dicInfo);
                    }
                    break;
                case CUIShop.ShopInfoResType.ShopRefreshRes:
                    {
                        switch ((CUIShop.RefreshState)nState)
                        {
                            case CUIShop.RefreshState.RefreshSuc:
                                {
                                    cui.RefreshInit(dicInfo);
                                }
                                break;
                            case CUIShop.RefreshState.RefreshFail:
                                {
                                    cui.RefreshFail();
                                }
                                break;
                        }
                    }
                    break;
                case CUIShop.ShopInfoResType.ShopBuyRes:
                    {
                        switch ((CUIShop.BuyState)nState)
                        {
                            case CUIShop.BuyState.BuySuc:
                                {
                                    cui.BuyInit(dicInfo);
                                }
                                break;
                            case CUIShop.BuyState.BuyFail:
                                {
                                    cui.BuyFail();
                                }
                                break;
                            case CUIShop.BuyState.HasPurchased:
                                {
                                    cui.HasPurchased();
                                }
                                break;
                        }
                    }
                    break;
            }
        }
    }

    void OnTMsgSweepAck(CTMsg objTMsg)
    {
        // The sweep result message goes whole to CSweepMgr.
        CSweepMgr.Instance.SweepEnd(objTMsg);
    }

    void OnTMsgSellBagObjAck(CTMsg objTMsg)
    {
        int nTotalSellMoney = objTMsg.GetInt("SellMoney");

        {
            CSGMediaPlayer.Instance.PlaySoundMulti(CSGMediaPlayer.AudioID.Sell);
            // The sell sound plays, then the sold total is appended to string-table text and shown
            // in the screen log.
            CUIScreenTextMgr.Instance.AddLog(CStringContainer.Instance.GetStringContent(CStringContainer.EMCONTENT.EMCONTENT_UI_PackSellGetMoney) + nTotalSellMoney);
        }
    }

    /// <summary>
    /// Handles the many outcomes that share the CommonAck message, chosen by its type field. Values
    /// travel in ackn[0] and up, and text in acks. The wait is cancelled first for every type, so
    /// types with no branch here still clear it. Guild branches work on the player's own guild
    /// through nGuildID, and most then redraw the alliance windows that are loaded.
    /// </summary>
    void OnTMsgCommonAck(CTMsg objTMsg)
    {
        UIWaitMgr.Cancel();

        ENUM_CommonRetAck retAck = (ENUM_CommonRetAck)objTMsg.GetInt("type");
        if (retAck == ENUM_CommonRetAck.ENUM_CommonRetAck_QuestDone)
        {
            int nCndID = objTMsg.GetInt("ackn[0]");

            // The condition ID from ackn[0] marks the quest as done.
            CRoleQuest.OnQuestDone(nCndID);

        }
        else if (retAck == ENUM_CommonRetAck.ENUM_CommonRetAck_NoMoney)
        {
            // The no-money box is shown with Money as the income type and Rice as the cost type.
            CUIMessageBoxMgr.Instance.ShowMsgBox(CUIMessage.EM_MessageType.NoMoney, null, null, CUIMessage.EM_MessageIncomeType.Money, CUIMessage.EM_MessageCostType.Rice);
        }
        else if (retAck == ENUM_CommonRetAck.ENUM_CommonRetAck_NoRice)
        {
            CUIMessageBoxMgr.Instance.ShowMsgBox(CUIMessage.EM_MessageType.NoRice);
        }
        else if (retAck == ENUM_CommonRetAck.ENUM_CommonRetAck_NoItem)
        {
            CUIScreenTextMgr.Instance.AddLog(CStringContainer.Instance.GetStringContent(CStringContainer.EMCONTENT.EMCONTENT_UI_NoMaterial));
        }
        else if (retAck == ENUM_CommonRetAck.ENUM_CommonRetAck_NoSouls)
        {
            CUIScreenTextMgr.Instance.AddLog(CStringContainer.Instance.GetStringContent(CStringContainer.EMCONTENT.EMCONTENT_UI_NoSouls));
        }
        else if (retAck == ENUM_CommonRetAck.ENUM_CommonRetAck_KckAccount)
        {
            CUIMessageBoxMgr.Instance.ShowMsgBox(CUIMessage.EM_MessageType.KickAccount);
        }
        else if (retAck == ENUM_CommonRetAck.ENUM_CommonRetAck_StepUpSucc)
        {
            UIWaitMgr.Cancel();
        }
        else if (retAck == ENUM_CommonRetAck.ENUM_CommonRetAck_SameName)
        {
            CUIScreenTextMgr.Instance.AddLog("已经有同样的公会名字了");
        }
        else if (retAck == ENUM_CommonRetAck.ENUM_CommonRetAck_ApplyAckNoGuild)
        {
            CUIScreenTextMgr.Instance.AddLog("该公会已解散或不存在");
        }
        else if (retAck == ENUM_CommonRetAck.ENUM_CommonRetAck_QuitGuild)
        {
            // The guild ID is read before it is zeroed, so RemoveGuild gets the right ID. Guild
            // windows are hidden and raid and loot data cleared, and then the alliance window is
            // closed down and re-initialised in its no-guild state.
            int nGuildID = CPlayer.Instance.m_info.nGuildID;
            CGuildMgr.Instance.RemoveGuild(nGuildID);
            CPlayer.Instance.m_info.nGuildID = 0;
            CUIManager.Instance.SetUIVisiable(CClientPreload_UI.UIIdentity.UIIdentity_UIGuildHG, false, true);
            CUIManager.Instance.SetUIVisiable(CClientPreload_UI.UIIdentity.UIIdentity_UIGuildHG_Booty, false, true);
            CGuildRaid.Instance.ClearUp();
            CGuildDropItem.Instance.ClearUp();
            CUIBase ui = CUIManager.Instance.GetUI(CClientPreload_UI.UIIdentity.UIIdentity_UIAlliance);
            if (ui != null)
            {
                CUIAlliance cui = ui.GetObj().GetComponent<CUIAlliance>();
                cui.CloseAll();
                cui.Init(ui.GetObj());
            }
            
        }
        else if (retAck == ENUM_CommonRetAck.ENUM_CommonRetAck_CreateSucc)
        {
            int nGuildID = objTMsg.GetInt("ackn[0]");
            // After a guild is created, ackn[0] becomes the player's guild ID. Nothing else
            // updates here.
            CPlayer.Instance.m_info.nGuildID = nGuildID;
        }
        else if (retAck == ENUM_CommonRetAck.ENUM_CommonRetAck_ProcApplyInfo)
        {
            // ackn[0] nonzero means the application was accepted: that member becomes a normal
            // Member at the normal step. 0 removes the applicant. Both the manager window and the
            // alliance window then redraw when loaded.
            bool bAgree = objTMsg.GetInt("ackn[0]") == 0 ? false : true;
            int nPlayerID = objTMsg.GetInt("ackn[1]");

            CGuild guildPlayer = CGuildMgr.Instance.GetGuild(CPlayer.Instance.m_info.nGuildID);
            CTCheck.CHECK(guildPlayer != null);
            if (bAgree)
            {
                CGuild.ST_MemberInfo member = guildPlayer.GetMemberInfo(nPlayerID);
                CTCheck.CHECK(member != null);
                member.nType = (int)CGuild.EM_MemberType.Member;
                member.nStep = (int)CGuild.EM_GuildStep.EM_GuildStep_Normal;
            }
            else
            {
                guildPlayer.RemoveMember(nPlayerID);
            }
            CUIBase ui = CUIManager.Instance.GetUI(CClientPreload_UI.UIIdentity.UIIdentity_UIAlliance_Manager);
            if (ui != null)
            {
                CUIAlliance_Manager cui = ui.GetObj().GetComponent<CUIAlliance_Manager>();
                cui.RefreshUI();
            }
            CUIBase allianceMenu = CUIManager.Instance.GetUI(CClientPreload_UI.UIIdentity.UIIdentity_UIAlliance);
            if (allianceMenu != null)
            {
                CUIAlliance cui = allianceMenu.GetObj().GetComponent<CUIAlliance>();
                cui.RefreshUI(CUIAlliance.AlliancePanel.ALLIANCE_Default);
            }
        }
        else if (retAck == ENUM_CommonRetAck.ENUM_CommonRetAck_AddLog)
        {
            // The log line in acks is added to the player's guild, which CTCheck requires to
            // exist.
            string strLog = objTMsg.GetString("acks");
            CGuild guildPlayer = CGuildMgr.Instance.GetGuild(CPlayer.Instance.m_info.nGuildID);
            CTCheck.CHECK(guildPlayer != null);
            guildPlayer.AddLog(strLog);
            CUIBase allianceMenu = CUIManager.Instance.GetUI(CClientPreload_UI.UIIdentity.UIIdentity_UIAlliance);
            if (allianceMenu != null)
            {
                CUIAlliance cui = allianceMenu.GetObj().GetComponent<CUIAlliance>();
                cui.RefreshUI(CUIAlliance.AlliancePanel.ALLIANCE_Default);
            }
        }
        else if (retAck == ENUM_CommonRetAck.ENUM_CommonRetAck_DelMember)
        {
            // The member named in ackn[0] is removed from the player's guild, and the same two
            // windows redraw.
            int nTarget = objTMsg.GetInt("ackn[0]");
            CGuild guildPlayer = CGuildMgr.Instance.GetGuild(CPlayer.Instance.m_info.nGuildID);
            CTCheck.CHECK(guildPlayer != null);
            guildPlayer.RemoveMember(nTarget);
            CUIBase ui = CUIManager.Instance.GetUI(CClientPreload_UI.UIIdentity.UIIdentity_UIAlliance_Manager);
            if (ui != null)
            {
                CUIAlliance_Manager cui = ui.GetObj().GetComponent<CUIAlliance_Manager>();
                cui.RefreshUI();
            }
            CUIBase allianceMenu = CUIManager.Instance.GetUI(CClientPreload_UI.UIIdentity.UIIdentity_UIAlliance);
            if (allianceMenu != null)
            {
                CUIAlliance cui = allianceMenu.GetObj().GetComponent<CUIAlliance>();
                cui.RefreshUI(CUIAlliance.AlliancePanel.ALLIANCE_Default);
            }
        }
        else if (retAck == ENUM_CommonRetAck.ENUM_CommonRetAck_GetReward)
        {
            int nTarget = objTMsg.GetInt("ackn[0]");
            CGuild guildPlayer = CGuildMgr.Instance.GetGuild(CPlayer.Instance.m_info.nGuildID);
            // Unlike the other guild branches, there is no CTCheck here; a missing guild throws on
            // DoneQuest. The quest ID then travels as load data to the reward window callback.
            guildPlayer.DoneQuest(nTarget);
            CUIManager.Instance.EnforceOpenUI(CClientPreload_UI.UIIdentity.UIIdentity_UIQuestReward, new XTLoadTask.OnComplate(OnDelegateQuestDone), nTarget);
        }
        else if (retAck == ENUM_CommonRetAck.ENUM_CommonRetAck_ChgMemberStep)
        {
            // ackn[0] is the member and ackn[1] the new step. Only the step is changed; the member
            // type stays as it was.
            int nTarget = objTMsg.GetInt("ackn[0]");
            int nStep = objTMsg.GetInt("ackn[1]");
            CGuild guildPlayer = CGuildMgr.Instance.GetGuild(CPlayer.Instance.m_info.nGuildID);
            CTCheck.CHECK(guildPlayer != null);
            CGuild.ST_MemberInfo member = guildPlayer.GetMemberInfo(nTarget);
            CTCheck.CHECK(member != null);
            member.nStep = nStep;
            CUIBase ui = CUIManager.Instance.GetUI(CClientPreload_UI.UIIdentity.UIIdentity_UIAlliance_Manager);
            if (ui != null)
            {
                CUIAlliance_Manager cui = ui.GetObj().GetComponent<CUIAlliance_Manager>();
                cui.RefreshUI();
            }
            CUIBase allianceMenu = CUIManager.Instance.GetUI(CClientPreload_UI.UIIdentity.UIIdentity_UIAlliance);
            if (allianceMenu != null)
            {
                CUIAlliance cui = allianceMenu.GetObj().GetComponent<CUIAlliance>();
                cui.RefreshUI(CUIAlliance.AlliancePanel.ALLIANCE_Default);
            }
        }
        else if (retAck == ENUM_CommonRetAck.ENUM_CommonRetAck_GetGuildReward)
        {
            int nGuildLv = objTMsg.GetInt("ackn[0]");
            int nPick1 = objTMsg.GetInt("ackn[1]");
            int nPick2 = objTMsg.GetInt("ackn[2]");
            int nPick3 = objTMsg.GetInt("ackn[3]");

            // ackn[0] is the guild level, and ackn[1] to ackn[3] are keys into that level's three
            // reward tables. Two picks with the same item ID throw ArgumentException from
            // Dictionary.Add.
            CTBLInfo.CGuildUpInfo guildUpInfo = CTBLInfo.Inst.getGuildUpInfo(nGuildLv);
            Dictionary<int, int> dicRaward = new Dictionary<int, int>();
            dicRaward.Add(guildUpInfo.dicReward01[nPick1].nItemID, guildUpInfo.dicReward01[nPick1].nNum);
            dicRaward.Add(guildUpInfo.dicReward02[nPick2].nItemID, guildUpInfo.dicReward02[nPick2].nNum);
            dicRaward.Add(guildUpInfo.dicReward03[nPick3].nItemID, guildUpInfo.dicReward03[nPick3].nNum);

            // The reward window is forced open and then fetched right away by ID. A null result
            // skips filling it.
            CUIManager.Instance.EnforceOpenUI(CClientPreload_UI.UIIdentity.UIIdentity_UIRewardList);
            CUIBase ui = CUIManager.Instance.GetUI(CClientPreload_UI.UIIdentity.UIIdentity_UIRewardList);
            if (ui != null)
            {
                CUIReward cui = ui.GetObj().GetComponent<CUIReward>();
                cui.InitAll(dicRaward);
            }
        }
        else if (retAck == ENUM_CommonRetAck.ENUM_CommonRetAck_ApplyAck)
        {
            // ackn[0] 0 shows the joined text; any other value shows the already-in-a-guild text.
            if (objTMsg.GetInt("ackn[0]") == 0)
            {
                CUIScreenTextMgr.Instance.AddLog(CStringContainer.Instance.GetStringContent(CStringContainer.EMCONTENT.EMCONTENT_UI_AllianceJoinSuc));
            }
            else
            {
                CUIScreenTextMgr.Instance.AddLog(CStringContainer.Instance.GetStringContent(CStringContainer.EMCONTENT.EMCONTENT_UI_AllianceJoined));
            }
        }
        else if (retAck == ENUM_CommonRetAck.ENUM_CommonRetAck_DissolveGuild)
        {
            int nGuildID = objTMsg.GetInt("ackn[0]");
            // A dissolved guild is removed from both the guild map and the guild info list by its
            // ID.
            CGuildMgr.Instance.RemoveGuild(nGuildID);
            CGuildMgr.Instance.RemoveGuildInfo(nGuildID);
        }
        else if (retAck == ENUM_CommonRetAck.ENUM_CommonRetAck_HasGuild)
        {
            // ackn[0] names a player who already has a guild. That player is removed from this
            // guild's list before the windows redraw and the notice appears.
            int nPlayerID = objTMsg.GetInt("ackn[0]");
            CGuild guildPlayer = CGuildMgr.Instance.GetGuild(CPlayer.Instance.m_info.nGuildID);
            guildPlayer.RemoveMember(nPlayerID);
            CUIBase ui = CUIManager.Instance.GetUI(CClientPreload_UI.UIIdentity.UIIdentity_UIAlliance_Manager);
            if (ui != null)
            {
                CUIAlliance_Manager cui = ui.GetObj().GetComponent<CUIAlliance_Manager>();
                cui.RefreshUI();
            }
            CUIBase allianceMenu = CUIManager.Instance.GetUI(CClientPreload_UI.UIIdentity.UIIdentity_UIAlliance);
            if (allianceMenu != null)
            {
                CUIAlliance cui = allianceMenu.GetObj().GetComponent<CUIAlliance>();
                cui.RefreshUI(CUIAlliance.AlliancePanel.ALLIANCE_Default);
            }
            CUIScreenTextMgr.Instance.AddLog("该玩家已有公会");
        }
        else if (retAck == ENUM_CommonRetAck.ENUM_CommonRetAck_GuildFull)
        {
            CUIScreenTextMgr.Instance.AddLog("该公会成员数已达人数上限");
        }
        else if (retAck == ENUM_CommonRetAck.ENUM_CommonRetAck_Vicechairman)
        {
            CUIScreenTextMgr.Instance.AddLog("当前职位已经没有更多空缺");
        }
    }
    /// <summary>
    /// Receives the quest ID boxed as data from the GetReward branch. It unboxes it and assumes obj
    /// is a GameObject with a CUIQuestReward component.
    /// </summary>
    void OnDelegateQuestDone(UnityEngine.Object obj, object data)
    {
        GameObject go = (GameObject)obj;
        CUIQuestReward _GuildAward = go.GetComponent<CUIQuestReward>();
        _GuildAward.InitGuildQuest((int)data);
    }

    void OnTMsgVipDetail(CTMsg objTMsg)
    {
        int nNowVipExp = objTMsg.GetInt("nNowVipExp");
        // Exactly 10 state slots are always read; a message with fewer fields supplies whatever
        // GetInt returns for the missing names.
        int[] nNowState = new int[10];
        for (int i = 0; i < 10; ++i)
        {
            nNowState[i] = objTMsg.GetInt("arrNowState[" + i + "]");
        }
        CVipMgr.Instance.AddVipDetail(nNowVipExp, nNowState);

        // The VIP window is re-initialised whenever it is loaded, visible or not, while the
        // first-pay window is refreshed only when visible.
        CUIBase ui = CUIManager.Instance.GetUI(CClientPreload_UI.UIIdentity.UIIdentity_UIVip);
        if (ui != null)
        {
            CUIVip cui = ui.GetObj().GetComponent<CUIVip>();
            cui.Init();
        }
        CUIBase uiFirstPay = CUIManager.Instance.GetUI(CClientPreload_UI.UIIdentity.UIIdentity_UIFirstPay);
        if (uiFirstPay != null && uiFirstPay.GetVisiable())
        {
            uiFirstPay.GetObj().GetComponent<CUIFirstPay>().Init();
        }
    }

    void OnTMsgVipRewardPick(CTMsg objTMsg)
    {
        // nResult is read, but the state update and the redraws below run for every result.
        int nResult = objTMsg.GetInt("nResult");
        int[] nNowState = new int[10];
        for (int i = 0; i < 10; ++i)
        {
            nNowState[i] = objTMsg.GetInt("arrNowState[" + i + "]");
        }
        // Only the states are updated here; VIP experience is set only by the detail message
        // above.
        CVipMgr.Instance.UpdateVipDetailState(nNowState);

        CUIBase ui = CUIManager.Instance.GetUI(CClientPreload_UI.UIIdentity.UIIdentity_UIVip);
        if (ui != null)
        {
            CUIVip cui = ui.GetObj().GetComponent<CUIVip>();
            cui.UpdateInit();
        }
        CUIBase uiDetail = CUIManager.Instance.GetUI(CClientPreload_UI.UIIdentity.UIIdentity_UIVIPDetail);
        if (uiDetail != null && uiDetail.GetVisiable())
        {
            CUIVipDetail cuiDetail = uiDetail.GetObj().GetComponent<CUIVipDetail>();
            cuiDetail.UpdateInit(cuiDetail.vipLevel);
        }
    }

    void OnTMsgSynRankList(CTMsg objTMsg)
    {
        int nCount = objTMsg.GetInt("nCount");
        int nType = objTMsg.GetInt("Type");
        // The array is sized exactly by nCount, so a count of 0 gives an empty list rather than
        // null.
        CUIPVP.ST_PlayerRankInfo[] stRankInfo = new CUIPVP.ST_PlayerRankInfo[nCount];
        for (int i = 0; i < nCount; ++i)
        {
            stRankInfo[i] = new CUIPVP.ST_PlayerRankInfo();
            string strHead = string.Format("stRankInfo[{0}].", i);

            stRankInfo[i].nId = objTMsg.GetInt(strHead + "Id");
            stRankInfo[i].nArmyID = objTMsg.GetInt(strHead + "nArmyID");
            stRankInfo[i].nLev = objTMsg.GetInt(strHead + "nLev");
            stRankInfo[i].nRank = objTMsg.GetInt(strHead + "nRank");
            stRankInfo[i].nHisRank = objTMsg.GetInt(strHead + "nHisRank");
            stRankInfo[i].nRankTrend = objTMsg.GetInt(strHead + "nRankTrend");
            stRankInfo[i].nCombat = objTMsg.GetInt(strHead + "nCombat");
            stRankInfo[i].emType = (CUIPVP.ST_PlayerRankInfo.EM_RANKTYPE)objTMsg.GetInt(strHead + "nType");
            stRankInfo[i].szName = objTMsg.GetString(strHead + "szName");
        }

        // Type 1 is the challenger list: it is stored whenever the PVP window is loaded, and
        // redrawn only when visible. Type 2 is the rank list: it cancels the wait and is applied
        // only when the rank window is visible; otherwise it is dropped.
        if (nType == 1)
        {
            CUIBase ui = CUIManager.Instance.GetUI(CClientPreload_UI.UIIdentity.UIIdentity_UIPVP);
            if (ui != null && ui.GetVisiable())
            {
                CUIPVP cui = ui.GetObj().GetComponent<CUIPVP>();
                cui.SetChallengerList(stRankInfo);
                cui.RefreshPlayerChallengeList();
            }
            else if (ui != null && !ui.GetVisiable())
            {
                CUIPVP cui = ui.GetObj().GetComponent<CUIPVP>();
                cui.SetChallengerList(stRankInfo);
            }
        }
        else if (nType == 2)
        {
            UIWaitMgr.Cancel();
            CUIBase ui = CUIManager.Instance.GetUI(CClientPreload_UI.UIIdentity.UIIdentity_UIPVPRank);
            if (ui != null && ui.GetVisiable())
            {
                CUIPVPRank cui = ui.GetObj().GetComponent<CUIPVPRank>();
                cui.RefreshRankList(stRankInfo);
            }
        }
    }

    void OnTMsgDuelRecord(CTMsg objTMsg)
    {
        int nCount = objTMsg.GetInt("nCount");
        Debug.Log("DuelCount: " + nCount);
        for (int i = 0; i < nCount; ++i)
        {
            CUIPVPRecord.ST_DuelRecord record = new CUIPVPRecord.ST_DuelRecord();
            string strHead = string.Format("stRecords[{0}].", i);

            record.nID = objTMsg.GetInt(strHead + "Id");
            record.nPlayerID = objTMsg.GetInt(strHead + "PlayerID");
            record.nEnemyID = objTMsg.GetInt(strHead + "EnemyID");
            record.nEnemyLev = objTMsg.GetInt(strHead + "EnemyLev");
            record.nEnemyRank = objTMsg.GetInt(strHead + "EnemyRank");
            record.nEnemyCombat = objTMsg.GetInt(strHead + "EnemyCombat");
            record.nRankLerp = objTMsg.GetInt(strHead + "RankLerp");
            record.nWin = objTMsg.GetInt(strHead + "Win");
            record.nTime = objTMsg.GetInt(strHead + "Time");
            record.szEnemyName = objTMsg.GetString(strHead + "EnemyName");

            Debug.Log("DuelRecord:" + record.nID);

            // Each record is handed to a static setter on CUIPVPRecord, so records are kept even
            // when the record window is not loaded. Only the redraw below depends on its
            // visibility.
            CUIPVPRecord.SetDuelInfo(record);
        }

        CUIBase ui = CUIManager.Instance.GetUI(CClientPreload_UI.UIIdentity.UIIdentity_UIPVPRecord);
        if (ui != null && ui.GetVisiable())
        {
            CUIPVPRecord cui = ui.GetObj().GetComponent<CUIPVPRecord>();
            cui.RefreshRecords();
        }
    }

    void OnTMsgQuickBuyRes(CTMsg objTMsg)
    {
        int nResult = objTMsg.GetInt("nResult");
        UIWaitMgr.Cancel();
        // Any code other than ER_Success shows the failure box; success shows only a screen log
        // line.
        if (nResult != (int)EResult.ER_Success)
        {
            CUIMessageBoxMgr.Instance.ShowMsgBox(CUIMessage.EM_MessageType.Common, CStringContainer.Instance.GetStringContent(CStringContainer.EMCONTENT.EMCONTENT_UI_QuickBuyFail));
        }
        else
        {
            CUIScreenTextMgr.Instance.AddLog(CStringContainer.Instance.GetStringContent(CStringContainer.EMCONTENT.EMCONTENT_UI_QuickBuySuccess));
        }
    }

    void OnTMsgSignDetail(CTMsg objTMsg)
    {
        int nMonth = objTMsg.GetInt("nMonth");
        int nDate = objTMsg.GetInt("nDate");
        int nSignCount = objTMsg.GetInt("nSignCount");
        int nResignCount = objTMsg.GetInt("nResignCount");

        int nOldSignCount = 0;
        int nTotalCount = 0;

        // All 31 day slots are read whatever the month's length. nOldSignCount ends as one more
        // than the last signed index, so days 0, 1 and 4 signed give 5.
        for (int i = 0; i < 31; ++i)
        {
            CSignInMgr.CSignInData data = new CSignInMgr.CSignInData();
            data.nItem = objTMsg.GetInt("arrSignDetailDaily[" + i + "].nItem");
            data.nNum = objTMsg.GetInt("arrSignDetailDaily[" + i + "].nNum");
            data.nSignState = objTMsg.GetInt("arrSignDetailDaily[" + i + "].nSignState");
            data.nVipLevel = objTMsg.GetInt("arrSignDetailDaily[" + i + "].nVipLevel");
            data.nType = objTMsg.GetInt("arrSignDetailDaily[" + i + "].nType");

            if (data.nSignState == (int)ENUM_SIGN_STATE.ENUM_SIGN_STATE_Signed)
            {
                nOldSignCount = i + 1;
            }
            // Only days with a nonzero item count toward the total and go to the sign-in manager,
            // under their day index. Days with no item are skipped entirely.
            if (data.nItem != 0)
            {
                ++nTotalCount;
                CSignInMgr.Instance.AddSignInDetail(i, data);
            }
        }

        CUIBase ui = CUIManager.Instance.GetUI(CClientPreload_UI.UIIdentity.UIIdentity_UISignIn);
        if (ui != null)
        {
            CUISignIn cui = ui.GetObj().GetComponent<CUISignIn>();
            cui.nMonth = nMonth;
            cui.nDate = nDate;
            cui.nSignCount = nSignCount;
            cui.nResignCount = nResignCount;
            cui.nLastSign = nOldSignCount;
            cui.totalCount = nTotalCount;
            cui.Init();
        }
    }

    void OnTMsgSignIn(CTMsg objTMsg)
    {
        int nDate = objTMsg.GetInt("nDate");
        int nResult = objTMsg.GetInt("nResult");

        // Only success updates the manager and the window; a failed sign-in changes nothing on the
        // client.
        if (nResult == (int)EResult.ER_Success)
        {
            // nDate both updates the manager's entry and becomes the window's last signed day.
            CSignInMgr.Instance.UpdateSignInDetail(nDate);
            CUIBase ui = CUIManager.Instance.GetUI(CClientPreload_UI.UIIdentity.UIIdentity_UISignIn);
            if (ui != null)
            {
                CUISignIn cui = ui.GetObj().GetComponent<CUISignIn>();
                cui.nLastSign = nDate;
                cui.UpdateInit(nDate);
            }
        }
    }

    void OnTMsgPlayerSkillLvUpRes(CTMsg objTMsg)
    {        
        int nResult = objTMsg.GetInt("nResult");

        // Only success is handled: the skill tip box refreshes and plays its effect, and the skill
        // list window refreshes, each only when it exists.
        switch(nResult)
        {
            case (int)EResult.ER_Success:
                {                    
                    CUIBase ui = CUIManager.Instance.GetUI(CClientPreload_UI.UIIdentity.UIIdentity_UIPlayerSkillTip);
                    if (ui != null)
                    {
                        CUIPlayerSkillBox _ui = ui.GetObj().GetComponent<CUIPlayerSkillBox>();
                        _ui.Refresh();
                        _ui.ShowEffect();
                    }

                    CUIPlayerSkill uiSkill = CUIManager.Instance.GetUIScript<CUIPlayerSkill>(CClientPreload_UI.UIIdentity.UIIdentity_UIPlayerSkill);
                    if (uiSkill != null)
                    {
                        uiSkill.Refresh(true);
                    }
                }
                break;
        }
    }
    void OnTMsgPlayerSkillToggleRes(CTMsg objTMsg)
    {
    }

    void OnTMsgPlayerSkillListRes(CTMsg objTMsg)
    {
        Debug.Log("OnTMsgPlayerSkillListRes");

        List<CPlayerSkillManager.ST_PlayerSkillData> listSkill = new List<CPlayerSkillManager.ST_PlayerSkillData>();
        int nSkillCount = objTMsg.GetInt("size");
        
        for(int i = 0;i < nSkillCount;++i)
        {
            int nSkillID = objTMsg.GetInt("skillIDs[" + i + "]");
            int nLevel = objTMsg.GetInt("levels[" + i + "]");
            // isActive 1 marks the skill active; any other value, 2 included, marks it inactive.
            int nActive = objTMsg.GetInt("isActive[" + i + "]");

            CTBLInfo.ST_PlayerSkill pSkill = CTBLInfo.Inst.GetPlayerSkill(nSkillID, nLevel);

            CPlayerSkillManager.ST_PlayerSkillData stData = new CPlayerSkillManager.ST_PlayerSkillData();
            stData.m_pSkillInfo = pSkill;
            stData.IsActive = (nActive == 1);

            listSkill.Add(stData);
        }

        // The list built from size entries replaces the manager's data through Init; a size of 0
        // passes an empty list.
        CPlayerSkillManager.Instance.Init(listSkill);
    }

    void OnTMsgShowBoxReward(CTMsg objTMsg)
    {
        CUIReward.ST_RewardPack stReward = new CUIReward.ST_RewardPack();
        stReward.nMoney = objTMsg.GetInt("Money");
        stReward.nGold = objTMsg.GetInt("Gold");
        stReward.nSoul = objTMsg.GetInt("Soul");
        stReward.nMedal = objTMsg.GetInt("Medal");
        stReward.nExp = objTMsg.GetInt("Exp");
        stReward.nType = (CUIReward.ST_RewardPack.EM_TYPE)objTMsg.GetInt("Type");
        stReward.nCount = objTMsg.GetInt("Count");
        stReward.nCharCount = objTMsg.GetInt("CharCount");
        // The items go into stReward.dicItems, which must already exist. A repeated item ID throws
        // ArgumentException from Dictionary.Add.
        Dictionary<int, int> tempDic = new Dictionary<int, int>();
        for (int i = 0; i < stReward.nCount; ++i)
        {
            int nItemId = objTMsg.GetInt(string.Format("Items[{0}]", i));
            Debug.Log("Box Reward Item: " + nItemId);
            int nNum = objTMsg.GetInt(string.Format("ItemNum[{0}]", i));
            stReward.dicItems.Add(nItemId, nNum);
        }
        for (int i = 0; i < stReward.nCharCount; i++)
        {
            int nCharId = objTMsg.GetInt(string.Format("Chars[{0}]", i));
            Debug.Log("Box Reward Char: " + nCharId);
            stReward.listChars.Add(nCharId);
        }
        // Box-type rewards open the box reward window, and every other type opens the plain reward
        // list. Each callback receives the same filled pack as data.
        if (stReward.nType == CUIReward.ST_RewardPack.EM_TYPE.EM_TYPE_Box)
        {
            CUIManager.Instance.EnforceOpenUI(CClientPreload_UI.UIIdentity.UIIdentity_UIBoxReward, new XTLoadTask.OnComplate(OnLoadBoxRewardOver), stReward);
        }
        else
        {
            CUIManager.Instance.EnforceOpenUI(CClientPreload_UI.UIIdentity.UIIdentity_UIRewardList, new XTLoadTask.OnComplate(OnLoadRewardOver), stReward);
        }
    }
    void OnLoadRewardOver(Object obj, object data)
    {
        // Only the reward list callback cancels the wait; the box reward callback leaves it alone.
        UIWaitMgr.Cancel();
        CUIReward.ST_RewardPack stReward = (CUIReward.ST_RewardPack)data;
        CUIBase ui = CUIManager.Instance.GetUI(CClientPreload_UI.UIIdentity.UIIdentity_UIRewardList);
        if (ui != null)
        {
            CUIReward cui = ui.GetObj().GetComponent<CUIReward>();
            cui.InitItem(stReward.dicItems);
            cui.SetMoneyGold(stReward);
        }
    }
    void OnLoadBoxRewardOver(Object obj, object data)
    {
        CUIReward.ST_RewardPack stReward = (CUIReward.ST_RewardPack)data;
        CUIBase ui = CUIManager.Instance.GetUI(CClientPreload_UI.UIIdentity.UIIdentity_UIBoxReward);
        if (ui != null)
        {
            CUIBoxReward cui = ui.GetObj().GetComponent<CUIBoxReward>();
            cui.SetInfo(stReward);
            cui.PlayAnime();
        }
    }

    void OnTMsgShowCharReward(CTMsg objTMsg)
    {
        int nCount = objTMsg.GetInt("Count");
        // Room for 4 character IDs: a Count above 4 throws IndexOutOfRangeException. charIDs[0] is
        // logged even when Count is 0, in which case it shows 0.
        int[] charIDs = new int[4];
        for (int i = 0; i < nCount; i++)
        {
            charIDs[i] = objTMsg.GetInt(string.Format("Chars[{0}]", i));
        }
        Debug.Log(charIDs[0]);
        // If the recruit window is loaded, the reward shows at once. Otherwise the window is
        // created and the whole message is passed along, so the callback can parse the same fields
        // again.
        CUIBase ui = CUIManager.Instance.GetUI(CClientPreload_UI.UIIdentity.UIIdentity_UIRecruitMain);
        if (ui != null)
        {
            CUIRecruitMain cui = ui.GetObj().GetComponent<CUIRecruitMain>();
            cui.RecruitHeroReward(nCount, charIDs);
        }
        else
        {
            //open UI
            CUIManager.Instance.CreateUI(CClientPreload_UI.UIIdentity.UIIdentity_UIRecruitMain, false, new XTLoadTask.OnComplate(OnLoadRecruitMainShowCharOver), objTMsg);
        }
    }
    /// <summary>
    /// Repeats the parsing of the show-character message after the recruit window finishes loading,
    /// with the same 4-slot limit.
    /// </summary>
    void OnLoadRecruitMainShowCharOver(Object obj, object data)
    {
        CTMsg objTMsg = (CTMsg)data;
        int nCount = objTMsg.GetInt("Count");
        int[] charIDs = new int[4];
        for (int i = 0; i < nCount; i++)
        {
            charIDs[i] = objTMsg.GetInt(string.Format("Chars[{0}]", i));
        }
        CUIBase ui = CUIManager.Instance.GetUI(CClientPreload_UI.UIIdentity.UIIdentity_UIRecruitMain);
        if (ui != null)
        {
            CUIRecruitMain cui = ui.GetObj().GetComponent<CUIRecruitMain>();
            cui.RecruitHeroReward(nCount, charIDs);
        }
    }

    void OnTMsgPvPShopInfoReq(CTMsg objTMsg)
    {
        int nRealCount = objTMsg.GetInt("nRealCount");
        int nType = objTMsg.GetInt("nType");
        List<CTBLInfo.ST_PvPShopItem> listPvPShops = new List<CTBLInfo.ST_PvPShopItem>();
        for (int i = 0; i < nRealCount; i++)
        {
            CTBLInfo.ST_PvPShopItem info = new CTBLInfo.ST_PvPShopItem();
            info.nID = objTMsg.GetInt("items[" + i + "].nID");
            // Only nID and nIsPurchased come from the server. Item, count, price, VIP limit and
            // comment come from the table entry for that ID, which must exist.
            CTBLInfo.ST_PvPShopItem tempInfo = CTBLInfo.Inst.GetPvPShopItem(info.nID);
            info.nItemID = tempInfo.nItemID;
            info.nNum = tempInfo.nNum;
            info.nPrice = tempInfo.nPrice;
            info.nVipLimit = tempInfo.nVipLimit;
            info.szComment = tempInfo.szComment;
            info.nIsPurchased = objTMsg.GetInt("items[" + i + "].nIsPurchased");
            
            listPvPShops.Add(info);

        }
        CUIBase ui = CUIManager.Instance.GetUI(CClientPreload_UI.UIIdentity.UIIdentity_UIPVPShop);
        if (ui != null)
        {
            CUIPVPShop cui = ui.GetObj().GetComponent<CUIPVPShop>();
            cui.RefreshInit(listPvPShops, nType);
        }
    }


	void OnTMsgDuelEventBattleStart(CTMsg objTMsg)
	{
		ENUM_DuelEvent emType = (ENUM_DuelEvent)objTMsg.GetInt("Type");
		// Only BattleStart is handled: it cancels the wait and loads the battle scene. Other duel
		// event types are ignored.
		switch (emType)
		{
			case ENUM_DuelEvent.ENUM_DuelEvent_BattleStart:
				{
					UIWaitMgr.Cancel();
					CSceneMgr.Instance.LoadScene("BattleTest");
				}
				break;
		}
	}

    void OnTMsgDuelGuildRankList(CTMsg objTMsg)
    {
        UIWaitMgr.Cancel();
        // The guild rank list message goes whole to the guild info window, only when it is loaded;
        // the wait is cancelled either way.
        CUIBase ui = CUIManager.Instance.GetUI(CClientPreload_UI.UIIdentity.UIIdentity_UIPVPGuildInfo);
        if (ui != null)
        {
            CUIPVPGuildInfo cui = ui.GetObj().GetComponent<CUIPVPGuildInfo>();
            cui.InitRankList(objTMsg);
        }
    }
    void OnTMsgDuelGuildRecordList(CTMsg objTMsg)
    {
        UIWaitMgr.Cancel();
        int nCount = objTMsg.GetInt("nCount");
        // The static record list is cleared before refilling, so each message replaces all records
        // rather than adding to them.
        CUIPVPGuildInfo.m_listRecords.Clear();
        for (int i = 0; i < nCount; ++i)
        {
            CUIPVPGuildInfo.ST_PVPGuildRecord record = new CUIPVPGuildInfo.ST_PVPGuildRecord();
            string strHead = string.Format("stRecords[{0}].",i);

            record.nID = objTMsg.GetInt(strHead+"ID");
            record.nGuildAID = objTMsg.GetInt(strHead + "GuildAID");
            record.nGuildALev = objTMsg.GetInt(strHead + "GuildALev");
            record.nGuildACurWin = objTMsg.GetInt(strHead + "GuildAWin");
            record.nGuildBID = objTMsg.GetInt(strHead + "GuildBID");
            record.nGuildBLev = objTMsg.GetInt(strHead + "GuildBLev");
            record.nGuildBCurWin = objTMsg.GetInt(strHead + "GuildBWin");
            record.bWin = objTMsg.GetInt(strHead + "Win");
            record.emType = (CUIPVPGuildInfo.EM_RecordType)objTMsg.GetInt(strHead + "Type");
            record.nTime = objTMsg.GetInt(strHead + "Time");
            record.nCurSeason = objTMsg.GetInt(strHead + "Season");
            record.nCurRound = objTMsg.GetInt(strHead + "Round");
            record.nCurBattle = objTMsg.GetInt(strHead + "Battle");
            record.szGuildAName = objTMsg.GetString(strHead + "GuildAName");
            record.szGuildBName = objTMsg.GetString(strHead + "GuildBName");

            CUIPVPGuildInfo.SetRecordInfo(record);
        }

        CUIBase ui = CUIManager.Instance.GetUI(CClientPreload_UI.UIIdentity.UIIdentity_UIPVPGuildInfo);
        if (ui != null && ui.GetVisiable())
        {
            CUIPVPGuildInfo cui = ui.GetObj().GetComponent<CUIPVPGuildInfo>();
            cui.RefreshRecords();
        }
    }

    void OnTMsgSynMirroring(CTMsg objTMsg)
    {
        int nCount = objTMsg.GetInt("Count");
        int emType = objTMsg.GetInt("Type");
        // Clearing happens inside the loop, so a Count of 0 leaves the stored mirrors untouched
        // for every type. The ALL type adds entries without clearing first, and it also rewrites
        // the three player mirror skills from SkillID[ii] and SkillLev[ii] on every pass, with the
        // same values each time.
        for (int i = 0; i < nCount; ++i)
        {
            if(emType == (int)ENU_MIRROING_TYPE.ENU_MIRROING_TYPE_ALL)
            {
                for (int ii = 0; ii < 3; ++ii)
                {
                    CPlayer.Instance.m_nMirroPlayerSkill[ii, (int)CPlayer.ST_PlayerSkill.MIRROR_SKILL.SKILL_ID] = objTMsg.GetInt("SkillID[" + ii + "]");
                    CPlayer.Instance.m_nMirroPlayerSkill[ii, (int)CPlayer.ST_PlayerSkill.MIRROR_SKILL.SKILL_LEV] = objTMsg.GetInt("SkillLev[" + ii + "]");

                }
                CPlayer.ST_Mirroring stData = new CPlayer.ST_Mirroring();
                stData.nCharID = objTMsg.GetInt("stMirroring[" + i + "].CharID");
                stData.nCharLev = objTMsg.GetInt("stMirroring[" + i + "].CharLev");
                stData.nCharTBID = objTMsg.GetInt("stMirroring[" + i + "].CharTBID");
                stData.nSoldierTBID = objTMsg.GetInt("stMirroring[" + i + "].SoldierTBID");
                stData.nPos = objTMsg.GetInt("stMirroring[" + i + "].Pos");
                // Equipment fields are read for every equip slot and every mirror field index from
                // MIRROR_ID up to MIRROR_MAX_COUNT, with names of the form
                // stMirroring[i].Equip{slot}[{field}].
                for (int ii = 0; ii < (int)CPlayer.ST_Mirroring.MIRROR_EQUIP.EQUIP_MAX_COUNT; ++ii)
                {
                    for (int n = (int)CPlayer.ST_Mirroring.MIRROR_TYPE.MIRROR_ID; n < (int)CPlayer.ST_Mirroring.MIRROR_TYPE.MIRROR_MAX_COUNT; ++n)
                        stData.nEquip[ii, n] = objTMsg.GetInt("stMirroring[" + i + "].Equip" + ii + "[" + n + "]");
                }
                for (int ii = 0; ii < (int)CPlayer.ST_Mirroring.MIRROR_SKILL.SKILL_MAX_COUNT; ++ii)
                {
                    for (int n = (int)CPlayer.ST_Mirroring.MIRROR_TYPE.MIRROR_ID; n < (int)CPlayer.ST_Mirroring.MIRROR_TYPE.MIRROR_MAX_COUNT; ++n)
                        stData.nSkill[ii, n] = objTMsg.GetInt("stMirroring[" + i + "].Skill" + ii + "[" + n + "]");
                }
                CPlayer.Instance.AddMirroring(stData);
            }
            else if(emType == (int)ENU_MIRROING_TYPE.ENU_MIRROING_TYPE_UPDATE)
            {
                // UPDATE clears all mirrors before adding the first entry, so the message replaces
                // the whole set. Any other type just clears.
                if (i == 0)
                    CPlayer.Instance.ClearMirroing();
                CPlayer.ST_Mirroring stData = new CPlayer.ST_Mirroring();
                stData.nCharID = objTMsg.GetInt("stMirroring[" + i + "].CharID");
                stData.nCharLev = objTMsg.GetInt("stMirroring[" + i + "].CharLev");
                stData.nCharTBID = objTMsg.GetInt("stMirroring[" + i + "].CharTBID");
                stData.nSoldierTBID = objTMsg.GetInt("stMirroring[" + i + "].SoldierTBID");
                stData.nPos = objTMsg.GetInt("stMirroring[" + i + "].Pos");
                for (int ii = 0; ii < (int)CPlayer.ST_Mirroring.MIRROR_EQUIP.EQUIP_MAX_COUNT; ++ii)
                {
                    for (int n = (int)CPlayer.ST_Mirroring.MIRROR_TYPE.MIRROR_ID; n < (int)CPlayer.ST_Mirroring.MIRROR_TYPE.MIRROR_MAX_COUNT; ++n)
                        stData.nEquip[ii, n] = objTMsg.GetInt("stMirroring[" + i + "].Equip" + ii + "[" + n + "]");
                }
                // UPDATE reads mirror skills as separate SkillID and SkillLev fields per slot,
                // while ALL reads them as Skill{slot}[{field}], so the server must use the naming
                // that matches the type.
                for (int ii = 0; ii < (int)CPlayer.ST_Mirroring.MIRROR_SKILL.SKILL_MAX_COUNT; ++ii)
                {
                    stData.nSkill[ii, (int)CPlayer.ST_Mirroring.MIRROR_TYPE.MIRROR_ID] = objTMsg.GetInt("stMirroring[" + i + "].SkillID[" + ii + "]");
                    stData.nSkill[ii, (int)CPlayer.ST_Mirroring.MIRROR_TYPE.MIRROR_LEVEL] = objTMsg.GetInt("stMirroring[" + i + "].SkillLev[" + ii + "]");
                }
                CPlayer.Instance.AddMirroring(stData);
            }
            else
            {
                CPlayer.Instance.ClearMirroing();
            }
        }
    }

    void OnTMsgActivityListRes(CTMsg objTMsg)
    {
        int nCount = objTMsg.GetInt("Count");
        Dictionary<int, CTBLInfo.CActivity> dicActivity = new Dictionary<int,CTBLInfo.CActivity>();
        for (int i = 0; i < nCount; ++i)
        {
            // Each activity starts from its table entry, which must exist. The server fields then
            // overwrite it, and it is keyed by activity ID; a repeated ID throws ArgumentException
            // from Dictionary.Add.
            CTBLInfo.CActivity tempAct = CTBLInfo.Inst.GetActivityInfo(objTMsg.GetInt("Items[" + i + "].ActivityID"));
            tempAct.nID = objTMsg.GetInt("Items[" + i + "].ActivityID");
            tempAct.strIcon = objTMsg.GetString("Items[" + i + "].Icon");
            tempAct.nIsOpen = objTMsg.GetInt("Items[" + i + "].IsOpen");
            tempAct.nAlwaysShow = objTMsg.GetInt("Items[" + i + "].AlwaysShow");
            tempAct.nUnlockLevel = objTMsg.GetInt("Items[" + i + "].UnlockLevel");
            tempAct.nMarkType = objTMsg.GetInt("Items[" + i + "].MarkType");

            dicActivity.Add(tempAct.nID, tempAct);

        }
        // With the activity window not loaded, the parsed dictionary is dropped.
        CUIBase ui = CUIManager.Instance.GetUI(CClientPreload_UI.UIIdentity.UIIdentity_UIActivitiy);
        if (ui != null)
        {
            CUIActivity cui = ui.GetObj().GetComponent<CUIActivity>();
            cui.Init(dicActivity);
        }

    }

    void OnTMsgSynGuildInfo(CTMsg objTMsg)
    {
        int nCount = objTMsg.GetInt("Count");
        // Each guild entry is added to CGuildMgr's info list, and the alliance window's join view
        // redraws once after the loop.
        for (int i = 0; i < nCount; ++i)
        {
            CGuildMgr.ST_GuildInfo info = new CGuildMgr.ST_GuildInfo();
            info.nGuildID = objTMsg.GetInt("stGuildInfo[" + i + "].ID");
            info.nLev = objTMsg.GetInt("stGuildInfo[" + i + "].Lev");
            info.strName = objTMsg.GetString("stGuildInfo[" + i + "].Name");
            info.strApplyInfo = objTMsg.GetString("stGuildInfo[" + i + "].RecruitInfo");
            info.nRank = objTMsg.GetInt("stGuildInfo[" + i + "].Rank");
            info.nIntegral = objTMsg.GetInt("stGuildInfo[" + i + "].Integral");
            info.nCurPoint = objTMsg.GetInt("stGuildInfo[" + i + "].CurPoint");
            info.nAllPoint = objTMsg.GetInt("stGuildInfo[" + i + "].AllPoint");
            info.nHostile = objTMsg.GetInt("stGuildInfo[" + i + "].Hostile");
            info.nIconID = objTMsg.GetInt("stGuildInfo[" + i + "].IconID");

            CGuildMgr.Instance.AddGuildInfo(info);
        }
        CUIBase ui = CUIManager.Instance.GetUI(CClientPreload_UI.UIIdentity.UIIdentity_UIAlliance);
        if (ui != null)
        {
            ui.GetObj().GetComponent<CUIAlliance>().RefreshJoin();
        }
    }

    void OnTMsgSynMemberInfo(CTMsg objTMsg)
    {
        int nID = objTMsg.GetInt("ID");
        // The message names the guild by ID. CTCheck requires that guild to be known before its
        // members are added.
        CGuild guild = CGuildMgr.Instance.GetGuild(nID);
        CTCheck.CHECK(guild != null);
        int nCount = objTMsg.GetInt("Count");
        for (int i = 0; i < nCount; ++i)
        {
            CGuild.ST_MemberInfo info = new CGuild.ST_MemberInfo();
            info.nPlayerID = objTMsg.GetInt("stMemberInfo[" + i + "].PlayerID");
            info.nLev = objTMsg.GetInt("stMemberInfo[" + i + "].Lev");
            info.strName = objTMsg.GetString("stMemberInfo[" + i + "].Name");
            info.nStep = objTMsg.GetInt("stMemberInfo[" + i + "].Step");
            info.nType = objTMsg.GetInt("stMemberInfo[" + i + "].Type");
            info.nArmyID = objTMsg.GetInt("stMemberInfo[" + i + "].ArmyID");           
            guild.AddMemberInfo(info);
        }
        CUIBase ui = CUIManager.Instance.GetUI(CClientPreload_UI.UIIdentity.UIIdentity_UIAlliance);
        if (ui != null)
        {
            ui.GetObj().GetComponent<CUIAlliance>().RefreshUI(CUIAlliance.AlliancePanel.ALLIANCE_Default);
        }
    }

    void OnTMSGDuelGuildEnemyInfo(CTMsg objTMsg)
    {
        CGuildMgr.ST_GuildInfo info = new CGuildMgr.ST_GuildInfo();
        info.nGuildID = objTMsg.GetInt("ID");
        info.nLev = objTMsg.GetInt("Lev");
        info.nRank = objTMsg.GetInt("Rank");
        info.nIntegral = objTMsg.GetInt("Integral");
        info.nCurPoint = objTMsg.GetInt("CurPoint");
        info.nAllPoint = objTMsg.GetInt("AllPoint");
        info.nIconID = objTMsg.GetInt("Icon");
        info.strName = objTMsg.GetString("Name");
        // Builds one guild info from the enemy fields and opens the guild PVP window with it as
        // load data. The wait is cancelled right after the open request, not in the load callback.
        CUIManager.Instance.EnforceOpenUI(CClientPreload_UI.UIIdentity.UIIdentity_UIPVPGuild, new XTLoadTask.OnComplate(OnLoadPVPGuildOver), info);
        UIWaitMgr.Cancel();

    }
    void OnLoadPVPGuildOver(Object obj, object data)
    {
        // The as cast yields null for any other data type, and InitEnemyInfo then receives null.
        CGuildMgr.ST_GuildInfo info = data as CGuildMgr.ST_GuildInfo;
        CUIBase ui = CUIManager.Instance.GetUI(CClientPreload_UI.UIIdentity.UIIdentity_UIPVPGuild);
        if (ui != null)
        {
            CUIPVPGuild cui = ui.GetObj().GetComponent<CUIPVPGuild>();
            cui.InitEnemyInfo(info);
        }
    }

    void OnTMsgSynLogInfo(CTMsg objTMsg)
    {
        string strLog = objTMsg.GetString("LogInfo");
        CGuild guildPlayer = CGuildMgr.Instance.GetGuild(CPlayer.Instance.m_info.nGuildID);
        CTCheck.CHECK(guildPlayer != null);
        // Log entries are joined with '|'. Empty pieces are skipped, so "a||b|" adds "a" and "b".
        // An empty string adds nothing.
        if (strLog.Length > 0)
        {
            string[] tLog = strLog.Split('|');
            for (int i=0; i< tLog.Length; ++i)
            {
                if (tLog[i] != string.Empty)
                {
                    guildPlayer.AddLog(tLog[i]);
                }
            }
        }
    }

    void OnTMsgActivityBuyInfoRes(CTMsg objTMsg)
    {
        // The info response reuses the load-callback-shaped OnActivityData with a null object, so
        // the same method can serve as a UI load callback and as a direct handler.
        OnActivityData(null, objTMsg);
    }
    void OnActivityData(Object obj, object data)
    {
        // The message goes to the buy window only when it is loaded; otherwise nothing keeps it.
        CTMsg objTMsg = data as CTMsg;
        CUIBase ui = CUIManager.Instance.GetUI(CClientPreload_UI.UIIdentity.UIIdentity_UIActivity_Buy);
        if (ui != null)
        {
            CUIActivityBuy cui = ui.GetObj().GetComponent<CUIActivityBuy>();
            cui.OnData(objTMsg);
        }
    }

    void OnTMsgActivityBuyItemRes(CTMsg objTMsg)
    {
        int Result = objTMsg.GetInt("Result");
        // Success opens the reward list with a single entry of item and count. The money and
        // diamond errors show their boxes, the sold-out error shows a log line, and failure and
        // bag-full show nothing.
        switch (Result)
        {
            case (int)EResult.ER_Success:   //成功
                int itemID = objTMsg.GetInt("ObjID");
                int itemNum = objTMsg.GetInt("Num");
                Dictionary<int, int>dicObjs = new Dictionary<int,int>();
                dicObjs.Add(itemID, itemNum);
                CUIManager.Instance.EnforceOpenUI(CClientPreload_UI.UIIdentity.UIIdentity_UIRewardList, new XTLoadTask.OnComplate(OnActivityBuyResult), dicObjs);
                break;
            case (int)EResult.ER_RECRUITMONEY_ERR:   //钻石不足
                CUIMessageBoxMgr.Instance.ShowMsgBox(CUIMessage.EM_MessageType.NoRice);
                break;
            case (int)EResult.ER_ERR:                //该商品已售出
                CUIScreenTextMgr.Instance.AddLog(CStringContainer.Instance.GetStringContent(CStringContainer.EMCONTENT.EMCONTENT_UI_ActivityBuySold));
                break;
            case (int)EResult.ER_Failed:             //购买失败
                break;
            case (int)EResult.ER_NoInventory:        //背包满
                break;
            case (int)EResult.R_MONEY_ERR:           //金币不足
                CUIMessageBoxMgr.Instance.ShowMsgBox(CUIMessage.EM_MessageType.NoMoney, null, null, CUIMessage.EM_MessageIncomeType.Money, CUIMessage.EM_MessageCostType.Rice);
                break;

        }
    }

    void OnActivityBuyResult(Object obj, object data)
    {
        GameObject go = (GameObject)obj;
        CUIReward cuiReward = go.GetComponent<CUIReward>();
        // data is the one-entry item dictionary built by the success branch above. obj is assumed
        // to be the loaded reward window GameObject.
        cuiReward.InitAll(data as Dictionary<int,int>);
    }

    void OnTMsgActivityTigerUseRes(CTMsg objTMsg)
    {
        int Result = objTMsg.GetInt("Result");        //操作结果
        // Only success touches the slot machine window, passing the three drawn IDs in order when
        // it is loaded. The two money errors show boxes, and other results end silently.
        switch (Result)
        {
            case (int)EResult.ER_Success:            //成功
                int objID1 = objTMsg.GetInt("ObjID1"); //随机3个Tigger表内ID
                int objID2 = objTMsg.GetInt("ObjID2");
                int objID3 = objTMsg.GetInt("ObjID3");
                Debug.Log("OnTMsgActivityTigerUseRes objID1=" + objID1 + " objID2=" + objID2 + " objID3=" + objID3);
                CUIBase ui = CUIManager.Instance.GetUI(CClientPreload_UI.UIIdentity.UIIdentity_UIActivity_TigerMachine);
                if (ui != null)
                {
                    CUIActivity_TigerMachine cui = ui.GetObj().GetComponent<CUIActivity_TigerMachine>();
                    cui.Refresh(objID1, objID2, objID3);
                }
                break;
            case (int)EResult.ER_Failed:            //操作失败
                break;
            case (int)EResult.R_MONEY_ERR:          //金币不足
                CUIMessageBoxMgr.Instance.ShowMsgBox(CUIMessage.EM_MessageType.NoMoney, null, null, CUIMessage.EM_MessageIncomeType.Money, CUIMessage.EM_MessageCostType.Rice);
                break;
            case (int)EResult.ER_ActivityNotOpen:
                break;
            case (int)EResult.ER_RECRUITMONEY_ERR: //钻石不足
                CUIMessageBoxMgr.Instance.ShowMsgBox(CUIMessage.EM_MessageType.NoRice);
                break;
            default:
                break;
        }
    }

    #endregion
}
