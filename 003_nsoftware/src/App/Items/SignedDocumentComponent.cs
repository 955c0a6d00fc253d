/*
 * Opens an Office-format document from a file path, an input stream or a byte buffer, reads each
 * of its signatures into records with their signed parts, and can validate them and write the
 * edited document out. BeginSession opens the document, as a private copy in memory or in a temp
 * file for edit mode or as the source itself for read-only mode. It then has LoadSignatures call
 * ExtractSignatureInfo once per signature handler, raises the loaded notification and, when _SIc
 * is set and records exist, runs ValidateAllSignatures. OpenCount lets sessions nest: only the
 * outermost BeginSession opens the document, and only the EndSession that brings the count back to
 * zero closes it, through SaveAndClose in edit mode or DiscardAndClose otherwise. FDocument,
 * DocumentStream with its ownership flag, TempFilePath and the two signature lists are the state
 * these steps share, and ResetState returns them to idle.
 */
namespace App.Items
{
	using System;
	using System.IO;

	public class SignedDocumentComponent : ComponentBase2
	{
		/// <summary>
		/// Kind codes that ExtractHandlerInfo writes into a record's _hmc, chosen by the class of
		/// the signature handler; invalid OpenXML and binary handlers get the OpenXML and Binary
		/// codes.
		/// </summary>
		private const int SignatureKindBinary = 1;

		private const int SignatureKindBinaryXML = 2;

		private const int SignatureKindOpenXML = 3;

		private const int SignatureKindOpenXPS = 4;

		private const int SignatureKindOpenOffice = 5;

		/// <summary>
		/// Validity codes kept in a record's _pXA; ValidateSignature compares against ValidityValid
		/// to decide whether XAdES and chain checks still run.
		/// </summary>
		private const int ValidityValid = 0;

		private const int ValidityUnknown = 1;

		private const int ValidityCorrupted = 2;

		private const int ValiditySignerNotFound = 3;

		private const int ValidityFailure = 4;

		/// <summary>
		/// Document opened by OpenDocumentCopy or OpenDocumentDirect; it is live only between the
		/// outermost BeginSession and the EndSession that returns OpenCount to zero.
		/// </summary>
		protected internal SBOffice.TElOfficeDocument FDocument;

		/// <summary>
		/// Stream the document was opened over: a memory copy, a temp-file stream, a stream built
		/// from the input buffer, or the caller's _FM stream in read-only mode; it stays unset when
		/// read-only mode opens the input file by path.
		/// </summary>
		protected internal Stream DocumentStream;

		/// <summary>
		/// True only when the component created DocumentStream itself; only then is the stream
		/// passed to ApiHelper._UAC on close, so the caller's stream in read-only mode is left to
		/// the caller.
		/// </summary>
		protected internal bool OwnsDocumentStream;

		/// <summary>
		/// Path of the temp copy used in edit mode when _XZA is set; FinalizeSave deletes that file
		/// but does not clear the field, and OpenDocumentCopy resets it at its start.
		/// </summary>
		protected internal string TempFilePath;

		/// <summary>
		/// Nesting depth of BeginSession/EndSession pairs; the document is opened on the 0 to 1
		/// step and closed on the 1 to 0 step.
		/// </summary>
		protected internal int OpenCount;

		/// <summary>
		/// Mode chosen by the outermost BeginSession; nested sessions may not upgrade a read-only
		/// session to edit mode.
		/// </summary>
		protected internal bool IsEditMode;

		/// <summary>
		/// Signature-state list used when no single signature is selected; ActiveSignatureList
		/// points either here or at one record's _QZ list.
		/// </summary>
		protected internal SignatureStateList RootSignatureList;

		protected internal SignatureStateList ActiveSignatureList;

		/// <summary>
		/// Returns the component to idle: the document and any owned stream go through
		/// ApiHelper._UAC, a caller-owned stream is only dropped, and the path, counter, mode and
		/// root list are cleared.
		/// </summary>
		internal void ResetState()
		{
			object LObject;
			if (FDocument != null)
			{
				LObject = (object)FDocument;
				ApiHelper._UAC(ref LObject);
				FDocument = (SBOffice.TElOfficeDocument)LObject;
			}
			if (OwnsDocumentStream && DocumentStream != null)
			{
				LObject = (object)DocumentStream;
				ApiHelper._UAC(ref LObject);
				DocumentStream = (Stream)LObject;
			}
			DocumentStream = null;
			OwnsDocumentStream = false;
			TempFilePath = "";
			OpenCount = 0;
			IsEditMode = false;
			RootSignatureList.Clear();
		}

		/// <summary>
		/// Hook for derived classes: AParams is the one-element array built by ApiHelper._OaC from
		/// the cancel flag, and a value written into it is read back as the cancel decision.
		/// </summary>
		protected internal virtual void OnDocumentLoaded(bool[] AParams)
		{
		}

		protected internal void NotifyDocumentLoaded()
		{
			_iUB("DocumentLoaded", "");
			bool LCancel = false;
			// The flag travels as a bool array so the hook can change it; _QpB reads the possibly
			// changed value back into LCancel.
			bool[] LParams = ApiHelper._OaC(LCancel);
			OnDocumentLoaded(LParams);
			LCancel = ApiHelper._QpB(LParams);
			// When the hook asked to cancel, _fMA is called with "Cancelled by the user"; if that
			// call throws inside BeginSession, its handlers run FinalizeSave(false) so the opened
			// copy is dropped and no output is written.
			if (LCancel)
			{
				ApiHelper._fMA(1048582, "Cancelled by the user");
			}
		}

		/// <summary>
		/// Builds a temp-file path in the _XZA folder from the input file name with its extension
		/// replaced; for "report.docx" the first try is "report.tmp", and "temp.tmp" is the base
		/// name when the _IbB check on _n8B holds.
		/// </summary>
		protected internal void CreateTempFilePath()
		{
			string LFileName;
			if (!ApiHelper._IbB(_n8B))
			{
				LFileName = SBStrUtils.__Global.SBExtractFileName(_n8B);
			}
			else
			{
				LFileName = "temp.tmp";
			}
			TempFilePath = SBStrUtils.__Global.PathConcatenate(_XZA, SBStrUtils.__Global.ReplaceExt(LFileName, "tmp"));
			int i = 0;
			// While a file with that name exists, the extension becomes "tmp" followed by _Q8B(i)
			// for i = 1, 2, ...; the file itself is not created here, only the name is chosen.
			while (System.IO.File.Exists(TempFilePath))
			{
				i++;
				TempFilePath = SBStrUtils.__Global.PathConcatenate(_XZA, SBStrUtils.__Global.ReplaceExt(LFileName, "tmp" + ApiHelper._Q8B(i)));
			}
		}

		/// <summary>
		/// Ends an edit-mode session: when ASaveToFileOrStream is true, DocumentStream is handed to
		/// ErrorHandler2._DWA along with the output name _pLB, the output stream _wVB and _XZA, and
		/// the result is kept in _zYc; then the owned stream is released and the temp copy removed.
		/// </summary>
		protected internal void FinalizeSave(bool ASaveToFileOrStream)
		{
			if (ASaveToFileOrStream)
			{
				_zYc = ErrorHandler2._DWA(DocumentStream, _pLB, _wVB, _XZA);
			}
			// The owned stream is passed to _UAC before File.Delete runs, so the component has
			// finished with the temp-file stream by the time the file is removed.
			if (OwnsDocumentStream && DocumentStream != null)
			{
				object LObject = (object)DocumentStream;
				ApiHelper._UAC(ref LObject);
				DocumentStream = (Stream)LObject;
			}
			DocumentStream = null;
			OwnsDocumentStream = false;
			if (!ApiHelper._IbB(TempFilePath))
			{
				System.IO.File.Delete(TempFilePath);
			}
		}

