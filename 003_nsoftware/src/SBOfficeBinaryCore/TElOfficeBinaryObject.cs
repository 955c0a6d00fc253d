using System;
using System.IO;
using System.Text;
using SBOfficeCommon;

namespace SBOfficeBinaryCore
{
	/// <summary>
	/// Base of the binary office records (absent from the first commit, written from its callers): little-endian
	/// integer fields, versions (major, minor as two 16-bit values) and the strings of [MS-OFFCRYPTO]: a
	/// null-terminated UTF-16 string (...Ptr) and length-prefixed UTF-16/UTF-8 strings padded to 4 bytes.
	/// </summary>
	public abstract class TElOfficeBinaryObject : SBBaseClasses.TSBDisposableBase
	{
		public abstract void LoadFromStream(Stream Stream);

		public abstract void SaveToStream(Stream Stream);

		static byte[] ReadExact(Stream Stream, int Count)
		{
			byte[] Buf = new byte[Count];
			if (Stream.Read(Buf, 0, Count) != Count)
				throw new EElOfficeReadError(733954, "Failed to read value");
			return Buf;
		}

		protected internal byte ReadUInt8(Stream Stream) { return ReadExact(Stream, 1)[0]; }

		protected internal ushort ReadUInt16(Stream Stream) { return (ushort)__Global.BufferToInt32(ReadExact(Stream, 2), 0, 2); }

		protected internal uint ReadUInt32(Stream Stream) { return (uint)__Global.BufferToInt32(ReadExact(Stream, 4), 0); }

		protected internal int ReadInt32(Stream Stream) { return __Global.BufferToInt32(ReadExact(Stream, 4), 0); }

		protected internal void GetBytes8(Stream Stream, byte Value) { Stream.WriteByte(Value); }

		protected internal void GetBytes16(Stream Stream, ushort Value) { Stream.Write(new byte[] { (byte)Value, (byte)(Value >> 8) }, 0, 2); }

		protected internal void GetBytes32(Stream Stream, uint Value)
		{
			byte[] Buf = new byte[4];
			__Global.UInt32ToBuffer(ref Buf, 0, Value);
			Stream.Write(Buf, 0, 4);
		}

		protected internal void WriteInt32(Stream Stream, int Value) { GetBytes32(Stream, (uint)Value); }

		protected internal TSBOfficeVersion ReadVersion(Stream Stream)
		{
			TSBOfficeVersion Result = new TSBOfficeVersion();
			Result.Major = ReadUInt16(Stream);
			Result.Minor = ReadUInt16(Stream);
			return Result;
		}

		protected internal void WriteVersion(Stream Stream, TSBOfficeVersion Version)
		{
			GetBytes16(Stream, Version.Major);
			GetBytes16(Stream, Version.Minor);
		}

		protected internal string ReadUnicodeStringPtr(Stream Stream)
		{
			StringBuilder Result = new StringBuilder();
			ushort C;
			while ((C = ReadUInt16(Stream)) != 0)
				Result.Append((char)C);
			return Result.ToString();
		}

		protected internal void WriteUnicodeStringPtr(Stream Stream, string Value)
		{
			byte[] Buf = Encoding.Unicode.GetBytes((Value ?? "") + "\0");
			Stream.Write(Buf, 0, Buf.Length);
		}

		string ReadPadded(Stream Stream, Encoding Enc)
		{
			uint Len = ReadUInt32(Stream);
			if (Len > SBStreams.__Global.StreamBytesRemaining(Stream))
				throw new EElOfficeReadError(733954, "Failed to read value");
			string Result = Enc.GetString(ReadExact(Stream, (int)Len));
			if (Len % 4 != 0)
				ReadExact(Stream, (int)(4 - Len % 4));
			return Result;
		}

		void WritePadded(Stream Stream, Encoding Enc, string Value)
		{
			byte[] Buf = Enc.GetBytes(Value ?? "");
			GetBytes32(Stream, (uint)Buf.Length);
			Stream.Write(Buf, 0, Buf.Length);
			if (Buf.Length % 4 != 0)
				Stream.Write(new byte[4 - Buf.Length % 4], 0, 4 - Buf.Length % 4);
		}

		protected internal string ReadUnicodeString(Stream Stream) { return ReadPadded(Stream, Encoding.Unicode); }

		protected internal void WriteUnicodeString(Stream Stream, string Value) { WritePadded(Stream, Encoding.Unicode, Value); }

		protected internal string ReadUTF8String(Stream Stream) { return ReadPadded(Stream, new UTF8Encoding(false)); }

		protected internal void WriteUTF8String(Stream Stream, string Value) { WritePadded(Stream, new UTF8Encoding(false), Value); }
	}

	/// <summary>
	/// The unit's little-endian buffer helpers (absent from the first commit, written from their callers); derived
	/// from SBUtils' globals so the unit's own unqualified __Global calls (SetLength, ReleaseString) still resolve.
	/// </summary>
	public class __Global : SBUtils.__Global
	{
		public static int BufferToInt32(byte[] Buffer, int Offset)
		{
			return BufferToInt32(Buffer, Offset, 4);
		}

		internal static int BufferToInt32(byte[] Buffer, int Offset, int Count)
		{
			int Result = 0;
			for (int i = Count - 1; i >= 0; i--)
				Result = (Result << 8) | Buffer[Offset + i];
			return Result;
		}

		public static long BufferToInt64(byte[] Buffer, int Offset)
		{
			return (long)(uint)BufferToInt32(Buffer, Offset) | ((long)BufferToInt32(Buffer, Offset + 4) << 32);
		}

		public static void UInt32ToBuffer(ref byte[] Buffer, int Offset, uint Value)
		{
			for (int i = 0; i < 4; i++)
				Buffer[Offset + i] = (byte)(Value >> (8 * i));
		}

		public static void Int32ToBuffer(ref byte[] Buffer, int Offset, int Value)
		{
			UInt32ToBuffer(ref Buffer, Offset, (uint)Value);
		}

		public static void Int64ToBuffer(ref byte[] Buffer, int Offset, long Value)
		{
			UInt32ToBuffer(ref Buffer, Offset, (uint)Value);
			UInt32ToBuffer(ref Buffer, Offset + 4, (uint)(Value >> 32));
		}
	}
}
