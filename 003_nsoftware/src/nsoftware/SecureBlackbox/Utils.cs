using System;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using System.ComponentModel.Design;
using System.IO;
using System.Resources;
using System.Drawing.Design;
using Core;
using System.Threading.Tasks;

namespace nsoftware.SecureBlackbox {
	/// <summary>
	/// Facade over a single Core.MultipartMessage: every public operation first checks the runtime
	/// licence key, then forwards to that object and turns Core errors into public exception types.
	/// </summary>
	public class Utils : IDisposable, Core.IMessageEvents3, Core.ISupercoreEvents {
		// 
		// The one and only underlying object.
		//
		private Core.MultipartMessage obj;
		private object syncObj;
		private string rtk;
		private bool rtk_pass;

		private static readonly object licenseManagerLock = new object ();

		private System.ComponentModel.License lob;

		private static object httpCtx = null;

		private static object GetHttpContextBase () {
			return null;
		}

		private static object GetHttpContext () {
			try {
				// A context set in httpCtx takes priority; any exception while looking one up
				// yields null instead of propagating.
				return httpCtx != null ? httpCtx : GetHttpContextBase ();
			} catch {
				return null;
			}
		}

		public Utils ()
			:this (null, null)
		{
		}

        public Utils(string rtk)
			:this(null, rtk)
        {
        }

		public Utils (IContainer container)
			:this(container, null)
		{
		}

		private string asyncMethodName = "";
		public Utils (IContainer container, string rtk) {
			if (container != null) {
				// Registering with the container lets the container dispose this instance together
				// with its other components.
				container.Add ((IComponent)this);
			}
			// The endpoint connection is made before the inner object is created and before any
			// key is checked, so it happens even if a later step fails.
			Neo.NeoOuterLayerEndpoint.ConnectToSupercore();

			try {
				syncObj = new object ();
				obj = new Core.MultipartMessage (this, syncObj);
				}
			catch (Core.SecureBlackboxErrorBase) {
				
			}

			// When the feature check passes, key validation is skipped entirely and no key is
			// stored or forwarded.
			if (Core.FeatureFlags.IsSupported ()) {
				rtk_pass = true;
				return;
			}
		
			// A key given to the constructor is validated at once, so a bad key fails at
			// construction rather than at the first method call, and the key is then forwarded to
			// the endpoint.
			if (rtk != null) {
				this.rtk = rtk;
				Core.RuntimeKeyStore.ValidateKey (101, typeof(Utils), rtk);
				rtk_pass = true;
				Neo.NeoOuterLayerEndpoint.SetRtk (rtk);
				return;
			}
			
		}

		/// <summary>
		/// The licence object is nulled after disposal so a second Dispose does not release it
		/// twice.
		/// </summary>
		private void MyDispose () {
			if (lob != null) {
				lob.Dispose ();
				lob = null;
			}
			if (obj != null) {
				obj.Dispose ();
			}
		}

		public delegate void OnErrorHandler(object sender, UtilsErrorEventArgs e);
		public delegate void OnLoadMultipartFromBytesCompletedHandler(object sender, UtilsAsyncCompletedEventArgs e);
		public delegate void OnLoadMultipartFromFileCompletedHandler(object sender, UtilsAsyncCompletedEventArgs e);
		public delegate void OnLoadMultipartFromStreamCompletedHandler(object sender, UtilsAsyncCompletedEventArgs e);
		public delegate void OnNotificationHandler(object sender, UtilsNotificationEventArgs e);
		public delegate void OnSupercoreInterceptHandler(object sender, UtilsSupercoreInterceptEventArgs e);
		
		


		[DescriptionAttribute ("Runtime license key (derived automatically from the development license).")]
		[CategoryAttribute ("Utils")]
		[BrowsableAttribute (false)]
		[DefaultValueAttribute ("")]
		[DesignerSerializationVisibility (DesignerSerializationVisibility.Content)]

		public string RuntimeLicense {
			get {
                // A key that is already set is returned without consulting the key store again.
                if (rtk != null && rtk.Length > 0)
                {
                    return rtk;
                }
                // Any failure to fetch a key from the store is swallowed; the property then
                // returns "" rather than throwing.
                try {
					int hint = 0;
					rtk = Core.RuntimeKeyStore.GetKey (101, typeof(Utils), ref hint);
					}
				catch (Exception) {
					
				}
				// Only a non-empty key found in the store is passed on to the endpoint.
				if (!String.IsNullOrEmpty(rtk)) {
					Neo.NeoOuterLayerEndpoint.SetRtk (rtk);
				}
				// Callers never see null from this getter; a missing key comes back as "".
				return rtk != null ? rtk : "";
				}
			set {
				// The value "-" is a sentinel that clears the stored key and also clears the key
				// held by the endpoint.
				if (value == "-")
				{
					rtk = null;
					Neo.NeoOuterLayerEndpoint.SetRtk ("");
					return;
				}
				// Null or empty values are ignored, so assigning "" leaves any current key in
				// place; only "-" clears it.
				if (value != null && value.Length > 0) {
					rtk = value;
					Neo.NeoOuterLayerEndpoint.SetRtk (rtk);
				}
				}
			}

		/// <summary>
		/// Managed resources are released only when called from Dispose; a finalizer path with
		/// disposing false does nothing.
		/// </summary>
		protected virtual void Dispose (bool disposing) {
			if (disposing) {
				MyDispose ();
			}
		}

		public void Dispose () {
			Dispose (true);
			// No finalizer work remains once Dispose has run, so finalization is suppressed.
			GC.SuppressFinalize (this);
		}
		
		
		
