/*
 * Keeps an owned list of trusted-list extension nodes that is loaded from, saved to and copied
 * between XML elements, and decides whether a certificate is qualified from the Qualifications
 * elements inside those extensions. QualificationExtensionsQualifyCert walks every extension's XML
 * and hands each Qualifications element to CheckQualificationElements. That method evaluates each
 * QualificationElement's CriteriaList through MatchCriteriaList, which dispatches to the
 * key-usage, policy, extended-key-usage and subject-attribute matchers and combines their Match,
 * NoMatch or Unsupported results. The method also gathers qualifier flags from the element's
 * Qualifiers. The flags are passed by reference so that results from every extension add up into
 * one final decision.
 */
using static SBStrUtils.__Global;

using System;

using SBXMLCore;
using SBStringList;
using SBLists;
using SBUtils;
using static SBBufferUtils.__Global;
using static SBConstants.__Global;
using static SBXMLUtils.__Global;

using SBX509;

namespace SBTrustedListCore
{
	public class TElTSLExtensionList : TElTSLNode
	{
		/// <summary>
		/// Holds TElTSLExtension objects that this list owns: ClearExtensions, Delete and Destroy
		/// free them, so an object added here must not be freed elsewhere.
		/// </summary>
		protected internal ArrayList FExtensions;
	
		/// <summary>
		/// Frees every item before emptying the list. ArrayList.Clear alone would only drop the
		/// references and leave the items unfreed.
		/// </summary>
		protected internal void ClearExtensions()
		{
			int i = 0;

			int stop = FExtensions.Count - 1;

			if (0 <= stop)
			{
				stop++;
				do
				{
					(FExtensions[i] as TElTSLExtension).Free();
					FExtensions[i] = null;

					i++;
				} while (i != stop);
			}
			
			FExtensions.Clear();
		}

		protected internal int GetCount()
		{
			int result = FExtensions.Count;

			return result;
		}
		
		/// <summary>
		/// Backs the indexer. Any index outside 0..Count-1 raises EElTSLError instead of
		/// ArrayList's own exception.
		/// </summary>
		protected internal TElTSLExtension GetExtension(int Index)
		{
			TElTSLExtensionList This = this;

			TElTSLExtension result;
		    if ((Index >= 0) && (Index < This.Count))
				result = FExtensions[Index] as TElTSLExtension;
			else
				throw new EElTSLError(741379, "Index out of bounds ({0}).", Index);

			return result;
		}
		
		public TElTSLExtensionList() : this("")
		{
			// No code
		}

		public TElTSLExtensionList(string AXMLName) : base(AXMLName)
		{
			FExtensions = new ArrayList();  
		}
		
		/// <summary>
		/// Items are freed before the ArrayList itself is released, and the base node is torn down
		/// last.
		/// </summary>
		public override void Destroy()
		{
			TElTSLExtensionList This = this;

			This.ClearExtensions();
			object tmp1 = FExtensions;
			SBUtils.__Global.FreeAndNil(ref tmp1);
			FExtensions = (ArrayList)tmp1;
			base.Destroy();
		}
		
		/// <summary>
		/// The type check runs before base.Assign, so a wrong source type leaves this node
		/// untouched. Each source item is copied into a new TElTSLExtension, which gives a deep
		/// copy that this list owns apart from the source.
		/// </summary>
		public override void Assign(TElTSLNode Source)
		{
			TElTSLExtensionList This = this;

			if (!(Source is TElTSLExtensionList))
				throw new EElTSLError(741381, "Invalid type cast");
			
			base.Assign(Source);
			This.ClearExtensions();

			TElTSLExtensionList src = Source as TElTSLExtensionList;
			int i = 0;
			int stop = src.Count - 1;

			if (0 <= stop)
			{
				stop++;
				TElTSLExtension Extension;
				do
				{
					Extension = new TElTSLExtension();
					Extension.Assign((TElTSLNode)src[i]);
					FExtensions.Add(Extension);
					i++;
				} while (i != stop);
			}
		}
		
		/// <summary>
		/// Resets the base node state and frees all held extensions.
		/// </summary>
		public override void Clear()
		{
			TElTSLExtensionList This = this;

		    base.Clear();
			This.ClearExtensions();
		}

		/// <summary>
		/// Only the extension count is checked, not the base node's own data.
		/// </summary>
		public override bool IsEmpty()
		{
			bool result = FExtensions.Count == 0;

			return result;
		}

		/// <summary>
		/// Appends a default extension and returns its index.
		/// </summary>
		public int Add()
		{
			int result = FExtensions.Add(new TElTSLExtension());			

			return result;
		}
		
		/// <summary>
		/// A null argument returns -1 and adds nothing. Otherwise the extension's XML name is
		/// forced to "Extension" so it saves under the expected tag, and the list takes ownership.
		/// </summary>
		public int Add(TElTSLExtension AExtension)
		{
			int result;
			if (AExtension == null)
			{
				result = -1;
				return result;
			}
			
			AExtension.FXMLName = "Extension";

			result = FExtensions.Add(AExtension);

			return result;
		}
		
		/// <summary>
		/// Does not set the XML name as Add does. An index outside 0..Count makes ArrayList.Insert
		/// throw ArgumentOutOfRangeException.
		/// </summary>
		public void Insert(int Index, TElTSLExtension AExtension)
		{
			FExtensions.Insert(Index, AExtension);
		}

		/// <summary>
		/// Frees the removed extension, so a reference previously obtained through the indexer must
		/// not be used afterwards.
		/// </summary>
		public void Delete(int Index)
		{
			TElTSLExtensionList This = this;

		    if ((Index >= 0) && (Index < This.Count))
			{
				(FExtensions[Index] as TElTSLExtension).Free();
				FExtensions.RemoveAt(Index);
			}
			else
				throw new EElTSLError(741379, "Index out of bounds ({0}).", Index);
		}

