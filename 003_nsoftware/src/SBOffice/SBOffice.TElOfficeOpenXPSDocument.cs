/*
 * Reads the fixed document list and signature definitions of an OpenXPS package, and adds new
 * signature definitions to it. ExtractDocumentInfo runs after the base extraction. It finds the
 * fixed document sequence part, builds one fixed document per sequence entry and reads its pages,
 * then calls LinkSignatureHandlers. That method loads each distinct signature-definitions part
 * reached from the fixed documents and pairs signature handlers with definitions.
 * AddSignatureDefinition picks a fixed document, finds or creates its signature-definitions part,
 * rewrites that XML with the new entry and then lists the definition. Close frees the items of
 * both lists, and Destroy frees the lists themselves.
 */
using SBOfficeCommon;
using SBOfficePackage;
using SBOfficeXMLCore;
using SBRandom;
using SBStreams;
using SBTypes;
using SBUtils;
using SBXMLCore;
using SBStringList;
using SBStrUtils;
using System;
using System.Runtime.CompilerServices;
namespace SBOffice
{
	[SBTypes.PopulateAsyncMethods(true)]
	public class TElOfficeOpenXPSDocument : SBOffice.TElOfficeOpenXMLPackage
	{
		/// <summary>
		/// Signature definitions owned by this document, filled by LoadSignatureDefinitions and
		/// AddSignatureDefinition; Close frees every item.
		/// </summary>
		internal SBLists.ArrayList FSignatureDefinitions;

		/// <summary>
		/// Fixed documents in sequence order, filled by ExtractDocumentInfo; entry 0 is the default
		/// target for a definition with no page URI.
		/// </summary>
		internal SBLists.ArrayList FFixedDocuments;

		internal int GetFixedDocumentCount()
		{
			int result;
			result = FFixedDocuments.Count;
			return result;
		}

		internal int GetSignatureDefinitionCount()
		{
			int result;
			result = FSignatureDefinitions.Count;
			return result;
		}

		/// <summary>
		/// Throws instead of returning null for an Index outside 0..Count-1; with two documents,
		/// Index 2 raises error 733187.
		/// </summary>
		internal TElOfficeOpenXPSFixedDocument GetFixedDocument(int Index)
		{
			TElOfficeOpenXPSFixedDocument result;
			if (Index >= 0 && Index < FFixedDocuments.Count)
			{
				result = FFixedDocuments[Index] as TElOfficeOpenXPSFixedDocument;
			}
			else
			{
				throw new EElOfficeDocumentError(733187,"Index out of bounds ({0})",Index);
			}
			return result;
		}

		/// <summary>
		/// Same bounds rule as GetFixedDocument, applied to the signature definition list.
		/// </summary>
		internal TElOfficeOpenXPSSignatureDefinition GetSignatureDefinition(int Index)
		{
			TElOfficeOpenXPSSignatureDefinition result;
			if (Index >= 0 && Index < FSignatureDefinitions.Count)
			{
				result = FSignatureDefinitions[Index] as TElOfficeOpenXPSSignatureDefinition;
			}
			else
			{
				throw new EElOfficeDocumentError(733187,"Index out of bounds ({0})",Index);
			}
			return result;
		}

