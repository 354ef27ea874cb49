/*
 * Edit dialog whose submit and close buttons are wired in Start. Init records which kind of
 * alliance edit is in progress, and closing hides the dialog through the UI manager.
 */
using UnityEngine;

public class CUIEdit : MonoBehaviour {

	public enum EM_EditType {
		Alliance_ChangeNotice,
		Alliance_ChangeAd,
	}
	public UIInput input;
	public UIImageButton submit;
	public UIButton close;

	private EM_EditType newType;

	// Use this for initialization
	void Start () {
		// Assigning onClick replaces any handler already set on these buttons.
		UIEventListener.Get(submit.gameObject).onClick = OnSubmit;
		UIEventListener.Get(close.gameObject).onClick = OnClose;
	}

	public void Init(EM_EditType type) {
		// Must be set before submit so the handler branches on the intended type.
		newType = type;
	}

	// Update is called once per frame
	void Update () {
	
	}

	private void OnSubmit(GameObject go) {
		switch (newType) {
			case EM_EditType.Alliance_ChangeNotice:
				break;
			case EM_EditType.Alliance_ChangeAd:
				break;
		}
	}

	private void OnClose(GameObject go) {
		CUIManager.Instance.SetUIVisiable(CClientPreload_UI.UIIdentity.UIIdentity_UIEdit, false, true);
	}
}
