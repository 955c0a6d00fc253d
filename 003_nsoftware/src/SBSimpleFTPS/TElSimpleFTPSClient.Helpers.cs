/*
 * Holds part of an FTP-over-TLS client: public settings and events that read and write private
 * fields, plus helpers used while setting up and running transfers. ParseExtendedPassiveReply
 * reads a data-channel host and port out of the last control-channel reply, and
 * BuildPortCommandArgument formats the data socket's bound address for an active-mode command.
 * QueryServerFeatures sends FEAT and sets capability flags; ReceiveDataChannel reads one
 * data-channel chunk and checks one of those flags (FModeZSupported) before decompressing. The
 * static helpers take small context structs by ref and return their results through the struct's
 * fields.
 */
using System;
namespace SBSimpleFTPS
{
    public partial class TElSimpleFTPSClient : SBSocketClient.TElBaseSocketClient
    {
        /// <summary>
        /// Passed by ref to the static address helpers. Client supplies the last reply and the
        /// sockets, and the helpers write their results into Host and Port3.
        /// ParseExtendedPassiveReply fills both fields, while BuildPortCommandArgument writes only
        /// Host.
        /// </summary>
        internal struct PassiveContext
        {
            public TElSimpleFTPSClient Client;
            public string Host;
            public int Port3;
        }
        
        /// <summary>
        /// Inputs for TuneSecureDataIfNeeded. EstablishDataConnection is one of three conditions,
        /// checked together with the client's passive mode and data-channel encryption.
        /// </summary>
        internal struct DataChannelContext
        {
            public TElSimpleFTPSClient Client;
            public bool EstablishDataConnection;
        }

