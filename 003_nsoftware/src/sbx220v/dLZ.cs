/*
 * Drives an SMTP client session. H builds a TElSMTPClient from the stored settings through V,
 * opens it, records the server's extensions in J and logs in when a username is set. L closes and
 * releases the client, and sG calls L. F, rJ, ro and ru send the stored message, a file, a stream
 * or a byte array through the open client. The sent and received handlers track the last command
 * and whether message data is flowing, so each line is reported to the dLR owner as a command,
 * command data or a reply.
 */
using System;
using System.IO;
using SBXCertificateManager;
using SBWebDAVClient;
using SBWebSocketClient;
using SBWebSocketServer;
using SBSMTPClient;
using SBStrUtils;
using SBUtils;
using SBCrypto;
using SBImplicitTLS;
using SBEncryptedMessages;
using SBPGPKeys;
using SBEmailMessage;
using SBTSPClient;
using SBX509;
using SBDADES;
using SBJSON;
using SBPGPBase;
using SBABPCommon;
using SBClientHello;
using SBRand;
using SBBinaryTreeBasic;
using SBBinaryTreeAVL;
using SBBinaryTreeRB;
using SBSMIMECommon;
using SBSMIMEMessages;
using SBSMIME;
using SBLDAPMessage;
using SBLDAPUtils;
using SBMHTML;
using SBASN1Tree;
using SBASN1CryptKey;
using SBSocket;
using SBRandom;
using SBCRLCommon;
using SBCryptoProv;
using SBHTTPCommon;
using SBSubsetSum;
using SBCAdESCommon;
using SBXAdESCommon;
using SBXMLBase;
using SBXMLTreeBasic;
using SBJWT;
using SBJCEKMNK;

namespace sbx220v
{
	public class dLZ : dnF
	{
		// Fields
		
		protected dLR eoo;
		
		protected String eop;
		
		/// <summary>
		/// Text of the last command sent, stripped of its CRLF; replies are reported against it.
		/// </summary>
		protected String eoq;
		
		/// <summary>
		/// True from the moment DATA or a "BDAT " command is sent until the reply that closes the
		/// data phase; while it is set, outgoing bytes are reported as command data.
		/// </summary>
		protected bool eor;
		
		protected bool eos;
		
		protected dkM q;
		
		protected String eot;
		
		protected dLu J;
		
		protected String n;
		
		/// <summary>
		/// Comma-separated, upper-case authentication methods in descending priority; sz validates
		/// new values and d applies them.
		/// </summary>
		protected String eou;
		
		protected int eov;
		
		protected bool eow;
		
		protected short eox;
		
		protected short W;
		
		protected bool eoy;
		
		protected bool eoz;
		
		protected int C;
		
		protected String epa;
		
		protected SBSMTPClient.TElSMTPClient u;
		
		protected void y()
		{
			if (eme.t_ == 3)
			{
				eme.Rt(this.u.WebTunnelResponseHeaders.Text);
				eme.Ru(this.u.WebTunnelResponseBody);
			}
			ddn.Ci(this.u, eml);
		}
		
		protected void d()
		{
			if (this.u == null)
				return ;
			// All priorities and SASL mechanisms are cleared first, so only the methods listed in
			// eou end up enabled.
			this.u.AuthPlainPriority = 0;
			this.u.AuthLoginPriority = 0;
			this.u.AuthSASLPriority = 0;
			this.u.ClearSASLMechanisms();
			String[] methods = SBStrUtils.__Global.StringSplit(eou, ',');
			int count = methods != null ? methods.Length : 0;
			for (int index = 0; index < count; index++)
			{
				String method = methods[index];
				// Earlier entries get higher priority. For the default
				// "LOGIN,PLAIN,DIGEST-MD5,CRAM-MD5,NTLM", count is 5, giving LOGIN 5, PLAIN 4,
				// DIGEST-MD5 3, CRAM-MD5 2 and NTLM 1.
				int priority = count - index;
				if (SBStrUtils.__Global.StringEquals(method, "PLAIN"))
					this.u.AuthPlainPriority = priority;
				else if (SBStrUtils.__Global.StringEquals(method, "LOGIN"))
					this.u.AuthLoginPriority = priority;
				else
				{
					// The overall SASL priority takes the value of the first SASL entry, which is
					// 3 in the default list; later SASL entries do not lower it.
					if (this.u.AuthSASLPriority == 0)
						this.u.AuthSASLPriority = priority;
					this.u[method] = true;
					this.u.set_SASLMechanismPriorities(method, priority);
				}
			}
		}
		
