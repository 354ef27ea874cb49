/*
 * Watches the UISpriteAnimation on the same object. Once that animation stops playing, it calls
 * m_dlg once and then destroys or deactivates the object, depending on bDes.
 */
using UnityEngine;

public class UISpriteAnimationDes : MonoBehaviour {

    public delegate void OnAnimaOver(GameObject go);
    protected UISpriteAnimation m_uiSpriteAnimation;
    public OnAnimaOver m_dlg = null;
    public bool bDes = true;
    // Use this for initialization
	void Start () {
        m_uiSpriteAnimation = gameObject.GetComponent<UISpriteAnimation>();
	}
	
	// Update is called once per frame
	void Update () {
        if (m_uiSpriteAnimation.isPlaying == false)
        {
            if (m_dlg != null)
            {
                m_dlg(gameObject);
                // Clearing the callback before teardown means a deactivated object that is
                // re-enabled will not call it again.
                m_dlg = null;
            }

            if (bDes)
            {
                Destroy(gameObject);
            }
            else
            {
                NGUITools.SetActive(gameObject, false);
            }
        
        }

	}
}
