/*
 * Receives AS2 messages over POP3 and sends the disposition notification back over SMTP, relaying
 * the client engines' events to an Iun owner when one was supplied. iY connects to the POP server
 * and port, and selects the highest-numbered message. ReadRequest then copies that message's data
 * into cmh, Pm, G and P. G later becomes the response's recipient and P its sender. SendResponse
 * builds the response in K, applies SMTP settings in PrepareSmtp and sends it. Named settings go
 * through cs, and Reset rebuilds both clients with the constructor's defaults.
 */
using System;
#pragma warning disable 0626, 0649

namespace ibe160C
{
	internal sealed class Ifw : As2ReceiverEngine, Pg, Px, JS
	{
		private Pop3ClientEngine popClient = null;
		private SmtpEngine smtpClient = null;
		/// <summary>
		/// Stays null unless an Iun was given; every event relay below checks it and drops the
		/// event when it is null.
		/// </summary>
		private Iun owner = null;
		
		/// <summary>
		/// Fallback host for both protocols: iY uses it when Q is empty and PrepareSmtp uses it
		/// when d is empty.
		/// </summary>
		public string cpd = "";
		public string G = "";
		public string P = "";
		public string Q = "";
		public string d = "";
		public string V = "";
		public string cpe = "";
		/// <summary>
		/// POP port, default 110 (standard POP3), changed through the POPPort setting; cpg is the
		/// SMTP port, default 25, changed through SMTPPort.
		/// </summary>
		public int cpf = 110;
		public int cpg = 25;

		/// <summary>
		/// Only an Iun owner is kept; any other object leaves owner null, so events from the
		/// clients go nowhere.
		/// </summary>
		public Ifw(object ownerObject, object context) : base(new Ift(), context) {
			if (ownerObject is Iun) {
				owner = (Iun)ownerObject;
			}
			
			popClient = new Pop3ClientEngine(this, context);
			smtpClient = new SmtpEngine(this, context);
			
			// Errors from applying the starting mode 3 to either client are swallowed, so
			// construction cannot fail here; Reset repeats the same steps.
			try {
				popClient.TJ(3);
				smtpClient.SetSSLStartMode(3);
			} catch (EdiEngineException) { }
			
			pX = "";
			pQ = "";
			pp = "";
			c = true;
		}

		/// <summary>
		/// Keeps the previous owner when the new object is not an Iun, then always passes the
		/// object on to the base.
		/// </summary>
		public override void kf(object ownerObject) {
			if(ownerObject is Iun) {
				owner = ((Iun)ownerObject);
			}
			base.kf(ownerObject);
		} // kf

		/// <summary>
		/// The POP client must already hold a message, as set up by iY or F; the G and P taken here
		/// become the To and From of the response K builds.
		/// </summary>
		public override void ReadRequest() {
			popClient.b();
			cmh = new MemoryInputStream(popClient.UV());
			Pm(popClient.UN());
			G = popClient.UO();
			this.P = popClient.fW();
		} // ReadRequest
		
		/// <summary>
		/// d wins when non-empty, else cpd is used. An empty V or cpe leaves the user or password
		/// on the client as it was rather than clearing it, so values from an earlier call stay in
		/// effect.
		/// </summary>
		private void PrepareSmtp() {
			bool isEmpty;
			isEmpty = d.Equals("");
			
			if(!isEmpty) {
				smtpClient.SetMailServer(this.d);
			}else{
				smtpClient.SetMailServer(this.cpd);
			}
			
			smtpClient.SetMailPort(cpg);
			
			isEmpty = V.Equals("");
			if(!isEmpty) {
				smtpClient.SetUser(this.V);
			}
			
			isEmpty = cpe.Equals("");
			if(!isEmpty) {
				smtpClient.SetPassword(this.cpe);
			}
			
			// The local host is read from the POP client, so SetLocalHost reaches SMTP only
			// through this copy before each send.
			smtpClient.SetLocalHost(GetLocalHost());
		} // PrepareSmtp

		/// <summary>
		/// The error is held so kl still runs when cpa is set, getting null on success, before the
		/// same exception is rethrown. When K returns false nothing is sent and no error is raised.
		/// </summary>
		public override void SendResponse() {
			EdiEngineException error = null;
			bool flag;
			try {
				flag = K();
				if(flag) {
					PrepareSmtp();
					smtpClient.Send();
				}
			} catch(EdiEngineException caught) {
				error = caught;
			}
			flag = (cpa != null);
			if(flag) {
				kl(error);
			}
			flag = (error != null);
			if(flag) {
				throw error;
			}
		} // SendResponse

