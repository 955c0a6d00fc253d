/*
 * Wraps the hash library for OpenPGP hash algorithm numbers, translating each number before use.
 * MDFinalize frees the hash object and nulls the caller's reference, so every hashing run needs a
 * fresh MDInitialize.
 */
using SBHashFunction;
using SBPGPUtils;
using SBUtils;

namespace SBPGPMD
{
	public class __Global
	{
		public static int MDGetDigestSize(int Algorithm)
		{
			// Converts bits to bytes, so a 160-bit digest gives 20.
			int result = TElHashFunction.GetDigestSizeBits(SBPGPUtils.__Global.TranslateMDAlgorithmFromPGP(Algorithm), null) >> 3;
			return result;
		}

		public static void MDInitialize(ref TElHashFunction HashFunction, int Algorithm)
        {
			HashFunction = new TElHashFunction(SBPGPUtils.__Global.TranslateMDAlgorithmFromPGP(Algorithm), null);
        }

		/// <summary>
		/// One-shot hash of the first Size bytes of Data.
		/// </summary>
		public static byte[] MDHash(int Algorithm, byte[] Data, int Size)
        {
			TElHashFunction h = null;

			MDInitialize(ref h, Algorithm);

			h.Update(Data, 0, Size);

            byte[] result = MDFinalize(ref h);
			return result;
        }

        public static byte[] MDFinalize(ref TElHashFunction HashFunction)
        {
			byte[] result = HashFunction.Finish();

			var hashFunctionObj = (object)HashFunction;
			SBUtils.__Global.FreeAndNil(ref hashFunctionObj);
			HashFunction = (TElHashFunction)hashFunctionObj;
			return result;
		}
    }
}
