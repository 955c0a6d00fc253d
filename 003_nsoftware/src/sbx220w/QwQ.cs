/*
 * Wraps an SMTP client that is rebuilt on every connect. i builds and configures the client
 * through V, opens it, records the server's capabilities in elh, raises FireBeforeAuth and logs in
 * when a username is set. The send methods require a live client; U closes and releases it and
 * resets the command-tracking state. The sent-text and received-text events are turned into
 * command, command-data and reply notifications, with B and elf tracking the DATA or BDAT phase.
 * km and z expose named settings; the authentication and DSN values are validated and converted by
 * the helpers in the settings region.
 */
using System;
using System.IO;

namespace sbx220w 
{
	/// <summary>
	///   The SMTPClient component sends mail messages to an SMTP server.
	/// </summary>
	public class QwG : QOT
	{
		
		/// <summary>
		/// Event sink taken from the constructor's first argument; every forwarder checks it for
		/// null.
		/// </summary>
		protected QwO eld;
		
		protected string f;
		/// <summary>
		/// Text of the last command sent, without its trailing CRLF; replies are reported against
		/// it.
		/// </summary>
		protected string ele;
		protected bool B;
		protected bool elf;

		protected QwD X;
		protected string elg;
		/// <summary>
		/// Capability snapshot, refilled after each connect and cleared on disconnect.
		/// </summary>
		protected QwQ elh;
		/// <summary>
		/// Username; login is attempted only when this is non-empty.
		/// </summary>
		protected string eli;
		/// <summary>
		/// Comma-separated upper-case mechanism list that C turns into priorities.
		/// </summary>
		protected string elj;
		protected int elk;
		protected bool ell;
		protected short A;
		protected short elm;
		protected bool I;
		protected bool J;
		protected int eln;

		protected string h;

		protected SBSMTPClient.TElSMTPClient y;

		public class wr : QOT.Gz {
			internal static readonly QwG.wr A;
			static wr() { A = new QwG.wr(); }
			public wr() {}
			public override System.Type Lr() { return typeof(QwG); }
			public override Object kF(Object z, Object zG) { return new QwG(z, zG); }
			public override void IF() { base.IF(); }
			public override void Lz() { base.Lz(); }
		}
			
		#region Internal Methods
		/// <summary>
		/// The web tunnel response is copied into eiv only when eiv.n_ is 3; the rest of the call
		/// runs for every connect.
		/// </summary>
		protected void H()
		{
			if (this.eiv.n_ == 3) {
				this.eiv.Lm(y.WebTunnelResponseHeaders.Text);
				this.eiv.Lu(y.WebTunnelResponseBody);
			}
			this.QQU.V(this.y, this.ejc);
		}

		/// <summary>
		/// Priorities fall with position in elj: for "LOGIN,PLAIN,DIGEST-MD5,CRAM-MD5,NTLM" the
		/// count is 5, so LOGIN gets 5, PLAIN 4, DIGEST-MD5 3, CRAM-MD5 2 and NTLM 1, and
		/// AuthSASLPriority takes 3 from the first SASL entry. A mechanism missing from the list
		/// keeps priority 0.
		/// </summary>
		protected void C()
		{
			if (this.y == null)
				return;

			// setup SMTP settings
			this.y.AuthPlainPriority = 0;
			this.y.AuthLoginPriority = 0;
			this.y.AuthSASLPriority = 0;
			this.y.ClearSASLMechanisms();

			string[] auths = SBStrUtils.__Global.StringSplit (elj, ',');

			int authsCount = auths != null ? auths.Length : 0;
			for (int i=0; i<authsCount; i++)
			{
				string auth = auths[i];

				// The match is case-sensitive; Q stores the list in upper case so that it matches
				// here.
				if (SBStrUtils.__Global.StringEquals (auth, "PLAIN"))
					this.y.AuthPlainPriority = authsCount-i;
				else if (SBStrUtils.__Global.StringEquals (auth, "LOGIN"))
					this.y.AuthLoginPriority = authsCount-i;
				else
				{
					if (this.y.AuthSASLPriority == 0)
						this.y.AuthSASLPriority = authsCount-i;
					this.y[auth] = true;
					this.y.set_SASLMechanismPriorities (auth, authsCount-i);
				}
			}

		}
		
