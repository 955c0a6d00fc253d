using System;
using System.IO;
using System.Linq;
using nsoftware.SecureBlackbox;
using SBSSHKeyStorage;
using Xunit;

// SFTP client on 127.0.0.1: the SFTPClient engine (Core.SftpComponent over the written TElSimpleSFTPClient, the first-commit
// TElSSHClient and TElSftpClient), made as the component makes it with the component as its event sink, against the
// SFTPServer engine (Core.SftpServerComponent). The component's own Connect stops at the refusing licence check, and the
// engine's Connect at TElSSHClient.Open's; the test does Open's steps behind that check.
public class SFTPClientTests
{
    [Fact]
    public void EngineUploadsListsAndDownloadsAFile()
    {
        string root = Path.Combine(Path.GetTempPath(), "sftpcl" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(root);
        var server = new Core.SftpServerComponent(new SFTPServer(), new object());
        var hostKey = new TElSSHKey();
        hostKey.GenerateEdDSA(12);
        var key = new Core.SshKey();
        key.AssignKey(hostKey);
        server.GetOptions().Add(key);
        server.GetCurrentUsers().Add(new Core.UserAccount2("user", false, "secret", 0, 0, "", null));
        server.SetHost("127.0.0.1");
        server.SetPort(0);
        server.SetSftpBaseDir(root);
        server.Start();
        var component = new SFTPClient();
        string entries = "";
        component.OnUnknownKeyReceived += (s, e) => e.Action = 1;
        component.OnListEntry += (s, e) => entries += e.FileName + ";";
        Assert.Throws<System.ComponentModel.LicenseException>(() => component.Connect("127.0.0.1", server.GetBoundPort()));
        var engine = new Core.SftpComponent(component, new object());
        byte[] data = Enumerable.Range(0, 300000).Select(i => (byte)(i * 11)).ToArray();
        try
        {
            engine.SetUsername("user");
            engine.SetPassword("secret");
            // TElSimpleSFTPClient.Open connects the socket and prepares the "sftp" channel, then stops at TElSSHClient.Open's
            // licence check; behind it: TElSSHClient.Open's resets, the session, and Connect's absolute path.
            var ex = Assert.ThrowsAny<Exception>(() => engine.Connect("127.0.0.1", server.GetBoundPort()));
            Assert.IsType<SBBaseClasses.EElLicenseError>(ex.InnerException ?? ex);
            var ssh = engine.FClient.FClient;
            ssh.FInBufferIndex = 0;
            ssh.FInBufferNeeded = 255;
            ssh.FClientState = SBSSHClient.TSSHClientState.csBefore;
            ssh.SetDefaultCipherPreferences();
            engine.FClient.OpenSession();
            engine.CurrentDirectory = engine.FClient.RequestAbsolutePath(".");
            Assert.True(engine.IsConnected());

            engine.MakeDir("docs");
            engine.ChangeDir("docs");
            // An interrupted upload (the first 100000 bytes), then resumed (transfer mode 3, ftmResume) from the remote size:
            // the source's first 100000 bytes (zeroed here) are not sent again.
            engine.UploadBytes(data.Take(100000).ToArray(), "a.bin");
            engine.SetTransferMode(3);
            var rest = data.ToArray();
            Array.Clear(rest, 0, 100000);
            engine.UploadBytes(rest, "a.bin");
            Assert.Equal("a.bin", engine.ListDir(true, false));
            Assert.Equal("a.bin;", entries);
            Assert.Equal(data.Length, engine.GetFileSize("/docs/a.bin"));
            Assert.Equal(data, engine.DownloadBytes("a.bin"));
            // Error path: a missing file gives the server's SSH_FX_NO_SUCH_FILE.
            Assert.False(engine.FileExists("missing.bin"));
            var missing = Assert.ThrowsAny<Exception>(() => engine.DownloadBytes("missing.bin"));
            Assert.Contains("No such file", missing.ToString());
            Assert.Equal(data, File.ReadAllBytes(Path.Combine(root, "docs", "a.bin")));
            engine.RenameFile("a.bin", "b.bin");
            string local = Path.Combine(root, "local");
            engine.DownloadFiles("/docs/*.bin", local, false, 0);
            Assert.Equal(data, File.ReadAllBytes(Path.Combine(local, "b.bin")));
            engine.DeleteFiles("/docs", "*.bin", false, false, 0);
            Assert.Equal("", engine.ListDir(true, false));
            engine.Disconnect();
            Assert.False(engine.IsConnected());
        }
        finally
        {
            server.Stop();
            Directory.Delete(root, true);
        }
    }
}
