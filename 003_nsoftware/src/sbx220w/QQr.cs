/*
 * Records the negotiated parameters of an SSL/TLS connection: cipher suite name, algorithm enums,
 * protocol version, key sizes, session ID, status flags and some extra strings and counters. QO
 * fills the record from an SBSSLCommon.TElSSLConnectionInfo, or with fixed defaults when that is
 * null, and yF clears it. V, H, J, R and W turn the stored enums and version bits into display
 * names. yA and yB ask the handlers A and P for two long values on each read. ko copies another
 * record's data, and the SpecialName methods forward to the plain accessors.
 */
using System;
namespace sbx220w
{
	[zG("ConnectionInfo", 2352, "")]
	public class QQr : zs
	{
		/// <summary>
		/// Handlers for yA and yB. Each read calls the handler and caches its result in eef or eeg,
		/// and nn and nO add handlers by combining them in.
		/// </summary>
		public QQw A;

		public QQw P;

		public string y;

		public SBSSLCommon.TSBEncryptAlgorithm F;

		public SBSSLCommon.TSBKeyExchangeAlgorithm G;

		public SBSSLCommon.TSBSignatureAlgorithm edq;

		public SBSSLCommon.TSBDigestAlgorithm edr;

		/// <summary>
		/// Protocol version as a single bit value read by W; the constructor and yF start it at 16.
		/// </summary>
		public short eds;

		public bool edt;

		public int S;

		public int o;

		public int edu;

		public int L;

		public bool edv;

		public byte[] B;

		public bool edw;

		public bool edx;

		public bool edy;

		public bool w;

		public bool r;

		public bool edz;

		public bool eea;

		public string eeb;

		public string eec;

		public int eed;

		public int eee;

		public long eef;

		public long eeg;

		public string eeh;

		public string M()
		{
			return y;
		}

		/// <summary>
		/// Casting to int sends numeric values outside the listed members to default, which yields
		/// an empty string; for example 6 gives AES128 and 99 gives an empty string.
		/// </summary>
		public string V()
		{
			switch ((int)F)
			{
			default:
				return "";
			case 1:
				return "RC4";
			case 2:
				return "RC2";
			case 5:
				return "IDEA";
			case 3:
				return "DES";
			case 4:
				return "3DES";
			case 6:
				return "AES128";
			case 7:
				return "AES256";
			case 8:
				return "Camellia128";
			case 9:
				return "Camellia256";
			case 10:
				return "Seed";
			case 11:
				return "AES128GCM";
			case 12:
				return "AES256GCM";
			case 13:
				return "Camellia128GCM";
			case 14:
				return "Camellia256GCM";
			case 15:
				return "ChaCha20Poly1305";
			case 16:
				return "AES128CCM";
			case 17:
				return "AES128CCM8";
			case 0:
				return "NULL";
			}
		}

		/// <summary>
		/// Maps the key-exchange enum by numeric value in the same way. Case order does not matter,
		/// so 13 gives ECDH_anon and 7 gives RSA_PSK.
		/// </summary>
		public string H()
		{
			switch ((int)G)
			{
			default:
				return "";
			case 1:
				return "RSA";
			case 2:
				return "DH";
			case 3:
				return "DHE";
			case 4:
				return "DH_anon";
			case 13:
				return "ECDH_anon";
			case 5:
				return "PSK";
			case 7:
				return "RSA_PSK";
			case 6:
				return "DHE_PSK";
			case 14:
				return "ECDHE_PSK";
			case 8:
				return "SRP";
			case 9:
				return "ECDH_ECDSA";
			case 10:
				return "ECDHE_ECDSA";
			case 11:
				return "ECDH_RSA";
			case 12:
				return "ECDHE_RSA";
			case 0:
				return "NULL";
			}
		}

		/// <summary>
		/// Numeric 0 is reported as Anonymous while 4 is Null, so the two stay distinct here.
		/// </summary>
		public string J()
		{
			switch ((int)edq)
			{
			default:
				return "";
			case 0:
				return "Anonymous";
			case 1:
				return "RSA";
			case 2:
				return "DSA";
			case 3:
				return "ECDSA";
			case 4:
				return "Null";
			}
		}

		/// <summary>
		/// Digest names by numeric value, 0 through 5; anything else gives an empty string.
		/// </summary>
		public string R()
		{
			switch ((int)edr)
			{
			default:
				return "";
			case 0:
				return "NULL";
			case 1:
				return "MD5";
			case 2:
				return "SHA";
			case 3:
				return "SHA256";
			case 4:
				return "SHA384";
			case 5:
				return "SHA512";
			}
		}

