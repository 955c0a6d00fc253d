/*
 * Runs a line-based command and response session over a ProxyTunnel connection and moves data
 * between streams, files and that connection. Outgoing commands are built as text, encoded and
 * passed down through WriteSegmentAsync, which writes either to a target stream or to the
 * connection through SendSegmentAsync. Incoming bytes arrive through SendPayloadAsync, gather in
 * ReceiveBuffer, and are split at the GetOutboundData terminator by TryReadResponse into
 * ResponseText, which ReadResponseAsync waits on by looping StartAsync. Received data is written
 * to LocalStream or to the file opened by OpenOutputFileAsync at RemotePath, and outgoing data is
 * pumped in chunks from SourceStream or from a file path. Setting a non-empty RemotePath clears
 * LocalStream, and setting a non-empty LocalPath clears SourceStream.
 */
using System;
using System.Globalization;
using Common;

namespace TlsHandshake {
   internal class TransferSession : ProxyTunnel {
      protected internal const int StatusIdle = 0;
      protected internal const int StatusActive = 1;

      protected internal static byte[] SpaceBytes = StringUtil.EncodeLabel(" ");
      protected internal static byte[] DashBytes = StringUtil.EncodeLabel("-");

      /// <summary>
      /// Last complete response line; set to null before each wait, and ReadResponseAsync loops
      /// until it is non-null again.
      /// </summary>
      protected internal string ResponseText;
      protected internal StreamAdapter SourceStream;
      /// <summary>
      /// Chosen by OpenOutputFileAsync when opening fails: 0 rethrows, 1 reports through
      /// ReportErrorAsync and returns, and any other value continues without an open file.
      /// </summary>
      protected internal int ErrorAction;
      protected internal StreamAdapter LocalStream;
      /// <summary>
      /// Writer opened by OpenOutputFileAsync and used only when LocalStream is null; CloseOutputs
      /// closes it and sets it back to null.
      /// </summary>
      private FileWriter outputFile;
      protected internal int Timeout2;
      /// <summary>
      /// Running byte total passed to WriteAtPositionAsync by ReceiveReplyAsync; it is never reset
      /// in this class.
      /// </summary>
      internal long WriteOffset;
      /// <summary>
      /// Compared with the remote port in UpdateIpVersionEffective to choose between the two
      /// derived SecurityMode values.
      /// </summary>
      internal int SuccessCode;

      /// <summary>
      /// A session made without a socket chains to the main constructor with a null socket.
      /// </summary>
      internal TransferSession(object owner,
                               object context)
         : this(owner, (System.Net.Sockets.Socket) null, context) { }

      /// <summary>
      /// Holds received bytes that do not yet form a complete terminated response.
      /// </summary>
      protected internal ByteBuffer ReceiveBuffer = new ByteBuffer();
      protected internal string LocalPath = "";
      protected internal string RemotePath = "";
      protected internal ProgressTracker[] Segments = new ProgressTracker[] {new ProgressTracker(), new ProgressTracker()};

      internal TransferSession(object owner,
                               System.Net.Sockets.Socket socket,
                               object context)
         : base(owner, socket, context) {
         SetTimeout8(60);
         SetSynchronizeEvents(true);
      }

      internal static string JoinRemotePath(string directory,
                                            string name) {
         return StringUtil._wiG(directory, name);
      }

      /// <summary>
      /// SecurityMode takes the GetIpVersion value, and only a zero result is replaced. For
      /// example, with SuccessCode 990 and remote port 990 the mode becomes 2; with port 21 it
      /// becomes 1.
      /// </summary>
      internal override void UpdateIpVersionEffective() {
         SecurityMode = GetIpVersion();
         if (SecurityMode == 0)
            SecurityMode = GetRemotePort() == SuccessCode ? 2 : 1;
      }

      public virtual int GetTimeout6() {
         return Timeout2;
      }

      public virtual void SetTimeout7(int value) {
         Timeout2 = value;
      }

