/*
 * Describes per-VIP-level allowances: counts for strengthening, challenges, baptize, spirit,
 * duels, three hire tiers, stamina, exchange and ArpuUp. LoadVipRight stores one ST_PlayerVipRight
 * per VipLev, and GetPlayerVipRight looks it up. GetCountByType turns an emPlayerVipRightType
 * value into the matching count. The duel count is reported relative to the level-0 row, so that
 * row must exist.
 */
using System.Collections.Generic;

public partial class CTBLInfo
{
    /// <summary>
    /// These are the integers GetCountByType switches on, numbered from 0 in declaration order.
    /// </summary>
    public enum emPlayerVipRightType
    {
        emPlayerVipRightType_StrenthCriticle,
        emPlayerVipRightType_BaptizeCount,
        emPlayerVipRightType_SpiritCount,
        emPlayerVipRightType_DuelCount,

        emPlayerVipRightType_HireTCount,
        emPlayerVipRightType_HireHCount,
        emPlayerVipRightType_HireKCount,

        emPlayerVipRightType_StaminaCount,
        emPlayerVipRightType_ChallengeCount,
        emPlayerVipRightType_ExchangeCount,
        emPlayerVipRightType_ArpuUpCount,
    };

    /// <summary>
    /// Indexes nHireCount: Ten is 0, Hundred 1 and TenThousand 2, and Max, 3, is the array length.
    /// </summary>
    public enum emMateHireType
    {
        emMateHireType_Ten = 0,
        emMateHireType_Hundred,
        emMateHireType_TenThousand,
        emMateHireType_Max,
    }

    /// <summary>
    /// Only emPlayerType_Normal, 0, is used here, as the baseline VIP level.
    /// </summary>
    public enum emPlayerVipType
    {
        emPlayerType_Normal = 0,
        emPlayerType_Vip1,
        emPlayerType_Vip2,
        emPlayerType_Vip3,
        emPlayerType_Vip4,
        emPlayerType_Vip5,
    }

    public class ST_PlayerVipRight
    {
        public int nVipLev;
        public int nStrengthCount;
        public int nChallengeCount;
        public int nBaptizeCount;
        public int nSpiritCount;
        public int nDuelCount;
        public int[] nHireCount = new int[(int)emMateHireType.emMateHireType_Max];
        public int nStamineNum;
        public int nExchangeCount;
        public int nArpuUpCount;
        /// <summary>
        /// Takes the right type as an int; a type without a case returns 0.
        /// </summary>
        public int GetCountByType(int nType)
        {
            int nCount = 0;
            switch (nType)
            {
                case (int)emPlayerVipRightType.emPlayerVipRightType_StrenthCriticle:
                    nCount = nStrengthCount;
                    break;
                case (int)emPlayerVipRightType.emPlayerVipRightType_BaptizeCount:
                    nCount = nBaptizeCount;
                    break;
                case (int)emPlayerVipRightType.emPlayerVipRightType_SpiritCount:
                    nCount = nSpiritCount;
                    break;
                case (int)emPlayerVipRightType.emPlayerVipRightType_DuelCount:
                    // Reports the extra duels over the non-VIP level. Example: 8 at this level and
                    // 5 at level 0 gives 3. GetPlayerVipRight(0) must find a row, or this line
                    // throws.
                    nCount = nDuelCount - CTBLInfo.Inst.GetPlayerVipRight((int)emPlayerVipType.emPlayerType_Normal).nDuelCount;
                    break;
                case (int)emPlayerVipRightType.emPlayerVipRightType_HireTCount:
                    nCount = nHireCount[(int)emMateHireType.emMateHireType_Ten];
                    break;
                case (int)emPlayerVipRightType.emPlayerVipRightType_HireHCount:
                    nCount = nHireCount[(int)emMateHireType.emMateHireType_Hundred];
                    break;
                case (int)emPlayerVipRightType.emPlayerVipRightType_HireKCount:
                    nCount = nHireCount[(int)emMateHireType.emMateHireType_TenThousand];
                    break;
                case (int)emPlayerVipRightType.emPlayerVipRightType_StaminaCount:
                    nCount = nStamineNum;
                    break;
                case (int)emPlayerVipRightType.emPlayerVipRightType_ChallengeCount:
                    nCount = nChallengeCount;
                    break;
                case (int)emPlayerVipRightType.emPlayerVipRightType_ExchangeCount:
                    nCount = nExchangeCount;
                    break;
            }
            return nCount;
        }
    }

    private Dictionary<int, ST_PlayerVipRight> m_PlayerVipRight = new Dictionary<int, ST_PlayerVipRight>();

    /// <summary>
    /// Each field is read from the column of the same name, except that nStamineNum comes from
    /// StamineCount. The three hire counts land in nHireCount by emMateHireType index.
    /// </summary>
    private void LoadVipRight(CTBLLoader loader, int nFileIndex = 0)
    {
        int nLineCount = loader.GetLineCount();
        for (int nLine = 0; nLine < nLineCount; nLine++)
        {
            ST_PlayerVipRight right = new ST_PlayerVipRight();
            loader.GoToLineByIndex(nLine);
            loader.GetIntByName("VipLev", out right.nVipLev);
            loader.GetIntByName("StrengthCount", out right.nStrengthCount);
            loader.GetIntByName("ChallengeCount", out right.nChallengeCount);
            loader.GetIntByName("BaptizeCount", out right.nBaptizeCount);
            loader.GetIntByName("SpiritCount", out right.nSpiritCount);
            loader.GetIntByName("DuelCount", out right.nDuelCount);
            loader.GetIntByName("HireTCount", out right.nHireCount[(int)emMateHireType.emMateHireType_Ten]);
            loader.GetIntByName("HireHCount", out right.nHireCount[(int)emMateHireType.emMateHireType_Hundred]);
            loader.GetIntByName("HireKCount", out right.nHireCount[(int)emMateHireType.emMateHireType_TenThousand]);
            loader.GetIntByName("StamineCount", out right.nStamineNum);
            loader.GetIntByName("ExchangeCount", out right.nExchangeCount);
            loader.GetIntByName("ArpuUpCount", out right.nArpuUpCount);
            // Add throws if a VIP level repeats.
            m_PlayerVipRight.Add(right.nVipLev, right);
        }
    }

    /// <summary>
    /// Returns null for an unknown level.
    /// </summary>
    public ST_PlayerVipRight GetPlayerVipRight(int nVipLev)
    {
        ST_PlayerVipRight right = null;
        m_PlayerVipRight.TryGetValue(nVipLev, out right);
        return right;
    }
}
