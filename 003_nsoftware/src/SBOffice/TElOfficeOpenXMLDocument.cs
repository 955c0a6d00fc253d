/*
 * Wraps an opened Open XML package as a document. After the base package opens,
 * ExtractDocumentInfo reads the main document part's content type into FDocumentType and collects
 * signature lines from that part, from its worksheets and from their VML drawings. Each collected
 * line is then paired with at most one of the package's signature handlers, and each handler with
 * at most one line. For spreadsheets, the workbook part's calcPr element is read or rewritten to
 * expose a calculation mode; rewriting is refused once signature handlers exist. EncryptTo writes
 * the whole zip package, encrypted by the assigned handler, into a new compound file alongside the
 * data-space streams, and Close frees the lines and, when owned, the handler.
 */
using System;
using System.IO;
using SBOfficeBinaryCore;
using SBOfficeCommon;
using SBOfficePackage;
using SBOfficeXMLCore;
using SBUtils;

namespace SBOffice
{

	/// <summary>
	/// Adds document type detection, signature line discovery, workbook calculation mode access and
	/// whole-package encryption to the base package class.
	/// </summary>
	[SBTypes.PopulateAsyncMethods(true)]
	public class TElOfficeOpenXMLDocument : TElOfficeOpenXMLPackage
	{
		
		/// <summary>
		/// Signature lines found while opening. The list owns its items: Close frees each one and
		/// then empties the list.
		/// </summary>
		protected internal SBLists.ArrayList FSignatureLines;
		
		/// <summary>
		/// Handler that EncryptTo uses. It must be a TElOfficeOpenXMLCustomEncryptionHandler at
		/// that point, or EncryptTo throws.
		/// </summary>
		protected internal TElOfficeCustomEncryptionHandler FEncryptionHandler;
		
		/// <summary>
		/// When true, Close frees FEncryptionHandler; when false, Close only drops the reference.
		/// </summary>
		protected internal System.Boolean FOwnEncryptionHandler;
		
		/// <summary>
		/// Set from the main part's content type in ExtractDocumentInfo and reset to Unknown by
		/// Close. It gates signature line scanning and the calculation mode methods.
		/// </summary>
		protected internal TSBOfficeOpenXMLDocumentType FDocumentType;
		
		/// <summary>
		/// Runs the base extraction first, because GetOfficeDocumentPart needs the package
		/// relationships it loads. A package with no main document part keeps its type Unknown and
		/// gets no signature lines.
		/// </summary>
		protected internal override void ExtractDocumentInfo()
		{
			TElOfficeOpenXMLDocument Self = this;
			base.ExtractDocumentInfo();
			TElOfficePackagePart DocumentPart = Self.GetOfficeDocumentPart();
			if (DocumentPart == null)
			{
				return;
			}
			FDocumentType = SBOfficeXMLCore.__Global.GetOpenXMLDocumentTypeFromContentType(DocumentPart.ContentType);
			// Must come after FDocumentType is set, since ExtractSignatureLines returns early for
			// Unknown and SpreadsheetBinary.
			Self.ExtractSignatureLines();
		}
		
