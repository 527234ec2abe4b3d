/*
 * Returns an HttpClient created by whichever class implements this contract.
 */
using System.Net.Http;

namespace Dortevel.Interfaces
{
    public interface IHttpClientHandler
    {
        HttpClient GetNative_HttpClient();
    }
}
