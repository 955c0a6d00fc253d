/*
 * Holds one contact's vCard fields and the address-book state for a CardDAV client built on the
 * MSx base class, and passes each base-class callback on to the owning Mcd component as an event.
 * Card setters clear rawData, so the next upload or export is rebuilt by BuildVCard instead of
 * reusing text parsed from the server. Downloaded or queried cards go through VCardToXml, then
 * ReadContact, then SetRawData. SetRawData keeps the original text together with a snapshot of the
 * custom properties, and IsRawDataValid later checks that snapshot. ST finds address books with
 * three requests: the current user principal, its addressbook-home-set, and the collections inside
 * that home set.
 */
using System;

using nsoftware.IPWorks;
using ipw240P;

namespace ipw240P {
	/// <summary>
	/// Events reach the application only when the component passed to the constructor is an Mcd.
	/// With any other component every forwarding method below does nothing.
	/// </summary>
	internal sealed class MQP : MSx {
		/// <summary>
		/// Stays null when the component is not an Mcd, and every Fire forwarder checks it first,
		/// so events are then dropped without an error.
		/// </summary>
		private Mcd owner;
		/// <summary>
		/// Read and written through the DebugTrace config key. When true, ParseVCard reports the
		/// XML it generated from the card through BT with direction 0.
		/// </summary>
		internal bool uzu = false;
		/// <summary>
		/// Supplies the UID match, the property matches and any extra XML that BuildQueryXml puts
		/// into the addressbook-query body.
		/// </summary>
		private MQk filter = new MQk();
		private eaa addressbooks = new eaa();
		/// <summary>
		/// Absolute URL found by ST, made by joining the server's href to the scheme and host of
		/// the request URL. It is also readable and writable through the AddressbookHomeSet config
		/// key.
		/// </summary>
		private string addressbookHomeSet;
		/// <summary>
		/// Both fields are taken from PRODID and VERSION of the last parsed card and are emptied by
		/// ResetResponse.
		/// </summary>
		private string serverProductId;
		private string serverVersion;
		/// <summary>
		/// Used only as the xml:lang value of the MKCOL description. Empty means "en" is sent, and
		/// TC sets it back to empty.
		/// </summary>
		private string language;
		/// <summary>
		/// ADR entries: BuildVCard writes each one as its own line, and ReadContact appends one
		/// entry for every ADR element.
		/// </summary>
		private eaa addresses = new eaa();
		private eaa emails = new eaa();
		private eaa languages = new eaa();
		private eaa phoneNumbers = new eaa();
		private StringTriplet photo;
		/// <summary>
		/// Card text as last parsed or exported. An empty value means "rebuild from the fields".
		/// Kept non-null so the Length checks in IsRawDataValid and Mn are valid.
		/// </summary>
		private string rawData = "";
		/// <summary>
		/// Status of the current query entry. The propstat status is used first, and the
		/// response-level status when that one is empty.
		/// </summary>
		private string responseStatus;
		/// <summary>
		/// Newline-separated list. BuildVCard writes each line as its own LABEL line, and
		/// ReadContact joins repeated LABEL elements with "\n". IMPPs, members and related follow
		/// the same rule.
		/// </summary>
		private string addressLabels;
		/// <summary>
		/// Stored in raw form with any parameters, as ReadRawValue builds it, for example
		/// ";TYPE=work:text". The b writer then adds the property name without a second colon.
		/// Logo, publicKey, sound and timezone are kept the same way.
		/// </summary>
		private string agent;
		private StringTriplet anniversary;
		private StringTriplet birthday;
		private string categories;
		private string classification;
		/// <summary>
		/// Text of the card most recently downloaded, queried or built. ParseVCard hands it to
		/// SetRawData and to the ContactDetails event.
		/// </summary>
		private string contactData;
		private string eTag;
		private string formattedName;
		private string gender;
		private string geoLocation;
		private string impps;
		private string kind;
		private string logo;
		private string mailer;
		private string members;
		private string name;
		private string nickname;
		private string note;
		private string organization;
		private string productId;
		private string publicKey;
		private string related;
		private string revisionTime;
		private string role;
		private string sortString;
		private string sound;
		private string timezone;
		private string title;
		private string uid;
		private string contactUrl;
		private string version;
		private string xmlData;
		/// <summary>
		/// X- properties read from the card or added through V. F returns this list itself, so
		/// callers can change it without going through a setter.
		/// </summary>
		private eaa customProperties = new eaa();
		/// <summary>
		/// Copy taken when rawData was stored. IsRawDataValid compares it with customProperties to
		/// see whether the raw text still matches.
		/// </summary>
		private eaa customPropertiesSnapshot = new eaa();

		/// <summary>
		/// TC performs the full reset. An euS thrown while doing so is swallowed, so construction
		/// never fails for that reason.
		/// </summary>
		public MQP(object component, object context) : base(component, context) {
			if (component is Mcd) this.owner = (Mcd)component;
			try {
				TC();
			} catch (euS) {}
		}

		/// <summary>
		/// Raises ContactDetails once for each parsed card, and once for each query entry that
		/// carries no address data.
		/// </summary>
		public void  k(string resourceUrl, string statusLine, string etagValue, string cardData) {
			if (this.owner != null) this.owner.FireContactDetails(resourceUrl, statusLine, etagValue, cardData);
		}

		public override void  FireError(int code, string description) {
			if (this.owner != null) this.owner.FireError(code, description);
		}

		/// <summary>
		/// Raises the Transfer event first, then still runs the base handling.
		/// </summary>
		public override void  BT(int direction, long bytesTransferred, byte[] text) {
			if (this.owner != null) this.owner.FireTransfer(direction, bytesTransferred, vnm[direction].X(bytesTransferred), text);
			base.BT(direction, bytesTransferred, text);
		}

		public override void  NN(string connectionEvent, int statusCode, string description, string extra) {
			if (this.owner != null) this.owner.FireConnectionStatus(connectionEvent, statusCode, description);
		}

		public override void  QB(int statusCode, string description) {
			if (this.owner != null) this.owner.FireConnected(statusCode, description);
		}

		public override void  Qp(string field, string value) {
			if (this.owner != null && xtt == null) this.owner.FireHeader(field, value);
		}

		public override void  QE(string location, bool[] accept) {
			if (this.owner != null) this.owner.FireRedirect(location, accept);
		}

		public override void  BW(string httpVersion, int statusCode, string description) {
			if (this.owner != null) this.owner.FireStatus(httpVersion, statusCode, description);
		}

		public override void  WT(int direction) {
			if (this.owner != null) this.owner.FireStartTransfer(direction);
		}

		public override void  WW(int direction) {
			if (this.owner != null) this.owner.FireEndTransfer(direction);
		}

