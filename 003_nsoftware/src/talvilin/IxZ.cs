/*
 * Opens an Office document through TElOfficeDocument, either read-only or as an editable private
 * copy, and loads one Ixs record per signature handler into epb, including its signed parts, so
 * the signatures can be inspected and validated. OpenDocument and CloseDocument keep a nesting
 * count: only the first open builds the document (OpenForEdit or OpenForRead, then LoadSignatures,
 * FireDocumentLoaded and optionally ValidateSignatures), and only the last close tears it down
 * through CloseEdited or CloseReadOnly. FlushDocument lets a nested holder save and reload the
 * document without closing it. officeDocument, workStream, ownsWorkStream, openCount and editMode
 * are the state all of these paths share. Dw and LF choose which signed-part list eO returns.
 */
using System;
using System.IO;
using SBCustomCertStorage;
using SBOffice;
using SBOfficePackage;
using SBOfficeSecurity;
using SBX509;

namespace talvilin;
/// <summary>
/// Overrides the base hooks ak, Dk, I, aO, LF, Dw and av. The nested hM class reports this type and
/// creates instances of it.
/// </summary>
public class IxZ : IIO
{
	/// <summary>
	/// Non-null between a successful OpenForEdit or OpenForRead and the matching close. Every
	/// release path passes it through Ol.f and assigns the result back.
	/// </summary>
	protected SBOffice.TElOfficeDocument officeDocument;

	/// <summary>
	/// The stream the document is opened from. In edit mode it is a private copy of the input, held
	/// in memory or in a temp file. In read mode it is built from elz, is ely itself, or stays null
	/// when the input is a path.
	/// </summary>
	protected Stream workStream;

	/// <summary>
	/// Only when this is true do the close paths pass workStream through Ol.f, so a caller's ely
	/// stream is never released here.
	/// </summary>
	protected bool ownsWorkStream;

	/// <summary>
	/// Set only by GenerateTempFileName. FinalizeOutput deletes the file it names.
	/// </summary>
	protected string tempFileName;

	/// <summary>
	/// Nesting depth of OpenDocument calls. Only a call made at 0 opens the document, and only a
	/// drop back to 0 closes it.
	/// </summary>
	protected int openCount;

	/// <summary>
	/// Fixed by the OpenDocument call that actually opens the document. Nested calls cannot turn a
	/// read-only open into an edit.
	/// </summary>
	protected bool editMode;

	/// <summary>
	/// Signed-part list used when no particular signature is selected. It is cleared by Reset and
	/// by LoadSignatures.
	/// </summary>
	protected Ixg defaultSignedParts;

	/// <summary>
	/// The list that eO returns. It is either defaultSignedParts or the gfz list of the signature
	/// chosen through Dw.
	/// </summary>
	protected Ixg currentSignedParts;

	/// <summary>
	/// Returns every document field to its unopened state. The constructor and aO call it.
	/// workStream is passed to Ol.f only when owned, but the reference is cleared either way.
	/// </summary>
	private void Reset()
	{
		object instance;
		if (officeDocument != null)
		{
			instance = officeDocument;
			Ol.f(ref instance);
			officeDocument = (TElOfficeDocument)instance;
		}
		if (ownsWorkStream)
		{
			instance = workStream;
			Ol.f(ref instance);
			workStream = (Stream)instance;
		}
		workStream = null;
		ownsWorkStream = false;
		tempFileName = "";
		openCount = 0;
		editMode = false;
		// defaultSignedParts must already exist here, which is why the constructor creates it
		// before calling Reset.
		defaultSignedParts.Clear();
	}

	/// <summary>
	/// Extension point: an override that sets cancel[0] to true makes FireDocumentLoaded call Ol.C
	/// with code 1048582.
	/// </summary>
	protected virtual void DoDocumentLoaded(bool[] cancel)
	{
	}

	protected void FireDocumentLoaded()
	{
		DS("DocumentLoaded", "");
		bool cancel = false;
		// The flag travels as a bool array so that DoDocumentLoaded can write back through it.
		bool[] cancelRef = Ol.Ia(cancel);
		DoDocumentLoaded(cancelRef);
		cancel = Ol.IC(cancelRef);
		if (cancel)
		{
			Ol.C(1048582, "Cancelled by the user");
		}
	}

	/// <summary>
	/// Builds a name inside the emd directory from the base name of elx, with its extension
	/// replaced, or from temp.tmp when Ol.h(elx) holds. The name is re-derived with an
	/// Ol.ID(counter) suffix for counter 1, 2 and so on until File.Exists reports no such file. It
	/// only picks the name; the callers create the file.
	/// </summary>
	protected void GenerateTempFileName()
	{
		string baseName;
		if (!Ol.h(elx))
		{
			baseName = SBStrUtils.__Global.SBExtractFileName(elx);
		}
		else
		{
			baseName = "temp.tmp";
		}
		tempFileName = SBStrUtils.__Global.PathConcatenate(emd, SBStrUtils.__Global.ReplaceExt(baseName, "tmp"));
		int counter = 0;
		while (true)
		{
			if (!File.Exists(tempFileName))
			{
				break;
			}
			counter++;
			tempFileName = SBStrUtils.__Global.PathConcatenate(emd, SBStrUtils.__Global.ReplaceExt(baseName, "tmp" + Ol.ID(counter)));
		}
	}

	/// <summary>
	/// With save true, yW.K receives the still-open work stream together with ema, emb and emd, and
	/// its result goes to emc. Only after that is the owned stream released and the temp file
	/// deleted, so the output is taken from the stream before it goes away.
	/// </summary>
	protected void FinalizeOutput(bool save)
	{
		if (save)
		{
			emc = yW.K(workStream, ema, emb, emd);
		}
		if (ownsWorkStream)
		{
			object stream = workStream;
			Ol.f(ref stream);
			workStream = (Stream)stream;
		}
		workStream = null;
		ownsWorkStream = false;
		// tempFileName is not cleared here, so Reset and OpenForEdit reset it themselves.
		if (!Ol.h(tempFileName))
		{
			File.Delete(tempFileName);
		}
	}

