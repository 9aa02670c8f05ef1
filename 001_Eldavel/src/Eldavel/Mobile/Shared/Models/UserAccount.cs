namespace Eldavel.Mobile.Shared.Models
{
    public class UserLogin
    {
        public string Email { get; set; }
        public string Password { get; set; }
    }

    /// <summary>
    /// The signed-in user (AppSettings.LocalUser).
    /// </summary>
    public class UserAccount
    {
        public int PersonID { get; set; }
        public int OrgID { get; set; }
        public string FullName { get; set; }
        public string Username { get; set; }
        public string Email { get; set; }
        public string Password { get; set; }
    }

    /// <summary>
    /// The server's answer for the signed-in user; PEncrypted is the password encrypted for
    /// local storage.
    /// </summary>
    public class UserLoginAccount : UserAccount
    {
        public string PEncrypted { get; set; }
    }
}
