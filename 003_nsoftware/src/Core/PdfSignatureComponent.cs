/*
 * Loads a PDF document from a file path, a byte array or a caller-supplied stream, unlocks it with
 * a password or a decryption certificate through listener callbacks, and then inspects and
 * validates its signatures and timestamps. OpenInputStream picks the source, DecryptIfNeeded and
 * ResolveDecryptionKey unlock the document, LoadSignatures fills the signature, certificate, CRL
 * and OCSP collections, and ValidateSignature or ValidateAllSignatures check each signature, its
 * timestamps and its chain, then grade its PAdES level. State is shared through fields:
 * FPDFDocument, an owned-or-borrowed input stream, document-level DSS index arrays, and
 * certificate and CRL stores that earlier validations fill for later ones. Listener events can
 * switch off individual checks or cancel by throwing, and ResetState or DisposeManaged release
 * everything.
 */
using System;
using System.IO;
using SBBaseClasses;
using SBCertValidator;
using SBCMS;
using SBCRL;
using SBCRLEx;
using SBCRLStorage;
using SBCustomCertStorage;
using SBOCSPClient;
using PAdES;
using Pdf;
using SBPDFSecurity;
using SBPKCS7Utils;
using SBStringList;
using SBTSPClient;
using SBX509;
using SBX509Ex;
using SBX509Ext;


namespace Core
{
	
	/// <summary>
	/// Abstract base for PDF signature inspection. Derived components open the document, and this
	/// class supplies decryption, signature loading, validation and level grading on top of the
	/// ValidationSession collections.
	/// </summary>
	public abstract class PdfSignatureComponent : ValidationSession
	{
		
		/// <summary>
		/// Passes a typed field through an object-typed ref so the one DisposeAndNull helper serves
		/// every reference type; the helper's result is then cast back and stored in the caller's
		/// field.
		/// </summary>
		private static void Release<T>(ref T item) where T : class
		{
			object boxed = item;
			ValueUtilities.DisposeAndNull(ref boxed);
			item = (T) boxed;
		}
		
		/// <summary>
		/// Releases everything this component owns. The input stream is disposed only when
		/// ownsInputStream is set, because a stream supplied by the caller stays the caller's to
		/// close; either way the reference is dropped. Temporary files are deleted from disk before
		/// their name list is released, since the list is needed to find them.
		/// </summary>
		public override void DisposeManaged()
		{
			Release(ref decryptionCertificate);
			Release(ref FDecryptionCertStorage);
			Release(ref FExtractedCerts);
			Release(ref FExtractedCrls);
			Release(ref FPDFDocument);
			Release(ref encryptionState);
			Release(ref attachments);
			Release(ref pageInfos);
			// A borrowed CertificateStream must not be closed here.
			if (ownsInputStream)
			{
				Release(ref inputStream);
			}
			inputStream = null;
			ownsInputStream = false;
			// The files named in FTempFiles were created by CreateOutputStream and must be removed
			// while the list still exists.
			PdfOptionHelper.DeleteTemporaryFiles(FTempFiles);
			Release(ref FTempFiles);
			base.DisposeManaged();
		}
		
		/// <summary>
		/// Registers the shared ComponentDescriptor instance; UnregisterDefaults is its
		/// counterpart.
		/// </summary>
		public static void RegisterDefaults()
		{
			RegisterComponent(ComponentDescriptor.Instance59);
		}
		
		public static void UnregisterDefaults()
		{
			UnregisterComponent(ComponentDescriptor.Instance59);
		}
		
		/// <summary>
		/// The converter argument is not read; the call always goes to Open2 on the
		/// ValidationSessionFactory's Instance3.
		/// </summary>
		public static void RegisterComponent(ComponentBase.ValueConverter converter)
		{
			ValidationSession.ValidationSessionFactory.Instance3.Open2();
		}
		
		public static void UnregisterComponent(ComponentBase.ValueConverter converter)
		{
			ValidationSession.ValidationSessionFactory.Instance3.Close2();
		}
		
		/// <summary>
		/// Returns the attachment content as bytes by calling SaveAttachment with no file name and
		/// no stream, so the data comes back in the result instead of being written out.
		/// </summary>
		public byte[] LoadAttachmentBytes(int index)
		{
			byte[] data = SaveAttachment(index, "", null);
			return data;
		}
		
		/// <summary>
		/// Writes the attachment to the named file; the returned byte array is discarded.
		/// </summary>
		public void SaveAttachmentToFile(int index, string fileName)
		{
			SaveAttachment(index, fileName, null);
		}
		
		/// <summary>
		/// Writes the attachment into the caller's stream; the stream is not closed here.
		/// </summary>
		public void SaveAttachmentToStream(int index, Stream stream)
		{
			SaveAttachment(index, "", stream);
		}
		
		/// <summary>
		/// Re-runs validation for one signature chosen by label, using a fresh validator attached
		/// for the duration of the call.
		/// </summary>
		[MethodInfoAttribute("Revalidate")]
		public void RevalidateSignature(string label)
		{
			// Requires a loaded document; otherwise it throws with the "not opened" message.
			if (StreamUtils.IsNotNull(FPDFDocument) == false)
			{
				ValueUtilities.ThrowWithCode(1048579, "The document is not opened");
			}
			// The label is converted to a sequence name before lookup, so callers pass the label
			// as shown to them, not the internal name.
			int index = NewSignatures.IndexOfName(TspHelpers.ToSequenceName(label));
			// An unknown label raises the invalid-label error; the bounds check after it also
			// throws for a negative index.
			if (index < 0)
			{
				TspHelpers.RaiseInvalidEntityLabel();
			}
			if (index < 0 || index >= NewSignatures.Count)
			{
				ValueUtilities.ThrowWithCode(1048577, "Index out of bounds");
			}
			// A new validator per call keeps known certificates and revocation data from previous
			// validations out of this one.
			FValidator = new TElX509CertificateValidator();
			try
			{
				ChainValidator.Attach(FValidator);
				ValidateSignature(index, FValidator);
				// A failed revalidation clears ClientAuthRequestedFlag, which otherwise keeps
				// whatever value earlier validation left in it.
				if (NewSignatures.GetEntry(index).SignatureValidity != 0)
				{
					ClientAuthRequestedFlag = false;
				}
			}
			finally
			{
				// Detach and release run even when validation throws, so the chain validator never
				// keeps a reference to a disposed validator.
				ChainValidator.Detach(FValidator);
				Release(ref FValidator);
			}
		}
		
		/// <summary>
		/// Returns the component to its just-constructed state: drops the document and encryption
		/// info, closes an owned input stream, restores every option to its default and empties the
		/// attachment, page, extracted-store and DSS index collections. The constructor relies on
		/// this to set the defaults.
		/// </summary>
		internal void ResetState()
		{
			Release(ref encryptionState);
			// A fresh encryption info object is created because GetEncryptionState and the config
			// getters read it without a null check.
			encryptionState = new PdfEncryptionInfo();
			
			Release(ref FPDFDocument);
			FPDFDocument = null;
			if (ownsInputStream)
			{
				Release(ref inputStream);
			}
			inputStream = null;
			ownsInputStream = false;
			documentFlags = 0;
			validateOnLoad = false;
			autoDecrypt = false;
			enableOldSignatures = false;
			// "auto" is the mode in which ApplyReassembleMode leaves the document's
			// PromptReassemble setting untouched.
			reassembleMode = "auto";
			preferLegacyLevels = false;
			ignoreTimestampChainValidity = false;
			autoUpdatePdfUaTagging = false;
			autoUpdatePdfUaTaggingOverride = false;
			password = "";
			Release(ref FDecryptionCertStorage);
			Release(ref decryptionCertificate);
			attachments.Clear();
			pageInfos.Clear();
			FExtractedCerts.Clear();
			FExtractedCrls.Clear();
			// The three DSS index arrays shrink to length zero, so ContainsAllRequired and
			// ApplyInfoTypes see no document-level entries until LoadSignatures runs again.
			certificateIndexes = ValueUtilities.ResizeInts(certificateIndexes, 0);
			crlIndexes = ValueUtilities.ResizeInts(crlIndexes, 0);
			ocspIndexes = ValueUtilities.ResizeInts(ocspIndexes, 0);
			PdfOptionHelper.DeleteTemporaryFiles(FTempFiles);
		}
		
		/// <summary>
		/// Opens the document source from one of three inputs: the file path in ServerUrl, the
		/// caller's CertificateStream, or the bytes in RawCertificate. Exactly one of path or
		/// stream may be given; bytes are used only when neither is set. ownsInputStream records
		/// whether this class must close the result.
		/// </summary>
		protected internal void OpenInputStream()
		{
			// All three inputs empty: there is nothing to read. A zero-length RawCertificate
			// counts as empty.
			if (ValueUtilities.IsNullOrEmptyString(ServerUrl) == true && CertificateStream == null && (RawCertificate == null || (RawCertificate).Length == 0))
			{
				ValueUtilities.ThrowWithCode(1048578, "Neither input filename nor an input stream have been provided");
			}
			if (ValueUtilities.IsNullOrEmptyString(ServerUrl) == false && CertificateStream != null)
			{
				ValueUtilities.ThrowWithCode(1048578, "Either input filename or input stream should be specified, but not both");
			}
			// Checks file existence up front so a missing file fails with its own error code
			// rather than inside the stream open.
			if (ValueUtilities.IsNullOrEmptyString(ServerUrl) == false && System.IO.File.Exists(ServerUrl) == false)
			{
				ValueUtilities.ThrowWithCode(26214401, "The input file does not exist");
			}
			if (ValueUtilities.IsNullOrEmptyString(ServerUrl) == false)
			{
				inputStream = StreamUtils.OpenReadStream(ServerUrl);
				ownsInputStream = true;
			}
			else if (CertificateStream == null)
			{
				// The byte array is wrapped in a memory stream that this class owns and later
				// disposes.
				inputStream = StreamUtils.CreateMemoryStream(RawCertificate);
				ownsInputStream = true;
			}
			else
			{
				// The caller's stream is borrowed, so ownsInputStream stays false and
				// CloseInputStream only drops the reference.
				inputStream = CertificateStream;
				ownsInputStream = false;
			}
		}
		
		/// <summary>
		/// Ends use of the input stream; it is disposed only when this class opened it. Safe to
		/// call repeatedly, since the second call finds the flag cleared.
		/// </summary>
		protected internal void CloseInputStream()
		{
			if (ownsInputStream)
			{
				Release(ref inputStream);
			}
			inputStream = null;
			ownsInputStream = false;
		}
		
		/// <summary>
		/// When refreshTemp is set, first hands the input stream, with ProxyHost, InputStream2 and
		/// TempDirectory, to StreamUtils.SaveStreamData and stores the result in SigningData; then
		/// closes the input the same way CloseInputStream does. The save must come first because it
		/// reads from the stream that is closed next.
		/// </summary>
		protected internal void SaveOutput(bool refreshTemp)
		{
			if (refreshTemp)
			{
				SigningData = StreamUtils.SaveStreamData(inputStream, ProxyHost, InputStream2, TempDirectory);
			}
			if (ownsInputStream)
			{
				Release(ref inputStream);
			}
			inputStream = null;
			ownsInputStream = false;
		}
		
		/// <summary>
		/// Rebuilds the page and attachment lists from the loaded document; does nothing when no
		/// document is loaded. Both lists are cleared first so a reload never duplicates entries.
		/// </summary>
		protected internal void LoadPagesAndAttachments()
		{
			if (FPDFDocument == null)
			{
				return ;
			}
			pageInfos.Clear();
			{
				// The do-while form runs only when the count is at least one: with zero pages,
				// lastPage is -1 and the guard skips the loop.
				int lastPage = FPDFDocument.PageInfoCount - 1, page = 0;
				if (page <= lastPage)
				{
					do 
					{
						PDFPageInfo pageInfo = new PDFPageInfo();
						pageInfo.Import(FPDFDocument[page]);
						pageInfos.AppendReference(pageInfo);
						page++;
					}
					while (page != lastPage + 1);
				}
			}
			attachments.Clear();
			{
				// Same pattern for attachments; each is converted into a ProtectedItem record by
				// RegisterAttachment.
				int lastAttachment = FPDFDocument.AttachedFileCount - 1, attachment = 0;
				if (attachment <= lastAttachment)
				{
					do 
					{
						RegisterAttachment(FPDFDocument.get_AttachedFiles(attachment));
						attachment++;
					}
					while (attachment != lastAttachment + 1);
				}
			}
		}
		
