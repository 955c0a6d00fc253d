/*
 * Sends AS4 messages over HTTP and handles what comes back. SendFiles posts a user message,
 * ReceiveFiles posts a request built from J's m() and K() values, and SendReceipt posts a receipt
 * for J. All three follow the same path: build with j, post through PostRequest, release the
 * builder with pt, and, unless PostToFile is set, load the reply into csx and Af and process it.
 * PostRequest either sends the body to GetURL or writes it to the PostToFile path. cs reads and
 * writes the string settings, and the event overrides forward to the owning Iux when there is one.
 */
using System;
using System.IO;

namespace ibe160C {
	sealed class  As4ClientEngine : As4EngineBase {
		/// <summary>
		/// Set only when the constructor's component is an Iux. While it is null, each forwarding
		/// override below does only its base work, if it has any.
		/// </summary>
		private Iux owner = null;
		/// <summary>
		/// Set through the PostToFile setting. Whenever Pb.Dp is false for it, PostRequest writes
		/// the request here instead of posting it, and the three public methods skip reading a
		/// reply.
		/// </summary>
		private string postToFile = null;
		private bool includeHeaders = (true);
		/// <summary>
		/// Filled by PostRequest from i("POST") on every post. The MessageHeaders setting can read
		/// it but cannot write it.
		/// </summary>
		private string messageHeaders = null;
		/// <summary>
		/// Assigning this through cs reads a stored reply from the file at once and processes it.
		/// </summary>
		private string responseFile = null;
		/// <summary>
		/// Used as the header text of a ResponseFile reply. Set it before ResponseFile if the file
		/// holds only a body.
		/// </summary>
		private string responseHeaders = null;
		
		public As4ClientEngine(object component, object state) : base("AS4Client", component, state) {
			if (component is Iux) {
				this.owner = (Iux) component;
			}
		}
		
		protected internal override Ivn cO(XmlDocumentReader message, XmlElementNode options, int index, int flags) {
			// The base result is kept in J as well as returned, so SendReceipt and ReceiveFiles
			// later read their references from it.
			this.J = base.cO(message, options, index, flags);
			return this.J;
		}
		
		public void  SendFiles() {
			this.sK();
			IEK builder;
			// The URL is checked before anything is built. A failure is logged and thrown as error
			// 1211.
			if (ibe160C.Pb.Dp(this.GetURL())) {
				this.m(0, "URL is required.");
				throw new EdiEngineException(1211, "URL is required.");
			}
			Nm = "";
			this.J.F();
			base.M = 0;
			// The message is built from csg with empty references. The flags (false, true) differ
			// from ReceiveFiles (true, false) and SendReceipt (false, false).
			builder = this.j(this.csg, "", "", false, true);
			try {
				this.PostRequest(builder);
				try {
					// This runs after the post. A failure in pL or SetOriginalSOAPMessage becomes
					// error 1206, and the finally still releases the builder.
					this.SetOriginalSOAPMessage(builder.pL());
				}
				catch (System.Exception) {
					this.m(0, "Could not build user message.");
					throw new EdiEngineException(1206, "Could not build user message.");
				}
			}
			finally {
				if (builder != null) {
					builder.pt();
				}
			}
			if (this.PostsToFile()) {
			}
			else {
				// M was set to 0 before the post, so so() runs only if sp or the reply processing
				// sets M to 1.
				this.csx = new MemoryInputStream(this.jA());
				this.Af(this.jn());
				this.sp();
				if (base.M == 1) {
					this.so();
				}
				this.An(GetOriginalSOAPMessageId());
				this.AC(this.csq);
			}
		}
		
