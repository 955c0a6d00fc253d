/*
 * Builds an outgoing RNIF message and posts it over HTTP through HttpClientBase, or hands it to
 * Iul.b for a file when PostToFile is set. message holds the outgoing content and response holds
 * the reply. The RequireEncryption, RequireSignature and AllowDifferentContentType settings apply
 * to response only. Post picks the signing certificate, adds the version-specific headers, builds
 * the request and sends it; for RNIF 2.0 it then feeds the reply into response. Transport events
 * from the base class are forwarded to owner when the host is an IJf.
 */
using System;

namespace ibe160C {
	internal sealed class RnifSenderEngine : HttpClientBase {
		/// <summary>
		/// 0 sends x-RN-Response-Type "sync" and 1 sends "async". SetResponseType keeps the value
		/// in that range, and only RNIF 2.0 posts use it.
		/// </summary>
		private int responseType = 0;

		/// <summary>
		/// 0 is RNIF 1.1 and 1 is 2.0. SetRNIFVersion also passes the value to message, so the two
		/// agree.
		/// </summary>
		private int rnifVersion = 1;

		private IJf owner = null;

		/// <summary>
		/// Parallel lists: the header at index i in headerNames has its value at index i in
		/// headerValues. Only SetRequestHeader adds to them, and neither ca nor Post clears them,
		/// so headers carry over to later posts.
		/// </summary>
		private EngineArrayList headerNames = new EngineArrayList();

		private EngineArrayList headerValues = new EngineArrayList();

		private IEP message = null;

		private IEP response = null;

		/// <summary>
		/// Only null or a value passing pb() can be stored here; see SetCertificate.
		/// </summary>
		private CertificateObject certificate = null;

		private CertificateObject signerCert = null;

		private CertificateObject responseCert = null;

		/// <summary>
		/// When true, Post signs with signerCert. When false, it uses certificate, which is also the
		/// reply's decryption certificate.
		/// </summary>
		private bool useSignerCert = true;

		/// <summary>
		/// Null or empty means post over HTTP. Any other value makes Post write the request to this
		/// path instead of sending it.
		/// </summary>
		private string postToFile = null;

		/// <summary>
		/// Passed to Iul.b when posting to a file. ca sets it back to true.
		/// </summary>
		private bool includeHeaders = true;

		public RnifSenderEngine(object host, object settings): base(host, settings) {
			message = new IEP(settings);
			response = new IEP(settings);
			// Runs the same reset as ca. A EdiEngineException thrown during construction is ignored, so the object
			// is still created.
			try
			{
				ca();
			}
			catch (EdiEngineException)
			{
			}

			// owner stays null for any other host, and every event forwarder below then does
			// nothing.
			if (host is IJf) {
				owner = (IJf)host;
			}
		}

		/// <summary>
		/// The getters from here to GetPartnerURL read message. The exceptions are GetResponseType,
		/// GetRNIFVersion, GetCertificate, GetReceiptSignerCert and GetSignerCert, which return
		/// fields of this object.
		/// </summary>
		public EngineArrayList GetAttachments() {
			return message.T();
		}

		public string GetServiceContent() {
			return message.q();
		}

		public int GetEncryptionType() {
			return message.x();
		}

		public int GetResponseType() {
			return responseType;
		}

		public int GetRNIFVersion() {
			return rnifVersion;
		}

		public string GetEncryptionAlgorithm() {
			return message.v();
		}

		public CertificateObject GetCertificate() {
			return certificate;
		}

		public CertificateObject GetRecipientCert() {
			return message.K();
		}

		public CertificateObject GetReceiptSignerCert() {
			return responseCert;
		}

		public CertificateObject GetSignerCert() {
			return signerCert;
		}

		public string GetSignatureAlgorithm() {
			return ContentEncryptionAlgorithms.H(message.l());
		}

		public string GetPreambleHeaderXML() {
			return message.qT();
		}

		public string GetStandardName() {
			return message.qq();
		}

		public string GetStandardVersion() {
			return message.qO();
		}

		public string GetDeliveryHeaderXML() {
			return message.qc();
		}

