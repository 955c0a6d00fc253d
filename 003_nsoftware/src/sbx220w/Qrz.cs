/*
 * Wraps SecureBlackbox clients behind simpler component classes, mainly a POP3 mail component
 * (Qfr). Qfr.V builds a TElPOP3Client, chooses TLS from eix.V and the port, enables login methods
 * from a comma list, then opens the connection and logs in; esv stays null while disconnected, and
 * M() rejects any operation that needs a connection. x() fills esq with QfO entries (server index,
 * size, optional UID), and d, H, J, O and R take a position in that list, so x() must run first.
 * QfQ holds a snapshot of the server's extension flags, refreshed after connect and after login.
 * Qfy exposes an SSH client's terminal settings, and Qrz runs a QrD worker on a thread.
 */
using System;

namespace sbx220w
{
#pragma warning disable 0219

// Type declarations

public class Qrz :
  SBThreading.TElThread
{
	/// <summary>
	/// Worker whose f() is the whole body of the thread.
	/// </summary>
	protected QrD f;
	
	/// <summary>
	/// Any exception from the worker is caught and dropped here, so a worker failure ends the
	/// thread quietly and nothing is reported to the caller.
	/// </summary>
	protected override void Execute()
	{
		try
			{
				f.f();
			}
		catch (Exception)
			{
			}
	}
	
	public Qrz(QrD worker) : base(true)
		{
			f = worker;
		}

	/// <summary>
	/// Every Qrz returns the same wp instance, which wp's static constructor creates once.
	/// </summary>
	public override SBThreading.TElThread.MetaClass GetMetaClass() { return wp.A; }
	public class wp : SBThreading.TElThread.MetaClass
	{
		public override Type get_ActualType()
		{
			return typeof(Qrz);
		}
		
		internal static readonly Qrz.wp A;
		
		static wp()
		{
			A = new Qrz.wp();
		}
	}
} // class Qrz

public class Qfy : zH, QQK
{
	protected SBSimpleSSH.TElSimpleSSHClient A;
	
	protected SBSSHTerm.TElTerminalInfo P;
	
	protected byte[] esm;
	
	/// <summary>
	/// Caches the client's TerminalInfo in P; with a null client, P stays null and every accessor
	/// below falls back to 0, "" or false.
	/// </summary>
	public Qfy(SBSimpleSSH.TElSimpleSSHClient client) : base()
		{
			// esm starts as an empty array, so Iz does not return null before Lo is first called.
			esm = new byte[0];
			A = client;
			if (A != null)
				P = A.TerminalInfo;
			else
				P = null;
		}
	
	/// <summary>
	/// Drops both references before the base cleanup, so afterwards reads return defaults and
	/// writes are ignored.
	/// </summary>
	public override void Lu()
		{
			A = null;
			P = null;
			base.Lu();
		}
	
	/// <summary>
	/// Im/Lh, Io/Ls, Iu/Lw and Iy/Le read and write Cols, Rows, Width and Height on P; reads give 0
	/// and writes do nothing while P is null.
	/// </summary>
	public int Im()
		{
			if (P != null)
				return P.Cols;
			else
				return 0;
		}
	
	public void Lh(int value)
		{
			if (P != null)
				P.Cols = value;
		}
	
	public int Io()
		{
			if (P != null)
				return P.Rows;
			else
				return 0;
		}
	
	public void Ls(int value)
		{
			if (P != null)
				P.Rows = value;
		}
	
	public int Iu()
		{
			if (P != null)
				return P.Width;
			else
				return 0;
		}
	
	public void Lw(int value)
		{
			if (P != null)
				P.Width = value;
		}
	
	public int Iy()
		{
			if (P != null)
				return P.Height;
			else
				return 0;
		}
	
	public void Le(int value)
		{
			if (P != null)
				P.Height = value;
		}
	
	/// <summary>
	/// The environment text is reached through the client A rather than through P, so it depends
	/// only on whether a client was given.
	/// </summary>
	public string Ir()
		{
			if (A != null)
				return A.Environment.Text;
			else
				return "";
		}
	
