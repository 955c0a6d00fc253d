/*
 * Keeps one connection's received bytes in a ring buffer and cuts them into pieces for the owner.
 * A piece is a line ended by CR or LF in line mode, the bytes before a configured terminator, a
 * chunk of a fixed size, or everything buffered when no terminator is set. Received bytes enter
 * through sR or bY and advance the write index. ProcessInput then scans from a cursor, copies each
 * piece out, moves the read index past it and hands it to P with a flag for whether an ending was
 * found. An optional stream object in cwh can sit between socket and buffer, taking outgoing data
 * and received bytes until YA or Ru detaches it, and settings, stream state and connection state
 * share the lock object aff.
 */
namespace ipw240x
{
    using System;
    using System.Net.Sockets;
    using System.Collections;
    using System.Threading;

    /// <summary>
    /// Subclasses supply the socket work through RS, iE, iJ, iU and the five-argument bY, which
    /// throw NotSupportedException here; the other virtual hooks forward to the owner cve.
    /// </summary>
    abstract class skQ : NN, Cb
    {
        //header functions

        public skQ(NF owner, Socket client, object socketLock) : base(socketLock)
        {
            this.cve = owner;
            this.R = client;
            // A 65537-byte ring always keeps one slot empty so that equal read and write indexes
            // mean empty; at most 65536 bytes are held at once.
            this.cvk = new byte[65537];

        }

        /// <summary>
        /// Drops the owner and socket references before the base class dispose runs.
        /// </summary>
        public override void bl(bool disposing)
        {
            this.cve = null;
            this.R = null;

            base.bl(disposing);
        }

        /// <summary>
        /// Disconnects the current connection, forgets the active socket and keeps the given
        /// listener socket in R instead.
        /// </summary>
        public void P(object listener)
        {
            this.w(false, false);
            this.cvf = null;
            this.R = (Socket)listener;
        }

        public object D()
        {
            return (this.cvf);
        }

        /// <summary>
        /// Turns delivery of buffered data on or off under the lock; while it is off ProcessInput
        /// stops before framing anything, and turning it on processes already buffered data at
        /// once.
        /// </summary>
        public void u(bool copyBuffers)
        {

            bool lockTaken = false;

            Object lockObject = default(Object);
            try
            {

                System.Threading.Monitor.Enter(lockObject = this.aff, ref lockTaken);

                this.cvj = copyBuffers;

                if (copyBuffers) {
                    this.x();
                }

            }
            finally
            {
                if (lockTaken)
                    System.Threading.Monitor.Exit(lockObject);
            }
        }

        public bool f()
        {
            return (this.keepOutBuf);
        }

        public void j(bool value)
        {
            this.keepOutBuf = value;
        }

        public bool m()
        {
            return (this.syncSignaling);
        }

        public void a(bool value)
        {
            this.syncSignaling = value;
        }

        public bool S()
        {
            return (this.lineMode);
        }

        public void x(bool value)
        {
            bool lockTaken = false;

            Object lockObject = default(Object);
            try
            {

                System.Threading.Monitor.Enter(lockObject = this.aff, ref lockTaken);
                // Each framing setter reruns processing while delivery is on, so bytes already
                // buffered are cut under the new rule.
                this.lineMode = value;
                if (this.cvj) {
                    this.x();
                }

            }
            finally
            {
                if (lockTaken)
                    System.Threading.Monitor.Exit(lockObject);
            }
        }

        public byte[] L()
        {

            bool lockTaken = false;

            Object lockObject = default(Object);
            try
            {

                System.Threading.Monitor.Enter(lockObject = this.aff, ref lockTaken);
                return (this.lineTerminator);
            }
            finally
            {
                if (lockTaken)
                    System.Threading.Monitor.Exit(lockObject);
            }

        }

        public void N(byte[] value)
        {

            bool lockTaken = false;

            Object lockObject = default(Object);
            try
            {

                System.Threading.Monitor.Enter(lockObject = this.aff, ref lockTaken);
                this.lineTerminator = value;
                if (this.cvj) {
                    this.x();
                }

            }
            finally
            {
                if (lockTaken)
                    System.Threading.Monitor.Exit(lockObject);
            }

        }

        public int H()
        {

            bool lockTaken = false;

            Object lockObject = default(Object);
            try
            {

                System.Threading.Monitor.Enter(lockObject = this.aff, ref lockTaken);
                return (this.lineLimit);
            }
            finally
            {
                if (lockTaken)
                    System.Threading.Monitor.Exit(lockObject);
            }

        }

