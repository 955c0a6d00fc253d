/*
 * Queries a time server by datagram, using either the Network Time Protocol or the Time protocol,
 * and can set the system clock from the reply. A public call such as SetTimeAsync goes through
 * SendCommandAsync to QueryTimeAsync. QueryTimeAsync marks the client busy, sends one request,
 * then keeps calling StartAsync until OnDatagramReceivedAsync has filled formattedTime from a
 * reply. Both paths share currentAction: it blocks a second query while one runs, and it tells the
 * receive handler whether to change the clock. Set the protocol, port, host and options before a
 * query starts; SetProtocol also resets the port.
 */
namespace TlsHandshake {
	using System;
	using System.Threading;
	using System.Threading.Tasks;
	using System.Globalization;
	using Common;

	/// <summary>
	///  The NtpClient type provides an interface to a network time client component.
	/// </summary>
	/// <remarks>
	///  The client queries a time server using either the Network Time Protocol or the Time protocol and reports the server time and the matching local time. It can also set the system clock to the time received.
	/// </remarks>
	internal class NtpClient : AsyncDataChannel {
		#region Constants
		/// <summary>
		/// Error code thrown when a query starts while another is still running.
		/// </summary>
		public const int MaxBusyCode = 1000;
		#endregion

		#region Constants and Variables

		const long EpochOffsetWithZone = 2208970800000L; // Diff between 1/1/1900 and 1/1/1970 in milliseconds, less the 5 hour offset
		const long TimeZoneOffset = 5L * 60L * 60L * 1000L; // 5 hours time zone offset difference
		const long EpochOffset = 2208988800000L; // Diff between 1/1/1900 and 1/1/1970 in milliseconds (no time zone offset)

		/// <summary>
		/// Values accepted by SetProtocol; anything outside 0 to 1 is rejected.
		/// </summary>
		protected internal const int ProtocolTime = 0;
		protected internal const int ProtocolNtp = 1;

		/// <summary>
		/// Actions stored in currentAction; ActionNone makes QueryTimeAsync interrupt instead of
		/// querying.
		/// </summary>
		const int ActionNone = 0;
		const int ActionGetTime = 1;
		const int ActionSetTime = 2;

		/// <summary>
		/// currentAction equals StateIdle (0) when no query runs, so GetMode returns 0 then and the
		/// running action otherwise.
		/// </summary>
		const int StateIdle = 0;
		const int StateSettingTime = 2;
		const int StateReserved = 5;

		/// <summary>
		/// Byte positions of fields in the 48-byte NTP packet; only the transmit time and its
		/// fraction are read from replies.
		/// </summary>
		const int OffsetStratum = 1;
		const int OffsetPoll = 2;
		const int OffsetPrecision = 3;
		const int OffsetRootDelay = 4;
		const int OffsetRootDispersion = 8;
		const int OffsetReferenceId = 12;
		const int OffsetReferenceTime = 16;
		const int OffsetOriginateTime = 24;
		const int OffsetReceiveTime = 32;
		const int OffsetTransmitTime = 40;
		const int OffsetTransmitFraction = 44;
		const int PacketLength = 48;

		protected internal int protocol = ProtocolNtp;

		int currentAction;
		bool returnSecondsFraction;
		IClockComponent component;

		string formattedTime = "";
		string localTime = "";
		int port = 123;
		string serverHost = "pool.ntp.org";
		#endregion

		#region Constructor
		public NtpClient(object owner, object options) : base(owner, options) {
			if (owner is IClockComponent) {
				component = (IClockComponent)owner;
			}

			Initialize();
		}

		public override System.Threading.Tasks.Task PrepareAsync() {
			Initialize();
			return System.Threading.Tasks.Task.CompletedTask;
		}

		/// <summary>
		/// Restores defaults. It runs from the constructor and again from PrepareAsync, so any
		/// earlier protocol, port, host or fraction setting is lost.
		/// </summary>
		void Initialize() {
			SetTimeout8(60);
			protocol = ProtocolNtp;
			currentAction = StateIdle;
			formattedTime = "";
			localTime = "";
			port = 123;
			serverHost = "pool.ntp.org";
			returnSecondsFraction = false;
		}
		#endregion

		#region State
		public int GetMode() {
			return currentAction;
		}

		internal override void ResetSession() {
			formattedTime = localTime = "";
			base.ResetSession();
		}

