/*
 * Sends ICMP echo requests, matches the replies or destination-unreachable messages to the request
 * that was sent, and reports each match to an owning `eeJ` through `FireResponse`. It also sends a
 * wake-up packet over a separate `eMS` socket. `w` builds the echo payload with an identifier and
 * send time. It then either returns right after sending or, when `b()` is nonzero and `c()` false,
 * pumps `TQ` until `jI` handles a matching response. `jI` records status, source and timing and
 * stores any unreachable code for `w` to raise as error 127. `Tf` restores the defaults and is run
 * by the constructor.
 */
namespace ipw240P {
using System;


internal sealed class eMy : eMM {
	private int unreachableCode = -1;
	private int identifier = 0;
	private long sentTime = 0L;
	private long responseTime = 0L;
	private string responseSource = "";
	private string responseStatus = "";

	// Read/Write properties.
	private int packetSize = 64;
	private int dataCharValue = -1;

	private eeJ owner = null;

	internal eMy(object owner, object sync) : base(null, sync) {
		if (owner is eeJ) {
			this.owner = (eeJ)owner;
		}
		Tf();
	}
	public override void Tf() {
		packetSize = 64;
		unreachableCode = -1;
		identifier = 0;
		sentTime = 0L;
		responseTime = 0L;
		responseSource = "";
		responseStatus = "";
		dataCharValue = -1;
		this.J(8);
		n(true);
		L = false;
		Wp(60);
	}

	/// <summary>
	/// Uses `eeu.vE()` only when `euP.X()` holds and the value is positive; any other case falls
	/// back to `Environment.TickCount`.
	/// </summary>
	private long CurrentTime() {
		if (euP.X()) {
			try {
				long time = eeu.vE();
				if (time > 0L) return time;
			} catch (Exception) {}
		}
		return (long)System.Environment.TickCount;
	}

	protected internal override string WB(euk property) {
		// Only reads of ResponseStatus are answered here; a write fails the first test, does not
		// match DataCharValue, and is passed to `base.WB`.
		if (property.P("ResponseStatus") && property.h()) {
			// only allow reads of this property here so we can Reject it.
			return responseStatus;
		} else {
			if (property.P("DataCharValue")) {
				if (property.h()) {
					return ((dataCharValue).ToString() != null) ? (dataCharValue).ToString() : "";
				}
				dataCharValue = property.P();
			}
			else {
				return base.WB(property);
			}
		}
		return "";
	}	

	internal int X() {
		return packetSize;
	}
	/// <summary>
	/// Clamps to 8..65515 and grows the base buffer when the size plus 4 exceeds `base.V()`; for
	/// example, 100 requires at least 104.
	/// </summary>
	internal void b(int size) {
		if (size < 8) size = 8;
		if (size > 65515) size = 65515;

		packetSize = size;

		if (size + 4 > base.V()) { // resize required
			aj(size + 4);
		}

	}

	protected override bool xa() {
		return true;
	}

	internal void J(int type) {
		this.rL(type);
	}
	internal int Y() {
		return c();
	}

	internal int m() {
		return identifier;
	}
	internal string V() { // srcip
		return responseSource;
	}
	internal int s() {
		return (int)responseTime;
	}
	internal string t() {
		return responseStatus;
	}

	internal bool o() {
		return ((!OK()) || (j <= 0));
	}

	internal void g(string host, string hardwareAddress) {
	// send a wake-up packet
		eMS socket = new eMS(null, xtx);
		// The layout is six 0xFF bytes, then the hardware address repeated 16 times starting at
		// offset 6; the packet goes to port 9.
		byte[] packet = new byte[102]; // 6 bytes 0xFF + 16 * 6 bytes address

		byte[] address = euT.JL(euT.J(8, hardwareAddress));

		for(int i = 0; i < 6; i++) // synchronization stream
			packet[i] = 0xFF;

		for(int i = 0; i < 16; i++) // 16 copies of the address.
			address.CopyTo(packet, 6 + (i * address.Length));

		socket.LV(host);
		socket.La(9);
		socket.vv(true);

		socket.m(packet);
	}

