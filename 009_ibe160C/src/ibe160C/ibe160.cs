/*
 * Defines record classes that each read and write a fixed binary layout, plus three classes that
 * encrypt, decrypt and check encrypted data. The small classes derive from zq: kY(ut) writes
 * fields in order, kY() reads them back in the same order, and ToString appends labelled values to
 * the shared builder W after base.ToString(). The IbI subclasses only pass constants to T and set
 * chj, and some print their byte list by name. IIw and IIq use a symmetric cipher in CFB mode
 * without padding, prepend a block-sized prefix whose last two bytes repeat the two before them,
 * and stream data through the base-class buffer w, whose fill count is E. IIP turns a passphrase
 * into a key and can unwrap an encrypted session key with it.
 */
using System;
using System.Security.Cryptography;

namespace ibe160C
{
	/// <summary>
	/// Layout: one byte for class, one byte for the public-key algorithm, then a fingerprint that
	/// is read as exactly 20 bytes.
	/// </summary>
	internal sealed class Ibg : zq
	{
		private int _keyType;

		private int _publicKeyAlgorithm;

		private ut _fingerprint = new ut();

		public Ibg() : base()
		{
			e(12, false);
			_keyType = 0;
			_publicKeyAlgorithm = 0;
		}

		public int getKeyType()
		{
			e();
			return _keyType;
		}

		public int getPublicKeyAlgorithm()
		{
			e();
			return _publicKeyAlgorithm;
		}

		public byte[] getFingerprint()
		{
			e();
			return _fingerprint.e();
		}

		public int getFingerprintLength()
		{
			e();
			return _fingerprint.w();
		}

		/// <summary>
		/// The fingerprint is written at whatever length it holds, but the reader always takes 20
		/// bytes, so a buffer of another length will not read back the same way.
		/// </summary>
		protected internal override void kY(ut os)
		{
			zq.cN(os, _keyType, 1);
			zq.cN(os, _publicKeyAlgorithm, 1);
			os.o(_fingerprint.e(), _fingerprint.w());
		}

		protected internal override void kY()
		{
			_keyType = x(1);
			_publicKeyAlgorithm = x(1);
			// The buffer is cleared first because x(ut, n) is given a buffer that may already hold
			// data from an earlier parse.
			_fingerprint.C();
			x(_fingerprint, 20);
		}

		public override String ToString()
		{
			base.ToString();
			W.T("\r\n\t\t\tClass: ");
			W.x(getKeyType());
			W.T("\r\n\t\t\tPublic-key Algorithm: ");
			W.T(IIg.tY(getPublicKeyAlgorithm()));
			W.T("\r\n\t\t\tFingerprint: ");
			IIg.tk(getFingerprint(), getFingerprintLength(), W);
			return W.x();
		}
	}

	/// <summary>
	/// Layout: four bytes of flags, a two-byte name length, a two-byte value length, then the name
	/// bytes and the value bytes.
	/// </summary>
	internal sealed class Ibx : zq
	{
		private int flags;

		private ut name = new ut();

		private ut value = new ut();

		public Ibx() : base()
		{
			e(20, false);
			flags = 0;
		}

		public int getFlags()
		{
			e();
			return flags;
		}

		public String getName()
		{
			e();
			return name.x();
		}

		public String getValue()
		{
			e();
			return value.x();
		}

		protected internal override void kY(ut os)
		{
			// Both strings are encoded into scratch buffers first, because their byte counts must
			// be written before the bytes themselves.
			ut con = new ut();
			ut vo = new ut();
			zq.i(con, name.x());
			zq.i(vo, value.x());
			zq.cN(os, flags, 4);
			zq.cN(os, con.w(), 2);
			zq.cN(os, vo.w(), 2);
			os.o(con.e(), con.w());
			os.o(vo.e(), vo.w());
		}

		/// <summary>
		/// The two lengths are read before any content, because the name and the value sit back to
		/// back with no separator between them.
		/// </summary>
		protected internal override void kY()
		{
			flags = x(4);
			int namelen = x(2);
			int valuelen = x(2);
			name.C();
			H(name, namelen);
			value.C();
			H(value, valuelen);
		}

		public override String ToString()
		{
			base.ToString();
			W.T("\r\n\t\t\tFlags: ");
			W.x(getFlags());
			W.T("\r\n\t\t\tName: ");
			W.T(getName());
			W.T("\r\n\t\t\tValue: ");
			W.T(getValue());
			return W.x();
		}
	}

	/// <summary>
	/// Layout: one code byte, then a reason string that runs to the end of the record; the -1
	/// passed to H reads everything that is left.
	/// </summary>
	internal sealed class Ibh : zq
	{
		private int code;

