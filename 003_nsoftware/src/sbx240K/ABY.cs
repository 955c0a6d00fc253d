/*
 * Adds WebSocket handling to the HTTPS server of SS. QE turns on AllowWebSockets for ehn, and QU
 * hooks ehn's open, close, pong, text, binary, authentication and request events. Each handler
 * forwards to erp cast to ABw, and Ad sets erp only when given an ABw. AS, Al and BI send text,
 * binary data and pings to one connection after ((AAo)this).m() runs. QV and Qd run a named hook
 * with ern before the base start and stop.
 */
using System;

namespace sbx240k
{

	public class ABY : SS
	{

		private void Init() {
		}

		/// <summary>
		/// These handlers forward only when erp is set; without it the event is not passed on.
		/// </summary>
		protected void i(object sender, long connectionId) {
			if (erp != null) ((object) erp as ABw).FireKeepAliveResponse(connectionId);
		}

		protected void o(object sender, long connectionId, string text, bool last) {
			if (erp != null) ((object) erp as ABw).FireTextData(connectionId, text, last);
		}

		protected void b(object sender, long connectionId, byte[] data, bool last) {
			if (erp != null) ((object) erp as ABw).FireBinaryData(connectionId, data, last);
		}

		/// <summary>
		/// An 'Open' notification comes first, listing ConnectionId, QueryString, Key, SubProtocol
		/// and Extensions as name=value pairs joined by ';'. Then the typed connect event fires
		/// with the same values.
		/// </summary>
		protected void L(object sender, long connectionId, SBWebSocketServer.TElWebSocketServer server) {
			if (erp != null) {
				erp.FireNotification("Open", "ConnectionId=" + fo.Hv(connectionId) + ";QueryString=" + server.PeerQueryString + ";Key=" + server.PeerKeyStr + ";SubProtocol=" + server.PeerSubProtocolStr + ";Extensions=" + server.PeerExtensionsStr);
				((object) erp as ABw).FireWebSocketConnect(connectionId, server.PeerQueryString, server.PeerKeyStr, server.PeerSubProtocolStr, server.PeerExtensionsStr);
			}
		}

		/// <summary>
		/// A 'Close' notification carrying the connection id is sent before the disconnect event.
		/// </summary>
		protected void K(object sender, long connectionId, bool byPeer, int closeCode) {
			if (erp != null) {
				erp.FireNotification("Close", "ConnectionId=" + fo.Hv(connectionId));
				((object) erp as ABw).FireWebSocketDisconnect(connectionId);
			}
		}

		protected override SBSSLServer.TElSimpleSSLServer QE() {
		    SBSSLServer.TElSimpleSSLServer server = base.QE();
			ehn.AllowWebSockets = true;
			return server;
		}

		protected override void Ad(object target, object context) {
			if (target is ABw) erp = (ABw) target;
		}

		protected override void QU() {
			ehn.OnWebSocketOpenConnection += new SBHTTPSServer.TSBSimpleHTTPSWSOpenConnectionEvent(L);
			ehn.OnWebSocketCloseConnection += new SBHTTPSServer.TSBSimpleHTTPSWSCloseConnectionEvent(K);
			ehn.OnWebSocketPong += new SBHTTPSServer.TSBSimpleHTTPSWSPongEvent(i);
			ehn.OnWebSocketTextData += new SBHTTPSServer.TSBSimpleHTTPSWSTextDataEvent(this.o);
			ehn.OnWebSocketBinaryData += new SBHTTPSServer.TSBSimpleHTTPSWSBinaryDataEvent(b);
			ehn.OnAuthAttempt += new SBHTTPSServer.TSBSimpleHTTPSServerAuthAttemptEvent(this.A);
	        ehn.OnRequest += new SBHTTPSServer.TSBSimpleHTTPSServerRequestEvent(this.r);
		}

		/// <summary>
		/// allow reaches FireAuthAttempt inside the array fo.HA returns and is read back from that
		/// array with fo.HH, so the handler's change to the array decides the attempt.
		/// </summary>
		protected override void A(object sender, long connectionId, string httpMethod, string uri, string authMethod, string user, string password, ref bool allow) {
		    bool[] allowed = fo.HA(allow);
			if (erp != null) ((object) erp as ABw).FireAuthAttempt(connectionId, httpMethod, uri, authMethod, user, password, allowed);
			allow = fo.HH(allowed);
		}

		/// <summary>
		/// Only requests whose Method value is 0 reach FireGetRequest; any other method gets status
		/// 405 and is marked handled. With no erp, nothing is forwarded and no status is set.
		/// </summary>
		protected override void r(object sender, long connectionId, SBHTTPSServer.TElHTTPServerRequestParams request, SBHTTPSServer.TElHTTPServerResponseParams response, ref bool handled) {
		    bool[] isHandled = fo.HA(handled);
			if (erp != null) if ((int) request.Method == 0) ((object) erp as ABw).FireGetRequest(connectionId, request.URL, isHandled); else {
				response.StatusCode = 405;
				isHandled = fo.HA(true);
			}
			handled = fo.HH(isHandled);
		}

		protected override string Ah(string name) {
			return base.Ah(name);
		}

		protected override void o(string name, string value) => base.o(name, value);

		protected override void Bh() {
			base.Bh();
			this.Init();
		}

		public ABY(object owner, object parent) : base(owner, parent) {
			this.Init();
		}

		public override void BV() => base.BV();

		/// <summary>
		/// The hook runs with ern before the base start; Qd does the same before stopping.
		/// </summary>
		public override void QV() {
			this.m(0, "CWebSocketServer.BeforeStartServer.HTTPSServer", (object) this.ern);
			base.QV();
		}

		public override void Qd() {
			this.m(0, "CWebSocketServer.BeforeStopServer.HTTPSServer", (object) this.ern);
			base.Qd();
		}

		/// <summary>
		/// ((AAo)this).m() runs before each send, and send errors go to IM.AM with 'Failed to send
		/// data'.
		/// </summary>
		public override void AS(long connectionId, string text) {
			((AAo) this).m();
			try {
				ehn.SendWSText(connectionId, text);
			} catch (System.Exception e) {
				IM.AM(e, "Failed to send data");
			}
		}

		public override void Al(long connectionId, byte[] data) {
			((AAo) this).m();
			try {
				ehn.SendWSData(connectionId, data);
			}
			catch (System.Exception e) {
				IM.AM(e, "Failed to send data");
			}
		}

		/// <summary>
		/// sent becomes true once SendWSPing returns; false is set before the error goes to IM.AM.
		/// </summary>
		public override bool BI(long connectionId) {
			((AAo) this).m();
			bool sent;
			try {
				ehn.SendWSPing(connectionId);
				sent = true;
			} catch (System.Exception e) {
				sent = false;
				IM.AM(e, "Failed to send data");
			}
			return sent;
		}

		public override fj.wB BM() => wr.p;

		public new class wr : SS.XS
		{

			internal static readonly ABY.wr p;

			public wr() {
			}

			public override System.Type Bo() => typeof(ABY);
			static wr() => p = new ABY.wr();
			public override object S(object owner, object parent) => new ABY(owner, parent);
			public override void BS() => base.BS();
			public override void Bl() => base.Bl();
		}
	}
}
