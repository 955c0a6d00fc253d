/*
 * Wraps a third-party SMTP client so an owning TTF component can connect, authenticate, send mail
 * and watch the exchange through events. Connecting creates and configures a fresh TElSMTPClient
 * from the stored settings, opens it, and logs in when a user name is set; disconnecting closes it
 * and drops it again. The Send* methods need a live client and pass it a file, a stream, a byte
 * buffer, or a message serialized by TNK. While a session is open, the Sent and Received handlers
 * use the shared lastCommand, sendingData and replyReceived fields to tell commands apart from
 * message data before raising owner events. Settings can also be read and written by name through
 * Cv and G.
 */
namespace sbx200d {

using System;
using System.IO;

	
	/// <summary>
	/// SMTP client component.
	/// </summary>
	public class TTV : Zx {
		
		/// <summary>
		/// Null unless the constructor's first argument is a TTF; every event forward checks it and
		/// does nothing when it is null.
		/// </summary>
		protected TTF owner;
		protected string domain;
		/// <summary>
		/// Last command line sent, without its trailing CRLF; it is passed along with each reply
		/// and data event.
		/// </summary>
		protected string lastCommand;
		/// <summary>
		/// True from a DATA or BDAT command until the second reply after it; while set, outgoing
		/// bytes are reported as message data, not as commands.
		/// </summary>
		protected bool sendingData;
		protected bool replyReceived;
		protected TNP message;
		protected string password;
		protected TTR recipients;
		protected string username;
		protected string authentications;
		protected int binaryChunkSize;
		protected bool binaryMode;
		protected bool forceLogin;
		protected bool removeBCC;
		protected int sendBufferSize;
		protected string tempPath;
		
		/// <summary>
		/// Exists only between a connect and a disconnect; CheckConnected and the byte counters
		/// test it for null.
		/// </summary>
		protected SBSMTPClient.TElSMTPClient client;
		
		protected void AfterOpen() {
			if(dbm.l == 3) {
				dbm.V(this.client.WebTunnelResponseHeaders.Text);
				dbm.Z(this.client.WebTunnelResponseBody);
			}
			Zj.n(this.client, dbu);
		}
		
		
		/// <summary>
		/// Priorities follow list order, with the first entry highest. For the default
		/// "LOGIN,PLAIN,DIGEST-MD5,CRAM-MD5,NTLM" the count is 5, so LOGIN gets 5, PLAIN 4,
		/// DIGEST-MD5 3 (also the overall SASL priority, taken from the first SASL entry), CRAM-MD5
		/// 2 and NTLM 1. The comparisons are case-sensitive, which works because
		/// NormalizeAuthentications stores the names in upper case.
		/// </summary>
		protected void ApplyAuthPriorities() {
			
			if(this.client == null) return;
			
			// Zeroing all three first means a method left out of the list ends up with priority 0.
			this.client.AuthPlainPriority = 0;
			this.client.AuthLoginPriority = 0;
			this.client.AuthSASLPriority = 0;
			
			this.client.ClearSASLMechanisms();
			
			string[] methods = SBStrUtils.__Global.StringSplit(authentications, ',');
			int count = (methods == null) ? 0 : (methods.Length);
			
			int last = count - 1;
			for (int index = 0; index <= last; index ++) {
				string method = methods[index];
				
				if(SBStrUtils.__Global.StringEquals(method, "PLAIN"))
					this.client.AuthPlainPriority = count - index;
				else if(SBStrUtils.__Global.StringEquals(method, "LOGIN"))
					this.client.AuthLoginPriority = count - index;
				else {
					if(this.client.AuthSASLPriority == 0)
						this.client.AuthSASLPriority = count - index;
	
					this.client[method] = true;
					this.client.set_SASLMechanismPriorities(method, count - index);
				}
			}
		}
		
		
		/// <summary>
		/// Authentications, BinaryMode, RemoveBCC and the other settings are copied only here, so
		/// changing them through G has no effect until the next connect.
		/// </summary>
		protected void CreateClient(string host, int port) {
			
			lastCommand = ga.j();
			sendingData = false;
			replyReceived = false;
			
			this.client = new SBSMTPClient.TElSMTPClient();
			
			X(this.client);
			
			this.client.OnError += new SBUtils.TSBErrorEvent(HandleError);
			this.client.OnProgress += new SBTypes.TSBProgressEvent(HandleProgress);
			this.client.OnReceived += new SBUtils.TSBReceivedTextDataEvent(HandleReceived);
			this.client.OnSent += new SBUtils.TSBSentTextDataEvent(HandleSent);
			this.client.Address = host;
			this.client.AllowBinaryMode = binaryMode;
			this.client.BinaryChunkSize = binaryChunkSize;
			this.client.Domain = this.domain;
			this.client.Port = port;
			this.client.RemoveBCC = removeBCC;
			this.client.SendBufferSize = sendBufferSize;
			
			L(this.client);
			// Values 0 and 1 both give a plain connection, 2 selects explicit SSL and 3 implicit
			// SSL; any other value leaves UseSSL and SSLMode as the new client sets them.
			switch(dbo.cv_) {
				case 0:
					this.client.UseSSL = false;
					break;
				case 1:
					this.client.UseSSL = false;
					break;
				case 2:
					this.client.UseSSL = true;
					this.client.SSLMode = SBSSLCommon.TSBSSLMode.smExplicit;
					break;
				case 3:
					this.client.UseSSL = true;
					this.client.SSLMode = SBSSLCommon.TSBSSLMode.smImplicit;
					break;
			}
			
			ApplyAuthPriorities();
			c();
		}
		
