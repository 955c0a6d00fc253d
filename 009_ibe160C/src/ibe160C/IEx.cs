/*
 * Receives an RNIF message from an incoming HTTP request and can send an answer to it. The raw
 * body and headers are first stored in request through jc, ju, jE or jQ. FV, or FD (which first
 * passes the NormalizeCRLF flag to request), then works out the RNIF version and response type
 * from those headers and hands the headers and body to message. FH stores message.Z() as the
 * digest. FV and FH both throw 3001 while request.P() is false. Fl writes the reply either to the
 * ASP.NET response captured at construction or through Iul.F to responseFile, and FP calls
 * message.xT() and clears responseFile.
 */
using System;

namespace ibe160C {

	using System.Web;	

	internal sealed class IEx : Jt {
		/// <summary>
		/// 0 for sync and 1 for async, as FV reads them from x-RN-Response-Type. FV changes it only
		/// when rnifVersion is 1; otherwise it keeps its previous value, starting at 0.
		/// </summary>
		private int responseType = 0;

		/// <summary>
		/// 0 stands for RNIF 1.1 and 1 for 2.0, as FV maps the version headers. Fl refuses to run
		/// while it is 0.
		/// </summary>
		private int rnifVersion = 1;

		/// <summary>
		/// Status code that Fl puts on the HTTP reply. It is read and written through the
		/// HTTPStatusCode setting and defaults to 200.
		/// </summary>
		private int statusCode = 200;

		private HttpContextRequest request = null;

		/// <summary>
		/// Replaced by message.Z() in FH. The MessageDigest setting returns it through Pb.Dj.
		/// </summary>
		private byte[] messageDigest = um.X;

		private IJA owner = null;

		private IEP message = null;

		/// <summary>
		/// Only FD uses this flag, passing it to request.j before FV. Calling FV directly skips
		/// that step.
		/// </summary>
		private bool normalizeCRLF = false;

		/// <summary>
		/// 0 means FV detects the version from the headers, 1 forces RNIF 1.1 and 2 forces 2.0. Any
		/// other value makes FV throw 3004.
		/// </summary>
		private int expectedVersion = 0;

		/// <summary>
		/// When Pb.Dp(responseFile) is true, Fl answers over HTTP; otherwise Fl hands the reply to
		/// Iul.F with this path. FP sets it back to empty.
		/// </summary>
		private string responseFile = "";

		/// <summary>
		/// HttpContext.Current is read once, when the object is built. An instance made outside a
		/// request therefore holds null here, and Fl then throws 721 when answering over HTTP.
		/// </summary>
		private System.Web.HttpContext currentContext = System.Web.HttpContext.Current;

		/// <summary>
		/// host becomes owner only when it is an IJA; any other host is ignored.
		/// </summary>
		public IEx(object host, object settings): base(settings) {
			request = new HttpContextRequest();
			message = new IEP(settings);
			if (host is IJA) {
				owner = (IJA)host;
			}
		}

		/// <summary>
		/// From here to jf, each accessor forwards to message without checks. The exceptions are K
		/// and A, which return this object's own responseType and rnifVersion.
		/// </summary>
		public EngineArrayList b() {
			return message.T();
		}

		public string U() {
			return message.q();
		}

		public int F() {
			return message.x();
		}

		public int K() {
			return responseType;
		}

		public int A() {
			return rnifVersion;
		}

		public string j() {
			return message.v();
		}

		public CertificateObject m() {
			return message.n();
		}

		/// <summary>
		/// Reads pass through ContentEncryptionAlgorithms.H, while the SignatureAlgorithm setting
		/// writes the raw config value to message.F.
		/// </summary>
		public string i() {
			return ContentEncryptionAlgorithms.H(message.l());
		}

		public CertificateObject H() {
			return message.A();
		}

		public CertificateObject P() {
			return message.K();
		}

		public string l() {
			return message.qT();
		}

		public string r() {
			return message.qq();
		}

		public string G() {
			return message.qO();
		}

		public string T() {
			return message.qc();
		}

		public string o() {
			return message.qx();
		}

		public string x() {
			return message.qs();
		}

		public string w() {
			return message.qd();
		}

		public string Z() {
			return message.qF();
		}

		public string Ub() {
			return message.qi();
		}

		public string UU() {
			return message.qu();
		}

		public bool UF() {
			return message.qv();
		}

