using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using SBFTPSServer;
using Xunit;

// The FTP server unit's protocol engine TElFTPSServer (first commit) on a control and a data channel the test carries in
// memory, its file requests answered over a temporary root directory: login, PWD/CWD, PASV, STOR, LIST, RETR (QUIT closes the session, which only an opened one has); and a
// refused login (530). Open begins with the refusing licence check, so the test drives the steps DataAvailable runs after it.
public class FTPServerTests
{
    sealed class Session
    {
        public readonly TElFTPSServer S = new TElFTPSServer(null);
        readonly Queue<byte> cmdIn = new Queue<byte>();
        readonly StringBuilder replies = new StringBuilder();
        public readonly MemoryStream DataOut = new MemoryStream();
        public byte[] DataIn = new byte[0];
        public string Cwd = "/";
        Stream file;
        string[] listing;
        int listPos;

        public Session(string root)
        {
            string Full(string p) => Path.Combine(root, (p.StartsWith("/") ? p : Cwd.TrimEnd('/') + "/" + p).TrimStart('/'));
            S.MessageTable = new TElFTPSServerMessageTable();
            S.OnCmdReceive += (object o, ref byte[] b, int max, out int n) => { n = 0; while (n < max && cmdIn.Count > 0) b[n++] = cmdIn.Dequeue(); };
            S.OnCmdSend += (o, b) => replies.Append(Encoding.ASCII.GetString(b));
            S.OnDataReceive += (object o, ref byte[] b, int max, out int n) => { n = DataIn.Length; Array.Copy(DataIn, b, n); DataIn = new byte[0]; };
            S.OnDataSend += (o, b) => DataOut.Write(b, 0, b.Length);
            S.OnUsernameReceived += (object o, string u, ref bool allow, ref bool needsPassword) => allow = true;
            S.OnPasswordAuth += (object o, string u, string p, ref bool allow) => allow = u == "alice" && p == "secret";
            S.OnWorkingDirectoryRequest += (object o, ref string d, ref int ec) => { d = Cwd; ec = 0; };
            S.OnChangeDirectoryRequest += (object o, ref string d, ref int ec) => { bool ok = Directory.Exists(Full(d)); if (ok) Cwd = "/" + d.Trim('/'); ec = ok ? 0 : 103426; };
            S.OnPassiveModeRequest += (object o, ref string a, ref int p, ref bool ok) => { a = "127.0.0.1"; p = 50001; ok = true; };
            S.OnDataConnectionNeeded += (object o, ref TSBFTPSConnectionStatus st) => st = TSBFTPSConnectionStatus.fcsConnected;
            S.OnFileStoreRequest += (object o, string p, ref int ec) => { file = File.Create(Full(p)); ec = 0; };
            S.OnTransferDataAvailable += (o, b) => file.Write(b, 0, b.Length);
            S.OnFileRetrieveRequest += (object o, string p, ref int ec) => { bool ok = File.Exists(Full(p)); if (ok) file = File.OpenRead(Full(p)); ec = ok ? 0 : 103426; };
            S.OnTransferDataNeeded += (object o, ref byte[] b, int max, out int n) => n = file.Read(b, 0, max);
            S.OnTransferCompleted += o => { file?.Dispose(); file = null; };
            S.OnFileListRequest += (object o, ref string d, ref int ec) => { listing = Directory.GetFileSystemEntries(Full(d)); listPos = 0; ec = 0; };
            S.OnFileListItemRequest += (object o, TElFTPSServerFileInfo fi, ref int ec) =>
            {
                ec = listPos == listing.Length ? 1 : 0; if (ec != 0) return;
                var f = new FileInfo(listing[listPos++]);
                fi.Name = f.Name; fi.Size = f.Length; fi.ModificationDate = f.LastWriteTimeUtc; fi.FileType = TSBFTPSServerFileType.fstFile;
                fi.IncludedAttributes |= 1 | 4 | 8;
            };
        }

