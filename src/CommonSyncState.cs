// State named by a MsgSyncState; the client only logs it.
public enum CommonSyncState
{
}
