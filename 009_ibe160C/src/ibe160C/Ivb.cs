/*
 * Represents one trust entry of a certificate exchange: a certificate identified by issuer name
 * and serial number, the store it loads from, a content id, the requested usages, a response
 * status and a rejection reason. pa() and pm() fill it from TrustRequest and TrustResponse
 * fragments. pp() and px() write those fragments, loading issuer and serial from the configured
 * store through CertificateObject. When a certificate bundle arrives, i() finds the matching
 * certificate, saves it to a file and points the store at that file. Helpers compare serials and
 * distinguished names leniently and turn hex serials into decimal.
 */
using System;

namespace ibe160C
{
	internal sealed class Ivb : uK
	{
		public Ivb() : this(true) {}

		// Fields
		private TextValue issuerName;
		private TextValue serialNumber;
		private byte[] certificateData;
		private TextValue contentId;
		private TextValue respondByDate;
		private TextValue responseUrl;
		/// <summary>
		/// Bit set: 1 is tlsClient, 2 tlsServer, 4 keyEncipherment and 8 digitalSignature; the
		/// default 15 requests all four.
		/// </summary>
		private int certUsage;
		/// <summary>
		/// 0 means no status, 1 Accepted and 2 Rejected; see T(bool) and BuildCertStatus.
		/// </summary>
		private int certStatus;
		private TextValue rejectionReason;
		private int certStoreType;
		private byte[] certStore;
		private string certStorePassword;
		private string certSubject;

		// Constructors
		public Ivb(bool setDefaultContentId) : base()
		{
			this.issuerName = new TextValue();
			this.serialNumber = new TextValue();
			this.certificateData = new byte[0];
			this.contentId = new TextValue();
			this.respondByDate = new TextValue();
			this.responseUrl = new TextValue();
			this.certUsage = 15;
			this.certStatus = 0;
			this.rejectionReason = new TextValue();
			this.certStoreType = 0;
			this.certStore = Pb.Dy("MY");
			this.certStorePassword = "";
			this.certSubject = "";
			if (setDefaultContentId)
				this.contentId.H((IvI.b() + ".p7b"));
		}

		// Methods (public)
		public string x() {
			return this.issuerName.x();
		}

		public string K() {
			return this.serialNumber.x();
		}

		public byte[] F() {
			return this.certificateData;
		}

		public string v() {
			return this.contentId.x();
		}

		public string m() {
			return this.respondByDate.x();
		}

		public string G() {
			return this.responseUrl.x();
		}

		public int U() {
			return this.certUsage;
		}

		public int y() {
			return this.certStatus;
		}

		public string j() {
			return this.rejectionReason.x();
		}

		public bool l() {
			return (this.y() == 1);
		}

		public int Kx() {
			return this.certStoreType;
		}

		public byte[] KK() {
			return this.certStore;
		}

		public string KF() {
			return this.certStorePassword;
		}

		public string KW() {
			return this.certSubject;
		}

		public void x(string value) {
			this.issuerName.H(value);
		}

		public void m(string value) {
			this.serialNumber.H(value);
		}

		/// <summary>
		/// Loads the received bytes as a type 12 store with subject "*" and asks it for every
		/// certificate it contains. It picks the first whose decimal serial and issuer match this
		/// item, then writes that certificate to storeName. Only if the write succeeds does the
		/// item switch to a type 8 store built from Pb.Dy(storeName) with subject "*"; otherwise it
		/// keeps the bundle as its store, with the found certificate's own subject.
		/// </summary>
		public void i(byte[] data, string storeName) {
			this.certificateData = data;
			this.certSubject = "*";
			this.certStore = this.certificateData;
			this.certStoreType = 12;
			this.certStorePassword = "";
			CertificateObject cert = new CertificateObject(this.certStoreType, this.certStore, this.certStorePassword, this.certSubject);
			CertificateObject[] certs = cert.o();
			bool found = false;
			string listed = "";
			for (int index = 0; index < certs.Length; index++)
			{
				string serial = Ivb.pj(certs[index].xa());
				string issuer = certs[index].pI();
				// Each examined certificate is recorded, so a not-found error names every
				// certificate the bundle held.
				listed += " Cert " + index + " (Serial=\"" + serial + "\" Issuer=\"" + issuer + "\").";
				if (this.SerialNumbersMatch(serial, this.K()) && this.DistinguishedNamesMatch(issuer, this.x())) {
					found = true;
					this.certSubject = certs[index].pT();
					cert = new CertificateObject(this.certStoreType, this.certStore, this.certStorePassword, this.certSubject);
					if (this.TryStoreCertificate(storeName, cert.pm())) {
						this.certStoreType = 8;
						this.certStore = Pb.Dy(storeName);
						this.certSubject = "*";
					}
					break;
				}
			}
			if (!found) {
				string message = ("CEM Error: Cannot find the certificate (Serial=\"" + this.K() + ("\" Issuer=\"" + this.x()) + "\") in P7B file. P7B contains certificates: " + listed);
				throw new EdiEngineException(508, message);
			}
		}