		/// <summary>
		/// Appends to FSignatureLines without clearing it first, so it relies on Close having
		/// emptied the list before a second open.
		/// </summary>
		protected internal void ExtractSignatureLines()
		{
			TElOfficeOpenXMLDocument Self = this;
			Int32 I = 0;
			Int32 J = 0;
			// Binary spreadsheets are not scanned, and neither are packages whose type could not
			// be determined.
			if ((FDocumentType == TSBOfficeOpenXMLDocumentType.Unknown) || (FDocumentType == TSBOfficeOpenXMLDocumentType.SpreadsheetBinary))
			{
				return;
			}
			TElOfficePackagePart DocumentPart = Self.GetOfficeDocumentPart();
			if (DocumentPart == null)
			{
				return;
			}
			LoadSignatureLines(DocumentPart);
			TElOfficePackagePart WorksheetPart = default(TElOfficePackagePart);
			TElOfficePackagePart VmlDrawingPart = default(TElOfficePackagePart);
			TElOfficeOpenXMLRelationship Relationship = default(TElOfficeOpenXMLRelationship);
			TElOfficeOpenXMLRelationship WorksheetRelationship = default(TElOfficeOpenXMLRelationship);
			// Each worksheet relationship target is resolved relative to the folder of the part
			// that owns the relationship. Example: target "worksheets/sheet1.xml" on part
			// "/xl/workbook.xml" resolves against "/xl/". Targets that resolve to no part are
			// skipped.
			for (I = 0; I <= (DocumentPart.Relationships.Count - 1); I++)
			{
				Relationship = DocumentPart.Relationships[I];
				if (Relationship.RelationshipType == "http://schemas.openxmlformats.org/officeDocument/2006/relationships/worksheet")
				{
					WorksheetPart = FPackage.GetPart(SBOfficeXMLCore.__Global.ResolveRelativePartURI(SBOfficeXMLCore.__Global.GetPartURIPath(DocumentPart.URI), SBOfficeXMLCore.__Global.ConvertPartIRIToURI(Relationship.Target)));
					if (WorksheetPart != null)
					{
						LoadSignatureLines(WorksheetPart);
						// Only one level down is followed: VML drawings linked from each
						// worksheet, not drawings linked from those drawings.
						for (J = 0; J <= (WorksheetPart.Relationships.Count - 1); J++)
						{
							WorksheetRelationship = WorksheetPart.Relationships[J];
							if (WorksheetRelationship.RelationshipType == "http://schemas.openxmlformats.org/officeDocument/2006/relationships/vmlDrawing")
							{
								VmlDrawingPart = FPackage.GetPart(SBOfficeXMLCore.__Global.ResolveRelativePartURI(SBOfficeXMLCore.__Global.GetPartURIPath(WorksheetPart.URI), SBOfficeXMLCore.__Global.ConvertPartIRIToURI(WorksheetRelationship.Target)));
								if (VmlDrawingPart != null)
								{
									LoadSignatureLines(VmlDrawingPart);
								}
							}
						}
					}
				}
			}
			// Pairs handlers with lines greedily in handler order. Each handler takes the first
			// line that is still free and that it reports as attached. Lines that already have a
			// handler are skipped, so no line gets two handlers. The break stops a handler from
			// claiming a second line.
			TElOfficeOpenXMLSignatureLine SignatureLine = null;
			for (I = 0; I <= (FSignatureHandlers.Count - 1); I++)
			{
				for (J = 0; J <= (FSignatureLines.Count - 1); J++)
				{
					SignatureLine = FSignatureLines[J] as TElOfficeOpenXMLSignatureLine;
					if (SignatureLine.FSignatureHandler != null)
					{
						continue;
					}
					if ((FSignatureHandlers[I] as TElOfficeOpenXMLCustomSignatureHandler).IsAttachedToSignatureView(SignatureLine))
					{
						// The link is stored in both directions, so the line knows its handler and
						// the handler knows its line.
						SignatureLine.FSignatureHandler = FSignatureHandlers[I] as TElOfficeOpenXMLCustomSignatureHandler;
						(FSignatureHandlers[I] as TElOfficeOpenXMLCustomSignatureHandler).FSignatureView = SignatureLine;
						break;
					}
				}
			}
		}
		
		/// <summary>
		/// Open XML documents always report that they can be encrypted.
		/// </summary>
		protected internal override System.Boolean GetEncryptable()
		{
			System.Boolean result = default(System.Boolean);
			result = true;
			return result;
		}
		
		protected internal System.Int32 GetSignatureLineCount()
		{
			System.Int32 result = default(System.Int32);
			result = FSignatureLines.Count;
			return result;
		}
		
		/// <summary>
		/// Looks up the part that the package-level officeDocument relationship points to. It
		/// returns null when the package has no such relationship or part.
		/// </summary>
		protected internal TElOfficePackagePart GetOfficeDocumentPart()
		{
			TElOfficeOpenXMLDocument Self = this;
			TElOfficePackagePart result = default(TElOfficePackagePart);
			result = Self.GetPackageRelatedPartByType("http://schemas.openxmlformats.org/officeDocument/2006/relationships/officeDocument");
			return result;
		}
		
