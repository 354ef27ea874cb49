/*
 * Loads VIP rewards keyed by VIP level. Each reward has a free bundle and a paid bundle, each held
 * as parallel '|'-separated lists of content IDs and counts. It also has a price, discount, VIP
 * experience and a comment. The comment goes through CStringContainer.Replace, whose content Init
 * loads earlier. The loader sets the emVipReward flag, and GetVipReward returns null for a level
 * that has no row.
 */
using System;
using System.Collections.Generic;

public partial class CTBLInfo
{
    public class CVipReward
    {
        public int nVipLevel;
        public int nFreeIcon;
        /// <summary>
        /// Null when freeContent is empty; otherwise its entries pair by position with listFreeNum.
        /// </summary>
        public List<int> listFreeContent;
        public List<int> listFreeNum;
        public int nBuyIcon;
        /// <summary>
        /// Pairs by position with listBuyNum; both are null when their cells are empty.
        /// </summary>
        public List<int> listBuyContent;
        public List<int> listBuyNum;
        public int nBuyPrice;
        public float fBuyDiscount;
        public int nVipExp;
        public string strComment;
    }

    private Dictionary<int, CVipReward> m_mVipReward = new Dictionary<int, CVipReward>();

    private void LoadVipRewardByLoader(CTBLLoader loader, int nFileIndex = 0)
    {
        int nLineCount = loader.GetLineCount();
        for (int nLine = 0; nLine < nLineCount; nLine++)
        {
            loader.GoToLineByIndex(nLine);
            CVipReward reward = new CVipReward();
            loader.GetIntByName("vipLevel", out reward.nVipLevel);
            loader.GetIntByName("freeIcon", out reward.nFreeIcon);

            string strFreeContent = string.Empty;
            loader.GetStringByName("freeContent", out strFreeContent);
            if (strFreeContent.Length > 0)
            {
                reward.listFreeContent = new List<int>();
                // Example: freeContent "101|102" with freeContentNum "5|1" means 5 of 101 and 1 of
                // 102. The loader does not check that the two lists have the same length.
                string[] arrValue = strFreeContent.Split('|');
                for (int i = 0; i < arrValue.Length; i++)
                    reward.listFreeContent.Add(Convert.ToInt32(arrValue[i]));
            }

            string strFreeNum = string.Empty;
            loader.GetStringByName("freeContentNum", out strFreeNum);
            if (strFreeNum.Length > 0)
            {
                reward.listFreeNum = new List<int>();
                string[] arrValue = strFreeNum.Split('|');
                for (int i = 0; i < arrValue.Length; i++)
                    reward.listFreeNum.Add(Convert.ToInt32(arrValue[i]));
            }

            loader.GetIntByName("buyIcon", out reward.nBuyIcon);

            string strBuyContent = string.Empty;
            loader.GetStringByName("buyContent", out strBuyContent);
            if (strBuyContent.Length > 0)
            {
                reward.listBuyContent = new List<int>();
                string[] arrValue = strBuyContent.Split('|');
                for (int i = 0; i < arrValue.Length; i++)
                    reward.listBuyContent.Add(Convert.ToInt32(arrValue[i]));
            }

            string strBuyNum = string.Empty;
            loader.GetStringByName("buyContentNum", out strBuyNum);
            if (strBuyNum.Length > 0)
            {
                reward.listBuyNum = new List<int>();
                string[] arrValue = strBuyNum.Split('|');
                for (int i = 0; i < arrValue.Length; i++)
                    reward.listBuyNum.Add(Convert.ToInt32(arrValue[i]));
            }

            loader.GetIntByName("buyPrice", out reward.nBuyPrice);
            loader.GetFloatByName("buyDiscount", out reward.fBuyDiscount);
            loader.GetIntByName("VipExp", out reward.nVipExp);
            loader.GetStringByName("comment", out reward.strComment);
            // Replaces the comment text in place, right after it is read.
            CStringContainer.Replace(ref reward.strComment);
            m_mVipReward.Add(reward.nVipLevel, reward);
        }
        m_bInited[(int)emFileUse.emVipReward] = true;
    }

    public CVipReward GetVipReward(int nVipLevel)
    {
        CVipReward reward;
        if (m_mVipReward.TryGetValue(nVipLevel, out reward))
            return reward;
        return null;
    }

    /// <summary>
    /// The row count, which is the number of VIP levels that have a reward.
    /// </summary>
    public int GetVipRewardCount()
    {
        return m_mVipReward.Count;
    }
}
