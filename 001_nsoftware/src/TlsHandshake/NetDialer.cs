/*
 * Configures and runs a dial-up or VPN connection through the Windows Remote Access API. Its
 * shared state is the credentials, the phonebook location, a set of dial option bits and a
 * RASENTRY holding the entry's properties. Named settings arrive through HandleRequestAsync, which
 * reads or writes that state and passes unknown names to the base class, while typed getters and
 * setters cover the rest. Each public operation, such as dialing, hanging up or closing, forwards
 * a step number to RunStepAsync. Dial progress comes back through OnDialEvent, which turns states
 * and codes into status events and, on failure, into an error hand-off and a hang-up.
 */
namespace TlsHandshake
{
	using System;
    using System.Text;
    using System.Threading.Tasks;
    using System.Runtime.InteropServices;

    using nsoftware.Sys.Internal.Public;


partial class NetDialer : DialerBase {
/// <summary>
/// Error numbers carried by HandshakeException. ErrorCodeDial is the one OnDialEvent uses when a
/// dial fails.
/// </summary>
public  const int ErrorCodeEntry = 143;
public  const int ErrorCodeTimeout = 302;
public  const int ErrorCodeDial = 303;

 /// <summary>
 /// Step numbers handed to RunStepAsync. Each public operation below maps to exactly one of them,
 /// and ExecuteStepAsync receives the number unchanged.
 /// </summary>
 private const int StepLimit = 6;
 private const int StepInitialize = 0;
 private const int StepDial = 1;
 private const int StepClose = 2;
 private const int StepValidate = 3;
 private const int StepReload = 4;
 private const int StepApplyDefaults = 5;
 private const int StepHangUp = 6;
 private const int StepDisconnect = 7;
/// <summary>
/// Mode values. SetVpnType falls back to ModeIdle for out-of-range input, and MapVpnType uses these
/// values as its case labels.
/// </summary>
public  const int ModeIdle = 0;
public  const int ModeDialing = 1;
public  const int ModeListening = 2;
public  const int ModeConnected = 3;
public  const int ModeClosing = 4;

 /// <summary>
 /// Single-bit flags combined into _dialOptions. ToggleDialOption reads, sets or clears one of them
 /// for each named setting, and Reset starts from OptionUsePrefixSuffix alone.
 /// </summary>
 private const uint OptionUsePrefixSuffix = 1;
 private const uint OptionPausedStates = 2;
 private const uint OptionIgnoreModemSpeaker = 4;
 private const uint OptionSetModemSpeaker = 8;
 private const uint OptionIgnoreSoftwareCompression = 16;
 private const uint OptionSetSoftwareCompression = 32;
 private const uint OptionPauseOnScript = 1024;
 private const uint OptionUseCustomScripting = 8192;

 /// <summary>
 /// Values matched against or merged into RASENTRY fields. EntryTypeVpn goes into dwType, and the
 /// others are bits that GetCreateEntryOptions combines.
 /// </summary>
 private const int EntryTypeVpn = 2;
 private const int EntrySpecificIpAddress = 2;
 private const int EntrySpecificNameServers = 4;
 private const int EntryRemoteDefaultGateway = 16;
 private const int EntrySoftwareCompression = 512;
 private const int EntryRequireDataEncryption = 4096;

 /// <summary>
 /// Bounds of the range OnDialEvent treats as a failure state: a state above RasErrorBase and at
 /// most RasErrorEnd, so 601 through 801.
 /// </summary>
 private const int RasErrorBase = 600;
 private const int RasErrorEnd = 801;

 /// <summary>
 /// Zero means disconnected, which is what IsDisconnected checks. Reset puts it back to zero.
 /// </summary>
 private int _connectionState;
 private string _userName;
 private string _password;
 private string _domain;
 private string _phonebookPath;
 private string _phonebookEntry;
 private string _prefix;
 private string _suffix;
 private int _vpnType;
 /// <summary>
 /// Bit set made from the Option flags above.
 /// </summary>
 private uint _dialOptions;
 /// <summary>
 /// Raw bytes behind the DeviceInfo setting. While this is null, the getter returns an empty
 /// string.
 /// </summary>
 private byte[] _deviceInfo;
 /// <summary>
 /// Cleared by Reset and forced on only for the duration of DialInteractiveAsync.
 /// </summary>
 private bool _interactiveDial;

 /// <summary>
 /// Message number OnDialEvent requires in its first argument. Calls with any other number are
 /// ignored.
 /// </summary>
 internal const int RasDialEventMessage = 52429;

 /// <summary>
 /// Native handles, all starting at zero. On failure, OnDialEvent hangs up _hangUpHandle and then
 /// zeroes it.
 /// </summary>
 private nint _connectionHandle = IntPtr.Zero;
 private nint _hangUpHandle = IntPtr.Zero;
 private nint _dialHandle = IntPtr.Zero;

 /// <summary>
 /// These flags start false. _allowEntryOverride and _overrideEntrySetting are exposed as named
 /// settings in HandleRequestAsync.
 /// </summary>
 private bool _pendingDial = false;
 private bool _allowEntryOverride = false;
 private bool _overrideEntrySetting = false;
 /// <summary>
 /// Starts true. OnDialEvent sets it again when the dial reaches a connected or disconnected state,
 /// or when the dial fails.
 /// </summary>
 private bool _dialFinished = true;
 private bool _useRemoteDefaultGateway = true;
 /// <summary>
 /// Properties of the current phonebook entry. While it is null, the entry-level getters return
 /// empty and the setters do nothing.
 /// </summary>
 private RASENTRY _entry;
 /// <summary>
 /// When nonzero, GetCreateEntryOptions returns this value as it is instead of computing flags.
 /// </summary>
 private int _createEntryOptions = 0;

 /// <summary>
 /// Sink for every Raise method. It stays null when the constructor's first argument is not an
 /// IModemEvents, which makes each Raise call silent.
 /// </summary>
 private IModemEvents _events;
 private bool _outputDebug;

#region Events

 /// <summary>
 /// Reset sets this to OnDialEvent only when it is empty, so repeated resets keep a single handler.
 /// </summary>
 private event RasDialFunc _dialCallback;
#endregion Events