	/// <summary>
	/// Checks the input and output selections, then opens the document from a writable copy. With
	/// elx and Ol.h(emd), the copy is a MemoryStream filled from yW.K(elx); with elx and emd, elx
	/// is copied to a temp file. With neither elx nor ely, the stream comes from yW.i(elz). With
	/// ely, the copy is a MemoryStream when Ol.h(emd) holds and a temp file otherwise. workStream
	/// is owned in every case.
	/// </summary>
	protected void OpenForEdit()
	{
		// openCount is 0 whenever OpenDocument calls this; the check catches any other caller.
		if (openCount > 0)
		{
			Ol.C(1048579, "Invalid component state");
		}
		bool noInput;
		// noInput is true only when Ol.h(elx) holds, ely is null, and elz is null or empty. For
		// example, elz = new byte[0] with nothing else set counts as no input.
		if (Ol.h(elx) ? (ely == null) : false)
		{
			byte[] inputBytes = elz;
			int inputLength;
			if (inputBytes != null)
			{
				inputLength = inputBytes.Length;
			}
			else
			{
				inputLength = 0;
			}
			noInput = inputLength == 0;
		}
		else
		{
			noInput = false;
		}
		if (noInput)
		{
			Ol.C(1048578, "Neither input filename nor an input stream have been provided");
		}
		if (!Ol.h(elx) && ely != null)
		{
			Ol.C(1048578, "Either input filename or input stream should be specified, but not both");
		}
		if (!Ol.h(elx) && !File.Exists(elx))
		{
			Ol.C(24117249, "The input file does not exist");
		}
		// Output selections are checked again in CloseEdited when saving.
		if (!Ol.h(ema) && emb != null)
		{
			Ol.C(1048578, "Either output filename or output stream should be specified, but not both");
		}
		tempFileName = "";
		Stream inputStream;
		object instance;
		Exception error;
		if (!Ol.h(elx))
		{
			if (Ol.h(emd))
			{
				inputStream = yW.K(elx);
				try
				{
					workStream = new MemoryStream();
					ownsWorkStream = true;
					SBStreams.__Global.CopyStream(inputStream, workStream, 0L, SBStreams.__Global.StreamSize(inputStream), false);
					// Rewinds the copy so that Open reads it from the start.
					SBStreams.__Global.SetStreamPosition(workStream, 0L);
				}
				finally
				{
					// The source stream from yW.K(elx) is released whether or not the copy
					// succeeded; only the MemoryStream copy is kept.
					instance = inputStream;
					Ol.f(ref instance);
					inputStream = (Stream)instance;
				}
			}
			else
			{
				try
				{
					GenerateTempFileName();
					File.Copy(elx, tempFileName, overwrite: true);
				}
				catch (Exception ex)
				{
					error = ex;
					yW.i(error, "Failed to create a temporary file");
				}
				workStream = yW.V(tempFileName);
				ownsWorkStream = true;
			}
		}
		else if (ely == null)
		{
			workStream = yW.i(elz);
			ownsWorkStream = true;
		}
		else if (Ol.h(emd))
		{
			workStream = new MemoryStream();
			ownsWorkStream = true;
			SBStreams.__Global.CopyStream(ely, workStream, 0L, SBStreams.__Global.StreamSize(ely), true);
			SBStreams.__Global.SetStreamPosition(workStream, 0L);
		}
		else
		{
			try
			{
				GenerateTempFileName();
			}
			catch (Exception ex)
			{
				error = ex;
				yW.i(error, "Failed to create a temporary file");
			}
			workStream = yW.h(tempFileName);
			ownsWorkStream = true;
			SBStreams.__Global.CopyStream(ely, workStream, 0L, SBStreams.__Global.StreamSize(ely), true);
			SBStreams.__Global.SetStreamPosition(workStream, 0L);
		}
		// If Open fails, the document is released and FinalizeOutput(false) drops the work stream
		// and deletes any temp file without producing output.
		officeDocument = new TElOfficeDocument();
		try
		{
			officeDocument.Open(workStream);
			M(0, elw + ".AfterOpenDocument.OfficeDocument", officeDocument);
		}
		catch (Exception ex)
		{
			error = ex;
			instance = officeDocument;
			Ol.f(ref instance);
			officeDocument = (TElOfficeDocument)instance;
			FinalizeOutput(false);
			yW.i(error, "Failed to load the Office file");
		}
	}

	/// <summary>
	/// Runs the same input checks as OpenForEdit but no output checks and no copying. elx is opened
	/// directly by path, elz is wrapped by yW.i and owned, and ely is used as is and not owned.
	/// </summary>
	protected void OpenForRead()
	{
		if (openCount > 0)
		{
			Ol.C(1048579, "Invalid component state");
		}
		bool noInput;
		if (Ol.h(elx) ? (ely == null) : false)
		{
			byte[] inputBytes = elz;
			int inputLength;
			if (inputBytes != null)
			{
				inputLength = inputBytes.Length;
			}
			else
			{
				inputLength = 0;
			}
			noInput = inputLength == 0;
		}
		else
		{
			noInput = false;
		}
		if (noInput)
		{
			Ol.C(1048578, "Neither input filename nor an input stream have been provided");
		}
		if (!Ol.h(elx) && ely != null)
		{
			Ol.C(1048578, "Either input filename or input stream should be specified, but not both");
		}
		if (!Ol.h(elx) && !File.Exists(elx))
		{
			Ol.C(24117249, "The input file does not exist");
		}
		officeDocument = new TElOfficeDocument();
		try
		{
			if (!Ol.h(elx))
			{
				officeDocument.Open(elx, true);
				// The path branch leaves workStream null, so the close paths have no stream to
				// release.
				return;
			}
			if (ely == null)
			{
				workStream = yW.i(elz);
				ownsWorkStream = true;
			}
			else
			{
				workStream = ely;
				ownsWorkStream = false;
			}
			officeDocument.Open(workStream, false, true);
		}
		catch (Exception ex)
		{
			// On failure only the document and an owned stream are released; a caller's ely is
			// left open.
			object instance = officeDocument;
			Ol.f(ref instance);
			officeDocument = (TElOfficeDocument)instance;
			if (ownsWorkStream)
			{
				instance = workStream;
				Ol.f(ref instance);
				workStream = (Stream)instance;
			}
			workStream = null;
			ownsWorkStream = false;
			yW.i(ex, "Failed to load the Office file");
		}
	}

