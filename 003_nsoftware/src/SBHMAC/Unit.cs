/*
 * Declares an empty public class Unit in the SBHMAC namespace that derives from __Global.
 */
using static SBUtils.Unit;

namespace SBHMAC {
public class Unit : __Global {
}
}
