// Equipment upgrade levels that change a rule.
public enum EM_SumLev
{
    Lev_10 = 10,
}
