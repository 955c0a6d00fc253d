/*
 * Traces the path to a host one hop at a time and reports each hop to an Xab owner. o() sends a
 * 21-byte probe for each hop, tagged with a 24-bit id and the hop index. It then waits under the
 * wgj lock until tM, called for incoming replies, records a status for that hop, or until the hop
 * timeout passes. Each finished hop raises FireHop; when resolveAddresses is set, a lookup also
 * starts, and its callback raises FireHopResolved. While o() runs, the busy flag makes aQ reject a
 * new host.
 */
using System;

namespace ipw240T {
internal sealed class UZt : UZv {
	private int maxHops = 64;
	private int currentHop = 0;
	private int hopTimeout = 10;
	private int timeoutUnit = 1000;
	private int probeId = 0;
	/// <summary>
	/// Per-hop status: 0 pending, 1 set by types 0/129, 2 unreachable, 3 other reply types, 4 timed
	/// out.
	/// </summary>
	private int[] hopStatus = new int[256];
	private bool resolveAddresses = false;
	private AsyncCallback resolveCallback = null;
	private IAsyncResult[] resolveResults = new IAsyncResult[256];
	private int resolvedCount = 0;
	private XXw hops = new XXw();
	private bool busy = false;
	private Xab owner = null;

	internal UZt(Object component, Object context) : base(null, context) {
		if (component is Xab) {
			this.owner = (Xab) component;
		}
		this.resolveCallback = new AsyncCallback(this.OnHostResolved);
		this.DH();
	}

	public override void DH() {
		base.DH();
		this.maxHops = 64;
		this.currentHop = 0;
		this.hopTimeout = 10;
		this.timeoutUnit = 1000;
		this.probeId = 0;
		this.hopStatus = new int[256];
		this.resolveAddresses = false;
		this.resolvedCount = 0;
		this.hops = new XXw();
		this.busy = false;
		this.Yk(60);
		((UYo) this).T(true);
		if (Environment.OSVersion.Version.Major > 5) {
			this.af(true);
		}
	}

	/// <summary>
	/// Falls back to Environment.TickCount when XUD.h() is false, XaH.C() throws, or XaH.C()
	/// returns zero or less.
	/// </summary>
	private long GetTimestamp() {
		if (XUD.h()) {
			try {
				long timestamp = XaH.C();
				if (timestamp > 0L)
					return timestamp;
			} catch (Exception) {
			}
		}
		return Environment.TickCount;
	}

	protected internal override String Ys(XUL setting) {
		if (setting.N("HopTimeoutInMilliseconds")) {
			if (setting.J()) {
				return (this.timeoutUnit == 1).ToString();
			} else {
				// The timeout is hopTimeout * timeoutUnit, so the default 10 means 10000 ms, or
				// only 10 ms once this setting is true.
				this.timeoutUnit = (setting.b() ? 1 : 1000);
			}
		} else {
			return base.Ys(setting);
		}
		return "";
	}

	private void ResetHops() {
		this.currentHop = 0;
		for (int i = 0; i < 256; i++) {
			this.hopStatus[i] = 0;
		}
		this.hops.Clear();
	}

	public XXw E() {
		return this.hops;
	}

	public int h() {
		return this.maxHops;
	}

	internal void p(int value) {
		// Clamped to 0..255; p(300) stores 255. A stored 0 makes o() run up to 255 hops.
		this.maxHops = (value < 0 ? 0 : (value > 255 ? 255 : value));
	}

	internal int m() {
		return this.hopTimeout;
	}

	internal void h(int value) {
		this.hopTimeout = value;
	}

	/// <summary>
	/// base.uM is called only when the flag actually changes.
	/// </summary>
	private void SetBusy(bool value) {
		if (this.busy == value) {
			return;
		}
		this.busy = value;
		base.uM(value);
	}

	private bool IsBusy() {
		return this.busy;
	}

	public bool V() {
		return !busy;
	}

	protected override int HR() {
		// The base deadline is capped by the hop timeout in milliseconds. When the result is not
		// positive, the base value is used instead.
		int remaining = (int)(this.tkn + ((UYo) this).m() * this.tko - XXY.h());
		remaining = Math.Min(remaining, this.m() * this.timeoutUnit);
		if (remaining > 0) {
			return remaining;
		}
		return base.HR();
	}

