/*
 * Adapts a socket-server base class to WebSocket connections and relays their activity to an sRj
 * owner. Each socket handed to bb is wrapped in its own ssy stream, and per-connection operations
 * look that stream up again through GetStream. Settings such as the close code, frame size and log
 * level are read or written by name through bk. The streams call back into the Fire-forwarding
 * methods at the end, which reach the owner only when one was supplied, and log messages pass a
 * level filter first.
 */
using System;
using System.Net.Sockets;
using System.Collections.Generic;
using ipw240x;

namespace ipw240x {
internal sealed class ssF : Fw {
	/// <summary>
	/// Status code and text used by the next tZ disconnect; tZ resets them to -1 and empty
	/// afterwards, so a value set through bk applies to one disconnect only.
	/// </summary>
	private int disconnectCode = -1;
	private string disconnectDescription = "";
	private int maxFrameSize = 131072;
	private bool bufferMessage = false;
	private bool waitForCloseResponse = true;
	private bool enableDeflate = true;
	private int currentLogLevel = 1;

	/// <summary>
	/// Stays null when the constructing object is not an sRj, and in that case every event method
	/// below does nothing.
	/// </summary>
	private sRj owner = null;

	//Constructor
	public ssF(object obj, object _context) : base(obj, _context)
	{
		if (obj is sRj) {
			owner = (sRj)obj;
		}

		this.g(60);
		this.D(false);

		ResetLogLevel();
	}

	public override void bQ(string text)
	{
		base.bQ(text);
		this.D(saE.aO(((NN)this).f(), "GardeLia"));
	}

	public void y(string msg, string evt) {
		this.D(msg, 1, evt, "Info");
	}

	public void D(string msg, int logLevel, string evt, string type) {
		// Messages whose level exceeds the current level are dropped; with the default level 1,
		// level-1 messages from y pass and higher levels do not.
		if (logLevel > this.currentLogLevel) { return; }
		this.E(msg, logLevel, evt, type);
	}

	public void D(bool v) {
		// Maps true to 1 and false to 3 for jF; D() reads back by testing against 3, so any stored
		// value other than 3 reads as true.
		this.jF(v ? 1 : 3);
	}

	public bool D() {
		return (this.sC() != 3);
	}

	/* Other Properties */
	public int f() {
		return maxFrameSize;
	}

	public bool m() {
		return bufferMessage;
	}

	public bool S() {
		return this.waitForCloseResponse;
	}

	public bool L() {
		return enableDeflate;
	}

	public override int CR() {
		return this.currentLogLevel;
	}

	public override void bV(int v) {
		this.currentLogLevel = v;
	}

	public override void bs(object instance, string newtext) {
		GetStream(instance).O(newtext);
	}

	public void a(object obj, bool newval) {
		GetStream(obj).e(newval);
	}

	public override void Z(object instance, string newtype) {
		GetStream(instance).c(newtype);
	}

	public override void tZ(object instance) {
		try {
			// The finally block clears the stored code and text even when P throws.
			GetStream(instance).P(disconnectCode, disconnectDescription, true);
		}
		finally {
			disconnectCode = -1;
			disconnectDescription = "";
		}
	}

	public void f(object instance) {
		ssy eventStream = GetStream(instance);

		// A missing stream for instance is ignored rather than dereferenced.
		if (eventStream != null) {
			eventStream.v();
		}
	}

	/* Cache */
	protected internal override NF bb(Socket s, string RemoteHost) {
		// The returned context is what GetStream later casts back to ssy, so each socket keeps its
		// own stream object bound to this server.
		ssy ctx = new ssy(this, s, this.aff, RemoteHost);
		ctx.qc(this.k);

		return ctx;
	}

