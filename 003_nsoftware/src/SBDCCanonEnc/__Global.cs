// Written from its callers: the canonical DC encoding (SBDCCanonEnc, absent from the first commit) that a
// request signature covers: each node as its name and value (UTF-8, each with a 4-byte big-endian length), its child
// count, then its children in order. Only writing is needed (the server hashes messages, never reads this form back).
using System.IO;
using SBDCEnc;

namespace SBDCCanonEnc
{
	public class TElDCCanonEncoding : TElDCEncoding
	{
		public override void Save(TElDCNode Node, Stream Stream)
		{
			WriteString(Stream, Node.Name);
			WriteString(Stream, Node.Value);
			WriteInt(Stream, Node.NodeCount);
			for (int i = 0; i < Node.NodeCount; i++)
				Save(Node[i], Stream);
		}

		public override void Load(TElDCNode Node, byte[] Buffer, int Count)
		{
			throw new SBBaseClasses.ESecureBlackboxError("The canonical DC encoding is write-only");
		}

		static void WriteString(Stream Stream, string S)
		{
			byte[] B = SBStrUtils.__Global.StrToUTF8(S ?? "") ?? new byte[0];
			WriteInt(Stream, B.Length);
			Stream.Write(B, 0, B.Length);
		}

		static void WriteInt(Stream Stream, int V)
		{
			Stream.Write(new byte[] { (byte)(V >> 24), (byte)(V >> 16), (byte)(V >> 8), (byte)V }, 0, 4);
		}
	}

	public static class __Global
	{
		static TElDCEncoding G_DCCanonEncoding;

		public static TElDCEncoding DCCanonEncoding()
		{
			if (G_DCCanonEncoding == null)
				G_DCCanonEncoding = new TElDCCanonEncoding();
			return G_DCCanonEncoding;
		}
	}
}
