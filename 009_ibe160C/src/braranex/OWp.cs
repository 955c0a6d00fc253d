/*
 * Receives a GISB-style HTTP post, unwraps its PGP signing or encryption, stores the EDI payload
 * and returns a synchronous acknowledgement receipt. Jr is the usual entry point: oz reads the
 * request, parses it and processes it, then JF builds the receipt, and od writes that receipt to
 * the current HTTP response. Raw input comes from the live request (oT) or from the setters L and
 * S; oB splits it into headers and body, and oq reads the form fields. Per-request state lives in
 * public and private fields that ResetForRequest and ov clear, while logging goes through chi and
 * PGP work through pgp.
 */
using System;
using System.Web;

namespace braranex
{
	internal sealed class OWp : fk, OOd, qf
	{	
		public string cgy = "";		/* Config: From */
		public string cgz = "";		/* Config: To */
		public string cha = "";		/* Config: Version */
		public string chb = "";		/* Config: ServerId */
		public string chc = "";		/* Config: Display */
		/// <summary>
		/// Set from the receipt-disposition-to form field; when it is empty, JF always picks the
		/// plain JC receipt.
		/// </summary>
		public string K = "";		/* Report: r-disposition-to */
		public string U = "";		/* Report: r-security-selection */
		public string t = "";		/* Report: r-type */
		public string q = "";		/* Request status */
		private string debugTrace = "";		/* Debug trace */
		public string chd = "";	/* Transaction ID */
		/// <summary>
		/// Holds every posted form field except input-data, with names lowercased.
		/// </summary>
		private fL formFields = new fL();
		/// <summary>
		/// The raw input-data part, later replaced by ProcessSecurity with the unwrapped content.
		/// </summary>
		private byte[] inputData = Lq.tm;
		public byte[] chg = Lq.tm;	/* Response content */
		public string H = "";		/* Response headers */
		/// <summary>
		/// Set back to true by L and S so that the next oB splits the newly supplied raw data
		/// again.
		/// </summary>
		private bool headersPending = true;		/* Parsing state */
		private bool parametersPending = true;		/* Parameter parsing state */
		public string m = "";
		private bool logPost = false;
		protected internal ORH chi = null;
		private string encryptionType = "";		/* encryptiontype   (GISB_Encryption_Type) */
		private string signatureType = "";		/* signaturetype    (GISB_Signature_Type) */
		private byte[] inputBuffer = Lq.tm;		/* inputdata */
		private string contentFileName = "";		/* content filename */
		private string contentType = "";		/* content type */
		private string securitySelection = "";
		private OWd ediFile = new OWd();
		private string requestContentType = "";	/* request content type */
		protected internal string r = "";	/* Raw HTTP header as received */
		protected internal byte[] x = Lq.tm;	/* Raw post data as received */
		/// <summary>
		/// Both parent links are optional and stay null when the constructor's parent is not of
		/// that type.
		/// </summary>
		private ONf owner = null;
		private qf eventSink = null;
		private OWC pgp = null;
		private string timeFormat = "yyyyMMddHHmmss";
		private string timeQualifier = "";
		private bool contentTypeInPayload = false;

		/// <summary>
		/// A single parent may fill both owner and eventSink; chi and pgp are always created, so
		/// later calls can use them without null checks.
		/// </summary>
		public OWp(object parent, object settings) :  base(settings)
		{
			if(parent is ONf) {
				owner = (ONf) parent;
			}
			if (parent is qf) {
				eventSink = (qf) parent;
			}
			chi = new ORH(this);
			pgp = new OWC(this, settings);
		}

		public string o()
		{
			return cgy;
		}

		public string I()
		{
			return cgz;
		}

		public string F()
		{
			return cha;
		}

		public string g()
		{
			return chc;
		}

		public string M()
		{
			return encryptionType;
		}

		public OWd n()
		{
			return ediFile;
		}

		public string d()
		{
			return chi.Q();
		}

		public string w()
		{
			return chi.h();
		}

		public void X(string value)
		{
			chi.h(value);
		}

		public byte[] v()
		{
			return chg;
		}

		public string u()
		{
			return H;
		}

		public string z()
		{
			return U;
		}

		public void F(string value)
		{
			U = value;
		}

		public string oK()
		{
			return chb;
		}

		public void k(string value)
		{
			chb = value;
		}

