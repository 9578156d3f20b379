// Stand-in for every outside server the scripts call: the game API at ApiConfig.baseUrl and the
// services the lobby probes. It listens on 127.0.0.1 only; STANDIN_SERVER gives the address.
namespace GameServer
{
    public static class Server
    {
        public static void Main(string[] args)
        {
            var address = Environment.GetEnvironmentVariable("STANDIN_SERVER");
            if (string.IsNullOrEmpty(address)) address = "http://127.0.0.1:5080";
            Build(address, args.Length > 0 ? args[0] : null).Run();
        }

        /// <summary>The server on ADDRESS, its state seeded from DATAFILE (data.json beside it by default).</summary>
        public static WebApplication Build(string address, string dataFile = null)
        {
            var builder = WebApplication.CreateBuilder();
            builder.Logging.SetMinimumLevel(LogLevel.Warning);
            builder.Services.Configure<HostOptions>(o => o.ShutdownTimeout = TimeSpan.FromSeconds(1));
            builder.WebHost.UseUrls(address);
            var store = Store.Load(dataFile ?? Path.Combine(AppContext.BaseDirectory, "data.json"));
            builder.Services.AddSingleton(store);
            var app = builder.Build();
            var api = app.MapGroup("/api/app");

            SocketIo.Map(app);
            Lobby.Map(app, api, store);
            Lucky16Table.Map(api, store);
            FunTripleChance.Map(api, store);
            FunTarget.Map(api, store);
            ZeroRouletteTable.Map(api, store);
            FunABTable.Map(api, store);
            FunRouletteTable.Map(api, store);
            HeadAndTailTable.Map(api, store);
            Menu.Map(app, api, store);
            return app;
        }
    }
}
