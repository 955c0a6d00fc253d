using System;


namespace zalveZo
{
	internal sealed class Jlb : KXz
	{
		/// <summary>
		/// Internal constructor.
		/// </summary>
		public Jlb(object owner, object context): base(context) {
			if (owner is Jug) {
				ownerComponent = (Jug) owner;
			}
			Reset();
		}

		// INTERNAL USE ONLY.
		public override void xS() {
			Reset();
		}

		private void Reset() {
			fileMode = "0600";
			bytesRemaining = 0;
			remoteFile = "";
			responseBuffer = new KQS();
			localFile = null;
			protocol = 0;
			currentAction = 0;
			LI(60);
		}

		// EVENT HANDLING SUPPORT

		public override void tk(int statusCode, string description) {
			if (ownerComponent != null) ownerComponent.FireConnected(statusCode, description);
		}

		public override void kI(string connectionEvent, int statusCode, string description, string extra) {
			if (ownerComponent != null) {
				ownerComponent.FireConnectionStatus(connectionEvent, statusCode, description);
			}
		}

		public override void tv(int statusCode, string description) {
			if (ownerComponent != null) {
				ownerComponent.FireDisconnected(statusCode, description);
			}
		}

		public override void tf(byte[] data, bool eol) {
			// While the size is still unknown (-1), data is a protocol reply, not file content.
			if (bytesRemaining == -1) {
				base.tf(data, eol);
				return;
			}

			if (data.Length > bytesRemaining) {
				byte[] part = new byte[Math.Max(bytesRemaining, 0)];
				Array.Copy(data, part, part.Length);
				data = part;
			}

			try {
				localFile.NO(data);
			} catch(System.IO.IOException) {
				hI(new KQQ(304, "Cannot write to file."));
				try {
					l(false, false);
				} catch(KQQ) {
					// Exception ignored; not all callbacks are synchronized.
				}

				return;
			}

			// The file is complete once the bytes written reach the size announced in the "C"
			// line. Zero or less ends the receive.
			bytesRemaining -= data.Length;

			if (! (bytesRemaining > 0)) {
				try {
					// Send the closing acknowledgement, then disconnect. Either call may run off
					// the caller's thread, so its errors are dropped here.
					aM(KXz.V);
				} catch(KQQ) {
					// Exception ignored; not all callbacks are synchronized.
				}

				try {
					hE(false);
				} catch(KQQ) {
					// Exception ignored; not all callbacks are synchronized.
				}
			}
		}

		public override void dk(byte[] data, bool eol) {
			responseBuffer.M(data);
		}

		// PROPERTY ACCESS METHODS

		public string c() {
			return fileMode;
		}

		public void F(string value) {
			fileMode = (value != null) ? value : "";
		}

		public string g() {
			return remoteFile;
		}

		public void s(string value) {
			remoteFile = (value != null) ? value : "";
		}

		public string e() {
			return w();
		}

		public void n(string value) {
			GO(value);
		}

		public string u() {
			return o();
		}

		public void c(string value) {
			Gb(value);
		}

		public int F() {
			return protocol;
		}

		/// <summary>
		/// Only 0 and 1 are accepted. Each one selects the value passed to ah, and an invalid value
		/// leaves protocol unchanged.
		/// </summary>
		public void p(int value) {
			switch(value) {
				case 0:
					ah(512);
					break;
				case 1:
					ah(514);
					break;
				default:
					throw new KQQ(202, "Invalid protocol.");
			}

			protocol = value;
		}

		public bool Q() {
			return currentAction == 0;
		}

		// METHODS

		/// <summary>
		/// Used to receive a file from the server.
		/// </summary>
		public void B() {
			a(1);
		}

		/// <summary>
		/// Used to send a file from the client to the server.
		/// </summary>
		public void i() {
			a(2);
		}

		public void a(int action) {
			RunAction(action);
		}

