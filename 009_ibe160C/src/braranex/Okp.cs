/*
 * Builds and runs a chain of XML processors, streams data through symmetric encryption and
 * decryption, and turns EDI schema files into a message object model. Okp keeps an ordered list of
 * processors: text enters at the first one, each processor hands its output to the one after it
 * through Bf, and the last one's output collects in the pipe. OkM and Okb pick an AES, DES or 3DES
 * cipher from the algorithm name and either hand each output chunk to a parent processor or keep
 * it themselves. Okg, Okx, Oki and Oky read a schema file and the .segment and .codelist files it
 * includes into one Okx definition. OkH then walks that definition to build loops, segments,
 * composites and elements. Okt holds static helpers for IVs, hashing, hex checks and key loading.
 */
namespace braranex
{
/**
 * Store a collection of XML processors to use for processing XML code.
 *
 * This class provide a way to append XML processors or clear the pipe; once the pipeline is
 * configured it will process the XML it is given and return the result.
 *
 * @see dk
 * @see fL
 * @see Okf
 */
	internal sealed class Okp : OkU, Okf
	{
		/// <summary>
		/// Ordered processor list; the value of j.e() serves as the processor count, and j.d(i)
		/// gives the processor at position i.
		/// </summary>
		protected internal fL j = new fL();
		/// <summary>
		/// Collects the output of the last processor; Y returns it and mH clears it.
		/// </summary>
		protected internal dk d = new dk();

		internal Okp()
		{
			mE();
		}

		/// <summary>
		/// Returns the processor count. Bf and iy compare an index against it to decide whether a
		/// processor follows that index.
		/// </summary>
		public int h()
		{
			return j.e();
		}

		/// <summary>
		/// Appends a new Okd and reads it back from the last slot, so its index is count - 1 (the
		/// third processor added gets index 2). It then links the processor to this pipe and
		/// applies the options. An unsupported transform name throws here, after the processor has
		/// already been added to the list.
		/// </summary>
		public
		void h(string transform, string selector, bool firstFlag, bool secondFlag, string extraValue)
		{
			Okd added = new Okd(this, new object());
			j.Add(added);

			Okd processor =
				(Okd)j.d(j.e() - 1);
			((OkN)processor).g(this);

			((OkU)processor).a(
				this.j());
			processor.X(j.e() - 1);
			processor.R(false);
			processor.g(selector);

			// Turns the transform name into a numeric method code; see GetCanonicalizationMethod
			// for the mapping.
			processor.Y(GetCanonicalizationMethod(transform));

			processor.b(firstFlag);
			processor.c(secondFlag);

			processor.n(extraValue);

			// The value tested here was copied from the pipe two statements above, so I(true) is
			// set only when the pipe itself has a non-null j().
			if (((OkU)processor).j() != null) {
				processor.I(true);
			}
		}

		/// <summary>
		/// Empties the processor list and the collected output so a new chain can be configured.
		/// </summary>
		public override void mH()
		{
			j.Clear();
			this.d.w();
		}

		/// <summary>
		/// Only the first processor receives data directly; the others are reached through Bf. On
		/// an empty pipe the data is dropped, but F still runs when last is true.
		/// </summary>
		public void S(string data, bool last)
		{
			OkL first;
			bool empty = j.e() <= 0;
			if (!empty) {
				first = (OkL)j.d(0);
				first.R(data, last);
			}

			// The flag is reused here to mean "not the final chunk", so F runs only after the
			// final chunk has been pushed.
			empty = !last;
			if (!empty) {
				F();
			}
		}

		public string Y()
		{
			return this.d.h();
		}

		/// <summary>
		/// Called with the index of the processor that produced the data. With three processors,
		/// index 0 or 1 forwards to the processor at index + 1 as a non-final chunk. Index 2 has no
		/// successor, so its data is appended to the pipe output.
		/// </summary>
		public void Bf(int index, string data)
		{
			if (index < h() - 1) {
				OkL next = (OkL)j.d(index + 1);
				next.R(data, false);
			} else {
				this.d.P(data);
			}
		}

		/// <summary>
		/// Sends an empty, final chunk to the next processor to signal end of input. For the last
		/// processor nothing happens, because the pipe output needs no end marker.
		/// </summary>
		public void iy(int index)
		{
			if (index < h() - 1) {
				OkL next = (OkL)j.d(index + 1);
				next.R("", true);
			}
		}

		/// <summary>
		/// Maps C14N to 0, C14N_COMMENTS to 1, EXC_C14N to 2, EXC_C14N_COMMENTS to 3, C14N11 to 4
		/// and C14N11_COMMENTS to 5. Any other name throws Mz with code 602 and the name in the
		/// message, so the -1 start value is never returned.
		/// </summary>
		private int GetCanonicalizationMethod(string method)
		{
			int result = -1;
			dk name = new dk();
			name.d(method);

			dk message;
			bool other = !name.t("EXC_C14N");
			if (!other) result = 2; else {
				other = !name.t("EXC_C14N_COMMENTS");
				if (!other) result = 3; else {
					other = !name.t("C14N");
					if (!other) result = 0; else {
						other = !name.t("C14N_COMMENTS");
						if (!other) result = 1; else {
							other = !name.t("C14N11");
							if (!other) result = 4; else {
								other = !name.t("C14N11_COMMENTS");
								if (!other) result = 5; else {
									message = new dk();
									message.d("The transform method '{0}' is not supported.");
									message.J("{0}", method);
									throw new Mz(
										602, message.h());
								}
							}
						}
					}
				}
			}

			return result;
		}

