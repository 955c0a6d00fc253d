/*
 * Queries a time server and turns the reply into UTC and local time strings, optionally setting
 * the system clock. DoAction clears old results, sends either a 48-byte SNTP request or the RFC
 * 868 request text to timeServer and remotePort, then waits under uov until rP fills utcTime. The
 * action field allows one request at a time and tells rP whether to set the clock (2) or only
 * report (1).
 */
using System;
using nsoftware.Sys.Internal.Public;

namespace priveRo {
	internal sealed class YNp : Ycb {
		protected internal int W = 1; //Protocol: 0 = Time protocol (RFC 868); 1 = SNTP
		private int action = 0; // action 
		private string utcTime = ""; // time as MM/dd/yyyy HH:mm:ss, UTC
		private string localTime = ""; // time as MM/dd/yyyy HH:mm:ss, Local 
		private int remotePort = 123; // RemotePort
		private string timeServer = "pool.ntp.org"; // Hostname
		private bool returnSecondsFraction = false; // ParseMilliseconds
		private jXG events = null; // events object

		public YNp(object a, object c) : base(a,c) {
	  
			if (a is jXG) {
				events = (jXG)a;  
			}
			Reset();
		}

		public override void KS() {
			Reset();
		}

		private void Reset() {
			W = 1;
			action = 0;
			utcTime = "";
			localTime = "";
			this.remotePort = 123;
			timeServer = "pool.ntp.org";
			returnSecondsFraction = false;
		}

		/// <summary>
		/// Action 2 queries and then sets the system clock from the reply; v below only queries.
		/// </summary>
		public void u() {
			Tx(2);
		}

		public void v() {
			Tx(1);
		}

		/// <summary>
		/// Handles only ReturnSecondsFraction: when a.H() is true it returns the current value,
		/// otherwise it stores a.k(). Every other setting goes to the base class.
		/// </summary>
		protected internal override string gP(jRT a) {
			if (a.M("ReturnSecondsFraction")) {
				if (a.H()) {
					return returnSecondsFraction.ToString();
				}
				else {
					returnSecondsFraction = a.k();
				}
			}
			else {
				return base.gP(a);
			}
			return "";
		}

		internal override void SO() {
			utcTime = localTime = "";

			base.SO();
		}

		internal override void Kh() {
			lock (uov) {
				base.Kh();

				utcTime = localTime = "";

				jRX.M(uov);
			}
		}

		public bool A() {
			return action == 0;
		}

		public void Tx(int a) {
			DoAction(a);
		}

		/// <summary>
		/// Zero aborts through Kh. Any other value fails with 1000 while a request is pending. The
		/// finally block clears action even if sending or waiting throws.
		/// </summary>
		private void DoAction(int requested) {
			if (requested == 0) {
				Kh();
			}
			else {
				lock (uov) {
					if (action != 0) {
						throw new jRH(1000, "Control is busy performing current action.");
					}
					SO();
					action = requested;
				}
                FE(this.remotePort);
                gd(timeServer);

				xf();

				jRc packet = new jRc();
				try {
					if (W == 1) {
						// The SNTP request is a first byte of 27 followed by 47 zero bytes, 48
						// bytes in all.
						packet.o((byte)27);
						for (int i = 1; i < 48; i++) {
							packet.o((byte)0);
						}
					} else {
						packet.v(jRj.LK("time?"));
					}
					gh(true);

					E(packet.D());

					// Loops on Sc until rP has stored a non-empty utcTime.
					lock (uov) {
						while (utcTime.Length == 0) Sc();
					}
				}
				finally {
					action = 0;

					gh(false);
				}
			}
		}
		public string H() {
			return localTime;
		}

		public string R() {
			return utcTime;
		}

		public int C() {
			return remotePort;
		}
		
		public void Tr(int a) {
			remotePort = a;
		}

		public string t() {
			return timeServer;
		}
		public void TI(string a) {
			timeServer = a;
		}

		public int k() {
			return W;
		}

		/// <summary>
		/// Changing the protocol also resets the port: 1 gives 123 and 0 gives 37.
		/// </summary>
		public void TF(int a) {
			if (a < 0 || a > 1) {
				throw new jRH(202,"Invalid Protocol.");
			}
			W = a;
			if (a == 1) {
                Tr(123);
            } else {
	            Tr(37);
            }
		}

		public override void nd(int a, string c) {
			if (events != null) {
				events.FireError(a, c); 
	    	}
		}

		public override void rP(byte[] a, string c, int r) {
			try {
				gh(false);
			}
			catch (jRH) { }

			int secondsOffset = 0;
			int fractionOffset = -1;

			// SNTP reads the transmit timestamp at bytes 40 and 44. RFC 868 replies carry only
			// seconds at byte 0, so no fraction is read for them.
			if (W == 1) {
				secondsOffset = 40;
				fractionOffset = 44;
			}

			// The mask keeps 32 bits, so the seconds since 1900 read as unsigned.
			long seconds = jRj.FF(a, secondsOffset, 4) & 0xFFFFFFFF;
			long fraction = 0;

			if (fractionOffset > 0 && (a.Length >= fractionOffset + 4)) {
				fraction = jRj.FF(a, fractionOffset, 4) & 0xFFFFFFFF;
				// The fraction becomes rounded ten-thousandths: 0x80000000 gives 0.5, then 5000.5,
				// truncated to 5000 and shown as .5000.
				double fractionValue = (double)fraction / (double)0x100000000L;
				fraction = (long)((fractionValue + 0.00005) * 10000);
			}

			System.Globalization.CultureInfo culture = new System.Globalization.CultureInfo("en-US", false);
			DateTime utc = new DateTime(1900, 1, 1, 0, 0, 0, 0, culture.Calendar);
			utc = utc.AddMilliseconds(seconds * 1000);

			DateTime local = utc.ToLocalTime();

			try {
				if (action == 2) {
					// A failure here is reported through OW with code 700 instead of being thrown,
					// so the times below are still stored.
					CSystemTime.SetSystemTime(local);
				}
			}
			catch (Exception ex) {
				string message = "Could not set system time: " + jRH.H(ex);
				OW(new jRH(700, message));
			}

			// utcTime becoming non-empty is what ends the wait in DoAction.
			utcTime = utc.ToString("MM/dd/yyyy HH:mm:ss");

			if (returnSecondsFraction) {
				utcTime = utcTime + "." + fraction.ToString("d4");
			}

			localTime = local.ToString("MM/dd/yyyy HH:mm:ss");
		}
	}
}