        public void y(int value) {
            bool lockTaken = false;

            Object lockObject = default(Object);
            try
            {

                System.Threading.Monitor.Enter(lockObject = this.aff, ref lockTaken);

                // The buffer must hold a whole chunk of lineLimit bytes plus the one empty slot.
                // For example, a limit of 70000 needs 70001 bytes. The unread contents are copied
                // to the start of the new array.
                if (value >= this.cvk.Length) {
                    byte[] newBuf = new byte[value + 1];
                    // scanned keeps the cursor's offset from the read index so a partly scanned
                    // line is not scanned again; a limit below the current capacity leaves the
                    // array as it is, so the buffer only grows.
                    int count = this.D(this.cvo, -this.cvm);
                    int scanned = this.D(this.cvn, -this.cvm);
                    this.j(newBuf, count);
                    this.cvk = newBuf;
                    this.cvm = 0;
                    this.cvn = scanned;
                    this.cvo = count;
                }

                this.lineLimit = value;

                if (this.cvj) {
                    this.x();
                }

            }
            finally
            {
                if (lockTaken)
                    System.Threading.Monitor.Exit(lockObject);
            }

        }

        public int j() {
            bool lockTaken = false;

            Object lockObject = default(Object);
            try
            {

                System.Threading.Monitor.Enter(lockObject = this.aff, ref lockTaken);
                return (this.maxLineLength);
            }
            finally
            {
                if (lockTaken)
                    System.Threading.Monitor.Exit(lockObject);
            }
        }

        public void T(int value) {
            bool lockTaken = false;

            Object lockObject = default(Object);
            try
            {

                System.Threading.Monitor.Enter(lockObject = this.aff, ref lockTaken);
                this.maxLineLength = value;

                if (this.cvj) {
                    this.x();
                }

            }
            finally
            {
                if (lockTaken)
                    System.Threading.Monitor.Exit(lockObject);
            }

        }

        /// <summary>
        /// Also clears cvu, so an earlier request does not fire; ProcessInput disconnects only when
        /// both h and cvu are set and no unread data is left.
        /// </summary>
        public void w(bool value) {
            this.cvu = false;
            this.h = value;
        }

        public bool u() {
            return this.cvv;
        }

        public void z(bool value) {
            this.cvv = value;
        }

        public int g() {
            return (this.cvi);
        }

        public long B() {
            return (this.maxRate);
        }

        public void sl(long value) {
            this.maxRate = value;
        }

        public bool T() {
            return this.cvw;
        }

        public void ss(bool value) {
            this.cvw = value;
        }

        /// <summary>
        /// Returns live properties from the attached stream, or else the snapshot saved when a
        /// stream was last detached, which may be null.
        /// </summary>
        public System.Collections.Hashtable P() {
            if (this.cwh != null)
                this.streamProperties = this.cwh.it();

            return this.streamProperties;
        }

        /// <summary>
        /// Runs ProcessInput with the state check on, so nothing happens while the state cvp is 0.
        /// </summary>
        public void x() {
            this.ProcessInput(true);
        }

        /// <summary>
        /// With connect true, starts a connection through iE; with wait true (connectMode 0) it
        /// then loops on the owner's CF until cvp is 1, throwing error 1120 if the active socket is
        /// cleared meanwhile. With connect false it tears down and reports through sj with cvt,
        /// doing nothing when no socket is active.
        /// </summary>
        public void w(bool connect, bool wait) {
            if (connect) {
                this.connectMode = (wait ? 0 : 1);

                this.cvg = false;

                try {

                    this.iE();

                    if (this.connectMode == 0) {
                        while (!RD()) {
                            if (this.cvf == null) {
                                throw new sMu(1120, "Connection dropped by remote host.");
                            }
                            this.cve.CF();
                        }
                    }
                }
                catch (sMu ex) {
                    // Captured before RY tears the connection down: a close already seen (state 2)
                    // with unread data is still reported through sj before the error is rethrown.
                    bool pendingData = (this.cvp == 2 && this.RR());

                    this.RY();

                    if (pendingData) {
                        this.sj(this.cvt);
                    }
                    throw (ex);
                }
            }
            else {
                if (this.cvf == null) {
                    return;
                }

                this.RY();
                this.sj(this.cvt);
            }
        }

        public void sb(byte[] sendBuffer)
        {
            this.B(sendBuffer, 0, sendBuffer.Length);
        }