		/// <summary>
		/// Builds a new client on every connect and resets the command-tracking state; settings are
		/// copied in before base.O, and the TLS mode is then chosen from eix.V.
		/// </summary>
		protected void V(string Address, int Port)
		{
			this.ele = zE.f();
            B = false;
            elf = false;

            y = new SBSMTPClient.TElSMTPClient ();
            this.K (y);
            y.OnError += new SBUtils.TSBErrorEvent (this.q);
            y.OnProgress += new SBTypes.TSBProgressEvent (this.V);
            y.OnReceived += new SBUtils.TSBReceivedTextDataEvent (this.b);
            y.OnSent += new SBUtils.TSBSentTextDataEvent (this.l);

            ((SBSimpleSSL.TElSimpleSSLClient) y).Address = Address;
            y.AllowBinaryMode = ell;
            y.BinaryChunkSize = elk;
            y.Domain = this.f;
            y. DSNOptions = A;
            y.DSNReturnType = elm;
            ((SBSimpleSSL.TElSimpleSSLClient) y).Port = Port;
            y.RemoveBCC = this.J;
            y.SendBufferSize = eln;
            
            base.O(y);
			switch(eix.V)
			{
				// For eix.V 0 the port decides: 465 uses implicit TLS, 587 uses explicit TLS and
				// any other port uses no TLS.
				case 0: 
				{
					if (Port == 465)
					{
						y.UseSSL = true;
						y.SSLMode = SBSSLCommon.TSBSSLMode.smImplicit;
					}
					else if (Port == 587)
					{
						y.UseSSL = true;
						y.SSLMode = SBSSLCommon.TSBSSLMode.smExplicit;
					}
					else
						y.UseSSL = false;
					break;
				}
				case 1: 
				{
					y.UseSSL = false;
					break;
				}
				case 2: 
				{
					y.UseSSL = true;
					y.SSLMode = SBSSLCommon.TSBSSLMode.smExplicit;
					break;
				}
				case 3: 
				{
					y.UseSSL = true;
					y.SSLMode = SBSSLCommon.TSBSSLMode.smImplicit;
					break;
				}
			}
			
			// Runs after the TLS choice and overrides the authentication priorities with the
			// configured list.
			this.C();

			base.n();
		}
		
		protected void Q()
		{
			if (y == null)
				zE.R(1048579, "The client is not connected");
		}
		
		protected override void v(string Algorithm, string HashAlgorithm, string B64Hash, string rsaHashOID, string[] a)
		{
            if (this.eld != null)
                this.eld.FireExternalSign (Algorithm, HashAlgorithm, B64Hash, rsaHashOID, a); 
		}

        protected override void P(string HostName, string Base64CertificateData, bool[] Accept)
        {
            if (this.eld != null)
                this.eld.FireTLSCertValidate(HostName, Base64CertificateData, Accept);
        }

        protected override void kk(String HostName, String Base64CertificateData)
        {
            if (this.eld != null)
                this.eld.FireTLSCertNeeded(HostName, Base64CertificateData);
        }

        protected override void kL(String ServerKeyExchange, String HintOut)
        {
            if (this.eld != null)
                this.eld.FireTLSPSK(ServerKeyExchange, HintOut);
        }

        protected override void kI(String Version, Boolean[] DropConnection)
        {
            if (this.eld != null)
                this.eld.FireTLSHandshake(Version, DropConnection);
        }

        protected override void T(String Version, String Ciphersuite, String PeerId, byte[] ConnectionId, Boolean[] Abort)
        {
            if (this.eld != null)
                this.eld.FireTLSEstablished(Version, Ciphersuite, PeerId, ConnectionId, Abort);
        }

        protected override void ky(String PeerId)
        {
            if (this.eld != null)
                this.eld.FireTLSShutdown(PeerId);
        }

        protected override void kD(String CertificateStatus, String ResponderId)
        {
            if (this.eld != null)
                this.eld.FireNotification("TLSExtensions.CertificateStatus",CertificateStatus + ";" + ResponderId);
        }

        /// <summary>
        /// Byte-counter callback registered with ejc; it returns 0 when there is no client.
        /// </summary>
        protected long U(object sender)
		{
            if (y == null)
                return 0;
			return y.TotalBytesSent;
		}
		
		protected long O(object sender)
		{
            if (y == null)
                return 0;
			return y.TotalBytesReceived;
		}