		protected void V(String address, int port)
		{
			// Command tracking is reset before a new client is built, so no state from an earlier
			// session leaks into its events.
			eoq = ZS.Q();
			eor = false;
			eos = false;
			this.u = new SBSMTPClient.TElSMTPClient();
			V((SBSimpleSSL.TElCustomSimpleSSLClient) this.u);
			this.u.OnError += v;
			this.u.OnProgress += R;
			this.u.OnReceived += N;
			this.u.OnSent += T;
			((SBSimpleSSL.TElSimpleSSLClient) this.u).Address = address;
			this.u.AllowBinaryMode = eow;
			this.u.BinaryChunkSize = eov;
			this.u.Domain = eop;
			this.u.DSNOptions = eox;
			this.u.DSNReturnType = this.W;
			((SBSimpleSSL.TElSimpleSSLClient) this.u).Port = port;
			this.u.RemoveBCC = eoz;
			this.u.SendBufferSize = this.C;
			Q(this.u);
			// emg.s selects the TLS mode. 0 chooses by port: 465 gives implicit TLS, 587 gives
			// explicit TLS and any other port gets none. 1 disables TLS, 2 forces explicit and 3
			// forces implicit; other values leave the client's defaults.
			switch (emg.s)
			{
				case 0:
					if (port == 465)
					{
						this.u.UseSSL = true;
						this.u.SSLMode = SBSSLCommon.TSBSSLMode.smImplicit;
					}
					else if (port == 587)
					{
						this.u.UseSSL = true;
						this.u.SSLMode = SBSSLCommon.TSBSSLMode.smExplicit;
					}
					else
						this.u.UseSSL = false;
					break;
				case 1:
					this.u.UseSSL = false;
					break;
				case 2:
					this.u.UseSSL = true;
					this.u.SSLMode = SBSSLCommon.TSBSSLMode.smExplicit;
					break;
				case 3:
					this.u.UseSSL = true;
					this.u.SSLMode = SBSSLCommon.TSBSSLMode.smImplicit;
					break;
			}
			// d must run after the client exists, since it returns at once when u is null.
			d();
			JC();
		}
		
		protected void V()
		{
			if (this.u == null)
				ZS.j(1048579, "The client is not connected");
		}
		
		// Event handlers
		
		protected override void E(String operationId, String hashAlgorithm, String pars, String data, String[] signedData)
		{
			if (eoo != null)
				eoo.FireExternalSign(operationId, hashAlgorithm, pars, data, signedData);
		}
		
		protected override void k(String serverHost, String serverIP, bool[] accept)
		{
			if (eoo != null)
				eoo.FireTLSCertValidate(serverHost, serverIP, accept);
		}
		
		protected override void CC(String host, String caNames)
		{
			if (eoo != null)
				eoo.FireTLSCertNeeded(host, caNames);
		}
		
		protected override void Cs(String host, String hint)
		{
			if (eoo != null)
				eoo.FireTLSPSK(host, hint);
		}
		
		protected override void Cr(String host, bool[] abort)
		{
			if (eoo != null)
				eoo.FireTLSHandshake(host, abort);
		}
		
		protected override void t(String host, String version, String ciphersuite, byte[] connectionId, bool[] abort)
		{
			if (eoo != null)
				eoo.FireTLSEstablished(host, version, ciphersuite, connectionId, abort);
		}
		
		protected override void Ci(String host)
		{
			if (eoo != null)
				eoo.FireTLSShutdown(host);
		}
		
		protected override void CJ(String host, String status)
		{
			if (eoo != null)
				eoo.FireNotification("TLSExtensions.CertificateStatus", host + ";" + status);
		}
		
		protected long sl(Object sender)
		{
			if (this.u == null)
				return 0L;
			return this.u.TotalBytesSent;
		}
		
		protected long sv(Object sender)
		{
			if (this.u == null)
				return 0L;
			return this.u.TotalBytesReceived;
		}
		
