namespace zalveZo {
using System;
using System.Threading.Tasks;

using System.IO;

using System.Security.Cryptography;


// ZIP AES encryption filter stream
internal sealed class ChF: Chm {

	internal Chm n = null;
	internal byte[] f = null;
	internal byte[] mcz = null;
	internal byte[] k = null;
	internal byte[] D = null;

	internal Cgl U = null;
	internal System.Security.Cryptography.KeyedHashAlgorithm u = null;

	internal int j = 0;
	internal bool W = false;

	internal byte[] mda = new byte[16];
	internal int mdb = 0;

	public ChF(Chm baseStream, int strength, byte[] password, Cgt keyGenerator) {
		this.n = baseStream;

		try {
			Init(strength, password, keyGenerator);
		} catch (System.Exception e) {
			throw new System.IO.IOException(CpJ.s(e));
		}

		// Write salt and verifier bytes into the output
		baseStream.qI(k, 0, k.Length);
		baseStream.qI(D, 0, D.Length);

		// j counts bytes added on top of the data: salt plus verifier here, and 10 more at finish.
		j += k.Length + D.Length;
	}

	public int X() {
		return j;
	}

	public void UC(bool _in) {
	}

	private void Init(int strength, byte[] password, Cgt keyGenerator) {
		CgF aesParams = new CgF(strength);

		// Set key
		keyGenerator.e(password, aesParams);

		// Get salt bytes
		this.k = keyGenerator.M();
		// Get AES encryption key
		this.f = keyGenerator.o();
		// Get HMAC key
		this.mcz = keyGenerator.B();

		// Get password verifier bytes
		this.D = keyGenerator.K();

		// Prepare AES encryption
		try {
			this.U = new Cgl(this.f);
		} catch (System.Exception e) {
			throw new System.IO.IOException(CpJ.s(e));
		}

		// Prepare HMAC-SHA1
		try {
			this.u = Qu.n("hmacsha1");
			Qu.p(this.u, this.mcz);

			this.u.Initialize();
		} catch (System.Exception e) {
			throw new System.IO.IOException(CpJ.s(e));
		}
	}

	// Encrypt bytes and write them to the output stream
	public void qI(byte[] b, int off, int len) {
		// Once the trailing code has been written, any further data would land after it, so writes
		// are refused.
		if (this.W) throw new System.IO.IOException("Zip AES output was already finished.");

		try {
			// Bytes left from an earlier call are topped up to a full 16-byte block first, so
			// blocks stay aligned across calls.
			if (this.mdb > 0) {
				// Copy input bytes into AES working bytes
				int cnt = 0;
				cnt = 16 - this.mdb;
				if (len < cnt) cnt = len;

				System.Array.Copy((System.Array)b, off, (System.Array)this.mda, this.mdb, cnt);
				this.mdb += cnt;

				if (this.mdb == 16) {
					U.l(this.mda);

					// The HMAC output is discarded; only its running state matters, and it covers
					// the encrypted bytes, not the plaintext.
					byte[] tmp = new byte[this.mda.Length];
					this.u.TransformBlock(this.mda, 0, this.mda.Length, tmp, 0);

					this.n.qI(this.mda, 0, 16);

					this.mdb = 0;
				}

				off += cnt;
				len -= cnt;
			}

			// Only whole 16-byte blocks go out now; for example 37 bytes with nothing pending
			// write 32 and keep 5 in mda.
			if (len > 0) {
				int cnt = len - len % 16;
				if (cnt > 0) {
					// Encrypt AES blocks and write into output

					byte[] c = CpX.H(b, off, cnt);
					// The block is encrypted before it is hashed, so the HMAC sees ciphertext.
					U.l(c);

					this.u.TransformBlock(c, 0, c.Length, c, 0);
					this.n.qI(c, 0, c.Length);
				}

				// Copy remaining bytes into AES working bytes
				System.Array.Copy((System.Array)b, off + cnt, (System.Array)this.mda, 0, len % 16);
				// Any remainder always restarts mda at position zero, since an earlier partial
				// block was either completed above or used up all of len.
				this.mdb = len % 16;
			}
		} catch (System.Exception e) {
			throw new System.IO.IOException(CpJ.s(e));
		}
	}