      /// <summary>
      /// A missing response reads as an empty string, so callers never get null.
      /// </summary>
      public string GetResponseText() {
         if (ResponseText == null)
            return "";
         return ResponseText;
      }

      public virtual string GetRemotePath() {
         return RemotePath;
      }

      /// <summary>
      /// The path is normalized by _qkC first, and a non-empty result drops LocalStream. Output
      /// then reaches the file, because both write methods prefer LocalStream over outputFile
      /// whenever it is set. An empty path leaves the stream in place.
      /// </summary>
      public virtual void SetRemotePath(string path) {
         RemotePath = StringUtil._qkC(path);
         if (RemotePath.Length != 0)
            LocalStream = null;
      }

      public StreamAdapter GetLocalStream() {
         return LocalStream;
      }

      public void SetLocalStream(StreamAdapter stream) {
         LocalStream = stream;
      }

      public string GetLocalPath() {
         return LocalPath;
      }

      /// <summary>
      /// A non-empty path drops SourceStream, because GetRemainingLength and RetrieveToStreamAsync
      /// check SourceStream before LocalPath or the path argument.
      /// </summary>
      public void SetLocalPath(string path) {
         LocalPath = StringUtil._qkC(path);
         if (LocalPath.Length != 0)
            SourceStream = null;
      }

      public StreamAdapter GetSourceStream() {
         return SourceStream;
      }

      public virtual void SetSourceStream(StreamAdapter stream) {
         SourceStream = stream;
      }

      /// <summary>
      /// Has no await, so it finishes at once with the same effect as SetSourceStream.
      /// </summary>
      public virtual async System.Threading.Tasks.Task AttachSourceStreamAsync(StreamAdapter stream) {
         SourceStream = stream;
      }

      /// <summary>
      /// After the base reset, HandshakeState is forced to 1.
      /// </summary>
      internal override void ResetSession() {
         base.ResetSession();
         HandshakeState = 1;
      }

      /// <summary>
      /// Sends the raw bytes in mode 1, then blocks until one full response line has been read.
      /// </summary>
      internal async System.Threading.Tasks.Task SendBytesAsync2(byte[] data) {
         await ReceiveBufferAsync(data, 1).ConfigureAwait(false);
         await ReadResponseAsync().ConfigureAwait(false);
      }

      internal async System.Threading.Tasks.Task ChangeDirectoryAsync(string command,
                                                                      string suffix) {
         // Passes a null argument, so only the command joined with the suffix is sent.
         await SendCommandAsync(command, null, suffix).ConfigureAwait(false);
      }

      internal async System.Threading.Tasks.Task SendCommandAsync(string command,
                                                                  string argument,
                                                                  string suffix) {
         // With a null command nothing is sent and only a response is read. Otherwise an argument
         // is added after one space, so command "CWD", argument "docs" and a suffix give "CWD
         // docs" followed by that suffix.
         if (command != null) {
            if (argument != null && argument.Length > 0)
               command = command + " " + argument;
            await SendCommandLineAsync(command + suffix).ConfigureAwait(false);
         }

         await ReadResponseAsync().ConfigureAwait(false);
      }

      internal async System.Threading.Tasks.Task SendEncodedAsync(string text,
                                                                  int sendMode) {
         // Encodes with the _fiE() setting and sends in the caller's mode, not the fixed mode 1
         // used by SendStringAsync.
         await ReceiveBufferAsync(StringUtil._3hh(text, _fiE()), sendMode).ConfigureAwait(false);
      }

      internal async System.Threading.Tasks.Task SendCommandLineAsync(string line) {
         await SendStringAsync(line, null).ConfigureAwait(false);
      }

      internal async System.Threading.Tasks.Task SendStringAsync(string text,
                                                                 StreamAdapter target) {
         // Always uses mode 1, so a write to a target stream does not call ReceiveReplyAsync.
         await SendBlockAsync(StringUtil._3hh(text, _fiE()), 1, target).ConfigureAwait(false);
      }

      internal async System.Threading.Tasks.Task SendDataAsync(byte[] data) {
         await ReceiveBufferAsync(data, 1).ConfigureAwait(false);
      }

