using System;

using System.IO;
using System.Runtime.InteropServices;
using SBBaseClasses;
using SBUtils;
using SBSSLCommon;
using SBConstants;
using SBBufferUtils;
using SBStrUtils;
using SBStreams;

using TSBInteger = System.Int64;


namespace SBDynStruct
{
	public partial class TElDynStruct : TSBDisposableBase
	{
	/// <summary>
	/// Shared cursor for every read and write helper; its Position decides where the next field and
	/// its padding go.
	/// </summary>
	protected internal MemoryStream FMemStrm;
	/// <summary>
	/// Slot width used when FAlignment is not 1 and padding mode is off; the constructor leaves it
	/// at 0.
	/// </summary>
	protected internal int FMaxFieldLength;
	protected internal int FAlignment;
	protected internal int FPointerSize;
	protected internal int FLongIntSize;
	protected internal bool FAnsiCPaddingMode;
	/// <summary>
	/// -1 means the size has not been measured yet; GetSize fills it in by serializing once.
	/// </summary>
	protected internal int FSize;
	protected internal IntPtr FPtr;
	protected internal byte[]  FBuf;
	/// <summary>
	/// Pins FBuf while FPtr is nonzero, so a nonzero FPtr is the marker that Free is still owed.
	/// </summary>
	protected internal GCHandle FHandle;

	protected internal void FreeNativeObjects()
	{
		// Resetting FPtr after Free makes a second call do nothing.
		if (!IntPtr.Zero.Equals(FPtr))
		{
			FHandle.Free();
			FPtr = IntPtr.Zero;
		}
	}

	/// <summary>
	/// With alignment 1 a field takes exactly Len bytes; otherwise it takes at least
	/// FMaxFieldLength, e.g. Len 4 with FMaxFieldLength 8 gives an 8-byte slot.
	/// </summary>
	protected internal int GetReadLen(int Len)
	{
		int Result;
		if (FAlignment == 1)
		{
			Result = Len;
		}
		else
		{
			Result = (int)SBUtils.__Global.Max(FMaxFieldLength, Len);
		}
		return Result;
	}

	protected internal void WriteBuf(byte[]  Buf)
	{
		FMemStrm.Write(Buf, 0, Buf != null? Buf.Length : 0);
	}

	protected internal byte[]  ReadBuf(int Len)
	{
		byte[]  Result = null;
		SBUtils.__Global.SetLength(ref Result, Len);
		// The count returned by Read is not checked, so the buffer is always Len long.
		FMemStrm.Read(Result, 0, Len);
		return Result;
	}

	protected internal void ReadBuf(ref byte[]  Arr, int Len)
	{
		FMemStrm.Read(Arr, 0, Len);
	}

	/// <summary>
	/// In padding mode a byte needs no alignment and takes one byte; otherwise it fills a
	/// GetReadLen(1) slot with the value in its first byte.
	/// </summary>
	protected internal void WriteByte(byte Value)
	{
		byte[]  Buf=null;
		if (FAnsiCPaddingMode)
		{
			SBUtils.__Global.SetLength(ref Buf, 1);
			Buf[0] = Value;
			WriteBuf(Buf);
			SBUtils.__Global.ReleaseArray(ref Buf);
		}
		else
		{
			SBUtils.__Global.SetLength(ref Buf, GetReadLen(1));
			Buf[0] = Value;
			WriteBuf(Buf);
			SBUtils.__Global.ReleaseArray(ref Buf);
		}
	}

	protected internal byte ReadByte()
	{
		byte Result;
		byte[]  TmpBuf;
		if (FAnsiCPaddingMode)
		{
			TmpBuf = ReadBuf(1);
			Result = TmpBuf[0];
			SBUtils.__Global.ReleaseArray(ref TmpBuf);
		}
		else
		{
			TmpBuf = ReadBuf(GetReadLen(1));
			Result = TmpBuf[0];
			SBUtils.__Global.ReleaseArray(ref TmpBuf);
		}
		return Result;
	}

