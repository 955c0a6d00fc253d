/*
 * Holds a trusted list (scheme information plus a list of trust service providers) and converts it
 * to and from an XML DOM document, with an optional XML signature. LoadFromXML reads the version,
 * tag, prefixes and namespaces from the root element, then passes child elements to the scheme
 * information, provider list and signature objects. SaveToXML builds the document once through
 * InternalSaveToXML and keeps it until UpdateTSL, RemoveSignature or Clear drops it; each later
 * call returns a clone of that document. While a signature is attached, the list refuses version
 * changes and document rebuilds. FindTSPService searches providers and caches each answer under a
 * SHA-256 digest key.
 */
using System;
using SBTrustedListCore;

namespace SBTrustedList
{
	
	public class TElTrustServiceStatusList : SBBaseClasses.TSBControlBase
	{
		
		/// <summary>
		/// Owned here and freed in Destroy. Clear resets its contents but keeps the object.
		/// </summary>
		protected internal SBTrustedListCore.TElTSLSchemeInformation FSchemeInformation;
		
		protected internal SBTrustedListCore.TElTSLTrustServiceProviderList FTrustServiceProviderList;

		/// <summary>
		/// Written as the root Id attribute only for versions other than 1, and only when
		/// non-empty.
		/// </summary>
		protected internal string FTSLId;
		
		protected internal string FTSLTag;
		
		/// <summary>
		/// Numbered 1 to 6. LoadFromXML derives it from the root namespace, the TSLTag value and
		/// TSLVersionIdentifier.
		/// </summary>
		protected internal short FTSLVersion;
		
		protected internal SBCryptoProv.TElCustomCryptoProviderManager FCryptoProviderManager;
		
		/// <summary>
		/// Sorted cache of FindTSPService answers, keyed by a SHA-256 hex digest. Each entry's
		/// object is null, one TElTSPFindResult, or an ArrayList of them. Emptied by Clear, and
		/// also once it holds 10000 entries.
		/// </summary>
		protected internal SBStringList.TElStringList FCachedResults;

		/// <summary>
		/// Cached DOM, either built by InternalSaveToXML or taken from LoadFromXML. While it is
		/// non-null, SaveToXML returns clones of it instead of rebuilding.
		/// </summary>
		protected internal SBXMLCore.TElXMLDOMDocument FXMLDocument;
		
		protected internal TElTSLXMLSignature FXMLSignature;
		
		protected internal string FTSLPrefix;

		protected internal SBXMLCore.TElXMLNamespaceMap FTSLNSMap;
		
		/// <summary>
		/// True when FXMLDocument was created or cloned here and must be freed here. False when it
		/// is the caller's document from LoadFromXML with CloneDocument set to false.
		/// </summary>
		protected internal bool FOwnXMLDocument;
		
		protected internal SBXMLSec.TSBXMLFormatElementEvent FOnFormatElement;
		
		protected internal SBXMLSec.TSBXMLFormatTextEvent FOnFormatText;
		
		/// <summary>
		/// Frees the document only when this object owns it. A borrowed document is only
		/// dereferenced, so the caller's instance stays usable.
		/// </summary>
		protected internal void ClearXMLDocument()
		{
			if (FOwnXMLDocument && FXMLDocument != null)
			{
				object a = FXMLDocument;
				SBUtils.__Global.FreeAndNil(ref a);
				FXMLDocument = a as SBXMLCore.TElXMLDOMDocument;
			}
			else
			{
				FXMLDocument = null;
			}
			FOwnXMLDocument = false;
		}