		/// <summary>
		/// Opens a private copy of the input for edit mode, so the source is not touched until
		/// FinalizeSave writes the output; the copy lives in memory when _XZA passes the _IbB
		/// check, otherwise in a temp file under _XZA.
		/// </summary>
		protected internal void OpenDocumentCopy()
		{
			SignedDocumentComponent LControlBlock = this;
			// A nonzero OpenCount means a session is already open, and a second copy would replace
			// FDocument and DocumentStream under it.
			if (OpenCount > 0)
			{
				ApiHelper._fMA(1048579, "Invalid component state");
			}
			// No input at all: no file name, no stream, and a null or zero-length _63c buffer.
			if (ApiHelper._IbB(_n8B) && _FM == null && ((_63c == null) ? 0 : _63c.Length) == 0)
			{
				ApiHelper._fMA(1048578, "Neither input filename nor an input stream have been provided");
			}
			// File and stream together are rejected; a buffer given alongside either one is not
			// rejected and is simply ignored, because the branches below prefer the file, then the
			// buffer only when _FM is null, then the stream.
			if (!ApiHelper._IbB(_n8B) && _FM != null)
			{
				ApiHelper._fMA(1048578, "Either input filename or input stream should be specified, but not both");
			}
			if (!ApiHelper._IbB(_n8B) && !System.IO.File.Exists(_n8B))
			{
				ApiHelper._fMA(24117249, "The input file does not exist");
			}
			// Output is checked up front only in edit mode, since read-only sessions never write;
			// SaveAndClose checks the same pair again before saving.
			if (!ApiHelper._IbB(_pLB) && _wVB != null)
			{
				ApiHelper._fMA(1048578, "Either output filename or output stream should be specified, but not both");
			}
			// Clears any path left from an earlier session, because FinalizeSave deletes the file
			// named here whenever the field passes its check.
			TempFilePath = "";
			if (!ApiHelper._IbB(_n8B))
			{
				if (ApiHelper._IbB(_XZA))
				{
					Stream LTempInputStream = ErrorHandler2._mSb(_n8B);
					try
					{
						DocumentStream = new MemoryStream();
						OwnsDocumentStream = true;
						// Copies the entire input file, from position 0 to StreamSize, into the
						// memory stream.
						SBStreams.__Global.CopyStream(LTempInputStream, DocumentStream, 0, SBStreams.__Global.StreamSize(LTempInputStream), false);
						// CopyStream leaves the position at the end, so it is reset to 0 before
						// FDocument.Open reads the stream.
						SBStreams.__Global.SetStreamPosition(DocumentStream, 0);
					}
					finally
					{
						object LLTempInputStreamContainer = (object)LTempInputStream;
                        ApiHelper._UAC(ref LLTempInputStreamContainer);
                        LTempInputStream = (Stream)LLTempInputStreamContainer;
                    }
				}
				else
				{
					try
					{
						// A failure in choosing the path or copying the file is routed to _ylb
						// with the temp-file message before any stream is created.
						LControlBlock.CreateTempFilePath();
						System.IO.File.Copy(_n8B, TempFilePath, true);
					}
					catch (System.Exception LException_)
					{
						ErrorHandler2._ylb(LException_, "Failed to create a temporary file");
					}
					DocumentStream = ErrorHandler2._Ltc(TempFilePath);
					OwnsDocumentStream = true;
				}
			}
			else if (_FM == null)
			{
				// Buffer input: the stream built from _63c by _NzA is owned by the component.
				DocumentStream = ErrorHandler2._NzA(_63c);
				OwnsDocumentStream = true;
			}
			else if (ApiHelper._IbB(_XZA))
			{
				DocumentStream = new MemoryStream();
				OwnsDocumentStream = true;
				// The caller's stream is copied into memory rather than used directly, so changes
				// made in edit mode do not reach it.
				SBStreams.__Global.CopyStream(_FM, DocumentStream, 0, SBStreams.__Global.StreamSize(_FM), true);
				SBStreams.__Global.SetStreamPosition(DocumentStream, 0);
			}
			else
			{
				try
				{
					LControlBlock.CreateTempFilePath();
				}
				catch (System.Exception LException_)
				{
					ErrorHandler2._ylb(LException_, "Failed to create a temporary file");
				}
				// With a temp folder, the caller's stream is copied into a new temp file;
				// DocumentStream over that file becomes the working copy.
				DocumentStream = ErrorHandler2._0qA(TempFilePath);
				OwnsDocumentStream = true;
				SBStreams.__Global.CopyStream(_FM, DocumentStream, 0, SBStreams.__Global.StreamSize(_FM), true);
				SBStreams.__Global.SetStreamPosition(DocumentStream, 0);
			}
			FDocument = new SBOffice.TElOfficeDocument();
			try
			{
				FDocument.Open(DocumentStream);
				// The same notification key is raised again after EndSessionWithReload reopens the
				// document.
				LControlBlock._ZIA(0, _gBC + ".AfterOpenDocument.OfficeDocument", FDocument);
			}
			catch (System.Exception LException_)
			{
				object LObject = (object)FDocument;
                ApiHelper._UAC(ref LObject);
                FDocument = (SBOffice.TElOfficeDocument)LObject;
				LControlBlock.FinalizeSave(false);
				ErrorHandler2._ylb(LException_, "Failed to load the Office file");
			}
		}

		/// <summary>
		/// Opens the input itself for read-only use: a file is opened by path with no copy, and a
		/// caller stream is used as is with OwnsDocumentStream false, so closing later leaves it to
		/// the caller.
		/// </summary>
		protected internal void OpenDocumentDirect()
		{
			if (OpenCount > 0)
			{
				ApiHelper._fMA(1048579, "Invalid component state");
			}
			if (ApiHelper._IbB(_n8B) && _FM == null && ((_63c == null) ? 0 : _63c.Length) == 0)
			{
				ApiHelper._fMA(1048578, "Neither input filename nor an input stream have been provided");
			}
			if (!ApiHelper._IbB(_n8B) && _FM != null)
			{
				ApiHelper._fMA(1048578, "Either input filename or input stream should be specified, but not both");
			}
			if (!ApiHelper._IbB(_n8B) && !System.IO.File.Exists(_n8B))
			{
				ApiHelper._fMA(24117249, "The input file does not exist");
			}
			// Output settings are not checked here because read-only sessions never save.
			FDocument = new SBOffice.TElOfficeDocument();
			try
			{
				if (!ApiHelper._IbB(_n8B))
				{
					FDocument.Open(_n8B, true);
				}
				else
				{
					if (_FM == null)
					{
						DocumentStream = ErrorHandler2._NzA(_63c);
						OwnsDocumentStream = true;
					}
					else
					{
						DocumentStream = _FM;
						OwnsDocumentStream = false;
					}
					// Buffer or caller stream input is opened through the three-argument Open
					// overload, unlike the single-argument call used for the copies in edit mode.
					FDocument.Open(DocumentStream, false, true);
				}
			}
			catch (System.Exception LException_)
			{
				object LObject = (object)FDocument;
                ApiHelper._UAC(ref LObject);
                FDocument = (SBOffice.TElOfficeDocument)LObject;
				if (OwnsDocumentStream && DocumentStream != null)
				{
					LObject = (object)DocumentStream;
                    ApiHelper._UAC(ref LObject);
                    DocumentStream = (Stream)LObject;
                }
				DocumentStream = null;
				OwnsDocumentStream = false;
				ErrorHandler2._ylb(LException_, "Failed to load the Office file");
			}
		}

		/// <summary>
		/// Closes an edit-mode document and writes the output when ASaveToFileOrStream survives the
		/// checks; whatever happens, the finally block releases FDocument and runs FinalizeSave
		/// with the current flag.
		/// </summary>
		protected internal void SaveAndClose(bool ASaveToFileOrStream)
		{
			SignedDocumentComponent LControlBlock = this;
			if (OpenCount > 0)
			{
				ApiHelper._fMA(1048579, "Invalid component state");
			}
			try
			{
				try
				{
					// FDocument.Close runs before FinalizeSave, which hands DocumentStream to _DWA
					// for writing.
					FDocument.Close();
				}
				catch (System.Exception LException_)
				{
					// The flag is cleared before the error is reported, so the finally block's
					// FinalizeSave does not write an output from a document that failed to close.
					ASaveToFileOrStream = false;
					ErrorHandler2._ylb(LException_, "Failed to save the file");
				}
				if (ASaveToFileOrStream && !ApiHelper._IbB(_pLB) && _wVB != null)
				{
					// Both an output file and an output stream are set: the flag is cleared first
					// so nothing is written, then _fMA is called.
					ASaveToFileOrStream = false;
					ApiHelper._fMA(1048578, "Either output filename or output stream should be specified, but not both");
				}
				if (ASaveToFileOrStream && !IsEditMode)
				{
					ApiHelper._fMA(1048579, "The component is not in edit mode");
				}
			}
			finally
			{
				object LObject = (object)FDocument;
                ApiHelper._UAC(ref LObject);
                FDocument = (SBOffice.TElOfficeDocument)LObject;
				LControlBlock.FinalizeSave(ASaveToFileOrStream);
			}
		}

