/*
 * An ASiC signature of timestamp type. It keeps the TSP client passed at construction and
 * timestamp info set from outside. Destroy frees that info, and the info's certificates are
 * exported when validation elements are collected.
 */
using SBUtils;

using SBCustomCertStorage;
using SBCRLStorage;
using SBOCSPStorage;

using SBASN1Tree;
using SBTSPClient;

namespace SBASiCContainer
{
  /// <summary>
  /// Implements ASiC Timestamp signature.
  /// </summary>
  public class TElASiCTimestamp : TElASiCSignature
  {
    protected internal TElCustomTSPClient FTSPClient;
    protected internal TElClientTSPInfo FTSPInfo;
    
    public TElASiCTimestamp() : this(null)
    {}

    public TElASiCTimestamp(TElCustomTSPClient Client) : base()
    {
      FTSPClient = Client;
      FSignatureType = TSBASiCSignatureType.astTimestamp;
    }
    public override void Destroy()
    {
      FTSPClient = null;
      if (FTSPInfo != null)
      {
        object info = FTSPInfo;
        // FreeAndNil takes a ref object, so the field goes through a local and the result is
        // written back.
        SBUtils.__Global.FreeAndNil(ref info);
        FTSPInfo = (TElClientTSPInfo)info;
      }
		  base.Destroy();
    }

    public override void ExtractAllValidationElements(TElCustomCertStorage Storage, TElMemoryCRLStorage Crls, TElOCSPResponseStorage Ocsps)
    {
      // Only certificates are exported; the CRL and OCSP storages are not used.
      if (FTSPInfo != null)
        FTSPInfo.Certificates.ExportTo(Storage);
    }

    public TElCustomTSPClient TSPClient { get { return FTSPClient; } }
    public TElClientTSPInfo TSPInfo { get { return FTSPInfo; } set { FTSPInfo = value; } }
  }
}