		/// <summary>
		/// Builds a new DOM from the in-memory model. Callers must first set FXMLDocument to null,
		/// otherwise the method throws before touching anything.
		/// </summary>
		protected internal void InternalSaveToXML()
		{
			SBXMLCore.TElXMLCustomFormatter Formatter = null;
			SBXMLCore.TElXMLDOMElement MainElement = default(SBXMLCore.TElXMLDOMElement);
			SBXMLCore.TElXMLDOMElement Element = default(SBXMLCore.TElXMLDOMElement);
			int i;
			
			if (FXMLDocument != null)
				throw new EElTSLError("The signature should be removed prior updating TrustedList");


			FXMLDocument = new SBXMLCore.TElXMLDOMDocument();
			// Set before the element building, so Clear or Destroy frees the new document even if
			// building fails part way.
			FOwnXMLDocument = true;
			// Null when no formatting handlers are set. The same formatter value is passed to
			// every Push, Pop and AppendElement call below.
			Formatter = CreateCustomFormatter();
			try
			{
				MainElement = FXMLDocument.CreateElementNS(SBTrustedListCore.__Global.GetTSLNamespaceURI(FTSLVersion), "TrustServiceStatusList");
				SBXMLUtils.__Global.AddPrefixes(MainElement, FTSLPrefix, SBTrustedListCore.__Global.GetTSLNamespaceURI(FTSLVersion));
				// Declares each extra prefix from TSLNamespaces on the root element, for example
				// "xmlns:ds" mapped to its URI.
				for (i = 0; i <= FTSLNSMap.Count - 1; i++)
				{
					MainElement.SetAttributeNS("", "xmlns:" + FTSLNSMap[i], FTSLNSMap.get_URI(i));
				}
				FXMLDocument.AppendChild(MainElement);				
				if (FTSLVersion != 1 && (FTSLId != null ? FTSLId.Length : 0) > 0)
					MainElement["Id"] = FTSLId;
				MainElement["TSLTag"] = FTSLTag;
				// Push and Pop put the scheme information element into the formatter's context
				// under the root element, which places it in the indentation produced by the
				// handlers.
				SBXMLCore.TElXMLCustomFormatter.Push(Formatter, MainElement);				
				Element = FSchemeInformation.SaveToXML(FXMLDocument, Formatter, FTSLVersion);
				SBXMLCore.TElXMLCustomFormatter.Pop(Formatter);
				SBXMLCore.TElXMLCustomFormatter.AppendElement(Formatter, MainElement, Element);				
				// An empty provider list produces no TrustServiceProviderList element at all.
				if (!FTrustServiceProviderList.IsEmpty())
				{
					SBXMLCore.TElXMLCustomFormatter.Push(Formatter, MainElement);					
					Element = FTrustServiceProviderList.SaveToXML(FXMLDocument, Formatter, FTSLVersion);
					SBXMLCore.TElXMLCustomFormatter.Pop(Formatter);						
					SBXMLCore.TElXMLCustomFormatter.AppendElement(Formatter, MainElement, Element);
				}
			}
			finally
			{
				// The formatter is freed even when element building throws. The partly built
				// document stays in FXMLDocument.
				object __tmpFormatter = Formatter;
				SBUtils.__Global.FreeAndNil(ref __tmpFormatter);
				Formatter = __tmpFormatter as SBXMLCore.TElXMLCustomFormatter;
			}
		}

		/// <summary>
		/// Forwards formatter callbacks to the user's OnFormatElement handler. Nothing happens when
		/// no handler is set.
		/// </summary>
		protected internal void HandleFormatElement(object Sender, SBXMLCore.TElXMLDOMElement Element, int Level, string Path, ref string StartTagWhitespace, ref string EndTagWhitespace)
		{
			if (FOnFormatElement != null)
				FOnFormatElement(Sender, Element, Level, Path, ref StartTagWhitespace, ref EndTagWhitespace);
		}
		
		/// <summary>
		/// Forwards formatter callbacks to the user's OnFormatText handler. Nothing happens when no
		/// handler is set.
		/// </summary>
		protected internal void HandleFormatText(object Sender, ref string Text, short TextType, int Level, string Path)
		{
			if (FOnFormatText != null)
				FOnFormatText(Sender, ref Text, TextType, Level, Path);
		}

		protected internal virtual void SetCryptoProviderManager(SBCryptoProv.TElCustomCryptoProviderManager Value)
		{
			FCryptoProviderManager = Value;
		}

