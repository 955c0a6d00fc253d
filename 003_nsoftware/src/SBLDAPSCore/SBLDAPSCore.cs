/*
 * Declares two int enums. moNone = 0 comes before moAdd, so moAdd is 1, and scBase is 0.
 */
using SBASN1Tree;
using SBLDAPSCore;
using SBMath;
using SBUtils;
using SBX509;

namespace SBLDAPSCore
{
    public enum TSBLDAPModifyOperation : int
    {
        moNone,
        moAdd,
        moDelete,
        moReplace,
    }

    
    public enum TSBLDAPScope : int
    {
        scBase,
        scOneLevel,
        scSubTree,
    }

}
