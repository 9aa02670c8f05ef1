/*
 * Tests synchronisation by driving the app through Phone, then reading the phone's SQLite file
 * BzLocal.db and the server's store.json directly. Database opens a new connection each time and
 * Count runs one scalar query on it, so each check sees what the app has written by then. The
 * tests cover the data present after sign-in and choosing a client, and sending and clearing
 * submitted jobs. They also cover keeping an unsubmitted job, a COC number the server already
 * holds, SyncCompleted subscribers, and sync settings across a restart.
 */
using System.IO;
using System.Linq;
using Eldavel.Mobile;
using Xunit;

namespace LIMS.Tests
{
    public class SyncTests : AppTest
    {
        /// <summary>
        /// Opens a fresh connection to the app's own database file in Phone.DocumentsDir; each
        /// caller disposes it.
        /// </summary>
        private SQLite.SQLiteConnection Database() => new SQLite.SQLiteConnection(Path.Combine(Phone.DocumentsDir, "BzLocal.db"));

        /// <summary>Menu → Synchronise → SYNC NOW → Yes, and waits for the sync.</summary>
        private void SyncNow()
        {
            Phone.Do("menu");
            Phone.Tap("Synchronise");
            Phone.Tap("SYNC NOW");
            Phone.Tap("Yes");
            Phone.Wait();
        }

        /// <summary>
        /// Returns the first column of the first row as a long, so it serves for COUNT(*) queries
        /// and also for reading one stored flag such as AutoSync.
        /// </summary>
        private long Count(string sql)
        {
            using var connection = Database();
            return connection.ExecuteScalar<long>(sql);
        }

        [Fact]
        public void FirstSyncStoresTheSeededDataThenAClientIsChosen()
        {
            SignIn();

            // Right after sign-in, before any client is picked, the local tables already hold the
            // seeded clients, sites and lookup types.
            Assert.Equal(2, Count("SELECT COUNT(*) FROM Org WHERE IsClient = 1"));
            Assert.Equal(3, Count("SELECT COUNT(*) FROM Site WHERE SiteName IN ('Riverside Campus', 'Harbour Point', 'Elm Street Estate')"));
            Assert.True(Count("SELECT COUNT(*) FROM AssetType") > 0 && Count("SELECT COUNT(*) FROM sys_MatrixType") > 0);

            Assert.Equal("SelectOrgPopup", Phone.TopPageName);
            // Select with nothing picked raises a toast, with "Client" filling the message's
            // placeholder, and the popup stays open.
            Phone.Tap("Select");
            Assert.Contains("Toast: " + string.Format(Constants.ALERT_SELECTANYLABORCLIENT, "Client"), Phone.Messages);
            Assert.Equal("SelectOrgPopup", Phone.TopPageName);

            Phone.Pick("Select Client", "Contoso Housing");
            Phone.Tap("Select");
            Assert.Equal("SamplesPage", Phone.TopPageName);
            // The choice is stored as IsSelected on exactly one Org row.
            Assert.Equal(1, Count("SELECT COUNT(*) FROM Org WHERE IsSelected = 1 AND CompanyName = 'Contoso Housing'"));

            // The menu offers the choice again, with the current client picked.
            Phone.Do("menu");
            Phone.Tap("Select Client");
            Assert.Contains("Contoso Housing", Phone.Screen());
        }

        [Fact]
        public void SyncSendsASubmittedJobsSamplesAndClearsThemFromThePhone()
        {
            SignIn();
            var coc = Flow.SubmittedJob(Phone);
            // Before the sync, the submitted job leaves exactly one sample row on the phone.
            Assert.Equal(1, Count("SELECT COUNT(*) FROM Asset_Sample"));

            SyncNow();

            // The COC number returned by Flow.SubmittedJob must reach the server store, and the
            // phone's job and sample rows must then be gone.
            Assert.Contains(coc, File.ReadAllText(Path.Combine(ServerData, "store.json")));
            Assert.Equal(0, Count("SELECT COUNT(*) FROM Asset_Sample"));
            Assert.Equal(0, Count("SELECT COUNT(*) FROM Job"));
        }