		protected void R(Object sender, long total, long current, ref bool cancel)
		{
			if (eoo == null)
				return ;
			// The cancel flag goes to the sink as a bool array, and the value read back from it is
			// written to the caller's ref parameter, so a handler can cancel.
			bool[] cancelBox = ZS.rq(cancel);
			eoo.FireProgress(total, current, cancelBox);
			cancel = ZS.rC(cancelBox);
		}
		
		protected void v(Object sender, int errorCode, bool fatal, bool remote)
		{
			if (eoo != null)
				eoo.FireError(errorCode, "");
		}
		
		protected void N(Object sender, byte[] data)
		{
			if (eoo == null)
				return ;
			// Trace for DATA: sending it sets eor and clears eos. The server's go-ahead reply only
			// sets eos, and the reply after the message body finds both flags set and ends data
			// mode.
			if (eor && eos)
				eor = false;
			eos = true;
			String reply = SBUtils.__Global.StringOfBytes(data);
			if (SBStrUtils.__Global.StringEndsWith(reply, "\r\n"))
			{
				// The trailing CRLF is dropped by keeping length - 2 characters, so "250 OK\r\n",
				// of length 8, becomes the 6-character "250 OK".
				int length = reply != null ? reply.Length : 0;
				reply = SBStrUtils.__Global.StringSubstring(reply, ZS.m(), length - 2);
			}
			eoo.FireCommandReply(eoq, reply);
		}
		
		protected void T(Object sender, byte[] data)
		{
			if (eoo == null)
				return ;
			// In data mode, outgoing bytes are message content and are reported against the DATA
			// or BDAT command rather than as a new command.
			if (eor)
				eoo.FireCommandData(eoq, SBUtils.__Global.StringOfBytes(data));
			else
			{
				eoq = SBUtils.__Global.StringOfBytes(data);
				if (SBStrUtils.__Global.StringEndsWith(eoq, "\r\n"))
				{
					int length = eoq != null ? eoq.Length : 0;
					eoq = SBStrUtils.__Global.StringSubstring(eoq, ZS.m(), length - 2);
				}
				eoo.FireCommand(eoq);
				eos = false;
				// DATA must match exactly, while BDAT is matched by prefix because its line also
				// carries a chunk size.
				if (SBStrUtils.__Global.StringEquals(eoq, "DATA") || SBStrUtils.__Global.StringStartsWith(eoq, "BDAT "))
					eor = true;
			}
		}
		
		// Value conversions
		
		protected String sz(String value)
		{
			// Normalizes an authentication list. For example, " login , cram-md5" becomes
			// "LOGIN,CRAM-MD5". Blank entries are skipped, and a list with nothing left is
			// reported with code 1048577.
			String method = SBStrUtils.__Global.StringTrim(value);
			if (ZS.sf(method))
				ZS.j(1048577, "No authentication method(s) specified");
			String[] parts = SBStrUtils.__Global.StringSplit(method, ',', true);
			int count = parts != null ? parts.Length : 0;
			String result = ZS.Q();
			for (int index = 0; index < count; index++)
			{
				method = SBStrUtils.__Global.StringTrim(parts[index]);
				if (ZS.sf(method))
					continue;
				if (!SBStrUtils.__Global.StringEqualsIgnoreCase(method, "PLAIN") && !SBStrUtils.__Global.StringEqualsIgnoreCase(method, "LOGIN"))
				{
					// Every name other than PLAIN and LOGIN must be one for which CreateSASLClient
					// returns a client; the created client is not kept and goes straight to ZS.sh.
					SBSASL.TElSASLClient saslClient = SBSASL.__Global.CreateSASLClient(method);
					if (saslClient == null)
						ZS.l(1048577, "The following authentication method is not supported: {0}", new Object[] { method });
					Object obj = saslClient;
					ZS.sh(ref obj);
					saslClient = ((SBSASL.TElSASLClient) obj);
				}
				if (ZS.sf(result))
					result = SBStrUtils.__Global.StringToUpper(method);
				else
					result = result + "," + SBStrUtils.__Global.StringToUpper(method);
			}
			if (ZS.sf(result))
				ZS.j(1048577, "No authentication method(s) specified");
			return result;
		}
		