		/// <summary>
		/// Each version is one bit: 1, 2, 4, 8, 16 or 32. Any other value, including 0 or combined
		/// bits such as 20, is reported as TLS 1.2, the same as the default 16.
		/// </summary>
		public string W()
		{
			switch (eds)
			{
			case 1:
				return "SSL 2";
			case 2:
				return "SSL 3";
			case 4:
				return "TLS 1";
			case 8:
				return "TLS 1.1";
			case 16:
				return "TLS 1.2";
			case 32:
				return "TLS 1.3";
			default:
				return "TLS 1.2";
			}
		}

		public bool d()
		{
			return edt;
		}

		public void Q(bool e)
		{
			edt = e;
		}

		public int g()
		{
			return S;
		}

		public void n(int e)
		{
			S = e;
		}

		public int yT()
		{
			return o;
		}

		public void O(int e)
		{
			o = e;
		}

		public int yy()
		{
			return edu;
		}

		public void f(int e)
		{
			edu = e;
		}

		public int yM()
		{
			return L;
		}

		public void U(int e)
		{
			L = e;
		}

		public bool yV()
		{
			return edv;
		}

		public void K(bool e)
		{
			edv = e;
		}

		public byte[] yH()
		{
			return B;
		}

		public void J(byte[] e)
		{
			B = SBBufferUtils.__Global.CloneArray(e);
		}

		public bool yo()
		{
			return edw;
		}

		public void a(bool e)
		{
			edw = e;
		}

		public bool yP()
		{
			return edx;
		}

		public void H(bool e)
		{
			edx = e;
		}

		public bool yJ()
		{
			return edy;
		}

		public void p(bool e)
		{
			edy = e;
		}

		public bool yX()
		{
			return w;
		}

		public void E(bool e)
		{
			w = e;
		}

		public bool yI()
		{
			return r;
		}

		public bool yu()
		{
			return edz;
		}

		public void b(bool e)
		{
			edz = e;
		}

		public bool yq()
		{
			return eea;
		}

		public void i(bool e)
		{
			eea = e;
		}

		public string yR()
		{
			return eeb;
		}

		public string yN()
		{
			return eec;
		}

		public void x(string e)
		{
			eec = e;
		}

		public int yk()
		{
			return eed;
		}

		public void Qy([zJ("ChainValidity")] int e)
		{
			eed = e;
		}

		public int ye()
		{
			return eee;
		}

		public void QQ(int e)
		{
			eee = e;
		}

		/// <summary>
		/// With A null, returns the last cached value, which is 0 after construction. With handlers
		/// set, every one runs and the value returned by the last becomes eef.
		/// </summary>
		public long yA()
		{
			if (A != null)
			{
				eef = A(this);
			}
			return eef;
		}

		/// <summary>
		/// Same pattern for P and eeg.
		/// </summary>
		public long yB()
		{
			if (P != null)
			{
				eeg = P(this);
			}
			return eeg;
		}

		public string yL()
		{
			return eeh;
		}

		public void Qn(string e)
		{
			eeh = e;
		}

		/// <summary>
		/// Copies every data field except the handlers A and P, so a copy keeps its own handlers; B
		/// goes through zE.GT instead of being assigned directly.
		/// </summary>
		public override void ko(zs e)
		{
			if (!(e is QQr))
			{
				zE.Y();
			}
			QQr qQr = e as QQr;
			y = qQr.y;
			F = qQr.F;
			G = qQr.G;
			edq = qQr.edq;
			edr = qQr.edr;
			eds = qQr.eds;
			edt = qQr.edt;
			S = qQr.S;
			o = qQr.o;
			edu = qQr.edu;
			L = qQr.L;
			edv = qQr.edv;
			B = zE.GT(qQr.B);
			edw = qQr.edw;
			edx = qQr.edx;
			edy = qQr.edy;
			w = qQr.w;
			r = qQr.r;
			edz = qQr.edz;
			eea = qQr.eea;
			eeb = qQr.eeb;
			eec = qQr.eec;
			eed = qQr.eed;
			eee = qQr.eee;
			eef = qQr.eef;
			eeg = qQr.eeg;
			eeh = qQr.eeh;
		}

		/// <summary>
		/// Only the enums, the version and four strings are set here. Other numbers and flags keep
		/// their default zero or false, and B stays null until something assigns it.
		/// </summary>
		public QQr()
		{
			F = SBSSLCommon.TSBEncryptAlgorithm.eaNULL;
			G = SBSSLCommon.TSBKeyExchangeAlgorithm.kaNULL;
			edq = SBSSLCommon.TSBSignatureAlgorithm.saNull;
			edr = SBSSLCommon.TSBDigestAlgorithm.daNULL;
			eds = 16;
			eec = "";
			y = "";
			eeb = "";
			eeh = "";
		}

