using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using ibe160C;
using Microsoft.DevTunnels.Ssh;
using Microsoft.DevTunnels.Ssh.Algorithms;
using Microsoft.DevTunnels.Ssh.Events;
using Microsoft.DevTunnels.Ssh.Tcp;
using Xunit;

// Drives Sftp's engine SftpEngine (what the component creates) against an SSH server on 127.0.0.1
// (the served DevTunnels SSH library) whose "sftp" subsystem is a small SFTP v3 peer over a folder.
public class SftpTests {
    // An RSA host key whose public key blob is named ssh-rsa (RFC 8332) whatever signature algorithm is agreed.
    private sealed class HostKey : Rsa.KeyPair, IKeyPair {
        public HostKey() : base(2048) { }
        Microsoft.DevTunnels.Ssh.Buffer IKeyPair.GetPublicKeyBytes(string algorithmName) { return base.GetPublicKeyBytes("ssh-rsa"); }
    }

    // The component's part in the test: it accepts the server's host key, as an application does in OnSSHServerAuthentication.
    private sealed class Owner : rg {
        public void FireSSHServerAuthentication(byte[] hostKey, string fingerprint, string keyAlgorithm, string certSubject, string certIssuer, string status, bool[] accept) { accept[0] = true; }
        public void FireSSHStatus(string message) { }
    }

    private static int Server(string root) {
        var free = new TcpListener(IPAddress.Loopback, 0);
        free.Start();
        int port = ((IPEndPoint)free.LocalEndpoint).Port;
        free.Stop();
        var server = new SshServer(new SshSessionConfiguration(), new System.Diagnostics.TraceSource("ssh"));
        server.Credentials = new SshServerCredentials(new HostKey());
        server.SessionAuthenticating += (s, e) => {
            if (e.AuthenticationType == SshAuthenticationType.ClientPassword && e.Username == "edi" && e.Password == "secret")
                e.AuthenticationTask = Task.FromResult(new System.Security.Claims.ClaimsPrincipal());
        };
        server.ChannelOpening += (s, e) => e.Channel.Request += (s2, r) => {
            r.IsAuthorized = r.RequestType == "subsystem";
            if (r.IsAuthorized) Task.Run(() => Sftp(new SshStream(e.Channel), root));
        };
        server.AcceptSessionsAsync(port, IPAddress.Loopback);
        return port;
    }

    private static byte[] Read(Stream s, int count) {
        var data = new byte[count];
        for (int read = 0; read < count;) { int n = s.Read(data, read, count - read); if (n <= 0) throw new EndOfStreamException(); read += n; }
        return data;
    }

    private static uint U32(byte[] b, ref int at) { uint v = (uint)(b[at] << 24 | b[at + 1] << 16 | b[at + 2] << 8 | b[at + 3]); at += 4; return v; }
    private static byte[] Bytes(byte[] b, ref int at) { int n = (int)U32(b, ref at); var v = new byte[n]; Array.Copy(b, at, v, 0, n); at += n; return v; }
    private static string Text(byte[] b, ref int at) { return Encoding.UTF8.GetString(Bytes(b, ref at)); }

    private sealed class Packet : MemoryStream {
        public Packet(byte type, uint id) { WriteByte(type); if (type != 2) U32(id); }
        public Packet U32(uint v) { Write(new[] { (byte)(v >> 24), (byte)(v >> 16), (byte)(v >> 8), (byte)v }, 0, 4); return this; }
        public Packet Bytes(byte[] v) { U32((uint)v.Length); Write(v, 0, v.Length); return this; }
        public Packet Text(string v) { return Bytes(Encoding.UTF8.GetBytes(v)); }
        public Packet Attributes(long size, bool dir) { U32(5); U32((uint)(size >> 32)); U32((uint)size); return U32(dir ? 0x41EDu : 0x81A4u); }
        public void Send(Stream s) { byte[] body = ToArray(); var head = new Packet(2, 0); head.SetLength(0); head.U32((uint)body.Length); s.Write(head.ToArray(), 0, 4); s.Write(body, 0, body.Length); s.Flush(); }
    }

