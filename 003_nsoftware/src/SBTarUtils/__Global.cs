// SBTarUtils' octal field reader, header checksum and errors (absent from the first commit), written from their callers
// (SBTar, SBArcTar, SBTarEntities); the rest of the unit's __Global is first-commit (SBTarEntities/TElArcTar.cs).
namespace SBTarUtils
{
	public class EElTarError : SBBaseClasses.ESecureBlackboxError
	{
		public EElTarError(string Message) : base(Message) { }
	}

	public class EElTarFatalError : EElTarError
	{
		public EElTarFatalError(string Message) : base(Message) { }
	}

	public partial class __Global
	{
		/// <summary>An octal number as written in tar header fields (NUL and blanks ignored; 0 when empty).</summary>
		public static long Oct2Dec(string Value)
		{
			long r = 0;
			foreach (char c in Value ?? "")
				if (c >= '0' && c <= '7')
					r = r * 8 + (c - '0');
				else if (c != ' ' && c != '\0')
					break;
			return r;
		}

		/// <summary>The header checksum (POSIX ustar): the sum of the block's bytes, its 8-byte checksum field taken as blanks.</summary>
		public static long CheckSum(byte[] Block)
		{
			long r = 0;
			for (int i = 0; i < HeaderSize; i++)
				r += i >= 148 && i < 156 ? (byte)' ' : (i < Block.Length ? Block[i] : 0);
			return r;
		}
	}
}
