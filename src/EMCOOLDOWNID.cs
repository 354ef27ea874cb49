// CoolDown table ids of the free recruits (CUIRecruitMain and CTMsgProc use 11 and 12).
public enum EMCOOLDOWNID
{
    RECRUIT_FINITE_CD = 11,
    RECRUIT_INFINITE_CD = 12,
}
