/*
 * Represents one node of a tar archive's entry tree: a file or directory with its header
 * attributes and, for directories, its children. Reading fills the attributes from a parsed tar
 * header by decoding octal text fields. Writing goes through the outer SaveHeaderToStream, which
 * picks a name layout: a pax extended header, a UStar prefix/name split, or the stored fields. It
 * then calls the inner overload, which builds and writes one 512-byte header block. The tree
 * methods walk paths one component at a time and keep each parent's two name dictionaries in step
 * with its entry list. They report additions and removals to the owning reader.
 */
using System.Runtime;
using System;
using System.Runtime.CompilerServices;
using System.IO;
using SBArcBase;
using SBDictionary;
using SBBufferUtils;
using SBUtils;
using SBStrUtils;
using SBArcTar;
using SBTarUtils;
using SBDateUtils;
using SBTarEntities;
namespace SBArcTar
{


    
    public class TElTarArchiveDirectoryEntry : SBArcBase.TElArchiveDirectoryEntry
    {



	#region Protected members
	/// <summary>
	/// Parsed or user-set header fields: mode, ids, size, time, type code, link name and the UStar
	/// text fields.
	/// </summary>
	protected internal TElTarFileAttributes FAttributes;
	protected internal string FExtractionPath;
	protected internal System.IO.Stream FExtractionStream;
	protected internal System.IO.Stream FInputStream;
	protected internal bool FProcess;
	protected internal bool FAlreadyCompressed;
	protected internal ulong FCompressedSize;
	/// <summary>
	/// Full path as built by SetFileName: the parent's path joined with this entry's name, plus a
	/// trailing "/" for directories.
	/// </summary>
	protected internal string FFileName;
	/// <summary>
	/// This entry's own name, and the key under which the parent's dictionaries hold it.
	/// </summary>
	protected internal string FFileNameLastComponent;
	protected internal long FLocalHeaderOffset;
	protected internal long FLocalHeaderSize;
	/// <summary>
	/// The checksum as read by LoadFromTarFileHeader; writing a header computes a fresh sum and
	/// does not update this field.
	/// </summary>
	protected internal uint FCheckSum;
	/// <summary>
	/// Children keyed by their exact last path component.
	/// </summary>
	protected internal SBDictionary.TElDictionary FEntriesDict;
	/// <summary>
	/// The same children keyed by the lower-cased last component, for case-insensitive lookups.
	/// </summary>
	protected internal SBDictionary.TElDictionary FEntriesDictNoCase;
	/// <summary>
	/// Copies a parsed header into this entry. Each numeric field is raw bytes turned into a
	/// string, trimmed, and read as octal. For example, a mode field "0000644" gives 420.
	/// </summary>
	protected internal void LoadFromTarFileHeader(SBTarEntities.TElTarFileHeader Header)
	{
		FLocalHeaderOffset = Header.LocalHeaderOffset;
		FLocalHeaderSize = Header.LocalHeaderSize;
		FAttributes.Mode = (uint)SBTarUtils.__Global.Oct2Dec(SBStrUtils.__Global.StringTrim(SBUtils.__Global.StringOfBytes(Header.Base.Mode)));
		// UID, GID, size, time and the UStar strings drop trailing zero bytes before trimming;
		// Mode and CheckSum are only trimmed.
		FAttributes.UID = (uint)SBTarUtils.__Global.Oct2Dec(SBStrUtils.__Global.StringTrim(SBUtils.__Global.StringOfBytes(SBBufferUtils.__Global.TrimTrailingZeros(Header.Base.UID))));
		FAttributes.GID = (uint)SBTarUtils.__Global.Oct2Dec(SBStrUtils.__Global.StringTrim(SBUtils.__Global.StringOfBytes(SBBufferUtils.__Global.TrimTrailingZeros(Header.Base.GID))));
		// The flag is only ever set here, never cleared: a header with both ids zero leaves it as
		// it was.
		if (FAttributes.UID != 0 || FAttributes.GID != 0)
			FAttributes.UIDAndGIDAvailable = true;
		FAttributes.FileSize = (ulong)SBTarUtils.__Global.Oct2Dec(SBStrUtils.__Global.StringTrim(SBUtils.__Global.StringOfBytes(SBBufferUtils.__Global.TrimTrailingZeros(Header.Base.Size))));
		// The time field is octal Unix seconds, converted to a DateTime.
		FAttributes.ModifyTime = SBDateUtils.__Global.UnixTimeToDateTime(SBTarUtils.__Global.Oct2Dec(SBStrUtils.__Global.StringTrim(SBUtils.__Global.StringOfBytes(SBBufferUtils.__Global.TrimTrailingZeros(Header.Base.MTime)))));
		FCheckSum = (uint)SBTarUtils.__Global.Oct2Dec(SBStrUtils.__Global.StringTrim(SBUtils.__Global.StringOfBytes(Header.Base.CheckSum)));
		// Only the first byte of the type flag field is kept, as a char.
		FAttributes.FileTypeCode = (char)Header.Base.TypeFlag[0];
		FAttributes.LinkName = SBStrUtils.__Global.StringTrim(SBUtils.__Global.StringOfBytes(SBBufferUtils.__Global.TrimTrailingZeros(Header.Base.LinkName)));
		// The UStar names, device numbers and prefix are copied only when the parsed header had a
		// UStar section.
		if (Header.HasUStar)
		{
			FAttributes.HasUStar = true;
			FAttributes.UName = SBStrUtils.__Global.StringTrim(SBUtils.__Global.StringOfBytes(SBBufferUtils.__Global.TrimTrailingZeros(Header.UStar.UName)));
			FAttributes.GName = SBStrUtils.__Global.StringTrim(SBUtils.__Global.StringOfBytes(SBBufferUtils.__Global.TrimTrailingZeros(Header.UStar.GName)));
			FAttributes.DevMajor = SBStrUtils.__Global.StringTrim(SBUtils.__Global.StringOfBytes(SBBufferUtils.__Global.TrimTrailingZeros(Header.UStar.DevMajor)));
			FAttributes.DevMinor = SBStrUtils.__Global.StringTrim(SBUtils.__Global.StringOfBytes(SBBufferUtils.__Global.TrimTrailingZeros(Header.UStar.DevMinor)));
			FAttributes.Prefix = SBStrUtils.__Global.StringTrim(SBUtils.__Global.StringOfBytes(SBBufferUtils.__Global.TrimTrailingZeros(Header.UStar.Prefix)));
		}
	}

