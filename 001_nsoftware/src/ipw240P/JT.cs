/*
 * Runs Windows Remote Access Service (RAS) work: dialing and hanging up, listing phonebook
 * entries, connections and devices, and creating or deleting phonebook entries. The entry points
 * just above Reset pass an action number to B, which runs PerformAction, the single switch that
 * owns every RAS call. PerformAction uses bqy as a busy marker, and it resets that marker, builds
 * a pending error in bms from a nonzero RAS result, and calls base.p and Tf after every action.
 * While a dial is in progress, RasDial calls back into M(int, int, int) under the bmw lock, and
 * that callback can end the dial loop by setting brj or clearing brd. Settings pass through q,
 * which reads or writes the fields these actions use, including the RASENTRY in R that Reset
 * creates.
 */
namespace ipw240p {
  using System;
  using System.Runtime.InteropServices;
  using System.Threading.Tasks;

  using nsoftware.Sys.Internal.Public;

  using nsoftware.IPWorks;

  internal sealed partial class JT : Vx {

    /// <summary>
    /// Reads, sets or clears a single bit of brf, the dial option mask that PerformAction copies
    /// into the RASDIALEXTENSIONS options before dialing. When setting.y() is true it returns
    /// "True" only if every bit of flag is set, with bool.ToString giving the capitalised text.
    /// Otherwise setting.A() decides whether the bit is ORed in or masked out, and the result is
    /// "".
    /// </summary>
    private string AccessDialOption(hus setting, uint flag) {
      string result = "";
      if (setting.y()) {
        // Example: brf = 5 and flag = 4 gives 5 & 4 = 4, which equals flag, so "True". Clearing
        // the same flag leaves 5 & ~4 = 1.
        result += ((brf & flag) == flag).ToString();
      } else if (setting.A()) {
        brf |= flag;
      } else {
        brf &= (~flag);
      }
      return result;
    }

    /// <summary>
    /// Handles the settings of this class as one chain of if blocks, each testing setting.l against
    /// a setting name. Setting.y() picks the read branch, which returns the value as text. The
    /// other branch stores a value from setting.A(), setting.t() or setting.x() and returns "".
    /// Names not handled here fall through to base.q at the end.
    /// </summary>
    protected internal override async Task<string> q(hus setting) {
      if (setting.l("InteractiveDial")) {
        if (setting.y()) {
          return brh ? "True" : "False";
        }
        brh = setting.A();
        return "";
      }
      // Reading returns the raw value of d through l(). Writing goes through D, so a value outside
      // 0 to 4 is stored as 0.
      if (setting.l("VPNType")) {
        if (setting.y()) {
          return l().ToString();
        }
        D(setting.t());
        return "";
      }
      if (setting.l("AllowEntryOverride")) {
        if (setting.y()) {
          return brk ? "True" : "False";
        }
        brk = setting.A();
        return "";
      }
      // These three settings live in the RASENTRY in R, which exists only after Reset has run.
      // Before that, a read or a write returns "False" or "" and changes nothing.
      if (setting.l("UseCountryAndAreaCodes")) {
        if (R == null) {
          return "False";
        }
        if (setting.y()) {
          // Bit 1 of dwfOptions carries this setting. Note that GetEntryOptions replaces the whole
          // dwfOptions when an entry is created, so this bit is lost on that path.
          return ((R.dwfOptions & 1) != 0) ? "True" : "False";
        }
        if (setting.A()) {
          R.dwfOptions |= 1;
        } else {
          R.dwfOptions &= ~1;
        }
        return "";
      }
      if (setting.l("CountryCode")) {
        if (R == null) {
          return "";
        }
        if (setting.y()) {
          return R.dwCountryCode.ToString();
        }
        R.dwCountryCode = setting.t();
        return "";
      }
      if (setting.l("AreaCode")) {
        if (R == null) {
          return "";
        }
        if (setting.y()) {
          return R.dwAreaCode;
        }
        R.dwAreaCode = setting.x();
        return "";
      }
      if (setting.l("OverrideEntrySetting")) {
        if (setting.y()) {
          return brl ? "True" : "False";
        }
        brl = setting.A();
        return "";
      }
      if (setting.l("UseRemoteDefaultGateway")) {
        if (setting.y()) {
          return f ? "True" : "False";
        }
        f = setting.A();
        return "";
      }
      // Each of these names maps to one bit of brf through AccessDialOption. Reset sets brf to 1,
      // so the UsePrefixSuffix bit starts out on.
      if (setting.l("UsePrefixSuffix")) {
        return AccessDialOption(setting, 1);
      }
      if (setting.l("PausedStates")) {
        return AccessDialOption(setting, 2);
      }
      if (setting.l("IgnoreModemSpeaker")) {
        return AccessDialOption(setting, 4);
      }
      if (setting.l("SetModemSpeaker")) {
        return AccessDialOption(setting, 8);
      }
      if (setting.l("IgnoreSoftwareCompression")) {
        return AccessDialOption(setting, 16);
      }
      if (setting.l("SetSoftwareCompression")) {
        return AccessDialOption(setting, 32);
      }
      if (setting.l("PauseOnScript")) {
        return AccessDialOption(setting, 1024);
      }
      if (setting.l("UseCustomScripting")) {
        return AccessDialOption(setting, 8192);
      }
      // Any use of this name, read or write, runs Reset and clears the component state.
      if (setting.l("Reset")) {
        Reset();
        return "";
      }
      if (setting.l("OutputDebug")) {
        if (setting.y()) {
          return brn ? "True" : "False";
        }
        brn = setting.A();
        return "";
      }
      // Reading returns the options an entry would be created with. Writing stores brm, and while
      // brm is nonzero GetEntryOptions returns it unchanged. Writing 0 brings back the computed
      // default.
      if (setting.l("CreateEntryOptions")) {
        if (setting.y()) {
          return GetEntryOptions().ToString();
        }
        brm = setting.t();
        return "";
      }
      // The value is passed through the huu helpers before it is stored in brg. When an entry is
      // created, case 6 of PerformAction copies brg unchanged into unmanaged memory. An unset brg
      // reads as "".
      if (setting.l("DeviceInfo")) {
        if (setting.y()) {
          return brg == null ? "" : huu.Ap(huu.U(8, brg));
        }
        brg = huu.w(8, huu.AL(setting.x()));
        return "";
      }
      // Names not matched above are handled by the base class.
      return await base.q(setting);
    }

