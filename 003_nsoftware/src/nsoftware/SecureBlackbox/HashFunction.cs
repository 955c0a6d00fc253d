/*
 * Wraps a Core.JwsHashFunction in a component. Properties and methods forward to that core object,
 * and its SecureBlackboxException2 errors are rethrown as SecureBlackboxHashFunctionException.
 * Hash, HashFile and HashStream return a digest in one call. Update, UpdateFile and UpdateStream
 * pass data to the core object, and Finish returns bytes from it. Every public method first runs a
 * lazy license check, which is recorded in rtk_pass. The async variants share the asyncMethodName
 * field, so only one of them can run at a time, and they report core errors through their
 * completion events. The Fire methods raise the component's events and keep handler exceptions
 * away from the caller.
 */
using System;
using System.IO;
using System.ComponentModel;
using nsoftware.SecureBlackbox;
using System.Threading.Tasks;

namespace nsoftware.SecureBlackbox {
/// <summary> The HashFunction component is used for hashing data. </summary>
#pragma warning disable 1591
public class HashFunction : IDisposable, Core.IStatusEvents, Core.ISupercoreEvents
{
	#region Attributes

	private static readonly object licenseManagerLock = new object();
	private static object httpCtx = null;


	/// <summary>
	/// Every property and method delegates to this core object. It stays null if its creation in
	/// the constructor throws a core exception, because the constructor swallows that exception.
	/// </summary>
	private Core.JwsHashFunction obj;
	/// <summary>
	/// Passed to the core object when it is created. SyncRoot reads and writes the core object's
	/// context, not this field.
	/// </summary>
	private object syncObj;

	/// <summary>
	/// The runtime key used for deferred validation. When the constructor returns early through the
	/// LicenseChecker branch, this stays unset even if a key was passed.
	/// </summary>
	private String rtk;
	/// <summary>
	/// Once true, methods skip ValidateLicense. It is set in the constructor or on the first public
	/// method call that validates successfully.
	/// </summary>
	private bool rtk_pass;


	private System.ComponentModel.License lob;

	static object GetHttpContextBase() {
		return null;
	}

	static object GetHttpContext() {
		try {
			return httpCtx ?? GetHttpContextBase();
		} catch {}
		return null;
	}

	#endregion

	#region constructors 

	/// <summary>
	/// The shorter constructors all chain to the two-argument one, passing null for whatever is
	/// missing.
	/// </summary>
	public HashFunction() : this(null, null) {		
	}
	public HashFunction(string rtk) : this(null, rtk) {
	}
	public HashFunction(System.ComponentModel.IContainer container) : this(container, null) {
	}


	/// <summary>
	/// An empty string means no async call is running. Each *Async method sets this before starting
	/// its task and clears it in the task's finally block. The synchronous methods never read it.
	/// </summary>
	string asyncMethodName = "";

	/// <summary> Default constructor. </summary>
	public HashFunction(System.ComponentModel.IContainer container, string rtk)
	{
		if (container != null) {
			// Registers this component with a designer container through a ContainerHandle wrapper
			// rather than adding the component directly.
			container.Add(new ContainerHandle(this));
		}
		Neo.NeoOuterLayerEndpoint.ConnectToSupercore();


		try
		{
			// Initalize synchronization object
			syncObj = new Object();
			// These defaults match the DefaultValue attributes: "SHA256" for Algorithm, false for
			// FIPSMode (stored as the core object's dirty flag), and 0 as the OutputEncoding
			// value.
			obj = new Core.JwsHashFunction(this, syncObj);
			obj.SetHashAlgorithm("SHA256");
			obj.SetDirty(false);
			obj.SetEncodingType(0);
		}
		catch(Core.SecureBlackboxException2) {}


		// On this path rtk_pass is set without storing the rtk argument.
		if (Core.LicenseChecker.IsSupported()) {
			rtk_pass = true;
			return;
		}
		// rtk_pass is set only after ValidateLicense returns. With no key and no LicenseChecker
		// support, rtk_pass stays false, and validation happens on the first method call using a
		// null rtk.
		if (rtk != null) {
			this.rtk = rtk;
			Core.RuntimeLicenseStore.ValidateLicense(406, typeof(HashFunction), rtk);
			rtk_pass = true;
			Neo.NeoOuterLayerEndpoint.SetRtk(rtk);
			return;
		}
	}
	#region Cleanup

