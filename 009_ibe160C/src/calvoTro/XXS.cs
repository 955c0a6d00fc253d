/*
 * Links the object in popClient and the object in smtpClient to the base class and forwards events
 * to owner. hi first copies values from popClient into the base and into L and E. x then loads
 * smtpClient with a "Message Disposition Notification" addressed from E to L. hs runs x,
 * PrepareSmtp and EW in that order. Jh points popClient at q, or at m when q is empty, on port e.
 * z reads or writes named settings, and each Fire method forwards only when owner was given as an
 * XtQ.
 */
using System;

namespace calvoTro
{
	internal sealed class XXS: XXi, Yw, Yf, aO
	{
		SH popClient = null;

		NO smtpClient = null;

		/// <summary>
		/// Stays null unless an XtQ is passed to the constructor or to hn, and every Fire method
		/// then does nothing.
		/// </summary>
		XtQ owner = null;

		/// <summary>
		/// m is the fallback host for both clients: PrepareSmtp uses it when U is empty, and Jh
		/// uses it when q is empty.
		/// </summary>
		public string m = "";

		public string L = "";

		public string E = "";

		public string q = "";

		public string U = "";

		public string C = "";

		public string bzr = "";

		/// <summary>
		/// These defaults are restored by hW and changed through the POPPort and SMTPPort settings
		/// in z.
		/// </summary>
		public int e = 110;

		public int bzs = 25;

		public XXS(object ownerObject, object license): base(new XXd(), license)
		{
			if (ownerObject is XtQ)
			{
				this.owner =(XtQ) ownerObject;
			}

			popClient = new SH(this, license);

			smtpClient = new NO(this, license);

			// Only VC is caught here, so a failing Kh(3) still leaves a usable object; other
			// exception types propagate out of the constructor.
			try
			{
				popClient.Kh(3);

				smtpClient.Kh(3);
			}
			catch (VC)
			{
			}

			Lv = "";
			bza = "";
			bzb = "";

			D = true;
		}

		/// <summary>
		/// The owner is replaced only for an XtQ argument; any other argument keeps the previous
		/// owner but is still passed to the base.
		/// </summary>
		public override void hn(object ownerObject)
		{
			if (ownerObject is XtQ)
			{
				this.owner =(XtQ) ownerObject;
			}

			base.hn(ownerObject);
		}

		/// <summary>
		/// l() runs before the reads below, so the reads see whatever state l left in popClient; L
		/// and E later become the hM and hk values in x.
		/// </summary>
		public override void hi()
		{
			popClient.l();

			bwt = new La(popClient.Xh());

			uf(popClient.Xg());

			L = popClient.XW();

			E = popClient.bX();
		}

		/// <summary>
		/// U overrides m as the host. C and bzr are passed only when non-empty, so clearing them
		/// here does not clear values smtpClient already holds. The last call copies hJ, which
		/// reads popClient.EL, so both clients share that value.
		/// </summary>
		void PrepareSmtp()
		{
			if (!U.Equals(""))
			{
				smtpClient.ha(U);
			}

			else
			{
				smtpClient.ha(m);
			}

			smtpClient.hB(bzs);

			if (!C.Equals(""))
			{
				smtpClient.hR(C);
			}

			if (!bzr.Equals(""))
			{
				smtpClient.hl(bzr);
			}

			smtpClient.LJ(hJ());
		}

		/// <summary>
		/// A VC thrown by x, PrepareSmtp or EW is held so that Xt still runs, with the error or
		/// with null on success, whenever bzp is set; only then is the same error rethrown. When x
		/// returns false, nothing is sent and Xt receives null.
		/// </summary>
		public override void hs()
		{
			VC failure = null;

			try
			{
				if (x())
				{
					PrepareSmtp();

					smtpClient.EW();
				}
			}
			catch (VC error)
			{
				failure = error;
			}

			if (bzp != null)
			{
				Xt(failure);
			}

			if (failure != null)
			{
				throw failure;
			}
		}

