/*
 * Wraps two helper objects, pop and smtp, in one message component and passes their event
 * callbacks on to an optional OUz owner. To send, L() first calls a(), which copies the Pk()
 * stream into messageData and loads smtp with the sender, recipient, subject, Message-Id, headers
 * and body. L() then calls ApplySmtpSettings() and smtp.NE(), and records the outcome through can
 * when can is set. Ma() gives pop a server and port and calls its X(). BA() routes named
 * configuration keys to fields or helpers, including the InSitu settings that MD() replays as a
 * test send.
 */
using System;

namespace braranex {
	internal sealed class OOA : OOs, bb, bM, fR {

		/// <summary>
		/// Created in the constructor and replaced in Bp(). p(), gc() and MN() check it for null;
		/// most other members use it directly.
		/// </summary>
		private Ab pop = null;
		private sR smtp = null;

		private string generatedMessageId = "";

		/// <summary>
		/// Null unless the constructor's parent is an OUz. While it is null, each forwarding Fire
		/// method does nothing.
		/// </summary>
		private OUz owner = null;

		/// <summary>
		/// Starts as Lq.tm and Bp() resets it to that. a() replaces it with the bytes read from
		/// Pk(), and L() appends it after yl in cal when can is set.
		/// </summary>
		private byte[] messageData = Lq.tm;

		/// <summary>
		/// Filled by the InSitu-* keys in BA(). They are copied into cao only when the InSitu-File
		/// key is handled, so they must be set before that key.
		/// </summary>
		private string inSituEmail = "";
		private string inSituMailServer = "";
		private string inSituCert = "";
		private string inSituCertPassword = "";
		private string inSituCertSubject = "";

		/// <summary>
		/// Builds both helpers around this instance and calls mu(3) on each. Any exception from mu
		/// is swallowed, so construction still succeeds.
		/// </summary>
		public OOA(object parent, object context) : base(new OOx(), context) {
			pop = new Ab(this, context);
			smtp = new sR(this, context);

			try {
				pop.mu(3);
				smtp.mu(3);
			} catch (Exception) {
			}

			if(parent is OUz) {
				owner = (OUz) parent;
			}

		}

		/// <summary>
		/// Fallback server. ApplySmtpSettings() uses it when J is empty, and Ma() uses it when d is
		/// empty.
		/// </summary>
		public string i = "";
		/// <summary>
		/// Passed to smtp.kg in a(), logged as From and returned by iZ() and Q(). M() overwrites it
		/// with pop.XQ().
		/// </summary>
		public string caw = "";
		/// <summary>
		/// Passed to smtp.kh in a() and logged as To. M() overwrites it with pop.Xe().
		/// </summary>
		public string A = "";
		/// <summary>
		/// Set by the POPServer key. Ma() uses it in place of i when it is non-empty.
		/// </summary>
		public string d = "";
		/// <summary>
		/// Set by the SMTPServer key. It takes precedence over i in ApplySmtpSettings().
		/// </summary>
		public string J = "";
		/// <summary>
		/// x and B are set by the SMTPUser and SMTPPassword keys. They reach smtp only when
		/// non-empty.
		/// </summary>
		public string x = "";
		public string B = "";

		/// <summary>
		/// Changed through the POPPort key and passed to pop.j in Ma().
		/// </summary>
		public int cax = 110; // default POP3 port.
		/// <summary>
		/// Changed through the SMTPPort key and applied by ApplySmtpSettings().
		/// </summary>
		public int cay = 25; // default SMTP port

		protected internal override void ir() {
			bzx = "";
			yS = "";
			this.yy = "";
			base.ir();
		}

		/// <summary>
		/// After pop.b() and Ba(), this replaces caw and A with values from pop. Anything stored
		/// earlier through L(string) or u(string) is lost.
		/// </summary>
		public void M() {
			pop.b();
			Ba(new OWA(pop.Xv(), pop.XC(), false));
			caw = pop.XQ();
			this.A = pop.Xe();
		}

		protected internal override string iZ() {
			return caw;
		}

		protected internal override string lA() {
			return this.A;
		}

		public void S() {
			bool hasAttachments = !(kC() == null);
			bool hasParts = kY().e() > 0 && !h().Equals("");
			bool isAsync = base.F() == 1;
			bool wantsSignedReceipt = !D.Equals("") && (!(w().ToLower().IndexOf("signed-receipt-protocol") == -1));
		}

