/*
 * Registers a builder for each scene with Player and holds those builders. Each builder creates
 * plain GameObjects, adds the scene's scripts and sets the values the Inspector would, using Add,
 * Child and WiredButton as shared helpers. Register runs its body only once. The builders read
 * LoginScene and the s_Games table. Both login builders go through LoginManager, and the Android
 * login adds two Keyboard instances whose key names are the characters they type.
 */
using System;
using PimDeWitte.UnityMainThreadDispatcher;
using RainbowRush;
using UnityEngine;
using UnityEngine.UI;

namespace Example
{
    /// <summary>
    /// The build settings and the scenes: which scripts each scene holds and the Inspector values a
    /// scene would give them. Every other serialized reference is filled by the player.
    /// </summary>
    public static partial class Scenes
    {
        static bool s_Registered;

        /// <summary>The login scene of the build: "Login-Exe" for the desktop, "Login" for Android.</summary>
        public static string LoginScene = "Login-Exe";

        public static void Register()
        {
            // Repeated calls return at once, so the LeaveEmpty and AddScene calls run a single
            // time.
            if (s_Registered) return;
            s_Registered = true;
            // The four SocketTimer handler fields are declared to Player as left empty before any
            // scene is added, so they are not filled like other references.
            Player.LeaveEmpty(typeof(SocketTimer), nameof(SocketTimer.apiHandlerTarget));
            Player.LeaveEmpty(typeof(SocketTimer), nameof(SocketTimer.apiHandlerRoulette));
            Player.LeaveEmpty(typeof(SocketTimer), nameof(SocketTimer.apiHandlerTripleChance));
            Player.LeaveEmpty(typeof(SocketTimer), nameof(SocketTimer.apiHandlerFunAB));
            Player.AddScene("Splash", Splash);
            Player.AddScene("Login-Exe", LoginExe);
            Player.AddScene("Login", Login);
            Player.AddScene("MainMenu", MainMenu);
            Player.AddScene("Lucky16Cards", Lucky16Cards);
            Player.AddScene("FunTripleChance", FunTripleChance);
            Player.AddScene("FunTarget", FunTarget);
            Player.AddScene("ZeroRoulette", ZeroRoulette);
            Player.AddScene("FunAB", FunAB);
            Player.AddScene("FunRoulette", FunRoulette);
            Player.AddScene("HeadAndTail", HeadAndTail);
        }

        /// <summary>
        /// Creates a GameObject named name carrying one component T. With a parent, it is attached
        /// with worldPositionStays false, so its local transform values stay as created.
        /// </summary>
        internal static T Add<T>(string name, Transform parent = null) where T : Component
        {
            var go = new GameObject(name);
            if (parent != null) go.transform.SetParent(parent, false);
            return go.AddComponent<T>();
        }

        internal static GameObject Child(Component owner, string name) => Add<Transform>(name, owner.transform).gameObject;

        /// <summary>A button whose onClick the scene wires to a method, as a persistent UnityEvent.</summary>
        internal static Button WiredButton(string name, Transform parent, UnityEngine.Events.UnityAction call)
        {
            var button = Add<Button>(name, parent);
            button.gameObject.AddComponent<Image>();
            button.onClick.AddPersistentListener(call);
            return button;
        }

        static void Splash()
        {
            // SplashScreen moves on to whatever LoginScene holds when this scene is built: the
            // desktop or the Android login.
            Add<SplashScreen>("SplashScreen").loginScreenName = LoginScene;
            Add<NetworkConnectivity>("NetworkConnectivity");
            Add<DateSelected>("DateSelected");
            var dispatcher = Add<UnityMainThreadDispatcher>("UnityMainThreadDispatcher");
            // This scene marks only the dispatcher to survive scene loads.
            UnityEngine.Object.DontDestroyOnLoad(dispatcher.gameObject);
        }

        /// <summary>
        /// Builds the part both login scenes share. isExe and isExeBuild both follow the flag, a
        /// successful login goes to MainMenu, the message box carries a CanvasGroup, and the login
        /// button is the single target of FirebaseController.
        /// </summary>
        static UserLoginManager LoginManager(bool isExe)
        {
            var login = Add<UserLoginManager>("UserLoginManager");
            login.isExe = isExe;
            login.isExeBuild = isExe;
            login.loginScreenName = "MainMenu";
            login.messageBox = Child(login, "messageBox");
            login.messageBox.AddComponent<CanvasGroup>();
            Add<IPLocationService>("IPLocationService");
            Add<LoginMessageBox>("LoginMessageBox");
            Add<PlayerLocation>("PlayerLocation");
            Add<ChangePasswordManager>("ChangePasswordManager");
            login.loginButton = Add<Button>("loginButton", login.transform);
            Add<FirebaseController>("FirebaseController").targetObject = new[] { login.loginButton };
            return login;
        }

        static void LoginExe()
        {
            LoginManager(true);
            Add<LoginHoverEffects>("LoginHoverEffects");
            Add<DisableKeyboardManager>("DisableKeyboardManager");
        }

        /// <summary>
        /// The 36 key names of each on-screen keyboard. KeyboardManager types a key's name, so each
        /// button is named by the one character it enters.
        /// </summary>
        const string Keys = "abcdefghijklmnopqrstuvwxyz0123456789";

