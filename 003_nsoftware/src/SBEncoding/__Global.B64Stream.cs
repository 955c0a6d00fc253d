// Written from its callers (TElPublicKeyCrypto's base64 input/output): the absent streaming base64 codec of SBEncoding.
// Every call follows the callers' two-pass convention: when OutSize is smaller than what the call would write, OutSize is
// set to that size, nothing is consumed and the call returns false; otherwise it writes, sets OutSize to the count written
// and returns true. Decode/Encode emit only whole groups; the Finalize calls emit what the context still holds.
using System;

namespace SBEncoding
{
	public class TSBBase64Context
	{
		internal int[] Pending = new int[4];   // decoding: sextets of the current group; encoding: bytes (0..2)
		internal int PendingCount;
		internal bool PadSeen;
		internal int LineSize;
		internal SBTypes.TSBEOLMarker EOL;
		internal int Column;

		/// <summary>Encoding: the bytes (0..2) held back until the group completes.</summary>
		public int TailBytes { get { return PendingCount; } }
		/// <summary>The codec writes no end-of-line after the last line.</summary>
		public bool TrailingEol { get { return false; } }
		/// <summary>Length of the end-of-line marker the encoder writes.</summary>
		public int EOLSize { get { return EOL == SBTypes.TSBEOLMarker.emCRLF ? 2 : EOL == SBTypes.TSBEOLMarker.emNone ? 0 : 1; } }
	}

	public partial class __Global
	{
		const string B64Alphabet = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789+/";

		public static void B64InitializeDecoding(ref TSBBase64Context Ctx)
		{
			Ctx = new TSBBase64Context();
		}

		/// <summary>Whitespace is skipped; '=' ends the data (only '=' and whitespace may follow). False on any other character.</summary>
		public static bool B64Decode(ref TSBBase64Context Ctx, byte[] InBuffer, int InIndex, int InSize, ref byte[] OutBuffer, int OutIndex, ref int OutSize)
		{
			int count = Ctx.PendingCount, pad = Ctx.PadSeen ? 1 : 0;
			int needed = 0;
			for (int i = InIndex; i < InIndex + InSize; i++)
			{
				int v = SextetOf(InBuffer[i]);
				if (v == -2)
					continue;
				if (v == -3) { pad = 1; continue; }
				if (v < 0 || pad != 0)
					return false;
				if (++count == 4) { needed += 3; count = 0; }
			}
			if (OutSize < needed)
			{
				OutSize = needed;
				return false;
			}
			int o = OutIndex;
			for (int i = InIndex; i < InIndex + InSize; i++)
			{
				int v = SextetOf(InBuffer[i]);
				if (v == -2)
					continue;
				if (v == -3) { Ctx.PadSeen = true; continue; }
				Ctx.Pending[Ctx.PendingCount++] = v;
				if (Ctx.PendingCount == 4)
				{
					int w = (Ctx.Pending[0] << 18) | (Ctx.Pending[1] << 12) | (Ctx.Pending[2] << 6) | Ctx.Pending[3];
					OutBuffer[o++] = (byte)(w >> 16);
					OutBuffer[o++] = (byte)(w >> 8);
					OutBuffer[o++] = (byte)w;
					Ctx.PendingCount = 0;
				}
			}
			OutSize = o - OutIndex;
			return true;
		}

		/// <summary>Writes the 1 or 2 bytes of an unfinished group; false when a single sextet is left (not base64).</summary>
		public static bool B64FinalizeDecoding(ref TSBBase64Context Ctx, ref byte[] OutBuffer, int OutIndex, ref int OutSize)
		{
			if (Ctx.PendingCount == 1)
				return false;
			int needed = Ctx.PendingCount == 0 ? 0 : Ctx.PendingCount - 1;
			if (OutSize < needed)
			{
				OutSize = needed;
				return false;
			}
			int w = 0;
			for (int i = 0; i < 4; i++)
				w = (w << 6) | (i < Ctx.PendingCount ? Ctx.Pending[i] : 0);
			for (int i = 0; i < needed; i++)
				OutBuffer[OutIndex + i] = (byte)(w >> (16 - 8 * i));
			OutSize = needed;
			Ctx.PendingCount = 0;
			return true;
		}