		/// <summary>
		/// Changing the version also sets the scheme's TSLVersionIdentifier and picks the tag URI:
		/// the 02231 tag for versions 1 to 3, and the 19612 tag for versions 4 to 6. Any value
		/// outside 1 to 6 is stored, but the identifier and tag are left unchanged.
		/// </summary>
		protected internal void SetTSLVersion(short Value)
		{
			if (FXMLSignature != null)
				throw new EElTSLError("The signature should be removed prior updating TrustedList");


			FTSLVersion = Value;			
			switch (FTSLVersion)
			{
				case 1:
					FSchemeInformation.TSLVersionIdentifier = 1;
					FTSLTag = "http://uri.etsi.org/02231/TSLTag";
					break;
                case 2:
					FSchemeInformation.TSLVersionIdentifier = 2;
					FTSLTag = "http://uri.etsi.org/02231/TSLTag";
					break;
                case 3:
					FSchemeInformation.TSLVersionIdentifier = 3;
					FTSLTag = "http://uri.etsi.org/02231/TSLTag";
					break;
                case 4:
					FSchemeInformation.TSLVersionIdentifier = 4;
					FTSLTag = "http://uri.etsi.org/19612/TSLTag";
					break;
                case 5:
					FSchemeInformation.TSLVersionIdentifier = 5;
					FTSLTag = "http://uri.etsi.org/19612/TSLTag";
					break;
                case 6:
					FSchemeInformation.TSLVersionIdentifier = 6;
					FTSLTag = "http://uri.etsi.org/19612/TSLTag";
					break;
			}
		}

		/// <summary>
		/// Starts at version 6 with the 19612 tag, the "tsl" prefix, an empty Id and no document or
		/// signature. These are the same defaults Clear restores.
		/// </summary>
		public TElTrustServiceStatusList(SBBaseClasses.TSBComponentBase AOwner) : base()
		{
			FXMLDocument = null;
			FOwnXMLDocument = false;
			FXMLSignature = null;
			FSchemeInformation = new SBTrustedListCore.TElTSLSchemeInformation();
			FTrustServiceProviderList = new SBTrustedListCore.TElTSLTrustServiceProviderList();
			FTSLVersion = 6;
			FSchemeInformation.TSLVersionIdentifier = 6;
			FTSLTag = "http://uri.etsi.org/19612/TSLTag";
			FTSLId = SBStrUtils.__Global.EmptyString;
			FTSLPrefix = "tsl";
			FTSLNSMap = new SBXMLCore.TElXMLNamespaceMap(true, true);
			FCachedResults = new SBStringList.TElStringList();
			// Sorting lets IndexOf find a digest key by binary search.
			FCachedResults.Sorted = true;
		}

		public TElTrustServiceStatusList() : this(null)
		{
			
		}
		
		public override void Destroy()
		{
			// Clear runs first because it uses the scheme and provider objects and frees the
			// document and signature, all before those objects are freed below.
			Clear();

			object __tmpFSchemeInformation = FSchemeInformation;
			SBUtils.__Global.FreeAndNil(ref __tmpFSchemeInformation);
			FSchemeInformation = __tmpFSchemeInformation as SBTrustedListCore.TElTSLSchemeInformation;
			object __tmpFTrustServiceProviderList = FTrustServiceProviderList;
			SBUtils.__Global.FreeAndNil(ref __tmpFTrustServiceProviderList);
			FTrustServiceProviderList = __tmpFTrustServiceProviderList as SBTrustedListCore.TElTSLTrustServiceProviderList;
			object __tmpFTSLNSMap = FTSLNSMap;
			SBUtils.__Global.FreeAndNil(ref __tmpFTSLNSMap);
			FTSLNSMap = __tmpFTSLNSMap as SBXMLCore.TElXMLNamespaceMap;
			object __tmpFCachedResults = FCachedResults;
			SBUtils.__Global.FreeAndNil(ref __tmpFCachedResults);
			FCachedResults = __tmpFCachedResults as SBStringList.TElStringList;
			SBUtils.__Global.ReleaseString(ref FTSLPrefix);
			SBUtils.__Global.ReleaseString(ref FTSLTag);
			SBUtils.__Global.ReleaseString(ref FTSLId);
			base.Destroy();
		}

		/// <summary>
		/// Resets the model to the constructor's defaults. It drops the cached document and frees
		/// both the signature and all cached search results.
		/// </summary>
		public void Clear()
		{
			__Global.ClearCachedResults(FCachedResults);
			// IsAlive guards let this method run safely during Destroy.
			if (SBUtils.__Global.IsAlive(FSchemeInformation))
			{
				FSchemeInformation.Clear();
				FSchemeInformation.TSLVersionIdentifier = 6;
			}
			if (SBUtils.__Global.IsAlive(FTrustServiceProviderList))
				FTrustServiceProviderList.Clear();
			FTSLVersion = 6;
			FTSLTag = "http://uri.etsi.org/19612/TSLTag";
			FTSLId = SBStrUtils.__Global.EmptyString;
			this.ClearXMLDocument();
			object __tmpFXMLSignature = FXMLSignature;
			SBUtils.__Global.FreeAndNil(ref __tmpFXMLSignature);
			FXMLSignature = __tmpFXMLSignature as TElTSLXMLSignature;
			FTSLPrefix = "tsl";
			FTSLNSMap.Clear();
		}