        /// <summary>
        /// Fails with error 1117 when no socket is active, then sends with sendFrom 1 and finish
        /// taken from cvh, so in non-blocking mode the would-block check applies.
        /// </summary>
        public void B(byte[] sendBuffer, int offset, int length)
        {
            bool lockTaken = false;

            Object lockObject = default(Object);
            try
            {

                System.Threading.Monitor.Enter(lockObject = this.aff, ref lockTaken);
                if (this.cvf == null)
                {
                    throw new sMu((long)1117, "Action impossible while not connected.");
                }

            }

            finally
            {
                if (lockTaken)
                    System.Threading.Monitor.Exit(lockObject);
            }

            this.B(sendBuffer, offset, length, 1, this.cvh);
        }

        /// <summary>
        /// Passes finish true, which skips both the connected check and the would-block check.
        /// </summary>
        public void w(byte[] sendBuffer, int offset, int length, int sendFrom)
        {
            this.B(sendBuffer, offset, length, sendFrom, true);
        }

        /// <summary>
        /// A non-finishing send goes ahead only if cvg is set; otherwise RL is called and error 135
        /// is thrown. Each send that goes ahead clears cvg, so the next non-finishing send needs it
        /// set again.
        /// </summary>
        public void B(byte[] sendBuffer, int offset, int length, int sendFrom, bool finish)
        {
            bool lockTaken = false;

            Object lockObject = default(Object);
            try
            {

                System.Threading.Monitor.Enter(lockObject = this.aff, ref lockTaken);
                if (!this.cvg && !finish) {
                    this.RL();
                    throw new sMu((long)135, "Operation would block.");
                }

                this.cvg = false;

            }
            finally
            {
                if (lockTaken)
                    System.Threading.Monitor.Exit(lockObject);
            }

            // Outgoing bytes are reported to the owner with type 0 (received bytes use type 1),
            // then go to the attached stream if there is one, or else to the subclass's bY.
            this.cve.L(0, sendBuffer, offset, length);

            if (this.cwh != null) {
                this.cwh.V(sendBuffer, offset, length, sendFrom);
            }
            else {
                this.bY(sendBuffer, offset, length, sendFrom, finish);
            }
        }

        /// <summary>
        /// Copies count bytes starting at the read index cvm into target, in two parts when the
        /// data wraps past the array end. For example, with a 10-byte array, cvm 8 and count 5, two
        /// bytes come from indexes 8 and 9 and three from 0 to 2. count must not exceed the unread
        /// bytes.
        /// </summary>
        protected void j(byte[] target, int count) {

            if (this.cvo > this.cvm) {
                Array.Copy((Array)this.cvk, (int)this.cvm, (Array)target, 0, (int)count);
            }
            else {
                if (this.cvm + count <= this.cvk.Length) {
                    Array.Copy((Array)this.cvk, (int)this.cvm, (Array)target, 0, (int)count);
                }
                else {

                    //wrap around
                    Array.Copy((Array)this.cvk, (int)this.cvm, (Array)target, 0, (int)this.cvk.Length - this.cvm);
                    // temp is the wrapped part, copied from index 0 to just after the first part
                    // in target.
                    int temp = count - (this.cvk.Length - this.cvm);
                    Array.Copy((Array)this.cvk, 0, (Array)target, this.cvk.Length - this.cvm, temp);
                }
            }
        }

        /// <summary>
        /// Scans from the cursor cvn for terminator, one byte per pass, and returns the bytes
        /// before it with shouldProcess set and cvn moved past it. If the span from cvm reaches the
        /// size limit first, that many bytes are returned without an ending and shouldProcess stays
        /// false. Returns null when neither is found; cvn then stays at the last position tried, so
        /// the next call resumes there. The caller consumes by setting cvm to cvn.
        /// </summary>
        protected byte[] q(byte[] terminator, ref bool shouldProcess)
        {
            int eol = this.cvn;

            int downSwitch = 0;
            int temp = terminator.Length;
            byte[] data = null;
            // The limit is lineLimit, capped by maxLineLength when that is positive; for example
            // 2048 and 100 give 100.
            int temp2 = this.H();
            if (this.j() > 0) {
                temp2 = System.Math.Min(this.j(), temp2);
            }

            // The first pass checks cvn itself and later passes move one byte on; a position is
            // tried only while at least the terminator's length of bytes is buffered from it.
            while ((eol = this.v(this.cvn, downSwitch, temp)) != -1) {
                this.cvn = eol;
                if (temp2 > 0) {
                    // The unread span from cvm to cvn equals the limit, so a chunk of exactly that
                    // size is returned.
                    if (this.D(this.cvn, -this.cvm) == temp2) {
                        if (this.cvl != null) {
                            data = this.cvl;
                            this.cve.aiq = temp2;
                        }
                        else {
                            data = new byte[temp2];
                        }
                        this.j(data, temp2);
                        break;

                    }
                }
                //check for terminator
                int tempIdx = this.cvn;
                int matched = 0;
                while (matched < temp && this.cvk[tempIdx] == terminator[matched]) {
                    tempIdx = this.D(tempIdx, 1);
                    matched++;
                }
                if (matched == temp) {
                    // tempIdx is just past the terminator, so the length from cvm less the
                    // terminator length is the piece without it; for example cvm 10 and a 2-byte
                    // terminator ending at 16 give tempIdx 17 and a length of 5.
                    int temp3 = this.D(tempIdx, -this.cvm) - temp;
                    // When a reusable array cvl is set, it receives the piece and the real length
                    // goes to the owner's aiq, which ProcessInput reads instead of the array
                    // length.
                    if (this.cvl != null) {
                        data = this.cvl;
                        this.cve.aiq = temp3;
                    }
                    else {
                        data = new byte[temp3];
                    }
                    this.j(data, temp3);

                    this.cvn = tempIdx;
                    shouldProcess = true;
                    break;
                }
                downSwitch = 1;
            }

            return data;
        }

