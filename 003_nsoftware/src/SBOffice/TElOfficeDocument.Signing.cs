using System.IO;
using SBOfficeCommon;

namespace SBOffice
{
	/// <summary>
	/// The signing side of the office document (written from its callers, the Office signer/verifier engines): an Open
	/// XML or XPS package is opened as a TElOfficeOpenXMLDocument or TElOfficeOpenXPSDocument on the document's stream
	/// when the signing side is first used (the encryption side reads the stream itself), and the signature operations go
	/// to it; closing the document closes (flushes) it first. The binary and OpenDocument sub-documents are not built:
	/// such documents have no signature handlers and are not signable.
	/// </summary>
	public partial class TElOfficeDocument
	{
		protected internal bool FReadOnly;
		protected internal TElOfficeOpenXMLDocument FOpenXMLDocument;
		protected internal TElOfficeOpenXPSDocument FOpenXPSDocument;

		public void Open(Stream Stream)
		{
			Open(Stream, false, false);
		}

		public TElOfficeOpenXMLDocument OpenXMLDocument
		{
			get
			{
				if (FOpenXMLDocument == null && FOpened && FDocumentFormat == TSBOfficeDocumentFormat.OpenXML && FCompoundFile == null)
				{
					TElOfficeOpenXMLDocument Document = new TElOfficeOpenXMLDocument();
					try
					{
						Document.Open(FStream, false, FReadOnly);
					}
					catch
					{
						Document.Free();
						throw;
					}
					FOpenXMLDocument = Document;
				}
				return FOpenXMLDocument;
			}
		}

		public TElOfficeBinaryDocument BinaryDocument { get { return null; } }

		public TElOfficeOpenXPSDocument OpenXPSDocument
		{
			get
			{
				if (FOpenXPSDocument == null && FOpened && FDocumentFormat == TSBOfficeDocumentFormat.OpenXPS)
				{
					TElOfficeOpenXPSDocument Document = new TElOfficeOpenXPSDocument();
					try
					{
						Document.Open(FStream, false, FReadOnly);
					}
					catch
					{
						Document.Free();
						throw;
					}
					FOpenXPSDocument = Document;
				}
				return FOpenXPSDocument;
			}
		}

		/// <summary>The Open XML or XPS sub-document the signatures are in (null for other formats).</summary>
		protected internal TElOfficeOpenXMLPackage SignatureDocument
		{
			get { return OpenXMLDocument != null ? (TElOfficeOpenXMLPackage)OpenXMLDocument : OpenXPSDocument; }
		}

		public TElOpenOfficeDocument OpenDocument { get { return null; } }

		public bool Signable { get { return SignatureDocument != null && SignatureDocument.Signable; } }

		public bool IsSigned { get { return SignatureDocument != null && SignatureDocument.IsSigned; } }

		public int SignatureHandlerCount { get { return SignatureDocument == null ? 0 : SignatureDocument.SignatureHandlerCount; } }

		public TElOfficeCustomSignatureHandler this[int Index]
		{
			get
			{
				if (SignatureDocument == null)
					throw new EElOfficeDocumentError(733187, "Index out of bounds ({0})", Index);
				return SignatureDocument[Index];
			}
		}

		public int AddSignature(TElOfficeCustomSignatureHandler Handler, bool OwnHandler)
		{
			if (SignatureDocument == null || !(Handler is TElOfficeOpenXMLCustomSignatureHandler))
				throw new EElOfficeDocumentError(733197, "Document signing is not supported");
			return SignatureDocument.AddSignature((TElOfficeOpenXMLCustomSignatureHandler)Handler, OwnHandler);
		}

		public void RemoveSignature(int Index)
		{
			if (SignatureDocument == null)
				throw new EElOfficeDocumentError(733187, "Index out of bounds ({0})", Index);
			SignatureDocument.RemoveSignature(Index);
		}

		public void CompleteAsyncSign(TElOfficeCustomSignatureHandler Handler, SBDC.TElDCAsyncState State)
		{
			if (SignatureDocument == null || !(Handler is TElOfficeOpenXMLCustomSignatureHandler))
				throw new EElOfficeDocumentError(733197, "Document signing is not supported");
			SignatureDocument.CompleteAsyncSign((TElOfficeOpenXMLCustomSignatureHandler)Handler, State);
		}

		/// <summary>Closes the Open XML / XPS sub-document: its package writes the changes back into the stream.</summary>
		protected internal void CloseSignatureDocuments()
		{
			TElOfficeOpenXMLPackage Document = FOpenXMLDocument != null ? (TElOfficeOpenXMLPackage)FOpenXMLDocument : FOpenXPSDocument;
			FOpenXMLDocument = null;
			FOpenXPSDocument = null;
			if (Document != null)
			{
				try
				{
					Document.Close();
				}
				finally
				{
					Document.Free();
				}
			}
		}
	}
}
