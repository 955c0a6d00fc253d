/*
 * Holds PDF encryption settings and encrypts a loaded PDF with them. PdfEncryptionOptions reads an
 * existing security handler into plain fields and packs its permission flags into a bit mask.
 * PdfEncryptor keeps the caller's algorithm, passwords, certificate and permissions. Its Encrypt
 * method runs the whole job: it opens and checks the input, builds a password or public-key
 * handler, applies the settings, encrypts, and then closes, saving only on success. A single
 * factory instance creates encryptors and converts setting values for GetSetting and SetSetting.
 */
namespace CadesSigning
{
	public class PdfEncryptionOptions : SettingsItem
	{
		/// <summary>
		/// Algorithm code that Reset stores when no handler has been read.
		/// </summary>
		private const int UnknownAlgorithm = 32767;
		private const int Rc4Algorithm = 28673;
		private const int DefaultAlgorithm = 28679;

		// Common members
		public PdfDocumentBase Processor;
		public int HandlerKind;
		public int Algorithm;
		public bool EncryptMetadata;
		public int KeyBits;
		public string CustomName;
		public bool IsRevision6;
		public int Permissions;

		/// <summary>
		/// Returns every field except Processor to its empty state; both the constructor and
		/// SetEncryptionInfo(null) rely on this.
		/// </summary>
		public override void Reset()
		{
			HandlerKind = 0;
			EncryptMetadata = false;
			Permissions = 0;
			Algorithm = UnknownAlgorithm;
			KeyBits = 0;
			CustomName = "";
			IsRevision6 = false;
		}

		/// <summary>
		/// Copies a handler's settings into the fields, and a null handler clears them through
		/// Reset. HandlerKind is 1 for a password handler and 2 for any other handler, matching the
		/// two kinds Encrypt chooses between.
		/// </summary>
		public void SetEncryptionInfo(SBPDF.TElPDFSecurityHandler Handler)
		{
			PdfEncryptionOptions self = this;
			if (Handler == null)
			{
				self.Reset();
			}
			else
			{
				if (Handler is SBPDFSecurity.TElPDFPasswordSecurityHandler)
				{
					HandlerKind = 1;
				}
				else
				{
					HandlerKind = 2;
				}
				EncryptMetadata = Handler.EncryptMetadata;
				Algorithm = Handler.StreamEncryptionAlgorithm;
				// Key length is kept only for the RC4 code; other algorithms record 0, just as
				// ApplyEncryptionSettings does when writing.
				if (Algorithm == Rc4Algorithm)
				{
					KeyBits = Handler.StreamEncryptionKeyBits;
				}
				else
				{
					KeyBits = 0;
				}
				CustomName = Handler.CustomName;
				if (Algorithm == DefaultAlgorithm && Handler is SBPDFSecurity.TElPDFPasswordSecurityHandler)
				{
					IsRevision6 = (Handler as SBPDFSecurity.TElPDFPasswordSecurityHandler).RevisionNumber == 6;
				}
				else
				{
					IsRevision6 = true;
				}
				// Permissions are read only from password handlers.
				if (Handler is SBPDFSecurity.TElPDFPasswordSecurityHandler)
				{
					Permissions = self.LoadPermissions((Handler as SBPDFSecurity.TElPDFPasswordSecurityHandler).Permissions);
				}
			}
		}

		/// <summary>
		/// Packs each permission flag into its own bit: Annotations 1, Assemble 2, Extract 4,
		/// ExtractAcc 8, FillInForms 16, HighQualityPrint 32, LowQualityPrint 64, Modify 128. For
		/// example, Annotations plus Modify gives 1 | 128 = 129, and no flags gives 0.
		/// </summary>
		public int LoadPermissions(SBPDFUtils.TElPDFPermissions Source)
		{
			int result = 0;
			if (Source.Annotations)
			{
				result |= 1;
			}
			if (Source.Assemble)
			{
				result |= 2;
			}
			if (Source.Extract)
			{
				result |= 4;
			}
			if (Source.ExtractAcc)
			{
				result |= 8;
			}
			if (Source.FillInForms)
			{
				result |= 16;
			}
			if (Source.HighQualityPrint)
			{
				result |= 32;
			}
			if (Source.LowQualityPrint)
			{
				result |= 64;
			}
			if (Source.Modify)
			{
				result |= 128;
			}
			return result;
		}
		/// <summary>
		/// Returns a fresh instance, which the constructor has already reset.
		/// </summary>
		public override SettingsItem CreateEmpty()
		{
			SettingsItem item = new PdfEncryptionOptions();
			return item;
		}