	/// <summary>
	/// Close runs first. If it throws, save is forced to false so that the finally block finalizes
	/// without output. The output-conflict and edit-mode checks sit inside the try, so the document
	/// is released and FinalizeOutput runs whatever happens above.
	/// </summary>
	protected void CloseEdited(bool save)
	{
		if (openCount > 0)
		{
			Ol.C(1048579, "Invalid component state");
		}
		try
		{
			try
			{
				officeDocument.Close();
			}
			catch (Exception ex)
			{
				save = false;
				yW.i(ex, "Failed to save the file");
			}
			// Means save && !Ol.h(ema) && emb != null.
			if ((save && !Ol.h(ema)) ? (emb != null) : false)
			{
				Ol.C(1048578, "Either output filename or output stream should be specified, but not both");
			}
			if (save ? !editMode : false)
			{
				Ol.C(1048579, "The component is not in edit mode");
			}
		}
		finally
		{
			object instance = officeDocument;
			Ol.f(ref instance);
			officeDocument = (TElOfficeDocument)instance;
			FinalizeOutput(save);
		}
	}

	/// <summary>
	/// Never produces output: it closes the document, then releases it and any owned stream.
	/// </summary>
	protected void CloseReadOnly()
	{
		if (openCount > 0)
		{
			Ol.C(1048579, "Invalid component state");
		}
		try
		{
			officeDocument.Close();
		}
		finally
		{
			object instance = officeDocument;
			Ol.f(ref instance);
			officeDocument = (TElOfficeDocument)instance;
			if (ownsWorkStream)
			{
				instance = workStream;
				Ol.f(ref instance);
				workStream = (Stream)instance;
			}
			workStream = null;
			ownsWorkStream = false;
		}
	}

	/// <summary>
	/// Reference-counted open. Example: OpenDocument(false) twice opens read-only once and leaves
	/// openCount at 2. A later OpenDocument(true) reaches Ol.C with 1048579, while an edit open
	/// followed by a read open is accepted. Signatures are validated only when eou is true and epb
	/// holds at least one entry.
	/// </summary>
	protected void OpenDocument(bool forEdit)
	{
		if (openCount == 0)
		{
			editMode = forEdit;
			if (forEdit)
			{
				OpenForEdit();
			}
			else
			{
				OpenForRead();
			}
			try
			{
				LoadSignatures();
				FireDocumentLoaded();
				if (eou ? (epb.get_Count() > 0) : false)
				{
					ValidateSignatures();
				}
			}
			catch (Os)
			{
				// A failure after opening closes without saving and swallows any close error. Os
				// is rethrown unchanged, and other exceptions go to yW.i. openCount is only
				// incremented once this block finishes.
				try { if (editMode) CloseEdited(false); else CloseReadOnly(); } catch (Exception) { }
				throw;
			}
			catch (Exception ex)
			{
				try { if (editMode) CloseEdited(false); else CloseReadOnly(); } catch (Exception) { }
				yW.i(ex, "Failed to load the file");
			}
		}
		else if (!editMode && forEdit)
		{
			Ol.C(1048579, "The component is not in edit mode");
		}
		openCount++;
	}

	/// <summary>
	/// Closes only on the drop to 0. The clamp handles extra calls: with openCount already 0, the
	/// decrement gives -1, nothing is closed, and the counter is reset to 0.
	/// </summary>
	protected void CloseDocument(bool save)
	{
		openCount--;
		if (openCount == 0)
		{
			if (editMode)
			{
				CloseEdited(save);
			}
			else
			{
				CloseReadOnly();
			}
		}
		if (openCount < 0)
		{
			openCount = 0;
		}
	}

	/// <summary>
	/// The last holder's call behaves like CloseDocument, except that in read mode a save request
	/// hits the edit-mode check after the document has been closed. For a nested holder in edit
	/// mode, or one asking to save, the document is closed into workStream, reopened from position
	/// 0 and its signatures reloaded. Example: with openCount 2 and editMode true,
	/// FlushDocument(true) leaves openCount 1 and a freshly reopened document.
	/// </summary>
	protected void FlushDocument(bool save)
	{
		openCount--;
		if (openCount == 0)
		{
			if (editMode)
			{
				CloseEdited(save);
			}
			else
			{
				CloseReadOnly();
				if (save ? !editMode : false)
				{
					Ol.C(1048579, "The component is not in edit mode");
				}
			}
		}
		else if (openCount > 0 && (editMode || save))
		{
			if (save ? !editMode : false)
			{
				Ol.C(1048579, "The component is not in edit mode");
			}
			Exception error;
			object instance;
			try
			{
				officeDocument.Close();
			}
			catch (Exception ex)
			{
				error = ex;
				// A failed save zeroes openCount and releases everything without output, because
				// no holder can use the document any longer.
				openCount = 0;
				instance = officeDocument;
				Ol.f(ref instance);
				officeDocument = (TElOfficeDocument)instance;
				FinalizeOutput(false);
				yW.i(error, "Failed to save the file");
			}
			try
			{
				// Close has moved the stream position, so it is rewound before the reopen.
				workStream.Position = 0L;
				officeDocument.Open(workStream);
				M(0, elw + ".AfterOpenDocument.OfficeDocument", officeDocument);
			}
			catch (Exception ex)
			{
				error = ex;
				openCount = 0;
				instance = officeDocument;
				Ol.f(ref instance);
				officeDocument = (TElOfficeDocument)instance;
				FinalizeOutput(false);
				yW.i(error, "Failed to load the Office file");
			}
			// Signatures are reloaded but not revalidated, unlike in OpenDocument.
			try
			{
				LoadSignatures();
				FireDocumentLoaded();
			}
			catch (Os)
			{
				throw;
			}
			catch (Exception ex)
			{
				error = ex;
				yW.i(error, "Failed to load the file");
			}
		}
		if (openCount < 0)
		{
			openCount = 0;
		}
	}

