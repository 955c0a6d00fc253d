/*
 * Computes a UMAC authentication tag of 4, 8, 12 or 16 bytes over a byte stream. Initialize
 * derives every subkey from the first 16 key bytes by encrypting counter blocks under AES-ECB.
 * Update and UpdateRange then push data through the buffered NH layer, which hands each completed
 * 1024-byte block to the per-stream polynomial accumulators. SetNonce closes the message: up to
 * 1024 bytes go from NH straight into the inner-product hash, longer input goes through the
 * polynomial layer first, and the result is XORed with a nonce-derived AES pad. GetTag then
 * returns the tag, and the per-message state is already reset for the next message, while the
 * derived keys persist.
 */
using System;
using System.Security.Cryptography;
using CertificateTools;

namespace CertificateTools {
	/// <summary>
	/// Initialize must run before any other call, because every method reads _state and _tagLength.
	/// One instance handles one message at a time.
	/// </summary>
	internal class UmacAuthenticator {
		// General constants
		public const int BlockBytes = 16;                                                                               // UMAC block length
		public const int KeyBytes = 16;                                                                                 // UMAC key length

		// UMAC Instance members
		private ICryptoTransform _keyEncryptor;                                                                         // AES-ECB encryptor for key
		/// <summary>
		/// Keyed with DeriveKey(0, 16). It only ever encrypts _pdfNonce into _pdfPad.
		/// </summary>
		private ICryptoTransform _pdfEncryptor;                                                                         // AES-ECB encryptor for PDF
		private byte[] _pdfPad;                                                                                         // PDF pad
		/// <summary>
		/// Caches which nonce _pdfPad belongs to, so that repeated or related nonces skip the AES
		/// call.
		/// </summary>
		private byte[] _pdfNonce;                                                                                       // Last nonce the pad was computed for
		/// <summary>
		/// Always 4, 8, 12 or 16 after Initialize. The thresholds 8, 12 and 16 decide which of the
		/// four streams are active throughout the class.
		/// </summary>
		private int _tagLength;                                                                                         // Current UMAC size in bytes (UMAC-32 is 4)
		/// <summary>
		/// From 1 to 4. Each stream contributes 4 tag bytes and 8 bytes of NH and polynomial
		/// output.
		/// </summary>
		private int _streamCount;                                                                                       // Number of 32-bit tag words
		private UmacState _state;                                                                                       // UMAC context data structure
		/// <summary>
		/// Overwritten stream by stream on each Finish, and XORed with the pad in place.
		/// </summary>
		private byte[] _tag;                                                                                            // UMAC working buffer

		public UmacAuthenticator() {
		}

		#region "Data import/Export"

		/// <summary>
		/// Returns the internal array itself, not a copy. Its contents change on the next SetNonce,
		/// and they are meaningful only after SetNonce.
		/// </summary>
		public byte[] GetTag() {
			return _tag;
		}

		#endregion

		#region "Updating the state"

		/// <summary>
		/// Example: tagBits 96 gives _tagLength 12 and _streamCount 3. Any other bit count throws
		/// CryptographicException. A key shorter than 16 bytes makes Array.Copy throw.
		/// </summary>
		public void Initialize(byte[] key, int tagBits) {
			switch (tagBits) {
				case 32:
				case 64:
				case 96:
				case 128: _tagLength = tagBits / 8;
					_streamCount = _tagLength / 4;
					_tag = new byte[_tagLength];                                                                        // Initalize working buffer to zeros
					byte[] aesKey = new byte[BlockBytes];
					// Only the first 16 key bytes are used; longer keys are silently truncated.
					Array.Copy(key, 0, aesKey, 0, BlockBytes);
					SymmetricAlgorithm aes = new AesCipher();
					// ECB with a zero IV makes each TransformBlock call an independent
					// single-block encryption, which DeriveKey and the pad computation rely on.
					aes.Mode = CipherMode.ECB;
					aes.KeySize = BlockBytes*8;
					_keyEncryptor = aes.CreateEncryptor(aesKey, new byte[BlockBytes]);
					_pdfNonce = new byte[BlockBytes];
					_pdfPad = new byte[BlockBytes];
					// This must follow the creation of _keyEncryptor, because DeriveKey encrypts
					// with it.
					byte[] pdfKey = DeriveKey(0, BlockBytes);
					_pdfEncryptor = aes.CreateEncryptor(pdfKey, new byte[BlockBytes]);
					try {
						// Precomputes the pad for the initial nonce in _pdfNonce, so the cache in
						// ApplyPdf starts consistent.
						_pdfEncryptor.TransformBlock(_pdfNonce, 0, _pdfNonce.Length, _pdfPad, 0);
					} catch (Exception ex) {
						throw new CryptographicException(ex.Message);
					}
					_state = new UmacState(_streamCount);
					// Stream i reads NH key words shifted by 16 bytes per stream, so the key needs
					// 16 extra bytes per extra stream. Example: with 4 streams, the last 32-byte
					// chunk of a block starts at key offset 992 and Nh128 reads 80 bytes, which
					// ends at 1072 = 1024 + 3*16.
					_state._2Z._a3H = DeriveKey(1, 1024 + (_streamCount - 1)*BlockBytes);                              // NH subkeys
					// This needs _state and _tagLength to be set already, because it clears only
					// the active streams.
					ResetNh();                                                                                          // STREAM context
					// Example: with 4 streams this derives (32+4)*8 = 288 bytes. Each stream takes
					// 8 bytes at offset i*24, i.e. 0, 24, 48 and 72.
					byte[] polyKeys = DeriveKey(2, (_streamCount*8 + 4)*8);
					for (int i = 0; i < _streamCount; i++) {
						_state._lXF[i] = new ModularNumber(polyKeys, i*24, 8);
						// Mask57 keeps the low 25 bits of each 32-bit half of the key and clears
						// the rest.
						_state._lXF[i] = _state._lXF[i]._D7e(Mask57);
						// The accumulator starts at 1, and ResetState restores this value for each
						// new message.
						_state._9Sj[i] = new ModularNumber(1ul);                                                        // Poly accum
					}
					// This derives 64 bytes per stream, but stream i reads four 8-byte values
					// starting at (i*8+4)*8. Example: stream 0 reads offsets 32, 40, 48 and 56,
					// and stream 1 reads 96 to 120. The first 32 bytes of each 64 are not read
					// here.
					byte[] ipKeys = DeriveKey(3, _streamCount*8*8);
					for (int i = 0; i < _streamCount; i++) {
						_state._Oeg[i*4]._WG(ipKeys, (i * 8 + 4) * 8);
						_state._Oeg[i*4 + 1]._WG(ipKeys, (i * 8 + 4) * 8 + 8);
						_state._Oeg[i*4 + 2]._WG(ipKeys, (i * 8 + 4) * 8 + 16);
						_state._Oeg[i*4 + 3]._WG(ipKeys, (i * 8 + 4) * 8 + 24);
					}
					for (int i = 0; i < _streamCount*4; i++) {
						_state._Oeg[i] = _state._Oeg[i]._8ce(ModulusP36);
					}
					// Each stream gets 4 bytes. IpHashLong and IpHashShort combine them with the
					// reduced IP result through _SLF.
					byte[] ipTranslation = DeriveKey(4, _streamCount * 4);                                              // IP keys
					_state._JzD = ipTranslation;
					break;
				default: throw new CryptographicException("Unsupported UMAC Size");
			}
		}

