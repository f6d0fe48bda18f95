// Stand-in for the Unity engine: audio and animation components that store what is set; nothing sounds or moves, but
// an animation's clip state advances with game time while it plays.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum WrapMode { Default = 0, Once = 1, Loop = 2 }

    public class AudioClip : Object
    {
        public float length { get; }
    }

    public class AudioSource : Behaviour
    {
        [SerializeField] private AudioClip m_Clip;
        [SerializeField] private float m_Pitch = 1f;

        public AudioClip clip { get => m_Clip; set => m_Clip = value; }
        public float pitch { get => m_Pitch; set => m_Pitch = value; }
        public float time { get; set; }
        // Playing from Play() until Stop(); no sound is made.
        public bool isPlaying { get; private set; }

        public void Play() => isPlaying = true;
        public void PlayOneShot(AudioClip clip) { }
        public void Stop() => isPlaying = false;
    }

    public class AudioListener : Behaviour
    {
        public static float volume { get; set; } = 1f;
    }

    public class AnimationClip : Object
    {
        public float length { get; }
        public WrapMode wrapMode { get; set; }
    }

    // A clip's state in an Animation: while playing it advances with game time (a blank clip, of length 0, is over in
    // one frame); a clip that doesn't loop stops at its end.
    public class AnimationState
    {
        public static implicit operator bool(AnimationState exists) => exists != null;

        internal AnimationClip clip;
        internal bool playing;
        float m_Normalized, m_Speed = 1f, m_Since;

        public string name { get; internal set; }
        public float time { get => normalizedTime * Length; set => normalizedTime = Length > 0f ? value / Length : value; }
        public float normalizedTime { get { Advance(); return m_Normalized; } set { Advance(); m_Normalized = value; } }
        public float speed { get => m_Speed; set { Advance(); m_Speed = value; } }
        public WrapMode wrapMode { get; set; }

        float Length => clip ? clip.length : 0f;

        internal void Play() { if (!playing) normalizedTime = 0f; playing = true; }
        internal void Stop() { playing = false; normalizedTime = 0f; }

        internal void Advance()
        {
            float now = Time.time;
            if (playing && now > m_Since && m_Speed != 0f)
            {
                m_Normalized = Length > 0f ? m_Normalized + (now - m_Since) * m_Speed / Length : 1f;
                bool loop = (wrapMode != WrapMode.Default ? wrapMode : clip ? clip.wrapMode : WrapMode.Default) == WrapMode.Loop;
                if (!loop && m_Normalized >= 1f) (m_Normalized, playing) = (1f, false);
            }
            m_Since = now;
        }
    }

    // The legacy animation component: plays its clip when enabled (as with playAutomatically), one state at a time.
    public class Animation : Behaviour
    {
        [SerializeField] private AnimationClip m_Animation;
        private List<AnimationState> m_States = new List<AnimationState>();

        public AnimationClip clip { get => m_Animation; set => m_Animation = value; }
        internal override void Enabled() => Play();
        public bool isPlaying => m_States.Exists(s => { s.Advance(); return s.playing; });

        // The state of the clip with this name, made on first use.
        public AnimationState this[string name]
        {
            get
            {
                var state = m_States.Find(s => s.name == name);
                if (state == null) m_States.Add(state = new AnimationState { name = name, clip = clip && clip.name == name ? clip : null });
                return state;
            }
        }

        public bool Play() => clip && Play(clip.name);
        public bool Play(string animation)
        {
            AnimationState state = this[animation];
            foreach (var s in m_States) if (s != state) s.Stop();
            state.Play();
            return true;
        }
        public void Rewind() { foreach (var state in m_States) state.normalizedTime = 0f; }
        public void Rewind(string name) => this[name].normalizedTime = 0f;
        public void Sample() { }
        public void Stop() { foreach (var state in m_States) state.Stop(); }
        public void Stop(string name) => this[name].Stop();
    }

    // A curve that holds no keys evaluates to 0.
    [System.Serializable]
    public class AnimationCurve
    {
        public float Evaluate(float time) => 0f;
    }
}

namespace UnityEngine.Audio
{
    public class AudioMixer : Object
    {
        public bool SetFloat(string name, float value) => true;
    }
}
