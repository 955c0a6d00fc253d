/*
 * Wraps the Windows Remote Access dialing API for a single phonebook entry. Settings and
 * properties live in fields and in a RASENTRY structure. The public verbs such as Dial, Hangup and
 * Suspend become numeric action codes that Perform hands to the inherited ChangeState, and each
 * progress report from the dial callback becomes a Status event or a dial error. SetEntryName
 * loads an entry's properties through RasGetEntryProperties, and the device, address and
 * phone-number accessors then read and write that structure. Initialize runs from both the
 * constructor and Reset; it throws when RAS is unavailable, and it creates the entry structure and
 * the callback delegate.
 */
using System;
using nsoftware.Sys.Internal.Public;
namespace App.Cryptography{
	/// <summary>
	/// The callback body holds SyncRoot while it changes connectionHandle and dialCompleted. Every
	/// other field is read and written without a lock in this class.
	/// </summary>
	internal class NetDialer: DialerBase {
		public const int PendingCode = 143;
		public const int ErrorEventCode = 302;
		/// <summary>
		/// Same value as the code OnRasDialEvent passes to HandleException when a dial fails.
		/// </summary>
		public const int DialErrorCode = 303;
		const int ReservedAction = 0x6;
		/// <summary>
		/// Action codes that Perform passes on to ChangeState. Each public verb below maps to one
		/// of them, so Open sends 0 and ResetConnection sends 7.
		/// </summary>
		const int ActionOpen = 0x0;
		const int ActionDial = 0x1;
		const int ActionResume = 0x2;
		const int ActionReconnect = 0x3;
		const int ActionCancel = 0x4;
		const int ActionSuspend = 0x5;
		const int ActionHangup = 0x6;
		const int ActionResetConnection = 0x7;
		/// <summary>
		/// Values for the state field. Initialize sets Idle (0), which is also the value IsIdle
		/// tests for.
		/// </summary>
		public const int Idle = 0x0;
		public const int Opening = 0x1;
		public const int Paused = 0x2;
		public const int Reconnecting = 0x3;
		public const int Cancelled = 0x4;
		/// <summary>
		/// Bit flags OR-ed into dialOptions. Each one is exposed as a Boolean setting through
		/// AccessDialOption, and Initialize starts the mask with only RdpoUsePrefixSuffix set.
		/// </summary>
		const uint RdpoUsePrefixSuffix = 0x1;
		const uint RdpoPausedStates = 0x2;
		const uint RdpoIgnoreModemSpeaker = 0x4;
		const uint RdpoSetModemSpeaker = 0x8;
		const uint RdpoIgnoreSoftwareCompression = 0x10;
		const uint RdpoSetSoftwareCompression = 0x20;
		const uint RdpoPauseOnScript = 0x400;
		const uint RdpoUseCustomScripting = 0x2000;
		/// <summary>
		/// Bit flags for RASENTRY.dwfOptions and for the value GetCreateEntryOptions builds. Only
		/// RaseoUseCountryAndAreaCodes is toggled directly, through the UseCountryAndAreaCodes
		/// setting.
		/// </summary>
		const int RaseoUseCountryAndAreaCodes = 0x1;
		const int RaseoSpecificIpAddr = 0x2;
		const int RaseoSpecificNameServers = 0x4;
		const int RaseoRemoteDefaultGateway = 0x10;
		const int RaseoSwCompression = 0x200;
		const int RaseoRequireDataEncryption = 0x1000;
		/// <summary>
		/// Entry type that SetDeviceType stores for VPN devices, and that GetCreateEntryOptions
		/// tests before adding RaseoRequireDataEncryption.
		/// </summary>
		const int RasetVpn = 2;
		/// <summary>
		/// When RasGetEntryProperties returns this code, SetEntryName calls it again with the size
		/// the first call reported.
		/// </summary>
		const int ErrorBufferTooSmall = 603;
		/// <summary>
		/// Current dialer state, one of the Idle..Cancelled values; Initialize resets it to Idle.
		/// </summary>
		int state;
		string label;
		string title;
		string userName;
		string phonebookPath;
		string entryName;
		string prefix;
		string suffix;
		int vpnType;
		/// <summary>
		/// Mask of Rdpo flags. In this class it is read and changed only through AccessDialOption,
		/// and Initialize sets it.
		/// </summary>
		uint dialOptions;
		/// <summary>
		/// Encoded device bytes set through the DeviceInfo setting. It is null until first set, and
		/// a get while it is null returns an empty string.
		/// </summary>
		byte[] deviceInfo;
		nint handle = IntPtr.Zero;
		/// <summary>
		/// Connection handle that OnRasDialEvent hangs up and clears to IntPtr.Zero after a failed
		/// dial.
		/// </summary>
		nint connectionHandle = IntPtr.Zero;
		nint reservedHandle = IntPtr.Zero;
		bool interactiveDial;
		/// <summary>
		/// OnRasDialEvent treats a callback as a state report only when its message equals this
		/// value; every other message is ignored.
		/// </summary>
		internal const int StatusEventCode = 0xCCCD;
		bool dialing;
		bool allowEntryOverride;
		bool overrideEntrySetting;
		/// <summary>
		/// Starts true. OnRasDialEvent sets it back to true when the connection reaches Connected
		/// or Disconnected, or when a dial fails.
		/// </summary>
		bool dialCompleted = true;
		/// <summary>
		/// Defaults to true, so the computed CreateEntryOptions include RaseoRemoteDefaultGateway
		/// unless the setting is turned off.
		/// </summary>
		bool useRemoteDefaultGateway = true;
		/// <summary>
		/// Properties of the selected phonebook entry. Initialize and SetEntryName replace it with
		/// a fresh structure. While it is null, the entry-backed getters return empty text and the
		/// setters do nothing.
		/// </summary>
		nsoftware.Sys.Internal.Public.RASENTRY entry;
		/// <summary>
		/// Explicit options value. Zero means GetCreateEntryOptions computes a value from the other
		/// settings.
		/// </summary>
		int createEntryOptions;
		/// <summary>
		/// Event sink. It stays null when the constructor's sink does not implement IDialerEvents,
		/// and then every Raise method does nothing.
		/// </summary>
		IDialerEvents events;
		bool outputDebug;
		/// <summary>
		/// Dial callback delegate bound to OnRasDialEvent. Initialize creates it only while it is
		/// still null, so Reset keeps the same delegate.
		/// </summary>
		event RasDialFunc dialCallback;
		/// <summary>
		/// Passes owner to the base class and accepts any sink object; the is-check means a sink of
		/// the wrong type leaves events null instead of failing. Initialize runs last and throws
		/// when RAS is unavailable, so construction itself fails on such a system.
		/// </summary>
		internal NetDialer(object eventSink, object owner): base(owner){
			if ((eventSink is IDialerEvents)) {
				this.events = ((IDialerEvents)(eventSink));
			}
			this.Initialize();
		}
		/// <summary>
		/// A get returns "True" only when every bit of flag is set in dialOptions, and "False"
		/// otherwise. A set turns the bits on or off and returns an empty string. For example, with
		/// dialOptions at 0x1, setting PauseOnScript to true gives 0x401, and a later get on it
		/// returns "True".
		/// </summary>
		string AccessDialOption(ConfigArgs args, uint flag) {
			string result = "";
			if (args.IsGet()) {
				result += Convert.ToString((this.dialOptions & flag) == flag);
			}
			else {
				if (args.BoolValue()) {
					this.dialOptions |= flag;
				}
				else {
					this.dialOptions &= ~flag;
				}
			}
			return result;
		}
		/// <summary>
		/// Handles a named get or set. Each get returns the value as text; each set changes the
		/// field and falls through to the empty-string return at the end. Booleans are formatted by
		/// string concatenation, so they come back as "True" or "False". Names not matched here go
		/// to base.AccessSetting. Any access to Reset, get or set, reinitializes the dialer.
		/// </summary>
		protected internal override string AccessSetting(ConfigArgs args) {
			if (args.NameIs("InteractiveDial")) {
				if (args.IsGet()) {
					return this.interactiveDial + "";
				}
				this.interactiveDial = args.BoolValue();
			}else if (args.NameIs("VPNType")) {
				if (args.IsGet()) {
					return this.GetVpnType() + "";
				}
				this.SetVpnType(args.IntValue());
			}else if (args.NameIs("AllowEntryOverride")) {
				if (args.IsGet()) {
					return this.allowEntryOverride + "";
				}
				this.allowEntryOverride = args.BoolValue();
			}else if (args.NameIs("UseCountryAndAreaCodes")) {
				// With no entry, both get and set return "False", and the value being set is
				// dropped.
				if (this.entry == null) {
					return "" + false;
				}
				if (args.IsGet()) {
					return "" + ((this.entry.dwfOptions & RaseoUseCountryAndAreaCodes) != 0);
				}
				if (args.BoolValue()) {
					this.entry.dwfOptions |= RaseoUseCountryAndAreaCodes;
				}
				else {
					this.entry.dwfOptions &= ~RaseoUseCountryAndAreaCodes;
				}
			}else if (args.NameIs("CountryCode")) {
				// Country and area codes are stored in the entry structure, so they apply only to
				// the entry currently loaded and read as empty text when there is none.
				if (this.entry == null) {
					return "";
				}
				if (args.IsGet()) {
					return this.entry.dwCountryCode + "";
				}
				this.entry.dwCountryCode = args.IntValue();
			}else if (args.NameIs("AreaCode")) {
				if (this.entry == null) {
					return "";
				}
				if (args.IsGet()) {
					return this.entry.dwAreaCode;
				}
				this.entry.dwAreaCode = args.Value();
			}else if (args.NameIs("OverrideEntrySetting")) {
				if (args.IsGet()) {
					return this.overrideEntrySetting + "";
				}
				this.overrideEntrySetting = args.BoolValue();
			}else if (args.NameIs("UseRemoteDefaultGateway")) {
				if (args.IsGet()) {
					return this.useRemoteDefaultGateway + "";
				}
				this.useRemoteDefaultGateway = args.BoolValue();
			}else if (args.NameIs("UsePrefixSuffix")) {
				return this.AccessDialOption(args, RdpoUsePrefixSuffix);
			}else if (args.NameIs("PausedStates")) {
				return this.AccessDialOption(args, RdpoPausedStates);
			}else if (args.NameIs("IgnoreModemSpeaker")) {
				return this.AccessDialOption(args, RdpoIgnoreModemSpeaker);
			}else if (args.NameIs("SetModemSpeaker")) {
				return this.AccessDialOption(args, RdpoSetModemSpeaker);
			}else if (args.NameIs("IgnoreSoftwareCompression")) {
				return this.AccessDialOption(args, RdpoIgnoreSoftwareCompression);
			}else if (args.NameIs("SetSoftwareCompression")) {
				return this.AccessDialOption(args, RdpoSetSoftwareCompression);
			}else if (args.NameIs("PauseOnScript")) {
				return this.AccessDialOption(args, RdpoPauseOnScript);
			}else if (args.NameIs("UseCustomScripting")) {
				return this.AccessDialOption(args, RdpoUseCustomScripting);
			}else if (args.NameIs("Reset")) {
				this.Initialize();
			}else if (args.NameIs("OutputDebug")) {
				if (args.IsGet()) {
					if (!this.outputDebug) {
						return "False";
					}
					return "True";
				}
				this.outputDebug = args.BoolValue();
			}else if (args.NameIs("CreateEntryOptions")) {
				// When no explicit value has been set, a get reports the computed options; setting
				// 0 switches back to computed mode.
				if (args.IsGet()) {
					return this.GetCreateEntryOptions() + "";
				}
				this.createEntryOptions = args.IntValue();
			}else if (args.NameIs("DeviceInfo")) {
				// The bytes are stored in encoded form. A get decodes them and renders hex; a set
				// parses hex and encodes it. Both directions pass 8 as the first codec argument.
				if (args.IsGet()) {
					if (this.deviceInfo != null) {
						return DeviceInfoCodec.ToHex(DeviceInfoCodec.Decode(8, this.deviceInfo));
					}
					return "";
				}
				this.deviceInfo = DeviceInfoCodec.Encode(8, DeviceInfoCodec.FromHex(args.Value()));
			}else {
				return base.AccessSetting(args);
			}
			return "";
		}
		internal int GetState() {
			return this.state;
		}
		/// <summary>
		/// Forwards an action code to the inherited ChangeState; every public verb in this class
		/// goes through here.
		/// </summary>
		internal void Perform(int action) {
			this.ChangeState(action);
		}
		internal string GetLabel() {
			return this.label;
		}
		/// <summary>
		/// Null is stored as an empty string, and the other string setters do the same, so these
		/// getters do not return null after Initialize.
		/// </summary>
		internal void SetLabel(string value) {
			this.label = (value != null)?value: "";
		}
		internal string GetTitle() {
			return this.title;
		}
		internal void SetTitle(string value) {
			this.title = (value != null)?value: "";
		}
		/// <summary>
		/// These accessors read or write the current RASENTRY. While entry is null, the getters
		/// return an empty string and the setters do nothing. The setters change only this object's
		/// structure; none of them writes to the phonebook.
		/// </summary>
		internal string GetDeviceName() {
			if (this.entry == null) {
				return "";
			}
			return this.entry.szDeviceName;
		}
		internal void SetDeviceName(string value) {
			if (this.entry == null) {
				return ;
			}
			this.entry.szDeviceName = value;
		}
		internal string GetDeviceType() {
			if (this.entry == null) {
				return "";
			}
			return this.entry.szDeviceType;
		}
		/// <summary>
		/// The comparison with "vpn" is exact and case-sensitive. dwType is set to RasetVpn only
		/// when the OS major version is also 5 or later. Setting any other type leaves dwType
		/// unchanged, so an entry already marked VPN stays VPN.
		/// </summary>
		internal void SetDeviceType(string value) {
			if (!(this.entry == null)) {
				this.entry.szDeviceType = value;
				if (((value == "vpn") && (System.Environment.OSVersion.Version.Major >= 5))) {
					this.entry.dwType = RasetVpn;
				}
			}
		}
		/// <summary>
		/// FormatAddress and ParseAddress convert addresses between dotted text and the entry's int
		/// fields; an all-zero address reads back as an empty string.
		/// </summary>
		internal string GetDnsAddress() {
			if (this.entry == null) {
				return "";
			}
			return this.FormatAddress(this.entry.ipaddrDns);
		}
		/// <summary>
		/// ParseAddress throws on a part outside 0–255, on a non-numeric part and on null, and the
		/// old address then stays in place. Text without exactly four parts stores 0.
		/// </summary>
		internal void SetDnsAddress(string value) {
			if (this.entry == null) {
				return ;
			}
			this.entry.ipaddrDns = this.ParseAddress(value);
		}
		internal string GetIpAddress() {
			if (this.entry == null) {
				return "";
			}
			return this.FormatAddress(this.entry.ipaddr);
		}
		internal void SetIpAddress(string value) {
			if (this.entry == null) {
				return ;
			}
			this.entry.ipaddr = this.ParseAddress(value);
		}
		internal string GetLocalPhoneNumber() {
			if (this.entry == null) {
				return "";
			}
			return this.entry.szLocalPhoneNumber;
		}
		internal void SetLocalPhoneNumber(string value) {
			if (this.entry == null) {
				return ;
			}
			this.entry.szLocalPhoneNumber = value;
		}
		internal string GetWinsAddress() {
			if (this.entry == null) {
				return "";
			}
			return this.FormatAddress(this.entry.ipaddrWins);
		}
		internal void SetWinsAddress(string value) {
			if (this.entry == null) {
				return ;
			}
			this.entry.ipaddrWins = this.ParseAddress(value);
		}
		internal object GetHandle() {
			return this.handle;
		}
		/// <summary>
		/// The value is unboxed as nint, so it must be a boxed IntPtr or nint; a boxed int throws
		/// InvalidCastException.
		/// </summary>
		internal void SetHandle(object value) {
			this.handle = (nint)(value);
		}
		/// <summary>
		/// Compares with the Idle value 0, so it is true right after Initialize.
		/// </summary>
		internal bool IsIdle() {
			return (this.state == 0);
		}
		internal string GetUserName() {
			return this.userName;
		}
		internal void SetUserName(string value) {
			this.userName = (value != null)?value: "";
		}
		internal string GetPhonebookPath() {
			return this.phonebookPath;
		}
		internal void SetPhonebookPath(string value) {
			this.phonebookPath = (value != null)?value: "";
		}
		internal int GetVpnType() {
			return this.vpnType;
		}
		/// <summary>
		/// Translates the stored VPN type to another numbering: 1 stays 1, 2 becomes 3, 3 becomes
		/// 5, and 0, 4 or any other value gives 0.
		/// </summary>
		internal int GetMappedVpnType() {
			switch (this.vpnType) {
				case 1:{
					return 1;
				}
				case 2:{
					return 3;
				}
				case 3:{
					return 5;
				}
			}
			return 0;
		}
		/// <summary>
		/// Accepts 0 through 4 and stores 0 for anything outside that range; for example, setting 7
		/// reads back as 0.
		/// </summary>
		internal void SetVpnType(int value) {
			this.vpnType = value;
			if (value < 0 || value > 4) {
				this.vpnType = 0;
			}
		}
		internal string GetEntryName() {
			return this.entryName;
		}
		/// <summary>
		/// Truncates the name to 255 characters, then loads that entry's properties into entry. An
		/// empty name takes another path: RasGetAutodialAddress is called with a null address, and
		/// whatever szEntry it leaves in the structure becomes entryName. That entry's properties
		/// are then read from the default phonebook. Result codes other than ErrorBufferTooSmall
		/// are not reported to the caller.
		/// </summary>
		internal void SetEntryName(string value) {
			// For example, a 300-character name keeps its first 255 characters, while null becomes
			// empty and takes the autodial path below.
			this.entryName = (value != null)? value.Substring(0, System.Math.Min(255, value.Length)): "";
			this.LogDebug("SetPhonebookEntry:{0}", this.entryName);
			int result;
			if (this.entryName.Length == 0){
				this.LogDebug("value.Length = 0");
				this.entry = new nsoftware.Sys.Internal.Public.RASENTRY();
				// The structure's dwSize serves as the in/out size argument, which RAS may raise
				// when the buffer is too small.
				int entrySize = ((StructBase)this.entry).dwSize;
				nsoftware.Sys.Internal.Public.RASAUTODIALENTRY autodialEntry = new nsoftware.Sys.Internal.Public.RASAUTODIALENTRY();
				int autodialSize = ((StructBase)autodialEntry).dwSize;
				int entryCount = 0;
				result = nsoftware.Sys.Internal.Public.Ras.RasGetAutodialAddress(null, 0, (nint)(StructBase)autodialEntry, ref autodialSize, out entryCount);
				this.entryName = autodialEntry.szEntry;
				result = nsoftware.Sys.Internal.Public.Ras.RasGetEntryProperties(null, this.entryName, (nint)(StructBase)this.entry, ref entrySize, 0, 0);
				// A single retry, using the size the first call reported.
				if (result == ErrorBufferTooSmall) {
					result = nsoftware.Sys.Internal.Public.Ras.RasGetEntryProperties(null, this.entryName, (nint)(StructBase)this.entry, ref entrySize, 0, 0);
				}
				return ;
			}
			// A separate probe structure is filled first to learn the required size. entry is
			// replaced only when the probe succeeds or reports ErrorBufferTooSmall, so any other
			// error leaves the previous entry in place.
			nsoftware.Sys.Internal.Public.RASENTRY probe = new nsoftware.Sys.Internal.Public.RASENTRY();
			int size = ((StructBase)probe).dwSize;
			result = nsoftware.Sys.Internal.Public.Ras.RasGetEntryProperties(this.GetPhonebook(), this.entryName, (nint)(StructBase)probe, ref size, 0, 0);
			this.LogDebug("GetEP={0} size:{1}", result, size);
			if ((result == ErrorBufferTooSmall) || (result == 0)) {
				this.entry = new nsoftware.Sys.Internal.Public.RASENTRY();
				// Reuses the size from the probe call. A second ErrorBufferTooSmall gets one more
				// attempt with the size updated again.
				result = nsoftware.Sys.Internal.Public.Ras.RasGetEntryProperties(this.GetPhonebook(), this.entryName, (nint)(StructBase)this.entry, ref size, 0, 0);
				this.LogDebug("1GetEP={0} size:{1}", result, size);
				if (result == ErrorBufferTooSmall) {
					result = nsoftware.Sys.Internal.Public.Ras.RasGetEntryProperties(this.GetPhonebook(), this.entryName, (nint)(StructBase)this.entry, ref size, 0, 0);
					this.LogDebug("2GetEP={0} size:{1}", result, size);
				}
			}
		}
		internal string GetPrefix() {
			return this.prefix;
		}
		internal void SetPrefix(string value) {
			this.prefix = (value != null)?value: "";
		}
		internal bool CanDial() {
			return true;
		}
		internal string GetSuffix() {
			return this.suffix;
		}
		internal void SetSuffix(string value) {
			this.suffix = (value != null)?value: "";
		}
		/// <summary>
		/// Each verb only forwards its action code through Perform; this class makes no state
		/// checks of its own before the call.
		/// </summary>
		internal override void Open() {
			this.Perform(ActionOpen);
		}
		public void Dial() {
			this.Perform(ActionDial);
		}
		public void Hangup() {
			this.Perform(ActionHangup);
		}
		public void ResetConnection() {
			this.Perform(ActionResetConnection);
		}
		public void Resume() {
			this.Perform(ActionResume);
		}
		public void Cancel() {
			this.Perform(ActionCancel);
		}
		public void Suspend() {
			this.Perform(ActionSuspend);
		}
		public void Reconnect() {
			this.Perform(ActionReconnect);
		}
		/// <summary>
		/// Dials with interactiveDial forced to true for this one call. The finally block restores
		/// the earlier value even when Perform throws.
		/// </summary>
		public void DialWithoutPrompt() {
			bool previous = this.interactiveDial;
			try {
				this.interactiveDial = true;
				this.Perform(ActionDial);
			}
			finally {
				this.interactiveDial = previous;
			}
		}
		/// <summary>
		/// Throws before touching any field when RAS is unavailable. Otherwise it resets state, the
		/// strings, dialOptions, interactiveDial and entry. Fields it does not touch keep their
		/// values across Reset: vpnType, deviceInfo, outputDebug, createEntryOptions, the handles,
		/// and the override and gateway flags.
		/// </summary>
		void Initialize() {
			if (!Constants.IsRasAvailable()) {
				throw new System.Exception("The Netdial component is not available on this operating system.");
			}
			this.state = 0;
			this.label = "";
			this.title = "";
			this.userName = "";
			this.phonebookPath = "";
			this.entryName = "";
			this.prefix = "";
			this.suffix = "";
			this.dialOptions = RdpoUsePrefixSuffix;
			this.interactiveDial = false;
			this.entry = new nsoftware.Sys.Internal.Public.RASENTRY();
			if (this.dialCallback == null) {
				this.dialCallback = new nsoftware.Sys.Internal.Public.RasDialFunc(this.OnRasDialEvent);
			}
		}
		/// <summary>
		/// Handles one progress report from the dial callback while holding SyncRoot. A report
		/// whose message is StatusEventCode is first raised as a Status event, with text for the
		/// state and for the error. The dial counts as failed when error is nonzero, or when the
		/// state is Interactive, RetryAuthentication, CallbackSetByCaller or PasswordExpired. It
		/// also fails when a state past WaitForCallback that is neither Connected nor Disconnected
		/// lies in 601..801.
		/// </summary>
		internal void OnRasDialEvent(int message, int connectionState, int error) {
			lock (this.SyncRoot) {
				if (message == NetDialer.StatusEventCode) {
					string stateText = this.DescribeState((RASCONNSTATE)connectionState);
					string errorText = NetDialer.DescribeError(error);
					this.RaiseStatus(connectionState, error, stateText, errorText);
					bool failed = false;
					// States up to WaitForCallback are progress only and never mark failure by
					// themselves; only a nonzero error can fail them.
					if (connectionState > (int)RASCONNSTATE.RASCS_WaitForCallback) {
						if (!(connectionState == (int)RASCONNSTATE.RASCS_Interactive || connectionState == (int)RASCONNSTATE.RASCS_RetryAuthentication || connectionState == (int)RASCONNSTATE.RASCS_CallbackSetByCaller || connectionState == (int)RASCONNSTATE.RASCS_PasswordExpired)) {
							// Connected and Disconnected end the dial without failure, so
							// dialCompleted is set and no error is raised unless error is nonzero.
							if (!(connectionState == (int)RASCONNSTATE.RASCS_Connected || connectionState == (int)RASCONNSTATE.RASCS_Disconnected)) {
								if (connectionState > 600 && connectionState <= 801) {
									failed = true;
								}
							}
							else {
								this.dialCompleted = true;
							}
						}
						else {
							failed = true;
						}
					}
					// On failure, the message uses the state and its text when the state is in
					// 601..801, and the error and its text otherwise. For example, error 678 with
					// a state outside that range gives "Error dialing phonebook entry (678): There
					// is no answer."
					if (failed || error != 0) {
						string description = "Error dialing phonebook entry ({0}): {1}";
						if (connectionState > 600 && connectionState <= 801) {
							description = System.String.Format(description, connectionState, stateText);
						}
						else {
							description = System.String.Format(description, error, errorText);
						}
						// HandleException runs before the hangup. After it returns, the connection
						// handle is hung up and cleared, and dialCompleted is set.
						this.HandleException(new AtomException(303, description));
						nsoftware.Sys.Internal.Public.Ras.RasHangUp(this.connectionHandle);
						this.connectionHandle = IntPtr.Zero;
						this.dialCompleted = true;
					}
				}
			}
		}
		/// <summary>
		/// Returns null on any platform other than Win32NT, or when no path is set. The RAS
		/// functions treat a null phonebook as the system default, so a custom path is used only on
		/// NT-family systems.
		/// </summary>
		string GetPhonebook() {
			if (System.Environment.OSVersion.Platform != System.PlatformID.Win32NT) {
				return null;
			}
			else {
				if (this.phonebookPath.Length <= 0) {
					return null;
				}
				return this.phonebookPath;
			}
		}
		/// <summary>
		/// Maps each listed connection state to lower-case text for Status events; any other value
		/// gives "no description available".
		/// </summary>
		string DescribeState(RASCONNSTATE connectionState) {
			switch (connectionState) {
				case RASCONNSTATE.RASCS_OpenPort:{
					return "open port";
				}
				case RASCONNSTATE.RASCS_PortOpened:{
					return "port opened";
				}
				case RASCONNSTATE.RASCS_ConnectDevice:{
					return "connect device";
				}
				case RASCONNSTATE.RASCS_DeviceConnected:{
					return "device connected";
				}
				case RASCONNSTATE.RASCS_AllDevicesConnected:{
					return "all devices connected";
				}
				case RASCONNSTATE.RASCS_Authenticate:{
					return "authenticate";
				}
				case RASCONNSTATE.RASCS_AuthNotify:{
					return "authenticate: notify";
				}
				case RASCONNSTATE.RASCS_AuthRetry:{
					return "authentication: retry";
				}
				case RASCONNSTATE.RASCS_AuthCallback:{
					return "authentication: callback";
				}
				case RASCONNSTATE.RASCS_AuthChangePassword:{
					return "authentication: change password";
				}
				case RASCONNSTATE.RASCS_AuthProject:{
					return "authentication: project";
				}
				case RASCONNSTATE.RASCS_AuthLinkSpeed:{
					return "authentication: link speed";
				}
				case RASCONNSTATE.RASCS_AuthAck:{
					return "authentication: acknowledge";
				}
				case RASCONNSTATE.RASCS_ReAuthenticate:{
					return "reauthentication";
				}
				case RASCONNSTATE.RASCS_Authenticated:{
					return "authenticated";
				}
				case RASCONNSTATE.RASCS_PrepareForCallback:{
					return "prepare for callback";
				}
				case RASCONNSTATE.RASCS_WaitForModemReset:{
					return "wait for modem reset";
				}
				case RASCONNSTATE.RASCS_WaitForCallback:{
					return "wait for modem callback";
				}
				case RASCONNSTATE.RASCS_Projected:{
					return "projected";
				}
				case RASCONNSTATE.RASCS_StartAuthentication:{
					return "start authentication";
				}
				case RASCONNSTATE.RASCS_CallbackComplete:{
					return "callback complete";
				}
				case RASCONNSTATE.RASCS_LogonNetwork:{
					return "logon network";
				}
				case RASCONNSTATE.RASCS_Interactive:{
					return "interactive";
				}
				case RASCONNSTATE.RASCS_RetryAuthentication:{
					return "retry authentication";
				}
				case RASCONNSTATE.RASCS_CallbackSetByCaller:{
					return "callback set by Caller";
				}
				case RASCONNSTATE.RASCS_PasswordExpired:{
					return "password expired";
				}
				case RASCONNSTATE.RASCS_Connected:{
					return "connected";
				}
				case RASCONNSTATE.RASCS_Disconnected:{
					return "disconnected";
				}
			}
			return "no description available";
		}
		string FormatAddress(int address) {
			byte[] bytes = System.BitConverter.GetBytes(address);
			if (bytes[0] == 0 && bytes[1] == 0 && bytes[2] == 0 && bytes[3] == 0) {
				return "";
			}
			return System.String.Format("{0}.{1}.{2}.{3}", bytes[0], bytes[1], bytes[2], bytes[3]);
		}
		int ParseAddress(string address) {
			string[] parts = address.Split(new char[]{'.'});
			byte[] bytes = new byte[4];
			if (parts.Length != 4) {
				return System.BitConverter.ToInt32(bytes, 0);
			}
			bytes[0] = byte.Parse(parts[0]);
			bytes[1] = byte.Parse(parts[1]);
			bytes[2] = byte.Parse(parts[2]);
			bytes[3] = byte.Parse(parts[3]);
			return System.BitConverter.ToInt32(bytes, 0);
		}
		/// <summary>
		/// A nonzero createEntryOptions wins. Otherwise the value always includes
		/// RaseoSwCompression. RaseoRemoteDefaultGateway is added when useRemoteDefaultGateway is
		/// on, the name-server and IP flags when the DNS or IP address is non-empty, and
		/// RaseoRequireDataEncryption for a VPN entry. For example, gateway on, a DNS address set,
		/// no IP address and a non-VPN entry give 0x10 | 0x200 | 0x4 = 0x214.
		/// </summary>
		int GetCreateEntryOptions() {
			if (this.createEntryOptions != 0) {
				return this.createEntryOptions;
			}
			int options = 0;
			if (this.useRemoteDefaultGateway) {
				options |= RaseoRemoteDefaultGateway;
			}
			options |= RaseoSwCompression;
			if (this.GetDnsAddress().Length > 0) {
				options |= RaseoSpecificNameServers;
			}
			if (this.GetIpAddress().Length > 0) {
				options |= RaseoSpecificIpAddr;
			}
			// Reads entry.dwType directly, so entry must be non-null here, unlike in the address
			// getters called just above.
			if (this.entry.dwType == RasetVpn) {
				options |= RaseoRequireDataEncryption;
			}
			return options;
		}
		/// <summary>
		/// Static lookup of RAS and routing error text. Code 0, codes 600 through 805, and codes
		/// 900 through 955 except 947 have fixed messages. Every other code, for example 806 or
		/// 947, is passed to NSSystem.FormatMessage.
		/// </summary>
		public static string DescribeError(int code) {
			switch (code) {
				case 0:{
					return "Success.";
				}
				case 600:{
					return "An operation is pending.";
				}
				case 601:{
					return "The port handle is invalid.";
				}
				case 602:{
					return "The port is already open.";
				}
				case 603:{
					return "Caller's buffer is too small.";
				}
				case 604:{
					return "Wrong information specified.";
				}
				case 605:{
					return "Cannot set port information.";
				}
				case 606:{
					return "The port is not connected.";
				}
				case 607:{
					return "The event is invalid.";
				}
				case 608:{
					return "The device does not exist.";
				}
				case 609:{
					return "The device type does not exist.";
				}
				case 610:{
					return "The buffer is invalid.";
				}
				case 611:{
					return "The route is not available.";
				}
				case 612:{
					return "The route is not allocated.";
				}
				case 613:{
					return "Invalid compression specified.";
				}
				case 614:{
					return "Out of buffers.";
				}
				case 615:{
					return "The port was not found.";
				}
				case 616:{
					return "An asynchronous request is pending.";
				}
				case 617:{
					return "The port or device is already disconnecting.";
				}
				case 618:{
					return "The port is not open.";
				}
				case 619:{
					return "The port is disconnected.";
				}
				case 620:{
					return "There are no endpoints.";
				}
				case 621:{
					return "Cannot open the phone book file.";
				}
				case 622:{
					return "Cannot load the phone book file.";
				}
				case 623:{
					return "Cannot find the phone book entry.";
				}
				case 624:{
					return "Cannot write the phone book file.";
				}
				case 625:{
					return "Invalid information found in the phone book.";
				}
				case 626:{
					return "Cannot load a string.";
				}
				case 627:{
					return "Cannot find key.";
				}
				case 628:{
					return "The port was disconnected.";
				}
				case 629:{
					return "The port was disconnected by the remote machine.";
				}
				case 630:{
					return "The port was disconnected due to hardware failure.";
				}
				case 631:{
					return "The port was disconnected by the user.";
				}
				case 632:{
					return "The structure size is incorrect.";
				}
				case 633:{
					return "The port is already in use or is not configured for Remote Access dialout.";
				}
				case 634:{
					return "Cannot register your computer on the remote network.";
				}
				case 635:{
					return "Unknown error.";
				}
				case 636:{
					return "The wrong device is attached to the port.";
				}
				case 637:{
					return "The string could not be converted.";
				}
				case 638:{
					return "The request has timed out.";
				}
				case 639:{
					return "No asynchronous net available.";
				}
				case 640:{
					return "A NetBIOS error has occurred.";
				}
				case 641:{
					return "The server cannot allocate NetBIOS resources needed to support the client.";
				}
				case 642:{
					return "One of your NetBIOS names is already registered on the remote network.";
				}
				case 643:{
					return "A network adapter at the server failed.";
				}
				case 644:{
					return "You will not receive network message popups.";
				}
				case 645:{
					return "Internal authentication error.";
				}
				case 646:{
					return "The account is not permitted to log on at this time of day.";
				}
				case 647:{
					return "The account is disabled.";
				}
				case 648:{
					return "The password has expired.";
				}
				case 649:{
					return "The account does not have Remote Access permission.";
				}
				case 650:{
					return "The Remote Access server is not responding.";
				}
				case 651:{
					return "Your modem (or other connecting device) has reported an error.";
				}
				case 652:{
					return "Unrecognized response from the device.";
				}
				case 653:{
					return "A macro required by the device was not found in the device .INF file section.";
				}
				case 654:{
					return "A command or response in the device .INF file section refers to an undefined macro";
				}
				case 655:{
					return "The <message> macro was not found in the device .INF file section.";
				}
				case 656:{
					return "The <defaultoff> macro in the device .INF file section contains an undefined macro";
				}
				case 657:{
					return "The device .INF file could not be opened.";
				}
				case 658:{
					return "The device name in the device .INF or media .INI file is too long.";
				}
				case 659:{
					return "The media .INI file refers to an unknown device name.";
				}
				case 660:{
					return "The device .INF file contains no responses for the command.";
				}
				case 661:{
					return "The device .INF file is missing a command.";
				}
				case 662:{
					return "Attempted to set a macro not listed in device .INF file section.";
				}
				case 663:{
					return "The media .INI file refers to an unknown device type.";
				}
				case 664:{
					return "Cannot allocate memory.";
				}
				case 665:{
					return "The port is not configured for Remote Access.";
				}
				case 666:{
					return "Your modem (or other connecting device) is not functioning.";
				}
				case 667:{
					return "Cannot read the media .INI file.";
				}
				case 668:{
					return "The connection dropped.";
				}
				case 669:{
					return "The usage parameter in the media .INI file is invalid.";
				}
				case 670:{
					return "Cannot read the section name from the media .INI file.";
				}
				case 671:{
					return "Cannot read the device type from the media .INI file.";
				}
				case 672:{
					return "Cannot read the device name from the media .INI file.";
				}
				case 673:{
					return "Cannot read the usage from the media .INI file.";
				}
				case 674:{
					return "Cannot read the maximum connection BPS rate from the media .INI file.";
				}
				case 675:{
					return "Cannot read the maximum carrier BPS rate from the media .INI file.";
				}
				case 676:{
					return "The line is busy.";
				}
				case 677:{
					return "A person answered instead of a modem.";
				}
				case 678:{
					return "There is no answer.";
				}
				case 679:{
					return "Cannot detect carrier.";
				}
				case 680:{
					return "There is no dial tone.";
				}
				case 681:{
					return "General error reported by device.";
				}
				case 682:{
					return "ERROR WRITING SECTIONNAME";
				}
				case 683:{
					return "ERROR WRITING DEVICETYPE";
				}
				case 684:{
					return "ERROR WRITING DEVICENAME";
				}
				case 685:{
					return "ERROR WRITING MAXCONNECTBPS";
				}
				case 686:{
					return "ERROR WRITING MAXCARRIERBPS";
				}
				case 687:{
					return "ERROR WRITING USAGE";
				}
				case 688:{
					return "ERROR WRITING DEFAULTOFF";
				}
				case 689:{
					return "ERROR READING DEFAULTOFF";
				}
				case 690:{
					return "ERROR EMPTY INI FILE";
				}
				case 691:{
					return "Access denied because username and/or password is invalid on the domain.";
				}
				case 692:{
					return "Hardware failure in port or attached device.";
				}
				case 693:{
					return "ERROR NOT BINARY MACRO";
				}
				case 694:{
					return "ERROR DCB NOT FOUND";
				}
				case 695:{
					return "ERROR STATE MACHINES NOT STARTED";
				}
				case 696:{
					return "ERROR STATE MACHINES ALREADY STARTED";
				}
				case 697:{
					return "ERROR PARTIAL RESPONSE LOOPING";
				}
				case 698:{
					return "A response keyname in the device .INF file is not in the expected format.";
				}
				case 699:{
					return "The device response caused buffer overflow.";
				}
				case 700:{
					return "The expanded command in the device .INF file is too long.";
				}
				case 701:{
					return "The device moved to a BPS rate not supported by the COM driver.";
				}
				case 702:{
					return "Device response received when none expected.";
				}
				case 703:{
					return "ERROR INTERACTIVE MODE";
				}
				case 704:{
					return "ERROR BAD CALLBACK NUMBER";
				}
				case 705:{
					return "ERROR INVALID AUTH STATE";
				}
				case 706:{
					return "ERROR WRITING INITBPS";
				}
				case 707:{
					return "X.25 diagnostic indication.";
				}
				case 708:{
					return "The account has expired.";
				}
				case 709:{
					return "Error changing password on domain.";
				}
				case 710:{
					return "Serial overrun errors were detected while communicating with your modem.";
				}
				case 711:{
					return "RasMan initialization failure. Check the event log.";
				}
				case 712:{
					return "Biplex port is initializing. Wait a few seconds and redial.";
				}
				case 713:{
					return "No active ISDN lines are available.";
				}
				case 714:{
					return "Not enough ISDN channels are available to make the call.";
				}
				case 715:{
					return "Too many errors occurred because of poor phone line quality.";
				}
				case 716:{
					return "The Remote Access IP configuration is unusable.";
				}
				case 717:{
					return "No IP addresses are available in the static pool of Remote Access IP addresses.";
				}
				case 718:{
					return "PPP timeout.";
				}
				case 719:{
					return "PPP terminated by remote machine.";
				}
				case 720:{
					return "No PPP control protocols configured.";
				}
				case 721:{
					return "Remote PPP peer is not responding.";
				}
				case 722:{
					return "The PPP packet is invalid.";
				}
				case 723:{
					return "The phone number, including prefix and suffix, is too long.";
				}
				case 724:{
					return "The IPX protocol cannot dial-out on the port because the computer is an IPX router.";
				}
				case 725:{
					return "The IPX protocol cannot dial-in on the port because the IPX router is not installed.";
				}
				case 726:{
					return "The IPX protocol cannot be used for dial-out on more than one port at a time.";
				}
				case 727:{
					return "Cannot access TCPCFG.DLL.";
				}
				case 728:{
					return "Cannot find an IP adapter bound to Remote Access.";
				}
				case 729:{
					return "SLIP cannot be used unless the IP protocol is installed.";
				}
				case 730:{
					return "Computer registration is not complete.";
				}
				case 731:{
					return "The protocol is not configured.";
				}
				case 732:{
					return "The PPP negotiation is not converging.";
				}
				case 733:{
					return "The PPP control protocol for this network protocol is not available on the server.";
				}
				case 734:{
					return "The PPP link control protocol terminated..";
				}
				case 735:{
					return "The requested address was rejected by the server..";
				}
				case 736:{
					return "The remote computer terminated the control protocol.";
				}
				case 737:{
					return "Loopback detected..";
				}
				case 738:{
					return "The server did not assign an address.";
				}
				case 739:{
					return "The remote server cannot use the Windows NT encrypted password.";
				}
				case 740:{
					return "The TAPI devices configured for Remote Access failed to initialize or were not installed correctly.";
				}
				case 741:{
					return "The local computer does not support encryption.";
				}
				case 742:{
					return "The remote server does not support encryption.";
				}
				case 743:{
					return "The remote server requires encryption.";
				}
				case 744:{
					return "Cannot use the IPX net number assigned by the remote server. Check the event log.";
				}
				case 745:{
					return "ERROR_INVALID_SMM";
				}
				case 746:{
					return "ERROR_SMM_UNINITIALIZED";
				}
				case 747:{
					return "ERROR_NO_MAC_FOR_PORT";
				}
				case 748:{
					return "ERROR_SMM_TIMEOUT";
				}
				case 749:{
					return "ERROR_BAD_PHONE_NUMBER";
				}
				case 750:{
					return "ERROR_WRONG_MODULE";
				}
				case 751:{
					return "The callback number contains an invalid character. Only the following 18 characters are allowed: 0 to 9, T, P, W, (, ), -, @, and space";
				}
				case 752:{
					return "A syntax error was encountered while processing a script.";
				}
				case 753:{
					return "The connection could not be disconnected because it was created by the multi-protocol router.";
				}
				case 754:{
					return "The system could not find the multi-link bundle.";
				}
				case 755:{
					return "The system cannot perform automated dial because this connection has a custom dialer specified.";
				}
				case 756:{
					return "This connection is already being dialed.";
				}
				case 757:{
					return "Remote Access Services could not be started automatically. Additional information is provided in the event log.";
				}
				case 758:{
					return "Internet Connection Sharing is already enabled on the connection.";
				}
				case 759:{
					return "An error occurred while the existing Internet Connection Sharing settings were being changed.";
				}
				case 760:{
					return "An error occurred while routing capabilities were being enabled.";
				}
				case 761:{
					return "An error occurred while Internet Connection Sharing was being enabled for the connection.";
				}
				case 762:{
					return "An error occurred while the local network was being configured for sharing.";
				}
				case 763:{
					return "Internet Connection Sharing cannot be enabled. There is more than one LAN connection other than the connection to be shared.";
				}
				case 764:{
					return "No smart card reader is installed.";
				}
				case 765:{
					return "Internet Connection Sharing cannot be enabled. A LAN connection is already configured with the IP address that is required for automatic IP addressing.";
				}
				case 766:{
					return "A certificate could not be found. Connections that use the L2TP protocol over IPSec require the installation of a machine certificate, also known as a computer certificate.";
				}
				case 767:{
					return "Internet Connection Sharing cannot be enabled. The LAN connection selected as the private network has more than one IP address configured. Please reconfigure the LAN connection with a single IP address before enabling Internet Connection Sharing.";
				}
				case 768:{
					return "The connection attempt failed because of failure to encrypt data.";
				}
				case 769:{
					return "The specified destination is not reachable.";
				}
				case 770:{
					return "The remote computer rejected the connection attempt.";
				}
				case 771:{
					return "The connection attempt failed because the network is busy.";
				}
				case 772:{
					return "The remote computer's network hardware is incompatible with the type of call requested.";
				}
				case 773:{
					return "The connection attempt failed because the destination number has changed.";
				}
				case 774:{
					return "The connection attempt failed because of a temporary failure. Try connecting again.";
				}
				case 775:{
					return "The call was blocked by the remote computer.";
				}
				case 776:{
					return "The call could not be connected because the remote computer has invoked the Do Not Disturb feature.";
				}
				case 777:{
					return "The connection attempt failed because the modem (or other connecting device on the remote computer is out of order.";
				}
				case 778:{
					return "It was not possible to verify the identity of the server.";
				}
				case 779:{
					return "To dial out using this connection you must use a smart card.";
				}
				case 780:{
					return "An attempted function is not valid for this connection.";
				}
				case 781:{
					return "The connection requires a certificate, and no valid certificate was found. For further assistance, click More Info or search Help and Support Center for this error number.";
				}
				case 782:{
					return "Internet Connection Sharing (ICS and Internet Connection Firewall (ICF cannot be enabled because Routing and Remote Access has been enabled on this computer. To enable ICS or ICF, first disable Routing and Remote Access. For more information about Routing and Remote Access, ICS, or ICF, see Help and Support.";
				}
				case 783:{
					return "Internet Connection Sharing cannot be enabled. The LAN connection selected as the private network is either not present, or is disconnected from the network. Please ensure that the LAN adapter is connected before enabling Internet Connection Sharing.";
				}
				case 784:{
					return "You cannot dial using this connection at logon time, because it is configured to use a user name different than the one on the smart card. If you want to use it at logon time, you must configure it to use the user name on the smart card.";
				}
				case 785:{
					return "You cannot dial using this connection at logon time, because it is not configured to use a smart card. If you want to use it at logon time, you must edit the properties of this connection so that it uses a smart card.";
				}
				case 786:{
					return "The L2TP connection attempt failed because there is no valid machine certificate on your computer for security authentication.";
				}
				case 787:{
					return "The L2TP connection attempt failed because the security layer could not authenticate the remote computer.";
				}
				case 788:{
					return "The L2TP connection attempt failed because the security layer could not negotiate compatible parameters with the remote computer.";
				}
				case 789:{
					return "The L2TP connection attempt failed because the security layer encountered a processing error during initial negotiations with the remote computer.";
				}
				case 790:{
					return "The L2TP connection attempt failed because certificate validation on the remote computer failed.";
				}
				case 791:{
					return "The L2TP connection attempt failed because security policy for the connection was not found.";
				}
				case 792:{
					return "The L2TP connection attempt failed because security negotiation timed out.";
				}
				case 793:{
					return "The L2TP connection attempt failed because an error occurred while negotiating security.";
				}
				case 794:{
					return "The Framed Protocol RADIUS attribute for this user is not PPP.";
				}
				case 795:{
					return "The Tunnel Type RADIUS attribute for this user is not correct.";
				}
				case 796:{
					return "The Service Type RADIUS attribute for this user is neither Framed nor Callback Framed.";
				}
				case 797:{
					return "A connection to the remote computer could not be established because the modem was not found or was busy. For further assistance, click More Info or search Help and Support Center for this error number.";
				}
				case 798:{
					return "A certificate could not be found that can be used with this Extensible Authentication Protocol.";
				}
				case 799:{
					return "Internet Connection Sharing (ICS cannot be enabled due to an IP address conflict on the network. ICS requires the host be configured to use 192.168.0.1. Please ensure that no other client on the network is configured to use 192.168.0.1.";
				}
				case 800:{
					return "Unable to establish the VPN connection. The VPN server may be unreachable, or security parameters may not be configured properly for this connection.";
				}
				case 801:{
					return "This connection is configured to validate the identity of the access server, but Windows cannot verify the digital certificate sent by the server.";
				}
				case 802:{
					return "The card supplied was not recognized. Please check that the card is inserted correctly, and fits tightly.";
				}
				case 803:{
					return "The PEAP configuration stored in the session cookie does not match the current session configuration.";
				}
				case 804:{
					return "The PEAP identity stored in the session cookie does not match the current identity.";
				}
				case 805:{
					return "You cannot dial using this connection at logon time, because it is configured to use logged on user's credentials.";
				}
				case 900:{
					return "The router is not running.";
				}
				case 901:{
					return "The interface is already connected.";
				}
				case 902:{
					return "The specified protocol identifier is not known to the router.";
				}
				case 903:{
					return "The Demand-dial Interface Manager is not running.";
				}
				case 904:{
					return "An interface with this name is already registered with the router.";
				}
				case 905:{
					return "An interface with this name is not registered with the router.";
				}
				case 906:{
					return "The interface is not connected.";
				}
				case 907:{
					return "The specified protocol is stopping.";
				}
				case 908:{
					return "The interface is connected and hence cannot be deleted.";
				}
				case 909:{
					return "The interface credentials have not been set.";
				}
				case 910:{
					return "This interface is already in the process of connecting.";
				}
				case 911:{
					return "An update of routing information on this interface is already in progress.";
				}
				case 912:{
					return "The interface configuration in invalid. There is already another interface that is connected to the same interface on the remote router.";
				}
				case 913:{
					return "A Remote Access Client attempted to connect over a port that was reserved for Routers only.";
				}
				case 914:{
					return "A Demand Dial Router attempted to connect over a port that was reserved for Remote Access Clients only.";
				}
				case 915:{
					return "The client interface with this name already exists and is currently connected.";
				}
				case 916:{
					return "The interface is in a disabled state.";
				}
				case 917:{
					return "The authentication protocol was rejected by the remote peer.";
				}
				case 918:{
					return "There are no authentication protocols available for use.";
				}
				case 919:{
					return "The remote computer refused to be authenticated using the configured authentication protocol. The line has been disconnected.";
				}
				case 920:{
					return "The remote account does not have Remote Access permission.";
				}
				case 921:{
					return "The remote account has expired.";
				}
				case 922:{
					return "The remote account is disabled.";
				}
				case 923:{
					return "The remote account is not permitted to logon at this time of day.";
				}
				case 924:{
					return "Access was denied to the remote peer because username and/or password is invalid on the domain.";
				}
				case 925:{
					return "There are no routing enabled ports available for use by this demand dial interface.";
				}
				case 926:{
					return "The port has been disconnected due to inactivity.";
				}
				case 927:{
					return "The interface is not reachable at this time.";
				}
				case 928:{
					return "The Demand Dial service is in a paused state.";
				}
				case 929:{
					return "The interface has been disconnected by the administrator.";
				}
				case 930:{
					return "The authentication server did not respond to authentication requests in a timely fashion.";
				}
				case 931:{
					return "The maximum number of ports allowed for use in the multilinked connection has been reached.";
				}
				case 932:{
					return "The connection time limit for the user has been reached.";
				}
				case 933:{
					return "The maximum limit on the number of LAN interfaces supported has been reached.";
				}
				case 934:{
					return "The maximum limit on the number of Demand Dial interfaces supported has been reached.";
				}
				case 935:{
					return "The maximum limit on the number of Remote Access clients supported has been reached.";
				}
				case 936:{
					return "The port has been disconnected due to the BAP policy.";
				}
				case 937:{
					return "Because another connection of your type is in use, the incoming connection cannot accept your connection request.";
				}
				case 938:{
					return "No RADIUS servers were located on the network.";
				}
				case 939:{
					return "An invalid response was received from the RADIUS authentication server. Make sure that the case sensitive secret password for the RADIUS server is set correctly.";
				}
				case 940:{
					return "You do not have permission to connect at this time.";
				}
				case 941:{
					return "You do not have permission to connect using the current device type.";
				}
				case 942:{
					return "You do not have permission to connect using the selected authentication protocol.";
				}
				case 943:{
					return "BAP is required for this user.";
				}
				case 944:{
					return "The interface is not allowed to connect at this time.";
				}
				case 945:{
					return "The saved router configuration is incompatible with the current router.";
				}
				case 946:{
					return "RemoteAccess has detected older format user accounts that will not be migrated automatically. To migrate these manually, run XXXX.";
				}
				case 948:{
					return "The transport is already installed with the router.";
				}
				case 949:{
					return "Received invalid signature length in packet from RADIUS server.";
				}
				case 950:{
					return "Received invalid signature in packet from RADIUS server.";
				}
				case 951:{
					return "Did not receive signature along with EAPMessage from RADIUS server.";
				}
				case 952:{
					return "Received packet with invalid length or Id from RADIUS server.";
				}
				case 953:{
					return "Received packet with attribute with invalid length from RADIUS server.";
				}
				case 954:{
					return "Received invalid packet from RADIUS server.";
				}
				case 955:{
					return "Authenticator does not match in packet from RADIUS server.";
				}
			}
			return nsoftware.Sys.Internal.Public.NSSystem.FormatMessage(code);
		}
		/// <summary>
		/// Each Raise method forwards to the sink only when one was given and EventRedirect is
		/// null; with a redirect set or no sink, the event goes nowhere from here.
		/// </summary>
		public void RaiseConnectedEntry(object connection, string entryName, string deviceName, string deviceType, string status) {
			if (this.events != null && this.EventRedirect == null) {
				this.events.FireConnectedEntry(connection, entryName, deviceName, deviceType, status);
			}
		}
		public void RaiseDevice(string deviceName, string deviceType) {
			if (this.events != null && this.EventRedirect == null) {
				this.events.FireDevice(deviceName, deviceType);
			}
		}
		/// <summary>
		/// Overrides the base hook with the same sink and redirect checks as the other raisers.
		/// </summary>
		public override void RaiseError(int code, string description) {
			if (this.events != null && this.EventRedirect == null) {
				this.events.FireError(code, description);
			}
		}
		public void RaisePhonebookEntry(string entryName) {
			if (this.events != null && this.EventRedirect == null) {
				this.events.FirePhonebookEntry(entryName);
			}
		}
		/// <summary>
		/// Carries both dial progress from OnRasDialEvent and debug text from LogDebug; debug
		/// messages arrive with operation and status code 0.
		/// </summary>
		public void RaiseStatus(int operation, int statusCode, string operationDescription, string statusDescription) {
			if (this.events != null && this.EventRedirect == null) {
				this.events.FireStatus(operation, statusCode, operationDescription, statusDescription);
			}
		}
		/// <summary>
		/// Does nothing unless OutputDebug is on. Formatting happens only when arguments are given,
		/// so a format string containing braces but no arguments is sent unchanged. For example,
		/// ("GetEP={0} size:{1}", 603, 1024) is sent as "GetEP=603 size:1024".
		/// </summary>
		void LogDebug(string format, params object[] args) {
			if (!this.outputDebug) {
				return ;
			}
			string message = format;
			if (args != null && args.Length > 0) {
				message = String.Format(format, args);
			}
			this.RaiseStatus(0, 0, "[Debug]", message);
		}
		/// <summary>
		/// Same effect as the Reset setting: it reruns Initialize, which throws when RAS is
		/// unavailable, and keeps the fields Initialize leaves alone.
		/// </summary>
		internal void Reset() {
			this.Initialize();
		}
	} // NetDialer
} // App.Cryptography