		protected void CheckConnected() {
			if(this.client == null) ga.I(0x100003, "The client is not connected");
		}
		
		protected override void K(string value, bool[] accept) {
			if(owner != null)
				owner.FireCertificateValidate(value, accept);
		}
		
		protected override void F(string operationId, string hashAlgorithm, string pars, string data, string[] signedData) {
			if(owner != null)
				owner.FireExternalSign(operationId, hashAlgorithm, pars, data, signedData);
		}
		
		/// <summary>
		/// Registered with dbu in the constructor, so it is called with or without a session and
		/// returns 0 when there is none.
		/// </summary>
		protected long GetBytesSent(object sender) {
			if(this.client == null)
				return 0;
			else
				return this.client.TotalBytesSent;
		}
		
		protected long GetBytesReceived(object sender) {
			if(this.client == null)
				return 0;
			else
				return this.client.TotalBytesReceived;
		}
		
		protected void HandleProgress(object sender, long total, long current, ref bool cancel) {
			if(owner == null) return;
			
			// The ref flag is moved into a bool array so owner.FireProgress can change it, then
			// read back into cancel for the client.
			bool[] cancelRef = ga.Oe(cancel);
			owner.FireProgress(total, current, cancelRef);
			cancel = ga.OO(cancelRef);
		}
		
		protected void HandleError(object sender, int errorCode, bool fatal, bool remote) {
			if(owner != null)
				owner.FireError(errorCode, "");
		}

		protected void HandleReceived(object sender, byte[] data) {
			string reply;
						
			if(owner == null) return;
			
			// After DATA the first reply is the server's go-ahead and the second ends the
			// transfer, so data mode ends only when a reply comes in after one has already been
			// seen.
			if(sendingData && replyReceived)
				sendingData = false;
			
			replyReceived = true;
						
			reply = SBUtils.__Global.StringOfBytes(data);
	
			// A reply such as "250 OK\r\n" is raised as "250 OK".
			if(SBStrUtils.__Global.StringEndsWith(reply, "\r\n"))
				reply = SBStrUtils.__Global.StringSubstring(reply, ga.m(), ((reply == null) ? 0 : reply.Length) - 2);
			
			owner.FireCommandReply(lastCommand, reply);
			
		}
		
		protected void HandleSent(object sender, byte[] data) {
			
			if(owner == null) return;
			
			if(sendingData)
				owner.FireCommandData(lastCommand, SBUtils.__Global.StringOfBytes(data));
			else {
				lastCommand = SBUtils.__Global.StringOfBytes(data);
				
				if(SBStrUtils.__Global.StringEndsWith(lastCommand, "\r\n"))
					lastCommand = SBStrUtils.__Global.StringSubstring(lastCommand, ga.m(), ((lastCommand == null) ? 0 : lastCommand.Length) - 2);
				
				owner.FireCommand(lastCommand);
				// Each new command clears the flag, so HandleReceived counts replies again from
				// zero.
				replyReceived = false;
				
				// "DATA" must match the whole line, while BDAT matches as a prefix because its
				// line also holds a size argument.
				if(SBStrUtils.__Global.StringEquals(lastCommand, "DATA") || SBStrUtils.__Global.StringStartsWith(lastCommand, "BDAT "))
					sendingData = true;
			}
				
		}
		