	public void LP(string value)
		{
			if (A != null)
				A.Environment.Text = value;
		}
	
	public string Ij()
		{
			string result = null;
			return result;
		}
	
	public void LG(string value)
		{
		}
	
	public string Ic()
		{
			if (P != null)
				return P.TerminalType;
			else
				return "";
		}
	
	public void LA(string value)
		{
			if (P != null)
				P.TerminalType = value;
		}
	
	public bool Iq()
		{
			if (A != null)
				return A.RequestTerminal;
			else
				return false;
		}
	
	public void Lm(bool value)
		{
			if (A != null)
				A.RequestTerminal = value;
		}
	
	public byte[] Iz() { return esm; }
	/// <summary>
	/// Lo stores whatever zE.GT returns for value, and Iz hands back that stored array reference
	/// itself.
	/// </summary>
	public void Lo(byte[] value) { esm = zE.GT(value); }
} // class Qfy

public class QfQ : zs
{
	protected internal bool T;
	
	protected internal bool y;
	
	protected internal int R;
	
	protected internal bool M;
	
	protected internal bool esn;
	
	protected internal int x;
	
	protected internal bool H;
	
	protected internal bool o;
	
	protected internal bool P;
	
	protected internal string N;
	
	protected internal bool eso;
	
	protected internal bool X;
	
	protected internal bool I;
	
	/// <summary>
	/// Resets every flag to false, x to 0, R to -1 and N to zE.f(); used by the constructor, by Y
	/// and by ko for a null source.
	/// </summary>
	protected internal void n()
		{
			T = false;
			y = false;
			R = -1;
			M = false;
			esn = false;
			x = 0;
			H = false;
			o = false;
			P = false;
			N = zE.f();
			eso = false;
			X = false;
			I = false;
		}
	
	/// <summary>
	/// Resets first, so a null client leaves a cleared snapshot with y false; y becomes true only
	/// when the values come from a real client.
	/// </summary>
	protected internal void Y(SBPOP3Client.TElPOP3Client client)
		{
			n();
			if (client == null)
				return;
			y = true;
			T = client.ExtAPOPSupported;
			R = client.ExtExpire;
			M = client.ExtEXPIRESupported;
			esn = client.ExtIMPLEMENTATIONSupported;
			x = client.ExtLoginDelay;
			H = client.ExtLOGIN_DELAYSupported;
			o = client.ExtRESP_CODESSupported;
			P = client.ExtSASLSupported;
			N = client.ExtImplementation;
			eso = client.ExtTOPSupported;
			X = client.ExtUIDLSupported;
			I = client.ExtUSERSupported;
		}
	
	/// <summary>
	/// A null source resets the snapshot instead of copying; a source of another type calls zE.Y()
	/// before any copying; base.ko runs before the fields are copied.
	/// </summary>
	public override void ko(zs source)
		{
			if (source == null)
				{
					n();
					return;
				}
			if (!(source is QfQ))
				zE.Y();
			base.ko(source);
			T = (source as QfQ).T;
			y = (source as QfQ).y;
			R = (source as QfQ).R;
			M = (source as QfQ).M;
			esn = (source as QfQ).esn;
			x = (source as QfQ).x;
			H = (source as QfQ).H;
			o = (source as QfQ).o;
			P = (source as QfQ).P;
			N = (source as QfQ).N;
			eso = (source as QfQ).eso;
			X = (source as QfQ).X;
			I = (source as QfQ).I;
		}
	
	public override zs Lj() { return new QfQ(); }
	
	public QfQ() : base()
		{
			n();
		}
	
	public override void Lu()
		{
			base.Lu();
		}
	
