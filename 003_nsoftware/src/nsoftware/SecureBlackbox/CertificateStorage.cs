using System;
using System.Security.Cryptography;
using System.IO;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Data;
#pragma warning disable 169 
#pragma warning disable 414
#pragma warning disable 219
#pragma warning disable 67
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Linq;

using System.Security.Permissions;
using System.Security;

namespace nsoftware.SecureBlackbox
{
	/// <summary>
	/// Wraps a Core.UrlCertificateStorage and forwards each call to it, turning
	/// Core.SecureBlackboxErrorBase into public exception types and raising its callbacks as .NET
	/// events.
	/// </summary>
	public class CertificateStorage : IDisposable, Core.IPasswordPromptEvents, Core.ISupercoreEvents {

		public delegate void OnErrorHandler(object sender, CertificateStorageErrorEventArgs e);
		public delegate void OnLoginCompletedHandler(object sender, CertificateStorageAsyncCompletedEventArgs e);
		public delegate void OnLogoutCompletedHandler(object sender, CertificateStorageAsyncCompletedEventArgs e);
		public delegate void OnNotificationHandler(object sender, CertificateStorageNotificationEventArgs e);
		public delegate void OnOpenCompletedHandler(object sender, CertificateStorageAsyncCompletedEventArgs e);
		public delegate void OnPasswordNeededHandler(object sender, CertificateStoragePasswordNeededEventArgs e);
		public delegate void OnRefreshCompletedHandler(object sender, CertificateStorageAsyncCompletedEventArgs e);
		public delegate void OnSupercoreInterceptHandler(object sender, CertificateStorageSupercoreInterceptEventArgs e);

		private Core.UrlCertificateStorage obj;
		private object syncObj;
		private string rtk;
		private bool rtk_pass;
		private License lob;
		
		[Description("Allows to work with underlying SBB component.")]
		public event OnSupercoreInterceptHandler OnSupercoreIntercept;

		[Description("Information about errors during certificate loading or saving.")]
		public event OnErrorHandler OnError;

		[Description("This event notifies the application about an underlying control flow event.")]
		public event OnNotificationHandler OnNotification;

		[Description("This event is fired when a decryption password is needed.")]
		public event OnPasswordNeededHandler OnPasswordNeeded;

		
		public event OnLoginCompletedHandler LoginCompleted;
		public event OnLogoutCompletedHandler LogoutCompleted;
		public event OnOpenCompletedHandler OpenCompleted;
		public event OnRefreshCompletedHandler RefreshCompleted;

		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Description("Gets or sets an object that can be used to synchronize access to this component.")]
		public object SyncRoot { get { return obj.GetContext(); } set { obj.SetContext(value); } } 
		
		private static object GetHttpContextBase() {
			return null;
		}

		private static object httpCtx = null;
		
		private static object GetHttpContext() {
			try {
				return httpCtx ?? GetHttpContextBase();
			}
			catch {
				// ignored
			}

			return null;
		}
		
		private static readonly object licenseManagerLock = new object();
		                          		
		
		private string asyncMethodName = "";

		public CertificateStorage() : this((IContainer)null, (string)null) {
		}

		public CertificateStorage(string rtk) : this((IContainer)null, rtk) {
		}

		public CertificateStorage(IContainer container) : this(container, (string)null) {
		}

		public CertificateStorage(IContainer container, string rtk) {
			if (container != null) {
				container.Add(new ContainerHandle(this));
			}
			Neo.NeoOuterLayerEndpoint.ConnectToSupercore();
			// A core failure here is swallowed, which leaves obj null; later members then throw
			// NullReferenceException rather than a storage exception.
			try {
				syncObj = new object();
				obj = new Core.UrlCertificateStorage(this, syncObj);
				// Sets the default that FIPSMode reads back, matching its DefaultValue(false).
				obj.SetDirty(false);
			} catch (Core.SecureBlackboxErrorBase) {
			}
			// When the feature flag is supported, the runtime key check is skipped and rtk is not
			// stored, even if one was passed in.
			if (Core.FeatureFlags.IsSupported()) {
				rtk_pass = true;
				return;
			}
			// With no key given, rtk_pass stays false and the first public method runs the check
			// with rtk, which may still be null then.
			if (rtk != null) {
				this.rtk = rtk;
				Core.RuntimeKeyStore.CheckRuntimeKey(262, typeof(CertificateStorage), rtk);
				rtk_pass = true;
				Neo.NeoOuterLayerEndpoint.SetRtk(rtk);
			}
		}

		/// <summary>
		/// Disposes obj but keeps the reference, so members used after Dispose act on a disposed
		/// core object.
		/// </summary>
		private void MyDispose() {
			if (lob != null) {
				lob.Dispose();
				lob = null;
			}
			if (obj != null) {
				obj.Dispose();
			}
		}