		public override void  jM(string cookieName, string cookieValue, string expires, string domain, string path, bool secure) {
			if (this.owner != null && xtt == null) this.owner.FireSetCookie(cookieName, cookieValue, expires, domain, path, secure);
		}

		/// <summary>
		/// Runs the base disconnect handling before the application sees the Disconnected event.
		/// </summary>
		public override void  QQ(int statusCode, string description) {
			base.QQ(statusCode, description);
			if (this.owner != null) {
				this.owner.FireDisconnected(statusCode, description);
			}
		}

		public override void  BS(int logLevel, string message, string logType) {
			if (this.owner != null) {
				this.owner.FireLog(logLevel, message, logType);
			}
		}

		public MQk i() {
			return filter;
		}

		public void  WO(MQk value) {
			filter = value;
		}

		public eaa F() {
			return customProperties;
		}

		public eaa q() {
			return addressbooks;
		}

		public StringTriplet e() {
			return anniversary;
		}

		/// <summary>
		/// Every card-field setter empties rawData, so a later Sy or Mn sends a card rebuilt by
		/// BuildVCard instead of stale server text.
		/// </summary>
		public void  Wx(StringTriplet value) {
			rawData = "";
			anniversary = value;
		}

		public StringTriplet X() {
			return this.birthday;
		}

		public void  Wv(StringTriplet value) {
			rawData = "";
			this.birthday = value;
		}

		public string d() {
			return eTag;
		}

		/// <summary>
		/// Unlike the card setters, this leaves rawData alone, because the ETag is not part of the
		/// card body.
		/// </summary>
		public void  WH(string value) {
			eTag = value;
		}

		public string Y() {
			return formattedName;
		}

		public void  WG(string value) {
			rawData = "";
			formattedName = value;
		}

		public string R() {
			return gender;
		}

		public void  Wr(string value) {
			rawData = "";
			gender = value;
		}

		public string t() {
			return kind;
		}

		public void  Wa(string value) {
			rawData = "";
			kind = value;
		}

		public string n() {
			return name;
		}

		public void  Wf(string value) {
			rawData = "";
			name = value;
		}

		public string k() {
			return this.nickname;
		}

		public void  WI(string value) {
			rawData = "";
			this.nickname = value;
		}

		public string u() {
			return note;
		}

		public void  WK(string value) {
			rawData = "";
			note = value;
		}

		public string z() {
			return organization;
		}

		public void  WL(string value) {
			rawData = "";
			organization = value;
		}

		public string Mi() {
			return role;
		}

		public void  WZ(string value) {
			rawData = "";
			role = value;
		}

		public string MF() {
			return title;
		}

		public void  SU(string value) {
			rawData = "";
			title = value;
		}

		public string Mq() {
			return uid;
		}

		public void  Sj(string value) {
			rawData = "";
			uid = value;
		}

		public string Me() {
			return version;
		}

		public void  SM(string value) {
			rawData = "";
			version = value;
		}

		public eaa MX() {
			return addresses;
		}

		public eaa Md() {
			return emails;
		}

		public eaa MY() {
			return languages;
		}

		public eaa MR() {
			return phoneNumbers;
		}

		public StringTriplet Mt() {
			return photo;
		}

		public void  SN(StringTriplet value) {
			rawData = "";
			photo = value;
		}

		/// <summary>
		/// Appends one custom property. Clearing rawData here makes the next upload include it, and
		/// the null check guards against a list emptied by ClearRawData paths.
		/// </summary>
		public void  V(string propertyName, string propertyValue) {
			rawData = "";
			if (customProperties == null) customProperties = new eaa();
			customProperties.Add((object)new StringTriplet(propertyName, propertyValue));
		}

		public void  X(string url, string target) {
			this.J(url, target);
		}

		/// <summary>
		/// Clears the last response fields, then sends an MKCOL request whose body BuildMkcolXml
		/// builds from the name and description.
		/// </summary>
		public void  s(string url, string displayName, string description) {
			this.ResetResponse();
			this.J(url, "MKCOL", BuildMkcolXml(displayName, description));
		}

		/// <summary>
		/// Uploads the current contact as text/vcard. The kept server text is sent only while
		/// IsRawDataValid confirms that the custom properties are unchanged. Otherwise BuildVCard
		/// supplies the body. The ETag is read from the response headers after the request.
		/// </summary>
		public void  Sy(string url) {
			this.ResetResponse();
			Sb();
			this.go("text/vcard");
			this.b(Sn().Y());
			if (IsRawDataValid()) gp(euT.JN(rawData)); else gp(euT.JN(this.BuildVCard()));
			base.WS(url);
			base.SL(5);
			UpdateETag();
		}

		public void  SB(string url) {
			Jb(url);
		}

		/// <summary>
		/// Same call as SB, followed by refreshing eTag from the response's ETag header.
		/// </summary>
		public void  Sp(string url) {
			Jb(url);
			UpdateETag();
		}

		/// <summary>
		/// Exports the card as text. Raw text must contain BEGIN:VCARD, otherwise error 704 is
		/// thrown. Calling SetRawData again retakes the custom-property snapshot. Without valid raw
		/// text, the card is built from the fields and also stored in contactData.
		/// </summary>
		public string Mn() {
			if (IsRawDataValid()) {
				string marker = "BEGIN:VCARD";
				int position = rawData.IndexOf(marker, System.StringComparison.Ordinal);
				if (position == -1) throw new euS(704, "Unable to export this item. Missing BEGIN:VCARD.");
				SetRawData(rawData);
				return rawData;
			} else {
				contactData = this.BuildVCard();
				return contactData;
			}
		}

		/// <summary>
		/// The base request method is set to OPTIONS only for this call. The finally block puts it
		/// back to empty even if the request throws.
		/// </summary>
		public void  SE(string url) {
			this.ResetContact();
			Sb();
			base.WS(url);
			It("OPTIONS");
			this.b(Sn().Y());
			try {
				gm(1);
			} finally {
				It("");
			}
		}

		/// <summary>
		/// Saves the value exposed as the Depth config, uses 2 for the REPORT, and restores the
		/// saved value in finally, so a failed query cannot leave Depth changed. The response is
		/// parsed only after the request succeeds.
		/// </summary>
		public void  SQ(string url) {
			this.ResetContact();
			int savedDepth = this.V();
			try {
				this.J(2);
				this.J(url, "REPORT", BuildQueryXml());
			} finally {
				this.J(savedDepth);
			}
			this.ParseQueryResponse(url);
		}

		/// <summary>
		/// Fetches a single card. The response body is decoded to text, kept in contactData, and
		/// parsed, which fills the fields and raises ContactDetails.
		/// </summary>
		public void  SD(string url) {
			this.ResetContact();
			Ct(url);
			contactData = euT.JH(JZ());
			ParseVCard(contactData);
		}