		public void S(string value) {
			this.contentId.H(value);
		}

		public void U(string value) {
			this.respondByDate.H(value);
		}

		public void d(string value) {
			this.responseUrl.H(value);
		}

		public void j(int value) {
			this.certUsage = value;
		}

		public void K(int value) {
			this.certStatus = value;
		}

		public void C(string value) {
			this.rejectionReason.H(value);
		}

		public void T(bool accepted) {
			if (accepted)
			{
				this.K(1);
				return;
			}
			this.K(2);
		}

		public void b(int value) {
			this.certStoreType = value;
		}

		public void r(byte[] value) {
			this.certStore = value;
		}

		public void o(byte[] buffer, int offset, int length) {
			this.certStore = Pb.o(buffer, offset, length);
		}

		public void o(string value) {
			this.certStorePassword = value;
		}

		public void pW(string value) {
			this.certSubject = value;
		}

		/// <summary>
		/// Always reloads the certificate data, issuer and serial from the store first, overwriting
		/// any parsed values, so a request needs a loadable certificate; a failure surfaces as
		/// error 508.
		/// </summary>
		public string pp(bool normalizeIssuer) {
			this.LoadCertificateInfo(normalizeIssuer);
			TextBuilder builder = new TextBuilder();
			builder.hg("  <TrustRequest>\r\n");
			builder.hg(this.BuildCertUsage());
			builder.hg(("    <RespondByDate>" + this.respondByDate.x() + "</RespondByDate>\r\n"));
			builder.hg(("    <ResponseURL>" + this.responseUrl.x() + "</ResponseURL>\r\n"));
			builder.hg("    <EndEntity>\r\n");
			builder.hg("      <CertificateIdentifier>\r\n");
			builder.hg(("        <ds:X509IssuerName>" + this.issuerName.x() + "</ds:X509IssuerName>\r\n"));
			builder.hg(("        <ds:X509SerialNumber>" + this.serialNumber.x() + "</ds:X509SerialNumber>\r\n"));
			builder.hg("      </CertificateIdentifier>\r\n");
			builder.hg("      <CertificateContentID>\r\n");
			builder.hg(("        " + this.contentId.x() + "\r\n"));
			builder.hg("      </CertificateContentID>\r\n");
			builder.hg("    </EndEntity>\r\n");
			builder.hg("  </TrustRequest>\r\n");
			return builder.H();
		}

		/// <summary>
		/// Unlike pp(), reads the store only while issuer or serial is still empty, so a response
		/// built from parsed request items needs no certificate.
		/// </summary>
		public string px(bool normalizeIssuer) {
			TextBuilder builder = new TextBuilder();
			this.LoadMissingCertificateInfo(normalizeIssuer);
			builder.hg("  <TrustResponse>\r\n");
			builder.hg(this.BuildCertStatus());
			builder.hg("    <CertificateReference>\r\n");
			builder.hg(("      <ds:X509IssuerName>" + this.issuerName.x() + "</ds:X509IssuerName>\r\n"));
			builder.hg(("      <ds:X509SerialNumber>" + this.serialNumber.x() + "</ds:X509SerialNumber>\r\n"));
			builder.hg("    </CertificateReference>\r\n");
			builder.hg("  </TrustResponse>\r\n");
			return builder.H();
		}

		/// <summary>
		/// ReadCertUsage runs first and resets usages to only those listed; the text fields are
		/// then read by path.
		/// </summary>
		public void pa(string xml) {
			XmlDocumentReader reader = new XmlDocumentReader(null, new object());
			reader.Qr(true);
			reader.m(xml);
			this.ReadCertUsage(reader);
			reader.x("/TrustRequest/RespondByDate", this.respondByDate);
			reader.x("/TrustRequest/ResponseURL", this.responseUrl);
			reader.x("/TrustRequest/EndEntity/CertificateIdentifier/X509IssuerName", this.issuerName);
			reader.x("/TrustRequest/EndEntity/CertificateIdentifier/X509SerialNumber", this.serialNumber);
			reader.x("/TrustRequest/EndEntity/CertificateContentID", this.contentId);
		}