 /// <summary>
 /// The object argument goes to the base constructor. Reset runs last and throws if the platform
 /// check fails, so construction fails where dialing is unavailable.
 /// </summary>
 internal NetDialer(object e, object o) : base(o) {
   if(e is IModemEvents) {
     _events = (IModemEvents)e;
   }
   Reset();
 }

 /// <summary>
 /// Reads or writes one option bit. On the _Wth() path it returns "True" only when every bit of o
 /// is set. Otherwise _Y2G() decides whether the bits are ORed in or masked out, and the result is
 /// empty. Example: after Reset _dialOptions is 1; setting PausedStates gives 1 | 2 = 3, and
 /// clearing it gives 3 &amp; ~2 = 1.
 /// </summary>
 private string ToggleDialOption(CredentialRequest e, uint o) {
   string result = "";
   if(e._Wth()) {
     result += ((_dialOptions & o) == o).ToString();
   }
   else if(e._Y2G()) {
     _dialOptions |= o;
   }
   else {
     _dialOptions &= ~o;
   }

   return result;
 }

 /// <summary>
 /// Dispatches a named setting: _Qxb picks the name and _Wth() selects reading. Each read returns
 /// the value as text, while each write stores the request's value and falls through to the empty
 /// result.
 /// </summary>
 protected internal override async Task<string> HandleRequestAsync(CredentialRequest e) {

    if(e._Qxb("InteractiveDial")) {
      if(e._Wth()) {
        return _interactiveDial.ToString() ?? "";
      } else {
        _interactiveDial = (bool)e._Y2G();
      }
    }
    else if(e._Qxb("VPNType")) {
      if(e._Wth()) {
        // Reads and writes go through GetVpnType and SetVpnType, so out-of-range values written
        // here are clamped to ModeIdle.
        return GetVpnType().ToString() ?? "";
      } else {
        SetVpnType((int)e._2mE());
      }
    }
    else if(e._Qxb("AllowEntryOverride")) {
      if(e._Wth()) {
        return _allowEntryOverride.ToString() ?? "";
      } else {
        _allowEntryOverride = (bool)e._Y2G();
      }
    }
    else if(e._Qxb("UseCountryAndAreaCodes")) {
      // This flag lives in bit 0x0001 of _entry.dwfOptions. Without an entry, a read reports false
      // and a write is dropped.
      if(_entry == null) {
        return false.ToString() ?? "";
      } else if(e._Wth()) {
        return ((_entry.dwfOptions & 0x0001) != 0).ToString() ?? "";
      } else {
        if((bool)e._Y2G()) {
          _entry.dwfOptions |= 0x0001;
        } else {
          _entry.dwfOptions &= ~0x0001;
        }
      }
    }
    else if(e._Qxb("CountryCode")) {
      // The country code is kept in _entry, so with no entry a read returns empty and a write is
      // dropped.
      if(_entry == null) {
        return "";
      } else if(e._Wth()) {
        return _entry.dwCountryCode.ToString() ?? "";
      } else {
        _entry.dwCountryCode = (int)e._2mE();
      }
    }
    else if(e._Qxb("AreaCode")) {
      if(_entry == null) {
        return "";
      } else if(e._Wth()) {
        // The area code is stored and returned as a string, unlike the numeric country code.
        return _entry.dwAreaCode;
      } else {
        _entry.dwAreaCode = e._RIe();
      }
    }
    else if(e._Qxb("OverrideEntrySetting")) {
      if(e._Wth()) {
        return _overrideEntrySetting.ToString() ?? "";
      } else {
        _overrideEntrySetting = (bool)e._Y2G();
      }
    }
    else if(e._Qxb("UseRemoteDefaultGateway")) {
      if(e._Wth()) {
        return _useRemoteDefaultGateway.ToString() ?? "";
      } else {
        _useRemoteDefaultGateway = (bool)e._Y2G();
      }
    }
    else if(e._Qxb("UsePrefixSuffix")) {
      // Each dial option name below maps to one bit and shares ToggleDialOption's read, set and
      // clear rule.
      return ToggleDialOption(e, OptionUsePrefixSuffix);
    }
    else if(e._Qxb("PausedStates")) {
      return ToggleDialOption(e, OptionPausedStates);
    }
    else if(e._Qxb("IgnoreModemSpeaker")) {
      return ToggleDialOption(e, OptionIgnoreModemSpeaker);
    }
    else if(e._Qxb("SetModemSpeaker")) {
      return ToggleDialOption(e, OptionSetModemSpeaker);
    }
    else if(e._Qxb("IgnoreSoftwareCompression")) {
      return ToggleDialOption(e, OptionIgnoreSoftwareCompression);
    }
    else if(e._Qxb("SetSoftwareCompression")) {
      return ToggleDialOption(e, OptionSetSoftwareCompression);
    }
    else if(e._Qxb("PauseOnScript")) {
      return ToggleDialOption(e, OptionPauseOnScript);
    }
    else if(e._Qxb("UseCustomScripting")) {
      return ToggleDialOption(e, OptionUseCustomScripting);
    }
    else if(e._Qxb("Reset")) {
      // A Reset request leaves alone the values Reset does not touch, such as AllowEntryOverride,
      // VPNType and OutputDebug.
      Reset();
    }
    else if(e._Qxb("OutputDebug")) {
      if(e._Wth()) {
        // Read as the literal strings True or False, the same text bool.ToString gives.
        return _outputDebug ? "True" : "False";
      } else {
        _outputDebug = (bool)e._Y2G();
      }
    }
    else if(e._Qxb("CreateEntryOptions")) {
      // Reading returns computed flags when no explicit value is stored. Writing zero switches
      // back to that computed behavior.
      if(e._Wth()) {
        return GetCreateEntryOptions().ToString() ?? "";
      } else {
        _createEntryOptions = (int)e._2mE();
      }
    }
    else if(e._Qxb("DeviceInfo")) {
      if(e._Wth()) {
        // The stored bytes are converted for output through ByteArrayUtil with argument 8. Writing
        // runs the other pair of helpers on the request's string.
        return (_deviceInfo == null) ? "" : ByteArrayUtil._XbA(ByteArrayUtil._bxA(8, _deviceInfo));
      } else {
        _deviceInfo = ByteArrayUtil._Xed(8, (byte[])ByteArrayUtil._VQG(e._RIe()));
      }
    }
    else {
      // Only unknown names reach the base class; every name matched above returns from this
      // method.
      return await base.HandleRequestAsync(e);
    }

    return "";
 }