    /// <summary>
    /// Entry point shared by every public action wrapper. It only awaits PerformAction.
    /// </summary>
    internal async Task B(int action) {
      await PerformAction(action);
    }

    /// <summary>
    /// Returns the DNS address of R in dotted form, or "" when R is null or the address is zero.
    /// GetEntryOptions uses a non-empty result to set option bit 4.
    /// </summary>
    internal string M() {
      if (R == null) {
        return "";
      } else return this.FormatAddress(R.ipaddrDns);
    }

    /// <summary>
    /// Same as M() but for the entry's IP address; a non-empty result turns on option bit 2 in
    /// GetEntryOptions.
    /// </summary>
    internal string p() {
      if (R == null) {
        return "";
      } else return this.FormatAddress(R.ipaddr);
    }

    internal int l() {
      return d;
    }

    /// <summary>
    /// Maps the stored value of d to the dwVpnStrategy written into a new entry when R.dwType is 2.
    /// 1 gives 1, 2 gives 3 and 3 gives 5; 0, 4 and anything else give 0.
    /// </summary>
    internal int H() {
      switch (d) {
	      case 1: {
		      return 1;
	      }
	      case 2: {
		      return 3;
	      }
	      case 3: {
		      return 5;
	      }
	      default: {
		      return 0;
	      }
      }
    }

    /// <summary>
    /// Keeps d in the range 0 to 4; for example D(7) and D(-1) both store 0.
    /// </summary>
    internal void D(int m) {
      d = m;
      if (m < 0 || m > 4) {
        d = 0;
      }
    }

