/*
 * Hooks the home screen buttons to the UIs they open through CUIManager, skipping any button left
 * unassigned.
 */
using UnityEngine;

public class CUIHome : MonoBehaviour
{
	public UIButton btn_PlayerBag;
	public UIButton btn_PlayerHero;
	public UIButton btn_Reward;
	public UIButton btn_Signin;

	private void Awake()
	{
		UIEventListener listener = null;

		if (btn_PlayerBag != null)
		{
			listener = UIEventListener.Get(btn_PlayerBag.gameObject);
			listener.onClick = ClickPlayerBag;
		}

		if (btn_PlayerHero != null)
		{
			listener = UIEventListener.Get(btn_PlayerHero.gameObject);
			listener.onClick = ClickPlayerHero;
		}
		
		if (btn_Reward != null)
		{
			listener = UIEventListener.Get(btn_Reward.gameObject);
			listener.onClick = ClickReward;
		}

		if (btn_Signin != null)
		{
			listener = UIEventListener.Get(btn_Signin.gameObject);
			listener.onClick = ClickSignin;
		}
	}

	private void ClickPlayerBag(GameObject go)
	{
		// Each handler acts only when the clicked object is its own button.
		if (go.GetInstanceID() == btn_PlayerBag.gameObject.GetInstanceID())
		{
			// The UI is opened with no load callback and no data.
			CUIManager.Instance.EnforceOpenUI(CClientPreload_UI.UIIdentity.UIIdentity_UIPlayerBag, null, null);
		}
	}
	
	private void ClickPlayerHero(GameObject go)
	{
		if (go.GetInstanceID() == btn_PlayerHero.gameObject.GetInstanceID())
		{
			CUIManager.Instance.EnforceOpenUI(CClientPreload_UI.UIIdentity.UIIdentity_UIBarrack, null, null);
		}
	}
	
	private void ClickReward(GameObject go)
	{
		if (go.GetInstanceID() == btn_Reward.gameObject.GetInstanceID())
		{
			CUIManager.Instance.EnforceOpenUI(CClientPreload_UI.UIIdentity.UIIdentity_UIReward, null, null);
		}
	}

	private void ClickSignin(GameObject go)
	{
		if (go.GetInstanceID() == btn_Signin.gameObject.GetInstanceID())
		{
			// The sign-in button opens the same reward UI as the reward button.
			CUIManager.Instance.EnforceOpenUI(CClientPreload_UI.UIIdentity.UIIdentity_UIReward, null, null);
		}
	}
}
