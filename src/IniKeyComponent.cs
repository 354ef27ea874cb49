/// <summary>
/// Stores an expression's key text as given, already trimmed when the caller asked for it; parsing
/// always succeeds, and Clear resets the key to empty.
/// </summary>
public class IniKeyComponent : IniComponent
{
    private string m_strKey;

    public IniKeyComponent()
    {
    }

    public string GetKey()
    {
        return m_strKey;
    }

    protected override bool _Parse(ref string key)
    {
        m_strKey = key;
        return true;
    }

    public override void Clear()
    {
        m_strKey = System.String.Empty;
    }

}
