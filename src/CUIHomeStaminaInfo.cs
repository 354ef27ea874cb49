/*
 * Shows the stamina info UI while this object is held down and hides it on release.
 */
using UnityEngine;

public class CUIHomeStaminaInfo : MonoBehaviour
{
	private void OnPress(bool isPressed)
	{
		if (isPressed)
		{
			CUIManager.Instance.EnforceOpenUI(CClientPreload_UI.UIIdentity.UIIdentity_UIStaminaInfo, null, null);
		}
		else
		{
			CUIManager.Instance.SetUIVisiable(CClientPreload_UI.UIIdentity.UIIdentity_UIStaminaInfo, false);
		}
	}
}