		/// <summary>
		/// Runs only when j() is non-null. It writes the processor count, then each processor's k()
		/// text, and clears each one with M(""), then writes the final output. Because of this, the
		/// k() text is cleared only when j() is non-null.
		/// </summary>
		protected internal
		void F()
		{
			bool logging = !(this.j() == null);
			if (!logging) return;

			this.v(
				this.v("The pipe contains {0} XML processors.",
				j.e()));

			for (int index = 0; index < j.e(); index++) {
				OkL processor =
					(OkL)j.d(index);

				this.v(this.v("Input for processor {0}:", index));
				this.v(processor.k());

				processor.M("");
			}

			this.v("Output for the last processor:");
			this.v(this.d.h());
		}
	}

/**
 * Pipe event base class.
 */
	internal class OkA : OkU
	{
		/// <summary>
		/// Algorithm name; OkM.v and Okb.u set it, and every cipher choice reads it.
		/// </summary>
		protected internal dk h = new dk();

		public OkA(object y, object z) : base(y, z)
		{}

		/// <summary>
		/// True for AES128, AES192 or AES256, and also for any GCM name that iy accepts. This is
		/// why AES256GCM takes the AES branch everywhere.
		/// </summary>
		protected internal bool iV()
		{
			return !(!OkU.a(h.h(), "AES128") &&
				!OkU.a(h.h(), "AES192") &&
				!OkU.a(h.h(), "AES256")) ||
				this.iy();
		}

		/// <summary>
		/// True only for AES128GCM, AES192GCM and AES256GCM.
		/// </summary>
		protected internal bool iy()
		{
			return !(!OkU.a(h.h(), "AES128GCM") &&
				!OkU.a(h.h(), "AES192GCM")) ||
				OkU.a(h.h(), "AES256GCM");
		}
	}

/**
 * Decrypt base64 data and pass the result to the next processor, or keep it when there is none.
 */
	internal sealed class OkM : OkA
	{
		/// <summary>
		/// Parent processor that receives the decrypted text; when it is null, the text goes into
		/// result instead.
		/// </summary>
		private OkL processor;
		private zv desCipher;
		private zi aesCipher;
		private zC tripleDesCipher;
		/// <summary>
		/// IV length in bytes for the chosen cipher: 16 for AES, 12 for the GCM names, 8 for the
		/// others.
		/// </summary>
		private int ivSize;
		/// <summary>
		/// 0 while the leading IV bytes are still being collected, 1 once the IV is set and the
		/// bytes that follow are decrypted.
		/// </summary>
		private int state;
		/// <summary>
		/// Decoded bytes received by g that ProcessPending has not yet consumed.
		/// </summary>
		private dO pending = new dO();
		/// <summary>
		/// Collects IV bytes across calls, because the IV may be split over several chunks.
		/// </summary>
		private dO ivBuffer = new dO();
		private dk logBuffer = new dk();
		private dk result = new dk();


		public OkM() : base(null, new object())
		{}

/**
 * Starts the decryption process
 *
 * <param name="target">Parent pipe event</param>
 * <param name="key">Key</param>
 * <param name="algorithm">Algoritm to use</param>
 */
		public void v(OkL target, dO key, string algorithm)
		{
			this.processor = target;

			result.w();
			int keySize;

			bool ag = target == null;
			if (!ag) {
				this.a(target.j());
			}

			h.d(algorithm);

			this.ivBuffer.k();
			logBuffer.w();

			this.v("Starting to decrypt data.");
			this.v(c("Algorithm: {0}.", algorithm));

			state = 0;

			ag = !iV();
			if (!ag) {
				aesCipher = new zi(null, new object());

				keySize = 128;

				ag = !Q(h.h(), "AES192");
				if (!ag) {
					keySize = 192;
				}

				ag = !Q(h.h(), "AES256");
				if (!ag) {
					keySize = 256;
				}

				aesCipher.Y(keySize);
				aesCipher.e(key.n());
				this.ivSize = 16;

				ag = !this.iy();
				// These three settings and the 12-byte IV apply only to the GCM names.
				if (!ag) {
					this.ivSize = 12;

					aesCipher.S(true);

					aesCipher.t(128);

					aesCipher.h(6);
				}
			} else {
				ag = !OkU.a(h.h(), "DES");
				if (!ag) {
					desCipher = new zv(null, new object());

					desCipher.e(key.n());
					this.ivSize = 8;
				} else {
					tripleDesCipher = new zC(null, new object());

					tripleDesCipher.e(key.n());
					this.ivSize = 8;
				}
			}
		}

		/// <summary>
		/// Decodes each text chunk with As, appends the bytes to pending and processes them as a
		/// non-final chunk. Chunks may split the IV or the cipher text at any point.
		/// </summary>
		public void g(string data)
		{
			As decoder = new As(null, ((Lq)this).A);
			decoder.k(Mq.EJ(data));

			decoder.X(1);
			decoder.c();

			pending.P(decoder.u());

			ProcessPending(false);
		}

		/// <summary>
		/// Stream variant that does not use the chunk state. It reads exactly ivSize leading bytes
		/// as the IV, throws Mz if fewer arrive, then decrypts the rest of input into output.
		/// </summary>
		public
		void k(fs input, fs output)
		{
			byte[] iv = new byte[this.ivSize];

			int read = input.Bp(iv);

			bool ag = read == iv.Length;
			if (!ag) {
				throw new Mz("Can not read IV");
			}

			ag = !iV();
			if (!ag) {
				aesCipher.g(iv);
				aesCipher.DD(input);
				aesCipher.De(output);
				aesCipher.Q();
			} else {
				ag = !OkU.a(h.h(), "DES");
				if (!ag) {
					desCipher.g(iv);
					desCipher.DD(input);
					desCipher.De(output);
					desCipher.Q();
				} else {
					tripleDesCipher.g(iv);
					tripleDesCipher.DD(input);
					tripleDesCipher.De(output);
					tripleDesCipher.Q();
				}
			}
		}

