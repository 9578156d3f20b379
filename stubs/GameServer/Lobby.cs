// Stand-in for the game API's login routes, the device check and the timer socket, and for the
// outside services the lobby calls: the connectivity probe, the ip-api lookup and the change-password address.
using System.Text.Json.Nodes;

namespace GameServer
{
    public static class Lobby
    {
        public static void Map(WebApplication app, RouteGroupBuilder api, Store store)
        {
            app.MapMethods("/", new[] { "HEAD", "GET" }, () => Results.Ok());
            // Every caller gets the store's fixed location here, whereas ip-api's /json/ looks the
            // location up from the IP the request comes from.
            app.MapGet("/json/", () => new
            {
                status = "success",
                store.location.lat,
                store.location.lon,
                store.location.city,
                store.location.regionName,
                store.location.country
            });

            api.MapPost("/login", (JsonObject body) =>
            {
                lock (store)
                {
                    var user = store.UserByName((string)body["username"] ?? "");
                    if (user == null || user.password != (string)body["password"])
                        return Results.Json(new { success = false, message = "Invalid username or password" });
                    user.deviceId = (string)body["deviceId"];
                    user.lat = (double?)body["lat"] ?? 0;
                    user.lng = (double?)body["lng"] ?? 0;
                    return Results.Json(new { success = true, _id = user.id, adminId = store.admin.id, games = store.games });
                }
            });
            api.MapGet("/logout", (string id) => new { success = true, message = "Logged out" });
            api.MapGet("/getbalance", (string id) =>
            {
                lock (store)
                {
                    var user = store.UserById(id);
                    return user == null ? Results.Json(new { success = false, message = "User not found" })
                        : Results.Json(new { success = true, balance = user.balance });
                }
            });
            api.MapGet("/message", () => new { success = true, data = store.message });
            api.MapGet("/checkdeviceid", (string userId) =>
            {
                lock (store)
                {
                    var user = store.UserById(userId);
                    return user == null ? Results.Json(new { status = false, message = "User not found", deviceId = "" })
                        : Results.Json(new { status = true, message = "Device found", deviceId = user.deviceId ?? "" });
                }
            });

            app.MapPost("/rainbow-rush/Grand_chance/Insert_api/change_password.php", (JsonObject body) =>
            {
                lock (store)
                {
                    var user = store.UserById((string)body["user_id"]);
                    if (user == null) return new { status = false, message = "User not found" };
                    if (user.password != (string)body["old_pass"]) return new { status = false, message = "Old password is incorrect" };
                    if ((string)body["new_pass"] != (string)body["confirm_pass"]) return new { status = false, message = "New password and confirm password do not match" };
                    user.password = (string)body["new_pass"];
                    return new { status = true, message = "Password changed successfully" };
                }
            });

            SocketIo.On("checkStatus", (client, payload) =>
            {
                User user;
                lock (store) user = store.UserById((string)payload?["userId"]);
                _ = client.Emit("statusResponse", new { isLoggedIn = user != null, deviceId = user?.deviceId, error = user == null ? "User not found" : null });
            });
            SocketIo.On("timerData", (client, payload) =>
            {
                string gameId = (string)payload?["gameId"];
                _ = Task.Run(async () =>
                {
                    while (!client.Closed.IsCancellationRequested && Rounds.Clock(gameId) is RoundClock clock)
                    {
                        await client.Emit("timer", new { gameId, time = clock.TimeLeft, type = "timer" });
                        await Task.Delay(1000);
                    }
                });
            });
        }
    }
}