		/// <summary>
		/// Re-parses the workbook XML on every call. Non-spreadsheets, and workbooks with no part
		/// or no root element, give Unknown. A missing calcPr gives Auto.
		/// </summary>
		protected internal TSBOfficeWorkbookCalculationMode GetWorkbookCalculationMode()
		{
			TElOfficeOpenXMLDocument Self = this;
			SBXMLCore.TElXMLDOMDocument Document = default(SBXMLCore.TElXMLDOMDocument);
			TElOfficePackagePart OfficeDocumentPart = default(TElOfficePackagePart);
			Stream Stream = default(Stream);
			SBXMLCore.TElXMLDOMElement CalcPr = default(SBXMLCore.TElXMLDOMElement);
			String CmValue = default(String);
			TSBOfficeWorkbookCalculationMode result = TSBOfficeWorkbookCalculationMode.Unknown;
			if (FDocumentType != TSBOfficeOpenXMLDocumentType.Spreadsheet)
			{
				return result;
			}
			OfficeDocumentPart = Self.OfficeDocumentPart;
			if (OfficeDocumentPart == null)
			{
				return result;
			}
			Stream = OfficeDocumentPart.GetStream(true);
			Document = new SBXMLCore.TElXMLDOMDocument();
			try
			{
				Document.LoadFromStream(Stream);
				if (Document.DocumentElement == null)
				{
					return result;
				}
				CalcPr = SBXMLUtils.__Global.FindElementByName(Document.DocumentElement, "calcPr", "http://schemas.openxmlformats.org/spreadsheetml/2006/main");
				if (CalcPr == null)
				{
					return TSBOfficeWorkbookCalculationMode.Auto;
				}
				CmValue = CalcPr["calcMode"];
				// calcMode "manual" is checked first, so a calcPr with calcMode="manual" and
				// fullCalcOnLoad="1" reads as Manual. Without manual, fullCalcOnLoad "1" or "true"
				// wins over calcMode "autoNoTable". Any other or absent calcMode reads as Auto.
				if (CmValue == "manual")
				{
					result = TSBOfficeWorkbookCalculationMode.Manual;
				}
				else if ((CalcPr["fullCalcOnLoad"] == "1") || (CalcPr["fullCalcOnLoad"] == "true"))
				{
					result = TSBOfficeWorkbookCalculationMode.FullCalculationOnLoad;
				}
				else if (CmValue == "autoNoTable")
				{
					result = TSBOfficeWorkbookCalculationMode.AutoNoTable;
				}
				else
				{
					result = TSBOfficeWorkbookCalculationMode.Auto;
				}
			}
			finally
			{
				{
					// The DOM is freed and the part stream closed even when loading throws. They
					// are also freed on the early return paths inside the try.
					Object __localvar0__ = Document;
					SBUtils.__Global.FreeAndNil(ref __localvar0__);
					Document = (SBXMLCore.TElXMLDOMDocument) __localvar0__;
				}
				OfficeDocumentPart.CloseStream();
			}
			return result;
		}
		
		protected internal void SetEncryptionHandler(TElOfficeCustomEncryptionHandler Value)
		{
			FEncryptionHandler = Value;
		}
		
		/// <summary>
		/// Rewrites calcPr in the workbook part in place. It throws for non-spreadsheets, for the
		/// Unknown value, when any signature handler is present, and when the part or root element
		/// is missing.
		/// </summary>
		protected internal void SetWorkbookCalculationMode(TSBOfficeWorkbookCalculationMode Value)
		{
			TElOfficeOpenXMLDocument Self = this;
			TElOfficePackagePart OfficeDocumentPart = default(TElOfficePackagePart);
			Stream Stream = default(Stream);
			SBXMLCore.TElXMLDOMDocument Document = default(SBXMLCore.TElXMLDOMDocument);
			SBXMLCore.TElXMLDOMElement CalcPr = default(SBXMLCore.TElXMLDOMElement);
			if (FDocumentType != TSBOfficeOpenXMLDocumentType.Spreadsheet)
			{
				throw new EElOfficeDocumentError(733200, "Invalid document type");
			}
			if (Value == TSBOfficeWorkbookCalculationMode.Unknown)
			{
				throw new EElOfficeDocumentError(733237, "Invalid parameter value");
			}
			// The workbook cannot be changed once signatures exist.
			if (Self.SignatureHandlerCount > 0)
			{
				throw new EElOfficeDocumentError(733239, "Cannot modify calculation properties for signed spreadsheet");
			}
			OfficeDocumentPart = Self.OfficeDocumentPart;
			if (OfficeDocumentPart == null)
			{
				throw new EElOfficeDocumentError(733238, "No office document part");
			}
			Stream = OfficeDocumentPart.GetStream(false);
			Document = new SBXMLCore.TElXMLDOMDocument();
			try
			{
				Document.LoadFromStream(Stream);
				if (Document.DocumentElement == null)
				{
					throw new EElOfficeDocumentError(734210, "Invalid XML element");
				}
				CalcPr = SBXMLUtils.__Global.FindElementByName(Document.DocumentElement, "calcPr", "http://schemas.openxmlformats.org/spreadsheetml/2006/main");
				// A missing calcPr is appended as the last child of the root element, with calcId
				// "0".
				if (CalcPr == null)
				{
					CalcPr = Document.CreateElementNS("http://schemas.openxmlformats.org/spreadsheetml/2006/main", "calcPr");
					Document.DocumentElement.AppendChild(CalcPr);
					CalcPr["calcId"] = "0";
				}
				if (Value == TSBOfficeWorkbookCalculationMode.Manual)
				{
					CalcPr["calcMode"] = "manual";
				}
				else if (Value == TSBOfficeWorkbookCalculationMode.Auto)
				{
					CalcPr["calcMode"] = "auto";
				}
				else if (Value == TSBOfficeWorkbookCalculationMode.AutoNoTable)
				{
					CalcPr["calcMode"] = "autoNoTable";
				}
				// The attributes are kept mutually exclusive so that the getter reads back the
				// value that was set. FullCalculationOnLoad removes calcMode and sets
				// fullCalcOnLoad="1". Every other mode removes fullCalcOnLoad, which the getter
				// would otherwise check before autoNoTable.
				if (Value == TSBOfficeWorkbookCalculationMode.FullCalculationOnLoad)
				{
					CalcPr.RemoveAttribute("calcMode");
					CalcPr["fullCalcOnLoad"] = "1";
				}
				else
				{
					CalcPr.RemoveAttribute("fullCalcOnLoad");
				}
				// Overwrites the part from its start, then cuts off whatever is left past the new
				// XML. Example: 1200 old bytes replaced by 1100 new bytes leave a 1100-byte stream
				// instead of 100 stale bytes at the end.
				Stream.Position = 0;
				Document.SaveToStream(Stream);
				Stream.SetLength(Stream.Position);
			}
			finally
			{
				{
					Object __localvar1__ = Document;
					SBUtils.__Global.FreeAndNil(ref __localvar1__);
					Document = (SBXMLCore.TElXMLDOMDocument) __localvar1__;
				}
				OfficeDocumentPart.CloseStream();
			}
		}
		
