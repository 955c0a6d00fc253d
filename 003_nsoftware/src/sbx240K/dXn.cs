/*
 * Encrypts and decrypts office documents through two components that follow one pattern. Settings
 * are held in fields reached through Get/Set methods or named configuration values, and a single
 * call opens the input document, checks it, prepares an encryption handler and writes the result.
 * TSBOfficeEncryptor builds a new handler from its settings and the document format.
 * TSBOfficeDecryptor reads the handler already attached to the document, copies that handler's
 * parameters into its own fields and validates the password, asking an attached host again through
 * an event. Output goes to a file, a caller's stream or an in-memory byte array, and nested
 * TypeInfo singletons create the components and format their configuration values.
 */
using System;
using System.IO;

namespace sbx240K
{
	/// <summary>
	/// Encryption types 1 to 5 each fit exactly one document format, as CheckDocumentFormat
	/// enforces. Type 0 means no explicit choice, and Encrypt then picks CryptoAPI RC4, OpenXML
	/// Standard or OpenOffice from the format alone.
	/// </summary>
	[NamedImpl("OfficeEncryptor", 4357, "")]
	public class TSBOfficeEncryptor : TSBOfficeComponent
	{
		// Encryption types
		internal const int EncryptionTypeBinaryRC4 = 1;
		internal const int EncryptionTypeCryptoAPIRC4 = 2;
		internal const int EncryptionTypeOpenXMLStandard = 3;
		internal const int EncryptionTypeOpenXMLAgile = 4;
		internal const int EncryptionTypeOpenOffice = 5;

		// Algorithm identifiers
		internal const int DefaultHashAlgorithm = 28932;
		internal const int RC4Algorithm = 28673;
		private const int DefaultOpenXMLCipher = 28679;
		private const int DefaultOpenOfficeCipher = 28688;

		// Error codes
		internal const int ErrorInvalidSetup = 1048578;
		internal const int ErrorInvalidValue = 1048580;
		private const int ErrorUnsupportedFormat = 24117250;
		private const int ErrorAlreadyEncrypted = 24117253;
		private const int ErrorNotEncryptable = 24117254;
		internal const int ErrorNotEncrypted = 24117255;
		internal const int ErrorUnsupportedEncryption = 24117256;
		internal const int ErrorInvalidPassword = 24117257;

		// Protected members
		protected TSBOfficeEncryptorHost FODCtl;
		protected string FOutputFileName;
		protected Stream FOutputStream;
		/// <summary>
		/// Receives the encrypted bytes only when neither an output file nor an output stream is
		/// set; otherwise Encrypt leaves it empty.
		/// </summary>
		protected byte[] FOutputDocumentData;
		protected string FPassword;
		protected int FEncryptionType;
		protected int FEncryptionAlgorithm;
		protected bool FEncryptDocumentProperties;
		protected bool FHardenedKeyGeneration;
		protected int FKeyLength;
		protected int FHashAlgorithm;
		protected int FSaltSize;
		protected int FSpinCount;
		protected int FChecksumAlgorithm;
		protected int FGenAlgorithm;
		

		// Private methods
		private void Default()
		{
			// Clean input
			FOutputFileName = "";
			// Restores all user settings to their defaults: no output target, encryption type 0
			// and cipher 0 (both meaning automatic), an empty password, RC4KeyBits 128, salt size
			// 16, spin count 100000, and the default hash for all three hash settings.
			// FOutputDocumentData and the host are not touched.
			FOutputStream = null;
			FEncryptionType = 0;
			FEncryptionAlgorithm = 0;
			FPassword = "";
			FEncryptDocumentProperties = true;
			FHardenedKeyGeneration = true;
			FKeyLength = 128;
			FSaltSize =16;
			FSpinCount = 100000;
			FHashAlgorithm = DefaultHashAlgorithm;
			FChecksumAlgorithm = DefaultHashAlgorithm;
			FGenAlgorithm = DefaultHashAlgorithm;
		}
		

