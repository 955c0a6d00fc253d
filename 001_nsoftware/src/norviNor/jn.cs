/*
 * Runs the FTP server side: it holds server-wide settings, a list `r` of user accounts and the
 * live `ju` connections, and it forwards events to the handler `enl`. For each accepted socket, eI
 * builds a `ju` and copies the current settings into it, so later setting changes only reach new
 * connections. On connect, er raises BJ and then sends the welcome banner. Logon goes through m,
 * where the stored account and the X event together decide acceptance and directories. Vr closes
 * connections idle longer than J seconds before the base pass runs, and u reads or writes named
 * settings, passing unknown names to the base class.
 */
using System;
using System.Threading.Tasks;
using System.Collections;
using System.Net.Sockets;

namespace norviNor {
	internal sealed class jn : bn {
		public string g() {
			return this.G;
		}
		public string i() {
			return this.end;
		}
		public bool x() {
			return this.ene;
		}
		public bool d() {
			return this.enf;
		}
		public bool F() {
			return this.W;
		}
		public string w() {
			return this.H;
		}
		public int s() {
			// The value is rebuilt from the port-range string H on every call, with the previous
			// eni passed in, and stored back so the next call starts from this result.
			this.eni = Pd.c(this.H, this.eni);
			return this.eni;
		}
		public string c() {
			return this.a;
		}
		public void Be(string value) {
			this.G = value;
		}
		public void BV(bool value) {
			this.ene = value;
		}
		public void Ba(bool value) {
			this.enf = value;
		}
		public void Bf(bool value) {
			this.W = value;
		}
		public void BM(string value) {
			this.H = value;
		}
		public void BB(string value) {
			this.a = value;
		}
		public string O() {
			return this.enb;
		}
		public int U() {
			return this.enj;
		}
		public void BG(int value) {
			this.enj = value;
		}
		/// <summary>
		/// Only negative values are rejected, with code 202, so zero reaches base.Br.
		/// </summary>
		public override void Br(int timeout) {
			if (timeout < 0) {
				throw new Xal(202, "DefaultTimeout must be a positive value.");
			}
			base.Br(timeout);
		}
		/// <summary>
		/// Names are matched by BI with case-sensitive string.Equals, so "Bob" and "bob" can both
		/// exist. The new account is linked to this server with P(this) before it joins `r`.
		/// </summary>
		public async Task g(string userName, string password, string rootDirectory, string homeDirectory, int permissions) {
			ji existing = this.BI(userName);
			if (existing != null) throw new Xal(200, "The user \"" + userName + "\" already exists.");
			ji user = new ji(userName, password, rootDirectory, homeDirectory, permissions);
			user.P(this);
			r.Add(user);
			return;
		}

		/// <summary>
		/// The account leaves `r` first and is then unlinked with P(null); an unknown name throws
		/// 201 and changes nothing.
		/// </summary>
		public async Task BW(string userName) {
			ji user = this.BI(userName);
			if (user == null) throw new Xal(201, "The user \"" + userName + "\" does not exist.");
			// remove the user
			r.Remove(user);
			user.P(null);
		}

