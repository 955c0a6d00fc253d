/*
 * Sends a message and fetches its receipt through the FtpEngine held in http, on top of the
 * As2SenderEngine base. The send path (l) asks the base for the message stream, writes the XC
 * header text and then the body into a temporary ".as3" file, and uploads that file to the given
 * remote name. T downloads a remote file into a temporary ".as3-mdn" file and stores its bytes as
 * the MDN receipt. Settings, connection properties and abort requests are handled here or passed
 * on to http. The engine's events are forwarded to the owner only when the owner is an Iug.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Web.Services;
using static ibe160C.Pb;

namespace ibe160C {
	internal sealed class IfK : As2SenderEngine, Pu, JS {
		private FtpEngine http = null;
		private Iug listener = null;
		/// <summary>
		/// When true, x returns without aborting the engine; ca resets it to false.
		/// </summary>
		private bool skipInterrupt = false;
		/// <summary>
		/// Turns on the start, progress and end transfer events in l, and the length lookup those
		/// events use.
		/// </summary>
		private bool calculatePercentDone = false;
		/// <summary>
		/// Chooses whether l logs on before the temporary file is written or after it is written,
		/// just before the upload.
		/// </summary>
		private bool logonAfterProcessing = false;
		/// <summary>
		/// The base receives a new Ift as its JS handler, while the engine receives this, so the
		/// engine's SSL callbacks reach the listener. Setup failures are swallowed so construction
		/// still succeeds. If owner is not an Iug, listener stays null and every Fire method does
		/// nothing.
		/// </summary>
		public IfK(object owner, object context) : base(new Ift(), context) {
			base.SetAS2Version("1.0");
			http=new FtpEngine(this, context);
			try {
				http.SetTransferMode(2);
				http.SetSSLStartMode(3);
				// This runs after http is assigned, because the SetTimeout override skips the
				// engine while http is null.
				SetTimeout(((Jt)this).GetTimeout());
			}
			catch(System.Exception) {
			}
			if(owner is Iug) {
				listener=(Iug)owner;
			}
		}

		/// <summary>
		/// For each named setting, a write (r() false) stores the value and returns "", and a read
		/// returns the current value as text. LogOptions and LogDebug go to the base and always
		/// return "". Any other name is handled by http.cs.
		/// </summary>
		protected internal override string cs(qz setting) {
			if(setting.w("LogFilename")) {
				if(!setting.r()) {
					this.SetLogFilename(setting.U());
					return "";
				}
				return GetLogFilename();
			}
			if(setting.w("CalculateProcessingPercentDone")) {
				if(!setting.r()) {
					calculatePercentDone=setting.x();
					return "";
				}
				// Concatenating a bool gives "True" or "False", the same form as the
				// LogonAfterProcessing branch below.
				return "" + calculatePercentDone;
			}
			if(setting.w("LogonAfterProcessing")) {
				if(!setting.r()) {
					logonAfterProcessing=setting.x();
					return "";
				}
				return logonAfterProcessing ? "True" : "False";
			}
			if(setting.w("Timeout")) {
				if(!setting.r()) {
					http.SetTimeout(setting.m());
					return "";
				}
				return "" + http.GetTimeout();
			}
			if(setting.w("MaskSensitive")) {
				if(!setting.r()) {
					http.TQ(setting.x());
					return "";
				}
				return "" + http.vY();
			}
			if(setting.w("LogOptions")) {
				base.cs(setting);
				return "";
			}
			if(setting.w("LogDebug")) {
				base.cs(setting);
				return "";
			}
			return http.cs(setting);
		}

		/// <summary>
		/// The header-name fields are set before base.Qh runs, so any use of them inside base.Qh
		/// gets the AS3 names.
		/// </summary>
		protected internal override void Qh() {
			z="AS3-From";
			XT="AS3-To";
			XX="AS3-Version";
			base.Qh();
		}

		/// <summary>
		/// An empty name throws 901. The method logs on only if the engine is not already logged
		/// on. The whole downloaded file is read into one array sized from the file length. A read
		/// failure becomes error 902.
		/// </summary>
		public void T(string fileName) {
			if(fileName.Equals("")) {
				throw new EdiEngineException(901, "You must specify a filename.");
			}
			http.SetRemoteFile(fileName);
			if(http.of() == false) {
				http.Logon();
			}
			if(cpz.m() == false) {
				if(cpz.A() == false) {
					cpz.v();
				}
			}
			else {
				cpz.w();
			}
			string tempFile=cpz.v(".as3-mdn");
			http.SetLocalFile(tempFile);
			http.Download();
			byte[] content=null;
			FileInputStream reader=null;
			try {
				FilePath file= new FilePath(tempFile);
				reader=new FileInputStream(file);
				content=new byte[(int) file.b()];
				reader.k(content, 0, content.Length);
				// The temporary file is kept when cpz.A() is true and deleted otherwise.
				if(cpz.A()) {
				}
				else {
					new FilePath(tempFile).P();
				}
			}
			catch(System.IO.IOException) {
				throw new EdiEngineException(902, "Could not read temporary file.");
			}
			finally {
				try {
					if(reader != null) {
						reader.EV();
					}
				}
				catch(System.IO.IOException) {
				}
			}
			this.SetMDNReceipt(new Ilx("", content, false));
		}

		/// <summary>
		/// An empty remote name throws 903. Any EdiEngineException raised here is logged and then
		/// rethrown.
		/// </summary>
		public void l(string remoteFile) {
			if(remoteFile.Equals("")) {
				throw new EdiEngineException(903, "You must specify the remote filename.");
			}
			EngineStream message=null;
			try {
				message=dy();
				// Appends CRLF until the header text ends in a blank line, so the body starts
				// after it. For example, "A: b" takes two passes to become "A: b\r\n\r\n".
				while(XC.EndsWith("\r\n\r\n") == false) {
					XC+="\r\n";
				}
				// A value of -1 means the length is unknown, and percent then stays -1 in every
				// progress event.
				long totalLength=-1;
				if(calculatePercentDone) {
					try {
						// Uses the size of the file at cph.P() when cph.j() is null and that path
						// is not empty, and otherwise uses message.EQ(). An IOException falls back
						// to -1.
						if(cph.j() == null && cph.P() != null && cph.P().Length > 0) {
							totalLength=new FilePath(cph.P()).b();
						}
						else {
							totalLength=message.EQ();
						}
					}
					catch(System.IO.IOException) {
						totalLength=-1;
					}
				}
				if(http.of() == false && !logonAfterProcessing) {
					this.P();
				}
				string tempFile=cpz.v(".as3");
				try {
					FileOutputStream writer= new FileOutputStream(tempFile);
					writer.cz(Dy(XC));
					byte[] buffer=new byte[65536];
					int read=0;
					long processed=0;
					if(calculatePercentDone) FireStartTransfer(0);
					while((read=message.k(buffer, 0, buffer.Length)) > 0) {
						if(calculatePercentDone) {
							processed+=read;
							int percent=-1;
							if(totalLength > 0) {
								// The multiplication is done in long. For example, 32768 processed
								// of 65536 gives 50. The result is capped at 100 when the stream
								// is longer than the estimate.
								percent= (int) (processed * 100 / totalLength);
								if(percent > 100) percent=100;
							}
							FireTransfer(0, processed, percent, Dy("Processing Message"));
						}
						writer.Q(buffer, 0, read);
					}
					writer.EV();
					if(calculatePercentDone) FireEndTransfer(0);
					if(X == null) {
						X=cqn.S();
					}
					// message is nulled after closing so the finally block does not close it a
					// second time.
					message.EV();
					message=null;
				}
				catch(System.IO.IOException) {
					// A failure while writing the temporary file becomes error 904.
					throw new EdiEngineException(904, "Could not write temporary file.");
				}
				if(http.of() == false && logonAfterProcessing) {
					this.P();
				}
				http.SetLocalFile(tempFile);
				http.SetRemoteFile(remoteFile);
				http.Upload();
				// As in T, the temporary file is kept only when cpz.A() is true.
				if(cpz.A()) {
				}
				else {
					new FilePath(tempFile).P();
				}
			}
			catch(EdiEngineException ex) {
				// Adds the error text to base.W, and also to the .log and .err files when the
				// matching base flags are set.
				base.W=base.W + "[AS3Sender] ERROR: " + ex.w() + "\r\n";
				if(G(As2SenderEngine.cpt)) cpz.e(".log", "\r\n\r\nFAILURE: " + ex.w());
				if(G(As2SenderEngine.L)) cpz.e(".err", "FAILURE: " + ex.w());
				throw ex;
			}
			finally {
				// Closes the stream only if it is still open, for example after an exception, and
				// ignores a failure to close it.
				if(message != null) {
					try {
						message.EV();
					}
					catch(System.IO.IOException) {
					}
				}
			}
		}

		public void U(string value) {
			base.SetAS2Version(value);
		}

		public string T() {
			return base.GetAS2Version();
		}

		public void x(string value) {
			base.SetAS2From(value);
		}

		public void C(string value) {
			this.SetAS2To(value);
		}

		/// <summary>
		/// With no listener, the event is dropped.
		/// </summary>
		public void FireConnectionStatus(string host, int statusCode, string description) {
			if(listener != null) {
				listener.FireConnectionStatus(host, statusCode, description);
			}
		}

		public override void FireError(int errorCode, string description) {
			if(listener != null) {
				listener.FireError(errorCode, description);
			}
		}

		public string G() {
			return base.GetAS2From();
		}

		public string v() {
			return GetAS2To();
		}

		public void e(string value) {
			http.@in(value);
		}

		public long r(string remoteFile) {
			http.SetRemoteFile(remoteFile);
			return http.GetFileSize();
		}

		public string S(string remoteFile) {
			http.SetRemoteFile(remoteFile);
			return http.GetFileTime();
		}

		public string l() {
			return http.GetLastReply();
		}

		public string m() {
			return http.GetRemotePath();
		}

		public void K(string value) {
			http.SetRemotePath(value);
		}

		/// <summary>
		/// Resets the base and creates a new engine from adf, so host, user, passive and
		/// certificate settings made on the old engine are lost. The listener is kept.
		/// </summary>
		public override void ca() {
			base.ca();
			base.SetAS2Version("1.0");
			skipInterrupt=false;
			http=new FtpEngine(this, adf);
			try {
				http.SetTransferMode(2);
				http.SetSSLStartMode(3);
				SetTimeout(((Jt)this).GetTimeout());
			}
			catch(System.Exception) {
			}
		}

		public void x() {
			if(skipInterrupt) {
				return ;
			}
			http.Abort();
		}

		public void m(string value) {
			http.DeleteFile(value);
		}

		public void F(string remoteFile) {
			http.SetRemoteFile(remoteFile);
			http.ListDirectory();
		}

		public void TD(string remoteFile) {
			http.SetRemoteFile(remoteFile);
			http.ListDirectoryLong();
		}

		public void P() {
			http.Logon();
		}

		public void S() {
			http.Logoff();
		}

		public bool o() {
			return http.of();
		}

		public void TT(bool value) {
			http.@is(value);
		}

		public string H() {
			return http.GetUser();
		}

		public void TB(string value) {
			http.SetUser(value);
		}

		public string n() {
			return http.GetPassword();
		}

		public void Tl(string value) {
			http.SetPassword(value);
		}

		public string i() {
			return ((TcpClientEngineBase) http).GetRemoteHost();
		}

		public void TU(string value) {
			http.SetRemoteHost(value);
		}

		public int F() {
			return http.GetRemotePort();
		}

		public void TY(int value) {
			http.SetRemotePort(value);
		}

		public int w() {
			return http.GetTimeout();
		}

		public override void SetTimeout(int timeout) {
			if(http != null) {
				http.SetTimeout(timeout);
			}
		}

		/// <summary>
		/// Passes the flag to both the base and the engine.
		/// </summary>
		public override void a(bool value) {
			base.a(value);
			if(http != null) {
				http.a(value);
			}
		}

		public void FireDirList(string entry, string fileName, bool isDir, long fileSize, string fileTime) {
			if(listener != null) {
				listener.FireDirList(entry, fileName, isDir, fileSize, fileTime);
			}
		}

		public void FireEndTransfer(int direction) {
			if(listener != null) {
				listener.FireEndTransfer(direction);
			}
		}

		public void FirePITrail(int direction, string message) {
			if(listener != null) {
				listener.FirePITrail(direction, message);
			}
		}

		public void FireStartTransfer(int direction) {
			if(listener != null) {
				listener.FireStartTransfer(direction);
			}
		}

		public void FireTransfer(int direction, long bytesTransferred, int percentDone, byte[] text) {
			if(listener != null) {
				listener.FireTransfer(direction, bytesTransferred, percentDone, text);
			}
		}

		public void FireSSLStatus(string message) {
			if(listener != null) {
				listener.FireSSLStatus(message);
			}
		}

		public void FireSSLServerAuthentication(byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept) {
			if(listener != null) {
				listener.FireSSLServerAuthentication(certEncoded, certSubject, certIssuer, status, accept);
			}
		}

		public void Tx(FirewallSettings value) {
			if(http != null) {
				http.Bx(value);
			}
		}

		public FirewallSettings j() {
			// Returns null when no engine exists.
			return http != null ? ((TcpClientEngineBase) http).oo() : (FirewallSettings) null;
		}

		public void TI(bool value) {
			if(http != null) {
				http.SetPassive(value);
			}
		}

		public bool r() {
			return http.IsPassive();
		}

		public void TQ(CertificateObject value) {
			http.Tm(value);
		}

		public CertificateObject kT() {
			return http.vm();
		}

		public void TV(CertificateObject value) {
			http.cR(value);
		}

		public CertificateObject kG() {
			return http.cW();
		}

		public int kv() {
			return http.GetSSLStartMode();
		}

		public void TC(int value) {
			http.SetSSLStartMode(value);
		}
	}
}