		/// <summary>
		/// Needs FODoc to be open. Returns whether the chosen encryption type suits the document;
		/// type 0 matches no case and passes. Example: type 4 (OpenXML Agile) on a binary document
		/// returns false, and Encrypt raises ErrorInvalidSetup.
		/// </summary>
		protected bool CheckDocumentFormat()
		{
			switch(FEncryptionType)
			{
				case EncryptionTypeBinaryRC4:
				case EncryptionTypeCryptoAPIRC4:
					return FODoc.DocumentFormat == SBOffice.TSBOfficeDocumentFormat.dfBinary;
                case EncryptionTypeOpenXMLStandard:
                case EncryptionTypeOpenXMLAgile:
                    return FODoc.DocumentFormat == SBOffice.TSBOfficeDocumentFormat.dfOpenXML;
				case EncryptionTypeOpenOffice:
					return FODoc.DocumentFormat == SBOffice.TSBOfficeDocumentFormat.dfOpenDocument;				
			}
			
			return true;
		}
		
		
		// Public methods
		public string GetOutputFileName()
		{
			return FOutputFileName;
		}
		public void SetOutputFileName(string AValue)
		{
			FOutputFileName = AValue;
		}
		public Stream GetOutputStream()
		{
			return FOutputStream;
		}
		public void SetOutputStream(Stream AValue)
		{
			FOutputStream = AValue;
		}
		public byte[] GetOutputDocumentData()
		{
			return FOutputDocumentData;
		}
		public string GetPassword()
		{
			return FPassword;
		}
		public void SetPassword(string AValue)
		{
			FPassword = AValue;
		}
		public int GetEncryptionType()
		{
			return FEncryptionType;
		}
		/// <summary>
		/// Values outside 0..5 are not rejected but stored as 0, so a type of 7 turns into
		/// automatic selection.
		/// </summary>
		public void SetEncryptionType(int AValue)
		{
			if (AValue >= 0 && AValue <= EncryptionTypeOpenOffice)
				FEncryptionType = AValue;
			else
				FEncryptionType = 0;
		}
		/// <summary>
		/// A cipher of 0 is reported as "Default" rather than converted by AlgorithmNames.
		/// </summary>
		public string GetEncryptionAlgorithm()
		{
			if (FEncryptionAlgorithm != 0)
				return AlgorithmNames.EncryptionAlgorithmToString(FEncryptionAlgorithm);
			else
				return "Default";
		}
		/// <summary>
		/// Null, empty or the word default (checked with StringCompareIgnoreCase) select 0. Any
		/// other name goes through StringToEncryptionAlgorithm, whose failures are not caught here.
		/// </summary>
		public void SetEncryptionAlgorithm(string AValue)
		{
			if (string.IsNullOrEmpty(AValue) || SBStrUtils.__Global.StringCompareIgnoreCase(AValue, "default") == 0)
				FEncryptionAlgorithm = 0;
			else
				FEncryptionAlgorithm = AlgorithmNames.StringToEncryptionAlgorithm(AValue);
		}
		/// <summary>
		/// An empty name restores DefaultHashAlgorithm. A name that the converter rejects with an
		/// exception becomes ErrorInvalidValue with a fixed message.
		/// </summary>
		public void SetHashAlgorithm(string AValue)
		{
			try
			{
				if (Globals.IsEmpty(AValue))
					FHashAlgorithm = DefaultHashAlgorithm;
				else
					FHashAlgorithm = AlgorithmNames.StringToHashAlgorithm(AValue);
			}
			catch (Exception)
			{
				Globals.RaiseError(ErrorInvalidValue, "Unsupported hash algorithm");
			}
		}
		[EnumProperty("OfficeEncryptionType")]
		public int OfficeEncryptionType
		{
			get
			{	
				return GetEncryptionType();
			}
			set
			{
				SetEncryptionType(value);
			}
		}

		// Protected events

		protected override string GetConfiguration(string aName)
		{
			// Each configuration name handled here maps to one field. RC4KeyBits reads FKeyLength,
			// and the three hash settings are returned as algorithm names. Names that do not match
			// fall through to the base component.
			if (Globals.SameText(aName, "EncryptDocumentProperties"))
				return GetTypeInfo().FormatValue(FEncryptDocumentProperties);
			else if (Globals.SameText(aName, "HardenedKeyGeneration"))
				return GetTypeInfo().FormatValue(FHardenedKeyGeneration);
			else if (Globals.SameText(aName, "RC4KeyBits"))
				return GetTypeInfo().FormatValue((long)FKeyLength);
			else if (Globals.SameText(aName, "HashAlgorithm"))
				return GetTypeInfo().FormatValue(AlgorithmNames.HashAlgorithmToString(FHashAlgorithm));
			else if (Globals.SameText(aName, "SaltSize"))
				return GetTypeInfo().FormatValue((long)FSaltSize);
			else if (Globals.SameText(aName, "SpinCount"))
				return GetTypeInfo().FormatValue((long)FSpinCount);
			else if (Globals.SameText(aName, "ChecksumAlgorithm"))
				return GetTypeInfo().FormatValue(AlgorithmNames.HashAlgorithmToString(FChecksumAlgorithm));
			else if (Globals.SameText(aName, "StartKeyGenerationAlgorithm"))
				return GetTypeInfo().FormatValue(AlgorithmNames.HashAlgorithmToString(FGenAlgorithm));
			return base.GetConfiguration(aName);
		}

