/*
 * Wraps a CMS engine object as a designable .NET component that signs, encrypts, decrypts and
 * verifies messages. Every property reads or writes the engine's state directly, and every
 * operation method calls the matching engine method. The caller sets the input, certificates and
 * options first, runs an operation, then reads OutputMessage or OutputFile. The engine raises
 * events by calling back into the Fire methods, because this component is passed to it as its
 * event sink. Those methods can hand a handler over to a chosen SynchronizationContext and wait
 * for it to finish. A runtime license check runs before any engine operation, and each
 * EngineException is rethrown as the component's public exception type tagged "CMS".
 */
namespace nsoftware.IPWorksEncrypt {
using XmlEncryption;
using System;
using System.ComponentModel;
using System.IO;
using System.Drawing.Design;
using System.Threading;

    // **   CMS Class   **
    // The component enables cryptographic operations on CMS messages.
    // It signs and encrypts a message using certificates added with the AddCertificate and AddRecipientCert methods.
    // It can also be used to decrypt and verify a signed message.
    // 
    // ## Signing 
    // The following properties control the signing operation:
    // 
    // * DetachedSignature - Whether to include a detached signature.
    // * EnableCompression - Whether to compress the message.
    // * IncludeCertificates - Whether to include the signer's certificate with the output.
    // * SignatureHashAlgorithm - The algorithm used to compute the signature hash.
    // 
    // ## Encryption
    // The key properties involved in encryption are EncryptionAlgorithm, UseOAEP, and RecipientCerts.
    // 
    // ## Decryption and validating the signature 
    // The Decrypt, VerifySignature and DecryptAndVerifySignature methods use the certificates in the Certificates collection.
    // 
	[DefaultEvent("OnSignerCertInfo")]
    [LicenseProvider(typeof(CMSExtraValues))]
	public class CMS : System.ComponentModel.Component, IEnvelopeEvents {

		/// <summary>
		/// The engine that holds all message, certificate and option state. It is created once in
		/// the constructor and disposed in MyDispose, so every member after construction assumes it
		/// is present.
		/// </summary>
		private EncryptionEngine2 obj;
		/// <summary>
		/// Lock object created before the engine and handed to it. InvokeEvent locks on the same
		/// object while it waits for a handler that was posted to another context.
		/// </summary>
		private object syncObj;
		/// <summary>
		/// Target context for event handlers. It stays null unless InvokeThrough is set, and while
		/// it is null handlers run on whatever thread the engine raises the event from.
		/// </summary>
		private SynchronizationContext invoker;

		#region Constructors

		/// <summary>Creates a new CMS component.</summary>
		public CMS() : this(null, null)
        {
        }

		/// <summary>Creates a new CMS component with the specified runtime license.</summary>
		public CMS(string rtk) : this(null, rtk)
        {
        }

		/// <summary>Creates a new CMS component, and adds it to the specifiedIContainer.</summary>
		public CMS(System.ComponentModel.IContainer container) : this(container, null)
        {
        }

        /// <summary>
        /// Set to true only after LicenseHelper.CheckRuntimeLicense returns without throwing. A
        /// failed check leaves it false, so the next RTKCheck call tries again.
        /// </summary>
        bool rtk_pass = false;

