/*
 * Shared base for request objects that turn a table of QbField entries into XML requests, send
 * them over the inherited connection and load the reply back into those fields. A send method
 * checks the session first. BuildRequest then wraps BuildRequestBody's field output in the
 * operation's open and close tags. SendRequest stores RequestXml and, outside mode 1, sends it,
 * checks the reply with ExtractReturnedObject and hands it to ParseText and ParseResponse, which
 * fill Fields, ResultNames/ResultValues and the custom field lists. GetOrSetField routes named
 * settings to fields, custom fields, raw sends, export and import, or on to the base class.
 */
using System;
using System.Collections.Generic;

namespace App.Transactions {
	internal abstract class QbRequestBase : AccountingConnection {
		/// <summary>
		/// Part selectors stored in IntPair.Second by ResolveFieldName: the field's own value, its
		/// Id part or its Name part; only the last two need the field to be a ReferenceField.
		/// </summary>
		private static int FieldPartValue = 0;
		private static int FieldPartId = 1;
		private static int FieldPartName = 2;

		// Debugging parameter
		public static bool DebugMode = false;

		/// <summary>
		/// Last request text built by SendRequest, with the envelope stripped when IncludeEnvelope
		/// is false; it is also settable directly through SetRequestXml.
		/// </summary>
		public string RequestXml;
		/// <summary>
		/// Object XML kept from the last reply after ExtractReturnedObject; empty when the reply
		/// was an ignored warning.
		/// </summary>
		public string ResponseXml;
		public QbXmlRequest Document = new QbXmlRequest();

		/// <summary>
		/// Attribute names and values of the last imported export document, read back through
		/// "import-" settings in GetOrSetField.
		/// </summary>
		private NativeList importAttributeNames;
		private NativeList importAttributeValues;
		/// <summary>
		/// Elements of the last parsed reply that matched no field and are not line elements;
		/// export modes 7 and 8 write them back out as plain elements.
		/// </summary>
		protected internal NativeList ResultNames;
		protected internal NativeList ResultValues;
		/// <summary>
		/// Custom field cache; left null by the constructor and created by ParseResponse or
		/// SetCustomField, which is why FindCustomFieldValue checks for null.
		/// </summary>
		public NativeList CustomFieldNames;
		public NativeList CustomFieldValues;
		/// <summary>
		/// Raw text set through "appendafter:" settings, written after the field whose tag name
		/// matches; cleared by ResetResponse.
		/// </summary>
		private NativeList appendAfterNames;
		private NativeList appendAfterValues;
		/// <summary>
		/// Field table built by subclasses; only the first FieldCount entries are scanned, and null
		/// entries are skipped by every loop except FindFieldIndex.
		/// </summary>
		protected internal QbField[] Fields;
		protected internal int FieldCount;
		/// <summary>
		/// True only while GetConnectionMode builds the export body, so code that calls
		/// IsBuildingRequest can tell an export build from a normal one.
		/// </summary>
		private bool buildingRequest = false;
		private bool importing = false;

		// Variables connected to AcctSync Export
		private string senderName = "";
		private string senderAddress = "";

		/// <summary>
		/// 0 sends requests; 1 only builds RequestXml without sending (see SendRequest and
		/// EnsureConnection). SetRequestMode accepts no other value.
		/// </summary>
		protected internal int RequestMode;
		private bool forceLineItemUpdate = true;
		/// <summary>
		/// When false, SendRequest strips the message set envelope from RequestXml and GetByIdXml
		/// returns only the bare Get tags.
		/// </summary>
		protected internal bool IncludeEnvelope = true;
		protected internal bool AutoDecodeEnabled = false;

		protected internal string IncludeRetElements;

		internal abstract string ObjectName();
		internal abstract string GetOpenTag();
		internal abstract string GetCloseTag();
		internal abstract string QueryOpenTag();
		internal abstract string QueryCloseTag();
		protected internal abstract void ResetState();

		/// <summary>
		/// Add wraps the body as &lt;XAddRq&gt;&lt;XAdd&gt;...&lt;/XAdd&gt;&lt;/XAddRq&gt;, where X
		/// is ObjectName(); e.g. ObjectName "Invoice" gives &lt;InvoiceAddRq&gt;&lt;InvoiceAdd&gt;.
		/// </summary>
		internal string AddOpenXml() {
			return "<" + this.ObjectName() + "AddRq><" + this.ObjectName() + "Add>";
		}
		internal string AddCloseXml() {
			return "</" + this.ObjectName() + "Add></" + this.ObjectName() + "AddRq>";
		}
		/// <summary>
		/// Despite its name, this returns the Mod open tags, which SendMod pairs with ModCloseXml.
		/// </summary>
		internal string ParseConnectionString() {
			return "<" + this.ObjectName() + "ModRq><" + this.ObjectName() + "Mod>";
		}
		internal string ModCloseXml() {
			return "</" + this.ObjectName() + "Mod></" + this.ObjectName() + "ModRq>";
		}
		/// <summary>
		/// True when QbxmlVersion starts with CA, OZ, AU or UK.
		/// </summary>
		public bool IsQbposMode() {
			return base.QbxmlVersion.StartsWith("CA") || base.QbxmlVersion.StartsWith("OZ") || base.QbxmlVersion.StartsWith("AU") || base.QbxmlVersion.StartsWith("UK");
		}
		/// <summary>
		/// Same prefix test as IsQbposMode without CA, so a "CA" version is true there and false
		/// here.
		/// </summary>
		public bool GetConnectionString() {
			return base.QbxmlVersion.StartsWith("OZ") || base.QbxmlVersion.StartsWith("AU") || base.QbxmlVersion.StartsWith("UK");
		}
		public bool IsBuildingRequest() {
			return this.buildingRequest;
		}

