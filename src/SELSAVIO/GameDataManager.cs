using UnityEngine;
using System.Collections.Generic;

namespace SELSAVIO
{
    /// <summary>
    /// Stores three PlayerPrefs keys per game, each keyed by the cleaned name: _Index, _Name and
    /// _GameId. PlayerPrefs.Save is never called here.
    /// </summary>
    public static class GameDataManager
    {
        // Method to save game data in PlayerPrefs
        public static void SaveGameData(string gameName, int gameIndex, string gameId)
        {
            // Sanitize key names to ensure PlayerPrefs compatibility
            string cleanKey = CleanKey(gameName);

            // Save game data in PlayerPrefs
            PlayerPrefs.SetInt(cleanKey + "_Index", gameIndex);
            PlayerPrefs.SetString(cleanKey + "_Name", gameName);
            PlayerPrefs.SetString(cleanKey + "_GameId", gameId);
        }

        // Method to retrieve game ID by name
        public static string GetGameId(string gameName)
        {
            string cleanKey = CleanKey(gameName);
            // A missing entry returns "Not Found" here, -1 from GetGameIndex and "Unknown" from
            // GetGameName.
            return PlayerPrefs.GetString(cleanKey + "_GameId", "Not Found");
        }

        // Method to retrieve game index by name
        public static int GetGameIndex(string gameName)
        {
            string cleanKey = CleanKey(gameName);
            return PlayerPrefs.GetInt(cleanKey + "_Index", -1);
        }

        // Method to retrieve game name by name
        public static string GetGameName(string gameName)
        {
            string cleanKey = CleanKey(gameName);
            return PlayerPrefs.GetString(cleanKey + "_Name", "Unknown");
        }

        // Method to check if game data exists
        public static bool IsGameAvailable(string gameName)
        {
            string cleanKey = CleanKey(gameName);
            return PlayerPrefs.HasKey(cleanKey + "_GameId");
        }

        // Method to get all available game names
        public static List<string> GetAllAvailableGames()
        {
            // Reads "Game_{i}_Name" keys, which SaveGameData does not write. Empty names are
            // skipped.
            int totalGames = PlayerPrefs.GetInt("TotalGames", 0);
            List<string> gameNames = new List<string>();

            for (int i = 0; i < totalGames; i++)
            {
                string gameName = PlayerPrefs.GetString($"Game_{i}_Name", "");
                if (!string.IsNullOrEmpty(gameName))
                {
                    gameNames.Add(gameName);
                }
            }

            return gameNames;
        }

        // Method to clean keys (Removes spaces and dashes)
        private static string CleanKey(string name)
        {
            // "Big Wheel" and "Big-Wheel" map to the same keys. A null name throws.
            return name.Replace(" ", "").Replace("-", "").Trim();
        }
    }


}