		/// <summary>Creates a new CMS component with the specified runtime license, and adds it to the specified IContainer.</summary>
		public CMS(System.ComponentModel.IContainer container, string rtk)
		{
			// Registering with the container first means the container's disposal will also reach
			// Dispose, which releases lob and the engine.
			if (container != null) container.Add(this);

            // These defaults match the DefaultValue attributes on the properties below (for
            // example "3DES", "PEM" and "SHA256"), so the designer sees a new instance as
            // unchanged. If any setter throws EngineException, the catch ends the whole block, and
            // the defaults after it are never applied.
            try {
                syncObj = new object();
                obj = new EncryptionEngine2(this, syncObj);
                
obj.set_CharsetValue("IPWorksEncrypt");
obj.set_CurrentCodePageValue("9149");
obj.set_DetachedSignatureValue(false);
obj.set_DetachedSignatureDataBValue(new byte [] {});
obj.set_EnableCompressionValue(false);
obj.set_EncryptionAlgorithmValue("3DES");
obj.set_IncludeCertificatesValue(1);
obj.set_InputFileValue("");
obj.set_InputMessageBValue(new byte [] {});
obj.set_OutputFileValue("");
obj.set_OutputFormatValue("PEM");
obj.set_SignatureHashAlgorithmValue("SHA256");
obj.set_UseOAEPValue(false);
obj.set_UsePSSValue(false);

} catch (EngineException){ }
            // An explicit key is stored and checked at once. The check is not wrapped in a try
            // here, so any exception it raises leaves the constructor.
            if (rtk != null) {
                this.rtk = rtk;
                RTKCheck();
			} else if (GetHttpContext() != null && LicenseManager.CurrentContext.UsageMode == LicenseUsageMode.Runtime) {
				// Temporarily replaces the process-wide LicenseManager context with a runtime
				// context and locks it with licenseManagerLock, then validates. Validation
				// exceptions are discarded, and the returned License is not kept, so lob stays
				// null on this path. The finally block always unlocks and restores the earlier
				// context, so other components never see the replacement.
				lock (typeof(System.ComponentModel.LicenseManager)) {
					System.ComponentModel.LicenseContext currentContext = LicenseManager.CurrentContext;
					try {
						System.ComponentModel.LicenseManager.CurrentContext = new XmlEncryption.RuntimeLicenseContext();
						System.ComponentModel.LicenseManager.LockContext(licenseManagerLock);
						System.ComponentModel.LicenseManager.Validate(typeof(CMS), this);
					} catch (System.Exception) {
					} finally {
						LicenseManager.UnlockContext(licenseManagerLock);
						LicenseManager.CurrentContext = currentContext;
					}
				}
			} else {
				// Standard LicenseManager validation, which throws LicenseException when no valid
				// license is found. The License it returns is held in lob until MyDispose releases
				// it.
				lob = System.ComponentModel.LicenseManager.Validate(typeof(CMS), this);
			}
		}

		#endregion
		

		#region Properties

