/*
 * Decrypts data whose leading bytes are the IV. Init picks one of three cipher objects from the
 * algorithm name and sets the IV length to 16, 12 in the GCM case, or 8. AddData decodes each text
 * chunk into pending, and ProcessPending first collects IV bytes and then decrypts the rest;
 * Finish flushes with the final flag. Output goes to the IAC listener when one is given, otherwise
 * to GetOutput. Init must run first.
 */
using nsoftware.async;
using nsoftware.IPWorks;
using nsoftware.IPWorks.Crypto;

namespace ibe160C {
	#region Decryptor

	// internal class to handle all the decryption methods
	internal sealed class Decryptor : IAP
	{
		private IAC listener = null;
		private IIS desCipher;
		private IIr aesCipher;
		private IAI defaultCipher;
		private int ivLength;
		/// <summary>
		/// 0 while the IV is still being collected, 1 once it is set and data is being decrypted.
		/// </summary>
		private int state;
		private ur pending = new ur();
		private ur iv = new ur();
		private ut resultLog = new ut();
		private Pf output = new Pf();

		public Decryptor() : base(null, new YY()) {}

		public void Init(IAC handler, ur key, string algorithm)
		{
			listener = handler;
			output.x();
			int keySize;
			if (handler != null) {
				j(handler.m());
			}
			O.H(algorithm);
			iv.F();
			resultLog.C();
			n("Starting to decrypt data.");
			n(i("Algorithm: {0}.", algorithm));
			state = 0;
			if (x()) {
				aesCipher = new IIr(null, new YY());
				keySize = 128;
				// keySize starts at 128 and is raised to 192 or 256 when G matches the name
				// against "AES192" or "AES256".
				if (G(O.x(), "AES192")) {
					keySize = 192;
				}
				if (G(O.x(), "AES256")) {
					keySize = 256;
				}
				aesCipher.i(keySize);
				aesCipher.r(key.m());
				ivLength = 16;
				if (K()) {
					ivLength = 12;
					// set the Mode to GCM
					aesCipher.QQ(true);
					aesCipher.Qg(128);
					aesCipher.C(6);
				}
			}
			else if (IAu.H(O.x(), "DES")) {
				desCipher = new IIS(null, new YY());
				desCipher.r(key.m());
				ivLength = 8;
			}
			else {
				defaultCipher = new IAI(null, new YY());
				defaultCipher.r(key.m());
				ivLength = 8;
			}
		}


		public void AddData(string data)
		{
			// Uses the same C(1) setting that Encryptor.GetOutput applies to its ww encoder.
			ww decoder = new ww(null, adf);

			decoder.F(Pb.Dy(data));
			decoder.C(1);
			decoder.w();
			pending.b(decoder.x());

			ProcessPending(false);
		}

		public void DecryptStream(Cl input, Cl result)
		{
			byte[] ivBytes = new byte[ivLength];
			int read = input.ca(ivBytes);
			// A short read throws PA before any cipher is used.
			if (read != ivBytes.Length) {
				throw new PA("Can not read IV");
			}

			if (x()) {
				aesCipher.e(ivBytes);
				aesCipher.QO(input);
				aesCipher.Qr(result);
				aesCipher.Dv();
			}
			else if (IAu.H(O.x(), "DES")) {
				desCipher.e(ivBytes);
				desCipher.QO(input);
				desCipher.Qr(result);
				desCipher.Dv();
			}
			else {
				defaultCipher.e(ivBytes);
				defaultCipher.QO(input);
				defaultCipher.Qr(result);
				defaultCipher.Dv();
			}
		}

		public void Finish()
		{
			ProcessPending(true);
			n("Decrypting finished.");
			A(i("Decrypt result: {0}", resultLog.x()));
		}

		public byte[] GetOutput()
		{
			return output.S();
		}

		private void ProcessPending(bool isFinal)
		{
			int count = pending.H();

			ur data = new ur();
			data.U(pending.m(), count);
			y(pending, count);

			switch (state) {
				case 0: {
					// initialization, read IV first
					int ivCount = data.H() > ivLength - iv.H() ? ivLength - iv.H() : data.H();
					if (ivCount > 0) {
						iv.W(data.m(), ivCount);
						y(data, ivCount);
					}
					// Until the IV is complete nothing is decrypted and state stays 0; the chunk
					// that completes the IV is decrypted in the same call, right after SetIV.
					if (iv.H() == ivLength) {
						SetIV(iv.m());
						state = 1;
						Decrypt(data.m(), isFinal);
					}
					break;
				}

				case 1: {
					Decrypt(data.m(), isFinal);
					break;
				}
			}
		}

		private void SetIV(byte[] ivBytes)
		{
			if (x()) {
				aesCipher.e(ivBytes);
			}
			else if (IAu.H(O.x(), "DES")) {
				desCipher.e(ivBytes);
			}
			else {
				defaultCipher.e(ivBytes);
			}
		}

		private void Decrypt(byte[] data, bool isFinal)
		{
			byte[] decrypted = null;
			if (x()) {
				decrypted = aesCipher.w(data, isFinal);
			}
			else if (IAu.H(O.x(), "DES")) {
				decrypted = desCipher.w(data, isFinal);
			}
			else {
				decrypted = defaultCipher.w(data, isFinal);
			}

			if (decrypted.Length > 0) {
				LogResult(decrypted);

				if (listener != null) {
					listener.EE(0, Pb.Dj(decrypted));
				}
				else {
					output.d(decrypted);
				}
			}
		}

		private void LogResult(byte[] data)
		{
			if (m() != null && m().O() == 3) {
				resultLog.T(Pb.Dj(data));
			}
		}
	}
	
	#endregion
}
