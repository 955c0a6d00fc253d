/*
 * Encrypts a PDF document that is neither signed nor already encrypted, using either a password or
 * a public-key security handler. Encrypt checks the certificates for type 2, clears the output
 * buffer and opens the input through LoadDocument. It then installs a handler chosen by
 * encryptionType and applies the algorithm, key bits and metadata flag through
 * ConfigureSecurityHandler. Passwords or recipients and the permissions from privileges are filled
 * in before the document's Encrypt is called. CloseDocument and the finally block pass the
 * document and both handlers through Di.L whatever the outcome. Three extra settings are read and
 * written by key through td and s.
 */
using System;
using SBPDF;
using SBPDFSecurity;

namespace sbx200N
{
	[fW("PDFEncryptor", 2053, "")]
	public class PDFEncryptor : vBZ
	{
		private const int AlgorithmRC4 = 28673;
		private const int AlgorithmAES256 = 28679;

		protected vXN eventSink;
		protected int encryptionType;
		protected int encryptionAlgorithm;
		protected bool encryptMetadata;
		protected string securityHandlerName;
		protected int rc4KeyBits;
		protected bool hardenedKeyGeneration;
		protected vBD privileges;
		protected string userPassword;
		protected string ownerPassword;
		protected mA encryptionCert;
		/// <summary>
		/// ownCertificates is the list this component owns; certificates is the public view and
		/// either refers to that same list or is null.
		/// </summary>
		protected lX ownCertificates;
		protected lX certificates;

		protected void LoadDocument()
		{
			V();
			dtu = new SBPDF.TElPDFDocument();
			object document;
			try
			{
				dtu.OwnActivatedSecurityHandlers = true;
				dtu.OnCreateTemporaryStream += new SBPDFCore.TSBPDFCreateTemporaryStreamEvent(T);
				dtu.PDFFile.OnCreateTemporaryStream += new SBPDFCore.TSBPDFCreateTemporaryStreamEvent(T);
				O(0, "PDFSigner.BeforeOpenDocument.PDFDocument", dtu);
				dtu.Open(dtv);
				O(0, "PDFSigner.AfterOpenDocument.PDFDocument", dtu);
			}
			catch (Exception ex)
			{
				// On an open failure the document passes through Di.L and b(false) runs before
				// fQ.S receives the exception.
				document = dtu;
				Di.L(ref document);
				dtu = (SBPDF.TElPDFDocument)document;
				b(false);
				fQ.S(ex, "Failed to load the file");
			}
			// Encrypted and signed inputs are both rejected, each after the same cleanup as an
			// open failure.
			if (dtu.Encrypted)
			{
				document = dtu;
				Di.L(ref document);
				dtu = (SBPDF.TElPDFDocument)document;
				b(false);
				Di.w(26214402, "Cannot encrypt already encrypted file");
			}
			if (dtu.Signed)
			{
				document = dtu;
				Di.L(ref document);
				dtu = (SBPDF.TElPDFDocument)document;
				b(false);
				Di.w(26214407, "Cannot encrypt a signed file");
			}
		}

		protected void CloseDocument(bool success)
		{
			try
			{
				try
				{
					dtu.Close(success);
				}
				catch (Exception ex)
				{
					success = false;
					fQ.S(ex, "Failed to save the file");
				}
			}
			finally
			{
				object document = dtu;
				Di.L(ref document);
				dtu = (SBPDF.TElPDFDocument)document;
				b(success);
			}
		}

