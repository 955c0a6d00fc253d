/*
 * Carries SAML messages over HTML form posts, in one of two roles chosen by Mode. In server mode,
 * Save puts the XML message, as Base64, inside an auto-submitting HTML page built from
 * FormTemplate, and Load reads a form-urlencoded POST body back into XML text. In client mode,
 * Save turns the stored Body and RelayState into a form-urlencoded POST body. Load in client mode
 * scrapes an HTML page for the form's action URL, Body and RelayState, using either its own parser
 * or the OnParseForm handler. FURL, FBody and FRelayState carry state between calls, so a
 * client-mode Load followed by Save forwards the same message. The static Detect classifies raw
 * bytes as a request or a response.
 */
namespace SBXMLSAMLBind {
    using System;
    using System.IO;
    using SBBaseClasses;
    using SBStringList;
    using SBXMLCore;
    using SBXMLSAMLCore;
    using SBUtils;
    using SBDumper;
    using SBStrUtils;
    using SBEncoding;

	public class TElSAMLPOSTBinding : TElSAMLBinding {
	
		/// <summary>
		/// Form action target: filled by client-mode Load, cleared by server-mode Load, and
		/// inserted HTML-encoded into the template by server-mode Save.
		/// </summary>
		internal string FURL;
		internal string FRelayState;
		internal string FFormTemplate;
		/// <summary>
		/// Message value as it stood in the form field after a client-mode Load; client-mode Save
		/// sends it again after URL-encoding it.
		/// </summary>
		internal string FBody;
		/// <summary>
		/// Selects the branch that Save and Load take; the constructor sets client mode.
		/// </summary>
		internal TSBSAMLPOSTBindingMode FMode;
		internal TSBSAMLPOSTBindingParseForm FOnParseForm;

