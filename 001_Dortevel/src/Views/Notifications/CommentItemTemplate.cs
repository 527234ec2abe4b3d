using Xamarin.Forms;

namespace Dortevel
{
    /// <summary>
    /// A row of the comments list of NotificationDetailsPage. That list is hidden and bound to
    /// nothing a notification has, so the row has no content.
    /// </summary>
    public class CommentItemTemplate : ContentView
    {
    }
}