		/// <summary>
		/// Equivalent to UpdateRange over the whole array.
		/// </summary>
		public void Update(byte[] data) {
			UpdateRange(data, 0, data.Length);
		}

		/// <summary>
		/// _state._csC counts the message bytes since the last reset. While that count stays at or
		/// below 1024, everything goes into NH without any polynomial step, so Finish can still
		/// take the short path. Example: with _csC at 1000 and length 100, 24 bytes complete the
		/// block, which is finalised and poly-hashed, and the remaining 76 bytes are buffered in
		/// NH, leaving _csC at 1100.
		/// </summary>
		public void UpdateRange(byte[] data, int offset, int length) {
			if (_state._csC + length <= BlockBytes*64) {
				NhUpdate(data, offset, length);
				_state._csC += length;
				return;
			}
			int pending = _state._csC%(BlockBytes*64);
			// A count of exactly 1024 bytes means NH still holds a full block that has not been
			// finalised, because the first branch never finalises. Forcing pending to 1024 makes
			// fill 0, so that block is finalised and poly-hashed before any new data arrives.
			if (_state._csC == BlockBytes*64) {
				pending = BlockBytes*64;
			}
			// If this is false, the new bytes fit inside the current partial block and go to NH
			// below.
			if (pending + length >= BlockBytes*64) {
				if (pending != 0) {
					int fill = BlockBytes*64 - pending;
					NhUpdate(data, offset, fill);
					byte[] nhResult = NhFinal();
					_state._csC += fill;
					PolyHash(nhResult);
					length -= fill;
					offset += fill;
				}
				// Whole 1024-byte blocks are hashed directly from the caller's array without
				// passing through the NH buffer. The NH key offset is zero here, because a block
				// has just been finalised or none has been started.
				while (length >= BlockBytes*64) {
					byte[] nhResult = NhFullBlock(data, offset);
					_state._csC += BlockBytes*64;
					length -= BlockBytes*64;
					offset += BlockBytes*64;
					PolyHash(nhResult);
				}
			}
			// The tail, shorter than 1024 bytes, starts or extends a partial NH block.
			if (length > 0) {
				NhUpdate(data, offset, length);
				_state._csC += length;
			}
		}

		/// <summary>
		/// Ends the current message: it writes the tag and resets the per-message state, so Update
		/// calls that follow start a new message. A nonce of any length other than 8 bytes throws
		/// CryptographicException before any state changes.
		/// </summary>
		public void SetNonce(byte[] nonce) {
			if (nonce.Length != 8) {
				throw new CryptographicException("Unsupported nonce Size");
			}
			Finish();
			ApplyPdf(nonce);
		}

		/// <summary>
		/// The path depends on the byte count. Above 1024 bytes, a trailing partial block is
		/// NH-finalised and poly-hashed first; an exact multiple such as 2048 has already had every
		/// block poly-hashed. At 1024 bytes or fewer, including an empty message, the single NH
		/// result feeds the IP hash directly. Example: 1024 bytes take the short path, and 1025
		/// bytes take the long path.
		/// </summary>
		private void Finish() {
			byte[] nhResult = null;
			if (_state._csC > BlockBytes*64) {
				if (_state._csC%(BlockBytes*64) != 0) {
					nhResult = NhFinal();
					PolyHash(nhResult);
				}
				IpHashLong();
			} else {
				nhResult = NhFinal();
				IpHashShort(nhResult);
			}
			ResetState();
		}

		/// <summary>
		/// Restores the accumulators to their initial value of 1, touching only the active streams.
		/// </summary>
		private void ResetState() {
			ResetNh();                                                                                                  // Reset STREAM context
			_state._csC = 0;
			_state._9Sj[0] = new ModularNumber(1ul);
			if (_tagLength >= 8) {
				_state._9Sj[1] = new ModularNumber(1ul);
			}
			if (_tagLength >= 12) {
				_state._9Sj[2] = new ModularNumber(1ul);
			}
			if (_tagLength == 16) {
				_state._9Sj[3] = new ModularNumber(1ul);
			}
		}

