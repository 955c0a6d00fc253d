/*
 * Encrypts a message for one recipient, using either a recipient certificate or a symmetric key,
 * and wraps a TElMessageEncryptor that holds the algorithm, key size, options and attribute
 * collections. Callers set the input, output, key material and EncryptionKind through the
 * properties or through the string-keyed GetSetting and SetSetting. Encrypt then checks these
 * values, adjusts the algorithm for the chosen kind, and fills a temporary certificate store and
 * the attribute collections. It opens the input and output streams, runs the encryptor, and frees
 * only the streams it opened itself. The constructor creates every owned object, and Detach frees
 * them.
 */
using System;
using System.IO;
using SBConstants;
using SBX509;
using SBCustomCertStorage;
using SBMessages;

#pragma warning disable 0067
#pragma warning disable 0219
#pragma warning disable 0168
namespace CadesSigning
{
    /// <include file='MessageEncryptor.xml' path='remarks/desc[@id="class"]'/>
    ///<category>Encryption</category>    
	[ComponentAttribute("MessageEncryptor", 279, "MessageEncryptor Class")]
	public class MessageEncryptorComponent : ProviderSettings
    {
		/// <summary>
		/// Setters write straight into this encryptor, so its state carries over between Encrypt
		/// calls; Encrypt's algorithm substitutions stay in place afterwards and show up in
		/// GetAlgorithm.
		/// </summary>
		protected internal SBMessages.TElMessageEncryptor FMessageEncryptor;
		/// <summary>
		/// Component-owned clone of the caller's certificate; null means no certificate is set.
		/// </summary>
		protected internal CertificateInfo CertificateHolder;
		protected internal byte[] SymmetricKeyBytes;
		protected internal String InputFilePath2;
		protected internal String OutputFilePath;
		protected internal System.IO.Stream InputSource;
		protected internal System.IO.Stream OutputSink;
		protected internal byte[] InputBytes;
		protected internal byte[] OutputBytes;
		/// <summary>
		/// Selects the key path in Encrypt: 1 and 3 need CertificateHolder, 2 needs
		/// SymmetricKeyBytes, 0 is rejected. The constructor sets it to 1.
		/// </summary>
		protected internal int EncryptionKind;
		/// <summary>
		/// The two Target fields are what Encrypt copies from. Each refers to its owned list, or is
		/// null after null was passed to the matching setter.
		/// </summary>
		protected internal SignatureAttributeList UbribemexatedAttributesTarget;
		protected internal SignatureAttributeList AuthenticatedAttributesTarget;
		protected internal SignatureAttributeList AuthenticatedAttributes;
		protected internal SignatureAttributeList UbribemexatedAttributes;
		protected internal String TempPath;

	    public bool GetNoOuterContentInfo()
	    {
		    // Reads only bit 0x2 of EncryptionOptions; for example, options 0x3 give true.
		    int tmp = FMessageEncryptor.EncryptionOptions;
		    bool _result = (tmp & 0x2) == 0x2;
		    return _result;
	    }

	    /// <summary>
	    /// Sets or clears bit 0x2 alone, so other option bits keep their values; clearing it on 0x3
	    /// leaves 0x1.
	    /// </summary>
	    public void SetNoOuterContentInfo(bool _param)
	    {
		    if (_param)
		    {
			    FMessageEncryptor.EncryptionOptions |= 0x2;
		    }
		    else
		    {
			    FMessageEncryptor.EncryptionOptions &= ~0x2;
		    }
	    }