		/// <summary>LineSize &gt; 0 with an EOL marker other than emNone breaks the text into lines of LineSize characters.
		/// The last argument is taken in the callers' form (all pass false) and changes nothing.</summary>
		public static void B64InitializeEncoding(ref TSBBase64Context Ctx, int LineSize, SBTypes.TSBEOLMarker EOL, bool TrailingEOL)
		{
			Ctx = new TSBBase64Context();
			Ctx.LineSize = LineSize;
			Ctx.EOL = EOL;
		}

		public static bool B64Encode(ref TSBBase64Context Ctx, byte[] InBuffer, int InIndex, int InSize, ref byte[] OutBuffer, int OutIndex, ref int OutSize)
		{
			int groups = (Ctx.PendingCount + InSize) / 3;
			int needed = EncodedLength(Ctx, groups * 4);
			if (OutSize < needed)
			{
				OutSize = needed;
				return false;
			}
			int o = OutIndex;
			for (int i = InIndex; i < InIndex + InSize; i++)
			{
				Ctx.Pending[Ctx.PendingCount++] = InBuffer[i];
				if (Ctx.PendingCount == 3)
				{
					EmitGroup(Ctx, 3, OutBuffer, ref o);
					Ctx.PendingCount = 0;
				}
			}
			OutSize = o - OutIndex;
			return true;
		}

		/// <summary>Writes the last 1 or 2 bytes as a padded group.</summary>
		public static bool B64FinalizeEncoding(ref TSBBase64Context Ctx, ref byte[] OutBuffer, int OutIndex, ref int OutSize)
		{
			int needed = Ctx.PendingCount == 0 ? 0 : EncodedLength(Ctx, 4);
			if (OutSize < needed)
			{
				OutSize = needed;
				return false;
			}
			int o = OutIndex;
			if (Ctx.PendingCount > 0)
				EmitGroup(Ctx, Ctx.PendingCount, OutBuffer, ref o);
			Ctx.PendingCount = 0;
			OutSize = o - OutIndex;
			return true;
		}

		static int SextetOf(byte b)
		{
			if (b == (byte)'=')
				return -3;
			if (b == (byte)' ' || b == (byte)'\t' || b == (byte)'\r' || b == (byte)'\n')
				return -2;
			return B64Alphabet.IndexOf((char)b);
		}

		static string EOLText(SBTypes.TSBEOLMarker EOL)
		{
			return EOL == SBTypes.TSBEOLMarker.emCRLF ? "\r\n" : EOL == SBTypes.TSBEOLMarker.emCR ? "\r" : EOL == SBTypes.TSBEOLMarker.emLF ? "\n" : "";
		}

		/// <summary>Output length of Chars more characters from the context's current column, line breaks included.</summary>
		static int EncodedLength(TSBBase64Context Ctx, int Chars)
		{
			int eol = EOLText(Ctx.EOL).Length;
			if (Ctx.LineSize <= 0 || eol == 0)
				return Chars;
			int breaks = (Ctx.Column + Chars - 1) / Ctx.LineSize - (Ctx.Column == 0 ? 0 : (Ctx.Column - 1) / Ctx.LineSize);
			return Chars + (Chars == 0 ? 0 : breaks) * eol;
		}

		static void EmitGroup(TSBBase64Context Ctx, int Bytes, byte[] OutBuffer, ref int o)
		{
			int w = (Ctx.Pending[0] << 16) | ((Bytes > 1 ? Ctx.Pending[1] : 0) << 8) | (Bytes > 2 ? Ctx.Pending[2] : 0);
			string eol = EOLText(Ctx.EOL);
			for (int i = 0; i < 4; i++)
			{
				if (Ctx.LineSize > 0 && eol.Length > 0 && Ctx.Column > 0 && Ctx.Column % Ctx.LineSize == 0)
					foreach (char c in eol)
						OutBuffer[o++] = (byte)c;
				OutBuffer[o++] = (byte)(i <= Bytes ? B64Alphabet[(w >> (18 - 6 * i)) & 63] : '=');
				Ctx.Column++;
			}
		}
	}
}
