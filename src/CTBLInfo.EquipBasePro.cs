/*
 * Loads base property blocks for equipment, keyed by the basePropID that equipment rows refer to.
 * Each row fills a fixed array indexed by em_EquipBaseProp, one column per member, and the loader
 * then sets the emEquipBaseProData flag. GetEquipBaseProData returns null when the ID has no row.
 */
using System.Collections.Generic;

public partial class CTBLInfo
{
    public class ST_EquipBaseProData
    {
        /// <summary>
        /// Members double as array indexes, from HPMax at 0 to SuckHPPer at 11.
        /// em_EquipBaseProp_MAX, 12, sizes the array.
        /// </summary>
        public enum em_EquipBaseProp
        {
            em_EquipBaseProp_HPMax = 0,
            em_EquipBaseProp_Speed,
            em_EquipBaseProp_PhyAtt,
            em_EquipBaseProp_PhyDef,
            em_EquipBaseProp_MagAtt,
            em_EquipBaseProp_MagDef,
            em_EquipBaseProp_CritLev,
            em_EquipBaseProp_PVPDefLev,
            em_EquipBaseProp_HitLev,
            em_EquipBaseProp_DodgeLev,
            em_EquipBaseProp_SuckHP,
            em_EquipBaseProp_SuckHPPer,

            em_EquipBaseProp_MAX
        };

        public int		nID;	//this ID is equipment's basePropID

        /// <summary>
        /// Read a value as nEquipmentBaseProp[(int)em_EquipBaseProp.em_EquipBaseProp_PhyAtt], which
        /// is index 2.
        /// </summary>
        public int[] nEquipmentBaseProp = new int[(int)em_EquipBaseProp.em_EquipBaseProp_MAX];
    };

    protected Dictionary<int, ST_EquipBaseProData> m_mEquipmentBaseProp = new Dictionary<int, ST_EquipBaseProData>();

    public void LoadEquipBaseProDataByLoader(CTBLLoader loader, int nFileIndex = 0)
    {
        int nLineCount = loader.GetLineCount();
        for (int nLine = 0; nLine < nLineCount; nLine++)
        {
            loader.GoToLineByIndex(nLine);
            ST_EquipBaseProData data = new ST_EquipBaseProData();
            loader.GetIntByName("ID", out data.nID);
            // Each column name is the member name without its prefix. Adding a property needs a
            // new member before MAX and a matching read here.
            loader.GetIntByName("HPMax", out data.nEquipmentBaseProp[(int)ST_EquipBaseProData.em_EquipBaseProp.em_EquipBaseProp_HPMax]);
            loader.GetIntByName("Speed", out data.nEquipmentBaseProp[(int)ST_EquipBaseProData.em_EquipBaseProp.em_EquipBaseProp_Speed]);
            loader.GetIntByName("PhyAtt", out data.nEquipmentBaseProp[(int)ST_EquipBaseProData.em_EquipBaseProp.em_EquipBaseProp_PhyAtt]);
            loader.GetIntByName("PhyDef", out data.nEquipmentBaseProp[(int)ST_EquipBaseProData.em_EquipBaseProp.em_EquipBaseProp_PhyDef]);
            loader.GetIntByName("MagAtt", out data.nEquipmentBaseProp[(int)ST_EquipBaseProData.em_EquipBaseProp.em_EquipBaseProp_MagAtt]);
            loader.GetIntByName("MagDef", out data.nEquipmentBaseProp[(int)ST_EquipBaseProData.em_EquipBaseProp.em_EquipBaseProp_MagDef]);
            loader.GetIntByName("CritLev", out data.nEquipmentBaseProp[(int)ST_EquipBaseProData.em_EquipBaseProp.em_EquipBaseProp_CritLev]);
            loader.GetIntByName("PVPDefLev", out data.nEquipmentBaseProp[(int)ST_EquipBaseProData.em_EquipBaseProp.em_EquipBaseProp_PVPDefLev]);
            loader.GetIntByName("HitLev", out data.nEquipmentBaseProp[(int)ST_EquipBaseProData.em_EquipBaseProp.em_EquipBaseProp_HitLev]);
            loader.GetIntByName("DodgeLev", out data.nEquipmentBaseProp[(int)ST_EquipBaseProData.em_EquipBaseProp.em_EquipBaseProp_DodgeLev]);
            loader.GetIntByName("SuckHP", out data.nEquipmentBaseProp[(int)ST_EquipBaseProData.em_EquipBaseProp.em_EquipBaseProp_SuckHP]);
            loader.GetIntByName("SuckHPPer", out data.nEquipmentBaseProp[(int)ST_EquipBaseProData.em_EquipBaseProp.em_EquipBaseProp_SuckHPPer]);
            // Dictionary.Add throws on a repeated ID.
            m_mEquipmentBaseProp.Add(data.nID, data);
        }
        m_bInited[(int)emFileUse.emEquipBaseProData] = true;
    }

    public ST_EquipBaseProData GetEquipBaseProData(int id)
    {
        ST_EquipBaseProData data;
        if (m_mEquipmentBaseProp.TryGetValue(id, out data))
            return data;
        return null;
    }
}
