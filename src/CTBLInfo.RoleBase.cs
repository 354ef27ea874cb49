/*
 * Holds the picture path table and the role base properties. LoadPicInfoByLoader stores picture
 * paths by ID and sets the emPicInfo flag; ST_CommonIconInfo reads these paths through GetPicInfo.
 * LoadRoleProBaseByLoader reads eleven numbered values per role ID, indexed by emRoleRoleBase.
 * GetRoleBasePro returns one of these values, or 0 for an unknown ID.
 */
using System.Collections.Generic;

public partial class CTBLInfo
{
    /// <summary>
    /// Members index m_fRoleBasePro, from EM_HP at 0 to EM_SDef at 10. EM_Max, 11, is the array
    /// length.
    /// </summary>
    public enum emRoleRoleBase
    {
        EM_HP = 0,
        EM_Speed,
        EM_PhyAtt,
        EM_PhyDef,
        EM_MagAtt,
        EM_MagDef,
        EM_CritLev,
        EM_PVPDefLev,
        EM_HitLev,
        EM_DodgeLev,
        EM_SDef,
        EM_Max,
    }

    public class ST_PicBase
    {
        public int nID;
        public string strPath;
    };

    public class RoleRoleBase
    {
        public float[] m_fRoleBasePro = new float[(int)emRoleRoleBase.EM_Max];
    }

    protected Dictionary<int, ST_PicBase> m_mPicInfo = new Dictionary<int, ST_PicBase>();
    protected Dictionary<int, RoleRoleBase> m_mCharBase = new Dictionary<int, RoleRoleBase>();

    private void LoadPicInfoByLoader(CTBLLoader loader, int nFileIndex = 0)
    {
        int nLineCount = loader.GetLineCount();
        for (int nLine = 0; nLine < nLineCount; nLine++)
        {
            loader.GoToLineByIndex(nLine);
            ST_PicBase pic = new ST_PicBase();
            loader.GetIntByName("ID", out pic.nID);
            loader.GetStringByName("Path", out pic.strPath);
            m_mPicInfo.Add(pic.nID, pic);
        }
        m_bInited[(int)emFileUse.emPicInfo] = true;
    }

    public ST_PicBase GetPicInfo(int nID)
    {
        ST_PicBase pic;
        if (m_mPicInfo.TryGetValue(nID, out pic))
            return pic;
        return null;
    }

    public void LoadRoleProBaseByLoader(CTBLLoader loader, int nFileIndex = 0)
    {
        int nLineCount = loader.GetLineCount();
        for (int nLine = 0; nLine < nLineCount; nLine++)
        {
            loader.GoToLineByIndex(nLine);
            int nID = 0;
            loader.GetIntByName("ID", out nID);
            RoleRoleBase roleBase = new RoleRoleBase();
            for (int i = 0; i < (int)emRoleRoleBase.EM_Max; i++)
            {
                // Value i fills index i, so columns Value0 to Value10 line up with the enum.
                // Example: "Value2" fills the EM_PhyAtt entry.
                loader.GetFloatByName("Value" + i, out roleBase.m_fRoleBasePro[i]);
            }
            m_mCharBase.Add(nID, roleBase);
        }
        m_bInited[(int)emFileUse.emRoleProBase] = true;
    }

    /// <summary>
    /// nType must be 0 to 10. When the ID exists, an out-of-range value throws
    /// IndexOutOfRangeException.
    /// </summary>
    public float GetRoleBasePro(int nID, int nType)
    {
        RoleRoleBase roleBase;
        if (m_mCharBase.TryGetValue(nID, out roleBase))
            return roleBase.m_fRoleBasePro[nType];
        return 0f;
    }
}