		/// <summary>
		/// Everything but the custom field lists is initialised here; RequestMode starts at 0, so
		/// requests are sent.
		/// </summary>
		internal QbRequestBase(object aa) : base(aa) {
			this.RequestXml = "";
			this.ResponseXml = "";
			this.IncludeRetElements = "";
			this.importAttributeNames = new NativeList();
			this.importAttributeValues = new NativeList();
			this.ResultNames = new NativeList();
			this.ResultValues = new NativeList();
			this.appendAfterNames = new NativeList();
			this.appendAfterValues = new NativeList();
			this.Document.sP();
			this.RequestMode = 0;
		}

		/// <summary>
		/// Maps a setting name to a field index and part. An exact field name wins with the value
		/// part; otherwise a "Name" or "Id" suffix is dropped and the rest looked up, e.g.
		/// "CustomerName" with no field of that name is retried as "Customer" with FieldPartName. A
		/// miss keeps FindFieldIndex's -100.
		/// </summary>
		private IntPair ResolveFieldName(string aa) {
			int num = this.FindFieldIndex(aa);
			int num2;
			if (num >= 0) {
				return new IntPair(num, FieldPartValue);
			}
			num2 = FieldPartValue;
			if (aa.EndsWith("Name")) {
				num2 = FieldPartName;
				num = this.FindFieldIndex(TextUtility.s(aa, 0, aa.Length - 4));
			} else {
				if (aa.EndsWith("Id")) {
					num2 = FieldPartId;
					num = this.FindFieldIndex(TextUtility.s(aa, 0, aa.Length - 2));
				}
			}
			return new IntPair(num, num2);
		}

		/// <summary>
		/// Linear scan comparing each field name with TextUtility.c; returns -100, not -1, when
		/// nothing matches, and callers test for a negative value.
		/// </summary>
		protected internal int FindFieldIndex(string aa) {
			int result;
			for (int i = 0; i < FieldCount; i++) {
				string a = this.Fields[i].GetFieldName();
				if (TextUtility.c(a, aa)) {
					result = i;
					return result;
				}
			}
			result = -100;
			return result;
		}

		/// <summary>
		/// Returns the first exact match among the first ac names, or -1; setting i to ac ends the
		/// loop early.
		/// </summary>
		protected internal int FindNameIndex(string[] aa, string ab, int ac) {
			int result = -1;
			for (int i = 0; i < ac; i++) {
				if (aa[i].Equals(ab)) {
					result = i;
					i = ac;
				}
			}
			return result;
		}

		/// <summary>
		/// Copies the reply value whose name equals the field's tag name into the field; with af
		/// set (imports) a non-empty result also marks the field included so it is written on the
		/// next request.
		/// </summary>
		protected internal int SetMatchedField(QbField aa, string[] ab, string[] ac, int ae, bool af) {
			int num = this.FindNameIndex(ab, aa.GetTagName(), ae);
			if (num != -1) {
				aa.SetValue(ac[num]);
				if (af && !aa.IsEmpty()) {
					aa.SetIncluded(true);
				}
			}
			return num;
		}

		/// <summary>
		/// Builds the XML for operation aa (0 add, 1 mod, 3 get, 5 query, 7 and 8 export) field by
		/// field in table order, so the order of Fields sets the element order.
		/// </summary>
		protected internal virtual string BuildRequestBody(int aa) {
			string text = "";
			bool flag = false;
			this.OnBeforeBuild(aa);
			for (int i = 0; i < this.FieldCount; i++) {
				if (this.Fields[i] != null) { 
					// With an authentication ticket flagged fields (those the online edition lacks)
					// are left out; without one pending fields are left out.
					if ((this.HasAuthenticationTicket() && this.Fields[i].IsFlagged()) || (!this.HasAuthenticationTicket() && this.Fields[i].IsPending())) {
						continue;
					}
					// A Mod with an authentication ticket also leaves out locked fields.
					if ((aa == 1 && this.HasAuthenticationTicket()) && this.Fields[i].IsLockedState()) {
						continue;
					}
					// ResolveReturn gives the field's role for this operation: 3 asks the subclass
					// through ThrowSpecialUsageError, 2 means the field is not sent, and 0 with a
					// non-empty field raises 201.
					int num = this.Fields[i].ResolveReturn(aa);
					flag = (num == 3);
					if (flag) {
						// The base ThrowSpecialUsageError always throws, so a 3 only gets past
						// here in subclasses that override it; their result replaces num.
						num = this.ThrowSpecialUsageError(i, aa);
					}
					// A field the caller set that the Mod cannot carry only gives warning 801 and
					// is then skipped by the num != 2 test below.
					if (num == 2 && this.Fields[i].IsIncluded() && aa == 1) {
						this.RaiseWarning(801, "User-set value of " + this.Fields[i].GetFieldName() + ": " + this.Fields[i].GetFormattedValue() + " cannot be set for this operation. Ignoring.");
					}
					if (num == 0 && !this.Fields[i].IsEmpty() && flag) {
						throw new QbStatus(201, "Field " + this.Fields[i].GetFieldName() + " is required in this context.");
					}
					if (num == 0 && !this.Fields[i].IsEmpty()) {
						throw new QbStatus(201, "Required field " + this.Fields[i].GetFieldName() + " not specified.");
					}
					if (num != 2 && this.Fields[i].CanEmit(aa)) {
						text += this.Fields[i].RenderFor(aa);
					}
					// Append-after text is added whenever the tag name matches, even when the
					// field itself was not written.
					int num2 = this.appendAfterNames.IndexOf(this.Fields[i].GetTagName());
					if (num2 != -1) {
						text = string.Concat(new object[]{
							text,
							this.appendAfterValues.s(num2)
						});
					}
				}
			}
			// In export modes 7 and 8 each unmatched reply element is written back as
			// <name>value</name>, e.g. ResultNames "TimeCreated" with value "X" adds
			// <TimeCreated>X</TimeCreated>.
			if (aa == 7 || aa == 8) {
				int j = 0;
				while (j < this.ResultNames.L()) {
					object obj = text;
					text = string.Concat(new object[]{
						obj,
						"<",
						this.ResultNames.s(j),
						">"
					});
					text += this.ResultValues.s(j);
					obj = text;
					text = string.Concat(new object[]{
						obj,
						"</",
						this.ResultNames.s(j),
						">"
					});
					j++;
				}
			}
			return text;
		}

