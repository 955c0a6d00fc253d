/*
 * Wraps a TElSMTPClient as a configurable SMTP component. Settings are kept in fields and are read
 * or written by name through Dk and I. h(string,int) builds a fresh client, opens it, records the
 * server's capabilities in fmn and authenticates; Z, s, eO and ee then send over it. The client's
 * send and receive callbacks feed the session log fmz and the events on fmg. Y(bool) tears the
 * connection down.
 */
using System;
using System.IO;

namespace talvilin
{
	public class Iah : IIp
	{
		protected ISMTPClientEvents fmg;
		protected string fmh;
		protected string fmi;
		protected string fmj;
		/// <summary>
		/// True while message data after DATA or BDAT passes through T.
		/// </summary>
		protected bool fmk;
		/// <summary>
		/// Set when a reply arrives and cleared when a command is sent. V uses it to find the
		/// second reply after DATA.
		/// </summary>
		protected bool fml;
		protected IQk u;
		protected long N;
		protected string fmm;
		protected IaN fmn;
		protected string fmo;
		protected string D;
		/// <summary>
		/// True only while h() authenticates. While it is set, T masks credentials.
		/// </summary>
		protected bool fmp;
		protected string fmq;
		protected int X;
		protected bool fmr;
		protected short fms;
		protected short fmt;
		protected bool fmu;
		protected bool fmv;
		protected int F;
		/// <summary>
		/// Session log detail: 0 none, 1 default, 2 full. At level 2, credentials are logged
		/// unmasked.
		/// </summary>
		protected int fmw;
		protected string fmx;
		protected SBSMTPClient.TElSMTPClient fmy;
		protected SBStringList.TElStringList fmz;
		
		/// <summary>
		/// Closes any connection first, ignoring failures, then restores the defaults. For example:
		/// a chunk size of 65536, a send buffer of 1048576, DSN return type 2 (headers) and log
		/// level 1.
		/// </summary>
		private void ResetSettings()
		{
			try
			{
				Y(true);
			}
			catch (System.Exception)
			{
				
			}
			
			eY(null);
			fmh = Ol.h();
			fmi = Ol.h();
			fmj = Ol.h();
			fmk = false;
			fml = false;
			fmm = Ol.h();
			fmo = Ol.h();
			this.D = Ol.h();
			fmq = "SCRAM-SHA-256,SCRAM-SHA-1,DIGEST-MD5,CRAM-MD5,LOGIN,PLAIN";
			X = 65536;
			fmr = false;
			fms = 0;
			fmt = 2;
			fmu = true;
			fmv = true;
			F = 1048576;
			fmw = 1;
			fmx = Ol.h();
		}
		
		/// <summary>
		/// When fcb.B equals Zv.i, copies the web tunnel response headers and body into fcb. It
		/// then passes the client and fcj to ZD.DQ.
		/// </summary>
		protected void B()
		{
			if (fcb.B == Zv.i)
			{
				fcb.g(fmy.WebTunnelResponseHeaders.Text);
				fcb.s(fmy.WebTunnelResponseBody);
			}
			
			ZD.DQ(fmy, fcj);
		}
		