		private ut reason = new ut();

		public Ibh() : base()
		{
			e(29, false);
			code = 0;
		}

		public int getCode()
		{
			e();
			return code;
		}

		public String getreason()
		{
			e();
			return reason.x();
		}

		protected internal override void kY(ut os)
		{
			zq.cN(os, code, 1);
			zq.i(os, reason.x());
		}

		protected internal override void kY()
		{
			code = x(1);
			reason.C();
			H(reason, -1);
		}

		public override String ToString()
		{
			base.ToString();
			W.T("\r\n\t\t\tCode: ");
			W.x(getCode());
			W.T("\r\n\t\t\tReason: ");
			W.T(getreason());
			return W.x();
		}
	}

	/// <summary>
	/// Layout: a public-key algorithm byte, a hash algorithm byte, then hash bytes up to the end of
	/// the record (read with -1), so the hash length depends on the record size.
	/// </summary>
	internal sealed class Ibm : zq
	{
		private int _publicKeyAlgorithm;

		private int _hashAlgorithm;

		private ut _hash = new ut();

		public Ibm() : base()
		{
			e(31, false);
			_publicKeyAlgorithm = 0;
			_hashAlgorithm = 0;
		}

		public int GetPublicKeyAlgorithm()
		{
			e();
			return _publicKeyAlgorithm;
		}

		public int getHashAlgorithm()
		{
			e();
			return _hashAlgorithm;
		}

		public byte[] getHash()
		{
			e();
			return _hash.e();
		}

		public int getHashLength()
		{
			e();
			return _hash.w();
		}

		protected internal override void kY(ut os)
		{
			zq.cN(os, _publicKeyAlgorithm, 1);
			zq.cN(os, _hashAlgorithm, 1);
			os.o(_hash.e(), _hash.w());
		}

		protected internal override void kY()
		{
			_publicKeyAlgorithm = x(1);
			_hashAlgorithm = x(1);
			_hash.C();
			x(_hash, -1);
		}

		public override String ToString()
		{
			base.ToString();
			W.T("\r\n\t\t\tPublic-key Algorithm: ");
			W.T(IIg.tY(GetPublicKeyAlgorithm()));
			W.T("\r\n\t\t\tHash Algorithm: ");
			W.T(IIg.ti(getHashAlgorithm()));
			W.T("\r\n\t\t\tHash: ");
			IIg.tk(getHash(), getHashLength(), W);
			return W.x();
		}
	}

	internal sealed class IbO : IbI
	{
		public IbO() : base()
		{
			T(11, 4, false);
			chj = 3;
		}

		/// <summary>
		/// Each of the m() bytes from i() is printed as a symmetric-algorithm name through IIg.tL,
		/// the same formatter IIP uses for its algorithm byte.
		/// </summary>
		public override String ToString()
		{
			base.ToString();
			byte[] times = i();
			for (int k = 0; k < m(); k++)
			{
				W.T(", ");
				W.T(IIg.tL(times[k]));
			}
			return W.x();
		}
	}

	internal sealed class IbK : IbI
	{
		public IbK() : base()
		{
			T(21, 4, false);
			chj = 3;
		}

		/// <summary>
		/// The listed bytes are printed as hash-algorithm names through IIg.ti, the formatter Ibm
		/// uses for its hash algorithm.
		/// </summary>
		public override String ToString()
		{
			base.ToString();
			byte[] times = i();
			for (int k = 0; k < m(); k++)
			{
				W.T(", ");
				W.T(IIg.ti(times[k]));
			}
			return W.x();
		}
	}

	internal sealed class Ibt : IbI
	{
		public Ibt() : base()
		{
			T(22, 4, false);
			chj = 3;
		}

		/// <summary>
		/// The listed bytes are printed through IIg.tr, one entry per byte, each preceded by a
		/// comma.
		/// </summary>
		public override String ToString()
		{
			base.ToString();
			byte[] times = i();
			for (int k = 0; k < m(); k++)
			{
				W.T(", ");
				W.T(IIg.tr(times[k]));
			}
			return W.x();
		}
	}

	internal sealed class Ibr : IbI
	{
		public Ibr() : base()
		{
			T(2, 2, false);
			chj = 3;
		}
	}

	internal sealed class IbS : IbI
	{
		public IbS() : base()
		{
			T(3, 6, false);
			chj = 3;
		}
	}

	internal sealed class Ibd : IbI
	{
		public Ibd() : base()
		{
			T(4, 5, false);
			chj = 3;
		}
	}

	internal sealed class Ibz : IbI
	{
		public Ibz() : base()
		{
			T(6, 1, false);
			chj = 3;
		}
	}