		public void pm(string xml) {
			XmlDocumentReader reader = new XmlDocumentReader(null, new object());
			reader.Qr(true);
			reader.m(xml);
			this.ReadCertStatus(reader);
			reader.x("/TrustResponse/CertificateReference/X509IssuerName", this.issuerName);
			reader.x("/TrustResponse/CertificateReference/X509SerialNumber", this.serialNumber);
			reader.x("/TrustResponse/ReasonForRejection", this.rejectionReason);
		}

		private string BuildCertUsage()
		{
			TextBuilder builder = new TextBuilder();
			// Each set bit writes one CertUsage line in ascending bit order; for example, 5 writes
			// tlsClient and then keyEncipherment, and 0 writes none.
			if ((this.certUsage & 1) == 1)
			{
				builder.hg("    <CertUsage>tlsClient</CertUsage>\r\n");
			}
			if ((this.certUsage & 2) == 2)
			{
				builder.hg("    <CertUsage>tlsServer</CertUsage>\r\n");
			}
			if ((this.certUsage & 4) == 4)
			{
				builder.hg("    <CertUsage>keyEncipherment</CertUsage>\r\n");
			}
			if ((this.certUsage & 8) == 8)
			{
				builder.hg("    <CertUsage>digitalSignature</CertUsage>\r\n");
			}
			return builder.H();
		}

		private string BuildCertStatus()
		{
			TextBuilder builder = new TextBuilder();
			if (this.certStatus == 0)
			{
				builder.hg("    <CertStatus></CertStatus>\r\n");
			}
			if (this.certStatus == 1)
			{
				builder.hg("    <CertStatus>Accepted</CertStatus>\r\n");
			}
			if (this.certStatus == 2)
			{
				builder.hg("    <CertStatus>Rejected</CertStatus>\r\n");
				// A reason line is written only for a rejection that has a non-empty reason.
				if (this.rejectionReason.w() > 0)
				{
					builder.hg(("    <ReasonForRejection>" + this.rejectionReason.x() + "</ReasonForRejection>\r\n"));
				}
			}
			return builder.H();
		}

		// Methods (private)
		private void ReadCertUsage(XmlDocumentReader reader) {
			string path = "/TrustRequest";
			// Starts from 0 so that only listed usages survive; unrecognised CertUsage text adds
			// no bit.
			this.certUsage = 0;
			if (reader.QY(path))
			{
				reader.QD(path);
				int count = reader.oR();
				int index = 0;
				while (index < count)
				{
					XmlElementNode element = (XmlElementNode)reader.oo().T(index);
					string elementName = element.j();
					if (Pb.fq(elementName, "CertUsage"))
					{
						string usage = element.QX();
						if (Pb.fq(usage, "tlsClient"))
						{
							this.certUsage |= 1;
						}
						else if (Pb.fq(usage, "tlsServer"))
						{
							this.certUsage |= 2;
						}
						else if (Pb.fq(usage, "keyEncipherment"))
						{
							this.certUsage |= 4;
						}
						else if (Pb.fq(usage, "digitalSignature"))
						{
							this.certUsage |= 8;
						}
					}
					index++;
				}
			}
		}

		/// <summary>
		/// Status becomes 0 unless the fragment says Accepted or Rejected, tested through
		/// TextValue.A.
		/// </summary>
		private void ReadCertStatus(XmlDocumentReader reader)
		{
			TextValue status = new TextValue();
			reader.x("/TrustResponse/CertStatus", status);
			this.certStatus = 0;
			if (status.A("Accepted"))
			{
				this.certStatus = 1;
				return;
			}
			if (status.A("Rejected"))
			{
				this.certStatus = 2;
			}
		}

		private void LoadCertificateInfo(bool normalizeIssuer)
		{
			try
			{
				CertificateObject cert = new CertificateObject(this.certStoreType, this.certStore, this.certStorePassword, this.certSubject);
				this.certificateData = cert.px();
				this.issuerName.H((normalizeIssuer ? this.NormalizeDistinguishedName(cert.pI()) : cert.pI()));
				this.serialNumber.H(Ivb.pj(cert.xa()));
			}
			catch (Exception ex)
			{
				throw new EdiEngineException(508, "Failed to initialize certificate information: " + EdiEngineException.G(ex));
			}
			// A content id is generated from IvI.b() only when none exists, and only after the
			// certificate was read successfully.
			if (this.contentId.w() == 0)
			{
				this.contentId.H(IvI.b());
			}
		}

