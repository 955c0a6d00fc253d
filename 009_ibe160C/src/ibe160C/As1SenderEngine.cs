/*
 * Sends AS1 messages by SMTP and reads their receipts by POP3, reusing the AS2 sender base class
 * for building and logging. b() copies the prepared message from dy() into messageData and loads
 * the SMTP client with the from and to addresses, subject, message id, extra headers and body.
 * Send() calls b(), applies the server settings and transmits, while Queue() and ProcessQueue()
 * split that into storing now and delivering later. For receipts, Connect() opens the POP side and
 * selects the last message, and ReadReceipt() hands it to SetMDNReceipt. Settings arrive through
 * the cs() keyword handler, and events reach the owner only when it implements IuY.
 */
namespace ibe160C {
using System;
using System.IO;
using System.Text;

internal sealed class As1SenderEngine:
    As2SenderEngine, Px, Pg, JS
{
	/// <summary>
	/// Both clients get this object as their callback owner. ca() replaces them with new instances,
	/// so settings made on them directly do not survive ca().
	/// </summary>
	private Pop3ClientEngine popClient = null;
	private SmtpEngine smtpClient = null;

	/// <summary>
	/// Filled by b() only when D is "*", so GetMessageId can report the id that was generated
	/// instead of "*".
	/// </summary>
	private String generatedMessageId = "";

	private IuY events = null;
	/// <summary>
	/// Holds the message bytes built by b(). Send and the request log both use this array, and ca()
	/// resets it to um.X.
	/// </summary>
	private byte[] messageData = um.X;
    /// <summary>
    /// The five InSitu values are stored by the InSitu-* keywords in cs() and read only when
    /// InSitu-File builds cra, so they must be set before that keyword is used.
    /// </summary>
    private string inSituEmail = "";
    private string inSituMailServer = "";
    private string inSituCert = "";
    private string inSituCertPassword = "";
    private string inSituCertSubject = "";
    /// <summary>
    /// m is the general mail server from SetMailServer. ApplySmtpSettings falls back to it when crj
    /// is empty, and Connect falls back to it when B is empty.
    /// </summary>
    public string m= "";
    /// <summary>
    /// cri and H are the From and To addresses. ReadReceipt overwrites them with the To and From of
    /// the POP message, in that crossed order.
    /// </summary>
    public string cri= "";
    public string H= "";
    /// <summary>
    /// B is the POP server from the POPServer keyword; Connect uses it in preference to m.
    /// </summary>
    public string B= "";
    /// <summary>
    /// crj, t and u are the SMTP server, user and password from the SMTPServer, SMTPUser and
    /// SMTPPassword keywords.
    /// </summary>
    public string crj= "";
    public string t= "";
    public string u= "";
    /// <summary>
    /// crk is the POP port (POPPort keyword, used by Connect) and crl the SMTP port (SMTPPort
    /// keyword, used by ApplySmtpSettings). 110 and 25 are the standard POP3 and SMTP ports, and
    /// ca() restores both.
    /// </summary>
    public int crk = 110;
    public int crl = 25;


    public As1SenderEngine(object owner, object context): base(new Ift(), context)
    {
        popClient = new Pop3ClientEngine(this, context);
        smtpClient = new SmtpEngine(this, context);

        // Any exception from setting the start modes is swallowed, so construction succeeds even
        // if the clients reject these calls.
        try
        {
            popClient.TJ(3);
            smtpClient.SetSSLStartMode(3);
        }
        catch (System.Exception)
        {
        }

        // When owner does not implement IuY, events stays null and every Fire method in this class
        // does nothing.
        if (owner is IuY)
        {
            this.events = (IuY)owner;
        }

    }

    //Reset
    protected internal override void Qh()
    {

        this.z = "";
		XT = "";
		XX = "";
        base.Qh();
    }

    /// <summary>
    /// Works on the POP message currently selected, by Connect or SetMailMessageNumber. Its headers
    /// (the value GetMailMessageHeaders returns) and popClient.UV() are wrapped in an Ilx and
    /// stored as the MDN receipt. Afterwards GetFrom and GetSendTo, and so Qp and QV, return the
    /// receipt's To and From.
    /// </summary>
    public void ReadReceipt() {
        popClient.b();
        this.SetMDNReceipt(new Ilx(popClient.Uk(), popClient.UV(), false));
	    cri = popClient.fW();
	    H = popClient.UO();

    }
    /// <summary>
    /// Qp and QV give the base class the current From (cri) and To (H) values.
    /// </summary>
    protected internal override string Qp() { 
	    return cri;
    }
    protected internal override string QV() { 
        return H;
    }




    public void j() {
        bool hasRequest = this.GetSigningCert() != null;
		bool hasRecipient =
			GetRecipientCerts().j() > 0
			&& !base.GetEncryptionAlgorithm().Equals("");
		bool isSingle =
			base.GetCompressionFormat() == 1;
		bool wantsSignedReceipt =
			!cpm.Equals("")
			&& GetMDNOptions().ToLower().IndexOf("signed-receipt-protocol") != -1;
    }

    /// <summary>
    /// The SMTP server is crj when set and m otherwise, and the port is always crl. User and
    /// password are passed only when non-empty, so an empty value leaves whatever the SMTP client
    /// already holds. Send and ProcessQueue call this; Queue does not.
    /// </summary>
    private void ApplySmtpSettings() {
        bool useMailFrom = crj.Equals("");

        if (!useMailFrom)
        {
            smtpClient.SetMailServer(crj);
        }
        else
        {
            smtpClient.SetMailServer(this.m);
        }
		smtpClient.SetMailPort(crl);
        useMailFrom = this.t.Equals("");
		if (!useMailFrom) {
			smtpClient.SetUser(t);
		}
		useMailFrom = u.Equals("");
		if (!useMailFrom) {
			smtpClient.SetPassword(u);
		}
	}


	public void Send() {
		// Building comes first, so build errors are logged and thrown by b() before any SMTP
		// setting is applied or the SMTP send is started.
		this.b();
		this.ApplySmtpSettings();

		EdiEngineException failure;
		string errorText;
		// When cqz is present, cqx holds what is sent: the XC header line, a CRLF, then
		// messageData. cqy starts empty on every send.
		bool flag = cqz != null;
		if (flag) {
			this.cqx = new ByteBuffer();
			this.cqx.d(System.Text.Encoding.ASCII.GetBytes(XC + "\r\n"));
			this.cqx.d(this.messageData);
		}
		this.cqy = new ByteBuffer();
		failure = null;
		// Only EdiEngineException is captured here. Any other exception leaves failure null, so
		// the finally block still reports cqz.dqx but reports no error text.
		try {
			smtpClient.Send();
		}
		catch (EdiEngineException ex) {
			failure = ex;
		} finally {
			// Whether or not sending failed, cqz.dqx.X, and also cqz.dqx.a when it is set, are
			// passed to S.
			flag = cqz != null;
			if (flag) {
				this.S("", cqz.dqx.X, false);
				flag = cqz.dqx.a != null;
				if (flag) {
					this.S("", (ICK)cqz.dqx.a, false);
				}
			}
			// On failure the error text is reported against cqz.drb when cqz exists, and then the
			// same exception goes on to the caller.
			flag = failure != null;
			if (flag) {
			    flag = cqz != null;
				if (flag) {
					errorText = failure.w();
					this.S(errorText, cqz.drb, false);
				}
				throw failure;
			}
		}
	}

	/// <summary>
	/// Unlike Send, this builds and queues without ApplySmtpSettings. Server, port and credentials
	/// are applied later by ProcessQueue.
	/// </summary>
	public void Queue(string value) {
	    this.b();
		smtpClient.Queue(value);

	}

	public void ProcessQueue(string value) {
		this.ApplySmtpSettings();
		smtpClient.ProcessQueue(value);
	}

	/// <summary>
	/// Restores the address, server, port and credential fields to their constructor defaults and
	/// rebuilds both clients from adf, reapplying the start modes with errors ignored. events and
	/// the InSitu values keep their values.
	/// </summary>
	public override void ca() {
        base.ca();
		this.generatedMessageId = "";
		this.messageData = um.X;
        this.m = "";
        this.cri= "";
        this.H= "";
        this.B = "";
        this.crj= "";
        this.t = "";
        this.u = "";
        this.crk = 110;
        this.crl = 25;
        popClient = new Pop3ClientEngine(this, this.adf);

        smtpClient = new SmtpEngine(this, this.adf);

        try {
            popClient.TJ(3);
            smtpClient.SetSSLStartMode(3);
        }
        catch (System.Exception) {
        }
    }


    public void b() {
        // This is the build step shared by Send and Queue. It reads the message bytes from dy(),
        // then gives the SMTP client the addresses, subject, message id, extra headers and body.
        // Any EdiEngineException is logged and rethrown by the outer catch.
        try {
			this.j();
			this.cqi = true;
			MemoryOutputStream output = new MemoryOutputStream();
			EngineStream input = this.dy();

			try {
				// The stream is copied in 4096-byte chunks until k returns zero or less, so the
				// whole message ends up in output whatever its size.
				int read = 0;
				byte[] chunk = new byte[4096];
				while ((read = input.k(chunk, 0, chunk.Length)) > 0) {
					output.Q(chunk, 0, read);
				}
			}
			catch (IOException ex) {
				// Read errors are rewrapped with code -1 so that the outer catch logs them like
				// other build failures.
				throw new EdiEngineException(-1, "Error creating message: " + EdiEngineException.G(ex));
			} finally {
				// Runs even when reading failed, so X is filled from cqn.S() whenever it is still
				// null. A failure to close the input is ignored.
				if (this.X == null) {
					this.X = this.cqn.S();
				}
				try {
					input.EV();
				}
				catch (IOException) {
				}
			}


			this.messageData = output.x();
			smtpClient.SetFrom(cri);
			smtpClient.SetSendTo(H);
			smtpClient.SetSubject(GetSubject());
			string messageId = "";
			// When D is "*", an id is generated from Cf.o(this) and the From address and is
			// remembered in generatedMessageId. Any other D is used as given.
			bool flag = !D.Equals("*");
			if (!flag) {
				messageId = Cf.K(Cf.o(this), cri);

				this.generatedMessageId = messageId;
			} else {
				messageId = D;
			}
			smtpClient.SetMessageId(messageId);
			String headers = "";
			// Content-Type is added only when cpp is empty and jr() is not, and XC always follows.
			// For example, with cpp empty and jr() returning "text/plain", headers becomes
			// "Content-Type: text/plain\r\n" followed by XC.
			flag = (!cpp.Equals("") || jr().Equals(""));
			if (!flag) {
				headers = "Content-Type: "+jr()+"\r\n";
			} 
			headers += XC;
			
			smtpClient.SetOtherHeaders(headers);
			smtpClient.SetMessageB(messageData);

			// When the cpt log option is set, a summary of the request and the full messageData
			// are written to the .log output between BEGIN and END markers.
			flag = !base.G(As2SenderEngine.cpt);
			if (!flag) {

#pragma warning disable 618
				this.cpz.e(".log", "---BEGIN REQUEST---\r\n");
				this.cpz.e(".log", "From: " + cri + "\r\n");
				this.cpz.e(".log", "To: " + H + "\r\n");
				this.cpz.e(".log", "Subject: " + this.GetSubject() + "\r\n");
				this.cpz.e(".log", "Message-Id: <" + this.smtpClient.GetMessageId() + ">\r\n");
				this.cpz.e(".log", "<Note: this is not the complete list of SMTP headers.>");
				this.cpz.e(".log", "\r\n\r\n");
				this.cpz.o(".log", this.messageData);
				this.cpz.e(".log", "\r\n---END REQUEST---\r\n");
#pragma warning restore 618
			}

		}
		catch (EdiEngineException ex) {
			// The error is appended to W, written to .log or .err depending on the cpt and L
			// options, and rethrown.
			W = W + "[AS1Sender] ERROR: " + ex.w() + "\r\n";
#pragma warning disable 618
			if (base.G(As2SenderEngine.cpt))
                cpz.e(".log", "\r\n\r\nFAILURE: " + ex.w());
			if (base.G(As2SenderEngine.L))
				cpz.e(".err", "FAILURE: " + ex.w());
#pragma warning restore 618
			throw ex;
		}
	}


	//EVENTS


	public override void FireError(int code, string description) {
		if (this.events != null) {
			this.events.FireError(code, description);
		}
	}

    public void FireConnectionStatus(String connectionEvent, int statusCode, String description) {
        if (events != null) {
            events.FireConnectionStatus(connectionEvent, statusCode, description);
        }
    }


	public void SetFrom(string value) {
        cri = value;
    }

	public string GetFrom() {
        return cri;
    }

	public void SetSendTo(string value) {
        H = value;
    }

	public string GetSendTo() {
        return H;
    }

	/// <summary>
	/// Keyword handler. For each known keyword, a true entry.r() returns the current value as text;
	/// otherwise the entry's value is stored and "" is returned. Keywords not matched here go to
	/// base.cs.
	/// </summary>
	protected internal override string cs(qz entry) {
	    // AcceptAnyServerCert and AcceptAnySSLServerCert are the same setting. Reading reports the
	    // POP client's value, and writing sets both clients.
	    bool flag = entry.w("AcceptAnyServerCert") || entry.w("AcceptAnySSLServerCert");
		if (flag) {
			flag = !entry.r();
			if (!flag) {
				return string.Concat("", popClient.vS());
			}
			this.popClient.Tz(entry.x());
			this.smtpClient.Tz(entry.x());
		} else {
		    // SMTPPort and POPPort store into crl and crk. They take effect at the next
		    // ApplySmtpSettings or Connect.
		    flag = entry.w("SMTPPort");
			if (flag) {
				flag = !entry.r();
				if (!flag) {
					return string.Concat("", crl);
				}
				crl = entry.m();
			} else {
			    flag = entry.w("POPPort");
				if (flag) {
					flag = !entry.r();
					if (!flag) {
						return string.Concat("", crk);
					}
					crk = entry.m();
					return "";
				}
				// The server, user and password keywords only store strings. They reach the SMTP
				// client when ApplySmtpSettings runs.
				flag = entry.w("SMTPServer");
				if (flag) {
					flag = !entry.r();
					if (!flag) {
						return string.Concat("", crj);
					}
					crj = entry.j();
				} else {
				    flag = entry.w("POPServer");
					if (flag) {
						flag = !entry.r();
						if (!flag) {
							return string.Concat("", B);
						}
						B = entry.j();
					} else {
					    flag = entry.w("SMTPUser");
						if (flag) {
							flag = !entry.r();
							if (!flag) {
								return string.Concat("", t);
							}
							t = entry.j();
						} else {
						    flag = entry.w("SMTPPassword");
							if (flag) {
								flag = !entry.r();
								if (!flag) {
									return string.Concat("", u);
								}
								u = entry.j();
							} else {
							    flag = entry.w("SMTPAuthMechanism");
								if (flag) {
									flag = !entry.r();
									if (!flag) {
										return string.Concat("", ((Jz)smtpClient).d());
									}
									smtpClient.SetAuthMechanism(entry.m());
								} else {
								    flag = entry.w("");
									if (flag) {
										flag = !entry.r();
										if (!flag) {
											return string.Concat("", smtpClient.GetSSLStartMode());
										}
										smtpClient.SetSSLStartMode(entry.m());
									} else {
									    // DetachedSignature reads and writes the inherited J flag.
									    flag = entry.w("DetachedSignature");
										if (flag) {
											flag = !entry.r();
											if (!flag) {
												return string.Concat("", this.J);
											}
											this.J = entry.x();
										} else {
										    // The InSitu-* value keywords have no read branch.
										    // They always store the entry's value, even when
										    // entry.r() is true.
										    flag = entry.w("InSitu-Email");
											if (flag) {
												inSituEmail = entry.j();
											} else {
											    flag = entry.w("InSitu-MailServer");
												if (flag) {
													inSituMailServer = entry.j();
												} else {
												    flag = entry.w("InSitu-Cert");
													if (flag) {
														inSituCert = entry.j();
													} else {
													    flag = entry.w("InSitu-CertSubject");
														if (flag) {
															inSituCertSubject = entry.j();
														} else {
														    flag = entry.w("InSitu-CertPassword");
															if (flag) {
																inSituCertPassword = entry.j();
															} else {
															    // InSitu-File builds a new cra from inherited
															    // settings and the stored InSitu values, passes the
															    // entry's value to KF, and appends cra.k to W. It
															    // replaces any earlier cra.
															    flag = entry.w("InSitu-File");
																if (flag) {
																	cra = new ICz();
																	cra.K(XJ);
																	cra.m(XY);

																	cra.F(this.XF);

									                                cra.H(this.Xv);
									                                cra.P(this.Xr);
									                                cra.C(this.Xn);

																	cra.G(this.XH); 
																	cra.T(inSituEmail);
																	cra.d(inSituMailServer);
																	cra.w(inSituCert);
																	cra.r(inSituCertPassword);
																	cra.o(inSituCertSubject);
																	cra.KF(entry.j());
											                        W += "[AS2Sender, InSitu] -- InSitu log info from parsing test: \r\n"+cra.k;
																} else {
																    // InSitu-Start needs a cra from an earlier
																    // InSitu-File. It returns the text from wK, which is
																    // "OK" on success.
																    flag = entry.w("InSitu-Start");
																	if (flag) {
                                                                        W +="[AS1Sender, InSitu] Starting InSitu test.";
                                                                        if (cra == null)
                                                                        {
                                                                            throw new EdiEngineException(0, "InSituInfo is null.");
                                                                        }
                                                                        return this.wK();
                                                                    } else {
																		return base.cs(entry);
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
					}
				}
			}
		}
		return "";
	}

	public string GetMailMessageCc() {
        return popClient.Uh();
    }

	public int GetMailMessageCount() {
        return popClient.Ur();
    }

	public string GetMailMessageDate() {
        return popClient.Up();
    }

	public string GetMailMessageFrom() {
        return popClient.UO();
    }

	public string GetMailMessageHeaders() {
        return popClient.Uk();
    }

	/// <summary>
	/// Selecting a message number while connected calls popClient.d() at once. When not connected,
	/// only the number is stored.
	/// </summary>
	public void SetMailMessageNumber(int value) {
        popClient.S(value);
		if (popClient.of()) {
			popClient.d();
		}
    }

	public int GetMailMessageNumber() {
        return popClient.Ug();
    }

	public string GetMailMessageReplyTo() {
        return popClient.UZ();
    }

	public int GetMailMessageSize() {
        return popClient.Uq();
    }

	public string GetMailMessageSubject() {
        return popClient.Uj();
    }

	public string GetMailMessageText() {
        return popClient.Ui();
    }

	public string GetMailMessageTo() {
        return popClient.fW();
    }

	public string GetMailMessageUID() {
        return popClient.US();
    }

	/// <summary>
	/// Before b() has generated an id, or when D is not "*", D itself is returned. For example,
	/// with D set to "*" and no build yet, the result is "*".
	/// </summary>
	public override string GetMessageId() {
        if (D.Equals("*") && generatedMessageId.Length > 0) {
            return generatedMessageId;
        }

        return D;
    }

	/// <summary>
	/// The user and password here go to the POP client only. SMTP credentials come from the
	/// SMTPUser and SMTPPassword keywords.
	/// </summary>
	public void SetUser(string value) {
        popClient.i(value);
    }

	public string GetUser() {
        return popClient.UY();
    }

	public void SetPassword(string value) {
        popClient.w(value);
    }

	public string GetPassword() {
        return popClient.Uc();
    }

	/// <summary>
	/// Uses B, or m when B is empty, as the POP host and crk as the port. If the mailbox count is
	/// positive, that count is used as the message number and popClient.d() is called. With 3
	/// messages, message 3 is chosen; with none, nothing is selected.
	/// </summary>
	public void Connect() {
        bool hasPopServer = !B.Equals("");
        if (!hasPopServer) {
            popClient.e(m);
        }
        else {
            popClient.e(B);
        }
        popClient.U(crk);
        popClient.U();
        int count = popClient.Ur();
        hasPopServer = count <= 0;
        if (!hasPopServer) {
            popClient.S(count);
            popClient.d();
        }

    }

	public void Disconnect() {
        popClient.T();
    }

	public bool IsConnected() {
        return popClient.of();
    }

	public void SetConnected(bool value) {
        popClient.BC(value);
    }

	public void DeleteMessage() {
        popClient.m();
    }

	public string GetMailServer() {
        return m;
    }

	public void SetMailServer(string value) {
        m = value;
    }

	/// <summary>
	/// The flag goes to the base class and to each client that exists.
	/// </summary>
	public override void a(bool value) {
        base.a(value);
		bool flag = popClient != null;
		if (flag) {
			popClient.a(value);
		}
		flag = smtpClient != null;
		if (flag) {
			smtpClient.a(value);
		}
    }

	public void FireHeader(string field, string value) {
        if (events != null) {
            events.FireHeader(field, value);
        }
    }

	public void w(int code, string text) {
    }

	public void FireMessageList(int messageNumber, string messageUid, int messageSize) {
    }

	public void FireExpand(string address) {
    }

	public void FirePITrail(int direction, string text) {
        if (events != null) {
            events.FirePITrail(direction, text);

        }
    }

	public void wl() {
		if (events != null) {
			events.FireStartTransfer();
		}
    }

    /// <summary>
    /// All three FireTransfer overloads pass only the byte count to the owner; direction,
    /// percentage and text are not forwarded.
    /// </summary>
    public void FireTransfer(int direction, long bytesTransferred, int percentDone)
    {
        if (events != null) {
            events.FireTransfer(bytesTransferred);
        }
    }

	public override void FireTransfer(int direction, long bytesTransferred, int percentDone, byte[] text)
    {
		if (events != null) {
			events.FireTransfer(bytesTransferred);
		}
    }

	public void FireTransfer(int direction, long bytesTransferred, int percentDone, byte[] text, bool last) {
		if (events != null) {
			events.FireTransfer(bytesTransferred);
		}
    }

	public void wN() {
		if (events != null) {
			events.FireEndTransfer();
		}
    }

	public override void FireSSLStatus(string message) {
		if (events != null) {
			events.FireSSLStatus(message);
		}
    }

	public override void FireSSLServerAuthentication(byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept)
    {
		if (events != null) {
			events.FireSSLServerAuthentication(certEncoded, certSubject, certIssuer, status, accept);
		}
    }

	/// <summary>
	/// Firewall settings are applied to both clients. GetFirewall reports the POP client's
	/// settings, falling back to the SMTP client's and then to null.
	/// </summary>
	public void SetFirewall(FirewallSettings value) {
		bool flag = popClient != null;
		if (flag) {
			popClient.Bx(value);
		}
		flag = smtpClient != null;
		if (flag) {
			smtpClient.Bx(value);
		}
    }

	public FirewallSettings GetFirewall() {
		bool flag = popClient != null;
		if (flag) {
			return popClient.oo();
		} else {
			flag = smtpClient != null;
			if (flag) {
				return smtpClient.oo();
			}

			return null;
        }
    }

	/// <summary>
	/// The SSL setters apply to both clients, while the SSL getters below read the POP client only.
	/// </summary>
	public void SetSSLAcceptServerCert(CertificateObject value) {
        popClient.Tm(value);
		smtpClient.Tm(value);
    }

	public CertificateObject GetSSLAcceptServerCert() {
        return popClient.vm();
    }

	public void SetSSLCert(CertificateObject value) {
        smtpClient.cR(value); 
		popClient.cR(value);
    }

	public CertificateObject GetSSLCert() {
        return popClient.cW();
    }

	public CertificateObject GetSSLServerCert() {
        return popClient.vQ();
    }

	public int GetSSLStartMode() {
        return popClient.vl();
    }

	public void SetSSLStartMode(int value) {
        popClient.TJ(value);
		smtpClient.SetSSLStartMode(value); 
    }

	/// <summary>
	/// Passes the selected POP message's From and To to base.H.
	/// </summary>
	protected internal override ICd QQ() {
        return base.H(GetMailMessageFrom(), GetMailMessageTo());
    }

    // InSitu testing
    public string wK()
    {
        // wK sets up this sender from the cra test case and sends once. Setup errors return text
        // starting with " ERROR: " with W attached, send errors return text with the debuginfo
        // config value, and success returns "OK".
        try
        {
            // A null test case throws here and ends in the first catch.
            ICd tc1 = cra.m();
            if (tc1 == null)
                throw new Exception("No test case!");

            Ivx request = base.GetEDIData();
            // The first entry of tc1.W, prefixed with cra.drd, and the first tc1.dqw value go into
            // the EDI data. Each further W entry becomes an attachment with the same prefix, so a
            // W of 3 entries gives one EDI data entry and 2 attachments.
            request.w(cra.drd + (String)tc1.W[0]);

            request.C((String)tc1.dqw[0]);

            if (tc1.W.Count > 1)
            {
                for (int index = 1; index < tc1.W.Count; index++)
                {
                    IvY next = new IvY(cra.drd + (String)tc1.W[index]);
                    this.GetAttachments().Add((Object)next);
                }
            }
            SetFrom(cra.drf);
            SetSendTo(tc1.I);
            base.SetLogDirectory(cra.I);
            W = W + "[InSitu.cs] Performing test. AS1From: " + GetFrom() + "; AS1To = " + GetSendTo() + "\r\n";

            SetMailServer(cra.h);

            // Compression is switched on only when tc1.S is true; otherwise the current format is
            // kept.
            if (tc1.S) SetCompressionFormat(1);

            if (tc1.N)
            {
                CertificateObject oCookie = new CertificateObject(2, cra.L, cra.n, cra.B);
                SetSigningCert(oCookie);
            }

            // Without tc1.b, encryption is turned off. With it, the recipient list is replaced by
            // the single certificate at cra.s combined with tc1.B.
            if (!tc1.b)
            {
                SetEncryptionAlgorithm("");
            }
            else
            {
                cqn.n().Clear();
                cqn.n().Add(new CertificateObject(Path.Combine(cra.s, tc1.B)));
            }

            // When tc1.l is set, the receipt goes back to the From address. tc1.i decides between
            // clearing the MDN options and setting a receipt signer certificate from cra.s and
            // tc1.v.
            if (tc1.l)
            {
                SetMDNTo(this.GetFrom());
                if (!tc1.i)
                {
                    SetMDNOptions("");
                }
                else
                {
                    SetReceiptSignerCert(new CertificateObject(Path.Combine(cra.s, tc1.v)));
                }
            }
            W += "[InSitu.cs] Set all InSitu configuration.";

            Jr(tc1);
            Jh(cra);

        }
        catch (Exception e)
        {
            return " ERROR: " + e.Message + "; \r\nDebug Info: " + W;
        }
        // Send runs only after setup succeeded, and anything it throws is returned as text.
        try
        {
            Send();


            this.W += "[InSitu.cs] InSitu test was successful.";

            return "OK";
        }
        catch (Exception e)
        {
            return "[InSitu.cs] ERROR in InSitu: " + ((um)this).Config("debuginfo") + " - " + e.Message;
        }
    }

}
}