		/// <summary>
		/// Matches names case-insensitively by upper-casing both sides, so "useoaep" matches
		/// "UseOAEP"; values are formatted through this class's factory, and unknown names go to
		/// the base class.
		/// </summary>
		protected internal override String GetSetting(String attrid)
		{
			if (attrid.ToUpper() == "UseUndefSize".ToUpper())
				return GetFactory().FormatBool(FMessageEncryptor.UseUndefSize);
			else if (attrid.ToUpper() == "NoOuterContentInfo".ToUpper())
				return GetFactory().FormatBool(GetNoOuterContentInfo());
			else if (attrid.ToUpper() == "UseOAEP".ToUpper())
				return GetFactory().FormatBool(FMessageEncryptor.UseOAEP);
			else if (attrid.ToUpper() == "OAEPHashAlgorithm".ToUpper())
				return GetFactory().FormatString(AlgorithmMapper.HashAlgorithmToString(FMessageEncryptor.OAEPHashAlgorithm));
			else if (attrid.ToUpper() == "TempPath".ToUpper())
				return GetFactory().FormatString(TempPath);
			else
				return base.GetSetting (attrid);
		}

		/// <summary>
		/// Mirrors GetSetting: each recognised name is parsed through the factory into the
		/// encryptor or TempPath, and anything else goes to the base class.
		/// </summary>
		protected internal override void SetSetting(String attrid, String attrval)
		{
			if (attrid.ToUpper() == "UseUndefSize".ToUpper())
				FMessageEncryptor.UseUndefSize = GetFactory().ParseBool(attrval);
            else if (attrid.ToUpper() == "NoOuterContentInfo".ToUpper())
                SetNoOuterContentInfo(GetFactory().ParseBool(attrval));
			else if (attrid.ToUpper() == "UseOAEP".ToUpper())
				FMessageEncryptor.UseOAEP = GetFactory().ParseBool(attrval);
			else if (attrid.ToUpper() == "OAEPHashAlgorithm".ToUpper())
				FMessageEncryptor.OAEPHashAlgorithm = AlgorithmMapper.StringToHashAlgorithm(GetFactory().ParseString(attrval));
			else if (attrid.ToUpper() == "TempPath".ToUpper())
				TempPath = GetFactory().ParseString(attrval);
			else
				base.SetSetting (attrid, attrval);
		}

	    public string GetInputFilePath()
	    {
		    string _result = InputFilePath2;
		    return _result;
	    }

	    public void SetInputFilePath(string _param)
	    {
		    InputFilePath2 = _param;
	    }

	    public string GetOutputFilePath()
	    {
		    string _result = OutputFilePath;
		    return _result;
	    }

	    public void SetOutputFilePath(string _param)
	    {
		    OutputFilePath = _param;
	    }

	    public System.IO.Stream GetInputSource()
	    {
		    System.IO.Stream _result = InputSource;
		    return _result;
	    }

	    public void SetInputSource(System.IO.Stream _param)
	    {
		    InputSource = _param;
	    }

	    public System.IO.Stream GetOutputSink()
	    {
		    System.IO.Stream _result = OutputSink;
		    return _result;
	    }

	    public void SetOutputSink(System.IO.Stream _param)
	    {
		    OutputSink = _param;
	    }

	    public byte[] GetInputBytes()
	    {
		    byte[] _result = InputBytes;
		    return _result;
	    }

	    public void SetInputBytes(byte[] _param)
	    {
		    InputBytes = ErrorUtils.CloneArray(_param);
	    }

	    /// <summary>
	    /// Filled only when Encrypt writes to neither an output file nor a stream; each Encrypt
	    /// call resets it first.
	    /// </summary>
	    public byte[] GetOutputBytes()
	    {
		    byte[] _result = OutputBytes;
		    return _result;
	    }

	    public string GetAlgorithm()
	    {
		    string _result = AlgorithmMapper.CipherAlgorithmToString(FMessageEncryptor.Algorithm);
		    return _result;
	    }

	    public void SetAlgorithm(string _param)
	    {
		    FMessageEncryptor.Algorithm = AlgorithmMapper.StringToCipherAlgorithm(_param);
	    }

	    public int GetBitsInKey()
	    {
		    int _result = FMessageEncryptor.BitsInKey;
		    return _result;
	    }

	    public void SetBitsInKey(int _param)
	    {
		    FMessageEncryptor.BitsInKey = _param;
	    }

	    public CertificateInfo GetCertificate()
	    {
		    CertificateInfo _result = CertificateHolder;
		    return _result;
	    }