	/// <summary>
	/// Read-only accessors; the values change only through n, Y and ko.
	/// </summary>
	public bool J() { return T; }
	public bool C() { return y; }
	public int K() { return R; }
	public bool V() { return M; }
	public bool U() { return esn; }
	public int l() { return x; }
	public bool W() { return H; }
	public bool E() { return o; }
	public bool i() { return P; }
	public string DP() { return N; }
	public bool DD() { return eso; }
	public bool Dy() { return X; }
	public bool Dn() { return I; }
} // class QfQ

/// <summary>
/// List type whose Lc creates another Qfn and whose Lq creates QfQ items.
/// </summary>
public class Qfn : zm, System.Collections.IList
{
	public override zm Lc() { return new Qfn(); }
	
	public override zs Lq() { return new QfQ(); }
	
	public Qfn() : base()
		{
		}
	
	public override void Lu()
		{
			base.Lu();
		}
} // class Qfn

/// <summary>
/// One entry in the message list: F is the server's message index, P the size and H the UID text,
/// which stays at zE.f() unless UIDs were fetched.
/// </summary>
public class QfO : zs
{
	protected internal int F;
	
	protected internal long P;
	
	protected internal string H;
	
	protected internal void Q()
		{
			F = 0;
			P = 0;
			H = zE.f();
		}
	
	public override void ko(zs source)
		{
			if (source == null)
				{
					Q();
					return;
				}
			if (!(source is QfO))
				zE.Y();
			base.ko(source);
			F = (source as QfO).F;
			P = (source as QfO).P;
			H = (source as QfO).H;
		}
	
	public override zs Lj() { return new QfO(); }
	
	public QfO() : base()
		{
			Q();
		}
	
	public override void Lu()
		{
			base.Lu();
		}
	
	public int n() { return F; }
	public long O() { return P; }
	public string f() { return H; }
	/// <summary>
	/// U returns the same F value as n(); Q, n and O set F, P and H.
	/// </summary>
	[System.Runtime.CompilerServices.SpecialName]
	public int U()
		{
			return n();
		}
	
	[System.Runtime.CompilerServices.SpecialName]
	public void Q(int value)
		{
			F = value;
		}
	
	[System.Runtime.CompilerServices.SpecialName]
	public void n(long value)
		{
			P = value;
		}
	
	[System.Runtime.CompilerServices.SpecialName]
	public void O(string value)
		{
			H = value;
		}
} // class QfO

public class QfG : zm, System.Collections.IList
{
	/// <summary>
	/// Uses an as-cast, so an element that is not a QfO comes back as null.
	/// </summary>
	protected internal QfO V(int index)
		{
			return E(index) as QfO;
		}
	
	public override zm Lc() { return new QfG(); }
	
	public override zs Lq() { return new QfO(); }
	
	public QfG() : base()
		{
		}
	
	public override void Lu()
		{
			base.Lu();
		}
} // class QfG

public class Qfr : QOT
{
	public new class ws : QOT.Gz
	{
		public override Type Lr()
		{
			return typeof(Qfr);
		}
		
		/// <summary>
		/// Factory used through the metaclass to build a Qfr for a given owner and context.
		/// </summary>
		public override Object kF(Object owner, Object context)
			{
				return new Qfr(owner, context);
			}
		
		public override void Lz()
			{
				base.Lz();
			}
		
		public override void IF()
			{
				base.IF();
			}
		
		internal static readonly Qfr.ws O;
		
		static ws()
		{
			O = new Qfr.ws();
		}
	}
	
	/// <summary>
	/// Set only when the owner is a Qfw; every Fire call below is skipped while it is null.
	/// </summary>
	protected Qfw F;
	
	protected QwD esp;
	
	/// <summary>
	/// Position in this list is what callers pass as index; each entry keeps the server's own
	/// message number.
	/// </summary>
	protected QfG esq;
	
	/// <summary>
	/// Last command line sent; L records whether its first reply line has been reported yet.
	/// </summary>
	protected string esr;
	
	protected bool L;
	
	protected string Y;
	
	protected QfQ N;
	
	protected string ess;
	
	protected string I;
	
	/// <summary>
	/// Maximum line length copied into each new client; defaults to 10000.
	/// </summary>
	protected int est;
	
	protected bool G;
	
	protected string esu;
	