    /// <summary>
    /// Runs one numbered action: 0 hangs up a dial in progress (brd), 1 dials, 2 hangs up the
    /// finished connection (brc), 3 lists entries, 4 lists connections, 5 lists devices, 6 creates
    /// an entry and 7 deletes it. The local result holds the last RAS return code. Any nonzero
    /// result left at the end becomes the error in bms, unless an earlier error is already stored
    /// there.
    /// </summary>
    private async Task PerformAction(int action) {
      int size = 0;
      int count = 0;
      int result = 0;
      RASCONNSTATUS status = new RASCONNSTATUS();
      bool passwordSaved = false;
      RASDIALPARAMS dialParams = new RASDIALPARAMS();
      // Only one action may run at a time. The single exception is action 0 while bqy is 1, which
      // lets a caller stop a dial that is still awaiting inside its polling loop.
      if (!(bqy == 0 || bqy == 1 && action == 0)) {
        throw new hua(143, "Busy performing current action.");
      }
      // Clears the pending error. The event forwarders below fire only while bms is null, so this
      // re-enables them for the new action.
      bms = null;
      try {
        try {
          Xi();
          switch (action) {
            case 0: {
              // bqy is 1 only while action 1 is running, so this hangs up a dial that has not
              // finished. With no dial running, action 0 does nothing.
              if (bqy == 1) {
                Ras.RasHangUp(brd);
                bool disconnected;
                do {
                  await XV();
                  // Polls until RasGetConnectStatus returns 6 for the handle, awaiting XV between
                  // polls. Each round reports either the final Disconnected state or the current
                  // state and error text through M.
                  disconnected = Ras.RasGetConnectStatus(brd, (IntPtr)status) == 6;
                  if (disconnected) {
                    M((int)RASCONNSTATE.Disconnected, 0, "Disconnected", "OK");
                  } else {
                    string errorText = O(status.dwError);
                    string stateText = DescribeState(status.RasConnState);
                    M((int)status.RasConnState, status.dwError, errorText, stateText);
                  }
                } while (!disconnected);
                // Setting bri ends the polling loop of the dial that is being cancelled, because
                // that loop checks bri on every pass.
                brd = IntPtr.Zero;
                bri = true;
              }
              break;
            }
            case 1: {
              // From here until the finally block resets bqy, a second call can only be action 0.
              bqy = 1;
              bri = false; // Clean up Cancel flag if set last time
              // With an entry name in k, dial parameters come from the phonebook, and component
              // fields are used only when brl allows it. With no entry name, the else branch uses
              // the component fields as they are.
              if (k.Length > 0) {
                dialParams.szEntryName = k;
                if (Environment.OSVersion.Platform == PlatformID.WinCE) {
                  WriteDebug("UserName: " + brb);
                  WriteDebug("Password: " + MaskSecret(i));
                  WriteDebug("Domain: " + bra);
                  dialParams.szUserName = brb;
                  dialParams.szPassword = i;
                  dialParams.szDomain = bra;
                } else {
                  // Masks 1, 2 and 4 ask for the user name, password and domain. After a
                  // successful call, only the fields whose bit is still set in dwMask are copied.
                  RASCREDENTIALS credentials = new RASCREDENTIALS();
                  credentials.dwMask = 1;
                  credentials.dwMask += 2;
                  credentials.dwMask += 4;
                  // A failure here does not stop the dial, because the result is overwritten by
                  // RasGetEntryDialParams just below.
                  result = Ras.RasGetCredentials(PhonebookPath(), k, (IntPtr)credentials);
                  if (result == 0) {
                    if ((credentials.dwMask & 1) != 0) {
                      dialParams.szUserName = credentials.szUserName;
                    }
                    if ((credentials.dwMask & 2) != 0) {
                      dialParams.szPassword = credentials.szPassword;
                    }
                    if ((credentials.dwMask & 4) != 0) {
                      dialParams.szDomain = credentials.szDomain;
                    }
                  }
                }
                // The return code of this call decides whether dialing goes ahead at the result
                // check further down.
                result = Ras.RasGetEntryDialParams(PhonebookPath(), (IntPtr)dialParams, ref passwordSaved);
                WriteDebug("RasGetEDParams return {0}", result);
                WriteDebug("RasGetEDParams bGetPass: {0}", passwordSaved);
                WriteDebug("szEntryName = {0}", dialParams.szEntryName);
                WriteDebug("szPhoneNumber = {0}", dialParams.szPhoneNumber);
                WriteDebug("szCallbackNumber = {0}", dialParams.szCallbackNumber);
                WriteDebug("szUserName = {0}", dialParams.szUserName);
                WriteDebug("szPassword = {0}", MaskSecret(dialParams.szPassword));
                WriteDebug("szDomain = {0}", dialParams.szDomain);
                WriteDebug("overrideEntrySettings = {0}", brl);
                // Values set on the component override the settings stored in the entry
                if (brl) {
                  if (n.Length > 0) {
                    dialParams.szPhoneNumber = n;
                  }
                  if (bqz.Length > 0) {
                    dialParams.szCallbackNumber = bqz;
                  }
                  if (brb.Length > 0) {
                    dialParams.szUserName = brb;
                  }
                  if (i.Length > 0) {
                    dialParams.szPassword = i;
                  }
                  if (bra.Length > 0) {
                    dialParams.szDomain = bra;
                  }
                }
              } else {
                // No entry name: every field comes from the component, even an empty one, and
                // result stays 0, so dialing always goes ahead.
                dialParams.szPhoneNumber = n;
                dialParams.szCallbackNumber = bqz;
                dialParams.szUserName = brb;
                dialParams.szPassword = i;
                dialParams.szDomain = bra;
              }
              // brj is set only when the connection is up, by the callback M or by action 2. It
              // must be false here, or the polling loop below would exit at once.
              if (result == 0) {
                brj = false; // Clean up disconnect flag we use as we try to connect
                brd = IntPtr.Zero;
                RASDIALEXTENSIONS extensions = null;
                // Extensions are sent only when a dial option bit is set. Bit 1 is always added to
                // the options that the brf bits produce.
                if (brf != 0) {
                  extensions = new RASDIALEXTENSIONS();
                  extensions.dwfOptions = 1 | (int) brf;
                }
                if (!brh) {
                  WriteDebug("rex = " + (extensions == null ? "NULL" : extensions.ToString()));
                  WriteDebug("szEntryName = {0}", dialParams.szEntryName);
                  WriteDebug("szPhoneNumber = {0}", dialParams.szPhoneNumber);
                  WriteDebug("szCallbackNumber = {0}", dialParams.szCallbackNumber);
                  WriteDebug("szUserName = {0}", dialParams.szUserName);
                  WriteDebug("szPassword = {0}", MaskSecret(dialParams.szPassword));
                  WriteDebug("szDomain = {0}", dialParams.szDomain);
                  // Passes u, the delegate that Reset builds around M(int, int, int), so RAS
                  // reports progress through that callback while the loop below polls.
                  result = Ras.RasDial((IntPtr)extensions, PhonebookPath(), (IntPtr)dialParams, 0, u, ref brd);
                  if (result == 0) {
                    // The loop stops on any of three events: the state reaches Connected (brj),
                    // action 0 cancels (bri), or the callback M clears brd after an error. In the
                    // last case brc is set to IntPtr.Zero, so action 2 has nothing to hang up.
                    while (!brj && !bri && brd != IntPtr.Zero) {
                      int statusResult = Ras.RasGetConnectStatus(brd, (IntPtr)status);
                      if (statusResult == 0) {
                        if (RASCONNSTATE.Connected == status.RasConnState) {
                          brj = true;
                        }
                      }
                      await XV();
                    }
                    brc = brd;
                  } else {
                    // When RasDial returns an error it may still have filled in a handle. The
                    // handle is hung up so it is not left open.
                    if (brd != IntPtr.Zero) {
                      Ras.RasHangUp(brd);
                    }
                    brd = IntPtr.Zero;
                  }
                } else {
                  // Interactive path: the system dial dialog is shown instead of RasDial, and no
                  // handle is kept in brd or brc.
                  MY_RASDIALDLG dialog = new MY_RASDIALDLG();
                  dialog.dwSize = Marshal.SizeOf(typeof (MY_RASDIALDLG));
                  result = Ras.RasDialDlg(PhonebookPath(), k, (n.Length > 0 ? n : null), ref dialog);
                  // A zero return from RasDialDlg takes the dialog's dwError as the result. A
                  // nonzero return is stored as success (0), so the finally block raises no error.
                  if (result == 0) {
                    result = dialog.dwError;
                  } else {
                    result = 0;
                  }
                }
              }
              break;
            }
            case 2: {
              // Hangs up the connection that a successful dial left in brc, using the same polling
              // as action 0. A zero brc makes this action a no-op.
              if (brc != IntPtr.Zero) {
                Ras.RasHangUp(brc);
                bool disconnected;
                do {
                  await XV();
                  disconnected = Ras.RasGetConnectStatus(brc, (IntPtr)status) == 6;
                  if (disconnected) {
                    M((int)RASCONNSTATE.Disconnected, 0, "Disconnected", "OK");
                  } else {
                    string errorText = O(status.dwError);
                    string stateText = DescribeState(status.RasConnState);
                    M((int)status.RasConnState, status.dwError, errorText, stateText);
                  }
                } while (!disconnected);
                // Setting brj as well as clearing brc makes sure a dial loop still running sees
                // the end of the connection.
                brc = IntPtr.Zero;
                brj = true;
              }
              break;
            }
            case 3: {
              // All three listing actions follow the same pattern. They allocate room for one
              // structure, write its dwSize into the first four bytes, and call the enumerator. If
              // the call returns 603, it has updated size to the bytes needed, so the buffer is
              // reallocated to that size and the call is made again.
              RASENTRYNAME entryName = new RASENTRYNAME();
              int entrySize = ((StructBase)entryName).dwSize;
              size = entrySize;
              IntPtr buffer = NSSystem.AllocHLocal(entrySize);
              Marshal.WriteInt32(buffer, 0, entrySize);
              count = 0;
              result = Ras.RasEnumEntries(null, PhonebookPath(), buffer, ref size, out count);
              if (result == 603) {
                NSSystem.FreeHLocal(ref buffer);
                buffer = NSSystem.AllocHLocal(size);
                Marshal.WriteInt32(buffer, 0, entrySize);
                result = Ras.RasEnumEntries(null, PhonebookPath(), buffer, ref size, out count);
              }
              if (result == 0) {
                for (int index = 0; index < count; index++) {
                  // The entries are laid out one after another, entrySize bytes apart. For
                  // example, entry 2 starts at buffer + 2 * entrySize, and entryName reads its
                  // fields from that pointer.
                  entryName.ptr = new IntPtr(buffer.ToInt64() + entrySize * index);
                  r(entryName.szEntryName);
                }
              } else {
                // A listing failure goes to Y as an exception object rather than being thrown, and
                // result stays nonzero, so the finally block records it in bms only if Y left bms
                // null.
                Y(new hua(202, "Cannot list phonebook (" + result.ToString() + ")."));
              }
              // Detaches the wrapper from the buffer before the buffer is freed.
              entryName.ptr = IntPtr.Zero;
              NSSystem.FreeHLocal(ref buffer);
              break;
            }
            case 4: {
              RASCONN connection = new RASCONN();
              int connectionSize = ((StructBase)connection).dwSize;
              size = connectionSize;
              IntPtr buffer = NSSystem.AllocHLocal(connectionSize);
              Marshal.WriteInt32(buffer, 0, connectionSize);
              count = 0;
              result = Ras.RasEnumConnections(buffer, ref size, out count);
              if (result == 603) {
                NSSystem.FreeHLocal(ref buffer);
                buffer = NSSystem.AllocHLocal(size);
                Marshal.WriteInt32(buffer, 0, connectionSize);
                result = Ras.RasEnumConnections(buffer, ref size, out count);
              }
              if (result == 0) {
                for (int index = 0; index < count; index++) {
                  connection.ptr = new IntPtr(buffer.ToInt64() + connectionSize * index);
                  // Writes dwSize into the current element before its handle is used.
                  Marshal.WriteInt32((IntPtr)connection, 0, connectionSize);
                  // The return code of this call is not checked, so a failed status lookup reports
                  // whatever status already holds.
                  Ras.RasGetConnectStatus(connection.hrasConn, (IntPtr)status);
                  M(connection.hrasConn, connection.szEntryName, status.szDeviceName, status.szDeviceType, DescribeState(status.RasConnState));
                }
                connection.ptr = IntPtr.Zero;
              }
              NSSystem.FreeHLocal(ref buffer);
              break;
            }
            case 5: {
              RASDEVINFO device = new RASDEVINFO();
              int deviceSize = ((StructBase)device).dwSize;
              size = deviceSize;
              IntPtr buffer = NSSystem.AllocHLocal(size);
              Marshal.WriteInt32(buffer, 0, deviceSize);
              count = 0;
              result = Ras.RasEnumDevices(buffer, ref size, out count);
              // Devices are also re-read when the first call reports a required size larger than
              // one structure, even if it did not return 603.
              if (result == 603 || size > deviceSize) {
                NSSystem.FreeHLocal(ref buffer);
                buffer = NSSystem.AllocHLocal(size);
                Marshal.WriteInt32(buffer, 0, deviceSize);
                result = Ras.RasEnumDevices(buffer, ref size, out count);
              }
              if (result == 0) {
                for (int index = 0; index < count; index++) {
                  device.ptr = new IntPtr(buffer.ToInt64() + deviceSize * index);
                  h(device.szDeviceName, device.szDeviceType);
                }
                device.ptr = IntPtr.Zero;
              }
              NSSystem.FreeHLocal(ref buffer);
              break;
            }
            case 6: {
              RASENTRY existing = new RASENTRY();
              int entrySize = ((StructBase)existing).dwSize;
              // This looks up an existing entry. Result 0 and 603 (buffer too small) mean the entry
              // exists; 623 (entry not found) means creation can go on. Any other failure is thrown.
              result = Ras.RasGetEntryProperties(PhonebookPath(), k, (IntPtr)existing, ref entrySize, IntPtr.Zero, IntPtr.Zero);
              // Whether an existing entry may be overwritten is decided by brk (the
              // AllowEntryOverride setting). This exception, like the one thrown for any other
              // lookup code, goes to the catch block below and then to Y.
              if (result == 0 || result == 603) {
                if (!brk) {
                  throw new hua(302, "Entry already exists.");
                }
              } else if (result != 623) {
                throw new hua(result, O(result));
              }
              // Replaces all entry options with the brm override or the computed default,
              // discarding any bits set earlier through UseCountryAndAreaCodes.
              R.dwfOptions = GetEntryOptions();
              if (R.dwType == 2) {
                R.dwVpnStrategy = H();
              }
              // Fixed protocol and framing values are written into every entry created here.
              R.dwfNetProtocols = 4;
              R.dwFramingProtocol = 1;
              bre = IntPtr.Zero;
              int infoSize = 0;
              // Device info is passed only when brg holds bytes; otherwise bre stays zero and a
              // size of 0 is sent. Both the catch block and the finally block free bre.
              if (brg != null && brg.Length > 0) {
                infoSize = brg.Length;
                bre = Marshal.AllocHGlobal(infoSize);
                Marshal.Copy(brg, 0, bre, infoSize);
              }
              result = Ras.RasSetEntryProperties(PhonebookPath(), k, (IntPtr)R, ((StructBase)R).dwSize, bre, infoSize);
              // If the properties are not saved, the dial parameters are not written, and the
              // finally block turns the nonzero result into the error.
              if (result != 0) {
                break;
              }
              dialParams.szEntryName = k;
              dialParams.szPhoneNumber = n;
              dialParams.szCallbackNumber = bqz;
              dialParams.szUserName = brb;
              dialParams.szPassword = i;
              dialParams.szDomain = bra;
              // The entry's dial parameters are taken straight from the component fields, empty or
              // not.
              result = Ras.RasSetEntryDialParams(PhonebookPath(), (IntPtr)dialParams, false);
              // The error is recorded here and result stays nonzero. The finally block only builds
              // a new error when bms is still null, so this one is kept.
              if (result != 0 && bms == null) {
                bms = new hua(result, O(result));
              }
              break;
            }
            case 7: {
              result = Ras.RasDeleteEntry(PhonebookPath(), k);
              // Return code 123 from the delete is not treated as an error.
              if (result == 123) {
                result = 0;
              }
              break;
            }
          }
        } catch (Exception ex) {
          // Any exception in the action, including the hua errors thrown above, goes to Y instead
          // of reaching the caller.
          Y(ex);
          // A dial interrupted by an exception may hold a partly set up handle, which is hung up
          // and cleared.
          if (action == 1 && brd != IntPtr.Zero) {
            Ras.RasHangUp(brd);
            brd = IntPtr.Zero;
          }
          if (bre != IntPtr.Zero) {
            Marshal.FreeHGlobal(bre);
            bre = IntPtr.Zero;
          }
        }
      } finally {
        // Releases the device-info buffer on every path. The catch block zeroes bre after freeing
        // it, so the buffer is never freed twice.
        if (bre != IntPtr.Zero) {
          Marshal.FreeHGlobal(bre);
          bre = IntPtr.Zero;
        }
        // Clears the busy marker so the next action is accepted, whether this one succeeded or
        // failed.
        bqy = 0;
        // Turns the last RAS code into an error with the text from O, unless an earlier error was
        // already recorded.
        if (result != 0 && bms == null) {
          bms = new hua(result, O(result));
        }
        // Runs after every action, whatever its outcome.
        base.p();
        Tf();
      }
    }