        /// <summary>
        /// Moves start by down and returns it if at least size bytes are buffered from there up to
        /// the write index cvo, else -1; with size 0 a position equal to cvo still qualifies.
        /// </summary>
        protected int v(int start, int down, int size)
        {
            int ret = this.D(start, down);

            if (this.D(this.cvo, -ret) >= size) {
                return ret;
            }
            else {
                return -1;
            }
        }

        /// <summary>
        /// Adds amount and wraps at most once, so amount must be smaller in size than the array;
        /// D(a, -b) is the forward distance from b to a, for example with 65537 bytes D(5, -65530)
        /// is 12.
        /// </summary>
        protected int D(int index, int amount)
        {
            int ret = index + amount;

            if (ret < 0) {
                ret += this.cvk.Length;
            }
            else if (ret >= this.cvk.Length) {
                ret -= this.cvk.Length;
            }

            return ret;
        }

        /// <summary>
        /// Line mode: finds the first CR or LF from the cursor and returns the bytes before it,
        /// with cvn past it and the ending byte kept in lastLineEnding so ProcessInput can skip an
        /// LF after a CR. Returns null when no ending is buffered.
        /// </summary>
        protected byte[] w()
        {
            int strPt = this.cvn;
            int flag = 0;
            byte[] ret = null;
            while ((strPt = this.v(this.cvn, flag, 1)) != -1) {
                this.cvn = strPt;
                int temp = this.cvk[this.cvn];
                if (temp == '\n' || temp == '\r') {
                    this.cvn = this.D(this.cvn, 1);

                    // One less for the ending byte; for example cvm 0 and "ab" then LF leave cvn
                    // at 3 and a length of 2.
                    int tempSize = this.D(this.cvn, -this.cvm) - 1;
                    if (this.cvl != null) {
                        ret = this.cvl;
                        this.cve.aiq = tempSize;

                    }
                    else {
                        ret = new byte[tempSize];
                    }
                    this.j(ret, tempSize);

                    this.lastLineEnding = temp;
                    break;
                }
                flag = 1;
            }
            return ret;
        }

        /// <summary>
        /// Fallback framing: once the size limit's worth of bytes is buffered it returns that
        /// chunk, and with an empty terminator it returns everything buffered; with a terminator
        /// set and too few bytes it returns null and the data waits.
        /// </summary>
        protected byte[] z()
        {
            byte[] ret;
            int strSize;

            strSize = this.H();
            if (this.j() > 0) {
                strSize = System.Math.Min(this.j(), strSize);
            }
            if (strSize > 0 && this.D(this.cvo, -this.cvm) >= strSize) {
                if (this.cvl != null) {
                    ret = this.cvl;
                    this.cve.aiq = strSize;
                }
                else {
                    ret = new byte[strSize];
                }
                this.j(ret, strSize);
                // The cursor is set so the caller's cvm = cvn consumes exactly this chunk.
                this.cvn = this.D(this.cvm, strSize);
                return ret;
            }
            else if (this.lineTerminator.Length == 0) {
                int tempSize = this.D(this.cvo, -this.cvm);
                if (this.cvl != null) {
                    ret = this.cvl;
                    this.cve.aiq = tempSize;
                }
                else {
                    ret = new byte[tempSize];
                }
                this.j(ret, tempSize);
                this.cvn = this.cvo;
                return ret;
            }
            else
                return null;


        }

