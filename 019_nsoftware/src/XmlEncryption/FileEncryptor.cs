/*
 * Encrypts or decrypts a byte stream in whole multiples of EncryptionHeader.V bytes, with an
 * EncryptionHeader built from the password, version, salts and build number. Input comes from a
 * caller-supplied ByteStream, from InputFile or from bytes added with AppendInputData. Output goes
 * to a caller-supplied ByteStream, to OutputFile or to memory, where it can be read with
 * GetOutputData. Each run calls PrepareStreams to open or adopt streams and measure the input,
 * processes the data, and then calls CloseStreams. CloseStreams closes only the streams this
 * object owns and moves any in-memory output into outputData. Progress and log messages go to the
 * optional ProgressNotifier sink.
 */
using System;
using System.IO;
using System.Threading.Tasks;

namespace XmlEncryption {

    internal sealed class FileEncryptor : Constants {
        /// <summary>
        /// When true, a caller-supplied input stream is closed after processing. The
        /// CloseInputStreamAfterProcessing option sets it.
        /// </summary>
        private bool closeInputStream;
        private bool closeOutputStream;
        private long inputLength;
        /// <summary>
        /// Running total that OnDataProcessed uses to compute percent. PrepareStreams sets it back
        /// to zero.
        /// </summary>
        private long bytesProcessed;
        private bool overwrite;
        private int buildNumber = 0;
        private byte[] salt = Constants.ajx;
        private byte[] globalSalt = Constants.ajx;
        private byte[] password = Constants.ajx;
        private int version = 1;
        private string inputFile = "";
        private string outputFile = "";
        private ByteBuffer2 inputData = new ByteBuffer2();
        private ByteBuffer2 outputData = new ByteBuffer2();
        private ByteStream inputStream = null;
        private ByteStream outputStream = null;
        /// <summary>
        /// True when CloseStreams may close inputStream: either PrepareStreams opened it, or the
        /// caller's stream was adopted while closeInputStream was true.
        /// </summary>
        private bool ownsInputStream = false;
        private bool ownsOutputStream = false;
        private int logLevel = 1;
        private bool writeToProgressEvent = false;
        protected internal ProgressNotifier eventSink = null;

        /// <summary>
        /// The sink is kept only if it is a ProgressNotifier. Otherwise logging, errors and
        /// progress are silently dropped.
        /// </summary>
        public FileEncryptor(object sink, object parent) : base(parent) {
            if (sink is ProgressNotifier) {
                this.eventSink = (ProgressNotifier)sink;
            }
            // By default, streams passed in through SetInputStreamAsync and SetOutputStreamAsync
            // are closed after each run.
            this.closeInputStream = true;
            this.closeOutputStream = true;
        }

        override public void SetBuildNumber(string value) {
            base.SetBuildNumber(value);
            // int.Parse throws on text that is not an integer. That happens after the base class
            // has already received the value.
            buildNumber = int.Parse(value);
        }

        public int GetBuildNumber() {
            return buildNumber;
        }

        public void SetSalt(byte[] value) {
            salt = StringUtils.b(value);
        }

        public byte[] GetSalt() {
            return salt;
        }

        public void SetGlobalSalt(byte[] value) {
            globalSalt = StringUtils.b(value);
        }

        public byte[] GetGlobalSalt() {
            return globalSalt;
        }

        public byte[] GetInputData() {
            return inputData.m();
        }

        public void AppendInputData(byte[] value) {
            inputData.o(value);
        }

        public byte[] GetOutputData() {
            return outputData.m();
        }

        public void SetInputFile(string value) {
            inputFile = value;
        }

        public string GetInputFile() {
            return inputFile;
        }

        public void SetOutputFile(string value) {
            outputFile = value;
        }

        public string GetOutputFile() {
            return outputFile;
        }

        public bool GetOverwrite() {
            return overwrite;
        }

        public void SetOverwrite(bool value) {
            overwrite = value;
        }