    /// <summary>
    /// Action 0: stops a dial that is still in progress.
    /// </summary>
    internal override async Task TJ() {
      await B(0);
    }

    /// <summary>
    /// Action 1: dials with the mode currently stored in brh.
    /// </summary>
    public async Task v() {
      await B(1);
    }

    /// <summary>
    /// Action 6: creates the phonebook entry named in k from R and the component fields.
    /// </summary>
    public async Task r() {
      await B(6);
    }

    /// <summary>
    /// Action 7: deletes the phonebook entry named in k.
    /// </summary>
    public async Task c() {
      await B(7);
    }

    /// <summary>
    /// Action 2: hangs up the connection left in brc by the last successful dial.
    /// </summary>
    public async Task w() {
      await B(2);
    }

    /// <summary>
    /// Action 4: lists active connections through the five-argument M forwarder.
    /// </summary>
    public async Task s() {
      await B(4);
    }

    /// <summary>
    /// Action 5: lists RAS devices through h.
    /// </summary>
    public async Task j() {
      await B(5);
    }

    /// <summary>
    /// Action 3: lists phonebook entry names through r(string).
    /// </summary>
    public async Task g() {
      await B(3);
    }

    /// <summary>
    /// Dials with brh forced to true, so PerformAction takes the RasDialDlg path. The finally block
    /// restores the caller's brh even when the dial throws.
    /// </summary>
    public async Task t() {
      bool interactive = brh;
      try {
        brh = true;
        await B(1);
      } finally {
        brh = interactive;
      }
    }

