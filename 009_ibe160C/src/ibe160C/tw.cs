/*
 * Forwards every write both to an optional downstream stream and to the metadata sink under a
 * fixed channel label, in that order. Only the downstream stream receives EX and EV.
 */
namespace ibe160C
{
	#pragma warning disable 1591

	internal sealed class tw : EngineStream
	{
		private tz myMetadataSink = null;
		private string myChannelLabel = null;
		/// <summary>
		/// Reused for every single-byte write so that cz(int) does not allocate an array per byte.
		/// </summary>
		private byte[] singleByteArray = new byte[1];

		public tw(EngineStream in_sink, tz _metadataSink, string _channelLabel)
		{
			myMetadataSink = _metadataSink;
			myChannelLabel = _channelLabel;
			out_sink = in_sink;
		}

		EngineStream out_sink = null;

		public override void cz(int d)
		{
			if (out_sink != null)
			{
				out_sink.cz(d);
			}

			if (myMetadataSink != null)
			{
				singleByteArray[0] = (byte)(d & 0xff);
				myMetadataSink.u(myChannelLabel, singleByteArray, 0, 1);
			}
		}

		public override void cz(byte[] d)
		{
			Q(d, 0, d.Length);
		}

		public override void Q(byte[] d, int s, int len)
		{
			if (out_sink != null)
			{
				out_sink.Q(d, s, len);
			}

			if (myMetadataSink != null)
			{
				myMetadataSink.u(myChannelLabel, d, s, len);
			}
		}

		public override void EX()
		{
			if (out_sink != null)
				out_sink.EX();
		}

		public override void EV()
		{
			if (out_sink != null)
				out_sink.EV();
		}
	}
}