		/// <summary>
		/// Parses card text supplied by the caller, with no network request, after clearing every
		/// field.
		/// </summary>
		public void  SC(string data) {
			this.ResetContact();
			contactData = data;
			ParseVCard(data);
		}

		/// <summary>
		/// Address-book discovery. The caller's property list from base.z() is copied first,
		/// because each step replaces the list with its own property. The finally block restores
		/// the list and the saved Depth whether or not a step fails.
		/// </summary>
		public void  ST(string url) {
			eaa savedProperties = new eaa();
			eaa properties = base.z();
			MLF reader = new MLF();
			MIy xml = new MIy(this.owner, new object() );
			xml.GB(true);
			int savedDepth = this.V();
			for (int i = 0; i < properties.Count; i++) savedProperties.Add (properties [ i ]);
			try {
				properties.Clear();
				// Step one asks the given URL for current-user-principal and reads its href.
				properties.Add((object)new MBJ("current-user-principal"));
				JJ(url);
				xml.HH(euT.JH(JZ()));
				string principal = reader.X(xml, "/multistatus/response/propstat/prop/current-user-principal/href");
				properties.Clear();
				// Step two asks the principal, joined to the URL's scheme and host, for
				// addressbook-home-set.
				MBJ property = new MBJ("urn:ietf:params:xml:ns:carddav", "addressbook-home-set");
				properties.Add((object)property);
				JJ(CombineUrl(url, principal));
				xml.LD();
				xml.GB(true);
				xml.HH(euT.JH(JZ()));
				string homeSet = reader.X(xml, "/multistatus/response/propstat/prop/addressbook-home-set/href");
				addressbookHomeSet = CombineUrl(url, homeSet);
				properties.Clear();
				int childCount;
				for (int i = 0; i < savedProperties.Count; i++) properties.Add (savedProperties [ i ]);
				// Step three lists the home set with Depth 2. When the caller set no properties, a
				// default set is requested: resourcetype, displayname, getctag,
				// addressbook-description and max-resource-size.
				this.J(2);
				if (properties.Count == 0) {
					property = new MBJ("", "resourcetype");
					properties.Add((object)property);
					property = new MBJ("", "displayname");
					properties.Add((object)property);
					property = new MBJ("http://calendarserver.org/ns/", "getctag");
					properties.Add((object)property);
					property = new MBJ("urn:ietf:params:xml:ns:carddav", "addressbook-description");
					properties.Add((object)property);
					property = new MBJ("urn:ietf:params:xml:ns:carddav", "max-resource-size");
					properties.Add((object)property);
				}
				JJ(addressbookHomeSet);
				xml.LD();
				xml.GB(true);
				xml.HH(euT.JH(JZ()));
				// The previous list is dropped before the reply is checked, so a reply without a
				// multistatus root leaves no address books and throws error 202.
				addressbooks.Clear();
				if (!xml.GQ("/multistatus")) throw new euS(202, "Invalid response received");
				xml.GC("/multistatus");
				childCount = xml.Wi();
				// The XML child index is 1-based, so the loop runs from 1 through childCount
				// inclusive.
				for (int index = 1; !(index > childCount); index++) {
					// Only responses whose resourcetype contains an addressbook element are kept.
					// Other collections in the home set are skipped.
					if (xml.GQ("/multistatus/response[" + index.ToString() + "]/propstat/prop/resourcetype/addressbook")) {
						MQr addressbook = new MQr();
						addressbook.b("href", ResolveHref(url, reader.X(xml, "/multistatus/response[" + index.ToString() + "]/href")));
						xml.GC("/multistatus/response[" + index.ToString() + "]/propstat/prop");
						eaa children = xml.Lj();
						for (int childIndex = 0; childIndex < children.Count; childIndex++) {
							MIB child = (MIB)children[childIndex];
							// Prop children for which s() is positive are skipped. The rest are
							// copied onto the entry through b, next to the href.
							if (child.s() > 0) {
							} else {
								addressbook.b(child.b(), child.k());
							}
						}
						addressbooks.Add((object)addressbook);
					}
				}
			} finally {
				properties.Clear();
				for (int i = 0; i < savedProperties.Count; i++) properties.Add (savedProperties [ i ]);
				this.J(savedDepth);
			}
		}

		public void  k(string headerName, string headerValue) {
			this.b(headerName, headerValue);
		}

		/// <summary>
		/// Full reset: base state, then card fields, the filter and the address-book list. It
		/// registers the D, C and CS prefixes that TT, GetCardDavPrefix and TW rely on.
		/// </summary>
		public override void  TC() {
			base.TC();
			gK(true);
			base.Wp(60);
			addressbooks = new eaa();
			this.ResetContact();
			filter = new MQk();
			this.g("D", "DAV:");
			this.g("C", "urn:ietf:params:xml:ns:carddav");
			this.g("CS", "http://calendarserver.org/ns/");
			this.language = "";
			this.IQ(0L);
		}

		/// <summary>
		/// Updates the address book at the given index of the list ST built. An index outside 0 to
		/// Count-1 throws error 202. Only a non-empty display name or description is sent, so this
		/// call cannot clear either one. this.b() is called both before and after, and the finally
		/// block makes sure the second call runs.
		/// </summary>
		public void  q(string url, int index) {
			this.ResetResponse();
			if (index < 0 || index >= addressbooks.Count) {
				throw new euS(202, "Invalid Addressbook index");
			}
			MQr addressbook = (MQr)addressbooks[ index ];
			this.b();
			try {
				if (!euT.JD(addressbook.s())) {
					MBJ displayName = new MBJ("displayname");
					displayName.Wf(1);
					displayName.WK(addressbook.s());
					CJ(displayName);
				}
				if (!euT.JD(addressbook.c())) {
					MBJ description = new MBJ("urn:ietf:params:xml:ns:carddav", "addressbook-description");
					description.Wf(1);
					description.WK(addressbook.c());
					CJ(description);
				}
				Jw(url);
			} finally {
				this.b();
			}
		}

		public void  SW(string url) {
			this.Sy(url);
		}

