// Stands in for Platforms/Services/DNSService.cs (the DNS servers of the phone's active network): the DNS servers of this
// machine, the nameserver lines of /etc/resolv.conf, or those the SECUREAUTH_DNS_SERVERS setting names (separated by
// spaces or commas) when it is set, as a device's network settings would.
using Secure.Auth.Suite.Mobile.Services;

namespace Secure.Auth.Suite.Mobile.Platforms.Services
{
    public class DNSService : IDNSService
    {
        public List<string> GetDnsList()
        {
            string setting = Environment.GetEnvironmentVariable("SECUREAUTH_DNS_SERVERS");
            if (!string.IsNullOrWhiteSpace(setting))
                return setting.Split(new[] { ' ', ',' }, StringSplitOptions.RemoveEmptyEntries).ToList();

            if (!File.Exists("/etc/resolv.conf"))
                return new List<string>();
            return File.ReadLines("/etc/resolv.conf")
                .Select(line => line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries))
                .Where(words => words.Length > 1 && words[0] == "nameserver")
                .Select(words => words[1])
                .ToList();
        }
    }
}
