// Plain stand-in for the phone's network: the app makes its own HttpClients (new HttpClient()), so
// the Host hooks the process's HTTP stack (the HttpHandlerDiagnosticListener that every
// HttpClientHandler reports to) and sends each request to the server stand-in over http, keeping
// the original host name in the Host and X-Original-Host headers so the server can tell the APIs
// apart. It also counts requests in flight so the screen can wait for them.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Net.Http;
using System.Threading;

namespace Dortevel.Host
{
    public static class Network
    {
        static int pending;
        static long lastDone;
        static IDisposable subscription;

        /// <summary>The server stand-in's address (http://127.0.0.1:port); null leaves requests alone.</summary>
        public static Uri Server { get; set; }

        public static int Pending => Volatile.Read(ref pending);
        public static long MsSinceLastDone => Environment.TickCount64 - Interlocked.Read(ref lastDone);

        /// <summary>Hooks the HTTP stack once per process.</summary>
        public static void Install()
        {
            if (subscription == null)
                subscription = DiagnosticListener.AllListeners.Subscribe(new Watcher());
        }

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

        sealed class Watcher : IObserver<DiagnosticListener>, IObserver<KeyValuePair<string, object>>
        {
            public void OnNext(DiagnosticListener listener)
            {
                if (listener.Name == "HttpHandlerDiagnosticListener")
                    listener.Subscribe(this, (name, a, b) => true);
            }

            public void OnNext(KeyValuePair<string, object> e)
            {
                switch (e.Key)
                {
                    case "System.Net.Http.HttpRequestOut.Start":
                        Interlocked.Increment(ref pending);
                        if (e.Value?.GetType().GetProperty("Request")?.GetValue(e.Value) is HttpRequestMessage request)
                            Rewrite(request);
                        break;
                    case "System.Net.Http.HttpRequestOut.Stop":
                        Interlocked.Exchange(ref lastDone, Environment.TickCount64);
                        Interlocked.Decrement(ref pending);
                        break;
                }
            }

            public void OnError(Exception error) { }
            public void OnCompleted() { }
        }
    }
}
