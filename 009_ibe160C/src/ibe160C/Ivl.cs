/*
 * Writes and reads an XML DeliveryHeader carrying a secure-transport flag, a timestamp, receiver
 * and sender partner identifications and a tracking id, each kept in a TextValue. The constructor
 * loads defaults through i(). QY builds the text with inherited element helpers, using
 * WritePartner for both partners. QN reads the same paths back, using ReadPartner for both, so the
 * two partner blocks share one shape. Each public getter and setter works on a single field.
 */
namespace ibe160C {
	internal sealed class Ivl : Ivv {
		/// <summary>
		/// Passed along with each domain when either partner is written; QN never changes it, so it
		/// only comes from i(string).
		/// </summary>
		private TextValue domainAttribute = new TextValue();
		
		private TextValue secureTransportRequired = new TextValue();
		
		private TextValue messageDateTime = new TextValue();
		
		private TextValue receiverDomain = new TextValue();
		
		private TextValue receiverIdentifier = new TextValue();
		
		private TextValue receiverLocation = new TextValue();
		
		private TextValue senderDomain = new TextValue();
		
		private TextValue senderIdentifier = new TextValue();
		
		private TextValue senderLocation = new TextValue();
		
		private TextValue trackingId = new TextValue();
		
		/// <summary>
		/// When true, QY starts with the XML declaration and DOCTYPE lines; K(bool) sets it.
		/// </summary>
		private bool includeProlog = true;
		
		public Ivl(object owner) : base(owner, "Delivery") {
			i();
		}

		/// <summary>
		/// Restores the defaults: secure transport on, both domains DUNS, everything else empty. A
		/// EdiEngineException thrown by a setter is swallowed, and base.OQ() still runs in the finally block.
		/// </summary>
		protected internal void i() {
			try {
				// Order of defaults: n secure flag, w timestamp, m receiver domain, A receiver id,
				// l receiver location, x sender domain, U sender id, o sender location, v tracking
				// id.
				this.n(true);
				this.w("");
				this.m("DUNS");
				this.A("");
				this.l("");
				this.x("DUNS");
				this.U("");
				this.o("");
				this.v("");
			} catch (EdiEngineException) {
			} finally {
				base.OQ();
			}
		}

		protected internal override string QY() {
			TextValue output = new TextValue();
			this.S(this.receiverDomain, "DUNS");
			this.S(this.senderDomain, "DUNS");
			if (this.includeProlog) {
				output.T("<?xml version=\"1.0\" encoding=\"UTF-8\" ?>\r\n");
				output.T("<!DOCTYPE DeliveryHeader SYSTEM \"DeliveryHeader_MS_V02_00.dtd\">\r\n");
			}
			// Element order is fixed: prolog, DeliveryHeader, secure flag, timestamp, receiver,
			// sender, tracking id, then the closing tag.
			this.K(output, "DeliveryHeader", 0, true);
			this.S(output, "isSecureTransportRequired", "AffirmationIndicator", this.secureTransportRequired, 2);
			this.S(output, "messageDateTime", "DateTimeStamp", this.messageDateTime, 1);
			this.WritePartner("messageReceiverIdentification", output, this.receiverDomain, this.receiverIdentifier, this.receiverLocation);
			this.WritePartner("messageSenderIdentification", output, this.senderDomain, this.senderIdentifier, this.senderLocation);
			this.S(output, "messageTrackingID", "InstanceIdentifier", this.trackingId, 1);
			this.cf(output, "DeliveryHeader", 0);
			return output.x();
		}