	internal sealed class IIb : IbI
	{
		public IIb() : base()
		{
			T(7, 5, false);
			chj = 3;
		}
	}

	internal sealed class III : IbI
	{
		public III() : base()
		{
			T(9, 6, false);
			chj = 3;
		}
	}

	internal sealed class IIA : IbI
	{
		public IIA() : base()
		{
			T(10, 4, false);
			chj = 3;
		}
	}

	internal sealed class IIf : IbI
	{
		public IIf() : base()
		{
			T(32, 4, false);
			chj = 3;
		}
	}

	internal sealed class IIv : IbI
	{
		public IIv() : base()
		{
			T(16, 3, false);
			chj = 3;
		}
	}

	internal sealed class IIl : IbI
	{
		public IIl() : base()
		{
			T(23, 4, false);
			chj = 3;
		}
	}

	internal sealed class IIE : IbI
	{
		public IIE() : base()
		{
			T(24, 1, false);
			chj = 3;
		}
	}

	internal sealed class IIu : IbI
	{
		public IIu() : base()
		{
			T(25, 5, false);
			chj = 3;
		}
	}

	internal sealed class IIJ : IbI
	{
		public IIJ() : base()
		{
			T(26, 1, false);
			chj = 3;
		}
	}

	internal sealed class IIC : IbI
	{
		public IIC() : base()
		{
			T(27, 4, false);
			chj = 3;
		}
	}

	internal sealed class IIn : IbI
	{
		public IIn() : base()
		{
			T(28, 1, false);
			chj = 3;
		}
	}

	internal sealed class IIY : IbI
	{
		public IIY() : base()
		{
			T(30, 4, false);
			chj = 3;
		}
	}

	/// <summary>
	/// Encrypted data with no integrity check. A block-plus-two-byte prefix is encrypted under a
	/// zero IV, then the cipher is restarted with an IV taken from the ciphertext at offset 2 for
	/// bsize bytes.
	/// </summary>
	internal sealed class IIw : zP
	{
		private int bsize;

		private ICryptoTransform encryptor;

		private ut iv = new ut();

		private ut extra = new ut();

		private ut enc_data = new ut();

		public IIw() : base()
		{
			r(9);
		}

		public override int kN()
		{
			return 0;
		}

		/// <summary>
		/// Sets up decryption from the first 2*bsize bytes, either read from the stream or copied
		/// from the stored body, and checks the key against the repeated prefix bytes. It leaves
		/// encryptor ready for the body that follows the prefix.
		/// </summary>
		public void decrypt(byte[] raw_key, int key_len, int type)
		{
			try
			{
				SymmetricAlgorithm symm = IIg.n(type);
				IIg.w(symm, CipherMode.CFB);
				IIg.m(symm, PaddingMode.None);
				bsize = IIg.G(symm) / 8;
				encryptor = symm.CreateDecryptor(raw_key, new byte[bsize]);
				// Example: with a 16-byte block, prefix is 18 and data_len starts at 32.
				int prefix = bsize + 2;
				int data_len = bsize * 2;
				byte[] initial_vect = new byte[data_len];
				if (C())
				{
					int read = 0;
					read = H(initial_vect, data_len);
					data_len = IIg.r(data_len, read);
				}
				else
				{
					data_len = IIg.r(data_len, w());
					IIg.M(A(), 0, initial_vect, 0, data_len);
				}
				// At least the prefix must be present, or the key check below would index past the
				// decrypted bytes.
				if (!(data_len >= prefix))
				{
					throw new PA(130, "No enought data.");
				}
				ut init_vect_sha1 = new ut();
				byte[] init_temp = new byte[data_len];
				encryptor.TransformBlock(initial_vect, 0, data_len, init_temp, 0);
				init_vect_sha1.d(init_temp);
				// Key check: the last two prefix bytes must repeat the two before them. With bsize
				// 16 this compares byte 15 with byte 17 and byte 14 with byte 16, and a wrong key
				// fails here before any body is decrypted.
				if (init_vect_sha1.qH(prefix - 3) != init_vect_sha1.qH(prefix - 1) || init_vect_sha1.qH(prefix - 4) != init_vect_sha1.qH(prefix - 2))
				{
					throw new PA(130, "The key is invalid.");
				}
				// The decryptor is rebuilt with the resynchronised IV so that decryption of the
				// body starts at offset bsize+2, matching how protect builds its encryptor.
				encryptor = symm.CreateDecryptor(raw_key, Pb.o(initial_vect, 2, bsize));
				iv.g(initial_vect, data_len);
				// qF drops the leading prefix bytes, so iv keeps only the bytes read past the
				// prefix.
				iv.qF(prefix);
				// When streaming, those extra bytes are moved into extra so that kB decrypts them
				// ahead of newly read data; otherwise they are still in the stored body and are
				// decrypted from there.
				if (C())
				{
					extra.qO(iv);
					iv.C();
				}
			}
			catch (System.Exception e)
			{
				throw new PA(e, 130, IIg.tf(130));
			}
		}

