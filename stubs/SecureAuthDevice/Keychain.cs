// Stands in for the device keychain (the platform's Keychain, absent from the repo): the values kept by key in a JSON file
// of the device folder.
using System.Text.Json;
using Secure.Auth.Suite.Mobile.Services;

namespace Secure.Auth.Suite.Mobile.Platforms.Services
{
    public class Keychain : IKeychain
    {
        private static readonly object Lock = new object();
        private static string FilePath => DeviceFolder.File("keychain.json");

        private static Dictionary<string, string> Load() => File.Exists(FilePath)
            ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(FilePath))
            : new Dictionary<string, string>();

        public bool Set(string key, string value)
        {
            lock (Lock)
            {
                try
                {
                    var values = Load();
                    values[key] = value;
                    File.WriteAllText(FilePath, JsonSerializer.Serialize(values));
                    return true;
                }
                catch (IOException)
                {
                    return false;
                }
            }
        }

        public string Get(string key)
        {
            lock (Lock)
                return Load().TryGetValue(key, out string value) ? value : null;
        }
    }
}