	/// <summary>
	/// Chooses how this entry's name is laid out, then writes one header block, or a pax header
	/// plus its data plus a header. Layout is chosen only when the stored Prefix is empty and at
	/// least one of the three flags is set. Otherwise it writes the stored prefix and full name as
	/// they are. It returns false when a write moves the stream by less than expected.
	/// </summary>
	protected internal bool SaveHeaderToStream(System.IO.Stream Stream, bool UsePax, bool UseUStar, bool ForceUStar)
	{
		var result = default(bool);
		TElTarArchiveDirectoryEntry ch = this;
		string LongName = "";
		string ShortName = "";
		string Buf = "";
		string ExtHeader = "";
		string PaxRecord = null;
		int ExtHeaderLen = 0;
		int i = 0;
		long rc = 0;
		long WriteSize = 0;
		byte[] ExtHeaderBuf = null;
		// A non-empty prefix means the name was already split, for example by a parsed UStar
		// header, so it is reused unchanged.
		if (SBStrUtils.__Global.StringIsEmpty(FAttributes.Prefix) && (UsePax || UseUStar || ForceUStar))
		{
			Buf = SBStrUtils.__Global.PathLastComponent(FFileName);
			bool NeedPax = false;
			// Pax is needed when UsePax is set and any of these hold: the full name exceeds 255
			// characters, the last component exceeds 100, or UStar is off and the full name
			// exceeds 100.
			if (UsePax)
			{
				string FullName = FFileName;
				int FullNameLen;
				if (FullName != null)
					FullNameLen = FullName.Length;
				else
					FullNameLen = 0;
				if (FullNameLen > 255)
					NeedPax = true;
				else
				{
					string LastName = Buf;
					int LastNameLen;
					if (Buf != null)
						LastNameLen = LastName.Length;
					else
						LastNameLen = 0;
					if (LastNameLen > 100)
						NeedPax = true;
					else
					{
						if (!UseUStar)
						{
							string PlainName = FFileName;
							int PlainNameLen;
							if (PlainName != null)
								PlainNameLen = PlainName.Length;
							else
								PlainNameLen = 0;
							NeedPax = PlainNameLen > 100;
						}
						else
							NeedPax = false;
					}
				}
			}
			else
				NeedPax = false;
			if (NeedPax)
			{
				// The pax record is " path=<full name>\n"; its length prefix is added next.
				ExtHeader = " path=" + FFileName + "\x0A";
				string HeaderStr = ExtHeader;
				int HeaderStrLen;
				if (ExtHeader != null)
					HeaderStrLen = SBStrUtils.__Global.StrToUTF8(HeaderStr).Length;
				else
					HeaderStrLen = 0;
				ExtHeaderLen = HeaderStrLen;
				// The pax length prefix counts its own digits. A body under 98 UTF-8 bytes gives a
				// total of at most 99, so two digits are added; otherwise three. For example, the
				// 14-character body " path=a/b.txt\n" becomes "16 path=a/b.txt\n", which is 16
				// characters.
				if (ExtHeaderLen < 98)
					ExtHeader = SBStrUtils.__Global.IntToStr(ExtHeaderLen + 2) + ExtHeader;
				else
					ExtHeader = SBStrUtils.__Global.IntToStr(ExtHeaderLen + 3) + ExtHeader;
				PaxRecord = ExtHeader;
				string RecordStr = PaxRecord;
				int RecordLen;
				if (PaxRecord != null)
					RecordLen = SBStrUtils.__Global.StrToUTF8(RecordStr).Length;
				else
					RecordLen = 0;
				WriteSize = RecordLen;
				LongName = "";
				// The extended header block uses type 'x' and a name of "PaxHeader/" plus at most
				// 90 characters of the last component. Its size field is the record's UTF-8 byte
				// count.
				ShortName = "PaxHeader/" + SBStrUtils.__Global.StringSubstring(SBStrUtils.__Global.PathLastComponent(FFileName), 0, 90);
				if (!(ch.SaveHeaderToStream(Stream, true, 'x', LongName, ShortName, (ulong)WriteSize)))
					return false;
				// The record data is padded to whole 512-byte blocks: a 16-byte record gives (16 +
				// 511) / 512 * 512 = 512.
				WriteSize = (WriteSize + 511) / 512 * 512;
				ExtHeaderBuf = SBStrUtils.__Global.StrToUTF8(PaxRecord);
				byte[] EncodedBuf = ExtHeaderBuf;
				if (EncodedBuf != null)
					ExtHeaderLen = EncodedBuf.Length;
				else
					ExtHeaderLen = 0;
				SBUtils.__Global.SetLength(ref ExtHeaderBuf, (int)WriteSize);
				int LastIndex = (int)(WriteSize - 1);
				// Bytes past the encoded record, up to the padded size, are zeroed.
				i = ExtHeaderLen;
				if (i <= LastIndex)
				{
					LastIndex = LastIndex + 1;
					do
					{
						ExtHeaderBuf[i] = 0;
						i = i + 1;
					}
					while (!(i == LastIndex));
				}
				// Success is judged by how far Stream.Position moved, so the stream must report
				// its position.
				rc = Stream.Position;
				Stream.Write(ExtHeaderBuf, 0, (int)WriteSize);
				rc = Stream.Position - rc;
				if (rc != WriteSize)
					return false;
				LongName = "";
				// After the pax data comes the real header, with no prefix and at most 100
				// characters of the last component as its name. Readers take the full path from
				// the pax record.
				ShortName = SBStrUtils.__Global.StringSubstring(SBStrUtils.__Global.PathLastComponent(FFileName), 0, 100);
				result = ch.SaveHeaderToStream(Stream, true, FAttributes.FileTypeCode, LongName, ShortName, FAttributes.FileSize);
			}
			else
			{
				bool NameTooLong = false;
				// Without pax, a name is split only when UStar is in use and the full name exceeds
				// 100 characters, or when ForceUStar is set.
				if (UseUStar)
				{
					string UStarName = FFileName;
					int UStarNameLen;
					if (UStarName != null)
						UStarNameLen = UStarName.Length;
					else
						UStarNameLen = 0;
					NameTooLong = UStarNameLen > 100;
				}
				else
					NameTooLong = false;
				if (NameTooLong || ForceUStar)
				{
					// The name part starts as the last component and the prefix as everything
					// before it. Each pass moves the prefix's last directory into the name while
					// the joined result stays at or below 100 characters. For "a/b/c.txt",
					// "b/c.txt" fits, so the name becomes "b/c.txt" and the prefix "a".
					LongName = SBStrUtils.__Global.PathCutLastComponent(FFileName);
					ShortName = SBStrUtils.__Global.PathLastComponent(FFileName);
					Buf = SBStrUtils.__Global.PathConcatenate(SBStrUtils.__Global.PathLastComponent(LongName), ShortName);
					while (true)
					{
						string JoinedName = Buf;
						int JoinedNameLen;
						if (Buf != null)
							JoinedNameLen = JoinedName.Length;
						else
							JoinedNameLen = 0;
						if (JoinedNameLen > 100)
							break;
						LongName = SBStrUtils.__Global.PathCutLastComponent(LongName);
						ShortName = Buf;
						// The loop also ends when the prefix runs out, which leaves the whole path
						// in the name part.
						if (SBStrUtils.__Global.StringIsEmpty(LongName))
							break;
						Buf = SBStrUtils.__Global.PathConcatenate(SBStrUtils.__Global.PathLastComponent(LongName), ShortName);
					}
					result = ch.SaveHeaderToStream(Stream, true, FAttributes.FileTypeCode, LongName, ShortName, FAttributes.FileSize);
				}
				else
					result = ch.SaveHeaderToStream(Stream, FAttributes.HasUStar, FAttributes.FileTypeCode, FAttributes.Prefix, FFileName, FAttributes.FileSize);
			}
		}
		else
			result = ch.SaveHeaderToStream(Stream, FAttributes.HasUStar, FAttributes.FileTypeCode, FAttributes.Prefix, FFileName, FAttributes.FileSize);
		return result;
	}

