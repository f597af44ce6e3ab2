/*
 * Plays one background music clip on the attached AudioSource and sets its loudness through the
 * mixer parameter "BgmVolume". Awake stores the parameter's starting value, Play restores it
 * unless muted, Stop fades it to -80 over one second, and Mute pins it at -80 or 0. The single
 * Fade handle keeps at most one fade running, and Play and Mute cancel it before writing the
 * volume.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Cymemex.Framework
{
    [RequireComponent(typeof(AudioSource))]
    public class BgmManager : MonoBehaviour
    {
        public AudioSource source { get; set; }

        bool mute = false;
        private float defaultVolume;

        void Awake()
        {
            source = GetComponent<AudioSource>();
            // The AudioSource must be routed to a mixer group that exposes BgmVolume; the value
            // read here is the one Play restores.
            source.outputAudioMixerGroup.audioMixer.GetFloat("BgmVolume", out defaultVolume);
        }
        // Use this for initialization
        void Start()
        {
            Debug.Log("BGM defaultVolume : " + defaultVolume);
        }

        private Coroutine Fade;
        public void Play(AudioClip clip)
        {

            if (Fade != null)
            {
                StopCoroutine(Fade);
                Fade = null;
            }
            if (!mute)
            {
                source.outputAudioMixerGroup.audioMixer.SetFloat("BgmVolume", defaultVolume);
            }



            source.clip = clip;
            source.Play();

        }

        public void Stop()
        {
            if (!mute)
            {
                if (Fade == null)
                {
                    // A second fade is not started while one is running, and when muted nothing
                    // happens. Stop only fades the volume, so the source keeps playing at -80.
                    Fade = StartCoroutine(FadeOut(1f));
                }

            }

        }

        /// <summary>
        /// BGMのフェードアウト
        /// </summary>
        /// <param name="interval">フェードアウトの時間</param>
        /// <returns></returns>
        public IEnumerator FadeOut(float interval)
        {
            float time = 0;
            float volume = 0;
            while (true)
            {
                volume = Mathf.Lerp(1, 0f, time / interval);
                // The level falls linearly from 1 to 0 over interval seconds and is mapped onto
                // -80 to 0 dB, so halfway through the mixer gets -40. The first frame writes 0 dB
                // whatever defaultVolume was.
                source.outputAudioMixerGroup.audioMixer.SetFloat("BgmVolume", Mathf.Lerp(-80, 0, volume));
                time += Time.deltaTime;
                if (volume <= 0)
                {
                    break;
                }
                yield return 0;
            }
            Fade = null;
        }

        public void Mute(bool p)
        {
            if (Fade != null)
            {
                StopCoroutine(Fade);
                Fade = null;
            }

            source.outputAudioMixerGroup.audioMixer.SetFloat("BgmVolume", p ? -80 : 0);

            // Play and Stop check this flag; unmuting writes 0 dB rather than defaultVolume.
            mute = p;
        }
    }
}