	protected internal override string bk(saF val) {
		if (val.w("DisconnectStatusCode")) {
			// For each named setting, val.m() selects reading, which returns the current value as
			// text; otherwise the value from val is stored and an empty string is returned.
			if (val.m()) return ("" + disconnectCode);
			disconnectCode = val.u();
		}
		else if (val.w("DisconnectStatusDescription")) {
			if (val.m()) return (disconnectDescription);
			disconnectDescription = val.L();
		}
		else if (val.w("MaxFrameSize")) {
			if (val.m()) return ("" + maxFrameSize);
			maxFrameSize = val.u();
		}
		else if (val.w("BufferMessage")) {
			if (val.m()) return ("" + bufferMessage);
			bufferMessage = val.j();
		}
		else if (val.w("WaitForCloseResponse")) {
			if (val.m()) return ("" + waitForCloseResponse);
			waitForCloseResponse = val.j();
		}
		else if (val.w("EnablePermessageDeflate")) {
			if (val.m()) return ("" + enableDeflate);
			enableDeflate = val.j();
		}
		else if (val.w("LogLevel")) {
			if (val.m()) {
				return ("" + this.CR());
			}
			this.bV(val.u());			
		}
		else if (val.w("MessageLength"))
		{
			// MessageLength and MaxLineLength are per connection: val.f() names the connection,
			// and when no stream matches, both reading and writing do nothing and return an empty
			// string.
			ssy stream = this.GetStream(val.f() ?? "");

			if (stream != null) {
				if (val.m()) {
					return ("" + stream.g());
				}
				stream.w(val.u());
			}
		}
		else if (val.w("MaxLineLength"))
		{
			ssy stream = this.GetStream(val.f() ?? "");

			if (stream != null) {
				if (val.m()) {
					return "" + stream.H();
				}
				stream.m(val.u());
			}
		}
		else
			return base.bk(val);

		return "";
	}

	/* EventStream - Start */
	protected internal override void Ys(object esObj) {
		ssy es = (ssy)esObj;

		// The stream is started with r and the start is logged before S(true, false) runs under
		// the lock object the stream supplies through j().
		es.r();
		object _locker;
		_locker = ((NN)es).j();

		this.y(((TE)es).g(), "WebSocket Connection Started");

		lock (_locker) {
			es.S(true, false);
		}
	}

	private ssy GetStream(object instance) {
		return (ssy)this.w(instance);
	}

	private void ResetLogLevel() {
		this.currentLogLevel = 1;
	}

	public void r(string remoteHost, string requestUri, string cookie, string origin, string[] subprotocols, string extensions, string rpcSub, int[] rpcCodes, string[] rpcTopics) {
		if (owner != null) {
			owner.FireWebSocketOpenRequest(remoteHost, requestUri, cookie, origin, subprotocols, extensions, rpcSub, rpcCodes, rpcTopics);
		}
	}

	public void S(string remoteHost) {
		// The host is recorded in azs before Connected fires, so handlers already find it there.
		this.azs.Add(remoteHost);
		this.y(remoteHost, "WebSocket Connection Complete");

		if (owner != null) {
			owner.FireConnected(remoteHost);
		}
	}

	public void y(string remoteHost, int tid, byte[] data, bool fin, bool masked) {
		if (owner != null) {
			owner.FireDataIn(remoteHost, tid, data, fin, masked);
		}
	}

	public void B(string remoteHost, byte[] data, bool masked) {
		if (owner != null) {
			owner.FirePing(remoteHost, data, masked);
		}
	}

	public void U(string remoteHost, int code, string description) {
		// Connection bookkeeping in n and azs is cleared before Disconnected fires; a host missing
		// from n skips that cleanup but is still logged and still fires the event.
		if (n.ContainsKey(remoteHost)) {
			/* Remove potential cached connection prior to event firing */
			if (azs.Contains(remoteHost)) {
				azs.P(remoteHost);
			}

			n.Remove(remoteHost);
		}

		this.y(remoteHost, "WebSocket Connection Closed");

		if (owner != null) {
			owner.FireDisconnected(remoteHost, code, description);
		}
	}

	protected internal override void A(string remoteHost, int errorCode, bool[] cancel) {
		if (owner != null) {
			owner.FireConnectionRequest(remoteHost, errorCode, cancel);
		}
	}

	public override void Yb(string remoteHost) {
		if (owner != null) {
			owner.FireReadyToSend(remoteHost);
		}
	}

	protected internal override void X(string remoteHost, int errorCode, string errorDescription) {
		if (owner != null) {
			owner.FireError(remoteHost, errorCode, errorDescription);
		}
	}

	public void E(string msg, int logLevel, string eventType, string etype) {
		if (owner != null) {
			owner.FireLog(msg, logLevel, eventType, etype);
		}
	}
}

} //end namespace