		/// <summary>
		/// Authenticates the open client. l() lists the methods both sides support; an empty list
		/// reports error 169990. If a token is set and the server offers XOAUTH2, XOAUTH2 is moved
		/// to the front of fmq. Each pass enables only the method PickMethod chooses, then calls
		/// Login; on success fmn is refreshed. A failure raises FireAuthFailed, and unless the
		/// handler sets cancel, the error goes to yW.Ot. fmq is split again on each pass, so an
		/// unchanged fmq retries the same method.
		/// </summary>
		protected void h()
		{
			string auths = l();
			
			if (Ol.h(auths))
				Ol.C(169990, "No authentication methods supported by both the client and the server");
			
			string[] serverMethods = SBStrUtils.__Global.StringSplit(auths, ',', true);
			
			if ((!Ol.h(fmh)) && MethodInList("XOAUTH2", serverMethods))
			{
				string[] chosenMethods = SBStrUtils.__Global.StringSplit(fmq, ',', true);
				
				if (!ListContains("XOAUTH2", chosenMethods))
					fmq = "XOAUTH2," + fmq;
			}
			
			if (fmg != null)
				fmg.FireAuthStart(auths);
			
			fmy.AllowAuthentication = true;
			fmy.ForceAuthentication = fmu;
			fmp = true;
			
			try
			{
				while (true)
				{
					string[] methods = SBStrUtils.__Global.StringSplit(fmq, ',', true);
					string usedMethod = PickMethod(methods, serverMethods);
					fmy.Username = this.D;
					fmy.Password = Ol.h();
					// All priorities are zeroed and the SASL mechanisms cleared, so only the
					// method chosen below is active.
					fmy.AuthPlainPriority = 0;
					fmy.AuthLoginPriority = 0;
					fmy.AuthSASLPriority = 0;
					fmy.ClearSASLMechanisms();
					
					if (SBStrUtils.__Global.StringEqualsIgnoreCase(usedMethod, "PLAIN"))
					{
						fmy.AuthPlainPriority = 10;
						fmy.Password = fmm;
					}
					else if (SBStrUtils.__Global.StringEqualsIgnoreCase(usedMethod, "LOGIN"))
					{
						fmy.AuthLoginPriority = 10;
						fmy.Password = fmm;
					}
					else
					{
						fmy.AuthSASLPriority = 10;
						fmy[usedMethod] = true;
						fmy.set_SASLMechanismPriorities(usedMethod, 10);
						
						// XOAUTH2 sends the token in fmh as the password; every other method sends
						// fmm.
						if (SBStrUtils.__Global.StringEqualsIgnoreCase(usedMethod, "XOAUTH2"))
							fmy.Password = fmh;
						else
							fmy.Password = fmm;
					}
					
					try
					{
						M(0, "SMTPClient.BeforeLogin.Client", fmy);
						fmy.Login();
						fmn.B(fmy);
						
						if (fmg != null)
							fmg.FireAuthSucceeded(usedMethod);
						
						return;
					}
					catch (SBBaseClasses.ESecureBlackboxError ex)
					{
						if (fmg == null)
							yW.Ot(ex);
						
						// Ol.Ia wraps false in a bool array that the handler can set; Ol.IC reads
						// it back.
						bool[] cancel = Ol.Ia(false);
						fmg.FireAuthFailed(usedMethod, ex.SupplErrorCode != 0 ? ex.SupplErrorCode : ex.ErrorCode, ex.Message, fmy.LastReply, cancel);
						
						if (!Ol.IC(cancel))
							yW.Ot(ex);
					}
					catch (System.Exception ex)
					{
						yW.Ot(ex);
					}
				}
			}
			finally
			{
				fmp = false;
			}
		}
		
		/// <summary>
		/// Prepares a new client for host a and port e but does not open it. Clears the per-session
		/// state, prepares the log, wires the error, progress, received and sent callbacks to K, O,
		/// V and T, and copies the stored settings onto the client.
		/// </summary>
		protected void i(string a, int e)
		{
			fmp = false;
			fmj = Ol.h();
			fmk = false;
			fml = false;
			fmo = Ol.h();
			
			// At log level 0, fmz is handed to Ol.f. Otherwise fmz is created or emptied, so each
			// connection starts with a fresh log.
			if (fmw == 0)
			{
				object tmpRef_1 = fmz;
				Ol.f(ref tmpRef_1); fmz = (SBStringList.TElStringList) tmpRef_1;
			}
			else if (fmz == null)
				fmz = new SBStringList.TElStringList();
			else
				fmz.Clear();
			
			fmy = new SBSMTPClient.TElSMTPClient();
			LL(fmy);
			fmy.OnError += new SBUtils.TSBErrorEvent(K);
			fmy.OnProgress += new SBTypes.TSBProgressEvent(O);
			fmy.OnReceived += new SBUtils.TSBReceivedTextDataEvent(V);
			fmy.OnSent += new SBUtils.TSBSentTextDataEvent(T);
			fmy.Address = a;
			fmy.AllowBinaryMode = fmr;
			fmy.BinaryChunkSize = X;
			fmy.Domain = fmi;
			fmy.DSNOptions = fms;
			fmy.DSNReturnType = fmt;
			fmy.Port = e;
			fmy.RemoveBCC = fmv;
			fmy.SendBufferSize = F;
			LN(fmy);
			
			// fcd.m sets the TLS mode. 0 chooses by port: 465 implicit, 587 explicit, any other
			// port (such as 25) no TLS. 1 means no TLS, 2 explicit and 3 implicit.
			switch (fcd.m)
			{
				case 0:
					if (e == 465)
					{
						fmy.UseSSL = true;
						fmy.SSLMode = SBSSLCommon.TSBSSLMode.smImplicit;
					}
					else if (e == 587)
					{
						fmy.UseSSL = true;
						fmy.SSLMode = SBSSLCommon.TSBSSLMode.smExplicit;
					}
					else
						fmy.UseSSL = false;
					
					break;
				
				case 1:
					fmy.UseSSL = false;
					break;
				
				case 2:
					fmy.UseSSL = true;
					fmy.SSLMode = SBSSLCommon.TSBSSLMode.smExplicit;
					break;
				
				case 3:
					fmy.UseSSL = true;
					fmy.SSLMode = SBSSLCommon.TSBSSLMode.smImplicit;
					break;
			}
			
			pw();
		}
		
