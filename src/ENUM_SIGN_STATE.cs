// State of a day in the sign-in detail; a signed day is 1 (CSignInMgr, CUISignIn).
public enum ENUM_SIGN_STATE
{
    ENUM_SIGN_STATE_Signed = 1,
}
