using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using nsoftware.SecureBlackbox;
using Renci.SshNet;
using Renci.SshNet.Common;
using SBSSHKeyStorage;
using Xunit;

// SFTP server on 127.0.0.1: the SFTPServer engine (Core.SftpServerComponent over the simple SSH server, the first-commit
// TElSSHServer and the written SFTP v3 subsystem), made as the component makes it, with the component as its event sink
// (the component's own Start stops at the refusing licence check); the peer is SSH.NET's SftpClient. Files live under the
// server's base directory, which the test makes.
public class SFTPServerTests
{
    [Fact]
    public void ClientUploadsListsAndDownloadsUnderBaseDir()
    {
        string root = Path.Combine(Path.GetTempPath(), "sftpsrv" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(root);
        var component = new SFTPServer();
        var events = new ConcurrentQueue<string>();
        component.OnAuthSucceeded += (s, e) => events.Enqueue("auth " + e.Username);
        component.OnBeforeUploadFile += (s, e) => events.Enqueue("upload " + e.Path);
        component.OnAfterCreateDirectory += (s, e) => events.Enqueue("mkdir " + e.Path + " " + e.OperationStatus);
        Assert.Throws<System.ComponentModel.LicenseException>(() => component.Start());
        var engine = new Core.SftpServerComponent(component, new object());
        var hostKey = new TElSSHKey();
        hostKey.GenerateEdDSA(12);
        var key = new Core.SshKey();
        key.AssignKey(hostKey);
        engine.GetOptions().Add(key);
        engine.GetCurrentUsers().Add(new Core.UserAccount2("user", false, "secret", 0, 0, "", null));
        engine.SetHost("127.0.0.1");
        engine.SetPort(0);
        engine.SetSftpBaseDir(root);
        engine.Start();
        byte[] data = Enumerable.Range(0, 100000).Select(i => (byte)(i * 7)).ToArray();
        try
        {
            var info = new ConnectionInfo("127.0.0.1", engine.GetBoundPort(), "user", new PasswordAuthenticationMethod("user", "secret")) { Timeout = TimeSpan.FromSeconds(20) };
            using (var client = new SftpClient(info))
            {
                client.HostKeyReceived += (s, e) => e.CanTrust = true;
                client.Connect();
                client.CreateDirectory("/docs");
                client.UploadFile(new MemoryStream(data), "/docs/a.bin");
                var entry = client.ListDirectory("/docs").Single(f => f.Name == "a.bin");
                Assert.Equal(data.Length, entry.Length);
                var back = new MemoryStream();
                client.DownloadFile("docs/a.bin", back);
                Assert.Equal(data, back.ToArray());
                // Error path: a missing file gives SSH_FX_NO_SUCH_FILE.
                Assert.Throws<SftpPathNotFoundException>(() => client.DownloadFile("/docs/missing.bin", new MemoryStream()));
                Assert.StartsWith("1 127.0.0.1:", engine.ListClients());
                client.Disconnect();
            }
            Assert.Equal(data, File.ReadAllBytes(Path.Combine(root, "docs", "a.bin")));
            Assert.Equal(new[] { "auth user", "mkdir /docs 1", "upload /docs/a.bin" }, events);
        }
        finally
        {
            engine.Stop();
            Directory.Delete(root, true);
        }
    }
}