		/// <summary>
		/// Drops the cached DOM so the next SaveToXML rebuilds it from the current model. With no
		/// cached document there is nothing to drop, and the method returns before the signature
		/// check.
		/// </summary>
		public void UpdateTSL()
		{
			if (FXMLDocument == null)
				return; // we have nothing to update
			if (FXMLSignature != null)
				throw new EElTSLError("The signature should be removed prior updating TrustedList");


			this.ClearXMLDocument();
		}		
		
        /// <summary>
        /// Returns null, one TElTSPFindResult, or an ArrayList of results. Services count when
        /// their digital identity matches the certificate or issued it. For example, with three
        /// matching services the first becomes Result, the second turns Result into a list [first,
        /// second], and the third is appended to that list.
        /// </summary>
        public object FindTSPService(SBX509.TElX509Certificate Cert)
        {
        	object Result = null;

           	if (!SBUtils.__Global.IsAlive(Cert))
				return Result;

			// The cache key is the certificate's SHA-256 digest, so an identical certificate gets
			// the stored answer without a new search, including a stored null.
			string Digest = SBBufferUtils.__Global.DigestToStr256(Cert.GetHashSHA256(), true);
           	int CacheIndex = FCachedResults.IndexOf(Digest);
           	if (CacheIndex >= 0)
           	{
				Result = FCachedResults.get_Objects(CacheIndex);				
				return Result;
           	}
           	// Empties the whole cache once it holds 10000 entries, which keeps its size bounded.
           	if (FCachedResults.Count >= 10000)
           	{
				__Global.ClearCachedResults(FCachedResults);
           	}

			SBTrustedListCore.TElTSLTSPType TSProvider;
			SBTrustedListCore.TElTSLTSPService TSPService;
			SBLists.ArrayList Results = null;
			TElTSPFindResult i5Result;
			int i, j;
			bool MatchFound;
			try
			{
				for(i = 0; i <= FTrustServiceProviderList.Count-1; i++)
				{
					TSProvider = FTrustServiceProviderList[i];
					for(j = 0; j <= TSProvider.TSPServices.Count-1; j++)
					{
						TSPService = TSProvider.TSPServices[j];
						MatchFound = TSPService.ServiceInformation.ServiceDigitalIdentity.IsMatch(Cert);
						// MatchFound records whether the hit was a direct match or only an issuer
						// relation. The flag is stored in the result.
						if (MatchFound || TSPService.ServiceInformation.ServiceDigitalIdentity.IsIssued(Cert))
						{
                             i5Result = new TElTSPFindResult(TSProvider, TSPService, MatchFound);
                             if (Result == null)
                                 Result = i5Result;
                             else
                                 if (Results != null)
                                     Results.Add(i5Result);
                                 else
                                 {
                                     Results = new SBLists.ArrayList();
                                     Results.Add(Result);
                                     Result = Results;
                                     Results.Add(i5Result);
                                 }
						}
					}
				}
			}
			finally
			{
				// Records the answer in the cache from a finally block, so it runs even when the
				// search throws.
				FCachedResults.AddObject(Digest, Result);
			}

        	return Result;
        }
		
        /// <summary>
        /// Same search and cache as the certificate overload, keyed by the SHA-256 digest of the
        /// lookup's serialized form. Only direct IsMatch hits count here, not issuer relations.
        /// </summary>
        public object FindTSPService(SBCustomCertStorage.TElCertificateLookup Lookup)
        {
        	object Result = null;

           	if (Lookup == null)
				return Result;

			byte[] tmpBA = Lookup.SaveToBuffer();
			string Digest = SBBufferUtils.__Global.DigestToStr256(SBSHA2.__Global.HashSHA256(tmpBA, 0, (uint)(tmpBA != null ? tmpBA.Length : 0)), true);
           	int CacheIndex = FCachedResults.IndexOf(Digest);
           	if (CacheIndex >= 0)
           	{
				Result = FCachedResults.get_Objects(CacheIndex);				
				return Result;
           	}
           	if (FCachedResults.Count >= 10000)
           	{
				__Global.ClearCachedResults(FCachedResults);
           	}

