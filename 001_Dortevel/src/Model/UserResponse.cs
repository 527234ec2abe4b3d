namespace Dortevel.Model
{
    /// <summary>
    /// The "data" of an error body; on a register with useNewApi it carries the user read from
    /// the reply.
    /// </summary>
    public class UserResponse
    {
        public UserModel Response { get; set; }
    }
}
