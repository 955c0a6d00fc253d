using System.Collections;

namespace CertificateTools {
	// Absent from the shipped files; written from the item lists and maps of the components, which
	// hand out their engine entries through it, each wrapped on the way out by the list's transform.
	internal class WrappingEnumerator : IEnumerator {
		private readonly IEnumerator inner;
		private readonly ObjectTransform wrap;

		public WrappingEnumerator(IEnumerator inner, ObjectTransform wrap) {
			this.inner = inner;
			this.wrap = wrap;
		}

		public object Current {
			get {
				object o = inner.Current;
				return o == null ? null : wrap(o);
			}
		}

		public bool MoveNext() { return inner.MoveNext(); }

		public void Reset() { inner.Reset(); }
	}

	// The same over a map: keys pass through, values are wrapped.
	internal class WrappingMapEnumerator : IDictionaryEnumerator {
		private readonly IDictionaryEnumerator inner;
		private readonly ObjectTransform wrap;

		public WrappingMapEnumerator(IDictionaryEnumerator inner, ObjectTransform wrap) {
			this.inner = inner;
			this.wrap = wrap;
		}

		public object Key { get { return inner.Key; } }

		public object Value {
			get {
				object o = inner.Value;
				return o == null ? null : wrap(o);
			}
		}

		public DictionaryEntry Entry { get { return new DictionaryEntry(Key, Value); } }

		public object Current { get { return Entry; } }

		public bool MoveNext() { return inner.MoveNext(); }

		public void Reset() { inner.Reset(); }
	}
}
