/*
 * Sends pages over a line-based command protocol that the log text names SNPP. The public action
 * methods all go through DoAction, which lets one action run at a time by guarding the
 * currentAction slot with a lock on ho. An action connects, disconnects, sends a page or sends a
 * raw command. Each command line goes through e(line), which reads reply lines into mu until one
 * is final. Log lines and errors go to the owner only when the owner is an ipw50y.
 */
using nsoftware.core.j2cs;
#pragma warning disable 1591
#pragma warning disable 1142
namespace nsoftware.core {
	internal class ipw50b4 : ipw50bk {
		internal const int aho = 0;
		internal const int ahp = 1;
		internal const int ahq = 2;
		internal const int ahr = 3;
		internal const int ahs = 4;
		internal const int aht = 5;
		internal const int ahu = 0;
		internal const int ahv = 1;
		internal const int ahw = 2;
		private const int DefaultPort = 444;
		private ipw50v command;
		private int currentAction = 0;
		private ipw50v message;
		private ipw50v pagerId;
		private ipw50v callerId;
		private ipw50y eventSink = null;

		/// <summary>
		/// Errors from setting the default port are swallowed, so construction still completes.
		/// </summary>
		public ipw50b4(object owner, object context) : base(owner, context) {
			if (owner is ipw50y) {
				eventSink = (ipw50y) owner;
			}
			j(ipw50q.r);
			try {
				ag(DefaultPort);
			}
			catch (ipw50ax) {
			}
			ClearFields();
		}

		/// <summary>
		/// The parameterless methods only choose an action code: g connects (1), ad disconnects
		/// (2), m clears fields (4) and e sends a page (3).
		/// </summary>
		public void g() {
			c(1);
		}

		public void ad() {
			c(2);
		}

		public void m() {
			c(4);
		}

		public void e() {
			c(3);
		}

		/// <summary>
		/// A null line sends nothing and only reads replies, which Connect uses for the greeting.
		/// The first character of each reply decides what happens next: 3, 8 or 9 ends the loop,
		/// and 2 ends it unless mu.g("214") holds. A 1 keeps reading, while an empty reply or any
		/// other character throws 321. For example, the replies '214 …' then '250 …' take two
		/// passes.
		/// </summary>
		internal void e(ipw50v line) {
			if (line != null) {
				a(0, line);
			}
			e(line, ipw50q.o);
			bool done = false;

			do {
				bool failed = false;
				a(1, mu);
				int length = mu.d();
				if (length > 0) {
					switch (mu.b(0)) {
						case '2':
							if (!mu.g("214")) {
								done = true;
							}
							break;
						case '3':
						case '8':
						case '9':
							done = true;
							break;
						case '1':
							break;
						default:
							failed = true;
							break;
					}
				}
				else {
					failed = true;
				}
				if (failed) {
					throw new ipw50ax(321, mu);
				}
				if (!done) {
					bm();
				}
			}
			while (!done);
		}

		/// <summary>
		/// An empty pager id fails with 324. The message is followed by CRLF and a dot to close the
		/// data. A bad reply to any step stops the rest of the steps.
		/// </summary>
		private void SendPage() {
			if (pagerId.d() == 0) {
				throw new ipw50ax(324);
			}
			e(ipw50v.a(ipw50v.a("PAGE "), pagerId));
			e(ipw50v.a("DATA"));
			e(ipw50v.a(message, ipw50v.a("\r\n.")));
			e(ipw50v.a("SEND"));
		}

		private void ClearFields() {
			command = callerId = message = pagerId = ipw50v.a("");
		}

		/// <summary>
		/// Does nothing when b4() reports an existing connection. CALL is sent only when a caller
		/// id is set. On any failure the connection is torn down, errors from that are ignored, and
		/// the first error is rethrown.
		/// </summary>
		private void Connect() {
			if (!b4()) {
				a(2, ipw50v.a("Connecting to SNPP server."));
				bt();
				try {
					e(null);
					if (callerId.d() > 0) {
						e(ipw50v.a(ipw50v.a("CALL "), callerId));
					}
				}
				catch (ipw50ax ex) {
					try {
						Disconnect();
					}
					catch (ipw50ax) {
					}
					throw ex;
				}
			}
		}