		/// <summary>
		/// a runs only after x has returned true; x may also throw, in which case a is not reached.
		/// </summary>
		public void P(string fileName)
		{
			if (x())
			{
				smtpClient.a(fileName);
			}
		}

		/// <summary>
		/// N skips x, so smtpClient keeps whatever headers and body it was last given.
		/// </summary>
		public void N(string fileName)
		{
			PrepareSmtp();

			smtpClient.l(fileName);
		}

		public bool x()
		{
			if (!(bxp.a() || bxp.S()))
			{
				bxp.I();

				bxp.N();
			}

			if (base.v.Equals(""))
			{
				if (k((XXi.K)))
				{
					bxp.w(".log", "No response was requested. Finished!");
				}

				return false;
			}

			try
			{
				smtpClient.hk(E);

				smtpClient.hM(L);

				smtpClient.hq("Message Disposition Notification for " + GF());

				smtpClient.vR("*");

				smtpClient.hd(bxq.P());

				smtpClient.hg(bxq.r());

				// The K flag gates this log copy, and the copy deliberately lists only the three
				// headers set above.
				if (k((XXi.K)))
				{
					bxp.w(".log", "---BEGIN RESPONSE---\r\n");

					bxp.w(".log", "From: " + E + "\r\n");

					bxp.w(".log", "To: " + L + "\r\n");

					bxp.w(".log", "Subject: Message Disposition Notification for " + GF() + "\r\n");

					bxp.w(".log", "<Note: this is not the complete list of SMTP headers.>");

					bxp.w(".log", "\r\n\r\n");

					bxp.V(".log", bxq.r());

					bxp.w(".log", "\r\n---END RESPONSE---\r\n");
				}

				return true;
			}
			catch (VC error)
			{
				if (k((XXi.K)))
				{
					bxp.w(".log", "\r\n\r\nFAILURE: " + error.O());
				}

				if (k((XXi.t)))
				{
					bxp.w(".err", "FAILURE: " + error.O());
				}

				throw error;
			}
		}

		protected internal override string hB()
		{
			return L;
		}

		protected internal override string hA()
		{
			return E;
		}

		public void FireError(int code, string description)
		{
			if (owner != null)
			{
				owner.FireError(code, description);
			}
		}

		public void FireConnectionStatus(string connectionEvent, int statusCode, string description)
		{
			if (owner != null)
			{
				owner.FireConnectionStatus(connectionEvent, statusCode, description);
			}
		}

		/// <summary>
		/// For each recognised name, I() true returns the current value as a string, and I() false
		/// stores the new value and returns "". For example, writing SMTPPort with r() equal to 587
		/// sets bzs, and PrepareSmtp passes 587 to hB on the next send.
		/// </summary>
		protected internal override string z(VY setting)
		{
			if (setting.O("AcceptAnyServerCert") || setting.O("AcceptAnySSLServerCert"))
			{
				// Reading this setting reports popClient's value only, but writing it updates both
				// clients.
				if (setting.I())
				{
					return "" + popClient.UK();
				}

				else
				{
					popClient.Kf(setting.G());

					smtpClient.Kf(setting.G());
				}
			}

			else if (setting.O("SMTPPort"))
			{
				if (setting.I())
				{
					return "" + bzs;
				}

				else
				{
					bzs = setting.r();
				}
			}

			else if (setting.O("POPPort"))
			{
				if (setting.I())
				{
					return "" + e;
				}

				else
				{
					e = setting.r();
				}
			}

			else if (setting.O("SMTPServer"))
			{
				if (setting.I())
				{
					return "" + U;
				}

				else
				{
					U = setting.w();
				}
			}

			else if (setting.O("POPServer"))
			{
				if (setting.I())
				{
					return "" + q;
				}

				else
				{
					q = setting.w();
				}
			}

			else if (setting.O("SMTPUser"))
			{
				if (setting.I())
				{
					return "" + C;
				}

				else
				{
					C = setting.w();
				}
			}

			else if (setting.O("SMTPPassword"))
			{
				if (setting.I())
				{
					return "" + bzr;
				}

				else
				{
					bzr = setting.w();
				}
			}

			else if (setting.O("SMTPAuthMechanism"))
			{
				if (setting.I())
				{
					return "" + smtpClient.k();
				}

				else
				{
					smtpClient.LA(setting.r());
				}
			}

			else if (setting.O(""))
			{
				if (setting.I())
				{
					return "" + smtpClient.UG();
				}

				else
				{
					smtpClient.Kh(setting.r());
				}
			}

			else if (setting.O("DetachedSignature"))
			{
				if (setting.I())
				{
					return "" + bwy;
				}

				else
				{
					bwy = setting.G();
				}
			}

			else if (setting.O("SMTPUseIPv6"))
			{
				if (setting.I())
				{
					return "" + smtpClient.Us();
				}

				else
				{
					smtpClient.KU(setting.G());
				}
			}

			else if (setting.O("POPUseIPv6"))
			{
				if (setting.I())
				{
					return "" + popClient.Us();
				}

				else
				{
					popClient.KU(setting.G());
				}
			}

			else
			{
				// Unrecognised names fall through to the base class, whose result is returned
				// unchanged.
				return base.z(setting);
			}

			return "";
		}