		/// <summary>
		/// Valid indexes are 0 to SignatureLineCount-1. Example: with 3 lines, index 3 or -1 throws
		/// an out-of-bounds error that carries the index.
		/// </summary>
		protected internal TElOfficeOpenXMLSignatureLine GetSignatureLine(System.Int32 Index)
		{
			TElOfficeOpenXMLSignatureLine result = default(TElOfficeOpenXMLSignatureLine);
			if ((Index >= 0) && (Index < FSignatureLines.Count))
			{
				result = FSignatureLines[Index] as TElOfficeOpenXMLSignatureLine;
			}
			else
			{
				throw new EElOfficeDocumentError(733187, "Index out of bounds ({0})", Index);
			}
			return result;
		}
		
		public TElOfficeOpenXMLDocument() : base()
		{
			FSignatureLines = new SBLists.ArrayList();
			FOwnEncryptionHandler = false;
			FDocumentType = TSBOfficeOpenXMLDocumentType.Unknown;
		}
		
		/// <summary>
		/// Closes first so the signature lines and any owned handler are freed while the list still
		/// exists. It then frees the list itself.
		/// </summary>
		public override void Destroy()
		{
			if (FOpened)
			{
				Close();
			}
			{
				Object __localvar0__ = FSignatureLines;
				SBUtils.__Global.FreeAndNil(ref __localvar0__);
				FSignatureLines = (SBLists.ArrayList) __localvar0__;
			}
			base.Destroy();
		}
		
		/// <summary>
		/// Does nothing when not open. Otherwise it frees each signature line and clears the list,
		/// frees the encryption handler only when OwnEncryptionHandler is set, and leaves the
		/// document type Unknown ready for the next open.
		/// </summary>
		public override void Close()
		{
			System.Int32 I = 0;
			if (!FOpened)
			{
				return;
			}
			base.Close();
			for (I = 0; I <= (FSignatureLines.Count - 1); I++)
			{
				(FSignatureLines[I] as TElOfficeOpenXMLSignatureLine).Free();
				FSignatureLines[I] = null;
			}
			FSignatureLines.Clear();
			if (FOwnEncryptionHandler)
			{
				{
					Object __localvar1__ = FEncryptionHandler;
					SBUtils.__Global.FreeAndNil(ref __localvar1__);
					FEncryptionHandler = (TElOfficeCustomEncryptionHandler) __localvar1__;
				}
			}
			else
			{
				FEncryptionHandler = null;
			}
			// Ownership is cleared as well, so a handler assigned after reopening is not freed
			// unless the flag is set again.
			FOwnEncryptionHandler = false;
			FDocumentType = TSBOfficeOpenXMLDocumentType.Unknown;
		}
		