		/// <summary>
		/// Closes a read-only document without writing anything; the finally block releases the
		/// document and any owned stream even when Close throws, and leaves a caller stream
		/// untouched.
		/// </summary>
		protected internal void DiscardAndClose()
		{
			if (OpenCount > 0)
			{
				ApiHelper._fMA(1048579, "Invalid component state");
			}
			try
			{
				FDocument.Close();
			}
			finally
			{
				object LObject = (object)FDocument;
                ApiHelper._UAC(ref LObject);
                FDocument = (SBOffice.TElOfficeDocument)LObject;
				if (OwnsDocumentStream && DocumentStream != null)
				{
					LObject = (object)DocumentStream;
                    ApiHelper._UAC(ref LObject);
                    DocumentStream = (Stream)LObject;
                }
				DocumentStream = null;
				OwnsDocumentStream = false;
			}
		}

		/// <summary>
		/// Starts a session: at OpenCount 0 it opens the document in the requested mode, loads the
		/// signatures and optionally validates them; nested calls only increment the counter.
		/// </summary>
		protected internal void BeginSession(bool AEditMode)
		{
			SignedDocumentComponent LControlBlock = this;
			if (OpenCount == 0)
			{
				IsEditMode = AEditMode;
				if (AEditMode)
				{
					// Edit mode always works on a copy so the source stays unchanged until output
					// is written.
					LControlBlock.OpenDocumentCopy();
				}
				else
				{
					LControlBlock.OpenDocumentDirect();
				}
				try
				{
					LControlBlock.LoadSignatures();
					LControlBlock.NotifyDocumentLoaded();
					// Validation runs only when _SIc is set and ExtractSignatureInfo produced at
					// least one record.
					if (_SIc && VerifierCollection.Count > 0)
					{
						LControlBlock.ValidateAllSignatures();
					}
				}
				catch (AbortException)
				{
					object LObject = (object)FDocument;
					ApiHelper._UAC(ref LObject);
					FDocument = (SBOffice.TElOfficeDocument)LObject;
					LControlBlock.FinalizeSave(false);
					throw;
				}
				catch (System.Exception LException_)
				{
					object LObject = (object)FDocument;
					ApiHelper._UAC(ref LObject);
					FDocument = (SBOffice.TElOfficeDocument)LObject;
					LControlBlock.FinalizeSave(false);
					ErrorHandler2._ylb(LException_, "Failed to load the file");
				}
			}
			else if (!IsEditMode && AEditMode)
			{
				ApiHelper._fMA(1048579, "The component is not in edit mode");
			}
			// The counter grows only after a successful open, so a failed first BeginSession
			// leaves OpenCount at 0 and needs no matching EndSession.
			OpenCount++;
		}

		/// <summary>
		/// Ends one session level; on reaching zero it saves or discards based on the mode fixed at
		/// open. ASaveToFileOrStream only matters in edit mode.
		/// </summary>
		protected internal void EndSession(bool ASaveToFileOrStream)
		{
			SignedDocumentComponent LControlBlock = this;
			OpenCount--;
			if (OpenCount == 0)
			{
				if (IsEditMode)
				{
					LControlBlock.SaveAndClose(ASaveToFileOrStream);
				}
				else
				{
					LControlBlock.DiscardAndClose();
				}
			}
			// Clamps an unmatched EndSession: from OpenCount 0 the decrement gives -1, nothing is
			// closed, and the counter returns to 0 so later sessions still start from zero.
			if (OpenCount < 0)
			{
				OpenCount = 0;
			}
		}

		/// <summary>
		/// Like EndSession, but when an outer session still holds the document, it closes and
		/// reopens FDocument over the same DocumentStream so the outer session sees the saved state
		/// and freshly loaded signatures.
		/// </summary>
		protected internal void EndSessionWithReload(bool ASaveToFileOrStream)
		{
			SignedDocumentComponent LControlBlock = this;
			OpenCount--;
			if (OpenCount == 0)
			{
				if (IsEditMode)
				{
					LControlBlock.SaveAndClose(ASaveToFileOrStream);
				}
				else
				{
					LControlBlock.DiscardAndClose();
					// At zero in read-only mode the document is discarded first, and only then is
					// the save request refused.
					if (ASaveToFileOrStream && !IsEditMode)
					{
						ApiHelper._fMA(1048579, "The component is not in edit mode");
					}
				}
			}
			else if (OpenCount > 0 && (IsEditMode || ASaveToFileOrStream))
			{
				if (ASaveToFileOrStream && !IsEditMode)
				{
					ApiHelper._fMA(1048579, "The component is not in edit mode");
				}
				try
				{
					FDocument.Close();
				}
				catch (System.Exception LException_)
				{
					// A failed Close ends all session levels: OpenCount is forced to 0 and the
					// copy is dropped without output, so the outer EndSession decrements to -1 and
					// is clamped back to 0.
					OpenCount = 0;
					object LObject = (object)FDocument;
					ApiHelper._UAC(ref LObject);
					FDocument = (SBOffice.TElOfficeDocument)LObject;
					LControlBlock.FinalizeSave(false);
					ErrorHandler2._ylb(LException_, "Failed to save the file");
				}
				try
				{
					// Close left the stream at some position, so it is rewound before Open reads
					// it again.
					DocumentStream.Position = 0;
					FDocument.Open(DocumentStream);
					LControlBlock._ZIA(0, _gBC + ".AfterOpenDocument.OfficeDocument", FDocument);
				}
				catch (System.Exception LException_)
				{
					OpenCount = 0;
					object LObject = (object)FDocument;
					ApiHelper._UAC(ref LObject);
					FDocument = (SBOffice.TElOfficeDocument)LObject;
					LControlBlock.FinalizeSave(false);
					ErrorHandler2._ylb(LException_, "Failed to load the Office file");
				}
				try
				{
					// Signatures are reloaded and the loaded notification raised again, but
					// ValidateAllSignatures is not rerun here, unlike the first open.
					LControlBlock.LoadSignatures();
					LControlBlock.NotifyDocumentLoaded();
				}
				catch (AbortException)
				{
					throw;
				}
				catch (System.Exception LException_)
				{
					ErrorHandler2._ylb(LException_, "Failed to load the file");
				}
			}
			if (OpenCount < 0)
			{
				OpenCount = 0;
			}
		}

		/// <summary>
		/// Dispatches to the UpdateSignature of the three XML-based handler kinds; any other
		/// handler, such as the binary CryptoAPI handler, is left unchanged.
		/// </summary>
		protected internal void UpdateSignature(SBOffice.TElOfficeCustomSignatureHandler ASignatureHandler)
		{
			if (ASignatureHandler is SBOfficeSecurity.TElOfficeOpenXMLBaseSignatureHandler)
			{
				SBOfficeSecurity.TElOfficeOpenXMLBaseSignatureHandler LHandler = (ASignatureHandler
					 as SBOfficeSecurity.TElOfficeOpenXMLBaseSignatureHandler);
				LHandler.UpdateSignature();
			}
			else if (ASignatureHandler is SBOfficeSecurity.TElOfficeBinaryXMLSignatureHandler)
			{
				SBOfficeSecurity.TElOfficeBinaryXMLSignatureHandler LHandler = (ASignatureHandler
					 as SBOfficeSecurity.TElOfficeBinaryXMLSignatureHandler);
				LHandler.UpdateSignature();
			}
			else if (ASignatureHandler is SBOfficeSecurity.TElOpenOfficeSignatureHandler)
			{
				SBOfficeSecurity.TElOpenOfficeSignatureHandler LHandler = (ASignatureHandler
					 as SBOfficeSecurity.TElOpenOfficeSignatureHandler);
				LHandler.UpdateSignature();
			}
		}

		/// <summary>
		/// Returns the XML verifier of the three XML-based handler kinds and null for any other
		/// handler, so callers check for null before using it.
		/// </summary>
		protected internal SBXMLSig.TElXMLVerifier GetXMLVerifier(SBOffice.TElOfficeCustomSignatureHandler Handler)
		{
			if (Handler is SBOfficeSecurity.TElOfficeOpenXMLBaseSignatureHandler)
			{
				SBOfficeSecurity.TElOfficeOpenXMLBaseSignatureHandler LHandler = Handler as SBOfficeSecurity.TElOfficeOpenXMLBaseSignatureHandler;
				return LHandler.Verifier;
			}
			else if (Handler is SBOfficeSecurity.TElOfficeBinaryXMLSignatureHandler)
			{
				SBOfficeSecurity.TElOfficeBinaryXMLSignatureHandler LHandler = Handler as SBOfficeSecurity.TElOfficeBinaryXMLSignatureHandler;
				return LHandler.Verifier;
			}
			else if (Handler is SBOfficeSecurity.TElOpenOfficeSignatureHandler)
			{
				SBOfficeSecurity.TElOpenOfficeSignatureHandler LHandler = (Handler as SBOfficeSecurity.TElOpenOfficeSignatureHandler);
				return LHandler.Verifier;
			}
			else
			{
				return null;
			}
		}