		/// <summary>
		/// Pushes server, port and credentials into smtp. The server is J, or i when J is empty.
		/// Credentials are passed only when they are non-empty.
		/// </summary>
		private void ApplySmtpSettings() {
			bool isEmpty = J.Equals("");
			if (!isEmpty) {
				smtp.kF(J);
			} else {
				smtp.kF(this.i);
			}
			smtp.kC(cay);
			isEmpty = this.x.Equals("");
			if(!isEmpty) {
				smtp.kx(this.x);
			}
			isEmpty = B.Equals("");
			if(!isEmpty) {
				smtp.kY(B);
			}
		}

		/// <summary>
		/// Sends a message: a() builds it, the SMTP settings are applied, and smtp.NE() runs. The
		/// finally block reports can.L.Q, and cvh when present, whether or not NE failed. An Mz
		/// from NE is then also reported against can.q and rethrown. Other exception types
		/// propagate without the error report.
		/// </summary>
		public void L() {
			a();
			ApplySmtpSettings();
			// When can is set, cal receives yl plus CRLF followed by the built message bytes.
			if (can != null)
			{
				cal = new bk();
				cal.M(System.Text.Encoding.ASCII.GetBytes(yl + "\r\n"));
				cal.M(messageData);
			}
			cam = new bk();
			Mz error = null;
			try {
				smtp.NE();
			} catch (Mz ex) {
				error = ex;
			} finally {
				if (can != null) {
					a("", can.L.Q, false);
					if (can.L.cvh != null) {
						a("", (Odd)can.L.cvh, false);
					}
				}
				if (error != null) {
					if (can != null) {
						a(error.Y(), can.q, false);
					}
					throw error;
				}
			}
		}

		/// <summary>
		/// Builds the message first so smtp holds its fields, then calls smtp.Y. Unlike g(), it
		/// applies no SMTP settings.
		/// </summary>
		public void c(string text) {
			a();
			smtp.Y(text);
		}

		/// <summary>
		/// Applies the SMTP settings without building a message, then calls smtp.P.
		/// </summary>
		public void g(string text) {
			ApplySmtpSettings();
			smtp.P(text);
		}

		/// <summary>
		/// Clears the id, body, address and credential fields and restores ports 110 and 25. Both
		/// helpers are rebuilt on ((Lq)this).A with mu(3), and a failure of mu is ignored. Values
		/// set earlier through gc, gg, gN or gV on the old helpers are not carried over. The InSitu
		/// fields and cao keep their values.
		/// </summary>
		public override void Bp() {
			base.Bp();
			generatedMessageId = "";
			messageData = Lq.tm;
			this.i = "";
			caw = "";
			this.A = "";
			this.d = "";
			J = "";
			this.x = "";
			B = "";
			cax = 110; // default POP3 port.
			cay = 25; // default SMTP port

			pop = new Ab(this, ((Lq)this).A);
			smtp = new sR(this, ((Lq)this).A);
			try {
				pop.mu(3);
				smtp.mu(3);
			} catch (Exception) {
			}
		}

