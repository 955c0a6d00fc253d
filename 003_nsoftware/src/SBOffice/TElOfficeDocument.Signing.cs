using System.IO;
using SBOfficeCommon;

namespace SBOffice
{
	/// <summary>
	/// The signing side of the office document (written from its callers, the Office signer/verifier engines): an Open
	/// XML or XPS package is opened as a TElOfficeOpenXMLDocument or TElOfficeOpenXPSDocument on the document's stream
	/// when the signing side is first used (the encryption side reads the stream itself), and the signature operations go
	/// to it; closing the document closes (flushes) it first. An OpenDocument package is opened the same way as a
	/// TElOpenOfficeDocument, whose handlers are TElOpenOfficeSignatureHandler. The binary sub-document is not built:
	/// binary documents have no signature handlers and are not signable.
	/// </summary>
	public partial class TElOfficeDocument
	{
		protected internal bool FReadOnly;
		protected internal TElOfficeOpenXMLDocument FOpenXMLDocument;
		protected internal TElOfficeOpenXPSDocument FOpenXPSDocument;
		protected internal TElOpenOfficeDocument FOpenDocument;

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

		public TElOpenOfficeDocument OpenDocument
		{
			get
			{
				if (FOpenDocument == null && FOpened && FDocumentFormat == TSBOfficeDocumentFormat.OpenDocument)
				{
					TElOpenOfficeDocument Document = new TElOpenOfficeDocument();
					try
					{
						Document.Open(FStream, false, FReadOnly);
					}
					catch
					{
						Document.Free();
						throw;
					}
					FOpenDocument = Document;
				}
				return FOpenDocument;
			}
		}

		public bool Signable { get { return SignatureDocument != null ? SignatureDocument.Signable : OpenDocument != null && OpenDocument.Signable; } }

		public bool IsSigned { get { return SignatureDocument != null ? SignatureDocument.IsSigned : OpenDocument != null && OpenDocument.IsSigned; } }

		public int SignatureHandlerCount { get { return SignatureDocument != null ? SignatureDocument.SignatureHandlerCount : OpenDocument != null ? OpenDocument.SignatureHandlerCount : 0; } }

		public TElOfficeCustomSignatureHandler this[int Index]
		{
			get
			{
				if (SignatureDocument == null && OpenDocument != null)
					return OpenDocument[Index];
				if (SignatureDocument == null)
					throw new EElOfficeDocumentError(733187, "Index out of bounds ({0})", Index);
				return SignatureDocument[Index];
			}
		}

		public int AddSignature(TElOfficeCustomSignatureHandler Handler, bool OwnHandler)
		{
			if (Handler is SBOfficeSecurity.TElOpenOfficeSignatureHandler && OpenDocument != null)
				return OpenDocument.AddSignature((SBOfficeSecurity.TElOpenOfficeSignatureHandler)Handler);
			if (SignatureDocument == null || !(Handler is TElOfficeOpenXMLCustomSignatureHandler))
				throw new EElOfficeDocumentError(733197, "Document signing is not supported");
			return SignatureDocument.AddSignature((TElOfficeOpenXMLCustomSignatureHandler)Handler, OwnHandler);
		}

		public void RemoveSignature(int Index)
		{
			if (SignatureDocument == null && OpenDocument != null)
			{
				OpenDocument.RemoveSignature(Index);
				return;
			}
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

		/// <summary>Closes the Open XML / XPS / OpenDocument sub-document: its package writes the changes back into the stream.</summary>
		protected internal void CloseSignatureDocuments()
		{
			TElOfficeOpenXMLPackage Document = FOpenXMLDocument != null ? (TElOfficeOpenXMLPackage)FOpenXMLDocument : FOpenXPSDocument;
			FOpenXMLDocument = null;
			FOpenXPSDocument = null;
			if (FOpenDocument != null)
			{
				FOpenDocument.Close();
				FOpenDocument = null;
			}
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