		/// <summary>
		/// Config dispatch. When config.h() is true the current value is returned. Otherwise the
		/// value from config.R() is stored and an empty string is returned. Keys that hold card
		/// content also empty rawData. AddressbookHomeSet, ServerVersion, ServerProductId and
		/// DebugTrace do not, because they are not written into the card.
		/// </summary>
		protected internal override string WB(euk config) {
			if (config.P("AddressbookHomeSet")) {
				if (config.h()) return addressbookHomeSet; else {
					addressbookHomeSet = config.R();
					return "";
				}
			} else if (config.P("AddressLabels")) {
				if (config.h()) return addressLabels; else {
					addressLabels = config.R();
					rawData = "";
					return "";
				}
			} else if (config.P("Agent")) {
				if (config.h()) return agent; else {
					agent = config.R();
					rawData = "";
					return "";
				}
			} else if (config.P("Categories")) {
				if (config.h()) return categories; else {
					categories = config.R();
					rawData = "";
					return "";
				}
			} else if (config.P("Classification")) {
				if (config.h()) return classification; else {
					classification = config.R();
					rawData = "";
					return "";
				}
			} else if (config.P("ContactURL")) {
				if (config.h()) return contactUrl; else {
					contactUrl = config.R();
					rawData = "";
					return "";
				}
			} else if (config.P("GeoLocation")) {
				if (config.h()) return geoLocation; else {
					geoLocation = config.R();
					rawData = "";
					return "";
				}
			} else if (config.P("IMPPs")) {
				if (config.h()) return impps; else {
					impps = config.R();
					rawData = "";
					return "";
				}
			} else if (config.P("Logo")) {
				if (config.h()) return logo; else {
					logo = config.R();
					rawData = "";
					return "";
				}
			} else if (config.P("Mailer")) {
				if (config.h()) return this.mailer; else {
					this.mailer = config.R();
					rawData = "";
					return "";
				}
			} else if (config.P("Member")) {
				if (config.h()) return members; else {
					members = config.R();
					rawData = "";
					return "";
				}
			} else if (config.P("Related")) {
				if (config.h()) return related; else {
					related = config.R();
					rawData = "";
					return "";
				}
			} else if (config.P("PublicKey")) {
				if (config.h()) return publicKey; else {
					publicKey = config.R();
					rawData = "";
					return "";
				}
			} else if (config.P("RevisionTime")) {
				if (config.h()) return revisionTime; else {
					revisionTime = config.R();
					rawData = "";
					return "";
				}
			} else if (config.P("SortString")) {
				if (config.h()) return sortString; else {
					sortString = config.R();
					rawData = "";
					return "";
				}
			} else if (config.P("Sound")) {
				if (config.h()) return sound; else {
					sound = config.R();
					rawData = "";
					return "";
				}
			} else if (config.P("Timezone")) {
				if (config.h()) return timezone; else {
					timezone = config.R();
					rawData = "";
					return "";
				}
			} else if (config.P("XML")) {
				if (config.h()) return xmlData; else {
					xmlData = config.R();
					rawData = "";
					return "";
				}
			} else if (config.P("FullRequest")) {
				return euT.JH(vij) + euT.JH(vik.Y());
			} else if (config.P("FullResponse")) {
				// Status line, headers and decoded body, joined by CRLF.
				return Jt() + "\r\n" + wb() + "\r\n" +
					euT.JH(JZ());
			} else if (config.P("ServerVersion")) {
				if (config.h()) return serverVersion; else {
					serverVersion = config.R();
					return "";
				}
			} else if (config.P("ProductId")) {
				if (config.h()) return productId; else {
					productId = config.R();
					rawData = "";
					return "";
				}
			} else if (config.P("ServerProductId")) {
				if (config.h()) return serverProductId; else {
					serverProductId = config.R();
					return "";
				}
			} else if (config.P("DebugTrace")) {
				if (config.h()) return uzu ? "True" : "False"; else {
					uzu = config.J();
					return "";
				}
			} else if (config.P("AuthScheme")) {
				if (config.h()) return JG().ToString()
					?? ""; else {
					Ij(config.P());
					return "";
				}
			} else if (config.P("StatusLine") && config.h()) {
				return Jt();
			} else if (config.P("Depth")) {
				if (config.h()) return this.V().ToString()
					?? ""; else {
					this.J(config.P());
					return "";
				}
			} else return base.WB(config);
		}

		/// <summary>
		/// The order matters. The header must open with BEGIN:VCARD and the footer must close with
		/// END:VCARD, around all the properties.
		/// </summary>
		private string BuildVCard() {
			euH builder = new euH();
			this.WriteHeader(builder);
			WriteProperties(builder);
			this.WriteFooter(builder);
			return builder.vT();
		}

		/// <summary>
		/// Also sets the request content type to text/vcard, so any path that builds a card
		/// prepares that header.
		/// </summary>
		private void  WriteHeader(euH builder) {
			base.go("text/vcard");
			c(builder, "BEGIN", "VCARD");
			c(builder, "PRODID", productId);
			c(builder, "VERSION", version);
		}

		/// <summary>
		/// The c and q writers skip empty values, so fields that were never set produce no line at
		/// all. Custom properties are written last under their stored names.
		/// </summary>
		private void  WriteProperties(euH builder) {
			c(builder, "UID", Mq());
			if (this.e() != null) q(builder, "ANNIVERSARY", this.e().X(), this.e().Y());
			if (this.X() != null) q(builder, "BDAY", this.X().X(), this.X().Y());
			c(builder, "FN", this.Y());
			c(builder, "GENDER", this.R());
			c(builder, "KIND", t());
			c(builder, "N", n());
			c(builder, "NICKNAME", this.k());
			c(builder, "NOTE", u());
			c(builder, "ORG", this.z());
			c(builder, "ROLE", Mi());
			c(builder, "TITLE", this.MF());
			if (Mt() != null) q(builder, "PHOTO", Mt().X(), Mt().Y());
			b(builder, "AGENT", agent);
			c(builder, "CATEGORIES", categories);
			c(builder, "CLASS", classification);
			c(builder, "GEO", geoLocation);
			b(builder, "LOGO", logo);
			c(builder, "MAILER", this.mailer);
			b(builder, "KEY", publicKey);
			c(builder, "REV", revisionTime);
			c(builder, "SORT-STRING", sortString);
			b(builder, "SOUND", sound);
			b(builder, "TZ", timezone);
			c(builder, "URL", contactUrl);
			c(builder, "XML", xmlData);

			eaa list = MX();
			for (int i = 0; i < list.Count; i++) {
				StringTriplet item = (StringTriplet)list[ i ];
				q(builder, "ADR", item.X(), item.Y());
			}

			list = this.Md();
			for (int i = 0; i < list.Count; i++) {
				StringTriplet item = (StringTriplet)list[ i ];
				q(builder, "EMAIL", item.X(), item.Y());
			}

			list = MY();
			for (int i = 0; i < list.Count; i++) {
				StringTriplet item = (StringTriplet)list[ i ];
				q(builder, "LANG", item.X(), item.Y());
			}

			list = MR();
			for (int i = 0; i < list.Count; i++) {
				StringTriplet item = (StringTriplet)list[ i ];
				q(builder, "TEL", item.X(), item.Y());
			}

			// Multi-line fields are split at "\n". For example "a\nb\n" gives three entries, and
			// the final empty entry is skipped by b.
			list = SplitLines(addressLabels);
			for (int i = 0; i < list.Count; i++) b(builder, "LABEL", (string)list[ i ]);
			list = SplitLines(impps);
			for (int i = 0; i < list.Count; i++) b(builder, "IMPP", (string)list[ i ]);
			list = SplitLines(members);
			for (int i = 0; i < list.Count; i++) b(builder, "MEMBER", (string)list[ i ]);
			list = SplitLines(related);
			for (int i = 0; i < list.Count; i++) b(builder, "RELATED", (string)list[ i ]);

			for (int i = 0; i < customProperties.Count; i++) {
				StringTriplet item = (StringTriplet)customProperties[ i ];
				q(builder, item.g(), item.X(), item.Y());
			}
		}

