// Written from its callers (ASN1DataSource, SBPKCS10): the SBStreams unit's __Global is absent from the first commit (only the members called).
namespace SBStreams
{
	public partial class __Global
	{
		public static long StreamSize(System.IO.Stream Stream)
		{
			return Stream.Length;
		}

		public static void StreamSetPosition(System.IO.Stream Stream, long Position)
		{
			Stream.Position = Position;
		}

		/// <summary>Reads up to Count bytes into Buffer at StartIndex, stopping early only at the end of the stream; returns the number read.</summary>
		public static int StreamReadAvailable(System.IO.Stream Stream, byte[] Buffer, int StartIndex, int Count)
		{
			int read = 0;
			while (read < Count)
			{
				int r = Stream.Read(Buffer, StartIndex + read, Count - read);
				if (r <= 0)
					break;
				read += r;
			}
			return read;
		}
	
		public static void StreamWrite(System.IO.Stream Stream, byte[] Buffer, int StartIndex, int Count)
		{
			Stream.Write(Buffer, StartIndex, Count);
		}

		/// <summary>Reads until Count bytes are in or the stream ends; returns the count read.</summary>
		public static int StreamRead(System.IO.Stream Stream, byte[] Buffer, int StartIndex, int Count)
		{
			return StreamReadAvailable(Stream, Buffer, StartIndex, Count);
		}

		/// <summary>Copies Count bytes from Source's position to Dest (SBPKCS10's stream load).</summary>
		public static void CopyStream(System.IO.Stream Source, System.IO.Stream Dest, long Count)
		{
			byte[] Buf = new byte[65536];
			while (Count > 0)
			{
				int r = Source.Read(Buf, 0, (int)System.Math.Min(Buf.Length, Count));
				if (r <= 0)
					break;
				Dest.Write(Buf, 0, r);
				Count -= r;
			}
		}

		public static long StreamBytesRemaining(System.IO.Stream Stream)
		{
			return Stream.Length - Stream.Position;
		}
}
}