		private void LoadMissingCertificateInfo(bool normalizeIssuer)
		{
			try
			{
				// The certificate is opened at most once, and only if something is missing; when
				// issuer and serial are both set, the store is never touched.
				CertificateObject cert = null;
				if (this.issuerName.w() == 0)
				{
					cert = new CertificateObject(this.certStoreType, this.certStore, this.certStorePassword, this.certSubject);
					this.issuerName.H((normalizeIssuer ? this.NormalizeDistinguishedName(cert.pI()) : cert.pI()));
				}
				if (this.serialNumber.w() == 0)
				{
					if (cert == null)
					{
						cert = new CertificateObject(this.certStoreType, this.certStore, this.certStorePassword, this.certSubject);
					}
					this.serialNumber.H(Ivb.pj(cert.xa()));
				}
			}
			catch (Exception ex)
			{
				throw new EdiEngineException(508, "Failed to initialize certificate information: " + EdiEngineException.G(ex));
			}
			if (this.contentId.w() == 0)
			{
				this.contentId.H(IvI.b());
			}
		}

		/// <summary>
		/// Rebuilds a comma-separated name with short keys expanded: E, S and T, matched after
		/// trimming and upper-casing, become EMAIL, ST and TITLE, and other keys are kept as
		/// written. For example, "CN=a,E=b" becomes "CN=a,EMAIL=b".
		/// </summary>
		private string NormalizeDistinguishedName(string name)
		{
			string[] parts = Pb.P(name, ",", true, false);
			var builder = new TextBuilder();
			for (int i = 0; i < parts.Length; i++)
			{
				if (i > 0)
				{
					builder.hg(",");
				}
				string[] pair = Pb.P(parts[i], "=", true, false);
				if (pair.Length == 2)
				{
					string key = pair[0].Trim().ToUpper();
					if (key.Equals("E"))
						builder.hg("EMAIL");
					else if (key.Equals("S"))
						builder.hg("ST");
					else if (key.Equals("T"))
						builder.hg("TITLE");
					else
						builder.hg(pair[0]);
					builder.hg("=");
					builder.hg(pair[1]);
				}
			}
			return builder.H();
		}

		/// <summary>
		/// Turns a hex serial into decimal text. Inputs shorter than 16 characters go straight to
		/// Pb.Dt. Longer ones are padded to even length, cut into bytes two characters at a time
		/// from the end, then laid out in the original order behind a leading zero byte for EA to
		/// render. For example, a 17-character string becomes 9 bytes in a 10-byte array. Any
		/// failure becomes error 508 naming the input.
		/// </summary>
		public static string pj(string hex)
		{
			try
			{
				if (hex.Length < 16)
				{
					return "" + Pb.Dt(hex);
				}
				if (hex.Length % 2 != 0)
				{
					hex = "0" + hex;
				}
				ByteBuffer bytes = new ByteBuffer();
				byte[] value = new byte[1];
				while (hex.Length > 0)
				{
					string text = Pb.fE(hex, hex.Length - 2);
					hex = Pb.W(hex, 0, hex.Length - 2);
					value[0] = (byte)Pb.Dc(text);
					bytes.d(value);
				}
				value = new byte[bytes.U() + 1];
				value[0] = 0;
				for (int i = 1; i < value.Length; i++)
				{
					value[i] = bytes.KP(bytes.U() - i);
				}
				return new EA(value).ToString();
			}
			catch (Exception)
			{
				throw new EdiEngineException(508, "Failed to convert hex string to decimal string (hex=" + hex + ").");
			}
		}

		/// <summary>
		/// Compares after trimming and left-padding the shorter side with zeros, so "123" and
		/// "0123" both become "0123" and match.
		/// </summary>
		private bool SerialNumbersMatch(string first, string second)
		{
			first = first.Trim();
			second = second.Trim();
			while (first.Length < second.Length)
			{
				first = "0" + first;
			}
			while (second.Length < first.Length)
			{
				second = "0" + second;
			}
			return Pb.fq(first, second);
		}