		protected internal override void ExtractDocumentInfo()
		{
			TElOfficeOpenXPSDocument self = this;
			TElOfficePackagePart part;
			System.IO.Stream stream = null;
			TElXMLDOMDocument xmlDocument = null;
			TElOfficeXMLFixedDocumentSequence fixedDocumentSequence = null;
			TElOfficeOpenXPSFixedDocument fixedDocument = null;
			object freed;
			int i;
			int stop;
			base.ExtractDocumentInfo();
			// The package-level fixed representation relationship leads to the
			// FixedDocumentSequence part; a package without it can't be read as XPS, so this is an
			// error.
			part = self.GetPackageRelatedPartByType("http://schemas.microsoft.com/xps/2005/06/fixedrepresentation");
			if (part == null)
				throw new EElOfficeDocumentError(733234,"Fixed Document Sequence part not found");
			stream = part.GetStream();
			try
			{
				// Rewinds the part stream so parsing starts at the first byte whatever position it
				// was left at.
				stream.Position = 0L;
				xmlDocument = new TElXMLDOMDocument();
				fixedDocumentSequence = new TElOfficeXMLFixedDocumentSequence();
				fixedDocument = null;
				try
				{
					xmlDocument.LoadFromStream(stream);
					fixedDocumentSequence.LoadFromXML(xmlDocument.DocumentElement);
					stop = fixedDocumentSequence.Count - 1;
					for (i = 0; i <= stop; i++)
					{
						// If resolving or page extraction fails, only this half-built document is
						// freed before rethrowing; documents added in earlier iterations stay in
						// FFixedDocuments.
						fixedDocument = new TElOfficeOpenXPSFixedDocument(self);
						try
						{
							// Each sequence entry is an IRI relative to the sequence part; it is
							// converted to a URI and resolved against the sequence part's folder
							// to get the fixed document's part URI.
							fixedDocument.FURI = SBOfficeXMLCore.__Global.ResolveRelativePartURI(SBOfficeXMLCore.__Global.GetPartURIPath(part.URI), SBOfficeXMLCore.__Global.ConvertPartIRIToURI(fixedDocumentSequence[i]));
							fixedDocument.ExtractPageInfos();
							self.FFixedDocuments.Add(fixedDocument);
						}
						catch (System.Exception)
						{
							freed = fixedDocument;
							SBUtils.__Global.FreeAndNil(ref freed);
							fixedDocument = null;
							throw;
						}
					}
				}
				finally
				{
					// The parser objects are freed on success and on failure; the part stream is
					// closed separately by the outer finally.
					freed = fixedDocumentSequence;
					SBUtils.__Global.FreeAndNil(ref freed);
					fixedDocumentSequence = null;
					freed = xmlDocument;
					SBUtils.__Global.FreeAndNil(ref freed);
					xmlDocument = null;
				}
			}
			finally
			{
				part.CloseStream();
			}
			// Must come after FFixedDocuments is filled, because signature-definitions parts are
			// found through the fixed documents' relationships.
			self.LinkSignatureHandlers();
		}

		/// <summary>
		/// Adds one definition per SignatureDefinition element of the given part, copying values
		/// from a temporary XML object into the new definition's fields.
		/// </summary>
		protected internal void LoadSignatureDefinitions(SBOfficePackage.TElOfficePackagePart Part)
		{
			System.IO.Stream stream = null;
			TElXMLDOMDocument xmlDocument = null;
			TElXMLDOMElement root = null;
			TElXMLDOMNode subNode = null;
			TElOfficeXMLSignatureDefinition sigDef = null;
			TElOfficeOpenXPSSignatureDefinition openXPSSigDef = null;
			object freed;
			stream = Part.GetStream();
			try
			{
				stream.Position = 0L;
				xmlDocument = new TElXMLDOMDocument();
				try
				{
					xmlDocument.LoadFromStream(stream);
					root = xmlDocument.DocumentElement;
					// A missing root, or a root with another name or namespace, rejects the whole
					// part before any definition is added.
					if (root == null || (root.LocalName != "SignatureDefinitions") || !SBOfficeXMLCore.__Global.oxpsSignatureDefinitionsNamespace.IsEqual(root.NamespaceURI))
						throw new EElOfficeDocumentError(733235,"Invalid Signature Definitions part");
					subNode = root.FirstChild;
					for (;subNode != null;){
						// Only element nodes (type 1) named SignatureDefinition in the signature
						// definitions namespace are taken; text, comments and other elements are
						// skipped.
						if (subNode.NodeType == 1
							&& subNode.LocalName == "SignatureDefinition"
							&& SBOfficeXMLCore.__Global.oxpsSignatureDefinitionsNamespace.IsEqual(subNode.NamespaceURI))
						{
							sigDef = new TElOfficeXMLSignatureDefinition();
							try
							{
								sigDef.LoadFromXML(subNode as TElXMLDOMElement);
								// The definition is bound to this document through its constructor
								// and listed before its fields are copied.
								openXPSSigDef = new TElOfficeOpenXPSSignatureDefinition(this);
								FSignatureDefinitions.Add(openXPSSigDef);
								openXPSSigDef.FSpotID = sigDef.SpotID;
								openXPSSigDef.FIntent = sigDef.Intent;
								openXPSSigDef.FPageURI = sigDef.SpotLocation.PageURI;
								openXPSSigDef.FSignBy = sigDef.SignBy;
								openXPSSigDef.FSigningLocation = sigDef.SigningLocation;
								openXPSSigDef.FSignerName = sigDef.SignerName;
								openXPSSigDef.FStartX = sigDef.SpotLocation.StartX;
								openXPSSigDef.FStartY = sigDef.SpotLocation.StartY;
							}
							finally
							{
								// The XML-side object is only a carrier and is freed after each
								// element.
								freed = sigDef;
								SBUtils.__Global.FreeAndNil(ref freed);
								sigDef = null;
							}
						}
						subNode = subNode.NextSibling;
					}
				}
				finally
				{
					freed = xmlDocument;
					SBUtils.__Global.FreeAndNil(ref freed);
					xmlDocument = null;
				}
			}
			finally
			{
				Part.CloseStream();
			}
		}

