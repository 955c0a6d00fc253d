/*
 * Compresses or decompresses data pushed in chunks, in raw, zlib or gzip framing chosen by Mode. A
 * caller stores a chunk with SetPendingInput, then calls FinishEncoding or FinishDecoding. These
 * build the encoder or decoder and its buffer on first use and keep them until a final encode or
 * Reset. Output goes to the owner when it implements IBufferSink. It also goes into result while
 * CompleteEncoding or CompleteDecoding runs, so GetResult returns that call's output.
 */
using System.IO;
using Asn1Support;

namespace CertificateTools {
internal class CompressionFilterStream : ExpectSession {
	public static int ModeRaw = 0;
	public static int ModeZlib = 1;
	public static int ModeGzip = 2;
	public int Mode;
	private byte[] pendingInput;
	private IBufferSink sink;
	private ResettableStream encodedOutput;
	private Asn1Support.ByteStream encoder;
	private PeekableStreamBuffer decodeInput;
	private _i0F decoder;
	private bool collectResult = false;
	private FixedLengthReader headerReader;
	private string headerName = "";
	private ByteBuffer2 result = new ByteBuffer2();
	private int compressionLevel = 4;
	private bool autoFlush = true;

	public CompressionFilterStream(object owner, object session) : base(session) {
		if (owner is IBufferSink) {
			sink = (IBufferSink) owner;
		}
	}

	public int GetCompressionLevel() {
		return compressionLevel;
	}

	public void SetCompressionLevel(int level) {
		compressionLevel = level;
	}

	public bool GetAutoFlush() {
		return autoFlush;
	}

	public void SetAutoFlush(bool value) {
		autoFlush = value;
	}

	public int GetMode() {
		return Mode;
	}

	public void SetMode(int value) {
		Mode = value;
	}

	/// <summary>
	/// Returns null when Mode is none of the three modes. The autoFlush setting is applied to
	/// whichever decoder is built.
	/// </summary>
	private _i0F CreateDecoder(Stream stream) {
		try {
			_i0F created = null;
			if (Mode == ModeGzip) {
				created = new _Yk(Asn1Support.ByteStream.FromStream(stream));
			} else if (Mode == ModeZlib) {
				created = new _OIe(Asn1Support.ByteStream.FromStream(stream), false);
				((_OIe) created)._OGG(true);
			} else if (Mode == ModeRaw) {
				created = new _i0F(Asn1Support.ByteStream.FromStream(stream));
			}
			if (created != null) {
				created._Qeg(autoFlush);
			}
			return created;
		} catch (IOException ex) {
			throw new NativeException(ex);
		}
	}

	public Asn1Support.ByteStream WrapForDecoding(Asn1Support.ByteStream stream) {
		_i0F created = CreateDecoder(Asn1Support.ByteStream.ToStream(stream));
		// The calls made here on gzip and zlib decoders ignore IOException, so the wrapped stream
		// is returned even if they fail.
		if (created is _Yk) {
			try {
				((_Yk) created)._tZF(headerName);
			} catch (IOException ) {
			}
		} else if (created is _OIe) {
			try {
				((_OIe) created)._A3e();
			} catch (IOException ) {
			}
		}
		return Asn1Support.ByteStream.FromStream(new ReadOnlyWrapper(created));
	}

	private Asn1Support.ByteStream CreateEncoder(Stream stream) {
		DeflateStream2 created = null;
		if (Mode == ModeGzip) {
			created = new _28A(Asn1Support.ByteStream.FromStream(stream));
		} else if (Mode == ModeZlib) {
			created = new _BlH(Asn1Support.ByteStream.FromStream(stream));
		} else if (Mode == ModeRaw) {
			created = new DeflateStream2(Asn1Support.ByteStream.FromStream(stream));
		}
		if (created != null) {
			created._OoE(autoFlush);
			created._QiE(compressionLevel);
		}
		return Asn1Support.ByteStream.FromStream(new WriteWrapper(created));
	}

	public Asn1Support.ByteStream WrapForEncoding(Asn1Support.ByteStream stream) {
		return CreateEncoder(Asn1Support.ByteStream.ToStream(stream));
	}

	public void FinishEncoding(bool final) {
		try {
			if (encoder == null) {
				if (encodedOutput == null) {
					encodedOutput = new ResettableStream();
				}
				encoder = CreateEncoder(Asn1Support.ByteStream.ToStream(encodedOutput));
			}
			if (pendingInput != null && pendingInput.Length > 0) {
				encoder.WriteRange(pendingInput, 0, pendingInput.Length);
				pendingInput = null;
			}
			// Flushing and closing before the copy means a final call also emits whatever the
			// flush and close write. A non-final call keeps the encoder open for later chunks.
			if (final) {
				encoder.Flush();
				encoder.Close();
				encoder = null;
			}
			byte[] encoded = encodedOutput.CopyBytes();
			OutputEncoded(encoded);
			// A non-final call resets the buffer, so the next call emits only new output. A final
			// call drops it, so the next encode starts a fresh stream.
			if (final) {
				encodedOutput = null;
			} else {
				encodedOutput.Reset();
			}
		} catch (IOException ex) {
			throw new NativeException(ex);
		}
	}

