using System;
using System.ComponentModel;
using System.Security.Cryptography;
using System.Threading.Tasks;
using System.IO;
using Neo;
using Core;


namespace nsoftware.SecureBlackbox {
public class MessageVerifier : IDisposable, ISignatureEvents, ISupercoreEvents{
	
	private MessageVerifierComponent obj;
	private object syncObj;
	
	private static object licenseManagerLock = new object();
	
	
	/// <summary>The MessageVerifier type.
	/// <para>The MessageVerifier type provides services to verify S/MIME signatures. You can use this class to verify S/MIME signatures, extract the signing certificate, and check its revocation status.</para>
	/// <para>&nbsp;</para>
	/// <para><B>Specifying the source</B></para>
	/// <para>There are several ways to specify the source to read the message from. The most common approach to pass the input is to use the <c>InputFile</c> property.</para>
	/// <para>You may also use the <c>InputBytes</c> property.</para>
	/// <para>And finally there is the <c>InputStream</c> property, which works according to the standard stream interface</para>
	/// <para>If you chose to use the property, you need to write the data into the stream before calling the <c>Verify</c> method.</para>
	/// <para>&nbsp;</para>
	/// <para><B>Specifying the destination</B></para>
	/// <para>You can also choose among several alternatives to save the message in. Similarly to the input, the most common method is to save the message to the file, specify the path to the file by passing in the <c>OutputFile</c> property.</para>
	/// <para>The other two destination properties are the <c>OutputBytes</c> and the <c>OutputStream</c> ones.</para>
	/// <para>&nbsp;</para>
	/// <para>To verify the signature, call the <see cref="MessageVerifier.Verify"/> method.</para>
	/// </summary>
	public MessageVerifier() : this((IContainer)null, (string)null) {
	}
	static object httpCtx = null;
	/// <summary>
	/// Returns the cached context when one is set, otherwise the result of GetHttpContextBase. Any
	/// exception yields null instead of propagating.
	/// </summary>
	static object GetHttpContext(){
		try {
			object hCtx = httpCtx;
			if (hCtx == null) {
				hCtx = GetHttpContextBase();
			}
			return hCtx;
		} catch ( Exception ) {
			return null;
		}
	}
	
	/// <summary>
	/// Always returns null in this build.
	/// </summary>
	private static object GetHttpContextBase(){
	return null;
	}
			
	string rtk;
	 
	
	bool rtk_pass;
	
	/// <summary>The MessageVerifier type.
	/// <para>The MessageVerifier type provides services to verify S/MIME signatures. You can use this class to verify S/MIME signatures, extract the signing certificate, and check its revocation status.</para>
	/// <para>&nbsp;</para>
	/// <para><B>Specifying the source</B></para>
	/// <para>There are several ways to specify the source to read the message from. The most common approach to pass the input is to use the <c>InputFile</c> property.</para>
	/// <para>You may also use the <c>InputBytes</c> property.</para>
	/// <para>And finally there is the <c>InputStream</c> property, which works according to the standard stream interface</para>
	/// <para>If you chose to use the property, you need to write the data into the stream before calling the <c>Verify</c> method.</para>
	/// <para>&nbsp;</para>
	/// <para><B>Specifying the destination</B></para>
	/// <para>You can also choose among several alternatives to save the message in. Similarly to the input, the most common method is to save the message to the file, specify the path to the file by passing in the <c>OutputFile</c> property.</para>
	/// <para>The other two destination properties are the <c>OutputBytes</c> and the <c>OutputStream</c> ones.</para>
	/// <para>&nbsp;</para>
	/// <para>To verify the signature, call the <see cref="MessageVerifier.Verify"/> method.</para>
	/// </summary>
	///<param name='rtk'>rtk key</param>
	public MessageVerifier(String rtk) : this((IContainer)null, rtk) {
		
	}
	
	/// <summary>The MessageVerifier type.
	/// <para>The MessageVerifier type provides services to verify S/MIME signatures. You can use this class to verify S/MIME signatures, extract the signing certificate, and check its revocation status.</para>
	/// <para>&nbsp;</para>
	/// <para><B>Specifying the source</B></para>
	/// <para>There are several ways to specify the source to read the message from. The most common approach to pass the input is to use the <c>InputFile</c> property.</para>
	/// <para>You may also use the <c>InputBytes</c> property.</para>
	/// <para>And finally there is the <c>InputStream</c> property, which works according to the standard stream interface</para>
	/// <para>If you chose to use the property, you need to write the data into the stream before calling the <c>Verify</c> method.</para>
	/// <para>&nbsp;</para>
	/// <para><B>Specifying the destination</B></para>
	/// <para>You can also choose among several alternatives to save the message in. Similarly to the input, the most common method is to save the message to the file, specify the path to the file by passing in the <c>OutputFile</c> property.</para>
	/// <para>The other two destination properties are the <c>OutputBytes</c> and the <c>OutputStream</c> ones.</para>
	/// <para>&nbsp;</para>
	/// <para>To verify the signature, call the <see cref="MessageVerifier.Verify"/> method.</para>
    /// </summary>
    /// <param name='container'>The IContainer to contain this component.</param>
    public MessageVerifier(IContainer container) : this(container, (string)null) {
	}
	
	private string asyncMethodName = "";
	