		public TElOfficeOpenXPSDocument() : base()
		{
			FDocumentFormat = SBOfficeCommon.TSBOfficeDocumentFormat.OpenXPS;
			FSignatureDefinitions = new SBLists.ArrayList();
			FFixedDocuments = new SBLists.ArrayList();
		}

		/// <summary>
		/// Close runs only when the document is open and frees the list contents; the lists
		/// themselves are freed here before the base teardown.
		/// </summary>
		public override void Destroy()
		{
			object freed;
			if (FOpened)
				Close();
			freed = FFixedDocuments;
			SBUtils.__Global.FreeAndNil(ref freed);
			FFixedDocuments = null;
			freed = FSignatureDefinitions;
			SBUtils.__Global.FreeAndNil(ref freed);
			FSignatureDefinitions = null;
			base.Destroy();
		}

		/// <summary>
		/// Shorthand with an empty page URI and zero coordinates, which sends the definition to the
		/// first fixed document.
		/// </summary>
		public int AddSignatureDefinition(string Intent, string SignerName, string SignerLocation, System.DateTime SignBy)
		{
			TElOfficeOpenXPSDocument self = this;
			int result;
			result = self.AddSignatureDefinition(Intent, SignerName, SignerLocation, SignBy, "", 0, 0);
			return result;
		}

		/// <summary>
		/// Builds a definition with a random 16-byte spot ID turned into a GUID, which requires
		/// exactly 16 bytes, and stores it via the single-argument overload.
		/// </summary>
		public int AddSignatureDefinition(string Intent, string SignerName, string SignerLocation, System.DateTime SignBy, string PageURI, double StartX, double StartY)
		{
			TElOfficeOpenXPSDocument self = this;
			TElOfficeOpenXPSSignatureDefinition sigDef;
			byte[] spotID = null;
			int result;
			object freed;
			try
			{
				// Created without an owner; the overload that stores it sets the owner once the
				// XML has been written.
				sigDef = new TElOfficeOpenXPSSignatureDefinition(null);
				SBUtils.__Global.SetLength(ref spotID,16);
				SBRandom.__Global.SBRndGenerate(ref spotID,(spotID != null ? ((System.Array)spotID).Length : 0));
				sigDef.SpotIDGUID = new System.Guid(spotID);
				sigDef.SignByUTC = SignBy;
				sigDef.Intent = Intent;
				sigDef.SignerName = SignerName;
				sigDef.SigningLocation = SignerLocation;
				sigDef.PageURI = PageURI;
				sigDef.StartX = StartX;
				sigDef.StartY = StartY;
				// If storing fails, nothing else holds the new definition, so it is freed before
				// rethrowing; on success the document owns it.
				try
				{
					result = self.AddSignatureDefinition(sigDef);
					return result;
				}
				catch (System.Exception)
				{
					freed = sigDef;
					SBUtils.__Global.FreeAndNil(ref freed);
					sigDef = null;
					throw;
				}
			}
			finally
			{
				// The random buffer is released on every path, including the successful return.
				SBUtils.__Global.ReleaseArray(ref spotID);
			}
		}