		public string oo()
		{
			return pgp.RQ();
		}

		public void b(string value)
		{
			pgp.F(value);
		}

		public byte[] oJ()
		{
			return (this.x == null) ? Lq.tm : this.x;
		}

		public void L(byte[] value)
		{
			headersPending = true;
			this.x = value;
		}

		public string oC()
		{
			return r;
		}

		public void S(string value)
		{
			headersPending = true;
			r = value;
		}

		public string oI()
		{
			return t;
		}

		public string oF()
		{
			return q;
		}

		public void I(string value)
		{
			q = value;
		}

		public string or()
		{
			return signatureType;
		}

		public string oy()
		{
			return chd;
		}

		public void h(string value)
		{
			chd = value;
		}

		public fL oH()
		{
			return formFields;
		}

		public string og()
		{
			return chi.kG();
		}

		public void n(string value)
		{
			chi.S(value);
		}

		public int oE()
		{
			return pgp.Q();
		}

		public void v(int value)
		{
			pgp.g(value);
		}

		public void n(string name, string value)
		{
			pgp.c(name, value);
		}

		/// <summary>
		/// Answers only the TransactionId property; returning false tells the caller to resolve any
		/// other name itself.
		/// </summary>
		public bool Bp(xU result, string propertyName)
		{
			if (Mq.Wa(propertyName, "TransactionId")) {
				result.Tm(chd);
		  	} else {
		  		return false;		/* property not handled */
		  	}
			return true;		/* property handled */
		}

		/// <summary>
		/// The request is bracketed by BEGIN/END markers in .log, and with logPost it is copied to
		/// .post as well; the client IP is appended only when an HttpContext is available.
		/// </summary>
		private void LogRequest()
		{
			chi.t(".log", "\r\n---BEGIN REQUEST---\r\n");
			chi.t(".log", r + "\r\n");
			chi.F(".log", this.x);
			if (logPost) {
				chi.t(".post", r + "\r\n");
				chi.F(".post", this.x);
			}
			chi.t(".log", "\r\n---END REQUEST---\r\n");
			HttpContext context = OOt.Q();
			if (context != null) {
				HttpRequest request = context.Request;
				if (request != null)
					chi.t(".log", "IP: " + request.UserHostAddress + "\r\n");
			}
		}

		/// <summary>
		/// A payload larger than 1000000 bytes goes into .log as only the 10000 bytes that gb.o
		/// copies from its start, followed by a note; a payload of exactly 1000000 bytes is logged
		/// whole. The .dat file always gets the full payload.
		/// </summary>
		private void LogEdiData()
		{
			if(
				signatureType != null &&
				!signatureType.Equals("")
			) {
				chi.t(".log", "\r\nSignature: " + signatureType + "\r\n");
			}
			if(
				encryptionType != null &&
				!encryptionType.Equals("")
			) {
				chi.t(".log", "\r\nEncryption: " + encryptionType + "\r\n");
			}
			chi.t(".log", "\r\n---BEGIN EDI DATA---\r\n");
			byte[] buf = ediFile.Q();
			/* Limit the log file */
			if(buf.Length <= 1000000) {
				chi.F(".log", buf);
			} else {
				byte[] buf2 = new byte[10000];
				gb.o(buf, 0, buf2, 0, buf2.Length);
				chi.F(".log", buf2);
				chi.t(".log", "\r\n\r\nEDI data truncated at " + buf2.Length + " bytes. Full length was " + buf.Length + " bytes. Please see the .dat file for the full data.");
			}
			chi.F(".dat", buf);
			chi.t(".log", "\r\n---END EDI DATA---\r\n");
		}

		private void LogError(string message)
		{
			chi.t(".err", "\r\nERROR: " + message + "\r\n");
			chi.t(".log", "\r\nERROR: " + message + "\r\n");
		}

		private void LogResponse()
		{
			chi.t(".log", "\r\n---BEGIN RESPONSE---\r\n");
			chi.t(".log", H + "\r\n");
			chi.F(".log", chg);
			chi.t(".log", "\r\n---END RESPONSE---\r\n");
		}