		private void  WriteFooter(euH builder) {
			c(builder, "END", "VCARD");
		}

		/// <summary>
		/// Clears only the per-response values: status, card text, ETag, the server's PRODID and
		/// VERSION, and the WS value.
		/// </summary>
		private void  ResetResponse() {
			this.responseStatus = "";
			this.contactData = "";
			this.eTag = "";
			serverProductId = "";
			serverVersion = "";
			this.WS("");
		}

		/// <summary>
		/// Returns every card field to empty, with VERSION 4.0 and a fixed PRODID, and also calls
		/// ResetResponse. Each query entry starts from this state.
		/// </summary>
		private void  ResetContact() {
			customProperties = new eaa();
			rawData = "";
			version = "4.0";
			productId = "/Example Vendor IPWorks CardDAV Component - www.vendor.example";
			addressLabels = "";
			agent = "";
			anniversary = null;
			this.birthday = null;
			categories = "";
			classification = "";
			contactData = "";
			eTag = "";
			formattedName = "";
			gender = "";
			geoLocation = "";
			impps = "";
			kind = "";
			logo = "";
			this.mailer = "";
			members = "";
			name = "";
			this.nickname = "";
			note = "";
			organization = "";
			publicKey = "";
			related = "";
			revisionTime = "";
			role = "";
			sortString = "";
			sound = "";
			timezone = "";
			title = "";
			uid = "";
			contactUrl = "";
			xmlData = "";
			addresses = new eaa();
			emails = new eaa();
			languages = new eaa();
			phoneNumbers = new eaa();
			photo = null;
			this.ResetResponse();
		}

		/// <summary>
		/// Drops both the raw text and its snapshot, so IsRawDataValid compares against an empty
		/// list next time.
		/// </summary>
		private void  ClearRawData() {
			rawData = "";
			customPropertiesSnapshot = null;
		}

		/// <summary>
		/// Null or empty data clears the raw state. Otherwise each custom property is copied into
		/// the snapshot before the text is kept.
		/// </summary>
		private void  SetRawData(string data) {
			if (( ( data )  ==  ( null ) || (data).Length == 0)) {
				ClearRawData();
			} else {
				customPropertiesSnapshot = new eaa();
				for ( int i = 0; customProperties != null && i < customProperties.Count; i++ ) customPropertiesSnapshot.Add(
					(object)StringTriplet.q(customProperties [ i ] )
				);
				rawData = data;
			}
		}

		/// <summary>
		/// Raw text counts as valid only when the custom properties match the snapshot in count
		/// and, pair by pair, in content. F exposes the live list, so an in-place edit there never
		/// clears rawData, and this check catches it. Any mismatch clears the raw state and returns
		/// false, so later calls also rebuild.
		/// </summary>
		private bool IsRawDataValid() {
			if (( ( rawData )  !=  ( null ) && (rawData).Length > 0)) {
				eaa current = customProperties;
				eaa snapshot = customPropertiesSnapshot;
				if (current == null) current = new eaa();
				if (snapshot == null) snapshot = new eaa();
				if (! (current.Count == snapshot.Count)) {
					ClearRawData();
					return false;
				} else {
					for (int i = 0; i < current.Count; i++) {
						if (! StringTriplet.s(current[i], snapshot[i])) {
							ClearRawData();
							return false;
						}
					}
					return true;
				}
			} else {
				ClearRawData();
				return false;
			}
		}

		/// <summary>
		/// Builds the addressbook-query body. getetag is always requested, and address-data only
		/// when filter.b() is true. A non-empty UID adds a UID text-match. Each filter property
		/// adds a prop-filter, which is empty when its match text is empty. filter.m() is then
		/// appended unescaped before the filter is closed.
		/// </summary>
		private string BuildQueryXml() {
			euH builder = new euH();
			string davPrefix = this.TT();
			string cardPrefix = GetCardDavPrefix();
			builder.aj("<?xml version=\"1.0\" encoding=\"utf-8\"?>\r\n<" + cardPrefix + "addressbook-query" + base.i() + ">\r\n");
			R(builder, davPrefix, "prop");
			if (filter == null) filter = new MQk();
			V(builder, davPrefix, "getetag", "");
			if (filter.b()) {
				V(builder, cardPrefix, "address-data", "");
			}
			l(builder, davPrefix, "prop");
			R(builder, cardPrefix, "filter");
			if ((filter.h()).Length > 0) {
				e(builder, cardPrefix, "prop-filter", "name=\"UID\"");
				V(builder, cardPrefix, "text-match", filter.h());
				l(builder, cardPrefix, "prop-filter");
			}
			if ((filter.X()).Length > 0) {
				// filter.R() runs before vai and C are read, and the two lists are read by the
				// same index i.
				filter.R();
				int i = 0;
				for ( ; i < filter.vai.Count; i++) {
					string attributes = "name=\"" + ( (string)filter.vai[i])  + "\"";
					string matchText = (string)filter.C [ i ];
					if ((matchText).Length > 0) {
						e(builder, cardPrefix, "prop-filter", attributes);
						V(builder, cardPrefix, "text-match", matchText);
						l(builder, cardPrefix, "prop-filter");
					} else {
						k(builder, cardPrefix, "prop-filter", "", attributes);
					}
				}
			}
			l(builder, cardPrefix, "filter");
			builder.aj(filter.m());
			l(builder, cardPrefix, "addressbook-query");
			return builder.vT();
		}