		/// <summary>
		/// Appends to whatever the list already holds and takes only direct child elements named
		/// "Extension", in any namespace. Node type 1 is a DOM element node.
		/// </summary>
		public override void LoadFromXML(TElXMLDOMElement Element, short ATSLVersion)
		{
			base.LoadFromXML(Element, ATSLVersion);

			TElXMLDOMNode tempNode = Element.FirstChild;
			while (tempNode != null)
			{
				if ((tempNode.NodeType == 1) && (((System.Object)tempNode as TElXMLDOMElement).LocalName == "Extension"))
				{
					TElTSLExtension Extension = new TElTSLExtension();
					// If one extension fails to load, it is freed and the exception is rethrown.
					// Extensions loaded before it stay in the list.
					try
					{
						Extension.LoadFromXML((System.Object)tempNode as TElXMLDOMElement, ATSLVersion);
						FExtensions.Add(Extension);
					}
					catch (System.Exception)
					{
						object tmp0 = Extension;
						SBUtils.__Global.FreeAndNil(ref tmp0);
						Extension = (TElTSLExtension)tmp0;
						throw;
					}
				}
				
				tempNode = tempNode.NextSibling;
			}
		}

		public override TElXMLDOMElement SaveToXML(TElXMLDOMDocument Document, TElXMLCustomFormatter Formatter)
		{
			TElTSLExtension Extension;
			int i;

			TElXMLDOMElement result = base.SaveToXML(Document, Formatter);

			int stop = FExtensions.Count - 1;
			
			if (0 <= stop)
			{
				stop++;
				i = 0;
				do
				{
					Extension = FExtensions[i] as TElTSLExtension;
					// Each extension is given this node's TSL version before serialisation, so the
					// whole list is written in one format.
					Extension.FTSLVersion = FTSLVersion;
					TElXMLCustomFormatter.AppendElement(Formatter, result, Extension, Document);

					i++;
				} while (i != stop);
			}
			
			return result;
		}

		/// <summary>
		/// Returns false for a certificate that is not alive. With no Qualifications elements at
		/// all the result stays true. Otherwise a NotQualified qualifier wins, then a positive
		/// qualifier, then the absence of unsupported criteria. Example: one extension yields a
		/// matching QCStatement and another an unsupported criterion, neither critical: the result
		/// is true.
		/// </summary>
		public bool QualificationExtensionsQualifyCert(TElX509Certificate ACert)
		{
			TElTSLExtensionList This = this;
			int i;
			bool ExtensionContainsPositiveQualifier;
			bool ExtensionHasUnsupportedCriteria;
			TElXMLDOMNode node;
			bool HasQualificationsExtensions;
			bool HasNotQualifiedQualifier;
			bool HasPositiveQualifier;
			bool HasUnsupportedCriteria;
			bool result;

			if (!SBUtils.__Global.IsAlive(ACert))
			{
				result = false;
				return result;
			}
			
			result = true;
			HasQualificationsExtensions = false;
			HasNotQualifiedQualifier = false;
			HasPositiveQualifier = false;
			HasUnsupportedCriteria = false;
			
			try
			{
				int stop = This.Count - 1;
				
				if (0 <= stop)
				{
					stop++;
					i = 0;
					do
					{
						// Extensions without parsed XML content are skipped without affecting any
						// flag.
						if (This[i].XMLValue == null)
						{
							i++;
							continue;
						}
						
						// Reset for each extension so the critical check below applies only to
						// this extension's own findings.
						ExtensionContainsPositiveQualifier = false;
						ExtensionHasUnsupportedCriteria = false;
						
						// Only direct children of the extension value named Qualifications in the
						// 1999-93-EC trusted-list namespace are evaluated; other children are
						// ignored.
						node = This[i].XMLValue.FirstChild;
						while (node != null)
						{
							if (((node.NodeType == 1) && (((System.Object)node as TElXMLDOMElement).LocalName == "Qualifications")) 
								&& (((System.Object)node as TElXMLDOMElement).NamespaceURI == "http://uri.etsi.org/TrstSvc/SvcInfoExt/eSigDir-1999-93-EC-TrustedList/#"))
							{
								HasQualificationsExtensions = true;
								
								CheckQualificationElements(ACert, (System.Object)node as TElXMLDOMElement, ref HasPositiveQualifier, ref HasNotQualifiedQualifier, ref ExtensionContainsPositiveQualifier, ref ExtensionHasUnsupportedCriteria);
							}
							
							node = node.NextSibling;
						}
						
						// A critical extension with criteria or qualifiers that cannot be
						// processed disqualifies the certificate.
						if (ExtensionHasUnsupportedCriteria)
							HasUnsupportedCriteria = true;
						if (This[i].Critical && ExtensionHasUnsupportedCriteria)
						{
							result = false;
							return result;
						}

						i++;
					} while (i != stop);
				}

				// The flags accumulate across all extensions, so a NotQualified result from any
				// extension decides the outcome.
				if (HasQualificationsExtensions)
				{
					if (HasNotQualifiedQualifier)
						// A NotQualified value has precedence over everything else
						result = false;
					else if (HasPositiveQualifier)
						// A positive qualifier has precedence over an unsupported criterion
						result = true;
					else
						result = !HasUnsupportedCriteria;
				}
			}
			catch (System.Exception E)
			{
				// DefaultExceptionHandler decides whether the error propagates. If it does not,
				// the certificate is treated as not qualified.
				if (SBBaseClasses.__Global.DefaultExceptionHandler(E,""))
					throw;
				result = false;
			}
			return result;
		}
		
		public int Count
		{
			get
			{
				TElTSLExtensionList This = this;

			    return This.GetCount();
			}
		}

		/// <summary>
		/// Gives the indexer the name "Extensions" for .NET languages that see indexers as named
		/// properties.
		/// </summary>
		[System.Runtime.CompilerServices.IndexerName("Extensions")]
		public TElTSLExtension this[int Index]
		{
			get
			{
				TElTSLExtensionList This = this;

			    return This.GetExtension(Index);
			}
		}

		public override TElTSLNode.MetaClass GetMetaClass()
		{
			return TElTSLExtensionList.MetaClass.Instance;
		}

		/// <summary>
		/// Singleton factory that lets generic node code find the runtime type and create
		/// instances, either with an empty XML name or with a given one.
		/// </summary>
		public class MetaClass : TElTSLNode.MetaClass
		{
			public static readonly MetaClass Instance;
	
