using System;
using System.IO;
using System.Threading.Tasks;
using System.ComponentModel;

namespace nsoftware.SecureBlackbox {

	/// <summary>
	///   The XMLVerifier component performs validation of XML digital signatures as defined in RFC3275, XML Signature Syntax and Processing.
	/// </summary>
	/// <remarks>
	///   XMLVerifier provides rich features for processing XML Digitial Signatures, in particular, enveloped, enveloping and detached XMLDSig.
	///   <para>
	///     <b>Quick Start</b>
	///   </para>
	///   <para>
	///     To verify an enveloped XML signature:
	///   </para>
	///   <list type="number">
	///		<item>Call Open to load a signed XML.</item>
	///		<item>References and Signatures are filled.</item>
	///		<item>Call Verify to verify the document.</item>
	///   </list>
	///   <para>
	///     To verify a detached signature, set DataFile or DataBytes appropriatelly with signed external data, call Open and then VerifyDetached.
	///   </para>
	/// </remarks>
	public class XMLVerifier : IDisposable, Core.IXmlSignatureEvents, Core.ISupercoreEvents
	{
		/// <summary>
		/// The core engine. Every public property and method of this class forwards to it.
		/// </summary>
		private Core.XmlVerifier obj;
		private Object syncObj;
		/// <summary>
		/// The runtime key. Null means no key is known yet. The RuntimeLicense getter fills it
		/// lazily.
		/// </summary>
		private string rtk;
		/// <summary>
		/// True once a license check has passed. While false, each public method runs CheckLicense
		/// with the stored key before doing any work.
		/// </summary>
		private bool rtk_pass;
		private License lob;
		
		/// <summary>
		///   Creates a new instance of XMLVerifier.
		/// </summary>
		public XMLVerifier() : this(null, null) {
		}
		
		/// <summary>
		/// Builds an instance without a container, using the given runtime key.
		/// </summary>
		public XMLVerifier(String rtk) : this(null, rtk) {
		}
		
		/// <summary>
		/// Builds an instance inside the given container, with no runtime key.
		/// </summary>
		public XMLVerifier(IContainer container) : this(container, null) {
		}
		
		/// <summary>
		///   Creates a new instance of XMLVerifier.
		/// </summary>
		public XMLVerifier(IContainer container, String rtk) {  
			// A container that is passed in disposes this instance through a ContainerHandle. A
			// null container is allowed and simply skipped.
			if (container != null) {
				container.Add(new ContainerHandle(this));
			}
			// Connects to the supercore before the core object is built, so that the core
			// constructor below runs against a live connection.
			Neo.NeoOuterLayerEndpoint.ConnectToSupercore();
			try  {
				syncObj = new Object();
				// The core object is handed this instance as its event sink. It calls back through
				// the Fire methods further down.
				obj = new Core.XmlVerifier(this, syncObj);
				// Sets the defaults that the designer attributes advertise. AutoValidateSignatures
				// starts as true, and the string properties start empty rather than null.
				obj.SetIsClosing(true);
				obj.SetDataFileName("");
				obj.SetDataTypeCode(0);
				obj.SetDetachedResourceUri("");
				obj.SetElementPrefix("");
				obj.SetDirty(false);
				obj.SetServerAddress("");
				obj.SetProxyHost("");
			}
			catch (Core.SecureBlackboxException2) 
			{
			}
			// When the license checker reports support, the key is not stored at all and every
			// later method skips the deferred check.
			if (Core.LicenseChecker.IsSupported()) {
				rtk_pass = true;
				return;
			}
			// A key passed explicitly is checked right away. If CheckLicense throws, rtk_pass
			// stays false and the exception leaves the constructor. The key is sent to the
			// supercore only after the check returns.
			if (rtk != null) {
				this.rtk = rtk;
				Core.RuntimeLicenseStore.CheckLicense(783, typeof(XMLVerifier), rtk);
				rtk_pass = true;
				Neo.NeoOuterLayerEndpoint.SetRtk(rtk);
				return;
			}
		}
		
		/// <summary>
		/// Holds the name of the async call now in flight, or an empty string when none is running.
		/// At most one async operation may run per instance. Synchronous methods never look at this
		/// field.
		/// </summary>
		private String asyncMethodName = "";
		
		void MyDispose()
		{
			// The license object is nulled after it is disposed, so a repeated call skips it.
			if (lob != null) {
				lob.Dispose();
				lob = null;
			}
			if (obj != null)
				obj.Dispose();
		}
		