		protected override void SetConfiguration(string aName, string aConfiguration)
		{
			// HashAlgorithm goes through SetHashAlgorithm and its empty-to-default mapping, while
			// ChecksumAlgorithm and StartKeyGenerationAlgorithm are converted directly. Numeric
			// values are stored as parsed, without range checks.
			if (Globals.SameText(aName, "EncryptDocumentProperties"))
				this.FEncryptDocumentProperties = GetTypeInfo().ParseBool(aConfiguration);
			else if (Globals.SameText(aName, "HardenedKeyGeneration"))
				this.FHardenedKeyGeneration = GetTypeInfo().ParseBool(aConfiguration);			
			else if (Globals.SameText(aName, "RC4KeyBits"))
				this.FKeyLength = GetTypeInfo().ParseInt(aConfiguration);						
			else if (Globals.SameText(aName, "HashAlgorithm"))
				this.SetHashAlgorithm(GetTypeInfo().ParseString(aConfiguration));
			else if (Globals.SameText(aName, "SaltSize"))
				this.FSaltSize = GetTypeInfo().ParseInt(aConfiguration);						
			else if (Globals.SameText(aName, "SpinCount"))
				this.FSpinCount = GetTypeInfo().ParseInt(aConfiguration);						
			else if (Globals.SameText(aName, "ChecksumAlgorithm"))
				this.FChecksumAlgorithm = AlgorithmNames.StringToHashAlgorithm(GetTypeInfo().ParseString(aConfiguration));						
			else if (Globals.SameText(aName, "StartKeyGenerationAlgorithm"))
				this.FGenAlgorithm = AlgorithmNames.StringToHashAlgorithm(GetTypeInfo().ParseString(aConfiguration));						
			else
				base.SetConfiguration(aName, aConfiguration);
		}

		protected override void DoInit()
		{
			// Base initialization runs first, then this component's settings return to their
			// defaults.
			base.DoInit();
			Default();
		}
		
		public TSBOfficeEncryptor(object AOwner, object AControl) : base(AOwner, AControl)
		{
			// Only a TSBOfficeEncryptorHost owner becomes FODCtl; with any other owner, Encrypt
			// skips the DocumentLoaded notification.
			if (AOwner is TSBOfficeEncryptorHost)
				FODCtl = (TSBOfficeEncryptorHost)AOwner;
			Default();
			OEM.GetInstance().SetProdID();
		}

		public override void Reset()
		{
			base.Reset();
		}
		
