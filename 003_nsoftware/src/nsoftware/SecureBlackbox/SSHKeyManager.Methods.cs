/*
 * Forms the public method surface of SSHKeyManager. Each call forwards to the inner obj and turns
 * any SecureBlackboxErrorBase into a SecureBlackboxSSHKeyManagerException. Before forwarding,
 * every public method runs the runtime key check once per instance, guarded by rtk_pass, which the
 * constructor may already have set. CreateNewAsync and GenerateAsync run their work on a task and
 * share asyncMethodName, so only one of them can be in flight at a time. Their outcome is reported
 * through the CreateNewCompleted and GenerateCompleted events.
 */
namespace nsoftware.SecureBlackbox;

using Core;
using System.ComponentModel;

public partial class SSHKeyManager : ISupercoreEvents {
	// Methods
	public string Config(string configurationString)
	{
		// Once the check passes, rtk_pass stays true and later calls skip it. If CheckRuntimeKey
		// throws, the flag is not set and the next call checks again.
		if (!rtk_pass) { RuntimeKeyStore.CheckRuntimeKey(603, typeof(SSHKeyManager), rtk); rtk_pass = true; }
		// The name NodeID is answered locally from NodeInfo and never reaches obj.HandleConfig.
		// The == comparison is ordinal and case-sensitive, so "nodeid" goes to obj.
		if (configurationString == "NodeID") {
			return NodeInfo.NodeIdentity.GetNodeId();
		}
		try {
			// Every other configuration string, null included, goes to obj. Only library errors
			// are wrapped here; other exceptions pass through unchanged.
			return this.obj.HandleConfig(configurationString);
        }
        catch (SecureBlackboxErrorBase e) {
			throw new SecureBlackboxSSHKeyManagerException(e);
        }
	}

