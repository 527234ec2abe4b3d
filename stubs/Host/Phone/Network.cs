// Plain stand-in for the phone's network stack: every request goes to the server stand-in,
// keeping the original host name (Host and X-Original-Host headers) so the server can tell the
// APIs apart. Counts requests in flight so the screen can wait for them.
using System;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace Dortevel.Host
{
    public sealed class Network : DelegatingHandler
    {
        static int pending;
        static long lastDone;

        /// <summary>The server stand-in's address (http://127.0.0.1:port).</summary>
        public static Uri Server { get; set; }

        public static int Pending => Volatile.Read(ref pending);
        public static long MsSinceLastDone => Environment.TickCount64 - Interlocked.Read(ref lastDone);

        public static HttpClient CreateClient() => new HttpClient(new Network { InnerHandler = new HttpClientHandler() });

        protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            Interlocked.Increment(ref pending);
            try
            {
                var original = request.RequestUri;
                if (Server != null)
                {
                    request.RequestUri = new UriBuilder(original) { Scheme = Server.Scheme, Host = Server.Host, Port = Server.Port }.Uri;
                    request.Headers.Host = original.Host;
                    request.Headers.Remove("X-Original-Host");
                    request.Headers.TryAddWithoutValidation("X-Original-Host", original.Host);
                }
                var response = await base.SendAsync(request, cancellationToken);
                if (response.Content != null)
                    await response.Content.LoadIntoBufferAsync();
                if (Environment.GetEnvironmentVariable("DORTEVEL_NET_LOG") == "1")
                    Console.Error.WriteLine($"[net] {request.Method} {original} -> {(int)response.StatusCode}");
                return response;
            }
            finally
            {
                Interlocked.Exchange(ref lastDone, Environment.TickCount64);
                Interlocked.Decrement(ref pending);
            }
        }
    }
}