		[ExportedMethod("Encrypt")]
		public void Encrypt()
		{
			// A file name and a stream given together are rejected before the document is opened.
			if (!Globals.IsEmpty(FOutputFileName) && (FOutputStream != null))
				Globals.RaiseError(ErrorInvalidSetup, "Either output filename or output stream should be specified, but not both");
			// The handler locals start as null so that the finally block can free whichever one
			// was created, whatever branch ran.
			SBOfficeSecurity.TElOfficeBinaryRC4EncryptionHandler LBinaryHandler = null;
			SBOfficeSecurity.TElOfficeBinaryRC4CryptoAPIEncryptionHandler LCryptoAPIHandler = null;
			SBOfficeSecurity.TElOfficeOpenXMLStandardEncryptionHandler LXMLStandardHandler = null;
			SBOfficeSecurity.TElOfficeOpenXMLAgileEncryptionHandler LXMLAgileHandler = null;
			SBOfficeSecurity.TElOpenOfficeEncryptionHandler LOpenOfficeHandler = null;
			// Cleared before the document is opened so that a failed run does not leave bytes from
			// a previous call.
			FOutputDocumentData = Globals.EmptyBytes();
			// OpenDocument is outside the try, so the DoFinal call in the finally block runs only
			// once the document has been opened.
			OpenDocument();
			
			try
			{        
				FireEvent(0, "OfficeEncryptor.AfterOpenDocument.OfficeDocument", FODoc);
				
				if (FODCtl != null)
					FODCtl.FireNotification("DocumentLoaded", "");
					
	        	// The checks run in this order: already encrypted, not encryptable, then a type
	        	// and format mismatch. Each one raises its own error code.
	        	if (FODoc.IsEncrypted)
	        		Globals.RaiseError(ErrorAlreadyEncrypted, "The document is already encrypted");
	        	if (!FODoc.Encryptable)
        			Globals.RaiseError(ErrorNotEncryptable, "The document cannot be encrypted");
	            if (!CheckDocumentFormat())
					Globals.RaiseError(ErrorInvalidSetup, "Selected encryption type cannot be used with the document format");
					            
				// For a binary document, only type 1 selects the plain RC4 handler. Type 2 or 0
				// selects the CryptoAPI handler, which also takes the key length,
				// property-encryption and hardened-key settings.
				if (FODoc.DocumentFormat == SBOffice.TSBOfficeDocumentFormat.dfBinary)
				{
					if (FEncryptionType == EncryptionTypeBinaryRC4)
					{
		            	LBinaryHandler = new SBOfficeSecurity.TElOfficeBinaryRC4EncryptionHandler(null);
		            	LBinaryHandler.Password = FPassword;
		            	FODoc.EncryptionHandler = LBinaryHandler;
					}
		            else
		            {
		            	LCryptoAPIHandler = new SBOfficeSecurity.TElOfficeBinaryRC4CryptoAPIEncryptionHandler(null);
		            	LCryptoAPIHandler.KeyLength = FKeyLength;
		            	LCryptoAPIHandler.EncryptDocumentProperties = FEncryptDocumentProperties;
		            	LCryptoAPIHandler.HardenedKeyGeneration = FHardenedKeyGeneration;
		            	LCryptoAPIHandler.Password = FPassword;
		            	FODoc.EncryptionHandler = LCryptoAPIHandler;		            	
		            }
				}
				else if (FODoc.DocumentFormat == SBOffice.TSBOfficeDocumentFormat.dfOpenXML)
				{
					// For an OpenXML document, only type 4 selects Agile; type 3 or 0 selects
					// Standard.
					if (FEncryptionType == EncryptionTypeOpenXMLAgile)
					{
						LXMLAgileHandler = new SBOfficeSecurity.TElOfficeOpenXMLAgileEncryptionHandler(null);
						// A cipher of 0 is resolved to DefaultOpenXMLCipher before the key
						// encryptor is set up, because the key encryptor below copies the
						// handler's already resolved cipher.
						if (FEncryptionAlgorithm == 0)
							LXMLAgileHandler.CipherAlgorithm = DefaultOpenXMLCipher;
						else
							LXMLAgileHandler.CipherAlgorithm = FEncryptionAlgorithm;
						LXMLAgileHandler.HashAlgorithm = FHashAlgorithm;
						LXMLAgileHandler.SaltSize = FSaltSize;
						int LIndex;
						// The password becomes a key encryptor at the returned index. That
						// encryptor gets the same cipher, hash and salt size as the handler, plus
						// the spin count.
						LIndex = LXMLAgileHandler.AddPasswordKeyEncryptor(FPassword);
						SBOfficeSecurity.TElOfficeOpenXMLPasswordKeyEncryptor TmpPKE = LXMLAgileHandler[LIndex] as SBOfficeSecurity.TElOfficeOpenXMLPasswordKeyEncryptor;
						TmpPKE.CipherAlgorithm = LXMLAgileHandler.CipherAlgorithm;
						TmpPKE.HashAlgorithm = FHashAlgorithm;
						TmpPKE.SpinCount = FSpinCount;
						TmpPKE.SaltSize = FSaltSize;
						FODoc.EncryptionHandler = LXMLAgileHandler;
					}
		            else
		            {
		            	LXMLStandardHandler = new SBOfficeSecurity.TElOfficeOpenXMLStandardEncryptionHandler(null);
						if (FEncryptionAlgorithm == 0)
							LXMLStandardHandler.EncryptionAlgorithm = DefaultOpenXMLCipher;
						else
							LXMLStandardHandler.EncryptionAlgorithm = FEncryptionAlgorithm;
		            	LXMLStandardHandler.Password = FPassword;
		            	FODoc.EncryptionHandler = LXMLStandardHandler;
		            }
				}
				else if (FODoc.DocumentFormat == SBOffice.TSBOfficeDocumentFormat.dfOpenDocument)
				{
					// For an OpenDocument file, a cipher of 0 resolves to DefaultOpenOfficeCipher,
					// and the checksum and start-key-generation hashes come from their own
					// settings.
					LOpenOfficeHandler = new SBOfficeSecurity.TElOpenOfficeEncryptionHandler(null);
					if (FEncryptionAlgorithm == 0)
						LOpenOfficeHandler.EncryptionAlgorithm = DefaultOpenOfficeCipher;
					else
						LOpenOfficeHandler.EncryptionAlgorithm = FEncryptionAlgorithm;
					LOpenOfficeHandler.ChecksumAlgorithm = FChecksumAlgorithm;
					LOpenOfficeHandler.StartKeyGenerationAlgorithm = FGenAlgorithm;
					LOpenOfficeHandler.Password = FPassword;
					FODoc.EncryptionHandler = LOpenOfficeHandler;
				}
				else
					Globals.RaiseError(ErrorUnsupportedFormat, "Unsupported document format");

				// Any exception raised while writing, including one from file creation, is
				// rethrown through RaiseIOError.
				try
				{
	            	FireEvent(0, "OfficeEncryptor.BeforeEncrypt.OfficeDocument", FODoc);
	            	// Output choice: a file name wins; with no stream, the bytes are kept in
	            	// FOutputDocumentData; otherwise the caller's stream is written to and not
	            	// disposed here.
	            	if (!Globals.IsEmpty(FOutputFileName))
	            	{
		            	using (Stream LOutputStream = Helpers.CreateFile(FOutputFileName))
							FODoc.EncryptTo(LOutputStream);
	            	}
					else if (FOutputStream == null)
					{
						using (MemoryStream LOutputStream = new MemoryStream())
						{
							FODoc.EncryptTo(LOutputStream);
							// The bytes are read before the using block disposes the memory
							// stream.
							FOutputDocumentData = Helpers.StreamToBytes(LOutputStream);
						}
					}
					else
						FODoc.EncryptTo(FOutputStream);
				}
				catch (Exception E)
				{
					Helpers.RaiseIOError(E);
				}	
			}
			finally
			{
				// DoFinal runs first. Each handler local is then copied into an object variable,
				// because FreeAndNil takes a ref object parameter and a typed local cannot be
				// passed by ref as object.
				DoFinal();
				object LHandler;
				LHandler = LBinaryHandler;
				Globals.FreeAndNil(ref LHandler);
				LHandler = LCryptoAPIHandler;
				Globals.FreeAndNil(ref LHandler);
				LHandler = LXMLStandardHandler;
				Globals.FreeAndNil(ref LHandler);
				LHandler = LXMLAgileHandler;
				Globals.FreeAndNil(ref LHandler);
				LHandler = LOpenOfficeHandler;
				Globals.FreeAndNil(ref LHandler);
			}			
		}