 internal int GetConnectionState() {
   return _connectionState;
 }

 /// <summary>
 /// Single funnel to ExecuteStepAsync. Every public operation in this class passes through here
 /// with one of the Step constants.
 /// </summary>
 internal async Task RunStepAsync(int e) {
   await ExecuteStepAsync((int)e);
 }

 internal string GetUserName() {
   return _userName;
 }

 /// <summary>
 /// Null becomes an empty string, so this and the matching string setters never store null.
 /// </summary>
 internal void SetUserName(string e) {
   _userName = (e != null ? e : "");
 }

 internal string GetPassword() {
   return _password;
 }

 internal void SetPassword(string e) {
   _password = (e != null ? e : "");
 }

 /// <summary>
 /// Device name and type live in _entry, so they change whenever Reset or SetPhonebookEntry
 /// replaces the entry.
 /// </summary>
 internal string GetDeviceName() {
   if(_entry == null) {
     return "";
   }
   return _entry.szDeviceName;
 }

 internal void SetDeviceName(string e) {
   if(_entry == null) {
     return;
   }
   _entry.szDeviceName = e;
 }

 internal string GetDeviceType() {
   if(_entry == null) {
     return "";
   }
   return _entry.szDeviceType;
 }

 /// <summary>
 /// dwType becomes EntryTypeVpn only for the exact lowercase string vpn, and only on an OS whose
 /// major version is at least 5. Any other value leaves dwType as it was.
 /// </summary>
 internal void SetDeviceType(string e) {
   if(_entry != null) {
     _entry.szDeviceType = e;

     if(e == "vpn" && System.Environment.OSVersion.Version.Major >= 5) {
       _entry.dwType = EntryTypeVpn;
     }
   }
 }

 /// <summary>
 /// Addresses are kept in the entry as packed integers. FormatAddress turns zero into an empty
 /// string, so an unset address reads as empty.
 /// </summary>
 internal string GetDnsAddress() {
   if(_entry == null) {
     return "";
   }
   return (string)FormatAddress(_entry.ipaddrDns);
 }

 internal void SetDnsAddress(string e) {
   if(_entry == null) {
     return;
   }
   // ParseAddress throws on a non-numeric or over-255 part, and in that case the entry's address
   // stays unchanged.
   _entry.ipaddrDns = ParseAddress(e);
 }

 internal string GetIpAddress() {
   if(_entry == null) {
     return "";
   }
   return (string)FormatAddress(_entry.ipaddr);
 }

 internal void SetIpAddress(string e) {
   if(_entry == null) {
     return;
   }
   _entry.ipaddr = ParseAddress(e);
 }

 internal string GetLocalPhoneNumber() {
   if(_entry == null) {
     return "";
   }
   return _entry.szLocalPhoneNumber;
 }

 internal void SetLocalPhoneNumber(string e) {
   if(_entry == null) {
     return;
   }
   _entry.szLocalPhoneNumber = e;
 }

 internal string GetWinsAddress() {
   if(_entry == null) {
     return "";
   }
   return (string)FormatAddress(_entry.ipaddrWins);
 }

 internal void SetWinsAddress(string e) {
   if(_entry == null) {
     return;
   }
   _entry.ipaddrWins = ParseAddress(e);
 }

 internal object GetConnectionHandle() {
   return _connectionHandle;
 }

 internal void SetConnectionHandle(object e) {
   // Unboxes the argument, so anything other than a boxed nint throws InvalidCastException.
   _connectionHandle = (nint)e;
 }

 /// <summary>
 /// True only for state 0, the value Reset stores.
 /// </summary>
 internal bool IsDisconnected() {
   return (_connectionState == 0);
 }

 internal string GetDomain() {
   return _domain;
 }

 internal void SetDomain(string e) {
   _domain = (e != null ? e : "");
 }

 internal string GetPhonebookPath() {
   return _phonebookPath;
 }

 internal void SetPhonebookPath(string e) {
   _phonebookPath = (e != null ? e : "");
 }

 internal int GetVpnType() {
   return _vpnType;
 }

 /// <summary>
 /// Translates the stored type: 1 stays 1, 2 becomes 3, 3 becomes 5, and 0 or 4 become 0.
 /// </summary>
 internal int MapVpnType() {
   switch(_vpnType) {
     case ModeDialing:
       return 1;
     case ModeListening:
       return 3;
     case ModeConnected:
       return 5;
   }
   return 0;
 }

 /// <summary>
 /// Values outside 0 through 4 are replaced by ModeIdle. For example, SetVpnType(7) stores 0, while
 /// 4 is kept.
 /// </summary>
 internal void SetVpnType(int e) {
   _vpnType = e;
   if(e < 0 || e > 4) {
	  _vpnType = (int)ModeIdle;
   }
 }

 internal string GetPhonebookEntry() {
   return _phonebookEntry;
 }

 internal void SetPhonebookEntry(string e) {
   // Names longer than 255 characters are cut to their first 255. Null becomes empty and takes the
   // autodial branch below.
   _phonebookEntry = e != null ? e.Substring(0, Math.Min(255, e.Length)) : "";

   DebugLog("SetPhonebookEntry:{0}", _phonebookEntry);

   // An empty name makes the method ask the autodial store for an entry name, adopt it, and load
   // that entry's properties with no phonebook path. If the first properties call reports a
   // too-small buffer, one retry follows, using the size that call wrote back.
   if(_phonebookEntry.Length == 0) {
     DebugLog("value.Length = 0");
     _entry = new RASENTRY();
     int entrySize = _entry.dwSize;

     RASAUTODIALENTRY ae = new RASAUTODIALENTRY();
     int autodialSize = ae.dwSize;
     int addressCount = 0;
     int result = Ras.RasGetAutodialAddress(null, 0, (IntPtr)ae, ref autodialSize, out addressCount);
     _phonebookEntry = ae.szEntry;


     result = Ras.RasGetEntryProperties(null, _phonebookEntry, (IntPtr)_entry, ref entrySize, 0, 0);

     if(result == Ras.ERROR_BUFFER_TOO_SMALL) {
       result = Ras.RasGetEntryProperties(null, _phonebookEntry, (IntPtr)_entry, ref entrySize, 0, 0);
     }
   }
   else {
     // A named entry is first read into a throwaway RASENTRY to learn its size. Only on success or
     // a too-small buffer is _entry replaced and filled, with one retry; any other result keeps
     // the previous _entry.
     RASENTRY probe = new RASENTRY();
     int size = probe.dwSize;
     int ret = Ras.RasGetEntryProperties(PhonebookPathOrNull(), _phonebookEntry, (IntPtr)probe, ref size, 0, 0);
     DebugLog("GetEP={0} size:{1}", ret, size);

     if(ret == Ras.ERROR_BUFFER_TOO_SMALL || ret == Ras.ERROR_SUCCESS) {
       _entry = new RASENTRY();
       ret = Ras.RasGetEntryProperties(PhonebookPathOrNull(), _phonebookEntry, (IntPtr)_entry, ref size, 0, 0);
       DebugLog("1GetEP={0} size:{1}", ret, size);
       if(ret == Ras.ERROR_BUFFER_TOO_SMALL) {
         ret = Ras.RasGetEntryProperties(PhonebookPathOrNull(), _phonebookEntry, (IntPtr)_entry, ref size, 0, 0);
         DebugLog("2GetEP={0} size:{1}", ret, size);
       }
     }
   }
 }

