/// <summary>
/// Keeps integer stats in a table of stat type by source part, such as base, items or skills, and
/// holds the Final column equal to the sum of all earlier parts. SetData and ResetData recompute
/// Final for each type they touch, and Copy takes over the whole table at once.
/// </summary>
public class CMultiData {

    public enum EM_DataPart {
        EM_DataPart_Base = 0,
        EM_DataPart_Item,                   // 道具
        EM_DataPart_Status,
        EM_DataPart_Addi,
        EM_DataPart_Skill,                  // 技能
        EM_DataPart_Final,
        EM_DataPart_MAX
    };

    public enum EM_DataType {
        EM_DataType_Att = 0,
        EM_DataType_Def,
        EM_DataType_HPMax,
        EM_DataType_BaseAttr,
        /// <summary>
        /// Str shares value 3 with BaseAttr, so Int is 4, Ord is 5 and MAX is 6.
        /// </summary>
        EM_DataType_Str = EM_DataType_BaseAttr,
        EM_DataType_Int,
        EM_DataType_Ord,
        EM_DataType_MAX
    };

    /// <summary>
    /// The values are single bits, so several can be combined in one int.
    /// </summary>
    public enum EM_FightFlag {
        EM_FightFlag_NULL = 0x00000000,
        EM_FightFlag_ReLive = 0x00000001,
        EM_FightFlag_Miss = 0x00000002,
        EM_FightFlag_BeKill = 0x00000004,
        EM_FightFlag_BackStrike = 0x00000008,
        EM_FightFlag_CriticalHit = 0x00000010,
        EM_FightFlag_DeadHit = 0x00000020,
        EM_FightFlag_Cancel = 0x00000040,
        EM_FightFlag_Dodge = 0x00000080,
        EM_FightFlag_DECHurt = 0x00000100,
        EM_FightFlag_DECMagic = 0x00000200,
        EM_FightFlag_SuckDamage = 0x00000400,
        EM_FightFlag_Immunity = 0x00000800,
        EM_FightFlag_Hit = 0x00001000,
        EM_FightFlag_Error = 0x00002000,
    };

    private int[,] m_nDataSet = new int[(int)EM_DataType.EM_DataType_MAX, (int)EM_DataPart.EM_DataPart_MAX];

    public CMultiData() { }

    public static bool IsValidType(int nType) {
        return nType >= 0 && nType < (int)EM_DataType.EM_DataType_MAX;
    }
    public static bool IsValidPart(int nPart) {
        return nPart >= 0 && nPart < (int)EM_DataPart.EM_DataPart_MAX;
    }

    /// <summary>
    /// Zeroes one part for all types and recomputes each total; resetting Final itself just
    /// rebuilds it from the other parts.
    /// </summary>
    public void ResetData(EM_DataPart emPart) {
        for (int i = 0; i < (int)EM_DataType.EM_DataType_MAX; ++i) {
            m_nDataSet[i, (int)emPart] = 0;
            CalcFinal((EM_DataType)i);
        }
    }

    /// <summary>
    /// Final is copied too, so no recomputation is needed.
    /// </summary>
    public void Copy(CMultiData pFightData) {
        CTCheck.CHECK(pFightData != null);
        for (int i = 0; i < (int)EM_DataType.EM_DataType_MAX; ++i) {
            for (int j = 0; j < (int)EM_DataPart.EM_DataPart_MAX; ++j) {
                m_nDataSet[i, j] = pFightData.m_nDataSet[i, j];
            }
        }
    }

    /// <summary>
    /// The float is truncated toward zero, so 12.9 stores 12 and -1.5 stores -1. A value written to
    /// Final is overwritten at once by CalcFinal.
    /// </summary>
    public void SetData(EM_DataType emType, EM_DataPart emPart, float fValue) {
        CTCheck.CHECK(IsValidType((int)emType));
        CTCheck.CHECK(IsValidPart((int)emPart));

        m_nDataSet[(int)emType, (int)emPart] = (int)fValue;
        CalcFinal(emType);
    }
    public float GetData(EM_DataType emType, EM_DataPart emPart) {
        CTCheck.CHECK(IsValidType((int)emType));
        CTCheck.CHECK(IsValidPart((int)emPart));

        return m_nDataSet[(int)emType, (int)emPart];
    }

    /// <summary>
    /// For example, Att with Base 100, Item 20, Addi 5 and Skill -10 gives a Final of 115.
    /// </summary>
    private void CalcFinal(EM_DataType emType) {
        CTCheck.CHECK(IsValidType((int)emType));

        m_nDataSet[(int)emType, (int)EM_DataPart.EM_DataPart_Final] = 0;
        for (int i = 0; i < (int)EM_DataPart.EM_DataPart_Final; ++i) {
            m_nDataSet[(int)emType, (int)EM_DataPart.EM_DataPart_Final] += m_nDataSet[(int)emType, i];
        }
    }
}