		/// <summary>
		/// Fires the notification first, then the DocumentLoaded event. The cancel flag travels as
		/// a one-element bool array so the listener can write back to it; if the listener sets it,
		/// loading stops with an exception.
		/// </summary>
		protected internal void RaiseDocumentLoaded()
		{
			NotifyNotification("DocumentLoaded", "");
			bool cancelled = false;
			bool[] cancel = ValueUtilities.PackBool(cancelled);
			NotifyDocumentLoaded(cancel);
			cancelled = ValueUtilities.UnpackBool(cancel);
			if (cancelled)
			{
				ValueUtilities.ThrowWithCode(1048582, "Cancelled by the user");
			}
		}
		
		/// <summary>
		/// Chooses where decrypted output goes: a memory stream when no TempDirectory is set,
		/// otherwise a new file under TempDirectory. The file name is recorded in FTempFiles so
		/// ResetState and DisposeManaged delete it later. streamToClose is set true in both
		/// branches because both streams are created here.
		/// </summary>
		protected internal void CreateOutputStream(object docInputStream, ref Stream decryptedStream, ref bool streamToClose)
		{
			if (ValueUtilities.IsNullOrEmptyString(TempDirectory))
			{
				decryptedStream = new MemoryStream();
				streamToClose = true;
			}
			else
			{
				string fN = PdfOptionHelper.GenerateTempFilePath(TempDirectory);
				FTempFiles.Add(fN);
				decryptedStream = StreamUtils.CreateReadWriteStream(fN);
				streamToClose = true;
			}
		}
		
		/// <summary>
		/// Refreshes the stored encryption description and then runs the password or certificate
		/// negotiation against the current document.
		/// </summary>
		protected internal void ReloadEncryption(object inputStream)
		{
			UpdateEncryptionInfo();
			ResolveDecryptionKey();
		}
		
		/// <summary>
		/// Forwards the DocumentLoaded event to the listener; with no listener the cancel array
		/// keeps its initial value.
		/// </summary>
		protected internal void NotifyDocumentLoaded(bool[] Cancel)
		{
			if (Listener != null)
			{
				(Listener as IDocumentEncryptionEvents).FireDocumentLoaded(Cancel);
			}
		}
		
		/// <summary>
		/// Forwards the Encrypted event. For password documents the certificate details are empty;
		/// for public-key documents they describe the first recipient. BadPassword tells the
		/// listener whether the current password or certificate failed, and the listener may change
		/// Password or DecryptionCertificate before returning.
		/// </summary>
		protected internal void NotifyEncrypted(bool IsPasswordProtected, string IssuerAndSerialNumberStr, byte[] IssuerAndSerialNumber, byte[] SubjectKeyIdentifier, bool BadPassword, bool[] Cancel)
		{
			if (Listener != null)
			{
				(Listener as IDocumentEncryptionEvents).FireEncrypted(IsPasswordProtected, IssuerAndSerialNumberStr, IssuerAndSerialNumber, SubjectKeyIdentifier, BadPassword, Cancel);
			}
		}
		
		/// <summary>
		/// Supplies the key material the document's security handler needs. For password encryption
		/// it tries the stored password as owner password, then as user password, and asks the
		/// listener for a new one until one works. For public-key encryption it waits for a
		/// decryption certificate with a private key that matches the first recipient, then places
		/// it in a private certificate store on the handler. Requires FPDFDocument to be loaded;
		/// handlers of other types are left as they are.
		/// </summary>
		protected internal void ResolveDecryptionKey()
		{
			encryptionState.SetEncryptionInfo(FPDFDocument.EncryptionHandler);
			if (FPDFDocument.EncryptionHandler is TElPDFPasswordSecurityHandler)
			{
				TElPDFPasswordSecurityHandler passwordHandler = FPDFDocument.EncryptionHandler as TElPDFPasswordSecurityHandler;
				passwordHandler.OwnerPassword = password;
				bool passwordValid;
				// Owner password is tried first; the user password is tried only if the owner
				// check fails.
				if (passwordHandler.IsOwnerPasswordValid())
				{
					passwordValid = true;
				}
				else
				{
					passwordHandler.UserPassword = password;
					passwordValid = passwordHandler.IsUserPasswordValid();
				}
				if (passwordValid)
				{
					// On success the listener is told once, with BadPassword false and cancel
					// starting false.
					bool[] cancel = ValueUtilities.PackBool(false);
					NotifyEncrypted(false, "", ValueUtilities.EmptyBytes(), ValueUtilities.EmptyBytes(), false, cancel);
				}
				else
				{
					// Each round the cancel flag starts true, so a listener that does nothing ends
					// the loop with an "Invalid password" error unless the password it left in
					// place now works. The password field is re-read after every callback because
					// the listener may have set a new one.
					while (passwordValid == false)
					{
						bool[] cancel = ValueUtilities.PackBool(true);
						NotifyEncrypted(false, "", ValueUtilities.EmptyBytes(), ValueUtilities.EmptyBytes(), true, cancel);
						bool cancelled = ValueUtilities.UnpackBool(cancel);
						passwordHandler.OwnerPassword = password;
						if (passwordHandler.IsOwnerPasswordValid())
						{
							passwordValid = true;
						}
						else
						{
							passwordHandler.UserPassword = password;
							passwordValid = passwordHandler.IsUserPasswordValid();
						}
						if (passwordValid == false && cancelled)
						{
							ValueUtilities.ThrowWithCode(26214405, "Invalid password");
						}
					}
				}
			}
			else if (FPDFDocument.EncryptionHandler is TElPDFPublicKeySecurityHandler)
			{
				TElPDFPublicKeySecurityHandler publicKeyHandler = FPDFDocument.EncryptionHandler as TElPDFPublicKeySecurityHandler;
				// Only the first recipient group and its first recipient are consulted; a document
				// with none cannot be decrypted here.
				if (publicKeyHandler.RecipientGroupCount > 0 && publicKeyHandler[0].RecipientInfoCount > 0)
				{
					TElPKCS7Issuer recipient = publicKeyHandler[0].get_RecipientInfos(0);
					bool keyFound = false;
					for (; ; )
					{
						// A certificate matches only when it is present, holds a private key and
						// fits recipient 0. The check runs before the event to report BadPassword
						// correctly and again after it, because the listener may have supplied a
						// new certificate.
						if (StreamUtils.IsNotNull(decryptionCertificate) && StreamUtils.IsNotNull(decryptionCertificate.NativeCertificate) && decryptionCertificate.NativeCertificate.PrivateKeyExists && publicKeyHandler[0].RecipientInfoMatch(0, decryptionCertificate.NativeCertificate))
						{
							keyFound = true;
						}
						bool[] cancel = ValueUtilities.PackBool(true);
						NotifyEncrypted(true, recipient.Issuer.SaveToDNString(), recipient.SerialNumber, recipient.SubjectKeyIdentifier, keyFound == false, cancel);
						bool cancelled = ValueUtilities.UnpackBool(cancel);
						if (StreamUtils.IsNotNull(decryptionCertificate) && StreamUtils.IsNotNull(decryptionCertificate.NativeCertificate) && decryptionCertificate.NativeCertificate.PrivateKeyExists && publicKeyHandler[0].RecipientInfoMatch(0, decryptionCertificate.NativeCertificate))
						{
							keyFound = true;
						}
						if (keyFound)
						{
							break;
						}
						// The cancel flag starts true each round; the loop ends with an error
						// unless a matching certificate was found or the listener cleared the flag
						// and a further round succeeds.
						if (cancelled)
						{
							ValueUtilities.ThrowWithCode(26214406, "Failed to decrypt the file");
						}
					}
					// Any store from an earlier decryption is released before a new one is built,
					// so only the current certificate is offered to the handler.
					Release(ref FDecryptionCertStorage);
					FDecryptionCertStorage = new TElMemoryCertStorage((TSBComponentBase) null);
					if (StreamUtils.IsNotNull(decryptionCertificate))
					{
						FDecryptionCertStorage.Add(decryptionCertificate.NativeCertificate, true);
					}
					publicKeyHandler.CertStorage = FDecryptionCertStorage;
				}
				else
				{
					ValueUtilities.ThrowWithCode(26214406, "Failed to decrypt the file");
				}
			}
		}
		
		/// <summary>
		/// Brings the document to a readable state. If it was already decrypted only the encryption
		/// info and permissions are refreshed; if it is still encrypted the key is resolved first,
		/// because Decrypt needs the password or certificate in place. Unencrypted documents and a
		/// missing document are left alone.
		/// </summary>
		protected internal void DecryptIfNeeded()
		{
			if (StreamUtils.IsNotNull(FPDFDocument) == false)
			{
				return ;
			}
			if (FPDFDocument.Decrypted)
			{
				UpdateEncryptionInfo();
				LoadPermissions();
			}
			else if (FPDFDocument.Encrypted)
			{
				UpdateEncryptionInfo();
				ResolveDecryptionKey();
				FPDFDocument.Decrypt();
				LoadPermissions();
			}
		}
		
		protected internal void UpdateEncryptionInfo()
		{
			encryptionState.SetEncryptionInfo(FPDFDocument.EncryptionHandler);
		}
		
		/// <summary>
		/// Copies document permissions into encryptionState, and only for public-key encryption,
		/// taken from the first recipient group. Unencrypted documents and password-encrypted ones
		/// leave Permissions as they were.
		/// </summary>
		protected internal void LoadPermissions()
		{
			if (FPDFDocument.Encrypted == false && FPDFDocument.Decrypted == false)
			{
				return ;
			}
			if (FPDFDocument.EncryptionHandler is TElPDFPublicKeySecurityHandler)
			{
				TElPDFPublicKeySecurityHandler handler = FPDFDocument.EncryptionHandler as TElPDFPublicKeySecurityHandler;
				if (handler.RecipientGroupCount > 0)
				{
					encryptionState.Permissions = PdfOptionHelper.LoadPermissions(handler[0].Permissions);
				}
			}
		}
		
		/// <summary>
		/// Pushes the stored tagging choice to the document only when it was set through SetConfig;
		/// otherwise the document keeps its own setting.
		/// </summary>
		protected internal void ApplyPdfUaTagging()
		{
			if (StreamUtils.IsNotNull(FPDFDocument) && autoUpdatePdfUaTaggingOverride)
			{
				FPDFDocument.AutoUpdatePDFUAStructureTagging = autoUpdatePdfUaTagging;
			}
		}
		
		/// <summary>
		/// Maps reassembleMode onto the document file's PromptReassemble flag. "disabled" forces it
		/// off and "enabled" forces it on; "hybrid" turns it on only when the file uses hybrid
		/// cross-reference tables. "auto", and "hybrid" on a file without them, leave the flag
		/// unchanged.
		/// </summary>
		protected internal void ApplyReassembleMode()
		{
			if (StreamUtils.IsNotNull(FPDFDocument) == false || StreamUtils.IsNotNull(FPDFDocument.PDFFile) == false)
			{
				return ;
			}
			if (ValueUtilities.EqualsIgnoreCase(reassembleMode, "disabled"))
			{
				FPDFDocument.PDFFile.PromptReassemble = false;
			}
			else if (ValueUtilities.EqualsIgnoreCase(reassembleMode, "enabled"))
			{
				FPDFDocument.PDFFile.PromptReassemble = true;
			}
			else if (ValueUtilities.EqualsIgnoreCase(reassembleMode, "hybrid") && FPDFDocument.PDFFile.HybridXRefUsed)
			{
				FPDFDocument.PDFFile.PromptReassemble = true;
			}
		}
		
