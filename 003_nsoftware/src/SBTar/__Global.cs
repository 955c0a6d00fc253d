using System;

// SBTar's unit functions and error (absent from the first commit), written from their caller TElTarReaderLow: the
// ustar header fields (POSIX.1-1988) cut out of a header block.
namespace SBTar
{
	public class EElTarErrorLow : SBBaseClasses.ESecureBlackboxError
	{
		public EElTarErrorLow(string Message) : base(Message) { }
	}

	public class __Global
	{
		static byte[] Field(byte[] Buffer, ref int Pos, int Size)
		{
			byte[] r = new byte[Size];
			Array.Copy(Buffer, Pos, r, 0, Size);
			Pos += Size;
			return r;
		}

		/// <summary>The first 257 bytes of a header block: name, mode, uid, gid, size, mtime, checksum, type flag, link name.</summary>
		public static void ByteToBaseHeader(byte[] Buffer, ref TElBaseTarHeaderLow Header)
		{
			int p = 0;
			Header.Name = Field(Buffer, ref p, 100);
			Header.Mode = Field(Buffer, ref p, 8);
			Header.UID = Field(Buffer, ref p, 8);
			Header.GID = Field(Buffer, ref p, 8);
			Header.Size = Field(Buffer, ref p, 12);
			Header.MTime = Field(Buffer, ref p, 12);
			Header.CheckSum = Field(Buffer, ref p, 8);
			Header.Link = Field(Buffer, ref p, 1);
			Header.LinkName = Field(Buffer, ref p, 100);
		}

		/// <summary>The 88 ustar bytes after it: magic with version, user and group names, device numbers.</summary>
		public static void ByteToUStarHeader(byte[] Buffer, ref TElUStarTarHeaderLow Header)
		{
			int p = 0;
			Header.Magic = Field(Buffer, ref p, 8);
			Header.UName = Field(Buffer, ref p, 32);
			Header.GName = Field(Buffer, ref p, 32);
			Header.DevMajor = Field(Buffer, ref p, 8);
			Header.DevMinor = Field(Buffer, ref p, 8);
		}

		public static void FillItem(ref TElTarEntryLow Item)
		{
			Item = new TElTarEntryLow();
		}
	}
}
