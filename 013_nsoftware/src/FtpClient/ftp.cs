/*
 * Runs the data side of a transfer for an FtpSession and reports its progress back to that
 * session. LocalFileTransfer picks its behaviour from transferMode, which SetBoundPort sets: mode
 * 2 reads the source stream and sends it, modes 1 and 3 receive data into the session's events or
 * into the sink, and modes 4 to 6 pass received listing text to ParseListLine. PendingAction keeps
 * one session callback with its arguments until Run dispatches it. FileListInfo maps the fields of
 * a listing line onto names read from a format line, with ElementReader splitting on the
 * delimiters " ;".
 */
using System;

namespace FtpClient {
    /// <summary>
    /// One slot for a deferred session callback: each Queue method stores its arguments and sets
    /// pendingCall (1 start, 2 directory entry, 3 data, 4 end), overwriting any call that has not
    /// yet run.
    /// </summary>
    internal sealed class PendingAction {
        private FtpSession session = null;
        private object syncObject = null;
        private int pendingCall = 0, code = 0;
        private string rawEntry = "", fileName = "";
        private bool isDirectory = false;
        private long fileSize = 0L, bytesTransferred = 0L;
        private byte[] data = ISyncRootProvider.o;
        private string fileTime = "";
        internal PendingAction(FtpSession a, object f) {
            this.session = a;
            syncObject = f;
        }
        internal void Run() {
            // pendingCall is cleared before dispatch, so IsIdle is already true during the
            // callback, and a callback that queues a new action keeps it instead of having it
            // wiped afterwards.
            int call = pendingCall;
            pendingCall = 0;
            switch ( call ) {
                case 1:
                    session.OnStartTransfer(code);
                    break;
                case 2:
                    session.AddDirEntry(rawEntry, fileName, isDirectory, fileSize, fileTime);
                    break;
                case 3:
                    session.OnTransfer(code, bytesTransferred, data);
                    break;
                case 4:
                    session.OnEndTransfer(code);
                    break;
            }
            // This is reached even when nothing was queued, so every Run passes syncObject to
            // ThreadWaiter2.j.
            ThreadWaiter2.j(syncObject);
        }
        internal bool IsIdle() {
            return pendingCall == 0;
        }
        internal void QueueIndex(int a) {
            code = a;
            pendingCall = 1;
        }
        internal void QueueSegment(string a, string f, bool g, long h, string k) {
            rawEntry = a;
            fileName = f;
            isDirectory = g;
            fileSize = h;
            fileTime = k;
            pendingCall = 2;
        }
        internal void QueueData(int a, long f, byte[] g) {
            code = a;
            bytesTransferred = f;
            // Only the array reference is stored, so the caller's buffer must stay unchanged until
            // Run dispatches it.
            data = g;
            pendingCall = 3;
        }
        internal void QueueEnd(int a) {
            code = a;
            pendingCall = 4;
        }
    }

