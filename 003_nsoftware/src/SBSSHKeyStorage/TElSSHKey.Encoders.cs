/*
 * Builds the byte and text encodings used when a TElSSHKey is written out. These include SSH
 * wire-format strings and mpints with 4-byte big-endian length prefixes, base64 wrapped into
 * 70-character lines, certificate algorithm identifiers, a decimal text line of an RSA key's bit
 * size, exponent, modulus and comment, refreshed Subject/Comment headers, and a
 * passphrase-encrypted RSA private-key blob. The small static encoders are building blocks, while
 * the larger routines read key fields through KeyAlgorithmInfo, KeyBufferInfo and
 * KeyPassphraseInfo records passed by ref. Temporaries are released once copied and crypto objects
 * are freed in finally blocks.
 */
using System;
using SBUtils;
using SBTypes;
using SBBaseClasses;
using SBCryptoProv;
using SBSSHKeyStorage;
using SBPublicKeyCrypto;
using SBSymmetricCrypto;
using SBHashFunction;

using SBStringList;

namespace SBSSHKeyStorage
{
	public partial class TElSSHKey : TSBDisposableBase
	{
		/// <summary>
		/// Encodes a big-endian unsigned integer as an SSH mpint: if the top bit of the first byte
		/// is set, a zero byte is prepended so the two's-complement reading stays positive, then a
		/// 4-byte big-endian length is put in front. Example: {0x80,0x01} becomes 00 00 00 03 00 80
		/// 01, while {0x7F} becomes 00 00 00 01 7F.
		/// </summary>
		internal static byte[] EncodeMpint(byte[] Buf)
		{
			byte[] result;
			byte[] Res = null;
			if ( (Buf[0] & 0x80) != 0 )
			{
				SBUtils.__Global.SetLength(ref Res, ( ( Buf == null ) ? 0 : Buf.Length ) + 1);
				Res[0] = 0;
				SBBufferUtils.__Global.SBMove(Buf, (int)0, Res, (int)1, ( ( Buf == null ) ? 0 : Buf.Length ));
			}
			else
			Res = SBStrUtils.__Global.SBCopy(Buf);
			// The length is taken from Res, so it already counts the extra zero byte when one was
			// added.
			byte[] Len = SBBufferUtils.__Global.GetByteArrayFromDWordBE((uint)( ( Res == null ) ? 0 : Res.Length ));
			result = SBBufferUtils.__Global.SBConcatArrays(Len, Res);
			SBUtils.__Global.ReleaseArrays(ref Len, ref Res);
			return result;
		}
		/// <summary>
		/// Produces an SSH string: a 4-byte big-endian length followed by the bytes. A null buffer
		/// counts as length 0 and yields just four length bytes.
		/// </summary>
		internal static byte[] EncodeString(byte[] Buf)
		{
			byte[] result;
			byte[] Len = SBBufferUtils.__Global.GetByteArrayFromDWordBE((uint)( ( Buf == null ) ? 0 : Buf.Length ));
			result = SBBufferUtils.__Global.SBConcatArrays(Len, Buf);
			SBUtils.__Global.ReleaseArray(ref Len);
			return result;
		}
		/// <summary>
		/// Writes one length header covering all three buffers, then their bytes back to back, so
		/// the result reads as a single SSH string. Null parts add 0 to the length.
		/// </summary>
		internal static byte[] EncodeConcatenated(byte[] B1, byte[] B2, byte[] B3)
		{
			byte[] result;
			var TotalLength = ( ( B1 == null ) ? 0 : B1.Length ) + ( ( B2 == null ) ? 0 : B2.Length ) + ( ( B3 == null ) ? 0 : B3.Length );
			byte[] Len = SBBufferUtils.__Global.GetByteArrayFromDWordBE((uint)TotalLength);
			byte[] Tmp = SBBufferUtils.__Global.SBConcatArrays(B1, B2, B3);
			result = SBBufferUtils.__Global.SBConcatArrays(Len, Tmp);
			SBUtils.__Global.ReleaseArrays(ref Len, ref Tmp);
			return result;
		}
		internal byte[] EncodeUtf8String(string S)
		{
			byte[] result;
			byte[] Tmp = SBStrUtils.__Global.StrToUTF8(S);
			result = EncodeString(Tmp);
			SBUtils.__Global.ReleaseArray(ref Tmp);
			return result;
		}
		/// <summary>
		/// Replaces Res with Res followed by Buf and releases the old Res array, so callers must
		/// not keep a reference to the previous Res.
		/// </summary>
		internal static void AppendBuffer(ref byte[] Res, byte[] Buf)
		{
			byte[] Tmp = Res;
			Res = SBBufferUtils.__Global.SBConcatArrays(Res, Buf);
			SBUtils.__Global.ReleaseArray(ref Tmp);
		}
		/// <summary>
		/// Base64-encodes Buf and inserts a newline after every 70th character, ending the text
		/// with a newline. Example: 140 base64 characters give two 70-character lines, each
		/// followed by one newline.
		/// </summary>
		internal static string EncodeBase64Lines(byte[] Buf)
		{
			string result;
			string Res = SBStrUtils.__Global.EmptyString;
			string Src = SBEncoding.__Global.Base64EncodeArray(Buf, false);
			var Count = ( ( Src == null ) ? 0 : Src.Length );
			var Position = 1;
			if (Position <= Count) {
				// Count is bumped by one so that the do-while, which stops when Position equals
				// Count, still handles the last character at Position == original Count.
				checked { Count++; }
				do {
					Res += new string(Src[Position - 1], (int)1);
					if ((Position % 70) == 0) {
						Res += "\n";
					}
					checked { Position++; }
				} while (Position != Count);
			}
			// Adds the closing newline only when the text does not already end on a 70-character
			// boundary, so no empty line appears at the end.
			if (Res[( ( Res == null ) ? 0 : Res.Length ) - 1] != '\n')
			Res += "\n";
			result = Res;
			return result;
		}
		/// <summary>
		/// Maps the key algorithm to its certificate algorithm name bytes. Algorithm 0 selects the
		/// RSA constants, 2 builds the ECDSA name from prefix, curve identifier and postfix, and 3
		/// selects Ed25519 when AlgParam is 12 or Ed448 otherwise. FUseDraftCertAlgorithmIDs picks
		/// the CERT01 variants, but Ed448 has only one constant, and any other algorithm yields an
		/// empty array.
		/// </summary>
		internal static byte[] GetCertAlgorithmId(ref KeyAlgorithmInfo a)
		{
			byte[] result;
			if (a.Algorithm == 0)
			{
				if (a.Key.FUseDraftCertAlgorithmIDs)
				result = (byte[])( SBSSHConstants.__Global.SSH_RSA_CERT01_ID );
				else
				result = (byte[])( SBSSHConstants.__Global.SSH_RSA_CERT_ID );
			}
			else
			{
				if (a.Algorithm == 2)
				{
					// AlgParam indexes SSH2CurveIdentifierStrings directly, so it must be a valid
					// index into that table.
					result = SBBufferUtils.__Global.SBConcatArrays((byte[])( SBSSHConstants.__Global.SSH_ECDSA_PREFIX ), SBStrUtils.__Global.StrToUTF8(SBSSHConstants.__Global.SSH2CurveIdentifierStrings[a.AlgParam]));
					if (a.Key.FUseDraftCertAlgorithmIDs)
					result = SBBufferUtils.__Global.SBConcatArrays(result, (byte[])( SBSSHConstants.__Global.SSH_CERT01_POSTFIX ));
					else
					result = SBBufferUtils.__Global.SBConcatArrays(result, (byte[])( SBSSHConstants.__Global.SSH_CERT_POSTFIX ));
				}
				else
				{
					if (a.Algorithm == 3)
					{
						if (a.AlgParam == 12)
						{
							if (a.Key.FUseDraftCertAlgorithmIDs)
							result = (byte[])( SBSSHConstants.__Global.SSH_ED25519_CERT01_ID );
							else
							result = (byte[])( SBSSHConstants.__Global.SSH_ED25519_CERT_ID );
						}
						else
						result = (byte[])( SBSSHConstants.__Global.SSH_ED448_CERT_ID );
					}
					else
					{
						result = SBUtils.__Global.EmptyArray();
					}
				}
			}
			return result;
		}
		/// <summary>
		/// Writes the RSA public key into a.Buffer as one text line: the modulus bit count, a
		/// space, the exponent in decimal, a space, the modulus in decimal, a space, the comment
		/// bytes and a newline. Returns 0 on success, 3335 with a.Size set to the needed length
		/// when the buffer is too small, and 3334 when an exception is handled by
		/// DefaultExceptionHandler.
		/// </summary>
		internal static int FormatPublicKeyDecimal(ref KeyBufferInfo a)
		{
			int result;

			byte[] tmp = null, Res = null;
			SBMath.TLInt e = default(SBMath.TLInt), n = default(SBMath.TLInt), mask10 = default(SBMath.TLInt), mask10_cursor = default(SBMath.TLInt);
			int Value;
			int LastIndex;
			int ResLen;
			int tmp_cursor;
			int TmpLen;
			try {
				SBMath.__Global.LCreate(out e);
				SBMath.__Global.LCreate(out n);
				SBMath.__Global.LCreate(out mask10);
				SBMath.__Global.LCreate(out mask10_cursor);
				try {	
					SBMath.__Global.PointerToLInt(ref e, a.Key.FRSAPublicExponent, ( ( a.Key.FRSAPublicExponent == null ) ? 0 : a.Key.FRSAPublicExponent.Length ));
					SBMath.__Global.PointerToLInt(ref n, a.Key.FRSAPublicModulus, ( ( a.Key.FRSAPublicModulus == null ) ? 0 : a.Key.FRSAPublicModulus.Length ));
					
					Value = ( (int)SBMath.__Global.LBitCount(n) );
					SBUtils.__Global.SetLength(ref tmp, 8);
					SBUtils.__Global.SetLength(ref Res, 8);
					tmp_cursor = 0;
					// Digits of the bit count are produced least significant first into tmp and
					// copied reversed into Res below. The 8-byte buffers hold the count's digits
					// plus the space written at Res[ResLen].
					while (Value > 0) {
						tmp[tmp_cursor] = (byte)( 48 + ( Value % 10 ) );
						Value /= 10;
						tmp_cursor++;
					}
					ResLen = tmp_cursor;
					
					Res[ResLen] = 32;
					LastIndex = ( ResLen - 1 );
					tmp_cursor = 0;
					if (tmp_cursor <= LastIndex) {
						LastIndex++;
						do {
							Res[tmp_cursor] = tmp[ResLen - 1 - tmp_cursor];
							tmp_cursor++;
						} while (tmp_cursor != LastIndex);
					}
					
					ResLen ++;
					

					Value = ( (int)SBMath.__Global.LBitCount(e) );
					// (bits + 2) / 3 bounds the decimal digit count, since each decimal digit
					// carries more than 3 bits. Example: exponent 65537 has 17 bits, giving 6
					// slots for its 5 digits.
					SBUtils.__Global.SetLength(ref tmp, (Value + 2) / 3);
					SBUtils.__Global.SetLength(ref Res, (Value + 2) / 3 + ResLen + 1);
					tmp_cursor = 0;
					while (!SBMath.__Global.LNull(e) ) {
						// Each step divides by 10, keeping the quotient in mask10 and the
						// remainder digit in mask10_cursor, then replaces e with the quotient.
						// Digits therefore come out lowest first and are reversed when copied into
						// Res.
						SBMath.__Global.LDivSh(e, 10u, ref mask10, ref mask10_cursor);
						tmp[tmp_cursor] = (byte)( 48 + mask10_cursor.Digits[0] );
						SBMath.__Global.LCopy(ref e, mask10);
						tmp_cursor ++;
					}
					TmpLen = tmp_cursor;
					
					LastIndex = ( TmpLen - 1 );
					tmp_cursor = 0;
					if (tmp_cursor <= LastIndex) {
						LastIndex++;
						do {
							Res[ResLen + tmp_cursor] = tmp[TmpLen - 1 - tmp_cursor];
							tmp_cursor ++;
						} while (tmp_cursor != LastIndex);
					}
					
					Res[ResLen + TmpLen] = 32;
					ResLen = ( ResLen + ( TmpLen + 1 ) );
					
					Value = ( (int)SBMath.__Global.LBitCount(n) );
					SBUtils.__Global.SetLength(ref tmp, (Value + 2) / 3);
					SBUtils.__Global.SetLength(ref Res, ( (Value + 2) / 3 + ResLen ));
					tmp_cursor = 0;
					// This is the same divide-by-10 digit extraction as for the exponent, and it
					// consumes n, so n no longer holds the modulus after this loop.
					while (!SBMath.__Global.LNull(n) ) {
						SBMath.__Global.LDivSh(n, 10u, ref mask10, ref mask10_cursor);
						tmp[tmp_cursor] = (byte)( 48 + mask10_cursor.Digits[0] );
						SBMath.__Global.LCopy(ref n, mask10);
						tmp_cursor ++;
					}
					TmpLen = tmp_cursor;
					
					LastIndex = ( TmpLen - 1 );
					tmp_cursor = 0;
					if (tmp_cursor <= LastIndex) {
						LastIndex++;
						do {
							Res[ResLen + tmp_cursor] = tmp[TmpLen - 1 - tmp_cursor];
							tmp_cursor ++;
						} while (tmp_cursor != LastIndex);
					}
					
					
					Res[ResLen + TmpLen] = 32;
					ResLen = ( ResLen + ( TmpLen + 1 ));
					tmp = SBBufferUtils.__Global.CloneArray(a.Key.FComment);
					// The extra byte reserves room for the closing newline written after the
					// comment.
					TmpLen = ( ( tmp == null ) ? 0 : tmp.Length ) + 1;
					SBUtils.__Global.SetLength(ref Res, ResLen + TmpLen);
					SBBufferUtils.__Global.SBMove(tmp, (int)0, Res, ResLen, ( TmpLen - 1 ));
					
					Res[ResLen+TmpLen-1] = 10;
					// The needed size is reported back through a.Size in both branches, so a
					// caller can retry with a larger buffer after result 3335.
					if (a.Size < ResLen + TmpLen) {
						a.Size = ResLen + TmpLen;
						result = 3335;
					}
					else {
						a.Size = ResLen + TmpLen;
						SBBufferUtils.__Global.SBMove(Res, (int)0, a.Buffer, 0, a.Size);
						result = 0;
					}
				}
				finally {
					
					SBMath.__Global.LDestroy(ref e);
					SBMath.__Global.LDestroy(ref n);
					SBMath.__Global.LDestroy(ref mask10);
					SBMath.__Global.LDestroy(ref mask10_cursor);
					SBUtils.__Global.ReleaseArrays(ref tmp, ref Res);
				}
			}
			catch (Exception E) {
				if (SBBaseClasses.__Global.DefaultExceptionHandler(E, ""))
				throw; else
				result = 3334;
			}
			return result;
		}
		/// <summary>
		/// Syncs the key's text headers with FSubject and FComment. Each header starting with
		/// "Subject: " or "Comment: " (both 9 characters, hence the offset 9) is compared byte-wise
		/// with the field and rewritten only when it differs. A field with no matching header is
		/// appended only if it is non-empty.
		/// </summary>
		internal static void UpdateHeaders(ref KeyBufferInfo a)
		{
			
			int j;
			byte[] tmp = null;
			bool SubjectPresent = false;
			bool CommentPresent = false;
			var LastIndex = ( a.Key.FHeaders.Count - 1 );
			var HeaderIndex = 0;
			if (HeaderIndex <= LastIndex) {
				checked { LastIndex++; }
				do {
					if (SBStrUtils.__Global.StringStartsWith(a.Key.FHeaders[HeaderIndex], "Subject: "))
					{
						j = ( ( SBStrUtils.__Global.StrToUTF8(a.Key.FHeaders[HeaderIndex]) == null ) ? 0 : SBStrUtils.__Global.StrToUTF8(a.Key.FHeaders[HeaderIndex]).Length );
						SBUtils.__Global.SetLength(ref tmp, j - 9);
						SBBufferUtils.__Global.SBMove(SBStrUtils.__Global.StrToUTF8(a.Key.FHeaders[HeaderIndex]), 9, tmp, 0, ( ( tmp == null ) ? 0 : tmp.Length ));
						// Lengths are compared first so that CompareMem is only relied on for
						// equal-length buffers. Every matching header is checked, so duplicates
						// are all rewritten.
						if ( !(( ( tmp == null ) ? 0 : tmp.Length ) == ( ( a.Key.FSubject == null ) ? 0 : a.Key.FSubject.Length )) || !SBBufferUtils.__Global.CompareMem(tmp, (int)0, a.Key.FSubject, (int)0, ( ( tmp == null ) ? 0 : tmp.Length )) )
						a.Key.FHeaders[HeaderIndex] = "Subject: " + SBStrUtils.__Global.UTF8ToStr(a.Key.FSubject);
						SubjectPresent = true;
					}
					else
					{
						if (SBStrUtils.__Global.StringStartsWith(a.Key.FHeaders[HeaderIndex], "Comment: "))
						{
							j = ( ( SBStrUtils.__Global.StrToUTF8(a.Key.FHeaders[HeaderIndex]) == null ) ? 0 : SBStrUtils.__Global.StrToUTF8(a.Key.FHeaders[HeaderIndex]).Length );
							SBUtils.__Global.SetLength(ref tmp, j - 9);
							SBBufferUtils.__Global.SBMove(SBStrUtils.__Global.StrToUTF8(a.Key.FHeaders[HeaderIndex]), 9, tmp, 0, ( ( tmp == null ) ? 0 : tmp.Length ));
							if ( !(( ( tmp == null ) ? 0 : tmp.Length ) == ( ( a.Key.FComment == null ) ? 0 : a.Key.FComment.Length )) || !SBBufferUtils.__Global.CompareMem(tmp, (int)0, a.Key.FComment, (int)0, ( ( tmp == null ) ? 0 : tmp.Length )) )
							a.Key.FHeaders[HeaderIndex] = "Comment: " + SBStrUtils.__Global.UTF8ToStr(a.Key.FComment);
							CommentPresent = true;
						}
					}
					checked { HeaderIndex++; }
				} while (HeaderIndex != LastIndex);
			}
			if ( !SubjectPresent && ((( a.Key.FSubject == null ) ? 0 : a.Key.FSubject.Length ) > 0) )
			a.Key.FHeaders.Add("Subject: " + SBStrUtils.__Global.UTF8ToStr(a.Key.FSubject));
			if ( !CommentPresent && ((( a.Key.FComment == null ) ? 0 : a.Key.FComment.Length ) > 0) )
			a.Key.FHeaders.Add("Comment: " + SBStrUtils.__Global.UTF8ToStr(a.Key.FComment));
			SBUtils.__Global.ReleaseArray(ref tmp);
		}
		/// <summary>
		/// Encrypts Blob in place with 3DES in CBC mode without padding, so Blob's length must be a
		/// multiple of the 8-byte block. The IV is a fresh 8-byte array and Key supplies the key
		/// bytes.
		/// </summary>
		internal static void Encrypt3DesBlob(ref KeyPassphraseInfo a, byte[] Key, ref byte[] Blob)
		{
			TEl3DESSymmetricCrypto symCipher = new TEl3DESSymmetricCrypto(TSBSymmetricCryptoMode.cmCBC, (TElCustomCryptoProvider)null);
			symCipher.Padding = TSBSymmetricCipherPadding.cpNone;
			TElSymmetricKeyMaterial symKeyMaterial = new TElSymmetricKeyMaterial((TElCustomCryptoProvider)null);
			try
			{
				symKeyMaterial.Key = Key;
				symKeyMaterial.IV = SBBufferUtils.__Global.NewByteArray(8);
				symCipher.KeyMaterial = symKeyMaterial;
				int dataLen = ( ( Blob == null ) ? 0 : Blob.Length );
				symCipher.Encrypt(Blob, (int)0, dataLen, ref Blob, (int)0, ref dataLen);
			}
			finally
			{
				object tmp=symCipher;
				SBUtils.__Global.FreeAndNil(ref tmp);
				symCipher=(TEl3DESSymmetricCrypto)tmp;
				tmp=symKeyMaterial;
				SBUtils.__Global.FreeAndNil(ref tmp);
				symKeyMaterial=(TElSymmetricKeyMaterial)tmp;
			}
		}
		/// <summary>
		/// Builds an RSA private-key blob from FKeyBlob and encrypts it when a passphrase is set.
		/// Returns an empty array if decoding fails or any component has zero length.
		/// </summary>
		internal static byte[] ExportPrivateKeyBlob(ref KeyPassphraseInfo a)
		{
			byte[] result = null;

			byte[] RSAModulus = null, RSAPublicExponent = null, RSAPrivateExponent = null, RSAPrime1 = null, RSAPrime2 = null, RSAExponent1 = null, RSAExponent2 = null, RSACoefficient = null, Blob = null, PassphraseHash = null, CipherKey = null;
			SBUtils.__Global.SetLength(ref result, 0);
			int L1 = 0;
			int L2 = 0;
			int L3 = 0;
			int L4 = 0;
			int L5 = 0;

			int L6 = 0;
			int L7 = 0;
			int L8 = 0;
			int Index;
			try {
				int tmp_cursor;
				int TmpLen;
				TElRSAKeyMaterial RSAKeyMaterial = new TElRSAKeyMaterial();
				try {
					int KeyBlobLen = ( ( a.Key.FKeyBlob == null ) ? 0 : a.Key.FKeyBlob.Length );
					// The first decode call only reports component lengths into L1..L8. Note that
					// L6 receives the coefficient length and L7/L8 the two CRT exponents. The
					// arrays are sized from those lengths before the second call fills them.
					RSAKeyMaterial.DecodePrivateKey(a.Key.FKeyBlob, 0, KeyBlobLen, ref RSAModulus, 0, ref L1, ref RSAPublicExponent, 0, ref L2, ref RSAPrivateExponent, 0, ref L3, ref RSAPrime1, 0, ref L4, ref RSAPrime2, 0, ref L5, ref RSAExponent1, 0, ref L7, ref RSAExponent2, 0, ref L8, ref RSACoefficient, 0, ref L6);
					if (L1 <= 0 || L2 <= 0 || L3 <= 0 || L4 <= 0 || L5 <= 0 || L7 <= 0 || L8 <= 0 || L6 <= 0)
						return result;
					SBUtils.__Global.SetLength(ref RSAModulus, L1);
					SBUtils.__Global.SetLength(ref RSAPublicExponent, L2);
					SBUtils.__Global.SetLength(ref RSAPrivateExponent, L3);
					SBUtils.__Global.SetLength(ref RSAPrime1, L4);
					SBUtils.__Global.SetLength(ref RSAPrime2, L5);
					SBUtils.__Global.SetLength(ref RSACoefficient, L6);
					SBUtils.__Global.SetLength(ref RSAExponent1, L7);
					SBUtils.__Global.SetLength(ref RSAExponent2, L8);
					KeyBlobLen = ( ( a.Key.FKeyBlob == null ) ? 0 : a.Key.FKeyBlob.Length );
					if (!RSAKeyMaterial.DecodePrivateKey(a.Key.FKeyBlob, 0, KeyBlobLen, ref RSAModulus, 0, ref L1, ref RSAPublicExponent, 0, ref L2, ref RSAPrivateExponent, 0, ref L3, ref RSAPrime1, 0, ref L4, ref RSAPrime2, 0, ref L5, ref RSAExponent1, 0, ref L7, ref RSAExponent2, 0, ref L8, ref RSACoefficient, 0, ref L6))
						return result;
				}
				finally {
					object tmp = RSAKeyMaterial;
					SBUtils.__Global.FreeAndNil(ref tmp);
					RSAKeyMaterial = (TElRSAKeyMaterial)tmp;
				}
				// The blob is sized for four check bytes plus, per component, a 2-byte bit count
				// and the full component length. Stripping leading zero bytes below can leave
				// slack at the end.
				SBUtils.__Global.SetLength(ref Blob, 4 + L3 + 2 + L4 + 2 + L5 + 2 + L6 + 2);
				// Two random bytes are written twice as check bytes, so a decrypted blob can be
				// validated by comparing bytes 0-1 with bytes 2-3.
				uint Tmp = SBRandom.__Global.SBRndGenerate(0xFFFF);
				Blob[0] = (byte)( Tmp >> 8 & 0xFF );
				Blob[1] = (byte)( Tmp & 0xFF );
				Blob[2] = (byte)( Tmp >> 8 & 0xFF );
				Blob[3] = (byte)( Tmp & 0xFF );
				tmp_cursor = 4;
				Tmp = (uint)GetBitCount(ref a, RSAPrivateExponent );
				// TmpLen is the count of leading bytes to skip, so only ceil(bits/8) bytes are
				// copied. Example: a 1024-bit exponent stored in 129 bytes skips 1 byte and copies
				// 128.
				TmpLen = L3 - (int)( Tmp + 7 >> 3 );
				Blob[tmp_cursor] = (byte)( Tmp >> 8 & 0xFF );
				Blob[tmp_cursor + 1] = (byte)( Tmp & 0xFF );
				SBBufferUtils.__Global.SBMove(RSAPrivateExponent, TmpLen, Blob, tmp_cursor + 2, L3 - TmpLen);
				tmp_cursor += 2 + L3 - TmpLen;
				Tmp = (uint)GetBitCount(ref a, RSACoefficient );
				TmpLen = L6 - (int)( Tmp + 7 >> 3 );
				Blob[tmp_cursor] = (byte)( Tmp >> 8 & 0xFF );
				Blob[tmp_cursor + 1] = (byte)( Tmp & 0xFF );
				SBBufferUtils.__Global.SBMove(RSACoefficient, TmpLen, Blob, tmp_cursor + 2, L6 - TmpLen);
				tmp_cursor += 2 + L6 - TmpLen;
				Tmp = (uint)GetBitCount(ref a, RSAPrime2 );
				TmpLen = L5 - (int)( Tmp + 7 >> 3 );
				Blob[tmp_cursor] = (byte)( Tmp >> 8 & 0xFF );
				Blob[tmp_cursor + 1] = (byte)( Tmp & 0xFF );
				SBBufferUtils.__Global.SBMove(RSAPrime2, TmpLen, Blob, tmp_cursor + 2, L5 - TmpLen);
				tmp_cursor += 2 + L5 - TmpLen;
				Tmp = (uint)GetBitCount(ref a, RSAPrime1 );
				TmpLen = L4 - (int)( Tmp + 7 >> 3 );
				Blob[tmp_cursor] = (byte)( Tmp >> 8 & 0xFF );
				Blob[tmp_cursor + 1] = (byte)( Tmp & 0xFF );
				SBBufferUtils.__Global.SBMove(RSAPrime1, TmpLen, Blob, tmp_cursor + 2, L4 - TmpLen);
				tmp_cursor += 2 + L4 - TmpLen;
				// The used length is rounded up to a multiple of 8 for the unpadded block cipher.
				// Example: 523 becomes 528, and SetLength trims or extends Blob to that size.
				Index = tmp_cursor;
				if (Index % 8 != 0) {
					Index += 8 - Index % 8;
					SBUtils.__Global.SetLength(ref Blob, Index);
				}
				SBUtils.__Global.SetLength(ref PassphraseHash, 0);
				string Passphrase = a.Passphrase;
				if ((Passphrase != null ? Passphrase.Length : 0) > 0) {
					// The passphrase bytes are hashed with the algorithm identified by 28930. The
					// first 8 and next 8 bytes of the digest serve as two cipher keys, so the
					// digest must be at least 16 bytes.
					TElHashFunction HashFunction = new TElHashFunction(28930, (TElCustomCryptoProvider)null);
					PassphraseHash = SBUtils.__Global.BytesOfString(a.Passphrase);
					HashFunction.Update(PassphraseHash);
					PassphraseHash = HashFunction.Finish();
					object tmp=HashFunction;
					SBUtils.__Global.FreeAndNil(ref tmp);
					HashFunction=(TElHashFunction)tmp;
					SBUtils.__Global.SetLength(ref CipherKey, 8);
					SBBufferUtils.__Global.FillChar(CipherKey, 8, (byte)0, 0);
					TElSymmetricCrypto SymCipher = null;
					TElSymmetricKeyMaterial SymKeyMaterial = null;		
					try {
						// A cipher identified by 28674 runs in CBC mode with no padding. The steps
						// below encrypt with hash bytes 0-7, decrypt with bytes 8-15, then encrypt
						// again with bytes 0-7, with each stage writing over the buffer the next
						// one reads.
						SymCipher = new TElSymmetricCrypto(28674, TSBSymmetricCryptoMode.cmCBC, (TElCustomCryptoProvider)null);
						SymCipher.Padding = TSBSymmetricCipherPadding.cpNone;		
						SymKeyMaterial = new TElSymmetricKeyMaterial((TElCustomCryptoProvider)null);
						SymKeyMaterial.IV = CipherKey;
						SBBufferUtils.__Global.SBMove(PassphraseHash, (int)0, CipherKey, (int)0, 8);
						SymKeyMaterial.Key = CipherKey;
						SBUtils.__Global.SetLength(ref result, Index);
						SymCipher.KeyMaterial = SymKeyMaterial;
						TmpLen = Index;
						SymCipher.Encrypt(Blob, (int)0, Index, ref result, (int)0, ref TmpLen);		
						SBBufferUtils.__Global.SBMove(PassphraseHash, (int)8, CipherKey, (int)0, 8);
						SymCipher.KeyMaterial.Key = CipherKey;
						TmpLen = Index;
						SymCipher.Decrypt(result, (int)0, Index, ref Blob, (int)0, ref TmpLen);
						SBBufferUtils.__Global.SBMove(PassphraseHash, (int)0, CipherKey, (int)0, 8);
						SymCipher.KeyMaterial.Key = CipherKey;
						TmpLen = Index;
						SymCipher.Encrypt(Blob, (int)0, Index, ref result, (int)0, ref TmpLen);
					}
					finally {
						object tmp2=SymCipher;
						SBUtils.__Global.FreeAndNil(ref tmp2);
						SymCipher=(TElSymmetricCrypto)tmp2;
						tmp2=SymKeyMaterial;
						SBUtils.__Global.FreeAndNil(ref tmp2);
						SymKeyMaterial=(TElSymmetricKeyMaterial)tmp2;
					}
				}
				else {
					// Without a passphrase, the unencrypted blob is returned as is.
					result = Blob;
				}
			}
			finally {
				SBUtils.__Global.ReleaseArrays(ref RSAModulus, ref RSAPublicExponent, ref RSAPrivateExponent, ref RSAPrime1, ref RSAPrime2, ref RSAExponent1, ref RSAExponent2, ref RSACoefficient);
				SBUtils.__Global.ReleaseArrays(ref Blob, ref PassphraseHash, ref CipherKey);
			}
			return result;
		}
	}
}
