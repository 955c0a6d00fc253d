/*
 * Reads one request, then answers it either with a bare "200 OK" or with a full built reply. j
 * loads the request stream and its headers, and Z runs j and then so. C acknowledges through U()
 * and raises M to 4 so that no second acknowledgement is sent. K builds the reply in SendResponse
 * and writes it through U(headers, body). Both writers choose their destination from
 * responseToFile and responseToString in the same order. Event overrides forward to the owning Iuh
 * when the component was one.
 */
using System;
using System.Text;
using System.IO;
using System.Web;

namespace ibe160C {
	/// <summary>
	/// Server side of the exchange. The request comes from RequestFile, a stream given to x(EngineStream), or
	/// the current HTTP request; the answer goes to responseToFile, to string properties, or to the
	/// HTTP response, tried in that order.
	/// </summary>
	sealed class  Ifz : As4EngineBase {
		/// <summary>
		/// Read and written only through the UsePrintWriter setting here.
		/// </summary>
		private bool usePrintWriter = (true);
		private string responseToFile = "";
		/// <summary>
		/// Setting this true through cs also calls b(2); setting it false does not undo that call.
		/// </summary>
		private bool responseToString = (false);
		private string responseHeaders = "";
		private string responseBody = "";
		private string requestFile = "";
		/// <summary>
		/// Captured at construction. Each use falls back to HttpContext.Current only when this
		/// field is null.
		/// </summary>
		private HttpContext httpContext = System.Web.HttpContext.Current;
		private Iuh owner = null;
		
		public Ifz(object component, object state) : base("AS4Server", component, state) {
			if (component is Iuh) {
				this.owner = (Iuh) component;
			}
		}
		
		/// <summary>
		/// Returns at once when M is 1 or more. The stream comes from RequestFile first, then from
		/// a csx already set (for example by x(stream)), then from the HTTP request. Headers are
		/// added only while csz.j() is not positive.
		/// </summary>
		public void  j() {
			HttpContext context;
			HttpRequest request;
			System.Exception error;
			System.Text.StringBuilder headerText;
			string line;
			System.Collections.Specialized.NameValueCollection headers;
			string name;
			string value;
			if (this.M >= 1) {
			}
			else {
				this.sK();
				this.m(1, "Reading request.");
				// csr records whether the stream came from RequestFile, which decides below
				// whether headers are read from the stream or from the HTTP request.
				this.csr = (false);
				if (!ibe160C.Pb.Dp(this.requestFile)) {
					try {
						// An open failure becomes error 751. A stream set earlier through x is
						// replaced.
						this.csx = new FileInputStream(this.requestFile);
						this.csr = (true);
					}
					catch (System.IO.IOException ex) {
						throw new EdiEngineException(751, EdiEngineException.G(ex));
					}
				}
				if (this.csx == null) {
					this.m(2, "Getting request stream from HTTP context.");
					context = this.httpContext;
					if (context == null) {
						context = HttpContext.Current;
					}
					if (context == null) {
						throw new EdiEngineException(704, "There is not a current HTTP Context.");
					}
					request = context.Request;
					if (request == null) {
						throw new EdiEngineException(704, "There is no valid HTTP session from which to read a request.");
					}
					this.m(1, "IP: " + request.UserHostAddress);
					try {
						// cta chooses between the raw InputStream and an Ifx wrapper; either
						// failure becomes error 703.
						if (this.cta) {
							this.csx = (EngineStream) request.InputStream;
						}
						else {
							this.csx = (EngineStream) (System.IO.Stream) new Ifx(request);
						}
					}
					catch (System.Exception ex) {
						error = ex;
						throw new EdiEngineException(error, 703, EdiEngineException.G(error));
					}
				}
				if (this.csz.j() <= 0) {
					if (this.csr) {
						headerText = new System.Text.StringBuilder();
						try {
							// Reads the header block up to the first blank line and passes it to
							// d. The stream is left at the body for sp.
							do {
								line = As4EngineBase.At(this.csx);
								if (line.Length > 0) {
									headerText.Append(line).Append("\r\n");
								}
								else {
									break;
								}
							} while ((this.csx.EQ() > 0));
						}
						catch (System.Exception ex) {
							error = ex;
							throw new EdiEngineException(error);
						}
						this.d(headerText.ToString());
					}
					else {
						try {
							this.m(2, "Reading request headers from HTTP context.");
							context = this.httpContext;
							if (context == null) {
								context = HttpContext.Current;
							}
							if (context == null) {
								throw new EdiEngineException(704, "There is not a current HTTP Context.");
							}
							request = context.Request;
							headers = request.Headers;
							string[] keys = headers.AllKeys;
							// Each header name is added once. NameValueCollection.Get joins
							// repeated values with commas.
							for (int i = 0; i < keys.Length; i++) {
								name = keys[i];
								value = headers.Get(name);
								this.csz.Add(new ibe160C.HeaderField(name, value));
							}
						}
						catch (System.Exception ex) {
							error = ex;
							throw new EdiEngineException(error, 703, EdiEngineException.G(error));
						}
					}
				}
				this.sp();
				this.m(1, "Finished reading request.");
			}
		}
		