		/// <summary>
		/// The reader returns headers and body separately, so headersPending is cleared and
		/// SplitHeaders is never needed for live input.
		/// </summary>
		public void oT()
		{
			OOt reader = new OOt();
			debugTrace += "[GISBReceiver] Reading request.\r\n";
			headersPending = false;
			x = reader.S();
			r = reader.R();
			debugTrace += "[GISBReceiver] Finished reading request.\r\n";
		}

		/// <summary>
		/// Parses the whole raw header block on every call, so each lookup costs a full parse of r.
		/// </summary>
		private string GetHeader(string name, bool unused)
		{
			fL headers = new fL();		/* header */
			Aq.j(headers, r);
			return ig.j(headers, name);
		}
	
		/// <summary>
		/// Throws 703 only when the whole header value, ignoring case, equals multipart/form-data.
		/// A value that carries parameters, such as a boundary, does not match.
		/// </summary>
		private void CheckContentType(bool unused)
		{
			requestContentType = GetHeader("Content-Type", unused);
			if (requestContentType.ToLower().Equals("multipart/form-data")) {
				throw new Mz(703, "Post does not appear to be a valid GISB post.");
			}
		}

		/// <summary>
		/// The response is logged before the null check, so a missing body still leaves a log
		/// entry. Every failure is written to .err and .log and then rethrown as Mz; any other
		/// exception type is wrapped as code 771.
		/// </summary>
		public void od()
		{
			try{
				HttpContext context = HttpContext.Current;
				if(context == null) {
					throw new Mz(721, "There is no HTTP environment in which to send a response.");
				}
				HttpResponse response = context.Response;
				this.LogResponse();
				if(chg == null) {
					throw new Mz(705, "There is no response to send.");
				}
				/* Set headers */
				Aq headerList = new Aq();
				headerList.u(this.H);
				headerList.R();
				// H is parsed into name/value pairs so that each header is added to the response
				// on its own.
				for(int i = 0; i < headerList.S(); i++) {
					response.AddHeader(headerList.F(i), headerList.I(i));
				}
				/* Write response and close */
				response.AddHeader("Content-Length", "" + chg.Length);
				response.BinaryWrite(chg);
				response.Flush();
				response.Close();
			} catch(Exception ex) {
				LogError(Mz.M(ex));
				if(ex is Mz) {
					throw ((Mz) ex);
				} else {
					string message = "Exception: " + (Mz.M(ex));
					throw new Mz(771, message);
				}
			}
		}
	
		/// <summary>
		/// When r is already set, for example through S, x is taken as the body alone and left
		/// unsplit. Otherwise OOJ separates x into header text and body, and any parse failure
		/// becomes error 702.
		/// </summary>
		private void SplitHeaders()
		{
			if(!r.Equals("")) {
				return;		/* headers already set */
			}
			if (x == null) {
				throw new Mz(704, "No message to process.");
			}
			try{
				OOJ parsed = new OOJ(x);
				this.r = parsed.T;
				this.x = parsed.K;
			} catch(Exception) {
				throw new Mz(702, "Request does not contain headers, or the headers could not be parsed.");
			}
		}
	
		/// <summary>
		/// Splitting happens only once per input, because headersPending is cleared afterwards and
		/// set again only by L or S.
		/// </summary>
		public void oB()
		{
			EnsureRequest();
			if(headersPending) {
				SplitHeaders();		/* RAW data to headers */
				CheckContentType(false);
				headersPending = false;
			}
			debugTrace += "[GISBReceiver] Finished parsing headers.\r\n";
		}

		/// <summary>
		/// An empty x first triggers a read of the live request; the request is rejected with 704
		/// only when x is still empty after that read.
		/// </summary>
		private void EnsureRequest()
		{
			/* Check request */
			bool hasRequest = this.x != null && this.x.Length != 0;
			if (!hasRequest) {
				oT();
			}
			hasRequest = this.x != null && this.x.Length != 0;
			if (!hasRequest) {
				throw new Mz(704, "No request specified.");
			}
		}
	
		/// <summary>
		/// Finds the first occurrence of name followed by =" and ends the value at the next double
		/// quote. For example, name="From" with name "name" yields From, and a missing attribute or
		/// closing quote yields an empty string.
		/// </summary>
		private string GetAttribute(string name, string text)
		{
			int start = text.IndexOf(name + "=\"");
			if (start == -1) {
				return "";
			}
			int valueStart = start + name.Length + 2;
			bool done = false;
			int end = 0;
			int searchFrom = valueStart;
			while ( !done ) {
				end = text.IndexOf("\"", searchFrom);
				if (end == -1) {
					return "";
				}
				int escaped = -1;
				if (escaped == -1 || !(escaped < end)) {
					done = true;
				} else {
					searchFrom = end + 1;
				}
			}
			return Mq.p(text, valueStart, end);
		}