		/// <summary>
		/// Rejects any source that is not a PdfEncryptionOptions by calling RaiseInvalidCast.
		/// </summary>
		public override void CopyFrom(SettingsItem source)
		{
			if (!(source is PdfEncryptionOptions))
			{
				ErrorUtils.RaiseInvalidCast();
			}
		}
		public PdfEncryptionOptions()
		{
			PdfEncryptionOptions self = this;
			Processor = null;
			self.Reset();
		}
		public override void Release()
		{
			base.Release();
		}
		public int GetHandlerKind()
		{
			int result = HandlerKind;
			return result;
		}
		/// <summary>
		/// Turns the stored algorithm code back into a name through AlgorithmMapper.
		/// </summary>
		public string GetAlgorithmName()
		{
			string result = AlgorithmMapper.AlgorithmToName(Algorithm);
			return result;
		}
		public bool GetEncryptMetadata()
		{
			bool result = EncryptMetadata;
			return result;
		}
		public int GetPermissions()
		{
			int result = Permissions;
			return result;
		}
	}
}
namespace nsoftware.SecureBlackbox
{
	/// <summary>
	/// Carries the result of an asynchronous encryptor call; the code and description are set
	/// internally and exposed read-only.
	/// </summary>
	public class PdfencryptorAsyncCompletedEventArgs : System.EventArgs
	{
		// Common members
		internal int _ErrorCode;
		public int ErrorCode { get { return _ErrorCode; } }
		internal string _Description;
		public string Description { get { return _Description; } }
		public PdfencryptorAsyncCompletedEventArgs()
		{
		}
	}
}
namespace CadesSigning
{
	[ComponentAttribute("PDFEncryptor", 2053, "")]
	public class PdfEncryptor : PdfDocumentBase
	{
		private const int Rc4Algorithm = 28673;
		private const int DefaultAlgorithm = 28679;