	/// <summary>
	/// Padding mode first pads the stream to a multiple of 4, e.g. position 5 gets 3 filler bytes,
	/// then writes the four bytes low byte first.
	/// </summary>
	protected internal void WriteInt(int Value)
	{
		byte[]  Buf;
		if (FAnsiCPaddingMode)
		{
			WriteSlop(4);
			Buf = SBBufferUtils.__Global.NewByteArray(4);
			Buf[3] = (byte)((Value >> 24) & 0xff);
			Buf[2] = (byte)((Value >> 16) & 0xff);
			Buf[1] = (byte)((Value >> 8) & 0xff);
			Buf[0] = (byte)(Value & 0xff);
			WriteBuf(Buf);
			SBUtils.__Global.ReleaseArray(ref Buf);
		}
		else
		{
			Buf = SBBufferUtils.__Global.NewByteArray(GetReadLen(4));
			Buf[3] = (byte)((Value >> 24) & 0xff);
			Buf[2] = (byte)((Value >> 16) & 0xff);
			Buf[1] = (byte)((Value >> 8) & 0xff);
			Buf[0] = (byte)(Value & 0xff);
			WriteBuf(Buf);
			SBUtils.__Global.ReleaseArray(ref Buf);
		}
	}

	/// <summary>
	/// Size 4 keeps only the low 32 bits; any size other than 4 or 8 writes nothing, and
	/// ReadLongInt then returns 0 without consuming bytes.
	/// </summary>
	protected internal void WriteLongInt(TSBInteger Value)
	{
		if (FLongIntSize == 8)
		{
			WriteInt64(Value);
		}
		else
			if (FLongIntSize == 4)
			{
				WriteInt((int)Value);
			}
	}

	protected internal TSBInteger ReadLongInt()
	{
		TSBInteger Result;
		if (FLongIntSize == 4)
		{
			Result = (TSBInteger)ReadInt();
		}
		else
			if (FLongIntSize == 8)
			{
				Result = ReadInt64();
			}
			else
			{
				Result = 0;
			}
		return Result;
	}

	protected internal void WriteInt64(TSBInteger Value)
	{
		byte[]  Buf;
		if (FAnsiCPaddingMode)
		{
			WriteSlop(8);
			Buf = SBBufferUtils.__Global.NewByteArray(8);
			Buf[7] = (byte)((Value >> 56) & 0xff);
			Buf[6] = (byte)((Value >> 48) & 0xff);
			Buf[5] = (byte)((Value >> 40) & 0xff);
			Buf[4] = (byte)((Value >> 32) & 0xff);
			Buf[3] = (byte)((Value >> 24) & 0xff);
			Buf[2] = (byte)((Value >> 16) & 0xff);
			Buf[1] = (byte)((Value >> 8) & 0xff);
			Buf[0] = (byte)(Value & 0xff);
			WriteBuf(Buf);
			SBUtils.__Global.ReleaseArray(ref Buf);
		}
		else
		{
			Buf = SBBufferUtils.__Global.NewByteArray(GetReadLen(8));
			Buf[7] = (byte)((Value >> 56) & 0xff);
			Buf[6] = (byte)((Value >> 48) & 0xff);
			Buf[5] = (byte)((Value >> 40) & 0xff);
			Buf[4] = (byte)((Value >> 32) & 0xff);
			Buf[3] = (byte)((Value >> 24) & 0xff);
			Buf[2] = (byte)((Value >> 16) & 0xff);
			Buf[1] = (byte)((Value >> 8) & 0xff);
			Buf[0] = (byte)(Value & 0xff);
			WriteBuf(Buf);
			SBUtils.__Global.ReleaseArray(ref Buf);
		}
	}

	/// <summary>
	/// Padding mode writes the bytes as they are. Otherwise arrays no longer than FMaxFieldLength
	/// fill one slot, and longer ones grow by Length % FAlignment, e.g. length 10 with alignment 4
	/// gives 10 + 2 = 12 bytes. ReadArray repeats this arithmetic, so its Len must equal the
	/// written length.
	/// </summary>
	protected internal void WriteArray(byte[]  Value)
	{
		if (FAnsiCPaddingMode)
		{
			WriteBuf(Value);
		}
		else
		{
			byte[]  Buf;
			if ((FAlignment != 1) && ((Value != null? Value.Length : 0) <= FMaxFieldLength))
			{
				Buf = SBBufferUtils.__Global.NewByteArray(FMaxFieldLength);
			}
			else
			{
				Buf = SBBufferUtils.__Global.NewByteArray((Value != null? Value.Length : 0) + (Value != null? Value.Length : 0) % FAlignment);
			}
			SBBufferUtils.__Global.SBMove(Value, 0, Buf, 0, Value != null? Value.Length : 0);
			WriteBuf(Buf);
			SBUtils.__Global.ReleaseArray(ref Buf);
		}
	}