			protected internal MetaClass(){}
			
			static MetaClass()
			{
				Instance = new MetaClass();
			}
			
			public override Type ActualType()
			{
				return typeof(TElTSLExtensionList);
			}
			
			public System.Object CreateInstance()
			{
			    return new TElTSLExtensionList();
			}
			
			public override System.Object @new(string AXMLName)
			{
			    return new TElTSLExtensionList(AXMLName);
			}
		}

		/// <summary>
		/// Trims the text and strips one leading "urn:oid:" or "oid:" prefix. Example: "
		/// urn:oid:1.2.3 " becomes "1.2.3".
		/// </summary>
		internal static string NormalizeOidText(string S)
		{
			string result = StringTrim(S);
			
			if (StringStartsWith(result, "urn:oid:", true))
				result = StringSubstring(result, 8);
			else if (StringStartsWith(result, "oid:", true))
				result = StringSubstring(result, 4);

			return result;
		}

		/// <summary>
		/// Returns false for empty text, for text StrToOID rejects by throwing, and for an empty or
		/// null encoding. OID holds the encoded bytes only when the result is true.
		/// </summary>
		internal bool TryParseOid(string S, ref byte[] OID)
		{
			string value_;

			bool result = false;

			value_ = NormalizeOidText(S);
			
			if (StringIsEmpty(value_))
				return result;
			
			try
			{
				OID = StrToOID(value_);
				
				result = OID != null && OID.Length > 0;
			}
			catch (System.Exception)
			{
				result = false;
			}

			return result;
		}

		/// <summary>
		/// The comparison is case-insensitive after trimming. Example: " TRUE " gives true and "0"
		/// gives false; anything else, including empty text, returns DefaultValue.
		/// </summary>
		internal static bool ParseBoolValue(string S, bool DefaultValue)
		{
			string value_ = StringToLowerInvariant(StringTrim(S));

			bool result;

			if (StringEquals(value_, "true") || StringEquals(value_, "1"))
				result = true;
			else if (StringEquals(value_, "false") || StringEquals(value_, "0"))
				result = false;
			else
				result = DefaultValue;
				
			return result;
		}

		/// <summary>
		/// True as soon as any direct child is an element node; text, comment and similar children
		/// do not count.
		/// </summary>
		internal static bool HasChildElements(TElXMLDOMElement Element)
		{
			bool result = false;

			if (Element == null)
				return result;
							
			TElXMLDOMNode node = Element.FirstChild;
			while (node != null)
			{
				if (node.NodeType == 1)
				{
					result = true;
					return result;
				}
				
				node = node.NextSibling;
			}
			
			return result;
		}

		/// <summary>
		/// Returns "" when no child with that local name exists. Otherwise it returns the child's
		/// trimmed strict text.
		/// </summary>
		internal static string GetChildElementText(TElXMLDOMElement Element, string LocalName)
		{
			string result = "";

			TElXMLDOMElement node = FindChildElementByLocalName(Element, LocalName);
			
			if (node != null)
				result = StringTrim(XMLStringToString(GetStrictTextFromXMLElement(node)));
				
			return result;
		}

		internal string ReadOidValue(TElXMLDOMElement Element)
		{
			string result = "";
			
			if (Element == null)
				return result;
	
			result = StringTrim(XMLStringToString(Element["OID"]));
			if (StringIsEmpty(result))
				result = StringTrim(XMLStringToString(Element["oid"]));
			if (StringIsEmpty(result))
				result = StringTrim(XMLStringToString(Element["URI"]));
			if (StringIsEmpty(result))
				result = StringTrim(XMLStringToString(Element["uri"]));
			if (StringIsEmpty(result) && !HasChildElements(Element))
				result = StringTrim(XMLStringToString(GetStrictTextFromXMLElement(Element)));

			result = NormalizeOidText(result);
						
			if (StringIndexOf(result, '.') < 0)
				result = "";
				
			return result;
		}

		/// <summary>
		/// A nested Identifier child takes priority; without one, the element itself is read for
		/// the OID value.
		/// </summary>
		internal string ReadIdentifier(TElXMLDOMElement Element)
		{
			string result = "";
			
			if (Element == null)
				return result;
	
			TElXMLDOMElement node = FindChildElementByLocalName(Element, "Identifier");
			if (node != null)
				result = ReadOidValue(node);
			else
				result = ReadOidValue(Element);
				
			return result;
		}

		/// <summary>
		/// Searches depth-first. A matching element contributes its identifier and is not searched
		/// further, while a non-matching element is searched recursively. Empty or dotless
		/// identifiers are dropped silently. Nothing happens if any argument is null or the element
		/// name is empty.
		/// </summary>
		internal void CollectIdentifiers(TElXMLDOMElement Element, TElStringList OIDs, string ObjectIdentifierElementName, string ObjectIdentifierElementNamespace)
		{
		    if ((Element == null) || (OIDs == null) || (ObjectIdentifierElementName == null) || (ObjectIdentifierElementName.Length == 0))
		    	return;
	
			TElXMLDOMNode node = Element.FirstChild;
			while (node != null)
			{
				if (node.NodeType == 1)
				{
					if ((((System.Object)node as TElXMLDOMElement).LocalName == ObjectIdentifierElementName) 
						&& (((System.Object)node as TElXMLDOMElement).NamespaceURI == ObjectIdentifierElementNamespace ))
					{
						string OIDText = ReadIdentifier((System.Object)node as TElXMLDOMElement);

						if (!StringIsEmpty(OIDText))
							OIDs.Add(OIDText);
					}
					else
						CollectIdentifiers((System.Object)node as TElXMLDOMElement, OIDs, ObjectIdentifierElementName, ObjectIdentifierElementNamespace);
				}
				
				node = node.NextSibling;
			}
		}

		internal static TSBTSLCriteriaMatchResult ToMatchResult(bool Matches)
		{
			TSBTSLCriteriaMatchResult result;
			
			if (Matches)
				result = TSBTSLCriteriaMatchResult.tslcmMatch;
			else
				result = TSBTSLCriteriaMatchResult.tslcmNoMatch;
			
			return result;
		}

