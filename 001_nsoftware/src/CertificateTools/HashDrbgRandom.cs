/*
 * Produces pseudorandom bytes from a hash-based DRBG whose working state is _v and _c, each
 * _seedLength/8 bytes. The first non-empty request instantiates it: entropy, the personalization
 * bytes and the nonce go through HashDf to form _v, and _c is derived from _v. Each request fills
 * the buffer by hashing successive increments of _v, then advances _v by a hash of itself plus _c
 * and the counter. A reseed runs on every request when prediction resistance is on, or once the
 * counter passes 2^48. Any failure is rethrown as NativeException.
 */
using System;
using System.Globalization;
using System.Security.Cryptography;
using System.Runtime.CompilerServices;

namespace CertificateTools
{
	internal class HashDrbgRandom : RandomNumberGenerator
	{
		#region Member Variables
		private RandomSource _random;
		private HashFunction _hash;
		/// <summary>
		/// In bits: 440 gives 55-byte _v and _c, and 888 gives 111-byte ones.
		/// </summary>
		private int _seedLength;
		private int _entropyLength;

		private byte[] _personalization;
		private byte[] _nonce;
		private bool _predictionResistant;
		
		private byte[] _v;
		private byte[] _c;
		/// <summary>
		/// Set to 1 by Update and incremented once per request; only its low four bytes are mixed
		/// into _v.
		/// </summary>
		private long _reseedCounter;
		#endregion

		/******************************************************************************/
		/*                          Static Variables                                  */
		/******************************************************************************/
		private static byte[] _zeroByte = new byte[] { (byte)0 };
		private static byte[] _oneByte = new byte[] { (byte)1 };

		/// <summary>
		/// Constructs a Hash_DRBG object using SHA-256.
		/// </summary>
		public HashDrbgRandom() {
			_hash = new HashFunction();
			_hash.WriteText("sha256");
			_seedLength = 440;
			_entropyLength = 32;
			_personalization = null;
			_nonce = null;
			_predictionResistant = false;
			
			_reseedCounter = 0;
		}
	
		/// <summary>
		/// Constructs a Hash_DRBG object using specified parameters.
		/// </summary>
		/// <param name="hashAlg">The hash algorithm to use for psuedorandom generation.</param>
		/// <param name="seed">An optional seed value used in the seeding process.</param>
		/// <param name="nonce">An optional nonce value used in the seeding process.</param>
		/// <param name="securityStrength">The requested security strength.</param>
		/// <param name="predictionResistant">Whether or not a fresh seed will be used to reseed on each request.</param>
		/// <exception cref="CryptographicException">Thrown when an invalid algorithm is requested.</exception>
		public HashDrbgRandom(System.String hashAlg, byte[] seed, byte[] nonce, int securityStrength, bool predictionResistant) {
			String hash = hashAlg.ToLower(CultureInfo.InvariantCulture);

			_hash = new HashFunction();
			_hash.WriteText(hash);

			_personalization = seed;
			_nonce = nonce;
			// Rounds bits up to whole bytes; for example, 128 gives 16 and 192 gives 24.
			_entropyLength = (securityStrength + 7) / 8;
			_predictionResistant = predictionResistant;
			
			_reseedCounter = 0;

			if (hash.Equals("sha1") || hash.Equals("sha224") || hash.Equals("sha256") || hash.Equals("sha512/224") || hash.Equals("sha512/256"))
				_seedLength = 440;
			else if (hash.Equals("sha384") || hash.Equals("sha512"))
				_seedLength = 888;
			else
				throw new CryptographicException("Could not create Hash_DRBG: \"" + hashAlg + "\" not supported.");
		}
		
		public override void GetNonZeroBytes(byte[] data) {
			GetBytes(data);
			byte[] one = new byte[1];
			for (int i = 0; i < data.Length; i++) {
				// Each zero byte is redrawn one byte at a time until it is non-zero.
				while (data[i] == 0) {
					GetBytes(one);
					data[i] = one[0];
				}
			}
		}
		
		public override void GetBytes(byte[] data) {
			Generate(data, null);
		}
		
		/// <summary>
		/// Will get a sequence of random data from the Hash_DRBG with a specified Unix time appended.
		/// </summary>
		/// <param name="data">The buffer used for returned pseudorandom digits.</param>
		/// <param name="todUnix">Unix representation of time appended to nonce.</param>
		/// <exception cref="CryptographicException">Thrown when an invalid buffer is used as input.</exception>
		public void Generate(byte[] data, byte[] todUnix) {
			// Returning before the lazy Instantiate means an empty request draws no entropy.
			if (data.Length == 0) {
				return;
			}
			try {
				if (_random == null) {
					Instantiate();
				}
				GenerateBytes(data, todUnix);
			}
			catch (Exception ex) {
				// Only the message is passed on, not the exception itself.
				throw new NativeException(ex.Message);
			}
		}
		
		#region Private Methods
		private void Instantiate() {
			_random = new RandomSource();
			
			byte[] entropy = GetEntropy();

			Update(entropy, _personalization, _nonce, null);
		}
		
		private void Reseed(byte[] todUnix) {
			byte[] entropy = GetEntropy();

			// Hashes 0x01, the current _v, fresh entropy and any time value into a new _v, then
			// rederives _c and resets the counter to 1.
			Update(_oneByte, _v, entropy, todUnix);
		}