		public string UK() {
			return message.qB();
		}

		public string UA() {
			return message.qW();
		}

		public bool Uj() {
			return message.qK();
		}

		public string Um() {
			return message.qA();
		}

		public string Ui() {
			return message.qJ();
		}

		public string UV() {
			return message.qY();
		}

		public bool UH() {
			return message.qn();
		}

		public string UD() {
			return message.qM();
		}

		public string UP() {
			return message.ql();
		}

		public string Ul() {
			return message.qr();
		}

		public string Ur() {
			return message.qZ();
		}

		public bool UG() {
			return message.OT();
		}

		public string Us() {
			return message.Oq();
		}

		public string UY() {
			return message.Ox();
		}

		public string UQ() {
			return message.OP();
		}

		public string UT() {
			return message.OH();
		}

		public string Uo() {
			return message.Od();
		}

		public string Uc() {
			return message.OF();
		}

		public int UE() {
			return message.Oi();
		}

		public string Ux() {
			return message.Ov();
		}

		public string UN() {
			return message.OK();
		}

		public string Uw() {
			return message.OA();
		}

		public string UZ() {
			return message.On();
		}

		public EngineArrayList Fb() {
			return message.Or();
		}

		public bool FU() {
			return message.OZ();
		}

		public string FF() {
			return message.cT();
		}

		public string FK() {
			return message.cq();
		}

		public string FA() {
			return message.cx();
		}

		public void w(string value) {
			message.P(value);
		}

		public void j(int value) {
			message.S(value);
		}

		public void v(string value) {
			message.o(value);
		}

		public void P(CertificateObject value) {
			message.i(value);
		}

		public void b(CertificateObject value) {
			message.n(value);
		}

		public void G(CertificateObject value) {
			message.H(value);
		}

		public void T(string value) {
			message.w(value);
		}

		public void l(string value) {
			message.j(value);
		}

		public void d(string value) {
			message.r(value);
		}

		public void K(string value) {
			message.kT(value);
		}

		public void o(string value) {
			message.kl(value);
		}

		public void wX(string value) {
			message.km(value);
		}

		public void ww(string value) {
			message.ko(value);
		}

		public void wj(string value) {
			message.kH(value);
		}

		public void wv(string value) {
			message.ki(value);
		}

		public void wP(string value) {
			message.kF(value);
		}

		public void wb(bool value) {
			message.kw(value);
		}

		public void wf(string value) {
			message.kj(value);
		}

		public void wc(string value) {
			message.Tu(value);
		}

		public void wE(bool value) {
			message.kr(value);
		}

		public void wQ(string value) {
			message.Ta(value);
		}

		public void wu(string value) {
			message.Tk(value);
		}

		public void wG(string value) {
			message.TT(value);
		}

		public void wT(bool value) {
			message.TG(value);
		}

		public void wh(string value) {
			message.Tv(value);
		}

		public void wI(string value) {
			message.TB(value);
		}

		public void wl(string value) {
			message.Tl(value);
		}

		public void wN(string value) {
			message.TE(value);
		}

		public void wM(bool value) {
			message.Tm(value);
		}

		public void wa(string value) {
			message.Tc(value);
		}

		public void wY(string value) {
			message.Tx(value);
		}

		public void wd(string value) {
			message.TP(value);
		}

		public void ws(string value) {
			message.TS(value);
		}

		public void wK(string value) {
			message.To(value);
		}

		public void wo(string value) {
			message.TD(value);
		}

		public void wR(int value) {
			message.TY(value);
		}

		public void wz(string value) {
			message.TH(value);
		}

		public void jX(string value) {
			message.Tn(value);
		}

		public void jw(string value) {
			message.Ti(value);
		}

		public void jj(string value) {
			message.TF(value);
		}

		public void jv(bool value) {
			message.Tj(value);
		}

		public void jP(string value) {
			message.Tr(value);
		}

		public void jb(string value) {
			message.TQ(value);
		}

		public void jf(string value) {
			message.Tz(value);
		}

		/// <summary>
		/// jc through Fi work on request rather than message. FV later reads the headers and body
		/// back from request.
		/// </summary>
		public void jc(byte[] value) {
			request.C(value);
		}

		public byte[] Fj() {
			return request.i();
		}

		public void jE(EngineArrayList value) {
			request.n(value);
		}