		/// <summary>
		/// Flushes what is pending with last set, so the cipher can finish, then logs the collected
		/// plaintext.
		/// </summary>
		public void M()
		{
			ProcessPending(true);

			this.v("Decrypting finished.");
			this.k(c("Decrypt result: {0}", logBuffer.h()));
		}

		public string X()
		{
			return result.h();
		}

		/// <summary>
		/// Copies the pending bytes into data before g is applied to pending with the same count.
		/// </summary>
		private
		void ProcessPending(bool last)
		{
			int count = pending.a();

			dO data = new dO();
			data.w(pending.n(), count);

			this.g(pending, count);

			if (state == 0) {
				// Takes the smaller of the bytes available and the bytes still needed for the IV.
				// Example: ivSize 16, 10 already buffered and 20 arriving gives 6. Those 6
				// complete the IV, state becomes 1, and data.n() goes on to DecryptBlock in the
				// same call.
				int ivPart = data.a() > this.ivSize -
					this.ivBuffer.a() ? this.ivSize - this.ivBuffer.a() :
					data.a();

				bool ai = ivPart <= 0;
				if (!ai) {
					this.ivBuffer.Q(data.n(), ivPart);
					this.g(data, ivPart);
				}

				ai = !(this.ivBuffer.a() == this.ivSize);
				if (!ai) {
					SetIv(this.ivBuffer.n());
					state = 1;
				}
			}

			// If the IV is still incomplete when last is true, nothing is decrypted and no output
			// is produced.
			if (state == 1) {
				this.DecryptBlock(data.n(), last);
			}
		}

		private void SetIv(byte[] iv)
		{
			bool other = !iV();
			if (!other) {
				aesCipher.g(iv);
			} else {
				other = !OkU.a(h.h(), "DES");
				if (!other) {
					desCipher.g(iv);
				} else {
					tripleDesCipher.g(iv);
				}
			}
		}

		/// <summary>
		/// Passes last on to the cipher so the final call can complete decryption. Only non-empty
		/// output is logged and forwarded, always as index 0 to the parent processor.
		/// </summary>
		private void DecryptBlock(byte[] data, bool last)
		{
			byte[] decrypted = null;

			bool ae = !iV();
			if (!ae) {
				decrypted = aesCipher.o(data, last);
			} else {
				ae = !OkU.a(h.h(), "DES");
				if (!ae) {
					decrypted = desCipher.o(data, last);
				} else {
					decrypted = tripleDesCipher.o(data, last);
				}
			}

			ae = decrypted.Length <= 0;
			if (!ae) {
				LogDecrypted(decrypted);

				ae = this.processor == null;
				if (!ae) {
					this.processor.Br(0, Mq.EY(decrypted));
				} else {
					result.P(Mq.EY(decrypted));
				}
			}
		}

		/// <summary>
		/// Keeps plaintext for the final log only when j() is non-null and its P() equals 3.
		/// </summary>
		private void LogDecrypted(byte[] data)
		{
			if (!(this.j() == null ? true :
				!(this.j().P() == 3))) {

				logBuffer.P(Mq.EY(data));
			}
		}
	}

/**
 * Encrypt data, base64 encode the result and pass it to the next processor, or keep it when there
 * is none.
 */
	internal sealed class Okb : OkA
	{
		/// <summary>
		/// Parent processor that receives each encoded chunk; when it is null, chunks gather in
		/// result.
		/// </summary>
		private OkL processor;
		private zv desCipher;
		private zi aesCipher;
		private zC tripleDesCipher;
		/// <summary>
		/// Holds cipher bytes not yet encoded. It starts with the IV, so the IV leads the encoded
		/// output.
		/// </summary>
		private dO output = new dO();
		private dk logBuffer = new dk();
		private dk result = new dk();

		public Okb() : base(null, new object())
		{}

/**
 * Starts the encryption process
 *
 * <param name="target">Parent pipe event</param>
 * <param name="key">Key</param>
 * <param name="algorithm">Algorithm to use</param>
 */
		public void u(OkL target, dO key, string algorithm)
		{
			dk iv = new dk();

			processor = target;

			h.d(algorithm);

			CreateIv(algorithm, iv);

			result.w();
			logBuffer.w();

			int keySize;

			bool ai = target == null;
			if (!ai) {
				this.a(target.j());
			}

			base.v("Starting to encrypt data.");
			base.v(c("Algorithm: {0}.", algorithm));

			ai = !iV();
			if (!ai) {
				aesCipher = new zi(null, new object());

				keySize = 128;

				ai = !Q(h.h(), "AES192");
				if (!ai) {
					keySize = 192;
				}

				ai = !Q(h.h(), "AES256");
				if (!ai) {
					keySize = 256;
				}

				aesCipher.Y(keySize);
				aesCipher.e(key.n());
				aesCipher.g(iv.Y());

				ai = !this.iy();
				if (!ai) {
					aesCipher.S(true);
					aesCipher.t(128);
					aesCipher.h(6);
				}
			} else {
				ai = !OkU.a(h.h(), "DES");
				if (!ai) {
					desCipher = new zv(null, new object());

					desCipher.e(key.n());
					desCipher.g(iv.Y());
				} else {
					tripleDesCipher = new zC(null, new object());

					tripleDesCipher.e(key.n());
					tripleDesCipher.g(iv.Y());
				}
			}

			output.w(iv.Y(), iv.Q());
		}

		/// <summary>
		/// Encrypts the bytes of one text chunk as a non-final block.
		/// </summary>
		public void v(string data)
		{
			EncryptBlock(Mq.EJ(data), false);
		}

