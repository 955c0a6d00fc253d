#if HAS_INLINE
using System.Runtime.CompilerServices;
#endif
using SBConstants;
using SBTypes;
using SBStrUtils;
using SBUtils;
using SBPDFCore;

namespace SBPDFCore
{
	public class TPDFEndD : TElPDFObject {
		public TPDFEndD(TElPDFFile Owner) : base(Owner) {
		}
	}
} // SBPDFCore