	protected internal byte[]  ReadArray(int Len)
	{
		byte[]  Result;
		if (FAnsiCPaddingMode)
		{
			Result = ReadBuf(Len);
		}
		else
		{
			int RLen;
			if (FAlignment == 1)
			{
				RLen = Len;
			}
			else
				if (Len <= FMaxFieldLength)
				{
					RLen = FMaxFieldLength;
				}
				else
				{
					RLen = Len + Len % FAlignment;
				}
			byte[]  Buf = ReadBuf(RLen);
			Result = SBStrUtils.__Global.SBCopy(Buf, 0, Len);
			SBUtils.__Global.ReleaseArray(ref Buf);
		}
		return Result;
	}

	protected internal void WritePtr(IntPtr Value)
	{
		if (FPointerSize == 4)
		{
			WriteInt(Value.ToInt32());
		}
		else
			if (FPointerSize == 8)
			{
				WriteInt64(Value.ToInt64());
			}
	}

	/// <summary>
	/// OldPtr is not used. A 4-byte value is sign-extended into the Int64 and cast back to int; any
	/// other pointer size throws here, whereas WritePtr writes nothing.
	/// </summary>
	protected internal IntPtr ReadPtr(IntPtr OldPtr)
	{
		TSBInteger I;
		if (FPointerSize == 4)
		{
			I = ReadInt();
		}
		else
			if (FPointerSize == 8)
			{
				I = ReadInt64();
			}
			else
			{
				throw new ESecureBlackboxError("Unknown bitness");
			}
		IntPtr Result = default(IntPtr);
		if (FPointerSize == 4)
		{
			Result = new IntPtr((int)I);
		}
		else
			if (FPointerSize == 8)
			{
				Result = new IntPtr(I);
			}
		return Result;
	}

	protected internal IntPtr ReadPtr()
	{
		IntPtr Result = ReadPtr(IntPtr.Zero);
		return Result;
	}

	/// <summary>
	/// The nested struct takes this struct's layout settings before serializing, so its bytes match
	/// the outer layout; in padding mode the outer stream is first aligned to the nested
	/// MaxFieldLength.
	/// </summary>
	protected internal void WriteStruct(TElDynStruct Value)
	{
		Value.Alignment = Alignment;
		Value.PointerSize = PointerSize;
		Value.LongIntSize = LongIntSize;
		byte[]  StructBuf = Value.Serialize();
		if (FAnsiCPaddingMode)
		{
			WriteSlop(Value.MaxFieldLength);
		}
		WriteArray(StructBuf);
		SBUtils.__Global.ReleaseArray(ref StructBuf);
	}

	/// <summary>
	/// Settings are copied before Value.Size is read, because Size may serialize Value to measure
	/// it, and that measurement uses those settings.
	/// </summary>
	protected internal void ReadStruct(TElDynStruct Value)
	{
		Value.Alignment = Alignment;
		Value.PointerSize = PointerSize;
		Value.LongIntSize = LongIntSize;
		if (FAnsiCPaddingMode)
		{
			ReadSlop(Value.MaxFieldLength);
		}
		byte[]  Buf = ReadArray(Value.Size);
		Value.Deserialize(Buf);
		SBUtils.__Global.ReleaseArray(ref Buf);
	}

	/// <summary>
	/// The size is cached after the first call, so later changes to the layout properties do not
	/// change the result.
	/// </summary>
	protected internal int GetSize()
	{
		if (FSize < 0)
		{
			byte[]  Buf = Serialize();
			FSize = Buf != null? Buf.Length : 0;
			SBUtils.__Global.ReleaseArray(ref Buf);
		}
		int Result = FSize;
		return Result;
	}

	/// <summary>
	/// The parameter hides the Alignment property. It pads the stream up to the next multiple, e.g.
	/// position 6 with alignment 4 writes 2 bytes; alignments below 2 add nothing.
	/// </summary>
	protected internal void WriteSlop(int Alignment)
	{
		if (Alignment < 2)
		{
			return;
		}
		int N = (int)(FMemStrm.Position % Alignment);
		if (N == 0)
		{
			return;
		}
		int ptr = Alignment - N;
		byte[]  Buf = SBBufferUtils.__Global.NewByteArray(ptr);
		WriteBuf(Buf);
	}

	/// <summary>
	/// Skips the same filler count that WriteSlop would write at this position.
	/// </summary>
	protected internal void ReadSlop(int Alignment)
	{
		if (Alignment < 2)
		{
			return;
		}
		int N = (int)(FMemStrm.Position % Alignment);
		if (N == 0)
		{
			return;
		}
		int ptr = Alignment - N;
		byte[]  Buf = ReadBuf(ptr);
	}

