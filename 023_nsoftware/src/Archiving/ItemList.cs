using System.Collections;

namespace Archiving {
  /// <summary>The untyped list the components' typed lists (JARFileList …) sit on.</summary>
  internal class ItemList : ArrayList {}

  /// <summary>Enumerator over a stored list that hands out each item through a WrapFunc.</summary>
  internal class NativeEnumerator : IEnumerator {
    private readonly IEnumerator inner;
    private readonly WrapFunc wrap;

    public NativeEnumerator(IEnumerator inner, WrapFunc wrap) {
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
}
