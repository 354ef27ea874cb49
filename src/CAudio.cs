/*
 * Plays music and sound effects through AudioSource components added to one object tagged
 * AudioSystem, reached through a lazily built singleton. PlayeSound loads and caches the clip.
 * MusicSound or EffectSound then picks or creates a track, and SetBaseSound starts it, pausing it
 * again when a delay or fade-in is requested. Update must be called regularly from outside:
 * CheckTrack advances delays and fades against Time.time, and CheckFreeTrack puts idle effect
 * tracks on a free list that EffectSound reuses. Music tracks are keyed by the caller's key, while
 * new effect tracks get generated keys, and Stop, Mute and Playing look a key up in both tables.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 音频系统处理类
/// </summary>
public class CAudio
{
    //player总物体
    private GameObject goPlayer = null;
    /// <summary>
    /// Guards Init so the dictionaries are seeded only once; ClearUp resets it so they are seeded
    /// again.
    /// </summary>
    private bool m_bInitialize = false;

    private int maxMutex = 3;
    /// <summary>
    /// Static, so it outlives Destroy and any new instance; while it is true PlayeSound starts
    /// nothing.
    /// </summary>
    public static bool isMute;

    /// <summary>
    /// Maps an AudioType value to that type's tracks by key; Init creates both inner dictionaries,
    /// and the rest of the class indexes them directly without checking.
    /// </summary>
    private Dictionary<int, Dictionary<int, AudioSourceStatus>> mTrack = new Dictionary<int, Dictionary<int, AudioSourceStatus>>();
    /// <summary>
    /// Keys of effect tracks that CheckFreeTrack found idle, in the order they were found; only the
    /// Audio list is ever filled or read here.
    /// </summary>
    private Dictionary<int, List<int>> mFreeTrack = new Dictionary<int, List<int>>();
    /// <summary>
    /// Generated effect keys are dynamicKey plus a pre-incremented offset, so the first is 1000001,
    /// then 1000002; ClearUp does not reset the offset.
    /// </summary>
    private int dynamicOffset = 0;
    private int dynamicKey = 1000000;

	//暂停
    private bool isPause = false;

    //单例
    private static CAudio m_Instance = null;
    /// <summary>
    /// Built on first access; the constructor runs Init, so the AudioSystem-tagged object must
    /// exist by then.
    /// </summary>
    public static CAudio Instance
    {
        get
        {
            if (m_Instance == null)
            {
                m_Instance = new CAudio();
            }
            return m_Instance;
        }
    }

    /// <summary>
    /// Only drops the reference; the next Instance access builds a new object and runs Init again.
    /// </summary>
    public static void Destroy()
    {
        m_Instance = null;
    }

    private CAudio()
    {
        Init();
    }

    /// <summary>
    /// Empties both tables, clears the guard and re-runs Init, which looks up the tagged object
    /// again and recreates the empty track dictionaries and free lists.
    /// </summary>
    public void ClearUp()
    {
        foreach (var item in mTrack)
        {
            item.Value.Clear();
        }
        mTrack.Clear();
        mFreeTrack.Clear();
        m_bInitialize = false;
        Init();
    }

    /// <summary>
    /// DontDestroyOnLoad keeps the tagged object, and every AudioSource later added to it, alive
    /// across scene loads.
    /// </summary>
    public void Init()
    {
        if (!m_bInitialize)
        {
            goPlayer = GameObject.FindGameObjectWithTag("AudioSystem");
            GameObject.DontDestroyOnLoad(goPlayer);
            m_bInitialize = true;
            mTrack.Add((int)AudioType.Music, new Dictionary<int, AudioSourceStatus>());
            mTrack.Add((int)AudioType.Audio, new Dictionary<int, AudioSourceStatus>());
            mFreeTrack.Add((int)AudioType.Music, new List<int>());
            mFreeTrack.Add((int)AudioType.Audio, new List<int>());
        }
    }

    /// <summary>
    /// Checks the mute flag, pause flag and path first. The clip is loaded from Resources only when
    /// DynamicObject has nothing cached under path.GetHashCode(), and SetBaseSound later fetches
    /// the clip by that same hash. A clip that fails to load logs a warning and nothing plays.
    /// </summary>
    public void PlayeSound(AudioType soundType, int keyTrack, string path, float volume = 1f, bool loop = false, float delay = 0, float change = 0)
    {
        if (isMute) return;
        if (isPause) return;
        if (string.IsNullOrEmpty(path)) return;
        if (DynamicObject.Instance.GetAudioClip(path.GetHashCode()) == null)
        {
            AudioClip clip = (AudioClip)Resources.Load(path, typeof(AudioClip));
            if(clip == null)
            {
                Debug.LogWarning(path + "   Invalid");
                return;
            }
            DynamicObject.Instance.StorageAudioClip(path.GetHashCode(), ref clip);
        }
        switch (soundType)
        {
            case AudioType.Music:
                {
                    MusicSound(keyTrack, path.GetHashCode(), volume, loop, delay, change);
                }
                break;
            case AudioType.Audio:
                {
                    EffectSound(keyTrack, path.GetHashCode(), volume, loop, delay, change);
                }
                break;
        }
    }

	/// <summary>
	/// Forwards audioInfo.Path and audioInfo.Volume; a null audioInfo plays nothing.
	/// </summary>
	public void PlayeSound(AudioType soundType, int keyTrack, CTBLInfo.AudioInfo audioInfo, bool loop = false, float delay = 0, float change = 0)
	{
		if (isMute) return;
		if (audioInfo != null)
		{
			PlayeSound( soundType,  keyTrack,  audioInfo.Path,  audioInfo.Volume,  loop,  delay,  change);
		}
	}

    /// <summary>
    /// Playback always starts through the Play setter and is then paused again for Delay or FadeIn,
    /// so that CheckTrack can resume it later. A nonzero change overrides delay and gives FadeIn.
    /// </summary>
    private void SetBaseSound(ref AudioSourceStatus inTrack, int keyClip, float volume, bool loop, float delay, float change)
    {
        inTrack.Status = PlayStatus.Normal;
        if (delay != 0)
        {
            inTrack.Status = PlayStatus.Delay;
        }
        if (change != 0)
        {
            inTrack.Status = PlayStatus.FadeIn;
        }

        inTrack.StartTime = Time.time;
        inTrack.DelayTime = delay;
        // ChangeTime is measured from StartTime, not from the end of the delay: delay 1 and change
        // 2 mean 1 second of silence, then volume rising to MaxVolume by second 3.
        inTrack.ChangeTime = delay + change;
        inTrack.Play = DynamicObject.Instance.GetAudioClip(keyClip);
        inTrack.isLoop = loop;
        inTrack.MaxVolume = volume;
        inTrack.Volume = volume;

        if (inTrack.Status == PlayStatus.Delay)
        {
            inTrack.audioSource.Pause();
        }
        else if(inTrack.Status == PlayStatus.FadeIn)
        {
            inTrack.audioSource.Pause();
            // Fade-in starts from silence, and CheckTrack raises Volume from here.
            inTrack.Volume = 0;
        }
    }

    /// <summary>
    /// One AudioSource per caller key: an existing music track under keyTrack is restarted with the
    /// new clip, otherwise a new source is added and stored under keyTrack.
    /// </summary>
    private void MusicSound(int keyTrack, int keyClip, float volume, bool loop, float delay, float change)
    {
        AudioSourceStatus inTrack = null;
        mTrack[(int)AudioType.Music].TryGetValue(keyTrack, out inTrack);
        if (inTrack == null)
        {
            inTrack = new AudioSourceStatus();
            inTrack.audioSource = goPlayer.AddComponent<AudioSource>();
            inTrack.audioSource.playOnAwake = false;
            mTrack[(int)AudioType.Music].Add(keyTrack, inTrack);
        }
        SetBaseSound(ref inTrack, keyClip, volume, loop, delay, change);
    }

    /// <summary>
    /// An existing track is reused only when keyTrack matches a key already in the effect table.
    /// Because new effect tracks are stored under generated keys, never under keyTrack, such a key
    /// must be one produced here. Otherwise the oldest free track is reused, or a new source is
    /// added when the free list is empty.
    /// </summary>
    private void EffectSound(int keyTrack, int keyClip, float volume, bool loop, float delay, float change)
    {
        AudioSourceStatus inTrack = null;
        //特定key 有唯一性
        if (!mTrack[(int)AudioType.Audio].TryGetValue(keyTrack, out inTrack))
        {
            if (mFreeTrack[(int)AudioType.Audio].Count == 0)
            {
                inTrack = new AudioSourceStatus();
                inTrack.audioSource = goPlayer.AddComponent<AudioSource>();
                inTrack.audioSource.playOnAwake = false;
                //随机key
                mTrack[(int)AudioType.Audio].Add(dynamicKey + (++dynamicOffset), inTrack);
            }
            else
            {
                //使用空置的channel
                inTrack = PopFreeTrack((int)AudioType.Audio);
            }
        }
        SetBaseSound(ref inTrack, keyClip, volume, loop, delay, change);
    }


    /// <summary>
    /// Each playing track is stopped by its key through Stop, so with a nonzero change they all
    /// fade out over the same time.
    /// </summary>
    public void StopAll(float change = 0)
    {
        foreach (var item in mTrack)
        {
            foreach (var track in item.Value)
            {
                if (track.Value.isPlaying)
                {
                    Stop(track.Key, change);
                }
            }
        }
    }

    /// <summary>
    /// Searches each type's table in turn and returns the first match, or null when no table holds
    /// the key.
    /// </summary>
    private AudioSourceStatus GetTrack(int key)
    {
        AudioSourceStatus ret = null;
        foreach (var item in mTrack)
        {
            if (item.Value.TryGetValue(key, out ret))
            {
                return ret;
            }
        }
        return ret;
    }

    /// <summary>
    /// Unknown keys report false.
    /// </summary>
    public bool Playing(int key)
    {
        AudioSourceStatus ret = GetTrack(key);
        if (ret != null)
        {
            return ret.isPlaying;
        }
        return false;
    }

    /// <summary>
    /// A fade reuses CheckTrack's timing: DelayTime 0 and ChangeTime change start the fade at once.
    /// Volume then falls linearly from MaxVolume, not from the current volume. A change of 0 stops
    /// the source immediately.
    /// </summary>
    public void Stop(int key, float change = 0)
    {
        AudioSourceStatus ret = GetTrack(key);
        if (ret != null)
        {
            if (!ret.isPlaying)
            {
                return;
            }
            if (change != 0)
            {
                ret.StartTime = Time.time;
                ret.DelayTime = 0;
                ret.ChangeTime = change;
                ret.Status = PlayStatus.FadeOut;
            }
            else
            {
                ret.Stop();
            }
        }
    }

    /// <summary>
    /// Unknown keys are ignored; mute only silences the source, which keeps playing.
    /// </summary>
    public void Mute(int key, bool Mute)
    {
        AudioSourceStatus ret = GetTrack(key);
        if (ret != null)
        {
            ret.isMute = Mute;
        }
    }

    /// <summary>
    /// Besides muting every existing source, the static flag makes PlayeSound skip new sounds until
    /// MuteAll(false) is called.
    /// </summary>
    public void MuteAll(bool Mute)
    {
        isMute = Mute;
        foreach (var item in mTrack)
        {
            foreach (var track in item.Value)
            {
                track.Value.isMute = Mute;
            }
        }
    }

    /// <summary>
    /// Takes the first key in the free list, so tracks are reused in the order CheckFreeTrack freed
    /// them; returns null when the list is empty.
    /// </summary>
    private AudioSourceStatus PopFreeTrack(int type)
    {
        if (mFreeTrack[type].Count == 0) return null;
        int key = mFreeTrack[type][0];
        mFreeTrack[type].RemoveAt(0);
        return mTrack[type][key];
    }

    /// <summary>
    /// CAudio is not a component, so something must call this each frame; delays and fades advance
    /// only when it runs.
    /// </summary>
    public void Update()
    {
        CheckTrack();
        CheckFreeTrack();
    }

    /// <summary>
    /// Only Delay, FadeIn and FadeOut tracks need work each frame. Time is measured from StartTime,
    /// which pausing does not shift, so time spent paused still counts toward a delay or fade.
    /// </summary>
    private void CheckTrack()
    {
        float curTime = Time.time;
        foreach (var item in mTrack)
        {
            foreach (var track in item.Value)
            {
                if (track.Value.Status == PlayStatus.Stop || track.Value.Status == PlayStatus.Normal)
                {
                    continue;
                }

                if (track.Value.pause)
                {
                    continue;
                }
                float startTime = track.Value.StartTime;
                switch (track.Value.Status)
                {
                    case PlayStatus.Delay:
                        if ((curTime - startTime) > track.Value.DelayTime)
                        {
                            track.Value.Status = PlayStatus.Normal;
                            track.Value.Volume = track.Value.MaxVolume;
                            track.Value.audioSource.Play();
                        }
                        break;
                    case PlayStatus.FadeIn:
                        {
                            if ((curTime - startTime) > track.Value.DelayTime)
                            {
                                if (!track.Value.isPlaying)
                                {
                                    track.Value.audioSource.Play();
                                }
                                if ((curTime - startTime) > track.Value.ChangeTime)
                                {
                                    track.Value.Volume = track.Value.MaxVolume;
                                    track.Value.Status = PlayStatus.Normal;
                                }
                                else
                                {
                                    // Example: DelayTime 1, ChangeTime 3 and 2 seconds elapsed
                                    // give progress (2-1)/(3-1) = 0.5, so Volume is half of
                                    // MaxVolume.
                                    float progress = (curTime - startTime - track.Value.DelayTime) / (track.Value.ChangeTime - track.Value.DelayTime);
                                    progress = Mathf.Clamp01(progress);
                                    track.Value.Volume = progress * track.Value.MaxVolume;
                                }
                            }
                        }
                        break;
                    case PlayStatus.FadeOut:
                        {
                            if ((curTime - startTime) > track.Value.DelayTime)
                            {
                                // The fade ends when the source has stopped by itself or the time
                                // is up; Stop then sets Status to Stop, so later passes skip the
                                // track.
                                if (!track.Value.isPlaying || ((curTime - startTime) > track.Value.ChangeTime))
                                {
                                    track.Value.Volume = 0;
                                    track.Value.Stop();
                                }
                                else
                                {
                                    // With DelayTime 0 and ChangeTime 2 as set by Stop, 0.5
                                    // seconds elapsed give progress 0.25 and a volume of 0.75 of
                                    // MaxVolume.
                                    float progress = (curTime - startTime - track.Value.DelayTime) / (track.Value.ChangeTime - track.Value.DelayTime);
                                    progress = Mathf.Clamp01(1 - progress);
                                    track.Value.Volume = progress * track.Value.MaxVolume;
                                }
                            }
                        }
                        break;
                }
            }
        }
    }

    /// <summary>
    /// Treats music keys as layers with the higher key on top. Walking from the highest key down,
    /// once a playing unmuted layer is found every lower layer is muted. A layer that is not
    /// playing unmutes the one just below it, unless a higher layer is already sounding. Nothing
    /// happens with fewer than two music tracks.
    /// </summary>
    private void CheckMusicLayer()
    {
        if (mTrack[(int)AudioType.Music].Count < 2) return;
        List<int> keyList = new List<int>();
        foreach (var item in mTrack[(int)AudioType.Music].Keys)
        {
            keyList.Add(item);
        }
        keyList.Sort();
        bool muteTag = false;
        for (int i = keyList.Count - 1; i >= 0; i--)
        {
            if (muteTag)
            {
                mTrack[(int)AudioType.Music][keyList[i]].isMute = muteTag;
            }
            //当前层没有播放 后一层播放
            if (!mTrack[(int)AudioType.Music][keyList[i]].isPlaying)
            {
                if (i != 0)
                {
                    mTrack[(int)AudioType.Music][keyList[i - 1]].isMute = false;
                }
            }
            //当前层有生效的音效
            else if (mTrack[(int)AudioType.Music][keyList[i]].isPlaying && !mTrack[(int)AudioType.Music][keyList[i]].isMute)
            {
                muteTag = true;
            }
        }
    }

    /// <summary>
    /// Effect tracks neither playing nor paused join the free list once; IndexOf keeps duplicates
    /// out.
    /// </summary>
    private void CheckFreeTrack()
    {
        foreach (var item in mTrack[(int)AudioType.Audio])
        {
            // The pause flag is checked because a paused source reports that it is not playing.
            if (!item.Value.pause && !item.Value.isPlaying && mFreeTrack[(int)AudioType.Audio].IndexOf(item.Key) < 0)
            {
                mFreeTrack[(int)AudioType.Audio].Add(item.Key);
            }
        }
    }

    /// <summary>
    /// Toggles; calling it twice resumes. Music is toggled unless stopped or finished, effects only
    /// if their source is sounding or was paused here.
    /// </summary>
    public void Pause()
    {
        // While the global flag is set, PlayeSound also refuses new sounds.
        isPause = !isPause;
        foreach (var item in mTrack[(int)AudioType.Music])
        {
            if (item.Value.Status != PlayStatus.Stop && (item.Value.pause || item.Value.Status != PlayStatus.Normal || item.Value.audioSource.isPlaying))
            {
                item.Value.Pause();
            }
        }
        foreach (var item in mTrack[(int)AudioType.Audio])
        {
            if (item.Value.pause || item.Value.audioSource.isPlaying)
            {
                item.Value.Pause();
            }
        }
    }

    /// <summary>
    /// CheckTrack acts only on Delay, FadeIn and FadeOut; a Normal track turns into Stop when it is
    /// read through isPlaying after its source has ended.
    /// </summary>
    public enum PlayStatus
    {
        Delay,			//延迟状态
        FadeIn,			//淡入状态
        Normal,			//正常状态
        FadeOut,		//淡出状态
        Stop,			//停止播放
    };

    /// <summary>
    /// Cast to int and used as the outer keys of mTrack and mFreeTrack.
    /// </summary>
    public enum AudioType
    {
        Music,
        Audio,
    }

    /// <summary>
    /// Wraps one AudioSource with its timing state; Volume, isMute and isLoop write straight
    /// through to the source, while MaxVolume is only the level that delays and fades restore or
    /// scale.
    /// </summary>
    public class AudioSourceStatus
    {
        /// <summary>
        /// Set only by Pause, and cleared by Play, Stop and a second Pause; the direct pauses in
        /// SetBaseSound leave it false.
        /// </summary>
        public bool pause = false;
        public float StartTime;
        public float DelayTime;
        /// <summary>
        /// Seconds after StartTime at which the fade ends, not the length of the fade.
        /// </summary>
        public float ChangeTime;
        public PlayStatus Status;

        public AudioSource audioSource;

        /// <summary>
        /// Delay counts as playing even though the source is paused. Reading this on a Normal track
        /// whose source has finished switches the track to Stop as a side effect.
        /// </summary>
        public bool isPlaying
        {
            get
            {
                if (Status == PlayStatus.Delay) { return true; }
                if (Status == PlayStatus.Normal && !audioSource.isPlaying)
                {
                    Status = PlayStatus.Stop;
                }
                return audioSource.isPlaying;
            }
        }

        public bool isMute
        {
            get { return audioSource.mute; }
            set { audioSource.mute = value; }
        }

        public bool isLoop
        {
            get { return audioSource.loop; }
            set { audioSource.loop = value; }
        }

        public float Volume
        {
            get { return audioSource.volume; }
            set { audioSource.volume = value; }
        }

        public float MaxVolume { get; set; }

        /// <summary>
        /// Setting a clip always restarts playback with the new clip and clears the pause flag.
        /// </summary>
        public AudioClip Play
        {
            set
            {
                audioSource.Stop();
                audioSource.clip = null;
                audioSource.clip = value;
                audioSource.Play();
                pause = false;
            }
        }
        public void Stop()
        {
            pause = false;
            Status = PlayStatus.Stop;
            audioSource.Stop();
        }
        /// <summary>
        /// Toggles by the pause flag: a paused track resumes with Play, and any other track is
        /// paused.
        /// </summary>
        public void Pause()
        {
            if (pause)
            {
                audioSource.Play();
                pause = false;

            }
            else
            {
                audioSource.Pause();
                pause = true;
            }

        }
    }

}