	/// <summary>
	/// Live client; null means not connected, which M() checks.
	/// </summary>
	protected SBPOP3Client.TElPOP3Client esv;
	
	protected void p()
		{
			// Web tunnel response headers and body are copied into eiv only when eiv.n_ is 3.
			if (eiv.n_ == 3)
				{
					eiv.Lm(esv.WebTunnelResponseHeaders.Text);
					eiv.Lu(esv.WebTunnelResponseBody);
				}
			QQU.V(esv, ejc);
		}
	
	/// <summary>
	/// Turns off the three method flags and all SASL mechanisms, then turns back on only those
	/// named in I, giving earlier names higher priority. For "APOP,USER,DIGEST-MD5" (count 3): APOP
	/// gets flag 2 with priority 3, USER flag 1 with priority 2, DIGEST-MD5 enables flag 4 with
	/// priority 1 and its mechanism with priority 1.
	/// </summary>
	protected void C()
		{
			if (esv == null)
				return;
			esv.set_Authorization(1, false);
			esv.set_Authorization(2, false);
			esv.set_Authorization(4, false);
			esv.ClearSASLMechanisms();
			string[] methods = SBStrUtils.__Global.StringSplit(I, ',');
			int length;
			if (methods != null) length = methods.Length;
			else
				length = 0;
			int count = length;
			int last = count - 1;
			for (int i = 0; i <= last; i++)
				{
					string method = methods[i];
					if (SBStrUtils.__Global.StringEquals(method, "USER"))
						{
							esv.set_Authorization(1, true);
							esv.set_AuthorizationPriorities(1, count - i);
						}
					else if (SBStrUtils.__Global.StringEquals(method, "APOP"))
						{
							esv.set_Authorization(2, true);
							esv.set_AuthorizationPriorities(2, count - i);
						}
					else
						{
							// Flag 4's priority comes only from the first SASL name in the list;
							// later SASL names only add mechanisms.
							if (!esv.get_Authorization(4))
								{
									esv.set_Authorization(4, true);
									esv.set_AuthorizationPriorities(4, count - i);
								}
							esv[method] = true;
							esv.set_SASLMechanismPriorities(method, count - i);
						}
				}
		}
	
	/// <summary>
	/// Builds a fresh client for V: releases esp, clears the snapshot and message list, hooks
	/// error, log and progress events, then applies settings, TLS mode and login methods in that
	/// order.
	/// </summary>
	protected void M(string address, int port)
		{
			object obj = esp;
			zE.J(ref obj);
			esp = (QwD) obj;
			N.n();
			esq.Clear();
			esv = new SBPOP3Client.TElPOP3Client();
			K(esv);
			esv.OnError += new SBUtils.TSBErrorEvent(this.a);
			esv.OnLog += new SBPOP3Client.TSBPOP3LogEvent(this.l);
			esv.OnProgress += new SBTypes.TSBProgressEvent(this.S);
			esv.Address = address;
			esv.AutoCAPA = SBPOP3Client.TSBPOP3AutoCAPAMode.capaBoth;
			esv.MaxLineLength = est;
			esv.Port = port;
			O(esv);
			// 0 uses implicit TLS only on port 995 and plain otherwise, 1 is plain, 2 is explicit
			// TLS and 3 implicit TLS; any other value leaves UseSSL as the client set it.
			switch (eix.V)
				{
					case 0:
						if (port == 995)
							{
								esv.UseSSL = true;
								esv.SSLMode = SBSSLCommon.TSBSSLMode.smImplicit;
							}
						else
							esv.UseSSL = false;
						break;
					case 1:
						esv.UseSSL = false;
						break;
					case 2:
						esv.UseSSL = true;
						esv.SSLMode = SBSSLCommon.TSBSSLMode.smExplicit;
						break;
					case 3:
						esv.UseSSL = true;
						esv.SSLMode = SBSSLCommon.TSBSSLMode.smImplicit;
						break;
				}
			C();
			n();
		}
	
	protected void M()
		{
			// Raises error 0x100003 when there is no client; each operation calls this before
			// touching esv.
			if (esv == null)
				zE.R(0x100003, "The client is not connected");
		}
	
