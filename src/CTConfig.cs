// Numbers shared with the server: record types, sizes and the states the server stores.
public class CTConfig
{
    public enum EM_DBRecordDef
    {
        EM_DBR_CHAR_BRIEF = (int)ITMsgProc.EM_TMSGDEF.EM_TDATA_PlayerBrief,
        EM_DBR_SKILL_DATA = (int)ITMsgProc.EM_TMSGDEF.EM_TDATA_SKILL,
    }

    // 与 CBag.EM_BAGOBJ 相同
    public enum EM_TradePackage
    {
        EM_PACK_ITEM = (int)CBag.EM_BAGOBJ.Item,
        EM_PACK_EQUIP = (int)CBag.EM_BAGOBJ.Equip,
        EM_PACK_MATERIAL = (int)CBag.EM_BAGOBJ.Mat,
    }

    public enum EM_EquipCountDef
    {
        ECOUNT_SUM = (int)CTBLInfo.ST_BagEquipInfo.EM_EquipPos.EM_EquipPos_Max,
    }

    public enum EM_Skill_Loc
    {
        EM_SKILL_LOC_NUM = 4,
    }

    // 品质即 UIHelpVars 的品质颜色序号
    public enum EM_Skill_Quality
    {
        EM_SKILL_QUALITY_WHITE = 1,
        EM_SKILL_QUALITY_GREEN = 2,
        EM_SKILL_QUALITY_BLUE = 3,
    }

    public enum EM_Char_PackageSize
    {
        EM_CHAR_PACKAGE_SIZE = CArmy.MAXHEROCOUNT,
    }

    public enum EM_HelpVar
    {
        EM_HV_COUNT = 256,
    }

    // 帮助变量的值: 0 未开始, 1 进行中, 2 结束
    public enum EM_HelpVarSign
    {
        EM_HHSV_END = 2,
    }

    public enum EM_SaveHelpVarSign
    {
        EM_SHV_NOT = 0,
    }
}
