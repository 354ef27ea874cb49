// A formation laid out (MsgLayout, CUILayout.AnalyzeDifferences) on the game server stand-in (see GameServer.cs): the
// character's generals in the places of one formation type, the army sent back, and the return code that tells the
// window that asked what comes next (CReturnCode: layout done, or the battle of a ready-war window).
public static class LayoutHandlers
{
    static readonly CReturnCode.Code[] s_arryCode =
    {
        CReturnCode.Code.LayoutComplate,
        CReturnCode.Code.LayoutToPVE,
        CReturnCode.Code.LayoutToPVP,
        CReturnCode.Code.LayoutToTrials,
        CReturnCode.Code.LayoutToGuildRaid,
        CReturnCode.Code.LayoutToActiv,
    };

    [MsgHandler("MsgLayout")]
    static void OnLayout(ServerSession s, CTMsg msg)
    {
        ServerCharacter c = s.Char;
        int nType = msg.GetInt("Type");
        int nCount = msg.GetInt("Count");
        int nEvent = msg.GetInt("EventEx");
        if (nType < 0 || nType >= CArmy.MAXTYPECOUNT || nCount > CArmy.MAXHEROCOUNT || nEvent < 0 || nEvent >= s_arryCode.Length)
        {
            return;
        }
        int[] arryCorp = new int[CArmy.MAXHEROCOUNT];
        for (int i = 0; i < nCount; i++)
        {
            arryCorp[i] = msg.GetInt("Corp[" + i + "]");
            // only the character's own generals, each once
            if (arryCorp[i] != 0 && (c.GetGeneral(arryCorp[i]) == null || System.Array.IndexOf(arryCorp, arryCorp[i]) != i))
            {
                return;
            }
        }
        for (int i = 0; i < CArmy.MAXHEROCOUNT; i++)
        {
            c.m_arryFormation[nType, i] = arryCorp[i];
        }
        s.SendSAtom(ServerSync.ArmyNode(c));
        PvPServer.ReturnCode(s, s_arryCode[nEvent]);
    }
}
