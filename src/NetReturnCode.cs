// Codes the client passes to CReturnCode.AnalyseCode for its own chapter checks.
public enum NetReturnCode
{
    Server_Msg_ChapterUnLock = (int)CReturnCode.ExceptionCode.ChapterRewardUnordered,
    Server_Msg_EliteLevelLock = (int)CReturnCode.ExceptionCode.ChapterChangeDifficulty,
    Server_Msg_ChapterReceived = (int)CReturnCode.ExceptionCode.ChapterRewardOver,
}
