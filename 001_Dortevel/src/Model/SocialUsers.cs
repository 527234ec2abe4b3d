/*
 * Plain holders for a Facebook user, a Google user and the result of a permission check.
 * FacebookUser's only constructor takes all six values, so it cannot be created without arguments.
 * GoogleUser and PermissionResponse are filled one property at a time, and any property left unset
 * stays null. All their properties stay settable after creation.
 */
namespace Dortevel.Model
{
    public class FacebookUser
    {
        public FacebookUser(string id, string token, string firstName, string lastName, string email, string picture)
        {
            Id = id;
            Token = token;
            FirstName = firstName;
            LastName = lastName;
            Email = email;
            Picture = picture;
        }

        public string Id { get; set; }
        public string Token { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string Email { get; set; }
        public string Picture { get; set; }
    }

    public class GoogleUser
    {
        public string Id { get; set; }
        public string IdToken { get; set; }
        public string AccessToken { get; set; }
        public string DisplayName { get; set; }
        public string FamilyName { get; set; }
        public string GivenName { get; set; }
        public string Email { get; set; }
        public string ServerAuthCode { get; set; }
        public string AccountName { get; set; }
        public string AccountType { get; set; }
        public string PhotoUrl { get; set; }
    }

    public class PermissionResponse
    {
        /// <summary>
        /// Defaults to false, so a response that is never filled in reads as no permission.
        /// </summary>
        public bool HasPermission { get; set; }
        public string ErrorMessage { get; set; }
    }
}
