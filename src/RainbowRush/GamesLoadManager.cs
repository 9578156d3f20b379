/*
 * Drives a game-selection menu in which each GameInfo ties a name and scene to hold and hover
 * objects. A game is picked with the arrow keys and Enter, or through LoadGame from a click. Every
 * load goes through HandleGameLoadWithHover, which sets isLoadingGame to block input, fetches load
 * data from the base URL that Awake reads from ApiConfig, stores the winning number in WheelData
 * and then loads the scene asynchronously. The keyboard and click paths share currentSelectedIndex
 * and the navigation flag, so a click also moves the keyboard selection.
 */
using SELSAVIO;
using Newtonsoft.Json;
using System;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace RainbowRush
{
    public class GamesLoadManager : MonoBehaviour
    {
        /// <summary>
        /// One entry per selectable game. gameName is the lookup key here and in GameDataManager,
        /// and clickCount counts clicks toward the exe-build second-click load.
        /// </summary>
        [System.Serializable]
        public class GameInfo
        {
            [Header("Game Settings")]
            public string gameName;
            public string sceneToLoad;

            [Header("UI Elements")]
            public GameObject gameHold;
            public GameObject gameHover;

            [HideInInspector]
            public int clickCount = 0;
        }

        [Header("Games Configuration")]
        public GameInfo[] games;

        /// <summary>
        /// When true, a click only selects a game and a second click on it loads it, and
        /// m_MessageText shows status text; when false, a single click loads.
        /// </summary>
        [Header("Build Mode")]
        public bool isExeBuild = false;

        public TextMeshProUGUI m_MessageText;


        bool isKeyboardNavigationActive = false;
        /// <summary>
        /// -1 means nothing is selected; every reader treats an out-of-range index as no selection.
        /// </summary>
        int currentSelectedIndex = -1;
        GameInfo lastSelectedGame = null;
        public bool enableKeyboardNavigation = true;
        /// <summary>
        /// True for the whole of HandleGameLoadWithHover; Update, LoadGame, the Enter and Escape
        /// handlers and HideAllGameHolds all return early while it is set.
        /// </summary>
        private bool isLoadingGame = false;

        [Header("Audio")]
        public AudioSource gameLoadAudioSource;
        public AudioClip gameLoadClip;

        private string m_GetLoadData = "/getloaddata";


        // ApiConfig
        ApiConfig apiConfig;
        public string m_BaseUrl;
        /// <summary>
        /// m_BaseUrl keeps its inspector value unless ApiConfig is found in Resources, in which
        /// case Awake overwrites it with baseUrl before any load can run.
        /// </summary>
        private void Awake()
        {
            // Load from Resources
            apiConfig = Resources.Load<ApiConfig>("ApiConfig");
            if (apiConfig == null)
            {
                Debug.LogError("ApiConfig not found in Resources");
            }
            else
            {
                m_BaseUrl = apiConfig.baseUrl;
            }
        }

        public void Start()
        {
            if (isExeBuild)
            {
                m_MessageText.text = "OK";
            }
        }

        /// <summary>
        /// Shape that JsonUtility fills from the load-data reply; only success and winnerno are
        /// read here.
        /// </summary>
        [System.Serializable]
        public class GetLoadDataResponse
        {
            public bool success;
            public int winBalance;
            public string winnerno;
            public List<LoadDataDraw> draws;
        }

        [System.Serializable]
        public class LoadDataDraw
        {
            public string drawno;
            public int drawqty;
            public int drawtotal;
            public string label;
        }


        // Keyboard navigation support for all scenes

        void Update()
        {
            // If keyboard navigation is disabled or games are not available, return
            if (!enableKeyboardNavigation || games == null || games.Length == 0)
            {
                return;
            }

            // Agar game load ho rahi hai to input ignore karo
            if (isLoadingGame)
            {
                return;
            }

            // Check for arrow key presses to ACTIVATE keyboard navigation
            if (Input.GetKeyDown(KeyCode.DownArrow) || Input.GetKeyDown(KeyCode.UpArrow))
            {
                // The first Up or Down press only activates navigation and highlights the first
                // game, without also moving. Later presses move the selection. Left and Right act
                // only once navigation is active, so they cannot start it.
                if (!isKeyboardNavigationActive)
                {
                    isKeyboardNavigationActive = true;

                    // Initialize to FIRST game
                    currentSelectedIndex = 0;
                    UpdateSelectionVisual();
                }
                else
                {
                    // Already active, just navigate
                    if (Input.GetKeyDown(KeyCode.DownArrow))
                    {
                        NavigateDown();
                    }
                    else if (Input.GetKeyDown(KeyCode.UpArrow))
                    {
                        NavigateUp();
                    }
                }
            }

            // If keyboard navigation is active, handle navigation
            if (isKeyboardNavigationActive)
            {
                // Navigate with RIGHT arrow
                if (Input.GetKeyDown(KeyCode.RightArrow))
                {
                    NavigateDown();
                }
                // Navigate with LEFT arrow
                else if (Input.GetKeyDown(KeyCode.LeftArrow))
                {
                    NavigateUp();
                }

                // ENTER key se game load
                if (Input.GetKeyDown(KeyCode.Return) || Input.GetKeyDown(KeyCode.KeypadEnter))
                {
                    LoadSelectedGameWithEnter();
                }

                // ESCAPE key - deactivate keyboard navigation
                if (Input.GetKeyDown(KeyCode.Escape))
                {
                    DeactivateKeyboardNavigation();
                }
            }
        }

        void NavigateDown()
        {
            if (games.Length == 0) return;

            currentSelectedIndex++;
            // Wraps past the end: with three games, index 2 moves to 0.
            if (currentSelectedIndex >= games.Length)
            {
                currentSelectedIndex = 0;
            }

            UpdateSelectionVisual();
        }

        void NavigateUp()
        {
            if (games.Length == 0) return;

            currentSelectedIndex--;
            // Wraps below zero: with three games, index 0 moves to 2.
            if (currentSelectedIndex < 0)
            {
                currentSelectedIndex = games.Length - 1;
            }

            UpdateSelectionVisual();
        }

        /// <summary>
        /// Hides every hover and then shows the selected one, so at most one stays lit; an index of
        /// -1 leaves all hidden and lastSelectedGame unchanged.
        /// </summary>
        void UpdateSelectionVisual()
        {
            // Hide all game hovers
            foreach (GameInfo game in games)
            {
                if (game.gameHover != null)
                {
                    game.gameHover.SetActive(false);
                }
            }

            // Show only currently selected game hover
            if (currentSelectedIndex >= 0 && currentSelectedIndex < games.Length)
            {
                GameInfo selectedGame = games[currentSelectedIndex];
                if (selectedGame.gameHover != null)
                {
                    selectedGame.gameHover.SetActive(true);
                }

                // Update last selected
                lastSelectedGame = selectedGame;
            }
        }

        /// <summary>
        /// Enter loads on a single press, even in an exe build where a click needs two.
        /// </summary>
        void LoadSelectedGameWithEnter()
        {
            // Agar already loading to return
            if (isLoadingGame)
            {
                return;
            }

            if (currentSelectedIndex >= 0 && currentSelectedIndex < games.Length)
            {
                GameInfo gameToLoad = games[currentSelectedIndex];

                // Hover effect dikhao
                if (gameToLoad.gameHover != null)
                {
                    gameToLoad.gameHover.SetActive(true);
                }

                // ENTER press se directly load start (single press load)

                StartCoroutine(HandleGameLoadWithHover(gameToLoad));
            }
        }

        /// <summary>
        /// Refused while loading, so the loading game's hover is not hidden mid-load.
        /// </summary>
        void DeactivateKeyboardNavigation()
        {
            // Agar game load ho rahi hai to deactivate mat karo
            if (isLoadingGame)
            {
                return;
            }

            isKeyboardNavigationActive = false;
            currentSelectedIndex = -1;

            // Hide (active false) all game hovers
            foreach (GameInfo game in games)
            {
                if (game.gameHover != null)
                {
                    game.gameHover.SetActive(false);
                }
            }

            lastSelectedGame = null;
        }


        // Public method to select game by index (for manual selection)
        public void SelectGameByIndex(int index)
        {
            // Out-of-range indexes are ignored; a valid one also turns navigation on, so arrow
            // keys continue from it.
            if (index >= 0 && index < games.Length)
            {
                isKeyboardNavigationActive = true;
                currentSelectedIndex = index;
                UpdateSelectionVisual();
            }
        }

        // Public method to select game by name
        public void SelectGameByName(string gameName)
        {
            int index = System.Array.FindIndex(games, g => g.gameName == gameName);
            if (index >= 0)
            {
                SelectGameByIndex(index);
            }
        }

        // Click / Mouse based game load (final)
        public void LoadGame(string gameName)
        {
            // Agar already loading to ignore click
            if (isLoadingGame)
            {
                return;
            }

            // The name is looked up twice, once for the object and once for its index, and both
            // lookups take the first matching entry.
            GameInfo gameToLoad = System.Array.Find(games, g => g.gameName == gameName);

            if (gameToLoad == null)
            {
                Debug.LogError("Game not found: " + gameName);
                return;
            }

            // Update keyboard navigation state
            int index = System.Array.FindIndex(games, g => g.gameName == gameName);
            if (index >= 0)
            {
                isKeyboardNavigationActive = true;
                currentSelectedIndex = index;
            }

            // ============ EXE BUILD LOGIC ============
            if (isExeBuild)
            {
                // Unselect previous
                if (lastSelectedGame != null && lastSelectedGame.gameHover != null)
                {
                    lastSelectedGame.gameHover.SetActive(false);
                }

                // Select current
                if (gameToLoad.gameHover != null)
                {
                    gameToLoad.gameHover.SetActive(true);
                }

                lastSelectedGame = gameToLoad;

                // Click count
                foreach (GameInfo game in games)
                {
                    if (game != gameToLoad)
                    {
                        game.clickCount = 0;
                    }
                }
                gameToLoad.clickCount++;

                // Double click = Game load
                if (gameToLoad.clickCount >= 2)
                {
                    // Reset before loading, so the next load of this game again needs two clicks.
                    gameToLoad.clickCount = 0;
                    if (isExeBuild)
                    {
                        m_MessageText.text = "Please Wait Game is Loading";
                    }
                    StartCoroutine(HandleGameLoadWithHover(gameToLoad));
                }
            }

            // ============ WEBGL BUILD LOGIC ============
            else
            {
                // Outside an exe build, a single click loads; lastSelectedGame is not updated on
                // this path.
                StartCoroutine(HandleGameLoadWithHover(gameToLoad));
            }
        }

        /// <summary>
        /// Plays the clip and leaves only this game's hover lit and its hold shown. It then waits
        /// for the load-data request and a half-second pause before loading the scene. If
        /// sceneToLoad is empty, isLoadingGame is cleared right after the pause and no scene
        /// changes.
        /// </summary>
        IEnumerator HandleGameLoadWithHover(GameInfo gameInfo)
        {
            // Set loading state to true (disable all inputs)
            isLoadingGame = true;

            // === PLAY AUDIO FIRST ===

            if (gameLoadAudioSource != null && gameLoadClip != null)
            {
                gameLoadAudioSource.PlayOneShot(gameLoadClip);
            }

            // Hide all other game holds
            foreach (GameInfo game in games)
            {
                if (game != gameInfo && game.gameHover != null)
                {
                    game.gameHover.SetActive(false);
                }
            }

            // Show current game hover/hold
            if (gameInfo.gameHover != null)
            {
                gameInfo.gameHover.SetActive(true);
            }

            // Ensure gameHold always stays visible
            if (gameInfo.gameHold != null)
            {
                gameInfo.gameHold.SetActive(true);
            }



            // Only emit if game exists in PlayerPrefs
            if (SELSAVIO.GameDataManager.IsGameAvailable(gameInfo.gameName))
            {
                PlayerPrefs.SetString("SelectedGame", gameInfo.gameName);
                SocketTimer.Instance.EmitSocketTimerPayload();
            }

            // **** CLEAR BEFORE API CALL ****
            WheelData.Clear();

            // FOR GAMELOADER GAME ID
            string gameId = SELSAVIO.GameDataManager.GetGameId(gameInfo.gameName);

            // For a game never saved, GetGameId returns "Not Found" and that text goes into the
            // query; a missing UserId or AdminId becomes an empty value.
            string uuid = PlayerPrefs.GetString("UserId");
            string adId = PlayerPrefs.GetString("AdminId");

            // With base B, user u1, game g7 and admin a2, this gives
            // B/getloaddata?id=u1&gameId=g7&adminId=a2.
            string url = $"{m_BaseUrl}" + m_GetLoadData + "?" + $"id={uuid}" + $"&gameId={gameId}" + $"&adminId={adId}";


            Debug.Log("📡 Fetching wheel data before scene load: " + url);

            // The callback sets this whether parsing succeeds or throws, so the wait below ends
            // once the request finishes.
            bool apiDone = false;

            StartCoroutine(FetchWheelData(url, (json) =>
            {
                try
                {
                    GetLoadDataResponse response = JsonUtility.FromJson<GetLoadDataResponse>(json);
                    Debug.Log("GAme Loader Raw response: " + json);

                    if (response != null && response.success)
                    {
                        string winnerString = response.winnerno;

                        // Check if it's a triple (contains dash)
                        if (winnerString.Contains("-"))
                        {
                            // Parse triple: "24-25-22"
                            string[] parts = winnerString.Split('-');
                            // A winner such as "3-9-14" gives WinNumberTriple {3, 9, 14} and
                            // IsTriple true, while "7" gives WinNumber 7 and IsTriple false.
                            WheelData.WinNumberTriple = new int[parts.Length];
                            for (int i = 0; i < parts.Length; i++)
                            {
                                WheelData.WinNumberTriple[i] = int.Parse(parts[i]);
                            }
                            WheelData.IsTriple = true;
                            Debug.Log($"WinNumberTriple stored: {winnerString}");
                        }
                        else
                        {
                            // Single number
                            WheelData.WinNumber = int.Parse(winnerString);
                            WheelData.IsTriple = false;
                            Debug.Log($"WinNumber stored: {WheelData.WinNumber}");
                        }

                        // Reached only after the whole winner string parses; a non-numeric part
                        // throws into the catch before this line.
                        WheelData.IsSet = true;
                    }
                }
                catch (Exception e)
                {
                    Debug.LogError("❌ Error: " + e.Message);
                }

                apiDone = true;
            }));

            // Wait until API completes properly
            while (!apiDone)
            {
                yield return null;
            }

            yield return new WaitForSeconds(0.5f);

            // Start loading scene ASYNC (so that we can keep animation running)
            if (!string.IsNullOrEmpty(gameInfo.sceneToLoad))
            {
                // Written and saved again here even when IsGameAvailable was false above, so every
                // game with a scene stores its name.
                PlayerPrefs.SetString("SelectedGame", gameInfo.gameName);
                PlayerPrefs.Save();

                if (isExeBuild)
                {
                    m_MessageText.text = "Please Wait Game is Loading";
                }


                // Loading asynchronously lets this coroutine re-show the hover every frame until
                // isDone.
                AsyncOperation asyncLoad = SceneManager.LoadSceneAsync(gameInfo.sceneToLoad);

                // Wait until scene is fully loaded
                while (!asyncLoad.isDone)
                {
                    // Make sure gameHover is still visible while loading
                    if (gameInfo.gameHover != null && !gameInfo.gameHover.activeSelf)
                    {
                        gameInfo.gameHover.SetActive(true);
                    }

                    yield return null;
                }
            }

            // Reset loading state (for returning to this scene later)
            isLoadingGame = false;
        }

        /// <summary>
        /// Passes the body text to onComplete on success and null on failure, so the callback runs
        /// once either way.
        /// </summary>
        IEnumerator FetchWheelData(string url, Action<string> onComplete)
        {
            using (UnityWebRequest request = UnityWebRequest.Get(url))
            {
                yield return request.SendWebRequest();

                if (request.result == UnityWebRequest.Result.Success)
                {
                    onComplete?.Invoke(request.downloadHandler.text);
                }
                else
                {
                    Debug.LogError("❌ API Error: " + request.error);
                    onComplete?.Invoke(null);
                }
            }
        }


        // Hide all game holds (called from other scripts)
        public void HideAllGameHolds()
        {
            // Ignored during a load, so the loading game's hold and hover stay visible; otherwise
            // it hides all holds and hovers and resets navigation.
            if (isLoadingGame)
            {
                return;
            }

            foreach (GameInfo game in games)
            {
                if (game.gameHold != null)
                {
                    game.gameHold.SetActive(false);
                }
                if (game.gameHover != null)
                {
                    game.gameHover.SetActive(false);
                }
            }

            DeactivateKeyboardNavigation();
        }


        // Get currently selected game name (for other scripts)
        public string GetCurrentSelectedGameName()
        {
            // Returns null while nothing is selected, including the initial index of -1.
            if (currentSelectedIndex >= 0 && currentSelectedIndex < games.Length)
            {
                return games[currentSelectedIndex].gameName;
            }
            return null;
        }

        // Public method to check if game is loading
        public bool IsGameLoading()
        {
            return isLoadingGame;
        }
    }
}