		private void Disconnect() {
			if (b4()) {
				try {
					a(2, ipw50v.a("Forcing disconnection from SNPP server."));
					e(ipw50v.a("QUIT"));
				}
				finally {
					// Runs in the finally, so the connection closes even if QUIT fails.
					base.f(false);
				}
			}
		}

		public void c(int action) {
			DoAction(action);
		}

		/// <summary>
		/// Action 0 skips the busy check. Any other action fails with 323 while another one holds
		/// currentAction.
		/// </summary>
		private void DoAction(int action) {
			if (action == 0) {
				ay();
			}
			else {
				object lockObject;
				System.Threading.Monitor.Enter(lockObject = this.ho);
				try {
					if (currentAction != 0) {
						throw new ipw50ax(323);
					}
					ai();
					currentAction = action;
				}
				finally {
					System.Threading.Monitor.Exit(lockObject);
				}
				try {
					try {
						switch (action) {
							case 1:
								Connect();
								break;
							case 2:
								Disconnect();
								break;
							case 3:
								Connect();
								SendPage();

								break;
							case 4:
								ClearFields();
								break;
							case 5:
								if (command.d() > 0) {
									e(command);
								}
								break;
						}
					}
					catch (ipw50ax ex) {
						if (hp == null) {
							// Only the first error is kept in hp.
							hp = ex;
						}
					}
				}
				finally {
					// The slot is freed under the lock before the pending error is thrown, so a
					// failed action never leaves the object busy. Code 201 also calls a(false,
					// 0L), and failures from that call are ignored.
					System.Threading.Monitor.Enter(lockObject = this.ho);
					try {
						currentAction = 0;
						if (hp != null) {
							if (hp.b() == 201) {
								try {
									a(false, 0L);
								}
								catch (ipw50ax) {
								}
							}					
							throw hp;
						}
					}
					finally {
						System.Threading.Monitor.Exit(lockObject);
					}
				}
			}
		}

		public int h() {
			int result = currentAction;
			return result;
		}

		public ipw50v f() {
			ipw50v result = b9();
			return result;
		}

		public void d(ipw50v value) {
			try {
				am(value);
			}
			catch (ipw50ax ex) {
				throw ex;
			}
		}

		public int l() {
			int result = bz();
			return result;
		}

		public void b(int value) {
			ag(value);
		}

		public ipw50v k() {
			ipw50v result = pagerId;
			return result;
		}

		public void b(ipw50v value) {
			pagerId = value != null ? value : ipw50q.l;
		}

		public ipw50v i() {
			ipw50v result = message;
			return result;
		}

		public void f(ipw50v value) {
			message = value != null ? value : ipw50q.l;
		}

		public ipw50v j() {
			ipw50v result = callerId;
			return result;
		}

		public void a(ipw50v value) {
			callerId = value != null ? value : ipw50q.l;
		}

		/// <summary>
		/// Stores the command and runs action 5 at once. An empty command sends nothing.
		/// </summary>
		public void c(ipw50v value) {
			command = value != null ? value : ipw50q.l;
			DoAction(5);
		}

		public override void c(ipw50ax error) {
			base.c(error);
			if (error == null) {
				a(2, ipw50v.a("Connected."));
			}
			else {
				// Connection failures are reported as error 322, not as the received error.
				a(new ipw50ax(322));
			}
		}

		public override void b(ipw50ax error) {
			base.b(error);
			if (error == null) {
				a(2, ipw50v.a("Disconnected."));
			}
			else {
				a(new ipw50ax(322));
			}
		}

		/// <summary>
		/// Levels used here are 0 for sent lines, 1 for replies and 2 for status text.
		/// </summary>
		public virtual void a(int level, ipw50v text) {
			if (eventSink != null) {
				eventSink.b(level, text);
			}
		}

		public override void a(ipw50ax error) {
			if (eventSink != null) {
				eventSink.a(error.b(), error.c());
			}
		}
	}
}