	/// <summary>
	/// Builds and writes one 512-byte tar header. The base part fills bytes 0 to 256, the UStar
	/// part bytes 257 to 499, and the rest stays zero. Numeric fields are written as octal text
	/// ending in NUL. Returns true only when exactly 512 bytes were written.
	/// </summary>
	protected internal bool SaveHeaderToStream(System.IO.Stream Stream, bool HasUStar, char TypeFlag, string Prefix, string Name, ulong Size)
	{
		var result = default(bool);
		long Sum = 0;
		long WriteSize = 0;
		string Buf = "";
		byte[] rdata = null;
		byte[] adata = null;
		byte[] TmpBuf = SBUtils.__Global.EmptyArray();
		SBTarEntities.TElTarFileHeader Header;
		SBTarEntities.TElBaseTarHeader BHeader = null;
		SBTarEntities.TElUStarTarHeader UHeader = null;
		Header = new TElTarFileHeader();
		BHeader = new TElBaseTarHeader();
		UHeader = new TElUStarTarHeader();
		try
		{
			SBUtils.__Global.SetLength(ref adata, 257);
			byte[] FillBuf = adata;
			int FillStart = 0;
			byte[] LenBuf = adata;
			int FillLen;
			if (LenBuf != null)
				FillLen = LenBuf.Length;
			else
				FillLen = 0;
			SBBufferUtils.__Global.FillChar(FillBuf, FillStart, (byte)FillLen, 0);
			// The base header starts from a zeroed 257-byte buffer, so fields not set below are
			// zero.
			BHeader.LoadFromBuffer(adata);
			// The name bytes come from the owner, cast to TElTarWriter, so the owner decides the
			// encoding.
			BHeader.Name = (FOwner as TElTarWriter).FilenameToBytes(Name);
			// Mode, UID and GID take 7 octal digits plus NUL, filling an 8-byte field; size and
			// time below take 11 digits plus NUL in 12 bytes.
			Buf = SBTarUtils.__Global.Dec2Oct(FAttributes.Mode, 7) + "\x00";
			SBUtils.__Global.SetLength(ref TmpBuf, 8);
			SBBufferUtils.__Global.SBMove(SBUtils.__Global.BytesOfString(Buf), 0, TmpBuf, 0, 8);
			BHeader.Mode = TmpBuf;
			Buf = SBTarUtils.__Global.Dec2Oct(FAttributes.UID, 7) + "\x00";
			SBUtils.__Global.SetLength(ref TmpBuf, 8);
			SBBufferUtils.__Global.SBMove(SBUtils.__Global.BytesOfString(Buf), 0, TmpBuf, 0, 8);
			BHeader.UID = TmpBuf;
			Buf = SBTarUtils.__Global.Dec2Oct(FAttributes.GID, 7) + "\x00";
			SBUtils.__Global.SetLength(ref TmpBuf, 8);
			SBBufferUtils.__Global.SBMove(SBUtils.__Global.BytesOfString(Buf), 0, TmpBuf, 0, 8);
			BHeader.GID = TmpBuf;
			Buf = SBTarUtils.__Global.Dec2Oct((long)Size, 11) + "\x00";
			SBUtils.__Global.SetLength(ref TmpBuf, 12);
			SBBufferUtils.__Global.SBMove(SBUtils.__Global.BytesOfString(Buf), 0, TmpBuf, 0, 12);
			BHeader.Size = TmpBuf;
			Buf = SBTarUtils.__Global.Dec2Oct(SBDateUtils.__Global.DateTimeToUnixTime(FAttributes.ModifyTime), 11) + "\x00";
			SBUtils.__Global.SetLength(ref TmpBuf, 12);
			SBBufferUtils.__Global.SBMove(SBUtils.__Global.BytesOfString(Buf), 0, TmpBuf, 0, 12);
			BHeader.MTime = TmpBuf;
			// The link name is cut to at most 99 characters. The buffer is sized by the character
			// count and filled with that many bytes of the string's byte form.
			long MaxLinkLen = 99;
			string LinkStr = FAttributes.LinkName;
			int LinkLen;
			if (LinkStr != null)
				LinkLen = LinkStr.Length;
			else
				LinkLen = 0;
			SBUtils.__Global.SetLength(ref TmpBuf, (int)Math.Min(MaxLinkLen, LinkLen));
			byte[] LinkBytes = SBUtils.__Global.BytesOfString(FAttributes.LinkName);
			int LinkSrcOffset = 0;
			byte[] LinkDest = TmpBuf;
			int LinkDestOffset = 0;
			long MaxLinkLen2 = 99;
			string LinkStr2 = FAttributes.LinkName;
			int LinkLen2;
			if (LinkStr2 != null)
				LinkLen2 = LinkStr2.Length;
			else
				LinkLen2 = 0;
			SBBufferUtils.__Global.SBMove(LinkBytes, LinkSrcOffset, LinkDest, LinkDestOffset, (int)Math.Min(MaxLinkLen2, LinkLen2));
			BHeader.LinkName = TmpBuf;
			BHeader.TypeFlag[0] = (byte)TypeFlag;
			// The header used for the checksum gets a copy of the base fields made before the
			// checksum field is filled in.
			Header.Base.Assign(BHeader);
			// The UStar part is filled only when HasUStar is set. User and group names are cut to
			// 31 characters, device numbers to 7, and the prefix to 154.
			if (HasUStar)
			{
				SBUtils.__Global.SetLength(ref adata, 243);
				byte[] UFillBuf = adata;
				int UFillStart = 0;
				byte[] ULenBuf = adata;
				int UFillLen;
				if (ULenBuf != null)
					UFillLen = ULenBuf.Length;
				else
					UFillLen = 0;
				SBBufferUtils.__Global.FillChar(UFillBuf, UFillStart, (byte)UFillLen, 0);
				UHeader.LoadFromBuffer(adata);
				SBUtils.__Global.SetLength(ref TmpBuf, 8);
				// The 8-byte magic is "ustar", two spaces and a NUL, which covers both the magic
				// and the version bytes.
				SBBufferUtils.__Global.SBMove(SBUtils.__Global.BytesOfString("ustar  \x00"), 0, TmpBuf, 0, 8);
				UHeader.Magic = TmpBuf;
				long MaxUNameLen = 31;
				string UNameStr = FAttributes.UName;
				int UNameLen;
				if (UNameStr != null)
					UNameLen = UNameStr.Length;
				else
					UNameLen = 0;
				SBUtils.__Global.SetLength(ref TmpBuf, (int)Math.Min(MaxUNameLen, UNameLen));
				byte[] UNameBytes = SBUtils.__Global.BytesOfString(FAttributes.UName);
				int UNameSrcOffset = 0;
				byte[] UNameDest = TmpBuf;
				int UNameDestOffset = 0;
				long MaxUNameLen2 = 31;
				string UNameStr2 = FAttributes.UName;
				int UNameLen2;
				if (UNameStr2 != null)
					UNameLen2 = UNameStr2.Length;
				else
					UNameLen2 = 0;
				SBBufferUtils.__Global.SBMove(UNameBytes, UNameSrcOffset, UNameDest, UNameDestOffset, (int)Math.Min(MaxUNameLen2, UNameLen2));
				UHeader.UName = TmpBuf;
				long MaxGNameLen = 31;
				string GNameStr = FAttributes.GName;
				int GNameLen;
				if (GNameStr != null)
					GNameLen = GNameStr.Length;
				else
					GNameLen = 0;
				SBUtils.__Global.SetLength(ref TmpBuf, (int)Math.Min(MaxGNameLen, GNameLen));
				byte[] GNameBytes = SBUtils.__Global.BytesOfString(FAttributes.GName);
				int GNameSrcOffset = 0;
				byte[] GNameDest = TmpBuf;
				int GNameDestOffset = 0;
				long MaxGNameLen2 = 31;
				string GNameStr2 = FAttributes.GName;
				int GNameLen2;
				if (GNameStr2 != null)
					GNameLen2 = GNameStr2.Length;
				else
					GNameLen2 = 0;
				SBBufferUtils.__Global.SBMove(GNameBytes, GNameSrcOffset, GNameDest, GNameDestOffset, (int)Math.Min(MaxGNameLen2, GNameLen2));
				UHeader.GName = TmpBuf;
				long MaxDevMajorLen = 7;
				string DevMajorStr = FAttributes.DevMajor;
				int DevMajorLen;
				if (DevMajorStr != null)
					DevMajorLen = DevMajorStr.Length;
				else
					DevMajorLen = 0;
				SBUtils.__Global.SetLength(ref TmpBuf, (int)Math.Min(MaxDevMajorLen, DevMajorLen));
				byte[] DevMajorBytes = SBUtils.__Global.BytesOfString(FAttributes.DevMajor);
				int DevMajorSrcOffset = 0;
				byte[] DevMajorDest = TmpBuf;
				int DevMajorDestOffset = 0;
				long MaxDevMajorLen2 = 7;
				string DevMajorStr2 = FAttributes.DevMajor;
				int DevMajorLen2;
				if (DevMajorStr2 != null)
					DevMajorLen2 = DevMajorStr2.Length;
				else
					DevMajorLen2 = 0;
				SBBufferUtils.__Global.SBMove(DevMajorBytes, DevMajorSrcOffset, DevMajorDest, DevMajorDestOffset, (int)Math.Min(MaxDevMajorLen2, DevMajorLen2));
				UHeader.DevMajor = TmpBuf;
				long MaxDevMinorLen = 7;
				string DevMinorStr = FAttributes.DevMinor;
				int DevMinorLen;
				if (DevMinorStr != null)
					DevMinorLen = DevMinorStr.Length;
				else
					DevMinorLen = 0;
				SBUtils.__Global.SetLength(ref TmpBuf, (int)Math.Min(MaxDevMinorLen, DevMinorLen));
				byte[] DevMinorBytes = SBUtils.__Global.BytesOfString(FAttributes.DevMinor);
				int DevMinorSrcOffset = 0;
				byte[] DevMinorDest = TmpBuf;
				int DevMinorDestOffset = 0;
				long MaxDevMinorLen2 = 7;
				string DevMinorStr2 = FAttributes.DevMinor;
				int DevMinorLen2;
				if (DevMinorStr2 != null)
					DevMinorLen2 = DevMinorStr2.Length;
				else
					DevMinorLen2 = 0;
				SBBufferUtils.__Global.SBMove(DevMinorBytes, DevMinorSrcOffset, DevMinorDest, DevMinorDestOffset, (int)Math.Min(MaxDevMinorLen2, DevMinorLen2));
				UHeader.DevMinor = TmpBuf;
				long MaxPrefixLen = 154;
				string PrefixStr = Prefix;
				int PrefixLen;
				if (PrefixStr != null)
					PrefixLen = PrefixStr.Length;
				else
					PrefixLen = 0;
				SBUtils.__Global.SetLength(ref TmpBuf, (int)Math.Min(MaxPrefixLen, PrefixLen));
				byte[] PrefixBytes = SBUtils.__Global.BytesOfString(Prefix);
				int PrefixSrcOffset = 0;
				byte[] PrefixDest = TmpBuf;
				int PrefixDestOffset = 0;
				long MaxPrefixLen2 = 154;
				string PrefixStr2 = Prefix;
				int PrefixLen2;
				if (PrefixStr2 != null)
					PrefixLen2 = PrefixStr2.Length;
				else
					PrefixLen2 = 0;
				SBBufferUtils.__Global.SBMove(PrefixBytes, PrefixSrcOffset, PrefixDest, PrefixDestOffset, (int)Math.Min(MaxPrefixLen2, PrefixLen2));
				UHeader.Prefix = TmpBuf;
				Header.HasUStar = true;
				Header.UStar = new SBTarEntities.TElUStarTarHeader();
				Header.UStar.Assign(UHeader);
			}
			// The sum is written as 6 octal digits, a NUL and a space, giving the 8-byte checksum
			// field.
			Sum = Header.CalculateCheckSum();
			Buf = SBTarUtils.__Global.Dec2Oct(Sum, 6) + "\x00" + " ";
			SBUtils.__Global.SetLength(ref TmpBuf, 8);
			SBBufferUtils.__Global.SBMove(SBUtils.__Global.BytesOfString(Buf), 0, TmpBuf, 0, 8);
			BHeader.CheckSum = TmpBuf;
			SBUtils.__Global.SetLength(ref rdata, 512);
			// The UStar part is always copied into the block; when HasUStar is false it comes from
			// the UHeader that was created above but never filled.
			adata = BHeader.SaveToBuffer();
			SBBufferUtils.__Global.SBMove(adata, 0, rdata, 0, 257);
			adata = UHeader.SaveToBuffer();
			SBBufferUtils.__Global.SBMove(adata, 0, rdata, 257, 243);
			WriteSize = Stream.Position;
			Stream.Write(rdata, 0, 512);
			WriteSize = Stream.Position - WriteSize;
			if (WriteSize == 512)
				result = true;
		}
		finally
		{
			// The three helper header objects are freed whether or not the write succeeded.
			object BHeaderObj = BHeader;
			SBUtils.__Global.FreeAndNil(ref BHeaderObj);
			BHeader = (TElBaseTarHeader)BHeaderObj;
			object UHeaderObj = UHeader;
			SBUtils.__Global.FreeAndNil(ref UHeaderObj);
			UHeader = (TElUStarTarHeader)UHeaderObj;
			object HeaderObj = Header;
			SBUtils.__Global.FreeAndNil(ref HeaderObj);
			Header = (TElTarFileHeader)HeaderObj;
		}
		return result;
	}