	internal void w(string host) {
		try {
		responseSource = "";
		if ((host == null) || (host.Length == 0)) {
			vv(false);
			return;
		}
		if (((MQM)this).b() != 0) {
			vv(false);
			n(true);
		}
		LV(host);
		
		// ipv6, icmp = we need a link local address.
		if (xlu || ((xml != null) && (xml.AddressFamily == System.Net.Sockets.AddressFamily.InterNetworkV6))) {
			if (this.Y() == (int)eMH.vf.imIPv4ICMP)
				this.J((int)eMH.vf.imIPv6ICMP);
		}
		 
		if (!OK() && ((((MQM)this).b() == 0) || ((eMN)this).c())) {
			n(false);
		}
		unreachableCode = -1;
		// Example with `packetSize` 64: 60 bytes, made of 4 identifier bytes, 4 send-time bytes
		// and 52 filler bytes. With `packetSize` 8 only the identifier fits, and with 9 just one
		// time byte is copied.
		byte[] data = new byte[packetSize - 4];
		sentTime = CurrentTime();
		// Mixes the send time, the previous identifier and this object's hash, so repeated pings
		// get different identifiers.
		identifier = (int)(((sentTime) + identifier) ^ GetHashCode());
		byte[] bytes = euT.t(identifier, 4);
		System.Array.Copy(bytes, 0, data, 0, bytes.Length); // identifier used for icmp identification
		if (dataCharValue < 0) {
			if (data.Length > 4) {
				bytes = euT.Jk(this.sentTime, 4);
				System.Array.Copy(bytes, 0, data, 4, System.Math.Min(data.Length - 4, 4)); // time sent.
			}
			for(int i = 8; i < data.Length; i++) // any remaining data
				data[i] = 0x2A; // characters '*'
		} else {
			for(int i = 4; i < data.Length; i++) // fill all available space.
				data[i] = (byte)dataCharValue;
		}
		if (!OK()) {
			vv(true);
		}
		Ty();
		q(data, 0, data.Length);
		// In this mode no response is awaited; replies arrive later through `jI`.
		if ((((MQM)this).b() == 0) || ((eMN)this).c()) return;
		lock(xtx) {
			while (OK()) {
				TQ();
			}
		}
		if (unreachableCode != -1) {
			string message = UnreachableMessage(unreachableCode);
			Sp(new euS(127, message));
		}
		} catch(System.Exception ex) {
			// Both times are zeroed on failure so a stale `s()` value is not reported.
			responseTime = sentTime = 0;
			throw ex;
		} finally {
			if ((((MQM)this).b() != 0) && OK() && !((eMN)this).c()) {
				vv(false);
			}
			gf();
		}
	}

	private string UnreachableMessage(int code) {
		switch(code) {
			case 0: return "Network unreachable.";
			case 1: return "Host unreachable.";
			case 2: return "Protocol unreachable.";
			case 3: return "Port unreachable.";
			case 4: return "Fragmentation needed and DF is set.";
			case 5: return "Source route failed.";
			case 6: return "Destination network down." ;
			case 7: return "Destination host unknown.";
			case 8: return "Source host isolated.";
			case 9: return "Communication with destination network administratively prohibited.";
			case 10: return "Communication with destination host administratively prohibited.";
			case 11: return "Network unreachable for this type of service.";
			case 12: return "Host unreachable for this type of service.";
			default: 
				return string.Format("Destination unreachable: {0}.", code);
		}
	}

	public override void jI(int type, int code, byte[] data, bool flag, string source, long elapsed) {
		int id = 0;
		int time = 0;
		string status = "";

		switch (type) {
			case 8: // echo request
			case 0: // successful echo response
			case 129: // ipv6 echo response
				// Incoming echo requests are handled only when `i()` or `base.o()` holds. When
				// `b()` is nonzero, only replies carrying this object's identifier are accepted.
				if (type == 8 && !i() && !base.o()) {
					return;
				}
				if (data.Length < 4) {
					return;
				}
				id = euT.JI(data, 0);
				if ((((MQM)this).b() != 0) && (id != identifier)) { // are packets sent by this class
					return;
				}
				time = dataCharValue < 0 && data.Length >= 8 ? euT.JI(data, 4) : 0; // useful if echo data contains a time sent.
				status = "OK";
				break;
			case 1: // destination unreachable
			case 3:
				// Needs at least 32 bytes, so the identifier can be read at offset 28.
				if(data.Length < 32) return; // need enough to identify what we sent.
				id = BitConverter.ToInt32(data, 28); // identification
				if ((((MQM)this).b() != 0) && (id != identifier))// are packets identified by this class
					return;
				unreachableCode = code;
				status = UnreachableMessage(unreachableCode);
				break;
			default: {
				return;
			}
		}
		responseTime = (int)((CurrentTime() - sentTime));
		responseSource = source;
		responseStatus = status;
		// Converts the send time echoed in the reply into a round-trip time; an `elapsed` above
		// zero overrides it under `i()` or `base.o()`.
		if(time != 0)
			time = (int)((CurrentTime() - time));
		if(elapsed > 0 && (i() || base.o()))
			time = (int)elapsed;
		R(id, source, status, time);
		// Mirrors the waiting condition in `w`, whose `OK()` loop this call follows.
		if ((((MQM)this).b() != 0) && !((eMN)this).c()) {
			vv(false);
		}
	}

	public override void FireError(int code, string description) {
		if (owner != null) {
			owner.FireError(code, description);
		}
	}
	public void R(int id, string source, string status, int time) {
		// Responses are forwarded only when there is an owner and `xtt` is null.
		if (owner != null && xtt == null) owner.FireResponse(id, source, status, time); 
	}
}
}
