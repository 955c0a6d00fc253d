/*
 * Wraps a one-time-password verifier as a .NET component: OTPServer owns one Core.OtpServerCore,
 * forwards its properties and methods to it, and rethrows core errors as SecureBlackbox
 * exceptions. The core holds the user list, the Delta window and the base time, and checks HOTP
 * and TOTP codes with a short-lived SBOTPServer verifier per call. IsPasswordValid finds the user
 * by name and picks HOTP or TOTP from that account's settings. Callbacks from the core reach
 * OTPServer through the Fire methods, which raise the public events and report handler exceptions
 * through OnError and obj.SetError. Public methods check the runtime key once, on the first call,
 * unless the constructor already passed it.
 */
using System;
using System.Security.Permissions;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Runtime.InteropServices;
using Core;

namespace nsoftware.SecureBlackbox {
public class OTPServer : IDisposable, Core.IDiagnosticEvents, Core.ISupercoreEvents {

	#region 
	/// <summary>
	/// The core object that holds all state; every property and method below forwards to it.
	/// </summary>
	private Core.OtpServerCore obj;
	private object syncObj;
	private System.ComponentModel.License lob;
	#region 
	/// <summary>
	/// Initializes a new instance of the OTPServer class.
	/// </summary>
	public OTPServer() : this(null, null) {
	}
	
	/// <summary>
	/// Initializes a new instance of the OTPServer class.
	/// </summary>
	public OTPServer(string rtk) : this(null, rtk) {
	}

	/// <summary>
	/// Initializes a new instance of the OTPServer class.
	/// </summary>
	public OTPServer(System.ComponentModel.IContainer container) : this(container, null) {
	}

	/// <summary>
	/// Initializes a new instance of the OTPServer class.
	/// </summary>
	public OTPServer(System.ComponentModel.IContainer container, string rtk) {
		// Adding a ContainerHandle lets a designer container hold and manage this component.
		if (container != null) {
			container.Add(new ContainerHandle(this));
		}

		Neo.NeoOuterLayerEndpoint.ConnectToSupercore();
		try {
			syncObj = new object();
			obj = new Core.OtpServerCore(this, syncObj);
			// These values match the DefaultValue attributes on BaseTime, Delta and FIPSMode ("",
			// 0 and false), so designer serialization treats a new instance as unchanged.
			obj.SetBaseTime("");
			obj.SetDelta(0);
			obj.SetDirty(false);
		} catch (Core.SecureBlackboxErrorBase) {
		}
		// When the feature check passes, no runtime key is checked at all.
		if (Core.FeatureFlags.IsSupported()) {
			rtk_pass = true;
			return;
		}
		// With no key given here, the check is left to the first call of Config, DoAction, Reset
		// or a validation method, and it uses whatever rtk holds at that time.
		if (rtk != null) {
			this.rtk = rtk;
			RuntimeKeyStore.CheckRuntimeKey(202, typeof(OTPServer), rtk);
			rtk_pass = true;
			Neo.NeoOuterLayerEndpoint.SetRtk(rtk);
		}
	}

	#endregion

	/// <summary>
	/// Releases the license object and then the core; the core drops its user list and per-user
	/// state in DisposeManaged.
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

