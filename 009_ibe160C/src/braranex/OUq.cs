using System;
using System.IO;
using System.Security.Cryptography;

namespace braranex {
// performs this hash function with a proxied outputstream
internal sealed class OUq : fs {
    private HashAlgorithm hashAlgorithm = null;
    private fs output = null;
    private bool finished = false;

    /// <summary>
    /// The algorithm is looked up by name, as returned by the hash-name helper.
    /// </summary>
    internal OUq(String g, fs f) : this(HashAlgorithm.Create(g), f) {}

    internal OUq(HashAlgorithm hashAlg, fs os) {
        hashAlgorithm = hashAlg;
        output = os;
    }

	public override void BZ(int l) {
		BZ(new byte[] { (byte) l });
	}

	public override void BZ(byte[] buf) {
		T(buf, 0, buf.Length);
	}

	public override void T(byte[] buf, int offset, int len) {
		output.T (buf, offset, len);
		try {
            hashAlgorithm.TransformBlock(buf, offset, len, buf, offset);
        } catch (CryptographicException) {
			// A hashing failure is raised as an IOException after the bytes have already reached
			// the output.
			throw new IOException("Could not compute hash.");
        }
	}

    // computes the final block if not done by now
    private void finishHash() {
		try {
			try {
				hashAlgorithm.TransformFinalBlock(LC.uj, 0, 0);
			} catch (CryptographicException) {
				throw new Mz(751, "Could not compute hash.");
			}
        } finally {
			// Set in finally, so the final block is attempted at most once, even when it fails.
			finished = true;            
        }
    }

    // gets the raw hash
    // it also computes the final block if not done by now
    public byte[] u() {
        if (!finished) {
            finishHash();
        }
        // The final block is closed before the value is read; any writes after this point are not
        // in the digest.
        return OH.O(hashAlgorithm);
    }

    // this just passes to the underlying stream
    public override void Ns() {
        output.Ns();
    }

    // closes the underlying stream and completes the hash
    public override void NG() {
        // Flushes before closing so that buffered data reaches the underlying stream.
        Ns();
        output.NG();
        // make sure hash has been computed
        if (!finished) {
            finishHash();
        }
    }
}
}
