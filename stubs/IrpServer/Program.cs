// Starts the IRP server stand-in: IRP_ADDRESS (default 127.0.0.1) and IRP_PORT (default 4404) say where it listens;
// IRP_NODE_STATUS (default PROVISIONED) is the status a registered device gets. It runs until stopped (Ctrl+C).
using System.Net;
using IRP.Common.Enumerator;

namespace IrpServer
{
    public static class Program
    {
        public static void Main()
        {
            var address = IPAddress.Parse(Environment.GetEnvironmentVariable("IRP_ADDRESS") ?? "127.0.0.1");
            int port = int.Parse(Environment.GetEnvironmentVariable("IRP_PORT") ?? "4404");
            using var server = new IrpServerStandIn(new IPEndPoint(address, port))
            {
                NodeStatusOnRegister = Enum.Parse<NodeStatus>(Environment.GetEnvironmentVariable("IRP_NODE_STATUS") ?? "PROVISIONED")
            };
            Console.WriteLine($"IRP server stand-in on {address}:{server.Port}, user {IrpServerStandIn.UserId}, password {IrpServerStandIn.Password}");
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