	/// <summary>
	/// This and the TLS overrides below forward the event unchanged to F when an owner is set.
	/// </summary>
	protected override void v(string operationId, string hashAlgorithm, string pars, string data, string[] signedData)
		{
			if (F != null)
				F.FireExternalSign(operationId, hashAlgorithm, pars, data, signedData);
		}
	
	protected override void P(string serverHost, string serverIP, bool[] accept)
		{
			if (F != null)
				F.FireTLSCertValidate(serverHost, serverIP, accept);
		}
	
	protected override void kk(string host, string caNames)
		{
			if (F != null)
				F.FireTLSCertNeeded(host, caNames);
		}
	
	protected override void kL(string host, string hint)
		{
			if (F != null)
				F.FireTLSPSK(host, hint);
		}
	
	protected override void kI(string serverHost, bool[] abort)
		{
			if (F != null)
				F.FireTLSHandshake(serverHost, abort);
		}
	
	protected override void T(string host, string version, string ciphersuite, byte[] connectionId, bool[] abort)
		{
			if (F != null)
				F.FireTLSEstablished(host, version, ciphersuite, connectionId, abort);
		}
	
	protected override void ky(string host)
		{
			if (F != null)
				F.FireTLSShutdown(host);
		}
	
	protected override void kD(string host, string status)
		{
			// Host and status are joined with ";" into one notification value.
			if (F != null)
				F.FireNotification("TLSExtensions.CertificateStatus", host + ";" + status);
		}
	
	/// <summary>
	/// Byte counters registered with ejc in the constructor; they read 0 while disconnected.
	/// </summary>
	protected long C(object sender)
		{
			if (esv == null)
				return 0;
			else
				return esv.TotalBytesSent;
		}
	
	protected long E(object sender)
		{
			if (esv == null)
				return 0;
			else
				return esv.TotalBytesReceived;
		}
	
	protected void S(object sender, long total, long current, ref bool cancel)
		{
			if (F == null)
				return;
			// cancel is wrapped in a one-element array so the handler can set it, and the result
			// is read back into the ref parameter.
			bool[] flags = zE.GP(cancel);
			F.FireProgress(total, current, flags);
			cancel = zE.GQ(flags);
		}
	
	protected void a(object sender, int errorCode, bool fatal, bool remote)
		{
			// Only the error code is passed on, with empty text; fatal and remote are not used.
			if (F != null)
				F.FireError(errorCode, "");
		}
	
	/// <summary>
	/// Turns the client's log into command events. A sent line is stored and resets L; the first
	/// received line after it fires CommandReply, and later lines fire CommandReplyData for the
	/// same command. E.g. sending "LIST" and then receiving "+OK", "1 120" gives Command,
	/// CommandReply, then one CommandReplyData.
	/// </summary>
	protected void l(object sender, SBPOP3Client.TSBPOP3LogDirection direction, string line)
		{
			if (F == null)
				return;
			if (direction == SBPOP3Client.TSBPOP3LogDirection.ldSent)
				{
					esr = line;
					L = false;
					F.FireCommand(line);
				}
			else if (!L)
				{
					L = true;
					F.FireCommandReply(esr, line);
				}
			else
				F.FireCommandReplyData(esr, line);
		}
	