		public int AddSignatureDefinition(TElOfficeOpenXPSSignatureDefinition SigDef)
		{
			TElOfficeOpenXPSDocument self = this;
			TElOfficeOpenXMLRelationship relationship;
			TElOfficePackagePart fixedDocumentPart = null;
			string xmlFileName;
			TElOfficePackagePart xmlFileRelatedPart;
			System.IO.Stream xmlFileStream;
			TElXMLDOMDocument xmlDocument;
			TElOfficeXMLSignatureDefinition xmlSigDef;
			TElXMLDOMElement root;
			object freed;
			int result;
			int i;
			int j;
			int stop;
			int numElements;
			if (self.FPackage == null)
				throw new EElOfficeDocumentError(733195,"Document is not opened");
			if (SigDef == null)
				throw new EElOfficeDocumentError(733236,"No signature definition available");
			// An empty PageURI defaults to the first fixed document, which then also stops the
			// outer loop after its first pass unless a page matched.
			if (((SigDef.PageURI != null?SigDef.PageURI.Length:0) == 0) && self.FFixedDocuments.Count > 0)
			{
				fixedDocumentPart = self.FPackage.GetPart((self.FFixedDocuments[0] as TElOfficeOpenXPSFixedDocument).URI);
			}
			stop = self.FFixedDocuments.Count - 1;
			// Finds the first fixed document that has a page whose Source compares equal to
			// PageURI and takes that document's part.
			for (i = 0; i <= stop; i++)
			{
				numElements = (self.FFixedDocuments[i] as TElOfficeOpenXPSFixedDocument).Count - 1;
				for (j = 0; j <= numElements; j++)
				{
					if (SBOfficeXMLCore.__Global.ComparePartURI((self.FFixedDocuments[i] as TElOfficeOpenXPSFixedDocument)[j].Source, SigDef.PageURI) == 0)
					{
						fixedDocumentPart = self.FPackage.GetPart((self.FFixedDocuments[i] as TElOfficeOpenXPSFixedDocument).URI);
						break;
					}
				}
				if (fixedDocumentPart != null)
					break;
			}
			// Reached when there are no fixed documents or no page matches PageURI.
			if (fixedDocumentPart == null)
				throw new EElOfficeDocumentError(733233,"Fixed Document part not found");
			xmlFileRelatedPart = null;
			// An existing part is reused only when the relationship is internal and has a
			// non-empty target, resolved relative to the fixed document's folder.
			relationship = fixedDocumentPart.Relationships.GetRelationshipByType("http://schemas.microsoft.com/xps/2005/06/signature-definitions");
			if (((relationship != null)
				&& (relationship.TargetMode == SBOfficeXMLCore.TSBOfficeOpenXMLTargetMode.Internal))
				&& ((relationship.Target != null?relationship.Target.Length:0) != 0))
			{
				xmlFileRelatedPart = self.FPackage.GetPart(SBOfficeXMLCore.__Global.ResolveRelativePartURI(SBOfficeXMLCore.__Global.GetPartURIPath(fixedDocumentPart.URI), SBOfficeXMLCore.__Global.ConvertPartIRIToURI(relationship.Target)));
			}
			// Otherwise a new part is made: /xmls/sig.def if free, else sigN.def in the fixed
			// document's folder with the smallest free N from 1. If /xmls/sig.def and
			// folder/sig1.def exist, the name is folder/sig2.def.
			if (xmlFileRelatedPart == null)
			{
				xmlFileName = "/xmls/sig.def";
				if (self.FPackage.GetPart(xmlFileName) != null)
				{
					xmlFileName = SBOfficeXMLCore.__Global.GetPartURIPath(fixedDocumentPart.URI);
					j = 1;
					while (self.FPackage.GetPart((xmlFileName + "/sig" + SBStrUtils.__Global.IntToStr(j)) + ".def") != null)
						j++;
					xmlFileName = (((xmlFileName + "/sig") + SBStrUtils.__Global.IntToStr(j)) + ".def");
				}
				xmlFileRelatedPart = self.FPackage.CreatePart(xmlFileName, "application/vnd.ms-package.xpssignaturedefinitions+xml");
				// The relationship target is made relative to the fixed document's folder,
				// matching how an existing target is resolved when the part is reused.
				fixedDocumentPart.Relationships.Add(SBOfficeXMLCore.__Global.GenerateUniqueIdForRelationship(fixedDocumentPart.Relationships), SBOfficeXMLCore.__Global.GetRelativePartURI(xmlFileRelatedPart.URI, SBOfficeXMLCore.__Global.GetPartURIPath(fixedDocumentPart.URI)), "http://schemas.microsoft.com/xps/2005/06/signature-definitions");
				SBUtils.__Global.ReleaseString(ref xmlFileName);
			}
			xmlFileStream = xmlFileRelatedPart.GetStream(false);
			try
			{
				xmlFileStream.Position = 0L;
				xmlDocument = new TElXMLDOMDocument();
				try
				{
					// A new or empty part has nothing to parse, so a fresh SignatureDefinitions
					// root is created for it instead.
					if (SBStreams.__Global.StreamSize(xmlFileStream) > 0L)
						xmlDocument.LoadFromStream(xmlFileStream);
					if (xmlDocument.DocumentElement == null)
						xmlDocument.AppendChild(xmlDocument.CreateElementNS(SBOfficeXMLCore.__Global.oxpsSignatureDefinitionsNamespace.DefaultVersion, "SignatureDefinitions"));
					root = xmlDocument.DocumentElement;
					// An existing part whose root has another name or namespace is not modified.
					if ((root.LocalName != "SignatureDefinitions") || !SBOfficeXMLCore.__Global.oxpsSignatureDefinitionsNamespace.IsEqual(root.NamespaceURI))
						throw new EElOfficeXMLError(734210,"Invalid XML element");
					xmlSigDef = new TElOfficeXMLSignatureDefinition();
					try
					{
						xmlSigDef.SpotID = SigDef.SpotID;
						xmlSigDef.Intent = SigDef.Intent;
						xmlSigDef.SignBy = SigDef.SignBy;
						xmlSigDef.SigningLocation = SigDef.SigningLocation;
						xmlSigDef.SignerName = SigDef.SignerName;
						xmlSigDef.SpotLocation.PageURI = SigDef.PageURI;
						xmlSigDef.SpotLocation.StartX = SigDef.StartX;
						xmlSigDef.SpotLocation.StartY = SigDef.StartY;
						root.AppendChild(xmlSigDef.SaveToXML(xmlDocument));
					}
					finally
					{
						freed = xmlSigDef;
						SBUtils.__Global.FreeAndNil(ref freed);
						xmlSigDef = null;
					}
					// The whole document is rewritten from position 0 and the stream is cut at the
					// end of the written data, so no bytes from longer earlier content trail the
					// XML.
					xmlFileStream.Position = 0L;
					xmlDocument.SaveToStream(xmlFileStream);
					xmlFileStream.SetLength(xmlFileStream.Position);
				}
				finally
				{
					freed = xmlDocument;
					SBUtils.__Global.FreeAndNil(ref freed);
					xmlDocument = null;
				}
			}
			finally
			{
				xmlFileRelatedPart.CloseStream();
			}
			// The in-memory list changes only after the XML was written; the returned value is the
			// definition's index in this list.
			SigDef.FPackage = self;
			result = self.FSignatureDefinitions.Add(SigDef);
			return result;
		}

