using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using SBSftp;
using SBSSHClient;
using SBSSHCommon;
using SBSSHKeyStorage;
using SBSSHServer;
using Xunit;

namespace SecureBlackbox.Tests
{
    /// <summary>
    /// The first-commit SSH client TElSSHClient (transport, key exchange, dispatcher written from its callers) against the
    /// first-commit TElSSHServer on 127.0.0.1, each driven through its OnSend/OnReceive events by a socket; and the SFTP client
    /// TElSftpClient over a "sftp" subsystem channel to the server's SFTP subsystem; and TElSimpleSSHClient over the written
    /// socket base TElSSHBaseClient. TElSSHClient.Open begins with the refusing licence check, so the tests do Open's resets
    /// behind it.
    /// </summary>
    public class SSHClientTests
    {
        sealed class Pair : IDisposable
        {
            public TElSSHClient Client;
            public bool Closed;
            Socket socket;
            Thread serverThread;

            public Pair(string password, TElSSHKey userKey, TElCustomSSHTunnel tunnel, string sftpRoot = null)
            {
                int port;
                serverThread = StartServer(sftpRoot, out port);
                var c = Client = new TElSSHClient { UserName = "user", Password = password };
                if (userKey != null)
                {
                    c.KeyStorage = new TElSSHCustomKeyStorage();
                    c.KeyStorage.Add(userKey);
                }
                tunnel.TunnelList = c.TunnelList = new TElSSHClientTunnelList();
                c.OnKeyValidate += (object s, TElSSHKey key, ref bool valid) => valid = key.Algorithm == 3;
                socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
                socket.Connect(IPAddress.Loopback, port);
                socket.ReceiveTimeout = 20000;
                c.OnSend = (s, buf) => socket.Send(buf);
                c.OnReceive = (object s, ref byte[] buf, int max, out int written) =>
                {
                    try { written = socket.Receive(buf, 0, max, SocketFlags.None); } catch (SocketException) { written = 0; }
                    Closed |= written == 0;
                };
                c.OnCloseConnection = s => Closed = true;
                OpenBehindLicenceCheck(c);
            }

            /// <summary>One read from the server; false once the connection has ended.</summary>
            public bool Step()
            {
                if (!Closed)
                    Client.DataAvailable();
                return !Closed;
            }

            public void Dispose()
            {
                socket.Close();
                serverThread.Join(20000);
            }
        }

        /// <summary>TElSSHClient.Open refuses at the licence check; these are its resets after it.</summary>
        static void OpenBehindLicenceCheck(TElSSHClient c, Action open = null)
        {
            Assert.Throws<SBBaseClasses.EElLicenseError>(open ?? c.Open);
            c.FInBufferIndex = 0;
            c.FInBufferNeeded = 255;
            c.FClientState = TSSHClientState.csBefore;
            c.SetDefaultCipherPreferences();
        }

        /// <summary>TElSSHServer on 127.0.0.1 (one connection): password/key users, "exec" answers "ran " + command, "sftp" subsystem.</summary>
        static Thread StartServer(string sftpRoot, out int port)
        {
            var hostKey = new TElSSHKey();
            hostKey.GenerateEdDSA(12);
            var srv = new TElSSHServer { KeyStorage = new TElSSHCustomKeyStorage() };
            srv.KeyStorage.Add(hostKey);
            srv.OnAuthPassword = (object s, string user, string pass, ref bool accept, ref bool change) => accept = user == "user" && pass == "secret";
            srv.OnAuthPublicKey = (object s, string user, TElSSHKey key, ref bool accept) => accept = user == "user";
            srv.OnOpenCommand = (s, conn, command) =>
            {
                conn.SendData(Encoding.UTF8.GetBytes("ran " + command));
                conn.ExitStatus = 7;
                conn.Close(true);
            };
            srv.OnOpenSubsystem = (s, conn, name) =>
            {
                var sftp = new SBSftpServer.TElSFTPServer(conn) { BaseDir = sftpRoot };
                conn.OnData = (s2, data) => sftp.DataReceived(data);
            };
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            port = ((IPEndPoint)listener.LocalEndpoint).Port;
            var thread = new Thread(() =>
            {
                using (var peer = listener.AcceptSocket())
                {
                    listener.Stop();
                    peer.ReceiveTimeout = 20000;
                    bool closed = false;
                    srv.OnSend = (s, buf) => { try { peer.Send(buf); } catch (SocketException) { closed = true; } };
                    srv.OnReceive = (object s, ref byte[] buf, int max, out int written) =>
                    {
                        try { written = peer.Receive(buf, 0, max, SocketFlags.None); } catch (SocketException) { written = 0; }
                        closed = written == 0;
                    };
                    srv.OnCloseConnection = s => closed = true;
                    srv.Open();
                    while (!closed)
                        srv.DataAvailable();
                }
            }) { IsBackground = true };
            thread.Start();
            return thread;
        }