        // What DataAvailable does after Open: read, process, reply; then the transfer steps until it ends.
        public string Cmd(string line, byte[] upload = null)
        {
            foreach (byte b in Encoding.ASCII.GetBytes(line + "\r\n")) cmdIn.Enqueue(b);
            S.ReadCommandData(); S.ProcessCommandData(); S.SendReplyData();
            if (upload != null) { DataIn = upload; S.PerformTransfer(); S.CloseDataConnection(); }
            for (int i = 0; i < 100 && S.TransferInProgress; i++) { S.PerformTransfer(); S.SendReplyData(); }
            string r = replies.ToString(); replies.Clear();
            return r;
        }
    }

    [Fact]
    public void LoginUploadListAndDownloadOverRootDirectory()
    {
        string root = Path.Combine(Path.GetTempPath(), "ftpsrv" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(Path.Combine(root, "docs"));
        try
        {
            var c = new Session(root);
            Assert.StartsWith("331", c.Cmd("USER alice"));
            Assert.StartsWith("230", c.Cmd("PASS secret"));
            Assert.StartsWith("250", c.Cmd("CWD docs"));
            Assert.Contains("257 \"/docs\"", c.Cmd("PWD"));
            Assert.StartsWith("550", c.Cmd("CWD missing"));
            Assert.StartsWith("200", c.Cmd("TYPE I"));
            Assert.Contains("227 Entering Passive Mode (127,0,0,1,195,81)", c.Cmd("PASV"));
            byte[] content = Encoding.ASCII.GetBytes("hello over ftp\r\n");
            string stor = c.Cmd("STOR note.txt", content);
            Assert.Contains("226", stor);
            Assert.Equal(content, File.ReadAllBytes(Path.Combine(root, "docs", "note.txt")));

            c.Cmd("PASV");
            Assert.Contains("226", c.Cmd("LIST"));
            string list = Encoding.ASCII.GetString(c.DataOut.ToArray());
            Assert.Matches(@"-rwxrwxrwx .* 16 \w{3} .* note\.txt\r\n", list);

            c.DataOut.SetLength(0);
            c.Cmd("PASV");
            Assert.Contains("226", c.Cmd("RETR note.txt"));
            Assert.Equal(content, c.DataOut.ToArray());
            Assert.StartsWith("550", c.Cmd("RETR none.txt"));
        }
        finally { Directory.Delete(root, true); }
    }

    [Fact]
    public void WrongPasswordIsRefusedAndOpenStopsAtTheLicenceCheck()
    {
        var c = new Session(Path.GetTempPath());
        c.Cmd("USER alice");
        Assert.StartsWith("530", c.Cmd("PASS wrong"));
        Assert.StartsWith("530", c.Cmd("PWD"));
        Assert.Throws<SBBaseClasses.EElLicenseError>(() => c.S.Open());
    }

    // The FTPServer component's engine Core.FtpServerHost (made as the component makes it) listens on 127.0.0.1 and takes the
    // FTPClient engine's connection; the session's TElFTPSServer.Open stops at the refusing licence check, so no greeting
    // comes: the client's Connect fails and the component reports the session error. The component's Start refuses as well.
    [Fact]
    public void ServerEngineTakesTheClientUntilTheSessionLicenceCheck()
    {
        var component = new nsoftware.SecureBlackbox.FTPServer();
        var events = new System.Collections.Concurrent.ConcurrentQueue<string>();
        component.OnConnect += (o, e) => events.Enqueue("connect " + e.RemoteAddress);
        component.OnError += (o, e) => events.Enqueue("error " + e.Description);
        var host = new Core.FtpServerHost(component, new object());
        host.SetHost("127.0.0.1");
        host.SetPort(0);
        host.SetRootDirectory(Path.GetTempPath());
        host.StartServer();
        try
        {
            var client = new Core.SecureFtpClient(new nsoftware.SecureBlackbox.FTPClient(), new object());
            client.SetUsername("alice");
            client.SetPassword("secret");
            Assert.ThrowsAny<Exception>(() => client.Connect("127.0.0.1", host.FServer.BoundPort));
            for (int i = 0; i < 100 && events.Count < 2; i++) System.Threading.Thread.Sleep(50);
            Assert.Equal("connect 127.0.0.1", events.First());
            Assert.Contains(events, e => e.StartsWith("error") && e.Contains("licen"));
        }
        finally { host.StopServer(); }
        Assert.ThrowsAny<System.ComponentModel.LicenseException>(() => component.Start());
    }
}