		/// <summary>
		/// Does nothing when M is already 4 or more. Modes 2 and 1 differ only in the log line;
		/// other nonzero modes send without logging.
		/// </summary>
		public void  C() {
			if (this.M >= 4) {
				this.m(2, "Request was already acknowledged, no Ack will be sent.");
			}
			else {
				// With receiptReplyMode at 0 this returns without writing anything and without changing the
				// state.
				if (base.receiptReplyMode == 0) {
					return;
				}
				if (base.receiptReplyMode == 2) {
					this.m(1, "200 OK returned to client (no receipt requested).");
				}
				else if (base.receiptReplyMode == 1) {
					this.m(1, "200 OK returned to client.\r\nAsynchronous receipt to sender requested.");
				}
				try {
					this.U();
				}
				finally {
					// M becomes 4 and X.w() runs even when U() throws, so a failed acknowledgement
					// is not tried again by a later call.
					this.M = 4;
					this.X.w();
				}
			}
		}
		
		public void  n() {
			// Z reads the request only when M is below 2; AC on csq runs either way.
			if (this.M < 2) {
				this.Z();
			}
			this.AC(this.csq);
		}
		
		public void  x(EngineStream stream) {
			// Must be set before j reads the request, and a set RequestFile takes its place.
			this.csx = stream;
		}
		
		public EngineArrayList w() {
			// The list that j fills with request headers.
			return this.csz;
		}
		
		/// <summary>
		/// Boolean values come back as "True" or "False" through string concatenation.
		/// </summary>
		protected internal override string cs(qz setting) {
			if (setting.w("UsePrintWriter")) {
				if (setting.r()) {
					return ("" + this.usePrintWriter);
				}
				this.usePrintWriter = setting.x();
			}
			else if (setting.w("responseToFile")) {
				if (setting.r()) {
					return ("" + this.responseToFile);
				}
				this.responseToFile = setting.j();
			}
			else if (setting.w("responseToString")) {
				if (setting.r()) {
					return ("" + this.responseToString);
				}
				this.responseToString = setting.x();
				if (this.responseToString) {
					this.b(2);
				}
			}
			else if (setting.w("responseHeaders")) {
				if (setting.r()) {
					return ("" + this.responseHeaders);
				}
				this.responseHeaders = setting.j();
			}
			else if (setting.w("responseBody")) {
				if (setting.r()) {
					return ("" + this.responseBody);
				}
				this.responseBody = setting.j();
			}
			else if (setting.w("RequestFile")) {
				if (setting.r()) {
					return ("" + this.requestFile);
				}
				this.requestFile = setting.j();
			}
			else {
				return base.cs(setting);
			}
			return "";
		}
		