	public void CreateNew()
	{
		if (!rtk_pass) { RuntimeKeyStore.CheckRuntimeKey(603, typeof(SSHKeyManager), rtk); rtk_pass = true; }
		try {
			// Synchronous counterpart of CreateNewAsync; it raises no completed event.
			this.obj.ResetForNewKey();
        }
        catch (SecureBlackboxErrorBase e) {
			throw new SecureBlackboxSSHKeyManagerException(e);
        }
	}
	/// <summary>
	/// Name of the async operation in flight, where empty means none. CreateNewAsync and
	/// GenerateAsync share it: each sets it before starting its task and clears it in the task's
	/// finally block.
	/// </summary>
	private string asyncMethodName = "";
	public System.Threading.Tasks.Task CreateNewAsync() {
		if (!rtk_pass) { RuntimeKeyStore.CheckRuntimeKey(603, typeof(SSHKeyManager), rtk); rtk_pass = true; }
		// A second async call while a task is running throws. For example, calling GenerateAsync
		// before CreateNewAsync finishes names 'CreateNewAsync' as the pending call.
		if (!string.IsNullOrEmpty(asyncMethodName)) { throw new System.InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed."); }
		asyncMethodName = "CreateNewAsync";
		// The completed event is raised inside the task, so the returned task finishes only after
		// the CreateNewCompleted handlers have returned.
		return System.Threading.Tasks.Task.Factory.StartNew( () =>  {
			// A library error travels to the completed event; it faults the task only when no
			// CreateNewCompleted handler is attached.
			SecureBlackboxErrorBase ex = null;
			try { this.obj.ResetForNewKey();
			} catch (SecureBlackboxErrorBase ex0) {
				ex = ex0;
				if (CreateNewCompleted == null) throw new SecureBlackboxSSHKeyManagerException(ex0);
            }
			finally {
				// The flag is cleared before the handler runs, so a CreateNewCompleted handler may
				// start another async call without hitting the busy check.
				this.asyncMethodName = "";
				if (this.CreateNewCompleted != null) {
					// On success ErrorCode stays 0 and Description stays null; on failure both are
					// copied from the caught error.
					SSHKeyManagerAsyncCompletedEventArgs e = new SSHKeyManagerAsyncCompletedEventArgs();
					if (ex != null) {
						e._ErrorCode = ex.GetErrorCode();
						e._Description = ex.GetDescription();
					}
					this.CreateNewCompleted(this, e);
				}
			}
		} );
	}

	public string DoAction(string actionID, string actionParams)
	{
		if (!rtk_pass) { RuntimeKeyStore.CheckRuntimeKey(603, typeof(SSHKeyManager), rtk); rtk_pass = true; }
		try {
			// actionID and actionParams are passed to obj unchanged.
			return this.obj.DoAction(actionID, actionParams);
        }
        catch (SecureBlackboxErrorBase e) {
			throw new SecureBlackboxSSHKeyManagerException(e);
        }
	}

	public byte[] ExportBytes(int format, bool privateKey, string password)
	{
		if (!rtk_pass) { RuntimeKeyStore.CheckRuntimeKey(603, typeof(SSHKeyManager), rtk); rtk_pass = true; }
		try {
			// format, privateKey and password go straight to obj.ExportKeyBytes, which alone
			// decides how they are read.
			return this.obj.ExportKeyBytes(format, privateKey, password);
        }
        catch (SecureBlackboxErrorBase e) {
			throw new SecureBlackboxSSHKeyManagerException(e);
        }
	}

	public void ExportToCert()
	{
		if (!rtk_pass) { RuntimeKeyStore.CheckRuntimeKey(603, typeof(SSHKeyManager), rtk); rtk_pass = true; }
		try {
			this.obj.UseCertificateFromKey();
        }
        catch (SecureBlackboxErrorBase e) {
			throw new SecureBlackboxSSHKeyManagerException(e);
        }
	}

	public void ExportToCryptoKey()
	{
		if (!rtk_pass) { RuntimeKeyStore.CheckRuntimeKey(603, typeof(SSHKeyManager), rtk); rtk_pass = true; }
		try {
			this.obj.UseKeyMaterialFromKey();
        }
        catch (SecureBlackboxErrorBase e) {
			throw new SecureBlackboxSSHKeyManagerException(e);
        }
	}

	public void ExportToFile(string fileName, int format, bool privateKey, string password)
	{
		if (!rtk_pass) { RuntimeKeyStore.CheckRuntimeKey(603, typeof(SSHKeyManager), rtk); rtk_pass = true; }
		try {
			// The file name and password are not checked here; obj receives them as given.
			this.obj.ExportKeyToFile(fileName, format, privateKey, password);
        }
        catch (SecureBlackboxErrorBase e) {
			throw new SecureBlackboxSSHKeyManagerException(e);
        }
	}

	public void ExportToStream(System.IO.Stream stream, int format, bool privateKey, string password)
	{
		if (!rtk_pass) { RuntimeKeyStore.CheckRuntimeKey(603, typeof(SSHKeyManager), rtk); rtk_pass = true; }
		try {
			// The stream is handed over as given, and this method neither opens nor closes it.
			this.obj.ExportKeyToStream(stream, format, privateKey, password);
        }
        catch (SecureBlackboxErrorBase e) {
			throw new SecureBlackboxSSHKeyManagerException(e);
        }
	}

	public void Generate(string keyAlgorithm, string scheme, string schemeParams, int keyBits)
	{
		if (!rtk_pass) { RuntimeKeyStore.CheckRuntimeKey(603, typeof(SSHKeyManager), rtk); rtk_pass = true; }
		try {
			// keyAlgorithm, scheme, schemeParams and keyBits are forwarded without any validation
			// of their own here.
			this.obj.GenerateKey(keyAlgorithm, scheme, schemeParams, keyBits);
        }
        catch (SecureBlackboxErrorBase e) {
			throw new SecureBlackboxSSHKeyManagerException(e);
        }
	}
	public System.Threading.Tasks.Task GenerateAsync(string keyAlgorithm, string scheme, string schemeParams, int keyBits) {
		if (!rtk_pass) { RuntimeKeyStore.CheckRuntimeKey(603, typeof(SSHKeyManager), rtk); rtk_pass = true; }
		if (!string.IsNullOrEmpty(asyncMethodName)) { throw new System.InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed."); }
		// Follows the same flow as CreateNewAsync but reports through GenerateCompleted.
		asyncMethodName = "GenerateAsync";
		return System.Threading.Tasks.Task.Factory.StartNew( () =>  {
			SecureBlackboxErrorBase ex = null;
			// Only SecureBlackboxErrorBase is caught, and rethrown when no GenerateCompleted
			// handler is attached; any other exception faults the returned task, though the
			// finally block still clears the flag and raises the event.
			try { this.obj.GenerateKey(keyAlgorithm, scheme, schemeParams, keyBits);
			} catch (SecureBlackboxErrorBase ex0) {
				ex = ex0;
				if (GenerateCompleted == null) throw new SecureBlackboxSSHKeyManagerException(ex0);
            }
			finally {
				// Cleared before GenerateCompleted runs, so a handler may start the next async
				// call.
				this.asyncMethodName = "";
				if (this.GenerateCompleted != null) {
					SSHKeyManagerAsyncCompletedEventArgs e = new SSHKeyManagerAsyncCompletedEventArgs();
					if (ex != null) {
						e._ErrorCode = ex.GetErrorCode();
						e._Description = ex.GetDescription();
					}
					this.GenerateCompleted(this, e);
				}
			}
		} );
	}

	public byte[] GetKeyParam(string name)
	{
		if (!rtk_pass) { RuntimeKeyStore.CheckRuntimeKey(603, typeof(SSHKeyManager), rtk); rtk_pass = true; }
		try {
			// Byte form of the named-parameter read. GetKeyParamStr reads through
			// obj.GetKeyParameterText instead.
			return this.obj.GetKeyParameterBytes(name);
        }
        catch (SecureBlackboxErrorBase e) {
			throw new SecureBlackboxSSHKeyManagerException(e);
        }
	}

	public string GetKeyParamStr(string name)
	{
		if (!rtk_pass) { RuntimeKeyStore.CheckRuntimeKey(603, typeof(SSHKeyManager), rtk); rtk_pass = true; }
		try {
			return this.obj.GetKeyParameterText(name);
        }
        catch (SecureBlackboxErrorBase e) {
			throw new SecureBlackboxSSHKeyManagerException(e);
        }
	}

	public void ImportBytes(byte[] bytes, string password)
	{
		if (!rtk_pass) { RuntimeKeyStore.CheckRuntimeKey(603, typeof(SSHKeyManager), rtk); rtk_pass = true; }
		try {
			// The bytes and password go to obj.LoadKeyFromBytes. ImportFromFile and
			// ImportFromStream pass the same kind of password for their sources.
			this.obj.LoadKeyFromBytes(bytes, password);
        }
        catch (SecureBlackboxErrorBase e) {
			throw new SecureBlackboxSSHKeyManagerException(e);
        }
	}

	public void ImportFromCert()
	{
		if (!rtk_pass) { RuntimeKeyStore.CheckRuntimeKey(603, typeof(SSHKeyManager), rtk); rtk_pass = true; }
		try {
			this.obj.ImportFromCertificate();
        }
        catch (SecureBlackboxErrorBase e) {
			throw new SecureBlackboxSSHKeyManagerException(e);
        }
	}

	public void ImportFromCryptoKey()
	{
		if (!rtk_pass) { RuntimeKeyStore.CheckRuntimeKey(603, typeof(SSHKeyManager), rtk); rtk_pass = true; }
		try {
			this.obj.ImportFromKeyMaterial();
        }
        catch (SecureBlackboxErrorBase e) {
			throw new SecureBlackboxSSHKeyManagerException(e);
        }
	}

	public void ImportFromFile(string path, string password)
	{
		if (!rtk_pass) { RuntimeKeyStore.CheckRuntimeKey(603, typeof(SSHKeyManager), rtk); rtk_pass = true; }
		try {
			this.obj.LoadKeyFromFile(path, password);
        }
        catch (SecureBlackboxErrorBase e) {
			throw new SecureBlackboxSSHKeyManagerException(e);
        }
	}

	public void ImportFromStream(System.IO.Stream stream, string password)
	{
		if (!rtk_pass) { RuntimeKeyStore.CheckRuntimeKey(603, typeof(SSHKeyManager), rtk); rtk_pass = true; }
		try {
			this.obj.LoadKeyFromStream(stream, password);
        }
        catch (SecureBlackboxErrorBase e) {
			throw new SecureBlackboxSSHKeyManagerException(e);
        }
	}

	public void Reset()
	{
		if (!rtk_pass) { RuntimeKeyStore.CheckRuntimeKey(603, typeof(SSHKeyManager), rtk); rtk_pass = true; }
		try {
			// Calls obj.Reset rather than the ResetForNewKey used by CreateNew, and it has no
			// async form.
			this.obj.Reset();
        }
        catch (SecureBlackboxErrorBase e) {
			throw new SecureBlackboxSSHKeyManagerException(e);
        }
	}

	public void SetKeyParam(string name, byte[] value)
	{
		if (!rtk_pass) { RuntimeKeyStore.CheckRuntimeKey(603, typeof(SSHKeyManager), rtk); rtk_pass = true; }
		try {
			// Write counterpart of GetKeyParam; SetKeyParamStr writes text through
			// obj.SetKeyParameterText.
			this.obj.SetKeyParameterBytes(name, value);
        }
        catch (SecureBlackboxErrorBase e) {
			throw new SecureBlackboxSSHKeyManagerException(e);
        }
	}

	public void SetKeyParamStr(string name, string valueStr)
	{
		if (!rtk_pass) { RuntimeKeyStore.CheckRuntimeKey(603, typeof(SSHKeyManager), rtk); rtk_pass = true; }
		try {
			this.obj.SetKeyParameterText(name, valueStr);
        }
        catch (SecureBlackboxErrorBase e) {
			throw new SecureBlackboxSSHKeyManagerException(e);
        }
	}


	// Events
	[Description("Allows to work with underlying SBB component.")] public event OnSupercoreInterceptHandler OnSupercoreIntercept;
	/// <summary>
	/// Handler type for OnSupercoreIntercept, raised by FireSupercoreIntercept. A handler exception
	/// is caught there, reported to OnError if attached, and stored with obj.SetError.
	/// </summary>
	public delegate void OnSupercoreInterceptHandler(object sender, SSHKeyManagerSupercoreInterceptEventArgs e);
	[Description("Information about errors during SSH key management.")] public event OnErrorHandler OnError;
	/// <summary>
	/// Handler type for OnError. FireError catches a handler exception and passes it only to
	/// obj.SetError.
	/// </summary>
	public delegate void OnErrorHandler(object sender, SSHKeyManagerErrorEventArgs e);
	[Description("This event notifies the application about an underlying control flow event.")] public event OnNotificationHandler OnNotification;
	/// <summary>
	/// Handler type for OnNotification. Handler exceptions are routed to OnError and obj.SetError
	/// as for the intercept event.
	/// </summary>
	public delegate void OnNotificationHandler(object sender, SSHKeyManagerNotificationEventArgs e);
	/// <summary>
	/// Raised on the thread running the CreateNewAsync task, which need not be the caller's thread.
	/// </summary>
	public event OnCreateNewCompletedHandler CreateNewCompleted;
	public delegate void OnCreateNewCompletedHandler(object sender, SSHKeyManagerAsyncCompletedEventArgs e);
	/// <summary>
	/// Raised on the thread running the GenerateAsync task, after asyncMethodName has been cleared.
	/// </summary>
	public event OnGenerateCompletedHandler GenerateCompleted;
	public delegate void OnGenerateCompletedHandler(object sender, SSHKeyManagerAsyncCompletedEventArgs e);
} // class SSHKeyManager