        /// <summary>
        /// Carries the file-system adapter whose two path separators IsEntryInDirectory checks when
        /// it normalises directory names.
        /// </summary>
        internal struct FileSystemContext
        {
            public SBCustomFSAdapter.TElCustomFileSystemAdapter FSAdapter;
        }
        #region public
        /// <summary>
        /// Raw bit field with no validation; SetOptionFlag sets or clears the bit with value 8 in
        /// the same field.
        /// </summary>
        public int Options
        {
            get
            {
                return FOptions;
            }
            set
            {
                FOptions = value;
            }
        }
        /// <summary>
        /// Not field-backed here: both accessors go through GetSSLOptions/SetSSLOptions, so any
        /// side effects live in those methods.
        /// </summary>
        public short SSLOptions
        {
            get
            {
                TElSimpleFTPSClient _this = this;
                return _this.GetSSLOptions();
            }
            set
            {
                TElSimpleFTPSClient _this = this;
                _this.SetSSLOptions(value);
            }
        }
        /// <summary>
        /// Stored as given; QuoteParamChar below is a separate field, so changing the mode leaves
        /// the character unchanged.
        /// </summary>
        public SBTypes.TSBParamQuoteMode QuoteParameters
        {
            get
            {
                return FParamQuoteMode;
            }
            set
            {
                FParamQuoteMode = value;
            }
        }
        public char QuoteParamChar
        {
            get
            {
                return FParamQuoteChar;
            }
            set
            {
                FParamQuoteChar = value;
            }
        }
        /// <summary>
        /// Parses FLastGotString, so it must run right after the extended-passive reply has been
        /// read and before another reply replaces it. It finds the first '(' and the first ')',
        /// trims the text between them, takes its first character as the delimiter and splits the
        /// text on it. The third field (index 2) is the host and the fourth (index 3) is the port.
        /// Despite its name, err is set to true only on success. When it stays false,
        /// EElFTPSUnacceptedReplyError is thrown.
        /// </summary>
        internal static void ParseExtendedPassiveReply(ref TElSimpleFTPSClient.PassiveContext context)
        {
            // Logs the raw reply only when a dumper exists and its level is not ddlNone, so
            // parsing behaves the same with logging off.
            if (SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone)
            {
                SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, context.Client.InternalObjectID, "FTPSClient", "SBSimpleFTPS", "TElSimpleFTPSClient", "PrepareTransfer", "LastGotString: " + context.Client.FLastGotString);
            }
            // The outputs are cleared first, so a failed parse leaves Host empty and Port3 at 0
            // when the exception is thrown.
            context.Host = "";
            context.Port3 = 0;
            // look at the output, get IP & port
            int src;
            int par;
            string tmp;
            char delimiter;
            SBStringList.TElStringTokenizer tok;
            SBStringList.TElStringList toks;
            object obj;
            bool err;
            err = false;
            // Only the first '(' and the first ')' are used, and the '(' must come before the ')';
            // a reply with the brackets reversed or missing goes straight to the error.
            src = SBStrUtils.__Global.StringIndexOf(context.Client.FLastGotString, '(');
            par = SBStrUtils.__Global.StringIndexOf(context.Client.FLastGotString, ')');
            if ((src >= 0) && (par >= 0) && (src < par))
            {
                // The brackets are excluded: StringSubstring starts one past '(' and takes par -
                // src - 1 characters.
                tmp = SBStrUtils.__Global.StringTrim(SBStrUtils.__Global.StringSubstring(context.Client.FLastGotString, src + 1, par - src - 1));
    //      LastGotString:
    //      229 Entering Extended Passive Mode (|||17060|).
                if ((tmp != null ? tmp.Length : 0) > 1)
                {
                    // get delimiter
                    delimiter = tmp[0];
                    tok = new SBStringList.TElStringTokenizer();
                    try
                    {
                        // The delimiter comes from the reply itself, not a fixed '|', so any first
                        // character is accepted as the separator.
                        tok.Delimiters = ((char)delimiter).ToString();
                        tok.SourceString = tmp;
                        // Empty tokens must be kept because field positions carry meaning. For
                        // "|||17060|" the tokens are "", "", "", "17060", …, so toks[2] is the
                        // empty address field and toks[3] is 17060. If empty tokens were dropped,
                        // the port would move to index 0.
                        tok.ReturnEmptyTokens = true;
                        toks = new SBStringList.TElStringList();
                        try
                        {
                            tok.GetAll(toks);
                            // Fewer than four tokens leaves err false, so the method throws after
                            // the finally blocks release the lists.
                            if (toks.Count >= 4)
                            {
                                // A non-empty address field is used exactly as sent.
                                if (!string.IsNullOrEmpty(toks[2]))
                                {
                                    context.Host = toks[2];
                                }
                                else
                                {
                                    // An empty address field, as in the example above, means the
                                    // data connection goes to the same address as the control
                                    // socket's peer.
                                    context.Host = context.Client.FSocket.RemoteIPAddress;
                                }
                                // The port text is converted without a range check here; Port3
                                // gets whatever StrToInt yields for toks[3].
                                context.Port3 = SBStrUtils.__Global.StrToInt(toks[3]);
                                err = true;
                            }
                        }
                        finally
                        {
                            // FreeAndNil takes a ref object, so the list passes through obj and is
                            // cast back, leaving toks null after release.
                            obj = toks;
                            SBUtils.__Global.FreeAndNil(ref obj);
                            toks = (SBStringList.TElStringList)obj;
                        }
                    }
                    finally
                    {
                        obj = tok;
                        SBUtils.__Global.FreeAndNil(ref obj);
                        tok = (SBStringList.TElStringTokenizer)obj;
                    }
                }
                // tmp is released only inside the bracket branch, which is the only place it is
                // assigned.
                SBUtils.__Global.ReleaseString(ref tmp);
            }
            // Reached on every failure path: missing or reversed brackets, text of one character
            // or less, or fewer than four tokens.
            if (!err)
            {
                throw new EElFTPSUnacceptedReplyError("Invalid extended passive address");
            }
        }
        /// <summary>
        /// Formats the data socket's bound address and port into context.Host for the active-mode
        /// command and leaves Port3 untouched. Over IPv6 it builds the delimited form
        /// "|2|address|port|". Over IPv4 it replaces the dots with commas and appends the port as
        /// its high and low bytes.
        /// </summary>
        internal static void BuildPortCommandArgument(ref TElSimpleFTPSClient.PassiveContext context)
        {
            int port;
            if (context.Client.UsingIPv6)
            {
                context.Host = "|2|" + context.Client.FDataSocket.BoundAddress + "|" + SBStrUtils.__Global.IntToStr(context.Client.FDataSocket.BoundPort) + "|";
            }
            else
            {
                port = context.Client.FDataSocket.BoundPort;
                context.Host = context.Client.FDataSocket.BoundAddress.Replace('.', ',') + "," + 
                    SBStrUtils.__Global.IntToStr(port >> 8) + "," + SBStrUtils.__Global.IntToStr(port & 0xff);
            }
        }
        /// <summary>
        /// Returns the index of the first adjacent pair Search1, Search2 within the first Len
        /// bytes, or -1. The loop stops at Len - 2 so that Data[i + 1] stays within Len. With Len 0
        /// or 1 the loop never runs and the result is -1. Example: bytes 41 0D 0A, Len 3, searching
        /// 0D then 0A gives 1.
        /// </summary>
        internal int FindByteSequence(byte[] Data, int Len, byte Search1, byte Search2)
        {
            int i;
            int result = -1;
            for (i = 0; i < (int)(Len - 1); i++)
            {
                if ((Data[i] == Search1) && (Data[i + 1] == Search2))
                {
                    result = i;
                    break;
                }
            }
            return result;
        }
        /// <summary>
        /// Copies only the first Len bytes, so a larger receive buffer's unused tail is never
        /// decoded. It then converts them with ConvertFromRemoteEncoding and releases the temporary
        /// copy before returning the string.
        /// </summary>
        internal string DecodeRemoteData(byte[] Data, int Len)
        {
            TElSimpleFTPSClient _this = this;
            byte[] buf;
            string result;
            buf = SBBufferUtils.__Global.CloneArray(Data, 0, Len);
            result = _this.ConvertFromRemoteEncoding(buf);
            SBUtils.__Global.ReleaseArray(ref buf);
            return result;
        }
        /// <summary>
        /// Takes the first Len bytes from offset 0 through CloneArray without any charset
        /// conversion, unlike DecodeRemoteData.
        /// </summary>
        internal byte[] CloneReceivedBytes(byte[] Data, int Len)
        {
            byte[] result;
            result = SBBufferUtils.__Global.CloneArray(Data, 0, Len);
            return result;
        }
        public bool UseProxySettingsForDataChannel
        {
            get
            {
                return FUseProxySettingsForDataChannel;
            }
            set
            {
                FUseProxySettingsForDataChannel = value;
            }
        }
        public bool PreserveExistingFileTimes
        {
            get
            {
                return FPreserveExistingFileTimes;
            }
            set
            {
                FPreserveExistingFileTimes = value;
            }
        }
        public bool CopyEmptyDirs
        {
            get
            {
                return FCopyEmptyDirs;
            }
            set
            {
                FCopyEmptyDirs = value;
            }
        }
        public bool DeleteFailedDownloads
        {
            get
            {
                return FDeleteFailedDownloads;
            }
            set
            {
                FDeleteFailedDownloads = value;
            }
        }
        /// <summary>
        /// The getter returns FRemoteCharset directly, but the setter goes through
        /// SetRemoteCharset, so that method decides what is stored.
        /// </summary>
        public string RemoteCharset
        {
            get
            {
                return FRemoteCharset;
            }
            set
            {
                TElSimpleFTPSClient _this;
                _this = this;
                _this.SetRemoteCharset(value);
            }
        }
        /// <summary>
        /// Read-only; the object comes from GetRemoteSigningParams on each read.
        /// </summary>
        public SBPublicKeyCrypto.TElRemoteSigningParams RemoteSigningParams
        {
            get
            {
                TElSimpleFTPSClient _this = this;
                return _this.GetRemoteSigningParams();
            }
        }
        public SBTypes.TSBOperationErrorHandling OperationErrorHandling
        {
            get
            {
                return FOperationErrorHandling;
            }
            set
            {
                FOperationErrorHandling = value;
            }
        }
        