        /// <summary>
        /// Returns how many bytes can be written at cvo without wrapping and without using the last
        /// free slot. For example, cvm 0 and cvo 0 give 65536 on the 65537-byte array, while cvm
        /// 100 and cvo 40 give 59.
        /// </summary>
        protected int Rk()
        {
            int ret;
            if (this.cvo >= this.cvm) {
                ret = this.cvk.Length - this.cvo;

                if (this.cvm == 0)
                    ret -= 1;
            }
            else {
                ret = this.cvm - this.cvo - 1;
            }
            return ret;
        }

        /// <summary>
        /// Read and write indexes are equal only when no unread bytes remain.
        /// </summary>
        protected bool RR()
        {
            return (this.cvm != this.cvo);
        }

        /// <summary>
        /// State 1 ends a wait-mode connect loop and makes ProcessInput call iU after each run.
        /// </summary>
        protected bool RD()
        {
            bool lockTaken = false;

            Object lockObject = default(Object);
            try
            {

                System.Threading.Monitor.Enter(lockObject = this.aff, ref lockTaken);
                return (this.cvp == 1);
            }
            finally
            {
                if (lockTaken)
                    System.Threading.Monitor.Exit(lockObject);
            }

        }

        /// <summary>
        /// Under the lock, an attached stream is told iY unless the state is 0 or 2, its properties
        /// are saved for P(), and the stream fields are reset before the subclass's iJ runs.
        /// </summary>
        protected void RY()
        {
            bool lockTaken = false;

            Object lockObject = default(Object);
            try
            {

                System.Threading.Monitor.Enter(lockObject = this.aff, ref lockTaken);

                if (this.cwh != null) {
                    if (this.cvp != 0 && this.cvp != 2) {
                        this.cwh.iY();
                    }


                    this.streamProperties = this.cwh.it();
                    this.cwh = null;
                    this.W = null;
                    this.M = this.cwg = false;
                }
                this.iJ();
            }
            finally
            {
                if (lockTaken)
                    System.Threading.Monitor.Exit(lockObject);
            }
        }

        /// <summary>
        /// Calls sad.B on the lock in wait mode, then gives the owner bG(0) and sh with no error,
        /// and runs Rn when a socket is active.
        /// </summary>
        protected void RE()
        {
            if (this.connectMode == 0) {
                sad.B(this.aff);
            }

            this.cve.bG(0);
            this.sh(null);

            if (this.cvf != null) {
                this.Rn();

            }
        }

        /// <summary>
        /// Stores ex in the owner's v only for a wait-mode connect and only when none is stored
        /// yet, so the first error is kept, then passes it to sh and calls sad.B on the lock.
        /// </summary>
        protected void sP(sMu ex)
        {
            if (this.connectMode == 0) {
                if (this.cve.v == null) {
                    this.cve.v = ex;
                }
            }

            this.sh(ex);

            sad.B(this.aff);
        }

        /// <summary>
        /// Returns at once when no limit is set (GetSpeed gives -1); otherwise calls the owner's CF
        /// until the measured rate is at or below maxRate.
        /// </summary>
        protected void Rf()
        {
            long temp = this.GetSpeed();
            if (temp < 0)
                return;

            while (temp > this.maxRate) {
                this.cve.CF();
                temp = this.GetSpeed();
            }
        }




        /// <summary>
        /// Handles totalRead new bytes. With a stream attached they go to it, from the ring at cvm
        /// while cwg is set or else from W, and nothing enters the ring. Once M marks the stream as
        /// finished, bytes in W are copied into the ring at cvo and the stream fields are cleared.
        /// A count of zero or less moves a nonzero state to 2. Processing runs in both cases, and
        /// any exception is caught and dropped.
        /// </summary>
        protected void sR(int totalRead)
        {
            try {
                {

                    if (totalRead > 0) {
                        // cwc counts every received byte, including those passed to a stream.
                        this.cwc += totalRead;

                        if (this.cwh != null) {

                            if (this.cwg) {
                                this.cwh.bQ(this.cvk, this.cvm, totalRead);
                                this.cwg = false;
                            }
                            else {
                                this.cwh.bQ((byte[])this.W, 0, totalRead);
                            }

                            // The stream took these bytes, so none are reported and the write
                            // index does not move.
                            totalRead = 0;

                        }


                        if (this.M) {
                            if (this.W != null) {
                                Array.Copy((Array)this.W, (int)0, (Array)this.cvk, (int)this.cvo, (int)totalRead);
                            }
                            else { totalRead = 0; }// if the buffering stream is null really we shouldn't fire the event.

                            this.M = false;
                            this.streamProperties = null;

                            this.cwh = null;
                            this.W = null;


                        }

                        if (this.cwh == null) {
                            // Only bytes that land in the ring are reported to the owner, as type
                            // 1.
                            this.cve.L(1, this.cvk, this.cvo, totalRead);
                        }


                        this.cvo = this.D(this.cvo, totalRead);
                        // cvq records that data has been buffered; si uses it to choose where a
                        // stream's first bytes come from and whether to call iU at once.
                        this.cvq = true;

                    }
                    else {
                        if (this.cvp != 0) this.cvp = 2;
                    }
                    this.x();
                }
            }

            catch {
            }
        }

