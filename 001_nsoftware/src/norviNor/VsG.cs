using System;

namespace norviNor
{
	/* The VsG class is designed to provide a data whois communication channel. */
	internal sealed class VsG : Vuh
	{
		/* Private fields */
		private int busyAction = 0;
		private string whoisServer = "";
		private string initialServer = "whois.internic.net";
		private Vhw response = new Vhw();
		private Vaz owner = null;
		
		public VsG(Object ao, Object ap) : base(ao, ap)
		{
			if (ao is Vaz) {
				this.owner = (Vaz) ao;
			}
			try {
				So(43);
				XL(true);
			}
			catch (VOw) {
			}
		}
		public override void IT()
		{
			busyAction = 0;
			whoisServer = "";
			this.initialServer = "whois.internic.net";
			response = new Vhw();
		}
		/* Returns whether or not the network component is ready to perform an action. */
		public bool g()
		{
			return busyAction == 0;
		}

		/* Connects, sends the passed query, and receives the response. */
		public void SD(string domain)
		{
			// A null domain does nothing; an empty domain calls IC instead of running a query.
			if (domain == null) {
			} else if (domain.Length == 0) {
				IC();
			} else {
				lock (wkh) {
					if (busyAction != 0) {
						throw new VOw(531, "Busy performing current action.");
					}
					Io();
					busyAction = 1;
					this.B = domain;
				}
				string target = whoisServer;
				try {
					// The registrar server is looked up only when none is set; a server set before
					// the query is used directly.
					if (target.Length == 0) {
						// Make connection to registrar server
						this.Tz(this.initialServer);
						lock (wkh) {
							this.P(true, true);
						}
						// ask registrar server for the domain
						if (this.initialServer.ToLower(System.Globalization.CultureInfo.InvariantCulture).Equals("whois.iana.org")) {
							this.yW(VOf.hz(domain + "\r\n"));
						}
						else {
							this.yW(VOf.hz("domain " + domain + "\r\n"));
						}

						// Lines are read until one names a server; matching is case-insensitive
						// because each line is lower-cased first.
						while (target.Length == 0) {
							this.TD();
							int start = -1;
							int keyLength = "whois server:".Length;
							if (this.initialServer.ToLower(System.Globalization.CultureInfo.InvariantCulture).Equals("whois.iana.org")) {
								start = this.M.ToLower(System.Globalization.CultureInfo.InvariantCulture).IndexOf("refer:", System.StringComparison.Ordinal);
								keyLength = "refer:".Length;
							}
							else {
								start = this.M.ToLower(System.Globalization.CultureInfo.InvariantCulture).IndexOf("whois server:", System.StringComparison.Ordinal);
							}
							int end = 0;
							if (!(start == -1)) {
								try {
									start += keyLength;
									// Spaces and tabs after the key are skipped, and the name ends
									// at the next space or tab; an exception from reading past the
									// end of the line is caught so the name runs to the end of the
									// line.
									while (this.M[start] == ' ' || this.M[start] == '\t') {
										start++;
									}
								}
								catch (Exception) {
								}
								try {
									end = start;
									while (this.M[end] != ' ' && !(this.M[end] == '\t')) {
										end++;
									}
								}
								catch (Exception) {
								}
								target = VOf.i(this.M, start, end);
							}
						}
						lock (wkh) {
							this.P(false, true);
						}
					}

					// reconnect to the proper server
					response.w(0);

                    this.Tz(target);
					Tq();
					this.yW(VOf.hz(domain + "\r\n"));
					try {
						while (this.TB()) {
							this.TD();
							response.DJ(this.M).DJ("\r\n");
						}
					}
					catch (VOw ex) {
						// Error 32000 ends the read loop as a normal end of the reply; any other
						// error is thrown again.
						if (!(ex.P() == 32000)) {
							throw ex;
						}
					}
				}
				finally {
					lock (wkh) {
						try {
							this.P(false, true);
						}
						catch (VOw) {
						}
						busyAction = 0;
						Iq();
					}
					// This check runs after cleanup, so a failed lookup still releases the busy
					// flag before error 125 is thrown.
					if (target.Length == 0) {
						String message = "Can't find registrar server for domain. Please supply in the Server property.";
						throw new VOw(125, message);
					}
				}
			}
		}

		/* Contains whois response after the Query method has returned. */
		public String U()
		{
			return response.w();
		}
		/* The whois database server used to fetch whois information. */
		public String x()
		{
			return whoisServer;
		}

		/* The whois database server used to fetch whois information. */
		public void SK(String server)
		{
			lock (wkh) {
				if (busyAction != 0) {
					throw new VOw(531, "Busy performing current action.");
				}
				whoisServer = (server!=null)? server : "";
			}
		}
		/* Address of the initial whois server. */
		public String E()
		{
			return this.initialServer;
		}

		/* Address of the initial whois server. */
		public void Sq(String server)
		{
			lock (wkh) {
				if (busyAction != 0) {
					throw new VOw(531, "Busy performing current action.");
				}
				this.initialServer = (server!=null)? server : "";
			}
		}

		/* The port of the whois server (default is 43). */
		public int Q()
		{
			return XD();
		}

		/* The port of the whois server (default is 43). */
		public void So(int port)
		{
			this.ya(port);
		}
		/* Fires when a connection to the server has completed (or failed). */
		public override void WS(int code, string description)
		{
			if (this.owner != null) {
				this.owner.FireConnected(code, description);
			}
		}
		/* Fires to report on the connection with a firewall. */
		public override void Vq(string connectionEvent, int code, string description, string extra)
		{
			if (this.owner != null) {
				this.owner.FireConnectionStatus(connectionEvent, code, description);
			}
		}
		/* Fires when a connection is closed. */
		public override void Wy(int code, string description)
		{
			if (this.owner != null) {
				this.owner.FireDisconnected(code, description);
			}
		}
		/* Fires in case of an error. */
		public override void WD(int code, string description)
		{
			if (this.owner != null) {
				this.owner.FireError(code, description);
			}
		}
	}
}