		/// <summary>
		/// An empty body raises error event 701 instead of throwing. A root name without
		/// "multistatus" throws 700. Each response child resets the contact, so entries never share
		/// fields. A child with card data raises ContactDetails through ParseVCard. One without
		/// raises it directly with empty data. TQ runs after each entry.
		/// </summary>
		private void  ParseQueryResponse(string url) {
			if (JZ().Length == 0) {
				FireError(701, "Addressbook is empty.");
			} else {
				MLF reader = new MLF();
				MIy xml = new MIy(this.owner, new object() );
				xml.GB(true);
				xml.HL(true);
				xml.HH(euT.JH(JZ()));
				xml.GC("/");
				if (xml.WR().IndexOf("multistatus", System.StringComparison.Ordinal) == -1) throw new euS(700, "Unrecognized response.");
				int count = xml.Wi();
				for (int i = 0; i < count; i++) {
					this.ResetContact();
					this.WS(ResolveHref(url, reader.h(xml, "/multistatus/[%i]/href", i)));
					this.responseStatus = reader.h(xml, "/multistatus/[%i]/propstat/status", i);
					this.WH(reader.h(xml, "/multistatus/[%i]/propstat/prop/getetag", i));
					contactData = reader.h(xml, "/multistatus/[%i]/propstat/prop/address-data", i);
					if ((this.responseStatus).Length == 0) {
						this.responseStatus = reader.h(xml, "/multistatus/[%i]/status", i);
					}
					if ((contactData).Length > 0) ParseVCard(contactData); else this.k(TD(), this.responseStatus, this.d(), contactData);
					this.TQ();
				}
			}
		}

		/// <summary>
		/// Converts the card to XML and reads it. VERSION defaults to 4.0 when the card has none.
		/// SetRawData must follow ReadContact, because the setters ReadContact calls empty rawData.
		/// The event is raised last, with the fields already filled.
		/// </summary>
		private void  ParseVCard(string data) {
			string xmlText = VCardToXml(data);
			if (uzu) {
				this.BT(0, 0L, euT.JN(xmlText));
			}
			MIy xml = new MIy(this.owner, new object() );
			xml.HL(true);
			xml.GB(true);
			xml.HH(xmlText);
			MLF reader = new MLF();
			serverProductId = reader.X(xml, "/VCARD/PRODID");
			serverVersion = reader.X(xml, "/VCARD/VERSION");
			version = reader.X(xml, "/VCARD/VERSION");
			if ((version).Length == 0) version = "4.0";
			this.ReadContact(xml, "/VCARD");
			SetRawData(contactData);
			this.k(TD(), this.responseStatus, this.d(), contactData);
		}

		/// <summary>
		/// Single-value fields go through the setters. Agent, logo, key, sound and TZ keep their
		/// parameters in raw form. ANNIVERSARY, BDAY and PHOTO are taken once each. Repeating
		/// children are then scanned by 1-based index. ADR, EMAIL, LANG and TEL are appended to
		/// their lists, LABEL, IMPP, MEMBER and RELATED are joined with "\n", X- names go to the
		/// custom properties, and any other name is ignored.
		/// </summary>
		private void  ReadContact(MIy xml, string root) {
			MLF reader = new MLF();
			xml.GC(root);
			Sj(reader.o(xml, root, "/UID"));
			WG(reader.o(xml, root, "/FN"));
			this.Wr(reader.o(xml, root, "/GENDER"));
			this.Wa(reader.o(xml, root, "/KIND"));
			Wf(reader.o(xml, root, "/N"));
			this.WI(reader.o(xml, root, "/NICKNAME"));
			WK(reader.o(xml, root, "/NOTE"));
			this.WL(reader.o(xml, root, "/ORG"));
			WZ(reader.o(xml, root, "/ROLE"));
			SU(reader.o(xml, root, "/TITLE"));
			agent = ReadRawValue(xml, root + "/AGENT");
			categories = reader.o(xml, root, "/CATEGORIES");
			classification = reader.o(xml, root, "/CLASS");
			geoLocation = reader.o(xml, root, "/GEO");
			logo = ReadRawValue(xml, root + "/LOGO");
			this.mailer = reader.o(xml, root, "/MAILER");
			productId = reader.o(xml, root, "/PRODID");
			publicKey = ReadRawValue(xml, root + "/KEY");
			revisionTime = reader.o(xml, root, "/REV");
			sortString = reader.o(xml, root, "/SORT-STRING");
			sound = ReadRawValue(xml, root + "/SOUND");
			timezone = ReadRawValue(xml, root + "/TZ");
			contactUrl = reader.o(xml, root, "/URL");
			xmlData = reader.o(xml, root, "/XML");
			int count;
			if (xml.GT(root + "/ANNIVERSARY")) {
				StringTriplet property = new StringTriplet();
				property.V(xml.WR());
				property.X(xml.Wc());
				string parameters = "";
				// Attributes are joined as name=value pairs with ";". For example, TYPE=home and
				// PREF=1 give "TYPE=home;PREF=1".
				for (int i = 0; i < xml.Ls(); i++) {
					parameters += (i == 0 ? "" : ";");
					parameters = parameters + xml.HW(i) + "=" + xml.HS(i);
				}
				property.k(parameters);
				this.Wx(property);
			}
			if (xml.GT(root + "/BDAY")) {
				StringTriplet property = new StringTriplet();
				property.V(xml.WR());
				property.X(xml.Wc());
				string parameters = "";
				for (int i = 0; i < xml.Ls(); i++) {
					parameters += (i == 0 ? "" : ";");
					parameters = parameters + xml.HW(i) + "=" + xml.HS(i);
				}
				property.k(parameters);
				Wv(property);
			}
			if (xml.GT(root + "/PHOTO")) {
				StringTriplet property = new StringTriplet();
				property.V(xml.WR());
				property.X(xml.Wc());
				string parameters = "";
				for (int i = 0; i < xml.Ls(); i++) {
					parameters += (i == 0 ? "" : ";");
					parameters = parameters + xml.HW(i) + "=" + xml.HS(i);
				}
				property.k(parameters);
				this.SN(property);
			}
			xml.GC(root);
			count = xml.Wi();
			for (int index = 1; !(index > count); index++) {
				xml.GC(root + "/[" + index.ToString() + "]");
				if (xml.WR().Equals("ADR")) {
					StringTriplet property = new StringTriplet();
					property.V(xml.WR());
					property.X(xml.Wc());
					string parameters = "";
					for (int i = 0; i < xml.Ls(); i++) {
						parameters += (i == 0 ? "" : ";");
						parameters = parameters + xml.HW(i) + "=" + xml.HS(i);
					}
					property.k(parameters);
					MX().Add((object)property);
				} else if (xml.WR().Equals("EMAIL")) {
					StringTriplet property = new StringTriplet();
					property.V(xml.WR());
					property.X(xml.Wc());
					string parameters = "";
					for (int i = 0; i < xml.Ls(); i++) {
						parameters += (i == 0 ? "" : ";");
						parameters = parameters + xml.HW(i) + "=" + xml.HS(i);
					}
					property.k(parameters);
					this.Md().Add((object)property);
				} else if (xml.WR().Equals("LANG")) {
					StringTriplet property = new StringTriplet();
					property.V(xml.WR());
					property.X(xml.Wc());
					string parameters = "";
					for (int i = 0; i < xml.Ls(); i++) {
						parameters += (i == 0 ? "" : ";");
						parameters = parameters + xml.HW(i) + "=" + xml.HS(i);
					}
					property.k(parameters);
					MY().Add((object)property);
				} else if (xml.WR().Equals("TEL")) {
					StringTriplet property = new StringTriplet();
					property.V(xml.WR());
					property.X(xml.Wc());
					string parameters = "";
					for (int i = 0; i < xml.Ls(); i++) {
						parameters += (i == 0 ? "" : ";");
						parameters = parameters + xml.HW(i) + "=" + xml.HS(i);
					}
					property.k(parameters);
					MR().Add((object)property);
				} else if (xml.WR().Equals("LABEL")) addressLabels = addressLabels + ((addressLabels).Length == 0 ? "" : "\n") + ReadRawProperty(xml); else if (xml.WR().Equals("IMPP")) impps = impps + ((impps).Length == 0 ? "" : "\n") + ReadRawProperty(xml); else if (xml.WR().Equals("MEMBER")) members = members + ((members).Length == 0 ? "" : "\n") + ReadRawProperty(xml); else if (xml.WR().Equals("RELATED")) related = related + ((related).Length == 0 ? "" : "\n") + ReadRawProperty(xml); else if (xml.WR().StartsWith("X-", System.StringComparison.Ordinal)) {
					StringTriplet property = new StringTriplet();
					property.V(xml.WR());
					property.X(xml.Wc());
					string parameters = "";
					for (int i = 0; i < xml.Ls(); i++) {
						parameters += (i == 0 ? "" : ";");
						parameters = parameters + xml.HW(i) + "=" + xml.HS(i);
					}
					property.k(parameters);
					F().Add((object)property);
				}
			}
		}