	string rtk;
	/// <summary>
	/// Set once a key check has passed, or the feature check succeeded, so later calls skip
	/// RuntimeKeyStore.CheckRuntimeKey.
	/// </summary>
	bool rtk_pass = false;
	[Category("OTPServer"), DefaultValue(""), DesignerSerializationVisibility(DesignerSerializationVisibility.Content), Browsable(false), Description("Runtime license key (derived automatically from the development license).")]
	public string RuntimeLicense {
		get {
			// A non-empty cached key is returned without a store lookup; otherwise the lookup runs
			// on every read until it yields a key.
			if (rtk != null && rtk.Length > 0) {
				return rtk;
			}
			// A failed lookup is swallowed, so the getter returns "" instead of throwing when no
			// key can be found.
			try {
				int ret_val = (int)0;
				rtk = RuntimeKeyStore.GetRuntimeKey(202, typeof(OTPServer), ref ret_val);
	        }
	        catch (Exception ex) {
	        }
			if (!String.IsNullOrEmpty(rtk)) {
				Neo.NeoOuterLayerEndpoint.SetRtk(rtk);
			}
			if (rtk != null) {
			    return rtk;
		    }
			return "";
		}
		set {
			// "-" clears both the cached key and the endpoint's key; null or an empty string
			// leaves both unchanged.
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

	protected virtual void Dispose(bool disposing) {
		if (disposing) {
			MyDispose();
		}
	}

	private static readonly object licenseManagerLock = new object();
	/// <summary>
	/// Disposes the component.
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
	/// This event is fired in case of exceptional conditions occur.
	/// </summary>
	[Description("Information about errors during one-time password (OTP) processing.")]
	public event OnErrorHandler OnError;
	/// <summary>
	/// This event notifies the application about an underlying control flow event.
	/// </summary>
	[Description("This event notifies the application about an underlying control flow event.")]
	public event OnNotificationHandler OnNotification;
	
	/// <summary>
	/// Gets or sets an object that can be used to synchronize access to this component.
	/// </summary>
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false), Description("Gets or sets an object that can be used to synchronize access to this component.")]
	public object SyncRoot {
		// Reads and writes the core's context value, which is separate from the syncObj given to
		// the core at construction.
		get {
			return obj.GetContext();
		}
		set {
			obj.SetContext(value);
		}
	}


	/// <summary>
	/// Allows working with underlying SBB object instances (callback).
	/// </summary>
	[EditorBrowsable( EditorBrowsableState.Never)]
	public void FireSupercoreIntercept(int opId, string id, object sbbObj) {
		// With no subscriber the event args are not built at all.
		if (OnSupercoreIntercept != null) {
			OTPServerSupercoreInterceptEventArgs e = new OTPServerSupercoreInterceptEventArgs();
			e.Charset = obj.GetName();
			e._opId = opId;
			e._id = id;
			e._obj = sbbObj;
			try {
				OnSupercoreIntercept(this, e);
			}
			catch (Exception ex) {
				// Any exception from a handler is wrapped with error code -1, reported through
				// OnError and stored in the core, so it never escapes into the core's calling
				// code.
				SecureBlackboxErrorBase e2 = new SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the SupercoreIntercept event handler: " +
						ex.Message);
				if (OnError != null) {
					OTPServerErrorEventArgs e1 = new OTPServerErrorEventArgs();
					e1._ErrorCode = e2.GetErrorCode();
					e1._Description = e2.GetDescription();
					OnError(this, e1);
				}
				obj.SetError(e2);
			}
		}
	}
	
