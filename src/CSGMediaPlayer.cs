/*
 * Plays game audio on numbered layers through CAudio, reading clip info from the CTBLInfo audio
 * table. Init first caches every table clip in DynamicObject, then registers three layer groups
 * (screams, hits and hero speech), each limiting how many of its layers may sound at once. Until
 * Init runs, the group-based play methods do nothing. Background music, one-instance sounds and
 * shared effect sounds bypass the groups. A lazily created singleton holds the group table.
 */
using UnityEngine;
using System.Collections.Generic;

public class CSGMediaPlayer
{
	/// <summary>
	/// Table IDs passed to CTBLInfo.GetAudioInfo; EffectBegin and OnBattle share 100, and the
	/// Begin/End members mark ranges.
	/// </summary>
	public enum AudioID
	{
		Login				= 1,
		HomeBGM				= 2,
		BattleBGM			= 3,
		BattleWin				= 4,
		BattleLose				= 5,
		FightLoading		= 6,
		BattleStart			= 7,
		
		Scream_Saber		= 30,
		Scream_Rider		= 31,
		Scream_Lancer		= 32,
		Scream_Archar		= 33,
		
		Hit_Saber			= 40,
		Hit_Rider			= 41,
		Hit_Lancer			= 42,
		Hit_Archar			= 43,
		
		EffectBegin			= 100,// The other Effect Audio List
		OnBattle			= 100,
		StarF				= 101,
		StarS				= 102,
		StarR				= 103,
		Click				= 104,
		Close				= 105,
		SelectChapter		= 106,
		Invalid				= 107,
		LevelUnlock			= 108,
		ReceiveAwards		= 109,
		Fold				= 110,
		Sell				= 111,
		LvUp				= 112,
		Goods				= 113,
		Shopping			= 114,
		ChangeSoldier		= 115,
		StrengthenSuccess	= 116,
		StrengthenFail		= 117,
		StrengthenCrit		= 118,
		StrengthenTen		= 119,
		GetNotHero			= 120, 
		EffectEnd			= 400,
		
		Skill				= 500,
		
		HeroSpeakBegin		= 1000,// hero audio list
		HeroSpeekEnd		= 1500,
	}
	
	/// <summary>
	/// Channel numbers passed to CAudio; the layer a sound is started on is the one Playing and
	/// Stop later look up.
	/// </summary>
	public enum Layer
	{
		BGM					= 1,
		
		ScreamBegin			= 100,
		Scream_Saber		= 100,
		Scream_Rider		= 101,
		Scream_Lancer		= 102,
		Scream_Archar		= 103,
		ScreamEnd			= 104,

		HitBegin			= 150,
		Hit_Saber			= 150,
		Hit_Rider			= 151,
		Hit_Lancer			= 152,
		Hit_Archar			= 153,
		HitEnd				= 154,
		
		HeroSpeakBegin		= 1000,
		HeroSpeekEnd		= 1500,
		
		Only				= 5000,
		
		Effect				= 1000000,
	}
	
	private int HitCount		= 3;
	private int HeroSpeekCount	= 4;
	
	/// <summary>
	/// A layer range from GroupBgein to GroupEnd, and the most layers of that range that may play
	/// together.
	/// </summary>
	public class GroupInfo
	{
		public int GroupBgein;
		public int GroupEnd;
		public int Max;
		public GroupInfo(int bengin, int end, int max)
		{
			GroupBgein = bengin;
			GroupEnd = end;
			Max = max;
		}
	}
	
	/// <summary>
	/// Keyed by the group's begin layer: 100 for screams, 150 for hits, 1000 for hero speech.
	/// </summary>
	private Dictionary<int, GroupInfo> mGroupInfo	= new Dictionary<int, GroupInfo>();
	
	private CSGMediaPlayer()
	{
	}
	
	private static CSGMediaPlayer m_Instance = null;
	
	public static CSGMediaPlayer Instance
	{
		get
		{
			if (m_Instance == null)
			{
				m_Instance = new CSGMediaPlayer();
			}
			return m_Instance;
		}
	}
	
	public static void Destroy()
	{
		m_Instance = null;
	}
	
	public void Init()
	{
		// Preload audio clip
		for (int i = 0; i < 2000; i++)
		{
			CTBLInfo.AudioInfo stAudio = CTBLInfo.Inst.GetAudioInfo(i);
			if (null == stAudio)
			{
				continue;
			}
			
			if (string.IsNullOrEmpty(stAudio.Path))
			{
				continue;
			}
			
			if (DynamicObject.Instance.GetAudioClip(stAudio.Path.GetHashCode()) == null)
			{
				AudioClip audioClip = Resources.Load(stAudio.Path, typeof(AudioClip)) as AudioClip;
				if (audioClip == null)
				{
					Debug.LogWarning(stAudio.Path + "   Invalid");
				}
				else
				{
					DynamicObject.Instance.StorageAudioClip(stAudio.Path.GetHashCode(), ref audioClip);
				}
			}
		}
		
		//Screaming
		RegGroup(100, 100, 104, 4);
		//Hit Sound
		RegGroup(150, 150, 154, 3);
		//Hero Speak
		RegGroup(1000, 1000, 1500, 2);
	}
	
	public void RegGroup(int id, int bengin, int end, int max)
	{
		// A repeated ID keeps its first registration, so calling Init again does not change the
		// limits.
		if (!mGroupInfo.ContainsKey(id))
		{
			mGroupInfo.Add(id, new GroupInfo(bengin, end, max));
		}
	}
	