      internal override async System.Threading.Tasks.Task ReceiveBufferAsync(byte[] data,
                                                                             int sendMode) {
         // Sends the whole array to the connection, because the target is null.
         await WriteSegmentAsync(data, 0, data.Length, sendMode, null).ConfigureAwait(false);
      }

      internal async System.Threading.Tasks.Task SendBlockAsync(byte[] data,
                                                                int sendMode,
                                                                StreamAdapter target) {
         await WriteSegmentAsync(data, 0, data.Length, sendMode, target).ConfigureAwait(false);
      }

      /// <summary>
      /// Shared end point for every send path in this class.
      /// </summary>
      internal async System.Threading.Tasks.Task WriteSegmentAsync(byte[] data,
                                                                   int offset,
                                                                   int count,
                                                                   int sendMode,
                                                                   StreamAdapter target) {
         // With a target, data goes to that stream; in any mode other than 1, ReceiveReplyAsync is
         // then called with the count, which advances WriteOffset. An IOException from the stream
         // becomes MailException 304 carrying the original message.
         if (target != null) {
            try {
               await target.WriteAsync(data, offset, count).ConfigureAwait(false);
               if (sendMode != 1)
                  await ReceiveReplyAsync(count, data).ConfigureAwait(false);
            } catch (System.IO.IOException ex) {
               // Only IOException is mapped here; other exceptions from the stream or from
               // ReceiveReplyAsync pass through unchanged.
               throw new MailException(304, ex.Message);
            }
         }
         else
            await SendSegmentAsync(data, offset, count, sendMode).ConfigureAwait(false);
      }

      internal virtual async System.Threading.Tasks.Task CompleteUploadAsync() {
         // Returns at once while still connected. Otherwise the buffer is emptied before
         // reconnecting, so stale bytes cannot be read as the first new response.
         if (IsConnected3())
            return;
         await ChangeSecurityAsync(false).ConfigureAwait(false);
         ReceiveBuffer.ResetBuffer();
         await ConnectInternalAsync(true, true).ConfigureAwait(false);
      }

      internal async System.Threading.Tasks.Task ReceiveLoopAsync() {
         // StartAsync runs at least once and repeats for as long as IsConnected3 reports a
         // connection.
         await ChangeSecurityAsync(true).ConfigureAwait(false);
         do {
            await StartAsync().ConfigureAwait(false);
         } while (IsConnected3());
      }

      /// <summary>
      /// Returns the text up to and including the line break before the first blank line, or "" for
      /// null or empty input.
      /// </summary>
      protected internal static string ExtractHeaderBlock(string text) {
         if (text == null || text.Length == 0)
            return "";
         // Padding makes sure a CR LF CR LF sequence exists. Text ending in a lone CR gets
         // "\n\r\n" so that CR completes the sequence: "A\r" becomes "A\r\n\r\n", and the
         // terminator index is 1.
         string padded = text.EndsWith("\r", StringComparison.Ordinal) ? text + "\n\r\n" : text + "\r\n\r\n";
         int end = padded.IndexOf("\r\n\r\n", StringComparison.Ordinal);
         // For "A: 1\r\nB: 2" the padded text has the terminator at index 10, so _Cad gets the
         // bounds 0 and 12, which keeps the CR LF closing "B: 2".
         return StringUtil._Cad(padded, 0, end + 2);
      }

      internal byte[] BuildAuthResponse(byte[] challenge,
                                        string user,
                                        string secret) {
         Base64Armor armor = new Base64Armor(null, _pMe);
         armor._fSG(1);
         armor._QlE(false);
         armor._7Nf(challenge);
         armor._C1D(1);
         // The HMAC-MD5 key is the secret as bytes from _1wG, and the message is what the armor
         // produces after it is given the challenge.
         byte[] digest = CertificateTools.CryptoFacade.ComputeHmac("hmacmd5", StringUtil._1wG(secret), armor._8BE());
         string hex = "";
         for (int i = 0; i < digest.Length; i++) {
            // Each digest byte is masked to 0 to 255 and turned to lowercase hex. Single digits
            // get a leading zero, so a byte of 10 gives "0a" and a 16-byte digest gives 32
            // characters.
            string part = StringUtil._Rbh(digest[i] & 255).ToLower(CultureInfo.InvariantCulture);
            hex += part.Length == 1 ? "0" + part : part;
         }

         // The user name, one space and the hex digest are given to the armor, and its output is
         // returned.
         armor._qSA(StringUtil._1wG(user + " " + hex));
         armor._C1D(2);
         return armor._aPC();
      }

