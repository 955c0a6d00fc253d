using System.Collections;

namespace nsoftware.core {
	/// <summary>Turns each internal item into its public wrapper.</summary>
	internal delegate object Wrapper(object item);

	/// <summary>Enumerates an internal list, giving each item through the wrapper.</summary>
	internal sealed class EnumeratorWrapper : IEnumerator {
		private IEnumerator inner;
		private Wrapper wrap;

		public EnumeratorWrapper(IEnumerator inner, Wrapper wrap) {
			this.inner = inner;
			this.wrap = wrap;
		}

		public object Current {
			get { return inner.Current == null ? null : wrap(inner.Current); }
		}

		public bool MoveNext() {
			return inner.MoveNext();
		}

		public void Reset() {
			inner.Reset();
		}
	}
}