	/// <summary>
	/// lob is disposed and cleared. obj is disposed but keeps its reference, so any member used
	/// afterwards still calls the disposed core object.
	/// </summary>
	private void MyDispose()
	{
		if (lob != null) {
			lob.Dispose();
			lob = null;
		}
		if (obj != null) {
			obj.Dispose();
		}

	}



	// Runtime license key.
	/// <summary> Runtime license key (derived automatically from the development license).</summary>
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
	[Browsable(false), DefaultValue(""), Description("Runtime license key (derived automatically from the development license).")]
	[Category("HashFunction")]
	public string RuntimeLicense
	{
		// Returns a cached non-empty key. Otherwise it generates one, swallowing any exception,
		// pushes a non-empty result to the endpoint, and returns "" instead of null.
		get {
			if ((rtk != null) && (rtk.Length > 0)) {
				return rtk;
			}

			try
			{
				int _s_i = 0;
				// The value written to _s_i by reference is discarded.
				rtk = Core.RuntimeLicenseStore.GenerateRuntimeLicense(406, typeof(HashFunction), ref _s_i);
			}
			catch (Exception) { }

			if (!string.IsNullOrEmpty(rtk))
				Neo.NeoOuterLayerEndpoint.SetRtk(rtk);

			if (rtk != null) {
				return rtk;
			}
			return "";
		}

		set {
			// "-" is a sentinel that clears the key both here and in the endpoint. A null or empty
			// value is ignored, so the previous key stays in place.
			if (value == "-") {
				rtk = null;
				Neo.NeoOuterLayerEndpoint.SetRtk("");
				return;
			}

			if ((value != null) && (value.Length > 0)) {
				rtk = value;
				Neo.NeoOuterLayerEndpoint.SetRtk(rtk);
			}
		}
	}

	/// <summary>
	/// The class has no finalizer, so the disposing == false path does nothing.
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

	#endregion


	#endregion

	#region Events

	public delegate void OnSupercoreInterceptHandler(object sender, HashFunctionSupercoreInterceptEventArgs e);

	public delegate void OnErrorHandler(object sender, HashFunctionErrorEventArgs e);

	public delegate void OnNotificationHandler(object sender, HashFunctionNotificationEventArgs e);

[Description("Allows to work with underlying SBB component.")]
public event OnSupercoreInterceptHandler OnSupercoreIntercept;

[Description("Informs about errors during cryptographic operations.")]
public event OnErrorHandler OnError;

[Description("This event notifies the application about an underlying control flow event.")]
public event OnNotificationHandler OnNotification;
	public delegate void OnHashCompletedHandler(object sender, HashFunctionAsyncCompletedEventArgs e);
	public event OnHashCompletedHandler HashCompleted;

	public delegate void OnHashFileCompletedHandler(object sender, HashFunctionAsyncCompletedEventArgs e);
	public event OnHashFileCompletedHandler HashFileCompleted;

	public delegate void OnHashStreamCompletedHandler(object sender, HashFunctionAsyncCompletedEventArgs e);
	public event OnHashStreamCompletedHandler HashStreamCompleted;

	public delegate void OnUpdateCompletedHandler(object sender, HashFunctionAsyncCompletedEventArgs e);
	public event OnUpdateCompletedHandler UpdateCompleted;

	public delegate void OnUpdateFileCompletedHandler(object sender, HashFunctionAsyncCompletedEventArgs e);
	public event OnUpdateFileCompletedHandler UpdateFileCompleted;

	public delegate void OnUpdateStreamCompletedHandler(object sender, HashFunctionAsyncCompletedEventArgs e);
	public event OnUpdateStreamCompletedHandler UpdateStreamCompleted;

	#endregion

