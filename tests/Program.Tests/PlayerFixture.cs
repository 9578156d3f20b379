using System;
using GameServer;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.DependencyInjection;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Program.Tests
{
    /// <summary>
    /// The program as run.sh starts it, in process: the stand-in server, the example's scene table
    /// and the player, driven through the console's commands.
    /// </summary>
    public sealed class PlayerFixture : IDisposable
    {
        public static readonly string Address = "http://127.0.0.1:" + FreePort();
        WebApplication m_Server;

        public PlayerFixture()
        {
            Environment.SetEnvironmentVariable("STANDIN_SERVER", Address);
            Environment.SetEnvironmentVariable("UNITY_PREFS", System.IO.Path.Combine(System.IO.Path.GetTempPath(), "program-tests-" + Guid.NewGuid().ToString("N") + ".json"));
            StartServer();
            Example.Scenes.Register();
            Player.Start();
            WaitFor(() => Scene == "Login-Exe", 10);
        }

        static int FreePort()
        {
            var listener = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
            listener.Start();
            int port = ((System.Net.IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        public Store Store => m_Server.Services.GetRequiredService<Store>();

        public void StartServer()
        {
            m_Server = Server.Build(Address);
            m_Server.StartAsync().GetAwaiter().GetResult();
        }

        /// <summary>Stops the server at once, without waiting for open socket connections to close.</summary>
        public void StopServer() => m_Server.StopAsync(new System.Threading.CancellationToken(true)).GetAwaiter().GetResult();

        /// <summary>
        /// Stops the server with a game open: the game must return to the lobby within TOLOBBY s and the
        /// lobby then say within TOMESSAGE s that it cannot connect. The server is started again either way.
        /// The games count their local timer down from the seconds left when the probe (every 10 s) finds the
        /// loss, and leave only when it reaches 0 from above: enter with well over 10 s left.
        /// </summary>
        public void LoseServerInGame(float toLobby, float toMessage = 10f)
        {
            StopServer();
            try
            {
                Assert.True(WaitFor(() => Scene == "MainMenu", toLobby), "the game stayed open");
                Assert.True(WaitFor(() => Text("m_bottomMessageBoxTnternet") == "Could Not Connect To Server", toMessage));
            }
            finally
            {
                StartServer();
            }
        }

        static long s_Shift;

        /// <summary>
        /// Moves the round clocks forward so that SECONDS are left in a round of LENGTH, in the next
        /// round when NEXTROUND; never back, so that no round is played twice.
        /// </summary>
        public static void ShiftRound(int length, int seconds, bool nextRound = true)
        {
            long now = DateTimeOffset.UtcNow.ToUnixTimeSeconds() + s_Shift;
            s_Shift += ((length - seconds - now) % length + length) % length + (nextRound ? length : 0);
            Environment.SetEnvironmentVariable("STANDIN_ROUND_SHIFT", s_Shift.ToString());
        }

        public static string Scene => SceneManager.GetActiveScene().name;

        /// <summary>Runs one console command, then a few frames.</summary>
        public void Run(string command)
        {
            Player.Execute(command);
            Player.RunFor(0.2f);
        }

        public void Wait(float seconds) => Player.RunFor(seconds);

        public bool WaitFor(Func<bool> condition, float timeout = 10f) => Player.RunUntil(condition, timeout);

        public static GameObject Find(string path) => Player.Find(path);

        public static string Text(string path) => Find(path)?.GetComponent<TMP_Text>()?.text;

        /// <summary>Loads SCENE as the scripts do, and runs until its Start has run.</summary>
        public void Load(string scene)
        {
            if (!Player.Running) Player.Start(Player.SceneIndex(scene));
            else SceneManager.LoadScene(scene);
            WaitFor(() => Scene == scene, 5);
            Wait(0.5f);
        }

        /// <summary>The login scene: through Logout from the main menu (a game goes back to it first), else loaded as at start.</summary>
        public void ToLogin()
        {
            if (!Scene.StartsWith("Login") && Scene != "MainMenu" && Scene != "Splash") Load("MainMenu");
            if (Scene != "MainMenu")
            {
                Load("Login-Exe");
                return;
            }
            Wait(0.5f);
            WaitFor(() => Find("LogoutButton")?.GetComponent<UnityEngine.UI.Button>().interactable != false);
            if (Scene != "MainMenu")
            {
                ToLogin();
                return;
            }
            Run("click LogoutButton");
            Assert.True(WaitFor(() => Scene == "Login-Exe"), "logout did not open the login scene");
            Wait(0.5f);
        }

        /// <summary>Opens the login scene and logs in through the console.</summary>
        public void LogIn(string username = "player1", string password = "pass1234")
        {
            ToLogin();
            Wait(0.5f);
            Run("type exeUsernameInput " + username);
            Run("type exePasswordInput " + password);
            Run("click loginButton");
            Assert.True(WaitFor(() => Scene == "MainMenu"), "the main menu did not open");
            Wait(1f);
        }

        public void Dispose()
        {
            Player.Quit();
            m_Server.StopAsync().GetAwaiter().GetResult();
        }
    }

    [CollectionDefinition("Player")]
    public class PlayerCollection : ICollectionFixture<PlayerFixture> { }
}