	protected override bool Hc() {
		return false;
	}

	public override void aQ(String host) {
		if (host == null || host.Length == 0) {
			base.uM(false);
		} else {
			if (this.IsBusy()) {
				throw new XUZ(17312, "Busy performing current action.");
			}
			base.aQ(host);
		}
	}

	internal bool r() {
		return this.resolveAddresses;
	}

	internal void x(bool value) {
		this.resolveAddresses = value;
	}

	internal void o(String host) {
		this.aQ(host);
		this.cX();
		this.SetBusy(true);
		this.ResetHops();
		base.sU(host);
		if (this.vzh || this.wab != null && this.wab.AddressFamily == System.Net.Sockets.AddressFamily.InterNetworkV6) {
			this.OW(128);
		} else {
			this.OW(8);
		}
		Ot(0);
		// The low 24 bits go into probe[1..3], low byte first; probeId 0x123456 gives 0x56, 0x34,
		// 0x12. tM matches replies against this value.
		this.probeId = (int)(this.GetTimestamp() & 0xFFFFFF);
		byte[] probe = new byte[21];
		probe[1] = (byte)(this.probeId);
		probe[2] = (byte)(this.probeId >> 8);
		probe[3] = (byte)(this.probeId >> 16);
		for (int i = 4; i < (4 + 16); i++) {
			probe[i] = 42;
		}
		try {
			this.resolvedCount = 0;
			UZq hop = null;
			this.currentHop = 0;
			// A hop ends once the send succeeds or the send fails with 201; 135 retries after
			// DR(), and any other code is rethrown.
			for (; this.currentHop < (this.maxHops != 0 ? this.maxHops : 255) && base.Gu(); this.currentHop++) {
				hop = new UZq();
				this.hops.E(hop);
				this.resolveResults[this.currentHop] = null;
				probe[0] = (byte)(this.currentHop);
				an(this.currentHop + 1);
				hop.wbf = this.GetTimestamp();
				while (true) {
					try {
						this.F(probe, 0, probe.Length);
						break;
					} catch (XUZ ex) {
						if (ex.y() != 135 && ex.y() != 201) {
							throw ex;
						}
						lock (wgj) {
							this.DR();
						}
						if (ex.y() == 201) {
							break;
						}
					}
				}
				lock (wgj) {
					// The hop keeps waiting while its status is 0 and base.Gu() holds. When the
					// elapsed time exceeds the hop timeout, the hop is marked 4 with an empty
					// address.
					while (this.hopStatus[this.currentHop] == 0 && base.Gu()) {
						if (this.GetTimestamp() > hop.wbf + this.hopTimeout * this.timeoutUnit) {
							hop.o("");
							this.hopStatus[this.currentHop] = 4;
							break;
						}
						this.DR();
					}
					String message = "Hop " + Convert.ToString(this.currentHop);
					if (this.hopStatus[this.currentHop] == 4) {
						hop.C(-1);
						message += " timed out.";
						hop.N(17302);
						hop.x(message);
						this.et(17302, message);
						this.resolvedCount++;
					} else if (this.hopStatus[this.currentHop] == 2) {
						message += " destination unreachable.";
						hop.N(17303);
						hop.x(message);
						this.et(17303, message);
					} else if (this.hopStatus[this.currentHop] == 0) {
						this.resolvedCount++;
					}
					// A hop left without an address starts no lookup, so it is counted here too.
					if (this.hopStatus[this.currentHop] != 4 && this.hopStatus[this.currentHop] != 0 && hop.b().Length == 0) {
						this.resolvedCount++;
					}
					this.i(this.currentHop, hop.b(), hop.F());
				}
			}
		} finally {
			try {
				if (this.resolveAddresses) {
					lock (wgj) {
						// Waits until every hop is counted, either by the counting above or by
						// OnHostResolved, or until busy is cleared.
						while (this.resolvedCount < this.currentHop && this.IsBusy()) {
							this.DR();
						}
					}
				}
			}
			finally {
				SetBusy(false);
			}
		}
	}