        [Fact]
        public void SyncKeepsAJobStillInProgress()
        {
            SignIn();
            Flow.SubmittedJob(Phone);
            // A second job on a new building gets two samples and is left unsubmitted by backing
            // out to AddJobPage.
            Phone.Tap(Flow.AddBuilding(Phone));
            Flow.AddSamples(Phone, Flow.Unique("JOB"), 2);
            Flow.BackTo(Phone, "AddJobPage");

            SyncNow();

            // Only the unsubmitted job (IsSaved = 0) and its two samples survive; the submitted
            // job is cleared.
            Assert.Equal(1, Count("SELECT COUNT(*) FROM Job WHERE IsSaved = 0"));
            Assert.Equal(2, Count("SELECT COUNT(*) FROM Asset_Sample"));
            Assert.Equal(0, Count("SELECT COUNT(*) FROM Job WHERE IsSaved = 1"));
        }

        [Fact]
        public void SyncClearsASubmittedJobOnAnAssetFromTheServer()
        {
            SignIn();
            Flow.SelectClient(Phone);
            // This job sits on a site and building the server already has, unlike the one made by
            // Flow.SubmittedJob.
            Phone.Tap(Flow.AddBuilding(Phone, "Riverside Campus", "Block A")); // stubs/Server/seed.json
            Flow.AddSamples(Phone, Flow.Unique("JOB"), 1);
            Flow.SubmitFirstSample(Phone, "TMV-G01", "Ground Floor", "Kitchen");

            SyncNow();

            Assert.Equal(0, Count("SELECT COUNT(*) FROM Asset_Sample"));
            Assert.Equal(0, Count("SELECT COUNT(*) FROM Job"));
        }

        [Fact]
        public void SyncNamesASubmittedSampleWhoseCocNumberTheServerAlreadyHolds()
        {
            const string held = "SS-0101249300-01"; // stubs/Server/seed.json, serverSamples
            SignIn();
            var coc = Flow.SubmittedJob(Phone);
            using (var connection = Database())
            {
                // Execute returns the rows changed, so 1 proves the job's COC number matched
                // exactly one sample before it took the server's number.
                Assert.Equal(1, connection.Execute("UPDATE Asset_Sample SET CocNo = ? WHERE CocNo = ?", held, coc));
            }

            SyncNow();

            // The screen text is the failure message, so a failing run shows what was actually
            // displayed.
            Assert.True(Phone.Shows("Duplicate Sample") && Phone.Shows(held), Phone.Screen());
        }

        [Fact]
        public void OnlyTheLatestSyncPageHandlesSyncEvents()
        {
            SignIn();
            Flow.SelectClient(Phone);
            // Opening the sync page twice creates a second page model; the old one must no longer
            // hear sync events.
            for (var i = 0; i < 2; i++)
            {
                Phone.Do("menu");
                Phone.Tap("Synchronise");
            }

            // Counts distinct SyncPageViewModel instances among the targets of SyncCompleted's
            // handlers; OfType ignores every other subscriber.
            var pageModels = Phone.OnUi(() => Eldavel.Mobile.Shared.Sync.SyncService.Instance.SyncCompleted.GetInvocationList()
                .Select(d => d.Target).OfType<LIMS.ViewModels.SyncPageViewModel>().Distinct().Count());
            Assert.Equal(1, pageModels);
        }

        [Fact]
        public void SyncNowUpdatesTheStatusAndTheSettingsOutliveARestart()
        {
            SignIn();
            Phone.Pick("Select Client", "Northwind Estates");
            Phone.Tap("Select");
            Phone.Do("menu");
            Phone.Tap("Synchronise");
            // The status reads "Up to date" before SYNC NOW and again after it, and the app stays
            // on SyncPage.
            Assert.True(Phone.Shows("Up to date"));

            Phone.Tap("SYNC NOW");
            Phone.Tap("Yes");
            Phone.Wait();
            Assert.Equal("SyncPage", Phone.TopPageName);
            Assert.True(Phone.Shows("Up to date"));

            Phone.Tap("Sync Manually");
            Phone.Tap("switch");
            Restart();
            // After switching to manual sync, row ID 1 keeps AutoSync at 0 through the restart,
            // and the page shows the switch as on.
            Assert.Equal(0, Count("SELECT AutoSync FROM SyncSettings WHERE ID = 1"));
            Phone.Do("menu");
            Phone.Tap("Synchronise");
            Assert.True(Phone.Shows("switch: on"));
        }
    }
}