		/// <summary>
		/// Builds the outgoing message: runs S(), sets bzy, copies Pk() into messageData, then
		/// loads smtp with caw, A, kE(), a Message-Id and the headers. On an Mz it appends the
		/// error to bzw, logs it when the levels allow, and rethrows.
		/// </summary>
		public void a() {
			fs input = null;

			try {
				S();
				bzy = true;

				xN output = new xN();
				input = Pk();
				byte[] buffer = new byte[4096];
				int read = 0;

				try {
					// Reads 4096-byte chunks until m returns 0 or less. An IOException becomes Mz
					// -1 with "Error creating message: " prefixed.
					while ((read = input.m(buffer, 0, buffer.Length)) > 0) {
						output.T(buffer, 0, read);
					}
				} catch (System.IO.IOException ioError) {
					throw new Mz(-1, "Error creating message: " + Mz.M(ioError));
				} finally {
					// Runs even when reading fails. byz is filled from cad.n() only while it is
					// still null, and errors from closing the stream are ignored.
					if(byz == null) {
						byz = cad.n();
					}
					try {
						input.NG();
					} catch (System.IO.IOException) {
					}
				}
				messageData = output.L();

				smtp.kg(caw);
				smtp.kh(this.A);
				smtp.kM(kE());
				string messageId = "";
				// A bzq of "*" requests a generated id from ff.L, which is kept for @if(). Any
				// other value is used exactly as given.
				if (bzq.Equals("*")) {
					messageId = ff.L(ff.d(this), caw);
					generatedMessageId = messageId;
				} else {
					messageId = bzq;
				}
				smtp.Px(messageId);
				string headers = "";
				// Content-Type is prepended only when T is empty and ON() is not. For example, T
				// "" and ON() "application/edi-x12" give "Content-Type: application/edi-x12\r\n"
				// followed by yl.
				if (T.Equals("") && !this.ON().Equals("")) {
					headers = "Content-Type: " + this.ON() + "\r\n";
				}
				headers += yl;
				smtp.kR(headers);
				smtp.kV(messageData);

				// Written only when level bzg is enabled. Only a few headers are listed, and the
				// body is written as raw bytes.
				if (base.j(OOs.bzg)) {
					bzj.t(".log", "---BEGIN REQUEST---\r\n");
					bzj.t(".log", "From: " + caw + "\r\n");
					bzj.t(".log", "To: " + this.A + "\r\n");
					bzj.t(".log", "Subject: " + kE() + "\r\n");
					bzj.t(".log", "Message-Id: <" + smtp.mD() + ">\r\n");
					bzj.t(".log", "<Note: this is not the complete list of SMTP headers.>");
					bzj.t(".log", "\r\n\r\n");
					bzj.F(".log", messageData);
					bzj.t(".log", "\r\n---END REQUEST---\r\n");
				}
			} catch (Mz error) {
				// Error text is appended to bzw and does not replace what is already there.
				bzw = bzw + "[AS1Sender] ERROR: " + error.Y() + "\r\n";
				if (base.j(OOs.bzg)) bzj.t(".log", "\r\n\r\nFAILURE: " + error.Y());
				if (base.j(OOs.q)) bzj.t(".err", "FAILURE: " + error.Y());
				throw (error);
			}
		}


		/// <summary>
		/// Each Fire method below forwards only when an owner exists; otherwise the event is
		/// dropped.
		/// </summary>
		public override void FireError(int code, string description) {
			if(owner != null) {
				owner.FireError(code, description);
			}
		}

		public void FireConnectionStatus(string connectionEvent, int statusCode, string description) {
			if(owner != null) {
				owner.FireConnectionStatus(connectionEvent, statusCode, description);
			}
		}

		public void L(string value) {
			caw = value;
		}

		public string Q() {
			return caw;
		}

		public void u(string value) {
			this.A = value;
		}

		public string k() {
			return this.A;
		}

		/// <summary>
		/// Dispatches on the key. When config.o() is true, most keys return their current value as
		/// a string; otherwise the new value is stored and "" is returned. The InSitu-* keys never
		/// read back. Unmatched keys go to the base.
		/// </summary>
		protected internal override string BA(My config) {
			// A read returns pop.JP(). A write sets the same bool on both helpers.
			if (config.k("AcceptAnyServerCert") || config.k("AcceptAnySSLServerCert")) {
				if (config.o()) {
					return "" + pop.JP();
				}
				pop.mQ(config.e());
				smtp.mQ(config.e());
			} else if (config.k("SMTPPort")) {
				if(config.o()) {
					return "" + cay;
				}
				cay = config.b();
			} else if(config.k("POPPort")) {
				if(config.o()) {
					return "" + cax;
				}
				cax = config.b();
			} else if(config.k("SMTPServer")) {
				if(config.o()) {
					return "" + J;
				}
				J = config.v();
			} else if(config.k("POPServer")) {
				if(config.o()) {
					return "" + this.d;
				}
				this.d = config.v();
			} else if(config.k("SMTPUser")) {
				if(config.o()) {
					return "" + x;
				}
				x = config.v();
			} else if(config.k("SMTPPassword")) {
				if(config.o()) {
					return "" + B;
				}
				B = config.v();
			} else if(config.k("SMTPAuthMechanism")) {
				if(config.o()) {
					return "" + ((fU)smtp).Q();
				}
				smtp.BU(config.b());
			} else if (config.k("")) {
				if(config.o()) {
					return "" + smtp.Jy();
				}
				smtp.mu(config.b());
			} else if(config.k("DetachedSignature")) {
				if(config.o()) {
					return "" + bzc;
				}
				bzc = config.e();

			} else if(config.k("InSitu-Email")) {
				inSituEmail = config.v();
			} else if(config.k("InSitu-MailServer")) {
				inSituMailServer = config.v();
			} else if(config.k("InSitu-Cert")) {
				inSituCert = config.v();
			} else if(config.k("InSitu-CertSubject")) {
				inSituCertSubject = config.v();
			} else if(config.k("InSitu-CertPassword")) {
				inSituCertPassword = config.v();
			} else if(config.k("InSitu-File")) {
				cao = new OdM();
				cao.S(yo);
				cao.k(yn);
				cao.e(this.yq);
				cao.b(this.yU);
				cao.j(this.yx);
				cao.a(this.yv);
				cao.h(this.yg);
				cao.Q(inSituEmail);
				cao.c(inSituMailServer);
				cao.M(inSituCert);
				cao.v(inSituCertPassword);
				cao.n(inSituCertSubject);
				cao.ke(config.v());
				bzw += "[AS2Sender, InSitu] -- InSitu log info from parsing test: \r\n" + cao.cvw;
			} else if(config.k("InSitu-Start")) {
				bzw += "[AS1Sender, InSitu] Starting InSitu test.";
				if(cao == null) {
					throw new Mz(0, "InSituInfo is null.");
				}
				return this.MD();
			} else {
				return base.BA(config);
			}

			return "";

		}