		[fZ("Encrypt")]
		public void Encrypt()
		{
			// This check runs before any document is loaded: type 2 needs EncryptionCert or at
			// least one entry in ownCertificates.
			if (encryptionType == 2)
				if (encryptionCert == null && (ownCertificates == null || ownCertificates.Count == 0))
					Di.w(1048578, "No encryption certificate(s) provided");

			SBPDFSecurity.TElPDFPasswordSecurityHandler passwordSecurityHandler = null;
			SBPDFSecurity.TElPDFPublicKeySecurityHandler publicKeySecurityHandler = null;
			bool success = false;
			dub = Di.w();

			this.LoadDocument();
			try
			{
				if (this.eventSink != null)
					this.eventSink.FireNotification("DocumentLoaded", "");

				// Only type 1 selects the password handler; every other value, not just 2, gets
				// the public-key handler.
				if (encryptionType == 1)
				{
					passwordSecurityHandler = new TElPDFPasswordSecurityHandler();
					dtu.EncryptionHandler = passwordSecurityHandler;
				}
				else
				{
					publicKeySecurityHandler = new TElPDFPublicKeySecurityHandler();
					dtu.EncryptionHandler = publicKeySecurityHandler;
				}

				// The algorithm and key length are applied to whichever handler was installed,
				// before the handler-specific fields below.
				this.ConfigureSecurityHandler(dtu.EncryptionHandler);

				if (passwordSecurityHandler != null)
				{
					// Revision 6 is set only for AES256 with hardened key generation; in every
					// other case the handler keeps its own revision.
					if (encryptionAlgorithm == AlgorithmAES256 && hardenedKeyGeneration)
						passwordSecurityHandler.RevisionNumber = 6;
					passwordSecurityHandler.UserPassword = userPassword;
					passwordSecurityHandler.OwnerPassword = ownerPassword;
					privileges.L(passwordSecurityHandler.Permissions);
				}
				else
				{
					if (publicKeySecurityHandler != null)
					{
						// All recipients go into one group and share its permissions. A
						// certificate given both as EncryptionCert and in the list is added twice.
						int recipientGroup = publicKeySecurityHandler.AddRecipientGroup();
						if (encryptionCert != null)
							publicKeySecurityHandler[recipientGroup].AddRecipient(encryptionCert.at_);
						if (ownCertificates != null)
						{
							int upperBound = ownCertificates.Count - 1;
							for (int i = 0; i <= upperBound; i++)
								publicKeySecurityHandler[recipientGroup].AddRecipient(ownCertificates.x(i).at_);
						}

						privileges.L(publicKeySecurityHandler[recipientGroup].Permissions);
						// Di.N(securityHandlerName) decides between the configured name and the
						// default Adobe.PPKLite.
						if (!Di.N(securityHandlerName))
							publicKeySecurityHandler.CustomName = securityHandlerName;
						else
							publicKeySecurityHandler.CustomName = "Adobe.PPKLite";
					}
				}

				dtu.Encrypt();
				success = true;
			}
			finally
			{
				// The document is closed first; the handler that was not chosen is still null when
				// it is passed to Di.L.
				this.CloseDocument(success);
				object handler = passwordSecurityHandler;
				Di.L(ref handler);
				passwordSecurityHandler = (SBPDFSecurity.TElPDFPasswordSecurityHandler)handler;
				handler = publicKeySecurityHandler;
				Di.L(ref handler);
				publicKeySecurityHandler = (SBPDFSecurity.TElPDFPublicKeySecurityHandler)handler;
			}
		}

		[Dv]
		protected string HandlerNameConfig
		{
			get
			{
				return EncryptionSecurityHandlerName;
			}
			set
			{
				EncryptionSecurityHandlerName = value;
			}
		}

		[Dv]
		protected bool HardenedKeyGenerationConfig
		{
			get
			{
				return HardenedKeyGeneration;
			}
			set
			{
				HardenedKeyGeneration = value;
			}
		}

		[Dv]
		protected int RC4KeyBitsConfig
		{
			get
			{
				return RC4KeyBits;
			}
			set
			{
				RC4KeyBits = value;
			}
		}

		public override Dr.Az oB()
		{
			return PDFEncryptor.ComponentClass.Instance;
		}

		private void ConfigureSecurityHandler(SBPDF.TElPDFSecurityHandler handler)
		{
			// Key length is set only for RC4. With RC4 and rc4KeyBits 128, stream and string keys
			// both get 128 bits, while AES256 gets 0 for both.
			int keyBits;
			if (encryptionAlgorithm == AlgorithmRC4)
				keyBits = rc4KeyBits;
			else
				keyBits = 0;
			handler.StreamEncryptionAlgorithm = encryptionAlgorithm;
			handler.StringEncryptionAlgorithm = encryptionAlgorithm;
			handler.StreamEncryptionKeyBits = keyBits;
			handler.StringEncryptionKeyBits = keyBits;
			handler.EncryptMetadata = encryptMetadata;
		}

		protected override string td(string SettingsSubKey)
		{
			// Keys are compared through StringEquals with its flag set to true; unmatched keys
			// fall through to the base class.
			if (SBStrUtils.__Global.StringEquals(SettingsSubKey, "HardenedKeyGeneration", true)) return oB().oi(HardenedKeyGenerationConfig);
			else if (SBStrUtils.__Global.StringEquals(SettingsSubKey, "RC4KeyBits", true)) return oB().oi((long)RC4KeyBitsConfig);
			else if (SBStrUtils.__Global.StringEquals(SettingsSubKey, "EncryptionHandlerName", true)) return oB().oi(HandlerNameConfig);
			else return base.td(SettingsSubKey);
		}

		protected override void s(string SettingsSubKey, string value)
		{
			// The current value is passed to oB().b or oB().tY along with the text, while
			// EncryptionHandlerName is stored exactly as given.
			if (SBStrUtils.__Global.StringEquals(SettingsSubKey, "HardenedKeyGeneration", true)) HardenedKeyGenerationConfig = oB().b(value, HardenedKeyGenerationConfig);
			else if (SBStrUtils.__Global.StringEquals(SettingsSubKey, "RC4KeyBits", true)) RC4KeyBitsConfig = oB().tY(value, RC4KeyBitsConfig);
			else if (SBStrUtils.__Global.StringEquals(SettingsSubKey, "EncryptionHandlerName", true)) HandlerNameConfig = value;
			else base.s(SettingsSubKey, value);
		}

