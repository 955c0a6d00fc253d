using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.IO;
using System.Threading.Tasks;

namespace nsoftware.SecureBlackbox {
/// <summary>
/// Wraps the core key manager and exposes its key editing, import, export, signing and revocation
/// operations. Core errors are rethrown as component exceptions, and core callbacks are raised as
/// .NET events. Only one of the Async methods may be pending at a time on an instance.
/// </summary>
public class PGPKeyManager : IDisposable, Core.IKeyPassphraseEvents, Core.ISupercoreEvents {
		private Core.KeyManager obj;
		private static readonly object licenseManagerLock = new object();
		private static object httpCtx = null;

		private object syncObj;
		private string rtk;
		private bool rtk_pass;
		private System.ComponentModel.License license;

		/// <summary>
		/// Any exception while obtaining the context yields null instead of propagating.
		/// </summary>
		private static object GetHttpContext() {
			try {
				if (httpCtx != null) return httpCtx;
				return GetHttpContextBase();
			} catch { }
			return null;
		}

		private static object GetHttpContextBase() { return null; }

		public PGPKeyManager() : this((IContainer) null, (String) null) {
		}

		public PGPKeyManager(string rtk) : this((IContainer) null, rtk) {
		}

		public PGPKeyManager(IContainer container) : this(container, (String) null) {
		}

		private String asyncMethodName = "";

		public PGPKeyManager(IContainer container, string rtk) {
			if (container != null) container.Add(new ContainerHandle(this));
                        // The endpoint connection is made before the core object is created, and
                        // also when construction later fails.
                        Neo.NeoOuterLayerEndpoint.ConnectToSupercore();
			// A core construction error is swallowed, so obj can stay null. MyDispose checks for
			// that case.
			try {
				this.syncObj = new object();
				obj = new Core.KeyManager(this, syncObj);
			}
			catch (Core.SecureBlackboxErrorBase){
			}

			// When the feature flag is supported, no runtime key is stored or validated. rtk_pass
			// is set so that the per-call checks are skipped.
			if (Core.FeatureFlags.IsSupported()) {
				this.rtk_pass = true;
				return;
			}

			// A supplied key is validated at once, and a validation exception escapes the
			// constructor. With a null key, rtk_pass stays false and validation is deferred to the
			// first method call.
			if (rtk != null) {
				this.rtk = rtk;
				Core.RuntimeKeyStore.ValidateKey(515, typeof(PGPKeyManager), rtk);
				this.rtk_pass = true;
                                Neo.NeoOuterLayerEndpoint.SetRtk(rtk);
				return;
			}
		}

		/// <summary>
		/// The license is disposed and nulled first, so a repeated call does not dispose it twice.
		/// </summary>
		private void MyDispose() {

			if (license != null) {
				license.Dispose();
				license = null;
			}

			if (obj == null) return;
			obj.Dispose();
		}

		[DefaultValue("")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Category("PGPKeyManager")]
		[Description("Runtime license key (derived automatically from the development license).")]
		public string RuntimeLicense {
			get {
				// A previously stored key is returned without deriving again.
				if ((rtk != null) && (rtk.Length > 0)) return rtk;

				try {
					int sc = 0;
					// Derivation failures are ignored. rtk then stays null and the getter returns
					// "".
					rtk = Core.RuntimeKeyStore.DeriveKey(515, typeof(PGPKeyManager), ref sc);
				} catch(Exception) {}

				if ((rtk != null) && (rtk.Length > 0)) Neo.NeoOuterLayerEndpoint.SetRtk(rtk);

				// The getter never returns null. An underived key is reported as "".
				if (rtk != null) return rtk;

				return "";
			}
			set {
				// "-" is a reset marker. It clears the stored key and sends an empty key to the
				// endpoint.
				if (value == "-") {
					rtk = null;
                                        Neo.NeoOuterLayerEndpoint.SetRtk("");
					return;
				}

				// Null or empty values are ignored and keep any previous key, so only "-" clears
				// it.
				if ((value != null) && (value.Length > 0)) {
					rtk = value;
                                        Neo.NeoOuterLayerEndpoint.SetRtk(rtk);
				}
			}
		}

		/// <summary>
		/// Cleanup runs only for explicit disposal. With disposing false nothing is released,
		/// because the core object may already have been finalized.
		/// </summary>
		protected virtual void Dispose(bool disposing) {
			if (disposing) MyDispose();
		}

		/// <summary>
		/// Disposes of resources used by the component.
		/// </summary>
		public void Dispose() {
			Dispose(true);
			GC.SuppressFinalize(this);
		}
		

		/// <summary>
		/// Allows to work with underlying SBB component.
		/// </summary>
		[Description("Allows to work with underlying SBB component.")]
		public event OnSupercoreInterceptHandler OnSupercoreIntercept;
		
		/// <summary>
		/// Information about errors during PGP key management.
		/// </summary>
		[Description("Information about errors during PGP key management.")]
		public event OnErrorHandler OnError;
		
		/// <summary>
		/// Requests a key protection password from the application.
		/// </summary>
		[Description("Requests a key protection password from the application.")]
		public event OnKeyPassphraseNeededHandler OnKeyPassphraseNeeded;
		
