// Plain stand-in for the phone's network: the clients that the phone's network stack hands the app
// (IHttpClientHandler.GetNative_HttpClient, see Device/NetworkStack.cs) send each request to the
// server stand-in over http, keeping the original host name in the Host and X-Original-Host headers
// so the server can tell the APIs apart. It also counts requests in flight so the screen can wait
// for them.
using System;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace Dortevel.Host
{
    public static class Network
    {
        static int pending;
        static long lastDone;

        /// <summary>The server stand-in's address (http://127.0.0.1:port); null leaves requests alone.</summary>
        public static Uri Server { get; set; }

        public static int Pending => Volatile.Read(ref pending);
        public static long MsSinceLastDone => Environment.TickCount64 - Interlocked.Read(ref lastDone);

        /// <summary>A client whose requests go to the server stand-in.</summary>
        public static HttpClient Client() => new HttpClient(new ToServer { InnerHandler = new HttpClientHandler() });

        static void Rewrite(HttpRequestMessage request)
        {
            var server = Server;
            var original = request.RequestUri;
            if (server == null || original == null || original.IsLoopback) return;
            request.RequestUri = new UriBuilder(original) { Scheme = server.Scheme, Host = server.Host, Port = server.Port }.Uri;
            request.Headers.Host = original.Host;
            request.Headers.Remove("X-Original-Host");
            request.Headers.TryAddWithoutValidation("X-Original-Host", original.Host);
            if (Environment.GetEnvironmentVariable("DORTEVEL_NET_LOG") == "1")
                Console.Error.WriteLine($"[net] {request.Method} {original}");
        }

        sealed class ToServer : DelegatingHandler
        {
            protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
            {
                Interlocked.Increment(ref pending);
                try
                {
                    Rewrite(request);
                    return await base.SendAsync(request, cancellationToken);
                }
                finally
                {
                    Interlocked.Exchange(ref lastDone, Environment.TickCount64);
                    Interlocked.Decrement(ref pending);
                }
            }
        }
    }
}