		/// <summary>
		/// M is read into wasPullRequest (true when M is 2) and reset to 0 before the reply is
		/// built. found is true when any item in csp has KR() true, and it is also passed to j as
		/// the last flag.
		/// </summary>
		private void  SendResponse() {
			Nm = "";
			bool wasPullRequest = (base.M == 2);
			base.M = 0;
			bool found = false;
			int i;
			IvE item;
			Ivu emptyError;
			string refToMessageId;
			string refContent;
			IEK builder;
			IEr output;
			if (this.csp != null) {
				for (i = 0; i < this.csp.j(); i++) {
					item = (IvE) this.csp.T(i);
					if (item.KR()) {
						found = true;
						break;
					}
				}
			}
			// The error is added only when all three hold. For example, sy() of 3 has bit 0 set
			// and qualifies, while 2 does not.
			if (wasPullRequest && !found && 1 == (1 & sy())) {
				emptyError = new Ivu("EBMS:0006", 0, "The MPC " + this.NQ + " is empty!", "EmptyMessagePartitionChannel");
				emptyError.n(this.CB());
				this.O.Add(emptyError);
			}
			refToMessageId = "";
			refContent = "";
			// The reply refers to the request only when receiptReplyMode is 0 and J exists and H() is false;
			// otherwise both references stay empty.
			if ((base.receiptReplyMode == 0 && this.J != null) && !this.J.H()) {
				refToMessageId = this.J.m();
				refContent = this.J.K();
			}
			builder = this.j(this.csf, refToMessageId, refContent, false, found);
			output = null;
			try {
				TextValue headers = new TextValue();
				builder.SS(headers);
				// The body always goes into an IEr here. The client side instead can take it
				// straight from Vk.
				output = new IEr(this.Nf, "");
				builder.fc(output.T());
				builder.Vh();
				output.K();
				if (base.receiptReplyMode == 1) {
					this.Ah(builder.pL());
				}
				this.U(headers.ToString(), output);
			}
			catch (System.Exception ex) {
				string message = "Could not send response: " + EdiEngineException.G(ex);
				this.m(0, message);
				throw new EdiEngineException(1206, message);
			}
			finally {
				if (builder != null) {
					builder.pt();
				}
				if (output != null) {
					output.F();
				}
			}
		}
		
		protected internal override void  QX() {
			base.QX();
			// After the base reset, csh and csi are cleared for the next exchange.
			this.csh = "";
			this.csi = "";
		}
		
		public override void Eh(string message, string logType) {
			base.Eh(message, logType);
			if (this.owner != null) {
				this.owner.FireLog(message, logType);
			}
		}
		
		public override void cc(string issuer, string serialNumber, string subjectKeyIdentifier, string encryptionAlgorithm) {
			if (this.owner != null) {
				this.owner.FireRecipientInfo(issuer, serialNumber, subjectKeyIdentifier, encryptionAlgorithm);
			}
			base.cc(issuer, serialNumber, subjectKeyIdentifier, encryptionAlgorithm);
		}
		
		public override void cN(string issuer, string serialNumber, string subjectKeyIdentifier) {
			if (this.owner != null) {
				this.owner.FireSignerCertInfo(issuer, serialNumber, subjectKeyIdentifier);
			}
			base.cN(issuer, serialNumber, subjectKeyIdentifier);
		}
		
		public override void FireError(int errorCode, string description) {
			if (this.owner != null) {
				this.owner.FireError(errorCode, description);
			}
		}
		
		public override void cE(string tokenType, string[] userInfo, string tokenData, bool[] accept) {
			if (this.owner != null) {
				this.owner.FireTokebribeMexation(tokenType, userInfo, tokenData, accept);
			}
		}
		
		public string A() {
			return this.sN();
		}
		
		/// <summary>
		/// j uses this for the header block read from a RequestFile stream.
		/// </summary>
		public void  d(string headers) {
			this.Af(headers);
		}
		
		public void  K() {
			try {
				this.SendResponse();
			}
			finally {
				// X.w() runs whether SendResponse succeeds or throws.
				this.X.w();
			}
		}
		