	/// <summary>The MessageVerifier type.
	/// <para>The MessageVerifier type provides services to verify S/MIME signatures. You can use this class to verify S/MIME signatures, extract the signing certificate, and check its revocation status.</para>
	/// <para>&nbsp;</para>
	/// <para><B>Specifying the source</B></para>
	/// <para>There are several ways to specify the source to read the message from. The most common approach to pass the input is to use the <c>InputFile</c> property.</para>
	/// <para>You may also use the <c>InputBytes</c> property.</para>
	/// <para>And finally there is the <c>InputStream</c> property, which works according to the standard stream interface</para>
	/// <para>If you chose to use the property, you need to write the data into the stream before calling the <c>Verify</c> method.</para>
	/// <para>&nbsp;</para>
	/// <para><B>Specifying the destination</B></para>
	/// <para>You can also choose among several alternatives to save the message in. Similarly to the input, the most common method is to save the message to the file, specify the path to the file by passing in the <c>OutputFile</c> property.</para>
	/// <para>The other two destination properties are the <c>OutputBytes</c> and the <c>OutputStream</c> ones.</para>
	/// <para>&nbsp;</para>
	/// <para>To verify the signature, call the <see cref="MessageVerifier.Verify"/> method.</para>
    /// </summary>
    /// <param name='container'>The IContainer to contain this component.</param>
    ///<param name='rtk'>rtk key</param>
    public MessageVerifier(IContainer container, string rtk) {
	    // A handle is attached to the container before anything else. It later disposes this instance
	    // through the IDisposable implementation.
	    if (container != null) {
	      container.Add(new ContainerHandle(this));
	    }
		 
		// The connection is made before the inner component is created, and again on every
		// construction.
		Neo.NeoOuterLayerEndpoint.ConnectToSupercore();

		
		// The initial empty names and the false Dirty flag give the property getters defined
		// values before any input is set. A component error raised during this setup is caught, so
		// construction still completes.
		try {
			syncObj = new object();
			obj = new MessageVerifierComponent(this, syncObj);
			obj.SetDataFileName("");
			obj.SetDirty(false);
			obj.SetHashAlgorithmName("");
			obj.SetInputFileName("");
			obj.SetOutputFileName("");
		} catch ( SecureBlackboxErrorBase ) {
		}
		
		// When FeatureFlags reports support, no runtime key is needed, and the key checks in the
		// methods are skipped from the start.
		if (FeatureFlags.IsSupported()){
			rtk_pass = true;
			return;
		}
		
		// With an explicit key, validation happens here. If it throws, construction fails. Without
		// a key, rtk_pass stays false and validation moves to the first method call.
		if (rtk != null) {
			this.rtk = rtk;
			RuntimeKeyStore.ValidateRuntimeKey(278,typeof(MessageVerifier),rtk);
			rtk_pass = true;
			Neo.NeoOuterLayerEndpoint.SetRtk(rtk);
			return;
		}
	}
	
	System.ComponentModel.License lob;
	/// <summary>
	/// The license object is released and nulled so a second Dispose skips it. The inner component
	/// is disposed on each call.
	/// </summary>
	private void MyDispose(){
		if(lob!=null){
			lob.Dispose();
			lob=null;
		}
		
		if(obj!=null){ 
			obj.Dispose();
		}
	}
	
