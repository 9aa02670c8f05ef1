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

        private static readonly object Gate = new object();
        private static Process _server;
        private static string _serverData;

        protected static readonly string Root = FindRoot();
        protected static readonly string DataDir = Path.Combine(Path.GetTempPath(), "lims-tests-" + Environment.ProcessId);

        protected Phone Phone { get; private set; }

        protected AppTest()
        {
            EnsureServer();
            Environment.SetEnvironmentVariable("LIMS_PHONE_NETWORK", null);
            if (Directory.Exists(DataDir))
            {
                foreach (var entry in Directory.GetFileSystemEntries(DataDir))
                {
                    if (Directory.Exists(entry)) Directory.Delete(entry, true); else File.Delete(entry);
                }
            }
            Phone = new Phone();
            Phone.Start(DataDir);
        }

        /// <summary>
        /// The folder where the server keeps what it is sent (store.json).
        /// </summary>
        protected static string ServerData => _serverData;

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
            return Phone.Wait();
        }

        public void Dispose()
        {
            Phone.Stop();
        }

        private static void EnsureServer()
        {
            lock (Gate)
            {
                _serverData ??= Environment.GetEnvironmentVariable("LIMS_SERVER_DATA");
                if (CanConnect())
                    return;

                var dll = Directory.GetFiles(Path.Combine(Root, "stubs", "Server", "bin"), "Server.dll", SearchOption.AllDirectories)
                    .OrderByDescending(File.GetLastWriteTimeUtc).First();
                _serverData = Path.Combine(Path.GetTempPath(), "lims-server-" + Environment.ProcessId);
                _server = Process.Start(new ProcessStartInfo("dotnet", $"\"{dll}\" --DataDir \"{_serverData}\" --contentRoot \"{Path.Combine(Root, "stubs", "Server")}\"")
                {
                    RedirectStandardOutput = true,
                    RedirectStandardError = true
                });
                AppDomain.CurrentDomain.ProcessExit += (s, e) => _server.Kill(true);
                for (var i = 0; i < 100 && !CanConnect(); i++)
                    System.Threading.Thread.Sleep(300);
            }
        }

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
            var dir = new DirectoryInfo(AppContext.BaseDirectory);
            while (!File.Exists(Path.Combine(dir.FullName, "LIMS.sln")))
                dir = dir.Parent;
            return dir.FullName;
        }
    }
}
