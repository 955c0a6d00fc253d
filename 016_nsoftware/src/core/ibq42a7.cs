// Absent runtime class, written from its callers: the QuickBooks object engine. It keeps the field
// table (k, l) that a subclass builds in d0(), writes the qbXML add/modify/query/delete requests from
// the fields, sends them through the connection (ibq42ci) and reads the "...Ret" answer back into them.
using System.Xml;
using nsoftware.core.j2cs;

namespace nsoftware.core {
	internal abstract class ibq42a7 : ibq42ci {
		internal ibq42do[] k = new ibq42do[0];
		internal int l = 0;
		internal bool m = true;
		private ibq42d lastRet = ibq42d.a("");
		/// <summary>The reader of responses and the last aggregate, for engines that read answers themselves.</summary>
		internal ibq42i aaa = new ibq42i();
		internal ibq42d aab = ibq42d.a("");
		private ibq42d xpath = ibq42d.a("");

		/// <summary>XPath, XElement, XText, XChildren: a cursor over the last response read (aaa).</summary>
		public void SetXPath(ibq42d path) {
			aaa.j(path);
			xpath = path;
		}

		public ibq42d GetXPath() {
			return xpath;
		}

		public ibq42d GetXElement() {
			return aaa.a4();
		}

		public ibq42d GetXText() {
			return aaa.s();
		}

		public int GetXChildren() {
			return aaa.ap();
		}

		public ibq42a7(object owner) : base(owner) {
		}

		internal abstract ibq42d dz();

		protected internal virtual void d0() {
		}

		protected internal virtual void cz() {
		}

		protected internal virtual void d1(int index, int value) {
			throw new ibq42cx(902, ibq42d.a("Invalid field index " + index));
		}

		/// <summary>Rule of a field whose rule depends on other fields (rule 3): 0 required, 1 optional, 2 left out.</summary>
		protected internal virtual int df(int index, int action) {
			return 1;
		}

		/// <summary>Check run before an add (0) or modify (1) is sent.</summary>
		protected internal virtual void bq(int action) {
		}

		protected internal virtual ibq42d d2(int index) {
			return ibq42d.a("Unknown");
		}

		/// <summary>Opening half of a query by id.</summary>
		internal virtual ibq42d di() {
			return ibq42d.a(ibq42d.a(ibq42d.a("<"), dz()), ibq42d.a("QueryRq><TxnID>"));
		}

		internal virtual ibq42d dj() {
			return ibq42d.a(ibq42d.a(ibq42d.a("</TxnID></"), dz()), ibq42d.a("QueryRq>"));
		}

		/// <summary>Opening half of a delete request.</summary>
		internal virtual ibq42d dk() {
			return ibq42d.a(ibq42d.a(ibq42d.a("<TxnDelRq><TxnDelType>"), dz()), ibq42d.a("</TxnDelType>"));
		}

		internal virtual ibq42d dl() {
			return ibq42d.a("</TxnDelRq>");
		}

		/// <summary>Non-US editions (CA, UK, OZ, AU versions) use the fields' edition names.</summary>
		public bool IsNonUSEdition() {
			ibq42d version = bz();
			return version.g("CA") || version.g("UK") || version.g("OZ") || version.g("AU");
		}

		public bool ba() {
			return bx();
		}

		public bool IsCanadianEdition() {
			return bz().g("CA");
		}

		public bool IsUKEdition() {
			return bz().g("UK");
		}

		/// <summary>Reset: the fields go back to their starting values.</summary>
		public virtual void a() {
			d0();
			lastRet = ibq42d.a("");
		}

		/// <summary>The id element; a transaction engine's id field (k[0]) is built with an empty tag and stands for TxnID.</summary>
		private ibq42d IdName() {
			if (k.Length > 0 && k[0] != null && k[0].ac().c("")) {
				k[0].o(ibq42d.a("TxnID"));
			}
			return k.Length > 0 && k[0] != null ? k[0].ac() : ibq42d.a("ListID");
		}

		/// <summary>The fields of the object as written for an action (0 add, 1 modify, 2 export).</summary>
		protected internal virtual ibq42d dm(int action) {
			ibq42d body = ibq42d.a("");
			IdName();
			for (int i = 0; i < l && i < k.Length; i++) {
				ibq42do field = k[i];
				if (field == null) {
					continue;
				}
				int rule = field.dp(action);
				if (rule == 3) {
					rule = df(i, action);
				}
				body = ibq42d.a(body, rule == 0 ? field.c(action, action) : rule == 2 ? ibq42d.a("") : field.l(action));
			}
			return body;
		}

		private ibq42d Wrap(ibq42d body) {
			return m ? ibq42d.a(ibq42d.a(bs(), body), by()) : body;
		}