		public override void hi(string value)
		{
			popClient.LJ(value);
		}

		public override string hJ()
		{
			return popClient.EL();
		}

		public void F(string value)
		{
			L = value;
		}

		public string S()
		{
			return L;
		}

		public void u(string value)
		{
			E = value;
		}

		public string G()
		{
			return E;
		}

		public string Y()
		{
			return popClient.Xz();
		}

		public int V()
		{
			return popClient.XR();
		}

		public string P()
		{
			return popClient.Xu();
		}

		public string c()
		{
			return popClient.XW();
		}

		public string F()
		{
			return popClient.XK();
		}

		/// <summary>
		/// O is called only when sm() reports true after M has selected the number.
		/// </summary>
		public void j(int messageNumber)
		{
			popClient.M(messageNumber);

			if (popClient.sm())
			{
				popClient.O();
			}
		}

		public int I()
		{
			return popClient.XT();
		}

		public string d()
		{
			return popClient.bi();
		}

		public int Z()
		{
			return popClient.XF();
		}

		public string JL()
		{
			return popClient.Xv();
		}

		public string JJ()
		{
			return popClient.XM();
		}

		public string JT()
		{
			return popClient.bX();
		}

		public string JB()
		{
			return popClient.XY();
		}

		public void Y(string value)
		{
			popClient.Y(value);
		}

		public string Jx()
		{
			return popClient.XE();
		}

		public void S(string value)
		{
			popClient.e(value);
		}

		public string JS()
		{
			return popClient.XA();
		}

		/// <summary>
		/// For example, with q empty and m set, G receives m. If XR then reports 4, M(4) and O
		/// follow; with 0 or fewer, nothing runs after b.
		/// </summary>
		public void Jh()
		{
			if (!q.Equals(""))
			{
				popClient.G(q);
			}

			else
			{
				popClient.G(m);
			}

			popClient.r(e);

			popClient.b();

			int messageCount = popClient.XR();

			if (messageCount > 0)
			{
				popClient.M(messageCount);

				popClient.O();
			}
		}

		/// <summary>
		/// New clients are built from ((fm)this).L, so anything applied to the old clients through
		/// z, w, l or r is lost. owner is not reset.
		/// </summary>
		public override void hW()
		{
			base.hW();

			m = "";
			L = "";
			E = "";
			q = "";
			U = "";
			C = "";
			bzr = "";
			e = 110;
			bzs = 25;

			popClient = new SH(this, ((fm)this).L);

			smtpClient = new NO(this, ((fm)this).L);

			try
			{
				popClient.Kh(3);

				smtpClient.Kh(3);
			}
			catch (VC)
			{
			}

			Lv = "";
			bza = "";
			bzb = "";

			D = true;
		}

