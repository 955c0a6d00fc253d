/*
 * Wraps another Encoding and forwards each overridden count and conversion method to it unchanged.
 * The only difference is the byte-order-mark preamble, which is reported only when the constructor
 * asks for it.
 */
using System.Text;
using NamedPipes;

namespace NamedPipes {
internal class DelegatingEncoding : System.Text.Encoding {
	private System.Text.Encoding inner;

	private bool emitPreamble;

	public DelegatingEncoding(System.Text.Encoding a, bool b) {
		this.inner = a;
		this.emitPreamble = b;
	}

	/// <summary>
	/// The one-argument form defaults to no preamble.
	/// </summary>
	internal DelegatingEncoding(System.Text.Encoding a):this(a, false) {
	}

	/// <summary>
	/// With emitPreamble false, anything that writes GetPreamble output ahead of encoded text
	/// writes nothing extra.
	/// </summary>
	public override byte[] GetPreamble() {
		if (this.emitPreamble) {
			return this.inner.GetPreamble();
		}
		return ObjectBase.EmptyBytes;
	}

	public override int GetByteCount(char[] a, int b, int c) {
		return this.inner.GetByteCount(a, b, c);
	}

	public override int GetBytes(char[] a, int b, int c, byte[] d, int e) {
		return this.inner.GetBytes(a, b, c, d, e);
	}

	public override int GetCharCount(byte[] a, int b, int c) {
		return this.inner.GetCharCount(a, b, c);
	}

	public override int GetChars(byte[] a, int b, int c, char[] d, int e) {
		return this.inner.GetChars(a, b, c, d, e);
	}

	public override int GetMaxByteCount(int a) {
		return this.inner.GetMaxByteCount(a);
	}

	public override int GetMaxCharCount(int a) {
		return this.inner.GetMaxCharCount(a);
	}

}
}