        /// <summary>
        /// Touches only the bit with value 8 and keeps the other bits. Example: Options 3 with true
        /// becomes 11; 11 with false becomes 3 again.
        /// </summary>
        internal void SetOptionFlag(bool value)
        {
            if (value)
            {
                FOptions |= 8;
            }
            else
            {
                FOptions &= ~8;
            }
        }
        /// <summary>
        /// Delegates both ways to GetUseExtendedMasterSecret/SetUseExtendedMasterSecret, with no
        /// field here.
        /// </summary>
        public bool UseExtendedMasterSecret
        {
            get
            {
                TElSimpleFTPSClient _this = this;
                return _this.GetUseExtendedMasterSecret();
            }
            set
            {
                TElSimpleFTPSClient _this = this;
                _this.SetUseExtendedMasterSecret(value);
            }
        }
        /// <summary>
        /// Calls TuneSecureData only when all three hold: passive mode, a data connection being set
        /// up, and data-channel encryption enabled. In every other combination it does nothing.
        /// </summary>
        internal static void TuneSecureDataIfNeeded(ref TElSimpleFTPSClient.DataChannelContext context)
        {
            if ((context.Client.PassiveMode) && (context.EstablishDataConnection) && (context.Client.FEncryptDataChannel))
            {
                context.Client.TuneSecureData();
            }
        }
        /// <summary>
        /// Sends FEAT and sets capability flags from the listed features. It only ever sets flags
        /// to true and never clears them, so values set earlier stay. An unaccepted reply is logged
        /// and the method returns with no flag changed; other exceptions from SendCmd propagate.
        /// </summary>
        internal void QueryServerFeatures()
        {
            TElSimpleFTPSClient _this = this;
            int res;
            SBStringList.TElStringList features;
            int i;
            string iter;
            try
            {
            res = _this.SendCmd("FEAT", __Global.FeatAccCodes);
            }
            catch (EElFTPSUnacceptedReplyError ex)
            {
            if (SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone)
            {
                SBDumper.__Global.Dumper().WriteException(SBDumper.TSBDumperDetailLevel.ddlDebug, _this.InternalObjectID, "FTPSClient", "SBSimpleFTPS", "TElSimpleFTPSClient", "GetFeatures", ex);
            }
            return;
            }
            // Both the numeric result and the full reply text are logged, which helps when a
            // server's feature list is not recognised.
            if (SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone)
            {
                SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, _this.InternalObjectID, "FTPSClient", "SBSimpleFTPS", "TElSimpleFTPSClient", "GetFeatures", "FEAT res: " + SBStrUtils.__Global.IntToStr(res));
                SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, _this.InternalObjectID, "FTPSClient", "SBSimpleFTPS", "TElSimpleFTPSClient", "GetFeatures", "FEAT string: " + FLastGotString);
            }
            // Only replies 211 and 221 are parsed; any other accepted code leaves the flags as
            // they were.
            if ((res == 211) || (res == 221))
            {
                features = new SBStringList.TElStringList();
                try
                {
                    // Splits the multi-line reply into lines. The first line (the opening status
                    // line) and the last line (the closing status line) are skipped by starting at
                    // 1 and stopping at Count - 2.
                    features.Text = FLastGotString;
                    int last, end;
                    // Example: lines "211-Features:", " MDTM", " SIZE", "211 End" give Count 4 and
                    // last 2, so i runs over 1 and 2. With fewer than three lines, i <= last fails
                    // and no line is examined.
                    last = features.Count - 2;
                    i = 1;
                    if (i <= last)
                    {
                        end = last + 1;
                        do
                        {
                            // Lines are trimmed first because feature lines are indented; every
                            // comparison below ignores case.
                            iter = SBStrUtils.__Global.StringTrim(features[i]);
                            // MLST matches either alone or followed by a space and its fact list.
                            // MDTM, MFMT, SIZE, HOST, REST and UTF8 must match exactly, while
                            // XCRC, XMD5, XSHA1 and MODE Z only need to start the line.
                            if (SBStrUtils.__Global.StringEquals(iter, "MLST", true) || SBStrUtils.__Global.StringStartsWith(iter, "MLST ", true))
                            {
                                FExtMLSTSupported = true;
                            }
                            else if (SBStrUtils.__Global.StringEquals(iter, "MDTM", true))
                            {
                                FExtMDTMSupported = true;
                            }
                            else if (SBStrUtils.__Global.StringEquals(iter, "MFMT", true))
                            {
                                FExtMFMTSupported = true;
                            }
                            else if (SBStrUtils.__Global.StringStartsWith(iter, "XCRC", true))
                            {
                                FExtXCRCSupported = true;
                            }
                            else if (SBStrUtils.__Global.StringStartsWith(iter, "XMD5", true))
                            {
                                FExtXMD5Supported = true;
                            }
                            else if (SBStrUtils.__Global.StringStartsWith(iter, "XSHA1", true))
                            {
                                FExtXSHA1Supported = true;
                            }
                            else if (SBStrUtils.__Global.StringEquals(iter, "SIZE", true))
                            {
                                FExtSIZESupported = true;
                            }
                            else if (SBStrUtils.__Global.StringStartsWith(iter, "MODE Z", true))
                            {
                                // This flag is one of the two conditions ReceiveDataChannel checks
                                // before decompressing received data.
                                FModeZSupported = true;
                            }
                            else if (SBStrUtils.__Global.StringEquals(iter, "HOST", true))
                            {
                                FExtHOSTSupported = true;
                            }
                            else if (SBStrUtils.__Global.StringEquals(iter, "REST", true))
                            {
                                FExtRESTSupported = true;
                            }
                            else if (SBStrUtils.__Global.StringEquals(iter, "UTF8", true))
                            {
                                FExtOPTSUTF8Supported = true;
                            }
                            SBUtils.__Global.ReleaseString(ref iter);
                            i++;
                        }
                        while (!(i == end));
                    }
                }
                finally
                {
                    // The list is freed in finally, so it is released even if a comparison throws.
                    object obj = features;
                    SBUtils.__Global.FreeAndNil(ref obj);
                    features = (SBStringList.TElStringList)obj;
                }
            }
        }
        /// <summary>
        /// Returns false when the server's reply code is not in AccCodes, and true when it is.
        /// Catch clauses are tried in order, so an unaccepted reply is handled by the first clause
        /// before the general library-error clause. Library errors are rethrown as EElFTPSError
        /// keeping their ErrorCode. For any other exception, the original is rethrown when
        /// DefaultExceptionHandler returns true; otherwise it is wrapped with code -1.
        /// </summary>
        internal bool TrySendCommand(string Cmd, short[] AccCodes)
        {
            TElSimpleFTPSClient _this = this;
            bool result;
            try
            {
            _this.SendCmd(Cmd, AccCodes);
            }
            catch (EElFTPSUnacceptedReplyError ex)
            {
            // The log entry is tagged "Login" whatever Cmd was sent.
            if (SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone)
            {
                SBDumper.__Global.Dumper().WriteException(SBDumper.TSBDumperDetailLevel.ddlDebug, _this.InternalObjectID, "FTPSClient", "SBSimpleFTPS", "TElSimpleFTPSClient", "Login", ex);
            }
            result = false;
            return result;
            }
            catch (SBBaseClasses.ESecureBlackboxError ex)
            {
            throw new EElFTPSError(ex.ErrorCode, "Error occured while enabling SSL/TLS on command channel");
            }
            catch (System.Exception e)
            {
            if (SBBaseClasses.__Global.DefaultExceptionHandler(e, _this.InternalObjectID))
            {
                throw;
            }
            throw new EElFTPSError(-1, "Error occured while enabling SSL/TLS on command channel");
            }
            return true;
        }
        /// <summary>
        /// Reads one chunk of at most Max bytes from the data channel into Data. It returns false
        /// when nothing was read and true otherwise. With compression mode active, the returned
        /// Data holds the decompressed bytes, so its length can exceed Max or be zero while the
        /// method still returns true.
        /// </summary>
        internal bool ReceiveDataChannel(int Max, ref byte[] Data)
        {
            TElSimpleFTPSClient _this = this;
            int res;
            int recvd;
            int len;
            res = 0;
            // Shrinking to zero before growing to Max means the receive buffer starts from an
            // empty array rather than a resized one holding earlier bytes.
            SBUtils.__Global.SetLength(ref Data, 0);
            SBUtils.__Global.SetLength(ref Data, Max);
            // ReceiveEnc reports two things: its return value is an error code, and res receives
            // the number of bytes read.
            recvd = _this.ReceiveEnc(false, ref Data, false, ref res);
            if (recvd != 0)
            {
                throw new EElFTPSError(recvd, "Data channel transfer error %d", recvd);
            }
            // Zero bytes read is reported as false without touching the compression state.
            if (res == 0)
            {
                return false;
            }
            // Decompression requires both the client's compression setting and the server's MODE Z
            // advertisement from QueryServerFeatures.
            if (FModeZ && FModeZSupported)
            {
                // The receive context must have been initialised before the first compressed
                // chunk; otherwise this throws before any decompression.
                if (!FZReceiveContextInitialized)
                {
                    throw new EElFTPSError("Uninitialized ZLib context");
                }
                // ZlibOutputFunc gathers output into FZlibSpool, so the spool is emptied first to
                // hold only this chunk's output. Example: 1000 compressed bytes that inflate to
                // 4000 leave Data 4000 bytes long.
                SBUtils.__Global.SetLength(ref FZlibSpool, 0);
                SBZlib.__Global.DecompressEx(ref FZReceiveContext, Data, (uint)(res), new SBZlib.TSBZLibOutputFunc(ZlibOutputFunc), null);
                len = FZlibSpool != null ? FZlibSpool.Length : 0;
                SBUtils.__Global.SetLength(ref Data, len);
                SBBufferUtils.__Global.SBMove(FZlibSpool, 0, Data, 0, Data != null ? Data.Length : 0);
            }
            else
            {
                // Uncompressed case: trims the Max-sized buffer down to the res bytes actually
                // read.
                SBUtils.__Global.SetLength(ref Data, res);
            }
            return true;
        }
        /// <summary>
        /// Adds PathSeparator to a directory entry's name when it ends with neither separator, then
        /// returns true only if DirName occurs at position 0 of that name. Example: directory entry
        /// /pub/docs becomes /pub/docs/ and so matches DirName /pub/docs/.
        /// </summary>
        internal static bool IsEntryInDirectory(ref TElSimpleFTPSClient.FileSystemContext context, SBCustomFSAdapter.TElVFSEntryInformation Entry, string DirName)
        {
            string _EntryName;
            bool result;
            _EntryName = Entry.FullName;
            if ((Entry.FileType == SBCustomFSAdapter.TSBFileType.sftDirectory) && !SBStrUtils.__Global.StringEndsWith(Entry.FullName, new string(context.FSAdapter.PathSeparator, 1)) &&
                !SBStrUtils.__Global.StringEndsWith(Entry.FullName, new string(context.FSAdapter.PathSeparator2, 1)))
            {
            _EntryName = _EntryName + new string(context.FSAdapter.PathSeparator, 1);
            }
            result = SBStrUtils.__Global.StringIndexOf(_EntryName, DirName) == 0;
            return result;
        }
        /// <summary>
        /// Same position-0 test as IsEntryInDirectory, but on a name passed in directly and without
        /// adding a separator.
        /// </summary>
        internal static bool MatchesDirectoryPrefix(ref TElSimpleFTPSClient.FileSystemContext context, string EntryName, string DirName)
        {
            bool result;
            result = SBStrUtils.__Global.StringIndexOf(EntryName, DirName) == 0;
            return result;
        }
        /// <summary>
        /// Read-only view of FEvtOriginatesFromDataChannel; no setter is exposed.
        /// </summary>
        public bool EvtOriginatesFromDataChannel
        {
            get
            {
                return FEvtOriginatesFromDataChannel;
            }
        }
        /// <summary>
        /// Each event below keeps its handlers in its own private delegate field; add combines and
        /// remove uses Delegate.Remove. A handler added twice is called twice, and one remove takes
        /// out one instance.
        /// </summary>
        public event TSBFTPSTextDataEvent OnTextDataLine
        {
            add
            {
                FOnTextDataLine = (TSBFTPSTextDataEvent)(Delegate.Combine(FOnTextDataLine, value));
            }
            remove
            {
                FOnTextDataLine = (TSBFTPSTextDataEvent)(Delegate.Remove(FOnTextDataLine, value));
            }
        }
        /// <summary>
        /// The string form has its own field, separate from OnTextDataLine, so subscribing to one
        /// does not subscribe to the other.
        /// </summary>
        public event TSBFTPSTextDataAsStringEvent OnTextDataLineAsString
        {
            add
            {
                FOnTextDataLineAsString = (TSBFTPSTextDataAsStringEvent)(Delegate.Combine(FOnTextDataLineAsString, value));
            }
            remove
            {
                FOnTextDataLineAsString = (TSBFTPSTextDataAsStringEvent)(Delegate.Remove(FOnTextDataLineAsString, value));
            }
        }
        public event TSBFTPSBinaryDataEvent OnBinaryData
        {
            add
            {
                FOnBinaryData = (TSBFTPSBinaryDataEvent)(Delegate.Combine(FOnBinaryData, value));
            }
            remove
            {
                FOnBinaryData = (TSBFTPSBinaryDataEvent)(Delegate.Remove(FOnBinaryData, value));
            }
        }
        public event SBX509.TSBCertificateValidateEvent OnCertificateValidate
        {
            add
            {
                FOnCertificateValidate = (SBX509.TSBCertificateValidateEvent)(Delegate.Combine(FOnCertificateValidate, value));
            }
            remove
            {
                FOnCertificateValidate = (SBX509.TSBCertificateValidateEvent)(Delegate.Remove(FOnCertificateValidate, value));
            }
        }
        public event SBSSLClient.TSBCertificateNeededExEvent OnCertificateNeededEx
        {
            add
            {
                FOnCertificateNeededEx = (SBSSLClient.TSBCertificateNeededExEvent)(Delegate.Combine(FOnCertificateNeededEx, value));
            }
            remove
            {
                FOnCertificateNeededEx = (SBSSLClient.TSBCertificateNeededExEvent)(Delegate.Remove(FOnCertificateNeededEx, value));
            }
        }
        /// <summary>
        /// Unlike the other events, this one stores nothing here: it forwards to
        /// AddOnCiphersNegotiated/RemoveOnCiphersNegotiated, which manage the handlers.
        /// </summary>
        public event SBSSLCommon.TSBCiphersNegotiatedEvent OnCiphersNegotiated
        {
            add
            {
                TElSimpleFTPSClient _this;
                _this = this;
                _this.AddOnCiphersNegotiated(value);
            }
            remove
            {
                TElSimpleFTPSClient _this;
                _this = this;
                _this.RemoveOnCiphersNegotiated(value);
            }
        }
        public event SBUtils.TSBErrorEvent OnSSLError
        {
            add
            {
                FOnSSLError = (SBUtils.TSBErrorEvent)(Delegate.Combine(FOnSSLError, value));
            }
            remove
            {
                FOnSSLError = (SBUtils.TSBErrorEvent)(Delegate.Remove(FOnSSLError, value));
            }
        }
        public event SBSSLClient.TSBCertificateStatusEvent OnCertificateStatus
        {
            add
            {
                FOnCertificateStatus = (SBSSLClient.TSBCertificateStatusEvent)(Delegate.Combine(FOnCertificateStatus, value));
            }
            remove
            {
                FOnCertificateStatus = (SBSSLClient.TSBCertificateStatusEvent)(Delegate.Remove(FOnCertificateStatus, value));
            }
        }
        public event SBSSLCommon.TSBExtensionsReceivedEvent OnExtensionsReceived
        {
            add
            {
                FOnExtensionsReceived = (SBSSLCommon.TSBExtensionsReceivedEvent)(Delegate.Combine(FOnExtensionsReceived, value));
            }
            remove
            {
                FOnExtensionsReceived = (SBSSLCommon.TSBExtensionsReceivedEvent)(Delegate.Remove(FOnExtensionsReceived, value));
            }
        }
        public event SBSSLCommon.TSBExtensionsPreparedEvent OnExtensionsPrepared
        {
            add
            {
                FOnExtensionsPrepared = (SBSSLCommon.TSBExtensionsPreparedEvent)(Delegate.Combine(FOnExtensionsPrepared, value));
            }
            remove
            {
                FOnExtensionsPrepared = (SBSSLCommon.TSBExtensionsPreparedEvent)(Delegate.Remove(FOnExtensionsPrepared, value));
            }
        }
        public event SBSSLClient.TSBClientKeyNeededEvent OnKeyNeeded
        {
            add
            {
                FOnKeyNeeded = (SBSSLClient.TSBClientKeyNeededEvent)(Delegate.Combine(FOnKeyNeeded, value));
            }
            remove
            {
                FOnKeyNeeded = (SBSSLClient.TSBClientKeyNeededEvent)(Delegate.Remove(FOnKeyNeeded, value));
            }
        }
        public event TSBFTPSRenegotiationRequestEvent OnRenegotiationRequest
        {
            add
            {
                FOnRenegotiationRequest = (TSBFTPSRenegotiationRequestEvent)(Delegate.Combine(FOnRenegotiationRequest, value));
            }
            remove
            {
                FOnRenegotiationRequest = (TSBFTPSRenegotiationRequestEvent)(Delegate.Remove(FOnRenegotiationRequest, value));
            }
        }
        public event TSBFTPSRemoteSignEvent OnRemoteSign
        {
            add
            {
                FOnRemoteSign = (TSBFTPSRemoteSignEvent)(Delegate.Combine(FOnRemoteSign, value));
            }
            remove
            {
                FOnRemoteSign = (TSBFTPSRemoteSignEvent)(Delegate.Remove(FOnRemoteSign, value));
            }
        }
        public event SBSSLClient.TSBSSLCertValidatorPreparedEvent OnCertValidatorPrepared
        {
            add
            {
                FOnCertValidatorPrepared = (SBSSLClient.TSBSSLCertValidatorPreparedEvent)(Delegate.Combine(FOnCertValidatorPrepared, value));
            }
            remove
            {
                FOnCertValidatorPrepared = (SBSSLClient.TSBSSLCertValidatorPreparedEvent)(Delegate.Remove(FOnCertValidatorPrepared, value));
            }
        }
        public event SBSSLClient.TSBSSLCertValidatorFinishedEvent OnCertValidatorFinished
        {
            add
            {
                FOnCertValidatorFinished = (SBSSLClient.TSBSSLCertValidatorFinishedEvent)(Delegate.Combine(FOnCertValidatorFinished, value));
            }
            remove
            {
                FOnCertValidatorFinished = (SBSSLClient.TSBSSLCertValidatorFinishedEvent)(Delegate.Remove(FOnCertValidatorFinished, value));
            }
        }
        public event SBTypes.TSBProgressEvent OnProgress
        {
            add
            {
                FOnProgress = (SBTypes.TSBProgressEvent)(Delegate.Combine(FOnProgress, value));
            }
            remove
            {
                FOnProgress = (SBTypes.TSBProgressEvent)(Delegate.Remove(FOnProgress, value));
            }
        }
        /// <summary>
        /// The control-channel events come as byte-form and string-form pairs
        /// (OnControlSend/OnControlSendAsString, OnControlReceive/OnControlReceiveAsString), each
        /// with its own field.
        /// </summary>
        public event TSBFTPSTextDataEvent OnControlSend
        {
            add
            {
                FOnControlSend = (TSBFTPSTextDataEvent)(Delegate.Combine(FOnControlSend, value));
            }
            remove
            {
                FOnControlSend = (TSBFTPSTextDataEvent)(Delegate.Remove(FOnControlSend, value));
            }
        }
        public event TSBFTPSTextDataEvent OnControlReceive
        {
            add
            {
                FOnControlReceive = (TSBFTPSTextDataEvent)(Delegate.Combine(FOnControlReceive, value));
            }
            remove
            {
                FOnControlReceive = (TSBFTPSTextDataEvent)(Delegate.Remove(FOnControlReceive, value));
            }
        }
        public event TSBFTPSTextDataAsStringEvent OnControlSendAsString
        {
            add
            {
                FOnControlSendAsString = (TSBFTPSTextDataAsStringEvent)(Delegate.Combine(FOnControlSendAsString, value));
            }
            remove
            {
                FOnControlSendAsString = (TSBFTPSTextDataAsStringEvent)(Delegate.Remove(FOnControlSendAsString, value));
            }
        }
        public event TSBFTPSTextDataAsStringEvent OnControlReceiveAsString
        {
            add
            {
                FOnControlReceiveAsString = (TSBFTPSTextDataAsStringEvent)(Delegate.Combine(FOnControlReceiveAsString, value));
            }
            remove
            {
                FOnControlReceiveAsString = (TSBFTPSTextDataAsStringEvent)(Delegate.Remove(FOnControlReceiveAsString, value));
            }
        }
        /// <summary>
        /// The three inner-client events share TSBFTPSInnerClientEvent but keep separate fields, so
        /// a handler must be added to each event it should hear.
        /// </summary>
        public event TSBFTPSInnerClientEvent OnInnerClientCreated
        {
            add
            {
                FOnInnerClientCreated = (TSBFTPSInnerClientEvent)(Delegate.Combine(FOnInnerClientCreated, value));
            }
            remove
            {
                FOnInnerClientCreated = (TSBFTPSInnerClientEvent)(Delegate.Remove(FOnInnerClientCreated, value));
            }
        }
        public event TSBFTPSInnerClientEvent OnInnerClientLoggedIn
        {
            add
            {
                FOnInnerClientLoggedIn = (TSBFTPSInnerClientEvent)(Delegate.Combine(FOnInnerClientLoggedIn, value));
            }
            remove
            {
                FOnInnerClientLoggedIn = (TSBFTPSInnerClientEvent)(Delegate.Remove(FOnInnerClientLoggedIn, value));
            }
        }
        public event TSBFTPSInnerClientEvent OnInnerClientDestroyed
        {
            add
            {
                FOnInnerClientDestroyed = (TSBFTPSInnerClientEvent)(Delegate.Combine(FOnInnerClientDestroyed, value));
            }
            remove
            {
                FOnInnerClientDestroyed = (TSBFTPSInnerClientEvent)(Delegate.Remove(FOnInnerClientDestroyed, value));
            }
        }
        public event TSBFTPFileOperationEvent OnFileOperation
        {
            add
            {
                FOnFileOperation = (TSBFTPFileOperationEvent)(Delegate.Combine(FOnFileOperation, value));
            }
            remove
            {
                FOnFileOperation = (TSBFTPFileOperationEvent)(Delegate.Remove(FOnFileOperation, value));
            }
        }
        public event TSBFTPFileOperationResultEvent OnFileOperationResult
        {
            add
            {
                FOnFileOperationResult = (TSBFTPFileOperationResultEvent)(Delegate.Combine(FOnFileOperationResult, value));
            }
            remove
            {
                FOnFileOperationResult = (TSBFTPFileOperationResultEvent)(Delegate.Remove(FOnFileOperationResult, value));
            }
        }
        public event TSBFTPSFileNameChangeNeededEvent OnFileNameChangeNeeded
        {
            add
            {
                FOnFileNameChangeNeeded = (TSBFTPSFileNameChangeNeededEvent)(Delegate.Combine(FOnFileNameChangeNeeded, value));
            }
            remove
            {
                FOnFileNameChangeNeeded = (TSBFTPSFileNameChangeNeededEvent)(Delegate.Remove(FOnFileNameChangeNeeded, value));
            }
        }
        public event TSBFTPSDataChannelSetupEvent OnDataChannelSetup
        {
            add
            {
                FOnDataChannelSetup = (TSBFTPSDataChannelSetupEvent)(Delegate.Combine(FOnDataChannelSetup, value));
            }
            remove
            {
                FOnDataChannelSetup = (TSBFTPSDataChannelSetupEvent)(Delegate.Remove(FOnDataChannelSetup, value));
            }
        }
        public event TSBFTPSBeforeParseFileListEntry OnBeforeParseFileListEntry
        {
            add
            {
                FOnBeforeParseFileListEntry = (TSBFTPSBeforeParseFileListEntry)(Delegate.Combine(FOnBeforeParseFileListEntry, value));
            }
            remove
            {
                FOnBeforeParseFileListEntry = (TSBFTPSBeforeParseFileListEntry)(Delegate.Remove(FOnBeforeParseFileListEntry, value));
            }
        }
        public event TSBFTPSAfterParseFileListEntry OnAfterParseFileListEntry
        {
            add
            {
                FOnAfterParseFileListEntry = (TSBFTPSAfterParseFileListEntry)(Delegate.Combine(FOnAfterParseFileListEntry, value));
            }
            remove
            {
                FOnAfterParseFileListEntry = (TSBFTPSAfterParseFileListEntry)(Delegate.Remove(FOnAfterParseFileListEntry, value));
            }
        }
        public event SBSSLCommon.TSBTLSPrepareEvent OnTLSPrepare
        {
            add
            {
                FOnTLSPrepare = (SBSSLCommon.TSBTLSPrepareEvent)(Delegate.Combine(FOnTLSPrepare, value));
            }
            remove
            {
                FOnTLSPrepare = (SBSSLCommon.TSBTLSPrepareEvent)(Delegate.Remove(FOnTLSPrepare, value));
            }
        }
        public event SBSSLCommon.TSBTLSEstablishedEvent OnTLSEstablished
        {
            add
            {
                FOnTLSEstablished = (SBSSLCommon.TSBTLSEstablishedEvent)(Delegate.Combine(FOnTLSEstablished, value));
            }
            remove
            {
                FOnTLSEstablished = (SBSSLCommon.TSBTLSEstablishedEvent)(Delegate.Remove(FOnTLSEstablished, value));
            }
        }
        public event SBSSLCommon.TSBTLSShutdownEvent OnTLSShutdown
        {
            add
            {
                FOnTLSShutdown = (SBSSLCommon.TSBTLSShutdownEvent)(Delegate.Combine(FOnTLSShutdown, value));
            }
            remove
            {
                FOnTLSShutdown = (SBSSLCommon.TSBTLSShutdownEvent)(Delegate.Remove(FOnTLSShutdown, value));
            }
        }
        /// <summary>
        /// The getter returns FAddress directly, while the setter goes through SetAddress, which
        /// decides what is stored.
        /// </summary>
        public override string Address
        {
            get
            {
                return FAddress;
            }
            set
            {
                TElSimpleFTPSClient _this;
                _this = this;
                _this.SetAddress(value);
            }
        }
        /// <summary>
        /// The setter goes through SetPortValue; the getter returns FPort as stored.
        /// </summary>
        public override int Port
        {
            get
            {
                return FPort;
            }
            set
            {
                TElSimpleFTPSClient _this;
                _this = this;
                _this.SetPortValue(value);
            }
        }
        #endregion
    }
}