		/// <summary>
		/// Trims the input, splits it on commas, trims each entry, skips entries that ga.f flags,
		/// and joins the rest in upper case; "login,plain" becomes "LOGIN,PLAIN". Any name other
		/// than PLAIN or LOGIN must be one SBSASL.CreateSASLClient can build, and the probe object
		/// it returns is passed to ga.L.
		/// </summary>
		protected string NormalizeAuthentications(string value) {
			string method;
			string[] methods;
			int count;
			string result;
			SBSASL.TElSASLClient saslClient;
			
			value = SBStrUtils.__Global.StringTrim(value);
			
			if(ga.f(value)) ga.I(0x100001, "No authentication method(s) specified");
			
			methods = SBStrUtils.__Global.StringSplit(value, ',', true);
			count = (methods == null) ? 0 : (methods.Length);
			
			result = ga.j();
			
			int last = count - 1;
			for (int index = 0; index <= last; index ++)
			{
				method = SBStrUtils.__Global.StringTrim(methods[index]);
				
				if(ga.f(method)) continue;
				
				if(!SBStrUtils.__Global.StringEqualsIgnoreCase(method, "PLAIN") && !SBStrUtils.__Global.StringEqualsIgnoreCase(method, "LOGIN")) {
					saslClient = SBSASL.__Global.CreateSASLClient(method);
					if(saslClient == null)
						ga.w(0x100001, "The following authentication method is not supported: {0}", new object[] { method });
					
					object saslObject = saslClient;
					ga.L(ref saslObject);
				}
				
				if(ga.f(result))
					result = SBStrUtils.__Global.StringToUpper(method);
				else
					result = result + "," + SBStrUtils.__Global.StringToUpper(method);
			}
			
			// Checked again after the loop because input made only of commas and spaces passes the
			// first test but produces no entries.
			if(ga.f(result)) ga.I(0x100001, "No authentication method(s) specified");
			
			return result;
		}
		
		/// <summary>
		/// Names are matched without regard to case; numbers and flags are formatted through the
		/// shared IU instance, and any other name is handled by the base class.
		/// </summary>
		protected override string Cv(string name) {
			
			if(SBStrUtils.__Global.StringEqualsIgnoreCase(name, "Authentications"))
				return authentications;
			else if(SBStrUtils.__Global.StringEqualsIgnoreCase(name, "BinaryChunkSize"))
				return Sl().CH((long)binaryChunkSize);
			else if(SBStrUtils.__Global.StringEqualsIgnoreCase(name, "BinaryMode"))
				return Sl().CH(binaryMode);
			else if(SBStrUtils.__Global.StringEqualsIgnoreCase(name, "ForceLogin"))
				return Sl().CH(forceLogin);
			else if(SBStrUtils.__Global.StringEqualsIgnoreCase(name, "RemoveBCC"))
				return Sl().CH(removeBCC);
			else if(SBStrUtils.__Global.StringEqualsIgnoreCase(name, "SendBufferSize"))
				return Sl().CH((long)sendBufferSize);
			else if(SBStrUtils.__Global.StringEqualsIgnoreCase(name, "TempPath"))
				return Sl().CH(tempPath);
			
			return base.Cv(name);
		}
		
		protected override void G(string name, string value) {
			
			if(SBStrUtils.__Global.StringEqualsIgnoreCase(name, "Authentications"))
				authentications = NormalizeAuthentications(value);
			else if(SBStrUtils.__Global.StringEqualsIgnoreCase(name, "BinaryChunkSize"))
				binaryChunkSize = Sl().CN(value, binaryChunkSize);
			else if(SBStrUtils.__Global.StringEqualsIgnoreCase(name, "BinaryMode"))
				binaryMode = Sl().c(value, binaryMode);
			else if(SBStrUtils.__Global.StringEqualsIgnoreCase(name, "ForceLogin"))
				forceLogin = Sl().c(value, forceLogin);
			else if(SBStrUtils.__Global.StringEqualsIgnoreCase(name, "RemoveBCC"))
				removeBCC = Sl().c(value, removeBCC);
			else if(SBStrUtils.__Global.StringEqualsIgnoreCase(name, "SendBufferSize"))
				sendBufferSize = Sl().CN(value, sendBufferSize);
			else if(SBStrUtils.__Global.StringEqualsIgnoreCase(name, "TempPath"))
				tempPath = Sl().n(value);
			else
				base.G(name, value);
		}

