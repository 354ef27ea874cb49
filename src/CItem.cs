/*
 * Item bag object whose LoadData reads the same fields as CEquip from a serialized record, without
 * an equipment level. When the bag manager is initialized and a new item lands in the current
 * player's item bag, the new mark is cleared and a screen message is logged.
 */
using UnityEngine;

public class CItem : IBagObj
{
    public CItem(int nID) : base(nID, (int)EM_SAtomCompRTTI.EM_SACRTTI_ITEM)
    {
        Debug.Log("CItem id = " + nID);
        m_pData = new CTData(20012, nID);

        nObjType = (int)EM_ObjType.Obj_ItemGem;
    }


    public override int LoadData(byte[] pData, int nSize)
    {
        int nRet = m_pData.LoadData(pData, nSize);
        this.nID = m_pData.GetInt("id");
        this.nBagType = m_pData.GetInt("OwnerType");
        this.nOwnerID = m_pData.GetInt("OwnerID");
        this.nSubID = m_pData.GetInt("SubID");
        this.nTBID = m_pData.GetInt("TBID");
        this.nNum = m_pData.GetInt("Num");
        this.nNew = m_pData.GetInt("New");
        this.bBind = m_pData.GetInt("Bind") == 0 ? false : true;


        this.nTime = m_pData.GetInt("Time");

        // 新获得道具提示
        if (CBagObjMgr.Instance.BeInit() &&
            nOwnerID == CPlayer.Instance.GetID() && 
            nBagType == (int)CBag.EUM_BAGTYPE.PlayerItemBag)
        {
            bool bNew = CBagObjMgr.Instance.BeNewBagObj(nID);
            if (bNew)
            {
                CBagObjMgr.Instance.SetObjBeNewFalse(nID);
                CUIScreenTextMgr.Instance.AddLog(CStringContainer.Instance.GetStringContent(CStringContainer.EMCONTENT.EMCONTENT_ScreenLogStart));
            }
        }

        return nRet;
    }

	public override void UpdateData(IBagObj pData)
	{
		// Only location fields are copied from the other object, so count and other stats stay as
		// last loaded.
		this.nOwnerID = pData.nOwnerID;
		this.nSubID = pData.nSubID;
		this.nBagType = pData.nBagType;
	}
}