    /// <summary>
    /// transferMode decides the direction: mode 2 sends source data inside ReadSourceData, and the
    /// other non-zero modes turn on receiving and are handled chunk by chunk in OnDataReceived.
    /// offset counts the bytes moved so far and is the value OnTransfer reports.
    /// </summary>
    internal sealed class LocalFileTransfer : SocketServer {
        private FtpSession session = null;
        private long offset = 0L;
        private int transferMode = 0;
        private MessageStream source = null, sink = null;
        /// <summary>
        /// IsListening and SetActive(true) set this flag and GetPortRange clears it; while it is
        /// set, ReadSourceData keeps calling sR() for as long as nm() holds.
        /// </summary>
        private bool waitForConnection = false;
        private StreamFilter filter = null;
        /// <summary>
        /// Holds the tail of listing text that arrived without a closing CRLF, so it can be
        /// prepended to the first piece of the next chunk.
        /// </summary>
        private string pendingLine = null;
        /// <summary>
        /// When true, an upload keeps polling the source after it runs dry, and progress is
        /// reported as -1 instead of offset.
        /// </summary>
        private bool keepOpen = false;
        private int chunkCount = 1;
        public LocalFileTransfer(FtpSession t, object aa) : base(aa) {
            this.session = t;
            SetSingleLineMode(true);
            this.Gd(65536);
        }
        /// <summary>
        /// session is cleared before the base shutdown, so later StoreEventError calls stop
        /// forwarding; any exception from base.nO is swallowed.
        /// </summary>
        public override void nO(bool t) {
            this.session = null;
            try {
                base.nO(t);
            } catch (Exception) {
            }
        }
        public void IsListening() {
            // Unlike SetActive, this sets the local host only when ByteArrayHelper.cP(session.lbs)
            // is false, and it always arms waitForConnection before calling i(true, false).
            XH(this.session.IsReuseSslSessionInDi());
            if (this.session.IsReusePiSslSessionInDi()) {
                N(this.session.B());
            }
            L(this.session.IsDisconnectDiWhenSslComplete());
            if (!ByteArrayHelper.cP(this.session.lbs)) {
                SetLocalHost(((IConnectionControl)this.session).pa());
            }
            SetAcceptsData(false);
            waitForConnection = true;
            this.i(true, false);
        }
        public override void SetActive(bool t) {
            XH(this.session.IsReuseSslSessionInDi());
            if (this.session.IsReusePiSslSessionInDi()) {
                N(this.session.B());
            }
            L(this.session.IsDisconnectDiWhenSslComplete());
            SetLocalHost(((IConnectionControl)this.session).pa());
            SetAcceptsData(false);
            if (t) {
                waitForConnection = true;
            }
            base.SetActive(t);
        }
        public void GetPortRange() {
            waitForConnection = false;
        }
        public override void nU(int t) {
            base.nU(t);
        }
        public void SetSource(MessageStream t) {
            source = t;
        }
        public void SetSink(MessageStream t) {
            sink = t;
        }
        public void SetOffset(long t) {
            offset = t;
        }
        public override void StoreEventError(Exception t) {
            if (t != null && this.session != null) {
                this.session.StoreEventError(t);
            }
        }
        public int ListenLoop() {
            return transferMode;
        }
        /// <summary>
        /// Modes 1 to 3 switch to non-line mode with ISyncRootProvider.o, and modes 4 to 6 switch
        /// to single-line mode with ISyncRootProvider.f; any other value only stores the mode.
        /// </summary>
        public void SetBoundPort(int t) {
            transferMode = t;
            switch (t) {
                case 1:
                case 2:
                case 3:
                    SetSingleLineMode(false);
                    this.Gb(ISyncRootProvider.o);
                    break;
                case 4:
                case 5:
                case 6:
                    this.Gb(ISyncRootProvider.f);
                    SetSingleLineMode(true);
                    break;
            }
        }
        public void ConfigureFilter(bool t, int aa) {
            if (t) {
                filter = new StreamFilter();
                // The count given to the filter is aa * 6 / 9, truncated: for example, 9000 gives
                // 6000 and 10 gives 6.
                filter.q((int)(aa / 9d * 6d));
                // Filtering forces non-line mode and drops any partial listing line left over from
                // before.
                SetSingleLineMode(false);
                this.Gb(ISyncRootProvider.o);
                pendingLine = null;
            } else {
                if (filter != null) {
                    filter.q();
                    filter = null;
                }
            }
        }
        public bool IsKeepOpen() {
            return keepOpen;
        }
        public void StopAndWait(bool t) {
            keepOpen = t;
        }
        public int GetChunkCount() {
            return chunkCount;
        }
        public void SetChunkCount(int t) {
            chunkCount = t;
        }
        private void ProcessListing(byte[] t, int aa) {
            this.session.RawDirListData = t;
            // Without a filter, the whole decoded chunk goes to ParseListLine in one call. With a
            // filter, the pieces that ByteArrayHelper.z returns for CRLF are parsed one by one,
            // and a trailing unterminated piece is carried in pendingLine. Example: if "a\r\nb"
            // yields the pieces a and b, then a is parsed and b is kept; if the next chunk
            // "c\r\nd" yields c and d, then "bc" is parsed and d is kept.
            string ab = ((ISyncRootProvider)this.session).K().X(t);
            if (filter != null) {
                string[] af = ByteArrayHelper.z(ab, "\r\n");
                int ag = 0;
                while (ag < af.Length) {
                    if (ag == af.Length - 1 && !ab.EndsWith("\r\n", StringComparison.Ordinal)) {
                        // When the chunk holds a single unterminated piece, that piece is appended
                        // to the carried tail rather than replacing it.
                        pendingLine = (ag == 0 && pendingLine != null) ? pendingLine + af[ag] : af[ag];
                    } else {
                        if (ag == 0 && pendingLine != null) {
                            af[ag] = pendingLine + af[ag];
                            pendingLine = null;
                        }
                        this.session.ParseListLine(af[ag], aa);
                    }
                    ag++;
                }
            } else {
                this.session.ParseListLine(ab, aa);
            }
        }
        protected internal override bool HasFreeSlot() {
            return !this.nm();
        }
        protected internal override bool HandleAccepted(System.Net.Sockets.Socket t) {
            string aa = ThreadWaiter2.h(t);
            // If the peer string equals qg(), differs from qi(), and IsReusePiSslSessionInDi is
            // true, then qi() is passed to pb in place of the peer string.
            if (aa.Equals(this.session.qg()) && !aa.Equals(this.session.qi()) && this.session.IsReusePiSslSessionInDi()) {
                this.pb(this.session.qi());
            } else {
                this.pb(aa);
            }
            GP(ThreadWaiter2.B(t));
            ((SocketServer)this).StopAndWait(false);
            bT(t);
            this.i(true, false);
            return true;
        }
        public override void ReadSourceData(int t, string aa) {
            // The wait ends once GetPortRange clears waitForConnection or nm() turns false.
            while (waitForConnection && this.nm()) {
                sR();
            }
            if (!this.nm()) {
                if (t != 0) transferMode = 0;
            } else if (ci() == 2 && ldv == 0) {
                ldv = 2;
                XC(0);
            } else if (this.session != null) {
                if (transferMode == 2) {
                    try {
                        try {
                            this.session.OnStartTransfer(0);
                            // The buffer size is Nj(), or 65536 when Nj() returns 0.
                            byte[] al = new byte[Nj() == 0 ? 65536 : Nj()];
                            int am = 0;
                            DateFormatter2 an = new DateFormatter2().X(chunkCount);
                            bool ao = false;
                            do {
                                while ((am = source.QI(al, 0, al.Length)) > 0) {
                                    // Leaving the loop here keeps am positive, so the keepOpen
                                    // check below is false and the upload ends.
                                    if (!this.nm()) {
                                        break;
                                    }
                                    if (filter != null) {
                                        // With a filter the send uses the filter's output and its
                                        // returned length rather than the read count.
                                        byte[] ap = filter.q(al, 0, am);
                                        u(ap, 0, ap.Length, 3);
                                    } else {
                                        u(al, 0, am, 3);
                                    }
                                    // offset grows by the bytes read from the source before
                                    // filtering, so with a filter set it can differ from the
                                    // length actually sent.
                                    offset += am;
                                    this.session.OnTransfer(0, keepOpen ? -1L : offset, ISyncRootProvider.o);
                                    // an is rebuilt from chunkCount after each sent chunk, so the
                                    // check below starts over after every chunk of data.
                                    an = new DateFormatter2().X(chunkCount);
                                }
                                // The outer loop repeats only when keepOpen is set, the last read
                                // returned nothing, and an.N(DateFormatter2.sk()) is positive;
                                // session.sR() runs between rounds.
                                ao = keepOpen && am <= 0 && an.N(DateFormatter2.sk()) > 0;
                                if (ao) {
                                    this.session.sR();
                                }
                            } while (ao);
                        } catch (System.IO.IOException au) {
                            // A read failure is stored as error 303 through StoreEventError, while
                            // any other exception is reported at once through OnError with the
                            // same code.
                            string av = "Could not read LocalFile: " + EngineException2.S(au);
                            this.session.StoreEventError(new EngineException2(303, av));
                        } catch (Exception aw) {
                            this.session.OnError(303, aw.Message);
                        }
                    } finally {
                        // This block runs on success and on failure alike, so every upload fires
                        // OnEndTransfer(0) and ends with i(false, false).
                        this.session.OnEndTransfer(0);
                        this.i(false, false);
                    }
                } else {
                    // Receiving modes only announce the start and accept data here; the bytes
                    // arrive later through OnDataReceived, and the end comes through OnFinished.
                    this.session.OnStartTransfer(1);
                    SetAcceptsData(true);
                }
            }
        }
        public override void OnFinished(int t, string aa) {
            // Mode 2 already fired OnEndTransfer(0) in ReadSourceData, so only the receiving modes
            // fire the end event here.
            if (transferMode != 2) {
                this.session.OnEndTransfer(1);
            }
            if (filter != null) {
                filter.q();
                filter = null;
            }
            transferMode = 0;
        }
        public override void OnDataReceived(byte[] t, bool aa) {
            if (filter != null) {
                // Incoming data passes through the filter first, so on this side offset counts
                // filtered bytes.
                t = filter.N(t, 0, t.Length);
            }
            offset += t.Length;
            // Mode 3 writes to sink, mode 1 hands the bytes to OnTransfer, and modes 4 to 6 go to
            // listing parsing; in mode 0 or 2 only offset advances.
            switch (transferMode) {
                case 3: 
                    try {
                        sink.QU(t, 0, t.Length);
                        this.session.OnTransfer(1, offset, ISyncRootProvider.o);
                    } catch (System.IO.IOException ag) {
                        string ah = "Can't write to LocalFile: " + EngineException2.S(ag);
                        // A write failure becomes error 304 and propagates to the caller instead
                        // of being stored.
                        throw new EngineException2(304, ah);
                    }
                    break;
                case 1: 
                    this.session.OnTransfer(1, offset, t);
                    break;
                case 4: 
                case 5: 
                case 6: 
                    ProcessListing(t, transferMode);
                    break;
            }
        }
        public override void OnErrorMessage(int t, string aa) {
            this.session.OnError(t, "[DI] " + aa);
        }
        public override void OnStatusCode(int t) {
            this.session.nf(t);
            base.OnStatusCode(t);
        }
        public override void FireSSLStatus(string t) {
            this.session.FireSSLStatus("[DI] " + t);
        }
    }