		/// <summary>
		/// For 4-byte tags, the low two bits of nonce[7] select one 4-byte quarter of the pad. For
		/// 8-byte tags, the low bit selects one half. Tags of 12 and 16 bytes use the pad from
		/// offset 0. The selecting bits are cleared in the AES input, so nonces that differ only in
		/// them share one pad. Example: with a 4-byte tag and nonce[7] = 0x07, padIndex is 3, pad
		/// bytes 12 to 15 are used, and the last pad-input byte is 0x04.
		/// </summary>
		private void ApplyPdf(byte[] nonce) {
			int indexMask = 0;
			if (_tagLength == 4) {
				indexMask = 3;
			} else if (_tagLength == 8) {
				indexMask = 1;
			} else if (_tagLength > 8) {
				indexMask = 0;
			}

			int padIndex = 0;
			if (indexMask != 0) {
				padIndex = nonce[7]&indexMask;
			}
			byte[] nonceTail = new byte[4];
			Array.Copy(nonce, 4, nonceTail, 0, 4);
			// The cast keeps only the low byte of ~indexMask, clearing just the selector bits.
			nonceTail[3] &= (byte) ~indexMask;
			// The pad is recomputed only when the masked nonce differs from the cached one in any
			// of its 8 bytes.
			if (nonceTail[0] != _pdfNonce[4] || nonceTail[1] != _pdfNonce[5] || nonceTail[2] != _pdfNonce[6] || nonceTail[3] != _pdfNonce[7] || nonce[0] != _pdfNonce[0] ||
			    nonce[1] != _pdfNonce[1] || nonce[2] != _pdfNonce[2] || nonce[3] != _pdfNonce[3]) {
					Array.Copy(nonce, 0, _pdfNonce, 0, 4);
					Array.Copy(nonceTail, 0, _pdfNonce, 4, 4);
				try {
					_pdfEncryptor.TransformBlock(_pdfNonce, 0, _pdfNonce.Length, _pdfPad, 0);
				} catch (Exception ex) {
					throw new CryptographicException(ex.Message);
				}
			}
			if (_tagLength == 4) {
				_tag[0] ^= _pdfPad[padIndex*4];
				_tag[1] ^= _pdfPad[padIndex*4 + 1];
				_tag[2] ^= _pdfPad[padIndex*4 + 2];
				_tag[3] ^= _pdfPad[padIndex*4 + 3];
				return;
			}
			if (_tagLength == 8) {
				_tag[0] ^= _pdfPad[padIndex*8];
				_tag[1] ^= _pdfPad[padIndex*8 + 1];
				_tag[2] ^= _pdfPad[padIndex*8 + 2];
				_tag[3] ^= _pdfPad[padIndex*8 + 3];
				_tag[4] ^= _pdfPad[padIndex*8 + 4];
				_tag[5] ^= _pdfPad[padIndex*8 + 5];
				_tag[6] ^= _pdfPad[padIndex*8 + 6];
				_tag[7] ^= _pdfPad[padIndex*8 + 7];
				return;
			}
			if (_tagLength == 12 || _tagLength == 16) {
				_tag[0] ^= _pdfPad[0];
				_tag[1] ^= _pdfPad[1];
				_tag[2] ^= _pdfPad[2];
				_tag[3] ^= _pdfPad[3];
				_tag[4] ^= _pdfPad[4];
				_tag[5] ^= _pdfPad[5];
				_tag[6] ^= _pdfPad[6];
				_tag[7] ^= _pdfPad[7];
				_tag[8] ^= _pdfPad[8];
				_tag[9] ^= _pdfPad[9];
				_tag[10] ^= _pdfPad[10];
				_tag[11] ^= _pdfPad[11];
				if (_tagLength == 16) {
					_tag[12] ^= _pdfPad[12];
					_tag[13] ^= _pdfPad[13];
					_tag[14] ^= _pdfPad[14];
					_tag[15] ^= _pdfPad[15];
				}
			}
		}

		/// <summary>
		/// nhResult holds 8 bytes per stream at offset i*8. A word whose _7IE(32) result equals
		/// 0xFFFFFFFF takes two steps, first with ModulusP64._YnE(1) and then with word._YnE(59).
		/// Every other word takes a single step.
		/// </summary>
		private void PolyHash(byte[] nhResult) {
			ModularNumber marker = new ModularNumber(0xFFFFFFFFul);
			for (int i = 0; i < _streamCount; i++) {
				ModularNumber word = new ModularNumber(nhResult, i*8);                                                  // Word aligned GF(2^64-59) element
				if (word._7IE(32)._gSF(marker) == 0) {
					_state._9Sj[i] = PolyStep(_state._9Sj[i], _state._lXF[i], ModulusP64._YnE(1));
					_state._9Sj[i] = PolyStep(_state._9Sj[i], _state._lXF[i], word._YnE(59));
				} else {
					_state._9Sj[i] = PolyStep(_state._9Sj[i], _state._lXF[i], word);
				}
			}
		}

