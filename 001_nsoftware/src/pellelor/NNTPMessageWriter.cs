/*
 * Holds three collaborating classes. Hie writes one output that is split across numbered files
 * once a size limit is set. HiA reads a numbered run of files back as one input. HiS runs an NNTP
 * session: it connects and authenticates, sends one command per action, and parses the multi-line
 * replies. HiS drives a parse state that ReadResponseData sets and pc advances line by line,
 * filling header, group and overview collections and forwarding each item to the owning HVH as an
 * event. HiS runs only one action at a time, guarded by currentAction.
 */
namespace pellelor
{
    using System;

    /// <summary>
    /// Output that can roll over to a new file whenever the current file reaches maxFileSize. Every
    /// write path ends in the current underlying stream v.
    /// </summary>
    internal sealed class Hie : HcA
    {

        /// <summary>
        /// Current file's stream. OpenNextFile closes it and replaces it on each rollover, so
        /// callers must not hold on to it.
        /// </summary>
        internal HcA v = null;
        private bool overwrite = false;
        private string filePattern = "";
        /// <summary>
        /// Zero means no splitting: all data goes to the single file opened by the constructor.
        /// </summary>
        private long maxFileSize = 0L;
        /// <summary>
        /// Bytes written to the current file only. OpenNextFile resets it to zero; the rollover
        /// checks compare it with maxFileSize.
        /// </summary>
        private long bytesWritten = 0L;
        /// <summary>
        /// Number substituted into the next generated name. It starts at 0, so with pattern
        /// "log??.dat" the first file is "log00.dat", then "log01.dat".
        /// </summary>
        private int fileIndex = 0;

        public Hie(string fileName, long maxSize, bool allowOverwrite)
        {
            // Splitting is enabled only when the size is positive and a '?' appears after the
            // first character. For "?a.dat" IndexOf returns 0, so the limit is dropped and no
            // numbering happens.
            maxFileSize = maxSize > 0L && fileName.IndexOf("?", StringComparison.Ordinal) > 0 ? maxSize : 0L;
            filePattern = fileName;
            overwrite = allowOverwrite;
            // Opening the first file here means an existing file with overwrite off, or an
            // uncreatable path, throws from the constructor.
            OpenNextFile(fileName);
        }

        /// <summary>
        /// Closes the previous file, builds the next name from the pattern, checks for an existing
        /// file and opens it. It is called with the pattern each time, never with a generated name,
        /// so numbering is always applied to the original '?' run.
        /// </summary>
        private void OpenNextFile(string fileName)
        {
            bool exists;
            try
            {
                if (v != null)
                {
                    v.Fr();
                }
            }
            catch (System.IO.IOException)
            {
                // A close failure is reported as Hoe code 304, before any new name is built.
                throw new Hoe(304, "Error closing file \"" + fileName + "\".");
            }
            bytesWritten = 0L;
            // Same enabling test as the constructor, so a pattern without a usable '?' keeps its
            // literal name.
            if (maxFileSize > 0L && fileName.IndexOf("?", StringComparison.Ordinal) > 0)
            {
                int start = fileName.IndexOf("?", StringComparison.Ordinal);
                int count = 0;
                string number;
                // Counts only the first contiguous run of '?'. For "a??b?" the count is 2, and the
                // later '?' stays in the name.
                for (int pos = start; pos < fileName.Length; pos++)
                {
                    if (fileName[pos] == '?')
                    {
                        count++;
                    }
                    else
                    {
                        break;
                    }
                }
                number = fileIndex.ToString() ?? "";
                // Left-pads with zeros until the digits fill the '?' run. With three '?' and
                // fileIndex 7, "7" becomes "007". An index with more digits than the run, such as
                // 1234 for "???", is not truncated.
                for (; count > number.Length; number = "0" + number)
                {
                }
                fileName = Hoc.T(fileName, 0, start) + number + Hoc.MK(fileName, start + count);
                // Incremented after substitution, so n() reports how many numbered names have been
                // generated.
                fileIndex++;
            }
            exists = new Hcy(fileName).I();
            // With overwrite off, an existing target is an error (Hoe code 8), also for later
            // files in a split run.
            if (!overwrite & exists)
            {
                throw new Hoe(8, "File \"" + fileName + "\" exists and Overwrite is set to false.");
            }
            try
            {
                v = new Hcl(new HcZ(fileName));
            }
            catch (System.IO.IOException)
            {
                // Creation failure becomes Hoe code 3 naming the generated file.
                throw new Hoe(3, "Cannot create file \"" + fileName + "\".");
            }
        }

        public override void Xg(string text)
        {
            // Text is turned into bytes and sent through the block path, so it is split at the
            // size limit like any other data.
            Xg(Hoc.M().GetBytes(text));
        }

        public override void Xg(long value)
        {
            // Narrowed to int and sent through the single-value path. That path counts it as one
            // byte in bytesWritten.
            Xg((int)(value));
        }

        public override void Xg(char value)
        {
            Xg((int)(value));
        }

        /// <summary>
        /// Always writes the whole array through wN.
        /// </summary>
        public override void Xg(byte[] buffer)
        {
            wN(buffer, 0, buffer.Length);
        }

        /// <summary>
        /// Validates the range, then writes in chunks that never cross the size limit, rolling over
        /// to the next file after each full file.
        /// </summary>
        public override void wN(byte[] buffer, int offset, int count)
        {
            if (buffer == null)
            {
                throw new System.NullReferenceException();
            }
            else
            {
                // The (offset + count) >= 0 test catches int overflow. For example, offset 10 and
                // count int.MaxValue wrap to a negative sum and are rejected.
                if ((((offset >= 0) && (offset <= buffer.Length)) && (count >= 0)) && ((offset + count) <= buffer.Length) && ((offset + count) >= 0))
                {
                }
                else
                {
                    // Out-of-range arguments raise a plain Exception, while a null buffer raises
                    // NullReferenceException.
                    throw new System.Exception();
                }
            }
            if (count == 0)
            {
            }
            else while (count > 0)
                {
                    int chunk = count;
                    if (maxFileSize > 0L)
                    {
                        // Limits the chunk to the room left in the current file. With maxFileSize
                        // 100, bytesWritten 90 and count 25, the first chunk is 10 bytes; then a
                        // new file opens and the remaining 15 go there.
                        chunk = (int)(System.Math.Min(count, maxFileSize - bytesWritten));
                    }
                    v.wN(buffer, offset, chunk);
                    offset += chunk;
                    count -= chunk;
                    bytesWritten += chunk;
                    // Rollover happens as soon as a file is full, even when no more data follows.
                    // Data that ends exactly at the limit therefore leaves the next, empty
                    // numbered file already created.
                    if (maxFileSize > 0L && !(bytesWritten < maxFileSize))
                    {
                        OpenNextFile(filePattern);
                    }
                }
        }