		/// <summary>
		/// Queues only when K has prepared a response; e later applies the SMTP settings and
		/// processes the queue.
		/// </summary>
		public void x(string value) {
			if(K()) {
				smtpClient.Queue(value);
			}
		} // x

		public void e(string value) {
			PrepareSmtp();
			smtpClient.ProcessQueue(value);
		} // e

		/// <summary>
		/// Returns false with no SMTP setup when cnf is empty. Otherwise it sets From to P, To to
		/// G, a subject naming the message id, and headers and body from cnh, and returns true. A
		/// readable copy goes to .log only when base.e(cmp) is true. Any EdiEngineException raised
		/// meanwhile is written to .log and .err, each under its own check, and rethrown.
		/// </summary>
		public bool K() {
			bool flag;
			flag = (cng.A()) || (cng.m());
			if(!flag) {
				cng.w();
				cng.v();
			}
			flag = (!cnf.Equals(""));
			if(!flag) {
				flag = (!base.e(As2ReceiverEngine.cmp));
				if(!flag)  cng.e(".log", ("No response was requested. Finished!"));
				return false;
			}
			try {
				smtpClient.SetFrom(this.P);
				smtpClient.SetSendTo(this.G);
				smtpClient.SetSubject(("Message Disposition Notification for " + GetMessageId()));
				// The subject written to the log repeats the one set here, so a change to one
				// should be made to the other.
				smtpClient.SetMessageId("*");
				smtpClient.SetOtherHeaders(cnh.A());
				smtpClient.SetMessageB(cnh.w());
				flag = (!base.e(As2ReceiverEngine.cmp));
				if(!flag) {
					cng.e(".log", ("---BEGIN RESPONSE---\r\n"));
					cng.e(".log", ("From: " + this.P + "\r\n"));
					cng.e(".log", ("To: " + this.G + "\r\n"));
					cng.e(".log", ("Subject: Message Disposition Notification for " +
					GetMessageId() + "\r\n"));
					cng.e(".log", ("<Note: this is not the complete list of SMTP " +
					"headers.>"));
					cng.e(".log", ("\r\n\r\n"));
					cng.o(".log", cnh.w());
					cng.e(".log", ("\r\n---END RESPONSE---\r\n"));
				}
				return true;
			}
			catch (EdiEngineException error) {
				flag = (!base.e(As2ReceiverEngine.cmp));
				if(!flag)  cng.e(".log", ("\r\n\r\nFAILURE: " + error.w()));
				flag = (!base.e(As2ReceiverEngine.cmq));
				if(!flag)  cng.e(".err", ("FAILURE: " + error.w()));
				throw error;
			}
		} // K

		internal protected override string Qc() {
			return G;
		} // Qc

		internal protected override string QE() {
			return this.P;
		} // QE

		public void FireError(int code, string description) {
			if(owner!=null) {
				owner.FireError(code, description);
			}
		} // FireError
		
		public void FireConnectionStatus(string connectionEvent, int statusCode, string description) {
			if(owner!=null) {
				owner.FireConnectionStatus(connectionEvent, statusCode, description);
			}
		} // FireConnectionStatus

