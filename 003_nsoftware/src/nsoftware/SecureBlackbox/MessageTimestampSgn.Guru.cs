/*
 * Wraps a MessageTimestamperComponent held in obj so callers can set its input (file, stream or
 * bytes), output (file or stream, or read the produced bytes), hash algorithm, format and
 * timestamp server, then run its Timestamp operation synchronously or on a task. Property
 * accessors forward straight to obj and rethrow its SecureBlackboxErrorBase failures as wrapper
 * exceptions. obj is built with a reference to this instance, and the public Fire* methods turn
 * each callback into a public event, copying handler answers back through one-element arrays. The
 * constructor either settles the license state at once or leaves rtk_pass false, so that Config,
 * DoAction, Reset, Timestamp and TimestampAsync check the key on their first call.
 */
using System;
using System.IO;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Resources;
using nsoftware.SecureBlackbox;
using Core;
using App.Events;

namespace nsoftware.SecureBlackbox
{
	/// <summary>
	/// Allows to timestamp a file using an external TSA.
	/// </summary>
	public class MessageTimestamper: IDisposable,ITimestampEvents,ISupercoreEvents
	{
		private static readonly object licenseManagerLock = new object();
		/// <summary>
		/// Static, so one value is shared by every instance; while it stays null GetHttpContext
		/// falls back to GetHttpContextBase.
		/// </summary>
		private static object httpCtx = null;

		#region Private Functions

		/// <summary>
		/// Returns null unconditionally, so the fallback in GetHttpContext yields null whenever
		/// httpCtx is unset.
		/// </summary>
		private static object GetHttpContextBase()
		{
		  return null;		
		}

		/// <summary>
		/// Returns the cached httpCtx when it is set and otherwise the fallback; any exception is
		/// swallowed and turned into null, so callers must treat null as "no context".
		/// </summary>
		private static object GetHttpContext()
		{
			try
			{
				return (httpCtx == null? GetHttpContextBase() : httpCtx);
			}
			catch 
			{
				return null;
			}
		}

		/// <summary>
		/// Backs every property, method and event in this class; created once in the constructor
		/// and released by MyDispose, and no accessor checks it for null.
		/// </summary>
		private MessageTimestamperComponent obj;
		/// <summary>
		/// Plain lock object created in the constructor and handed to the component's constructor
		/// together with this instance.
		/// </summary>
		private object syncObj;
		/// <summary>
		/// Holds the key given to the constructor, assigned through RuntimeLicense, or fetched by
		/// that property's getter; null until one of those stores a value.
		/// </summary>
		private string rtk;
		/// <summary>
		/// Once true, the key check at the top of Config, DoAction, Reset, Timestamp and
		/// TimestampAsync is skipped for the life of the instance; set by the constructor or by the
		/// first of those calls whose CheckRuntimeKey returns without throwing.
		/// </summary>
		private bool rtk_pass;
    /// <summary>
    /// Released and set to null by MyDispose when non-null.
    /// </summary>
    private System.ComponentModel.License lob;
    #endregion

    #region Constructor/Destructor

    /// <summary>
    /// MessageTimestamper class constructor.
    /// </summary>
    public MessageTimestamper() : this(null, null) { }

    /// <summary>
    /// Passes a null container, so the instance is not registered with any IContainer and the
    /// caller alone must dispose it.
    /// </summary>
    public MessageTimestamper(String rtk) : this(null, rtk) { }

    /// <summary>
    /// MessageTimestamper class constructor.
    /// </summary>
    /// <param name="container">Container the MessageTimestamper will be placed in.</param>
    public MessageTimestamper(IContainer container) : this(container, null) { }

		/// <summary>
		/// Empty while no async call is pending. TimestampAsync sets it to its own name and its
		/// task clears it in finally, so calling TimestampAsync twice before the first task ends
		/// throws InvalidOperationException naming "TimestampAsync".
		/// </summary>
		private String asyncMethodName = "";

    /// <summary>
    /// Order matters here: optional container registration, the supercore connection, building obj
    /// with its defaults, then settling the license state. The key check comes last, so an
    /// exception from CheckRuntimeKey leaves the constructor after obj already exists.
    /// </summary>
    public MessageTimestamper(IContainer container, string rtk)
    {
      // Registers a ContainerHandle wrapping this instance rather than the instance itself, so the
      // container reaches it through that handle.
      if (container != null)
        container.Add(new ContainerHandle(this));

      // Runs before the component is built, on every constructor path including the parameterless
      // one.
      Neo.NeoOuterLayerEndpoint.ConnectToSupercore();

      // Any SecureBlackboxErrorBase from building obj or applying the defaults is swallowed;
      // defaults after the failing call are then not applied, e.g. if SetHashAlgorithm threw, the
      // input path, output path and server keep whatever obj started with.
      try
      {
        this.syncObj = new Object();
        obj = new MessageTimestamperComponent(this, syncObj);
				
				/* initialize properties */
        obj.SetFileName("");
        // These values match the DefaultValue attributes of the properties that wrap them (SHA256
        // for HashAlgorithm, false for Detached and FIPSMode, empty strings for the paths, names
        // and server); changing one side without the other makes the designer's idea of the
        // default disagree with the real starting state.
        obj.SetDataUri("");
        obj.SetExcludeContent(false);
        obj.SetDirty(false);
        obj.SetHashAlgorithm("SHA256");
        obj.SetInputFilePath("");
        obj.SetOutputFilePath("");
        obj.SetTimestampServer("");
      }
      catch (SecureBlackboxErrorBase) {}
      
			// When this reports support, rtk_pass is set and the constructor returns at once; any
			// rtk argument is then neither stored nor passed to SetRtk.
			if (FeatureFlags.IsSupported()) {
				rtk_pass = true;
				return;
			};
    // With neither the feature flag nor a key, rtk_pass stays false and the check is deferred to
    // the first licensed method call.
    if (rtk != null) {
			this.rtk = rtk;
			// The number 273 must be the same in every CheckRuntimeKey and RetrieveKey call
			// in this class.
			RuntimeKeyStore.CheckRuntimeKey(273, typeof(MessageTimestamper), rtk);
			rtk_pass = true;
			// Reached only after CheckRuntimeKey returns, so the endpoint never receives a key
			// that failed the check here.
			Neo.NeoOuterLayerEndpoint.SetRtk(rtk);
			return;
		};
		}