		/// <summary>
		/// Same dispatch as GetXMLVerifier, but returns each handler's XAdESProcessor cast to
		/// TElXAdESVerifier, or null for other handler kinds.
		/// </summary>
		protected internal SBXMLAdESIntf.TElXAdESVerifier GetXAdESVerifier(SBOffice.TElOfficeCustomSignatureHandler Handler)
		{
			if (Handler is SBOfficeSecurity.TElOfficeOpenXMLBaseSignatureHandler)
			{
				SBOfficeSecurity.TElOfficeOpenXMLBaseSignatureHandler LHandler = Handler as SBOfficeSecurity.TElOfficeOpenXMLBaseSignatureHandler;
				return (SBXMLAdESIntf.TElXAdESVerifier)LHandler.XAdESProcessor;
			}
			else if (Handler is SBOfficeSecurity.TElOfficeBinaryXMLSignatureHandler)
			{
				SBOfficeSecurity.TElOfficeBinaryXMLSignatureHandler LHandler = Handler as SBOfficeSecurity.TElOfficeBinaryXMLSignatureHandler;
				return (SBXMLAdESIntf.TElXAdESVerifier)LHandler.XAdESProcessor;
			}
			else if (Handler is SBOfficeSecurity.TElOpenOfficeSignatureHandler)
			{
				SBOfficeSecurity.TElOpenOfficeSignatureHandler LHandler = (Handler as SBOfficeSecurity.TElOpenOfficeSignatureHandler);
				return (SBXMLAdESIntf.TElXAdESVerifier)LHandler.XAdESProcessor;
			}
			else
			{
				return null;
			}
		}

		/// <summary>
		/// Builds the record for signature handler AIndex (0 to SignatureHandlerCount - 1): adds it
		/// to VerifierCollection, then fills in XML, XAdES, revocation, timestamp and handler data,
		/// then one SignedPartRecord per signed part.
		/// </summary>
		protected internal void ExtractSignatureInfo(int AIndex)
		{
			SignedDocumentComponent LControlBlock = this;
			if (AIndex < 0 || AIndex >= FDocument.SignatureHandlerCount)
			{
				ApiHelper._Iqc("Index out of bounds");
			}
			SBOffice.TElOfficeCustomSignatureHandler LSignatureHandler = FDocument[AIndex];
			SignatureRecord LSignatureRecord = new SignatureRecord();
			// LoadSignatures clears VerifierCollection and calls this in ascending index order,
			// and ValidateSignature later looks records up by the same index through _2cb, so
			// records are expected to line up with handler indexes.
			VerifierCollection._eX(LSignatureRecord);
			LSignatureRecord._3X = this;
			SBXMLSig.TElXMLVerifier LSignatureVerifier = LControlBlock.GetXMLVerifier(LSignatureHandler);
			if (LSignatureVerifier != null)
			{
				LControlBlock.ExtractXMLInfo(LSignatureVerifier, LSignatureRecord);
			}
			SBXMLAdESIntf.TElXAdESVerifier LXAdESProcessor = LControlBlock.GetXAdESVerifier(LSignatureHandler);
			// XAdES data is read only when the handler has an XAdES processor; the events are set
			// up on the processor before the extraction calls that use it.
			if (LXAdESProcessor != null)
			{
				LControlBlock.SetupXAdESVerifierEvents(LXAdESProcessor);
				LControlBlock.ExtractXAdESInfo(LXAdESProcessor, LSignatureRecord);
				LControlBlock.ExtractRevInfo(LXAdESProcessor, LSignatureRecord);
				LControlBlock.ExtractTimestamps(AIndex, LXAdESProcessor);
			}
			LControlBlock.ExtractHandlerInfo(LSignatureHandler, LSignatureRecord);
			if (LSignatureHandler is SBOfficeSecurity.TElOfficeOpenXMLBaseSignatureHandler)
			{
				SBOfficeSecurity.TElOfficeOpenXMLBaseSignatureHandler LOpenXMLHandler = (LSignatureHandler
					 as SBOfficeSecurity.TElOfficeOpenXMLBaseSignatureHandler);
				// Count-based loop: for SignedPartCount 3, LCcCnT0 starts at 2, becomes 3, and the
				// body runs for 0, 1, 2; for a count of 0 the if skips the do-while, which would
				// otherwise run once.
				int LCcCnT0 = LOpenXMLHandler.SignedPartCount - 1;
				int LCcCnT1 = 0;
				if (LCcCnT1 <= LCcCnT0)
				{
					LCcCnT0++;
					do
					{
						SignedPartRecord LPartRecord = new SignedPartRecord();
						// If copying a part fails, only that part record goes through _UAC before
						// the exception is rethrown; parts already added stay in _QZ.
						try
						{
							LPartRecord.AssignSignedPart(LOpenXMLHandler[LCcCnT1]);
						}
						catch (System.Exception)
						{
							object LObject = (object)LPartRecord;
							ApiHelper._UAC(ref LObject);
							LPartRecord = (SignedPartRecord)LObject;
							throw;
						}
						// Parts are appended in handler order, which ValidateSignature relies on
						// when it writes each part's status back by index through _oIb.
						LSignatureRecord._QZ._eX(LPartRecord);
						LCcCnT1++;
					}
					while (LCcCnT1 != LCcCnT0);
				}
			}
			else if (LSignatureHandler is SBOfficeSecurity.TElOfficeBinaryXMLSignatureHandler)
			{
				SBOfficeSecurity.TElOfficeBinaryXMLSignatureHandler LBinaryXMLHandler = (LSignatureHandler
					 as SBOfficeSecurity.TElOfficeBinaryXMLSignatureHandler);
				int LCcCnT0 = LBinaryXMLHandler.SignedEntryCount - 1;
				int LCcCnT1 = 0;
				if (LCcCnT1 <= LCcCnT0)
				{
					LCcCnT0++;
					do
					{
						SignedPartRecord LPartRecord = new SignedPartRecord();
						try
						{
							LPartRecord.AssignSignedPart(LBinaryXMLHandler[LCcCnT1]);
						}
						catch (System.Exception)
						{
							object LObject = (object)LPartRecord;
							ApiHelper._UAC(ref LObject);
							LPartRecord = (SignedPartRecord)LObject;
							throw;
						}
						LSignatureRecord._QZ._eX(LPartRecord);
						LCcCnT1++;
					}
					while (LCcCnT1 != LCcCnT0);
				}
			}
			else if (LSignatureHandler is SBOfficeSecurity.TElOpenOfficeSignatureHandler)
			{
				SBOfficeSecurity.TElOpenOfficeSignatureHandler LOpenOfficeHandler = (LSignatureHandler 
					as SBOfficeSecurity.TElOpenOfficeSignatureHandler);
				int LCcCnT0 = LOpenOfficeHandler.SignedEntryCount - 1;
				int LCcCnT1 = 0;
				if (LCcCnT1 <= LCcCnT0)
				{
					LCcCnT0++;
					do
					{
						SignedPartRecord LPartRecord = new SignedPartRecord();
						try
						{
							LPartRecord.AssignSignedPart(LOpenOfficeHandler[LCcCnT1]);
						}
						catch (System.Exception)
						{
							object LObject = (object)LPartRecord;
							ApiHelper._UAC(ref LObject);
							LPartRecord = (SignedPartRecord)LObject;
							throw;
						}
						LSignatureRecord._QZ._eX(LPartRecord);
						LCcCnT1++;
					}
					while (LCcCnT1 != LCcCnT0);
				}
			}
		}

		/// <summary>
		/// Rebuilds every signature list from FDocument: clears the current selection and all
		/// collections, resets _hec to DefaultState, extracts each handler in index order, then
		/// clears _AqB and raises "SignaturesLoaded".
		/// </summary>
		protected internal void LoadSignatures()
		{
			SignedDocumentComponent LControlBlock = this;
			ResetCurrentSignatures();
			_j2.Clear();
			_H4b.Clear();
			_PJc.Clear();
			VerifierCollection.Clear();
			_hec = DefaultState;
			_LCc.Clear();
			RootSignatureList.Clear();
			int LCcCnT0 = FDocument.SignatureHandlerCount - 1;
			int LCcCnT1 = 0;
			if (LCcCnT1 <= LCcCnT0)
			{
				LCcCnT0++;
				do
				{
					LControlBlock.ExtractSignatureInfo(LCcCnT1);
					LCcCnT1++;
				}
				while (LCcCnT1 != LCcCnT0);
			}
			// After a plain load _AqB is false; only ValidateAllSignatures sets it to true.
			_AqB = false;
			_iUB("SignaturesLoaded", "");
		}

