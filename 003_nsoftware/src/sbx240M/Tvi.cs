/*
 * Wraps SecureBlackbox clients for a higher-level component. Tvi is a thread that runs its
 * manager's E and drops any exception, TvJ maps terminal settings onto an SSH client, and TvZ with
 * its collection Trw snapshots SMTP extension flags. Try drives one SMTP session at a time: d
 * prepares a fresh TElSMTPClient in E, opens it, captures extensions into fju and logs in through
 * n when required. The send methods need a live client, n(bool) closes and frees it, and the sent
 * and received handlers feed the owner's events and an optional transcript.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace sbx240M
{
    using SBThreading;

	public class Tvi : TElThread
	{
		protected Tvu x;

		/// <summary>
		/// Any exception thrown by the manager's E is caught and discarded, so none leaves the
		/// thread body.
		/// </summary>
		protected override void Execute()
		{
			try
			{
				x.E();
			}
			catch (Exception)
			{
			}
		}

		public Tvi(Tvu a_manager)
            : base(true)
		{
			x = a_manager;
		}

        public override TElThread.MetaClass GetMetaClass() { return Tvi.Ek.v; }

        /// <summary>
        /// Singleton metaclass that GetMetaClass returns, reporting Tvi as the actual type.
        /// </summary>
        public class Ek : TElThread.MetaClass
        {
            internal static readonly Ek v = new Ek();
            public override Type get_ActualType() { return typeof(Tvi); }
        }


    }
    /// <summary>
    /// Terminal settings backed by an SSH client.
    /// </summary>
    public class TvJ : Jo, TTL
    {
        protected SBSimpleSSH.TElSimpleSSHClient v;
        protected SBSSHTerm.TElTerminalInfo M;
        /// <summary>
        /// Byte value exposed through or and xU; it starts as an empty array rather than null.
        /// </summary>
        protected byte[] E;

        /// <summary>
        /// TerminalInfo is captured once here. A null client leaves M null, so every getter below
        /// returns 0, an empty string or false, and every setter does nothing.
        /// </summary>
        public TvJ(SBSimpleSSH.TElSimpleSSHClient client)
        {
            E = new byte[0];
            v = client;
            if (v != null)
                M = v.TerminalInfo;
            else
                M = null;
        }

        /// <summary>
        /// Drops both references before the base teardown; afterwards the accessors behave as they
        /// do for a null client.
        /// </summary>
        public override void xg()
        {
            v = null;
            M = null;
            base.xg();
        }

        public int Wh()
        {
            if (M != null)
                return M.Cols;
            else
                return 0;
        }

        public void xY(int value)
        {
            if (M != null)
                M.Cols = value;
        }

        public int Wz()
        {
            if (M != null)
                return M.Rows;
            else
                return 0;
        }

        public void xj(int value)
        {
            if (M != null)
                M.Rows = value;
        }

        public int ov()
        {
            if (M != null)
                return M.Width;
            else
                return 0;
        }

        public void xL(int value)
        {
            if (M != null)
                M.Width = value;
        }

        public int oi()
        {
            if (M != null)
                return M.Height;
            else
                return 0;
        }

        public void xF(int value)
        {
            if (M != null)
                M.Height = value;
        }

        public String ox()
        {
            if (v != null)
                return v.Environment.Text;
            else
                return "";
        }

        public void xm(System.String value)
        {
            if (v != null)
                v.Environment.Text = value;
        }

        /// <summary>
        /// This setting keeps no state here: the getter returns null and xg(string) discards its
        /// argument.
        /// </summary>
        public System.String oW()
        {
            return null;
        }

        public void xg(System.String value)
        {
        }

        public String oo()
        {
            if (M != null)
                return M.TerminalType;
            else
                return "";
        }

        public void xb(String value)
        {
            if (M != null)
                M.TerminalType = value;
        }

        public bool os()
        {
            if (v != null)
                return v.RequestTerminal;
            else
                return false;
        }

        public void xQ(bool value)
        {
            if (v != null)
                v.RequestTerminal = value;
        }

        public byte[] or() { return E; }

        public void xU(byte[] value) { E = Jx.Wp(value); }
    }
    
    public class TvZ : Ja
    {
        /// <summary>
        /// g records EHLO support, v is the extension bit mask, fjm is the server's maximum message
        /// size and fjn holds the comma-joined SASL mechanisms.
        /// </summary>
        protected internal bool g;
        protected internal long v;
        protected internal int fjm;
        protected internal string fjn;

        protected internal void d()
        {
            g = false;
            v = 0;
            fjm = 0;
            fjn = "";
        }

        /// <summary>
        /// After the reset, only g is read unless EHLO is supported, so such a server yields mask
        /// 0, size 0 and no mechanisms. Bits are AUTH LOGIN 1, AUTH PLAIN 2, BINARY 4, CHUNKING 8,
        /// DSN 16, SASL 32, SIZE 64, status codes 128 and 8BITMIME 256; CHUNKING plus SIZE gives v
        /// = 72.
        /// </summary>
        protected internal void G(SBSMTPClient.TElSMTPClient client)
        {
            d();
            if (client == null)
                return;
            g = client.ExtensionEHLOSupported;
            if (g)
            {
                if (client.ExtensionAuthLoginSupported)
                    this.v |= 1;
                if (client.ExtensionAuthPlainSupported)
                    this.v |= 2;
                if (client.ExtensionBinarySupported)
                    this.v |= 4;
                if (client.ExtensionChunkingSupported)
                    this.v |= 8;
                if (client.ExtensionDSNSupported)
                    this.v |= 16;
                if (client.ExtensionSASLLoginSupported)
                {
                    this.v |= 32;
                    fjn = SBStrUtils.__Global.StringJoin(',', client.ExtSASLMechanisms);
                }
                if (client.ExtensionSizeSupported)
                    this.v |= 64;
                if (client.ExtensionStatusCodesSupported)
                    this.v |= 128;
                if (client.Extension8BitMimeSupported)
                    this.v |= 256;
                fjm = client.MaxMessageSize;
            }
        }

        /// <summary>
        /// A null source resets this snapshot instead of copying from it.
        /// </summary>
        public override void ig(Ja source)
        {
            if (source == null) {
                d();
                return;
            }
            if (!(source is TvZ))
				Jx.C();
            base.ig(source);
            g = (source as TvZ).g;
            v = (source as TvZ).v;
            fjm = (source as TvZ).fjm;
            fjn = (source as TvZ).fjn;
        }

        public override Ja xm() { return new TvZ(); }

        public TvZ()
        {
            d();
        }

        public override void xg() { base.xg(); }

        public bool a() { return g; }

        public long q() { return v; }

        public int n() { return fjm; }

        public String R() { return fjn; }
    }
    
    public class Trw : Je, System.Collections.IList
	{
        public override Je xb() { return new Trw(); }
        
        public Trw() { }

        public override Ja xQ() { return new TvZ(); }

        public override void xg() { base.xg(); }
    }
    
    public class Try : TTs
	{
		/// <summary>
		/// Session log levels, parsed by w(string) and printed by d(int). None keeps no transcript
		/// list, default masks authentication traffic while fjv is set, and full logs it unmasked.
		/// </summary>
		private const int LogDetailNone = 0;
		private const int LogDetailDefault = 1;
		private const int LogDetailFull = 2;

		/// <summary>
		/// This is the owner when it is a TrT; otherwise it stays null and every event call below
		/// is skipped.
		/// </summary>
		protected TrT fjo;
		protected string fjp;
		protected string T;
		/// <summary>
		/// Last command line as logged, possibly masked. Replies are reported against it, and DATA
		/// or BDAT in it switches outgoing traffic to data mode.
		/// </summary>
		protected string fjq;
		/// <summary>
		/// fjr is true while outgoing bytes count as message content; fjs records that a reply
		/// arrived since the last command.
		/// </summary>
		protected bool fjr;
		protected bool fjs;
		protected Tyf M;
		/// <summary>
		/// Running count of message-data bytes since DATA or BDAT, written to the transcript when
		/// the terminating chunk is sent.
		/// </summary>
		protected long fjt;
		protected string v;
		protected TvZ fju;
		protected string r;
		protected string g;
		protected bool fjv;
		protected string fjw;
		protected int fjx;
		protected bool fjy;
		protected short fjz;
		protected short i;
		protected bool fka;
		protected bool fkb;
		protected int fkc;
		protected int fkd;
		protected string fke;
		protected SBSMTPClient.TElSMTPClient fkf;
		protected SBStringList.TElStringList fkg;

		/// <summary>
		/// Passes a typed reference through the object ref parameter of Jx.xg, then casts back
		/// whatever Jx.xg leaves there into the caller's variable.
		/// </summary>
		private static void FreeAndNil<TObject>(ref TObject obj) where TObject : class
		{
			object temp = obj;
			Jx.xg(ref temp);
			obj = (TObject)temp;
		}
		
		/// <summary>
		/// Closes any session silently, ignoring errors, and clears the message. It then restores
		/// every option: the method preference list, 65536-byte binary chunks, binary mode off, no
		/// DSN options, headers-only DSN return, forced login and BCC removal on, a 1048576-byte
		/// send buffer and default logging.
		/// </summary>
		private void ResetDefaults()
		{
			try
			{
				n(true);
			}
			catch (Exception)
			{
			}
			rc(null);
			fjp = "";
			T = "";
			fjq = "";
			fjr = false;
			fjs = false;
			v = "";
			r = "";
			g = "";
			// n() walks this list left to right and uses the first entry that the list built by
			// V() also contains.
			fjw = "SCRAM-SHA-256,SCRAM-SHA-1,DIGEST-MD5,CRAM-MD5,LOGIN,PLAIN";
			fjx = 65536;
			fjy = false;
			fjz = 0;
			i = (short) SBSMTPClient.TSBDSNReturnType.drtHeaders;
			fka = true;
			fkb = true;
			fkc = 1048576;
			fkd = LogDetailDefault;
			fke = "";
		}
		
		/// <summary>
		/// Runs after Open succeeds in d(). When ezl.g_ equals 3, the web tunnel response headers
		/// and body are handed to ezl before ZD.G receives the client and ezt.
		/// </summary>
		protected void l()
		{
			if (ezl.g_ == 3)
			{
				ezl.T(fkf.WebTunnelResponseHeaders.Text);
				ezl.w(fkf.WebTunnelResponseBody);
            }
            ZD.G(fkf, ezt);
		}
		
		/// <summary>
		/// Authenticates the open session. Example: the server offers CRAM-MD5 and PLAIN and fjw is
		/// the default list, so CRAM-MD5 is chosen, AuthSASLPriority becomes 10 and the mechanism
		/// is enabled with password v. fjv stays true throughout so that u masks AUTH traffic, and
		/// the finally block clears it even when login fails.
		/// </summary>
		protected void n()
		{
			string supportedList = V();
			if (Jx.xY(supportedList))
				Jx.w(169990, "No authentication methods supported by both the client and the server");
			string[] supported = SBStrUtils.__Global.StringSplit(supportedList, ',', true);
			string[] preferred;
			// If an OAuth value is set and the server offers XOAUTH2, XOAUTH2 is placed at the
			// front of fjw unless it is already listed. This rewrites the stored preference, so
			// later reads of Authentications show it.
			if ((!Jx.xY(fjp)) && ContainsMethod("XOAUTH2", supported)) {
					preferred = SBStrUtils.__Global.StringSplit(fjw, ',', true); 
					if (!ContainsString("XOAUTH2", preferred)) fjw = "XOAUTH2," + fjw;
			}
			if (fjo != null)
				fjo.FireAuthStart(supportedList);
			fkf.AllowAuthentication = true;
			fkf.ForceAuthentication = fka;
			fjv = true;
			try
			{
				while (true)
				{
					preferred = SBStrUtils.__Global.StringSplit(fjw, ',', true);
					string method = FindFirstSupported(preferred, supported);
					// Each pass zeroes all three priorities and clears the SASL mechanisms, so
					// only the method chosen on this pass can be used.
					fkf.Username = g;
					fkf.Password = "";
					fkf.AuthPlainPriority = 0;
					fkf.AuthLoginPriority = 0;
					fkf.AuthSASLPriority = 0;
					fkf.ClearSASLMechanisms();
					// PLAIN and LOGIN send the password v; XOAUTH2 sends fjp; any other SASL
					// mechanism sends v.
					if (SBStrUtils.__Global.StringEqualsIgnoreCase(method, "PLAIN"))
					{
						fkf.AuthPlainPriority = 10;
						fkf.Password = v;
					}
					else if (SBStrUtils.__Global.StringEqualsIgnoreCase(method, "LOGIN"))
					{
						fkf.AuthLoginPriority = 10;
						fkf.Password = v;
					}
					else
					{
						fkf.AuthSASLPriority = 10;
						fkf[method] = true;
						fkf.set_SASLMechanismPriorities(method, 10);
						if (SBStrUtils.__Global.StringEqualsIgnoreCase(method, "XOAUTH2"))
							fkf.Password = fjp;
						else
							fkf.Password = v;
					}
					try
					{
						B(0, "SMTPClient.BeforeLogin.Client", fkf);
						fkf.Login();
						// On success the extension snapshot is refreshed from the authenticated
						// session before the loop exits.
						fju.G(fkf);
						if (fjo != null)
							fjo.FireAuthSucceeded(method);
						break;
					}
                    catch (SBBaseClasses.ESecureBlackboxError ex) {
                    	    if (fjo == null)
                    		ie.Gx(ex);
                    	    // The owner's AuthFailed handler receives the supplementary code when
                    	    // it is non-zero (otherwise the main code) and the server's last
                    	    // reply. Setting retry[0] to true repeats the loop with fjw split
                    	    // again; otherwise the error goes to ie.Gx.
                    	    bool[] retry = new bool[] { false };
                    	    fjo.FireAuthFailed(method, ex.SupplErrorCode != 0 ? ex.SupplErrorCode : ex.ErrorCode, ex.Message, 
                    	    	    	    fkf.LastReply, retry);
                    	    if (!retry[0])
                            ie.Gx(ex);
                    }
					catch (Exception ex)
					{
						ie.Gx(ex);
					}
				}
			}
			finally
			{
				fjv = false;
			}
		}

		/// <summary>
		/// Prepares a new session without opening it. It resets per-session state and sets up the
		/// transcript list according to fkd: freed for none, created or cleared otherwise. It then
		/// creates a fresh client, wires its error, progress, received and sent events to this
		/// object and copies the stored options onto it.
		/// </summary>
		protected void E(String address, int port)
		{
			fjv = false;
			fjq = "";
			fjr = false;
			fjs = false;
			r = "";
			if (fkd == LogDetailNone)
				FreeAndNil(ref fkg);
			else if (fkg == null)
				fkg = new SBStringList.TElStringList();
			else fkg.Clear();
			fkf = new SBSMTPClient.TElSMTPClient();
			C(fkf);
			fkf.OnError += new SBUtils.TSBErrorEvent(G);
			fkf.OnProgress += new SBTypes.TSBProgressEvent(n);
			fkf.OnReceived += new SBUtils.TSBReceivedTextDataEvent(w);
			fkf.OnSent += new SBUtils.TSBSentTextDataEvent(u);
			fkf.Address = address;
			fkf.AllowBinaryMode = fjy;
			fkf.BinaryChunkSize = fjx;
			fkf.Domain = T;
			fkf.DSNOptions = fjz;
			fkf.DSNReturnType = i;
			fkf.Port = port;
			fkf.RemoveBCC = fkb;
			fkf.SendBufferSize = fkc;
			J(fkf);
			// ezn.F selects TLS. 0 chooses by port (465 implicit, 587 explicit, any other plain),
			// 1 forces plain, 2 explicit and 3 implicit. Any other value leaves UseSSL as the new
			// client set it.
			switch (ezn.F) {
				case 0: {
					if (port == 465) {
						fkf.UseSSL = true;
						fkf.SSLMode = SBSSLCommon.TSBSSLMode.smImplicit;
					}
					else if (port == 587) {
						fkf.UseSSL = true;
						fkf.SSLMode = SBSSLCommon.TSBSSLMode.smExplicit;
					}
					else fkf.UseSSL = false;
					break;
				}
				case 1: {
					fkf.UseSSL = false;
					break;
				}
				case 2: {
					fkf.UseSSL = true;
					fkf.SSLMode = SBSSLCommon.TSBSSLMode.smExplicit;
					break;
				}
				case 3: {
					fkf.UseSSL = true;
					fkf.SSLMode = SBSSLCommon.TSBSSLMode.smImplicit;
					break;
				}
			}
			base.V();
		}

		protected void y()
		{
			if (fkf == null)
				Jx.w(1048579, "The client is not connected");
		}
		
		/// <summary>
		/// Lists the methods that both sides support. Server SASL mechanisms come first, each kept
		/// only if CreateSASLClient returns an object, which is freed at once; LOGIN and PLAIN
		/// follow when advertised. Example: {CRAM-MD5, FOO}, where only CRAM-MD5 can be created,
		/// plus AUTH PLAIN gives "CRAM-MD5,PLAIN". A null or empty mechanism array skips the loop.
		/// </summary>
		protected String V()
		{
			string methods = "";
			string[] mechanisms = fkf.ExtSASLMechanisms;
			int last = (mechanisms != null ? mechanisms.Length : 0) - 1;
			int index = 0;
			if (index <= last) {
					last++;
					do {
					    SBSASL.TElSASLClient saslClient = SBSASL.__Global.CreateSASLClient(mechanisms[index]);
					if (saslClient != null)
					{
					    FreeAndNil(ref saslClient);
						if (Jx.xY(methods)) 
								methods = mechanisms[index]; 
						else methods += ("," + mechanisms[index]);
					}
					index++;
					} while (index != last);
				}
				if (fkf.ExtensionAuthLoginSupported)
					if (Jx.xY(methods))
						methods = "LOGIN"; 
					else methods += ",LOGIN";
				if (fkf.ExtensionAuthPlainSupported)
					if (Jx.xY(methods))
						methods = "PLAIN";
					else methods += ",PLAIN";
			return methods;
		}
		
		/// <summary>
		/// Does nothing without a session. Otherwise it clears the extension snapshot and ezr, then
		/// closes the client, sending a Close failure to ie.Gx. The finally block always resets
		/// command and data state, saves the transcript into r before freeing the list, calls
		/// base.T() and frees the client, so fkf is null afterwards.
		/// </summary>
		protected void n(bool silent)
		{
			if (fkf == null)
				return;
			fju.d();
            try
            {
                ezr.Clear();
                fkf.Close(silent);
			}
			catch (Exception ex)
			{
				ie.Gx(ex);
			}
			finally
			{
				fjq = "";
				fjr = false;
				fjs = false;
				if (fkg != null)
				{
					r = fkg.Text;
					FreeAndNil(ref fkg);
				}
				base.T();
				FreeAndNil(ref fkf);
			}
		}

		/// <summary>
		/// These overrides forward signing and TLS callbacks to the owner's events. With no TrT
		/// owner they do nothing, and any accept or abort array keeps the value the caller put in
		/// it.
		/// </summary>
		protected override void t(String operationId, String hashAlgorithm, String parameters, String data, String[] signedData)
		{
			if (fjo != null)
				fjo.FireExternalSign(operationId, hashAlgorithm, parameters, data, signedData);
		}

		protected override void c(String serverHost, String serverIP, bool[] accept)
		{
			if (fjo != null)
				fjo.FireTLSCertValidate(serverHost, serverIP, accept);
		}
		
		protected override void p(String host, String caNames)
		{
			if (fjo != null)
				fjo.FireTLSCertNeeded(host, caNames);
		}
		
		protected override void h(String host, String hint)
		{
			if (fjo != null)
				fjo.FireTLSPSK(host, hint);
		}
		
		protected override void z(String host, bool[] abort)
		{
			if (fjo != null)
				fjo.FireTLSHandshake(host, abort);
		}
		
		protected override void A(String host, String version, String cipherSuite, byte[] connectionId, bool[] abort)
		{
			if (fjo != null)
				fjo.FireTLSEstablished(host, version, cipherSuite, connectionId, abort);
		}
		
		protected override void ip(String host)
		{
			if (fjo != null)
				fjo.FireTLSShutdown(host);
		}
		
		/// <summary>
		/// Certificate status is reported as a notification value that joins location and status
		/// with a semicolon.
		/// </summary>
		protected override void iv(String location, String status)
		{
			if (fjo != null)
				fjo.FireNotification("TLSExtensions.CertificateStatus", location + ";" + status);
		}
		
		/// <summary>
		/// Sent and received byte counters handed to ezt in the constructor; each returns 0 when no
		/// session exists.
		/// </summary>
		protected long P(Object sender)
		{
			if (fkf == null)
				return 0;
			else return fkf.TotalBytesSent;
		}
		
		protected long V(Object sender)
		{
			if (fkf == null)
				return 0;
			else return fkf.TotalBytesReceived;
		}
		
		/// <summary>
		/// Bridges the client's ref cancel flag to the owner's array flag: the current value goes
		/// in, and whatever the handler leaves in slot 0 is written back.
		/// </summary>
		protected void n(Object sender, long total, long current, ref bool cancel)
		{
			if (fjo == null)
				return;
            bool[] localCancel = new bool[] { cancel };
            fjo.FireProgress(total, current, localCancel);
            cancel = localCancel[0];
		}
		
		protected void G(Object sender, int errorCode, bool fatal, bool remote)
		{
			if (fjo != null)
				fjo.FireError(errorCode, "");
		}
		
		/// <summary>
		/// Handles each server reply: it strips one trailing CRLF, logs the reply with "S: " and
		/// reports it against fjq. After DATA, the intermediate reply only sets fjs. The final
		/// reply then finds fjr and fjs both set and clears fjr, which ends data mode.
		/// </summary>
		protected void w(Object sender, byte[] data)
		{
			if (fjo == null && fkg == null)
				return;
			if (fjr && fjs)
				fjr = false;
			fjs = true;
			string line = SBUtils.__Global.StringOfBytes(data);
			if (SBStrUtils.__Global.StringEndsWith(line, "\r\n"))
					line = SBStrUtils.__Global.StringSubstring(line, Jx.G(), (line != null ? line.Length : 0) - 2);
			if (fkg != null)
				fkg.Add("S: " + line);
			if (fjo != null)
				fjo.FireCommandReply(fjq, line);
		}
		
		/// <summary>
		/// Handles each chunk the client sends. In data mode, content is counted rather than
		/// logged; the chunk ending in CRLF.CRLF adds a byte summary and a "C: ." line. Example:
		/// chunks of 1000 and 505 bytes, with the second ending in the terminator, log 1000 + (505
		/// - 3) = 1502 bytes.
		/// </summary>
		protected void u(Object sender, byte[] data)
		{
			if (fjo == null && fkg == null)
				return;
			string line;
			if (fjr) {
					line = SBUtils.__Global.StringOfBytes(data);
					if (fkg != null)
						if (SBStrUtils.__Global.StringEndsWith(line, "\r\n.\r\n"))
						{
							fjt = fjt + ((data != null ? data.Length : 0) - 3);
							fkg.Add("C: [message data " + Jx.WY(fjt) + " bytes]");
							fkg.Add("C: .");
						}
						else fjt = fjt + (data != null ? data.Length : 0);
					if (fjo != null)
						fjo.FireCommandData(fjq, line);
				}
				else {
					line = SBUtils.__Global.StringOfBytes(data);
					if (SBStrUtils.__Global.StringEndsWith(line, "\r\n"))
							line = SBStrUtils.__Global.StringSubstring(line, Jx.G(), (line != null ? line.Length : 0) - 2);
					// While authenticating, unless logging is full, an AUTH line with exactly
					// three space-separated parts keeps its first two parts and hides the third.
					// Other AUTH lines stay whole, and any other non-empty line becomes [hidden].
					// Only AUTH lines update fjq. Example: "AUTH PLAIN abc" logs as "AUTH PLAIN
					// [hidden]".
					if (fjv && fkd != LogDetailFull)
					{
						if (!Jx.xY(line))
						{
							if (SBStrUtils.__Global.StringStartsWith(line, "AUTH ", true)) {
									string[] parts = SBStrUtils.__Global.StringSplit(line, ' ', true);

									if ((parts != null ? parts.Length : 0) == 3)
										line = parts[0] + " " + parts[1] + " " + "[hidden]";
									fjq = line;
								}
								else line = "[hidden]";
						}
					}
					else
						fjq = line;
					if (fkg != null)
						fkg.Add("C: " + line);
					if (fjo != null)
						fjo.FireCommand(line);
					fjs = false;
					// DATA or a BDAT command enters data mode and restarts the byte counter.
					if (SBStrUtils.__Global.StringEquals(fjq, "DATA") || SBStrUtils.__Global.StringStartsWith(fjq, "BDAT "))
					{
						fjr = true;
						fjt = 0;
					}
				}
		}
		
		/// <summary>
		/// Validates an Authentications value. It trims and splits on commas, skips items that are
		/// empty after trimming and checks each non-PLAIN, non-LOGIN name by creating a SASL
		/// client. It returns the names upper-cased and comma-joined, so " plain, cram-md5 " gives
		/// "PLAIN,CRAM-MD5". Empty input, no usable items or a name with no SASL client goes to
		/// Jx.w.
		/// </summary>
		protected string G(string value)
		{
			string method = SBStrUtils.__Global.StringTrim(value);
			if (Jx.xY(method))
				Jx.w(1048577, "No authentication method(s) specified");
			string[] methods = SBStrUtils.__Global.StringSplit(method, ',', true);
			int count = methods != null ? methods.Length : 0;
			string result = "";
			int last = count - 1;
			int index = 0;
			if (index <= last) {
					last++;
					do {
							method = SBStrUtils.__Global.StringTrim(methods[index]);
						if (!Jx.xY(method))
						{
							if (!(SBStrUtils.__Global.StringEqualsIgnoreCase(method, "PLAIN")) && !(SBStrUtils.__Global.StringEqualsIgnoreCase(method, "LOGIN")))
									{
									    SBSASL.TElSASLClient saslClient = SBSASL.__Global.CreateSASLClient(method);
								    if (saslClient == null)
										Jx.w(1048577, "The following authentication method is not supported: {0}", new object[]{method});
								    FreeAndNil(ref saslClient);
								}
							if (Jx.xY(result))
								result = SBStrUtils.__Global.StringToUpper(method);
							else result += ("," + SBStrUtils.__Global.StringToUpper(method));
						}
						index++;
						} while (index != last);
				}
			if (Jx.xY(result))
				Jx.w(1048577, "No authentication method(s) specified");
			return result;
		}
		
		/// <summary>
		/// Parses DSNOptions into a mask where SUCCESS is 1, FAILURE 2 and DELAY 4, so
		/// "SUCCESS,DELAY" gives 5. An empty value gives 0, and an unknown item goes to Jx.w.
		/// </summary>
		protected short q(string value)
		{
			short options = 0;
			string item = Jx.xb(value);
			if (Jx.xY(item))
				return options;
			string[] items = SBStrUtils.__Global.StringSplit(item, ',', true);
			int count = (items != null ? items.Length : 0);
			int last = count - 1;
			int index = 0;
			if (index <= last) {
					last++;
					do {
							item = Jx.xb(items[index]);
						if (Jx.P(item, "SUCCESS")) 
							options |= 1;
						else if (Jx.P(item, "FAILURE")) {
							options |= 2; 
						}
						else if (Jx.P(item, "DELAY")) 
							options |= 4;
						else Jx.w(1048577, "Unsupported DSN options value: {0}", new object[]{item});
						index++;
						} while (index != last);
					return options;
				}
			else return options;
		}
		
		/// <summary>
		/// Accepts "headers" or "full"; any other text sets drtFull and then goes to Jx.w.
		/// </summary>
		protected short I(string value)
		{
			string text = Jx.xb(value);
			short result;
			if (Jx.P(text, "headers")) 
				result = (short) SBSMTPClient.TSBDSNReturnType.drtHeaders;
			else if (Jx.P(text, "full")) 
				result = (short) SBSMTPClient.TSBDSNReturnType.drtFull;
			else {
				result = (short) SBSMTPClient.TSBDSNReturnType.drtFull;
				Jx.w(1048577, "Unsupported value for DSN return info: {0}", new object[]{text});
			}
			return result;
		}

		/// <summary>
		/// An empty value counts as the default level.
		/// </summary>
		protected int w(string value)
		{
			int level = 0;
			if (Jx.P(value, "none")) 
				level = LogDetailNone;
			else if (Jx.xY(value) || Jx.P(value, "default")) 
				level = LogDetailDefault;
			else if (Jx.P(value, "full")) 
				level = LogDetailFull;
			else Jx.w(1048580, "Invalid value");
			return level;
		}
		
		/// <summary>
		/// Reverses q: it appends each set flag's name plus a comma and then removes the final
		/// comma, so 5 gives "SUCCESS,DELAY". A mask of 0 returns the empty string before any
		/// removal.
		/// </summary>
		protected string J(short options)
		{
			string result = "";
			if (options == 0)
				return result;
			if ((1 & options) > 0)
				result = result + "SUCCESS" + ",";
			if ((2 & options) > 0)
				result = result + "FAILURE" + ",";
			if ((4 & options) > 0)
				result = result + "DELAY" + ",";
			string source = result;
			string measured = result;
			return SBStrUtils.__Global.StringRemove(source, (measured != null ? measured.Length : 0) - 1, 1);
		}
		
		protected string X(short returnType)
		{
			if (returnType == (short) SBSMTPClient.TSBDSNReturnType.drtFull)
				return "FULL";
			else return "HEADERS";
		}
		
		protected string d(int level)
		{
			switch (level) {
				case 0: return "none";
				case 1: return "default";
				case 2: return "full";
				default: return "";
			}
		}
		
		protected override string iU(string name)
		{
			if (Jx.P(name, "Authentications")) 
				return fjw;
			if (Jx.P(name, "BinaryChunkSize")) 
				return xh().xe(fjx);
			if (Jx.P(name, "BinaryMode")) 
				return xh().xe(fjy);
			if (Jx.P(name, "DSNOptions")) 
				return xh().xe(J(fjz));
			if (Jx.P(name, "DSNReturnInfo")) 
				return xh().xe(X(i));
			if (Jx.P(name, "ForceLogin")) 
				return xh().xe(fka);
			if (Jx.P(name, "RemoveBCC")) 
				return xh().xe(fkb);
			if (Jx.P(name, "SendBufferSize")) 
				return xh().xe(fkc);
			if (Jx.P(name, "SessionLogDetails")) 
				return d(fkd);
			if (Jx.P(name, "TempPath")) 
				return xh().xe(fke);
			return base.iU(name);
		}
		
		/// <summary>
		/// Authentications passes through G, so only validated upper-case lists are stored; DSN
		/// text is parsed to its numeric form. Values that E copies onto the client take effect
		/// when the next session is prepared.
		/// </summary>
		protected override void b(string name, string value)
		{
			if (Jx.P(name, "Authentications")) 
				fjw = G(xh().xN(value));
			else if (Jx.P(name, "BinaryChunkSize"))
			    fjx = xh().xj(value);
			else if (Jx.P(name, "BinaryMode")) 
				fjy = xh().xK(value);
			else if (Jx.P(name, "DSNOptions")) 
				fjz = q(xh().xN(value));
			else if (Jx.P(name, "DSNReturnInfo")) 
				i = I(xh().xN(value));
			else if (Jx.P(name, "ForceLogin")) 
				fka = xh().xK(value);
			else if (Jx.P(name, "RemoveBCC")) 
				fkb = xh().xK(value);
			else if (Jx.P(name, "SendBufferSize")) 
				fkc = xh().xj(value);
			else if (Jx.P(name, "SessionLogDetails")) 
				fkd = w(value);
			else if (Jx.P(name, "TempPath")) 
				fke = xh().xN(value);
			else base.b(name, value);
		}
		
		/// <summary>
		/// Base reset first, then the class defaults, which also close any open session.
		/// </summary>
		protected override void xp()
		{
			base.xp();
			ResetDefaults();
		}
		
		/// <summary>
		/// P and V are handed to ezt through os and or. fju is created once here and refreshed for
		/// each session.
		/// </summary>
		public Try(object owner, object context)
            : base(owner, context)
		{
			if (owner is TrT)
				fjo = owner as TrT;
			fkf = null;
			fkg = null;
			M = null;
			fju = new TvZ();
			ezt.os(new Zf(P));
			ezt.@or(new Zf(V));
			ResetDefaults();
		}
		
		/// <summary>
		/// The session is closed first; the finally block still frees the message and extension
		/// snapshot and runs the base teardown if closing fails.
		/// </summary>
		public override void xg()
		{
			try
			{
				n(true);
			}
			finally
			{
				FreeAndNil(ref M);
				FreeAndNil(ref fju);
				base.xg();
			}
		}
		
		/// <summary>
		/// Refuses to run while fkf exists, prepares the client and runs the BeforeConnect hook
		/// before Open. If Open fails, the half-built session is torn down with errors ignored and
		/// the failure goes to ie.Gx. Login via n() follows when ForceLogin is on or a username or
		/// OAuth value is set.
		/// </summary>
		public void d(String address, int port)
		{
			if (fkf != null)
				Jx.w(1048579, "The component is already connected");
			E(address, port);
			B(0, "SMTPClient.BeforeConnect.Client", fkf);
			try
			{
				fkf.Open();
			}
			catch (Exception ex)
			{
				try
				{
					n(true);
				}
				catch (Exception)
				{
				}
				ie.Gx(ex);
			}
			l();
			fju.G(fkf);
			B(0, "SMTPClient.AfterConnect.Client", fkf);
			if (fka || !Jx.xY(g) || !Jx.xY(fjp))
				n();
		}
		
		public void u()
		{
			n(false);
		}

		/// <summary>
		/// The file stream is freed even when Send fails. Ju exceptions are rethrown unchanged;
		/// others go to ie.Gx.
		/// </summary>
		public void rn(string fileName)
		{
			if (Jx.xY(fileName))
				Jx.w(1048577, "The filename is not set");
			y();
			try
			{
				System.IO.Stream stream = ie.G(fileName);
				try
				{
					fkf.Send(stream);
				}
				finally
				{
					FreeAndNil(ref stream);
				}
			}
			catch (Ju)
			{
				throw;
			}
			catch (Exception ex)
			{
				ie.Gx(ex);
            }
		}
		
		/// <summary>
		/// With TempPath set, M is written to a GUID-named file under that path, sent through rn
		/// and deleted in finally. Otherwise M is written to a MemoryStream, which is rewound so
		/// reading starts at its beginning and then sent through rr.
		/// </summary>
		public void S()
		{
			if (M == null)
				Jx.w(1048578, "No mail message has been provided");
			y();
			try
			{
				if (!Jx.xY(fke)) {
						string tempFile = SBStrUtils.__Global.PathConcatenate(fke, SBUtils.__Global.GenerateGUID());
          	    	    try
						{
							Tyo writer = new Tyo(null, null);
							try
							{
								writer.IN(M);
								writer.P(tempFile);
							}
							finally
							{
								FreeAndNil(ref writer);
							}
							rn(tempFile);
						}
					finally
					{
						Jx.WK(tempFile);
					}
                }
                else
                {
                    System.IO.Stream stream = new System.IO.MemoryStream();
                    try
                    {
                        Tyo writer = new Tyo(null, null);
                        try
                        {
                            writer.IN(M);
                            writer.a(stream);
                        }
                        finally
                        {
                            FreeAndNil(ref writer);
                        }
                        SBStreams.__Global.StreamRewind(stream);
                        rr(stream);
                    }
                    finally
                    {
                        FreeAndNil(ref stream);
                    }
                }
            }
			catch (Ju) {
					throw;
			}
			catch (Exception ex)
			{
				ie.Gx(ex);
            }
		}
		
		/// <summary>
		/// Sends from the caller's stream as given; it is neither rewound nor freed here.
		/// </summary>
		public void rr(System.IO.Stream stream)
		{
			if (stream == null)
				Jx.w(1048577, "No input stream provided");
			y();
			try
			{
				fkf.Send(stream);
			}
			catch (Exception ex)
			{
				ie.Gx(ex);
            }
		}

		public void re(byte[] data)
		{
			y();
			try
			{
				System.IO.Stream stream = ie.n(data);
				try
				{
					fkf.Send(stream);
				}
				finally
				{
					FreeAndNil(ref stream);
				}
			}
			catch (Ju)
			{
				throw;
			}
			catch (Exception ex)
			{
				ie.Gx(ex);
            }
		}
		
		public String w() { return fjp; }

		public String q() { return T; }
		
		public Tyf R()
		{
			return M;
		}
		
		public string E() { return v; }
		
		public TvZ Gm()
		{
			return fju;
		}
		
		/// <summary>
		/// While a transcript list exists, its text is first copied into r, so the log is current
		/// during a session and still readable after n(bool) frees the list.
		/// </summary>
		public String GG()
		{
			if (fkg != null)
				r = fkg.Text;
			return r;
		}
		
		public String Gj() { return g; }

		public void rF(String value) { fjp = value; }

		public void rs(String value) { T = value; }
		
		/// <summary>
		/// Passing the held instance does nothing and null frees it. Otherwise M is created on
		/// first use and filled from the argument through ig.
		/// </summary>
		public void rc(Tyf message)
		{
			if (message == M)
				return;
			if (message == null)
				FreeAndNil(ref M);
			else {
				if (M == null)
					M = new Tyf();
				M.ig(message);
			}
		}

		/// <summary>
		/// The value is kept for later sessions and also pushed to a live client; rY does the same
		/// for the username.
		/// </summary>
		public void ro(String password)
		{
			v = password;
			if (fkf != null)
				fkf.Password = password;
		}

		public void rY(String userName)
		{
			g = userName;
			if (fkf != null)
				fkf.Username = userName;
		}

		public override JP.AX xh()
		{
			return En.u;
		}
		// 
		// Returns True if the array items contains the string value,
		// otherwise False.
		// 
		private bool ContainsString(string value, string[] items)
		{
			bool found = true;
			int last = (items != null ? items.Length : 0) - 1;
			int index = 0;
			if (index <= last) {
					last++;
					do {
							if (Jx.P(value, items[index]))
							return found;
						index++;
						} while (index != last);
					return false;
				}
			else return false;
		}
		
		private bool ContainsMethod(string value, string[] items)
		{
			bool found = true;
			int last = (items != null ? items.Length : 0) - 1;
			int index = 0;
			if (index <= last) {
					last++;
					do {
							if (Jx.P(value, items[index]))
							return found;
						index++;
						} while (index != last);
					return false;
				}
			else return false;
		}
		// 
		// Returns the first string in the array preferred that also exists
		// in the array supported. If no such string can be found, an empty
		// string is returned.
		// 
		private string FindFirstSupported(string[] preferred, string[] supported)
		{
			int last = (preferred != null ? preferred.Length : 0) - 1;
			int index = 0;
			if (index <= last) {
					last++;
					do {
							if (ContainsMethod(preferred[index], supported)) {
								string match = preferred[index]; 
								return match;
					    	}
						index++;
						} while (index != last);
					string none = "";
					return none;
				}
			else {
				string empty = "";
				return empty;
			}
		}

		/// <summary>
		/// Metaclass singleton returned by xh; Q constructs a Try for the given owner and context.
		/// </summary>
		public class En : TTs.Ad
		{
            internal static readonly En u = new En();
            public override Type xz() { return typeof(Try); }
            public override object Q(object owner, object context) { return new Try(owner, context); }
            public override void Wv() { base.Wv(); }
			public override void Wi()
			{
				base.Wi();
			}
		}
	}
}