		/// <summary>
		/// Final request: the base class's GetRequestXml text, then the open tags ab, the field
		/// body, the close tags ac and the message footer.
		/// </summary>
		protected internal virtual string BuildRequest(int aa, string ab, string ac) {
			return string.Concat(new string[]{
				base.GetRequestXml(),
				ab,
				this.BuildRequestBody(aa),
				ac,
				this.GetMessageFooter()
			});
		}

		/// <summary>
		/// True when any field named exactly "Id" is empty; GetConnectionMode then exports in mode
		/// 7 rather than 8.
		/// </summary>
		private bool HasEmptyId() {
			for (int i = 0; i < this.FieldCount; i++) {
				if (this.Fields[i] != null && this.Fields[i].GetFieldName().Equals("Id") && this.Fields[i].IsEmpty()) {
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Builds an export document: optional SenderName and SenderAddress, then the object
		/// element holding the mode 7 or 8 body. Checksum.ComputeChecksum runs over exactly that
		/// text and goes into the MIC attribute, so any change to this text after the checksum is
		/// taken leaves the MIC out of step.
		/// </summary>
		public virtual string GetConnectionMode() {
			this.buildingRequest = true;
			string text = this.BuildRequestBody(this.HasEmptyId() ? 7 : 8);
			this.buildingRequest = false;
			string text2 = "<" + this.ObjectName() + ">";
			string text3 = "</" + this.ObjectName() + ">";
            string text4 = "";
			if (!this.senderName.Equals("")) {
				text4 = text4 + "<SenderName>" + this.senderName + "</SenderName>";
			}
			if (!this.senderAddress.Equals("")) {
				text4 = text4 + "<SenderAddress>" + this.senderAddress + "</SenderAddress>";
			}
			text4 = text4 + text2 + text + text3;
			int num = Checksum.ComputeChecksum(text4);
			string text5 = "<?xml version=\"1.0\" ?>";
			text5 += "<AcctSync-Export Version=\"1.0.2";
			text5 = string.Concat(new object[]{
				text5,
				"\" MIC=\"",
				num,
				"\">"
			});
			text5 += text4;
			return text5 + "</AcctSync-Export>";
		}
		/// <summary>
		/// Builds the export first so field errors surface, then always throws 862.
		/// </summary>
		public void ThrowHttpUnavailable() {
			this.GetConnectionMode();
			throw new QbStatus(862, "There is no HTTP context.");
		}
		/// <summary>
		/// Import accepts only an element named exactly ObjectName(); subclasses may widen this.
		/// </summary>
		protected internal virtual bool IsOwnElement(string aa) {
			return aa.Equals(this.ObjectName());
		}
		public virtual void ProcessResponse(string aa) {
			this.ProcessResponseXml(aa);
		}
		/// <summary>
		/// Reads an export document back into this object: root attributes go to the import lists,
		/// SenderName and SenderAddress are kept, and the one element passing IsOwnElement is
		/// parsed with ab true so non-empty fields become included. A second own element or any
		/// other element raises 500.
		/// </summary>
		public virtual void ImportAcctSync(string aa) {
			try {
                this.importAttributeNames = new NativeList();
				this.importAttributeValues = new NativeList();
				QbXmlRequest ti = new QbXmlRequest();
				ti.sP();
				ti.t(true);
				ti.Z(aa);
				ti.he("/AcctSync-Export");
				ti.v = this.AutoDecodeEnabled;
				for (int i = 0; i < ti.j(); i++) {
					this.importAttributeNames.Add(ti.f(i));
					this.importAttributeValues.Add(ti.c(i));
				}
				NativeList elements = ti.W();
				int num4 = 0;
				for (int j = 0; j < elements.L(); j++) {
					RequestMessage element = (RequestMessage)elements.i(j);
					string text3 = element.U();
					if (text3.Equals("SenderName")) {
						this.senderName = ti.i(element);
					} else {
						if (text3.Equals("SenderAddress")) {
							this.senderAddress = ti.U(element);
						} else {
							if (this.IsOwnElement(text3)) {
								num4++;
								if (num4 > 1) {
									throw new QbStatus(500, "Can't import multiple objects at once.");
								}
								string text4 = ti.Q(element);
								this.importing = true;
								this.ParseText(text4, true);
								this.importing = false;
							} else {
								throw new QbStatus(500, "Import: Unrecognized element " + text3 + ".");
							}
						}
					}
				}
			} catch (NativeException ex) {
				this.importing = false;
				if (ex is QbStatus) {
					throw ex;
				}
				throw new QbStatus(500, "Invalid data for import.");
			}
		}
		/// <summary>
		/// Elements whose names contain "LineRet" or "LineGroupRet", or equal "DataExtRet", are
		/// never stored as plain results.
		/// </summary>
		private bool IsLineElement(string aa) {
			if (aa.IndexOf("LineRet") != -1) {
				return true;
			}
			if (aa.IndexOf("LineGroupRet") != -1) {
				return true;
			}
			if (aa.Equals("DataExtRet")) {
				return true;
			}
			return false;
		}
		/// <summary>
		/// Pulls the text between &lt;DataExtName&gt; and &lt;DataExtValue&gt; and their close
		/// tags; 13 and 14 are the lengths of those open tags. Missing either pair raises 901. It
		/// relies on the custom field lists already being created, as ParseResponse does.
		/// </summary>
		public void ParseDataExt(string aa) {
			int num = aa.IndexOf("<DataExtName>");
			int num2 = -1;
			if (num != -1) {
				num2 = aa.IndexOf("</DataExtName>", num);
			}
			int num3 = aa.IndexOf("<DataExtValue>");
			int num4 = -1;
			if (num3 != -1) {
				num4 = aa.IndexOf("</DataExtValue>", num3);
			}
			if (num2 != -1 && num4 != -1) {
				string aa2 = QbXmlRequest.e(TextUtility.s(aa, num + 13, num2));
				string ab = QbXmlRequest.e(TextUtility.s(aa, num3 + 14, num4));
				this.CustomFieldNames.Add(aa2);
				this.CustomFieldValues.Add(ab);
				return;
			}
			throw new QbStatus(901, "Error in XML Parser: No elements available.");
		}
		/// <summary>
		/// Loads one reply object: parallel arrays hold each element's name and value (taken
		/// through i or U depending on h()), every field claims its match by tag name, and array3
		/// marks claimed elements. Results and custom fields are rebuilt from scratch on each call.
		/// </summary>
		protected internal void ParseResponse(QbXmlRequest aa, bool ab) {
			aa.he("/[1]");
			NativeList elements = aa.W();
			int num = elements.L();
			string[] array = new string[num];
			string[] array2 = new string[num];
			for (int i = 0; i < num; i++) {
				RequestMessage element = (RequestMessage)elements.i(i);
				array[i] = element.U();
				if (element.h() == 0) {
					array2[i] = aa.i(element);
				} else {
					array2[i] = aa.U(element);
				}
			}
			bool[] array3 = new bool[num];
			this.ResultNames = new NativeList();
			this.ResultValues = new NativeList();
			this.CustomFieldNames = new NativeList();
			this.CustomFieldValues = new NativeList();
			int j;
			for (j = 0; j < num; j++) {
				array3[j] = false;
			}
			for (j = 0; j < this.FieldCount; j++) {
				if (this.Fields[j] != null) {
					int num2 = this.SetMatchedField(this.Fields[j], array, array2, num, ab);
					if (num2 != -1) {
						array3[num2] = true;
					}
				}
			}
			for (j = 0; j < num; j++) {
				if (!array3[j] && !this.IsLineElement(array[j])) {
					this.ResultNames.Add(array[j]);
					this.ResultValues.Add(array2[j]);
				}
				// A DataExtRet is parsed into the custom field lists whether or not a field
				// claimed it.
				if (array[j].Equals("DataExtRet")) {
					this.ParseDataExt(array2[j]);
				}
			}
		}
		protected internal virtual void OnParsed(QbXmlRequest aa) {
		}
		/// <summary>
		/// Parses text into a fresh QbXmlRequest, leaving Document untouched, then gives subclasses
		/// the parsed tree through OnParsed.
		/// </summary>
		protected internal virtual void ParseText(string aa, bool ab) {
            QbXmlRequest ti = new QbXmlRequest();
			ti.t(true);
			ti.Z(aa);
			ti.v = this.AutoDecodeEnabled;
			this.ParseResponse(ti, ab);
			this.OnParsed(ti);
		}
		/// <summary>
		/// Checks a full reply and returns the object XML for operation ab. A sign-on error is
		/// checked first when a session ticket is set, then a messageSetStatusCode attribute
		/// (reported as 511), then the statusCode of the first response. Status 0 returns the
		/// object; an ignored warning is raised and gives ""; anything else is thrown.
		/// </summary>
		protected internal string ExtractReturnedObject(string aa, int ab) {
			QbStatus ex = null;
			try {
				this.Document.sP();
				this.Document.t(true);
				this.Document.Z(aa);
                if (!this.QboeFinalSessionTicket.Equals("")) {
					ex = this.ParseLoginResponse(this.Document, ab, "/" + this.GetRootElementName() + "/SignonMsgsRs/SignonTicketRs");
				}
				if (ex == null) {
					QbXmlRequest ti = this.Document;
					string[] array = new string[5];
					array[0] = "/";
					array[1] = this.GetRootElementName();
					array[2] = "/";
					array[3] = this.GetRootElementName();
					array[4] = "MsgsRs";
					ti.he(string.Concat(array));
					int num = this.Document.j();
					for (int i = 0; i < num; i++) {
						if (this.Document.f(i).Equals("messageSetStatusCode")) {
							ex = new QbStatus(511, "The QBRequestId has been used previously for another request. Please use a different Id.");
						}
					}
				}
				if (ex == null) {
					QbXmlRequest ti2 = this.Document;
					string[] array2 = new string[5];
					array2[0] = "/";
					array2[1] = this.GetRootElementName();
					array2[2] = "/";
					array2[3] = this.GetRootElementName();
					array2[4] = "MsgsRs/[1]";
					ti2.he(string.Concat(array2));
					// A non-numeric statusCode raises FormatException, which the catch below turns
					// into 901 with the reply attached.
					int num2 = int.Parse(this.Document.o("statusCode"));
					ex = this.CreateResponseException(num2, QbXmlRequest.e(this.Document.o("statusMessage")), ab);
					if (ex.G() == 0) {
						return this.Document.sa();
					}
					if (this.IsIgnoredWarning(num2)) {
						this.RaiseWarning(num2, ex.A());
						return "";
					}
				}
			} catch (FormatException) {
				throw new QbStatus(901, "Failure to parse error code", aa);
			} catch (NativeException) {
				throw new QbStatus(901, "Internal error in XML Parser (ParseForReturnedObject)", aa);
			}
			// Reached when an earlier step set ex: a sign-on result with status 0 falls through to
			// return "", any other is thrown.
			if (ex.G() != 0) {
				throw ex;
			}
			return "";
		}
		/// <summary>
		/// Stores RequestXml, and unless RequestMode is 1, sends the unstripped text aa, checks the
		/// reply and stores ResponseXml. Only Add (0), Mod (1) and Get (3) load the reply into the
		/// fields, and only when it is not empty; other operations keep just ResponseXml and the
		/// reset state.
		/// </summary>
		protected internal void SendRequest(string aa, int ab) {
			if (DebugMode) {
				this.NoOp("\n\n*** DEBUGGING INFO --- Outgoing To QB: \n" + aa);
			}
			this.RequestXml = aa;
			if (!this.IncludeEnvelope) {
				this.RequestXml = this.StripEnvelope(this.RequestXml);
			}
			if (this.RequestMode != 1) {
				string aa2 = this.SendRequest(aa);
				if (DebugMode) {
					this.NoOp("\n\n*** DEBUGGING INFO --- Incoming From QB: \n" + aa2);
				}
				string text = this.ExtractReturnedObject(aa2, ab);
				// Reset comes after ExtractReturnedObject so a thrown error leaves the previous
				// state in place, and before ResponseXml is set so the reset cannot clear it.
				this.ResetResponse();
				this.ResponseXml = text;
				bool parse;
				switch (ab) {
				case 0:
				case 1:
				case 3:
					parse = (this.ResponseXml.Length > 0);
					break;
				default:
					parse = false;
					break;
				}
				if (parse) {
					this.ParseText(text, false);
				}
			}
		}
		/// <summary>
		/// Adds nothing unless version 4.0 is supported and R reports a non-zero value for
		/// IncludeRetElements; each piece TextUtility.F yields for "," becomes one
		/// &lt;IncludeRetElement&gt;.
		/// </summary>
		protected internal string GetRequestXml() {
			if (!this.IsVersionSupported("4.0") || this.R(this.IncludeRetElements) == 0) {
				return "";
			}
			string text = "";
			string[] array = TextUtility.F(this.IncludeRetElements, ",");
			if (array != null) {
				for (int i = 0; i < array.Length; i++) {
					text = text + "<IncludeRetElement>" + array[i] + "</IncludeRetElement>";
				}
			}
			return text;
		}
		/// <summary>
		/// Removes everything through the '&gt;' of the &lt;RootMsgsRq open tag, then everything
		/// from the message footer on; if either marker is missing, that end is left as it is.
		/// </summary>
		protected internal string StripEnvelope(string aa) {
			int num = aa.IndexOf("<" + this.GetRootElementName() + "MsgsRq");
			if (num != -1) {
				num = aa.IndexOf(">", num);
				if (num != -1) {
					aa = TextUtility.D(aa, num + 1);
				}
			}
			num = aa.IndexOf(this.GetMessageFooter());
			if (num != -1) {
				aa = TextUtility.s(aa, 0, num);
			}
			return aa;
		}
		protected internal virtual string InvalidFieldName(int aa) {
			throw new QbStatus(303, "Invalid field index " + aa);
		}
		protected internal virtual void OnBeforeBuild(int aa) {
		}
		protected internal virtual int ThrowSpecialUsageError(int aa, int ab) {
			throw new QbStatus(903, "Internal Error: Special usage for field " + aa + " under operation " + ab + " should not exist");
		}
		protected internal virtual void ThrowInvalidFieldIndex(int aa, int ab) {
			throw new QbStatus(303, "Invalid field index " + aa);
		}
		protected internal virtual void ThrowUpdateUnsupported() {
			throw new QbStatus(421, "Update is not supported for this component.");
		}
		public int GetRequestMode() {
			return this.RequestMode;
		}
		public void SetRequestMode(int aa) {
			// Only 0 (send) and 1 (build only) are allowed; anything else raises 832.
			if (aa != 1 && aa != 0) {
				throw new QbStatus(832, "Invalid request mode.");
			}
			this.RequestMode = aa;
		}
		public string GetRequestXml2() {
			return this.RequestXml;
		}
		public void SetRequestXml(string aa) {
			this.RequestXml = aa;
		}
		public string GetResponseXml() {
			return this.ResponseXml;
		}
		/// <summary>
		/// Accepts either a full reply containing the bare &lt;Root&gt; tag, which is checked as an
		/// Add, or bare object XML, which is stored and parsed directly.
		/// </summary>
		public virtual void ProcessResponseXml(string aa) {
			this.ResetResponse();
			if (aa.IndexOf("<" + this.GetRootElementName() + ">") != -1) {
				aa = this.ExtractReturnedObject(aa, 0);
			}
			this.ResponseXml = aa;
			if (!aa.Equals("")) {
				this.ParseText(aa, false);
			}
		}
		/// <summary>
		/// Build-only mode needs no connection; otherwise a ticket-based session must already have
		/// a final session ticket, or 821 is raised.
		/// </summary>
		private void EnsureConnection() {
			if (this.RequestMode != 1) {
				if (this.HasAuthenticationTicket()) {
					if (this.QboeFinalSessionTicket.Length == 0) {
						throw new QbStatus(821, "You must first explicitly open the connection to use QuickBooks Online.");
					}
				}
			}
		}
		public virtual void SendAdd() {
			this.EnsureConnection();
			string aa = this.BuildRequest(0, this.AddOpenXml(), this.AddCloseXml());
			this.SendRequest(aa, 0);
		}
		/// <summary>
		/// The base ThrowUpdateUnsupported always throws 421, so Mod only gets past it in
		/// subclasses that override that method.
		/// </summary>
		public virtual void SendMod() {
			this.EnsureConnection();
			this.EnsureParsed(false);
			this.ThrowUpdateUnsupported();
			string aa = this.BuildRequest(1, this.ParseConnectionString(), this.ModCloseXml());
			this.SendRequest(aa, 1);
		}
		public void SendQuery() {
			this.EnsureConnection();
			string aa = this.BuildRequest(5, this.QueryOpenTag(), this.QueryCloseTag());
			this.SendRequest(aa, 5);
		}
		/// <summary>
		/// The Id is trimmed before use, so an all-space Id also raises 110.
		/// </summary>
		public virtual void SendGet(string aa) {
			this.EnsureConnection();
			aa = aa.Trim();
			if (aa.Equals("")) {
				throw new QbStatus(110, "An Id must be specified to Get.");
			}
			string aa2 = this.BuildRequestMessage(3) + this.GetOpenTag() + aa + this.GetCloseTag() + this.GetMessageFooter();
			this.SendRequest(aa2, 3);
		}
		internal virtual string FieldNotFoundValue(string aa, string ab, int ac) {
			throw new QbStatus(401, "The field does not exist: " + aa + "." + ab + "[" + ac + "]");
		}
		internal virtual void ThrowFieldNotFound(string aa, string ab, string ac, int ae) {
			throw new QbStatus(401, "The field does not exist: " + aa + "." + ab + "[" + ae + "]");
		}
		/// <summary>
		/// Handles writes to dotted names such as "Line.ItemName": the part before the first '.' is
		/// the object name, a "Name" or "Id" suffix is dropped and the value is wrapped in
		/// &lt;FullName&gt; or &lt;ListID&gt;. The result goes to ThrowFieldNotFound, which throws
		/// 401 unless a subclass overrides it; any failure before then becomes 112.
		/// </summary>
		private void SetSubField(ConnectorSettings aa) {
            int num = -1;
			string text = aa.c();
			string text2 = aa.F();
			string objectName;
			string text3;
			try {
				int num2 = text.IndexOf(".");
				num = aa.U();
				if (num2 == -1) {
					throw new QbStatus(112, "Incorrect special field syntax.");
				}
				objectName = TextUtility.s(text, 0, num2);
				text3 = TextUtility.D(text, num2 + 1);
				if (text3.EndsWith("Name")) {
					text3 = TextUtility.s(text3, 0, text3.Length - 4);
					text2 = "<FullName>" + text2 + "</FullName>";
				} else {
					if (text3.EndsWith("Id")) {
						text3 = TextUtility.s(text3, 0, text3.Length - 2);
						text2 = "<ListID>" + text2 + "</ListID>";
					}
				}
			} catch (Exception) {
				throw new QbStatus(112, "Incorrect special field syntax.");
			}
			this.ThrowFieldNotFound(objectName, text3, text2, num);
		}
		/// <summary>
		/// Read side of dotted names: the value comes from FieldNotFoundValue (401 unless
		/// overridden). For a "Name" or "Id" suffix, other than TransactionId and LineId, it is
		/// loaded into a temporary ReferenceField so only the full name or list id is returned.
		/// NativeException errors pass through unchanged.
		/// </summary>
		private string GetSubField(ConnectorSettings aa) {
            int num = -1;
			string toReturn = aa.c();
			try {
				int num2 = toReturn.IndexOf(".");
				num = aa.U();
				if (num2 == -1) {
					throw new QbStatus(112, "Incorrect special field syntax.");
				}
				string text = TextUtility.s(toReturn, 0, num2);
				string text2 = TextUtility.D(toReturn, num2 + 1);
				string text3 = "";
				if (text2.EndsWith("Name")) {
					text2 = TextUtility.s(text2, 0, text2.Length - 4);
					text3 = "Name";
				} else {
					if (text2.EndsWith("Id") && !text2.Equals("TransactionId") && !text2.Equals("LineId")) {
						text2 = TextUtility.s(text2, 0, text2.Length - 2);
						text3 = "Id";
					}
				}
				string result = this.FieldNotFoundValue(text, text2, num);
				if (text3.Equals("")) {
					return result;
				}
				ReferenceField reference = new ReferenceField(null, "", "", "", 0, 0, 2);
				reference.SetValue(result);
				if (text3.Equals("Name")) {
					return reference.GetFullName();
				}
				return reference.GetListId();
			} catch (Exception anArgException) {
				if (anArgException is NativeException) {
					throw (NativeException)anArgException;
				}
				throw new QbStatus(112, "Incorrect special field syntax.");
			}
		}
		/// <summary>
		/// Writes one custom field to the server through a DataExtRecord that copies this object's
		/// connection settings. It needs version 3.0 and a non-empty Id. A new name with an empty
		/// value does nothing, a new name is added and an existing one is modified. The local cache
		/// is then updated, and an empty value removes the entry.
		/// </summary>
		public void SetCustomField(string aa, string ab) {
			if (!this.IsVersionSupported("3.0")) {
				throw new QbStatus(752, "Setting custom fields requires that QBXMLVersion be at least 3.0.");
			}
			string text = this.FindCustomFieldValue(aa);
			DataExtRecord dataExt = new DataExtRecord(this.xo);
			dataExt.SetDebugTrace(this.IsDebugTrace());
			dataExt.Events = this.Events;
			dataExt.SetDataExtName(aa);
			dataExt.SetDataExtValue(ab);
			// Owner type 1 for list objects and 2 for transactions; other subclasses leave it
			// unset.
			if (this is ListQueryBase) {
				dataExt.SetDataExtOwnerType(1);
			} else {
				if (this is TransactionOperation) {
					dataExt.SetDataExtOwnerType(2);
				}
			}
			dataExt.SetDataExtTypeName(this.ObjectName());
			dataExt.ServerCertificate = this.ServerCertificate;
			ConnectorSettings aa2 = new ConnectorSettings("Id");
			string text2 = this.GetOrSetField(aa2);
			if (text2 == null || text2.Equals("")) {
				throw new QbStatus(-1, "You must retreive this object from QuickBooks before setting custom fields.");
			}
			dataExt.SetListOrTxnId(text2);
			dataExt.SetConnectionString(base.GetConnectionString());
			dataExt.SetQbxmlVersion(this.GetQbxmlVersion());
			if (text.Equals("")) {
				if (ab.Equals("")) {
					return;
				}
				dataExt.SendAdd();
			} else {
				dataExt.SendMod();
			}
			if (this.CustomFieldNames == null) {
				this.CustomFieldNames = new NativeList();
				this.CustomFieldValues = new NativeList();
			}
			// The cache lookup here is exact, while FindCustomFieldValue above ignores case, so a
			// name differing only in case adds a second entry; otherwise the entry at num is
			// handed to H with the new value.
			int num = this.CustomFieldNames.IndexOf(aa);
			if (num == -1) {
				this.CustomFieldNames.Add(aa);
				this.CustomFieldValues.Add(ab);
				return;
			}
			if (ab.Equals("")) {
				this.CustomFieldNames.Remove(num);
				this.CustomFieldValues.Remove(num);
				return;
			}
			this.CustomFieldValues.H(ab, num);
		}
		/// <summary>
		/// Case-insensitive lookup returning "" both when the name is absent and when the lists are
		/// null.
		/// </summary>
		public string FindCustomFieldValue(string aa) {
			if (this.CustomFieldNames == null) {
				return "";
			}
			for (int i = 0; i < this.CustomFieldNames.L(); i++) {
				string text = (string)this.CustomFieldNames.i(i);
				if (text.ToLower().Equals(aa.ToLower())) {
					return (string)this.CustomFieldValues.i(i);
				}
			}
			return "";
		}
		public override void SetSpecialField(string aa, string ab) {
		}
		public override string GetSpecialField(string aa) {
			return "";
		}
		/// <summary>
		/// Clears per-response state, including the append-after settings, so those must be set
		/// again before each request. MessageSetCounter is static, so resetting it here affects
		/// every instance.
		/// </summary>
		public virtual void ResetResponse() {
			this.ResetState();
			this.ResultNames = new NativeList();
			this.ResultValues = new NativeList();
			this.appendAfterNames = new NativeList();
			this.appendAfterValues = new NativeList();
			AccountingConnection.MessageSetCounter = 0;
			this.ResetMessageSetId();
		}
		/// <summary>
		/// Settings router. Dotted names go to GetSubField or SetSubField depending on Q(). Fixed
		/// setting names are checked next, then "appendafter:" and IncludeRetElements, and finally
		/// field names through ResolveFieldName. Names matching nothing fall back to custom fields,
		/// unmatched results and the base class.
		/// </summary>
		protected internal override string GetOrSetField(ConnectorSettings aa) {
			bool checkReadOnly = true;
			if (aa.c().IndexOf('.') != -1) {
				if (aa.Q()) {
					return this.GetSubField(aa);
				}
				this.SetSubField(aa);
				return "";
			} else {
				if (aa.G("FullRequest") || aa.G("IncludeXMLProlog")) {
					if (aa.Q()) {
						// The value is built from the bool, so the text returned here reads "True"
						// or "False".
						return "" + this.IncludeEnvelope;
					}
					this.IncludeEnvelope = aa.M();
					return "";
				} else {
					if (aa.G("xpath")) {
						if (aa.Q()) {
							return this.GetDocumentText();
						}
						this.SetXmlSource(aa.F());
						return "";
					} else {
						if (aa.G("HasXPath")) {
							return this.HasXPath(aa.F()) ? "True" : "False";
						}
						if (aa.G("XChildren")) {
							if (aa.Q()) {
								return "" + this.GetChildCount();
							}
							return "";
						}
						if (aa.G("XElement")) {
							if (aa.Q()) {
								return this.GetElementXml();
							}
							return "";
						}
						if (aa.G("XText")) {
							if (aa.Q()) {
								return this.GetTextValue();
							}
							return "";
						}
						if (aa.G("Get")) {
							if (aa.Q()) {
								return "";
							}
							return this.GetByIdXml(aa.F());
						} else {
							if (aa.G("sendername")) {
								if (aa.Q()) {
									return this.senderName;
								}
								this.senderName = aa.F();
								return "";
							} else {
								if (aa.G("senderaddress")) {
									if (aa.Q()) {
										return this.senderAddress;
									}
									this.senderAddress = aa.F();
									return "";
								} else {
									if (aa.G("sendrawxml")) {
										if (aa.Q()) {
											throw new NativeException(401, "SendRawXML is a write-only configuration setting.");
										}
										return this.SendRawRequest(aa.F().Trim(), 0);
									} else {
										if (aa.G("sendauthorize") && aa.Q()) {
											// With Q() true, sendauthorize and QBFileStatus pass
											// "." and the codes 105 and 106 to SendRawRequest.
											return this.SendRawRequest(".", 105);
										}
										if (aa.G("QBFileStatus") && aa.Q()) {
											return this.SendRawRequest(".", 106);
										}
										if (aa.G("AutoDecode")) {
											if (aa.Q()) {
												return "" + this.AutoDecodeEnabled;
											}
											this.AutoDecodeEnabled = aa.M();
										} else {
											// 7 is the length of "import-"; the rest must equal an
											// attribute name from the last ImportAcctSync, or 401
											// is raised.
											if (aa.c().StartsWith("import-") && aa.Q()) {
                                                string text = TextUtility.D(aa.c(), 7);
												int i;
												for (i = 0; i < this.importAttributeNames.L(); i++) {
													if (text.Equals(this.importAttributeNames.s(i))) {
														break;
													}
												}
												if (i >= this.importAttributeNames.L()) {
													throw new QbStatus(401, aa.c() + " may not be accessed by a Config query");
												}
												return (string)this.importAttributeValues.s(i);
											}
											if (aa.G("acctsync-import") && !aa.Q()) {
												this.ImportAcctSync(aa.F());
												return "";
											}
											if (aa.G("AXMImport") && !aa.Q()) {
												this.ImportAcctSync(aa.F());
												return "";
											}
											if (aa.G("AXMExport")) {
												return this.GetConnectionMode();
											}
											// Always ends in the 862 thrown by
											// ThrowHttpUnavailable.
											if (aa.G("WebExport")) {
												this.ThrowHttpUnavailable();
												return "";
											}
											if (aa.G("forcelineitemupdate")) {
												if (aa.Q()) {
													return this.forceLineItemUpdate ? "True" : "False";
												}
												this.forceLineItemUpdate = aa.M();
												return "";
											} else {
												// 12 is the length of "appendafter:"; this prefix
												// test ignores case, and when Q() is true it falls
												// through to return "".
												if (aa.c().ToLower().StartsWith("appendafter:")) {
													if (!aa.Q()) {
                                                        string text2 = TextUtility.D(aa.c(), 12).Trim();
														this.appendAfterNames.Add(text2);
														this.appendAfterValues.Add(aa.F());
														return "";
													}
												} else {
													if (aa.G("IncludeRetElements")) {
														if (aa.Q()) {
															return this.IncludeRetElements;
														}
														this.IncludeRetElements = aa.F();
														return "";
													}
													string text2;
													// A "ro-" prefix (3 characters) turns off the
													// read-only check for writes below.
													if (aa.c().StartsWith("ro-")) {
                                                        text2 = TextUtility.D(aa.c(), 3);
														checkReadOnly = false;
													} else {
                                                        text2 = aa.c();
													}
                                                    text2 = text2.Trim();
													IntPair tq = this.ResolveFieldName(text2);
													if (aa.Q()) {
														if (tq.First >= 0) {
															// A Subscriptions() value of 1 blocks reads (403),
															// and 0 blocks writes unless "ro-" was used (402).
															if (this.Fields[tq.First].Subscriptions() == 1) {
																throw new QbStatus(403, "Read access attempted of write only field " + text2);
															}
															if (tq.Second == FieldPartValue) {
																return this.Fields[tq.First].GetFormattedValue();
															}
															ReferenceField reference;
															try {
                                                                reference = (ReferenceField)this.Fields[tq.First];
															} catch (Exception) {
																throw new QbStatus(999, "Error parsing config name.");
															}
															if (tq.Second == FieldPartId) {
																return reference.GetListId();
															}
															return reference.GetFullName();
														} else {
															// Unknown fields are looked up with the untrimmed
															// full name: custom fields first, ignoring case,
															// then unmatched reply elements, then the base
															// class.
															string text3 = this.FindCustomFieldValue(aa.c());
															if (!text3.Equals("")) {
																return text3;
															}
															int i = this.ResultNames.IndexOf(aa.c());
															if (i != -1) {
																return (string)this.ResultValues.s(i);
															}
															return base.GetOrSetField(aa);
														}
													} else {
														if (tq.First >= 0) {
															if (this.Fields[tq.First].Subscriptions() == 0 && checkReadOnly) {
																string message = "Write access attempted of read only field " + text2;
																throw new QbStatus(402, message);
															}
															// Any write to a known field, even an empty value,
															// marks it included so BuildRequestBody sends it.
															this.Fields[tq.First].SetIncluded(true);
															if (tq.Second == FieldPartValue) {
																this.Fields[tq.First].SetValue(aa.F());
																return "";
															}
															ReferenceField reference;
															try {
                                                                reference = (ReferenceField)this.Fields[tq.First];
															} catch (Exception) {
																throw new QbStatus(999, "Error parsing special field name.");
															}
															if (tq.Second == FieldPartId) {
																reference.SetListId(aa.F());
															} else {
																if (tq.Second == FieldPartName) {
																	reference.SetFullName(aa.F());
																}
															}
															return "";
														}
														return base.GetOrSetField(aa);
													}
												}
											}
										}
										return "";
									}
								}
							}
						}
					}
				}
			}
		}
		/// <summary>
		/// Builds the same text SendGet sends, without sending it; when IncludeEnvelope is false
		/// only the Get open tag, Id and close tag remain.
		/// </summary>
		public string GetByIdXml(string aa) {
			aa = aa.Trim();
			if (aa.Equals("")) {
				throw new QbStatus(110, "An Id must be specified to Get.");
			}
			if (this.IncludeEnvelope) {
				return this.BuildRequestMessage(3) + this.GetOpenTag() + aa + this.GetCloseTag() + this.GetMessageFooter();
			}
			return this.GetOpenTag() + aa + this.GetCloseTag();
		}
		/// <summary>
		/// These accessors pass straight through to Document, the same object ExtractReturnedObject
		/// works on, so they act on the last reply it handled.
		/// </summary>
		public void SetXmlSource(string aa) {
			this.Document.he(aa);
		}
		public string GetDocumentText() {
			return this.Document.sY();
		}
		public int GetChildCount() {
			return this.Document.si();
		}
		public string GetElementXml() {
			return this.Document.sq();
		}
		public string GetTextValue() {
			return this.Document.sB();
		}
		public bool HasXPath(string aa) {
			return this.Document.hN(aa);
		}
	}
}