		/// <summary>
		/// Each branch matches one setting name. When setting.r() is true it returns the current
		/// value as a string. Otherwise it stores the new value and falls through to return "".
		/// Unmatched names go to the base, whose result is returned directly.
		/// </summary>
		internal protected override string cs(qz setting) {
			bool ah;
			// Both certificate names share this branch. A read comes from the POP client only,
			// while a write goes to both clients.
			ah = (!setting.w("AcceptAnyServerCert") && !setting.w("AcceptAnySSLServerCert"));
			if(!ah) {
				ah = (!setting.r());
				if(!ah) {
					return ("" + popClient.vS());
				}
				popClient.Tz(setting.x());
				smtpClient.Tz(setting.x());
			}else{
				ah = (!setting.w("SMTPPort"));
				if(!ah) {
					ah = (!setting.r());
					if(!ah) {
						return ("" + cpg);
					}
					cpg = setting.m();
				}else{
					ah = (!setting.w("POPPort"));
					if(!ah) {
						ah = (!setting.r());
						if(!ah) {
							return ("" + cpf);
						}
						cpf = setting.m();
					}else{
						ah = (!setting.w("SMTPServer"));
						if(!ah) {
							ah = (!setting.r());
							if(!ah) {
								return (""+d);
							}
							d = setting.j();
						}else{
							ah = (!setting.w("POPServer"));
							if(!ah) {
								ah = (!setting.r());
								if(!ah) {
									return (""+Q);
								}
								Q = setting.j();
							}else{
								ah = (!setting.w("SMTPUser"));
								if(!ah) {
									ah = (!setting.r());
									if(!ah) {
										return (""+V);
									}
									V = setting.j();
								}else{
									ah = (!setting.w("SMTPPassword"));
									if(!ah) {
										ah = (!setting.r());
										if(!ah) {
											return (""+cpe);
										}
										cpe = setting.j();
									}else{
										ah = (!setting.w("SMTPAuthMechanism"));
										if(!ah) {
											ah = (!setting.r());
											if(!ah) {
												return (""+((Jz)smtpClient).d());
											}
											smtpClient.SetAuthMechanism(setting.m());
										}else{
											// A setting with an empty name lands here and reads or
											// writes only the SMTP client's SSL start mode, unlike
											// H, which sets both clients.
											ah = (!setting.w(""));
											if(!ah) {
												ah = (!setting.r());
												if(!ah) {
													return (""+smtpClient.GetSSLStartMode());
												}
												smtpClient.SetSSLStartMode(setting.m());
											}else{
												ah = (!setting.w("DetachedSignature"));
												if(!ah) {
													ah = (!setting.r());
													if(!ah) {
														return (""+cml);
													}
													// Stored in the inherited cml field; neither client
													// receives it.
													cml = setting.x();
												}else{
													ah = (!setting.w("SMTPUseIPv6"));
													if(!ah) {
														ah = (!setting.r());
														if(!ah) {
															return (""+smtpClient.vo());
														}
														smtpClient.Tx(setting.x());
													}else{
														ah = (!setting.w("POPUseIPv6"));
														if(!ah) {
															ah = (!setting.r());
															if(!ah) {
																return (""+popClient.vo());
															}
															popClient.Tx(setting.x());
														}else{
															return base.cs(setting);
														}
													}
												}
											}
										}
									}
								}
							}
						}
					}
				}
			}
			return "";
		} // cs

		/// <summary>
		/// Only the POP client receives the value; PrepareSmtp copies it to the SMTP client before
		/// each send.
		/// </summary>
		public override void SetLocalHost(string value) {
			popClient.SetLocalHost(value);
		} // SetLocalHost

		public override string GetLocalHost() {
			return popClient.GetLocalHost();
		} // GetLocalHost

		public void C(string value) {
			this.G = value;
		} // C

		public string w() {
			return this.G;
		} // w

		public void w(string value) {
			this.P = value;
		} // w

		public string A() {
			return this.P;
		} // A

		public string m() {
			return popClient.Uh();
		} // m

		public int l() {
			return popClient.Ur();
		} // l

		public string U() {
			return popClient.Up();
		} // U

		public string x() {
			return popClient.UO();
		} // x

		public string o() {
			return popClient.Uk();
		} // o

		/// <summary>
		/// Selects the given message number, then calls d() only when of() reports true.
		/// </summary>
		public void F(int messageNumber) {
			popClient.S(messageNumber);
			if(popClient.of()) {
				popClient.d();
			}
		} // F

		public int v() {
			return popClient.Ug();
		} // v

		public string n() {
			return popClient.UZ();
		} // n

		public int iJ() {
			return popClient.Uq();
		} // iJ

		public string ii() {
			return popClient.Uj();
		} // ii

		public string iD() {
			return popClient.Ui();
		} // iD

		public string ig() {
			return popClient.fW();
		} // ig

		public string ic() {
			return popClient.US();
		} // ic

		public void y(string value) {
			popClient.i(value);
		} // y

		public string iK() {
			return popClient.UY();
		} // iK

		public void v(string value) {
			popClient.w(value);
		} // v

		public string iw() {
			return popClient.Uc();
		} // iw

		/// <summary>
		/// Uses server Q, or cpd when Q is empty, and port cpf. After U(), a positive count from
		/// Ur() selects the message numbered with that count, e.g. a count of 4 selects message 4.
		/// A count of zero or less selects nothing.
		/// </summary>
		public void iY() {
			int messageCount;
			bool ah;
			ah = Q.Equals("");
			if(!ah) {
				popClient.e(Q);
			}else{
				popClient.e(this.cpd);
			}
			popClient.U(cpf);
			popClient.U();
			messageCount = popClient.Ur();
			ah = (messageCount <= 0);
			if(!ah) {
				popClient.S(messageCount);
				popClient.d();
			}
		} // iY