        /// <summary>
        /// Delivers every complete piece in the buffer, on one thread at a time: if already
        /// running, or the owner's thread l is set and is not this one, it calls sad.B on the lock
        /// and returns. Each pass tries line mode, then the terminator, then the size or
        /// empty-terminator rule, consumes the piece by setting cvm to cvn and sends it to bG and
        /// P. The loop ends when nothing more is framed, delivery is off, or the active socket
        /// changes during a callback.
        /// </summary>
        void ProcessInput(bool checkState) {
            if (checkState && this.cvp == 0) {
                return;
            }

            if (this.processing || ((Ny)this.cve).l != null && (object)System.Threading.Thread.CurrentThread != (object)((Ny)this.cve).l) {
                sad.B(this.aff);
                return;
            }

            this.processing = true;
            try {
                object cached = this.cvf;
                while ((object)cached == (object)this.cvf) {
                    // After a line ended by CR, an LF at the read index is consumed as part of the
                    // same ending; with an empty buffer the check waits for more data.
                    if (this.lastLineEnding != -1) {
                        if (this.RR() == false) { //nothing in lookaheadBuffer.
                            break;
                        }
                        else if (this.lastLineEnding == '\r' && this.cvk[this.cvn] == '\n') {
                            this.cvn = this.cvm = this.v(this.cvn, 1, 0);
                        }
                        this.lastLineEnding = -1;

                    }


                    if (this.cvj == false) {
                        break;
                    }

                    if (this.RR()) {
                        byte[] ret;

                        if (this.S()) {
                            ret = this.w();
                            if (ret != null) {
                                this.cvm = this.cvn;
                                this.cve.bG(ret == this.cvl ? (int)this.cve.aiq : ret.Length);
                                this.P(ret, true);
                                continue;
                            }
                        }

                        if (this.lineTerminator.Length != 0) {
                            bool temp_bool = false;
                            ret = (byte[])this.q(this.lineTerminator, ref temp_bool);
                            if (ret != null) {
                                this.cvm = this.cvn;
                                this.cve.bG(ret == this.cvl ? (int)this.cve.aiq : ret.Length);
                                this.P(ret, temp_bool);
                                continue;
                            }
                        }
                        {
                            ret = this.z();
                            if (ret != null) {
                                this.cvm = this.cvn;
                                this.cve.bG(ret == this.cvl ? (int)this.cve.aiq : ret.Length);
                                this.P(ret, false);
                                continue;

                            }
                        }
                    }
                    // In state 2, leftover bytes that cannot be framed are dropped, so the close
                    // below can run.
                    if (checkState && this.cvp == 2) {
                        this.cvn = this.cvm = this.cvo;
                    }
                    break;

                }

            }
            finally {
                this.processing = false;
                // A pending disconnect request runs only after all unread data has been delivered.
                if (this.h && this.cvu && !this.RR()) {
                    this.cvu = false;
                    this.w(false, false);
                }
            }

            // State 2 with an empty buffer finishes the close: tear down, report cvt through sj
            // and clear it.
            if (checkState && this.cvp == 2 && !this.RR()) {
                this.RY();

                this.sj(this.cvt);
                this.cvt = null;
            }

            if (checkState && this.cvp == 1) {
                this.iU();
            }
        }
        /// <summary>
        /// Returns cwb divided by the time since rateWindowStart, with the elapsed value divided by
        /// 1000.0 first; for example cwb 50000 after an elapsed 2000 gives 25000. cwb and the
        /// window restart once more than 60000 has passed since cwe. Returns -1 when no limit is
        /// set and 0 when no time has passed.
        /// </summary>
        long GetSpeed()
        {
            long currentTime;

            bool lockTaken = false;

            Object lockObject = default(Object);
            try
            {

                System.Threading.Monitor.Enter(lockObject = this.aff, ref lockTaken);


                currentTime = ipw240x.x.n();

                if ((currentTime - this.cwe) > ((long)60000)) {
                    this.cwe = this.rateWindowStart = currentTime;
                    this.cwb = 0;

                }
                if (!(this.maxRate > ((long)0))) {
                    return -1;
                }
                if (!((currentTime - this.rateWindowStart) > ((long)0))) {
                    return 0;
                }
                if (this.cwb < 0) {
                    this.cwb = 0;
                }
                return (long)(this.cwb / ((currentTime - this.rateWindowStart) / 1000.0));
            }
            finally
            {
                if (lockTaken)
                    System.Threading.Monitor.Exit(lockObject);
            }

        }


