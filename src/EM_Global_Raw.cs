// GlobalParam ids of the equipment upgrade values, under their old numbers: 29 is the cost
// factor of a one-star item (ids for more stars follow it), 34 the base cost, 35 the cost
// multiplier, 37 the crit rate and 38 its decrease per level.
public enum EM_Global_Raw
{
    Global_Raw_29 = (int)GlobalParam.emEquipAttribute_Icon.emEquipStrengthAddCost_Star1,
    Global_Raw_34 = (int)GlobalParam.emEquipAttribute_Icon.emEquipStrengthBaseCount,
    Global_Raw_35 = (int)GlobalParam.emEquipAttribute_Icon.emEquipStrengthLevLer,
    Global_Raw_37 = (int)GlobalParam.emEquipAttribute_Icon.emEquipStrengthRage_Start,
    Global_Raw_38 = (int)GlobalParam.emEquipAttribute_Icon.emEquipStrengthRage_Lerp,
}