    /// <summary>
    /// Throws unless hZ.TW() allows this component. It then clears the busy state, the strings and
    /// the options. brf becomes 1 and R becomes a fresh RASENTRY, so the R-backed settings in q
    /// start working from here. The RasDial callback delegate u is created only once and is kept
    /// across later resets.
    /// </summary>
    private void Reset() {
      if (!hZ.TW()) throw new Exception("The Netdial component is not available on this operating system.");
      bqy = 0;
      bqz = "";
      bra = "";
      i = "";
      this.o = "";
      k = "";
      n = "";
      brb = "";
      brf = 1;
      brh = false;
      R = new RASENTRY();
      if ((object) this.u == null) {
        this.u = new RasDialFunc(M);
      }
    }

    /// <summary>
    /// Receives progress notifications from RasDial through u. The bmw lock keeps concurrent calls
    /// from overlapping. Only notification value 52429 is handled, and every such state is
    /// forwarded through the four-argument M first.
    /// </summary>
    internal void M(int notification, int state, int errorCode) {
      lock(bmw) {
        if (notification == 52429) {
          string localState = DescribeState((RASCONNSTATE)(state));
          string error = O(errorCode);
          M(state, errorCode, localState, error);
          bool isignored = false;
          // States up to 17 never set isignored or brj here; only a nonzero errorCode sends them
          // into the error branch.
          if (state > 17) {
            switch (state) {
              case 4096: 
              case 4097: 
              case 4098: 
              case 4099: 
              isignored = true;
              break;
              case 8192: 
              case 8193: 
              // These two states end the dial loop in PerformAction by setting brj; nothing else
              // happens unless errorCode is nonzero.
              brj = true;
              break;
              default:
              // States 4096 to 4099, and states from 601 to 801, set isignored, which sends them
              // into the error branch below even when errorCode is 0.
              if (state > 600 && state <= 801) {
                isignored = true;
              }
              break;
            }
          }
          if (isignored || errorCode != 0) {
            // Assert errored state: this comes from an error code or a disconnection message
            string message = "Error dialing phonebook entry ({0}): {1}";
            // For a state from 601 to 801, the state number and its description are used.
            // Otherwise the error code and its text from O are used. Example: state 5 with
            // errorCode 691 gives "Error dialing phonebook entry (691): Access denied because
            // username and/or password is invalid on the domain."
            if (state > 600 && state <= 801) {
              message = string.Format(message, state, localState);
            } else {
              message = string.Format(message, errorCode, error);
            }
            Y(new hua(303, message));
            // Hangs up and clears brd and sets brj, so the polling loop in PerformAction stops.
            // The loop then stores the zero handle in brc.
            Ras.RasHangUp(this.brd);
            this.brd = IntPtr.Zero;
            brj = true;
          }
        }
      }
    }