		public override void Lu()
		{
			base.Lu();
		}

		/// <summary>
		/// Every setter runs in a fixed order inside one try block whose catch is empty. If reading
		/// a property of info throws, the fields set before it keep their new values and the rest
		/// keep their old ones, and the caller sees no error.
		/// </summary>
		public void QO(SBSSLCommon.TElSSLConnectionInfo info)
		{
			try
			{
				if (info != null)
				{
					QG(info.CiphersuiteName);
					Qw(info.EncryptionAlgorithm);
					Qr(info.KeyExchangeAlgorithm);
					Qf(info.SignatureAlgorithm);
					QU(info.DigestAlgorithm);
					QK(info.Version);
					QT(info.Exportable);
					QJ(info.SymmetricKeyBits);
					Qv(info.PublicKeyBits);
					Qa(info.KeyExchangeKeyBits);
					QH(info.SymmetricBlockSize);
					Qp(info.AEADCipher);
					Qs(SBBufferUtils.__Global.CloneArray(info.SessionID));
					Qm(info.ResumedSession);
					QE(info.ConnectionEstablished);
					Qb(info.PFSCipher);
					QL(info.ClientAuthenticated);
					Qi(info.ServerAuthenticated);
					Qx(info.SecureConnection);
					Qc(info.NamedECCurveName);
				}
				else
				{
					QG("");
					Qw(SBSSLCommon.TSBEncryptAlgorithm.eaNULL);
					Qr(SBSSLCommon.TSBKeyExchangeAlgorithm.kaNULL);
					Qf(SBSSLCommon.TSBSignatureAlgorithm.saNull);
					QU(SBSSLCommon.TSBDigestAlgorithm.daNULL);
					// With no info the version becomes 1, which W reports as SSL 2, unlike the 16
					// set by the constructor and yF.
					QK(1);
					QT(false);
					QJ(0);
					Qv(0);
					Qa(0);
					QH(0);
					Qp(false);
					Qs(zE.d());
					Qm(false);
					QE(false);
					Qb(false);
					QL(false);
					Qi(false);
					Qx(false);
					Qc("");
				}
			}
			catch (System.Exception)
			{
			}
		}

		/// <summary>
		/// Brings the enums, version and strings back to their constructor values, sets the other
		/// numbers and flags to zero or false, and sets B from zE.d(). eed and eee are not touched,
		/// and the handlers A and P stay attached, so yA and yB still call them.
		/// </summary>
		public void yF()
		{
			F = SBSSLCommon.TSBEncryptAlgorithm.eaNULL;
			G = SBSSLCommon.TSBKeyExchangeAlgorithm.kaNULL;
			edq = SBSSLCommon.TSBSignatureAlgorithm.saNull;
			edr = SBSSLCommon.TSBDigestAlgorithm.daNULL;
			eds = 16;
			eec = "";
			y = "";
			eeb = "";
			eeh = "";
			edt = false;
			S = 0;
			o = 0;
			edu = 0;
			L = 0;
			edv = false;
			B = zE.d();
			edw = false;
			edx = false;
			edy = false;
			w = false;
			r = false;
			edz = false;
			eea = false;
			eef = 0L;
			eeg = 0L;
			eeh = "";
		}

		/// <summary>
		/// These seven setters write their field directly and are what QO calls for the suite name,
		/// the enums, the version and the curve name.
		/// </summary>
		public void QG(string value)
		{
			y = value;
		}

		public void Qw(SBSSLCommon.TSBEncryptAlgorithm value)
		{
			F = value;
		}

		public void Qr(SBSSLCommon.TSBKeyExchangeAlgorithm value)
		{
			G = value;
		}

		public void Qf(SBSSLCommon.TSBSignatureAlgorithm value)
		{
			edq = value;
		}

		public void QU(SBSSLCommon.TSBDigestAlgorithm value)
		{
			edr = value;
		}

		public void QK(short value)
		{
			eds = value;
		}

		public void Qc(string value)
		{
			eeb = value;
		}

		/// <summary>
		/// Each SpecialName method below only forwards to a plain accessor; QO shows which setter
		/// writes which field.
		/// </summary>
		[System.Runtime.CompilerServices.SpecialName]
		public string ys()
		{
			QQr qQr = this;
			return qQr.M();
		}

		[System.Runtime.CompilerServices.SpecialName]
		public string yW()
		{
			QQr qQr = this;
			return qQr.V();
		}

		[System.Runtime.CompilerServices.SpecialName]
		public string yd()
		{
			QQr qQr = this;
			return qQr.H();
		}

		[System.Runtime.CompilerServices.SpecialName]
		public string yg()
		{
			QQr qQr = this;
			return qQr.J();
		}