        static KeyboardManager Keyboard(string name, Transform panel, TMPro.TextMeshProUGUI label, bool isPassword)
        {
            var keyboard = Add<KeyboardManager>(name, panel);
            keyboard.targetText = label;
            keyboard.isPassword = isPassword;
            keyboard.keys = new Button[Keys.Length];
            for (int i = 0; i < Keys.Length; i++)
            {
                keyboard.keys[i] = Add<Button>(Keys[i].ToString(), keyboard.transform);
                keyboard.keys[i].gameObject.AddComponent<Image>();
            }
            // Three empty theme slots; Login makes one theme button per slot.
            keyboard.themeKeySprites = new Sprite[3];
            return keyboard;
        }

        static void Login()
        {
            // The Android login uses combined input with two typed labels, each served by its own
            // keyboard under its own panel. The password keyboard masks its label and is handed to
            // UserLoginManager.
            var login = LoginManager(false);
            login.useCombined = true;
            login.usernameInput = Add<TMPro.TextMeshProUGUI>("usernameInput", login.transform);
            login.passwordInput = Add<TMPro.TextMeshProUGUI>("passwordInput", login.transform);
            var panels = Add<keyboardManager>("keyboardManager");
            panels.m_UsernameKeyboardPanel = Child(panels, "m_UsernameKeyboardPanel");
            panels.m_PasswordKeyboardPanel = Child(panels, "m_PasswordKeyboardPanel");
            var userKeyboard = Keyboard("UsernameKeyboard", panels.m_UsernameKeyboardPanel.transform, login.usernameInput, false);
            login.m_passwordKeyboardManager = Keyboard("PasswordKeyboard", panels.m_PasswordKeyboardPanel.transform, login.passwordInput, true);
            var themes = Add<ThemesChangerForTest>("ThemesChangerForTest");
            themes.keyboardManager = userKeyboard;
            for (int i = 0; i < userKeyboard.themeKeySprites.Length; i++)
            {
                // A copy per pass, because the lambda would otherwise capture the single loop
                // variable i and every button would select theme 3.
                int theme = i;
                var button = WiredButton("Theme" + i, themes.transform, () => themes.SelectTheme(theme));
                foreach (var part in new[] { "Preview", "Name", "Frame", "Icon", "Selected" }) Child(button, part);
            }
        }

        /// <summary>
        /// Menu games as display name and scene. LoadGame receives the display name, and GameInfo
        /// maps it to the scene to load.
        /// </summary>
        static readonly (string name, string scene)[] s_Games =
        {
            ("Fun Target", "FunTarget"), ("Fun Roulette", "FunRoulette"), ("Zero Roulette", "ZeroRoulette"),
            ("Triple Fun", "FunTripleChance"), ("Fun AB", "FunAB"), ("Head And Tail", "HeadAndTail"),
            ("Lucky Card 16", "Lucky16Cards"),
        };

        static void MainMenu()
        {
            var menu = Add<MainMenuManager>("MainMenuManager");
            menu.isExeBuild = true;
            menu.mainMenuScence = "Login-Exe";
            var points = Add<PointsManager>("PointsManager");
            points.receivablesDataPrefab = Row<RecieveData>("ReceivableRow");
            points.transferablesDataPrefab = Row<TransferData>("TransferableRow");
            menu.PointTransferPanel = Child(menu, "PointTransferPanel");
            Add<PointsTransfer>("PointsTransfer", menu.PointTransferPanel.transform).isExeBuild = true;
            menu.m_BuyCoinsPanel = Child(menu, "m_BuyCoinsPanel");
            Add<DepositManager>("DepositManager", menu.m_BuyCoinsPanel.transform);
            menu.m_WithDrawPanel = Child(menu, "m_WithDrawPanel");
            Add<WithdrawManager>("WithdrawManager", menu.m_WithDrawPanel.transform);
            menu.m_BuyCoinHistoryPanel = Child(menu, "m_BuyCoinHistoryPanel");
            Add<DepositHistoryManager>("DepositHistoryManager", menu.m_BuyCoinHistoryPanel.transform);
            menu.m_WithDrawCoinsHistoryPanel = Child(menu, "m_WithDrawCoinsHistoryPanel");
            Add<WithdrawHistoryManager>("WithdrawHistoryManager", menu.m_WithDrawCoinsHistoryPanel.transform);
            var games = Add<GamesLoadManager>("GamesLoadManager");
            games.isExeBuild = true;
            games.games = new GamesLoadManager.GameInfo[s_Games.Length];
            for (int i = 0; i < s_Games.Length; i++)
            {
                // Copied per pass so each button's LoadGame keeps its own game name.
                string name = s_Games[i].name;
                var button = WiredButton(s_Games[i].scene, games.transform, () => games.LoadGame(name));
                games.games[i] = new GamesLoadManager.GameInfo
                {
                    gameName = name,
                    sceneToLoad = s_Games[i].scene,
                    gameHold = Child(button, "Hold"),
                    gameHover = Child(button, "Hover"),
                };
                // Each game button gets Hold and Hover children, with Hover starting hidden.
                games.games[i].gameHover.SetActive(false);
            }
            // The socket and device scripts are added with the menu; SocketTimer's four handler
            // fields stay empty as set in Register.
            Add<SocketIOManager>("SocketIOManager").isExeCheck = true;
            Add<SocketTimer>("SocketTimer");
            Add<DeviceCheck>("DeviceCheck").m_LoginSceneName = "Login-Exe";
            Add<SocketUILoaderBinder>("SocketUILoaderBinder");
        }

        /// <summary>A receivables or transferables row prefab: its data script, a Button and a Highlight image.</summary>
        static GameObject Row<T>(string name) where T : Component
        {
            var row = Player.Prefab(Add<T>(name).gameObject);
            row.AddComponent<Button>();
            row.AddComponent<Image>();
            Child(row.transform, "Highlight").AddComponent<Image>();
            return row;
        }
    }
}