    /// <summary>
    /// Parse takes a format line whose tokens name the fields; ParseFileInfo then reads a listing
    /// line token by token against those names.
    /// </summary>
    internal sealed class FileListInfo {
        private string[] fieldNames = null;
        private string sourceText = null;
        private bool valid = false;
        private long fileSize = 0L;
        private string fileTime = "", fileName = "";
        internal FileListInfo(string c) {
            Parse(c);
        }
        public string GetSourceText() {
            return sourceText;
        }
        public void Parse(string c) {
            DirEntryList2 e = new DirEntryList2 ();
            ElementReader f = new ElementReader(c, " ;");
            while ( f.X()) {
                string g = f.A();
                g = g.Trim();
                e.Add((object)g);
            }
            fieldNames = (string[])e.ToArray(typeof(string));
            sourceText = c;
        }
        public bool IsValid() {
            return this.valid;
        }
        public long GetSize() {
            return fileSize;
        }
        public string GetTimes() {
            return fileTime;
        }
        public string GetName() {
            return fileName;
        }
        public void ParseFileInfo(string c) {
            ElementReader e = new ElementReader(c, " ;");
            fileTime = "";
            // Tokens are matched by position. Extra tokens are ignored, and fields after the last
            // token keep their previous values; only fileTime is reset between calls, not fileName
            // or fileSize. Example: the format "filetime filetime filesize filename" with the line
            // "X Y 100 a.txt" gives time "X Y", size 100 and name "a.txt".
            for (int f = 0; f < fieldNames.Length && e.X(); f++) {
                string g = e.A();
                string h = fieldNames[f];
                if (ByteArrayHelper.Sx(h, "filename")) {
                    fileName = g;
                } else if (ByteArrayHelper.Sx(h, "filetime")) {
                    if (fileTime.Length > 0) {
                        fileTime += " ";
                    }
                    fileTime += g;
                } else if (ByteArrayHelper.Sx(h, "filesize")) {
                    // long.Parse throws FormatException on a non-numeric token and
                    // OverflowException on a value outside the long range.
                    fileSize = long.Parse(g);
                }
            }
        }
    }
}
