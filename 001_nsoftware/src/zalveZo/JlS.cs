/*
 * Wraps an HTTP client base with an XML parser (v) and a JSON parser (json) so that a fetched
 * response can be navigated as a document. Each request sets the resource, sends it with a method
 * code, then parses the body by content type into one of the two parsers. The flag f records which
 * parser last loaded, and every navigation accessor is routed by it. Parse, transfer and
 * connection callbacks are relayed to an owning JuF when the host is one, and Lm exposes extra
 * settings that reach the parsers and the string option.
 */
using System;


namespace zalveZo
{
	internal sealed class JlS : JAl, JrF, JuX
	{
		/// <summary>
		/// Initializes the object.
		/// </summary>
		public JlS(object host, object context): base(host, context) {
			// owner stays null unless the host is a JuF, so each forwarding method below checks it
			// and does nothing without one.
			if (host is JuF) owner = (JuF) host;

			// Both parsers get this object as their event sink, together with the shared object
			// taken from KKz.v.
			v = new JOW(this, ((KKz)this).v);
			json = new JvI(this, ((KKz)this).v);

			// xS resets defaults through the parsers created just above, so it must run after
			// them; a KQQ thrown while resetting does not abort construction.
			try {
				xS();
			} catch (KQQ) {
				// swallow any exception here
			}
		}

		public override void Lk(bool disposing) {
			// Releases both parsers first, then lets the base class finish its own disposal.
			if (v != null) v.Dispose();
			if (json != null) json.Dispose();

			base.Lk(disposing);
		}

		// EVENT HANDLING SUPPORT

		public override void Lf(int direction) {
			if (owner != null) {
				owner.FireStartTransfer(direction);
			}
		}

		public override void kS(int direction, long bytesTransferred, int percentDone, byte[] text) {
			if (owner != null) {
				owner.FireTransfer(direction, bytesTransferred, percentDone, text);
			}
		}

		public override void Lt(int direction) {
			if (owner != null) {
				owner.FireEndTransfer(direction);
			}
		}

		public override void kI(string connectionEvent, int statusCode, string description, string extra) {
			if (owner != null) {
				owner.FireConnectionStatus(connectionEvent, statusCode, description);
			}
		}

		public override void tq(string location, bool[] accept) {
			if (owner != null) owner.FireRedirect(location, accept);
		}

		public override void tk(int statusCode, string description) {
			if (owner != null) {
				owner.FireConnected(statusCode, description);
			}
		}

		public override void tv(int statusCode, string description) {
			if (owner != null) {
				owner.FireDisconnected(statusCode, description);
			}
		}

		public override void tS(string field, string value) {
			// Header events reach the owner only while the inherited wjw field is null.
			if (owner != null && wjw == null) {
				owner.FireHeader(field, value);
			}
		}

		public override void mI(string name, string value, string expires, string domain, string path, bool secure) {
			// Same rule as for headers: cookies are relayed only while wjw is null.
			if (owner != null && wjw == null) {
				owner.FireSetCookie(name, value, expires, domain, path, secure);
			}
		}

		public override void tI(int errorCode, string description) {
			if (owner != null) {
				owner.FireError(errorCode, description);
			}
		}

		public override void qL(string httpVersion, int statusCode, string description) {
			if (owner != null) {
				owner.FireStatus(httpVersion, statusCode, description);
			}
		}

		public override void qh(int logLevel, string message, string logType) {
			if (owner != null) {
				owner.FireLog(logLevel, message, logType);
			}
		}

		public void hS(string text) {
			if (owner != null) {
				owner.FireCharacters(text);
			}
		}

		public void ht(string text) {
			if (owner != null) {
				owner.FireComment(text);
			}
		}

		public void kv(string ns, string element, string qName, bool isEmpty) {
			if (owner != null) {
				owner.FireEndElement(ns, element, qName, isEmpty);
			}
		}

		public void Nj(string strNonNamespaceTag) {
			if (owner != null) {
				owner.FireEndElement("", strNonNamespaceTag, "", false);
			}
		}

		public void hq(string prefix) {
			if (owner != null) {
				owner.FireEndPrefixMapping(prefix);
			}
		}

		public void tL(string entity, string[] value) {
			if (owner != null) {
				owner.FireEvalEntity(entity, value);
			}
		}

		public void hv(string text) {
			if (owner != null) {
				owner.FireIgnorableWhitespace(text);
			}
		}

		public void hd(string text) {
			if (owner != null) {
				owner.FireMeta(text);
			}
		}

