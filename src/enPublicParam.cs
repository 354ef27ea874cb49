// GlobalParam ids of the levels that open the home menu's functions.
public enum enPublicParam
{
    QuestOpenLever = (int)GlobalParam.emPararmDef.OpenMission,
    PVPOpenLevel = (int)GlobalParam.emPararmDef.OpenPVP,
    TrialsOpenLevel = (int)GlobalParam.emPararmDef.OpenTrials,
    ActionOpenLevel = (int)GlobalParam.emPararmDef.OpenEvent,
    AllianceOpenLevel = (int)GlobalParam.emPararmDef.OpenAlliance,
}
