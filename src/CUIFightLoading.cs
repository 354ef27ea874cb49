/*
 * Loading overlay for a fight. ShowUI plays a sound, freezes and hides the sprite animation, and
 * restarts every child tween. When m_uiLastAni finishes, the animation appears at 12 fps. Once it
 * stops playing, Update hides the overlay and lets both skill-cooldown systems start counting.
 */
using UnityEngine;

public class CUIFightLoading : MonoBehaviour 
{
    public UISpriteAnimation m_uiAnimation;
    public UITweener m_uiLastAni;

	// Use this for initialization
	void Start ()
    {
        EventDelegate.Add(m_uiLastAni.onFinished, delegate() 
        {
            m_uiAnimation.gameObject.SetActive(true);
            m_uiAnimation.framesPerSecond = 12;
        });
	}
    // Update is called once per frame
    void Update()
    {

        if (!m_uiAnimation.isPlaying)
        {
            CUIManager.Instance.SetUIVisiable(CClientPreload_UI.UIIdentity.UIIdentity_UIFightLoading, false);
            BattleTest.Instance.m_bIsLoadingComplete = true;
            CUIFight.bStartRefreshCD = true;
            CEnemySkillMgr.Instance.bStartRefreshCD = true;
        }
    }

    public void ShowUI()
    {
        CSGMediaPlayer.Instance.PlaySoundMulti(CSGMediaPlayer.AudioID.FightLoading);
        
        m_uiAnimation.Reset();
        // At 0 fps the reset animation does not advance, so Update keeps the overlay up until the
        // frames run after the last tween.
        m_uiAnimation.framesPerSecond = 0;
        m_uiAnimation.gameObject.SetActive(false);

        UITweener[] arrUITween = GetComponentsInChildren<UITweener>();
        for (int i = 0; i < arrUITween.Length; ++i )
        {
            arrUITween[i].ResetToBeginning();
            arrUITween[i].Toggle();
        }
    }
}