		public void decrypt(byte[] raw_key, int key_len, int type, ut out_data)
		{
			try
			{
				decrypt(raw_key, key_len, type);
				// The body is decrypted in one call starting after the bsize+2 prefix bytes of the
				// stored data.
				out_data.d(encryptor.TransformFinalBlock(A(), bsize + 2, w() - bsize - 2));
			}
			catch (System.Exception e)
			{
				throw new PA(e, 130, IIg.tf(130));
			}
		}

		/// <summary>
		/// Builds the plaintext prefix, encrypts it under a zero IV into enc_data, and leaves
		/// encryptor restarted on the IV taken from that ciphertext at offset 2. Callers must run
		/// this before any data is encrypted.
		/// </summary>
		public void protect(byte[] raw_key, int key_len, int type)
		{
			try
			{
				SymmetricAlgorithm symm = IIg.n(type);
				IIg.w(symm, CipherMode.CFB);
				IIg.m(symm, PaddingMode.None);
				bsize = IIg.G(symm) / 8;
				ut plain_prefix = new ut();
				IIg.d(plain_prefix, bsize + 2);
				// The last two bytes are overwritten with copies of the two before them, making
				// the pattern that decrypt checks.
				plain_prefix.X(plain_prefix.w() - 1, plain_prefix.qH(plain_prefix.w() - 3));
				plain_prefix.X(plain_prefix.w() - 2, plain_prefix.qH(plain_prefix.w() - 4));
				iv.qO(plain_prefix);
				encryptor = symm.CreateEncryptor(raw_key, new byte[bsize]);
				enc_data.d(encryptor.TransformFinalBlock(iv.e(), 0, iv.w()));
				encryptor = symm.CreateEncryptor(raw_key, Pb.o(enc_data.e(), 2, bsize));
			}
			catch (System.Exception e)
			{
				throw new PA(e, 130, IIg.tf(130));
			}
		}

		public void encrypt(byte[] raw_key, int key_len, int type, byte[] data, int data_len)
		{
			try
			{
				protect(raw_key, key_len, type);
				// The data ciphertext is appended after the encrypted prefix that protect left in
				// enc_data.
				enc_data.q(encryptor.TransformFinalBlock(data, 0, data_len));
			}
			catch (System.Exception e)
			{
				throw new PA(e, 130, IIg.tf(130));
			}
		}

		/// <summary>
		/// Streaming read step: reads up to 131072 bytes, adds them to the carry-over in extra, and
		/// decrypts into w starting at E.
		/// </summary>
		protected internal override void kB()
		{
			c = 0;
			E = 0;
			byte[] buf = new byte[131072];
			// flag ends up true when b() is false or T() is 0, and only then may the whole
			// carry-over be finished with a final transform.
			bool flag = !b();
			int readed = 0;
			readed = H(buf, 131072);
			if (!(flag || T() != 0))
			{
				flag = true;
			}
			if (readed > 0)
			{
				extra.o(buf, readed);
			}
			if (extra.w() > 0)
			{
				try
				{
					// Rounds down to whole blocks. Example: bsize 16 and 37 buffered bytes give
					// 32; the other 5 stay in extra for the next call.
					int data_len = extra.w() / bsize * bsize;
					ut data = new ut();
					// The final transform is used only when the result still fits in the
					// 131072-byte window after E; otherwise only whole blocks are decrypted.
					if (flag && (data_len + E) < 131072)
					{
						data.d(encryptor.TransformFinalBlock(extra.e(), 0, extra.w()));
						extra.C();
						IIg.M(data.e(), 0, w, E, data.w());
						E += data.w();
					}
					else
					{
						encryptor.TransformBlock(extra.e(), 0, data_len, w, E);
						extra.qF(data_len);
						E += data_len;
					}
				}
				catch (System.Exception e)
				{
					throw new PA(e, 130, IIg.tf(130));
				}
			}
		}

		/// <summary>
		/// Streaming write step: encrypts the whole blocks buffered in w, passes them to y, and
		/// moves any remainder smaller than a block to the front of w.
		/// </summary>
		protected internal override void kf()
		{
			if (iv.w() > 0)
			{
				iv.C();
			}
			// Example: E of 40 with bsize 16 encrypts 32 bytes and keeps 8.
			int len = E / bsize * bsize;
			if (len > 0)
			{
				byte[] data = new byte[len];
				try
				{
					encryptor.TransformBlock(w, 0, len, data, 0);
				}
				catch (System.Exception e)
				{
					throw new PA(e, 123, IIg.tf(123));
				}
				y(data, len);
			}
			E -= len;
			IIg.M(w, len, w, 0, E);
		}

