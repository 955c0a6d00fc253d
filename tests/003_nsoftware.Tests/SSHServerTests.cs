using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Renci.SshNet;
using Renci.SshNet.Common;
using SBSSHKeyStorage;
using SBSSHServer;
using Xunit;

namespace SecureBlackbox.Tests
{
    /// <summary>
    /// The SSH server unit (first-commit TElSSHServer receive loop, send path and user-auth signature check on the written
    /// SSH-2 transport TElSSHClass) on 127.0.0.1, driven through its OnSend/OnReceive events by a socket; the peer is
    /// SSH.NET's client.
    /// </summary>
    public class SSHServerTests
    {
        static string RunPair(AuthenticationMethod auth, Action<SshClient> use, out TElSSHServer server, bool tamperMac = false)
        {
            var key = new TElSSHKey();
            key.GenerateEdDSA(12);
            var srv = server = new TElSSHServer { KeyStorage = new TElSSHCustomKeyStorage() };
            server.KeyStorage.Add(key);
            server.OnAuthPassword = (object s, string user, string pass, ref bool accept, ref bool change) => accept = user == "user" && pass == "secret";
            server.OnAuthPublicKey = (object s, string user, TElSSHKey userKey, ref bool accept) => accept = user == "user";
            server.OnOpenCommand = (s, conn, command) =>
            {
                conn.SendData(Encoding.UTF8.GetBytes("ran " + command));
                conn.ExitStatus = 7;
                conn.Close(true);
            };
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            var serverThread = new Thread(() =>
            {
                using (var socket = listener.AcceptSocket())
                {
                    socket.ReceiveTimeout = 20000;
                    bool closed = false;
                    srv.OnSend = (s, buf) => socket.Send(buf);
                    srv.OnReceive = (object s, ref byte[] buf, int max, out int written) =>
                    {
                        try { written = socket.Receive(buf, 0, max, SocketFlags.None); } catch (SocketException) { written = 0; }
                        closed = written == 0;
                        // A packet's body and MAC read whole after the keys are in use: its last byte is the MAC's.
                        if (tamperMac && written == max && max > 16 && srv.FSSH2State == SBSSHCommon.TSSH1State.stEncrypted)
                            buf[written - 1] ^= 1;
                    };
                    srv.OnCloseConnection = s => closed = true;
                    srv.Open();
                    while (!closed)
                        srv.DataAvailable();
                }
            }) { IsBackground = true };
            serverThread.Start();
            string hostKeyName = null;
            try
            {
                var info = new ConnectionInfo("127.0.0.1", port, "user", auth) { Timeout = TimeSpan.FromSeconds(20) };
                using (var client = new SshClient(info))
                {
                    client.HostKeyReceived += (s, e) => { hostKeyName = e.HostKeyName; e.CanTrust = true; };
                    client.Connect();
                    use(client);
                    client.Disconnect();
                }
            }
            finally
            {
                listener.Stop();
                serverThread.Join(20000);
            }
            return hostKeyName;
        }

        [Fact]
        public void ClientRunsCommandOverKeyExchangeAndProtectedPackets()
        {
            SshCommand command = null;
            TElSSHServer server;
            string hostKeyName = RunPair(new PasswordAuthenticationMethod("user", "secret"), c => command = c.RunCommand("hello"), out server);
            Assert.Equal("ssh-ed25519", hostKeyName);
            Assert.Equal("ran hello", command.Result);
            Assert.Equal(7, command.ExitStatus);
            Assert.Equal("user", server.Username);
        }

        [Fact]
        public void ClientLogsInWithEd25519KeyCheckedByTheServer()
        {
            var keyGen = new Core.SshKeyManager(null, new object());
            keyGen.GenerateKey("EDDSA", "CURVE25519", "", 0);
            var keyFile = new PrivateKeyFile(new MemoryStream(keyGen.ExportKeyBytes(1, true, "")));
            SshCommand command = null;
            TElSSHServer server;
            RunPair(new PrivateKeyAuthenticationMethod("user", keyFile), c => command = c.RunCommand("by key"), out server);
            Assert.Equal("ran by key", command.Result);
        }

        [Fact]
        public void WrongPasswordIsRefusedAfterKeyExchange()
        {
            TElSSHServer server = null;
            Assert.Throws<SshAuthenticationException>(() => RunPair(new PasswordAuthenticationMethod("user", "wrong"), c => { }, out server));
        }

        [Fact]
        public void PacketWithBadMacClosesTheConnection()
        {
            TElSSHServer server = null;
            Assert.ThrowsAny<SshException>(() => RunPair(new PasswordAuthenticationMethod("user", "secret"), c => c.RunCommand("hello"), out server, tamperMac: true));
            Assert.Equal(105, server.LastError);
        }
    }
}
