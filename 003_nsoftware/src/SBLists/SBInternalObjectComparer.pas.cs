/*
 * Adapts either a non-generic IComparer or a generic IComparer<Object> to IComparer<Object>. One
 * of the two Init overloads must run before Compare is called. If both comparers have been set,
 * Compare uses the non-generic one.
 */
using SBBaseClasses;
using System;

namespace SBLists {
	#region Auxiliary types
	internal class TElInternalObjectComparer : System.Collections.Generic.IComparer<Object> {
		protected System.Collections.IComparer FOrigComparer;
		protected System.Collections.Generic.IComparer<Object> FOrigComparerObj;
		
		public TElInternalObjectComparer() {
			FOrigComparer = null;
			FOrigComparerObj = null;
		}
		
		public void Init(System.Collections.IComparer OrigComparer) {
			FOrigComparer = OrigComparer;
		}
		
		/// <summary>
		/// Only a comparer whose runtime object also implements IComparer&lt;Object&gt; is
		/// accepted. Any other comparer throws ESecureBlackboxError, and the stored comparer is
		/// left as it was.
		/// </summary>
		public void Init<T>(System.Collections.Generic.IComparer<T> OrigComparer) {
			if (!(OrigComparer is System.Collections.Generic.IComparer<Object>)) {
				throw new ESecureBlackboxError("Only IComparer<Object> parameter is supported");
			}
			FOrigComparerObj = OrigComparer as System.Collections.Generic.IComparer<Object>;
		}
		
		public int Compare(Object X, Object Y) {
			int Result;
			if (FOrigComparer != null) {
				Result = FOrigComparer.Compare(X, Y);
			} else {
				// This branch is reached only when no non-generic comparer was set, so the generic
				// Init must have run first.
				Result = FOrigComparerObj.Compare(X, Y);
			}
			return Result;
		}
	}
	#endregion
}