	/// <summary>
	/// Builds the path by joining each ancestor's Path with this entry's name, recursing up to an
	/// entry with no parent.
	/// </summary>
	protected internal string GetPath()
	{
		var result = default(string);
		TElTarArchiveDirectoryEntry ch = this;
		if (ch.Parent != null)
			result = SBStrUtils.__Global.PathConcatenate(ch.Parent.Path, ch.FileName);
		else
			result = ch.FileName;
		return result;
	}

	/// <summary>
	/// The name is the last path component only; the full path is in Path.
	/// </summary>
	protected internal override string GetFileName()
	{
		var result = default(string);
		result = FFileNameLastComponent;
		return result;
	}

	/// <summary>
	/// Renames the entry and keeps the parent's dictionaries in sync. The old key has to be removed
	/// before FFileNameLastComponent is overwritten, or a stale key would stay behind. Entries with
	/// no parent or an empty name are not registered. The full path is then rebuilt, with a
	/// trailing "/" for directories.
	/// </summary>
	protected internal override void SetFileName(string Value)
	{
		TElTarArchiveDirectoryEntry ch = this;
		bool WasRegistered = false;
		if (ch.Parent != null)
		{
			string OldName = FFileNameLastComponent;
			int OldNameLen;
			if (OldName != null)
				OldNameLen = OldName.Length;
			else
				OldNameLen = 0;
			WasRegistered = OldNameLen > 0;
		}
		else
			WasRegistered = false;
		if (WasRegistered)
		{
			ch.Parent.FEntriesDict.Remove(FFileNameLastComponent);
			ch.Parent.FEntriesDictNoCase.Remove(SBStrUtils.__Global.StringToLower(FFileNameLastComponent));
		}
		// ZipPathTrim normalises the given name before it is used as a key.
		FFileNameLastComponent = SBStrUtils.__Global.ZipPathTrim(Value);
		bool CanRegister = false;
		if (ch.Parent != null)
		{
			string NewName = FFileNameLastComponent;
			int NewNameLen;
			if (NewName != null)
				NewNameLen = NewName.Length;
			else
				NewNameLen = 0;
			CanRegister = NewNameLen > 0;
		}
		else
			CanRegister = false;
		if (CanRegister)
		{
			ch.Parent.FEntriesDict.SetItem(FFileNameLastComponent, this);
			ch.Parent.FEntriesDictNoCase.SetItem(SBStrUtils.__Global.StringToLower(FFileNameLastComponent), this);
		}
		string NewFileName = "";
		if (ch.Parent != null)
			NewFileName = SBStrUtils.__Global.PathReverseSlashes(SBStrUtils.__Global.PathConcatenate(ch.Parent.Path, FFileNameLastComponent));
		else
			NewFileName = FFileNameLastComponent;
		if (ch.IsDirectory)
			NewFileName = NewFileName + "/";
		FFileName = NewFileName;
	}

