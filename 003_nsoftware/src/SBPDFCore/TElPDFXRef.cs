#if HAS_INLINE
using System.Runtime.CompilerServices;
#endif
using SBConstants;
using SBTypes;
using SBStrUtils;
using SBUtils;
using SBPDFCore;
using SBLists;

namespace SBPDFCore
{
	public class TElPDFXRef : TElPDFCpxObj {
		protected internal TElPDFDictionary fTrailer;
		protected internal bool FStreamUsed;
		protected internal TElPDFStream FStream;
		protected internal void SetTrailer(TElPDFDictionary Value) {
			fTrailer = Value;
			if (Value != null)
				Value.FParent = this;
		}
		public TElPDFXRef(TElPDFFile Owner) : base(Owner) {
			fTrailer = null;
			FStream = null;
			FStreamUsed = false;
		}
		
		public override void Destroy()  {
			fTrailer = null;
			FStream = null;
			base.Destroy();
		}

		public TElPDFDictionary Trailer {
			get {
				return fTrailer;
			}
			set {
				SetTrailer(value);
			}
		}
	}
} // SBPDFCore