      /***************************************************************************
       *  local/remote
       */

      protected internal bool HasPendingData2() {
         // True when any output destination is set, either LocalStream or a non-empty RemotePath.
         return LocalStream != null || RemotePath.Length != 0;
      }

      /// <summary>
      /// Size of what remains to send: from SourceStream when set, otherwise from the LocalPath
      /// file, otherwise 0.
      /// </summary>
      protected internal long GetRemainingLength() {
         if (SourceStream != null) {
            try {
               try {
                  System.IO.Stream stream = SourceStream.baseStream;
                  // A MemoryStream that reports zero length at position zero but still has bytes
                  // available is measured by Available instead. Otherwise length minus position is
                  // used, so a 1000-byte stream at position 200 gives 800.
                  if (stream.Length == 0L && stream.Position == 0L && stream is System.IO.MemoryStream && SourceStream.Available() > 0L)
                     return SourceStream.Available();
                  return stream.Length - stream.Position;
               } catch (System.IO.IOException) { }

               // Reached only when Length or Position throws IOException; any other exception,
               // including from Available, gives 0.
               return SourceStream.Available();
            } catch (System.Exception) { return 0L; }
         }

         if (LocalPath != null && LocalPath.Length > 0) {
            LocalFile file = new LocalFile(LocalPath);
            // A LocalPath that names no existing file raises MailException 303 instead of giving a
            // size of zero.
            if (!file.Exists())
               throw new MailException(303, "Specified file does not exist.");
            return file._wvc;
         }

         return 0L;
      }

      internal virtual async System.Threading.Tasks.Task ReadResponseAsync() {
         // If a full line is already buffered it is taken without any network wait.
         _Fce();
         ResponseText = null;

         if (ReceiveBuffer.GetLength() > 0 && TryReadLine())
            return;

         await ChangeSecurityAsync(true).ConfigureAwait(false);
         await DelayAsync(0).ConfigureAwait(false);

         // Each StartAsync pass can feed SendPayloadAsync, which sets ResponseText. If the
         // connection drops first, the stored _1TB error is thrown when there is one, otherwise
         // MailException 32000.
         while (ResponseText == null) {
            if (!IsConnected3())
               throw _1TB == null ? new MailException(32000, "Connection closed.") : _1TB;
            await StartAsync().ConfigureAwait(false);
         }
      }

      /// <summary>
      /// Same start as ReadResponseAsync, but it runs StartAsync only once and does not loop, so
      /// ResponseText can still be null when it returns.
      /// </summary>
      internal virtual async System.Threading.Tasks.Task DrainResponseAsync() {
         _Fce();
         ResponseText = null;
         if (ReceiveBuffer.GetLength() > 0 && TryReadLine())
            return;

         await ChangeSecurityAsync(true).ConfigureAwait(false);
         await StartAsync().ConfigureAwait(false);
         await ChangeSecurityAsync(false).ConfigureAwait(false);
      }

      protected internal virtual string DecodeText(byte[] data,
                                                   int offset,
                                                   int count) {
         return StringUtil._eBe(data, offset, count);
      }