		/// <summary>
		/// Owner that receives document-loaded progress; null when the owner does not implement
		/// IDocumentLoadEvents.
		/// </summary>
		protected internal IDocumentLoadEvents EventSink;
		protected internal int AlgorithmCode;
		protected internal bool EncryptMetadataFlag;
		protected internal string HandlerName;
		protected internal int KeyBits;
		/// <summary>
		/// When true and the default algorithm is selected, Encrypt asks the password handler for
		/// revision 6.
		/// </summary>
		protected internal bool HardenedKeyGeneration;
		protected internal int PermissionFlags;
		protected internal string UserPasswordValue;
		protected internal string OwnerPasswordValue;
		protected internal CertificateInfo SigningCertificate;
		/// <summary>
		/// Loads the prepared input into a new TElPDFDocument, routes temporary streams through
		/// CreateTempStream, and notifies observers before and after Open. A document that is
		/// already encrypted or signed is freed, output is finished without saving, and an error is
		/// raised, so Encrypt only goes on with a plain, unsigned file.
		/// </summary>
		protected internal void OpenDocument()
		{
			PdfEncryptor self = this;
			self.PrepareInputStream();
			FPDFDocument = new SBPDF.TElPDFDocument();
			object document;
			try
			{
				FPDFDocument.OwnActivatedSecurityHandlers = true;
				FPDFDocument.OnCreateTemporaryStream += new SBPDFCore.TSBPDFCreateTemporaryStreamEvent(CreateTempStream);
				FPDFDocument.PDFFile.OnCreateTemporaryStream += new SBPDFCore.TSBPDFCreateTemporaryStreamEvent(CreateTempStream);
				self.NotifyObject(0, "PDFSigner.BeforeOpenDocument.PDFDocument", FPDFDocument);
				FPDFDocument.Open(workingStream);
				self.NotifyObject(0, "PDFSigner.AfterOpenDocument.PDFDocument", FPDFDocument);
			}
			catch (System.Exception ex)
			{
				// On a load failure the document is freed and output is finished unsaved before
				// the exception is passed to the logger.
				document = FPDFDocument;
				ErrorUtils.FreeAndNil(ref document);
				FPDFDocument = (SBPDF.TElPDFDocument)document;
				self.FinishOutput(false);
				ErrorLogger.HandleException(ex, "Failed to load the file");
			}
			if (FPDFDocument.Encrypted)
			{
				document = FPDFDocument;
				ErrorUtils.FreeAndNil(ref document);
				FPDFDocument = (SBPDF.TElPDFDocument)document;
				self.FinishOutput(false);
				ErrorUtils.RaiseError(26214402, "Cannot encrypt already encrypted file");
			}
			if (FPDFDocument.Signed)
			{
				document = FPDFDocument;
				ErrorUtils.FreeAndNil(ref document);
				FPDFDocument = (SBPDF.TElPDFDocument)document;
				self.FinishOutput(false);
				ErrorUtils.RaiseError(26214407, "Cannot encrypt a signed file");
			}
		}
		/// <summary>
		/// Closes the document, saving when asked; if saving throws, save becomes false so
		/// FinishOutput is told the output failed. The finally block frees the document and
		/// finishes output even when the error handler throws.
		/// </summary>
		protected internal void CloseDocument(bool save)
		{
			PdfEncryptor self = this;
			try
			{
				try
				{
					FPDFDocument.Close(save);
				}
				catch (System.Exception ex)
				{
					save = false;
					ErrorLogger.HandleException(ex, "Failed to save the file");
				}
			}
			finally
			{
				object document = FPDFDocument;
				ErrorUtils.FreeAndNil(ref document);
				FPDFDocument = (SBPDF.TElPDFDocument)document;
				self.FinishOutput(save);
			}
		}
		public string GetEncryptionAlgorithm()
		{
			string result = AlgorithmMapper.AlgorithmToName(AlgorithmCode);
			return result;
		}
		/// <summary>
		/// Stores whatever code AlgorithmMapper returns for the name; the name is not checked here.
		/// </summary>
		public void SetEncryptionAlgorithm(string value)
		{
			AlgorithmCode = AlgorithmMapper.NameToAlgorithm(value);
		}
		public bool GetEncryptMetadata()
		{
			bool result = EncryptMetadataFlag;
			return result;
		}
		public void SetEncryptMetadata(bool value)
		{
			EncryptMetadataFlag = value;
		}
		public string GetUserPassword()
		{
			string result = UserPasswordValue;
			return result;
		}
		public void SetUserPassword(string value)
		{
			UserPasswordValue = value;
		}
		public string GetOwnerPassword()
		{
			string result = OwnerPasswordValue;
			return result;
		}
		public void SetOwnerPassword(string value)
		{
			OwnerPasswordValue = value;
		}
		public CertificateInfo GetCertificate()
		{
			CertificateInfo result = SigningCertificate;
			return result;
		}
		/// <summary>
		/// Frees any certificate already held, then keeps a clone of the native certificate in a
		/// new CertificateInfo, so the caller's object itself is not stored; a null value just
		/// clears the field.
		/// </summary>
		public void SetCertificate(CertificateInfo value)
		{
			object current = SigningCertificate;
			ErrorUtils.FreeAndNil(ref current);
			SigningCertificate = (CertificateInfo)current;
			if (value != null)
			{
				SigningCertificate = new CertificateInfo();
				value.NativeCertificate.Clone((SBX509.TElX509Certificate)SigningCertificate.NativeCertificate, false);
			}
		}
		public int GetPermissions()
		{
			int result = PermissionFlags;
			return result;
		}
		public void SetPermissions(int value)
		{
			PermissionFlags = value;
		}

		/// <summary>
		/// Handles three extra setting names and converts their values through the factory; any
		/// other name goes to the base class.
		/// </summary>
		protected internal override string GetSetting(string name)
		{
			string result;
			if (ErrorUtils.SameText(name, "HardenedKeyGeneration"))
			{
				result = GetFactory().BoolToString(HardenedKeyGeneration);
			}
			else if (ErrorUtils.SameText(name, "RC4KeyBits"))
			{
				result = GetFactory().IntToString(KeyBits);
			}
			else if (ErrorUtils.SameText(name, "EncryptionHandlerName"))
			{
				result = GetFactory().StringToSetting(HandlerName);
			}
			else
			{
				result = base.GetSetting(name);
			}
			return result;
		}