		/// <summary>
		/// New clients are built on adf, so certificates, firewall, IPv6 and other settings applied
		/// to the old clients are lost. All fields return to constructor defaults, while owner is
		/// kept.
		/// </summary>
		public override void Reset() {
			base.Reset();
			cpd = "";
			G = "";
			this.P = "";
			
			Q = "";
			d = "";
			V = "";
			cpe = "";
			cpf = 110;
			cpg = 25;
			
			popClient = new Pop3ClientEngine(this, adf);
			smtpClient = new SmtpEngine(this, adf);
			
			try {
				popClient.TJ(3);
				smtpClient.SetSSLStartMode(3);
			} catch (EdiEngineException) { }
			
			pX = "";
			pQ = "";
			pp = "";
			c = true;
		} // Reset

		public void ip() {
			popClient.T();
		} // ip

		public bool iQ() {
			return popClient.of();
		} // iQ

		public void r(bool value) {
			popClient.BC(value);
		} // r

		public void iB() {
			popClient.m();
		} // iB

		public string iA() {
			return cpd;
		} // iA

		public void q(string value) {
			this.cpd = value;
		} // q

		/// <summary>
		/// Each client is checked for null before the flag is passed on.
		/// </summary>
		public override void a(bool value) {
			base.a(value);
			bool isNull;
			isNull = (popClient == null);
			if(!isNull) {
				popClient.a(value);
			}
			isNull = (smtpClient == null);
			if(!isNull) {
				smtpClient.a(value);
			}
		}

		public void FireHeader(string field, string value) {
			if(owner != null) {
				owner.FireHeader(field, value);
			}
		}
		
		/// <summary>
		/// These three callbacks are empty, so such events never reach owner.
		/// </summary>
		public void o(int code, string text) {}
		public void FireMessageList(int messageNumber, string messageId, int messageSize) {}
		public void FireExpand(string address) {}
		
		public void FirePITrail(int direction, string message) {
			if(owner!=null) {
				owner.FirePITrail(direction, message);
			}
		}

		public void iE() {
			if(owner!=null) {
				owner.FireStartTransfer();
			}
		}
		
		/// <summary>
		/// Both overloads forward only the byte count; direction, percentage and any text are
		/// dropped.
		/// </summary>
		public void FireTransfer(int direction, long bytesTransferred, int percentDone) {
			if(owner!=null) {
				owner.FireTransfer(bytesTransferred);
			}
		}
		
		public void FireTransfer(int direction, long bytesTransferred, int percentDone, byte[] text, bool eol) {
			if(owner!=null) {
				owner.FireTransfer(bytesTransferred);
			}
		}
		
		public void im() {
			if(owner != null) {
				owner.FireEndTransfer();
			}
		}

		public void FireSSLStatus(string message) {
			if(owner != null) {
				owner.FireSSLStatus(message);
			}
		}

		public void FireSSLServerAuthentication(byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept) {
			if(owner!=null) {
				owner.FireSSLServerAuthentication(certEncoded, certSubject, certIssuer, status, accept);
			}
		}
	
		public void o(FirewallSettings value) {
			if(popClient != null) {
				popClient.Bx(value);
			}
			if(smtpClient != null) {
				smtpClient.Bx(value);
			}
		}
		
		public FirewallSettings @if() {
			if(popClient != null) {
				return popClient.oo();
			}else if(smtpClient != null) {
				return smtpClient.oo();
			}
			return null;
		}
		
		/// <summary>
		/// The certificate goes to both clients, but il and iR read only from the POP client.
		/// </summary>
		public void K(CertificateObject value) {
			popClient.Tm(value);
			smtpClient.Tm(value);
		}
		
		public CertificateObject il() {
			return popClient.vm();
		}

		public CertificateObject iR() {
			return popClient.vQ();
		}

		public int iU() {
			return popClient.vl();
		}
		
		/// <summary>
		/// Applies one value to both clients through different calls.
		/// </summary>
		public void H(int value) {
			popClient.TJ(value);
			smtpClient.SetSSLStartMode(value);
		}

		/// <summary>
		/// Uses G and P, read through w() and A(), the same pair K sets as To and From.
		/// </summary>
		internal protected override ICd Qg() {
			return this.y(w(), A());
		}
	}
}