		/// <summary>
		/// Re-reads the XAdES and revocation data of one signature, drops its old entries from
		/// _LCc, then extracts timestamps and runtime XAdES data again; handlers without an XAdES
		/// processor are left alone.
		/// </summary>
		protected internal void RefreshXAdESInfo(int AIndex)
		{
			SignedDocumentComponent LControlBlock = this;
			if (AIndex < 0 || AIndex >= FDocument.SignatureHandlerCount)
			{
				ApiHelper._Iqc("Index out of bounds");
			}
			SBOffice.TElOfficeCustomSignatureHandler LSignatureHandler = FDocument[AIndex];
			SBXMLAdESIntf.TElXAdESVerifier LXAdESProcessor = LControlBlock.GetXAdESVerifier(LSignatureHandler);
			if (LXAdESProcessor != null)
			{
				// Looks the record up through SignatureCollection, the _jH list, by the same index
				// as the handler.
				SignatureRecord LSignature = SignatureCollection._2cb(AIndex);
				LControlBlock.ExtractXAdESInfo(LXAdESProcessor, LSignature);
				LControlBlock.ExtractRevInfo(LXAdESProcessor, LSignature);
				string LSignatureId = LSignature._68c;
				// Walks _LCc from the last index down so RemoveAt never shifts an entry not yet
				// visited; for Count 4, LCcCnT1 becomes -1 and the body runs for 3, 2, 1, 0.
				int LCcCnT1 = 0;
				int LCcCnT0 = _LCc.Count - 1;
				if (LCcCnT0 >= LCcCnT1)
				{
					LCcCnT1--;
					do
					{
						if (SBStrUtils.__Global.StringEquals(_LCc._9jc(LCcCnT0)._WKB, LSignatureId))
						{
							_LCc.RemoveAt(LCcCnT0);
						}
						LCcCnT0--;
					}
					while (LCcCnT0 != LCcCnT1);
				}
				LControlBlock.ExtractTimestamps(AIndex, LXAdESProcessor);
				LControlBlock.ExtractRuntimeXAdESInfo(LXAdESProcessor, LSignature);
			}
		}

		/// <summary>
		/// Copies handler properties into the record according to the handler class; invalid
		/// OpenXML and binary handlers are tested first and mark the record ValidityFailure with
		/// their error message.
		/// </summary>
		protected internal void ExtractHandlerInfo(SBOffice.TElOfficeCustomSignatureHandler Handler, SignatureRecord ASignature)
		{
			if (Handler is SBOffice.TElOfficeOpenXMLInvalidSignatureHandler)
			{
				ASignature._hmc = SignatureKindOpenXML;
				ASignature._pXA = ValidityFailure;
				ASignature._RAb = (Handler as SBOffice.TElOfficeOpenXMLInvalidSignatureHandler).ErrorMessage;
			}
			else if (Handler is SBOffice.TElOfficeBinaryInvalidSignatureHandler)
			{
				ASignature._hmc = SignatureKindBinary;
				ASignature._pXA = ValidityFailure;
				ASignature._RAb = (Handler as SBOffice.TElOfficeBinaryInvalidSignatureHandler).ErrorMessage;
			}
			else if (Handler is SBOfficeSecurity.TElOfficeOpenXMLBaseSignatureHandler)
			{
				// The OpenXML base branch covers both plain OpenXML and XPS handlers; the kind is
				// set only for those two subclasses, while time, digest and signed flags are set
				// for any handler of the base class.
				ASignature._jy = (Handler as SBOfficeSecurity.TElOfficeOpenXMLBaseSignatureHandler).SignatureTime.ValueUTC;
				if (Handler is SBOfficeSecurity.TElOfficeOpenXMLSignatureHandler)
				{
					ASignature._hmc = SignatureKindOpenXML;
					ASignature.FSignatureInfoV1.Assign((Handler as SBOfficeSecurity.TElOfficeOpenXMLSignatureHandler).SignatureInfoV1);
				}
				else if (Handler is SBOfficeSecurity.TElOfficeOpenXPSSignatureHandler)
				{
					ASignature._hmc = SignatureKindOpenXPS;
					ASignature._haB = (Handler as SBOfficeSecurity.TElOfficeOpenXPSSignatureHandler).IsSignatureOriginSigned();
				}
				// The digest method is turned into a hash algorithm by the library, then into the
				// record's own value by CrlReasonConverter._zI.
				ASignature._d5A = CrlReasonConverter._zI(SBXMLSec.__Global.DigestMethodToHashAlgorithm((Handler as SBOfficeSecurity.TElOfficeOpenXMLBaseSignatureHandler).DigestMethod));
				ASignature._vub = (Handler as SBOfficeSecurity.TElOfficeOpenXMLBaseSignatureHandler).IsCorePropertiesSigned();
				ASignature._IVb = (Handler as SBOfficeSecurity.TElOfficeOpenXMLBaseSignatureHandler).IsDocumentSigned();
				ASignature._Yfb = (Handler as SBOfficeSecurity.TElOfficeOpenXMLBaseSignatureHandler).SignatureId;
				ASignature._TIb = (Handler as SBOfficeSecurity.TElOfficeOpenXMLBaseSignatureHandler).SignaturePartName;
			}
			else if (Handler is SBOfficeSecurity.TElOfficeBinaryCryptoAPISignatureHandler)
			{
				ASignature._hmc = SignatureKindBinary;
				// Binary CryptoAPI signatures carry sign and expire times but no digest method or
				// signed-part data.
				ASignature._jy = (Handler as SBOfficeSecurity.TElOfficeBinaryCryptoAPISignatureHandler).SignTime;
				ASignature._WOb = (Handler as SBOfficeSecurity.TElOfficeBinaryCryptoAPISignatureHandler).ExpireTime;
			}
			else if (Handler is SBOfficeSecurity.TElOfficeBinaryXMLSignatureHandler)
			{
				ASignature._hmc = SignatureKindBinaryXML;
				ASignature.FSignatureInfoV1.Assign((Handler as SBOfficeSecurity.TElOfficeBinaryXMLSignatureHandler).SignatureInfoV1);
				ASignature._jy = (Handler as SBOfficeSecurity.TElOfficeBinaryXMLSignatureHandler).SignatureTime.ValueUTC;
				ASignature._d5A = CrlReasonConverter._zI(SBXMLSec.__Global.DigestMethodToHashAlgorithm((Handler as SBOfficeSecurity.TElOfficeBinaryXMLSignatureHandler).DigestMethod));
			}
			else if (Handler is SBOfficeSecurity.TElOpenOfficeSignatureHandler)
			{
				ASignature._hmc = SignatureKindOpenOffice;
				ASignature._jy = (Handler as SBOfficeSecurity.TElOpenOfficeSignatureHandler).SignatureTime.ValueUTC;
				ASignature._d5A = CrlReasonConverter._zI(SBXMLSec.__Global.DigestMethodToHashAlgorithm((Handler as SBOfficeSecurity.TElOpenOfficeSignatureHandler).DigestMethod));
				ASignature._IVb = (Handler as SBOfficeSecurity.TElOpenOfficeSignatureHandler).IsDocumentSigned();
				ASignature._Yfb = (Handler as SBOfficeSecurity.TElOpenOfficeSignatureHandler).SignatureId;
			}
		}

