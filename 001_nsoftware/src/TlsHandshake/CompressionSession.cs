/*
 * Compresses or decompresses byte blocks in one of three formats chosen by Mode, and forwards the
 * results to an IFlushableStream sink given at construction. A caller stores a block with
 * SetInput, then calls FlushAsync or FinishStream to compress it, or CloseCodecAsync or Decompress
 * to decompress it; each of these consumes _input and sets it to null. Compression writes into an
 * in-memory ResettableStream that is drained and forwarded after every pass. Decompression first
 * strips header bytes through a window copier, then buffers the body and drains an inflater that
 * is kept across calls. The Finish, FinishAsync, Decode and CloseAsync wrappers also collect the
 * output in _cache for GetCachedBytes. ProcessAsync and WrapStreamAsync instead wrap a caller's
 * stream.
 */
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

using Common;
using TlsHandshake;

namespace TlsHandshake {
    /// <summary>
    /// Compresses or decompresses data as raw DEFLATE, zlib or GZip and passes the result on.
    /// </summary>
    internal class CompressionSession : ExpectSession {

        // General
        private bool _caching = false;

        // Object references
        private IFlushableStream _sink;

        // Compression support
        private ResettableStream _compressedData;
        /// <summary>
        /// Created lazily on the first flush and kept across calls so one deflate stream can span
        /// several input blocks; set to null after a finishing flush so the next flush begins a new
        /// stream.
        /// </summary>
        private StreamAdapter _compressor;

        // Decompression support
        private OutputBuffer _decompressInput;
        /// <summary>
        /// The decompressor reads from _decompressInput, which accumulates body bytes across calls;
        /// both are created lazily and kept until Reset so inflate state carries over between
        /// blocks.
        /// </summary>
        private InflateStream _decompressor;

        // Configuration values
        public static int FormatRaw = 0;
        /// <summary>
        /// Format codes compared against Mode: 0 is raw deflate, 1 the zlib-wrapped stream classes,
        /// 2 gzip; for any other Mode value neither factory builds an encoder or decoder.
        /// </summary>
        public static int FormatDeflate = 1;
        public static int FormatGzip = 2;
        /// <summary>
        /// Read by both factories and the header copier choice; changing it affects only codecs
        /// created afterwards, since existing ones are kept until Reset, which sets it back to 0.
        /// </summary>
        public int Mode = 0;
        private bool _autoFlush = true;
        /// <summary>
        /// Passed to SetLevel on each new encoder; not range-checked here, and Reset restores 4.
        /// </summary>
        private int _level = 4;
        /// <summary>
        /// Passed to ReadGzipHeader in ProcessAsync; nothing in this class assigns it, so it stays
        /// empty.
        /// </summary>
        private string _headerName = "";

        // General data
        private byte[] _input = null;
        private ByteBuffer _cache = new ByteBuffer();
        /// <summary>
        /// Chosen by Mode on first decompression and kept until Reset; it absorbs the stream's
        /// header bytes so only the body reaches _decompressInput.
        /// </summary>
        private SlidingWindowCopier _headerCopier = null;

        /// <summary>
        /// Initializes a new instance of CompressionSession.
        /// </summary>
        public CompressionSession(Object sink, Object owner) : base(owner)
        {
            // Any other sink object is ignored rather than rejected.
            if (sink is IFlushableStream)
                _sink = (IFlushableStream)sink;
        }

        /// <summary>
        /// Return the compression level.
        /// </summary>
        public int GetLevel()
        {
            return _level;
        }

        /// <summary>
        /// Set the compression level.
        /// </summary>
        public void SetLevel(int level)
        {
            // Only encoders created after this call get the new level; an existing _compressor
            // keeps the level it was built with.
            _level = level;
        }

        /// <summary>
        /// Return whether the codec streams flush automatically.
        /// </summary>
        public bool GetAutoFlush()
        {
            return _autoFlush;
        }

        /// <summary>
        /// Set whether the codec streams flush automatically.
        /// </summary>
        public void SetAutoFlush(bool autoFlush)
        {
            // Like the level, this reaches only codec streams created after the call.
            _autoFlush = autoFlush;
        }