		/// <summary>
		/// Finishes the stream by encrypting whatever is left in w, possibly nothing, with a final
		/// transform and emitting it through y.
		/// </summary>
		protected internal override void kJ()
		{
			ut data = new ut();
			try
			{
				ut extra_data = new ut();
				if (E > 0)
				{
					extra_data.o(w, E);
				}
				data.d(encryptor.TransformFinalBlock(extra_data.e(), 0, extra_data.w()));
			}
			catch (System.Exception e)
			{
				throw new PA(e, 123, IIg.tf(123));
			}
			y(data.e(), data.w());
		}

		/// <summary>
		/// Writing needs either m() to be true or a stored ciphertext; otherwise error 113 is
		/// thrown.
		/// </summary>
		protected internal override void kY(ut out_stream)
		{
			if (!(m() || enc_data.w() > 0))
			{
				throw new PA(113, IIg.tf(113));
			}
			out_stream.o(enc_data.e(), enc_data.w());
		}

		protected internal override void kY()
		{
			enc_data.C();
			x(enc_data, -1);
		}

		public override String ToString()
		{
			base.ToString();
			W.T("\r\n\tEncrypted Data: ");
			if (C() || m())
			{
				W.T("[Dynamic Data]");
				if (C())
				{
					W.T(", len = ");
					W.x(T());
				}
			}
			else
			{
				IIg.tk(A(), w(), W);
			}
			return W.x();
		}
	}

	/// <summary>
	/// Encrypted data with an integrity check and a version byte. The cipher runs straight on from
	/// the prefix with no restart. A hash ha covers the prefix, the plaintext and the two bytes
	/// 0xd3, 20, and its 20-byte digest follows them, so the plaintext carries a 22-byte trailer.
	/// </summary>
	internal sealed class IIq : zP
	{
		private int version;

		private ut enc_data = new ut();

		private int bsize;

		private ICryptoTransform encryptor;

		private int extra_len;

		/// <summary>
		/// Carry-over buffer for kB, sized to twice the 131072-byte read so that a full read plus
		/// leftovers fits.
		/// </summary>
		private byte[] extra_data = new byte[262144];

		private ut pkdata = new ut();

		private ut extra_hash = new ut();

		/// <summary>
		/// Running hash shared by the encrypt path (protect, kf, kJ) and the decrypt path (decrypt,
		/// kB, verifyMdc).
		/// </summary>
		internal System.Security.Cryptography.HashAlgorithm ha;

		public IIq() : base()
		{
			r(18);
			version = 1;
			bsize = 0;
			extra_len = 0;
		}

		public int getVersion()
		{
			e();
			return version;
		}

		public byte[] getEncData()
		{
			e();
			return enc_data.e();
		}

		public int getEncDataLength()
		{
			e();
			return enc_data.w();
		}

		public override int kN()
		{
			return 1;
		}

		/// <summary>
		/// Decrypts the first 2*bsize bytes, runs the same repeated-byte key check as IIw, and
		/// starts ha on the bsize+2 prefix bytes. The decryptor is not rebuilt, so it carries on
		/// directly after those bytes.
		/// </summary>
		public void decrypt(byte[] raw_key, int key_len, int type)
		{
			try
			{
				SymmetricAlgorithm symm = IIg.n(type);
				IIg.w(symm, CipherMode.CFB);
				IIg.m(symm, PaddingMode.None);
				bsize = IIg.G(symm) / 8;
				encryptor = symm.CreateDecryptor(raw_key, new byte[bsize]);
				ut ha1 = new ut();
				int prefix = bsize + 2;
				int data_len = bsize * 2;
				byte[] initial_vect = new byte[data_len];
				if (base.C())
				{
					int read = 0;
					read = H(initial_vect, data_len);
					data_len = IIg.r(data_len, read);
				}
				else
				{
					data_len = IIg.r(data_len, getEncDataLength());
					IIg.M(getEncData(), 0, initial_vect, 0, data_len);
				}
				if (!(data_len >= prefix))
				{
					throw new PA(130, "No enought data.");
				}
				byte[] init_temp = new byte[data_len];
				encryptor.TransformBlock(initial_vect, 0, data_len, init_temp, 0);
				ha1.d(init_temp);
				if (ha1.qH(prefix - 3) != ha1.qH(prefix - 1) || ha1.qH(prefix - 4) != ha1.qH(prefix - 2))
				{
					throw new PA(130, "The key is invalid.");
				}
				ha = IIg.d(2);
				IIg.A(ha, ha1.e(), prefix);
				// pkdata keeps only the bytes decrypted past the prefix. When streaming, they go
				// into extra_hash so that kB treats them as the start of the plaintext.
				pkdata.qO(ha1);
				pkdata.qF(prefix);
				if (base.C())
				{
					extra_hash.qO(pkdata);
					pkdata.C();
				}
			}
			catch (System.Exception e)
			{
				throw new PA(e, 130, IIg.tf(130));
			}
		}