        public override void Fo()
        {
            // Acts only on the current file, because earlier files were already closed by
            // OpenNextFile.
            v.Fo();
        }

        public override void Fr()
        {
            // Closes only the current file. Files from earlier rollovers were closed when the next
            // one opened.
            v.Fr();
        }

        /// <summary>
        /// Single-value write. It checks for a full file before writing rather than after. After
        /// this path fills a file, the next wN call computes a zero-length chunk, writes nothing,
        /// then rolls over and continues in the new file.
        /// </summary>
        public override void Xg(int value)
        {
            if (maxFileSize > 0L && !(bytesWritten < maxFileSize))
            {
                OpenNextFile(filePattern);
            }
            try
            {
                v.Xg(value);
            }
            catch (System.IO.IOException)
            {
                // Write failures on this path are reported as Hoe code 3 using the pattern, not
                // the generated name.
                throw new Hoe(3, "Cannot create file \"" + filePattern + "\".");
            }
            // Each call counts as exactly one byte toward the limit.
            bytesWritten++;
        }

        /// <summary>
        /// Count of numbered names generated so far. It is zero when splitting is off.
        /// </summary>
        public int n()
        {
            return fileIndex;
        }
    }

    /// <summary>
    /// Input that reads a single file, or a numbered run of files produced from a '?' pattern, as
    /// one continuous stream. It moves to the next file when the current one reports zero from
    /// Fi().
    /// </summary>
    internal sealed class HiA : HcA
    {

        /// <summary>
        /// Current file's stream. It is null once the numbered run has ended, which the read paths
        /// treat as end of input.
        /// </summary>
        private HcA stream;
        private string filePattern = "";
        /// <summary>
        /// True while a numbered run is being read. It is cleared together with stream being set to
        /// null, so the isSequence branches never touch a null stream.
        /// </summary>
        private bool isSequence = false;
        private int fileIndex = 0;

        public HiA(string fileName)
        {
            filePattern = fileName;
            // The first open happens here, so a missing single file or a missing first file of a
            // run throws from the constructor.
            OpenNextFile(fileName);
        }

        private void OpenNextFile(string fileName)
        {
            bool exists;
            try
            {
                if (stream != null) stream.Fr();
            }
            catch (System.IO.IOException)
            {
                throw new Hoe(304, "Error closing file \"" + fileName + "\".");
            }
            // Uses the same name substitution as the writer, but with no size condition. Any '?'
            // after the first character turns on sequence mode.
            if (fileName.IndexOf("?", StringComparison.Ordinal) > 0)
            {
                isSequence = true;
                int start = fileName.IndexOf("?", StringComparison.Ordinal);
                int count = 0;
                string number;
                for (int pos = start; pos < fileName.Length; pos++)
                {
                    if (fileName[pos] == '?')
                    {
                        count++;
                    }
                    else
                    {
                        break;
                    }
                }
                number = fileIndex.ToString() ?? "";
                for (; count > number.Length; number = "0" + number)
                {
                }
                fileName = Hoc.T(fileName, 0, start) + number + Hoc.MK(fileName, start + count);
                fileIndex++;
            }

            exists = new Hcy(fileName).I();
            // fileIndex has already been incremented for numbered names, so this missing-file
            // check applies only to plain names, where fileIndex stays 0. A missing plain file
            // throws Hoe code 4.
            if (fileIndex == 0 && !exists)
            {
                throw new Hoe(4, "File \"" + fileName + "\" does not exist.");
            }
            try
            {
                stream = new HcF(new HcU(fileName));
            }
            catch (System.IO.IOException)
            {
                // An open failure after the first numbered file marks the end of the run rather
                // than an error. With "d??" and files d00 and d01 present, opening d02 fails with
                // fileIndex 3, which is then lowered to 2, so J() reports 2 files. If d00 itself
                // is missing, fileIndex is 1 and the failure throws.
                if (fileIndex > 1)
                {
                    stream = null;
                    isSequence = false;
                    fileIndex--;
                }
                else throw new Hoe(4, "Cannot open file \"" + fileName + "\" for reading.");
            }
        }

        public override int gZ()
        {
            // Advances to the next file when the current one gives zero from Fi(). Fi() may itself
            // already have advanced once before this test.
            if (isSequence && Fi() == 0) OpenNextFile(filePattern);
            // -1 signals the end of all input once the run has ended and stream is null.
            return stream == null ? -1 : stream.gZ();
        }

        public override int lo(byte[] buffer)
        {
            return wQ(buffer, 0, buffer.Length);
        }

        /// <summary>
        /// Fills the buffer one value at a time through gZ, so a single read can continue across a
        /// file boundary.
        /// </summary>
        public override int wQ(byte[] buffer, int offset, int count)
        {
            if (buffer == null)
            {
                throw new System.NullReferenceException();
            }
            else
            {
                if ((((offset >= 0) && (offset <= buffer.Length)) && (count >= 0)) && ((offset + count) <= buffer.Length) && ((offset + count) >= 0))
                {
                }
                else
                {
                    throw new System.Exception();
                }
            }
            if (count == 0)
            {
                // A zero count returns 0 without touching the stream, even at end of input.
                return 0;
            }
            else
            {
                int value = gZ();
                if (value == -1)
                {
                    // -1 is returned only when nothing could be read at all. A read that ends
                    // partway returns the count read so far.
                    return -1;
                }
                else
                {
                    // unchecked keeps only the low 8 bits of the value returned by gZ.
                    buffer[offset] = unchecked((byte)value);
                    int read = 1;
                    try
                    {
                        for (; read < count; read++)
                        {
                            value = gZ();
                            if (value == -1)
                            {
                                break;
                            }
                            if (buffer != null)
                            {
                                buffer[offset + read] = unchecked((byte)value);
                            }
                        }
                    }
                    catch (System.IO.IOException)
                    {
                    }
                    return read;
                }
            }
        }

