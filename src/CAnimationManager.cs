/*
 * Caches animation clips by name behind a lazily created singleton. GetAnimationByName returns a
 * cached clip, or loads it from the Resources path "Animation/<name>" and stores it. Clear empties
 * the cache, and Destroy drops the instance.
 */
using System.Collections.Generic;
using UnityEngine;

public class CAnimationManager
{
	private static CAnimationManager m_Instance = null;

	private Dictionary<string, AnimationClip> m_mAnimation = new Dictionary<string, AnimationClip>();

	public static CAnimationManager Instance
	{
		get
		{
			if (m_Instance == null)
			{
				m_Instance = new CAnimationManager();
			}
			return m_Instance;
		}
	}

	public static void Destroy()
	{
		m_Instance = null;
	}

	public AnimationClip GetAnimationByName(string strName)
	{
		AnimationClip clip;
		if (m_mAnimation.TryGetValue(strName, out clip))
		{
			return clip;
		}
		return CreateAnimation(strName);
	}

	public AnimationClip CreateAnimation(string strName)
	{
		string strPath = "Animation/" + strName;
		AnimationClip animationClip = (UnityEngine.Resources.Load(strPath, typeof(AnimationClip)) as AnimationClip);
		// Dictionary.Add throws on a name that is already cached, so calling CreateAnimation
		// directly for such a name fails. A clip that Resources.Load cannot find is stored as
		// null.
		m_mAnimation.Add(strName, animationClip);
		return animationClip;
	}

	public void Clear()
	{
		m_mAnimation.Clear();
	}
}