		/// <summary>
		/// Cancel is boxed so the handler can set it, then copied back.
		/// </summary>
		protected void V(object sender, long Current, long Total, ref bool Cancel)
		{
			if (this.eld == null)
				return;
            bool[] Cancelb = zE.GP(Cancel);
            this.eld.FireProgress ((Int64) Current, (Int64) Total, Cancelb);
            Cancel = zE.GQ(Cancelb);
		}
		
		/// <summary>
		/// Only the error code reaches the sink; its description is empty and Fatal and Remote are
		/// dropped.
		/// </summary>
		protected void q(object sender, int ErrorCode, bool Fatal, bool Remote)
		{
			if (this.eld != null)
                this.eld.FireError(ErrorCode, "");
		}

		/// <summary>
		/// Ends the data phase on the second reply after DATA: sending "DATA" sets B and clears
		/// elf, the 354 reply only sets elf, and the final reply then finds both set and clears B.
		/// The reply is reported with ele and without a trailing CRLF.
		/// </summary>
		protected void b (Object sender, byte[] text)
		{
			if (this.eld  == null)
				return;

			if (B && elf)
				B = false;
			elf = true;
			string restext = SBUtils.__Global.StringOfBytes (text);

			if (SBStrUtils.__Global.StringEndsWith (restext, "\r\n")) {
				this.eld.FireCommandReply (ele, SBStrUtils.__Global.StringSubstring(restext,zE.S(),((restext != null) ? restext.Length : 0)-2));
			}
			else
				this.eld.FireCommandReply (ele, restext);
		}

		/// <summary>
		/// Outside the data phase each sent chunk counts as a command: it is stored without CRLF,
		/// reported, and elf is cleared. Sending "DATA" exactly, or text starting with "BDAT ",
		/// puts later chunks into FireCommandData under that command.
		/// </summary>
		protected void l(object sender, byte[] text)
		{
			if (this.eld  == null)
				return;
			
			if (!B)
            {
				ele = SBUtils.__Global.StringOfBytes(text);
				if (SBStrUtils.__Global.StringEndsWith (ele, "\r\n"))
					this.ele = SBStrUtils.__Global.StringSubstring(ele,zE.S(),((ele != null) ? ele.Length : 0)-2);
				this.eld.FireCommand (ele);
				elf = false;
				if (SBStrUtils.__Global.StringEquals (ele, "DATA") || SBStrUtils.__Global.StringStartsWith (ele, "BDAT "))
					B = true;
			}
			else
                this.eld.FireCommandData(ele, SBUtils.__Global.StringOfBytes (text));
		}

		#region Low level communication settings unification

		/// <summary>
		/// Validates and normalises an authentication list: entries are trimmed, empty ones
		/// skipped, upper-cased and comma-joined, so " login , cram-md5 " becomes "LOGIN,CRAM-MD5".
		/// Any name other than PLAIN or LOGIN must be creatable by CreateSASLClient, and the probe
		/// client is released right away.
		/// </summary>
		protected string Q (string methods)
		{
			string authMethodsString = SBStrUtils.__Global.StringTrim (methods);
			if (zE.l (authMethodsString))
                zE.R(1048577, "No authentication method(s) specified");

			string[] sml = SBStrUtils.__Global.StringSplit (authMethodsString, ',', true);
			int smlCount = sml != null ? sml.Length : 0;
			string methodsString = zE.f();

			for (int i=0; i<smlCount; i++)
			{
				authMethodsString = SBStrUtils.__Global.StringTrim(sml[i]);

				if (zE.l (authMethodsString))
					continue;

				if (!SBStrUtils.__Global.StringEqualsIgnoreCase (authMethodsString, "PLAIN") && !SBStrUtils.__Global.StringEqualsIgnoreCase (authMethodsString, "LOGIN"))
				{
					SBSASL.TElSASLClient client = SBSASL.__Global.CreateSASLClient(authMethodsString);
					if (client == null)
                        zE.S (1048577, "The following authentication method is not supported: {0}", new object[] { authMethodsString });

					object tmp0 = client;
					zE.J(ref tmp0);
					client = (SBSASL.TElSASLClient) tmp0;
				}

				if (zE.l (methodsString))
					methodsString = SBStrUtils.__Global.StringToUpper (authMethodsString);
				else
					methodsString = methodsString + "," + SBStrUtils.__Global.StringToUpper(authMethodsString);
			}

			// A list of nothing but separators or blanks is rejected here as well.
			if (zE.l(methodsString))
                zE.R(1048577, "No authentication method(s) specified");

			return methodsString;
		}