	/// <summary>
	/// Calls UpdateSignature on the three XML-based handler kinds. Any other handler, including
	/// TElOfficeBinaryCryptoAPISignatureHandler, is left untouched.
	/// </summary>
	protected void UpdateHandlerSignature(TElOfficeCustomSignatureHandler handler)
	{
		if (handler is TElOfficeOpenXMLBaseSignatureHandler)
		{
			TElOfficeOpenXMLBaseSignatureHandler openXmlHandler = handler as TElOfficeOpenXMLBaseSignatureHandler;
			openXmlHandler.UpdateSignature();
		}
		else if (handler is TElOfficeBinaryXMLSignatureHandler)
		{
			TElOfficeBinaryXMLSignatureHandler binaryXmlHandler = handler as TElOfficeBinaryXMLSignatureHandler;
			binaryXmlHandler.UpdateSignature();
		}
		else if (handler is TElOpenOfficeSignatureHandler)
		{
			TElOpenOfficeSignatureHandler openOfficeHandler = handler as TElOpenOfficeSignatureHandler;
			openOfficeHandler.UpdateSignature();
		}
	}

	/// <summary>
	/// Returns the handler's Verifier for the three XML-based kinds and null for every other
	/// handler.
	/// </summary>
	protected SBXMLSig.TElXMLVerifier GetXMLVerifier(TElOfficeCustomSignatureHandler handler)
	{
		if (handler is TElOfficeOpenXMLBaseSignatureHandler)
		{
			TElOfficeOpenXMLBaseSignatureHandler openXmlHandler = handler as TElOfficeOpenXMLBaseSignatureHandler;
			return openXmlHandler.Verifier;
		}
		if (handler is TElOfficeBinaryXMLSignatureHandler)
		{
			TElOfficeBinaryXMLSignatureHandler binaryXmlHandler = handler as TElOfficeBinaryXMLSignatureHandler;
			return binaryXmlHandler.Verifier;
		}
		if (handler is TElOpenOfficeSignatureHandler)
		{
			TElOpenOfficeSignatureHandler openOfficeHandler = handler as TElOpenOfficeSignatureHandler;
			return openOfficeHandler.Verifier;
		}
		return null;
	}

	/// <summary>
	/// Uses a direct cast, so an XAdESProcessor of another type raises InvalidCastException instead
	/// of giving null.
	/// </summary>
	protected SBXMLAdESIntf.TElXAdESVerifier GetXAdESVerifier(TElOfficeCustomSignatureHandler handler)
	{
		if (handler is TElOfficeOpenXMLBaseSignatureHandler)
		{
			TElOfficeOpenXMLBaseSignatureHandler openXmlHandler = handler as TElOfficeOpenXMLBaseSignatureHandler;
			return (SBXMLAdESIntf.TElXAdESVerifier)openXmlHandler.XAdESProcessor;
		}
		if (handler is TElOfficeBinaryXMLSignatureHandler)
		{
			TElOfficeBinaryXMLSignatureHandler binaryXmlHandler = handler as TElOfficeBinaryXMLSignatureHandler;
			return (SBXMLAdESIntf.TElXAdESVerifier)binaryXmlHandler.XAdESProcessor;
		}
		if (handler is TElOpenOfficeSignatureHandler)
		{
			TElOpenOfficeSignatureHandler openOfficeHandler = handler as TElOpenOfficeSignatureHandler;
			return (SBXMLAdESIntf.TElXAdESVerifier)openOfficeHandler.XAdESProcessor;
		}
		return null;
	}

	/// <summary>
	/// Appends a new Ixs to epb before filling it. Because LoadSignatures clears epb and loads in
	/// ascending order, the entry's position matches the handler index that ValidateSignature and
	/// RefreshSignature use with P(index). The verifier hooks run before FillSignatureInfo, and the
	/// signed parts are then copied into info.gfz according to the handler kind.
	/// </summary>
	protected void LoadSignature(int index)
	{
		if (index < 0 || index >= officeDocument.SignatureHandlerCount)
		{
			Ol.j("Index out of bounds");
		}
		TElOfficeCustomSignatureHandler handler = officeDocument[index];
		Ixs info = new Ixs();
		epb.f(info);
		info.epj = this;
		SBXMLSig.TElXMLVerifier xmlVerifier = GetXMLVerifier(handler);
		if (yW.Oi(xmlVerifier))
		{
			i(xmlVerifier, info);
		}
		SBXMLAdESIntf.TElXAdESVerifier xadesVerifier = GetXAdESVerifier(handler);
		if (yW.Oi(xadesVerifier))
		{
			A(xadesVerifier);
			d(xadesVerifier, info);
			B(xadesVerifier, info);
			l(index, xadesVerifier);
		}
		FillSignatureInfo(handler, info);
		if (handler is TElOfficeOpenXMLBaseSignatureHandler)
		{
			TElOfficeOpenXMLBaseSignatureHandler openXmlHandler = handler as TElOfficeOpenXMLBaseSignatureHandler;
			int last = openXmlHandler.SignedPartCount - 1;
			for (int i = 0; i <= last; i++)
			{
				IxO part = new IxO();
				try
				{
					// If a part fails to load, it is passed through Ol.f and the exception
					// rethrown, so a half-built part is never added to gfz.
					part.K(openXmlHandler[i]);
				}
				catch (Exception)
				{
					object instance = part;
					Ol.f(ref instance);
					part = (IxO)instance;
					throw;
				}
				info.gfz.f(part);
			}
		}
		else if (handler is TElOfficeBinaryXMLSignatureHandler)
		{
			TElOfficeBinaryXMLSignatureHandler binaryXmlHandler = handler as TElOfficeBinaryXMLSignatureHandler;
			int last = binaryXmlHandler.SignedEntryCount - 1;
			for (int i = 0; i <= last; i++)
			{
				IxO part = new IxO();
				try
				{
					part.B(binaryXmlHandler[i]);
				}
				catch (Exception)
				{
					object instance = part;
					Ol.f(ref instance);
					part = (IxO)instance;
					throw;
				}
				info.gfz.f(part);
			}
		}
		else
		{
			if (!(handler is TElOpenOfficeSignatureHandler))
			{
				// Other handler kinds, such as CryptoAPI or invalid handlers, get no signed-part
				// entries.
				return;
			}
			TElOpenOfficeSignatureHandler openOfficeHandler = handler as TElOpenOfficeSignatureHandler;
			int last = openOfficeHandler.SignedEntryCount - 1;
			for (int i = 0; i <= last; i++)
			{
				IxO part = new IxO();
				try
				{
					part.h(openOfficeHandler[i]);
				}
				catch (Exception)
				{
					object instance = part;
					Ol.f(ref instance);
					part = (IxO)instance;
					throw;
				}
				info.gfz.f(part);
			}
		}
	}

