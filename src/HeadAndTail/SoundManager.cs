/*
 * Plays the game's music and sound effects from one scene-persistent instance. Music loops on
 * musicSource, and each effect is a one-shot on soundSource through PlaySound. Effects can
 * therefore overlap and are muted together by MuteSound. The named Play methods only choose which
 * clip to pass.
 */
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;

namespace HeadAndTail
{
    public class SoundManager : MonoBehaviour
    {
        public static SoundManager Instance { get; private set; }

        public AudioSource musicSource;
        public AudioSource soundSource;

        [Header("Background Music")]
        public AudioClip backgroundMusic;

        [Header("Sound Effects")]
        public AudioClip m_FlipCoinAnimSound;
        public AudioClip m_ButtonClickSound;
        public AudioClip m_TimerSound;
        public AudioClip m_TakeButton;
        public AudioClip m_WinSound;
        public AudioClip m_LoseSound;
        public AudioClip m_BetSound;
        public AudioClip m_TakeCollect;
        public AudioClip m_ChipsSelectSound;
        public AudioClip m_BetButtonSound;
        public AudioClip m_WelcomeSound;
        private const string MusicPrefKey = "Music";
        private const string SoundPrefKey = "Sound";

        private void Awake()
        {
            // The first instance survives scene loads; any later copy destroys itself, so Instance
            // keeps pointing at the first.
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

        private void Start()
        {
            
        }

        public void PlayMusic(AudioClip clip)
        {
            // Asking for the clip already assigned does nothing, so the track does not restart,
            // and a paused track stays paused.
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

        /// <summary>
        /// Affects effects only; music on musicSource keeps playing.
        /// </summary>
        public void MuteSound(bool mute)
        {
            soundSource.mute = mute;
        }

        public void PlaySound(AudioClip clip)
        {
            soundSource.PlayOneShot(clip);
        }

        public void PlayFlipCoinAnimSound()
        {
            PlaySound(m_FlipCoinAnimSound);
        }

        /// <summary>
        /// Acts on the whole effects source rather than on a single clip.
        /// </summary>
        public void StopWheelRotateSound()
        {
            if (soundSource.isPlaying)
                soundSource.Stop();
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
            // Timer ticks are dropped while UIManager reports the win animation running; Win in
            // HeadAndTailAnim clears that flag.
            if (UIManager.Instance.isWinAnimStarted) return;
            PlaySound(m_TimerSound);

        }

        public void PlayBetSound()
        {
            PlaySound(m_BetSound);
        }

        public void PlayChipsSelectSound()
        {
            PlaySound(m_ChipsSelectSound);
        }
        
        public void PlayBetButtonSound()
        {
            PlaySound(m_BetButtonSound);
        }

        /// <summary>
        /// Exe builds tick with the take-collect clip, other builds reuse the bet clip.
        /// </summary>
        public void PlayTickSound()
        {
            if (ApiHandler.Instance.isExeBuild == true)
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