		/// <summary>The add aggregate (QBAddRequestAggregate).</summary>
		public ibq42d bh() {
			return ibq42d.a(ibq42d.a(ibq42d.a(ibq42d.a("<"), dz()), ibq42d.a("Add>")),
				ibq42d.a(dm(0), ibq42d.a(ibq42d.a("</"), ibq42d.a(dz(), ibq42d.a("Add>")))));
		}

		/// <summary>The modify aggregate (QBUpdateRequestAggregate).</summary>
		public ibq42d bq() {
			return ibq42d.a(ibq42d.a(ibq42d.a(ibq42d.a("<"), dz()), ibq42d.a("Mod>")),
				ibq42d.a(dm(1), ibq42d.a(ibq42d.a("</"), ibq42d.a(dz(), ibq42d.a("Mod>")))));
		}

		/// <summary>A whole request: the fields for the action between the opening and closing tags.</summary>
		protected internal virtual ibq42d f(int action, ibq42d open, ibq42d close) {
			return ibq42d.a(ibq42d.a(ibq42d.a(bs(), open), dm(action)), ibq42d.a(close, by()));
		}

		/// <summary>Opening and closing tags of an add request.</summary>
		internal ibq42d a8() {
			return ibq42d.a(ibq42d.a(ibq42d.a("<"), dz()), ibq42d.a(ibq42d.a("AddRq><"), ibq42d.a(dz(), ibq42d.a("Add>"))));
		}

		internal ibq42d bj() {
			return ibq42d.a(ibq42d.a(ibq42d.a("</"), dz()), ibq42d.a(ibq42d.a("Add></"), ibq42d.a(dz(), ibq42d.a("AddRq>"))));
		}

		/// <summary>Opening and closing tags of a modify request.</summary>
		internal ibq42d bl() {
			return ibq42d.a(ibq42d.a(ibq42d.a("<"), dz()), ibq42d.a(ibq42d.a("ModRq><"), ibq42d.a(dz(), ibq42d.a("Mod>"))));
		}

		internal ibq42d c0() {
			return ibq42d.a(ibq42d.a(ibq42d.a("</"), dz()), ibq42d.a(ibq42d.a("Mod></"), ibq42d.a(dz(), ibq42d.a("ModRq>"))));
		}

		/// <summary>Add.</summary>
		public virtual void dn() {
			bq(0);
			a(f(0, a8(), bj()), 0);
		}

		/// <summary>Update.</summary>
		public virtual void @do() {
			cz();
			bq(1);
			a(f(1, bl(), c0()), 1);
		}

		/// <summary>Get by id.</summary>
		public void cv(ibq42d id) {
			id = ibq42i.b(id);
			if (id.c("")) {
				throw new ibq42cx(110, ibq42d.a("An id must be specified to Get."));
			}
			a(ibq42d.a(ibq42d.a(ibq42d.a(bs(), di()), id), ibq42d.a(dj(), by())), 3);
		}

		/// <summary>Delete the loaded object.</summary>
		public void bn() {
			ibq42d id = k[0].dr();
			if (id.c("")) {
				throw new ibq42cx(201, ibq42d.a("Required field Id not specified."));
			}
			ibq42d idTag = IdName();
			ibq42d request = ibq42d.a(ibq42d.a(dk(), ibq42d.a(ibq42d.a(ibq42d.a("<"), idTag), ibq42d.a(">"))),
				ibq42d.a(ibq42d.a(ibq42i.b(id), ibq42d.a(ibq42d.a("</"), idTag)), ibq42d.a(ibq42d.a(">"), dl())));
			a(ibq42d.a(ibq42d.a(bs(), request), by()), 4);
			a();
		}

		/// <summary>Sends a request and reads the answer: its status, then the returned object.</summary>
		internal void a(ibq42d request, int operation) {
			b(ax(request), operation);
		}

		/// <summary>Reads an answer: its status, then the returned object, which it gives back.</summary>
		internal ibq42d b(ibq42d response, int operation) {
			XmlDocument document = new XmlDocument();
			try {
				document.LoadXml(ibq42d.a(response));
			}
			catch (XmlException) {
				throw new ibq42cx(901, ibq42d.a("Internal error in XML Parser (ParseForReturnedObject)"));
			}
			XmlElement answer = document.SelectSingleNode("/QBXML/QBXMLMsgsRs/*") as XmlElement;
			if (answer == null) {
				throw new ibq42cx(901, ibq42d.a("Internal error in XML Parser (ParseForReturnedObject)"));
			}
			int status;
			int.TryParse(answer.GetAttribute("statusCode"), out status);
			ibq42cx error = a(status, ibq42d.a(answer.GetAttribute("statusMessage")), operation);
			if (error.a4() != 0) {
				throw error;
			}
			foreach (XmlNode child in answer.ChildNodes) {
				if (child is XmlElement && child.Name.EndsWith("Ret")) {
					a2(ibq42d.a(child.OuterXml), true);
					break;
				}
			}
			return lastRet;
		}