		public void decrypt(byte[] raw_key, int key_len, int type, ut out_data)
		{
			try
			{
				decrypt(raw_key, key_len, type);
				// Example: bsize 16 decrypts 32 bytes in the first step, leaving 14 in pkdata, so
				// the rest starts at offset 32.
				int init_vector_len = pkdata.w() + bsize + 2;
				out_data.qO(pkdata);
				out_data.q(encryptor.TransformFinalBlock(getEncData(), init_vector_len, getEncDataLength() - init_vector_len));
				// The hash covers all plaintext before the 22-byte trailer; verifyMdc hashes the
				// two-byte mark.
				IIg.A(ha, out_data.e(), out_data.w() - 22);
				// The last 22 bytes are set aside for verifyMdc and cut from out_data, which
				// leaves only the plaintext. A result shorter than 22 bytes is not handled here.
				extra_hash.g(out_data.qg(out_data.w() - 22), 22);
				out_data.qd(out_data.w() - 22);
			}
			catch (System.Exception e)
			{
				throw new PA(e, 130, IIg.tf(130));
			}
		}

		/// <summary>
		/// Prepares encryption: builds the prefix with repeated last two bytes into pkdata, creates
		/// a zero-IV encryptor and a fresh hash. Nothing is encrypted yet.
		/// </summary>
		public void protect(byte[] raw_key, int key_len, int type)
		{
			try
			{
				SymmetricAlgorithm symm = IIg.n(type);
				IIg.w(symm, CipherMode.CFB);
				IIg.m(symm, PaddingMode.None);
				bsize = IIg.G(symm) / 8;
				ut plain_prefix = new ut();
				IIg.d(plain_prefix, bsize + 2);
				plain_prefix.X(plain_prefix.w() - 1, plain_prefix.qH(plain_prefix.w() - 3));
				plain_prefix.X(plain_prefix.w() - 2, plain_prefix.qH(plain_prefix.w() - 4));
				pkdata.qO(plain_prefix);
				encryptor = symm.CreateEncryptor(raw_key, new byte[bsize]);
				ha = IIg.d(2);
			}
			catch (CryptographicException e)
			{
				throw new PA(e, 130, IIg.tf(130));
			}
		}

		public void encrypt(byte[] raw_key, int key_len, int type, byte[] data, int data_len)
		{
			try
			{
				protect(raw_key, key_len, type);
				IIg.A(ha, pkdata.e(), pkdata.w());
				IIg.A(ha, data, data_len);
				// Trailer marker; it is hashed as the last input with IIg.w before the digest is
				// taken.
				byte[] mark = new byte[2];
				mark[0] = 0xd3;
				mark[1] = 20;
				IIg.w(ha, mark, 2);
				ut tohashdata = new ut();
				tohashdata.o(pkdata.e(), pkdata.w());
				tohashdata.o(data, data_len);
				tohashdata.o(mark, 2);
				// This appends the 20-byte digest after the marker, so the encrypted result is
				// prefix, data, marker, digest.
				IIg.A(ha, tohashdata);
				enc_data.d(encryptor.TransformFinalBlock(tohashdata.e(), 0, tohashdata.w()));
			}
			catch (System.Exception e)
			{
				throw new PA(e, 130, IIg.tf(130));
			}
		}

		// MDC
		public void verifyMdc()
		{
			// Passes only if extra_hash holds exactly the 22-byte trailer, beginning 0xd3, 20, and
			// the digest matches. Any other length or marker also throws. It must follow
			// decryption, which leaves the trailer in extra_hash.
			bool can_update = true;
			if (extra_hash.w() == 22 && extra_hash.qH(0) == 0xd3 && extra_hash.qH(1) == 20)
			{
				try
				{
					// Only the two marker bytes (22 - 20) are hashed, as the final input after all
					// the plaintext.
					IIg.w(ha, extra_hash.e(), extra_hash.w() - 20);
				}
				catch (System.Exception e)
				{
					throw new PA(e, 130, IIg.tf(130));
				}
				// Dropping the marker leaves just the 20 stored digest bytes to compare with the
				// computed one.
				extra_hash.qF(2);
				ut dh = new ut();
				IIg.A(ha, dh);
				can_update = !(dh.C(extra_hash.e(), extra_hash.w()));
			}
			if (can_update)
			{
				throw new PA(123, "The decrypted data was modified.");
			}
			extra_hash.C();
		}