		protected short rq(String value)
		{
			// Unset or empty input yields 0. Otherwise each entry ORs in a bit, so "SUCCESS,DELAY"
			// gives 1 | 4 = 5, and any unknown entry is reported with code 1048577.
			short options = 0;
			String option = ZS.sx(value);
			if (ZS.sf(option))
				return options;
			String[] parts = SBStrUtils.__Global.StringSplit(option, ',', true);
			int count = parts != null ? parts.Length : 0;
			for (int index = 0; index < count; index++)
			{
				option = ZS.sx(parts[index]);
				if (ZS.H(option, "SUCCESS"))
					options |= 1;
				else if (ZS.H(option, "FAILURE"))
					options |= 2;
				else if (ZS.H(option, "DELAY"))
					options |= 4;
				else
					ZS.l(1048577, "Unsupported DSN options value: {0}", new Object[] { option });
			}
			return options;
		}
		
		protected short rC(String value)
		{
			String info = ZS.sx(value);
			short returnType = default;
			if (ZS.H(info, "headers"))
				returnType = 2;
			else if (ZS.H(info, "full"))
				returnType = 1;
			else
				ZS.l(1048577, "Unsupported value for DSN return info: {0}", new Object[] { info });
			return returnType;
		}
		
		protected String rs(short options)
		{
			String result = ZS.Q();
			// The list is built with a trailing comma that is removed at the end, so 5 gives
			// "SUCCESS,DELAY," and then "SUCCESS,DELAY"; 0 returns the empty string early.
			if (options == 0)
				return result;
			if ((1 & options) > 0)
				result = String.Concat(result, "SUCCESS", ",");
			if ((2 & options) > 0)
				result = String.Concat(result, "FAILURE", ",");
			if ((4 & options) > 0)
				result = String.Concat(result, "DELAY", ",");
			int length = result != null ? result.Length : 0;
			return SBStrUtils.__Global.StringRemove(result, length - 1, 1);
		}
		
		protected String rr(short returnType)
		{
			// Only 1 reads back as "FULL"; any other value, including the default 2 that rC
			// produces for "headers", reads back as "HEADERS".
			if (returnType == 1)
				return "FULL";
			return "HEADERS";
		}
		
		// Base class calls
		
		protected override String Cw(String name)
		{
			dLZ self = this;
			// Reads a property by name; names not listed here fall through to the base class.
			if (ZS.H(name, "Authentications"))
				return eou;
			else if (ZS.H(name, "BinaryChunkSize"))
				return si().so(eov);
			else if (ZS.H(name, "BinaryMode"))
				return si().so(eow);
			else if (ZS.H(name, "DSNOptions"))
				return si().so(self.rs(eox));
			else if (ZS.H(name, "DSNReturnInfo"))
				return si().so(self.rr(this.W));
			else if (ZS.H(name, "ForceLogin"))
				return si().so(eoy);
			else if (ZS.H(name, "RemoveBCC"))
				return si().so(eoz);
			else if (ZS.H(name, "SendBufferSize"))
				return si().so(this.C);
			else if (ZS.H(name, "TempPath"))
				return si().so(epa);
			else
				return base.Cw(name);
		}
		
		protected override void z(String name, String value)
		{
			dLZ self = this;
			// Authentication and DSN values pass through sz, rq and rC before assignment. The
			// stored fields are read only when V builds the next client, apart from ForceLogin,
			// which is read at login, and TempPath, which F reads.
			if (ZS.H(name, "Authentications"))
				eou = self.sz(si().X(value));
			else if (ZS.H(name, "BinaryChunkSize"))
				eov = si().K(value);
			else if (ZS.H(name, "BinaryMode"))
				eow = si().g(value);
			else if (ZS.H(name, "DSNOptions"))
				eox = self.rq(si().X(value));
			else if (ZS.H(name, "DSNReturnInfo"))
				this.W = self.rC(si().X(value));
			else if (ZS.H(name, "ForceLogin"))
				eoy = si().g(value);
			else if (ZS.H(name, "RemoveBCC"))
				eoz = si().g(value);
			else if (ZS.H(name, "SendBufferSize"))
				this.C = si().K(value);
			else if (ZS.H(name, "TempPath"))
				epa = si().X(value);
			else
				base.z(name, value);
		}
		
