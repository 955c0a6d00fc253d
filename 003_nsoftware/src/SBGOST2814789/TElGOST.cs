// Written from its callers (the built-in hash function TElBuiltInHashFunction): the GOST 28147-89 class is absent from the first
// commit. Only the members called: the MAC (imitovstavka) over BouncyCastle's GOST 28147 MAC with Key and, when set, IV (its
// default substitution block), and MakeSubstBlock, which turns the 128 S-box values given column by column (each character a
// hexadecimal digit or the value itself) into the block rows.
namespace SBGOST2814789
{
	public class TElGOST : SBGOSTCommon.TElGOSTBase
	{
		public byte[] IV;
		public byte[] Key;

		public void MAC_Block(byte[] Buffer, int StartIndex, int Count)
		{
			FData.Write(Buffer, StartIndex, Count);
		}

		public void MAC_Finalize(int DigestBits, out byte[] Mac)
		{
			var M = new Org.BouncyCastle.Crypto.Macs.Gost28147Mac();
			Org.BouncyCastle.Crypto.ICipherParameters P = new Org.BouncyCastle.Crypto.Parameters.KeyParameter(Key);
			if (IV != null && IV.Length > 0)
				P = new Org.BouncyCastle.Crypto.Parameters.ParametersWithIV(P, IV);
			M.Init(P);
			byte[] Data = FData.ToArray();
			M.BlockUpdate(Data, 0, Data.Length);
			byte[] Full = new byte[M.GetMacSize()];
			M.DoFinal(Full, 0);
			Mac = SBBufferUtils.__Global.CloneArray(Full, 0, System.Math.Min(Full.Length, DigestBits >> 3));
			Reset();
		}

		public class MetaClass
		{
			public static readonly MetaClass Instance = new MetaClass();

			public byte[] MakeSubstBlock(string Block)
			{
				if (Block == null || Block.Length != 128)
					throw new SBHashFunction.EElHashFunctionError(88069, "Invalid substitution block");
				byte[] R = new byte[128];
				for (int i = 0; i < 128; i++)
				{
					char c = Block[i];
					int v = c < 16 ? c : System.Convert.ToInt32(c.ToString(), 16);
					R[(i & 7) * 16 + (i >> 3)] = (byte)v;
				}
				return R;
			}
		}
	}
}
