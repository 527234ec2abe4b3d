// Plain stand-in for the phone: addresses of the files packed with the app (002: BaseUrl, the APK
// assets), the same addresses as on Android.
using Dortevel.Model;
using Dortevel.Services;

namespace Dortevel.Host
{
    sealed class AssetUrls : IBaseUrl
    {
        public string Get(GameOption gameOption)
        {
            string file = "game/index.html";
            if (gameOption == GameOption.FlappyBird2) file = "flappybird2/index.html";
            else if (gameOption == GameOption.Tower) file = "towergame/index.html";
            return "file:///android_asset/" + file;
        }

        public string Get(string filename) => "file:///android_asset/docs/" + filename;
    }
}