		public dLZ(Object owner, Object context) : base(owner, context)
		{
			// Events are relayed only when the owner is a dLR; otherwise eoo stays null and every
			// event is dropped.
			if (owner is dLR)
				eoo = ((dLR) owner);
			this.u = null;
			eop = ZS.Q();
			eoq = ZS.Q();
			eor = false;
			eos = false;
			q = null;
			eot = ZS.Q();
			this.J = new dLu();
			this.n = ZS.Q();
			eou = "LOGIN,PLAIN,DIGEST-MD5,CRAM-MD5,NTLM";
			eov = 65536;
			eow = false;
			eox = 0;
			this.W = 2;
			eoy = true;
			eoz = true;
			this.C = 1048576;
			epa = ZS.Q();
			eml.ai(new ddy(sl));
			eml.aa(new ddy(sv));
		}
		
		public override void sG()
		{
			dLZ self = this;
			// Disconnect runs first, and the message and extension snapshot are released in
			// finally even if L throws.
			try
			{
				self.L();
			}
			finally
			{
				Object obj = q;
				ZS.sh(ref obj);
				q = ((dkM) obj);
				obj = this.J;
				ZS.sh(ref obj);
				this.J = ((dLu) obj);
				base.sG();
			}
		}
		
		public void H(String address, int port)
		{
			dLZ self = this;
			if (this.u != null)
				ZS.j(1048579, "The component is already connected");
			self.V(address, port);
			base.W(0, "SMTPClient.BeforeConnect.Client", this.u);
			System.Exception error;
			try
			{
				// If Open fails, L is tried to discard the half-built client with its own errors
				// ignored, and the original exception goes to dyH.Mt.
				this.u.Open();
			}
			catch (System.Exception ex)
			{
				try
				{
					self.L();
				}
				catch (System.Exception)
				{
				}
				error = ex;
				dyH.Mt(error);
			}
			self.y();
			this.J.V(this.u);
			base.W(0, "SMTPClient.AfterConnect.Client", this.u);
			if (eoo != null)
				eoo.FireBeforeAuth();
			// Login is tried only when a username has been set; otherwise the session stays
			// ubribemexated after connect.
			if (!ZS.sf(this.n))
			{
				try
				{
					this.u.AllowAuthentication = true;
					this.u.ForceAuthentication = eoy;
					this.u.Username = this.n;
					// A password starting with "oauth:" switches the login to XOAUTH2 only. LOGIN
					// and PLAIN are set to 0 and other SASL mechanisms are cleared, overriding d.
					// The rest of the string is the token, so "oauth:abc" sends "abc"; 6 is the
					// length of "oauth:".
					if (!SBStrUtils.__Global.StringStartsWith(eot, "oauth:", true))
						this.u.Password = eot;
					else
					{
						this.u.AuthLoginPriority = 0;
						this.u.AuthPlainPriority = 0;
						this.u.AuthSASLPriority = 10;
						this.u.ClearSASLMechanisms();
						this.u["XOAUTH2"] = true;
						this.u.set_SASLMechanismPriorities("XOAUTH2", 100);
						this.u.Password = SBStrUtils.__Global.StringSubstring(eot, ZS.m() + 6);
					}
					this.u.Login();
				}
				catch (System.Exception ex)
				{
					error = ex;
					dyH.Mt(error);
				}
			}
		}
		
		public void L()
		{
			dLZ self = this;
			if (this.u == null)
				return ;
			// Extension flags are cleared before closing. Command state, Jq and the client release
			// run in finally, so they happen even if Close throws.
			this.J.X();
			try
			{
				try
				{
					emj.Clear();
					this.u.Close(false);
				}
				catch (System.Exception ex)
				{
					dyH.Mt(ex);
				}
			}
			finally
			{
				eoq = ZS.Q();
				eor = false;
				eos = false;
				self.Jq();
				Object obj = this.u;
				ZS.sh(ref obj);
				this.u = ((SBSMTPClient.TElSMTPClient) obj);
			}
		}
		
		public void rJ(String fileName)
		{
			dLZ self = this;
			if (ZS.sf(fileName))
				ZS.j(1048577, "The filename is not set");
			self.V();
			try
			{
				System.IO.Stream stream = dyH.L(fileName);
				try
				{
					this.u.Send(stream);
				}
				finally
				{
					Object obj = stream;
					ZS.sh(ref obj);
					stream = ((System.IO.Stream) obj);
				}
			}
			catch (Zt)
			{
				throw;
			}
			catch (System.Exception ex)
			{
				dyH.Mt(ex);
			}
		}
		
