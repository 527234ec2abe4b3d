// Stand-in for the NuGet package Microsoft.AppCenter (not served here): only the members the app uses.
using System;

namespace Microsoft.AppCenter
{
    /// <summary>
    /// The App Center SDK entry. There is no App Center service here, so starting it does nothing
    /// (no usage or crash data leaves the machine).
    /// </summary>
    public static class AppCenter
    {
        public static void Start(string appSecret, params Type[] services)
        {
        }
    }
}
