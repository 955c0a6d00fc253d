/*
 * Opens a PDF, loads its signatures and, when the Closing flag is set, validates them; it can also
 * extract the signed version of one signature or remove signatures. Verify runs open, decrypt,
 * load pages, load signatures, raise loaded and validate, then closes in a single call.
 * EnterViewMode runs the same sequence but leaves the document open, with autoDecrypt set, until
 * ExitViewMode closes it. OpenDocument creates the shared FPDFDocument and sets EditMode, and
 * CloseDocument disposes it and either saves output or closes input depending on EditMode. Removal
 * packs its arguments into SignatureRemovalArgs and works on the open document in view mode, or
 * else opens, edits and saves on its own.
 */
using System;
using System.IO;
using System.Security.Cryptography.X509Certificates;

namespace Core
{
	/// <summary>
	/// A non-visual component that validates additional PDF signatures applied to a document.
	/// </summary>
	[TypeInfoAttribute("PDFVerifier", 2051, "")]
	public class PdfVerifier : PdfSignatureComponent {
#pragma warning disable 0169
#pragma warning disable 0168
#pragma warning disable 0162

		/// <summary>
		/// True when the document was opened through the modifying stream; CloseDocument reads it
		/// to choose between SaveOutput and CloseInputStream, and removal on an open document
		/// requires it.
		/// </summary>
		protected internal bool EditMode;

		/// <summary>
		/// Shared by the constructor and ClearState: validation during load is enabled and edit
		/// mode is off.
		/// </summary>
		internal void ResetState9() {
			Closing = true;
			EditMode = false;
		}

		/// <summary>
		/// When a is true, a stream for modifying is opened and owned by the component; otherwise
		/// only the input stream is opened.
		/// </summary>
		protected internal void OpenDocument(bool a) {
			if (a) {
				inputStream = PdfOptionHelper.OpenPDFStreamForModifying(ServerUrl, CertificateStream, RawCertificate, TempDirectory, FTempFiles);
				ownsInputStream = true;
			} else {
				OpenInputStream();
			}
			EditMode = a;
			FPDFDocument = new Pdf.TElPDFDocument();
			try {
				// The handlers are attached before Open so they are in place for anything Open
				// raises.
				FPDFDocument.DecryptionMode = 2;
				FPDFDocument.OwnActivatedSecurityHandlers = true;
				FPDFDocument.OnDecryptionInfoNeeded += new SBPDFCore.TSBPDFDecryptionInfoNeededEvent(ReloadEncryption);
				FPDFDocument.OnCreateTemporaryStream += new SBPDFCore.TSBPDFCreateTemporaryStreamEvent(CreateOutputStream);
				FPDFDocument.PDFFile.OnCreateTemporaryStream += new SBPDFCore.TSBPDFCreateTemporaryStreamEvent(CreateOutputStream);
				RaiseIntercept(0, Label + ".BeforeOpenDocument.PDFDocument", FPDFDocument);
				FPDFDocument.Open(inputStream);
				RaiseIntercept(0, Label + ".AfterOpenDocument.PDFDocument", FPDFDocument);
			} catch (Exception e) {
				// DisposeAndNull takes an object by reference, so each field goes through a local
				// and is written back from it.
				object c = FPDFDocument;
				ValueUtilities.DisposeAndNull(ref c);
				FPDFDocument = (Pdf.TElPDFDocument)c;
				c = FDecryptionCertStorage;
				ValueUtilities.DisposeAndNull(ref c);
				FDecryptionCertStorage = (SBCustomCertStorage.TElCustomCertStorage)c;
				// A failed open releases the stream the same way it was obtained: edit mode
				// finishes output without saving, view mode closes input, and then the error is
				// rethrown as "Failed to load the file".
				if (a) {
					SaveOutput(false);
				} else {
					CloseInputStream();
				}
				StreamUtils.ThrowWithMessage(e, "Failed to load the file");
			}
		}