		protected void Y()
		{
			if (fmy == null)
				Ol.C(1048579, "The client is not connected");
		}
		
		/// <summary>
		/// Lists the methods both sides can use. Each server SASL mechanism is included if
		/// CreateSASLClient returns a client for it; the probe client goes straight to Ol.f. LOGIN
		/// and PLAIN are added if the server advertises them. Example: CRAM-MD5, plus a mechanism
		/// with no local client, plus AUTH LOGIN give "CRAM-MD5,LOGIN".
		/// </summary>
		protected string l()
		{
			string auths = Ol.h();
			string[] mechs = fmy.ExtSASLMechanisms;
			
			// The loop runs i from 0 to Length-1 and is skipped for a null or empty array. The
			// same pattern recurs below.
			int tmpForEnd_1 = (mechs != null ? mechs.Length : 0) - 1;
			int i = 0;
			
			if (i <= tmpForEnd_1)
			{
				tmpForEnd_1++;
				
				do
				{
					SBSASL.TElSASLClient client = SBSASL.__Global.CreateSASLClient(mechs[i]);
					
					if (client != null)
					{
						object tmpRef_2 = client;
						Ol.f(ref tmpRef_2); client = (SBSASL.TElSASLClient) tmpRef_2;
						
						if (Ol.h(auths))
							auths = mechs[i];
						else
							auths += "," + mechs[i];
					}
					
					i++;
				}
				while (i != tmpForEnd_1);
			}
			
			if (fmy.ExtensionAuthLoginSupported)
			{
				if (Ol.h(auths))
					auths = "LOGIN";
				else
					auths += ",LOGIN";
			}
			
			if (fmy.ExtensionAuthPlainSupported)
			{
				if (Ol.h(auths))
					auths = "PLAIN";
				else
					auths += ",PLAIN";
			}
			
			return auths;
		}
		
		/// <summary>
		/// Does nothing when there is no client; otherwise a is passed to Close. Even when Close
		/// fails, the finally block saves the log text in fmo before releasing fmz, so BP still
		/// returns the log. It then calls pJ and hands the client to Ol.f.
		/// </summary>
		protected void Y(bool a)
		{
			if (fmy == null)
				return;
			
			fmn.f();
			
			try
			{
				fch.Clear();
				fmy.Close(a);
			}
			catch (System.Exception ex)
			{
				yW.Ot(ex);
			}
			finally
			{
				fmj = Ol.h();
				fmk = false;
				fml = false;
				
				if (fmz != null)
				{
					fmo = fmz.Text;
					object tmpRef_2 = fmz;
					Ol.f(ref tmpRef_2); fmz = (SBStringList.TElStringList) tmpRef_2;
				}
				
				pJ();
				object tmpRef_1 = fmy;
				Ol.f(ref tmpRef_1); fmy = (SBSMTPClient.TElSMTPClient) tmpRef_1;
			}
		}
		
		/// <summary>
		/// These overrides forward callbacks to fmg unchanged, and drop them when no sink is set.
		/// </summary>
		protected override void c(string a, string e, string n, string r, string[] w)
		{
			if (fmg != null)
				fmg.FireExternalSign(a, e, n, r, w);
		}
		
		protected override void S(string a, string e, bool[] n)
		{
			if (fmg != null)
				fmg.FireTLSCertValidate(a, e, n);
		}
		
		protected override void O(string a, string e)
		{
			if (fmg != null)
				fmg.FireTLSCertNeeded(a, e);
		}
		
		protected override void m(string a, string e)
		{
			if (fmg != null)
				fmg.FireTLSPSK(a, e);
		}
		