		/// <summary>
		/// Splits the key and the accumulator into 32-bit halves and combines their four cross
		/// products. The high and low halves of the middle term are placed separately, the high
		/// half through _QJD(59). Whenever a result compares below the operand just combined into
		/// it, 59 is applied through _QVI. This is because 2^64 leaves 59 modulo ModulusP64 (2^64 -
		/// 59).
		/// </summary>
		private ModularNumber PolyStep(ModularNumber accumulator, ModularNumber polyKey, ModularNumber word) {
			uint keyHigh = (uint)(polyKey._foG() >> 32);
			uint keyLow = (uint)polyKey._foG();
			uint accHigh = (uint)(accumulator._foG() >> 32);
			uint accLow = (uint)accumulator._foG();
			ModularNumber cross = ModularNumber._gAH(keyHigh, accLow)._xWH(ModularNumber._gAH(accHigh, keyLow));
			uint crossLow = (uint)cross._foG();
			uint crossHigh = (uint)(cross._foG() >> 32);
			ModularNumber shifted;
			ModularNumber result = ModularNumber._gAH(keyHigh, accHigh)._QVI(crossHigh)._QJD(59)._xWH(ModularNumber._gAH(accLow, keyLow));
			shifted = new ModularNumber((ulong)crossLow << 32);
			result = result._xWH(shifted);
			if (result._gSF(shifted) < 0) {
				result = result._QVI(59u);
			}
			result = result._xWH(word);
			if (result._gSF(word) < 0) {
				result = result._QVI(59u);
			}
			return result;
		}

		/// <summary>
		/// An accumulator at or above ModulusP64 is reduced once through _inF before the IP step.
		/// The last 4 bytes of each stream's result become tag bytes 4i to 4i+3.
		/// </summary>
		private void IpHashLong() {
			for (int i = 0; i < _streamCount; i++) {
				if (_state._9Sj[i]._gSF(ModulusP64) >= 0) {
					_state._9Sj[i] = _state._9Sj[i]._inF(ModulusP64);
				}
				ModularNumber inner = IpInner(_state._Oeg, i*4, _state._9Sj[i]);
				byte[] bytes = IpReduce(inner)._SLF(new ModularNumber(_state._JzD, 4*i, 4))._1Qc();
				Array.Copy(bytes, bytes.Length - 4, _tag, 4*i, 4);
			}
		}

		/// <summary>
		/// This is the short-message path. Each stream's 8 NH output bytes go straight into the
		/// inner product without polynomial hashing. Only the streams active for _tagLength are
		/// written.
		/// </summary>
		private void IpHashShort(byte[] nhResult) {
			ModularNumber inner;
			ModularNumber value = new ModularNumber();
			value._WG(nhResult, 0);                                                                                     // Word aligned
			inner = IpInner(_state._Oeg, 0, value);
			byte[] bytes = IpReduce(inner)._SLF(new ModularNumber(_state._JzD, 0, 4))._1Qc();
			Array.Copy(bytes, bytes.Length - 4, _tag, 0, 4);
			if (_tagLength >= 8) {
				value._WG(nhResult, 8);
				inner = IpInner(_state._Oeg, 4, value);
				bytes = IpReduce(inner)._SLF(new ModularNumber(_state._JzD, 4, 4))._1Qc();
				Array.Copy(bytes, bytes.Length - 4, _tag, 4, 4);
			}
			if (_tagLength >= 12) {
				value._WG(nhResult, 16);
				inner = IpInner(_state._Oeg, 8, value);
				bytes = IpReduce(inner)._SLF(new ModularNumber(_state._JzD, 8, 4))._1Qc();
				Array.Copy(bytes, bytes.Length - 4, _tag, 8, 4);
			}
			if (_tagLength >= 16) {
				value._WG(nhResult, 24);
				inner = IpInner(_state._Oeg, 12, value);
				bytes = IpReduce(inner)._SLF(new ModularNumber(_state._JzD, 12, 4))._1Qc();
				Array.Copy(bytes, bytes.Length - 4, _tag, 12, 4);
			}
		}

		/// <summary>
		/// The 8 bytes of value are split into four 2-byte pieces, and each piece is combined with
		/// one of the four consecutive keys starting at offset.
		/// </summary>
		private ModularNumber IpInner(ModularNumber[] keys, int offset, ModularNumber value) {
			ModularNumber sum = new ModularNumber(0ul);
			byte[] bytes = value._1Qc();
			return sum._xWH(keys[offset]._8FG(new ModularNumber(bytes, 0, 2)))._xWH(keys[offset + 1]._8FG(new ModularNumber(bytes, 2, 2)))._xWH(keys[offset + 2]._8FG(new ModularNumber(bytes, 4, 2)))._xWH(keys[offset + 3]._8FG(new ModularNumber(bytes, 6, 2)));
		}

		/// <summary>
		/// ModulusP36 is 2^36 - 5, so 2^36 leaves 5. The part taken by _7IE(36) is weighted by 5
		/// and joined with the low 36 bits selected by Mask36. One conditional _inF step then
		/// brings the result below ModulusP36.
		/// </summary>
		private ModularNumber IpReduce(ModularNumber value) {
			ModularNumber reduced = value._7IE(36)._QJD(5)._xWH(value._D7e(Mask36));
			if (reduced._gSF(ModulusP36) >= 0) {
				reduced = reduced._inF(ModulusP36);
			}

			// Truncate to 32 bits
			return reduced._D7e(new ModularNumber(0xFFFFFFFFul));
		}

		#endregion

		#region "Polynomial Hash function"

