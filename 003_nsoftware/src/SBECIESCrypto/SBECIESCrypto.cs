/*
 * Republishes the ECIES enum members as constants on the partial __Global, so code can use short
 * names without the enum type. Unit derives from __Global and exposes them too.
 */
using SBUtils;


using SBECCommon;
using SBASN1;
using SBAlgorithmicMath;
using SBBlockCipher;
using SBHashFunction;
using SBRNG;
using SBBlobUtils;
using SBASN1Tree;

namespace SBECIESCrypto
{
  #region Consts and types	

  public partial class __Global
  {
    /// <summary>
    /// The four key-agreement constants map one-to-one onto TSBECIESKAType members of the same
    /// name.
    /// </summary>
    public const TSBECIESKAType katPoint = TSBECIESKAType.katPoint;
    public const TSBECIESKAType katCoordinate = TSBECIESKAType.katCoordinate;
    public const TSBECIESKAType katHashPoint = TSBECIESKAType.katHashPoint;
    public const TSBECIESKAType katHashCoordinate = TSBECIESKAType.katHashCoordinate;
    /// <summary>
    /// These names differ from the enum's: KdfType1 is ktKDF1 and KdfType2 is ktKDF2.
    /// </summary>
    public const TSBECIESKDFType KdfType1 = TSBECIESKDFType.ktKDF1;
    public const TSBECIESKDFType KdfType2 = TSBECIESKDFType.ktKDF2;
    public const TSBECIESKDFInterpretation kiEncMac = TSBECIESKDFInterpretation.kiEncMac;
    public const TSBECIESKDFInterpretation kiMacEnc = TSBECIESKDFInterpretation.kiMacEnc;
  }
  #endregion

  /// <summary>
  /// Empty class reaching these constants through __Global.
  /// </summary>
  public class Unit : __Global
  {
    public Unit()
    {
    }
  }
}
