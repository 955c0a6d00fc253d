/*
 * Encrypts data and emits it as encoded text. Init builds a random IV, creates and keys one of
 * three ciphers with it, and puts the IV bytes in pending so they lead the output, which is the
 * layout Decryptor reads. Write and Finish pass data to Encrypt, which encodes complete three-byte
 * groups and hands the text to the listener or appends it to output. GetOutput then runs the
 * collected text through a ww encoder. EncryptStream is a separate stream path that can write the
 * IV first.
 */
using System.Security.Cryptography;
using nsoftware.async;
using nsoftware.IPWorks.Crypto;
using System.Security;

namespace ibe160C {
	#region Encryptor

	// internal class to handle all the encryption methods
	internal sealed class Encryptor : IAP
	{
		private IAC listener;
		private IIS desCipher;
		private IIr aesCipher;
		private IAI defaultCipher;
		private ur pending = new ur();
		// The encrypted result
		private ut resultLog = new ut();
		private ut output = new ut();

		public Encryptor() : base(null, new YY()) {}

		public void Init(IAC handler, ur key, string algorithm)
		{
			ut ivData = new ut();

			listener = handler;

			O.H(algorithm);
			CreateIV(algorithm, ivData);

			output.C();
			resultLog.C();

			int keySize;
			if (handler != null) {
				j(handler.m());
			}
			n("Starting to encrypt data.");
			n(i("Algorithm: {0}.", algorithm));

			if (x()) {
				aesCipher = new IIr(null, new YY());
				keySize = 128;
				if (G(O.x(), "AES192")) {
					keySize = 192;
				}
				if (G(O.x(), "AES256")) {
					keySize = 256;
				}
				aesCipher.i(keySize);
				aesCipher.r(key.m());
				aesCipher.e(ivData.e());
				if (K()) {
					// set the Mode to GCM
					aesCipher.QQ(true);
					aesCipher.Qg(128);
					aesCipher.C(6);
				}
			}
			else if (IAu.H(O.x(), "DES")) {
				desCipher = new IIS(null, new YY());
				desCipher.r(key.m());
				desCipher.e(ivData.e());
			}
			else {
				defaultCipher = new IAI(null, new YY());
				defaultCipher.r(key.m());
				defaultCipher.e(ivData.e());
			}

			// Runs after the cipher is set up, so the IV sits at the front of pending and is
			// encoded ahead of the first ciphertext.
			pending.U(ivData.e(), ivData.w());
		}

		public void Write(byte[] data)
		{
			Encrypt(data, false);
		}

		public void EncryptStream(Cl input, Cl result, bool writeIV)
		{
			if (x()) {
				if (writeIV) result.cz(aesCipher.v());
				aesCipher.QO(input);
				aesCipher.Qr(result);
				aesCipher.i();
			}
			else if (IAu.H(O.x(), "DES")) {
				if (writeIV) result.cz(desCipher.v());
				desCipher.QO(input);
				desCipher.Qr(result);
				desCipher.i();
			}
			else {
				if (writeIV) result.cz(defaultCipher.v());
				defaultCipher.QO(input);
				defaultCipher.Qr(result);
				defaultCipher.i();
			}
		}

		public void Finish()
		{
			// The final flag flushes the cipher and makes Encrypt encode every pending byte,
			// including a tail shorter than three.
			Encrypt(um.X, true);
			n("Encrypting finished.");
			A(i("Encrypt result: {0}", resultLog.x()));
			resultLog.C();
		}

		public string GetOutput()
		{
			ww encoder = new ww(null, adf);

			encoder.C(1);
			encoder.F(output.e());
			encoder.w();
			encoder.b();
			output.d(encoder.T());

			return output.x();
		}

		private void Encrypt(byte[] data, bool isFinal)
		{
			byte[] encrypted = null;
			if (x()) {
				encrypted = aesCipher.U(data, isFinal);
			}
			else if (IAu.H(O.x(), "DES")) {
				encrypted = desCipher.U(data, isFinal);
			}
			else {
				encrypted = defaultCipher.U(data, isFinal);
			}

			if (encrypted.Length > 0) {
				// Only complete three-byte units are encoded; the bytes left over wait
				// for the next block, unless this is the final one.
				pending.b(encrypted);

				// For example, 10 pending gives 10 / 3 * 3 = 9, which leaves 1 for the next call;
				// on the final call all 10 are taken.
				int count = pending.H() / 3 * 3;
				ut encoded = new ut();
				ur chunk = new ur();
				if (isFinal) {
					count = pending.H();
				}
				chunk.U(pending.m(), count);
				encoded.H(Pb.Dx(Pb.S(chunk.m(), false)));
				y(pending, count);

				LogResult(encoded.x());

				if (listener != null) {
					listener.EE(0, encoded.x());
				}
				else {
					output.T(encoded.x());
				}
			}
		}

		private void LogResult(string data)
		{
			if (m() != null && m().O() == 3) {
				resultLog.T(data);
			}
		}

		private void CreateIV(string algorithm, ut ivData)
		{
			int size = 0;

			if (x()) {
				size = 128;
			}
			if (IAu.H(algorithm, "DES") || IAu.H(algorithm, "3DES")) {
				size = 64;
			}
			if (K()) {
				// nonce for AES GCM is 12 bytes
				size = 96;
			}

			// Converts bits to bytes: 128 gives 16, 64 gives 8 and 96 gives 12. K() is checked
			// last, so it overrides the other sizes, and a name that matches none of the checks
			// leaves 0 bytes.
			size /= 8;

			ivData.C();
			CryptoUtil.AppendRandomBytes(ivData, size);
		}
	}
	
	#endregion
}
