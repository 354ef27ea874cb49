// GlobalParam ids; the general rank frames start at the hero quality icons, one per rank.
public enum EMGLOBAL_DEF
{
    GENERAL_RANK_FRAME_BEGIN = (int)GlobalParam.emPararmDef_CommonIcon.emPararmDef_HeroQualIcon,
}
