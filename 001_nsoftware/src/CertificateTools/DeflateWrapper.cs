/*
 * Compresses and decompresses byte arrays in memory, using the same encoder and decoder types that
 * CompressionFilterStream uses for zlib mode. The compressor and decompressor are each built on
 * first use and then kept, so successive calls continue one stream instead of starting new ones.
 * Flush closes both.
 */
using System.IO;
using Asn1Support;

namespace CertificateTools {
internal class DeflateWrapper {
	private MemoryStream outputStream = null;
	private ByteStream inputStream = null;
	private _BlH compressor = null;
	private _OIe decompressor = null;
	private int compressionLevel = 4;

	public DeflateWrapper() {}

	public byte[] Compress(byte[] data) {
		return CompressRange(data, 0, data.Length);
	}

	/// <summary>
	/// After each write the compressor is flushed, the MemoryStream contents are returned and the
	/// stream is truncated to 0. Each call therefore returns only the bytes produced by that call.
	/// </summary>
	public byte[] CompressRange(byte[] data, int offset, int length) {
		try {
			if (outputStream == null) {
				outputStream = new MemoryStream();
				compressor = new _BlH(Asn1Support.ByteStream.FromStream(outputStream));
				compressor._OoE(true);
				compressor._QiE(compressionLevel);
			}
			compressor.WriteRange(data, offset, length);
			compressor.Flush();
			byte[] result = outputStream.ToArray();
			outputStream.SetLength(0);
			return result;
		} catch (IOException ex) {
			throw new NativeException(ex);
		}
	}

	/// <summary>
	/// Needs an earlier CompressRange call, since compressor is created there. Returns what
	/// outputStream holds after the close.
	/// </summary>
	public byte[] FinishCompression() {
		try {
			compressor.Close();
		} catch (IOException ex) {
			throw new NativeException(ex);
		}
		return outputStream.ToArray();
	}

	/// <summary>
	/// Reads in 2000-byte chunks until ReadDecompressed returns 0 or less, collecting the output.
	/// </summary>
	public byte[] Decompress(byte[] data, int offset, int length) {
		SetInput(data, offset, length);
		byte[] chunk = new byte[2000];
		ByteBuffer2 result = new ByteBuffer2();
		int read;
		while ((read = ReadDecompressed(chunk, 0, chunk.Length)) > 0) {
			result._fBg(chunk, 0, read);
		}
		return result._abG();
	}

	/// <summary>
	/// The first call builds the source stream and the decompressor. Later calls append to that
	/// stream, so the decompressor continues from where it stopped.
	/// </summary>
	public void SetInput(byte[] data, int offset, int length) {
		try {
			if (inputStream == null) {
				inputStream = new ByteStream(StringUtil._cQj(data, offset, length));
				decompressor = new _OIe(inputStream);
				decompressor._ihI(true);
				decompressor._Qeg(true);
			} else {
				inputStream.WriteRange(data, offset, length);
			}
		} catch (IOException ex) {
			throw new NativeException(ex);
		}
	}

	public int ReadDecompressed(byte[] buffer, int offset, int length) {
		try {
			return decompressor.ReadRange(buffer, offset, length);
		} catch (IOException ex) {
			throw new NativeException(ex);
		}
	}

	public void Flush() {
		try {
			if (compressor != null) {
				compressor.Close();
			}
			if (decompressor != null) {
				decompressor.Close();
			}
		} catch (IOException ex) {
			throw new NativeException(ex);
		}
	}

	public void SetCompressionLevel(int level) {
		compressionLevel = level;
	}
} // DeflateWrapper
} // end of namespace CertificateTools
