/*
 * Wires the role panel's close, discharge and step-up buttons. Close hides the panel. The other
 * two open the same barrack UI, each with a different barrack type that comes back in
 * OnDelegateBarrack to set its mode.
 */
using UnityEngine;

public class CUIRoleModel : MonoBehaviour {

    public UIButton m_UIButtonClose;
	public UIImageButton m_UIButtonDischarge;
	public UIImageButton m_UIButtonStepUp;

	/// <summary>
	/// Subscribing in Awake wires the buttons before any Start runs.
	/// </summary>
	void Awake()
	{
		UIEventListener tmpEventListerner = null;
		tmpEventListerner = UIEventListener.Get(m_UIButtonClose.gameObject);
		tmpEventListerner.onClick += OnClickClose;
		tmpEventListerner = UIEventListener.Get(m_UIButtonDischarge.gameObject);
		tmpEventListerner.onClick += OnClickDischarge;
		tmpEventListerner = UIEventListener.Get(m_UIButtonStepUp.gameObject);
		tmpEventListerner.onClick += OnClickStepUp;
	}

	void OnClickClose(GameObject go)
    {
        CUIManager.Instance.SetUIVisiable(CClientPreload_UI.UIIdentity.UIIdentity_RoleModer, false, true);
    }

	void OnClickDischarge(GameObject go)
	{
		CUIManager.Instance.EnforceOpenUI(CClientPreload_UI.UIIdentity.UIIdentity_UIBarrack, OnDelegateBarrack,CUIBarrack.EM_BarrackType.EM_BarrackType_DisCharge, false);
	}

	void OnClickStepUp(GameObject go)
	{
		CUIManager.Instance.EnforceOpenUI(CClientPreload_UI.UIIdentity.UIIdentity_UIBarrack, OnDelegateBarrack, CUIBarrack.EM_BarrackType.EM_BarrackType_StepUp, false);
	}

	/// <summary>
	/// data is the EM_BarrackType passed to EnforceOpenUI, so it is cast back to that enum before
	/// InitType.
	/// </summary>
	void OnDelegateBarrack(Object obj, object data)
	{
		GameObject tmpGo = (GameObject)obj;
		CUIBarrack BarrackDlg = tmpGo.GetComponent<CUIBarrack>();
		BarrackDlg.InitType((CUIBarrack.EM_BarrackType)data);
	}
}