	/// <summary>
	/// Clears every per-document collection before loading, so reloading after FlushDocument does
	/// not duplicate entries.
	/// </summary>
	protected void LoadSignatures()
	{
		LF();
		emt.Clear();
		emw.Clear();
		emz.Clear();
		epb.Clear();
		epf = epe;
		epg.Clear();
		defaultSignedParts.Clear();
		int last = officeDocument.SignatureHandlerCount - 1;
		for (int i = 0; i <= last; i++)
		{
			LoadSignature(i);
		}
		// Cleared after loading. ValidateSignatures sets eot to true before validating, and
		// ValidateSignature clears it again on any failure.
		eot = false;
		DS("SignaturesLoaded", "");
	}

	/// <summary>
	/// Re-reads the XAdES data of one signature without reloading the others. epg is scanned
	/// backwards so that RemoveAt does not skip the entry after each one removed. Entries whose
	/// Iv() equals the signature's eI() are dropped before l and j run again.
	/// </summary>
	protected void RefreshSignature(int index)
	{
		if (index < 0 || index >= officeDocument.SignatureHandlerCount)
		{
			Ol.j("Index out of bounds");
		}
		TElOfficeCustomSignatureHandler handler = officeDocument[index];
		SBXMLAdESIntf.TElXAdESVerifier xadesVerifier = GetXAdESVerifier(handler);
		if (yW.Oi(xadesVerifier))
		{
			Ixs info = ep().P(index);
			d(xadesVerifier, info);
			B(xadesVerifier, info);
			string signatureId = info.eI();
			for (int i = epg.get_Count() - 1; i >= 0; i--)
			{
				if (SBStrUtils.__Global.StringEquals(epg.P(i).Iv(), signatureId))
				{
					epg.RemoveAt(i);
				}
			}
			l(index, xadesVerifier);
			j(xadesVerifier, info);
		}
	}

	/// <summary>
	/// The type tests run in order and the first match wins, so the two invalid-handler kinds are
	/// handled before the general TElOfficeOpenXMLBaseSignatureHandler branch. An invalid Open XML
	/// handler gets the same P code, 3, as a valid one, and an invalid binary handler gets 1, like
	/// CryptoAPI; both get epn 4, the value ValidateSignature assigns when Validate throws.
	/// </summary>
	protected void FillSignatureInfo(TElOfficeCustomSignatureHandler handler, Ixs info)
	{
		if (handler is TElOfficeOpenXMLInvalidSignatureHandler)
		{
			info.P = 3;
			info.epn = 4;
			info.epo = (handler as TElOfficeOpenXMLInvalidSignatureHandler).ErrorMessage;
		}
		else if (handler is TElOfficeBinaryInvalidSignatureHandler)
		{
			info.P = 1;
			info.epn = 4;
			info.epo = (handler as TElOfficeBinaryInvalidSignatureHandler).ErrorMessage;
		}
		else if (handler is TElOfficeOpenXMLBaseSignatureHandler)
		{
			// Inside the Open XML branch, P is set only for the XML and XPS subtypes; any other
			// subtype keeps its previous P.
			info.epp = (handler as TElOfficeOpenXMLBaseSignatureHandler).SignatureTime.ValueUTC;
			if (handler is TElOfficeOpenXMLSignatureHandler)
			{
				info.P = 3;
				info.gfy.Assign((handler as TElOfficeOpenXMLSignatureHandler).SignatureInfoV1);
			}
			else if (handler is TElOfficeOpenXPSSignatureHandler)
			{
				info.P = 4;
				info.e = (handler as TElOfficeOpenXPSSignatureHandler).IsSignatureOriginSigned();
			}
			((gl)info).D = IIh.BX(SBXMLSec.__Global.DigestMethodToHashAlgorithm((handler as TElOfficeOpenXMLBaseSignatureHandler).DigestMethod));
			info.p = (handler as TElOfficeOpenXMLBaseSignatureHandler).IsCorePropertiesSigned();
			info.O = (handler as TElOfficeOpenXMLBaseSignatureHandler).IsDocumentSigned();
			info.N = (handler as TElOfficeOpenXMLBaseSignatureHandler).SignatureId;
			info.D = (handler as TElOfficeOpenXMLBaseSignatureHandler).SignaturePartName;
		}
		else if (handler is TElOfficeBinaryCryptoAPISignatureHandler)
		{
			info.P = 1;
			info.epp = (handler as TElOfficeBinaryCryptoAPISignatureHandler).SignTime;
			info.gfx = (handler as TElOfficeBinaryCryptoAPISignatureHandler).ExpireTime;
		}
		else if (handler is TElOfficeBinaryXMLSignatureHandler)
		{
			info.P = 2;
			info.gfy.Assign((handler as TElOfficeBinaryXMLSignatureHandler).SignatureInfoV1);
			info.epp = (handler as TElOfficeBinaryXMLSignatureHandler).SignatureTime.ValueUTC;
			((gl)info).D = IIh.BX(SBXMLSec.__Global.DigestMethodToHashAlgorithm((handler as TElOfficeBinaryXMLSignatureHandler).DigestMethod));
		}
		else if (handler is TElOpenOfficeSignatureHandler)
		{
			info.P = 5;
			info.epp = (handler as TElOpenOfficeSignatureHandler).SignatureTime.ValueUTC;
			((gl)info).D = IIh.BX(SBXMLSec.__Global.DigestMethodToHashAlgorithm((handler as TElOpenOfficeSignatureHandler).DigestMethod));
			info.O = (handler as TElOpenOfficeSignatureHandler).IsDocumentSigned();
			info.N = (handler as TElOpenOfficeSignatureHandler).SignatureId;
		}
	}

