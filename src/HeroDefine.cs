// Sizes of an army.
public static class HeroDefine
{
    public const int MaxArmyHeroInBattle = CArmy.MAXHEROCOUNT;
}