		/// <summary>
		/// Hashes exactly 1024 bytes of data from offset in one pass into fresh per-stream sums,
		/// without touching the NH buffer or its byte count. It returns 8 bytes per stream, in the
		/// layout PolyHash reads.
		/// </summary>
		private byte[] NhFullBlock(byte[] data, int offset) {
			ModularNumber[] sums = new ModularNumber[_streamCount];
			byte[] buffer = StringUtil._ydD(8192);
			sums[0] = new ModularNumber(buffer, 0);
			if (_tagLength >= 8) {
				sums[1] = new ModularNumber(buffer, 0);
			}
			if (_tagLength >= 12) {
				sums[2] = new ModularNumber(buffer, 0);
			}
			if (_tagLength >= 16) {
				sums[3] = new ModularNumber(buffer, 0);
			}
			byte[] result = new byte[_streamCount*8];
			switch (_tagLength) {
				case 4:
					Nh32(_state._2Z._a3H, _state._2Z._zLA, data, offset, sums, BlockBytes*64); // 1024
					break;
				case 8:
					Nh64(_state._2Z._a3H, _state._2Z._zLA, data, offset, sums, BlockBytes*64); // 1024
					break;
				case 12:
					Nh96(_state._2Z._a3H, _state._2Z._zLA, data, offset, sums, BlockBytes*64); // 1024
					break;
				case 16:
					Nh128(_state._2Z._a3H, _state._2Z._zLA, data, offset, sums, BlockBytes*64); // 1024
					break;
			}
			Array.Copy(sums[0]._1Qc(), 0, result, 0, 8);
			if (_tagLength >= 8) {
				Array.Copy(sums[1]._1Qc(), 0, result, 8, 8);
			}
			if (_tagLength >= 12) {
				Array.Copy(sums[2]._1Qc(), 0, result, 16, 8);
			}
			if (_tagLength >= 16) {
				Array.Copy(sums[3]._1Qc(), 0, result, 24, 8);
			}
			return result;
		}

		#endregion

		#region "NH hash function"

		/// <summary>
		/// Buffers input in 64-byte units. _HQC holds the number of buffered bytes, and _zLA holds
		/// the bytes already hashed in this block, which is also the NH key offset. Example: with
		/// 40 bytes buffered and 100 new bytes, 24 bytes fill and hash the buffer, 64 bytes are
		/// hashed in place, and 12 bytes are kept.
		/// </summary>
		private void NhUpdate(byte[] data, int offset, int length) {
			int count;
			int buffered = _state._2Z._HQC;
			if (buffered + length >= BlockBytes*4) {                                                                    // NH block length bytes
				if (buffered > 0) {
					count = BlockBytes*4 - buffered;                                                                    // Fill out HASHBUF
					Array.Copy(data, offset, _state._2Z._HZI, buffered, count);
					NhBlocks(_state._2Z._HZI, 0, BlockBytes*4);                                                         // Hash it
					length -= count;
					offset += count;
					_state._2Z._zLA += BlockBytes*4;
				}
				// The test is strict, so a remainder of exactly 64 bytes stays buffered whole. It
				// is hashed by the next call or by NhFinal.
				if (length > BlockBytes*4) {
					// -64 has all bits set above the low six, so this rounds length down to a
					// multiple of 64.
					count = length & -BlockBytes*4;
					NhBlocks(data, offset, count);
					length -= count;
					offset += count;
					_state._2Z._zLA += count;
				}
				buffered = 0;
			}
			Array.Copy(data, offset, _state._2Z._HZI, buffered, length);                                                // Fill HASHBUF
			_state._2Z._HQC = buffered + length;
		}

		/// <summary>
		/// Zero-pads the buffered bytes up to a multiple of 32 before hashing, e.g. 40 buffered
		/// bytes hash as 64. _zLA grows only by the real byte count, so the padding does not count
		/// toward the bit length. An empty block hashes 32 zero bytes while its length stays 0. The
		/// result layout is 8 bytes per stream, and the NH state is cleared for the next block.
		/// </summary>
		private byte[] NhFinal() {
			int end, bitLength;
			byte[] result = new byte[_streamCount*8];                                                                   // Zero padding!
			if (_state._2Z._HQC != 0) {
				end = (_state._2Z._HQC + 31) & -32;                                                                     // fill out the hash context
				for (int i = _state._2Z._HQC; i < end; i++) {
					_state._2Z._HZI[i] = 0;
				}
				// NhBlocks runs before _zLA is increased, because it uses _zLA as the key offset.
				NhBlocks(_state._2Z._HZI, 0, end);
				_state._2Z._zLA += _state._2Z._HQC;
			} else if (_state._2Z._zLA == 0) {
				end = 32;                                                                                               // Need to hash something!
				for (int i = 0; i < end; i++) {
					_state._2Z._HZI[i] = 0;
				}
				NhBlocks(_state._2Z._HZI, 0, end);
			}
			bitLength = _state._2Z._zLA << 3;
			Array.Copy(_state._2Z._Qyi[0]._QVI((uint)bitLength)._1Qc(), 0, result, 0, 8);
			if (_tagLength >= 8) {
				Array.Copy(_state._2Z._Qyi[1]._QVI((uint)bitLength)._1Qc(), 0, result, 8, 8);
			}
			if (_tagLength >= 12) {
				Array.Copy(_state._2Z._Qyi[2]._QVI((uint)bitLength)._1Qc(), 0, result, 16, 8);
			}
			if (_tagLength >= 16) {
				Array.Copy(_state._2Z._Qyi[3]._QVI((uint)bitLength)._1Qc(), 0, result, 24, 8);
			}
			ResetNh();
			return result;
		}

		/// <summary>
		/// Clears only the sums of the active streams, through _xqc, and zeroes both counters.
		/// </summary>
		private void ResetNh() {
			_state._2Z._zLA = 0;
			_state._2Z._HQC = 0;
			_state._2Z._Qyi[0]._xqc();
			if (_tagLength >= 8) {
				_state._2Z._Qyi[1]._xqc();
			}
			if (_tagLength >= 12) {
				_state._2Z._Qyi[2]._xqc();
			}
			if (_tagLength >= 16) {
				_state._2Z._Qyi[3]._xqc();
			}
		}