	/// <summary>
	/// Checks and normalizes a method list: trims, splits on commas, skips empty parts, requires
	/// each name other than APOP and USER to yield a SASL client, and rejoins the names in
	/// uppercase. " user, cram-md5 ,," becomes "USER,CRAM-MD5"; a list with no names left raises
	/// 0x100001.
	/// </summary>
	protected string S(string value)
		{
			string item = SBStrUtils.__Global.StringTrim(value);
			if (zE.l(item))
				zE.R(0x100001, "No authentication method(s) specified");
			string[] parts = SBStrUtils.__Global.StringSplit(item, ',', true);
			int length;
			if (parts != null) length = parts.Length;
			else
				length = 0;
			int count = length;
			string result = zE.f();
			int last = count - 1;
			for (int i = 0; i <= last; i++)
				{
					item = SBStrUtils.__Global.StringTrim(parts[i]);
					if (zE.l(item))
						continue;
					if (!SBStrUtils.__Global.StringEqualsIgnoreCase(item, "APOP") && !SBStrUtils.__Global.StringEqualsIgnoreCase(item, "USER"))
						{
							// The SASL client is created only to test support and is passed to
							// zE.J right away.
							SBSASL.TElSASLClient sasl = SBSASL.__Global.CreateSASLClient(item);
							if (sasl == null)
								zE.S(0x100001, "The following authentication method is not supported: {0}", new object[] {item});
							object obj = sasl;
							zE.J(ref obj);
							sasl = (SBSASL.TElSASLClient) obj;
						}
					if (zE.l(result))
						result = SBStrUtils.__Global.StringToUpper(item);
					else
						result = result + "," + SBStrUtils.__Global.StringToUpper(item);
				}
			if (zE.l(result))
				zE.R(0x100001, "No authentication method(s) specified");
			return result;
		}
	
	/// <summary>
	/// Reads the four settings handled here and leaves all other names to the base class.
	/// </summary>
	protected override string km(string name)
		{
			if (zE.K(name, "Authentications"))
				return I;
			else if (zE.K(name, "MaxLineLength"))
				return Ly().LB(est);
			else if (zE.K(name, "RequestUIDs"))
				return Ly().LB(G);
			else if (zE.K(name, "TempPath"))
				return Ly().LB(esu);
			else
				return base.km(name);
		}
	
	protected override void z(string name, string value)
		{
			if (zE.K(name, "Authentications"))
				I = S(value);
			else if (zE.K(name, "MaxLineLength"))
				est = Ly().M(value);
			else if (zE.K(name, "RequestUIDs"))
				G = Ly().S(value);
			else if (zE.K(name, "TempPath"))
				esu = Ly().R(value);
			else
				base.z(name, value);
		}
	
	public Qfr(object owner, object context) : base(owner, context)
		{
			if (owner is Qfw)
				F = (Qfw) owner;
			esv = null;
			esp = null;
			esq = new QfG();
			esr = zE.f();
			L = false;
			Y = zE.f();
			N = new QfQ();
			ess = zE.f();
			I = "APOP,USER,DIGEST-MD5,CRAM-MD5,NTLM";
			est = 10000;
			G = false;
			esu = zE.f();
			// Registers the sent and received byte counters with ejc.
			ejc.nn(new QQw(C));
			ejc.nO(new QQw(E));
		}
	
	/// <summary>
	/// Disconnects inside try so the snapshot, esp and the list are still passed to zE.J and
	/// base.Lu runs when K throws.
	/// </summary>
	public override void Lu()
		{
			try
				{
					K();
				}
			finally
				{
					object obj = N;
					zE.J(ref obj);
					N = (QfQ) obj;
					obj = esp;
					zE.J(ref obj);
					esp = (QwD) obj;
					obj = esq;
					zE.J(ref obj);
					esq = (QfG) obj;
					base.Lu();
				}
		}
	
