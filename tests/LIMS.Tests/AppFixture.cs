/*
 * Gives each UI test a server that answers at Url and a new phone on a cleared per-process data
 * folder. The server is shared by every test in the process. Under a lock, EnsureServer reuses a
 * server that already answers, or else starts the Server project with dotnet run and polls until
 * it answers. Parallel test runs are turned off for the whole assembly. Helpers sign in, restart
 * the phone on the same data, and poll a condition until it holds or time runs out.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Http;
using LIMS.Device;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace LIMS.Tests
{
    /// <summary>
    /// The stand-in server (started here when none answers) and the phone, with a fresh data
    /// folder for each test; one phone runs at a time, as the app's settings are process-wide.
    /// </summary>
    public abstract class AppTest : IDisposable
    {
        public const string Url = "http://127.0.0.1:5080/";
        public const string Sampler = "sampler@example.com", SamplerPassword = "Sampler#2024";

        /// <summary>
        /// Serialises EnsureServer so the static server fields are set up at most once, even if
        /// several test classes are constructed.
        /// </summary>
        private static readonly object Gate = new object();
        private static Process _server;
        private static string _serverData;

        protected static readonly string Root = FindRoot();
        /// <summary>
        /// Each test process has its own folder, so runs in separate processes never share phone
        /// data; within one process each test empties and reuses it.
        /// </summary>
        protected static readonly string DataDir = Path.Combine(Path.GetTempPath(), "lims-tests-" + Environment.ProcessId);

        protected Phone Phone { get; private set; }

        protected AppTest()
        {
            EnsureServer();
            // Clears the network override, so a test that set it to "none" cannot leave the next
            // phone without a network.
            Environment.SetEnvironmentVariable("LIMS_PHONE_NETWORK", null);
            if (Directory.Exists(DataDir))
            {
                // Only the contents are deleted, and subfolders recursively; DataDir itself is
                // kept.
                foreach (var entry in Directory.GetFileSystemEntries(DataDir))
                {
                    if (Directory.Exists(entry)) Directory.Delete(entry, true); else File.Delete(entry);
                }
            }
            Phone = new Phone();
            Phone.Start(DataDir);
        }

        /// <summary>
        /// The folder where the server keeps what it is sent (store.json): LIMS_SERVER_DATA when
        /// the server was started outside the tests.
        /// </summary>
        protected static string ServerData => _serverData;

        /// <summary>
        /// The new phone starts on the same DataDir without clearing it, so whatever the app stored
        /// carries over to it.
        /// </summary>
        protected void Restart()
        {
            Phone.Stop();
            Phone = new Phone();
            Phone.Start(DataDir);
        }

        protected string SignIn(string email = Sampler, string password = SamplerPassword)
        {
            Phone.Do($"type {Phone.Find("Username")} {email}");
            Phone.Do($"type {Phone.Find("Password")} {password}");
            Phone.Do($"tap {Phone.Find("SIGN IN")}");
            Phone.Wait();
            // The first sync asks for a client or lab once it has finished.
            if (Phone.TopPageName != "LoginPage")
                WaitFor(() => Phone.TopPageName == "SelectOrgPopup");
            return Phone.Screen();
        }

        /// <summary>
        /// Polls every 200 ms until the condition holds or the time is up, then evaluates it once
        /// more so the result reflects the final state; with 20 seconds that is roughly 100 checks.
        /// </summary>
        protected static bool WaitFor(Func<bool> condition, int seconds = 20)
        {
            var clock = Stopwatch.StartNew();
            while (!condition() && clock.Elapsed.TotalSeconds < seconds)
                System.Threading.Thread.Sleep(200);
            return condition();
        }

        public void Dispose()
        {
            Phone.Stop();
        }

        private static void EnsureServer()
        {
            lock (Gate)
            {
                // ??= keeps a value found by an earlier call. The variable's folder is kept only
                // when a server already answers; otherwise a per-process temp folder replaces it.
                _serverData ??= Environment.GetEnvironmentVariable("LIMS_SERVER_DATA");
                if (CanConnect())
                    return;

                _serverData = Path.Combine(Path.GetTempPath(), "lims-server-" + Environment.ProcessId);
                var project = Path.Combine(Root, "stubs", "Server");
                _server = Process.Start(new ProcessStartInfo("dotnet", $"run --project \"{project}\" -- --DataDir \"{_serverData}\" --contentRoot \"{project}\"")
                {
                    RedirectStandardOutput = true,
                    RedirectStandardError = true
                });
                // Reading the redirected output asynchronously keeps the server from blocking on
                // full pipes.
                _server.BeginOutputReadLine();
                _server.BeginErrorReadLine();
                AppDomain.CurrentDomain.ProcessExit += (s, e) => _server.Kill(true);
                // Waits at most 300 × 300 ms, about 90 seconds. If the server never answers, the
                // method returns without error.
                for (var i = 0; i < 300 && !CanConnect(); i++)
                    System.Threading.Thread.Sleep(300);
            }
        }

        /// <summary>
        /// Any exception, such as a refused connection, counts as no server. The call blocks on
        /// .Result.
        /// </summary>
        private static bool CanConnect()
        {
            try
            {
                using var client = new HttpClient();
                client.DefaultRequestHeaders.Add("X-ACL-Key", "YOUR_LIVE_API_KEY");
                return client.GetAsync(Url + "api/system/canconnect").Result.IsSuccessStatusCode;
            }
            catch (Exception)
            {
                return false;
            }
        }

        private static string FindRoot()
        {
            // Single throws when the RepoRoot metadata is missing or repeated. This runs in a
            // static initializer, so it surfaces as a TypeInitializationException.
            return typeof(AppTest).Assembly.GetCustomAttributes(typeof(System.Reflection.AssemblyMetadataAttribute), false)
                .Cast<System.Reflection.AssemblyMetadataAttribute>().Single(a => a.Key == "RepoRoot").Value;
        }
    }
}