		/// <summary>
		/// The key offset is the block's running byte count in _zLA. The Nh routines process only
		/// length/32 chunks, so callers pass multiples of 32.
		/// </summary>
		private void NhBlocks(byte[] data, int offset, int length) {
			switch (_tagLength) {
				case 4:
					Nh32(_state._2Z._a3H, _state._2Z._zLA, data, offset, _state._2Z._Qyi, length);
					break;
				case 8:
					Nh64(_state._2Z._a3H, _state._2Z._zLA, data, offset, _state._2Z._Qyi, length);
					break;
				case 12:
					Nh96(_state._2Z._a3H, _state._2Z._zLA, data, offset, _state._2Z._Qyi, length);
					break;
				case 16:
					Nh128(_state._2Z._a3H, _state._2Z._zLA, data, offset, _state._2Z._Qyi, length);
					break;
			}
		}

		/// <summary>
		/// Message words are read little-endian and key words big-endian. Each key-plus-message sum
		/// wraps modulo 2^32 under unchecked arithmetic. Word j is paired with word j+4 through
		/// ModularNumber._gAH. Both offsets advance by 32 bytes per chunk.
		/// </summary>
		private void Nh32(byte[] key, int keyOffset, byte[] data, int dataOffset, ModularNumber[] sums, int length) {
			ModularNumber sum0 = sums[0];
			for (int blocks = length/32; blocks > 0; blocks--) {
				uint m0 = ReadUInt32LittleEndian(data, dataOffset);
				uint m1 = ReadUInt32LittleEndian(data, dataOffset + 4);
				uint m2 = ReadUInt32LittleEndian(data, dataOffset + 8);
				uint m3 = ReadUInt32LittleEndian(data, dataOffset + 12);
				uint m4 = ReadUInt32LittleEndian(data, dataOffset + 16);
				uint m5 = ReadUInt32LittleEndian(data, dataOffset + 20);
				uint m6 = ReadUInt32LittleEndian(data, dataOffset + 24);
				uint m7 = ReadUInt32LittleEndian(data, dataOffset + 28);
				uint k0 = ReadUInt32BigEndian(key, keyOffset);
				uint k1 = ReadUInt32BigEndian(key, keyOffset + 4);
				uint k2 = ReadUInt32BigEndian(key, keyOffset + 8);
				uint k3 = ReadUInt32BigEndian(key, keyOffset + 12);
				uint k4 = ReadUInt32BigEndian(key, keyOffset + 16);
				uint k5 = ReadUInt32BigEndian(key, keyOffset + 20);
				uint k6 = ReadUInt32BigEndian(key, keyOffset + 24);
				uint k7 = ReadUInt32BigEndian(key, keyOffset + 28);
				sum0 = sum0._xWH(ModularNumber._gAH(k0 + m0, k4 + m4));
				sum0 = sum0._xWH(ModularNumber._gAH(k1 + m1, k5 + m5));
				sum0 = sum0._xWH(ModularNumber._gAH(k2 + m2, k6 + m6));
				sum0 = sum0._xWH(ModularNumber._gAH(k3 + m3, k7 + m7));
				dataOffset += 32;
				keyOffset += 32;
			}
			sums[0] = sum0;
		}

		/// <summary>
		/// Stream 1 uses the same message words as stream 0, with the key shifted by four words (16
		/// bytes).
		/// </summary>
		private void Nh64(byte[] key, int keyOffset, byte[] data, int dataOffset, ModularNumber[] sums, int length) {
			ModularNumber sum0 = sums[0];
			ModularNumber sum1 = sums[1];
			for (int blocks = length/32; blocks > 0; blocks--) {
				uint m0 = ReadUInt32LittleEndian(data, dataOffset);
				uint m1 = ReadUInt32LittleEndian(data, dataOffset + 4);
				uint m2 = ReadUInt32LittleEndian(data, dataOffset + 8);
				uint m3 = ReadUInt32LittleEndian(data, dataOffset + 12);
				uint m4 = ReadUInt32LittleEndian(data, dataOffset + 16);
				uint m5 = ReadUInt32LittleEndian(data, dataOffset + 20);
				uint m6 = ReadUInt32LittleEndian(data, dataOffset + 24);
				uint m7 = ReadUInt32LittleEndian(data, dataOffset + 28);
				uint k0 = ReadUInt32BigEndian(key, keyOffset);
				uint k1 = ReadUInt32BigEndian(key, keyOffset + 4);
				uint k2 = ReadUInt32BigEndian(key, keyOffset + 8);
				uint k3 = ReadUInt32BigEndian(key, keyOffset + 12);
				uint k4 = ReadUInt32BigEndian(key, keyOffset + 16);
				uint k5 = ReadUInt32BigEndian(key, keyOffset + 20);
				uint k6 = ReadUInt32BigEndian(key, keyOffset + 24);
				uint k7 = ReadUInt32BigEndian(key, keyOffset + 28);
				uint k8 = ReadUInt32BigEndian(key, keyOffset + 32);
				uint k9 = ReadUInt32BigEndian(key, keyOffset + 36);
				uint k10 = ReadUInt32BigEndian(key, keyOffset + 40);
				uint k11 = ReadUInt32BigEndian(key, keyOffset + 44);
				sum0 = sum0._xWH(ModularNumber._gAH(k0 + m0, k4 + m4));
				sum1 = sum1._xWH(ModularNumber._gAH(k4 + m0, k8 + m4));
				sum0 = sum0._xWH(ModularNumber._gAH(k1 + m1, k5 + m5));
				sum1 = sum1._xWH(ModularNumber._gAH(k5 + m1, k9 + m5));
				sum0 = sum0._xWH(ModularNumber._gAH(k2 + m2, k6 + m6));
				sum1 = sum1._xWH(ModularNumber._gAH(k6 + m2, k10 + m6));
				sum0 = sum0._xWH(ModularNumber._gAH(k3 + m3, k7 + m7));
				sum1 = sum1._xWH(ModularNumber._gAH(k7 + m3, k11 + m7));
				dataOffset += 32;
				keyOffset += 32;
			}
			sums[0] = sum0;
			sums[1] = sum1;
		}