		/// <summary>
		/// Turns DSN names into bit flags SUCCESS=1, FAILURE=2 and DELAY=4; "SUCCESS,DELAY" gives
		/// 5, and an empty string gives 0.
		/// </summary>
		protected short p (string opts)
		{
			short smo = 0;

			string dsnOptionsString = zE.Y(opts);
			if (zE.l(dsnOptionsString))
				return smo;

			string[] ssmo = SBStrUtils.__Global.StringSplit (dsnOptionsString, ',', true);
			int smoCount = ssmo != null ? ssmo.Length : 0;
			for (int i=0; i<smoCount; i++)
			{
				dsnOptionsString = zE.Y(ssmo[i]);
				if (zE.K (dsnOptionsString, "SUCCESS"))
					smo |= 1;
				else if (zE.K (dsnOptionsString, "FAILURE"))
					smo |= 2;
				else if (zE.K (dsnOptionsString, "DELAY"))
					smo |= 4;
				else
                    zE.S (1048577, "Unsupported DSN options value: {0}", new object[] { dsnOptionsString });
			}

			return smo;
		}

		/// <summary>
		/// "headers" maps to 2 and "full" to 1; any other value sets 2 and is then reported through
		/// zE.S.
		/// </summary>
		protected short E (string ret)
		{
			short smr;

			string dsnOptionsString = zE.Y(ret);
			if (zE.K (dsnOptionsString, "headers"))
				smr = 2;
			else if (zE.K (dsnOptionsString, "full"))
				smr = 1;
			else
			{
				smr = 2;
                zE.S (1048577, "Unsupported value for DSN return info: {0}", new object[] { dsnOptionsString });
			}

			return smr;
		}

		/// <summary>
		/// Inverse of p: 5 gives "SUCCESS,DELAY," and the last comma is then removed, giving
		/// "SUCCESS,DELAY"; 0 returns the empty string at once.
		/// </summary>
		protected string R (short dsnOptions)
		{
			string dsnOptionsString = zE.f();

			if (dsnOptions == 0)
				return dsnOptionsString;

			if ((1 & dsnOptions) > 0)
				dsnOptionsString += "SUCCESS" + ",";

			if ((2 & dsnOptions) > 0)
				dsnOptionsString += "FAILURE" + ",";

			if ((4 & dsnOptions) > 0)
				dsnOptionsString += "DELAY" + ",";

			return SBStrUtils.__Global.StringRemove (dsnOptionsString, ((dsnOptionsString != null) ? dsnOptionsString.Length : 0)-1, 1);
		}

		/// <summary>
		/// Only 1 maps to FULL; every other value, including 0, reads as HEADERS.
		/// </summary>
		protected string M (short dsnReturnType)
		{
			if (dsnReturnType == 1)
				return "FULL";
			else
				return "HEADERS";
		}

		#endregion
		
		/// <summary>
		/// Named-setting getter; every value except Authentications is formatted through Ly().LB,
		/// and the DSN fields are turned back into names first.
		/// </summary>
		protected override string km(string pO)
		{
            QwG z = this;
			if (zE.K (pO, "Authentications"))
				return this.elj;
			else if (zE.K (pO, "BinaryChunkSize"))
				return this.Ly().LB(this.elk);
			else if (zE.K (pO, "BinaryMode"))
				return this.Ly().LB(this.ell);
			else if (zE.K (pO, "DSNOptions"))
				return this.Ly().LB(z.R (this.A));
			else if (zE.K (pO, "DSNReturnInfo"))
				return this.Ly().LB(this.M(this.elm));
			else if (zE.K (pO, "ForceLogin"))
				return this.Ly().LB(this.I);
			else if (zE.K (pO, "RemoveBCC"))
				return this.Ly().LB(this.J);
			else if (zE.K (pO, "SendBufferSize"))
				return this.Ly().LB(this.eln);
			else if (zE.K (pO, "TempPath"))
				return this.Ly().LB(this.h);
			else return base.km(pO);

		}
		
