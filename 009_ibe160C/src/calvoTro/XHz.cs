/*
 * Stream stage that passes every written block to the wrapped output and also feeds the same bytes
 * into a HashAlgorithm, so the digest covers exactly what was forwarded. The hash is completed
 * once, by N or by ED, and N then returns what Xk.r gives for it.
 */
namespace calvoTro {
using System.Security.Cryptography;
using System.IO;

internal sealed class XHz :
pX {
	internal XHz(string algorithm, pX output) : this(HashAlgorithm.Create(algorithm), output) {
	}

	private HashAlgorithm hash = null;
	private pX output = null;
	private bool finished = false;

	internal XHz(HashAlgorithm algorithm, pX output) {
		hash = algorithm;
		this.output = output;
	}

	public override void LX(int value) {
		XHz e = this;
		byte[] b = new byte[1];
		b[0] = (byte) value;
		e.C(b, 0, 1);
	}

	public override void LX(byte[] data) {
		C(data, 0, data.Length);
	}

	public override void C(byte[] data, int offset, int count) {
		output.C(data, offset, count);
		try {
			hash.TransformBlock(data, offset, count, data, offset);
		} catch (CryptographicException) {
			throw new IOException("Could not compute hash.");
		}
	}

	/// <summary>
	/// finished is set in finally, so a failed final step is not retried and later N calls go
	/// straight to Xk.r.
	/// </summary>
	private void Finish() {
		try {
			try {
				hash.TransformFinalBlock(fk.vy, 0, 0);
			} catch (CryptographicException) {
				throw new VC(751, "Could not compute hash.");
			}
		} finally {
			this.finished = true;
		}
	}

	public byte[] N() {
		if (!this.finished) {
			Finish();
		}
		return Xk.r(hash);
	}

	public override void Eo() {
		output.Eo();
	}

	public override void ED() {
		Eo();
		output.ED();
		if (!this.finished) {
			Finish();
		}
	}
}
}