	protected internal override ulong GetFileSize()
	{
		var result = default(ulong);
		result = FAttributes.FileSize;
		return result;
	}

	protected internal override void SetFileSize(ulong Value)
	{
		FAttributes.FileSize = Value;
	}

	protected internal override bool GetIsDirectory()
	{
		var result = default(bool);
		result = FIsDirectory;
		return result;
	}

	/// <summary>
	/// Re-assigning the current name runs SetFileName again, which adds or drops the trailing "/"
	/// in FFileName. FIsDirectory must change first, because SetFileName reads IsDirectory.
	/// </summary>
	protected internal override void SetIsDirectory(bool Value)
	{
		TElTarArchiveDirectoryEntry ch = this;
		if (Value != ch.IsDirectory)
		{
			string tmpStr = ch.FileName;
			FIsDirectory = Value;
			ch.FileName = tmpStr;
		}
	}

	protected internal override System.DateTime GetFileDateModified()
	{
		var result = default(System.DateTime);
		result = FAttributes.ModifyTime;
		return result;
	}

	protected internal override void SetFileDateModified(System.DateTime Value)
	{
		FAttributes.ModifyTime = Value;
	}

	protected internal override ulong GetCompressedSize()
	{
		var result = default(ulong);
		result = FCompressedSize;
		return result;
	}