	/// <summary>
	/// Has no bounds check of its own: ValidateSignatures loops over 0 to count - 1, and C checks
	/// the index first. The steps are: select the info as epf, collect the handler's certificates,
	/// pass them through the base.N hook, validate with emq as the certificate store, run the XAdES
	/// checks, report through L, then check the chain.
	/// </summary>
	protected void ValidateSignature(int index)
	{
		TElOfficeCustomSignatureHandler handler = officeDocument[index];
		Ixs info = ((Ixy)epb).P(index);
		epf = info;
		info.eR();
		LF();
		Dw(info.eI(), 262144);
		TElX509Certificate certificate = null;
		TElCustomCertStorage certificates;
		if (handler is TElOfficeOpenXMLBaseSignatureHandler)
		{
			TElOfficeOpenXMLBaseSignatureHandler openXmlHandler = handler as TElOfficeOpenXMLBaseSignatureHandler;
			if (openXmlHandler.Certificates.Count > 0)
			{
				// The first certificate stands in for the signer until Validate supplies
				// SignerCertificate.
				certificate = openXmlHandler.Certificates[0];
			}
			certificates = openXmlHandler.Certificates;
		}
		else if (handler is TElOfficeBinaryCryptoAPISignatureHandler)
		{
			TElOfficeBinaryCryptoAPISignatureHandler cryptoApiHandler = handler as TElOfficeBinaryCryptoAPISignatureHandler;
			if (yW.Oi(cryptoApiHandler.Certificate))
			{
				certificate = cryptoApiHandler.Certificate;
			}
			certificates = cryptoApiHandler.IntermediateCertificatesStorage;
		}
		else if (handler is TElOfficeBinaryXMLSignatureHandler)
		{
			TElOfficeBinaryXMLSignatureHandler binaryXmlHandler = handler as TElOfficeBinaryXMLSignatureHandler;
			if (binaryXmlHandler.Certificates.Count > 0)
			{
				certificate = binaryXmlHandler.Certificates[0];
			}
			certificates = binaryXmlHandler.Certificates;
		}
		else
		{
			if (!(handler is TElOpenOfficeSignatureHandler))
			{
				// Handler kinds other than the four listed return here, before any validation.
				return;
			}
			TElOpenOfficeSignatureHandler openOfficeHandler = handler as TElOpenOfficeSignatureHandler;
			if (openOfficeHandler.Certificates.Count > 0)
			{
				certificate = openOfficeHandler.Certificates[0];
			}
			certificates = openOfficeHandler.Certificates;
		}
		if (yW.Oi(certificates))
		{
			info.eqa = gs.K(info.eqa, II(certificates), true);
		}
		W(info, certificate);
		bool validateSignature = true;
		bool validateChain = true;
		bool[] validateSignatureRef = Ol.Ia(validateSignature);
		bool[] validateChainRef = Ol.Ia(validateChain);
		// Both flags start true, and base.N may clear either one through its array. If signature
		// validation is skipped, epn becomes 3 when (gl)info.N is negative and 1 otherwise.
		base.N(index, info.eI(), info.eW(), info.eD(), info.et(), ((gl)info).N >= 0, validateSignatureRef, validateChainRef);
		validateSignature = Ol.IC(validateSignatureRef);
		validateChain = Ol.IC(validateChainRef);
		if (!validateSignature)
		{
			if (((gl)info).N < 0)
			{
				info.epn = 3;
			}
			else
			{
				info.epn = 1;
			}
			eot = false;
			return;
		}
		// Cleared so that the second W call receives the signer certificate from Validate, or null
		// when Validate throws.
		certificate = null;
		M(0, elw + ".BeforeValidateSignature.Signature", handler);
		try
		{
			((gW)this).f();
			if (handler is TElOfficeOpenXMLBaseSignatureHandler)
			{
				TElOfficeOpenXMLBaseSignatureHandler openXmlHandler = handler as TElOfficeOpenXMLBaseSignatureHandler;
				f((SBXMLAdESIntf.TElXAdESVerifier)openXmlHandler.XAdESProcessor);
				openXmlHandler.CertStorage = emq;
				SBOfficeSecurity.TSBOfficeOpenXMLSignatureValidationStatus openXmlStatus = openXmlHandler.Validate();
				info.epn = Ikx.f(openXmlStatus);
				certificate = openXmlHandler.SignerCertificate;
				int last = openXmlHandler.SignedPartCount - 1;
				for (int i = 0; i <= last; i++)
				{
					info.gfz.P(i).ggf = Ikx.s(openXmlHandler[i].ValidationStatus);
				}
			}
			else if (handler is TElOfficeBinaryCryptoAPISignatureHandler)
			{
				TElOfficeBinaryCryptoAPISignatureHandler cryptoApiHandler = handler as TElOfficeBinaryCryptoAPISignatureHandler;
				cryptoApiHandler.CertStorage = emq;
				SBOfficeSecurity.TSBOfficeBinarySignatureValidationStatus binaryStatus = cryptoApiHandler.Validate();
				info.epn = Ikx.T(binaryStatus);
				certificate = cryptoApiHandler.SignerCertificate;
			}
			else if (handler is TElOfficeBinaryXMLSignatureHandler)
			{
				TElOfficeBinaryXMLSignatureHandler binaryXmlHandler = handler as TElOfficeBinaryXMLSignatureHandler;
				f((SBXMLAdESIntf.TElXAdESVerifier)binaryXmlHandler.XAdESProcessor);
				binaryXmlHandler.CertStorage = emq;
				SBOfficeSecurity.TSBOfficeBinarySignatureValidationStatus binaryStatus = binaryXmlHandler.Validate();
				info.epn = Ikx.T(binaryStatus);
				certificate = binaryXmlHandler.SignerCertificate;
				int last = binaryXmlHandler.SignedEntryCount - 1;
				for (int i = 0; i <= last; i++)
				{
					info.gfz.P(i).ggf = Ikx.q(binaryXmlHandler[i].ValidationStatus);
				}
			}
			else if (handler is TElOpenOfficeSignatureHandler)
			{
				TElOpenOfficeSignatureHandler openOfficeHandler = handler as TElOpenOfficeSignatureHandler;
				f((SBXMLAdESIntf.TElXAdESVerifier)openOfficeHandler.XAdESProcessor);
				openOfficeHandler.CertStorage = emq;
				SBOfficeSecurity.TSBOpenOfficeSignatureValidationStatus openOfficeStatus = openOfficeHandler.Validate();
				info.epn = Ikx.Y(openOfficeStatus);
				certificate = openOfficeHandler.SignerCertificate;
				int last = openOfficeHandler.SignedEntryCount - 1;
				for (int i = 0; i <= last; i++)
				{
					info.gfz.P(i).ggf = Ikx.C(openOfficeHandler[i].ValidationStatus);
				}
			}
		}
		catch (Exception)
		{
			// Any exception during validation leaves epn at 4, and processing continues.
			info.epn = 4;
		}
		W(info, certificate);
		SBXMLAdESIntf.TElXAdESVerifier xadesVerifier = GetXAdESVerifier(handler);
		if (yW.Oi(xadesVerifier))
		{
			M(0, elw + ".AfterPrepareVerifier.XAdESVerifier", xadesVerifier);
			// The XAdES check runs only after core validation passed; its failure turns epn 0 into
			// 2.
			if (info.epn == 0)
			{
				d(xadesVerifier, info);
				if (gs.f(info.m) ? !T(xadesVerifier, index, info, false, false) : false)
				{
					info.epn = 2;
				}
			}
		}
		else
		{
			d(xadesVerifier, info);
		}
		LF();
		Dw(info.eI(), 262144);
		bool[] stopRef = Ol.Ia(false);
		L(index, info.eI(), info.eW(), info.eD(), info.et(), info.epn, stopRef);
		// L may set the flag in stopRef; when it does, gs.d() is called.
		if (Ol.IC(stopRef))
		{
			gs.d();
		}
		// Chain checking is reached only when epn is still 0. It goes through the XAdES path when
		// gs.f(info.m) holds, and otherwise through y, but only if validateChain is still true.
		if (info.epn == 0)
		{
			LF();
			Dw(info.eI(), 262144);
			if (gs.f(info.m))
			{
				M(0, elw + ".BeforeVerifyXAdES.Signature", handler);
				M(0, elw + ".BeforeVerifyXAdES.XAdESVerifier", xadesVerifier);
				((gW)this).f();
				try
				{
					T(xadesVerifier, index, info, validateChain, true);
				}
				finally
				{
					((gW)this).U();
				}
			}
			else if (validateChain)
			{
				((gW)this).f();
				try
				{
					y(index, info, certificate, certificates);
				}
				finally
				{
					((gW)this).U();
				}
			}
		}
		// A non-zero epn or info.I clears eot, so eot stays true only if every signature passed.
		if (info.epn != 0 || info.I != 0)
		{
			eot = false;
		}
	}

