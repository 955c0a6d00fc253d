/*
 * Traces the route to a host one hop at a time. l sends one probe per hop and waits under lock v
 * until mr, which handles incoming messages, records that hop's status and time and pulses v. mr
 * ties each reply to a probe through the 24-bit probeId and the hop-index byte carried in the
 * payload. When resolveNames is on, p starts an asynchronous DNS lookup for each hop address, and
 * OnHostResolved counts the finished lookups. The finally block in l waits for that count before
 * it clears busy.
 */
using System;
using zalveZo;


namespace zalveZo
{
	internal sealed class KCK : KXI
	{
		private int maxHops = 64;
		private int currentHop = 0;
		private int hopTimeout = 10;
		private int timeoutScale = 1000;
		private int probeId = 0;
		/// <summary>
		/// Per-hop state read by l and set by mr: 0 waiting, 1 reply that ends the trace through
		/// CL(false), 2 unreachable, 3 other replies, 4 timed out.
		/// </summary>
		private int[] hopStatus = new int[256];
		private bool resolveNames = false;
		private AsyncCallback resolveCallback = null;
		private IAsyncResult[] resolveResults = new IAsyncResult[256];
		/// <summary>
		/// Counts hops that need no lookup or whose lookup has finished; the finally block in l
		/// waits until it reaches currentHop.
		/// </summary>
		private int completedHops = 0;
		private KQl hops = new KQl();
		private int recordedHops = 0;
		private bool busy = false;
		private KCv owner = null;
		internal KCK(object obj, object impl)
			: base(null, impl)
		{
			if (obj is KCv)
				owner = (KCv)obj;
			resolveCallback = new AsyncCallback(OnHostResolved);
			xP();
		}
		public override void xP()
		{
			base.xP();

			maxHops = 64;
			currentHop = 0;
			hopTimeout = 10;
			timeoutScale = 1000;
			probeId = 0;
			hopStatus = new int[256];
			resolveNames = false;
			completedHops = 0;
			recordedHops = 0;
			hops = new KQl();
			busy = false;

			LI(60);
			((Jbm)this).D(true);
			if (Environment.OSVersion.Version.Major > 5)
			{
				this.o(true);
			}
		}

