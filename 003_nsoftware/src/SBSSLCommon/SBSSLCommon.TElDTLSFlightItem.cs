/*
 * Stores one DTLS message held for a flight, with its content type and epoch and, for handshake
 * fragments, the message sequence and fragment position. Each constructor copies the given bytes
 * into a buffer the item owns: a full record as header plus body, a single handshake fragment, or
 * nothing for ChangeCipherSpec. Properties only read these fields, and Destroy releases the
 * buffer.
 */
namespace SBSSLCommon {
using SBUtils;
using SBSSLConstants;
using SBTypes;
#pragma warning disable 1591
using SBBaseClasses;
using SBLists;

#pragma warning restore 1591
  /// <summary>
  /// A flight item to contain a single DTLS message, either fragmented or whole.
  /// </summary>
  public class TElDTLSFlightItem : SBBaseClasses.TSBDisposableBase
  {
    protected internal byte[] FData;
    protected internal TSSL3ContentType FContentType;
    protected internal int FEpoch;
    // In case of fragmented message
    protected internal int FLength;
    protected internal int FMessageSeq;
    protected internal int FFragmentOffset;
    protected internal int FFragmentLength;
    protected internal int FHandshakeType;

    public TElDTLSFlightItem(TSSL3ContentType ContentType, byte[] Header, int HeaderStartIndex, int HeaderLen, byte[] Data, int DataStartIndex, int DataLen, int Epoch)
    {
      FContentType = ContentType;
      FEpoch = Epoch;
      // FData holds the header and then the body with no gap. A 12-byte header and 30-byte body
      // give 42 bytes, with the body starting at index 12. The fragment fields stay zero in this
      // form.
      SBUtils.__Global.SetLength(ref FData, HeaderLen + DataLen);
      SBBufferUtils.__Global.SBMove(Header, HeaderStartIndex, FData, 0, HeaderLen);
      SBBufferUtils.__Global.SBMove(Data, DataStartIndex, FData, HeaderLen, DataLen);
    }

    public TElDTLSFlightItem(int HandshakeType, int Len, int MessageSeq, int FragmentOffset, int FragmentLength, byte[] Fragment, int FragmentStartIndex, int Epoch)
    {
      // Only the fragment bytes are stored, without a header, while Len records the full message
      // length.
      FLength = Len;
      FMessageSeq = MessageSeq;
      FFragmentOffset = FragmentOffset;
      FFragmentLength = FragmentLength;
      SBUtils.__Global.SetLength(ref FData, FFragmentLength);
      SBBufferUtils.__Global.SBMove(Fragment, FragmentStartIndex, FData, 0, FFragmentLength);
      FHandshakeType = HandshakeType;
      FContentType = TSSL3ContentType.ctHandshake;
      FEpoch = Epoch;
    }

    public TElDTLSFlightItem(TSSL3ContentType ContentType)
    {
      // This form carries no data, so any content type other than ChangeCipherSpec is rejected.
      // FData stays null and the epoch stays 0.
      if (ContentType != TSSL3ContentType.ctChangeCipherSpec)
      {
        throw new SBBaseClasses.ESecureBlackboxError("Internal error");
      }
      FLength = 0;
      FMessageSeq = 0;
      FFragmentOffset = 0;
      FFragmentLength = 0;
      FContentType = TSSL3ContentType.ctChangeCipherSpec;
    }

    public override void Destroy()
    {
      SBUtils.__Global.ReleaseArray(ref FData);
      base.Destroy();
    }

    public int Epoch
    {
      get
      {
        return FEpoch;
      }
    }

    public TSSL3ContentType ContentType
    {
      get
      {
        return FContentType;
      }
    }

    public byte[] Data
    {
      get
      {
        // Returns the owned buffer itself, so changes made by the caller alter the item.
        return FData;
      }
    }

    public int Length
    {
      get
      {
        return FLength;
      }
    }

    public int MessageSeq
    {
      get
      {
        return FMessageSeq;
      }
    }

    public int FragmentOffset
    {
      get
      {
        return FFragmentOffset;
      }
    }

    public int FragmentLength
    {
      get
      {
        return FFragmentLength;
      }
    }

    public int HandshakeType
    {
      get
      {
        return FHandshakeType;
      }
    }
  }
}