        /// <summary>
        /// Return the data format used.
        /// </summary>
        public int GetMode()
        {
            return Mode;
        }

        /// <summary>
        /// Set the data format to use.
        /// </summary>
        public void SetMode(int mode)
        {
            // Not validated; a value matching no format code leaves the factories without a codec.
            Mode = mode;
        }

        /// <summary>
        /// Creates a decompression stream for the current format.
        /// </summary>
        private InflateStream CreateDecompressor(Stream source)
        {
            // Builds the decoder matching Mode over the given stream and applies the auto-flush
            // setting; an IOException during construction is rethrown as MailException.
            try {
                InflateStream decoder = null;
                if (Mode == FormatGzip)
                    decoder = new GzipInflateStream(StreamAdapter.Wrap(source));
                else if (Mode == FormatDeflate) {
                    // The zlib decoder is marked as having its header read; ProcessAsync still
                    // calls ReadHeader on it, and the buffered path strips header bytes with a
                    // ZlibWindowCopier first.
                    decoder = new ZlibDecompressStream(StreamAdapter.Wrap(source), false);
                    ((ZlibDecompressStream)decoder).SetHeaderRead(true);
                }
                else if (Mode == FormatRaw)
                    decoder = new InflateStream(StreamAdapter.Wrap(source));
                // When Mode matches no format the decoder stays null and null is returned.
                if (decoder != null) 
                    decoder.SetAutoFlush(_autoFlush);
                return decoder;
            }
            catch (IOException ex) {
                throw new MailException(ex);
            }
        }

        /// <summary>
        /// Wraps the given stream so that reading from it returns decompressed data.
        /// </summary>
        public async Task<StreamAdapter> ProcessAsync(StreamAdapter stream)
        {
            // The header is read eagerly so the returned stream starts at the compressed body; an
            // IOException while reading it is discarded and the wrapper is still returned.
            InflateStream decoder = CreateDecompressor(StreamAdapter.GetStream(stream));
            if (decoder is GzipInflateStream) {
                try {
                    ((GzipInflateStream)decoder).ReadGzipHeader(_headerName);
                }
                catch (IOException) {}
            }
            else if (decoder is ZlibDecompressStream) {
                try {
                    ((ZlibDecompressStream)decoder).ReadHeader();
                }
                catch (IOException) {}
            }
            return StreamAdapter.Wrap(new DecompressingStream(decoder));
        }

        /// <summary>
        /// Creates a compression stream for the current format writing to the given stream.
        /// </summary>
        private StreamAdapter CreateCompressor(Stream target)
        {
            // Builds the encoder matching Mode, writing into target, and applies the current
            // auto-flush and level before wrapping it for callers to write to.
            DeflateEncoder encoder = null;
            if (Mode == FormatGzip)
                encoder = new GzipCompressStream(StreamAdapter.Wrap(target));
            else if (Mode == FormatDeflate)
                encoder = new ZlibCompressStream(StreamAdapter.Wrap(target));
            else if (Mode == FormatRaw)
                encoder = new DeflateEncoder(StreamAdapter.Wrap(target));

            if (encoder != null) {
                encoder.SetAutoFlush(_autoFlush);
                encoder.SetLevel(_level);
            }
            return StreamAdapter.Wrap(new CompressingStream(encoder));
        }

        /// <summary>
        /// Wraps the given stream so that data written to it is compressed.
        /// </summary>
        public async Task<StreamAdapter> WrapStreamAsync(StreamAdapter stream)
        {
            // Contains no await, so the wrapper is built synchronously and returned as a completed
            // task.
            return CreateCompressor(StreamAdapter.GetStream(stream));
        }