		/// <summary>
		///   Runtime license key (derived automatically from the development license).
		/// </summary>
		[DefaultValue("")]
		[Description("Runtime license key (derived automatically from the development license).")]
		[Category("XMLVerifier")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public string RuntimeLicense {
			get {
				// A cached non-empty key is returned without asking the store again.
				if (rtk != null && rtk.Length > 0) {
					return rtk;
				}
				// Failures from the license store are swallowed here, so reading the property
				// never throws. An empty string comes back instead.
				try  {
					int err = 0;
					rtk = Core.RuntimeLicenseStore.GetLicense(783, typeof(XMLVerifier), ref err);
				}
				catch 
				{
				}
				// The supercore receives the key only when the store actually produced one.
				if (!String.IsNullOrEmpty(rtk)) {
					Neo.NeoOuterLayerEndpoint.SetRtk(rtk);
				}
				// Callers always get a non-null string.
				if (rtk != null) {
					return rtk;
				}
				return "";
			}
			set {
				// The value "-" is a sentinel: it clears the cached key and also resets the
				// supercore key to an empty string.
				if (value == "-") {
					rtk = null;
					Neo.NeoOuterLayerEndpoint.SetRtk("");
					return;
				}
				// Null and empty values are ignored, so they cannot clear a key. Use "-" to clear
				// it.
				if (value != null && value.Length > 0) {
					rtk = value;
					Neo.NeoOuterLayerEndpoint.SetRtk(rtk);
				}
			}
		}
		
		protected virtual void Dispose(bool disposing)
		{
			// Only managed cleanup happens, so nothing runs when disposing is false.
			if (disposing)
				MyDispose();
		}
		
		public void Dispose() {
			Dispose(true);
			// This class has no finalizer of its own. The call stops any finalizer in a derived
			// class from running after an explicit Dispose.
			System.GC.SuppressFinalize(this);
		}
		
		

		#region Events
		
		/// <summary>
		///   Allows to work with underlying SBB component.
		/// </summary>
		[Description("Allows to work with underlying SBB component.")]
		public event OnSupercoreInterceptHandler OnSupercoreIntercept;
		
		/// <summary>
		///   This event is fired when the document has been loaded into memory.
		/// </summary>
		[Description("This event is fired when the document has been loaded into memory.")]
		public event OnDocumentLoadedHandler OnDocumentLoaded;
		
		/// <summary>
		///   Information about errors during signature verification.
		/// </summary>
		/// <remarks>
		///   If the component encounters an error, it fires this event.
		///   <para>
		///     The 'ErrorCode' parameter of the event signifies the error code, and 'Description' contains the description of the error.
		///   </para>
		///   <para>
		///     <i>Description</i>: Description is a contextual message specific to the error source.
		///   </para>
		/// </remarks>
		[Description("Information about errors during signature verification.")]
		public event OnErrorHandler OnError;
		
		/// <summary>
		///   This event notifies the application about an underlying control flow event.
		/// </summary>
		[Description("This event notifies the application about an underlying control flow event.")]
		public event OnNotificationHandler OnNotification;
		
		/// <summary>
		///   Marks the end of a reference validation.
		/// </summary>
		[Description("Marks the end of a reference validation.")]
		public event OnReferenceValidatedHandler OnReferenceValidated;
		
		/// <summary>
		///   Asks the application to resolve a reference.
		/// </summary>
		[Description("Asks the application to resolve a reference.")]
		public event OnResolveReferenceHandler OnResolveReference;
		
		/// <summary>
		///   Signifies the start of signature validation.
		/// </summary>
		[Description("Signifies the start of signature validation.")]
		public event OnSignatureFoundHandler OnSignatureFound;
		
		/// <summary>
		///   Marks the completion of the signature validation routine.
		/// </summary>
		[Description("Marks the completion of the signature validation routine.")]
		public event OnSignatureValidatedHandler OnSignatureValidated;
		
		/// <summary>
		/// Each *Completed event fires on the task's worker thread, after asyncMethodName has been
		/// cleared. A handler may therefore start the next async call.
		/// </summary>
		public event OnCloseCompletedHandler CloseCompleted;
		public event OnGetInnerXMLCompletedHandler GetInnerXMLCompleted;
		public event OnGetOuterXMLCompletedHandler GetOuterXMLCompleted;
		public event OnGetSignedDataCompletedHandler GetSignedDataCompleted;
		public event OnGetTextContentCompletedHandler GetTextContentCompleted;
		public event OnOpenCompletedHandler OpenCompleted;
		public event OnRevalidateCompletedHandler RevalidateCompleted;
		public event OnSelectInfoCompletedHandler SelectInfoCompleted;
		public event OnSetInnerXMLCompletedHandler SetInnerXMLCompleted;
		public event OnSetTextContentCompletedHandler SetTextContentCompleted;
		public event OnUnsignCompletedHandler UnsignCompleted;
		public event OnVerifyCompletedHandler VerifyCompleted;
		public event OnVerifyDetachedCompletedHandler VerifyDetachedCompleted;
		
		#endregion

		#region Properties
		/// <summary>
		///   Gets or sets an object that can be used to synchronize access to this component.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Description("Gets or sets an object that can be used to synchronize access to this component.")]
		public Object SyncRoot {
			
			// The sync object is stored in and read from the core context, not kept in a field of
			// this class.
			get { return obj.GetContext(); }
			set { obj.SetContext(value); }
		}
		

		/// <summary>
		///   A collection of certificates included in the electronic signature.
		/// </summary>
		/// <remarks>
		///   These certificates are populated by selecting them via SelectInfo or during the open signature validation stage.
		/// </remarks>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Description("A collection of certificates included in the electronic signature.")]
		[Category("XMLVerifier")]
		public CertificateList Certificates {
			
			get {
				try {
					// Each read builds a new wrapper around the core list. Null is returned only
					// when the core has no list.
					Core.CertificateList2 val = this.obj.GetCertificateSet();
					return (val != null) ? new CertificateList(val, true, 0) : null;
				} catch (Core.SecureBlackboxException2 e) {
					throw new SecureBlackboxException(e);
				}
			}
		}
		
		/// <summary>
		///   Additional certificates for chain validation.
		/// </summary>
		/// <remarks>
		///   The verified message can provide the additional certificates required to complete the validation.
		///   Use this collection to supply certificates that are not contained in the message itself.
		/// </remarks>
		[Category("XMLVerifier")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Description("Additional certificates for chain validation.")]
		public CertificateList KnownCertificates {
			
			get
			{
				try {
					// The wrapper here is built with false as its second argument, while
					// Certificates uses true. Keep that flag as it is when editing either getter.
					Core.CertificateList2 val = this.obj.GetKnownCertificates();
					return (val != null) ? new CertificateList(val, false, 0) : null;
				} catch (Core.SecureBlackboxException2 e) {
					throw new SecureBlackboxException(e);
				}
			}
			set
			{
				try {
					// Null is passed through unchanged. Any other list must unwrap to a
					// Core.CertificateList2; otherwise the "as" cast yields null.
					obj.SetKnownCertificates((((value != null) ? value.GetUnderlyingObject() : null)) as Core.CertificateList2);
				} catch (Core.SecureBlackboxException2 e) {
					throw new SecureBlackboxException(e);
				}
			}
		}
		
		/// <summary>
		///   References covered by the signature.
		/// </summary>
		[Category("XMLVerifier")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Description("References covered by the signature.")]
		public XMLReferenceList References {
			
			get
			{
				try {
					Core.ReferenceCollection val = this.obj.GetReferences();
					return (val != null) ? new XMLReferenceList(val, false, 0) : null;
				} catch (Core.SecureBlackboxException2 e) {
					throw new SecureBlackboxException(e);
				}
			}
		}
		
		/// <summary>
		///   All signatures found in the XML document.
		/// </summary>
		[Category("XMLVerifier")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Description("All signatures found in the XML document.")]
		public XMLSignatureList Signatures {
			
			get
			{
				try {
					// Signatures are read through the core's GetSettings accessor.
					Core.SignatureList val = this.obj.GetSettings();
					return (val != null) ? new XMLSignatureList(val, true, 0) : null;
				} catch (Core.SecureBlackboxException2 e) {
					throw new SecureBlackboxException(e);
				}
			}
		}
		
		/// <summary>
		///   The cumulative validity of all signatures.
		/// </summary>
		/// <remarks>
		///   This property represents the cumulative validity of all signatures, as defined in the Signatures collection.
		/// </remarks>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Category("XMLVerifier")]
		[Description("The cumulative validity of all signatures.")]
		[DefaultValue(false)]
		[ReadOnly(true)]
		public bool AllSignaturesValid {
			
			get
			{
				try {
					// The cumulative validity flag is stored in the core's ClientAuthRequested
					// slot.
					return this.obj.GetClientAuthRequested();
				} catch (Core.SecureBlackboxException2 e) {
					throw new SecureBlackboxXMLVerifierException(e);
				}
			}
		}
		
		/// <summary>
		///   Specifies whether component should validate any present signatures when the document is opened.
		/// </summary>
		/// <remarks>
		///   If set to true (default), the component will automatically validate any found signatures during the Open() call.
		///   Otherwise the application needs to call the Verify() method to validate the signatures.
		/// </remarks>
		[Browsable(true)]
		[Category("XMLVerifier")]
		[Description("Specifies whether component should validate any present signatures when the document is opened.")]
		[DefaultValue(true)]
		public bool AutoValidateSignatures {
			
			get {
				try {
					// This flag lives in the core's IsClosing slot. The constructor sets it to
					// true, which matches the DefaultValue(true) attribute.
					return this.obj.GetIsClosing();
				} catch (Core.SecureBlackboxException2 e) {
					throw new SecureBlackboxXMLVerifierException(e);
				}
			}
			set {
				try {
					this.obj.SetIsClosing(value);
				} catch (Core.SecureBlackboxException2 e) {
					throw new SecureBlackboxXMLVerifierException(e);
				}
			}
		}
		
		/// <summary>
		///   Use this property to pass the external data to component in the byte array form.
		/// </summary>
		/// <remarks>
		///   You can set this property to a byte array prior to calling Verify. The component will use
		///   this data for detached signature validation.
		/// </remarks>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Category("XMLVerifier")]
		[Browsable(false)]
		[Description("Use this property to pass the external data to component in the byte array form.")]
		public Byte[] DataBytes {
			
			get
			{
				try {
					// The getter hands back the core's array as it is.
					return this.obj.GetDataBytes();
				} catch (Core.SecureBlackboxException2 e) {
					throw new SecureBlackboxXMLVerifierException(e);
				}
			}
			set
			{
				try {
					// The setter stores a clone, so later changes to the caller's array do not
					// reach the core.
					this.obj.SetDataBytes(((value != null) ? value.Clone() : null) as Byte[]);
				} catch (Core.SecureBlackboxException2 e) {
					throw new SecureBlackboxXMLVerifierException(e);
				}
			}
		}
		
		/// <summary>
		///   A file containing the external data covered by a detached signature.
		/// </summary>
		/// <remarks>
		///   If the signed document contains detached signatures, the contents of the DataFile property must be set to the full path of the 
		///   file containing the document covered by the signature. This property does not need to be set when the signed document contains normal or enveloping signatures.
		/// </remarks>
		[Browsable(true)]
		[DefaultValue("")]
		[Category("XMLVerifier")]
		[Description("A file containing the external data covered by a detached signature.")]
		public string DataFile {
			
			get {
				try {
					// DataFile is kept in the core's data file name slot and starts as "" from the
					// constructor.
					return this.obj.GetDataFileName();
				} catch (Core.SecureBlackboxException2 e) {
					throw new SecureBlackboxXMLVerifierException(e);
				}
			}
			set {
				try {
					this.obj.SetDataFileName(value);
				} catch (Core.SecureBlackboxException2 e) {
					throw new SecureBlackboxXMLVerifierException(e);
				}
			}
		}
		
		/// <summary>
		///   Standalone data covered by the signature.
		/// </summary>
		/// <remarks>
		///   DataStream specifies the location for the external data covered by
		///   an RFC3275 compliant standalone XML signature.
		/// </remarks>
		[DefaultValue((String) null)]
		[Category("XMLVerifier")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Description("Standalone data covered by the signature.")]
		[Browsable(false)]
		public Stream DataStream {
			
			get {
				try {
					return this.obj.GetDataStream();
				} catch (Core.SecureBlackboxException2 e) {
					throw new SecureBlackboxXMLVerifierException(e);
				}
			}
			set {
				try {
					this.obj.SetDataStream(value);
				} catch (Core.SecureBlackboxException2 e) {
					throw new SecureBlackboxXMLVerifierException(e);
				}
			}
		}
		
		/// <summary>
		///   Specifies the external data type.
		/// </summary>
		[Category("XMLVerifier")]
		[Browsable(true)]
		[Description("Specifies the external data type.")]
		[DefaultValue(XMLVerifierDataTypes.cxdtXML)]
		public XMLVerifierDataTypes DataType {
			
			get {
				try {
					// The enum and the core's integer code map one-to-one through a cast. The
					// constructor's 0 corresponds to the DefaultValue of cxdtXML.
					return (XMLVerifierDataTypes)this.obj.GetDataTypeCode();
				} catch (Core.SecureBlackboxException2 e) {
					throw new SecureBlackboxXMLVerifierException(e);
				}
			}
			set {
				try {
					this.obj.SetDataTypeCode((int)value);
				} catch (Core.SecureBlackboxException2 e) {
					throw new SecureBlackboxXMLVerifierException(e);
				}
			}
		}
		
		/// <summary>
		///   Specifies a detached data resource URI.
		/// </summary>
		/// <remarks>
		///   The DataURI contains the name of the external XML resource for which the signer
		///   calculated a detached signature to be stored in a separate file or stream.
		/// </remarks>
		[Category("XMLVerifier")]
		[Description("Specifies a detached data resource URI.")]
		[DefaultValue("")]
		[Browsable(true)]
		public string DataURI {
			
			get {
				try {
					// DataURI is kept in the core's detached resource URI slot.
					return this.obj.GetDetachedResourceUri();
				} catch (Core.SecureBlackboxException2 e) {
					throw new SecureBlackboxXMLVerifierException(e);
				}
			}
			set {
				try {
					this.obj.SetDetachedResourceUri(value);
				} catch (Core.SecureBlackboxException2 e) {
					throw new SecureBlackboxXMLVerifierException(e);
				}
			}
		}
		
		/// <summary>
		///   Specifies XML encoding.
		/// </summary>
		/// <remarks>
		///   This property represents a character encoding to use.
		/// </remarks>
		[DefaultValue("")]
		[Category("XMLVerifier")]
		[Browsable(true)]
		[Description("Specifies XML encoding.")]
		public string Encoding {
			
			get {
				try {
					// Encoding is read from and written to the core's element prefix slot. The
					// constructor gives it "".
					return this.obj.GetElementPrefix();
				} catch (Core.SecureBlackboxException2 e) {
					throw new SecureBlackboxXMLVerifierException(e);
				}
			}
			set {
				try {
					this.obj.SetElementPrefix(value);
				} catch (Core.SecureBlackboxException2 e) {
					throw new SecureBlackboxXMLVerifierException(e);
				}
			}
		}
		
		/// <summary>
		///   Reserved.
		/// </summary>
		/// <remarks>
		///   Use this property to set FIPS 140 compliant mode of operation.
		/// </remarks>
		[Browsable(true)]
		[Description("Reserved.")]
		[DefaultValue(false)]
		[Category("XMLVerifier")]
		public bool FIPSMode {
			
			get {
				try {
					// FIPSMode is kept in the core's Dirty slot and starts as false.
					return this.obj.GetDirty();
				} catch (Core.SecureBlackboxException2 e) {
					throw new SecureBlackboxXMLVerifierException(e);
				}
			}
			set {
				try {
					this.obj.SetDirty(value);
				} catch (Core.SecureBlackboxException2 e) {
					throw new SecureBlackboxXMLVerifierException(e);
				}
			}
		}
		
		/// <summary>
		///   Use this property to pass the input to component in byte array form.
		/// </summary>
		/// <remarks>
		///   You can use this property to load input documents in the form of byte arrays.
		/// </remarks>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Description("Use this property to pass the input to component in byte array form.")]
		[Category("XMLVerifier")]
		public Byte[] InputBytes {
			
			get
			{
				try {
					// Input bytes are kept in the core's raw certificate slot. They are cloned on
					// the way in and returned as stored on the way out.
					return this.obj.GetRawCertificate();
				} catch (Core.SecureBlackboxException2 e) {
					throw new SecureBlackboxXMLVerifierException(e);
				}
			}
			set
			{
				try {
					this.obj.SetRawCertificate(((value != null) ? value.Clone() : null) as Byte[]);
				} catch (Core.SecureBlackboxException2 e) {
					throw new SecureBlackboxXMLVerifierException(e);
				}
			}
		}
		
		/// <summary>
		///   A signed XML file.
		/// </summary>
		/// <remarks>
		///   This property specifies the name of the signed XML document that the business layer wants to validate. To validate the contents of a signed XML file, assign it to this property and call the Open method. You also may use InputBytes or InputStream to pass the input to the component as a byte array or a stream. If you are dealing with a detached signature, the contents of the signed document must refer to the external XML document that might be identified in the DataFile property.
		/// </remarks>
		[Category("XMLVerifier")]
		[Description("A signed XML file.")]
		[Browsable(true)]
		[DefaultValue("")]
		public string InputFile {
			
			get {
				try {
					// InputFile is kept in the core's server address slot.
					return this.obj.GetServerAddress();
				} catch (Core.SecureBlackboxException2 e) {
					throw new SecureBlackboxXMLVerifierException(e);
				}
			}
			set {
				try {
					this.obj.SetServerAddress(value);
				} catch (Core.SecureBlackboxException2 e) {
					throw new SecureBlackboxXMLVerifierException(e);
				}
			}
		}
		
		/// <summary>
		///   A stream containing the signed XML document.
		/// </summary>
		/// <remarks>
		///   You can use this property to read input data from the Stream provided by the business layer
		///   (or any other part of the program) instead of the designated file.
		/// </remarks>
		[DefaultValue((String) null)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Category("XMLVerifier")]
		[Browsable(false)]
		[Description("A stream containing the signed XML document.")]
		public Stream InputStream {
			
			get {
				try {
					// InputStream is kept in the core's certificate stream slot.
					return this.obj.GetCertificateStream();
				} catch (Core.SecureBlackboxException2 e) {
					throw new SecureBlackboxXMLVerifierException(e);
				}
			}
			set {
				try {
					this.obj.SetCertificateStream(value);
				} catch (Core.SecureBlackboxException2 e) {
					throw new SecureBlackboxXMLVerifierException(e);
				}
			}
		}
		
		/// <summary>
		///   Use this property to read the output the component object has produced.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Category("XMLVerifier")]
		[ReadOnly(true)]
		[Description("Use this property to read the output the component object has produced.")]
		public Byte[] OutputBytes {
			
			get {
				try {
					// Output bytes are read from the core's signing data slot. There is no setter.
					return this.obj.GetSigningData();
				} catch (Core.SecureBlackboxException2 e) {
					throw new SecureBlackboxXMLVerifierException(e);
				}
			}
		}
		
		/// <summary>
		///   The file where the modified signed document will be saved.
		/// </summary>
		/// <remarks>
		///   OutputFile specifies a file in which to store the output.
		/// </remarks>
		[Browsable(true)]
		[DefaultValue("")]
		[Category("XMLVerifier")]
		[Description("The file where the modified signed document will be saved.")]
		public string OutputFile {
			
			get {
				try {
					// OutputFile is kept in the core's proxy host slot.
					return this.obj.GetProxyHost();
				} catch (Core.SecureBlackboxException2 e) {
					throw new SecureBlackboxXMLVerifierException(e);
				}
			}
			set {
				try {
					this.obj.SetProxyHost(value);
				} catch (Core.SecureBlackboxException2 e) {
					throw new SecureBlackboxXMLVerifierException(e);
				}
			}
		}
		
		/// <summary>
		///   A stream where to save the modified signed document.
		/// </summary>
		/// <remarks>
		///   You can use this property to have the component write the output data to the Stream provided by the business
		///   layer instead of the designated file.
		/// </remarks>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Description("A stream where to save the modified signed document.")]
		[DefaultValue((String) null)]
		[Browsable(false)]
		[Category("XMLVerifier")]
		public Stream OutputStream {
			
			get {
				try {
					// OutputStream is kept in the core's input stream slot.
					return this.obj.GetInputStream();
				} catch (Core.SecureBlackboxException2 e) {
					throw new SecureBlackboxXMLVerifierException(e);
				}
			}
			set {
				try {
					this.obj.SetInputStream(value);
				} catch (Core.SecureBlackboxException2 e) {
					throw new SecureBlackboxXMLVerifierException(e);
				}
			}
		}
		
		#endregion

		#region Methods

		/// <summary>
		/// Registers a prefix-to-URI pair with the core, for use by later XPath arguments.
		/// </summary>
		public void AddKnownNamespace(string prefix, string URI) {
			// Deferred license check, run on first use when the constructor had no key. If the
			// check throws, rtk_pass stays false and the next call checks again.
			if (!rtk_pass) {
				Core.RuntimeLicenseStore.CheckLicense(783, typeof(XMLVerifier), rtk);
				rtk_pass = true;
			}
			try {
				this.obj.AddKnownNamespace(prefix, URI);
			} catch (Core.SecureBlackboxException2 e) {
				throw new SecureBlackboxXMLVerifierException(e);
			}
		}
		
		/// <summary>
		///   Closes an open XML document.
		/// </summary>
		/// <remarks>
		///   Close closes the current input document.
		/// </remarks>
		public void Close(bool saveChanges) {
			if (!rtk_pass) {
				Core.RuntimeLicenseStore.CheckLicense(783, typeof(XMLVerifier), rtk);
				rtk_pass = true;
			}
			try {
				this.obj.Close(saveChanges);
			} catch (Core.SecureBlackboxException2 e) {
				throw new SecureBlackboxXMLVerifierException(e);
			}
		}
		
		/// <summary>
		///   Closes an open XML document asynchronously.
		/// </summary>
		public Task CloseAsync(bool saveChanges) {
			if (!rtk_pass) {
				Core.RuntimeLicenseStore.CheckLicense(783, typeof(XMLVerifier), rtk);
				rtk_pass = true;
			}
			// The guard rejects a second async call while one is pending, before any work is
			// queued.
			if (!String.IsNullOrEmpty(asyncMethodName)) {
				throw new System.InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
			}
			// The name is set before the task starts, so the guard already sees it when StartNew
			// returns.
			asyncMethodName = "CloseAsync";
			// Core exceptions are caught inside the task and reported through CloseCompleted, and
			// the returned Task then completes normally even when the operation failed; without a
			// handler they fault the Task. Exceptions of any other type fault the Task.
			return System.Threading.Tasks.Task.Factory.StartNew(() =>
			{
				Core.SecureBlackboxException2 ex = null;
				try {
					this.obj.Close(saveChanges);
				} 
				catch (Core.SecureBlackboxException2 exc) {
					ex = exc;
				} finally {
					// Clearing the name happens in finally, so a failed call still frees the slot
					// for the next async call.
					asyncMethodName = "";
					if (CloseCompleted != null) {
						var args = new XMLVerifierAsyncCompletedEventArgs();
						// Without an error, the event args keep their default error code and
						// description.
						if (ex != null) {
							args._ErrorCode = ex.GetErrorCode();
							args._Description = ex.GetDescription();
						}
						CloseCompleted(this, args);
					}
				}
				if (ex != null && CloseCompleted == null) {
					throw new SecureBlackboxXMLVerifierException(ex);
				}
			});
		}
		
		/// <summary>
		///   Calls SecureBlackbox to perform a custom action.
		/// </summary>
		/// <remarks>
		///   Config allows setting and retrieving a variety of internal configuration settings. Refer to the
		///   SecureBlackbox configuration guide for additional information.
		/// </remarks>
		public string Config(string configurationString) {
			if (!rtk_pass) {
				Core.RuntimeLicenseStore.CheckLicense(783, typeof(XMLVerifier), rtk);
				rtk_pass = true;
			}
			// "NodeID" is answered locally and never reaches the core's HandleConfig.
			if (configurationString == "NodeID") {
				return NodeInfo.NodeIdentityProvider.GetNodeId();
			}
			try {
				return this.obj.HandleConfig(configurationString);
			} catch (Core.SecureBlackboxException2 e) {
				throw new SecureBlackboxXMLVerifierException(e);
			}
		}
		
		/// <summary>
		///   Calls a custom action in the SBB.
		/// </summary>
		/// <remarks>
		///   DoAction allows calling a variety of internal methods. Refer to the SecureBlackbox configuration guide for additional information.
		/// </remarks>
		public string DoAction(string actionID, string actionParams) {
			if (!rtk_pass) {
				Core.RuntimeLicenseStore.CheckLicense(783, typeof(XMLVerifier), rtk);
				rtk_pass = true;
			}
			try {
				return this.obj.DoAction(actionID, actionParams);
			} catch (Core.SecureBlackboxException2 e) {
				throw new SecureBlackboxXMLVerifierException(e);
			}
		}
		
		/// <summary>
		///   Returns the string with XMl of the selected XML element's children.
		/// </summary>
		/// <remarks>
		///   GetInnerXML returns the string with XMl of the selected XML element's children.
		/// </remarks>
		public string GetInnerXML(string XPath) {
			if (!rtk_pass) {
				Core.RuntimeLicenseStore.CheckLicense(783, typeof(XMLVerifier), rtk);
				rtk_pass = true;
			}
			try {
				return this.obj.GetInnerXML(XPath);
			} catch (Core.SecureBlackboxException2 e) {
				throw new SecureBlackboxXMLVerifierException(e);
			}
		}
		
		/// <summary>
		///   Returns the string with XMl of the selected XML element's children asynchronously.
		/// </summary>
		public Task<string> GetInnerXMLAsync(string XPath) {
			if (!rtk_pass) {
				Core.RuntimeLicenseStore.CheckLicense(783, typeof(XMLVerifier), rtk);
				rtk_pass = true;
			}
			if (!String.IsNullOrEmpty(asyncMethodName)) {
				throw new System.InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
			}
			asyncMethodName = "GetInnerXMLAsync";
			return System.Threading.Tasks.Task.Factory.StartNew(() =>
			{
				Core.SecureBlackboxException2 ex = null;
				// Stays null when the core call throws. In that case the error appears in
				// GetInnerXMLCompleted, or faults the Task when no handler is attached.
				string result = null;
				try {
					result = this.obj.GetInnerXML(XPath);
				} 
				catch (Core.SecureBlackboxException2 exc) {
					ex = exc;
				} finally {
					asyncMethodName = "";
					if (GetInnerXMLCompleted != null) {
						var args = new XMLVerifierAsyncCompletedEventArgs();
						if (ex != null) {
							args._ErrorCode = ex.GetErrorCode();
							args._Description = ex.GetDescription();
						}
						GetInnerXMLCompleted(this, args);
					}
				}
				if (ex != null && GetInnerXMLCompleted == null) {
					throw new SecureBlackboxXMLVerifierException(ex);
				}
				return result;
			});
		}
		
		/// <summary>
		///   Returns the string with XMl of the selected XML element.
		/// </summary>
		/// <remarks>
		///   GetOuterXML returns the string with XMl of the selected XML element.
		/// </remarks>
		public string GetOuterXML(string XPath) {
			if (!rtk_pass) {
				Core.RuntimeLicenseStore.CheckLicense(783, typeof(XMLVerifier), rtk);
				rtk_pass = true;
			}
			try {
				return this.obj.GetOuterXML(XPath);
			} catch (Core.SecureBlackboxException2 e) {
				throw new SecureBlackboxXMLVerifierException(e);
			}
		}
		
		/// <summary>
		///   Returns the string with XMl of the selected XML element asynchronously.
		/// </summary>
		public Task<string> GetOuterXMLAsync(string XPath) {
			if (!rtk_pass) {
				Core.RuntimeLicenseStore.CheckLicense(783, typeof(XMLVerifier), rtk);
				rtk_pass = true;
			}
			if (!String.IsNullOrEmpty(asyncMethodName)) {
				throw new System.InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
			}
			asyncMethodName = "GetOuterXMLAsync";
			return System.Threading.Tasks.Task.Factory.StartNew(() =>
			{
				Core.SecureBlackboxException2 ex = null;
				// Null on a core error. The failure is visible through GetOuterXMLCompleted, or faults
				// the Task when no handler is attached.
				string result = null;
				try {
					result = this.obj.GetOuterXML(XPath);
				} 
				catch (Core.SecureBlackboxException2 exc) {
					ex = exc;
				} finally {
					asyncMethodName = "";
					if (GetOuterXMLCompleted != null) {
						var args = new XMLVerifierAsyncCompletedEventArgs();
						if (ex != null) {
							args._ErrorCode = ex.GetErrorCode();
							args._Description = ex.GetDescription();
						}
						GetOuterXMLCompleted(this, args);
					}
				}
				if (ex != null && GetOuterXMLCompleted == null) {
					throw new SecureBlackboxXMLVerifierException(ex);
				}
				return result;
			});
		}
		
		/// <summary>
		///   Prepares a section of the signed file to be saved.
		/// </summary>
		/// <remarks>
		///   GetSignedData extracts the data covered by the reference of the given signature.
		/// </remarks>
		public void GetSignedData(string sigLabel, int refIndex) {
			if (!rtk_pass) {
				Core.RuntimeLicenseStore.CheckLicense(783, typeof(XMLVerifier), rtk);
				rtk_pass = true;
			}
			try {
				this.obj.GetSignedData(sigLabel, refIndex);
			} catch (Core.SecureBlackboxException2 e) {
				throw new SecureBlackboxXMLVerifierException(e);
			}
		}
		
		/// <summary>
		///   Prepares a section of the signed file to be saved asynchronously.
		/// </summary>
		public Task GetSignedDataAsync(string sigLabel, int refIndex) {
			if (!rtk_pass) {
				Core.RuntimeLicenseStore.CheckLicense(783, typeof(XMLVerifier), rtk);
				rtk_pass = true;
			}
			if (!String.IsNullOrEmpty(asyncMethodName)) {
				throw new System.InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
			}
			asyncMethodName = "GetSignedDataAsync";
			return System.Threading.Tasks.Task.Factory.StartNew(() =>
			{
				Core.SecureBlackboxException2 ex = null;
				try {
					this.obj.GetSignedData(sigLabel, refIndex);
				} 
				catch (Core.SecureBlackboxException2 exc) {
					ex = exc;
				} finally {
					asyncMethodName = "";
					if (GetSignedDataCompleted != null) {
						var args = new XMLVerifierAsyncCompletedEventArgs();
						if (ex != null) {
							args._ErrorCode = ex.GetErrorCode();
							args._Description = ex.GetDescription();
						}
						GetSignedDataCompleted(this, args);
					}
				}
				if (ex != null && GetSignedDataCompleted == null) {
					throw new SecureBlackboxXMLVerifierException(ex);
				}
			});
		}
		
		/// <summary>
		///   Returns the element's text string.
		/// </summary>
		/// <remarks>
		///   GetTextContent returns the full textual content of a node. Nodes with elements at various levels will have the
		///   text of all those elements concatenated together with no spaces or separation.
		/// </remarks>
		public string GetTextContent(string XPath) {
			if (!rtk_pass) {
				Core.RuntimeLicenseStore.CheckLicense(783, typeof(XMLVerifier), rtk);
				rtk_pass = true;
			}
			try {
				return this.obj.GetTextContent(XPath);
			} catch (Core.SecureBlackboxException2 e) {
				throw new SecureBlackboxXMLVerifierException(e);
			}
		}
		
		/// <summary>
		///   Returns the element's text string asynchronously.
		/// </summary>
		public Task<string> GetTextContentAsync(string XPath) {
			if (!rtk_pass) {
				Core.RuntimeLicenseStore.CheckLicense(783, typeof(XMLVerifier), rtk);
				rtk_pass = true;
			}
			if (!String.IsNullOrEmpty(asyncMethodName)) {
				throw new System.InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
			}
			asyncMethodName = "GetTextContentAsync";
			return System.Threading.Tasks.Task.Factory.StartNew(() =>
			{
				Core.SecureBlackboxException2 ex = null;
				// Null on a core error. The failure is visible through GetTextContentCompleted, or
				// faults the Task when no handler is attached.
				string result = null;
				try {
					result = this.obj.GetTextContent(XPath);
				} 
				catch (Core.SecureBlackboxException2 exc) {
					ex = exc;
				} finally {
					asyncMethodName = "";
					if (GetTextContentCompleted != null) {
						var args = new XMLVerifierAsyncCompletedEventArgs();
						if (ex != null) {
							args._ErrorCode = ex.GetErrorCode();
							args._Description = ex.GetDescription();
						}
						GetTextContentCompleted(this, args);
					}
				}
				if (ex != null && GetTextContentCompleted == null) {
					throw new SecureBlackboxXMLVerifierException(ex);
				}
				return result;
			});
		}
		
		/// <summary>
		///   Assembles and opens the XML document stored in InputFile for processing.
		/// </summary>
		/// <remarks>
		///   Open loads XML from a file, a stream or a byte array specified in InputFile, InputStream and InputBytes
		///   correspondingly. It must be called prior to any other component's method.
		/// </remarks>
		public void Open() {
			if (!rtk_pass) {
				Core.RuntimeLicenseStore.CheckLicense(783, typeof(XMLVerifier), rtk);
				rtk_pass = true;
			}
			try {
				this.obj.Open();
			} catch (Core.SecureBlackboxException2 e) {
				throw new SecureBlackboxXMLVerifierException(e);
			}
		}
		
		/// <summary>
		///   Assembles and opens the XML document stored in InputFile for processing asynchronously.
		/// </summary>
		public Task OpenAsync() {
			if (!rtk_pass) {
				Core.RuntimeLicenseStore.CheckLicense(783, typeof(XMLVerifier), rtk);
				rtk_pass = true;
			}
			if (!String.IsNullOrEmpty(asyncMethodName)) {
				throw new System.InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
			}
			asyncMethodName = "OpenAsync";
			return System.Threading.Tasks.Task.Factory.StartNew(() =>
			{
				Core.SecureBlackboxException2 ex = null;
				try {
					this.obj.Open();
				} 
				catch (Core.SecureBlackboxException2 exc) {
					ex = exc;
				} finally {
					asyncMethodName = "";
					if (OpenCompleted != null) {
						var args = new XMLVerifierAsyncCompletedEventArgs();
						if (ex != null) {
							args._ErrorCode = ex.GetErrorCode();
							args._Description = ex.GetDescription();
						}
						OpenCompleted(this, args);
					}
				}
				if (ex != null && OpenCompleted == null) {
					throw new SecureBlackboxXMLVerifierException(ex);
				}
			});
		}
		
		/// <summary>
		///   Restores the original state of the component.
		/// </summary>
		public void Reset() {
			if (!rtk_pass) {
				Core.RuntimeLicenseStore.CheckLicense(783, typeof(XMLVerifier), rtk);
				rtk_pass = true;
			}
			try {
				this.obj.Reset();
			} catch (Core.SecureBlackboxException2 e) {
				throw new SecureBlackboxXMLVerifierException(e);
			}
		}
		
		/// <summary>
		///   Re-validates the cryptographic integrity of a signature.
		/// </summary>
		/// <remarks>
		///   Revalidate instructs the component to recalculate the digests of signature references and
		///   check a signature against the signer's certificate.
		/// </remarks>
		public void Revalidate(string sigLabel, bool detached) {
			if (!rtk_pass) {
				Core.RuntimeLicenseStore.CheckLicense(783, typeof(XMLVerifier), rtk);
				rtk_pass = true;
			}
			try {
				this.obj.Revalidate(sigLabel, detached);
			} catch (Core.SecureBlackboxException2 e) {
				throw new SecureBlackboxXMLVerifierException(e);
			}
		}
		
		/// <summary>
		///   Re-validates the cryptographic integrity of a signature asynchronously.
		/// </summary>
		public Task RevalidateAsync(string sigLabel, bool detached) {
			if (!rtk_pass) {
				Core.RuntimeLicenseStore.CheckLicense(783, typeof(XMLVerifier), rtk);
				rtk_pass = true;
			}
			if (!String.IsNullOrEmpty(asyncMethodName)) {
				throw new System.InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
			}
			asyncMethodName = "RevalidateAsync";
			return System.Threading.Tasks.Task.Factory.StartNew(() =>
			{
				Core.SecureBlackboxException2 ex = null;
				try {
					this.obj.Revalidate(sigLabel, detached);
				} 
				catch (Core.SecureBlackboxException2 exc) {
					ex = exc;
				} finally {
					asyncMethodName = "";
					if (RevalidateCompleted != null) {
						var args = new XMLVerifierAsyncCompletedEventArgs();
						if (ex != null) {
							args._ErrorCode = ex.GetErrorCode();
							args._Description = ex.GetDescription();
						}
						RevalidateCompleted(this, args);
					}
				}
				if (ex != null && RevalidateCompleted == null) {
					throw new SecureBlackboxXMLVerifierException(ex);
				}
			});
		}
		
		/// <summary>
		///   Selects certificates, extensions or attributes from signatures.
		/// </summary>
		/// <remarks>
		///   SelectInfo extracts a certificate, extension or attribute specified by its
		///   InfoType parameter from a signature and then adds the info to the Certificates
		///   collection.
		/// </remarks>
		public void SelectInfo(string entityLabel, int infoType, bool clearSelection) {
			if (!rtk_pass) {
				Core.RuntimeLicenseStore.CheckLicense(783, typeof(XMLVerifier), rtk);
				rtk_pass = true;
			}
			try {
				this.obj.RunSelectInfo(entityLabel, infoType, clearSelection);
			} catch (Core.SecureBlackboxException2 e) {
				throw new SecureBlackboxXMLVerifierException(e);
			}
		}
		
		/// <summary>
		///   Selects certificates, extensions or attributes from signatures asynchronously.
		/// </summary>
		public Task SelectInfoAsync(string entityLabel, int infoType, bool clearSelection) {
			if (!rtk_pass) {
				Core.RuntimeLicenseStore.CheckLicense(783, typeof(XMLVerifier), rtk);
				rtk_pass = true;
			}
			if (!String.IsNullOrEmpty(asyncMethodName)) {
				throw new System.InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
			}
			asyncMethodName = "SelectInfoAsync";
			return System.Threading.Tasks.Task.Factory.StartNew(() =>
			{
				Core.SecureBlackboxException2 ex = null;
				try {
					this.obj.RunSelectInfo(entityLabel, infoType, clearSelection);
				} 
				catch (Core.SecureBlackboxException2 exc) {
					ex = exc;
				} finally {
					asyncMethodName = "";
					if (SelectInfoCompleted != null) {
						var args = new XMLVerifierAsyncCompletedEventArgs();
						if (ex != null) {
							args._ErrorCode = ex.GetErrorCode();
							args._Description = ex.GetDescription();
						}
						SelectInfoCompleted(this, args);
					}
				}
				if (ex != null && SelectInfoCompleted == null) {
					throw new SecureBlackboxXMLVerifierException(ex);
				}
			});
		}
		
		/// <summary>
		///   Sets the string with XMl of the selected XML element's children.
		/// </summary>
		/// <remarks>
		///   SetInnerXML sets the string with XMl of the selected XML element's children.
		/// </remarks>
		public void SetInnerXML(string XPath, string value) {
			if (!rtk_pass) {
				Core.RuntimeLicenseStore.CheckLicense(783, typeof(XMLVerifier), rtk);
				rtk_pass = true;
			}
			try {
				this.obj.SetInnerXML(XPath, value);
			} catch (Core.SecureBlackboxException2 e) {
				throw new SecureBlackboxXMLVerifierException(e);
			}
		}
		
		/// <summary>
		///   Sets the string with XMl of the selected XML element's children asynchronously.
		/// </summary>
		public Task SetInnerXMLAsync(string XPath, string value) {
			if (!rtk_pass) {
				Core.RuntimeLicenseStore.CheckLicense(783, typeof(XMLVerifier), rtk);
				rtk_pass = true;
			}
			if (!String.IsNullOrEmpty(asyncMethodName)) {
				throw new System.InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
			}
			asyncMethodName = "SetInnerXMLAsync";
			return System.Threading.Tasks.Task.Factory.StartNew(() =>
			{
				Core.SecureBlackboxException2 ex = null;
				try {
					this.obj.SetInnerXML(XPath, value);
				} 
				catch (Core.SecureBlackboxException2 exc) {
					ex = exc;
				} finally {
					asyncMethodName = "";
					if (SetInnerXMLCompleted != null) {
						var args = new XMLVerifierAsyncCompletedEventArgs();
						if (ex != null) {
							args._ErrorCode = ex.GetErrorCode();
							args._Description = ex.GetDescription();
						}
						SetInnerXMLCompleted(this, args);
					}
				}
				if (ex != null && SetInnerXMLCompleted == null) {
					throw new SecureBlackboxXMLVerifierException(ex);
				}
			});
		}
		
		/// <summary>
		///   Sets the element's text string.
		/// </summary>
		/// <remarks>
		///   SetTextContent changes the full textual content of a node.
		/// </remarks>
		public void SetTextContent(string XPath, string value) {
			if (!rtk_pass) {
				Core.RuntimeLicenseStore.CheckLicense(783, typeof(XMLVerifier), rtk);
				rtk_pass = true;
			}
			try {
				this.obj.SetTextContent(XPath, value);
			} catch (Core.SecureBlackboxException2 e) {
				throw new SecureBlackboxXMLVerifierException(e);
			}
		}
		
		/// <summary>
		///   Sets the element's text string asynchronously.
		/// </summary>
		public Task SetTextContentAsync(string XPath, string value) {
			if (!rtk_pass) {
				Core.RuntimeLicenseStore.CheckLicense(783, typeof(XMLVerifier), rtk);
				rtk_pass = true;
			}
			if (!String.IsNullOrEmpty(asyncMethodName)) {
				throw new System.InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
			}
			asyncMethodName = "SetTextContentAsync";
			return System.Threading.Tasks.Task.Factory.StartNew(() =>
			{
				Core.SecureBlackboxException2 ex = null;
				try {
					this.obj.SetTextContent(XPath, value);
				} 
				catch (Core.SecureBlackboxException2 exc) {
					ex = exc;
				} finally {
					asyncMethodName = "";
					if (SetTextContentCompleted != null) {
						var args = new XMLVerifierAsyncCompletedEventArgs();
						if (ex != null) {
							args._ErrorCode = ex.GetErrorCode();
							args._Description = ex.GetDescription();
						}
						SetTextContentCompleted(this, args);
					}
				}
				if (ex != null && SetTextContentCompleted == null) {
					throw new SecureBlackboxXMLVerifierException(ex);
				}
			});
		}
		
		/// <summary>
		///   Removes a signature from the document.
		/// </summary>
		/// <remarks>
		///   Unsign removes the specified signature from the document.
		/// </remarks>
		public void Unsign(string sigLabel) {
			if (!rtk_pass) {
				Core.RuntimeLicenseStore.CheckLicense(783, typeof(XMLVerifier), rtk);
				rtk_pass = true;
			}
			try {
				this.obj.Unsign(sigLabel);
			} catch (Core.SecureBlackboxException2 e) {
				throw new SecureBlackboxXMLVerifierException(e);
			}
		}
		
		/// <summary>
		///   Removes a signature from the document asynchronously.
		/// </summary>
		public Task UnsignAsync(string sigLabel) {
			if (!rtk_pass) {
				Core.RuntimeLicenseStore.CheckLicense(783, typeof(XMLVerifier), rtk);
				rtk_pass = true;
			}
			if (!String.IsNullOrEmpty(asyncMethodName)) {
				throw new System.InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
			}
			asyncMethodName = "UnsignAsync";
			return System.Threading.Tasks.Task.Factory.StartNew(() =>
			{
				Core.SecureBlackboxException2 ex = null;
				try {
					this.obj.Unsign(sigLabel);
				} 
				catch (Core.SecureBlackboxException2 exc) {
					ex = exc;
				} finally {
					asyncMethodName = "";
					if (UnsignCompleted != null) {
						var args = new XMLVerifierAsyncCompletedEventArgs();
						if (ex != null) {
							args._ErrorCode = ex.GetErrorCode();
							args._Description = ex.GetDescription();
						}
						UnsignCompleted(this, args);
					}
				}
				if (ex != null && UnsignCompleted == null) {
					throw new SecureBlackboxXMLVerifierException(ex);
				}
			});
		}
		
		/// <summary>
		///   Validates the state of a signed document.
		/// </summary>
		/// <remarks>
		///   Verify completes all validation steps of all signatures in the document and fills in the status information.
		/// </remarks>
		public void Verify() {
			if (!rtk_pass) {
				Core.RuntimeLicenseStore.CheckLicense(783, typeof(XMLVerifier), rtk);
				rtk_pass = true;
			}
			try {
				this.obj.Verify();
			} catch (Core.SecureBlackboxException2 e) {
				throw new SecureBlackboxXMLVerifierException(e);
			}
		}
		
		/// <summary>
		///   Validates the state of a signed document asynchronously.
		/// </summary>
		public Task VerifyAsync() {
			if (!rtk_pass) {
				Core.RuntimeLicenseStore.CheckLicense(783, typeof(XMLVerifier), rtk);
				rtk_pass = true;
			}
			if (!String.IsNullOrEmpty(asyncMethodName)) {
				throw new System.InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
			}
			asyncMethodName = "VerifyAsync";
			return System.Threading.Tasks.Task.Factory.StartNew(() =>
			{
				Core.SecureBlackboxException2 ex = null;
				try {
					this.obj.Verify();
				} 
				catch (Core.SecureBlackboxException2 exc) {
					ex = exc;
				} finally {
					asyncMethodName = "";
					if (VerifyCompleted != null) {
						var args = new XMLVerifierAsyncCompletedEventArgs();
						if (ex != null) {
							args._ErrorCode = ex.GetErrorCode();
							args._Description = ex.GetDescription();
						}
						VerifyCompleted(this, args);
					}
				}
				if (ex != null && VerifyCompleted == null) {
					throw new SecureBlackboxXMLVerifierException(ex);
				}
			});
		}
		
		/// <summary>
		///   Validates the state of a signed document.
		/// </summary>
		/// <remarks>
		///   VerifyDetached completes all validation steps of the detached signature in the document and fills in the status information.
		/// </remarks>
		public void VerifyDetached() {
			if (!rtk_pass) {
				Core.RuntimeLicenseStore.CheckLicense(783, typeof(XMLVerifier), rtk);
				rtk_pass = true;
			}
			try {
				this.obj.VerifyDetached();
			} catch (Core.SecureBlackboxException2 e) {
				throw new SecureBlackboxXMLVerifierException(e);
			}
		}
		
		/// <summary>
		///   Validates the state of a signed document asynchronously.
		/// </summary>
		public Task VerifyDetachedAsync() {
			if (!rtk_pass) {
				Core.RuntimeLicenseStore.CheckLicense(783, typeof(XMLVerifier), rtk);
				rtk_pass = true;
			}
			if (!String.IsNullOrEmpty(asyncMethodName)) {
				throw new System.InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
			}
			asyncMethodName = "VerifyDetachedAsync";
			return System.Threading.Tasks.Task.Factory.StartNew(() =>
			{
				Core.SecureBlackboxException2 ex = null;
				try {
					this.obj.VerifyDetached();
				} 
				catch (Core.SecureBlackboxException2 exc) {
					ex = exc;
				} finally {
					asyncMethodName = "";
					if (VerifyDetachedCompleted != null) {
						var args = new XMLVerifierAsyncCompletedEventArgs();
						if (ex != null) {
							args._ErrorCode = ex.GetErrorCode();
							args._Description = ex.GetDescription();
						}
						VerifyDetachedCompleted(this, args);
					}
				}
				if (ex != null && VerifyDetachedCompleted == null) {
					throw new SecureBlackboxXMLVerifierException(ex);
				}
			});
		}
		#endregion

		#region Events firers
		/// <summary>
		/// Called by the core engine through the event interfaces. It is hidden from IntelliSense
		/// because applications should not call it.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireSupercoreIntercept(int opId, string id, object sbbObj) { 
			if (OnSupercoreIntercept != null) {
				XMLVerifierSupercoreInterceptEventArgs e = new XMLVerifierSupercoreInterceptEventArgs();
				// Every event args object takes its Charset from the core's name.
				e.Charset = obj.GetName();
					e._opId = opId;
					e._id = id;
					e._obj = sbbObj;
				// A handler exception never propagates into the core. It is wrapped with code -1,
				// reported through OnError, and then stored on the core with SetError.
				try {
					OnSupercoreIntercept(this, e);
				} catch (Exception ex) {
					Core.SecureBlackboxException2 se = new Core.SecureBlackboxException2(ex, -1, "An unhandled error occurred in the SupercoreIntercept event handler: " + ex.Message);
					if (OnError != null) {
						XMLVerifierErrorEventArgs errArgs = new XMLVerifierErrorEventArgs();
						errArgs._ErrorCode = se.GetErrorCode();
						errArgs._Description = se.GetDescription();
						OnError(this, errArgs);
					}
					obj.SetError(se);
				}
			}
		}
		
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireDocumentLoaded(bool[] cancel) { 
			if (OnDocumentLoaded != null) {
				XMLVerifierDocumentLoadedEventArgs e = new XMLVerifierDocumentLoadedEventArgs();
				e.Charset = obj.GetName();
					// The cancel flag travels in a one-element array, which acts as an out
					// parameter. The handler's choice is copied back into cancel[0] after it
					// returns.
					e._Cancel = cancel[0];
				try {
					OnDocumentLoaded(this, e);
				} catch (Exception ex) {
					Core.SecureBlackboxException2 se = new Core.SecureBlackboxException2(ex, -1, "An unhandled error occurred in the DocumentLoaded event handler: " + ex.Message);
					if (OnError != null) {
						XMLVerifierErrorEventArgs errArgs = new XMLVerifierErrorEventArgs();
						errArgs._ErrorCode = se.GetErrorCode();
						errArgs._Description = se.GetDescription();
						OnError(this, errArgs);
					}
					obj.SetError(se);
				}
				// The copy-back also runs when the handler threw, so any Cancel value set before
				// the throw still takes effect.
				cancel[0] = e._Cancel;
			}
		}
		
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireError(int errorCode, string description) { 
			// Nothing is raised when no handler is attached. Such errors then surface only through
			// exceptions.
			if (OnError != null) {
				XMLVerifierErrorEventArgs e = new XMLVerifierErrorEventArgs();
				e.Charset = obj.GetName();
					e._ErrorCode = errorCode;
					e._Description = description;
				try {
					OnError(this, e);
				} catch (Exception ex) {
					Core.SecureBlackboxException2 se = new Core.SecureBlackboxException2(ex, -1, "An unhandled error occurred in the Error event handler: " + ex.Message);
					obj.SetError(se);
				}
			}
		}
		
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireNotification(string eventID, string eventParam) { 
			if (OnNotification != null) {
				XMLVerifierNotificationEventArgs e = new XMLVerifierNotificationEventArgs();
				e.Charset = obj.GetName();
					e._EventID = eventID;
					e._EventParam = eventParam;
				try {
					OnNotification(this, e);
				} catch (Exception ex) {
					Core.SecureBlackboxException2 se = new Core.SecureBlackboxException2(ex, -1, "An unhandled error occurred in the Notification event handler: " + ex.Message);
					if (OnError != null) {
						XMLVerifierErrorEventArgs errArgs = new XMLVerifierErrorEventArgs();
						errArgs._ErrorCode = se.GetErrorCode();
						errArgs._Description = se.GetDescription();
						OnError(this, errArgs);
					}
					obj.SetError(se);
				}
			}
		}
		
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireReferenceValidated(int referenceIndex, string ID, string URI, string refType, bool digestValid) { 
			if (OnReferenceValidated != null) {
				XMLVerifierReferenceValidatedEventArgs e = new XMLVerifierReferenceValidatedEventArgs();
				e.Charset = obj.GetName();
					e._ReferenceIndex = referenceIndex;
					e._ID = ID;
					e._URI = URI;
					e._RefType = refType;
					e._DigestValid = digestValid;
				try {
					OnReferenceValidated(this, e);
				} catch (Exception ex) {
					Core.SecureBlackboxException2 se = new Core.SecureBlackboxException2(ex, -1, "An unhandled error occurred in the ReferenceValidated event handler: " + ex.Message);
					if (OnError != null) {
						XMLVerifierErrorEventArgs errArgs = new XMLVerifierErrorEventArgs();
						errArgs._ErrorCode = se.GetErrorCode();
						errArgs._Description = se.GetDescription();
						OnError(this, errArgs);
					}
					obj.SetError(se);
				}
			}
		}
		
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireResolveReference(int referenceIndex, string URI) { 
			// The handler reports the resolved data for the given reference index through its
			// event args.
			if (OnResolveReference != null) {
				XMLVerifierResolveReferenceEventArgs e = new XMLVerifierResolveReferenceEventArgs();
				e.Charset = obj.GetName();
					e._ReferenceIndex = referenceIndex;
					e._URI = URI;
				try {
					OnResolveReference(this, e);
				} catch (Exception ex) {
					Core.SecureBlackboxException2 se = new Core.SecureBlackboxException2(ex, -1, "An unhandled error occurred in the ResolveReference event handler: " + ex.Message);
					if (OnError != null) {
						XMLVerifierErrorEventArgs errArgs = new XMLVerifierErrorEventArgs();
						errArgs._ErrorCode = se.GetErrorCode();
						errArgs._Description = se.GetDescription();
						OnError(this, errArgs);
					}
					obj.SetError(se);
				}
			}
		}
		
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireSignatureFound(int index, string entityLabel, string issuerRDN, byte[] serialNumber, byte[] subjectKeyID, bool certFound, bool[] validateSignature, bool[] validateChain) { 
			if (OnSignatureFound != null) {
				XMLVerifierSignatureFoundEventArgs e = new XMLVerifierSignatureFoundEventArgs();
				e.Charset = obj.GetName();
					e._Index = index;
					e._EntityLabel = entityLabel;
					e._IssuerRDN = issuerRDN;
					e._SerialNumber = serialNumber;
					e._SubjectKeyID = subjectKeyID;
					e._CertFound = certFound;
					// validateSignature and validateChain are one-element in/out arrays. The
					// handler can switch off either check for this signature.
					e._ValidateSignature = validateSignature[0];
					e._ValidateChain = validateChain[0];
				try {
					OnSignatureFound(this, e);
				} catch (Exception ex) {
					Core.SecureBlackboxException2 se = new Core.SecureBlackboxException2(ex, -1, "An unhandled error occurred in the SignatureFound event handler: " + ex.Message);
					if (OnError != null) {
						XMLVerifierErrorEventArgs errArgs = new XMLVerifierErrorEventArgs();
						errArgs._ErrorCode = se.GetErrorCode();
						errArgs._Description = se.GetDescription();
						OnError(this, errArgs);
					}
					obj.SetError(se);
				}
				// These values are written back even if the handler threw, so a partial change
				// made before the throw still applies.
				validateSignature[0] = e._ValidateSignature;
				validateChain[0] = e._ValidateChain;
			}
		}
		
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireSignatureValidated(int index, string entityLabel, string issuerRDN, byte[] serialNumber, byte[] subjectKeyID, int validationResult, bool[] cancel) { 
			if (OnSignatureValidated != null) {
				XMLVerifierSignatureValidatedEventArgs e = new XMLVerifierSignatureValidatedEventArgs();
				e.Charset = obj.GetName();
					e._Index = index;
					e._EntityLabel = entityLabel;
					e._IssuerRDN = issuerRDN;
					e._SerialNumber = serialNumber;
					e._SubjectKeyID = subjectKeyID;
					e._ValidationResult = validationResult;
					// Setting Cancel in the handler is passed back to the core through cancel[0].
					e._Cancel = cancel[0];
				try {
					OnSignatureValidated(this, e);
				} catch (Exception ex) {
					Core.SecureBlackboxException2 se = new Core.SecureBlackboxException2(ex, -1, "An unhandled error occurred in the SignatureValidated event handler: " + ex.Message);
					if (OnError != null) {
						XMLVerifierErrorEventArgs errArgs = new XMLVerifierErrorEventArgs();
						errArgs._ErrorCode = se.GetErrorCode();
						errArgs._Description = se.GetDescription();
						OnError(this, errArgs);
					}
					obj.SetError(se);
				}
				// The copy-back runs whether or not the handler threw.
				cancel[0] = e._Cancel;
			}
		}
		#endregion

