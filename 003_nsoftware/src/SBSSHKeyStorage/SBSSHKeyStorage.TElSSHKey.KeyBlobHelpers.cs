/*
 * Helpers for TElSSHKey that serialize key material and format key-file text. EncodeKeyBlob
 * decodes the stored RSA or DSA private key blob into its numeric components and joins selected
 * ones, each passed through dls, into a new byte array. EncryptBlockAes encrypts a region of a
 * caller's buffer in place. FormatHeaderItem turns a header name and value into CRLF-terminated
 * text, wrapping long values across quoted, backslash-continued lines, and GetArgon2TypeName maps
 * a numeric Argon2 type to its name. The instance methods compare two keys' public material and
 * fill a key's empty metadata from another key, and the small structs bundle a key with related
 * values for the static helpers.
 */
using System;
using SBUtils;
using SBBufferUtils;
using SBStrUtils;
using SBBaseClasses;
using SBStringList;
using SBPublicKeyCrypto;
using SBSymmetricCrypto;

namespace SBSSHKeyStorage
{
	public partial class TElSSHKey : SBBaseClasses.TSBDisposableBase
	{
		/// <summary>
		/// Encodes the private key blob of the key.
		/// </summary>
		internal static byte[] EncodeKeyBlob(ref TElSSHKey.KeyPassphraseInfo a)
		{
			byte[] Result = null;
			TElRSAKeyMaterial RSAKey = null;
			TElDSAKeyMaterial DSAKey = null;
			object KeyObj = null;
			int Modulus = default(int), Eksp = default(int), Prime1 = default(int), Prime2 = default(int), PrivExp = default(int), U = default(int), Exp1 = default(int), Exp2 = default(int);
			byte[] Modulus_Bytes  = null;
			byte[] Prime1_Bytes  = null;
			byte[] Prime2_Bytes  = null;
			byte[] Eksp_Bytes  = null;
			byte[] PrivExp_Bytes  = null;
			byte[] U_Bytes  = null;
			byte[] Exp1_Bytes  = null;
			byte[] Exp2_Bytes  = null;
			byte[] SizeAll  = null;
			byte[] P_Bytes  = null;
			byte[] Q_Bytes  = null;
			byte[] G_Bytes  = null;
			byte[] X_Bytes  = null;
			byte[] Y_Bytes  = null;
			int P = default(int), Q = default(int), G = default(int), X = default(int), Y = default(int);
			try
			{
				// Result starts empty and stays empty when there is no blob, when FAlgorithm is
				// neither 0 nor 1, when a component length is not positive, or when the second
				// decode returns false.
				SBUtils.__Global.SetLength(ref Result, 0);
				if (a.Key.FKeyBlob != null && ((System.Array)a.Key.FKeyBlob).Length > 0)
				{
 						// FAlgorithm 0 is decoded with TElRSAKeyMaterial and 1 with
 						// TElDSAKeyMaterial.
 						if (a.Key.FAlgorithm == 0)
						{
								Modulus = 0;
							Eksp = 0;
							Prime1 = 0;
							Prime2 = 0;
							PrivExp = 0;
							U = 0;
							Exp1 = 0;
							Exp2 = 0;
							RSAKey = new TElRSAKeyMaterial();
							// DecodePrivateKey is called twice. The first call, with empty buffers
							// and zero sizes, supplies each component's length through the ref
							// size arguments. The buffers are then sized to those lengths, and the
							// second call fills them.
							try
							{
								// Determining lengths
								RSAKey.DecodePrivateKey(a.Key.FKeyBlob, 0, (a.Key.FKeyBlob != null) ? ((System.Array)a.Key.FKeyBlob).Length : 0, ref Modulus_Bytes, 0, ref Modulus, ref Eksp_Bytes, 0, ref Eksp, ref PrivExp_Bytes, 0, ref PrivExp, ref Prime1_Bytes, 0, ref Prime1, ref Prime2_Bytes, 0, ref Prime2, ref Exp1_Bytes, 0, ref Exp1, ref Exp2_Bytes, 0, ref Exp2, ref U_Bytes, 0, ref U);
								// Returning here still runs both finally blocks, so the key object
								// and the buffers are released.
								if ((Modulus <= 0) || (Eksp <= 0) || (Prime1 <= 0) || (Prime2 <= 0) || (PrivExp <= 0) || (Exp1 <= 0) || (Exp2 <= 0) || (U <= 0))
								{
									return Result;
								}

								SBUtils.__Global.SetLength(ref Modulus_Bytes, Modulus);
								SBUtils.__Global.SetLength(ref Eksp_Bytes, Eksp);
								SBUtils.__Global.SetLength(ref Prime1_Bytes, Prime1);
								SBUtils.__Global.SetLength(ref Prime2_Bytes, Prime2);
								SBUtils.__Global.SetLength(ref PrivExp_Bytes, PrivExp);
								SBUtils.__Global.SetLength(ref Exp1_Bytes, Exp1);
								SBUtils.__Global.SetLength(ref Exp2_Bytes, Exp2);
								SBUtils.__Global.SetLength(ref U_Bytes, U);
								// Retrieving keys
								if (RSAKey.DecodePrivateKey(a.Key.FKeyBlob, 0, (a.Key.FKeyBlob != null) ? ((System.Array)a.Key.FKeyBlob).Length : 0, ref Modulus_Bytes, 0, ref Modulus, ref Eksp_Bytes, 0, ref Eksp, ref PrivExp_Bytes, 0, ref PrivExp, ref Prime1_Bytes, 0, ref Prime1, ref Prime2_Bytes, 0, ref Prime2, ref Exp1_Bytes, 0, ref Exp1, ref Exp2_Bytes, 0, ref Exp2, ref U_Bytes, 0, ref U))
								{

									// The sizes written back by the second decode are applied
									// again, so each emitted buffer matches its reported length.
									// Exp1 and Exp2 are not resized because they are not part of
									// the output.
									SBUtils.__Global.SetLength(ref Modulus_Bytes, Modulus);
									SBUtils.__Global.SetLength(ref Eksp_Bytes, Eksp);
									SBUtils.__Global.SetLength(ref Prime1_Bytes, Prime1);
									SBUtils.__Global.SetLength(ref Prime2_Bytes, Prime2);
									SBUtils.__Global.SetLength(ref PrivExp_Bytes, PrivExp);
									SBUtils.__Global.SetLength(ref U_Bytes, U);

									// Output order is Eksp, PrivExp, Modulus, U, Prime1, Prime2,
									// each passed through dls with the same passphrase info. Exp1
									// and Exp2 are decoded but left out.
									SizeAll = SBBufferUtils.__Global.SBConcatMultipleArrays(new byte[][] {
										dls(ref a, Eksp_Bytes),
										dls(ref a, PrivExp_Bytes),
										dls(ref a, Modulus_Bytes),
										dls(ref a, U_Bytes),
										dls(ref a, Prime1_Bytes),
										dls(ref a, Prime2_Bytes)});

									// SizeAll is passed to ReleaseArray in the outer finally, so
									// its bytes are first moved into a separately sized Result.
									SBUtils.__Global.SetLength(ref Result, (SizeAll != null) ? ((System.Array)SizeAll).Length : 0);
									SBBufferUtils.__Global.SBMove(SizeAll, 0, Result, 0, (Result != null) ? ((System.Array)Result).Length : 0);
								}
							}
							finally
							{
								// The key goes through an object variable because FreeAndNil takes
								// an object by ref, and a ref argument must match the parameter
								// type exactly.
								KeyObj = RSAKey;
								SBUtils.__Global.FreeAndNil(ref KeyObj);
								RSAKey = null;
							}
						}
						else if (a.Key.FAlgorithm == 1)
						{
							SBUtils.__Global.SetLength(ref SizeAll, 0);
							DSAKey = new TElDSAKeyMaterial();
							try
							{
								P = 0;
								Q = 0;
								G = 0;
								X = 0;
								Y = 0;
  
								// Determining lengths
								DSAKey.DecodePrivateKey(a.Key.FKeyBlob, 0, (a.Key.FKeyBlob != null) ? ((System.Array)a.Key.FKeyBlob).Length : 0, ref P_Bytes, 0, ref P, ref Q_Bytes, 0, ref Q, ref G_Bytes, 0, ref G, ref X_Bytes, 0, ref X, ref Y_Bytes, 0, ref Y);
								// Same guard as the RSA branch: any non-positive component length
								// gives an empty result.
								if ((P <= 0) || (Q <= 0) || (G <= 0) || (X <= 0) || (Y <= 0))
								{
									return Result;
								}
                                
								// retrieving keys
								SBUtils.__Global.SetLength(ref P_Bytes, P);
								SBUtils.__Global.SetLength(ref Q_Bytes, Q);
								SBUtils.__Global.SetLength(ref G_Bytes, G);
								SBUtils.__Global.SetLength(ref X_Bytes, X);
								SBUtils.__Global.SetLength(ref Y_Bytes, Y);
  
								if (DSAKey.DecodePrivateKey(a.Key.FKeyBlob, 0, (a.Key.FKeyBlob != null) ? ((System.Array)a.Key.FKeyBlob).Length : 0, ref P_Bytes, 0, ref P, ref Q_Bytes, 0, ref Q, ref G_Bytes, 0, ref G, ref X_Bytes, 0, ref X, ref Y_Bytes, 0, ref Y))
								{
									SBUtils.__Global.SetLength(ref P_Bytes, P);
									SBUtils.__Global.SetLength(ref Q_Bytes, Q);
									SBUtils.__Global.SetLength(ref G_Bytes, G);
									SBUtils.__Global.SetLength(ref X_Bytes, X);
									SBUtils.__Global.SetLength(ref Y_Bytes, Y);
									// DSA output order is P, G, Q, X, Y. This differs from the P,
									// Q, G, X, Y order of the DecodePrivateKey arguments.
									SizeAll = SBBufferUtils.__Global.SBConcatArrays(dls(ref a, P_Bytes), dls(ref a, G_Bytes), dls(ref a, Q_Bytes), dls(ref a, X_Bytes), dls(ref a, Y_Bytes));

									SBUtils.__Global.SetLength(ref Result, (SizeAll != null) ? ((System.Array)SizeAll).Length : 0);
									SBBufferUtils.__Global.SBMove(SizeAll, 0, Result, 0, (Result != null) ? ((System.Array)Result).Length : 0);
								}
							}
							finally
							{
								KeyObj = DSAKey;
								SBUtils.__Global.FreeAndNil(ref KeyObj);
								DSAKey = null;
							}
						}
				}
			}
			finally
			{
				// Runs on every exit, including the early returns, and hands the component buffers
				// of both algorithms to ReleaseArray.
				SBUtils.__Global.ReleaseArray(ref Modulus_Bytes);
				SBUtils.__Global.ReleaseArray(ref Prime1_Bytes);
				SBUtils.__Global.ReleaseArray(ref Prime2_Bytes);
				SBUtils.__Global.ReleaseArray(ref Eksp_Bytes);
				SBUtils.__Global.ReleaseArray(ref PrivExp_Bytes);
				SBUtils.__Global.ReleaseArray(ref U_Bytes);
				SBUtils.__Global.ReleaseArray(ref Exp1_Bytes);
				SBUtils.__Global.ReleaseArray(ref Exp2_Bytes);
				SBUtils.__Global.ReleaseArray(ref SizeAll);
				SBUtils.__Global.ReleaseArray(ref P_Bytes);
				SBUtils.__Global.ReleaseArray(ref Q_Bytes);
				SBUtils.__Global.ReleaseArray(ref G_Bytes);
				SBUtils.__Global.ReleaseArray(ref X_Bytes);
				SBUtils.__Global.ReleaseArray(ref Y_Bytes);
			}
			return Result;
		}

		
		/// <summary>
		/// Encrypts the given block in place with AES-256 in CBC mode
		/// without padding, using the given key and IV.
		/// </summary>
		internal static bool EncryptBlockAes(ref TElSSHKey.KeyPassphraseInfo a, byte[] Blob, int Index, int Size, byte[] KeyStr, byte[] IVStr)
		{
			bool Result = false;
			TElAESSymmetricCrypto Symm = null;
			TElSymmetricKeyMaterial SymmKeys = null;
			object CryptoObj = null;
            int OutSize;
			// CBC without padding processes only whole 16-byte AES blocks. For example, a Size of
			// 40 returns false before any crypto object is created.
			if (Size % 16 > 0)
				return Result;
			Symm = new TElAESSymmetricCrypto(28679, TSBSymmetricCryptoMode.cmCBC, null);
			Symm.Padding = TSBSymmetricCipherPadding.cpNone;
			SymmKeys = new TElSymmetricKeyMaterial(null);
    
			try
			{
				SymmKeys.Key = KeyStr;
				SymmKeys.IV = IVStr;
				Symm.KeyMaterial = SymmKeys;
    
				// OutSize starts at Size to give the room available at the output position. Output
				// uses the same array and Index as the input, so the ciphertext overwrites the
				// plaintext in Blob.
				OutSize = Size;
    
				Symm.Encrypt(Blob, Index, Size, ref Blob, Index, ref OutSize);
				// Result becomes true once Encrypt returns without throwing. The updated OutSize
				// is not inspected.
				Result = true;
			}
			finally
			{
				// Both objects are freed through an object variable, the cipher first and then the
				// key material.
				CryptoObj = Symm;
				SBUtils.__Global.FreeAndNil(ref CryptoObj);
				Symm = null;
				CryptoObj = SymmKeys;
				SBUtils.__Global.FreeAndNil(ref CryptoObj);
				SymmKeys = null;
			}
				
			return Result;
		}



