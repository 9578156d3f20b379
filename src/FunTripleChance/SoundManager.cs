/*
 * A persistent audio singleton: the first instance survives scene loads and later copies destroy
 * themselves. Looping music plays on musicSource. Each effect plays as a one-shot on soundSource
 * through named wrappers around PlaySound, so every effect shares that source's mute and stop.
 */
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;

namespace FunTripleChance
{
    public class SoundManager : MonoBehaviour
    {
        public static SoundManager Instance { get; private set; }

        public AudioSource musicSource;
        public AudioSource soundSource;

        [Header("Background Music")]
        public AudioClip backgroundMusic;

        [Header("Sound Effects")]
        public AudioClip m_WheelRotateSound;
        public AudioClip m_ButtonClickSound;
        public AudioClip m_TimerSound;
        public AudioClip m_WinSound;
        public AudioClip m_LoseSound;
        public AudioClip m_BetSound;
        public AudioClip m_TakeButton;
        public AudioClip m_WheelStop;
        public AudioClip m_TakeCollect;
        public AudioClip m_WelcomeSound;
        private const string MusicPrefKey = "Music";
        private const string SoundPrefKey = "Sound";
        private void Awake()
        {
            if (Instance == null)
            {
                Instance = this;
                // Because this instance survives scene loads, the sources and clips assigned on it
                // are the ones used in later scenes.
                DontDestroyOnLoad(gameObject);
            }
            else
            {
                Destroy(gameObject);
            }
        }


        void Start()
        {
        }

        public void PlayMusic(AudioClip clip)
        {
            // Asking for the clip that is already loaded does nothing, so repeated calls do not
            // restart the track.
            if (musicSource.clip == clip) return;

            musicSource.clip = clip;
            musicSource.loop = true;
            musicSource.Play();
        }

        public void PauseMusic()
        {
            musicSource.Pause();
        }

        public void UnPauseMusic()
        {
            musicSource.UnPause();
        }

        public void MuteSound(bool mute)
        {
            // Affects effects only; music on musicSource keeps playing.
            soundSource.mute = mute;
        }

        public void PlaySound(AudioClip clip)
        {
            // PlayOneShot layers clips, so several effects can overlap on this one source.
            soundSource.PlayOneShot(clip);
        }

        public void PlayWheelRotateSound()
        {
            PlaySound(m_WheelRotateSound);
        }

        public void PlayWelcomeSound()
        {
            PlaySound(m_WelcomeSound);
        }

        public void StopWheelRotateSound()
        {
            // Stopping the effects source halts every one-shot playing on it, not only the wheel
            // sound.
            if (soundSource.isPlaying)
            {
                soundSource.Stop();  // Manually stop it
            }
        }

        public void PlayTakeButtonSound()
        {
            PlaySound(m_TakeButton);
        }

        public void PlayWheelStopSound()
        {
            PlaySound(m_WheelStop);
        }

        public void PlayWinSound()
        {
            PlaySound(m_WinSound);
        }

        public void PlayLooseSound()
        {
            PlaySound(m_LoseSound);
        }

        public void PlayButtonClickSound()
        {
            PlaySound(m_ButtonClickSound);
        }

        public void PlayTimerSound()
        {
            PlaySound(m_TimerSound);
        }

        public void PlayBetSound()
        {
            PlaySound(m_BetSound);
        }
        public void PlayTickSound()
        {
            PlaySound(m_BetSound);
        }
    }
}