		/// <summary>
		/// Builds a compound file on NewStream in a fixed order. First come the DataSpaces storage
		/// with its Version, DataSpaceMap, DataSpaceInfo and TransformInfo entries. Next is the
		/// EncryptedPackage stream holding the handler's encryption of the zip package. Last is the
		/// EncryptionInfo stream. Every helper object and stream is closed or freed in finally
		/// blocks.
		/// </summary>
		public void EncryptTo(Stream NewStream)
		{
			SBCompoundFile.TElCompoundFileStorage CompoundFile = default(SBCompoundFile.TElCompoundFileStorage);
			SBCompoundFile.TElCompoundFileStorageEntry RootStorage = default(SBCompoundFile.TElCompoundFileStorageEntry);
			TElOfficeDataSpaceVersionInfo DataSpaceVersionInfo = default(TElOfficeDataSpaceVersionInfo);
			SBOfficeBinaryCore.TElOfficeDataSpaceMap DataSpaceMap = default(SBOfficeBinaryCore.TElOfficeDataSpaceMap);
			SBOfficeBinaryCore.TElOfficeDataSpaceMapEntry DataSpaceMapEntry = default(SBOfficeBinaryCore.TElOfficeDataSpaceMapEntry);
			SBOfficeBinaryCore.TElOfficeDataSpaceDefinition DataSpaceDefinition = default(SBOfficeBinaryCore.TElOfficeDataSpaceDefinition);
			SBOfficeBinaryCore.TElOfficeTransformInfoHeader TransformInfoHeader = default(SBOfficeBinaryCore.TElOfficeTransformInfoHeader);
			SBOfficeBinaryCore.TElOfficeEncryptionInfo EncryptionInfo = default(SBOfficeBinaryCore.TElOfficeEncryptionInfo);
			SBCompoundFile.TElCompoundFileVirtualStream Stream = default(SBCompoundFile.TElCompoundFileVirtualStream);
			TSBOfficeVersion __compVar0 = default(TSBOfficeVersion);
			SBUtils.__Global.CheckLicenseKey();
			// Throws a license error when a license key is set that does not include the package
			// this method needs.
			if ((((SBUtils.__Global.SwSLicenseKeySet() && (!SBUtils.__Global.SwSPackageIncluded(21))))))
			{
				throw new SBBaseClasses.EElLicenseError("Your SecureBlackbox license key doesn't enable the requested functionality. Please check if you have a license for the components that you are trying to use.");
			}
			if (SBUtils.__Global.GetTimeLen() != 1)
			{
				__Global.TickCounter();
			}
			// Checked before anything is written, so an invalid handler leaves NewStream
			// untouched.
			if (!(FEncryptionHandler is TElOfficeOpenXMLCustomEncryptionHandler))
			{
				throw new EElOfficeDocumentError(733202, "Invalid encryption handler");
			}
			CompoundFile = new SBCompoundFile.TElCompoundFileStorage();
			try
			{
				CompoundFile.CreateNew(NewStream, 3);
				RootStorage = CompoundFile.RootEntry.CreateSubStorage("\x0006DataSpaces");
				Stream = RootStorage.CreateStream("Version").Stream;
				DataSpaceVersionInfo = new TElOfficeDataSpaceVersionInfo();
				try
				{
					DataSpaceVersionInfo.SaveToStream(Stream);
				}
				finally
				{
					{
						Object __localvar0__ = DataSpaceVersionInfo;
						SBUtils.__Global.FreeAndNil(ref __localvar0__);
						DataSpaceVersionInfo = (TElOfficeDataSpaceVersionInfo) __localvar0__;
					}
					Stream.Close();
				}
				// The map has a single entry linking the data space named
				// StrongEncryptionDataSpace to the EncryptedPackage stream. The names used here
				// must match the definition stream and the root stream created below.
				DataSpaceMap = new SBOfficeBinaryCore.TElOfficeDataSpaceMap();
				try
				{
					DataSpaceMapEntry = new SBOfficeBinaryCore.TElOfficeDataSpaceMapEntry();
					DataSpaceMap.Add(DataSpaceMapEntry);
					DataSpaceMapEntry.DataSpaceName = "StrongEncryptionDataSpace";
					DataSpaceMapEntry.Add(new SBOfficeBinaryCore.TElOfficeDataSpaceReferenceComponent());
					DataSpaceMapEntry[0].ReferenceComponentType = 0;
					DataSpaceMapEntry[0].ReferenceComponent = "EncryptedPackage";
					Stream = RootStorage.CreateStream("DataSpaceMap").Stream;
					try
					{
						DataSpaceMap.SaveToStream(Stream);
					}
					finally
					{
						Stream.Close();
					}
				}
				finally
				{
					{
						Object __localvar1__ = DataSpaceMap;
						SBUtils.__Global.FreeAndNil(ref __localvar1__);
						DataSpaceMap = (SBOfficeBinaryCore.TElOfficeDataSpaceMap) __localvar1__;
					}
				}
				// Defines StrongEncryptionDataSpace as using one transform,
				// StrongEncryptionTransform, whose info is stored in the storage of the same name
				// below.
				Stream = RootStorage.CreateSubStorage("DataSpaceInfo").CreateStream("StrongEncryptionDataSpace").Stream;
				DataSpaceDefinition = new SBOfficeBinaryCore.TElOfficeDataSpaceDefinition();
				try
				{
					DataSpaceDefinition.Add("StrongEncryptionTransform");
					DataSpaceDefinition.SaveToStream(Stream);
				}
				finally
				{
					{
						Object __localvar2__ = DataSpaceDefinition;
						SBUtils.__Global.FreeAndNil(ref __localvar2__);
						DataSpaceDefinition = (SBOfficeBinaryCore.TElOfficeDataSpaceDefinition) __localvar2__;
					}
					Stream.Close();
				}
				// The transform header is written with reader, writer and updater versions all
				// 1.0. The handler then appends its own transform-specific data to the same
				// stream.
				Stream = RootStorage.CreateSubStorage("TransformInfo").CreateSubStorage("StrongEncryptionTransform").CreateStream("\x0006Primary").Stream;
				TransformInfoHeader = new SBOfficeBinaryCore.TElOfficeTransformInfoHeader();
				try
				{
					TransformInfoHeader.TransformID = "{FF9A3F03-56EF-4613-BDD5-5A41C1D07246}";
					TransformInfoHeader.TransformName = "Microsoft.Container.EncryptionTransform";
					TransformInfoHeader.TransformType = 1;
					__compVar0.Major = 1;
					__compVar0.Minor = 0;;
					TransformInfoHeader.ReaderVersion = __compVar0;
					TransformInfoHeader.WriterVersion = __compVar0;
					TransformInfoHeader.UpdaterVersion = __compVar0;
					TransformInfoHeader.SaveToStream(Stream);
					(FEncryptionHandler as TElOfficeOpenXMLCustomEncryptionHandler).WriteEncryptionTransformInfo(Stream);
				}
				finally
				{
					{
						Object __localvar3__ = TransformInfoHeader;
						SBUtils.__Global.FreeAndNil(ref __localvar3__);
						TransformInfoHeader = (SBOfficeBinaryCore.TElOfficeTransformInfoHeader) __localvar3__;
					}
					Stream.Close();
				}
				Stream = CompoundFile.RootEntry.CreateStream("EncryptedPackage").Stream;
				try
				{
					// The zip package stream is closed even when encryption fails. The compound
					// stream is closed in the outer finally block.
					try
					{
						(FEncryptionHandler as TElOfficeOpenXMLCustomEncryptionHandler).EncryptStream(FPackage.GetZipPackageStream(), Stream);
					}
					finally
					{
						FPackage.CloseZipPackageStream();
					}
				}
				finally
				{
					Stream.Close();
				}
				// The EncryptionInfo stream holds the version info taken from the handler and
				// written through TElOfficeEncryptionInfo, followed by the handler's own
				// serialized parameters, in that order.
				Stream = CompoundFile.RootEntry.CreateStream("EncryptionInfo").Stream;
				EncryptionInfo = new SBOfficeBinaryCore.TElOfficeEncryptionInfo();
				try
				{
					EncryptionInfo.EncryptionVersionInfo = (FEncryptionHandler as TElOfficeOpenXMLCustomEncryptionHandler).GetEncryptionVersionInfo();
					EncryptionInfo.SaveToStream(Stream);
					(FEncryptionHandler as TElOfficeOpenXMLCustomEncryptionHandler).SaveToStream(Stream);
				}
				finally
				{
					{
						Object __localvar4__ = EncryptionInfo;
						SBUtils.__Global.FreeAndNil(ref __localvar4__);
						EncryptionInfo = (SBOfficeBinaryCore.TElOfficeEncryptionInfo) __localvar4__;
					}
					Stream.Close();
				}
			}
			finally
			{
				{
					Object __localvar5__ = CompoundFile;
					SBUtils.__Global.FreeAndNil(ref __localvar5__);
					CompoundFile = (SBCompoundFile.TElCompoundFileStorage) __localvar5__;
				}
			}
		}
		