			SBTrustedListCore.TElTSLTSPType TSProvider;
			SBTrustedListCore.TElTSLTSPService TSPService;
			SBLists.ArrayList Results = null;
			TElTSPFindResult i5Result;
			int i, j;
			bool MatchFound;
			try
			{
				for(i = 0; i <= FTrustServiceProviderList.Count-1; i++)
				{
					TSProvider = FTrustServiceProviderList[i];
					for(j = 0; j <= TSProvider.TSPServices.Count-1; j++)
					{
						TSPService = TSProvider.TSPServices[j];
						MatchFound = TSPService.ServiceInformation.ServiceDigitalIdentity.IsMatch(Lookup);
						if (MatchFound)
						{
                             i5Result = new TElTSPFindResult(TSProvider, TSPService, MatchFound);
                             if (Result == null)
                                 Result = i5Result;
                             else
                                 if (Results != null)
                                     Results.Add(i5Result);
                                 else
                                 {
                                     Results = new SBLists.ArrayList();
                                     Results.Add(Result);
                                     Result = Results;
                                     Results.Add(i5Result);
                                 }
						}
					}
				}
			}
			finally
			{
				FCachedResults.AddObject(Digest, Result);
			}

        	return Result;
        }		
		
        /// <summary>
        /// Attaches an empty signature object that points back to this list through FTSL. From then
        /// on, version changes and UpdateTSL throw until RemoveSignature is called.
        /// </summary>
        public void AddXMLSignature()
        {
			if (FXMLSignature != null)
				throw new EElTSLError("The TrustedList already has an XML signature");

			
			FXMLSignature = new TElTSLXMLSignature();
			FXMLSignature.FTSL = this;
        }

        /// <summary>
        /// The cached document is dropped together with the signature, so the next SaveToXML
        /// rebuilds an unsigned document from the model.
        /// </summary>
        public void RemoveSignature()
        {
        	if (FXMLDocument != null)
				this.ClearXMLDocument();

			object __tmpFXMLSignature = FXMLSignature;
			SBUtils.__Global.FreeAndNil(ref __tmpFXMLSignature);
			FXMLSignature = __tmpFXMLSignature as TElTSLXMLSignature;
        }
		
		public void LoadFromXML(SBXMLCore.TElXMLDOMDocument AXMLDocument)
		{
			this.LoadFromXML(AXMLDocument, false);
		}