    /// <summary>
    /// A null path makes the RAS calls use their default phonebook. That is the case on any
    /// platform other than Win32NT, and also when o is empty.
    /// </summary>
    private string PhonebookPath() {
      if (Environment.OSVersion.Platform != PlatformID.Win32NT) {
        return null;
      } else {
        return (o.Length == 0 ? null : o);
      }
    }

    /// <summary>
    /// Gives the text for each named RASCONNSTATE, used in status events and in callback error
    /// messages.
    /// </summary>
    private string DescribeState(RASCONNSTATE state) {
      switch (state) {
        case RASCONNSTATE.OpenPort: {
          return "open port";
        }
        case RASCONNSTATE.PortOpened: {
          return "port opened";
        }
        case RASCONNSTATE.ConnectDevice: {
          return "connect device";
        }
        case RASCONNSTATE.DeviceConnected: {
          return "device connected";
        }
        case RASCONNSTATE.AllDevicesConnected: {
          return "all devices connected";
        }
        case RASCONNSTATE.Authenticate: {
          return "authenticate";
        }
        case RASCONNSTATE.AuthNotify: {
          return "authenticate: notify";
        }
        case RASCONNSTATE.AuthRetry: {
          return "authentication: retry";
        }
        case RASCONNSTATE.AuthCallback: {
          return "authentication: callback";
        }
        case RASCONNSTATE.AuthChangePassword: {
          return "authentication: change password";
        }
        case RASCONNSTATE.AuthProject: {
          return "authentication: project";
        }
        case RASCONNSTATE.AuthLinkSpeed: {
          return "authentication: link speed";
        }
        case RASCONNSTATE.AuthenticateAck: {
          return "authentication: acknowledge";
        }
        case RASCONNSTATE.ReAuthentication: {
          return "reauthentication";
        }
        case RASCONNSTATE.Authenticated: {
          return "authenticated";
        }
        case RASCONNSTATE.PrepareForCallback: {
          return "prepare for callback";
        }
        case RASCONNSTATE.WaitForModemReset: {
          return "wait for modem reset";
        }
        case RASCONNSTATE.WaitForCallback: {
          return "wait for modem callback";
        }
        case RASCONNSTATE.Projected: {
          return "projected";
        }
        case RASCONNSTATE.StartAuthentication: {
          return "start authentication";
        }
        case RASCONNSTATE.CallbackComplete: {
          return "callback complete";
        }
        case RASCONNSTATE.LogonNetwork: {
          return "logon network";
        }
        case RASCONNSTATE.Interactive: {
          return "interactive";
        }
        case RASCONNSTATE.RetryAuthentication: {
          return "retry authentication";
        }
        case RASCONNSTATE.CallbackSetByCaller: {
          return "callback set by Caller";
        }
        case RASCONNSTATE.PasswordExpired: {
          return "password expired";
        }
        case RASCONNSTATE.Connected: {
          return "connected";
        }
        case RASCONNSTATE.Disconnected: {
          return "disconnected";
        }
      }
      // Any other value, such as a paused state that has no case above, gets this fallback text.
      return "no description available";
    }

