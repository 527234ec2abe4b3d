/*
 * Two Get overloads return a string, from a GameOption or a filename.
 */
using Dortevel.Model;

namespace Dortevel.Services
{
    public interface IBaseUrl
    {
        string Get(GameOption gameOption);
        string Get(string filename);
    }
}