	    /// <summary>
	    /// Frees the current holder before anything else, so passing null just clears the
	    /// certificate; a non-null argument is cloned into a new CertificateInfo owned by this
	    /// component.
	    /// </summary>
	    public void SetCertificate(CertificateInfo _param)
	    {
		    object tmp1 = CertificateHolder; ErrorUtils.FreeAndNil(ref tmp1); CertificateHolder = (CertificateInfo)tmp1;
		    if (_param != null)
		    {
			    CertificateHolder = new CertificateInfo();
			    ((TElX509Certificate)_param.NativeCertificate).Clone(((TElX509Certificate)CertificateHolder.NativeCertificate), true);
		    }
	    }

	    public byte[] GetSymmetricKey()
	    {
		    byte[] _result = SymmetricKeyBytes;
		    return _result;
	    }

	    public void SetSymmetricKey(byte[] _param)
	    {
		    SymmetricKeyBytes = ByteArrayHelper.CloneArray(_param);
	    }

	    public int GetEncryptionKind()
	    {
		    int _result = EncryptionKind;
		    return _result;
	    }

	    public void SetEncryptionKind(int _param)
	    {
		    EncryptionKind = _param;
	    }

	    public SignatureAttributeList GetAuthenticatedAttributes()
	    {
		    SignatureAttributeList _result = AuthenticatedAttributes;
		    return _result;
	    }

	    /// <summary>
	    /// Does nothing when given the list it already holds. For a non-null list it copies the
	    /// contents into the owned list and makes that the target; for null only the target becomes
	    /// null, and the owned list is kept.
	    /// </summary>
	    public void SetAuthenticatedAttributes(SignatureAttributeList _param)
	    {
		    if (!Object.ReferenceEquals(_param, AuthenticatedAttributes))
		    {
			    if (_param != null)
			    {
				    AuthenticatedAttributes.Assign(_param);
				    AuthenticatedAttributesTarget = AuthenticatedAttributes;
			    }
			    else
			    {
				    AuthenticatedAttributesTarget = null;
			    }
		    }
	    }

	    public SignatureAttributeList GetUbribemexatedAttributes()
	    {
		    SignatureAttributeList _result = UbribemexatedAttributes;
		    return _result;
	    }

	    /// <summary>
	    /// Same rules as SetAuthenticatedAttributes, applied to the second attribute list and its
	    /// target.
	    /// </summary>
	    public void SetUbribemexatedAttributes(SignatureAttributeList _param)
	    {
		    if (!Object.ReferenceEquals(_param, UbribemexatedAttributes))
		    {
			    if (_param != null)
			    {
				    UbribemexatedAttributes.Assign(_param);
				    UbribemexatedAttributesTarget = UbribemexatedAttributes;
			    }
			    else
			    {
				    UbribemexatedAttributesTarget = null;
			    }
		    }
	    }

		/// <summary>
		/// Sets defaults: empty paths, no streams or certificate, kind 1, a new encryptor, and two
		/// empty attribute lists that both targets point to.
		/// </summary>
		public MessageEncryptorComponent
			(Object _Self, Object _Owner)
			: base(_Self, _Owner)
		{
			InputFilePath2 = "";
			OutputFilePath = "";
			InputSource = null;
			OutputSink = null;
			TempPath="";
			EncryptionKind = 1;
			FMessageEncryptor = new SBMessages.TElMessageEncryptor(null);
			CertificateHolder = null;
			AuthenticatedAttributes = new SignatureAttributeList();
			UbribemexatedAttributes = new SignatureAttributeList();
			this.UbribemexatedAttributesTarget = this.UbribemexatedAttributes;
			this.AuthenticatedAttributesTarget = this.AuthenticatedAttributes;
			ComponentRegistry.GetInstance().Initialize();
		}

