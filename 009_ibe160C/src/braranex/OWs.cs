/*
 * Sends EDI data as a multipart/form-data request and checks the receipt that comes back. Gr
 * drives one send. GD validates the originator, recipient and payload, loading the payload through
 * Gj when needed, and BuildRequestBody assembles form fields around an input-data part that the
 * OWC processor may sign and encrypt. The built body is kept in cil and handed to Et before base.a
 * is called; GH then reads the response headers and body from chu and s. GH verifies a
 * multipart/signed receipt through the same processor and requires request-status to be ok. Named
 * settings reach fields or the processor through BA, and transfer callbacks write request and
 * response bytes to the log held in T.
 */
using System;
using nsoftware.InEDI;
using System.Web;
namespace braranex {
internal sealed class OWs: fN, OOd, qf{
   private ONp componentEvents;
   private qf logSink;
	/// <summary>
	/// owner may implement ONp, qf, both or neither; a missing interface leaves the matching field
	/// null, and the forwarding methods below then do nothing for it. T.S is the same call the
	/// LogFilename setting uses, so "%Timestamp%-sent" is the starting LogFilename value.
	/// </summary>
	public OWs(object owner, object context) : base(owner, context) {
	   bool skip = !(owner is ONp);
	   if (!skip) {
	      componentEvents = (ONp)owner;
	   }
	   skip = !(owner is qf);
	   if (!skip) {
	      logSink = (qf)owner;
	   }
      this.pgpProcessor = new OWC(this, context);
      DC("1.1");
      DD("EDI Integrator Component - www.edi-vendor.example");
      T = new ORH(this);
      T.S("%Timestamp%-sent");
	}
	/// <summary>
	/// Resets every property to its default, including the custom header lists and extra form
	/// fields. The version resets to "1.6", matching the field initializer.
	/// </summary>
	public override void Bp() {
      // Settings kept by BA, such as DontQuoteBoundary, ExtractResponse, ContentType and
      // PGPCombineSignAndEncrypt, are not touched here. s becomes an empty array rather than Lq.tm
      // from the field initializer.
      this.L();
	   m = new OWd();
	   m.t("X12");
	   p = "";
	   f = "";
	   this.N = "1.6";
	   this.x = "";
      y = "signed-receipt-protocol=optional, pgp-signature; signed-receipt-micalg=optional, sha1, md5";
      chq = "gisb-acknowledgement-receipt";
	   this.E = "";
	   s = new byte[0];
	   chr = "";
      chu = "";
	   chs = false;
	   cht = false;
	   a = "";
      U = "";
	   extraFormFields.Clear();
	   headerNames.Clear();
	   headerValues.Clear();
	}
   /// <summary>
   /// Each branch matches one setting name with setting.k. When setting.o() is true, the current
   /// value is returned as text; otherwise the new value is stored and the method ends with the
   /// empty string at the bottom. Booleans become text by concatenation, so a false flag reads back
   /// as "False". Names that match no branch fall through to base.BA.
   /// </summary>
   protected internal override string BA(My setting) {
	   bool skip = !setting.k("DontQuoteBoundary");
	   if (!skip) {
	      skip = !setting.o();
	      if (!skip) {
	         return "" + (dontQuoteBoundary);
	      }
	      // DontQuoteBoundary is kept here for BuildRequestBody and is also passed on to the
	      // processor.
	      dontQuoteBoundary = setting.e();
      this.pgpProcessor.o(dontQuoteBoundary);
	   }
	   else {
	      skip = !setting.k("AllowBlankLineBeforeHeaders");
	      if (!skip) {
	         skip = !setting.o();
	         if (!skip) {
	            return "" + (allowBlankLineBeforeHeaders);
	         }
	         allowBlankLineBeforeHeaders = setting.e();
      this.pgpProcessor.Q(allowBlankLineBeforeHeaders);
	      }
	      else {
	         skip = !setting.k("DontFoldHeaders");
	         if (!skip) {
	            skip = !setting.o();
	            if (!skip) {
	               return "" + (dontFoldHeaders);
	            }
	            dontFoldHeaders = setting.e();
	         }
	         else {
	            skip = !setting.k("ExtractResponse");
	            if (!skip) {
	               skip = !setting.o();
	               if (!skip) {
	                  return "" + (extractResponse);
	               }
	               extractResponse = setting.e();
	            }
	            else {
	               skip = !setting.k("ContentType");
	               if (!skip) {
	                  skip = !setting.o();
	                  if (!skip) {
	                     return customContentType;
	                  }
	                  customContentType = setting.v();
	               }
	               else {
	                  // EncryptHeaders, SignHeaders, VerifyHeaders, PGPProviderType,
	                  // ValidatePGPParams and AllowOldPacketType have no field in this class;
	                  // their values live only in the processor.
	                  skip = !setting.k("EncryptHeaders");
	                  if (!skip) {
	                     skip = !setting.o();
	                     if (!skip) {
	                        return "" + (this.pgpProcessor.u());
	                     }
	                     this.pgpProcessor.X(setting.e());
	                  }
	                  else {
	                     // AuthScheme, Password, User and LogFilename go to base-class or log
	                     // accessors rather than to fields of this class.
	                     skip = !setting.k("AuthScheme");
	                     if (!skip) {
	                        skip = !setting.o();
	                        if (!skip) {
	                           return "" + (Ot());
	                        }
	                        EZ(setting.b());
	                     }
	                     else {
	                        skip = !setting.k("Password");
	                        if (!skip) {
	                           skip = !setting.o();
	                           if (!skip) {
	                              return Ob();
	                           }
	                           Eh(setting.g());
	                        }
	                        else {
	                           skip = !setting.k("User");
	                           if (!skip) {
	                              skip = !setting.o();
	                              if (!skip) {
	                                 return OM();
	                              }
	                              Ey(setting.g());
	                           }
	                           else {
	                              skip = !setting.k("LogFilename");
	                              if (!skip) {
	                                 skip = !setting.o();
	                                 if (!skip) {
	                                    return Gq();
	                                 }
	                                 mQ(setting.g());
	                              }
	                              else {
	                                 skip = !setting.k("ContentTypeInReceiptPayload");
	                                 if (!skip) {
	                                    skip = !setting.o();
	                                    if (!skip) {
	                                       return "" + (contentTypeInReceiptPayload);
	                                    }
	                                    contentTypeInReceiptPayload = setting.e();
	                                 }
	                                 else {
	                                    skip = !setting.k("SignHeaders");
	                                    if (!skip) {
	                                       skip = !setting.o();
	                                       if (!skip) {
	                                          return "" + (this.pgpProcessor.j());
	                                       }
	                                       this.pgpProcessor.S(setting.e());
	                                    }
	                                    else {
	                                       skip = !setting.k("VerifyHeaders");
	                                       if (!skip) {
	                                          skip = !setting.o();
	                                          if (!skip) {
	                                             return "" + (this.pgpProcessor.a());
	                                          }
	                                          this.pgpProcessor.t(setting.e());
	                                       }
	                                       else {
	                                          skip = !setting.k("PGPProviderType");
	                                          if (!skip) {
	                                             skip = !setting.o();
	                                             if (!skip) {
	                                                return "" + (this.pgpProcessor.o());
	                                             }
	                                             this.pgpProcessor.Y(setting.b());
	                                          }
	                                          else {
	                                             skip = !setting.k("PGPCombineSignAndEncrypt");
	                                             if (!skip) {
	                                                skip = !setting.o();
	                                                if (!skip) {
	                                                   return "" + (combineSignAndEncrypt);
	                                                }
	                                                combineSignAndEncrypt = setting.e();
	                                             }
	                                             else {
	                                                skip = !setting.k("ValidatePGPParams");
	                                                if (!skip) {
	                                                   skip = !setting.o();
	                                                   if (!skip) {
	                                                      return "" + (this.pgpProcessor.M());
	                                                   }
	                                                   this.pgpProcessor.P(setting.e());
	                                                }
	                                                else {
	                                                   skip = !setting.k("LogLevel");
	                                                   if (!skip) {
	                                                      skip = !setting.o();
	                                                      if (!skip) {
	                                                         return "" + (GS());
	                                                      }
	                                                      mS(setting.b());
	                                                   }
	                                                   else {
	                                                      skip = !setting.k("AllowOldPacketType");
	                                                      if (!skip) {
	                                                         skip = !setting.o();
	                                                         if (!skip) {
	                                                            return "" + (this.pgpProcessor.c());
	                                                         }
	                                                         this.pgpProcessor.c(setting.e());
	                                                      }
	                                                      else {
	                                                         return base.BA(setting);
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
	      }
	   }
	   return "";
	}
	/// <summary>
	/// p is required by GD under the name DataFrom and is sent as the from field.
	/// </summary>
	public string o() {
	   return p;
	}
	public void Q(string value) {
	   p = value;
	}
	/// <summary>
	/// f is required by GD under the name DataTo and is sent as the to field.
	/// </summary>
	public string n() {
	   return f;
	}
	public void S(string value) {
	   f = value;
	}
	public string S() {
	   return this.pgpProcessor.RQ();
	}
	public void u(string value) {
      this.pgpProcessor.F(value);
	}
	/// <summary>
	/// N is the version text. "1.4" drops the version and receipt fields from the request and
	/// passes false as the first flag to the processor's sign and encrypt calls.
	/// </summary>
	public string k() {
	   return this.N;
	}
	public void g(string value) {
	   this.N = value;
	}
	/// <summary>
	/// m.Q() is the payload checked by GD, m.L() becomes input-format, and m.X() becomes the
	/// input-data file name.
	/// </summary>
	public OWd F() {
	   return m;
	}
	public void X(OWd value) {
	   m = value;
	}
	/// <summary>
	/// cht turns encryption on and chs turns signing on; PrepareEdiPayload decides how the two
	/// combine.
	/// </summary>
	public bool b() {
	   return cht;
	}
	public void o(bool value) {
	   cht = value;
	}
	public bool j() {
	   return chs;
	}
	public void j(bool value) {
	   chs = value; 
	}
	public string t() {
	   return T.Q();
	}
	public string X() {
	   return T.h();
	}
	public void n(string value) {
	   T.h(value);
	}
	/// <summary>
	/// y is sent as receipt-security-selection; together with x, it makes GH reject an unsigned
	/// receipt.
	/// </summary>
	public string w() {
	   return y;
	}
	public void b(string value) {
	   y = value;
	}
	/// <summary>
	/// x is sent as receipt-disposition-to; when it is empty, no receipt fields are sent.
	/// </summary>
	public string M() {
	   return this.x;
	}
	public void c(string value) {
	   this.x = value;
	}
	public string Y() {
	   return chq;
	}
	public void h(string value) {
	   chq = value;
	}
	/// <summary>
	/// a, d and chr are filled in by GH from the last response.
	/// </summary>
	public string z() {
	   return a;
	}
	public string Go() {
	   return chr;
	}
	public byte[] GG() {
	   return s;
	}
	public string Gn() {
	   return chu;
	}
	public string Gl() {
	   return d;
	}
	public string GE() {
	   return U;
	}
	public void R(string value) {
	   U = value;
	}
	public fL GC() {
	   return extraFormFields;
	}
	public string Gq() {
	   return T.kG();
	}
	public void mQ(string value) {
	   T.S(value);
	}
	public int GS() {
	   return this.pgpProcessor.Q();
	}
	public void mS(int value) {
	   this.pgpProcessor.g(value);
	}
	public void M(string name, string value) {
	   this.pgpProcessor.c(name, value);
	}
   /// <summary>
   /// These overrides forward to componentEvents only when the owner implemented ONp; otherwise the
   /// event is dropped.
   /// </summary>
   public override void i(int code, string description) {
	   if (componentEvents != null)
	      componentEvents.FireConnected(code, description);
   }
   public override void G(int code, string description) {
	   if (componentEvents != null)
	      componentEvents.FireDisconnected(code, description);
   }
   public override void FireError(int code, string description) {
	   if (componentEvents != null)
	      componentEvents.FireError(code, description);
   }
   public override void FireHeader(string field, string value) {
	   if (componentEvents != null)
	      componentEvents.FireHeader(field, value);
   }
   public override void FireSSLStatus(string message) {
      if (componentEvents != null) componentEvents.FireSSLStatus(message);
   }
   public override void FireSSLServerAuthentication(byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept) {
      if (componentEvents != null) componentEvents.FireSSLServerAuthentication(certEncoded, certSubject, certIssuer, status, accept);
   }
   /// <summary>
   /// Direction 0 is the outgoing side. A begin marker and aed go to the log and, when
   /// requestCapture exists, into it too. Log failures are swallowed so they cannot abort the
   /// transfer.
   /// </summary>
   public override void FireStartTransfer(int direction) {
	   base.FireStartTransfer(direction);
	   bool skip = !(direction == 0);
	   if (!skip) {
	      try {
	         T.t(".log", "---BEGIN REQUEST---\r\n");
	         T.F(".log", aed);
	         skip = requestCapture == null;
	         if (!skip) {
	            requestCapture.M(aed);     
	         }
	      }
	      catch (System.Exception) {
	      }
	   }
	}
   /// <summary>
   /// With ExtractResponse on, the incoming end writes Oi(), Oz() and OC() on separate lines in
   /// place of the raw bytes that l() skips in that case.
   /// </summary>
   public override void FireEndTransfer(int direction) {
	   try {
	      bool skip = !(direction == 0);
	      if (!skip) {
	         T.t(".log", "\r\n---END REQUEST---\r\n---BEGIN RESPONSE---\r\n");
	      }
	      else {
	         skip = !extractResponse;
	         if (!skip) {
	            T.t(".log", Oi());
	            T.t(".log", "\r\n");
	            T.t(".log", Oz());
	            T.t(".log", "\r\n");
	            T.F(".log", OC());
	         }
	      }
	   }
	   catch (System.Exception) {
	   }
	}
	public override void FireTransfer(int direction, long bytesTransferred, int percentDone, byte[] text) {
	   if (componentEvents != null) {
	      componentEvents.FireTransfer(direction, bytesTransferred, percentDone, text);
	   }
	}
	/// <summary>
	/// Each incoming chunk is copied to responseCapture when it is present, with ou() added after
	/// the last chunk. The raw chunk is logged only when ExtractResponse is off, so the log never
	/// gets both the raw and the extracted form. base.l runs last in every case.
	/// </summary>
	public override void l(byte[] data, bool last) {
      bool skip = responseCapture == null;
	   if (!skip) {
	      responseCapture.M(data);
	      skip = !last;
	      if (!skip) {
	         responseCapture.M(ou());
	      }
	   }
	   skip = extractResponse;
	   if (!skip) {
	      try {
	         T.F(".log", data);
	         skip = !last;
	         if (!skip) {
	            T.F(".log", ou());
	         }
	      }
	      catch (System.Exception) {
	      }
	   }
	   base.l(data, last);
	}
	/// <summary>
	/// Outgoing data goes to requestCapture and to the log before base.J; log errors are ignored.
	/// </summary>
	public override void J(int direction, byte[] data) {
      if (requestCapture != null) {
	      requestCapture.M(data);
	   }
	   try {
	      T.F(".log", data);
	   }
	   catch (System.Exception) {
   }
	   base.J(direction, data);
	}
	public void BZ(string logType, byte[] message) {
	   if (componentEvents != null)
	      componentEvents.FireLog(logType, message);
	}
	/// <summary>
	/// Unlike the other log forwarders, iC also writes the message to .log followed by Lq.tu, even
	/// when logSink is null.
	/// </summary>
	public void iC(string message) {
	   if (logSink != null) logSink.iC(message);
	   T.t(".log", message + Lq.tu);
	}
	public void BG(string name, string detail, string[] values) {
	   if (logSink != null)
	      logSink.BG(name, detail, values);
	}
	public void BU(string name, string value) {
	   if (logSink != null)
	      logSink.BU(name, value);
	}
	public void Bs(string name, string value, string extra) {
	   if (logSink != null)
	      logSink.Bs(name, value, extra);
	}
	public void BW(string name, int value) {
	   if (logSink != null)
	      logSink.BW(name, value);
	}
	public void Z(long position, int offset, int length, bool[] flags) {
      if (logSink != null)
	      logSink.Z(position, offset, length, flags);
	}
	/// <summary>
	/// Returns the index of the first headerNames entry that Mq.Wa matches against name, or -1;
	/// with duplicates, the earliest entry wins. The index is used to read headerValues, so both
	/// lists must stay in step.
	/// </summary>
	public int mu(string name) {
	   int index = 0;
   while (index < headerNames.e()) {
      bool skip = !(Mq.Wa(name, (string)headerNames.g(index)));
      if (!skip) {
	      return index;
	   }
	   index++;
	   }
	   return -1;
	}
	private void ApplyCustomHeaders() {
	   int index;
	   bool skip = (index = mu("Accept")) == -1;
	   if (!skip) {
	      DP((string)headerValues.g(index));
	   }
	   skip = (index = mu("From")) == -1;
	   if (!skip) {
	      DE((string)headerValues.g(index));
	   }
	   skip = (index = mu("Referer")) == -1;
	   if (!skip) {
	      Dk ((string)headerValues.g(index));
	   }
	   skip = (index = mu("Pragma")) == -1;
	   if (!skip) {
	      DX((string)headerValues.g(index));
	   }
	}
	/// <summary>
	/// Only TransactionId is answered, by writing a (the trans-id from the last receipt) to target
	/// and returning true; any other name returns false and leaves target alone.
	/// </summary>
	public bool Bp(xU target, string name) {
      if (Mq.Wa(name, "TransactionId")) {
	      target.Tm(a);
	   }
	   else {
	      return false;
	   }
	   return true;
	}
   /// <summary>
   /// OO() is the value later passed to base.a in Gr; the destination line is skipped when it is
   /// empty.
   /// </summary>
   private void LogTransmissionInfo() {
	   bool skip = this.OO().Equals("");
	   if (!skip) {
	      T.t(".log", "OUTGOING TRANSMISSION TO " + this.OO() + "\r\n");
	   }
	   T.t(".log", "Originator: " +  o() + "\r\n");
	   T.t(".log", "Recipient: " +  n() + "\r\n");
	   T.t(".log", "Signature: " +  (chs ? "on" : "off") + "\r\n");
	   T.t(".log", "Encryption: " +  (cht ? "on" : "off") + "\r\n");
	   skip = this.x.Equals("");
	   if (!skip) {
	      T.t(".log", "Receipt Requested to " + this.x);
	   }  
   }
   /// <summary>
   /// Payloads over 1,000,000 bytes are logged as their first 10,000 bytes plus a note; for
   /// example, a 2,500,000-byte payload logs 10,000 bytes and "Full length was 2500000 bytes". A
   /// payload of exactly 1,000,000 bytes is logged whole. The logged bytes are m.Q(), the data
   /// before signing or encryption.
   /// </summary>
   private void LogEdiData() {
	   T.t(".log", "\r\n---BEGIN EDI DATA---\r\n");
	   byte[] data = m.Q();
	   if (!(data.Length > 1000000)) {
	      T.F(".log", data);
	   }
	   else {
	      byte[] truncated = new byte[10000];
	      gb.o(data, 0, truncated, 0, truncated.Length);
	      T.F(".log", truncated);
	      T.t(".log", "\r\n\r\nEDI data truncated at " +  truncated.Length + " bytes. Full length was " + data.Length + " bytes.");
	   }
	   T.t(".log", "\r\n---END EDI DATA---\r\n\r\n");
	}
	private void LogSuccess() {
	   T.t(".log", "\r\nTransmission was successful.\r\n");
	}
	/// <summary>
	/// Reads the whole source in 4096-byte chunks into one buffer and stores it with m.k. When
	/// m.u() is null, a new xf is built from m.g() and NG is called on it; a source from m.u() gets
	/// NG only when aaf is set. An IOException becomes Mz 751.
	/// </summary>
	public void Gj() {
	   try {
	      bk buffer = new bk();
	      byte[] chunk = new byte[4096];
	      int read = 0;
	      fs source = m.u();
	      bool skip = !(source == null);
	      if (!skip) {
	         source = new xf(m.g());
	      }
	      while ((read = source.Bp(chunk)) > 0) {
	      buffer.v(chunk, 0, read);
	      }
	      m.k(buffer.k());
	      skip = m.u() != null && !aaf;
	      if (!skip) {
	         source.NG();
	      }
	   }
	   catch (System.IO.IOException ex) {
	      throw new Mz(751, Mz.M(ex));
	   }
	}
	/// <summary>
	/// formFieldNames and formFieldValues are parallel lists; the same index gives a field's name
	/// and its value.
	/// </summary>
	private void AddFormField(string name, string value) {
	   formFieldNames.Add(name);
	   formFieldValues.Add(value);
	}
	/// <summary>
	/// The content type is chosen in this order: the ContentType setting, then application/edi-x12
	/// when m.L() is "X12", then application/octet-stream. With both flags on and
	/// PGPCombineSignAndEncrypt set, a single u call passes true as its second flag. Otherwise b
	/// signs first and u with false encrypts after it, so both flags without combining run as two
	/// steps.
	/// </summary>
	private void PrepareEdiPayload() {
		string contentType = "application/octet-stream";
		bool skip = customContentType.Length <= 0;
		if (!skip) {
			contentType = customContentType;
		}
		else {
			skip = !m.L().Equals("X12");
			if (!skip) {
				contentType = "application/edi-x12";
			}
		}
		pgpProcessor.e(m.Q());
		pgpProcessor.h("Content-Type: " + contentType +"\r\n");
		skip = !(chs && cht) || !combineSignAndEncrypt;
		if (!skip) {
			this.pgpProcessor.u(!(this.N.Equals("1.4")), true);
		}
		else {
			skip = !chs;
			if (!skip) {
				this.pgpProcessor.b(!(this.N.Equals("1.4")));
			}
			skip = !cht;
			if (!skip) {
				this.pgpProcessor.u(!(this.N.Equals("1.4")), false);
			}
		}
	}
	/// <summary>
	/// Part order is fixed: from, to, version unless 1.4, receipt-disposition-to and
	/// receipt-report-type when x is set, input-format, input-data, then receipt-security-selection
	/// and the extra fields. For example, version 1.6 with x set and the default y gives eight
	/// parts before any extra fields.
	/// </summary>
	private void BuildRequestBody() {
	   AO message = new AO(null, new object());
	   message.JH(false);
	   message.Jq(dontQuoteBoundary);
	   message.o(dontFoldHeaders);
	   formFieldNames = new fL();
	   formFieldValues = new fL();
	   AddFormField("from", p);
	   AddFormField("to", f);
	   bool skip = this.N.Equals("1.4");
	   if (!skip) {
	      AddFormField("version", this.N);
	   }
	   skip = this.N.Equals("1.4");
	   if (!skip) {
	      skip = this.x.Equals("");
	      if (!skip) {
	         AddFormField("receipt-disposition-to", this.x);
	         AddFormField("receipt-report-type", chq);
	      }
	   }
	   AddFormField("input-format", m.L()); 
	   int count = formFieldNames.e();
	   int index = 0;
	   while (index < count) {
	      string header = "Content-Disposition: form-data; name=\"" + (string)formFieldNames.d(index) + "\"\r\n";
	      byte[] body = Mq.EJ((string)formFieldValues.d(index));
	      sk part = new sk(header, 0, body);
	      message.oX().e(part);
	      index++;
	   }    
	   // Clearing the lists here keeps the first batch from being added again by the second loop
	   // below.
	   formFieldNames.Clear();
	   formFieldValues.Clear();
	   PrepareEdiPayload();
	   string fileName = m.X();
	   // An empty m.X() falls back to edi.dat; the processor's header text is appended after the
	   // disposition line.
	   string dataHeader = "Content-Disposition: form-data; name=\"input-data\"; filename=\"" + ( fileName.Length > 0 ? fileName : "edi.dat" ) + "\"\r\n" +  this.pgpProcessor.S();
	   byte[] dataBody = this.pgpProcessor.R();
	   sk dataPart = new sk(dataHeader, 0, dataBody);
	   message.oX().e(dataPart);
	   // receipt-security-selection needs a version other than 1.4, a non-empty x and a non-empty
	   // y, so version 1.4 never sends it.
	   skip = !(!this.N.Equals("1.4") && !this.x.Equals("")) || !(y.Length > 0);
	   if (!skip) {
	      AddFormField("receipt-security-selection", y);
	   }
	   index = 0;
	   while (index < extraFormFields.e()) {
	      OWf field = (OWf)extraFormFields.g(index);
	      AddFormField(field.P(), field.b());
	      index++;
	   }  
	   count = formFieldNames.e();
	   index = 0;
	   while (index < count) {
	      string header = "Content-Disposition: form-data; name=\"" + (string)formFieldNames.d(index) + "\"\r\n";
	      byte[] body = Mq.EJ((string)formFieldValues.d(index));
	      sk part = new sk(header, 0, body);
	      message.oX().e(part);
	      index++;
	   }   
	   message.M();
	   // cil keeps the built body for Gr, which hands it to Et before calling base.a.
	   cil = message.on();
	   // The boundary is quoted unless DontQuoteBoundary is set, matching the flag given to the
	   // builder above.
	   skip = !dontQuoteBoundary;
	   if (!skip) {
	      Db("Content-Type: multipart/form-data; boundary=" + message.R());
	   }
	   else {
	      Db("Content-Type: multipart/form-data; boundary=\"" + message.R() +"\"");
	   }
	}
	public void GD() {
	   bool skip = X().Equals("");
	   if (!skip) {
	      T.kk();
	   }
	   else {
	      T.X();
	   }
	   // p, f and the payload must all be non-empty; each missing one throws Mz 651 before any
	   // header or body work.
	   skip = !p.Equals("");
	   if (!skip) {
	      throw new Mz(651, "You must set DataFrom before posting.");
	   }
	   skip = !f.Equals("");
	   if (!skip) {
	      throw new Mz(651, "You must set DataTo before posting.");
	   }
	   // && binds tighter than ||, so Gj runs only when m.Q() is empty and either m.u() is set or
	   // m.g() is non-empty. If that still yields no bytes, the GISBData error follows.
	   skip = m.Q().Length != 0 || m.u() == null && m.g().Equals("");
	   if (!skip) {
	      Gj();
	   }
	   skip = !(m.Q().Length == 0);
	   if (!skip) {
	      throw new Mz(651, "You must set GISBData before posting.");
	   }
	   // Et(null) and Do(0L) run before the body is built; BuildRequestBody sets the content type
	   // afterwards through Db.
	   Et(null);
	   Do(0L);
	   ApplyCustomHeaders();
	   LogTransmissionInfo();
	   T.t(".log", "\r\n---BEGIN PROCESS OPENPGP---\r\n");
	   BuildRequestBody();
	   T.t(".log", "\r\n---END PROCESS OPENPGP---\r\n\r\n");
      LogEdiData();
	}
	/// <summary>
	/// Finds the key followed by '=' regardless of case and takes the text up to the next '*'; a
	/// missing key or a missing '*' gives "". For "request-status=ok*trans-id=42*" and key
	/// trans-id, start is 18, start + 1 + 8 is 27 where 42 begins, and end is 29. Indices found in
	/// the lowercased copy are applied to the original text, so the value keeps its case.
	/// </summary>
	private string GetReceiptValue(string text, string key) {
	   string lower = text.ToLower();
	   int start = lower.IndexOf(key.ToLower() + "=");
	   int end;
	   bool skip = !(start == -1);
	   if (!skip) {
	      return "";
	   }
	   else {
	      end = lower.IndexOf("*", start);
	      skip = !(end == -1);
	      if (!skip) {
	         return "";
	      }
	      else
	         return Mq.p(text, start + 1 + key.ToLower().Length, end);
	   }    
   }
   public void GH() {
      bk buffer;
	   int headerEnd;
	   // With ContentTypeInReceiptPayload on, the first content-type line in the body replaces or
	   // is added to the headers in chu. The loop stops once headerEnd is not above 0. s is
	   // replaced only when such a line is found, and then holds what follows that line.
	   bool skip = !contentTypeInReceiptPayload;
	   if (!skip) {
	      buffer = new bk(s);
      headerEnd = buffer.I(Lq.r);
	      while (headerEnd > 0) {
         string headerLine = buffer.Y(0, headerEnd);
	   string headerName = Aq.k(headerLine);
	      headerName = headerName.ToLower();
	      skip = !headerName.Equals("content-type");
	      if (!skip) {
	         string headerValue = Aq.c(Aq.g(headerLine));
	         fL headers = new fL();
	         Aq.j(headers, chu);
	         ss existing = Aq.n(headers, "content-type");
	         skip = existing != null;
	         if (!skip) {
	            headers.Add(new ss(headerName, headerValue));
	         }
	         else {
	            existing.w(headerValue);
	         }
	         chu = Aq.M(headers);
	         s = buffer.Vs(headerEnd + Lq.r.Length);
	         break;
	   }
	   else {
	         buffer = new bk(buffer.Vs(headerEnd + Lq.r.Length));
	         headerEnd = buffer.I(Lq.r);
	      }
      }
	   }
	   string receiptHeaders = chu;
	   string lowerHeaders = chu.ToLower();
	   // A multipart/signed receipt must name pgp-signature, or Mz 733 is thrown. RW returning
	   // false throws 732, and the end marker is logged in finally so it appears even on failure.
	   // The processor's output then replaces s and the headers.
	   int signedIndex = lowerHeaders.IndexOf("multipart/signed");
	   skip = signedIndex == -1;
	   if (!skip) {
	      skip = !(lowerHeaders.IndexOf("pgp-signature") == -1);
	      if (!skip) {
	         string message = "The receipt was signed with a protocol other than PGP.";
	         throw new Mz(733, message);
	      }
	      chr = "application/pgp-signature";
	      pgpProcessor.e(s);
	      pgpProcessor.h(chu);
	      try {
	         T.t(".log", "\r\n---BEGIN PROCESS OPENPGP---\r\n");
	         skip = pgpProcessor.RW();
	         if (!skip) {
	            throw new Mz(732, "The signature could not be validated.");
	         }
	      }
	      finally {
	         T.t(".log", "\r\n---END PROCESS OPENPGP---\r\n");
	      }
	      s = pgpProcessor.R();
	      lowerHeaders = pgpProcessor.S().ToLower();
	      receiptHeaders = pgpProcessor.S();
	   }
	   else {
	      // An unsigned receipt fails with code 0 only when both x and y are set, that is, when a
	      // receipt address and a security selection were sent.
	      skip = x.Equals("") || y.Equals("");
	      if (!skip) {
	         throw new Mz(0, "A signed receipt was requested, but not provided.");
	      }
	   }
	   // receiptText is taken before s is prefixed with the headers, so the status search sees
	   // only the body; afterwards s holds headers followed by body.
	   string receiptText = Mq.EY(s);   
      byte[] combined = (new bk()).M(Mq.EJ(receiptHeaders)).M(s).k();
      s = combined;
	   d = GetReceiptValue(receiptText, "request-status");
	   a = GetReceiptValue(receiptText, "trans-id");
	   // The status must equal ok, ignoring case; a missing request-status gives "" and also fails
	   // with 662.
	   skip = !d.ToLower().Equals("ok");
	   if (skip) {
	      throw new Mz(662, "Bad request status reported by server: " + d);
	   }
	}
	/// <summary>
	/// GD runs outside the try, so its validation errors are not written to cib, .log or .err. Any
	/// Mz from the send or from GH is appended to cib, written to .log and .err, and thrown again.
	/// </summary>
	public void Gr() {
	   GD();
	   try {
	      Et(cil);
	      base.a(OO());
	      T.t(".log", "\r\n---END RESPONSE---\r\n");
	      chu = Oz();
	      s = OC();
	      GH();
	      LogSuccess();
	   }
	   catch (Mz ex) {
	      cib = cib + "[GISBSender] ERROR: " + ex.Y() + "\r\n";
	      T.t(".log", "\r\n\r\nFAILURE: " + ex.Y() + "\r\n");
	      T.t(".err", "FAILURE: " + ex.Y() + "\r\n");
	      throw ex;
	   }
	}
	public OWd m = new OWd();
	public string p = "";
	public string f = "";
	public string N = "1.6";
	public string x = "";
	public string chq = "gisb-acknowledgement-receipt";
	public string y = "signed-receipt-protocol=optional, pgp-signature; signed-receipt-micalg=optional, sha1, md5";
   public string E = "";
   public string chr = "";
   /// <summary>
   /// s starts as Lq.tm, but Bp sets it to an empty array.
   /// </summary>
   public byte[] s = Lq.tm;
   public bool chs = false;
   public bool cht = false;
   public string a = "";
   public string d = "";
   protected internal ORH T = null;
   public string chu = "";
   private bool dontQuoteBoundary = false;
   private bool allowBlankLineBeforeHeaders = false;
   private bool dontFoldHeaders = false;
   private bool extractResponse = false;
   private fL extraFormFields = new fL();
   private fL headerNames = new fL();
   private fL headerValues = new fL();
   public string U = "";
   protected internal string cib = "";
   /// <summary>
   /// Created in the constructor; it prepares the outgoing payload and verifies signed receipts.
   /// </summary>
   private OWC pgpProcessor = null;
   private string customContentType = "";
   private bool contentTypeInReceiptPayload = false;
   private bool combineSignAndEncrypt = false;
   private bk requestCapture = null;
   private bk responseCapture = null;
   private fL formFieldNames = null;
   private fL formFieldValues = null;
   protected internal byte[] cil = null;
}
}