		/// <summary>
		/// Stream variant. When writeIv is true, the cipher's c() value is written to target before
		/// the encrypted input.
		/// </summary>
		public
		void k(fs input, fs target, bool writeIv)
		{
			bool ae = !iV();
			if (!ae) {
				ae = !writeIv;
				if (!ae) target.BZ(aesCipher.c());

				aesCipher.DD(input);
				aesCipher.De(target);
				aesCipher.v();
			} else {
				ae = !OkU.a(h.h(), "DES");
				if (!ae) {
					ae = !writeIv;
					if (!ae) target.BZ(desCipher.c());

					desCipher.DD(input);
					desCipher.De(target);
					desCipher.v();
				} else {
					ae = !writeIv;
					if (!ae) target.BZ(tripleDesCipher.c());

					tripleDesCipher.DD(input);
					tripleDesCipher.De(target);
					tripleDesCipher.v();
				}
			}
		}

		/// <summary>
		/// Completes encryption with a final empty-data call, logs the encoded result and clears
		/// the log for the next run.
		/// </summary>
		public void L()
		{
			EncryptBlock(Lq.tm, true);

			base.v("Encrypting finished.");
			this.k(c("Encrypt result: {0}", logBuffer.h()));
			logBuffer.w();
		}

		/// <summary>
		/// Runs the text collected in result through an As decoder with the same settings used in
		/// OkM.g, replaces result with the decoder's output, and returns it.
		/// </summary>
		public
		string Q()
		{
			As decoder = new As(null, ((Lq)this).A);
			decoder.X(1);
			decoder.k(result.Y());
			decoder.c();

			decoder.L();

			result.M(decoder.d());
			return result.h();
		}

		/// <summary>
		/// Encodes only whole groups of three bytes unless last is true. Example: 20 bytes in
		/// output gives count 18, so 18 bytes are encoded and 2 wait for the next call. On the
		/// final call all 20 go. When the cipher returns nothing, this call neither encodes nor
		/// forwards.
		/// </summary>
		private
		void EncryptBlock(byte[] data, bool last)
		{
			byte[] encrypted = null;

			int count;

			dk encoded;
			dO block;

			bool aj = !iV();
			if (!aj) {
				encrypted = aesCipher.v(data, last);
			} else {
				aj = !OkU.a(h.h(), "DES");
				if (!aj) {
					encrypted = desCipher.v(data, last);
				} else {
					encrypted = tripleDesCipher.v(data, last);
				}
			}

			aj = encrypted.Length <= 0;
			if (!aj) {
				output.P(encrypted);

				count = output.a() / 3 * 3;

				encoded = new dk();
				block = new dO();
				aj = !last;
				if (!aj) {
					count = output.a();
				}

				block.w(output.n(), count);
				encoded.d(Mq.Eb(Mq.u(block.n(), false)));

				this.g(output, count);

				LogEncrypted(encoded.h());

				aj = processor == null;
				if (!aj) {
					processor.Br(0, encoded.h());
				} else {
					result.P(encoded.h());
				}
			}
		}

		/// <summary>
		/// Same condition as LogDecrypted: keeps the text only when j() is non-null and its P()
		/// equals 3.
		/// </summary>
		private
		void LogEncrypted(string data)
		{
			if (!(this.j() == null ? true :
				!(this.j().P() == 3))) {

				logBuffer.P(data);
			}
		}

		/// <summary>
		/// Sets the IV size in bits: 128 for AES, 64 for DES or 3DES, then 96 when the name is a
		/// GCM one, and divides by 8. Example: AES256GCM gives 128, then 96, then 12 bytes. An
		/// unmatched name leaves size 0.
		/// </summary>
		private
		void CreateIv(string algorithm, dk iv)
		{
			int size = 0;

			bool ae = !iV();
			if (!ae) {
				size = 128;
			}

			ae = !OkU.a(algorithm, "DES") &&
				!OkU.a(algorithm, "3DES");
			if (!ae) {
				size = 64;
			}

			ae = !this.iy();
			if (!ae) {
				size = 96;
			}

			size /= 8;

			iv.w();

			Okt.X(iv, size);
		}
	}

	internal sealed class Okt
	{
		/// <summary>
		/// Fills result from OH.w with the requested byte length; CreateIv uses it to build the IV.
		/// </summary>
		public static void X(dk result, int length)
		{
			result.e(OH.w(length));
		}

		/// <summary>
		/// Feeds length bytes into hash. On the final call it also writes the hash output into
		/// result. CryptographicException is rethrown as Mz.
		/// </summary>
		public static
		void R(System.Security.Cryptography.HashAlgorithm hash, byte [] data, int length,
			bool final, dk result)
		{
			try {
				if (final) {
					hash.TransformFinalBlock(data, 0, length);
					result.r(OH.O(hash), OH.e(hash));
				} else {
					hash.TransformBlock(data, 0, length, data, 0);
				}
			} catch (System.Security.Cryptography.CryptographicException ex) {
				throw new Mz((System.Exception)ex);
			}
		}

		public static
		bool M(string path)
		{
			return new gJ(path).X();
		}

		/// <summary>
		/// Maps algorithm codes 0 to 8 to hash names; any other code gives an empty string.
		/// </summary>
		public static
		string Q(int algorithm)
		{
			switch (algorithm) {
				case 0:
					return "SHA1";

				case 1:
					return "SHA224";

				case 2:
					return "SHA256";

				case 3:
					return "SHA384";

				case 4:
					return "SHA512";

				case 5:
					return "RIPEMD160";

				case 6:
					return "MD2";

				case 7:
					return "MD5";

				case 8:
					return "MD5SHA1";

				default:
					return "";
			}
		}

		public static
		void d(byte [] data, int length, dk result)
		{
			result.P(Mq.EY(Mq.v(8, data, 0, length, true)));
		}

		/// <summary>
		/// True only for ASCII digits and ASCII letters of either case.
		/// </summary>
		public static
		bool h(char c)
		{
			bool other = c < '0' || c > '9';
			if (!other) return true; else {
				other = c < 'a' || c > 'z';
				if (!other) return true; else {
					other = c < 'A' || c > 'Z';
					if (!other) return true; else return false;
				}
			}
		}

