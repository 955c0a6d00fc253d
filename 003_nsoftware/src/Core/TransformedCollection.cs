/*
 * Shows a source ICollection through a forward transform. Count, IsSynchronized and SyncRoot come
 * straight from the source. CopyTo and GetEnumerator map each element with ForwardTransform, so
 * the source itself is never modified.
 */
using System;
using System.Collections;
namespace Core {
    public class TransformedCollection : ICollection {
        internal ICollection Source;
        protected internal bool ShouldTransform;
        protected internal ObjectTransformEvent ForwardTransform;
        protected internal ObjectTransformEvent ReverseTransform;

        protected internal object ApplyForward(object value) {
            // A null value is returned as null without calling the delegate, so the transform
            // never receives null.
            if (value == null) {
                return null;
            }
            return ForwardTransform.Invoke(value);
        }

        protected internal object ApplyReverse(object value) {
            if (value == null) {
                return null;
            }
            return ReverseTransform.Invoke(value);
        }

        protected internal int CountSource() {
            return Source.Count;
        }

        protected internal bool IsSourceSynchronized() {
            return Source.IsSynchronized;
        }

        protected internal object GetSourceSyncRoot() {
            return Source.SyncRoot;
        }

        public TransformedCollection(ICollection source, ObjectTransformEvent forwardTransform, ObjectTransformEvent reverseTransform, bool shouldTransform) {
            Source = source;
            ForwardTransform = forwardTransform;
            ReverseTransform = reverseTransform;
            ShouldTransform = shouldTransform;
        }

        public void CopyTo(Array arr, int index) {
            IEnumerator enumerator = Source.GetEnumerator();
            // Stops when the array is full instead of throwing. For example, with 5 source items,
            // an array of length 4 and index 2, items go into slots 2 and 3 and the rest are
            // dropped.
            while (enumerator.MoveNext() && index < arr.Length) {
                arr.SetValue(ApplyForward(enumerator.Current), index);
                index++;
            }
        }

        public IEnumerator GetEnumerator() {
            // Each call wraps a fresh source enumerator, so separate enumerations are independent.
            return new ConvertingEnumerator(Source.GetEnumerator(), ForwardTransform);
        }

        public int Count {
            get {
                return CountSource();
            }
        }

        public bool IsSynchronized {
            get {
                return IsSourceSynchronized();
            }
        }

        public object SyncRoot {
            get {
                return GetSourceSyncRoot();
            }
        }
    }
}