		/// <summary>
		/// The shared TypeInfo instance is the one GetConfiguration and SetConfiguration use to
		/// format and parse values.
		/// </summary>
		public override SBProps.TypeInfo GetTypeInfo()
		{
			return EncryptorTypeInfo.Instance;
		}

		/// <summary>
		/// Type descriptor that creates encryptor instances; one static Instance is shared by all
		/// components of this type.
		/// </summary>
		public class EncryptorTypeInfo : TSBOfficeComponent.ComponentTypeInfo
		{
			internal static readonly EncryptorTypeInfo Instance = new EncryptorTypeInfo();

			public override Type GetComponentType()
			{
				return typeof(TSBOfficeEncryptor);
			}

			public override object CreateInstance(object AOwner, object AControl)
			{
				return new TSBOfficeEncryptor(AOwner, AControl);
			}
		}
	}
	
	/// <summary>
	/// Mirrors the encryptor's settings, but here they are filled in from the encrypted document
	/// during Decrypt and read back through GetConfiguration.
	/// </summary>
	[NamedImpl("OfficeDecryptor", 4358, "")]
	public class TSBOfficeDecryptor : TSBOfficeComponent
	{
		// Protected members
		protected TSBOfficeDecryptorHost FDecCtl;
		protected string FOutputFileName;
		protected Stream FOutputStream;
		protected byte[] FOutputDocumentData;
		protected string FPassword;
		/// <summary>
		/// Set by Decrypt to the TSBOfficeEncryptor type constant that matches the document's
		/// handler. It stays 0 until a handler has been detected.
		/// </summary>
		protected int FOfficeEncryptionType;
		protected int FEncryptionAlgorithm;
		protected bool FEncryptDocumentProperties;
		protected bool FHardenedKeyGeneration;
		protected int FKeyLength;
		protected int FHashAlgorithm;
		protected int FSaltSize;
		protected int FSpinCount;
		protected int FChecksumAlgorithm;
		protected int FGenAlgorithmm;
		

		// Private methods
		private void Default()
		{
			// Clean input
			FOutputFileName = "";
			FOutputStream = null;
			FOfficeEncryptionType = 0;
			FEncryptionAlgorithm = 0;
			FPassword = "";
			FEncryptDocumentProperties = true;
			FHardenedKeyGeneration = true;
			FKeyLength = 128;
			FSaltSize =16;
			FSpinCount = 100000;
			FHashAlgorithm = TSBOfficeEncryptor.DefaultHashAlgorithm;
			FChecksumAlgorithm = TSBOfficeEncryptor.DefaultHashAlgorithm;
			FGenAlgorithmm = TSBOfficeEncryptor.DefaultHashAlgorithm;
		}
		

		/// <summary>
		/// Returns the retry flag, which is true when there is no host. With a host, the flag
		/// starts as true and the DecryptionPasswordNeeded event may change it. Decrypt raises an
		/// invalid-password error when the flag comes back true and the password still fails, and
		/// asks again when it comes back false.
		/// </summary>
		protected bool RequestDecryptionPassword()
		{
			if (FDecCtl == null)
				return true;
			else
			{
				bool[] LRetry = Globals.CreateBoolRef(true);
				FDecCtl.FireDecryptionPasswordNeeded(LRetry);
				return Globals.GetBoolRef(LRetry);
			}
		}

	    #region Public methods

		public string GetOutputFileName()
		{
			return FOutputFileName;
		}
		public void SetOutputFileName(string AValue)
		{
			FOutputFileName = AValue;
		}
		public Stream GetOutputStream()
		{
			return FOutputStream;
		}
		public void SetOutputStream(Stream AValue)
		{
			FOutputStream = AValue;
		}
		public byte[] GetOutputDocumentData()
		{
			return FOutputDocumentData;
		}
		public string GetPassword()
		{
			return FPassword;
		}
		public void SetPassword(string AValue)
		{
			FPassword = AValue;
		}
		public int GetEncryptionType()
		{
			return FOfficeEncryptionType;
		}
		/// <summary>
		/// Unlike the encryptor, a cipher of 0 is reported as an empty string.
		/// </summary>
		public string GetEncryptionAlgorithm()
		{
			if (FEncryptionAlgorithm != 0)
				return AlgorithmNames.EncryptionAlgorithmToString(FEncryptionAlgorithm);
			else
				return "";
		}
		/// <summary>
		/// Read-only here, because the type is taken from the document during Decrypt.
		/// </summary>
		[EnumProperty("OfficeEncryptionType")]
		public int OfficeEncryptionType
		{
			get
			{
				return GetEncryptionType();
			}
		}