	/// <summary>
	/// Creation, access and modification times all share the single ModifyTime field, so setting
	/// any one of them changes all three.
	/// </summary>
	protected internal override System.DateTime GetFileDateCreated()
	{
		var result = default(System.DateTime);
		result = FAttributes.ModifyTime;
		return result;
	}

	protected internal override System.DateTime GetFileDateAccessed()
	{
		var result = default(System.DateTime);
		result = FAttributes.ModifyTime;
		return result;
	}

	protected internal override void SetCompressedSize(ulong Value)
	{
		FCompressedSize = Value;
	}

	protected internal override void SetFileDateCreated(System.DateTime Value)
	{
		FAttributes.ModifyTime = Value;
	}

	protected internal override void SetFileDateAccessed(System.DateTime Value)
	{
		FAttributes.ModifyTime = Value;
	}

	protected internal TElTarArchiveDirectoryEntry GetParent()
	{
		var result = default(TElTarArchiveDirectoryEntry);
		result = FParent as TElTarArchiveDirectoryEntry;
		return result;
	}

	protected internal TElTarArchiveDirectoryEntry GetEntries(int Index)
	{
		var result = default(TElTarArchiveDirectoryEntry);
		TElTarArchiveDirectoryEntry ch = this;
		result = ch.InternalGetEntries(Index) as TElTarArchiveDirectoryEntry;
		return result;
	}

	#endregion


	/// <summary>
	/// Delegates to the owner constructor with a null owner.
	/// </summary>
	public TElTarArchiveDirectoryEntry() : this(null)
	{
	}

	/// <summary>
	/// The owner must be a TElTarReader, or EElTarFatalError is thrown. Later calls cast FOwner to
	/// report added and removed entries.
	/// </summary>
	public TElTarArchiveDirectoryEntry(SBArcBase.TElBaseArchive Owner) : base(Owner)
	{
		if (!(Owner is TElTarReader))
			throw new SBTarUtils.EElTarFatalError("Invalid class owner");
		FExtractionPath = "";
		FExtractionStream = null;
		FInputStream = null;
		FAttributes = new TElTarFileAttributes();
		FProcess = true;
		FAlreadyCompressed = false;
		FFileName = "";
		FFileNameLastComponent = "";
		FEntriesDict = new SBDictionary.TElDictionary();
		FEntriesDictNoCase = new SBDictionary.TElDictionary();
	}

	/// <summary>
	/// Children are cleared first, which frees them, before this entry's dictionaries, attributes
	/// and strings are released.
	/// </summary>
	public override void Destroy()
	{
		ClearEntries();
		object DictObj = FEntriesDict;
		SBUtils.__Global.FreeAndNil(ref DictObj);
		FEntriesDict = (SBDictionary.TElDictionary)DictObj;
		object DictNoCaseObj = FEntriesDictNoCase;
		SBUtils.__Global.FreeAndNil(ref DictNoCaseObj);
		FEntriesDictNoCase = (SBDictionary.TElDictionary)DictNoCaseObj;
		object AttributesObj = FAttributes;
		SBUtils.__Global.FreeAndNil(ref AttributesObj);
		FAttributes = (TElTarFileAttributes)AttributesObj;
		SBUtils.__Global.ReleaseString(ref FExtractionPath);
		SBUtils.__Global.ReleaseString(ref FFileName);
		SBUtils.__Global.ReleaseString(ref FFileNameLastComponent);
		FExtractionStream = null;
		FInputStream = null;
		base.Destroy();
	}

	public void Clear()
	{
		ClearEntries();
	}