		/// <summary>
		/// A full reset that also drops log settings and rebuilds pgp from the base settings,
		/// unlike ResetForRequest, which keeps configuration.
		/// </summary>
		public void ov()
		{
			cgy = "";
			cgz = "";
			cha = "";
			chb = "";
			chc = "";
			K = "";
			U = "";
			t = "";
			q = "";
			debugTrace = "";
			chd = "";
			formFields = new fL();
			inputData = Lq.tm;
			chg = Lq.tm;
			H = "";
			headersPending = true;
			parametersPending = true;
			m = "";
			logPost = false;
			chi.X();
			chi.h("");
			chi.o("");
			encryptionType = "";
			signatureType = "";
			inputBuffer = Lq.tm;
			contentFileName = "";
			contentType = "";
			securitySelection = "";
			ediFile = new OWd();
			requestContentType = "";
			r = "";
			x = Lq.tm;
			pgp = null;
			timeFormat = "yyyyMMddHHmmss";
			timeQualifier = "";
			pgp = new OWC(this, base.A);
		}
	
		/// <summary>
		/// Clears only the per-request results. Version defaults to 1.4, and the new transaction ID
		/// is made here so every receipt carries one.
		/// </summary>
		private void ResetForRequest()
		{
			chg = null;
			H = "";
			chc = "";
			encryptionType = "";
			signatureType = "";
			cgy = "";
			cgz = "";
			chc = "";
			inputData = Lq.tm;
			U = "";
			formFields.Clear();
			this.cha = "1.4";
			chd = NewTransactionId();
		}

		/// <summary>
		/// An empty selection is accepted. Any value containing pgp-signature, ignoring case,
		/// normalises U to exactly pgp-signature, so later comparisons can be exact.
		/// </summary>
		private void CheckSecuritySelection()
		{
			if (securitySelection.Equals("")) {
				return;
			}
			string selection = securitySelection.ToLower();
			if (selection.IndexOf("pgp-signature") == -1) {
				this.q = "EEDM113: Invalid \"receipt-security-selection\"";
				string message = "Did not understand receipt-security-selection in request: " + securitySelection;
				throw new Mz(663, message);
			}
			U = "pgp-signature";
		}

		/// <summary>
		/// Checks run in order, so q and the exception describe only the first missing item.
		/// </summary>
		private void CheckRequiredFields()
		{
			if (cgy.Equals("")) {
				this.q = "EEDM100: Missing \"from\" Common Code Identifier code";
				throw new Mz(651, "From field not specified in message.");
			}
			if (cgz.Equals("")) {
				this.q = "EEDM101: Missing \"to\" Common Code Identifier";
				throw new Mz(651, "To field not specified in message.");
			}
			if (ediFile.L().Equals("")) {
				this.q = "EEDM102: Missing input format";
				throw new Mz(651, "Input format field not specified in message.");
			}
			if (inputData.Length == 0) {
				this.q = "EEDM103: Missing data file";
				throw new Mz(651, "Input data field not specified in message.");
			}
		}

