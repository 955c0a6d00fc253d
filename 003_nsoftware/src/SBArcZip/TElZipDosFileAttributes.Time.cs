using System;

namespace SBArcZip
{
	/// <summary>The DOS time members the first-commit file names but does not hold (written from its properties).</summary>
	public partial class TElZipDosFileAttributes
	{
		protected internal void SetRawLastModDate(uint Value)
		{
			FRawLastMod = (FRawLastMod & 65535) | ((Value & 65535) << 16);
		}

		/// <summary>The DOS date/time (2-second steps from 1980); an invalid or empty value gives 1980-01-01.</summary>
		protected internal DateTime GetModTime()
		{
			uint T = GetRawLastModTime(), D = GetRawLastModDate();
			try
			{
				return new DateTime(1980 + (int)(D >> 9), (int)((D >> 5) & 15), (int)(D & 31), (int)(T >> 11), (int)((T >> 5) & 63), (int)(T & 31) * 2);
			}
			catch (ArgumentOutOfRangeException)
			{
				return new DateTime(1980, 1, 1);
			}
		}

		protected internal void SetModTime(DateTime Value)
		{
			if (Value.Year < 1980)
				Value = new DateTime(1980, 1, 1);
			SetRawLastModTime((uint)((Value.Hour << 11) | (Value.Minute << 5) | (Value.Second / 2)));
			SetRawLastModDate((uint)(((Value.Year - 1980) << 9) | (Value.Month << 5) | Value.Day));
		}
	}

	/// <summary>The mode setters the first-commit file names but does not hold (written from its getters).</summary>
	public partial class TElZipUnixFileAttributes
	{
		protected internal void SetFileType(TSBZipUnixFileType Value)
		{
			uint Code;
			switch (Value)
			{
				case TSBZipUnixFileType.uftNamedPipe: Code = 1; break;
				case TSBZipUnixFileType.uftCharacterSpecial: Code = 2; break;
				case TSBZipUnixFileType.uftDirectory: Code = 4; break;
				case TSBZipUnixFileType.uftBlockSpecial: Code = 6; break;
				case TSBZipUnixFileType.uftSymbolicLink: Code = 10; break;
				case TSBZipUnixFileType.uftSocket: Code = 12; break;
				default: Code = 8; break;
			}
			FRawAttributes = (FRawAttributes & 0x0FFFFFFF) | (Code << 28);
		}

		protected internal void SetPermissions(uint Value)
		{
			FRawAttributes = (FRawAttributes & 0xF000FFFF) | ((Value & 4095) << 16);
		}
	}
}
