// Written from their callers (absent from the part): small types the component layer uses around
// the engines: the wrapping delegate and enumerator of the component lists, and the interface of
// objects that describe their properties.
using System.Collections;

namespace App.Transactions {
	/// <summary>Wraps an engine object in its component class.</summary>
	internal delegate object WrapDelegate(object o);

	/// <summary>Enumerates a list, passing each element through the wrapper.</summary>
	internal class WrappingEnumerator : IEnumerator {
		private readonly IEnumerator inner;
		private readonly WrapDelegate wrap;

		public WrappingEnumerator(IEnumerator inner, WrapDelegate wrap) {
			this.inner = inner;
			this.wrap = wrap;
		}

		public object Current { get { object o = inner.Current; return o == null ? null : wrap(o); } }
		public bool MoveNext() { return inner.MoveNext(); }
		public void Reset() { inner.Reset(); }
	}

	/// <summary>An object that names its properties for display and tells whether it is to be serialized.</summary>
	public interface IDescriptiveProps {
		string[] GetDescriptiveProps();
		bool GetShouldSerialize();
	}
}