		public void F()
		{
			dLZ self = this;
			if (q == null)
				ZS.j(1048578, "No mail message has been provided");
			self.V();
			try
			{
				String tempFile;
				dkR writer;
				Object obj;
				// When TempPath is set, the message is written to a file named by a new GUID under
				// that path, sent via rJ and then passed to ZS.rY in finally; otherwise it is
				// built in memory.
				if (!ZS.sf(epa))
				{
					tempFile = SBStrUtils.__Global.PathConcatenate(epa, SBUtils.__Global.GenerateGUID());
					try
					{
						writer = new dkR(null, null);
						try
						{
							writer.rz(q);
							writer.ro(tempFile);
						}
						finally
						{
							obj = writer;
							ZS.sh(ref obj);
							writer = ((dkR) obj);
						}
						self.rJ(tempFile);
					}
					finally
					{
						ZS.rY(tempFile);
					}
				}
				else
				{
					System.IO.Stream stream = new System.IO.MemoryStream();
					try
					{
						writer = new dkR(null, null);
						try
						{
							writer.rz(q);
							writer.ru(stream);
						}
						finally
						{
							obj = writer;
							ZS.sh(ref obj);
							writer = ((dkR) obj);
						}
						// Writing moves the MemoryStream position to the end, and Send reads from
						// the current position, so the stream must be rewound first.
						SBStreams.__Global.StreamRewind(stream);
						self.ro(stream);
					}
					finally
					{
						obj = stream;
						ZS.sh(ref obj);
						stream = ((System.IO.Stream) obj);
					}
				}
			}
			catch (Zt)
			{
				throw;
			}
			catch (System.Exception ex)
			{
				dyH.Mt(ex);
			}
		}
		
		public void ro(System.IO.Stream stream)
		{
			dLZ self = this;
			if (stream == null)
				ZS.j(1048577, "No input stream provided");
			self.V();
			try
			{
				this.u.Send(stream);
			}
			catch (System.Exception ex)
			{
				dyH.Mt(ex);
			}
		}
		
		public void ru(byte[] data)
		{
			dLZ self = this;
			self.V();
			try
			{
				System.IO.Stream stream = dyH.X(data);
				try
				{
					this.u.Send(stream);
				}
				finally
				{
					Object obj = stream;
					ZS.sh(ref obj);
					stream = ((System.IO.Stream) obj);
				}
			}
			catch (Zt)
			{
				throw;
			}
			catch (System.Exception ex)
			{
				dyH.Mt(ex);
			}
		}
		
		public String H()
		{
			return eop;
		}
		
		public dkM S()
		{
			return q;
		}
		
		public String X()
		{
			return eot;
		}
		
		public dLu Q()
		{
			return this.J;
		}
		
		public String B()
		{
			return this.n;
		}
		
		public void rY(String domain)
		{
			eop = domain;
		}
		
		public void rE(dkM message)
		{
			// Passing the current message does nothing. Null releases q, and any other message is
			// loaded into q with CM, creating q first when needed.
			if (Object.ReferenceEquals(message, q))
				return ;
			if (message == null)
			{
				Object obj = q;
				ZS.sh(ref obj);
				q = ((dkM) obj);
			}
			else
			{
				if (q == null)
					q = new dkM();
				q.CM(message);
			}
		}
		
		public void rt(String password)
		{
			eot = password;
			// The new value also reaches a live client, but it does not re-run the "oauth:"
			// handling, which only happens in H.
			if (this.u != null)
				this.u.Password = password;
		}
		
		public void rf(String username)
		{
			this.n = username;
			if (this.u != null)
				this.u.Username = username;
		}
		
		public override ZE.LR si()
		{
			return dLZ.ki.y;
		}
		
		/// <summary>
		/// Type descriptor for dLZ: sn reports the type, and Cq builds an instance for an owner and
		/// a context.
		/// </summary>
		public class ki : dnF.kV
		{
			internal static readonly dLZ.ki y = new dLZ.ki();
			
			public ki()
			{
			}
			
			// Type info
			
			public override System.Type sn()
			{
				return typeof(dLZ);
			}
			
			public override Object Cq(Object owner, Object context)
			{
				return new dLZ(owner, context);
			}
			
			public override void sz()
			{
				base.sz();
			}
			
			public override void rq()
			{
				base.rq();
			}
		}
	}
}