		/// <summary>
		/// Fills the signature list and the embedded certificate, CRL and OCSP collections from the
		/// loaded document. Document-level DSS data is registered first and its positions kept in
		/// the three index arrays; then each signature gets a settings entry and, for supported
		/// handler types, its own certificates, revocation data and timestamps. The signature list
		/// ends with one entry per document signature, which ValidateSignature checks before use.
		/// </summary>
		protected internal void LoadSignatures()
		{
			BindActiveStores();
			// All collections are emptied first, so registration indexes start again from zero and
			// cannot point at entries from a previous load.
			EmbeddedCertificates.Clear();
			EmbeddedCrls.Clear();
			EmbeddedOcsps.Clear();
			NewSignatures.Clear();
			Timestamps.Clear();
			FExtractedCerts.Clear();
			FExtractedCrls.Clear();
			certificateIndexes = RegisterEmbeddedCertificates(FPDFDocument.DSSRevocationInfo.Certificates);
			crlIndexes = RegisterEmbeddedCRLs(FPDFDocument.DSSRevocationInfo);
			ocspIndexes = RegisterEmbeddedOCSPs(FPDFDocument.DSSRevocationInfo);
			int lastSignature = FPDFDocument.SignatureCount - 1, sigIndex = 0;
			if (sigIndex <= lastSignature)
			{
				do 
				{
					PdfSignatureSettings sigInfo = new PdfSignatureSettings();
					// If assigning the signature fails, the new entry is released and the error is
					// rethrown, so no half-filled entry is ever added to the list.
					try
					{
						sigInfo.AssignSignature(FPDFDocument.get_Signatures(sigIndex), preferLegacyLevels);
					}
					catch (System.Exception)
					{
						Release(ref sigInfo);
						throw;
					}
					NewSignatures.AppendReference(sigInfo);
					sigInfo.Validator = this;
					// Older public-key handlers are read only when EnableOldSignatures is set;
					// otherwise the entry keeps just what AssignSignature filled in.
					if (FPDFDocument.get_Signatures(sigIndex).Handler is TElPDFAdvancedPublicKeySecurityHandler)
					{
						UpdateSigProperties(sigInfo, FPDFDocument.get_Signatures(sigIndex).Handler as TElPDFAdvancedPublicKeySecurityHandler, sigIndex);
					}
					else if (FPDFDocument.get_Signatures(sigIndex).Handler is TElPDFPublicKeySecurityHandler && enableOldSignatures)
					{
						UpdateOldSigProperties(sigInfo, FPDFDocument.get_Signatures(sigIndex).Handler as TElPDFPublicKeySecurityHandler, sigIndex);
					}
					sigIndex++;
				}
				while (sigIndex != lastSignature + 1);
			}
			// The all-valid flag is cleared after loading; only ValidateAllSignatures sets it true
			// again.
			ClientAuthRequestedFlag = false;
			NotifyNotification("SignaturesLoaded", "");
		}
		
