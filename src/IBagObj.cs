/// <summary>
/// Abstract base for bag items built on ISynAtomComp; the constructor copies the id into nID and
/// starts nRefCount at 1. Both sub-component hooks call CTCheck.CHECK(false), with SASCCreator then
/// returning null, and UpdateData is an empty virtual that subclasses may override.
/// </summary>
public abstract class IBagObj : ISynAtomComp
{
    public IBagObj(int id, int nRTTI):base(id,nRTTI)
    {
        nID = id;
        nRefCount = 1;
    }

    public override ISynAtomComp SASCCreator(int nRTTI, int id)
    {
        CTCheck.CHECK(false);
        return null;
    }

    public override void OnPostDelSubComp(int nRTTI, int id)
    {
        CTCheck.CHECK(false);
    }

    protected CTData m_pData;
    public int nID { get; set; }
    public int nOwnerID { get; set; } //物品拥有者ID
    public int nSubID { get; set; }   //物品对应的Bag索引
    public int nBagType { get; set; } //bag类型
    public int nTBID { get; set; }    //对应服务器表ID
    public int nNum { get; set; }     //物品数量
    public int nNew { get; set; }     //是否新物品
    public bool bBind { get; set; }     //保密物品标记
    public int nTime { get; set; }    //使用物品倒计时
    public int nRefCount;
    public int nObjType { get; set; } //物品大类型，用于索引表

    virtual public void UpdateData(IBagObj pData)
    {}
}
