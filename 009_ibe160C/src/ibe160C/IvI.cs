/*
 * Models one EDIINT certificate exchange message, either a request or a response, and converts it
 * to and from XML. y() parses text, detects the root element, and fills in the request id, the
 * trading partner name, the origination stamp and a list of Ivb trust items. l() and q() write the
 * request and response forms, asking each Ivb for its own fragment. P() later attaches received
 * certificate bytes to the trust item whose content id matches. The request id and the origination
 * stamp are created the first time they are written if none was read or set.
 */
using System;

namespace ibe160C
{
	internal sealed class IvI
	{
		public IvI() {
			this.requestId = new TextValue();
			this.partnerName = new TextValue();
			this.messageOriginated = new TextValue();
			this.trustItems = new EngineArrayList();
			this.normalizeNames = true;
		}

		// Fields
		private TextValue requestId;
		private TextValue partnerName;
		private TextValue messageOriginated;
		/// <summary>
		/// Holds Ivb items in document order; parsing appends to this list rather than replacing
		/// it, so a second y() call adds to the first call's items.
		/// </summary>
		private EngineArrayList trustItems;
		/// <summary>
		/// Passed to each Ivb when writing, so that issuer names get E, S and T expanded to EMAIL,
		/// ST and TITLE; true by default.
		/// </summary>
		private bool normalizeNames;

		// Methods (public)
		public string w() {
			// Generates an id from IvI.b() only when none was read or set, so repeated calls
			// return the same id.
			if (this.requestId.w() == 0)
			{
				this.requestId.H(IvI.b());
			}
			return this.requestId.x();
		}

		public EngineArrayList S() {
			return this.trustItems;
		}

		public bool i() {
			return this.normalizeNames;
		}

		public void C(string value) {
			this.requestId.H(value);
		}

		public void F(string value) {
			this.partnerName.H(value);
		}

		public void T(bool value) {
			this.normalizeNames = value;
		}

		public string l() {
			TextBuilder builder = new TextBuilder();
			builder.hg("<?xml version=\"1.0\" standalone=\"yes\"?>\r\n");
			builder.hg("<EDIINTCertificateExchangeRequest\r\n");
			builder.hg("   xmlns=\"urn:ietf:params:xml:ns:ediintcertificateexchange\"\r\n");
			builder.hg("");
			builder.hg("   xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\"\r\n");
			builder.hg((("   requestId=\"" + this.w()) + "\">\r\n"));
			builder.hg("  <TradingPartnerInfo>\r\n");
			builder.hg((("    <Name qualifier=\"AS2\">" + this.partnerName.x()) + "</Name>\r\n"));
			builder.hg("    <MessageOriginated>\r\n");
			builder.hg((("      " + this.GetMessageOriginated()) + "\r\n"));
			builder.hg("    </MessageOriginated>\r\n");
			builder.hg("  </TradingPartnerInfo>\r\n");
			// Each trust item adds its TrustRequest fragment through pp(), which reloads issuer
			// and serial from its certificate store.
			int index = 0;
			while (index < this.trustItems.j())
			{
				builder.hg(((Ivb)this.trustItems.T(index)).pp(this.normalizeNames));
				index++;
			}
			builder.hg("</EDIINTCertificateExchangeRequest>");
			return builder.H();
		}

		public string q() {
			TextBuilder builder = new TextBuilder();
			builder.hg("<?xml version=\"1.0\"?>\r\n");
			builder.hg("<EDIINTCertificateExchangeResponse\r\n");
			builder.hg("   xmlns=\"urn:ietf:params:xml:ns:ediintcertificateexchange\"\r\n");
			builder.hg("");
			builder.hg("   xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\"\r\n");
			builder.hg((("   requestId=\"" + this.w()) + "\">\r\n"));
			builder.hg("  <TradingPartnerInfo>\r\n");
			builder.hg((("    <Name qualifier=\"AS2\">" + this.partnerName.x()) + "</Name>\r\n"));
			builder.hg("    <MessageOriginated>\r\n");
			builder.hg((("      " + this.GetMessageOriginated()) + "\r\n"));
			builder.hg("    </MessageOriginated>\r\n");
			builder.hg("  </TradingPartnerInfo>\r\n");
			int index = 0;
			while (index < this.trustItems.j())
			{
				// Responses use px(), which fills issuer and serial only when they are empty,
				// keeping values read from a request.
				builder.hg(((Ivb)this.trustItems.T(index)).px(this.normalizeNames));
				index++;
			}
			builder.hg("</EDIINTCertificateExchangeResponse>\r\n");
			return builder.H();
		}

