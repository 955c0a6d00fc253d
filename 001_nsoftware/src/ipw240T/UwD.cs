/*
 * Asks a time server for the current time, either with a 48-byte NTP packet (protocol 1, default
 * port 123) or with a text request (protocol 0, default port 37), and turns the returned count of
 * seconds into GMT and local date strings. w records the request mode, sends one datagram and then
 * blocks under the wgj lock until the receive callback kG fills timeText. Mode 2 also tries to set
 * the system clock from the reply, mode 1 only reads it, and mode 0 cancels through DW. Only one
 * request may run at a time.
 */
namespace ipw240T  {
	using System;
	using System.Net.Sockets;
	using nsoftware.ipworks;


	internal sealed class UwD: UZZ {
		/// <summary>
		/// W selects the protocol: 1 sends the NTP packet and reads the seconds at offset 40, while
		/// 0 sends the text request and reads them at offset 0. It is set through F, which also
		/// resets the port.
		/// </summary>
		protected internal int W = 1;
		/// <summary>
		/// 0 means idle; 1 or 2 is the mode of the request in progress, and only 2 makes kG try to
		/// set the system clock.
		/// </summary>
		private int requestMode = 0;
		private string timeText = "";
		private string localTimeText = "";
		private int port = 123;
		private string timeServer = "pool.ntp.org";
		private bool returnSecondsFraction = false;
		private UjZ ownerComponent = null;

        public UwD(object owner, object control) : base(owner, control) {
			if (owner is UjZ) this.ownerComponent = (UjZ) owner;
			Initialize();
			}

		public override void DH() {
			Initialize();
			}

		private void Initialize() {
			Yk(60);
			W = 1;
			this.requestMode = 0;
			this.timeText = "";
			this.localTimeText = "";
			this.port = 123;
			this.timeServer = "pool.ntp.org";
			this.returnSecondsFraction = false;
			}


		public void S() { w(2); }
		public void y() { w(1); }

		/// <summary>
		/// Only ReturnSecondsFraction is handled here: when prop.J() is true its value is returned
		/// as text, otherwise it is assigned from prop.b() and an empty string is returned; other
		/// names go to the base.
		/// </summary>
		protected internal override string Ys(XUL prop) {
			if (prop.N("ReturnSecondsFraction")) {
				if (prop.J())
					return(this.returnSecondsFraction.ToString() ?? "");
				else
					this.returnSecondsFraction = prop.b();
			} else 
				return base.Ys(prop);
			return "";
		}

		internal override void cX() {
			this.timeText = localTimeText = "";
			base.cX();
		}

		internal override void DW() {
			lock (wgj) {
				 base.DW();
				 this.timeText = localTimeText = ""; 
				 XXa.OI(wgj);
			}
		}

		public bool N() { return (this.requestMode == 0); }
       
        public void w(int timeGmt) { RequestTime(timeGmt); }

		private void RequestTime(int timeGmt) {
			if (timeGmt == 0) {
				DW();
				return;
			}

			// The busy check and the mode assignment share one lock, so two callers cannot both
			// start a request.
			lock (wgj) {
				if (this.requestMode != 0) 
					throw new XUZ(1000, "Control is busy performing current action.");
				
				cX();
				this.requestMode = timeGmt;
			}
			
			sN(port);
			aQ(timeServer);
			XXX request = new XXX();

			try{
				z();
				if (W == 1)
				{	// NTP client request: version 3, mode 3
					// 0x1B is the first header byte; the loop pads the packet to the 48 bytes of
					// an NTP header.
					request.Oj(0x1B);
					for (int i = 1; i < 48; i++)
						request.Oj(0);
				} else {
				    request.Oc(XUq.by("time?"));
				}

				uM(true);
				this.r(request.C());

				// Wait for time and other params to be returned
				lock (wgj) {
					// Loops until kG stores a non-empty timeText; cX above emptied it, so an
					// earlier reply cannot end this wait.
					while (this.timeText.Length == 0) 
						DR();
				}
			}
			finally {
				// Runs even when sending or waiting fails, so the component stops reporting busy
				// and another request can start.
				this.requestMode = 0;
				uM(false);
			}
		}

		public string r() { return localTimeText; }

		public string U() { return this.timeText; }

		public int i() { return this.port; }

		public void S(int tcpPort) { this.port = tcpPort; }

		public string m() { return timeServer; }

		public void U(string timeServer) { this.timeServer = timeServer; }
        
		public int J() { return W; }
        
         /// <summary>
         /// Only 0 and 1 are accepted. Choosing a protocol overwrites any port set earlier, so the
         /// port must be set after the protocol.
         /// </summary>
         public void F(int protocol) {
			if (protocol < 0 || protocol > 1)
				throw new XUZ(202, "Invalid Protocol.");

			W = protocol;

            // set default port for protocol.
            if (protocol == 1)
              S(123);
            else
              S(37);
        }

		public override void et(int errorCode, string message) {
			if (ownerComponent != null)
				ownerComponent.FireError(errorCode, message);
		}

		/**
        *   *   Called by the Time service when a datagram is received
        *      
        */
		public override void kG(byte[] datagramData, string datagramAddress, int datagramPort) {

			try {
				uM(false);
			} catch (XUZ) { }

			// offset 40 for NTP, offset 0 for time server.
			int timeOffset = 0;

			// offset is 44 for NTP with fractions of second.
			int fractionOffset = -1;

			if (this.W == 1) {
				timeOffset = 40;
				fractionOffset = 44;
			}

			// Masking keeps the 32-bit seconds count unsigned, so values of 2^31 or more do not
			// turn negative.
			long seconds = XUq.b(datagramData, timeOffset, 4) & 0xffffffffL;
			long fraction = 0;

			// Account for fraction seconds
			if (fractionOffset > 0) {

				if (!(datagramData.Length < (fractionOffset+4))) {
					fraction = XUq.b(datagramData, fractionOffset, 4) & 0xffffffffL;
					// Scales the 32-bit NTP fraction to part of a second and rounds it to four
					// digits: 2147483648 gives 0.5, and (0.50005*10000) truncates to 5000, shown
					// as .5000.
					double tmp = (double)fraction/4294967296;
					fraction = (long)((tmp+0.00005)*10000);
				}
			}	

			System.Globalization.CultureInfo c = new System.Globalization.CultureInfo("en-US",false);
			// The seconds value is counted from 1 January 1900 for either protocol.
			DateTime gmt = new DateTime(1900, 1, 1, 0, 0, 0, 0, c.Calendar);
			gmt = gmt.AddMilliseconds(seconds*1000);
			DateTime local = gmt.ToLocalTime();

			// Set Local System clock if request.
			try {
				if (this.requestMode == 2) {					
					if(XUD.h()) {
						XXv.F(local);
					}
				}
			} catch ( Exception e ) {
				// A failure to set the clock is reported through jk with code 700, but timeText is
				// still filled afterwards.
				string em = "Could not set system time: " + XUZ.w(e);
				this.jk(new XUZ(700, em));
			}

			// Set function return variables
			this.timeText = gmt.ToString("MM/dd/yyyy HH:mm:ss");

			// Show seconds fraction if set.
			if (returnSecondsFraction) {
				this.timeText = this.timeText + "." + fraction.ToString("d4");
			}

			localTimeText = local.ToString("MM/dd/yyyy HH:mm:ss");
		}

	}
}
