/*
 * Gets the current time from a server over NTP or the Time protocol; with the NTP sync action it
 * also sets the local system clock. Sync marks an action as pending, sends the request through the
 * base transport and pumps DoEvents until ProcessResponse fills timeText. ProcessResponse converts
 * the server's seconds since 1900 into UTC and local text. pendingAction blocks overlapping calls
 * and is reset in Sync's finally block. Port, server, protocol and settings are plain state read
 * at the next Sync.
 */
using IPWorks.KeyChecks;
using System;

namespace KerberosClient {
	internal class NtpClient:CredentialCacheBase {
		public const int NtpBusyErrorCode = 1000;
		private const int TransmitTimestampOffset = 40;
		private const int TransmitFractionOffset = 44;
		private const int NtpPacketLength = 48;
		protected internal const int ProtocolTime = 0;
		protected internal const int ProtocolNtp = 1;
		/// <summary>
		/// 0 means idle, 1 means read the time only, 2 means read the time and set the clock.
		/// </summary>
		private int pendingAction;
		private bool returnSecondsFraction;
		private NetClockComponent owner;
		protected internal int protocol = 1;
		private string timeText = "";
		private string localTimeText = "";
		private int port = 123;
		private string server = "pool.ntp.org";
		public NtpClient(Object component, Object parent):base(component, parent) {
			if (component is NetClockComponent) {
				owner = (NetClockComponent) component;
			}
			Initialize();
		}
		public override void ResetState() {
			Initialize();
		}
		private void Initialize() {
			SetTimeout(60);
			protocol = 1;
			pendingAction = 0;
			timeText = "";
			localTimeText = "";
			port = 123;
			server = "pool.ntp.org";
			returnSecondsFraction = false;
		}
		/// <summary>
		/// Action 2 also sets the system clock when the reply arrives.
		/// </summary>
		public void SyncNtp() {
			StartSync(2);
		}
		public void SyncTimeProtocol() {
			StartSync(1);
		}
		protected internal override string GetSettingValue(SettingEntry setting) {
			if (setting.NameMatches("ReturnSecondsFraction")) {
				// A bare setting reads the current flag; a setting with a value sets it and
				// returns an empty string.
				if (setting.IsBare()) {
					return returnSecondsFraction.ToString() ?? "";
				}
				returnSecondsFraction = setting.GetBool();
			} else {
				return base.GetSettingValue(setting);
			}
			return "";
		}
		public int GetPendingAction() {
			return pendingAction;
		}
		internal override void ClearResults() {
			timeText = localTimeText = "";
			base.ClearResults();
		}
		internal override void CancelSync() {
			lock (syncRoot) {
				base.CancelSync();
				timeText = localTimeText = "";
				PlatformHelper.PulseAll(syncRoot);
			}
		}
		public bool IsIdle() {
			return pendingAction == 0;
		}
		public void StartSync(int action) {
			Sync(action);
		}
		private void Sync(int action) {
			// Action 0 cancels instead of starting a request.
			if (action == 0) {
				CancelSync();
				return;
			}
			lock (syncRoot) {
				// The busy check and ClearResults run under the lock. Results must be cleared
				// because the wait loop below treats an empty timeText as no reply yet.
				if (pendingAction != 0) {
					throw new MailException(NtpBusyErrorCode, "Control is busy performing current action.");
				}
				ClearResults();
				pendingAction = action;
			}
			SetRemotePort(port);
			SetRemoteHost(server);
			PrepareTransport();
			ByteBuffer request = new ByteBuffer();
			try {
				if (protocol == 1) {
					// NTP client request of 48 bytes: the first byte, 27, sets version 3 and
					// client mode, and all other bytes are zero.
					request.AppendByte(27);
					for (int i = 1; i < NtpPacketLength; i++) {
						request.AppendByte(0);
					}
				} else {
					request.Append(TextUtil.GetBytes("time?"));
				}
				SetActive(true);
				SendBytes(request.ToArray());
				lock (syncRoot) {
					// Pumps events until ProcessResponse fills timeText.
					while (timeText.Length == 0) {
						DoEvents();
					}
				}
			}
			finally {
				// Reset even when sending fails, so later Syncs are not rejected as busy.
				pendingAction = 0;
				SetActive(false);
			}
		}
		public string GetLocalTimeText() {
			return localTimeText;
		}
		public string GetTimeText() {
			return timeText;
		}
		public int GetPort() {
			return port;
		}
		public void SetPort(int value) {
			port = value;
		}
		public string GetServer() {
			return server;
		}
		public void SetServer(string value) {
			server = value;
		}
		public int GetProtocol() {
			return protocol;
		}
		public void SetProtocol(int value) {
			// Only ProtocolTime (0) and ProtocolNtp (1) are accepted. Switching also sets the
			// standard port: 123 for NTP and 37 for Time.
			if (value < 0 || value > 1) {
				throw new MailException(202, "Invalid Protocol.");
			}
			protocol = value;
			if (value == 1) {
				SetPort(123);
			} else {
				SetPort(37);
			}
		}
		public override void HandleError(int errorCode, string description) {
			if (owner != null) {
				owner.FireError(errorCode, description);
			}
		}
		public override void ProcessResponse(byte[] data, string host, int remotePort) {
			try {
				// One reply completes the exchange, so the transport is deactivated first;
				// failures here are ignored.
				SetActive(false);
			} catch (MailException) {
				//ignore
			}
			// Time protocol replies hold only the 4-byte seconds at offset 0. NTP uses the
			// transmit timestamp at 40, with its fraction at 44.
			int secondsOffset = 0;
			int fractionOffset = -1;
			if (protocol == 1) {
				secondsOffset = TransmitTimestampOffset;
				fractionOffset = TransmitFractionOffset;
			}
			long seconds = TextUtil.ReadLong(data, secondsOffset, 4) & 0xffffffffL;
			long fraction = 0L;
			if (fractionOffset > 0 && data.Length >= fractionOffset + 4) {
				fraction = TextUtil.ReadLong(data, fractionOffset, 4) & 0xffffffffL;
				// The fraction of 2^32 is rounded to four decimal places: 2^31 gives (0.5 +
				// 0.00005) * 10000 = 5000.5, truncated to 5000.
				fraction = (long) ((((double) fraction) / 4.294967296E9 + 5E-05) * 10000.0);
			}
			System.Globalization.CultureInfo culture = new System.Globalization.CultureInfo("en-US", false);
			// Epoch 1900-01-01. The result has unspecified kind, which ToLocalTime treats as UTC.
			DateTime time = new DateTime(1900, 1, 1, 0, 0, 0, 0, culture.Calendar);
			time = time.AddMilliseconds((double) (seconds * 1000L));
			DateTime localTime = time.ToLocalTime();
			try {
				// Only the NTP sync action touches the clock, and only on Windows. A failure
				// becomes a warning rather than an exception, so the time text is still filled.
				if (pendingAction == 2) {
					if (PlatformInfo.IsWindows()) {
						SystemClock.SetLocalTime(localTime);
					}
				}
			} catch (Exception ex) {
				string message = "Could not set system time: " + MailException.GetMessage(ex);
				ReportError(new MailException(WarningCode, message));
			}
			// Writing timeText ends the wait loop in Sync.
			timeText = time.ToString("MM/dd/yyyy HH:mm:ss");
			if (returnSecondsFraction) {
				// The fraction is appended as four digits; 5000 gives ".5000".
				timeText = timeText + "." + fraction.ToString("d4");
			}
			localTimeText = localTime.ToString("MM/dd/yyyy HH:mm:ss");
		}
	}
}