		/// <summary>
		/// Mirrors GetSetting: parses the same three names and passes every other name to the base
		/// class.
		/// </summary>
		protected internal override void SetSetting(string name, string value)
		{
			if (ErrorUtils.SameText(name, "HardenedKeyGeneration"))
			{
				HardenedKeyGeneration = GetFactory().StringToBool(value);
			}
			else if (ErrorUtils.SameText(name, "RC4KeyBits"))
			{
				KeyBits = GetFactory().StringToInt(value);
			}
			else if (ErrorUtils.SameText(name, "EncryptionHandlerName"))
			{
				HandlerName = value;
			}
			else
			{
				base.SetSetting(name, value);
			}
		}

		protected internal override void RaiseProgress(bool[] flags)
		{
			if (EventSink != null)
			{
				EventSink.FireDocumentLoaded(flags);
			}
		}

		/// <summary>
		/// Defaults are the default algorithm code, encrypted metadata, 128 RC4 key bits, hardened
		/// key generation on, empty names and passwords, no certificate and no permissions.
		/// Security handlers are registered here, before any document is opened.
		/// </summary>
		public PdfEncryptor(object owner, object context)
			: base(owner, context)
		{
			if (owner is IDocumentLoadEvents)
			{
				EventSink = (IDocumentLoadEvents)owner;
			}
			SecureBlackboxConstants.EnsureSecurityHandlersRegistered();
			AlgorithmCode = DefaultAlgorithm;
			EncryptMetadataFlag = true;
			KeyBits = 128;
			HardenedKeyGeneration = true;
			HandlerName = "";
			UserPasswordValue = "";
			OwnerPasswordValue = "";
			SigningCertificate = null;
			PermissionFlags = 0;
			ComponentRegistry.GetInstance().Initialize();
		}

		/// <summary>
		/// Frees the cloned certificate the encryptor holds before the base cleanup runs.
		/// </summary>
		public override void Dispose()
		{
			object current = SigningCertificate;
			ErrorUtils.FreeAndNil(ref current);
			SigningCertificate = (CertificateInfo)current;
			base.Dispose();
		}

