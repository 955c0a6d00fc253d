/*
 * Runs a client for the SNPP paging protocol, in which public operations become numeric action
 * codes executed by RunAction. A lock and the busy field R allow only one action at a time, and R
 * is cleared afterwards. Sending a page connects first if needed, then issues PAGE, then MESS or a
 * DATA body, then SEND. X checks each server reply before the next command goes out. Events and
 * errors are forwarded to the listener b whenever one has been set.
 */
using System;
using System.Threading.Tasks;

#pragma warning disable 1591

namespace ipw240P {
	internal sealed partial class dVr : cQ{
		public override void ME(Object value) {
			if (value is dHS) {
				b = (dHS)value;
			}
			base.ME(value);
		}
		protected internal override async Task<string> H(dxV request) {
			// When Dj() is true the current value is returned; otherwise the value is assigned
			// from the request and an empty string is returned.
			if (request.u("SingleLineMessage")) {
				if (request.Dj()) {
					return h.ToString();
				}
				h = request.DB();
			}
			else if (request.u("LoginId")) {
				if (request.Dj()) {
					return C;
				}
				C = request.DN();
			}
			else {
				return await base.H(request);
			}
			return "";
		}
		public override async Task Np() {
			await k(1);
		}
		public override async Task NE() {
			await k(2);
		}
		public override async Task Nj() {
			await k(4);
		}
		public async Task pG() {
			await k(3);
		}
		public async Task V(string command) {
			A = (command!=null) ? command : "";
			await RunAction(5);
		}
		internal async Task X(string command) {
			if (command != null) jE(0, command);
			await k(command,"\r\n");
			bool failed = false;
			// Replies starting with 1, or with 214, are followed by reading another line via Bf().
			// Other 2xx replies and codes 3, 8 and 9 end the command. For example, "250 OK"
			// returns, while an empty reply or "550" throws error 321.
			while (true) {
				jE(1, gyh);
				if (gyh.Length > 0) {
					char code = gyh[0];
					switch (code) {
						case '1': break;
						case '2':
							if (gyh.StartsWith("214", StringComparison.Ordinal)) {
								break;
							}
							return;
						case '3':
						case '8':
						case '9':
							return;
						default:
							failed = true;
							break;
					}
				}
				else {
					failed = true;
				}
				if (failed) throw new dxQ(321,"SNPP protocol error. " + gyh + ".");
				await Bf();
			}
		}
		private async Task SendPageCommands() {
			if (N.Length == 0) {
				throw new dxQ(324,"Please specify a pagerId.");
			}
			await X("PAGE " + N);
			if ((h)) {
				await X("MESS " + g);
			}
			else {
				await X("DATA");
				// The body ends with CRLF and a lone ".", and X appends the final CRLF.
				await X(g + "\r\n.");
			}
			await X("SEND");
		}
		private void ClearValues() {
			N = "";
			g = "";
			Q = "";
			A = "";
		}
		private async Task ConnectSession() {
			if (NC()) {
				return;
			}
			jE(2,"Connecting to SNPP server.");
			await BK();
			try {
				await X(null);
				if (C.Length > 0) {
					await X("LOGI " + C);
				}
				if (Q.Length > 0) {
					await X("CALL " + Q);
				}
			}
			catch (dxQ error) {
				try {
					await DisconnectSession();
				}
				catch (dxQ) {
				}
				throw error;
			}
		}
		private async Task DisconnectSession() {
			if (!(NC())) {
				return;
			}
			try {
				jE(2,"Forcing disconnection from SNPP server.");
				await X("QUIT");
			}
			finally {
				// Mv(false) runs even when QUIT fails.
				await Mv(false);
			}
		}
		public async Task k(int action) {
			await RunAction(action);
		}
		private async Task RunAction(int action) {
			// Action 0 skips the busy check entirely.
			if (action == 0) {
				await jB();
				return;
			}
			lock (bgm) {
				if (R != 0) throw new dxQ(323,"Busy performing current action.");
				Ma();
				R = action;
			}
			try {
				switch (action){
					case 1:
						await ConnectSession();
						break;
					case 2:
						await DisconnectSession();
						break;
					case 3:
						await ConnectSession();
						await SendPageCommands();
						break;
					case 4:
						ClearValues();
						break;
					case 5:
						if (A.Length > 0) {
							await X(A);
						}
						break;
				}
			}
			finally {
				try {
					if (bgi != null) {
						if (bgi.b() == 201) {
							try {
								// Errors here are ignored so the outer finally still resets R.
								await b(false, false);
							}
							catch (dxQ) {
							}
						}
						l();
					}
				}
				finally {
					// R must be reset, or every later action would throw "Busy".
					R = 0;
					((Nr)this).J();
				}
			}
		}
		public async Task P(string command) {
			A = (command!=null) ? command : "";
			await RunAction(5);
		}
		public override void W(string name, int code, string value, string extra) {
			if (b != null) {
				b.V(name, code, value);
			}
		}
		public override async Task G(int code, string description) {
			if (code == 0) {
				jE(2, "Connected.");
			}
			else {
				G(new dxQ(322,"Error communicating with server."));
			}
		}
		public override async Task a(int code, string description) {
			if (code == 0) {
				jE(2, "Disconnected.");
			}
			else {
				G(new dxQ(322,"Error communicating with server."));
			}
		}
		public override void jE(int code, string description) {
			if (b != null) b.j(code, description);
		}
		public override void FireError(int code, string description) {
			if (b != null) b.U(code, description);
		}
	}
}