	/// <summary>
	/// Connect sequence: rejects an empty address or an existing client, builds the client, opens
	/// it, reads web tunnel data, snapshots extensions, sets credentials and logs in. When Open
	/// throws, K() tears down first, with its own errors ignored, before the error goes to Qys.Pm.
	/// </summary>
	public void V(string address, int port)
		{
			if (zE.l(address))
				zE.R(0x100001, "No address specified");
			if (esv != null)
				zE.R(0x100003, "The component is already connected");
			M(address, port);
			l(0, "POP3Client.BeforeConnect.Client", esv);
			try
				{
					esv.Open();
				}
			catch (Exception ex)
				{
					try
						{
							K();
						}
					catch (Exception)
						{
						}
					Qys.Pm(ex);
				}
			p();
			N.Y(esv);
			l(0, "POP3Client.AfterConnect.Client", esv);
			esv.Username = ess;
			// A password starting with "oauth:" switches authentication to XOAUTH2 alone, and the
			// text after the prefix becomes the password.
			if (!SBStrUtils.__Global.StringStartsWith(Y, "oauth:", true))
				esv.Password = Y;
			else
				{
					esv.set_Authorization(1, false);
					esv.set_Authorization(2, false);
					esv.set_Authorization(4, true);
					esv.ClearSASLMechanisms();
					esv["XOAUTH2"] = true;
					esv.Password = SBStrUtils.__Global.StringSubstring(Y, zE.S() + 6);
				}
			if (F != null)
				F.FireBeforeAuth();
			try
				{
					l(0, "POP3Client.BeforeLogin.Client", esv);
					esv.Login();
				}
			catch (Exception ex)
				{
					Qys.Pm(ex);
				}
			// Snapshot taken again after login, since the server can report different extensions
			// once logged in.
			N.Y(esv);
			l(0, "POP3Client.AfterLogin.Client", esv);
		}
	
	/// <summary>
	/// index is a list position; the server number is read from the entry, and removing the entry
	/// shifts later positions down. With entries for messages 1, 2, 3, d(0) deletes message 1 and
	/// leaves 2, 3 at positions 0, 1.
	/// </summary>
	public void d(int index)
		{
			M();
			int messageIndex = esq.V(index).U();
			esv.DeleteMessage(messageIndex);
			esq.RemoveAt(index);
		}
	
	/// <summary>
	/// Clears the snapshot and list, closes the client, and passes close errors to Qys.Pm; the
	/// finally block runs base.Q and passes esv to zE.J even when closing fails.
	/// </summary>
	public void K()
		{
			if (esv == null)
				return;
			N.n();
			esq.Clear();
			try
				{
					try
						{
							eja.Clear();
							esv.Close(false);
						}
					catch (Exception ex)
						{
							Qys.Pm(ex);
						}
				}
			finally
				{
					base.Q();
					object obj = esv;
					zE.J(ref obj);
					esv = (SBPOP3Client.TElPOP3Client) obj;
				}
		}
	
	/// <summary>
	/// Rebuilds the list from the server's size list in server order; when G is set and the server
	/// supports UIDL, the i-th ID is written into the i-th entry.
	/// </summary>
	public void x()
		{
			SBPOP3Client.TSBPOP3MessageSize[] sizes = null;
			SBPOP3Client.TSBPOP3MessageID[] ids = null;
			esq.Clear();
			M();
			try
				{
					esv.GetMessageList(ref sizes);
				}
			catch (Exception ex)
				{
					Qys.Pm(ex);
				}
			SBPOP3Client.TSBPOP3MessageSize[] sizeList = sizes;
			int sizeCount;
			if (sizeList != null) sizeCount = sizeList.Length;
			else
				sizeCount = 0;
			int last = sizeCount - 1;
			for (int i = 0; i <= last; i++)
				{
					QfO item = new QfO();
					item.Q(sizes[i].Index);
					item.n(sizes[i].Size);
					esq.i(item);
				}
			if (G && esv.ExtUIDLSupported)
				{
					esv.GetMessageIDList(ref ids);
					SBPOP3Client.TSBPOP3MessageID[] idList = ids;
					int idCount;
					if (idList != null) idCount = idList.Length;
					else
						idCount = 0;
					last = idCount - 1;
					for (int i = 0; i <= last; i++)
						esq.V(i).O(ids[i].ID);
				}
		}
	
	public void b()
		{
			M();
			esv.Ping();
		}
	
	/// <summary>
	/// Writes one message to the stream from Qys.b(fileName); zi exceptions are rethrown as they
	/// are, and others go to Qys.Pm.
	/// </summary>
	public void H(int index, string fileName)
		{
			M();
			try
				{
					System.IO.Stream stream = Qys.b(fileName);
					try
						{
							esv.ReceiveMessage(esq.V(index).U(), stream);
						}
					finally
						{
							object obj = stream;
							zE.J(ref obj);
							stream = (System.IO.Stream) obj;
						}
				}
			catch (zi)
				{
					throw;
				}
			catch (Exception ex)
				{
					Qys.Pm(ex);
				}
		}
	
