/*
 * Supplies HttpClient instances backed by AndroidClientHandler, so requests use the Android native
 * HTTP stack; each call returns a new client.
 */
using System.Net.Http;
using Dortevel.Interfaces;
using Xamarin.Android.Net;

[assembly: Xamarin.Forms.Dependency(typeof(Dortevel.Droid.Services.HttpClientHandlerImpl))]

namespace Dortevel.Droid.Services
{
    public class HttpClientHandlerImpl : IHttpClientHandler
    {
        public HttpClientHandlerImpl()
        {
        }

        public HttpClient GetNative_HttpClient()
        {
            return new HttpClient(new AndroidClientHandler());
        }
    }
}
