/*
 * Compresses or decompresses in steps, in one of three formats chosen by SetFormat: raw, zlib or
 * gzip. For encoding, the caller stores input with SetInput and calls Encode. Bytes pass through a
 * format-specific compression stream into a MemoryWriteStream, and what it yields after each call
 * goes to the IBlobStore's Load. For decoding, Decode first runs a header parser over the input,
 * then queues the remaining bytes in a ReplayByteSource and reads them through a format-specific
 * FilterStream, passing each piece to the store's Save. The capture variants also collect every
 * emitted piece for GetCapturedBytes.
 */
using System.IO;
using System.Diagnostics;
using System.ComponentModel.Design;
using System.IO.Compression;

namespace XmlEncryption
{
    internal sealed class GzipProcessor : TcpConnection
    {
        /// <summary>
        /// Made on the first Decode for the current format and kept, so once its header is
        /// complete, later Decode calls go straight to decoding.
        /// </summary>
        private StreamStateMachine headerParser;
        public static int FormatRaw = 0;
        public static int FormatZlib = 1;
        public static int FormatGzip = 2;
        /// <summary>
        /// Defaults to FormatRaw. It must be set before the first Encode or Decode, because the
        /// encoder, decoder and header parser are built from it then and reused.
        /// </summary>
        public int format = 0;
        /// <summary>
        /// Set by SetInput and cleared once Encode or Decode takes it, so each input is used once.
        /// </summary>
        private byte[] pendingInput = null;
        private IBlobStore store = null;
        private MemoryWriteStream outputBuffer = null;
        private StreamAdapter encoder = null;
        private ReplayByteSource replaySource = null;
        private FilterStream decoder = null;
        /// <summary>
        /// True only inside EncodeWithCapture and DecodeWithCapture.
        /// </summary>
        private bool capturing = false;
        private ByteBuffer captured = new ByteBuffer();
        /// <summary>
        /// Passed to each new encoder's SetCompressionLevel; the default is 4.
        /// </summary>
        private int compressionLevel = 4;
        private bool flushOnWrite = false;
        public GzipProcessor(object target, object owner) : base(owner) {
            // Any other target is ignored; output then reaches only the capture buffer, when
            // capturing.
            if (target is IBlobStore)
            {
                this.store = (IBlobStore)target;
            }
        }
        public void SetFormat(int value)
        {
            this.format = value;
        }
        private FilterStream CreateDecoder(Stream source)
        {
            try
            {
                FilterStream result = null;
                // An unknown format leaves result null.
                if (format == FormatGzip)
                {
                    result = new GzipInputStream((StreamAdapter)source);
                }
                else if (format == FormatZlib)
                {
                    result = new CodecStream((StreamAdapter)source, false);
                    ((CodecStream)result).k(true);
                }
                else if (format == FormatRaw) result = new FilterStream((StreamAdapter)source);
                if (result != null) result.p(this.flushOnWrite);
                return result;
            }
            catch (IOException e)
            {
                throw new EngineException(e);
            }
        }
        private StreamAdapter CreateEncoder(Stream target)
        {
            CompressionOutputStream result = null;
            if (format == FormatGzip) result = new GzipOutputStream((StreamAdapter)target);
            else if (format == FormatZlib) result = new DeflateEncoder((StreamAdapter)target);
            else if (format == FormatRaw) result = new CompressionOutputStream((StreamAdapter)target);
            if (result != null)
            {
                result.SetFlushOnWrite(this.flushOnWrite);
                result.SetCompressionLevel(this.compressionLevel);
            }
            return (StreamAdapter)(Stream)new StreamWrapper(result);
        }