		/// <summary>
		/// Frees the encryptor, the certificate and both attribute lists, then leaves the fields
		/// null, so the component cannot encrypt after this.
		/// </summary>
		public override void Detach()
		{
			object tmp0 = FMessageEncryptor;ErrorUtils.FreeAndNil(ref tmp0);FMessageEncryptor = (TElMessageEncryptor)tmp0;
			object tmp1 = CertificateHolder;ErrorUtils.FreeAndNil(ref tmp1);CertificateHolder = (CertificateInfo)tmp1;
			object tmp2 = AuthenticatedAttributes;ErrorUtils.FreeAndNil(ref tmp2);AuthenticatedAttributes = (SignatureAttributeList)tmp2;
			object tmp3 = UbribemexatedAttributes;ErrorUtils.FreeAndNil(ref tmp3);UbribemexatedAttributes = (SignatureAttributeList)tmp3;
			base.Detach();
		}

		
		public static void RegisterComponent()
		{
			RegisterFactory(MessageEncryptorComponent.Factory.Instance6);
		}
		
		public static void UnregisterComponent()
		{
			UnregisterFactory(MessageEncryptorComponent.Factory.Instance6);
		}
		
		/// <summary>
		/// Registration always goes through the shared ProviderSettings.SettingsFactory.Instance,
		/// whatever converter is passed.
		/// </summary>
		public static void RegisterFactory(ComponentHost.ValueConverter a)
		{
			ProviderSettings.SettingsFactory.Instance.Register();
		}
		
		public static void UnregisterFactory(ComponentHost.ValueConverter a)
		{
			ProviderSettings.SettingsFactory.Instance.Unregister();
		}
		
		/// <summary>
		/// Singleton factory, created once in the static constructor; GetFactory returns it for
		/// setting conversion, and CreateInstance builds new components.
		/// </summary>
		public class Factory : ProviderSettings.SettingsFactory
		{
			public static readonly MessageEncryptorComponent.Factory Instance6;
			
			protected internal Factory()
			{
			}
			
			static Factory()
			{
				Instance6 = new MessageEncryptorComponent.Factory();
			}
			
			public override Type GetManagedType()
			{
				return typeof(MessageEncryptorComponent);
			}
			
			public override Object CreateInstance(Object _Self, Object _Owner)
			{
				return new MessageEncryptorComponent(_Self, _Owner);
			}
			
			public override void Register()
			{
				MessageEncryptorComponent.RegisterFactory(this);
			}
			
			public override void Unregister()
			{
				MessageEncryptorComponent.UnregisterFactory(this);
			}
		}
		