        #endregion



		// Protected events

		protected override string GetConfiguration(string aName)
		{
			// Returns the parameters recorded by the last Decrypt, or the defaults if Decrypt has
			// not run.
			if (SBStrUtils.__Global.StringEquals(aName, "EncryptDocumentProperties", true))
				return GetTypeInfo().FormatValue(FEncryptDocumentProperties);
			else if (SBStrUtils.__Global.StringEquals(aName, "HardenedKeyGeneration", true))
				return GetTypeInfo().FormatValue(FHardenedKeyGeneration);
			else if (SBStrUtils.__Global.StringEquals(aName, "RC4KeyBits", true))
				return GetTypeInfo().FormatValue((long)FKeyLength);
			else if (SBStrUtils.__Global.StringEquals(aName, "HashAlgorithm", true))
				return GetTypeInfo().FormatValue(AlgorithmNames.HashAlgorithmToString(FHashAlgorithm));
			else if (SBStrUtils.__Global.StringEquals(aName, "SaltSize", true))
				return GetTypeInfo().FormatValue((long)FSaltSize);
			else if (SBStrUtils.__Global.StringEquals(aName, "SpinCount", true))
				return GetTypeInfo().FormatValue((long)FSpinCount);
			else if (SBStrUtils.__Global.StringEquals(aName, "ChecksumAlgorithm", true))
				return GetTypeInfo().FormatValue(AlgorithmNames.HashAlgorithmToString(FChecksumAlgorithm));
			else if (SBStrUtils.__Global.StringEquals(aName, "StartKeyGenerationAlgorithm", true))
				return GetTypeInfo().FormatValue(AlgorithmNames.HashAlgorithmToString(FGenAlgorithmm));
			return base.GetConfiguration(aName);
		}

		protected override void SetConfiguration(string aName, string aConfiguration)
		{
			// Every name is passed to the base, so the settings reported by GetConfiguration
			// cannot be set on the decryptor.
			base.SetConfiguration(aName, aConfiguration);	
		}

		protected override void DoInit()
		{
			base.DoInit();
			Default();
		}
		
		public TSBOfficeDecryptor(object AOwner, object AControl) : base(AOwner, AControl)
		{
			// Only a TSBOfficeDecryptorHost owner can supply passwords through events. With any
			// other owner, RequestDecryptionPassword returns true, so a wrong password ends in an
			// error after one more check.
			if (AOwner is TSBOfficeDecryptorHost)
				FDecCtl = (TSBOfficeDecryptorHost)(AOwner);
			Default();
			OEM.GetInstance().SetProdID();
		}

		public override void Reset()
		{
			base.Reset();
		}
		