		public void hf(string text) {
			if (owner != null) {
				owner.FirePI(text);
			}
		}

		public void th(string sectionId, string text) {
			if (owner != null) {
				owner.FireSpecialSection(sectionId, text);
			}
		}

		public void kq(string ns, string element, string qName, bool isEmpty) {
			if (owner != null) {
				owner.FireStartElement(ns, element, qName, isEmpty);
			}
		}

		public void NW(string strNonNamespaceTag) {
			if (owner != null) {
				owner.FireStartElement("", strNonNamespaceTag, "", false);
			}
		}

		public void tx(string prefix, string uri) {
			if (owner != null) {
				owner.FireStartPrefixMapping(prefix, uri);
			}
		}

		public void hS() {
			// No action
		}

		public void hq() {
			// No action
		}

		/// <summary>
		/// Each branch serves both directions. When setting.Cq() is true, the current value is
		/// returned; otherwise the value carried by the setting is applied and an empty string is
		/// returned. Names that are not listed fall through to the base class. For example, reading
		/// "StringProcessingOptions" returns o() as text, while writing it goes through e, which
		/// rejects values outside 0 to 3.
		/// </summary>
		protected internal override string Lm(KQX setting) {
			if (setting.s("From")) {
				if (setting.Cq()) return base.aI() ?? "";
				base.bH(setting.Ct());
			} else if (setting.s("CacheContent")) {
				if (setting.Cq()) return v.Qm().ToString() ?? "";
				v.sU(setting.Cd());
			} else if (setting.s("ParseJSON")) {
				// ParseJSON acts only on a write, where it reparses the last response as JSON; a
				// read returns an empty string.
				if (!setting.Cq()) {
					LoadJson();
				}
			} else if (setting.s("AttachedFile")) {
				if (setting.Cq()) return ((JvJ)this).e();
				NP(setting.Cf());
			} else if (setting.s("StringProcessingOptions")) {
				if (setting.Cq()) return o().ToString() ?? "";
				e(setting.CU());
			} else {
				return base.Lm(setting);
			}
			return "";
		}

		// INTERNAL USE ONLY.
		public override void xS() {
			// Clears the XPath and string option, applies the base defaults passed to tD, bK, hj,
			// bR and LI, and empties both parsers.
			tD( -1);
			xPath = "";
			stringProcessingOptions = 0;
			bK(KKz.j);
			hj(4);
			bR("text/xml");
			LI(60);
			v.Qp();
			json.R();
		}

		/// <summary>
		/// Used to issue an OPTIONS request.
		/// </summary>
		public override void hL(string strResource) {
			SendRequest(strResource, 1);
		}

		/// <summary>
		/// Used to issue a GET request.
		/// </summary>
		public override void hN(string strResource) {
			SendRequest(strResource, 2);
		}

		/// <summary>
		/// Used to issue a DELETE request.
		/// </summary>
		public override void hP(string strResource) {
			SendRequest(strResource, 5);
		}

		/// <summary>
		/// The request is sent first, and any failure is held back so that whatever body arrived
		/// can still be parsed. If both steps fail, the request error is thrown; a parse error
		/// surfaces only when the request itself succeeded.
		/// </summary>
		private void SendRequest(string resource, int method) {
			KQQ requestError = null;
			Ld(resource);
			try {
				hj(method);
			} catch(KQQ ex) {
				requestError = ex;
			}
			try {
				// The value from ae() picks the parser: anything containing "xml" goes to the DOM
				// parser, otherwise anything containing "json" goes to JSON, and other bodies are
				// passed as one Characters event. For example, "application/json" has no "xml" in
				// it, so it is loaded as JSON.
				if (ae().IndexOf("xml", StringComparison.Ordinal) >= 0) {
					y();
				} else if (ae().IndexOf("json", StringComparison.Ordinal) >= 0) {
					LoadJson();
				} else {
					hS(KQJ.oJ(fs(), hv()));
				}
			} catch(KQQ parseError) {
				if (requestError == null) throw parseError;
			}
			if (requestError != null) throw requestError;
		}

		/// <summary>
		/// Loads the DOM tree from the LastResponse produced by the last call to Get() or Request().
		/// </summary>
		protected internal void y() {
			// f is set before loading, so the accessors route to the XML parser even if loading
			// throws.
			f = true;
			v.Qp();
			// String options 0 and 1 map to parser mode 0, and options 2 and 3 map to mode 1.
			v.p(stringProcessingOptions <= 1 ? 0 : 1);
			v.sn(KQJ.eh(fs()));
			if (xPath.Length > 0) {
				if (v.sz(xPath)) {
					v.kD(xPath);
					{
						throw new KQQ(0, v.hQ());
					}
				}
			}
		}