		/// <summary>
		/// With CloneDocument false, the caller's document is kept and used directly but not freed
		/// here. With it true, a private clone is kept and owned.
		/// </summary>
		public void LoadFromXML(SBXMLCore.TElXMLDOMDocument AXMLDocument, bool CloneDocument)
		{
			SBXMLCore.TElXMLDOMElement MainElement = default(SBXMLCore.TElXMLDOMElement);
			SBXMLCore.TElXMLDOMElement SchemeInformation;
			SBXMLCore.TElXMLDOMElement VersionElement;
			int TSLVersionNumber;
			SBXMLCore.TElXMLDOMAttr Attribute;
			int i;

			// Clears first, so a failed load leaves defaults plus whatever was set before the
			// exception.
			this.Clear();
			if (AXMLDocument == null)
				throw new EElTSLXMLError(741644, "No XML document available.");


			if (CloneDocument)
			{
				FXMLDocument = AXMLDocument.Clone();
				FOwnXMLDocument = true;
			}
			else
			{
				FXMLDocument = AXMLDocument;
				FOwnXMLDocument = false;
			}
			MainElement = FXMLDocument.DocumentElement;			
			if (MainElement.LocalName != "TrustServiceStatusList")
				throw new EElTSLXMLError(741645, "Invalid XML element: expected {0}:{1} element", "tsl", "TrustServiceStatusList");

			// The v2 namespace first selects version 6 and the v1.1.1 namespace selects version 1.
			// The tag and TSLVersionIdentifier checks below then refine this.
			if (MainElement.NamespaceURI == "http://uri.etsi.org/02231/v2#")
				FTSLVersion = 6;
			else
				if (MainElement.NamespaceURI == "http://uri.etsi.org/02231/v1.1.1#")
					FTSLVersion = 1;
				else
					throw new EElTSLError("Invalid TrustedList namespace URI");

			FTSLTag = MainElement["TSLTag"];
			// For non-v1 lists, the 02231 tag narrows the version to 4 and the 19612 tag keeps 6.
			// Any other tag is rejected.
			if (FTSLVersion != 1)
			{
				if (FTSLTag == "http://uri.etsi.org/02231/TSLTag")
					FTSLVersion = 4;
				else
					if (FTSLTag != "http://uri.etsi.org/19612/TSLTag")
						throw new EElTSLError("Invalid TSLTag value");
				FTSLId = MainElement["Id"];
			}
			FTSLPrefix = "";
			// Collects every prefix bound to the root namespace into a space-separated list, using
			// "#default" for an unprefixed xmlns. For example, xmlns:tsl and xmlns both bound to
			// it give "tsl #default". Prefixes bound to other namespaces go to TSLNamespaces.
			for (i = 0; i <= MainElement.Attributes.Count - 1; i++)
			{
				Attribute = MainElement.Attributes.get_ItemDefault(i) as SBXMLCore.TElXMLDOMAttr;
				if (Attribute.Prefix == "xmlns")
				{
					if (MainElement.NamespaceURI == Attribute.NodeValue)
					{
						if ((FTSLPrefix != null ? FTSLPrefix.Length : 0) > 0)
							FTSLPrefix += " ";
						if ((Attribute.LocalName != null ? Attribute.LocalName.Length : 0) > 0)
							FTSLPrefix += Attribute.LocalName;
						else
							FTSLPrefix += "#default";
					}
					else
						if ((Attribute.LocalName != null ? Attribute.LocalName.Length : 0) > 0)
							FTSLNSMap.AddNamespace(Attribute.LocalName, Attribute.NodeValue);									
				}
			}
			
			// scheme information
			SchemeInformation = SBXMLUtils.__Global.FindChildElement(MainElement, "SchemeInformation", MainElement.NamespaceURI);
			if (SchemeInformation == null)
				throw new EElTSLError("XML element not found (tsl:SchemeInformation element)");


			VersionElement = SBXMLUtils.__Global.FindChildElement(SchemeInformation, "TSLVersionIdentifier", SBTrustedListCore.__Global.GetTSLNamespaceURI(FTSLVersion));
			if (VersionElement == null)
				throw new EElTSLError("XML element not found (tsl:TSLVersionIdentifier element)");


			// Non-numeric or missing text becomes 0, which every version branch below rejects.
			TSLVersionNumber = SBStrUtils.__Global.StrToIntDef(SBXMLUtils.__Global.XMLStringToString(SBXMLUtils.__Global.GetStrictTextFromXMLElement(VersionElement)), 0);			
			if (FTSLVersion == 1 && TSLVersionNumber != 1)
				throw new EElTSLError("Invalid TrustedList version");
				
			// With the 19612 tag, identifiers 4, 5 and 6 are accepted. With the 02231 tag (version
			// 4 so far), identifiers 2 to 6 are accepted. For example, the v2 namespace, the 02231
			// tag and identifier 3 give version 3.
			if (FTSLVersion == 5 || FTSLVersion == 6)
			{
				if (TSLVersionNumber == 4)
					FTSLVersion = 4;
				else
					if (TSLVersionNumber == 5)
						FTSLVersion = 5;
					else
						if (TSLVersionNumber == 6)
							FTSLVersion = 6;
						else
							throw new EElTSLError("Invalid TrustedList version");
			}
			else
				if (FTSLVersion == 4)
				{
					if (TSLVersionNumber == 2)
						FTSLVersion = 2;
					else
						if (TSLVersionNumber == 3)
							FTSLVersion = 3;
						else
						if (TSLVersionNumber == 5)
							FTSLVersion = 5;
						else
							if (TSLVersionNumber == 6)
								FTSLVersion = 6;
							else
							if (TSLVersionNumber != 4)
									throw new EElTSLError("Invalid TrustedList version");
				}			
			FSchemeInformation.LoadFromXML(SchemeInformation, FTSLVersion);
			
			// end of processing scheme information element
			
			// trust service provider list
			SchemeInformation = SBXMLUtils.__Global.FindChildElement(MainElement, "TrustServiceProviderList", MainElement.NamespaceURI);
			// A missing provider list element is allowed and leaves the list empty after Clear.
			if (SchemeInformation != null)
				((SBTrustedListCore.TElTSLNode)FTrustServiceProviderList).LoadFromXML(SchemeInformation);


			// signature
			SchemeInformation = SBXMLUtils.__Global.FindChildElement(MainElement, "Signature", "http://www.w3.org/2000/09/xmldsig#");
			if (SchemeInformation != null)
			{
				// A failed signature load frees the new signature object before rethrowing, so
				// XMLSignature stays null.
				FXMLSignature = new TElTSLXMLSignature();
				try
				{
					FXMLSignature.LoadFromXML(SchemeInformation, this);
				}
				catch (Exception)
				{
					object __tmpFXMLSignature = FXMLSignature;
					SBUtils.__Global.FreeAndNil(ref __tmpFXMLSignature);
					FXMLSignature = __tmpFXMLSignature as TElTSLXMLSignature;
					
					throw;
				}
			}
		}
		