		/// <summary>
		/// Named-setting setter; Authentications and the two DSN settings go through Q, p and E, so
		/// their values are checked before they are stored.
		/// </summary>
		protected override void z(string pO, string cC)
		{
            QwG z = this;
			if (zE.K (pO, "Authentications"))
				this.elj = z.Q (this.Ly().R(cC));
			else if (zE.K (pO, "BinaryChunkSize"))
				this.elk = this.Ly().M(cC);
			else if (zE.K (pO, "BinaryMode"))
				this.ell = this.Ly().S(cC);
			else if (zE.K (pO, "DSNOptions"))
				this.A = z.p (this.Ly().R(cC));
			else if (zE.K (pO, "DSNReturnInfo"))
				this.elm = z.E (this.Ly().R(cC));
			else if (zE.K (pO, "ForceLogin"))
				this.I = this.Ly().S(cC);
			else if (zE.K (pO, "RemoveBCC"))
				this.J = this.Ly().S(cC);
			else if (zE.K (pO, "SendBufferSize"))
				this.eln = this.Ly().M(cC);
			else if (zE.K (pO, "TempPath"))
				this.h = this.Ly().R(cC);
			else base.z(pO, cC);
		}
		
		#endregion

		#region Public Methods

		/// <summary>
		/// Defaults: five authentication mechanisms, 65536-byte binary chunks, a 1048576-byte send
		/// buffer, DSN return type 2 (HEADERS), and ForceLogin and RemoveBCC on. The byte counters
		/// are registered with ejc here.
		/// </summary>
		public QwG(object z, object zG) : base(z, zG)
		{
			
      if (z is QwO)
          this.eld = (QwO)z;
			this.y = null;
			this.f = zE.f();
            this.ele = zE.f();
			this.B = false;
			this.elf = false;
			this.X = null;
			this.elg = zE.f();
			this.elh = new QwQ();
			this.eli = zE.f();
			this.elj = "LOGIN,PLAIN,DIGEST-MD5,CRAM-MD5,NTLM";
			this.elk = 65536;
			this.ell = false;
			this.A = 0;
			this.elm = 2;
			this.I = true;
			this.J = true;
			this.eln = 1048576;
			this.h = zE.f();
			ejc.nn(new QQw (this.U));
            ejc.nO(new QQw (this.O));
		}

		/// <summary>
		/// Releases all resources used by this object.
		/// </summary>
		public override void Lu()
		{
			// Disconnects first; the finally block releases the message and the capability
			// snapshot even if disconnecting fails.
			try
			{
				this.U();
			}
			finally
			{
				object tmp0 = this.X;
				zE.J(ref tmp0);
				this.X = (QwD) tmp0;
				tmp0 = this.elh;
				zE.J(ref tmp0);
				this.elh = (QwQ) tmp0;
				base.Lu();
			}
		}

		/// <summary>
		///   Connects to the host.
		/// </summary>
		/// 
		/// <param name="smh">The name of the host.</param>
		/// <param name="smb">The port where the server is listening.</param>  
		public void i (string smh, int smb)
		{
			// A second connect while a client exists is rejected with code 1048579.
			if (y != null)
                zE.R(1048579, "The component is already connected");
            this.V(smh, smb);

			this.l(0, "SMTPClient.BeforeConnect.Client", y);
			try
			{
				y.Open();
			}
			catch (System.Exception E)
			{
				// Cleanup errors are swallowed so that the open failure is the one Qys.Pm reports.
				try
				{
					U();
				}
				catch (System.Exception)
				{
				}
				Qys.Pm(E);
			}


			this.H();
			elh.S (y);

			this.l(0, "SMTPClient.AfterConnect.Client", y);

			if (this.eld != null)
                this.eld.FireBeforeAuth();

			// eli and elg are read only after FireBeforeAuth returns, so credentials set during
			// that event are used.
			if (!zE.l (eli))
			{
				try
				{
					y.AllowAuthentication = true;
					y.ForceAuthentication = this.I;
					y.Username = eli;
					// A password with the "oauth:" prefix switches to XOAUTH2 alone, and the text
					// after the six-character prefix is sent as the password.
					if (!SBStrUtils.__Global.StringStartsWith (elg, "oauth:", true))
						y.Password = elg;
					else
					{
						// Switch to using XOAUTH2 SASL mechanism

						y.AuthLoginPriority = 0;
						y.AuthPlainPriority = 0;
						y.AuthSASLPriority = 10;
						y.ClearSASLMechanisms ();
						y["XOAUTH2"] = true;
						y.set_SASLMechanismPriorities ("XOAUTH2", 100);
						y.Password = SBStrUtils.__Global.StringSubstring (elg, (zE.S() + 6));
					}
					y.Login();
				}
				catch (System.Exception E)
				{
					Qys.Pm(E);
				}
			}
            
            
		}