		[ExportedMethod("Decrypt")]
		public void Decrypt()
		{       
			// Same output rule as Encrypt: a file name or a stream, not both.
			if (!Globals.IsEmpty(FOutputFileName) && (FOutputStream != null))
				Globals.RaiseError(TSBOfficeEncryptor.ErrorInvalidSetup, "Either output filename or output stream should be specified, but not both");
			FOutputDocumentData = Globals.EmptyBytes();
			OpenDocument();

            try
			{
				FireEvent(0, "OfficeDecryptor.AfterOpenDocument.OfficeDocument", FODoc);
				
				if (FDecCtl != null)
					FDecCtl.FireNotification("DocumentLoaded", "");
					
				// The document must be encrypted and must have a handler. A handler that is
				// unassigned and one of an unknown class both end in ErrorUnsupportedEncryption.
				if (!FODoc.IsEncrypted)
					Globals.RaiseError(TSBOfficeEncryptor.ErrorNotEncrypted, "The document is not encrypted");
				if (!Helpers.Assigned(FODoc.EncryptionHandler))
					Globals.RaiseError(TSBOfficeEncryptor.ErrorUnsupportedEncryption, "Unsupported encryption type");
				
				// Each branch first records the type and parameters of the document's handler, so
				// these are set even if the password check then fails. Example: with no host and
				// an empty password, the first check gives false; RequestDecryptionPassword
				// returns true, the password is still empty, and the invalid-password error is
				// raised.
				if (FODoc.EncryptionHandler is SBOfficeSecurity.TElOfficeBinaryRC4EncryptionHandler)
				{
					SBOfficeSecurity.TElOfficeBinaryRC4EncryptionHandler LRC4Handler = FODoc.EncryptionHandler as SBOfficeSecurity.TElOfficeBinaryRC4EncryptionHandler;
					FOfficeEncryptionType = TSBOfficeEncryptor.EncryptionTypeBinaryRC4;
					FEncryptionAlgorithm = TSBOfficeEncryptor.RC4Algorithm;				
					bool LResult;
					if (!string.IsNullOrEmpty(FPassword))
					{
						LRC4Handler.Password = FPassword;
						LResult = LRC4Handler.IsPasswordValid();
					}
					else
						LResult = false;
					// FPassword is read again after each request, so a password stored during the
					// event is tried. An empty password counts as invalid without calling the
					// handler.
					while (!LResult)
					{
						bool LRetry = RequestDecryptionPassword();
						if (!string.IsNullOrEmpty(FPassword))
						{
							LRC4Handler.Password = FPassword;
							LResult = LRC4Handler.IsPasswordValid();
						}
						else
							LResult = false;
						if (!LResult && LRetry)
							Globals.RaiseError(TSBOfficeEncryptor.ErrorInvalidPassword, "Invalid password");
					}
				}
				else if (FODoc.EncryptionHandler is SBOfficeSecurity.TElOfficeBinaryRC4CryptoAPIEncryptionHandler)
				{
					SBOfficeSecurity.TElOfficeBinaryRC4CryptoAPIEncryptionHandler LRC4Handler = FODoc.EncryptionHandler as SBOfficeSecurity.TElOfficeBinaryRC4CryptoAPIEncryptionHandler;
					FOfficeEncryptionType = TSBOfficeEncryptor.EncryptionTypeCryptoAPIRC4;
					FEncryptionAlgorithm = TSBOfficeEncryptor.RC4Algorithm;				
					// The CryptoAPI handler also reports its key length and the two key-generation
					// flags, which become readable through GetConfiguration.
					FKeyLength = LRC4Handler.KeyLength;
					FEncryptDocumentProperties = LRC4Handler.EncryptDocumentProperties;
					FHardenedKeyGeneration = LRC4Handler.HardenedKeyGeneration;
					bool LResult;
					if (!string.IsNullOrEmpty(FPassword))
					{
						LRC4Handler.Password = FPassword;
						LResult = LRC4Handler.IsPasswordValid();
					}
					else
						LResult = false;
					while (!LResult)
					{
						bool LRetry = RequestDecryptionPassword();
						if (!string.IsNullOrEmpty(FPassword))
						{
							LRC4Handler.Password = FPassword;
							LResult = LRC4Handler.IsPasswordValid();
						}
						else
							LResult = false;
						if (!LResult && LRetry)
							Globals.RaiseError(TSBOfficeEncryptor.ErrorInvalidPassword, "Invalid password");
					}
				}
				else if (FODoc.EncryptionHandler is SBOfficeSecurity.TElOfficeOpenXMLStandardEncryptionHandler)
				{
					SBOfficeSecurity.TElOfficeOpenXMLStandardEncryptionHandler LCryptoAPIHandler = FODoc.EncryptionHandler as SBOfficeSecurity.TElOfficeOpenXMLStandardEncryptionHandler;
					FOfficeEncryptionType = TSBOfficeEncryptor.EncryptionTypeOpenXMLStandard;
					FEncryptionAlgorithm = LCryptoAPIHandler.EncryptionAlgorithm;
					bool LResult;
					if (!string.IsNullOrEmpty(FPassword))
					{
						LCryptoAPIHandler.Password = FPassword;
						LResult = LCryptoAPIHandler.IsPasswordValid();
					}
					else
						LResult = false;
					while (!LResult)
					{
						bool LRetry = RequestDecryptionPassword();
						if (!string.IsNullOrEmpty(FPassword))
						{
							LCryptoAPIHandler.Password = FPassword;
							LResult = LCryptoAPIHandler.IsPasswordValid();
						}
						else
							LResult = false;
						if (!LResult && LRetry)
							Globals.RaiseError(TSBOfficeEncryptor.ErrorInvalidPassword, "Invalid password");
					}
				}
				else if (FODoc.EncryptionHandler is SBOfficeSecurity.TElOfficeOpenXMLAgileEncryptionHandler)
				{
					SBOfficeSecurity.TElOfficeOpenXMLAgileEncryptionHandler LAgileHandler = FODoc.EncryptionHandler as SBOfficeSecurity.TElOfficeOpenXMLAgileEncryptionHandler;
					FOfficeEncryptionType = TSBOfficeEncryptor.EncryptionTypeOpenXMLAgile;
					FEncryptionAlgorithm = LAgileHandler.CipherAlgorithm;
					FHashAlgorithm = LAgileHandler.HashAlgorithm;
					FSaltSize = LAgileHandler.SaltSize;
					bool LResult;
					// Agile documents can hold several key encryptors, so the password test goes
					// through TrySolveAgilePassword instead of the handler itself.
					LResult = TrySolveAgilePassword(LAgileHandler);
					while (!LResult)
					{
						bool LRetry = RequestDecryptionPassword();
						LResult = TrySolveAgilePassword(LAgileHandler);
						if (!LResult && LRetry)
							Globals.RaiseError(TSBOfficeEncryptor.ErrorInvalidPassword, "Invalid password");
					}				
				}
				else if (FODoc.EncryptionHandler is SBOfficeSecurity.TElOpenOfficeEncryptionHandler)
				{
					SBOfficeSecurity.TElOpenOfficeEncryptionHandler LOfficeCryptHandler = FODoc.EncryptionHandler as SBOfficeSecurity.TElOpenOfficeEncryptionHandler;
					FOfficeEncryptionType = TSBOfficeEncryptor.EncryptionTypeOpenOffice;
					FEncryptionAlgorithm = LOfficeCryptHandler.EncryptionAlgorithm;
					// The OpenOffice handler's checksum and start-key-generation hashes are copied
					// so that GetConfiguration reports them.
					FChecksumAlgorithm = LOfficeCryptHandler.ChecksumAlgorithm;
					FGenAlgorithmm = LOfficeCryptHandler.StartKeyGenerationAlgorithm;					
					bool LResult;
					if (!string.IsNullOrEmpty(FPassword))
					{
						LOfficeCryptHandler.Password = FPassword;
						LResult = LOfficeCryptHandler.IsPasswordValid();
					}
					else
						LResult = false;
					while (!LResult)
					{
						bool LRetry = RequestDecryptionPassword();
						if (!string.IsNullOrEmpty(FPassword))
						{
							LOfficeCryptHandler.Password = FPassword;
							LResult = LOfficeCryptHandler.IsPasswordValid();
						}
						else
							LResult = false;
						if (!LResult && LRetry)
							Globals.RaiseError(TSBOfficeEncryptor.ErrorInvalidPassword, "Invalid password");
					}
				}
				else
					Globals.RaiseError(TSBOfficeEncryptor.ErrorUnsupportedEncryption, "Unsupported encryption type");

				// Writing follows the same three-way output choice as Encrypt and passes errors
				// through RaiseIOError.
				try
				{
	            	FireEvent(0, "OfficeDecryptor.BeforeDecrypt.OfficeDocument", FODoc);
	            	if (!Globals.IsEmpty(FOutputFileName))
	            	{
		            	using (Stream LOutputStream = Helpers.CreateFile(FOutputFileName))
							FODoc.DecryptTo(LOutputStream);
	            	}
					else if (FOutputStream == null)
					{
						using (MemoryStream LOutputStream = new MemoryStream())
						{
							FODoc.DecryptTo(LOutputStream);
							FOutputDocumentData = Helpers.StreamToBytes(LOutputStream);
						}
					}
					else
						FODoc.DecryptTo(FOutputStream);
				}
				catch (Exception E)
				{
					Helpers.RaiseIOError(E);
				}
			}
			finally
			{
				// DoFinal pairs with the OpenDocument call made before the try. The decryptor
				// creates no handlers of its own, so nothing else is freed.
				DoFinal();
			}
		}