		private void GenerateBytes(byte[] data, byte[] todUnix) {
			int wordLength = (int)(data.Length * 8);

			// Caps a request at 65536 bytes, so a request for 65537 bytes throws.
			if (wordLength > 524288) {
				throw new CryptographicException("Invalid data length");
			}

			// A reseed already takes in the time value, so it is cleared and the 0x02 step below
			// is skipped.
			if (_reseedCounter > 281474976710656L || _predictionResistant) {
				Reseed(todUnix);
				todUnix = null;
			}

			byte[] temp = new byte[1];
			if (todUnix != null) {
				temp[0] = (byte)2;
				_hash.Reset();
				_hash.WriteBlock(temp, 0, 1, false);
				_hash.WriteBlock(_v, 0, _v.Length, false);
				_hash.WriteBlock(todUnix, 0, todUnix.Length, true);
				AddTo(_v, _hash.ReadBlock());
			}

			HashGen(data);

			// _v becomes _v + H(0x03 || _v) + _c + counter, modulo 2^(8·_v.Length).
			temp[0] = (byte)3;
			_hash.Reset();
			_hash.WriteBlock(temp, 0, 1, false);
			_hash.WriteBlock(_v, 0, _v.Length, true);
			byte[] rNum = new byte[] { (byte)(_reseedCounter >> 24), (byte)(_reseedCounter >> 16), (byte)(_reseedCounter >> 8), (byte)_reseedCounter };
			AddTo(_v, _hash.ReadBlock());
			AddTo(_v, _c);
			AddTo(_v, rNum);
			_reseedCounter++;
		}
	
		private void Update(byte[] entropy, byte[] personalization, byte[] nonce, byte[] todUnix) {
			_v = HashDf(entropy, personalization, nonce, todUnix);
			_c = HashDf(_zeroByte, _v, null, null);
			_reseedCounter = 1;
		}

		private byte[] GetEntropy() {
			byte[] values = new byte[_entropyLength];
			_random.NextBytes(values);
			return values;
		}
		
		private void HashGen(byte[] data) {
			int dataLen = data.Length;
			int outputLen = _hash.GetHashSize();
			// Rounds blocks up: 40 bytes with SHA-256 gives 2. The loop runs to num inclusive;
			// once loc reaches dataLen, len is 0 and nothing is copied.
			long num = (dataLen + outputLen - 1) / outputLen;
			// Works on a copy, so _v is left for GenerateBytes to advance afterwards.
			byte[] tempV = new byte[_v.Length];
			Array.Copy(_v, 0, tempV, 0, _v.Length);
			_hash.Reset();

			int loc = 0;
			for (int i = 0; i <= num; i++) {
				int len = outputLen + loc > dataLen ? dataLen - loc : outputLen;
				Array.Copy(_hash.Compute(tempV), 0, data, loc, len);
				loc = loc + len;
				AddTo(tempV, _oneByte);
			}
		}
		
		private byte[] HashDf(byte[] entropy, byte[] personal, byte[] nonce, byte[] timestamp) {
			byte hDet = 1;
			int outputLen = _hash.GetHashSize();
			// With SHA-256 and 440 bits: (55+31)/32 = 2 blocks, and the second block is trimmed to
			// 23 bytes.
			int unitsNeeded = (_seedLength / 8 + outputLen - 1) / outputLen;
			int seedLoc = 0;

			byte[] hOne = new byte[5];
			byte[] varV = new byte[_seedLength / 8];

			for (int i = 1; i <= unitsNeeded; i++) {
				// Each block hashes a counter byte starting at 1 and the seed length in bits as
				// four big-endian bytes, followed by the non-null inputs in order.
				hOne[0] = hDet;
				hOne[1] = (byte)(_seedLength >> 24);
				hOne[2] = (byte)(_seedLength >> 16);
				hOne[3] = (byte)(_seedLength >> 8);
				hOne[4] = (byte)_seedLength;

				_hash.Reset();

				_hash.WriteBlock(hOne, 0, 5, false);
				if (entropy != null) {
					_hash.WriteBlock(entropy, 0, entropy.Length, false);
				}
				if (personal != null) {
					_hash.WriteBlock(personal, 0, personal.Length, false);
				}
				if (nonce != null) {
					_hash.WriteBlock(nonce, 0, nonce.Length, false);
				}
				if (timestamp != null) {
					_hash.WriteBlock(timestamp, 0, timestamp.Length, false);
				}
				
				int len = outputLen + seedLoc > varV.Length ? varV.Length - seedLoc : outputLen;
				_hash.WriteBlock(ByteConstants.Empty, 0, 0, true);
				
				Array.Copy(_hash.ReadBlock(), 0, varV, seedLoc, len);
				seedLoc = seedLoc + len;
				hDet = (byte)(hDet + 1);
			}
			
			return varV;
		}
		
		/// <summary>
		/// Adds operand2 into operand as right-aligned big-endian unsigned integers and drops the
		/// final carry. If operand2 is longer than operand, the index goes negative. Example:
		/// {0x01,0xFF} + {0x01} gives {0x02,0x00}.
		/// </summary>
		private void AddTo(byte[] operand, byte[] operand2) {
			int num = 0;
			int bs1, bs2;

			for (int i = 1; i <= operand2.Length; i++) {
				unchecked
				{
					bs1 = (int)(operand[operand.Length - i] & 255);
					bs2 = (int)(operand2[operand2.Length - i] & 255);
					int sum = (int)(bs1 + bs2 + num);
					num = sum > 255 ? (int)1 : (int)0;
					operand[operand.Length - i] = (byte)sum;
				}
			}

			for (int i = operand2.Length + 1; i <= operand.Length; i++) {
				unchecked
				{
					bs1 = (int)(operand[operand.Length - i] & 255);
					int sum = (int)(bs1 + num);
					num = sum > 255 ? (int)1 : (int)0;
					operand[operand.Length - i] = (byte)sum;
				}
			}
		}
		#endregion
	}
}
