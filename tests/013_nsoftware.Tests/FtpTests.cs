using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using FtpClient;
using nsoftware.GardeLia;
using Xunit;

public class FtpTests {
	// An FTP stand-in on 127.0.0.1: answers the control commands, opens a PASV data port for
	// LIST/RETR/STOR, and keeps what STOR received in files.
	static void Serve(Peer p, StreamReader r, Stream s, Dictionary<string, string> files) {
		Peer.Send(s, "220 ready\r\n");
		TcpListener data = null;
		for (string line; (line = p.ReadLine(r)) != null; ) {
			string verb = line.Split(' ')[0], arg = line.Length > verb.Length ? line.Substring(verb.Length + 1) : "";
			if (verb == "QUIT") { Peer.Send(s, "221 bye\r\n"); return; }
			if (verb == "USER") Peer.Send(s, "331 password\r\n");
			else if (verb == "SIZE") Peer.Send(s, files.ContainsKey(arg) ? "213 " + files[arg].Length + "\r\n" : "550 no file\r\n");
			else if (verb == "PASV") {
				data = new TcpListener(IPAddress.Loopback, 0);
				data.Start();
				int port = ((IPEndPoint) data.LocalEndpoint).Port;
				Peer.Send(s, "227 Entering Passive Mode (127,0,0,1," + port / 256 + "," + port % 256 + ")\r\n");
			} else if (verb == "RETR" && !files.ContainsKey(arg)) Peer.Send(s, "550 " + arg + ": no such file\r\n");
			else if (verb == "LIST" || verb == "RETR" || verb == "STOR") {
				Peer.Send(s, "150 opening data connection\r\n");
				using (TcpClient c = data.AcceptTcpClient()) {
					Stream d = c.GetStream();
					if (verb == "STOR") files[arg] = new StreamReader(d).ReadToEnd();
					else Peer.Send(d, verb == "RETR" ? files[arg] : "-rw-r--r-- 1 ftp ftp 5 Jan 01 10:00 a.txt\r\ndrwxr-xr-x 2 ftp ftp 0 Jan 01 10:00 sub\r\n");
				}
				data.Stop();
				Peer.Send(s, "226 done\r\n");
			} else Peer.Send(s, "230 ok\r\n");
		}
	}

	// An Ftp set up through its properties; the engine it built does the work (behind the licence check).
	static FtpSession EngineOf(Ftp ftp, Peer peer) {
		ftp.RemoteHost = "127.0.0.1"; ftp.RemotePort = peer.Port; ftp.User = "ann"; ftp.Password = "pw";
		ftp.SSLStartMode = (FtpSSLStartModes) 3;
		return (FtpSession) typeof(Ftp).GetField("myobj", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(ftp);
	}

	[Fact]
	public void List_get_and_put() {
		var files = new Dictionary<string, string> { { "a.txt", "hello" } };
		string local = Path.GetTempFileName();
		File.Delete(local);
		using (Peer peer = new Peer((p, r, s) => Serve(p, r, s, files))) {
			Ftp ftp = new Ftp();
			var names = new List<string>();
			ftp.OnDirList += (o, e) => names.Add(e.FileName);
			FtpSession engine = EngineOf(ftp, peer);
			engine.ListDetails();
			Assert.Equal(new[] { "a.txt", "sub" }, names);
			ftp.RemoteFile = "a.txt"; ftp.LocalFile = local;
			engine.DownloadFile();
			Assert.Equal("hello", File.ReadAllText(local));
			ftp.RemoteFile = "b.txt";
			engine.UploadFile();
			engine.Disconnect();
			peer.Dispose();
			Assert.Equal("hello", files["b.txt"]);
			Assert.Contains("USER ann\nPASS pw\n", peer.Seen.ToString());
		}
		File.Delete(local);
	}

	// With DirEntryFormat each listing line gives its own time, not the times of earlier lines.
	[Fact]
	public void A_dir_entry_format_gives_each_line_its_own_time() {
		using (Peer peer = new Peer((p, r, s) => Serve(p, r, s, new Dictionary<string, string>()))) {
			Ftp ftp = new Ftp();
			var times = new List<string>();
			ftp.OnDirList += (o, e) => times.Add(e.FileTime);
			FtpSession engine = EngineOf(ftp, peer);
			engine.Config("DirEntryFormat=perms links owner group filesize filetime filetime filetime filename");
			engine.ListDetails();
			engine.Disconnect();
			Assert.Equal(new[] { "Jan 01 10:00", "Jan 01 10:00" }, times);
		}
	}

	[Fact]
	public void A_missing_remote_file_is_a_protocol_error() {
		using (Peer peer = new Peer((p, r, s) => Serve(p, r, s, new Dictionary<string, string>()))) {
			Ftp ftp = new Ftp();
			FtpSession engine = EngineOf(ftp, peer);
			ftp.RemoteFile = "gone.txt"; ftp.LocalFile = Path.Combine(Path.GetTempPath(), "gone-" + peer.Port);
			EngineException2 ex = Assert.Throws<EngineException2>(() => engine.DownloadFile());
			Assert.Equal(141, ex.getCode());
			Assert.Contains("550 gone.txt", ex.Message);
			engine.Disconnect();
		}
	}
}