		/// <summary>
		/// ResetForRequest must follow oB and come before the field loop, or the 1.4 default would
		/// overwrite a posted version.
		/// </summary>
		public void oq()
		{
			oB();		/* Headers */
			ResetForRequest();
			AO form = new AO(null, new object());
			form.JF(r);
			form.Jo(x);
			form.I();
			for (int i = 0; i < form.oX().e(); i++) {
				string disposition = form.JE(i).a();
				string name = GetAttribute("name", disposition);
				name = name.ToLower();
				byte[] value = form.JE(i).v();
				if (!name.Equals("input-data")) {
					formFields.Add(new OWd(name, Mq.EY(value)));
				}
				if (name.Equals("from")) {
					this.cgy = Mq.EY(value);
				}
				if (name.Equals("to")) {
					this.cgz = Mq.EY(value);
				}
				if (name.Equals("input-format")) {
					this.ediFile.t(Mq.EY(value));
				}
				/* Grab the file */
				if (name.Equals("input-data")) {
					inputData = value;
					contentFileName = form.JE(i).I();
					contentType = form.JE(i).t();
					ediFile.a(form.JE(i).NO());
				}
				if (name.Equals("version")) {
					this.cha = Mq.EY(value);
				}
				// A receipt field raises an empty or 1.4 version to 1.6. A version field that
				// comes later in the form still overwrites this value.
				if (name.Equals("receipt-disposition-to")) {
					if (cha.Length == 0 || cha.Equals("1.4")) {
						cha = "1.6";
					}
					K = Mq.EY(value);
				}
				if (name.Equals("receipt-report-type")) {
					if (cha.Length == 0 || cha.Equals("1.4")) {
						cha = "1.6";
					}
					t = Mq.EY(value);
				}
				if (name.Equals("receipt-security-selection")) {
					securitySelection = Mq.EY(value);
				}
				// Runs on every iteration, so a bad selection fails as soon as it is read, before
				// the remaining fields are handled.
				CheckSecuritySelection();		/* Validate options */
				// The mere presence of this field rejects the post with 771, whatever its value.
				if (name.Equals("receipt-delivery-option")) {
					string message = "An asynchronous receipt was requested. This software only supports the sending of synchronous receipts";
					throw new Mz(771, message);
				}
			}
			CheckRequiredFields();		/* Check application-level required fields */
		}

		/// <summary>
		/// Peels one wrapper per pass. For example, a signed body around an encrypted one is
		/// verified, then decrypted, then the loop ends at the plain type. A failed signature check
		/// or decryption stops the loop with q set, but the content is still stored before the
		/// failure is thrown. When no wrapper was found, Ru is still tried and its Mz is ignored.
		/// </summary>
		private void ProcessSecurity()
		{
			Mz failure = null;
			/* Unmime */
			pgp.RS();				/* Reset parsing data */
			this.pgp.h(contentType);		/* Set content type */
			this.pgp.e(inputData);		/* Set buffer */
			bool secured = false;
			while (true) {
				string type = this.pgp.S().ToLower();
				if (type.IndexOf("multipart/signed") != -1) {
					secured = true;
					if (!this.pgp.RW()) {
						q = "EEDM604: The signature could not be verified.";
						failure = new Mz(732, "The signature could not be validated.");
						break;
					}
				} else if(type.IndexOf("multipart/encrypted") != -1) {
					secured = true;
					try{
						pgp.Ru();
					} catch(Mz ex) {
						q = "EEDM699: Decryption Error";
						failure = ex;
						break;
					}
				} else {
					if (!secured) {
						try {
							pgp.Ru();
						} catch(Mz) {
						}
					}
					break;
				}
			}
			inputData = pgp.R();
			// For input format error, the payload text goes into chc instead of the EDI file.
			if(ediFile.L().ToLower().Equals("error")) {
				chc = Mq.EY(inputData);
			} else {
				ediFile.k(inputData);
			}
			if (failure == null) {
				q = "ok";
			} else {
				throw failure;
			}
		}

		/// <summary>
		/// Only Mz failures are logged and rethrown here. Other exception types pass through
		/// without an .err entry.
		/// </summary>
		public void oz()
		{
			Mz failure = null;
			if(chi.o()) {
				chi.X();
			} else {
				chi.kk();
			}

			try{
				/* Receive */
				EnsureRequest();
				if(headersPending)
					oB();
				if(parametersPending)
					oq();
				/* Log incoming request */
				LogRequest();
				/* Decrypt */
				chi.t(".log", "\r\n---BEGIN PROCESS OPENPGP---\r\n");
				ProcessSecurity();
				chi.t(".log", "\r\n---END PROCESS OPENPGP---\r\n\r\n");
				/* Log incoming content */
				LogEdiData();
				// Output happens only when ediFile supplies a stream or a target name; without a
				// stream, an xp is created from that name.
				if(ediFile.k() != null || ediFile.g().Length > 0) {
					fs output = ediFile.k();
					try{
						if(output == null) {
							output = new xp(ediFile.g());
						}
						output.BZ(ediFile.Q());
					} catch(System.IO.IOException ex) {
						// A write failure becomes Mz 751. A failure while closing is ignored, and
						// the stream reference on ediFile is cleared in every case.
						throw new Mz(751, Mz.M(ex));
					} finally {
						if(output != null) {
							try {
								output.NG();
							} catch(System.IO.IOException) {
							}
						}
						ediFile.k((byte[]) null);
					}
				}
			} catch(Mz ex) {
				LogError(Mz.M(ex));
				failure = ex;
			}
			if(failure != null) {
				throw failure;
			}
		}