	// Encrypt bytes and write them to the output stream (async version)
	public async Task qk(byte[] b, int off, int len) {
		if (this.W) throw new System.IO.IOException("Zip AES output was already finished.");

		try {
			if (this.mdb > 0) {
				// Fill up the pending AES block first
				int fill = 16 - this.mdb;
				if (len < fill) fill = len;

				System.Array.Copy((System.Array)b, off, (System.Array)this.mda, this.mdb, fill);
				this.mdb += fill;

				if (this.mdb == 16) {
					U.l(this.mda);

					byte[] unused = new byte[this.mda.Length];
					this.u.TransformBlock(this.mda, 0, this.mda.Length, unused, 0);

					await this.n.qk(this.mda, 0, 16);

					this.mdb = 0;
				}

				off += fill;
				len -= fill;
			}

			if (len > 0) {
				int whole = len - len % 16;
				if (whole > 0) {
					// Encrypt the complete blocks and write them out
					byte[] block = CpX.H(b, off, whole);
					U.l(block);

					this.u.TransformBlock(block, 0, block.Length, block, 0);
					await this.n.qk(block, 0, block.Length);
				}

				// Keep the rest for the next call
				System.Array.Copy((System.Array)b, off + whole, (System.Array)this.mda, 0, len % 16);
				this.mdb = len % 16;
			}
		} catch (System.Exception e) {
			throw new System.IO.IOException(CpJ.s(e));
		}
	}

	/// <summary>
	/// A single byte goes through the same buffering as qI.
	/// </summary>
	public void UY(int b) {
		byte[] b1 = new byte[1];
		b1[0] = (byte)b;

		qI(b1, 0, 1);
	}

	// Finishes the stream if needed and returns the underlying base stream
	public Chm J() {
		// Returns the base stream even if it was already finished, unlike tN, which throws on a
		// second finish.
		if (!W) FinishOutput();

		return this.n;
	}

	// Finishes the stream if needed and returns the underlying base stream (async version)
	public async Task<Chm> K() {
		if (!W) await FinishOutputAsync();

		return this.n;
	}

	// Write last bytes and hash
	private void FinishOutput() {
		try {
			// A partial last block is encrypted as a whole 16-byte buffer, but only mdb bytes are
			// hashed and written, so the output length matches the input length.
			if (this.mdb > 0) {
				// Write remaining AES bytes into stream
				this.U.l(this.mda);

				this.u.TransformBlock(this.mda, 0, this.mdb, this.mda, 0);
				this.n.qI(this.mda, 0, this.mdb);
			}

			// Calculate HMAC and append it to the end of the stream
			this.u.TransformFinalBlock(JJ.biy, 0, 0);

			byte[] S1 = Qu.l(this.u);
			// Only the first 10 bytes of the HMAC-SHA1 result are appended as the authentication
			// code.
			n.qI(S1, 0, 10);

			j += 10;

			// W is set only after every write succeeds; if a step throws, W stays false and a
			// later finish runs again.
			this.W = true;
		} catch (System.Exception e) {
			throw new System.IO.IOException(CpJ.s(e));
		}
	}

	// This is the async version.
	private async Task FinishOutputAsync() {
		try {
			if (mdb > 0) {
				// Write remaining AES bytes into stream
				U.l(mda);

				u.TransformBlock(mda, 0, mdb, mda, 0);
				await n.qk(mda, 0, mdb);
			}

			// Calculate HMAC and append it to the end of the base stream

			this.u.TransformFinalBlock(JJ.biy, 0, 0);

			byte[] S1 = Qu.l(u);
			await n.qk(S1, 0, 10);

			j += 10;

			this.W = true;
		} catch (System.Exception e) {
			throw new System.IO.IOException(CpJ.s(e));
		}
	}

	// Finishes the stream; fails if it was already finished
	public void tN() {
		if (!W) FinishOutput();
		else throw new System.IO.IOException("Zip AES output was already finished.");
	}

	// Finishes the stream; fails if it was already finished (async version)
	public async Task tP() {
		if (!W) await FinishOutputAsync();
		else throw new System.IO.IOException("Zip AES output was already finished.");
	}

	// Passes on to the underlying base stream
	public void tC() {
		n.tC();
	}

	public void UA(string event_arg) {
		throw new System.IO.IOException("Not supported.");
	}

	public bool UG(string event_arg) {
		throw new System.IO.IOException("Not supported.");
	}

	public void tY() {
		throw new System.IO.IOException("Not supported.");
	}

	public bool tA() {
		return false;
	}
}

}