	#region Public Properties
	/// <summary> Allows to use the same object in multiple threads. </summary>
	[Browsable(false)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	[Description("Gets or sets an object that can be used to synchronize access to this component.")]
	public Object SyncRoot
	{
		// Reads the core object's context, not the syncObj field.
		get {  return obj.GetContext(); }
		set { obj.SetContext(value); }
	}

	[EditorBrowsable(EditorBrowsableState.Never)]
	public void FireSupercoreIntercept(int opId, string id, Object sbbObj) {
		if (OnSupercoreIntercept != null) {
			HashFunctionSupercoreInterceptEventArgs e = new HashFunctionSupercoreInterceptEventArgs();
			// Charset is taken from obj.GetName().
			e.Charset = obj.GetName();
			e._opId = opId;
			e._id = id;
			e._obj = sbbObj;
			try {
				OnSupercoreIntercept(this, e);
			}
			catch (Exception ex) {
					Core.SecureBlackboxException2 _e_x = new Core.SecureBlackboxException2(ex, -1, "An unhandled error occurred in the SupercoreIntercept event handler: " + ex.Message);
					if (OnError != null) {
						HashFunctionErrorEventArgs e2 = new HashFunctionErrorEventArgs();
						e2._ErrorCode = _e_x.GetErrorCode();
						e2._Description = _e_x.GetDescription();
						OnError(this, e2);
					}
				obj.SetError(_e_x);
			}
		}
	}

	[EditorBrowsable(EditorBrowsableState.Never)]
	public void FireError(int errorCode, string description) {
		if (OnError != null) {
			HashFunctionErrorEventArgs e = new HashFunctionErrorEventArgs();
			e.Charset = obj.GetName();
			e._ErrorCode = errorCode;
			e._Description = description;
			try {
				OnError(this, e);
			}
			catch (Exception ex) {
					Core.SecureBlackboxException2 _e_x = new Core.SecureBlackboxException2(ex, -1, "An unhandled error occurred in the Error event handler: " + ex.Message);
				obj.SetError(_e_x);
			}
		}
	}

	[EditorBrowsable(EditorBrowsableState.Never)]
	public void FireNotification(string eventID, string eventParam) {
		if (OnNotification != null) {
			HashFunctionNotificationEventArgs e = new HashFunctionNotificationEventArgs();
			e.Charset = obj.GetName();
			e._EventID = eventID;
			e._EventParam = eventParam;
			try {
				OnNotification(this, e);
			}
			catch (Exception ex) {
					Core.SecureBlackboxException2 _e_x = new Core.SecureBlackboxException2(ex, -1, "An unhandled error occurred in the Notification event handler: " + ex.Message);
					if (OnError != null) {
						HashFunctionErrorEventArgs e2 = new HashFunctionErrorEventArgs();
						e2._ErrorCode = _e_x.GetErrorCode();
						e2._Description = _e_x.GetDescription();
						OnError(this, e2);
					}
				obj.SetError(_e_x);
			}
		}
	}

	[Category("HashFunction")]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
	[Description("Provides a container for JSON settings.")]
	[Browsable(true), ReadOnly(true)]
	public JWSettings JsonSettings
	{
		// Each read builds a new JWSettings wrapper around the core store, and a null store yields
		// null.
		get {
			try {
				Core.JwsSettingsStore _lc_ = obj.GetJwsSettings();
				return _lc_ != null ? new JWSettings(_lc_) : null;
			} catch(Core.SecureBlackboxException2 _e_x) {
				throw new SecureBlackboxHashFunctionException(_e_x);
			}
		}
	}

	/// <summary>
	/// Returning false keeps the designer from serializing JsonSettings.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	private bool ShouldSerializeJsonSettings()
	{
		return false;
	}

	/// <summary> The key to use during the hashing. </summary>
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	[Browsable(false)]
	[Description("The key to use during the hashing.")]
	[Category("HashFunction")]
	public CryptoKey Key {
		get {
			try {
				Core.CryptoKey2 _lc_ = obj.GetKeyMaterial();
				return _lc_ != null ? new CryptoKey(_lc_) : null;
			} catch(Core.SecureBlackboxException2 _e_x) {
				throw new SecureBlackboxHashFunctionException(_e_x);
			}
		}
		set {
			try {
				// Assigning null passes null to clear the key material; otherwise the core key
				// unwrapped from the CryptoKey is stored.
				obj.SetKeyMaterial(value != null ? value.Unwrap() : null);
			} catch(Core.SecureBlackboxException2 _e_x) {
				throw new SecureBlackboxHashFunctionException(_e_x);
			}
		}	
	}

	[EditorBrowsable(EditorBrowsableState.Never)]
	private bool ShouldSerializeKey()
	{
		// This reads Key, which builds a wrapper and can throw
		// SecureBlackboxHashFunctionException.
		return (Key != null);
	}

	/// <summary> The hash algorithm to use when hashing data. </summary>
	[Browsable(true)]
	[DefaultValue("SHA256")]
	[Description("The hash algorithm to use when hashing data.")]
	[Category("HashFunction")]
	public string Algorithm {
		get {
			try {
				return obj.GetHashAlgorithm();
			} catch(Core.SecureBlackboxException2 _e_x) {
				throw new SecureBlackboxHashFunctionException(_e_x);
			}
		}
		set {
			try {
				// The name is passed through unchecked, so any validation is left to the core
				// object.
				obj.SetHashAlgorithm(value);
			} catch(Core.SecureBlackboxException2 _e_x) {
				throw new SecureBlackboxHashFunctionException(_e_x);
			}
		}	
	}

	/// <summary> Reserved. </summary>
	[Category("HashFunction")]
	[Browsable(true)]
	[DefaultValue(false)]
	[Description("Reserved.")]
	public Boolean FIPSMode {
		get {
			try {
				// FIPSMode is stored as the core object's dirty flag.
				return obj.GetDirty();
			} catch(Core.SecureBlackboxException2 _e_x) {
				throw new SecureBlackboxHashFunctionException(_e_x);
			}
		}
		set {
			try {
				obj.SetDirty(value);
			} catch(Core.SecureBlackboxException2 _e_x) {
				throw new SecureBlackboxHashFunctionException(_e_x);
			}
		}	
	}

	/// <summary> A stream containing the input data. </summary>
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	[DefaultValue(null)]
	[Browsable(false)]
	[Description("A stream containing the input data.")]
	[Category("HashFunction")]
	public System.IO.Stream InputStream {
		get {
			try {
				return obj.GetInputStream();
			} catch(Core.SecureBlackboxException2 _e_x) {
				throw new SecureBlackboxHashFunctionException(_e_x);
			}
		}
		set {
			try {
				obj.SetInputStream(value);
			} catch(Core.SecureBlackboxException2 _e_x) {
				throw new SecureBlackboxHashFunctionException(_e_x);
			}
		}	
	}

	/// <summary> The encoding to use for the output data. </summary>
	[DefaultValue(HashFunctionOutputEncodings.cetDefault)]
	[Browsable(true)]
	[Description("The encoding to use for the output data.")]
	[Category("HashFunction")]
	public HashFunctionOutputEncodings OutputEncoding {
		get {
			try {
				// The integer is cast straight to the enum, so any value the core object returns
				// passes through, even one not named by HashFunctionOutputEncodings.
				return (HashFunctionOutputEncodings) obj.GetEncodingType();
			} catch(Core.SecureBlackboxException2 _e_x) {
				throw new SecureBlackboxHashFunctionException(_e_x);
			}
		}
		set {
			try {
				obj.SetEncodingType((int) value);
			} catch(Core.SecureBlackboxException2 _e_x) {
				throw new SecureBlackboxHashFunctionException(_e_x);
			}
		}	
	}

	#endregion

	#region Public Methods

/// <summary>
/// "NodeID" is answered by NodeIdentityProvider without involving the core object; every other
/// string goes to HandleConfig. The license check runs first in both cases.
/// </summary>
public string Config(string configurationString) {

	// The lazy check used by every public method. It runs ValidateLicense with the stored rtk
	// (which may be null) and sets rtk_pass only if that call returns.
	if (!rtk_pass) {
		Core.RuntimeLicenseStore.ValidateLicense(406, typeof(HashFunction), rtk);
		rtk_pass = true;
	}

	if (configurationString == "NodeID") {
		return NodeInfo.NodeIdentityProvider.GetNodeId();
	}

	try {
		return obj.HandleConfig(configurationString);
	} catch(Core.SecureBlackboxException2 _e_x) {
		throw new SecureBlackboxHashFunctionException(_e_x);
	}
}
/// <summary> Invokes a dynamic method. </summary>
/// <param name='actionID'>the ID of the action</param>
/// <param name='actionParams'>the parameters for the action</param>
public string DoAction(string actionID, string actionParams) {

	if (!rtk_pass) {
		Core.RuntimeLicenseStore.ValidateLicense(406, typeof(HashFunction), rtk);
		rtk_pass = true;
	}

	try {
		return obj.DoAction(actionID, actionParams);
	} catch(Core.SecureBlackboxException2 _e_x) {
		throw new SecureBlackboxHashFunctionException(_e_x);
	}
}

	/// <summary>
	/// Returns whatever byte array the core object's Finish produces. Nothing here checks that
	/// Update calls came first.
	/// </summary>
	public byte[] Finish() {

		if (!rtk_pass) {
			Core.RuntimeLicenseStore.ValidateLicense(406, typeof(HashFunction), rtk);
			rtk_pass = true;
		}

		try {
			return obj.Finish();
		} catch(Core.SecureBlackboxException2 _e_x) {
			throw new SecureBlackboxHashFunctionException(_e_x);
		}
	}

	/// <summary>
	/// One-shot hash of the buffer through ComputeHash.
	/// </summary>
	public byte[] Hash(byte[] buffer) {

		if (!rtk_pass) {
			Core.RuntimeLicenseStore.ValidateLicense(406, typeof(HashFunction), rtk);
			rtk_pass = true;
		}


		try {
			return obj.ComputeHash(buffer);
		} catch(Core.SecureBlackboxException2 _e_x) {
			throw new SecureBlackboxHashFunctionException(_e_x);
		}
	}

	/// <summary>
	/// The license check and the busy check run on the caller's thread, so their failures throw
	/// directly from HashAsync instead of faulting the returned task. For example, calling
	/// HashAsync while UpdateAsync runs throws InvalidOperationException naming "UpdateAsync".
	/// </summary>
	public Task<byte[]> HashAsync(byte[] buffer)
	{
		if (!rtk_pass) {
			Core.RuntimeLicenseStore.ValidateLicense(406, typeof(HashFunction), rtk);
			rtk_pass = true;
		}
		if (!string.IsNullOrEmpty(asyncMethodName))
			throw new InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
		asyncMethodName = "HashAsync";
		// Task.Factory.StartNew runs the work on the default scheduler, so HashCompleted fires on
		// that worker thread.
		return Task.Factory.StartNew<byte[]>(() => {
			Core.SecureBlackboxException2 ex = null;
			byte[] result = null;
			try {
				// Core errors are caught and rethrown only when no HashCompleted handler is attached;
				// with one, the task still completes and its result is null. Other exception types
				// fault the task.
				result = obj.ComputeHash(buffer);
			} catch (Core.SecureBlackboxException2 ex2) {
				ex = ex2;
				if (HashCompleted == null) throw new SecureBlackboxHashFunctionException(ex2);
			} finally {
				// Cleared on every exit path, including the rethrow, so a failed call does not
				// block later async calls.
				asyncMethodName = "";

				// On success the args keep their defaults: ErrorCode 0 and a null Description.
				if (HashCompleted != null)
				{
					HashFunctionAsyncCompletedEventArgs args = new HashFunctionAsyncCompletedEventArgs();
					if (ex != null)
					{
						args._ErrorCode = ex.GetErrorCode();
						args._Description = ex.GetDescription();
					}
					// The handler runs inside the task, so the task completes only after the
					// handler returns.
					HashCompleted(this, args);
				}
			}
			// Null when a core error occurred and HashCompleted was attached.
			return result;
		});
	}

	/// <summary>
	/// Hashes the named file through ComputeFileHash. Errors for a missing or unreadable file come
	/// from the core object.
	/// </summary>
	public byte[] HashFile(string sourceFile) {

		if (!rtk_pass) {
			Core.RuntimeLicenseStore.ValidateLicense(406, typeof(HashFunction), rtk);
			rtk_pass = true;
		}


		try {
			return obj.ComputeFileHash(sourceFile);
		} catch(Core.SecureBlackboxException2 _e_x) {
			throw new SecureBlackboxHashFunctionException(_e_x);
		}
	}

	/// <summary>
	/// Follows the HashAsync pattern but reports through HashFileCompleted.
	/// </summary>
	public Task<byte[]> HashFileAsync(string sourceFile)
	{
		if (!rtk_pass) {
			Core.RuntimeLicenseStore.ValidateLicense(406, typeof(HashFunction), rtk);
			rtk_pass = true;
		}
		if (!string.IsNullOrEmpty(asyncMethodName))
			throw new InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
		asyncMethodName = "HashFileAsync";
		return Task.Factory.StartNew<byte[]>(() => {
			Core.SecureBlackboxException2 ex = null;
			byte[] result = null;
			try {
				result = obj.ComputeFileHash(sourceFile);
			} catch (Core.SecureBlackboxException2 ex2) {
				ex = ex2;
				if (HashFileCompleted == null) throw new SecureBlackboxHashFunctionException(ex2);
			} finally {
				asyncMethodName = "";

				if (HashFileCompleted != null)
				{
					HashFunctionAsyncCompletedEventArgs args = new HashFunctionAsyncCompletedEventArgs();
					if (ex != null)
					{
						args._ErrorCode = ex.GetErrorCode();
						args._Description = ex.GetDescription();
					}
					HashFileCompleted(this, args);
				}
			}
			return result;
		});
	}

	/// <summary>
	/// Takes no arguments, so the input must already be held by the core object.
	/// </summary>
	public byte[] HashStream() {

		if (!rtk_pass) {
			Core.RuntimeLicenseStore.ValidateLicense(406, typeof(HashFunction), rtk);
			rtk_pass = true;
		}


		try {
			return obj.ComputeStreamHash();
		} catch(Core.SecureBlackboxException2 _e_x) {
			throw new SecureBlackboxHashFunctionException(_e_x);
		}
	}

	/// <summary>
	/// The busy check shares asyncMethodName with all the other async methods, not just the stream
	/// ones.
	/// </summary>
	public Task<byte[]> HashStreamAsync()
	{
		if (!rtk_pass) {
			Core.RuntimeLicenseStore.ValidateLicense(406, typeof(HashFunction), rtk);
			rtk_pass = true;
		}
		if (!string.IsNullOrEmpty(asyncMethodName))
			throw new InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
		asyncMethodName = "HashStreamAsync";
		// The same pattern as HashAsync: core errors go to HashStreamCompleted and the result is
		// null, or fault the task when no handler is attached.
		return Task.Factory.StartNew<byte[]>(() => {
			Core.SecureBlackboxException2 ex = null;
			byte[] result = null;
			try {
				result = obj.ComputeStreamHash();
			} catch (Core.SecureBlackboxException2 ex2) {
				ex = ex2;
				if (HashStreamCompleted == null) throw new SecureBlackboxHashFunctionException(ex2);
			} finally {
				asyncMethodName = "";

				if (HashStreamCompleted != null)
				{
					HashFunctionAsyncCompletedEventArgs args = new HashFunctionAsyncCompletedEventArgs();
					if (ex != null)
					{
						args._ErrorCode = ex.GetErrorCode();
						args._Description = ex.GetDescription();
					}
					HashStreamCompleted(this, args);
				}
			}
			return result;
		});
	}

	/// <summary>
	/// Forwards to the core object's Reset after the license check.
	/// </summary>
	public void Reset() {

		if (!rtk_pass) {
			Core.RuntimeLicenseStore.ValidateLicense(406, typeof(HashFunction), rtk);
			rtk_pass = true;
		}

		try {
			obj.Reset();
		} catch(Core.SecureBlackboxException2 _e_x) {
			throw new SecureBlackboxHashFunctionException(_e_x);
		}
	}

	/// <summary>
	/// Passes the buffer to the core object and returns nothing. The result is collected separately
	/// through Finish.
	/// </summary>
	public void Update(byte[] buffer) {

		if (!rtk_pass) {
			Core.RuntimeLicenseStore.ValidateLicense(406, typeof(HashFunction), rtk);
			rtk_pass = true;
		}


		try {
			obj.Update(buffer);
		} catch(Core.SecureBlackboxException2 _e_x) {
			throw new SecureBlackboxHashFunctionException(_e_x);
		}
	}

	/// <summary>
	/// Returns a plain Task, so a caller awaiting it sees no error when UpdateCompleted is
	/// attached.
	/// </summary>
	public Task UpdateAsync(byte[] buffer)
	{
		if (!rtk_pass) {
			Core.RuntimeLicenseStore.ValidateLicense(406, typeof(HashFunction), rtk);
			rtk_pass = true;
		}
		if (!string.IsNullOrEmpty(asyncMethodName))
			throw new InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
		asyncMethodName = "UpdateAsync";
		// This task has no result, so a core failure is visible through the ErrorCode and
		// Description of UpdateCompleted, or faults the task when no handler is attached.
		return Task.Factory.StartNew(() => {
			Core.SecureBlackboxException2 ex = null;
			try {
				obj.Update(buffer);
			} catch (Core.SecureBlackboxException2 ex2) {
				ex = ex2;
				if (UpdateCompleted == null) throw new SecureBlackboxHashFunctionException(ex2);
			} finally {
				asyncMethodName = "";

				if (UpdateCompleted != null)
				{
					HashFunctionAsyncCompletedEventArgs args = new HashFunctionAsyncCompletedEventArgs();
					if (ex != null)
					{
						args._ErrorCode = ex.GetErrorCode();
						args._Description = ex.GetDescription();
					}
					UpdateCompleted(this, args);
				}
			}
		});
	}

	/// <summary>
	/// File counterpart of Update. The path goes unchecked to the core object.
	/// </summary>
	public void UpdateFile(string sourceFile) {

		if (!rtk_pass) {
			Core.RuntimeLicenseStore.ValidateLicense(406, typeof(HashFunction), rtk);
			rtk_pass = true;
		}

		try {
			obj.UpdateFile(sourceFile);
		} catch(Core.SecureBlackboxException2 _e_x) {
			throw new SecureBlackboxHashFunctionException(_e_x);
		}
	}

	/// <summary>
	/// Shares the single-call guard, so for example it cannot overlap a running HashFileAsync.
	/// </summary>
	public Task UpdateFileAsync(string sourceFile)
	{
		if (!rtk_pass) {
			Core.RuntimeLicenseStore.ValidateLicense(406, typeof(HashFunction), rtk);
			rtk_pass = true;
		}
		if (!string.IsNullOrEmpty(asyncMethodName))
			throw new InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
		asyncMethodName = "UpdateFileAsync";
		// Core errors go to UpdateFileCompleted, or fault the task when it is not attached. The flag
		// is cleared first so the handler can start another call.
		return Task.Factory.StartNew(() => {
			Core.SecureBlackboxException2 ex = null;
			try {
				obj.UpdateFile(sourceFile);
			} catch (Core.SecureBlackboxException2 ex2) {
				ex = ex2;
				if (UpdateFileCompleted == null) throw new SecureBlackboxHashFunctionException(ex2);
			} finally {
				asyncMethodName = "";

				if (UpdateFileCompleted != null)
				{
					HashFunctionAsyncCompletedEventArgs args = new HashFunctionAsyncCompletedEventArgs();
					if (ex != null)
					{
						args._ErrorCode = ex.GetErrorCode();
						args._Description = ex.GetDescription();
					}
					UpdateFileCompleted(this, args);
				}
			}
		});
	}

	/// <summary>
	/// Like HashStream, takes no arguments and works on input already held by the core object.
	/// </summary>
	public void UpdateStream() {

		if (!rtk_pass) {
			Core.RuntimeLicenseStore.ValidateLicense(406, typeof(HashFunction), rtk);
			rtk_pass = true;
		}

		try {
			obj.UpdateStream();
		} catch(Core.SecureBlackboxException2 _e_x) {
			throw new SecureBlackboxHashFunctionException(_e_x);
		}
	}

	/// <summary>
	/// Same pattern as UpdateAsync, reporting through UpdateStreamCompleted.
	/// </summary>
	public Task UpdateStreamAsync()
	{
		if (!rtk_pass) {
			Core.RuntimeLicenseStore.ValidateLicense(406, typeof(HashFunction), rtk);
			rtk_pass = true;
		}
		if (!string.IsNullOrEmpty(asyncMethodName))
			throw new InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
		asyncMethodName = "UpdateStreamAsync";
		return Task.Factory.StartNew(() => {
			Core.SecureBlackboxException2 ex = null;
			try {
				obj.UpdateStream();
			} catch (Core.SecureBlackboxException2 ex2) {
				ex = ex2;
				if (UpdateStreamCompleted == null) throw new SecureBlackboxHashFunctionException(ex2);
			} finally {
				// Cleared before the event is raised, so UpdateStreamCompleted can start the next
				// async call.
				asyncMethodName = "";

				if (UpdateStreamCompleted != null)
				{
					HashFunctionAsyncCompletedEventArgs args = new HashFunctionAsyncCompletedEventArgs();
					if (ex != null)
					{
						args._ErrorCode = ex.GetErrorCode();
						args._Description = ex.GetDescription();
					}
					UpdateStreamCompleted(this, args);
				}
			}
		});
	}
	#endregion
}// end HashFunction
}