		/// <summary>
		///   Disconnects from the host.
		/// </summary>
		public void U()
		{
			if (y == null)
				return;
			elh.l();

			try 
			{
                eja.Clear();
				y.Close(false);
			}
			catch (Exception E)
			{
				Qys.Pm(E);
			}
			finally
			{
				this.ele = zE.f();
                B = false;
                elf = false;
                base.Q();
       			object tmp0 = y;
       			zE.J(ref tmp0);
       			y = (SBSMTPClient.TElSMTPClient) tmp0;
			}
		}

		/// <summary>
		///   Sends the file.
		/// </summary>
		/// 
		/// <param name="smm">The local filename of the file to send.</param>
		public void t (string smm)
		{
			if (zE.l (smm))
				zE.R(1048577, "The filename is not set");

			this.Q();
			try
			{
				System.IO.Stream sms = Qys.V(smm);
				try
				{
					y.Send (sms);
				}
				finally
				{
					object tmp0 = sms;
					zE.J(ref tmp0);
					sms = (System.IO.Stream) tmp0;
				}
			}
			catch (zi)
			{
				throw;
			}
			catch (System.Exception E)
			{
				Qys.Pm(E);
			}
		}

		/// <summary>
		///   Sends the mail message.
		/// </summary>
		public void K()
		{
			if (this.X == null)
                zE.R(1048578, "No mail message has been provided");
						
			this.Q();
			try 
			{
				if (!zE.l(h))
				{
					string smn = SBStrUtils.__Global.PathConcatenate (h, SBUtils.__Global.GenerateGUID ());
					try
					{
						QrO smo = new QrO (null, null);
						try
						{
							smo.Cm (this.X);
							smo.S (smn);
						}
						finally
						{
							object tmp0 = smo;
							zE.J(ref tmp0);
							smo = (QrO) tmp0;
						}
	
						this.t (smn);
					}
					finally
					{
						zE.GB (smn);
					}
				}
				else
				{
					System.IO.Stream sms = new System.IO.MemoryStream ();
					try
					{
						QrO smn = new QrO (null, null);
						try
						{
							smn.Cm (this.X);
							smn.R (sms);
						}
						finally
						{
							object tmp1 = smn;
							zE.J(ref tmp1);
							smn = (QrO) tmp1;
						}
	
						SBStreams.__Global.StreamRewind (sms);
						this.d (sms);
					}
					finally
					{
						object tmp2 = sms;
						zE.J(ref tmp2);
						sms = (System.IO.Stream) tmp2;
					}
				}
			}
			catch (zi)
			{
				throw;
			}
			catch (System.Exception E)
			{
				Qys.Pm(E);
			}
		}

		/// <summary>
		///   Sends the mail message.
		/// </summary>
		/// 
		/// <param name="smt">A stream containing the message contents.</param> 
		public void d (System.IO.Stream smt)
		{
			if (smt == null)
                zE.R(1048577, "No input stream provided");
			
			this.Q();
			try 
			{
				y.Send (smt);
			}
			catch (System.Exception E)
			{
				Qys.Pm(E);
			}
		}

		/// <summary>
		/// The byte array is wrapped in a stream by Qys.U and sent as-is; there is no null check.
		/// </summary>
		public void n (byte[] smt)
		{
			this.Q();
			try
			{
				System.IO.Stream sms = Qys.U(smt);
				try
				{
					y.Send (sms);
				}
				finally
				{
					object tmp0 = sms;
					zE.J(ref tmp0);
					sms = (System.IO.Stream) tmp0;
				}
			}
			catch (zi)
			{
				throw;
			}
			catch (System.Exception E)
			{
				Qys.Pm(E);
			}
		}
		
		#region Properties

		/// <summary>
		///   The object domain.
		/// </summary>
		public string b()
		{
			return this.f;
		}

		public QwD E()
		{
			return this.X;
		}

		public string n()
		{
			return this.elg;
		}

		public QwQ S()
		{
			return this.elh;
		}

		public string R()
		{
			return this.eli;
		}

		public void x(string pV)
		{
			this.f = pV;
		}

		/// <summary>
		/// Setting the current instance does nothing; null releases the message, and any other
		/// value is copied into an owned QwD, so later changes to pV do not reach the stored
		/// message.
		/// </summary>
		public void a(QwD pV)
		{
            if (pV == this.X)
                return;
            if (pV == null)
            {
                object tmp0 = this.X;
                zE.J(ref tmp0);
                this.X = (QwD) tmp0;
            }
            else {
    			if (this.X == null)
    				this.X = new QwD();
    			this.X.ko(pV);
            }
		}

