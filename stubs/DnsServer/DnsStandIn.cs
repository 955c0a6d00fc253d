// Stands in for the DNS server of the device's network: a UDP responder (the app asks port 53) that answers SRV questions
// for the names it holds, and an empty answer for any other.
using System.Net;
using System.Net.Sockets;
using System.Text;

namespace DnsServer
{
    public sealed class DnsStandIn : IDisposable
    {
        private readonly UdpClient _udp;
        private readonly Dictionary<string, (string Target, int Port)> _srv = new(StringComparer.OrdinalIgnoreCase);
        public int Queries;

        public DnsStandIn(IPEndPoint endPoint)
        {
            _udp = new UdpClient(endPoint);
            Task.Run(Serve);
        }

        public void AddSrv(string name, string target, int port) => _srv[name] = (target, port);

        private async Task Serve()
        {
            while (true)
            {
                UdpReceiveResult r;
                try { r = await _udp.ReceiveAsync(); } catch (Exception) { return; }
                Interlocked.Increment(ref Queries);
                byte[] q = r.Buffer;
                int pos = 12;
                var labels = new List<string>();
                while (q[pos] != 0) { labels.Add(Encoding.ASCII.GetString(q, pos + 1, q[pos])); pos += q[pos] + 1; }
                int qEnd = pos + 5;
                var answer = new List<byte>(q[..qEnd]);
                answer[2] = 0x81; answer[3] = 0x80; answer[6] = 0; answer[7] = 0; answer[8] = answer[9] = answer[10] = answer[11] = 0;
                if (_srv.TryGetValue(string.Join('.', labels), out var srv))
                {
                    answer[7] = 1;
                    var target = new List<byte>();
                    foreach (string l in srv.Target.Split('.', StringSplitOptions.RemoveEmptyEntries)) { target.Add((byte)l.Length); target.AddRange(Encoding.ASCII.GetBytes(l)); }
                    target.Add(0);
                    answer.AddRange(new byte[] { 0xC0, 0x0C, 0, 33, 0, 1, 0, 0, 0, 60, 0, (byte)(6 + target.Count), 0, 10, 0, 5, (byte)(srv.Port >> 8), (byte)srv.Port });
                    answer.AddRange(target);
                }
                await _udp.SendAsync(answer.ToArray(), answer.Count, r.RemoteEndPoint);
            }
        }

        public void Dispose() => _udp.Dispose();
    }
}