		protected override void z(string a, bool[] e)
		{
			if (fmg != null)
				fmg.FireTLSHandshake(a, e);
		}
		
		protected override void t(string a, string e, string n, byte[] r, bool[] w)
		{
			if (fmg != null)
				fmg.FireTLSEstablished(a, e, n, r, w);
		}
		
		protected override void DO(string a)
		{
			if (fmg != null)
				fmg.FireTLSShutdown(a);
		}
		
		protected override void DN(string a, string e)
		{
			if (fmg != null)
				fmg.FireNotification("TLSExtensions.CertificateStatus", a + ";" + e);
		}
		
		/// <summary>
		/// U and f are the byte counters registered with fcj in the constructor. Both return 0
		/// while no client exists.
		/// </summary>
		protected long U(object a)
		{
			if (fmy == null)
				return 0;
			else
				return fmy.TotalBytesSent;
		}
		
		protected long f(object a)
		{
			if (fmy == null)
				return 0;
			else
				return fmy.TotalBytesReceived;
		}
		
		/// <summary>
		/// r is passed in and out through a bool array, so the handler can change it.
		/// </summary>
		protected void O(object a, long e, long n, ref bool r)
		{
			if (fmg == null)
				return;
			
			bool[] tmpRef_0 = Ol.Ia(r);
			fmg.FireProgress(e, n, tmpRef_0);
			r = Ol.IC(tmpRef_0);
		}
		
		protected void K(object a, int e, bool n, bool r)
		{
			if (fmg != null)
				fmg.FireError(e, "");
		}
		
		/// <summary>
		/// Strips the trailing CRLF, logs the reply as "S: " and raises FireCommandReply with the
		/// last command. Trace for DATA: T sets fmk and clears fml. The 354 reply finds fml false
		/// and only sets it. The reply after the data finds both flags set, which ends data mode.
		/// </summary>
		protected void V(object a, byte[] e)
		{
			if (fmg == null && fmz == null)
				return;
			
			if (fmk && fml)
				fmk = false;
			
			fml = true;
			string s = SBUtils.__Global.StringOfBytes(e);
			
			if (SBStrUtils.__Global.StringEndsWith(s, "\r\n"))
				s = SBStrUtils.__Global.StringSubstring(s, Ol.K(), (s != null ? s.Length : 0) - 2);
			
			if (fmz != null)
				fmz.Add("S: " + s);
			
			if (fmg != null)
				fmg.FireCommandReply(fmj, s);
		}
		
		/// <summary>
		/// In data mode, counts the bytes and raises FireCommandData. Otherwise it logs the line as
		/// "C: ", raises FireCommand and stores the line in fmj; DATA or a BDAT prefix then enters
		/// data mode with N reset.
		/// </summary>
		protected void T(object a, byte[] e)
		{
			if (fmg == null && fmz == null)
				return;
			
			if (fmk)
			{
				string s = SBUtils.__Global.StringOfBytes(e);
				
				// Bytes are counted only when a log exists, because the else belongs to the inner
				// if. A final 100-byte chunk ending in CRLF.CRLF adds 97; the closing "." is
				// logged as its own line.
				if (fmz != null)
					if (SBStrUtils.__Global.StringEndsWith(s, "\r\n.\r\n"))
					{
						N = N + ((e != null ? e.Length : 0) - 3);
						fmz.Add("C: [message data " + Ol.IR(N) + " bytes]");
						fmz.Add("C: .");
					}
					else
						N = N + (e != null ? e.Length : 0);
				
				if (fmg != null)
					fmg.FireCommandData(fmj, s);
			}
			else
			{
				string s = SBUtils.__Global.StringOfBytes(e);
				
				if (SBStrUtils.__Global.StringEndsWith(s, "\r\n"))
					s = SBStrUtils.__Global.StringSubstring(s, Ol.K(), (s != null ? s.Length : 0) - 2);
				
				// While authenticating below full detail, "AUTH XOAUTH2 token" becomes "AUTH
				// XOAUTH2 [hidden]" and is kept in fmj. A two-word AUTH line stays as it is. Any
				// other non-empty line is shown as "[hidden]" and leaves fmj unchanged.
				if (fmp && fmw != 2)
				{
					if (!Ol.h(s))
						if (SBStrUtils.__Global.StringStartsWith(s, "AUTH ", true))
						{
							string[] items = SBStrUtils.__Global.StringSplit(s, ' ', true);
							
							if ((items != null ? items.Length : 0) == 3)
								s = items[0] + " " + items[1] + " " + "[hidden]";
							
							fmj = s;
						}
						else
							s = "[hidden]";
				}
				else
					fmj = s;
				
				if (fmz != null)
					fmz.Add("C: " + s);
				
				if (fmg != null)
					fmg.FireCommand(s);
				
				fml = false;
				
				if (SBStrUtils.__Global.StringEquals(fmj, "DATA") || SBStrUtils.__Global.StringStartsWith(fmj, "BDAT "))
				{
					fmk = true;
					N = 0;
				}
			}
		}
		
