/*
 * Answers certain outgoing messages inside the client. ProcTMsg builds a reply CTMsg for fight-win
 * and recruit requests and passes it to CTMsgProc.Instance.ProcTMsg as if it had arrived. Other
 * message IDs get no reply.
 */
using UnityEngine;

//远端消息处理

////////////////////////////////////////////////////////////////////////////////
internal static class CTMsgRemoteProc
{
	public static void ProcTMsg( CTMsg objTMsg )
	{
		Debug.LogWarning("Local msg testing:" + objTMsg.GetDefID ());
		//////////////////////////////////////////////////////////
		//默认回包与出错回包
		CTMsg objTMsgAck = null;

		//////////////////////////////////////////////////////////
		//处理服务器消息
		switch( (ITMsgProc.EM_TMSGDEF)objTMsg.GetDefID() )
		{
		case ITMsgProc.EM_TMSGDEF.EM_TMSG_FightWinReq:
			// The reply echoes the request's star value; every other field is a constant.
			objTMsgAck = new CTMsg( "MsgFightWinRes" );

			objTMsgAck.SetInt( "star", objTMsg.GetInt("star") );
			objTMsgAck.SetInt( "coin", 1024 );
			objTMsgAck.SetInt( "exp", 512 );
			objTMsgAck.SetInt( "hExp", 512 );
			objTMsgAck.SetInt( "spOver", 512);
			objTMsgAck.SetInt( "couOver", 512);
			
			break;
		case ITMsgProc.EM_TMSGDEF.EM_TMSG_MsgRecruit:
			OnTMsgRecruit(objTMsg, out objTMsgAck);
			break;
		default:
			break;
		}
		
		//应答消息
		if( null != objTMsgAck )
		{
			CTMsgProc.Instance.ProcTMsg( objTMsgAck );
		}
	} // void ProcTMsg()
	
	/////////////////////////////////////////////////////////////
	//处理具体消息函数
	
	////////////////////////////////////////////////////////////
	//消息:测试 MsgTest
	private static void OnTmsgTest( CTMsg msg, ref CTMsg msgAck )
	{
	}

	/// <summary>
	/// Types 0 and 2 fill one hero ID from the table's single-draw entry, and types 1 and 3 let the
	/// table fill all ten slots. Any other type replies with nRet 1 and nNum 0. Hero IDs go out
	/// under the keys nID[0] to nID[nNum-1].
	/// </summary>
	private static void OnTMsgRecruit(CTMsg msg, out CTMsg msgAck)
	{
		int nRecuitType = msg.GetInt("Type");

		CTBLInfo.ST_Recruit stTemp = null;
		int[] pHeroIDList = new int[10];
		int nHeroNumber = 0;
		switch (nRecuitType)
		{
		case 0: // 金币单抽
			stTemp = CTBLInfo.Inst.GetRecruitByType(CTBLInfo.EM_RecruitType.MoneyOnce);
			pHeroIDList[0] = stTemp.nID;
			nHeroNumber = 1;
			break;
		case 1: // 金币十抽
			CTBLInfo.Inst.GetRecruitByType(CTBLInfo.EM_RecruitType.MoneyTen, pHeroIDList);
			nHeroNumber = 10;
			break;
		case 2: // 元宝单抽
			stTemp = CTBLInfo.Inst.GetRecruitByType(CTBLInfo.EM_RecruitType.RiceOnce);
			pHeroIDList[0] = stTemp.nID;
			nHeroNumber = 1;
			break;
		case 3: // 元宝十抽
			CTBLInfo.Inst.GetRecruitByType(CTBLInfo.EM_RecruitType.RiceTen, pHeroIDList);
			nHeroNumber = 10;
			break;
		default:
			break;
		}

		msgAck = new CTMsg("MsgRecruitAck");


		msgAck.SetInt("nRet", 1);
		msgAck.SetInt("nNum", nHeroNumber);

		for (int i = 0; i < nHeroNumber; i++)
		{
			msgAck.SetInt("nID[" + i + "]", pHeroIDList[i]);
		}
	}
}; // class CTMsgRemoteProc