    /// <summary>
    /// Releases lob first, then obj; obj keeps its reference after disposal, so any later property
    /// read still goes to the disposed component.
    /// </summary>
    private void MyDispose()
    {
      if (lob != null)
      {
        lob.Dispose();
        lob = null;
      }

      if (obj != null)
        obj.Dispose();
    }

    #endregion

    #region IDisposable

    /// <summary>
    /// Releases the resources used by the component.
    /// </summary>
    /// <param name="disposing">True to release managed resources.</param>
    protected virtual void Dispose(bool disposing)
    {
      // With disposing false nothing is released; a subclass overriding this should call the base
      // version so MyDispose still runs.
      if (disposing)
      {
        MyDispose();
      }
    }

    /// <summary>
    /// Releases the resources used by the component.
    /// </summary>
    public void Dispose()
    {
      // Releases resources before telling the runtime that no finalization is needed for this
      // instance.
      Dispose(true);
      GC.SuppressFinalize(this);
    }

    #endregion

    #region Properties
    /// <summary>
    /// A runtime key for the license installed on the machine.
    /// </summary>
    [Category("MessageTimestamper")]
		[Description("Runtime license key (derived automatically from the development license).")]
		[Browsable(false)] 
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[DefaultValue("")]
		public string RuntimeLicense
		{
			// Returns rtk at once when it is non-empty. Otherwise asks RuntimeKeyStore for a key
			// under the same 273 and discards kpf; any exception there is swallowed. A non-empty
			// result is stored and pushed to the endpoint. Example: rtk null and RetrieveKey
			// throwing leaves rtk null, so the getter returns an empty string rather than null.
			get 
			{  
				if (!(rtk == null || rtk.Length == 0))
					return rtk;
			  try
				{
				  int kpf = 0;
				  rtk = RuntimeKeyStore.RetrieveKey(273, typeof(MessageTimestamper), ref kpf);
				}
				catch (Exception) {}
        if (!String.IsNullOrEmpty(rtk))
        {
          Neo.NeoOuterLayerEndpoint.SetRtk(rtk);
        }
      
				if (rtk != null)
					return rtk;
					
        return "";
			}
			set
			{
				// Three cases: "-" clears rtk and sends an empty key to the endpoint; null or
				// empty leaves both untouched; anything else is stored and sent. Example:
				// assigning "-" after "K1" makes the next get go back to RetrieveKey. rtk_pass is
				// not changed here, so a key accepted earlier stays accepted.
				if (value == "-")
				{
					rtk = null;
					Neo.NeoOuterLayerEndpoint.SetRtk("");
				}
				else 
					if (!(value == null || value.Length == 0))
				{
					rtk = value;
					Neo.NeoOuterLayerEndpoint.SetRtk(rtk);
				}

			}
		}

    #endregion

		#region Event Handlers
		/// <summary>
		/// Each event below is raised only by its matching Fire method and only when a handler is
		/// attached; a handler that throws is reported through OnError and obj.SetError instead of
		/// propagating.
		/// </summary>
		public delegate void OnSupercoreInterceptHandler(object sender, MessageTimestamperSupercoreInterceptEventArgs e);
		/// <summary>
		/// Allows to work with underlying SBB component.
		/// </summary>
		[Description("Allows to work with underlying SBB component.")]
		public event OnSupercoreInterceptHandler OnSupercoreIntercept;

		public delegate void OnErrorHandler(object sender, MessageTimestamperErrorEventArgs e);
		/// <summary>
		/// Information about errors during PKCS#7 message encryption.
		/// </summary>
		[Description("Information about errors during PKCS#7 message encryption.")]
		public event OnErrorHandler OnError;

		public delegate void OnNotificationHandler(object sender, MessageTimestamperNotificationEventArgs e);
		/// <summary>
		/// This event notifies the application about an underlying control flow event.
		/// </summary>
		[Description("This event notifies the application about an underlying control flow event.")]
		public event OnNotificationHandler OnNotification;

		public delegate void OnTimestampRequestHandler(object sender, MessageTimestamperTimestampRequestEventArgs e);
		/// <summary>
		/// Fires when the component is ready to request a timestamp from an external TSA.
		/// </summary>
		[Description("Fires when the component is ready to request a timestamp from an external TSA.")]
		public event OnTimestampRequestHandler OnTimestampRequest;

