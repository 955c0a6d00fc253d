/*
 * Declares the interfaces for charset converters and their byte buffers, the delegates that create
 * and register charsets by metaclass, and small record structs for a multi-byte mapping entry and
 * a cached hash entry. Registration passes a create procedure that later builds an IPlCharset from
 * a metaclass handle, so the two delegates are used together.
 */
namespace SBChSConvBase
{
	using System;
	using System.IO;
	using System.Runtime.InteropServices;

	/// <summary>
	/// The fixed Guid gives the interface a stable identity for COM interop.
	/// </summary>
	[ Guid("A098F214-B230-480F-8206-6D7526B7428F") ]
	public interface IPlCharset
	{
		uint GetDefaultChar();
		uint WriteDefaultChar();
		uint WriteString(byte[] Str);
		bool CanConvert(uint Char);
		int ConvertFromUCS(uint Char);
		int ConvertToUCS(Stream Stream, out uint Char);
		/// <summary>
		/// IsLastChunk signals that no further input follows, so a sequence cut off at the end of
		/// Buffer can be handled instead of waiting for more bytes.
		/// </summary>
		int ConvertBufferToUCS(byte[] Buffer, int Offset, int Count, bool IsLastChunk, int Options, out uint Char);
		/// <summary>
		/// DstBuffer and DstCount are ref, so the method can replace the destination array and
		/// report how many chars it wrote.
		/// </summary>
		int ConvertBufferToUTF16(byte[] SrcBuffer, int SrcOffset, int SrcCount, bool IsLastChunk, int Options, ref char[] DstBuffer, int DstOffset, ref int DstCount);
		string GetCategory();
		string GetDescription();
		string GetName();
	}

	[ Guid("F1D596A5-FF12-4670-A350-E9F15B107ED0") ]
	public interface IPlConvBuffer
	{
		/// <summary>
		/// Optional parameters are filled in at the call site, so changing a default does not
		/// affect callers that are already compiled.
		/// </summary>
		void Clear(bool LeaveUnprocessedData = false);
		void Restart();
		bool CheckString(Stream Stream, byte[] Str, int Shift = 0);
		byte GetByte(Stream Stream, ref bool Exists);
		ushort GetWide(Stream Stream, ref bool Exists);
		uint GetLong(Stream Stream, ref bool Exists);
		void ReturnByte();
		/// <summary>
		/// Overloads the parameterless ReturnByte, taking the byte value to give back explicitly.
		/// </summary>
		void ReturnByte(byte Value);
		void ReturnBytes(int Count);
		void Flush(Stream Stream);
		void Put(byte[] Data, int Offset, int Count);
		void PutByte(byte Value);
		void PutWordLE(ushort Value);
		byte RevokeByte();
	}

	/// <summary>
	/// Pairs a page number with a character within that page, one byte each.
	/// </summary>
	public struct TPlUCSToMultiByteItem
	{
		public byte Page;
		public byte Char;
	}

	public delegate IPlCharset TCharsetCreateProc(TPlCharset.MetaClass Handle);
	public delegate void TCharsetLibraryRegProc(string Category, string Description, string Aliases, TPlCharset.MetaClass Handle, TCharsetCreateProc CreateProc);
		
	/// <summary>
	/// fLockCount and fUnLockedTime record lock state alongside the stored reference.
	/// </summary>
	public struct THashItem
	{
		public object fDataRef;
		public int fLockCount;
		public DateTime fUnLockedTime;
	}
}