		/// <summary>
		/// Validates one signature: collects its certificates, asks the _f1b event whether to
		/// continue and whether to check the chain, runs the handler's Validate, checks XAdES and
		/// the chain when valid, reports through _hVA, and clears _AqB on any non-valid result.
		/// </summary>
		protected internal void ValidateSignature(int AIndex)
		{
			SignedDocumentComponent LControlBlock = this;
			SBOffice.TElOfficeCustomSignatureHandler LSignatureHandler = FDocument[AIndex];
			SignatureRecord LSignatureRecord = ((SignatureCollection)VerifierCollection)._2cb(AIndex);
			// _hec marks the record being validated; ValidateAllSignatures and RevalidateSignature
			// set it back to DefaultState when they finish.
			_hec = LSignatureRecord;
			LSignatureRecord._3OB();
			ResetCurrentSignatures();
			// Selects this signature, bit 262144, so ActiveSignatureList points at its part list
			// while the events run.
			SelectCurrentSignatures(LSignatureRecord._68c, 262144);
			SBCustomCertStorage.TElCustomCertStorage LCertStorage = null;
			SBX509.TElX509Certificate LSigner = null;
			if (LSignatureHandler is SBOfficeSecurity.TElOfficeOpenXMLBaseSignatureHandler)
			{
				SBOfficeSecurity.TElOfficeOpenXMLBaseSignatureHandler LHandler = (LSignatureHandler
					 as SBOfficeSecurity.TElOfficeOpenXMLBaseSignatureHandler);
				// The first embedded certificate serves as a provisional signer until Validate
				// reports the actual signer certificate.
				if (LHandler.Certificates.Count > 0)
				{
					LSigner = LHandler.Certificates[0];
				}
				LCertStorage = LHandler.Certificates;
			}
			else if (LSignatureHandler is SBOfficeSecurity.TElOfficeBinaryCryptoAPISignatureHandler)
			{
				SBOfficeSecurity.TElOfficeBinaryCryptoAPISignatureHandler LHandler = (LSignatureHandler
					 as SBOfficeSecurity.TElOfficeBinaryCryptoAPISignatureHandler);
				if (LHandler.Certificate != null)
				{
					LSigner = LHandler.Certificate;
				}
				LCertStorage = LHandler.IntermediateCertificatesStorage;
			}
			else if (LSignatureHandler is SBOfficeSecurity.TElOfficeBinaryXMLSignatureHandler)
			{
				SBOfficeSecurity.TElOfficeBinaryXMLSignatureHandler LHandler = (LSignatureHandler
					 as SBOfficeSecurity.TElOfficeBinaryXMLSignatureHandler);
				if (LHandler.Certificates.Count > 0)
				{
					LSigner = LHandler.Certificates[0];
				}
				LCertStorage = LHandler.Certificates;
			}
			else if (LSignatureHandler is SBOfficeSecurity.TElOpenOfficeSignatureHandler)
			{
				SBOfficeSecurity.TElOpenOfficeSignatureHandler LHandler = (LSignatureHandler as 
					SBOfficeSecurity.TElOpenOfficeSignatureHandler);
				if (LHandler.Certificates.Count > 0)
				{
					LSigner = LHandler.Certificates[0];
				}
				LCertStorage = LHandler.Certificates;
			}
			else
			{
				// Handler kinds other than the four listed return here with no further change to
				// the record or to _AqB.
				return;
			}
			if (LCertStorage != null)
			{
				// Embedded certificates are registered and merged into the record's _Nc through
				// _CBA.
				LSignatureRecord._Nc = CertificateHelper._CBA(LSignatureRecord._Nc, LControlBlock.RegisterEmbeddedCertificates(LCertStorage), true);
			}
			LControlBlock.SetSignatureSignerCertificate(LSignatureRecord, LSigner);
			// Both flags start true; LContinue and LValidateChain are the arrays the _f1b event
			// can change, and the sixth argument tells it whether _HsA is 0 or more.
			bool LCancel = true;
			bool LVerifyCertificateChain = true;
			bool[] LContinue = ApiHelper._OaC(LCancel);
			bool[] LValidateChain = ApiHelper._OaC(LVerifyCertificateChain);
			_f1b(AIndex, LSignatureRecord._68c, LSignatureRecord._t5B, LSignatureRecord._Yic, 
				LSignatureRecord._SdC, (LSignatureRecord._HsA >= 0), LContinue, LValidateChain);
			LCancel = ApiHelper._QpB(LContinue);
			LVerifyCertificateChain = ApiHelper._QpB(LValidateChain);
			// LCancel holds the value read back from LContinue, so false stops validation: the
			// record gets ValiditySignerNotFound when _HsA is negative, ValidityUnknown otherwise,
			// and _AqB is cleared.
			if (!LCancel)
			{
				if (LSignatureRecord._HsA < 0)
				{
					LSignatureRecord._pXA = ValiditySignerNotFound;
				}
				else
				{
					LSignatureRecord._pXA = ValidityUnknown;
				}
				_AqB = false;
				return;
			}
			// The provisional signer is dropped so the certificate set after validation comes only
			// from the handler's SignerCertificate; if Validate throws before that, null is set.
			LSigner = null;
			LControlBlock._ZIA(0, _gBC + ".BeforeValidateSignature.Signature", LSignatureHandler);
			try
			{
				LControlBlock._KIc();
				if (LSignatureHandler is SBOfficeSecurity.TElOfficeOpenXMLBaseSignatureHandler)
				{
					SBOfficeSecurity.TElOfficeOpenXMLBaseSignatureHandler LOXMLHandler = (LSignatureHandler
						 as SBOfficeSecurity.TElOfficeOpenXMLBaseSignatureHandler);
					LControlBlock.SetupXAdESVerifier((SBXMLAdESIntf.TElXAdESVerifier)LOXMLHandler.XAdESProcessor);
					// Each handler validates against FNativeKnownCertificates, and its result goes
					// through ConvertSignatureValidity into the record's codes.
					LOXMLHandler.CertStorage = FNativeKnownCertificates;
					LSignatureRecord._pXA = SignatureStatusMapper.ConvertSignatureValidity(LOXMLHandler
						.Validate());
					LSigner = LOXMLHandler.SignerCertificate;
					int LCcCnT0 = LOXMLHandler.SignedPartCount - 1;
					int LCcCnT1 = 0;
					if (LCcCnT1 <= LCcCnT0)
					{
						LCcCnT0++;
						do
						{
							// Part statuses are written back by index into the part records built
							// by ExtractSignatureInfo in the same order.
							LSignatureRecord._QZ._oIb(LCcCnT1)._LNA = SignatureStatusMapper.ConvertSignatureValidity(
								LOXMLHandler[LCcCnT1].ValidationStatus);
							LCcCnT1++;
						}
						while (LCcCnT1 != LCcCnT0);
					}
				}
				else if (LSignatureHandler is SBOfficeSecurity.TElOfficeBinaryCryptoAPISignatureHandler)
				{
					SBOfficeSecurity.TElOfficeBinaryCryptoAPISignatureHandler LBinaryCryptoAPIHandler = (LSignatureHandler
						 as SBOfficeSecurity.TElOfficeBinaryCryptoAPISignatureHandler);
					LBinaryCryptoAPIHandler.CertStorage = FNativeKnownCertificates;
					LSignatureRecord._pXA = SignatureStatusMapper.ConvertSignatureValidity(
						LBinaryCryptoAPIHandler.Validate());
					LSigner = LBinaryCryptoAPIHandler.SignerCertificate;
				}
				else if (LSignatureHandler is SBOfficeSecurity.TElOfficeBinaryXMLSignatureHandler)
				{
					SBOfficeSecurity.TElOfficeBinaryXMLSignatureHandler LBinaryXMLHandler = (LSignatureHandler
						 as SBOfficeSecurity.TElOfficeBinaryXMLSignatureHandler);
					LControlBlock.SetupXAdESVerifier((SBXMLAdESIntf.TElXAdESVerifier)LBinaryXMLHandler.XAdESProcessor);
					LBinaryXMLHandler.CertStorage = FNativeKnownCertificates;
					LSignatureRecord._pXA = SignatureStatusMapper.ConvertSignatureValidity(
						LBinaryXMLHandler.Validate());
					LSigner = LBinaryXMLHandler.SignerCertificate;
					int LCcCnT0 = LBinaryXMLHandler.SignedEntryCount - 1;
					int LCcCnT1 = 0;
					if (LCcCnT1 <= LCcCnT0)
					{
						LCcCnT0++;
						do
						{
							LSignatureRecord._QZ._oIb(LCcCnT1)._LNA = SignatureStatusMapper.ConvertSignatureValidity(
								LBinaryXMLHandler[LCcCnT1].ValidationStatus);
							LCcCnT1++;
						}
						while (LCcCnT1 != LCcCnT0);
					}
				}
				else if (LSignatureHandler is SBOfficeSecurity.TElOpenOfficeSignatureHandler)
				{
					SBOfficeSecurity.TElOpenOfficeSignatureHandler LOpenOfficeHandler = (LSignatureHandler
						 as SBOfficeSecurity.TElOpenOfficeSignatureHandler);
					LControlBlock.SetupXAdESVerifier((SBXMLAdESIntf.TElXAdESVerifier)LOpenOfficeHandler.XAdESProcessor);
					LOpenOfficeHandler.CertStorage = FNativeKnownCertificates;
					LSignatureRecord._pXA = SignatureStatusMapper.ConvertSignatureValidity(LOpenOfficeHandler
						.Validate());
					LSigner = LOpenOfficeHandler.SignerCertificate;
					int LCcCnT0 = LOpenOfficeHandler.SignedEntryCount - 1;
					int LCcCnT1 = 0;
					if (LCcCnT1 <= LCcCnT0)
					{
						LCcCnT0++;
						do
						{
							LSignatureRecord._QZ._oIb(LCcCnT1)._LNA = SignatureStatusMapper.ConvertSignatureValidity(
								LOpenOfficeHandler[LCcCnT1].ValidationStatus);
							LCcCnT1++;
						}
						while (LCcCnT1 != LCcCnT0);
					}
				}
			}
			catch (System.Exception)
			{
				LSignatureRecord._pXA = ValidityFailure;
			}
			LControlBlock.SetSignatureSignerCertificate(LSignatureRecord, LSigner);
			SBXMLAdESIntf.TElXAdESVerifier LXAdESProcessor = LControlBlock.GetXAdESVerifier(LSignatureHandler);
			if (LXAdESProcessor != null)
			{
				LControlBlock._ZIA(0, _gBC + ".AfterPrepareVerifier.XAdESVerifier", LXAdESProcessor);
				// For a signature valid so far, a failed preliminary XAdES check (chain and final
				// flags false) downgrades it to ValidityCorrupted when _VnB holds for _X5.
				if (LSignatureRecord._pXA == ValidityValid)
				{
					LControlBlock.ExtractXAdESInfo(LXAdESProcessor, LSignatureRecord);
					if (CertificateHelper._VnB(LSignatureRecord._X5) && !LControlBlock.VerifyXAdES(LXAdESProcessor, 
						AIndex, LSignatureRecord, false, false))
					{
						LSignatureRecord._pXA = ValidityCorrupted;
					}
				}
			}
			else
			{
				// Without an XAdES processor, ExtractXAdESInfo is still called, with a null
				// processor.
				LControlBlock.ExtractXAdESInfo(LXAdESProcessor, LSignatureRecord);
			}
			ResetCurrentSignatures();
			SelectCurrentSignatures(LSignatureRecord._68c, 262144);
			// The _hVA event receives the final validity and can ask, through this flag, for _5Xb
			// to run.
			bool[] LDeleteCertificate = ApiHelper._OaC(false);
			_hVA(AIndex, LSignatureRecord._68c, LSignatureRecord._t5B, LSignatureRecord._Yic, 
				LSignatureRecord._SdC, LSignatureRecord._pXA, LDeleteCertificate);
			if (ApiHelper._QpB(LDeleteCertificate))
			{
				CertificateHelper._5Xb();
			}
			// Only valid signatures get the full check: XAdES verification with the chain flag
			// from the event when _VnB holds for _X5, otherwise chain verification if the event
			// kept that flag true.
			if (LSignatureRecord._pXA == ValidityValid)
			{
				ResetCurrentSignatures();
				SelectCurrentSignatures(LSignatureRecord._68c, 262144);
				if (CertificateHelper._VnB(LSignatureRecord._X5))
				{
					LControlBlock._ZIA(0, _gBC + ".BeforeVerifyXAdES.Signature", LSignatureHandler);
					LControlBlock._ZIA(0, _gBC + ".BeforeVerifyXAdES.XAdESVerifier", LXAdESProcessor);
					LControlBlock._KIc();
					// The try/finally pairs _KIc with _frb even when verification throws.
					try
					{
						LControlBlock.VerifyXAdES(LXAdESProcessor, AIndex, LSignatureRecord, LVerifyCertificateChain, true);
					}
					finally
					{
						LControlBlock._frb();
					}
				}
				else if (LVerifyCertificateChain)
				{
					LControlBlock._KIc();
					try
					{
						LControlBlock.VerifyChain(AIndex, LSignatureRecord, LSigner, LCertStorage);
					}
					finally
					{
						LControlBlock._frb();
					}
				}
			}
			// One invalid signature or a nonzero _Eec clears _AqB, which ValidateAllSignatures
			// set to true.
			if (LSignatureRecord._pXA != ValidityValid || LSignatureRecord._Eec != 0)
			{
				_AqB = false;
			}
		}