	protected internal virtual void DoSerialize()
	{
	}

	protected internal virtual void DoDeserialize()
	{
	}

	public TElDynStruct(int Alignment, int PointerSize, int LongIntSize, bool AnsiCPaddingMode)
	{
		FMemStrm = new MemoryStream();
		FAlignment = Alignment;
		FPointerSize = PointerSize;
		FLongIntSize = LongIntSize;
		FAnsiCPaddingMode = AnsiCPaddingMode;
		FSize = -1;
	}

	/// <summary>
	/// Releases any pinned buffer before base cleanup.
	/// </summary>
	public override void Destroy()
	{
		object Strm = FMemStrm;
		SBUtils.__Global.FreeAndNil(ref Strm);
		FMemStrm = (MemoryStream)Strm;
		FreeNativeObjects();
		base.Destroy();
	}

	/// <summary>
	/// SetLength(0) drops the previous content so that DoSerialize starts from an empty stream; the
	/// stream is rewound again afterwards.
	/// </summary>
	public byte[]  Serialize()
	{
		byte[]  Result = SBUtils.__Global.EmptyArray();
		FMemStrm.SetLength(0);
		DoSerialize();
		FMemStrm.Position = 0;
		Result = ReadBuf((int)SBStreams.__Global.StreamSize(FMemStrm));
		FMemStrm.Position = 0;
		return Result;
	}

	/// <summary>
	/// Replaces the stream content with Buf and rewinds it so DoDeserialize reads from the first
	/// field.
	/// </summary>
	public void Deserialize(byte[]  Buf)
	{
		FMemStrm.SetLength(0);
		WriteBuf(Buf);
		FMemStrm.Position = 0;
		DoDeserialize();
	}

	/// <summary>
	/// Only works after GetPointer, and it re-reads the pinned FBuf, so bytes changed through that
	/// pointer are parsed back.
	/// </summary>
	public void Deserialize()
	{
		if (!IntPtr.Zero.Equals(FPtr))
		{
			Deserialize(FBuf);
		}
		else
		{
			throw new ESecureBlackboxError("No internal data to deserialize");
		}
	}

	/// <summary>
	/// Any earlier pin is released first, so a pointer from a previous call must not be used after
	/// this one.
	/// </summary>
	public IntPtr GetPointer()
	{
		if (!IntPtr.Zero.Equals(FPtr))
		{
			FreeNativeObjects();
		}
		FBuf = Serialize();
		FHandle = GCHandle.Alloc(FBuf, GCHandleType.Pinned);
		FPtr = Marshal.UnsafeAddrOfPinnedArrayElement(FBuf as Array, 0);
		IntPtr Result = FPtr;
		return Result;
	}

	public int MaxFieldLength
	{
		get {
			return FMaxFieldLength;
		}
	}

	public int Alignment
	{
		get {
			return FAlignment;
		}
		set {
			FAlignment = value;
		}
	}

	public int PointerSize
	{
		get {
			return FPointerSize;
		}
		set {
			FPointerSize = value;
		}
	}

	public int LongIntSize
	{
		get {
			return FLongIntSize;
		}
		set {
			FLongIntSize = value;
		}
	}

	public bool AnsiCPaddingMode
	{
		get {
			return FAnsiCPaddingMode;
		}
		set {
			FAnsiCPaddingMode = value;
		}
	}

	public int Size
	{
		get {
			return GetSize();
		}
	}

	public byte[]  Buffer
	{
		get {
			return FBuf;
		}
	}

}
}

namespace SBDynStruct
{
	public class __Global
	{
		public static IntPtr NullPtr()
		{
			IntPtr Result;
			Result = IntPtr.Zero;
			return Result;
		}

		/// <summary>
		/// The array stays pinned until FreePointer is called with the returned value.
		/// </summary>
		public static TSBArrayPointer GetArrayPtr(byte[]  Buf)
		{
			TSBArrayPointer Result = default(TSBArrayPointer);
			Result.Handle = GCHandle.Alloc(Buf, GCHandleType.Pinned);
			Result.Ptr = Marshal.UnsafeAddrOfPinnedArrayElement(Buf as Array, 0);
			return Result;
		}

		public static void FreePointer(ref TSBArrayPointer Value)
		{
			// A zero Ptr means nothing was pinned, so Free is skipped.
			if (!IntPtr.Zero.Equals(Value.Ptr))
			{
				Value.Handle.Free();
			}
		}
	}
}
