// The newcomer guide's flags.
public static class BootRookieGuide
{
    public const int MAX_BOOT_VALUE_TYPE = 32;
}
