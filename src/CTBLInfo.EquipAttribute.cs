/*
 * Reads equipment attribute rows keyed by ID. Each row has six Pro values and three StrengthPro
 * values taken from numbered columns. GetEquipAttribute returns null for unknown IDs.
 */
using System.Collections.Generic;
using UnityEngine;

public partial class CTBLInfo
{
    public class ST_EquipAttribute
    {
        public int nID;
        /// <summary>
        /// Sized 6 to match columns Pro1 to Pro6; index i reads column Pro{i + 1}.
        /// </summary>
        public int[] nPro = new int[6];
        /// <summary>
        /// Sized 3 to match columns StrengthPro1 to StrengthPro3.
        /// </summary>
        public int[] nStrengthPro = new int[3];
    }

    private Dictionary<int, ST_EquipAttribute> m_mEquipAttribute = new Dictionary<int, ST_EquipAttribute>();

    public void LoadEquipAttribute(CTBLLoader loader, int nFileIndex = 0)
    {
        int nLineCount = loader.GetLineCount();
        for (int nLine = 0; nLine < nLineCount; nLine++)
        {
            loader.GoToLineByIndex(nLine);
            ST_EquipAttribute attribute = new ST_EquipAttribute();
            loader.GetIntByName("ID", out attribute.nID);
            for (int i = 0; i < attribute.nPro.Length; i++)
            {
                // Example: i = 0 reads "Pro1" into nPro[0], and i = 5 reads "Pro6" into nPro[5].
                loader.GetIntByName(string.Format("Pro{0}", i + 1), out attribute.nPro[i]);
            }
            for (int i = 0; i < attribute.nStrengthPro.Length; i++)
            {
                loader.GetIntByName(string.Format("StrengthPro{0}", i + 1), out attribute.nStrengthPro[i]);
            }
            m_mEquipAttribute.Add(attribute.nID, attribute);
        }
    }

    public ST_EquipAttribute GetEquipAttribute(int nTBID)
    {
        ST_EquipAttribute attribute = null;
        if (m_mEquipAttribute.TryGetValue(nTBID, out attribute))
            return attribute;
        return null;
    }
}