        public void SetPassword(string value) {
            // The password is kept in the form returned by EncryptionHeader.U. GetPassword passes
            // the stored bytes through U again before converting them back with StringUtils.nP.
            password = EncryptionHeader.U(StringUtils.nc(value));
        }

        public string GetPassword() {
            return StringUtils.nP(EncryptionHeader.U(password));
        }

        public void SetVersion(int value) {
            // Only versions 0 and 1 are accepted. The version decides whether EncryptAsync appends
            // extra trailing bytes and how DecryptAsync computes the data length.
            if (value != 0 && (value != 1)) throw new ArchiveException("Invalid version. Only version 0 and 1 are supported.");
            version = value;
        }

        public int GetVersion() {
            return version;
        }

        /// <summary>
        /// Rewrites only the first EncryptionHeader.h bytes of an existing file in place. The data
        /// after the header is not touched.
        /// </summary>
        public async Task ChangePasswordAsync(string filePath, string oldPassword, string newPassword) {
            // This check sits outside the try block, so it keeps code 116. Every failure inside
            // the try is rewrapped with code 105.
            if (StringUtils.ny(oldPassword) || StringUtils.ny(newPassword)) {
                throw new ArchiveException(116, "No password specified.");
            }
            Log(1, "Changing the password of the file: " + filePath, "INFO");
            try {
                byte[] headerBytes = new byte[EncryptionHeader.h];
                ArchiveFile file = new ArchiveFile(filePath);
                // The value kept in lastModified is handed back to file.U after the header is
                // rewritten.
                long lastModified = file.r();
                // A file for which file.b() is zero is left alone and no error is raised.
                if (file.b() == 0L) {
                    return;
                }
                FileStreamOpener stream = new FileStreamOpener(filePath, "rw");
                try {
                    // A file shorter than one header raises 202, which the catch below turns into
                    // 105.
                    if (stream.e() < EncryptionHeader.h) {
                        throw new ArchiveException(202, "Input file is invalid");
                    }
                    await stream.S(headerBytes, 0, headerBytes.Length);
                    // EncryptionHeader.H receives the header bytes with both passwords. The same
                    // array is then written back at offset 0 after stream.G(0L).
                    EncryptionHeader.H(headerBytes, oldPassword, newPassword, null, null);
                    stream.G(0L);
                    await stream.v(headerBytes, 0, headerBytes.Length);
                } finally {
                    // The stream is released even when the header work throws.
                    stream.Q();
                }
                file.U(lastModified);
                headerBytes = null;
                file = null;
                stream = null;
            } catch (Exception ex) {
                ArchiveException wrapped = new ArchiveException(105, ArchiveException.k(ex));
                throw wrapped;
            }
        }

