/*
 * Loads recruit entries and makes weighted random draws from them. Each row is stored by ID and
 * also appended to a pool for its recruit type. GetRecruitByType(type) draws one entry with a
 * chance proportional to nPro. The overload that takes an array draws nine distinct entries. For
 * MoneyTen and RiceTen it fills the tenth slot from the matching reward pool.
 */
using System;
using System.Collections.Generic;
public partial class CTBLInfo
{
    public enum EM_RecruitType
    {
        MoneyOnce,
        MoneyTen,
        RiceOnce,
        RiceTen,
        MoneyTenReward,
        RiceTenReward,
        MoneyOnceShow,
        MoneyTenShow,
        RiceOnceShow,
        RiceTenShow,
        ItemOnce,
    }

    public enum EM_RewardType
    {
        Item,
        Hero,
    }

    public class ST_Recruit
    {
        public int nID;
        public EM_RecruitType emRecruitType;
        public EM_RewardType emRewardType;
        public int nRewardID;
        /// <summary>
        /// Draw weight: an entry's chance is nPro divided by the total weight of its pool.
        /// </summary>
        public int nPro;
    }

    private Dictionary<int, ST_Recruit> m_mRecruit = new Dictionary<int, ST_Recruit>();
    /// <summary>
    /// Recruit type to every row of that type, in file order, used as the draw pool.
    /// </summary>
    private Dictionary<EM_RecruitType, List<ST_Recruit>> m_mRecruitRand = new Dictionary<EM_RecruitType, List<ST_Recruit>>();

    public void LoadRecruit(CTBLLoader loader, int nFileIndex = 0)
    {
        int nLineCount = loader.GetLineCount();
        for (int nLine = 0; nLine < nLineCount; nLine++)
        {
            loader.GoToLineByIndex(nLine);
            ST_Recruit recruit = new ST_Recruit();
            loader.GetIntByName("ID", out recruit.nID);

            string strType;
            loader.GetStringByName("RecruitType", out strType);
            // Both RecruitType and RewardType must name enum members, or Enum.Parse throws.
            recruit.emRecruitType = (EM_RecruitType)Enum.Parse(typeof(EM_RecruitType), strType);
            strType = string.Empty;
            loader.GetStringByName("RewardType", out strType);
            recruit.emRewardType = (EM_RewardType)Enum.Parse(typeof(EM_RewardType), strType);

            loader.GetIntByName("RewardTBID", out recruit.nRewardID);
            loader.GetIntByName("Pro", out recruit.nPro);
            m_mRecruit.Add(recruit.nID, recruit);

            List<ST_Recruit> listRecruit = null;
            if (m_mRecruitRand.TryGetValue(recruit.emRecruitType, out listRecruit))
            {
                listRecruit.Add(recruit);
            }
            else
            {
                listRecruit = new List<ST_Recruit>();
                listRecruit.Add(recruit);
                m_mRecruitRand.Add(recruit.emRecruitType, listRecruit);
            }
        }
    }

    public ST_Recruit GetRecruit(int nTBID)
    {
        ST_Recruit recruit = null;
        if (m_mRecruit.TryGetValue(nTBID, out recruit))
            return recruit;
        return null;
    }

    public List<ST_Recruit> GetRecruitTypeList(EM_RecruitType emType)
    {
        List<ST_Recruit> listRecruit = null;
        if (m_mRecruitRand.TryGetValue(emType, out listRecruit))
            return listRecruit;
        return null;
    }

    public ST_Recruit GetRecruitByType(EM_RecruitType emType)
    {
        List<ST_Recruit> listRecruit = null;
        if (!m_mRecruitRand.TryGetValue(emType, out listRecruit))
            return null;

        int nTotalPro = 0;
        for (int i = 0; i < listRecruit.Count; i++)
            nTotalPro += listRecruit[i].nPro;

        // Random.Range with int arguments excludes the upper bound, so nRand runs from 0 to
        // nTotalPro - 1. Example: weights 10, 30 and 60 give a total of 100; nRand 25 is not under
        // 10 but is under 40, so the second entry is picked. With a total of 0 no entry qualifies
        // and null is returned.
        int nRand = UnityEngine.Random.Range(0, nTotalPro);
        int nSum = 0;
        for (int i = 0; i < listRecruit.Count; i++)
        {
            nSum += listRecruit[i].nPro;
            if (nRand < nSum)
                return listRecruit[i];
        }
        return null;
    }

    /// <summary>
    /// arry needs at least 9 slots, or 10 for MoneyTen and RiceTen.
    /// </summary>
    public void GetRecruitByType(EM_RecruitType emType, int[] arry)
    {
        List<ST_Recruit> listRecruit = null;
        if (!m_mRecruitRand.TryGetValue(emType, out listRecruit))
            return;

        int nTotalPro = 0;
        // A working copy, so picked entries can be removed without touching the shared pool.
        List<ST_Recruit> listLeft = new List<ST_Recruit>();
        for (int i = 0; i < listRecruit.Count; i++)
        {
            nTotalPro += listRecruit[i].nPro;
            listLeft.Add(listRecruit[i]);
        }

        int nIndex = 0;
        // Nine draws without repetition: each pick is removed from listLeft and its weight
        // subtracted from nTotalPro, so later draws are weighted over what remains.
        for (; nIndex < 9; nIndex++)
        {
            int nRand = UnityEngine.Random.Range(0, nTotalPro);
            int nSum = 0;
            for (int i = 0; i < listLeft.Count; i++)
            {
                nSum += listLeft[i].nPro;
                if (nRand < nSum)
                {
                    nTotalPro -= listLeft[i].nPro;
                    arry[nIndex] = listLeft[i].nID;
                    // Once the pool is used up, nTotalPro is 0 and no entry matches, so the
                    // remaining slots keep whatever arry already held.
                    listLeft.RemoveAt(i);
                    break;
                }
            }
        }

        // nIndex is 9 after the loop, so the reward pick fills the tenth slot; other types leave
        // that slot untouched.
        switch (emType)
        {
            case EM_RecruitType.MoneyTen:
                // Needs a MoneyTenReward pool with a positive total weight, since the single-draw
                // overload returns null otherwise. The RiceTenReward pool needs the same.
                arry[nIndex] = GetRecruitByType(EM_RecruitType.MoneyTenReward).nID;
                break;
            case EM_RecruitType.RiceTen:
                arry[nIndex] = GetRecruitByType(EM_RecruitType.RiceTenReward).nID;
                break;
        }
    }
}
