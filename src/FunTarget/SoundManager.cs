/*
 * Keeps one persistent pair of audio sources: a looping music source and an effects source that
 * plays clips as one-shots. Each named Play method passes one assigned clip to PlaySound, and
 * other scripts reach them through Instance.
 */
using UnityEngine;
namespace FunTarget
{
    public class SoundManager : MonoBehaviour
    {
        // Singleton instance
        public static SoundManager Instance { get; private set; }

        public AudioSource musicSource;
         public AudioSource soundSource;

        [Header("Background Music")]
        public AudioClip backgroundMusic;

        [Header("Sound Effects")]
        public AudioClip m_WheelRotateSound;
        public AudioClip m_ButtonClickSound;
        public AudioClip m_TimerSound;
        public  AudioClip m_TakeButton;
        public AudioClip m_WinSound;
        public AudioClip m_LoseSound;
        public AudioClip m_BetSound;
        public AudioClip m_TakeCollect;
      public AudioClip m_WelcomeSound;
        // PlayerPrefs Keys
        private const string MusicPrefKey = "Music";
        private const string SoundPrefKey = "Sound";

        /// <summary>
        /// The first instance becomes Instance and survives scene loads; later copies destroy their
        /// own GameObject.
        /// </summary>
        void Awake()
        {
            // Ensure only one instance of SoundManager exists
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

        /// Plays background music.
        /// <param name="clip">The AudioClip to play.</param>
        public void PlayMusic(AudioClip clip)
        {
            // Only the assigned clip is compared, so a call with the clip already set returns
            // without playing, even if that source is paused.
            if (musicSource.clip == clip) return; // Avoid restarting if already playing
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
        /// Only the effects source is muted; music keeps playing.
        /// </summary>
        public void MuteSound(bool mute)
        {

            soundSource.mute = mute;
        }


        public void PlaySound(AudioClip clip)
        {
            // PlayOneShot lets several effects overlap on the one source.
            soundSource.PlayOneShot(clip);
        }

        public void PlayWheelRotateSound()
        {
                PlaySound(m_WheelRotateSound);
        }
        public void StopWheelRotateSound()
        {
            // Stop halts everything on the effects source, so any other one-shot still sounding
            // ends together with the wheel sound.
            if (soundSource.isPlaying) soundSource.Stop();
        }

        public void PlayWinSound()
        {
                PlaySound(m_WinSound);
        }
           public void PlayWelcomeSound()
        {
                PlaySound(m_WelcomeSound);
        }
        public void PlayLooseSound()
        {
            PlaySound(m_LoseSound);
        }

        public void PlayButtonClickSound()
        {
            PlaySound(m_ButtonClickSound);
        }
        public void PlayTakeButtonSound()
        {
            PlaySound(m_TakeButton);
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
                 // The exe build plays the take-collect clip as the tick; other builds reuse the
                 // bet clip.
                 if(ApiHandler.Instance.isExeBuild)PlaySound(m_TakeCollect);
                    else PlaySound(m_BetSound);
        
        }


    }
}