		/// <summary>
		/// Validates an Authentications value. Entries are trimmed and empty ones skipped. Each
		/// entry must be PLAIN, LOGIN or a mechanism that CreateSASLClient knows; otherwise error
		/// 1048577 names it. Example: " plain, cram-md5 " gives "PLAIN,CRAM-MD5".
		/// </summary>
		protected string A(string a)
		{
			string s = SBStrUtils.__Global.StringTrim(a);
			
			if (Ol.h(s))
				Ol.C(1048577, "No authentication method(s) specified");
			
			string[] tmp = SBStrUtils.__Global.StringSplit(s, ',', true);
			int methodCount = tmp != null ? tmp.Length : 0;
			string r = Ol.h();
			
			int tmpForEnd_0 = methodCount - 1;
			int i = 0;
			
			if (i <= tmpForEnd_0)
			{
				tmpForEnd_0++;
				
				do
				{
					var method = tmp[i];
					s = SBStrUtils.__Global.StringTrim(method);
					
					if (!Ol.h(s))
					{
						if ((!SBStrUtils.__Global.StringEqualsIgnoreCase(s, "PLAIN")) && (!SBStrUtils.__Global.StringEqualsIgnoreCase(s, "LOGIN")))
						{
							var client = SBSASL.__Global.CreateSASLClient(s);
							
							if (client == null)
								Ol.O(1048577, "The following authentication method is not supported: {0}", new object[]{s});
							
							object tmpRef_1 = client;
							Ol.f(ref tmpRef_1); client = (SBSASL.TElSASLClient) tmpRef_1;
						}
						
						if (Ol.h(r))
							r = SBStrUtils.__Global.StringToUpper(s);
						else
							r = r + "," + SBStrUtils.__Global.StringToUpper(s);
					}
					
					i++;
				}
				while (i != tmpForEnd_0);
			}
			
			if (Ol.h(r))
				Ol.C(1048577, "No authentication method(s) specified");
			
			return r;
		}
		
		/// <summary>
		/// Maps SUCCESS to 1, FAILURE to 2 and DELAY to 4, and ORs them together. An empty value
		/// gives 0, and an unknown word reports 1048577. Example: "SUCCESS,DELAY" gives 5.
		/// </summary>
		protected short M(string a)
		{
			short result = 0;
			string m = Ol.T(a);
			
			if (Ol.h(m))
				return result;
			
			string[] items = SBStrUtils.__Global.StringSplit(m, ',', true);
			int itemCount = items != null ? items.Length : 0;
			
			int tmpForEnd_0 = itemCount - 1;
			int i = 0;
			
			if (i <= tmpForEnd_0)
			{
				tmpForEnd_0++;
				
				do
				{
					m = Ol.T(items[i]);
					
					if (Ol.E(m, "SUCCESS"))
						result |= 1;
					else if (Ol.E(m, "FAILURE"))
						result |= 2;
					else if (Ol.E(m, "DELAY"))
						result |= 4;
					else
						Ol.O(1048577, "Unsupported DSN options value: {0}", new object[]{m});
					
					i++;
				}
				while (i != tmpForEnd_0);
			}
			
			return result;
		}
		
		/// <summary>
		/// "headers" gives 2 and "full" gives 1. Anything else reports an error and falls back to
		/// 1.
		/// </summary>
		protected short h(string a)
		{
			string m = Ol.T(a);
			short result;
			
			if (Ol.E(m, "headers"))
				result = (short) 2;
			else if (Ol.E(m, "full"))
				result = (short) 1;
			else
			{
				result = (short) 1;
				Ol.O(1048577, "Unsupported value for DSN return info: {0}", new object[]{m});
			}
			
			return result;
		}
		
