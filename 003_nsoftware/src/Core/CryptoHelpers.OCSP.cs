namespace Core
{
	// The members of the first-commit CryptoHelpers.cs that the CRLManager/OCSPManager engines (CrlManager, OCSPManager2) name,
	// moved here. Mend: ConvertSignatureValidity's case labels named as SBPKICommon.TSBCMSSignatureValidity has
	// them (svOk/svInvalidSignature/svNoSignerCertificate/svNoSigningTimeAttribute -> csvValid/csvInvalid/csvSignerNotFound/
	// csvGeneralFailure).
	public partial class CryptoHelpers
	{
		/// <summary>
		/// Outcomes that are not listed all map to 1.
		/// </summary>
		public static int ConvertSignatureValidity(SBPKICommon.TSBCMSSignatureValidity Validity)
		{
			int result;
			switch (Validity)
			{
				case SBPKICommon.TSBCMSSignatureValidity.csvValid:
					result = 0;
					break;
				case SBPKICommon.TSBCMSSignatureValidity.csvInvalid:
					result = 2;
					break;
				case SBPKICommon.TSBCMSSignatureValidity.csvSignerNotFound:
					result = 3;
					break;
				case SBPKICommon.TSBCMSSignatureValidity.csvGeneralFailure:
					result = 4;
					break;
				default:
					result = 1;
					break;
			}
			return result;
		}

		/// <summary>
		/// MapCodeToShort reverses this for 0 and 1 only. Other shorts give 0, which maps back to
		/// 2, not to the original value.
		/// </summary>
		public static int MapShortToCode(short Value)
		{
			int result;
			switch (Value)
			{
				case 0:
					result = 1;
					break;
				case 1:
					result = 2;
					break;
				default:
					result = 0;
					break;
			}
			return result;
		}

		public static short MapCodeToShort(int Value)
		{
			short result;
			switch (Value)
			{
				case 1:
					result = 0;
					break;
				case 2:
					result = 1;
					break;
				default:
					result = 2;
					break;
			}
			return result;
		}

		/// <summary>
		/// Flag 128 has no slot. Flags 256, 512 and 1024 move down one bit, and anything else,
		/// including combined flags, gives 0.
		/// </summary>
		public static int CompactFlagBit(int Value)
		{
			int result;
			switch (Value)
			{
				case 1:
					result = 1;
					break;
				case 2:
					result = 2;
					break;
				case 4:
					result = 4;
					break;
				case 8:
					result = 8;
					break;
				case 16:
					result = 16;
					break;
				case 32:
					result = 32;
					break;
				case 64:
					result = 64;
					break;
				case 256:
					result = 128;
					break;
				case 512:
					result = 256;
					break;
				case 1024:
					result = 512;
					break;
				default:
					result = 0;
					break;
			}
			return result;
		}

		/// <summary>
		/// Reverses CompactFlagBit for single bits. An unknown input yields 1, not 0.
		/// </summary>
		public static int ExpandFlagBit(int Value)
		{
			int result;
			switch (Value)
			{
				case 1:
					result = 1;
					break;
				case 2:
					result = 2;
					break;
				case 4:
					result = 4;
					break;
				case 8:
					result = 8;
					break;
				case 16:
					result = 16;
					break;
				case 32:
					result = 32;
					break;
				case 64:
					result = 64;
					break;
				case 128:
					result = 256;
					break;
				case 256:
					result = 512;
					break;
				case 512:
					result = 1024;
					break;
				default:
					result = 1;
					break;
			}
			return result;
		}

		/// <summary>
		/// Applies CompactFlagBit to every bit at once. For example, 0x301 (256|512|1) becomes
		/// 0x181. Bit 128 is dropped.
		/// </summary>
		public static int CompactFlags(int Flags)
		{
			int result = (int)0;
			if (((int)1 & Flags) == (int)1)
				result = (int)(result | 1);
			if (((int)2 & Flags) == (int)2)
				result = (int)(result | 2);
			if (((int)4 & Flags) == (int)4)
				result = (int)(result | 4);
			if (((int)8 & Flags) == (int)8)
				result = (int)(result | 8);
			if (((int)16 & Flags) == (int)16)
				result = (int)(result | 16);
			if (((int)32 & Flags) == (int)32)
				result = (int)(result | 32);
			if (((int)64 & Flags) == (int)64)
				result = (int)(result | 64);
			if (((int)256 & Flags) == (int)256)
				result = (int)(result | 128);
			if (((int)512 & Flags) == (int)512)
				result = (int)(result | 256);
			if (((int)1024 & Flags) == (int)1024)
				result = (int)(result | 512);
			return result;
		}
	}
}