		public string GetMessageDateTime() {
			return message.qx();
		}

		public string GetMessageReceiverId() {
			return message.qs();
		}

		public string GetMessageReceiverLocation() {
			return message.qd();
		}

		public string GetMessageSenderId() {
			return message.qF();
		}

		public string GetMessageSenderLocation() {
			return message.qi();
		}

		public string GetMessageTrackingId() {
			return message.qu();
		}

		public bool IsSecureTransportRequired() {
			return message.qv();
		}

		public string GetServiceHeaderXML() {
			return message.qW();
		}

		public string GetBusinessActivity() {
			return message.qB();
		}

		public bool IsActionMessage() {
			return message.qK();
		}

		public string GetActionCode() {
			return message.qA();
		}

		public string GetActionMessageStandardName() {
			return message.qJ();
		}

		public string GetActionMessageStandardVersion() {
			return message.qY();
		}

		public bool IsSignalMessage() {
			return message.qn();
		}

		public string GetSignalCode() {
			return message.qM();
		}

		public string GetSignalVersion() {
			return message.ql();
		}

		public string GetFromRole() {
			return message.qr();
		}

		public string GetFromService() {
			return message.qZ();
		}

		public bool IsReplyMessage() {
			return message.OT();
		}

		public string GetOriginalActionCode() {
			return message.Oq();
		}

		public string GetOriginalMessageStandardName() {
			return message.Ox();
		}

		public string GetOriginalMessageStandardVersion() {
			return message.OP();
		}

		public string GetOriginalMessageTrackingId() {
			return message.OH();
		}

		public string GetToRole() {
			return message.Od();
		}

		public string GetToService() {
			return message.OF();
		}

		public int GetGlobalUsageCode() {
			return message.Oi();
		}

		public string GetPartnerPIPBindingId() {
			return message.Ov();
		}

		public string GetPIPCode() {
			return message.OK();
		}

		public string GetPIPInstanceId() {
			return message.OA();
		}

		public string GetPIPVersion() {
			return message.On();
		}

		public EngineArrayList GetQOSSpecifications() {
			return message.Or();
		}

		public bool IsPartnerKnown() {
			return message.OZ();
		}

		public string GetPartnerId() {
			return message.cT();
		}

		public string GetPartnerLocation() {
			return message.cq();
		}

		public string GetPartnerURL() {
			return message.cx();
		}

		public void SetServiceContent(string value) {
			message.P(value);
		}

		public void SetEncryptionType(int value) {
			message.S(value);
		}

		public void SetResponseType(int value) {
			// Accepts only 0 or 1. A negative value fails the first test and 2 fails value < 2;
			// both throw 3004 and leave responseType unchanged.
			if (!(value < 0 ? false : value < 2)) {
				throw new EdiEngineException(3004, "Invalid response type value.");
			}
			responseType = value;
		}

		public void SetRNIFVersion(int value) {
			if (!(value < 0 ? false : value < 2)) {
				throw new EdiEngineException(3004, "Invalid RNIF version value.");
			}
			// The field and message are updated together, so Post's version choice and message's
			// own version stay in step.
			rnifVersion = value;
			message.v(value);
		}

		public void SetEncryptionAlgorithm(string value) {
			message.o(value);
		}

		public void SetCertificate(CertificateObject value) {
			// Null clears the certificate. A non-null value for which pb() is false throws 223 and
			// leaves the old certificate in place.
			if (!(value == null ? true : value.pb())) {
				throw new EdiEngineException(223, "Certificate must have a private key.");
			}
			certificate = value;
		}

		public void SetRecipientCert(CertificateObject value) {
			message.H(value);
		}

		public void SetReceiptSignerCert(CertificateObject value) {
			responseCert = value;
		}

		public void SetSignerCert(CertificateObject value) {
			// The same rule as SetCertificate: null is accepted, and a non-null value must pass
			// pb().
			if (!(value == null ? true : value.pb())) {
				throw new EdiEngineException(223, "SignerCert must have a private key.");
			}
			signerCert = value;
		}