		/// <summary>
		/// This method and the three after it share one lookup: the id is resolved through Gp and
		/// cast to `ju`, and an unknown id throws 202 before anything is done on a connection.
		/// </summary>
		public async Task y(string connectionId, string name, long length, string value, bool enabled, int code, string message) {
			ju connection = (ju) this.Gp(connectionId);
			if (connection == null) throw new Xal(202, "The FTP connection \"" + connectionId + "\" does not exist.");
			connection.P(name, length, value, enabled, code, message);
		}
		public async Task c(string connectionId, XQP data) {
			ju connection = (ju) this.Gp(connectionId);
			if (connection == null) throw new Xal(202, "The FTP connection \"" + connectionId + "\" does not exist.");
			connection.Dl(data);
		}
		public async Task v(string connectionId, XQP data) {
			ju connection = (ju) this.Gp(connectionId);
			if (connection == null) throw new Xal(202, "The FTP connection \"" + connectionId + "\" does not exist.");
			connection.DD(data);
		}
		public async Task Bn(string connectionId) {
			ju connection = (ju) this.Gp(connectionId);
			if (connection == null) throw new Xal(202, "The FTP connection \"" + connectionId + "\" does not exist.");
			await connection.AA();
		}
		/// <summary>
		/// J is the idle limit in seconds, and a value of zero or less turns the idle check off.
		/// With J = 30 the limit is 30000, so a connection whose Am() lies 30001 before now is
		/// closed, while one at exactly 30000 stays open because the test is strict.
		/// </summary>
		public async override Task Vr() {
			if (this.J > 0) {

				IDictionary clonedConns = fmf;
				IDictionaryEnumerator ide = XQ.b(clonedConns);

				// Idle timeout is set in seconds.
				long now = Xar.g();
				int idleMilliseconds = this.J * 1000;
				XQV idleConnections = new XQV();

				// Ids are first gathered into idleConnections and only disconnected in the second
				// loop, so Bn never runs while the connection dictionary is being enumerated.
				while (ide.MoveNext()) {
					string curConnection = ide.Current.ToString();
					nh conn = (nh) (this.Gp(curConnection));
					if ((conn != null) && ((now - conn.Am()) > idleMilliseconds)) idleConnections.Add(curConnection);
				}

				for (int i = 0; i < idleConnections.Count; i++) {
					string curConnection = (string) idleConnections[i];
					this.LogInfo(curConnection, "The FTP connection '" + curConnection + "' has been idle for '" + this.J + "' seconds and will be disconnected.");
					await this.Bn(curConnection);
				}

			}
			await base.Vr();
		}
		/// <summary>
		/// A one-element array holds the accept flag so the X event can overwrite it. For a known
		/// user the flag starts as true only if the stored password equals the one given. An
		/// unknown user gets a temporary account with root enc, an empty home and permissions
		/// 65535, and is rejected unless the handler accepts.
		/// </summary>
		public bool m(ju connection, string userName, string password) {
			bool[] accepted = new bool[1];
			ji account = null;
			ji existing = this.BI(userName);
			if (existing != null) {
				account = existing.O();
				accepted[0] = (existing.U().Equals(password));
			}
			else {
				account = new ji(userName, password, this.enc, "", 65535);
			}
			// An empty root falls back to enc and an empty Q falls back to end, so the handler
			// always sees filled-in defaults.
			if (Xas.DJ(account.x())) {
				account.c(this.enc);
			}
			if (Xas.DJ(account.Q())) {
				account.N(this.end);
			}
			account.P(this);
			// The account is placed on the connection before the event is raised, and it is
			// removed again on rejection, so a failed logon leaves Z() null.
			connection.E(account);
			// The arrays start with the account's current values, so the handler may leave them as
			// they are or replace them; only non-empty replacements are applied after acceptance.
			string[] rootDirectories = new string[]{account.x()};
			string[] homeDirectories = new string[]{account.E()};
			this.X(connection.m(), connection.N(), connection.g(), userName, password, rootDirectories, homeDirectories, accepted);
			if (accepted[0]) {
				if (!Xas.DJ(rootDirectories[0])) {
					account.c(rootDirectories[0]);
				}
				if (!Xas.DJ(homeDirectories[0])) {
					account.v(homeDirectories[0]);
				}
				LogInfo(connection.m(), "Set the root directory to \"" + account.x() + "\".");
				LogInfo(connection.m(), "User " + account.g() + " logged on from IP address " + connection.fU() + ".");
			}
			else {
				connection.E(null);
			}
			return accepted[0];
		}
		/// <summary>
		/// Each accepted socket gets its own `ju`, which copies the line terminator ena, buffer
		/// sizes eng and enh, timeout, backlog and the enk flag as they are at this moment.
		/// </summary>
		protected internal override nh eI(System.Net.Sockets.Socket socket, string connectionId) {
			ju connection = new ju(this, socket, this.bmc, connectionId);
			connection.er(this.Y());
			connection.eig = this.ena;
			connection.Y(XQ.i(socket));
			connection.F(XQ.L(socket));
			connection.eS(this.VI());
			connection.s(this.eng);
			connection.v(this.enh);
			connection.O(((nh)this).Y());
			connection.gs(this.bs());
			connection.l(connectionId);
			connection.Tc(this.R);
			connection.b(this.enk);
			return connection;
		}
		/// <summary>
		/// Forwards to w, which lets the handler fill the result array.
		/// </summary>
		protected internal override void z(string connectionId, int code, bool[] result) {
			this.w(connectionId, code, result);
		}
		/// <summary>
		/// BJ is raised before the banner is sent. The banner goes out only when code is 0 and
		/// connection.l() is false.
		/// </summary>
		protected internal override async Task er(string connectionId, int code, string description) {
			ju connection = this.FindConnection(connectionId);
			this.BJ(connection.m());
			if ((code == 0) && (!connection.l())) {
				// A multi-line welcome uses the FTP continuation form. For example, G =
				// "Hi\r\nBye" becomes "220-Hi" + ena + "220 Bye", and -1 is passed in place of 220
				// because the codes are already in the text.
				if ((this.G.Contains("\r")) || (this.G.Contains("\n"))) {
					// Replace instances of lone CR as needed to form valid line breaks.
					string[] temp = Xas.Vq(this.G.Replace("\r\n", "\n").Replace('\r', '\n'), "\n", false, true);
					string result = "";
					for (int i = 0; i < temp.Length - 1; i++) result = result + "220-" + temp[i] + this.ena;
					result = result + "220 " + temp[temp.Length - 1];
					await connection.g(-1, result);
				}
				else {
					await connection.g(220, this.G);
				}
			}
		}
		/// <summary>
		/// The log line names the user only when the connection has a logged-on account; the BT
		/// event is raised after logging.
		/// </summary>
		protected internal override async Task ee(string connectionId, int code, string description) {
			ju connection = this.FindConnection(connectionId);
			this.LogInfo(connection.m(), (connection.Z() == null ? "TCP client disconnected. IP address " : "User " + connection.Z().g() + " logged off. IP address ") + connection.fU() + ".");
			this.BT(connection.m());
		}
		/// <summary>
		/// option.nq() picks a read, which fills result, or a write, which changes the setting and
		/// returns "". Booleans read as "True" or "False" and integers as their decimal text.
		/// </summary>
		protected internal override async Task<string> u(Xai option) {
			string result = "";
			if (option.i("DefaultDIInBufferSize")) {
				if (option.nq()) {
					result = this.eng + "";
				}
				else {
					this.eng = option.Hr();
				}
			}
			else if (option.i("DefaultDIOutBufferSize")) {
				if (option.nq()) {
					result = this.enh + "";
				}
				else {
					this.enh = option.Hr();
				}
			}
			else if (option.i("DefaultRemoteRootDir")) {
				if (option.nq()) {
					result = this.end;
				}
				else {
					this.end = option.nL();
				}
			}
			else if (option.i("RemoteRootDir")) {
				// RemoteRootDir acts on one connection's account. If the id is unknown or nobody
				// is logged on there, the call does nothing and returns "".
				string connectionId = option.nK();
				ju connection = this.FindConnection(connectionId);
				if (connection != null && connection.Z() != null) {
					if (option.nq()) {
						result = connection.Z().Q();
					}
					else {
						connection.Z().N(option.nL());
					}
				}
			}
			else if (option.i("AllowActiveMode")) {
				if (option.nq()) {
					result = this.F() ? "True" : "False";
				}
				else {
					this.Bf(option.nz());
				}
			}
			else if (option.i("AllowOverwrite")) {
				if (option.nq()) {
					result = this.x() ? "True" : "False";
				}
				else {
					this.BV(option.nz());
				}
			}
			else if (option.i("AllowCompression")) {
				if (option.nq()) {
					result = this.d() ? "True" : "False";
				}
				else {
					this.Ba(option.nz());
				}
			}
			else if (option.i("WelcomeMessage")) {
				if (option.nq()) {
					result = this.g();
				}
				else {
					this.Be(option.nL());
				}
			}
			else if (option.i("ConnectionBacklog")) {
				if (option.nq()) {
					result = ((Pd)this).O() + "";
				}
				else {
					this.m(option.Hr());
				}
			}
			else if (option.i("DefaultConnectionTimeout")) {
				if (option.nq()) {
					result = ((nh)this).Y() + "";
				}
				else {
					this.O(option.Hr());
				}
			}
			else if (option.i("IncludeFiletimeAge")) {
				if (option.nq()) {
					result = this.U() + "";
				}
				else {
					this.BG(option.Hr());
				}
			}
			else if (option.i("DIPortRange") || option.i("PassiveModePortRange")) {
				if (option.nq()) {
					result = this.w();
				}
				else {
					this.BM(option.nL());
				}
			}
			else if (option.i("PassiveModeAddress")) {
				if (option.nq()) {
					result = this.c();
				}
				else {
					this.BB(option.nL());
				}
			}
			else if (option.i("RequireReusePISSLSessionInDI")) {
				if (option.nq()) {
					result = this.enk + "";
				}
				else {
					this.enk = option.nz();
				}
			}
			else {
				result = await base.u(option);
			}
			return result;
		}
		private ju FindConnection(string connectionId) {
			return (ju)(object)this.Gp(connectionId);
		}
		/// <summary>
		/// A linear scan over `r` that returns the first account whose name matches exactly, or
		/// null when none does.
		/// </summary>
		public ji BI(string userName) {
			for (int i = 0; i < r.Count; i++) {
				ji user = (ji)r[i];
				if (user.g().Equals(userName)) return user;
			}
			return null;
		}
		/// <summary>
		/// Messages are logged only when er() is at least 1, and always at level 1 with type
		/// "Info".
		/// </summary>
		private void LogInfo(string connectionId, string message) {
			if (this.er() >= 1) this.i(connectionId, 1, message, "Info");
		}
		/// <summary>
		/// Each forwarding method below does nothing when no handler `enl` is set; otherwise it
		/// passes its arguments through unchanged, including the arrays the handler writes its
		/// answers into.
		/// </summary>
		protected internal override void eV(string connectionId, int code, string description) {
			if (enl != null) {
				enl.g(connectionId, code, description);
			}
		}
		public void i(string connectionId, int level, string message, string logType) {
			if (enl != null) {
				enl.P(connectionId, level, message, logType);
			}
		}
		public void A(string connectionId, int code, string description) {
			if (enl != null) {
				enl.U(connectionId, code, description);
			}
		}
		public void F(string connectionId, string command, string arguments, string[] response) {
			if (enl != null) {
				enl.h(connectionId, command, arguments, response);
			}
		}
		public void m(string connectionId, string path, string target, bool flag, int[] errorCode, string[] response) {
			if (enl != null) {
				enl.l(connectionId, path, target, flag, errorCode, response);
			}
		}
		public void U(string connectionId, string path, bool flag, int[] errorCode, string[] response) {
			if (enl != null) {
				enl.o(connectionId, path, flag, errorCode, response);
			}
		}
		public void u(string connectionId, string path, string pattern, bool flag, string[] listing, string[] names, int[] errorCode, string[] response) {
			if (enl != null) {
				enl.g(connectionId, path, pattern, flag, listing, names, errorCode, response);
			}
		}
		public void x(string connectionId, string path, bool flag, int[] errorCode, string[] response) {
			if (enl != null) {
				enl.n(connectionId, path, flag, errorCode, response);
			}
		}
		public void E(string connectionId, string path, bool flag, int[] errorCode, string[] response) {
			if (enl != null) {
				enl.j(connectionId, path, flag, errorCode, response);
			}
		}
		public void B(string connectionId, string path, long offset, bool flag, string[] localPath, int[] errorCode, string[] response) {
			if (enl != null) {
				enl.k(connectionId, path, offset, flag, localPath, errorCode, response);
			}
		}
		public void A(string connectionId, string path, bool flag, string[] localPath, int[] errorCode, string[] response) {
			if (enl != null) {
				enl.E(connectionId, path, flag, localPath, errorCode, response);
			}
		}
		public void u(string connectionId, string path, bool flag, string[] localPath, int[] errorCode, string[] response) {
			if (enl != null) {
				enl.d(connectionId, path, flag, localPath, errorCode, response);
			}
		}
		public void w(string connectionId, string path, string target, bool flag, int[] errorCode, string[] response) {
			if (enl != null) {
				enl.H(connectionId, path, target, flag, errorCode, response);
			}
		}
		public void g(string connectionId, string path, long offset, bool append, bool unique, bool flag, string[] localPath, int[] errorCode, string[] response) {
			if (enl != null) {
				enl.u(connectionId, path, offset, append, unique, flag, localPath, errorCode, response);
			}
		}
		public void X(string connectionId, string remoteHost, int remotePort, string userName, string password, string[] rootDirectory, string[] homeDirectory, bool[] accept) {
			if (enl != null) {
				enl.U(connectionId, remoteHost, remotePort, userName, password, rootDirectory, homeDirectory, accept);
			}
		}
		public void BJ(string connectionId) {
			if (enl != null) {
				enl.X(connectionId);
			}
		}
		public void BT(string connectionId) {
			if (enl != null) {
				enl.V(connectionId);
			}
		}
		public void w(string connectionId, int code, bool[] result) {
			if (enl != null) {
				enl.W(connectionId, code, result);
			}
		}
		public void P(string connectionId, string path, int direction) {
			if (enl != null) {
				enl.a(connectionId, path, direction);
			}
		}
		public void Q(string connectionId, string path, int direction, long count, byte[] data) {
			if (enl != null) {
				enl.G(connectionId, path, direction, count, data);
			}
		}
		public void b(string connectionId, string path, int direction, int code, string description) {
			if (enl != null) {
				enl.R(connectionId, path, direction, code, description);
			}
		}
		/// <summary>
		/// The values are ignored.
		/// </summary>
		public void Bu(string[] values) {
		}
	}
}
