/*
 * Holds shared identity and token strings for users, extended by FirebaseUser, with no JSON
 * mapping.
 */
namespace LanbeLia.Models
{
    public class BaseUser : BaseItem
    {
        public string Id { get; set; }
        public string IdToken { get; set; }
        public string AccessToken { get; set; }
        public string DisplayName { get; set; }
        public string ProviderId { get; set; }
    }
}