		public void  ReceiveFiles() {
			this.sK();
			IEK builder;
			// When J is the same object as csq, F runs on it before its values are read.
			if (this.J == this.csq) {
				this.J.F();
			}
			// If J is null, empty strings are passed for both references.
			builder = this.j("", this.J == null ? "" : this.J.m(), this.J == null ? "" : this.J.K(), true, false);
			try {
				this.PostRequest(builder);
			}
			finally {
				if (builder != null) {
					builder.pt();
				}
			}
			base.M = 0;
			if (this.PostsToFile()) {
			}
			else {
				this.csx = new MemoryInputStream(this.jA());
				this.Af(this.jn());
				this.ProcessResponse();
			}
		}
		
		/// <summary>
		/// Shared by ReceiveFiles and the ResponseFile setting. Unlike SendFiles and SendReceipt,
		/// it calls so() without checking M.
		/// </summary>
		private void  ProcessResponse() {
			this.sp();
			this.so();
			this.An(CB());
		}
		
		public void  SendReceipt() {
			this.sK();
			IEK builder;
			// A receipt needs J, so a missing J fails with error 705 before anything is built.
			if (this.J == null) {
				throw new EdiEngineException(705, "There is no receipt to send.");
			}
			builder = this.j("", this.J.m(), this.J.K(), false, false);
			try {
				this.PostRequest(builder);
			}
			finally {
				if (builder != null) {
					builder.pt();
				}
			}
			base.M = 0;
			if (this.PostsToFile()) {
			}
			else {
				this.csx = new MemoryInputStream(this.jA());
				this.Af(this.jn());
				this.sp();
				if (base.M == 1) {
					this.so();
				}
				// t is passed here, where SendFiles passes the original message id.
				this.An(this.t);
			}
		}
		
		private bool PostsToFile() {
			return !ibe160C.Pb.Dp(this.postToFile);
		}
		
		/// <summary>
		/// Headers are written into a TextValue and passed to km. The POST header text from i is
		/// then stored and given back to the builder before the body is made. When jm() is true the
		/// body comes from Vk; otherwise the builder writes into an IEr made from Nf, and its d()
		/// supplies the body. Any failure is logged together with jn and Pb.Dm of jA, then thrown
		/// as error 1212. The IEr is released in every case.
		/// </summary>
		private void  PostRequest(IEK builder) {
			TextValue headers = new TextValue();
			IEr output = null;
			EngineStream body;
			string error;
			try {
				builder.SS(headers);
				this.km(headers.x());
				this.messageHeaders = this.i("POST");
				builder.fq(this.messageHeaders);
				body = null;
				if (this.jm()) {
					body = builder.Vk();
				}
				else {
					output = new IEr(this.Nf, "");
					builder.fc(output.T());
					builder.Vh();
					output.K();
					body = output.d();
				}
				if (!this.PostsToFile()) {
					this.A(body);
				}
				else {
					// The file receives the header text from n("POST"), the IncludeHeaders flag,
					// the body and jj.
					Iul.b(Pb.DS(((HttpClientBase)(this)).n("POST")), this.includeHeaders, body, this.jj(), this.postToFile);
				}
				// With receiptReplyMode 1, the built message goes to Ah after the post or file
				// write.
				if (base.receiptReplyMode == 1) {
					this.Ah(builder.pL());
				}
				if (!this.PostsToFile()) {
					this.y(this.GetURL());
				}
			}
			catch (System.Exception ex) {
				error = "Unable to post request: " + EdiEngineException.G(ex);
				this.m(0, error);
				this.m(0, this.jn());
				this.m(0, ibe160C.Pb.Dm(this.jA()));
				throw new EdiEngineException(1212, error);
			}
			finally {
				if (output != null) 
					output.F();
			}
		}

