/*
 * Receives and sends datagrams through one of two paths, chosen by the flag evp. When evp is
 * false, data goes straight to the base class and to the hook r. When evp is true, each remote
 * peer gets its own xe object, kept in the concurrent dictionary evt, and outbound sends use the
 * single object in evs. Locking on bgm guards evt, euv and the pending-accept list evm. Q creates
 * peer objects and starts a background accept for each one, jr later harvests those accepts and
 * services peers, and H reads and writes the named settings that g copies onto every new peer
 * object.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Collections.Concurrent;
using System.Security.Cryptography;
using System.Threading;
using System.Threading.Tasks;
using nsoftware.IPWorksInternal;

namespace ipw240P {
	internal partial class xd : Bu, xV{
		/// <summary>
		/// Setting the value evp already has is a no-op. Any real change is refused while jM() is
		/// true, so the flag can only flip when that check is false.
		/// </summary>
		public virtual void V(bool enabled) {
			if(enabled == evp)
				return;

			if(jM())
				throw new dxQ(117, "Cannot change the SSLEnabled when control is Active.");

			evp = enabled;
		}

		public virtual void X(bool value) { 
			eus = value;
		}

		/// <summary>
		/// Writes euv under bgm, the same lock h() reads it under, because Q reads it on the
		/// receive path. There is no await, so the method completes synchronously.
		/// </summary>
		public virtual async Task b(bool value) {
			lock(bgm) {
				euv = value;
			}
		}

		public virtual void q(WH certificate) { 
			eva = certificate;
		}
		public virtual void i(bool value) {
			C = value;
		}
		public virtual bool g() {
			return evp;
		}

		public bool h() {
			lock(bgm) {
				return euv;
			}
		}
		public virtual bool i() {
			return eus;
		}
		public virtual WH P() {
			return eva;
		}
		public virtual bool n() {
			return C;
		}

		/// <summary>
		/// Returns the live dictionary rather than a copy, so callers see later adds and removes.
		/// </summary>
		public ConcurrentDictionary<object, object> J() {
			return evt;
		}
		
		private xe FindConnection(string host, int port) {
			lock(bgm) {
				if(evs != null && host.Equals(evs.V()) && port == evs.X()) {
					return evs;
				}

				return (xe)MM.y(this.J(), host + ":" + port.ToString());
			}
		}

		/// <summary>
		/// A missing key, or a stored value that is not an xe, gives null. With required set, that
		/// null becomes a dxQ naming the id.
		/// </summary>
		protected internal xe jp(string connectionId, bool required) {
			lock(bgm) {
				xe connection = null;
				object found = null;

				evt.TryGetValue(connectionId, out found);

				connection = found == null ? null : found as xe;

				if(required && connection == null)
					throw new dxQ("Invalid ConnectionId: " + connectionId);

				return connection;
			}
		}

		private void AddConnection(xe connection) {
			lock(bgm) {
				MM.f(evt, connection.w(), connection);
			}
		}

		private void ClearConnections() {
			lock(bgm) {
				evt.Clear();
			}
		}

		/// <summary>
		/// TryRemove ignores an absent key, so removing the same id twice is harmless.
		/// </summary>
		private void RemoveConnection(string key) {
			lock(bgm) {
				object removed;
				evt.TryRemove(key, out removed);
			}
		}

		/// <summary>
		/// Copies this component's current settings onto a new peer object. When Mr() returns 0, CV
		/// receives 5; when it returns 30, CV receives 30. The values are passed only here, so
		/// later changes made through H are not pushed by this class to objects that already exist.
		/// </summary>
		protected internal void g(xe connection, string host, int port) {
			connection.s(host + ":" + port.ToString());
			connection.c(host);
			connection.b(port);
			connection.R(LK());
			connection.l(this.LV());
			connection.J().CV(this.Mr() == 0 ? 5 : this.Mr());
			connection.J().V(eus);
			connection.J().b(eva);
			connection.J().J(evr);
			connection.J().jx(bvt);
			connection.J().w(evc);
			connection.J().X(evd);
			connection.J().t(U);
			connection.J().Cm(C);
			connection.J().CX(evl);
			connection.J().Ca(evn);
			connection.J().CI(evo);
			connection.J().m(evb);
			connection.J().k(eve);
			connection.J().P(M);
			connection.J().u(evf);
			connection.J().Y(evg);
			connection.J().Cb(evh);
			connection.J().t(this.N);
			connection.J().CC(evi);
			connection.J().CJ(evj);
			connection.J().Cw(evk);
		}

		/// <summary>
		/// Returns early if the requested state already matches jM(). When evq is set, activating
		/// with evp and E requires eva to be present and its kS() to be true, or a 404 dxQ is
		/// thrown. Deactivating with evp shuts down every peer before the base state changes. At
		/// the end, euv mirrors the new state.
		/// </summary>
		public override async Task f(bool active) {
			if(jM() == active)
				return;

			if(evq) {
				if(active && evp && E) {
					if(eva == null)
						throw new dxQ(404, "Server certificate is required");

					if(!eva.kS())
						throw new dxQ(404, "Server certificate private key is required");
				}

				if(!active && evp) {
					I = true;

					while(evm.Count > 0) {
						await MG();
					}

					// Each key is cast to string and looked up with required false, so a key
					// removed in the meantime yields null and is skipped.
					var entries = MM.R((IDictionary)evt);

					while(entries.MoveNext()) {
						xe connection = jp((string)entries.Current, false);

						if(connection != null) {
							await connection.J().BE();
						}

						connection = null;
					}

					ClearConnections();
					entries = null;
				}
			} else {
				// With evq false, only the outbound object in evs is shut down.
				if(!active && evp && evs != null)
					await evs.J().BE();
			}

			await BaseSetActive(active);

			if(evq)
				await b(active);
		}
		
		/// <summary>
		/// Runs base event processing first. Then, when evq is set, it sweeps the pending accepts
		/// and every peer in evt.
		/// </summary>
		internal override async Task jr(int timeout) {
			await BaseDoEvents(timeout);

			if(evq) {
				dSJ pending = new dSJ();
				for(int index = 0; index < evm.Count; index++) {
					Rw rw = (Rw)evm[index];

					// An entry whose b() is still true is kept for the next call. A finished entry
					// with an error in evv is reported and removed from evt. A finished entry
					// without an error is dropped from evm, but its peer stays in evt.
					if(rw.b()) {
						if(I) {
							await rw.X();
						}
						pending.Add(rw);
					} else {
						if(rw.evv != null) {
							G(rw.R, 1, "Accept error" + dxQ.g(rw.evv), "Info");
							RemoveConnection(rw.R.w());
						}

						rw = null;
					}
				}

				evm = pending;
				ConcurrentDictionary<object, object> connections = evt;
				var keys = MM.R((IDictionary)connections);

				while(keys.MoveNext()) {
					var key = keys.Current;
					xe connection = (xe)MM.y(connections, key);

					// Only a dxQ thrown by MI is caught. It is reported through jU and followed by
					// BE on that peer, while other exception types propagate out of jr.
					if(connection != null && connection.J().pM()) {
						bool failed = false;
						dxQ error = null;

						try {
							await connection.J().MI();
						}
						catch(dxQ ex) {
							error = ex;
							failed = true;
						}

						if(failed) {
							jU(connection, 0, "DoEvents error: " + error.J());
							await connection.J().BE();
						}

						error = null;
					}

					key = null;
					connection = null;
				}
			}
		}
		
		/// <summary>
		/// Each block matches a name through setting.u. When setting.Dj() is true, the block
		/// returns the current field as a string. Otherwise it assigns the field from Dy(), Dp() or
		/// DB() and returns "". Aliases such as SSLServerCACerts and SSLClientCACerts share one
		/// field, and unmatched names fall through to BaseConfig.
		/// </summary>
		protected internal override async Task<string> H(dxV setting) {
			if(setting.u("EnabledCipherSuites") || setting.u("SSLEnabledCipherSuites")) {
				if(setting.Dj())
					return evd;
				evd = setting.Dy();
				return "";
			}

			if(setting.u("MaxConnections")) {
				if(setting.Dj())
					return j.ToString() ?? "";
				j = setting.Dp();
				return "";
			}

			if(setting.u("KeepAliveMode")) {
				if(setting.Dj())
					return evl.ToString() ?? "";
				evl = setting.Dp();
				return "";
			}

			if(setting.u("LogSSLPackets")) {
				if(setting.Dj())
					return evc.ToString() ?? "";
				evc = setting.DB();
				return "";
			}

			if(setting.u("KeepAliveTime")) {
				if(setting.Dj())
					return evn.ToString() ?? "";
				evn = setting.Dp();
				return "";
			}

			if(setting.u("KeepAliveInterval")) {
				if(setting.Dj())
					return evo.ToString() ?? "";
				evo = setting.Dp();
				return "";
			}

			if(setting.u("UseRawPublicKey")) {
				if(setting.Dj())
					return evb.j.ToString() ?? "";
				evb.j = setting.DB();
				return "";
			}

			if(setting.u("CACertFilePaths")) {
				if(setting.Dj())
					return eve;
				eve = setting.Dy();
				return "";
			}

			if(setting.u("SSLCACerts")) {
				if(setting.Dj())
					return M;
				M = setting.Dy();
				return "";
			}

			if(setting.u("ReuseSSLSession")) {
				if(setting.Dj())
					return evf.ToString() ?? "";
				evf = setting.DB();
				return "";
			}

			if(setting.u("SSLCheckCRL")) {
				if(setting.Dj())
					return evb.b.ToString() ?? "";
				evb.b = setting.Dp();
				return "";
			}

			if(setting.u("SSLCheckOCSP")) {
				if(setting.Dj())
					return evb.C.ToString() ?? "";
				evb.C = setting.Dp();
				return "";
			}

			if(setting.u("SSLEnableRenegotiation")) {
				if(setting.Dj())
					return evg.ToString() ?? "";
				evg = setting.DB();
				return "";
			}

			// These names are answered only when Dj() is true. If dxa.RR is true for the id, evs
			// is used; otherwise jp with required set throws for an unknown id. A name missing
			// from the BB() map returns "".
			if(setting.Dj() && ( setting.u("SSLNegotiatedVersion") ||
					setting.u("SSLNegotiatedCipher") ||
					setting.u("SSLNegotiatedCipherSuite") ||
					setting.u("SSLNegotiatedKeySize") ||
					setting.u("SSLNegotiatedKeyExchange") ||
					setting.u("SSLNegotiatedKeyExchangeSize"))) {

				string connectionId = setting.DU();

				var values = dxa.RR(connectionId) ? evs.J().BB() : jp(connectionId, true).J().BB();

				if(!values.ContainsKey(setting.DM())) {
					return "";
				} else {
					return (string)MM.E(values, setting.DM());
				}
			}

			if(setting.u("SSLSecurityFlags")) {
				if(setting.Dj())
					return evh.ToString() ?? "";
				evh = setting.Dp();
				return "";
			}

			if(setting.u("SSLServerCACerts") ||
					setting.u("SSLClientCACerts")) {
				if(setting.Dj())
					return N;
				N = setting.Dy();
				return "";
			}

			if(setting.u("SignatureAlgorithms") ||
					setting.u("TLS12SignatureAlgorithms")) {
				if(setting.Dj())
					return evi;
				evi = setting.Dy();
				return "";
			}
			
			if(setting.u("SupportedGroups") ||
					setting.u("TLS12SupportedGroups")) {
				if(setting.Dj())
					return evj;
				evj = setting.Dy();
				return "";
			}

			// Returns a fixed value whether or not Dj() is true, and nothing is stored.
			if(setting.u("SSLEnabledProtocols")) {
				return((3072).ToString() ?? "");
			}

			if(setting.u("SSLKeyLogFile")) {
				if(setting.Dj())
					return evk;
				evk = setting.Dy();
				return "";
			}

			string result = await BaseConfig(setting);

			return result;
		}

		public virtual void s(WH certificate) { 
			evr = certificate;
		}

		public virtual WH e() {
			return evr;
		}

		/// <summary>
		/// Reads evs once into a local, so both the BM() check and By() use the same object. The
		/// result is null when there is no evs or BM() is false.
		/// </summary>
		public virtual WH A() {
			xe connection = evs;
			if(connection != null && connection.J().BM())
				return connection.J().By();
			else
				return null;
		}

		/// <summary>
		/// When no object matches LD()/Li(), any existing evs is ended with BE, k() builds a
		/// replacement, and Bp() is awaited before the send. A change of target therefore replaces
		/// evs.
		/// </summary>
		public override async Task jO(byte[] data) {
			if(evp) {
				xe connection = FindConnection(LD(), Li());

				if(connection == null) {
					if(evs != null) {
						await evs.J().BE();
					}
					k();
					await evs.J().Bp();
					connection = evs;
				}

				await connection.J().Ck(data);

			} else {
				await BaseSendBytes(data);
			}
		}

		/// <summary>
		/// The object built here shares the lock bgm but is never added to evt.
		/// </summary>
		protected internal xe k() {
			evs = new xe(this, bgm);
			this.g(evs, LD(), Li());
			return evs;
		}

		/// <summary>
		/// Without evp, data goes to r with an empty id. With evp, an unknown peer gets a new
		/// object only when h() and xu.CH(data) are both true and the accept decision holds. The
		/// data is then handed to F, including on a just-created object. A dxQ is reported through
		/// G and passed to T, while other exceptions propagate.
		/// </summary>
		public override async Task Q(byte[] data, string sourceAddress, int sourcePort) {
			if(!evp) {
				await r("", sourceAddress, sourcePort, data);
				return;
			}

			try {
				xe connection = FindConnection(sourceAddress, sourcePort);

				if(connection == null) {
					if(h() && xu.CH(data)) {
						// The decision starts as evt.Count < j; for example, with j at 10 and 10
						// entries it starts false. The one-element array lets an override of jj
						// change it.
						bool[] accept = {evt.Count < j};
						jj(sourceAddress, sourcePort, accept);

						if(accept[0]) {
							connection = new xe(this, bgm);
							g(connection, sourceAddress, sourcePort);
							// The peer is added to evt before its accept thread starts, so later
							// datagrams from it find this object.
							AddConnection(connection);
							Rw pending = new Rw(connection, bgm);
							// IsBackground lets the process exit while an accept is still running.
							Thread worker = new Thread(new ParameterizedThreadStart(AcceptConnection));
							worker.IsBackground = true;
							worker.Start(pending);

							lock(bgm) {
								evm.Add(pending);
							}
						}
					}
				}

				if(connection == null) {
					jU("", 0, "No connection available, sourceAddress: " + sourceAddress + ", sourcePort: " + sourcePort);
					return;
				}

				await connection.F(data);
			}
			catch(dxQ ex) {
				G("",  1, "DataIn error: " + ex.J(), "Info");
				T(ex);
			}
		}

		/// <summary>
		/// Passes the task from f(false) to dSN.b, then drops evs and empties evt before base.jG().
		/// </summary>
		protected internal override void jG() {
			dSN.b(f(false));
			evs = null;
			ClearConnections();
			base.jG();
		}

		public void L(xe connection, int code, string description) {
			H(connection.w(), connection.V(), connection.X(), code, description);
		}

		/// <summary>
		/// The peer is removed from evt before the hook runs, so the hook no longer finds it
		/// through jp.
		/// </summary>
		public async Task Z(xe connection, int code, string description) {
			string connectionId = connection.w();
			RemoveConnection(connectionId);
			await Z(connectionId, code, description);
		}

		public async Task jM(xe connection, byte[] data) {
			this.I(connection.V());
			this.tm(connection.X());

			await BaseSend(data, 0, data.Length);
		}

		public async Task jN(xe connection, byte[] data) {
			await r(connection.w(), connection.V(), connection.X(), data);
		}

		public async Task BU() {
			await BaseDoEvents(20);
		}

		public void jU(xe connection, int code, string description) {
			jU(connection.w(), code, description);
		}

		public void G(xe connection, int code, string description, string level) {
			G(connection.w(), code, description, level);
		}

		public void jy(xe connection, string reason) {
			jy(connection.w(), reason);
		}

		/// <summary>
		/// Picks hook p when J().BM() is true and hook B otherwise, passing the same arguments to
		/// either.
		/// </summary>
		public void y(xe connection, byte[] data, string localAddress, string remoteAddress, string group, bool[] flags) {
			if(connection.J().BM()) {
				p(connection.w(), data, localAddress, remoteAddress, group, flags);
			} else {
				B(connection.w(), data, localAddress, remoteAddress, group, flags);
			}
		}

		/// <summary>
		/// These hooks have empty bodies here, so every event does nothing until an override
		/// supplies behavior.
		/// </summary>
		protected internal virtual void jj(string sourceAddress, int sourcePort, bool[] accept) { }

		protected internal virtual void H(string connectionId, string host, int port, int code, string description) { }

		protected internal virtual async Task Z(string connectionId, int code, string description) { }

		protected internal virtual async Task r(string connectionId, string host, int port, byte[] data) { }

		protected internal virtual void jU(string connectionId, int code, string description) { }

		protected internal virtual void G(string connectionId, int code, string description, string level) { }

		protected internal virtual void jy(string connectionId, string reason) { }

		protected internal virtual void B(string connectionId, byte[] data, string localAddress, string remoteAddress, string group, bool[] flags) { }

		protected internal virtual void p(string connectionId, byte[] data, string localAddress, string remoteAddress, string group, bool[] flags) { }

		/// <summary>
		/// Because this is async void, the thread's method returns at the first incomplete await,
		/// and the rest continues on its continuation. Both outcomes clear evu under bgm, and a
		/// failure also stores its exception in evv for jr to report.
		/// </summary>
		private async void AcceptConnection(object state) {
			Rw pending = (Rw)state;

			try {
				await pending.R.J().BQ();
				lock(bgm)
					pending.evu = false;
			}
			catch(Exception ex) {
				lock(bgm) {
					pending.evv = ex;
					pending.evu = false;
				}
			}
		}

		#region Private Methods
		private Task BaseSetActive(bool active) => base.f(active);
		private Task BaseDoEvents(int timeout) => base.jr(timeout);
		private Task<string> BaseConfig(dxV setting) => base.H(setting);
		private Task BaseSendBytes(byte[] data) => base.jO(data);
		private Task BaseSend(byte[] data, int offset, int length) => base.E(data, offset, length);
		#endregion

		#region Inner Classes 
		private sealed partial class Rw {
			/// <summary>
			/// evu starts true, marking the accept as pending until AcceptConnection clears it. V
			/// receives xd's bgm, so b() and those writes use the same lock.
			/// </summary>
			public Rw(xe connection, object syncRoot) {
				R = null;
				evu = false;
				evv = null;
				V = null;
				R = connection;
				evu = true;
				evv = null;
				V = syncRoot;
			}

			public bool b() {
				lock(V) {
					return evu;
				}
			}

			public async Task X() {
				await R.J().Mf();
			}
		}
		#endregion
	}

}