		/// <summary>
		/// Builds 15 decimal digits. The first comes from Random.Next(0, 8) + 1 and so falls in 1
		/// to 8, which keeps it from being 0; each later digit comes from Random.Next(0, 9) and
		/// falls in 0 to 8.
		/// </summary>
		private string NewTransactionId()
		{
			string id = "";
			Random random = new Random();
			id += (random.Next(0, 8) + 1);
			for(int i = 1; i < 15; i++) {
				id += random.Next(0, 9);
			}
			return id;
		}

		private void SetDefaultServerId()
		{
			chb = "Default Server";
		}

		/// <summary>
		/// Each line has the form key=value*\r\n. For example, with chb empty and q set to ok, the
		/// lines include request-status=ok* and server-id=Default Server*. time-c-qualifier appears
		/// only when it has been configured.
		/// </summary>
		private string BuildReceiptFields()
		{
			if(chb.Equals("")) {
				SetDefaultServerId();
			}
			string fields = "";
			fields += "time-c=" + ORH.d(timeFormat) + "*\r\n";
			if(timeQualifier != null && timeQualifier.Length > 0) {
				fields += "time-c-qualifier=" + timeQualifier + "*\r\n";
			}
			fields += "request-status=" + this.q + "*\r\n";
			fields += "server-id=" + oK() + "*\r\n";
			fields += "trans-id=" + oy() + "*\r\n";
			return fields;
		}

		/// <summary>
		/// The plain receipt is the field lines wrapped in html tags, and it leaves H unchanged.
		/// </summary>
		public void JC()
		{
			string html = "<html>\r\n";
			html += this.BuildReceiptFields();
			html += "</html>\r\n";
			chg = Mq.EJ(html);
		}

		/// <summary>
		/// q must be non-empty because its first character picks the title: a value starting with E
		/// gives Error, W gives Warning, and anything else, such as ok, gives Success. The receipt
		/// is a multipart/report with an HTML part and a text part, and it is PGP-signed only when
		/// U is pgp-signature, in which case the signed body and headers replace the unsigned ones.
		/// </summary>
		public void JI()
		{
			AO report = new AO(null, this);
			sk htmlPart = new sk();
			htmlPart.b("text/html");
			string html = "<HTML><HEAD><TITLE>Acknowledgement Receipt ";
			switch(this.q[0]) {
				case 'E':
					html += "Error";
					break;
				case 'W':
					html += "Warning";
					break;
				default:
					html += "Success";
					break;
			}
			html += "</TITLE></HEAD> <BODY><P>\r\n\r\n";
			html += this.BuildReceiptFields();
			html += "\r\n</P> </BODY></HTML>\r\n";
			htmlPart.nw(Mq.EJ(html));

			report.oX().Clear();
			report.oX().e(htmlPart);
			
			sk textPart = new sk();
			textPart.b("text/plain");
			textPart.nw(Mq.EJ(this.BuildReceiptFields()));
			report.oX().e(textPart);
			
			report.JW("multipart/report");
			report.JJ("report-type=gisb-acknowledgement-receipt");
			report.M();
			/* Apply security */
			if(U.Equals("pgp-signature")) {
				pgp.RS();
				pgp.e(report.on());
				pgp.h(report.oE());
				try {
					chi.t(".log", "\r\n---BEGIN PROCESS OPENPGP---\r\n");
					this.pgp.b(true);
				} finally {
					chi.t(".log", "\r\n---END PROCESS OPENPGP---\r\n");
				}
				chg = pgp.R();
				H = pgp.S();
			} else {
				chg = report.on();
				H = report.oE();
			}
		}