		private void RunAction(int action) {
			if (action == 0) {
				// We are in the case that we are not transferring.
				xE();
				return;
			}

			// The busy check and the claim of currentAction share one lock, so two transfers
			// cannot start at once.
			lock (((KKz)this).v) {
				if (currentAction != 0) {
					throw new KQQ(305, "Busy performing current action.");
				}

				Ub();
				currentAction = action;
			}

			try {

				// These checks should be done first so that any exception
				// is caught and dealt with in the finally clause.

				if (Lz().Length == 0) {
					throw new KQQ(306, "A valid local file is required for this operation.");
				}

				if (remoteFile.Length == 0) {
					throw new KQQ(307, "A valid remote file is required for this operation.");
				}

				responseBuffer.s();
				aa(KKz.wjn);
				// A value of -1 sends incoming data in tf to the base handler instead of the local
				// file, until a "C" line gives the real size.
				bytesRemaining = -1;

				switch (action) {
					case 1:
						// Receive a file from the server.
						l("rcp -f " + QuoteArgument(remoteFile), false);

						// Read the first line; skip it if it is a "D" line.
						Nr(KXz.V);
						if (W.StartsWith("D", StringComparison.Ordinal)) Nr(KXz.V);

						// If the result is not "C", error.
						if (!W.StartsWith("C", StringComparison.Ordinal)) {
							// If the line does not start with the KXz.E prefix, the text gathered
							// by dk is reported instead of the line itself.
							string message = "RCP protocol error. " + (W.StartsWith(KXz.E, StringComparison.Ordinal) ? W : responseBuffer.B());
							throw new KQQ(311, message);
						}

						// With a line such as "C0644 1234 name", sizeStart is 6 and sizeEnd is 10,
						// so "1234" is parsed. If no second space exists, sizeEnd is -1.
						int sizeStart = W.IndexOf(' ') + 1;
						int sizeEnd = W.IndexOf(' ', sizeStart);
						try {
							bytesRemaining = int.Parse(KQJ.s(W, sizeStart, sizeEnd));
						} catch (System.Exception) {
							throw new KQQ(311, "RCP protocol error. Invalid server response");
						}

						// Open local file.
						try {
							localFile = new KdS(Lz());
						} catch(System.IO.IOException) {
							throw new KQQ(304, "Cannot write to file \"" + Lz() + "\".");
						}

						aa(KKz.j);
						aM(KXz.V);
						NY(true);

						D();

						break;
					case 2:
						// Send a file to the server.
						l("rcp -t " + QuoteArgument(remoteFile), false);
						KQF sourceFile = new KQF(uff);
						if (sourceFile == null) {
							throw new KQQ(305, "Could not open file \"" + uff + "\".");
						}

						// get the response
						aa(KXz.V);

						// The send header is "C", the mode, the size and the remote name, ending
						// in a newline. For example: "C0600 512 report.txt\n".
						Nr(KQJ.eg("C" + fileMode + " " + sourceFile.Cx().ToString() + " " + remoteFile + '\n'));

						// We should get an empty string here.
						if (W.Length > 0) {
							throw new KQQ(311, "RCP protocol error. " + W + ".");
						}

						// We are now ready to send.
						o(uff, 2, 1, false);
						hE(false);
						break;
				}
			} catch(KQQ ex) {
				hI(ex);
			} finally {
				// Text left in base.s after the transfer is a server error, even if the steps
				// above succeeded.
				if (base.s.Length > 0) {
					hI(new KQQ(311, "RCP protocol error. " + base.s + "."));
				}

				lock (((KKz)this).v) {
					if (localFile != null) {
						try {
							localFile.LA();
						} catch(System.IO.IOException) {
							hI(new KQQ(304, "Cannot write to local file."));
						}
					}

					// The pending error is captured before l(false, false), and rethrown only
					// after currentAction is cleared. This way a failed transfer still leaves the
					// object ready for the next one.
					KQQ pendingError = wjw;
					try {
						l(false, false);
					} finally {
						currentAction = 0;
					}
					UO();

					if (pendingError != null) {
						throw pendingError;
					}
				}
			}
		}

		// Quotes a value as a single argument for the remote shell.
		private static string QuoteArgument(string value) {
			// Single-quoting blocks shell expansion. An embedded quote becomes '\'' so that it
			// closes, escapes and reopens the string. For example, a'b becomes 'a'\''b'.
			return "'" + value.Replace("'", "'\\''") + "'";
		}

		private string fileMode = "0600";
		private int bytesRemaining = 0;
		private string remoteFile = "";
		private KQS responseBuffer = new KQS();
		private KdS localFile = null;
		private int protocol = 0;
		private int currentAction = 0;
		private Jug ownerComponent = null;
	}
}