		public override SBProps.TypeInfo GetTypeInfo()
		{
			return DecryptorTypeInfo.Instance;
		}

		/// <summary>
		/// Tries FPassword on each password key encryptor in order and stops at the first one that
		/// accepts it; other kinds of encryptor are skipped. FSpinCount is overwritten before each
		/// test, so after a match it holds the matching encryptor's spin count, and after no match
		/// that of the last one tried. An empty password returns false without touching any
		/// encryptor.
		/// </summary>
		private bool TrySolveAgilePassword(SBOfficeSecurity.TElOfficeOpenXMLAgileEncryptionHandler AAgileHandler)
		{
			bool Result = false;
			if (string.IsNullOrEmpty(FPassword))
				return Result;
			int LIDx;
			SBOfficeSecurity.TElOfficeOpenXMLPasswordKeyEncryptor LKeyEncryptor;
			LIDx = 0;
			while (LIDx < AAgileHandler.KeyEncryptorCount)
			{
				if (AAgileHandler[LIDx] is SBOfficeSecurity.TElOfficeOpenXMLPasswordKeyEncryptor)
				{
					LKeyEncryptor = AAgileHandler[LIDx] as SBOfficeSecurity.TElOfficeOpenXMLPasswordKeyEncryptor;
					FSpinCount = LKeyEncryptor.SpinCount;
					LKeyEncryptor.Password = FPassword;
					if (LKeyEncryptor.IsPasswordValid())
					{
						Result = true;
						return Result;
					}
				}
				LIDx++;
			}
			return Result;
		}

		/// <summary>
		/// Type descriptor that creates decryptor instances, with the same shape as the
		/// encryptor's.
		/// </summary>
		public class DecryptorTypeInfo : TSBOfficeComponent.ComponentTypeInfo
		{
			internal static readonly DecryptorTypeInfo Instance = new DecryptorTypeInfo();

			public override Type GetComponentType()
			{
				return typeof(TSBOfficeDecryptor);
			}

			public override object CreateInstance(object AOwner, object AControl)
			{
				return new TSBOfficeDecryptor(AOwner, AControl);
			}
		}
	}
}