		/// <summary>
		/// "none" gives 0, empty or "default" gives 1, and "full" gives 2. Any other value reports
		/// 1048580.
		/// </summary>
		protected int W(string a)
		{
			int result = 0;
			
			if (Ol.E(a, "none"))
				result = 0;
			else if (Ol.h(a) || Ol.E(a, "default"))
				result = 1;
			else if (Ol.E(a, "full"))
				result = 2;
			else
				Ol.C(1048580, "Invalid value");
			
			return result;
		}
		
		/// <summary>
		/// Inverse of M: 5 builds "SUCCESS,DELAY," and then drops the trailing comma. 0 returns
		/// Ol.h().
		/// </summary>
		protected string g(short a)
		{
			string m = Ol.h();
			
			if (a == 0)
				return m;
			
			if ((1 & a) > 0)
				m += "SUCCESS" + ",";
			
			if ((2 & a) > 0)
				m += "FAILURE" + ",";
			
			if ((4 & a) > 0)
				m += "DELAY" + ",";
			
			return SBStrUtils.__Global.StringRemove(m, (m != null ? m.Length : 0) - 1, 1);
		}
		
		/// <summary>
		/// Any value other than 1 reads back as HEADERS.
		/// </summary>
		protected string x(short a)
		{
			if (a == 1)
				return "FULL";
			else
				return "HEADERS";
		}
		
		protected string j(int a)
		{
			switch (a)
			{
				case 0:
					return "none";
				
				case 1:
					return "default";
				
				case 2:
					return "full";
				
				default:
					return "";
			}
		}
		
		protected override string Dk(string a)
		{
			if (Ol.E(a, "Authentications"))
				return fmq;
			else if (Ol.E(a, "BinaryChunkSize"))
				return this.am().aX(X);
			else if (Ol.E(a, "BinaryMode"))
				return this.am().aX(fmr);
			else if (Ol.E(a, "DSNOptions"))
				return this.am().aX(g(fms));
			else if (Ol.E(a, "DSNReturnInfo"))
				return this.am().aX(x(fmt));
			else if (Ol.E(a, "ForceLogin"))
				return this.am().aX(fmu);
			else if (Ol.E(a, "RemoveBCC"))
				return this.am().aX(fmv);
			else if (Ol.E(a, "SendBufferSize"))
				return this.am().aX(F);
			else if (Ol.E(a, "SessionLogDetails"))
				return j(fmw);
			else if (Ol.E(a, "TempPath"))
				return this.am().aX(fmx);
			else
				return base.Dk(a);
		}
		
		/// <summary>
		/// Writes a setting by name. Authentications, DSNOptions, DSNReturnInfo and
		/// SessionLogDetails are checked by A, M, h and W. Unknown names go to the base class.
		/// </summary>
		protected override void I(string a, string e)
		{
			if (Ol.E(a, "Authentications"))
				fmq = A(this.am().aJ(e));
			else if (Ol.E(a, "BinaryChunkSize"))
				X = this.am().aF(e);
			else if (Ol.E(a, "BinaryMode"))
				fmr = this.am().aw(e);
			else if (Ol.E(a, "DSNOptions"))
				fms = M(this.am().aJ(e));
			else if (Ol.E(a, "DSNReturnInfo"))
				fmt = h(this.am().aJ(e));
			else if (Ol.E(a, "ForceLogin"))
				fmu = this.am().aw(e);
			else if (Ol.E(a, "RemoveBCC"))
				fmv = this.am().aw(e);
			else if (Ol.E(a, "SendBufferSize"))
				F = this.am().aF(e);
			else if (Ol.E(a, "SessionLogDetails"))
				fmw = W(e);
			else if (Ol.E(a, "TempPath"))
				fmx = this.am().aJ(e);
			else
				base.I(a, e);
		}
		
		protected override void aO()
		{
			base.aO();
			ResetSettings();
		}
		
		/// <summary>
		/// Events are raised only when the owner is an ISMTPClientEvents.
		/// </summary>
		public Iah(object a, object e) : base(a, e)
		{
			if (a is ISMTPClientEvents)
				fmg = (ISMTPClientEvents) a;
			
			fmy = null;
			fmz = null;
			u = null;
			fmn = new IaN();
			// Registers U and f as the byte counters in fcj.
			fcj.KQ(new Zx(U));
			fcj.KB(new Zx(f));
			ResetSettings();
		}
		
