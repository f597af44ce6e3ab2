// Stand-in for the engine's audio: AudioClip, AudioSource (plays nothing, so isPlaying stays false)
// and the audio mixer a source sends to, which keeps its exposed parameters as plain values.
using System.Collections.Generic;
using UnityEngine.Audio;

namespace UnityEngine
{
    public sealed partial class AudioClip : Object { }

    public sealed partial class AudioSource : Behaviour
    {
        [field: SerializeField] public AudioClip clip { get; set; }
        [field: SerializeField] public float volume { get; set; } = 1f;
        [field: SerializeField] public bool loop { get; set; }
        /// <summary>Every source sends to the one shared mixer unless a script points it elsewhere.</summary>
        public AudioMixerGroup outputAudioMixerGroup { get; set; } = AudioMixer.Master.group;
        public bool isPlaying { get { return false; } }
        public float time { get; set; }
        public void Play() { time = 0; }
        public void PlayOneShot(AudioClip clip) { }
        public void Stop() { time = 0; }
    }
}

namespace UnityEngine.Audio
{
    public partial class AudioMixer : Object
    {
        internal static readonly AudioMixer Master = new AudioMixer { name = "Master" };
        internal readonly AudioMixerGroup group;
        readonly Dictionary<string, float> values = new Dictionary<string, float>();
        public AudioMixer() { group = new AudioMixerGroup(this); }
        /// <summary>An exposed parameter starts at 0 (decibels for a volume).</summary>
        public bool GetFloat(string name, out float value) { values.TryGetValue(name, out value); return true; }
        public bool SetFloat(string name, float value) { values[name] = value; return true; }
    }

    public partial class AudioMixerGroup : Object
    {
        internal AudioMixerGroup(AudioMixer mixer) { audioMixer = mixer; name = "Master"; }
        public AudioMixer audioMixer { get; }
    }
}
