/*
 * Empty class deriving from this namespace's __Global, exposing its statics.
 */
using SBMath;
using SBUtils;

namespace SBECMath
{
  public class Unit : __Global 
  {
    public Unit()
    {
    }
  }
}