 internal string GetPrefix() {
   return _prefix;
 }

 internal void SetPrefix(string e) {
   _prefix = (e != null ? e : "");
 }

 internal bool IsSupported() {
   return true;
 }

 internal string GetSuffix() {
   return _suffix;
 }

 internal void SetSuffix(string e) {
   _suffix = (e != null ? e : "");
 }

 /// <summary>
 /// Initialization and the public operations below differ only in the step number they pass.
 /// </summary>
 internal override async Task InitializeAsync() {
   await RunStepAsync(StepInitialize);
 }

 public async Task DialAsync() {
   await RunStepAsync(StepDial);
 }

 public async Task HangUpAsync() {
   await RunStepAsync(StepHangUp);
 }

 public async Task DisconnectAsync() {
   await RunStepAsync(StepDisconnect);
 }

 public async Task CloseAsync() {
   await RunStepAsync(StepClose);
 }

 public async Task ReloadAsync() {
   await RunStepAsync(StepReload);
 }

 public async Task ApplyDefaultsAsync() {
   await RunStepAsync(StepApplyDefaults);
 }

 public async Task ValidateAsync() {
   await RunStepAsync(StepValidate);
 }

 /// <summary>
 /// Forces interactive mode for this dial only. The finally block restores the earlier setting even
 /// when the dial step throws.
 /// </summary>
 public async Task DialInteractiveAsync() {
   bool b = _interactiveDial;
   try {
     _interactiveDial = true;

     await RunStepAsync(StepDial);
   }
   finally {
     _interactiveDial = b;
   }
 }

 /// <summary>
 /// Runs Reset synchronously, and any exception from Reset is carried by the returned task.
 /// </summary>
 internal async Task ReinitializeAsync() {
   Reset();
 }

 /// <summary>
 /// Checks platform support first, so a failing check throws before any field changes. It then
 /// clears the connection state, credentials and phonebook strings, keeps only
 /// OptionUsePrefixSuffix in _dialOptions and installs a fresh RASENTRY. The handles and flags such
 /// as _allowEntryOverride, _useRemoteDefaultGateway, _vpnType, _createEntryOptions and
 /// _outputDebug are not touched.
 /// </summary>
 private void Reset() {
   if(!ByteArrays._kSf()) {
     throw new Exception("The Netdial component is not available on this operating system.");
   }

   _connectionState = 0;
   _userName = "";
   _password = "";
   _domain = "";
   _phonebookPath = "";
   _phonebookEntry = "";
   _prefix = "";
   _suffix = "";
   _dialOptions = OptionUsePrefixSuffix;
   _interactiveDial = false;

   _entry = new RASENTRY();

   if(_dialCallback == null) {
     _dialCallback = OnDialEvent;
   }
 }

// RasDialFunc callback that reports the dial progress and errors.
internal void OnDialEvent(int e, int o, int error) {
  // Holding _L7C makes the status event, the error hand-off and the hang-up run one callback at a
  // time against other holders of that lock.
  lock(_L7C) {
    if(e == RasDialEventMessage) {
      string stateText = DescribeState((RASCONNSTATE)o);
      string errorText = DescribeError((int)error);

      // Every callback with the right message raises a status event first, including callbacks
      // that go on to fail.
      RaiseStatus((int)o, (int)error, (string)stateText, (string)errorText);

      bool failed = false;

      // Only states above RASCS_WaitForCallback are classified. The Interactive through
      // PasswordExpired range counts as failure, Connected through Disconnected marks the dial
      // finished, and values in (RasErrorBase, RasErrorEnd] count as failure.
      if(o > (int)RASCONNSTATE.RASCS_WaitForCallback) {
        if(o >= (int)RASCONNSTATE.RASCS_Interactive && o <= (int)RASCONNSTATE.RASCS_PasswordExpired) {
          failed = true;
        }
        else if(o >= (int)RASCONNSTATE.RASCS_Connected && o <= (int)RASCONNSTATE.RASCS_Disconnected) {
          _dialFinished = true;
        }
        else if(o > RasErrorBase && o <= RasErrorEnd) {
          failed = true;
        }
      }

      // A nonzero error fails the dial whatever the state. Example: error 691 with a state outside
      // the failing ranges formats the message with 691 and the DescribeError(691) text. A failing
      // state from 601 to 801 instead formats the message with the state number and its
      // DescribeState text.
      if(failed || error != 0) {
        string message = "Error dialing phonebook entry ({0}): {1}";

        if(o > RasErrorBase && o <= RasErrorEnd) {
          message = string.Format(message, o, stateText);
        }
        else {
          message = string.Format(message, error, errorText);
        }

        // The error goes to _U2e before the hang-up. The handle is then zeroed, and _dialFinished
        // is set so the attempt counts as over.
        _U2e(new HandshakeException(ErrorCodeDial, message));
        Ras.RasHangUp(_hangUpHandle);
        _hangUpHandle = IntPtr.Zero;
        _dialFinished = true;
      }
    }
  }
}