	/// <summary>
	/// Creates a fresh fdu for this run and registers it with eoe. The finally block unregisters
	/// and releases it and restores epf even when a validation throws.
	/// </summary>
	protected void ValidateSignatures()
	{
		eot = true;
		fdu = new SBCertValidator.TElX509CertificateValidator();
		try
		{
			eoe.j(fdu);
			int last = officeDocument.SignatureHandlerCount - 1;
			for (int i = 0; i <= last; i++)
			{
				ValidateSignature(i);
			}
			return;
		}
		finally
		{
			epf = epe;
			eoe.P(fdu);
			object instance = fdu;
			Ol.f(ref instance);
			fdu = (SBCertValidator.TElX509CertificateValidator)instance;
			LF();
		}
	}

	/// <summary>
	/// Ixy is the collection type that epb and epd are later cast to.
	/// </summary>
	protected override gg ak()
	{
		return new Ixy();
	}

	public int x()
	{
		return Ikx.A(officeDocument);
	}

	public string j()
	{
		return Ikx.U(officeDocument);
	}

	public Ixy Z()
	{
		return (Ixy)epd;
	}

	public Ixg eO()
	{
		return currentSignedParts;
	}

	/// <summary>
	/// Names starting with SignatureLine go to Ikx.B. SignatureOriginPartURI is read only from an
	/// Open XML document, and an empty value is returned otherwise. CompressionLevel is taken from
	/// the first zip package found: Open XML, then XPS, then the OpenDocument package. It falls
	/// back to 0, for example when no document is open.
	/// </summary>
	protected override string Dk(string name)
	{
		if (SBStrUtils.__Global.StringStartsWith(name, "SignatureLine", true))
		{
			return Ikx.B(officeDocument, name);
		}
		if (Ol.E(name, "SignatureOriginPartURI"))
		{
			if (yW.Oi(officeDocument) ? yW.Oi(officeDocument.OpenXMLDocument) : false)
			{
				return am().aX(officeDocument.OpenXMLDocument.SignatureOriginPartURI);
			}
			return am().aX("");
		}
		if (Ol.E(name, "CompressionLevel"))
		{
			if ((yW.Oi(officeDocument) ? yW.Oi(officeDocument.OpenXMLDocument) : false) && officeDocument.OpenXMLDocument.Package is TElOfficeZipPackage)
			{
				return am().aX((long)((TElOfficeZipPackage)officeDocument.OpenXMLDocument.Package).CompressionLevel);
			}
			if ((yW.Oi(officeDocument) ? yW.Oi(officeDocument.OpenXPSDocument) : false) && officeDocument.OpenXPSDocument.Package is TElOfficeZipPackage)
			{
				return am().aX((long)((TElOfficeZipPackage)officeDocument.OpenXPSDocument.Package).CompressionLevel);
			}
			if ((yW.Oi(officeDocument) ? yW.Oi(officeDocument.OpenDocument) : false) && yW.Oi(officeDocument.OpenDocument.Package))
			{
				return am().aX((long)officeDocument.OpenDocument.Package.CompressionLevel);
			}
			return am().aX(0L);
		}
		return base.Dk(name);
	}