        /// <summary>Logs in and runs Command; returns the output, or null when the connection ends without a channel.</summary>
        static string Run(string password, TElSSHKey userKey, out TElSSHClient client, out TElSSHTunnelConnection channel)
        {
            var output = new StringBuilder();
            TElSSHTunnelConnection conn = null;
            bool done = false;
            var tunnel = new TElCommandSSHTunnel { Command = "hello" };
            tunnel.OnOpen += (s, opened) =>
            {
                conn = opened;
                opened.OnData = (s2, data) => output.Append(Encoding.UTF8.GetString(data));
                opened.OnClose = (s2, type) => done = true;
            };
            using (var pair = new Pair(password, userKey, tunnel))
            {
                client = pair.Client;
                while (!done && pair.Step()) { }
            }
            channel = conn;
            return conn == null ? null : output.ToString();
        }

        [Fact]
        public void ClientLogsInWithEd25519Key()
        {
            var key = new TElSSHKey();
            key.GenerateEdDSA(12);
            TElSSHClient client;
            TElSSHTunnelConnection channel;
            Assert.Equal("ran hello", Run("", key, out client, out channel));
        }

        [Fact]
        public void SimpleClientRefusesHostKeyWithoutValidationHandler()
        {
            int port;
            var serverThread = StartServer(null, out port);
            var c = new SBSimpleSSH.TElSimpleSSHClient { Address = "127.0.0.1", Port = port, Username = "user", Password = "secret", Command = "hello" };
            OpenBehindLicenceCheck(c.FClient, c.Open);
            while (c.DoMessageLoop(false)) { }
            Assert.Equal(SBSSHConstants.__Global.ERROR_SSH_ONKEYVALIDATE_NOT_ASSIGNED, c.FErrorCode);
            Assert.False(c.Active);
            c.Close();
            serverThread.Join(20000);
        }

        // SFTP v3 open flags (pflags).
        const int Read = 1, Write = 2, Create = 8, Truncate = 16;

        [Fact]
        public void SftpClientWritesAndReadsBackAFile()
        {
            string root = Path.Combine(Path.GetTempPath(), "sftpcli" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(root);
            byte[] data = Enumerable.Range(0, 100000).Select(i => (byte)(i * 13)).ToArray();
            var tunnel = new TElSubsystemSSHTunnel { Subsystem = "sftp" };
            var sftp = new TElSftpClient { Tunnel = tunnel };
            try
            {
                using (var pair = new Pair("secret", null, tunnel, root))
                {
                    sftp.MessageLoop = pair.Step;
                    while (!sftp.Active && pair.Step()) { }
                    Assert.Equal(3, sftp.Version);
                    using (var w = new TElSftpStream(sftp, "/a.bin", Write | Create | Truncate))
                        w.Write(data, 0, data.Length);
                    var back = new byte[data.Length + 10];
                    int n;
                    using (var r = new TElSftpStream(sftp, "/a.bin", Read))
                    {
                        Assert.Equal(data.Length, r.Length);
                        n = r.Read(back, 0, back.Length);
                    }
                    Assert.Equal(data, back.Take(n).ToArray());
                    // Error path: a missing file gives the server's SSH_FX_NO_SUCH_FILE.
                    Assert.Throws<FileNotFoundException>(() => new TElSftpStream(sftp, "/missing.bin", Read));
                }
                Assert.Equal(data, File.ReadAllBytes(Path.Combine(root, "a.bin")));
            }
            finally
            {
                Directory.Delete(root, true);
            }
        }
    }
}