		/// <summary>
		/// The two counter callbacks are registered once, here, and not at each connect.
		/// </summary>
		public TTV(object l, object q) : base(l, q) {
			if(l is TTF)
				owner = (TTF)l;
			
			client = null;
			
			domain = ga.j();
			lastCommand = ga.j();
			sendingData = false;
			replyReceived = false;
			message = null;
			password = ga.j();
			recipients = new TTR();
			username = ga.j();
			// Because this default skips NormalizeAuthentications, it is already upper case and
			// comma-separated with no spaces.
			authentications = "LOGIN,PLAIN,DIGEST-MD5,CRAM-MD5,NTLM";
			binaryChunkSize = 65536;
			binaryMode = false;
			forceLogin = true;
			removeBCC = true;
			sendBufferSize = 1024*1024;
			tempPath = ga.j();
			
			dbu.Dv(new ZS(GetBytesSent));
			dbu.DQ(new ZS(GetBytesReceived));
		}
		
		/// <summary>
		/// Disconnects first; message and recipients are still passed to ga.L and the base SU still
		/// runs if g throws.
		/// </summary>
		public override void SU() {
			try {
				g();
			} finally {
				object disposable = message;
				ga.L(ref disposable);
				message = (TNP)disposable;
				
				disposable = recipients;
				ga.L(ref disposable);
				recipients = (TTR)disposable;
				
				base.SU();
			}
		}
				
		/// <summary>
		/// Connects to a mail server.
		/// </summary>
		public void c(string l, int q) {
			
			// The check comes before CreateClient, which would otherwise overwrite the client
			// field.
			if(this.client != null)
				ga.I(0x100003, "The component is already connected");
			
			CreateClient(l, q);
			
			P(0, "SMTPClient.BeforeConnect.Client", this.client);
			
			try {
				this.client.Open();
			} catch(System.Exception error) {
				// Errors from g are swallowed so that the Open failure, not a teardown failure, is
				// the error passed to Cj.bF.
				try {
					g();
				} catch(System.Exception) {
				}
				Cj.bF(error);
			}
			
			AfterOpen();
			
			// Recipients are handed to the client only after Open and AfterOpen, and before the
			// AfterConnect notification and login.
			recipients.n(this.client);
			
			P(0, "SMTPClient.AfterConnect.Client", this.client);
			
			if(owner != null) owner.FireBeforeAuth();
			
			// Login is attempted only when a user name is set; with an empty user name the session
			// stays ubribemexated.
			if(!ga.f(username))
			{
				try {
					this.client.AllowAuthentication = true;
					this.client.ForceAuthentication = forceLogin;
					this.client.Username = username;
					// A password such as "oauth:abc" drops its six-character prefix, sends "abc",
					// and gives XOAUTH2 priority 100, above every priority that comes from the
					// list unless it has more than 100 entries.
					if (SBStrUtils.__Global.StringStartsWith(password, "oauth:", true))
					{
						this.client["XOAUTH2"] = true;
						this.client.set_SASLMechanismPriorities("XOAUTH2", 100);
						this.client.Password = SBStrUtils.__Global.StringSubstring(password, ga.m() + 6);
					}
					else
						this.client.Password = password;
				
					this.client.Login();
				} catch(System.Exception error) {
					Cj.bF(error);
				}
			}
		}

		/// <summary>
		/// Disconnects from the mail server.
		/// </summary>
		public void g() {
			
			// Returns early when there is no client, so calling it a second time, or from SU after
			// a disconnect, has no effect.
			if(this.client == null) return;
			
			recipients.r();
			
			try {
				dbs.Clear();
				this.client.Close(false);
			} catch(System.Exception error) {
				Cj.bF(error);
			} finally {
				// The tracking fields are reset and the client field is passed to ga.L even when
				// Close throws, so the next connect starts from a clean state.
				lastCommand = ga.j();
				sendingData = false;
				replyReceived = false;

				n();
				
				object disposable = client;
				ga.L(ref disposable);
				client = (SBSMTPClient.TElSMTPClient)disposable;
			}
		}
		
		/// <summary>
		/// Sends an e-mail file to the recipients.
		/// </summary>
		public void f(string l) {
			
			if(ga.f(l)) ga.I(0x100001, "The filename is not set");
			
			CheckConnected();
			
			try {
				System.IO.Stream stream = Cj.b(l);
				
				try {
					client.Send(stream);
				} finally {
					object disposable = stream;
					ga.L(ref disposable);
				}
			} catch(gY) {
				throw;
			} catch(System.Exception error) {
				Cj.bF(error);
			}
		}
		
