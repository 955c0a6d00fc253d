namespace nsoftware.InEDI {
    // List view over an engine's list (EngineArrayList): items are wrapped on the way out and unwrapped on the way
    // in, so changes go to the engine. Read-only views refuse changes.
    internal sealed class EngineList<T> : System.Collections.Generic.IList<T> {
        private ibe160C.EngineArrayList inner;
        private bool readOnly;
        private System.Func<object, T> wrap;
        private System.Func<T, object> unwrap;

        public EngineList(ibe160C.EngineArrayList inner, bool readOnly, System.Func<object, T> wrap, System.Func<T, object> unwrap) {
            this.inner = inner ?? new ibe160C.EngineArrayList();
            this.readOnly = readOnly;
            this.wrap = wrap;
            this.unwrap = unwrap;
        }

        private void Writable() {
            if (readOnly) throw new System.NotSupportedException("Operation prohibited: list is read-only.");
        }

        public T this[int index] {
            get { return wrap(inner[index]); }
            set { Writable(); inner[index] = unwrap(value); }
        }

        public int Count { get { return inner.Count; } }
        public bool IsReadOnly { get { return readOnly; } }
        public void Add(T item) { Writable(); inner.Add(unwrap(item)); }
        public void Clear() { Writable(); inner.Clear(); }
        public bool Contains(T item) { return inner.Contains(unwrap(item)); }
        public void CopyTo(T[] array, int index) { for (int i = 0; i < inner.Count; i++) array[index + i] = wrap(inner[i]); }
        public int IndexOf(T item) { return inner.IndexOf(unwrap(item)); }
        public void Insert(int index, T item) { Writable(); inner.Insert(index, unwrap(item)); }
        public bool Remove(T item) { Writable(); int i = inner.IndexOf(unwrap(item)); if (i < 0) return false; inner.RemoveAt(i); return true; }
        public void RemoveAt(int index) { Writable(); inner.RemoveAt(index); }

        public System.Collections.Generic.IEnumerator<T> GetEnumerator() {
            for (int i = 0; i < inner.Count; i++) yield return wrap(inner[i]);
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }
}