        public override long Xm(long count)
        {
            // Passes straight to the current file, without moving to the next file in the run.
            return stream.Xm(count);
        }

        public override int Fi()
        {
            if (isSequence && stream.Fi() == 0) OpenNextFile(filePattern);
            // Zero is returned once the run has ended, matching gZ returning -1.
            return stream == null ? 0 : stream.Fi();
        }

        public override void Fr()
        {
            if (stream != null) stream.Fr();
        }

        public override bool Fc()
        {
            return stream.Fc();
        }

        public int J()
        {
            // Number of files opened from the run. After the end of the run it equals the count of
            // files actually read.
            return fileIndex;
        }

    }

    /// <summary>
    /// NNTP client session. Public methods map to numbered actions run by DoAction. Replies are
    /// parsed by pc according to parseState, and results are stored in the headers, overviews and
    /// groups collections and reported to the owner HVH.
    /// </summary>
    internal sealed class HiS : rZp
    {
        /// <summary>
        /// Running byte count for the body being received, reported through the transfer events.
        /// Each complete line adds its length plus 2 for the line ending.
        /// </summary>
        private int bytesTransferred = 0;
        private int currentAction = 0;
        /// <summary>
        /// 0 passes lines to the base class, 1 reads article headers, 2 and 3 read the body, and 4,
        /// 5 and 6 read group, overview and search listings. A non-zero value keeps
        /// ReadResponseData looping.
        /// </summary>
        private int parseState = 0;
        /// <summary>
        /// Limit on complete body lines stored in messageText; 0 means no limit. Lines past the
        /// limit still reach Vg and the transfer events.
        /// </summary>
        private long maxLines = 0L;
        /// <summary>
        /// Width passed to the header-building calls in PostArticle. Fz clamps negative values to
        /// 0.
        /// </summary>
        private int maxHeaderLength = 80;
        private long firstArticle = 0L;
        private long lastArticle = 0L;
        private long articleCount = 0L;
        private long lineCount = 0L;
        private string from = "";
        private string replyTo = "";
        private string subject = "";
        private string newsgroups = "";
        private string references = "";
        private string organization = "";
        private string otherHeaders = "";
        private string command = "";
        private Hce headersBuffer = null;
        private HoU messageText = null;
        private string user = "";
        private string password = "";
        private string currentGroup = "";
        private string currentArticle = "";
        private string lastHeaderName = "";
        /// <summary>
        /// Argument sent after NEWGROUPS, in the protocol's date-and-time form.
        /// </summary>
        private string checkDate = "000101 000000";
        /// <summary>
        /// Range sent after XOVER. The default "-" is sent as is.
        /// </summary>
        private string overviewRange = "-";
        private string searchHeader = "";
        private string searchPattern = "";
        private string searchRange = "";
        private HoU lineBuffer = new HoU();
        private bool atLineStart = false;
        private string articleDate = "";
        private string articleId = "";
        /// <summary>
        /// Receives every event. When it is null, all Fire calls are skipped and results remain
        /// only in the collections.
        /// </summary>
        private HVH owner = null;
        private Hct headers = new Hct();
        private Hct overviews = new Hct();
        private Hct groups = new Hct();
        /// <summary>
        /// -1 means no limit. 0 stores nothing. A positive value caps how many items are kept,
        /// while events still fire for every item.
        /// </summary>
        private int headerLimit = -1;
        private int articleInfoLimit = -1;
        private int groupInfoLimit = -1;

        public HiS(object parent, object context)
            : base(parent, context)
        {
            if (parent is HVH) { owner = (HVH)parent; }
            try
            {
                // Exceptions from these two setup calls are swallowed, so construction does not
                // fail here.
                this.FX(5000);
                this.oj(119);
            }
            catch (Hoe)
            {
            }
            // Reset also sets base.H and calls ClearArticle, putting the session in the same state
            // as after mr().
            this.Reset();
        }

        public override void mr()
        {
            Reset();
        }

        /// <summary>
        /// Restores every field, including the user name and password, to its default. The
        /// collections are replaced with new objects, so references obtained earlier from Xg, XF or
        /// Xl are no longer filled.
        /// </summary>
        private void Reset()
        {
            bytesTransferred = 0;
            currentAction = 0;
            parseState = 0;
            maxLines = 0L;
            maxHeaderLength = 80;
            firstArticle = 0L;
            lastArticle = 0L;
            articleCount = 0L;
            lineCount = 0L;
            from = "";
            replyTo = "";
            subject = "";
            newsgroups = "";
            references = "";
            organization = "";
            otherHeaders = "";
            command = "";
            headersBuffer = null;
            messageText = null;
            user = "";
            password = "";
            currentGroup = "";
            currentArticle = "";
            lastHeaderName = "";
            checkDate = "000101 000000";
            overviewRange = "-";
            searchHeader = "";
            searchPattern = "";
            searchRange = "";
            lineBuffer = new HoU();
            atLineStart = false;
            articleDate = "";
            articleId = "";
            headers = new Hct();
            overviews = new Hct();
            groups = new Hct();
            headerLimit = -1;
            articleInfoLimit = -1;
            groupInfoLimit = -1;
            base.H = 119;
            this.oc(HoX.g);
            this.ClearArticle();
        }

        public override void Fg(object parent)
        {
            // The owner is replaced only by an HVH. Any other parent leaves the previous owner in
            // place.
            if (parent is HVH) { owner = (HVH)parent; }
            base.Fg(parent);
        }

        /// <summary>
        /// Named settings: when setting.h() is true, the current value is returned as text;
        /// otherwise the value from setting.x() is stored and "" is returned. Unrecognized names
        /// are passed to the base class.
        /// </summary>
        protected internal override string gj(Hoj setting)
        {
            if (setting.a("MaxHeaderLength"))
            {
                // MaxHeaderLength goes through Fz, so a negative value is stored as 0.
                if (setting.h()) { return Xw().ToString() ?? ""; }
                else Fz(setting.x());
            }
            else if (setting.a("ArticleInfoLimit"))
            {
                if (setting.h()) { return articleInfoLimit.ToString() ?? ""; }
                else articleInfoLimit = setting.x();
            }
            else if (setting.a("GroupInfoLimit"))
            {
                if (setting.h()) { return groupInfoLimit.ToString() ?? ""; }
                else groupInfoLimit = setting.x();
            }
            else if (setting.a("HeaderLimit"))
            {
                if (setting.h()) { return headerLimit.ToString() ?? ""; }
                else headerLimit = setting.x();
            }
            else return base.gj(setting);
            return "";
        }