	/// <summary>
	/// Returns the entry at APath below this directory, creating any missing levels. An existing
	/// entry at that path is returned unchanged. Only directories can hold children, so a file
	/// entry returns null.
	/// </summary>
	public TElTarArchiveDirectoryEntry AddEntry(string APath)
	{
		var result = default(TElTarArchiveDirectoryEntry);
		TElTarArchiveDirectoryEntry ch = this;
		string RemotePath = "";
		TElTarArchiveDirectoryEntry Entry = null;
		if (!(ch.IsDirectory))
			return null;

		// check whether the entry exists; if yes then return it
		result = ch.EntryWithPath(APath);
		if (result != null)
			return result;
		RemotePath = SBStrUtils.__Global.ZipPathFirstComponent(APath);
		string FirstComponent = RemotePath;
		int FirstComponentLen;
		if (FirstComponent != null)
			FirstComponentLen = FirstComponent.Length;
		else
			FirstComponentLen = 0;
		// An empty first component means APath is a single name here. The new entry is a directory
		// only if the path has directory form.
		if (FirstComponentLen == 0)
		{
			Entry = new TElTarArchiveDirectoryEntry(FOwner);
			Entry.FParent = this;
			Entry.FileName = APath;
			if (SBStrUtils.__Global.PathIsDirectory(APath))
				Entry.IsDirectory = true;
			ch.AddEntry(Entry);
			(FOwner as TElTarReader).DoEntryAdded(Entry);
			result = Entry;
		}
		else
		{
			// Otherwise the first component names an intermediate directory, which is reused or
			// created, and the rest of the path is added under it.
			Entry = ch.EntryWithName(RemotePath);
			if (Entry == null)
			{
				Entry = new TElTarArchiveDirectoryEntry(FOwner);
				Entry.FParent = this;
				Entry.FileName = RemotePath;
				Entry.IsDirectory = true;
				ch.AddEntry(Entry);
				(FOwner as TElTarReader).DoEntryAdded(Entry);
			}
			result = Entry.AddEntry(SBStrUtils.__Global.PathCutFirstComponent(APath));
		}
		SBUtils.__Global.ReleaseString(ref RemotePath);
		return result;
	}

	/// <summary>
	/// Like AddEntry, but without the full-path lookup first. A leaf is reused only if this
	/// directory already has a child with that exact name.
	/// </summary>
	public TElTarArchiveDirectoryEntry AddNewEntry(string APath)
	{
		var result = default(TElTarArchiveDirectoryEntry);
		TElTarArchiveDirectoryEntry ch = this;
		string RemotePath = "";
		TElTarArchiveDirectoryEntry Entry = null;
		if (!(ch.IsDirectory))
			return null;

		RemotePath = SBStrUtils.__Global.ZipPathFirstComponent(APath);
		string FirstComponent = RemotePath;
		int FirstComponentLen;
		if (FirstComponent != null)
			FirstComponentLen = FirstComponent.Length;
		else
			FirstComponentLen = 0;
		if (FirstComponentLen == 0)
		{
			result = ch.EntryWithName(APath);
			if (result == null)
			{
				result = new TElTarArchiveDirectoryEntry(FOwner);
				result.FParent = this;
				result.FileName = APath;
				if (SBStrUtils.__Global.PathIsDirectory(APath))
					result.IsDirectory = true;
				ch.AddEntry(result);
				(FOwner as TElTarReader).DoEntryAdded(result);
			}
		}
		else
		{
			string Component = RemotePath;
			string ComponentForLen = RemotePath;
			int ComponentLen;
			if (ComponentForLen != null)
				ComponentLen = ComponentForLen.Length;
			else
				ComponentLen = 0;
			// A first component ending in ':' creates no tree level; the rest of the path is added
			// to this same directory. Since the length is above zero here, the index is in range.
			if (Component[ComponentLen - 1] != ':')
			{
				Entry = ch.EntryWithName(RemotePath);
				if (Entry == null)
				{
					Entry = new TElTarArchiveDirectoryEntry(FOwner);
					Entry.FParent = this;
					Entry.FileName = RemotePath;
					Entry.IsDirectory = true;
					ch.AddEntry(Entry);
					(FOwner as TElTarReader).DoEntryAdded(Entry);
				}
				result = Entry.AddNewEntry(SBStrUtils.__Global.PathCutFirstComponent(APath));
			}
			else
				result = ch.AddNewEntry(SBStrUtils.__Global.PathCutFirstComponent(APath));
		}
		SBUtils.__Global.ReleaseString(ref RemotePath);
		return result;
	}

	/// <summary>
	/// Clears the entry's own children first, notifies the owner, removes both dictionary keys,
	/// then removes it from the entry list. The keys use Entry.FileName, which is the last
	/// component.
	/// </summary>
	public bool RemoveEntry(TElTarArchiveDirectoryEntry Entry)
	{
		var result = default(bool);
		TElTarArchiveDirectoryEntry ch = this;
		Entry.ClearEntries();
		(FOwner as TElTarReader).DoEntryRemoved(Entry);
		FEntriesDict.Remove(Entry.FileName);
		FEntriesDictNoCase.Remove(SBStrUtils.__Global.StringToLower(Entry.FileName));
		result = ch.InternalRemoveEntry(Entry);
		return result;
	}

	/// <summary>
	/// Defaults to a case-sensitive search.
	/// </summary>
	public bool RemoveEntry(string APath)
	{
		var result = default(bool);
		TElTarArchiveDirectoryEntry ch = this;
		result = ch.RemoveEntry(APath, true);
		return result;
	}

	/// <summary>
	/// Follows APath one component at a time and removes the last one. Returns false when this
	/// entry is not a directory or any component along the path is missing.
	/// </summary>
	public bool RemoveEntry(string APath, bool CaseSensitive)
	{
		var result = default(bool);
		TElTarArchiveDirectoryEntry ch = this;
		string RemotePath = "";
		TElTarArchiveDirectoryEntry Entry = null;
		result = false;
		if (!(ch.IsDirectory))
			return result;
		RemotePath = SBStrUtils.__Global.ZipPathFirstComponent(APath);
		string FirstComponent = RemotePath;
		int FirstComponentLen;
		if (FirstComponent != null)
			FirstComponentLen = FirstComponent.Length;
		else
			FirstComponentLen = 0;
		if (FirstComponentLen == 0)
		{
			Entry = ch.EntryWithName(APath, CaseSensitive);
			if (Entry != null)
				result = ch.RemoveEntry(Entry);
		}
		else
		{
			Entry = ch.EntryWithName(RemotePath, CaseSensitive);
			if (Entry != null)
				result = Entry.RemoveEntry(SBStrUtils.__Global.PathCutFirstComponent(APath), CaseSensitive);
		}
		SBUtils.__Global.ReleaseString(ref RemotePath);
		return result;
	}