		/// <summary>
		/// Forces the connection closed. The finally block releases the message, fmn and the base
		/// even if closing fails.
		/// </summary>
		public override void av()
		{
			try
			{
				Y(true);
			}
			finally
			{
				object tmpRef_2 = u;
				Ol.f(ref tmpRef_2); u = (IQk) tmpRef_2;
				object tmpRef_1 = fmn;
				Ol.f(ref tmpRef_1); fmn = (IaN) tmpRef_1;
				base.av();
			}
		}
		
		/// <summary>
		/// Reports 1048579 if a client already exists. Otherwise it builds the client with i and
		/// opens it. If Open fails, the client is closed, ignoring errors, and the failure goes to
		/// yW.Ot. After that it copies the tunnel data, fills fmn, and calls h() if ForceLogin is
		/// on or a username or token is set.
		/// </summary>
		public void h(string a, int e)
		{
			if (fmy != null)
				Ol.C(1048579, "The component is already connected");
			
			i(a, e);
			M(0, "SMTPClient.BeforeConnect.Client", fmy);
			
			try
			{
				fmy.Open();
			}
			catch (System.Exception ex)
			{
				try
				{
					Y(true);
				}
				catch (System.Exception)
				{
					
				}
				
				yW.Ot(ex);
			}
			
			B();
			fmn.B(fmy);
			M(0, "SMTPClient.AfterConnect.Client", fmy);
			
			if (fmu || (!Ol.h(this.D)) || (!Ol.h(fmh)))
				h();
		}
		
		/// <summary>
		/// Graceful close, unlike the Y(true) used by av and ResetSettings.
		/// </summary>
		public void q()
		{
			Y(false);
		}
		
		/// <summary>
		/// Os exceptions propagate unchanged; any other exception goes to yW.Ot.
		/// </summary>
		public void Z(string a)
		{
			if (Ol.h(a))
				Ol.C(1048577, "The filename is not set");
			
			Y();
			
			try
			{
				System.IO.Stream stream = yW.K(a);
				
				try
				{
					fmy.Send(stream);
				}
				finally
				{
					object tmpRef_1 = stream;
					Ol.f(ref tmpRef_1); stream = (System.IO.Stream) tmpRef_1;
				}
			}
			catch (Os)
			{
				throw;
			}
			catch (System.Exception e)
			{
				yW.Ot(e);
			}
		}
		
		/// <summary>
		/// When TempPath is set, the message is formatted into a file named by a new GUID under
		/// that path and sent through Z; Ol.Ik removes the file even on failure. Otherwise the
		/// message goes into a memory stream, which is rewound and sent through eO.
		/// </summary>
		public void s()
		{
			if (u == null)
				Ol.C(1048578, "No mail message has been provided");
			
			Y();
			
			try
			{
				if (!Ol.h(fmx))
				{
					string filename = SBStrUtils.__Global.PathConcatenate(fmx, SBUtils.__Global.GenerateGUID());
					
					try
					{
						IQf formatter = new IQf(null, null);
						
						try
						{
							formatter.VW(u);
							formatter.l(filename);
						}
						finally
						{
							object tmpRef_1 = formatter;
							Ol.f(ref tmpRef_1); formatter = (IQf) tmpRef_1;
						}
						
						Z(filename);
					}
					finally
					{
						Ol.Ik(filename);
					}
				}
				else
				{
					System.IO.Stream stream = new System.IO.MemoryStream();
					
					try
					{
						IQf formatter = new IQf(null, null);
						
						try
						{
							formatter.VW(u);
							formatter.C(stream);
						}
						finally
						{
							object tmpRef_1 = formatter;
							Ol.f(ref tmpRef_1); formatter = (IQf) tmpRef_1;
						}
						
						SBStreams.__Global.StreamRewind(stream);
						eO(stream);
					}
					finally
					{
						object tmpRef_0 = stream;
						Ol.f(ref tmpRef_0); stream = (System.IO.Stream) tmpRef_0;
					}
				}
			}
			catch (Os)
			{
				throw;
			}
			catch (System.Exception e)
			{
				yW.Ot(e);
			}
		}
		
		public void eO(System.IO.Stream a)
		{
			if (a == null)
				Ol.C(1048577, "No input stream provided");
			
			Y();
			
			try
			{
				fmy.Send(a);
			}
			catch (System.Exception e)
			{
				yW.Ot(e);
			}
		}
		
