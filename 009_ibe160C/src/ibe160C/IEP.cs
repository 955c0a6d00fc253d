/*
 * Builds and parses business messages in two layouts, chosen by rnifVersion: version 1 is a nested
 * multipart MIME body, and version 0 is a length-prefixed binary object. The state lives in three
 * header objects (preamble, delivery, service), the shared crypto object, and the MIME entities,
 * and most public members read or write those. cl builds the outgoing form from that state. uG and
 * then cr parse an incoming one; for version 1, cr relies on the httpEntity, messageEntity and
 * crypto streams that uG leaves set. xT puts everything back to defaults.
 */
using System;
using System.IO;
namespace ibe160C {
	internal sealed class IEP: Jt {
		private IEJ preambleHeader = null;
		private Ivl deliveryHeader = null;
		private IEO serviceHeader = null;
		private tO crypto = null;
		private MimeMessage httpEntity = null;
		private IEg messageEntity = null;
		private IEg payloadEntity = null;
		/// <summary>
		/// Holds crypto.ov() after a signature is made or checked; Z() hands out um.X in place of
		/// null.
		/// </summary>
		private byte[] cryptoResult = um.X;
		/// <summary>
		/// Allowed range is 0 to 2, enforced by S. The constructor's call to xT starts with S(0),
		/// so this 2 is replaced by 0 as soon as the object is built.
		/// </summary>
		private int encryptionType = 2;
		private string serviceContent = "";
		/// <summary>
		/// stateFileName and stateFilePath are joined with Path.Combine in ParsePayload and passed
		/// to serviceHeader.T while the attachment parts are read.
		/// </summary>
		private string stateFileName = "";
		private string stateFilePath = "";
		private bool angleContentIds = false;
		/// <summary>
		/// Set only through the PrependMessageWithCRLF option in cs, and handed to httpEntity.Bc
		/// near the end of a version-1 build.
		/// </summary>
		private bool prependCrlf = false;
		/// <summary>
		/// 0 selects the binary object layout and 1 the multipart layout; CheckVersion rejects any
		/// other value on the next GetVersion or v call.
		/// </summary>
		private int rnifVersion = 1;
		private byte[] objectBytes = um.X;
		/// <summary>
		/// When false, ParseHeaders also requires the literal text multipart/signed in the raw HTTP
		/// headers before it unwraps a signed part.
		/// </summary>
		private bool relaxedContentType = true;
		private bool requireEncryption = false;
		private bool requireSignature = false;
		/// <summary>
		/// Configures crypto with sha-256 and puts both entities into the mode set by m(true)
		/// before resetting. Any exception from xT is swallowed, so construction always completes.
		/// </summary>
		public IEP(object owner): base(owner) {
			serviceHeader = new IEO(owner);
			deliveryHeader = new Ivl(owner);
			preambleHeader = new IEJ(owner);
			crypto = new tO(null, owner);
			crypto.Bm(true);
			crypto.y("sha-256");
			httpEntity = new MimeMessage(null, owner);
			httpEntity.m(true);
			messageEntity = new IEg(owner);
			messageEntity.m(true);
			try { xT(); }
			catch (Exception) { }
		}
		public EngineArrayList T() { return serviceHeader.bA(); }
		public string q() { return serviceContent; }
		public int x() { return encryptionType; }
		public bool P() { return angleContentIds; }
		public void T(bool value) { angleContentIds = value; }
		public bool H() { return preambleHeader.pO(); }
		/// <summary>
		/// Passes the same flag to all three headers so they behave alike when building or parsing.
		/// </summary>
		public void G(bool value) {
			preambleHeader.b(value);
			serviceHeader.ox(value);
			deliveryHeader.K(value);
		}
		/// <summary>
		/// Every version-dependent member goes through here, so an out-of-range rnifVersion throws
		/// 3004 at the point of use.
		/// </summary>
		private int GetVersion() {
			CheckVersion();
			return rnifVersion;
		}
		/// <summary>
		/// The value is stored before it is checked. An out-of-range value therefore throws and
		/// leaves the headers on their old version, while later GetVersion calls keep throwing
		/// until a valid value is set.
		/// </summary>
		public void v(int value) {
			rnifVersion = value;
			CheckVersion();
			preambleHeader.v(value);
			serviceHeader.v(value);
			deliveryHeader.v(value);
		}
		public bool F() { return requireEncryption; }
		public void l(bool value) { requireEncryption = value; }
		public bool i() { return requireSignature; }
		public void m(bool value) { requireSignature = value; }
		public string v() { return crypto.F(); }
		/// <summary>
		/// Returns the first entry of crypto.oE(), or null when that list is empty. H keeps the
		/// list at no more than one entry.
		/// </summary>
		public CertificateObject K() { if (crypto.oE().j() == 0) return null; else return (CertificateObject)crypto.oE().q(0); }
		public CertificateObject A() { return crypto.m(); }
		public CertificateObject n() { return crypto.i(); }
		public string l() { return crypto.og(); }
		public bool r() { return crypto.oX(); }
		public void x(bool value) { crypto.Z(value); }
		public byte[] Z() { return (cryptoResult != null) ? cryptoResult : um.X; }
		public string qT() { return preambleHeader.i(); }
		public string qq() { return preambleHeader.pg(); }
		public string qO() { return preambleHeader.ph(); }
		public string qc() { return ((Ivv)deliveryHeader).i(); }
		/// <summary>
		/// For version 1 the value comes from the delivery header; for version 0 it comes from the
		/// preamble or service header. qs, qF, qu and Oi follow the same split.
		/// </summary>
		public string qx() { if (GetVersion() == 1) return deliveryHeader.K(); else if (GetVersion() == 0) return preambleHeader.pQ(); else return ""; }
		public string qs() { if (GetVersion() == 1) return deliveryHeader.w(); else if (GetVersion() == 0) return serviceHeader.bJ(); else return ""; }
		public string qP() { return serviceHeader.bK(); }
		public string qg() { return serviceHeader.bV(); }
		public string qH() { return serviceHeader.bP(); }
		public string qd() { return deliveryHeader.A(); }
		public string qF() { if (GetVersion() == 1) return deliveryHeader.m(); else if (GetVersion() == 0) return serviceHeader.bX(); else return ""; }
		public string qE() { return serviceHeader.bE(); }
		public string qi() { return deliveryHeader.l(); }
		public string qu() { if (GetVersion() == 1) return deliveryHeader.U(); else if (GetVersion() == 0) return serviceHeader.T(); else return ""; }
		public bool qv() { return deliveryHeader.x(); }
		public string qW() { return ((Ivv)serviceHeader).i(); }
		public bool qK() { return serviceHeader.Z(); }
		public string qA() { return serviceHeader.bg(); }
		public string qJ() { return serviceHeader.bb(); }
		public string qY() { return serviceHeader.bQ(); }
		public string qB() { return serviceHeader.F(); }
		public bool qn() { return serviceHeader.bS(); }
		public string qM() { return serviceHeader.bn(); }
		public string ql() { return serviceHeader.bT(); }
		public string qr() { return serviceHeader.o(); }
		public string qZ() { return serviceHeader.m(); }
		public bool OT() { return serviceHeader.w(); }
		public string Oq() { return serviceHeader.d(); }
		public string Ox() { return serviceHeader.r(); }
		public string OP() { return serviceHeader.i(); }
		public string OH() { return serviceHeader.A(); }
		public string Od() { return serviceHeader.K(); }
		public string OF() { return serviceHeader.P(); }
		public int Oi() { if (GetVersion() == 1) return serviceHeader.bh(); else if (GetVersion() == 0) return preambleHeader.pk(); else return -1; }
		public string Ov() { return serviceHeader.bu(); }
		public string OK() { return serviceHeader.bF(); }
		public string OA() { return serviceHeader.by(); }
		public string On() { return serviceHeader.bo(); }
		public string Ol() { return serviceHeader.bL(); }
		public EngineArrayList Or() { return serviceHeader.bm(); }
		public bool OZ() { return serviceHeader.bw(); }
		public string cT() { return serviceHeader.bd(); }
		public string cq() { return serviceHeader.br(); }
		public string cx() { return serviceHeader.bi(); }
		public void P(string value) { serviceContent = value; }
		/// <summary>
		/// Only 0, 1 and 2 pass. BuildMultipartMessage treats 0 as no encrypted payload, 1 as
		/// encrypted content with a clear service header, and 2 as an encrypted service header and
		/// content.
		/// </summary>
		public void S(int value) {
			if ((value < 0) || (value >= 3)) {
				throw new EdiEngineException(3004, "Invalid encryption type value.");
			}
			encryptionType = value;
		}
		public void o(string value) { crypto.d(value); }
		/// <summary>
		/// Replaces the whole certificate list; with null the list is simply left empty.
		/// </summary>
		public void H(CertificateObject value) {
			crypto.oE().Clear();
			if (value != null) {
				crypto.oE().K(value);
			}
		}
		/// <summary>
		/// null is accepted and passed on. A non-null certificate whose pb() is false is rejected
		/// with 223 before crypto sees it.
		/// </summary>
		public void n(CertificateObject value) {
			if (value != null && !value.pb()) {
				throw new EdiEngineException(223, "Certificate must have a private key.");
			}
			crypto.w(value);
		}
		public void i(CertificateObject value) { crypto.v(value); }
		public void F(string value) { crypto.y(value); }
		/// <summary>
		/// The preamble is loaded from value only when Pb.Dp(value) is false. Building passes true
		/// as the second argument, while the parse paths pass false; kT and kj follow the same
		/// pattern.
		/// </summary>
		public void w(string value) {
			if (!Pb.Dp(value))
				preambleHeader.o(value, true);
		}
		public void j(string value) { preambleHeader.A(value); }
		public void r(string value) { preambleHeader.v(value); }
		public void kT(string value) {
			if (!Pb.Dp(value))
				deliveryHeader.o(value, true);
		}
		/// <summary>
		/// Version 0 exchanges the raw object bytes, and version 1 exchanges the body of the HTTP
		/// entity.
		/// </summary>
		public byte[] cP() {
			if (GetVersion() == 0) {
				return objectBytes;
			}
			else {
				return httpEntity.Ks();
			}
		}
		public void kG(byte[] value) {
			if (GetVersion() == 0) {
				objectBytes = value;
			}
			else {
				httpEntity.A(value);
			}
		}
		/// <summary>
		/// Version-1 only: for version 0 this getter returns an empty string and kv ignores its
		/// value.
		/// </summary>
		public string cH() {
			if (GetVersion() == 1) return httpEntity.KO(); else return "";
		}
		public void kv(string value) {
			if (GetVersion() == 1) {
				httpEntity.K(value);
			}
		}
		/// <summary>
		/// Writes one value into two headers, so it reaches whichever header each version's layout
		/// reads; km, kH, kF, TY and ua do the same.
		/// </summary>
		public void kl(string value) { deliveryHeader.w(value); preambleHeader.C(value); }
		public void km(string value) { deliveryHeader.A(value); serviceHeader.od(value); }
		public void kx(string value) { serviceHeader.oe(value); }
		public void kP(string value) { serviceHeader.oZ(value); }
		public void kS(string value) { serviceHeader.xh(value); }
		public void ko(string value) { deliveryHeader.l(value); }
		public void kH(string value) { deliveryHeader.U(value); serviceHeader.oW(value); }
		public void kn(string value) { serviceHeader.oN(value); }
		public void ki(string value) { deliveryHeader.o(value); }
		public void kF(string value) { deliveryHeader.v(value); serviceHeader.S(value); }
		public void kw(bool value) { deliveryHeader.n(value); }
		public void kj(string value) {
			if (!Pb.Dp(value))
				serviceHeader.o(value, true);
		}
		public void kr(bool value) { serviceHeader.oJ(value); }
		public void Ta(string value) { serviceHeader.oS(value); }
		public void Tk(string value) { serviceHeader.oF(value); }
		public void TT(string value) { serviceHeader.oP(value); }
		public void Tu(string value) { serviceHeader.F(value); }
		public void TG(bool value) { serviceHeader.og(value); }
		public void Tv(string value) { serviceHeader.ol(value); }
		public void TB(string value) { serviceHeader.oy(value); }
		public void Tl(string value) { serviceHeader.l(value); }
		public void TE(string value) { serviceHeader.y(value); }
		public void Tm(bool value) { serviceHeader.b(value); }
		public void Tc(string value) { serviceHeader.C(value); }
		public void Tx(string value) { serviceHeader.d(value); }
		public void TP(string value) { serviceHeader.e(value); }
		public void TS(string value) { serviceHeader.Z(value); }
		public void To(string value) { serviceHeader.oh(value); }
		public void TD(string value) { serviceHeader.oo(value); }
		public void TY(int value) { serviceHeader.ob(value); preambleHeader.l(value); }
		public void TH(string value) { serviceHeader.oC(value); }
		public void Tn(string value) { serviceHeader.oV(value); }
		public void Ti(string value) { serviceHeader.oM(value); }
		public void TF(string value) { serviceHeader.ot(value); }
		public void Tw(string value) { serviceHeader.ok(value); }
		public void Tj(bool value) { serviceHeader.oR(value); }
		public void Tr(string value) { serviceHeader.oa(value); }
		public void TQ(string value) { serviceHeader.oQ(value); }
		public void Tz(string value) { serviceHeader.oI(value); }
		public string cd() { return serviceHeader.y(); }
		public void ua(string value) { deliveryHeader.i(value); serviceHeader.P(value); }
		public bool cF() { return relaxedContentType; }
		public void uk(bool value) { relaxedContentType = value; }
		// Used to create the Content-ID headers in the MIME
		private string CreateContentId(string name) {
			// The suffix is the current value of EngineClock.F() modulo 100000, so it ranges from 0 to
			// 99999 and two parts made at the same moment get the same suffix
			string suffix = Pb.Dn((int)(ibe160C.EngineClock.F() % 100000L));
			if (angleContentIds) {
				return ("<" + name + ".IPWorksRNIF." + suffix + ".cid" + ">");
			}
			else {
				return (name + ".IPWorksRNIF." + suffix + ".cid");
			}
		}
		private void CheckVersion() {
			if ((rnifVersion < 0) || (rnifVersion >= 2)) {
				throw new EdiEngineException(3004, "Invalid RNIF version value.");
			}
		}
		/// <summary>
		/// Assembles the message from the preamble, delivery and service headers, the content and
		/// the attachments. It optionally encrypts an inner payload, optionally signs the whole
		/// message, and leaves the result in httpEntity.
		/// </summary>
		private void BuildMultipartMessage() {
			MimeMessage message = new MimeMessage(null, adf);
			string headerId = CreateContentId("service-headers");
			string contentId = CreateContentId("service-content");
			MimePart preamblePart = new MimePart("Content-Type: application/XML\r\n" + "Content-Location: RN-Preamble\r\n" + "Content-Description: RosettaNet-Preamble-Header\r\n" + "Content-ID: " + CreateContentId("preamble"), 3, preambleHeader.K());
			MimePart deliveryPart = new MimePart("Content-Type: application/XML\r\n" + "Content-Location: RN-Delivery-Header\r\n" + "Content-Description: RosettaNet-Delivery-Header\r\n" + "Content-ID: " + CreateContentId("delivery-header"), 3, ((Ivv)deliveryHeader).K());
			MimePart headerPart = new MimePart("Content-Type: application/XML\r\n" + "Content-Location: RN-Service-Header\r\n" + "Content-Description: RosettaNet-Service-Header\r\n" + "Content-ID: " + headerId, 3, ((Ivv)serviceHeader).K());
			MimePart contentPart = new MimePart("Content-Type: application/XML\r\n" + "Content-Location: RN-Service-Content\r\n" + "Content-Description: RosettaNet-Service-Content\r\n" + "Content-ID: " + contentId, 3, Pb.Dy(serviceContent));
			message.KU().K(preamblePart);
			message.KU().K(deliveryPart);
			string startId = "";
			string description = "";
			MimeMessage payload = message;
			// With encryption, the parts that get encrypted are gathered in their own entity; with
			// type 0, payload and message are the same object.
			if (encryptionType != 0) {
				payload = new MimeMessage(null, adf);
			}
			// Type 2 puts the service header inside the encrypted payload and starts it there.
			// Type 1 leaves the header in the clear and starts the payload at the content. For
			// type 0, startId and description are set but never read.
			if (encryptionType == 2) {
				startId = headerId;
				description = "Content-Description: This is the payload container.\r\n";
				payload.KU().K(headerPart);
			}
			else {
				startId = contentId;
				description = "Content-Description: This is the payload.\r\n";
				message.KU().K(headerPart);
			}
			payload.KU().K(contentPart);
			// Content IDs are rewritten on every build, with or without brackets. When an
			// attachment has no data but EN() gives a file name, that file is loaded with D.
			EngineArrayList attachments = serviceHeader.bA();
			int index = 0;
			while (index < attachments.j()) {
				IEq attachment = (IEq)attachments.q(index);
				if (angleContentIds) {
					attachment.w("<" + attachment.v() + ">");
				}
				else {
					attachment.w(attachment.v());
				}
				if (attachment.b().Length == 0 && attachment.EN().Length > 0) {
					attachment.D(attachment.EN(), true);
				}
				payload.KU().K(attachment);
				index++;
			}
			// For type 1 the message parts end up as preamble, delivery, service header and
			// encrypted payload. For type 2 they are preamble, delivery and encrypted payload. For
			// type 0 they are preamble, delivery, service header, content and attachments.
			if (encryptionType != 0) {
				payload.r("boundary-IPWRNIF-Payload");
				payload.l();
				string payloadHeaders = "Mime-Version: 1.0\r\n" + "Content-Type: multipart/related;\r\n" + "\ttype=\"application/XML\";\r\n" + "\tboundary=\"boundary-IPWRNIF-Payload\";\r\n" + "\tstart=\"" + startId + "\"";
				MemoryInputStream input = new MemoryInputStream(payload.Ks());
				MemoryOutputStream output = new MemoryOutputStream();
				crypto.j(payloadHeaders);
				crypto.m((EngineStream)input);
				crypto.F((EngineStream)output);
				crypto.J(false, false, true, 0);
				// The part's headers come from crypto.oo(), with the content description appended
				// after them.
				MimePart payloadPart = new MimePart(crypto.oo() + description, 3, output.x());
				message.KU().K(payloadPart);
			}
			message.r("boundary-IPWRNIF-Msg");
			message.l();
			httpEntity.Kx();
			httpEntity.r("boundary-IPWRNIF-HTTP-Body");
			httpEntity.d("multipart/related");
			// Signing runs only when A() returns a certificate. The signed bytes are the whole
			// inner message, and the outer type announces multipart/signed; otherwise the message
			// goes in unsigned under a multipart/related type.
			if (A() != null) {
				crypto.o(true);
				MemoryInputStream signInput = new MemoryInputStream(message.Ks());
				MemoryOutputStream signOutput = new MemoryOutputStream();
				crypto.j("Mime-Version: 1.0\r\n" + "Content-Type: multipart/related;\r\n" + "\ttype=\"application/xml\";\r\n" + "\tboundary=\"boundary-IPWRNIF-Msg\"\r\n");
				crypto.m((EngineStream)signInput);
				crypto.F((EngineStream)signOutput);
				crypto.J(false, true, false, 1);
				// The signature step's result is kept for Z().
				cryptoResult = crypto.ov();
				httpEntity.KU().K(new MimePart(crypto.oo() + "Content-Description: This is a Signed RosettaNet Business Message.\r\n", 3, signOutput.x()));
				httpEntity.K("Mime-Version: 1.0\r\n" + "Content-Type: multipart/related; " + "boundary=\"boundary-IPWRNIF-HTTP-Body\"; " + "type=\"multipart/signed\"");
			}
			else {
				httpEntity.KU().K(new MimePart("Mime-Version: 1.0\r\n" + "Content-Type: multipart/related;\r\n" + "\ttype=\"application/xml\";\r\n" + "\tboundary=\"boundary-IPWRNIF-Msg\"\r\n" + "Content-Description: This is the RosettaNet Business Message.\r\n", 3, message.Ks()));
				httpEntity.K("Mime-Version: 1.0\r\n" + "Content-Type: multipart/related; " + "boundary=\"boundary-IPWRNIF-HTTP-Body\"; " + "type=\"multipart/related\"");
			}
			// Set just before the final l() so the option affects the last serialized form.
			httpEntity.Bc(prependCrlf);
			httpEntity.l();
		}
		/// <summary>
		/// Expects httpEntity to hold an incoming body set through kG/kv. Exactly one part is
		/// allowed. A signed part's headers and content become crypto's input, and httpEntity is
		/// then re-parsed from that inner part. ParsePayload sees the unwrapped message but still
		/// has the crypto streams to check.
		/// </summary>
		private void ParseHeaders(bool checkHeaders) {
			httpEntity.j();
			string contentType = httpEntity.KW();
			if (checkHeaders && !Pb.fq(contentType, "multipart/related")) {
				throw new EdiEngineException(3005, "Unable to parse response: Invalid MIME content type header.");
			}
			string rawHeaders = httpEntity.Kv();
			if (httpEntity.KU().j() > 1) {
				throw new EdiEngineException(3005, "Too many parts in MIME entity.");
			}
			string partType = httpEntity.Bm(0).x();
			if (Pb.fq(partType, "multipart/signed")) {
				if (!relaxedContentType && rawHeaders.IndexOf("multipart/signed") < 0) {
					throw new EdiEngineException(3005, "Unable to parse response: Invalid MIME content type header.");
				}
				crypto.A(httpEntity.Bm(0).i());
				MemoryInputStream input = new MemoryInputStream(httpEntity.Bm(0).w());
				MemoryOutputStream output = new MemoryOutputStream();
				crypto.m((EngineStream)input);
				crypto.F((EngineStream)output);
				httpEntity.K(httpEntity.Bm(0).i());
				httpEntity.A(httpEntity.Bm(0).w());
				httpEntity.j();
			}
			messageEntity.K(httpEntity.Bm(0).i());
			messageEntity.A(httpEntity.Bm(0).w());
			messageEntity.j();
			contentType = messageEntity.KW();
			// When checkHeaders is false, the content type is not checked and the preamble and
			// delivery headers are not loaded, although messageEntity is still parsed.
			if (checkHeaders) {
				if (!Pb.fq(contentType, "multipart/related")) {
					throw new EdiEngineException(3005, "Unable to parse response: Invalid MIME content type header.");
				}
				preambleHeader.o(Pb.Dj(messageEntity.Bm(0).w()), false);
				deliveryHeader.o(Pb.Dj(messageEntity.Bm(1).w()), false);
			}
		}
		/// <summary>
		/// Reads the service header, content and attachments starting at part 2 of messageEntity.
		/// Parts 0 and 1 were the preamble and delivery headers. An encrypted part is decrypted
		/// into its own entity and reading restarts at index 0 there.
		/// </summary>
		private void ParsePayload() {
			string contentType = httpEntity.KW();
			// After ParseHeaders re-parses a signed body, httpEntity's type is the inner part's
			// type. crypto.i is called here on the streams ParseHeaders set, and requireSignature
			// is passed through.
			if (Pb.fq(contentType, "multipart/signed")) {
				crypto.i(false, true, false, requireSignature);
			}
			else if (requireSignature) {
				throw new EdiEngineException(1240, "A signature was expected and not provided.");
			}
			cryptoResult = crypto.ov();
			// Unencrypted example: parts are preamble, delivery, header(2), content(3) and
			// attachments from 4. Type 1: header(2), then the pkcs7 part decrypts to content(0)
			// with attachments from 1. Type 2: the pkcs7 part at 2 decrypts to header(0),
			// content(1) and attachments from 2.
			int index = 2;
			payloadEntity = messageEntity;
			string serviceHeaderXml = "";
			string partType = payloadEntity.Bm(index).x();
			bool headerFound = false;
			// A clear service header is accepted only when requireEncryption is false.
			if (Pb.fq(partType, "application/XML")) {
				if (requireEncryption) {
					throw new EdiEngineException(1240, "Encryption was expected, and an unencrypted message was received.");
				}
				serviceHeaderXml = Pb.Dj(payloadEntity.Bm(index++).w());
				partType = payloadEntity.Bm(index).x();
				headerFound = true;
			}
			// Once decrypted, the inner parts replace payloadEntity; the service header is taken
			// from them only if no clear one was found.
			if (Pb.fq(partType, "application/pkcs7-mime")) {
				crypto.A(messageEntity.Bm(index).i());
				MemoryInputStream input = new MemoryInputStream(messageEntity.Bm(index).w());
				MemoryOutputStream output = new MemoryOutputStream();
				crypto.m((EngineStream)input);
				crypto.F((EngineStream)output);
				crypto.i(true, false, requireEncryption, false);
				payloadEntity = new IEg(adf);
				payloadEntity.x(crypto.op());
				payloadEntity.A(output.x());
				payloadEntity.j();
				index = 0;
				partType = payloadEntity.Bm(index).x();
				if (!headerFound) {
					if (!Pb.fq(partType, "application/XML")) {
						throw new EdiEngineException(3003, "Cannot find service header.");
					}
					serviceHeaderXml = Pb.Dj(payloadEntity.Bm(index++).w());
				}
			}
			// Whatever comes next must be the XML service content; anything else is rejected with
			// 3005.
			if (!Pb.fq(partType, "application/XML")) {
				throw new EdiEngineException(3005, "Unable to parse response: Invalid MIME content type header.");
			}
			P(Pb.Dj(payloadEntity.Bm(index++).w()));
			try {
				// Parts from index onward are handed to the service header along with the state
				// path. The finally block clears that link even when parsing the header XML
				// throws.
				serviceHeader.T(payloadEntity, index, System.IO.Path.Combine(stateFilePath, stateFileName));
				serviceHeader.o(serviceHeaderXml, false);
			}
			finally {
				serviceHeader.T((IEg)null, 0, "");
			}
		}
		/// <summary>
		/// Object layout: a 4-byte version field equal to 0x00010100, a 4-byte content length N, N
		/// content bytes, a 4-byte signature length S, and then S signature bytes. For N = 500 the
		/// object needs at least 508 bytes for the content and 512 to read S, and the signature
		/// starts at 512.
		/// </summary>
		private void ParseObject() {
			if (objectBytes == null || objectBytes.Length < 4 || Pb.fm(objectBytes, 0) != 0x00010100) {
				throw new EdiEngineException(3009, "Invalid version number.");
			}
			if (objectBytes.Length < 8) {
				throw new EdiEngineException(3010, "Unable get content length: Bad RosettaNet Object format.");
			}
			int contentLength = Pb.fm(objectBytes, 4);
			if (objectBytes.Length < (contentLength + 8)) {
				throw new EdiEngineException(3010, "Invalid content length: Bad RosettaNet Object format.");
			}
			// The content is split at its first blank line into MIME headers and body. Parts 0, 1
			// and 2 then give the preamble, the service header and the service content.
			string content = base.U.K(objectBytes, 8, contentLength);
			int headerEnd = content.IndexOf("\r\n\r\n");
			if (headerEnd < 0) {
				throw new EdiEngineException(3005, "Cannot find mime header: Invalid MIME.");
			}
			MimeMessage entity = new MimeMessage(null, adf);
			entity.K(Pb.W(content, 0, headerEnd));
			entity.A(Pb.fo(Pb.fE(content, headerEnd + 4), base.U.d()));
			entity.j();
			preambleHeader.o(base.U.C(entity.Bm(0).w()), false);
			serviceHeader.o(base.U.C(entity.Bm(1).w()), false);
			P(base.U.C(entity.Bm(2).w()));
			if (objectBytes.Length < (contentLength + 12)) {
				throw new EdiEngineException(3010, "Unable get signature length: Bad RosettaNet Object format.");
			}
			int signatureLength = Pb.fm(objectBytes, contentLength + 8);
			if (objectBytes.Length < (signatureLength + contentLength + 12)) {
				throw new EdiEngineException(3010, "Invalid signature length: Bad RosettaNet Object format.");
			}
			// S = 0 means the object is unsigned; nothing is checked and cryptoResult keeps its
			// earlier value.
			if (signatureLength > 0) {
				crypto.x(Pb.o(objectBytes, 8, contentLength), Pb.o(objectBytes, contentLength + 12, signatureLength));
				cryptoResult = crypto.ov();
			}
		}
		/// <summary>
		/// Writes the layout that ParseObject reads: the version field, a content length equal to
		/// header text length plus body length, the header text and body, and then a signature
		/// length with the signature (or 0 when there is none).
		/// </summary>
		private void BuildObject() {
			ByteBuffer writer = new ByteBuffer();
			MimeMessage message = new MimeMessage(null, adf);
			MimePart preamblePart = new MimePart("Content-Type: Application/XML; RNSubType=\"preamble-header\"\r\n" + "Content-Description: Preamble of business message", 3, preambleHeader.K());
			MimePart headerPart = new MimePart("Content-Type: Application/XML; RNSubType=\"service-header\"\r\n" + "Content-Description: Service headr of business message", 3, ((Ivv)serviceHeader).K());
			MimePart contentPart = new MimePart("Content-Type: Application/XML; RNSubType=\"service-content\"\r\n" + "Content-Description: Service content of business message", 3, Pb.Dy(serviceContent));
			message.KU().K(preamblePart);
			message.KU().K(headerPart);
			message.KU().K(contentPart);
			message.K("MIME-Version: 1.0\r\n" + "Content-Type: Multipart/Related;\r\n" + "\tboundary=\"boundary-IPWRNIF-Msg\";\r\n" + "\ttype=\"Application/x-RosettaNet\"\r\n" + "Content-Description: RosettaNet business message");
			message.r("boundary-IPWRNIF-Msg");
			message.l();
			writer.m(0x00010100, 4);
			writer.m(message.KO().Length + message.Ks().Length, 4);
			writer.y(message.KO());
			writer.d(message.Ks());
			if (A() != null) {
				ByteBuffer signData = new ByteBuffer();
				signData.y(message.KO());
				signData.d(message.Ks());
				// The signed bytes are the same header text and body that were written as the
				// content, which are the bytes ParseObject passes to crypto.x.
				byte[] signature = crypto.Bo(signData.S());
				writer.m(signature.Length, 4);
				writer.d(signature);
			}
			else {
				writer.m(0, 4);
			}
			objectBytes = writer.S();
		}
		/// <summary>
		/// For PrependMessageWithCRLF, option.r() being true returns the current flag as text;
		/// otherwise the flag is set from option.x() and an empty string is returned. Every other
		/// option goes to the base class.
		/// </summary>
		protected internal override string cs(qz option) {
			if (option.w("PrependMessageWithCRLF")) {
				if (option.r()) {
					return "" + prependCrlf;
				}
				prependCrlf = option.x();
				return "";
			}
			else {
				return base.cs(option);
			}
		}
		public void cl() {
			if (GetVersion() == 0) {
				BuildObject();
			}
			else if (GetVersion() == 1) {
				BuildMultipartMessage();
			}
		}
		/// <summary>
		/// Version 0 has nothing to do here, because its headers are read from the object bytes in
		/// cr.
		/// </summary>
		public void uG(bool checkHeaders) {
			if (GetVersion() == 0) {
			}
			else if (GetVersion() == 1) {
				ParseHeaders(checkHeaders);
			}
		}
		/// <summary>
		/// Call after uG for version 1, since ParsePayload reads the entities and crypto streams
		/// that ParseHeaders prepared.
		/// </summary>
		public void cr() {
			if (GetVersion() == 0) {
				ParseObject();
			}
			else if (GetVersion() == 1) {
				ParsePayload();
			}
		}

		/// <summary>
		/// Which branch runs depends on the current stateFileName, not on value. Starting from "",
		/// a value of dir is stored as dir\. uB behaves the same way for stateFilePath.
		/// </summary>
		public void uv(string value) {
			if (stateFileName.EndsWith("/") || stateFileName.EndsWith("\\")) {
				stateFileName = value;
			}
			else {
				stateFileName = value + "\\";
			}
		}

		public string cZ() { return stateFileName; }
		public void uB(string value) {
			if (stateFilePath.EndsWith("/") || stateFilePath.EndsWith("\\")) {
				stateFilePath = value;
			}
			else {
				stateFilePath = value + "\\";
			}
		}
		/// <summary>
		/// Resets the encryption type to 0, clears the entities, crypto state and all three
		/// certificate slots, resets the headers, and empties the attachment list.
		/// </summary>
		public void xT() {
			S(0);
			httpEntity.U();
			messageEntity.U();
			crypto.C();
			n((CertificateObject)null);
			i((CertificateObject)null);
			H((CertificateObject)null);
			preambleHeader.OQ();
			deliveryHeader.OQ();
			serviceHeader.OQ();
			serviceHeader.bA().Clear();
		}
	}
}