    /// <summary>
    /// Formats an address stored in an int as dotted-quad text, taking the bytes in the order
    /// BitConverter.GetBytes returns them. All four bytes zero gives "".
    /// </summary>
    private string FormatAddress(int address) {
      byte[] bytes = BitConverter.GetBytes(address);
      if (bytes[0] == 0 && bytes[1] == 0 && bytes[2] == 0 && bytes[3] == 0) {
        return "";
      } else {
        return string.Format("{0}.{1}.{2}.{3}", bytes[0], bytes[1], bytes[2], bytes[3]);
      }
    }

    /// <summary>
    /// Builds the dwfOptions for a new entry. A nonzero brm is returned unchanged. Otherwise the
    /// value always has 512, and adds 16 when f is set, 4 when a DNS address is set, 2 when an IP
    /// address is set and 4096 when R.dwType is 2.
    /// </summary>
    private int GetEntryOptions() {
      if (0 != brm) return brm;
      //default
      int ret = 0;
      // Example: f false, a DNS address set, no IP address and dwType 1 gives 512 | 4 = 516.
      if (f) 
        ret |= 16;
      ret |= 512;
      if (M().Length > 0) 
        ret |= 4;
      if (p().Length > 0) 
        ret |= 2;
      if (R.dwType == 2) {
        ret |= 4096;
      }
      return ret;
    }

