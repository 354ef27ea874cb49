// Results in the server's acks; success is 1, as the offline server (CTMsgRemoteProc) answers.
public enum EResult
{
    ER_Failed = 0,
    ER_Success = 1,
    ER_ERR,
    ER_TypeError,
    ER_SameEquipType,
    ER_Failed_OperObjLocked,
    ER_CorpLocked,
    ER_BagFull,
    ER_NoInventory,
    ER_NOHERO,
    ER_RECRUITMONEY_ERR,
    ER_ActivityNotOpen,
    R_FAILED,
    R_MONEY_ERR,
    R_CHARID_ERR,
}