	public void PlayBGM(Layer layer, AudioID id, bool loop = false)
	{
		CAudio.Instance.PlayeSound(CAudio.AudioType.Music, (int)layer, CTBLInfo.Inst.GetAudioInfo((int)id), loop);
	}
	
	public void PlayScream(Layer layer, AudioID id, float delay = 0.0f, float change = 0.0f)
	{
		GroupInfo stGroup;
		if (mGroupInfo.TryGetValue(100, out stGroup))
		{
			int lay = (int)layer;
			// The range test admits GroupEnd itself, while the count below covers GroupBgein up to
			// but not including GroupEnd.
			if (lay >= stGroup.GroupBgein && lay <= stGroup.GroupEnd)
			{
				// A layer that is already sounding is not restarted.
				if (!CAudio.Instance.Playing(lay))
				{
					int nPlaying = 0;
					for (int i = stGroup.GroupBgein; i < stGroup.GroupEnd; i++)
					{
						if (CAudio.Instance.Playing(i))
						{
							nPlaying++;
						}
					}
					// Example for the scream group: with layers 100, 101 and 102 playing the count
					// is 3 < 4, so layer 103 starts, looping, with the given delay and change.
					if (nPlaying < stGroup.Max)
					{
						CAudio.Instance.PlayeSound(CAudio.AudioType.Music, lay, CTBLInfo.Inst.GetAudioInfo((int)id), true, delay, change);
					}
				}
			}
		}
	}
	public void PlaySoundOnly(AudioID id)
	{
		// Each ID gets its own layer, 5000 plus the ID. Click (104) uses layer 5104, so a second
		// Click is skipped while the first still plays.
		int layer = (int)Layer.Only + (int)id;
		if (!CAudio.Instance.Playing(layer))
		{
			CAudio.Instance.PlayeSound(CAudio.AudioType.Music, layer, CTBLInfo.Inst.GetAudioInfo((int)id), false);
		}
	}
	
	public void Stop(Layer layer)
	{
		CAudio.Instance.Stop((int)layer);
	}
	
	public void StopAll(float change = 0.0f)
	{
		CAudio.Instance.StopAll(change);
	}

	public void StopScream(Layer layer, float change)
	{
		// Unlike PlayScream, this method and the hit, speech and multi methods return at once when
		// CAudio.isMute is set.
		if (CAudio.isMute) { return; }
		GroupInfo stGroup;
		if (mGroupInfo.TryGetValue(100, out stGroup))
		{
			int lay = (int)layer;
			// Here GroupEnd is excluded, so this method does not stop layer 104.
			if (lay >= stGroup.GroupBgein && lay < stGroup.GroupEnd)
			{
				CAudio.Instance.Stop((int)layer);
			}
		}
	}

	public void PlayEffectHit(Layer layer, AudioID id)
	{
		if (CAudio.isMute) { return; }
		GroupInfo stGroup;
		if (mGroupInfo.TryGetValue(150, out stGroup))
		{
			int lay = (int)layer;
			if (lay >= stGroup.GroupBgein && lay <= stGroup.GroupEnd)
			{
				if (!CAudio.Instance.Playing(lay))
				{
					int nPlaying = 0;
					for (int i = stGroup.GroupBgein; i < stGroup.GroupEnd; i++)
					{
						if (CAudio.Instance.Playing(i))
						{
							nPlaying++;
						}
					}
					// Example: with hit layers 150, 151 and 152 playing the count is 3, which is
					// not below the limit of 3, so layer 153 stays silent.
					if (nPlaying < stGroup.Max)
					{
						CAudio.Instance.PlayeSound(CAudio.AudioType.Music, lay, CTBLInfo.Inst.GetAudioInfo((int)id), false);
					}
				}
			}
		}
	}
	
	public void PlayHeroSpeak(Layer layer, AudioID id)
	{
		if (CAudio.isMute) { return; }
		GroupInfo stGroup;
		if (mGroupInfo.TryGetValue(1000, out stGroup))
		{
			int lay = (int)layer;
			if (lay >= stGroup.GroupBgein && lay <= stGroup.GroupEnd)
			{
				if (!CAudio.Instance.Playing(lay))
				{
					int nPlaying = 0;
					for (int i = stGroup.GroupBgein; i < stGroup.GroupEnd; i++)
					{
						if (CAudio.Instance.Playing(i))
						{
							nPlaying++;
						}
					}
					if (nPlaying < stGroup.Max)
					{
						CAudio.Instance.PlayeSound(CAudio.AudioType.Music, lay, CTBLInfo.Inst.GetAudioInfo((int)id), false);
					}
				}
			}
		}
	}
	
	public void PlaySoundMulti(AudioID id)
	{
		if (CAudio.isMute) { return; }
		// All such sounds share the Effect layer and use CAudio.AudioType.Audio rather than Music.
		CAudio.Instance.PlayeSound(CAudio.AudioType.Audio, (int)Layer.Effect, CTBLInfo.Inst.GetAudioInfo((int)id), false);
	}
	
	//常见音效
	public static void Click()
	{
		Instance.PlaySoundMulti(AudioID.Click);
	}
	
	public static void Close()
	{
		Instance.PlaySoundMulti(AudioID.Close);
	}
	
	public static void Invalid()
	{
		Instance.PlaySoundMulti(AudioID.Invalid);
	}
}