        public void Encode(bool final)
        {
            try
            {
                // One encoder serves a run of calls and is dropped after a final one, so the next
                // Encode starts a fresh compressed stream with its own header.
                if (this.encoder == null)
                {
                    if (this.outputBuffer == null)
                    {
                        this.outputBuffer = new MemoryWriteStream();
                    }
                    this.encoder = this.CreateEncoder(this.outputBuffer);
                }
                // Input already written leaves pendingInput null, so a repeat call without
                // SetInput writes nothing new.
                if (this.pendingInput != null && this.pendingInput.Length != 0)
                {
                    this.encoder.Write(this.pendingInput, 0, this.pendingInput.Length);
                    this.pendingInput = null;
                }
                // The final call flushes and finishes the encoder before output is collected
                // below, so the stream's ending is included.
                if (final)
                {
                    this.encoder.Flush();
                    this.encoder.Finish();
                    this.encoder = null;
                }
                // Output is collected after every call, final or not, so compressed bytes reach
                // the store as they are produced.
                byte[] output = this.outputBuffer.a();
                this.EmitEncoded(output);
                if (final)
                {
                    // After a final call, the buffer is dropped and the next Encode makes a new
                    // one.
                    this.outputBuffer = null;
                }
                else
                {
                    this.outputBuffer.e();
                }
            }
            catch (IOException e)
            {
                throw new EngineException(e);
            }
        }
        public void Decode()
        {
            try
            {
                if (this.replaySource == null)
                {
                    this.replaySource = new ReplayByteSource();
                }
                if (this.headerParser == null)
                {
                    // Gzip input gets a GzipHeaderParser, zlib a GzipTrailerParser that takes 2
                    // bytes, and raw a plain StreamStateMachine, which needs no bytes and is
                    // complete at once.
                    if (FormatGzip == this.format)
                    {
                        this.headerParser = new GzipHeaderParser();
                    }
                    else if (FormatZlib == this.format)
                    {
                        this.headerParser = new GzipTrailerParser();
                    }
                    else
                    {
                        this.headerParser = new StreamStateMachine();
                    }
                }
                if (!this.headerParser.IsComplete())
                {
                    // pendingInput must already be set by SetInput. consumed is how many of its
                    // bytes the header took, and the bytes from there on are queued for decoding.
                    int consumed = this.headerParser.Process(this.pendingInput, 0, this.pendingInput.Length);
                    if (this.headerParser.IsComplete())
                    {
                        this.replaySource.AppendRange(this.pendingInput, consumed, this.pendingInput.Length);
                        this.pendingInput = null;
                    }
                    else
                    {
                        // The parser took the whole input and still needs more, so Decode returns
                        // and waits for the next input.
                        this.pendingInput = null;
                        return;
                    }
                }
                if (this.pendingInput != null && this.pendingInput.Length != 0)
                {
                    this.replaySource.AppendBytes(this.pendingInput);
                    this.pendingInput = null;
                }
                // Made once and reused, so decompression state carries across inputs.
                if (this.decoder == null)
                {
                    this.decoder = this.CreateDecoder(this.replaySource);
                    this.decoder.e(true);
                    this.decoder.a(true);
                }
                // 1 MiB scratch buffer, reused by each Read.
                byte[] chunk = new byte[1048576];
                // Reads until decoder.Og() is no longer positive or Read returns nothing, handing
                // each piece on at once.
                while (this.decoder.Og() > 0)
                {
                    int read = this.decoder.Read(chunk, 0, chunk.Length);
                    if (read <= 0)
                    {
                        break;
                    }
                    this.EmitDecoded(chunk, 0, read);
                }
                // Lets the replay source drop what the decoder has read before the next input
                // arrives.
                this.replaySource.DiscardConsumed();
            }
            catch (IOException e)
            {
                throw new EngineException(e);
            }
        }


        public void SetInput(byte[] data)
        {
            pendingInput = data;
        }
        private void EmitEncoded(byte[] data)
        {
            // Null or empty output is skipped.
            if (data != null && data.Length != 0)
            {
                if (capturing)
                {
                    captured.J(data);
                }
                if (this.store != null)
                {
                    this.store.Load(data);
                }
            }
        }
        private void EmitDecoded(byte[] data, int offset, int count)
        {
            if (data != null && data.Length != 0 && count > 0)
            {
                // Copies only the decoded bytes, since chunk is overwritten by the next Read.
                byte[] copy = new byte[count];
                ArrayHelper.H(data, offset, copy, 0, count);
                if (capturing)
                {
                    captured.J(copy);
                }
                if (this.store != null)
                {
                    this.store.Save(copy);
                }
            }
        }
        public override void FireError(int code, string description)
        {
            // The error code and text go to the store's SetResult; without a store they are
            // dropped.
            if (store != null)
            {
                store.SetResult(code, description);
            }
        }
        public byte[] GetCapturedBytes()
        {
            return captured.p();
        }
        public void EncodeWithCapture()
        {
            try
            {
                // Capture is switched on and captured.b() called before the work, then switched
                // off in finally, so an exception cannot leave capturing on.
                capturing = true;
                captured.b();
                // Always a final call, ending the current compressed stream.
                Encode(true);
            }
            finally
            {
                capturing = false;
            }
        }
        public void DecodeWithCapture()
        {
            try
            {
                capturing = true;
                captured.b();
                // When Decode only gathers header bytes, nothing is emitted and nothing is added
                // to the capture.
                this.Decode();
            }
            finally
            {
                capturing = false;
            }
        }
    

    }
}