		/// <summary>
		/// Order does not matter. Both names must have the same number of comma-separated parts,
		/// and every part of the first needs a part in the second with an identical value and an
		/// equivalent attribute name. For example, "E=a,CN=b" matches "CN=b,EMAIL=a".
		/// </summary>
		private bool DistinguishedNamesMatch(string first, string second)
		{
			string[] firstParts = Pb.P(first, ",", true, false);
			string[] secondParts = Pb.P(second, ",", true, false);
			if (firstParts.Length != secondParts.Length)
			{
				return false;
			}
			string[] firstNames = new string[firstParts.Length];
			string[] firstValues = new string[firstParts.Length];
			string[] secondNames = new string[secondParts.Length];
			string[] secondValues = new string[secondParts.Length];
			for (int i = 0; i < firstParts.Length; i++)
			{
				string[] pair = Pb.P(firstParts[i], "=", true, false);
				firstNames[i] = pair[0];
				firstValues[i] = pair[1];
			}
			for (int j = 0; j < secondParts.Length; j++)
			{
				string[] pair = Pb.P(secondParts[j], "=", true, false);
				secondNames[j] = pair[0];
				secondValues[j] = pair[1];
			}
			for (int i = 0; i < firstParts.Length; i++)
			{
				bool matched = false;
				for (int j = 0; j < secondParts.Length; j++)
				{
					if (firstValues[i].Equals(secondValues[j]) && Ivb.AttributeNamesMatch(firstNames[i], secondNames[j]))
					{
						matched = true;
						break;
					}
				}
				if (!matched)
				{
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Names are compared after upper-casing, and E/EMAIL, S/ST and T/TITLE count as the same
		/// attribute in either order.
		/// </summary>
		private static bool AttributeNamesMatch(string first, string second)
		{
			first = first.ToUpper();
			second = second.ToUpper();
			return first.Equals(second) 
				|| (first.Equals("EMAIL") && second.Equals("E"))
				|| (first.Equals("E") && second.Equals("EMAIL"))
				|| (first.Equals("S") && second.Equals("ST"))
				|| (first.Equals("ST") && second.Equals("S"))
				|| (first.Equals("T") && second.Equals("TITLE"))
				|| (first.Equals("TITLE") && second.Equals("T"));
		}

		/// <summary>
		/// Returns false instead of throwing on any failure; it calls EV on a stream that was
		/// opened and ignores errors from that, and i() then keeps the bundle as the store.
		/// </summary>
		private bool TryStoreCertificate(string storeName, byte[] certificate)
		{
			FileOutputStream store = null;
			try
			{
				store = new FileOutputStream(storeName);
				store.cz(certificate);
				store.EX();
				store.EV();
				store = null;
				return true;
			}
			catch (Exception)
			{
				if (store != null)
				{
					try
					{
						store.EV();
						store = null;
					}
					catch (Exception)
					{
					}
				}
				return false;
			}
		}

		/// <summary>
		/// True when the configured store yields a certificate with non-empty data; any exception
		/// counts as false.
		/// </summary>
		public bool Km()
		{
			try
			{
				CertificateObject cert = new CertificateObject(this.certStoreType, this.certStore, this.certStorePassword, this.certSubject);
				return cert.px().Length > 0;
			}
			catch (Exception)
			{
				return false;
			}
		}

		/// <summary>
		/// An item is usable if its certificate loads, or if issuer and serial are both already
		/// known without it.
		/// </summary>
		public bool KO()
		{
			return this.Km() || (this.issuerName.w() > 0 && this.serialNumber.w() > 0);
		}

		/// <summary>
		/// Builds on a fresh Ivb(), whose default content id is overwritten by this one's, and the
		/// store bytes pass through Pb.G. If anything throws, base.Clone() is used instead.
		/// </summary>
		public override object Clone()
		{
			try
			{
				Ivb copy = new Ivb();
				copy.issuerName.H(this.issuerName.x());
				copy.serialNumber.H(this.serialNumber.x());
				copy.contentId.H(this.contentId.x());
				copy.respondByDate.H(this.respondByDate.x());
				copy.responseUrl.H(this.responseUrl.x());
				copy.rejectionReason.H(this.rejectionReason.x());
				copy.certUsage = this.certUsage;
				copy.certStatus = this.certStatus;
				copy.certStoreType = this.certStoreType;
				copy.certStore = Pb.G(this.certStore);
				copy.certStorePassword = this.certStorePassword;
				copy.certSubject = this.certSubject;
				return copy;
			}
			catch (Exception)
			{
				return base.Clone();
			}
		}
	}
}