		/// <summary>
		/// Uses KCt.a() when KKz.M() holds and the result is positive; otherwise, including when it
		/// throws, falls back to Environment.TickCount.
		/// </summary>
		private long GetTimestamp()
		{
			if (KKz.M())
			{
				try
				{
					long freq = KCt.a();
					if (freq > 0)
						return freq;
				} catch (Exception) { }
			}
			return Environment.TickCount;
		}
		/// <summary>
		/// Reading HopTimeoutInMilliseconds returns "True" only when timeoutScale is 1. Writing it
		/// switches the scale, so hopTimeout 10 gives a limit of 10 instead of 10000 timestamp
		/// units.
		/// </summary>
		protected internal override string Lm(KQX setting)
		{
			if (setting.s("HopTimeoutInMilliseconds"))
			{
				if (setting.Cq())
				{
					return (this.timeoutScale == 1).ToString() ?? "";
				}
				else
				{
					timeoutScale = setting.Cd() ? 1 : 1000;
				}
			}
			else
			{
				return base.Lm(setting);
			}
			return "";
		}
		private void ResetHops()
		{
			currentHop = 0;
			for (int i = 0; i < 256; i++)
				hopStatus[i] = 0;
			recordedHops = 0;
			hops.Clear();
		}
		public KQl u()
		{
			return hops;
		}
		public int l()
		{
			return maxHops;
		}
		internal void c(int value)
		{
			// A negative value is stored as 0, and l treats 0 as the 255-hop cap.
			maxHops = (((value >= 0)) ? value : (0));
		}
		internal int B()
		{
			return this.hopTimeout;
		}
		internal void D(int value)
		{
			this.hopTimeout = value;
		}
		private void SetBusy(bool value)
		{
			if ((this.busy == value))
				return;
			this.busy = value;
			// CL is called only when the busy state actually changes.
			this.CL(value);
		}
		private bool IsBusy()
		{
			return this.busy;
		}
		public bool o()
		{
			return (!this.busy);
		}
		protected override int PI()
		{
			// The wait is what remains of base.f + T()*tpg after KQE.o(), capped at the hop
			// timeout; a result of zero or less falls back to the base.
			int timeout = (int)(base.f + this.T() * KCK.tpg - KQE.o());
			timeout = Math.Min(timeout, this.B() * this.timeoutScale);
			if (timeout > 0)
				return timeout;
			return base.PI();
		}
		protected override bool PU()
		{
			return false;
		}
		public override void GY(string host)
		{
			if ((((host == null) || (host.Length == 0))))
			{
				this.CL(false);
				return;
			}
			if (IsBusy())
				throw new KQQ(17312, "Busy performing current action.");
			base.GY(host);
		}
		internal bool y()
		{
			return resolveNames;
		}
		internal void e(bool value)
		{
			resolveNames = value;
		}
		internal void l(string host)
		{
			// Probe layout: byte 0 is the hop index, bytes 1–3 hold probeId, bytes 4–19 are filled
			// with 42, and byte 20 stays zero.
			byte[] array = new byte[21];

			this.GY(host);
			this.Ub();
			this.SetBusy(true);
			this.ResetHops();
			this.Cu(host);

			if (wco || wde != null && wde.AddressFamily == System.Net.Sockets.AddressFamily.InterNetworkV6)
				u(128);
			else
				u(8);

			n(0);

			// For example, a timestamp of 0x12345678 gives probeId 0x345678, stored as 0x78, 0x56
			// and 0x34 in bytes 1–3.
			probeId = (int)(GetTimestamp() & 0xffffff);
			array[1] = (byte)probeId;
			array[2] = (byte)(probeId >> 8);
			array[3] = (byte)(probeId >> 16);
			for (int i = 4; i < 20; i++)
				array[i] = 42;
			try
			{
				completedHops = 0;
				KCJ hop = null;
				// Runs for min(maxHops, 255) hops, or 255 when maxHops is 0, and stops early once
				// NC() is false.
				for (currentHop = 0; (currentHop < (((maxHops != 0)) ? (Math.Min(maxHops, 255)) : 255)) && this.NC(); currentHop++)
				{
					hop = new KCJ();
					this.hops.M(hop);
					recordedHops++;

					// Clearing the entry lets p start a fresh lookup for this index and makes
					// OnHostResolved ignore stale callbacks.
					resolveResults[currentHop] = null;
					array[0] = (byte)(currentHop);
					GP(currentHop + 1);

					hop.t = GetTimestamp();
					// After error 135 it waits on v and resends; after 201 it waits once and stops
					// sending for this hop; any other error propagates.
					for (; ; )
					{
						try
						{
							y(array, 0, array.Length);
							break;
						}
						catch (KQQ ex)
						{
							if ((((ex.c() != 135) && (ex.c() != 201))))
							{
								throw;
							}
							lock (v)
							{
								this.xI();
							}
							if ((ex.c() == 201))
								break;
						}
					}
					lock (v)
					{

						// Each wake checks the deadline; with no reply by hop.t +
						// hopTimeout*timeoutScale, the hop is marked 4 with an empty address.
						while (hopStatus[currentHop] == 0 && NC())
						{
							if (GetTimestamp() > hop.t + hopTimeout * timeoutScale)
							{
								hop.H("");
								hopStatus[currentHop] = 4;
								break;
							}
							this.xI();
						}

						string hopDescription = "Hop " + currentHop;
						if (hopStatus[currentHop] == 4) // Timeout
						{
							// A timed-out hop reports its time as -1.
							hop.s(-1);
							hopDescription += " timed out.";
							hop.K(17302);
							hop.e(hopDescription);
							tI(17302, hopDescription);
							completedHops++;
						}
						else if ((hopStatus[currentHop] == 2)) // DestUnreachable
						{
							hopDescription += " destination unreachable.";
							hop.K(17303);
							hop.e(hopDescription);
							tI(17303, hopDescription);
						}
						else if (hopStatus[currentHop] == 0)
						{
							completedHops++;
						}
						// A hop left without an address starts no lookup, so it is counted here too.
						if (hopStatus[currentHop] != 4 && hopStatus[currentHop] != 0 && hop.l().Length == 0)
						{
							completedHops++;
						}
						// The hop is reported with number index + 1.
						p(currentHop, hop.l(), hop.y());

					} // unlock
				}
			}
			finally
			{

				try
				{
					if (this.resolveNames)
					{
						lock (v)
						{
							// Each lookup started by p adds one to completedHops in
							// OnHostResolved, so this loop waits for them all or until busy
							// clears.
							while (completedHops < currentHop && this.IsBusy())
							{
								this.xI();
							}
						} // unlock
					}
				}
				finally
				{
					// busy is cleared even when sending throws.
					SetBusy(false);
				}
			}

		}