		protected internal override void kY(ut out_stream)
		{
			zq.cN(out_stream, version, 1);
			if (!(m() || enc_data.w() > 0))
			{
				throw new PA(113, IIg.tf(113));
			}
			out_stream.o(enc_data.e(), enc_data.w());
		}

		/// <summary>
		/// Only version 1 is accepted; the body after the version byte is read whole into enc_data.
		/// </summary>
		protected internal override void kY()
		{
			version = x(1);
			if (version == 1)
			{
				enc_data.C();
				x(enc_data, -1);
			}
			else
			{
				ut tmp = new ut();
				tmp.H("Do not support version ");
				tmp.x(version);
				tmp.T(" symmetrically encrypted integrity protected data packet.");
				throw new PA(108, tmp.x());
			}
		}

		/// <summary>
		/// Streaming read step: decrypts into extra_hash, then releases everything except the last
		/// 22 bytes into w and into ha. That held-back tail may be the trailer that verifyMdc
		/// checks.
		/// </summary>
		protected internal override void kB()
		{
			c = 0;
			E = 0;
			byte[] buf = new byte[131072];
			bool flag = !b();
			int readed = 0;
			readed = H(buf, 131072);
			if (!(flag || base.T() != 0))
			{
				flag = true;
			}
			if (readed > 0)
			{
				IIg.M(buf, 0, extra_data, extra_len, readed);
				extra_len += readed;
			}
			if (extra_len > 0)
			{
				try
				{
					// Whole blocks only; leftovers are shifted to the front of extra_data and
					// carried into the next call.
					int data_len = extra_len / bsize * bsize;
					if (flag && (data_len + E) < 131072)
					{
						extra_hash.q(encryptor.TransformFinalBlock(extra_data, 0, extra_len));
						extra_len = 0;
					}
					else
					{
						byte[] _data = new byte[data_len];
						encryptor.TransformBlock(extra_data, 0, data_len, _data, 0);
						extra_hash.o(_data, data_len);
						if (data_len < extra_len)
						{
							IIg.M(extra_data, data_len, extra_data, 0, extra_len - data_len);
							extra_len -= data_len;
						}
						else
						{
							extra_len = 0;
						}
					}

				}
				catch (System.Exception e)
				{
					throw new PA(e, 130, IIg.tf(130));
				}
			}
			// Example: 100 bytes in extra_hash send 78 to w and the hash and keep the last 22.
			if (extra_hash.w() > 22)
			{
				IIg.M(extra_hash.e(), 0, w, E, extra_hash.w() - 22);
				E += extra_hash.w() - 22;
				try
				{
					IIg.A(ha, extra_hash.e(), extra_hash.w() - 22);
				}
				catch (CryptographicException e)
				{
					throw new PA(e, 130, IIg.tf(130));
				}
				extra_hash.qF(extra_hash.w() - 22);
			}
		}

		/// <summary>
		/// Streaming write step: on the first call the prefix in pkdata is put in front of the
		/// buffered data. Whole blocks are then hashed and encrypted, and the remainder is copied
		/// back to the front of w.
		/// </summary>
		protected internal override void kf()
		{
			ut data = new ut();
			byte[] temp = w;
			int temp_len = E;
			if (pkdata.w() > 0)
			{
				data.o(pkdata.e(), pkdata.w());
				pkdata.C();
				data.o(w, E);
				temp = data.e();
				temp_len = data.w();
			}
			// Example: an 18-byte prefix plus 30 buffered bytes with bsize 16 encrypts 48 bytes
			// and leaves E at 0.
			int len = temp_len/bsize * bsize;
			if (len > 0)
			{
				byte[] tmp_data = new byte[len];
				try
				{
					IIg.A(ha, temp, len);
					encryptor.TransformBlock(temp, 0, len, tmp_data, 0);
				}
				catch (System.Exception e)
				{
					throw new PA(e, 123, IIg.tf(123));
				}
				y(tmp_data, len);
			}
			E = temp_len - len;
			IIg.M(temp, len, w, 0, E);
		}

