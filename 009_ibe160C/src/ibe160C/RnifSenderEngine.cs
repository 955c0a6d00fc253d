using System;

namespace ibe160C {
	/// <summary>
	/// Sending side: builds, signs and encrypts an outgoing message, posts it over HTTP or writes
	/// it to a file, and for RNIF 2.0 parses the reply.
	/// </summary>
	internal sealed class RnifSenderEngine : Cb {
		/// <summary>
		/// 0 means "sync" and 1 means "async". P only accepts 0 or 1.
		/// </summary>
		private int responseType = 0;

		/// <summary>
		/// 0 stands for RNIF 1.1 and 1 for 2.0. The value is also pushed into message by d.
		/// </summary>
		private int rnifVersion = 1;

		private IJf owner = null;

		/// <summary>
		/// Extra headers, kept in two parallel lists that share one index. Names are unique, and
		/// setting an existing name again replaces its value in place.
		/// </summary>
		private CI headerNames = new CI();

		private CI headerValues = new CI();

		private IEP message = null;

		/// <summary>
		/// A separate message object for the partner's reply. It has its own encryption and
		/// signature requirements, set through cs.
		/// </summary>
		private IEP response = null;

		private nq certificate = null;

		private nq signerCert = null;

		private nq responseCert = null;

		/// <summary>
		/// When true, sg signs with signerCert. When false, it uses certificate, which is also the
		/// reply's decryption certificate.
		/// </summary>
		private bool useSignerCert = true;

		/// <summary>
		/// Null or empty means post over HTTP. Any other value makes sg write the request to this
		/// path instead of sending it.
		/// </summary>
		private string postToFile = null;

		private bool includeHeaders = true;

		public RnifSenderEngine(object host, object settings): base(host, settings) {
			message = new IEP(settings);
			response = new IEP(settings);
			// Runs the same reset as ca. A PA thrown during construction is ignored, so the object
			// is still created.
			try
			{
				ca();
			}
			catch (PA)
			{
			}

			if (host is IJf) {
				owner = (IJf)host;
			}
		}

		public CI x() {
			return message.T();
		}

		public string e() {
			return message.q();
		}

		public int C() {
			return message.x();
		}

		public int w() {
			return responseType;
		}

		public int F() {
			return rnifVersion;
		}

		public string y() {
			return message.v();
		}

		public nq v() {
			return certificate;
		}

		public nq r() {
			return message.K();
		}

		public nq q() {
			return responseCert;
		}

		public nq o() {
			return signerCert;
		}

		public string K() {
			return tK.H(message.l());
		}

		public string H() {
			return message.qT();
		}

		public string T() {
			return message.qq();
		}

		public string Z() {
			return message.qO();
		}

		public string ex() {
			return message.qc();
		}

		public string ee() {
			return message.qx();
		}

		public string es() {
			return message.qs();
		}

		public string eC() {
			return message.qd();
		}

		public string ew() {
			return message.qF();
		}

		public string eF() {
			return message.qi();
		}

		public string eL() {
			return message.qu();
		}

		public bool eM() {
			return message.qv();
		}

		public string eB() {
			return message.qW();
		}

		public string eN() {
			return message.qB();
		}

		public bool ey() {
			return message.qK();
		}

		public string eg() {
			return message.qA();
		}

		public string ev() {
			return message.qJ();
		}

		public string ea() {
			return message.qY();
		}

		public bool er() {
			return message.qn();
		}

		public string eu() {
			return message.qM();
		}

		public string eD() {
			return message.ql();
		}

		public string eq() {
			return message.qr();
		}

		public string ep() {
			return message.qZ();
		}

		public bool eI() {
			return message.OT();
		}

		public string eo() {
			return message.Oq();
		}

		public string eK() {
			return message.Ox();
		}

		public string eH() {
			return message.OP();
		}

		public string eT() {
			return message.OH();
		}

		public string eJ() {
			return message.Od();
		}