		/// <summary>
		/// Throws while a signature is attached but not yet calculated. Builds the DOM only if none
		/// is cached, and always returns a clone that the caller owns.
		/// </summary>
		public SBXMLCore.TElXMLDOMDocument SaveToXML()
		{
			SBXMLCore.TElXMLDOMDocument Result;

			if (FXMLSignature != null && !FXMLSignature.IsCalculated)
				throw new EElTSLError("The signing is not complete");

			if (FXMLDocument == null)
				this.InternalSaveToXML();

			Result = FXMLDocument.Clone();
			
			return Result;
		}
		
		public SBTrustedListCore.TElTSLSchemeInformation SchemeInformation
		{
			get
			{
				return FSchemeInformation;
			}
		}
		
		public SBTrustedListCore.TElTSLTrustServiceProviderList TrustServiceProviderList
		{
			get
			{
				return FTrustServiceProviderList;
			}
		}
		
		public string TSLId
		{
			get
			{
				return FTSLId;
			}
			set
			{
				FTSLId = value;
			}
		}
		
		public string TSLTag
		{
			get
			{
				return FTSLTag;
			}
			set
			{
				FTSLTag = value;
			}
		}
		
		public short TSLVersion
		{
			get
			{
				return FTSLVersion;
			}
			set
			{
				// Goes through SetTSLVersion, so the scheme identifier and tag follow the version.
				SetTSLVersion(value);
			}
		}
		
		public string TSLPrefix
		{
			get
			{
				return FTSLPrefix;
			}
			set
			{
				FTSLPrefix = value;
			}
		}
		
		public SBXMLCore.TElXMLNamespaceMap TSLNamespaces
		{
			get
			{
				return FTSLNSMap;
			}
		}
		
		public SBXMLCore.TElXMLDOMDocument XMLDocument
		{
			get
			{
				return FXMLDocument;
			}
		}

		public TElTSLXMLSignature XMLSignature
		{
			get
			{
				return FXMLSignature;
			}
		}
		
		/// <summary>
		/// A formatter is created only when at least one handler is set. It receives the handler
		/// delegates as they are at this moment.
		/// </summary>
		internal SBXMLCore.TElXMLCustomFormatter CreateCustomFormatter()
		{
			SBXMLCore.TElXMLCustomFormatter result;
			if (FOnFormatText != null || FOnFormatElement != null)
			{
				result = new SBXMLSec.TElXMLFormatter();
				(result as SBXMLSec.TElXMLFormatter).OnFormatElement = FOnFormatElement;
				(result as SBXMLSec.TElXMLFormatter).OnFormatText = FOnFormatText;
			}
			else
			{
				result = null;
			}
			return result;
		}
		
		public event SBXMLSec.TSBXMLFormatElementEvent OnFormatElement
		{
			add
			{
				FOnFormatElement = (SBXMLSec.TSBXMLFormatElementEvent)Delegate.Combine(FOnFormatElement, value);
			}
			remove
			{
				FOnFormatElement = (SBXMLSec.TSBXMLFormatElementEvent)Delegate.Remove(FOnFormatElement, value);
			}
		}
		
		public event SBXMLSec.TSBXMLFormatTextEvent OnFormatText
		{
			add
			{
				FOnFormatText = (SBXMLSec.TSBXMLFormatTextEvent)Delegate.Combine(FOnFormatText, value);
			}
			remove
			{
				FOnFormatText = (SBXMLSec.TSBXMLFormatTextEvent)Delegate.Remove(FOnFormatText, value);
			}
		}

		public SBCryptoProv.TElCustomCryptoProviderManager CryptoProviderManager
		{
			get
			{
				return FCryptoProviderManager;
			}
			set
			{
				this.SetCryptoProviderManager(value);
			}
		}
	}
}