		/// <summary>
		/// The multipart report is used only when all three hold: version is not 1.4,
		/// receipt-disposition-to was given, and the report type is exactly
		/// gisb-acknowledgement-receipt. Otherwise the plain receipt is built.
		/// </summary>
		public void JF()
		{
			/* Prepare the ACK */
			if(cha.Equals("1.4")) {
				this.JC();
			} else if(this.K.Equals("")) {
				this.JC();
			} else if(!this.t.Equals("gisb-acknowledgement-receipt")) {
				this.JC();
			} else {
				this.JI();
			}

			// With contentTypeInPayload, the original Content-Type line followed by two Lq.i
			// values is placed before the body, and the outer Content-Type header becomes
			// text/plain.
			if(contentTypeInPayload) {
				fL headers = new fL();
				Aq.j(headers, H);
				ss contentTypeHeader = Aq.n(headers, "content-type");
				if(contentTypeHeader != null) {
					bk body = new bk(contentTypeHeader.R() + ": " + contentTypeHeader.d());
					body.M(Lq.i).M(Lq.i);
					body.M(chg);
					chg = body.k();
					contentTypeHeader.w("text/plain");
					H = Aq.M(headers);
				}
			}
		}

		/// <summary>
		/// JF runs in finally, so a receipt is built even when processing fails, for example one
		/// carrying an EEDM error status. A failure from oz takes priority; a later failure from JF
		/// is reported only when oz succeeded, with non-Mz exceptions wrapped as 801.
		/// </summary>
		public void Jr()
		{
			Mz failure = null;

			try{
				oz();
			} catch(Mz ex) {
				failure = ex;
			} finally {
				try{
					JF();
				} catch(Exception ex) {
					if(failure == null) {
						if(ex is Mz) {
							failure = (Mz) ex;
						} else {
							failure = new Mz(801, Mz.M(ex));
						}
					}
				}
			}

			if(failure != null) {
				throw failure;
			}
		}

		/// <summary>
		/// For each known key, setting.o() selects a read, which returns the current value as text.
		/// Otherwise the value is stored and an empty string is returned. Unknown keys go to the
		/// base class.
		/// </summary>
		protected internal override string BA(My setting)
		{
			if ( setting.k("TimeCFormat") ) {
				if(setting.o()) {
					return timeFormat;
				}	
				timeFormat = setting.g();
			} else if( setting.k("TimeCQualifier")) {
				if(setting.o()) {
					return timeQualifier;
				}	
				timeQualifier = setting.g();
			} else if ( setting.k("LogFilename")) {
				if(setting.o()) {
					return og();
				}	
				n(setting.g());
			} else if( setting.k("ContentTypeInPayload")) {
				if(setting.o()) {
					return "" + contentTypeInPayload;
				}	
				contentTypeInPayload = setting.e();
			} else if( setting.k("VerifyHeaders")) {
				if(setting.o()) {
					return "" + pgp.a();
				}
				pgp.t(setting.e());
			} else if( setting.k("PGPProviderType")) {
				if(setting.o()) {
					return "" + pgp.o();
				}
				pgp.Y(setting.b());
			} else if( setting.k("ValidatePGPParams") ) {
				if(setting.o()) {
					return "" + pgp.M();
				}
				pgp.P(setting.e());
			} else if( setting.k("LogLevel")) {
				if(setting.o()) {
					return "" + oE();
				}	
				v(setting.b());
			} else {
				return base.BA(setting);
			}
			return "";
		}
		
		/// <summary>
		/// The message is forwarded to the event sink when one exists, and it is always appended to
		/// .log.
		/// </summary>
		public void iC(string message)
		{
			if (eventSink != null) eventSink.iC(message);
			chi.t(".log", message + Lq.tu);
		}

		public void BG(string source, string name, string[] values)
		{
			if (eventSink != null)
				eventSink.BG(source, name, values);
		}

		public void BU(string name, string value)
		{
			if (eventSink != null)
				eventSink.BU(name, value);
		}

		public void Bs(string source, string name, string value)
		{
			if (eventSink != null)
				eventSink.Bs(source, name, value);
		}

		public void BW(string message, int code)
		{
			if (eventSink != null)
				eventSink.BW(message, code);
		}

		public void Z(long amount, int first, int second, bool[] flags)
		{
			if (eventSink != null)
				eventSink.Z(amount, first, second, flags);
		}

		/// <summary>
		/// Log data reaches only owner.FireLog and is dropped when the parent was not an ONf.
		/// </summary>
		public void BZ(string logType, byte[] data)
		{
			if (owner != null) 
				owner.FireLog(logType, data);
		}
	}
}
