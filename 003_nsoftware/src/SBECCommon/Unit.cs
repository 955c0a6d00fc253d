/*
 * Empty class deriving from this namespace's __Global, exposing its statics.
 */
using SBUtils;
using SBConstants;


using SBASN1;

namespace SBECCommon
{
  public class Unit : __Global 
  {
    public Unit()
    {
    }
  }
}
