// Plain stand-in for the phone: a dortevelrico:// link opened while the app runs, handled the way
// 002's MainActivity.OnNewIntent does ("link URL"): the 3-D Secure callback hands its "id..." part
// to App.Load3DSecureRedirect; any other link of the app asks for a password reset.
using Dortevel.Helpers;

namespace Dortevel.Host
{
    static class Links
    {
        public static void Open(string url)
        {
            if (url.Contains("dortevelrico"))
            {
                if (url.Contains("3dsecurecallback"))
                    App.Load3DSecureRedirect(url.Contains("id") ? url.Substring(url.IndexOf("id")) : "");
                else
                    AppSettings.SetBoleanProperty("ResetPassword", true);
            }
            else if (url.Contains("recoverpassword"))
            {
                AppSettings.SetBoleanProperty("ResetPassword", true);
            }
        }
    }
}