        /// <summary>
        /// Each of these wrappers only hands an action code to P; the code's meaning is decided in
        /// DoAction's switch. For example, FZ runs LIST (code 3) and Fd runs XOVER (code 5).
        /// </summary>
        public override void gl()
        {
            P(1);
        }

        public override void Fw()
        {
            P(2);
        }

        public void Fe()
        {
            P(6);
        }

        public void FA()
        {
            P(8);
        }

        public void FS()
        {
            P(7);
        }

        public void Fd()
        {
            P(5);
        }

        public void FU()
        {
            P(11);
        }

        public void FZ()
        {
            P(3);
        }

        public void li()
        {
            P(4);
        }

        public string R(string value)
        {
            return rAw.gZ(value);
        }

        public void lr()
        {
            P(9);
        }

        public void lH()
        {
            P(10);
        }

        public void E(HcA stream)
        {
            a(stream);
            // Clearing vxu here makes pc skip its b(0L) call when the header block ends, but only
            // when base.M is set.
            if (base.M != null) vxu = "";
        }

        /// <summary>
        /// Stores the raw command and sends it at once as action 12. An empty or null value sends
        /// nothing.
        /// </summary>
        public void h(string value)
        {
            command = value != null ? value : "";
            DoAction(12);
        }

        /// <summary>
        /// Sends one command and reads reply lines until one starting with 2 or 3 arrives. Null
        /// sends no logged text; Connect uses null for the first exchange after opening.
        /// </summary>
        private void SendCommand(string text)
        {
            if (text != null)
            {
                // The password is masked in the trail output; the real text is still sent by VV.
                pN(0, text.StartsWith("AUTHINFO PASS ", StringComparison.Ordinal) ? "AUTHINFO PASS ****" : text);
            }
            VV(text, "\r\n");
            bool failed = false;
            while (true)
            {
                pN(1, base.B);
                int length = base.B.Length;
                // A line with '-' after the three-digit code is a continuation, so the loop keeps
                // reading.
                if (length > 3 && base.B[3] == '-')
                {
                }
                else if (length > 0)
                {
                    switch (base.B[0])
                    {
                        // A 1xx reply is informational, so the loop reads another line.
                        case '1':
                            break;
                        case '2':
                        case '3':
                            // Success returns with the reply left in base.B, which SelectGroup
                            // then parses.
                            return;
                        default:
                            failed = true;
                            break;
                    }
                }
                else
                {
                    failed = true;
                }
                if (failed)
                {
                    // Any other first digit, or an empty reply, is an error. For example "480 ..."
                    // becomes Hoe code 181 with the server text appended.
                    throw new Hoe(181, "NNTP protocol error. " + base.B + ".");
                }
                this.FK();
            }
        }

        /// <summary>
        /// Runs one multi-line reply. It sets parseState and pumps ml() until pc sees the
        /// terminating line and sets the state back to 0.
        /// </summary>
        private void ReadResponseData(int state)
        {
            // Only the collection matching the new listing is cleared. Body (2) and search (6)
            // replies leave all three collections unchanged.
            switch (state)
            {
                case 1:
                    headers.Clear();
                    break;
                case 4:
                    groups.Clear();
                    break;
                case 5:
                    overviews.Clear();
                    break;
            }
            parseState = state;
            this.bytesTransferred = 0;
            // The line buffer is emptied so that a fragment left from an earlier reply cannot join
            // the first new line.
            lineBuffer.k();
            Xt(true);
            while (parseState != 0)
            {
                // If the connection drops before the reply ends, Hoe code 32000 is thrown instead
                // of looping forever.
                if (!ge()) throw new Hoe(32000, "Connection closed.");
                this.ml();
            }
            Xt(false);
        }

        /// <summary>
        /// Clears per-article data and the stored command and search settings. The user name,
        /// password, current group, current article and group counts are kept.
        /// </summary>
        private void ClearArticle()
        {
            lastHeaderName = "";
            searchRange = "";
            searchPattern = "";
            searchHeader = "";
            command = "";
            v = "";
            otherHeaders = "";
            organization = "";
            references = "";
            newsgroups = "";
            subject = "";
            articleId = "";
            articleDate = "";
            replyTo = "";
            from = "";
            headersBuffer = null;
            messageText = null;
            lineCount = 0L;
        }

        private void Connect()
        {
            // Does nothing when a connection is already open, so DoAction can call it freely
            // before each command.
            if (!ge())
            {
                this.pN(2, "Connecting to news server.");
                this.FV();
                try
                {
                    // Reads the server greeting first, then sends AUTHINFO USER and AUTHINFO PASS
                    // only when each value is non-empty.
                    SendCommand(null);
                    if (user.Length > 0) SendCommand("AUTHINFO USER " + user);
                    if (password.Length > 0) SendCommand("AUTHINFO PASS " + password);
                }
                catch (Hoe ex)
                {
                    try
                    {
                        // On any failure the connection is torn down. Errors from that teardown
                        // are ignored so the original error is the one thrown.
                        Disconnect();
                    }
                    catch (Hoe)
                    {
                    }
                    throw ex;
                }
            }
        }

        private void Disconnect()
        {
            if (ge())
            {
                try
                {
                    this.pN(2, "Forcing disconnection from NNTP server.");
                    // Fo(false) runs in finally, so the connection is closed even when QUIT gets
                    // an error reply.
                    SendCommand("QUIT");
                }
                finally
                {
                    this.Fo(false);
                }
            }
        }

