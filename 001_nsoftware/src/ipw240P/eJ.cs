using System;
using System.Text;
using System.Runtime.InteropServices;
using System.Windows.Forms;

using nsoftware.Sys.Internal;
using nsoftware.Sys.Internal.Public;

namespace ipw240P {
	internal sealed partial class eJ : Nr {
		/// <summary>
		/// Reads or writes the bits of flag in the dial-extension mask bjr. A read (config.Dj()
		/// true) returns "True" or "False" for whether every bit of flag is set. A write sets or
		/// clears those bits from config.DB() and returns the empty string. For example, with bjr =
		/// 1 and flag 8, a read returns "False", and writing true makes bjr 9.
		/// </summary>
		private string DialOption(dxV config, uint flag) {
			string value = "";
			if (config.Dj()) {
				value += ((bjr & flag) == flag).ToString();
			}
			else {
				if (config.DB()) {
					bjr |= flag;
				}
				else {
					bjr &= ~flag;
				}
			}
			return value;
		}
		/// <summary>
		/// Handles one named setting. Each branch matches a key with config.u, returns the current
		/// value as a string when config.Dj() marks a read, and otherwise stores the parsed value
		/// and returns the empty string. Keys not matched here fall through to the base class. The
		/// mask keys map to bits of bjr through DialOption, so UsePrefixSuffix is bit 1 and
		/// UseCustomScripting is bit 8192.
		/// </summary>
		protected internal override async System.Threading.Tasks.Task<string> H(dxV config) {
			if (config.u("InteractiveDial")) {
				if (config.Dj()) {
					return bjt ? "True" : "False";
				}
				bjt = config.DB();
				return "";
			}
			if (config.u("VPNType")) {
				if (config.Dj()) {
					// Reads go through w(), which returns g. Writes go through l, which replaces
					// anything outside 0..4 with 0.
					return w().ToString() ?? "";
				}
				l(config.Dp());
				return "";
			}
			if (config.u("AllowEntryOverride")) {
				if (config.Dj()) {
					return U.ToString() ?? "";
				}
				U = config.DB();
				return "";
			}
			if (config.u("UseCountryAndAreaCodes")) {
				// The entry-backed keys read and write the RASENTRY in bjz. While bjz is null,
				// this key reads as "False", a write stores nothing, and both return without
				// touching the entry.
				if (bjz == null) {
					return false.ToString() ?? "";
				}
				if (config.Dj()) {
					// Only bit 1 of the entry options is read or changed here, so any other option
					// bits already in bjz are kept.
					return ((bjz.dwfOptions & 1) != 0).ToString() ?? "";
				}
				if (config.DB()) {
					bjz.dwfOptions |= 1;
				}
				else {
					bjz.dwfOptions &= ~1;
				}
				return "";
			}
			if (config.u("CountryCode")) {
				// While no entry exists, both reads and writes return the empty string and nothing
				// is stored.
				if (bjz == null) {
					return "";
				}
				if (config.Dj()) {
					return bjz.dwCountryCode.ToString() ?? "";
				}
				bjz.dwCountryCode = config.Dp();
				return "";
			}
			if (config.u("AreaCode")) {
				if (bjz == null) {
					return "";
				}
				if (config.Dj()) {
					return bjz.dwAreaCode;
				}
				// The area code is kept as a string in the entry, unlike the numeric country code
				// above.
				bjz.dwAreaCode = config.DN();
				return "";
			}
			if (config.u("OverrideEntrySetting")) {
				if (config.Dj()) {
					return bjx.ToString() ?? "";
				}
				bjx = config.DB();
				return "";
			}
			if (config.u("UseRemoteDefaultGateway")) {
				if (config.Dj()) {
					return bjy.ToString() ?? "";
				}
				bjy = config.DB();
				return "";
			}
			if (config.u("UsePrefixSuffix")) {
				// Each mask key below toggles its own bit of bjr. RunAction later passes these
				// bits, with bit 1 always added, as the dial-extension options.
				return DialOption(config, (uint)1);
			}
			if (config.u("PausedStates")) {
				return DialOption(config, (uint)2);
			}
			if (config.u("IgnoreModemSpeaker")) {
				return DialOption(config, (uint)4);
			}
			if (config.u("SetModemSpeaker")) {
				return DialOption(config, (uint)8);
			}
			if (config.u("IgnoreSoftwareCompression")) {
				return DialOption(config, (uint)16);
			}
			if (config.u("SetSoftwareCompression")) {
				return DialOption(config, (uint)32);
			}
			if (config.u("PauseOnScript")) {
				return DialOption(config, (uint)1024);
			}
			if (config.u("UseCustomScripting")) {
				return DialOption(config, (uint)8192);
			}
			if (config.u("Reset")) {
				// Reset ignores whether this is a read or a write and restores the defaults.
				// ResetState can throw before changing anything.
				ResetState();
				return "";
			}
			if (config.u("OutputDebug")) {
				if (config.Dj()) {
					return C ? "True" : "False";
				}
				C = config.DB();
				return "";
			}
			if (config.u("CreateEntryOptions")) {
				if (config.Dj()) {
					// A read reports the effective options from GetEntryOptions rather than bka
					// itself. Writing a nonzero bka makes GetEntryOptions return it unchanged;
					// writing 0 brings back the computed set.
					return GetEntryOptions().ToString() ?? "";
				}
				bka = config.Dp();
				return "";
			}
			if (config.u("DeviceInfo")) {
				if (config.Dj()) {
					// Device info is kept as raw bytes in bjs and handed to RasSetEntryProperties
					// when an entry is created. The string form is converted to and from bytes
					// through the dxa helpers.
					return bjs == null ? "" : dxa.sy(dxa.h(8, bjs));
				}
				bjs = dxa.c(8, dxa.so(config.DN()));
				return "";
			}
			return await base.H(config);
		}
		/// <summary>
		/// Completes when RunAction finishes. The wrappers below each pass a fixed action number: 0
		/// hangs up a dial in progress, 1 dials, 2 hangs up the kept connection, 3 lists entries, 4
		/// lists connections, 5 lists devices, 6 creates an entry and 7 deletes one.
		/// </summary>
		internal async System.Threading.Tasks.Task I(int action) {
			await RunAction(action);
		}
		/// <summary>
		/// Formats the DNS address held in the entry. It returns the empty string when no entry
		/// exists or the address is all zero.
		/// </summary>
		internal string b() {
			if (bjz == null) {
				return "";
			}
			return FormatIpAddress(bjz.ipaddrDns);
		}
		/// <summary>
		/// Same as b, but for the entry's own IP address field. GetEntryOptions uses both results
		/// to decide which address bits to set.
		/// </summary>
		internal string J() {
			if (bjz == null) {
				return "";
			}
			return FormatIpAddress(bjz.ipaddr);
		}
		/// <summary>
		/// Returns the stored VPN type g, which l keeps within 0..4.
		/// </summary>
		internal int w() {
			return g;
		}
		/// <summary>
		/// Maps the VPN type to the value written as the entry's VPN strategy when an entry of type
		/// 2 is created. Type 1 gives 1, 2 gives 3, 3 gives 5, and 0 or 4 give 0.
		/// </summary>
		internal int V() {
			switch (g) {
				case 1:
					return 1;
				case 2:
					return 3;
				case 3:
					return 5;
				default:
					return 0;
			}
		}
		/// <summary>
		/// Stores the VPN type but replaces values outside 0..4 with 0. For example, l(7) leaves g
		/// at 0, while l(3) keeps 3.
		/// </summary>
		internal void l(int vpnType) {
			g = vpnType;
			if (vpnType < 0 || vpnType > 4) {
				g = 0;
			}
		}
		/// <summary>
		/// Runs one RAS action inside a try block. The finally block clears the busy flag f, frees
		/// the device-info buffer bjq, turns a nonzero final result into the stored error bgi when
		/// none is recorded, then calls base.J() and l(). An action is accepted only when f is 0,
		/// or when f is 1 and the action is 0. This lets a hang-up interrupt a dial that is still
		/// waiting; any other overlap throws error 143.
		/// </summary>
		private async System.Threading.Tasks.Task RunAction(int action) {
			int bufferSize = 0, count = 0, index = 0, result = 0;
			bool getPassword = false, disconnected;
			nsoftware.Sys.Internal.Public.RASCONNSTATUS status = new nsoftware.Sys.Internal.Public.RASCONNSTATUS();
			RASDIALPARAMS dialParams = new RASDIALPARAMS();
			if (f == 0 || (f == 1 && action == 0)) {
				// Clearing bgi turns event forwarding back on, because every helper that fires to
				// bkb first checks that bgi is null.
				bgi = null;
				try {
					Ma();
					switch (action) {
					case 0:
						// This case only acts while a dial is in progress (f is 1, set by case 1).
						// After the hang-up it polls RasGetConnectStatus, awaiting MG between
						// polls, until the call returns 6. Each intermediate status is reported
						// through Q with its error and state text.
						if (f == 1) {
							Ras.RasHangUp(bjp);
							do {
								await MG();
								disconnected = (6 == Ras.RasGetConnectStatus(bjp, (IntPtr)(StructBase)status));
								if (disconnected)
									Q(8193, 0, "Disconnected", "OK");
								else {
									string errorText = eJ.K(status.dwError);
									string stateText = DescribeConnState(status.RasConnState);
									Q((int)status.RasConnState, status.dwError, errorText, stateText);
								}
							}
							while (!disconnected);
							// Setting bjv ends the connect-wait loop in case 1, which checks bjv
							// on every pass.
							bjp = IntPtr.Zero;
							bjv = true;
						}
						break;
					case 1:
						// Marks a dial in progress so that a concurrent action 0 may hang it up.
						// bjv is cleared so the wait loop below can run.
						f = 1;
						bjv = false;
						// With an entry name in L, the dial parameters come from the phonebook
						// entry. Without one, they come entirely from the component's own fields.
						if (L.Length > 0) {
							dialParams.szEntryName = L;
							// On Windows CE the component's own user name, password and domain are
							// used directly. On other platforms the stored credentials for the
							// entry are fetched first.
							if (Environment.OSVersion.Platform == System.PlatformID.WinCE) {
								DebugLog("UserName: " + j);
								DebugLog("Password: " + MaskSecret(bjm));
								DebugLog("Domain: " + S);
								dialParams.szUserName = j;
								dialParams.szPassword = bjm;
								dialParams.szDomain = S;
							}
							else {
								RASCREDENTIALS credentials = new RASCREDENTIALS();
								// The mask asks for user name, password and domain (bits 1, 2 and
								// 4, total 7). On return, only the fields whose bit is still set
								// are copied into the dial parameters.
								credentials.dwMask = 1;
								credentials.dwMask += 2;
								credentials.dwMask += 4;
								result = Ras.RasGetCredentials(GetPhonebookPath(), L, (IntPtr)(StructBase)credentials);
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
							// Fills in the rest of the entry's dial parameters. Its result
							// controls the dial below: a nonzero result skips dialing and is
							// reported as the error from finally.
							result = Ras.RasGetEntryDialParams(GetPhonebookPath(), (IntPtr)(StructBase)dialParams, ref getPassword);
							DebugLog("RasGetEDParams return {0}", result);
							DebugLog("RasGetEDParams bGetPass: {0}", getPassword);
							DebugLog("szEntryName = {0}", dialParams.szEntryName);
							DebugLog("szPhoneNumber = {0}", dialParams.szPhoneNumber);
							DebugLog("szCallbackNumber = {0}", dialParams.szCallbackNumber);
							DebugLog("szUserName = {0}", dialParams.szUserName);
							// Passwords are always masked in the debug output.
							DebugLog("szPassword = {0}", MaskSecret(dialParams.szPassword));
							DebugLog("szDomain = {0}", dialParams.szDomain);
							DebugLog("overrideEntrySettings = {0}", bjx);
							// When bjx is set, each nonempty component value replaces the entry's
							// value. Empty values leave the entry's value in place.
							if (bjx) {
								if (bjn.Length > 0)
									dialParams.szPhoneNumber = bjn;
								if (bjl.Length > 0)
									dialParams.szCallbackNumber = bjl;
								if (j.Length > 0)
									dialParams.szUserName = j;
								if (bjm.Length > 0)
									dialParams.szPassword = bjm;
								if (S.Length > 0)
									dialParams.szDomain = S;
							}
						}
						else {
							dialParams.szPhoneNumber = bjn;
							dialParams.szCallbackNumber = bjl;
							dialParams.szUserName = j;
							dialParams.szPassword = bjm;
							dialParams.szDomain = S;
						}
						// result is 0 here either after a successful parameter lookup or because
						// no entry was used, since result starts at 0.
						if (result == 0) {
							bjw = false;
							bjp = IntPtr.Zero;
							RASDIALEXTENSIONS dialExtensions = null;
							// A dial-extension structure is passed only when some bit of bjr is
							// set, and bit 1 is always added to its options. ResetState sets bjr
							// to 1, so extensions are used by default.
							if (bjr != 0) {
								dialExtensions = new RASDIALEXTENSIONS();
								dialExtensions.dwfOptions = 1 | (int)bjr;
							}
							// Interactive dialing shows the system dial dialog and keeps no
							// connection handle. A nonzero return from the dialog counts as
							// success; a zero return takes the error from the dialog structure.
							if (bjt) {
								MY_RASDIALDLG dialDialog = default(MY_RASDIALDLG);
								dialDialog.dwSize = Marshal.SizeOf(typeof(MY_RASDIALDLG));
								result = Ras.RasDialDlg(GetPhonebookPath(), L, (bjn.Length > 0 ? bjn : null), ref dialDialog);
								if (result == 0)
									result = dialDialog.dwError;
								else
									result = 0;
							}
							else {
								DebugLog("rex = " + ((dialExtensions == null) ? "NULL" : dialExtensions.ToString()));
								DebugLog("szEntryName = {0}", dialParams.szEntryName);
								DebugLog("szPhoneNumber = {0}", dialParams.szPhoneNumber);
								DebugLog("szCallbackNumber = {0}", dialParams.szCallbackNumber);
								DebugLog("szUserName = {0}", dialParams.szUserName);
								DebugLog("szPassword = {0}", MaskSecret(dialParams.szPassword));
								DebugLog("szDomain = {0}", dialParams.szDomain);
								// Dials with bju as the notifier, so V receives the state changes,
								// and stores the connection handle in bjp.
								result = Ras.RasDial((IntPtr)(StructBase)dialExtensions, GetPhonebookPath(), (IntPtr)(StructBase)dialParams, 0, bju, ref bjp);
								if (result == 0)
								{
									// Polls until one of these happens: the status reads
									// Connected, V or a hang-up sets bjw or bjv, or the handle is
									// cleared. MG is awaited between polls. Afterwards the handle
									// is copied to bjo, which action 2 later hangs up.
									while (!bjw && !bjv && bjp != IntPtr.Zero)
									{
										if (Ras.RasGetConnectStatus(bjp, (IntPtr)(StructBase)status) == 0 &&
											status.RasConnState == nsoftware.Sys.Internal.Public.RASCONNSTATE.Connected)
										{
											bjw = true;
										}
										await MG();
									}
									bjo = bjp;
								}
								else
								{
									// A failed dial can still return a handle, so it is hung up
									// and cleared.
									if (bjp != IntPtr.Zero)
										Ras.RasHangUp(bjp);
									bjp = IntPtr.Zero;
								}
							}
						}
						break;
					case 6:
						// Writes the phonebook entry named L from the settings in bjz, then stores
						// the component's dial parameters for it.
						RASENTRY existingEntry = new RASENTRY();
						int entrySize = ((StructBase)existingEntry).dwSize;
						// This probes whether the entry already exists. Result 0 and 603 (buffer
						// too small) mean the entry exists; 623 (entry not found) means it can be
						// written. Any other error aborts.
						result = Ras.RasGetEntryProperties(GetPhonebookPath(), L, (IntPtr)(StructBase)existingEntry, ref entrySize, 0, 0);
						if (result == 0 || result == 603) {
							// An existing entry is replaced only when U (AllowEntryOverride) is
							// set. Otherwise error 302 is thrown and reported from the catch
							// block.
							if (!U)
								throw new dxQ(302, "Entry already exists.");
						}
						else if (result != 623)
							throw new dxQ(result, eJ.K(result));
						// The options are recomputed at write time, so any address, gateway or
						// type changes made after configuration are included. The VPN strategy is
						// set only for entry type 2.
						bjz.dwfOptions = GetEntryOptions();
						if (bjz.dwType == 2)
							bjz.dwVpnStrategy = V();
						bjz.dwfNetProtocols = 4;
						bjz.dwFramingProtocol = 1;
						bjq = IntPtr.Zero;
						int deviceInfoSize = 0;
						// Device info bytes are copied into unmanaged memory held in bjq. Both the
						// catch and the finally blocks free this memory and clear the pointer.
						if (bjs != null && bjs.Length > 0) {
							deviceInfoSize = bjs.Length;
							bjq = Marshal.AllocHGlobal(deviceInfoSize);
							Marshal.Copy(bjs, 0, bjq, deviceInfoSize);
						}
						result = Ras.RasSetEntryProperties(GetPhonebookPath(), L, (IntPtr)(StructBase)bjz, ((StructBase)bjz).dwSize, bjq, deviceInfoSize);
						if (result == 0) {
							dialParams.szEntryName = L;
							dialParams.szPhoneNumber = bjn;
							dialParams.szCallbackNumber = bjl;
							dialParams.szUserName = j;
							dialParams.szPassword = bjm;
							dialParams.szDomain = S;
							result = Ras.RasSetEntryDialParams(GetPhonebookPath(), (IntPtr)(StructBase)dialParams, false);
							// A failure to store the dial parameters is recorded in bgi but does
							// not undo the entry that was just written.
							if (result != 0 && bgi == null)
								bgi = new dxQ(result, eJ.K(result));
						}
						break;
					case 7:
						// Result 123 from the deletion is treated as success.
						result = Ras.RasDeleteEntry(GetPhonebookPath(), L);
						if (result == 123)
							result = 0;
						break;
					case 2:
						// Hangs up the handle kept from the last successful non-interactive dial,
						// polling in the same way as case 0. bjw is then set so that any pending
						// wait ends.
						if (bjo != IntPtr.Zero) {
							Ras.RasHangUp(bjo);
							do {
								await MG();
								disconnected = (6 == Ras.RasGetConnectStatus(bjo, (IntPtr)(StructBase)status));
								if (disconnected)
									Q(8193, 0, "Disconnected", "OK");
								else {
									string errorDescription = eJ.K(status.dwError);
									string stateDescription = DescribeConnState(status.RasConnState);
									Q((int)status.RasConnState, status.dwError, errorDescription, stateDescription);
								}
							}
							while (!disconnected);
							bjo = IntPtr.Zero;
							bjw = true;
						}
						break;
					case 3:
						// Lists phonebook entry names. The buffer first holds one structure, with
						// that structure's size written into its first four bytes. On 603 (buffer
						// too small), the buffer is reallocated to the size the call reported, the
						// size field is written again, and the call is retried once.
						RASENTRYNAME entryName = new RASENTRYNAME();
						bufferSize = ((StructBase)entryName).dwSize;
						IntPtr entryBuffer = NSSystem.AllocHLocal(((StructBase)entryName).dwSize);
						Marshal.WriteInt32(entryBuffer, 0, ((StructBase)entryName).dwSize);
						count = 0;
						result = Ras.RasEnumEntries(null, GetPhonebookPath(), entryBuffer, ref bufferSize, out count);
						if (result == 603) {
							NSSystem.FreeHLocal(ref entryBuffer);
							entryBuffer = NSSystem.AllocHLocal(bufferSize);
							Marshal.WriteInt32(entryBuffer, 0, ((StructBase)entryName).dwSize);
							result = Ras.RasEnumEntries(null, GetPhonebookPath(), entryBuffer, ref bufferSize, out count);
						}
						if (result == 0) {
							for (index = 0; index < count; index++) {
								// entryName is pointed at each element of the unmanaged array in
								// turn, at index times the structure size. For example, with a
								// size of 100 the third element starts 200 bytes in.
								entryName.ptr = new IntPtr(((long)entryBuffer) + (((StructBase)entryName).dwSize * index));
								m(entryName.szEntryName);
							}
						}
						else {
							// A listing failure is reported through T as error 202, with the RAS
							// code in the text, rather than thrown.
							string listError = "Cannot list phonebook (" + result.ToString() + ").";
							T(new dxQ(202, listError));
						}
						// The view is detached from the buffer before the buffer is freed.
						entryName.ptr = IntPtr.Zero;
						NSSystem.FreeHLocal(ref entryBuffer);
						break;
					case 4:
						// Lists active connections with the same grow-once buffer scheme. It then
						// queries each connection's status and reports its entry name, device
						// name, device type and state through b.
						nsoftware.Sys.Internal.Public.RASCONN connection = new nsoftware.Sys.Internal.Public.RASCONN();
						bufferSize = ((StructBase)connection).dwSize;
						IntPtr connectionBuffer = NSSystem.AllocHLocal(((StructBase)connection).dwSize);
						Marshal.WriteInt32(connectionBuffer, 0, ((StructBase)connection).dwSize);
						count = 0;
						result = Ras.RasEnumConnections(connectionBuffer, ref bufferSize, out count);
						if (result == 603) {
							NSSystem.FreeHLocal(ref connectionBuffer);
							connectionBuffer = NSSystem.AllocHLocal(bufferSize);
							Marshal.WriteInt32(connectionBuffer, 0, ((StructBase)connection).dwSize);
							result = Ras.RasEnumConnections(connectionBuffer, ref bufferSize, out count);
						}
						if (result == 0) {
							for (index = 0; index < count; index++) {
								connection.ptr = new IntPtr(((long)connectionBuffer) + (((StructBase)connection).dwSize * index));
								// The structure size is written into each element before that
								// element is read.
								Marshal.WriteInt32((IntPtr)(StructBase)connection, 0, ((StructBase)connection).dwSize);
								Ras.RasGetConnectStatus(connection.hrasConn, (IntPtr)(StructBase)status);
								b((object)connection.hrasConn, connection.szEntryName, status.szDeviceName, status.szDeviceType, DescribeConnState(status.RasConnState));
							}
							connection.ptr = IntPtr.Zero;
						}
						NSSystem.FreeHLocal(ref connectionBuffer);
						break;
					case 5:
						// Lists RAS devices. Unlike the other listings, it also reallocates when
						// the call reports a needed size larger than one structure, even without
						// error 603.
						RASDEVINFO deviceInfo = new RASDEVINFO();
						bufferSize = ((StructBase)deviceInfo).dwSize;
						IntPtr deviceBuffer = NSSystem.AllocHLocal(bufferSize);
						Marshal.WriteInt32(deviceBuffer, 0, ((StructBase)deviceInfo).dwSize);
						count = 0;
						result = Ras.RasEnumDevices(deviceBuffer, ref bufferSize, out count);
						if (result == 603 || bufferSize > ((StructBase)deviceInfo).dwSize) {
							NSSystem.FreeHLocal(ref deviceBuffer);
							deviceBuffer = NSSystem.AllocHLocal(bufferSize);
							Marshal.WriteInt32(deviceBuffer, 0, ((StructBase)deviceInfo).dwSize);
							result = Ras.RasEnumDevices(deviceBuffer, ref bufferSize, out count);
						}
						if (result == 0) {
							for (index = 0; index < count; index++) {
								deviceInfo.ptr = new IntPtr(((long)deviceBuffer) + (((StructBase)deviceInfo).dwSize * index));
								k(deviceInfo.szDeviceName, deviceInfo.szDeviceType);
							}
							deviceInfo.ptr = IntPtr.Zero;
						}
						NSSystem.FreeHLocal(ref deviceBuffer);
						break;
					}
				}
				catch (Exception ex) {
					// Any failure is reported through T. A dial that had already obtained a handle
					// is hung up, and the device-info memory is released here and its pointer
					// cleared, so finally does not free it a second time.
					T(ex);
					if (action == 1 && bjp != IntPtr.Zero) {
						Ras.RasHangUp(bjp);
						bjp = IntPtr.Zero;
					}
					if (bjq != IntPtr.Zero) {
						Marshal.FreeHGlobal(bjq);
						bjq = IntPtr.Zero;
					}
				}
				finally {
					if (bjq != IntPtr.Zero) {
						Marshal.FreeHGlobal(bjq);
						bjq = IntPtr.Zero;
					}
					f = 0;
					// The final RAS result becomes the stored error only if no earlier error was
					// recorded. Once bgi is set, the event helpers stop forwarding.
					if (result != 0 && bgi == null)
						bgi = new dxQ(result, eJ.K(result));
					base.J();
					l();
				}
			}
			else
				throw new dxQ(143, "Busy performing current action.");
		}
		/// <summary>
		/// Restores the default settings through ResetState.
		/// </summary>
		internal async System.Threading.Tasks.Task CV() {
			ResetState();
		}
		/// <summary>
		/// Overrides the base member to hang up a dial in progress through action 0.
		/// </summary>
		internal override async System.Threading.Tasks.Task jB() {
			await I(0);
		}
		/// <summary>
		/// Dials the configured entry or number. Whether the system dialog is shown depends on bjt
		/// (InteractiveDial).
		/// </summary>
		public async System.Threading.Tasks.Task X() {
			await I(1);
		}
		public async System.Threading.Tasks.Task m() {
			await I(6);
		}
		public async System.Threading.Tasks.Task k() {
			await I(7);
		}
		public async System.Threading.Tasks.Task P() {
			await I(2);
		}
		public async System.Threading.Tasks.Task t() {
			await I(4);
		}
		public async System.Threading.Tasks.Task u() {
			await I(5);
		}
		public async System.Threading.Tasks.Task Y() {
			await I(3);
		}
		/// <summary>
		/// Dials once through the system dialog by forcing bjt on. The previous setting is restored
		/// in finally, so it survives a failed or thrown dial.
		/// </summary>
		public async System.Threading.Tasks.Task Cb() {
			bool wasInteractive = bjt;
			try {
				bjt = true;
				await I(1);
			}
			finally {
				bjt = wasInteractive;
			}
		}
		/// <summary>
		/// Clears the busy flag, entry name, phone and callback numbers, credentials and phonebook
		/// path, sets bjr to 1 and turns interactive mode off. It also replaces bjz with a new
		/// RASENTRY, which discards any country, area code and address settings. It throws before
		/// changing anything when Md.e() returns false. The notifier in bju is set to V only when
		/// it is empty, so a reset keeps an existing delegate.
		/// </summary>
		private void ResetState() {
			if (!Md.e())
				throw new Exception("The Netdial component is not available on this operating system.");
			f = 0;
			bjl = "";
			S = "";
			bjm = "";
			this.y = "";
			L = "";
			bjn = "";
			j = "";
			bjr = (uint)1;
			bjt = false;
			bjz = new RASENTRY();
			if (bju == null)
				bju = V;
		}
		/// <summary>
		/// Dial notification handler, run while holding the lock on bgm. Only message 52429 is
		/// handled: it reports the state through Q and decides whether the dial has ended. States
		/// above 17 are checked. Four listed states mean failure, Connected and Disconnected set
		/// bjw to end the wait loop, and any other state in 601..801 counts as failure.
		/// </summary>
		internal void V(int message, int state, int error) {
			lock (bgm) {
				if (message == 52429) {
					string stateText = DescribeConnState((nsoftware.Sys.Internal.Public.RASCONNSTATE)state);
					string errorText = K(error);
					Q(state, error, stateText, errorText);
					bool failed = false;
					if (state > 17) {
						switch ((nsoftware.Sys.Internal.Public.RASCONNSTATE)state) {
							case nsoftware.Sys.Internal.Public.RASCONNSTATE.Interactive:
							case nsoftware.Sys.Internal.Public.RASCONNSTATE.RetryAuthentication:
							case nsoftware.Sys.Internal.Public.RASCONNSTATE.CallbackSetByCaller:
							case nsoftware.Sys.Internal.Public.RASCONNSTATE.PasswordExpired:
								failed = true;
								break;
							case nsoftware.Sys.Internal.Public.RASCONNSTATE.Connected:
							case nsoftware.Sys.Internal.Public.RASCONNSTATE.Disconnected:
								bjw = true;
								break;
							default:
								if (state > 600 && state <= 801)
									failed = true;
								break;
						}
					}
					// On failure or a nonzero error, error 303 is raised through T, the dial
					// handle is hung up and cleared, and bjw is set so that the wait loop in
					// RunAction stops.
					if (failed || error != 0) {
						string errorMessage = "Error dialing phonebook entry ({0}): {1}";
						// A state in 601..801 is itself the failing code, so the state and its
						// text are used. Otherwise the error and its text are used. For example,
						// state 0 with error 678 gives "Error dialing phonebook entry (678): There
						// is no answer."
						if (state > 600 && state <= 801)
							errorMessage = string.Format(errorMessage, state, stateText);
						else
							errorMessage = string.Format(errorMessage, error, errorText);
						T(new dxQ(303, errorMessage));
						Ras.RasHangUp(bjp);
						bjp = IntPtr.Zero;
						bjw = true;
					}
				}
			}
		}
		/// <summary>
		/// Returns the phonebook path y only on Windows NT platforms, and only when it is nonempty.
		/// Otherwise it returns null, which every RAS call here receives as its phonebook argument.
		/// </summary>
		private string GetPhonebookPath() {
			if (Environment.OSVersion.Platform != System.PlatformID.Win32NT)
				return null;
			string path = this.y;
			if (path.Length <= 0)
				return null;
			return path;
		}
		/// <summary>
		/// Maps a connection state to lowercase text used in events. Any unlisted value gives "no
		/// description available".
		/// </summary>
		private string DescribeConnState(nsoftware.Sys.Internal.Public.RASCONNSTATE state) {
			switch (state) {
				case nsoftware.Sys.Internal.Public.RASCONNSTATE.OpenPort:
					return "open port";
				case nsoftware.Sys.Internal.Public.RASCONNSTATE.PortOpened:
					return "port opened";
				case nsoftware.Sys.Internal.Public.RASCONNSTATE.ConnectDevice:
					return "connect device";
				case nsoftware.Sys.Internal.Public.RASCONNSTATE.DeviceConnected:
					return "device connected";
				case nsoftware.Sys.Internal.Public.RASCONNSTATE.AllDevicesConnected:
					return "all devices connected";
				case nsoftware.Sys.Internal.Public.RASCONNSTATE.Authenticate:
					return "authenticate";
				case nsoftware.Sys.Internal.Public.RASCONNSTATE.AuthNotify:
					return "authenticate: notify";
				case nsoftware.Sys.Internal.Public.RASCONNSTATE.AuthRetry:
					return "authentication: retry";
				case nsoftware.Sys.Internal.Public.RASCONNSTATE.AuthCallback:
					return "authentication: callback";
				case nsoftware.Sys.Internal.Public.RASCONNSTATE.AuthChangePassword:
					return "authentication: change password";
				case nsoftware.Sys.Internal.Public.RASCONNSTATE.AuthProject:
					return "authentication: project";
				case nsoftware.Sys.Internal.Public.RASCONNSTATE.AuthLinkSpeed:
					return "authentication: link speed";
				case nsoftware.Sys.Internal.Public.RASCONNSTATE.AuthAck:
					return "authentication: acknowledge";
				case nsoftware.Sys.Internal.Public.RASCONNSTATE.ReAuthenticate:
					return "reauthentication";
				case nsoftware.Sys.Internal.Public.RASCONNSTATE.Authenticated:
					return "authenticated";
				case nsoftware.Sys.Internal.Public.RASCONNSTATE.PrepareForCallback:
					return "prepare for callback";
				case nsoftware.Sys.Internal.Public.RASCONNSTATE.WaitForModemReset:
					return "wait for modem reset";
				case nsoftware.Sys.Internal.Public.RASCONNSTATE.WaitForCallback:
					return "wait for modem callback";
				case nsoftware.Sys.Internal.Public.RASCONNSTATE.Projected:
					return "projected";
				case nsoftware.Sys.Internal.Public.RASCONNSTATE.StartAuthentication:
					return "start authentication";
				case nsoftware.Sys.Internal.Public.RASCONNSTATE.CallbackComplete:
					return "callback complete";
				case nsoftware.Sys.Internal.Public.RASCONNSTATE.LogonNetwork:
					return "logon network";
				case nsoftware.Sys.Internal.Public.RASCONNSTATE.Interactive:
					return "interactive";
				case nsoftware.Sys.Internal.Public.RASCONNSTATE.RetryAuthentication:
					return "retry authentication";
				case nsoftware.Sys.Internal.Public.RASCONNSTATE.CallbackSetByCaller:
					return "callback set by Caller";
				case nsoftware.Sys.Internal.Public.RASCONNSTATE.PasswordExpired:
					return "password expired";
				case nsoftware.Sys.Internal.Public.RASCONNSTATE.Connected:
					return "connected";
				case nsoftware.Sys.Internal.Public.RASCONNSTATE.Disconnected:
					return "disconnected";
			}
			return "no description available";
		}
		/// <summary>
		/// Formats the four bytes of the address in the order BitConverter produces them. On a
		/// little-endian machine, 0x0100007F formats as 127.0.0.1. An all-zero address gives the
		/// empty string, which GetEntryOptions treats as no address set.
		/// </summary>
		private string FormatIpAddress(int address) {
			byte[] bytes = BitConverter.GetBytes(address);
			if (bytes[0] == 0 && bytes[1] == 0 && bytes[2] == 0 && bytes[3] == 0) {
				return "";
			}
			return string.Format("{0}.{1}.{2}.{3}", bytes[0], bytes[1], bytes[2], bytes[3]);
		}
		/// <summary>
		/// Returns bka when it is nonzero. Otherwise it builds the options: 512 always, 16 when bjy
		/// (UseRemoteDefaultGateway) is set, 4 when a DNS address is set, 2 when an IP address is
		/// set, and 4096 for entry type 2. For example, with bjy true, only an IP address set, and
		/// type 2, the result is 512+16+2+4096 = 4626.
		/// </summary>
		private int GetEntryOptions() {
			if (bka != 0) return bka; int options = 0;
			if (bjy) {
				options |= 16;
			}
			options |= 512;
			if (b().Length > 0)
				options |= 4;
			if (J().Length > 0)
				options |= 2;
			if (bjz.dwType == 2) {
				options |= 4096;
			}
			return options;
		}
		/// <summary>
		/// Returns fixed text for 0 and for the listed codes from 600 to 955. Any other code,
		/// including the gaps in that range, is formatted by NSSystem.FormatMessage.
		/// </summary>
		public static string K(int error) {
			switch (error) {
				case 0:
					return "Success.";
				case 600:
					return "An operation is pending.";
				case 601:
					return "The port handle is invalid.";
				case 602:
					return "The port is already open.";
				case 603:
					return "Caller's buffer is too small.";
				case 604:
					return "Wrong information specified.";
				case 605:
					return "Cannot set port information.";
				case 606:
					return "The port is not connected.";
				case 607:
					return "The event is invalid.";
				case 608:
					return "The device does not exist.";
				case 609:
					return "The device type does not exist.";
				case 610:
					return "The buffer is invalid.";
				case 611:
					return "The route is not available.";
				case 612:
					return "The route is not allocated.";
				case 613:
					return "Invalid compression specified.";
				case 614:
					return "Out of buffers.";
				case 615:
					return "The port was not found.";
				case 616:
					return "An asynchronous request is pending.";
				case 617:
					return "The port or device is already disconnecting.";
				case 618:
					return "The port is not open.";
				case 619:
					return "The port is disconnected.";
				case 620:
					return "There are no endpoints.";
				case 621:
					return "Cannot open the phone book file.";
				case 622:
					return "Cannot load the phone book file.";
				case 623:
					return "Cannot find the phone book entry.";
				case 624:
					return "Cannot write the phone book file.";
				case 625:
					return "Invalid information found in the phone book.";
				case 626:
					return "Cannot load a string.";
				case 627:
					return "Cannot find key.";
				case 628:
					return "The port was disconnected.";
				case 629:
					return "The port was disconnected by the remote machine.";
				case 630:
					return "The port was disconnected due to hardware failure.";
				case 631:
					return "The port was disconnected by the user.";
				case 632:
					return "The structure size is incorrect.";
				case 633:
					return "The port is already in use or is not configured for Remote Access dialout.";
				case 634:
					return "Cannot register your computer on the remote network.";
				case 635:
					return "Unknown error.";
				case 636:
					return "The wrong device is attached to the port.";
				case 637:
					return "The string could not be converted.";
				case 638:
					return "The request has timed out.";
				case 639:
					return "No asynchronous net available.";
				case 640:
					return "A NetBIOS error has occurred.";
				case 641:
					return "The server cannot allocate NetBIOS resources needed to support the client.";
				case 642:
					return "One of your NetBIOS names is already registered on the remote network.";
				case 643:
					return "A network adapter at the server failed.";
				case 644:
					return "You will not receive network message popups.";
				case 645:
					return "Internal authentication error.";
				case 646:
					return "The account is not permitted to log on at this time of day.";
				case 647:
					return "The account is disabled.";
				case 648:
					return "The password has expired.";
				case 649:
					return "The account does not have Remote Access permission.";
				case 650:
					return "The Remote Access server is not responding.";
				case 651:
					return "Your modem (or other connecting device) has reported an error.";
				case 652:
					return "Unrecognized response from the device.";
				case 653:
					return "A macro required by the device was not found in the device .INF file section.";
				case 654:
					return "A command or response in the device .INF file section refers to an undefined macro";
				case 655:
					return "The <message> macro was not found in the device .INF file section.";
				case 656:
					return "The <defaultoff> macro in the device .INF file section contains an undefined macro";
				case 657:
					return "The device .INF file could not be opened.";
				case 658:
					return "The device name in the device .INF or media .INI file is too long.";
				case 659:
					return "The media .INI file refers to an unknown device name.";
				case 660:
					return "The device .INF file contains no responses for the command.";
				case 661:
					return "The device .INF file is missing a command.";
				case 662:
					return "Attempted to set a macro not listed in device .INF file section.";
				case 663:
					return "The media .INI file refers to an unknown device type.";
				case 664:
					return "Cannot allocate memory.";
				case 665:
					return "The port is not configured for Remote Access.";
				case 666:
					return "Your modem (or other connecting device) is not functioning.";
				case 667:
					return "Cannot read the media .INI file.";
				case 668:
					return "The connection dropped.";
				case 669:
					return "The usage parameter in the media .INI file is invalid.";
				case 670:
					return "Cannot read the section name from the media .INI file.";
				case 671:
					return "Cannot read the device type from the media .INI file.";
				case 672:
					return "Cannot read the device name from the media .INI file.";
				case 673:
					return "Cannot read the usage from the media .INI file.";
				case 674:
					return "Cannot read the maximum connection BPS rate from the media .INI file.";
				case 675:
					return "Cannot read the maximum carrier BPS rate from the media .INI file.";
				case 676:
					return "The line is busy.";
				case 677:
					return "A person answered instead of a modem.";
				case 678:
					return "There is no answer.";
				case 679:
					return "Cannot detect carrier.";
				case 680:
					return "There is no dial tone.";
				case 681:
					return "General error reported by device.";
				case 682:
					return "ERROR WRITING SECTIONNAME";
				case 683:
					return "ERROR WRITING DEVICETYPE";
				case 684:
					return "ERROR WRITING DEVICENAME";
				case 685:
					return "ERROR WRITING MAXCONNECTBPS";
				case 686:
					return "ERROR WRITING MAXCARRIERBPS";
				case 687:
					return "ERROR WRITING USAGE";
				case 688:
					return "ERROR WRITING DEFAULTOFF";
				case 689:
					return "ERROR READING DEFAULTOFF";
				case 690:
					return "ERROR EMPTY INI FILE";
				case 691:
					return "Access denied because username and/or password is invalid on the domain.";
				case 692:
					return "Hardware failure in port or attached device.";
				case 693:
					return "ERROR NOT BINARY MACRO";
				case 694:
					return "ERROR DCB NOT FOUND";
				case 695:
					return "ERROR STATE MACHINES NOT STARTED";
				case 696:
					return "ERROR STATE MACHINES ALREADY STARTED";
				case 697:
					return "ERROR PARTIAL RESPONSE LOOPING";
				case 698:
					return "A response keyname in the device .INF file is not in the expected format.";
				case 699:
					return "The device response caused buffer overflow.";
				case 700:
					return "The expanded command in the device .INF file is too long.";
				case 701:
					return "The device moved to a BPS rate not supported by the COM driver.";
				case 702:
					return "Device response received when none expected.";
				case 703:
					return "ERROR INTERACTIVE MODE";
				case 704:
					return "ERROR BAD CALLBACK NUMBER";
				case 705:
					return "ERROR INVALID AUTH STATE";
				case 706:
					return "ERROR WRITING INITBPS";
				case 707:
					return "X.25 diagnostic indication.";
				case 708:
					return "The account has expired.";
				case 709:
					return "Error changing password on domain.";
				case 710:
					return "Serial overrun errors were detected while communicating with your modem.";
				case 711:
					return "RasMan initialization failure. Check the event log.";
				case 712:
					return "Biplex port is initializing. Wait a few seconds and redial.";
				case 713:
					return "No active ISDN lines are available.";
				case 714:
					return "Not enough ISDN channels are available to make the call.";
				case 715:
					return "Too many errors occurred because of poor phone line quality.";
				case 716:
					return "The Remote Access IP configuration is unusable.";
				case 717:
					return "No IP addresses are available in the static pool of Remote Access IP addresses.";
				case 718:
					return "PPP timeout.";
				case 719:
					return "PPP terminated by remote machine.";
				case 720:
					return "No PPP control protocols configured.";
				case 721:
					return "Remote PPP peer is not responding.";
				case 722:
					return "The PPP packet is invalid.";
				case 723:
					return "The phone number, including prefix and suffix, is too long.";
				case 724:
					return "The IPX protocol cannot dial-out on the port because the computer is an IPX router.";
				case 725:
					return "The IPX protocol cannot dial-in on the port because the IPX router is not installed.";
				case 726:
					return "The IPX protocol cannot be used for dial-out on more than one port at a time.";
				case 727:
					return "Cannot access TCPCFG.DLL.";
				case 728:
					return "Cannot find an IP adapter bound to Remote Access.";
				case 729:
					return "SLIP cannot be used unless the IP protocol is installed.";
				case 730:
					return "Computer registration is not complete.";
				case 731:
					return "The protocol is not configured.";
				case 732:
					return "The PPP negotiation is not converging.";
				case 733:
					return "The PPP control protocol for this network protocol is not available on the server.";
				case 734:
					return "The PPP link control protocol terminated..";
				case 735:
					return "The requested address was rejected by the server..";
				case 736:
					return "The remote computer terminated the control protocol.";
				case 737:
					return "Loopback detected..";
				case 738:
					return "The server did not assign an address.";
				case 739:
					return "The remote server cannot use the Windows NT encrypted password.";
				case 740:
					return "The TAPI devices configured for Remote Access failed to initialize or were not installed correctly.";
				case 741:
					return "The local computer does not support encryption.";
				case 742:
					return "The remote server does not support encryption.";
				case 743:
					return "The remote server requires encryption.";
				case 744:
					return "Cannot use the IPX net number assigned by the remote server. Check the event log.";
				case 745:
					return "ERROR_INVALID_SMM";
				case 746:
					return "ERROR_SMM_UNINITIALIZED";
				case 747:
					return "ERROR_NO_MAC_FOR_PORT";
				case 748:
					return "ERROR_SMM_TIMEOUT";
				case 749:
					return "ERROR_BAD_PHONE_NUMBER";
				case 750:
					return "ERROR_WRONG_MODULE";
				case 751:
					return "The callback number contains an invalid character. Only the following 18 characters are allowed: 0 to 9, T, P, W, (, ), -, @, and space";
				case 752:
					return "A syntax error was encountered while processing a script.";
				case 753:
					return "The connection could not be disconnected because it was created by the multi-protocol router.";
				case 754:
					return "The system could not find the multi-link bundle.";
				case 755:
					return "The system cannot perform automated dial because this connection has a custom dialer specified.";
				case 756:
					return "This connection is already being dialed.";
				case 757:
					return "Remote Access Services could not be started automatically. Additional information is provided in the event log.";
				case 758:
					return "Internet Connection Sharing is already enabled on the connection.";
				case 759:
					return "An error occurred while the existing Internet Connection Sharing settings were being changed.";
				case 760:
					return "An error occurred while routing capabilities were being enabled.";
				case 761:
					return "An error occurred while Internet Connection Sharing was being enabled for the connection.";
				case 762:
					return "An error occurred while the local network was being configured for sharing.";
				case 763:
					return "Internet Connection Sharing cannot be enabled. There is more than one LAN connection other than the connection to be shared.";
				case 764:
					return "No smart card reader is installed.";
				case 765:
					return "Internet Connection Sharing cannot be enabled. A LAN connection is already configured with the IP address that is required for automatic IP addressing.";
				case 766:
					return "A certificate could not be found. Connections that use the L2TP protocol over IPSec require the installation of a machine certificate, also known as a computer certificate.";
				case 767:
					return "Internet Connection Sharing cannot be enabled. The LAN connection selected as the private network has more than one IP address configured. Please reconfigure the LAN connection with a single IP address before enabling Internet Connection Sharing.";
				case 768:
					return "The connection attempt failed because of failure to encrypt data.";
				case 769:
					return "The specified destination is not reachable.";
				case 770:
					return "The remote computer rejected the connection attempt.";
				case 771:
					return "The connection attempt failed because the network is busy.";
				case 772:
					return "The remote computer's network hardware is incompatible with the type of call requested.";
				case 773:
					return "The connection attempt failed because the destination number has changed.";
				case 774:
					return "The connection attempt failed because of a temporary failure. Try connecting again.";
				case 775:
					return "The call was blocked by the remote computer.";
				case 776:
					return "The call could not be connected because the remote computer has invoked the Do Not Disturb feature.";
				case 777:
					return "The connection attempt failed because the modem (or other connecting device on the remote computer is out of order.";
				case 778:
					return "It was not possible to verify the identity of the server.";
				case 779:
					return "To dial out using this connection you must use a smart card.";
				case 780:
					return "An attempted function is not valid for this connection.";
				case 781:
					return "The connection requires a certificate, and no valid certificate was found. For further assistance, click More Info or search Help and Support Center for this error number.";
				case 782:
					return "Internet Connection Sharing (ICS and Internet Connection Firewall (ICF cannot be enabled because Routing and Remote Access has been enabled on this computer. To enable ICS or ICF, first disable Routing and Remote Access. For more information about Routing and Remote Access, ICS, or ICF, see Help and Support.";
				case 783:
					return "Internet Connection Sharing cannot be enabled. The LAN connection selected as the private network is either not present, or is disconnected from the network. Please ensure that the LAN adapter is connected before enabling Internet Connection Sharing.";
				case 784:
					return "You cannot dial using this connection at logon time, because it is configured to use a user name different than the one on the smart card. If you want to use it at logon time, you must configure it to use the user name on the smart card.";
				case 785:
					return "You cannot dial using this connection at logon time, because it is not configured to use a smart card. If you want to use it at logon time, you must edit the properties of this connection so that it uses a smart card.";
				case 786:
					return "The L2TP connection attempt failed because there is no valid machine certificate on your computer for security authentication.";
				case 787:
					return "The L2TP connection attempt failed because the security layer could not authenticate the remote computer.";
				case 788:
					return "The L2TP connection attempt failed because the security layer could not negotiate compatible parameters with the remote computer.";
				case 789:
					return "The L2TP connection attempt failed because the security layer encountered a processing error during initial negotiations with the remote computer.";
				case 790:
					return "The L2TP connection attempt failed because certificate validation on the remote computer failed.";
				case 791:
					return "The L2TP connection attempt failed because security policy for the connection was not found.";
				case 792:
					return "The L2TP connection attempt failed because security negotiation timed out.";
				case 793:
					return "The L2TP connection attempt failed because an error occurred while negotiating security.";
				case 794:
					return "The Framed Protocol RADIUS attribute for this user is not PPP.";
				case 795:
					return "The Tunnel Type RADIUS attribute for this user is not correct.";
				case 796:
					return "The Service Type RADIUS attribute for this user is neither Framed nor Callback Framed.";
				case 797:
					return "A connection to the remote computer could not be established because the modem was not found or was busy. For further assistance, click More Info or search Help and Support Center for this error number.";
				case 798:
					return "A certificate could not be found that can be used with this Extensible Authentication Protocol.";
				case 799:
					return "Internet Connection Sharing (ICS cannot be enabled due to an IP address conflict on the network. ICS requires the host be configured to use 192.168.0.1. Please ensure that no other client on the network is configured to use 192.168.0.1.";
				case 800:
					return "Unable to establish the VPN connection. The VPN server may be unreachable, or security parameters may not be configured properly for this connection.";
				case 801:
					return "This connection is configured to validate the identity of the access server, but Windows cannot verify the digital certificate sent by the server.";
				case 802:
					return "The card supplied was not recognized. Please check that the card is inserted correctly, and fits tightly.";
				case 803:
					return "The PEAP configuration stored in the session cookie does not match the current session configuration.";
				case 804:
					return "The PEAP identity stored in the session cookie does not match the current identity.";
				case 805:
					return "You cannot dial using this connection at logon time, because it is configured to use logged on user's credentials.";
				case 900:
					return "The router is not running.";
				case 901:
					return "The interface is already connected.";
				case 902:
					return "The specified protocol identifier is not known to the router.";
				case 903:
					return "The Demand-dial Interface Manager is not running.";
				case 904:
					return "An interface with this name is already registered with the router.";
				case 905:
					return "An interface with this name is not registered with the router.";
				case 906:
					return "The interface is not connected.";
				case 907:
					return "The specified protocol is stopping.";
				case 908:
					return "The interface is connected and hence cannot be deleted.";
				case 909:
					return "The interface credentials have not been set.";
				case 910:
					return "This interface is already in the process of connecting.";
				case 911:
					return "An update of routing information on this interface is already in progress.";
				case 912:
					return "The interface configuration in invalid. There is already another interface that is connected to the same interface on the remote router.";
				case 913:
					return "A Remote Access Client attempted to connect over a port that was reserved for Routers only.";
				case 914:
					return "A Demand Dial Router attempted to connect over a port that was reserved for Remote Access Clients only.";
				case 915:
					return "The client interface with this name already exists and is currently connected.";
				case 916:
					return "The interface is in a disabled state.";
				case 917:
					return "The authentication protocol was rejected by the remote peer.";
				case 918:
					return "There are no authentication protocols available for use.";
				case 919:
					return "The remote computer refused to be authenticated using the configured authentication protocol. The line has been disconnected.";
				case 920:
					return "The remote account does not have Remote Access permission.";
				case 921:
					return "The remote account has expired.";
				case 922:
					return "The remote account is disabled.";
				case 923:
					return "The remote account is not permitted to logon at this time of day.";
				case 924:
					return "Access was denied to the remote peer because username and/or password is invalid on the domain.";
				case 925:
					return "There are no routing enabled ports available for use by this demand dial interface.";
				case 926:
					return "The port has been disconnected due to inactivity.";
				case 927:
					return "The interface is not reachable at this time.";
				case 928:
					return "The Demand Dial service is in a paused state.";
				case 929:
					return "The interface has been disconnected by the administrator.";
				case 930:
					return "The authentication server did not respond to authentication requests in a timely fashion.";
				case 931:
					return "The maximum number of ports allowed for use in the multilinked connection has been reached.";
				case 932:
					return "The connection time limit for the user has been reached.";
				case 933:
					return "The maximum limit on the number of LAN interfaces supported has been reached.";
				case 934:
					return "The maximum limit on the number of Demand Dial interfaces supported has been reached.";
				case 935:
					return "The maximum limit on the number of Remote Access clients supported has been reached.";
				case 936:
					return "The port has been disconnected due to the BAP policy.";
				case 937:
					return "Because another connection of your type is in use, the incoming connection cannot accept your connection request.";
				case 938:
					return "No RADIUS servers were located on the network.";
				case 939:
					return "An invalid response was received from the RADIUS authentication server. Make sure that the case sensitive secret password for the RADIUS server is set correctly.";
				case 940:
					return "You do not have permission to connect at this time.";
				case 941:
					return "You do not have permission to connect using the current device type.";
				case 942:
					return "You do not have permission to connect using the selected authentication protocol.";
				case 943:
					return "BAP is required for this user.";
				case 944:
					return "The interface is not allowed to connect at this time.";
				case 945:
					return "The saved router configuration is incompatible with the current router.";
				case 946:
					return "RemoteAccess has detected older format user accounts that will not be migrated automatically. To migrate these manually, run XXXX.";
				case 948:
					return "The transport is already installed with the router.";
				case 949:
					return "Received invalid signature length in packet from RADIUS server.";
				case 950:
					return "Received invalid signature in packet from RADIUS server.";
				case 951:
					return "Did not receive signature along with EAPMessage from RADIUS server.";
				case 952:
					return "Received packet with invalid length or Id from RADIUS server.";
				case 953:
					return "Received packet with attribute with invalid length from RADIUS server.";
				case 954:
					return "Received invalid packet from RADIUS server.";
				case 955:
					return "Authenticator does not match in packet from RADIUS server.";
			}
			return NSSystem.FormatMessage(error);
		}
		/// <summary>
		/// Each event helper forwards to bkb only when a listener exists and no error is stored in
		/// bgi. Events therefore stop after the first recorded failure, until the next action
		/// clears bgi.
		/// </summary>
		public void b(object handle, string entryName, string deviceName, string deviceType, string status) {
			if (bkb != null && bgi == null) {
				bkb.b(handle, entryName, deviceName, deviceType, status);
			}
		}
		public void k(string deviceName, string deviceType) {
			if (bkb != null && bgi == null) {
				bkb.b(deviceName, deviceType);
			}
		}
		/// <summary>
		/// Follows the same forwarding rule, so errors raised after bgi is set are not passed to
		/// the listener.
		/// </summary>
		public override void FireError(int code, string description) {
			if (bkb != null && bgi == null) {
				bkb.C(code, description);
			}
		}
		public void m(string entryName) {
			if (bkb != null && bgi == null) {
				bkb.f(entryName);
			}
		}
		/// <summary>
		/// Also carries the debug lines from DebugLog, which use state 0 and code 0.
		/// </summary>
		public void Q(int state, int code, string description, string detail) {
			if (bkb != null && bgi == null) {
				bkb.V(state, code, description, detail);
			}
		}
		/// <summary>
		/// Writes nothing unless C (OutputDebug) is on. It formats only when arguments are given,
		/// so braces in a plain message are kept as they are. The text goes out as a state-0 event
		/// with "[Debug]" as the description.
		/// </summary>
		private void DebugLog(string format, params object[] args) {
			if (!C)
				return;
			string text = format;
			if (args != null && args.Length > 0)
				text = string.Format(format, args);
			Q(0, 0, "[Debug]", text);
		}
		/// <summary>
		/// Returns the empty string for null or empty input and a fixed run of asterisks otherwise,
		/// so the output does not depend on the secret's length.
		/// </summary>
		private static string MaskSecret(string value) {
			return string.IsNullOrEmpty(value) ? "" : "********";
		}
	}
}