		/// <summary>
		/// Validates the signature at Index and stores the results on its settings entry. The
		/// listener is told when the signature is found and may switch off the signature check, the
		/// chain check or both. The signature itself is checked first, then each of its timestamps
		/// and their TSA chains, then the signer chain at a time chosen from the earliest trusted
		/// timestamp, and finally the PAdES level is upgraded when the document holds enough
		/// validation data. Each stage ends with an event whose cancel flag aborts the run with an
		/// exception.
		/// </summary>
		protected internal void ValidateSignature(int Index, TElX509CertificateValidator Validator)
		{
			TSBCertificateValidity chainValidity = default(TSBCertificateValidity);
			int chainReason = 0;
			// The document and the settings list must match one to one, because entries are looked
			// up by the same index; a mismatch means LoadSignatures has not run for this document.
			if (FPDFDocument.SignatureCount != NewSignatures.Count)
			{
				ValueUtilities.ThrowWithCode(1048579, "Signature index is out of bounds");
			}
			TElPDFSignature signature = FPDFDocument.get_Signatures(Index);
			PdfSignatureSettings sigInfo = ((SignatureCollection2) NewSignatures).GetSignature(Index);
			// The state starts at 1 and stays there if the listener turns off the signature check;
			// later code sets 0 for valid, 2 for invalid and 4 when validation throws.
			sigInfo.SignatureValidityState = 1;
			sigInfo.ResetChainState();
			if (signature.Handler is TElPDFAdvancedPublicKeySecurityHandler)
			{
				TElPDFAdvancedPublicKeySecurityHandler handler = signature.Handler as TElPDFAdvancedPublicKeySecurityHandler;
				bool validateSignature = true;
				bool validateChain = true;
				bool[] validateSignatureRef = ValueUtilities.PackBool(validateSignature);
				bool[] validateChainRef = ValueUtilities.PackBool(validateChain);
				if (handler.CMS.SignatureCount > 0)
				{
					// The signer is described by the first CMS signer when there is one; otherwise
					// empty values are sent.
					NotifySignatureFound(Index, sigInfo.FullUri, handler.CMS[0].Signer.Issuer.SaveToDNString(), handler.CMS[0].Signer.SerialNumber, handler.CMS[0].Signer.SubjectKeyIdentifier, sigInfo.ResultCode >= 0, validateSignatureRef, validateChainRef);
				}
				else
				{
					NotifySignatureFound(Index, sigInfo.FullUri, "", SBUtils.__Global.EmptyArray(), SBUtils.__Global.EmptyArray(), sigInfo.ResultCode >= 0, validateSignatureRef, validateChainRef);
				}
				validateSignature = ValueUtilities.UnpackBool(validateSignatureRef);
				validateChain = ValueUtilities.UnpackBool(validateChainRef);
				if (validateSignature)
				{
					// The validator is reset and loaded with this signature's certificates and
					// revocation data before the handler validates, because Validate may build the
					// chain through it.
					PrepareSigValidation(handler, Validator);
					try
					{
						RaiseIntercept(0, "PDFProcessor.BeforeValidateSignature.PdfSignature", signature);
						RaiseIntercept(0, "PDFProcessor.BeforeValidateSignature.SecurityHandler", handler);
						// Both the cryptographic check and IsDocumentSigned must pass; a signature
						// that verifies but does not cover the document counts as invalid.
						bool signatureValid = signature.Validate(true) && signature.IsDocumentSigned();
						sigInfo.PssUsed = handler.UsePSS;
						UpdateSigRevInfoProperties(sigInfo, handler, Validator);
						if (signatureValid)
						{
							sigInfo.SignatureValidityState = 0;
						}
						else
						{
							sigInfo.SignatureValidityState = 2;
						}
					}
					catch (System.Exception)
					{
						sigInfo.SignatureValidityState = 4;
					}
					// For a document timestamp, a valid signature is valid from the timestamp's
					// own time.
					if (handler.PAdESSignatureType == TSBPAdESSignatureType.pastDocumentTimestamp && sigInfo.SignatureValidityState == 0)
					{
						sigInfo.ValidFrom = handler.DocumentTimestamp.Time;
					}
					bool[] cancel = ValueUtilities.PackBool(false);
					if (handler.CertIDCount > 0)
					{
						NotifySignatureValidated(Index, sigInfo.FullUri, handler.get_CertIDs(0).Issuer.SaveToDNString(), handler.get_CertIDs(0).SerialNumber, handler.get_CertIDs(0).SubjectKeyIdentifier, sigInfo.SignatureValidityState, cancel);
					}
					else
					{
						NotifySignatureValidated(Index, sigInfo.FullUri, "", SBUtils.__Global.EmptyArray(), SBUtils.__Global.EmptyArray(), sigInfo.SignatureValidityState, cancel);
					}
					if (ValueUtilities.UnpackBool(cancel))
					{
						TspHelpers.ThrowCancelled();
					}
					TElCMSTimestamp cmsTimestamp;
					TElClientTSPInfo tspInfo;
					DateTime validationTime = SBDateUtils.__Global.EmptyDateTime();
					DateTime tsaValidationTime;
					bool timestampValid = false;
					TSBCertificateValidity tsaValidity = TSBCertificateValidity.cvStorageError;
					TSBCertificateValidity bestTsaValidity = TSBCertificateValidity.cvStorageError;
					int tsaReason = 0;
					string sigUri = sigInfo.FullUri;
					int timestampIndex = 0;
					// Walks every registered timestamp but only handles those whose ParentEntity
					// equals this signature's URI. timestampIndex counts the matches, and the code
					// expects the CMS timestamps first, in order, followed by the VRI timestamp,
					// the order in which UpdateSigProperties registers them. For example, with two
					// CMS timestamps and a VRI timestamp, matches 0 and 1 read CMS timestamps 0
					// and 1, and match 2 reads the VRI timestamp with cmsTimestamp left null.
					int lastTimestamp = Timestamps.Count - 1;
					int k = 0;
					if (k <= lastTimestamp)
					{
						do 
						{
							TimestampDetails verifyInfo = Timestamps.GetItemAt(k);
							if (SBStrUtils.__Global.StringEquals(verifyInfo.ParentEntity, sigUri))
							{
								if (timestampIndex == handler.CMS[0].TimestampCount && StreamUtils.IsNotNull(handler.VRITimestamp))
								{
									cmsTimestamp = null;
									tspInfo = handler.VRITimestamp;
								}
								else
								{
									// A match beyond the CMS timestamps with no VRI timestamp left
									// means the collections disagree, and validation stops.
									if (timestampIndex >= handler.CMS[0].TimestampCount)
									{
										ValueUtilities.ThrowWithCode(1048579, "Inconsistent state");
									}
									cmsTimestamp = handler.CMS[0].get_Timestamps(timestampIndex);
									tspInfo = cmsTimestamp.Info;
								}
								bool validateTimestamp = true;
								bool validateTsaChain = true;
								bool[] validateTimestampRef = ValueUtilities.PackBool(validateTimestamp);
								bool[] validateTsaChainRef = ValueUtilities.PackBool(validateTsaChain);
								NotifyTimestampFound(k, verifyInfo.EntityLabel, verifyInfo.SignerIssuerRdn, verifyInfo.SignerSerialNumber2, verifyInfo.SignerKeyId, verifyInfo.GetCertificateIndex() >= 0, validateTimestampRef, validateTsaChainRef);
								validateTimestamp = ValueUtilities.UnpackBool(validateTimestampRef);
								validateTsaChain = ValueUtilities.UnpackBool(validateTsaChainRef);
								// The native known-certificate list is re-synced whenever its size
								// differs from KnownCertificateList, so certificates added since
								// the last copy take part in the TSA certificate search.
								if (FNativeKnownCertificates.Count != KnownCertificateList.Count)
								{
									CopyKnownCertificates();
								}
								TElX509Certificate tsaCertificate;
								// A timestamp with no known certificate index gets one now: its
								// signer is searched among known certificates, copied into
								// EmbeddedCertificates, and the new index stored on the timestamp
								// so the next validation finds it directly.
								if (verifyInfo.GetCertificateIndex() < 0)
								{
									tsaCertificate = verifyInfo.FindNativeSignerCertificate(FNativeKnownCertificates);
									if (StreamUtils.IsNotNull(tsaCertificate))
									{
										CertificateEntry entry = new CertificateEntry();
										tsaCertificate.Clone(entry.NativeCertificate, false);
										verifyInfo.SetCertificateIndex(EmbeddedCertificates.AppendReference(entry));
									}
								}
								else
								{
									tsaCertificate = EmbeddedCertificates[verifyInfo.GetCertificateIndex()].NativeCertificate;
								}
								bool timestampSignatureValid = false;
								if (validateTimestamp && tsaCertificate != null)
								{
									try
									{
										if (StreamUtils.IsNotNull(cmsTimestamp))
										{
											// A CMS timestamp is valid only when the token
											// validates and at least one of its inner signatures
											// reports csvValid; the loop stops at the first valid
											// one.
											timestampSignatureValid = cmsTimestamp.Validate();
											if (timestampSignatureValid)
											{
												timestampSignatureValid = false;
												int lastTsSignature = cmsTimestamp.SignatureCount - 1, tsSignature = 0;
												if (tsSignature <= lastTsSignature)
												{
													do 
													{
														if (cmsTimestamp[tsSignature].Validate() == SBPKICommon.TSBCMSSignatureValidity.csvValid)
														{
															timestampSignatureValid = true;
															break;
														}
														tsSignature++;
													}
													while (tsSignature != lastTsSignature + 1);
												}
											}
										}
										else
										{
											timestampSignatureValid = handler.ValidateVRITimestamp();
										}
										if (timestampSignatureValid)
										{
											verifyInfo.SignatureValidity = 0;
											timestampValid = true;
										}
										else
										{
											verifyInfo.SignatureValidity = 2;
										}
									}
									catch (System.Exception)
									{
										timestampSignatureValid = false;
										verifyInfo.SignatureValidity = 4;
									}
								}
								else
								{
									// With the timestamp check switched off, the state changes
									// only when no TSA certificate is known, which sets 3;
									// otherwise it keeps whatever value it had.
									if (tsaCertificate == null)
									{
										verifyInfo.SignatureValidity = 3;
									}
								}
								if (validateTsaChain && tsaCertificate != null)
								{
									RaiseIntercept(0, "PDFProcessor.BeforeValidateTSACertificate.Validator", Validator);
									// Legacy mode checks the TSA chain at the time the timestamp
									// claims; otherwise at the component's validation time.
									if (SBCertValidator.__Global.G_UseLegacyAdESValidation)
									{
										tsaValidationTime = tspInfo.Time;
									}
									else
									{
										tsaValidationTime = ValidationTimeValue;
									}
									if (StreamUtils.IsNotNull(cmsTimestamp))
									{
										Validator.Validate(tsaCertificate, cmsTimestamp.Certificates, false, tsaValidationTime, ref tsaValidity, ref tsaReason);
									}
									else
									{
										Validator.Validate(tsaCertificate, (TElCustomCertStorage) null, false, tsaValidationTime, ref tsaValidity, ref tsaReason);
									}
									// The validator's log is copied onto the timestamp and then
									// reset, so each chain's log holds only its own entries.
									verifyInfo.ChainValidityCode = CryptoHelpers.ConvertCertificateValidity(tsaValidity);
									verifyInfo.ChainValidationDetails = CryptoHelpers.PassThroughInt(tsaReason);
									if (StreamUtils.IsNotNull(Validator))
									{
										verifyInfo.ValidationLog = Validator.InternalLogger.Log.Text;
										Validator.InternalLogger.Reset();
									}
									// bestTsaValidity stays cvOk once any TSA chain for this
									// signature has validated, even if a later one fails.
									if (tsaValidity == TSBCertificateValidity.cvOk)
									{
										bestTsaValidity = TSBCertificateValidity.cvOk;
									}
								}
								// Keeps the earliest time among timestamps whose signature and TSA
								// chain both validated. For example, trusted timestamps at 10:00
								// and 09:00 leave 09:00, while an untrusted one at 08:00 is
								// ignored.
								if (timestampSignatureValid && validateTsaChain && tsaValidity == TSBCertificateValidity.cvOk && (SBDateUtils.__Global.IsEmptyDateTime(validationTime) || SBDateUtils.__Global.DateTimeAfter(validationTime, tspInfo.Time)))
								{
									validationTime = tspInfo.Time;
								}
								cancel = ValueUtilities.PackBool(false);
								NotifyTimestampValidated(k, verifyInfo.EntityLabel, verifyInfo.SignerIssuerRdn, verifyInfo.SignerSerialNumber2, verifyInfo.SignerKeyId, verifyInfo.Time, verifyInfo.SignatureValidity, verifyInfo.ChainValidityCode, verifyInfo.ChainValidationDetails, cancel);
								if (ValueUtilities.UnpackBool(cancel))
								{
									TspHelpers.ThrowCancelled();
								}
								timestampIndex++;
							}
							k++;
						}
						while (k != lastTimestamp + 1);
					}
					// The earliest trusted timestamp, if any, becomes the signature's ValidFrom,
					// which ValidateAllSignatures reads when checking earlier signatures.
					if (SBDateUtils.__Global.IsEmptyDateTime(validationTime) == false)
					{
						sigInfo.ValidFrom = validationTime;
					}
					if (validateChain)
					{
						// Picks the chain validation time. Non-legacy mode uses the earlier of the
						// timestamp time and ValidationTimeValue, or the current time when neither
						// is set. Legacy mode lets a set ValidationTimeValue win outright and
						// otherwise falls back to the timestamp time, the creation date, then the
						// current time.
						if (!(SBDateUtils.__Global.IsEmptyDateTime(ValidationTimeValue)))
						{
							if (SBCertValidator.__Global.G_UseLegacyAdESValidation)
							{
								validationTime = ValidationTimeValue;
							}
							else if (SBDateUtils.__Global.IsEmptyDateTime(validationTime) || SBDateUtils.__Global.DateTimeAfter(validationTime, ValidationTimeValue))
							{
								validationTime = ValidationTimeValue;
							}
						}
						else if (SBDateUtils.__Global.IsEmptyDateTime(validationTime))
						{
							if (SBCertValidator.__Global.G_UseLegacyAdESValidation)
							{
								if (!(SBDateUtils.__Global.IsEmptyDateTime(sigInfo.CreationDate)))
								{
									validationTime = sigInfo.CreationDate;
								}
								else
								{
									validationTime = SBDateUtils.__Global.DateTimeUtcNow();
								}
							}
							else
							{
								validationTime = SBDateUtils.__Global.DateTimeUtcNow();
							}
						}
						int certIndex = -1;
						// For most signature types the signer is located through the first CertID,
						// by subject key identifier or by issuer and serial number; for the
						// RSA-SHA1 type the first chain's starting certificate is used instead.
						// certIndex stays -1 when nothing is found, and the chain check is
						// skipped.
						if (handler.SignatureType != TSBPDFPublicKeySignatureType.pstX509RSASHA1)
						{
							if (handler.CertIDCount > 0)
							{
								TElCertificateLookup lookup = new TElCertificateLookup((TSBComponentBase) null);
								try
								{
									lookup.Criteria = 0;
									lookup.Options = 2;
									if (handler.get_CertIDs(0).IssuerType == TSBPKCS7IssuerType.itSubjectKeyIdentifier)
									{
										lookup.SubjectKeyIdentifier = handler.get_CertIDs(0).SubjectKeyIdentifier;
										lookup.Criteria = 128;
									}
									else
									{
										lookup.IssuerRDN.Assign(handler.get_CertIDs(0).Issuer);
										lookup.SerialNumber = handler.get_CertIDs(0).SerialNumber;
										lookup.Criteria = 1025;
									}
									certIndex = handler.Certificates.FindFirst(lookup);
								}
								finally
								{
									// The lookup object is released even if FindFirst throws.
									Release(ref lookup);
								}
							}
						}
						else
						{
							if (handler.Certificates.ChainCount > 0)
							{
								certIndex = handler.Certificates.get_Chains(0);
							}
						}
						if (certIndex > -1)
						{
							RaiseIntercept(0, "PDFProcessor.BeforeValidateChain.SecurityHandler", handler);
							RaiseIntercept(0, "PDFProcessor.BeforeValidateChain.Validator", Validator);
							Validator.Validate(handler.Certificates[certIndex], (TElCustomCertStorage) null, false, validationTime, ref chainValidity, ref chainReason);
							// The remaining steps only raise padesLevel and run only when the
							// chain validated with result 0.
							sigInfo.UpdateChainValidationResult(Validator, chainValidity, chainReason);
							if (sigInfo.ChainValidityResult == 0)
							{
								// Level 2 rises to 3 when the signature carries at least one
								// timestamp that validated and whose TSA chain validated, or TSA
								// chains are being ignored.
								if (sigInfo.padesLevel == 2 && handler.TimestampCount > 0 && timestampValid && (ignoreTimestampChainValidity || bestTsaValidity == TSBCertificateValidity.cvOk))
								{
									sigInfo.padesLevel = 3;
								}
								// A still-level-2 signature can also rise to 3 when any later
								// signature is of type 3 and valid, with a valid chain unless TSA
								// chains are ignored.
								if (sigInfo.padesLevel == 2)
								{
									int lastLater = NewSignatures.Count - 1, later = Index + 1;
									if (later <= lastLater)
									{
										do 
										{
											PdfSignatureSettings laterSig = GetSignatures().GetSignature(later);
											if (laterSig.SignatureType == 3 && laterSig.SignatureValidity == 0 && (ignoreTimestampChainValidity || laterSig.ChainValidity == 0))
											{
												sigInfo.padesLevel = 3;
												break;
											}
											later++;
										}
										while (later != lastLater + 1);
									}
								}
								// Level 3 rises to 4 only when every certificate, CRL and OCSP
								// response the validator used is found in the document's DSS,
								// apart from the signing certificate itself. It rises further to 5
								// when a later valid signature of type 3 follows, under the same
								// rule as above.
								if (sigInfo.padesLevel == 3 && HasAllValidationData(Validator, handler, handler.Certificates[certIndex], true))
								{
									sigInfo.padesLevel = 4;
									sigInfo.ltvEnabled = handler.TimestampCount > 0;
									int lastLater = NewSignatures.Count - 1, later = Index + 1;
									if (later <= lastLater)
									{
										do 
										{
											PdfSignatureSettings laterSig = GetSignatures().GetSignature(later);
											if (laterSig.SignatureType == 3 && laterSig.SignatureValidity == 0 && (ignoreTimestampChainValidity || laterSig.ChainValidity == 0))
											{
												sigInfo.padesLevel = 5;
												break;
											}
											later++;
										}
										while (later != lastLater + 1);
									}
								}
								// Levels 2, 3, 6 and 7, and level 4 when legacy levels are
								// preferred, become 8 when all used validation data is present in
								// the signature's own revocation info or the DSS and a trusted
								// timestamp exists. For example, a level-3 signature with a
								// trusted timestamp whose OCSP response sits only in its own
								// revocation info skips level 4 above but reaches 8 here.
								if (sigInfo.padesLevel == 6 || sigInfo.padesLevel == 7 || sigInfo.padesLevel == 2 || sigInfo.padesLevel == 3 || preferLegacyLevels && sigInfo.padesLevel == 4)
								{
									if (HasAllValidationData(Validator, handler, handler.Certificates[certIndex], false) && handler.TimestampCount > 0 && timestampValid && (ignoreTimestampChainValidity || bestTsaValidity == TSBCertificateValidity.cvOk))
									{
										sigInfo.padesLevel = 8;
										sigInfo.ltvEnabled = true;
									}
								}
							}
							cancel = ValueUtilities.PackBool(false);
							NotifyChainValidated(Index, sigInfo.FullUri, handler.Certificates[certIndex].SubjectRDN.SaveToDNString(), sigInfo.ChainValidity, sigInfo.ValidityReason, cancel);
							if (ValueUtilities.UnpackBool(cancel))
							{
								TspHelpers.ThrowCancelled();
							}
						}
					}
				}
				else
				{
					// The listener turned the signature check off; the state is left at 1 and the
					// chain is not checked.
					sigInfo.SignatureValidityState = 1;
				}
			}
			else if (signature.Handler is TElPDFPublicKeySecurityHandler && enableOldSignatures)
			{
				TElPDFPublicKeySecurityHandler oldHandler = signature.Handler as TElPDFPublicKeySecurityHandler;
				string issuerName = "";
				byte[] serialNumber = SBUtils.__Global.EmptyArray();
				byte[] keyIdentifier = SBUtils.__Global.EmptyArray();
				// Older handlers describe the signer through CertIDs unless the RSA-SHA1 type
				// carries a signer certificate, in which case its issuer, serial and, when that
				// extension is present, subject key identifier are sent.
				if (oldHandler.SignatureType != TSBPDFPublicKeySignatureType.pstX509RSASHA1 || oldHandler.GetSignerCertificate() == null)
				{
					if (oldHandler.CertIDCount > 0)
					{
						issuerName = oldHandler.get_CertIDs(0).Issuer.SaveToDNString();
						serialNumber = oldHandler.get_CertIDs(0).SerialNumber;
						keyIdentifier = oldHandler.get_CertIDs(0).SubjectKeyIdentifier;
					}
				}
				else
				{
					issuerName = oldHandler.GetSignerCertificate().IssuerRDN.SaveToDNString();
					serialNumber = oldHandler.GetSignerCertificate().SerialNumber;
					if ((2 & oldHandler.GetSignerCertificate().Extensions.Included) == 2)
					{
						keyIdentifier = oldHandler.GetSignerCertificate().Extensions.SubjectKeyIdentifier.KeyIdentifier;
					}
				}
				bool validateSignature = true;
				bool validateChain = true;
				bool[] validateSignatureRef = ValueUtilities.PackBool(validateSignature);
				bool[] validateChainRef = ValueUtilities.PackBool(validateChain);
				NotifySignatureFound(Index, sigInfo.FullUri, issuerName, serialNumber, keyIdentifier, sigInfo.ResultCode >= 0, validateSignatureRef, validateChainRef);
				validateSignature = ValueUtilities.UnpackBool(validateSignatureRef);
				validateChain = ValueUtilities.UnpackBool(validateChainRef);
				if (validateSignature)
				{
					try
					{
						RaiseIntercept(0, "PDFProcessor.BeforeValidateSignature.PdfSignature", signature);
						RaiseIntercept(0, "PDFProcessor.BeforeValidateSignature.SecurityHandler", oldHandler);
						bool signatureValid = signature.Validate(true) && signature.IsDocumentSigned();
						sigInfo.PssUsed = false;
						// The handler's certificates are registered and merged into the chain list
						// so the chain is visible after validation even without a CMS structure.
						sigInfo.ChainCertificateIds = TspHelpers.MergeIntArrays(sigInfo.ChainCertificateIds, RegisterEmbeddedCertificates(oldHandler.Certificates), true);
						if (signatureValid)
						{
							sigInfo.SignatureValidityState = 0;
						}
						else
						{
							sigInfo.SignatureValidityState = 2;
						}
					}
					catch (System.Exception)
					{
						sigInfo.SignatureValidityState = 4;
					}
					bool[] cancel = ValueUtilities.PackBool(false);
					NotifySignatureValidated(Index, sigInfo.FullUri, issuerName, serialNumber, keyIdentifier, sigInfo.SignatureValidityState, cancel);
					if (ValueUtilities.UnpackBool(cancel))
					{
						TspHelpers.ThrowCancelled();
					}
					DateTime validationTime = SBDateUtils.__Global.EmptyDateTime();
					if (validateChain)
					{
						// Older signatures choose the time more simply: ValidationTimeValue when
						// set, else the creation date, else the current time; timestamps play no
						// part.
						if (!(SBDateUtils.__Global.IsEmptyDateTime(ValidationTimeValue)))
						{
							validationTime = ValidationTimeValue;
						}
						else if (SBDateUtils.__Global.IsEmptyDateTime(validationTime))
						{
							if (!(SBDateUtils.__Global.IsEmptyDateTime(sigInfo.CreationDate)))
							{
								validationTime = sigInfo.CreationDate;
							}
							else
							{
								validationTime = SBDateUtils.__Global.DateTimeUtcNow();
							}
						}
						int certIndex = -1;
						if (oldHandler.SignatureType != TSBPDFPublicKeySignatureType.pstX509RSASHA1)
						{
							if (oldHandler.CertIDCount > 0)
							{
								TElCertificateLookup lookup = new TElCertificateLookup((TSBComponentBase) null);
								try
								{
									lookup.Criteria = 0;
									lookup.Options = 2;
									if (oldHandler.get_CertIDs(0).IssuerType == TSBPKCS7IssuerType.itSubjectKeyIdentifier)
									{
										lookup.SubjectKeyIdentifier = oldHandler.get_CertIDs(0).SubjectKeyIdentifier;
										lookup.Criteria = 128;
									}
									else
									{
										lookup.IssuerRDN.Assign(oldHandler.get_CertIDs(0).Issuer);
										lookup.SerialNumber = oldHandler.get_CertIDs(0).SerialNumber;
										lookup.Criteria = 1025;
									}
									certIndex = oldHandler.Certificates.FindFirst(lookup);
								}
								finally
								{
									Release(ref lookup);
								}
							}
						}
						else
						{
							if (oldHandler.Certificates.ChainCount > 0)
							{
								certIndex = oldHandler.Certificates.get_Chains(0);
							}
						}
						if (certIndex > -1)
						{
							RaiseIntercept(0, "PDFProcessor.BeforeValidateChain.SecurityHandler", oldHandler);
							RaiseIntercept(0, "PDFProcessor.BeforeValidateChain.Validator", Validator);
							Validator.Validate(oldHandler.Certificates[certIndex], (TElCustomCertStorage) null, false, validationTime, ref chainValidity, ref chainReason);
							sigInfo.UpdateChainValidationResult(Validator, chainValidity, chainReason);
							cancel = ValueUtilities.PackBool(false);
							NotifyChainValidated(Index, sigInfo.FullUri, oldHandler.Certificates[certIndex].SubjectRDN.SaveToDNString(), sigInfo.ChainValidity, sigInfo.ValidityReason, cancel);
							if (ValueUtilities.UnpackBool(cancel))
							{
								TspHelpers.ThrowCancelled();
							}
						}
					}
				}
				else
				{
					sigInfo.SignatureValidityState = 1;
				}
			}
			else
			{
				ValueUtilities.ThrowWithCode(26214410, "Security handler not found");
			}
			// Any signature whose SignatureValidity is not 0 clears the all-valid flag that
			// ValidateAllSignatures sets before its pass.
			if (sigInfo.SignatureValidity != 0)
			{
				ClientAuthRequestedFlag = false;
			}
		}
		
