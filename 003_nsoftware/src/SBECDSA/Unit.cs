using SBUtils;

using SBECCommon;
using SBASN1;
using SBAlgorithmicMath;
using SBECFieldMath;
using SBECMath;
using SBHashFunction;
using SBRNG;
using SBASN1Tree;
using SBBlobUtils;

namespace SBECDSA
{
  /// <summary>
  /// Holder type that derives from the unit's __Global.
  /// </summary>
  public class Unit : __Global 
  {
    public Unit()
    {
    }
  }
}
