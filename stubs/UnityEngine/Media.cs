// Stands in for the engine's animation and audio playback: they keep the state the scripts read back and play nothing.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum WrapMode
    {
        Default = 0,
        Once = 1,
        Loop = 2,
        PingPong = 4,
        ClampForever = 8,
    }

    public class AnimationClip : Object
    {
    }

    public class AnimationState
    {
        public float speed = 1f;
        public float time;
        public int layer;
        public WrapMode wrapMode;
    }

    public class Animation : Behaviour
    {
        Dictionary<string, AnimationState> m_dicState = new Dictionary<string, AnimationState>();
        AnimationClip m_clip;
        string m_strPlaying;

        public AnimationClip clip
        {
            get { return m_clip; }
            set
            {
                m_clip = value;
                if (value != null && !m_dicState.ContainsKey(value.name))
                {
                    m_dicState[value.name] = new AnimationState();
                }
            }
        }

        public AnimationState this[string name]
        {
            get
            {
                AnimationState state;
                return m_dicState.TryGetValue(name, out state) ? state : null;
            }
        }

        public bool Play()
        {
            m_strPlaying = m_clip == null ? null : m_clip.name;
            return m_clip != null;
        }

        /// <summary>
        /// The stub switches to the named state at once and ignores fadeLength, while Unity blends
        /// over that time.
        /// </summary>
        public void CrossFade(string animation, float fadeLength)
        {
            if (m_dicState.ContainsKey(animation))
            {
                m_strPlaying = animation;
            }
        }

        public bool IsPlaying(string name)
        {
            return m_strPlaying == name;
        }

        public void Stop(string name)
        {
            if (m_strPlaying == name)
            {
                m_strPlaying = null;
            }
        }
    }

    public class AudioClip : Object
    {
    }

    public class AudioSource : Behaviour
    {
        bool m_bPlaying;

        public AudioClip clip;
        public bool loop;
        public bool mute;
        public bool playOnAwake = true;
        public float volume = 1f;

        public bool isPlaying { get { return m_bPlaying; } }

        public void Play()
        {
            m_bPlaying = true;
        }

        /// <summary>
        /// The stub plays nothing and leaves isPlaying unchanged, while Unity plays the given clip.
        /// </summary>
        public void PlayOneShot(AudioClip clip)
        {
        }

        public void Pause()
        {
            m_bPlaying = false;
        }

        public void Stop()
        {
            m_bPlaying = false;
        }
    }
}
