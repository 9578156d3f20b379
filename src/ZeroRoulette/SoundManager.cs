/*
 * Plays looping background music on musicSource and one-shot effects on soundSource from one
 * instance kept across scene loads. The Play...Sound methods pass a clip to PlaySound, with
 * PlayTickSound choosing its clip by build.
 */
using UnityEngine;

namespace ZeroRoulette
{
    public class SoundManager : MonoBehaviour
    {

        public AudioSource musicSource;
        public AudioSource soundSource;
        [Header("Background Music")] public AudioClip backgroundMusic;

        [Header("Sound Effects")] public AudioClip m_WheelRotateSound;
        public AudioClip m_WheelStopSound;
        public AudioClip m_ButtonClickSound;
        public AudioClip m_TimerSound;
        public AudioClip m_WinSound;
        public AudioClip m_LoseSound;
        public AudioClip m_BetSound;
        public AudioClip m_TakeButton;
        public AudioClip m_TakeCollect;
        public AudioClip m_WelcomeSound;
        public AudioClip m_WheelEndSound;


        // Singleton instance
        public static SoundManager Instance { get; private set; }

        const string MusicPrefKey = "Music";
        const string SoundPrefKey = "Sound";

        private void Awake()
        {
            // Singleton pattern: Keep the sound manager instance alive across scenes
            if (Instance == null)
            {
                Instance = this;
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
            // Setting the clip already assigned does nothing, so that clip is not restarted and,
            // if paused, stays paused.
            if (musicSource.clip == clip)
                return;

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
        /// <summary>
        /// Mutes only the effects source; the music keeps playing.
        /// </summary>
        public void MuteSound(bool mute)
        {
            soundSource.mute = mute;
        }

        public void PlaySound(AudioClip clip)
        {
            // PlayOneShot layers clips on soundSource without cutting off one already playing.
            soundSource.PlayOneShot(clip);
        }

        public void PlayWheelRotateSound()
        {
            PlaySound(m_WheelRotateSound);
        }

        public void StopWheelRotateSound()
        {
            // Stopping the source ends every one-shot still playing on it, not just the wheel
            // sound.
            if (soundSource.isPlaying)
            {
                soundSource.Stop();
            }
        }


        public void PlayTakeButtonSound()
        {
            PlaySound(m_TakeButton);
        }

        public void PlayWelcomeSound()
        {
            PlaySound(m_WelcomeSound);
        }
        public void PlayWinSound()
        {
            PlaySound(m_WinSound);
        }

        public void PlayWheelEndSound()
        {
            PlaySound(m_WheelEndSound);
        }


        public void PlayLooseSound()
        {
            PlaySound(m_LoseSound);
        }

        public void PlayButtonClickSound()
        {
            PlaySound(m_ButtonClickSound);
        }

        public void PlayWheelStopSound()
        {
            PlaySound(m_WheelStopSound);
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
            // The desktop build ticks with the take-collect clip; other builds use the bet clip.
            if (ApiHandler.Instance.isExeBuild)
            {
                PlaySound(m_TakeCollect);
            }
            else
            {
                PlaySound(m_BetSound);
            }

        }
    }
}
