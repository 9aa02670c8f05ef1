// Stand-in for Android.OS.Bundle (Mono.Android): a saved-state bag; the app only passes it along.
using System.Collections.Generic;

namespace Android.OS
{
    public class Bundle
    {
        private readonly Dictionary<string, object> _values = new Dictionary<string, object>();

        public void PutString(string key, string value) => _values[key] = value;

        public string GetString(string key) => _values.TryGetValue(key, out var v) ? v as string : null;

        public bool ContainsKey(string key) => _values.ContainsKey(key);
    }
}