		public static
		void c(string text, dk result)
		{
			result.e(Mq.a(8, Mq.EJ(text)));
		}

		/// <summary>
		/// True when every character is a hex digit of either case, which includes the empty
		/// string.
		/// </summary>
		public static
		bool o(string text)
		{
			for (int index = 0; index < text.Length; index++) {
				char c = text[index];

				bool isHex = (c >= '0' && c <= '9') ||
					(c >= 'A' && c <= 'F') ||
					(c >= 'a' && c <= 'f');
				if (!isHex) {
					return false;
				}
			}

			return true;
		}

		/// <summary>
		/// Loads an asymmetric key through OH.s and reports CryptographicException as Mz with code
		/// 101.
		/// </summary>
		public static
		System.Security.Cryptography.AsymmetricAlgorithm d(string keyData)
		{
			try {
				return OH.s(keyData);
			} catch (System.Security.Cryptography.CryptographicException ex) {
				throw new Mz(101, ex.Message);
			}
		}

		public static
		void X(byte [] data, int offset, int length, dk result)
		{
			result.e(Mq.X(8, data, offset, length));
		}
	}

/**
 * Parse a code list file included by a schema.
 */
	internal sealed class Okg : Mb
	{
		/// <summary>
		/// Definition that receives each finished code list.
		/// </summary>
		private Okx definition;
		/// <summary>
		/// Codes of the field being read; null between fields.
		/// </summary>
		private fL codes = null;
		private dk fieldName = new dk();

		public Okg(Okx schema) : base(null, new object())
		{
			definition = schema;
		}

		/// <summary>
		/// Resets the per-file state before parsing, so one parser object can read several
		/// code-list files.
		/// </summary>
		public
		void k(string path)
		{
			codes = null;
			this.fieldName.w();
			mE();
			this.dU(false);
			Y(path);
		}

		/// <summary>
		/// A field element starts a new list and takes its Name attribute, and each value element
		/// adds its Code attribute to that list.
		/// </summary>
		public override
		void C(string ns, string name, string qualifiedName, bool empty)
		{
			dk element = new dk();
			element.d(name);
			element.a();

			bool ai = !element.R("field");
			if (!ai) {
				codes = new fL();
				this.fieldName.d(F("Name"));
			} else {
				ai = !element.R("value");
				if (!ai) {
					codes.Add(F("Code"));
				}
			}
		}

		/// <summary>
		/// When a field closes, its list is registered in the definition under the field name and
		/// the state is reset. The close test uses the qualified name, while the open test uses the
		/// plain name.
		/// </summary>
		public override
		void K(string ns, string name, string qualifiedName, bool empty)
		{
			dk element = new dk();
			element.d(qualifiedName);
			element.a();

			if (element.R("field")) {
				definition.u(this.fieldName.h(), codes);

				this.fieldName.w();
				codes = null;
			}
		}
	}

/**
 * Store an EDI file definition. This class is used to store the result of an EDI schema file
 * parsing.
 */
	internal sealed class Okx : Lz
	{
		/// <summary>
		/// Standard code set by Oki: 0 for X12, 1 otherwise; OkH turns it into EFACT or X12.
		/// </summary>
		private int standard;

		public int d()
		{
			return standard;
		}

		public void S(int value)
		{
			standard = value;
		}

		public string k()
		{
			return this.version.h();
		}

		public void R(string value)
		{
			this.version.d(value);
		}

		public string e()
		{
			return messageType.h();
		}

		public void a(string value)
		{
			messageType.d(value);
		}

		/// <summary>
		/// Registers a standalone element or composite keyed by its u() value; k(name) looks it up.
		/// </summary>
		public void v(Okv item)
		{
			At.Y((System.Collections.IDictionary)elements, (object)item.u(),
				(object)item);
		}

		public
		Okv k(string name)
		{
			return (Okv)At.p(elements, name);
		}

		/// <summary>
		/// Registers a segment keyed by its u() value; h(name) looks it up.
		/// </summary>
		public void L(Okv item)
		{
			At.Y((System.Collections.IDictionary)segments, (object)item.u(),
				(object)item);
		}

		public
		Okv h(string name)
		{
			return (Okv)At.p(segments, name);
		}

		public void u(string name, fL codes)
		{
			At.Y((System.Collections.IDictionary)codeLists, (object)name, (object)codes);
		}

		public
		fL X(string name)
		{
			return (fL)At.p(codeLists, name);
		}

		public fL j()
		{
			return this.structure;
		}

		public void d(Okv item)
		{
			this.structure.Add(item);
		}

		private dk version = new dk();
		private dk messageType = new dk();
		private System.Collections.Hashtable elements =
			new System.Collections.Hashtable();
		private System.Collections.Hashtable segments =
			new System.Collections.Hashtable();
		private System.Collections.Hashtable codeLists =
			new System.Collections.Hashtable();
		/// <summary>
		/// Top-level segments and groups of the message, in document order.
		/// </summary>
		private fL structure = new fL();
		public Okx()
		{}
	}

/**
 * Main parser to parse a schema file.
 */
	internal sealed class Oki : Mb
	{
		private Okx definition;
		/// <summary>
		/// -1 until the message group opens; then it counts the open groups inside it.
		/// </summary>
		private int groupDepth;
		private Okv current;
		private Oky segmentParser;
		private Okg codeListParser;
		private dk release = new dk();
		private dk agency = new dk();
		private dk version = new dk();
		private dk text = new dk();
		private dk schemaPath = new dk();
		/// <summary>
		/// Stack of open groups; the top one receives new segments.
		/// </summary>
		private fL groupStack = new fL();

		public Oki(Okx schema) : base(null, new object())
		{
			definition = schema;
			segmentParser = new Oky(schema);
			codeListParser = new Okg(schema);
			groupDepth = -1;
			current = null;
		}