	/// <summary>
	/// This event is fired in case of exceptional conditions occur.
	/// </summary>
	[EditorBrowsable( EditorBrowsableState.Never)]
	public void FireError(int errorCode, string description) {
		if (OnError != null) {
			OTPServerErrorEventArgs e = new OTPServerErrorEventArgs();
			e.Charset = obj.GetName();
			e._ErrorCode = errorCode;
			e._Description = description;
			try {
				OnError(this, e);
			}
			catch (Exception ex) {
				// A failing Error handler is not raised again for its own failure; the wrapped
				// error is only stored in the core.
				SecureBlackboxErrorBase e2 = new SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the Error event handler: " +
						ex.Message);
				obj.SetError(e2);
			}
		}
	}
	
	/// <summary>
	/// This event notifies the application about underlying control flow.
	/// </summary>
	[EditorBrowsable( EditorBrowsableState.Never)]
	public void FireNotification(string eventID, string eventParam) {
		if (OnNotification != null) {
			OTPServerNotificationEventArgs e = new OTPServerNotificationEventArgs();
			e.Charset = obj.GetName();
			e._EventID = eventID;
			e._EventParam = eventParam;
			try {
				OnNotification(this, e);
			}
			catch (Exception ex) {
				SecureBlackboxErrorBase e2 = new SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the Notification event handler: " +
						ex.Message);
				if (OnError != null) {
					OTPServerErrorEventArgs e1 = new OTPServerErrorEventArgs();
					e1._ErrorCode = e2.GetErrorCode();
					e1._Description = e2.GetDescription();
					OnError(this, e1);
				}
				obj.SetError(e2);
			}
		}
	}
	#endregion
	#region Events
	public delegate void OnErrorHandler(object sender, OTPServerErrorEventArgs e);
	public delegate void OnNotificationHandler(object sender, OTPServerNotificationEventArgs e);
	public delegate void OnSupercoreInterceptHandler(object sender, OTPServerSupercoreInterceptEventArgs e);
	#endregion

	#region Properties
	/// <summary>
	/// A database of users containing all the per-user password settings.
	/// </summary>
	[Category("OTPServer"), Description("A database of users containing all the per-user password settings."), DesignerSerializationVisibility(DesignerSerializationVisibility.Content), Browsable(false)]
	public UserAccountList Users {
		get {
			try {
				// Each read wraps the core collection in a new UserAccountList, so two reads give
				// different wrapper objects over the same collection.
				Core.UserCollection o = obj.GetUsers();
				return o != null ? new UserAccountList(o, false, 0) : null;
			}
			catch (Core.SecureBlackboxErrorBase ex) {
				throw new SecureBlackboxException(ex);
			}
		}
		set {
			try {
				// The unwrapped collection goes to SetUsers, which hands it to the core's own list
				// through CopyFrom; null empties that list and makes Users read back as null.
				obj.SetUsers(value != null ? (Core.UserCollection) value.GetUnderlyingObject() : null);
			}
			catch (Core.SecureBlackboxErrorBase ex) {
				throw new SecureBlackboxException(ex);
			}
		}
	}

	/// <summary>
	/// Specifies the TOTP client's base time.
	/// </summary>
	[Category("OTPServer"), Description("Specifies the TOTP client's base time."), DefaultValue(""), Browsable(true)]
	public string BaseTime {
		get {
			try {
				return obj.GetBaseTime();
			}
			catch (Core.SecureBlackboxErrorBase ex) {
				throw new SecureBlackboxOTPServerException(ex);
			}
		}
		set {
			try {
				obj.SetBaseTime(value);
			}
			catch (Core.SecureBlackboxErrorBase ex) {
				throw new SecureBlackboxOTPServerException(ex);
			}
		}
	}

	/// <summary>
	/// Specifies the resynchronization limit.
	/// </summary>
	[Category("OTPServer"), Description("Specifies the resynchronization limit."), DefaultValue(0), Browsable(true)]
	public int Delta {
		get {
			try {
				return obj.GetDelta();
			}
			catch (Core.SecureBlackboxErrorBase ex) {
				throw new SecureBlackboxOTPServerException(ex);
			}
		}
		set {
			try {
				obj.SetDelta(value);
			}
			catch (Core.SecureBlackboxErrorBase ex) {
				throw new SecureBlackboxOTPServerException(ex);
			}
		}
	}


	/// <summary>
	/// Reserved.
	/// </summary>
	[Category("OTPServer"), Description("Reserved."), DefaultValue(false), Browsable(true)]
	public bool FIPSMode {
		get {
			try {
				// FIPSMode reads and writes the core's Dirty flag and no other setting.
				return obj.GetDirty();
			}
			catch (Core.SecureBlackboxErrorBase ex) {
				throw new SecureBlackboxOTPServerException(ex);
			}
		}
		set {
			try {
				obj.SetDirty(value);
			}
			catch (Core.SecureBlackboxErrorBase ex) {
				throw new SecureBlackboxOTPServerException(ex);
			}
		}
	}

	#endregion

	#region Methods
	/// <summary>
	/// Gets and sets global component options.
	/// </summary>
	public string Config(string configurationString) {
		if (!rtk_pass) {
			RuntimeKeyStore.CheckRuntimeKey(202, typeof(OTPServer), rtk);
			rtk_pass = true;
		}
		// "NodeID" is answered from the node identity without reaching the core; every other
		// string goes to HandleConfig.
		if (configurationString == "NodeID") {
			return NodeInfo.NodeIdentity.GetNodeId();
		}
		try {
			return obj.HandleConfig(configurationString);
		}
		catch (Core.SecureBlackboxErrorBase ex) {
			throw new SecureBlackboxOTPServerException(ex);
		}
	}

	/// <summary>
	/// Executes the specified action.
	/// </summary>
	public string DoAction(string actionID, string actionParams) {
		if (!rtk_pass) {
			RuntimeKeyStore.CheckRuntimeKey(202, typeof(OTPServer), rtk);
			rtk_pass = true;
		}
		try {
			return obj.DoAction(actionID, actionParams);
		}
		catch (Core.SecureBlackboxErrorBase ex) {
			throw new SecureBlackboxOTPServerException(ex);
		}
	}

	/// <summary>
	/// Checks if a one-time password is valid for the specified user account.
	/// </summary>
	public bool IsHOTPPasswordValid(byte[] keySecret, int passwordLength, int counter, string password) {
		if (!rtk_pass) {
			RuntimeKeyStore.CheckRuntimeKey(202, typeof(OTPServer), rtk);
			rtk_pass = true;
		}
		try {
			return obj.IsHOTPPasswordValid(keySecret, passwordLength, counter, password);
		}
		catch (Core.SecureBlackboxErrorBase ex) {
			throw new SecureBlackboxOTPServerException(ex);
		}
	}
	
	/// <summary>
	/// Verifies if a password is valid for the username provided.
	/// </summary>
	public bool IsPasswordValid(string username, string password) {
		if (!rtk_pass) {
			RuntimeKeyStore.CheckRuntimeKey(202, typeof(OTPServer), rtk);
			rtk_pass = true;
		}
		try {
			return obj.IsPasswordValid(username, password);
		}
		catch (Core.SecureBlackboxErrorBase ex) {
			throw new SecureBlackboxOTPServerException(ex);
		}
	}

	/// <summary>
	/// Checks if a one-time password is valid for the specified user account.
	/// </summary>
	public bool IsTOTPPasswordValid(byte[] keySecret, int passwordLength, int timeInterval, string hashAlgorithm, string password) {
		if (!rtk_pass) {
			RuntimeKeyStore.CheckRuntimeKey(202, typeof(OTPServer), rtk);
			rtk_pass = true;
		}
		try {
			return obj.IsTOTPPasswordValid(keySecret, passwordLength, timeInterval, hashAlgorithm, password);
		}
		catch (Core.SecureBlackboxErrorBase ex) {
			throw new SecureBlackboxOTPServerException(ex);
		}
	}
	
	/// <summary>
	/// Resets the component into its initial state.
	/// </summary>
	public void Reset() {
		if (!rtk_pass) {
			RuntimeKeyStore.CheckRuntimeKey(202, typeof(OTPServer), rtk);
			rtk_pass = true;
		}
		try {
			obj.Reset();
		}
		catch (Core.SecureBlackboxErrorBase ex) {
			throw new SecureBlackboxOTPServerException(ex);
		}
	}
	
	#endregion
}
}  
namespace Core {
[TypeInfoAttribute("OTPServer", 4612, "")]
public class OtpServerCore : ProviderSettings {
	/// <summary>
	/// The owner as event sink; stays null when the owner does not implement IDiagnosticEvents.
	/// </summary>
	protected internal IDiagnosticEvents Host8;
	/// <summary>
	/// The collection this core owns and searches in IsPasswordValid; ActiveUsers either points to
	/// it or is null.
	/// </summary>
	protected internal UserCollection UserList;
	protected internal UserCollection ActiveUsers;
	protected internal UserAccount2 secretState;
	/// <summary>
	/// Passed as Delta to every HOTP and TOTP verifier this core creates.
	/// </summary>
	protected internal int DeltaWindow;
	protected internal DateTime BaseTimeValue;