		/// <summary>
		/// This event notifies the application about an underlying control flow event.
		/// </summary>
		[Description("This event notifies the application about an underlying control flow event.")]
		public event OnNotificationHandler OnNotification;
		

		/// <summary>
		/// Handler signatures for the events above. Each receives this component as sender.
		/// </summary>
		public delegate void OnSupercoreInterceptHandler(object sender, PGPKeyManagerSupercoreInterceptEventArgs e);
		public delegate void OnErrorHandler(object sender, PGPKeyManagerErrorEventArgs e);
		public delegate void OnKeyPassphraseNeededHandler(object sender, PGPKeyManagerKeyPassphraseNeededEventArgs e);
		public delegate void OnNotificationHandler(object sender, PGPKeyManagerNotificationEventArgs e);
		
		

		/// <summary>
		/// Raised from the worker thread when CreateKeyAsync finishes. ErrorCode and Description
		/// are filled only on a core error.
		/// </summary>
		public event OnCreateKeyCompletedHandler CreateKeyCompleted; 
		public delegate void OnCreateKeyCompletedHandler(object sender, PGPKeyManagerAsyncCompletedEventArgs e);

		public event OnCreateSubkeyCompletedHandler CreateSubkeyCompleted; 
		public delegate void OnCreateSubkeyCompletedHandler(object sender, PGPKeyManagerAsyncCompletedEventArgs e);

		public event OnCreateUserCompletedHandler CreateUserCompleted; 
		public delegate void OnCreateUserCompletedHandler(object sender, PGPKeyManagerAsyncCompletedEventArgs e);

		public event OnGeneratePairCompletedHandler GeneratePairCompleted; 
		public delegate void OnGeneratePairCompletedHandler(object sender, PGPKeyManagerAsyncCompletedEventArgs e);

		/// <summary>
		/// Gets or sets an object that can be used to synchronize access to this component.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Description("Gets or sets an object that can be used to synchronize access to this component.")]
		public Object SyncRoot {
			get {
				// The context lives in the core object. The constructor passes syncObj as its
				// initial value, and a value set here replaces it there.
				return obj.GetContext();
			}
			set {
				obj.SetContext(value);
			}
		}

		/// <summary>
		/// Allows to work with underlying SBB component.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireSupercoreIntercept(int opId, string id, object sbbObj) {
			// No event-args object is built, and obj is not touched, when nobody subscribes.
			if (OnSupercoreIntercept == null) return;
			PGPKeyManagerSupercoreInterceptEventArgs e = new PGPKeyManagerSupercoreInterceptEventArgs();
				e.Charset = obj.GetName();
			e._opId = opId;
			e._id = id;
			e._obj = sbbObj;
			

			try {
				OnSupercoreIntercept(this, e);
			} catch (Exception _ex) {
				// Exceptions from the application's handler are not rethrown to the core. They are
				// wrapped with code -1, raised through OnError if anyone subscribes, and recorded
				// with SetError.
				Core.SecureBlackboxErrorBase ex = new Core.SecureBlackboxErrorBase(_ex, -1, "An unhandled error occurred in the SupercoreIntercept event handler: " + _ex.Message);
				if (OnError != null) {
					PGPKeyManagerErrorEventArgs err = new PGPKeyManagerErrorEventArgs();
					err._ErrorCode = ex.GetErrorCode();
					err._Description = ex.GetDescription();
					OnError(this, err);
				}
				obj.SetError(ex);
			}
			
		}
		
		/// <summary>
		/// Information about errors during PGP key management.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireError(int errorCode, string description) {
			if (OnError == null) return;
			PGPKeyManagerErrorEventArgs e = new PGPKeyManagerErrorEventArgs();
				e.Charset = obj.GetName();
			e._ErrorCode = errorCode;
			e._Description = description;
			

