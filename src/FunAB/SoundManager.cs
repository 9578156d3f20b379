using UnityEngine;

namespace FunAB
{
    /// <summary>
    /// Plays looping background music on one source and one-shot effects on another; one copy
    /// survives scene loads.
    /// </summary>
    public class SoundManager : MonoBehaviour
    {
        // Singleton instance
        public static SoundManager Instance { get; private set; }

        public AudioSource musicSource; // Music source for background music
        public AudioSource soundSource;      // Sound source for sound effects

        [Header("Background Music")]
        public AudioClip backgroundMusic;

        [Header("Sound Effects")]
        public AudioClip m_ButtonClickSound;
        public AudioClip m_TimerSound;
        public AudioClip m_WelcomeSound;
        public AudioClip m_WinSound;
        public AudioClip m_LoseSound;
        public AudioClip m_CardShuffle;

        public AudioClip m_BetSound;

        public AudioClip m_CardDeal;

        public AudioClip m_TakeButton;
        public AudioClip m_TakeCollect;

        // Player preference keys for settings
        const string MusicPrefKey = "Music";
        const string SoundPrefKey = "Sound";

        // Awake is called when the script is initialized
        void Awake()
        {
            // Ensure only one instance of the SoundManager exists
            if (Instance == null)
            {
                Instance = this;
                DontDestroyOnLoad(gameObject);
            }
            else
            {
                Destroy(gameObject);
                return;
            }

            //Play Background Music
            PlayMusic(backgroundMusic);

        }

        // Start is called before the first frame update
        void Start()
        {
        }

        // Function to play background music
        public void PlayMusic(AudioClip clip)
        {
            // Playing the clip that is already set does nothing, so the music keeps its position
            // instead of restarting.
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


        // Function to mute or unmute game sound based on user settings
        // If mute is true, sound effects will be muted; otherwise, they will be unmuted
        public void MuteSound(bool mute)
        {
            // Mute only affects the effects source; music is paused and unpaused separately.
            soundSource.mute = mute;
        }

        // Function to play a sound effect on demand
        public void PlaySound(AudioClip clip)
        {
            soundSource.PlayOneShot(clip);
        }

        public void PlayWinSound()
        {
            PlaySound(m_WinSound);
        }

        public void PlayLooseSound()
        {
            PlaySound(m_LoseSound);
        }


        public void PlayTakeButtonSound()
        {
            PlaySound(m_TakeButton);
        }

        public void PlayButtonClickSound()
        {
            PlaySound(m_ButtonClickSound);
        }

        public void PlayTimerSound()
        {
            // Scales only this clip, so later sounds keep the source's volume.
            soundSource.PlayOneShot(m_TimerSound, 0.6f);
        }

        public void PlayWelcomeSound()
        {
            PlaySound(m_WelcomeSound);
        }

        public void PlayCardShuffleSound()
        {
            print("..............Playing Card Shuffle Sound.....................");
            PlaySound(m_CardShuffle);
        }

        public void StopCardShuffleSound()
        {
            // Stop halts every one-shot on the effects source, not only the shuffle clip.
            if (soundSource.isPlaying)
            {
                print("..............Stopping Card Shuffle Sound.....................");
                soundSource.Stop();
            }
        }

        public void PlayBetSound()
        {
            PlaySound(m_BetSound);
        }

        public void PlayCardDealSound()
        {
            soundSource.volume = 1f;
            PlaySound(m_CardDeal);
        }

        /// <summary>
        /// Uses the bet clip.
        /// </summary>
        public void PlayTickSound()
        {
            PlaySound(m_BetSound);
        }
    }
}
