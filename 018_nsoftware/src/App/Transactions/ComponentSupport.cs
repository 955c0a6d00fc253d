// Written from their callers (absent from the part): small types the component layer uses around
// the engines: the wrapping delegate and enumerator of the component lists, and the interface of
// objects that describe their properties, the listener interface of the Qbobject component, and the
// text form of a certificate in the SSL event args.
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

	/// <summary>Marks a component that listens to a connection's events (no members are called through it).</summary>
	internal interface IConnectionListener { }

	/// <summary>The text of an encoded certificate, in the component's character set.</summary>
	internal static class CertificateTextEncoder {
		public static string G(byte[] data, string charset) {
			if (data == null) return null;
			return System.Text.Encoding.GetEncoding(string.IsNullOrEmpty(charset) ? "UTF-8" : charset).GetString(data);
		}

		public static string BytesToString(byte[] data, string charset) { return G(data, charset); }
		public static string Decode(byte[] data, string charset) { return G(data, charset); }
	}
}
