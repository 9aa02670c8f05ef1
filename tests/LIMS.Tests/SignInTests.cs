/*
 * Drives the app's sign-in screens through Phone and checks which page is on top and which text is
 * shown. One test follows a good sign-in through the client popup and a restart. Another covers an
 * empty password, a wrong one, and a restart after a refused attempt. The last walks the
 * forgotten-password form through empty, unknown, locked and known addresses, then checks the
 * server's store.json for the known one.
 */
using System.IO;
using Eldavel.Mobile;
using Xunit;

namespace LIMS.Tests
{
    public class SignInTests : AppTest
    {
        [Fact]
        public void StartShowsSignInUntilAUserSignsInThenTheMainPage()
        {
            Assert.Equal("LoginPage", Phone.TopPageName);
            Assert.True(Phone.Shows("SIGN IN") && Phone.Shows("Forgotten Password?"));

            SignIn();
            // A good sign-in opens the client chooser first, not the samples page.
            Assert.Equal("SelectOrgPopup", Phone.TopPageName);

            // The user is stored, so the next start opens the main page with the user's name.
            Restart();
            Assert.Equal("SamplesPage", Phone.TopPageName);
            Assert.Contains("Sam Sampler", Phone.Do("menu"));
        }

        [Fact]
        public void SignInRefusesMissingAndWrongPasswords()
        {
            // Only the username is typed, so the empty password draws the combined
            // username-and-password message.
            Phone.Type("Username", Sampler);
            Phone.Tap("SIGN IN");
            Assert.True(Phone.Shows(Constants.VALIDATION_COMPLETEEMAILANDPWD));

            SignIn(Sampler, "not-the-password");
            Assert.True(Phone.Shows(Constants.ALERT_INVALIDEMAILANDPWD));
            Assert.Equal("LoginPage", Phone.TopPageName);

            // A refused sign-in leaves nothing to reuse, so a restart still lands on the login
            // page.
            Restart();
            Assert.Equal("LoginPage", Phone.TopPageName);
        }

        [Fact]
        public void ForgottenPasswordSendsAResetForAKnownEmailOnly()
        {
            Phone.Tap("Forgotten Password?");
            Phone.Tap("SUBMIT");
            Assert.True(Phone.Shows(Constants.MSG_ENTEREMAILADDRESS));

            // An address the server doesn't hold gets the account-not-found error instead of a
            // confirmation.
            Phone.Type("Email Address", "nobody@example.com");
            Phone.Tap("SUBMIT");
            Phone.Wait();
            Assert.True(Phone.Shows(Constants.ERR_ACCNOTFOUND));

            Phone.Type("Email Address", "locked@example.com");
            Phone.Tap("SUBMIT");
            Phone.Wait();
            Assert.True(Phone.Shows(Constants.ERR_ACCLOCKED));

            Phone.Type("Email Address", Sampler);
            Phone.Tap("SUBMIT");
            Phone.Wait();
            Assert.True(Phone.Shows("Forgotten Password Confirmation"));
            // The known address must turn up in the server's store file under ServerData, not only
            // on the phone's screen.
            Assert.Contains(Sampler, File.ReadAllText(Path.Combine(ServerData, "store.json")));

            Phone.Tap("CLICK HERE TO SIGN IN");
            Assert.Equal("LoginPage", Phone.TopPageName);
        }
    }
}