	/// <summary>
	/// Disposes the per-user state, empties the user list and sets the base time to empty, so TOTP
	/// checks fall back to the current UTC time; DeltaWindow is left as it is.
	/// </summary>
	internal void ClearState2() {
		if (secretState != null) {
			object state = secretState;
			ValueUtilities.DisposeAndNull(ref state);
			secretState = (UserAccount2) state;
		}
		UserList.Clear();
		BaseTimeValue = SBDateUtils.__Global.EmptyDateTime();
	}

	public UserCollection GetUsers() {
		return ActiveUsers;
	}

	public void SetUsers(UserCollection users) {
		// Passing the collection already returned by GetUsers does nothing, so a caller can set
		// back the value it read without the list being cleared and refilled.
		if (!ReferenceEquals(users, ActiveUsers)) {
			if (StreamUtils.IsNotNull(users)) {
				UserList.CopyFrom(users);
				ActiveUsers = UserList;
			} else {
				UserList.Clear();
				ActiveUsers = null;
			}
		}
	}

	public int GetDelta() {
		return DeltaWindow;
	}

	public void SetDelta(int delta) {
		DeltaWindow = delta;
	}

	public string GetBaseTime() {
		// BaseTimeValue is kept as a DateTime, so the string read back is the formatted parse
		// result and may differ from the text that was set.
		return ValueUtilities.FormatDateTime(BaseTimeValue);
	}