		#region Delegates
		/// <summary>
		/// All the async completion delegates share one args type, which carries only an error code
		/// and a description, never a result.
		/// </summary>
		public delegate void OnCloseCompletedHandler(object sender, XMLVerifierAsyncCompletedEventArgs e);
		public delegate void OnDocumentLoadedHandler(object sender, XMLVerifierDocumentLoadedEventArgs e);
		public delegate void OnErrorHandler(object sender, XMLVerifierErrorEventArgs e);
		public delegate void OnGetInnerXMLCompletedHandler(object sender, XMLVerifierAsyncCompletedEventArgs e);
		public delegate void OnGetOuterXMLCompletedHandler(object sender, XMLVerifierAsyncCompletedEventArgs e);
		public delegate void OnGetSignedDataCompletedHandler(object sender, XMLVerifierAsyncCompletedEventArgs e);
		public delegate void OnGetTextContentCompletedHandler(object sender, XMLVerifierAsyncCompletedEventArgs e);
		public delegate void OnNotificationHandler(object sender, XMLVerifierNotificationEventArgs e);
		public delegate void OnOpenCompletedHandler(object sender, XMLVerifierAsyncCompletedEventArgs e);
		public delegate void OnReferenceValidatedHandler(object sender, XMLVerifierReferenceValidatedEventArgs e);
		public delegate void OnResolveReferenceHandler(object sender, XMLVerifierResolveReferenceEventArgs e);
		public delegate void OnRevalidateCompletedHandler(object sender, XMLVerifierAsyncCompletedEventArgs e);
		public delegate void OnSelectInfoCompletedHandler(object sender, XMLVerifierAsyncCompletedEventArgs e);
		public delegate void OnSetInnerXMLCompletedHandler(object sender, XMLVerifierAsyncCompletedEventArgs e);
		public delegate void OnSetTextContentCompletedHandler(object sender, XMLVerifierAsyncCompletedEventArgs e);
		public delegate void OnSignatureFoundHandler(object sender, XMLVerifierSignatureFoundEventArgs e);
		public delegate void OnSignatureValidatedHandler(object sender, XMLVerifierSignatureValidatedEventArgs e);
		public delegate void OnSupercoreInterceptHandler(object sender, XMLVerifierSupercoreInterceptEventArgs e);
		public delegate void OnUnsignCompletedHandler(object sender, XMLVerifierAsyncCompletedEventArgs e);
		public delegate void OnVerifyCompletedHandler(object sender, XMLVerifierAsyncCompletedEventArgs e);
		public delegate void OnVerifyDetachedCompletedHandler(object sender, XMLVerifierAsyncCompletedEventArgs e);
		#endregion

	}
	
}