		public string eZ() {
			return message.OF();
		}

		public int sx() {
			return message.Oi();
		}

		public string se() {
			return message.Ov();
		}

		public string ss() {
			return message.OK();
		}

		public string sC() {
			return message.OA();
		}

		public string sw() {
			return message.On();
		}

		public CI sF() {
			return message.Or();
		}

		public bool sL() {
			return message.OZ();
		}

		public string sM() {
			return message.cT();
		}

		public string sB() {
			return message.cq();
		}

		public string sN() {
			return message.cx();
		}

		public void F(string value) {
			message.P(value);
		}

		public void G(int value) {
			message.S(value);
		}

		/// <summary>
		/// Only 0 (sync) and 1 (async) are accepted. Any other value raises error 3004 before the
		/// field is changed.
		/// </summary>
		public void P(int value) {
			if (!(value < 0 ? false : value < 2)) {
				throw new PA(3004, "Invalid response type value.");
			}
			responseType = value;
		}

		/// <summary>
		/// Accepts only 0 (1.1) or 1 (2.0). The value is stored here and in the message, so both
		/// stay in step.
		/// </summary>
		public void d(int value) {
			if (!(value < 0 ? false : value < 2)) {
				throw new PA(3004, "Invalid RNIF version value.");
			}
			rnifVersion = value;
			message.v(value);
		}

		public void m(string value) {
			message.o(value);
		}

		/// <summary>
		/// Null is allowed and clears the certificate. A non-null certificate must have a private
		/// key (error 223), because it is used to decrypt and possibly to sign.
		/// </summary>
		public void l(nq value) {
			if (!(value == null ? true : value.pb())) {
				throw new PA(223, "Certificate must have a private key.");
			}
			certificate = value;
		}

		public void H(nq value) {
			message.H(value);
		}

		public void w(nq value) {
			responseCert = value;
		}

		public void K(nq value) {
			if (!(value == null ? true : value.pb())) {
				throw new PA(223, "SignerCert must have a private key.");
			}
			signerCert = value;
		}

		/// <summary>
		/// The name is converted by Iul.T before it reaches the message.
		/// </summary>
		public void n(string value) {
			message.F(Iul.T(value));
		}

		public void x(string value) {
			message.w(value);
		}

		public void j(string value) {
			message.j(value);
		}

		public void i(string value) {
			message.r(value);
		}

		public void y(string value) {
			message.kT(value);
		}

		public void Z(string value) {
			message.kl(value);
		}

		public void GF(string value) {
			message.km(value);
		}

		public void GG(string value) {
			message.ko(value);
		}

		public void GP(string value) {
			message.kH(value);
		}

		public void GQ(string value) {
			message.ki(value);
		}

		public void Gd(string value) {
			message.kF(value);
		}

		public void GV(bool value) {
			message.kw(value);
		}

		public void Gm(string value) {
			message.kj(value);
		}

		public void Gl(string value) {
			message.Tu(value);
		}

		public void GH(bool value) {
			message.kr(value);
		}

		public void GB(string value) {
			message.Ta(value);
		}

		public void Gw(string value) {
			message.Tk(value);
		}

		public void Gt(string value) {
			message.TT(value);
		}

		public void Gu(bool value) {
			message.TG(value);
		}

		public void Gc(string value) {
			message.Tv(value);
		}

		public void GK(string value) {
			message.TB(value);
		}

		public void GE(string value) {
			message.Tl(value);
		}

		public void GR(string value) {
			message.TE(value);
		}

		public void Gs(bool value) {
			message.Tm(value);
		}

		public void Gn(string value) {
			message.Tc(value);
		}

		public void Gx(string value) {
			message.Tx(value);
		}

		public void Gj(string value) {
			message.TP(value);
		}

		public void Gi(string value) {
			message.TS(value);
		}

		public void Ga(string value) {
			message.To(value);
		}

		public void Gy(string value) {
			message.TD(value);
		}

