using System;
#if HAS_INLINE
using System.Runtime.CompilerServices;
#endif
using System.Collections;
using SBConstants;
using SBTypes;
using SBStrUtils;
using SBUtils;
using SBPDFCore;
using SBLists;

namespace SBPDFCore
{
	internal partial class TElPDFRefSortedArray : TElPDFArray {
		protected internal SBLists.ArrayList FSortedList;
		protected internal long FMaxValue;
		protected internal void RemoveRef(TElPDFObject v) {
			if (v == null)
				return;
			if (!(v is TElPDFRef))
				throw new EElPDFTypeError(720905, "Invalid type {0} in Root object list", SBUtils.__Global.GetObjectClassName(v));
			TElPDFRef r = (TElPDFRef)v;
			int i = InternalFind(r.ObjNumber, r.GenNumber);
			if (i >= 0)
				FSortedList.RemoveAt(i);
		}
		public override void SetItem(long Index, TElPDFObject v) {
			RemoveRef(FList[(int)Index] as TElPDFObject);
			AddRef(v);
			base.SetItem(Index, v);
		}
		public TElPDFRefSortedArray(TElPDFFile Owner) : base(Owner) {
			FSortedList = new SBLists.ArrayList();
			FMaxValue = 0;
		}
		
		public override void Destroy()  {
			object a;
			a = FSortedList;
			SBUtils.__Global.FreeAndNil(ref a);
			FSortedList = (SBLists.ArrayList)a;
			base.Destroy();
		}
		public override TElPDFObject CreateCopy() {
			throw new EElPDFError(720897, "Failed to clone object");
		}
		
		public override void Add(TElPDFObject v)
		{
			AddRef(v);
			base.Add(v);
		}
		
		public override void Insert(TElPDFObject v, int Position)
		{
			AddRef(v);
			base.Insert(v, Position);
		}
		
		public override void Remove(TElPDFObject v)
		{
			RemoveRef(v);
			base.Remove(v);
		}
		
		public override void Clear()
		{
			base.Clear();
			FSortedList.Clear();
		}
		
		public TElPDFRef Find(int ObjNumber, int GenNumber)
		{
			int i = InternalFind(ObjNumber, GenNumber);
			TElPDFRef _ret = i >= 0 ? FSortedList[i] as TElPDFRef : null;
			return _ret;
		}
	}
} // SBPDFCore
namespace SBPDFCore
{
	internal class TXrefSortByGen : System.Collections.IComparer {
		public int Compare(object X, object Y) {
			TElPDFXrefEntry A;
			TElPDFXrefEntry B;
			A = X as TElPDFXrefEntry;
			B = Y as TElPDFXrefEntry;
			return A.GenN != B.GenN ? A.GenN - B.GenN : A.ObjN - B.ObjN;
		}
	}
} // SBPDFCore
namespace SBPDFCore
{
	internal class TXrefSortByObj : System.Collections.IComparer {
		public int Compare(object X, object Y) {
			int retval = (X as TElPDFXrefEntry).ObjN - (Y as TElPDFXrefEntry).ObjN;
			return retval;
		}
	}
} // SBPDFCore