        /// <summary>
        /// Decrypting sets version, buildNumber, globalSalt and salt from the parsed header, so the
        /// getters show the input's values afterwards.
        /// </summary>
        public async Task DecryptAsync() {
            if (password == null || password.Length == 0) {
                throw new ArchiveException(116, "No password specified.");
            }
            Log(1, "Decrypting data.", "INFO");
            PrepareStreams();
            // Empty input produces empty output with no header check, and the streams are still
            // closed.
            if (inputLength == 0L) {
                Log(1, "Empty input data, skip the decryption.", "INFO");
                CloseStreams();
                return;
            }
            EncryptionHeader header = new EncryptionHeader(password);
            try {
                if (inputLength < EncryptionHeader.h) {
                    throw new ArchiveException(112, "The data is not encrypted: Data length is too short.");
                }
                byte[] headerBytes = new byte[EncryptionHeader.h];
                int headerRead = 0;
                int read = 0;
                // Reads are repeated until the whole header has arrived, because one read may
                // return fewer bytes than asked for.
                while (headerRead != EncryptionHeader.h) {
                    read = await inputStream.S(headerBytes, headerRead, EncryptionHeader.h - headerRead);
                    if (read < 0) throw new ArchiveException(112, "The data is not encrypted: Data length is too short.");
                    headerRead += read;
                }
                // The header bytes count toward progress. During decryption bytesProcessed
                // therefore includes the header.
                OnDataProcessed(null, (long)EncryptionHeader.h);
                header.k(headerBytes);
                version = header.Y();
                buildNumber = header.n();
                globalSalt = header.P();
                salt = header.j();
                Log(3, "Header parsed.", "INFO");
                Log(3, "Version: " + version.ToString(), "INFO");
                Log(3, "Build number: " + buildNumber.ToString(), "INFO");
                // For version 1 the header and one full V are subtracted. This matches
                // EncryptAsync, which writes h + padded data + (V - padding) bytes. For example,
                // with V equal to 16, 100 plaintext bytes give 112 + 4 bytes after the header, and
                // 116 - 16 = 100. Version 0 subtracts header.G() instead.
                long dataLength = (version > 0) ? (inputLength - (long)EncryptionHeader.h - (long)EncryptionHeader.V) : (inputLength - (long)EncryptionHeader.h - (long)header.G());
                read = 0;
                long processed = 0L;
                byte[] buffer = new byte[262144];
                // Holds bytes left over from the last read that do not yet fill a whole V, so only
                // whole multiples of V reach header.S.
                byte[] pendingBlock = new byte[EncryptionHeader.V];
                int pending = 0;
                while (processed < dataLength) {
                    read = await inputStream.Vu(buffer);
                    if (read < 0) throw new ArchiveException(112, "Error reading data.");
                    // processed minus pending is always a multiple of V, so this gives the stream
                    // offset of the first byte of the block, pending bytes included.
                    long blockStart = (processed / (long)EncryptionHeader.V) * (long)EncryptionHeader.V;
                    // The bytes left over after the largest whole multiple of V. For example, with
                    // V equal to 16, pending 5 and read 30, remainder is 3. The block then takes
                    // 32 bytes and 3 bytes wait for the next read.
                    int remainder = (read + pending) % EncryptionHeader.V;
                    // When fewer than V bytes are available in total, nothing is processed. The
                    // bytes are only added to pendingBlock in the else branch.
                    if (pending + read >= EncryptionHeader.V) {
                        byte[] block = new byte[(pending + read) - remainder];
                        if (pending > 0) {
                            Array.Copy(pendingBlock, 0, block, 0, pending);
                        }
                        Array.Copy(buffer, 0, block, pending, read - remainder);
                        if (remainder > 0) {
                            Array.Copy(buffer, read - remainder, pendingBlock, 0, remainder);
                            pending = remainder;
                        }
                        else {
                            pending = 0;
                        }
                        header.S(block, blockStart);
                        // On the chunk that reaches dataLength, only dataLength - blockStart bytes
                        // are written. This drops the padding at the end of the last block.
                        // Trailing bytes still in pendingBlock are never written.
                        await outputStream.BR(block, 0, (processed + (long)read >= dataLength) ? ((int)(dataLength - blockStart)) : (block.Length));
                        if (processed + (long)read >= dataLength) {
                            byte[] tail = new byte[(int)(dataLength - blockStart)];
                            Array.Copy(block, 0, tail, 0, tail.Length);
                            // Progress is advanced by the full block length, while the data handed
                            // to the event is trimmed to the real bytes.
                            OnDataProcessed(tail, (long)block.Length);
                            tail = null;
                        }
                        else {
                            OnDataProcessed(block, (long)block.Length);
                        }
                        block = null;
                    }
                    else {
                        // Handle partial block
                        Array.Copy(buffer, 0, pendingBlock, pending, read);
                        pending = remainder;
                    }
                    processed += (long)read;
                }
                Log(1, "Finished decrypting data.", "INFO");
                headerBytes = null;
                buffer = null;
                pendingBlock = null;
            } catch (Exception ex) {
                int errorCode = ArchiveException.m(ex);
                // Error code 2001 from the processing code is reported as 115, Invalid Password.
                // Other codes keep their value.
                if (errorCode == 2001) {
                    throw new ArchiveException(115, "Invalid Password.");
                }
                throw new ArchiveException(errorCode, ArchiveException.k(ex));
            } finally {
                try {
                    // A failure while closing replaces any earlier exception with code 304.
                    CloseStreams();
                } catch (Exception) {
                    throw new ArchiveException(304, "Error writing data.");
                }
            }
            header = null;
        }