		// Methods.
		[ActionAttribute("Encrypt")]
		public void Encrypt()
		{
			// Encrypts the input: a certificate selects the public-key handler, and without one
			// the password handler is used.
			PdfEncryptor self = this;
			SBPDFSecurity.TElPDFPasswordSecurityHandler passwordHandler = null;
			SBPDFSecurity.TElPDFPublicKeySecurityHandler publicKeyHandler = null;
			int groupIndex;
			bool succeeded = false;
			// Clears output from any earlier run before the document is opened.
			outputBytes = ErrorUtils.EmptyBytes();
			self.OpenDocument();
			try
			{
				self.LoadDocumentInfo();
				self.FireDocumentLoaded();
				int handlerKind;
				if (SigningCertificate == null)
				{
					handlerKind = 1;
				}
				else
				{
					handlerKind = 2;
				}
				if (handlerKind == 1)
				{
					passwordHandler = new SBPDFSecurity.TElPDFPasswordSecurityHandler();
					FPDFDocument.EncryptionHandler = passwordHandler;
				}
				else
				{
					publicKeyHandler = new SBPDFSecurity.TElPDFPublicKeySecurityHandler();
					FPDFDocument.EncryptionHandler = publicKeyHandler;
				}
				// The shared algorithm, key length and metadata settings go on the chosen handler
				// before the kind-specific steps.
				ApplyEncryptionSettings(FPDFDocument.EncryptionHandler);
				if (passwordHandler != null)
				{
					// Revision 6 is requested only for the default algorithm with
					// HardenedKeyGeneration on; otherwise the handler keeps its own revision.
					if (AlgorithmCode == DefaultAlgorithm && HardenedKeyGeneration)
					{
						passwordHandler.RevisionNumber = 6;
					}
					passwordHandler.UserPassword = UserPasswordValue;
					passwordHandler.OwnerPassword = OwnerPasswordValue;
					self.SavePermissions(PermissionFlags, passwordHandler.Permissions);
				}
				else if (publicKeyHandler != null)
				{
					// One recipient group holds the certificate, and the permission mask applies
					// to that group.
					groupIndex = publicKeyHandler.AddRecipientGroup();
					if (SigningCertificate != null)
					{
						publicKeyHandler[groupIndex].AddRecipient(SigningCertificate.NativeCertificate);
					}
					self.SavePermissions(PermissionFlags, publicKeyHandler[groupIndex].Permissions);
					// An empty EncryptionHandlerName setting falls back to Adobe.PPKLite.
					if (!ErrorUtils.IsEmpty(HandlerName))
					{
						publicKeyHandler.CustomName = HandlerName;
					}
					else
					{
						publicKeyHandler.CustomName = "Adobe.PPKLite";
					}
				}
				FPDFDocument.Encrypt();
				succeeded = true;
			}
			finally
			{
				// succeeded becomes true only after FPDFDocument.Encrypt returns, so any earlier
				// exception closes the document without saving. Both handler variables are then
				// freed, including the one left null.
				self.CloseDocument(succeeded);
				object temp = passwordHandler;
				ErrorUtils.FreeAndNil(ref temp);
				passwordHandler = (SBPDFSecurity.TElPDFPasswordSecurityHandler)temp;
				temp = publicKeyHandler;
				ErrorUtils.FreeAndNil(ref temp);
				publicKeyHandler = (SBPDFSecurity.TElPDFPublicKeySecurityHandler)temp;
			}
		}
		public string EncryptionAlgorithm
		{
			get
			{
				PdfEncryptor self = this;
				return self.GetEncryptionAlgorithm();
			}
			set
			{
				PdfEncryptor self = this;
				self.SetEncryptionAlgorithm(value);
			}
		}
		public bool EncryptMetadata
		{
			get
			{
				PdfEncryptor self = this;
				return self.GetEncryptMetadata();
			}
			set
			{
				PdfEncryptor self = this;
				self.SetEncryptMetadata(value);
			}
		}
		public int Permissions
		{
			get
			{
				PdfEncryptor self = this;
				return self.GetPermissions();
			}
			set
			{
				PdfEncryptor self = this;
				self.SetPermissions(value);
			}
		}
		public string UserPassword
		{
			get
			{
				PdfEncryptor self = this;
				return self.GetUserPassword();
			}
			set
			{
				PdfEncryptor self = this;
				self.SetUserPassword(value);
			}
		}
		public string OwnerPassword
		{
			get
			{
				PdfEncryptor self = this;
				return self.GetOwnerPassword();
			}
			set
			{
				PdfEncryptor self = this;
				self.SetOwnerPassword(value);
			}
		}
		public CertificateInfo Certificate
		{
			get
			{
				PdfEncryptor self = this;
				return self.GetCertificate();
			}
			set
			{
				PdfEncryptor self = this;
				self.SetCertificate(value);
			}
		}
		/// <summary>
		/// Returns the shared factory that GetSetting and SetSetting use to convert values.
		/// </summary>
		public override ComponentHost.ValueConverter GetFactory()
		{
			return PdfEncryptor.EncryptorFactory.Instance9;
		}

		/// <summary>
		/// Writes the same algorithm and key length to both stream and string encryption. Key bits
		/// pass through only for the RC4 code: with RC4 and KeyBits 128 both get 128, and with any
		/// other code both get 0.
		/// </summary>
		internal void ApplyEncryptionSettings(SBPDF.TElPDFSecurityHandler Handler)
		{
			int keyBits;
			if (AlgorithmCode == Rc4Algorithm)
			{
				keyBits = KeyBits;
			}
			else
			{
				keyBits = 0;
			}
			Handler.StreamEncryptionAlgorithm = AlgorithmCode;
			Handler.StringEncryptionAlgorithm = AlgorithmCode;
			Handler.StreamEncryptionKeyBits = keyBits;
			Handler.StringEncryptionKeyBits = keyBits;
			Handler.EncryptMetadata = EncryptMetadataFlag;
		}

		/// <summary>
		/// Factory for PdfEncryptor. Its static constructor builds the one shared instance, and
		/// CreateInstance builds an encryptor for a given owner and context.
		/// </summary>
		public class EncryptorFactory : PdfDocumentBase.DocumentAccessor
		{
			public static readonly PdfEncryptor.EncryptorFactory Instance9;
			protected internal EncryptorFactory()
			{
			}
			static EncryptorFactory()
			{
				Instance9 = new PdfEncryptor.EncryptorFactory();
			}

			public override System.Type GetManagedType()
			{
				return typeof(PdfEncryptor);
			}

			public override object CreateInstance(object owner, object context)
			{
				return new PdfEncryptor(owner, context);
			}
		}
	}
}