		[DescriptionAttribute ("Allows to work with underlying SBB component.")]
		public event OnSupercoreInterceptHandler OnSupercoreIntercept;

		[DescriptionAttribute ("Informs about errors during cryptographic operations.")]
		public event OnErrorHandler OnError;

		[DescriptionAttribute ("This event notifies the application about an underlying control flow event.")]
		public event OnNotificationHandler OnNotification;

		public event OnLoadMultipartFromBytesCompletedHandler LoadMultipartFromBytesCompleted;

		public event OnLoadMultipartFromFileCompletedHandler LoadMultipartFromFileCompleted;

		public event OnLoadMultipartFromStreamCompletedHandler LoadMultipartFromStreamCompleted;

		///<summary>Gets or sets an object that can be used to synchronize access to this component.</summary>
		[DescriptionAttribute ("Gets or sets an object that can be used to synchronize access to this component.")]
		[DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Hidden)]
		[BrowsableAttribute(false)]
		public object SyncRoot {
			get { 
				// SyncRoot is stored on the inner object, not in this class, so it reads back
				// whatever the inner object holds.
				return obj.GetContext();
			}
			set {
				obj.SetContext(value);
			}
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireSupercoreIntercept(int opId, string id, object sbbObj) {
			if(OnSupercoreIntercept != null) {
				UtilsSupercoreInterceptEventArgs args = new UtilsSupercoreInterceptEventArgs();
				// Every event argument object is given the inner object's name as its Charset
				// before the handler runs.
				args.Charset = obj.GetName();
				args._opId = opId;
				args._id = id;
				args._obj = sbbObj;
				try {
					OnSupercoreIntercept(this, args);
				} catch(Exception e) {
					// A handler exception is not allowed to escape into the caller of this method;
					// it is wrapped with code -1, reported through OnError if one is attached, and
					// recorded on the inner object.
					var errOb = new Core.SecureBlackboxErrorBase(e, -1, "An unhandled error occurred in the SupercoreIntercept event handler: "+e.Message);
					if (OnError != null) {
						var eArgs = new UtilsErrorEventArgs();
						eArgs._ErrorCode = errOb.GetErrorCode();
						eArgs._Description = errOb.GetDescription();
						OnError(this, eArgs);
					}
					obj.SetError(errOb);
				}
			}
		}
		

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireError(int errorCode, string description) {
			if(OnError != null) {
				UtilsErrorEventArgs args = new UtilsErrorEventArgs();
				args.Charset = obj.GetName();
				args._ErrorCode = errorCode;
				args._Description = description;
				try {
					OnError(this, args);
				} catch(Exception e) {
					// Unlike the other Fire methods, a failure inside the Error handler is only
					// recorded on the inner object and is not sent back to OnError, which would
					// raise it again.
					var errOb = new Core.SecureBlackboxErrorBase(e, -1, "An unhandled error occurred in the Error event handler: "+e.Message);
					obj.SetError(errOb);
				}
			}
		}
		

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireNotification(string eventID, string eventParam) {
			if(OnNotification != null) {
				UtilsNotificationEventArgs args = new UtilsNotificationEventArgs();
				args.Charset = obj.GetName();
				args._EventID = eventID;
				args._EventParam = eventParam;
				try {
					OnNotification(this, args);
				} catch(Exception e) {
					// A handler exception is wrapped with code -1, reported through OnError if
					// attached, and recorded on the inner object instead of propagating.
					var errOb = new Core.SecureBlackboxErrorBase(e, -1, "An unhandled error occurred in the Notification event handler: "+e.Message);
					if (OnError != null) {
						var eArgs = new UtilsErrorEventArgs();
						eArgs._ErrorCode = errOb.GetErrorCode();
						eArgs._Description = errOb.GetDescription();
						OnError(this, eArgs);
					}
					obj.SetError(errOb);
				}
			}
		}
		
		
		
		/// <summary>Lists the content of the multipart message.</summary>
		[BrowsableAttribute (false)]
		[CategoryAttribute ("Utils")]
		[DescriptionAttribute ("Lists the content of the multipart message.")]
		[DesignerSerializationVisibility (DesignerSerializationVisibility.Content)]
		public MultipartMessagePartList MultipartMessage {
			get { try {
				Core.PartList v = (obj.GetParts ());
				// A fresh wrapper is built on each read, and null is returned when the inner
				// object has no part list.
				return v!= null ? new MultipartMessagePartList (v, false, 0 ) : null;
				}
			catch(Core.SecureBlackboxErrorBase ex) {
				// Core errors are rethrown as the public SecureBlackboxException so callers never
				// see the Core exception type.
				throw new SecureBlackboxException (ex);
			}}
		set { try {
				// Assigning null passes null through to the inner object rather than an empty
				// list.
				obj.SetParts (value != null ? (Core.PartList) value.GetUnderlyingObject() : null);
				}
			catch(Core.SecureBlackboxErrorBase ex) {
				throw new SecureBlackboxException (ex);
			}}
		}

		/// <summary>A current list of (name, value) pairs.</summary>
		[CategoryAttribute ("Utils")]
		[DesignerSerializationVisibility (DesignerSerializationVisibility.Visible)]
		[BrowsableAttribute (false)]
		[DescriptionAttribute ("A current list of (name, value) pairs.")]
		public StringNameValuePairList NameValuePairs {get { try {
				Core.StringNameValuePairCollection v = (obj.GetNameValues ());
				// A fresh wrapper is built on each read; null is returned when there is no pair
				// list.
				return v!= null ? new StringNameValuePairList (v, false, 0 ) : null;
				}
			catch(Core.SecureBlackboxErrorBase ex) {
				throw new SecureBlackboxException (ex);
			}}
		}