		[ActionAttribute("Encrypt")]
		public void Encrypt()
		{
			// Checks run in this order: at least one of file, stream or non-empty bytes; not both
			// a file and a stream; the input file exists; not both an output file and a stream.
			if (  (String.IsNullOrEmpty(InputFilePath2)) && (InputSource == null) && (InputBytes == null || InputBytes.Length == 0 ))
				ErrorUtils.RaiseError(0x100002, "Neither input filename nor an input stream have been provided");
				
			if (  (!String.IsNullOrEmpty(InputFilePath2)) && (InputSource != null) ) 
				ErrorUtils.RaiseError(0x100002, "Either input filename or input stream should be specified, but not both");

			if (  (!String.IsNullOrEmpty(InputFilePath2)) && (!System.IO.File.Exists(InputFilePath2)) ) 
				ErrorUtils.RaiseError(0x1B00001, "The input file does not exist");

			if ( (!String.IsNullOrEmpty(OutputFilePath)) && (OutputSink != null) ) 
				ErrorUtils.RaiseError(0x100002, "Either output filename or output stream should be specified, but not both");

			// Key material is checked by kind; for example, kind 2 with an empty key raises the
			// same error as kind 1 without a certificate.
			if ( ((EncryptionKind == 1) || (EncryptionKind == 3)) && (CertificateHolder == null) ) 
				ErrorUtils.RaiseError(0x100002, "No encryption certificate or symmetric key provided");
			else if ( (EncryptionKind == 2) && (SymmetricKeyBytes == null || SymmetricKeyBytes.Length == 0) ) 
				ErrorUtils.RaiseError(0x100002, "No encryption certificate or symmetric key provided");
			else if ( (EncryptionKind == 0) ) 
				ErrorUtils.RaiseError(0x100002, "Unsupported encryption type");

			bool useAttributes = false;
			// Kind 3 needs an AEAD algorithm. Four specific non-AEAD values are swapped for fixed
			// replacements, and any other non-AEAD value raises an error.
			if ( (EncryptionKind == 3) )
			  {
				  if (!SBConstants.__Global.IsAEADAlgorithm(FMessageEncryptor.Algorithm))
				  {
					  if (FMessageEncryptor.Algorithm == 28677)
						  FMessageEncryptor.Algorithm = 29954;
					  else if (FMessageEncryptor.Algorithm == 28678)
						  FMessageEncryptor.Algorithm = 29955;
					  else if (FMessageEncryptor.Algorithm == 28679)
						  FMessageEncryptor.Algorithm = 29956;
					  else if (FMessageEncryptor.Algorithm == 28708)
						  FMessageEncryptor.Algorithm = 29953;
					  else
						  ErrorUtils.RaiseError(0x100002, "Unsupported encryption algorithm");
				  }
				  useAttributes = true;
			  }
			  else if ( (EncryptionKind == 1) )
			  {
				  // Kind 1 applies only one of the kind 3 swaps, and then turns on attributes only
				  // if the resulting algorithm is AEAD.
				  if (FMessageEncryptor.Algorithm == 28708)
					  FMessageEncryptor.Algorithm = 29953;
				  if (SBConstants.__Global.IsAEADAlgorithm(FMessageEncryptor.Algorithm))
					  useAttributes = true;
			  }

			// Cleared before any work, so a failed call never leaves a previous call's output
			// behind.
			OutputBytes = ErrorUtils.EmptyBytes();
			// A temporary store is created on every call and freed in the outermost finally block,
			// even when encryption fails.
			SBCustomCertStorage.TElMemoryCertStorage inMemoryStorage = new SBCustomCertStorage.TElMemoryCertStorage(null);

			try
			{
			// The cloned certificate is added only for the certificate kinds; the encryptor picks
			// its recipient from this store.
			if ( ((EncryptionKind == 1) || (EncryptionKind == 3)) && (CertificateHolder != null) )
			  {
				inMemoryStorage.Add(((TElX509Certificate)CertificateHolder.NativeCertificate), true);
				FMessageEncryptor.CertStorage = inMemoryStorage;
			  }

			if (useAttributes)
				{
				SecureBlackboxConstants.CopyAttributes(AuthenticatedAttributesTarget, FMessageEncryptor.AuthenticatedAttributes);
				SecureBlackboxConstants.CopyAttributes(UbribemexatedAttributesTarget, FMessageEncryptor.UbribemexatedAttributes);
				}

			System.IO.Stream inp;
			// A file path takes priority, then the caller's stream, then a memory stream over
			// InputBytes.
			if (!String.IsNullOrEmpty(InputFilePath2))
			  inp = ErrorLogger.OpenFileForReading(InputFilePath2);
			else if (InputSource == null)
			  inp = ErrorLogger.CreateMemoryStream(InputBytes);
			else
			  inp = (System.IO.Stream)InputSource;

			try
			{
				System.IO.Stream outp;
				// The same priority applies to output: a file, then the caller's stream, then an
				// internal memory stream whose contents become OutputBytes.
				if (!String.IsNullOrEmpty(OutputFilePath))
					outp = ErrorLogger.CreateFileForWriting(OutputFilePath);
				else if (OutputSink == null)
					outp = new System.IO.MemoryStream();
				else
					outp = (System.IO.Stream)OutputSink;

				try
				  {
					// Raises the start-processing hook with the configured encryptor before any
					// data is written.
					DoOnStartProcessing(0, "MessageEncryptor.BeforeEncrypt.MessageEncryptor", FMessageEncryptor);
					int _res;
					// The symmetric overload is used only for kind 2 with a non-empty key, and the
					// key comes from the SymmetricKey property.
					if ( (EncryptionKind == 2) && (SymmetricKeyBytes != null && SymmetricKeyBytes.Length > 0) )
						 _res = FMessageEncryptor.Encrypt(inp, outp, SymmetricKey, (long)0);
					else
					  {
						if ( (EncryptionKind == 3) )
					  {
						SecureBlackboxConstants.CopyAttributes(AuthenticatedAttributesTarget, FMessageEncryptor.AuthenticatedAttributes);
						SecureBlackboxConstants.CopyAttributes(UbribemexatedAttributesTarget, FMessageEncryptor.UbribemexatedAttributes);
					  }
					_res = FMessageEncryptor.Encrypt(inp, outp, (long)0);
						
					  }
					// Any non-zero result from the encryptor is raised as the error code itself.
					if (_res != 0)
						ErrorUtils.RaiseError(_res, "Failed to encrypt the file");
		   
					// Copied only when the internal memory stream was used, which is the only case
					// where the result would otherwise be lost.
					if ((String.IsNullOrEmpty(OutputFilePath)) && OutputSink == null)
						OutputBytes = ErrorLogger.ReadAll(outp);
				  }
				finally
				{
					// Frees only a stream that this method opened; the caller's OutputSink stays
					// open.
					if (!Object.ReferenceEquals(outp, OutputSink))
					  {
						Object tmp2 = outp; ErrorUtils.FreeAndNil(ref tmp2); outp = (System.IO.Stream)tmp2;
					  }
				}
			}
			finally
			{
				// The caller's InputSource stays open; file streams, and memory streams made from
				// InputBytes, are freed here.
				if (!Object.ReferenceEquals(inp, InputSource))
				{
				   Object tmp2 = inp; ErrorUtils.FreeAndNil(ref tmp2); inp = (System.IO.Stream)tmp2;
				}
			}
			}
			finally
			{
			  Object tmp0 = inMemoryStorage; ErrorUtils.FreeAndNil(ref tmp0); inMemoryStorage = (SBCustomCertStorage.TElMemoryCertStorage)tmp0;
			}
		    
		}