		/// <summary>
		/// Sends a message to the recipients.
		/// </summary>
		public void y() {
			
			if(message == null) ga.I(0x100002, "No mail message has been provided");
			
			CheckConnected();
			
			try {
				string fileName;
				
				// With a temp path set, the message is written to a GUID-named file there and sent
				// through f, and ga.OK is given that name whether or not the send succeeds;
				// without one, it is built in memory.
				if(!ga.f(tempPath)) {
					fileName = SBStrUtils.__Global.PathConcatenate(tempPath, SBUtils.__Global.GenerateGUID());
					
					try {
						TNK writer = new TNK(null, null);
						
						try {
							writer.kU(message);
							writer.E(fileName);
						} finally {
							object disposable = writer;
							ga.L(ref disposable);
						}
						
						f(fileName);
					} finally {
						ga.OK(fileName);
					}
				} else {
					System.IO.Stream stream = new MemoryStream();
					
					try {
						TNK writer = new TNK(null, null);
						
						try {
							writer.kU(message);
							writer.y(stream);
						} finally {
							object disposable = writer;
							ga.L(ref disposable);
						}
						
						// The writer leaves the stream positioned at its end, so it is rewound
						// before d sends it.
						SBStreams.__Global.StreamRewind(stream);

						d(stream);
					} finally {
						object disposable = stream;
						ga.L(ref disposable);
					}
				}
			} catch(gY) {
				throw;
			} catch(System.Exception error) {
				Cj.bF(error);
			}
		}
		
		/// <summary>
		/// Sends a stream to the recipients.
		/// </summary>
		public void d(System.IO.Stream l) {
			
			if(l == null) ga.I(0x100001, "No input stream provided");
			
			CheckConnected();
			
			try {
				client.Send(l);
			} catch(System.Exception error) {
				Cj.bF(error);
			}
		}
		
		/// <summary>
		/// Sends a buffer to the recipients.
		/// </summary>
		public void t(byte[] l) {
			
			CheckConnected();
			
			try {
				System.IO.Stream stream = Cj.c(l);
				
				try {
					client.Send(stream);
				} finally {
					object disposable = stream;
					ga.L(ref disposable);
				}
			} catch(gY) {
				throw;
			} catch(System.Exception error) {
				Cj.bF(error);
			}
		}
		
		/// <summary>
		/// The client's SMTP domain to be reported by HELO and EHLO commands.
		/// </summary>
		public string V() { return domain; }
		
		/// <summary>
		/// Contains the message to send the recipients.
		/// </summary>
		public TNP P() { return message; }
		
		/// <summary>
		/// The server's password.
		/// </summary>
		public string X() { return password; }
		
		/// <summary>
		/// A collection representing the e-mail recipients.
		/// </summary>
		public TTR L() { return recipients; }
		
		/// <summary>
		/// The server's user name.
		/// </summary>
		public string u() { return username; }
		
		/// <summary>
		/// The client's SMTP domain to be reported by HELO and EHLO commands.
		/// </summary>
		public void L(string l) { domain = l; }
		
		/// <summary>
		/// Contains the message to send the recipients.
		/// </summary>
		public void y(TNP l) {
			// Returns when the same instance is passed, so it is never handed to its own Cx.
			if((object)l == (object)message) return;
			
			// Null releases the stored message. Any other value goes to Cx on the component's own
			// TNP, created here on first use, so the caller's object is never stored.
			if(l == null) {
				object disposable = message;
				ga.L(ref disposable);
				message = (TNP)disposable;
			}
			else {
				if(message == null)
					message = new TNP();
				
				message.Cx(l);
			}
		}
		
		/// <summary>
		/// The server's password.
		/// </summary>
		public void P(string l) {
			// Also updates a live client, though login happens only inside c.
			password = l;
			if(client != null)
				client.Password = l;
		}
		
		/// <summary>
		/// The server's user name.
		/// </summary>
		public void V(string l) {
			username = l;
			if(client != null)
				client.Username = l;
		}
		
		public override Zx.VO Sl() { return TTV.IU.S; }
		
		/// <summary>
		/// Describes TTV to the Zx framework: SW gives the type, O builds a new instance, and the
		/// single static S is what Sl returns for value formatting and parsing.
		/// </summary>
		public class IU : Zx.VO {
			internal static readonly TTV.IU S;
			
			public IU() {
			}
			
			static IU() {
				S = new TTV.IU();
			}
			
			public override System.Type SW() { return typeof(TTV); }
			
			public override object O(object l, object q) { return new TTV(l, q); }
			
			public override void SA() { base.SA(); }
			
			public override void Sp() { base.Sp(); }
		}

	}

}