 /// <summary>
 /// A phonebook path is used only on Win32NT and only when it is not empty; otherwise null is
 /// passed to the RAS calls in its place.
 /// </summary>
 private string PhonebookPathOrNull() {
   if(Environment.OSVersion.Platform == PlatformID.Win32NT && _phonebookPath.Length > 0) {
     return _phonebookPath;
   }

   return null;
 }

 /// <summary>
 /// States without a case get the generic text.
 /// </summary>
 private string DescribeState(RASCONNSTATE e) {
   switch(e) {
     case RASCONNSTATE.RASCS_OpenPort: return "open port";
     case RASCONNSTATE.RASCS_PortOpened: return "port opened";
     case RASCONNSTATE.RASCS_ConnectDevice: return "connect device";
     case RASCONNSTATE.RASCS_DeviceConnected: return "device connected";
     case RASCONNSTATE.RASCS_AllDevicesConnected: return "all devices connected";
     case RASCONNSTATE.RASCS_Authenticate: return "authenticate";
     case RASCONNSTATE.RASCS_AuthNotify: return "authenticate: notify";
     case RASCONNSTATE.RASCS_AuthRetry: return "authentication: retry";
     case RASCONNSTATE.RASCS_AuthCallback: return "authentication: callback";
     case RASCONNSTATE.RASCS_AuthChangePassword: return "authentication: change password";
     case RASCONNSTATE.RASCS_AuthProject: return "authentication: project";
     case RASCONNSTATE.RASCS_AuthLinkSpeed: return "authentication: link speed";
     case RASCONNSTATE.RASCS_AuthAck: return "authentication: acknowledge";
     case RASCONNSTATE.RASCS_ReAuthenticate: return "reauthentication";
     case RASCONNSTATE.RASCS_Authenticated: return "authenticated";
     case RASCONNSTATE.RASCS_PrepareForCallback: return "prepare for callback";
     case RASCONNSTATE.RASCS_WaitForModemReset: return "wait for modem reset";
     case RASCONNSTATE.RASCS_WaitForCallback: return "wait for modem callback";
     case RASCONNSTATE.RASCS_Projected: return "projected";
     case RASCONNSTATE.RASCS_StartAuthentication: return "start authentication";
     case RASCONNSTATE.RASCS_CallbackComplete: return "callback complete";
     case RASCONNSTATE.RASCS_LogonNetwork: return "logon network";
     case RASCONNSTATE.RASCS_Interactive: return "interactive";
     case RASCONNSTATE.RASCS_RetryAuthentication: return "retry authentication";
     case RASCONNSTATE.RASCS_CallbackSetByCaller: return "callback set by Caller";
     case RASCONNSTATE.RASCS_PasswordExpired: return "password expired";
     case RASCONNSTATE.RASCS_Connected: return "connected";
     case RASCONNSTATE.RASCS_Disconnected: return "disconnected";
   }
   return "no description available";
 }

 /// <summary>
 /// Splits the packed int into its four bytes in machine order and prints them dotted, and all-zero
 /// bytes give an empty string. On a little-endian machine, 16777226 has the bytes 10, 0, 0, 1 and
 /// prints as 10.0.0.1.
 /// </summary>
 private string FormatAddress(int e) {
    byte[] x = BitConverter.GetBytes(e);

    if(x[0] == 0 && x[1] == 0 && x[2] == 0 && x[3] == 0) {
      return "";
    }
    return string.Format("{0}.{1}.{2}.{3}", x[0], x[1], x[2], x[3]);
 }

 /// <summary>
 /// Uses the same byte order as FormatAddress, so the two round-trip. Input without exactly four
 /// dot-separated parts yields 0, which FormatAddress shows as empty. Each part must parse as a
 /// byte, so 256 or a letter throws.
 /// </summary>
 private int ParseAddress(string e) {
    string[] o = e.Split(new char[] { '.' });

    byte[] x = new byte[4];
    if(o.Length != 4) {
      return BitConverter.ToInt32(x, 0);
    }

    x[0] = Byte.Parse(o[0]);
    x[1] = Byte.Parse(o[1]);
    x[2] = Byte.Parse(o[2]);
    x[3] = Byte.Parse(o[3]);

    return BitConverter.ToInt32(x, 0);
 }

 /// <summary>
 /// Builds entry flags when no explicit value is stored, and EntrySoftwareCompression is added in
 /// every computed result. Example: remote default gateway on, a DNS address set, no IP address and
 /// a non-VPN entry give 16 | 512 | 4 = 532.
 /// </summary>
 private int GetCreateEntryOptions() {
   if(_createEntryOptions != 0) {
     return _createEntryOptions;
   }

   int options = 0;

   if(_useRemoteDefaultGateway) {
     options |= EntryRemoteDefaultGateway;
   }

     options |= EntrySoftwareCompression;

   if(GetDnsAddress().Length > 0) {
     options |= EntrySpecificNameServers;
   }

   if(GetIpAddress().Length > 0) {
     options |= EntrySpecificIpAddress;
   }

   if(_entry.dwType == EntryTypeVpn) {
     options |= EntryRequireDataEncryption;
   }

   return options;
 }