        /// <summary>
        /// Compresses the pending input and passes the output on, optionally finishing the stream.
        /// </summary>
        public async Task FlushAsync(bool finish)
        {
            try {
                // The buffer is created only when missing, so a compressor rebuilt after a finish
                // also gets a fresh buffer.
                if (_compressor == null) {
                    if (_compressedData == null)
                        _compressedData = new ResettableStream();
                    _compressor = CreateCompressor(StreamAdapter.GetStream(_compressedData));
                }
                // Null or empty input skips the write, but bytes the encoder already produced are
                // still forwarded below.
                if (_input != null && _input.Length > 0) {
                    await _compressor.WriteAsync(_input, 0, _input.Length).ConfigureAwait(false);
                    _input = null;
                }
                // A finishing pass flushes and closes the encoder so the stream is completed and
                // its trailing bytes land in _compressedData before it is read.
                if (finish) {
                    await _compressor.FlushAsync().ConfigureAwait(false);
                    _compressor.Close();
                    _compressor = null;
                }
                // Everything emitted so far is taken and forwarded; for example, two non-finishing
                // flushes forward only the bytes produced during each pass, because the buffer is
                // reset after each one.
                byte[] data = _compressedData.GetData();
                await WriteOutputAsync(data).ConfigureAwait(false);
                if (finish)
                    _compressedData = null;
                else
                    _compressedData.Reset();
            }
            catch (IOException ex) {
                throw new MailException(ex);
            }
        }

        /// <summary>
        /// Compresses the pending input and passes the output on, optionally finishing the stream.
        /// </summary>
        public void FinishStream(bool finish)
        {
        	// Synchronous twin of FlushAsync with the same steps and state; it blocks on
        	// WriteOutputAsync through WaitSync.
        	try {
                if (_compressor == null) {
                    if (_compressedData == null)
                        _compressedData = new ResettableStream();
                    _compressor = CreateCompressor(StreamAdapter.GetStream(_compressedData));
                }
                if (_input != null && _input.Length > 0) {
                    _compressor.WriteBytes(_input, 0, _input.Length);
                    _input = null;
                }
                if (finish) {
                    _compressor.Flush();
                    _compressor.Close();
                    _compressor = null;
                }
                byte[] data = _compressedData.GetData();
                // Blocks until the sink has accepted the compressed bytes.
                SyncExtensions.WaitSync(WriteOutputAsync(data));
                if (finish)
                    _compressedData = null;
                else
                    _compressedData.Reset();
            }
            catch (IOException ex) {
                throw new MailException(ex);
            }
        }

        /// <summary>
        /// Decompresses the pending input and passes the output on.
        /// </summary>
        public async Task CloseCodecAsync()
        {
        	// Buffered decompression: header bytes are absorbed by the copier, body bytes are
        	// appended to _decompressInput, and the shared decompressor is drained into the sink.
        	try {
                if (_decompressInput == null)
                    _decompressInput = new OutputBuffer();
                // The copier type follows Mode at first use; any value other than the gzip or zlib
                // code gets the plain SlidingWindowCopier.
                if (_headerCopier == null) {
                    if (FormatGzip == Mode)
                        _headerCopier = new GzipWindowCopier();
                    else if (FormatDeflate == Mode) 
                        _headerCopier = new ZlibWindowCopier();
                    else
                        _headerCopier = new SlidingWindowCopier();
                }
                // Copy returns the offset within the block where the header ends. For example, if
                // the copier still needs 10 header bytes and a 4-byte block arrives, it stays
                // incomplete and the method returns; when a 100-byte block follows, Copy returns 6
                // and the remainder from offset 6 is appended.
                if (!_headerCopier.IsComplete()) {
                    int offset = _headerCopier.Copy(_input, 0, _input.Length);
                    if (_headerCopier.IsComplete()) {
                        _decompressInput.AppendRange(_input, offset, _input.Length);
                        _input = null;
                    }
                    else {
                        // The whole block was header, so nothing is decompressed on this call.
                        _input = null;
                        return;
                    }
                }
                // Once the header is complete, later blocks are appended whole.
                if (_input != null && _input.Length > 0) {
                    _decompressInput.Append(_input);
                    _input = null;
                }
                // The decompressor reads from the shared buffer and is incremental and lenient, so
                // it can stop when buffered input runs out and continue on a later call.
                if (_decompressor == null) {
                    _decompressor = CreateDecompressor(_decompressInput);
                    _decompressor.SetIncremental(true);
                    _decompressor.SetLenient(true);
                }
                // A 1 MiB scratch buffer is read repeatedly while the decompressor reports data
                // available; a read of zero or less ends the loop, and each chunk is forwarded
                // before the next read.
                byte[] buffer = new byte[1048576];
                while (_decompressor.Available() > 0) {
                    int count = (await _decompressor.ReadAsyncRange(buffer, 0, buffer.Length).ConfigureAwait(false));
                    if (count <= 0)
                        break;
                    await WriteRangeAsync(buffer, 0, count).ConfigureAwait(false);
                }
                // Compact runs once draining stops, before the next block is appended.
                _decompressInput.Compact();
                buffer = null;
            }
            catch (IOException ex) {
                throw new MailException(ex);
            }
        }

