/*
 * Follows the same sequence as the lose panel, except that Start does not play the scale tween.
 * Once the tween finishes, the animation runs at 12 fps, and its end hides the panel and sets
 * m_bCanShowComplete.
 */
using UnityEngine;

public class CUIFightWin : MonoBehaviour
{
    public TweenScale m_uiSprite;
    public UISpriteAnimation m_uiAnimation;

    // Use this for initialization
    void Start()
    {
        m_uiAnimation.framesPerSecond = 0;
        m_uiSprite.onFinished.Add(new EventDelegate(OnTweenFinished));
    }
    private void Update()
    {
        if (m_uiAnimation.framesPerSecond != 0 && !m_uiAnimation.isPlaying)
        {
            CUIManager.Instance.SetUIVisiable(CClientPreload_UI.UIIdentity.UIIdentity_UIFightWin, false);
            BattleTest.Instance.m_bCanShowComplete = true;
            m_uiAnimation.framesPerSecond = 0;
        }
    }
    void OnTweenFinished()
    {
        m_uiAnimation.Reset();
        m_uiAnimation.framesPerSecond = 12;
    }
}
