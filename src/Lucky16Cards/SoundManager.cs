/*
 * Plays looping background music on one AudioSource and one-shot effects on another, with each
 * named Play method passing its clip to PlaySound. The first instance becomes the static Instance
 * and survives scene loads; any later copy destroys its whole GameObject in Awake.
 */
using UnityEngine;

namespace Lucky16Cards {
    
    
    public class SoundManager : MonoBehaviour
    {
        public static SoundManager Instance { get; private set; }

        [Header("Background Music")]
        public AudioClip backgroundMusic;

        [Header("Sound Effects")]
        public AudioClip m_WheelRotateSound;   
        public AudioClip m_ButtonClickSound; 
        public AudioClip m_TimerSound;
        public AudioClip m_TakeButton;
        public AudioClip m_WinSound;          
        public AudioClip m_LoseSound; 
        public AudioClip m_BetSound;  
        public AudioClip m_TakeCollect;
        public AudioClip m_WelcomeSound;
        

        public AudioSource musicSource; 
        public AudioSource soundSource; 
        private const string MusicPrefKey = "Music";
        private const string SoundPrefKey = "Sound";
        private void Awake()
        {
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
            // Requesting the clip already loaded does nothing, so the music is not restarted; this
            // holds even while it is paused.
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
        /// Mutes only the effects source; the music source is unaffected.
        /// </summary>
        public void MuteSound(bool mute)
        {
            soundSource.mute = mute;
        }

        public void PlaySound(AudioClip clip)
        {
            // PlayOneShot lets effects overlap on the same source.
            soundSource.PlayOneShot(clip);
        }
        public void PlayWheelRotateSound()
        {
            PlaySound(m_WheelRotateSound);
        }

        public void StopWheelRotateSound()
        {
            // Stop halts the whole effects source, cutting every one-shot still playing on it, not
            // only the wheel clip.
            if (soundSource.isPlaying)
            {
                soundSource.Stop();
            }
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
            // The tick uses the collect clip in the exe build and the bet clip otherwise.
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