		/// <summary>
		/// Like Nh64, with a third stream keyed eight words (32 bytes) in.
		/// </summary>
		private void Nh96(byte[] key, int keyOffset, byte[] data, int dataOffset, ModularNumber[] sums, int length) {
			ModularNumber sum0 = sums[0];
			ModularNumber sum1 = sums[1];
			ModularNumber sum2 = sums[2];
			for (int blocks = length/32; blocks > 0; blocks--) {
				uint m0 = ReadUInt32LittleEndian(data, dataOffset);
				uint m1 = ReadUInt32LittleEndian(data, dataOffset + 4);
				uint m2 = ReadUInt32LittleEndian(data, dataOffset + 8);
				uint m3 = ReadUInt32LittleEndian(data, dataOffset + 12);
				uint m4 = ReadUInt32LittleEndian(data, dataOffset + 16);
				uint m5 = ReadUInt32LittleEndian(data, dataOffset + 20);
				uint m6 = ReadUInt32LittleEndian(data, dataOffset + 24);
				uint m7 = ReadUInt32LittleEndian(data, dataOffset + 28);
				uint k0 = ReadUInt32BigEndian(key, keyOffset);
				uint k1 = ReadUInt32BigEndian(key, keyOffset + 4);
				uint k2 = ReadUInt32BigEndian(key, keyOffset + 8);
				uint k3 = ReadUInt32BigEndian(key, keyOffset + 12);
				uint k4 = ReadUInt32BigEndian(key, keyOffset + 16);
				uint k5 = ReadUInt32BigEndian(key, keyOffset + 20);
				uint k6 = ReadUInt32BigEndian(key, keyOffset + 24);
				uint k7 = ReadUInt32BigEndian(key, keyOffset + 28);
				uint k8 = ReadUInt32BigEndian(key, keyOffset + 32);
				uint k9 = ReadUInt32BigEndian(key, keyOffset + 36);
				uint k10 = ReadUInt32BigEndian(key, keyOffset + 40);
				uint k11 = ReadUInt32BigEndian(key, keyOffset + 44);
				uint k12 = ReadUInt32BigEndian(key, keyOffset + 48);
				uint k13 = ReadUInt32BigEndian(key, keyOffset + 52);
				uint k14 = ReadUInt32BigEndian(key, keyOffset + 56);
				uint k15 = ReadUInt32BigEndian(key, keyOffset + 60);
				sum0 = sum0._xWH(ModularNumber._gAH(k0 + m0, k4 + m4));
				sum1 = sum1._xWH(ModularNumber._gAH(k4 + m0, k8 + m4));
				sum2 = sum2._xWH(ModularNumber._gAH(k8 + m0, k12 + m4));
				sum0 = sum0._xWH(ModularNumber._gAH(k1 + m1, k5 + m5));
				sum1 = sum1._xWH(ModularNumber._gAH(k5 + m1, k9 + m5));
				sum2 = sum2._xWH(ModularNumber._gAH(k9 + m1, k13 + m5));
				sum0 = sum0._xWH(ModularNumber._gAH(k2 + m2, k6 + m6));
				sum1 = sum1._xWH(ModularNumber._gAH(k6 + m2, k10 + m6));
				sum2 = sum2._xWH(ModularNumber._gAH(k10 + m2, k14 + m6));
				sum0 = sum0._xWH(ModularNumber._gAH(k3 + m3, k7 + m7));
				sum1 = sum1._xWH(ModularNumber._gAH(k7 + m3, k11 + m7));
				sum2 = sum2._xWH(ModularNumber._gAH(k11 + m3, k15 + m7));
				dataOffset += 32;
				keyOffset += 32;
			}
			sums[0] = sum0;
			sums[1] = sum1;
			sums[2] = sum2;
		}