		/// <summary>
		/// Runtime license key (derived automatically from the development license).
		/// </summary>
		[Browsable(false)]
		[Category("CertificateStorage")]
		[Description("Runtime license key (derived automatically from the development license).")]
		[DefaultValue("")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public string RuntimeLicense {
			get {
				// A cached non-empty key is returned as is; otherwise the key store is asked for
				// one each time the getter runs.
				if (rtk != null && rtk.Length > 0) {
					return rtk;
				}
				try {
					int state = 0;
					rtk = Core.RuntimeKeyStore.GetRuntimeKey(262, typeof(CertificateStorage), ref state);
				} catch (Exception) {
				}
				if (!string.IsNullOrEmpty(rtk)) {
					Neo.NeoOuterLayerEndpoint.SetRtk(rtk);
				}
				return rtk ?? "";
			}
			set {
				// "-" clears the key both here and in the outer endpoint. Null or "" is ignored
				// and leaves the current key in place.
				if (value == "-") {
					rtk = null;
					Neo.NeoOuterLayerEndpoint.SetRtk("");
					return;
				}
				if (value != null && value.Length > 0) {
					rtk = value;
					Neo.NeoOuterLayerEndpoint.SetRtk(rtk);
				}
			}
		}

		/// <summary>
		/// No finalizer exists, so the disposing=false path does nothing; unmanaged cleanup relies
		/// on Dispose being called.
		/// </summary>
		protected virtual void Dispose(bool disposing) {
			if (disposing) {
				MyDispose();
			}
		}

		public void Dispose() {
			Dispose(true);
			GC.SuppressFinalize(this);
		}
		

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireSupercoreIntercept(int opId, string id, object sbbObj) {
			if (OnSupercoreIntercept != null)	{
				CertificateStorageSupercoreInterceptEventArgs e = new CertificateStorageSupercoreInterceptEventArgs();

				e.Charset = obj.GetName();
				e._opId = opId;
				e._id = id;
				e._obj = sbbObj;

				try {
					OnSupercoreIntercept(this, e);			
				}
				catch(Exception exc) {

					// A handler exception is not rethrown. It is reported through OnError, if
					// subscribed, with code -1, and then recorded on the core object.
					Core.SecureBlackboxErrorBase ex = new Core.SecureBlackboxErrorBase( exc, -1, "An unhandled error occurred in the SupercoreIntercept event handler: " + exc.Message  );
					if (OnError != null) {
						CertificateStorageErrorEventArgs err = new CertificateStorageErrorEventArgs();
						err._ErrorCode = ex.GetErrorCode();
						err._Description = ex.GetDescription();
						OnError(this, err);			
					}
				
					obj.SetError( ex );
			
				}		
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireError(int errorCode, string description) {

			if (OnError != null)	{
				CertificateStorageErrorEventArgs e = new CertificateStorageErrorEventArgs();

				e.Charset = obj.GetName();
				e._ErrorCode = errorCode;
				e._Description = description;

				try {
					OnError(this, e);			
				}
				catch(Exception exc) {

					// No OnError call here, so an Error handler that throws cannot recurse; the
					// failure is only recorded on the core object.
					Core.SecureBlackboxErrorBase ex = new Core.SecureBlackboxErrorBase( exc, -1, "An unhandled error occurred in the Error event handler: " + exc.Message  );
					obj.SetError( ex );
			
				}		
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireNotification(string eventID, string eventParam) {

			if (OnNotification != null)	{
				CertificateStorageNotificationEventArgs e = new CertificateStorageNotificationEventArgs();

				e.Charset = obj.GetName();
				e._EventID = eventID;
				e._EventParam = eventParam;

				try {
					OnNotification(this, e);			
				}
				catch(Exception exc) {

					Core.SecureBlackboxErrorBase ex = new Core.SecureBlackboxErrorBase( exc, -1, "An unhandled error occurred in the Notification event handler: " + exc.Message  );
					if (OnError != null) {
						CertificateStorageErrorEventArgs err = new CertificateStorageErrorEventArgs();
						err._ErrorCode = ex.GetErrorCode();
						err._Description = ex.GetDescription();
						OnError(this, err);			
					}
				
					obj.SetError( ex );
			
				}		
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FirePasswordNeeded(string neededFor, string[] password, bool[] cancel) {

			if (OnPasswordNeeded != null)	{
				CertificateStoragePasswordNeededEventArgs e = new CertificateStoragePasswordNeededEventArgs();

				e.Charset = obj.GetName();
				e._NeededFor = neededFor;
				// password and cancel are one-element arrays that act as in/out parameters. Index
				// 0 must exist even when no handler is attached.
				e._Password = password[0];
				e._Cancel = cancel[0];

				try {
					OnPasswordNeeded(this, e);			
				}
				catch(Exception exc) {

					Core.SecureBlackboxErrorBase ex = new Core.SecureBlackboxErrorBase( exc, -1, "An unhandled error occurred in the PasswordNeeded event handler: " + exc.Message  );
					if (OnError != null) {
						CertificateStorageErrorEventArgs err = new CertificateStorageErrorEventArgs();
						err._ErrorCode = ex.GetErrorCode();
						err._Description = ex.GetDescription();
						OnError(this, err);			
					}
				
					obj.SetError( ex );
			
				}		
				// Copied back even when the handler threw, so any partial change the handler made
				// before throwing is returned to the core.
				password[0] = e._Password;
				cancel[0] = e._Cancel;
			}
		}

        /// <summary>
		/// A collection of certificates contained in the storage.
		/// </summary>
        [Category("CertificateStorage")]
		[Description("A collection of certificates contained in the storage.")]
		[Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public CertificateList Certificates {
			get { 
        		try {
					Core.CertificateList2 items = obj.GetCertificateItems();
					// Each read wraps the current core list in a new CertificateList object, so
					// compare the contents, not the references.
					return items == null ? null : new CertificateList(items, true, 0);
				} catch(Core.SecureBlackboxErrorBase bex) { 
					// The collection getters throw the general SecureBlackboxException, unlike
					// most members, which throw SecureBlackboxCertificateStorageException.
					SecureBlackboxException e = new SecureBlackboxException(bex);
					throw e;
				}
			}
		}
        /// <summary>
		/// A collection of CRLs contained in the storage.
		/// </summary>
        [Category("CertificateStorage")]
		[Description("A collection of CRLs contained in the storage.")]
		[Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public CRLList CRLs {
			get { 
        		try {
					Core.CrlList items = obj.GetLookupCache();
					return items == null ? null : new CRLList(items, true, 0);
				} catch(Core.SecureBlackboxErrorBase bex) { 
					SecureBlackboxException e = new SecureBlackboxException(bex);
					throw e;
				}
			}
		}
        /// <summary>
		/// A collection of OCSP responses contained in the storage.
		/// </summary>
        [Category("CertificateStorage")]
		[Description("A collection of OCSP responses contained in the storage.")]
		[Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public OCSPResponseList OCSPs {
			get { 
        		try {
					Core.OcspResponseList items = obj.GetOcspCache();
					return items == null ? null : new OCSPResponseList(items, true, 0);
				} catch(Core.SecureBlackboxErrorBase bex) { 
					SecureBlackboxException e = new SecureBlackboxException(bex);
					throw e;
				}
			}
		}
        /// <summary>
		/// A pinned certificate.
		/// </summary>
        [Category("CertificateStorage")]
		[Description("A pinned certificate.")]
		[Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Certificate PinnedCert {
			get { 
        		try {
					Core.CertificateEntry item = obj.GetPinned();
					return item == null ? null : new Certificate(item);
				} catch(Core.SecureBlackboxErrorBase bex) { 
					SecureBlackboxCertificateStorageException e = new SecureBlackboxCertificateStorageException( bex );
					throw e;
				}
			}
			set {
        		try {
					// Null clears the pinned item; otherwise the wrapped core object is passed on.
					obj.SetPinned(value == null ? null : value.Unwrap());
				} catch(Core.SecureBlackboxErrorBase bex) { 
					SecureBlackboxCertificateStorageException e = new SecureBlackboxCertificateStorageException( bex );
					throw e;
				}
			} 
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializePinnedCert() { return this.PinnedCert != null; }


		/// <summary>
		/// A pinned CRL object.
		/// </summary>
        [Category("CertificateStorage")]
		[Description("A pinned CRL object.")]
		[Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public CRL PinnedCRL {
			get { 
        		try {
					Core.CrlHolder item = obj.GetPinnedCrlList();
					return item == null ? null : new CRL(item);
				} catch(Core.SecureBlackboxErrorBase bex) { 
					SecureBlackboxCertificateStorageException e = new SecureBlackboxCertificateStorageException( bex );
					throw e;
				}
			}
			set {
        		try {
					obj.SetPinnedCrlList(value == null ? null : value.Unwrap());
				} catch(Core.SecureBlackboxErrorBase bex) { 
					SecureBlackboxCertificateStorageException e = new SecureBlackboxCertificateStorageException( bex );
					throw e;
				}
			} 
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializePinnedCRL() { return this.PinnedCRL != null; }

		/// <summary>
		/// A pinned OCSP response object.
		/// </summary>
        [Category("CertificateStorage")]
		[Description("A pinned OCSP response object.")]
		[Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public OCSPResponse PinnedOCSP {
			get { 
        		try {
					Core.OcspResponseHolder item = obj.GetPinnedOcspList();
					return item == null ? null : new OCSPResponse(item);
				} catch(Core.SecureBlackboxErrorBase bex) { 
					SecureBlackboxCertificateStorageException e = new SecureBlackboxCertificateStorageException( bex );
					throw e;
				}
			}
			set {
        		try {
					obj.SetPinnedOcspList(value == null ? null : value.Unwrap());
				} catch(Core.SecureBlackboxErrorBase bex) { 
					SecureBlackboxCertificateStorageException e = new SecureBlackboxCertificateStorageException( bex );
					throw e;
				}
			} 
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializePinnedOCSP() { return this.PinnedOCSP != null; }


        /// <summary>
		/// A collection of selected certificates.
		/// </summary>
        [Category("CertificateStorage")]
		[Description("A collection of selected certificates.")]
		[Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public CertificateList SelectedCertificates {
			get { 
        		try {
					Core.CertificateList2 items = obj.GetSelectedItems();
					return items == null ? null : new CertificateList(items, true, 0);
				} catch(Core.SecureBlackboxErrorBase bex) { 
					SecureBlackboxException e = new SecureBlackboxException(bex);
					throw e;
				}
			}
		}
        
		/// <summary>
		/// Reserved.
		/// </summary>
        [Category("CertificateStorage")]
		[Description("Reserved.")]
		[DefaultValue( false )]
		[Browsable(true)]
        public bool FIPSMode {
			get { 
        		try {
					return obj.GetDirty();
				} catch(Core.SecureBlackboxErrorBase bex) { 
					SecureBlackboxCertificateStorageException e = new SecureBlackboxCertificateStorageException(bex);
					throw e;
				}
			}
			set {
        		try {
					obj.SetDirty(value);
				} catch(Core.SecureBlackboxErrorBase bex) { 
					SecureBlackboxCertificateStorageException e = new SecureBlackboxCertificateStorageException(bex);
					throw e;
				}
			}
		}

		/// <summary>
		/// Indicates whether the storage is in the open state.
		/// </summary>
        [Category("CertificateStorage")]
		[Description("Indicates whether the storage is in the open state.")]
		[ReadOnly(true)]
		[Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [DefaultValue( false )]
        public bool Opened {
			get { 
        		try {
					return obj.HasStorage();
				} catch(Core.SecureBlackboxErrorBase bex) { 
					SecureBlackboxCertificateStorageException e = new SecureBlackboxCertificateStorageException(bex);
					throw e;
				}
			}
		}

        /// <summary>
		/// A unique identifier of this storage.
		/// </summary>
        [Category("CertificateStorage")]
		[Description("A unique identifier of this storage.")]
		[ReadOnly(true)]
		[Browsable(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [DefaultValue( "" )]
        public string StorageID {
			get { 
        		try {
					return obj.GetStorageLocation();
				} catch(Core.SecureBlackboxErrorBase bex) { 
					SecureBlackboxCertificateStorageException e = new SecureBlackboxCertificateStorageException(bex);
					throw e;
				}
			}
		}

        /// <summary>
		/// Specifies the location of the currently opened storage.
		/// </summary>
        [Category("CertificateStorage")]
		[Description("Specifies the location of the currently opened storage.")]
		[ReadOnly(true)]
		[Browsable(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [DefaultValue( "" )]
        public string StorageLocation {
			get { 
        		try {
					return obj.GetStorageScheme();
				} catch(Core.SecureBlackboxErrorBase bex) { 
					SecureBlackboxCertificateStorageException e = new SecureBlackboxCertificateStorageException(bex);
					throw e;
				}
			}
		}

		/// <summary>
		/// Removes all certificates and associated resources from the storage.
		/// </summary>
		/// <remarks>
		/// <para>Calling this method removes all certificates from the storage.</para>
		/// 
		/// <para>When the storage is opened, the Clear method removes the certificates from the store represented by the CertificateStorage instance. The certificates and other data in the store are destroyed during the next "save" operation.</para>
		/// 
		/// <para>When the store is closed, the Clear method simply removes the data in memory. All data that had been loaded in memory earlier will be available for access, but the collections will all be empty since the Clear method was called after the last "load" operation.</para>
		/// 
		/// </remarks>
		public void Clear() {

			// Lazy key check, run once per instance. rtk_pass is set only after CheckRuntimeKey
			// returns, so a failing check throws again on every call.
			if (!rtk_pass) { Core.RuntimeKeyStore.CheckRuntimeKey(262, typeof(CertificateStorage), rtk); rtk_pass = true; }

        	try {
				obj.ClearStorage();
			} catch(Core.SecureBlackboxErrorBase bex) { 
				SecureBlackboxCertificateStorageException e = new SecureBlackboxCertificateStorageException(bex);
				throw e;
			}
		}

		/// <summary>
		/// Closes the currently opened storage.
		/// </summary>
		public void Close(bool save) {

			if (!rtk_pass) { Core.RuntimeKeyStore.CheckRuntimeKey(262, typeof(CertificateStorage), rtk); rtk_pass = true; }

        	try {
				obj.Close(save);
			} catch(Core.SecureBlackboxErrorBase bex) { 
				SecureBlackboxCertificateStorageException e = new SecureBlackboxCertificateStorageException(bex);
				throw e;
			}
		}

		/// <summary>
		/// Sets and retrieves the value of a configuration setting as a string.
		/// </summary>
		/// <remarks>
		/// <para>Config settings are run-time settings for the CertificateStorage class. Normally, these configuration settings are intended for internal use only, and are not required in the normal course of operation.</para>
		/// </remarks>
        public string Config(
			string configurationString
		) {

			if (!rtk_pass) { Core.RuntimeKeyStore.CheckRuntimeKey(262, typeof(CertificateStorage), rtk); rtk_pass = true; }

            // "NodeID" is answered locally and never reaches the core config handler.
            if (configurationString == "NodeID") return NodeInfo.NodeIdentity.GetNodeId(); 
            
        	try {
				return obj.HandleConfig(  configurationString );
			} catch(Core.SecureBlackboxErrorBase bex) { 
				SecureBlackboxCertificateStorageException e = new SecureBlackboxCertificateStorageException(bex);
				throw e;
			}
		}

		/// <summary>
		/// Creates a new storage.
		/// </summary>
		public void CreateNew(
			string storageLocation, 
			string storageID
		) {
			
			if (!rtk_pass) { Core.RuntimeKeyStore.CheckRuntimeKey(262, typeof(CertificateStorage), rtk); rtk_pass = true; }

        	try {
				obj.CreateNew( storageLocation,  storageID );
			} catch(Core.SecureBlackboxErrorBase bex) { 
				SecureBlackboxCertificateStorageException e = new SecureBlackboxCertificateStorageException(bex);
				throw e;
			}
		}

		/// <summary>
		/// Performs an action on a specific object.
		/// </summary>
		public string DoAction(
			string actionID, 
			string actionParams
		) {
			
			if (!rtk_pass) { Core.RuntimeKeyStore.CheckRuntimeKey(262, typeof(CertificateStorage), rtk); rtk_pass = true; }

        	try {
				return obj.DoAction(  actionID,  actionParams );
			} catch(Core.SecureBlackboxErrorBase bex) { 
				SecureBlackboxCertificateStorageException e = new SecureBlackboxCertificateStorageException(bex);
				throw e;
			}
		}

		/// <summary>
		/// Exports a certificate or CRL to a byte array.
		/// </summary>
		public byte[] ExportBytes(
			int what, 
			int format, 
			string password
		) {
			
			if (!rtk_pass) { Core.RuntimeKeyStore.CheckRuntimeKey(262, typeof(CertificateStorage), rtk); rtk_pass = true; }

        	try {
				return obj.ExportToBuffer(  what,  format,  password );
			} catch(Core.SecureBlackboxErrorBase bex) { 
				SecureBlackboxCertificateStorageException e = new SecureBlackboxCertificateStorageException(bex);
				throw e;
			}
		}

		/// <summary>
		/// Exports a certificate or CRL to a file.
		/// </summary>
		public void ExportToFile(
			int what, 
			string fileName, 
			int format, 
			string password
		) {
			
			if (!rtk_pass) { Core.RuntimeKeyStore.CheckRuntimeKey(262, typeof(CertificateStorage), rtk); rtk_pass = true; }

        	try {
				obj.ExportToFile(  what,  fileName,  format,  password );
			} catch(Core.SecureBlackboxErrorBase bex) { 
				SecureBlackboxCertificateStorageException e = new SecureBlackboxCertificateStorageException(bex);
				throw e;
			}
		}

		/// <summary>
		/// Exports a certificate or CRL to a .Net stream.
		/// </summary>
		public void ExportToStream(
			int what, 
			Stream certStream, 
			int format, 
			string password
		) {
			
			if (!rtk_pass) { Core.RuntimeKeyStore.CheckRuntimeKey(262, typeof(CertificateStorage), rtk); rtk_pass = true; }

        	try {
				obj.ExportToStream(  what,  certStream,  format,  password );
			} catch(Core.SecureBlackboxErrorBase bex) { 
				SecureBlackboxCertificateStorageException e = new SecureBlackboxCertificateStorageException(bex);
				throw e;
			}
		}

        /// <summary>
		/// Retrieves a storage-specific property by name.
		/// </summary>
		/// <remarks>
		/// <para>This method allows to query storage-specific attributes of a certificate which are only applicable for a given storage provider. If the currently selected provider does not support the specified setting name, an error is thrown.</para>
		/// </remarks>
		public string GetStorageProperty(
			string name
		) {
			
			if (!rtk_pass) { Core.RuntimeKeyStore.CheckRuntimeKey(262, typeof(CertificateStorage), rtk); rtk_pass = true; }

        	try {
				return obj.GetAttribute(  name );
			} catch(Core.SecureBlackboxErrorBase bex) { 
				SecureBlackboxCertificateStorageException e = new SecureBlackboxCertificateStorageException( bex );
				throw e;
			}
		}

		/// <summary>
		/// Imports certificates from a byte array.
		/// </summary>
		public void ImportBytes(
			byte[] certBytes, 
			string password, 
			bool clear
		) {
			
			if (!rtk_pass) { Core.RuntimeKeyStore.CheckRuntimeKey(262, typeof(CertificateStorage), rtk); rtk_pass = true; }

        	try {
				obj.ImportFromBuffer(  certBytes,  password,  clear );
			} catch(Core.SecureBlackboxErrorBase bex) { 
				SecureBlackboxCertificateStorageException e = new SecureBlackboxCertificateStorageException(bex);
				throw e;
			}
		}

		/// <summary>
		/// Imports certificates from a file.
		/// </summary>
		public void ImportFromFile(
			string path, 
			string password, 
			bool clear
		) {
			
			if (!rtk_pass) { Core.RuntimeKeyStore.CheckRuntimeKey(262, typeof(CertificateStorage), rtk); rtk_pass = true; }

        	try {
				obj.ImportFromFile(  path,  password,  clear );
			} catch(Core.SecureBlackboxErrorBase bex) { 
				SecureBlackboxCertificateStorageException e = new SecureBlackboxCertificateStorageException(bex);
				throw e;
			}
		}

		/// <summary>
		/// Imports certificates from a .Net stream.
		/// </summary>
		public void ImportFromStream(
			Stream certStream, 
			string password, 
			bool clear
		) {
			
			if (!rtk_pass) { Core.RuntimeKeyStore.CheckRuntimeKey(262, typeof(CertificateStorage), rtk); rtk_pass = true; }

        	try {
				obj.ImportFromStream(  certStream,  password,  clear );
			} catch(Core.SecureBlackboxErrorBase bex) { 
				SecureBlackboxCertificateStorageException e = new SecureBlackboxCertificateStorageException(bex);
				throw e;
			}
		}

		/// <summary>
		/// Imports the certificate and the CRL that have been assigned as pinned certificates for the current object.
		/// </summary>
		public void ImportPinned(
			bool clear
		) {
			
			if (!rtk_pass) { Core.RuntimeKeyStore.CheckRuntimeKey(262, typeof(CertificateStorage), rtk); rtk_pass = true; }

        	try {
				obj.AddPinned(  clear );
			} catch(Core.SecureBlackboxErrorBase bex) { 
				SecureBlackboxCertificateStorageException e = new SecureBlackboxCertificateStorageException(bex);
				throw e;
			}
		}

		/// <summary>
		/// Retrieves the list of available stores.
		/// </summary>
		/// <returns>String containing the list of store names and IDs.</returns>
		public string ListStores() {

			if (!rtk_pass) { Core.RuntimeKeyStore.CheckRuntimeKey(262, typeof(CertificateStorage), rtk); rtk_pass = true; }

        	try {
				return obj.ListStores();
			} catch(Core.SecureBlackboxErrorBase bex) { 
				SecureBlackboxCertificateStorageException e = new SecureBlackboxCertificateStorageException(bex);
				throw e;
			}
		}

		/// <summary>
		/// Performs a login operation for a cryptographic token or a remote certificate storage.
		/// </summary>
		/// <remarks>
		/// <para>This method is only applicable to storage kinds that require a login in order for the application to access the certificates. Currently the only such storage kinds are USBToken and CertificateCloud.</para>
		/// 
		/// <para>Some cryptographic tokens and smart cards support multiple actions, such as signing and decryption, without re-authentication. For such devices, a single Login call may be sufficient for all operations (as long as the logon session is still open).</para>
		/// 
		/// </remarks>
		public void Login(
			int sessionType, 
			string pin, 
			bool readOnly
		) {
			
			if (!rtk_pass) { Core.RuntimeKeyStore.CheckRuntimeKey(262, typeof(CertificateStorage), rtk); rtk_pass = true; }

        	try {
				obj.Login(  sessionType,  pin,  readOnly );
			} catch(Core.SecureBlackboxErrorBase bex) { 
				SecureBlackboxCertificateStorageException e = new SecureBlackboxCertificateStorageException(bex);
				throw e;
			}
		}

		/// <summary>
		/// Performs a login operation for a cryptographic token or a remote certificate storage.
		/// </summary>
		/// <remarks>
		/// <para>This method is only applicable to storage kinds that require a login in order for the application to access the certificates. Currently the only such storage kind are USBToken and RemoteCertStorage.</para>
		/// </remarks>
		public Task LoginAsync(
			int sessionType,
			string pin,
			bool readOnly
		) {

			if (!rtk_pass) { Core.RuntimeKeyStore.CheckRuntimeKey(262, typeof(CertificateStorage), rtk); rtk_pass = true; }

            // Only one async call may run at a time per instance, whichever method started it. The
            // check and the assignment below are not atomic, so two threads calling at once can
            // both pass.
            if (!string.IsNullOrEmpty(this.asyncMethodName)) {
				throw new System.InvalidOperationException("The previous call to '" + this.asyncMethodName + "' has not yet completed.");
			}
			this.asyncMethodName = ("LoginAsync");
			// The work runs on the default task scheduler; events from it are raised on a pool
			// thread, not the caller's.
			return Task.Factory.StartNew( () => {
		    
			    Core.SecureBlackboxErrorBase asyncError = null;
				try {
					obj.Login(  sessionType,  pin,  readOnly );
					return;
				} catch (Core.SecureBlackboxErrorBase bex) { 
					asyncError = bex;
					if (LoginCompleted == null) throw new SecureBlackboxCertificateStorageException(bex);
					return;
				} finally {
					// Cleared in finally before the completion event fires, so a handler may start
					// the next async call from inside the event.
					this.asyncMethodName = "";
					if (LoginCompleted != null) {
						CertificateStorageAsyncCompletedEventArgs e = new CertificateStorageAsyncCompletedEventArgs();
						// With no error, ErrorCode stays 0 and Description stays null, which is
						// how handlers tell success from failure.
						if (asyncError != null) {
							e._ErrorCode = asyncError.GetErrorCode();
							e._Description = asyncError.GetDescription();
						}
						LoginCompleted(this, e);
					}
				}

			});
		}

		/// <summary>
		/// Performs a logoff operation.
		/// </summary>
		/// <remarks>
		/// <para>USB smartcards and similar cryptographic tokens only allow a single application to access the card at a time. The Logout method is used when the use of the smart card has been completed to give other applications an opportunity to use the card. Calling this method closes both the session and the storage.</para>
		/// </remarks>
		public void Logout(
			bool closeSesion
		) {

			if (!rtk_pass) { Core.RuntimeKeyStore.CheckRuntimeKey(262, typeof(CertificateStorage), rtk); rtk_pass = true; }

        	try {
				obj.Logout( closeSesion );
			} catch(Core.SecureBlackboxErrorBase bex) { 
				SecureBlackboxCertificateStorageException e = new SecureBlackboxCertificateStorageException(bex);
				throw e;
			}
		}

		/// <summary>
		/// Performs a logoff operation.
		/// </summary>
		/// <remarks>
		/// <para>USB smartcards and similar cryptographic tokens only allow a single application to access the card at a time. The Logout method is used when the use of the smart card has been completed to give other applications an opportunity to use the card. Calling this method closes both the session and the storage.</para>
		/// </remarks>
		public Task LogoutAsync(
			bool closeSesion
		) {

			if (!rtk_pass) { Core.RuntimeKeyStore.CheckRuntimeKey(262, typeof(CertificateStorage), rtk); rtk_pass = true; }

            if (!string.IsNullOrEmpty(this.asyncMethodName)) {
				throw new System.InvalidOperationException("The previous call to '" + this.asyncMethodName + "' has not yet completed.");
			}
			this.asyncMethodName = ("LogoutAsync");
			return Task.Factory.StartNew( () => {
		    
			    Core.SecureBlackboxErrorBase asyncError = null;
				try {
					obj.Logout( closeSesion );
					return;
				} catch (Core.SecureBlackboxErrorBase bex) { 
					asyncError = bex;
					if (LogoutCompleted == null) throw new SecureBlackboxCertificateStorageException(bex);
					return;
				} finally {
					this.asyncMethodName = "";
					if (LogoutCompleted != null) {
						CertificateStorageAsyncCompletedEventArgs e = new CertificateStorageAsyncCompletedEventArgs();
						if (asyncError != null) {
							e._ErrorCode = asyncError.GetErrorCode();
							e._Description = asyncError.GetDescription();
						}
						LogoutCompleted(this, e);
					}
				}

			});
		}

		/// <summary>
		/// Opens a storage.
		/// </summary>
		public void Open(
			string storageID
		) {
			
			if (!rtk_pass) { Core.RuntimeKeyStore.CheckRuntimeKey(262, typeof(CertificateStorage), rtk); rtk_pass = true; }

        	try {
				obj.Open3( storageID );
			} catch(Core.SecureBlackboxErrorBase bex) { 
				SecureBlackboxCertificateStorageException e = new SecureBlackboxCertificateStorageException(bex);
				throw e;
			}
		}

		/// <summary>
		/// Opens a storage.
		/// </summary>
		public Task OpenAsync(
			string storageID
		) {

			if (!rtk_pass) { Core.RuntimeKeyStore.CheckRuntimeKey(262, typeof(CertificateStorage), rtk); rtk_pass = true; }

            if (!string.IsNullOrEmpty(this.asyncMethodName)) {
				throw new System.InvalidOperationException("The previous call to '" + this.asyncMethodName + "' has not yet completed.");
			}
			this.asyncMethodName = ("OpenAsync");
			return Task.Factory.StartNew( () => {
		    
			    Core.SecureBlackboxErrorBase asyncError = null;
				try {
					obj.Open3( storageID );
					return;
				} catch (Core.SecureBlackboxErrorBase bex) { 
					asyncError = bex;
					if (OpenCompleted == null) throw new SecureBlackboxCertificateStorageException(bex);
					return;
				} finally {
					this.asyncMethodName = "";
					if (OpenCompleted != null) {
						CertificateStorageAsyncCompletedEventArgs e = new CertificateStorageAsyncCompletedEventArgs();
						if (asyncError != null) {
							e._ErrorCode = asyncError.GetErrorCode();
							e._Description = asyncError.GetDescription();
						}
						OpenCompleted(this, e);
					}
				}

			});
		}

		/// <summary>
		/// Refreshes the list of certificates in the storage.
		/// </summary>
		public void Refresh() {

			if (!rtk_pass) { Core.RuntimeKeyStore.CheckRuntimeKey(262, typeof(CertificateStorage), rtk); rtk_pass = true; }

        	try {
				obj.Refresh2();
			} catch(Core.SecureBlackboxErrorBase bex) { 
				SecureBlackboxCertificateStorageException e = new SecureBlackboxCertificateStorageException(bex);
				throw e;
			}
		}

		/// <summary>
		/// Refreshes the list of certificates in the storage.
		/// </summary>
		public Task RefreshAsync(
		) {

			if (!rtk_pass) { Core.RuntimeKeyStore.CheckRuntimeKey(262, typeof(CertificateStorage), rtk); rtk_pass = true; }

            if (!string.IsNullOrEmpty(this.asyncMethodName)) {
				throw new System.InvalidOperationException("The previous call to '" + this.asyncMethodName + "' has not yet completed.");
			}
			this.asyncMethodName = ("RefreshAsync");
			return Task.Factory.StartNew( () => {
		    
			    Core.SecureBlackboxErrorBase asyncError = null;
				try {
					obj.Refresh2();
					return;
				} catch (Core.SecureBlackboxErrorBase bex) { 
					asyncError = bex;
					if (RefreshCompleted == null) throw new SecureBlackboxCertificateStorageException(bex);
					return;
				} finally {
					this.asyncMethodName = "";
					if (RefreshCompleted != null) {
						CertificateStorageAsyncCompletedEventArgs e = new CertificateStorageAsyncCompletedEventArgs();
						if (asyncError != null) {
							e._ErrorCode = asyncError.GetErrorCode();
							e._Description = asyncError.GetDescription();
						}
						RefreshCompleted(this, e);
					}
				}

			});
		}

		/// <summary>
		/// Removes a certificate from the storage.
		/// </summary>
		/// <remarks>
		/// <para>This method is used to remove certificates from the store represented by the CertificateStorage instance.</para>
		/// </remarks>
		public void Remove(
			int index
		) {
			
			if (!rtk_pass) { Core.RuntimeKeyStore.CheckRuntimeKey(262, typeof(CertificateStorage), rtk); rtk_pass = true; }

        	try {
				obj.RemoveCertificate( index );
			} catch(Core.SecureBlackboxErrorBase bex) { 
				SecureBlackboxCertificateStorageException e = new SecureBlackboxCertificateStorageException(bex);
				throw e;
			}
		}

		/// <summary>
		/// Removes a CRL from the storage.
		/// </summary>
		/// <remarks>
		/// <para>This method is used to remove a CRL from the store represented by the CertificateStorage instance.</para>
		/// </remarks>
		public void RemoveCRL(
			int index
		) {
			
			if (!rtk_pass) { Core.RuntimeKeyStore.CheckRuntimeKey(262, typeof(CertificateStorage), rtk); rtk_pass = true; }

        	try {
				// RemoveCRL and RemoveOCSP only forward the index to the core call; bad indexes
				// come back as the wrapped exception.
				obj.ValidateCrlIndex( index );
			} catch(Core.SecureBlackboxErrorBase bex) { 
				SecureBlackboxCertificateStorageException e = new SecureBlackboxCertificateStorageException(bex);
				throw e;
			}
		}

		/// <summary>
		/// Removes an OCSP response from the storage.
		/// </summary>
		/// <remarks>
		/// <para>This method is used to remove an OCSP response from the store represented by the CertificateStorage instance.</para>
		/// </remarks>
		public void RemoveOCSP(
			int index
		) {
			
			if (!rtk_pass) { Core.RuntimeKeyStore.CheckRuntimeKey(262, typeof(CertificateStorage), rtk); rtk_pass = true; }

        	try {
				obj.ValidateOcspIndex( index );
			} catch(Core.SecureBlackboxErrorBase bex) { 
				SecureBlackboxCertificateStorageException e = new SecureBlackboxCertificateStorageException(bex);
				throw e;
			}
		}

		/// <summary>
		/// Resets all internal variables.
		/// </summary>
		public void Reset() {

			if (!rtk_pass) { Core.RuntimeKeyStore.CheckRuntimeKey(262, typeof(CertificateStorage), rtk); rtk_pass = true; }

        	try {
				obj.Reset();
			} catch(Core.SecureBlackboxErrorBase bex) { 
				SecureBlackboxCertificateStorageException e = new SecureBlackboxCertificateStorageException(bex);
				throw e;
			}
		}

		/// <summary>
		/// Searches the opened storage and builds the list of matching certificates.
		/// </summary>
		/// <remarks>
		/// <para>This method searches the storage using the provided filter criteria and returns the list of matching certificates.</para>
		/// </remarks>
		public void Select(
			string filter, 
			bool privateKeyNeeded, 
			int maxCount
		) {
			
			if (!rtk_pass) { Core.RuntimeKeyStore.CheckRuntimeKey(262, typeof(CertificateStorage), rtk); rtk_pass = true; }

        	try {
				obj.Select(  filter,  privateKeyNeeded,  maxCount );
			} catch(Core.SecureBlackboxErrorBase bex) { 
				SecureBlackboxCertificateStorageException e = new SecureBlackboxCertificateStorageException(bex);
				throw e;
			}
		}

		/// <summary>
		/// Selects a chain of trust for the given certificate.
		/// </summary>
		public void SelectChain(
			int index
		) {
			
			if (!rtk_pass) { Core.RuntimeKeyStore.CheckRuntimeKey(262, typeof(CertificateStorage), rtk); rtk_pass = true; }

        	try {
				obj.SelectChain( index );
			} catch(Core.SecureBlackboxErrorBase bex) { 
				SecureBlackboxCertificateStorageException e = new SecureBlackboxCertificateStorageException(bex);
				throw e;
			}
		}

		/// <summary>
		/// Sets a storage-specific property.
		/// </summary>
		/// <remarks>
		/// <para>This method allows to set storage-specific attributes of a certificate. These attributes are only applicable for a given storage provider.</para>
		/// </remarks>
		public void SetStorageProperty(
			string name, 
			string value
		) {
			
			if (!rtk_pass) { Core.RuntimeKeyStore.CheckRuntimeKey(262, typeof(CertificateStorage), rtk); rtk_pass = true; }

        	try {
				obj.SetAttribute(  name,  value );
			} catch(Core.SecureBlackboxErrorBase bex) { 
				SecureBlackboxCertificateStorageException e = new SecureBlackboxCertificateStorageException(bex);
				throw e;
			}
		}

	}
}
