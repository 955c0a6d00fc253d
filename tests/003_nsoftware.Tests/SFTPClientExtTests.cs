using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using nsoftware.SecureBlackbox;
using SBSSHKeyStorage;
using SBSSHServer;
using Xunit;

// The SFTPClient engine's SSH command, multi-file upload by a local mask and symbolic link, against TElSSHServer on
// 127.0.0.1 ("exec" answers "ran " + command; the "sftp" subsystem is the project's TElSFTPServer, which speaks SFTP v3
// without SYMLINK/READLINK/EXTENDED). The engine's Connect stops at TElSSHClient.Open's licence check; the test does
// Open's steps behind it, as SFTPClientTests does.
public class SFTPClientExtTests
{
    [Fact]
    public void EngineRunsCommandAndUploadsByLocalMask()
    {
        string root = Path.Combine(Path.GetTempPath(), "sftpext" + Guid.NewGuid().ToString("N")), local = Path.Combine(root, "local");
        Directory.CreateDirectory(local);
        File.WriteAllText(Path.Combine(local, "a.txt"), "A");
        File.WriteAllText(Path.Combine(local, "b.bin"), "B");
        var hostKey = new TElSSHKey();
        hostKey.GenerateEdDSA(12);
        var srv = new TElSSHServer { KeyStorage = new TElSSHCustomKeyStorage() };
        srv.KeyStorage.Add(hostKey);
        srv.OnAuthPassword = (object s, string user, string pass, ref bool accept, ref bool change) => accept = pass == "secret";
        srv.OnOpenCommand = (s, conn, command) => { conn.SendData(Encoding.UTF8.GetBytes("ran " + command)); conn.Close(true); };
        srv.OnOpenSubsystem = (s, conn, name) =>
        {
            var sftp = new SBSftpServer.TElSFTPServer(conn) { BaseDir = root };
            conn.OnData = (s2, data) => sftp.DataReceived(data);
        };
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        var serverThread = new Thread(() =>
        {
            using (var peer = listener.AcceptSocket())
            {
                listener.Stop();
                bool closed = false;
                srv.OnSend = (s, buf) => { try { peer.Send(buf); } catch (SocketException) { closed = true; } };
                srv.OnReceive = (object s, ref byte[] buf, int max, out int written) =>
                {
                    try { written = peer.Receive(buf, 0, max, SocketFlags.None); } catch (SocketException) { written = 0; }
                    closed = written == 0;
                };
                srv.Open();
                while (!closed)
                    srv.DataAvailable();
            }
        }) { IsBackground = true };
        serverThread.Start();
        var component = new SFTPClient();
        component.OnUnknownKeyReceived += (s, e) => e.Action = 1;
        var engine = new Core.SftpComponent(component, new object());
        try
        {
            engine.SetUsername("user");
            engine.SetPassword("secret");
            var ex = Assert.ThrowsAny<Exception>(() => engine.Connect("127.0.0.1", ((IPEndPoint)listener.LocalEndpoint).Port));
            Assert.IsType<SBBaseClasses.EElLicenseError>(ex.InnerException ?? ex);
            var ssh = engine.FClient.FClient;
            ssh.FInBufferIndex = 0;
            ssh.FInBufferNeeded = 255;
            ssh.FClientState = SBSSHClient.TSSHClientState.csBefore;
            ssh.SetDefaultCipherPreferences();
            engine.FClient.OpenSession();
            engine.CurrentDirectory = engine.FClient.RequestAbsolutePath(".");

            Assert.Equal("ran hello", Encoding.UTF8.GetString(engine.ExecuteSSHCommand("hello")));
            // The local mask is split at the local path separator (it was split at '\', so nothing matched here).
            engine.UploadFiles(Path.Combine(local, "*.txt"), "/", false, 0);
            Assert.True(File.Exists(Path.Combine(root, "a.txt")));
            Assert.False(File.Exists(Path.Combine(root, "b.bin")));
            Assert.True(engine.IsConnected());
            // Error path: the SYMLINK request reaches the server, which refuses it (SSH_FX_OP_UNSUPPORTED).
            var refused = Assert.ThrowsAny<Exception>(() => engine.CreateLink("l.txt", "a.txt", false));
            Assert.Contains("Operation unsupported", refused.ToString());
            engine.Disconnect();
        }
        finally
        {
            serverThread.Join(20000);
            Directory.Delete(root, true);
        }
    }
}