	internal void i(int index, String address, int time) {
		// A lookup is started at most once per hop, and only for a non-empty address. The event
		// uses the 1-based hop number.
		if (this.resolveAddresses && address.Length > 0 && this.resolveResults[index] == null) {
			this.resolveResults[index] = System.Net.Dns.BeginResolve(address, this.resolveCallback, (Object) index);
		}
		this.h(index + 1, address, time);
	}

	private void OnHostResolved(IAsyncResult result) {
		int index = (int)result.AsyncState;
		// A result that is no longer stored for this index updates no hop, but it is still counted
		// so that o() can stop waiting.
		if (this.resolveResults[index] == result) {
			UZq hop;
			hop = (UZq)this.hops.b(index);
			try {
				System.Net.IPHostEntry entry = System.Net.Dns.EndResolve(result);
				hop.V(entry.HostName);
			} catch (Exception ex) {
				hop.V("Address could not be resolved. " + ex.Message);
			}
			this.U(index + 1, 0, hop.g());
		}
		lock (wgj) {
			this.resolvedCount++;
			XXa.OI(this.wgj);
		}
	}

	public override void tM(int type, int code, byte[] data, bool flag, String source, long elapsed) {
		long now = this.GetTimestamp();
		int hopIndex = 0;
		int id = 0;
		switch (type) {
			case 8:
				if (!A() && !this.N()) {
					return;
				}
				break;
			case 0:
			case 129:
				if (!A() && !this.N()) {
					if (data.Length < 4) {
						return;
					}
					// The id is rebuilt low byte first, matching the probe layout written in o().
					id = data[1] + (data[2] << 8) + (data[3] << 16);
					if (id != this.probeId) {
						return;
					}
				}
				hopIndex = data[0];
				this.hopStatus[hopIndex] = 1;
				break;
			case 1:
			case 3:
			case 11:
				if (!A() && !this.N()) {
					// The id sits at offset 29, or 49 when vzh is set, and the hop index is one
					// byte before it. The minimum lengths of 32 and 52 keep offset+2 within the
					// data.
					if (data.Length < (this.vzh ? 52 : 32)) {
						return;
					}
					int offset = 29 + (this.vzh ? 20 : 0);
					id = data[offset] + (data[offset + 1] << 8) + (data[offset + 2] << 16);
					if (id != this.probeId) {
						return;
					}
					hopIndex = data[offset - 1];
				} else {
					hopIndex = this.currentHop;
				}
				if (this.vzh) {
					this.hopStatus[hopIndex] = (type == 1 ? 2 : 3);
				} else {
					this.hopStatus[hopIndex] = (type == 3 ? 2 : 3);
				}
				break;
			default:
				return;
		}
		UZq hop = (UZq)this.hops.b(hopIndex);
		// The masked difference is taken as the round-trip time. When A() or N() holds and elapsed
		// is positive, elapsed is used instead.
		int time = (int)(((now - hop.wbf) & 0xFFFFFFFF));
		if (elapsed > 0 && (A() || this.N())) {
			time = (int)elapsed;
		}
		// A reply that arrives after the hop timeout marks the hop 4 and leaves its address and
		// time unset.
		if (time < this.hopTimeout * this.timeoutUnit) {
			hop.o(source);
			hop.C(time);
		} else {
			this.hopStatus[hopIndex] = 4;
		}
		// Status 1 calls base.uM(false), and base.Gu() is then checked by the hop loop in o().
		if (this.hopStatus[hopIndex] == 1) {
			base.uM(false);
		}
		XXa.OI(this.wgj);
	}

	public override void et(int code, String description) {
		if (this.owner != null) {
			this.owner.FireError(code, description);
		}
	}

	public void h(int hop, String address, int time) {
		if (this.owner != null && base.wge == null) {
			this.owner.FireHop(hop, address, time);
		}
	}

	public void U(int hop, int time, String hostName) {
		if (this.owner != null && base.wge == null) {
			this.owner.FireHopResolved(hop, time, hostName);
		}
	}

}

}