		/// <summary>
		/// The name passes through Iul.T before message stores it. GetSignatureAlgorithm reads it
		/// back through ContentEncryptionAlgorithms.H.
		/// </summary>
		public void SetSignatureAlgorithm(string value) {
			message.F(Iul.T(value));
		}

		public void SetPreambleHeaderXML(string value) {
			message.w(value);
		}

		public void SetStandardName(string value) {
			message.j(value);
		}

		public void SetStandardVersion(string value) {
			message.r(value);
		}

		public void SetDeliveryHeaderXML(string value) {
			message.kT(value);
		}

		public void SetMessageDateTime(string value) {
			message.kl(value);
		}

		public void SetMessageReceiverId(string value) {
			message.km(value);
		}

		public void SetMessageReceiverLocation(string value) {
			message.ko(value);
		}

		public void SetMessageSenderId(string value) {
			message.kH(value);
		}

		public void SetMessageSenderLocation(string value) {
			message.ki(value);
		}

		public void SetMessageTrackingId(string value) {
			message.kF(value);
		}

		public void SetSecureTransportRequired(bool value) {
			message.kw(value);
		}

		public void SetServiceHeaderXML(string value) {
			message.kj(value);
		}

		public void SetBusinessActivity(string value) {
			message.Tu(value);
		}

		public void SetActionMessage(bool value) {
			message.kr(value);
		}

		public void SetActionCode(string value) {
			message.Ta(value);
		}

		public void SetActionMessageStandardName(string value) {
			message.Tk(value);
		}

		public void SetActionMessageStandardVersion(string value) {
			message.TT(value);
		}

		public void SetSignalMessage(bool value) {
			message.TG(value);
		}

		public void SetSignalCode(string value) {
			message.Tv(value);
		}

		public void SetSignalVersion(string value) {
			message.TB(value);
		}

		public void SetFromRole(string value) {
			message.Tl(value);
		}

		public void SetFromService(string value) {
			message.TE(value);
		}

		public void SetReplyMessage(bool value) {
			message.Tm(value);
		}

		public void SetOriginalActionCode(string value) {
			message.Tc(value);
		}

		public void SetOriginalMessageStandardName(string value) {
			message.Tx(value);
		}

		public void SetOriginalMessageStandardVersion(string value) {
			message.TP(value);
		}

		public void SetOriginalMessageTrackingId(string value) {
			message.TS(value);
		}

		public void SetToRole(string value) {
			message.To(value);
		}

		public void SetToService(string value) {
			message.TD(value);
		}

		public void SetGlobalUsageCode(int value) {
			message.TY(value);
		}

		public void SetPartnerPIPBindingId(string value) {
			message.TH(value);
		}

		public void SetPIPCode(string value) {
			message.Tn(value);
		}

		public void SetPIPInstanceId(string value) {
			message.Ti(value);
		}

		public void SetPIPVersion(string value) {
			message.TF(value);
		}

		public void SetPartnerKnown(bool value) {
			message.Tj(value);
		}

		public void SetPartnerId(string value) {
			message.Tr(value);
		}

		public void SetPartnerLocation(string value) {
			message.TQ(value);
		}

		public void SetPartnerURL(string value) {
			message.Tz(value);
		}

