/*
 * Plays sound effects on a pool made of every AudioSource on this object and its children. Each
 * clip goes to the first idle source, and a clip is dropped when all sources are busy. Muting goes
 * through the mixer parameter "SeVolume".
 */
using UnityEngine;

namespace Cymemex.Framework
{
    [RequireComponent(typeof(AudioSource))]
    public class SeManager : MonoBehaviour
    {
        public AudioSource baseSource { get; set; }
        public AudioSource[] sources { get; set; }
        private float defaultVolume;

        void Awake()
        {
            baseSource = GetComponent<AudioSource>();
            // GetComponentsInChildren also returns the AudioSource on this GameObject, so
            // baseSource is part of the pool.
            sources = GetComponentsInChildren<AudioSource>();
            baseSource.outputAudioMixerGroup.audioMixer.GetFloat("SeVolume", out defaultVolume);


        }
        // Use this for initialization
        void Start()
        {
            Debug.Log("Se defaultVolume : " + defaultVolume);
        }


        public void Play(AudioClip clip)
        {
            foreach (var one in sources)
            {
                if (!one.isPlaying)
                {
                    one.PlayOneShot(clip);
                    break;
                }
            }
        }

        /// <summary>
        /// Stops only the first playing source it finds, not all of them.
        /// </summary>
        public void Stop()
        {
            foreach (var one in sources)
            {
                if (one.isPlaying)
                {
                    one.Stop();
                    break;
                }
            }
        }

        private Coroutine Fade;

        public void Mute(bool p)
        {
            if (Fade != null)
            {
                StopCoroutine(Fade);
                Fade = null;
            }

            // Writes the parameter on baseSource's mixer, so muting reaches the child sources only
            // when they output to that same mixer.
            baseSource.outputAudioMixerGroup.audioMixer.SetFloat("SeVolume", p ? -80 : 0);
        }
    }
}
