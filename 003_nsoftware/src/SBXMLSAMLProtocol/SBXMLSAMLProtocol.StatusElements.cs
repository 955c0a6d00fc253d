/*
 * Reads and writes several SAML protocol elements: RequestedAuthnContext, ManageNameIDRequest,
 * Status, StatusCode and StatusMessage. Each class holds parsed values in fields, and its Cleanup
 * frees the child objects it owns and releases its strings. Clear and Destroy both run Cleanup
 * before the base class does its part. LoadFromXML checks the input, resets the object, records
 * the source element, and then reads attributes and child elements into the fields. SaveToXML
 * builds a new DOM element from those fields, and Status in turn delegates to the StatusCode,
 * StatusMessage and StatusDetail objects it owns.
 */
using System;

using System.Collections.Generic;
using SBXMLCore;
using SBXMLSAMLCore;
using SBDumper;
using SBStringList;
using SBUtils;
using SBStrUtils;

namespace SBXMLSAMLProtocol
{
	/// <summary>
	/// Represents a SAML RequestedAuthnContext element.
	/// </summary>
	public class TElSAMLRequestedAuthnContextElement : TElSAMLElement
	{
		/// <summary>
		/// Comparison codes kept in FComparison. saofNone means no Comparison attribute is written,
		/// and codes 1 to 4 map one-to-one to the strings handled in ComparisonToStr and
		/// StrToComparison.
		/// </summary>
		private const short saofNone = 0;
		private const short saofExact = 1;
		private const short saofMinimum = 2;
		private const short saofMaximum = 3;
		private const short saofBetter = 4;

		/// <summary>
		/// Records which kind of child element FList holds. It is sarcNone after construction or
		/// Cleanup, and SaveToXML refuses to write while it is still sarcNone.
		/// </summary>
		private const short sarcNone = 0;
		private const short sarcAuthnContextClassRef = 1;
		private const short sarcAuthnContextDeclRef = 2;

		/// <summary>
		/// Holds the text of each AuthnContextClassRef or AuthnContextDeclRef child in document
		/// order. The list is created in the constructor and freed only in Destroy.
		/// </summary>
		protected internal TElStringList FList;
		protected internal short FComparison;
		protected internal short FRefType;

		/// <summary>
		/// Empties the list but keeps the list object, so the element can be reloaded after Clear;
		/// Destroy frees the list itself after calling this.
		/// </summary>
		internal void Cleanup()
		{
			FList.Clear();
			this.FComparison = saofNone;
			FRefType = sarcNone;
		}

		/// <summary>
		/// Returns null for saofNone or any code outside 1 to 4. SaveToXML calls it only when
		/// FComparison is not saofNone.
		/// </summary>
		protected internal string ComparisonToStr(short C)
		{
			if ((SBDumper.__Global.Dumper() != null) && (SBDumper.__Global.Dumper().Level != TSBDumperDetailLevel.ddlNone))
				SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, "", "SAMLCommon", "SBXMLSAMLProtocol", "TElSAMLRequestedAuthnContextElement",
					"ComparisonToStr", "C: " + SBStrUtils.__Global.IntToStr(C));

			string R = null;

			if (C == saofExact)
				R = "exact";
			else if (C == saofMinimum)
				R = "minimum";
			else if (C == saofMaximum)
				R = "maximum";
			else if (C == saofBetter)
				R = "better";

			return R;
		}

 
		/// <summary>
		/// The inverse of ComparisonToStr, except that any other string, empty included, throws
		/// EElSAMLError. A bad Comparison attribute therefore aborts LoadFromXML before any
		/// references are read.
		/// </summary>
		protected internal short StrToComparison(string S)
		{
			if ((SBDumper.__Global.Dumper() != null) && (SBDumper.__Global.Dumper().Level != TSBDumperDetailLevel.ddlNone))
				SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, "", "SAMLCommon", "SBXMLSAMLProtocol", "TElSAMLRequestedAuthnContextElement",
					"StrToComparison", "S: " + S);

			short R = 0;

			if (SBStrUtils.__Global.StringEquals(S, "exact"))
				R = saofExact;
			else if (SBStrUtils.__Global.StringEquals(S, "minimum"))
				R = saofMinimum;
			else if (SBStrUtils.__Global.StringEquals(S, "maximum"))
				R = saofMaximum;
			else if (SBStrUtils.__Global.StringEquals(S, "better"))
				R = saofBetter;
			else
				throw new EElSAMLError("Invalid attribute value");