      /// <summary>
      /// Entry point for incoming bytes. A complete chunk with nothing buffered is decoded whole as
      /// the response, without looking for a terminator.
      /// </summary>
      public override async System.Threading.Tasks.Task SendPayloadAsync(byte[] data,
                                                                         bool complete) {
         if (complete && ReceiveBuffer.GetLength() == 0)
            ResponseText = DecodeText(data, 0, data.Length);
         else {
            // Otherwise the chunk is buffered. A complete chunk also gets the terminator appended,
            // so its last line can be found even if it arrived without one.
            ReceiveBuffer.SetOrAppend(data);
            if (complete)
               ReceiveBuffer.AppendText(StringUtil._FXI(GetOutboundData()));
            // Without a full line the method returns and waits for more data;
            // ChangeSecurityAsync(false) is reached only after ResponseText has been set.
            if (!TryReadLine())
               return;
         }

         await ChangeSecurityAsync(false).ConfigureAwait(false);
      }

      public override async System.Threading.Tasks.Task ReceiveReplyAsync(int count,
                                                                          byte[] data) {
         // Does nothing once _1TB holds an error. Otherwise WriteOffset grows by count before
         // being reported with mode 0, so two writes of 65536 bytes report 65536 and then 131072.
         if (_1TB == null) {
            WriteOffset += count;
            await WriteAtPositionAsync(0, WriteOffset, data, _NRH()).ConfigureAwait(false);
         }
      }

      /// <summary>
      /// Gives -1 when done is more than total and 0 when total is not positive. Otherwise the
      /// result is an integer percent rounded down: 250 of 1000 gives 25, and 999 of 1000 gives 99.
      /// </summary>
      internal static int ComputePercent(long done,
                                         long total) {
         if (done > total)
            return -1;
         if (total > 0L)
            return (int) (done * 100L / total);
         return 0;
      }

      /// <summary>
      /// Completes at once; does nothing here.
      /// </summary>
      public override async System.Threading.Tasks.Task OpenTunnelAsync(int code,
                                                                        string text,
                                                                        System.Threading.CancellationToken token) {
      }

      /// <summary>
      /// Progress hook that does nothing here; a derived class can override it.
      /// </summary>
      public virtual async System.Threading.Tasks.Task NotifyProgressAsync(int code,
                                                                           string text,
                                                                           System.Threading.CancellationToken token) {
      }
      
      /// <summary>
      /// Completes at once; a derived class can override it.
      /// </summary>
      public virtual async System.Threading.Tasks.Task FlushAsync(int code,
                                                                  System.Threading.CancellationToken token) {
      }

      /// <summary>
      /// Passes only count bytes from offset through _z0j and forwards the result to
      /// WriteAtPositionAsync.
      /// </summary>
      public virtual async System.Threading.Tasks.Task WriteSliceAsync(int mode,
                                                                       long position,
                                                                       byte[] data,
                                                                       int offset,
                                                                       int count,
                                                                       System.Threading.CancellationToken token) {
         await WriteAtPositionAsync(mode, position, StringUtil._z0j(data, offset, count), token).ConfigureAwait(false);
      }

      /// <summary>
      /// Hook that receives write positions from ReceiveReplyAsync and WriteSliceAsync; it does
      /// nothing here.
      /// </summary>
      public virtual async System.Threading.Tasks.Task WriteAtPositionAsync(int mode,
                                                                            long position,
                                                                            byte[] data,
                                                                            System.Threading.CancellationToken token) {
      }

      /// <summary>
      /// Completes at once; a derived class can override it.
      /// </summary>
      public virtual async System.Threading.Tasks.Task CloseAsync(int code,
                                                                  System.Threading.CancellationToken token) {
      }

      protected internal virtual async System.Threading.Tasks.Task OpenOutputFileAsync(long offset) {
         LocalFile file;
         MailException error;
         try {
            // An offset of 0 starts fresh by deleting any existing file. A positive offset keeps
            // the file and moves the writer to that offset.
            if (offset == 0) {
               file = new LocalFile(RemotePath);
               if (file.Exists())
                  file.Delete();
            }

            outputFile = new FileWriter(RemotePath, "w");
            outputFile._seB(offset);
            if (offset > 0)
               outputFile._YhH(offset);
         } catch (System.IO.IOException) {
            error = new MailException(304, "Cannot open/write file \"" + RemotePath + "\".");
            switch (ErrorAction) {
            case 0:
               throw error;
            case 1:
               await ReportErrorAsync(error).ConfigureAwait(false);
               return;
            }
         }
      }