		/// <summary>
		/// Validates every loaded signature with one shared validator. Legacy mode goes from first
		/// to last. Otherwise it goes from the newest signature to the oldest so that each
		/// signature can be checked at the time a later signature proves: for each index,
		/// ValidationTimeValue is reset to the saved value, then lowered to the ValidFrom of the
		/// nearest later signature that validated. For example, with three signatures, index 2 uses
		/// the saved time; if index 2 is valid with ValidFrom at 09:00 and the saved time is empty
		/// or later, index 1 is checked at 09:00.
		/// </summary>
		protected internal void ValidateAllSignatures()
		{
			// Starts true; ValidateSignature clears it on the first signature that does not
			// validate.
			ClientAuthRequestedFlag = true;
			DateTime savedValidationTime = ValidationTimeValue;
			FValidator = new TElX509CertificateValidator();
			try
			{
				ChainValidator.Attach(FValidator);
				if (SBCertValidator.__Global.G_UseLegacyAdESValidation)
				{
					int lastSignature = FPDFDocument.SignatureCount - 1, sigIndex = 0;
					if (sigIndex <= lastSignature)
					{
						do 
						{
							ValidateSignature(sigIndex, FValidator);
							sigIndex++;
						}
						while (sigIndex != lastSignature + 1);
					}
				}
				else
				{
					int firstSignature = 0;
					int sigIndex = FPDFDocument.SignatureCount - 1;
					if (sigIndex >= firstSignature)
					{
						do 
						{
							ValidationTimeValue = savedValidationTime;
							for (int later = sigIndex + 1; later < FPDFDocument.SignatureCount; later++)
							{
								PdfSignatureSettings laterSig = ((SignatureCollection2) NewSignatures).GetSignature(later);
								// Only the nearest later signature that qualifies is used; the
								// loop breaks there even when the time is not lowered.
								if (laterSig.SignatureValidity == 0 && laterSig.ChainValidityResult == 0 && SBDateUtils.__Global.IsEmptyDateTime(laterSig.ValidFrom) == false)
								{
									if (SBDateUtils.__Global.IsEmptyDateTime(ValidationTimeValue) || SBDateUtils.__Global.DateTimeAfter(ValidationTimeValue, laterSig.ValidFrom))
									{
										ValidationTimeValue = laterSig.ValidFrom;
									}
									break;
								}
							}
							ValidateSignature(sigIndex, FValidator);
							sigIndex--;
						}
						while (sigIndex != firstSignature - 1);
					}
				}
			}
			finally
			{
				ChainValidator.Detach(FValidator);
				Release(ref FValidator);
				// The caller's validation time is restored even on failure, because the loop
				// overwrites it for each signature.
				ValidationTimeValue = savedValidationTime;
			}
		}
		
		/// <summary>
		/// Registers each CRL from the revocation info in the embedded CRL list and returns their
		/// new indexes in order. The array is sized to the CRL count and then shrunk to the number
		/// actually registered, so null entries leave no gaps; for example, three CRLs with one
		/// null give an array of two. A null revocation info gives an empty array.
		/// </summary>
		protected internal int[] RegisterEmbeddedCRLs(TElPDFPublicKeyRevocationInfo RevInfo)
		{
			int[] result = default(int[]);
			if (StreamUtils.IsNotNull(RevInfo) == false)
			{
				result = ValueUtilities.ResizeInts(result, 0);
				return result;
			}
			result = ValueUtilities.ResizeInts(result, RevInfo.CRLCount);
			int count = 0;
			{
				int lastCrl = RevInfo.CRLCount - 1, crlIndex = 0;
				if (crlIndex <= lastCrl)
				{
					do 
					{
						TElAbstractCRL crl = RevInfo[crlIndex];
						if (StreamUtils.IsNotNull(crl))
						{
							result[count] = RegisterEmbeddedCRL(crl);
							count++;
						}
						crlIndex++;
					}
					while (crlIndex != lastCrl + 1);
				}
			}
			result = ValueUtilities.ResizeInts(result, count);
			return result;
		}
		
		/// <summary>
		/// Registers each OCSP response from the revocation info and returns their indexes. One
		/// response object is reused for every entry; a response that fails to parse or register is
		/// skipped instead of aborting, and the array is shrunk to the count that succeeded.
		/// </summary>
		protected internal int[] RegisterEmbeddedOCSPs(TElPDFPublicKeyRevocationInfo RevInfo)
		{
			int[] result = default(int[]);
			if (StreamUtils.IsNotNull(RevInfo) == false)
			{
				result = ValueUtilities.ResizeInts(result, 0);
				return result;
			}
			result = ValueUtilities.ResizeInts(result, RevInfo.OCSPResponseCount);
			int count = 0;
			{
				TElOCSPResponse response = new TElOCSPResponse();
				try
				{
					int lastResponse = RevInfo.OCSPResponseCount - 1, responseIndex = 0;
					if (responseIndex <= lastResponse)
					{
						do 
						{
							int registered;
							try
							{
								byte[] data = RevInfo.get_OCSPResponses(responseIndex);
								response.Load(data, 0, data != null ? data.Length : 0);
								registered = RegisterEmbeddedOCSP(response);
							}
							catch (System.Exception)
							{
								registered = - 1;
							}
							if (registered >= 0)
							{
								result[count] = registered;
								count++;
							}
							responseIndex++;
						}
						while (responseIndex != lastResponse + 1);
					}
				}
				finally
				{
					Release(ref response);
				}
			}
			result = ValueUtilities.ResizeInts(result, count);
			return result;
		}
		
		/// <summary>
		/// Fills a new signature entry from an advanced handler: signer certificate, chain
		/// certificates and revocation data gathered from the handler, its VRI data and its CMS
		/// structure, then its timestamps, digest algorithm, custom attributes and, for document
		/// timestamps, the timestamp details. The index arrays are merged so data from several
		/// sources ends up on one entry.
		/// </summary>
		protected internal void UpdateSigProperties(PdfSignatureSettings Sig, TElPDFAdvancedPublicKeySecurityHandler Handler, int SigIndex)
		{
			SetSignatureSignerCertificate(Sig, Handler.GetSignerCertificate());
			Sig.ChainCertificateIds = RegisterEmbeddedCertificates(Handler.Certificates);
			if (StreamUtils.IsNotNull(Handler.VRIRevocationInfo))
			{
				Sig.ChainCertificateIds = TspHelpers.MergeIntArrays(Sig.ChainCertificateIds, RegisterEmbeddedCertificates(Handler.VRIRevocationInfo.Certificates), true);
			}
			Sig.CrlIds = RegisterEmbeddedCRLs(Handler.RevocationInfo);
			if (StreamUtils.IsNotNull(Handler.VRIRevocationInfo))
			{
				Sig.CrlIds = TspHelpers.MergeIntArrays(Sig.CrlIds, RegisterEmbeddedCRLs(Handler.VRIRevocationInfo), true);
			}
			Sig.OcspIds = RegisterEmbeddedOCSPs(Handler.RevocationInfo);
			if (StreamUtils.IsNotNull(Handler.VRIRevocationInfo))
			{
				Sig.OcspIds = TspHelpers.MergeIntArrays(Sig.OcspIds, RegisterEmbeddedOCSPs(Handler.VRIRevocationInfo), true);
			}
			if (StreamUtils.IsNotNull(Handler.CMS))
			{
				Sig.CrlIds = TspHelpers.MergeIntArrays(Sig.CrlIds, RegisterEmbeddedCRLs(Handler.CMS.CRLs), true);
				Sig.OcspIds = TspHelpers.MergeIntArrays(Sig.OcspIds, RegisterEmbeddedOCSPs(Handler.CMS.OCSPResponses), true);
			}
			MultipartMessage attributeUtils;
			// CMS timestamps are registered before the VRI timestamp; ValidateSignature matches
			// them back by that order. ChainValidFlag ends true when any timestamp was registered.
			if (Handler.CMS.SignatureCount > 0 && Handler.CMS[0].TimestampCount > 0)
			{
				int lastTimestamp = Handler.CMS[0].TimestampCount - 1, timestampIndex = 0;
				if (timestampIndex <= lastTimestamp)
				{
					do 
					{
						RegisterEmbeddedTimestamp(SigIndex, Handler.CMS[0].get_Timestamps(timestampIndex).Info, 3);
						timestampIndex++;
					}
					while (timestampIndex != lastTimestamp + 1);
				}
				Sig.ChainValidFlag = true;
			}
			else
			{
				Sig.ChainValidFlag = false;
			}
			if (StreamUtils.IsNotNull(Handler.VRITimestamp))
			{
				RegisterEmbeddedTimestamp(SigIndex, Handler.VRITimestamp, 3);
				Sig.ChainValidFlag = true;
			}
			Sig.DigestAlgorithmName = CryptoHelpers.GetHashAlgorithmName(Handler.HashAlgorithm);
			// Custom attributes are turned into name=hex text; any failure is swallowed so a
			// malformed attribute does not stop the signature from loading.
			if (Handler.CMS.SignatureCount > 0 && (Handler.CMS[0].CustomSignedAttributes.Count > 0 || Handler.CMS[0].CustomUnsignedAttributes.Count > 0))
			{
				try
				{
					attributeUtils = new MultipartMessage(null, null);
					try
					{
						Sig.customSignedAttributes = BuildAttributeText(attributeUtils, Handler.CMS[0].CustomSignedAttributes);
						Sig.customUnsignedAttributes = BuildAttributeText(attributeUtils, Handler.CMS[0].CustomUnsignedAttributes);
					}
					finally
					{
						Release(ref attributeUtils);
					}
				}
				catch (System.Exception)
				{
				}
			}
			if (Handler.PAdESSignatureType == TSBPAdESSignatureType.pastDocumentTimestamp)
			{
				Sig.timestampTime = ValueUtilities.FormatDateTime(Handler.DocumentTimestamp.Time);
				// The TSA name is kept only when it is a URI; any other name form, or none, leaves
				// it empty.
				if (Handler.DocumentTimestamp.TSANameSet && Handler.DocumentTimestamp.TSAName.IsEmpty == false)
				{
					if (Handler.DocumentTimestamp.TSAName.NameType == TSBGeneralName.gnUniformResourceIdentifier)
					{
						Sig.timestampTsaName = Handler.DocumentTimestamp.TSAName.UniformResourceIdentifier;
					}
					else
					{
						Sig.timestampTsaName = "";
					}
				}
				else
				{
					Sig.timestampTsaName = "";
				}
				if (Handler.DocumentTimestamp.AccuracySet)
				{
					// Accuracy is stored in microseconds. For example, 1 second, 500 milliseconds
					// and 0 microseconds give 1,000,000 + 500,000 + 0 = 1,500,000.
					Sig.timestampAccuracy = Handler.DocumentTimestamp.AccuracySec * 1000000 + Handler.DocumentTimestamp.AccuracyMilli * 1000 + Handler.DocumentTimestamp.AccuracyMicro;
				}
				else
				{
					Sig.timestampAccuracy = 0L;
				}
				Sig.timestampSerialNumber = SBBufferUtils.__Global.BinaryToString(Handler.DocumentTimestamp.SerialNumber);
			}
		}
		