		[DefaultValue("IPWorks Encrypt 2024 - www.vendor.example")]
		[Editor(typeof(AboutCmsTypeEditor), typeof(UITypeEditor))]
		[ParenthesizePropertyName(true)]
		[Description("Information about the component. Click to visit the product web page.")]
		public string About
		{
			// Always returns this constant, and the setter discards its value, so editing About in
			// the designer never changes anything.
			get { return "IPWorks Encrypt 2024 [Build 9149]"; }
			set { }
		}

		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Description("Runtime license key (derived automatically from the development license).")]
		[DefaultValue("")]
		[Category("CMS")]
		public string RuntimeLicense
		{
			// A non-empty cached key is returned as is. Otherwise LicenseHelper is asked for one
			// and its answer is cached in rtk. A failed lookup is swallowed, and a null result is
			// shown as "".
			get {
				if (rtk != null && rtk.Length > 0) return rtk;
				try
				{
					int code = 0;
					rtk = LicenseHelper.GetRuntimeLicense(87, typeof(CMS), ref code);
				}
				catch (System.Exception)
				{
				}
				return rtk ?? "";
			}
			// Null or "" keeps the current key. "-" is first stored and then cleared by the next
			// line, so a later read asks LicenseHelper again. Any other text, such as "abc",
			// becomes the key.
			set {
				if (value != null && value.Length > 0) rtk = value;
				if (value == "-") rtk = null;
			}
		}

		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Category("CMS")]
		[Description("A collection of certificates used for signing and decryption.")]
		public CertificateList Certificates
		{
			// Each read builds a new CertificateList over the engine's certificate collection. The
			// wrapper itself is not cached between reads.
			get {
				try
				{
        				return new CertificateList(obj.get_CertificatesValue(), false);
				}
				catch(EngineException ex)
				{
					throw new IPWorksEncryptException(ex, "CMS");
				}
			}
		}

		[DefaultValue(false)]
		[Description("Specifies whether to include a detached signature when signing a message.")]
		[Category("CMS")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Browsable(true)]
		public bool DetachedSignature
		{
			// Every accessor in this region has the same shape: forward to the engine and convert
			// an EngineException into the public exception type tagged "CMS".
			get {
				try
				{
        				return obj.get_DetachedSignatureValue();
				}
				catch(EngineException ex)
				{
					throw new IPWorksEncryptException(ex, "CMS");
				}
			}
			set {
				try
				{
        				obj.set_DetachedSignatureValue(value);
				}
				catch(EngineException ex)
				{
					throw new IPWorksEncryptException(ex, "CMS");
				}
			}
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Category("CMS")]
		[Description("The detached signature.")]
		[Browsable(false)]
		public byte[] DetachedSignatureDataB
		{
			get {
				try
				{
        				return obj.get_DetachedSignatureDataBValue();
				}
				catch(EngineException ex)
				{
					throw new IPWorksEncryptException(ex, "CMS");
				}
			}
			set {
				try
				{
        				// Cloning means later changes to the caller's array do not reach the
        				// engine. Null is passed through without cloning.
        				obj.set_DetachedSignatureDataBValue((value != null) ? ((byte[]) value.Clone()) : null);
				}
				catch(EngineException ex)
				{
					throw new IPWorksEncryptException(ex, "CMS");
				}
			}
		}


		[Browsable(true)]
		[Category("CMS")]
		[Description("The detached signature.")]
		[DefaultValue("")]
		public string DetachedSignatureData 
		{
			get {
				try
				{
					// This string view and DetachedSignatureDataB share one byte store. Text is
					// decoded and encoded with the engine's charset, so the two views agree only
					// through that charset.
					return StringCodec.Decode(obj.get_DetachedSignatureDataBValue(), obj.get_Charset());
				}
				catch(EngineException ex)
				{
					throw new IPWorksEncryptException(ex, "CMS");
				}
			}
			set {
				try
				{
        				obj.set_DetachedSignatureDataBValue(StringCodec.Encode(value, obj.get_Charset()));
				}
				catch(EngineException ex)
				{
					throw new IPWorksEncryptException(ex, "CMS");
				}
			}
		}

		/// <summary>
		/// Stores only the slice that starts at offset and runs for length bytes. For example,
		/// offset 4 and length 10 keep bytes 4 through 13 of value.
		/// </summary>
		public void SetDetachedSignatureData(byte[] value, int offset, int length)
		{  
			try
			{
				obj.set_DetachedSignatureDataBValue(ByteArrayHelper.SubArray(value, offset, length));

			}
			catch(EngineException ex)
			{
				throw new IPWorksEncryptException(ex, "CMS");
			}
		}
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Category("CMS")]
		[Description("Specifies whether to compress the message.")]
		[DefaultValue(false)]
		public bool EnableCompression
		{
			get {
				try
				{
        				return obj.get_EnableCompressionValue();
				}
				catch(EngineException ex)
				{
					throw new IPWorksEncryptException(ex, "CMS");
				}
			}
			set {
				try
				{
        				obj.set_EnableCompressionValue(value);
				}
				catch(EngineException ex)
				{
					throw new IPWorksEncryptException(ex, "CMS");
				}
			}
		}

		[Browsable(true)]
		[Category("CMS")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[DefaultValue("3DES")]
		[Description("The algorithm used for encryption.")]
		public string EncryptionAlgorithm
		{
			get {
				try
				{
        				return obj.get_EncryptionAlgorithmValue();
				}
				catch(EngineException ex)
				{
					throw new IPWorksEncryptException(ex, "CMS");
				}
			}
			set {
				try
				{
        				obj.set_EncryptionAlgorithmValue(value);
				}
				catch(EngineException ex)
				{
					throw new IPWorksEncryptException(ex, "CMS");
				}
			}
		}

		[DefaultValue(CMSIncludeCertificates.icsSignerCerts)]
		[Browsable(true)]
		[Category("CMS")]
		[Description("Specifies whether to include the signer's certificate with the signed message.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public CMSIncludeCertificates IncludeCertificates
		{
			get {
				try
				{
        				// The engine's int is cast straight to the enum. C# does not check the
        				// range, so an undefined number comes back as an enum value with no
        				// matching name.
        				return (CMSIncludeCertificates) obj.get_IncludeCertificatesValue();
				}
				catch(EngineException ex)
				{
					throw new IPWorksEncryptException(ex, "CMS");
				}
			}
			set {
				try
				{
        				obj.set_IncludeCertificatesValue((int) value);
				}
				catch(EngineException ex)
				{
					throw new IPWorksEncryptException(ex, "CMS");
				}
			}
		}
		[Description("The file to process.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[DefaultValue("")]
		[Category("CMS")]
		[Browsable(true)]
		public string InputFile
		{
			get {
				try
				{
        				return obj.get_InputFileValue();
				}
				catch(EngineException ex)
				{
					throw new IPWorksEncryptException(ex, "CMS");
				}
			}
			set {
				try
				{
        				obj.set_InputFileValue(value);
				}
				catch(EngineException ex)
				{
					throw new IPWorksEncryptException(ex, "CMS");
				}
			}
		}

		[Description("The message to process.")]
		[Category("CMS")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		public byte[] InputMessageB
		{
			get {
				try
				{
        				return obj.get_InputMessageBValue();
				}
				catch(EngineException ex)
				{
					throw new IPWorksEncryptException(ex, "CMS");
				}
			}
			set {
				try
				{
        				// Same cloning as DetachedSignatureDataB: the engine never shares the
        				// caller's array. Null passes through unchanged.
        				obj.set_InputMessageBValue((value != null) ? ((byte[]) value.Clone()) : null);
				}
				catch(EngineException ex)
				{
					throw new IPWorksEncryptException(ex, "CMS");
				}
			}
		}


		[Browsable(true)]
		[Description("The message to process.")]
		[Category("CMS")]
		[DefaultValue("")]
		public string InputMessage 
		{
			get {
				try
				{
					return StringCodec.Decode(obj.get_InputMessageBValue(), obj.get_Charset());
				}
				catch(EngineException ex)
				{
					throw new IPWorksEncryptException(ex, "CMS");
				}
			}
			set {
				try
				{
        				// Encodes with the engine's charset, so InputMessage and InputMessageB are
        				// two views of the same bytes.
        				obj.set_InputMessageBValue(StringCodec.Encode(value, obj.get_Charset()));
				}
				catch(EngineException ex)
				{
					throw new IPWorksEncryptException(ex, "CMS");
				}
			}
		}

		/// <summary>
		/// Like SetDetachedSignatureData, this stores only the offset/length slice of value as the
		/// input message.
		/// </summary>
		public void SetInputMessage(byte[] value, int offset, int length)
		{  
			try
			{
				obj.set_InputMessageBValue(ByteArrayHelper.SubArray(value, offset, length));

			}
			catch(EngineException ex)
			{
				throw new IPWorksEncryptException(ex, "CMS");
			}
		}
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Category("CMS")]
		[Description("The output file.")]
		[DefaultValue("")]
		public string OutputFile
		{
			get {
				try
				{
        				return obj.get_OutputFileValue();
				}
				catch(EngineException ex)
				{
					throw new IPWorksEncryptException(ex, "CMS");
				}
			}
			set {
				try
				{
        				obj.set_OutputFileValue(value);
				}
				catch(EngineException ex)
				{
					throw new IPWorksEncryptException(ex, "CMS");
				}
			}
		}
		[DefaultValue("PEM")]
		[Description("Specifies the output format.")]
		[Browsable(true)]
		[Category("CMS")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public string OutputFormat
		{
			get {
				try
				{
        				return obj.get_OutputFormatValue();
				}
				catch(EngineException ex)
				{
					throw new IPWorksEncryptException(ex, "CMS");
				}
			}
			set {
				try
				{
        				obj.set_OutputFormatValue(value);
				}
				catch(EngineException ex)
				{
					throw new IPWorksEncryptException(ex, "CMS");
				}
			}
		}

		/// <summary>
		/// There is no setter. The engine fills this after an operation, and OutputMessage decodes
		/// the same bytes with the engine's charset.
		/// </summary>
		[ReadOnly(true)]
		[Browsable(false)]
		[Description("The output message after processing.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Category("CMS")]
		public byte[] OutputMessageB
		{
			get {
				try
				{
        				return obj.get_OutputMessageBValue();
				}
				catch(EngineException ex)
				{
					throw new IPWorksEncryptException(ex, "CMS");
				}
			}
		}


		[Description("The output message after processing.")]
		[Category("CMS")]
		[DefaultValue("")]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string OutputMessage 
		{
			get {
				try
				{
					return StringCodec.Decode(obj.get_OutputMessageBValue(), obj.get_Charset());
				}
				catch(EngineException ex)
				{
					throw new IPWorksEncryptException(ex, "CMS");
				}
			}
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Browsable(false)]
		[Category("CMS")]
		[Description("The collection of recipient certificates.")]
		public CertificateList RecipientCerts
		{
			get {
				try
				{
        				// Returns a fresh wrapper over the engine's recipient list, which
        				// AddRecipientCert adds to.
        				return new CertificateList(obj.get_RecipientCertsValue(), false);
				}
				catch(EngineException ex)
				{
					throw new IPWorksEncryptException(ex, "CMS");
				}
			}
		}

		[Category("CMS")]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Description("The signature hash algorithm used during signing.")]
		[DefaultValue("SHA256")]
		public string SignatureHashAlgorithm
		{
			get {
				try
				{
        				return obj.get_SignatureHashAlgorithmValue();
				}
				catch(EngineException ex)
				{
					throw new IPWorksEncryptException(ex, "CMS");
				}
			}
			set {
				try
				{
        				obj.set_SignatureHashAlgorithmValue(value);
				}
				catch(EngineException ex)
				{
					throw new IPWorksEncryptException(ex, "CMS");
				}
			}
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Browsable(false)]
		[Category("CMS")]
		[Description("The collection of signer certificates.")]
		public CertificateList SignerCerts
		{
			get {
				try
				{
        				// Returns a fresh wrapper each time over the engine's signer certificate
        				// list.
        				return new CertificateList(obj.get_SignerCertsValue(), false);
				}
				catch(EngineException ex)
				{
					throw new IPWorksEncryptException(ex, "CMS");
				}
			}
		}

		[Description("This property specifies whether or not to use Optimal Asymmetric Encryption Padding (OAEP).")]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Category("CMS")]
		[DefaultValue(false)]
		public bool UseOAEP
		{
			get {
				try
				{
        				return obj.get_UseOAEPValue();
				}
				catch(EngineException ex)
				{
					throw new IPWorksEncryptException(ex, "CMS");
				}
			}
			set {
				try
				{
        				obj.set_UseOAEPValue(value);
				}
				catch(EngineException ex)
				{
					throw new IPWorksEncryptException(ex, "CMS");
				}
			}
		}
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[DefaultValue(false)]
		[Category("CMS")]
		[Description("Whether to use RSA-PSS during signing and verification.")]
		public bool UsePSS
		{
			get {
				try
				{
        				return obj.get_UsePSSValue();
				}
				catch(EngineException ex)
				{
					throw new IPWorksEncryptException(ex, "CMS");
				}
			}
			set {
				try
				{
        				obj.set_UsePSSValue(value);
				}
				catch(EngineException ex)
				{
					throw new IPWorksEncryptException(ex, "CMS");
				}
			}
		}

		#endregion
		#region Methods

		/// <summary>
		/// RTKCheck runs before the engine is touched, so a license failure surfaces before any
		/// certificate store is opened.
		/// </summary>
		public void AddCertificate(int certStoreType, string certStore, string certStorePassword, string certSubject)
		{
			RTKCheck();
			try
			{
				
				obj.AddCertificate(certStoreType, certStore, certStorePassword, certSubject);

			}
			catch(EngineException ex)
			{
				throw new IPWorksEncryptException(ex, "CMS");
			}
		}

		/// <summary>
		/// The encoded certificate bytes are passed to the engine unchanged. An engine failure
		/// becomes the public exception tagged "CMS".
		/// </summary>
		public void AddRecipientCert(byte[] certEncoded)
		{
			RTKCheck();
			try
			{
				
				obj.AddRecipientCert(certEncoded);

			}
			catch(EngineException ex)
			{
				throw new IPWorksEncryptException(ex, "CMS");
			}
		}

		/// <summary>
		/// Some keys are answered locally before any license check: NodeID, BuildInfo,
		/// MajorVersion, LicenseInfo and the SetEditionAndPlat= prefix. Every other string goes
		/// through RTKCheck and is then forwarded to the engine, whose reply is returned.
		/// </summary>
		public string Config(string configurationString)
		{
			if (configurationString == "NodeID")
				return NodeIdProvider.GetNodeId();
			else if (configurationString == "BuildInfo")
				return "24.0.9149";
			else if (configurationString == "MajorVersion")
				return "24";
			else if (configurationString == "LicenseInfo")
				return LicenseHelper.Get(87, typeof(CMS), rtk, "");

			else if (configurationString.StartsWith("SetEditionAndPlat=", StringComparison.InvariantCulture))
			{
				// Passes only the text after the prefix. For example, "SetEditionAndPlat=xyz"
				// hands "xyz" to LicenseHelper and returns "" without calling the engine.
				LicenseHelper.SetEditionAndPlat(configurationString.Substring("SetEditionAndPlat=".Length));
				return "";
			}

			// Applies only to a setting form. The trimmed string must start with the name, in any
			// letter case, and contain '=' after its first character. For example, "
			// usefipscompliantapi=true" is checked against rtk, while a bare "UseFIPSCompliantAPI"
			// query is not.
			if (configurationString != null && configurationString.Trim().StartsWith("UseFIPSCompliantAPI", StringComparison.CurrentCultureIgnoreCase) && configurationString.IndexOf('=') > 0)
			{
				LicenseHelper.VerifyUseFIPSCompliantAPI(rtk);
			}

			// Unlike the local keys above, every engine-handled setting requires the runtime
			// license check.
			RTKCheck();
			try
			{
				
				return obj.Config(configurationString);

			}
			catch(EngineException ex)
			{
				throw new IPWorksEncryptException(ex, "CMS");
			}
		}

		public void Decrypt()
		{
			RTKCheck();
			try
			{
				
				// The engine decrypts using the Certificates collection and the configured input.
				// OnRecipientInfo may fire from inside this call.
				obj.Decrypt();

			}
			catch(EngineException ex)
			{
				throw new IPWorksEncryptException(ex, "CMS");
			}
		}

		public void DecryptAndVerifySignature()
		{
			RTKCheck();
			try
			{
				
				obj.DecryptAndVerifySignature();

			}
			catch(EngineException ex)
			{
				throw new IPWorksEncryptException(ex, "CMS");
			}
		}

		public void Encrypt()
		{
			RTKCheck();
			try
			{
				
				// Encrypts the input for the certificates in RecipientCerts using
				// EncryptionAlgorithm and UseOAEP, and writes the result to the configured output.
				obj.Encrypt();

			}
			catch(EngineException ex)
			{
				throw new IPWorksEncryptException(ex, "CMS");
			}
		}
		public void GetRecipientInfo()
		{
			RTKCheck();
			try
			{
				
				// The engine reports each recipient through FireRecipientInfo during this call, so
				// handlers should be attached beforehand.
				obj.GetRecipientInfo();

			}
			catch(EngineException ex)
			{
				throw new IPWorksEncryptException(ex, "CMS");
			}
		}

		public void GetSignerCertInfo()
		{
			RTKCheck();
			try
			{
				
				// Signer details are delivered through FireSignerCertInfo while this call runs.
				obj.GetSignerCertInfo();

			}
			catch(EngineException ex)
			{
				throw new IPWorksEncryptException(ex, "CMS");
			}
		}

		public void Reset()
		{
			RTKCheck();
			try
			{
				
				// Resets engine state. Values that were set in the constructor are not applied
				// again here.
				obj.Reset();

			}
			catch(EngineException ex)
			{
				throw new IPWorksEncryptException(ex, "CMS");
			}
		}

		public void SetInputStream(System.IO.Stream inputStream)
		{
			RTKCheck();
			try
			{
				
				// The stream is handed straight to the engine. Once the license check has passed,
				// the component does no other work on it.
				obj.SetInputStream(inputStream);

			}
			catch(EngineException ex)
			{
				throw new IPWorksEncryptException(ex, "CMS");
			}
		}
		public void SetOutputStream(System.IO.Stream outputStream)
		{
			RTKCheck();
			try
			{
				
				obj.SetOutputStream(outputStream);

			}
			catch(EngineException ex)
			{
				throw new IPWorksEncryptException(ex, "CMS");
			}
		}
		public void Sign()
		{
			RTKCheck();
			try
			{
				
				// Signing uses the certificates in Certificates along with DetachedSignature,
				// EnableCompression, IncludeCertificates, SignatureHashAlgorithm and UsePSS as
				// currently set on the engine.
				obj.Sign();

			}
			catch(EngineException ex)
			{
				throw new IPWorksEncryptException(ex, "CMS");
			}
		}

		public void SignAndEncrypt()
		{
			RTKCheck();
			try
			{
				
				obj.SignAndEncrypt();

			}
			catch(EngineException ex)
			{
				throw new IPWorksEncryptException(ex, "CMS");
			}
		}

		public void VerifySignature()
		{
			RTKCheck();
			try
			{
				
				// Verification may raise OnSignerCertInfo while it runs. An exception from a
				// handler ends up in the engine through SetLastError.
				obj.VerifySignature();

			}
			catch(EngineException ex)
			{
				throw new IPWorksEncryptException(ex, "CMS");
			}
		}

		#endregion
	
		#region Events
		#region OnError

		public delegate void OnErrorHandler(object sender, CMSErrorEventArgs e);
		[Description("Fired when information is available about errors during data delivery.")]
		public event OnErrorHandler OnError;

		/// <summary>
		/// Called by the engine. The event arguments are built only when a handler is attached. If
		/// the handler throws, the exception is recorded with SetLastError only; unlike the other
		/// Fire methods, it is not also sent through ReportEventError.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireError(int errorCode, string description)
		{
			if (OnError != null)
			{
				CMSErrorEventArgs e = new CMSErrorEventArgs();
				e.Charset = obj.get_Charset();
				e._ErrorCode = errorCode;
				e._Description = description;
				try {
					// The handler is posted only when a target context is set and differs from the
					// current one. Otherwise it runs directly on this thread.
					if (invoker != null & invoker != SynchronizationContext.Current){
						InvokeEvent(OnError, e );
					}
					else OnError(this, e);
				} catch (System.Exception ex) {
					// The code -1 and the handler's message are stored on the engine. The original
					// exception goes into the new EngineException.
					EngineException eventException = new EngineException(ex, -1, "An unhandled error occurred in the Error event handler: " + ex.Message);
					obj.SetLastError(eventException);
				}
			}
		}

		#endregion
		#region OnLog

		public delegate void OnLogHandler(object sender, CMSLogEventArgs e);
		[Description("Fires with log information during processing.")]
		public event OnLogHandler OnLog;

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireLog(int logLevel, String message, String logType)
		{
			if (OnLog != null)
			{
				CMSLogEventArgs e = new CMSLogEventArgs();
				e.Charset = obj.get_Charset();
				e._LogLevel = logLevel;
				e._Message = message;
				e._LogType = logType;
				try {
					if (invoker != null & invoker != SynchronizationContext.Current){
						InvokeEvent(OnLog, e );
					}
					else OnLog(this, e);
				} catch (System.Exception ex) {
					EngineException eventException = new EngineException(ex, -1, "An unhandled error occurred in the Log event handler: " + ex.Message);
					// The failure is first raised through OnError on the current thread and then
					// stored on the engine. An exception thrown by the OnError handler itself
					// leaves this catch block and reaches the engine.
					ReportEventError(eventException);
					obj.SetLastError(eventException);
				}
			}
		}

		#endregion
		#region OnRecipientInfo

		public delegate void OnRecipientInfoHandler(object sender, CMSRecipientInfoEventArgs e);
		[Description("This event is fired for each recipient certificate of the encrypted message."+"")]
		public event OnRecipientInfoHandler OnRecipientInfo;

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireRecipientInfo(string issuer, string serialNumber, string subjectKeyIdentifier, string encryptionAlgorithm)
		{
			if (OnRecipientInfo != null)
			{
				CMSRecipientInfoEventArgs e = new CMSRecipientInfoEventArgs();
				e.Charset = obj.get_Charset();
				e._Issuer = issuer;
				e._SerialNumber = serialNumber;
				e._SubjectKeyIdentifier = subjectKeyIdentifier;
				e._EncryptionAlgorithm = encryptionAlgorithm;
				try {
					if (invoker != null & invoker != SynchronizationContext.Current){
						// Blocks until the handler has run in the target context. Its exception,
						// if any, is rethrown into the catch below.
						InvokeEvent(OnRecipientInfo, e );
					}
					else OnRecipientInfo(this, e);
				} catch (System.Exception ex) {
					EngineException eventException = new EngineException(ex, -1, "An unhandled error occurred in the RecipientInfo event handler: " + ex.Message);
					ReportEventError(eventException);
					obj.SetLastError(eventException);
				}
			}
		}

		#endregion
		#region OnSignerCertInfo

		public delegate void OnSignerCertInfoHandler(object sender, CMSSignerCertInfoEventArgs e);
		[Description("Fired during verification of the signed message."+"")]
		public event OnSignerCertInfoHandler OnSignerCertInfo;

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireSignerCertInfo(string issuer, string serialNumber, string subjectKeyIdentifier, byte[] certEncoded)
		{
			if (OnSignerCertInfo != null)
			{
				CMSSignerCertInfoEventArgs e = new CMSSignerCertInfoEventArgs();
				e.Charset = obj.get_Charset();
				e._Issuer = issuer;
				e._SerialNumber = serialNumber;
				e._SubjectKeyIdentifier = subjectKeyIdentifier;
				e._CertEncodedB = certEncoded;
				try {
					if (invoker != null & invoker != SynchronizationContext.Current){
						// Same pattern as the other Fire methods. certEncoded is stored in the
						// event arguments without being cloned here.
						InvokeEvent(OnSignerCertInfo, e );
					}
					else OnSignerCertInfo(this, e);
				} catch (System.Exception ex) {
					EngineException eventException = new EngineException(ex, -1, "An unhandled error occurred in the SignerCertInfo event handler: " + ex.Message);
					ReportEventError(eventException);
					obj.SetLastError(eventException);
				}
			}
		}

		#endregion
		/// <summary>
		/// Raises OnError directly on the calling thread, not through invoker. Charset is not set
		/// on these arguments, unlike in FireError.
		/// </summary>
		private void ReportEventError(EngineException ce)
		{
			if (OnError != null){
				CMSErrorEventArgs e = new CMSErrorEventArgs();
				e._ErrorCode = ce.GetCode();
				e._Description = ce.GetDescription();
				OnError(this, e);
			}
		}

		[Browsable(true)]
		[DefaultValue(null)]
		[Description("If set to a valid Control, all event calls are synchronized through it.")]
		public SynchronizationContext InvokeThrough
		{
			get {return invoker;}
			set {invoker = value;}
		}
		/// <summary>
		/// Posts the handler call to invoker and holds syncObj until the posted work reports that
		/// it is done. A handler's exception is rethrown on the calling thread.
		/// </summary>
		private void InvokeEvent(Delegate onEventDelegate, object onEventArgs)
		{ 
			lock (syncObj) {
				bool finished = false; 
				Exception handlerError = null;
				// The anonymous method captures finished and handlerError, which is how the posted
				// work passes its result back to this waiting thread.
				invoker.Post(delegate (Object obj) { 
					try { 
						onEventDelegate.DynamicInvoke(new object[] { this, onEventArgs }); 
					} catch (Exception ex) { handlerError = ex.InnerException ?? ex; } finally { 
						finished = true; 
					} 
				}, null); 
				// Polls in steps of 10 passed to ThreadWaiter.Wait until the posted work sets
				// finished. If the context never runs the posted work, this loop does not end.
				while (!finished) { 
					ThreadWaiter.Wait(syncObj, 10); 
				} 
				// This rethrow reaches the catch in the calling Fire method, which wraps the
				// exception as an EngineException.
				if (handlerError != null) throw handlerError;
			}
		}

		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Description("Gets or sets an object that can be used to synchronize access to this component.")]
		public Object SyncRoot
		{
			// Reads and writes go straight to the engine's sync root. This field is separate from
			// syncObj as far as this class is concerned.
			get { return obj.get_SyncRoot(); }
			set { obj.set_SyncRoot(value); }
		}

		#endregion
	

		#region Runtime License

		/// <summary>
		/// Runs the license check once per instance. The flag is set only after the check returns,
		/// so a throwing check is retried on the next call.
		/// </summary>
		private void RTKCheck()
		{
			if (!rtk_pass)
			{
				LicenseHelper.CheckRuntimeLicense(87, typeof(CMS), rtk);
				rtk_pass = true;
			}
		}

		/// <summary>
		/// lob is set to null after disposal, so a second Dispose skips it. obj is not cleared, so
		/// a second call disposes the engine again.
		/// </summary>
		private void MyDispose()
		{
			if (lob != null)
			{
				lob.Dispose();
				lob = null;
			}
			if (obj != null) obj.Dispose();
		}

		/// <summary>
		/// The finally block makes sure the base Component disposal still runs when MyDispose
		/// throws.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			try
			{
				MyDispose();
			}
			finally
			{
				base.Dispose(disposing);
			}
		}

		/// <summary>
		/// Any exception from the lookup becomes null, which sends the constructor to the plain
		/// LicenseManager validation path.
		/// </summary>
		private static object GetHttpContext()
		{
			try
			{
				return httpCtx ?? GetHttpContextBase();
			}
			catch
			{
				return null;
			}
		}

		private static object GetHttpContextBase()
		{
			return null;
		}

		private static object httpCtx = null;
		/// <summary>
		/// A single static key shared by all instances. LicenseManager.UnlockContext must get the
		/// same object that was given to LockContext.
		/// </summary>
		private static readonly object licenseManagerLock = new object();
		/// <summary>
		/// The runtime license key. It is set by the constructor or RuntimeLicense and is passed to
		/// every LicenseHelper call.
		/// </summary>
		private string rtk;
		/// <summary>
		/// The License returned by LicenseManager.Validate on the default construction path. It is
		/// disposed and set to null in MyDispose.
		/// </summary>
		private License lob;

		#endregion
	}

}