		public void JG()
		{
			popClient.P();
		}

		public bool Jq()
		{
			return popClient.sm();
		}

		public void V(bool value)
		{
			popClient.gU(value);
		}

		public void JY()
		{
			popClient.c();
		}

		public string JA()
		{
			return m;
		}

		public void b(string value)
		{
			m = value;
		}

		/// <summary>
		/// The value is forwarded only to the clients that are non-null.
		/// </summary>
		public override void v(bool value)
		{
			base.v(value);

			if ((popClient != null))
			{
				popClient.v(value);
			}

			if ((smtpClient != null))
			{
				smtpClient.v(value);
			}
		}

		public void FireHeader(string field, string value)
		{
			if (owner != null)
			{
				owner.FireHeader(field, value);
			}
		}

		/// <summary>
		/// This method, FireMessageList and FireExpand have empty bodies, so those notifications
		/// never reach owner.
		/// </summary>
		public void x(int messageNumber, string value)
		{
		}

		public void FireMessageList(int messageNumber, string messageUid, int messageSize)
		{
		}

		public void FireExpand(string value)
		{
		}

		public void FirePITrail(int direction, string message)
		{
			if (owner != null)
			{
				owner.FirePITrail(direction, message);
			}
		}

		public void JV()
		{
			if (owner != null)
			{
				owner.FireStartTransfer();
			}
		}

		/// <summary>
		/// Only bytesTransferred is forwarded; direction and percentDone are not used, and the
		/// overload below also ignores text and eol.
		/// </summary>
		public void FireTransfer(int direction, long bytesTransferred, int percentDone)
		{
			if (owner != null)
			{
				owner.FireTransfer(bytesTransferred);
			}
		}

		public void FireTransfer(int direction, long bytesTransferred, int percentDone, byte[] text, bool eol)
		{
			if (owner != null)
			{
				owner.FireTransfer(bytesTransferred);
			}
		}

		public void JP()
		{
			if (owner != null)
			{
				owner.FireEndTransfer();
			}
		}

		public void FireSSLStatus(string message)
		{
			if (owner != null)
			{
				owner.FireSSLStatus(message);
			}
		}

		public void FireSSLServerAuthentication(byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept)
		{
			if (owner != null)
			{
				owner.FireSSLServerAuthentication(certEncoded, certSubject, certIssuer, status, accept);
			}
		}

		public void r(Nd value)
		{
			if ((popClient != null))
			{
				popClient.gC(value);
			}

			if ((smtpClient != null))
			{
				smtpClient.gC(value);
			}
		}

		/// <summary>
		/// popClient is preferred; smtpClient's value is returned only when popClient is null.
		/// </summary>
		public Nd Jc()
		{
			if ((popClient != null))
			{
				return popClient.UO();
			}

			else if ((smtpClient != null))
			{
				return smtpClient.UO();
			}

			else
			{
				return null;
			}
		}

		/// <summary>
		/// Writes go to both clients, but JR and JF read popClient only.
		/// </summary>
		public void l(Nu value)
		{
			popClient.KR(value);

			smtpClient.KR(value);
		}

		public Nu JR()
		{
			return popClient.UN();
		}

		public Nu JF()
		{
			return popClient.UQ();
		}

		public int JW()
		{
			return popClient.UG();
		}

		/// <summary>
		/// Kh is set on both clients, while JW reads it back from popClient alone.
		/// </summary>
		public void w(int value)
		{
			popClient.Kh(value);

			smtpClient.Kh(value);
		}

		/// <summary>
		/// S() and G() return L and E, so the result is built from the same pair that x uses for hM
		/// and hk.
		/// </summary>
		protected internal override XaY hf()
		{
			return c(S(), G());
		}
	}
}
