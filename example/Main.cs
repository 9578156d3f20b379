using UnityEngine;

namespace Example
{
    /// <summary>The host's part: the scene table, then the player on the console.</summary>
    public static class Program
    {
        /// <summary>ARGS[0], if given, is the login scene the splash opens: "Login" for the Android build.</summary>
        public static void Main(string[] args)
        {
            if (args.Length > 0) Scenes.LoginScene = args[0];
            Scenes.Register();
            Player.Run();
        }
    }
}
