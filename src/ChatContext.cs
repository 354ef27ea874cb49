/// <summary>
/// Holds chat settings: a fixed send cooldown and color strings for the name prefix, content and
/// postfix, set once in the constructor, plus the mutable time of the last send for rate limiting.
/// </summary>
public class ChatContext
{
    //  上一次发言的时间 (用于控制发言频率)
    public float m_fLastSendingTime = 0;

    // 发言CD时间
    public readonly float m_fChatCD;

    // 聊天时，角色名前缀及前缀颜色
    public readonly string m_strPrefixColor;

    /// 聊天时，聊天内容的颜色
    public readonly string m_strContentColor;

    /// 聊天时，角色名后缀及后缀颜色
    public readonly string m_strPostfixColor;

    public ChatContext(float fChatCD,
        string prefixColor,
        string contentColor,
        string postfixColor)
    {
        m_fChatCD = fChatCD;
        m_strPrefixColor = prefixColor;
        m_strContentColor = contentColor;
        m_strPostfixColor = postfixColor;
    }
}
