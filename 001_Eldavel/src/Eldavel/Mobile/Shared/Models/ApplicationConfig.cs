/*
 * Holds the app's identity values and finds each server URL by name in an embedded JSON resource.
 * That resource maps each environment name to a table of URL name to URL. It is read once, on the
 * first URL lookup, and kept in a static field that every instance shares.
 */
using System.Collections.Generic;
using System.IO;
using Eldavel.Mobile.Shared.Environment;
using Newtonsoft.Json;

namespace Eldavel.Mobile.Shared.Models
{
    /// <summary>
    /// The app's identity and its servers. The URLs of each environment come from
    /// Environments.json, which ships inside the app.
    /// </summary>
    public class ApplicationConfig
    {
        private const string RESOURCE_ENVIRONMENTS = "Eldavel.Mobile.Shared.Environment.Environments.json";
        /// <summary>
        /// Keyed first by environment and then by URL property name; left null until the first URL
        /// is requested.
        /// </summary>
        private static Dictionary<EnvironmentName, Dictionary<string, string>> _environments;

        public EnvironmentName EnvName { get; set; }
        public string ApiKey { get; set; }
        public string AppName { get; set; }
        public string AppVersion { get; set; }
        public string DeviceName { get; set; }

        /// <summary>
        /// The property's own name is the JSON key, so renaming one of these properties changes
        /// which key it looks up.
        /// </summary>
        public string ApiUrl => Url(nameof(ApiUrl));
        public string LIMSUrl => Url(nameof(LIMSUrl));
        public string FileViewerUrl => Url(nameof(FileViewerUrl));
        public string ElearningUrl => Url(nameof(ElearningUrl));
        public string ManagerUrl => Url(nameof(ManagerUrl));

        private string Url(string name)
        {
            if (_environments == null)
            {
                // The resource name must match the embedded file's full manifest name; if no
                // resource matches, the stream is null and the StreamReader constructor throws.
                using (var stream = typeof(ApplicationConfig).Assembly.GetManifestResourceStream(RESOURCE_ENVIRONMENTS))
                using (var reader = new StreamReader(stream))
                {
                    // Json.NET reads the outer keys as EnvironmentName values.
                    _environments = JsonConvert.DeserializeObject<Dictionary<EnvironmentName, Dictionary<string, string>>>(reader.ReadToEnd());
                }
            }

            // Returns null when either the environment or the URL name is missing; for example, an
            // environment with no "ManagerUrl" entry makes ManagerUrl null.
            return _environments.TryGetValue(EnvName, out var urls) && urls.TryGetValue(name, out var url) ? url : null;
        }
    }
}
