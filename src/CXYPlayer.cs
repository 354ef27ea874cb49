/*
 * Keeps one lazily created instance that drives the audio sources under an object tagged
 * "PlayerSystem". Sources 0 and 1 alternate as the current and incoming background tracks, 2 plays
 * one-shot effects, and 3 plays one looping effect until an end time. PlayeSound prefixes "Audio/"
 * and tries XTLoadMgr.InstancePrefab, falling back to an asynchronous load. Both paths end in
 * SoundComplate with an AudioClipInfo. A background change with chgTime above 0.02 seconds starts
 * a crossfade that Update advances, then swaps the track roles. Update must be called regularly
 * for fades and timed loops to finish.
 */
using UnityEngine;
using System;

public class CXYPlayer
{
    public enum RunMode
    {
        Change,
        Stop,
    };

    public enum SoundType
    {
        BGM = 0,
        EffectSound = 2,
        EffectSound_Only = 3,
    };

    public class AudioClipInfo
    {
        public SoundType m_Type;
        public float m_EndTime;
        public float m_chgTime;
    };

    private static CXYPlayer m_Inst;
    GameObject goPlayer = null;

    AudioSource[] asPlayer = null;

    //0 - Main
    //1 - second
    //2 - AudioSourceEffect
    int m_ChgTrack = 0;
    /// <summary>
    /// Indices 0 and 1 trade roles as the playing and incoming background tracks. The XOR swaps
    /// keep the pair as 0 and 1 in some order.
    /// </summary>
    int m_CurrTrack = 1;

    /// <summary>
    /// True while a crossfade is running.
    /// </summary>
    bool m_ChangeSound = false;
    /// <summary>
    /// True while source 3 loops an effect that Update stops at m_EndTime.
    /// </summary>
    bool m_LoopSound = false;
    float m_EndTime = 0f;
    float m_ChangeTime = 0.0f;
    float m_ChgStartTime = 0.0f;
    float m_GlobalVolume = 1.0f;
    /// <summary>
    /// Volume of the outgoing track when a fade starts, scaled toward 0 as the fade progresses.
    /// </summary>
    float m_CrrNowVolume = 1.0f;
    /// <summary>
    /// Set only when at least three audio sources are found. PlayeSound and SoundComplate do
    /// nothing while it is false.
    /// </summary>
    bool m_bInitialize = false;

    public static CXYPlayer Instance
    {
        get
        {
            if (m_Inst == null)
            {
                m_Inst = new CXYPlayer();
                // If no object carries the tag, the instance stays uninitialized. Init can be
                // called again later because goPlayer is still null.
                m_Inst.Init();
            }
            return m_Inst;
        }
    }

    public static void Destroy()
    {
        m_Inst = null;
    }

    public void Init()
    {
        if (goPlayer == null)
        {
            goPlayer = GameObject.FindGameObjectWithTag("PlayerSystem");
            if (goPlayer != null)
            {
                // Keeps the audio object alive across scene loads.
                GameObject.DontDestroyOnLoad(goPlayer);

                asPlayer = goPlayer.GetComponentsInChildren<AudioSource>();
                if (asPlayer.Length >= 3)
                {
                    asPlayer[0].name = SoundType.BGM.ToString();
                    asPlayer[2].name = SoundType.EffectSound.ToString();
                    m_bInitialize = true;
                }
            }
        }
    }

    public void GlobalMute(bool bMute)
    {
        for (int i = 0; i < asPlayer.Length; ++i)
        {
            asPlayer[i].mute = bMute;
        }
    }

    public void Mute(SoundType soundType, bool bMute)
    {
        switch (soundType)
        {
            case SoundType.BGM:
                {
                    // Both tracks are muted so the setting survives the next role swap.
                    asPlayer[m_CurrTrack].mute = bMute;
                    asPlayer[m_ChgTrack].mute = bMute;
                }
                break;

            case SoundType.EffectSound:
            case SoundType.EffectSound_Only:
                {
                    asPlayer[2].mute = bMute;
                    asPlayer[3].mute = bMute;
                }
                break;
        }
    }

    public float Volume
    {
        get
        {
            return m_GlobalVolume;
        }
        set
        {
            // The value is only stored, and playing sources pick it up when the next sound starts
            // or during a fade. For example, 1.5 becomes 1 and -0.2 becomes 0.
            m_GlobalVolume = Mathf.Clamp01(value);
        }
    }