		[System.Runtime.CompilerServices.SpecialName]
		public string yc()
		{
			QQr qQr = this;
			return qQr.R();
		}

		[System.Runtime.CompilerServices.SpecialName]
		public string yz()
		{
			QQr qQr = this;
			return qQr.W();
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void QT(bool e)
		{
			QQr qQr = this;
			qQr.Q(e);
		}

		[System.Runtime.CompilerServices.SpecialName]
		public int MT()
		{
			QQr qQr = this;
			return qQr.g();
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void QJ(int e)
		{
			QQr qQr = this;
			qQr.n(e);
		}

		[System.Runtime.CompilerServices.SpecialName]
		public int My()
		{
			QQr qQr = this;
			return qQr.yT();
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void Qv(int e)
		{
			QQr qQr = this;
			qQr.O(e);
		}

		[System.Runtime.CompilerServices.SpecialName]
		public int MM()
		{
			QQr qQr = this;
			return qQr.yy();
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void Qa(int e)
		{
			QQr qQr = this;
			qQr.f(e);
		}

		[System.Runtime.CompilerServices.SpecialName]
		public int MV()
		{
			QQr qQr = this;
			return qQr.yM();
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void QH(int e)
		{
			QQr qQr = this;
			qQr.U(e);
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void Qp(bool e)
		{
			QQr qQr = this;
			qQr.K(e);
		}

		[System.Runtime.CompilerServices.SpecialName]
		public byte[] MH()
		{
			QQr qQr = this;
			return qQr.yH();
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void Qs(byte[] e)
		{
			QQr qQr = this;
			qQr.J(e);
		}

		[System.Runtime.CompilerServices.SpecialName]
		public bool Mo()
		{
			QQr qQr = this;
			return qQr.yo();
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void Qm(bool e)
		{
			QQr qQr = this;
			qQr.a(e);
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void QE(bool e)
		{
			QQr qQr = this;
			qQr.H(e);
		}

		[System.Runtime.CompilerServices.SpecialName]
		public bool MP()
		{
			QQr qQr = this;
			return qQr.yJ();
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void Qb(bool e)
		{
			QQr qQr = this;
			qQr.p(e);
		}

		[System.Runtime.CompilerServices.SpecialName]
		public bool MJ()
		{
			QQr qQr = this;
			return qQr.yX();
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void QL(bool e)
		{
			QQr qQr = this;
			qQr.E(e);
		}

		[System.Runtime.CompilerServices.SpecialName]
		public bool MX()
		{
			QQr qQr = this;
			return qQr.yI();
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void Qi(bool e)
		{
			QQr qQr = this;
			qQr.b(e);
		}

		[System.Runtime.CompilerServices.SpecialName]
		public bool MI()
		{
			QQr qQr = this;
			return qQr.yq();
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void Qx(bool e)
		{
			QQr qQr = this;
			qQr.i(e);
		}

		[System.Runtime.CompilerServices.SpecialName]
		public string Mu()
		{
			QQr qQr = this;
			return qQr.yR();
		}

		[System.Runtime.CompilerServices.SpecialName]
		public string Mq()
		{
			QQr qQr = this;
			return qQr.yN();
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void QD(string e)
		{
			QQr qQr = this;
			qQr.x(e);
		}

		[System.Runtime.CompilerServices.SpecialName]
		public int MR()
		{
			QQr qQr = this;
			return qQr.yk();
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void Qz(int e)
		{
			QQr qQr = this;
			qQr.Qy(e);
		}

		[System.Runtime.CompilerServices.SpecialName]
		public int MN()
		{
			QQr qQr = this;
			return qQr.ye();
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void ny(int e)
		{
			QQr qQr = this;
			qQr.QQ(e);
		}

		/// <summary>
		/// Mk and Me go through yA and yB, so each read may call the handlers.
		/// </summary>
		[System.Runtime.CompilerServices.SpecialName]
		public long Mk()
		{
			QQr qQr = this;
			return qQr.yA();
		}

		[System.Runtime.CompilerServices.SpecialName]
		public long Me()
		{
			QQr qQr = this;
			return qQr.yB();
		}

		[System.Runtime.CompilerServices.SpecialName]
		public string MA()
		{
			QQr qQr = this;
			return qQr.yL();
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void nQ(string e)
		{
			QQr qQr = this;
			qQr.Qn(e);
		}

		/// <summary>
		/// nn and nO add e to A or P with Delegate.Combine; a handler added twice runs twice per
		/// read.
		/// </summary>
		[System.Runtime.CompilerServices.SpecialName]
		public void nn(QQw e)
		{
			A = (System.Delegate.Combine(A, e) as QQw);
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void nO(QQw e)
		{
			P = (System.Delegate.Combine(P, e) as QQw);
		}
	}
}