		/// <summary>
		/// Validates every signature in index order with a fresh certificate validator attached to
		/// ValidatorRegistry; _AqB starts true and any ValidateSignature call may clear it.
		/// </summary>
		protected internal void ValidateAllSignatures()
		{
			SignedDocumentComponent LControlBlock = this;
			_AqB = true;
			FCertificateValidator = new SBCertValidator.TElX509CertificateValidator();
			try
			{
				ValidatorRegistry.Attach(FCertificateValidator);
				int LCcCnT0 = FDocument.SignatureHandlerCount - 1;
				int LCcCnT1 = 0;
				if (LCcCnT1 <= LCcCnT0)
				{
					LCcCnT0++;
					do
					{
						LControlBlock.ValidateSignature(LCcCnT1);
						LCcCnT1++;
					}
					while (LCcCnT1 != LCcCnT0);
				}
			}
			finally
			{
				_hec = DefaultState;
				ValidatorRegistry.Detach(FCertificateValidator);
				object LObject = (object)FCertificateValidator;
                ApiHelper._UAC(ref LObject);
                FCertificateValidator = (SBCertValidator.TElX509CertificateValidator)LObject;
                ResetCurrentSignatures();
			}
		}

		/// <summary>
		/// Returns a SignatureCollection, the concrete type that the casts of VerifierCollection
		/// and _jH in this class expect.
		/// </summary>
		protected internal override SignatureListBase CreateSignatureList()
		{
			SignatureListBase LVerificationResult = new SignatureCollection();
			return LVerificationResult;
		}

		public int GetDocumentFormat()
		{
			// The format and type are read from FDocument, so they describe the document of the
			// current session.
			int LResult = SignatureStatusMapper.GetDocumentFormat(FDocument);
			return LResult;
		}

		public string GetDocumentType()
		{
			string LResult = SignatureStatusMapper.GetDocumentType(FDocument);
			return LResult;
		}

		public SignatureCollection GetSignatureCollection()
		{
			SignatureCollection LResult = (SignatureCollection)_jH;
			return LResult;
		}

		public SignatureStateList GetActiveSignatureList()
		{
			SignatureStateList LResult = ActiveSignatureList;
			return LResult;
		}

		/// <summary>
		/// Serves the document-specific settings and passes any other name to the base class; with
		/// no matching document open, the defaults are an empty URI and compression level 0.
		/// </summary>
		protected internal override string GetConfigProperty(string AConfigProp)
		{
			string LResult;
			// Names starting with "SignatureLine" go to SignatureStatusMapper together with the
			// open document.
			if (SBStrUtils.__Global.StringStartsWith(AConfigProp, "SignatureLine", true))
			{
				LResult = SignatureStatusMapper.GetSignatureLineConfigProp(FDocument, AConfigProp);
			}
			else if (ApiHelper._8ac(AConfigProp, "SignatureOriginPartURI"))
			{
				if (FDocument != null && FDocument.OpenXMLDocument != null)
				{
					LResult = GetFactory()._rxB(FDocument.OpenXMLDocument.SignatureOriginPartURI);
				}
				else
				{
					LResult = GetFactory()._rxB("");
				}
			}
			else if (ApiHelper._8ac(AConfigProp, "CompressionLevel"))
			{
				// The compression level is read from the first package found: an OpenXML zip
				// package, then an XPS zip package, then an OpenDocument package.
				if (FDocument != null && FDocument.OpenXMLDocument != null && (FDocument.OpenXMLDocument.Package is SBOfficePackage.TElOfficeZipPackage))
				{
					LResult = GetFactory()._tIB((FDocument.OpenXMLDocument.Package as SBOfficePackage.TElOfficeZipPackage).CompressionLevel);
				}
				else if (FDocument != null && FDocument.OpenXPSDocument != null && (FDocument.OpenXPSDocument.Package is SBOfficePackage.TElOfficeZipPackage))
				{
					LResult = GetFactory()._tIB((FDocument.OpenXPSDocument.Package as SBOfficePackage.TElOfficeZipPackage).CompressionLevel);
				}
				else if (FDocument != null && FDocument.OpenDocument != null && FDocument.OpenDocument.Package != null)
				{
					LResult = GetFactory()._tIB((FDocument.OpenDocument.Package).CompressionLevel);
				}
				else
				{
					LResult = GetFactory()._tIB(0);
				}
			}
			else
			{
				LResult = base.GetConfigProperty(AConfigProp);
			}
			return LResult;
		}