    // SFTP v3 (draft-ietf-secsh-filexfer-02): init, realpath, open/read/write/close, stat, opendir/readdir.
    private static void Sftp(Stream s, string root) {
        var handles = new System.Collections.Generic.Dictionary<string, object>();
        try {
            while (true) {
                int at = 0;
                byte[] p = Read(s, (int)U32(Read(s, 4), ref at));
                at = 1;
                if (p[0] == 1) { new Packet(2, 0).U32(3).Send(s); continue; }
                uint id = U32(p, ref at);
                Func<int, string, Packet> status = (code, text) => new Packet(101, id).U32((uint)code).Text(text).Text("");
                switch (p[0]) {
                    case 16: new Packet(104, id).U32(1).Text("/").Text("/").Attributes(0, true).Send(s); break;
                    case 3: {
                        string path = Path.Combine(root, Text(p, ref at).TrimStart('/'));
                        uint flags = U32(p, ref at);
                        if ((flags & 8) == 0 && !File.Exists(path)) { status(2, "No such file").Send(s); break; }
                        string handle = "h" + handles.Count;
                        handles[handle] = new FileStream(path, (flags & 16) != 0 ? FileMode.Create : FileMode.OpenOrCreate, (flags & 2) != 0 ? FileAccess.ReadWrite : FileAccess.Read);
                        new Packet(102, id).Text(handle).Send(s);
                        break;
                    }
                    case 5: case 6: {
                        var f = (FileStream)handles[Text(p, ref at)];
                        f.Position = (long)U32(p, ref at) << 32 | U32(p, ref at);
                        if (p[0] == 6) { byte[] data = Bytes(p, ref at); f.Write(data, 0, data.Length); status(0, "").Send(s); break; }
                        var block = new byte[Math.Min(U32(p, ref at), 65536)];
                        int n = f.Read(block, 0, block.Length);
                        if (n == 0) status(1, "EOF").Send(s); else new Packet(103, id).Bytes(Read(new MemoryStream(block), n)).Send(s);
                        break;
                    }
                    case 4: { string h = Text(p, ref at); (handles[h] as IDisposable)?.Dispose(); handles.Remove(h); status(0, "").Send(s); break; }
                    case 8: new Packet(105, id).Attributes(((FileStream)handles[Text(p, ref at)]).Length, false).Send(s); break;
                    case 7: case 17: {
                        string path = Path.Combine(root, Text(p, ref at).TrimStart('/'));
                        if (Directory.Exists(path)) new Packet(105, id).Attributes(0, true).Send(s);
                        else if (File.Exists(path)) new Packet(105, id).Attributes(new FileInfo(path).Length, false).Send(s);
                        else status(2, "No such file").Send(s);
                        break;
                    }
                    case 11: { string h = "d" + handles.Count; handles[h] = Directory.GetFiles(Path.Combine(root, Text(p, ref at).TrimStart('/'))); new Packet(102, id).Text(h).Send(s); break; }
                    case 12: {
                        string h = Text(p, ref at);
                        var files = handles[h] as string[];
                        if (files == null) { status(1, "EOF").Send(s); break; }
                        handles[h] = "listed";
                        var names = new Packet(104, id).U32((uint)files.Length);
                        foreach (string f in files) names.Text(Path.GetFileName(f)).Text("-rw-r--r-- 1 edi edi " + Path.GetFileName(f)).Attributes(new FileInfo(f).Length, false);
                        names.Send(s);
                        break;
                    }
                    default: status(8, "Unsupported").Send(s); break;
                }
            }
        } catch (Exception) { s.Dispose(); }
    }

    private static SftpEngine Engine(string root) {
        var engine = new SftpEngine(new Owner(), new object());
        ((rf)engine).v("edi");
        engine.d("secret");
        engine.A("127.0.0.1", Server(root));
        return engine;
    }

    [Fact]
    public void UploadsAFileAndListsTheFolder() {
        string root = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "sftp-" + Guid.NewGuid())).FullName;
        string local = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".edi");
        File.WriteAllText(local, "ISA*00*          *00*~IEA*1*000000001~");
        var engine = Engine(root);
        engine.SetLocalFile(local);
        engine.SetRemoteFile("order.edi");
        engine.Upload();
        Assert.Equal("ISA*00*          *00*~IEA*1*000000001~", File.ReadAllText(Path.Combine(root, "order.edi")));
        engine.SetRemoteFile("");
        engine.ListDirectory();
        Assert.EndsWith(" order.edi", (string)Assert.Single(engine.GetDirList()));
        ((rf)engine).kk();
        Assert.False(engine.of());
    }

    [Fact]
    public void DownloadingAMissingFileIsAnError() {
        var engine = Engine(Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "sftp-" + Guid.NewGuid())).FullName);
        engine.SetLocalFile(Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".edi"));
        engine.SetRemoteFile("missing.edi");
        Assert.Equal(1120, Assert.Throws<EdiEngineException>(() => engine.Download()).U());
    }
}