		/// <summary>
		/// Returns NoMatch for a null certificate or when the flag checked in Included is not set.
		/// Returns Unsupported for a bit name not in the table. Otherwise it returns Match when the
		/// certificate's bit equals ExpectedValue.
		/// </summary>
		internal TSBTSLCriteriaMatchResult MatchKeyUsageBit(TElX509Certificate ACert, string BitName, bool ExpectedValue)
		{
			string bitName;
			TSBTSLCriteriaMatchResult result = TSBTSLCriteriaMatchResult.tslcmNoMatch;
			
			if (ACert == null)
				return result;

			if ((ACert.Extensions.Included & 4) != 4)
				return result;
			
			// Lowercases the name and removes hyphens, underscores and spaces. Example:
			// "Digital_Signature" becomes "digitalsignature". A bit can also be given by its
			// number, 0 to 8.
			bitName = StringReplace(StringReplace(StringReplace(StringToLowerInvariant(StringTrim(BitName)), "-", ""), "_", ""), " ", "");

			bool bitValue;

		    if (StringEquals(bitName, "0") || StringEquals(bitName, "digitalsignature"))
				bitValue = ACert.Extensions.KeyUsage.DigitalSignature;
		    else if (StringEquals(bitName, "1") || StringEquals(bitName, "nonrepudiation") || StringEquals(bitName, "contentcommitment"))
				bitValue = ACert.Extensions.KeyUsage.NonRepudiation;
		    else if (StringEquals(bitName, "2") || StringEquals(bitName, "keyencipherment"))
				bitValue = ACert.Extensions.KeyUsage.KeyEncipherment;
		    else if (StringEquals(bitName, "3") || StringEquals(bitName, "dataencipherment"))
				bitValue = ACert.Extensions.KeyUsage.DataEncipherment;
		    else if (StringEquals(bitName, "4") || StringEquals(bitName, "keyagreement"))
				bitValue = ACert.Extensions.KeyUsage.KeyAgreement;
		    else if (StringEquals(bitName, "5") || StringEquals(bitName, "keycertsign"))
				bitValue = ACert.Extensions.KeyUsage.KeyCertSign;
		    else if (StringEquals(bitName, "6") || StringEquals(bitName, "crlsign"))
				bitValue = ACert.Extensions.KeyUsage.CRLSign;
		    else if (StringEquals(bitName, "7") || StringEquals(bitName, "encipheronly"))
				bitValue = ACert.Extensions.KeyUsage.EncipherOnly;
		    else if (StringEquals(bitName, "8") || StringEquals(bitName, "decipheronly"))
				bitValue = ACert.Extensions.KeyUsage.DecipherOnly;
			else
			{
				result = TSBTSLCriteriaMatchResult.tslcmUnsupported;
				return result;
			}
			
			result = ToMatchResult(bitValue == ExpectedValue);
			
			return result;
		}
		
		/// <summary>
		/// Searches in order: attributes name, Name and KeyUsageIdentifier, then child elements
		/// KeyUsageIdentifier and Name, then the element's own text if it has no child elements. As
		/// a last resort it uses the element's local name, except for a KeyUsageBit element, whose
		/// name would not identify a bit.
		/// </summary>
		internal string ReadCriterionName(TElXMLDOMElement Element)
		{
			string result = StringTrim(XMLStringToString(Element["name"]));
			if (StringIsEmpty(result))
				result = StringTrim(XMLStringToString(Element["Name"]));
			if (StringIsEmpty(result))
				result = StringTrim(XMLStringToString(Element["KeyUsageIdentifier"]));			
			if (StringIsEmpty(result))
				result = GetChildElementText(Element, "KeyUsageIdentifier");
			if (StringIsEmpty(result))
				result = GetChildElementText(Element, "Name");

			if (StringIsEmpty(result) && !HasChildElements(Element))
				result = StringTrim(XMLStringToString(GetStrictTextFromXMLElement(Element)));
				
			if (StringIsEmpty(result) && Element.LocalName != "KeyUsageBit")
				result = XMLStringToString(Element.LocalName);

			return result;
		}

		/// <summary>
		/// Looks in the value and Value attributes, then a Value child, then the element's own
		/// text. If still empty, it looks at the first following sibling element only, and only if
		/// that sibling is named Value. Missing or unreadable values default to true.
		/// </summary>
		internal bool ReadExpectedValue(TElXMLDOMElement Element)
		{
			string value_;
			TElXMLDOMNode node;

		    value_ = StringTrim(XMLStringToString(Element["value"]));
			if (StringIsEmpty(value_))
				value_ = StringTrim(XMLStringToString(Element["Value"]));
			if (StringIsEmpty(value_))
				value_ = GetChildElementText(Element, "Value");
			if (StringIsEmpty(value_) && !HasChildElements(Element))
				value_ = StringTrim(XMLStringToString(GetStrictTextFromXMLElement(Element)));
				
			if (StringIsEmpty(value_))
			{
				node = Element.NextSibling;
				while (node != null)
				{
					if (node.NodeType == 1)
					{
						if (((System.Object)node as TElXMLDOMElement).LocalName == "Value")
							value_ = StringTrim(XMLStringToString(GetStrictTextFromXMLElement((System.Object)node as TElXMLDOMElement)));

						break;
					}
					
					node = node.NextSibling;
				}
			}

			bool result = ParseBoolValue(value_, true);
			
			return result;
		}
		
