// SBStreams' members the PDF document (Pdf/*) calls, absent from the unit's files.
namespace SBStreams
{
	public partial class __Global
	{
		public static void StreamSetSize(System.IO.Stream Stream, long Size)
		{
			Stream.SetLength(Size);
		}

		/// <summary>Copies Count bytes (0: everything) from Source's current position to Dest, without seeking Source.</summary>
		public static void CopyStreamNoSeek(System.IO.Stream Source, System.IO.Stream Dest, long Count)
		{
			byte[] buf = new byte[65536];
			long left = Count <= 0 ? long.MaxValue : Count;
			int n;
			while (left > 0 && (n = Source.Read(buf, 0, (int)System.Math.Min(buf.Length, left))) > 0)
			{
				Dest.Write(buf, 0, n);
				left -= n;
			}
		}
	}
}
