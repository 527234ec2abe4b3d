namespace Dortevel.Model
{
    /// <summary>
    /// One row of the notifications list (NotificationsListPage), made by NotificationsViewModel
    /// from a GET /notificaciones entry. Only an entry with a DescriptionLong opens
    /// NotificationDetailsPage.
    /// </summary>
    public class Message
    {
        public string Id { get; set; }

        public MessageSender From { get; set; } = new MessageSender();

        public string Title { get; set; }

        public string Description { get; set; }

        public string DescriptionLong { get; set; }

        public string Date { get; set; }
    }

    /// <summary>Who sent a notification.</summary>
    public class MessageSender
    {
        public string Name { get; set; }
    }
}
