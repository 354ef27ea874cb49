/*
 * Panel of shortcut buttons. Start wires each button to a handler. Each shortcut plays a click
 * sound, forces its target screen open through CUIManager, and then hides this panel by calling
 * OnEnter(null). The enter button hides the panel directly. UIManagerOpenRefresh replays the scale
 * tween when one is assigned.
 */
using UnityEngine;

public class CUIFailureUpgrade : MonoBehaviour
{
    public TweenScale tweenScale;

    public GameObject btnEnter;

    public GameObject LeftDir, RightDir;

    public GameObject btn_Recruit;
    public GameObject btn_EquipStrength;
    public GameObject btn_BarrackUp;
    public GameObject btn_PlayerSkill;
    public GameObject btn_HeroLevelUp;

    void Start()
    {
        UIEventListener.Get(btnEnter).onClick = OnEnter;

        UIEventListener.Get(btn_Recruit).onClick = OnRecruit;

        UIEventListener.Get(btn_EquipStrength).onClick = OnEquipStrength;

        UIEventListener.Get(btn_BarrackUp).onClick = OnBarrackUp;

        UIEventListener.Get(btn_PlayerSkill).onClick = OnPlayerSkill;
        
        UIEventListener.Get(btn_HeroLevelUp).onClick = OnHeroLevelUp;

        // The direction arrows start hidden, and no code in this class shows them again.
        LeftDir.SetActive(false);
        RightDir.SetActive(false);
    }
    
    void UIManagerOpenRefresh()
    {
        // The tween is optional, so a panel without one simply opens without animation.
        if (tweenScale != null)
        {
            tweenScale.PlayForward();
        }
    }

    #region InputOnClick

    void OnRecruit(GameObject go)
    {
        CSGMediaPlayer.Click();
        CUIManager.Instance.EnforceOpenUI(CClientPreload_UI.UIIdentity.UIIdentity_UIRecruitMain);
        // Passing null makes OnEnter skip CSGMediaPlayer.Close(), so only the Click() call above
        // runs for a shortcut.
        OnEnter(null);
    }

    void OnEquipStrength(GameObject go)
    {
        CSGMediaPlayer.Click();
        CUIManager.Instance.EnforceOpenUI(CClientPreload_UI.UIIdentity.UIIdentity_UIPlayerBag);
        OnEnter(null);
    }

    void OnBarrackUp(GameObject go)
    {
        CSGMediaPlayer.Click();
        CUIManager.Instance.EnforceOpenUI(CClientPreload_UI.UIIdentity.UIIdentity_UIBarrack);
        OnEnter(null);
    }

    void OnPlayerSkill(GameObject go)
    {
        CSGMediaPlayer.Click();
        CUIManager.Instance.EnforceOpenUI(CClientPreload_UI.UIIdentity.UIIdentity_UIPlayerSkill);
        OnEnter(null);
    }
    void OnHeroLevelUp(GameObject go)
    {
        CSGMediaPlayer.Click();
        CUIManager.Instance.EnforceOpenUI(CClientPreload_UI.UIIdentity.UIIdentity_UIBarrack);
        OnEnter(null);
    }

    void OnEnter(GameObject go)
    {
        // A non-null sender means the enter button itself was clicked; the shortcut handlers pass
        // null to hide the panel without this call.
        if (go != null)
        {
            CSGMediaPlayer.Close();
        }
        CUIManager.Instance.SetUIVisiable(CClientPreload_UI.UIIdentity.UIIdentity_FailureUpgrade, false);
    }

    #endregion
}