	public void SetBaseTime(string baseTime) {
		BaseTimeValue = ValueUtilities.ParseDateTime(baseTime);
	}

	protected internal override string GetConfig(string name) {
		return base.GetConfig(name);
	}

	protected internal override void SetConfig(string name, string value) {
		base.SetConfig(name, value);
	}

	protected internal override void ClearState() {
		base.ClearState();
		ClearState2();
	}

	public OtpServerCore(object owner, object syncRoot) : base(owner, syncRoot) {
		if (owner is IDiagnosticEvents) {
			Host8 = owner as IDiagnosticEvents;
		}
		secretState = null;
		UserList = new UserCollection();
		// ActiveUsers is set before ClearState2 runs, so Users is non-null on a new instance.
		ActiveUsers = UserList;
		ClearState2();
		RetrieverRegistrar.GetInstance().EnsureInitialized();
	}

	public override void DisposeManaged() {
		object list = UserList;
		ValueUtilities.DisposeAndNull(ref list);
		UserList = (UserCollection) list;
		object state = secretState;
		ValueUtilities.DisposeAndNull(ref state);
		secretState = (UserAccount2) state;
		base.DisposeManaged();
	}

	public static void RegisterDefault() {
		RegisterDescriptor(OtpServerCore.Descriptor2.Instance73);
	}

	public static void UnregisterDefault() {
		UnregisterDescriptor(OtpServerCore.Descriptor2.Instance73);
	}

	[MethodInfoAttribute("IsPasswordValid")]
	public bool IsPasswordValid(string username, string password) {
		bool result = false;
		bool found = false;
		int count = UserList.Count;
		// Accounts are scanned in list order and the first matching name with algorithm 1 or 2
		// decides the result; a match with any other algorithm value is skipped and the scan goes
		// on.
		for (int i = 0; i < count; i++) {
			UserAccount2 user = UserList.GetUser(i);
			if (!SBStrUtils.__Global.StringEquals(user.GetName(), username, true)) {
				continue;
			}
			if (user.OtpAlgorithm == 1) {
				// For HOTP the account's OtpValue is used as the counter; for TOTP the same value
				// is used as the time interval.
				result = IsHOTPPasswordValid(user.GetKeySecret(), user.GetPasswordLength(), user.GetOtpValue(), password);
			} else if (user.OtpAlgorithm == 2) {
				result = IsTOTPPasswordValid(user.GetKeySecret(), user.GetPasswordLength(), user.GetOtpValue(), user.GetHashAlgorithm(), password);
			} else {
				continue;
			}
			found = true;
			break;
		}
		// A user that is absent, or present only with an unsupported algorithm, raises "User not
		// found" rather than returning false.
		if (!found) {
			ValueUtilities.ThrowWithCode(25165825, "User not found");
		}
		return result;
	}

