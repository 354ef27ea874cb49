/*
 * Options panel: a slider mutes or unmutes all audio, the bind button opens registration in bind
 * mode unless binding is already flagged, and close hides the panel.
 */
using UnityEngine;

public class CUIOption : MonoBehaviour
{
	public UISlider musicOn;
    public UIImageButton cdkey;
    public UIImageButton bind;
    public UIButton close;
    EventDelegate musicEvent;


    void Start()
    {
        // The bind handler is attached only when the button is enabled, so a disabled bind button
        // has no click action.
        if (!CUILogin.s_isBinding)
        {
            bind.isEnabled = true;
            UIEventListener.Get(bind.gameObject).onClick += OnBind;
        }
        else
            bind.isEnabled = false;
        musicEvent = new EventDelegate(Callback);
		musicOn.onChange.Add(musicEvent);
        cdkey.isEnabled = false;
		UIEventListener.Get(close.gameObject).onClick += OnClose;
    }

    void Update()
    {
    }

    void OnCdkey(GameObject go)
    {
       
    }

	void OnBind(GameObject go)
	{
		CUIRegister.s_isForRegistration = false;
		CUIManager.Instance.EnforceOpenUI(CClientPreload_UI.UIIdentity.UIIdentity_UIRegister);
	}

    void Callback()
    {

            // Only the end values act: 0 mutes and 1 unmutes, and values in between leave audio
            // unchanged.
            if (musicOn.value == 0)
                CAudio.Instance.MuteAll(true);
            else if (musicOn.value == 1)
                CAudio.Instance.MuteAll(false);

    }

    void OnClose(GameObject go)
    {
        CUIManager.Instance.SetUIVisiable(CClientPreload_UI.UIIdentity.UIIdentity_UIOption, false);
    }
}
