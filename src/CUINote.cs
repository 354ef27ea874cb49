/*
 * Note popup: Init shows the text with literal backslash-n pairs turned into line breaks, and the
 * close button hides the popup.
 */
using UnityEngine;
using System;

public class CUINote : MonoBehaviour
{
    public UILabel label_content;
    public UIImageButton close;

    void Start()
    {
        UIEventListener.Get(close.gameObject).onClick += OnClose;
    }

	public void Init(string content)
	{
		label_content.text = content.Replace("\\n", "\n");
	}

    void OnClose(GameObject go)
    {
        CUIManager.Instance.SetUIVisiable(CClientPreload_UI.UIIdentity.UIIdentity_UINote, false);
    }

    void Update()
    {
    }
}
