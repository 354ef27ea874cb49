// The tutorial's progress kept by the game server stand-in (see GameServer.cs): MsgSetHelpVar {nPos: a
// HelpVar sign, nValue} as CPlayer.SetHelpVar saves it; the login's MsgSyncHelpVar (LoginHandlers) gives
// the values back by sign.
public static class HelpHandlers
{
    [MsgHandler("MsgSetHelpVar")]
    static void OnSetHelpVar(ServerSession s, CTMsg msg)
    {
        int nPos = msg.GetInt("nPos");
        if (nPos >= 0 && nPos < s.Char.m_arryHelpVar.Length)
        {
            s.Char.m_arryHelpVar[nPos] = msg.GetInt("nValue");
        }
    }
}
