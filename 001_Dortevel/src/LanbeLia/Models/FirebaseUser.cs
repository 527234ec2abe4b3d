/*
 * Adds email, phone, photo URL and a user type to BaseUser.
 */
namespace LanbeLia.Models
{
    public class FirebaseUser : BaseUser
    {
        public string Email { get; set; }
        public string PhoneNumber { get; set; }
        public string PhotoUrl { get; set; }
        public FirebaseUserType UserType { get; set; }
    }
}
