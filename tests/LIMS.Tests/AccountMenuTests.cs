/*
 * Covers the account menu: exporting the database, and signing out with and without unsent work.
 * Each test begins with a new phone on an emptied data folder, as set up by AppTest.
 * SignInWithClient gets past the client popup so that the menu is reachable. The sign-out tests
 * check the toast and the page left on top. The sign-out test with a submitted job also checks
 * that the job's CoC number reached the server's store.json.
 */
using System.IO;
using System.IO.Compression;
using System.Linq;
using Eldavel.Mobile;
using Xunit;

namespace LIMS.Tests
{
    public class AccountMenuTests : AppTest
    {
        /// <summary>
        /// Signing in ends on the client popup, so picking a client and tapping Select is needed
        /// before any menu action.
        /// </summary>
        private void SignInWithClient()
        {
            SignIn();
            Phone.Pick("Select Client", "Northwind Estates");
            Phone.Tap("Select");
        }

        [Fact]
        public void ExportDbZipsTheDatabaseAndTheLogs()
        {
            SignInWithClient();
            Phone.Do("menu");
            Phone.Tap("Export DB");
            Assert.Contains("Toast: Exporting...!", Phone.Log);

            // The export finishes later than the tap that starts it, so the success toast is
            // polled for up to WaitFor's 20-second default instead of checked once.
            Assert.True(WaitFor(() => Phone.Log.Contains("Toast: Success")));

            // Entries are matched by file name only, so it does not matter which folder inside the
            // archive holds them.
            using var zip = ZipFile.OpenRead(Path.Combine(Phone.DocumentsDir, "LIMS Backup.zip"));
            var names = zip.Entries.Select(e => e.Name).ToList();
            Assert.Contains("BzLocal.db", names);
            Assert.Contains(names, n => n.EndsWith(".log"));
        }

        [Fact]
        public void SignOutWithASubmittedJobAsksForASyncOrSyncsItFirst()
        {
            SignIn();
            var coc = Flow.SubmittedJob(Phone);

            Phone.Do("menu");
            // With manual synchronisation the submitted job stays unsent, which makes the first
            // sign-out stop at the "Sync before sign out" dialog.
            Phone.Tap("Synchronise");
            Phone.Tap("Sync Manually");
            Phone.Do("menu");
            Phone.Tap("Sign Out");
            Assert.True(Phone.Shows("Sync before sign out"), Phone.Screen());
            Phone.Tap("OK");

            // With automatic synchronisation, sign-out sends the pending job first, which is why
            // its CoC number then appears in store.json.
            Phone.Tap("Sync Automatically");
            Phone.Do("menu");
            Phone.Tap("Sign Out");
            Phone.Wait();
            Assert.Contains(coc, File.ReadAllText(Path.Combine(ServerData, "store.json")));
            Assert.Contains("Toast: " + Constants.ALERT_SIGNEDOUT, Phone.Log);
            Assert.Equal("LoginPage", Phone.TopPageName);
        }

        [Fact]
        public void SignOutWithNothingPendingForgetsTheUser()
        {
            SignInWithClient();
            Restart();
            Phone.Do("menu");
            Phone.Tap("Sign Out");
            Phone.Wait();
            Assert.Contains("Toast: " + Constants.ALERT_SIGNEDOUT, Phone.Log);
            Assert.Equal("LoginPage", Phone.TopPageName);

            // Restarting again on the same data folder shows that sign-out was stored: the login
            // page comes up instead of a signed-in session.
            Restart();
            Assert.Equal("LoginPage", Phone.TopPageName);
        }
    }
}
