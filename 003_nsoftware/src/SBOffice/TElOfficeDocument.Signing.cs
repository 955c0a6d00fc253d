using System.IO;
using SBOfficeCommon;

namespace SBOffice
{
	/// <summary>
	/// The signing side of the office document (written from its callers, the Office signer/verifier engines): an Open
	/// XML or XPS package is opened as a TElOfficeOpenXMLDocument or TElOfficeOpenXPSDocument on the document's stream
	/// when the signing side is first used (the encryption side reads the stream itself), and the signature operations go
	/// to it; closing the document closes (flushes) it first. An OpenDocument package is opened the same way as a
	/// TElOpenOfficeDocument, whose handlers are TElOpenOfficeSignatureHandler, and a binary (compound file) document as a
	/// TElOfficeBinaryDocument, whose handlers are the binary signature handlers.
	/// </summary>
	public partial class TElOfficeDocument
	{
		protected internal bool FReadOnly;
		protected internal TElOfficeOpenXMLDocument FOpenXMLDocument;
		protected internal TElOfficeOpenXPSDocument FOpenXPSDocument;
		protected internal TElOpenOfficeDocument FOpenDocument;
		protected internal TElOfficeBinaryDocument FBinaryDocument;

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

		public TElOfficeBinaryDocument BinaryDocument
		{
			get
			{
				if (FBinaryDocument == null && FOpened && FDocumentFormat == TSBOfficeDocumentFormat.Binary)
				{
					TElOfficeBinaryDocument Document = new TElOfficeBinaryDocument();
					try
					{
						Document.Open(FStream, false, FReadOnly);
					}
					catch
					{
						Document.Free();
						throw;
					}
					FBinaryDocument = Document;
				}
				return FBinaryDocument;
			}
		}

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

		public bool Signable { get { return SignatureDocument != null ? SignatureDocument.Signable : OpenDocument != null ? OpenDocument.Signable : BinaryDocument != null && BinaryDocument.Signable; } }

		public bool IsSigned { get { return SignatureDocument != null ? SignatureDocument.IsSigned : OpenDocument != null ? OpenDocument.IsSigned : BinaryDocument != null && BinaryDocument.IsSigned; } }

		public int SignatureHandlerCount { get { return SignatureDocument != null ? SignatureDocument.SignatureHandlerCount : OpenDocument != null ? OpenDocument.SignatureHandlerCount : BinaryDocument != null ? BinaryDocument.SignatureHandlerCount : 0; } }

		public TElOfficeCustomSignatureHandler this[int Index]
		{
			get
			{
				if (SignatureDocument == null && OpenDocument != null)
					return OpenDocument[Index];
				if (SignatureDocument == null && BinaryDocument != null)
					return BinaryDocument[Index];
				if (SignatureDocument == null)
					throw new EElOfficeDocumentError(733187, "Index out of bounds ({0})", Index);
				return SignatureDocument[Index];
			}
		}

		public int AddSignature(TElOfficeCustomSignatureHandler Handler, bool OwnHandler)
		{
			if (Handler is SBOfficeSecurity.TElOpenOfficeSignatureHandler && OpenDocument != null)
				return OpenDocument.AddSignature((SBOfficeSecurity.TElOpenOfficeSignatureHandler)Handler);
			if (Handler is TElOfficeBinaryCustomSignatureHandler && BinaryDocument != null)
				return BinaryDocument.AddSignature((TElOfficeBinaryCustomSignatureHandler)Handler, OwnHandler);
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
			if (SignatureDocument == null && BinaryDocument != null)
			{
				BinaryDocument.RemoveSignature(Index);
				return;
			}
			if (SignatureDocument == null)
				throw new EElOfficeDocumentError(733187, "Index out of bounds ({0})", Index);
			SignatureDocument.RemoveSignature(Index);
		}

		public void CompleteAsyncSign(TElOfficeCustomSignatureHandler Handler, SBDC.TElDCAsyncState State)
		{
			if (Handler is TElOfficeBinaryCustomSignatureHandler && BinaryDocument != null)
			{
				BinaryDocument.CompleteAsyncSign((TElOfficeBinaryCustomSignatureHandler)Handler, State);
				return;
			}
			if (SignatureDocument == null || !(Handler is TElOfficeOpenXMLCustomSignatureHandler))
				throw new EElOfficeDocumentError(733197, "Document signing is not supported");
			SignatureDocument.CompleteAsyncSign((TElOfficeOpenXMLCustomSignatureHandler)Handler, State);
		}

		/// <summary>Closes the Open XML / XPS / OpenDocument / binary sub-document: it writes the changes back into the stream.</summary>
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
			if (FBinaryDocument != null)
			{
				FBinaryDocument.Free();
				FBinaryDocument = null;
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