		public void ee(byte[] a)
		{
			Y();
			
			try
			{
				System.IO.Stream stream = yW.i(a);
				
				try
				{
					fmy.Send(stream);
				}
				finally
				{
					object tmpRef_1 = stream;
					Ol.f(ref tmpRef_1); stream = (System.IO.Stream) tmpRef_1;
				}
			}
			catch (Os)
			{
				throw;
			}
			catch (System.Exception e)
			{
				yW.Ot(e);
			}
		}
		
		public string A()
		{
			return fmh;
		}
		
		public string j()
		{
			return fmi;
		}
		
		public IQk E()
		{
			return u;
		}
		
		public string V()
		{
			return fmm;
		}
		
		public IaN f()
		{
			return fmn;
		}
		
		/// <summary>
		/// While a log exists, refreshes fmo from it. After a disconnect it returns the last
		/// session's text.
		/// </summary>
		public string BP()
		{
			if (fmz != null)
				fmo = fmz.Text;
			
			return fmo;
		}
		
		public string BB()
		{
			return this.D;
		}
		
		public void ep(string a)
		{
			fmh = a;
		}
		public void eQ(string a)
		{
			fmi = a;
		}
		
		/// <summary>
		/// Copies a into a message owned by this object through Dv instead of keeping a reference
		/// to a. Null releases the owned message; passing the current object does nothing.
		/// </summary>
		public void eY(IQk a)
		{
			if ((object) a == (object) u)
				return;
			
			if (a == null)
			{
				object tmpRef_1 = u;
				Ol.f(ref tmpRef_1); u = (IQk) tmpRef_1;
			}
			else
			{
				if (u == null)
					u = new IQk();
				
				u.Dv(a);
			}
		}
		
		public void ec(string a)
		{
			fmm = a;
			
			if (fmy != null)
				fmy.Password = a;
		}
		
		public void eU(string a)
		{
			this.D = a;
			
			if (fmy != null)
				fmy.Username = a;
		}
		
		public override Of.BM am()
		{
			return Iah.pE.u;
		}
		
		/// <summary>
		/// Returns true at the first entry that Ol.E matches, and false for a null or empty array.
		/// MethodInList works the same way.
		/// </summary>
		private bool ListContains(string a, string[] e)
		{
			bool result = true;
			int tmpForEnd_0 = (e != null ? e.Length : 0) - 1;
			int i = 0;
			
			if (i <= tmpForEnd_0)
			{
				tmpForEnd_0++;
				
				do
				{
					if (Ol.E(a, e[i]))
						return result;
					
					i++;
				}
				while (i != tmpForEnd_0);
			}
			
			return false;
		}
		
		private bool MethodInList(string a, string[] e)
		{
			bool result = true;
			int tmpForEnd_0 = (e != null ? e.Length : 0) - 1;
			int i = 0;
			
			if (i <= tmpForEnd_0)
			{
				tmpForEnd_0++;
				
				do
				{
					if (Ol.E(a, e[i]))
						return result;
					
					i++;
				}
				while (i != tmpForEnd_0);
			}
			
			return false;
		}
		
		/// <summary>
		/// Returns the first entry of a, in preference order, that appears in e, or Ol.h() if none
		/// does. Example: "SCRAM-SHA-256,LOGIN,PLAIN" against "PLAIN,LOGIN" gives "LOGIN".
		/// </summary>
		private string PickMethod(string[] a, string[] e)
		{
			int tmpForEnd_0 = (a != null ? a.Length : 0) - 1;
			int i = 0;
			
			if (i <= tmpForEnd_0)
			{
				tmpForEnd_0++;
				
				do
				{
					if (MethodInList(a[i], e))
					{
						string result = a[i];
						return result;
					}
					
					i++;
				}
				while (i != tmpForEnd_0);
			}
			
			return Ol.h();
		}
		
		public class pE : IIp.BC
		{
			internal readonly static Iah.pE u;
			public pE() : base()
			{
			}
			
			public override System.Type az()
			{
				return typeof(Iah);
			}
			
			static pE()
			{
				u = new Iah.pE();
			}
			
			public override object y(object a, object e)
			{
				return new Iah(a, e);
			}
			
			public override void LN()
			{
				base.LN();
			}
			
			public override void LD()
			{
				base.LD();
			}
		}
	}
}