		/// <summary>
		/// Fills an entry for an older public-key signature. The signer certificate, when present,
		/// is copied into EmbeddedCertificates and its index stored in ResultCode, which
		/// ValidateSignature later compares with zero when reporting whether the signer is known.
		/// ChainValidFlag is always false for these.
		/// </summary>
		protected internal void UpdateOldSigProperties(PdfSignatureSettings Sig, TElPDFPublicKeySecurityHandler Handler, int SigIndex)
		{
			TElX509Certificate signerCertificate = Handler.GetSignerCertificate();
			if (signerCertificate != null)
			{
				CertificateEntry entry = new CertificateEntry();
				signerCertificate.Clone(entry.NativeCertificate, false);
				Sig.ResultCode = EmbeddedCertificates.AppendReference(entry);
				Sig.Label2 = signerCertificate.SubjectRDN.SaveToDNString();
			}
			Sig.ChainCertificateIds = RegisterEmbeddedCertificates(Handler.Certificates);
			Sig.CrlIds = RegisterEmbeddedCRLs(Handler.RevocationInfo);
			Sig.OcspIds = RegisterEmbeddedOCSPs(Handler.RevocationInfo);
			Sig.ChainValidFlag = false;
			Sig.DigestAlgorithmName = CryptoHelpers.GetHashAlgorithmName(Handler.HashAlgorithm);
		}
		
		/// <summary>
		/// Runs after a signature's own validation. It merges the handler's revocation data into
		/// the entry's index lists, and also copies its certificates and CRLs, including the DSS
		/// ones, into FExtractedCerts and FExtractedCrls. Those stores are cleared only by
		/// LoadSignatures and ResetState, so they grow across the signatures validated in one load,
		/// and PrepareSigValidation hands them to the validator for each later signature.
		/// </summary>
		protected internal void UpdateSigRevInfoProperties(PdfSignatureSettings Sig, TElPDFAdvancedPublicKeySecurityHandler Handler, TElX509CertificateValidator Validator)
		{
			Sig.ChainCertificateIds = TspHelpers.MergeIntArrays(Sig.ChainCertificateIds, RegisterEmbeddedCertificates(Handler.RevocationInfo.Certificates), true);
			Sig.CrlIds = TspHelpers.MergeIntArrays(Sig.CrlIds, RegisterEmbeddedCRLs(Handler.RevocationInfo), true);
			Sig.OcspIds = TspHelpers.MergeIntArrays(Sig.OcspIds, RegisterEmbeddedOCSPs(Handler.RevocationInfo), true);
			Handler.RevocationInfo.Certificates.ExportTo(FExtractedCerts);
			Handler.DSSRevocationInfo.Certificates.ExportTo(FExtractedCerts);
			{
				int lastCrl = Handler.RevocationInfo.CRLCount - 1, crlIndex = 0;
				if (crlIndex <= lastCrl)
				{
					do 
					{
						FExtractedCrls.Add(Handler.RevocationInfo[crlIndex]);
						crlIndex++;
					}
					while (crlIndex != lastCrl + 1);
				}
			}
			{
				int lastCrl = Handler.DSSRevocationInfo.CRLCount - 1, crlIndex = 0;
				if (crlIndex <= lastCrl)
				{
					do 
					{
						FExtractedCrls.Add(Handler.DSSRevocationInfo[crlIndex]);
						crlIndex++;
					}
					while (crlIndex != lastCrl + 1);
				}
			}
			{
				TElOCSPResponse response = new TElOCSPResponse();
				try
				{
					int lastResponse = Handler.RevocationInfo.OCSPResponseCount - 1, responseIndex = 0;
					if (responseIndex <= lastResponse)
					{
						do 
						{
							// OCSP responses that fail to load are skipped so one bad response
							// does not stop the rest.
							try
							{
								byte[] data = Handler.RevocationInfo.get_OCSPResponses(responseIndex);
								response.Load(data, 0, data != null ? data.Length : 0);
								Validator.AddKnownOCSPResponses(response);
							}
							catch (System.Exception)
							{
							}
							responseIndex++;
						}
						while (responseIndex != lastResponse + 1);
					}
					lastResponse = Handler.DSSRevocationInfo.OCSPResponseCount - 1;
					responseIndex = 0;
					if (responseIndex <= lastResponse)
					{
						do 
						{
							try
							{
								byte[] data = Handler.DSSRevocationInfo.get_OCSPResponses(responseIndex);
								response.Load(data, 0, data != null ? data.Length : 0);
								Validator.AddKnownOCSPResponses(response);
							}
							catch (System.Exception)
							{
							}
							responseIndex++;
						}
						while (responseIndex != lastResponse + 1);
					}
				}
				finally
				{
					Release(ref response);
				}
			}
		}
		
		/// <summary>
		/// Readies the handler and the validator for one signature. Handler options are copied from
		/// the component, and the validation moment defaults to the current time. The validator's
		/// trusted, blocked and known lists are then cleared and rebuilt: component settings first,
		/// then this signature's certificates, CRLs and OCSP responses, including those in the DSS,
		/// and finally everything extracted from earlier signatures.
		/// </summary>
		protected internal void PrepareSigValidation(TElPDFAdvancedPublicKeySecurityHandler Handler, TElX509CertificateValidator Validator)
		{
			Handler.ForceCompleteChainValidation = ForceCompleteChainValidation;
			Handler.IgnoreChainValidationErrors = IgnoreChainValidationErrors;
			Handler.OfflineMode = AllowIncompleteChainFlag;
			Handler.DeepValidation = false;
			if (!SBDateUtils.__Global.IsEmptyDateTime(ValidationTimeValue))
			{
				Handler.ValidationMoment = ValidationTimeValue;
			}
			else
			{
				Handler.ValidationMoment = SBDateUtils.__Global.DateTimeUtcNow();
			}
			// The component's own storages are copied to their native forms before
			// ApplyCertValidatorSettings reads them.
			CopyStoragesToNative();
			Validator.ClearTrustedCertificates();
			Validator.ClearBlockedCertificates();
			Validator.ClearKnownCertificates();
			Validator.ClearKnownCRLs();
			Validator.ClearKnownOCSPResponses();
			ApplyCertValidatorSettings(Validator);
			Validator.AddKnownCertificates(Handler.Certificates);
			// CRLs are added to FNativeKnownCRLs and then given to the validator as one batch.
			for (int crlIndex = 0; crlIndex < Handler.RevocationInfo.CRLCount; crlIndex++)
			{
				FNativeKnownCRLs.Add(Handler.RevocationInfo[crlIndex]);
			}
			for (int crlIndex = 0; crlIndex < Handler.DSSRevocationInfo.CRLCount; crlIndex++)
			{
				FNativeKnownCRLs.Add(Handler.DSSRevocationInfo[crlIndex]);
			}
			Validator.AddKnownCRLs(FNativeKnownCRLs);
			TElOCSPResponse response = new TElOCSPResponse();
			try
			{
				for (int responseIndex = 0; responseIndex < Handler.RevocationInfo.OCSPResponseCount; responseIndex++)
				{
					try
					{
						byte[] data = Handler.RevocationInfo.get_OCSPResponses(responseIndex);
						response.Load(data, 0, data != null ? data.Length : 0);
						Validator.AddKnownOCSPResponses(response);
					}
					catch (System.Exception)
					{
					}
				}
				for (int responseIndex = 0; responseIndex < Handler.DSSRevocationInfo.OCSPResponseCount; responseIndex++)
				{
					try
					{
						byte[] data = Handler.DSSRevocationInfo.get_OCSPResponses(responseIndex);
						response.Load(data, 0, data != null ? data.Length : 0);
						Validator.AddKnownOCSPResponses(response);
					}
					catch (System.Exception)
					{
					}
				}
			}
			finally
			{
				Release(ref response);
			}
			// Data collected by UpdateSigRevInfoProperties from signatures validated earlier is
			// offered last, so chains can be completed from other signatures' revocation data.
			Validator.AddKnownCertificates(FExtractedCerts);
			Validator.AddKnownCRLs(FExtractedCrls);
		}
		
		/// <summary>
		/// Checks that every certificate, CRL and OCSP response the validator used in its last
		/// chain check is stored in the document. With CheckOnlyDSS true only the DSS counts;
		/// otherwise the signature's own revocation info counts as well. The signing certificate is
		/// exempt. The first missing item returns false; all found, or nothing used, returns true.
		/// </summary>
		internal bool HasAllValidationData(TElX509CertificateValidator Validator, TElPDFAdvancedPublicKeySecurityHandler SecHandler, TElX509Certificate SigningCert, bool CheckOnlyDSS)
		{
			bool result = false;
			{
				int lastCert = Validator.UsedCertificates.Count - 1, certIndex = 0;
				if (certIndex <= lastCert)
				{
					do 
					{
						if (SigningCert.Equals(Validator.UsedCertificates[certIndex]) == false && (CheckOnlyDSS || SecHandler.RevocationInfo.Certificates.IndexOf(Validator.UsedCertificates[certIndex]) < 0) && SecHandler.DSSRevocationInfo.Certificates.IndexOf(Validator.UsedCertificates[certIndex]) < 0)
						{
							return result;
						}
						certIndex++;
					}
					while (certIndex != lastCert + 1);
				}
			}
			{
				int lastCrl = Validator.UsedCRLs.Count - 1, crlIndex = 0;
				if (crlIndex <= lastCrl)
				{
					do 
					{
						if ((CheckOnlyDSS || ContainsCrl(SecHandler.RevocationInfo, Validator.UsedCRLs[crlIndex]) == false) && ContainsCrl(SecHandler.DSSRevocationInfo, Validator.UsedCRLs[crlIndex]) == false)
						{
							return result;
						}
						crlIndex++;
					}
					while (crlIndex != lastCrl + 1);
				}
			}
			{
				int lastResponse = Validator.UsedOCSPResponses.Count - 1, responseIndex = 0;
				if (responseIndex <= lastResponse)
				{
					do 
					{
						if ((CheckOnlyDSS || ContainsOcspResponse(SecHandler.RevocationInfo, Validator.UsedOCSPResponses[responseIndex] as TElOCSPResponse) == false) && ContainsOcspResponse(SecHandler.DSSRevocationInfo, Validator.UsedOCSPResponses[responseIndex] as TElOCSPResponse) == false)
						{
							return result;
						}
						responseIndex++;
					}
					while (responseIndex != lastResponse + 1);
				}
			}
			result = true;
			return result;
		}
		
		/// <summary>
		/// Finds a CRL by identical encoding: sizes are compared first and contents only when they
		/// match. An empty revocation info returns false.
		/// </summary>
		internal static bool ContainsCrl(TElPDFPublicKeyRevocationInfo RevInfo, TElAbstractCRL Crl)
		{
			bool found = false;
			{
				int lastCrl = RevInfo.CRLCount - 1, crlIndex = 0;
				if (crlIndex <= lastCrl)
				{
					do 
					{
						if (RevInfo[crlIndex].CRLSize == Crl.CRLSize && SBBufferUtils.__Global.CompareContent(RevInfo[crlIndex].CRLBinary, Crl.CRLBinary))
						{
							found = true;
							break;
						}
						crlIndex++;
					}
					while (crlIndex != lastCrl + 1);
				}
			}
			return found;
		}
		