	[MethodInfoAttribute("IsTOTPPasswordValid")]
	public bool IsTOTPPasswordValid(byte[] keySecret, int passwordLength, int timeInterval, string hashAlgorithm, string password) {
		bool result = false;
		// A new verifier per call means no counter or time state is kept between checks in this
		// core.
		SBOTPServer.TElTOTPServer server = new SBOTPServer.TElTOTPServer(null);
		try {
			server.Delta = DeltaWindow;
			try {
				// An empty BaseTime means verify against the current UTC time; any set value
				// replaces the clock, so one fixed base time gives the same result on every call.
				if (SBDateUtils.__Global.IsEmptyDateTime(BaseTimeValue)) {
					result = server.IsPasswordValid(keySecret, passwordLength, timeInterval, HashAlgorithmMapper.GetHashAlgorithmId(hashAlgorithm), password, SBDateUtils.__Global.DateTimeUtcNow());
				} else {
					result = server.IsPasswordValid(keySecret, passwordLength, timeInterval, HashAlgorithmMapper.GetHashAlgorithmId(hashAlgorithm), password, BaseTimeValue);
				}
			} catch (Exception ex) {
				StreamUtils.RethrowIfError(ex);
			}
		} finally {
			// The verifier is disposed in finally so it is released whether the check returns or
			// throws.
			object disposable = server;
			ValueUtilities.DisposeAndNull(ref disposable);
		}
		return result;
	}

	[MethodInfoAttribute("IsHOTPPasswordValid")]
	public bool IsHOTPPasswordValid(byte[] keySecret, int passwordLength, int counter, string password) {
		bool result = false;
		SBOTPServer.TElHOTPServer server = new SBOTPServer.TElHOTPServer(null);
		try {
			server.Delta = DeltaWindow;
			try {
				result = server.IsPasswordValid(keySecret, passwordLength, counter, password);
			} catch (Exception ex) {
				StreamUtils.RethrowIfError(ex);
			}
		} finally {
			object disposable = server;
			ValueUtilities.DisposeAndNull(ref disposable);
		}
		return result;
	}

	public UserCollection Users {
		get {
			return GetUsers();
		}
		set {
			SetUsers(value);
		}
	}

	public int Delta {
		get {
			return GetDelta();
		}
		set {
			SetDelta(value);
		}
	}

	public string BaseTime {
		get {
			return GetBaseTime();
		}
		set {
			SetBaseTime(value);
		}
	}

	public override ComponentBase.ValueConverter GetConverter() {
		return OtpServerCore.Descriptor2.Instance73;
	}
	public static void RegisterDescriptor(ComponentBase.ValueConverter descriptor) {
		ProviderSettings.ProviderFactory.Instance.Open2();
	}

	public static void UnregisterDescriptor(ComponentBase.ValueConverter descriptor) {
		ProviderSettings.ProviderFactory.Instance.Close2();
	}

	public class Descriptor2 : ProviderSettings.ProviderFactory {
		/// <summary>
		/// Singleton created by the static constructor; GetConverter and the static register
		/// methods all use this one instance.
		/// </summary>
		public static readonly OtpServerCore.Descriptor2 Instance73;
		protected internal Descriptor2() {
		}
		static Descriptor2() {
			Instance73 = new OtpServerCore.Descriptor2();
		}
		public override System.Type GetComponentType() {
			return typeof(OtpServerCore);
		}
		/// <summary>
		/// Creates a fresh core for the given owner and sync object, the same way the OTPServer
		/// constructor does.
		/// </summary>
		public override object CreateComponent(object owner, object syncRoot) {
			return new OtpServerCore(owner, syncRoot);
		}
		public override void Open2() {
			OtpServerCore.RegisterDescriptor(this);
		}
		public override void Close2() {
			OtpServerCore.UnregisterDescriptor(this);
		}
	}
}
}  
namespace nsoftware.SecureBlackbox {
/// <summary>
/// Declares no members, so all its behaviour comes from Core.TypeEditorBase; ComVisible(false)
/// keeps it out of COM exposure.
/// </summary>
[ComVisible(false)]
public class AboutOTPServerTypeEditor : Core.TypeEditorBase {
}
}    
