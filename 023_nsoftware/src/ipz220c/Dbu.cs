using System;

namespace ipz220c {
	
using System.IO;
using System.Security.Cryptography;

/// <summary>
/// Encrypting output stream: writes the salt and password verification data first, then encrypts
/// and authenticates the data in 16-byte blocks, and ends with a 10-byte authentication code.
/// </summary>
sealed class Dbu : DbX {
	internal DbX r = null; // the output stream.

	// Encryption control
	internal byte[] Q = null; // the encryption key.
	internal byte[] H = null; // the authentication key.
	internal byte[] U = null; // the salt.
	internal byte[] A = null; // the password verification data.
	internal DVr ely; // the in-use cipher object.
	internal KeyedHashAlgorithm i = null; // the authentication algorithm.
	internal int elz = 0; // the total encrypted bytes written.
	internal bool ema = false; // true if the encryption has been finished.

	// Output buffering.
	internal byte[] k = new byte[16];
	internal int emb = 0;

	
	public Dbu(DbX output, int strength, byte[] password, DVy keys) {
		r = output;
		try {
			SetupEncryption(strength, password, keys);
		}
		catch (System.Exception e) {
			throw new IOException(Zy.i(e));
		}
		output.Ig(U, 0, U.Length);
		output.Ig(A, 0, A.Length);
		// The salt and verification bytes count toward the encrypted size, so that size covers the
		// whole encrypted payload.
		elz += U.Length + A.Length;
	}
	
    public int jM() {
		return elz;
	}

	// unused indicator.
    public void Mh(bool a) {
	}
	
	// actual encryption method.
    public void Ig(byte[] buffer, int offset, int count) {
		if (ema) throw new IOException("Zip AES output was already finished.");
		try {
			// Bytes left over from the previous call are completed to a 16-byte block before any
			// new whole blocks go out, which keeps the output in order.
			if (emb > 0) {
				int fill = 0;
				// Transfer the remaining buffered data into the next block.
				fill = 16 - emb;
				if (count < fill)
					fill = count;
				DGV.e(buffer, offset, k, emb, fill);
				emb += fill;
				
				// If now have a full block, transform it and write to the output.
				if (emb == 16) {
					ely.V(k);
					byte[] tmp = new byte[k.Length];
					// The MAC is computed over the block after encryption, so encryption has to
					// come first.
					this.i.TransformBlock(k, 0, k.Length, tmp, 0);
					r.Ig(k, 0, 16);
					emb = 0;
				}
				
				offset += fill;
				count -= fill;
			}
			// Example: with 5 bytes buffered and count 40, fill is 11 and 29 bytes remain; 16 go
			// out as one block and 13 are buffered.
			if (count > 0) {
				// First, encrypt and authenticate the largest potential number of blocks in the buffer.
				int wholeBlocks = count - (count % 16);
				if (wholeBlocks > 0) {
					byte[] tmp = ZG.P(buffer, offset, wholeBlocks);
					ely.V(tmp);
					this.i.TransformBlock(tmp, 0, tmp.Length, tmp, 0);
					r.Ig(tmp, 0, tmp.Length);
				}
				
				// Next, buffer the remainder.
				DGV.e(buffer, offset + wholeBlocks, k, 0, count % 16);
				emb = count % 16;
			}
		}
		catch (System.Exception e) {
			throw new IOException(Zy.i(e));
		}
	}
	
	// writes a single byte.
    public void MR(int a) {
		byte[] b = new byte[1];
		b[0] = (byte) a;
		Ig(b, 0, 1);
	}

	// finishes the encryption and returns the wrapped output stream.
    public DbX jj() {
		if (!ema) FinishEncryption();
		return r;
	}
	
	// finishes the AES mode and the authentication.
	private void FinishEncryption() {
		try {
			// The last partial block is encrypted as a whole block, but only emb bytes are
			// authenticated and written.
			if (emb > 0) {
				ely.V(k);
				this.i.TransformBlock(k, 0, emb, k, 0);
				r.Ig(k, 0, emb);
			}
			this.i.TransformFinalBlock(ZN.dve, 0, 0);

			// The first 10 bytes of the hash are the hash we want to write here.
			byte[] tmp = XH.i(this.i);
			// Ten bytes of the code are written and added to the encrypted size.
			r.Ig(tmp, 0, 10);
			elz += 10;
			ema = true;
		}
		catch (System.Exception e) {
			throw new IOException(Zy.i(e));
		}
	}

    /// <summary>
    /// Calling this a second time throws, while jj ignores a repeat.
    /// </summary>
    public void jI() {
		if (!ema)
			FinishEncryption();
		else
			throw new IOException("Zip AES output was already finished.");
	}
    public void jq() {
		r.jq();
	}

	// unsupported.
    public void MN(string a) {
		throw new IOException("Not supported.");
	}
    public bool Ml(string a) {
		throw new IOException("Not supported.");
	}
    public void jv() {
		throw new IOException("Not supported.");
	}
    public bool jY() {
		return false;
	}
	
	// Sets up the encryption bits
	private void SetupEncryption(int strength, byte[] password, DVy keys) {
		
		// first, determine the salt length.
		DVQ saltInfo = new DVQ(strength);
	
		// The keys are derived before they are read back; salt, key, MAC key and verification data
		// all come from this call.
		keys.G(password, saltInfo);
		
		U = keys.u();
		Q = keys.o();
		this.H = keys.Q();
		
		A = keys.s();

		try {
			ely = new DVr(Q);
            this.i = XH.m("hmacsha1");
            XH.B(i, H);
            this.i.Initialize();
		} catch (System.Exception e) {
			throw new IOException(Zy.i(e));
		}

	}
}
}