		/// <summary>
		/// Final step: hashes the remaining bytes and the marker, appends the digest, and encrypts
		/// everything left with a final transform.
		/// </summary>
		protected internal override void kJ()
		{
			ut data = new ut();
			try
			{
				ut extra_data = new ut();
				if (E > 0)
				{
					extra_data.o(w, E);
					IIg.A(ha, w, E);
				}
				byte[] mark = new byte[2];
				mark[0] = 0xd3;
				mark[1] = 20;
				IIg.w(ha, mark, 2);
				extra_data.o(mark, 2);
				IIg.A(ha, extra_data);
				data.d(encryptor.TransformFinalBlock(extra_data.e(), 0, extra_data.w()));
			}
			catch (System.Exception e)
			{
				throw new PA(e, 123, IIg.tf(123));
			}
			y(data.e(), data.w());
		}

		public override String ToString()
		{
			base.ToString();
			W.T("\r\n\tVersion: ");
			W.x(getVersion());
			W.T("\r\n\tEncrypted Data: ");
			if (base.C() || m())
			{
				W.T("[Dynamic Data]");
				if (base.C())
				{
					W.T(", len = ");
					W.x(base.T());
				}
			}
			else
			{
				IIg.tk(getEncData(), getEncDataLength(), W);
			}
			return W.x();
		}
	}

	/// <summary>
	/// Layout: version (4 by default), a symmetric algorithm byte (3 by default), an IIK record,
	/// then optional encrypted session key bytes up to the end of the record.
	/// </summary>
	internal sealed class IIP : zq
	{
		private int version;

		private byte symm_algorithm;

		private IIK s2k = new IIK();

		private ut enc_session_key = new ut();

		public IIP() : base()
		{
			r(3);
			version = 4;
			symm_algorithm = 3;
		}

		public int getVersion()
		{
			e();
			return version;
		}

		public byte getSymmetricAlgorithm()
		{
			return symm_algorithm;
		}

		/// <summary>
		/// b() is called only when the value actually changes.
		/// </summary>
		public void setSymmetricAlgorithm(byte value)
		{
			if (symm_algorithm != value)
			{
				symm_algorithm = value;
				b();
			}
		}

		public IIK getS2K()
		{
			e();
			return s2k;
		}

		public byte[] getEncSessionKey()
		{
			e();
			return enc_session_key.e();
		}

		public int getEncSessionKeyLength()
		{
			e();
			return enc_session_key.w();
		}

		/// <summary>
		/// The IIK record derives key bytes from n_pass into raw_pass, sized by IIg.td for the
		/// algorithm. If an encrypted session key is stored, it is decrypted with that key under
		/// CFB and a zero IV, and the result replaces raw_pass. Otherwise raw_pass keeps the
		/// derived key.
		/// </summary>
		public void decrypt(String n_pass, ut raw_pass)
		{
			try
			{
				getS2K().T(raw_pass, n_pass, IIg.td(symm_algorithm));
				if (!(getEncSessionKey() == null || getEncSessionKeyLength() <= 0))
				{
					SymmetricAlgorithm symm = IIg.n((int)symm_algorithm);
					IIg.w(symm, CipherMode.CFB);
					IIg.m(symm, PaddingMode.None);
					ICryptoTransform decryptor = symm.CreateDecryptor(raw_pass.e(), new byte[IIg.G(symm) / 8]);
					raw_pass.d(decryptor.TransformFinalBlock(getEncSessionKey(), 0, getEncSessionKeyLength()));
				}
			}
			catch (System.Exception e)
			{
				throw new PA(e, 130, IIg.tf(130));
			}
		}

		protected internal override void kY(ut out_data)
		{
			zq.cN(out_data, version, 1);
			// Masking keeps the byte in the 0 to 255 range when it is widened to int.
			zq.cN(out_data, symm_algorithm & 0xFF, 1);
			zq.v(out_data, s2k);
			if (!(enc_session_key.w() < 0))
			{
				out_data.o(enc_session_key.e(), enc_session_key.w());
			}
		}

		protected internal override void kY()
		{
			version = x(1);
			symm_algorithm = (byte)x(1);
			i(s2k);
			enc_session_key.C();
			x(enc_session_key, -1);
			// The version is checked only after every field has been read, so the fields are
			// already filled in when error 108 is thrown.
			if (!(version == 4))
			{
				ut tmp = new ut();
				tmp.H("Do not support version ");
				tmp.x(version);
				tmp.T(" symmetric key encrypted session key packet.");
				throw new PA(108, tmp.x());
			}
		}

		public override String ToString()
		{
			base.ToString();
			W.T("\r\n\tVersion: ");
			W.x(getVersion());
			W.T("\r\n\tSymmetric Algorithm: ");
			W.T(IIg.tL(getSymmetricAlgorithm()));
			W.T("\r\n\tS2K: ");
			W.T(s2k.ToString());
			W.T("\r\n\tEncrypted Session Key: ");
			IIg.tk(getEncSessionKey(), getEncSessionKeyLength(), W);
			return W.x();
		}
	}
}
