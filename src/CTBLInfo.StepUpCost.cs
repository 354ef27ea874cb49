/*
 * Loads soldier step-up costs keyed by step number, which is read from the Id column into nStep.
 * GetStepUpCost returns null when the step has no row.
 */
using System.Collections.Generic;
using UnityEngine;

public partial class CTBLInfo
{
    public class ST_StepUpCost
    {
        public int nStep;
        public int nMaterial;
        public int nMaterialNum;
        public int nSouls;
        public int nNeedLev;
    }

    private Dictionary<int, ST_StepUpCost> m_mStepUpCost = new Dictionary<int, ST_StepUpCost>();

    private void LoadSoldierStepCostInfo(CTBLLoader loader, int nFileIndex = 0)
    {
        int nLineCount = loader.GetLineCount();
        for (int nLine = 0; nLine < nLineCount; nLine++)
        {
            loader.GoToLineByIndex(nLine);
            ST_StepUpCost cost = new ST_StepUpCost();
            // The Id column holds the step number.
            loader.GetIntByName("Id", out cost.nStep);
            loader.GetIntByName("Material", out cost.nMaterial);
            loader.GetIntByName("MaterialNum", out cost.nMaterialNum);
            loader.GetIntByName("Souls", out cost.nSouls);
            loader.GetIntByName("NeedLev", out cost.nNeedLev);
            // Add throws if a step repeats.
            m_mStepUpCost.Add(cost.nStep, cost);
        }
    }

    public ST_StepUpCost GetStepUpCost(int nStep)
    {
        ST_StepUpCost cost = null;
        if (m_mStepUpCost.TryGetValue(nStep, out cost))
            return cost;
        return null;
    }
}