		///Methods 
		
	
		
		
		
		/// <summary>
		/// Adds the passed bytes to the message as a new part.
		/// </summary>
		/// <param name="data">The the content of the part.</param>
		public int AddPartFromBytes (byte[] data) {
			// The key check runs lazily, on the first call, when the constructor did not pass it;
			// once it succeeds rtk_pass stays true, so later calls skip validation. The same guard
			// opens every public method.
			if (!rtk_pass) {
				Core.RuntimeKeyStore.ValidateKey (101, typeof(Utils), rtk); 
				rtk_pass = true;
			}
			try {
				int ret_val = obj.AddPartFromBytes(data);
				return ret_val;
			}
			catch(Core.SecureBlackboxErrorBase ex) {
				// Core errors are rethrown as SecureBlackboxUtilsException; other exception types
				// pass through unchanged. Every wrapped method follows this pattern.
				throw new SecureBlackboxUtilsException (ex);
			}
		}

		
		
		
		/// <summary>
		/// Adds a file to the message as a new part.
		/// </summary>
		/// <param name="fileName">The path to the file.</param>
		public int AddPartFromFile (string fileName) {
			if (!rtk_pass) {
				Core.RuntimeKeyStore.ValidateKey (101, typeof(Utils), rtk); 
				rtk_pass = true;
			}
			try {
				int ret_val = obj.AddPartFromFile(fileName);
				return ret_val;
			}
			catch(Core.SecureBlackboxErrorBase ex) {
				throw new SecureBlackboxUtilsException (ex);
			}
		}

		
		
		
		/// <summary>
		/// Adds the content of the stream to the message as a new part.
		/// </summary>
		/// <param name="stream">A stream.</param>
		/// <param name="closeStream">Set this parameter to true to close the stream after it is processed, or false to leave the stream intact.</param>
		public int AddPartFromStream (System.IO.Stream stream, bool closeStream) {
			if (!rtk_pass) {
				Core.RuntimeKeyStore.ValidateKey (101, typeof(Utils), rtk); 
				rtk_pass = true;
			}
			try {
				int ret_val = obj.AddPartFromStream(stream, closeStream);
				return ret_val;
			}
			catch(Core.SecureBlackboxErrorBase ex) {
				throw new SecureBlackboxUtilsException (ex);
			}
		}

		
		
		
		/// <summary>
		/// Performs the Base64 decoding.
		/// </summary>
		/// <param name="value">A Base64-encoded string to decode.</param>
		/// <param name="useURLEncoding">True to use alternative encoding compatible with URLs and file paths, false otherwise.</param>
		public byte[] Base64Decode (string value, bool useURLEncoding) {
			if (!rtk_pass) {
				Core.RuntimeKeyStore.ValidateKey (101, typeof(Utils), rtk); 
				rtk_pass = true;
			}
			try {
				byte[] ret_val = obj.Base64Decode(value, useURLEncoding);
				return ret_val;
			}
			catch(Core.SecureBlackboxErrorBase ex) {
				throw new SecureBlackboxUtilsException (ex);
			}
		}

		
		
		
		/// <summary>
		/// Performs the Base64 encoding.
		/// </summary>
		/// <param name="bytes">An array of bytes to encode.</param>
		/// <param name="useURLEncoding">True to use alternative encoding compatible with URLs and file paths, false otherwise.</param>
		public string Base64Encode (byte[] bytes, bool useURLEncoding) {
			if (!rtk_pass) {
				Core.RuntimeKeyStore.ValidateKey (101, typeof(Utils), rtk); 
				rtk_pass = true;
			}
			try {
				string ret_val = obj.Base64Encode(bytes, useURLEncoding);
				return ret_val;
			}
			catch(Core.SecureBlackboxErrorBase ex) {
				throw new SecureBlackboxUtilsException (ex);
			}
		}

		
		
		
		/// <summary>
		/// Performs the Base64 encoding that splits the result into lines.
		/// </summary>
		/// <param name="bytes">An array of bytes to encode.</param>
		/// <param name="lineLen">The maximal allowed line size, in bytes.</param>
		public string Base64EncodeLines (byte[] bytes, int lineLen) {
			if (!rtk_pass) {
				Core.RuntimeKeyStore.ValidateKey (101, typeof(Utils), rtk); 
				rtk_pass = true;
			}
			try {
				string ret_val = obj.Base64EncodeLines(bytes, lineLen);
				return ret_val;
			}
			catch(Core.SecureBlackboxErrorBase ex) {
				throw new SecureBlackboxUtilsException (ex);
			}
		}

		
		
		
		/// <summary>
		/// Allows to control various aspects of component's operation and obtain specific information about it.
		/// </summary>
		/// <param name="configurationString">The configuration command to send to the component.</param>
		public string Config (string configurationString) {

			if (!rtk_pass) {
				Core.RuntimeKeyStore.ValidateKey (101, typeof(Utils), rtk); 
				rtk_pass = true;
			}
			// The "NodeID" request is answered here and never reaches the inner object's config
			// handler.
			if (configurationString == "NodeID") {
				return NodeInfo.NodeIdentity.GetNodeId ();
			}

			try {
				string ret_val = obj.HandleConfig(configurationString);
				return ret_val;
			}
			catch(Core.SecureBlackboxErrorBase ex) {
				throw new SecureBlackboxUtilsException (ex);
			}
		}

		
		
		
		/// <summary>
		/// Converts a date to LDAP-syntax string.
		/// </summary>
		/// <param name="value">A date to convert.</param>
		public string DateToString (System.DateTime value) {
			if (!rtk_pass) {
				Core.RuntimeKeyStore.ValidateKey (101, typeof(Utils), rtk); 
				rtk_pass = true;
			}
			try {
				string ret_val = obj.DateToString(value);
				return ret_val;
			}
			catch(Core.SecureBlackboxErrorBase ex) {
				throw new SecureBlackboxUtilsException (ex);
			}
		}

		
		
		
		/// <summary>
		/// Performs an additional action.
		/// </summary>
		/// <param name="actionID">The identifier of the action.</param>
		/// <param name="actionParams">The parameters of the action.</param>
		public string DoAction (string actionID, string actionParams) {
			if (!rtk_pass) {
				Core.RuntimeKeyStore.ValidateKey (101, typeof(Utils), rtk); 
				rtk_pass = true;
			}
			try {
				string ret_val = obj.DoAction(actionID, actionParams);
				return ret_val;
			}
			catch(Core.SecureBlackboxErrorBase ex) {
				throw new SecureBlackboxUtilsException (ex);
			}
		}

		
		
		
		/// <summary>
		/// Retrieves the description of an error.
		/// </summary>
		/// <param name="errorCode">The code of the error to retrieve a message for.</param>
		public string GetErrorDescription (int errorCode) {
			if (!rtk_pass) {
				Core.RuntimeKeyStore.ValidateKey (101, typeof(Utils), rtk); 
				rtk_pass = true;
			}
			try {
				string ret_val = obj.GetErrorDescription(errorCode);
				return ret_val;
			}
			catch(Core.SecureBlackboxErrorBase ex) {
				throw new SecureBlackboxUtilsException (ex);
			}
		}

		
		
		
		/// <summary>
		/// Returns the DNS hostname of the local machine.
		/// </summary>
		public string GetLocalDNSName () {
			if (!rtk_pass) {
				Core.RuntimeKeyStore.ValidateKey (101, typeof(Utils), rtk); 
				rtk_pass = true;
			}
			try {
				string ret_val = obj.GetLocalDNSName();
				return ret_val;
			}
			catch(Core.SecureBlackboxErrorBase ex) {
				throw new SecureBlackboxUtilsException (ex);
			}
		}

		
		
		
		/// <summary>
		/// Retrieves the IP address(es) of the local machine.
		/// </summary>
		/// <param name="IPv6">True to return IPv6 address, false to return IPv4.</param>
		public string GetLocalIP (bool IPv6) {
			if (!rtk_pass) {
				Core.RuntimeKeyStore.ValidateKey (101, typeof(Utils), rtk); 
				rtk_pass = true;
			}
			try {
				string ret_val = obj.GetLocalIP(IPv6);
				return ret_val;
			}
			catch(Core.SecureBlackboxErrorBase ex) {
				throw new SecureBlackboxUtilsException (ex);
			}
		}

		
		
		
		/// <summary>
		/// Retrieves the IP addresses of the local machine.
		/// </summary>
		/// <param name="IPv4">True to retrieve IPv4, false to skip</param>
		/// <param name="IPv6">True to retrieve IPv6, false to skip.</param>
		public string GetLocalIPs (bool IPv4, bool IPv6) {
			if (!rtk_pass) {
				Core.RuntimeKeyStore.ValidateKey (101, typeof(Utils), rtk); 
				rtk_pass = true;
			}
			try {
				string ret_val = obj.GetLocalIPs(IPv4, IPv6);
				return ret_val;
			}
			catch(Core.SecureBlackboxErrorBase ex) {
				throw new SecureBlackboxUtilsException (ex);
			}
		}

		
		
		
		/// <summary>
		/// Returns the content of the specified message part.
		/// </summary>
		/// <param name="index">Zero-based index of the message part to return.</param>
		public byte[] GetPartToBytes (int index) {
			if (!rtk_pass) {
				Core.RuntimeKeyStore.ValidateKey (101, typeof(Utils), rtk); 
				rtk_pass = true;
			}
			try {
				byte[] ret_val = obj.GetPartBytes(index);
				return ret_val;
			}
			catch(Core.SecureBlackboxErrorBase ex) {
				throw new SecureBlackboxUtilsException (ex);
			}
		}

		
		
		
		/// <summary>
		/// Returns the content of the specified message part.
		/// </summary>
		/// <param name="index">Zero-based index of the message part to return.</param>
		/// <param name="fileName">Full path to the file to write the data to.</param>
		public void GetPartToFile (int index, string fileName) {
			if (!rtk_pass) {
				Core.RuntimeKeyStore.ValidateKey (101, typeof(Utils), rtk); 
				rtk_pass = true;
			}
			try {
				obj.SavePartToFile(index, fileName);
			}
			catch(Core.SecureBlackboxErrorBase ex) {
				throw new SecureBlackboxUtilsException (ex);
			}
		}

		
		
		
		/// <summary>
		/// Returns the content of the specified message part.
		/// </summary>
		/// <param name="index">Zero-based index of the message part to return.</param>
		/// <param name="stream">A stream to write the data to.</param>
		public void GetPartToStream (int index, System.IO.Stream stream) {
			if (!rtk_pass) {
				Core.RuntimeKeyStore.ValidateKey (101, typeof(Utils), rtk); 
				rtk_pass = true;
			}
			try {
				obj.SavePartToStream(index, stream);
			}
			catch(Core.SecureBlackboxErrorBase ex) {
				throw new SecureBlackboxUtilsException (ex);
			}
		}

		
		
		
		/// <summary>
		/// Resolves the IP address of a given host.
		/// </summary>
		/// <param name="hostName">Host name to resolve.</param>
		/// <param name="IPv6">True to return IPv6 addresses, false to return IPv4. If IPv6 is true, any IPv6 available will be returned. If it is false, only IPv4 addresses are returned.</param>
		/// <param name="DNSMode">DNS mode to use for address resolution.</param>
		/// <param name="DNSServers">IP addresses of DNS servers to use for hostname lookup.</param>
		/// <param name="timeout">Hostname lookup timeout, in seconds.</param>
		public string GetRemoteIP (string hostName, bool IPv6, int DNSMode, string DNSServers, int timeout) {
			if (!rtk_pass) {
				Core.RuntimeKeyStore.ValidateKey (101, typeof(Utils), rtk); 
				rtk_pass = true;
			}
			try {
				string ret_val = obj.GetRemoteIP(hostName, IPv6, DNSMode, DNSServers, timeout);
				return ret_val;
			}
			catch(Core.SecureBlackboxErrorBase ex) {
				throw new SecureBlackboxUtilsException (ex);
			}
		}

		
		
		
		/// <summary>
		/// Retrieves the IP addresses of a given host.
		/// </summary>
		/// <param name="hostName">Host name to resolve.</param>
		/// <param name="IPv4">True to retrieve IPv4, false to skip</param>
		/// <param name="IPv6">True to retrieve IPv6, false to skip.</param>
		/// <param name="DNSMode">DNS mode to use for address resolution.</param>
		/// <param name="DNSServers">IP addresses of DNS servers to use for hostname lookup.</param>
		/// <param name="timeout">Hostname lookup timeout, in seconds.</param>
		public string GetRemoteIPs (string hostName, bool IPv4, bool IPv6, int DNSMode, string DNSServers, int timeout) {
			if (!rtk_pass) {
				Core.RuntimeKeyStore.ValidateKey (101, typeof(Utils), rtk); 
				rtk_pass = true;
			}
			try {
				string ret_val = obj.GetRemoteIPs(hostName, IPv4, IPv6, DNSMode, DNSServers, timeout);
				return ret_val;
			}
			catch(Core.SecureBlackboxErrorBase ex) {
				throw new SecureBlackboxUtilsException (ex);
			}
		}

		
		
		
		/// <summary>
		/// Retrieves the value of the (name, value) pair with a specific name.
		/// </summary>
		/// <param name="name">The name of the pair.</param>
		public string GetValueByName (string name) {
			if (!rtk_pass) {
				Core.RuntimeKeyStore.ValidateKey (101, typeof(Utils), rtk); 
				rtk_pass = true;
			}
			try {
				string ret_val = obj.GetValueByName(name);
				return ret_val;
			}
			catch(Core.SecureBlackboxErrorBase ex) {
				throw new SecureBlackboxUtilsException (ex);
			}
		}

		
		
		
		/// <summary>
		/// Performs the hex decoding.
		/// </summary>
		/// <param name="value">A hexadecimal string to convert.</param>
		public byte[] HexDecode (string value) {
			if (!rtk_pass) {
				Core.RuntimeKeyStore.ValidateKey (101, typeof(Utils), rtk); 
				rtk_pass = true;
			}
			try {
				byte[] ret_val = obj.HexDecode(value);
				return ret_val;
			}
			catch(Core.SecureBlackboxErrorBase ex) {
				throw new SecureBlackboxUtilsException (ex);
			}
		}

		
		
		
		/// <summary>
		/// Performs the hex encoding.
		/// </summary>
		/// <param name="bytes">An array of bytes to encode.</param>
		public string HexEncode (byte[] bytes) {
			if (!rtk_pass) {
				Core.RuntimeKeyStore.ValidateKey (101, typeof(Utils), rtk); 
				rtk_pass = true;
			}
			try {
				string ret_val = obj.HexEncode(bytes);
				return ret_val;
			}
			catch(Core.SecureBlackboxErrorBase ex) {
				throw new SecureBlackboxUtilsException (ex);
			}
		}

		
		
		
		/// <summary>
		/// Returns the index of the (name, value) pair with a specific name.
		/// </summary>
		/// <param name="name">The name of the pair.</param>
		public int IndexOfName (string name) {
			if (!rtk_pass) {
				Core.RuntimeKeyStore.ValidateKey (101, typeof(Utils), rtk); 
				rtk_pass = true;
			}
			try {
				int ret_val = obj.IndexOfName(name);
				return ret_val;
			}
			catch(Core.SecureBlackboxErrorBase ex) {
				throw new SecureBlackboxUtilsException (ex);
			}
		}

		
		
		
		/// <summary>
		/// Loads a multipart/form-data, multipart/mixed, or multipart/alternative message from a provided array of bytes.
		/// </summary>
		/// <param name="contentType">The content type of the message.</param>
		/// <param name="data">An array of bytes containing the message to load.</param>
		public void LoadMultipartFromBytes (string contentType, byte[] data) {
			if (!rtk_pass) {
				Core.RuntimeKeyStore.ValidateKey (101, typeof(Utils), rtk); 
				rtk_pass = true;
			}
			try {
				obj.LoadMultipartFromBytes(contentType, data);
			}
			catch(Core.SecureBlackboxErrorBase ex) {
				throw new SecureBlackboxUtilsException (ex);
			}
		}
		
		
		public Task LoadMultipartFromBytesAsync (string contentType, byte[] data) {
			if (!rtk_pass) {
				Core.RuntimeKeyStore.ValidateKey (101, typeof(Utils), rtk); 
				rtk_pass = true;
			}

			// Only one asynchronous load may be in flight per instance, because all three Async
			// methods share asyncMethodName; a second call of any of them before the first
			// finishes throws InvalidOperationException before any work is queued.
			if (!String.IsNullOrEmpty(asyncMethodName)) {
				throw new InvalidOperationException("The previous call to '"+asyncMethodName+"' has not yet completed.");
			}
			asyncMethodName = "LoadMultipartFromBytesAsync";
			
			// The work runs on a task pool thread, so Completed handlers are raised on that thread
			// rather than on the caller's.
			return Task.Factory.StartNew(() => {

				Core.SecureBlackboxErrorBase exOb = null;
				
					try {
						obj.LoadMultipartFromBytes(contentType, data);
						return;
					}
					catch(Core.SecureBlackboxErrorBase ex) {
						// The error is kept rather than rethrown, so the returned Task completes
						// normally; the outcome reaches the caller only through the ErrorCode and
						// Description of the Completed event arguments.
						exOb = ex;
						return;
					}
					finally {
						// The name is cleared in finally, before the completion event is raised,
						// so a Completed handler can start the next asynchronous load without
						// hitting the in-progress check.
						asyncMethodName = "";
						if(this.LoadMultipartFromBytesCompleted != null) {
							var args = new UtilsAsyncCompletedEventArgs();
							if (exOb != null) {
								args._ErrorCode = exOb.GetErrorCode();
								args._Description = exOb.GetDescription();
							}
							this.LoadMultipartFromBytesCompleted(this, args);
						}
					}
				
			});
		}
		
		
		/// <summary>
		/// Loads a multipart/form-data, multipart/mixed, or multipart/alternative message from a file.
		/// </summary>
		/// <param name="contentType">The content type of the message.</param>
		/// <param name="fileName">The path to the file that contains the message to load.</param>
		public void LoadMultipartFromFile (string contentType, string fileName) {
			if (!rtk_pass) {
				Core.RuntimeKeyStore.ValidateKey (101, typeof(Utils), rtk); 
				rtk_pass = true;
			}
			try {
				obj.LoadMultipartFromFile(contentType, fileName);
			}
			catch(Core.SecureBlackboxErrorBase ex) {
				throw new SecureBlackboxUtilsException (ex);
			}
		}
		
		
		public Task LoadMultipartFromFileAsync (string contentType, string fileName) {
			if (!rtk_pass) {
				Core.RuntimeKeyStore.ValidateKey (101, typeof(Utils), rtk); 
				rtk_pass = true;
			}

			if (!String.IsNullOrEmpty(asyncMethodName)) {
				throw new InvalidOperationException("The previous call to '"+asyncMethodName+"' has not yet completed.");
			}
			asyncMethodName = "LoadMultipartFromFileAsync";
			
			return Task.Factory.StartNew(() => {

				Core.SecureBlackboxErrorBase exOb = null;
				
					try {
						obj.LoadMultipartFromFile(contentType, fileName);
						return;
					}
					catch(Core.SecureBlackboxErrorBase ex) {
						exOb = ex;
						return;
					}
					finally {
						// The slot is cleared before the event is raised, so a handler may start
						// another asynchronous load from inside LoadMultipartFromFileCompleted.
						asyncMethodName = "";
						if(this.LoadMultipartFromFileCompleted != null) {
							var args = new UtilsAsyncCompletedEventArgs();
							if (exOb != null) {
								args._ErrorCode = exOb.GetErrorCode();
								args._Description = exOb.GetDescription();
							}
							this.LoadMultipartFromFileCompleted(this, args);
						}
					}
				
			});
		}
		
		
		/// <summary>
		/// Loads a multipart/form-data, multipart/mixed, or multipart/alternative message from a stream.
		/// </summary>
		/// <param name="contentType">The content type of the message.</param>
		/// <param name="stream">The stream that contains the message to load.</param>
		public void LoadMultipartFromStream (string contentType, System.IO.Stream stream) {
			if (!rtk_pass) {
				Core.RuntimeKeyStore.ValidateKey (101, typeof(Utils), rtk); 
				rtk_pass = true;
			}
			try {
				obj.LoadMultipartFromStream(contentType, stream);
			}
			catch(Core.SecureBlackboxErrorBase ex) {
				throw new SecureBlackboxUtilsException (ex);
			}
		}
		
		
		public Task LoadMultipartFromStreamAsync (string contentType, System.IO.Stream stream) {
			if (!rtk_pass) {
				Core.RuntimeKeyStore.ValidateKey (101, typeof(Utils), rtk); 
				rtk_pass = true;
			}

			if (!String.IsNullOrEmpty(asyncMethodName)) {
				throw new InvalidOperationException("The previous call to '"+asyncMethodName+"' has not yet completed.");
			}
			asyncMethodName = "LoadMultipartFromStreamAsync";
			
			return Task.Factory.StartNew(() => {

				Core.SecureBlackboxErrorBase exOb = null;
				
					try {
						obj.LoadMultipartFromStream(contentType, stream);
						return;
					}
					catch(Core.SecureBlackboxErrorBase ex) {
						exOb = ex;
						return;
					}
					finally {
						// The slot is cleared before the event is raised, so a handler may start
						// another asynchronous load from inside LoadMultipartFromStreamCompleted.
						asyncMethodName = "";
						if(this.LoadMultipartFromStreamCompleted != null) {
							var args = new UtilsAsyncCompletedEventArgs();
							if (exOb != null) {
								args._ErrorCode = exOb.GetErrorCode();
								args._Description = exOb.GetDescription();
							}
							this.LoadMultipartFromStreamCompleted(this, args);
						}
					}
				
			});
		}
		
		
		/// <summary>
		/// Loads several (name, value) pairs from the given string.
		/// </summary>
		/// <param name="data">The string to load values from.</param>
		/// <param name="format">The format of the passed string.</param>
		/// <param name="nameValueSeparator">A character to use to separate names and values.</param>
		/// <param name="pairSeparator">A character to separate pairs.</param>
		/// <param name="trimValues">True to remove any preceding and trailing space characters from each (name, value) pair value.</param>
		public void LoadNameValuePairs (string data, string format, string nameValueSeparator, string pairSeparator, bool trimValues) {
			if (!rtk_pass) {
				Core.RuntimeKeyStore.ValidateKey (101, typeof(Utils), rtk); 
				rtk_pass = true;
			}
			try {
				obj.LoadNameValuePairs(data, format, nameValueSeparator, pairSeparator, trimValues);
			}
			catch(Core.SecureBlackboxErrorBase ex) {
				throw new SecureBlackboxUtilsException (ex);
			}
		}

		
		
		
		/// <summary>
		/// Decodes an OID (ASN.1 Object Identifier) from raw array of bytes.
		/// </summary>
		/// <param name="bytes">An array of bytes comprising the OID.</param>
		public string OidToString (byte[] bytes) {
			if (!rtk_pass) {
				Core.RuntimeKeyStore.ValidateKey (101, typeof(Utils), rtk); 
				rtk_pass = true;
			}
			try {
				string ret_val = obj.OidToString(bytes);
				return ret_val;
			}
			catch(Core.SecureBlackboxErrorBase ex) {
				throw new SecureBlackboxUtilsException (ex);
			}
		}

		
		
		
		/// <summary>
		/// Removes the (name, value) pair with a specific name.
		/// </summary>
		/// <param name="name">The name of the pair.</param>
		public bool RemoveNameValuePair (string name) {
			if (!rtk_pass) {
				Core.RuntimeKeyStore.ValidateKey (101, typeof(Utils), rtk); 
				rtk_pass = true;
			}
			try {
				bool ret_val = obj.RemoveNameValuePair(name);
				return ret_val;
			}
			catch(Core.SecureBlackboxErrorBase ex) {
				throw new SecureBlackboxUtilsException (ex);
			}
		}

		
		
		
		/// <summary>
		/// Resets the component to its default state.
		/// </summary>
		public void Reset () {
			if (!rtk_pass) {
				Core.RuntimeKeyStore.ValidateKey (101, typeof(Utils), rtk); 
				rtk_pass = true;
			}
			try {
				obj.Reset();
			}
			catch(Core.SecureBlackboxErrorBase ex) {
				throw new SecureBlackboxUtilsException (ex);
			}
		}

		
		
		
		/// <summary>
		/// Saves the component's current Content-Type.
		/// </summary>
		public string SaveMultipartContentType () {
			if (!rtk_pass) {
				Core.RuntimeKeyStore.ValidateKey (101, typeof(Utils), rtk); 
				rtk_pass = true;
			}
			try {
				string ret_val = obj.GetContentType();
				return ret_val;
			}
			catch(Core.SecureBlackboxErrorBase ex) {
				throw new SecureBlackboxUtilsException (ex);
			}
		}

		
		
		
		/// <summary>
		/// Saves the component's content to an array of bytes.
		/// </summary>
		/// <param name="multipartMode">A mode in which the message is to be saved.</param>
		public byte[] SaveMultipartToBytes (int multipartMode) {
			if (!rtk_pass) {
				Core.RuntimeKeyStore.ValidateKey (101, typeof(Utils), rtk); 
				rtk_pass = true;
			}
			try {
				byte[] ret_val = obj.SaveMultipartToBytes(multipartMode);
				return ret_val;
			}
			catch(Core.SecureBlackboxErrorBase ex) {
				throw new SecureBlackboxUtilsException (ex);
			}
		}

		
		
		
		/// <summary>
		/// Saves the component's content to a file.
		/// </summary>
		/// <param name="multipartMode">A mode in which the message is to be saved.</param>
		/// <param name="fileName">The full path to the file to save the content to.</param>
		public void SaveMultipartToFile (int multipartMode, string fileName) {
			if (!rtk_pass) {
				Core.RuntimeKeyStore.ValidateKey (101, typeof(Utils), rtk); 
				rtk_pass = true;
			}
			try {
				obj.SaveMultipartToFile(multipartMode, fileName);
			}
			catch(Core.SecureBlackboxErrorBase ex) {
				throw new SecureBlackboxUtilsException (ex);
			}
		}

		
		
		
		/// <summary>
		/// Saves the component's content to a stream.
		/// </summary>
		/// <param name="multipartMode">A mode in which the message is to be saved.</param>
		/// <param name="stream">A stream to save the content to.</param>
		public void SaveMultipartToStream (int multipartMode, System.IO.Stream stream) {
			if (!rtk_pass) {
				Core.RuntimeKeyStore.ValidateKey (101, typeof(Utils), rtk); 
				rtk_pass = true;
			}
			try {
				obj.SaveMultipartToStream(multipartMode, stream);
			}
			catch(Core.SecureBlackboxErrorBase ex) {
				throw new SecureBlackboxUtilsException (ex);
			}
		}

		
		
		
		/// <summary>
		/// Serializes the list of (name, value) pairs to the string.
		/// </summary>
		/// <param name="format">The serialization format.</param>
		/// <param name="nameValueSeparator">A character to use to separate names and values.</param>
		/// <param name="pairSeparator">A character to separate pairs.</param>
		public string SaveNameValuePairs (string format, string nameValueSeparator, string pairSeparator) {
			if (!rtk_pass) {
				Core.RuntimeKeyStore.ValidateKey (101, typeof(Utils), rtk); 
				rtk_pass = true;
			}
			try {
				string ret_val = obj.SaveNameValuePairs(format, nameValueSeparator, pairSeparator);
				return ret_val;
			}
			catch(Core.SecureBlackboxErrorBase ex) {
				throw new SecureBlackboxUtilsException (ex);
			}
		}

		
		
		
		/// <summary>
		/// Sets the value of the (name, value) pair with a specific name.
		/// </summary>
		/// <param name="name">The name of the pair.</param>
		/// <param name="value">The value of the pair.</param>
		public int SetValueByName (string name, string value) {
			if (!rtk_pass) {
				Core.RuntimeKeyStore.ValidateKey (101, typeof(Utils), rtk); 
				rtk_pass = true;
			}
			try {
				int ret_val = obj.SetValueByName(name, value);
				return ret_val;
			}
			catch(Core.SecureBlackboxErrorBase ex) {
				throw new SecureBlackboxUtilsException (ex);
			}
		}

		
		
		
		/// <summary>
		/// Decodes the passed array of bytes into a string using the specified encoding.
		/// </summary>
		/// <param name="bytes">An array of bytes containing a string to decode.</param>
		/// <param name="encoding">The name of the encoding to use. The following are supported: ASCII (7-bit ASCII), Unicode (16-bit universal encoding, default), UTF-8 (8-bit universal encoding).</param>
		public string StringDecode (byte[] bytes, string encoding) {
			if (!rtk_pass) {
				Core.RuntimeKeyStore.ValidateKey (101, typeof(Utils), rtk); 
				rtk_pass = true;
			}
			try {
				string ret_val = obj.BytesToString(bytes, encoding);
				return ret_val;
			}
			catch(Core.SecureBlackboxErrorBase ex) {
				throw new SecureBlackboxUtilsException (ex);
			}
		}

		
		
		
		/// <summary>
		/// Encodes the passed string into an array of bytes using the specified encoding.
		/// </summary>
		/// <param name="value">A string to encode.</param>
		/// <param name="encoding">The name of the encoding to use. The following are supported: ASCII (7-bit ASCII), Unicode (16-bit universal encoding, default), UTF-8 (8-bit universal encoding).</param>
		public byte[] StringEncode (string value, string encoding) {
			if (!rtk_pass) {
				Core.RuntimeKeyStore.ValidateKey (101, typeof(Utils), rtk); 
				rtk_pass = true;
			}
			try {
				byte[] ret_val = obj.StringEncode(value, encoding);
				return ret_val;
			}
			catch(Core.SecureBlackboxErrorBase ex) {
				throw new SecureBlackboxUtilsException (ex);
			}
		}

		
		
		
		/// <summary>
		/// Converts an LDAP-syntax string to a date.
		/// </summary>
		/// <param name="value">A string to convert.</param>
		public System.DateTime StringToDate (string value) {
			if (!rtk_pass) {
				Core.RuntimeKeyStore.ValidateKey (101, typeof(Utils), rtk); 
				rtk_pass = true;
			}
			try {
				System.DateTime ret_val = obj.StringToDate(value);
				return ret_val;
			}
			catch(Core.SecureBlackboxErrorBase ex) {
				throw new SecureBlackboxUtilsException (ex);
			}
		}

		
		
		
		/// <summary>
		/// Encodes an OID (ASN.1 Object Identifier) from string to a raw array of bytes.
		/// </summary>
		/// <param name="value">A string comprising the OID.</param>
		public byte[] StringToOid (string value) {
			if (!rtk_pass) {
				Core.RuntimeKeyStore.ValidateKey (101, typeof(Utils), rtk); 
				rtk_pass = true;
			}
			try {
				byte[] ret_val = obj.StringToOid(value);
				return ret_val;
			}
			catch(Core.SecureBlackboxErrorBase ex) {
				throw new SecureBlackboxUtilsException (ex);
			}
		}

		
		
		
		/// <summary>
		/// Performs the standard HTTP 1.1 URL decoding.
		/// </summary>
		/// <param name="value">A URL-encoded string to convert.</param>
		public string UrlDecode (string value) {
			if (!rtk_pass) {
				Core.RuntimeKeyStore.ValidateKey (101, typeof(Utils), rtk); 
				rtk_pass = true;
			}
			try {
				string ret_val = obj.UrlDecode(value);
				return ret_val;
			}
			catch(Core.SecureBlackboxErrorBase ex) {
				throw new SecureBlackboxUtilsException (ex);
			}
		}

		
		
		
		/// <summary>
		/// Performs the standard HTTP 1.1 URL encoding.
		/// </summary>
		/// <param name="value">A (textual) string to URL-encode.</param>
		public string UrlEncode (string value) {
			if (!rtk_pass) {
				Core.RuntimeKeyStore.ValidateKey (101, typeof(Utils), rtk); 
				rtk_pass = true;
			}
			try {
				string ret_val = obj.UrlEncode(value);
				return ret_val;
			}
			catch(Core.SecureBlackboxErrorBase ex) {
				throw new SecureBlackboxUtilsException (ex);
			}
		}

		
		
	}
}
