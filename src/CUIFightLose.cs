/*
 * Plays the lose banner. Start runs the scale tween over 0.8 s, the tween's end starts the sprite
 * animation at 12 fps, and when the animation stops, Update hides the panel and sets
 * m_bCanShowComplete.
 */
using UnityEngine;

public class CUIFightLose : MonoBehaviour 
{
    public TweenScale m_uiSprite;
    public UISpriteAnimation m_uiAnimation;

	// Use this for initialization
	void Start () 
    {
        m_uiAnimation.framesPerSecond = 0;

        m_uiSprite.onFinished.Add(new EventDelegate(OnTweenFinished));
        m_uiSprite.ResetToBeginning();

        m_uiSprite.duration = 0.8f;

        m_uiSprite.Toggle();
        
	}
    private void Update()
    {
        if (m_uiAnimation.framesPerSecond != 0 && !m_uiAnimation.isPlaying)
        {
            CUIManager.Instance.SetUIVisiable(CClientPreload_UI.UIIdentity.UIIdentity_UIFightLose, false);
            BattleTest.Instance.m_bCanShowComplete = true;
            // Setting fps back to 0 makes this block run only once.
            m_uiAnimation.framesPerSecond = 0;
        }
    }
    void OnTweenFinished()
    {
        m_uiAnimation.Reset();
        m_uiAnimation.framesPerSecond = 12;
    }
}
