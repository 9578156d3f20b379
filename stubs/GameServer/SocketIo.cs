// Stand-in for the socket.io servers the scripts connect to: the Engine.IO 4 / Socket.IO 5 protocol
// over a WebSocket at /socket.io/, with the events the client emits dispatched to handlers.
using System.Net.WebSockets;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace GameServer
{
    public class SocketClient
    {
        readonly WebSocket m_Socket;
        readonly SemaphoreSlim m_SendLock = new SemaphoreSlim(1, 1);
        public readonly IQueryCollection Query;
        public readonly CancellationTokenSource Closed = new CancellationTokenSource();

        public SocketClient(WebSocket socket, IQueryCollection query)
        {
            m_Socket = socket;
            Query = query;
        }

        public async Task Send(string packet)
        {
            await m_SendLock.WaitAsync();
            try
            {
                if (m_Socket.State == WebSocketState.Open)
                    await m_Socket.SendAsync(Encoding.UTF8.GetBytes(packet), WebSocketMessageType.Text, true, CancellationToken.None);
            }
            catch (WebSocketException) { Closed.Cancel(); }
            finally { m_SendLock.Release(); }
        }

        /// <summary>Emits EVENT with its arguments to this client.</summary>
        public Task Emit(string eventName, params object[] args)
        {
            var packet = new JsonArray(JsonValue.Create(eventName));
            foreach (var arg in args) packet.Add(JsonSerializer.SerializeToNode(arg));
            return Send("42" + packet.ToJsonString());
        }
    }

    public static class SocketIo
    {
        static readonly Dictionary<string, Action<SocketClient, JsonNode>> s_Handlers = new Dictionary<string, Action<SocketClient, JsonNode>>();

        /// <summary>Handles EVENT from any client, with its first argument.</summary>
        public static void On(string eventName, Action<SocketClient, JsonNode> handler) => s_Handlers[eventName] = handler;

        public static void Map(WebApplication app)
        {
            app.UseWebSockets();
            app.Map("/socket.io/", async context =>
            {
                if (!context.WebSockets.IsWebSocketRequest)
                {
                    context.Response.StatusCode = 400;
                    return;
                }
                using var socket = await context.WebSockets.AcceptWebSocketAsync();
                var client = new SocketClient(socket, context.Request.Query);
                string sid = Guid.NewGuid().ToString("N");
                await client.Send("0{\"sid\":\"" + sid + "\",\"upgrades\":[],\"pingInterval\":25000,\"pingTimeout\":20000,\"maxPayload\":1000000}");
                _ = Ping(client);
                var buffer = new byte[64 * 1024];
                try
                {
                    while (socket.State == WebSocketState.Open)
                    {
                        var message = new StringBuilder();
                        WebSocketReceiveResult result;
                        do
                        {
                            result = await socket.ReceiveAsync(buffer, CancellationToken.None);
                            message.Append(Encoding.UTF8.GetString(buffer, 0, result.Count));
                        } while (!result.EndOfMessage);
                        if (result.MessageType == WebSocketMessageType.Close) break;
                        await Receive(client, sid, message.ToString());
                    }
                }
                catch (WebSocketException) { }
                finally { client.Closed.Cancel(); }
            });
        }

        static async Task Ping(SocketClient client)
        {
            try
            {
                while (!client.Closed.IsCancellationRequested)
                {
                    await Task.Delay(25000, client.Closed.Token);
                    await client.Send("2");
                }
            }
            catch (TaskCanceledException) { }
        }

        static async Task Receive(SocketClient client, string sid, string packet)
        {
            if (packet == "2") await client.Send("3");
            else if (packet.StartsWith("40")) await client.Send("40{\"sid\":\"" + sid + "\"}");
            else if (packet.StartsWith("41")) client.Closed.Cancel();
            else if (packet.StartsWith("42"))
            {
                int start = packet.IndexOf('[');
                var args = JsonNode.Parse(packet.Substring(start)).AsArray();
                string eventName = (string)args[0];
                if (s_Handlers.TryGetValue(eventName, out var handler)) handler(client, args.Count > 1 ? args[1] : null);
            }
        }
    }
}
