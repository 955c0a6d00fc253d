using SBUtils;
using SBConstants;


using SBBlobUtils;
using SBASN1;
using SBAlgorithmicMath;

namespace SBECCommon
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