		/// <summary>
		/// A method to construct an item ready to put into the file.
		/// </summary>
		internal static string FormatHeaderItem(ref TElSSHKey.KeyPassphraseInfo a, string ItemName, string ItemValue)
		{
			string Result = "";
			int ItemValueLength = default(int), ItemLength = default(int);
			int i = default(int);

			ItemValueLength = (ItemValue != null) ? ItemValue.Length : 0;
			ItemLength = (ItemName != null) ? ItemName.Length : 0;

			// A null or empty value returns an empty string with no CRLF, so the item produces no
			// text at all.
			if (ItemValueLength == 0)
				return Result;


			// Short case: name and value are joined on one line with no quotes. With a 9-character
			// name, values up to 60 characters take this path.
			if (ItemValueLength < 70 - ItemLength)
			{
				Result = ItemName + ItemValue;
			}
			else
			{
				i = 0;

				Result = ItemName + "\"" + SBStrUtils.__Global.StringSubstring(ItemValue, i, 70 - ItemLength - 2) + "\\" + "\r\n";
				i = 70 - ItemLength - 2;

				// Each middle line carries 69 characters plus a backslash, which is again 70
				// characters. In the example, 91 characters remain, so one middle line is written
				// and i becomes 128.
				while ((ItemValueLength - i) > 69)
				{
					Result = Result + SBStrUtils.__Global.StringSubstring(ItemValue, i, 69) + "\\" + "\r\n";
					i = i + 70 - 1;
				}

				// The remainder, at most 69 characters, is closed with a quote. In the example
				// this is the last 22 characters. The CRLF added below ends the final line in both
				// cases.
				Result = Result + SBStrUtils.__Global.StringSubstring(ItemValue, i, ItemValueLength - i) + "\"";
			}
			Result = Result + "\r\n";

			return Result;
		}