			return R;
		}

		public TElSAMLRequestedAuthnContextElement()
		{
			this.FList = new TElStringList();

			FComparison = saofNone;
			this.FRefType = sarcNone;
		}

		public override void Destroy()
		{
			Cleanup();
			object tmpFList = FList;
			SBUtils.__Global.FreeAndNil(ref tmpFList);
			FList = (TElStringList)tmpFList;

			base.Destroy();
		}

		public override void Clear()
		{
			Cleanup();

			base.Clear();
		}

		/// <summary>
		/// AuthnContextClassRef children take precedence, and DeclRef children are searched only
		/// when no ClassRef was found. For example, an element with two ClassRef and one DeclRef
		/// child ends with FList holding the two ClassRef texts and RefType set to ClassRef. If
		/// neither kind is present, the method throws.
		/// </summary>
		public override void LoadFromXML(TElXMLDOMElement Element)
		{
			if (Element == null)
				throw new EElSAMLError(725003, "No XML element available.");

			if (Element.LocalName != "RequestedAuthnContext")
				throw new EElSAMLError(725009, "Invalid XML element.: the element name is " + Element.LocalName + ", expected: RequestedAuthnContext");

			// The reset empties FList, so the count checks below reflect only this element's
			// children.
			this.Clear();
			this.FXMLElement = Element;

			TElXMLDOMNode A;

			A = Element.Attributes.GetNamedItem("Comparison");

			if (A != null)
				FComparison = this.StrToComparison(((A as TElXMLDOMAttr)).Value);

			TElXMLNodeSet N = null;
			// Binds the prefix "saml" to the SAML 2.0 assertion namespace so that the "saml:"
			// query below matches. The finally block frees both the node set and the map even when
			// reading a child fails.
			TElXMLNamespaceMap NS = new TElXMLNamespaceMap();
			try
			{
				NS.AddNamespace("saml", SBSAML.SAML20_ASSERTION_NAMESPACE_URI);

				N = Element.SelectNodes("saml:AuthnContextClassRef", NS);
				if (N != null)
				{
					int i, l;
					l = N.Count - 1;
					for (i = 0; i <= l; i++)
					{
						FList.Add(((N.get_NodeDefault(i)) as TElXMLDOMElement).TextContent);
					}
				}

				// FList was empty after Clear, so a nonzero count here means at least one ClassRef
				// child was read.
				if (FList.Count > 0)
				{
					this.FRefType = sarcAuthnContextClassRef;
				}
			}
			finally
			{
				object tmpN = N;
				SBUtils.__Global.FreeAndNil(ref tmpN);
				N = (TElXMLNodeSet)tmpN;
				object tmpNS = NS;
				SBUtils.__Global.FreeAndNil(ref tmpNS);
				NS = (TElXMLNamespaceMap)tmpNS;
			}

			// A fresh map is built because the previous one was freed in the finally block above.
			if (FRefType == sarcNone)
			{
				NS = new TElXMLNamespaceMap();
				try
				{
					NS.AddNamespace("saml", SBSAML.SAML20_ASSERTION_NAMESPACE_URI);

					N = Element.SelectNodes("saml:AuthnContextDeclRef", NS);
					if (N != null)
					{
						int i, l;
						l = N.Count - 1;
						for (i = 0; i <= l; i++)
						{
							FList.Add(((N.get_NodeDefault(i)) as TElXMLDOMElement).TextContent);
						}
					}

					if (FList.Count > 0)
					{
						this.FRefType = sarcAuthnContextDeclRef;
					}
				}
				finally
				{
					object tmpN1 = N;
					SBUtils.__Global.FreeAndNil(ref tmpN1);
					N = (TElXMLNodeSet)tmpN1;
					object tmpNS1 = NS;
					SBUtils.__Global.FreeAndNil(ref tmpNS1);
					NS = (TElXMLNamespaceMap)tmpNS1;
				}
			}

			// Reached when the element has neither ClassRef nor DeclRef children, so no reference
			// type was found.
			if (FRefType == sarcNone)
				throw new EElSAMLError(725009, "Invalid XML element.: reference type not found");
		}

		/// <summary>
		/// Builds RequestedAuthnContext in the protocol namespace and writes its children in the
		/// assertion namespace, naming them after FRefType. A valid RefType with an empty FList
		/// yields an element with no children. If anything throws, the partly built element is
		/// freed and the exception is rethrown, so no partial result is returned.
		/// </summary>
		public override TElXMLDOMElement SaveToXML(TElXMLDOMDocument Document, TElXMLCustomFormatter Formatter)
		{
			if ((SBDumper.__Global.Dumper() != null) && (SBDumper.__Global.Dumper().Level != TSBDumperDetailLevel.ddlNone) && (Document != null))
				SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlTrace, "", "SAMLCommon", "SBXMLSAMLProtocol", "TElSAMLRequestedAuthnContextElement",
					"SaveToXML", "Document: " + Document.InnerXML);

			TElXMLDOMElement R = null;
			try
			{
				R = SBXMLSAMLCore.__Global.CreateElementNS(Document, SBSAML.SAML20_PROTOCOL_NAMESPACE_URI, "RequestedAuthnContext", FCustomPrefix);

				if (FComparison != saofNone)
					R.SetAttribute("Comparison", this.ComparisonToStr(FComparison));

				String S;
				if (FRefType == sarcAuthnContextClassRef)
					S = "AuthnContextClassRef";
				else if (FRefType == sarcAuthnContextDeclRef)
					S = "AuthnContextDeclRef";
				else
					throw new EElSAMLError(725009, "Invalid XML element.: reference type not found");

				int i, l;
				l = FList.Count - 1;
				for (i = 0; i <= l; i++)
				{
					TElXMLDOMElement IE = SBXMLSAMLCore.__Global.CreateElementNS(Document, SBSAML.SAML20_ASSERTION_NAMESPACE_URI, S, FCustomPrefix);
					IE.TextContent = FList[i];
					R.AppendChild(IE);
				}
				SBUtils.__Global.ReleaseString(ref S);

			}
			catch (Exception)
			{
				object tmpR = R;
				SBUtils.__Global.FreeAndNil(ref tmpR);
				R = (TElXMLDOMElement)tmpR;
				throw;
			}

			if ((SBDumper.__Global.Dumper() != null) && (SBDumper.__Global.Dumper().Level != TSBDumperDetailLevel.ddlNone) && (R != null))
				SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlTrace, "", "SAMLCommon", "SBXMLSAMLProtocol", "TElSAMLRequestedAuthnContextElement",
					"SaveToXML", "Result: " + R.InnerXML);

			return R;
		}
		/// <summary>
		/// The setter accepts any short, but SaveToXML only accepts the values 1 and 2.
		/// </summary>
		public short RefType
		{
			get { return FRefType; }
			set { FRefType = value; }
		}

		/// <summary>
		/// Returns the owned list itself, so callers add or remove references on it directly; there
		/// is no setter.
		/// </summary>
		public TElStringList List
		{
			get { return FList; }
		}

		public short Comparison
		{
			get { return FComparison; }
			set { FComparison = value; }
		}
	}
	/// <summary>
	/// Request element named ManageNameIDRequest. It carries the identifier being managed, plain or
	/// encrypted, plus a new plain ID, a new encrypted ID, or a Terminate marker.
	/// </summary>
	public class TElSAMLManageNameIDRequestElement : TElSAMLRequestAbstractType
	{
		/// <summary>
		/// After LoadFromXML this holds either a TElSAMLNameIDElement or a
		/// TElSAMLEncryptedIDElement, and Cleanup frees it.
		/// </summary>
		protected internal TElSAMLID FNameID;
		protected internal string FNewID;
		protected internal TElSAMLEncryptedElement FNewEncryptedID;
		protected internal TElSAMLElement FTerminate;

		/// <summary>
		/// Releases the inherited FID string as well as this class's own fields and owned child
		/// objects.
		/// </summary>
		internal void Cleanup()
		{
			SBUtils.__Global.ReleaseString(ref this.FID);

			object tmpFNameID = FNameID;
			SBUtils.__Global.FreeAndNil(ref tmpFNameID);
			FNameID = (TElSAMLID)tmpFNameID;

			object tmpFNewEncryptedID = FNewEncryptedID;
			SBUtils.__Global.FreeAndNil(ref tmpFNewEncryptedID);
			FNewEncryptedID = (TElSAMLEncryptedElement)tmpFNewEncryptedID;

			object tmpFTerminate = FTerminate;
			SBUtils.__Global.FreeAndNil(ref tmpFTerminate);
			FTerminate = (TElSAMLElement)tmpFTerminate;

			SBUtils.__Global.ReleaseString(ref FNewID);
		}

		public TElSAMLManageNameIDRequestElement()
		{
			FElementName = "ManageNameIDRequest";
			FNewID = SBStrUtils.__Global.EmptyString;
		}

		public override void Destroy()
		{
			Cleanup();
			base.Destroy();
		}

		public override void Clear()
		{
			Cleanup();

			base.Clear();
		}

		/// <summary>
		/// The base class parses the common request content first. NameID is preferred over
		/// EncryptedID, and one of the two is required.
		/// </summary>
		public override void LoadFromXML(TElXMLDOMElement Element)
		{
			base.LoadFromXML(Element);

			TElXMLDOMElement A;

			A = SBXMLSAMLCore.__Global.SamlFindChildElement(Element, "NameID", SBSAML.SAML20_ASSERTION_NAMESPACE_URI);
			if (A != null)
			{
				FNameID = new TElSAMLNameIDElement();
				((TElSAMLElement)FNameID).LoadFromXML(A);
			}
			else
			{
				A = SBXMLSAMLCore.__Global.SamlFindChildElement(Element, "EncryptedID", SBSAML.SAML20_ASSERTION_NAMESPACE_URI);
				if (A != null)
				{
					FNameID = new TElSAMLEncryptedIDElement();
					((TElSAMLElement)FNameID).LoadFromXML(A);
				}
			}

			if (FNameID == null)
				throw new EElSAMLError(725009, "Invalid XML element.: NameID element not found");

			// NewID, NewEncryptedID and Terminate are tried in that order, and a non-null A stops
			// the later lookups. For example, if both NewID and Terminate are present, only FNewID
			// is set.
			A = SBXMLSAMLCore.__Global.SamlFindChildElement(Element, "NewID", SBSAML.SAML20_PROTOCOL_NAMESPACE_URI);
			if (A != null)
			{
				FNewID = A.TextContent;
			}

			if (A == null)
			{
				A = SBXMLSAMLCore.__Global.SamlFindChildElement(Element, "NewEncryptedID", SBSAML.SAML20_PROTOCOL_NAMESPACE_URI);
				if (A != null)
				{
					FNewEncryptedID = new TElSAMLEncryptedElement();
					FNewEncryptedID.LoadFromXML(A);
				}
			}

			if (A == null)
			{
				A = SBXMLSAMLCore.__Global.SamlFindChildElement(Element, "Terminate", SBSAML.SAML20_PROTOCOL_NAMESPACE_URI);
				if (A != null)
				{
					FTerminate = new TElSAMLElement();
					FTerminate.LoadFromXML(A);
				}
			}

			// A NewID element with empty text leaves FNewID empty, and because A was non-null the
			// other two were not searched, so it also ends in this error.
			if ((FNewID == SBStrUtils.__Global.EmptyString) && (FNewEncryptedID == null) && (FTerminate == null))
				throw new EElSAMLError(725009, "Invalid XML element.: Neither of NewID, NewEncryptedID, or Terminate elements were found");
		}

		/// <summary>
		/// The base class creates the root element, and FNameID is appended first, so FNameID must
		/// be set before saving. After it come whichever of NewID, NewEncryptedID and Terminate are
		/// set, in that order. Saving does not require that only one of them is set.
		/// </summary>
		public override TElXMLDOMElement SaveToXML(TElXMLDOMDocument Document, TElXMLCustomFormatter Formatter)
		{
			TElXMLDOMElement R = base.SaveToXML(Document, Formatter);

			TElXMLDOMElement E;
			E = ((TElSAMLElement)FNameID).SaveToXML(Document, Formatter);
			R.AppendChild(E);

			if (FNewID != SBStrUtils.__Global.EmptyString)
			{
				E = SBXMLSAMLCore.__Global.CreateElementNS(Document, SBSAML.SAML20_PROTOCOL_NAMESPACE_URI, "NewID", FCustomPrefix);
				E.TextContent = FNewID;
				R.AppendChild(E);
			}

			if (FNewEncryptedID != null)
			{
				E = FNewEncryptedID.SaveToXML(Document, Formatter);
				R.AppendChild(E);
			}

			if (FTerminate != null)
			{
				E = FTerminate.SaveToXML(Document, Formatter);
				R.AppendChild(E);
			}

			// Called only after every child is appended, so it receives the complete element.
			DoAfterSave(Document, R);

			if ((SBDumper.__Global.Dumper() != null) && (SBDumper.__Global.Dumper().Level != TSBDumperDetailLevel.ddlNone) && (R != null))
				SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlTrace, "", "SAMLCommon", "SBXMLSAMLProtocol", "TElSAMLManageNameIDRequestElement",
					"SaveToXML", "Result: " + R.InnerXML);

			return R;
		}
		public TElSAMLID NameID
		{
			get { return FNameID; }
			set { FNameID = value; }
		}

		public string NewID
		{
			get { return FNewID; }
			set { FNewID = value; }
		}

		public TElSAMLEncryptedElement NewEncryptedID
		{
			get { return FNewEncryptedID; }
			set { FNewEncryptedID = value; }
		}

		public TElSAMLElement Terminate
		{
			get { return FTerminate; }
			set { FTerminate = value; }
		}
	}
	/// <summary>
	/// Status element that owns its StatusCode, StatusMessage and StatusDetail child objects.
	/// Cleanup, the setters and Destroy free them.
	/// </summary>
	public class TElSAMLStatusElement : TElSAMLElement
	{
		protected internal TElSAMLStatusCodeElement FStatusCode;
		protected internal TElSAMLStatusMessageElement FStatusMessage;
		protected internal TElSAMLStatusDetailElement FStatusDetail;

		internal void Cleanup()
		{
			object tmpFStatusCode = FStatusCode;
			SBUtils.__Global.FreeAndNil(ref tmpFStatusCode);
			FStatusCode = (TElSAMLStatusCodeElement)tmpFStatusCode;

			object tmpFStatusMessage = FStatusMessage;
			SBUtils.__Global.FreeAndNil(ref tmpFStatusMessage);
			FStatusMessage = (TElSAMLStatusMessageElement)tmpFStatusMessage;

			object tmpFStatusDetail = FStatusDetail;
			SBUtils.__Global.FreeAndNil(ref tmpFStatusDetail);
			FStatusDetail = (TElSAMLStatusDetailElement)tmpFStatusDetail;
		}

		/// <summary>
		/// Frees the current child and then stores Value. The passed object becomes owned by this
		/// element and is freed on Cleanup, Clear, Destroy or the next assignment. SetStatusMessage
		/// and SetStatusDetail below follow the same pattern.
		/// </summary>
		protected internal void SetStatusCode(TElSAMLStatusCodeElement Value)
		{
			if (FStatusCode != null)
			{
				object tmpFStatusCode = FStatusCode;
				SBUtils.__Global.FreeAndNil(ref tmpFStatusCode);
				FStatusCode = (TElSAMLStatusCodeElement)tmpFStatusCode;
			}

			FStatusCode = Value;
		}

		protected internal void SetStatusMessage(TElSAMLStatusMessageElement Value)
		{
			if (FStatusMessage != null)
			{
				object tmpFStatusMessage = FStatusMessage;
				SBUtils.__Global.FreeAndNil(ref tmpFStatusMessage);
				FStatusMessage = (TElSAMLStatusMessageElement)tmpFStatusMessage;
			}

			FStatusMessage = Value;
		}

		protected internal void SetStatusDetail(TElSAMLStatusDetailElement Value)
		{
			if (FStatusDetail != null)
			{
				object tmpFStatusDetail = FStatusDetail;
				SBUtils.__Global.FreeAndNil(ref tmpFStatusDetail);
				FStatusDetail = (TElSAMLStatusDetailElement)tmpFStatusDetail;
			}

			FStatusDetail = Value;
		}

		public override void Destroy()
		{
			Cleanup();

			base.Destroy();
		}

		/// <summary>
		/// Makes a deep copy. Each child that is present in the source is rebuilt as a new object
		/// and Assign'd from the source child, so the two elements share no child objects. Cleanup
		/// runs after base.Assign, so the old children are freed before the copies are made.
		/// </summary>
		public override void Assign(TElSAMLElement Other)
		{
			if (!(Other is TElSAMLStatusElement))
				throw new EElSAMLError("Invalid type cast");

			base.Assign(Other);
			Cleanup();

			TElSAMLStatusElement Source = Other as TElSAMLStatusElement;

			if (Source.StatusCode != null)
			{
				FStatusCode = new TElSAMLStatusCodeElement();
				FStatusCode.Assign(Source.StatusCode);
			}

			if (Source.StatusMessage != null)
			{
				FStatusMessage = new TElSAMLStatusMessageElement();
				FStatusMessage.Assign(Source.StatusMessage);
			}

			if (Source.StatusDetail != null)
			{
				FStatusDetail = new TElSAMLStatusDetailElement();
				FStatusDetail.Assign(Source.StatusDetail);
			}
		}

		public override void Clear()
		{
			Cleanup();

			base.Clear();
		}

		/// <summary>
		/// Looks for StatusCode under the SAML 2.0, then 1.1, then 1.0 protocol namespaces, and
		/// throws if it is missing. StatusMessage and StatusDetail are looked up only under 2.0 and
		/// are optional.
		/// </summary>
		public override void LoadFromXML(TElXMLDOMElement Element)
		{
			if ((SBDumper.__Global.Dumper() != null) && (SBDumper.__Global.Dumper().Level != TSBDumperDetailLevel.ddlNone) && (Element != null))
				SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlTrace, "", "SAMLCommon", "SBXMLSAMLProtocol", "TElSAMLStatusElement",
					"LoadFromXML", "Element: " + Element.InnerXML);

			if (Element == null)
				throw new EElSAMLError(725003, "No XML element available.");

			if (Element.LocalName != "Status")
				throw new EElSAMLError(725009, "Invalid XML element.: Element name is " + Element.LocalName + ", expected: Status");

			Clear();
			FXMLElement = Element;

			TElXMLDOMElement E = SBXMLSAMLCore.__Global.SamlFindChildElement(Element, "StatusCode", SBSAML.SAML20_PROTOCOL_NAMESPACE_URI);

			if (E == null)
				E = SBXMLSAMLCore.__Global.SamlFindChildElement(Element, "StatusCode", SBSAML.SAML11_PROTOCOL_NAMESPACE_URI);

			if (E == null)
				E = SBXMLSAMLCore.__Global.SamlFindChildElement(Element, "StatusCode", SBSAML.SAML10_PROTOCOL_NAMESPACE_URI);

			if (E != null)
			{
				FStatusCode = new TElSAMLStatusCodeElement();
				FStatusCode.LoadFromXML(E);
			}
			else
				throw new EElSAMLError(725009, "Invalid XML element.: StatusCode element not found");

			E = SBXMLSAMLCore.__Global.SamlFindChildElement(Element, "StatusMessage", SBSAML.SAML20_PROTOCOL_NAMESPACE_URI);
			if (E != null)
			{
				FStatusMessage = new TElSAMLStatusMessageElement();
				FStatusMessage.LoadFromXML(E);
			}

			E = SBXMLSAMLCore.__Global.SamlFindChildElement(Element, "StatusDetail", SBSAML.SAML20_PROTOCOL_NAMESPACE_URI);
			if (E != null)
			{
				FStatusDetail = new TElSAMLStatusDetailElement();
				FStatusDetail.LoadFromXML(E);
			}
		}

		/// <summary>
		/// Always writes in the SAML 2.0 protocol namespace, whichever namespace the element was
		/// loaded from. FStatusCode is dereferenced without a check, so it must be set before
		/// saving. Children are written in the order code, message, detail.
		/// </summary>
		public override TElXMLDOMElement SaveToXML(TElXMLDOMDocument Document, TElXMLCustomFormatter Formatter)
		{
			if ((SBDumper.__Global.Dumper() != null) && (SBDumper.__Global.Dumper().Level != TSBDumperDetailLevel.ddlNone) && (Document != null))
				SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlTrace, "", "SAMLCommon", "SBXMLSAMLProtocol", "TElSAMLStatusElement",
					"SaveToXML", "Document: " + Document.InnerXML);

			TElXMLDOMElement E;
			TElXMLDOMElement R = SBXMLSAMLCore.__Global.CreateElementNS(Document, SBSAML.SAML20_PROTOCOL_NAMESPACE_URI, "Status", FCustomPrefix);

			E = FStatusCode.SaveToXML(Document, Formatter);
			R.AppendChild(E);

			if (FStatusMessage != null)
			{
				E = FStatusMessage.SaveToXML(Document, Formatter);
				R.AppendChild(E);
			}

			if (FStatusDetail != null)
			{
				E = FStatusDetail.SaveToXML(Document, Formatter);
				R.AppendChild(E);
			}

			if ((SBDumper.__Global.Dumper() != null) && (SBDumper.__Global.Dumper().Level != TSBDumperDetailLevel.ddlNone) && (R != null))
				SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlTrace, "", "SAMLCommon", "SBXMLSAMLProtocol", "TElSAMLStatusElement",
					"SaveToXML", "Result: " + R.InnerXML);

			return R;
		}
		/// <summary>
		/// The setter goes through SetStatusCode, so the previous code object is freed.
		/// </summary>
		public TElSAMLStatusCodeElement StatusCode
		{
			get { return FStatusCode; }

			set { this.SetStatusCode(value); }
		}

		public TElSAMLStatusMessageElement StatusMessage
		{
			get { return FStatusMessage; }

			set { this.SetStatusMessage(value); }
		}

		public TElSAMLStatusDetailElement StatusDetail
		{
			get { return FStatusDetail; }

			set { this.SetStatusDetail(value); }
		}
	}
	/// <summary>
	/// StatusCode element holding a required Value attribute. One level of nested StatusCode is
	/// flattened into the SubValue string.
	/// </summary>
	public class TElSAMLStatusCodeElement : TElSAMLElement
	{
		protected internal string FValue;
		protected internal string FSubValue;

		internal void Cleanup()
		{
			SBUtils.__Global.ReleaseString(ref FValue);
			SBUtils.__Global.ReleaseString(ref FSubValue);
		}

		public TElSAMLStatusCodeElement()
		{
			FValue = SBStrUtils.__Global.EmptyString;
			FSubValue = SBStrUtils.__Global.EmptyString;
		}

		public override void Destroy()
		{
			Cleanup();
			base.Destroy();
		}

		/// <summary>
		/// Copies both strings from the source after the base class copy and the local reset.
		/// </summary>
		public override void Assign(TElSAMLElement Other)
		{
			if (!(Other is TElSAMLStatusCodeElement))
				throw new EElSAMLError("Invalid type cast");

			base.Assign(Other);			
			Cleanup();

			TElSAMLStatusCodeElement Source = Other as TElSAMLStatusCodeElement;
			FValue = Source.Value;
			FSubValue = Source.SubValue;
		}

		public override void Clear()
		{
			Cleanup();

			base.Clear();
		}

		public override void LoadFromXML(TElXMLDOMElement Element)
		{
			if ((SBDumper.__Global.Dumper() != null) && (SBDumper.__Global.Dumper().Level != TSBDumperDetailLevel.ddlNone) && (Element != null))
				SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlTrace, "", "SAMLCommon", "SBXMLSAMLProtocol", "TElSAMLStatusCodeElement",
					"LoadFromXML", "Element: " + Element.InnerXML);

			if (Element == null)
				throw new EElSAMLError(725003, "No XML element available.");

			if (Element.LocalName != "StatusCode")
				throw new EElSAMLError(725009, "Invalid XML element.: the element name is " + Element.LocalName + ", expected: StatusCode");

			Clear();
			this.FXMLElement = Element;

			TElXMLDOMNode A;
			// Value is required; without it LoadFromXML throws after Clear has already reset the
			// object.
			A = Element.Attributes.GetNamedItem("Value");
			if (A != null)
				FValue = (A as TElXMLDOMAttr).Value;
			else
				throw new EElSAMLError("Missing required attribute: Value");

			// Only the nested code's Value is kept. A temporary element parses it, recursively, so
			// any deeper nested code is read and then dropped, and the finally block frees that
			// temporary element. For example, outer A containing B containing C gives Value "A"
			// and SubValue "B". The nested code is searched only under the 2.0 namespace.
			TElXMLDOMElement S = SBXMLSAMLCore.__Global.SamlFindChildElement(Element, "StatusCode", SBSAML.SAML20_PROTOCOL_NAMESPACE_URI);
			if (S != null)
			{
				TElSAMLStatusCodeElement Status = new TElSAMLStatusCodeElement();
				try
				{
					Status.LoadFromXML(S);
					FSubValue = Status.Value;
				}
				finally
				{
					object tmpStatus = Status;
					SBUtils.__Global.FreeAndNil(ref tmpStatus);
					Status = (TElSAMLStatusCodeElement)tmpStatus;
				}
			}
		}

		public override TElXMLDOMElement SaveToXML(TElXMLDOMDocument Document, TElXMLCustomFormatter Formatter)
		{
			if ((SBDumper.__Global.Dumper() != null) && (SBDumper.__Global.Dumper().Level != TSBDumperDetailLevel.ddlNone) && (Document != null))
				SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlTrace, "", "SAMLCommon", "SBXMLSAMLProtocol", "TElSAMLStatusCodeElement",
					"SaveToXML", "Document: " + Document.InnerXML);

			TElXMLDOMElement E;
			TElXMLDOMElement R = SBXMLSAMLCore.__Global.CreateElementNS(Document, SBSAML.SAML20_PROTOCOL_NAMESPACE_URI, "StatusCode", FCustomPrefix);

			// The Value attribute is written even when FValue is empty.
			R.SetAttribute("Value", FValue);

			// A nested StatusCode is written only for a non-empty SubValue. It is built by a
			// temporary element whose own SubValue is empty, so the output never nests more than
			// two levels.
			if (!SBStrUtils.__Global.StringEquals(FSubValue, SBStrUtils.__Global.EmptyString))
			{
				TElSAMLStatusCodeElement SubStatus = new TElSAMLStatusCodeElement();
				try
				{
					SubStatus.Value = FSubValue;
					E = SubStatus.SaveToXML(Document, Formatter);
					R.AppendChild(E);
				}
				finally
				{
					object tmpSubStatus = SubStatus;
					SBUtils.__Global.FreeAndNil(ref tmpSubStatus);
					SubStatus = (TElSAMLStatusCodeElement)tmpSubStatus;
				}
			}

			if ((SBDumper.__Global.Dumper() != null) && (SBDumper.__Global.Dumper().Level != TSBDumperDetailLevel.ddlNone) && (R != null))
				SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlTrace, "", "SAMLCommon", "SBXMLSAMLProtocol", "TElSAMLStatusCodeElement",
					"SaveToXML", "Result: " + R.InnerXML);

			return R;
		}
		public string Value
		{
			get { return FValue; }

			set { FValue = value; }
		}

		public string SubValue
		{
			get { return FSubValue; }

			set { FSubValue = value; }
		}
	}
	/// <summary>
	/// StatusMessage element whose only content is its text.
	/// </summary>
	public class TElSAMLStatusMessageElement : TElSAMLElement
	{
		protected internal string FStatusMessage;

		internal void Cleanup()
		{
			SBUtils.__Global.ReleaseString(ref FStatusMessage);
		}

		public override void Destroy()
		{
			Cleanup();

			base.Destroy();
		}

		public override void Assign(TElSAMLElement Other)
		{
			if (!(Other is TElSAMLStatusMessageElement))
				throw new EElSAMLError("Invalid type cast");

			base.Assign(Other);
			Cleanup();

			TElSAMLStatusMessageElement Source = Other as TElSAMLStatusMessageElement;
			FStatusMessage = Source.StatusMessage;
		}

		public override void Clear()
		{
			Cleanup();

			base.Clear();
		}

		public override void LoadFromXML(TElXMLDOMElement Element)
		{
			if ((SBDumper.__Global.Dumper() != null) && (SBDumper.__Global.Dumper().Level != TSBDumperDetailLevel.ddlNone) && (Element != null))
				SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlTrace, "", "SAMLCommon", "SBXMLSAMLProtocol", "TElSAMLStatusMessageElement",
					"LoadFromXML", "Element: " + Element.InnerXML);

			if (Element == null)
				throw new EElSAMLError(725003, "No XML element available.");

			if (Element.LocalName != "StatusMessage")
				throw new EElSAMLError(725009, "Invalid XML element.: the element name is " + Element.LocalName + ", expected: StatusMessage");

			Clear();
			this.FXMLElement = Element;

			// Takes the element's whole text content as the message.
			FStatusMessage = Element.TextContent;
		}

		public override TElXMLDOMElement SaveToXML(TElXMLDOMDocument Document, TElXMLCustomFormatter Formatter)
		{
			if ((SBDumper.__Global.Dumper() != null) && (SBDumper.__Global.Dumper().Level != TSBDumperDetailLevel.ddlNone) && (Document != null))
				SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlTrace, "", "SAMLCommon", "SBXMLSAMLProtocol", "TElSAMLStatusMessageElement",
					"SaveToXML", "Document: " + Document.InnerXML);

			TElXMLDOMElement R = SBXMLSAMLCore.__Global.CreateElementNS(Document, SBSAML.SAML20_PROTOCOL_NAMESPACE_URI, "StatusMessage", FCustomPrefix);
			// The message is stored as text content, so the DOM escapes it as text rather than
			// parsing it as markup.
			R.TextContent = FStatusMessage;
			if ((SBDumper.__Global.Dumper() != null) && (SBDumper.__Global.Dumper().Level != TSBDumperDetailLevel.ddlNone) && (R != null))
				SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlTrace, "", "SAMLCommon", "SBXMLSAMLProtocol", "TElSAMLStatusMessageElement",
					"SaveToXML", "Result: " + R.InnerXML);

			return R;
		}
		public string StatusMessage
		{
			get { return FStatusMessage; }

			set { FStatusMessage = value; }
		}
	}
}
