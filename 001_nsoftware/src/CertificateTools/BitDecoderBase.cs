/*
 * Holds the state shared by stream decoders. A caller installs an input window with SetInput or
 * SetInputRange. A subclass's Decode takes bytes through ReadInputByte and moves State through the
 * Start, Body, End and Finished constants. Output is read through Bits, and ReadCounted adds each
 * read to TotalBytes.
 */
using Asn1Support;

namespace CertificateTools {
internal abstract class BitDecoderBase {
	internal const int StateStart = 0;
	internal const int StateBody = 1;
	internal const int StateEnd = 2;
	internal const int StateFinished = 3;
	internal const int MaxUInt16 = 65535;
	internal const int FirstLengthCode = 257;
	public const int DefaultBufferSize = 1000;
	internal byte[] OutputBuffer;
	internal int BlockIndex;
	internal int SubBlockIndex;
	internal byte[] Input = null;
	internal int InputPos = 0;
	internal int InputEnd = 0;
	internal long TotalBytes = 0L;
	internal _3CG Bits;
	internal int State;
	internal static short SentinelValue = -1;

	public abstract int Decode(byte[] buffer, int offset, int length);

	/// <summary>
	/// Returns to StateStart with a zero byte count and both indexes at 1. The input window is left
	/// as it is.
	/// </summary>
	public virtual void Reset() {
		State = 0;
		TotalBytes = 0L;
		Bits._XNJ();
		BlockIndex = 1;
		SubBlockIndex = 1;
	}

	public long GetTotalBytes() {
		return TotalBytes;
	}

	public bool IsInputExhausted() {
		return InputPos == InputEnd && Bits._NS();
	}

	public bool IsEnded() {
		return State == 2 && Bits._NS();
	}

	public bool IsAtStart() {
		return State == 0 && Bits._NS();
	}

	public int ReadCounted(byte[] buffer, int offset, int length) {
		int read = Bits._QVb(buffer, offset, length);
		TotalBytes += read;
		return read;
	}

	/// <summary>
	/// When Bits._xo is positive, Bits is given (0, 3), then a _gBG call, then (0, 16) and (65535,
	/// 16). The values 0 and 65535 are bitwise complements in 16 bits. Bytes read here are not
	/// added to TotalBytes.
	/// </summary>
	public int FlushAndRead(byte[] buffer, int offset, int length) {
		if (Bits._xo > 0) {
			Bits._ImE(0, 3);
			Bits._gBG();
			Bits._ImE(0, 16);
			Bits._ImE(MaxUInt16, 16);
		}
		return Bits._QVb(buffer, offset, length);
	}

	public void SetInput(byte[] data) {
		SetInputRange(data, 0, data.Length);
	}

	/// <summary>
	/// InputEnd is exclusive: offset 4 and length 10 let ReadInputByte return indexes 4 through 13.
	/// </summary>
	public void SetInputRange(byte[] data, int offset, int length) {
		Input = data;
		InputPos = offset;
		InputEnd = offset + length;
	}

	public void SetStateBody() {
		State = 1;
	}

	public void SetStateFinished() {
		State = 3;
	}

	internal int ReadInputByte() {
		if (InputPos < InputEnd) {
			// Returns 0 to 255, or -1 once the input window is exhausted.
			return Input[InputPos++] & 255;
		}
		return -1;
	}

	protected BitDecoderBase() {}
} // BitDecoderBase
} // end of namespace CertificateTools
