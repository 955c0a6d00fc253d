/*
 * Implements a WebSocket client on the HTTPS client eaq inherited from oE. H opens the connection
 * with StartWS, requires status 101, and hands the resulting client and socket to an ABA thread
 * that receives data. Before eaq uses the WebSocket client, o adds the requested subprotocols and
 * extensions and routes pong, text and binary events to the owner ABp that AE attaches. D, q and R
 * check r and send over etx, and g or BV stop the thread through L.
 */
using SBHTTPSClient;
using SBSocket;
using SBStrUtils;
using SBWebSocketClient;
using SBWebSocketCommon;
using System;

namespace sbx240k
{

	public class ABB : oE
	{

		private ABp owner;

		protected SBWebSocketClient.TElWebSocketClient etx;

		protected SBSocket.TElSocket A;

		/// <summary>
		/// Receiving thread; the send methods and b treat a non-null value as connected.
		/// </summary>
		protected ABA r;

		/// <summary>
		/// Comma-separated subprotocol list passed to H; etz holds the Extensions option in the
		/// same form.
		/// </summary>
		protected string ety;

		protected string etz;

		private void ResetOptions() {
			this.ety = "";
			this.etz = "";
		}

		/// <summary>
		/// This handler and the ones below forward only when AE has attached an owner; otherwise
		/// the event is dropped.
		/// </summary>
		protected override void U(string certificate, string errors, bool[] accept) {
			if (owner != null) owner.FireTLSCertValidate(certificate, errors, accept);
		}

		protected override void k(string operationId, string hashAlgorithm, string parameters, string data, string[] signedData) {
			if (owner != null) owner.FireExternalSign(operationId, hashAlgorithm, parameters, data, signedData);
		}

		protected void H(object sender) {
			if (owner != null) owner.FireKeepAliveResponse();
		}

		protected void h(object sender, string text, bool last) {
			if (owner != null) owner.FireTextData(text, last);
		}

		protected void M(object sender, byte[] data, bool last) {
			if (owner != null) owner.FireBinaryData(data, last);
		}

		/// <summary>
		/// Handler for eaq's OnBeforeWebSocketClientUsed, registered in Qr: it adds subprotocols
		/// and extensions to the client, then hooks its pong, text and binary events.
		/// </summary>
		protected void o(object sender, SBWebSocketClient.TElWebSocketClient client, SBHTTPSClient.TElHTTPSClient httpClient) {
			this.m(client);
			client.OnPong += new SBWebSocketCommon.TSBWSPongEvent(H);
			client.OnTextData += new SBWebSocketCommon.TSBWSTextDataEvent(h);
			client.OnBinaryData += new SBWebSocketCommon.TSBWSBinaryDataEvent(M);
		}

		protected override void d(object sender, string oldUrl, ref string newUrl, ref bool allow) {
			// Every redirect is accepted.
			allow = true;
		}

		/// <summary>
		/// Only terminates the thread and forgets it without waiting; the thread itself closes the
		/// client and socket when its loop ends.
		/// </summary>
		protected void L() {
			if (r != null) {
				r.Terminate();
				r = null;
			}
		}

		/// <summary>
		/// Turns ety into subprotocol entries and etz into extension entries, all marked active.
		/// Each comma-separated item is split at the position fo.W gives for ';'. When that
		/// position is past fo.s(), the text before it is the name and the text after it the
		/// parameter string. Otherwise the whole item is the name, with empty parameters.
		/// </summary>
		protected void m(TElWebSocketClient client) {
			string[] items;
			int last, index;
			string item;
			int separator;
			string name, parameters;
			if (!(SBStrUtils.__Global.StringIsEmpty(ety))) {
				items = SBStrUtils.__Global.StringSplit(ety, ',', true);
				int count;
				if (items != null) count = items.Length; else {
					count = 0;
				}
				last = (count) - 1;
				index = 0;
				if (index <= last) {
					// last moves one past the final index so the do-while ends after the last
					// item; a null or empty split skips the loop.
					last++;
					do {
						item = fo.g(items[index]);
						separator = fo.W(item, ";");
						if (separator > fo.s()) {
							name = fo.F(item, fo.s(), (separator + fo.N()) - 1);
							parameters = fo.g(fo.O(item, separator + 1));
						}
						else {
							name = item;
							parameters = "";
						}
						SBWebSocketCommon.TElWebSocketSubProtocol subProtocol = new SBWebSocketCommon.TElWebSocketSubProtocol();
						subProtocol.Name = name;
						subProtocol.Active = true;
						subProtocol.ParamStr = parameters;
						client.SubProtocols.Add(subProtocol);
						index++;
					}
					while (index != last);
				}
			}
			if (!(SBStrUtils.__Global.StringIsEmpty(etz))) {
				items = SBStrUtils.__Global.StringSplit(etz, ',', true);
				int count;
				if (items != null) count = items.Length; else {
					count = 0;
				}
				last = (count) - 1;
				index = 0;
				if (index <= last) {
					last++;
					do {
						item = fo.g(items[index]);
						separator = fo.W(item, ";");
						if (separator > fo.s()) {
							name = fo.F(item, fo.s(), (separator + fo.N()) - 1);
							parameters = fo.g(fo.O(item, separator + 1));
						}
						else {
							name = item;
							parameters = "";
						}
						SBWebSocketCommon.TElWebSocketExtension extension = new SBWebSocketCommon.TElWebSocketExtension();
						extension.Name = name;
						extension.Active = true;
						extension.ParamStr = parameters;
						client.Extensions.Add(extension);
						index++;
					}
					while (index != last);
				}
			}
		}