 /// <summary>
 /// Maps 0 and codes from 600 through 955, with gaps, to fixed text. The switch works on the
 /// unsigned value, so a negative code such as -1 becomes 4294967295, matches no case and reaches
 /// the system formatter.
 /// </summary>
 public static string DescribeError(int e) {
   switch((uint)e) {
     case 0: return "Success.";
     case 600: return "An operation is pending.";
     case 601: return "The port handle is invalid.";
     case 602: return "The port is already open.";
     case 603: return "Caller's buffer is too small.";
     case 604: return "Wrong information specified.";
     case 605: return "Cannot set port information.";
     case 606: return "The port is not connected.";
     case 607: return "The event is invalid.";
     case 608: return "The device does not exist.";
     case 609: return "The device type does not exist.";
     case 610: return "The buffer is invalid.";
     case 611: return "The route is not available.";
     case 612: return "The route is not allocated.";
     case 613: return "Invalid compression specified.";
     case 614: return "Out of buffers.";
     case 615: return "The port was not found.";
     case 616: return "An asynchronous request is pending.";
     case 617: return "The port or device is already disconnecting.";
     case 618: return "The port is not open.";
     case 619: return "The port is disconnected.";
     case 620: return "There are no endpoints.";
     case 621: return "Cannot open the phone book file.";
     case 622: return "Cannot load the phone book file.";
     case 623: return "Cannot find the phone book entry.";
     case 624: return "Cannot write the phone book file.";
     case 625: return "Invalid information found in the phone book.";
     case 626: return "Cannot load a string.";
     case 627: return "Cannot find key.";
     case 628: return "The port was disconnected.";
     case 629: return "The port was disconnected by the remote machine.";
     case 630: return "The port was disconnected due to hardware failure.";
     case 631: return "The port was disconnected by the user.";
     case 632: return "The structure size is incorrect.";
     case 633: return "The port is already in use or is not configured for Remote Access dialout.";
     case 634: return "Cannot register your computer on the remote network.";
     case 635: return "Unknown error.";
     case 636: return "The wrong device is attached to the port.";
     case 637: return "The string could not be converted.";
     case 638: return "The request has timed out.";
     case 639: return "No asynchronous net available.";
     case 640: return "A NetBIOS error has occurred.";
     case 641: return "The server cannot allocate NetBIOS resources needed to support the client.";
     case 642: return "One of your NetBIOS names is already registered on the remote network.";
     case 643: return "A network adapter at the server failed.";
     case 644: return "You will not receive network message popups.";
     case 645: return "Internal authentication error.";
     case 646: return "The account is not permitted to log on at this time of day.";
     case 647: return "The account is disabled.";
     case 648: return "The password has expired.";
     case 649: return "The account does not have Remote Access permission.";
     case 650: return "The Remote Access server is not responding.";
     case 651: return "Your modem (or other connecting device) has reported an error.";
     case 652: return "Unrecognized response from the device.";
     case 653: return "A macro required by the device was not found in the device .INF file section.";
     case 654: return "A command or response in the device .INF file section refers to an undefined macro";
     case 655: return "The <message> macro was not found in the device .INF file section.";
     case 656: return "The <defaultoff> macro in the device .INF file section contains an undefined macro";
     case 657: return "The device .INF file could not be opened.";
     case 658: return "The device name in the device .INF or media .INI file is too long.";
     case 659: return "The media .INI file refers to an unknown device name.";
     case 660: return "The device .INF file contains no responses for the command.";
     case 661: return "The device .INF file is missing a command.";
     case 662: return "Attempted to set a macro not listed in device .INF file section.";
     case 663: return "The media .INI file refers to an unknown device type.";
     case 664: return "Cannot allocate memory.";
     case 665: return "The port is not configured for Remote Access.";
     case 666: return "Your modem (or other connecting device) is not functioning.";
     case 667: return "Cannot read the media .INI file.";
     case 668: return "The connection dropped.";
     case 669: return "The usage parameter in the media .INI file is invalid.";
     case 670: return "Cannot read the section name from the media .INI file.";
     case 671: return "Cannot read the device type from the media .INI file.";
     case 672: return "Cannot read the device name from the media .INI file.";
     case 673: return "Cannot read the usage from the media .INI file.";
     case 674: return "Cannot read the maximum connection BPS rate from the media .INI file.";
     case 675: return "Cannot read the maximum carrier BPS rate from the media .INI file.";
     case 676: return "The line is busy.";
     case 677: return "A person answered instead of a modem.";
     case 678: return "There is no answer.";
     case 679: return "Cannot detect carrier.";
     case 680: return "There is no dial tone.";
     case 681: return "General error reported by device.";
     case 682: return "ERROR WRITING SECTIONNAME";
     case 683: return "ERROR WRITING DEVICETYPE";
     case 684: return "ERROR WRITING DEVICENAME";
     case 685: return "ERROR WRITING MAXCONNECTBPS";
     case 686: return "ERROR WRITING MAXCARRIERBPS";
     case 687: return "ERROR WRITING USAGE";
     case 688: return "ERROR WRITING DEFAULTOFF";
     case 689: return "ERROR READING DEFAULTOFF";
     case 690: return "ERROR EMPTY INI FILE";
     case 691: return "Access denied because username and/or password is invalid on the domain.";
     case 692: return "Hardware failure in port or attached device.";
     case 693: return "ERROR NOT BINARY MACRO";
     case 694: return "ERROR DCB NOT FOUND";
     case 695: return "ERROR STATE MACHINES NOT STARTED";
     case 696: return "ERROR STATE MACHINES ALREADY STARTED";
     case 697: return "ERROR PARTIAL RESPONSE LOOPING";
     case 698: return "A response keyname in the device .INF file is not in the expected format.";
     case 699: return "The device response caused buffer overflow.";
     case 700: return "The expanded command in the device .INF file is too long.";
     case 701: return "The device moved to a BPS rate not supported by the COM driver.";
     case 702: return "Device response received when none expected.";
     case 703: return "ERROR INTERACTIVE MODE";
     case 704: return "ERROR BAD CALLBACK NUMBER";
     case 705: return "ERROR INVALID AUTH STATE";
     case 706: return "ERROR WRITING INITBPS";
     case 707: return "X.25 diagnostic indication.";
     case 708: return "The account has expired.";
     case 709: return "Error changing password on domain.";
     case 710: return "Serial overrun errors were detected while communicating with your modem.";
     case 711: return "RasMan initialization failure. Check the event log.";
     case 712: return "Biplex port is initializing. Wait a few seconds and redial.";
     case 713: return "No active ISDN lines are available.";
     case 714: return "Not enough ISDN channels are available to make the call.";
     case 715: return "Too many errors occurred because of poor phone line quality.";
     case 716: return "The Remote Access IP configuration is unusable.";
     case 717: return "No IP addresses are available in the static pool of Remote Access IP addresses.";
     case 718: return "PPP timeout.";
     case 719: return "PPP terminated by remote machine.";
     case 720: return "No PPP control protocols configured.";
     case 721: return "Remote PPP peer is not responding.";
     case 722: return "The PPP packet is invalid.";
     case 723: return "The phone number, including prefix and suffix, is too long.";
     case 724: return "The IPX protocol cannot dial-out on the port because the computer is an IPX router.";
     case 725: return "The IPX protocol cannot dial-in on the port because the IPX router is not installed.";
     case 726: return "The IPX protocol cannot be used for dial-out on more than one port at a time.";
     case 727: return "Cannot access TCPCFG.DLL.";
     case 728: return "Cannot find an IP adapter bound to Remote Access.";
     case 729: return "SLIP cannot be used unless the IP protocol is installed.";
     case 730: return "Computer registration is not complete.";
     case 731: return "The protocol is not configured.";
     case 732: return "The PPP negotiation is not converging.";
     case 733: return "The PPP control protocol for this network protocol is not available on the server.";
     case 734: return "The PPP link control protocol terminated..";
     case 735: return "The requested address was rejected by the server..";
     case 736: return "The remote computer terminated the control protocol.";
     case 737: return "Loopback detected..";
     case 738: return "The server did not assign an address.";
     case 739: return "The remote server cannot use the Windows NT encrypted password.";
     case 740: return "The TAPI devices configured for Remote Access failed to initialize or were not installed correctly.";
     case 741: return "The local computer does not support encryption.";
     case 742: return "The remote server does not support encryption.";
     case 743: return "The remote server requires encryption.";
     case 744: return "Cannot use the IPX net number assigned by the remote server. Check the event log.";
     case 745: return "ERROR_INVALID_SMM";
     case 746: return "ERROR_SMM_UNINITIALIZED";
     case 747: return "ERROR_NO_MAC_FOR_PORT";
     case 748: return "ERROR_SMM_TIMEOUT";
     case 749: return "ERROR_BAD_PHONE_NUMBER";
     case 750: return "ERROR_WRONG_MODULE";
     case 751: return "The callback number contains an invalid character. Only the following 18 characters are allowed: 0 to 9, T, P, W, (, ), -, @, and space";
     case 752: return "A syntax error was encountered while processing a script.";
     case 753: return "The connection could not be disconnected because it was created by the multi-protocol router.";
     case 754: return "The system could not find the multi-link bundle.";
     case 755: return "The system cannot perform automated dial because this connection has a custom dialer specified.";
     case 756: return "This connection is already being dialed.";
     case 757: return "Remote Access Services could not be started automatically. Additional information is provided in the event log.";
     case 758: return "Internet Connection Sharing is already enabled on the connection.";
     case 759: return "An error occurred while the existing Internet Connection Sharing settings were being changed.";
     case 760: return "An error occurred while routing capabilities were being enabled.";
     case 761: return "An error occurred while Internet Connection Sharing was being enabled for the connection.";
     case 762: return "An error occurred while the local network was being configured for sharing.";
     case 763: return "Internet Connection Sharing cannot be enabled. There is more than one LAN connection other than the connection to be shared.";
     case 764: return "No smart card reader is installed.";
     case 765: return "Internet Connection Sharing cannot be enabled. A LAN connection is already configured with the IP address that is required for automatic IP addressing.";
     case 766: return "A certificate could not be found. Connections that use the L2TP protocol over IPSec require the installation of a machine certificate, also known as a computer certificate.";
     case 767: return "Internet Connection Sharing cannot be enabled. The LAN connection selected as the private network has more than one IP address configured. Please reconfigure the LAN connection with a single IP address before enabling Internet Connection Sharing.";
     case 768: return "The connection attempt failed because of failure to encrypt data.";
     case 769: return "The specified destination is not reachable.";
     case 770: return "The remote computer rejected the connection attempt.";
     case 771: return "The connection attempt failed because the network is busy.";
     case 772: return "The remote computer's network hardware is incompatible with the type of call requested.";
     case 773: return "The connection attempt failed because the destination number has changed.";
     case 774: return "The connection attempt failed because of a temporary failure. Try connecting again.";
     case 775: return "The call was blocked by the remote computer.";
     case 776: return "The call could not be connected because the remote computer has invoked the Do Not Disturb feature.";
     case 777: return "The connection attempt failed because the modem (or other connecting device on the remote computer is out of order.";
     case 778: return "It was not possible to verify the identity of the server.";
     case 779: return "To dial out using this connection you must use a smart card.";
     case 780: return "An attempted function is not valid for this connection.";
     case 781: return "The connection requires a certificate, and no valid certificate was found. For further assistance, click More Info or search Help and Support Center for this error number.";
     case 782: return "Internet Connection Sharing (ICS and Internet Connection Firewall (ICF cannot be enabled because Routing and Remote Access has been enabled on this computer. To enable ICS or ICF, first disable Routing and Remote Access. For more information about Routing and Remote Access, ICS, or ICF, see Help and Support.";
     case 783: return "Internet Connection Sharing cannot be enabled. The LAN connection selected as the private network is either not present, or is disconnected from the network. Please ensure that the LAN adapter is connected before enabling Internet Connection Sharing.";
     case 784: return "You cannot dial using this connection at logon time, because it is configured to use a user name different than the one on the smart card. If you want to use it at logon time, you must configure it to use the user name on the smart card.";
     case 785: return "You cannot dial using this connection at logon time, because it is not configured to use a smart card. If you want to use it at logon time, you must edit the properties of this connection so that it uses a smart card.";
     case 786: return "The L2TP connection attempt failed because there is no valid machine certificate on your computer for security authentication.";
     case 787: return "The L2TP connection attempt failed because the security layer could not authenticate the remote computer.";
     case 788: return "The L2TP connection attempt failed because the security layer could not negotiate compatible parameters with the remote computer.";
     case 789: return "The L2TP connection attempt failed because the security layer encountered a processing error during initial negotiations with the remote computer.";
     case 790: return "The L2TP connection attempt failed because certificate validation on the remote computer failed.";
     case 791: return "The L2TP connection attempt failed because security policy for the connection was not found.";
     case 792: return "The L2TP connection attempt failed because security negotiation timed out.";
     case 793: return "The L2TP connection attempt failed because an error occurred while negotiating security.";
     case 794: return "The Framed Protocol RADIUS attribute for this user is not PPP.";
     case 795: return "The Tunnel Type RADIUS attribute for this user is not correct.";
     case 796: return "The Service Type RADIUS attribute for this user is neither Framed nor Callback Framed.";
     case 797: return "A connection to the remote computer could not be established because the modem was not found or was busy. For further assistance, click More Info or search Help and Support Center for this error number.";
     case 798: return "A certificate could not be found that can be used with this Extensible Authentication Protocol.";
     case 799: return "Internet Connection Sharing (ICS cannot be enabled due to an IP address conflict on the network. ICS requires the host be configured to use 192.168.0.1. Please ensure that no other client on the network is configured to use 192.168.0.1.";
     case 800: return "Unable to establish the VPN connection. The VPN server may be unreachable, or security parameters may not be configured properly for this connection.";
     case 801: return "This connection is configured to validate the identity of the access server, but Windows cannot verify the digital certificate sent by the server.";
     case 802: return "The card supplied was not recognized. Please check that the card is inserted correctly, and fits tightly.";
     case 803: return "The PEAP configuration stored in the session cookie does not match the current session configuration.";
     case 804: return "The PEAP identity stored in the session cookie does not match the current identity.";
     case 805: return "You cannot dial using this connection at logon time, because it is configured to use logged on user's credentials.";
     case 900: return "The router is not running.";
     case 901: return "The interface is already connected.";
     case 902: return "The specified protocol identifier is not known to the router.";
     case 903: return "The Demand-dial Interface Manager is not running.";
     case 904: return "An interface with this name is already registered with the router.";
     case 905: return "An interface with this name is not registered with the router.";
     case 906: return "The interface is not connected.";
     case 907: return "The specified protocol is stopping.";
     case 908: return "The interface is connected and hence cannot be deleted.";
     case 909: return "The interface credentials have not been set.";
     case 910: return "This interface is already in the process of connecting.";
     case 911: return "An update of routing information on this interface is already in progress.";
     case 912: return "The interface configuration in invalid. There is already another interface that is connected to the same interface on the remote router.";
     case 913: return "A Remote Access Client attempted to connect over a port that was reserved for Routers only.";
     case 914: return "A Demand Dial Router attempted to connect over a port that was reserved for Remote Access Clients only.";
     case 915: return "The client interface with this name already exists and is currently connected.";
     case 916: return "The interface is in a disabled state.";
     case 917: return "The authentication protocol was rejected by the remote peer.";
     case 918: return "There are no authentication protocols available for use.";
     case 919: return "The remote computer refused to be authenticated using the configured authentication protocol. The line has been disconnected.";
     case 920: return "The remote account does not have Remote Access permission.";
     case 921: return "The remote account has expired.";
     case 922: return "The remote account is disabled.";
     case 923: return "The remote account is not permitted to logon at this time of day.";
     case 924: return "Access was denied to the remote peer because username and/or password is invalid on the domain.";
     case 925: return "There are no routing enabled ports available for use by this demand dial interface.";
     case 926: return "The port has been disconnected due to inactivity.";
     case 927: return "The interface is not reachable at this time.";
     case 928: return "The Demand Dial service is in a paused state.";
     case 929: return "The interface has been disconnected by the administrator.";
     case 930: return "The authentication server did not respond to authentication requests in a timely fashion.";
     case 931: return "The maximum number of ports allowed for use in the multilinked connection has been reached.";
     case 932: return "The connection time limit for the user has been reached.";
     case 933: return "The maximum limit on the number of LAN interfaces supported has been reached.";
     case 934: return "The maximum limit on the number of Demand Dial interfaces supported has been reached.";
     case 935: return "The maximum limit on the number of Remote Access clients supported has been reached.";
     case 936: return "The port has been disconnected due to the BAP policy.";
     case 937: return "Because another connection of your type is in use, the incoming connection cannot accept your connection request.";
     case 938: return "No RADIUS servers were located on the network.";
     case 939: return "An invalid response was received from the RADIUS authentication server. Make sure that the case sensitive secret password for the RADIUS server is set correctly.";
     case 940: return "You do not have permission to connect at this time.";
     case 941: return "You do not have permission to connect using the current device type.";
     case 942: return "You do not have permission to connect using the selected authentication protocol.";
     case 943: return "BAP is required for this user.";
     case 944: return "The interface is not allowed to connect at this time.";
     case 945: return "The saved router configuration is incompatible with the current router.";
     case 946: return "RemoteAccess has detected older format user accounts that will not be migrated automatically. To migrate these manually, run XXXX.";
     case 948: return "The transport is already installed with the router.";
     case 949: return "Received invalid signature length in packet from RADIUS server.";
     case 950: return "Received invalid signature in packet from RADIUS server.";
     case 951: return "Did not receive signature along with EAPMessage from RADIUS server.";
     case 952: return "Received packet with invalid length or Id from RADIUS server.";
     case 953: return "Received packet with attribute with invalid length from RADIUS server.";
     case 954: return "Received invalid packet from RADIUS server.";
     case 955: return "Authenticator does not match in packet from RADIUS server.";
   }

   // Unrecognized error code
   return NSSystem.FormatMessage(e);
 }