		/// <summary>
		/// When config.r() is true, a branch returns the current value as text; otherwise it stores
		/// the config value and returns empty. MessageDigest and HTTPStatusLine are matched only
		/// with config.r(), so writes to them fall to base.cs. PrependMessageWithCRLF is handed
		/// whole to message.cs for both reads and writes.
		/// </summary>
		protected internal override string cs(qz config) {
			if (config.w("MessageDigest") && config.r()) {
				return Pb.Dj(message.Z());
			}
			else if (config.w("PrependMessageWithCRLF")) {
				return message.cs(config);
			}
			else if (config.w("HTTPStatusLine") && config.r()) {
				return jp();
			}
			else if (config.w("ContentIdWithBrackets")) {
				if (config.r()) {
				return "" + message.P();
			}
				// The value is set on both objects so the reply is handled with the same bracket
				// setting as the request. A read reports message's value.
				message.T(config.x());
				response.T(config.x());
			}
			else if (config.w("IncludePrologueAndDTD")) {
				if (config.r()) {
				return "" + message.H();
			}
				message.G(config.x());
			}
			else if (config.w("FreeFormTextAttribute")) {
				if (config.r()) {
				return "" + message.cd();
			}
				message.ua(config.U());
			}
			else if (config.w("RequestHeaders")) {
				if (config.r()) {
				return message.cH();
			}
			}
			else if (config.w("RequestBody")) {
				if (config.r()) {
				return Pb.Dj(message.cP());
			}
			}
			else if (config.w("AuthScheme")) {
				if (config.r()) {
				return "" + jS();
			}
				// AuthScheme, Password and User map to base class members, not to message.
				Pn(config.m());
			}
			else if (config.w("Password")) {
				if (config.r()) {
				return jq();
			}
				Pi(config.U());
			}
			else if (config.w("User")) {
				if (config.r()) {
				return jy();
			}
				Pw(config.U());
			}
			else if (config.w("ApplyBase64Encoding")) {
				if (config.r()) {
				return "" + message.r();
			}
				message.x(config.x());
			}
			else if (config.w("GlobalProcessCode")) {
				if (config.r()) {
				return message.Ol();
			}
				message.Tw(config.U());
			}
			else if (config.w("FromPartnerClassificationCode")) {
				if (config.r()) {
				return message.qE();
			}
				message.kn(config.U());
			}
			else if (config.w("ToPartnerClassificationCode")) {
				if (config.r()) {
				return message.qP();
			}
				message.kx(config.U());
			}
			else if (config.w("TransactionCode")) {
				if (config.r()) {
				return message.qg();
			}
				message.kP(config.U());
			}
			else if (config.w("TransactionId")) {
				if (config.r()) {
				return message.qH();
			}
				message.kS(config.U());
			}
			else if (config.w("AllowDifferentContentType")) {
				// This setting, RequireEncryption and RequireSignature change only response, the
				// reply object.
				if (config.r()) {
				return "" + response.cF();
			}
				response.uk(config.x());
			}
			else if (config.w("UseSignerCert")) {
				if (config.r()) {
				return "" + useSignerCert;
			}
				useSignerCert = config.x();
			}
			else if (config.w("RequireEncryption")) {
				if (config.r()) {
				return "" + response.F();
			}
				response.l(config.x());
			}
			else if (config.w("RequireSignature")) {
				if (config.r()) {
				return "" + response.i();
			}
				response.m(config.x());
			}
			else if (config.w("PostToFile")) {
				if (config.r()) {
				// May return null, which is both the initial value and the value ca restores.
				return postToFile;
			}
				postToFile = config.j();
			}
			else if (config.w("IncludeHeaders")) {
				if (config.r()) {
				return includeHeaders ? "True" : "False";
			}
				includeHeaders = config.x();
			}
			else  {
				return base.cs(config);
			}
			return "";
		}

		/// <summary>
		/// Adds a header or replaces the value of an existing one. Name matching follows
		/// EngineArrayList.IndexOf. Order of first insertion is kept.
		/// </summary>
		public void SetRequestHeader(string name, string value) {
			int index = headerNames.IndexOf(name);
			if (index == -1)
			{
				headerNames.Add(name);
				headerValues.Add(value);
			}
			else
			{
				headerValues.x(value, index);
			}

		}

		/// <summary>
		/// Writes one "Name: value\r\n" line per stored header, in insertion order. For example,
		/// x-RN-Version with RosettaNet/V02.00 becomes "x-RN-Version: RosettaNet/V02.00\r\n".
		/// </summary>
		private string FormatHeaders() {
			TextBuilder builder = new TextBuilder();
			for (int i = 0; i < headerNames.j(); i++)
			{
				builder.hg(headerNames.q(i) + ": " + headerValues.q(i) + "\r\n");
			}

			return builder.H();
		}