        /// <summary>
        /// Each of these hooks throws here, so a subclass must override every one that its paths
        /// reach.
        /// </summary>
        protected virtual bool RS() { throw new System.NotSupportedException(); }
        protected virtual void iE() { throw new System.NotSupportedException(); }
        protected virtual void iJ() { throw new System.NotSupportedException(); }
        public virtual void iU() { throw new System.NotSupportedException(); }
        public virtual void bY(byte[] sendBuffer, int offset, int length, int sendFrom, bool finish) { throw new System.NotSupportedException(); }
        public virtual void sh(sMu ex)
        {
            this.cve.Dg(ex);
        }
        /// <summary>
        /// Of the forwarding hooks only sj checks cve for null.
        /// </summary>
        public virtual void sj(sMu ex)
        {
            if (this.cve != null)
                this.cve.Dk(ex);
        }
        public virtual void P(byte[] data, bool eol)
        {
            this.cve.P(data, eol);
        }
        public virtual void bM(sMu ex)
        {
            this.cve.DE(ex);
        }
        public virtual void Rn()
        {
            this.cve.us();
        }
        public virtual void RL()
        {
            this.cve.ub();
        }
        public virtual void c(int type, byte[] serverCert)
        {
            this.cve.o(type, serverCert);
        }

        /// <summary>
        /// Stores as many of the given bytes as fit contiguously at cvo, reports and processes
        /// them, and returns how many were taken; the caller keeps the rest. For example, 100 bytes
        /// with 40 free return 40.
        /// </summary>
        public int bY(byte[] buffer, int startPos, int length)
        {


            int retBytes = System.Math.Min(length, this.Rk());

            Array.Copy((Array)buffer, (int)startPos, (Array)this.cvk, (int)this.cvo, (int)retBytes);
            this.cve.L(1, buffer, startPos, retBytes);
            this.cvo = this.D(this.cvo, retBytes);
            this.x();
            return retBytes;
        }

        /// <summary>
        /// Sends with finish true through the subclass's bY, then records atype in cvi, which YW
        /// later passes with a certificate to c and g returns.
        /// </summary>
        public void k(byte[] sendBuffer, int offset, int length, int sendFrom, int atype)
        {

            this.bY(sendBuffer, offset, length, sendFrom, true);
            this.cvi = atype;
        }

        public void YW(byte[] certEncoded)
        {
            this.c(cvi, certEncoded);

        }
        public void YG(sMu ex)
        {
        }

        public void hR()
        {
        }

        /// <summary>
        /// Under the lock, marks M so the next read copies W into the ring, saves the stream's
        /// properties, detaches it and calls sad.B on the lock. Outside the lock, when immediate
        /// and posted are both set, the state becomes 2, so the next processing run treats the
        /// connection as closing.
        /// </summary>
        public void YA(bool immediate)
        {
            bool lockTaken = false;

            Object lockObject = default(Object);
            try
            {

                System.Threading.Monitor.Enter(lockObject = this.aff, ref lockTaken);

                this.M = true;
                this.cwg = false;
                if (this.cwh != null) {
                    this.streamProperties = this.cwh.it();
                    cwh = null;
                }
                sad.B(this.aff);
            }
            finally
            {
                if (lockTaken)
                    System.Threading.Monitor.Exit(lockObject);
            }

            if (immediate && this.posted) {
                this.cvp = 2;
            }
        }

        public void hQ()
        {
            this.cve.CF();
        }

        public slR RH()
        {
            return (this.cwh);
        }

        public void sk(bool value)
        {
            this.posted = value;
        }

        public bool Ro()
        {
            return (this.posted);
        }

        public void sM(bool value)
        {
            this.httpMode = value;
        }

        public bool Rj()
        {
            return (this.httpMode);
        }

