/*
 * Runs a line-oriented exchange on top of ipw50ao, and adds ipw50j, which sends NUL-separated
 * fields with a command from a local port below 1000 and can accept a second inbound connection
 * whose data goes to b(byte[], bool). Incoming bytes arrive in a(byte[], bool) and collect in
 * receiveBuffer. bl() cuts them into mu at the terminator from b3(), or at length ca() when there
 * is no terminator. bm() then waits under the lock object ho until mu is set or a stored error hp
 * is thrown. ai() sets k, which every send and wait receives, so it runs before each new exchange.
 * File data goes out through SendStream in 20000-byte chunks and is written through localFile.
 */
namespace nsoftware.core {
	using System;
	using System.Net.Sockets;
	using System.IO;
	using Thread = System.Threading.Thread;
	
	internal class ipw50bk:ipw50ao
	{
		internal const int mp = 0;
		internal const int mq = 1;
		internal const int mr = 2;
		/// <summary>
		/// Value handed to every send and wait call; ai() sets it to 0 when base.d is 0 and to
		/// ipw50s.a() otherwise.
		/// </summary>
		protected internal long k;
		internal ipw50bk(Object context, Object owner):this(context, null, owner)
		{
		}
		/// <summary>
		/// Holds received bytes that bl() has not yet turned into a line; a(byte[], bool) appends
		/// here and bl() takes lines from offset 0.
		/// </summary>
		private ipw50bs receiveBuffer = new ipw50bs();
		internal ipw50bk(Object context, Socket socket, Object owner):base(context, socket, owner)
		{
			// Starts with a timeout of 60, passed through the clamping override below.
			s(60);
		}
		public override void s(int timeout)
		{
			// 0 is stored as the sentinel 2147483, which a0() reports back as 0. Any real value at
			// or above the sentinel drops to 2147482, so only 0 maps to it. Example: s(0) stores
			// 2147483, s(5000000) stores 2147482 and s(30) stores 30.
			if (timeout >= 2147483)
			{
				timeout = 2147482;
			}
			else if (timeout == 0)
			{
				timeout = 2147483;
			}
			base.s(timeout);
		}
		public override int a0()
		{
			// Reverses the mapping in s(): the sentinel reads as 0, and any other value returns
			// the base field d.
			int timeout = base.a0() == 2147483?0:base.d;
			return timeout;
		}
        /// <summary>
        /// The last complete line; bm() sets it to null and waits until it is filled again.
        /// </summary>
        protected internal nsoftware.core.j2cs.ipw50v mu = null;
		public nsoftware.core.j2cs.ipw50v bo()
		{
			nsoftware.core.j2cs.ipw50v result = mu;
			return result;
		}
        protected internal nsoftware.core.j2cs.ipw50v h = nsoftware.core.j2cs.ipw50v.a("");
		public nsoftware.core.j2cs.ipw50v bq()
		{
			nsoftware.core.j2cs.ipw50v result = h;
			return result;
		}
		public void ah(nsoftware.core.j2cs.ipw50v value)
		{
			// Null is replaced by ipw50q.l, so this setter never leaves h null.
			lock (ho)
			{
				h = value != null?value:ipw50q.l;
			}
		}
        protected internal nsoftware.core.j2cs.ipw50v i = nsoftware.core.j2cs.ipw50v.a("");
		public nsoftware.core.j2cs.ipw50v bp()
		{
			nsoftware.core.j2cs.ipw50v result = i;
			return result;
		}
		public void ai(nsoftware.core.j2cs.ipw50v value)
		{
			lock (ho)
			{
				i = value != null?value:ipw50q.l;
			}
		}
        private nsoftware.core.j2cs.ipw50w localFile = null;
		internal void g(byte[] command)
		{
			// Sends the raw bytes, then bm() blocks until a reply line is ready or an error is
			// thrown.
			a(command, k, 1);
			bm();
		}
        /// <summary>
        /// Running total of the counts seen by b(int, byte[]); a(int, bool) also uses it as the
        /// offset at which it starts reading the file h.
        /// </summary>
        internal int l = 0;
		internal void e(nsoftware.core.j2cs.ipw50v command, nsoftware.core.j2cs.ipw50v terminator)
		{
			// A null command sends nothing but still waits for the next line.
			if (command != null)
			{
				a(ipw50bm.c(nsoftware.core.j2cs.ipw50v.a(command, terminator)), k, 1);
			}
			bm();
		}
		internal void a(nsoftware.core.j2cs.ipw50v text, int mode)
		{
			a(ipw50bm.c(text), mode);
		}
		internal void ag(nsoftware.core.j2cs.ipw50v text)
		{
			a(ipw50bm.c(text), 1);
		}
		internal void a(byte[] data, int offset, int count, int mode)
		{
			a(data, offset, count, k, mode);
		}
		internal void a(byte[] data, int mode)
		{
			a(data, k, mode);
		}
		internal void f(byte[] data)
		{
			a(data, 1);
		}
		internal void bt()
		{
			// Returns at once if b4() already holds; otherwise it calls a(true, k) and waits on
			// b(k) until b4() becomes true, all while holding ho.
			lock (ho)
			{
				if (b4())
				{
					return ;
				}
				c(false);
				receiveBuffer.c();
				a(System.Threading.Thread.CurrentThread);
				a(true, k);
				while (!b4())
				{
					b(k);
				}
			}
		}
		internal void br()
		{
			// The counterpart of bt(): it waits on b(k) for as long as b4() still holds.
			lock (ho)
			{
				a(System.Threading.Thread.CurrentThread);
				c(true);
				while (b4())
				{
					b(k);
				}
			}
		}
		protected internal static nsoftware.core.j2cs.ipw50v a(nsoftware.core.j2cs.ipw50v text)
		{
			nsoftware.core.j2cs.ipw50v terminated;
			int end;
			nsoftware.core.j2cs.ipw50v result;
			// Null or empty text yields ipw50q.l. Otherwise a tail is appended ("\n\r\n" when
			// text.b("\r") holds, else "\r\n\r\n"), and the result is cut with a(0, end+2), where
			// end is what f returns for "\r\n\r\n".
			if (text == null || text.d() == 0)
			{
				result = ipw50q.l;
			}
			else
			{
				terminated = (text.b("\r"))?nsoftware.core.j2cs.ipw50v.a(text, nsoftware.core.j2cs.ipw50v.a("\n\r\n")):nsoftware.core.j2cs.ipw50v.a(text, nsoftware.core.j2cs.ipw50v.a("\r\n\r\n"));
				end = terminated.f("\r\n\r\n");
				result = nsoftware.core.j2cs.ipw50v.a(terminated.a(0, end+2));
			}
			return result;
		}
		internal void ay()
		{
			lock (ho)
			{
				// A 301 error is stored only when none is pending, so an earlier error is kept and
				// is the one bm() throws.
				if (hp == null)
				{
					hp = new ipw50ax(301);
				}
				try
				{
					// Failures of a(false, 0L) are dropped so that the ipw50b.a(ho) call below
					// always runs.
					a(false, 0L);
				}
				catch (ipw50ax)
				{
				}
				nsoftware.core.j2cs.ipw50b.a(ho);
			}
		}
		internal void ai()
		{
			lock (ho)
			{
				// Prepares a new exchange. Clearing hp lets bm() wait again instead of rethrowing
				// the last error.
				k = (base.d == 0)?0L:nsoftware.core.j2cs.ipw50s.a();
				hp = null;
			}
		}
        protected internal static bool d = true;
		protected internal void bn()
		{
			try
			{
				// Opens h for reading and writing into localFile. A missing or invalid path maps
				// to 303 and any other I/O failure to 304; FileNotFoundException must be caught
				// before IOException because it derives from it.
				localFile = new nsoftware.core.j2cs.ipw50w(h, nsoftware.core.j2cs.ipw50v.a("rw"));
			}
            catch (ArgumentException)
            {
                throw new ipw50ax(303);
            }
            catch (System.IO.FileNotFoundException)
            {
                throw new ipw50ax(303);
            }
            catch (System.IO.IOException)
            {
                throw new ipw50ax(304);
            }
		}
		protected internal void a(long position)
		{
			try
			{
				// Both localFile calls receive the same position, and an IOException is wrapped in
				// ipw50ax.
				localFile.b(position);
				localFile.a(position);
			}
            catch (System.IO.IOException error)
            {
                throw new ipw50ax(error);
            }
		}
		protected internal void a(byte[] data, byte[] terminator)
		{
			// Writing is skipped when no file is open, for example before bn() or after bs(). The
			// terminator is written after the data only when it has bytes.
			if (localFile != null)
			{
				try
				{
					localFile.a(data);
					if (terminator.Length > 0)
					{
						localFile.a(terminator);
					}
				}
				catch (System.IO.IOException)
				{
					// On a write failure the file is released through bs() before 304 is thrown,
					// so later writes are skipped.
					bs();
					throw new ipw50ax(304);
				}
			}
		}
		internal void af(int mode)
		{
			a(mode, false);
		}
		internal void a(int mode, bool reserved)
		{
			try
			{
				// Opens h read-only and starts at offset l, so bytes before l are not sent again;
				// open and seek failures become 302.
				nsoftware.core.j2cs.ipw50w file = new nsoftware.core.j2cs.ipw50w(h, nsoftware.core.j2cs.ipw50v.a("r"));
				file.b((long)l);
				SendStream(file, mode);
			}
			catch (System.IO.IOException)
			{
				throw new ipw50ax(302);
			}
		}
        private void SendStream(nsoftware.core.j2cs.ipw50w stream, int mode)
		{
			// Reads up to 20000 bytes per pass and sends each chunk with the given mode until the
			// read returns -1. Example: when reads fill the chunk, a 45000-byte source goes out as
			// 20000, 20000 and 5000 bytes.
			byte[] chunk = new byte[20000];
			try
			{
				for (; ; )
				{
					int count;
					try
					{
						count = stream.b(chunk);
					}
					catch (System.IO.IOException)
					{
						// A read failure becomes error 5; the finally block still calls
						// stream.b().
						throw new ipw50ax(5);
					}
					if (count == -1)
					{
						break;
					}
					a(chunk, 0, count, mode);
				}
			}
			finally
			{
				try
				{
					// Errors from stream.b() are dropped so they can't replace an exception
					// already leaving the loop.
					stream.b();
				}
				catch (System.IO.IOException)
				{
				}
			}
		}
		protected internal void a(bool fromFile, int mode)
		{
			try
			{
				// fromFile chooses between opening i as a file path and wrapping the text of i in
				// ipw50bb; only a missing file is mapped, to 302.
				SendStream(fromFile?new nsoftware.core.j2cs.ipw50w(i, nsoftware.core.j2cs.ipw50v.a("r")):new ipw50bb(nsoftware.core.j2cs.ipw50v.a(i)), mode);
			}
            catch (System.IO.FileNotFoundException)
            {
                throw new ipw50ax(302);
            }
		}
		protected internal void bs()
		{
			if (localFile != null)
			{
				try
				{
					// localFile is cleared even if localFile.b() fails, so a(byte[], byte[]) stops
					// writing afterwards.
					localFile.b();
				}
                catch (System.IO.IOException)
                {
                }
			}
			localFile = null;
		}
        protected internal static bool ms = false;
		internal bool bl()
		{
			// With a non-empty terminator, the line ends where receiveBuffer.d finds it; with
			// none, ca() bytes are taken once that many are buffered, and -1 means no line yet.
			// Example: a 2-byte terminator at index 5 gives mu 5 bytes and passes 7 to
			// receiveBuffer.a, so the terminator is not part of mu.
			int lineLength = -1;
			int terminatorLength = 0;
			byte[] terminator = b3();
			bool found;
			if (terminator.Length > 0)
			{
				lineLength = receiveBuffer.d(terminator);
				terminatorLength = terminator.Length;
			}
			else if (ca() <= receiveBuffer.b())
			{
				lineLength = ca();
			}
			if (lineLength != -1)
			{
				mu = ipw50bm.a(receiveBuffer.e(), 0, lineLength);
				receiveBuffer.a(0, lineLength+terminatorLength);
				found = true;
			}
			else
			{
				found = false;
			}
			return found;
		}
		internal void bm()
		{
			lock (ho)
			{
				// A stored error is thrown before any wait, so a failure that happened between
				// calls is not lost.
				if (hp != null)
				{
					throw hp;
				}
				else
				{
					mu = null;
                    // A line may already be buffered from earlier data; bl() then fills mu and no
                    // wait is needed.
                    if (receiveBuffer.b() > 0)
                    {
                        if (bl())
                        {
                            return;
                        }
                    }
					a(System.Threading.Thread.CurrentThread);
					c(true);
					// Waits on b(k) until a(byte[], bool) sets mu. If b4() stops holding first,
					// the stored error is thrown, or error 32000 if none was recorded.
					while (mu == null)
					{
						if (!b4())
						{
							throw (hp == null)?new ipw50ax(32000):hp;
						}
						b(k);
					}
				}
			}
		}
		public override void c(ipw50ax error)
		{
			// Both error callbacks make only the ipw50b.a(ho) call that a(byte[], bool) makes once
			// a line is ready, so the loops in bm() and bt() check their conditions again.
			nsoftware.core.j2cs.ipw50b.a(ho);
		}
		public override void b(ipw50ax error)
		{
			nsoftware.core.j2cs.ipw50b.a(ho);
		}
		public override void a(byte[] data, bool complete)
		{
			// Fast path: with nothing buffered and a complete block, the whole block becomes mu
			// and receiveBuffer is left alone. Otherwise the data is appended, ipw50q.r is added
			// when complete, and bl() decides whether a line is ready; if not, the method returns
			// without the call on ho.
			if (receiveBuffer.b() == 0 && complete != false)
			{
				mu = ipw50bm.b(data);
			}
			else
			{
				receiveBuffer.c(data);
				if (complete)
				{
					receiveBuffer.e(ipw50q.r);
				}
				if (!bl())
				{
					return;
				}
			}
			// Reached only once mu is set; c(false) and the call on ho let bm() finish waiting.
			c(false);
			nsoftware.core.j2cs.ipw50b.a(ho);
		}
		public override void b(int count, byte[] data)
		{
			if (hp == null)
			{
				// Counts are added only while no error is stored, and the running total goes to
				// the a(int, byte[]) hook.
				l+=count;
				a(l, data);
			}
		}
		public override void az()
		{
			nsoftware.core.j2cs.ipw50b.a(ho);
		}
		public override void a(ipw50ax error)
		{
		}
		/// <summary>
		/// Hook for subclasses; it does nothing here.
		/// </summary>
		public virtual void a(int total, byte[] data)
		{
		}
	}
    /// <summary>
    /// Sends a command, preceded by a port number and the values of nd and ne, from a local port
    /// below 1000. It can open a listener for a second connection and keeps in nf a message taken
    /// from the first reply block.
    /// </summary>
    internal class ipw50j : ipw50bk {
        internal ipw50j(object owner) : base((object)null, owner) {
            // eol already holds ipw50q.q here, because C# field initializers run before the base
            // constructor.
            j(eol);
        }
        /// <summary>
        /// A single NUL; mw, its byte form, is what StderrConnection forwards when its connection
        /// fails.
        /// </summary>
        protected static nsoftware.core.j2cs.ipw50v mv = new nsoftware.core.j2cs.ipw50v("\0");
        protected static byte[] mw = ipw50bm.c(mv);
        /// <summary>
        /// False until the first block arrives after a command; the leading byte of that block is
        /// removed in a(byte[], bool).
        /// </summary>
        private bool headerReceived;
        private byte[] eol = ipw50q.q;
        private ipw50j.StderrConnection stderrConnection = null;
        /// <summary>
        /// The listener awaiting an accept. OnAccept keeps a socket only if this still refers to
        /// the same listener, and ay() clears it so a late accept is not kept.
        /// </summary>
        private object pendingListener = null;
        internal void ad() {
            f(null);
        }
        internal void g(nsoftware.core.j2cs.ipw50v command) {
            f(command);
        }
        internal void c(byte[] data) {
            a(data);
        }
        private bool stderrEnabled = true;
        internal void a(bool enabled) {
            // Turning the feature off also forgets the chosen port, so OpenListener scans again
            // after it is turned back on.
            stderrEnabled = enabled;
            if (!enabled) {
                stderrPort = 0;
            }
        }
        internal bool p() {
            bool enabled = stderrEnabled;
            return enabled;
        }
        private int stderrPort;
        internal void d(int port) {
            stderrPort = port;
        }
        internal int o() {
            int port = stderrPort;
            return port;
        }
        private void ConnectFromReservedPort() {
            // Example: an ipw50s.a() value of 1234 gives 500 + 34 = port 534, which is passed to
            // am before bt() waits for b4() to hold.
            int localPort = (int)(500+(nsoftware.core.j2cs.ipw50s.a()%300));
            if (localPort < 1000) {
                am(localPort);
                bt();
                return;
            }
            throw new ipw50ax(5001);
        }
        private nsoftware.core.j2cs.ipw50a CreateListener(int port) {
            string hostName = System.Net.Dns.GetHostName();
            nsoftware.core.j2cs.ipw50a listener;
            try {
                // Tries ipw50a with the port, 10 and the host name from Dns.GetHostName(); any
                // failure falls back to the one-argument constructor. listener.a(100) is applied
                // in both cases.
                listener = new nsoftware.core.j2cs.ipw50a(port, 10, hostName);
            } catch (Exception) {
                listener = new nsoftware.core.j2cs.ipw50a(port);
            }
            listener.a(100);
            nsoftware.core.j2cs.ipw50a result = listener;
            return result;
        }
        private nsoftware.core.j2cs.ipw50a OpenListener() {
            // A port set through d(int) is tried alone and stderrPort is left as it is. Otherwise
            // ports 500 to 999 are tried in order: stderrPort keeps the first that works, or goes
            // back to 0 if all 500 fail. Both kinds of failure end in 5001.
            if (stderrPort > 0) {
                try {
                    return CreateListener(stderrPort);
                } catch (Exception) {
                }
            } else {
                stderrPort = 500;
                while (stderrPort < 1000) {
                    try {
                        nsoftware.core.j2cs.ipw50a listener = CreateListener(stderrPort);
                        return listener;
                    } catch (Exception) {
                    }
                    ++stderrPort;
                }
                stderrPort = 0;
            }
            throw new ipw50ax(5001);
        }
        internal void ay() {
            // Runs the base ay() first, then clears the command. This method hides ipw50bk.ay()
            // rather than overriding it, so a call through an ipw50bk reference runs only the base
            // version.
            base.ay();
            i = nsoftware.core.j2cs.ipw50v.a("");
            lock (ho) {
                try {
                    if (stderrConnection != null) {
                        stderrConnection.a(false, 0L);
                    }
                } catch (ipw50ax) {
                }
            }
            stderrPort = 0;
            nsoftware.core.j2cs.ipw50a oldListener = pendingListener as nsoftware.core.j2cs.ipw50a;
            // pendingListener is cleared before oldListener.a() runs, so an accept that completes
            // now fails the check in OnAccept.
            pendingListener = null;
            if (oldListener != null) {
                try {
                    oldListener.a();
                } catch (Exception) {
                }
            }
            stderrConnection = null;
        }
        /// <summary>
        /// A separate field from ipw50bk.i; it holds the command only while a(command, wait) runs
        /// and is cleared in that method's finally block.
        /// </summary>
        protected internal nsoftware.core.j2cs.ipw50v i = nsoftware.core.j2cs.ipw50v.a("");
        internal nsoftware.core.j2cs.ipw50v n() {
            nsoftware.core.j2cs.ipw50v command = i;
            return command;
        }
        internal void f(nsoftware.core.j2cs.ipw50v command) {
            a(command, true);
        }
        internal void a(nsoftware.core.j2cs.ipw50v command, bool wait) {
            int port;
            nsoftware.core.j2cs.ipw50a listener;
            lock (ho) {
                // A null or empty command acts as a reset through ay() and sends nothing.
                if (command == null || command.d() == 0) {
                    ay();
                    return;
                }
                // Only one command can run at a time: 5002 is thrown when b4() already holds.
                if (b4()) {
                    throw new ipw50ax(5002);
                }
                // ai() clears any old error and sets k; nf is emptied so that a message from the
                // previous command does not carry over.
                ai();
                i = command;
                headerReceived = false;
                nf = nsoftware.core.j2cs.ipw50v.a("");
                try {
                    try {
                        ConnectFromReservedPort();
                        port = 0;
                        if (stderrEnabled) {
                            listener = OpenListener();
                            port = listener.b();
                            pendingListener = listener;
                            BeginAccept(listener);
                        }
                        c(true);
                        // Sends the port, nd, ne and the command, each followed by NUL. Example:
                        // port 512, nd "u", ne "p" and command "ls" give "512\0u\0p\0ls\0"; with
                        // the listener off the port is 0.
                        ag(nsoftware.core.j2cs.ipw50v.a(nsoftware.core.j2cs.ipw50v.a(nsoftware.core.j2cs.ipw50v.a(nsoftware.core.j2cs.ipw50v.a(nsoftware.core.j2cs.ipw50v.a(nsoftware.core.j2cs.ipw50v.a(nsoftware.core.j2cs.ipw50v.a(port+"\0"), nd), nsoftware.core.j2cs.ipw50v.a("\0")), ne), nsoftware.core.j2cs.ipw50v.a("\0")), command), nsoftware.core.j2cs.ipw50v.a("\0")));
                        // With wait, br() blocks until b4() no longer holds.
                        if (wait) {
                            br();
                        }
                    } catch (ipw50ax error) {
                        // Only the first error is kept, so the error reported is the earliest one.
                        if (hp == null) {
                            hp = error;
                        }
                    }
                } finally {
                    // Runs on success and on failure. ho is already held, and re-entering a lock
                    // on the same thread is allowed. Error 201 also tears state down through ay()
                    // before the stored error is thrown.
                    lock (ho) {
                        i = nsoftware.core.j2cs.ipw50v.a("");
                        if (hp != null) {
                            if (hp.b() == 201) {
                                ay();
                            }
                            throw hp;
                        }
                    }
                }
            }
        }
        protected internal nsoftware.core.j2cs.ipw50v nd = nsoftware.core.j2cs.ipw50v.a("");
        internal nsoftware.core.j2cs.ipw50v l() {
            nsoftware.core.j2cs.ipw50v user = nd;
            return user;
        }
        internal void h(nsoftware.core.j2cs.ipw50v value) {
            // Null becomes an empty value, so the joined command text always has all of its
            // NUL-separated fields.
            nd = (value != null)?value:nsoftware.core.j2cs.ipw50v.a("");
        }
        protected internal nsoftware.core.j2cs.ipw50v ne = nsoftware.core.j2cs.ipw50v.a("");
        internal nsoftware.core.j2cs.ipw50v j() {
            nsoftware.core.j2cs.ipw50v password = ne;
            return password;
        }
        internal void e(nsoftware.core.j2cs.ipw50v value) {
            ne = (value != null)?value:nsoftware.core.j2cs.ipw50v.a("");
        }
        /// <summary>
        /// Both send overloads call ai() first, which clears any stored error and refreshes k
        /// before the data goes out.
        /// </summary>
        internal void a(byte[] data) {
            ai();
            ((ipw50ao)this).h(data);
        }
        internal void a(byte[] data, int offset, int count) {
            ai();
            c(data, offset, count);
        }
        protected internal nsoftware.core.j2cs.ipw50v nf = nsoftware.core.j2cs.ipw50v.a("");
        internal nsoftware.core.j2cs.ipw50v k() {
            nsoftware.core.j2cs.ipw50v message = nf;
            return message;
        }
        internal byte[] m() {
            byte[] result = eol;
            return result;
        }
        internal void b(byte[] value) {
            // A null array gives length 0 and then falls through to the ipw50q.j default in the
            // overload below.
            b(value, 0, value == null?0:value.Length);
        }
        internal void b(byte[] value, int offset, int length) {
            lock (ho) {
                if (value == null) {
                    eol = ipw50q.j;
                } else {
                    // The slice is copied, so later changes to the caller's array don't alter eol;
                    // any second connection receives the new value too.
                    eol = new byte[(int)(length)];
                    Array.Copy((System.Array)value, (int)offset, (System.Array)eol, 0, (int)length);
                }
                if (stderrConnection != null) {
                    stderrConnection.j(eol);
                }
            }
        }
        public override void a(byte[] data, bool complete) {
            // Handles the first block after a command: its leading byte is removed, and if that
            // byte is nonzero the rest is saved as text in nf. Example: {1,'N','o'} sets nf to
            // "No" and passes {'N','o'} on; {0,'o','k'} passes {'o','k'} and leaves nf empty.
            if (!headerReceived) {
                headerReceived = true;
                int length = data.Length;
                if (length > 0) {
                    byte[] received = data;
                    data = new byte[(int)(length-1)];
                    Array.Copy((Array)received, (int)1, (Array)data, 0, length-1);
                    if (received[0] != 0) {
                        nf = ipw50bm.c(data);
                    }
                }
            }
            // The trimmed data then goes through the base buffering, then the c(byte[], bool)
            // hook, then c(true).
            base.a(data, complete);
            c(data, complete);
            c(true);
        }
        public override void b(ipw50ax error) {
            base.b(error);
        }
        /// <summary>
        /// Hooks for subclasses: b receives the data from the second connection, and c receives the
        /// data from the main connection.
        /// </summary>
        public virtual void b(byte[] data, bool complete) {
        }
        public virtual void c(byte[] data, bool complete) {
        }
        private void BeginAccept(nsoftware.core.j2cs.ipw50a listener) {
            // pendingListener is the async state, so OnAccept can tell whether this listener is
            // still current.
            listener.a(new AsyncCallback(OnAccept), pendingListener);
        }
        private void OnAccept(System.IAsyncResult result) {
            try {
                nsoftware.core.j2cs.ipw50a listener = (nsoftware.core.j2cs.ipw50a)result.AsyncState;
                Socket socket = listener.a(result);
                // Under ho, the accepted socket becomes stderrConnection only if neither ay() nor
                // a newer command has replaced pendingListener; errors from f(true) are ignored.
                lock (ho) {
                    if (this.pendingListener == result.AsyncState) {
                        this.stderrConnection = new StderrConnection(socket, ho, this);
                        try {
                            this.stderrConnection.f(true);
                        }
                        catch (ipw50ax) {
                        }
                    }
                }
                // listener.a() runs after the first accept whether or not the socket was kept; I/O
                // and disposed-object errors end the callback without raising.
                listener.a();
            }
            catch (System.IO.IOException) {
            }
            catch (ObjectDisposedException) {
            }
        }
        /// <summary>
        /// A second connection that shares the owner's lock object and line ending. Each event is
        /// ignored once the owner no longer holds this instance as stderrConnection.
        /// </summary>
        private class StderrConnection : ipw50ao {
            internal ipw50j owner;
            internal StderrConnection(Socket socket, object syncRoot, ipw50j parent) : base((object)null, socket, syncRoot) {
                owner = parent;
                j(parent.eol);
            }
            public override void a(byte[] data, bool complete) {
                if (owner.stderrConnection == this) {
                    owner.b(data, complete);
                }
            }
            public override void b(ipw50ax error) {
                if (owner.stderrConnection == this) {
                    // A failure is passed to the owner as a complete block made of the bytes of
                    // mv.
                    owner.b(ipw50j.mw, true);
                }
            }
        }
    }
}
