/*
 * Orders PDF cross-reference entries by ascending Ofs for non-generic sorts: Compare subtracts Y's
 * Ofs from X's and returns the difference cast to int.
 */
using System.Collections;
using SBConstants;
using SBBaseClasses;
using SBUtils;
using SBPDFCore;
using SBTypes;
using __Types = SBTypes.__Global;
using __Strs = SBStrUtils.__Global;
using __Utils = SBUtils.__Global;
using __Base = SBBaseClasses.__Global;
namespace SBPDFCore {
          internal class TXrefSortByOfs : IComparer {
            public int Compare (object X, object Y) {
              int compare = (int) ((X as TElPDFXrefEntry).Ofs - (Y as TElPDFXrefEntry).Ofs);
              return compare;
            }
          }
}  // namespace SBPDFCore