		/// <summary>
		/// Returns "D:" unless a DAV: namespace is registered with a different non-empty prefix.
		/// The last such match wins, so prefix "d" gives "d:".
		/// </summary>
		protected internal override string TT() {
			string prefix = "D:";
			for (int i = 0; i < wyh.Count; i++) {
				MIr ns = (MIr)wyh[i];
				if (ns.V().Equals("DAV:") && (ns.X()).Length > 0 && !ns.X().Equals("D")) {
					prefix = ((MIr)wyh[i]).X() + ":";
				}
			}
			return prefix;
		}

		/// <summary>
		/// Same rule for the CardDAV namespace, with "C:" as the default.
		/// </summary>
		private string GetCardDavPrefix() {
			string prefix = "C:";
			for (int i = 0; i < wyh.Count; i++) {
				MIr ns = (MIr)wyh[i];
				if (ns.V().Equals("urn:ietf:params:xml:ns:carddav") && (ns.X()).Length > 0 && !ns.X().Equals("C")) {
					prefix = ((MIr)wyh[i]).X() + ":";
				}
			}
			return prefix;
		}

		/// <summary>
		/// Makes sure all three namespaces are registered. An entry with an empty prefix gets D, C
		/// or CS, and a missing namespace is added with its default prefix.
		/// </summary>
		protected internal override void  TW() {
			bool hasDav = false;
			bool hasCardDav = false;
			bool hasCalendarServer = false;
			for (int i = 0; i < wyh.Count; i++) {
				MIr ns = (MIr)wyh[i];
				if ("DAV:".Equals(ns.V())) {
					if (euT.JD(ns.X())) ns.J("D");
					hasDav = true;
				}
				if ("urn:ietf:params:xml:ns:carddav".Equals(ns.V())) {
					if (euT.JD(ns.X())) ns.J("C");
					hasCardDav = true;
				}
				if ("http://calendarserver.org/ns/".Equals(ns.V())) {
					if (euT.JD(ns.X())) ns.J("CS");
					hasCalendarServer = true;
				}
			}
			if (! hasDav) wyh.Add((object)new MIr("DAV:", "D"));
			if (! hasCardDav) wyh.Add((object)new MIr("urn:ietf:params:xml:ns:carddav", "C"));
			if (! hasCalendarServer) wyh.Add((object)new MIr("http://calendarserver.org/ns/", "CS"));
		}

		/// <summary>
		/// resourcetype holds a collection and an addressbook element, both self-closing because
		/// their value is null. The description carries xml:lang, which is "en" when language is
		/// empty.
		/// </summary>
		private string BuildMkcolXml(string displayName, string description) {
			euH builder = new euH();
			string davPrefix = this.TT();
			string cardPrefix = GetCardDavPrefix();
			builder.aj("<?xml version=\"1.0\" encoding=\"utf-8\"?>");
			builder.aj("\r\n<" + davPrefix + "mkcol" + base.i() + ">\r\n");
			builder.aj("<" + davPrefix + "set>\r\n<" + davPrefix + "prop>\r\n");
			R(builder, davPrefix, "resourcetype");
			V(builder, davPrefix, "collection", (string)null);
			V(builder, cardPrefix, "addressbook", (string)null);
			l(builder, davPrefix, "resourcetype");
			if (! euT.JD(displayName)) V(builder, davPrefix, "displayname", displayName);
			if (! euT.JD(description)) {
				string attributes = "xml:lang=\"" + ((this.language).Length == 0 ? "en" : this.language) + "\"";
				k(builder, cardPrefix, "addressbook-description", description, attributes);
			}
			builder.aj("</" + davPrefix + "prop>\r\n</" + davPrefix + "set>\r\n</" + davPrefix + "mkcol>\r\n");
			return builder.vT();
		}

		/// <summary>
		/// A reply without an ETag header leaves eTag empty, not holding the previous value.
		/// </summary>
		private void  UpdateETag() {
			MBS header = MWg.m(viu, "ETag");
			if (header == null) this.WH(""); else this.WH(header.X());
		}

		internal static void  R(euH builder, string prefix, string element) {
			e(builder, prefix, element, "");
		}

		/// <summary>
		/// Adds a separating space unless the attributes already begin with one. The attributes
		/// text is written as given, without escaping.
		/// </summary>
		internal static void  e(euH builder, string prefix, string element, string attributes) {
			builder.aj("<" + prefix + element);
			if ((attributes).Length > 0) {
				if (!(attributes [ 0 ] == ' ')) builder.aD(' ');
				builder.aj(attributes);
			}
			builder.aj(">\r\n");
		}

		internal static void  l(euH builder, string prefix, string element) {
			builder.aj("</" + prefix + element + ">\r\n");
		}

		internal static void  V(euH builder, string prefix, string element, string value) {
			k(builder, prefix, element, value, "");
		}

