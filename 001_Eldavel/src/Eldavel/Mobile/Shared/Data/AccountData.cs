using System.Linq;
using Eldavel.Mobile.Data;
using Eldavel.Mobile.Shared.Encryption;
using Eldavel.Mobile.Shared.Models;

namespace Eldavel.Mobile.Shared.Data
{
    /// <summary>
    /// Keeps the signed-in user, with the password encrypted, in the LocalUser table, and in
    /// AppSettings.LocalUser while the app runs.
    /// </summary>
    public static class AccountData
    {
        [Table("LocalUser")]
        private class LocalUserRow
        {
            [PrimaryKey]
            public int PersonID { get; set; }
            public int OrgID { get; set; }
            public string FullName { get; set; }
            public string Username { get; set; }
            public string Email { get; set; }
            public string PEncrypted { get; set; }
        }

        /// <summary>
        /// Initialization loads the stored user at every start.
        /// </summary>
        public static bool HasLocalUser()
        {
            return AppSettings.LocalUser != null;
        }

        /// <summary>
        /// The stored user with the password decrypted, as the re-login of RESTService sends it;
        /// null when nobody is signed in.
        /// </summary>
        public static UserAccount GetLocalUser()
        {
            var row = DataService.ExecuteQuery<LocalUserRow>("SELECT * FROM LocalUser")?.FirstOrDefault();
            AppSettings.LocalUser = row == null ? null : new UserAccount
            {
                PersonID = row.PersonID,
                OrgID = row.OrgID,
                FullName = row.FullName,
                Username = row.Username,
                Email = row.Email,
                Password = new Encryptor().Decrypt(row.PEncrypted, AppSettings.SaltKey)
            };

            return AppSettings.LocalUser;
        }

        public static void SetLocalUser(UserLoginAccount user)
        {
            DataService.ExecuteNonQuery("DELETE FROM LocalUser");
            DataService.ExecuteInsert(new LocalUserRow
            {
                PersonID = user.PersonID,
                OrgID = user.OrgID,
                FullName = user.FullName,
                Username = user.Username,
                Email = user.Email,
                PEncrypted = user.PEncrypted
            });

            AppSettings.LocalUser = user;
        }
    }
}