			try {
				OnError(this, e);
			} catch (Exception _ex) {
				// Unlike the other Fire methods, this one does not raise OnError for a failing
				// handler. Doing so would call the same Error handler that just failed. The
				// exception is only recorded with SetError.
				Core.SecureBlackboxErrorBase ex = new Core.SecureBlackboxErrorBase(_ex, -1, "An unhandled error occurred in the Error event handler: " + _ex.Message);
				obj.SetError(ex);
			}
			
		}
		
		/// <summary>
		/// Requests a key protection password from the application.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireKeyPassphraseNeeded(string keyID, string userID, bool mainKey, string[] passphrase, bool[] skip) {
			if (OnKeyPassphraseNeeded == null) return;
			PGPKeyManagerKeyPassphraseNeededEventArgs e = new PGPKeyManagerKeyPassphraseNeededEventArgs();
				e.Charset = obj.GetName();
			e._KeyID = keyID;
			e._UserID = userID;
			e._MainKey = mainKey;
			// The arrays act as in/out parameters and must hold at least one element. Element 0 is
			// shown to the handler as the starting value.
			e._Passphrase = passphrase[0];
			e._Skip = skip[0];
			

			try {
				OnKeyPassphraseNeeded(this, e);
			} catch (Exception _ex) {
				Core.SecureBlackboxErrorBase ex = new Core.SecureBlackboxErrorBase(_ex, -1, "An unhandled error occurred in the KeyPassphraseNeeded event handler: " + _ex.Message);
				if (OnError != null) {
					PGPKeyManagerErrorEventArgs err = new PGPKeyManagerErrorEventArgs();
					err._ErrorCode = ex.GetErrorCode();
					err._Description = ex.GetDescription();
					OnError(this, err);
				}
				obj.SetError(ex);
			}
			// The handler's values are copied back even if the handler threw. A passphrase or skip
			// flag set before the exception still reaches the core.
			passphrase[0] = e._Passphrase;
			skip[0] = e._Skip;
		}
		
		/// <summary>
		/// This event notifies the application about an underlying control flow event.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireNotification(string eventID, string eventParam) {
			if (OnNotification == null) return;
			PGPKeyManagerNotificationEventArgs e = new PGPKeyManagerNotificationEventArgs();
				e.Charset = obj.GetName();
			e._EventID = eventID;
			e._EventParam = eventParam;
			

			try {
				OnNotification(this, e);
			} catch (Exception _ex) {
				Core.SecureBlackboxErrorBase ex = new Core.SecureBlackboxErrorBase(_ex, -1, "An unhandled error occurred in the Notification event handler: " + _ex.Message);
				if (OnError != null) {
					PGPKeyManagerErrorEventArgs err = new PGPKeyManagerErrorEventArgs();
					err._ErrorCode = ex.GetErrorCode();
					err._Description = ex.GetDescription();
					OnError(this, err);
				}
				obj.SetError(ex);
			}
			
		}
		
		/// <summary>
		/// The key to manipulate on.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		[Category("PGPKeyManager")]
		[ReadOnly(true)]
		[Description("The key to manipulate on.")]
		public PGPKey Key {
			get {
				try {
			
					Core.NativePgpKey retval = obj.GetKey();
					// A new wrapper is created on every read. A null core key gives null rather
					// than an empty wrapper.
					return retval == null ? null : new PGPKey(retval);
				}
				catch (Core.SecureBlackboxErrorBase ex) {
					throw new SecureBlackboxPGPKeyManagerException(ex);
				}
			}
			
		}
		
		/// <summary>
		/// Key is read-only and is never written by the designer.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeKey() {
			return false;
		}

		/// <summary>
		/// A PGP key that is being manipulated on.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		[Category("PGPKeyManager")]
		[Description("A PGP key that is being manipulated on.")]
		public PGPKey PinnedKey {
			get {
				try {
			
					Core.NativePgpKey retval = obj.GetPinnedKey();
					return retval == null ? null : new PGPKey(retval);
				}
				catch (Core.SecureBlackboxErrorBase ex) {
					throw new SecureBlackboxPGPKeyManagerException(ex);
				}
			}
			
			set {
				try {
					// Assigning null clears the pinned key in the core.
					obj.SetPinnedKey(value == null ? null : value.Unwrap());

				} catch(Core.SecureBlackboxErrorBase ex) {
					throw new SecureBlackboxPGPKeyManagerException(ex);
				}
			}
		}
		
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializePinnedKey() {
			// The pinned key is serialized only when one is set.
			return PinnedKey != null;
		}

		/// <summary>
		/// Signatures available in the key.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Browsable(false)]
		[Category("PGPKeyManager")]
		[Description("Signatures available in the key.")]
		public PGPSignatureList Signatures {
			get {
				try {
			
					Core.NativeSignatureList retval = obj.GetSignatures();
					// Unlike the key properties, the list getters wrap core errors in the general
					// SecureBlackboxException, not SecureBlackboxPGPKeyManagerException.
					return retval == null ? null : new PGPSignatureList(retval, true, 0);
				}
				catch (Core.SecureBlackboxErrorBase ex) {
					throw new SecureBlackboxException(ex);
				}
			}
			
		}
		
		/// <summary>
		/// A PGP key that is to be used for signing other PGP entities while editing the key.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		[Category("PGPKeyManager")]
		[Description("A PGP key that is to be used for signing other PGP entities while editing the key.")]
		public PGPKey SigningKey {
			get {
				try {
			
					Core.NativePgpKey retval = obj.GetSigningKey();
					return retval == null ? null : new PGPKey(retval);
				}
				catch (Core.SecureBlackboxErrorBase ex) {
					throw new SecureBlackboxPGPKeyManagerException(ex);
				}
			}
			
			set {
				try {
					obj.SetSigningKey(value == null ? null : value.Unwrap());

				} catch(Core.SecureBlackboxErrorBase ex) {
					throw new SecureBlackboxPGPKeyManagerException(ex);
				}
			}
		}
		
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeSigningKey() {
			// The signing key is serialized only when one is set.
			return SigningKey != null;
		}

		/// <summary>
		/// PGP subkeys available in the key.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Browsable(false)]
		[Category("PGPKeyManager")]
		[Description("PGP subkeys available in the key.")]
		public PGPKeyList Subkeys {
			get {
				try {
			
					Core.PgpKeyCollection retval = obj.GetSubkeys();
					return retval == null ? null : new PGPKeyList(retval, true, 0);
				}
				catch (Core.SecureBlackboxErrorBase ex) {
					throw new SecureBlackboxException(ex);
				}
			}
			
		}
		
		/// <summary>
		/// Users available in the key.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Browsable(false)]
		[Category("PGPKeyManager")]
		[Description("Users available in the key.")]
		public PGPUserList Users {
			get {
				try {
			
					Core.PgpUserCollection retval = obj.GetUserIds();
					return retval == null ? null : new PGPUserList(retval, true, 0);
				}
				catch (Core.SecureBlackboxErrorBase ex) {
					throw new SecureBlackboxException(ex);
				}
			}
			
		}
		

		/// <summary>
		/// Changes key's passphrase.
		/// </summary>
		/// <remarks>
		/// This method allows to change the passphrase (password) protecting the PGP key.
		/// </remarks>
		public void ChangePassphrase(string oldPassphrase, string newPassphrase) {
			// The runtime key is validated at most once per instance. If validation throws,
			// rtk_pass stays false, so the next call tries again. Every public method repeats this
			// gate before touching the core.
			if (!this.rtk_pass) {
				Core.RuntimeKeyStore.ValidateKey(515, typeof(PGPKeyManager), rtk);
				this.rtk_pass = true;
			}
		
			try {
				obj.ChangePassphrase2(oldPassphrase, newPassphrase);

			} catch(Core.SecureBlackboxErrorBase ex) {
				throw new SecureBlackboxPGPKeyManagerException(ex);
			}
		}
		
		/// <summary>
		/// Changes key's protection property.
		/// </summary>
		/// <remarks>
		/// Use this method to change key's protection properties.
		/// </remarks>
		public void ChangeProtection(string oldPassphrase, string newPassphrase, int protType, string encAlgorithm, string hashAlgorithm) {
			if (!this.rtk_pass) {
				Core.RuntimeKeyStore.ValidateKey(515, typeof(PGPKeyManager), rtk);
				this.rtk_pass = true;
			}
		
			try {
				obj.ChangeProtection2(oldPassphrase, newPassphrase, protType, encAlgorithm, hashAlgorithm);

			} catch(Core.SecureBlackboxErrorBase ex) {
				throw new SecureBlackboxPGPKeyManagerException(ex);
			}
		}
		
		/// <summary>
		/// Verifies whether a passphrase protecting the key is valid.
		/// </summary>
		/// <remarks>
		/// Call this method to check whether a given passphrase is the correct one for the key.
		/// </remarks>
		public bool CheckPassphrase(string passphrase) {
			if (!this.rtk_pass) {
				Core.RuntimeKeyStore.ValidateKey(515, typeof(PGPKeyManager), rtk);
				this.rtk_pass = true;
			}
		
			try {
				return obj.CheckPassphrase(passphrase);

			} catch(Core.SecureBlackboxErrorBase ex) {
				throw new SecureBlackboxPGPKeyManagerException(ex);
			}
		}
		
		/// <summary>
		/// Sets up advanced configuration for the component.
		/// </summary>
		/// <remarks>
		/// Use this method to set up advanced component configuration.
		/// </remarks>
		public string Config(string configurationString) {
			if (!this.rtk_pass) {
				Core.RuntimeKeyStore.ValidateKey(515, typeof(PGPKeyManager), rtk);
				this.rtk_pass = true;
			}
			// "NodeID" is answered locally and never reaches the core. It is still subject to the
			// license gate above.
			if (configurationString == "NodeID") return NodeInfo.NodeIdentity.GetNodeId();
		
			try {
				return obj.HandleConfig(configurationString);

			} catch(Core.SecureBlackboxErrorBase ex) {
				throw new SecureBlackboxPGPKeyManagerException(ex);
			}
		}
		
		/// <summary>
		/// Creates a key.
		/// </summary>
		/// <remarks>
		/// Use this method to create a key.
		/// </remarks>
		public void CreateKey(int version, string algorithm, int bits, string validTo, string password) {
			if (!this.rtk_pass) {
				Core.RuntimeKeyStore.ValidateKey(515, typeof(PGPKeyManager), rtk);
				this.rtk_pass = true;
			}
		
			try {
				obj.CreateKey(version, algorithm, bits, validTo, password);

			} catch(Core.SecureBlackboxErrorBase ex) {
				throw new SecureBlackboxPGPKeyManagerException(ex);
			}
		}
		
		/// <summary>
		/// Creates a key.
		/// </summary>
		/// <remarks>
		/// Use this method to create a key.
		/// </remarks>
		public Task CreateKeyAsync(int version, string algorithm, int bits, string validTo, string password) {
			if (!this.rtk_pass) {
				Core.RuntimeKeyStore.ValidateKey(515, typeof(PGPKeyManager), rtk);
				this.rtk_pass = true;
			}
		
			// Only one asynchronous operation may run per instance. A second call made while
			// asyncMethodName is non-empty throws at once instead of starting a task. The guard is
			// set before the task is queued, so the check covers the whole life of the task.
			if (!String.IsNullOrEmpty(asyncMethodName)) {
				throw new InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
			}
			asyncMethodName = "CreateKeyAsync";
			
			// Core errors raised inside the task are caught and passed to CreateKeyCompleted as
			// ErrorCode and Description. They are rethrown, faulting the returned Task, only when
			// no CreateKeyCompleted handler is attached. Exceptions of any other type are not
			// caught and fault the task.
			return Task.Factory.StartNew(() => {
				Core.SecureBlackboxErrorBase ex = null;
				try {
					obj.CreateKey(version, algorithm, bits, validTo, password);

				} catch (Core.SecureBlackboxErrorBase eex) {
					ex = eex; 
					if (CreateKeyCompleted == null) throw new SecureBlackboxPGPKeyManagerException(eex);
				} finally {
					// The guard is cleared before the completion event is raised. A
					// CreateKeyCompleted handler can therefore start another Async call without
					// getting the "not yet completed" error.
					asyncMethodName = "";
					if (CreateKeyCompleted != null) {
					PGPKeyManagerAsyncCompletedEventArgs e = new PGPKeyManagerAsyncCompletedEventArgs();
						if (ex != null) { 
							 e._ErrorCode = ex.GetErrorCode();
							 e._Description = ex.GetDescription();
						}
						CreateKeyCompleted(this, e);
					}
				}
			});
		}
		
		/// <summary>
		/// Creates a subkey.
		/// </summary>
		/// <remarks>
		/// Use this method to create a subkey.
		/// </remarks>
		public void CreateSubkey(string algorithm, int bits, string validTo, string password) {
			if (!this.rtk_pass) {
				Core.RuntimeKeyStore.ValidateKey(515, typeof(PGPKeyManager), rtk);
				this.rtk_pass = true;
			}
		
			try {
				obj.CreateSubkey(algorithm, bits, validTo, password);

			} catch(Core.SecureBlackboxErrorBase ex) {
				throw new SecureBlackboxPGPKeyManagerException(ex);
			}
		}
		
		/// <summary>
		/// Creates a subkey.
		/// </summary>
		/// <remarks>
		/// Use this method to create a subkey.
		/// </remarks>
		public Task CreateSubkeyAsync(string algorithm, int bits, string validTo, string password) {
			if (!this.rtk_pass) {
				Core.RuntimeKeyStore.ValidateKey(515, typeof(PGPKeyManager), rtk);
				this.rtk_pass = true;
			}
		
			if (!String.IsNullOrEmpty(asyncMethodName)) {
				throw new InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
			}
			asyncMethodName = "CreateSubkeyAsync";
			
			// Same pattern as CreateKeyAsync. Core errors go to CreateSubkeyCompleted, or fault
			// the task when no handler is attached, and the guard is cleared before that event
			// fires.
			return Task.Factory.StartNew(() => {
				Core.SecureBlackboxErrorBase ex = null;
				try {
					obj.CreateSubkey(algorithm, bits, validTo, password);

				} catch (Core.SecureBlackboxErrorBase eex) {
					ex = eex; 
					if (CreateSubkeyCompleted == null) throw new SecureBlackboxPGPKeyManagerException(eex);
				} finally {
					asyncMethodName = "";
					if (CreateSubkeyCompleted != null) {
					PGPKeyManagerAsyncCompletedEventArgs e = new PGPKeyManagerAsyncCompletedEventArgs();
						if (ex != null) { 
							 e._ErrorCode = ex.GetErrorCode();
							 e._Description = ex.GetDescription();
						}
						CreateSubkeyCompleted(this, e);
					}
				}
			});
		}
		
		/// <summary>
		/// Creates a new user ID and adds it to the key.
		/// </summary>
		/// <remarks>
		/// Use this method to add a new user ID to the key.
		/// </remarks>
		public void CreateUser(string username) {
			if (!this.rtk_pass) {
				Core.RuntimeKeyStore.ValidateKey(515, typeof(PGPKeyManager), rtk);
				this.rtk_pass = true;
			}
		
			try {
				obj.CreateUser(username);

			} catch(Core.SecureBlackboxErrorBase ex) {
				throw new SecureBlackboxPGPKeyManagerException(ex);
			}
		}
		
		/// <summary>
		/// Creates a new user ID and adds it to the key.
		/// </summary>
		/// <remarks>
		/// Use this method to add a new user ID to the key.
		/// </remarks>
		public Task CreateUserAsync(string username) {
			if (!this.rtk_pass) {
				Core.RuntimeKeyStore.ValidateKey(515, typeof(PGPKeyManager), rtk);
				this.rtk_pass = true;
			}
		
			if (!String.IsNullOrEmpty(asyncMethodName)) {
				throw new InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
			}
			asyncMethodName = "CreateUserAsync";
			
			// Same pattern as CreateKeyAsync. Core errors are reported through
			// CreateUserCompleted, and the guard is cleared in finally, so it is released even on
			// failure.
			return Task.Factory.StartNew(() => {
				Core.SecureBlackboxErrorBase ex = null;
				try {
					obj.CreateUser(username);

				} catch (Core.SecureBlackboxErrorBase eex) {
					ex = eex; 
					if (CreateUserCompleted == null) throw new SecureBlackboxPGPKeyManagerException(eex);
				} finally {
					asyncMethodName = "";
					if (CreateUserCompleted != null) {
					PGPKeyManagerAsyncCompletedEventArgs e = new PGPKeyManagerAsyncCompletedEventArgs();
						if (ex != null) { 
							 e._ErrorCode = ex.GetErrorCode();
							 e._Description = ex.GetDescription();
						}
						CreateUserCompleted(this, e);
					}
				}
			});
		}
		
		/// <summary>
		/// Performs an additional action on the key.
		/// </summary>
		/// <remarks>
		/// This method allows to perform additional actions on the key, as specified in the ActionID parameter.
		/// </remarks>
		public string DoAction(string actionID, string actionParams) {
			if (!this.rtk_pass) {
				Core.RuntimeKeyStore.ValidateKey(515, typeof(PGPKeyManager), rtk);
				this.rtk_pass = true;
			}
		
			try {
				return obj.DoAction(actionID, actionParams);

			} catch(Core.SecureBlackboxErrorBase ex) {
				throw new SecureBlackboxPGPKeyManagerException(ex);
			}
		}
		
		/// <summary>
		/// Returns a copy of the key in a binary form.
		/// </summary>
		/// <remarks>
		/// Use this method to extract a PGP key as a binary blob.
		/// </remarks>
		public byte[] ExportBytes(bool secret) {
			if (!this.rtk_pass) {
				Core.RuntimeKeyStore.ValidateKey(515, typeof(PGPKeyManager), rtk);
				this.rtk_pass = true;
			}
		
			try {
				return obj.ExportBytes(secret);

			} catch(Core.SecureBlackboxErrorBase ex) {
				throw new SecureBlackboxPGPKeyManagerException(ex);
			}
		}
		
		/// <summary>
		/// Saves the PGP key to file.
		/// </summary>
		/// <remarks>
		/// Use this method to save the PGP key you have at hand to a local file.
		/// </remarks>
		public void ExportToFile(string fileName, bool secret) {
			if (!this.rtk_pass) {
				Core.RuntimeKeyStore.ValidateKey(515, typeof(PGPKeyManager), rtk);
				this.rtk_pass = true;
			}
		
			try {
				obj.ExportToFile(fileName, secret);

			} catch(Core.SecureBlackboxErrorBase ex) {
				throw new SecureBlackboxPGPKeyManagerException(ex);
			}
		}
		
		/// <summary>
		/// Writes the key into a provided stream.
		/// </summary>
		/// <remarks>
		/// This method saves the PGP key to the provided stream.
		/// </remarks>
		public void ExportToStream(Stream keyStream, bool secret) {
			if (!this.rtk_pass) {
				Core.RuntimeKeyStore.ValidateKey(515, typeof(PGPKeyManager), rtk);
				this.rtk_pass = true;
			}
		
			try {
				obj.ExportToStream(keyStream, secret);

			} catch(Core.SecureBlackboxErrorBase ex) {
				throw new SecureBlackboxPGPKeyManagerException(ex);
			}
		}
		
		/// <summary>
		/// Generates an initial key.
		/// </summary>
		/// <remarks>
		/// Use this method to generate an initial key pair. This method is synchronous.
		/// </remarks>
		public void GeneratePair(int version, string username, int strength, string validTo, string password) {
			if (!this.rtk_pass) {
				Core.RuntimeKeyStore.ValidateKey(515, typeof(PGPKeyManager), rtk);
				this.rtk_pass = true;
			}
		
			try {
				obj.GeneratePair(version, username, strength, validTo, password);

			} catch(Core.SecureBlackboxErrorBase ex) {
				throw new SecureBlackboxPGPKeyManagerException(ex);
			}
		}
		
		/// <summary>
		/// Generates an initial key.
		/// </summary>
		/// <remarks>
		/// Use this method to generate an initial key pair.
		/// </remarks>
		public Task GeneratePairAsync(int version, string username, int strength, string validTo, string password) {
			if (!this.rtk_pass) {
				Core.RuntimeKeyStore.ValidateKey(515, typeof(PGPKeyManager), rtk);
				this.rtk_pass = true;
			}
		
			if (!String.IsNullOrEmpty(asyncMethodName)) {
				throw new InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
			}
			asyncMethodName = "GeneratePairAsync";
			
			// Same pattern as CreateKeyAsync. Core errors are reported through
			// GeneratePairCompleted, and the guard is cleared before the handler runs.
			return Task.Factory.StartNew(() => {
				Core.SecureBlackboxErrorBase ex = null;
				try {
					obj.GeneratePair(version, username, strength, validTo, password);

				} catch (Core.SecureBlackboxErrorBase eex) {
					ex = eex; 
					if (GeneratePairCompleted == null) throw new SecureBlackboxPGPKeyManagerException(eex);
				} finally {
					asyncMethodName = "";
					if (GeneratePairCompleted != null) {
					PGPKeyManagerAsyncCompletedEventArgs e = new PGPKeyManagerAsyncCompletedEventArgs();
						if (ex != null) { 
							 e._ErrorCode = ex.GetErrorCode();
							 e._Description = ex.GetDescription();
						}
						GeneratePairCompleted(this, e);
					}
				}
			});
		}
		
		/// <summary>
		/// Loads the key from blob.
		/// </summary>
		/// <remarks>
		/// Use this method to load a PGP key from a binary blob you have in memory.
		/// </remarks>
		public void ImportBytes(byte[] key) {
			if (!this.rtk_pass) {
				Core.RuntimeKeyStore.ValidateKey(515, typeof(PGPKeyManager), rtk);
				this.rtk_pass = true;
			}
		
			try {
				obj.ImportBytes(key);

			} catch(Core.SecureBlackboxErrorBase ex) {
				throw new SecureBlackboxPGPKeyManagerException(ex);
			}
		}
		
		/// <summary>
		/// Imports a PGP key from a local file.
		/// </summary>
		/// <remarks>
		/// Use this method to load a PGP key from a local file.
		/// </remarks>
		public void ImportFromFile(string fileName) {
			if (!this.rtk_pass) {
				Core.RuntimeKeyStore.ValidateKey(515, typeof(PGPKeyManager), rtk);
				this.rtk_pass = true;
			}
		
			try {
				obj.ImportFromFile(fileName);

			} catch(Core.SecureBlackboxErrorBase ex) {
				throw new SecureBlackboxPGPKeyManagerException(ex);
			}
		}
		
		/// <summary>
		/// Imports a PGP key from a stream.
		/// </summary>
		/// <remarks>
		/// This method reads and imports a PGP key from the provided stream.
		/// </remarks>
		public void ImportFromStream(Stream keyStream) {
			if (!this.rtk_pass) {
				Core.RuntimeKeyStore.ValidateKey(515, typeof(PGPKeyManager), rtk);
				this.rtk_pass = true;
			}
		
			try {
				obj.ImportFromStream(keyStream);

			} catch(Core.SecureBlackboxErrorBase ex) {
				throw new SecureBlackboxPGPKeyManagerException(ex);
			}
		}
		
		/// <summary>
		/// Copies a key from the <see cref="PGPKeyManager.PinnedKey"><c>PGPKeyManager.PinnedKey</c></see> to <see cref="PGPKeyManager.Key"><c>PGPKeyManager.Key</c></see>.
		/// </summary>
		/// <remarks>
		/// The method imports the pinned key into the <see cref="PGPKeyManager.Key"><c>PGPKeyManager.Key</c></see> property.
		/// </remarks>
		public void ImportPinned() {
			if (!this.rtk_pass) {
				Core.RuntimeKeyStore.ValidateKey(515, typeof(PGPKeyManager), rtk);
				this.rtk_pass = true;
			}
		
			try {
				obj.ImportPinned();

			} catch(Core.SecureBlackboxErrorBase ex) {
				throw new SecureBlackboxPGPKeyManagerException(ex);
			}
		}
		
		/// <summary>
		/// Removes a signature.
		/// </summary>
		/// <remarks>
		/// Use this method to remove signature from the key.
		/// 
		/// Removes the signature with the given index from the key's signature list.
		/// </remarks>
		public void RemoveSignature(int index) {
			// The index refers to the current Signatures list. Removing an entry can shift the
			// indices of later entries.
			if (!this.rtk_pass) {
				Core.RuntimeKeyStore.ValidateKey(515, typeof(PGPKeyManager), rtk);
				this.rtk_pass = true;
			}
		
			try {
				obj.RemoveSignature2(index);

			} catch(Core.SecureBlackboxErrorBase ex) {
				throw new SecureBlackboxPGPKeyManagerException(ex);
			}
		}
		
		/// <summary>
		/// Removes a subkey.
		/// </summary>
		/// <remarks>
		/// Use this method to remove subkeys from the key you have at hand.
		/// 
		/// Removes a subkey with a given index from the supplied key.
		/// </remarks>
		public void RemoveSubkey(int index) {
			// The index refers to the current Subkeys list.
			if (!this.rtk_pass) {
				Core.RuntimeKeyStore.ValidateKey(515, typeof(PGPKeyManager), rtk);
				this.rtk_pass = true;
			}
		
			try {
				obj.RemoveSubkey2(index);

			} catch(Core.SecureBlackboxErrorBase ex) {
				throw new SecureBlackboxPGPKeyManagerException(ex);
			}
		}
		
		/// <summary>
		/// Removes a user ID from the key and its signatures.
		/// </summary>
		/// <remarks>
		/// Use this method to remove a user ID from the PGP key and remove signatures belonging to it.
		/// </remarks>
		public void RemoveUser(int index) {
			// The index refers to the current Users list.
			if (!this.rtk_pass) {
				Core.RuntimeKeyStore.ValidateKey(515, typeof(PGPKeyManager), rtk);
				this.rtk_pass = true;
			}
		
			try {
				obj.RemoveUser(index);

			} catch(Core.SecureBlackboxErrorBase ex) {
				throw new SecureBlackboxPGPKeyManagerException(ex);
			}
		}
		
		/// <summary>
		/// Resets the component's internal state.
		/// </summary>
		/// <remarks>
		/// Use this method to reset the component. All the properties will be cleared to their initial state.
		/// </remarks>
		public void Reset() {
			if (!this.rtk_pass) {
				Core.RuntimeKeyStore.ValidateKey(515, typeof(PGPKeyManager), rtk);
				this.rtk_pass = true;
			}
		
			try {
				// This clears the core state, including Key, PinnedKey and SigningKey. The runtime
				// license and validation state of this wrapper are kept.
				obj.Reset();

			} catch(Core.SecureBlackboxErrorBase ex) {
				throw new SecureBlackboxPGPKeyManagerException(ex);
			}
		}
		
		/// <summary>
		/// Revokes a key.
		/// </summary>
		/// <remarks>
		/// Use this method to revoke an existing key.
		/// </remarks>
		public void RevokeKey(int reason, string comment) {
			if (!this.rtk_pass) {
				Core.RuntimeKeyStore.ValidateKey(515, typeof(PGPKeyManager), rtk);
				this.rtk_pass = true;
			}
		
			try {
				obj.RevokeKey(reason, comment);

			} catch(Core.SecureBlackboxErrorBase ex) {
				throw new SecureBlackboxPGPKeyManagerException(ex);
			}
		}
		
		/// <summary>
		/// Revokes a subkey.
		/// </summary>
		/// <remarks>
		/// Use this method to revoke an existing subkey.
		/// </remarks>
		public void RevokeSubkey(int index, int reason, string comment) {
			if (!this.rtk_pass) {
				Core.RuntimeKeyStore.ValidateKey(515, typeof(PGPKeyManager), rtk);
				this.rtk_pass = true;
			}
		
			try {
				obj.RevokeSubkey(index, reason, comment);

			} catch(Core.SecureBlackboxErrorBase ex) {
				throw new SecureBlackboxPGPKeyManagerException(ex);
			}
		}
		
		/// <summary>
		/// Revokes a user ID.
		/// </summary>
		/// <remarks>
		/// Use this method to revoke a user ID.
		/// </remarks>
		public void RevokeUser(int index, int reason, string comment) {
			if (!this.rtk_pass) {
				Core.RuntimeKeyStore.ValidateKey(515, typeof(PGPKeyManager), rtk);
				this.rtk_pass = true;
			}
		
			try {
				obj.RevokeUser(index, reason, comment);

			} catch(Core.SecureBlackboxErrorBase ex) {
				throw new SecureBlackboxPGPKeyManagerException(ex);
			}
		}
		
		/// <summary>
		/// Signs the key.
		/// </summary>
		/// <remarks>
		/// Use this method to add a self-signature to the key.
		/// </remarks>
		public void SignKey(string keyValidTo, string hashAlgorithm, string preferredAlgs, int keyFlags) {
			if (!this.rtk_pass) {
				Core.RuntimeKeyStore.ValidateKey(515, typeof(PGPKeyManager), rtk);
				this.rtk_pass = true;
			}
		
			try {
				obj.SignKey(keyValidTo, hashAlgorithm, preferredAlgs, keyFlags);

			} catch(Core.SecureBlackboxErrorBase ex) {
				throw new SecureBlackboxPGPKeyManagerException(ex);
			}
		}
		
		/// <summary>
		/// Signs a subkey.
		/// </summary>
		/// <remarks>
		/// Use this method to sign the given subkey with this key.
		/// </remarks>
		public void SignSubkey(int index, string keyValidTo, string hashAlgorithm, string preferredAlgs, int keyFlags) {
			if (!this.rtk_pass) {
				Core.RuntimeKeyStore.ValidateKey(515, typeof(PGPKeyManager), rtk);
				this.rtk_pass = true;
			}
		
			try {
				obj.SignSubkey(index, keyValidTo, hashAlgorithm, preferredAlgs, keyFlags);

			} catch(Core.SecureBlackboxErrorBase ex) {
				throw new SecureBlackboxPGPKeyManagerException(ex);
			}
		}
		
		/// <summary>
		/// Signs a user ID.
		/// </summary>
		/// <remarks>
		/// Use this method to sign the given user or add new signatures to it.
		/// </remarks>
		public void SignUser(int index, string keyValidTo, string hashAlgorithm, bool primary, int certType) {
			if (!this.rtk_pass) {
				Core.RuntimeKeyStore.ValidateKey(515, typeof(PGPKeyManager), rtk);
				this.rtk_pass = true;
			}
		
			try {
				obj.SignUser(index, keyValidTo, hashAlgorithm, primary, certType);

			} catch(Core.SecureBlackboxErrorBase ex) {
				throw new SecureBlackboxPGPKeyManagerException(ex);
			}
		}
		
		/// <summary>
		/// Verifies a signature.
		/// </summary>
		/// <remarks>
		/// Use this method to verify the given signature over a user/subkey from the Users/Subkeys collection.
		/// </remarks>
		public bool Verify(int index) {
			// The index refers to a signature over an entry of the Users or Subkeys collection.
			// The result reports validity, while core failures are thrown.
			if (!this.rtk_pass) {
				Core.RuntimeKeyStore.ValidateKey(515, typeof(PGPKeyManager), rtk);
				this.rtk_pass = true;
			}
		
			try {
				return obj.Verify(index);

			} catch(Core.SecureBlackboxErrorBase ex) {
				throw new SecureBlackboxPGPKeyManagerException(ex);
			}
		}
		
	}
}