		/// <summary>
		/// When r() is true each branch returns the current value; otherwise it stores the new one
		/// and returns an empty string. Names not handled here go to base.cs. A write to
		/// MessageHeaders is not handled here, so it also goes to base.cs.
		/// </summary>
		protected internal override string cs(qz setting) {
			EngineStream stream;
			string line;
			if (setting.w("AuthScheme")) {
				if (setting.r()) {
					return (this.jS() + "");
				}
				this.Pn(setting.m());
			}
			else if (setting.w("User")) {
				if (setting.r()) {
					return (this.jy() + "");
				}
				this.Pw(setting.j());
			}
			else if (setting.w("Password")) {
				if (setting.r()) {
					return (this.jq() + "");
				}
				this.Pi(setting.j());
			}
			else if (setting.w("PostToFile")) {
				if (setting.r()) {
					return this.postToFile;
				}
				this.postToFile = setting.j();
			}
			else if (setting.w("IncludeHeaders")) {
				if (setting.r()) {
					return ((includeHeaders) ? "True" : "False");
				}
				this.includeHeaders = setting.x();
			}
			else {
				if (setting.w("MessageHeaders") && setting.r()) {
					return this.messageHeaders;
				}
				if (setting.w("ResponseHeaders")) {
					if (setting.r()) {
						return this.responseHeaders;
					}
					this.responseHeaders = setting.j();
				}
				else if (setting.w("ResponseFile")) {
					if (setting.r()) {
						return this.responseFile;
					}
					// The stream is closed in the finally through EV, and an IOException while
					// closing is ignored. Any other failure is wrapped in an EdiEngineException.
					stream = null;
					this.responseFile = setting.j();
					try {
						try {
							stream = new FileInputStream(this.responseFile);
							if (ibe160C.Pb.Dp(this.responseHeaders)) {
								this.responseHeaders = "";
								// Lines are read with At until a blank line, or until EQ() is no
								// longer positive, and each kept line gets CRLF. For example, the
								// lines "A: 1", "B: 2", blank, body give "A: 1\r\nB: 2\r\n", and
								// the stream is left at the body.
								do {
									line = As4EngineBase.At(stream);
									if (line.Length > 0) {
										this.responseHeaders = (this.responseHeaders + line + "\r\n");
									}
									else {
										break;
									}
								} while ((stream.EQ() > 0));
							}
							this.Af(this.responseHeaders);
							// The same stream, now past its headers, becomes csx, so
							// ProcessResponse reads only the body.
							this.csx = stream;
							this.ProcessResponse();
						}
						catch (System.Exception ex) {
							throw new EdiEngineException(ex);
						}
					}
					finally {
						if (stream != null) {
							try {
								stream.EV();
							}
							catch (System.IO.IOException) {
							}
						}
					}
				}
				else {
					return base.cs(setting);
				}
			}
			return "";
		}

		protected internal override void  QX() {
			base.QX();
		}

		protected internal override void  Eh() {
			base.Eh();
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
		/// <summary>
		/// Unlike Eh, cc and cN, this and the overrides below only forward to the owner and call no
		/// base method.
		/// </summary>
		public override void k(int statusCode, string description) {
			if (this.owner != null) {
				this.owner.FireConnected(statusCode, description);
			}
		}
		public override void V(int statusCode, string description) {
			if (this.owner != null) {
				this.owner.FireDisconnected(statusCode, description);
			}
		}

		public  override void FireEndTransfer(int direction) {
			if (this.owner != null) {
				this.owner.FireEndTransfer(direction);
			}
		}

		public override void FireError(int errorCode, string description) {
			if (this.owner != null) {
				this.owner.FireError(errorCode, description);
			}
		}

		public override void FireHeader(string field, string value) {
			if (this.owner != null) {
				this.owner.FireHeader(field, value);
			}
		}

		public override void c(string name, string value, string expires, string domain, string path, bool secure) {
			if (this.owner != null) {
				this.owner.FireSetCookie(name, value, expires, domain, path, secure);
			}
		}

		public override void FireStartTransfer(int direction) {
			if (this.owner != null) {
				this.owner.FireStartTransfer(direction);
			}
		}

		public  override void FireTransfer(int direction, long bytesTransferred, int percentDone, byte[] text) {
			if (this.owner != null) {
				this.owner.FireTransfer(direction, bytesTransferred, percentDone, text);
			}
		}
	}
}
