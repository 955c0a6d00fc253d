// Written from its caller (absent from the first commit): the gzip member header skip of the compressed
// processor (RFC 1952: magic, method, flags, mtime, xfl, os, then the optional extra field, file name, comment and header
// CRC the flags announce). The header is parsed again from the start of the held bytes on each call; HeaderLength is set
// to its length once it is complete (gzAll), and stays 0 while bytes are missing. SkipBytes is not used: bytes still to
// come are simply waited for.
namespace SBXMLSAMLBind
{
	public partial class TElSAMLCompressedProcessor
	{
		internal TSAMLGZHeaderSkipped SkipGZHeader(byte[] Buffer, ref int HeaderLength, ref int SkipBytes, TSAMLGZHeaderSkipped Stage)
		{
			int Len = Buffer?.Length ?? 0;
			HeaderLength = 0;
			if (Len < 2) return TSAMLGZHeaderSkipped.gzNone;
			if (Buffer[0] != 0x1F || Buffer[1] != 0x8B)
				throw new SBXMLSAMLCore.EElSAMLError("Invalid GZip header");
			if (Len < 3) return TSAMLGZHeaderSkipped.gzMagic;
			if (Len < 4) return TSAMLGZHeaderSkipped.gzMethod;
			FGZipFlags = Buffer[3];
			int Pos = 10;
			if (Len < Pos) return TSAMLGZHeaderSkipped.gzFlags;
			if ((FGZipFlags & 4) != 0)
			{
				if (Len < Pos + 2) return TSAMLGZHeaderSkipped.gzTimeXFlagsOSCode;
				Pos += 2 + (Buffer[Pos] | (Buffer[Pos + 1] << 8));
				if (Len < Pos) return TSAMLGZHeaderSkipped.gzTimeXFlagsOSCode;
			}
			for (int Flag = 8; Flag <= 16; Flag <<= 1)
			{
				if ((FGZipFlags & Flag) == 0) continue;
				while (Pos < Len && Buffer[Pos] != 0) Pos++;
				if (Pos >= Len) return Flag == 8 ? TSAMLGZHeaderSkipped.gzExtra : TSAMLGZHeaderSkipped.gzFileName;
				Pos++;
			}
			if ((FGZipFlags & 2) != 0)
			{
				Pos += 2;
				if (Len < Pos) return TSAMLGZHeaderSkipped.gzFileComment;
			}
			HeaderLength = Pos;
			return TSAMLGZHeaderSkipped.gzAll;
		}
	}
}