		public TSBOfficeOpenXMLDocumentType DocumentType
		{
			get
			{
				return FDocumentType;
			}
		}
		
		/// <summary>
		/// Re-resolves the relationship on every access rather than caching the part.
		/// </summary>
		public TElOfficePackagePart OfficeDocumentPart
		{
			get
			{
				TElOfficeOpenXMLDocument Self = this;
				return Self.GetOfficeDocumentPart();
			}
		}
		
		/// <summary>
		/// Each read re-parses the workbook XML, and each write rewrites it. See the get and set
		/// methods for the rules.
		/// </summary>
		public TSBOfficeWorkbookCalculationMode WorkbookCalculationMode
		{
			get
			{
				TElOfficeOpenXMLDocument Self = this;
				return Self.GetWorkbookCalculationMode();
			}
			set
			{
				TElOfficeOpenXMLDocument Self = this;
				Self.SetWorkbookCalculationMode(value);
			}
		}
		
		/// <summary>
		/// Assigning a handler does not change OwnEncryptionHandler, so ownership has to be set
		/// separately.
		/// </summary>
		public TElOfficeCustomEncryptionHandler EncryptionHandler
		{
			get
			{
				return FEncryptionHandler;
			}
			set
			{
				TElOfficeOpenXMLDocument Self = this;
				Self.SetEncryptionHandler(value);
			}
		}
		
