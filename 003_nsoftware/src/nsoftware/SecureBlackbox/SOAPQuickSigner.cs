using System;
using System.ComponentModel;
using System.Threading.Tasks;
using System.IO;
using Core;

namespace nsoftware.SecureBlackbox
{
	///<summary>
	///	The SOAPQuickSigner class signs SOAP messages with one line of code.
	///</summary>
	public class SOAPQuickSigner : IDisposable,IXmlFormatEvents, ISupercoreEvents
	{
		private SoapSigner obj;
		private object syncObj;

		private string rtk;
		private bool rtk_pass;

	#region Properties

		///<summary>
		/// Runtime license key (derived automatically from the development license).
		///</summary>
		[Browsable(false)]
		[DefaultValue("")]
		[Category("SOAPQuickSigner")]
		[Description("Runtime license key (derived automatically from the development license).")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public string RuntimeLicense {
		get
		{
			// A cached key is returned first, so RuntimeKeyStore is consulted only while no key
			// has been set or found.
			if (null != rtk && rtk.Length > 0)
				return rtk;
			// A lookup failure is swallowed on purpose. The getter then returns "" instead of
			// throwing, and the key check that the other methods perform before any work decides
			// whether the missing key matters.
			try {
				int rtkLen = 0;
				rtk = RuntimeKeyStore.GetRuntimeKey(921, typeof(SOAPQuickSigner), ref rtkLen);
			}
			catch (Exception)
			{
			}
			// The key is pushed to the endpoint only when one was actually found, so an empty
			// lookup result does not overwrite a key that was set there earlier.
			if (!string.IsNullOrEmpty(rtk))
				Neo.NeoOuterLayerEndpoint.SetRtk(rtk);
			return rtk ?? "";
		}
		set
		{
			// The value "-" clears both the cached key and the endpoint's key. Null and empty
			// values are ignored, so assigning "" cannot be used to clear the key.
			if (value == "-")
			{
				rtk = null;
				Neo.NeoOuterLayerEndpoint.SetRtk("");
			}
			else if (value != null && value.Length > 0)
			{
				rtk = value;
				Neo.NeoOuterLayerEndpoint.SetRtk(rtk);
			}
		}
	}

		#endregion

		#region Constructors

		public SOAPQuickSigner() : this((IContainer)null) {}

		public SOAPQuickSigner(string rtk) : this((IContainer)null, rtk) {}

		public SOAPQuickSigner(IContainer container) : this(container, (string)null) {}

		private static readonly object licenseManagerLock = new object();
		private string asyncMethodName = "";
		
		private static object httpCtx = null;
		
		private static object GetHttpContextBase()
		{
			return null;
		}
		
		private static object GetHttpContext()
		{
			try
			{
				// The cached context is preferred, and the fallback always yields null here. Any
				// exception while resolving it is swallowed, which also makes the result null.
				return httpCtx ?? GetHttpContextBase();
			}
			catch
			{
			}
			return null;
		}

		/// <summary>
		/// All public constructors end here. A null container skips container registration, and a
		/// null key defers the runtime key check until the first method call.
		/// </summary>
		public SOAPQuickSigner(IContainer container, string rtk)
		{
			if (container != null) container.Add(new ContainerHandle(this));
			// The endpoint connection is made before the SoapSigner is built, since the signer is
			// created against it in the steps below.
			Neo.NeoOuterLayerEndpoint.ConnectToSupercore();
			// These setters push the same defaults that the DefaultValue attributes on the public
			// properties advertise. Canonicalization and certificate mode 1 correspond to
			// cxcmCanon and cwecInBinarySecurityToken, hash "SHA256", security header index -1,
			// and signature type 1 corresponds to sstWSSSignature. Any change here must be kept in
			// step with those attributes, or the designer will misjudge which values count as
			// changed.
			try
			{
				syncObj = new object();
				obj = new SoapSigner(this, syncObj);
				obj.SetCanonicalizationMethod(1);
				obj.SetEmbedCertificateMode(1);
				obj.SetElementPrefix("");
				obj.SetDirty(false);
				obj.SetHashAlgorithm("SHA256");
				obj.SetServerAddress("");
				obj.SetProxyHost("");
				obj.SetSecurityHeaderIndex(-1);
				obj.SetSignatureType(1);
			}
			catch (SecureBlackboxErrorBase)
			{
			}


			// When the feature check passes, the key check is skipped for this instance's
			// lifetime. Otherwise a supplied key is checked immediately, so an invalid key fails
			// at construction rather than at first use.
			if (FeatureFlags.IsSupported())
			{
				rtk_pass = true;
			}
			else
			{
				if (rtk != null)
				{
					this.rtk = rtk;
					RuntimeKeyStore.CheckRuntimeKey(921, typeof(SOAPQuickSigner), rtk);
					rtk_pass = true;
					Neo.NeoOuterLayerEndpoint.SetRtk(rtk);
				}
			}
		}

		#endregion

		#region IDisposable
		private License lob = null;

		/// <summary>
		/// Only the license object and the signer are released. The signer is not set to null
		/// afterwards, so any member used after Dispose still reaches the disposed instance.
		/// </summary>
		private void MyDispose() {
			if (null != lob) {
				lob.Dispose();
				lob = null;
			}
			if (obj != null) obj.Dispose();
		}

		/// <summary>
		/// Managed resources are released only on the explicit Dispose path. With disposing false
		/// nothing is touched, because other objects may already have been finalized.
		/// </summary>
		protected virtual void Dispose(bool disposing) {
			if (disposing) {
				MyDispose();
			}
		}

		/// <summary>
		/// SuppressFinalize is called although the class declares no finalizer. It matters only for
		/// derived types that add one.
		/// </summary>
		public void Dispose() {
			Dispose(true);
			GC.SuppressFinalize(this);
		}
		#endregion

	#region Events

		public delegate void OnErrorHandler(object sender, SOAPQuickSignerErrorEventArgs e);

		///<summary>
		///	Information about errors during signing.
		///</summary>
		[Description("Information about errors during signing.")]
		public event OnErrorHandler OnError;

		public delegate void OnExternalSignHandler(object sender, SOAPQuickSignerExternalSignEventArgs e);

		///<summary>
		///	Handles remote or external signing initiated by the SignExternal method or other source.
		///</summary>
		[Description("Handles remote or external signing initiated by the SignExternal method or other source.")]
		public event OnExternalSignHandler OnExternalSign;

		public delegate void OnFormatElementHandler(object sender, SOAPQuickSignerFormatElementEventArgs e);

		///<summary>
		///	Reports the XML element that is currently being processed.
		///</summary>
		[Description("Reports the XML element that is currently being processed.")]
		public event OnFormatElementHandler OnFormatElement;

		public delegate void OnFormatTextHandler(object sender, SOAPQuickSignerFormatTextEventArgs e);

		///<summary>
		///	Reports XML text that is currently being processed.
		///</summary>
		[Description("Reports XML text that is currently being processed.")]
		public event OnFormatTextHandler OnFormatText;

		public delegate void OnNotificationHandler(object sender, SOAPQuickSignerNotificationEventArgs e);

		///<summary>
		///	This event notifies the application about an underlying control flow event.
		///</summary>
		[Description("This event notifies the application about an underlying control flow event.")]
		public event OnNotificationHandler OnNotification;

		public delegate void OnResolveReferenceHandler(object sender, SOAPQuickSignerResolveReferenceEventArgs e);

		///<summary>
		///	Asks the application to resolve a reference.
		///</summary>
		[Description("Asks the application to resolve a reference.")]
		public event OnResolveReferenceHandler OnResolveReference;

		public delegate void OnSupercoreInterceptHandler(object sender, SOAPQuickSignerSupercoreInterceptEventArgs e);

		///<summary>
		///	Allows to work with underlying SBB component.
		///</summary>
		[Description("Allows to work with underlying SBB component.")]
		public event OnSupercoreInterceptHandler OnSupercoreIntercept;

		public delegate void OnGetInnerXMLCompletedHandler(object sender, SOAPQuickSignerAsyncCompletedEventArgs e);
		public event OnGetInnerXMLCompletedHandler GetInnerXMLCompleted;

		public delegate void OnGetOuterXMLCompletedHandler(object sender, SOAPQuickSignerAsyncCompletedEventArgs e);
		public event OnGetOuterXMLCompletedHandler GetOuterXMLCompleted;

		public delegate void OnGetTextContentCompletedHandler(object sender, SOAPQuickSignerAsyncCompletedEventArgs e);
		public event OnGetTextContentCompletedHandler GetTextContentCompleted;

		public delegate void OnSetInnerXMLCompletedHandler(object sender, SOAPQuickSignerAsyncCompletedEventArgs e);
		public event OnSetInnerXMLCompletedHandler SetInnerXMLCompleted;

		public delegate void OnSetTextContentCompletedHandler(object sender, SOAPQuickSignerAsyncCompletedEventArgs e);
		public event OnSetTextContentCompletedHandler SetTextContentCompleted;

		public delegate void OnSignCompletedHandler(object sender, SOAPQuickSignerAsyncCompletedEventArgs e);
		public event OnSignCompletedHandler SignCompleted;

		public delegate void OnSignExternalCompletedHandler(object sender, SOAPQuickSignerAsyncCompletedEventArgs e);
		public event OnSignExternalCompletedHandler SignExternalCompleted;

	#endregion
	#region Session
		///<summary>
		/// Gets or sets an object that can be used to synchronize access to this component.
		///</summary>
		[Browsable(false)]
		[Description("Gets or sets an object that can be used to synchronize access to this component.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public object SyncRoot {
			// SyncRoot is held inside the signer's context slot, not in a field of this wrapper,
			// so setting it replaces whatever context the signer was holding.
			get { return obj.GetContext(); } 
			set { obj.SetContext(value); }
		}

		/*  Allows to work with underlying SBB component. */
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireSupercoreIntercept(int opId, string id, object sbbObj) {
			if (OnSupercoreIntercept != null) {
				SOAPQuickSignerSupercoreInterceptEventArgs e = new SOAPQuickSignerSupercoreInterceptEventArgs();
				e.Charset = obj.GetName();
				e._opId = opId;
				e._id = id;
				e._obj = sbbObj;
				try {
					OnSupercoreIntercept(this, e);
				}
				catch(Exception ex) {
					// An exception from the application's handler is not allowed to escape into
					// the signing engine. It is wrapped with code -1 and reported through OnError,
					// then stored with SetError so the engine can act on it after the callback
					// returns.
					SecureBlackboxErrorBase ukce = new SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the SupercoreIntercept event handler: " + ex.Message);
				if (OnError != null) {
					SOAPQuickSignerErrorEventArgs errorArgs = new SOAPQuickSignerErrorEventArgs();
					errorArgs._ErrorCode = ukce.GetErrorCode();
					errorArgs._Description = ukce.GetDescription();
					OnError(this, errorArgs);
				}
				obj.SetError(ukce);

				}
			}
		}

		/*  Information about errors during signing. */
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireError(int errorCode, string description) {
			if (OnError != null) {
				SOAPQuickSignerErrorEventArgs e = new SOAPQuickSignerErrorEventArgs();
				e.Charset = obj.GetName();
				e._ErrorCode = errorCode;
				e._Description = description;
				try {
					OnError(this, e);
				}
				catch(Exception ex) {
					// No nested OnError is raised here, because the failing handler is OnError
					// itself and calling it again could fail the same way. The wrapped error is
					// only stored.
					SecureBlackboxErrorBase ukce = new SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the Error event handler: " + ex.Message);
					obj.SetError(ukce);

				}
			}
		}

		/*  Handles remote or external signing initiated by the SignExternal method or other source. */
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireExternalSign(string operationId, string hashAlgorithm, string pars, string data, string[] signedData) {
			if (OnExternalSign != null) {
				SOAPQuickSignerExternalSignEventArgs e = new SOAPQuickSignerExternalSignEventArgs();
				e.Charset = obj.GetName();
				e._OperationId = operationId;
				e._HashAlgorithm = hashAlgorithm;
				e._Pars = pars;
				e._Data = data;
				// The one-element arrays act as by-reference parameters. Only index 0 is read
				// here, and only index 0 is written back after the handler runs, so each array
				// must have at least one element.
				e._SignedData = signedData[0];
				try {
					OnExternalSign(this, e);
				}
				catch(Exception ex) {
					SecureBlackboxErrorBase ukce = new SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the ExternalSign event handler: " + ex.Message);
				if (OnError != null) {
					SOAPQuickSignerErrorEventArgs errorArgs = new SOAPQuickSignerErrorEventArgs();
					errorArgs._ErrorCode = ukce.GetErrorCode();
					errorArgs._Description = ukce.GetDescription();
					OnError(this, errorArgs);
				}
				obj.SetError(ukce);

				}
				// The handler's SignedData is copied back into slot 0 even when the handler threw.
				// The caller then receives whatever value the handler had set before the
				// exception, or the original value if it set none.
				signedData[0] = e._SignedData;
			}
		}

		/*  Reports the XML element that is currently being processed. */
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireFormatElement(string[] startTagWhitespace, string[] endTagWhitespace, int level, string path, bool hasChildElements) {
			if (OnFormatElement != null) {
				SOAPQuickSignerFormatElementEventArgs e = new SOAPQuickSignerFormatElementEventArgs();
				e.Charset = obj.GetName();
				e._StartTagWhitespace = startTagWhitespace[0];
				e._EndTagWhitespace = endTagWhitespace[0];
				e._Level = level;
				e._Path = path;
				e._HasChildElements = hasChildElements;
				try {
					OnFormatElement(this, e);
				}
				catch(Exception ex) {
					SecureBlackboxErrorBase ukce = new SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the FormatElement event handler: " + ex.Message);
				if (OnError != null) {
					SOAPQuickSignerErrorEventArgs errorArgs = new SOAPQuickSignerErrorEventArgs();
					errorArgs._ErrorCode = ukce.GetErrorCode();
					errorArgs._Description = ukce.GetDescription();
					OnError(this, errorArgs);
				}
				obj.SetError(ukce);

				}
				// Both whitespace strings are written back unconditionally, after a handler
				// exception as well as after success. This lets the handler change the whitespace
				// emitted around the element's tags.
				startTagWhitespace[0] = e._StartTagWhitespace;
				endTagWhitespace[0] = e._EndTagWhitespace;
			}
		}

		/*  Reports XML text that is currently being processed. */
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireFormatText(string[] text, int textType, int level, string path) {
			if (OnFormatText != null) {
				SOAPQuickSignerFormatTextEventArgs e = new SOAPQuickSignerFormatTextEventArgs();
				e.Charset = obj.GetName();
				e._Text = text[0];
				e._TextType = textType;
				e._Level = level;
				e._Path = path;
				try {
					OnFormatText(this, e);
				}
				catch(Exception ex) {
					SecureBlackboxErrorBase ukce = new SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the FormatText event handler: " + ex.Message);
				if (OnError != null) {
					SOAPQuickSignerErrorEventArgs errorArgs = new SOAPQuickSignerErrorEventArgs();
					errorArgs._ErrorCode = ukce.GetErrorCode();
					errorArgs._Description = ukce.GetDescription();
					OnError(this, errorArgs);
				}
				obj.SetError(ukce);

				}
				// The handler may replace the text, and the edited value flows back to the caller
				// through slot 0.
				text[0] = e._Text;
			}
		}

		/*  This event notifies the application about an underlying control flow event. */
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireNotification(string eventID, string eventParam) {
			if (OnNotification != null) {
				SOAPQuickSignerNotificationEventArgs e = new SOAPQuickSignerNotificationEventArgs();
				e.Charset = obj.GetName();
				e._EventID = eventID;
				e._EventParam = eventParam;
				try {
					OnNotification(this, e);
				}
				catch(Exception ex) {
					SecureBlackboxErrorBase ukce = new SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the Notification event handler: " + ex.Message);
				if (OnError != null) {
					SOAPQuickSignerErrorEventArgs errorArgs = new SOAPQuickSignerErrorEventArgs();
					errorArgs._ErrorCode = ukce.GetErrorCode();
					errorArgs._Description = ukce.GetDescription();
					OnError(this, errorArgs);
				}
				obj.SetError(ukce);

				}
			}
		}

		/*  Asks the application to resolve a reference. */
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireResolveReference(int referenceIndex, string URI) {
			if (OnResolveReference != null) {
				SOAPQuickSignerResolveReferenceEventArgs e = new SOAPQuickSignerResolveReferenceEventArgs();
				e.Charset = obj.GetName();
				e._ReferenceIndex = referenceIndex;
				e._URI = URI;
				try {
					OnResolveReference(this, e);
				}
				catch(Exception ex) {
					SecureBlackboxErrorBase ukce = new SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the ResolveReference event handler: " + ex.Message);
				if (OnError != null) {
					SOAPQuickSignerErrorEventArgs errorArgs = new SOAPQuickSignerErrorEventArgs();
					errorArgs._ErrorCode = ukce.GetErrorCode();
					errorArgs._Description = ukce.GetDescription();
					OnError(this, errorArgs);
				}
				obj.SetError(ukce);

				}
			}
		}
		#endregion

	#region Methods
	
		/// <summary>
		/// Allows to add known namespaces and prefixes to the component.
		/// </summary>
		/// <param name="prefix">The prefix for the namespace.</param>
		/// <param name="URI">The URI of the namespace.</param>
		public void AddKnownNamespace(string prefix, string URI)
		{
			// This is the lazy key check that every public method repeats. It runs at most once
			// per instance, because rtk_pass stays true after the first success; if the check
			// throws, rtk_pass stays false and the next call checks again.
			if (!rtk_pass)
			{
				RuntimeKeyStore.CheckRuntimeKey(921, typeof(SOAPQuickSigner), rtk);
				rtk_pass = true;
			}
			try
			{
				obj.AddKnownNamespace(prefix, URI);
			}
			catch (SecureBlackboxErrorBase ex)
			{
				// Engine errors are rewrapped in the component-specific exception type, so callers
				// catch a single exception type for this class.
				throw new SecureBlackboxSOAPQuickSignerException(ex);
			}
		}
		
		
		///<summary>
		///	Registers a body reference in the instance.
		///</summary>                                                              
		///<param name="customId">An ID to assign to the reference explicitly</param>
		///<param name="autoGenerateId">Tells whether or not a unique ID should be generated for the reference</param>		
		///<remarks>	
		///	Use this method to include message body into signature.
		///</remarks>
		public int AddBodyReference(
				string customId,
				bool autoGenerateId
			)
		{
			if (!rtk_pass)
			{
				RuntimeKeyStore.CheckRuntimeKey(921, typeof(SOAPQuickSigner), rtk);
				rtk_pass = true;
			}
			try
			{
				return obj.AddBodyReference(customId, autoGenerateId);
			}
			catch (SecureBlackboxErrorBase ex)
			{
				throw new SecureBlackboxSOAPQuickSignerException(ex);
			}
		}

		///<summary>
		///	Registers a data reference in the instance.
		///</summary>                                                                        
		///<param name="dataURI">The URI of the data to include into signature.</param>
		///<param name="data">Binary data to be signed.</param>		
		///<remarks>	
		///	Use this method to include certain data directly into the signature.
		///</remarks>
		public int AddDataReference(
				string dataURI,
				byte[] data
			)
		{
			if (!rtk_pass)
			{
				RuntimeKeyStore.CheckRuntimeKey(921, typeof(SOAPQuickSigner), rtk);
				rtk_pass = true;
			}
			try
			{
				return obj.AddDataReference(dataURI, data);
			}
			catch (SecureBlackboxErrorBase ex)
			{
				throw new SecureBlackboxSOAPQuickSignerException(ex);
			}
		}

		///<summary>
		///	Registers a reference in the instance.
		///</summary>                                                              
		///<param name="customId">An ID to assign to the reference explicitly.</param>
		///<param name="autoGenerateId">Tells whether or not a unique ID should be generated for the reference.</param>
		///<param name="targetXmlElement">An XPath to the XML element to be referenced.</param>		
		///<remarks>	
		///	Use this method to include an XML fragment into the signature.
		///</remarks>
		public int AddReference(
				string targetXmlElement,
				string customId,
				bool autoGenerateId
			)
		{
			if (!rtk_pass)
			{
				RuntimeKeyStore.CheckRuntimeKey(921, typeof(SOAPQuickSigner), rtk);
				rtk_pass = true;
			}
			try
			{
				return obj.AddReference(targetXmlElement, customId, autoGenerateId);
			}
			catch (SecureBlackboxErrorBase ex)
			{
				throw new SecureBlackboxSOAPQuickSignerException(ex);
			}
		}

		///<summary>
		///	Sets component options.
		///</summary>                                                              
		///<param name="configurationString">A string specifying one or more configuration options for the component.</param>		
		///<remarks>	
		///	Sets various parameters specific to the component.
		///</remarks>
		public string Config(string configurationString)
		{
			if (!rtk_pass)
			{
				RuntimeKeyStore.CheckRuntimeKey(921, typeof(SOAPQuickSigner), rtk);
				rtk_pass = true;
			}
			// "NodeID" is answered locally and is never forwarded to the signer's configuration
			// handler.
			if (configurationString == "NodeID")
			{
				// This early return runs outside the try block, so an error from GetNodeId is not
				// wrapped in the component exception.
				return NodeInfo.NodeIdentity.GetNodeId();
			}
			try
			{
				return obj.HandleConfig(configurationString);
			}
			catch (SecureBlackboxErrorBase ex)
			{
				throw new SecureBlackboxSOAPQuickSignerException(ex);
			}
		}

		///<summary>
		///	Performs a custom action.
		///</summary>                                                     
		///<param name="actionID">ID of the action to be performed.</param>
		///<param name="actionParams">Action-specific parameters.</param>		
		///<remarks>	
		///	This method performs an action specific to the component that does not logically require a method of its own. 
		///	Both the action to be performed and parameters are passed as arguments.
		///</remarks>
		public string DoAction(
				string actionID,
				string actionParams
			)
		{
			if (!rtk_pass)
			{
				RuntimeKeyStore.CheckRuntimeKey(921, typeof(SOAPQuickSigner), rtk);
				rtk_pass = true;
			}
			try
			{
				return obj.DoAction(actionID, actionParams);
			}
			catch (SecureBlackboxErrorBase ex)
			{
				throw new SecureBlackboxSOAPQuickSignerException(ex);
			}
		}

		///<summary>
		///	Extracts and returns the data submitted for signing in asynchronous signing mode.
		///</summary>                                                                                                
		///<param name="asyncReply">An asynchronous reply sent by the signing service.</param>		
		public string ExtractAsyncData(string asyncReply)
		{
			if (!rtk_pass)
			{
				RuntimeKeyStore.CheckRuntimeKey(921, typeof(SOAPQuickSigner), rtk);
				rtk_pass = true;
			}
			try
			{
				return obj.ExtractAsyncData(asyncReply);
			}
			catch (SecureBlackboxErrorBase ex)
			{
				throw new SecureBlackboxSOAPQuickSignerException(ex);
			}
		}

		///<summary>
		///	Returns the inner XML content of the node specified by XPath.
		///</summary>                                                              
		///<param name="XPath">An XPath to the element.</param>		
		public string GetInnerXML(string XPath)
		{
			if (!rtk_pass)
			{
				RuntimeKeyStore.CheckRuntimeKey(921, typeof(SOAPQuickSigner), rtk);
				rtk_pass = true;
			}
			try
			{
				return obj.GetInnerXML(XPath);
			}
			catch (SecureBlackboxErrorBase ex)
			{
				throw new SecureBlackboxSOAPQuickSignerException(ex);
			}
		}

		/// <summary>Async version of the GetInnerXML method.</summary>
		/// <seealso cref="GetInnerXML"/>                                                              
		/// <param name="XPath">See the description of the GetInnerXML method for details.</param>
		public Task<string> GetInnerXMLAsync(string XPath)
		{
			if (!rtk_pass)
			{
				RuntimeKeyStore.CheckRuntimeKey(921, typeof(SOAPQuickSigner), rtk);
				rtk_pass = true;
			}
			// Only one asynchronous call may run per instance at a time. The guard reads and sets
			// asyncMethodName without a lock, so two threads starting calls together can both get
			// past it; callers must serialize their own starts.
			if (!string.IsNullOrEmpty(asyncMethodName))
				throw new InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
			asyncMethodName = "GetInnerXMLAsync";
			return Task.Factory.StartNew(() =>
			{
				string result = null;
 				SecureBlackboxErrorBase ukce = null;
				try
				{
					result = obj.GetInnerXML(XPath);
				}
				catch (SecureBlackboxErrorBase ex)
				{
					// SecureBlackboxErrorBase is rethrown here only when no GetInnerXMLCompleted
					// handler is attached. With one, the task completes normally with a null
					// result, and the failure is visible through the error code and description
					// in GetInnerXMLCompleted. Any other exception type escapes and faults the task.
					ukce = ex;
					if (GetInnerXMLCompleted == null) throw new SecureBlackboxSOAPQuickSignerException(ex);
				}
				finally
				{
					// The in-flight marker is cleared in finally, before the completed event is
					// raised. A handler can therefore start the next asynchronous call from inside
					// the callback without getting the "not yet completed" error.
					asyncMethodName = "";
					if (GetInnerXMLCompleted != null)
					{
						SOAPQuickSignerAsyncCompletedEventArgs completedEventArgs = new SOAPQuickSignerAsyncCompletedEventArgs();
						if (ukce != null)
						{
							completedEventArgs._ErrorCode = ukce.GetErrorCode();
							completedEventArgs._Description = ukce.GetDescription();
						}
						// The completed event runs on the task's worker thread, not on the thread
						// that called GetInnerXMLAsync. A handler that touches UI state has to
						// marshal back itself.
						GetInnerXMLCompleted(this, completedEventArgs);
					}
				}
				return result;
			});
		}

		///<summary>
		///	Returns the outer XML content of the node specified by XPath.
		///</summary>                                                              
		///<param name="XPath">An XPath to the element.</param>		
		public string GetOuterXML(string XPath)
		{
			if (!rtk_pass)
			{
				RuntimeKeyStore.CheckRuntimeKey(921, typeof(SOAPQuickSigner), rtk);
				rtk_pass = true;
			}
			try
			{
				return obj.GetOuterXML(XPath);
			}
			catch (SecureBlackboxErrorBase ex)
			{
				throw new SecureBlackboxSOAPQuickSignerException(ex);
			}
		}

		/// <summary>Async version of the GetOuterXML method.</summary>
		/// <seealso cref="GetOuterXML"/>                                                              
		/// <param name="XPath">See the description of the GetOuterXML method for details.</param>
		public Task<string> GetOuterXMLAsync(string XPath)
		{
			if (!rtk_pass)
			{
				RuntimeKeyStore.CheckRuntimeKey(921, typeof(SOAPQuickSigner), rtk);
				rtk_pass = true;
			}
			if (!string.IsNullOrEmpty(asyncMethodName))
				throw new InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
			asyncMethodName = "GetOuterXMLAsync";
			return Task.Factory.StartNew(() =>
			{
				string result = null;
 				SecureBlackboxErrorBase ukce = null;
				try
				{
					result = obj.GetOuterXML(XPath);
				}
				catch (SecureBlackboxErrorBase ex)
				{
					ukce = ex;
					if (GetOuterXMLCompleted == null) throw new SecureBlackboxSOAPQuickSignerException(ex);
				}
				finally
				{
					asyncMethodName = "";
					if (GetOuterXMLCompleted != null)
					{
						SOAPQuickSignerAsyncCompletedEventArgs completedEventArgs = new SOAPQuickSignerAsyncCompletedEventArgs();
						if (ukce != null)
						{
							completedEventArgs._ErrorCode = ukce.GetErrorCode();
							completedEventArgs._Description = ukce.GetDescription();
						}
						GetOuterXMLCompleted(this, completedEventArgs);
					}
				}
				return result;
			});
		}

		///<summary>
		///	Returns the text content of the node specified by XPath.
		///</summary>                                                              
		///<param name="XPath">An XPath to the element.</param>		
		public string GetTextContent(string XPath)
		{
			if (!rtk_pass)
			{
				RuntimeKeyStore.CheckRuntimeKey(921, typeof(SOAPQuickSigner), rtk);
				rtk_pass = true;
			}
			try
			{
				return obj.GetTextContent(XPath);
			}
			catch (SecureBlackboxErrorBase ex)
			{
				throw new SecureBlackboxSOAPQuickSignerException(ex);
			}
		}

		/// <summary>Async version of the GetTextContent method.</summary>
		/// <seealso cref="GetTextContent"/>                                                              
		/// <param name="XPath">See the description of the GetTextContent method for details.</param>
		public Task<string> GetTextContentAsync(string XPath)
		{
			if (!rtk_pass)
			{
				RuntimeKeyStore.CheckRuntimeKey(921, typeof(SOAPQuickSigner), rtk);
				rtk_pass = true;
			}
			if (!string.IsNullOrEmpty(asyncMethodName))
				throw new InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
			asyncMethodName = "GetTextContentAsync";
			return Task.Factory.StartNew(() =>
			{
				string result = null;
 				SecureBlackboxErrorBase ukce = null;
				try
				{
					result = obj.GetTextContent(XPath);
				}
				catch (SecureBlackboxErrorBase ex)
				{
					ukce = ex;
					if (GetTextContentCompleted == null) throw new SecureBlackboxSOAPQuickSignerException(ex);
				}
				finally
				{
					asyncMethodName = "";
					if (GetTextContentCompleted != null)
					{
						SOAPQuickSignerAsyncCompletedEventArgs completedEventArgs = new SOAPQuickSignerAsyncCompletedEventArgs();
						if (ukce != null)
						{
							completedEventArgs._ErrorCode = ukce.GetErrorCode();
							completedEventArgs._Description = ukce.GetDescription();
						}
						GetTextContentCompleted(this, completedEventArgs);
					}
				}
				return result;
			});
		}

		///<summary>
		///	Returns the component to its initial state.
		///</summary>
		public void Reset()
		{
			if (!rtk_pass)
			{
				RuntimeKeyStore.CheckRuntimeKey(921, typeof(SOAPQuickSigner), rtk);
				rtk_pass = true;
			}
			try
			{
				// Reset is forwarded to the signer. The cached runtime key and rtk_pass are left
				// untouched, so the key is not checked again after a reset.
				obj.Reset();
			}
			catch (SecureBlackboxErrorBase ex)
			{
				throw new SecureBlackboxSOAPQuickSignerException(ex);
			}
		}

		///<summary>
		///	Sets the internal XML content of the specified node.
		///</summary>                                                              
		///<param name="XPath">An XPath to the element.</param>		
		///<param name="value">The new value of the inner XML content.</param>		
		public void SetInnerXML(string XPath, string value)
		{
			if (!rtk_pass)
			{
				RuntimeKeyStore.CheckRuntimeKey(921, typeof(SOAPQuickSigner), rtk);
				rtk_pass = true;
			}
			try
			{
				obj.SetInnerXML(XPath, value);
			}
			catch (SecureBlackboxErrorBase ex)
			{
				throw new SecureBlackboxSOAPQuickSignerException(ex);
			}
		}

		/// <summary>Async version of the SetInnerXML method.</summary>
		/// <seealso cref="SetInnerXML"/>                                                              
		/// <param name="XPath">See the description of the SetInnerXML method for details.</param>
		/// <param name="value">See the description of the SetInnerXML method for details.</param>
		public Task SetInnerXMLAsync(string XPath, string value)
		{
			if (!rtk_pass)
			{
				RuntimeKeyStore.CheckRuntimeKey(921, typeof(SOAPQuickSigner), rtk);
				rtk_pass = true;
			}
			if (!string.IsNullOrEmpty(asyncMethodName))
				throw new InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
			asyncMethodName = "SetInnerXMLAsync";
			return Task.Factory.StartNew(() =>
			{
				SecureBlackboxErrorBase ukce = null;
				try
				{
					obj.SetInnerXML(XPath, value);
				}
				catch (SecureBlackboxErrorBase ex)
				{
					ukce = ex;
					if (SetInnerXMLCompleted == null) throw new SecureBlackboxSOAPQuickSignerException(ex);
				}
				finally
				{
					asyncMethodName = "";
					if (SetInnerXMLCompleted != null)
					{
						SOAPQuickSignerAsyncCompletedEventArgs completedEventArgs = new SOAPQuickSignerAsyncCompletedEventArgs();
						if (ukce != null)
						{
							completedEventArgs._ErrorCode = ukce.GetErrorCode();
							completedEventArgs._Description = ukce.GetDescription();
						}
						SetInnerXMLCompleted(this, completedEventArgs);
					}
				}
			});
		}

		///<summary>
		///	Sets the text content of the specified node.
		///</summary>                                                              
		///<param name="XPath">An XPath to the element.</param>		
		///<param name="value">The new value of the text content.</param>		
		public void SetTextContent(string XPath, string value)
		{
			if (!rtk_pass)
			{
				RuntimeKeyStore.CheckRuntimeKey(921, typeof(SOAPQuickSigner), rtk);
				rtk_pass = true;
			}
			try
			{
				obj.SetTextContent(XPath, value);
			}
			catch (SecureBlackboxErrorBase ex)
			{
				throw new SecureBlackboxSOAPQuickSignerException(ex);
			}
		}

		/// <summary>Async version of the SetTextContent method.</summary>
		/// <seealso cref="SetTextContent"/>                                                              
		/// <param name="XPath">See the description of the SetTextContent method for details.</param>
		/// <param name="value">See the description of the SetTextContent method for details.</param>
		public Task SetTextContentAsync(string XPath, string value)
		{
			if (!rtk_pass)
			{
				RuntimeKeyStore.CheckRuntimeKey(921, typeof(SOAPQuickSigner), rtk);
				rtk_pass = true;
			}
			if (!string.IsNullOrEmpty(asyncMethodName))
				throw new InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
			asyncMethodName = "SetTextContentAsync";
			return Task.Factory.StartNew(() =>
			{
				SecureBlackboxErrorBase ukce = null;
				try
				{
					obj.SetTextContent(XPath, value);
				}
				catch (SecureBlackboxErrorBase ex)
				{
					ukce = ex;
					if (SetTextContentCompleted == null) throw new SecureBlackboxSOAPQuickSignerException(ex);
				}
				finally
				{
					asyncMethodName = "";
					if (SetTextContentCompleted != null)
					{
						SOAPQuickSignerAsyncCompletedEventArgs completedEventArgs = new SOAPQuickSignerAsyncCompletedEventArgs();
						if (ukce != null)
						{
							completedEventArgs._ErrorCode = ukce.GetErrorCode();
							completedEventArgs._Description = ukce.GetDescription();
						}
						SetTextContentCompleted(this, completedEventArgs);
					}
				}
			});
		}

		///<summary>
		///	Executes the signing operation.
		///</summary>
		public void Sign()
		{
			if (!rtk_pass)
			{
				RuntimeKeyStore.CheckRuntimeKey(921, typeof(SOAPQuickSigner), rtk);
				rtk_pass = true;
			}
			try
			{
				// Sign runs synchronously on the calling thread. Events such as FormatElement and
				// ExternalSign therefore fire on that same thread during the call.
				obj.Sign2();
			}
			catch (SecureBlackboxErrorBase ex)
			{
				throw new SecureBlackboxSOAPQuickSignerException(ex);
			}
		}

		/// <summary>Async version of the Sign method.</summary>
		/// <seealso cref="Sign"/>
		public Task SignAsync()
		{
			if (!rtk_pass)
			{
				RuntimeKeyStore.CheckRuntimeKey(921, typeof(SOAPQuickSigner), rtk);
				rtk_pass = true;
			}
			if (!string.IsNullOrEmpty(asyncMethodName))
				throw new InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
			asyncMethodName = "SignAsync";
			return Task.Factory.StartNew(() =>
			{
				SecureBlackboxErrorBase ukce = null;
				try
				{
					// The asynchronous variant runs the same Sign2 call on a pool thread, so every
					// event handler it triggers also runs there.
					obj.Sign2();
				}
				catch (SecureBlackboxErrorBase ex)
				{
					ukce = ex;
					if (SignCompleted == null) throw new SecureBlackboxSOAPQuickSignerException(ex);
				}
				finally
				{
					asyncMethodName = "";
					if (SignCompleted != null)
					{
						SOAPQuickSignerAsyncCompletedEventArgs completedEventArgs = new SOAPQuickSignerAsyncCompletedEventArgs();
						if (ukce != null)
						{
							completedEventArgs._ErrorCode = ukce.GetErrorCode();
							completedEventArgs._Description = ukce.GetDescription();
						}
						SignCompleted(this, completedEventArgs);
					}
				}
			});
		}

		///<summary>
		///	Executes the first phase of the signing operation and prepares the document for external signing.
		///</summary>
		public string SignAsyncBegin()
		{
			if (!rtk_pass)
			{
				RuntimeKeyStore.CheckRuntimeKey(921, typeof(SOAPQuickSigner), rtk);
				rtk_pass = true;
			}
			try
			{
				// SignAsyncBegin is the first half of remote signing. It returns data for an
				// external service, and that service's reply must later go to SignAsyncEnd on an
				// instance that still holds the same document state.
				return obj.SignAsyncBegin();
			}
			catch (SecureBlackboxErrorBase ex)
			{
				throw new SecureBlackboxSOAPQuickSignerException(ex);
			}
		}
		
		///<summary>
		///	Concludes the signing operation launched with the SignAsyncBegin call.
		///</summary>
		///<param name="asyncReply">An asynchronous reply created by an external signing service.</param>		
		public void SignAsyncEnd(string asyncReply)
		{
			if (!rtk_pass)
			{
				RuntimeKeyStore.CheckRuntimeKey(921, typeof(SOAPQuickSigner), rtk);
				rtk_pass = true;
			}
			try
			{
				// This call completes the operation begun by SignAsyncBegin. It takes the external
				// service's reply as-is; its contents are interpreted by the signer, not by this
				// method.
				obj.SignAsyncEnd(asyncReply);
			}
			catch (SecureBlackboxErrorBase ex)
			{
				throw new SecureBlackboxSOAPQuickSignerException(ex);
			}
		}

		///<summary>
		///	Performs external signing of the document.
		///</summary>
		public void SignExternal()
		{
			if (!rtk_pass)
			{
				RuntimeKeyStore.CheckRuntimeKey(921, typeof(SOAPQuickSigner), rtk);
				rtk_pass = true;
			}
			try
			{
				// External signing delegates the actual signature computation to the
				// OnExternalSign handler.
				obj.SignExternal();
			}
			catch (SecureBlackboxErrorBase ex)
			{
				throw new SecureBlackboxSOAPQuickSignerException(ex);
			}
		}

		/// <summary>Async version of the SignExternal method.</summary>
		/// <seealso cref="SignExternal"/>
		public Task SignExternalAsync()
		{
			if (!rtk_pass)
			{
				RuntimeKeyStore.CheckRuntimeKey(921, typeof(SOAPQuickSigner), rtk);
				rtk_pass = true;
			}
			if (!string.IsNullOrEmpty(asyncMethodName))
				throw new InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
			asyncMethodName = "SignExternalAsync";
			return Task.Factory.StartNew(() =>
			{
				SecureBlackboxErrorBase ukce = null;
				try
				{
					obj.SignExternal();
				}
				catch (SecureBlackboxErrorBase ex)
				{
					ukce = ex;
					if (SignExternalCompleted == null) throw new SecureBlackboxSOAPQuickSignerException(ex);
				}
				finally
				{
					asyncMethodName = "";
					if (SignExternalCompleted != null)
					{
						SOAPQuickSignerAsyncCompletedEventArgs completedEventArgs = new SOAPQuickSignerAsyncCompletedEventArgs();
						if (ukce != null)
						{
							completedEventArgs._ErrorCode = ukce.GetErrorCode();
							completedEventArgs._Description = ukce.GetDescription();
						}
						SignExternalCompleted(this, completedEventArgs);
					}
				}
			});
		}
	#endregion
	#region Configuration Properties
	
		///<summary>
		/// Provides access to external signing and DC parameters.
		///</summary>
		[Category("SOAPQuickSigner")]
		[Description("Provides access to external signing and DC parameters.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Browsable(true)]
		[ReadOnly(true)]
		public ExternalCrypto ExternalCrypto 
		{
			get {
				try { 
					// The getter builds a new ExternalCrypto wrapper on every read. Wrappers
					// obtained separately are different objects, even though they share the same
					// underlying settings.
					ExternalCryptoSettings retVal = (ExternalCryptoSettings)obj.GetAsyncDocument();
					return retVal != null ? new ExternalCrypto(retVal) : null;
				} catch (SecureBlackboxErrorBase ex) { 
					throw new SecureBlackboxSOAPQuickSignerException(ex); 
				} 
			} 
		}
		
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeExternalCrypto()
		{
			// ExternalCrypto is never written by the designer, since the property is read-only and
			// exposes only runtime state.
			return false;
		}

		///<summary>
		///	A list of references to the data to be signed.
		///</summary>
		[Category("SOAPQuickSigner")]
		[Description("A list of references to the data to be signed.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Browsable(false)]
		public XMLReferenceList References
		{
			get
			{
				try {
					ReferenceCollection retVal = (ReferenceCollection)obj.GetReferences();
					// The reference list is wrapped with the same two flags that the signing chain
					// uses. Unlike most members, an engine error here becomes the general
					// SecureBlackboxException rather than the component-specific type.
					return retVal != null ? new XMLReferenceList(retVal, false, 0) : null;
				}
				catch (SecureBlackboxErrorBase ex) { 
	                throw new SecureBlackboxException(ex); 
				} 
			}
		}

		///<summary>
		///	The certificate to be used for signing.
		///</summary>
		///<remarks>
		///	Use this property to select a signing certificate.
		///</remarks>
		[Category("SOAPQuickSigner")]
		[Description("The certificate to be used for signing.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		public Certificate SigningCertificate
		{
			get
			{
				try {
					CertificateEntry retVal = (CertificateEntry)obj.GetSigningCertificate();
					return retVal != null ? new Certificate(retVal) : null;
				}
				catch (SecureBlackboxErrorBase ex) { 
					throw new SecureBlackboxSOAPQuickSignerException(ex); 
				} 
			}
			set
			{
				try {
					// A null certificate is passed through as null, which clears the signing
					// certificate. A non-null one is unwrapped down to the engine's certificate
					// object.
					obj.SetSigningCertificate(value != null ? value.Unwrap() : null);
				}
				catch (SecureBlackboxErrorBase ex) {
					throw new SecureBlackboxSOAPQuickSignerException(ex); 
				}
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeSigningCertificate()
		{
			// The designer serializes the certificate only when one is set. Each check calls the
			// getter, which allocates a new wrapper.
			return (SigningCertificate != null);
		}

		///<summary>
		///	The signing certificate chain.
		///</summary>
		[Category("SOAPQuickSigner")]
		[Description("The signing certificate chain.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Browsable(false)]
		public CertificateList SigningChain
		{
			get
			{
				try {
					CertificateList2 retVal = (CertificateList2)obj.GetSigningChain();
                    return retVal != null ? new CertificateList(retVal, false, 0) : null;
				}
				catch (SecureBlackboxErrorBase ex) { 
	                throw new SecureBlackboxException(ex); 
				} 
			}
			set
			{
				try {
	                // The chain is accepted only as the engine's own list type. Assigning null
	                // clears the chain.
	                obj.SetSigningChain(value != null ? (CertificateList2)value.GetUnderlyingObject() : null); 
				}
				catch (SecureBlackboxErrorBase ex) { 
					throw new SecureBlackboxException(ex); 
				}
			}
		}

		///<summary>
		///	Specifies XML canonicalization method to use.
		///</summary>
		///<remarks>
		///	This property contains the canonicalization method used to canonicalize the XML document before signing.
		///</remarks>
		[Category("SOAPQuickSigner")]
		[DefaultValue(SOAPQuickSignerCanonicalizationMethods.cxcmCanon)]
		[Description("Specifies XML canonicalization method to use.")]
		[Browsable(true)]
		public SOAPQuickSignerCanonicalizationMethods CanonicalizationMethod
		{
			get
			{
				// The enum value and the engine's integer are converted with plain casts, so an
				// engine value that has no enum member comes back as an unnamed enum value rather
				// than as an error.
				try { return (SOAPQuickSignerCanonicalizationMethods)obj.GetCanonicalizationMethod(); } catch (SecureBlackboxErrorBase ex) { throw new SecureBlackboxSOAPQuickSignerException(ex); }
			}
			set
			{
				try { obj.SetCanonicalizationMethod((int)value); } catch (SecureBlackboxErrorBase ex) { throw new SecureBlackboxSOAPQuickSignerException(ex); }
			}
		}

		///<summary>
		///	Controls the certificate disposition within the signature.
		///</summary>
		///<remarks>
		///	This property controls the way in which the supplied SigningCertificate is to be placed within the signature.
		///</remarks>
		[Category("SOAPQuickSigner")]
		[DefaultValue(SOAPQuickSignerEmbedCertificateMethods.cwecInBinarySecurityToken)]
		[Description("Controls the certificate disposition within the signature.")]
		[Browsable(true)]
		public SOAPQuickSignerEmbedCertificateMethods EmbedCertificateMethod
		{
			get
			{
				try { return (SOAPQuickSignerEmbedCertificateMethods)obj.GetEmbedCertificateMode(); } catch (SecureBlackboxErrorBase ex) { throw new SecureBlackboxSOAPQuickSignerException(ex); }
			}
			set
			{
				try { obj.SetEmbedCertificateMode((int)value); } catch (SecureBlackboxErrorBase ex) { throw new SecureBlackboxSOAPQuickSignerException(ex); }
			}
		}

		///<summary>
		///	Specifies XML encoding.
		///</summary>
		///<remarks>
		///	Use this property to specify the encoding to be used while generating XML signature.
		///</remarks>
		[Category("SOAPQuickSigner")]
		[DefaultValue("")]
		[Description("Specifies XML encoding.")]
		[Browsable(true)]
		public string Encoding
		{
			get
			{
				try { return (string)obj.GetElementPrefix(); } catch (SecureBlackboxErrorBase ex) { throw new SecureBlackboxSOAPQuickSignerException(ex); }
			}
			set
			{
				try { obj.SetElementPrefix(value); } catch (SecureBlackboxErrorBase ex) { throw new SecureBlackboxSOAPQuickSignerException(ex); }
			}
		}

		///<summary>
		///	Reserved.
		///</summary>
		///<remarks>
		///	Reserved.
		///</remarks>
		[Category("SOAPQuickSigner")]
		[DefaultValue(false)]
		[Description("Reserved.")]
		[Browsable(true)]
		public bool FIPSMode
		{
			get
			{
				try { return (bool)obj.GetDirty(); } catch (SecureBlackboxErrorBase ex) { throw new SecureBlackboxSOAPQuickSignerException(ex); }
			}
			set
			{
				try { obj.SetDirty(value); } catch (SecureBlackboxErrorBase ex) { throw new SecureBlackboxSOAPQuickSignerException(ex); }
			}
		}

		///<summary>
		///	Specifies the hash algorithm to be used.
		///</summary>
		///<remarks>
		///	Specifies the hash (digest) algorithm to use when signing.
		///</remarks>
		[Category("SOAPQuickSigner")]
		[DefaultValue("SHA256")]
		[Description("Specifies the hash algorithm to be used.")]
		[Browsable(true)]
		public string HashAlgorithm
		{
			get
			{
				try { return (string)obj.GetHashAlgorithm(); } catch (SecureBlackboxErrorBase ex) { throw new SecureBlackboxSOAPQuickSignerException(ex); }
			}
			set
			{
				try { obj.SetHashAlgorithm(value); } catch (SecureBlackboxErrorBase ex) { throw new SecureBlackboxSOAPQuickSignerException(ex); }
			}
		}

		///<summary>
		///	Specifies the SOAP message to be signed.
		///</summary>
		///<remarks>
		///	Specifies the file that contains a SOAP message to be signed.
		///</remarks>
		[DefaultValue("")]
		[Category("SOAPQuickSigner")]
		[Description("Specifies the SOAP message to be signed.")]
		[Browsable(true)]
		public string InputFile
		{
			get
			{
				try { return (string)obj.GetServerAddress(); } catch (SecureBlackboxErrorBase ex) { throw new SecureBlackboxSOAPQuickSignerException(ex); }
			}
			set
			{
				try { obj.SetServerAddress(value); } catch (SecureBlackboxErrorBase ex) { throw new SecureBlackboxSOAPQuickSignerException(ex); }
			}
		}

		///<summary>
		///	A stream containing the SOAP message to be signed.
		///</summary>
		[Category("SOAPQuickSigner")]
		[DefaultValue(null)]
		[Description("A stream containing the SOAP message to be signed.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		public System.IO.Stream InputStream
		{
			get
			{
				// The caller keeps ownership of the stream. This wrapper never disposes it, and
				// the stream's lifetime must cover the signing call.
				try { return (System.IO.Stream)obj.GetCertificateStream(); } catch (SecureBlackboxErrorBase ex) { throw new SecureBlackboxSOAPQuickSignerException(ex); }
			}
			set
			{
				try { obj.SetCertificateStream(value); } catch (SecureBlackboxErrorBase ex) { throw new SecureBlackboxSOAPQuickSignerException(ex); }
			}
		}

		///<summary>
		///	A file where the signed SOAP message will be saved.
		///</summary>
		///<remarks>
		///	Specifies the file where the signed SOAP message will be saved.
		///</remarks>
		[DefaultValue("")]
		[Category("SOAPQuickSigner")]
		[Description("A file where the signed SOAP message will be saved.")]
		[Browsable(true)]
		public string OutputFile
		{
			get
			{
				try { return (string)obj.GetProxyHost(); } catch (SecureBlackboxErrorBase ex) { throw new SecureBlackboxSOAPQuickSignerException(ex); }
			}
			set
			{
				try { obj.SetProxyHost(value); } catch (SecureBlackboxErrorBase ex) { throw new SecureBlackboxSOAPQuickSignerException(ex); }
			}
		}

		///<summary>
		///	A stream to write the signed SOAP message to.
		///</summary>
		[Category("SOAPQuickSigner")]
		[DefaultValue(null)]
		[Description("A stream to write the signed SOAP message to.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		public System.IO.Stream OutputStream
		{
			get
			{
				// As with the input stream, the stream is only stored, and the caller must keep it
				// open until signing has written to it.
				try { return (System.IO.Stream)obj.GetInputStream(); } catch (SecureBlackboxErrorBase ex) { throw new SecureBlackboxSOAPQuickSignerException(ex); }
			}
			set
			{
				try { obj.SetInputStream(value); } catch (SecureBlackboxErrorBase ex) { throw new SecureBlackboxSOAPQuickSignerException(ex); }
			}
		}

		///<summary>
		///	Specifies the SecurityHeader index.
		///</summary>
		[DefaultValue(-1)]
		[Category("SOAPQuickSigner")]
		[Description("Specifies the SecurityHeader index.")]
		[Browsable(true)]
		public int SecurityHeaderIndex
		{
			get
			{
				try { return (int)obj.GetSecurityHeaderIndex(); } catch (SecureBlackboxErrorBase ex) { throw new SecureBlackboxSOAPQuickSignerException(ex); }
			}
			set
			{
				// The default of -1 matches the value set in the constructor. The accepted range
				// is decided by the signer, not checked here.
				try { obj.SetSecurityHeaderIndex((int)value); } catch (SecureBlackboxErrorBase ex) { throw new SecureBlackboxSOAPQuickSignerException(ex); }
			}
		}

		///<summary>
		///	The SOAP signature type to use.
		///</summary>
		///<remarks>
		///	This property specifies the type of the SOAP signature to be produced by the component.
		///</remarks>
		[DefaultValue(SOAPQuickSignerSignatureTypes.sstWSSSignature)]
		[Category("SOAPQuickSigner")]
		[Description("The SOAP signature type to use.")]
		[Browsable(true)]
		public SOAPQuickSignerSignatureTypes SignatureType
		{
			get
			{
				try { return (SOAPQuickSignerSignatureTypes)obj.GetSignatureType(); } catch (SecureBlackboxErrorBase ex) { throw new SecureBlackboxSOAPQuickSignerException(ex); }
			}
			set
			{
				try { obj.SetSignatureType((int)value); } catch (SecureBlackboxErrorBase ex) { throw new SecureBlackboxSOAPQuickSignerException(ex); }
			}
		}
		#endregion

	}
}
