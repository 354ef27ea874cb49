// Type of a MsgSynMirroring: the whole mirror list, or one updated mirror.
public enum ENU_MIRROING_TYPE
{
    ENU_MIRROING_TYPE_ALL,
    ENU_MIRROING_TYPE_UPDATE,
}
