/*
 * Traces the route to a host by sending ICMP echo requests hop by hop, one at a time, and tracks a
 * state and a HopRecord for each hop. TraceAsync sends each probe and then polls _hopStates until
 * OnReplyReceived, running as the reply arrives, marks that hop replied, unreachable or expired,
 * or until the hop times out. Each finished hop goes through BeginHop, which raises the hop event
 * and can start a reverse DNS lookup whose callback raises the resolved event. _resolvedCount,
 * which the loop and the lookup callbacks both increment, lets TraceAsync wait for pending lookups
 * before it clears the busy flag.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
#pragma warning disable 1591

namespace FtpClient
{
	/**
	 * Traces a route to a host.
	 *
	 * The component works by sending ICMP echo requests with varying IP Time-to-Live values. 
	 * Since intermediate hops along a route are supposed to drop packets that have expired,
	 * the host at each hop can be identified.
	 * <br>
	 * Hops are identified by their IP address. In addition, after a hop
	 * is discovered, the IP address may be resolved to a host name using a reverse DNS lookup.
	 * The round trip time is also measured for each hop.
	 */
	internal class TracerouteSession : ProbeBase
	{
		#region Constants and Structures
		internal const int BaseErrorCode = 17000;
		internal const int BusyErrorCode = 17312;
		internal const int TimeoutErrorCode = 17302;
		internal const int UnreachableErrorCode = 17303;
		/// <summary>
		/// Hop states kept in _hopStates; each slot starts at StateIdle and is changed by reply
		/// handling or by a timeout.
		/// </summary>
		internal const int StateIdle = 0;
		internal const int StateReplied = 1;
		internal const int StateUnreachable = 2;
		internal const int StateTtlExpired = 3;
		internal const int StateTimedOut = 4;
		private const int MaxHopSlots = 256;
		private const int PayloadSize = 20;
		private const int SendTimedOutError = 135;
		private const int SendParameterError = 201;
		#endregion
		
		#region Constructors
		/// <summary>
		/// Events are kept only if the object implements ITracerouteEvents; otherwise _events stays
		/// null and the On* methods raise nothing.
		/// </summary>
		internal TracerouteSession(Object events, Object parent) : base(null, parent)
		{
			if (events is ITracerouteEvents)
				_events = (ITracerouteEvents)events;
			_resolveCallback = new System.AsyncCallback(OnResolveCompleted);
			FtpLogging.BackgroundTasks._Omc(ResetAsync());
		}
		#endregion

		#region Public Methods
		public override async Task ResetAsync()
		{
			await base.ResetAsync();
			
			_maxTtl = 64;
			_currentHop = 0;
			_timeoutSeconds = 10;
			_timeoutScale = 1000;
			_sessionId = 0;
			_hopStates = new int[MaxHopSlots];
			_resolveNames = false;
			_resolvedCount = 0;
			_hops = new FtpLogging.ObjectList();
			_busy = false;
			
			_TWi(60);
			_qLB(true);
			if (Environment.OSVersion.Version.Major > 5)
			{
				_z9F(true);
			}
		}
		
		public int GetMaxTtl()
		{
			return _maxTtl;
		}

		internal void SetMaxTtl(int value)
		{
			// Clamps the value to 0..255, so 300 becomes 255 and -5 becomes 0. A value of 0 makes
			// TraceAsync probe up to 255 hops.
			_maxTtl = value < 0 ? 0 : (value > 255 ? 255 : value);
		}
		
		internal int GetTimeoutSeconds()
		{
			return _timeoutSeconds;
		}
		internal void SetTimeoutSeconds(int value)
		{
			_timeoutSeconds = value;
		}

		public FtpLogging.ObjectList GetHops()
		{
			return _hops;
		}

		protected override int GetReceiveLimit()
		{
			// Takes the time left before a deadline built from base-class values and caps it at
			// the hop timeout (10 s × 1000 = 10000). If the result is not positive, the base limit
			// is used.
			int tt = (int)(_FKi + (_TeB() * _gWH) - FtpLogging.Clock._6eB());
			tt = Math.Min(tt, GetTimeoutSeconds() * _timeoutScale);
			return (tt > 0 ? tt : base.GetReceiveLimit());
		}

		protected override bool CanRetry()
		{
			return false;
		}

		public int GetCurrentHop()
		{
			return _currentHop;
		}

		internal bool GetResolveNames()
		{
			return _resolveNames;
		}
		
		internal void SetResolveNames(bool value)
		{
			_resolveNames = value;
		}

		/// <summary>
		/// An empty target does not change the stored target; a new target is refused while a trace
		/// is running.
		/// </summary>
		public override void SetTarget(string s)
		{
			if (string.IsNullOrEmpty(s))
			{
				FtpLogging.BackgroundTasks._Omc(_FGB(false));
				return;
			}
			if (_busy == true)
			{
				throw new OAuthException(BusyErrorCode, "Busy performing current action.");
			}
			base.SetTarget(s);
		}

		internal async Task TraceAsync(String target)
		{
			SetTarget(target);

			_ulH();
			await SetBusyAsync(true);

			ClearHops();
			await base._SeB(target);
				
			// Picks the ICMPv6 echo request type 128 for IPv6, otherwise the ICMPv4 echo request
			// type 8.
			if (_E6A || (_J0E != null && _J0E.AddressFamily == System.Net.Sockets.AddressFamily.InterNetworkV6))
			{
				_EAC(128);
			}
			else
			{
				_EAC(8);
			}
			_I3G(0);

			// The low 24 bits of the timestamp tag this trace. For example, 0x123456 is written as
			// bytes 56, 34, 12 at indexes 1 to 3. Index 0 will hold the hop index, indexes 4 to 19
			// hold '*' and index 20 stays zero.
			_sessionId = (int)(GetTimestamp() & 0xffffff);
			byte[] payload = new byte[21];
			payload[1] = (byte)_sessionId;
			payload[2] = (byte)(_sessionId >> 8);
			payload[3] = (byte)(_sessionId >> 16);
			for (int i = 4; i < PayloadSize; i++)
			{
				payload[i] = (byte)((int)'*');
			}

			try
			{
				_resolvedCount = 0;
				HopRecord record = null;
				_currentHop = 0;
				
				// When _maxTtl is 0 the limit falls back to 255 hops, which keeps hop indexes
				// inside the 256 state slots.
				while ((_currentHop < (_maxTtl != 0 ? _maxTtl : 255)) && base._zyc())
				{
					record = new HopRecord();
					_hops._C9e(record);
					// Clearing the slot lets BeginHop start a fresh lookup for this hop.
					_resolveResults[_currentHop] = null;
					// Replies echo this byte back, which is how OnReplyReceived maps a reply to
					// its hop.
					payload[0] = (byte) (char) _currentHop;
					_TE(_currentHop + 1);
					record.StartTime = GetTimestamp();

					while(true)
					{
						try
						{
							// Errors other than 135 and 201 end the trace. On 135 the loop waits
							// and resends. On 201 it waits once and stops sending, so the hop
							// later times out.
							await _p5D(payload, 0, payload.Length);
							break;
						}
						catch (OAuthException error)
						{
							if ((error._GhA() != SendTimedOutError) && (error._GhA() != SendParameterError))
							{
								throw;
							}
							await _mDE();
							if (error._GhA() == SendParameterError)
								break;
						}
					}
					
					while(_hopStates[_currentHop] == StateIdle && base._zyc())
					{ 
						// With _timeoutScale at 1000, a timeout of 10 gives a 10000 limit against
						// millisecond timestamps.
						if(GetTimestamp() > (record.StartTime + _timeoutSeconds * _timeoutScale))
						{
							record.SetHost("");
							_hopStates[_currentHop] = StateTimedOut;
							break;
						}
						await _mDE();
					}
					string message = "Hop " + _currentHop;

					// Timed-out hops keep an empty host, so BeginHop starts no lookup for them.
					// The count is incremented here instead, so the final wait can finish.
					if (_hopStates[_currentHop] == StateTimedOut)
					{
						record.SetElapsed(-1);
						message += " timed out.";
						record.SetStatus(TimeoutErrorCode);
						record.SetMessage(message);
						OnError(TimeoutErrorCode, message);
						System.Threading.Interlocked.Increment(ref _resolvedCount);
					}
					else if (_hopStates[_currentHop] == StateUnreachable)
					{
						message += " destination unreachable.";
						record.SetStatus(UnreachableErrorCode);
						record.SetMessage(message);
						OnError(UnreachableErrorCode, message);
					}
					else if (_hopStates[_currentHop] == StateIdle)
					{
						System.Threading.Interlocked.Increment(ref _resolvedCount);
					}
					BeginHop(_currentHop, record.GetHost(), record.GetElapsed());
					_currentHop++;
				}
				record = null;
			}
			finally
			{
				try
				{
					// Waits while still busy until every hop has either finished its name lookup
					// or been counted as needing none. The busy flag is cleared even if the trace
					// throws.
					while (_resolveNames && _resolvedCount < _currentHop)
					{
						if (IsBusy())
						{
							await _mDE();
							continue;
						}
						break;
					}
				}
				finally
				{
					await SetBusyAsync(false);
				}
			}
		}
		#endregion

		#region Event Firing Methods
		public override void OnError(int statusCode, string description)
		{
			if (_events != null)
				_events.FireError(statusCode, description);
		}

		public virtual void OnHop(int hopNum, string ipAddress, int rtt)
		{
			// Hop events fire only while _eHI is null.
			if (_events != null && _eHI == null)
				_events.FireHop(hopNum, ipAddress, rtt);
		}

		public virtual void OnHopResolved(int hopNum, int statusCode, string hostname)
		{
			if (_events != null && _eHI == null)
				_events.FireHopResolved(hopNum, statusCode, hostname);
		}

		#endregion
		
		#region Base Overrides

		/// <summary>
		/// Handles ICMP messages that arrive during a trace. Echo replies (0 for IPv4, 129 for
		/// IPv6) carry the probe data directly. Error messages (3 or 11 for IPv4, 1 or 3 for IPv6)
		/// quote the probe at an offset that is 20 bytes further in for IPv6. Unless _d1G() or
		/// _oge() is set, messages whose session bytes don't match _sessionId are ignored.
		/// </summary>
		public override void OnReplyReceived(int type, int code, byte[] data, bool flag, string address, long elapsed)
		{
			long now = GetTimestamp();
			int hop = 0;

			switch (type)
			{
				case 8:
					// Echo requests are accepted only when _d1G() or _oge() is set. They change no
					// state and use hop 0.
					if (!(_d1G() || _oge()))
						return;
					break;
				case 0:
				case 129:
					if (!_d1G() && !_oge())
					{
						if (data.Length < 4)
							return;
						if ((data[1] | data[2] << 8 | data[3] << 16) != _sessionId)
							return;
					}
					hop = data[0];
					_hopStates[hop] = StateReplied;
					break;
				case 1:
				case 3:
				case 11:
					if (!_d1G() && !_oge())
					{
						if (data.Length < 32 + (_E6A ? PayloadSize : 0))
							return;
						int offset = 29 + (_E6A ? PayloadSize : 0);
						if ((data[offset] | data[offset + 1] << 8 | data[offset + 2] << 16) != _sessionId)
							return;
						hop = data[offset - 1];
					}
					else
					{
						// With no quoted probe to read, the reply is credited to the hop being
						// waited on.
						hop = _currentHop;
					}
					// Type 1 in ICMPv6 and type 3 in ICMPv4 mean destination unreachable. The
					// other error type in each case means the TTL expired.
					if (_E6A)
						_hopStates[hop] = type == 1 ? StateUnreachable : StateTtlExpired;
					else
						_hopStates[hop] = type == 3 ? StateUnreachable : StateTtlExpired;
					break;
				default:
					return;
			}

			HopRecord record = (HopRecord)_hops._NtC(hop);
			// The time is masked to 32 bits, so a TickCount wrap still gives a small difference. A
			// time of 12000 against a 10000 limit marks the hop timed out and does not record the
			// address.
			int rtt = (int)((now - record.StartTime) & 0xFFFFFFFFL);
			if (elapsed > 0 && (_d1G() || _oge()))
			{
				rtt = (int)elapsed;
			}
			if (rtt < _timeoutSeconds * _timeoutScale)
			{
				record.SetHost(address);
				record.SetElapsed(rtt);
			}
			else
			{
				_hopStates[hop] = StateTimedOut;
			}
			// Only an echo reply from the target, not a TTL expiry, triggers this base call.
			if (_hopStates[hop] == StateReplied)
			{
				FtpLogging.BackgroundTasks._Omc(base._FGB(false));
			}
		}

		private async Task SetBusyAsync(Boolean active)
		{
			// Returns early when the flag is unchanged, so the base call runs only on an actual
			// change.
			if (_busy == active)
				return;
			_busy = active;
			
			await base._FGB(active);
		}

		public Boolean IsIdle()
		{
			return !_busy;
		}
		
		private bool IsBusy()
		{
			return _busy;
		}

		#endregion
		
		#region Private
		private int _maxTtl = 64;
		private int _currentHop;
		private int _timeoutSeconds = 10;
		private int _timeoutScale = 1000;
		private int[] _hopStates = new int[256];
		/// <summary>
		/// One pending reverse lookup per hop index; the callback compares against this slot to
		/// ignore results that have been replaced.
		/// </summary>
		private IAsyncResult[] _resolveResults = new IAsyncResult[256];
		private FtpLogging.ObjectList _hops = new FtpLogging.ObjectList();
		private int _sessionId;
		private bool _resolveNames;
		private AsyncCallback _resolveCallback;
		/// <summary>
		/// Updated with Interlocked because lookup callbacks increment it from other threads.
		/// </summary>
		private int _resolvedCount;
		private bool _busy;
		private ITracerouteEvents _events;

		private void ClearHops()
		{
			_currentHop = 0;
			for (int i = 0; i < MaxHopSlots; i++)
				_hopStates[i] = 0;

			_hops.Clear();
		}

		/// <summary>
		/// Starts a reverse lookup only if name resolution is on, the address is not empty and no
		/// lookup is pending for the slot. Hop numbers passed to events are 1-based.
		/// </summary>
		internal void BeginHop(int hopIndex, String ipAddress, int rtt)
		{
			if (_resolveNames)
			{
				if (ipAddress.Length > 0)
				{
					if (_resolveResults[hopIndex] == null)
						_resolveResults[hopIndex] = Dns.BeginResolve(ipAddress, _resolveCallback, hopIndex);
				}
			}

			OnHop(hopIndex + 1, ipAddress, rtt);
		}

		private void OnResolveCompleted(IAsyncResult result)
		{
			// A result no longer stored in its slot is skipped but still counted, so the wait in
			// TraceAsync can end.
			int hopIndex = (int)result.AsyncState;
			if (_resolveResults[hopIndex] == result)
			{
				HopRecord record;
				record = (HopRecord) _hops._NtC((int) hopIndex);
				try
				{
					IPHostEntry entry = Dns.EndResolve(result);
					record.SetAddress(entry.HostName);
				}
				catch (Exception ex)
				{
					// A failed lookup stores the error text as the name and still reports status
					// 0.
					record.SetAddress("Address could not be resolved. " + ex.Message);
				}
				
				OnHopResolved(hopIndex + 1, 0, record.GetAddress());
			}
			System.Threading.Interlocked.Increment(ref _resolvedCount);
		}

		private long GetTimestamp()
		{
			if (Defaults._G8C())
			{
				try
				{
					long timestamp = DomainLocator._SRE();
					if (timestamp > 0)
						return timestamp;
				}
				catch (Exception) { }
			}
			// TickCount counts milliseconds and wraps. It is used when the other source is off,
			// throws, or returns a value that is not positive.
			return Environment.TickCount;
		}


		protected internal override async Task<string> QueryOptionAsync(ConfigLine line)
		{
			// Reading this option returns "True" when timeouts are in milliseconds (scale 1).
			// Setting it switches between scale 1 and 1000, so a timeout of 500 means 500 ms or
			// 500 s.
			if (line._I0d("HopTimeoutInMilliseconds"))
			{
				if (line._odf())
					return (_timeoutScale == 1).ToString();
				_timeoutScale = line._irB() ? 1 : 1000;
				return "";
			}
			return await base.QueryOptionAsync(line);
		}

		private bool IsHopInRange(int hopIndex)
		{
			return hopIndex > 0 || hopIndex <= _currentHop;
		}

		#endregion
	}
}