		/// <summary>
		/// When a is true, the reassemble mode is applied and the document is closed with saving;
		/// the finally block always disposes the document and certificate storage, finishes the
		/// stream and deletes temporary files.
		/// </summary>
		protected internal void CloseDocument(bool a) {
			try {
				if (a) {
					ApplyReassembleMode();
				}
				FPDFDocument.Close(a);
			} catch (Exception e) {
				// Clearing a here makes the finally block call SaveOutput(false), so a failed
				// close does not commit output.
				a = false;
				StreamUtils.ThrowWithMessage(e, "Operation failed");
			} finally {
				object c = FPDFDocument;
				ValueUtilities.DisposeAndNull(ref c);
				FPDFDocument = (Pdf.TElPDFDocument)c;
				c = FDecryptionCertStorage;
				ValueUtilities.DisposeAndNull(ref c);
				FDecryptionCertStorage = (SBCustomCertStorage.TElCustomCertStorage)c;
				if (EditMode) {
					SaveOutput(a);
				} else {
					CloseInputStream();
				}
				PdfOptionHelper.DeleteTemporaryFiles(FTempFiles);
			}
		}

		/// <summary>
		/// Valid indexes are 0 to Count-1; with 3 signatures, index 3 is rejected. The signed
		/// version is buffered in memory when TempDirectory is empty, otherwise in a temporary
		/// file, and the result ends up in SigningData.
		/// </summary>
		protected internal void ExtractSignedVersion(int a) {
			System.IO.Stream b;
			string c = null;
			if ((a < 0) || (a >= NewSignatures.Count)) {
				ValueUtilities.ThrowWithCode(0x10_0001, "Index out of bounds");
			}
			if (ValueUtilities.IsNullOrEmptyString(TempDirectory)) {
				b = new System.IO.MemoryStream();
			} else {
				c = PdfOptionHelper.GenerateTempFilePath(TempDirectory);
				b = StreamUtils.CreateReadWriteStream(c);
			}
			try {
				// The same index addresses both NewSignatures and the document's signature list.
				FPDFDocument.get_Signatures(a).GetSignedVersion(b);
				SigningData = StreamUtils.SaveStreamData(b, ProxyHost, InputStream2, TempDirectory);
			} finally {
				object d = b;
				ValueUtilities.DisposeAndNull(ref d);
				b = (System.IO.Stream)d;
				// Deletion follows disposal, so the file is no longer held open, and it also runs
				// when extraction throws.
				if (!ValueUtilities.IsNullOrEmptyString(c)) {
					System.IO.File.Delete(c);
				}
			}
		}

		protected internal override string GetConfig(string a) {
			string b = base.GetConfig(a);
			return b;
		}

		protected internal override void SetConfig(string a, string b) {
			base.SetConfig(a, b);
		}

		/// <summary>
		/// The base state is reset first, then this class's own flags.
		/// </summary>
		protected internal override void ClearState() {
			base.ClearState();
			ResetState9();
		}

		public PdfVerifier(object a, object b)
			: base(a, b) {
			// The host is also taken as the event listener; the as cast yields null if it does not
			// implement the interface.
			if (a is ComponentHost) {
				Listener = (a as ISignatureValidationEvents2);
			}
			Label = "PDFVerifier";
			ResetState9();
		}

		public override void DisposeManaged() {
			base.DisposeManaged();
		}

		[MethodInfoAttribute("Verify")]
		public void Verify() {
			// Output and the client-auth flag are reset so nothing from an earlier call is left
			// over.
			SigningData = ValueUtilities.EmptyBytes();
			ClientAuthRequestedFlag = false;
			OpenDocument(false);
			try {
				DecryptIfNeeded();
				LoadPagesAndAttachments();
				LoadSignatures();
				RaiseDocumentLoaded();
				// Validation runs only when Closing is set and at least one signature was loaded.
				if (Closing && (NewSignatures.Count > 0)) {
					ValidateAllSignatures();
				}
			} finally {
				// The finally block clears native storages and closes without saving even when
				// loading or validation throws.
				ClearNativeStorages();
				CloseDocument(false);
			}
		}

		[MethodInfoAttribute("GetSignedVersion")]
		public void GetSignedVersion2(string a) {
			// Works only while a document is open in view mode; the name is converted with
			// ToSequenceName, and an unknown name raises the invalid-label error before the index
			// check.
			if (!StreamUtils.IsNotNull(FPDFDocument)) {
				ValueUtilities.ThrowWithCode(0x10_0003, "The document is not opened");
			}
			int b = NewSignatures.IndexOfName(TspHelpers.ToSequenceName(a));
			if (b < 0) {
				TspHelpers.RaiseInvalidEntityLabel();
			}
			if ((b < 0) || (b >= NewSignatures.Count)) {
				ValueUtilities.ThrowWithCode(0x10_0001, "Index out of bounds");
			}
			ExtractSignedVersion(b);
		}

