// Stand-in for the Unity engine: audio and animation components that store what is set; nothing
// sounds or moves, so nothing is ever playing.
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

    public class AnimationState
    {
        public static implicit operator bool(AnimationState exists) => exists != null;

        public string name { get; internal set; }
        public float time { get; set; }
        public float normalizedTime { get; set; }
        public float speed { get; set; } = 1f;
        public WrapMode wrapMode { get; set; }
    }

    public class Animation : Behaviour
    {
        [SerializeField] private AnimationClip m_Animation;
        private List<AnimationState> m_States = new List<AnimationState>();

        public AnimationClip clip { get => m_Animation; set => m_Animation = value; }
        public bool isPlaying => false;

        // The state of the clip with this name, made on first use.
        public AnimationState this[string name]
        {
            get
            {
                var state = m_States.Find(s => s.name == name);
                if (state == null) m_States.Add(state = new AnimationState { name = name });
                return state;
            }
        }

        public bool Play() => false;
        public bool Play(string animation) => false;
        public void Rewind() { foreach (var state in m_States) state.time = state.normalizedTime = 0f; }
        public void Rewind(string name) => this[name].time = this[name].normalizedTime = 0f;
        public void Sample() { }
        public void Stop() { }
        public void Stop(string name) { }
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