		public void GO(int value) {
			message.TY(value);
		}

		public void GZ(string value) {
			message.TH(value);
		}

		public void PF(string value) {
			message.Tn(value);
		}

		public void PG(string value) {
			message.Ti(value);
		}

		public void PP(string value) {
			message.TF(value);
		}

		public void PQ(bool value) {
			message.Tj(value);
		}

		public void Pd(string value) {
			message.Tr(value);
		}

		public void PV(string value) {
			message.TQ(value);
		}

		public void Pm(string value) {
			message.Tz(value);
		}

		/// <summary>
		/// Same read/set convention as the receiving side. Settings about the reply
		/// (AllowDifferentContentType, RequireEncryption, RequireSignature) go to response, not
		/// message.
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
				return postToFile;
			}
				postToFile = config.j();
			}
			else if (config.w("IncludeHeaders")) {
				if (config.r()) {
				// The text is built by hand so the returned strings are always exactly "True" or
				// "False".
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
		/// CI.IndexOf. Order of first insertion is kept.
		/// </summary>
		public void d(string name, string value) {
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
		/// Produces one "Name: value\r\n" line per header, in insertion order. Example: ("a","1")
		/// gives "a: 1\r\n". No headers gives an empty string.
		/// </summary>
		private string FormatHeaders() {
			KI builder = new KI();
			for (int i = 0; i < headerNames.j(); i++)
			{
				builder.hg(headerNames.q(i) + ": " + headerValues.q(i) + "\r\n");
			}

			return builder.H();
		}

		/// <summary>
		/// Order matters. The signing certificate and the version headers are set before cl()
		/// builds the message. The built headers and body are handed to the base transport before
		/// the reply object is reset.
		/// </summary>
		public void sg() {
			message.n(useSignerCert ? signerCert : certificate);
			if (rnifVersion == 0)
			{
				// RNIF 1.1 marks its version through the content type. RNIF 2.0 uses x-RN headers,
				// which replace any value set earlier under the same names.
				Pa("application/x-rosettanet-agent; version=1.0");
			}
			else
			{
				d("x-RN-Version", "RosettaNet/V02.00");
				d("x-RN-Response-Type", (responseType == 0) ? "sync" : "async");
			}

			message.cl();
			// The custom headers come before the message's own headers.
			km(FormatHeaders() + message.cH());
			Pj(message.cP());
			// The reply is reset even when posting to a file, so no parsed data from an earlier
			// exchange remains.
			response.xT();
			if (!PostsToFile()) {
				base.y(n());
				// Only RNIF 2.0 replies are parsed. For 1.1 the transport response is left to the
				// caller through sv and sa.
				if (!(rnifVersion != 1)) {
					response.kv(jn());
					response.kG(jA());
					response.n(certificate);
					// The reply is checked against responseCert if one is set. Otherwise it falls
					// back to the certificate read through r().
					if (responseCert != null) {
						response.i(responseCert);
					}
					else  {
						response.i(r());
					}
					try {
						// A sync reply carries the business message and is parsed now. An async
						// reply is only acknowledged and is not parsed. A parse failure is wrapped
						// with its original text.
						if (responseType == 0) {
							response.uG(true);
							response.cr();
						}
						else  {
							response.uG(false);
						}
					}
					catch (PA ex) {
						throw new PA(ex, "Unable to parse response: " + ex.w());
					}
				}
			}
			else {
				Iul.b(Pb.DS(base.n("POST")), includeHeaders, (Cl)null, jj(), postToFile);
			}
		}

		public string sv() {
			return jn();
		}

		public byte[] sa() {
			return jA();
		}

		/// <summary>
		/// Clears the message and the file-output settings so the next send starts from a clean
		/// state. Headers and certificates are kept.
		/// </summary>
		public override void ca() {
			message.xT();
			postToFile = null;
			includeHeaders = true;
		}

		private bool PostsToFile() {
			return !Pb.Dp(postToFile);
		}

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