        /// <summary>
        /// Decompresses the pending input and passes the output on.
        /// </summary>
        public void Decompress()
        {
        	// Synchronous twin of CloseCodecAsync with the same state; it reads into a scratch
        	// buffer of BufferSize and blocks on each forward.
        	try {
                if (_decompressInput == null)
                    _decompressInput = new OutputBuffer();
                if (_headerCopier == null) {
                    if (FormatGzip == Mode)
                        _headerCopier = new GzipWindowCopier();
                    else if (FormatDeflate == Mode) 
                        _headerCopier = new ZlibWindowCopier();
                    else
                        _headerCopier = new SlidingWindowCopier();
                }
                if (!_headerCopier.IsComplete()) {
                    int offset = _headerCopier.Copy(_input, 0, _input.Length);
                    if (_headerCopier.IsComplete()) {
                        _decompressInput.AppendRange(_input, offset, _input.Length);
                        _input = null;
                    }
                    else {
                        _input = null;
                        return;
                    }
                }
                if (_input != null && _input.Length > 0) {
                    _decompressInput.Append(_input);
                    _input = null;
                }
                if (_decompressor == null) {
                    _decompressor = CreateDecompressor(_decompressInput);
                    _decompressor.SetIncremental(true);
                    _decompressor.SetLenient(true);
                }
                byte[] buffer = new byte[BufferSize];
                while (_decompressor.Available() > 0) {
                    int count = _decompressor.Read(buffer, 0, buffer.Length);
                    if (count <= 0)
                        break;
                    SyncExtensions.WaitSync(WriteRangeAsync(buffer, 0, count));
                }
                _decompressInput.Compact();
            }
            catch (IOException ex) {
                throw new MailException(ex);
            }
        }

        /// <summary>
        /// Restores the default settings and releases the codec streams.
        /// </summary>
        public async Task ResetAsync()
        {
            // Restores the constructor defaults and closes each codec stream; an IOException from
            // any close is discarded so every remaining stream is still closed and its field
            // cleared. Contains no await.
            _autoFlush = true;
            _level = 4;
            Mode = 0;
            if (_compressor != null) {
                try {
                    _compressor.Close();
                }
                catch (IOException) {}
                _compressor = null;
            }
            if (_compressedData != null) {
                try {
                    _compressedData.Close();
                }
                catch (IOException) {}
                _compressedData = null;
            }
            if (_decompressor != null) {
                try {
                    _decompressor.Close();
                }
                catch (IOException) {}
                _decompressor = null;
            }
            if (_decompressInput != null) {
                try {
                    _decompressInput.Close();
                }
                catch (IOException) {}
                _decompressInput = null;
            }
            _headerCopier = null;
            _input = null;
            // The cache is emptied and collection turned off, so GetCachedBytes then returns no
            // data.
            _cache.ResetBuffer();
            _caching = false;
        }

        /// <summary>
        /// Restores the default settings and releases the codec streams.
        /// </summary>
        public void Reset()
        {
            // Synchronous twin of ResetAsync with identical steps.
            _autoFlush = true;
            _level = 4;
            Mode = 0;
            if (_compressor != null) {
                try {
                    _compressor.Close();
                }
                catch (IOException) {}
                _compressor = null;
            }
            if (_compressedData != null) {
                try {
                    _compressedData.Close();
                }
                catch (IOException) {}
                _compressedData = null;
            }
            if (_decompressor != null) {
                try {
                    _decompressor.Close();
                }
                catch (IOException) {}
                _decompressor = null;
            }
            if (_decompressInput != null) {
                try {
                    _decompressInput.Close();
                }
                catch (IOException) {}
                _decompressInput = null;
            }
            _headerCopier = null;
            _input = null;
            _cache.ResetBuffer();
            _caching = false;
        }

