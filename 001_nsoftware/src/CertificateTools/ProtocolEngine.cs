using System;
using System.Runtime.InteropServices;
using System.Threading;

namespace CertificateTools {
	// Absent engine of the NetClock component, written from its callers over the datagram engine base
	// DataChannelBase. It is the shipped network time client (KerberosClient.NtpClient, in that part's
	// dialect) joined to this one: an SNTP request (48 bytes, mode 3) to port 123, or a Time protocol
	// request to port 37, and the server's transmit (SNTP) or only (Time) timestamp read as seconds since
	// 1900. GetAndSetTime also sets the system clock, on Windows only, as the shipped client does.
	internal class ProtocolEngine : DataChannelBase {
		public const int BusyErrorCode = 1000;
		public const int WarningCode = 0;
		private const int TransmitTimestampOffset = 40;
		private const int TransmitFractionOffset = 44;
		private const int NtpPacketLength = 48;
		private const int ActionGetTime = 1, ActionSetTime = 2;
		private const int ProtocolErrorCode = 118;

		private IErrorListener owner;
		private string productName = "", buildNumber = "";
		private int pendingAction;
		private bool returnSecondsFraction;
		private int protocol = 1;
		private int port = 123;
		private string server = "pool.ntp.org";
		private string timeText = "", localTimeText = "";
		private NativeException handlerError;

		public ProtocolEngine(object owner, object syncRoot) : base(owner) {
			this.owner = owner as IErrorListener;
			if (syncRoot != null) SetSyncRoot(syncRoot);
			SetTimeout(60);
		}

		public void SetProductName(string value) { productName = value; }
		public void SetBuildNumber(string value) { buildNumber = value; }
		// An error the owner's Error handler raised: thrown when the current request ends.
		public void ReportError(NativeException e) { lock (SyncRoot) { if (handlerError == null) handlerError = e; } }
		public new void DoEvents() { base.DoEvents(); }

		protected internal override string GetOption(PropertyRequest request) {
			if (request.Is("ReturnSecondsFraction")) {
				if (request.IsGet()) return returnSecondsFraction.ToString();
				returnSecondsFraction = request.GetBool();
				return "";
			}
			return base.GetOption(request);
		}

		public bool IsIdle() { return pendingAction == 0; }
		public string GetServerTime() { return timeText; }
		public string GetLocalTime() { return localTimeText; }
		public int GetTimePort() { return port; }
		public void SetTimePort(int value) { port = value; }
		public string GetTimeServer() { return server; }
		public void SetTimeServer(string value) { server = value ?? ""; }
		public int GetProtocol() { return protocol; }
		// 0 Time protocol (port 37), 1 SNTP (port 123); the port follows the protocol.
		public void SetProtocol(int value) {
			if (value < 0 || value > 1) throw new NativeException(202, "Invalid Protocol.");
			protocol = value;
			port = value == 1 ? 123 : 37;
		}

		public void GetTime() { Sync(ActionGetTime); }
		public void GetAndSetTime() { Sync(ActionSetTime); }

		// Stops a request in progress; the waiting call returns with the results cleared.
		public void Interrupt() {
			lock (SyncRoot) {
				if (pendingAction != 0) {
					pendingAction = 0;
					timeText = localTimeText = "";
					Monitor.PulseAll(SyncRoot);
				}
			}
		}

		public override void Reset() {
			Interrupt();
			base.Reset();
			SetTimeout(60);
			protocol = 1;
			port = 123;
			server = "pool.ntp.org";
			timeText = localTimeText = "";
			returnSecondsFraction = false;
		}

		private void Sync(int action) {
			lock (SyncRoot) {
				if (pendingAction != 0) throw new NativeException(BusyErrorCode, "Control is busy performing current action.");
				timeText = localTimeText = "";
				handlerError = null;
				pendingAction = action;
			}
			try {
				SetRemotePort(port);
				SetRemoteHost(server);
				byte[] request;
				if (protocol == 1) {
					request = new byte[NtpPacketLength];
					request[0] = 27; // LI 0, version 3, mode 3 (client)
				} else {
					request = GetEncoding().GetBytes("time?");
				}
				SetActive(true);
				ResetRetryInterval();
				SendBytes(request);
				while (true) {
					lock (SyncRoot) {
						if (timeText.Length > 0 || pendingAction == 0) break;
						Monitor.Wait(SyncRoot, 10);
					}
					base.DoEvents();
				}
			} finally {
				pendingAction = 0;
				SetActive(false);
			}
			NativeException e = handlerError;
			handlerError = null;
			if (e != null) throw e;
		}

		public override void OnDataIn(byte[] data, string host, int remotePort) {
			int secondsOffset = 0, fractionOffset = -1;
			if (protocol == 1) {
				secondsOffset = TransmitTimestampOffset;
				fractionOffset = TransmitFractionOffset;
			}
			if (data.Length < secondsOffset + 4) {
				RaiseError(ProtocolErrorCode, "Invalid response from the time server.");
				return;
			}
			long seconds = ReadUInt32(data, secondsOffset);
			long fraction = 0;
			if (fractionOffset > 0 && data.Length >= fractionOffset + 4) {
				fraction = ReadUInt32(data, fractionOffset);
				fraction = (long)((fraction / 4.294967296E9 + 5E-05) * 10000.0);
			}
			DateTime time = new DateTime(1900, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddSeconds(seconds);
			DateTime localTime = time.ToLocalTime();
			if (pendingAction == ActionSetTime && IsWindows()) {
				try { SetSystemLocalTime(localTime); }
				catch (Exception ex) { RaiseError(WarningCode, "Could not set system time: " + ex.Message); }
			}
			lock (SyncRoot) {
				string text = time.ToString("MM/dd/yyyy HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture);
				if (returnSecondsFraction) text += "." + fraction.ToString("d4");
				localTimeText = localTime.ToString("MM/dd/yyyy HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture);
				timeText = text;
				Monitor.PulseAll(SyncRoot);
			}
		}

		public override void HandleError(int code, string description) {
			if (owner != null) owner.FireError(code, description);
		}

		private static long ReadUInt32(byte[] b, int offset) {
			return ((long)b[offset] << 24) | ((long)b[offset + 1] << 16) | ((long)b[offset + 2] << 8) | b[offset + 3];
		}

		[StructLayout(LayoutKind.Sequential)]
		private struct SYSTEMTIME {
			public ushort Year, Month, DayOfWeek, Day, Hour, Minute, Second, Milliseconds;
		}

		[DllImport("kernel32.dll", SetLastError = true)]
		private static extern bool SetLocalTime(ref SYSTEMTIME time);

		private static void SetSystemLocalTime(DateTime t) {
			SYSTEMTIME st = new SYSTEMTIME { Year = (ushort)t.Year, Month = (ushort)t.Month, DayOfWeek = (ushort)t.DayOfWeek, Day = (ushort)t.Day, Hour = (ushort)t.Hour, Minute = (ushort)t.Minute, Second = (ushort)t.Second, Milliseconds = (ushort)t.Millisecond };
			if (!SetLocalTime(ref st)) throw new System.ComponentModel.Win32Exception(Marshal.GetLastWin32Error());
		}
	}
}
