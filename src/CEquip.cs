/// <summary>
/// Equipment bag object that fills its fields from a serialized data record and derives
/// strengthening numbers from table and global-parameter lookups. LoadData must run first, because
/// GetProperty, GetStrengthCost and GetStrengthRage read the nTBID or nEquipLev values it sets.
/// Equipment that arrives in the current player's equipment bag has its new mark cleared in the bag
/// manager.
/// </summary>
public class CEquip : IBagObj {
    // constructor
    public CEquip( int nID )
        : base( nID, (int)EM_SAtomCompRTTI.EM_SACRTTI_EQUIP )
    {
        m_pData = new CTData(20014, nID);
        nObjType = (int)EM_ObjType.Obj_Equip;
    }

    // override
    public override int LoadData(byte[] pData, int nSize)
    {
        // Fields are read back from m_pData after it parses the buffer, and the parse result is
        // returned unchanged.
        int nRet = m_pData.LoadData(pData, nSize);
        this.nID = m_pData.GetInt("id");
        this.nBagType = m_pData.GetInt("OwnerType");
        this.nOwnerID = m_pData.GetInt("OwnerID");
        this.nSubID = m_pData.GetInt("SubID");
        this.nTBID = m_pData.GetInt("TBID");
        this.nNum = m_pData.GetInt("Num");
        this.nNew = m_pData.GetInt("New");
        this.bBind = m_pData.GetInt("Bind") == 0 ? false : true;

        nEquipLev = m_pData.GetInt("EquipLev");

        this.nTime = m_pData.GetInt("Time");

        // The new mark is cleared only when the bag manager is initialized and the equipment sits
        // in the current player's equipment bag; unlike CItem, no screen message is shown.
        if (CBagObjMgr.Instance.BeInit() &&
            nOwnerID == CPlayer.Instance.GetID() &&
            nBagType == (int)CBag.EUM_BAGTYPE.PlayerEquipBag)
        {
            bool bNew = CBagObjMgr.Instance.BeNewBagObj(nID);
            if (bNew)
            {
                CBagObjMgr.Instance.SetObjBeNewFalse(nID);
            }
        }

        return nRet;
    }

	public override void UpdateData(IBagObj pData)
	{
		// Only location fields are copied, so level, count and other stats stay as last loaded.
		this.nOwnerID = pData.nOwnerID;
		this.nSubID = pData.nSubID;
		this.nBagType =pData.nBagType;
	}

    // new
    public int nEquipLev { get; set; }  // 装备等级

    // 获得装备具体属性的数值
    public int GetProperty(int nIdx)
    {
        int nRet = 0;
        CTBLInfo.ST_BagEquipInfo baseEquipInfo = CTBLInfo.Inst.GetBagObjInfo(this.nTBID) as CTBLInfo.ST_BagEquipInfo;

        //基础属性读表
        CTBLInfo.ST_EquipAttribute stEquip = CTBLInfo.Inst.GetEquipAttribute(baseEquipInfo.m_nBasePropID);
        int nBasePro = stEquip.nPro[nIdx];

        //额外属性读表
        int nExperiencePro = 0;
        // Indices 0 to 2 also scale with the strengthening level. With nPro 100, nStrengthPro 5
        // and nEquipLev 4, the result is 100 + 20 = 120. Higher indices return the base value
        // only.
        if (nIdx < 3)
        {
            nExperiencePro = stEquip.nStrengthPro[nIdx] * nEquipLev;
        }

        nRet = nBasePro + nExperiencePro;

        return nRet;
    }

    // 强化暴击率
    public float GetStrengthRage()
    {
        float nRage = 0.0f;

        //Global数值
        nRage = GlobalParam.Instance.GetFloat((int)EM_Global_Raw.Global_Raw_37);
        // Above Lev_10 the rate falls by Global_Raw_38 for each extra level, so a level three
        // above Lev_10 subtracts three times that value.
        if (nEquipLev > (int)EM_SumLev.Lev_10)
        {
            nRage -= (nEquipLev - (int)EM_SumLev.Lev_10) * GlobalParam.Instance.GetFloat((int)EM_Global_Raw.Global_Raw_38);
        }

        return nRage;
    }

    // 强化费用
    public int GetStrengthCost()
    {
        int nGold = 0;

        CTBLInfo.ST_BagEquipInfo baseEquipInfo = CTBLInfo.Inst.GetBagObjInfo(this.nTBID) as CTBLInfo.ST_BagEquipInfo;

        // Cost is (base + multiplier * level squared) * quality coefficient. For example, base
        // 100, multiplier 2.5, level 4 and coefficient 1.5 give (100 + 40) * 1.5 = 210, and the
        // int cast truncates any fraction.
        int nBaseCost = GlobalParam.Instance.GetInt((int)EM_Global_Raw.Global_Raw_34);
        float nMuilty = GlobalParam.Instance.GetFloat((int)EM_Global_Raw.Global_Raw_35);
        // The quality coefficient comes from consecutive global entries starting at Global_Raw_29,
        // so quality 1 reads Raw_29 and quality 2 reads the next entry.
        float nQualityCosf = GlobalParam.Instance.GetFloat((int)EM_Global_Raw.Global_Raw_29 + (baseEquipInfo.m_nQuality-1));

        //物品强化费用 = (初始价格 + 倍率 * 强化等级的平方) * 物品品质系数
        nGold = (int)((nBaseCost + nMuilty * nEquipLev * nEquipLev) * nQualityCosf);

        return nGold;
    }

    // 通过输入的等级来进行强化费用的计算
    public int GetStrengthCostByLev(int nLev)
    {
        int nGold = 0;

        CTBLInfo.ST_BagEquipInfo baseEquipInfo = CTBLInfo.Inst.GetBagObjInfo(this.nTBID) as CTBLInfo.ST_BagEquipInfo;

        // This uses the same formula as GetStrengthCost, but with the caller's nLev in place of
        // nEquipLev, so callers can price a level other than the current one.
        int nBaseCost = GlobalParam.Instance.GetInt((int)EM_Global_Raw.Global_Raw_34);
        float nMuilty = GlobalParam.Instance.GetFloat((int)EM_Global_Raw.Global_Raw_35);
        float nQualityCosf = GlobalParam.Instance.GetFloat((int)EM_Global_Raw.Global_Raw_29 + (baseEquipInfo.m_nQuality - 1));

        //物品强化费用 = (初始价格 + 倍率 * 强化等级的平方) * 物品品质系数
        nGold = (int)((nBaseCost + nMuilty * nLev * nLev) * nQualityCosf);

        return nGold;
    }
}