        /// <summary>
        /// Public properties only forward to the getters and setters. InputFilePath uses the
        /// InputFilePath2 field, and OutputFilePath2 uses the OutputFilePath field.
        /// </summary>
        public string InputFilePath
		{
		    get {return this.GetInputFilePath();}
			set {this.SetInputFilePath((String)(value));}
		}
		public string OutputFilePath2
		{
		    get {return this.GetOutputFilePath();}
			set {this.SetOutputFilePath((String)(value));}
		}
		public System.IO.Stream InputStream
		{
		    get {return this.GetInputSource();}
			set {this.SetInputSource((System.IO.Stream)(value));}
		}
		public System.IO.Stream OutputStream
		{
		    get {return this.GetOutputSink();}
			set {this.SetOutputSink((System.IO.Stream)(value));}
		}
		public string Algorithm
		{
		    get {return this.GetAlgorithm();}
			set {this.SetAlgorithm((String)(value));}
		}
		public int BitsInKey
		{
		    get {return this.GetBitsInKey();}
			set {this.SetBitsInKey((int)(value));}
		}
		public CertificateInfo Certificate
		{
		    get {return this.GetCertificate();}
			set {this.SetCertificate((CertificateInfo)(value));}
		}
		public byte[] SymmetricKey
		{
		    get {return this.GetSymmetricKey();}
			set {this.SetSymmetricKey((byte[])(value));}
		}
		/// <summary>
		/// Read-only; only Encrypt sets the value.
		/// </summary>
		public byte[] OutputData
		{
			get {return this.GetOutputBytes();}
		}
		public byte[] InputData
		{
		    get {return this.GetInputBytes();}
			set {this.SetInputBytes((byte[])(value));}
		}

		public override ComponentHost.ValueConverter GetFactory()
		{
			return MessageEncryptorComponent.Factory.Instance6;
		}
		

    }
		
}