		/// <summary>
		/// Writes to responseToFile first, else to the string properties, else to the HTTP
		/// response. For HTTP, the header text is parsed by MimeHeaders, each field is added, and
		/// Content-Length is set from body.C().
		/// </summary>
		protected internal void  U(string headers, IEr body) {
			EdiEngineException failure = null;
			if (!ibe160C.Pb.Dp(this.responseToFile)) {
				ByteBuffer buffer = new ByteBuffer();
				try {
					body.x(buffer);
					Iul.F(headers, buffer.S(), this.responseToFile);
				}
				catch (System.Exception ex) {
					throw new EdiEngineException(ex);
				}
			}
			else if (this.responseToString) {
				// Both properties are replaced and can be read back through cs.
				this.responseHeaders = headers;
				ByteBuffer buffer = new ByteBuffer();
				try {
					body.x(buffer);
					this.responseBody = ibe160C.Pb.Dj(buffer.S());
				}
				catch (System.Exception ex) {
					throw new EdiEngineException(ex);
				}
			}
			else {
				HttpContext context = this.httpContext;
				if (context == null) {
					context = HttpContext.Current;
				}
				if (context == null) {
					throw new EdiEngineException(721, "There is no HTTP environment in which to send a response.");
				}
				HttpResponse response = context.Response;
				if (response == null) {
					throw new EdiEngineException(721, "There is no HTTP session in which to send a response.");
				}
				try {
					MimeHeaders parsedHeaders = new MimeHeaders();
					parsedHeaders.m(headers);
					parsedHeaders.K();
					int i;
					for (i = 0; i < parsedHeaders.x(); i++) {
						response.AddHeader(parsedHeaders.F(i), parsedHeaders.H(i));
					}
					response.AddHeader("Content-Length", ("" + body.C()));
					System.IO.Stream input = (System.IO.Stream) body.d();
					byte[] chunk = new byte[4096];
					try {
						// Copies until Read returns zero or less. For example, 10000 bytes arrive
						// as 4096, 4096 and 1808. When x() is 2 each chunk goes to response.Write
						// as Pb.F text; otherwise it is written as raw bytes.
						while (true) {
							int read = input.Read(chunk, 0, chunk.Length);
							if (read <= 0)
								break;
							if (this.x() == 2) {
								response.Write(ibe160C.Pb.F(chunk, 0, read));
							}
							else {
								response.OutputStream.Write(chunk, 0, read);
							}
						}
					}
					finally {
						// The input is closed even when a write fails.
						if (input != null) 
							input.Close();
					}
					response.Flush();
					try {
						// A failure to complete the request is only logged, because the body has
						// already been flushed.
						if (context.ApplicationInstance != null) {
							context.ApplicationInstance.CompleteRequest();
						}
					}
					catch (System.Exception closeError) {
						this.m(0, "Error in closing response: " + closeError.Message);
					}
				}
				catch (System.Exception ex) {
					this.m(0, EdiEngineException.G(ex));
					if (ex is EdiEngineException) {
						failure = (EdiEngineException) ex;
					}
					else {
						string message = "Cannot send response: " + EdiEngineException.G(ex);
						failure = new EdiEngineException(ex, 771, message);
					}
				}
				// Thrown after the catch so that both library and system errors leave as EdiEngineException; other
				// errors get code 771.
				if (failure != null) {
					throw failure;
				}
			}
		}
		
		/// <summary>
		/// Sends the fixed text "200 OK", 6 characters. In string mode responseHeaders becomes
		/// "Content-Length: 6". Over HTTP, when ctb is true the reply carries Content-Length 0 and
		/// no body; otherwise it carries Content-Length 6 and the text.
		/// </summary>
		protected internal void  U() {
			bool toFile = !ibe160C.Pb.Dp(this.responseToFile);
			string status = "200 OK";
			if (toFile) {
				// The file receives empty header text and Pb.Dy of the status.
				Iul.F("", ibe160C.Pb.Dy(status), this.responseToFile);
			}
			else if (this.responseToString) {
				this.responseHeaders = "Content-Length: " + status.Length;
				this.responseBody = status;
			}
			else {
				HttpContext context = this.httpContext;
				if (context == null) {
					context = HttpContext.Current;
				}
				if (context == null) {
					throw new EdiEngineException(721, "There is no HTTP environment in which to send a response.");
				}
				HttpResponse response = context.Response;
				if (response == null) {
					throw new EdiEngineException(721, "There is no HTTP session in which to send a response.");
				}
				try {
					response.StatusCode = (200);
					if (!this.ctb) {
						response.AddHeader("Content-Length", status.Length.ToString());
						response.Write(status);
					}
					else {
						response.AddHeader("Content-Length", "0");
					}
					response.Flush();
					try {
						if (context.ApplicationInstance != null) {
							context.ApplicationInstance.CompleteRequest();
						}
					}
					catch (System.Exception closeError) {
						this.m(0, "Error in closing response: " + closeError.Message);
					}
				}
				catch (System.Exception ex) {
					// Any failure here, including in Flush, becomes error 771.
					throw new EdiEngineException(771, EdiEngineException.G(ex));
				}
			}
		}
		
		public void  Z() {
			this.j();
			this.so();
		}
	}
}
