/*
 * Asks a time server for the current time and turns the reply into UTC and local time strings. V()
 * runs action 1 and m() runs action 2. Execute claims the busy flag under xtx, sends a request
 * shaped by the protocol in b, then loops on TQ until Bv parses the reply and fills utcTime.
 * Action 2 also hands the local time to eaM.g.
 */
using System;

namespace ipw240P
{
	internal sealed class MyB : eMS
	{
		protected internal int b = 1;
		private int currentAction = 0;
		private string utcTime = "";
		private string localTime = "";
		private int port = 123;
		private string timeServer = "pool.ntp.org";
		private bool returnSecondsFraction = false;

		private Mcc owner = null;

		public MyB(object o2, object o4) : base(o2, o4) {
		if (o2 is Mcc) this.owner = (Mcc) o2;
		Reset(); // initialize everything.
		}

		public override void Tf() {
			Reset();
		}

		private void Reset() {
			this.Wp(60);
			this.b = 1;
			this.currentAction = 0;
			this.utcTime = "";
			this.localTime = "";
			this.port = 123;
			this.timeServer = "pool.ntp.org";
			this.returnSecondsFraction = false;
		}


		public void m() {
			V(2);
		}

		public void V() {
			V(1);
		}

		protected internal override string WB(euk setting) {
			if (setting.P("ReturnSecondsFraction")) {
				if (setting.h()) {
					return returnSecondsFraction.ToString();
				} else {
					this.returnSecondsFraction = setting.J();
				}
			} else {
				return base.WB(setting);
			}
			return "";
		}

		internal override void Ty() {
			utcTime = localTime = "";
			base.Ty();
		}

		internal override void Tp() {
			lock (xtx) {
				base.Tp();
				utcTime = localTime = "";
				euI.aj(xtx);
			}
		}

		public bool s() {
			return currentAction == 0;
		}

		public void V(int action) {
			this.Execute(action);
		}

		/// <summary>
		/// Action 0 calls Tp and sends nothing. The busy check and the claiming of currentAction
		/// share one lock, so a second caller gets error 1000. The finally block resets
		/// currentAction to 0 even when sending fails.
		/// </summary>
		private void Execute(int p) {
			if (p == 0) {
				this.Tp();
			} else {
				lock (xtx) {
					if (currentAction != 0) {
						throw new euS(1000, "Control is busy performing current action.");
					} else {
						this.Ty();
						currentAction = p;
					}
				}
				this.La(this.port);
				this.rf(this.timeServer);
				euL request = new euL();
				try {
					this.Sd();
					// Protocol 1 sends 48 bytes, the first one 27 and the rest zero; protocol 0
					// sends the text request instead.
					if (b == 1) {
						request.F(27);
					for (int index = 1; index < 48; index++)
							request.F(0);
					} else {
						request.u(euT.JP("time?"));
					}
					this.vv(true);
					this.q(request.Y());
					lock (this.xtx) {
						while (utcTime.Length == 0) this.TQ();
					}
				} finally {
					currentAction = 0;
					vv(false);
				}
			}
		}

		public string i() {
			return localTime;
		}

		public string n() {
			return utcTime;
		}

	
		public int c() {
			return this.port;
		}

		public void k(int value) {
			this.port = value;
		}

		public string o() {
			return this.timeServer;
		}

		public void q(string value) {
			this.timeServer = value;
		}

		public int q() {
			return b;
		}

		/// <summary>
		/// Choosing a protocol overwrites the port (1 gives 123, 0 gives 37), so a custom port must
		/// be set after the protocol.
		/// </summary>
		public void P(int value) {
			if (value < 0 || value > 1) {
				throw new euS(202, "Invalid Protocol.");
			}
			b = value;
			if (value == 1) k(123);
			else k(37);
		}

		public override void FireError(int code, string description) {
			if (owner != null) {
				owner.FireError(code, description);
			}
		}

		public override void Bv(byte[] data, string address, int port) {
			try {
				this.vv(false);
			} catch (euS) {}

			int secondsOffset = 0;
			int fractionOffset = -1;
			// Protocol 1 reads the seconds at offset 40 and the fraction at offset 44; otherwise
			// the seconds come from offset 0 and the fraction stays 0.
			if (b == 1) {
				secondsOffset = 40;
				fractionOffset = 44;
			}
			long seconds = euT.c(data, secondsOffset, 4) & 0xffffffff;
			long fraction = 0;
			if (fractionOffset > 0 && data.Length >= fractionOffset + 4) {
				fraction = euT.c(data, fractionOffset, 4) & 0xffffffff;
				// Scales the fraction to ten-thousandths: 2147483648 gives 0.5, then (0.5 +
				// 0.00005) * 10000 = 5000.5, which truncates to 5000.
				double fractionValue = fraction / 4294967296.0;
				fraction = (long) ((fractionValue + 0.00005) * 10000);
			}

			System.Globalization.CultureInfo culture = new System.Globalization.CultureInfo("en-US", false);
			System.DateTime utc = new System.DateTime(1900, 1, 1, 0, 0, 0, 0, culture.Calendar);
			utc = utc.AddMilliseconds(seconds * 1000); // convert NTP to DateTime
			System.DateTime local = utc.ToLocalTime();

			// A failure here becomes error 700 through Sp instead of an exception, so the time
			// strings are still filled and the waiting caller ends.
			try {
				if (currentAction == 2) {
					if (euP.X()) {
						eaM.g(local);
					}
				}
			} catch (Exception ex) {
				string message = "Could not set system time: " + euS.R(ex);
				Sp(new euS(700, message));
			}
			utcTime = utc.ToString("MM/dd/yyyy HH:mm:ss"); // return UTC time
			if (returnSecondsFraction) {
				utcTime = utcTime + "." + fraction.ToString("d4"); // add fractional seconds to UTC time if asked
			}
			localTime = local.ToString("MM/dd/yyyy HH:mm:ss"); // return local time
		}
	
	}
}