		public string e() {
			return pop.Xw();
		}

		public int g() {
			return pop.Xk();
		}

		public string u() {
			return pop.XM();
		}

		public string F() {
			return pop.Xe();
		}

		public string t() {
			return pop.Xv();
		}

		/// <summary>
		/// Passes the number to pop.z, and calls pop.L only when pop.oL() is true.
		/// </summary>
		public void t(int messageNumber) {
			pop.z(messageNumber);
			if (pop.oL()) {
				pop.L();
			}
		}

		public int My() {
			return pop.XL();
		}

		public string MM() {
			return pop.Xr();
		}

		public int MS() {
			return pop.XS();
		}

		public string MX() {
			return pop.XA();
		}

		public string ML() {
			return pop.Xn();
		}

		public string Mi() {
			return pop.XQ();
		}

		public string MO() {
			return pop.XF();
		}

		/// <summary>
		/// Returns the generated id only when bzq is "*" and a() has made one. Before the first
		/// a(), or after Bp(), it returns bzq itself.
		/// </summary>
		public override string @if() {
			if (bzq.Equals("*") && generatedMessageId.Length > 0) {
				return generatedMessageId;
			} else
				return bzq;
		}

		public void j(string value) {
			pop.g(value);
		}

		public string Mp() {
			return pop.XD();
		}

		public void a(string value) {
			pop.Q(value);
		}

		public string MV() {
			return pop.XX();
		}

		/// <summary>
		/// Uses d as the pop server, or i when d is empty, sets port cax and calls pop.X(). A
		/// positive count from pop.Xk() is passed to z(), followed by L(). With zero messages
		/// nothing more happens.
		/// </summary>
		public void Ma() {
			if (!(this.d.Equals(""))) {
				pop.u(this.d);
			} else {
				pop.u(this.i);
			}
			pop.j(cax);
			pop.X();
			int messageCount = pop.Xk();
			if (messageCount > 0) {
				pop.z(messageCount);
				pop.L();
			}
		}

		public void MQ() {
			pop.k();
		}

		public bool Mk() {
			return pop.oL();
		}

		public void h(bool value) {
			pop.mD(value);
		}

		public void MB() {
			pop.F();
		}

		public string MW() {
			return this.i;
		}

		public void S(string value) {
			this.i = value;
		}

		public override void p(bool value) {
			base.p(value);
			if(pop != null) {
				pop.p(value);
			}
			if(smtp != null) {
				smtp.p(value);
			}
		}

		public void FireHeader(string field, string value) {
			if(owner != null) {
				owner.FireHeader(field, value);
			}
		}

		/// <summary>
		/// These callbacks have empty bodies, so these events never reach the owner.
		/// </summary>
		public void k(int messageNumber, string text) {}

		public void FireMessageList(int messageNumber, string messageUid, int messageSize) {}

		public void FireExpand(string address) {}

		public void FirePITrail(int direction, string message) {
			if(owner != null) {
				owner.FirePITrail(direction, message);
			}
		}

		public void Me() {
			if(owner != null) {
				owner.FireStartTransfer();
			}
		}

		/// <summary>
		/// All three FireTransfer overloads pass only bytesTransferred to the owner. The direction,
		/// percent and data arguments are dropped.
		/// </summary>
		public void FireTransfer(int direction, long bytesTransferred, int percentDone) {
			if(owner != null) {
				owner.FireTransfer(bytesTransferred);
			}
		}