		/// <summary>
		/// A null or empty value gives a self-closing element. Any other value is escaped between
		/// an opening and a closing tag.
		/// </summary>
		internal static void  k(euH builder, string prefix, string element, string value, string attributes) {
			builder.aj("<" + prefix + element);
			if ((attributes).Length > 0) {
				if (!( attributes [ 0 ] == ' ' )) builder.aD(' ');
				builder.aj(attributes);
			}
			if (( ( value )  ==  ( null ) || (value).Length == 0)) {
				builder.aj("/>\r\n");
			} else builder.aj(">" + EscapeXml(value) + "</" + prefix + element + ">\r\n");
		}

		internal static void  c(euH builder, string propertyName, string value) {
			q(builder, propertyName, value, "");
		}

		/// <summary>
		/// Writes one content line as NAME;PARAMS:VALUE plus CRLF, and nothing at all when the
		/// value is empty. For example, TEL with value 123 and parameters TYPE=cell gives
		/// "TEL;TYPE=cell:123".
		/// </summary>
		internal static void  q(euH builder, string propertyName, string value, string parameters) {
			if (( ( value )  !=  ( null ) && (value).Length > 0)) {
				builder.aj(propertyName);
				if ((parameters).Length > 0) builder.aj(";" + parameters);
				builder.aj(":" + value + "\r\n");
			}
		}

		/// <summary>
		/// Writes a raw-form value. When it begins with ";" it already carries its parameters and
		/// colon, so no extra colon is added. For example ";TYPE=work:x" gives "LOGO;TYPE=work:x".
		/// </summary>
		internal static void  b(euH builder, string propertyName, string value) {
			if (( ( value )  !=  ( null ) && (value).Length > 0)) {
				builder.aj(propertyName);
				if (value.StartsWith(";", System.StringComparison.Ordinal)) builder.aj(value + "\r\n"); else builder.aj(":" + value + "\r\n");
			}
		}

		private static string CombineUrl(string url, string path) {
			int schemeIndex = url.IndexOf("://", System.StringComparison.Ordinal);
			int index = url.IndexOf("/", ( schemeIndex < 0 ? 0 : schemeIndex + 3 ), System.StringComparison.Ordinal);
			if (index < 0 && schemeIndex >= 0 && url.Length > schemeIndex + 3) index = url.Length;
			if (index < 0) throw new euS(202, "Invalid URL: " + url);
			string root = euT.Sy(url, 0, index);
			path = euT.CJ(path);
			if (! path.StartsWith("/", System.StringComparison.Ordinal)) {
				path = "/" + path;
			}
			return root + path;
		}

		/// <summary>
		/// Only hrefs that start with "/" are joined to the request's host. Any other href, such as
		/// a full URL, is returned unchanged.
		/// </summary>
		private static string ResolveHref(string url, string href) {
			if (! href.StartsWith("/", System.StringComparison.Ordinal)) return href; else return CombineUrl(url, href);
		}

		/// <summary>
		/// First turns line endings into CRLF: a lone LF gets a CR before it, and a lone CR gets an
		/// LF after it. BEGIN and END lines become the open and close tags named by their value,
		/// which gives the VCARD root that ParseVCard queries. For other lines, the first ";" token
		/// is the element name and name=value tokens become quoted, unfolded and escaped
		/// attributes. Tokens without exactly one "=" are copied as they are.
		/// </summary>
		private static string VCardToXml(string data) {
			euH builder = new euH();
			eaa lines = new eaa();
			eaT normalized=new eaT();
			for (int i = 0; i < data.Length; i++) {
				if (i > 0 && data[i] == '\n' && ! (data[i - 1] == '\r')) normalized.aj ('\r');
				normalized.aj (data[i]);
				if (data[i] == '\r' && (i == (data).Length - 1 || ! (data[i + 1] == '\n'))) normalized.aj ('\n');
			}
			MWg.g(lines, normalized.Y ( ));
			for (int lineIndex = 0; lineIndex < lines.Count; lineIndex++) {
				MBS line = (MBS)lines[ lineIndex ];
				if (line.q("BEGIN")) builder.aj("<" + line.X() + ">\r\n"); else if (line.q("END")) builder.aj("</" + line.X() + ">\r\n"); else {
					eaH tokenizer = new eaH(line.V(), ";");
					string elementName = tokenizer.i();
					string attributes = "";
					while (tokenizer.h()) {
						string token = tokenizer.i();
						string[] parts = euT.h(token, "=", false, false);
						if (parts.Length == 2) {
							token = parts[0] + "=\"" + EscapeXml(parts[1].Replace("\r\n ", "")) + "\"";
						}
						attributes = (attributes + " ") + token;
					}
					builder.aj("<" + elementName + attributes + ">");
					builder.aj(EscapeXml(line.X().Replace("\r\n ", "")));
					builder.aj("</" + elementName + ">\r\n");
				}
			}
			return builder.vT();
		}

		private static string ReadRawProperty(MIy xml) {
			return ReadRawValue(xml, (string)null);
		}

		/// <summary>
		/// With a path, an absent element gives "". Attributes are written as a leading ";", then
		/// pairs joined by ";", then ":" before the text. For example, TYPE=work and ENCODING=b
		/// with text x give ";TYPE=work;ENCODING=b:x". With no attributes only the text is
		/// returned.
		/// </summary>
		private static string ReadRawValue(MIy xml, string path) {
			if (( ( path )  !=  ( null ) )) if (!xml.GT(path)) return "";
			string result = "";
			for (int i = 0; i < xml.Ls(); i++) {
				result += (i == 0 ? ";" : "");
				result = result + xml.HW(i) + "=" + xml.HS(i);
				result += (i == xml.Ls() - 1 ? ":" : ";");
			}
			return result + xml.Wc();
		}

		/// <summary>
		/// Escapes the five XML special characters and copies every other character unchanged.
		/// </summary>
		private static string EscapeXml(string text) {
			eaT builder=new eaT();
			char ch;
			for (int i = 0; i < text.Length; i++) {
				ch = text[i];
				switch (ch) {
				case '<':
					builder.aj("&lt;");
					break;
				case '>':
					builder.aj("&gt;");
					break;
				case '\'':
					builder.aj("&apos;");
					break;
				case '"':
					builder.aj("&quot;");
					break;
				case '&':
					builder.aj("&amp;");
					break;
				default:
					builder.aj (ch);
					break;
				}
			}
			return builder.Y ( );
		}

		/// <summary>
		/// Always returns at least one entry: an empty string gives one empty entry, and text
		/// ending in "\n" gives an empty last entry.
		/// </summary>
		private static eaa SplitLines(string text) {
			eaa lines = new eaa();
			int index = -1;
			int start = 0;
			for ( ; (index = text.IndexOf("\n", start, System.StringComparison.Ordinal)) != -1; start = index + 1) {
				string line = euT.Sy(text, start, index);
				lines.Add((object)line);
			}
			lines.Add((object)euT.JC(text, start));
			return lines;
		}
	}
}
