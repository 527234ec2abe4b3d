/*
 * Removes a notification, given its id, from the notification center.
 */
namespace Dortevel.Interfaces
{
    public interface IPushNotificationService
    {
        void DeleteNotificationFromNotificationCenter(string notificationID);
    }
}