		/// <summary>
		/// Like Nh96, with a fourth stream keyed twelve words in. Each chunk reads key words up to
		/// offset 76.
		/// </summary>
		private void Nh128(byte[] key, int keyOffset, byte[] data, int dataOffset, ModularNumber[] sums, int length) {
			ModularNumber sum0 = sums[0];
			ModularNumber sum1 = sums[1];
			ModularNumber sum2 = sums[2];
			ModularNumber sum3 = sums[3];
			for (int blocks = length/32; blocks > 0; blocks--) {
				uint m0 = ReadUInt32LittleEndian(data, dataOffset);
				uint m1 = ReadUInt32LittleEndian(data, dataOffset + 4);
				uint m2 = ReadUInt32LittleEndian(data, dataOffset + 8);
				uint m3 = ReadUInt32LittleEndian(data, dataOffset + 12);
				uint m4 = ReadUInt32LittleEndian(data, dataOffset + 16);
				uint m5 = ReadUInt32LittleEndian(data, dataOffset + 20);
				uint m6 = ReadUInt32LittleEndian(data, dataOffset + 24);
				uint m7 = ReadUInt32LittleEndian(data, dataOffset + 28);
				uint k0 = ReadUInt32BigEndian(key, keyOffset);
				uint k1 = ReadUInt32BigEndian(key, keyOffset + 4);
				uint k2 = ReadUInt32BigEndian(key, keyOffset + 8);
				uint k3 = ReadUInt32BigEndian(key, keyOffset + 12);
				uint k4 = ReadUInt32BigEndian(key, keyOffset + 16);
				uint k5 = ReadUInt32BigEndian(key, keyOffset + 20);
				uint k6 = ReadUInt32BigEndian(key, keyOffset + 24);
				uint k7 = ReadUInt32BigEndian(key, keyOffset + 28);
				uint k8 = ReadUInt32BigEndian(key, keyOffset + 32);
				uint k9 = ReadUInt32BigEndian(key, keyOffset + 36);
				uint k10 = ReadUInt32BigEndian(key, keyOffset + 40);
				uint k11 = ReadUInt32BigEndian(key, keyOffset + 44);
				uint k12 = ReadUInt32BigEndian(key, keyOffset + 48);
				uint k13 = ReadUInt32BigEndian(key, keyOffset + 52);
				uint k14 = ReadUInt32BigEndian(key, keyOffset + 56);
				uint k15 = ReadUInt32BigEndian(key, keyOffset + 60);
				uint k16 = ReadUInt32BigEndian(key, keyOffset + 64);
				uint k17 = ReadUInt32BigEndian(key, keyOffset + 68);
				uint k18 = ReadUInt32BigEndian(key, keyOffset + 72);
				uint k19 = ReadUInt32BigEndian(key, keyOffset + 76);
				sum0 = sum0._xWH(ModularNumber._gAH(k0 + m0, k4 + m4));
				sum1 = sum1._xWH(ModularNumber._gAH(k4 + m0, k8 + m4));
				sum2 = sum2._xWH(ModularNumber._gAH(k8 + m0, k12 + m4));
				sum3 = sum3._xWH(ModularNumber._gAH(k12 + m0, k16 + m4));
				sum0 = sum0._xWH(ModularNumber._gAH(k1 + m1, k5 + m5));
				sum1 = sum1._xWH(ModularNumber._gAH(k5 + m1, k9 + m5));
				sum2 = sum2._xWH(ModularNumber._gAH(k9 + m1, k13 + m5));
				sum3 = sum3._xWH(ModularNumber._gAH(k13 + m1, k17 + m5));
				sum0 = sum0._xWH(ModularNumber._gAH(k2 + m2, k6 + m6));
				sum1 = sum1._xWH(ModularNumber._gAH(k6 + m2, k10 + m6));
				sum2 = sum2._xWH(ModularNumber._gAH(k10 + m2, k14 + m6));
				sum3 = sum3._xWH(ModularNumber._gAH(k14 + m2, k18 + m6));
				sum0 = sum0._xWH(ModularNumber._gAH(k3 + m3, k7 + m7));
				sum1 = sum1._xWH(ModularNumber._gAH(k7 + m3, k11 + m7));
				sum2 = sum2._xWH(ModularNumber._gAH(k11 + m3, k15 + m7));
				sum3 = sum3._xWH(ModularNumber._gAH(k15 + m3, k19 + m7));
				dataOffset += 32;
				keyOffset += 32;
			}
			sums[0] = sum0;
			sums[1] = sum1;
			sums[2] = sum2;
			sums[3] = sum3;
		}

		/// <summary>
		/// Reads four bytes as a big-endian value, most significant byte first.
		/// </summary>
		private static uint ReadUInt32BigEndian(byte[] buffer, int offset) {
			return ((uint)buffer[offset] << 24) & 0xff000000 |
				   ((uint)buffer[offset + 1] << 16) & 0xff0000 |
				   ((uint)buffer[offset + 2] << 8) & 0xff00 |
				   buffer[offset + 3] & 0xffu;
		}

		/// <summary>
		/// Reads four bytes as a little-endian value, least significant byte first.
		/// </summary>
		private static uint ReadUInt32LittleEndian(byte[] buffer, int offset) {
			return ((uint)buffer[offset + 3] << 24) & 0xff000000 |
				   ((uint)buffer[offset + 2] << 16) & 0xff0000 |
				   ((uint)buffer[offset + 1] << 8) & 0xff00 |
				   buffer[offset] & 0xffu;
		}

		#endregion

		#region "Key and nonce generation"

		/// <summary>
		/// Each input block carries index in byte 7 and a counter, starting at 1, in byte 15.
		/// Encrypted blocks are collected in order, and the last one is cut to the remaining
		/// length. Example: a length of 20 uses counters 1 and 2 and keeps 16 + 4 bytes. The
		/// counter is a single byte, which limits output to 255 distinct blocks; the largest
		/// request here is 67 blocks.
		/// </summary>
		private byte[] DeriveKey(int index, int length) {
			ByteBuffer2 output = new ByteBuffer2();
			int counter = 1;
			byte[] input = new byte[BlockBytes];
			byte[] block = new byte[BlockBytes];
			input[7] = (byte)index;
			input[15] = (byte)counter;
			while (length >= BlockBytes) {
				try {
					_keyEncryptor.TransformBlock(input, 0, BlockBytes, block, 0);
				} catch (Exception ex) {
					throw new CryptographicException(ex.Message);
				}
				output._fBg(block, 0, BlockBytes);
				input[15] = (byte)(++counter);
				length -= BlockBytes;
			}
			if (length > 0) {
				try {
					_keyEncryptor.TransformBlock(input, 0, BlockBytes, block, 0);
				} catch (Exception ex) {
					throw new CryptographicException(ex.Message);
				}
				output._fBg(block, 0, length);
			}
			return output._abG();
		}
		#endregion

		/// <summary>
		/// Equals 2^36 - 5, the modulus IpReduce reduces toward.
		/// </summary>
		public static ModularNumber ModulusP36 = new ModularNumber(0xFFFFFFFFBul);
		/// <summary>
		/// Equals 2^64 - 59.
		/// </summary>
		public static ModularNumber ModulusP64 = new ModularNumber(0xFFFFFFFFFFFFFFC5ul);
		/// <summary>
		/// Selects the low 36 bits.
		/// </summary>
		public static ModularNumber Mask36 = new ModularNumber(0xFFFFFFFFFul);
		public static ModularNumber Mask57 = new ModularNumber(0x01FFFFFF01FFFFFFul);
	}
}