        /// <summary>
        /// Set the data to be processed next.
        /// </summary>
        public void SetInput(byte[] input)
        {
            // Stores the reference without copying; the next codec call consumes it and sets it to
            // null, so a second SetInput before processing replaces the first block.
            _input = input;
        }

        /// <summary>
        /// Retrieve the data to be processed next.
        /// </summary>
        public byte[] GetInput()
        {
            return _input;
        }

        /// <summary>
        /// Passes data to be written.
        /// </summary>
        private async Task WriteOutputAsync(byte[] data)
        {
            // Null or empty data is skipped; otherwise it is cached first when collecting, then
            // sent with WriteBytesAsync under the session's cancellation token.
            if (data != null && data.Length > 0) {
                if (_caching)
                    _cache.AppendBytes(data);
                if (_sink != null)
                    await _sink.WriteBytesAsync(data, GetCancellationToken()).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Passes a log message on.
        /// </summary>
        override public async Task LogAsync(int level, string message, CancellationToken cancellationToken)  
        {
            // Log messages go to the sink through ProcessNoOpAsync; without a sink they are
            // dropped.
            if (_sink != null)
                await _sink.ProcessNoOpAsync(level, message, cancellationToken).ConfigureAwait(false);
        }

        /// <summary>
        /// Blocks on the same forwarding call, using the session's cancellation token instead of a
        /// caller-supplied one.
        /// </summary>
        override public void Log(int level, string message)  
        {
            if (_sink != null)
                SyncExtensions.WaitSync(_sink.ProcessNoOpAsync(level, message, GetCancellationToken()));
        }

        /// <summary>
        /// Passes data to be written.
        /// </summary>
        private async Task WriteRangeAsync(byte[] data, int offset, int count)
        {
            // The range is copied into an exact-size chunk because the decompression loop
            // overwrites its scratch buffer on the next read; unlike WriteOutputAsync this uses
            // WriteThroughAsync.
            if (data != null && data.Length > 0 && count > 0) {
                byte[] chunk = new byte[count];
                Array.Copy(data, offset, chunk, 0, count);
                if (_caching)
                    _cache.AppendBytes(chunk);
                if (_sink != null)
                    await _sink.WriteThroughAsync(chunk, GetCancellationToken()).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Retrieve the output collected while finishing.
        /// </summary>
        public byte[] GetCachedBytes()
        {
            // Holds the output forwarded during the last collecting wrapper; each wrapper empties
            // it at its start, and Reset clears it.
            return _cache.ToArray();
        }

        /// <summary>
        /// Finishes compression while collecting the output.
        /// </summary>
        public async Task FinishAsync()
        {
            // Turns collection on, empties the cache, then runs a finishing flush; the finally
            // block turns collection off even when the flush throws, leaving any partial output
            // cached.
            try {
                _caching = true;
                _cache.ResetBuffer();
                await FlushAsync(true).ConfigureAwait(false);
            }
            finally {
                _caching = false;
            }
        }

        /// <summary>
        /// Finishes compression while collecting the output.
        /// </summary>
        public void Finish()
        {
            // Synchronous twin of FinishAsync around FinishStream.
            try {
                _caching = true;
                _cache.ResetBuffer();
                FinishStream(true);
            }
            finally {
                _caching = false;
            }
        }

        /// <summary>
        /// Decompresses the pending input while collecting the output.
        /// </summary>
        public async Task CloseAsync()
        {
            // Collects the output of one buffered decompression pass in the same way as
            // FinishAsync.
            try {
                _caching = true;
                _cache.ResetBuffer();
                await CloseCodecAsync().ConfigureAwait(false);
            }
            finally {
                _caching = false;
            }
        }

        /// <summary>
        /// Decompresses the pending input while collecting the output.
        /// </summary>
        public void Decode()
        {
            // Synchronous twin of CloseAsync around Decompress.
            try {
                _caching = true;
                _cache.ResetBuffer();
                Decompress();
            }
            finally {
                _caching = false;
            }
        }

    }
}
