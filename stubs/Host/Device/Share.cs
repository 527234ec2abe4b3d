// Plain stand-in for the phone: the share sheet (002: Share). It appends the store links as 002 does
// and reports what would be shared.
using System;
using System.Threading.Tasks;
using Dortevel.Services;

namespace Dortevel.Host
{
    sealed class ShareSheet : IShare
    {
        const string StoreLinks = "\nhttps://play.google.com/store/apps/details?id=com.weldevan\nhttps://itunes.apple.com/us/app/weldevan/idAPP_STORE_ID?ls=1&mt=8";

        public Task<bool> ShowUrl(string title, string message, string url)
        {
            Phone.Log($"shared: {title} | {message}{StoreLinks} | {url}".Replace("\n", " "));
            return Task.FromResult(true);
        }

        public Task<bool> Show(string title, string message, string filepath)
        {
            Phone.Log($"shared: {title} | {message}{StoreLinks} | {filepath}".Replace("\n", " "));
            return Task.FromResult(true);
        }
    }
}