		/// <summary>
		/// Loads the JSON from the LastResponse produced by the last call to Get() or Request().
		/// </summary>
		private void LoadJson() {
			// Clearing f switches every accessor to the JSON parser; unlike the XML path, the full
			// option value is passed through unchanged.
			f = false;
			json.R();
			json.H(stringProcessingOptions);
			json.NH(KQJ.eh(fs()));
			if (xPath.Length > 0) {
				if (json.Ng(xPath)) {
					json.ND(xPath);
					{
						throw new KQQ(0, json.Lw());
					}
				}
			}
		}

		/// <summary>
		/// Returns the value of a node's attribute.
		/// </summary>
		public string s(string xml) {
			return f ? v.sA(xml) : "";
		}

		/// <summary>
		/// Checks for a node.
		/// </summary>
		public bool B(string xml) {
			return f ? v.sp(xml) : json.Ng(xml);
		}

		/// <summary>
		/// This method checks for an attribute.
		/// </summary>
		public bool i(string xml) {
			return f ? v.sG(xml) : json.NF(xml);
		}

		public bool K() {
			return v.Qb();
		}

		public void c(bool value) {
			v.sL(value);
		}

		public bool R() {
			return f ? v.QL() : json.u();
		}

		public void g(bool value) {
			// The value is applied to both parsers, so it holds whichever one loads next.
			v.se(value);
			json.g(value);
		}

		/// <summary>
		/// Determines how strings will be processed by the component.
		/// </summary>
		public int o() {
			return stringProcessingOptions;
		}

		public void e(int value) {
			// Only 0 to 3 are accepted; any other value throws KQQ 202 and leaves the old value in
			// place.
			if (value < 0 || value > 3) throw new KQQ(202, "StringProcessingOptions may be set to 0, 1, 2, or 3.");
			stringProcessingOptions = value;
		}

		/// <summary>
		/// Accessors with no JSON counterpart, such as this one and qo, qM and H, return empty
		/// results when f is false.
		/// </summary>
		public KQl D() {
			return f ? v.Qf() : new KQl();
		}

		public KQl e() {
			if (f) {
				return v.QD();
			} else {
				// JSON items are wrapped as JOu nodes so that callers get the same element type as
				// in XML mode; each node is built with item.K() and filled through vD with
				// item.CK().
				KQl jsonItems = json.LK();
				KQl result = new KQl();
				for (int index = 0; index < jsonItems.Count; index++) {
					Jvv item = (Jvv) jsonItems[index];
					JOu node = new JOu(null, "", item.K(), "", "", new KQl(), new KQl(), 0, 0);
					node.vD(item.CK());
					result.Add(node);
				}
				return result;
			}
		}

		public string a() {
			return f ? v.QA() : json.Le();
		}

		public string H() {
			return f ? v.QN() : "";
		}

		public string c() {
			return f ? v.QT() : json.Lu();
		}

		/// <summary>
		/// Text value of focused node.
		/// </summary>
		public string qy() {
			return f ? v.hc() : json.LM();
		}

		/// <summary>
		/// Selecting a path moves the focus in whichever parser loaded last.
		/// </summary>
		public void u(string value) {
			if (f) {
				v.kD(value);
			} else {
				json.ND(value);
			}
		}

		/// <summary>
		/// Value of tag name.
		/// </summary>
		public string qM() {
			return f ? v.hV() : "";
		}

		/// <summary>
		/// Name of current node.
		/// </summary>
		public string qK() {
			return f ? v.QS() : json.Lo();
		}

		/// <summary>
		/// Last error message generated for a node.
		/// </summary>
		public string qR() {
			return f ? v.hQ() : json.Lw();
		}

		/// <summary>
		/// List of child nodes.
		/// </summary>
		public KQl qo() {
			return f ? v.Qy() : new KQl();
		}

		/// <summary>
		/// Path of the selected node in an XPath query.
		/// </summary>
		public string qD() {
			return xPath;
		}

		/// <summary>
		/// A new XPath is only stored here; it is applied at the next load by y or LoadJson.
		/// </summary>
		public void F(string value) {
			xPath = value;
		}

		protected internal JOW v;

		protected internal bool f = true;
		private JuF owner;
		private JvI json;
		private string xPath;
		private int stringProcessingOptions = 0;
	}
}
