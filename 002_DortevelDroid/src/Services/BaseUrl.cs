/*
 * Builds file URLs into the app's bundled Android assets: one overload maps a game option to that
 * game's index page, the other points at a named file under docs.
 */
using Dortevel.Model;
using Dortevel.Services;

[assembly: Xamarin.Forms.Dependency(typeof(Dortevel.Droid.Services.BaseUrl))]

namespace Dortevel.Droid.Services
{
    public class BaseUrl : IBaseUrl
    {
        public string Get(GameOption gameOption)
        {
            string file = "game/index.html";
            switch (gameOption)
            {
                case GameOption.FlappyBird2:
                    file = "flappybird2/index.html";
                    break;

                case GameOption.Tower:
                    file = "towergame/index.html";
                    break;

                default:
                    break;
            }
            return "file:///android_asset/" + file;
        }

        public string Get(string filename)
        {
            return "file:///android_asset/docs/" + filename;
        }
    }
}
