/*
 * Plays the ten-times strengthening animation. Becoming visible clears the acknowledgement flag
 * and enters the effect state. Each finished tween then spawns or reuses an effect on the
 * strengthen panel's icon and restarts the tween. Update switches to idle once m_fMaxPlayTime has
 * run out and m_bStrengthAck is true. The next effect then leaves the tween stopped, and when that
 * effect finishes the view switches to the result panel. Finished effects are kept in a list for
 * reuse.
 */
using UnityEngine;
using System.Collections.Generic;

public class CUIEquipStrengthEffectTen : IMonoUIBase
{
	public			enum		EM_SHOWFLAG
	{
		EM_SHOWFLAG_EFFECT = 0,
		EM_SHOWFLAG_RESULT,
		EM_SHOWFLAG_IDLE
	}
	
	public	UIPanel										m_uiEffectPanel;
	public	UIPanel										m_uiContentPanel;
	public	CUIEquipStrengthResult						m_uiResultPanel;
	public	CUIEquipStrengthEffectRoot					m_uiEffectRoot;
	public	TweenTransform								m_objTweenEffect;
	[HideInInspector]
	public	bool										m_bStrengthAck;
	public	float										m_fMaxPlayTime		=	2.0f;
	
	/// <summary>
	/// Countdown from m_fMaxPlayTime while in the effect state.
	/// </summary>
	protected	float									fPlayTime;
	protected	EM_SHOWFLAG								emFlag;
	protected	List<GameObject>						m_objEffects		=	new List<GameObject>();
	
	void Start()
	{
		m_objTweenEffect.onFinished.Add( new EventDelegate(this.OnTenEffectTweenOver) );
	}
	
	void Update()
	{
		switch( emFlag )
		{
		case EM_SHOWFLAG.EM_SHOWFLAG_EFFECT:
			{
				fPlayTime -= Time.deltaTime;
				// Both conditions are needed. For example, with the default 2 s, an
				// acknowledgement that arrives after 3 s keeps effects looping until then.
				if( fPlayTime <= 0.0f && m_bStrengthAck )
				{
					emFlag = EM_SHOWFLAG.EM_SHOWFLAG_IDLE;
				}
				break;
			}
		}
	}
	
	public void SwitchShow( EM_SHOWFLAG flag )
	{
		emFlag = flag;
		switch( flag )
		{
		case EM_SHOWFLAG.EM_SHOWFLAG_EFFECT:
			{
				fPlayTime = m_fMaxPlayTime;
				// Restarts the tween, whose finish spawns the first effect.
				UITweener.Begin_OriginCurve<TweenTransform>( m_objTweenEffect.gameObject, 0.6f );
				NGUITools.SetActive( m_uiEffectPanel.gameObject, true );
				NGUITools.SetActive( m_uiResultPanel.gameObject, false );
				NGUITools.SetActive( m_uiContentPanel.gameObject, false );
				break;
			}
		case EM_SHOWFLAG.EM_SHOWFLAG_RESULT:
			{
				fPlayTime = 0;
				NGUITools.SetActive( m_uiEffectPanel.gameObject, false );
				NGUITools.SetActive( m_uiResultPanel.gameObject, true );
				NGUITools.SetActive( m_uiContentPanel.gameObject, true );
				// Resets the result scroll view's position each time the result view is shown.
				m_uiResultPanel.m_uiScrollView.ResetPosition();
				break;
			}
		}
	}
	
	protected void OnLastEffectOver( GameObject go )
	{
		SwitchShow( EM_SHOWFLAG.EM_SHOWFLAG_RESULT );
	}
	
	protected void OnEffectOver( GameObject go )
	{
		m_objEffects.Add( go );
	}
	
	public override void OnVisibleChange(bool bVisible)
	{
		if( bVisible )
		{
			m_bStrengthAck = false;
			SwitchShow( EM_SHOWFLAG.EM_SHOWFLAG_EFFECT );
		}
	}
	
	protected void OnTenEffectTweenOver()
	{
		GameObject go = null;
		// Reuses the oldest finished effect and resets its sprite animation, or instantiates a new
		// one from the prefab.
		if( m_objEffects.Count > 0 )
		{
			go = m_objEffects[0];
			UISpriteAnimation spriteAnim = go.GetComponent<UISpriteAnimation>();
			if( spriteAnim != null )
			{
				spriteAnim.Reset();
			}
			NGUITools.SetActive( go, true );
			m_objEffects.RemoveAt(0);
		}
		else
		{
			go = GameObject.Instantiate( m_uiEffectRoot.m_objOneStrengthEffect ) as GameObject;
		}
		
		CUIBase pUIBase = CUIManager.Instance.GetUI( CClientPreload_UI.UIIdentity.UIIdentity_UIEquipStrength );
		// Needs the strengthen panel to be loaded, since the effect is parented to its icon.
		CUIEquipStrength pUIEquipStrength = pUIBase.GetObj().GetComponent<CUIEquipStrength>();
		go.transform.parent = pUIEquipStrength.m_uiSpriteIcon.transform;
		go.transform.localScale = Vector3.one;
		go.transform.localPosition = Vector3.zero;
		UISpriteAnimationDes des = go.GetComponent<UISpriteAnimationDes>();
		CSGMediaPlayer.Instance.PlaySoundMulti( CSGMediaPlayer.AudioID.StrengthenTen );
		// In the idle state the tween is not restarted, and this effect's completion opens the
		// result view. Otherwise completion returns the effect to the reuse list, and the
		// restarted tween produces the next one.
		if( emFlag == EM_SHOWFLAG.EM_SHOWFLAG_IDLE )
		{
			m_objTweenEffect.enabled = false;
			if( des != null )
			{
				des.m_dlg += this.OnLastEffectOver;
			}
		}
		else
		{
			if( des != null )
			{
				des.m_dlg += this.OnEffectOver;
			}
			UITweener.Begin_OriginCurve<TweenTransform>( m_objTweenEffect.gameObject, 0.6f );
		}
	}
}
