namespace lorrezo
{
	/* Summary: Encrypts the plain text and passes the base64 encrypted text on. */
	internal sealed class CmQ : CmG
	{
		private Cmk consumer;
		private CaQ desCipher;
		private CaB aesCipher;
		private Cud tripleDesCipher;

		// Encrypted bytes not yet written out as base64.
		private oeS pendingBytes = new oeS();
		// Store the base64 encrypted text when there is no consumer.
		private owz output = new owz();
		// The encrypted result kept for logging.
		private owz result = new owz();

		public CmQ() : base(null, new object())
		{
		}

		public void e(Cmk consumer, oeS key, string algorithm)
		{
			// The initialization vector.
			owz iv = new owz();
			this.consumer = consumer;
			S.I(algorithm);
			GenerateIv(algorithm, iv);
			output.s();
			result.s();

			if (consumer != null)
				a(((Cmo)consumer).h());

			base.K("Starting to encrypt data.");
			base.K(Gb("Algorithm: {0}.", algorithm));

			if (V()) // AES.
			{
				aesCipher = new CaB(null, new object());

				int keySize = 128;
				if (Gu(S.F(), "AES192"))
				{
					keySize = 192;
				}
				if (Gu(S.F(), "AES256"))
				{
					keySize = 256;
				}
				aesCipher.J(keySize);

				aesCipher.c(key.e());
				aesCipher.h(iv.Q());

				if (W())
				{
					aesCipher.z(true);
					aesCipher.hA(128);
					aesCipher.K(6);
				}
			}
			else if (Cmo.GM(S.F(), "DES")) // DES.
			{
				if (oeV.key)
				{
					throw new oeJ("DES is not supported in FIPS compliant mode.");
				}
				desCipher = new CaQ(null, new object());
				desCipher.c(key.e());
				desCipher.h(iv.Q());
			}
			else // 3DES.
			{
				tripleDesCipher = new Cud(null, new object());
				tripleDesCipher.c(key.e());
				tripleDesCipher.h(iv.Q());
			}
			// The IV goes in front of the cipher text.
			pendingBytes.N(iv.Q(), iv.a());
		}

		public void g(string text)
		{
			Encrypt(oeu.ab(text), false);
		}

		// Encrypts the remaining data at the end of the element.
		public void J()
		{
			Encrypt(oeV.keq, true);

			base.K("Encrypting finished.");
			base.I(Gb("Encrypt result: {0}", result.F()));
			result.s();
		}

		private void Encrypt(byte[] data, bool isFinal)
		{
			byte[] encrypted = null;
			if (V())
			{
				encrypted = aesCipher.s(data, isFinal);
			}
			else if (Cmo.GM(S.F(), "DES"))
			{
				if (oeV.key)
				{
					throw new oeJ("DES is not supported in FIPS compliant mode.");
				}
				encrypted = desCipher.s(data, isFinal);
			}
			else
			{
				encrypted = tripleDesCipher.s(data, isFinal);
			}

			if (encrypted.Length != 0)
			{
				pendingBytes.a(encrypted);

				int count = pendingBytes.B() / 3 * 3;

				owz encoded = new owz();
				oeS chunk = new oeS();
				// When finishing, use all the remaining bytes.
				if (isFinal)
				{
					count = pendingBytes.B();
				}
				// Only part of the bytes will be written, the remaining bytes are kept for next time.
				chunk.N(pendingBytes.e(), count);
				encoded.I(oeu.al(oeu.a(chunk.e(), false)));
				GT(pendingBytes, count);

				AppendResult(encoded.F());

				if (this.consumer != null)
					this.consumer.qT(0, encoded.F());
				else
					output.s(encoded.F());
			}
		}

		private void AppendResult(string text)
		{
			if (h() != null
				&& h().En() == 3)
			{
				result.s(text);
			}
		}

		private void GenerateIv(string algorithm, owz iv)
		{
			int size = 0;
			if (V())
			{
				size = 128;
			}
			if (Cmo.GM(algorithm, "DES") || Cmo.GM(algorithm, "3DES"))
			{
				size = 64;
			}
			if (W())
			{
				size = 96;
			}
			size /= 8;

			iv.s();
			CJk.s(iv, size);
		}
	}
}