		public override void FireTransfer(int direction, long bytesTransferred, int percentDone, byte[] text) {
			if(owner != null) {
				owner.FireTransfer(bytesTransferred);
			}
		}

		public void FireTransfer(int direction, long bytesTransferred, int percentDone, byte[] text, bool eol) {
			if(owner != null) {
				owner.FireTransfer(bytesTransferred);
			}
		}

		public void Mr() {
			if(owner != null) {
				owner.FireEndTransfer();
			}
		}

		public override void FireSSLStatus(string message) {
			if(owner != null) {
				owner.FireSSLStatus(message);
			}
		}

		public override void FireSSLServerAuthentication(byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept) {
			if(owner != null) {
				owner.FireSSLServerAuthentication(certEncoded, certSubject, certIssuer, status, accept);
			}

		}

		public void gc(sW value) {
			if(pop != null) {
				pop.mK(value);
			}
			if(smtp != null) {
				smtp.mK(value);
			}
		}

		/// <summary>
		/// Reads from pop when it exists, otherwise from smtp, otherwise returns null.
		/// </summary>
		public sW MN() {
			if(pop != null) {
				return pop.oJ();
			} else if(smtp != null) {
				return smtp.oJ();
			} else
				return null;
		}

		/// <summary>
		/// gg and gN set the value on both helpers. MC() and Mg() read it back from pop only.
		/// </summary>
		public void gg(pA value) {
			pop.mB(value);
			smtp.mB(value);
		}

		public pA MC() {
			return pop.Jr();
		}

		public void gN(pA value) {
			smtp.BC(value);
			pop.BC(value);
		}

		public pA Mg() {
			return pop.Bf();
		}

		public pA Mu() {
			return pop.JG();
		}

		public int MF() {
			return pop.Jy();
		}

		public void gV(int value) {
			pop.mu(value);
			smtp.mu(value);
		}

		protected internal override OdA ip() {
			return this.k(this.F(), this.Mi());
		}

		/// <summary>
		/// Replays one InSitu test case. The first try gets the case from cao.b() and gives its
		/// first cvk entry (prefixed with cao.N) and D[0] to the transport from base.g(). It then
		/// sets the sender, recipient and flags from cao and the case. A failure there returns "
		/// ERROR: " with bzw. The second try sends with L() and returns "OK" or an error string.
		/// </summary>
		public string MD() {
			OdA testCase;
			try {
				testCase = cao.b();

				if(testCase == null) {
					throw (new Exception("No test case!"));
				}

				ORb transport = base.g();
				transport.Q(cao.N + (string)testCase.cvk[0]);
				transport.t((string)testCase.D[0]);

				// Entries from index 1 onward become ORf items in kj(). Index 0 already went to
				// the transport, so a case with a single entry adds nothing here.
				if(testCase.cvk.Count > 1) {
					for(int index = 1; index < testCase.cvk.Count; index++) {
						ORf extra = new ORf(cao.N + (string)testCase.cvk[index]);
						kj().Add(extra);
					}
				}

				this.L(cao.cvq);
				this.u(testCase.H);
				this.P(cao.cvp);
				this.bzw += "[InSitu.cs] Performing test. AS1From: " + this.Q() + "; AS1To = " +
					this.k() + "\r\n";

				this.S(cao.V);
				if(testCase.W) this.g(1);
				if(testCase.cvi) {
					pA receipt = new pA(2, cao.cvr, cao.cvs, cao.m);
					this.BP(receipt);
				}
				// When Y is true, cad.o() is emptied and given one pA built from cvo joined with
				// r.
				if(!testCase.Y) {
					this.Q("");
				} else {
					cad.o().Clear();
					cad.o().Add(new pA(System.IO.Path.Combine(cao.cvo, testCase.r)));
				}
				if(testCase.N) {
					z(this.Q());
					if(!testCase.O) {
						this.k("");
					} else {
						this.BI(new pA(System.IO.Path.Combine(cao.cvo, testCase.T)));
					}
				}
				bzw += "[InSitu.cs] Set all InSitu configuration.";
				this.SD(testCase);
				this.SX(cao);
			} catch (Exception ex) {
				return " ERROR: " + ex.Message +"; \r\nDebug Info: " + bzw;
			}

			try {
				this.L();
				bzw += "[InSitu.cs] InSitu test was successful.";
				return "OK";
			} catch (Exception ex) {
				return "[InSitu.cs] ERROR in InSitu: " + base.u("debuginfo") +
					 " - " + ex.Message;
			}
		}
	}
}