	///<summary> Runtime license key (derived automatically from the development license). 
	///</summary>
	[Category("MessageVerifier")]
	[Description("Runtime license key (derived automatically from the development license).")]
	[Browsable(false)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
	[DefaultValue("")]
	public string RuntimeLicense {
		// An already-known non-empty key is returned as is. Otherwise a lookup in RuntimeKeyStore
		// is tried once per read, and lookup failures are ignored.
		get {
			if ((rtk != null) && (rtk.Length > 0)) {
				return rtk;
			}
			
			try {
				int idx = 0;
				rtk = RuntimeKeyStore.GetRuntimeKey( 278 , typeof(MessageVerifier), ref idx);
			} catch (System.Exception) {}
			
			// A key that was found is passed on to the outer layer, so that layer matches what
			// this getter returns.
			if (!String.IsNullOrEmpty(rtk)) {
				Neo.NeoOuterLayerEndpoint.SetRtk(rtk);
			}
			
			// The getter never returns null. A missing key reads as "".
			if(rtk!=null) {
				return rtk;
			} else {
				return "";
			}
		}
		
		set {
			// "-" is the reset value: it clears the stored key and sends an empty key to the outer
			// layer. Null and empty assignments are ignored and keep the current key.
			if(value == "-") {
				this.rtk = null;
				Neo.NeoOuterLayerEndpoint.SetRtk("");
			}
			else if((value!=null) && (value.Length > 0)) {
				this.rtk = value;
				Neo.NeoOuterLayerEndpoint.SetRtk(this.rtk);
			}
		}
	}
	
	/// <summary>
	/// Dispose(false) does nothing, since the owned objects may already be finalized at that point.
	/// </summary>
	protected virtual void Dispose(bool disposing) {
		if (disposing) {
			 MyDispose();
		}
	}
	
	public void Dispose() {
		Dispose(true);
		System.GC.SuppressFinalize(this);
	}
	
	
	/// <summary>Allows to work with underlying SBB component.</summary>
	public delegate void OnSupercoreInterceptHandler(object sender, MessageVerifierSupercoreInterceptEventArgs e);
	
	[Description("Allows to work with underlying SBB component.")]
	public event OnSupercoreInterceptHandler OnSupercoreIntercept;
		
	/// <summary>Information about errors during PKCS#7 message verification.</summary>
	public delegate void OnErrorHandler(object sender, MessageVerifierErrorEventArgs e);
	
	[Description("Information about errors during PKCS#7 message verification.")]
	public event OnErrorHandler OnError;
		
	/// <summary>This event notifies the application about an underlying control flow event.</summary>
	public delegate void OnNotificationHandler(object sender, MessageVerifierNotificationEventArgs e);
	
	[Description("This event notifies the application about an underlying control flow event.")]
	public event OnNotificationHandler OnNotification;
		
	/// <summary>Fires to report a message addressee parameters.</summary>
	public delegate void OnRecipientFoundHandler(object sender, MessageVerifierRecipientFoundEventArgs e);
	
	[Description("Fires to report a message addressee parameters.")]
	public event OnRecipientFoundHandler OnRecipientFound;
		
	/// <summary>Signifies the start of signature validation.</summary>
	public delegate void OnSignatureFoundHandler(object sender, MessageVerifierSignatureFoundEventArgs e);
	
	[Description("Signifies the start of signature validation.")]
	public event OnSignatureFoundHandler OnSignatureFound;
		
	/// <summary>Marks the completion of the signature validation routine.</summary>
	public delegate void OnSignatureValidatedHandler(object sender, MessageVerifierSignatureValidatedEventArgs e);
	
	[Description("Marks the completion of the signature validation routine.")]
	public event OnSignatureValidatedHandler OnSignatureValidated;
		
	/// <summary>Signifies the start of a timestamp validation routine.</summary>
	public delegate void OnTimestampFoundHandler(object sender, MessageVerifierTimestampFoundEventArgs e);
	
	[Description("Signifies the start of a timestamp validation routine.")]
	public event OnTimestampFoundHandler OnTimestampFound;
		
	/// <summary>Reports the completion of the timestamp validation routine.</summary>
	public delegate void OnTimestampValidatedHandler(object sender, MessageVerifierTimestampValidatedEventArgs e);
	
	[Description("Reports the completion of the timestamp validation routine.")]
	public event OnTimestampValidatedHandler OnTimestampValidated;
		
	
	/// <summary>
	/// Completion events for the asynchronous methods. Each one fires once per call, on success or
	/// on a component error.
	/// </summary>
	public delegate void OnCheckSignatureTypeCompletedHandler(object sender, MessageVerifierAsyncCompletedEventArgs e);
	public event OnCheckSignatureTypeCompletedHandler CheckSignatureTypeCompleted;
	public delegate void OnVerifyCompletedHandler(object sender, MessageVerifierAsyncCompletedEventArgs e);
	public event OnVerifyCompletedHandler VerifyCompleted;
	public delegate void OnVerifyDetachedCompletedHandler(object sender, MessageVerifierAsyncCompletedEventArgs e);
	public event OnVerifyDetachedCompletedHandler VerifyDetachedCompleted;
	/// <summary>Gets or sets an object that can be used to synchronize access to this component.</summary>
	[Browsable(false)]
	[Description("Gets or sets an object that can be used to synchronize access to this component.")]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	public object SyncRoot {
		// The synchronization context is owned by the inner component. This property only forwards
		// the value.
		get { return obj.GetContext(); }
		set { obj.SetContext(value); }
	}
	
	[EditorBrowsable(EditorBrowsableState.Never)]
	public void FireSupercoreIntercept(int opId, string id, object sbbObj){
		if (OnSupercoreIntercept != null)
		{
			MessageVerifierSupercoreInterceptEventArgs e = new MessageVerifierSupercoreInterceptEventArgs();
			// Charset in every event's args is filled from the component's name.
			e.Charset = obj.GetName();
			e._opId = opId;
			e._id = id;
			e._obj = sbbObj;
			// An exception from a handler never reaches the inner component. It is wrapped with
			// error code -1, reported through OnError when a handler is attached, and then stored
			// with SetError.
			try{
				OnSupercoreIntercept(this, e);
			}
			catch (System.Exception ex){
				SecureBlackboxErrorBase exc = new SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the SupercoreIntercept event handler: " + ex.Message);
				if (OnError != null) {
				MessageVerifierErrorEventArgs errEvent = new MessageVerifierErrorEventArgs();
				errEvent._ErrorCode = exc.GetErrorCode();
				errEvent._Description = exc.GetDescription();
				OnError(this, errEvent);
				}
				obj.SetError(exc);
			}
		}
	}
	
	
	[EditorBrowsable(EditorBrowsableState.Never)]
	public void FireError(int errorCode, string description){
		if (OnError != null)
		{
			MessageVerifierErrorEventArgs e = new MessageVerifierErrorEventArgs();
			e.Charset = obj.GetName();
			e._ErrorCode = errorCode;
			e._Description = description;
			// OnError is not raised again here, because it is the failing handler itself. The
			// wrapped error is only stored with SetError.
			try{
				OnError(this, e);
			}
			catch (System.Exception ex){
				SecureBlackboxErrorBase exc = new SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the Error event handler: " + ex.Message);
				obj.SetError(exc);
			}
		}
	}
	
	
	[EditorBrowsable(EditorBrowsableState.Never)]
	public void FireNotification(string eventID, string eventParam){
		if (OnNotification != null)
		{
			MessageVerifierNotificationEventArgs e = new MessageVerifierNotificationEventArgs();
			e.Charset = obj.GetName();
			e._EventID = eventID;
			e._EventParam = eventParam;
			try{
				OnNotification(this, e);
			}
			catch (System.Exception ex){
				SecureBlackboxErrorBase exc = new SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the Notification event handler: " + ex.Message);
				if (OnError != null) {
				MessageVerifierErrorEventArgs errEvent = new MessageVerifierErrorEventArgs();
				errEvent._ErrorCode = exc.GetErrorCode();
				errEvent._Description = exc.GetDescription();
				OnError(this, errEvent);
				}
				obj.SetError(exc);
			}
		}
	}
	
	
	[EditorBrowsable(EditorBrowsableState.Never)]
	public void FireRecipientFound(string issuerRDN, byte[] serialNumber, byte[] subjectKeyID, bool certFound){
		if (OnRecipientFound != null)
		{
			MessageVerifierRecipientFoundEventArgs e = new MessageVerifierRecipientFoundEventArgs();
			e.Charset = obj.GetName();
			e._IssuerRDN = issuerRDN;
			e._SerialNumber = serialNumber;
			e._SubjectKeyID = subjectKeyID;
			e._CertFound = certFound;
			try{
				OnRecipientFound(this, e);
			}
			catch (System.Exception ex){
				SecureBlackboxErrorBase exc = new SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the RecipientFound event handler: " + ex.Message);
				if (OnError != null) {
				MessageVerifierErrorEventArgs errEvent = new MessageVerifierErrorEventArgs();
				errEvent._ErrorCode = exc.GetErrorCode();
				errEvent._Description = exc.GetDescription();
				OnError(this, errEvent);
				}
				obj.SetError(exc);
			}
		}
	}
	
	
	[EditorBrowsable(EditorBrowsableState.Never)]
	public void FireSignatureFound(string issuerRDN, byte[] serialNumber, byte[] subjectKeyID, bool certFound, bool[] validateSignature, bool[] validateChain){
		if (OnSignatureFound != null)
		{
			MessageVerifierSignatureFoundEventArgs e = new MessageVerifierSignatureFoundEventArgs();
			e.Charset = obj.GetName();
			e._IssuerRDN = issuerRDN;
			e._SerialNumber = serialNumber;
			e._SubjectKeyID = subjectKeyID;
			e._CertFound = certFound;
			// The one-element arrays act as by-reference flags. Whatever the handler leaves in the
			// args is copied back into them after it returns.
			e._ValidateSignature = validateSignature[0];
			e._ValidateChain = validateChain[0];
			try{
				OnSignatureFound(this, e);
			}
			catch (System.Exception ex){
				SecureBlackboxErrorBase exc = new SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the SignatureFound event handler: " + ex.Message);
				if (OnError != null) {
				MessageVerifierErrorEventArgs errEvent = new MessageVerifierErrorEventArgs();
				errEvent._ErrorCode = exc.GetErrorCode();
				errEvent._Description = exc.GetDescription();
				OnError(this, errEvent);
				}
				obj.SetError(exc);
			}
			
			// The write-back runs even when the handler threw, so any flags it changed before
			// throwing still apply to the ongoing validation.
			validateSignature[0] = e._ValidateSignature;
			validateChain[0] = e._ValidateChain;
		}
	}
	
	
	[EditorBrowsable(EditorBrowsableState.Never)]
	public void FireSignatureValidated(string issuerRDN, byte[] serialNumber, byte[] subjectKeyID, int validationResult){
		if (OnSignatureValidated != null)
		{
			MessageVerifierSignatureValidatedEventArgs e = new MessageVerifierSignatureValidatedEventArgs();
			e.Charset = obj.GetName();
			e._IssuerRDN = issuerRDN;
			e._SerialNumber = serialNumber;
			e._SubjectKeyID = subjectKeyID;
			e._ValidationResult = validationResult;
			try{
				OnSignatureValidated(this, e);
			}
			catch (System.Exception ex){
				SecureBlackboxErrorBase exc = new SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the SignatureValidated event handler: " + ex.Message);
				if (OnError != null) {
				MessageVerifierErrorEventArgs errEvent = new MessageVerifierErrorEventArgs();
				errEvent._ErrorCode = exc.GetErrorCode();
				errEvent._Description = exc.GetDescription();
				OnError(this, errEvent);
				}
				obj.SetError(exc);
			}
		}
	}
	
	
	[EditorBrowsable(EditorBrowsableState.Never)]
	public void FireTimestampFound(string issuerRDN, byte[] serialNumber, byte[] subjectKeyID, bool certFound, bool[] validateTimestamp, bool[] validateChain){
		if (OnTimestampFound != null)
		{
			MessageVerifierTimestampFoundEventArgs e = new MessageVerifierTimestampFoundEventArgs();
			e.Charset = obj.GetName();
			e._IssuerRDN = issuerRDN;
			e._SerialNumber = serialNumber;
			e._SubjectKeyID = subjectKeyID;
			e._CertFound = certFound;
			// The flags work as in FireSignatureFound: element 0 goes in, and the handler's choice
			// is written back after the call, even if the handler failed.
			e._ValidateTimestamp = validateTimestamp[0];
			e._ValidateChain = validateChain[0];
			try{
				OnTimestampFound(this, e);
			}
			catch (System.Exception ex){
				SecureBlackboxErrorBase exc = new SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the TimestampFound event handler: " + ex.Message);
				if (OnError != null) {
				MessageVerifierErrorEventArgs errEvent = new MessageVerifierErrorEventArgs();
				errEvent._ErrorCode = exc.GetErrorCode();
				errEvent._Description = exc.GetDescription();
				OnError(this, errEvent);
				}
				obj.SetError(exc);
			}
			
			// The copy-back happens whether or not the handler threw. It is skipped only when no
			// handler is attached, and then the arrays keep their values.
			validateTimestamp[0] = e._ValidateTimestamp;
			validateChain[0] = e._ValidateChain;
		}
	}
	
	
	[EditorBrowsable(EditorBrowsableState.Never)]
	public void FireTimestampValidated(string issuerRDN, byte[] serialNumber, byte[] subjectKeyID, string time, int validationResult, int chainValidationResult, int chainValidationDetails){
		if (OnTimestampValidated != null)
		{
			MessageVerifierTimestampValidatedEventArgs e = new MessageVerifierTimestampValidatedEventArgs();
			e.Charset = obj.GetName();
			e._IssuerRDN = issuerRDN;
			e._SerialNumber = serialNumber;
			e._SubjectKeyID = subjectKeyID;
			e._Time = time;
			e._ValidationResult = validationResult;
			e._ChainValidationResult = chainValidationResult;
			e._ChainValidationDetails = chainValidationDetails;
			try{
				OnTimestampValidated(this, e);
			}
			catch (System.Exception ex){
				SecureBlackboxErrorBase exc = new SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the TimestampValidated event handler: " + ex.Message);
				if (OnError != null) {
				MessageVerifierErrorEventArgs errEvent = new MessageVerifierErrorEventArgs();
				errEvent._ErrorCode = exc.GetErrorCode();
				errEvent._Description = exc.GetDescription();
				OnError(this, errEvent);
				}
				obj.SetError(exc);
			}
		}
	}
	
	
	/// <summary>A collection of certificates included in the electronic signature.</summary>
	[Browsable(false)]
	[Category("MessageVerifier")]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
	[Description("A collection of certificates included in the electronic signature.")]
	public CertificateList Certificates{
		get{
			try {
				// Each read wraps the current inner list in a new CertificateList. A null inner
				// list gives null, not an empty list.
				CertificateList2 result = obj.GetCertificates();
				return result == null ? null : new CertificateList(result, true, 0);
			}
			catch (SecureBlackboxErrorBase e){ throw new SecureBlackboxException(e); }
		}
		
	}
	
	/// <summary>Additional certificates for chain validation.</summary>
	[Browsable(false)]
	[Category("MessageVerifier")]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
	[Description("Additional certificates for chain validation.")]
	public CertificateList KnownCertificates{
		get{
			try {
				// Unlike Certificates, this wrapper is built with false as its second argument.
				// Its setter passes the underlying list back, or null to clear it.
				CertificateList2 result = obj.GetActiveCertificates();
				return result == null ? null : new CertificateList(result, false, 0);
			}
			catch (SecureBlackboxErrorBase e){ throw new SecureBlackboxException(e); }
		}
		
		set {
			try {
				// The wrapper is unwrapped to its CertificateList2, so only lists from this
				// library can be assigned.
				obj.SetActiveCertificates((CertificateList2) (value == null ? null : value.GetUnderlyingObject()));
			}
			catch (SecureBlackboxErrorBase e){ throw new SecureBlackboxException(e); }
		}
	}
	
	/// <summary>Custom signature attributes that are covered by the electronic signature.</summary>
	[Browsable(false)]
	[Category("MessageVerifier")]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
	[Description("Custom signature attributes that are covered by the electronic signature.")]
	public SignatureAttributeList SignedAttributes{
		get{
			try {
				// Signed and unsigned attribute lists are rebuilt on each read, so keep a local
				// reference if it is used repeatedly.
				RawAttributeList result = obj.GetAuthAttributes();
				return result == null ? null : new SignatureAttributeList(result, true, 0);
			}
			catch (SecureBlackboxErrorBase e){ throw new SecureBlackboxException(e); }
		}
		
	}
	
	/// <summary>The certificate that was used to create the signature.</summary>
	[Browsable(false)]
	[Category("MessageVerifier")]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	[Description("The certificate that was used to create the signature.")]
	[ReadOnly(true)]
	public Certificate SigningCertificate{
		get{
			try {
				// Null until a signer certificate is available, for example before Verify has run.
				CertificateEntry result = obj.GetSignerCertificate();
				return result == null ? null : new Certificate(result);
			}
			catch (SecureBlackboxErrorBase e){ throw new SecureBlackboxMessageVerifierException(e); }
		}
		
	}
	
	[EditorBrowsable(EditorBrowsableState.Never)]
	private bool ShouldSerializeSigningCertificate(){
		return false;
	}
	
	/// <summary>Contains the timestamp which is being validated.</summary>
	[Browsable(false)]
	[Category("MessageVerifier")]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	[Description("Contains the timestamp which is being validated.")]
	[ReadOnly(true)]
	public TimestampInfo Timestamp{
		get{
			try {
				TimestampDetails result = obj.GetTimestamp();
				return result == null ? null : new TimestampInfo(result);
			}
			catch (SecureBlackboxErrorBase e){ throw new SecureBlackboxMessageVerifierException(e); }
		}
		
	}
	
	[EditorBrowsable(EditorBrowsableState.Never)]
	private bool ShouldSerializeTimestamp(){
		return false;
	}
	
	/// <summary>The certificate of the Time Stamping Authority.</summary>
	[Browsable(false)]
	[Category("MessageVerifier")]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	[Description("The certificate of the Time Stamping Authority.")]
	[ReadOnly(true)]
	public Certificate TSACertificate{
		get{
			try {
				CertificateEntry result = obj.GetTimestampSigner();
				return result == null ? null : new Certificate(result);
			}
			catch (SecureBlackboxErrorBase e){ throw new SecureBlackboxMessageVerifierException(e); }
		}
		
	}
	
	[EditorBrowsable(EditorBrowsableState.Never)]
	private bool ShouldSerializeTSACertificate(){
		return false;
	}
	
	/// <summary>Custom unsigned attributes included in the electronic signature.</summary>
	[Browsable(false)]
	[Category("MessageVerifier")]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
	[Description("Custom unsigned attributes included in the electronic signature.")]
	public SignatureAttributeList UnsignedAttributes{
		get{
			try {
				RawAttributeList result = obj.GetUnauthAttributes();
				return result == null ? null : new SignatureAttributeList(result, true, 0);
			}
			catch (SecureBlackboxErrorBase e){ throw new SecureBlackboxException(e); }
		}
		
	}
	
	/// <summary>Returns a signature's claimed signing time.</summary>
	[Browsable(false)]
	[Category("MessageVerifier")]
	[DefaultValue("")]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	[Description("Returns a signature's claimed signing time.")]
	[ReadOnly(true)]
	public String ClaimedSigningTime {
		get {
			try {
				return obj.GetSigningTime();
			}
			catch (SecureBlackboxErrorBase e){ throw new SecureBlackboxMessageVerifierException(e); }
		}
	}
	
	/// <summary>A content type property of the signed message.</summary>
	[Browsable(false)]
	[Category("MessageVerifier")]
	[DefaultValue("")]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	[Description("A content type property of the signed message.")]
	[ReadOnly(true)]
	public String ContentType {
		get {
			try {
				return obj.GetContentType();
			}
			catch (SecureBlackboxErrorBase e){ throw new SecureBlackboxMessageVerifierException(e); }
		}
	}
	
	/// <summary>Use this property to pass the original signed data to component in the byte array form.</summary>
	[Browsable(false)]
	[Category("MessageVerifier")]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	[Description("Use this property to pass the original signed data to component in the byte array form.")]
	public byte[] DataBytes {
		get {
			try {
				return obj.GetDataBytes();
			}
			catch (SecureBlackboxErrorBase e){ throw new SecureBlackboxMessageVerifierException(e); }
		}
		set {
			try {
				// The array is cloned, so later changes to the caller's array do not change the
				// data the component verifies against. Null is passed through as null.
				obj.SetDataBytes((value == null ? null : (byte[])value.Clone()));
			}
			catch (SecureBlackboxErrorBase e){ throw new SecureBlackboxMessageVerifierException(e); }
		}
	}
	
	/// <summary>The name of the file containing the original signed data.</summary>
	[Browsable(true)]
	[Category("MessageVerifier")]
	[DefaultValue("")]
	[Description("The name of the file containing the original signed data.")]
	public String DataFile {
		get {
			try {
				return obj.GetDataFileName();
			}
			catch (SecureBlackboxErrorBase e){ throw new SecureBlackboxMessageVerifierException(e); }
		}
		set {
			try {
				obj.SetDataFileName(value);
			}
			catch (SecureBlackboxErrorBase e){ throw new SecureBlackboxMessageVerifierException(e); }
		}
	}
	
	/// <summary>A stream containing the originally signed data.</summary>
	[Browsable(false)]
	[Category("MessageVerifier")]
	[DefaultValue(null)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	[Description("A stream containing the originally signed data.")]
	public Stream DataStream {
		get {
			try {
				return obj.GetDataStream();
			}
			catch (SecureBlackboxErrorBase e){ throw new SecureBlackboxMessageVerifierException(e); }
		}
		set {
			try {
				obj.SetDataStream(value);
			}
			catch (SecureBlackboxErrorBase e){ throw new SecureBlackboxMessageVerifierException(e); }
		}
	}
	
	/// <summary>Reserved.</summary>
	[Browsable(true)]
	[Category("MessageVerifier")]
	[DefaultValue(false)]
	[Description("Reserved.")]
	public bool FIPSMode {
		get {
			try {
				// This property reads and writes the component's Dirty flag, which the constructor
				// sets to false.
				return obj.GetDirty();
			}
			catch (SecureBlackboxErrorBase e){ throw new SecureBlackboxMessageVerifierException(e); }
		}
		set {
			try {
				obj.SetDirty(value);
			}
			catch (SecureBlackboxErrorBase e){ throw new SecureBlackboxMessageVerifierException(e); }
		}
	}
	
	/// <summary>Hash algorithm which was used to calculate the signature.</summary>
	[Browsable(true)]
	[Category("MessageVerifier")]
	[DefaultValue("")]
	[Description("Hash algorithm which was used to calculate the signature.")]
	public String HashAlgorithm {
		get {
			try {
				return obj.GetHashAlgorithmName();
			}
			catch (SecureBlackboxErrorBase e){ throw new SecureBlackboxMessageVerifierException(e); }
		}
		set {
			try {
				obj.SetHashAlgorithmName(value);
			}
			catch (SecureBlackboxErrorBase e){ throw new SecureBlackboxMessageVerifierException(e); }
		}
	}
	
	/// <summary>Use this property to pass the input to component in byte array form.</summary>
	[Browsable(false)]
	[Category("MessageVerifier")]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	[Description("Use this property to pass the input to component in byte array form.")]
	public byte[] InputBytes {
		get {
			try {
				return obj.GetInputBytes();
			}
			catch (SecureBlackboxErrorBase e){ throw new SecureBlackboxMessageVerifierException(e); }
		}
		set {
			try {
				// The input array is cloned for the same reason, so the caller may reuse its
				// buffer after assigning it.
				obj.SetInputBytes((value == null ? null : (byte[])value.Clone()));
			}
			catch (SecureBlackboxErrorBase e){ throw new SecureBlackboxMessageVerifierException(e); }
		}
	}
	
	/// <summary>Path to the file containing the signed message.</summary>
	[Browsable(true)]
	[Category("MessageVerifier")]
	[DefaultValue("")]
	[Description("Path to the file containing the signed message.")]
	public String InputFile {
		get {
			try {
				return obj.GetInputFileName();
			}
			catch (SecureBlackboxErrorBase e){ throw new SecureBlackboxMessageVerifierException(e); }
		}
		set {
			try {
				obj.SetInputFileName(value);
			}
			catch (SecureBlackboxErrorBase e){ throw new SecureBlackboxMessageVerifierException(e); }
		}
	}
	
	/// <summary>Specifies whether the input source contains the hash of the data or the actual data.</summary>
	[Browsable(false)]
	[Category("MessageVerifier")]
	[DefaultValue(false)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	[Description("Specifies whether the input source contains the hash of the data or the actual data.")]
	public bool InputIsHash {
		get {
			try {
				return obj.GetInputIsHash();
			}
			catch (SecureBlackboxErrorBase e){ throw new SecureBlackboxMessageVerifierException(e); }
		}
		set {
			try {
				obj.SetInputIsHash(value);
			}
			catch (SecureBlackboxErrorBase e){ throw new SecureBlackboxMessageVerifierException(e); }
		}
	}
	
	/// <summary>The stream containing the signed message.</summary>
	[Browsable(false)]
	[Category("MessageVerifier")]
	[DefaultValue(null)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	[Description("The stream containing the signed message.")]
	public Stream InputStream {
		get {
			try {
				return obj.GetInputStream();
			}
			catch (SecureBlackboxErrorBase e){ throw new SecureBlackboxMessageVerifierException(e); }
		}
		set {
			try {
				obj.SetInputStream(value);
			}
			catch (SecureBlackboxErrorBase e){ throw new SecureBlackboxMessageVerifierException(e); }
		}
	}
	
	/// <summary>Specifies the hash algorithm to be used.</summary>
	[Browsable(true)]
	[Category("MessageVerifier")]
	[DefaultValue("SHA256")]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	[Description("Specifies the hash algorithm to be used.")]
	[ReadOnly(true)]
	public String MACAlgorithm {
		get {
			try {
				return obj.GetMacAlgorithmName();
			}
			catch (SecureBlackboxErrorBase e){ throw new SecureBlackboxMessageVerifierException(e); }
		}
	}
	
	/// <summary>Use this property to read the output the component object has produced.</summary>
	[Browsable(false)]
	[Category("MessageVerifier")]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	[Description("Use this property to read the output the component object has produced.")]
	[ReadOnly(true)]
	public byte[] OutputBytes {
		get {
			try {
				return obj.GetOutputBytes();
			}
			catch (SecureBlackboxErrorBase e){ throw new SecureBlackboxMessageVerifierException(e); }
		}
	}
	
	/// <summary>Path to the file to save the extracted data to.</summary>
	[Browsable(true)]
	[Category("MessageVerifier")]
	[DefaultValue("")]
	[Description("Path to the file to save the extracted data to.")]
	public String OutputFile {
		get {
			try {
				return obj.GetOutputFileName();
			}
			catch (SecureBlackboxErrorBase e){ throw new SecureBlackboxMessageVerifierException(e); }
		}
		set {
			try {
				obj.SetOutputFileName(value);
			}
			catch (SecureBlackboxErrorBase e){ throw new SecureBlackboxMessageVerifierException(e); }
		}
	}
	
	/// <summary>The stream to save the extracted data to.</summary>
	[Browsable(false)]
	[Category("MessageVerifier")]
	[DefaultValue(null)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	[Description("The stream to save the extracted data to.")]
	public Stream OutputStream {
		get {
			try {
				return obj.GetOutputStream();
			}
			catch (SecureBlackboxErrorBase e){ throw new SecureBlackboxMessageVerifierException(e); }
		}
		set {
			try {
				obj.SetOutputStream(value);
			}
			catch (SecureBlackboxErrorBase e){ throw new SecureBlackboxMessageVerifierException(e); }
		}
	}
	
	/// <summary>The type of the processed signature.</summary>
	[Browsable(false)]
	[Category("MessageVerifier")]
	[DefaultValue(MessageVerifierSignatureTypes.stUnknown)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	[Description("The type of the processed signature.")]
	[ReadOnly(true)]
	public MessageVerifierSignatureTypes SignatureType {
		get {
			try {
				// The raw integer from the component is cast directly. A value with no named
				// member still yields an enum value rather than an error.
				return (MessageVerifierSignatureTypes)obj.GetSignatureFormat();
			}
			catch (SecureBlackboxErrorBase e){ throw new SecureBlackboxMessageVerifierException(e); }
		}
	}
	
	/// <summary>The signature validation result.</summary>
	[Browsable(false)]
	[Category("MessageVerifier")]
	[DefaultValue(MessageVerifierSignatureValidationResults.svtValid)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	[Description("The signature validation result.")]
	[ReadOnly(true)]
	public MessageVerifierSignatureValidationResults SignatureValidationResult {
		get {
			try {
				// This is also a direct cast from the component's integer, with no range check.
				return (MessageVerifierSignatureValidationResults)obj.GetValidity();
			}
			catch (SecureBlackboxErrorBase e){ throw new SecureBlackboxMessageVerifierException(e); }
		}
	}
	
	/// <summary>Indicates whether or not the signature is timestamped.</summary>
	[Browsable(false)]
	[Category("MessageVerifier")]
	[DefaultValue(false)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	[Description("Indicates whether or not the signature is timestamped.")]
	[ReadOnly(true)]
	public bool Timestamped {
		get {
			try {
				return obj.IsTimestampPresent();
			}
			catch (SecureBlackboxErrorBase e){ throw new SecureBlackboxMessageVerifierException(e); }
		}
	}
	
	/// <summary>Contains the certified signing time.</summary>
	[Browsable(false)]
	[Category("MessageVerifier")]
	[DefaultValue("")]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	[Description("Contains the certified signing time.")]
	[ReadOnly(true)]
	public String ValidatedSigningTime {
		get {
			try {
				return obj.GetTimestampTime();
			}
			catch (SecureBlackboxErrorBase e){ throw new SecureBlackboxMessageVerifierException(e); }
		}
	}
	/// <summary>Returns the extracted signature type.
	/// * 
	/// <para>The method returns the signature type without performing the signature itself.</para>
	/// 
	/// </summary>	
	public int CheckSignatureType() {
		// The runtime key is checked lazily on the first call that needs it, then cached in
		// rtk_pass. If ValidateRuntimeKey throws, rtk_pass stays false and the next call checks
		// again.
		if (!rtk_pass)
		{
			RuntimeKeyStore.ValidateRuntimeKey(278,typeof(MessageVerifier),this.rtk);
			rtk_pass = true;
		}
		try {
			// The signature type is read from the current input without calling Verify.
			return obj.GetSignatureType();
		}
		catch (SecureBlackboxErrorBase e){ throw new SecureBlackboxMessageVerifierException(e); }
	}
	
	/// <summary>Returns the extracted signature type.
	/// * 
	/// <para>The method returns the signature type without performing the signature itself.</para>
	/// 
	/// </summary>	
	public Task<int> CheckSignatureTypeAsync() {
		// The key check and the pending-call check run on the calling thread, so their exceptions
		// are thrown directly and never come through the task.
		if (!rtk_pass)
		{
			RuntimeKeyStore.ValidateRuntimeKey(278,typeof(MessageVerifier),this.rtk);
			rtk_pass = true;
		}
		// Only one asynchronous call may be pending per instance. A second one started before the
		// first finishes fails at once, naming the pending method.
		if (!String.IsNullOrEmpty(asyncMethodName)) {
			throw new System.InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
		}

		asyncMethodName = "CheckSignatureTypeAsync";

		// This runs on a thread-pool thread, so CheckSignatureTypeCompleted also fires there.
		return Task.Factory.StartNew<int>(() => {
		SecureBlackboxErrorBase ex = null;
		int result = 0;
		try {
			result = obj.GetSignatureType();
			return result;
		}
		catch (SecureBlackboxErrorBase e) {
			ex = e;
			if (CheckSignatureTypeCompleted == null) throw new SecureBlackboxMessageVerifierException(e);
			return 0;
		}
		finally {
			asyncMethodName = "";
			if (CheckSignatureTypeCompleted != null) {
				MessageVerifierAsyncCompletedEventArgs asyncCompletedArgs = new MessageVerifierAsyncCompletedEventArgs();
				if (ex != null) {
					asyncCompletedArgs._ErrorCode = ex.GetErrorCode();
					asyncCompletedArgs._Description = ex.GetDescription();
				}
				this.CheckSignatureTypeCompleted(this, asyncCompletedArgs);
			}
		}
		});
	}
		
	/// <summary>Returns internal information about the server.
	/// * 
	/// <para>This method accepts a single parameter, specified as a string in the form of function_name:function_parameters.</para>
	/// 
	/// <para>NodeID returns the unique system node identifier which is used to integrate multiple devices into a licensing cluster.</para>
	/// 
	/// </summary>	
	/// <param name='configurationString'>Component-specific configuration string in the form of Parameter=Value[;Parameter=Value]</param>
	public string Config(string configurationString){
	   if (!rtk_pass)
		{
			RuntimeKeyStore.ValidateRuntimeKey(278,typeof(MessageVerifier),this.rtk);
			rtk_pass = true;
		}
		
		// The exact, case-sensitive string "NodeID" is answered locally and never reaches the
		// component. Any other string goes to HandleConfig.
		if (configurationString == "NodeID")
			return NodeInfo.NodeIdentity.GetNodeId();
		try {
			// Component errors are rethrown as SecureBlackboxMessageVerifierException.
			// Non-component exceptions propagate unchanged.
			return obj.HandleConfig(configurationString);
		}
		catch (SecureBlackboxErrorBase e){ throw new SecureBlackboxMessageVerifierException(e); }
	}
	
	/// <summary>Use this method to query the component's specific events or properties.
	/// * 
	/// <para>Sometimes a component may provide additional features. For these cases, as soon as the corresponding feature becomes available, you will receive further instructions.</para>
	/// 
	/// 
	/// <para><B>Config Settings</B></para>
	/// 
	/// 
	/// <para>&nbsp;</para>
	/// 
	/// 
	/// <para>FIPSSelfTestList   :    </para>
	/// 
	/// 
	/// <para>	&nbsp;Specifies a comma-separated list of FIPS 140-3 cryptographic algorithms that will be self-tested when activating FIPSMode. You can use a * wildcard to specify a group of related algorithms, e.g. "SHA*" to self-test all supported SHA algorithms.</para>
	/// 
	/// 
	/// </summary>	
	/// <param name='actionID'>An ID denoting the action to be performed.
	/// </param>
	/// <param name='actionParams'>A string which contains any additional parameter which may be required by the action. The parameters are specified in the form Parameter=Value[; Parameter=Value].
	/// </param>
	public String DoAction(String actionID, String actionParams) {
		if (!rtk_pass)
		{
			RuntimeKeyStore.ValidateRuntimeKey(278,typeof(MessageVerifier),this.rtk);
			rtk_pass = true;
		}
		try {
			// The action ID and parameters are passed through untouched. Their format is checked
			// only by the component.
			return obj.DoAction(actionID, actionParams);
		}
		catch (SecureBlackboxErrorBase e){ throw new SecureBlackboxMessageVerifierException(e); }
	}
	
	///<summary> 
	/// 		This method resets the component to its initial state.
	///   
	/// 	</summary>	
	public void Reset() {
		if (!rtk_pass)
		{
			RuntimeKeyStore.ValidateRuntimeKey(278,typeof(MessageVerifier),this.rtk);
			rtk_pass = true;
		}
		try {
			// Resets only the inner component. The runtime key and rtk_pass stay as they are.
			obj.Reset();
		}
		catch (SecureBlackboxErrorBase e){ throw new SecureBlackboxMessageVerifierException(e); }
	}

	/// <summary>Verifies the attached electronic signature.</summary>
	public void Verify() {
		if (!rtk_pass)
		{
			RuntimeKeyStore.ValidateRuntimeKey(278,typeof(MessageVerifier),this.rtk);
			rtk_pass = true;
		}
		try {
			// This call is synchronous and blocks until the component finishes. Events fire on
			// this thread during the call.
			obj.Verify();
		}
		catch (SecureBlackboxErrorBase e){ throw new SecureBlackboxMessageVerifierException(e); }
	}
	
	/// <summary>Verifies the attached electronic signature.</summary>
	public Task VerifyAsync() {
		if (!rtk_pass)
		{
			RuntimeKeyStore.ValidateRuntimeKey(278,typeof(MessageVerifier),this.rtk);
			rtk_pass = true;
		}
		// Same single-pending-call rule as CheckSignatureTypeAsync. The marker is shared by all
		// three asynchronous methods, so any pending one blocks the others.
		if (!String.IsNullOrEmpty(asyncMethodName)) {
			throw new System.InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
		}

		asyncMethodName = "VerifyAsync";

		return Task.Factory.StartNew(() => {
		SecureBlackboxErrorBase ex = null;
		try {
			// This runs on a thread-pool thread, so the validation events and VerifyCompleted fire
			// there, not on the caller's thread.
			obj.Verify();
			return;
		}
		catch (SecureBlackboxErrorBase e) {
			ex = e;
			if (VerifyCompleted == null) throw new SecureBlackboxMessageVerifierException(e);
			return;
		}
		finally {
			asyncMethodName = "";
			if (VerifyCompleted != null) {
				MessageVerifierAsyncCompletedEventArgs asyncCompletedArgs = new MessageVerifierAsyncCompletedEventArgs();
				if (ex != null) {
					asyncCompletedArgs._ErrorCode = ex.GetErrorCode();
					asyncCompletedArgs._Description = ex.GetDescription();
				}
				this.VerifyCompleted(this, asyncCompletedArgs);
			}
		}
		});
		
		}

	/// <summary>Verifies the detched electronic signature.
	/// * 
	/// <para>The method verifies the previously chosen signature (see the signature_index property) against the data passed to the object via one of the input properties (data_bytes, data_file, or data_stream). The input must be specified as a byte array.</para>
	/// 
	/// </summary>	
	public void VerifyDetached() {
		if (!rtk_pass)
		{
			RuntimeKeyStore.ValidateRuntimeKey(278,typeof(MessageVerifier),this.rtk);
			rtk_pass = true;
		}
		try {
			// Verifies against the data set through DataBytes, DataFile or DataStream.
			obj.VerifyDetached();
		}
		catch (SecureBlackboxErrorBase e){ throw new SecureBlackboxMessageVerifierException(e); }
	}
	
	/// <summary>Verifies the detched electronic signature.
	/// * 
	/// <para>The method verifies the previously chosen signature (see the signature_index property) against the data passed to the object via one of the input properties (data_bytes, data_file, or data_stream). The input must be specified as a byte array.</para>
	/// 
	/// </summary>	
	public Task VerifyDetachedAsync() {
		if (!rtk_pass)
		{
			RuntimeKeyStore.ValidateRuntimeKey(278,typeof(MessageVerifier),this.rtk);
			rtk_pass = true;
		}
		// The shared marker also blocks this call while VerifyAsync or CheckSignatureTypeAsync is
		// still pending.
		if (!String.IsNullOrEmpty(asyncMethodName)) {
			throw new System.InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
		}

		asyncMethodName = "VerifyDetachedAsync";

		return Task.Factory.StartNew(() => {
		SecureBlackboxErrorBase ex = null;
		try {
			// Runs on a thread-pool thread. Event handlers must not assume they are on the
			// caller's thread.
			obj.VerifyDetached();
			return;
		}
		catch (SecureBlackboxErrorBase e) {
			ex = e;
			if (VerifyDetachedCompleted == null) throw new SecureBlackboxMessageVerifierException(e);
			return;
		}
		finally {
			asyncMethodName = "";
			if (VerifyDetachedCompleted != null) {
				MessageVerifierAsyncCompletedEventArgs asyncCompletedArgs = new MessageVerifierAsyncCompletedEventArgs();
				if (ex != null) {
					asyncCompletedArgs._ErrorCode = ex.GetErrorCode();
					asyncCompletedArgs._Description = ex.GetDescription();
				}
				this.VerifyDetachedCompleted(this, asyncCompletedArgs);
			}
		}
		});
		
		}
}}