		/// <summary>
		/// Maps 0 to Argon2d, 1 to Argon2i and 2 to Argon2id. Any other Typ returns an empty
		/// string.
		/// </summary>
		internal static string GetArgon2TypeName(ref TElSSHKey.KeyPassphraseInfo a, uint Typ)
		{
			string Result = "";
			if (Typ == 0u)
			{
				Result = "Argon2d";
			}
			else if (Typ == 2u)
			{
				Result = "Argon2id";
			}
			else if (Typ == 1u)
			{
				Result = "Argon2i";
			}
			return Result;
		}
		
		/// <summary>
		/// Tests whether two keys have the same algorithm and key material.
		/// </summary>
		internal bool AreKeysEqual(TElSSHKey KeyA, TElSSHKey KeyB)
		{
			// False unless both keys share FAlgorithm and both hold non-null TElPublicKeyMaterial.
			// The comparison is then delegated to Equals with true as its second argument. Only
			// the two arguments are read, not this instance.
			bool Result = false;
			if (KeyA.FAlgorithm != KeyB.FAlgorithm)
				return Result;

			if (KeyA.FKeyMaterial == null || KeyB.FKeyMaterial == null)
				return Result;

			if (!(KeyA.FKeyMaterial is TElPublicKeyMaterial) || !(KeyB.FKeyMaterial is TElPublicKeyMaterial))
				return Result;

			Result = KeyA.FKeyMaterial.Equals(KeyB.FKeyMaterial, true);
			return Result;
		}
	