		/// <summary>
		/// Clears the results after the base interrupt so no earlier time is reported.
		/// </summary>
		internal override async System.Threading.Tasks.Task InterruptInternalAsync() {
			await base.InterruptInternalAsync().ConfigureAwait(false);
			formattedTime = localTime = "";
			NetworkHelpers.ResetHandle(syncRoot);
		}

		public bool IsIdle() { return(currentAction == StateIdle); }
		#endregion

		#region SetTime Method
		public async System.Threading.Tasks.Task SetTimeAsync() {
			await SendCommandAsync(ActionSetTime).ConfigureAwait(false);
		}
		#endregion

		#region GetTime Method
		public async System.Threading.Tasks.Task SyncTwiceAsync() {
			await SendCommandAsync(ActionGetTime).ConfigureAwait(false);
		}
		#endregion

		#region Config
		/// <summary>
		/// A flag query returns the current setting as bool text, such as "False"; an assignment
		/// stores it and returns an empty string. Other keys go to the base class.
		/// </summary>
		protected internal async override System.Threading.Tasks.Task<string> ProcessOptionAsync(ConfigEntry entry) {
			if (entry.KeyEquals("ReturnSecondsFraction")) {
				if (entry.IsFlag()) {
					return returnSecondsFraction.ToString();
				}
				returnSecondsFraction = entry.GetBool();
				return "";
			}

			return await base.ProcessOptionAsync(entry).ConfigureAwait(false);
		}
		#endregion

		#region Protocol

		public int GetProtocol() {
			return(protocol);
		}

		/// <summary>
		/// Also replaces the port with the protocol's usual one (123 or 37), so a custom port must
		/// be set after this call.
		/// </summary>
		public void SetProtocol(int value) {
			if(value < ProtocolTime || value > ProtocolNtp) {
				throw new MailException(202, "Invalid Protocol.");
			}
			protocol = value;

			if(value == ProtocolNtp) {
				SetPort(123);
			}
			else {
				SetPort(37);
			}
		}
		#endregion

		#region LocalTime
		public string GetLocalTime() {
			return(localTime);
		}
		#endregion

		#region ServerTime
		public string GetFormattedTime() {
			return(formattedTime);
		}
		#endregion

		#region Server
		public int GetPort() {
			return(port);
		}

		public void SetPort(int value) {
			port = value;
		}
		public string GetServerHost() {
			return(serverHost);
		}

		public void SetServerHost(string value) {
			serverHost = value;
		}

		#endregion

		#region Fire
		/// <summary>
		/// Errors are dropped when the owner is not an IClockComponent.
		/// </summary>
		public override async System.Threading.Tasks.Task RaiseErrorAsync(int code, string message, CancellationToken token) {
			if (component != null) {
				await component.FireError(code, message, token).ConfigureAwait(false);
			}
		}

		/// <summary>
		/// Blocks until the owner's asynchronous error handler finishes.
		/// </summary>
		public override void RaiseError(int code, string message) {
			if (component != null) {
				SyncExtensions.WaitSync(component.FireError(code, message, GetCancellationToken()));
			}
		}