		public EngineArrayList Fm() {
			return request.U();
		}

		/// <summary>
		/// Parses the header text into a fresh list with MimeHeaders.F, then replaces request's
		/// header list through jE.
		/// </summary>
		public void jQ(string value) {
			EngineArrayList items = new EngineArrayList();
			ibe160C.MimeHeaders.F(items, value);
			jE(items);
		}

		public string Fi() {
			return ibe160C.MimeHeaders.G(Fm());
		}

		/// <summary>
		/// When config.r() is true, a branch returns the current value as text; otherwise it stores
		/// the value from config and the method returns empty. TransferredHeaders and
		/// TransferredData have no store step, so writing them does nothing. MessageDigest is
		/// matched only together with config.r(), so a write to it falls through to base.cs, as do
		/// names no branch matches.
		/// </summary>
		protected internal override string cs(qz config) {
			if (config.w("AttachmentOutputPath")) {
				if (config.r()) {
				return message.cZ();
			}
				message.uv(config.U());
			}
			else if (config.w("MessageDigest") && config.r()) {
				return Pb.Dj(messageDigest);
			}
			else if (config.w("SignatureAlgorithm")) {
				if (config.r()) {
				return i();
			}
				message.F(config.U());
			}
			else if (config.w("NormalizeCRLF")) {
				if (config.r()) {
				return "" + normalizeCRLF;
			}
				normalizeCRLF = config.x();
			}
			else if (config.w("ContentIdWithBrackets")) {
				if (config.r()) {
				return "" + message.P();
			}
				message.T(config.x());
			}
			else if (config.w("IncludePrologueAndDTD")) {
				if (config.r()) {
				return "" + message.H();
			}
				message.G(config.x());
			}
			else if (config.w("TransferredHeaders")) {
				if (config.r()) {
				return request.m().ToString();
			}
			}
			else if (config.w("TransferredData")) {
				if (config.r()) {
				return Pb.Dj(request.i());
			}
			}
			else if (config.w("HTTPStatusCode")) {
				if (config.r()) {
				return "" + statusCode;
			}
				statusCode = config.m();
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
			else if (config.w("ExpectedVersion")) {
				if (config.r()) {
				return "" + expectedVersion;
			}
				expectedVersion = config.m();
			}
			else if (config.w("AllowDifferentContentType")) {
				if (config.r()) {
				return "" + message.cF();
			}
				message.uk(config.x());
			}
			else if (config.w("RequireEncryption")) {
				if (config.r()) {
				return "" + message.F();
			}
				message.l(config.x());
			}
			else if (config.w("RequireSignature")) {
				if (config.r()) {
				return "" + message.i();
			}
				message.m(config.x());
			}
			else if (config.w("responseToFile")) {
				if (config.r()) {
				return "" + responseFile;
			}
				responseFile = config.j();
			}
			else  {
				return base.cs(config);
			}
			return "";
		}

		/// <summary>
		/// Copies the whole stream in 4096-byte reads until input.k returns zero or less, then
		/// stores the collected bytes through jc. An IOException becomes EdiEngineException 751.
		/// </summary>
		public void ju(EngineStream input) {
			try
			{
				ByteBuffer buffer = new ByteBuffer();
				byte[] bytes = new byte[4096];
				int count = 0;
				while ((count = input.k(bytes, 0, bytes.Length)) > 0)
				{
					buffer.o(bytes, 0, count);
				}
				jc(buffer.S());
			}
			catch (System.IO.IOException ioe)
			{
				throw new EdiEngineException(751, EdiEngineException.G(ioe));
			}

		}

		public void FV() {
			if (!request.P()) {
				throw new EdiEngineException(3001, "Must read HTTP request first.");
			}

			message.xT();
			message.uB(request.d());
			HeaderStore headers = request.m();
			// With ExpectedVersion 0, the x-RN-Version header decides, compared exactly and
			// case-sensitively. For example, "RosettaNet/V02.00" gives rnifVersion 1,
			// "RosettaNet/V01.01" gives 0, and any other non-empty value throws 3004.
			if (expectedVersion == 0) {
				string version = headers.G("x-RN-Version");
				// Without the header, a Content-type such as "application/x-rosettanet-agent;
				// version=1.0" still marks RNIF 1.1. The value is lowercased and must contain both
				// the agent type and "1.0"; if the header is missing or fails either test, FV
				// throws 3003.
				if (version == null || version.Equals("")) {
					bool missing = true;
					string contentType = headers.G("Content-type");
					if (contentType != null && contentType.Length > 0) {
						contentType = contentType.ToLower();
						if (contentType.IndexOf("application/x-rosettanet-agent") >= 0 && contentType.IndexOf("1.0") >= 0) {
							rnifVersion = 0;
							missing = false;
						}
					}
					if (missing) {
						throw new EdiEngineException(3003, "Missing x-RN-Version header in HTTP request.");
					}
				}
				else if (version.Equals("RosettaNet/V01.01")) {
					rnifVersion = 0;
				}
				else if (version.Equals("RosettaNet/V02.00")) {
					rnifVersion = 1;
				}
				else {
					throw new EdiEngineException(3004, "Unknown x-RN-Version header value.");
				}
			}
			else if (expectedVersion == 1) {
				rnifVersion = 0;
			}
			else if (expectedVersion == 2) {
				rnifVersion = 1;
			}
			else {
				throw new EdiEngineException(3004, "Unknown ExpectedVersion config value.");
			}

			// message gets the chosen version before the headers and body are handed to it below.
			message.v(rnifVersion);
			// Only RNIF 2.0 reads x-RN-Response-Type. "sync" gives 0 and "async" gives 1, compared
			// exactly; a missing value throws 3003 and any other value throws 3004.
			if (rnifVersion == 1) {
				string type = headers.G("x-RN-Response-Type");
				if (type == null || type.Equals("")) {
					throw new EdiEngineException(3003, "Missing x-RN-Response-Type header in HTTP request.");
				}

				if (type.Equals("sync")) {
					responseType = 0;
				}
				else if (type.Equals("async")) {
					responseType = 1;
				}
				else {
					throw new EdiEngineException(3004, "Unknown x-RN-Response-Type header value.");
				}
			}

			// Headers are passed as the text form of request's header store, then the raw body
			// bytes follow.
			message.kv(request.m().ToString());
			message.kG(request.i());
			message.uG(true);
		}

		/// <summary>
		/// FH does not check that FV has run; its only guard is request.P().
		/// </summary>
		public void FH() {
			if (!request.P()) {
				throw new EdiEngineException(3001, "Must read HTTP request first.");
			}
			message.cr();
			messageDigest = message.Z();
		}

		/// <summary>
		/// The call order matters: request.j receives the flag before FV reads anything from
		/// request.
		/// </summary>
		public void FD() {
			request.j(normalizeCRLF);
			FV();
		}

		/// <summary>
		/// Looks up one header by name in request.m(), the same store FV inspects.
		/// </summary>
		public string jG(string value) {
			return request.m().G(value);
		}

		public void FP() {
			message.xT();
			responseFile = "";
		}

		/// <summary>
		/// Throws 702 while rnifVersion is 0, because this reply path is refused for RNIF 1.1.
		/// </summary>
		public void Fl() {
			if (!(rnifVersion != 0)) {
				throw new EdiEngineException(702, "This method is unavailable for version 1.1.");
			}
			message.cl();
			if (Pb.Dp(responseFile)) {
				System.Web.HttpContext httpContext = currentContext;
				if (httpContext == null) {
					string error = "There is no HTTP environment in which to send a response.";
					throw new EdiEngineException(721, error);
				}
				System.Web.HttpResponse httpResponse = httpContext.Response;
				httpResponse.StatusCode = statusCode;
				// The header text from message.cH() is loaded into MimeHeaders, and each name and
				// value pair is added to the response in order.
				MimeHeaders headerList = new MimeHeaders();
				headerList.m(message.cH());
				headerList.K();
				for (int i = 0; i < headerList.x(); i++) {
					httpResponse.AddHeader(headerList.F(i), headerList.H(i));
				}

				byte[] body = message.cP();
				// Content-Length is taken from the body bytes. Flush and CompleteRequest then end
				// the ASP.NET pipeline, so nothing later is appended to the reply.
				httpResponse.AddHeader("Content-Length", "" + body.Length);
				httpResponse.BinaryWrite(body);
				httpResponse.Flush();
				httpContext.ApplicationInstance.CompleteRequest();
			}
			else  {
				// The file path receives message's header text and body together with the target
				// path.
				Iul.F(message.cH(), message.cP(), responseFile);
			}

		}

	}

}