		/// <summary>
		/// QS is the form field name (SAMLRequest or SAMLResponse, passed by SaveRequest or
		/// SaveResponse), and Request tells the DoXMLPrepared hook which kind of message it sees.
		/// The result is a full HTML page in server mode and a form-urlencoded body in client mode.
		/// </summary>
		internal string Save(TElXMLDOMDocument Doc, string QS, bool Request) {
			if (SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != TSBDumperDetailLevel.ddlNone) {
				SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlTrace, this.InternalObjectID, "SAMLCommon", "SBXMLSAMLBind", 
					"TElSAMLPOSTBinding", "Save", "Doc: " + Doc.InnerXML);
				SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "SAMLCommon", "SBXMLSAMLBind", 
					"TElSAMLPOSTBinding", "Save", "QS: " + QS);
			}
			string data;
			if (FMode == TSBSAMLPOSTBindingMode.spmServer) {
				MemoryStream Mem = new MemoryStream();
				try {
					// The root is serialized canonically before the DoXMLPrepared hook runs, and
					// the hook may replace the text by reference; whatever text it leaves is what
					// gets encoded.
					data = Doc.DocumentElement.GetOuterXMLCanonical(1);
					DoXMLPrepared(Request, Doc.DocumentElement.LocalName, ref  data);
					// The text becomes UTF-8 bytes and is then Base64-encoded through streams, so
					// the form value carries no raw markup.
					byte[] buf = SBStrUtils.__Global.StrToUTF8(data);
					SBUtils.__Global.ReleaseString(ref  data);
					Mem.Write(buf, 0, buf != null ? buf.Length : 0);
					SBUtils.__Global.ReleaseArray(ref  buf);
					Mem.Position = 0;
					MemoryStream EncB = new MemoryStream();
					try {
						__Global.Base64EncodeStream(Mem, EncB);
						EncB.Position = 0;
						string EncS = SBXMLSAMLCore.__Global.StreamToStr(EncB);
						data = FFormTemplate;
						// URL and RelayState are HTML-encoded because they land inside attribute
						// values. The field name and the Base64 text go in unchanged, since Base64
						// output holds no quotes or angle brackets.
						data = SBStrUtils.__Global.StringReplace(data, "%URL%", System.Net.WebUtility.HtmlEncode(FURL));
						data = SBStrUtils.__Global.StringReplace(data, "%RelayState%", System.Net.WebUtility.HtmlEncode(FRelayState));
						data = SBStrUtils.__Global.StringReplace(data, "%SAMLType%", QS);
						data = SBStrUtils.__Global.StringReplace(data, "%SAML%", EncS);
						SBUtils.__Global.ReleaseString(ref  EncS);
					}
					finally {
						object obj = (object)EncB;
						SBUtils.__Global.FreeAndNil(ref  obj);
						EncB = (MemoryStream)obj;
					}
				}
				finally {
					object obj = (object)Mem;
					SBUtils.__Global.FreeAndNil(ref  obj);
					Mem = (MemoryStream)obj;
				}
			}
			else {
				// The client branch uses Doc only for logging and posts the stored Body. For
				// example, FBody "abc", RelayState "r1" and QS "SAMLResponse" give
				// "SAMLResponse=abc&RelayState=r1"; the RelayState part is left out when it is
				// empty.
				data = QS + "=" + SBEncoding.__Global.URLEncode(FBody);
				if (!string.IsNullOrEmpty(FRelayState)) {
					data = data + "&RelayState=" + SBEncoding.__Global.URLEncode(FRelayState);
				}
			}
			if (SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != TSBDumperDetailLevel.ddlNone) {
				SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "SAMLCommon", "SBXMLSAMLBind", 
					"TElSAMLPOSTBinding", "Save", "Result: " + data);
			}
			return data;
		}

		/// <summary>
		/// Returns the decoded XML text of the message named by QS and also refreshes FURL, FBody
		/// or FRelayState, depending on the branch taken; each format problem raises EElSAMLError.
		/// </summary>
		internal string Load(string Input, string QS, bool Request) {
			if (SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != TSBDumperDetailLevel.ddlNone) {
				SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "SAMLCommon", "SBXMLSAMLBind", "TElSAMLPOSTBinding", 
					"Load", "Input: " + Input);
				SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "SAMLCommon", "SBXMLSAMLBind", "TElSAMLPOSTBinding", 
					"Load", "QS: " + QS);
			}
			string S;
			if (FMode == TSBSAMLPOSTBindingMode.spmServer) {
				// The server side receives the posted form body itself, so there is no target URL
				// to record.
				FURL = SBStrUtils.__Global.EmptyString;
				TElStringList Params = new TElStringList();
				try {
					__Global.ParseHTTPParameters(Input, Params);
					string EncS = Params.Value(QS);
					if (SBStrUtils.__Global.StringIsEmpty(EncS)) {
						throw new EElSAMLError("Wrong redirect data format");
					}
					// The field value arrives form-urlencoded, so it is URL-decoded first and
					// Base64-decoded second.
					S = SBEncoding.__Global.Base64DecodeString(SBEncoding.__Global.URLDecode(EncS, false));
					SBUtils.__Global.ReleaseString(ref  EncS);
					FRelayState = SBEncoding.__Global.URLDecode(Params.Value("RelayState"), false);
				}
				finally {
					object obj = (object)Params;
					SBUtils.__Global.FreeAndNil(ref  obj);
					Params = (TElStringList)obj;
				}
			}
			else if (FOnParseForm != null) {
				FOnParseForm(this, Input, QS, ref  FURL, ref  FBody, ref  FRelayState);
				if (string.IsNullOrEmpty(FURL) || string.IsNullOrEmpty(FBody)) {
					throw new EElSAMLError("Wrong HTML form format");
				}
				S = FBody;
			}
			else {
				int p1, p2;
				// Only all-lowercase or all-uppercase tags are recognised. The form runs from the
				// first opening tag up to the first closing tag, which must come after it.
				p1 = SBStrUtils.__Global.StringIndexOf(Input, "<form ");
				if (p1 < 0) {
					p1 = SBStrUtils.__Global.StringIndexOf(Input, "<FORM ");
				}
				if (p1 < 0) {
					throw new EElSAMLError("Wrong HTML form format");
				}
				p2 = SBStrUtils.__Global.StringIndexOf(Input, "</form>");
				if (p2 < 0) {
					p2 = SBStrUtils.__Global.StringIndexOf(Input, "</FORM>");
				}
				if (p2 < 0) {
					throw new EElSAMLError("Wrong HTML form format");
				}
				if (p2 <= p1) {
					throw new EElSAMLError("Wrong HTML form format");
				}
				string form = SBStrUtils.__Global.StringSubstring(Input, p1, p2 - p1);
				int pos = SBStrUtils.__Global.StringIndexOf(form, "action=\"");
				if (pos < 0) {
					pos = SBStrUtils.__Global.StringIndexOf(form, "ACTION=\"");
				}
				if (pos < 0) {
					throw new EElSAMLError("Wrong HTML form format");
				}
				string data = SBStrUtils.__Global.EmptyString;
				// Skips the 8 characters of action=" so that reading starts at the URL's first
				// character; it stops at the closing quote.
				pos = pos + 8;
				while ((form[pos] != '\"') && (pos < p2)) {
					data = data + form[pos];
					pos++;
				}
				FURL = __Global.DecodeParam(data);
				// p2 now marks where the scan for input tags starts, just after the action value.
				p2 = pos;
				string field;
				do {
					pos = SBStrUtils.__Global.StringIndexOf(form, "<input ", p2);
					if (pos < 0) {
						pos = SBStrUtils.__Global.StringIndexOf(form, "<INPUT ", p2);
					}
					if (pos < 0) {
						break;
					}
					// 7 is the length of "<input ". Each field is the tag text up to, but not
					// including, its '>', and the next search resumes from that '>'.
					p2 = SBStrUtils.__Global.StringIndexOf(form, '>', pos + 7);
					if (p2 < 0) {
						throw new EElSAMLError("Wrong HTML form format");
					}
					field = SBStrUtils.__Global.StringSubstring(form, pos, p2 - pos);
					bool IsBody;
					// A tag counts as the message field when QS occurs anywhere after its first
					// character, as in name="SAMLResponse". Failing that, it counts as RelayState
					// when that word occurs, and any other input tag is skipped; because of this
					// order, a tag naming both is taken as the message.
					if (SBStrUtils.__Global.StringIndexOf(field, QS) > 0) {
						IsBody = true;
					}
					else {
						if (SBStrUtils.__Global.StringIndexOf(field, "RelayState") > 0) {
							IsBody = false;
						}
						else {
							continue;
						}
					}
					pos = SBStrUtils.__Global.StringIndexOf(field, "value=\"");
					if (pos < 0) {
						pos = SBStrUtils.__Global.StringIndexOf(field, "VALUE=\"");
					}
					if (pos < 0) {
						throw new EElSAMLError("Wrong HTML form format");
					}
					data = SBStrUtils.__Global.EmptyString;
					// Skips the 7 characters of value=" to reach the value text.
					pos = pos + 7;
					while ((field[pos] != '\"') && (pos < field.Length)) {
						data = data + field[pos];
						pos++;
					}
					if (IsBody) {
						FBody = data;
					}
					else {
						FRelayState = data;
					}
					// RelayState is decoded here with DecodeParam, while the message value waits
					// for URL and Base64 decoding after the loop.
					if (!string.IsNullOrEmpty(FRelayState)) {
						FRelayState = __Global.DecodeParam(FRelayState);
					}
					SBUtils.__Global.ReleaseString(ref  field);
				} while (true);
				// If no message field was found, FBody keeps whatever it held before this call.
				S = SBEncoding.__Global.Base64DecodeString(SBEncoding.__Global.URLDecode(FBody, false));
				SBUtils.__Global.ReleaseString(ref  form);
			}
			// The decoded XML passes through the DoXMLReceived hook, which may change it, before
			// it is logged and returned.
			DoXMLReceived(Request, ref  S);
			if (SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != TSBDumperDetailLevel.ddlNone) {
				SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "SAMLCommon", "SBXMLSAMLBind", "TElSAMLPOSTBinding", 
					"Load", "Result: " + S);
			}
			return S;
		}

		internal void SetRelayState(string Value) {
			FRelayState = Value;
		}

		/// <summary>
		/// Defaults are client mode, an empty URL, Body and RelayState, and a template holding the
		/// four placeholders that Save fills.
		/// </summary>
		public TElSAMLPOSTBinding() : base() {
			FURL = SBStrUtils.__Global.EmptyString;
			FRelayState = SBStrUtils.__Global.EmptyString;
			// The onload handler calls the native form submit function on the sbb form, so the
			// page posts itself when it loads; the Continue button lets the user submit by hand.
			FFormTemplate = "<html><head></head><body onload=\"document.createElement('form').submit.call(document.getElementById('sbb'))\"><form id=\"sbb\" name=\"sbb\" action=\"%URL%\" method=\"post\"><input type=\"hidden\" " + 
						"name=\"RelayState\" value=\"%RelayState%\"/><input type=\"hidden\" name=\"%SAMLType%\" " + 
						"value=\"%SAML%\"/><input type=\"submit\" value=\"Continue\"/></form></body></html>";
			FBody = SBStrUtils.__Global.EmptyString;
			FMode = TSBSAMLPOSTBindingMode.spmClient;
		}

		public override void Destroy() {
			SBUtils.__Global.ReleaseString(ref  FURL);
			SBUtils.__Global.ReleaseString(ref  FRelayState);
			SBUtils.__Global.ReleaseString(ref  FFormTemplate);
			SBUtils.__Global.ReleaseString(ref  FBody);
		}

		/// <summary>
		/// When a form is present, the response marker is looked for inside it before the request
		/// marker. The message is then loaded through a temporary client-mode binding so that Proto
		/// can be set to the root element's local name. Without a form, Buf is searched for the
		/// bare parameter markers and Proto stays empty.
		/// </summary>
		public static TSBSAMLDataType Detect(byte[] Buf, out string Proto) {
			TSBSAMLDataType result = TSBSAMLDataType.sdtNone;
			Proto = SBStrUtils.__Global.EmptyString;
			int p;
			p = SBStrUtils.__Global.SBPos(__Global.SB_FORM_START_L, Buf, 0);
			if (p < 0) {
				p = SBStrUtils.__Global.SBPos(__Global.SB_FORM_START_H, Buf, 0);
			}
			if (p >= 0) {
				int ofs = p;
				p = SBStrUtils.__Global.SBPos(__Global.SB_FORM_END_L, Buf, ofs);
				if (p < 0) {
					p = SBStrUtils.__Global.SBPos(__Global.SB_FORM_END_H, Buf, ofs);
				}
				if (p < 0) {
					return result;
				}
				// An end marker at or before the start means there is no usable form, so the
				// result stays sdtNone.
				if (p <= ofs) {
					return result;
				}
				byte[] buf2 = SBStrUtils.__Global.SBCopy(Buf, ofs, p - ofs);
				p = SBStrUtils.__Global.SBPos(__Global.SB_SAML_RESP, buf2, 0);
				if (p > 0) {
					result = TSBSAMLDataType.sdtResponse;
				}
				else {
					p = SBStrUtils.__Global.SBPos(__Global.SB_SAML_REQ, buf2, 0);
					if (p > 0) {
						result = TSBSAMLDataType.sdtRequest;
					}
				}
				SBUtils.__Global.ReleaseArray(ref  buf2);
				if (result == TSBSAMLDataType.sdtNone) {
					return result;
				}
				TElSAMLPOSTBinding POSTBind = new TElSAMLPOSTBinding();
				try {
					string buf = SBUtils.__Global.StringOfBytes(Buf);
					if (result == TSBSAMLDataType.sdtRequest) {
						POSTBind.LoadRequest(buf);
					}
					else {
						POSTBind.LoadResponse(buf);
					}
					SBUtils.__Global.ReleaseString(ref  buf);
					TElXMLDOMDocument doc = new TElXMLDOMDocument();
					try {
						TElXMLDOMElement el = null;
						try {
							
							MemoryStream Mem = new MemoryStream();
							try {
								// First attempt: decode Body to Base64 bytes and parse them as an
								// XML stream.
								buf2 = SBEncoding.__Global.Base64DecodeArray(POSTBind.Body);
								Mem.Write(buf2, 0, buf2 != null ? buf2.Length : 0);
								SBUtils.__Global.ReleaseArray(ref  buf2);
								Mem.Position = 0;
								doc.LoadFromStream(Mem);
								el = doc.DocumentElement;
							}
							finally {
								object obj = (object)Mem;
								SBUtils.__Global.FreeAndNil(ref  obj);
								Mem = (MemoryStream)obj;
							}
						}
						catch (Exception E) {
							if (SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != TSBDumperDetailLevel.ddlNone) {
								SBDumper.__Global.Dumper().WriteException(TSBDumperDetailLevel.ddlDebug, "", "SAMLCommon", "SBXMLSAMLBind", 
									"TElSAMLPOSTBinding", "Detect", E);
							}
							el = null;
						}
						// Second attempt, used if the stream parse failed: decode to a string and
						// parse that. If this fails too, the type found from the markers is
						// returned with Proto left empty.
						if (el == null) {
							try {
								buf = SBEncoding.__Global.Base64DecodeString(POSTBind.Body);
								el = SBXMLUtils.__Global.ParseElementFromXMLString(buf, doc);
								SBUtils.__Global.ReleaseString(ref  buf);
							}
							catch (Exception E) {
								if (SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != TSBDumperDetailLevel.ddlNone) {
									SBDumper.__Global.Dumper().WriteException(TSBDumperDetailLevel.ddlDebug, "", "SAMLCommon", "SBXMLSAMLBind", 
										"TElSAMLPOSTBinding", "Detect", E);
								}
								return result;
							}
						}
						Proto = el.LocalName;
					}
					finally {
						object obj = (object)doc;
						SBUtils.__Global.FreeAndNil(ref  obj);
						doc = (TElXMLDOMDocument)obj;
					}
				}
				finally {
					object obj = (object)POSTBind;
					SBUtils.__Global.FreeAndNil(ref  obj);
					POSTBind = (TElSAMLPOSTBinding)obj;
				}
			}
			else {
				// The response marker is checked first, so bytes holding both markers count as a
				// response.
				p = SBStrUtils.__Global.SBPos(__Global.SB_SAML_RESP_P, Buf, 0);
				if (p >= 0) {
					result = TSBSAMLDataType.sdtResponse;
				}
				else {
					p = SBStrUtils.__Global.SBPos(__Global.SB_SAML_REQ_P, Buf, 0);
					if (p >= 0) {
						result = TSBSAMLDataType.sdtRequest;
					}
				}
			}
			return result;
		}

		public override string GetName() {
			string result = "POST";
			return result;
		}

		public override string SaveRequest(TElXMLDOMDocument Doc) {
			string result = Save(Doc, "SAMLRequest", true);
			return result;
		}

		public override string SaveResponse(TElXMLDOMDocument Doc) {
			string result = Save(Doc, "SAMLResponse", false);
			return result;
		}

		public override string LoadRequest(string Request) {
			string result = Load(Request, "SAMLRequest", true);
			return result;
		}

		public override string LoadResponse(string Response) {
			string result = Load(Response, "SAMLResponse", false);
			return result;
		}

		public string URL {
			get { return FURL; }
			set { FURL = value; }
		}

		public string RelayState {
			get { return FRelayState; }
			set { SetRelayState(value); }
		}

		/// <summary>
		/// Used only by server-mode Save; any placeholder the template lacks is simply not filled.
		/// </summary>
		public string FormTemplate {
			get { return FFormTemplate; }
			set { FFormTemplate = value; }
		}

		public string Body {
			get { return FBody; }
			set { FBody = value; }
		}

		public TSBSAMLPOSTBindingMode Mode {
			get { return FMode; }
			set { FMode = value; }
		}

		/// <summary>
		/// The handler is consulted only by client-mode Load.
		/// </summary>
		public event TSBSAMLPOSTBindingParseForm OnParseForm {
			add { FOnParseForm += value; }
			remove { FOnParseForm -= value; }
		}
	}
}