        /// <summary>
        /// Checks the required fields, sends POST, writes the header block, streams the body from
        /// messageText and from a file, then ends the article with a lone ".", whose reply decides
        /// success.
        /// </summary>
        private void PostArticle()
        {
            if (from.Length == 0)
            {
                throw new Hoe(184, "Please specify a sender (From).");
            }
            if (subject.Length == 0)
            {
                throw new Hoe(185, "Please specify a subject (Subject).");
            }
            if (newsgroups.Length == 0 && currentGroup.Length == 0)
            {
                throw new Hoe(186, "Please specify at least a newsgroup to post to (CurrentGroup or Newsgroups).");
            }
            // Newsgroups takes priority; the current group is used only when no Newsgroups value
            // was set.
            string targetGroups = newsgroups.Length > 0 ? newsgroups : currentGroup;
            SendCommand("POST");
            Hce header = new Hce();
            header.Ni(((HoX)this).e.J("From: ", from, maxHeaderLength) + "\r\n");
            header.Ni(((HoX)this).e.J("Subject: ", subject, maxHeaderLength) + "\r\n");
            header.Ni(((HoX)this).e.E("Newsgroups: " + targetGroups, maxHeaderLength) + "\r\n");
            // A Content-Type header is added only when a charset is set and otherHeaders has no
            // Content-Type line of its own.
            if (((HoX)this).e.q().Length > 0)
            {
                int index = otherHeaders.ToLower(System.Globalization.CultureInfo.InvariantCulture).IndexOf("content-type:", StringComparison.Ordinal);

                // The match counts only at the start of a line. For "X-A: 1\r\nContent-Type: x"
                // the index is 8 and the preceding line break ends at 8, so nothing is added. For
                // "X-Old-Content-Type: x" the index is 6 with no line break before it, so the
                // header is added. An index of 0 also suppresses it.
                if (index == -1 || index > 0 && !(otherHeaders.LastIndexOf("\r\n", index, StringComparison.Ordinal) + 2 == index))
                {
                    header.Ni(((HoX)this).e.E("Content-Type: text/plain; charset=" + ((HoX)this).e.q(), maxHeaderLength) + "\r\n");
                }
            }
            if (replyTo.Length > 0) header.Ni(((HoX)this).e.J("Reply-To: ", replyTo, maxHeaderLength) + "\r\n");
            if (references.Length > 0) header.Ni(((HoX)this).e.E("References: " + references, maxHeaderLength) + "\r\n");
            if (organization.Length > 0) header.Ni(((HoX)this).e.J("Organization: ", organization, maxHeaderLength) + "\r\n");
            if (otherHeaders.Length > 0) header.Ni(otherHeaders);
            // The blank line ends the header block, so everything sent after it is body.
            header.Ni("\r\n");

            f(header.u());

            // Size of the file part (from G()) plus the stored text, used as the total for
            // transfer progress in direction 0.
            long fileSize = G();
            long totalSize = fileSize;
            if (messageText != null)
            {
                totalSize += messageText.n();
            }

            // With no body at all, no transfer events are raised and only the terminator is sent.
            if (totalSize != 0L)
            {
                vxx[0].i = totalSize;
                vxw = 0L;
                go(0);
                if (messageText != null) VK(HoN.W(messageText).C(), 2);
                if (fileSize != 0L) HN(v, 2, 1, false);
                gc(0);
            }
            P(HoX.g);
            // A "." on its own line ends the article. A failing reply code here throws from
            // SendCommand.
            SendCommand(".");
        }

        private void SearchGroup()
        {
            // The three values are joined with single spaces in the order XPAT expects: header,
            // range, pattern. Empty values still leave their spaces.
            string arguments = searchHeader + " " + searchRange + " " + searchPattern;
            SendCommand("XPAT " + arguments);
        }

        private void SelectGroup()
        {
            try
            {
                SendCommand("GROUP " + currentGroup);
                // A GROUP reply has the form "211 count first last name". The first token is
                // skipped, so "211 1234 3000 4233 misc.test" gives articleCount 1234, firstArticle
                // 3000 and lastArticle 4233.
                Hte tokens = new Hte(base.B, " ");
                tokens.v();
                articleCount = long.Parse(tokens.v());
                firstArticle = long.Parse(tokens.v());
                lastArticle = long.Parse(tokens.v());
            }
            catch (System.FormatException)
            {
                // The group name is cleared on any failure so the session does not keep a group
                // the server did not select.
                currentGroup = "";
                throw new Hoe(181, "NNTP protocol error.");
            }
            catch (Hoe ex)
            {
                currentGroup = "";
                throw ex;
            }
        }

        private void PrepareArticle()
        {
            ClearArticle();
            // Header text and body text are collected only when the i value of the rAK base is
            // non-zero. Otherwise lS and ld return "" after the download.
            if (((rAK)this).i != 0L)
            {
                headersBuffer = new Hce();
                messageText = new HoU();
            }
        }

        private void ParseGroupLine(string line)
        {
            // A LIST or NEWGROUPS line holds the name, the last number, the first number, then the
            // posting flag. For "misc.test 4233 3000 y", first is 3000 and last is 4233.
            Hte tokens = new Hte(line, " ");
            string group = tokens.v();
            string lastText = tokens.v();
            string firstText = tokens.v();
            bool canPost = Hoc.Mc(tokens.v(), "Y");
            long first = 0L;
            long last = 0L;
            try
            {
                first = long.Parse(firstText);
                last = long.Parse(lastText);
            }
            catch (System.FormatException)
            {
            }
            M(group, first, last, canPost);
        }

        private void ParseOverviewLine(string line)
        {
            // XOVER lines are tab-separated in a fixed order: number, subject, from, date, message
            // id, references, bytes, lines. Whatever remains after those is passed on as extra
            // information.
            Hte tokens = new Hte(line, "\t");
            long articleNumber = 0L;
            long byteCount = 0L;
            long lines = 0L;
            string numberText = tokens.v();
            // Only Subject and From go through e.n before being reported; the other fields are
            // passed as received.
            string subjectText = ((HoX)this).e.n(tokens.v());
            string fromText = ((HoX)this).e.n(tokens.v());
            string dateText = tokens.v();
            string idText = tokens.v();
            string referencesText = tokens.v();
            string bytesText = tokens.v();
            string linesText = tokens.v();
            try
            {
                articleNumber = long.Parse(numberText);
                byteCount = long.Parse(bytesText);
                lines = long.Parse(linesText);
            }
            catch (System.FormatException)
            {
            }
            J(articleNumber, subjectText, fromText, dateText, idText, referencesText, byteCount, lines, tokens.I());
        }

