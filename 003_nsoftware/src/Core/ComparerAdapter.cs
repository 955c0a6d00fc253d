/*
 * Lets either a non-generic IComparer or an IComparer<object> serve as IComparer<object>. If both
 * are set, the non-generic one wins. If neither is set, Compare throws NullReferenceException.
 */
using System;
using System.Collections;
using System.Collections.Generic;
namespace Core {
    internal class ComparerAdapter : IComparer<object> {
        protected IComparer NonGenericComparer;
        protected IComparer<object> GenericComparer;

        public ComparerAdapter() {
            NonGenericComparer = null;
            GenericComparer = null;
        }

        public void SetComparer(IComparer comparer) {
            NonGenericComparer = comparer;
        }

        public void SetGenericComparer<T>(IComparer<T> comparer) {
            // Only comparers that are also IComparer<object> pass. For example, an
            // IComparer<string> fails, because variance converts IComparer<object> to
            // IComparer<string> but not the other way.
            if (!(comparer is IComparer<object>)) {
                ValueUtilities.ThrowError("Only IComparer<Object> parameter is supported");
            }
            GenericComparer = comparer as IComparer<object>;
        }

        public int Compare(object X, object Y) {
            if (NonGenericComparer != null) {
                return NonGenericComparer.Compare(X, Y);
            }
            return GenericComparer.Compare(X, Y);
        }
    }
}