      protected internal async System.Threading.Tasks.Task WriteBlockAsync(byte[] data,
                                                                           byte[] terminator) {
         await WriteAndTerminateAsync(data, 0, data.Length, terminator).ConfigureAwait(false);
      }

      protected internal void WriteBytes(byte[] data,
                                         byte[] terminator) {
         WriteBuffer(data, 0, data.Length, terminator);
      }

      /// <summary>
      /// LocalStream takes priority over outputFile; when neither is set, the data is dropped with
      /// no error. The terminator must not be null, and an empty one writes nothing extra.
      /// </summary>
      protected internal async System.Threading.Tasks.Task WriteAndTerminateAsync(byte[] data,
                                                                                  int offset,
                                                                                  int count,
                                                                                  byte[] terminator) {
         if (LocalStream != null) {
            try {
               await LocalStream.WriteAsync(data, offset, count).ConfigureAwait(false);
               if (terminator.Length != 0)
                  LocalStream.WriteBuffer(terminator);
            } catch (System.IO.IOException) {
               CloseOutputs();
               throw new MailException(304, "Cannot write to local stream.");
            }
         }
         else if (outputFile != null) {
            try {
               await outputFile._4FA(data, offset, count).ConfigureAwait(false);
               if (terminator.Length != 0)
                  outputFile._2Hh(terminator);
            } catch (System.IO.IOException) {
               CloseOutputs();
               throw new MailException(304, "Cannot write file \"" + RemotePath + "\".");
            }
         }
      }

      /// <summary>
      /// Blocking version of WriteAndTerminateAsync with the same order of destinations and the
      /// same failure handling.
      /// </summary>
      protected internal void WriteBuffer(byte[] data,
                                          int offset,
                                          int count,
                                          byte[] terminator) {
         if (LocalStream != null) {
            try {
               LocalStream.WriteBytes(data, offset, count);
               if (terminator.Length != 0)
                  LocalStream.WriteBuffer(terminator);
            } catch (System.IO.IOException) {
               CloseOutputs();
               throw new MailException(304, "Cannot write to local stream.");
            }
         }
         else if (outputFile != null) {
            try {
               outputFile._2Pe(data, offset, count);
               if (terminator.Length != 0)
                  outputFile._2Hh(terminator);
            } catch (System.IO.IOException) {
               CloseOutputs();
               throw new MailException(304, "Cannot write file \"" + RemotePath + "\".");
            }
         }
      }

      protected internal void CloseOutputs() {
         // LocalStream is closed and released only in blocking mode; otherwise it stays open and
         // still assigned. The file writer is always closed and cleared, and errors while closing
         // are ignored.
         if (LocalStream != null && GetUseBlocking())
            try {
               LocalStream.Close();
            } catch (System.IO.IOException) { } finally {
               LocalStream = null;
            }

         if (outputFile != null) {
            try {
               outputFile._BuC();
            } catch (System.IO.IOException) { } finally {
               outputFile = null;
            }
         }
      }

      protected internal async System.Threading.Tasks.Task RetrieveFileAsync(string path,
                                                                             int sendMode,
                                                                             int format,
                                                                             bool flag) {
         await RetrieveToStreamAsync(path, sendMode, format, flag, null).ConfigureAwait(false);
      }

      protected internal async System.Threading.Tasks.Task RetrieveToStreamAsync(string path,
                                                                                 int sendMode,
                                                                                 int format,
                                                                                 bool flag,
                                                                                 StreamAdapter target) {
         // A set SourceStream takes priority, and the path is then ignored.
         if (SourceStream != null)
            await TransferStreamAsync(SourceStream, sendMode, format, flag, target).ConfigureAwait(false);
         else
            await UploadToStreamAsync(path, sendMode, format, flag, target).ConfigureAwait(false);
      }

      protected internal async System.Threading.Tasks.Task UploadFileAsync(string path,
                                                                           int sendMode,
                                                                           int format,
                                                                           bool flag) {
         await UploadToStreamAsync(path, sendMode, format, flag, null).ConfigureAwait(false);
      }

