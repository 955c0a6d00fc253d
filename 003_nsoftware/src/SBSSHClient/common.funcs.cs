using System;
using SBConstants;
using SBASN1;
using SBUtils;
using SBMD;
using SBStrUtils;
using SBMath;
using SBCryptoProv;
using SBSHA2;
using SBHashFunction;
using SBRSA;
using SBDSA;
using SBWinCertStorage;
using SBX509;
using SBPKCS7;
using SBPGPKeys;
using SBEdDSA;
using SBX509Ext;
using SBRandom;
using SBConstants;
using SBStrUtils;

namespace SBSSHClient
{
	public static partial class __Global
	{
		// Strip only leading 0x00 octets whereever possible
		internal static void TrimValueEx(ref byte[] Value, bool StripLeading, int ValLength)
		{
			// A null or empty value is returned unchanged, without being resized to ValLength.
			if ((Value != null ? ((System.Array)Value).Length : 0) == 0)
            {
				return;
            }

			int EndZeroCounter, OctetsCounter;
			
			// Only the first ValLength bytes are examined, and anything beyond them is dropped by
			// the final resize.
			int MaxAvailValSize = (int)SBUtils.__Global.Min(Value != null ? ((System.Array)Value).Length : 0, ValLength);
			
			// Remove leading zero octets
			for (EndZeroCounter = 0; (EndZeroCounter <= MaxAvailValSize - 1) && (Value[EndZeroCounter] == 0x00); ++EndZeroCounter);

			if (EndZeroCounter > 0)
            {
				int ZerosCount = 0;
				// This is the number of significant bytes left after the zeros are skipped. For
				// example, 00 00 12 34 with ValLength 4 gives 2.
				OctetsCounter = (MaxAvailValSize - EndZeroCounter + ZerosCount) - 0;
				// bitsign is set for MSB octet. If appropriate operation is not StripLeading, append a heading 0x00 octet
				// to meet the mpint (with sign bit depicter) value semantics
				if ((OctetsCounter > 0) && (Value[EndZeroCounter] >= 0x80) && (!StripLeading))
				{
					++ZerosCount;
					++OctetsCounter;
					// Extending the value if needed - adding 0x00 head to comply w/ semantics
					// This should be done before the respective move procedure to prevent extracting wrong data
					if (OctetsCounter > (MaxAvailValSize - EndZeroCounter + ZerosCount))
					{
						SBUtils.__Global.SetLength(ref Value, OctetsCounter);
					}

					Value[0] = 0x00;
				}
				else if (OctetsCounter > (MaxAvailValSize - EndZeroCounter + ZerosCount))
                {
					SBUtils.__Global.SetLength(ref Value, OctetsCounter);

				}

				// Moving the appending '0x00' heading NULL (if set) + meaningful data portion
				// to the buffer start
				SBBufferUtils.__Global.SBMove(Value, EndZeroCounter, Value, ZerosCount, (MaxAvailValSize - EndZeroCounter));

				// Re-adjusting the buffer size to fit the payload newly copied to the buffer beggining
				if (OctetsCounter <= ((MaxAvailValSize - EndZeroCounter) + ZerosCount))
                {
					SBUtils.__Global.SetLength(ref Value, OctetsCounter);
                }

            }
			else
            {
				// bitsign is set for MSB octet. If appropriate operation is not StripLeading, append a heading 0x00 octet
				// to meet the mpint (with sign bit depicter) value semantics
				// Extending buffer with one empty octet before copying the whole payload one position right
				if ((Value != null ? ((System.Array)Value).Length : 0) > 0 && Value[EndZeroCounter] >= 0x80 && !StripLeading)
				{
					MaxAvailValSize = (int)SBUtils.__Global.Min(Value != null ? ((System.Array)Value).Length : 0, ValLength);
					SBUtils.__Global.SetLength(ref Value, ValLength + 1);
					SBBufferUtils.__Global.SBMove(Value, 0, Value, 1, MaxAvailValSize);
					Value[0] = 0x00;
				}
                else
                {
					SBUtils.__Global.SetLength(ref Value, ValLength);

                }
            }

		}
	}
}
