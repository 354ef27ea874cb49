// A general synced as the hero component type; the data is the same as CCharactorBaseData's.
public class CCharactorHeroData : CCharactorBaseData
{
    public CCharactorHeroData(int id) : base(id)
    {
        m_nRTTI = (int)EM_SAtomCompRTTI.EM_SACRTTI_CHARACTERHERO;
    }
}
