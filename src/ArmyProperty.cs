// Places of the generals in an army; the summit lineup is the normal formation.
public class ArmyProperty
{
    public enum EM_HeroType
    {
        EM_Loc_Summit = (int)CArmy.EM_FormationType.EM_FormationType_Normal,
    }
}