		/// <summary>
		/// (Preview) Opens the PDF file for viewing or editing purposes.
		/// </summary>
		/// <param name="a">A flag indicating if edit mode should be enabled.</param>
		public void EnterViewMode(bool a) {
			// autoDecrypt serves as the view-mode flag; entering twice is rejected.
			if (autoDecrypt) {
				ValueUtilities.ThrowWithCode(0x10_0003, "The component is already in view mode");
			}
			try {
				SigningData = ValueUtilities.EmptyBytes();
				OpenDocument(a);
				try {
					DecryptIfNeeded();
					LoadPagesAndAttachments();
					LoadSignatures();
					RaiseDocumentLoaded();
					if (Closing && (NewSignatures.Count > 0)) {
						ValidateAllSignatures();
					}
				} catch {
					ClearNativeStorages();
					CloseDocument(false);
					throw;
				}
				autoDecrypt = true;
			} catch (SecureBlackboxErrorBase) {
				throw;
			} catch (System.Exception e) {
				StreamUtils.ThrowWithMessage(e, "Operation failed");
			}
		}

		/// <summary>
		/// (Preview) Closes the view or edit mode.
		/// </summary>
		/// <param name="a">A flag indicating if changes should be saved.</param>
		public void ExitViewMode(bool a) {
			if (!StreamUtils.IsNotNull(FPDFDocument)) {
				ValueUtilities.ThrowWithCode(0x10_0003, "The document is not opened");
			}
			if (!autoDecrypt) {
				ValueUtilities.ThrowWithCode(0x10_0003, "The component is not in view mode");
			}
			// Saving needs edit mode; ExitViewMode(true) after EnterViewMode(false) throws.
			if (a && !EditMode) {
				ValueUtilities.ThrowWithCode(0x190_000C, "The component is not in edit mode");
			}
			try {
				SigningData = ValueUtilities.EmptyBytes();
				try {
					CloseDocument(a);
				} finally {
					// The view-mode flag and storages are cleared even when closing fails, so
					// EnterViewMode can be called again.
					autoDecrypt = false;
					ClearNativeStorages();
				}
			} catch (SecureBlackboxErrorBase) {
				throw;
			} catch (System.Exception e) {
				StreamUtils.ThrowWithMessage(e, "Operation failed");
			}
		}

		/// <summary>
		/// (Preview) Removes chosen additional signature from document.
		/// </summary>
		/// <param name="a">Specifies name of signature to remove. Set to empty string to remove all signatures.</param>
		/// <param name="b">A value specifying how the signature should be removed.</param>
		public void RemoveSignature(string a, int b) {
			PdfVerifier.SignatureRemovalArgs c = default(PdfVerifier.SignatureRemovalArgs);
			c.Owner = this;
			c.Level = b;
			c.SignatureName = a;
			if (autoDecrypt) {
				RemoveSignatureWhileOpen(ref c);
			} else {
				RemoveSignatureOpening(ref c);
			}
		}

		public override ComponentBase.ValueConverter GetConverter() {
			return ComponentDescriptor.Instance70;
		}

		public new class ComponentDescriptor : PdfSignatureComponent.ComponentDescriptor {
			public static readonly PdfVerifier.ComponentDescriptor Instance70 = new PdfVerifier.ComponentDescriptor();

			protected internal ComponentDescriptor() {
			}

			public override System.Type GetComponentType() {
				return typeof(PdfVerifier);
			}

			public override object CreateComponent(object a, object b) {
				return new PdfVerifier(a, b);
			}
		}