		public PDFEncryptor(object _Event, object _Owner) : base(_Event, _Owner)
		{
			// Defaults are password encryption (type 1), AES256, encrypted metadata, 128 RC4 bits,
			// hardened key generation, empty passwords and handler name, and certificates aliasing
			// the owned list.
			if (_Event is vXN)
				eventSink = (vXN)_Event;
			viv.I();
			encryptionType = 1;
			encryptionAlgorithm = AlgorithmAES256;
			encryptMetadata = true;
			rc4KeyBits = 128;
			hardenedKeyGeneration = true;
			securityHandlerName = "";
			userPassword = "";
			ownerPassword = "";
			encryptionCert = null;
			ownCertificates = new lX();
			certificates = ownCertificates;
			privileges = new vBD();
			AZ.D().x();
		}

		public override void oh()
		{
			object item = encryptionCert;
			Di.L(ref item);
			encryptionCert = (mA)item;
			item = ownCertificates;
			Di.L(ref item);
			ownCertificates = (lX)item;
			// certificates is set to null because it may alias ownCertificates, which has just
			// gone through Di.L.
			certificates = null;
			item = privileges;
			Di.L(ref item);
			privileges = (vBD)item;
			base.oh();
		}

		public string InFile
		{
			get
			{
				return dtx;
			}

			set
			{
				dtx = value;
			}
		}

		public System.IO.Stream InStream
		{
			get
			{
				return dtz;
			}
			set
			{
				dtz = value;
			}
		}

		public byte[] OutBuffer
		{
			get
			{
				return dub;
			}
		}

		public int EncryptionType
		{
			get
			{
				return encryptionType;
			}
			[param: DX("PDFEncryptionType")]
			set
			{
				encryptionType = value;
			}
		}

		public string EncryptionAlgorithm
		{
			get
			{
				// The stored numeric code is mapped to and from its text form through ZX.xL and
				// ZX.xN.
				return ZX.xL(encryptionAlgorithm);
			}
			set
			{
				encryptionAlgorithm = ZX.xN(value);
			}
		}

		public bool EncryptMetadata
		{
			get
			{
				return encryptMetadata;
			}
			set
			{
				encryptMetadata = value;
			}
		}

		public string EncryptionSecurityHandlerName
		{
			get
			{
				return securityHandlerName;
			}
			set
			{
				securityHandlerName = value;
			}
		}

		public int RC4KeyBits
		{
			get
			{
				return rc4KeyBits;
			}
			set
			{
				rc4KeyBits = value;
			}
		}

		public bool HardenedKeyGeneration
		{
			get
			{
				return hardenedKeyGeneration;
			}
			set
			{
				hardenedKeyGeneration = value;
			}
		}

		public vBD Privileges
		{
			get
			{
				return privileges;
			}
		}

		public string UserPassword
		{
			get
			{
				return userPassword;
			}
			set
			{
				userPassword = value;
			}
		}

		public string OwnerPassword
		{
			get
			{
				return ownerPassword;
			}
			set
			{
				ownerPassword = value;
			}
		}

		public mA EncryptionCert
		{
			get
			{
				return encryptionCert;
			}
			set
			{
				// The held certificate goes through Di.L first. A non-null value is not stored
				// itself but cloned into the at_ of a new mA; null leaves the field as Di.L left
				// it.
				object cert = encryptionCert;
				Di.L(ref cert);
				encryptionCert = (mA)cert;
				if (value != null)
				{
					encryptionCert = new mA();
					value.at_.Clone((SBX509.TElX509Certificate)encryptionCert.at_, false);
				}
			}
		}

		public lX Certificates
		{
			get
			{
				return certificates;
			}
			set
			{
				// Assigning the current or owned list does nothing. A different non-null list is
				// passed to ownCertificates.tW, and null clears the owned list; Encrypt reads
				// ownCertificates, not certificates.
				if ((object)value != (object)certificates && (object)value != (object)ownCertificates)
				{
					if (value != null)
					{
						ownCertificates.tW((DQ)value);
						certificates = ownCertificates;
					}
					else
					{
						ownCertificates.Clear();
						certificates = null;
					}
				}
			}
		}

		public class ComponentClass : vBZ.Ui
		{
			internal static readonly PDFEncryptor.ComponentClass Instance;

			static ComponentClass()
			{
				Instance = new PDFEncryptor.ComponentClass();
			}

			public override System.Type oR()
			{
				return typeof(PDFEncryptor);
			}

			public override object C(object _Event, object _Owner)
			{
				return new PDFEncryptor(_Event, _Owner);
			}
		}
	}
}
