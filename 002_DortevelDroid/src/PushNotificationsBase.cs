namespace Dortevel.Droid
{
    /// <summary>
    /// Base class of PushNotificationService and CustomPushNotificationHandler. Each of them
    /// declares all the members it uses itself, so the base holds none.
    /// </summary>
    public class PushNotificationsBase
    {
    }
}
