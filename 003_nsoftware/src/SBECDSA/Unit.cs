/*
 * Empty class deriving from this namespace's __Global, exposing its statics.
 */
using SBUtils;

using SBECCommon;
using SBASN1;
using SBECMath;
using SBHashFunction;
using SBASN1Tree;

namespace SBECDSA
{
  public class Unit : __Global 
  {
    public Unit()
    {
    }
  }
}