		/// <summary>
		/// Opens element and PartnerIdentification, and writes the domain only when domain.w() is
		/// positive. The identifier is always written, and locationID only when location.w() is
		/// positive. The two tags are then closed in reverse order so they nest.
		/// </summary>
		private void WritePartner(string element, TextValue output, TextValue domain, TextValue identifier, TextValue location) {
			this.K(output, element, 1, true);
			this.K(output, "PartnerIdentification", 2, true);
			bool present = domain.w() > 0;
			if (present) {
				this.T(output, "domain", "FreeFormText", this.domainAttribute.x(), domain, 3);
			}
			this.P(output, "GlobalBusinessIdentifier", identifier, 3);
			present = location.w() > 0;
			if (present) {
				this.S(output, "locationID", "Value", location, 3);
			}
			this.cf(output, "PartnerIdentification", 2);
			this.cf(output, element, 1);
		}

		/// <summary>
		/// Parses the header. Any domain other than DUNS fails with EdiEngineException 3008, for the receiver first
		/// and then the sender.
		/// </summary>
		protected internal override void QN() {
			// The flag and timestamp are read by absolute paths. Each ReadPartner call ends by
			// passing "../.." to x, matching the two levels in element + "/PartnerIdentification".
			this.cB(this.secureTransportRequired, "/DeliveryHeader/isSecureTransportRequired/AffirmationIndicator", true);
			this.T(this.messageDateTime, "/DeliveryHeader/messageDateTime/DateTimeStamp", "../..", true);
			this.ReadPartner("messageReceiverIdentification", this.receiverDomain, this.receiverIdentifier, this.receiverLocation);
			bool known = this.receiverDomain.A("DUNS");
			if (!known) {
				throw new EdiEngineException(3008, "Unknown value for message receiver domain.");
			}
			this.ReadPartner("messageSenderIdentification", this.senderDomain, this.senderIdentifier, this.senderLocation);
			known = this.senderDomain.A("DUNS");
			if (!known) {
				throw new EdiEngineException(3008, "Unknown value for message sender domain.");
			}
			this.cB(this.trackingId, "/DeliveryHeader/messageTrackingID/InstanceIdentifier", true);
		}

		private void ReadPartner(string element, TextValue domain, TextValue identifier, TextValue location) {
			this.x(element + "/PartnerIdentification", true);
			// When x("domain", false) is false, domain.H("DUNS") runs instead of reading
			// FreeFormText; likewise, no locationID leaves location as it was.
			bool missing = !this.x("domain", false);
			if (!missing) {
				this.T(domain, "FreeFormText/", "../..", true);
			} else {
				domain.H("DUNS");
			}
			this.T(identifier, "GlobalBusinessIdentifier", "..", true);
			missing = !this.x("locationID", false);
			if (!missing) {
				this.T(location, "Value/", "../..", true);
			}
			this.x("../..", true);
		}
		
		/// <summary>
		/// Getters read each TextValue through x(); setters go through the inherited S, and n
		/// through F, rather than assigning fields.
		/// </summary>
		public string K() {
			return this.messageDateTime.x();
		}
		
		public string w() {
			return this.receiverIdentifier.x();
		}
		
		public string A() {
			return this.receiverLocation.x();
		}
		
		public string m() {
			return this.senderIdentifier.x();
		}
		
		public string l() {
			return this.senderLocation.x();
		}
		
		public string U() {
			return this.trackingId.x();
		}
		
		public bool x() {
			return this.C(this.secureTransportRequired);
		}
		
		public void i(string value) {
			this.S(this.domainAttribute, value);
		}
		
		public void K(bool value) {
			this.includeProlog = value;
		}
		
		public void w(string value) {
			this.S(this.messageDateTime, value);
		}
		
		public void A(string value) {
			this.S(this.receiverIdentifier, value);
		}
		
		public void m(string value) {
			this.S(this.receiverDomain, value);
		}
		
		public void l(string value) {
			this.S(this.receiverLocation, value);
		}
		
		public void U(string value) {
			this.S(this.senderIdentifier, value);
		}
		
		public void x(string value) {
			this.S(this.senderDomain, value);
		}
		
		public void o(string value) {
			this.S(this.senderLocation, value);
		}
		
		public void v(string value) {
			this.S(this.trackingId, value);
		}
		
		public void n(bool value) {
			this.F(this.secureTransportRequired, value);
		}
	}
}