		/// <summary>
		/// Finds an OCSP response by comparing it with each stored encoding; an empty revocation
		/// info returns false.
		/// </summary>
		internal static bool ContainsOcspResponse(TElPDFPublicKeyRevocationInfo RevInfo, TElOCSPResponse Ocsp)
		{
			bool found = false;
			{
				int lastResponse = RevInfo.OCSPResponseCount - 1, responseIndex = 0;
				if (responseIndex <= lastResponse)
				{
					do 
					{
						if (Ocsp.EqualsToBytes(RevInfo.get_OCSPResponses(responseIndex)))
						{
							found = true;
							break;
						}
						responseIndex++;
					}
					while (responseIndex != lastResponse + 1);
				}
			}
			return found;
		}
		
		/// <summary>
		/// Turns a set of CMS attributes into text of name=value lines separated by CRLF, where the
		/// name is the attribute OID as a string and the value is the hex of its first value, or
		/// empty hex when it has none. An attribute that fails to convert is skipped. The shared
		/// helper's pairs are cleared first so one call's output does not leak into the next.
		/// </summary>
		internal static string BuildAttributeText(MultipartMessage AUtils, TElPKCS7Attributes AAttributes)
		{
			AUtils.NameValuePairs.Clear();
			for (int attributeIndex = 0; attributeIndex < AAttributes.Count; attributeIndex++)
			{
				try
				{
					byte[] value;
					if (AAttributes.get_Values(attributeIndex).Count > 0)
					{
						value = AAttributes.get_Values(attributeIndex)[0];
					}
					else
					{
						value = ValueUtilities.EmptyBytes();
					}
					string name = SBStrUtils.__Global.OIDToStr(AAttributes.GetAttribute(attributeIndex));
					AUtils.SetValueByName(name, ValueUtilities.BytesToHex(value, 0, value != null ? value.Length : 0));
				}
				catch (System.Exception)
				{
				}
			}
			return AUtils.SaveNameValuePairs("", "=", "\r\n");
		}
		
		/// <summary>
		/// Points the active certificate list at the chain list and fills it with read-only
		/// references to the embedded certificates named by ids; negative ids and a null array are
		/// skipped.
		/// </summary>
		internal void RebuildCertificateList(int[] ids)
		{
			ChainCertificates.Clear();
			ActiveCertificates = ChainCertificates;
			int count = ids != null ? ids.Length : 0;
			for (int i = 0; i < count; i++)
			{
				if (ids[i] >= 0)
				{
					ChainCertificates.AppendReadOnly(EmbeddedCertificates.GetItem2(ids[i]));
				}
			}
		}
		
		/// <summary>
		/// Same as RebuildCertificateList, for CRLs.
		/// </summary>
		internal void RebuildCrlList(int[] ids)
		{
			ChainCrls.Clear();
			ActiveCrls = ChainCrls;
			int count = ids != null ? ids.Length : 0;
			for (int i = 0; i < count; i++)
			{
				if (ids[i] >= 0)
				{
					ChainCrls.AppendReadOnly(EmbeddedCrls.GetCrl(ids[i]));
				}
			}
		}
		
		/// <summary>
		/// Same as RebuildCertificateList, for OCSP responses.
		/// </summary>
		internal void RebuildOcspList(int[] ids)
		{
			ChainOcsps.Clear();
			ActiveOcsps = ChainOcsps;
			int count = ids != null ? ids.Length : 0;
			for (int i = 0; i < count; i++)
			{
				if (ids[i] >= 0)
				{
					ChainOcsps.AppendReadOnly(EmbeddedOcsps.GetResponse(ids[i]));
				}
			}
		}
		
		/// <summary>
		/// The loaded document; null until a derived component opens one and again after
		/// ResetState.
		/// </summary>
		protected internal TElPDFDocument FPDFDocument;
		/// <summary>
		/// Current input; disposed only when ownsInputStream is true.
		/// </summary>
		protected internal System.IO.Stream inputStream;
		/// <summary>
		/// True when this class created inputStream, from a path or from RawCertificate bytes, and
		/// must therefore dispose it.
		/// </summary>
		protected internal bool ownsInputStream;
		/// <summary>
		/// Encryption description read from the document's security handler; rebuilt by ResetState
		/// and read by the config getters.
		/// </summary>
		protected internal PdfEncryptionInfo encryptionState;
		protected internal MailAttachmentRecordList attachments;
		protected internal PageCollection pageInfos;
		protected internal bool validateOnLoad;
		protected internal bool autoDecrypt;
		protected internal int documentFlags;
		protected internal bool enableOldSignatures;
		/// <summary>
		/// One of "disabled", "auto", "hybrid" or "enabled", checked by SetConfig and applied by
		/// ApplyReassembleMode.
		/// </summary>
		protected internal string reassembleMode;
		protected internal bool preferLegacyLevels;
		protected internal bool ignoreTimestampChainValidity;
		/// <summary>
		/// Paths of temporary files created by CreateOutputStream; deleted by ResetState and
		/// DisposeManaged.
		/// </summary>
		protected internal TElStringList FTempFiles;
		protected internal bool autoUpdatePdfUaTagging;
		/// <summary>
		/// True once the tagging option has been set explicitly; only then does ApplyPdfUaTagging
		/// override the document.
		/// </summary>
		protected internal bool autoUpdatePdfUaTaggingOverride;
		/// <summary>
		/// Certificates and CRLs collected from signatures already validated during this load,
		/// offered to the validator for later ones.
		/// </summary>
		protected internal TElMemoryCertStorage FExtractedCerts;
		protected internal TElMemoryCRLStorage FExtractedCrls;
		/// <summary>
		/// Positions in the embedded collections of the document-level DSS entries, filled by
		/// LoadSignatures and used by ContainsAllRequired and ApplyInfoTypes.
		/// </summary>
		protected internal int[] certificateIndexes;
		protected internal int[] crlIndexes;
		protected internal int[] ocspIndexes;
		/// <summary>
		/// Validator in use during a validation call; created and released inside
		/// RevalidateSignature and ValidateAllSignatures.
		/// </summary>
		protected internal TElX509CertificateValidator FValidator;
		protected internal string password;
		protected internal CertificateEntry decryptionCertificate;
		/// <summary>
		/// Store built by ResolveDecryptionKey to hand the decryption certificate to the public-key
		/// handler.
		/// </summary>
		protected internal TElCustomCertStorage FDecryptionCertStorage;
		
		public PdfEncryptionInfo GetEncryptionState()
		{
			PdfEncryptionInfo result = encryptionState;
			return result;
		}
		
		public MailAttachmentRecordList GetAttachments()
		{
			MailAttachmentRecordList result = attachments;
			return result;
		}
		
		public PageCollection GetPageInfos()
		{
			PageCollection result = pageInfos;
			return result;
		}
		
		/// <summary>
		/// Writes the attachment at index into a memory buffer, rewinds it and passes it to
		/// StreamUtils.SaveStreamData together with the file name, output stream and TempDirectory.
		/// Requires a loaded document and an index below AttachedFileCount. The buffer is released
		/// on every path.
		/// </summary>
		public byte[] SaveAttachment(int index, string fileName, System.IO.Stream outputStream)
		{
			if (StreamUtils.IsNotNull(FPDFDocument) == false)
			{
				ValueUtilities.ThrowWithCode(1048579, "Invalid component state");
			}
			if (index < 0 || index >= FPDFDocument.AttachedFileCount)
			{
				ValueUtilities.ThrowWithCode(1048577, "Index out of bounds");
			}
			MemoryStream buffer = new MemoryStream();
			try
			{
				FPDFDocument.get_AttachedFiles(index).Save(buffer);
				buffer.Position = 0;
				return StreamUtils.SaveStreamData(buffer, fileName, outputStream, TempDirectory);
			}
			finally
			{
				Release(ref buffer);
			}
		}

		/// <summary>
		/// Converts a document attachment into a ProtectedItem and appends it to the attachments
		/// list. The Unicode file name is preferred; the plain name is used when the Unicode one is
		/// null or empty. Its fields are filled as the code shows: description into Owner, subtype
		/// into Path, modification date into StartTime, relationship name into Name.
		/// </summary>
		public void RegisterAttachment(TElPDFFileAttachment Attachment)
		{
			ProtectedItem item = new ProtectedItem();
			string unicodeName = Attachment.UnicodeFilename;
			int unicodeNameLength;
			if (unicodeName == null)
			{
				unicodeNameLength = 0;
			}
			else
			{
				unicodeNameLength = unicodeName.Length;
			}
			if (unicodeNameLength > 0)
			{
				item.Source = Attachment.UnicodeFilename;
			}
			else
			{
				item.Source = Attachment.Filename;
			}
			item.Owner = Attachment.Description;
			item.Path = Attachment.SubType;
			item.Size = Attachment.Size;
			item.Created = Attachment.CreationDate;
			item.StartTime = Attachment.ModificationDate;
			item.Name = Attachment.AssociatedFileRelationshipName;
			attachments.AppendReference(item);
		}
		
		public string GetPassword()
		{
			string result = password;
			return result;
		}
		
		public void SetPassword(string value)
		{
			password = value;
		}
		
		public CertificateEntry GetDecryptionCertificate()
		{
			CertificateEntry result = decryptionCertificate;
			return result;
		}
		
		/// <summary>
		/// Replaces the decryption certificate with a copy of value, so the caller's object is not
		/// kept; null just clears the current one.
		/// </summary>
		public void SetDecryptionCertificate(CertificateEntry value)
		{
			Release(ref decryptionCertificate);
			if (StreamUtils.IsNotNull(value))
			{
				decryptionCertificate = new CertificateEntry();
				value.NativeCertificate.Clone(decryptionCertificate.NativeCertificate, true);
			}
		}
		
		public string Password
		{
			get
			{
				return GetPassword();
			}
			set
			{
				SetPassword(value);
			}
		}
		
		public CertificateEntry DecryptionCertificate
		{
			get
			{
				return GetDecryptionCertificate();
			}
			set
			{
				SetDecryptionCertificate(value);
			}
		}
		
		/// <summary>
		/// The active signature list is cast to SignatureCollection2, which CreateSignatureList
		/// supplies.
		/// </summary>
		public SignatureCollection2 GetSignatures()
		{
			SignatureCollection2 result = (SignatureCollection2) ActiveSignatures;
			return result;
		}
		
		/// <summary>
		/// Linear search for index in ids; a null array holds nothing.
		/// </summary>
		private static bool IndexListed(int[] ids, int index)
		{
			if (ids == null)
			{
				return false;
			}
			for (int i = 0; i < ids.Length; i++)
			{
				if (ids[i] == index)
				{
					return true;
				}
			}
			return false;
		}
		
		/// <summary>
		/// Checks that each given certificate, CRL and OCSP response is among the embedded entries
		/// named either by the signature's own id lists or by the document-level DSS index arrays.
		/// Items are found by FindIndex in the embedded collections, and the first one missing from
		/// both lists returns false. Empty inputs return true.
		/// </summary>
		public override bool ContainsAllRequired(CertificateList2 certificates, int[] certificateIds, CrlList crls, int[] crlIds, OcspResponseList ocsps, int[] ocspIds)
		{
			for (int i = 0; i < certificates.Count; i++)
			{
				TElX509CertificateEx certificate = certificates.GetItem2(i).NativeCertificate;
				int index = EmbeddedCertificates.FindIndex(certificate);
				if (!IndexListed(certificateIds, index) && !IndexListed(certificateIndexes, index))
				{
					return false;
				}
			}
			for (int i = 0; i < crls.Count; i++)
			{
				TElCertificateRevocationListEx crl = crls.GetCrl(i).NativeCRL;
				int index = EmbeddedCrls.FindIndex(crl);
				if (!IndexListed(crlIds, index) && !IndexListed(crlIndexes, index))
				{
					return false;
				}
			}
			for (int i = 0; i < ocsps.Count; i++)
			{
				TElOCSPResponse response = ocsps.GetResponse(i).NativeResponse;
				int index = EmbeddedOcsps.FindIndex(response);
				if (!IndexListed(ocspIds, index) && !IndexListed(ocspIndexes, index))
				{
					return false;
				}
			}
			return true;
		}
		
		public override ComponentBase.ValueConverter GetConverter()
		{
			return ComponentDescriptor.Instance59;
		}
		