		public override void Close()
		{
			int i;
			int stop;
			if (!FOpened)
				return;
			// The base close runs first; after that both lists are emptied, so both counts read 0.
			base.Close();
			stop = FSignatureDefinitions.Count - 1;
			for (i = 0; i <= stop; i++)
			{
				(FSignatureDefinitions[i] as TElOfficeOpenXPSSignatureDefinition).Free();
				FSignatureDefinitions[i] = null;
			}
			FSignatureDefinitions.Clear();
			stop = FFixedDocuments.Count - 1;
			for (i = 0; i <= stop; i++)
			{
				(FFixedDocuments[i] as TElOfficeOpenXPSFixedDocument).Free();
				FFixedDocuments[i] = null;
			}
			FFixedDocuments.Clear();
		}

		public int FixedDocumentCount
		{
			get {
				TElOfficeOpenXPSDocument self = this;
				return self.GetFixedDocumentCount();
			}
		}

		public int SignatureDefinitionCount
		{
			get {
				TElOfficeOpenXPSDocument self = this;
				return self.GetSignatureDefinitionCount();
			}
		}

		/// <summary>
		/// Exposed as the FixedDocuments indexer and throws on an index out of range.
		/// </summary>
		[System.Runtime.CompilerServices.IndexerName("FixedDocuments")]
		public TElOfficeOpenXPSFixedDocument this[int Index]
		{
			get {
				TElOfficeOpenXPSDocument self = this;
				return self.GetFixedDocument(Index);
			}
		}

