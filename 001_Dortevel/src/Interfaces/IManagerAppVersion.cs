/*
 * Reports the build number, version name and hardware mode, closes the application and copies
 * text.
 */
namespace Dortevel.Interfaces
{
    public interface IManagerAppVersion
    {
        string GetBuildNumber();
        string AppVersionName();
        void CloseApplication();
        string HardwareMode();
        void CopyText(string Data);
    }
}
