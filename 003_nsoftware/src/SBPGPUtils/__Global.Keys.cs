using System;
using System.Text;

namespace SBPGPUtils
{
	// Members of the absent unit's globals that the key classes and engines call (written from their callers).
	public partial class __Global
	{
		/// <summary>Key ID as upper-case hex: all 8 bytes when LongID, else the last 4.</summary>
		public static string KeyID2Str(byte[] KeyID, bool LongID)
		{
			if (KeyID == null)
				return "";
			int start = LongID ? 0 : Math.Max(0, KeyID.Length - 4);
			StringBuilder sb = new StringBuilder();
			for (int i = start; i < KeyID.Length; i++)
				sb.Append(KeyID[i].ToString("X2"));
			return sb.ToString();
		}

		public static string KeyFP2Str(byte[] KeyFP)
		{
			return KeyID2Str(KeyFP, true);
		}

		/// <summary>The OpenPGP hash number of a library hash algorithm code (0 for others).</summary>
		public static int TranslateMDAlgorithmToPGP(int Algorithm)
		{
			for (int i = 1; i <= 14; i++)
				if (TranslateMDAlgorithmFromPGP(i) == Algorithm && Algorithm != SBConstants.__Global.SB_ALGORITHM_UNKNOWN)
					return i;
			return 0;
		}

		public static bool CompareKeyID(byte[] ID1, byte[] ID2)
		{
			if (ID1 == null || ID2 == null || ID1.Length != ID2.Length)
				return false;
			for (int i = 0; i < ID1.Length; i++)
				if (ID1[i] != ID2[i])
					return false;
			return true;
		}
	}
}
