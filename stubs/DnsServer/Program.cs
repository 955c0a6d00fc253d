// Starts the DNS server stand-in: DNS_ADDRESS (default 127.0.0.1) and DNS_PORT (default 53, the port the app asks) say
// where it listens; each argument name=target:port is an SRV record it answers, e.g. _irp._tcp.corp.test=127.0.0.1:4404.
// It runs until stopped (Ctrl+C).
using System.Net;

namespace DnsServer
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            var address = IPAddress.Parse(Environment.GetEnvironmentVariable("DNS_ADDRESS") ?? "127.0.0.1");
            int port = int.Parse(Environment.GetEnvironmentVariable("DNS_PORT") ?? "53");
            using var dns = new DnsStandIn(new IPEndPoint(address, port));
            foreach (string record in args)
            {
                string[] nameTarget = record.Split('=');
                int colon = nameTarget[1].LastIndexOf(':');
                dns.AddSrv(nameTarget[0], nameTarget[1][..colon], int.Parse(nameTarget[1][(colon + 1)..]));
                Console.WriteLine($"SRV {nameTarget[0]} -> {nameTarget[1]}");
            }
            Console.WriteLine($"DNS server stand-in on {address}:{port}");
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
