using System;
using System.IO;
using SBOfficeCommon;

namespace SBOffice
{
	/// <summary>
	/// Minimal declarations of the signing side of the office document model, named by the Office signer/verifier engines
	/// (Core.OfficeSignatureComponent, OfficeSigner2/3, OfficeVerifier2). The sub-document classes
	/// (TElOfficeOpenXMLDocument, TElOfficeBinaryDocument, TElOfficeOpenXPSDocument and the OpenDocument package) and the
	/// signature handlers are not built (the OPC package layer is absent), so the document has no sub-document and no
	/// signature handlers: it is not signable, its signature list is empty, and the signature operations raise
	/// "unsupported".
	/// </summary>
	public partial class TElOfficeDocument
	{
		public void Open(Stream Stream)
		{
			Open(Stream, false, false);
		}

		public TElOfficeOpenXMLDocument OpenXMLDocument { get { return null; } }

		public TElOfficeBinaryDocument BinaryDocument { get { return null; } }

		public TElOfficeOpenXPSDocument OpenXPSDocument { get { return null; } }

		public TElOpenOfficeDocument OpenDocument { get { return null; } }

		public bool Signable { get { return false; } }

		public bool IsSigned { get { return false; } }

		public int SignatureHandlerCount { get { return 0; } }

		public TElOfficeCustomSignatureHandler this[int Index]
		{
			get { throw new EElOfficeDocumentError(733187, "Index out of bounds ({0})", Index); }
		}

		public int AddSignature(TElOfficeCustomSignatureHandler Handler, bool OwnHandler)
		{
			throw new EElOfficeDocumentError(733197, "Document signing is not supported");
		}

		public void RemoveSignature(int Index)
		{
			throw new EElOfficeDocumentError(733197, "Document signing is not supported");
		}

		public void CompleteAsyncSign(TElOfficeCustomSignatureHandler Handler, SBDC.TElDCAsyncState State)
		{
			throw new EElOfficeDocumentError(733197, "Document signing is not supported");
		}
	}

	/// <summary>Declaration: the base of the office signature handlers (absent from the first commit).</summary>
	public abstract class TElOfficeCustomSignatureHandler : TElOfficeCustomSecurityHandler
	{
		public TElOfficeCustomSignatureHandler(SBBaseClasses.TSBComponentBase Owner) : base(Owner) { }

		protected internal override TElOfficeCustomSecurityHandler NewInstance() { throw new EElOfficeError(733197, "Unsupported signature handler: " + GetName()); }

		public override void Reset() { }

		public override TElOfficeCustomSecurityHandler.MetaClass GetMetaClass() { throw new EElOfficeError(733197, "Unsupported signature handler: " + GetName()); }
	}

	/// <summary>Declaration: a signature the document could not load (absent from the first commit).</summary>
	public class TElOfficeOpenXMLInvalidSignatureHandler : TElOfficeCustomSignatureHandler
	{
		public TElOfficeOpenXMLInvalidSignatureHandler(SBBaseClasses.TSBComponentBase Owner) : base(Owner) { }

		public string ErrorMessage { get; set; }

		public override string GetName() { return "OpenXMLInvalid"; }
	}

	public class TElOfficeBinaryInvalidSignatureHandler : TElOfficeCustomSignatureHandler
	{
		public TElOfficeBinaryInvalidSignatureHandler(SBBaseClasses.TSBComponentBase Owner) : base(Owner) { }

		public string ErrorMessage { get; set; }

		public override string GetName() { return "BinaryInvalid"; }
	}

	/// <summary>Declaration of the unbuilt first-commit TElOfficeOpenXMLDocument: the members the engines name.</summary>
	public class TElOfficeOpenXMLDocument
	{
		public int SignatureLineCount { get { return 0; } }

		public TElOfficeOpenXMLSignatureLine this[int Index] { get { throw new EElOfficeDocumentError(733187, "Index out of bounds ({0})", Index); } }

		public TSBOfficeOpenXMLDocumentType DocumentType { get; set; }

		public TSBOfficeWorkbookCalculationMode WorkbookCalculationMode { get; set; }

		public SBOfficePackage.TElOfficePackagePart OfficeDocumentPart { get { return null; } }

		public string SignatureOriginPartURI { get; set; }

		public SBOfficePackage.TElOfficePackage Package { get { return null; } }
	}

	public class TElOfficeOpenXMLSignatureLine
	{
		public SBOfficeSecurity.TElOfficeOpenXMLSignatureHandler SignatureHandler { get; set; }
	}

	/// <summary>Declaration of the unbuilt first-commit TElOfficeBinaryDocument (no member is named).</summary>
	public class TElOfficeBinaryDocument
	{
	}

	/// <summary>Declaration of the unbuilt first-commit TElOfficeOpenXPSDocument: its package.</summary>
	public class TElOfficeOpenXPSDocument
	{
		public SBOfficePackage.TElOfficePackage Package { get { return null; } }
	}

	/// <summary>Declaration: the OpenDocument document (absent from the first commit): its package.</summary>
	public class TElOpenOfficeDocument
	{
		public SBOfficePackage.TElOfficeZipPackage Package { get { return null; } }
	}
}

namespace SBOfficePackage
{
	/// <summary>Declarations of the unbuilt package layer (first-commit SBOfficePackage.TElOfficePackage.cs; the part
	/// and zip package classes are absent): only what the engines name.</summary>
	public abstract class TElOfficePackage
	{
	}

	public class TElOfficeZipPackage : TElOfficePackage
	{
		public int CompressionLevel { get; set; }
	}

	public class TElOfficePackagePart
	{
	}
}
