/*
 * Sends echo-style probes over a raw ping socket and turns the replies into response events and
 * errors for an owning component. RunProbeAsync builds a payload that starts with a fresh
 * per-probe token and sends it. When a timeout is set and the target is not a broadcast address,
 * it then keeps calling StartAsync while the socket stays active. DispatchReplyAsync checks each
 * reply against that token, records address, status and round-trip time, notifies the component
 * and deactivates the socket, so the loop's IsActive check stops it. PrepareAsync resets all
 * per-probe state and runs once from the constructor.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace TlsHandshake {
	internal class ProbeClient : RawPingSocket {
		/// <summary>
		/// Error code passed to ReportError when a probe ends with a stored unreachable code.
		/// </summary>
		public const int DefaultErrorCode = 127;

		private int token;

		private long startTime;

		private long roundTripTime;

		private IPingComponent component;

		/// <summary>
		/// -1 means no unreachable reply was seen for the current probe.
		/// </summary>
		private int unreachableCode = -1;

		private string lastAddress = "";

		private string lastStatus = "";

		private int packetSize = 64;

		/// <summary>
		/// -1 selects the default payload pattern; any other value fills the payload after the
		/// token, cast to a byte.
		/// </summary>
		private int dataCharValue = -1;

		internal ProbeClient(object owner, object context) : base(null, context) {
			// The owner receives events only if it implements IPingComponent; otherwise replies
			// and errors are dropped.
			if (owner is IPingComponent) {
				this.component = (IPingComponent)owner;
			}

			// Blocks until the defaults are applied, so the object is usable once constructed.
			Common.SyncExtensions.WaitSync(this.PrepareAsync());
		}

		public override async Task PrepareAsync() {
			this.packetSize = 64;
			this.unreachableCode = -1;
			this.token = 0;
			this.startTime = 0L;
			this.roundTripTime = 0L;
			this.lastAddress = "";
			this.lastStatus = "";
			this.dataCharValue = -1;
			// TTL starts at 8; RunProbeAsync raises it to 128 for IPv6 targets only while it still
			// equals 8.
			this.SetTtl(8);
			this.SetConnectionInProgress(true);
			this.PadPayload = false;
			this.SetTimeout8(60);
		}

		private long GetTicks() {
			// Prefers the native millisecond counter when it is available and returns a positive
			// value; on an exception or a non-positive value it falls back to
			// Environment.TickCount.
			if (LicenseChecker.IsNativeClockAvailable()) {
				try {
					long ticks = NativeMethods.GetTickCountMs();
					if (ticks > 0L) {
						return ticks;
					}
				} catch (Exception) {
				}
			}

			return Environment.TickCount;
		}

		protected internal override async Task<string> ProcessOptionAsync(ConfigEntry e) {
			// ResponseStatus can only be read; a non-flag entry falls through to the base class.
			if (e.KeyEquals("ResponseStatus") && e.IsFlag()) {
				return this.lastStatus;
			}

			if (e.KeyEquals("DataCharValue")) {
				if (e.IsFlag()) {
					return this.dataCharValue.ToString() ?? "";
				}

				this.dataCharValue = e.GetInt();
				return "";
			}

			return await base.ProcessOptionAsync(e);
		}

		internal int GetPacketSize() {
			return this.packetSize;
		}

		/// <summary>
		/// Clamps to 8..65515 (e.g. 70000 becomes 65515) and raises the maximum message size to
		/// size + 4 when the current limit is smaller.
		/// </summary>
		internal void SetPacketSize(int e) {
			if (e < 8) {
				e = 8;
			}

			if (e > 65515) {
				e = 65515;
			}

			this.packetSize = e;
			if (e + 4 > this.GetMaxPayloadSize()) {
				this.SetMaxMessageSize(e + 4);
			}
		}

		protected override bool ShouldUseLinkLocal() {
			return true;
		}

		internal void SetTtl(int e) {
			this.SetIcmpType(e);
		}

		internal int GetTtl() {
			return this.GetIcmpType();
		}

		internal int GetToken() {
			return this.token;
		}

		internal void SetToken(int e) {
			this.token = e;
		}

		internal string GetLastAddress() {
			return this.lastAddress;
		}

		internal int GetRoundTripTime() {
			return (int)this.roundTripTime;
		}

		internal string GetLastStatus() {
			return this.lastStatus;
		}

		internal bool IsConnectionLost() {
			// Counts as lost when the socket is inactive or the timeout is zero or negative.
			return !this.IsActive() || !(this.Timeout > 0);
		}

		internal async Task SendKeyAsync(string target, string keyMaterial) {
			AsyncDataChannel channel = new AsyncDataChannel(null, this.context);
			// 6 header bytes plus 16 copies of the key fill 102 bytes only for a 6-byte key; a
			// longer key makes Array.Copy throw.
			byte[] packet = new byte[102];
			byte[] keyBytes = StringUtil.HexToBytes(StringUtil.FilterChars(8, keyMaterial));
			for (int i = 0; i < 6; i++) {
				packet[i] = byte.MaxValue;
			}

			for (int j = 0; j < 16; j++) {
				Array.Copy(keyBytes, 0, packet, 6 + j * keyBytes.Length, keyBytes.Length);
			}

			await channel.SetRemoteHostAsync(target);
			channel.SetRemotePort(9);
			await channel.SetActiveAsync(true);
			await channel.SendAsync(packet);
		}

		internal async Task RunProbeAsync(string e) {
			try {
				try {
					this.lastAddress = "";
					// An empty or null target just deactivates the socket and sends nothing.
					if (e == null || e.Length == 0) {
						await this.SetActiveAsync(false);
						return;
					}

					// With a timeout, the socket is reopened for each probe.
					if (this.GetTimeout() != 0) {
						await this.SetActiveAsync(false);
						this.SetConnectionInProgress(true);
					}

					await this.SetRemoteHostAsync(e);

					if (this.useIPv6 || this.remoteAddress != null && this.remoteAddress.AddressFamily == System.Net.Sockets.AddressFamily.InterNetworkV6) {
						if (this.GetTtl() == 8) {
							this.SetTtl(128);
						}
					}

					if (!this.IsActive()) {
						if (this.GetTimeout() == 0 || this.IsBroadcastAddress()) {
							this.SetConnectionInProgress(false);
						}
					}

					this.unreachableCode = -1;
					byte[] payload = new byte[this.packetSize - 4];
					this.startTime = this.GetTicks();
					// + binds tighter than ^, so this is (startTime + token) XOR hash; e.g. 1000 +
					// 5 = 1005, XOR 3 gives 1006.
					this.token = (int)(this.startTime + this.token ^ this.GetHashCode());
					byte[] bytes = StringUtil.IntToBytes(this.token, 4);
					Array.Copy(bytes, 0, payload, 0, bytes.Length);
					// Default layout for packet size 64: 60 bytes, with token at 0-3, start time
					// at 4-7 and 42 in bytes 8-59.
					if (this.dataCharValue < 0) {
						if (payload.Length > 4) {
							bytes = StringUtil.LongToBytes(this.startTime, 4);
							Array.Copy(bytes, 0, payload, 4, System.Math.Min(payload.Length - 4, 4));
						}

						for (int i = 8; i < payload.Length; i++) {
							payload[i] = 42;
						}
					} else {
						for (int j = 4; j < payload.Length; j++) {
							payload[j] = (byte)this.dataCharValue;
						}
					}

					if (!this.IsActive()) {
						await this.SetActiveAsync(true);
					}

					this.ResetSession();
					await this.SendPayloadAsync(payload, 0, payload.Length);
					// With no timeout or a broadcast target, the probe only sends and does not
					// wait for a reply.
					if (this.GetTimeout() == 0 || this.IsBroadcastAddress()) {
						return;
					}

					while (this.IsActive()) {
						await this.StartAsync();
					}

					if (this.unreachableCode != -1) {
						string message = this.GetUnreachableMessage(this.unreachableCode);
						this.ReportError(new MailException(DefaultErrorCode, message));
					}

					payload = null;
				} catch (Exception) {
					// Clearing both values on failure keeps a stale round-trip time from being
					// reported.
					this.roundTripTime = this.startTime = 0L;
					throw;
				}
			} finally {
				// FinishOperation runs whether the probe succeeded, returned early or threw.
				if (this.GetTimeout() != 0 && this.IsActive() && !this.IsBroadcastAddress()) {
					await this.SetActiveAsync(false);
				}

				this.FinishOperation();
			}
		}

		private string GetUnreachableMessage(int e) {
			return e switch {
				0 => "Network unreachable.", 
				1 => "Host unreachable.", 
				2 => "Protocol unreachable.", 
				3 => "Port unreachable.", 
				4 => "Fragmentation needed and DF is set.", 
				5 => "Source route failed.", 
				6 => "Destination network down.", 
				7 => "Destination host unknown.", 
				8 => "Source host isolated.", 
				9 => "Communication with destination network administratively prohibited.", 
				10 => "Communication with destination host administratively prohibited.", 
				11 => "Network unreachable for this type of service.", 
				12 => "Host unreachable for this type of service.", 
				_ => string.Format("Destination unreachable: {0}.", (object)e), 
			};
		}

		public override async Task DispatchReplyAsync(int responseCode, int errorCode, byte[] reply, bool flag, string host, long durationTicks, CancellationToken cancelToken) {
			int replyToken = 0;
			int elapsed = 0;
			string status = "";
			switch (responseCode) {
				case 0:
				case 8:
				case 129: {
					// Code 8 counts only in the DLL modes; otherwise it is ignored.
					if (responseCode == 8 && !this.GetUseIcmpDll() && !this.GetUseIphlpDll()) {
						return;
					}

					if (reply.Length < 4) {
						return;
					}

					replyToken = StringUtil.ReadInt(reply, 0);
					// Without a timeout, replies are accepted whatever their token.
					if (this.GetTimeout() != 0 && replyToken != this.token) {
						return;
					}

					// Reads back the start time written at offset 4, which exists only in the
					// default payload.
					elapsed = this.dataCharValue < 0 && reply.Length >= 8 ? StringUtil.ReadInt(reply, 4) : 0;
					status = "OK";
					break;
				}
				case 1:
				case 3: {
					// Error replies carry the probe's token at offset 28, so shorter ones are
					// ignored.
					if (reply.Length < 32) {
						return;
					}

					replyToken = System.BitConverter.ToInt32(reply, 28);
					if (this.GetTimeout() != 0 && replyToken != this.token) {
						return;
					}

					this.unreachableCode = errorCode;
					status = this.GetUnreachableMessage(this.unreachableCode);
					break;
				}
				default:
					return;
			}

			this.roundTripTime = (int)(this.GetTicks() - this.startTime);
			this.lastAddress = host;
			this.lastStatus = status;
			if (elapsed != 0) {
				// Turns that echoed start time into an elapsed time measured against the current
				// ticks.
				elapsed = (int)(this.GetTicks() - elapsed);
			}

			// In the DLL modes, a positive duration supplied with the reply replaces the computed
			// elapsed time.
			if (durationTicks > 0L) {
				if (this.GetUseIcmpDll() || this.GetUseIphlpDll()) {
					elapsed = (int)durationTicks;
				}
			}

			await this.NotifyResponseAsync(replyToken, host, status, elapsed, cancelToken);
			if (this.GetTimeout() != 0 && !this.IsBroadcastAddress()) {
				// Deactivating here is what ends the StartAsync loop in RunProbeAsync.
				await this.SetActiveAsync(false);
			}
		}

		public override async Task RaiseErrorAsync(int errorCode, string message, CancellationToken cancelToken) {
			if (this.component != null) {
				await this.component.FireError(errorCode, message, cancelToken);
			}
		}

		public async Task NotifyResponseAsync(int responseCode, string address, string status, int elapsed, CancellationToken cancelToken) {
			// A set responseHandler suppresses the component's response event.
			if (this.component != null && this.responseHandler == null) {
				await this.component.FireResponse(responseCode, address, status, elapsed, cancelToken);
			}
		}
	}
}