        private void ParseSearchLine(string line)
        {
            try
            {
                // An XPAT line holds an article number followed by the matching header text.
                HcV reader = new HcV(line);
                long articleNumber = long.Parse(reader.E());
                E(articleNumber, reader.E());
            }
            catch (Exception ex)
            {
                // Any parse error is wrapped in Hoe. pc catches it and reports it through ce, so
                // later lines of the listing are still processed.
                throw new Hoe(ex);
            }
        }

        internal override void mQ()
        {
            base.mQ();
            ((HoX)this).e.E();
        }

        public bool lQ()
        {
            // True when no action is running. DoAction refuses new actions while this is false.
            return currentAction == 0;
        }

        public void P(int action)
        {
            DoAction(action);
        }

        /// <summary>
        /// Runs one numbered action. It enforces one action at a time, connects automatically when
        /// needed, and always clears currentAction at the end.
        /// </summary>
        private void DoAction(int action)
        {
            if (action == 0)
            {
                // Action 0 bypasses the busy check and goes straight to mg().
                mg();
            }
            else
            {
                if (currentAction != 0)
                {
                    // A second action started while one is running, for example from an event
                    // handler, fails with Hoe code 187.
                    throw new Hoe(187, "Busy performing current action.");
                }
                mQ();
                // Connect, disconnect and clear-article (1, 2 and 10) do not force a connection. A
                // failed automatic connect throws from here before currentAction is set.
                if (!ge() && action != 1 && action != 2 && !(action == 10))
                {
                    this.Connect();
                }
                currentAction = action;
                try
                {
                    switch (action)
                    {
                        case 1:
                            Connect();
                            break;
                        case 2:
                            Disconnect();
                            break;
                        case 3:
                            SendCommand("LIST");
                            ReadResponseData(4);
                            break;
                        case 4:
                            SendCommand("NEWGROUPS " + checkDate);
                            ReadResponseData(4);
                            break;
                        case 5:
                            // For XOVER and BODY, when e.R() returns 1 the charset name
                            // "ISO-2022-JP" is passed to e.E before the command.
                            if (((HoX)this).e.R() == 1)
                            {
                                ((HoX)this).e.E("ISO-2022-JP");
                            }
                            SendCommand("XOVER " + overviewRange);
                            ReadResponseData(5);
                            break;
                        case 6:
                            PrepareArticle();
                            SendCommand("ARTICLE " + currentArticle);
                            // ARTICLE and HEAD both start in header state 1. ARTICLE moves to the
                            // body at the blank line; HEAD ends at the "." line.
                            ReadResponseData(1);
                            break;
                        case 7:
                            PrepareArticle();
                            SendCommand("HEAD " + currentArticle);
                            ReadResponseData(1);
                            break;
                        case 8:
                            PrepareArticle();
                            if (((HoX)this).e.R() == 1)
                            {
                                ((HoX)this).e.E("ISO-2022-JP");
                            }
                            SendCommand("BODY " + currentArticle);
                            // BODY has no header block, so parsing starts directly in body state 2
                            // with line-start dot handling on.
                            atLineStart = true;
                            ReadResponseData(2);
                            break;
                        case 10:
                            ClearArticle();
                            break;
                        case 9:
                            PostArticle();
                            break;
                        case 11:
                            SearchGroup();
                            ReadResponseData(6);
                            break;
                        case 13:
                            this.SelectGroup();
                            break;
                        case 12:
                            if (command.Length > 0) SendCommand(command);
                            break;
                    }
                }
                catch (Hoe ex)
                {
                    // Protocol errors from the action are handed to FN rather than escaping
                    // directly from this method.
                    FN(ex);
                }
                finally
                {
                    try
                    {
                        if (xxq != null)
                        {
                            // When xxq reports 201, the connection is closed with Fo(false) before
                            // la() runs.
                            if (xxq.a() == 201) Fo(false);
                            la();
                        }
                    }
                    finally
                    {
                        // Cleared in an inner finally so that an error from the cleanup above
                        // still leaves the session able to run new actions.
                        currentAction = 0;
                    }
                }
            }
        }

        public string lm()
        {
            return jy();
        }

        public void n(string value)
        {
            try
            {
                FF(value);
            }
            catch (Hoe ex)
            {
                throw ex;
            }
        }

        public int lg()
        {
            return jt();
        }

        public void s(int value)
        {
            try
            {
                oj(value);
            }
            catch (Hoe ex)
            {
                throw ex;
            }
        }

        public string lF()
        {
            return user;
        }

        public void T(string value)
        {
            user = value != null ? value : "";
        }

        public string ll()
        {
            return password;
        }

        public void z(string value)
        {
            password = value != null ? value : "";
        }

        public string lX()
        {
            return from;
        }

        public void FR(string value)
        {
            from = Hoc.M(value);
        }

        public string lj()
        {
            return replyTo;
        }

        public void FE(string value)
        {
            replyTo = value != null ? value : "";
        }

        public string lo()
        {
            return subject;
        }

        public void Fh(string value)
        {
            subject = Hoc.M(value);
        }

        public string lc()
        {
            return newsgroups;
        }

        public void FY(string value)
        {
            newsgroups = value != null ? value : "";
        }

        public string lN()
        {
            return references;
        }

        public void Fq(string value)
        {
            references = Hoc.M(value);
        }

        public string le()
        {
            return organization;
        }

        public void FD(string value)
        {
            organization = value != null ? value : "";
        }

        public string lA()
        {
            return otherHeaders;
        }

        public void Fa(string value)
        {
            otherHeaders = Hoc.n(value);
        }

        public string lS()
        {
            // Empty unless PrepareArticle allocated the buffer for this download.
            return headersBuffer == null ? "" : headersBuffer.u();
        }

        public string ld()
        {
            return messageText != null ? messageText.L() : "";
        }

        public void Fx(string value)
        {
            if (value == null)
            {
                messageText = null;
            }
            else
            {
                // Stored text is converted with e.Y and tagged with the charset from e.q(). Null
                // removes any body text, so PostArticle then sends only the file part.
                messageText = new HoU().R(((HoX)this).e.Y(value));
                messageText.G(((HoX)this).e.q());
            }
        }

        public string lU() {
            return checkDate; }

        public void FP(string value)
        {
            checkDate = value != null ? value : ""; }