		/// <summary>
		/// Returns 1 for a request, 2 for a response, and 0 when neither root element is present.
		/// </summary>
		public int y(string xml) {
			XmlDocumentReader reader = new XmlDocumentReader(null, new object());
			reader.Qr(true);
			reader.m(xml);
			if (reader.QY("/EDIINTCertificateExchangeRequest"))
			{
				this.ReadRequest(reader);
				return 1;
			}
			if (reader.QY("/EDIINTCertificateExchangeResponse"))
			{
				this.ReadResponse(reader);
				return 2;
			}
			return 0;
		}

		public void P(string contentId, byte[] certificateData, string storeName) {
			// Accepts an id wrapped in angle brackets: "<abc.p7b>" becomes "abc.p7b" before it is
			// compared with each item's content id through Pb.fq.
			if (contentId.StartsWith("<"))
			{
				contentId = Pb.fE(contentId, 1);
			}
			if (contentId.EndsWith(">"))
			{
				contentId = Pb.W(contentId, 0, contentId.Length - 1);
			}
			// Only the first matching item receives the bytes; if nothing matches, error 508 is
			// thrown with the stripped id.
			for (int i = 0; i < this.trustItems.j(); i++)
			{
				Ivb item = (Ivb)this.trustItems.T(i);
				if (Pb.fq(contentId, item.v()))
				{
					item.i(certificateData, storeName);
					return;
				}
			}
			throw new EdiEngineException(508, ("CEM Error: The certificate's ContentId cannot be found in the CEM XML. ContentId=" + contentId));
		}

		// Methods (private)
		private void ReadRequest(XmlDocumentReader reader) {
			reader.b("/EDIINTCertificateExchangeRequest", "requestId", this.requestId);
			reader.x("/EDIINTCertificateExchangeRequest/TradingPartnerInfo/Name", this.partnerName);
			reader.x("/EDIINTCertificateExchangeRequest/TradingPartnerInfo/MessageOriginated", this.messageOriginated);
			string path = "/EDIINTCertificateExchangeRequest";
			if (reader.QY(path))
			{
				reader.QD(path);
				int count = reader.oR();
				int index = 0;
				while (index < count)
				{
					XmlElementNode element = (XmlElementNode)reader.oo().T(index);
					string elementName = element.j();
					// Only TrustRequest children are kept. Each one's raw XML span (bbv to bbw) is
					// reparsed by a new Ivb created without a default content id, so the content
					// id comes from the XML.
					if (Pb.fq(elementName, "TrustRequest"))
					{
						string xml = reader.q(element.bbv, element.bbw);
						this.trustItems.Add(new Ivb(false));
						Ivb item = (Ivb)this.trustItems.T(this.trustItems.j() - 1);
						item.pa(xml);
					}
					index++;
				}
			}
		}

		private void ReadResponse(XmlDocumentReader reader)
		{
			reader.b("/EDIINTCertificateExchangeResponse", "requestId", this.requestId);
			reader.x("/EDIINTCertificateExchangeResponse/TradingPartnerInfo/Name", this.partnerName);
			reader.x("/EDIINTCertificateExchangeResponse/TradingPartnerInfo/MessageOriginated", this.messageOriginated);
			string path = "/EDIINTCertificateExchangeResponse";
			if (reader.QY(path))
			{
				reader.QD(path);
				int count = reader.oR();
				int index = 0;
				while (index < count)
				{
					XmlElementNode element = (XmlElementNode)reader.oo().T(index);
					string elementName = element.j();
					// Same walk as ReadRequest, but for TrustResponse children, which are parsed
					// by Ivb.pm.
					if (Pb.fq(elementName, "TrustResponse"))
					{
						string xml = reader.q(element.bbv, element.bbw);
						this.trustItems.Add(new Ivb(false));
						Ivb item = (Ivb)this.trustItems.T(this.trustItems.j() - 1);
						item.pm(xml);
					}
					index++;
				}
			}
		}

		private string GetMessageOriginated()
		{
			// Stamped once from a new CA instance (l("") followed by H()) and reused afterwards,
			// so a request and a response written from one object carry the same value.
			if (this.messageOriginated.w() == 0)
			{
				CA clock = new CA();
				string value = clock.l("") + clock.H();
				this.messageOriginated.H(value);
				return this.messageOriginated.x();
			}
			return this.messageOriginated.x();
		}

		public static string b() {
			return Pb.P();
		}
	}
}