        public async Task EncryptAsync() {
            // An empty salt is replaced by Argon2Engine.he(16). Any salt, generated or set, must
            // then be exactly 16 bytes long.
            if (globalSalt == null || globalSalt.Length == 0) {
                globalSalt = Argon2Engine.he(16);
            }
            if (globalSalt.Length != 16) {
                throw new ArchiveException(105, "An invalid global salt was specified.");
            }
            if (salt == null || salt.Length == 0) {
                salt = Argon2Engine.he(16);
            }
            if (salt.Length != 16) {
                throw new ArchiveException(105, "An invalid salt was specified.");
            }
            if (password == null || password.Length == 0) {
                throw new ArchiveException(116, "No password specified.");
            }
            Log(1, "Encrypting data.", "INFO");
            PrepareStreams();
            if (inputLength == 0L) {
                Log(1, "Empty input data, skip the encryption.", "INFO");
                CloseStreams();
                return;
            }
            EncryptionHeader header = new EncryptionHeader(version, globalSalt, password, null);
            // The build number written into the header comes from base.Q(), not from any value set
            // earlier, and must parse as an integer.
            buildNumber = int.Parse(base.Q());
            header.w(buildNumber);
            header.m(salt);
            int mod = (int)(inputLength % EncryptionHeader.V);
            // padding is the number of bytes needed to fill the last block. With V equal to 16 and
            // 100 input bytes, mod is 4 and padding is 12. Input that is already a whole multiple
            // of V gets 0.
            int padding = (mod == 0) ? 0 : (EncryptionHeader.V - mod);
            header.D(padding);
            byte[] headerBytes = header.k();
            Log(3, "Header generated.", "INFO");

            byte[] buffer = new byte[262144];
            long processed = 0L;
            int read = 0;
            byte[] pendingBlock = new byte[EncryptionHeader.V];
            int pending = 0;
            try {
                // The header is written before any data, so readers can parse it from offset 0.
                outputStream.Vq(headerBytes);
                while (processed < inputLength) {
                    read = await inputStream.Vu(buffer);
                    if (read < 0) throw new ArchiveException(112, "Error reading data.");
                    long blockStart = (processed / (long)EncryptionHeader.V) * (long)EncryptionHeader.V;
                    int remainder = (read + pending) % EncryptionHeader.V;
                    if (pending + read >= EncryptionHeader.V) {
                        byte[] block = new byte[(pending + read) - remainder];
                        if (pending > 0) {
                            Array.Copy(pendingBlock, 0, block, 0, pending);
                        }
                        Array.Copy(buffer, 0, block, pending, read - remainder);
                        if (remainder > 0) {
                            Array.Copy(buffer, read - remainder, pendingBlock, 0, remainder);
                            pending = remainder;
                        }
                        else {
                            pending = 0;
                        }
                        // Each whole-block chunk goes through header.A along with its stream
                        // offset before being written. The offset is worked out as in
                        // DecryptAsync.
                        header.A(block, blockStart);
                        outputStream.Vq(block);
                        OnDataProcessed(block, (long)block.Length);
                        block = null;
                    }
                    else {
                        Array.Copy(buffer, 0, pendingBlock, pending, read);
                        pending = remainder;
                    }
                    processed += (long)read;
                }
                // Leftover bytes exist only when inputLength is not a multiple of V. They are
                // copied into a full V-sized block, and the remaining V - pending positions are
                // given to Argon2Engine.v.
                if (pending > 0) {
                    byte[] lastBlock = new byte[EncryptionHeader.V];
                    Array.Copy(pendingBlock, 0, lastBlock, 0, pending);
                    Argon2Engine.v(lastBlock, pending, EncryptionHeader.V - pending);
                    header.A(lastBlock, (processed / (long)EncryptionHeader.V) * (long)EncryptionHeader.V);
                    outputStream.Vq(lastBlock);
                    // Progress counts only the real input bytes of the final block, not its
                    // padding, so the percentage stays relative to inputLength.
                    OnDataProcessed(lastBlock, (long)pending);
                    Log(3, "Padding Appended.", "INFO");
                    lastBlock = null;
                }
                if (version > 0) {
                    // Version 1 appends V - padding extra bytes. Together with the padding, the
                    // output is then always exactly h + inputLength + V, which is what
                    // DecryptAsync subtracts. When padding is 0, a full V of extra bytes is added.
                    int extraLength = EncryptionHeader.V - padding;
                    outputStream.Vq(Argon2Engine.he(extraLength));
                    Log(3, "Extra data Appended.", "INFO");
                }
                Log(1, "Finished encrypting data.", "INFO");
            } catch (Exception ex) {
                throw new ArchiveException(ArchiveException.m(ex), ArchiveException.k(ex));
            } finally {
                // The streams are closed whether encryption succeeds or fails, so in-memory output
                // is collected even after an error.
                CloseStreams();
            }
            header = null;
            headerBytes = null;
            buffer = null;
            pendingBlock = null;
        }