		/// <summary>
		/// The new password also reaches a live client; the "oauth:" handling happens only in i.
		/// </summary>
		public void Y(string pV)
		{
			this.elg = pV;
			if (y != null)
				y.Password = pV;
		}

		public void V(string smv)
		{
			this.eli = smv;
			if (y != null)
				y.Username = smv;
		}
		#endregion

		public override zp.GL Ly()
		{
			return QwG.wr.A;
		}

		#endregion
	}
	
	#region Internal
	/// <summary>
	/// Server capability snapshot. l clears every flag and the size, and S refills them from the
	/// client only when EHLO is supported, so without EHLO every value stays false or 0.
	/// </summary>
	public class QwQ : zs
	{

		protected internal bool B;
		protected internal bool V;
		protected internal bool R;
		protected internal bool I;
		protected internal bool ela;
		protected internal bool elb;
		protected internal int elc;
		protected internal bool K;
		protected internal bool u;
		protected internal bool q;

		protected internal void l()
		{
			B = false;
			V = false;
			R = false;
			I = false;
			ela = false;
			elb = false;
			elc = 0;
			this.K = false;
			u = false;
			q = false;
		}
		
		protected internal void S(SBSMTPClient.TElSMTPClient Client)
		{
		    QwQ z = this;
            z.l();
			if (Client == null)
				return;
			R = Client.ExtensionEHLOSupported;
			if (R)
			{
				B = Client.ExtensionAuthLoginSupported;
				V = Client.ExtensionAuthPlainSupported;
				I = Client.ExtensionBinarySupported;
				ela = Client.ExtensionChunkingSupported;
				elb = Client.ExtensionDSNSupported;
				elc = Client.MaxMessageSize;
				this.K = Client.ExtensionSASLLoginSupported;
				u = Client.ExtensionSizeSupported;
				q = Client.ExtensionStatusCodesSupported;
			}
		}
		
		/// <summary>
		/// A null source resets the snapshot; a source that is not a QwQ goes to zE.Y before any
		/// field is copied.
		/// </summary>
		public override void ko (zs piSource)
		{
            QwQ z = this;
			if (piSource == null)
			{
				z.l();
				return;
			}
            if (! ((Object) piSource is QwQ))
                zE.Y();
			base.ko (piSource);
            B = ((QwQ) (Object) piSource).B;
            V = ((QwQ) (Object) piSource).V;
            R = ((QwQ) (Object) piSource).R;
            I = ((QwQ) (Object) piSource).I;
            ela = ((QwQ) (Object) piSource).ela;
            elb = ((QwQ) (Object) piSource).elb;
            elc = ((QwQ) (Object) piSource).elc;
            this.K = ((QwQ) (Object) piSource).K;
            u = ((QwQ) (Object) piSource).GX();
            q = ((QwQ) (Object) piSource).q;
		}
		
		public override zs Lj()
		{
			return new QwQ();
		}

		public QwQ()
		{
			QwQ z = this;
            z.l();
		}
		
		/// <summary>
		///   Releases all resources used by this object.
		/// </summary>
		public override void Lu()
		{
			base.Lu();
		}
		public bool Q()
		{
			return B;
		}
		public bool f()
		{
			return V;
		}
		public bool M()
		{
			return R;
		}
		public bool i()
		{
			return I;
		}
		public bool J()
		{
			return ela;
		}
		public bool Y()
		{
			return elb;
		}
		public int n()
		{
			return elc;
		}
		public bool S()
		{
			return this.K;
		}
		public bool d()
		{
			return u;
		}
		public bool Z()
		{
			return q;
		}
		
        /// <summary>
        /// Returns the same value as d; ko reads the size-extension flag through it.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
		public bool GX()
		{
		    QwQ z = this;
            return z.d();
		}
	}

	/// <summary>
	/// List whose Lq creates QwQ items and whose Lc creates another Qwn.
	/// </summary>
	public class Qwn : zm, System.Collections.IList
	{
		public override zm Lc()
		{
			return new Qwn ();
		}
		
		public override zs Lq()
		{
			return new QwQ ();
		}
		public Qwn ()
		{
		}
		
		/// <summary>
		///   Releases all resources used by this object.
		/// </summary>
		public override void Lu()
		{
			base.Lu();
		}
	}
	#endregion
}
