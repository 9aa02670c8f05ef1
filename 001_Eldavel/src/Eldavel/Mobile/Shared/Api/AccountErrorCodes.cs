namespace Eldavel.Mobile.Shared.Api
{
    /// <summary>
    /// ErrorCode values of the server's sign-in and password-reset refusals.
    /// </summary>
    public static class AccountErrorCodes
    {
        public const int InvalidEmailOrPassword = 1001;
        public const int AccountLocked = 1002;
        public const int AccountRetired = 1003;
        public const int AccountNeverActivated = 1004;
        public const int AccountNotFound = 1005;
        public const int CouldNotSend = 1006;
    }
}
