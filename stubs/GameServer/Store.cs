// Stand-in for the game servers' storage: the users, admin and games of data.json, kept in memory
// for the server's run.
using System.Text.Json;

namespace GameServer
{
    public class User
    {
        public string id { get; set; }
        public string username { get; set; }
        public string password { get; set; }
        public double balance { get; set; }
        public string pin { get; set; }
        public string deviceId { get; set; }
        public double lat { get; set; }
        public double lng { get; set; }
    }

    public class Game
    {
        public int gameIndex { get; set; }
        public string gameName { get; set; }
        public string gameId { get; set; }
    }

    public class Admin
    {
        public string id { get; set; }
        public string username { get; set; }
    }

    public class Location
    {
        public double lat { get; set; }
        public double lon { get; set; }
        public string city { get; set; }
        public string regionName { get; set; }
        public string country { get; set; }
    }

    public class Message
    {
        public string title { get; set; }
        public string description { get; set; }
    }

    public class Store
    {
        public Admin admin { get; set; }
        public Location location { get; set; }
        public Message message { get; set; }
        public List<User> users { get; set; } = new List<User>();
        public List<Game> games { get; set; } = new List<Game>();

        public static Store Load(string path) =>
            JsonSerializer.Deserialize<Store>(File.ReadAllText(path));

        public User UserById(string id) => users.FirstOrDefault(u => u.id == id);
        public User UserByName(string name) => users.FirstOrDefault(u => string.Equals(u.username, name, StringComparison.OrdinalIgnoreCase));
    }
}
