// Written from its callers (TElBuiltInHashFunction): the SBCRC unit's __Global is absent from the first commit (its Unit class
// is there). CRC-32 (IEEE 802.3, reflected polynomial 0xEDB88320) and CRC-32C (Castagnoli, reflected 0x82F63B78), continued
// from a running value: pass 0 to start, and the previous result to continue over more data.
namespace SBCRC
{
	public partial class __Global
	{
		static readonly uint[] Table32 = MakeTable(0xEDB88320);
		static readonly uint[] Table32C = MakeTable(0x82F63B78);

		static uint[] MakeTable(uint Poly)
		{
			uint[] T = new uint[256];
			for (uint n = 0; n < 256; n++)
			{
				uint c = n;
				for (int k = 0; k < 8; k++)
					c = (c & 1) != 0 ? Poly ^ (c >> 1) : c >> 1;
				T[n] = c;
			}
			return T;
		}

		static uint Update(uint[] T, byte[] Buffer, int StartIndex, int Count, uint Crc)
		{
			uint c = ~Crc;
			for (int i = StartIndex; i < StartIndex + Count; i++)
				c = T[(c ^ Buffer[i]) & 0xff] ^ (c >> 8);
			return ~c;
		}

		public static uint CRC32(byte[] Buffer, int StartIndex, int Count, uint Crc)
		{
			return Update(Table32, Buffer, StartIndex, Count, Crc);
		}

		public static uint CRC32C(byte[] Buffer, int StartIndex, int Count, uint Crc)
		{
			return Update(Table32C, Buffer, StartIndex, Count, Crc);
		}
	}
}