		private void Load(XmlElement ret) {
			a();
			lastRet = ibq42d.a(ret.OuterXml);
			IdName();
			for (int i = 0; i < k.Length; i++) {
				ibq42do field = k[i];
				if (field == null) {
					continue;
				}
				if (field is ibq42bo) {
					field.dq(lastRet);
					continue;
				}
				XmlElement element = ret[ibq42d.a(field.ac())];
				if (element == null) {
					continue;
				}
				bool compound = false;
				foreach (XmlNode child in element.ChildNodes) {
					compound |= child is XmlElement;
				}
				field.dq(compound ? ibq42d.a(element.InnerXml) : ibq42d.a(element.InnerText));
			}
			de(lastRet);
		}

		/// <summary>Hook given each returned object aggregate after its fields are read.</summary>
		protected internal virtual void de(ibq42d data) {
		}

		/// <summary>Cancel: interrupts the request in progress.</summary>
		public void az() {
			cb.i();
			b3();
		}

		/// <summary>The last returned object (QBResponseAggregate).</summary>
		public ibq42d bm() {
			return lastRet;
		}

		/// <summary>Loads the object from a returned aggregate.</summary>
		public virtual void cx(ibq42d aggregate) {
			a2(aggregate, false);
		}

		/// <summary>Loads the object from an aggregate; option is true for the object a response returned.</summary>
		protected internal virtual void a2(ibq42d aggregate, bool option) {
			XmlDocument document = new XmlDocument();
			try {
				document.LoadXml(ibq42d.a(aggregate));
			}
			catch (XmlException) {
				throw new ibq42cx(110, ibq42d.a("Invalid QBResponseAggregate."));
			}
			Load(document.DocumentElement);
		}

		/// <summary>AXMImport: the same as loading a returned aggregate.</summary>
		public void an(ibq42d xml) {
			cx(xml);
		}

		/// <summary>AXMExport: the object as a returned aggregate.</summary>
		public ibq42d a3() {
			return ibq42d.a(ibq42d.a(ibq42d.a(ibq42d.a("<"), dz()), ibq42d.a("Ret>")),
				ibq42d.a(dm(2), ibq42d.a(ibq42d.a("</"), ibq42d.a(dz(), ibq42d.a("Ret>")))));
		}

		/// <summary>WebExport: writes the exported object to the current web response.</summary>
		public void bk() {
			System.Web.HttpContext context = System.Web.HttpContext.Current;
			if (context == null) {
				throw new ibq42cx(999, ibq42d.a("WebExport needs a web request."));
			}
			context.Response.ContentType = "text/xml";
			context.Response.Write(ibq42d.a(a3()));
		}

		/// <summary>GetCustomField: the named DataExt value of the last returned object.</summary>
		public ibq42d ao(ibq42d name) {
			if (lastRet.c("")) {
				return ibq42d.a("");
			}
			XmlDocument document = new XmlDocument();
			document.LoadXml(ibq42d.a(lastRet));
			foreach (XmlElement ext in document.DocumentElement.GetElementsByTagName("DataExtRet")) {
				XmlElement extName = ext["DataExtName"];
				if (extName != null && extName.InnerText == ibq42d.a(name)) {
					XmlElement value = ext["DataExtValue"];
					return ibq42d.a(value == null ? "" : value.InnerText);
				}
			}
			return ibq42d.a("");
		}

		/// <summary>SetCustomField: sends a DataExt modification for the loaded object.</summary>
		public void b(ibq42d name, ibq42d value) {
			ibq42d id = k[0].dr();
			ibq42d idTag = IdName();
			bool list = idTag.c("ListID");
			ibq42d request = ibq42d.a("<DataExtModRq><DataExtMod><OwnerID>0</OwnerID><DataExtName>" + ibq42d.a(ibq42i.b(name)) + "</DataExtName>"
				+ (list ? "<ListDataExtType>" + ibq42d.a(dz()) + "</ListDataExtType><ListObjRef><ListID>" + ibq42d.a(ibq42i.b(id)) + "</ListID></ListObjRef>"
					: "<TxnDataExtType>" + ibq42d.a(dz()) + "</TxnDataExtType><TxnID>" + ibq42d.a(ibq42i.b(id)) + "</TxnID>")
				+ "<DataExtValue>" + ibq42d.a(ibq42i.b(value)) + "</DataExtValue></DataExtMod></DataExtModRq>");
			ibq42d response = ax(ibq42d.a(ibq42d.a(bs(), request), by()));
			XmlDocument document = new XmlDocument();
			document.LoadXml(ibq42d.a(response));
			XmlElement answer = document.SelectSingleNode("/QBXML/QBXMLMsgsRs/*") as XmlElement;
			int status;
			int.TryParse(answer == null ? "" : answer.GetAttribute("statusCode"), out status);
			ibq42cx error = a(status, ibq42d.a(answer == null ? "" : answer.GetAttribute("statusMessage")), 1);
			if (error.a4() != 0) {
				throw error;
			}
		}
	}
}
