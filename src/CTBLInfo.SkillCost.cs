/*
 * Loads skill upgrade costs indexed by quality and then by level. Each row adds its cost to the
 * inner dictionary for its quality, creating that dictionary on first use. The emSkillCost flag is
 * set after the last row. GetSkillCostInfo needs both keys and returns null otherwise.
 */
using System.Collections.Generic;
using UnityEngine;

public partial class CTBLInfo
{
    public class CSkillCostInfo
    {
        public int nId;
        public int nQuality;
        public int nLevel;
        public int nMaterial;
        public int nNum;
        public int nCostMoney;
    }

    /// <summary>
    /// Quality, then level. Example: GetSkillCostInfo(3, 5) reads m_mSkillCostInfo[3][5].
    /// </summary>
    private Dictionary<int, Dictionary<int, CSkillCostInfo>> m_mSkillCostInfo = new Dictionary<int, Dictionary<int, CSkillCostInfo>>();

    private void LoadSkillCostInfoByLoader(CTBLLoader loader, int nFileIndex = 0)
    {
        int nLineCount = loader.GetLineCount();
        for (int nLine = 0; nLine < nLineCount; nLine++)
        {
            loader.GoToLineByIndex(nLine);
            CSkillCostInfo cost = new CSkillCostInfo();
            loader.GetIntByName("ID", out cost.nId);
            loader.GetIntByName("Quality", out cost.nQuality);
            loader.GetIntByName("Level", out cost.nLevel);
            loader.GetIntByName("Material", out cost.nMaterial);
            loader.GetIntByName("Num", out cost.nNum);
            loader.GetIntByName("CostMoney", out cost.nCostMoney);

            Dictionary<int, CSkillCostInfo> dicLevel;
            if (m_mSkillCostInfo.TryGetValue(cost.nQuality, out dicLevel))
            {
                // A second row with the same quality and level makes Add throw.
                dicLevel.Add(cost.nLevel, cost);
            }
            else
            {
                dicLevel = new Dictionary<int, CSkillCostInfo>();
                dicLevel.Add(cost.nLevel, cost);
                m_mSkillCostInfo.Add(cost.nQuality, dicLevel);
            }
        }
        m_bInited[(int)emFileUse.emSkillCost] = true;
    }

    public CSkillCostInfo GetSkillCostInfo(int nQuality, int nLevel)
    {
        Dictionary<int, CSkillCostInfo> dicLevel;
        CSkillCostInfo cost;
        // && stops at the first miss, so an unknown quality never touches dicLevel.
        if (m_mSkillCostInfo.TryGetValue(nQuality, out dicLevel) && dicLevel.TryGetValue(nLevel, out cost))
            return cost;
        return null;
    }
}
