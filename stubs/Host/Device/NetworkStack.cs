// Plain stand-in for the phone: the native HTTP stack (002: HttpClientHandlerImpl). Each client it
// hands out sends its requests to the server stand-in (see Phone/Network.cs).
using System.Net.Http;
using Dortevel.Interfaces;

namespace Dortevel.Host
{
    sealed class NetworkStack : IHttpClientHandler
    {
        public HttpClient GetNative_HttpClient() => Network.Client();
    }
}