      protected internal async System.Threading.Tasks.Task UploadToStreamAsync(string path,
                                                                               int sendMode,
                                                                               int format,
                                                                               bool flag,
                                                                               StreamAdapter target) {
         StreamAdapter source = null;
         try {
            try {
               // Reads the file through a read-ahead layer; format 1 also wraps it in
               // DotUnstuffStream.
               source = StreamAdapter.Wrap(new ReadAheadStream(StreamAdapter.GetStream(new FileReadAdapter(path))));
               if (format == 1)
                  source = new DotUnstuffStream(source);
               await TransferStreamAsync(source, sendMode, format, flag, target).ConfigureAwait(false);
            } catch (System.IO.IOException) {
               // Only IOException becomes MailException 303, and the message names RemotePath.
               throw new MailException(303, "Cannot open file \"" + RemotePath + "\".");
            }
         } finally {
            try {
               // When opening failed, source is still null; the empty catch also absorbs the
               // exception Close then raises.
               source.Close();
            } catch (Exception) { }
         }
      }

      protected internal async System.Threading.Tasks.Task AppendStreamAsync(StreamAdapter source,
                                                                             int sendMode,
                                                                             int format,
                                                                             bool flag) {
         await TransferStreamAsync(source, sendMode, format, flag, null).ConfigureAwait(false);
      }

      protected internal async System.Threading.Tasks.Task TransferStreamAsync(StreamAdapter source,
                                                                               int sendMode,
                                                                               int format,
                                                                               bool flag,
                                                                               StreamAdapter target) {
         try {
            await PumpStreamAsync(source, sendMode, target).ConfigureAwait(false);
         } finally {
            // The source is closed after pumping unless SourceStream is set and blocking mode is
            // off. In that case the caller's stream stays open.
            if (SourceStream == null || GetUseBlocking())
               try {
                  source.Close();
               } catch (Exception) { }
         }
      }

      private async System.Threading.Tasks.Task PumpStreamAsync(StreamAdapter source,
                                                                int sendMode,
                                                                StreamAdapter target) {
         // A zero GetPriority value selects 64 KiB chunks; any other value is used as the buffer
         // size.
         int size = (GetPriority() == 0) ? 65536 : GetPriority();
         byte[] buffer = new byte[size];


         while (true) {
            int read;
            try {
               // One buffer is reused for every chunk; each write is awaited before the next read
               // fills it. A read failure becomes MailException 305.
               read = await source.ReadAsyncRange(buffer, 0, buffer.Length).ConfigureAwait(false);
            } catch (System.IO.IOException ex) {
               throw new MailException(305, ex.Message);
            }

            // Only -1 ends the loop; a read of 0 bytes sends an empty segment and reads again.
            if (read == -1)
               break;

            await WriteSegmentAsync(buffer, 0, read, sendMode, target).ConfigureAwait(false);
         }
      }

      internal bool TryReadLine() {
         return TryReadResponse(true);
      }

      /// <summary>
      /// An empty terminator is never searched for, so the result is false and nothing is consumed.
      /// </summary>
      internal bool TryReadResponse(bool consume) {
         int index = -1;
         int terminatorLength = 0;
         byte[] terminator = GetOutboundData();
         if (terminator.Length != 0) {
            index = ReceiveBuffer.IndexOfInBuffer(terminator);
            terminatorLength = terminator.Length;
         }

         // With consume set, the text before the terminator becomes ResponseText and the
         // terminator is removed with it. With the buffer "220 ok\r\nX" and the terminator CR LF,
         // the index is 6, ResponseText is "220 ok", 8 bytes are removed and "X" is left. With
         // consume false the buffer is only tested.
         if (index != -1 && consume) {
            byte[] buffer = ReceiveBuffer.GetBuffer();
            ResponseText = DecodeText(buffer, 0, index);
            ReceiveBuffer.RemoveRange(0, index + terminatorLength);
         }

         return index != -1;
      }
   }
}