		internal void p(int hopIndex, string hostAddress, int time)
		{
			// At most one lookup per hop index, and only for a non-empty address.
			if ((resolveNames && ((hostAddress.Length > 0) && resolveResults[hopIndex] == null)))
			{
				IAsyncResult value = System.Net.Dns.BeginResolve(hostAddress, resolveCallback, hopIndex);
				resolveResults[hopIndex] = value;
			}

			this.n(hopIndex + 1, hostAddress, time);
		}
		private void OnHostResolved(IAsyncResult result)
		{
			int hopIndex = (int)result.AsyncState;
			// A callback that does not match the stored result leaves the hop alone but still adds
			// to completedHops.
			if ((resolveResults[hopIndex] == result))
			{
				KCJ hop = (KCJ)hops.R(hopIndex);
				try
				{
					System.Net.IPHostEntry hostEntry = System.Net.Dns.EndResolve(result);
					hop.R(hostEntry.HostName);
				}
				catch (Exception ex)
				{
					// When resolution fails, the failure text is stored in place of the host name.
					hop.R("Address could not be resolved. " + ex.Message);
				}
				c(hopIndex + 1, 0, hop.i());
			}
			lock (v)
			{
				completedHops++;
				// Wakes the loop in l that waits on v.
				KQd.s(v);
			}
		}
		public override void mr(int messageType, int code, byte[] data, bool flag, string remoteHost, long roundTripTime)
		{
			long now = GetTimestamp();
			int hopIndex = 0;
			int id = 0;
			switch (messageType)
			{
				case 8:
					// Type 8 is accepted only when base.y() or M() holds, and it is then mapped to
					// hop 0.
					if (!base.y() && !M())
						return;
					break;
				case 0:
				case 129:
					if (!base.y() && !M())
					{
						if (data.Length < 4)
							return;
						id = data[1] | data[2] << 8 | data[3] << 16;
						if ((id != probeId))
						{
							return;
						}
					}
					// data[0] is the echoed hop index; it must fall below recordedHops.
					if (data.Length < 1 || data[0] >= recordedHops)
						return;
					hopIndex = data[0];
					hopStatus[hopIndex] = 1;
					break;
				case 3:
				case 11:
				case 1:
					if (!base.y() && !M())
					{
						// The ids sit at offset 29, or 49 when wco is set, and the hop index is in
						// the byte before them. The lengths 32 and 52 cover the three id bytes.
						if (data.Length < (wco ? 52 : 32))
							return;
						int offset = 29 + (((wco)) ? 20 : 0);
						id = data[offset] | data[offset + 1] << 8 | data[offset + 2] << 16;
						if ((id != probeId))
						{
							return;
						}
						hopIndex = data[offset - 1];
					}
					else
						hopIndex = this.currentHop;
					if (hopIndex < 0 || hopIndex >= recordedHops || hopIndex >= hopStatus.Length)
						return;
					if ((wco))
					{
						// With wco, type 1 gives 2 (unreachable); otherwise type 3 does. Other
						// types give 3.
						hopStatus[hopIndex] = ((messageType == 1) ? 2 : 3);
						break;
					}

					hopStatus[hopIndex] = ((((messageType == 3)) ? 2 : 3));
					break;
				default:
					return;
			}
			KCJ hop = (KCJ)hops.R(hopIndex);
			// The difference is masked to 32 bits. When base.y() or M() holds, a positive
			// roundTripTime replaces it.
			int elapsed = (int)(now - hop.t & 0xFFFFFFFFL);
			if (roundTripTime > 0 && (base.y() || M()))
				elapsed = (int)(roundTripTime);
			// A reply that arrives after the limit marks the hop as timed out instead of recording
			// it.
			if (elapsed < hopTimeout * timeoutScale)
			{
				hop.H(remoteHost);
				hop.s(elapsed);
			}
			else
			{
				hopStatus[hopIndex] = 4;
			}
			if ((hopStatus[hopIndex] == 1))
			{
				CL(false);
			}
			KQd.s(v);
		}
		public override void tI(int code, string description)
		{
			if ((this.owner != null))
				this.owner.FireError(code, description);
		}
		public void n(int hopNumber, string hostAddress, int time)
		{
			// Hop events are suppressed while wjw is non-null.
			if ((((this.owner != null)) && (this.wjw == null)))
				this.owner.FireHop(hopNumber, hostAddress, time);
		}
		public void c(int hopNumber, int statusCode, string hostName)
		{
			if ((((this.owner != null)) && (this.wjw == null)))
				this.owner.FireHopResolved(hopNumber, statusCode, hostName);
		}
	}
}