		/// <summary>
		/// Keeps every value this key already has and fills each empty field from SourceKey.
		/// SourceKey must not be null, because its members are read unconditionally.
		/// </summary>
		internal void CopyMissingFieldsFrom(TElSSHKey SourceKey)
		{
			// The private and public flags come only from this key's own blobs, whatever SourceKey
			// holds.
			FIsPrivate = ((FKeyBlob != null) ? ((System.Array)FKeyBlob).Length : 0) > 0;
			FIsPublic = ((FPublicKeyBlob != null) ? ((System.Array)FPublicKeyBlob).Length : 0) > 0;
			if (((FComment != null) ? ((System.Array)FComment).Length : 0) == 0 && (SourceKey.Comment != null && (SourceKey.Comment.Length > 0)))
				FComment = SBBufferUtils.__Global.CloneArray(SourceKey.FComment);
			if (((FSubject != null) ? ((System.Array)FSubject).Length : 0) == 0 && (SourceKey.FSubject != null && ((System.Array)SourceKey.FSubject).Length > 0))
				FSubject = SBBufferUtils.__Global.CloneArray(SourceKey.FSubject);
			// Headers are copied with Assign only when this key has none, so existing headers are
			// never merged with SourceKey's.
			if (FHeaders.Count == 0 && (SourceKey.Headers.Count > 0))
				FHeaders.Assign(SourceKey.Headers);
			if ((FSKFlags == 0) && (SourceKey.FSKFlags != 0))
				FSKFlags = SourceKey.FSKFlags;
			if (((FSKHandle != null) ? ((System.Array)FSKHandle).Length : 0) == 0 && (SourceKey.FSKHandle != null && ((System.Array)SourceKey.FSKHandle).Length > 0))
				FSKHandle = SBBufferUtils.__Global.CloneArray(SourceKey.FSKHandle);
		}

		/// <summary>
		/// Bundles a key with an algorithm number and a parameter for that algorithm.
		/// </summary>
		internal struct KeyAlgorithmInfo
		{
			public int Algorithm;
			public TElSSHKey Key;
			public int AlgParam;
		}

		/// <summary>
		/// Bundles a key with a byte buffer and a size value.
		/// </summary>
		internal struct KeyBufferInfo
		{
			public TElSSHKey Key;
			public int Size;
			public byte[] Buffer;
		}

		/// <summary>
		/// Passed by ref to the static helpers here. EncodeKeyBlob reads the key's blob and
		/// algorithm from it and passes it on to dls.
		/// </summary>
		internal struct KeyPassphraseInfo
		{
			public TElSSHKey Key;
			public string Passphrase;
		}
	}
}