        public string lZ()
        {
            return currentGroup; }

        public void FM(string value)
        {
            Fn(value); }

        /// <summary>
        /// A non-empty name is selected on the server at once (GROUP, action 13), which may connect
        /// and may fail with the busy error. An empty name only clears the field.
        /// </summary>
        public void Fn(string value)
        {
            currentGroup = value != null ? value : "";
            if (currentGroup.Length > 0) DoAction(13);
        }

        public long Xi()
        {
            // Values come from the last GROUP reply parsed in SelectGroup and stay 0 until a group
            // is selected.
            if (firstArticle > long.MaxValue)
            {
                return -1L;
            }
            else return firstArticle;
        }

        public long Xr()
        {
            if (lastArticle > long.MaxValue)
            {
                return -1L;
            }
            else return lastArticle;
        }

        public long XH()
        {
            if (articleCount > long.MaxValue)
            {
                return -1L;
            }
            else return articleCount;
        }

        public string XB() {
            return currentArticle; }

        /// <summary>
        /// Sets the article sent after ARTICLE, HEAD and BODY. Null is stored as "".
        /// </summary>
        public void Fs(string value)
        {
            if (value == null)
            {
                value = "";
            }
            if (value.Equals(currentArticle))
            {
            }
            else currentArticle = value;
        }

        public string Xy() {
            return overviewRange; }

        public void FT(string value)
        {
            overviewRange = value != null ? value : ""; }

        public int Xw() {
            return maxHeaderLength; }

        public void Fz(int value)
        {
            maxHeaderLength = value > 0 ? value : 0; }

        /// <summary>
        /// Same as h: stores the command and sends it immediately as action 12.
        /// </summary>
        public void VR(string value)
        {
            command = value != null ? value : "";
            DoAction(12);
        }

        public long Xt() { return maxLines; }

        public void VE(long value) { maxLines = value; }

        public string XK() { return searchHeader; }

        public void Vh(string value) { searchHeader = value == null ? "" : value; }

        public string Xp() { return searchPattern; }

        public void VY(string value) { searchPattern = value != null ? value : ""; }

        public string XV() { return searchRange; }

        public void Vq(string value) { searchRange = value != null ? value : ""; }

        public string XQ() { return articleDate; }

        public string Xm() { return articleId; }

        public Hct Xg() { return headers; }

        public Hct XF() { return overviews; }

        public Hct Xl() { return groups; }

        public override void Hm(string connectionEvent, int statusCode, string description, string detail)
        {
            // The detail argument is not forwarded; only the event, code and description reach the
            // owner.
            if (owner != null)
            {
                owner.FireConnectionStatus(connectionEvent, statusCode, description);
            }
        }

        public override void pm(int code, string description)
        {
            // A non-zero code is reported as Hoe code 182 through ce.
            if (code == 0)
            {
                pN(2, "Connected.");
            }
            else ce(new Hoe(182, "Error communicating with server."));
        }

        public override void pg(int code, string description)
        {
            if (code == 0)
            {
                pN(2, "Disconnected.");
            }
            else ce(new Hoe(182, "Error communicating with server."));
        }

        /// <summary>
        /// Handles one received line according to parseState. complete is false for a fragment of a
        /// longer line. This is the only place where the listing and body states return parseState
        /// to 0, which ends ReadResponseData.
        /// </summary>
        public override void pc(byte[] line, bool complete)
        {
            switch (parseState)
            {
                case 0:
                    base.pc(line, complete);
                    break;
                case 1:
                    // In header state, fragments that are not complete lines are not processed.
                    if (complete)
                    {
                        // The blank line after the headers switches to body state 2. Errors from
                        // b(0L) are reported through FN and ce rather than thrown, so the body is
                        // still read.
                        if (line.Length == 0)
                        {
                            if (vxu.Length != 0)
                            {
                                try
                                {
                                    b(0L);
                                }
                                catch (Hoe ex)
                                {
                                    FN(ex);
                                    ce(ex);
                                }
                            }
                            atLineStart = true;
                            parseState = 2;
                        }
                        else if (line.Length == 1 && line[0] == 46)
                        {
                            // 46 is the '.' character; a lone "." ends a HEAD reply before any
                            // body.
                            parseState = 0;
                        }
                        else
                        {
                            string text = Hoc.MY(line);
                            string name = Hym.h(text);
                            string value = Hym.P(text);
                            R(name, value);
                            // A header line with an empty name is treated as a continuation:
                            // lastHeaderName keeps the previous name, so the value is appended to
                            // the same field below.
                            if (name.Length > 0)
                            {
                                lastHeaderName = name;
                            }
                            if (headersBuffer != null)
                            {
                                if (name.Length > 0)
                                {
                                    headersBuffer.Ni(name).Ni(":");
                                }
                                headersBuffer.Ni(" ").Ni(value).Ni("\r\n");
                            }
                            // Content-Type also sets the charset used to decode the body, and the
                            // stored body text is re-tagged to match.
                            if (Hoc.Mc(lastHeaderName, "Content-Type"))
                            {
                                ((HoX)this).e.L(value);
                                if (messageText != null)
                                {
                                    messageText.G(((HoX)this).e.Y());
                                }
                            }
                            else if (Hoc.Mc(lastHeaderName, "Subject") || Hoc.Mc(lastHeaderName, "From") || Hoc.Mc(lastHeaderName, "Reply-To"))
                            {
                                value = ((HoX)this).e.n(value);
                            }
                            // Values are appended rather than assigned so that continuation lines
                            // extend the same field; ClearArticle empties these fields before each
                            // download.
                            if (Hoc.Mc(lastHeaderName, "from"))
                            {
                                from += value;
                            }
                            else if (Hoc.Mc(lastHeaderName, "reply-to"))
                            {
                                replyTo += value;
                            }
                            else if (Hoc.Mc(lastHeaderName, "newsgroups"))
                            {
                                newsgroups += value;
                            }
                            else if (Hoc.Mc(lastHeaderName, "references"))
                            {
                                references += value;
                            }
                            else if (Hoc.Mc(lastHeaderName, "organization"))
                            {
                                organization += value;
                            }
                            else if (Hoc.Mc(lastHeaderName, "subject"))
                            {
                                subject += value;
                            }
                            else if (Hoc.Mc(lastHeaderName, "message-id"))
                            {
                                articleId += value;
                            }
                            else if (Hoc.Mc(lastHeaderName, "date"))
                            {
                                articleDate += value;
                            }
                        }
                    }
                    break;
                case 2:
                case 3:
                    // The first body line starts the receive transfer (direction 1) and resets
                    // lineCount. An empty line arriving in state 2 is consumed without being
                    // stored.
                    if (parseState == 2)
                    {
                        go(1);
                        parseState = 3;
                        lineCount = 0L;
                        atLineStart = true;
                        if (line.Length == 0)
                        {
                            break;
                        }
                    }
                    // NNTP dot handling: a lone "." at the start of a line ends the body, and any
                    // other leading "." is removed, so "..x" is delivered as ".x". The check
                    // happens only at line start, so a fragment continuing a line is never
                    // changed.
                    if (atLineStart && line.Length != 0 && line[0] == 46)
                    {
                        if (line.Length == 1)
                        {
                            s();
                            gc(1);
                            parseState = 0;
                            break;
                        }
                        else
                        {
                            line = Hoc.J(line, 1, line.Length - 1);
                        }
                    }
                    // The next fragment is at line start only if this one ended a line.
                    atLineStart = complete;
                    try
                    {
                        Vg(line, complete ? HoX.g : HoX.xxf);
                    }
                    catch (Hoe ex)
                    {
                        FN(ex);
                        ce(ex);
                    }
                    if (complete) lineCount++;
                    // With maxLines 2, lines one and two are stored and line three onward is
                    // skipped, while every line is still counted and forwarded.
                    if (messageText != null && (maxLines == 0L || !(lineCount > maxLines)))
                    {
                        messageText.k(line);
                        if (complete) messageText.R(HoX.g);
                    }
                    bytesTransferred += (line.Length + (complete ? 2 : 0));
                    J(1, bytesTransferred, line, complete);
                    break;
                default:
                    // Listing replies gather fragments in lineBuffer until a complete line
                    // arrives. An empty buffer or a lone "." ends the listing.
                    lineBuffer.k(line);
                    if (lineBuffer.n() == 0 || (lineBuffer.n() == 1 && lineBuffer.v()[0] == 46))
                    {
                        parseState = 0;
                    }
                    else if (complete)
                    {
                        try
                        {
                            switch (parseState)
                            {
                                case 4:
                                    ParseGroupLine(lineBuffer.G());
                                    break;
                                case 5:
                                    ParseOverviewLine(lineBuffer.G());
                                    break;
                                case 6:
                                    ParseSearchLine(lineBuffer.G());
                                    break;
                            }
                        }
                        catch (Hoe ex)
                        {
                            // A bad line is reported through ce, and the loop keeps reading the
                            // rest of the listing.
                            ce(ex);
                        }
                        // The buffer is emptied only after a complete line, so fragments keep
                        // accumulating until then.
                        lineBuffer.k();
                    }
                    break;
            }
        }