		/// <summary>
		/// Reads the server's 32-bit count of seconds since 1900: from byte 0 for the Time
		/// protocol, or from the transmit timestamp at byte 40 for NTP. Stores it with the matching
		/// local time. The two result strings are written last, and QueryTimeAsync waits on
		/// formattedTime.
		/// </summary>
		public override async System.Threading.Tasks.Task OnDatagramReceivedAsync(byte[] data, string sourceHost, int sourcePort, CancellationToken token) {
			int offset;
			int fractionOffset;
			long seconds;
			long fraction;

			offset = 0;
			fractionOffset = -1;
			if (protocol == ProtocolNtp) {
				offset = OffsetTransmitTime;
				fractionOffset = OffsetTransmitFraction;
			}

			// A null or too short datagram (under 4 bytes, or under 44 for NTP) is ignored,
			// leaving formattedTime empty so the query keeps waiting.
			if (data == null || data.Length < offset + 4) {
				return;
			}

			// Stops listening once a usable reply arrives; a MailException here does not stop the
			// reply from being parsed.
			try {
				await SetActiveAsync(false).ConfigureAwait(false);
			} catch (MailException) {
			}

			// The mask keeps the value unsigned, 0 to 4294967295 seconds.
			seconds = StringUtil.ReadInt(data, offset, 4) & 0xFFFFFFFFL;

			fraction = 0;
			if (fractionOffset > 0 && data.Length >= fractionOffset + 4)  {
				fraction = StringUtil.ReadInt(data, fractionOffset, 4) & 0xFFFFFFFFL;
				// Scales the 32-bit fraction to ten-thousandths, rounded to nearest: 0x80000000
				// gives (0.5 + 0.00005) × 10000 = 5000.5, truncated to 5000.
				fraction = (long)(((double)fraction / (double)0x100000000L + 0.00005D) * (double)10000L);
			}

			CultureInfo culture = new CultureInfo("en-US", false);
			// The base date has Kind Unspecified, which ToLocalTime treats as UTC, so local is the
			// server time in the machine's zone.
			DateTime serverTime = new DateTime(1900, 1, 1, 0, 0, 0, 0, culture.Calendar);
			serverTime = serverTime.AddMilliseconds((double)(seconds * 1000));

			DateTime local = serverTime.ToLocalTime();
			try {
				// The clock changes only for ActionSetTime and when LicenseChecker.IsEnabled
				// returns true. A failure is reported as error 700 instead of thrown, so both
				// times are still stored.
				if (currentAction == ActionSetTime && LicenseChecker.IsEnabled()) {
					SystemClock.SetTime(local);
				}
			} catch (Exception ex) {
				string message = "Could not set system time: " + MailException.GetMessage(ex);
				ReportError(new MailException(700, message));
			}

			formattedTime = serverTime.ToString("MM/dd/yyyy HH:mm:ss");

			// With the ReturnSecondsFraction option the fraction is appended as four digits, so
			// 5000 gives ".5000".
			if (returnSecondsFraction) {
				formattedTime = formattedTime + "." + fraction.ToString("d4");
			}

			localTime = local.ToString("MM/dd/yyyy HH:mm:ss");
		}

		#endregion

		#region Command
		public async System.Threading.Tasks.Task SendCommandAsync(int action) {
			await QueryTimeAsync(action).ConfigureAwait(false);
		}
		#endregion

		#region Query
		/// <summary>
		/// Runs one query end to end. The busy check and the switch to the new action share the
		/// lock, so two concurrent calls cannot both start; the later one gets MaxBusyCode.
		/// </summary>
		async System.Threading.Tasks.Task QueryTimeAsync(int action) {
			int index;
			ByteBuffer request;
			Exception error;

			if (action == ActionNone) {
				await InterruptInternalAsync().ConfigureAwait(false);
				return;
			}

			lock (syncRoot) {
				if (currentAction != StateIdle) {
					throw new MailException(MaxBusyCode, "Control is busy performing current action.");
				}

				// Clears formattedTime so the wait loop below ends only on a new reply.
				ResetSession();
				currentAction = action;
			}

			SetRemotePort(port);
			SetRemoteHost(serverHost);

			request = new ByteBuffer();
			error = null;

			try {
				await ReapplyRemoteHostAsync().ConfigureAwait(false);
				if (protocol == ProtocolNtp) {

					// The NTP request is 48 bytes: this first header byte followed by 47 zeros.
					request.AppendByte(27);

					for (index = 1; index < PacketLength; index++) {
						request.AppendByte(0);
					}
				}
				else {
					byte[] query = StringUtil.EncodeLabel("time?");
					request.AppendBytes(query);
				}

				// Send to server.
				await SetActiveAsync(true).ConfigureAwait(false);
				await SendEncodedAsync(request.ToArray()).ConfigureAwait(false);

				// Each StartAsync call processes incoming data. The loop ends once
				// OnDatagramReceivedAsync has set formattedTime, or leaves through the catch if a
				// call throws.
				while (formattedTime.Length == 0) {
					await StartAsync().ConfigureAwait(false);
				}
			} catch (Exception ex) {
				error = ex;
			}

			// Cleanup runs on success and failure alike, so the client is idle again before any
			// error is rethrown.
			currentAction = StateIdle;
			await SetActiveAsync(false).ConfigureAwait(false);

			if (error != null) {
				// Rethrows the captured exception with its original stack trace.
				System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(error).Throw();
			}
		}

		#endregion

	}
}
