// Engine layers of the game's objects; the barrack figures are on 9 (CUIGeneralInfo).
public enum Layer
{
    Barrack = 9,
}