	public void FinishDecoding() {
		try {
			if (decodeInput == null) {
				decodeInput = new PeekableStreamBuffer();
			}
			if (headerReader == null) {
				// Gzip input starts with GzipHeaderReader and zlib input with TwoByteReader. Other
				// modes get a base reader that needs no bytes, so its IsDone is already true.
				if (ModeGzip == Mode) {
					headerReader = new GzipHeaderReader();
				} else if (ModeZlib == Mode) {
					headerReader = new TwoByteReader();
				} else {
					headerReader = new FixedLengthReader();
				}
			}
			byte[] chunk;
			// While the header is incomplete, the chunk goes to the header reader. If the header
			// ends inside the chunk, the bytes from offset used are handed to decodeInput.
			// Otherwise the method returns and waits for more input.
			if (!headerReader.IsDone()) {
				int used = headerReader.ConsumeInput(pendingInput, 0, pendingInput.Length);
				if (headerReader.IsDone()) {
					decodeInput.AppendRange(pendingInput, used, pendingInput.Length);
					pendingInput = null;
				} else {
					pendingInput = null;
					return;
				}
			}
			if (pendingInput != null && pendingInput.Length > 0) {
				decodeInput.AppendBytes(pendingInput);
				pendingInput = null;
			}
			if (decoder == null) {
				decoder = CreateDecoder(decodeInput);
				decoder._ihI(true);
				decoder._b6H(true);
			}
			// chunk is reused on every pass, which is why OutputDecoded copies each slice before
			// passing it on.
			chunk = new byte[_xaC];
			while (decoder.AvailableBytes() > 0) {
				int read = decoder.ReadRange(chunk, 0, chunk.Length);
				if (read <= 0) {
					break;
				}
				OutputDecoded(chunk, 0, read);
			}
			// Drops the bytes the decoder has already read from decodeInput, so the buffer does
			// not keep growing across calls.
			decodeInput.DiscardRead();
		} catch (IOException ex) {
			throw new NativeException(ex);
		}
	}

	/// <summary>
	/// Restores the default settings: raw mode, level 4 and autoFlush on. Each stream is closed,
	/// and an IOException is ignored so one failed close does not stop the rest of the cleanup.
	/// </summary>
	public void Reset() {
		autoFlush = true;
		compressionLevel = 4;
		Mode = 0;
		if (encoder != null) {
			try {
				encoder.Close();
			} catch (IOException ) {
			}
			encoder = null;
		}
		if (encodedOutput != null) {
			try {
				encodedOutput.Close();
			} catch (IOException ) {
			}
			encodedOutput = null;
		}
		if (decoder != null) {
			try {
				decoder.Close();
			} catch (IOException ) {
			}
			decoder = null;
		}
		if (decodeInput != null) {
			try {
				decodeInput.Close();
			} catch (IOException ) {
			}
			decodeInput = null;
		}
		headerReader = null;
		pendingInput = null;
		result._3vf();
		collectResult = false;
	}

	public void SetPendingInput(byte[] data) {
		pendingInput = data;
	}

	public byte[] GetPendingInput() {
		return pendingInput;
	}

	private void OutputEncoded(byte[] data) {
		if (data != null && data.Length > 0) {
			if (collectResult) {
				result._j6j(data);
			}
			if (sink != null) {
				sink.AppendRaw(data);
			}
		}
	}

	private void OutputDecoded(byte[] data, int offset, int length) {
		if (data != null && data.Length > 0 && length > 0) {
			byte[] copy = new byte[length];
			ArrayUtil._V1e(data, offset, copy, 0, length);
			if (collectResult) {
				result._j6j(copy);
			}
			if (sink != null) {
				sink.AppendEncoded(copy);
			}
		}
	}

	public override void OnError(int code, string description) {
		if (sink != null) {
			sink.SetError(code, description);
		}
	}

	public byte[] GetResult() {
		return result._abG();
	}

	/// <summary>
	/// The finally clears collectResult even when encoding throws, so later chunk calls do not add
	/// to result.
	/// </summary>
	public void CompleteEncoding() {
		try {
			collectResult = true;
			result._3vf();
			FinishEncoding(true);
		} finally {
			collectResult = false;
		}
	}

	public void CompleteDecoding() {
		try {
			collectResult = true;
			result._3vf();
			FinishDecoding();
		} finally {
			collectResult = false;
		}
	}
} // CompressionFilterStream
} // end of namespace CertificateTools
