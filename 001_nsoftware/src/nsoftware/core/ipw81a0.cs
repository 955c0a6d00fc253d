/*
 * Wraps the Windows Remote Access Service (RAS) API to dial and hang up phonebook entries, create
 * and delete entries, and list entries, active connections and devices. Setters fill plain string
 * fields and a RASENTRY held in ras; the entry-name setter loads ras, and the create action writes
 * it back. Every operation passes a numeric action code to Perform. Perform clears base.t, runs
 * the RAS calls, and in its finally block turns a nonzero RAS return into an ipw81o stored in
 * base.t. Dial progress arrives through the pfnDial callback and a polling loop, and events reach
 * eventSink only while base.t is null.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

using nsoftware.Sys.Internal.Public;

namespace nsoftware.core {
    /// <summary>
    /// Holds the settings of one phonebook entry and at most one dial in progress. The action field
    /// keeps operations from overlapping. Dial, cancel and hang-up each poll connection status in
    /// loops that call d6 between passes.
    /// </summary>
    internal class ipw81a0 : ipw81dc {
     /*
      *  Private Variables
      */
     private int action;

     /// <summary>
     /// ResetState and the setters replace null with an empty string, and the dial and create code
     /// depends on that when it reads Length on these fields.
     /// </summary>
     private string callbackNumber;
     private string domain;
     private string password;
     private string dialCenterNumber;
     private string name;
     private string phoneNumber;
     private string username;
     /// <summary>
     /// The setter e(int) keeps this in 0..4, and ad() turns it into the VPN strategy written to a
     /// created entry.
     /// </summary>
     private int vpnType;

     /// <summary>
     /// Handle that the hang-up action closes. It is copied from connHandle when a dial's wait loop
     /// ends, or set from outside through a(object).
     /// </summary>
     private IntPtr hrasconn = IntPtr.Zero;
     /// <summary>
     /// Handle of the dial in progress. RasDial fills it; the callback handler and the cancel
     /// branch hang it up and zero it, and a zero value ends the dial wait loop.
     /// </summary>
     private IntPtr connHandle = IntPtr.Zero;
     /// <summary>
     /// Option bits for RASDIALEXTENSIONS, toggled by ExtFlagConfig. A RASDIALEXTENSIONS is passed
     /// to RasDial only when this is nonzero, and ResetState starts it at 0x1.
     /// </summary>
     private uint rasDialExtFlags;
     /// <summary>
     /// When true, dialing shows the system dial dialog through RasDialDlg instead of calling
     /// RasDial and polling.
     /// </summary>
     private bool interactive;
     /// <summary>
     /// Callback delegate handed to RasDial. ResetState builds it once, and after that only
     /// AddDialHandler and RemoveDialHandler change it.
     /// </summary>
     private RasDialFunc pfnDial;
     /// <summary>
     /// Set by the cancel branch so the dial wait loop stops, and cleared at the start of each
     /// dial.
     /// </summary>
     private bool userPressedCancel;
     /// <summary>
     /// Starts true, so no wait is pending. A dial sets it false. The connected state, the callback
     /// handler or a hang-up set it back to true, which ends the waiting.
     /// </summary>
     private bool connectionComplete = true;
     /// <summary>
     /// Lets the create action overwrite an existing entry instead of throwing ipw81o 302.
     /// </summary>
     private bool allowEntryOverride;
     /// <summary>
     /// When true and an entry name is set, each nonempty phone, callback, user, password and
     /// domain field replaces the value the phonebook entry supplied.
     /// </summary>
     private bool overrideEntrySettings;
     /// <summary>
     /// Adds the remote-default-gateway option to entries the create action writes. It starts true,
     /// and ResetState does not touch it.
     /// </summary>
     private bool useRemoteGateway = true;
     /// <summary>
     /// Entry properties. The name setter reads them, the RASENTRY-backed accessors and dh edit
     /// them, and the create action writes them to the phonebook. While ras is null, the getters
     /// return an empty string and the setters do nothing.
     /// </summary>
     private RASENTRY ras;
     /// <summary>
     /// Receives every event. It stays null when the constructor's first argument is not an
     /// ipw81f1, and then all events are dropped.
     /// </summary>
     private ipw81f1 eventSink;
     private bool outputDebug;

     /// <summary>
     /// Both handler edits lock the instance through MethodImplOptions.Synchronized, so a combine
     /// and a remove cannot interleave. Delegate.Combine and Delegate.Remove return new delegates,
     /// so the field is replaced, and removing the last handler leaves pfnDial null.
     /// </summary>
     [MethodImpl(MethodImplOptions.Synchronized)]
     private void AddDialHandler(RasDialFunc A_0) {
      pfnDial = (RasDialFunc) Delegate.Combine(pfnDial, A_0);
     }
     [MethodImpl(MethodImplOptions.Synchronized)]
     private void RemoveDialHandler(RasDialFunc A_0) {
      pfnDial = (RasDialFunc) Delegate.Remove(pfnDial, A_0);
     }


     /*
      *  Constructors
      */
     internal ipw81a0(object A_0, object A_1) : base(A_1) {
      // The first argument is kept as the event sink only if it is an ipw81f1, and the second goes
      // to the base constructor. ResetState then sets the defaults and creates pfnDial.
      if (A_0 is ipw81f1) {
       eventSink=(ipw81f1) A_0;
      }
      ResetState();
     }

     /// <summary>
     /// Shared getter and setter for one rasDialExtFlags bit, with A_1 as the mask. When A_0.b() is
     /// true, it appends True or False to ipw81fq.d according to whether the bit is set. Otherwise
     /// A_0.h() chooses between setting and clearing the bit, and ipw81fq.d is returned unchanged.
     /// Example: with flags 0x1 and mask 0x4 the read gives False, and a write with A_0.h() true
     /// makes the flags 0x5.
     /// </summary>
     private string ExtFlagConfig(ipw81df A_0, uint A_1) {
      string text = ipw81fq.d;
      if (A_0.b()) {
       // Appending a bool to a string yields the text True or False.
       text += ((((rasDialExtFlags & A_1) == A_1)) ? true : false);
      }else {
       if (A_0.h()) {
        rasDialExtFlags |= A_1;
       }else {
        rasDialExtFlags &= ~A_1;
       }
      }
      return text;
     }

     /// <summary>
     /// Reads or writes a configuration setting chosen by name through A_0.a. In most branches,
     /// when A_0.b() is true the branch returns the current value. Otherwise the new value is taken
     /// from A_0.h(), A_0.g() or A_0.c(). Branches that write fall through to return ipw81fq.d, and
     /// names not matched here go to base.dh.
     /// </summary>
     protected internal override string dh(ipw81df A_0) {
      if (A_0.a("InteractiveDial")) {
       if (A_0.b()) {
        return ipw81fq.d + (interactive ? true : false);
       }
       interactive = (A_0.h());
      }else if (A_0.a("VPNType")) {
       if (A_0.b()) {
        // VPNType goes through v() and e(int), so a value written here is held in 0..4 just as
        // with a direct call.
        return ipw81fq.d + (this.v());
       }
       this.e( A_0.g() );
      }else if (A_0.a("AllowEntryOverride")) {
       if (A_0.b()) {
        return ipw81fq.d + (this.allowEntryOverride);
       }
       this.allowEntryOverride = (A_0.h());
      }else if (A_0.a("UseCountryAndAreaCodes")) {
       // While ras is null, RASENTRY-backed settings answer with False or an empty string. Bit 0x1
       // of dwfOptions holds the country-and-area-code flag.
       if (this.ras == null) {
        return ("" + (false));
       }
       if (A_0.b()) {
        return ipw81fq.d + (((this.ras.dwfOptions & 0x00000001) != 0) ? true : false);
       }
       if (A_0.h()) {
        (this.ras.dwfOptions) |= 0x00000001;
       }else {
        (this.ras.dwfOptions) &= ~0x00000001;
       }
      }else if (A_0.a("CountryCode")) {
       if (this.ras == null) {
        return "";
       }
       if (A_0.b()) {
        return ipw81fq.d + (this.ras.dwCountryCode);
       }
       this.ras.dwCountryCode = (A_0.g());
      }else if (A_0.a("AreaCode")) {
       if (this.ras == null) {
        return "";
       }
       if (A_0.b()) {
        return this.ras.dwAreaCode;
       }
       this.ras.dwAreaCode = (A_0.c());
      }else if (A_0.a("OverrideEntrySetting")) {
       if (A_0.b()) {
        return ipw81fq.d + (this.overrideEntrySettings);
       }
       this.overrideEntrySettings = (A_0.h());
      }else if (A_0.a("UseRemoteDefaultGateway")) {
       if (A_0.b()) {
        return ipw81fq.d + (this.useRemoteGateway);
       }
       this.useRemoteGateway = (A_0.h());
      }else if (A_0.a("UsePrefixSuffix")) {
       // Each of these names maps to one RASDIALEXTENSIONS option bit. ExtFlagConfig returns the
       // text itself, so these branches never reach the shared return.
       return this.ExtFlagConfig(A_0, 0x00000001);
      }else if (A_0.a("PausedStates")) {
       return this.ExtFlagConfig(A_0, 0x00000002);
      }else if (A_0.a("IgnoreModemSpeaker")) {
       return this.ExtFlagConfig(A_0, 0x00000004);
      }else if (A_0.a("SetModemSpeaker")) {
       return this.ExtFlagConfig(A_0, 0x00000008);
      }else if (A_0.a("IgnoreSoftwareCompression")) {
       return this.ExtFlagConfig(A_0, 0x00000010);
      }else if (A_0.a("SetSoftwareCompression")) {
       return this.ExtFlagConfig(A_0, 0x00000020);
      }else if (A_0.a("PauseOnScript")) {
       return this.ExtFlagConfig(A_0, 0x00000400);
      }else if (A_0.a("UseCustomScripting")) {
       return this.ExtFlagConfig(A_0, 0x00002000);
      }else if (A_0.a("Reset")) {
       // ResetState leaves vpnType, the override and gateway flags, outputDebug and both
       // connection handles as they are.
       this.ResetState();
      }else if (A_0.a("OutputDebug")) {
       // Unlike the other settings, this returns the literal strings True and False rather than
       // text appended to ipw81fq.d.
       if (A_0.b()) return this.outputDebug ? "True" : "False";
       this.outputDebug = (A_0.h());
      }else {
       return (string) base.dh(A_0);
      }
      return ipw81fq.d;
     }

     /// <summary>
     /// Every public action wrapper below comes through here into Perform.
     /// </summary>
     internal void d(int A_0) {
      this.Perform( A_0 );
     }

     internal string ab() {
      return this.callbackNumber;
     }

     /// <summary>
     /// Setters in this group store an empty string when given null.
     /// </summary>
     internal void b(string A_0) {
      this.callbackNumber = (A_0 != null) ? (string) A_0 : "";
     }

     internal string q() {
      return this.domain;
     }

     internal void g(string A_0) {
      this.domain = (A_0 != null) ? (string) A_0 : "";
     }

     /// <summary>
     /// This accessor and the ones that follow read and write the shared ras entry. Their values
     /// reach the phonebook only when the create action writes ras.
     /// </summary>
     internal string r() {
      if (this.ras == null) {
       return "";
      }
      return this.ras.szDeviceName;
     }

     internal void k(string A_0) {
      if (this.ras == null) {
       return ;
      }
      this.ras.szDeviceName = A_0;
     }

     internal string e() {
      if (this.ras == null) {
       return "";
      }
      return this.ras.szDeviceType;
     }

     /// <summary>
     /// Setting the device type to exactly lowercase vpn on an OS with major version 5 or later
     /// also marks the entry as VPN; the create action then adds encryption and the VPN strategy.
     /// Any other value leaves dwType as it was, so moving away from vpn does not clear the mark.
     /// </summary>
     internal void e(string A_0) {
      if (this.ras == null) {
       return ;
      }
      this.ras.szDeviceType = A_0;
      if ((A_0 == "vpn") && (Environment.OSVersion.Version.Major >= 5)) {
       this.ras.dwType = 0x00000002; // RASET_VPN
      }
     }

     /// <summary>
     /// The DNS address is kept as a packed int and shown in dotted form. An all-zero address reads
     /// as an empty string, which the create action treats as not set.
     /// </summary>
     internal string u() {
      if (this.ras == null) {
       return "";
      }
      return this.FormatIp( ras.ipaddrDns );
     }

     /// <summary>
     /// ParseIp stores 0 for text without exactly four dot-separated parts, and throws for a
     /// non-numeric part or an octet outside 0..255.
     /// </summary>
     internal void c(string A_0) {
      if (this.ras == null) {
       return ;
      }
      this.ras.ipaddrDns = this.ParseIp( A_0 );
     }

     /// <summary>
     /// A nonempty result here makes the create action add the specific-IP option.
     /// </summary>
     internal string c() {
      if (this.ras == null) {
       return "";
      }
      return this.FormatIp( ras.ipaddr );
     }

     internal void l(string A_0) {
      if (this.ras == null) {
       return ;
      }
      this.ras.ipaddr = this.ParseIp( A_0 );
     }

     internal string o() {
      if (this.ras == null) {
       return "";
      }
      return this.ras.szLocalPhoneNumber;
     }

     internal void d(string A_0) {
      if (this.ras == null) {
       return ;
      }
      this.ras.szLocalPhoneNumber = A_0;
     }

     internal string ac() {
      if (this.ras == null) {
       return "";
      }
      return this.FormatIp( ras.ipaddrWins );
     }

     internal void f(string A_0) {
      if (this.ras == null) {
       return ;
      }
      this.ras.ipaddrWins = this.ParseIp( A_0 );
     }

     /// <summary>
     /// Returns the connection handle boxed as an object. The matching setter a(object) unboxes to
     /// IntPtr, so any other value, including null, makes the cast throw.
     /// </summary>
     internal object z() {
      return this.hrasconn;
     }

     internal void a(object A_0) {
      this.hrasconn = (IntPtr) A_0;
     }

     /// <summary>
     /// True when no dial is running, since only dialing sets action to a nonzero value.
     /// </summary>
     internal bool aa() {
      return (this.action == 0) ? true : false;
     }

     internal string ag() {
      return this.password;
     }

     internal void i(string A_0) {
      this.password = (A_0 != null) ? (string) A_0 : "";
     }

     internal string t() {
      return this.dialCenterNumber;
     }

     /// <summary>
     /// This value also serves as the phonebook path: on Windows NT, GetPhonebook passes it to
     /// every RAS call when it is nonempty.
     /// </summary>
     internal void n(string A_0) {
      this.dialCenterNumber = (A_0 != null) ? (string) A_0 : "";
     }

     internal int v() {
      return this.vpnType;
     }

     /// <summary>
     /// Maps vpnType to the RAS VPN strategy value; vpnType 0 and 4 both give 0. Example: vpnType 2
     /// returns 3.
     /// </summary>
     internal int ad() {
      if (this.vpnType == 1) {
       return 1; // VS_PptpOnly
      }else if (this.vpnType == 2) {
       return 3; // VS_L2tpOnly
      }else if (this.vpnType == 3) {
       return 5; // VS_SstpOnly
      }
      return 0;
     }

     /// <summary>
     /// Input outside 0..4, such as -1 or 5, is stored as 0 instead of being rejected.
     /// </summary>
     internal void e(int A_0) {
      this.vpnType = A_0;
      if ((A_0 < 0) || ((A_0 > 4))) {
       this.vpnType = 0;
      }
     }

     internal string g() {
      return this.name;
     }

     /// <summary>
     /// Sets the entry name, cut to 255 characters, and loads that entry's properties into ras. An
     /// empty name falls back to the szEntry returned by RasGetAutodialAddress for a null address,
     /// read from the default phonebook. For a named entry, a probe into a temporary RASENTRY
     /// decides whether ras is replaced; if the probe returns anything other than 0 or 603, ras
     /// keeps its earlier contents.
     /// </summary>
     internal void j(string A_0) {
      // Example: a 300-character name keeps its first 255 characters, and null becomes empty and
      // takes the autodial branch.
      this.name = (A_0 != null) ? (string) A_0.Substring(0, Math.Min(255, A_0.Length)) : "";
      {
       LogDebug( "SetPhonebookEntry:{0}",name );
      }
      if (this.name.Length == 0) {
       {
         LogDebug("value.Length = 0");
        }
       // The empty-name path always replaces ras with a fresh RASENTRY before reading, so settings
       // from an earlier entry are dropped even if the reads below fail.
       this.ras = new RASENTRY();

       int rassize = this.ras.dwSize;

       RASAUTODIALENTRY rad = new RASAUTODIALENTRY();
       int rasadsize = rad.dwSize;
       int dwnumber;

       // Only szEntry is used from the autodial result; this return code is overwritten before
       // anything checks it.
       int dwRetRAS = Ras.RasGetAutodialAddress(null, 0, rad, ref rasadsize, out dwnumber);

       name = rad.szEntry;

       dwRetRAS = Ras.RasGetEntryProperties(null, this.name, this.ras, ref rassize, 0, 0);
       // 603 is the too-small-buffer code in a(int). The read is repeated once with the size that
       // the first call reported through rassize.
       if (dwRetRAS == 603) {
        dwRetRAS = Ras.RasGetEntryProperties(null, this.name, this.ras, ref rassize, 0, 0);
       }
      }else {
       RASENTRY rasenty = new RASENTRY();
       int rasentysize = rasenty.dwSize;
       // This path passes GetPhonebook(), while the empty-name path passes null, so the autodial
       // entry is always read from the default phonebook.
       int dwRetVal = Ras.RasGetEntryProperties(this.GetPhonebook(), this.name, rasenty, ref rasentysize, 0, 0);

       {
        LogDebug( "GetEP={0} size:{1}",dwRetVal,rasentysize );
       }

       // A return of 0 or 603 means the entry exists. Only then is ras replaced, and the size that
       // the probe reported is reused for the real read.
       if (dwRetVal == 603 || dwRetVal == 0) {
        this.ras = new RASENTRY();
        dwRetVal = Ras.RasGetEntryProperties(this.GetPhonebook(), this.name, ras, ref rasentysize, 0, 0);

        {
         LogDebug( "1GetEP={0} size:{1}",dwRetVal,rasentysize );
        }

        if (dwRetVal == 603) {
         dwRetVal = Ras.RasGetEntryProperties(this.GetPhonebook(), this.name, this.ras, ref rasentysize, 0, 0);
         {
          LogDebug( "2GetEP={0} size:{1}",dwRetVal,rasentysize );
         }
        }
       }
      }
     }

     internal string i() {
      return this.phoneNumber;
     }

     internal void m(string A_0) {
      this.phoneNumber = (A_0 != null) ? (string) A_0 : "";
     }

     /// <summary>
     /// Always reports true.
     /// </summary>
     internal bool s() {
      return true;
     }

     internal string j() {
      return this.username;
     }

     internal void o(string A_0) {
      this.username = (A_0 != null) ? (string) A_0 : "";
     }

     /// <summary>
     /// Runs the RAS action chosen by A_0 and reports its outcome through base.t. Code 0 cancels a
     /// running dial, 1 dials, 2 hangs up hrasconn, 3 lists phonebook entries, 4 lists active
     /// connections, 5 lists devices, 6 creates the entry and 7 deletes it. Any other code does
     /// nothing. Nonzero RAS results left in dialReturn become an ipw81o in the finally block, and
     /// thrown exceptions go to a5.
     /// </summary>
     private void Perform(int A_0) {
      int rallsize = 0;
      int rasconnsize = 0;
      int rasdevsize = 0;
      int dwNumber = 0;
      int dialReturn = 0;
      bool testProg;
      RASCONNSTATUS RasConnStatus = new RASCONNSTATUS();
      bool lpfPassword = false;

      RASDIALPARAMS rasdparams = new RASDIALPARAMS();

      // While a dial is active (action 1), only a cancel (0) may run. For example, action 1 with
      // A_0 2 throws ipw81o 143. No other branch sets action, so the check passes whenever no dial
      // is running.
      if ((this.action != 0) && (this.action != 1 || A_0 != 0)) {
       throw new ipw81o(143, "Busy performing current action.");
      }

      // base.t is cleared first, so events flow during this action and the finally block can
      // record a new result.
      base.t=null;
      try {
       this.ax();

       switch (A_0) {
        case 0 : {
          // Cancel acts only while a dial is running. It hangs up the dial handle, then polls
          // until RasGetConnectStatus returns 6, raising the current state on each pass and a
          // final Disconnected event with state 8193.
          if (this.action == 1) {


           Ras.RasHangUp(this.connHandle);
           do {
            this.d6();

            testProg = Ras.RasGetConnectStatus(this.connHandle,RasConnStatus) == 6;

            if (testProg) {
             this.a(8193, 0, "Disconnected", "OK");
            }else {
             String statMsg = a(RasConnStatus.dwError );
             String descMsg = this.DescribeState( RasConnStatus.RasConnState );
             this.a((int) RasConnStatus.RasConnState, RasConnStatus.dwError, statMsg, descMsg);
            }
           } while (!(testProg));
           this.connHandle = IntPtr.Zero;
           // Setting userPressedCancel ends the dial wait loop; the zeroed connHandle would also
           // end it.
           this.userPressedCancel = true;
          }
         }
         break;

        case 1 : {
          // Marks the dial as running, so only a cancel is accepted until the finally block resets
          // action.
          this.action = 1;
          this.userPressedCancel = false;

          // With an entry name, credentials come from the phonebook and may then be overridden.
          // Without one, every dial parameter comes straight from the fields and dialReturn stays
          // 0, so dialing goes ahead with no entry name.
          if (this.name.Length > 0) {
           rasdparams.szEntryName = this.name;

           // On Windows CE the fields are used as credentials directly. On other platforms, saved
           // credentials are requested from RasGetCredentials.
           if (Environment.OSVersion.Platform == PlatformID.WinCE) {
            {
             LogDebug( "UserName: " + username );
            }
            {
             LogDebug( "Password: ********" );
            }
            {
             LogDebug( "Domain: " + domain );
            }
            rasdparams.szUserName = this.username;
            rasdparams.szPassword = this.password;
            rasdparams.szDomain = this.domain;
           }else {
            RASCREDENTIALS rc = new RASCREDENTIALS();
            rc.dwMask = 0x00000001; // RASCM_UserName
            rc.dwMask += 0x00000002; // RASCM_Password
            rc.dwMask += 0x00000004; // RASCM_Domain

            // Only the fields whose mask bits RasGetCredentials left set are copied. A nonzero
            // return leaves the credential fields of rasdparams as they were.
            int rc32 = Ras.RasGetCredentials( this.GetPhonebook(), this.name, rc);

            if (rc32 == 0) {
             if ((rc.dwMask & 0x00000001) != 0) {
              rasdparams.szUserName = rc.szUserName;
             }
             if ((rc.dwMask & 0x00000002) != 0) {
              rasdparams.szPassword = rc.szPassword;
             }
             if ((rc.dwMask & 0x00000004) != 0) {
              rasdparams.szDomain = rc.szDomain;
             }
            }
           }
           // RasGetEntryDialParams then reads the stored dial parameters for szEntryName into
           // rasdparams. A nonzero return skips dialing, and the finally block reports that code;
           // lpfPassword is only logged.
           dialReturn = Ras.RasGetEntryDialParams( this.GetPhonebook(), rasdparams, ref lpfPassword);

           {
            LogDebug( "RasGetEDParams return {0}",dialReturn );
           }
           {
            LogDebug( "RasGetEDParams bGetPass: {0}",lpfPassword );
           }

           {
            LogDebug( "szEntryName = {0}",rasdparams.szEntryName );
           }
           {
            LogDebug( "szPhoneNumber = {0}",rasdparams.szPhoneNumber );
           }
           {
            LogDebug( "szCallbackNumber = {0}",rasdparams.szCallbackNumber );
           }
           {
            LogDebug( "szUserName = {0}",rasdparams.szUserName );
           }
           {
            LogDebug( "szPassword = {0}","********" );
           }
           {
            LogDebug( "szDomain = {0}",rasdparams.szDomain );
           }
           {
            LogDebug( "overrideEntrySettings = {0}",this.overrideEntrySettings );
           }

           // Overrides apply field by field, and an empty field keeps the phonebook value.
           // Example: with a phone number set and an empty user name, the new number is dialed
           // with the saved user name.
           if (this.overrideEntrySettings) {
            if (this.phoneNumber.Length > 0) {
             rasdparams.szPhoneNumber = this.phoneNumber;
            }
            if (callbackNumber.Length > 0) {
             rasdparams.szCallbackNumber = callbackNumber;
            }
            if (username.Length > 0) {
             rasdparams.szUserName = username;
            }
            if (password.Length > 0) {
             rasdparams.szPassword = password;
            }
            if (domain.Length > 0) {
             rasdparams.szDomain = domain;
            }
           }
          }else {
           rasdparams.szPhoneNumber = this.phoneNumber;
           rasdparams.szCallbackNumber = this.callbackNumber;
           rasdparams.szUserName = this.username;
           rasdparams.szPassword = this.password;
           rasdparams.szDomain = this.domain;
          }

          // The dial runs only if the dial parameters were obtained. connectionComplete is cleared
          // first so the wait loop has something to wait for.
          if (dialReturn == 0) {
           this.connectionComplete = false;

           this.connHandle = IntPtr.Zero;
           RASDIALEXTENSIONS rex = null;
           // Extensions are sent only when the flags are nonzero, and option 0x1 is always ORed
           // in.
           if (rasDialExtFlags != 0) {
            rex = new RASDIALEXTENSIONS();
            rex.dwfOptions = 0x00000001 | (int) this.rasDialExtFlags; // RDEOPT_UsePrefixSuffix
           }
           if (!(interactive)) {
            {
              LogDebug( "rex = " + ( (rex == null)? "NULL" : rex.ToString() ) );
            }

            {
             LogDebug( "szEntryName = {0}",rasdparams.szEntryName );
            }
            {
             LogDebug( "szPhoneNumber = {0}",rasdparams.szPhoneNumber );
            }
            {
             LogDebug( "szCallbackNumber = {0}",rasdparams.szCallbackNumber );
            }
            {
             LogDebug( "szUserName = {0}",rasdparams.szUserName );
            }
            {
             LogDebug( "szPassword = {0}","********" );
            }
            {
             LogDebug( "szDomain = {0}",rasdparams.szDomain );
            }

            // RasDial receives pfnDial for progress notifications and returns the handle in
            // connHandle. The loop that follows polls status and calls d6 on each pass. It ends
            // when the connected state 8192 is seen, when the callback handler or a cancel marks
            // completion, or when connHandle becomes zero.
            dialReturn = Ras.RasDial( rex, this.GetPhonebook(), rasdparams, 0, this.pfnDial, ref this.connHandle );
            if (dialReturn == 0) {
             for (; !(this.connectionComplete || (this.userPressedCancel || this.connHandle.Equals(IntPtr.Zero)));) {
              int RetVal = Ras.RasGetConnectStatus(this.connHandle, RasConnStatus);
              if (RetVal == 0) {
               if ((int)RasConnStatus.RasConnState == 8192) {
                this.connectionComplete = true;
               }
              }
              this.d6();
             }

             // The dial handle becomes the handle that the hang-up action later closes. It is
             // copied however the loop ended, so after a cancel or a callback failure it is zero.
             this.hrasconn = this.connHandle;
            }else {
             // Any handle RasDial left is hung up and cleared, and dialReturn carries the error to
             // the finally block.
             if (connHandle != IntPtr.Zero) {
              Ras.RasHangUp(this.connHandle);  // Forcibly close connection
             }
             connHandle = IntPtr.Zero;
            }
           }else {
            // Interactive mode hands dialing to RasDialDlg with the entry name and, when set, the
            // phone number. The structure's dwSize must be filled before the call. A nonzero
            // return counts as success, and a zero return takes its error from di.dwError.
            MY_RASDIALDLG di = new MY_RASDIALDLG();
            di.dwSize = Marshal.SizeOf(typeof(MY_RASDIALDLG));
            dialReturn = Ras.RasDialDlg( this.GetPhonebook(), this.name, (this.phoneNumber.Length > 0) ? this.phoneNumber : null, ref di);
            if (dialReturn == 0) {
             dialReturn = di.dwError;
            }else {
             dialReturn = 0;
            }
           }
          }
         }
         break;

        case 6 : {
          RASENTRY rasenty = new RASENTRY();
          int rasentysize = rasenty.dwSize;
          dialReturn = Ras.RasGetEntryProperties(this.GetPhonebook(), this.name, rasenty, ref rasentysize, 0, 0);
          // 0 or 603 means the entry already exists. Overwriting it is allowed only when
          // AllowEntryOverride is set.
          if (dialReturn == 0 || dialReturn == 603) {
           if (!(this.allowEntryOverride)) {
            throw new ipw81o(302, "Entry already exists.");
           }
          }else {
           // 623 means there is no entry to overwrite, so creation continues. Any
           // other code aborts.
           if (dialReturn != 623) {  // ERROR_CANNOT_FIND_PHONEBOOK_ENTRY
            throw new ipw81o(dialReturn, a( dialReturn ));
           }
          }
          // dwfOptions is rebuilt from zero, so option bits set earlier are discarded, including
          // the country-and-area-code bit set through dh. Software compression is always added,
          // and the IP and name-server options depend on whether those addresses are set.
          this.ras.dwfOptions = 0;
          if (this.useRemoteGateway) {
           this.ras.dwfOptions |= 0x00000010;  // RASEO_RemoteDefaultGateway
          }
          this.ras.dwfOptions |= 0x00000200; // RASEO_SwCompression
          if (this.u().Length > 0) {
           this.ras.dwfOptions |= 0x00000004;  // RASEO_SpecificNameServers
          }
          if (this.c().Length > 0) {
           this.ras.dwfOptions |= 0x00000002;  // RASEO_SpecificIpAddr
          }
          // VPN entries, marked by the device type setter, also require encryption and take their
          // strategy from ad().
          if (this.ras.dwType == 2) { // RASET_VPN
           this.ras.dwfOptions |= 0x00001000;  // RASEO_RequireDataEncryption
           this.ras.dwVpnStrategy = ad();
          }

          // Every created entry uses IP as its network protocol and PPP framing.
          this.ras.dwfNetProtocols = 0x00000004;  // RASNP_Ip

          this.ras.dwFramingProtocol = 0x00000001;  // RASFP_Ppp
          
          // If writing the entry fails, the dial parameters are skipped, and dialReturn reaches
          // the finally block as the error.
          dialReturn = Ras.RasSetEntryProperties( this.GetPhonebook(), this.name, ras, this.ras.dwSize, 0, 0);
          if (dialReturn != 0) {
           break;
          }
          // The dial parameters are stored exactly as the fields hold them, without the nonempty
          // checks used when dialing.
          rasdparams.szEntryName = this.name;
          rasdparams.szPhoneNumber = this.phoneNumber;
          rasdparams.szCallbackNumber = this.callbackNumber;
          rasdparams.szUserName = this.username;
          rasdparams.szPassword = this.password;
          rasdparams.szDomain = this.domain;

          dialReturn = Ras.RasSetEntryDialParams( this.GetPhonebook(), rasdparams, false);
          if (dialReturn != 0 && base.t == null)  {
           base.t = new ipw81o(dialReturn, a( dialReturn ));
          }
         }
         break;

        case 7 : {
          // A RasDeleteEntry return of 123 is treated as success, so it raises no error.
          dialReturn = Ras.RasDeleteEntry( this.GetPhonebook(), this.name);
          if (dialReturn == 123) {
           dialReturn = 0;
          }
         }
         break;

        case 2 : {
          // Hang-up acts only on hrasconn, the handle from a finished dial or from a(object); when
          // it is zero nothing happens. It polls the same way cancel does, then zeroes hrasconn
          // and marks the connection complete.
          if (this.hrasconn != IntPtr.Zero) {
           Ras.RasHangUp(this.hrasconn);
           do {
            this.d6();
            testProg = Ras.RasGetConnectStatus(this.hrasconn,RasConnStatus) == 6;
            if (testProg) {
             this.a(8193, 0, "Disconnected", "OK");
            }else {
             String statMsg = a(RasConnStatus.dwError );
             String descMsg = this.DescribeState( RasConnStatus.RasConnState );
             this.a((int) RasConnStatus.RasConnState, RasConnStatus.dwError, statMsg, descMsg);
            }
           } while (!(testProg));
           this.hrasconn = IntPtr.Zero;
           this.connectionComplete = true;
          }
         }
         break;

        case 3 : {
          // RAS fills an array of RASENTRYNAME records. The buffer starts with room for one
          // record, with its dwSize written into the first four bytes. On 603 the buffer is
          // reallocated to the size RAS reported in rallsize, dwSize is written again, and the
          // call is repeated once.
          RASENTRYNAME re = new RASENTRYNAME();
          rallsize = re.dwSize;
          IntPtr rallbuf = NSSystem.AllocHLocal(re.dwSize);
          Marshal.WriteInt32( rallbuf, 0, re.dwSize );
          dwNumber = 0;
          dialReturn = Ras.RasEnumEntries(null, this.GetPhonebook(), rallbuf, ref rallsize, out dwNumber);
          if (dialReturn == 603) {
           NSSystem.FreeHLocal(ref rallbuf);
           rallbuf = NSSystem.AllocHLocal(rallsize);
           Marshal.WriteInt32( rallbuf, 0, re.dwSize );
           dialReturn = Ras.RasEnumEntries(null, this.GetPhonebook(), rallbuf, ref rallsize, out dwNumber);
          }

          if (dialReturn == 0) {
           for (int i = 0; i < dwNumber; i++) {
            // Record i sits at base + dwSize*i. For example, with a record size of 532, the third
            // record (i=2) starts 1064 bytes in.
            re.ptr = new IntPtr(rallbuf.ToInt64() + re.dwSize * i);
            // Each entry name is raised through h.
            this.h(re.szEntryName);
           }
          }else {
           // A failed listing is passed to a5 as ipw81o 202, with the RAS code in the message.
           // dialReturn stays nonzero, so the finally block sees it as well.
           string tmp = "Cannot list phonebook (" + dialReturn + ").";
           this.a5(new ipw81o(202, tmp));
          }
          // ptr is cleared before the buffer is freed, so the record wrapper no longer points into
          // released memory.
          re.ptr = IntPtr.Zero;
          NSSystem.FreeHLocal(ref rallbuf);
         }
         break;

        case 4 : {
          // Uses the same grow-once pattern for RASCONN records. For each connection, its status
          // is fetched and raised along with its handle, entry name, device name, device type and
          // state text. A failed enumeration is left for the finally block to report.
          RASCONN rc = new RASCONN();
          rasconnsize = rc.dwSize;

          IntPtr rasconnbuf = NSSystem.AllocHLocal(rc.dwSize);
          Marshal.WriteInt32( rasconnbuf, 0, rc.dwSize );
          dwNumber = 0;
          dialReturn = Ras.RasEnumConnections(rasconnbuf, ref rasconnsize, out dwNumber);
          if (dialReturn == 603) {
           NSSystem.FreeHLocal(ref rasconnbuf);
           rasconnbuf = NSSystem.AllocHLocal(rasconnsize);

           Marshal.WriteInt32( rasconnbuf, 0, rc.dwSize );
           dialReturn = Ras.RasEnumConnections(rasconnbuf, ref rasconnsize, out dwNumber);
          }
          if (dialReturn == 0) {
           for (int i = 0; i < dwNumber; i++) {
            // Example: with two connections, the records start at the buffer base and at base +
            // dwSize.
            rc.ptr = new IntPtr(rasconnbuf.ToInt64() + rc.dwSize * i);
            Marshal.WriteInt32(rc,0, rc.dwSize );
            Ras.RasGetConnectStatus( rc.hrasConn, RasConnStatus);
            this.a(rc.hrasConn, rc.szEntryName, RasConnStatus.szDeviceName, RasConnStatus.szDeviceType, this.DescribeState( RasConnStatus.RasConnState ));
           }
           rc.ptr = IntPtr.Zero;
          }
          NSSystem.FreeHLocal(ref rasconnbuf);
         }
         break;

        case 5 : {
          RASDEVINFO rasdevinfo = new RASDEVINFO();
          rasdevsize = rasdevinfo.dwSize;
          IntPtr rclbuf = NSSystem.AllocHLocal(rasdevsize);
          Marshal.WriteInt32(rclbuf,0,rasdevinfo.dwSize );
          dwNumber = 0;
          dialReturn = Ras.RasEnumDevices(rclbuf, ref rasdevsize, out dwNumber);
          // The device buffer is also regrown when RAS reports a size larger than one record, even
          // without 603.
          if ((uint)dialReturn == 603 || rasdevsize > rasdevinfo.dwSize) {
           NSSystem.FreeHLocal(ref rclbuf);
           rclbuf = NSSystem.AllocHLocal(rasdevsize);
           Marshal.WriteInt32( rclbuf, 0, rasdevinfo.dwSize );
           dialReturn = Ras.RasEnumDevices(rclbuf, ref rasdevsize, out dwNumber);
          }

          if (dialReturn == 0) {
           for (int i = 0; i < dwNumber; i++) {
            rasdevinfo.ptr = new IntPtr(rclbuf.ToInt64() + rasdevinfo.dwSize * i);
            // Each device is raised as a name and type pair.
            this.a(rasdevinfo.szDeviceName, rasdevinfo.szDeviceType);
           }
           rasdevinfo.ptr = IntPtr.Zero;
          }
          NSSystem.FreeHLocal(ref rclbuf);
         }
         break;
       }
      }catch (Exception t2) {
       // Exceptions are passed to a5. If a dial threw, any partial connection is hung up so no
       // handle is left open.
       this.a5(t2);
       if (A_0 == 1 && this.connHandle != IntPtr.Zero) {
        Ras.RasHangUp( this.connHandle );
        connHandle = IntPtr.Zero;
       }
      }finally {
       // Runs after every action, including one that threw. action goes back to idle. A nonzero
       // RAS code becomes an ipw81o with text from a(int) unless base.t already holds one; for
       // example, 676 gives The line is busy. b4 and eg are called last.
       this.action = 0;
       if ((dialReturn != 0) && (base.t == null)) {
        base.t = new ipw81o(dialReturn, a( dialReturn ));
       }
       this.b4();
       this.eg();
      }
     }

     /// <summary>
     /// Action wrappers: bu cancels (0), ah dials (1), y creates (6), p deletes (7), x hangs up
     /// (2), n lists connections (4), ae lists devices (5) and d lists entries (3).
     /// </summary>
     internal override void bu() {
      this.d( 0 );
     }

     public void ah() {
      this.d( 1 );
     }

     public void y() {
      this.d( 6 );
     }

     public void p() {
      this.d( 7 );
     }

     public void x() {
      this.d( 2 );
     }

     public void n() {
      this.d( 4 );
     }

     public void ae() {
      this.d( 5 );
     }

     public void d() {
      this.d( 3 );
     }

     /// <summary>
     /// Dials through the system dialog for this one call. The finally block restores the earlier
     /// interactive flag even if the dial throws.
     /// </summary>
     public void h() {
      bool ref_interactive = this.interactive;
      try {
       this.interactive = true;
       this.d( 1 );
      }finally {
       this.interactive = ref_interactive;
      }
     }

     /// <summary>
     /// Restores defaults for the string fields, the extension flags (0x1), interactive mode and
     /// ras, and clears action. pfnDial is created only when it is null, so repeated resets do not
     /// stack callbacks.
     /// </summary>
     private void ResetState() {
      this.action = 0;

      this.callbackNumber = ("");
      this.domain = ("");
      this.password = ("");
      this.dialCenterNumber = ("");
      this.name = ("");
      this.phoneNumber = ("");
      this.username = ("");
      this.rasDialExtFlags = (0x00000001); // RDEOPT_UsePrefixSuffix

      this.interactive = false;

      this.ras = new RASENTRY();

      if (this.pfnDial == null) {
       this.pfnDial = new RasDialFunc(this.a);
      }
     }

     /// <summary>
     /// Handles a dial notification while holding a lock on this.w. Only messages with A_0 equal to
     /// 0xCCCD are processed: A_1 is the connection state, A_2 the error code, and the state is
     /// raised as a status event first. States above 17 are then sorted. The interactive,
     /// retry-authentication, callback-set-by-caller and password-expired states abort, as do
     /// values in 601..801. The connected and disconnected states end the wait.
     /// </summary>
     internal void a(int A_0, int A_1, int A_2) {

      lock(this.w) {

       if (A_0 == 0xCCCD) {
      
        string str = this.DescribeState( (RASCONNSTATE) A_1);
        string str2 = a(A_2);
        this.a(A_1, A_2, str, str2);

        bool _abort = false;
        if (A_1 > 17) {                  // Check for authentication errors
         switch (A_1) {
          case 0x00001000 /* RASCS_Interactive */ :
          case 0x00001001 /* RASCS_RetryAuthentication */ :
          case 0x00001002 /* RASCS_CallbackSetByCaller */ :
          case 0x00001003 /* RASCS_PasswordExpired */ :
           _abort = true;
           break;

          case 0x00002000 /* RASCS_Connected */ :
          case 0x00002001 /* RASCS_Disconnected */ :
           this.connectionComplete = true;
           break;

          default :
           if (A_1 > 600 && A_1 <= 801) {
            _abort = true;
           }
           break;
         }
        }

        // An abort or any nonzero error stops the dial. The message cites A_1 when it falls in
        // 601..801, and A_2 otherwise. Example: A_1 5 with A_2 691 gives Error dialing phonebook
        // entry (691): Access denied because username and/or password is invalid on the domain.
        // The error goes to a5 as ipw81o 303, and the dial handle is hung up and zeroed so the
        // wait loop exits.
        if (_abort || (A_2 != 0)) {
         string s;
         if (A_1 > 600 && A_1 <= 801) {
          s = String.Format( "Error dialing phonebook entry ({0}): {1}", A_1, str);
         }else {
          s = String.Format( "Error dialing phonebook entry ({0}): {1}", A_2, str2);
         }
         this.a5(new ipw81o(303, s));

         Ras.RasHangUp(this.connHandle);
         this.connHandle = IntPtr.Zero;
         this.connectionComplete = true;
        }
       }
      }
     }

     /// <summary>
     /// Returns the phonebook argument for RAS calls: dialCenterNumber when it is nonempty on
     /// Windows NT, and null otherwise, which RAS reads as the default phonebook.
     /// </summary>
     private string GetPhonebook() {
      if (Environment.OSVersion.Platform != PlatformID.Win32NT) {
       return null;
      }
      return (this.dialCenterNumber.Length > 0) ? this.dialCenterNumber : null;
     }

     /// <summary>
     /// Maps a RASCONNSTATE to the lowercase text used in status and connection events. Unlisted
     /// states give no description available.
     /// </summary>
     private string DescribeState(RASCONNSTATE A_0) {
      switch (A_0) {
       case RASCONNSTATE.RASCS_OpenPort:
        return "open port";
       case RASCONNSTATE.RASCS_PortOpened:
        return "port opened";
       case RASCONNSTATE.RASCS_ConnectDevice:
        return "connect device";
       case RASCONNSTATE.RASCS_DeviceConnected:
        return "device connected";
       case RASCONNSTATE.RASCS_AllDevicesConnected:
        return "all devices connected";
       case RASCONNSTATE.RASCS_Authenticate:
        return "authenticate";
       case RASCONNSTATE.RASCS_AuthNotify:
        return "authenticate: notify";
       case RASCONNSTATE.RASCS_AuthRetry:
        return "authentication: retry";
       case RASCONNSTATE.RASCS_AuthCallback:
        return "authentication: callback";
       case RASCONNSTATE.RASCS_AuthChangePassword:
        return "authentication: change password";
       case RASCONNSTATE.RASCS_AuthProject:
        return "authentication: project";
       case RASCONNSTATE.RASCS_AuthLinkSpeed:
        return "authentication: link speed";
       case RASCONNSTATE.RASCS_AuthAck:
        return "authentication: acknowledge";
       case RASCONNSTATE.RASCS_ReAuthenticate:
        return "reauthentication";
       case RASCONNSTATE.RASCS_Authenticated:
        return "authenticated";
       case RASCONNSTATE.RASCS_PrepareForCallback:
        return "prepare for callback";
       case RASCONNSTATE.RASCS_WaitForModemReset:
        return "wait for modem reset";
       case RASCONNSTATE.RASCS_WaitForCallback:
        return "wait for modem callback";
       case RASCONNSTATE.RASCS_Projected:
        return "projected";
       case RASCONNSTATE.RASCS_StartAuthentication:
        return "start authentication";
       case RASCONNSTATE.RASCS_CallbackComplete:
        return "callback complete";
       case RASCONNSTATE.RASCS_LogonNetwork:
        return "logon network";
       case RASCONNSTATE.RASCS_Interactive:
        return "interactive";
       case RASCONNSTATE.RASCS_RetryAuthentication:
        return "retry authentication";
       case RASCONNSTATE.RASCS_CallbackSetByCaller:
        return "callback set by Caller";
       case RASCONNSTATE.RASCS_PasswordExpired:
        return "password expired";
       case RASCONNSTATE.RASCS_Connected:
        return "connected";
       case RASCONNSTATE.RASCS_Disconnected:
        return "disconnected";
      }
      return "no description available";
     }

     private string FormatIp(int A_0) {
      byte[] bytes = BitConverter.GetBytes(A_0);
      if (((bytes[0] == 0) && (bytes[1] == 0)) && (bytes[2] == 0) && (bytes[3] == 0)) {
       return "";
      }
      string text = String.Format("{0}.{1}.{2}.{3}", bytes[0], bytes[1], bytes[2], bytes[3]);
      return text;
     }

     private int ParseIp(string A_0) {
      string str = A_0;
      string[] strArray = str.Split(new char[] {'.'});
      byte[] buffer = new byte[4];
      if (strArray.Length != 4) {
       return BitConverter.ToInt32( buffer, 0 );
      }
      buffer[0] = byte.Parse( strArray[ 0 ] );
      buffer[1] = byte.Parse( strArray[ 1 ] );
      buffer[2] = byte.Parse( strArray[ 2 ] );
      buffer[3] = byte.Parse( strArray[ 3 ] );
      return BitConverter.ToInt32( buffer, 0 );
     }

     /// <summary>
     /// Turns a RAS error code into text. Code 0 and the listed codes from 600 to 955 have fixed
     /// messages. Any code not in the table, such as 806 or 947, falls back to
     /// NSSystem.FormatMessage.
     /// </summary>
     public static string a(int A_0) {
      switch (A_0) {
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
      return NSSystem.FormatMessage(A_0);
     }

     /// <summary>
     /// Each forwarder passes its event on only when eventSink is set and base.t is null, so events
     /// raised after a result is recorded in base.t are dropped. This one carries the
     /// per-connection details from the connection listing.
     /// </summary>
     public void a(object A_0, string A_1, string A_2, string A_3, string A_4) {
      if (((base.t == null) && (this.eventSink != null))) {
       eventSink.a(A_0, A_1, A_2, A_3, A_4);
      }
      return ;
     }

     /// <summary>
     /// Carries the device name and type pairs from the device listing.
     /// </summary>
     public void a(string A_0, string A_1) {
      if ( ((base.t == null) && (this.eventSink != null)) ) {
       eventSink.a(A_0, A_1);
      }
      return ;
     }

     /// <summary>
     /// Forwards an integer and a text to the sink under the same base.t check.
     /// </summary>
     public override void c4(int A_0, string A_1) {
      if (((base.t == null) && (this.eventSink != null))) {
       eventSink.a(A_0, A_1);
      }
      return ;
     }

     /// <summary>
     /// Carries each entry name from the phonebook listing.
     /// </summary>
     public void h(string A_0) {
      if (((base.t == null) && (this.eventSink != null))) {
       eventSink.a(A_0);
      }
      return ;
     }

     /// <summary>
     /// Status event used by dial progress, hang-up and cancel polling, and LogDebug. It carries a
     /// state, an error code and two texts.
     /// </summary>
     public void a(int A_0, int A_1, string A_2, string A_3) {
      if (((base.t == null) && (this.eventSink != null))) {
       eventSink.a(A_0, A_1, A_2, A_3);
      }
      return ;
     }

     /// <summary>
     /// Sends debug text only when outputDebug is on, as a status event with state 0, error 0 and
     /// [Debug] as the first text. String.Format runs only when arguments are passed, so a message
     /// such as value.Length = 0 with no arguments goes through unchanged.
     /// </summary>
     private void LogDebug(string A_0, params object[] A_1) {
      if (!this.outputDebug) return;
      string text = A_0;
      if (A_1 != null && A_1.Length > 0) {
       text = String.Format(A_0, A_1);
      }
      this.a(0, 0, "[Debug]", text);
     }

    }
}