		/// <summary>
		/// Every child element other than Value and Description is one bit criterion, and all must
		/// match. The first NoMatch or Unsupported result is returned at once. A KeyUsage element
		/// with no criteria at all is Unsupported, not a match.
		/// </summary>
		internal TSBTSLCriteriaMatchResult MatchKeyUsageCriteria(TElX509Certificate ACert, TElXMLDOMElement Element)
		{
			TSBTSLCriteriaMatchResult result = TSBTSLCriteriaMatchResult.tslcmUnsupported;
			
			int count = 0;

			TElXMLDOMNode node = Element.FirstChild;
			while (node != null)
			{
				if (node.NodeType == 1 && ((System.Object)node as TElXMLDOMElement).LocalName != "Value" && ((System.Object)node as TElXMLDOMElement).LocalName != "Description")
				{
					count++;
					
					string bitName = ReadCriterionName((System.Object)node as TElXMLDOMElement);

					TSBTSLCriteriaMatchResult ev = MatchKeyUsageBit(ACert, bitName, ReadExpectedValue((System.Object)node as TElXMLDOMElement));
					
					if (ev != TSBTSLCriteriaMatchResult.tslcmMatch)
					{
						result = ev;
						return result;
					}
				}
				
				node = node.NextSibling;
			}
			
			if (count > 0)
				result = TSBTSLCriteriaMatchResult.tslcmMatch;

			return result;
		}
		
		/// <summary>
		/// The OID text is parsed before the certificate is checked, so an unparsable OID gives
		/// Unsupported even for a null certificate. Otherwise the result is Match if any
		/// certificate policy has exactly that identifier, and NoMatch if none does or the flag
		/// checked in Included is not set.
		/// </summary>
		internal TSBTSLCriteriaMatchResult MatchPolicyIdentifier(TElX509Certificate ACert, string PolicyOIDText)
		{
			byte[] OID = null;
			int i;

			TSBTSLCriteriaMatchResult result = TSBTSLCriteriaMatchResult.tslcmNoMatch;

			if (!TryParseOid(PolicyOIDText, ref OID))
			{
				result = TSBTSLCriteriaMatchResult.tslcmUnsupported;
				return result;
			}
			
			if (ACert == null)
				return result;

			if ((ACert.Extensions.Included & 16) != 16)
				return result;

			int stop = ACert.Extensions.CertificatePolicies.Count - 1;

			if (0 <= stop)
			{
				stop++;
				i = 0;
				do
				{
					if (CompareContent(ACert.Extensions.CertificatePolicies[i].PolicyIdentifier, OID))
					{
						result = TSBTSLCriteriaMatchResult.tslcmMatch;
						return result;
					}

					i++;
				} while (i != stop);
			}

			return result;
		}
		
		/// <summary>
		/// All PolicyIdentifier OIDs found anywhere below the element must be present in the
		/// certificate. Example: two OIDs where the second is missing gives NoMatch. No OIDs found
		/// gives Unsupported. The temporary list is freed in finally on every path.
		/// </summary>
		internal TSBTSLCriteriaMatchResult MatchPolicySet(TElX509Certificate ACert, TElXMLDOMElement Element)
		{
			TSBTSLCriteriaMatchResult result = TSBTSLCriteriaMatchResult.tslcmUnsupported;
			
			TElStringList OIDs = new TElStringList();
			int i;
			TSBTSLCriteriaMatchResult Eval;

			try
			{
				CollectIdentifiers(Element, OIDs, "PolicyIdentifier", "http://uri.etsi.org/TrstSvc/SvcInfoExt/eSigDir-1999-93-EC-TrustedList/#");
				
				if (OIDs.Count != 0)
				{
					int stop = OIDs.Count - 1;

					if (0 <= stop)
					{
						stop++;
						i = 0;
						do
						{
							Eval = MatchPolicyIdentifier(ACert, OIDs[i]);
							
							if (Eval != TSBTSLCriteriaMatchResult.tslcmMatch)
							{
								result = Eval;
								return result;
							}

							i++;
						} while (i != stop);

						result = TSBTSLCriteriaMatchResult.tslcmMatch;
					}
				}
			}
			finally
			{
				object tmp5 = OIDs;
				SBUtils.__Global.FreeAndNil(ref tmp5);
				OIDs = (TElStringList)tmp5;
			}

			return result;
		}
		
		/// <summary>
		/// Well-known purpose OIDs are checked against the certificate's dedicated EKU flags. Any
		/// other OID is looked for among the custom usages. An unparsable OID gives Unsupported,
		/// and a missing flag in Included or a null certificate gives NoMatch.
		/// </summary>
		internal TSBTSLCriteriaMatchResult MatchExtendedKeyUsage(TElX509Certificate ACert, string UsageOIDText)
		{
			byte[] OID = null;
			int i;
			
			TSBTSLCriteriaMatchResult result = TSBTSLCriteriaMatchResult.tslcmNoMatch;

			if (!TryParseOid(UsageOIDText, ref OID))
			{
				result = TSBTSLCriteriaMatchResult.tslcmUnsupported;
				return result;
			}
			
			if (ACert == null)
				return result;

	        if ((ACert.Extensions.Included & 2048) != 2048)
				return result;
			
			if (CompareContent(OID, SB_OID_SERVER_AUTH))
				result = ToMatchResult(ACert.Extensions.ExtendedKeyUsage.ServerAuthentication);
			else if (CompareContent(OID, SB_OID_CLIENT_AUTH))
				result = ToMatchResult(ACert.Extensions.ExtendedKeyUsage.ClientAuthentication);
			else if (CompareContent(OID, SB_OID_CODE_SIGNING))
				result = ToMatchResult(ACert.Extensions.ExtendedKeyUsage.CodeSigning);
			else if (CompareContent(OID, SB_OID_EMAIL_PROT))
				result = ToMatchResult(ACert.Extensions.ExtendedKeyUsage.EmailProtection);
			else if (CompareContent(OID, SB_OID_TIME_STAMPING))
				result = ToMatchResult(ACert.Extensions.ExtendedKeyUsage.TimeStamping);
			else if (CompareContent(OID, SB_OID_OCSP_SIGNING))
				result = ToMatchResult(ACert.Extensions.ExtendedKeyUsage.OCSPSigning);
			else if (CompareContent(OID, SB_OID_SMART_CARD_LOGON))
				result = ToMatchResult(ACert.Extensions.ExtendedKeyUsage.SmartCardLogon);
			else if (CompareContent(OID, SB_OID_KEY_PURPOSE_CLIENT_AUTH))
				result = ToMatchResult(ACert.Extensions.ExtendedKeyUsage.KeyPurposeClientAuth);
			else if (CompareContent(OID, SB_OID_KEY_PURPOSE_KDC))
				result = ToMatchResult(ACert.Extensions.ExtendedKeyUsage.KeyPurposeKDC);
			else
			{
				int stop = ACert.Extensions.ExtendedKeyUsage.CustomUsageCount - 1;

				if (0 <= stop)
				{
					stop++;
					i = 0;
					do
					{
						if (CompareContent(ACert.Extensions.ExtendedKeyUsage[i], OID))
						{
							result = TSBTSLCriteriaMatchResult.tslcmMatch;
							return result;
						}

						i++;
					} while (i != stop);
				}
			}

			return result;
		}
		