		public delegate void OnTLSCertNeededHandler(object sender, MessageTimestamperTLSCertNeededEventArgs e);
		/// <summary>
		/// Fires when a remote TLS party requests a client certificate.
		/// </summary>
		[Description("Fires when a remote TLS party requests a client certificate.")]
		public event OnTLSCertNeededHandler OnTLSCertNeeded;

		public delegate void OnTLSCertValidateHandler(object sender, MessageTimestamperTLSCertValidateEventArgs e);
		/// <summary>
		/// This event is fired upon receipt of the TLS server's certificate, allowing the user to control its acceptance.
		/// </summary>
		[Description("This event is fired upon receipt of the TLS server's certificate, allowing the user to control its acceptance.")]
		public event OnTLSCertValidateHandler OnTLSCertValidate;

		public delegate void OnTLSEstablishedHandler(object sender, MessageTimestamperTLSEstablishedEventArgs e);
		/// <summary>
		/// Fires when a TLS handshake with Host successfully completes.
		/// </summary>
		[Description("Fires when a TLS handshake with Host successfully completes.")]
		public event OnTLSEstablishedHandler OnTLSEstablished;

		public delegate void OnTLSHandshakeHandler(object sender, MessageTimestamperTLSHandshakeEventArgs e);
		/// <summary>
		/// Fires when a new TLS handshake is initiated, before the handshake commences.
		/// </summary>
		[Description("Fires when a new TLS handshake is initiated, before the handshake commences.")]
		public event OnTLSHandshakeHandler OnTLSHandshake;

		public delegate void OnTLSShutdownHandler(object sender, MessageTimestamperTLSShutdownEventArgs e);
		/// <summary>
		/// Reports the graceful closure of a TLS connection.
		/// </summary>
		[Description("Reports the graceful closure of a TLS connection.")]
		public event OnTLSShutdownHandler OnTLSShutdown;

		/// <summary>
		/// Raised only from the task started by TimestampAsync, so handlers run on that task's
		/// thread rather than the caller's.
		/// </summary>
		public delegate void OnTimestampCompletedHandler(object sender, MessageTimestamperAsyncCompletedEventArgs e);
		public event OnTimestampCompletedHandler TimestampCompleted;

		#endregion

		#region Apis

		#region Properties
		/// <summary>
		/// Gets or sets an object that can be used to synchronize access to this component.
		/// </summary>
		[Description("Gets or sets an object that can be used to synchronize access to this component.")]
		[Browsable(false)] 
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public object SyncRoot
		{
			// Unlike the other properties these accessors have no try/catch, so any failure from
			// GetContext or SetContext reaches the caller unwrapped.
			get { return obj.GetContext(); }
			set {
			obj.SetContext(value); }
		}