	/// <summary>
	/// Mirrors Dk for the two writable names. If no matching document or package is open, the value
	/// is silently ignored. SignatureLine names are not intercepted here and go to base.I.
	/// </summary>
	protected override void I(string name, string value)
	{
		if (Ol.E(name, "SignatureOriginPartURI"))
		{
			if (yW.Oi(officeDocument) ? yW.Oi(officeDocument.OpenXMLDocument) : false)
			{
				officeDocument.OpenXMLDocument.SignatureOriginPartURI = am().aJ(value);
			}
		}
		else if (Ol.E(name, "CompressionLevel"))
		{
			if ((yW.Oi(officeDocument) ? yW.Oi(officeDocument.OpenXMLDocument) : false) && officeDocument.OpenXMLDocument.Package is TElOfficeZipPackage)
			{
				((TElOfficeZipPackage)officeDocument.OpenXMLDocument.Package).CompressionLevel = am().aF(value);
			}
			else if ((yW.Oi(officeDocument) ? yW.Oi(officeDocument.OpenXPSDocument) : false) && officeDocument.OpenXPSDocument.Package is TElOfficeZipPackage)
			{
				((TElOfficeZipPackage)officeDocument.OpenXPSDocument.Package).CompressionLevel = am().aF(value);
			}
			else if (!(yW.Oi(officeDocument) ? yW.Oi(officeDocument.OpenDocument) : false) ? false : yW.Oi(officeDocument.OpenDocument.Package))
			{
				officeDocument.OpenDocument.Package.CompressionLevel = am().aF(value);
			}
		}
		else
		{
			base.I(name, value);
		}
	}

	protected override void aO()
	{
		base.aO();
		Reset();
	}

	/// <summary>
	/// After the base reset, the signature selection returns to defaultSignedParts.
	/// </summary>
	protected override void LF()
	{
		base.LF();
		currentSignedParts = defaultSignedParts;
	}

	/// <summary>
	/// Reacts only when flags contains bit 0x40000, the 262144 that ValidateSignature passes.
	/// Example: Dw(info.eI(), 262144) maps the name through gs.j, finds the signature in epb and
	/// points currentSignedParts at its gfz. An unknown id that equals epe's epk selects the
	/// default list; any other unknown id reaches gs.A().
	/// </summary>
	protected override void Dw(string name, int flags)
	{
		base.Dw(name, flags);
		if ((flags & 0x40000) <= 0)
		{
			return;
		}
		if (Ol.h(name))
		{
			currentSignedParts = defaultSignedParts;
			return;
		}
		string signatureId = gs.j(name);
		int index = epb.q(signatureId);
		if (index < 0)
		{
			if (SBStrUtils.__Global.StringEquals(signatureId, ((Ixs)epe).epk))
			{
				currentSignedParts = defaultSignedParts;
			}
			else
			{
				gs.A();
			}
		}
		else
		{
			Ixs info = ((Ixy)epb).P(index);
			currentSignedParts = info.gfz;
		}
	}

	public IxZ(object owner, object context)
		: base(owner, context)
	{
		officeDocument = null;
		// Must be created before Reset runs, because Reset clears this list.
		defaultSignedParts = new Ixg();
		currentSignedParts = defaultSignedParts;
		workStream = null;
		ownsWorkStream = false;
		Reset();
		SBOfficeSecurity.__Global.Initialize();
	}

	/// <summary>
	/// Releases the document and the default list and nulls currentSignedParts before base.av.
	/// </summary>
	public override void av()
	{
		object instance = officeDocument;
		Ol.f(ref instance);
		officeDocument = (TElOfficeDocument)instance;
		currentSignedParts = null;
		instance = defaultSignedParts;
		Ol.f(ref instance);
		defaultSignedParts = (Ixg)instance;
		base.av();
	}

	/// <summary>
	/// Opens read-only, which only increments openCount if the document is already open, then looks
	/// up the signature id. An unknown id reaches gs.A(), and an index still out of range reaches
	/// Ol.j. The finally block restores epf and closes without saving. Os propagates unchanged, and
	/// other exceptions go to yW.i.
	/// </summary>
	[Ov("Revalidate")]
	public void C(string signatureId)
	{
		try
		{
			emc = Ol.V();
			LF();
			OpenDocument(false);
			try
			{
				int index = epb.q(gs.j(signatureId));
				if (index < 0)
				{
					gs.A();
				}
				if (index < 0 || index >= officeDocument.SignatureHandlerCount)
				{
					Ol.j("Failed to load signature data");
				}
				ValidateSignature(index);
			}
			finally
			{
				epf = epe;
				CloseDocument(false);
			}
		}
		catch (Os)
		{
			throw;
		}
		catch (Exception ex)
		{
			yW.i(ex, "Operation failed");
		}
	}

	[OE("OfficeDocumentFormat")]
	public int N => x();

	public Ixy ep()
	{
		return Z();
	}

	public override Of.BM am()
	{
		return hM.P;
	}

	/// <summary>
	/// P is the single instance, created in the static constructor and returned by am. y constructs
	/// an IxZ for the given owner and context.
	/// </summary>
	public class hM : Bz
	{
		internal static readonly hM P;

		public hM()
		{
		}

		public override Type az()
		{
			return typeof(IxZ);
		}

		static hM()
		{
			P = new hM();
		}

		public override object y(object owner, object context)
		{
			return new IxZ(owner, context);
		}

		public override void LN()
		{
			base.LN();
		}

		public override void LD()
		{
			base.LD();
		}
	}
}