	/// <summary>
	/// Downloads a message and parses it into esp through p(QwD). With a temp path it goes through
	/// a GUID-named file that zE.GB removes afterwards; without one it goes through a memory
	/// stream, which is rewound before parsing.
	/// </summary>
	public void R(int index)
		{
			object obj = esp;
			zE.J(ref obj);
			esp = (QwD) obj;
			M();
			if (!zE.l(esu))
				{
					string tempFile = SBStrUtils.__Global.PathConcatenate(esu, SBUtils.__Global.GenerateGUID());
					try
						{
							H(index, tempFile);
							Qrf message = new Qrf(null, null);
							try
								{
									message.PN(tempFile);
									p(message.Gn());
								}
							finally
								{
									obj = message;
									zE.J(ref obj);
									message = (Qrf) obj;
								}
						}
					finally
						{
							zE.GB(tempFile);
						}
				}
			else
				{
					System.IO.Stream stream = new System.IO.MemoryStream();
					try
						{
							J(index, stream);
							SBStreams.__Global.StreamRewind(stream);
							Qrf message = new Qrf(null, null);
							try
								{
									message.PT(stream);
									p(message.Gn());
								}
							finally
								{
									obj = message;
									zE.J(ref obj);
									message = (Qrf) obj;
								}
						}
					finally
						{
							obj = stream;
							zE.J(ref obj);
							stream = (System.IO.Stream) obj;
						}
				}
		}
	
	public void J(int index, System.IO.Stream stream)
		{
			M();
			try
				{
					esv.ReceiveMessage(esq.V(index).U(), stream);
				}
			catch (Exception ex)
				{
					Qys.Pm(ex);
				}
		}
	
	public byte[] O(int index)
		{
			M();
			try
				{
					System.IO.Stream stream = new System.IO.MemoryStream();
					byte[] result;
					try
						{
							esv.ReceiveMessage(esq.V(index).U(), stream);
							// The bytes are taken before the finally block passes the stream to
							// zE.J.
							result = Qys.K(stream);
						}
					finally
						{
							object obj = stream;
							zE.J(ref obj);
							stream = (System.IO.Stream) obj;
						}
					return result;
				}
			catch (zi)
				{
					throw;
				}
			catch (Exception ex)
				{
					Qys.Pm(ex);
					return null;
				}
		}
	
	/// <summary>
	/// Restores deleted messages on the server, then calls x() to rebuild the list, since d removed
	/// their entries.
	/// </summary>
	public void H()
		{
			M();
			esv.Undelete();
			x();
		}
	
	public QwD E() { return esp; }
	public QfG V() { return esq; }
	public string O() { return Y; }
	public QfQ Q() { return N; }
	public string pN() { return ess; }
	/// <summary>
	/// Setting the current object again does nothing; null releases esp, and any other value is
	/// copied with ko into esp, which is created first if needed, so esp is never the caller's
	/// object.
	/// </summary>
	public void p(QwD value)
		{
			if ((object) value == (object) esp)
				return;
			if (value == null)
				{
					object obj = esp;
					zE.J(ref obj);
					esp = (QwD) obj;
				}
			else
				{
					if (esp == null)
						esp = new QwD();
					esp.ko(value);
				}
		}
	
	/// <summary>
	/// Stored for the next connection and also applied to the live client when connected; H(string)
	/// does the same for the username.
	/// </summary>
	public void l(string password)
		{
			Y = password;
			if (esv != null)
				esv.Password = password;
		}
	
	public void H(string username)
		{
			ess = username;
			if (esv != null)
				esv.Username = username;
		}
	
	/// <summary>
	/// Returns the single ws instance that ws's static constructor creates.
	/// </summary>
	public override zp.GL Ly() { return Qfr.ws.O; }
} // class Qfr

#pragma warning restore 0219
}