		public void Post() {
			// The signing certificate is chosen at post time, so a UseSignerCert change made
			// before Post takes effect. A null choice is passed on as null.
			message.n(useSignerCert ? signerCert : certificate);
			// RNIF 1.1 carries its version in the string given to Pa. RNIF 2.0 uses the two x-RN
			// headers, which SetRequestHeader replaces on repeated posts instead of adding them
			// twice.
			if (rnifVersion == 0)
			{
				Pa("application/x-rosettanet-agent; version=1.0");
			}
			else
			{
				SetRequestHeader("x-RN-Version", "RosettaNet/V02.00");
				SetRequestHeader("x-RN-Response-Type", (responseType == 0) ? "sync" : "async");
			}

			message.cl();
			// The text passed to km starts with the FormatHeaders output and ends with
			// message.cH(); Pj receives message.cP().
			km(FormatHeaders() + message.cH());
			Pj(message.cP());
			response.xT();
			// When posting to a file, nothing is sent and nothing is fed into response.
			if (!PostsToFile()) {
				base.y(GetURL());
				// Only RNIF 2.0 replies are parsed. For 1.1 the transport response is left to the
				// caller through GetReplyHeaders and GetReplyDataB.
				if (!(rnifVersion != 1)) {
					response.kv(jn());
					response.kG(jA());
					response.n(certificate);
					// The reply is checked against responseCert if one is set. Otherwise it falls
					// back to the certificate read through GetRecipientCert().
					if (responseCert != null) {
						response.i(responseCert);
					}
					else  {
						response.i(GetRecipientCert());
					}
					try {
						// Only a synchronous reply (responseType 0) goes through cr; an async post
						// calls uG(false) and stops there. Any EdiEngineException from this step
						// is rethrown with "Unable to parse response: " before its text.
						if (responseType == 0) {
							response.uG(true);
							response.cr();
						}
						else  {
							response.uG(false);
						}
					}
					catch (EdiEngineException ex) {
						throw new EdiEngineException(ex, "Unable to parse response: " + ex.w());
					}
				}
			}
			else {
				Iul.b(Pb.DS(base.n("POST")), includeHeaders, (EngineStream)null, jj(), postToFile);
			}
		}

		public string GetReplyHeaders() {
			return jn();
		}

		public byte[] GetReplyDataB() {
			return jA();
		}

		/// <summary>
		/// Resets only message, postToFile and includeHeaders. response, the certificates, the
		/// version, the response type and the custom headers keep their values.
		/// </summary>
		public override void ca() {
			message.xT();
			postToFile = null;
			includeHeaders = true;
		}

		/// <summary>
		/// True when Pb.Dp(postToFile) is false; Post uses it to choose between sending and writing
		/// to the file.
		/// </summary>
		private bool PostsToFile() {
			return !Pb.Dp(postToFile);
		}

		/// <summary>
		/// Each override from here forwards a base class event to owner and does nothing when owner
		/// is null.
		/// </summary>
		public override void k(int code, string description) {
			if (owner != null) {
				owner.FireConnected(code, description);
			}
		}

		public override void V(int code, string description) {
			if (owner != null) {
				owner.FireDisconnected(code, description);
			}
		}

		public override void t(string location, bool[] accept) {
			if (owner != null) {
				owner.FireRedirect(location, accept);
			}
		}

		/// <summary>
		/// The cookie event is forwarded only when owner is set and adc is null; while adc is set,
		/// cookies are not reported to owner.
		/// </summary>
		public override void c(string name, string value, string expires, string domain, string path, bool secure) {
			if (!(owner == null ? true : !(adc == null))) {
				owner.FireSetCookie(name, value, expires, domain, path, secure);
			}
		}

		public override void FireTransfer(int direction, long bytesTransferred, int percentDone, byte[] text) {
			if (owner != null) {
				owner.FireTransfer(direction, bytesTransferred, percentDone, text);
			}
		}

		public override void FireSSLStatus(string text) {
			if (owner != null) owner.FireSSLStatus(text);
		}

		public override void FireSSLServerAuthentication(byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept) {
			if (owner != null) owner.FireSSLServerAuthentication(certEncoded, certSubject, certIssuer, status, accept);
		}

		public override void FireError(int code, string description) {
			if (owner != null) {
				owner.FireError(code, description);
			}
		}

	}

}