		/// <summary>
		/// Indexed accessor for signature definitions, with the same bounds rule as the fixed
		/// document indexer.
		/// </summary>
		[System.Runtime.CompilerServices.SpecialName]
		public TElOfficeOpenXPSSignatureDefinition get_SignatureDefinitions(int Index)
		{
			TElOfficeOpenXPSDocument self = this;
			return self.GetSignatureDefinition(Index);
		}

		internal void LinkSignatureHandlers()
		{
			TElOfficeOpenXPSDocument self = this;
			TElOfficePackagePart part;
			// Tracks part URIs already loaded, so a part shared by several fixed documents is
			// parsed once and its definitions are not duplicated.
			TElStringList sigDefParts = new TElStringList();
			TElOfficeOpenXPSSignatureDefinition sigDef;
			object freed;
			int i;
			int j;
			int stop;
			try
			{
				stop = self.FFixedDocuments.Count - 1;
				for (i = 0; i <= stop; i++)
				{
					part = self.FPackage.GetPart((self.FFixedDocuments[i] as TElOfficeOpenXPSFixedDocument).URI);
					part = self.FPackage.GetRelatedPartByType(part, "http://schemas.microsoft.com/xps/2005/06/signature-definitions");
					if (part != null && sigDefParts.IndexOf(part.URI) < 0)
					{
						sigDefParts.Add(part.URI);
						self.LoadSignatureDefinitions(part);
					}
				}
			}
			finally
			{
				freed = sigDefParts;
				SBUtils.__Global.FreeAndNil(ref freed);
				sigDefParts = null;
			}
			// For each handler in order, the first unlinked definition the handler reports as
			// attached is linked both ways. Each handler takes at most one definition. If two
			// handlers both claim definition 0, the first gets it and the second is tried from the
			// remaining definitions.
			stop = self.FSignatureHandlers.Count - 1;
			for (i = 0; i <= stop; i++)
			{
				int stop1 = FSignatureDefinitions.Count - 1;
				for (j = 0; j <= stop1; j++)
				{
					sigDef = FSignatureDefinitions[j] as TElOfficeOpenXPSSignatureDefinition;
					if (sigDef.FSignatureHandler != null)
						continue;
					if ((FSignatureHandlers[i] as TElOfficeOpenXMLCustomSignatureHandler).IsAttachedToSignatureView(sigDef))
					{
						sigDef.FSignatureHandler = FSignatureHandlers[i] as TElOfficeOpenXMLCustomSignatureHandler;
						(FSignatureHandlers[i] as TElOfficeOpenXMLCustomSignatureHandler).FSignatureView = sigDef;
						break;
					}
				}
			}
		}
	}
}