		/// <summary>
		/// Requires edit mode, at least one signature, and matching counts in the document and
		/// NewSignatures, so one index is valid for both.
		/// </summary>
		internal static void RemoveSignatureWhileOpen(ref SignatureRemovalArgs a) {
			if (!a.Owner.EditMode) {
				ValueUtilities.ThrowWithCode(0x190_000C, "The component is not in edit mode");
			}
			if (a.Owner.FPDFDocument.SignatureCount == 0) {
				ValueUtilities.ThrowWithCode(0x190_0008, "The document is not signed");
			}
			if (a.Owner.FPDFDocument.SignatureCount != a.Owner.NewSignatures.Count) {
				ValueUtilities.ThrowWithCode(0x10_0003, "Inconsistent state");
			}
			int b;
			// Maps the caller's level to the removal type: 2 becomes 1, 3 becomes 2, and any other
			// value becomes 0.
			if (a.Level == 2) {
				b = 1;
			} else if (a.Level == 3) {
				b = 2;
			} else {
				b = 0;
			}
			if (ValueUtilities.IsNullOrEmptyString(a.SignatureName)) {
				// Removing index 0 until the count reaches zero removes every signature;
				// NewSignatures and Timestamps are then cleared to match.
				while (a.Owner.FPDFDocument.SignatureCount > 0) {
					a.Owner.FPDFDocument.RemoveSignature(0, (short)b);
				}
				a.Owner.NewSignatures.Clear();
				a.Owner.Timestamps.Clear();
			} else {
				int i;
				int j = a.Owner.NewSignatures.IndexOfName(TspHelpers.ToSequenceName(a.SignatureName));
				if (j < 0) {
					TspHelpers.RaiseInvalidEntityLabel();
				}
				if ((j >= 0) && (a.Owner.FPDFDocument.SignatureCount <= j)) {
					ValueUtilities.ThrowWithCode(0x10_0001, "Index out of bounds");
				}
				// FullUri is read before RemoveAt drops the entry, and timestamps whose
				// ParentEntity equals it are removed.
				string k = a.Owner.NewSignatures.GetEntry(j).FullUri;
				a.Owner.FPDFDocument.RemoveSignature(j, (short)b);
				a.Owner.NewSignatures.RemoveAt(j);
				// i advances only when nothing was removed, since RemoveAt shifts the next item
				// into position i; two matching timestamps are both removed at index 0.
				for (i = 0; i < a.Owner.Timestamps.Count; ) {
					if (SBStrUtils.__Global.StringEquals(k, a.Owner.Timestamps.GetItemAt(i).ParentEntity)) {
						a.Owner.Timestamps.RemoveAt(i);
					} else {
						++i;
					}
				}
			}
		}
		
		/// <summary>
		/// Opens in edit mode and closes with saving once the removal completed, so the change is
		/// written even without view mode.
		/// </summary>
		internal static void RemoveSignatureOpening(ref SignatureRemovalArgs a) {
			a.Owner.SigningData = ValueUtilities.EmptyBytes();
			a.Owner.ClientAuthRequestedFlag = false;
			a.Owner.OpenDocument(true);
			// CloseDocument saves only when removed is true, so any exception before it closes
			// without writing.
			bool removed = false;
			try {
				a.Owner.DecryptIfNeeded();
				a.Owner.LoadPagesAndAttachments();
				a.Owner.LoadSignatures();
				a.Owner.RaiseDocumentLoaded();
				if (a.Owner.Closing && (a.Owner.NewSignatures.Count > 0)) {
					a.Owner.ValidateAllSignatures();
				}
				if (a.Owner.FPDFDocument.SignatureCount == 0) {
					ValueUtilities.ThrowWithCode(0x190_0008, "The document is not signed");
				}
				int b;
				if (a.Level == 2) {
					b = 1;
				} else if (a.Level == 3) {
					b = 2;
				} else {
					b = 0;
				}
				if (ValueUtilities.IsNullOrEmptyString(a.SignatureName)) {
					while (a.Owner.FPDFDocument.SignatureCount > 0) {
						a.Owner.FPDFDocument.RemoveSignature(0, (short)b);
					}
				} else {
					// Here NewSignatures and Timestamps are left as loaded, because the document
					// is closed right after.
					int i = a.Owner.NewSignatures.IndexOfName(TspHelpers.ToSequenceName(a.SignatureName));
					if (i < 0) {
						TspHelpers.RaiseInvalidEntityLabel();
					}
					if ((i >= 0) && (a.Owner.FPDFDocument.SignatureCount <= i)) {
						ValueUtilities.ThrowWithCode(0x10_0001, "Index out of bounds");
					}
					a.Owner.FPDFDocument.RemoveSignature(i, (short)b);
				}
				removed = true;
			} finally {
				a.Owner.ClearNativeStorages();
				a.Owner.CloseDocument(removed);
			}
		}

		/// <exclude/>
		internal struct SignatureRemovalArgs {
			public PdfVerifier Owner;
			/// <summary>
			/// Removal level passed in by the caller, mapped to a removal type before use.
			/// </summary>
			public int Level;
			/// <summary>
			/// Null or empty means remove all signatures.
			/// </summary>
			public string SignatureName;
		}

#pragma warning restore 0169
#pragma warning restore 0168
#pragma warning restore 0162
	}
}