        public async Task ResetAsync() {
            Reset();
        }

        /// <summary>
        /// The stream is only stored here. Ownership and closing are decided later in
        /// PrepareStreams.
        /// </summary>
        public async Task SetInputStreamAsync(ByteStream stream) {
            inputStream = stream;
        }

        public async Task SetOutputStreamAsync(ByteStream stream) {
            outputStream = stream;
        }

        private void PrepareStreams() {
            // Both counters start at zero on every run, before any error check.
            inputLength = bytesProcessed = 0L;
            // The existing-file check applies only when the output will be opened from OutputFile.
            if (outputStream == null && outputFile.Length > 0 && !overwrite && BufferCipher.d(outputFile)) {
                throw new ArchiveException(111, "OutputFile already exists and Overwrite is False.");
            }
            ownsInputStream = ownsOutputStream = false;
            bool fromFile = false;
            if (inputStream == null) {
                ownsInputStream = true;
                if (inputFile.Length > 0) {
                    fromFile = true;
                    try {
                        inputStream = new FileInputStream(inputFile);
                    } catch (FileNotFoundException ex) {
                        throw new ArchiveException(305, "An I/O exception occurred: " + ArchiveException.k(ex));
                    }
                }
                else {
                    // With no stream and no InputFile, the bytes gathered through AppendInputData
                    // are used as input.
                    inputStream = new ByteSource(inputData.m());
                }
            }
            else {
                // A caller's stream is owned, and therefore closed at the end, only when the
                // matching close option is true.
                ownsInputStream = closeInputStream;
            }
            try {
                if (fromFile) {
                    inputLength = BufferCipher.Z(inputFile);
                } else {
                    // A stream whose length cannot be reported, signalled by a negative value, is
                    // rejected. Both processing loops depend on knowing the total length in
                    // advance.
                    inputLength = inputStream.Vq();
                    if (inputLength < 0L) throw new ArchiveException("Cannot read the length of the data from the inputStream.");
                }
            } catch (IOException ex) {
                throw new ArchiveException(ex);
            }
            Log(3, "Input length: " + inputLength.ToString(), "INFO");
            if (outputStream == null) {
                ownsOutputStream = true;
                if (outputFile.Length > 0) {
                    try {
                        outputStream = new ArchiveOutputStream(outputFile);
                    } catch (FileNotFoundException ex) {
                        // An input stream that was already opened is released before the failure
                        // is passed on.
                        CloseStreams();
                        throw new ArchiveException(306, "An I/O exception occurred: " + ArchiveException.k(ex));
                    } catch (Exception) {
                        CloseStreams();
                        throw;
                    }
                }
                else {
                    // With neither a stream nor OutputFile, output is kept in memory, and
                    // CloseStreams later copies it into outputData.
                    outputStream = new MemoryOutputStream();
                }
            }
            else {
                ownsOutputStream = closeOutputStream;
            }
        }

