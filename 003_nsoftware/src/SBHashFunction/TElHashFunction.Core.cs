// Written from their callers (Core.JwsHashFunction): members of the absent TElHashFunction, additive to TElHashFunction.Provider.cs
// (whose Finish applies OutputEncoding through ApplyOutputEncoding).
namespace SBHashFunction
{
	public partial class TElHashFunction
	{
		public TSBHashEncoding OutputEncoding = TSBHashEncoding.heBinary;

		/// <summary>heBase64: the digest as the ASCII bytes of its base64 text.</summary>
		partial void ApplyOutputEncoding(ref byte[] Digest)
		{
			if (OutputEncoding == TSBHashEncoding.heBase64)
				Digest = System.Text.Encoding.ASCII.GetBytes(System.Convert.ToBase64String(Digest));
		}

		public void Update(byte[] Buffer)
		{
			Update(Buffer, 0, Buffer == null ? 0 : Buffer.Length);
		}

		/// <summary>Hashes Count bytes of Stream from its position; Count 0 means up to the end.</summary>
		public void UpdateStream(System.IO.Stream Stream, long Count)
		{
			byte[] Buf = new byte[65536];
			long Left = Count > 0 ? Count : long.MaxValue;
			while (Left > 0)
			{
				int r = Stream.Read(Buf, 0, (int)System.Math.Min(Buf.Length, Left));
				if (r <= 0)
					break;
				Update(Buf, 0, r);
				Left -= r;
			}
		}
	}
}