 /// <summary>
 /// Each Raise method fires only when a sink is present and _44f is null; otherwise the event is
 /// dropped without error.
 /// </summary>
 public void RaiseConnectedEntry(object e, string o, string entryName, string deviceName, string deviceType) {
   if(_events != null && _44f == null) {
     _events.FireConnectedEntry(e, o, entryName, deviceName, deviceType);
   }
 }

 public void RaiseDevice(string e, string o) {
   if(_events != null && _44f == null) {
     _events.FireDevice(e, o);
   }
 }

 /// <summary>
 /// Overrides the base error report with the same guard as the other Raise methods.
 /// </summary>
 public override void RaiseError(int e, string o) {
   if(_events != null && _44f == null) {
     _events.FireError(e, o);
   }
 }

 public void RaisePhonebookEntry(string e) {
   if(_events != null && _44f == null) {
     _events.FirePhonebookEntry(e);
   }
 }

 /// <summary>
 /// Also carries DebugLog output, so debug lines arrive through FireStatus alongside dial progress.
 /// </summary>
 public void RaiseStatus(int e, int o, string stateText, string errorText) {
   if(_events != null && _44f == null) {
     _events.FireStatus(e, o, stateText, errorText);
   }
 }

 /// <summary>
 /// Does nothing unless OutputDebug is on. The text is formatted only when arguments are given, so
 /// a plain message keeps any braces literally. The result goes out as a status event with zero
 /// codes and the state text [Debug]. Example: ("GetEP={0} size:{1}", 0, 1000) becomes GetEP=0
 /// size:1000.
 /// </summary>
 private void DebugLog(string e, params object[] o) {
   if(!_outputDebug) {
     return;
   }

   string x = e;
   if(o != null && o.Length > 0) {
     x = string.Format(e, o);
   }

   RaiseStatus(0, 0, "[Debug]", x);
 }
}
}
