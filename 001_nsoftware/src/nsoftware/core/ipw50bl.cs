/*
 * Traces the route to a host by sending 21-byte probes with an increasing hop index and matching
 * replies by a 24-bit id. a(string) runs the loop on the caller's thread. It sends each probe
 * through the base class, then waits under ho until the receive callback a(int, int, byte[], bool,
 * string) sets that hop's status, or until the hop timeout expires. Per-hop results live in
 * 256-slot arrays, and the getters take hop numbers starting at 1. Optional reverse lookups run
 * asynchronously and fill hostNames through OnResolved, and results reach the ipw50a9 owner when
 * one was given.
 */
namespace nsoftware.core {
	using System;
	using System.Net.Sockets;
	
	internal class ipw50bl:ipw50ae
	{
		internal const int ni = 0;
		internal const int nj = 1;
		internal const int nk = 2;
		internal const int nl = 3;
		internal const int nm = 4;
		private const int nn = 256;
		private const int no = 20;
		internal ipw50bl(Object owner, Object syncRoot):base(null, syncRoot)
		{
			// Every per-hop array has nn (256) slots; the trace loop uses at most 255 of them.
			hopStatus = new int[nn];
			hopTimes = new int[nn];
			hopAddresses = new String[nn];
			resolveResults = new IAsyncResult[nn];
			// If owner is not an ipw50a9, events stays null and the reporting methods below do
			// nothing.
			if (owner is ipw50a9)
			{
				events = (ipw50a9) owner;
			}
			hostNames = new System.Collections.ArrayList();
			s(60);
			// Defaults: at most 64 hops, 10 seconds per hop, and no name lookups.
			maxHops = 64;
			hopTimeout = 10;
			resolveNames = false;
			requestId = 0;
			resolveCallback = new AsyncCallback(OnResolved);
		}
		private int maxHops;
		private int hopCount;
		private int hopTimeout;
		private int requestId;
		private bool resolveNames;
		private AsyncCallback resolveCallback;
		private System.Collections.ArrayList hostNames;
		private ipw50a9 events;
		private long sendTime;
		private bool tracing;
		private int[] hopStatus;
		private int[] hopTimes;
		private String[] hopAddresses;
		private IAsyncResult[] resolveResults;
		private void  Reset()
		{
			hopCount = 0;
			for (int index = 0; index < nn; index++)
			{
				hopTimes[index] = 0;
				hopAddresses[index] = "";
				hopStatus[index] = 0;
				resolveResults[index] = null;
			}
			hostNames.Clear();
		}
		private bool HasPendingLookups()
		{
			for (int index = 0; index < nn; index++)
			{
				if (resolveResults[index] != null)
				{
					return true;
				}
			}
			return false;
		}
		private bool IsValidHop(int hop)
		{
			// Hop numbers start at 1, so hop 3 reads slot 2; 0 or any value past hopCount returns
			// the empty default.
			bool valid = (hop > 0 && !(hop > hopCount));
			return valid;
		}
		internal int c()
		{
			int count = hopCount;
			return count;
		}
		internal System.String f(int hop)
		{
			System.String address = IsValidHop(hop)?hopAddresses[hop-1]:"";
			return address;
		}
		internal System.String b(int hop)
		{
			System.String hostName = IsValidHop(hop)?(System.String) hostNames[hop-1]:"";
			return hostName;
		}
		internal int c(int hop)
		{
			int time = IsValidHop(hop)?hopTimes[hop-1]:0;
			return time;
		}
		internal int g()
		{
			int value = maxHops;
			return value;
		}
		internal void  d(int value)
		{
			// Values below 1 are raised to 1.
			maxHops = (value > 0?value:1);
		}
		internal int f()
		{
			int value = hopTimeout;
			return value;
		}
		internal void  e(int value)
		{
			hopTimeout = value;
		}
		private void  SetTracing(bool value)
		{
			// d(bool) is called only when the state actually changes.
			if (tracing == value)
			{
				return ;
			}
			tracing = value;
			d(value);
		}
		private bool IsTracing()
		{
			bool value = tracing;
			return value;
		}
		internal void  a(System.String host)
		{
			// An empty host ends tracing rather than starting it: d(false) is called and the
			// method returns.
			if (host == null || host.Length == 0)
			{
				d(false);
				return ;
			}
			if (IsTracing())
			{
				throw new ipw50ax(17312);
			}
			long start = nsoftware.core.j2cs.ipw50s.a();
			SetTracing(true);
			Reset();
			base.a(host);
			j(8);
			g(0);
			// The id is the low 24 bits of TickCount and goes into bytes 1-3, low byte first.
			// Example: 0x123456 gives 0x56, 0x34, 0x12. Bytes 4-19 are set to 42 and byte 20 stays
			// 0.
			requestId = (System.Environment.TickCount & 16777215);
			byte[] packet = new byte[21];
			packet[1] = (byte) ((uint) requestId & (uint) 255);
			packet[2] = (byte) (((uint) requestId & (uint) 65280) >> 8);
			packet[3] = (byte) (((uint) requestId & (uint) 16711680) >> 16);
			for (int index = 4; index < 20; index++)
				packet[index] = 42;
			try
			{
				// Stops after maxHops or 255 probes, whichever is smaller, or as soon as s() turns
				// false.
				for (hopCount = 0; hopCount < Math.Min(maxHops, nn - 1); hopCount++)
				{
					if (!s())
					{
						break;
					}
					// Byte 0 holds the zero-based hop index, which the receive callback reads back
					// from a reply to pick the hopStatus slot this loop waits on.
					packet[0] = (byte) hopCount;
					i((hopCount + 1));
					for (; ; )
					{
						try
						{
							base.a(packet);
							break;
						}
						catch (ipw50ax error)
						{
							// Error 135 is retried after a wait through b(start); any other error
							// ends the trace, and the finally blocks still run.
							if (error.b() != 135)
							{
								throw error;
							}
							lock (ho)
							{
								b(start);
							}
						}
					}
					sendTime = System.Environment.TickCount;
					lock (ho)
					{
						while (hopStatus[hopCount] == 0 && s())
						{
							// hopTimeout is in seconds and TickCount in milliseconds: with 10, the
							// hop gives up after 10000 ms, records the elapsed time and status 4,
							// and calls d(false).
							if (sendTime + (hopTimeout * 1000) < System.Environment.TickCount)
							{
								hopTimes[hopCount] = (int) (System.Environment.TickCount - sendTime);
								hopStatus[hopCount] = 4;
								d(false);
								break;
							}
							b(start);
						}
						// Reported for every hop, whether it was answered or not; this also adds
						// the hostNames entry for the hop.
						a(hopCount + 1, hopAddresses[hopCount], hopTimes[hopCount]);
					}
				}
			}
			finally
			{
				try
				{
					// With lookups on, the method returns only after every pending resolve has
					// cleared its slot; SetTracing(false) runs even if this wait throws.
					if (resolveNames)
					{
						lock (ho)
						{
							while (HasPendingLookups())
							{
								b(start);
							}
						}
					}
				}
				finally
				{
					SetTracing(false);
				}
			}
		}
		internal bool e()
		{
			bool value = resolveNames;
			return value;
		}
		internal void  b(bool value)
		{
			resolveNames = value;
		}
		internal void  b(System.String host)
		{
			a(host);
		}
		internal void  a(int hop, System.String address, int time)
		{
			// Adding one entry per reported hop keeps hostNames aligned with hop-1.
			hostNames.Add("");
			if (resolveNames && address != string.Empty)
			{
				// The hop number is the async state, so OnResolved knows which slot to fill.
				resolveResults[hop-1] = System.Net.Dns.BeginResolve(address, resolveCallback, hop);
			}
			b(hop, address, time);
		}
		private void  OnResolved(IAsyncResult result)
		{
			int index = ((System.Int32) result.AsyncState) - 1;
			// A result that no longer matches its slot, for example after Reset(), is ignored. A
			// failed lookup stores the error text in place of a name.
			if (resolveResults[index] == result)
			{
				try
				{
					System.Net.IPHostEntry entry = System.Net.Dns.EndResolve(result);
					hostNames[index] = entry.HostName;
				}
				catch (System.Exception error)
				{
					hostNames[index] = ("Address could not be resolved. " + error.Message);
				}
				a(index + 1, 0, (System.String) hostNames[index]);
				lock (ho)
				{
					resolveResults[index] = null;
					nsoftware.core.j2cs.ipw50b.a(ho);
				}
			}
		}
		public override void  a(int type, int code, byte[] data, bool complete, System.String address)
		{
			int hop, id;
			// Type ni reads the hop and id from bytes 0-3, sets status 1 and calls d(false). Types
			// nl and 11 read them from bytes 28-31 and set status 2 and 3. Replies that are too
			// short, or that carry another trace's id, are ignored.
			switch (type)
			{
				
				case ni: 
					if (data.Length < 4)
					{
						return ;
					}
					id = (((System.Int32) data[1]) & 255 | (((System.Int32) data[2]) & 255) << 8 | (((System.Int32) data[3]) & 255) << 16) & 16777215;
					if (id != requestId)
					{
						return ;
					}
					hop = data[0] & 255;
					hopStatus[hop] = 1;
					d(false);
					break;
				
				case nl: 
					if (data.Length < 32)
					{
						return ;
					}
					id = (((System.Int32) data[29]) & 255 | ((((System.Int32) data[30]) & 255) << 8) + ((((System.Int32) data[31]) & 255) << 16)) & 16777215;
					if (id != requestId)
					{
						return ;
					}
					hop = data[28] & 255;
					hopStatus[hop] = 2;
					break;
				
				case 11: 
					if (data.Length < 32)
					{
						return ;
					}
					id = (((System.Int32) data[29]) & 255 | ((((System.Int32) data[30]) & 255) << 8) + ((((System.Int32) data[31]) & 255) << 16)) & 16777215;
					if (id != requestId)
					{
						return ;
					}
					hop = data[28] & 255;
					hopStatus[hop] = 3;
					break;
				
				default: 
					return ;
				
			}
			// The hop index from the reply picks the slot, so a late reply for an earlier hop
			// updates that hop's address and time.
			hopAddresses[hop] = address;
			hopTimes[hop] = (int) (System.Environment.TickCount - sendTime);
			nsoftware.core.j2cs.ipw50b.a(ho);
		}
		public override void  d()
		{
		}
		public override void  a(ipw50ax error)
		{
			if (events != null)
			{
				// A null error is reported as code 0 with "OK".
				if (error == null)
				{
					events.a(0, nsoftware.core.j2cs.ipw50v.a("OK"));
				}
				else
				{
					events.a(error.b(), nsoftware.core.j2cs.ipw50v.a(error.Message));
				}
			}
		}
		public virtual void  b(int hop, System.String address, int time)
		{
			if (events != null)
			{
				events.a(hop, nsoftware.core.j2cs.ipw50v.a(address), time);
			}
		}
		public virtual void  a(int hop, int code, System.String hostName)
		{
			if (events != null)
			{
				events.a(hop, code, nsoftware.core.j2cs.ipw50v.a(hostName));
			}
		}
	}
}
