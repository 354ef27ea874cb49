/*
 * Registration dialog that either registers a new account and logs in, or binds an account,
 * depending on the static flag s_isForRegistration. Cancel hides the dialog and clears all three
 * fields. Confirm clears and hides only when the platform call returns true, so a failed attempt
 * keeps the entered values.
 */
using UnityEngine;

public class CUIRegister : MonoBehaviour
{
    public UIInput m_uiAccount;
	public UIInput m_uiPsw;
	public UIInput m_uiConfirmPsw;
	public UIImageButton m_uiCancel;
	public UIImageButton m_uiConfirm;

    /// <summary>
    /// Static, so a caller sets the mode before showing the dialog, and the value is shared by
    /// every instance.
    /// </summary>
    public static bool s_isForRegistration = true;

	void Start()
	{
		UIEventListener listener = UIEventListener.Get(m_uiCancel.gameObject);
		listener.onClick += OnCancel;
		listener = UIEventListener.Get(m_uiConfirm.gameObject);
		listener.onClick += OnConfirm;
	}

	void Update()
	{
	
	}

	void OnCancel(GameObject go)
	{
		CUIManager.Instance.SetUIVisiable(CClientPreload_UI.UIIdentity.UIIdentity_UIRegister, false);
		m_uiAccount.value = string.Empty;
		m_uiPsw.value = string.Empty;
		m_uiConfirmPsw.value = string.Empty;
	}

	void OnConfirm(GameObject go)
	{
		bool bRet = false;

		if (s_isForRegistration)
        {
            bRet = PlatformSdk.RegLogin(m_uiAccount.value, m_uiPsw.value, m_uiConfirmPsw.value, LoginUtility.s_userAutoInfo.serverName, ITMsgProc.EM_RegType.EM_RegType_Manual);
        }
        else
        {
            bRet = PlatformSdk.BindAccount(m_uiAccount.value, m_uiPsw.value, m_uiConfirmPsw.value);
        }

        if (bRet == true)
        {
            CUIManager.Instance.SetUIVisiable(CClientPreload_UI.UIIdentity.UIIdentity_UIRegister, false);
            m_uiAccount.value = string.Empty;
            m_uiPsw.value = string.Empty;
            m_uiConfirmPsw.value = string.Empty;
        }
	}
};