		/// <summary>
		/// Resets the parse state and stores the path so includes resolve against the schema's
		/// directory.
		/// </summary>
		public
		void e(string path)
		{
			groupDepth = -1;
			current = null;

			release.w();
			agency.w();

			mE();
			this.dU(false);
			groupStack.Clear();

			schemaPath.d(path);
			Y(path);
		}

		/// <summary>
		/// Resolves reference against the directory of the schema file. Names matching .segment go
		/// to the segment parser and .codelist to the code-list parser; others are ignored.
		/// </summary>
		private
		void LoadInclude(string reference)
		{
			gJ file = new gJ(new gJ(schemaPath.h()).L(), reference);

			dk name = new dk();
			name.d(reference);
			name.a();

			bool ag = !name.j(".segment");
			if (!ag) {
				segmentParser.Y(file.R());
			} else {
				ag = !name.j(".codelist");
				if (!ag) {
					codeListParser.k(file.R());
				}
			}
		}

		/// <summary>
		/// Runs when meta closes, so agency and release must already have been read, otherwise it
		/// throws. For X12, the release is parsed as a number, divided by ten when j("0") holds,
		/// and rewritten through OUy.b. For any other agency, version and release are joined.
		/// </summary>
		private void ReadMeta()
		{
			int number;
			dk combined;

			bool ae = agency.Q() > 0 &&
				release.Q() > 0;
			if (!ae) {
				throw OUy.R("Schema file is missing required " +
					"information in the <Meta> element.");
			}

			ae = !agency.t("X12");
			if (!ae) {
				definition.S(0);

				number = OUy.k(release.h());
				ae = !release.j("0");
				if (!ae) number /= 10;

				release.w();
				OUy.b(number, '0', 5, release);

				definition.R(release.h());
			} else {
				combined = new dk();
				combined.ee(this.version);
				combined.P(release.h());

				definition.S(1);

				release.ee(combined);
				definition.R(release.h());
			}
		}

