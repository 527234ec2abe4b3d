// Stands in for the app's backends, which can't be had here:
// the LanbeLia API (app-api.example, app-api-staging.example), the membership API
// (memberships-api.example), the satisfaction-score API (nps-api.example), the older sample-brand
// API (app-api.sample-brand.example) and the payment provider's card tokenizer
// (sandbox-api.openpay.mx / api.openpay.mx). One process answers them all and tells them apart by
// the original host name (X-Original-Host, else Host). State lives in memory, seeded from seed.json.
using Microsoft.AspNetCore.Hosting.Server;
using Microsoft.AspNetCore.Hosting.Server.Features;

namespace Dortevel.Server
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            using var server = ServerApp.Start(args.FirstOrDefault() ?? "http://127.0.0.1:5080");
            Console.WriteLine($"Dortevel server stand-in listening on {server.Address} (Ctrl+C to stop)");
            var done = new ManualResetEventSlim();
            Console.CancelKeyPress += (_, e) => { e.Cancel = true; done.Set(); };
            using var term = System.Runtime.InteropServices.PosixSignalRegistration.Create(
                System.Runtime.InteropServices.PosixSignal.SIGTERM, ctx => { ctx.Cancel = true; done.Set(); });
            done.Wait();
            server.StopAsync().GetAwaiter().GetResult();
        }
    }

    /// <summary>Starts the server stand-in in-process.</summary>
    public static class ServerApp
    {
        /// <param name="url">Address to bind; port 0 picks a free port (see RunningServer.Address).</param>
        /// <param name="dataFile">Seed file; default seed.json beside the assembly.</param>
        public static RunningServer Start(string url = "http://127.0.0.1:0", string dataFile = null)
        {
            dataFile ??= Path.Combine(AppContext.BaseDirectory, "seed.json");
            var state = State.Load(dataFile);

            var builder = WebApplication.CreateSlimBuilder(new WebApplicationOptions
            {
                ContentRootPath = AppContext.BaseDirectory,
                ApplicationName = typeof(ServerApp).Assembly.GetName().Name,
            });
            builder.Logging.ClearProviders();
            builder.WebHost.UseKestrel().UseUrls(url);
            builder.Services.AddSingleton(state);
            // In-process use must not take over the host process's Ctrl+C / SIGTERM handling.
            builder.Services.AddSingleton<IHostLifetime, NoHostLifetime>();

            var app = builder.Build();

            // Each API is mapped under a prefix named after its host ("/lb", "/staging", ...). The
            // request path is rewritten to that prefix before routing, so the same path on two
            // hosts (e.g. /api/login) reaches two different handlers.
            app.Use(async (ctx, next) =>
            {
                var host = Routes.OriginalHost(ctx.Request);
                var prefix = Routes.PrefixFor(host);
                if (prefix == null)
                {
                    ctx.Response.StatusCode = 404;
                    await ctx.Response.WriteAsync($"Unknown host '{host}'");
                    return;
                }
                ctx.Request.Path = "/" + prefix + ctx.Request.Path;
                await next();
            });
            app.UseRouting();

            AppApiRoutes.Map(app, state);
            MembershipRoutes.Map(app, state);
            NpsRoutes.Map(app, state);
            SampleBrandRoutes.Map(app, state);
            OpenpayRoutes.Map(app, state);

            app.StartAsync().GetAwaiter().GetResult();

            var addresses = app.Services.GetRequiredService<IServer>().Features.Get<IServerAddressesFeature>();
            var address = new Uri(addresses.Addresses.First());
            Console.WriteLine($"[server] listening on {address}");
            return new RunningServer(app, state, address);
        }
    }

    internal sealed class NoHostLifetime : IHostLifetime
    {
        public Task WaitForStartAsync(CancellationToken cancellationToken) => Task.CompletedTask;
        public Task StopAsync(CancellationToken cancellationToken) => Task.CompletedTask;
    }

    /// <summary>A started server: its bound address and its in-memory state.</summary>
    public sealed class RunningServer : IDisposable, IAsyncDisposable
    {
        private readonly WebApplication _app;
        private bool _stopped;

        internal RunningServer(WebApplication app, State state, Uri address)
        {
            _app = app;
            State = state;
            Address = address;
        }

        public Uri Address { get; }
        public State State { get; }

        public async Task StopAsync()
        {
            if (_stopped) return;
            _stopped = true;
            await _app.StopAsync();
            await _app.DisposeAsync();
        }

        public void Dispose() => StopAsync().GetAwaiter().GetResult();
        public async ValueTask DisposeAsync() => await StopAsync();
    }
}