		/// <summary>
		/// Serves the PDF-specific configuration names, compared without regard to case; names
		/// starting with "PageInfo" or "EmptySignatureField" are answered by helpers from the
		/// loaded document. Names that need a document return an empty value when none is loaded,
		/// and unknown names go to the base class.
		/// </summary>
		protected internal override string GetConfig(string PropName)
		{
			string result;
			if (SBStrUtils.__Global.StringStartsWith(PropName, "PageInfo", true))
			{
				result = PdfOptionHelper.GetPageInfoConfigProp(FPDFDocument, PropName);
			}
			else if (SBStrUtils.__Global.StringStartsWith(PropName, "EmptySignatureField", true))
			{
				result = PdfOptionHelper.GetEmptySignatureFieldConfigProp(FPDFDocument, PropName);
			}
			else if (ValueUtilities.EqualsIgnoreCase(PropName, "XMPMetadataContent"))
			{
				if (FPDFDocument == null)
				{
					result = GetConverter().FormatString("");
				}
				else
				{
					result = GetConverter().FormatBytes(FPDFDocument.XMPMetadataContent);
				}
			}
			else if (ValueUtilities.EqualsIgnoreCase(PropName, "AutoUpdatePDFUAStructureTagging"))
			{
				// An explicitly set tagging value wins; otherwise the document's own setting is
				// reported, and with no document the stored default.
				if (autoUpdatePdfUaTaggingOverride)
				{
					result = GetConverter().FormatBool(autoUpdatePdfUaTagging);
				}
				else if (StreamUtils.IsNotNull(FPDFDocument))
				{
					result = GetConverter().FormatBool(FPDFDocument.AutoUpdatePDFUAStructureTagging);
				}
				else
				{
					result = GetConverter().FormatBool(autoUpdatePdfUaTagging);
				}
			}
			else if (ValueUtilities.EqualsIgnoreCase(PropName, "EnableOldSignatures"))
			{
				result = GetConverter().FormatBool(enableOldSignatures);
			}
			else if (ValueUtilities.EqualsIgnoreCase(PropName, "HardenedKeyGeneration"))
			{
				result = GetConverter().FormatBool(encryptionState.IsRevision6);
			}
			else if (ValueUtilities.EqualsIgnoreCase(PropName, "RC4KeyBits"))
			{
				result = GetConverter().FormatLong(encryptionState.StreamKeyBits);
			}
			else if (ValueUtilities.EqualsIgnoreCase(PropName, "EncryptionHandlerName"))
			{
				result = GetConverter().FormatString(encryptionState.CustomName);
			}
			else if (ValueUtilities.EqualsIgnoreCase(PropName, "ReassembleMode"))
			{
				result = GetConverter().FormatString(reassembleMode);
			}
			else if (ValueUtilities.EqualsIgnoreCase(PropName, "DocumentVersion"))
			{
				if (FPDFDocument == null)
				{
					result = GetConverter().FormatString("");
				}
				else
				{
					result = GetConverter().FormatString(PdfOptionHelper.FormatVersion(FPDFDocument.DocumentVersion));
				}
			}
			else if (ValueUtilities.EqualsIgnoreCase(PropName, "PreferLegacyLevels"))
			{
				result = GetConverter().FormatBool(preferLegacyLevels);
			}
			else if (ValueUtilities.EqualsIgnoreCase(PropName, "IgnoreTimestampChainValidityForLevelDetection"))
			{
				result = GetConverter().FormatBool(ignoreTimestampChainValidity);
			}
			else
			{
				result = base.GetConfig(PropName);
			}
			return result;
		}
		
		/// <summary>
		/// Sets PDF-specific options. XMPMetadataContent and DocumentVersion write straight into
		/// the document and throw when none is loaded; the other names only store values used at
		/// the next load or validation. ReassembleMode accepts only its four modes, in any case,
		/// and rejects anything else without changing the current mode.
		/// </summary>
		protected internal override void SetConfig(string PropName, string value)
		{
			if (ValueUtilities.EqualsIgnoreCase(PropName, "XMPMetadataContent"))
			{
				if (StreamUtils.IsNotNull(FPDFDocument))
				{
					FPDFDocument.XMPMetadataContent = GetConverter().ParseBytesValue(value);
				}
				else
				{
					throw new SecureBlackboxErrorBase(1048579, "The document is not opened");
				}
			}
			else if (ValueUtilities.EqualsIgnoreCase(PropName, "AutoUpdatePDFUAStructureTagging"))
			{
				// Marks the value as set explicitly, so GetConfig and ApplyPdfUaTagging prefer it
				// over the document's value.
				autoUpdatePdfUaTagging = GetConverter().ParseBoolValue(value);
				autoUpdatePdfUaTaggingOverride = true;
			}
			else if (ValueUtilities.EqualsIgnoreCase(PropName, "EnableOldSignatures"))
			{
				enableOldSignatures = GetConverter().ParseBoolValue(value);
			}
			else if (ValueUtilities.EqualsIgnoreCase(PropName, "ReassembleMode"))
			{
				string newMode = GetConverter().FormatRaw(value);
				if (!(ValueUtilities.EqualsIgnoreCase(newMode, "disabled") || ValueUtilities.EqualsIgnoreCase(newMode, "auto") || ValueUtilities.EqualsIgnoreCase(newMode, "hybrid") || ValueUtilities.EqualsIgnoreCase(newMode, "enabled")))
				{
					throw new SecureBlackboxErrorBase(1048580, "Invalid value");
				}
				else
				{
					reassembleMode = newMode;
				}
			}
			else if (ValueUtilities.EqualsIgnoreCase(PropName, "DocumentVersion"))
			{
				if (StreamUtils.IsNotNull(FPDFDocument))
				{
					FPDFDocument.DocumentVersion = PdfOptionHelper.ParseVersion(GetConverter().FormatRaw(value));
				}
				else
				{
					throw new SecureBlackboxErrorBase(1048579, "The document is not opened");
				}
			}
			else if (ValueUtilities.EqualsIgnoreCase(PropName, "PreferLegacyLevels"))
			{
				preferLegacyLevels = GetConverter().ParseBoolValue(value);
			}
			else if (ValueUtilities.EqualsIgnoreCase(PropName, "IgnoreTimestampChainValidityForLevelDetection"))
			{
				ignoreTimestampChainValidity = GetConverter().ParseBoolValue(value);
			}
			else
			{
				base.SetConfig(PropName, value);
			}
		}
		
		/// <summary>
		/// Handles the RemoveEmptySignatureField method and passes other names to the base class.
		/// Parameters are read by name: Index picks one field, and a missing or unparsable Index
		/// means -1, which removes every empty field. UnsignKind maps "uskFull", "uskDefault", "0"
		/// and "1" to kind 0, "uskKeepField" and "2" to 1, and "uskKeepAppearance" and "3" to 2; an
		/// unrecognised value keeps the kind already chosen. Returns an empty string.
		/// </summary>
		protected internal override string ResetCache(string MethodName, StringNameValuePairCollection Params)
		{
			string result = null;
			int fieldIndex = 0, i;
			if (ValueUtilities.EqualsIgnoreCase(MethodName, "RemoveEmptySignatureField"))
			{
				if (StreamUtils.IsNotNull(FPDFDocument) == false)
				{
					ValueUtilities.ThrowWithCode(1048579, "The document is not opened");
				}
				fieldIndex = - 1;
				short kind = (short) 0;
				int lastParam = Params.Count - 1;
				i = 0;
				if (i <= lastParam)
				{
					do 
					{
						if (ValueUtilities.EqualsIgnoreCase(Params[i].Name, "Index"))
						{
							fieldIndex = (int) ValueUtilities.ParseLongOrDefault(Params[i].Value, - 1);
						}
						else if (ValueUtilities.EqualsIgnoreCase(Params[i].Name, "UnsignKind"))
						{
							string unsignKind = Params[i].Value;
							if (ValueUtilities.EqualsIgnoreCase(unsignKind, "uskFull") || ValueUtilities.EqualsIgnoreCase(unsignKind, "uskDefault") || ValueUtilities.EqualsIgnoreCase(unsignKind, new String('0', 1)) || ValueUtilities.EqualsIgnoreCase(unsignKind, new String('1', 1)))
							{
								kind = (short) 0;
							}
							else if (ValueUtilities.EqualsIgnoreCase(unsignKind, "uskKeepField") || ValueUtilities.EqualsIgnoreCase(unsignKind, new String('2', 1)))
							{
								kind = (short) 1;
							}
							else if (ValueUtilities.EqualsIgnoreCase(unsignKind, "uskKeepAppearance") || ValueUtilities.EqualsIgnoreCase(unsignKind, new String('3', 1)))
							{
								kind = (short) 2;
							}
						}
						i++;
					}
					while (i != lastParam + 1);
				}
				if (fieldIndex == - 1)
				{
					// Fields are always removed at index 0 until none remain, since each removal
					// shifts the rest down.
					while (FPDFDocument.EmptySignatureFieldCount > 0)
					{
						FPDFDocument.RemoveEmptySignatureField(0, kind);
					}
				}
				else
				{
					FPDFDocument.RemoveEmptySignatureField(fieldIndex, kind);
				}
				result = "";
			}
			else
			{
				result = base.ResetCache(MethodName, Params);
			}
			return result;
		}
		
		/// <summary>
		/// The base state is cleared first, then this class's own fields are reset.
		/// </summary>
		protected internal override void ClearState()
		{
			base.ClearState();
			ResetState();
		}
		
		/// <summary>
		/// For the "DSS" kind, rebuilds the active certificate, CRL and OCSP lists from the
		/// document-level index arrays, selected by bits 256, 512 and 1024. Several other bits are
		/// rejected with an error for this kind, and other kinds go to the base class.
		/// </summary>
		protected internal override void ApplyInfoTypes(string kind, int InfoType)
		{
			if (ValueUtilities.EqualsIgnoreCase(kind, "DSS"))
			{
				if ((InfoType & 1) > 0 || (InfoType & 2) > 0 || (InfoType & 4) > 0 || (InfoType & 8) > 0 || (InfoType & 16) > 0 || (InfoType & 28672) > 0)
				{
					ValueUtilities.ThrowFormattedWithCode(1048577, "Invalid value of parameter \"{0}\"", new object[]{"InfoType"});
				}
				if ((InfoType & 256) > 0)
				{
					RebuildCertificateList(certificateIndexes);
				}
				if ((InfoType & 512) > 0)
				{
					RebuildCrlList(crlIndexes);
				}
				if ((InfoType & 1024) > 0)
				{
					RebuildOcspList(ocspIndexes);
				}
			}
			else
			{
				base.ApplyInfoTypes(kind, InfoType);
			}
		}
		
		/// <summary>
		/// Collections are created before ResetState runs because ResetState clears them and
		/// creates encryptionState; security handlers are initialised before any document can be
		/// opened.
		/// </summary>
		public PdfSignatureComponent(System.Object AOwner, System.Object AMessages) : base(AOwner, AMessages)
		{
			encryptionState = null;
			FPDFDocument = null;
			inputStream = null;
			ownsInputStream = false;
			FTempFiles = new TElStringList();
			attachments = new MailAttachmentRecordList();
			pageInfos = new PageCollection();
			FDecryptionCertStorage = null;
			decryptionCertificate = null;
			FExtractedCerts = new TElMemoryCertStorage();
			FExtractedCrls = new TElMemoryCRLStorage();
			CommonHelpers.InitSecurityHandlers();
			ResetState();
		}
		
		protected internal override ConfigEntryList CreateSignatureList()
		{
			ConfigEntryList result = new SignatureCollection2();
			return result;
		}
		
		/// <summary>
		/// Descriptor that ties PdfSignatureComponent into the ValidationSession factory. A single
		/// shared instance, Instance59, is created by the static constructor, and Open2 and Close2
		/// route to the component's register and unregister methods. CreateComponent throws instead
		/// of creating an instance.
		/// </summary>
		public class ComponentDescriptor : ValidationSession.ValidationSessionFactory
		{
			public static readonly PdfSignatureComponent.ComponentDescriptor Instance59;
			
			protected internal ComponentDescriptor()
			{
			}
			
			static ComponentDescriptor()
			{
				Instance59 = new PdfSignatureComponent.ComponentDescriptor();
			}
			
			public override System.Type GetComponentType()
			{
				return typeof(PdfSignatureComponent);
			}
			
			public override object CreateComponent(object owner, object messages)
			{
				throw new System.Exception("abstract method");
			}
			
			public override void Open2()
			{
				PdfSignatureComponent.RegisterComponent(this);
			}
			
			public override void Close2()
			{
				PdfSignatureComponent.UnregisterComponent(this);
			}
		}
	}
}
