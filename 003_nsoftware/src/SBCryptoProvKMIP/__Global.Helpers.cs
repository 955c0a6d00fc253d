/*
 * Static helpers that turn the provider's own mode, padding and algorithm codes into numeric codes
 * and lengths, and that decode raw attribute bytes into .NET dates and booleans. The code mappers
 * return -1 for any code they do not list, and the length lookup writes 0 into both outputs for an
 * unlisted ID. Each helper stands alone: none keeps state or needs another to be called first.
 */
using System;
using SBConstants;
using SBUtils;
using SBBufferUtils;
using SBStrUtils;
using SBX509;
using SBDateUtils;
using SBPublicKeyCrypto;
using SBKMIPConstants;
using SBCryptoProv;
using SBCryptoProvKMIP;
namespace SBCryptoProvKMIP

{
  public partial class __Global
  {
    /// <summary>
    /// Returns a copy of the first Size bytes with leading zero bytes dropped. For example,
    /// {0,0,5,7} with Size 4 stops at I=2 and copies {5,7}. An all-zero buffer gives an empty
    /// array. Size must not exceed the buffer length.
    /// </summary>
    internal static byte[] TruncateZeros(byte[] Buffer, int Size)
    {
      byte[] result = null;
      int I;
      I = 0;
      // The bound is tested before Buffer[I], so the loop never reads at index Size.
      while (I <= Size - 1 && Buffer[I] == 0)
        I++;
      result = SBBufferUtils.__Global.CloneArray(Buffer, I, Size - I);
      return result;
    }
    
    /// <summary>
    /// Translates a provider mode code by a fixed table, so 2 gives 1 and 3 gives 4. Any code not
    /// listed yields -1.
    /// </summary>
    internal static int KMIPMode(int Mode)
    {
      int result = 0;
      switch (Mode)
      {
        case 2: result = 1; break;
        case 5: result = 2; break;
        case 4: result = 6; break;
        case 3: result = 4; break;
        case 7: result = 9; break;
        case 6: result = 8; break;
        default: result = - 1; break;
      }
      return result;
    }
    
    /// <summary>
    /// Only padding codes 1 and 2 have a translation; any other code yields -1.
    /// </summary>
    internal static int KMIPPadding(int Padding)
    {
      int result = 0;
      switch (Padding)
      {
        case 1: result = 3; break;
        case 2: result = 6; break;
        default: result = - 1; break;
      }
      return result;
    }
    
    /// <summary>
    /// Needs exactly eight bytes, read as a big-endian Int64 Unix time. A null value or any other
    /// length throws EElKMIPError.
    /// </summary>
    internal static System.DateTime GetDateTimeValue(byte[] Value)
    {
      System.DateTime result = default(System.DateTime);
      if ((Value != null ? ((System.Array)Value).Length : 0) == 8)
        result = SBDateUtils.__Global.UnixTimeToDateTime(SBBufferUtils.__Global.GetInt64FromByteArrayBE(Value, 0));
      else
        throw new SBKMIPConstants.EElKMIPError("Invalid DateTime value");
      return result;
    }
    
    /// <summary>
    /// Returns true only when the content equals the single byte 0x01. Any other content, including
    /// a longer buffer that ends in 0x01, gives false.
    /// </summary>
    internal static bool GetBooleanValue(byte[] Value)
    {
      bool result = false;
      if (SBBufferUtils.__Global.CompareContent(Value, SBUtils.__Global.BytesOfString(new string('\u0001', 1))))
        result = true;
      else
        result = false;
      return result;
    }
    
    /// <summary>
    /// Writes both outputs through ref for every input. An unlisted ID sets both to 0, and some
    /// listed IDs also set one field to 0.
    /// </summary>
    internal static void GetDefaultKeyAndBlockLengths(int AlgID, ref int KeyLen, ref int BlockLen)
    {
      switch (AlgID)
      {
        case 28673:
          KeyLen = 16;
          BlockLen = 0;
          break;
        case 28674:
          KeyLen = 8;
          BlockLen = 8;
          break;
        case 28675:
          KeyLen = 24;
          BlockLen = 8;
          break;
        case 28676:
          KeyLen = 16;
          BlockLen = 8;
          break;
        case 28677:
          KeyLen = 16;
          BlockLen = 16;
          break;
        case 28678:
          KeyLen = 24;
          BlockLen = 16;
          break;
        case 28679:
          KeyLen = 32;
          BlockLen = 16;
          break;
        case 28688:
          KeyLen = 16;
          BlockLen = 8;
          break;
        case 28689:
          KeyLen = 0;
          BlockLen = 16;
          break;
        case 28690:
          KeyLen = 0;
          BlockLen = 16;
          break;
        case 28691:
          KeyLen = 16;
          BlockLen = 8;
          break;
        case 28693:
          KeyLen = 0;
          BlockLen = 16;
          break;
        case 28694:
          KeyLen = 16;
          BlockLen = 16;
          break;
        case 28695:
          KeyLen = 24;
          BlockLen = 16;
          break;
        case 28696:
          KeyLen = 32;
          BlockLen = 16;
          break;
        case 28697:
          KeyLen = 16;
          BlockLen = 16;
          break;
        case 28698:
          KeyLen = 24;
          BlockLen = 16;
          break;
        case 28699:
          KeyLen = 32;
          BlockLen = 16;
          break;
        case 28700:
          KeyLen = 16;
          BlockLen = 16;
          break;
        case 28701:
          KeyLen = 24;
          BlockLen = 16;
          break;
        case 28702:
          KeyLen = 32;
          BlockLen = 16;
          break;
        case 28704:
          KeyLen = 16;
          BlockLen = 16;
          break;
        case 28705:
          KeyLen = 16;
          BlockLen = 16;
          break;
        default:
          KeyLen = 0;
          BlockLen = 0;
          break;
      }
    }
  }
}