		/// <summary>
		/// Same all-must-match rule as MatchPolicySet, applied to KeyPurposeId OIDs in the
		/// additionaltypes namespace.
		/// </summary>
		internal TSBTSLCriteriaMatchResult MatchExtendedKeyUsageCriteria(TElX509Certificate ACert, TElXMLDOMElement Element)
		{
			TSBTSLCriteriaMatchResult result = TSBTSLCriteriaMatchResult.tslcmUnsupported;
			
			TElStringList OIDs = new TElStringList();
			int i;
			TSBTSLCriteriaMatchResult Eval;

			try
			{
				CollectIdentifiers(Element, OIDs, "KeyPurposeId", "http://uri.etsi.org/02231/v2/additionaltypes#");
				
				if (OIDs.Count != 0)
				{
					int stop = OIDs.Count - 1;

					if (0 <= stop)
					{
						stop++;
						i = 0;
						do
						{
							Eval = MatchExtendedKeyUsage(ACert, OIDs[i]);
							
							if (Eval != TSBTSLCriteriaMatchResult.tslcmMatch)
							{
								result = Eval;
								return result;
							}

							i++;
						} while (i != stop);

						result = TSBTSLCriteriaMatchResult.tslcmMatch;
					}
				}
			}
			finally
			{
				object tmp6 = OIDs;
				SBUtils.__Global.FreeAndNil(ref tmp6);
				OIDs = (TElStringList)tmp6;
			}

			return result;
		}

		/// <summary>
		/// A null certificate is NoMatch here, unlike the other collectors. Each listed attribute
		/// OID must occur in the subject RDN. An unparsable OID returns Unsupported, because the
		/// result has not yet been changed at that point.
		/// </summary>
		internal TSBTSLCriteriaMatchResult MatchSubjectDNAttributeCriteria(TElX509Certificate ACert, TElXMLDOMElement Element)
		{
			TSBTSLCriteriaMatchResult result = TSBTSLCriteriaMatchResult.tslcmUnsupported;
			
			TElStringList OIDs;
			int i;
			byte[] OID = null;

			if (ACert == null)
			{
				result = TSBTSLCriteriaMatchResult.tslcmNoMatch;
				return result;
			}

			OIDs = new TElStringList();
			try
			{
				CollectIdentifiers(Element, OIDs, "AttributeOID", "http://uri.etsi.org/02231/v2/additionaltypes#");
				
				if (OIDs.Count != 0)
				{
					int stop = OIDs.Count - 1;

					if (0 <= stop)
					{
						stop++;
						i = 0;
						do
						{
							if (!TryParseOid(OIDs[i], ref OID))
								return result;

							if (ACert.SubjectRDN.IndexOf(OID) < 0)
							{
								result = TSBTSLCriteriaMatchResult.tslcmNoMatch;
								return result;
							}

							i++;
						} while (i != stop);

						result = TSBTSLCriteriaMatchResult.tslcmMatch;
					}
				}
			}
			finally
			{
				object tmp7 = OIDs;
				SBUtils.__Global.FreeAndNil(ref tmp7);
				OIDs = (TElStringList)tmp7;
			}

			return result;
		}
		
		/// <summary>
		/// Recognises only ExtendedKeyUsage and CertSubjectDNAttribute in the additionaltypes
		/// namespace, and all of them must match. Any other element except Description makes the
		/// whole set Unsupported at once, as does a set with no recognised element.
		/// </summary>
		internal TSBTSLCriteriaMatchResult MatchOtherCriteria(TElX509Certificate ACert, TElXMLDOMElement Element)
		{
			TSBTSLCriteriaMatchResult result = TSBTSLCriteriaMatchResult.tslcmUnsupported;

			bool Found = false;
			TSBTSLCriteriaMatchResult Eval;

			TElXMLDOMNode node = Element.FirstChild;

			while (node != null)
			{
				if ((node.NodeType == 1) && (((System.Object)node as TElXMLDOMElement).LocalName != "Description"))
				{
					TElXMLDOMElement tempElement = (System.Object)node as TElXMLDOMElement;

					if ((tempElement.LocalName == "ExtendedKeyUsage") 
						&& (tempElement.NamespaceURI == "http://uri.etsi.org/02231/v2/additionaltypes#"))
					{
						Found = true;
						Eval = MatchExtendedKeyUsageCriteria(ACert, tempElement);
						if (Eval != TSBTSLCriteriaMatchResult.tslcmMatch)
						{
							result = Eval;
							return result;
						}
					}
					else if ((tempElement.LocalName == "CertSubjectDNAttribute") 
						&& (tempElement.NamespaceURI == "http://uri.etsi.org/02231/v2/additionaltypes#"))
					{
						Found = true;
						Eval = MatchSubjectDNAttributeCriteria(ACert, tempElement);
						if (Eval != TSBTSLCriteriaMatchResult.tslcmMatch)
						{
							result = Eval;
							return result;
						}
					}
					else
						return result;
				}

				node = node.NextSibling;
			}

			if (Found)
				result = TSBTSLCriteriaMatchResult.tslcmMatch;

			return result;
		}

		/// <summary>
		/// Read from the assert attribute first, then the MatchingCriteriaIndicator attribute in
		/// two spellings, then a child element of that name. It defaults to "all".
		/// </summary>
		internal string ReadMatchingCriteriaIndicator(TElX509Certificate ACert, TElXMLDOMElement Element)
		{
			string result = StringTrim(XMLStringToString(Element["assert"]));
			if (StringIsEmpty(result))
				result = StringTrim(XMLStringToString(Element["MatchingCriteriaIndicator"]));
			if (StringIsEmpty(result))
				result = StringTrim(XMLStringToString(Element["matchingCriteriaIndicator"]));
			if (StringIsEmpty(result))
				result = GetChildElementText(Element, "MatchingCriteriaIndicator");
			if (StringIsEmpty(result))
				result = "all";
			
			return result;
		}
		
