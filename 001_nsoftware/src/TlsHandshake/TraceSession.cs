/*
 * Runs a traceroute over ICMP echo probes. TraceAsync sends one probe per hop with a rising
 * time-to-live and stamps each probe with the hop index and a 24-bit sequence id. It then keeps
 * calling StartAsync until DispatchReplyAsync sets that hop's entry in hopStatus or the hop
 * timeout passes. An echo reply deactivates the base socket, which ends the hop loop. Each hop
 * gets a RecordItem in hops and raises a hop event. When resolveHostnames is set, reverse DNS
 * lookups run in the background, and finishedHops counts hops done so the final wait knows when
 * every lookup has finished.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Net.NetworkInformation;
using System.Security.Cryptography;
using System.Threading;
using System.Threading.Tasks;
using Common;
namespace TlsHandshake
{
	internal class TraceSession : RawPingSocket
	{
		internal const int ErrorBase = 17000;
		internal const int BusyErrorCode = ErrorBase + 312;
		internal const int TimeoutErrorCode = ErrorBase + 302;
		internal const int UnreachableErrorCode = ErrorBase + 303;
		internal const int StatusIdle = 0;
		internal const int StatusReceived = 1;
		internal const int StatusUnreachable = 2;
		internal const int StatusOther = 3;
		internal const int StatusTimedOut = 4;
		private const int MaxHopSlots = 256;
		private const int HeaderLength = 20;
		private int currentHop = 0;
		private int maxHops = 64;
		private int sequenceId;
		private int hopTimeout = 10;
		private int timeUnit = 1000;
		private bool resolveHostnames = false;
		private int[] hopStatus = new int[MaxHopSlots];
		private IAsyncResult[] pendingResolves = new IAsyncResult[MaxHopSlots];
		private int finishedHops = 0;
		private ITraceRouteEvents events;
		private ObjectList hops = new ObjectList();
		private bool running = false;
		internal TraceSession(object eventSink, object owner) : base(null, owner)
		{
			if (eventSink is ITraceRouteEvents)
			{
				events = (ITraceRouteEvents)eventSink;
			}
			// Blocks until PrepareAsync has reset every field, so a new session starts with the
			// same defaults as a re-prepared one.
			SyncExtensions.WaitSync(PrepareAsync());
		}
		public override async Task PrepareAsync()
		{
			await base.PrepareAsync();
			maxHops = 64;
			currentHop = 0;
			hopTimeout = 10;
			timeUnit = 1000;
			sequenceId = 0;
			hopStatus = new int[MaxHopSlots];
			resolveHostnames = false;
			finishedHops = 0;
			hops = new ObjectList();
			running = false;
			SetTimeout8(60);
			SetAbsoluteTimeout(true);
			if (Environment.OSVersion.Version.Major > 5)
			{
				SetUseIcmpDll(true);
			}
		}
		/// <summary>
		/// Uses the native millisecond tick count on Windows when it returns a positive value, and
		/// otherwise Environment.TickCount. Callers mask differences to 32 bits because either
		/// counter can wrap.
		/// </summary>
		private long GetTicks()
		{
			if (LicenseChecker.IsWindows())
			{
				try
				{
					long ticks = NativeMethods.GetTickCountMs();
					if (ticks > 0)
					{
						return ticks;
					}
				}
				catch (Exception)
				{
				}
			}
			return Environment.TickCount;
		}
		/// <summary>
		/// A query for HopTimeoutInMilliseconds returns whether hopTimeout is counted in
		/// milliseconds. A set picks the unit: 1 for milliseconds, 1000 for seconds. With the
		/// default hopTimeout of 10, that is a limit of 10 or 10000 ms.
		/// </summary>
		protected internal override async Task<string> ProcessOptionAsync(ConfigEntry entry)
		{
			if (entry.KeyEquals("HopTimeoutInMilliseconds"))
			{
				if (entry.IsFlag())
				{
					return (timeUnit == 1).ToString();
				}
				timeUnit = entry.GetBool() ? 1 : 1000;
				return "";
			}
			return await base.ProcessOptionAsync(entry);
		}
		public override async Task DispatchReplyAsync(int messageType, int code, byte[] payload, bool flag, string note, long elapsedTicks, CancellationToken cancellationToken)
		{
			long now = GetTicks();
			int hop = 0;
			switch (messageType)
			{
				// A type-8 message goes on with hop 0 only when a helper DLL is in use; otherwise
				// it is ignored.
				case 8:
					if (!(GetUseIcmpDll() || GetUseIphlpDll()))
					{
						return;
					}
					break;
				case 0:
				case 129:
					// On a raw socket the reply echoes the probe, so bytes 1-3 must rebuild
					// sequenceId little-endian. For example, 0x123456 arrives as 56 34 12. Byte 0
					// holds the hop index.
					if (!(GetUseIcmpDll() || GetUseIphlpDll()))
					{
						if (payload.Length < 4)
						{
							return;
						}
						if ((payload[1] | (payload[2] << 8) | (payload[3] << 16)) != sequenceId)
						{
							return;
						}
					}
					hop = payload[0];
					if (!IsValidHop(hop))
					{
						return;
					}
					hopStatus[hop] = StatusReceived;
					break;
				case 1:
				case 3:
				case 11:
					// An error reply quotes the sent probe, so its hop index and sequence sit
					// deeper in the payload, 29 bytes in and moved by HeaderLength for IPv6.
					// Helper-DLL replies carry no such quote and are credited to the hop being
					// probed.
					if (!(GetUseIcmpDll() || GetUseIphlpDll()))
					{
						if (payload.Length < 32)
						{
							return;
						}
						int offset = 29 + (useIPv6 ? HeaderLength : 0);
						if (payload.Length < offset + 3)
						{
							return;
						}
						if ((payload[offset] | (payload[offset + 1] << 8) + (payload[offset + 2] << 16)) != sequenceId)
						{
							return;
						}
						hop = payload[offset - 1];
					}
					else
					{
						hop = currentHop;
					}
					// Rejects indexes above the hop now being probed, so a reply can only settle
					// the hop being probed or one already finished.
					if (!IsValidHop(hop))
					{
						return;
					}
					// The unreachable type differs by family: 3 for ICMPv4 and 1 for ICMPv6. Any
					// other error type, such as time exceeded, is recorded as StatusOther.
					if (useIPv6)
					{
						hopStatus[hop] = messageType == 1 ? StatusUnreachable : StatusOther;
					}
					else
					{
						hopStatus[hop] = messageType == 3 ? StatusUnreachable : StatusOther;
					}
					break;
				default:
					return;
			}
			RecordItem record = (RecordItem)hops.Get(hop);
			// Masking to 32 bits keeps the difference right across a tick-counter wrap. A positive
			// round-trip time from a helper DLL replaces this measurement.
			int elapsed = (int)((now - record.timestamp) & 0xFFFFFFFFL);
			if (elapsedTicks > 0)
			{
				if (GetUseIcmpDll() || GetUseIphlpDll())
				{
					elapsed = (int)elapsedTicks;
				}
			}
			// The reply counts only within the hop limit. With hopTimeout 10 and timeUnit 1000, a
			// reply after 10500 ms marks the hop timed out and keeps no address.
			if (elapsed < (hopTimeout * timeUnit))
			{
				record.SetName(note);
				record.SetCount(elapsed);
			}
			else
			{
				hopStatus[hop] = StatusTimedOut;
			}
			// An echo reply means the target answered, so deactivating the socket ends the hop
			// loop in TraceAsync.
			if (hopStatus[hop] == StatusReceived)
			{
				await base.SetActiveAsync(false);
			}
		}
		public override async Task RaiseErrorAsync(int errorCode, string message, CancellationToken cancellationToken)
		{
			if (events != null)
			{
				await events.FireError(errorCode, message, cancellationToken);
			}
		}
		public virtual async Task RaiseHopAsync(int hopNumber, string address, int roundTrip, CancellationToken cancellationToken)
		{
			if (events != null && eventTarget == null)
			{
				await events.FireHop(hopNumber, address, roundTrip, cancellationToken);
			}
		}
		public virtual async Task RaiseHopResolvedAsync(int hopNumber, int sequence, string hostName, CancellationToken cancellationToken)
		{
			if (events != null && eventTarget == null)
			{
				await events.FireHopResolved(hopNumber, sequence, hostName, cancellationToken);
			}
		}
		/// <summary>
		/// Clears only statuses and records; each pendingResolves slot is cleared as its hop
		/// starts.
		/// </summary>
		private void ResetHops()
		{
			currentHop = 0;
			for (int i = 0; i < MaxHopSlots; i++)
			{
				hopStatus[i] = 0;
			}
			hops.Clear();
		}
		private bool IsValidHop(int hop)
		{
			return hop >= 0 && hop <= currentHop && hop < MaxHopSlots;
		}
		public ObjectList GetHops()
		{
			return hops;
		}
		public int GetCurrentHop()
		{
			return currentHop;
		}
		public int GetMaxHops()
		{
			return maxHops;
		}
		/// <summary>
		/// Negative values become 0, which TraceAsync treats as the 255-hop ceiling.
		/// </summary>
		internal void SetMaxHops(int value)
		{
			maxHops = value < 0 ? 0 : value;
		}
		internal int GetHopTimeout()
		{
			return hopTimeout;
		}
		internal void SetHopTimeout(int value)
		{
			hopTimeout = value;
		}
		/// <summary>
		/// Activates or deactivates the base socket only when the state actually changes.
		/// </summary>
		private async Task SetRunningAsync(bool value)
		{
			if (running == value)
			{
				return;
			}
			running = value;
			await base.SetActiveAsync(value);
		}
		private bool IsBusy()
		{
			return running;
		}
		public bool IsRunning()
		{
			return !running;
		}
		/// <summary>
		/// Waits for whichever ends sooner, the overall timeout or one hop's limit. With 5000 ms
		/// left overall and a 10000 ms hop limit, it returns 5000. If nothing is left, the base
		/// value is used.
		/// </summary>
		protected override int ComputeReplyTimeout()
		{
			int remaining = (int)((LastActivityTicks + (GetTimeout() * TimeoutInMilliseconds)) - Clock.NowMilliseconds());
			remaining = Math.Min(remaining, GetHopTimeout() * timeUnit);
			if (remaining > 0)
			{
				return remaining;
			}
			return base.ComputeReplyTimeout();
		}
		protected override bool ShouldUseLinkLocal()
		{
			return false;
		}
		/// <summary>
		/// An empty host only deactivates the socket. Any other host is refused with BusyErrorCode
		/// while a trace runs.
		/// </summary>
		public override void SetRemoteHost(string host)
		{
			if (host == null || host.Length == 0)
			{
				SyncExtensions.WaitSync(base.SetActiveAsync(false));
				return;
			}
			if (IsBusy())
			{
				throw new MailException(BusyErrorCode, "Busy performing current action.");
			}
			base.SetRemoteHost(host);
		}
		internal bool GetResolveHostnames()
		{
			return resolveHostnames;
		}
		internal void SetResolveHostnames(bool value)
		{
			resolveHostnames = value;
		}
		internal async Task TraceAsync(string target)
		{
			// The busy check in SetRemoteHost runs before running is set, so a second trace fails
			// before it can disturb the first.
			SetRemoteHost(target);
			ResetSession();
			await SetRunningAsync(true);
			ResetHops();
			await base.SetRemoteHostAsync(target);
			if (useIPv6 || (remoteAddress != null && remoteAddress.AddressFamily == AddressFamily.InterNetworkV6))
			{
				// Type 128 is the ICMPv6 echo request and type 8 the ICMPv4 one.
				SetIcmpType(128);
			}
			else
			{
				SetIcmpType(8);
			}
			SetIcmpCode(0);
			// Only three probe bytes carry the id, so it keeps the low 24 bits of the tick count.
			sequenceId = (int)(GetTicks() & 16777215);
			// Probe layout: byte 0 is the hop index, bytes 1-3 the sequence id and bytes 4-19
			// filler. Byte 20 stays zero.
			byte[] probe = new byte[21];
			probe[1] = (byte)sequenceId;
			probe[2] = (byte)(sequenceId >> 8);
			probe[3] = (byte)(sequenceId >> 16);
			int i;
			for (i = 4; i < HeaderLength; i++)
			{
				probe[i] = 42;
			}
			try
			{
				finishedHops = 0;
				RecordItem record = null;
				currentHop = 0;
				// Probes at most maxHops hops, capped at 255, or 255 when maxHops is 0. For
				// example, maxHops 64 sends TTLs 1 to 64.
				while (currentHop < ((maxHops != 0) ? Math.Min(maxHops, MaxHopSlots - 1) : MaxHopSlots - 1) && base.IsActive())
				{
					record = new RecordItem();
					hops.Add(record);
					pendingResolves[currentHop] = null;
					probe[0] = (byte)currentHop;
					SetTimeToLive(currentHop + 1);
					record.timestamp = GetTicks();
					ResetSession();
					while (true)
					{
						try
						{
							await SendPayloadAsync(probe, 0, probe.Length);
							break;
						}
						catch (MailException ex)
						{
							// Error codes 135 and 201 are retried after calling StartAsync; any
							// other code ends the trace. After code 201 the send is given up and
							// the hop still waits for its timeout.
							if (ex.GetErrorCode() != 135 && ex.GetErrorCode() != 201)
							{
								throw;
							}
							await StartAsync();
							if (ex.GetErrorCode() == 201)
							{
								break;
							}
						}
					}
					// Keeps calling StartAsync so replies reach DispatchReplyAsync. A hop with no
					// reply in time is cleared and marked timed out.
					while (hopStatus[currentHop] == StatusIdle && base.IsActive())
					{
						if (GetTicks() > record.timestamp + hopTimeout * timeUnit)
						{
							record.SetName("");
							hopStatus[currentHop] = StatusTimedOut;
							break;
						}
						await StartAsync();
					}
					string message = "Hop " + currentHop.ToString();
					if (hopStatus[currentHop] == StatusTimedOut)
					{
						record.SetCount(-1);
						message += " timed out.";
						record.SetRevision(TimeoutErrorCode);
						record.SetNotes(message);
						await RaiseErrorAsync(TimeoutErrorCode, message, GetCancellationToken());
						Interlocked.Increment(ref finishedHops);
					}
					else if (hopStatus[currentHop] == StatusUnreachable)
					{
						message += " destination unreachable.";
						record.SetRevision(UnreachableErrorCode);
						record.SetNotes(message);
						await RaiseErrorAsync(UnreachableErrorCode, message, GetCancellationToken());
					}
					// Any other hop left without a name starts no lookup, so it is counted here too.
					if (hopStatus[currentHop] != StatusTimedOut && record.GetName().Length == 0)
					{
						Interlocked.Increment(ref finishedHops);
					}
					else if (hopStatus[currentHop] == StatusIdle)
					{
						Interlocked.Increment(ref finishedHops);
					}
					await ProbeHopAsync(currentHop, record.GetName(), record.GetCount());
					currentHop++;
				}
			}
			finally
			{
				// The inner finally clears running even if waiting for lookups throws.
				try
				{
					if (resolveHostnames)
					{
						// Waits until one completion per probed hop is counted, so lookups finish
						// before the trace reports idle.
						while (finishedHops < currentHop && IsBusy())
						{
							await StartAsync();
						}
					}
				}
				finally
				{
					await SetRunningAsync(false);
				}
			}
		}
		/// <summary>
		/// Acts only while the slot still holds the token this lookup was started with.
		/// finishedHops is counted even when it does not act, so the final wait in TraceAsync can
		/// still end.
		/// </summary>
		private async Task ResolveHopNameAsync(int hopIndex, string address, Task pending)
		{
			if ((object)pendingResolves[hopIndex] == pending)
			{
				RecordItem record = (RecordItem)hops.Get(hopIndex);
				try
				{
					IPHostEntry entry = Dns.GetHostEntry(address);
					record.SetTitle(entry.HostName);
				}
				catch (Exception ex)
				{
					// A failed lookup is stored as text in the title rather than thrown.
					record.SetTitle("Address could not be resolved. " + ex.Message);
				}
				await RaiseHopResolvedAsync(hopIndex + 1, 0, record.GetTitle(), GetCancellationToken());
			}
			Interlocked.Increment(ref finishedHops);
		}
		internal async Task ProbeHopAsync(int hopNumber, string address, int roundTrip)
		{
			// The never-completed task serves only as an identity token for the slot. A lookup
			// starts at most once per slot, and it is launched without being awaited, so the hop
			// event below does not wait for DNS. Events number hops from 1.
			if (resolveHostnames && address.Length > 0 && pendingResolves[hopNumber] == null)
			{
				Task pending = new TaskCompletionSource<bool>().Task;
				pendingResolves[hopNumber] = pending;
				FlowSuppression.RunTask(async delegate
				{
					await ResolveHopNameAsync(hopNumber, address, pending);
				});
			}
			await RaiseHopAsync(hopNumber + 1, address, roundTrip, GetCancellationToken());
		}
	}
}