		/// <summary>
		/// Mirrors GetConfigProperty for SignatureOriginPartURI and CompressionLevel, but when no
		/// matching document is open the value is not stored anywhere; SignatureLine names have no
		/// branch here and go to the base class.
		/// </summary>
		protected internal override void SetConfigProperty(string AConfigProp, string AConfigValue)
		{
			if (ApiHelper._8ac(AConfigProp, "SignatureOriginPartURI"))
			{
				if (FDocument != null && FDocument.OpenXMLDocument != null)
				{
					FDocument.OpenXMLDocument.SignatureOriginPartURI = GetFactory()._B8(AConfigValue);
				}
			}
			else if (ApiHelper._8ac(AConfigProp, "CompressionLevel"))
			{
				if (FDocument != null && FDocument.OpenXMLDocument != null && (FDocument.OpenXMLDocument.Package is SBOfficePackage.TElOfficeZipPackage))
				{
					(FDocument.OpenXMLDocument.Package as SBOfficePackage.TElOfficeZipPackage).CompressionLevel = GetFactory()._5HB(AConfigValue);
				}
				else if (FDocument != null && FDocument.OpenXPSDocument != null && (FDocument.OpenXPSDocument.Package is SBOfficePackage.TElOfficeZipPackage))
				{
					(FDocument.OpenXPSDocument.Package as SBOfficePackage.TElOfficeZipPackage).CompressionLevel = GetFactory()._5HB(AConfigValue);
				}
				else if (FDocument != null && FDocument.OpenDocument != null && FDocument.OpenDocument.Package != null)
				{
					FDocument.OpenDocument.Package.CompressionLevel = GetFactory()._5HB(AConfigValue);
				}
			}
			else
			{
				base.SetConfigProperty(AConfigProp, AConfigValue);
			}
		}

		/// <summary>
		/// The base reset runs first, then ResetState releases the document and stream and clears
		/// the session fields.
		/// </summary>
		protected internal override void ResetComponent()
		{
			SignedDocumentComponent LControlBlock = this;
			base.ResetComponent();
			LControlBlock.ResetState();
		}

		/// <summary>
		/// Also points ActiveSignatureList back at the root list, so no per-signature part list
		/// stays selected.
		/// </summary>
		protected internal override void ResetCurrentSignatures()
		{
			base.ResetCurrentSignatures();
			ActiveSignatureList = RootSignatureList;
		}

		protected internal override void SelectCurrentSignatures(string ASignatureID, int ACriteria)
		{
			base.SelectCurrentSignatures(ASignatureID, ACriteria);
			// Acts only when bit 262144 is set: ACriteria 262144 gives 262144 & 262144 = 262144 >
			// 0, while ACriteria 0 leaves ActiveSignatureList unchanged.
			if ((ACriteria & 262144) > 0)
			{
				if (ApiHelper._IbB(ASignatureID))
				{
					ActiveSignatureList = RootSignatureList;
				}
				else
				{
					// The ID passes through _yxB before the lookup; a known ID selects that
					// record's part list, DefaultState's _Ybb selects the root list, and any other
					// ID goes to _Dhb.
					string LSignatureID = CertificateHelper._yxB(ASignatureID);
					int idx = VerifierCollection._boc(LSignatureID);
					if (idx >= 0)
					{
						SignatureRecord LSignature = ((SignatureCollection)VerifierCollection)._2cb(idx);
						ActiveSignatureList = LSignature._QZ;
					}
					else if (SBStrUtils.__Global.StringEquals(LSignatureID, DefaultState._Ybb))
					{
						ActiveSignatureList = RootSignatureList;
					}
					else
					{
						CertificateHelper._Dhb();
					}
				}
			}
		}

		/// <summary>
		/// The root list is created before ResetState runs, because ResetState calls
		/// RootSignatureList.Clear().
		/// </summary>
		public SignedDocumentComponent(object AOwner, object ASwitch) : base(AOwner, ASwitch)
		{
			SignedDocumentComponent LControlBlock = this;
			FDocument = null;
			RootSignatureList = new SignatureStateList();
			ActiveSignatureList = RootSignatureList;
			DocumentStream = null;
			OwnsDocumentStream = false;
			LControlBlock.ResetState();
			SBOfficeSecurity.__Global.Initialize();
		}

		/// <summary>
		/// Releases the document and the root list and clears the active-list reference before the
		/// base class releases its own resources.
		/// </summary>
		public override void ReleaseResources()
		{
			object LObject = (object)FDocument;
            ApiHelper._UAC(ref LObject);
            FDocument = (SBOffice.TElOfficeDocument)LObject;
			ActiveSignatureList = null;
			LObject = (object)RootSignatureList;
            ApiHelper._UAC(ref LObject);
            RootSignatureList = (SignatureStateList)LObject;
            base.ReleaseResources();
		}

		public static void RegisterSelf()
		{
			RegisterComponent(SignedDocumentComponent.SignedDocumentComponentFactory.Instance);
		}

		public static void UnregisterSelf()
		{
			UnregisterComponent(SignedDocumentComponent.SignedDocumentComponentFactory.Instance);
		}

		/// <summary>
		/// Revalidates one signature by ID in a read-only session: BeginSession loads signatures at
		/// first open, the ID is looked up and range-checked against the handler count, then
		/// ValidateSignature runs.
		/// </summary>
		[OperationAttribute("Revalidate")]
		public void RevalidateSignature(string ASignatureID)
		{
			SignedDocumentComponent LControlBlock = this;
			try
			{
				_zYc = ApiHelper._4Ic();
				ResetCurrentSignatures();
				// BeginSession is outside the inner try, so a failed open never reaches
				// EndSession, matching the counter left unchanged on failure.
				LControlBlock.BeginSession(false);
				try
				{
					int idx = VerifierCollection._boc(CertificateHelper._yxB(ASignatureID));
					if (idx < 0)
					{
						// An unknown ID gets _Dhb first; the range check below also covers a
						// negative index.
						CertificateHelper._Dhb();
					}
					if (idx < 0 || idx >= FDocument.SignatureHandlerCount)
					{
						ApiHelper._Iqc("Failed to load signature data");
					}
					LControlBlock.ValidateSignature(idx);
				}
				finally
				{
					_hec = DefaultState;
					LControlBlock.EndSession(false);
				}
			}
			catch (AbortException)
			{
				throw;
			}
			catch (System.Exception LException_)
			{
				ErrorHandler2._ylb(LException_, "Operation failed");
			}
		}

		[OptionNameAttribute("OfficeDocumentFormat")]
		public int OfficeDocumentFormat
		{
			get
			{
				SignedDocumentComponent LControlBlock = this;
				return LControlBlock.GetDocumentFormat();
			}
		}

		public string DocumentType
		{
			get
			{
				SignedDocumentComponent LControlBlock = this;
				return LControlBlock.GetDocumentType();
			}
		}

		public SignatureCollection SignatureCollection
		{
			get
			{
				SignedDocumentComponent LControlBlock = this;
				return LControlBlock.GetSignatureCollection();
			}
		}

		public SignatureStateList ActiveSignatures
		{
			get
			{
				SignedDocumentComponent LControlBlock = this;
				return LControlBlock.GetActiveSignatureList();
			}
		}

		public override Components.ComponentDescriptor GetFactory()
		{
			return SignedDocumentComponent.SignedDocumentComponentFactory.Instance;
		}

		/// <summary>
		/// Casts the descriptor to ComponentFactoryBase, so a descriptor of any other type throws
		/// InvalidCastException before _MK is reached.
		/// </summary>
		public static void RegisterComponent(Components.ComponentDescriptor ADescriptor)
		{
			((ComponentBase2.ComponentFactoryBase)ADescriptor)._MK._18c();
		}

		public static void UnregisterComponent(Components.ComponentDescriptor ADescriptor)
		{
			((ComponentBase2.ComponentFactoryBase)ADescriptor)._MK._bWc();
		}

		/// <summary>
		/// Factory for this component; the static constructor creates the single Instance, and the
		/// protected constructor keeps other code from making more outside derived types.
		/// </summary>
		public class SignedDocumentComponentFactory : ComponentBase2.ComponentFactoryBase
		{
			public static readonly SignedDocumentComponent.SignedDocumentComponentFactory Instance;

			protected internal SignedDocumentComponentFactory() : base()
			{
			}

			static SignedDocumentComponentFactory()
			{
				Instance = new SignedDocumentComponent.SignedDocumentComponentFactory();
			}

			public override Type GetComponentType()
			{
				return typeof(SignedDocumentComponent);
			}

			public override object CreateComponent(object AOwner, object ASwitch)
			{
				return new SignedDocumentComponent(AOwner, ASwitch);
			}

			public override void RegisterHandle()
			{
				SignedDocumentComponent.RegisterComponent(this);
			}

			public override void UnregisterHandle()
			{
				SignedDocumentComponent.UnregisterComponent(this);
			}
		}
	}
}