		/// <summary>
		/// Copies name, ref, minOccurs and maxOccurs onto the current item; maxOccurs "unbounded"
		/// becomes -1.
		/// </summary>
		private void ReadAttributes()
		{
			for (int index = 0; index < arn.e(); index++) {
				Mt attribute =
					(Mt)arn.d(index);

				dk value;
				bool ag = !attribute.F("name");
				if (!ag) {
					current.P(attribute.Q());
				} else {
					ag = !attribute.F("ref");
					if (!ag) {
						current.n(attribute.Q());
					} else {
						ag = !attribute.F("minOccurs");
						if (!ag) {
							current.X(OUy.k(attribute.Q()));
						} else {
							ag = !attribute.F("maxOccurs");
							if (!ag) {
								value = new dk();
								value.d(attribute.Q());
								value.a();

								ag = !value.R("unbounded");
								if (!ag) {
									current.b(-1);
								} else {
									current.b(OUy.k(value.h()));
								}
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Stack helpers; PeekGroup and PopGroup return null on an empty stack rather than failing.
		/// </summary>
		private
		void PushGroup(Okv group)
		{
			groupStack.Add(group);
		}

		private
		Okv PeekGroup()
		{
			if (groupStack.e() > 0) {
				return (Okv)groupStack.d(groupStack.e() - 1);
			} else return null;
		}

		private
		Okv PopGroup()
		{
			Okv group = this.PeekGroup();
			if (group != null) {
				groupStack.F(groupStack.e() - 1);
			}

			return group;
		}

		/// <summary>
		/// Clears the text buffer on every start tag, so the end handler sees only the text of the
		/// innermost element. Includes are followed anywhere. Segments and groups are taken only
		/// inside the message group, a Group named "message" or matched by S("message_"). Segments
		/// attach to the open group at once, or to the top level when none is open.
		/// </summary>
		public override void C(string ns, string name, string qualifiedName, bool empty)
		{
			dk element = new dk();
			text.w();

			element.d(name);

			Okv item, parent;
			dk groupName;

			bool aq = !element.t("Include");
			if (!aq) {
				LoadInclude(F("href"));
			} else {
				aq = groupDepth < 0;
				if (!aq) {
					aq = !element.t("Segment");
					if (!aq) {
						item = new Okv();
						current = item;

						parent = this.PeekGroup();
						aq = parent == null;
						if (!aq) {
							parent.t(item);
						} else {
							definition.d(item);
						}

						ReadAttributes();
					} else {
						aq = !element.t("Group");
						if (!aq) {
							// Example: the message group sets depth 0, group A raises it to 1 and
							// is pushed, and a segment inside A is added to A.
							groupDepth++;
							item = new Okv();
							current = item;

							this.PushGroup(item);
							ReadAttributes();
						}
					}
				} else {
					aq = !element.t("Group");
					if (!aq) {
						groupName = new dk();
						groupName.d(F("name"));
						groupName.a();

						aq = !groupName.R("message") &&
							!groupName.S("message_");
						if (!aq) {
							groupDepth = 0;

							groupStack.Clear();
						}
					}
				}
			}
		}

		/// <summary>
		/// Text elements copy the buffered text and apply OUy.z to it. Closing an inner group
		/// lowers the depth, pops the group and attaches it to the enclosing group or the top
		/// level. Closing the message group lowers the depth to -1 and returns, which ends
		/// collection.
		/// </summary>
		public override
		void K(string ns, string name, string qualifiedName, bool empty)
		{
			dk element = new dk();
			dk messageType = new dk();

			element.d(qualifiedName);
			element.a();

			Okv parent;

			bool an = !element.R("release");
			if (!an) {
				release.ee(text);

				OUy.z(release);
			} else {
				an = !element.R("agency");
				if (!an) {
					agency.ee(text);
					OUy.z(agency);
				} else {
					an = !element.R("version");
					if (!an) {
						this.version.ee(text);
						OUy.z(this.version);
					} else {
						an = !element.R("messagetype");
						if (!an) {
							messageType.ee(text);
							OUy.z(messageType);

							definition.a(messageType.h());
						} else {
							an = !element.R("meta");
							if (!an) {
								ReadMeta();
							} else {
								an = groupDepth < 0;
								if (!an) {
									parent = null;

									an = !element.R("group");
									if (!an) {
										an = (groupDepth = groupDepth - 1) >= 0;
										if (!an) return;

										current = PopGroup();

										parent = this.PeekGroup();
										an = parent == null;
										if (!an) {
											parent.t(current);
										} else {
											definition.d(current);
										}

										current = null;
									}
								}
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Gathers character data, which may arrive in several pieces, for the end handler.
		/// </summary>
		public override
		void mJ(string data)
		{
			text.P(data);
		}
	}

/**
 * Convert an EDI schema file into the message object model (OdU class).
 */
	internal sealed class OkH : Lz
	{
		/// <summary>
		/// Parses the schema first, then sets the standard, message type and version, and adds the
		/// top-level items recursively.
		/// </summary>
		public
		OdU d(string path)
		{
			Okx schema = new Okx();

			Oki parser = new Oki(schema);
			parser.e(path);

			OdU message = new OdU();


			switch (schema.d()) {
				case 1:
					message.k("EFACT");
					break;

				case 0:
					message.k("X12");
					break;

				default:
					break;
			}

			message.w(
				schema.e());
			message.b(
				schema.k());

			AddItems(message, schema, schema.j());

			return message;
		}

		/// <summary>
		/// Group items become loops named from L() plus "Loop" and are filled recursively. Other
		/// items become segments whose elements come from the segment found by j(); when none is
		/// found, the segment has no elements. The names table is a field, so it carries over
		/// between calls to d.
		/// </summary>
		private
		void AddItems(ONz parent, Okx schema, fL items)
		{
			for (int index = 0; index < items.e(); index++) {
				Okv item =
					(Okv)items.d(index);

				OLk loop;
				OdO segment;

				Okv segmentDefinition;
				bool u = !item.n();
				if (!u) {
					loop = new OLk();

					loop.R(OUy.u(names, item.L() + "Loop", true));
					loop.S(item.F());
					loop.u(item.g());

					AddItems(loop, schema, item.I());

					parent.c(loop);
				} else {
					segment = new OdO();

					segment.S(item.F());
					segment.u(item.g());
					segment.R(item.L());

					((ONz)segment).R(OUy.u(names, item.z(), false));

					segmentDefinition = schema.h(item.j());
					u = segmentDefinition == null;
					if (!u) {
						segment.j((segmentDefinition.R()));

						AddElements(segment, schema, segmentDefinition.I());
					}

					parent.c(segment);
				}
			}
		}

		/// <summary>
		/// Positions count every node emitted in the segment, starting at 1. Example: an element
		/// with h() = 1 then one with h() = 2 gives positions 1, 2 and 3. A definition is looked up
		/// in the elements table only when OUy.d on the ref returns false.
		/// </summary>
		private
		void AddElements(OdO segment, Okx schema, fL elements)
		{
			int position = 0;
			for (int index = 0; index < elements.e(); index++) {
				Okv element =
					(Okv)elements.d(index);

				Okv elementDefinition = element;

				OOz node = null;

				bool w = OUy.d(element.j());
				if (!w) {
					elementDefinition = schema.k(element.j());
				}

				for (int count = 0; count < element.h(); count++) {
					w = !elementDefinition.n();
					if (!w) {
						node = CreateComposite(element, elementDefinition, schema, segment.JN(), position = position + 1);
					} else {
						node = CreateElement(element, elementDefinition, schema, segment.JN(), position = position + 1);
					}

					node.j(elementDefinition.R());

					segment.v(node);
				}
			}
		}

		/// <summary>
		/// A composite used more than once is named from the parent name and position through
		/// OUy.e. Its components are numbered from 1 within the composite and take its g() name as
		/// their parent name.
		/// </summary>
		private
		ORk CreateComposite(Okv usage, Okv definition, Okx schema, string parentName, int position)
		{
			ORk composite = new ORk();

			dk name;
			int componentPosition;

			fL components;

			Okv component;
			Okv componentDefinition;

			OLL element;

			bool ag = usage.h() > 1;
			if (!ag) {
				composite.b(usage.z());
			} else {
				name = new dk();
				OUy.e(parentName, position, name);
				composite.b(name.h());
			}

			composite.M(usage.F());
			composite.P(usage.g());

			componentPosition = 0;

			components = definition.I();
			for (int index = 0; index < components.e(); index++) {
				component = (Okv)components.d(index);
				componentDefinition = component;

				ag = OUy.d(component.j());
				if (!ag) {
					componentDefinition = schema.k(component.j());
				}

				for (int count = 0; count < component.h(); count++) {
					element = CreateElement(component, componentDefinition, schema, ((OOz)composite).g(), componentPosition = componentPosition + 1);

					composite.n(element);
				}
			}

			return composite;
		}

		/// <summary>
		/// Copies occurrence values from the usage and the format values and data type from the
		/// definition. The definition's u() value selects a code list; when none exists, no code
		/// list is set.
		/// </summary>
		private
		OLL CreateElement(Okv usage, Okv definition, Okx schema, string parentName, int position)
		{
			OLL element = new OLL();

			dk name;
			fL codes;

			dR codeList;

			bool y = usage.h() > 1;
			if (!y) {
				element.b(usage.z());
			} else {
				name = new dk();
				OUy.e(parentName, position, name);
				element.b(name.h());
			}

			element.M(usage.F());
			element.P(usage.g());

			element.X(definition.v());
			element.v(definition.Y());

			element.e(GetDataType(definition.b()));

			codes = schema.X(definition.u());
			y = codes == null;
			if (!y) {
				codeList = new dR();

				for (int index = 0; index < codes.e(); index++) {
					codeList.d((string)codes.d(index));
				}

				element.P(codeList);
			}

			return element;
		}

		/// <summary>
		/// Maps string to 3, decimal to 4, time to 6 and date to 5; any other type also gives 3.
		/// </summary>
		private
		int GetDataType(string type)
		{
			dk name = new dk();
			name.d(type);

			bool h = !name.t("string");
			if (!h) {
				return 3;
			} else {
				h = !name.t("decimal");
				if (!h) {
					return 4;
				} else {
					h = !name.t("time");
					if (!h) {
						return 6;
					} else {
						h = !name.t("date");
						if (!h) {
							return 5;
						} else {
							return 3;
						}
					}
				}
			}
		}

		private
		System.Collections.Hashtable names =
			new System.Collections.Hashtable();
		public OkH()
		{}
	}

/**
 * Parse a segment file definition.
 *
 * It reads the components, elements and segments with their format and order, and stores them in
 * the schema definition.
 */
	internal sealed class Oky : Mb
	{
		private Okx definition;
		private Okv current;
		private Okv parent;
		/// <summary>
		/// Stack of nesting levels: 1 for data, 2 for composite, 3 for segment, with 0 at the base
		/// after Y.
		/// </summary>
		private dR levels = new dR();

		public Oky(Okx schema) : base(null, new object())
		{
			definition = schema;
			current = null;
			parent = null;
		}

		/// <summary>
		/// Clears the level stack and pushes the base level 0 before parsing, so a() reports 0 at
		/// the top of the file.
		/// </summary>
		public
		void Y(string path)
		{
			current = null;
			parent = null;

			this.levels.e();
			this.k(0);

			mE();
			this.dU(false);
			base.Y(path);
		}

		/// <summary>
		/// Returns the top level, or 0 when the stack is empty.
		/// </summary>
		public
		int a()
		{
			if (this.levels.j() == 0) {
				return 0;
			} else return this.levels.S(this.levels.j() - 1);
		}

		public
		void k(int level)
		{
			this.levels.a(level);
		}

		public
		void S()
		{
			this.levels.c();
		}

		/// <summary>
		/// Copies the known attributes onto the current item; maxOccurs "unbounded" becomes -1, and
		/// the numeric ones go through OUy.k.
		/// </summary>
		private void ReadAttributes()
		{
			for (int index = 0; index < arn.e(); index++) {
				Mt attribute =
					(Mt)arn.d(index);

				dk value;
				bool ae = !attribute.F("name");
				if (!ae) {
					current.P(attribute.Q());
				} else {
					ae = !attribute.F("info");
					if (!ae) {
						current.v(attribute.Q());
					} else {
						ae = !attribute.F("type");
						if (!ae) {
							current.o(attribute.Q());
						} else {
							ae = !attribute.F("minLength");
							if (!ae) {
								current.a(OUy.k(attribute.Q()));
							} else {
								ae = !attribute.F("maxLength");
								if (!ae) {
									current.L(OUy.k(attribute.Q()));
								} else {
									ae = !attribute.F("ref");
									if (!ae) {
										current.n(attribute.Q());
									} else {
										ae = !attribute.F("nodeName");
										if (!ae) {
											current.k(attribute.Q());
										} else {
											ae = !attribute.F("mergedEntries");
											if (!ae) {
												current.F(OUy.k(attribute.Q()));
											} else {
												ae = !attribute.F("minOccurs");
												if (!ae) {
													current.X(OUy.k(attribute.Q()));
												} else {
													ae = !attribute.F("maxOccurs");
													if (!ae) {
														value = new dk();
														value.d(attribute.Q());
														value.a();

														ae = !value.R("unbounded");
														if (!ae) {
															current.b(-1);
														} else {
															current.b(OUy.k(value.h()));
														}
													}
												}
											}
										}
									}
								}
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Data and composite start new items and remember the previous one as their parent, which
		/// covers one level. A segment is accepted only at level 0; a nested segment start is
		/// ignored.
		/// </summary>
		public
		override
		void C(string ns, string name, string qualifiedName, bool empty)
		{
			dk element = new dk();

			int level = a();

			element.d(name);
			element.a();

			bool aj = !element.R("data");
			if (!aj) {
				parent = current;

				current = new Okv();

				this.k(1);

				ReadAttributes();
			} else {
				aj = !element.R("composite");
				if (!aj) {
					parent = current;
					current = new Okv();

					this.k(2);
					ReadAttributes();
				} else {
					aj = !element.R("segment");
					if (!aj) {
						aj = !(level == 0);
						if (!aj) {
							parent = null;
							current = new Okv();

							this.k(3);

							ReadAttributes();
						}
					}
				}
			}
		}

		/// <summary>
		/// A closed data or composite item is registered in the elements table when OUy.d on its
		/// u() value returns false, and otherwise added to its parent. Either way the parent
		/// becomes current again and the level is popped. A closed segment is registered in the
		/// segments table and the state is cleared.
		/// </summary>
		public
		override
		void K(string ns, string name, string qualifiedName, bool empty)
		{
			dk element = new dk();
			element.d(qualifiedName);
			element.a();

			bool ai = !element.R("data");
			if (!ai) {
				ai = current == null;
				if (!ai) {
					ai = OUy.d(current.u());
					if (!ai) {
						definition.v(current);
					} else {
						parent.t(current);
					}

					current = parent;
					S();
				}
			} else {
				ai = !element.R("composite");
				if (!ai) {
					ai = current == null;
					if (!ai) {
						ai = OUy.d(current.u());
						if (!ai) {
							definition.v(current);
						} else {
							parent.t(current);
						}

						current = parent;
						S();
					}
				} else {
					ai = !element.R("segment");
					if (!ai) {
						definition.L(current);
						S();

						current = parent = null;
					}
				}
			}
		}
	}
}
