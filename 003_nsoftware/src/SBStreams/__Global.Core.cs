// Written from their callers (Core.ProviderSettings, Core.StreamUtils): members of the SBStreams unit's absent __Global, additive
// to SBStreams/__Global.cs.
namespace SBStreams
{
	public partial class __Global
	{
		public static void SetStreamPosition(System.IO.Stream Stream, long Position)
		{
			StreamSetPosition(Stream, Position);
		}

		public static void StreamWrite(System.IO.Stream Stream, byte[] Buffer)
		{
			StreamWrite(Stream, Buffer, 0, Buffer.Length);
		}

		/// <summary>The rest of the stream from its current position.</summary>
		public static byte[] StreamReadAllFromCurrentPosition(System.IO.Stream Stream)
		{
			var ms = new System.IO.MemoryStream();
			Stream.CopyTo(ms);
			return ms.ToArray();
		}

		/// <summary>The stream's content from its start.</summary>
		public static byte[] StreamReadAll(System.IO.Stream Stream)
		{
			Stream.Position = 0;
			var ms = new System.IO.MemoryStream();
			Stream.CopyTo(ms);
			return ms.ToArray();
		}

		/// <summary>Copies Count bytes (all that remain when Count is 0 or less) of Source from Offset to Dest; with
		/// RestorePosition the source position is put back afterwards.</summary>
		public static void CopyStream(System.IO.Stream Source, System.IO.Stream Dest, long Offset, long Count, bool RestorePosition)
		{
			long saved = Source.Position;
			Source.Position = Offset;
			CopyStream(Source, Dest, Count > 0 ? Count : Source.Length - Offset);
			if (RestorePosition)
				Source.Position = saved;
		}
	}
}