		public System.Boolean OwnEncryptionHandler
		{
			get
			{
				return FOwnEncryptionHandler;
			}
			set
			{
				FOwnEncryptionHandler = value;
			}
		}
		
		public System.Int32 SignatureLineCount
		{
			get
			{
				TElOfficeOpenXMLDocument Self = this;
				return Self.GetSignatureLineCount();
			}
		}
		/// <summary>
		/// Exposes the signature lines by index, published under the indexer name SignatureLines.
		/// </summary>
		[System.Runtime.CompilerServices.IndexerName("SignatureLines")]
		public TElOfficeOpenXMLSignatureLine this[System.Int32 Index]
		{
			get
			{
				TElOfficeOpenXMLDocument Self = this;
				return Self.GetSignatureLine(Index);
			}
		}
		/// <summary>
		/// Case-insensitive: "t", "true" and "1" give true. When Default is true, a null or empty
		/// value also gives true, so a missing attribute keeps the default. Example: ParseFlag("",
		/// true) returns true, ParseFlag("false", true) returns false, and ParseFlag("", false)
		/// returns false.
		/// </summary>
		internal System.Boolean ParseFlag(String s, System.Boolean Default)
		{
			String _s = default(String);
			_s = SBStrUtils.__Global.StringToLowerInvariant(s);
			System.Boolean result = (_s == "t" || _s ==  "true" || _s == "1");
			if (!result && Default)
			{
				result = String.IsNullOrEmpty(_s);
			}
			return result;
		}
		/// <summary>
		/// Adds one signature line for every o:signatureline element anywhere in the part's XML.
		/// Each line is linked to this document and appended to FSignatureLines, and it is added
		/// before its attributes are read.
		/// </summary>
		internal void LoadSignatureLines(TElOfficePackagePart Part)
		{
			Stream Stream = null;
			SBXMLCore.TElXMLDOMDocument Document = null;
			SBXMLCore.TElXMLNamespaceMap NSMap = null;
			SBXMLCore.TElXMLNodeSet NodeSet = null;
			SBXMLCore.TElXMLDOMElement Element = null;
			SBXMLCore.TElXMLDOMNode DrawingNode = null;
			TElOfficeOpenXMLSignatureLine SigLine = null;
			Int32 I = 0;
			if (Part == null)
			{
				return;
			}
			Stream = Part.GetStream();
			try
			{
				// The stream is rewound first, since the part stream may have been read before.
				Stream.Position = 0;
				Document = new SBXMLCore.TElXMLDOMDocument();
				try
				{
					Document.LoadFromStream(Stream);
					NSMap = new SBXMLCore.TElXMLNamespaceMap();
					try
					{
						NSMap.AddNamespace("o", "urn:schemas-microsoft-com:office:office");
						// Matches by namespace URI, so any prefix the part uses for that namespace
						// is found.
						NodeSet = Document.SelectNodes("//o:signatureline", NSMap);
						for (I = 0; I <= (NodeSet.Count - 1); I++)
						{
							if (NodeSet[I] is SBXMLCore.TElXMLDOMElement)
							{
								Element = NodeSet[I] as SBXMLCore.TElXMLDOMElement;
								SigLine = new TElOfficeOpenXMLSignatureLine(this);
								FSignatureLines.Add(SigLine);
								SigLine.FID = Element["id"];
								// Several attributes are looked up in the office namespace first
								// and then without a namespace. These are addlxml, sigprovurl,
								// signinginstructions, suggestedsigner, suggestedsigner2 and
								// suggestedsigneremail. id, allowcomments, showsigndate and provid
								// are read only through the indexer.
								SigLine.FAdditionalSignatureInfo = Element.GetAttributeNS("urn:schemas-microsoft-com:office:office", "addlxml");
								if (String.IsNullOrEmpty(SigLine.FAdditionalSignatureInfo))
								{
									SigLine.FAdditionalSignatureInfo = Element["addlxml"];
								}
								// The line's current flag value serves as the default, so an
								// absent attribute leaves it unchanged.
								SigLine.FAllowComments = ParseFlag(Element["allowcomments"], SigLine.FAllowComments);
								SigLine.FShowSignDate = ParseFlag(Element["showsigndate"], SigLine.FShowSignDate);
								SigLine.FSignatureProviderId = Element["provid"];
								SigLine.FSignatureProviderUrl = Element.GetAttributeNS("urn:schemas-microsoft-com:office:office", "sigprovurl");
								if (String.IsNullOrEmpty(SigLine.FSignatureProviderUrl))
								{
									SigLine.FSignatureProviderUrl = Element["sigprovurl"];
								}
								// Signing instructions are read only when signinginstructionsset
								// parses as true. An absent flag counts as false here.
								if (ParseFlag(Element["signinginstructionsset"], false))
								{
									SigLine.FSigningInstructions = Element.GetAttributeNS("urn:schemas-microsoft-com:office:office", "signinginstructions");
									if (String.IsNullOrEmpty(SigLine.FSigningInstructions))
									{
										SigLine.FSigningInstructions = Element["signinginstructions"];
									}
								}
								SigLine.FSuggestedSigner = Element.GetAttributeNS("urn:schemas-microsoft-com:office:office", "suggestedsigner");
								if (String.IsNullOrEmpty(SigLine.FSuggestedSigner))
								{
									SigLine.FSuggestedSigner = Element["suggestedsigner"];
								}
								SigLine.FSuggestedSigner2 = Element.GetAttributeNS("urn:schemas-microsoft-com:office:office", "suggestedsigner2");
								if (String.IsNullOrEmpty(SigLine.FSuggestedSigner2))
								{
									SigLine.FSuggestedSigner2 = Element["suggestedsigner2"];
								}
								SigLine.FSuggestedSignerEmail = Element.GetAttributeNS("urn:schemas-microsoft-com:office:office", "suggestedsigneremail");
								if (String.IsNullOrEmpty(SigLine.FSuggestedSignerEmail))
								{
									SigLine.FSuggestedSignerEmail = Element["suggestedsigneremail"];
								}
								// The image relationship id is taken only when issignatureline is
								// true or absent and the element's parent is a VML shape. Then the
								// first VML imagedata child of that shape supplies its
								// relationships-namespace id attribute. If that attribute is
								// missing, FImageDataID is left unset.
								if (ParseFlag(Element["issignatureline"], true) && (Element.ParentNode is SBXMLCore.TElXMLDOMElement) && (Element.ParentNode.NamespaceURI == "urn:schemas-microsoft-com:vml") && (Element.ParentNode.LocalName == "shape"))
								{
									DrawingNode = Element.ParentNode.FirstChild;
									while (DrawingNode != null)
									{
										if ((DrawingNode.NodeType == 1) && (DrawingNode.LocalName == "imagedata") && (DrawingNode.NamespaceURI == "urn:schemas-microsoft-com:vml"))
										{
											DrawingNode = (DrawingNode as SBXMLCore.TElXMLDOMElement).Attributes.GetNamedItemNS("http://schemas.openxmlformats.org/officeDocument/2006/relationships", "id");
											if (DrawingNode != null)
											{
												SigLine.FImageDataID = DrawingNode.NodeValue;
											}
											break;
										}
										DrawingNode = DrawingNode.NextSibling;
									}
								}
							}
						}
						{
							Object __localvar0__ = NodeSet;
							SBUtils.__Global.FreeAndNil(ref __localvar0__);
							NodeSet = (SBXMLCore.TElXMLNodeSet) __localvar0__;
						}
					}
					finally
					{
						{
							Object __localvar1__ = NSMap;
							SBUtils.__Global.FreeAndNil(ref __localvar1__);
							NSMap = (SBXMLCore.TElXMLNamespaceMap) __localvar1__;
						}
					}
				}
				catch (Exception E)
				{
					// A parsing failure goes to the default exception handler and is rethrown only
					// when the handler returns true. Otherwise it is swallowed, and lines added
					// before the failure stay in the list.
					if (SBBaseClasses.__Global.DefaultExceptionHandler(E, ""))
					{
						throw;
					}
				}
				{
					Object __localvar2__ = Document;
					SBUtils.__Global.FreeAndNil(ref __localvar2__);
					Document = (SBXMLCore.TElXMLDOMDocument) __localvar2__;
				}
			}
			finally
			{
				// The part stream is closed whether or not loading succeeded.
				Part.CloseStream();
			}
		}
	}
}
