/// <summary>
/// Maps a state machine type to its concrete machine; formation machines need an owner that is an
/// SMOwner_Tree, and any other type returns null.
/// </summary>
public static class SMCreateor
{
    public static StateMachine CreateSM(SMOwner owner, EM_SMType smType)
    {
        StateMachine sm = null;
        switch (smType)
        {
            case EM_SMType.EM_SMType_TestSoldier:
                {
                    sm = new CSM_TestSoldier(owner, smType);
                    break;
                }
            case EM_SMType.EM_SMType_TestFormation:
                {
                    sm = new CSM_TestFormation((SMOwner_Tree)owner, smType);
                    break;
                }
        }  
        return sm;
    }
};