	/// <summary>
	/// Works depth first: each child's subtree is cleared, its input stream freed, the owner
	/// notified and the child freed. The list and both dictionaries are emptied only after the
	/// loop, so indexing stays valid while it runs.
	/// </summary>
	public override void ClearEntries()
	{
		TElTarArchiveDirectoryEntry Entry = null;
		int i = 0;
		int LastIndex = FEntries.Count - 1;
		i = 0;
		// With no children, LastIndex is -1 and the loop is skipped.
		if (i <= LastIndex)
		{
			LastIndex += 1;
			do
			{
				Entry = FEntries[i] as TElTarArchiveDirectoryEntry;
				Entry.ClearEntries();
				if (Entry.FInputStream != null)
				{
					object StreamObj = Entry.FInputStream;
					SBUtils.__Global.FreeAndNil(ref StreamObj);
					Entry.FInputStream = (System.IO.Stream)StreamObj;
				}
				(FOwner as TElTarReader).DoEntryRemoved(Entry);
				Entry.Free();
				i = i + 1;
			}
			while (!(i == LastIndex));
		}

		FEntries.Clear();
		FEntriesDict.Clear();
		FEntriesDictNoCase.Clear();
	}

	public TElTarArchiveDirectoryEntry EntryWithName(string AName)
	{
		var result = default(TElTarArchiveDirectoryEntry);
		TElTarArchiveDirectoryEntry ch = this;
		result = ch.EntryWithName(AName, true);
		return result;
	}

	/// <summary>
	/// Looks up a direct child by its trimmed name. A case-insensitive search lower-cases the key,
	/// to match how SetFileName fills FEntriesDictNoCase. A non-directory always returns null.
	/// </summary>
	public TElTarArchiveDirectoryEntry EntryWithName(string AName, bool CaseSensitive)
	{
		var result = default(TElTarArchiveDirectoryEntry);
		TElTarArchiveDirectoryEntry ch = this;
		string RemotePath = "";
		result = null;
		if (!(ch.IsDirectory))
			return result;
		RemotePath = SBStrUtils.__Global.ZipPathTrim(AName);
		try
		{
			if (CaseSensitive)
				result = FEntriesDict.GetItem(RemotePath) as TElTarArchiveDirectoryEntry;
			else
				result = FEntriesDictNoCase.GetItem(SBStrUtils.__Global.StringToLower(RemotePath)) as TElTarArchiveDirectoryEntry;
		}
		finally
		{
			SBUtils.__Global.ReleaseString(ref RemotePath);
		}
		return result;
	}

	public TElTarArchiveDirectoryEntry EntryWithPath(string APath)
	{
		var result = default(TElTarArchiveDirectoryEntry);
		TElTarArchiveDirectoryEntry ch = this;
		result = ch.EntryWithPath(APath, true);
		return result;
	}

	/// <summary>
	/// Resolves a path below this directory by looking up the first component and recursing on the
	/// rest. It returns null as soon as one level is missing.
	/// </summary>
	public TElTarArchiveDirectoryEntry EntryWithPath(string APath, bool CaseSensitive)
	{
		var result = default(TElTarArchiveDirectoryEntry);
		TElTarArchiveDirectoryEntry ch = this;
		string RemotePath = "";
		TElTarArchiveDirectoryEntry Entry = null;
		if (!(ch.IsDirectory))
			return null;

		RemotePath = SBStrUtils.__Global.ZipPathFirstComponent(APath);
		string FirstComponent = RemotePath;
		int FirstComponentLen;
		if (FirstComponent != null)
			FirstComponentLen = FirstComponent.Length;
		else
			FirstComponentLen = 0;
		if (FirstComponentLen == 0)
			result = ch.EntryWithName(APath, CaseSensitive);
		else
		{
			// we did not pass the whole path, let's get deeper
			Entry = ch.EntryWithName(RemotePath, CaseSensitive);
			if (Entry == null)
				result = null;
			else
				result = Entry.EntryWithPath(SBStrUtils.__Global.PathCutFirstComponent(APath), CaseSensitive);
		}
		SBUtils.__Global.ReleaseString(ref RemotePath);
		return result;
	}

	public TElTarArchiveDirectoryEntry Parent
	{
		get
		{
				TElTarArchiveDirectoryEntry ch = this;
			return ch.GetParent();
		}
	}

	/// <summary>
	/// The indexer is exposed under the name "Entries" to other .NET languages.
	/// </summary>
	[System.Runtime.CompilerServices.IndexerName("Entries")]
	public TElTarArchiveDirectoryEntry this[int Index]
	{
		get
		{
				TElTarArchiveDirectoryEntry ch = this;
			return ch.GetEntries(Index);
		}
	}

	/// <summary>
	/// Computed on each read by walking up the parents.
	/// </summary>
	public string Path
	{
		get
		{
				TElTarArchiveDirectoryEntry ch = this;
			return ch.GetPath();
		}
	}

	public long LocalHeaderOffset
	{
		get
		{
			return FLocalHeaderOffset;
		}
		set
		{
			FLocalHeaderOffset = value;
		}
	}

	public long LocalHeaderSize
	{
		get
		{
			return FLocalHeaderSize;
		}
		set
		{
			FLocalHeaderSize = value;
		}
	}

	public TElTarFileAttributes Attributes
	{
		get
		{
			return FAttributes;
		}
	}

	/// <summary>
	/// The value parsed from the archive; it is not recomputed when the header is written.
	/// </summary>
	public uint CheckSum
	{
		get
		{
			return FCheckSum;
		}
	}

	public bool Process
	{
		get
		{
			return FProcess;
		}
		set
		{
			FProcess = value;
		}
	}

	public string ExtractionPath
	{
		get
		{
			return FExtractionPath;
		}
		set
		{
			FExtractionPath = value;
		}
	}

	public System.IO.Stream ExtractionStream
	{
		get
		{
			return FExtractionStream;
		}
		set
		{
			FExtractionStream = value;
		}
	}

	/// <summary>
	/// Freed by the parent's ClearEntries when the entry is cleared.
	/// </summary>
	public System.IO.Stream InputStream
	{
		get
		{
			return FInputStream;
		}
		set
		{
			FInputStream = value;
		}
	}

    }

}
