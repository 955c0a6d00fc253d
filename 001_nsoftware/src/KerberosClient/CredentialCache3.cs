/*
 * Applies GSS-API per-message protection with a Kerberos key. Wrap and Unwrap build and check
 * sealed tokens in one call, while GetMic, VerifyMic, WrapBlock and UnwrapBlock do the same over
 * data that arrives in chunks. The chunked methods keep their per-stream state in sealState,
 * verifyState, wrapState and unwrapState until the chunk marked last. Every token method uses the
 * acceptor subkey in replyBuffer when it holds bytes, otherwise armorSubkey, and after each
 * finished token advances armorNonce (initiator) or replyFlags (acceptor) as the sequence number.
 * ProcessCipherState, EncryptBlocks and DecryptBlocks do the HMAC and AES-CTS work for HMAC-based
 * encryption types only. GetOption gets or sets named options, including test hooks that call the
 * token methods, and SendToKdcs with its helpers sends a request to one or several KDCs, reusing
 * connections cached in connectionsByAddress.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace KerberosClient {
	internal partial class CredentialCache3 : CredentialCacheBase {
		/// <summary>
		/// Builds a sealed Wrap token in one pass: a 16-byte clear header (token id 05 04, flags,
		/// 0xFF filler, zero EC and RRC fields, 8-byte sequence number), then the encryption of
		/// data with a copy of that header appended. Unwrap and UnwrapBlock expect exactly this
		/// layout, so the field order must stay in step with them.
		/// </summary>
		public byte[] Wrap(byte[] data) {
			byte flags;
			var header = default(PacketBuffer);
			var sealedData = default(ParseLogger);
			var plainData = default(ParseLogger);
			// Bit 2 marks the token as sealed. Bit 1 is added when this side is the acceptor, and
			// bit 4 when the acceptor subkey in replyBuffer is in use, so the receiver picks the
			// same key usage and key.
			flags = 2;
			if (!isInitiator) {
				flags |= 1;
			}
			if (replyBuffer._mkB() > 0) {
				flags |= 4;
			}
			header = new PacketBuffer();
			header.WriteBytes(new byte[] { 5, 4 });
			header.WriteSingleByte(flags);
			header.WriteByte(255);
			header.WriteUInt16(0);
			header.WriteUInt16(0);
			// Sequence number: the initiator writes armorNonce and the acceptor replyFlags. Each
			// is incremented only after encryption succeeds, so a throw from _lZi leaves it
			// unchanged.
			header.WriteInt64(isInitiator ? armorNonce : replyFlags);
			sealedData = new ParseLogger();
			plainData = new ParseLogger();
			// The header is placed after the data inside the encrypted part, and Unwrap compares
			// this trailing copy with the clear header.
			plainData._bxh(data);
			plainData._bxh(header.ToArray());
			// Key usage 24 is used for initiator-sealed tokens and 22 for acceptor-sealed ones.
			_lZi(encryptionType, plainData, replyBuffer._mkB() > 0 ? replyBuffer : armorSubkey, isInitiator ? 24 : 22, sealedData);
			if (isInitiator) {
				armorNonce++;
			}
			else {
				replyFlags++;
			}
			var token = new ParseLogger();
			token._bxh(header.ToArray());
			token._bxh(sealedData._ZIG());
			return token._ZIG();
		}
		/// <summary>
		/// Validates the 16-byte clear header field by field, decrypts the rest, and returns the
		/// plaintext without its trailing 16 bytes once those bytes match the clear header. Any
		/// mismatch throws with GssErrorCode.
		/// </summary>
		public byte[] Unwrap(byte[] token) {
			if (token.Length < 16) {
				throw new MailException(GssErrorCode, "Invalid Wrap token: too short");
			}
			var header = TextUtil._xV(token, 0, 16);
			if (header[0] != 5 || header[1] != 4) {
				throw new MailException(GssErrorCode, "Invalid Wrap token id");
			}
			if ((header[2] & 2) == 0) {
				throw new MailException(GssErrorCode, "Invalid Wrap token: not sealed");
			}
			if ((header[3] & 255) != 255) {
				throw new MailException(GssErrorCode, "Invalid Wrap token Filler");
			}
			// Nonzero extra-count or rotation fields are rejected, so only tokens laid out the way
			// Wrap writes them are accepted.
			if (header[4] != 0 || header[5] != 0) {
				throw new MailException(GssErrorCode, "Wrap token with non-zero EC field is not supported");
			}
			if (header[6] != 0 || header[7] != 0) {
				throw new MailException(GssErrorCode, "Wrap token with non-zero RCC field is not supported");
			}
			// Bit 1 clear means the initiator sent the token, which selects key usage 24 rather
			// than 22 for decryption.
			var sentByInitiator = (header[2] & 1) == 0;
			var sealedData = new ParseLogger();
			var plainData = new ParseLogger();
			sealedData._bxh(TextUtil._xV(token, 16, token.Length - 16));
			_SeD(encryptionType, sealedData, replyBuffer._mkB() > 0 ? replyBuffer : armorSubkey, sentByInitiator ? 24 : 22, plainData);
			// With 20 bytes of original data the plaintext is 36 bytes: bytes 20 to 35 must equal
			// the header, and bytes 0 to 19 are returned.
			if (!TextUtil._qsF(TextUtil._xV(plainData._ZIG(), plainData._mkB() - 16, 16), header)) {
				throw new MailException(GssErrorCode, "Wrap token contains inconsistent header content");
			}
			return TextUtil._xV(plainData._ZIG(), 0, plainData._mkB() - 16);
		}
		/// <summary>
		/// Computes a MIC over data that may arrive in several calls. Each call that is not last
		/// feeds its chunk to the HMAC and returns null. The last call appends a 16-byte MIC header
		/// to the input, finishes the truncated HMAC, and returns the header followed by the
		/// checksum.
		/// </summary>
		public byte[] GetMic(byte[] data, bool isLast) {
			try {
				var input = default(ParseLogger);
				input = new ParseLogger();
				input._Pw(data);
				// sealState is created on the first call with key usage 25 (initiator) or 23
				// (acceptor). It lives until the last chunk or any exception, so each new stream
				// starts with a fresh key derivation.
				if (sealState == null) {
					sealState = new TreeNode(encryptionType, isInitiator ? 25 : 23, replyBuffer._mkB() > 0 ? replyBuffer : armorSubkey);
				}
				if (isLast) {
					// The sealed bit 2 is never set here. MIC flags carry only the acceptor bit 1
					// and the subkey bit 4, and VerifyMic rejects tokens that have bit 2 set.
					byte flags = 0;
					if (!isInitiator) {
						flags |= 1;
					}
					if (replyBuffer._mkB() > 0) {
						flags |= 4;
					}
					var header = default(PacketBuffer);
					header = new PacketBuffer();
					header.WriteBytes(new byte[] { 4, 4 });
					header.WriteSingleByte(flags);
					// Five 0xFF filler bytes bring the header to 16 bytes once the 8-byte sequence
					// number follows.
					header.WriteBytes(new byte[] { 255, 255, 255, 255, 255 });
					header.WriteInt64(isInitiator ? armorNonce : replyFlags);
					// The header is hashed after all message bytes, so the checksum covers it as
					// well.
					input._bxh(header.ToArray());
					var checksum = default(ParseLogger);
					checksum = new ParseLogger();
					ProcessCipherState(sealState, input, true, checksum);
					// The returned token is the header followed by the checksum, for example 16 +
					// 12 bytes when GetChecksumLength gives 12.
					header.WriteBytes(checksum._ZIG());
					if (isInitiator) {
						armorNonce++;
					}
					else {
						replyFlags++;
					}
					sealState = null;
					return header.ToArray();
				}
				ProcessCipherState(sealState, input, false, null);
				return null;
			}
			catch (Exception ex) {
				sealState = null;
				throw ex;
			}
		}
		/// <summary>
		/// Verifies a MIC over chunked data. The token is read only on the first call, while
		/// verifyState is null. Its header is checked there and the whole token kept in
		/// verifyState.Names, so the token argument of later calls is ignored and the stored copy
		/// is used on the last call.
		/// </summary>
		public void VerifyMic(byte[] token, byte[] data, bool isLast) {
			try {
				var input = default(ParseLogger);
				input = new ParseLogger();
				input._bxh(data);
				if (verifyState == null) {
					if (token == null || token.Length < 16) {
						throw new MailException(GssErrorCode, "Invalid MIC token: too short");
					}
					if (token[0] != 4 || token[1] != 4) {
						throw new MailException(GssErrorCode, "Invalid MIC token id");
					}
					// A MIC token must not carry the sealed bit 2.
					if ((token[2] & 2) == 2) {
						throw new MailException(GssErrorCode, "Invalid MIC token");
					}
					if (!TextUtil._qsF(TextUtil._xV(token, 3, 5), new byte[] { 255, 255, 255, 255, 255 })) {
						throw new MailException(GssErrorCode, "Invalid MIC token filler");
					}
					// The key usage follows the sender: 25 when bit 1 is clear (initiator), 23
					// otherwise.
					var sentByInitiator = (token[2] & 1) == 0;
					verifyState = new TreeNode(encryptionType, sentByInitiator ? 25 : 23, replyBuffer._mkB() > 0 ? replyBuffer : armorSubkey);
					verifyState.Names._Pw(token);
				}
				if (isLast) {
					token = verifyState.Names._ZIG();
					// The first 16 bytes of the stored token are hashed after the message,
					// matching GetMic. The bytes after them are the checksum the result must
					// equal.
					input._bxh(TextUtil._xV(token, 0, 16));
					var expected = TextUtil._xV(token, 16, token.Length - 16);
					var checksum = new ParseLogger();
					ProcessCipherState(verifyState, input, true, checksum);
					// The state is dropped before the comparison, so a failed check still leaves
					// no stream open.
					verifyState = null;
					if (!TextUtil._qsF(checksum._ZIG(), expected)) {
						throw new MailException(GssErrorCode, "Invalid checksum in the MIC Token");
					}
				}
				else {
					ProcessCipherState(verifyState, input, false, null);
				}
			}
			catch (Exception ex) {
				verifyState = null;
				throw ex;
			}
		}
		/// <summary>
		/// Streaming form of Wrap. The first call creates wrapState with key usage 24 or 22, stores
		/// the 16-byte header in wrapState.Names, and starts the output with it. Each call then
		/// returns the blocks EncryptBlocks releases, and the last call appends the stored header
		/// to the plaintext. Joined together, the outputs of all calls have the same layout as a
		/// Wrap token.
		/// </summary>
		public byte[] WrapBlock(byte[] data, bool isLast) {
			try {
				var output = default(ParseLogger);
				var encrypted = default(ParseLogger);
				var input = default(ParseLogger);
				output = new ParseLogger();
				encrypted = new ParseLogger();
				input = new ParseLogger();
				input._bxh(data);
				if (wrapState == null) {
					byte flags = 2;
					if (!isInitiator) {
						flags |= 1;
					}
					if (replyBuffer._mkB() > 0) {
						flags |= 4;
					}
					wrapState = new ExtendedNode(encryptionType, isInitiator ? 24 : 22, replyBuffer._mkB() > 0 ? replyBuffer : armorSubkey);
					var header = default(PacketBuffer);
					header = new PacketBuffer();
					header.WriteBytes(new byte[] { 5, 4 });
					header.WriteSingleByte(flags);
					header.WriteByte(255);
					header.WriteUInt16(0);
					header.WriteUInt16(0);
					header.WriteInt64(isInitiator ? armorNonce : replyFlags);
					wrapState.Names._Pw(header.ToArray());
					// The header is emitted only once, ahead of the first ciphertext.
					output._QPh(wrapState.Names._M4C());
				}
				if (isLast) {
					// The header copy is appended to the final plaintext because the unwrap side
					// expects it as the last 16 decrypted bytes.
					input._bxh(wrapState.Names._ZIG());
					EncryptBlocks(wrapState, input, true, encrypted);
					output._bxh(encrypted._ZIG());
					if (isInitiator) {
						armorNonce++;
					}
					else {
						replyFlags++;
					}
					wrapState = null;
				}
				else {
					EncryptBlocks(wrapState, input, false, encrypted);
					output._bxh(encrypted._ZIG());
				}
				return output._ZIG();
			}
			catch (Exception ex) {
				// The state is cleared on failure as well as after the last chunk, so a broken
				// stream cannot leak into the next token.
				wrapState = null;
				throw ex;
			}
			finally {
				if (isLast) {
					wrapState = null;
				}
			}
		}
		/// <summary>
		/// Streaming form of Unwrap, driven by unwrapState.Weight. Weight 0 means the 16-byte clear
		/// header is still being collected, possibly across calls. Weight 1 means the header is
		/// valid but no block has been decrypted yet, and Weight 2 means later data is being
		/// decrypted. The method returns decrypted bytes as soon as they can be released, or null.
		/// </summary>
		public byte[] UnwrapBlock(byte[] data, bool isLast) {
			try {
				if (unwrapState == null) {
					// The key usage (Depth) starts at -1 and is set only after the header shows
					// who sent the token.
					unwrapState = new ExtendedNode(encryptionType, -1, replyBuffer._mkB() > 0 ? replyBuffer : armorSubkey);
				}
				switch (unwrapState.Weight) {
				case 0:
					// Takes only what is needed to complete the header. For example, with 10
					// header bytes already stored, a 40-byte chunk gives headerLength 6 and leaves
					// 34 bytes of ciphertext.
					var headerLength = 16 - unwrapState.Names._mkB();
					if (headerLength > data.Length) {
						headerLength = data.Length;
					}
					unwrapState.Names._NFF(data, 0, headerLength);
					if (unwrapState.Names._mkB() < 16) {
						// The header is still incomplete: wait for more data, or fail if this was
						// the last chunk.
						if (isLast) {
							throw new MailException(202, "Invalid Wrap token: too short");
						}
						return null;
					}
					var header = unwrapState.Names._ZIG();
					if (header[0] != 5 || header[1] != 4) {
						throw new MailException(GssErrorCode, "Invalid Wrap token id");
					}
					if ((header[2] & 2) == 0) {
						throw new MailException(GssErrorCode, "Invalid Wrap token: not sealed");
					}
					if ((header[3] & 255) != 255) {
						throw new MailException(GssErrorCode, "Invalid Wrap token Filler");
					}
					if (header[4] != 0 || header[5] != 0) {
						throw new MailException(GssErrorCode, "Wrap token with non-zero EC field is not supported");
					}
					if (header[6] != 0 || header[7] != 0) {
						throw new MailException(GssErrorCode, "Wrap token with non-zero RCC field is not supported");
					}
					var sentByInitiator = (header[2] & 1) == 0;
					unwrapState.Depth = sentByInitiator ? 24 : 22;
					unwrapState.Weight = 1;
					// The header bytes are removed from this chunk so that only ciphertext reaches
					// Inputs.
					data = TextUtil._xV(data, headerLength, data.Length - headerLength);
					if (data.Length == 0) {
						return null;
					}
					break;
				case 1:
				case 2:
					break;
				// Any other Weight value returns null without reading the data.
				default:
					return null;
				}

				unwrapState.Inputs._bxh(data);
				if (unwrapState.Weight == 1) {
					// Before the first decrypt, Inputs must hold one full block plus the checksum
					// plus a held-back block. With a 12-byte checksum that is 44 bytes, and
					// DecryptBlocks then decrypts 44 − 12 − 16 = 16 bytes.
					if (unwrapState.Inputs._mkB() < 16 + GetChecksumLength(unwrapState.Index) + 16) {
						if (isLast) {
							throw new MailException(202, "Invalid Wrap token: too short");
						}
						return null;
					}
				}
				else {
					// Later chunks that are not last wait until at least checksum + 16 bytes are
					// buffered, because DecryptBlocks always holds that tail back.
					if (!isLast && unwrapState.Inputs._mkB() < GetChecksumLength(unwrapState.Index) + 16) {
						return null;
					}
				}
				DecryptBlocks(unwrapState, isLast);
				if (isLast) {
					// On the last call, the final 16 plaintext bytes must equal the clear header
					// saved in Names. They are then cut off so that only the message is returned.
					if (!TextUtil._qsF(unwrapState.Outputs._i1C(unwrapState.Outputs._mkB() - 16), unwrapState.Names._ZIG())) {
						throw new MailException(GssErrorCode, "Wrap token contains inconsistent header content");
					}
					unwrapState.Outputs._k1c(0, unwrapState.Outputs._mkB() - 16);
				}
				if (unwrapState.Outputs._mkB() > 0) {
					var result = unwrapState.Outputs._ZIG();
					// Outputs is emptied after being read, so each decrypted byte is handed out
					// exactly once.
					unwrapState.Outputs._vQh();
					return result;
				}
				return null;
			}
			catch (Exception) {
				unwrapState = null;
				throw;
			}
			finally {
				if (isLast) {
					unwrapState = null;
				}
			}
		}
		/// <summary>
		/// Runs one step of the keyed checksum used by the MIC methods. On first use it derives the
		/// checksum key from the etype (Index), key usage (Depth) and base key (Path) and opens an
		/// HMAC in state.Parent. Every call feeds input, and the final call writes the digest to
		/// checksum truncated to GetChecksumLength. Etypes that are not HMAC-based throw "Not
		/// supported", and any failure is rethrown wrapped in a new exception.
		/// </summary>
		private void ProcessCipherState(TreeNode state, ParseLogger input, bool isFinal, ParseLogger checksum) {
			// The checksum buffer is emptied first, so callers read only this call's result.
			if (checksum != null) {
				checksum._vQh();
			}
			try {
				if (IsHmacEtype(state.Index)) {
					if (state.Parent == null) {
						var key = default(ParseLogger);
						key = new ParseLogger();
						DeriveChecksumKey(state.Index, state.Depth, state.Path, key);
						state.Parent = new CertificateSigner();
						state.Parent._mwC(GetHmacName(state.Index), key._ZIG());
					}
					state.Parent._foB(input._ZIG(), isFinal);
					if (isFinal) {
						checksum._Pw(state.Parent._8gf());
						checksum._tBI(GetChecksumLength(state.Index));
					}
				}
				else {
					throw new MailException(_PDI, "Not supported");
				}
			}
			catch (Exception ex) {
				throw new MailException(ex);
			}
		}
		/// <summary>
		/// Encrypts for WrapBlock with AES in CTS mode and a zero IV. The HMAC covers the
		/// ciphertext for etypes 19 and 20, and the plaintext for the other types. Bytes that do
		/// not fill a 16-byte block wait in state.Inputs for the next call. The final call encrypts
		/// everything left and appends the HMAC truncated to GetChecksumLength.
		/// </summary>
		private void EncryptBlocks(ExtendedNode state, ParseLogger input, bool isFinal, ParseLogger output) {
			var pending = default(ParseLogger);
			pending = new ParseLogger();
			try {
				if (IsHmacEtype(state.Index)) {
					var macCiphertext = state.Index == 19 || state.Index == 20;
					if (state.Next == null) {
						var encryptionKey = default(ParseLogger);
						var integrityKey = default(ParseLogger);
						encryptionKey = new ParseLogger();
						integrityKey = new ParseLogger();
						DeriveKeys(state.Index, state.Depth, state.Path, encryptionKey, integrityKey);
						state.Next = new CertificateSigner();
						state.Next._LmE("AES", encryptionKey._ZIG(), new byte[16], false, System.Security.Cryptography.CipherMode.CTS, System.Security.Cryptography.PaddingMode.None);
						state.Parent = new CertificateSigner();
						state.Parent._mwC(GetHmacName(state.Index), integrityKey._ZIG());
						// For the ciphertext-MAC etypes the 16 zero IV bytes are hashed first, so
						// the MAC covers the IV plus the ciphertext.
						if (macCiphertext) {
							state.Parent._foB(new byte[16], false);
						}
						// A 16-byte block from _1Ec is placed in front of the first plaintext.
						// DecryptBlocks drops a 16-byte block at the same position.
						pending._bxh(CertificateSigner._1Ec(16));
					}
					else if (state.Inputs._mkB() > 0) {
						pending._bxh(state.Inputs._ZIG());
						state.Inputs._vQh();
					}
					pending._eMd(input._ZIG(), input._mkB());
					int length = pending._mkB();
					// When not final and fewer than 16 bytes are pending, all of them are held
					// back. Otherwise the tail past the last whole block is kept: 16 + 40 = 56
					// pending bytes keep 8 and encrypt 48.
					if (!isFinal) {
						if (length < 16) {
							state.Inputs._Pw(pending._ZIG());
							return;
						}
						var remainder = length % 16;
						if (remainder > 0) {
							state.Inputs._Pw(pending._i1C(length - remainder));
							length -= remainder;
						}
					}
					output._Pw(state.Next._17f(pending._ZIG(), 0, length, isFinal));
					if (macCiphertext) {
						state.Parent._0Hb(output._ZIG(), 0, output._mkB(), isFinal);
					}
					else {
						state.Parent._0Hb(pending._ZIG(), 0, length, isFinal);
					}
					if (isFinal) {
						output._NFF(state.Parent._8gf(), 0, GetChecksumLength(state.Index));
					}
				}
				else {
					throw new MailException(_PDI, "Not supported");
				}
			}
			catch (Exception ex) {
				throw new MailException(ex);
			}
		}
		/// <summary>
		/// Decrypts state.Inputs for UnwrapBlock, using the same key setup as EncryptBlocks but in
		/// decrypt mode. The trailing checksum bytes are never decrypted. Plaintext is appended to
		/// state.Outputs, and on the final call the bytes left in Inputs must equal the truncated
		/// HMAC.
		/// </summary>
		private void DecryptBlocks(ExtendedNode state, bool isFinal) {
			try {
				if (IsHmacEtype(state.Index)) {
					var macCiphertext = state.Index == 19 || state.Index == 20;
					if (state.Next == null) {
						var encryptionKey = default(ParseLogger);
						var integrityKey = default(ParseLogger);
						encryptionKey = new ParseLogger();
						integrityKey = new ParseLogger();
						DeriveKeys(state.Index, state.Depth, state.Path, encryptionKey, integrityKey);
						state.Next = new CertificateSigner();
						state.Next._LmE("AES", encryptionKey._ZIG(), new byte[16], true, System.Security.Cryptography.CipherMode.CTS, System.Security.Cryptography.PaddingMode.None);
						state.Parent = new CertificateSigner();
						state.Parent._mwC(GetHmacName(state.Index), integrityKey._ZIG());
						if (macCiphertext) {
							state.Parent._foB(new byte[16], false);
						}
					}
					var checksumLength = GetChecksumLength(state.Index);
					// On the final call everything except the checksum is decrypted, so CTS can
					// handle a last block shorter than 16 bytes.
					int length = state.Inputs._mkB() - checksumLength;
					if (!isFinal) {
						// When not final, a further 16 bytes are held back and the length is cut
						// to whole blocks. With a 12-byte checksum and 70 buffered bytes, 70 − 12
						// − 16 = 42, rounded down to 32 bytes decrypted and 38 kept.
						length = state.Inputs._mkB() - checksumLength - 16;
						var remainder = length % 16;
						if (remainder > 0) {
							length -= remainder;
						}
					}
					if (length == 0) {
						return;
					}
					var decrypted = state.Next._cRg(state.Inputs._ZIG(), 0, length, isFinal);
					if (macCiphertext) {
						state.Parent._0Hb(state.Inputs._ZIG(), 0, length, isFinal);
					}
					// The consumed ciphertext leaves Inputs. After the final call only the
					// received checksum remains there for the comparison below.
					state.Inputs._wec(length);
					if (decrypted.Length == 0) {
						return;
					}
					state.Outputs._bxh(decrypted);
					if (!macCiphertext) {
						state.Parent._foB(decrypted, isFinal);
					}
					// The first decrypted block is the 16-byte prefix EncryptBlocks adds. It is
					// removed once, and Weight moves to 2.
					if (state.Weight == 1) {
						state.Outputs._wec(16);
						state.Weight = 2;
					}
					if (isFinal && !ByteBuffer.RangeEquals(state.Inputs._ZIG(), 0, state.Parent._8gf(), 0, checksumLength)) {
						throw new MailException(GssErrorCode, "Integrity check error.");
					}
				}
				else {
					throw new MailException(_PDI, "Not supported");
				}
			}
			catch (Exception ex) {
				throw new MailException(ex);
			}
		}
		/// <summary>
		/// Gets or sets a named option. A bare setting returns the current value as text, and one
		/// with a value stores it and returns "". The Test entries overwrite encryptionType, keys
		/// and sequence numbers from text split on _lAD, then call the token methods directly.
		/// Names not matched here go to the base class.
		/// </summary>
		protected internal override string GetOption(SettingEntry setting) {
			if (setting.NameMatches("LogKerberosPackets")) {
				if (setting.IsBare()) {
					if (!logKerberosPackets) {
						return "False";
					}
					return "True";
				}
				else {
					logKerberosPackets = setting.GetBool();
				}
			}
			else if (setting.NameMatches("LogKerberosKeys")) {
				if (setting.IsBare()) {
					if (!logKerberosKeys) {
						return "False";
					}
					return "True";
				}
				else {
					logKerberosKeys = setting.GetBool();
				}
			}
			else if (setting.NameMatches("EncryptionTypes") || setting.NameMatches("KerberosEncryptionTypes")) {
				if (setting.IsBare()) {
					return GetEtypeListText();
				}
				else {
					SetEncryptionTypes(setting.GetValueText());
				}
			}
			else if (setting.NameMatches("UsePlatformKerberosAPI")) {
				if (setting.IsBare()) {
					if (!usePlatformKerberosApi) {
						return "False";
					}
					return "True";
				}
				else {
					usePlatformKerberosApi = setting.GetBool();
				}
			}
			else if (setting.NameMatches("LocalHost")) {
				if (setting.IsBare()) {
					return _Wsd();
				}
				else {
					_Bpf(setting.GetValueText());
				}
			}
			else if (setting.NameMatches("LocalPort")) {
				if (setting.IsBare()) {
					return _NS().ToString() ?? "";
				}
				else {
					_nnd(setting.GetInt());
				}
			}
			else if (setting.NameMatches("LogLevel")) {
				if (setting.IsBare()) {
					return _IcI().ToString() ?? "";
				}
				else {
					_L4f(setting.GetInt());
				}
			}
			else if (setting.NameMatches("KDCOptions")) {
				if (setting.IsBare()) {
					return kdcOptionFlags.ToString() ?? "";
				}
				else {
					kdcOptionFlags = setting.GetInt();
				}
			}
			else if (setting.NameMatches("EncodeAuthToken")) {
				if (setting.IsBare()) {
					return _wac().ToString() ?? "";
				}
				else {
					_qkE(setting.GetBool());
				}
			}
			else if (setting.NameMatches("GSSChecksum")) {
				if (setting.IsBare()) {
					return gssChecksum._M4C();
				}
				else {
					gssChecksum._Fwd(setting.GetValue());
				}
			}
			else if (setting.NameMatches("GSSCalcChecksum") && !setting.IsBare()) {
				return ComputeAuthenticatorChecksum(setting.GetValue());
			}
			else if (setting.NameMatches("KerberosKeytabFile") || setting.NameMatches("KeytabFile")) {
				if (setting.IsBare()) {
					return _Ahi();
				}
				else {
					_loH(setting.GetValue());
					Log(3, "GSSCheckSum Hex String: " + gssChecksum._M4C(), "Info");
				}
			}
			else if (setting.NameMatches("ParseAPRep") && !setting.IsBare()) {
				HandleFastResponse(TextUtil._ZUE(setting.GetValueText()));
			}
			else if (setting.NameMatches("DecryptIssuedKey") && !setting.IsBare()) {
				return _SDF(setting.GetValueText());
			}
			else if (setting.NameMatches("Base64SubKey") && setting.IsBare()) {
				// Reports the same key the token methods use: replyBuffer when it holds bytes,
				// otherwise armorSubkey.
				return TextUtil._xjd(replyBuffer._mkB() > 0 ? replyBuffer._ZIG() : armorSubkey._ZIG());
			}
			else if (setting.NameMatches("ApReqSequenceNumber") && setting.IsBare()) {
				return TextUtil._vcc(apReqAuthenticator._ZIG(), 0, apReqAuthenticator._mkB(), true).ToString() ?? "";
			}
			else if (setting.NameMatches("TGSRepTicketEType") && setting.IsBare()) {
				return _xdB().ToString() ?? "";
			}
			else if (setting.NameMatches("ApEType") && setting.IsBare()) {
				// An apEType of 0 counts as unset, so encryptionType is reported in its place.
				return (apEType == 0 ? encryptionType : apEType).ToString() ?? "";
			}
			else if (setting.NameMatches("CredentialsCacheFile")) {
				if (setting.IsBare()) {
					return cacheName._M4C();
				}
				else {
					cacheName._Fwd(setting.GetValueText());
				}
			}
			else if (setting.NameMatches("UseTCP")) {
				if (setting.IsBare()) {
					return _iR().ToString() ?? "";
				}
				else {
					_MRE(setting.GetBool());
				}
			}
			else if (setting.NameMatches("TGSKDCHost")) {
				if (setting.IsBare()) {
					return fallbackRealm._M4C();
				}
				else {
					fallbackRealm._Fwd(setting.GetValueText());
				}
			}
			else if (setting.NameMatches("TGSKDCPort")) {
				if (setting.IsBare()) {
					return fallbackKdcPort.ToString() ?? "";
				}
				else {
					fallbackKdcPort = setting.GetInt();
				}
			}
			else if (setting.NameMatches("TGSRealm")) {
				if (setting.IsBare()) {
					return defaultRealm._M4C();
				}
				else {
					defaultRealm._Fwd(setting.GetValueText());
				}
			}
			else if (setting.NameMatches("IntermediateTGSCount")) {
				if (setting.IsBare()) {
					return intermediateTgsHosts._ogA().ToString() ?? "";
				}
				else {
					// Setting the count resizes the host, realm and port lists together and resets
					// every port to "88". Ports set before the count is changed are therefore
					// lost.
					intermediateTgsHosts._ZF(setting.GetInt());
					intermediateTgsRealms._ZF(setting.GetInt());
					intermediateTgsPorts._ZF(setting.GetInt());
					for (var index = 0; index <= intermediateTgsPorts._ogA() - 1; index += 1) {
						intermediateTgsPorts._V2F(index, "88");
					}
				}
			}
			else if (setting.NameMatches("IntermediateTGSKDCHosts")) {
				if (setting.IsBare()) {
					return intermediateTgsHosts._f8g(setting.GetIndex());
				}
				else {
					intermediateTgsHosts._V2F(setting.GetIndex(), setting.GetValueText());
				}
			}
			else if (setting.NameMatches("IntermediateTGSKDCPorts")) {
				if (setting.IsBare()) {
					return intermediateTgsPorts._f8g(setting.GetIndex());
				}
				else {
					intermediateTgsPorts._V2F(setting.GetIndex(), setting.GetValueText());
				}
			}
			else if (setting.NameMatches("IntermediateTGSRealms")) {
				if (setting.IsBare()) {
					return intermediateTgsRealms._f8g(setting.GetIndex());
				}
				else {
					intermediateTgsRealms._V2F(setting.GetIndex(), setting.GetValueText());
				}
			}
			else if (setting.NameMatches("RefreshToken")) {
				// The AP-REQ GSS token is rebuilt whether or not a value is supplied.
				BuildApReqGssToken();
			}
			else if (setting.NameMatches("MaxAuthRetryCount")) {
				if (setting.IsBare()) {
					return _yDd().ToString() ?? "";
				}
				else {
					_USG(setting.GetInt());
				}
			}
			else if (setting.NameMatches("IncludePAC")) {
				if (setting.IsBare()) {
					if (!includePac) {
						return "False";
					}
					return "True";
				}
				else {
					includePac = setting.GetBool();
				}
			}
			else if (setting.NameMatches("Krb5Config")) {
				if (setting.IsBare()) {
					return config.FilePath;
				}
				else {
					config.Load(setting.GetValueText());
				}
			}
			else if (setting.NameMatches("TestGSSParseAPRep")) {
				var parts = TextUtil._bLf(setting.GetValueText(), _lAD);
				encryptionType = (int) TextUtil._04D(parts[0]);
				sessionKey._Pw(TextUtil._A3h(parts[1]));
				var apRep = TextUtil._A3h(parts[2]);
				_qjB(apRep);
				return apEType.ToString() + _lAD + TextUtil._PJC(replyBuffer._ZIG()) + _lAD + replyFlags.ToString();
			}
			else if (setting.NameMatches("TestGSSParseAPReq")) {
				apReqParsed = false;
				var apReq = TextUtil._A3h(setting.GetValueText());
				return TextUtil._PJC(_zpB(apReq));
			}
			else if (setting.NameMatches("TestGSSGetMic")) {
				var parts = TextUtil._bLf(setting.GetValueText(), _lAD);
				encryptionType = (int) TextUtil._04D(parts[0]);
				replyBuffer._Pw(TextUtil._A3h(parts[1]));
				armorNonce = (int) TextUtil._04D(parts[2]);
				var message = TextUtil._A3h(parts[3]);
				// The MIC and Wrap test hooks force the initiator role, so the armorNonce parsed
				// just above is the sequence number written into the token.
				isInitiator = true;
				return TextUtil._PJC(_H6C(message));
			}
			else if (setting.NameMatches("TestGSSGetMicBlock")) {
				var parts = TextUtil._bLf(setting.GetValueText(), _lAD);
				encryptionType = (int) TextUtil._04D(parts[0]);
				replyBuffer._Pw(TextUtil._A3h(parts[1]));
				armorNonce = (int) TextUtil._04D(parts[2]);
				var message = TextUtil._A3h(parts[3]);
				var isLast = bool.Parse(parts[4]);
				isInitiator = true;
				var mic = GetMic(message, isLast);
				if (mic != null) {
					return TextUtil._PJC(mic);
				}
				return "";
			}
			else if (setting.NameMatches("TestGSSVerifyMic")) {
				var parts = TextUtil._bLf(setting.GetValueText(), _lAD);
				encryptionType = (int) TextUtil._04D(parts[0]);
				replyBuffer._Pw(TextUtil._A3h(parts[1]));
				var message = TextUtil._A3h(parts[2]);
				var mic = TextUtil._A3h(parts[3]);
				_MwE(mic, message);
				return "";
			}
			else if (setting.NameMatches("TestGSSVerifyMicBlock")) {
				var parts = TextUtil._bLf(setting.GetValueText(), _lAD);
				encryptionType = (int) TextUtil._04D(parts[0]);
				replyBuffer._Pw(TextUtil._A3h(parts[1]));
				var message = TextUtil._A3h(parts[2]);
				var mic = TextUtil._A3h(parts[3]);
				var isLast = bool.Parse(parts[4]);
				VerifyMic(mic, message, isLast);
				return "";
			}
			else if (setting.NameMatches("TestGSSUNWrap")) {
				var parts = TextUtil._bLf(setting.GetValueText(), _lAD);
				encryptionType = (int) TextUtil._04D(parts[0]);
				replyBuffer._Pw(TextUtil._A3h(parts[1]));
				var token = TextUtil._A3h(parts[2]);
				return TextUtil._PJC(Unwrap(token));
			}
			else if (setting.NameMatches("TestGSSUNWrapBlock")) {
				var parts = TextUtil._bLf(setting.GetValueText(), _lAD);
				encryptionType = (int) TextUtil._04D(parts[0]);
				replyBuffer._Pw(TextUtil._A3h(parts[1]));
				var token = TextUtil._A3h(parts[2]);
				var isLast = bool.Parse(parts[3]);
				var result = UnwrapBlock(token, isLast);
				if (result != null) {
					return TextUtil._PJC(result);
				}
				return "";
			}
			else if (setting.NameMatches("TestGSSWrap")) {
				var parts = TextUtil._bLf(setting.GetValueText(), _lAD);
				encryptionType = (int) TextUtil._04D(parts[0]);
				replyBuffer._Pw(TextUtil._A3h(parts[1]));
				armorNonce = (int) TextUtil._04D(parts[2]);
				var message = TextUtil._A3h(parts[3]);
				return TextUtil._PJC(Wrap(message));
			}
			else if (setting.NameMatches("TestGSSWrapBlock")) {
				var parts = TextUtil._bLf(setting.GetValueText(), _lAD);
				encryptionType = (int) TextUtil._04D(parts[0]);
				replyBuffer._Pw(TextUtil._A3h(parts[1]));
				armorNonce = (int) TextUtil._04D(parts[2]);
				var message = TextUtil._A3h(parts[3]);
				var isLast = bool.Parse(parts[4]);
				return TextUtil._PJC(WrapBlock(message, isLast));
			}
			else {
				return base.GetOption(setting);
			}
			return "";
		}
		/// <summary>
		/// Sends a request and leaves the reply in outputBuffer. With no KDC list and no cached
		/// connections, it uses this object's own link and reads until data arrives. Otherwise it
		/// reuses a connection that has already replied (connectionState 2), or sends to every
		/// candidate and polls them in turn until one answers or the deadline passes. The states
		/// used are 1 for sent, 2 for replied and 3 for failed.
		/// </summary>
		private void SendToKdcs(byte[] request, string[] kdcs) {
			// outputBuffer is cleared first because the loops below stop as soon as it holds any
			// bytes.
			outputBuffer._vQh();
			if ((kdcs == null || kdcs.Length == 0) && PlatformHelper.DictionaryCount(connectionsByAddress) == 0) {
				Prepare();
				if (!IsConnected()) {
					SetActive(true);
				}
				SendData(request);
				Prepare();
				while (outputBuffer._mkB() == 0) {
					ReceiveData();
				}
			}
			else {
				var connections = CreateKdcConnections(kdcs);
				if (connections.Count == 0) {
					throw new MailException(202, "No KDC are reachable: " + TextUtil._ZKI(kdcs, ","));
				}
				int connectedIndex = -1;
				for (int index = 0; index < connections.Count; index++) {
					if (connections[index].connectionState == 2) {
						connectedIndex = index;
						break;
					}
				}
				if (connectedIndex >= 0) {
					var connection = connections[connectedIndex];
					Log(2, "[MULTI KRB] Already connected, reuse the previous connection(Host=" + connection._Gpf() + ":" + connection._dhd().ToString() + ")", "info");
					connection.SendRequest(request);
					while (outputBuffer._mkB() == 0) {
						connection.ReceiveData();
						var response = connection.TryGetResponse();
						if (response != null) {
							outputBuffer._Pw(response);
						}
					}
				}
				else {
					long deadline;

					for (int index = 0; index < connections.Count; index++) {
						var connection = connections[index];
						Log(2, "[MULTI KRB] Try to send request to the address: " + connection._Gpf() + ":" + connection._dhd().ToString(), "info");
						connection.connectionState = 1;
						try {
							connection.SendRequest(request);
						}
						catch (Exception ex) {
							connections[index].connectionState = 3;
							Log(2, "[MULTI KRB] Send request to the host failed: " + connection._Gpf() + ":" + connection._dhd().ToString() + ", Error:" + MailException.GetMessage(ex), "info");
							// A connection that fails to send is removed, and the index steps back
							// so the next one is not skipped. The exception is rethrown only when
							// no candidates remain.
							connections.RemoveAt(index);
							index--;
							if (connections.Count == 0) {
								throw ex;
							}
						}
					}

					// The deadline is the _HPE() clock plus _1DH() scaled by 1000; a value of 10
					// adds 10000 clock units.
					deadline = IPWorks.KeyChecks.ArrayHelper._HPE() + _1DH() * 1000;
					while (outputBuffer._mkB() == 0) {
						for (int index = 0; index < connections.Count; index++) {
							var connection = connections[index];
							try {
								// A reply may already be buffered from an earlier read, so it is
								// checked before reading again.
								var response = connection.TryGetResponse();
								if (response == null) {
									connection.ReceiveData();
									response = connection.TryGetResponse();
								}
								if (response != null) {
									connection.connectionState = 2;
									outputBuffer._Pw(response);
									Log(2, "[MULTI KRB] Response is received from the address: " + connection._Gpf() + ":" + connection._dhd().ToString(), "info");
									// This break leaves only the inner loop; the outer while then
									// ends because outputBuffer is no longer empty.
									break;
								}
							}
							catch (Exception ex) {
								connections[index].connectionState = 3;
								Log(2, "[MULTI KRB] Send request to the host failed: " + connection._Gpf() + ":" + connection._dhd().ToString() + ", Error:" + MailException.GetMessage(ex), "info");
								connections.RemoveAt(index);
								if (connections.Count == 0) {
									throw ex;
								}
							}
						}
						if (IPWorks.KeyChecks.ArrayHelper._HPE() >= deadline) {
							Log(2, "[MULTI KRB] Timeout. All tries failed", "info");
							throw new MailException(201, "Timeout.");
						}
					}
				}
			}
		}
		/// <summary>
		/// This helper and the ones after it go to transport when useTransport is set, otherwise to
		/// the base class implementation.
		/// </summary>
		private void Prepare() {
			if (useTransport) {
				transport._Zsg();
			}
			else {
				base._Zsg();
			}
		}
		private bool IsConnected() {
			return useTransport ? transport.IsActive() : base._Tdg();
		}
		private void SetActive(bool active) {
			if (useTransport) {
				transport.SetActive(active);
			}
			else {
				base._jzA(active);
			}
			// Deactivating also shuts every cached KDC connection and empties
			// connectionsByAddress, so later requests create new connections.
			if (!active && PlatformHelper.DictionaryCount(connectionsByAddress) > 0) {
				Log(2, "[MULTI KRB] Deactive, disconnect from all servers", "info");
				IEnumerator enumerator = PlatformHelper.GetDictionaryEnumerator(connectionsByAddress);
				while (enumerator.MoveNext()) {
					((CredentialCache3) PlatformHelper.DictionaryGet(connectionsByAddress, enumerator.Current)).SetActive(false);
				}
				connectionsByAddress.Clear();
			}
		}
		private void SendData(byte[] data) {
			if (useTransport) {
				transport.WriteRecord(data, data.Length);
			}
			else {
				base._SgE(data);
			}
		}
		private void ReceiveData() {
			if (useTransport) {
				transport._nhg();
			}
			else {
				base._nhg();
			}
		}
		private void HandleError(Exception error) {
			if (useTransport) {
				transport._KfE(error);
			}
			else {
				base._KfE(error);
			}
		}

		/// <summary>
		/// Turns each KDC entry into a host and port, with port 88 by default, and returns the
		/// connections to try. Connections are cached in connectionsByAddress under "host:port". A
		/// cached entry that failed (state 3) is skipped, one that replied (state 2) is reused, and
		/// one still pending (state 1) is replaced by a new connection.
		/// </summary>
		private List<CredentialCache3> CreateKdcConnections(string[] kdcs) {
			List<CredentialCache3> connections = new List<CredentialCache3>();
			var host = default(string);
			var port = default(int);
			var key = default(string);
			var connection = default(CredentialCache3);
			for (int index = 0; index < kdcs.Length; index++) {
				host = "";
				port = 88;
				// When _2We() returns 0, the entry is split on ":" into a host and an optional
				// port. Otherwise the form "[host]:port" is expected, and an entry without "]:" is
				// used whole as the host with port 88.
				if (_2We() == 0) {
					var parts = TextUtil._mlh(kdcs[index], ":", true, false);
					host = parts[0];
					if (parts.Length == 2) {
						port = (int) TextUtil._04D(parts[1]);
					}
				}
				else {
					var bracketEnd = kdcs[index].IndexOf("]:", StringComparison.Ordinal);
					if (bracketEnd > 0) {
						// Starting at index 1 drops the opening "[" from the host.
						host = TextUtil._2QC(kdcs[index], 1, bracketEnd);
						port = (int) TextUtil._04D(TextUtil._0aD(kdcs[index], bracketEnd + 2));
					}
					else {
						host = kdcs[index];
					}
				}
				key = host + ":" + port.ToString();
				connection = null;
				if (PlatformHelper.DictionaryContains(connectionsByAddress, key)) {
					connection = (CredentialCache3) PlatformHelper.DictionaryGet(connectionsByAddress, key);
					if (connection.connectionState == 3) {
						continue;
					}
					if (connection.connectionState == 2) {
						connections.Add(connection);
					}
					else if (connection.connectionState == 1) {
						connection = null;
					}
				}
				if (connection == null) {
					connections.Add(CreateConnection(host, port));
					PlatformHelper.DictionarySet(connectionsByAddress, key, IPWorks.KeyChecks.ArrayOps._4Xh<CredentialCache3>(connections));
				}
			}

			return connections;
		}
		/// <summary>
		/// Creates a child connection that copies this object's timeout, local host, local port and
		/// TCP choice. It points the child at host:port and activates it before returning.
		/// </summary>
		private CredentialCache3 CreateConnection(string host, int port) {
			var connection = new CredentialCache3(config2, _KMD);
			connection._fZD(_1DH());
			connection._Bpf(_Wsd());
			connection._nnd(_NS());
			connection._B0h = true;
			connection._xtd(host);
			connection._txh(port);
			connection._MRE(_iR());
			if (_iR()) {
				connection.transport._yjE(2);
				connection.transport._ENc(_2We());
				connection.transport.SetFlushMode(true);
			}
			connection.SetActive(true);
			return connection;
		}
		/// <summary>
		/// outputBuffer is cleared before sending so that TryGetResponse only sees the reply to
		/// this request.
		/// </summary>
		private void SendRequest(byte[] request) {
			outputBuffer._vQh();
			_Zsg();
			SendData(request);
		}

		/// <summary>
		/// Returns null while nothing has been received, which keeps the polling loops in
		/// SendToKdcs waiting.
		/// </summary>
		private byte[] TryGetResponse() {
			if (outputBuffer._mkB() <= 0) {
				return null;
			}
			return outputBuffer._ZIG();
		}

		/// <summary>
		/// Returns the object to its state before a handshake. It clears the handshake stage, the
		/// option flags, the ticket, name and key buffers, the subkeys used by the token methods
		/// and replyFlags, then resets config.
		/// </summary>
		public void ResetState() {
			handshakeStage = 0;
			encryptionType = -1;
			usePlatformKerberosApi = false;
			logKerberosPackets = false;
			reserved = false;
			kdcOptionFlags = 0;
			ticketBuffer._vQh();
			realm._vQh();
			clientName._vQh();
			sequenceBuffer._vQh();
			pacBuffer._vQh();
			realmBuffer._vQh();
			sessionKey._vQh();
			outputBuffer._vQh();
			clientBuffer._vQh();
			serverBuffer._vQh();
			keyMaterial._vQh();
			armorSubkey._vQh();
			buffer._CDb(3);
			buffer._CDb(23);
			buffer._CDb(17);
			gssChecksum._vQh();
			replyBuffer._vQh();
			apEType = 0;
			replyFlags = 0;
			config.Reset();
		}
	}
}
