/*
 * Empty class deriving from this namespace's __Global, exposing its statics.
 */
using SBUtils;
using SBConstants;
using SBASN1Tree;
using SBStrUtils;
using SBASN1;
using SBX509;

namespace SBDumper
{
  public class Unit : __Global 
  {
    public Unit()
    {
    }
  }
}
