using System.Collections;

namespace TlsHandshake {
	// Absent from the shipped files; written from the asynchronous item lists and maps, which hand out
	// their engine entries through these, wrapped on the way out, as the sync ones do through
	// CertificateTools' enumerators.
	internal class WrappingEnumerator : CertificateTools.WrappingEnumerator {
		public WrappingEnumerator(IEnumerator inner, WrapDelegate wrap) : base(inner, o => wrap(o)) { }
	}

	// The same over a map: keys pass through, values are wrapped.
	internal class WrappingEnumerator2 : CertificateTools.WrappingMapEnumerator {
		public WrappingEnumerator2(IDictionaryEnumerator inner, WrapDelegate wrap) : base(inner, o => wrap(o)) { }
	}
}
