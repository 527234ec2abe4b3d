// Stand-in for the NuGet package Microsoft.AppCenter.Crashes (not served here): only the members the app uses.
namespace Microsoft.AppCenter.Crashes
{
    /// <summary>
    /// App Center's crash reporting service. The app only names it when starting App Center; there
    /// is no crash service here, so an unhandled crash is left to the runtime, which prints it.
    /// </summary>
    public class Crashes
    {
    }
}