        /// <summary>
        /// Attaches a stream: the socket is made blocking, a 20480-byte array W receives later
        /// reads, and cwg is set only when nothing has been buffered yet, so sR passes the first
        /// bytes from the ring. The stream gets this object through hh, and if data was already
        /// buffered, processing is reset and iU is called at once.
        /// </summary>
        public void si(slR stream)
        {
            this.cvf.Blocking = true;
            this.W = new byte[(20480)];
            this.cwg = !this.cvq;
            this.M = false;
            this.cwh = stream;
            this.cwh.hh(this);

            if (this.cvq) {
                this.processing = false;
                this.iU();
            }

        }

        /// <summary>
        /// When httpMode is set the stream is asked to finish through iY; otherwise it is dropped
        /// directly and M is set so the next read copies W into the ring. The owner's CF is called
        /// while holding the lock until cwh is null, then the socket's blocking mode is restored
        /// from cvh.
        /// </summary>
        public void Ru()
        {
            bool lockTaken = false;

            Object lockObject = default(Object);
            try
            {

                System.Threading.Monitor.Enter(lockObject = this.aff, ref lockTaken);
                if (this.cwh != null) {
                    if (this.httpMode) {
                        this.cwh.iY();
                    }
                    else {
                        this.streamProperties = this.cwh.it();
                        this.cwh = null;
                        this.M = true;
                        this.cwg = false;
                    }
                }

                while (this.cwh != null) {
                    this.cve.CF();
                }
            }
            finally
            {
                if (lockTaken)
                    System.Threading.Monitor.Exit(lockObject);
            }

            if (this.cvf != null)
                this.cvf.Blocking = this.cvh;

        }

        public void sa(bool value)
        {
            this.cvq = value;
        }

        //fields

        private int connectMode;


        /// <summary>
        /// Owner that receives data, events and lengths; cleared by bl.
        /// </summary>
        protected NF cve = null;




        /// <summary>
        /// Active socket; operations that need a connection fail while it is null, and ProcessInput
        /// stops when it changes.
        /// </summary>
        protected Socket cvf = null;
        protected Socket R = null;
        /// <summary>
        /// cvg permits one non-finishing send; cvh is the blocking mode, used as finish by B and
        /// restored on the socket by Ru.
        /// </summary>
        protected bool cvg = false;
        protected bool cvh = true;
        protected int cvi = 0;
        /// <summary>
        /// Setting cvj to false halts delivery in ProcessInput.
        /// </summary>
        protected bool cvj = true;
        protected byte[] cvk = null;
        /// <summary>
        /// When set, cvl is the array handed out for every piece, with the real length in the
        /// owner's aiq.
        /// </summary>
        protected byte[] cvl = null;
        /// <summary>
        /// cvm is the read index, cvn the scan cursor between cvm and cvo, cvo the write index; cvp
        /// is the state: 0 stops processing, 1 ends a wait-mode connect, 2 is set by an empty read
        /// or by YA and leads to the close.
        /// </summary>
        protected int				cvm, cvn, cvo, cvp;
        protected bool cvq, cvr;
        protected Thread cvs = null;
        /// <summary>
        /// Exception reported through sj when the connection closes.
        /// </summary>
        protected sMu cvt = null;
        /// <summary>
        /// h and cvu together request a disconnect once the buffer is empty.
        /// </summary>
        protected bool h;
        protected bool cvu, cvv;
        protected bool cvw = true;
        private bool keepOutBuf, syncSignaling, lineMode, processing;


        /// <summary>
        /// Chunk size in bytes, with 0 meaning no chunking; maxLineLength caps it when positive.
        /// </summary>
        private int lineLimit = 2048;
        private int maxLineLength = 0;
        /// <summary>
        /// CR or LF that ended the last line in line mode, or -1 for none.
        /// </summary>
        private int lastLineEnding = -1;
        /// <summary>
        /// cwb is the count GetSpeed divides by time, cwc the total of received bytes, cwe the
        /// start of the 60000 reset period.
        /// </summary>
        protected long cwb, cwc, cwe;
        private long maxRate, rateWindowStart;
        private byte[] lineTerminator = NN.aet;
        private bool posted;
        private bool httpMode;
        /// <summary>
        /// While cwg is set, sR passes stream bytes from the ring at cvm; M marks a finished stream
        /// whose W bytes go into the ring on the next read.
        /// </summary>
        protected bool cwg;
        protected bool M;
        /// <summary>
        /// Attached stream and the scratch array W that reads fill while it is attached.
        /// </summary>
        protected slR cwh = null;
        protected byte[] W = null;
        /// <summary>
        /// Properties saved when a stream is detached, returned by P() while none is attached.
        /// </summary>
        System.Collections.Hashtable streamProperties = null;

    }
}