		/// <summary>
		/// Combines child criteria with the indicator. Example: three criteria with two matching
		/// gives Match for atLeastOne, NoMatch for all and NoMatch for none. Nested CriteriaList
		/// elements recurse through this same method.
		/// </summary>
		internal TSBTSLCriteriaMatchResult MatchCriteriaList(TElX509Certificate ACert, TElXMLDOMElement Element)
		{
			TSBTSLCriteriaMatchResult result = TSBTSLCriteriaMatchResult.tslcmUnsupported;

			int criteriaCount = 0;
			int matchCount = 0;

			TElXMLDOMNode node = Element.FirstChild;
			while (node != null)
			{
				if ((node.NodeType == 1) && (((System.Object)node as TElXMLDOMElement).LocalName != "Description") 
					&& (((System.Object)node as TElXMLDOMElement).LocalName != "MatchingCriteriaIndicator"))
				{
					TSBTSLCriteriaMatchResult eval;
					TElXMLDOMElement tempElement = (System.Object)node as TElXMLDOMElement;

					if ((tempElement.LocalName == "KeyUsage") 
						&& (tempElement.NamespaceURI == "http://uri.etsi.org/TrstSvc/SvcInfoExt/eSigDir-1999-93-EC-TrustedList/#"))
						eval = MatchKeyUsageCriteria(ACert, tempElement);
					else if ((tempElement.LocalName == "PolicySet") 
						&& (tempElement.NamespaceURI == "http://uri.etsi.org/TrstSvc/SvcInfoExt/eSigDir-1999-93-EC-TrustedList/#"))
						eval = MatchPolicySet(ACert, tempElement);
					else if ((tempElement.NamespaceURI == "http://uri.etsi.org/TrstSvc/SvcInfoExt/eSigDir-1999-93-EC-TrustedList/#") 
						&& ((tempElement.LocalName == "otherCriteriaList") || (tempElement.LocalName == "OtherCriteria")))
						eval = MatchOtherCriteria(ACert, tempElement);
					else if ((tempElement.LocalName == "CriteriaList") 
						&& (tempElement.NamespaceURI == "http://uri.etsi.org/TrstSvc/SvcInfoExt/eSigDir-1999-93-EC-TrustedList/#"))
						eval = MatchCriteriaList(ACert, tempElement);
					else
						eval = TSBTSLCriteriaMatchResult.tslcmUnsupported;
					
					// Counted before the Unsupported check, but a single Unsupported child makes
					// the whole list Unsupported, so its count never reaches the indicator.
					criteriaCount++;
					
					if (eval == TSBTSLCriteriaMatchResult.tslcmUnsupported)
						return result;
					
					if (eval == TSBTSLCriteriaMatchResult.tslcmMatch)
						matchCount++;
				}
				
				node = node.NextSibling;
			}
			
			// A list containing only Description or indicator elements is Unsupported.
			if (criteriaCount == 0)
				return result;

			// Comparison is case-insensitive, so "atLeastOne" matches. An indicator value outside
			// the three recognised ones leaves the result Unsupported.
			string MatchingCriteriaIndicatorValue = StringToLowerInvariant(ReadMatchingCriteriaIndicator(ACert, Element));

			if (StringEquals(MatchingCriteriaIndicatorValue, "atleastone"))
				result = ToMatchResult(matchCount > 0);
			else if (StringEquals(MatchingCriteriaIndicatorValue, "none"))
				result = ToMatchResult(matchCount == 0);
			else if (StringEquals(MatchingCriteriaIndicatorValue, "all"))
				result = ToMatchResult(matchCount == criteriaCount);

			return result;
		}

		/// <summary>
		/// True when Qualifier equals QualifierName, or equals the trusted-list SvcInfoExt URI
		/// followed by QualifierName, ignoring case.
		/// </summary>
		internal static bool IsDifferentQualifier(string Qualifier, string QualifierName)
		{
			bool result = StringEqualsIgnoreCase(Qualifier, QualifierName) || StringEqualsIgnoreCase(Qualifier, "http://uri.etsi.org/TrstSvc/TrustedList/SvcInfoExt/" + QualifierName);
			return result;
		}
		
		/// <summary>
		/// True when the qualifier is QCStatement, in short or URI form.
		/// </summary>
		internal bool IsNotQcStatement(string Qualifier)
		{
			bool result = IsDifferentQualifier(Qualifier, "QCStatement");
			return result;
		}

		/// <summary>
		/// True when the qualifier is NotQualified, in short or URI form.
		/// </summary>
		internal bool IsNotQualified(string Qualifier)
		{
			bool result = IsDifferentQualifier(Qualifier, "NotQualified");
			return result;
		}

		/// <summary>
		/// True when the qualifier is any name in this fixed set; CollectQualifierFlags treats a
		/// qualifier outside the set as unsupported.
		/// </summary>
		internal bool IsUnsupportedQualifier(string Qualifier)
		{
			bool result = IsNotQcStatement(Qualifier) || IsNotQualified(Qualifier) || IsDifferentQualifier(Qualifier, "QCWithSSCD") || IsDifferentQualifier(Qualifier, "QCNoSSCD") 
				|| IsDifferentQualifier(Qualifier, "QCSSCDStatusAsInCert") || IsDifferentQualifier(Qualifier, "QCWithQSCD") || IsDifferentQualifier(Qualifier, "QCNoQSCD") 
				|| IsDifferentQualifier(Qualifier, "QCQSCDStatusAsInCert") || IsDifferentQualifier(Qualifier, "QCQSCDManagedOnBehalf") || IsDifferentQualifier(Qualifier, "QCForLegalPerson") 
				|| IsDifferentQualifier(Qualifier, "QCForESig") || IsDifferentQualifier(Qualifier, "QCForESeal") || IsDifferentQualifier(Qualifier, "QCForWSA");

			return result;
		}
		
