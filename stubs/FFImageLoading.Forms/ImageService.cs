// Stand-in for the NuGet package FFImageLoading.Forms (not served here): only the members the app uses.
namespace FFImageLoading
{
    /// <summary>
    /// The package's image loader. The app calls none of its members (it only imports the
    /// namespace), so it is empty here.
    /// </summary>
    public static class ImageService
    {
    }
}