		/// <summary>
		/// The proxy server settings.
		/// </summary>
		[Description("The proxy server settings.")]
    [Category("MessageTimestamper")]
		[Browsable(true)] 
		[ReadOnly(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public ProxySettings Proxy
		{
			// Builds a new ProxySettings around the object obj returns on every read, so two reads
			// give two wrapper instances; returns null when obj returns null.
			get
			{ 
				try {
					ProxyOptions retVal = obj.GetClientOptions();
					return (retVal != null? new ProxySettings(retVal) : null);
				}
				catch (SecureBlackboxErrorBase e) {
					throw new SecureBlackboxMessageTimestamperException(e);
				}
			}
		}
    /// <summary>
    /// Follows the designer's ShouldSerialize naming convention; returning false means the designer
    /// never writes code for this read-only property.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeProxy()
		{
			return false;
		}

		/// <summary>
		/// Manages network connection settings.
		/// </summary>
		[Description("Manages network connection settings.")]
    [Category("MessageTimestamper")]
		[Browsable(true)] 
		[ReadOnly(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public SocketSettings SocketSettings
		{
			// Like Proxy, wraps the SocketSettingsStore from obj in a new SocketSettings on every
			// read and yields null when obj returns null.
			get
			{ 
				try {
					SocketSettingsStore retVal = obj.GetProxyOptions();
					return (retVal != null? new SocketSettings(retVal) : null);
				}
				catch (SecureBlackboxErrorBase e) {
					throw new SecureBlackboxMessageTimestamperException(e);
				}
			}
		}
    [EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeSocketSettings()
		{
			return false;
		}
		
		/// <summary>
		/// The TLS client certificate chain.
		/// </summary>
		[Description("The TLS client certificate chain.")]
    [Category("MessageTimestamper")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Browsable(false)]
		public CertificateList TLSClientChain
		{
			// Wraps obj's list with false as the second argument; failures here are rethrown as
			// SecureBlackboxException rather than SecureBlackboxMessageTimestamperException, so
			// callers catching only the latter miss them.
			get
			{ 
				try {
					CertificateList2 retVal = obj.GetValidationChain();
					return (retVal != null? new CertificateList(retVal, false, 0) : null);
				}
				catch (SecureBlackboxErrorBase e) {
					throw new SecureBlackboxException(e);
				}
			}
			// Passes whatever GetUnderlyingObject returns, cast to CertificateList2, and a null
			// value is passed as null.
			set
			{ 
				try {
					obj.SetValidationChain(value != null ? (CertificateList2)value.GetUnderlyingObject() : null); 
				}
				catch (SecureBlackboxErrorBase e) {
					throw new SecureBlackboxException(e);
				}
			}
		}

		/// <summary>
		/// The TLS server's certificate chain.
		/// </summary>
		[Description("The TLS server's certificate chain.")]
    [Category("MessageTimestamper")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Browsable(false)]
		public CertificateList TLSServerChain
		{
			// Read-only; wraps obj's list with true as the second argument and, like
			// TLSClientChain, rethrows as SecureBlackboxException.
			get
			{ 
				try {
					CertificateList2 retVal = obj.GetValidatedCertificates();
					return (retVal != null? new CertificateList(retVal, true, 0) : null);
				}
				catch (SecureBlackboxErrorBase e) {
					throw new SecureBlackboxException(e);
				}
			}
		}
	
		/// <summary>
		/// Manages TLS layer settings.
		/// </summary>
		[Description("Manages TLS layer settings.")]
    [Category("MessageTimestamper")]
		[Browsable(true)] 
		[ReadOnly(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public TLSSettings TLSSettings
		{
			// Each read builds a new TLSSettings around the TlsSettingsData from obj, or returns
			// null when obj has none.
			get
			{ 
				try {
					TlsSettingsData retVal = obj.GetCertificateOptions();
					return (retVal != null? new TLSSettings(retVal) : null);
				}
				catch (SecureBlackboxErrorBase e) {
					throw new SecureBlackboxMessageTimestamperException(e);
				}
			}
		}
    [EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeTLSSettings()
		{
			return false;
		}

		/// <summary>
		/// A file name to be saved together with the timestamped data.
		/// </summary>
		[Description("A file name to be saved together with the timestamped data.")]
    [Category("MessageTimestamper")]
		[DefaultValue("")]
		[Browsable(true)]
		public string DataFileName
		{
			get
			{ 
				try {
					return obj.GetFileName();
				}
				catch (SecureBlackboxErrorBase e) {
					throw new SecureBlackboxMessageTimestamperException(e);
				}
			}
			// The value, null included, goes to obj unchanged; whatever obj rejects surfaces as
			// SecureBlackboxMessageTimestamperException.
			set
			{ 
				try {
					obj.SetFileName(value); 
				}
				catch (SecureBlackboxErrorBase e) {
					throw new SecureBlackboxMessageTimestamperException(e);
				}
			}
		}

		/// <summary>
		/// The URI to be included with the timestamped data.
		/// </summary>
		[Description("The URI to be included with the timestamped data.")]
    [Category("MessageTimestamper")]
		[DefaultValue("")]
		[Browsable(true)]
		public string DataURI
		{
			get
			{ 
				try {
					return obj.GetDataUri();
				}
				catch (SecureBlackboxErrorBase e) {
					throw new SecureBlackboxMessageTimestamperException(e);
				}
			}
			set
			{ 
				try {
					obj.SetDataUri(value); 
				}
				catch (SecureBlackboxErrorBase e) {
					throw new SecureBlackboxMessageTimestamperException(e);
				}
			}
		}

		/// <summary>
		/// Specifies whether a detached timestamp should be produced.
		/// </summary>
		[Description("Specifies whether a detached timestamp should be produced.")]
    [Category("MessageTimestamper")]
		[DefaultValue(false)]
		[Browsable(true)]
		public bool Detached
		{
			// Reads and writes obj's ExcludeContent flag, so true here means that flag is set on
			// the component.
			get
			{ 
				try {
					return obj.GetExcludeContent();
				}
				catch (SecureBlackboxErrorBase e) {
					throw new SecureBlackboxMessageTimestamperException(e);
				}
			}
			set
			{ 
				try {
					obj.SetExcludeContent(value); 
				}
				catch (SecureBlackboxErrorBase e) {
					throw new SecureBlackboxMessageTimestamperException(e);
				}
			}
		}

    /// <summary>
    /// Public so obj can call it but hidden from IntelliSense. The event args get the component
    /// name as Charset plus the raw operation id, id and object. A throwing handler becomes a
    /// SecureBlackboxErrorBase with code -1, is passed to OnError if attached, and is then recorded
    /// on obj.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireSupercoreIntercept(int opId, string id, object sbbObj)
    {
			if (OnSupercoreIntercept != null)
			{
				MessageTimestamperSupercoreInterceptEventArgs e = new MessageTimestamperSupercoreInterceptEventArgs();
						e.Charset = obj.GetName();
        /* Reflective data for Intercept */
        e._opId = opId;
        e._id = id;
        e._obj = sbbObj;
				try {
					OnSupercoreIntercept(this, e);
				}
				catch (Exception ex)
				{
					// The handler's own message is appended to a fixed prefix, so OnError and obj
					// both see which event handler failed.
					SecureBlackboxErrorBase newEx = new SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the SupercoreIntercept event handler: " + ex.Message);
					if (OnError != null)
					{
						MessageTimestamperErrorEventArgs ex2 = new MessageTimestamperErrorEventArgs();
						ex2._ErrorCode = newEx.GetErrorCode();
						ex2._Description = newEx.GetDescription();
						OnError(this, ex2);
					}
					obj.SetError(newEx);
				}
			}
    }

    /// <summary>
    /// On a throwing handler the error is only recorded through obj.SetError; OnError is not raised
    /// again, so a failing Error handler is never called for its own failure.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireError(int errorCode, string description)
    {
			if (OnError != null)
			{
				MessageTimestamperErrorEventArgs e = new MessageTimestamperErrorEventArgs();
						e.Charset = obj.GetName();
        /* Reflective data for Error */
        e._ErrorCode = errorCode;
        e._Description = description;
				try {
					OnError(this, e);
				}
				catch (Exception ex)
				{
					SecureBlackboxErrorBase newEx = new SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the Error event handler: " + ex.Message);
					obj.SetError(newEx);
				}
			}
    }

    // ITimestampEvents names ExternalSign; this component has no such event and its engine never raises it.
    void ITimestampEvents.FireExternalSign(string operationId, string hashAlgorithm, string pars, string data, string[] signedData) { }

    /// <summary>
    /// Passes eventID and eventParam through unchanged; handler failures follow the same
    /// OnError-then-SetError path as the other events.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireNotification(string eventID, string eventParam)
    {
			if (OnNotification != null)
			{
				MessageTimestamperNotificationEventArgs e = new MessageTimestamperNotificationEventArgs();
						e.Charset = obj.GetName();
        /* Reflective data for Notification */
        e._EventID = eventID;
        e._EventParam = eventParam;
				try {
					OnNotification(this, e);
				}
				catch (Exception ex)
				{
					SecureBlackboxErrorBase newEx = new SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the Notification event handler: " + ex.Message);
					if (OnError != null)
					{
						MessageTimestamperErrorEventArgs ex2 = new MessageTimestamperErrorEventArgs();
						ex2._ErrorCode = newEx.GetErrorCode();
						ex2._Description = newEx.GetDescription();
						OnError(this, ex2);
					}
					obj.SetError(newEx);
				}
			}
    }

    /// <summary>
    /// The arrays carry values in and out and must hold at least one element. Element 0 is copied
    /// into the args before the handler runs and copied back afterwards. Example: response {"R0"}
    /// and suppress {false}, with a handler setting TimestampResponse to "R1" and SuppressDefault
    /// to true, leave {"R1"} and {true}. With no handler attached both arrays are left untouched.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireTimestampRequest(string TSA, string timestampRequest, string[] timestampResponse, bool[] suppressDefault)
    {
			if (OnTimestampRequest != null)
			{
				MessageTimestamperTimestampRequestEventArgs e = new MessageTimestamperTimestampRequestEventArgs();
						e.Charset = obj.GetName();
        /* Reflective data for TimestampRequest */
        e._TSA = TSA;
        e._TimestampRequest = timestampRequest;
        e._TimestampResponse = timestampResponse[0];
        e._SuppressDefault = suppressDefault[0];
				try {
					OnTimestampRequest(this, e);
				}
				catch (Exception ex)
				{
					SecureBlackboxErrorBase newEx = new SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the TimestampRequest event handler: " + ex.Message);
					if (OnError != null)
					{
						MessageTimestamperErrorEventArgs ex2 = new MessageTimestamperErrorEventArgs();
						ex2._ErrorCode = newEx.GetErrorCode();
						ex2._Description = newEx.GetDescription();
						OnError(this, ex2);
					}
					obj.SetError(newEx);
				}
        // Runs after the catch, so whatever the handler assigned before throwing is still returned
        // to the caller.
        timestampResponse[0] = e._TimestampResponse;
        suppressDefault[0] = e._SuppressDefault;
			}
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireTLSCertNeeded(string host, string CANames)
    {
			if (OnTLSCertNeeded != null)
			{
				MessageTimestamperTLSCertNeededEventArgs e = new MessageTimestamperTLSCertNeededEventArgs();
						e.Charset = obj.GetName();
        /* Reflective data for TLSCertNeeded */
        e._Host = host;
        e._CANames = CANames;
				try {
					OnTLSCertNeeded(this, e);
				}
				catch (Exception ex)
				{
					SecureBlackboxErrorBase newEx = new SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the TLSCertNeeded event handler: " + ex.Message);
					if (OnError != null)
					{
						MessageTimestamperErrorEventArgs ex2 = new MessageTimestamperErrorEventArgs();
						ex2._ErrorCode = newEx.GetErrorCode();
						ex2._Description = newEx.GetDescription();
						OnError(this, ex2);
					}
					obj.SetError(newEx);
				}
			}
    }

    /// <summary>
    /// accept[0] goes into the args and comes back after the handler. Example: {false} with a
    /// handler setting Accept to true becomes {true}; with no handler attached, the caller's
    /// initial value stands.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireTLSCertValidate(string serverHost, string serverIP, bool[] accept)
    {
			if (OnTLSCertValidate != null)
			{
				MessageTimestamperTLSCertValidateEventArgs e = new MessageTimestamperTLSCertValidateEventArgs();
						e.Charset = obj.GetName();
        /* Reflective data for TLSCertValidate */
        e._ServerHost = serverHost;
        e._ServerIP = serverIP;
        e._Accept = accept[0];
				try {
					OnTLSCertValidate(this, e);
				}
				catch (Exception ex)
				{
					SecureBlackboxErrorBase newEx = new SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the TLSCertValidate event handler: " + ex.Message);
					if (OnError != null)
					{
						MessageTimestamperErrorEventArgs ex2 = new MessageTimestamperErrorEventArgs();
						ex2._ErrorCode = newEx.GetErrorCode();
						ex2._Description = newEx.GetDescription();
						OnError(this, ex2);
					}
					obj.SetError(newEx);
				}
        accept[0] = e._Accept;
			}
    }

    /// <summary>
    /// connectionId is handed to the args as the same array reference; only abort[0] is written
    /// back, after the handler has run.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireTLSEstablished(string host, string version, string ciphersuite, byte[] connectionId, bool[] abort)
    {
			if (OnTLSEstablished != null)
			{
				MessageTimestamperTLSEstablishedEventArgs e = new MessageTimestamperTLSEstablishedEventArgs();
						e.Charset = obj.GetName();
        /* Reflective data for TLSEstablished */
        e._Host = host;
        e._Version = version;
        e._Ciphersuite = ciphersuite;
        e._ConnectionId = connectionId;
        e._Abort = abort[0];
				try {
					OnTLSEstablished(this, e);
				}
				catch (Exception ex)
				{
					SecureBlackboxErrorBase newEx = new SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the TLSEstablished event handler: " + ex.Message);
					if (OnError != null)
					{
						MessageTimestamperErrorEventArgs ex2 = new MessageTimestamperErrorEventArgs();
						ex2._ErrorCode = newEx.GetErrorCode();
						ex2._Description = newEx.GetDescription();
						OnError(this, ex2);
					}
					obj.SetError(newEx);
				}
        abort[0] = e._Abort;
			}
    }

    /// <summary>
    /// abort[0] is copied in and written back after the handler, so setting Abort to true in the
    /// handler becomes visible to the caller through the array.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireTLSHandshake(string host, bool[] abort)
    {
			if (OnTLSHandshake != null)
			{
				MessageTimestamperTLSHandshakeEventArgs e = new MessageTimestamperTLSHandshakeEventArgs();
						e.Charset = obj.GetName();
        /* Reflective data for TLSHandshake */
        e._Host = host;
        e._Abort = abort[0];
				try {
					OnTLSHandshake(this, e);
				}
				catch (Exception ex)
				{
					SecureBlackboxErrorBase newEx = new SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the TLSHandshake event handler: " + ex.Message);
					if (OnError != null)
					{
						MessageTimestamperErrorEventArgs ex2 = new MessageTimestamperErrorEventArgs();
						ex2._ErrorCode = newEx.GetErrorCode();
						ex2._Description = newEx.GetDescription();
						OnError(this, ex2);
					}
					obj.SetError(newEx);
				}
        abort[0] = e._Abort;
			}
    }

    /// <summary>
    /// Has no output values; only the host is reported to the handler.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireTLSShutdown(string host)
    {
			if (OnTLSShutdown != null)
			{
				MessageTimestamperTLSShutdownEventArgs e = new MessageTimestamperTLSShutdownEventArgs();
						e.Charset = obj.GetName();
        /* Reflective data for TLSShutdown */
        e._Host = host;
				try {
					OnTLSShutdown(this, e);
				}
				catch (Exception ex)
				{
					SecureBlackboxErrorBase newEx = new SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the TLSShutdown event handler: " + ex.Message);
					if (OnError != null)
					{
						MessageTimestamperErrorEventArgs ex2 = new MessageTimestamperErrorEventArgs();
						ex2._ErrorCode = newEx.GetErrorCode();
						ex2._Description = newEx.GetDescription();
						OnError(this, ex2);
					}
					obj.SetError(newEx);
				}
			}
    }

		/// <summary>
		/// The hash algorithm to set.
		/// </summary>
		[Description("Specifies the hash algorithm to be used.")]
    [Category("MessageTimestamper")]
		[DefaultValue("SHA256")]
		[Browsable(true)]
		public string HashAlgorithm
		{
			// The name is passed through unchanged; checking that it names a supported algorithm
			// is left to obj.
			get
			{ 
				try {
					return obj.GetHashAlgorithm();
				}
				catch (SecureBlackboxErrorBase e) {
					throw new SecureBlackboxMessageTimestamperException(e);
				}
			}
			set
			{ 
				try {
					obj.SetHashAlgorithm(value); 
				}
				catch (SecureBlackboxErrorBase e) {
					throw new SecureBlackboxMessageTimestamperException(e);
				}
			}
		}

		/// <summary>
		/// Use this property to pass the input to component in byte array form.
		/// </summary>
		[Description("Use this property to pass the input to component in byte array form.")]
    [Category("MessageTimestamper")]
		[Browsable(false)] 
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public byte[] InputBytes
		{
			get
			{ 
				try {
					return obj.GetInputData();
				}
				catch (SecureBlackboxErrorBase e) {
					throw new SecureBlackboxMessageTimestamperException(e);
				}
			}
			// The setter stores a clone, so later changes to the caller's array do not reach obj;
			// null is passed as null. The getter returns what obj returns without cloning.
			set
			{ 
				try {
					obj.SetInputData(value != null ? (byte[])value.Clone() : null); 
				}
				catch (SecureBlackboxErrorBase e) {
					throw new SecureBlackboxMessageTimestamperException(e);
				}
			}
		}

		/// <summary>
		/// A path to the source file.
		/// </summary>
		[Description("A path to the source file.")]
    [Category("MessageTimestamper")]
		[DefaultValue("")]
		[Browsable(true)]
		public string InputFile
		{
			get
			{ 
				try {
					return obj.GetInputFilePath();
				}
				catch (SecureBlackboxErrorBase e) {
					throw new SecureBlackboxMessageTimestamperException(e);
				}
			}
			set
			{ 
				try {
					obj.SetInputFilePath(value); 
				}
				catch (SecureBlackboxErrorBase e) {
					throw new SecureBlackboxMessageTimestamperException(e);
				}
			}
		}

		/// <summary>
		/// Specifies whether the input source contains the hash of the data or the actual data.
		/// </summary>
		[Description("Specifies whether the input source contains the hash of the data or the actual data.")]
    [Category("MessageTimestamper")]
		[DefaultValue(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		public bool InputIsHash
		{
			// Passes the flag straight to obj; it selects whether the input source holds the data
			// itself or its hash.
			get
			{ 
				try {
					return obj.GetInputIsHash();
				}
				catch (SecureBlackboxErrorBase e) {
					throw new SecureBlackboxMessageTimestamperException(e);
				}
			}
			set
			{ 
				try {
					obj.SetInputIsHash(value); 
				}
				catch (SecureBlackboxErrorBase e) {
					throw new SecureBlackboxMessageTimestamperException(e);
				}
			}
		}

		/// <summary>
		/// A stream containing the data to be timestamped.
		/// </summary>
		[Description("A stream containing the data to be timestamped.")]
    [Category("MessageTimestamper")]
		[DefaultValue(null)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		public Stream InputStream
		{
			// The wrapper only hands the stream reference to obj; it never opens, seeks or closes
			// it.
			get
			{ 
				try {
					return obj.GetInputStream();
				}
				catch (SecureBlackboxErrorBase e) {
					throw new SecureBlackboxMessageTimestamperException(e);
				}
			}
			set
			{ 
				try {
					obj.SetInputStream(value); 
				}
				catch (SecureBlackboxErrorBase e) {
					throw new SecureBlackboxMessageTimestamperException(e);
				}
			}
		}

		/// <summary>
		/// Use this property to read the output the component object has produced.
		/// </summary>
		[Description("Use this property to read the output the component object has produced.")]
    [Category("MessageTimestamper")]
		[Browsable(false)] 
		[ReadOnly(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public byte[] OutputBytes
		{
			// Read-only; there is no setter, so output bytes come only from obj.
			get
			{ 
				try {
					return obj.GetOutputData();
				}
				catch (SecureBlackboxErrorBase e) {
					throw new SecureBlackboxMessageTimestamperException(e);
				}
			}
		}

		/// <summary>
		/// A path to the output file.
		/// </summary>
		[Description("A path to the output file.")]
    [Category("MessageTimestamper")]
		[DefaultValue("")]
		[Browsable(true)]
		public string OutputFile
		{
			get
			{ 
				try {
					return obj.GetOutputFilePath();
				}
				catch (SecureBlackboxErrorBase e) {
					throw new SecureBlackboxMessageTimestamperException(e);
				}
			}
			set
			{ 
				try {
					obj.SetOutputFilePath(value); 
				}
				catch (SecureBlackboxErrorBase e) {
					throw new SecureBlackboxMessageTimestamperException(e);
				}
			}
		}

		/// <summary>
		/// A stream where the timestamped data should be written.
		/// </summary>
		[Description("A stream where the timestamped data should be written.")]
    [Category("MessageTimestamper")]
		[DefaultValue(null)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		public Stream OutputStream
		{
			get
			{ 
				try {
					return obj.GetOutputStream();
				}
				catch (SecureBlackboxErrorBase e) {
					throw new SecureBlackboxMessageTimestamperException(e);
				}
			}
			set
			{ 
				try {
					obj.SetOutputStream(value); 
				}
				catch (SecureBlackboxErrorBase e) {
					throw new SecureBlackboxMessageTimestamperException(e);
				}
			}
		}

		/// <summary>
		/// Configures the desired timestamp format.
		/// </summary>
		[Description("Configures the desired timestamp format.")]
    [Category("MessageTimestamper")]
		[DefaultValue(MessageTimestamperTimestampFormats.mtfUnknown)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		public MessageTimestamperTimestampFormats TimestampFormat
		{
			// Converts with plain casts both ways, so an int from obj that no enum member defines
			// still comes back as an unnamed MessageTimestamperTimestampFormats value.
			get
			{ 
				try {
					return (MessageTimestamperTimestampFormats)obj.GetTimestampTypeCode();
				}
				catch (SecureBlackboxErrorBase e) {
					throw new SecureBlackboxMessageTimestamperException(e);
				}
			}
			set
			{ 
				try {
					obj.SetTimestampTypeCode((int)value); 
				}
				catch (SecureBlackboxErrorBase e) {
					throw new SecureBlackboxMessageTimestamperException(e);
				}
			}
		}

		/// <summary>
		/// The address of the timestamping server.
		/// </summary>
		[Description("The address of the timestamping server.")]
    [Category("MessageTimestamper")]
		[DefaultValue("")]
		[Browsable(true)]
		public string TimestampServer
		{
			get
			{ 
				try {
					return obj.GetTimestampServer();
				}
				catch (SecureBlackboxErrorBase e) {
					throw new SecureBlackboxMessageTimestamperException(e);
				}
			}
			set
			{ 
				try {
					obj.SetTimestampServer(value); 
				}
				catch (SecureBlackboxErrorBase e) {
					throw new SecureBlackboxMessageTimestamperException(e);
				}
			}
		}

		/// <summary>
		/// Reserved.
		/// </summary>
		[Description("Reserved.")]
    [Category("MessageTimestamper")]
		[DefaultValue(false)]
		[Browsable(true)]
		public bool FIPSMode
		{
			// Reads and writes obj's Dirty flag, which the constructor sets to false.
			get
			{ 
				try {
					return obj.GetDirty();
				}
				catch (SecureBlackboxErrorBase e) {
					throw new SecureBlackboxMessageTimestamperException(e);
				}
			}
			set
			{ 
				try {
					obj.SetDirty(value); 
				}
				catch (SecureBlackboxErrorBase e) {
					throw new SecureBlackboxMessageTimestamperException(e);
				}
			}
		}

		#endregion

		#region Methods
		/// <summary>
		/// Client framework interface.
		/// </summary>
		/// <param name="configurationString">Client framework directive.</param>
    public String Config(String configurationString)
    {
      // Deferred key check: if CheckRuntimeKey throws, rtk_pass stays false and the next licensed
      // call checks again. Example: with rtk null and no feature flag, the first Config call
      // checks a null key before looking at the string.
      if (!rtk_pass)
      {
        RuntimeKeyStore.CheckRuntimeKey(273, typeof(MessageTimestamper), rtk);
        rtk_pass = true;
      }
      // "NodeID" is answered from NodeInfo without reaching obj; every other string goes to
      // HandleConfig.
      if (configurationString == "NodeID")
      {
        return NodeInfo.NodeIdentity.GetNodeId();
			}

			try {
				return obj.HandleConfig(configurationString);
			}
			catch (SecureBlackboxErrorBase e) {
				throw new SecureBlackboxMessageTimestamperException(e);
			}
		}
    
		/// <summary>
		/// Performs an additional action.
		/// </summary>
		/// <param name="actionID">ID of the action to perform.</param>
		/// <param name="actionParams">Action parameters as an XML string.</param>
		/// <returns>Action result as an XML string.</returns>
    public string DoAction(string actionID, string actionParams)
    {
      // Same deferred key check as Config; actionID and actionParams go to obj unchanged.
      if (!rtk_pass)
      {
        RuntimeKeyStore.CheckRuntimeKey(273, typeof(MessageTimestamper), rtk);
        rtk_pass = true;
      }
			try {
				return obj.DoAction(actionID, actionParams);
			}
			catch (SecureBlackboxErrorBase e) {
				throw new SecureBlackboxMessageTimestamperException(e);
			}
		}

		/// <summary>
		/// Resets the component to its initial state.
		/// </summary>
    public void Reset()
    {
      // Same deferred key check; resetting obj does not clear rtk_pass or rtk.
      if (!rtk_pass)
      {
        RuntimeKeyStore.CheckRuntimeKey(273, typeof(MessageTimestamper), rtk);
        rtk_pass = true;
      }
			try {
				obj.Reset();
			}
			catch (SecureBlackboxErrorBase e) {
				throw new SecureBlackboxMessageTimestamperException(e);
			}
		}

		/// <summary>
		/// Generates a timestamp for InputFile and saves it to OutputFile. The timestamp algorithm is applied to the data hashed with HashAlgorithm.
		/// </summary>
    public void Timestamp()
    {
      // Runs obj.Timestamp on the calling thread and blocks until it returns or throws.
      if (!rtk_pass)
      {
        RuntimeKeyStore.CheckRuntimeKey(273, typeof(MessageTimestamper), rtk);
        rtk_pass = true;
      }
			try {
				obj.Timestamp();
			}
			catch (SecureBlackboxErrorBase e) {
				throw new SecureBlackboxMessageTimestamperException(e);
			}
		}


		/// <summary>
		/// The key check and the busy check both run on the caller's thread, so their exceptions
		/// are thrown directly instead of through the returned task.
		/// </summary>
		public System.Threading.Tasks.Task TimestampAsync()
		{
			if (!this.rtk_pass)
			{
				RuntimeKeyStore.CheckRuntimeKey(273, typeof(MessageTimestamper), this.rtk);
				this.rtk_pass = true;
			}
			if (!string.IsNullOrEmpty(this.asyncMethodName))
			{
				throw new System.InvalidOperationException(string.Concat(new string[]
				{
					"The previous call to '",
					this.asyncMethodName,
					"' has not yet completed."
				}));
			}
			// Set before the task starts, so the busy check sees this call as pending from here
			// until the task's finally block clears it.
			this.asyncMethodName = "TimestampAsync";
			return System.Threading.Tasks.Task.Factory.StartNew(delegate
			{
				SecureBlackboxErrorBase error = null;
				try
				{
					this.obj.Timestamp();
				}
				catch (SecureBlackboxErrorBase caught)
				{
					error = caught;
					// Without a TimestampCompleted handler the failure is rethrown wrapped and the
					// returned task faults; with a handler the task completes normally and the
					// error is reported only through the event args.
					if (TimestampCompleted == null) throw new SecureBlackboxMessageTimestamperException(caught);
				}
				finally
				{
					// Cleared before the completion handler runs, so that handler may start
					// another TimestampAsync without hitting the busy check.
					this.asyncMethodName = "";
					if (TimestampCompleted != null)
					{
						MessageTimestamperAsyncCompletedEventArgs eventArgs = new MessageTimestamperAsyncCompletedEventArgs();
						// On success the error fields keep their defaults; they are filled only
						// when obj.Timestamp threw a SecureBlackboxErrorBase.
						bool failed = error != null;
						if (failed)
						{
							eventArgs._ErrorCode = error.GetErrorCode();
							eventArgs._Description = error.GetDescription();
						}
						TimestampCompleted(this, eventArgs);
					}
				}
			});
		}

		#endregion
		#endregion

	}
}