    void SoundComplate(UnityEngine.Object obj, object data)
    {
        if (m_bInitialize == false)
        {
            return;
        }

        AudioClipInfo info = (AudioClipInfo)data;

        switch (info.m_Type)
        {
            case SoundType.BGM:
                {
                    // A faded change arriving mid-fade ends the old fade at once: the outgoing
                    // track stops and the roles swap. The new clip then goes into the freed track,
                    // while the previous incoming clip keeps the volume the fade had reached.
                    if (m_ChangeSound && info.m_chgTime > 0.02f)
                    {
                        CloseCrrSoundAndChange();
                    }

                    asPlayer[m_ChgTrack].enabled = true;
                    asPlayer[m_ChgTrack].clip = obj as AudioClip;
                    asPlayer[m_ChgTrack].loop = true;

                    //有渐变
                    if (info.m_chgTime > 0.02f)
                    {
                        m_ChangeSound = true;
                        m_ChangeTime = info.m_chgTime;
                        m_ChgStartTime = Time.time;
                        // Captures the current track's volume so the fade-out starts from it
                        // rather than from full volume.
                        m_CrrNowVolume = asPlayer[m_CurrTrack].volume;

                        asPlayer[m_ChgTrack].volume = 0.0f;
                        asPlayer[m_ChgTrack].Play();
                    }
                    //无渐变
                    else
                    {
                        m_ChangeSound = false;

                        asPlayer[m_CurrTrack].Stop();
                        XTLoadMgr.Inst.Destroy(asPlayer[m_CurrTrack].clip);
                        asPlayer[m_CurrTrack].clip = null;

                        asPlayer[m_ChgTrack].enabled = true;
                        asPlayer[m_ChgTrack].volume = m_GlobalVolume;
                        asPlayer[m_ChgTrack].Play();

                        // XOR swap: with current 1 and incoming 0, the three steps leave current 0
                        // and incoming 1.
                        m_CurrTrack = m_CurrTrack ^ m_ChgTrack;
                        m_ChgTrack = m_CurrTrack ^ m_ChgTrack;
                        m_CurrTrack = m_CurrTrack ^ m_ChgTrack;
                    }
                }
                break;

            case SoundType.EffectSound:
                {
                    asPlayer[2].enabled = true;
                    asPlayer[2].volume = m_GlobalVolume;
                    asPlayer[2].PlayOneShot(obj as AudioClip);
                }
                break;

            case SoundType.EffectSound_Only:
                {
                    // Any looping effect is replaced. With runTime 0 the end time equals the
                    // request time, so Time.time is not below it and the sound is only stopped.
                    asPlayer[3].Stop();
                    XTLoadMgr.Inst.Destroy(asPlayer[3].clip);
                    asPlayer[3].clip = null;

                    if (Time.time < info.m_EndTime)
                    {
                        asPlayer[3].enabled = true;
                        asPlayer[3].clip = obj as AudioClip;
                        asPlayer[3].volume = m_GlobalVolume;
                        asPlayer[3].loop = true;
                        asPlayer[3].Play();

                        m_LoopSound = true;
                        m_EndTime = info.m_EndTime;
                    }
                }
                break;
        }
    }

    public void StopSound(SoundType soundType, float fadeOut=0.0f)
    { }

    public void PlayeSound(SoundType soundType, string path, float runTime = 0.0f, float chgTime = 0.0f)
    {
        if (!m_bInitialize)
        {
            return;
        }

        if (string.IsNullOrEmpty(path))
        {
            return;
        }

        path = "Audio/" + path ;
        bool bOnly = false;
        if (soundType == SoundType.BGM)
        {
            bOnly = true;
        }

        AudioClipInfo info = new AudioClipInfo();
        info.m_Type = soundType;
        // The end time is absolute game time and is used only by EffectSound_Only.
        info.m_EndTime = Time.time + runTime;
        info.m_chgTime = chgTime;

        AudioClip clip = XTLoadMgr.Inst.InstancePrefab(path, XTLoadMgr.EMType.emType_ElementBaseObj, bOnly) as AudioClip;
        if (clip == null)
        { 
             XTLoadMgr.Inst.LoadAsync(path, new XTLoadTask.OnComplate(SoundComplate), XTLoadMgr.EMType.emType_ElementBaseObj, false, info, bOnly);
        }
        else
        {
            // A clip that is already available completes within this call. Otherwise SoundComplate
            // runs from the loader's callback with the same info.
            SoundComplate(clip, info);
        }
    } 

    void CloseCrrSoundAndChange()
    {
        asPlayer[m_CurrTrack].Stop();
        XTLoadMgr.Inst.Destroy(asPlayer[m_CurrTrack].clip);
        asPlayer[m_CurrTrack].clip = null;

        m_CurrTrack = m_CurrTrack ^ m_ChgTrack;
        m_ChgTrack = m_CurrTrack ^ m_ChgTrack;
        m_CurrTrack = m_CurrTrack ^ m_ChgTrack;
    }

    public void Update()
    {
        float fTime = Time.time;
        if (m_ChangeSound)
        {
            // Example: chgTime 2 and 1 second elapsed give p 0.5. The outgoing track then plays at
            // 0.5 * m_CrrNowVolume * m_GlobalVolume, and the incoming one at 0.5 * m_GlobalVolume.
            float p = (fTime - m_ChgStartTime) / m_ChangeTime;
            asPlayer[m_CurrTrack].volume = (1.0f - p) * m_CrrNowVolume * m_GlobalVolume;
            asPlayer[m_ChgTrack].volume = p * m_GlobalVolume;

            // At p of 1 or more, the outgoing track is stopped, its clip released and the roles
            // swapped. The incoming track keeps the volume set just above.
            if (p >= 1.0f)
            {
                CloseCrrSoundAndChange();
                m_ChangeSound = false;
            }
        }

        if (m_LoopSound)
        {
            // The looping effect ends at the first Update at or after its end time.
            if (fTime >= m_EndTime)
            {
                asPlayer[3].Stop();
                XTLoadMgr.Inst.Destroy(asPlayer[3].clip);
                asPlayer[3].clip = null;
                m_LoopSound = false;
            }
        }
    }
}