		/// <summary>
		/// Only direct Qualifier children in the 1999-93-EC trusted-list namespace count.
		/// </summary>
		internal static bool HasQualifierElements(TElXMLDOMElement Element)
		{
			bool result = false;

			if (Element == null)
				return result;
			
			TElXMLDOMNode node = Element.FirstChild;
			while  (node != null)
			{
				if ((node.NodeType == 1) && (((System.Object)node as TElXMLDOMElement).LocalName == "Qualifier") 
					&& (((System.Object)node as TElXMLDOMElement).NamespaceURI == "http://uri.etsi.org/TrstSvc/SvcInfoExt/eSigDir-1999-93-EC-TrustedList/#"))
				{
					result = true;
					return result;
				}

				node = node.NextSibling;
			}

			return result;
		}

		/// <summary>
		/// Walks the element and all its descendants. NotQualified sets the NotQualified flag and
		/// QCStatement sets the positive flag. A recognised qualifier that is neither sets no flag,
		/// while an unrecognised one sets the unsupported flag. Flags are only ever set to true,
		/// never cleared.
		/// </summary>
		internal void CollectQualifierFlags(TElXMLDOMElement Element, ref bool HasPositiveQualifier, ref bool HasNotQualifiedQualifier, ref bool HasUnsupportedQualifier)
		{
			if (Element == null)
				return;
			
			string Qualifier;

			// The qualifier comes from the uri or URI attribute, then from the text of a leaf
			// element, then from the local name of a leaf element.
			Qualifier = StringTrim(XMLStringToString(Element["uri"]));
			if (StringIsEmpty(Qualifier))
				Qualifier = StringTrim(XMLStringToString(Element["URI"]));
			if (StringIsEmpty(Qualifier) && !HasChildElements(Element))
				Qualifier = StringTrim(XMLStringToString(GetStrictTextFromXMLElement(Element)));
			if (StringIsEmpty(Qualifier) && !HasChildElements(Element))
				Qualifier = XMLStringToString(Element.LocalName);

			if (!StringIsEmpty(Qualifier))
			{
				if (IsNotQualified(Qualifier))
					HasNotQualifiedQualifier = true;
				else if (IsNotQcStatement(Qualifier))
					HasPositiveQualifier = true;
				else if (!IsUnsupportedQualifier(Qualifier))
					HasUnsupportedQualifier = true;
			}
			
			// A Qualifier element from which no value could be read counts as unsupported.
			if (StringIsEmpty(Qualifier) && Element.LocalName == "Qualifier")
				HasUnsupportedQualifier = true;

			TElXMLDOMNode node = Element.FirstChild;
			while (node != null)
			{
				if (node.NodeType == 1)
					CollectQualifierFlags((System.Object)node as TElXMLDOMElement, ref HasPositiveQualifier, ref HasNotQualifiedQualifier, ref HasUnsupportedQualifier);
				
				node = node.NextSibling;
			}
		}
		
		/// <summary>
		/// A QualificationElement without a CriteriaList, or without Qualifiers holding at least
		/// one Qualifier, is flagged as unsupported and skipped. Qualifier flags are gathered per
		/// element but are copied to the caller's positive and NotQualified flags only when its
		/// criteria match the certificate.
		/// </summary>
		internal void CheckQualificationElements(TElX509Certificate ACert, TElXMLDOMElement Element, ref bool HasPositiveQualifier, ref bool HasNotQualifiedQualifier, 
			ref bool ExtensionContainsPositiveQualifier, ref bool HasUnsupportedCriteria)
		{
			TSBTSLCriteriaMatchResult opeval;
			TElXMLDOMNode Node;

			Node = Element.FirstChild;
			
			while (Node != null)
			{
				if ((Node.NodeType == 1) && (((System.Object)Node as TElXMLDOMElement).LocalName == "QualificationElement") 
					&& (((System.Object)Node as TElXMLDOMElement).NamespaceURI == "http://uri.etsi.org/TrstSvc/SvcInfoExt/eSigDir-1999-93-EC-TrustedList/#"))
				{
					TElXMLDOMElement QualificationElement = (System.Object)Node as TElXMLDOMElement;			
					TElXMLDOMElement CriteriaList = FindChildElement(QualificationElement, "CriteriaList", "http://uri.etsi.org/TrstSvc/SvcInfoExt/eSigDir-1999-93-EC-TrustedList/#"); 
					
					if (CriteriaList == null)
					{
						HasUnsupportedCriteria = true;
						Node = Node.NextSibling;
						continue;
					}
		
					TElXMLDOMElement Qualifiers = FindChildElement(QualificationElement, "Qualifiers", "http://uri.etsi.org/TrstSvc/SvcInfoExt/eSigDir-1999-93-EC-TrustedList/#");
					if ((Qualifiers == null) || !HasQualifierElements(Qualifiers))
					{
						HasUnsupportedCriteria = true;
						Node = Node.NextSibling;
						continue;
					}
		
					bool QualifierHasPositiveQualifier = false;
					bool QualifierHasNotQualifiedQualifier = false;
					
					// Unsupported qualifiers are written straight into the caller's
					// unsupported-criteria flag, whether or not the criteria match.
					CollectQualifierFlags(Qualifiers, ref QualifierHasPositiveQualifier, ref QualifierHasNotQualifiedQualifier, ref HasUnsupportedCriteria);
					
					opeval = MatchCriteriaList(ACert, CriteriaList);
					
					// A NoMatch result sets no flag, so a QualificationElement that does not apply
					// to the certificate has no effect.
					if (opeval == TSBTSLCriteriaMatchResult.tslcmUnsupported)
						HasUnsupportedCriteria = true;
					else if (opeval == TSBTSLCriteriaMatchResult.tslcmMatch)
					{
						if (QualifierHasPositiveQualifier)
						{
							HasPositiveQualifier = true;
							ExtensionContainsPositiveQualifier = true;
						}
						
						if (QualifierHasNotQualifiedQualifier)
							HasNotQualifiedQualifier = true;
					}
				}
				
				Node = Node.NextSibling;
			}
		}
	}
}