        private void CloseStreams() {
            try {
                if (ownsInputStream) {
                    if (inputStream != null) {
                        inputStream.VF();
                        inputStream = null;
                    }
                }
                if (ownsOutputStream) {
                    if (outputStream != null) {
                        if (outputStream is MemoryOutputStream) {
                            // In-memory output has to be taken before VF is called and the
                            // reference is cleared, or it would be lost.
                            outputData.o(((MemoryOutputStream)outputStream).c());
                        }
                        outputStream.VF();
                        outputStream = null;
                    }
                }
            } catch (IOException) {
                // Only IOException is turned into code 304. Other exceptions pass through
                // unchanged.
                throw new ArchiveException(304, "Error writing data.");
            }
        }

        private void Reset() {
            // The build number is read again from the base class instead of being set to a fixed
            // default.
            buildNumber = int.Parse(base.Q());
            version = 1;
            salt = Constants.ajx;
            globalSalt = Constants.ajx;
            password = Constants.ajx;
            inputFile = "";
            outputFile = "";
            inputData.U();
            outputData.U();
            // Any stream still held is closed according to the ownership flags from the last run.
            // The length counters are cleared afterwards.
            CloseStreams();
            inputLength = 0L;
            bytesProcessed = 0L;
            overwrite = false;
        }

        override public void FireError(int code, string message) {
            if (eventSink != null) {
                eventSink.FireError(code, message);
            }
        }

        public void Log(int level, string message, string logType) {
            // A message is sent only when its level is at or below logLevel. With the default of
            // 1, the level-3 detail messages are suppressed.
            if (logLevel >= level && eventSink != null) {
                eventSink.FireLog(level, message, logType);
            }
        }

        public void OnDataProcessed(byte[] data, long length) {
            // Zero or negative lengths are ignored, so they raise no progress event.
            if (length <= 0L) {
                return;
            }
            bytesProcessed += length;
            int percent = -1;
            if (inputLength > 0L) {
                // For example, 50 bytes processed out of 200 gives 25. During decryption the
                // header is counted too, so the value may go above 100 and is capped. With unknown
                // length the value stays -1.
                percent = (int)((bytesProcessed * 100) / inputLength);
                if (percent > 100) {
                    percent = 100;
                }
            }
            // Data is passed to the event only when WriteToProgressEvent is enabled. The file
            // reported is always the output file.
            ReportProgress(((writeToProgressEvent) ? data : null), outputFile, bytesProcessed, percent);
        }

        public void ReportProgress(byte[] data, string file, long processed, int percent) {
            if (eventSink != null) {
                eventSink.FireProgress(data, file, processed, percent);
            }
        }

        override protected internal async Task<string> GetOptionAsync(PropertyRequest option) {
            // Each named option is read when option.b() is true. Otherwise it is written from
            // option.c() or option.o(). BuildNumber can only be read, and a write to it falls
            // through and returns an empty string.
            if (option.p("BuildNumber") && option.b()) {
                return GetBuildNumber().ToString() ?? "";
            } else if (option.p("CloseInputStreamAfterProcessing")) {
                if (option.b()) {
                    return closeInputStream.ToString() ?? "";
                } else {
                    closeInputStream = option.c();
                }
            } else if (option.p("CloseOutputStreamAfterProcessing")) {
                if (option.b()) {
                    return closeOutputStream.ToString() ?? "";
                } else {
                    closeOutputStream = option.c();
                }
            } else if (option.p("LogLevel")) {
                if (option.b()) {
                    return logLevel.ToString() ?? "";
                } else {
                    logLevel = option.o();
                }
            } else if (option.p("WriteToProgressEvent")) {
                if (option.b()) {
                    return writeToProgressEvent.ToString() ?? "";
                } else {
                    writeToProgressEvent = option.c();
                }
            } else {
                // Option names not handled here are passed to the base class.
                string result = await base.GetOptionAsync(option);
                return result;
            }
            return "";
        }
    }
}