        public override void go(int direction)
        {
            if (owner != null)
            {
                // Direction 0 is used for posting and direction 1 for receiving a body.
                owner.FireStartTransfer(direction);
            }
        }

        public override void gc(int direction)
        {
            if (owner != null)
            {
                owner.FireEndTransfer(direction);
            }
        }

        public void J(int direction, int transferred, byte[] text, bool endOfLine)
        {
            if (owner != null)
            {
                // The value from vxx[direction].M(transferred) is passed along with the raw line
                // and the end-of-line flag.
                owner.FireTransfer(direction, transferred, vxx[direction].M(transferred), text, endOfLine);
            }
        }

        public override void wB(int direction, long transferred, byte[] text)
        {
            if (owner != null)
            {
                owner.FireTransfer(direction, transferred, vxx[direction].M(transferred), text, false);
            }
        }

        public override void pF(int code, string description)
        {
            if (owner != null)
            {
                owner.FireError(code, description);
            }
        }

        /// <summary>
        /// Stores one header subject to headerLimit and always fires the event. An empty name is
        /// appended to the last stored header instead of creating a new entry.
        /// </summary>
        public void R(string name, string value)
        {
            // With headerLimit 2 and two stored headers, a continuation is still appended (2 > 2
            // is false), but a new named header is dropped (2 < 2 is false). A limit of 0 stores
            // nothing.
            if (name.Length == 0 && headerLimit != 0 && (headerLimit == -1 || !(headers.Count > headerLimit)))
            {
                ((rdj)headers.E()).Y(value);
            }
            else if (headerLimit == -1 || headers.Count < headerLimit)
            {
                headers.Nr(new rdj(name, value));
            }
            if (owner != null)
            {
                owner.FireHeader(name, value);
            }
        }

        public void M(string group, long first, long last, bool canPost)
        {
            // At the limit, new groups are no longer stored but are still reported to the owner.
            if (groupInfoLimit == -1 || groups.Count < groupInfoLimit)
            {
                rdl item = new rdl(group, first, last, canPost);
                groups.Nr(item);
            }
            if (owner != null)
            {
                owner.FireGroupList(group, first, last, canPost);
            }
        }

        public void J(long articleNumber, string articleSubject, string articleFrom, string date, string messageId, string articleReferences, long articleSize, long articleLines, string otherInfo)
        {
            // Same capping rule as groups, using articleInfoLimit.
            if (articleInfoLimit == -1 || overviews.Count < articleInfoLimit)
            {
                reU item = new reU(articleNumber, articleSubject, articleFrom, date, messageId, articleReferences, articleSize, articleLines, otherInfo);
                overviews.Nr(item);
            }
            if (owner != null)
            {
                owner.FireGroupOverview(articleNumber, articleSubject, articleFrom, date, messageId, articleReferences, articleSize, articleLines, otherInfo);
            }
        }

        public void E(long articleNumber, string header)
        {
            // Search results are not stored in any collection; they reach only the owner's event.
            if (owner != null)
            {
                owner.FireGroupSearch(articleNumber, header);
            }
        }

        /// <summary>
        /// Direction 0 carries commands sent, 1 carries server replies, and 2 carries status
        /// messages, as used by SendCommand, Connect and Disconnect.
        /// </summary>
        public override void pN(int direction, string message)
        {
            if (owner != null)
            {
                owner.FirePITrail(direction, message);
            }
        }
    }
}
