/*
 * Resolves synchronized objects by a type code and ID, creating missing ones and registering them
 * with their owning manager, then feeds received byte buffers into them. GetSAtom looks up
 * existing briefs, armies and guilds and falls back to CreateSAtom; the player type always maps to
 * the CPlayer singleton. Brief-change listeners are handed to each brief when it is created.
 */
using System;

public class CSynSysBottom
{
	public delegate void OnSubBriefChg(int nId);

	private static CSynSysBottom m_Instance;

	public CSynSysBottom.OnSubBriefChg m_pdgBrief = null;

	private CSynSysBottom()
	{
	}

	public static CSynSysBottom Instance
	{
		get
		{
			if (CSynSysBottom.m_Instance == null)
			{
				CSynSysBottom.m_Instance = new CSynSysBottom();
			}
			return CSynSysBottom.m_Instance;
		}
	}

	public static void Destroy()
	{
		CSynSysBottom.m_Instance = null;
	}

	public ISynAtomComp CreateSAtom(int nRTTI, int id)
	{
		ISynAtomComp result = null;
		switch (nRTTI)
		{
		case 20001:
		{
			CPlayerBrief cPlayerBrief = new CPlayerBrief(id);
			// Copies the delegate as it stands now; since combining delegates makes a new object,
			// listeners registered later do not reach briefs already created.
			cPlayerBrief.m_pdg = this.m_pdgBrief;
			CPlayer.Instance.AddBiref(cPlayerBrief);
			result = cPlayerBrief;
			break;
		}
		case (int)EM_SAtomCompRTTI.EM_SACRTTI_Army:
		{
			CArmy cArmy = new CArmy(id);
			CArmyMgr.Instance.AddArmy(cArmy);
			result = cArmy;
			break;
		}
		case (int)EM_SAtomCompRTTI.EM_SACRTTI_Guild:
		{
			CGuild cGuild = new CGuild(id);
			CGuildMgr.Instance.AddGuild(cGuild);
			result = cGuild;
			break;
		}
		default:
			// Unknown codes fail the check, and result is left null.
			CTCheck.CHECK(false);
			break;
		}
		return result;
	}

	public ISynAtomComp GetSAtom(int nRTTI, int id)
	{
		ISynAtomComp result = null;
		switch (nRTTI)
		{
		case 20001:
			result = CPlayer.Instance.GetBiref(id);
			if (result == null)
			{
				result = this.CreateSAtom(nRTTI, id);
			}
			break;
		case (int)EM_SAtomCompRTTI.EM_SACRTTI_Player:
			result = CPlayer.Instance;
			break;
		case (int)EM_SAtomCompRTTI.EM_SACRTTI_Army:
			result = CArmyMgr.Instance.GetArmy(id);
			if (result == null)
			{
				result = this.CreateSAtom(nRTTI, id);
			}
			break;
		case (int)EM_SAtomCompRTTI.EM_SACRTTI_Guild:
			result = CGuildMgr.Instance.GetGuild(id);
			if (result == null)
			{
				result = this.CreateSAtom(nRTTI, id);
			}
			break;
		default:
			CTCheck.CHECK(false);
			break;
		}
		return result;
	}

	public void ProcTopBuff(int nRTTI, int id, byte[] buff, int nSize)
	{
		ISynAtomComp sAtom = this.GetSAtom(nRTTI, id);
		if (sAtom != null)
		{
			// Loads nSize bytes starting at offset 0; a null lookup skips the buffer.
			sAtom.RecursiveLoadData(buff, 0, nSize);
		}
	}

	public void RegisterBriefChgDel(CSynSysBottom.OnSubBriefChg dlg)
	{
		this.m_pdgBrief += dlg;
	}

	public void UnRegisterBriefChgDel(CSynSysBottom.OnSubBriefChg dlg)
	{
		if (this.m_pdgBrief != null)
		{
			this.m_pdgBrief -= dlg;
		}
	}
}