		protected override void AE(object target, object context) {
			if (target is ABp) owner = (ABp) target;
		}

		protected override void Qr() {
			this.R(this.eaq);
			eaq.OnRedirection += new SBHTTPSClient.TSBHTTPRedirectionEvent(this.d);
			this.eaq.OnBeforeWebSocketClientUsed += new SBHTTPSClient.TSBHTTPBeforeWebSocketClientUsedEvent(this.o);
		}

		/// <summary>
		/// Connected only while the thread exists and the WebSocket client is active.
		/// </summary>
		public bool b() => r != null && etx != null && etx.Active;

		protected override string Ah(string name) {
			if (fo.e(name, "Extensions")) return this.BM().Bw(etz); else return base.Ah(name);
		}

		protected override void o(string name, string value) {
			if (fo.e(name, "Extensions")) etz = this.BM().u(value); else base.o(name, value);
		}

		protected override void Bh() {
			base.Bh();
			this.ResetOptions();
		}

		public ABB(object owner, object parent) : base(owner, parent) {
		    this.etx = null;
		    this.A = null;
		    this.r = null;
			this.ResetOptions();
		}

		public override void BV() {
			this.L();
			base.BV();
		}

		public void H(string url, string subProtocols) {
			// fo.m gets code 1048577 when fo.H(url) holds.
			if (fo.H(url)) fo.m(1048577, "No address specified");
			this.QU();
			try {
				// ety is stored before StartWS so that o finds the requested subprotocols when eaq
				// calls it.
				this.ety = subProtocols;
				this.m(0, "CWebSocketClient.BeforeConnect.HTTPSClient", (object) this.eaq);
				int status = this.eaq.StartWS(url, out this.etx, out this.A);
				// Any status other than 101 is handed to fo.m as the code with 'Connection
				// failed'.
				if (status != 101) fo.m(status, "Connection failed");
				this.r = new ABA(this.etx, this.A, this.owner);
				this.r.Resume();
			} catch (fI) {
		        this.L();
				throw;
			}
			catch (System.Exception e) {
		        this.L();
				IM.AM(e, "Connection failed");
			}
		}

		public void g() {
			// The before-disconnect hook runs first; the thread then performs the actual close.
			this.m(0, "CWebSocketClient.BeforeDisconnect.HTTPSClient", (object) this.eaq);
			this.L();
		}

		public void D(string text) {
			if (this.r == null) fo.m(1048579, "The client is not connected");
			try {
				this.etx.SendText(text);
			}
			catch (System.Exception e) {
				IM.AM(e, "Failed to send data");
			}
		}

		public void q(byte[] data) {
			if (this.r == null) fo.m(1048579, "The client is not connected");
			try {
				this.etx.SendData(data);
			} catch (System.Exception e) {
				IM.AM(e, "Failed to send data");
			}
		}

		/// <summary>
		/// sent becomes true once Ping returns; on an exception it is set to false before IM.AM
		/// handles the error.
		/// </summary>
		public bool R() {
			if (this.r == null) fo.m(1048579, "The client is not connected");
		    bool sent;
			try {
				this.etx.Ping();
				sent = true;
			}
			catch (System.Exception e) {
				sent = false;
				IM.AM(e, "Failed to send data");
			}
			return sent;
		}

		public override fj.wB BM() => wG.p;

		public new class wG : oE.XC
		{

			internal static readonly ABB.wG p;

			public wG() {
			}

			public override System.Type Bo() => typeof(ABB);
			static wG() => p = new ABB.wG();
			public override object S(object owner, object parent) => new ABB(owner, parent);

		}

	}

}
