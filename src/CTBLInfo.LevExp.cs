/*
 * Builds per-template experience curves from a table whose rows are levels and whose columns Tmp1
 * to Tmp22 are templates. LoadTmp_ExpUp first creates one ST_TmpLevExp for each template ID from 1
 * to 22. It then fills nLevExp[level] of every template from each row. GetTmpLevExp returns a
 * template's curve, or null for an ID outside 1 to 22.
 */
using System.Collections.Generic;
using UnityEngine;

public partial class CTBLInfo
{
    public enum EM_ExpType
    {
        EM_ExpType_NULL = 0,
        /// <summary>
        /// Start and Tmp1 share the value 1, and MAX is 23, so templates run from 1 to 22.
        /// </summary>
        EM_ExpType_Start = 1,
        EM_ExpType_Tmp1 = 1,
        EM_ExpType_Tmp2,
        EM_ExpType_Tmp3,
        EM_ExpType_Tmp4,
        EM_ExpType_Tmp5,
        EM_ExpType_Tmp6,
        EM_ExpType_Tmp7,
        EM_ExpType_Tmp8,
        EM_ExpType_Tmp9,
        EM_ExpType_Tmp10,
        EM_ExpType_Tmp11,
        EM_ExpType_Tmp12,
        EM_ExpType_Tmp13,
        EM_ExpType_Tmp14,
        EM_ExpType_Tmp15,
        EM_ExpType_Tmp16,
        EM_ExpType_Tmp17,
        EM_ExpType_Tmp18,
        EM_ExpType_Tmp19,
        EM_ExpType_Tmp20,
        EM_ExpType_Tmp21,
        EM_ExpType_VipLev_Tmp22,
        EM_ExpType_MAX,
    }

    public class ST_TmpLevExp
    {
        public enum EM_CONST
        {
            _nMaxdLev = 100,
            _nVipMaxLev = 10,
        }
        public int nID;
        /// <summary>
        /// 101 slots, so levels 0 to 100 index the array directly.
        /// </summary>
        public int[] nLevExp = new int[(int)EM_CONST._nMaxdLev + 1];
    };

    private Dictionary<int, ST_TmpLevExp> m_dicTmpLevExp = new Dictionary<int, ST_TmpLevExp>();

    private void LoadTmp_ExpUp(CTBLLoader loader, int nFileIndex = 0)
    {
        // 22 entries; template n lives at index n - 1.
        ST_TmpLevExp[] arrTmp = new ST_TmpLevExp[(int)EM_ExpType.EM_ExpType_MAX - 1];
        for (int nTmp = (int)EM_ExpType.EM_ExpType_Start; nTmp < (int)EM_ExpType.EM_ExpType_MAX; nTmp++)
        {
            ST_TmpLevExp tmpLevExp = new ST_TmpLevExp();
            tmpLevExp.nID = nTmp;
            m_dicTmpLevExp.Add(tmpLevExp.nID, tmpLevExp);
            arrTmp[nTmp - 1] = tmpLevExp;
        }

        int nLineCount = loader.GetLineCount();
        for (int nLine = 0; nLine < nLineCount; nLine++)
        {
            // Only logs; the loop keeps going, and the level read from the ID column is what
            // indexes nLevExp.
            if (nLine > (int)ST_TmpLevExp.EM_CONST._nMaxdLev)
                Debug.LogError("LoadTmp_ExpUp i > ST_TmpLevExp.EM_CONST._nMaxdLev");

            loader.GoToLineByIndex(nLine);
            int nLev = 0;
            loader.GetIntByName("ID", out nLev);
            int nExp = 0;
            for (int nTmp = (int)EM_ExpType.EM_ExpType_Start; nTmp < (int)EM_ExpType.EM_ExpType_MAX; nTmp++)
            {
                loader.GetIntByName(string.Format("Tmp{0}", nTmp), out nExp);
                // Example: the row with ID 5 and Tmp3 = 1200 sets template 3's nLevExp[5] to 1200.
                // The ID column must stay within 0 to 100 to fit nLevExp.
                arrTmp[nTmp - 1].nLevExp[nLev] = nExp;
            }
        }
    }

    public ST_TmpLevExp GetTmpLevExp(int nID)
    {
        ST_TmpLevExp tmpLevExp;
        m_dicTmpLevExp.TryGetValue(nID, out tmpLevExp);
        return tmpLevExp;
    }
}