    /// <summary>
    /// Maps RAS error codes to fixed English messages; case 6 of PerformAction uses it when raising
    /// errors, and so do the finally block and the dial callback.
    /// </summary>
    public static string O(int code) {
      switch (code) {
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
      // Any code not in the table above, such as 947 or codes below 600, gets its text from
      // NSSystem.FormatMessage.
      return NSSystem.FormatMessage(code);
    }

    /// <summary>
    /// Each of these forwarders passes its values on to X only when X is set and no error is
    /// pending in bms. After an error, the events of the running action are dropped.
    /// </summary>
    public void M(object m, string z, string ab, string ac, string ag) {
      if (X != null && bms == null) {
        X.l(m, z, ab, ac, ag);
      }
    }

    public void h(string m, string z) {
      if (X != null && bms == null) {
        X.l(m, z);
      }
    }

    public override void T(int m, string z) {
      if (X != null && bms == null) {
        X.C(m, z);
      }
    }

    public void r(string m) {
      if (X != null && bms == null) {
        X.s(m);
      }
    }

    public void M(int m, int z, string ab, string ac) {
      if (X != null && bms == null) {
        X.s(m, z, ab, ac);
      }
    }

    /// <summary>
    /// Does nothing unless brn (the OutputDebug setting) is on. The text goes out through the
    /// four-argument M with state and error 0 and "[Debug]" in the first text field.
    /// </summary>
    private void WriteDebug(string format, params object[] args) {
      if (!brn) return;
      string text = format;
      // The format string is used only when arguments are given. A message passed without
      // arguments, such as the concatenated user name lines, is output as it is, so braces in it
      // cause no format error.
      if (args != null && args.Length > 0) {
        text = string.Format(format, args);
      }
      M(0, 0, "[Debug]", text);
    }

    /// <summary>
    /// Any non-empty secret is shown as the same eight asterisks, whatever its length, and an empty
    /// or null one is shown as "".
    /// </summary>
    private static string MaskSecret(string value) {
      return string.IsNullOrEmpty(value) ? "" : "********";
    }

    /// <summary>
    /// Runs Reset synchronously; the task completes once Reset returns, or faults if Reset throws.
    /// </summary>
    internal async Task pl() {
      Reset();
    }
  }
}
