/*
 * Implements EdDSA key generation, signing and verification for Ed25519 (plain, context and
 * prehash variants), Ed448 (plain and prehash) and a Goldilocks-style scheme over the 448-bit
 * group. Each public method checks buffer lengths first and throws EElBasicCryptoError with one of
 * the message constants when a length is wrong; malformed content found during verification
 * returns false instead. The hashing runs through TElHashFunction for Ed25519 and Goldilocks and
 * through the SBSHA3 SHAKE routines for Ed448. All point and scalar arithmetic is delegated to
 * SBEdMath. The methods keep no shared mutable state; each call builds and releases its own hash
 * state, and results are written into caller-supplied arrays.
 */
using System;
using SBBaseClasses;
using SBBufferUtils;
using SBConstants;
using SBCryptoProv;
using SBHashFunction;
using SBRandom;
using SBSHA3;
using SBUtils;
using SBEdMath;

namespace SBEdDSA
{
	/// <summary>
	/// Holds only constants and static methods. Callers allocate every key and signature buffer at
	/// the sizes given below, and the methods fill those buffers in place.
	/// </summary>
	public class __Global
	{
		/// <summary>
		/// Length in bytes of an Ed25519 private seed and of an encoded public key.
		/// </summary>
		public const int SB_ED25519_RAW_KEY_LENGTH = 32;

		/// <summary>
		/// An Ed25519 signature is the 32-byte encoded point R followed by the 32-byte scalar S.
		/// </summary>
		public const int SB_ED25519_SIGNATURE_LENGTH = 64;

		/// <summary>
		/// Ed448 private seeds and encoded public keys are 57 bytes each.
		/// </summary>
		public const int SB_ED448_RAW_KEY_LENGTH = 57;

		/// <summary>
		/// An Ed448 signature is 57 bytes of R followed by 57 bytes of S. The signing code writes
		/// only 56 bytes of S and sets the last byte to zero.
		/// </summary>
		public const int SB_ED448_SIGNATURE_LENGTH = 114;

		/// <summary>
		/// Raw scalar or field-element size used in the Goldilocks layout.
		/// </summary>
		public const int SB_GOLDILOCKS_RAW_KEY_LENGTH = 56;

		/// <summary>
		/// A Goldilocks public key is one 56-byte serialized field element.
		/// </summary>
		public const int SB_GOLDILOCKS_PUBLIC_KEY_LENGTH = 56;

		/// <summary>
		/// The 144-byte Goldilocks private key is laid out as the 56-byte scalar, the 56-byte
		/// public key, then the 32-byte proto seed at offset 112.
		/// </summary>
		public const int SB_GOLDILOCKS_PRIVATE_KEY_LENGTH = 144;

		/// <summary>
		/// A Goldilocks signature is the 56-byte serialized nonce point followed by the 56-byte
		/// scalar. The value 112 is also reused as the offset of the proto seed inside the private
		/// key.
		/// </summary>
		public const int SB_GOLDILOCKS_SIGNATURE_LENGTH = 112;

		/// <summary>
		/// Messages passed to EElBasicCryptoError when a caller supplies a buffer of the wrong size
		/// or a secret scalar that fails deserialization.
		/// </summary>
		public const string SEDDSABadKeyParamLength = "Bad key parameter length";

		public const string SEDDSABadPublicKeyParamLength = "Bad public key parameter length";

		public const string SEDDSABadSecretKeyParamLength = "Bad secret key parameter length";

		public const string SEDDSABadSignatureParamLength = "Bad signature parameter length";

		public const string SEDDSABadMessageHashLength = "Bad message hash length";

		public const string SEDDSABadContextParamLength = "Bad context parameter length";

		public const string SEDDSAInvalidSecretKey = "Invalid secret key";

		/// <summary>
		/// Domain prefix for Ed25519ctx. The trailing byte 0 marks the non-prehash variant. The
		/// prefix is followed in the hash by one context-length byte and the context.
		/// </summary>
		internal static readonly SBConstants.TByteArrayConst SB_ED25519_CTX_SEED = (SBConstants.TByteArrayConst) "SigEd25519 no Ed25519 collisions\0";

		/// <summary>
		/// Same prefix as the ctx seed, but the trailing byte 1 marks the prehash variant. Signer
		/// and verifier must pick the same one or signatures never match.
		/// </summary>
		internal static readonly SBConstants.TByteArrayConst SB_ED25519_PH_SEED = (SBConstants.TByteArrayConst) "SigEd25519 no Ed25519 collisions\u0001";

		/// <summary>
		/// Ed448 domain prefix for the non-prehash variant (trailing byte 0).
		/// </summary>
		internal static readonly SBConstants.TByteArrayConst SB_ED448_SEED = (SBConstants.TByteArrayConst) "SigEd448\0";

		/// <summary>
		/// Ed448 domain prefix for the prehash variant (trailing byte 1).
		/// </summary>
		internal static readonly SBConstants.TByteArrayConst SB_ED448_PH_SEED = (SBConstants.TByteArrayConst) "SigEd448\u0001";

		/// <summary>
		/// Hashed before the proto seed when deriving the Goldilocks secret scalar.
		/// </summary>
		internal static readonly SBConstants.TByteArrayConst SB_GOLDILOCKS_DERIVEPK_SEED = (SBConstants.TByteArrayConst) "derivepk";

		/// <summary>
		/// Hashed before the proto seed and the message when deriving the Goldilocks per-signature
		/// nonce.
		/// </summary>
		internal static readonly SBConstants.TByteArrayConst SB_GOLDILOCKS_SIGNONCE_SEED = (SBConstants.TByteArrayConst) "signonce";

		/// <summary>
		/// Produces a deterministic Ed25519 signature over Msg[StartIndex..StartIndex+Count). It
		/// expands the private seed, derives the nonce from the second half of the expansion and
		/// the message, and writes R then S into Signature[0..64). Bytes of Signature past 64 end
		/// up zero.
		/// </summary>
		public static void Ed25519_Sign(byte[] Msg, int StartIndex, int Count, byte[] PublicKey, byte[] PrivateKey, 
			byte[] Signature)
		{
			SBHashFunction.TElHashFunction Hash;
			byte[] HashResult;
			byte[] r;
			byte[] s;
			SBEdMath.TSBGroupElement25519_P3 R;
			R = new SBEdMath.TSBGroupElement25519_P3();
			// A null key counts as length 0, so both arrays must be non-null and exactly 32 bytes.
			if (((PrivateKey != null) ? ((Array) PrivateKey).Length : 0) != SB_ED25519_RAW_KEY_LENGTH || ((PublicKey != null) ? ((Array) PublicKey).Length : 0) != SB_ED25519_RAW_KEY_LENGTH)
				throw new SBBaseClasses.EElBasicCryptoError(SEDDSABadKeyParamLength);
			// Oversized signature buffers are accepted. Only the first 64 bytes carry the
			// signature, and the rest is cleared by the fill below.
			if (((Signature != null) ? ((Array) Signature).Length : 0) < SB_ED25519_SIGNATURE_LENGTH)
				throw new SBBaseClasses.EElBasicCryptoError(SEDDSABadSignatureParamLength);
			SBBufferUtils.__Global.FillByteArray(Signature, 0, ((Signature != null) ? ((Array) Signature).Length : 0), (byte) 0);
			// Every Ed25519 and Goldilocks routine in this file creates its hash with the same
			// algorithm identifier 28934 and no crypto provider. The code relies on its output
			// being at least 64 bytes, because bytes 32..63 are read as the nonce prefix.
			Hash = new SBHashFunction.TElHashFunction(28934, (SBCryptoProv.TElCustomCryptoProvider) null);
			try
			{
				// Expands the seed. Bytes 0..31 become the secret scalar after clamping, and bytes
				// 32..63 feed the nonce.
				Hash.Update(PrivateKey);
				HashResult = Hash.Finish();
				// Clamping clears the low three bits of byte 0 and the top two bits of byte 31,
				// then sets bit 6 of byte 31 by ORing in the constant's value 64 (0x40). For
				// example, 0xFF becomes 0xF8 in byte 0 and 0x7F in byte 31.
				HashResult[0] = (byte) ((int) HashResult[0] & 0xF8);
				HashResult[31] = (byte) (((int) HashResult[31] & 0x3F) | SB_ED25519_SIGNATURE_LENGTH);
				// The hash object is reused, so Reset must come between uses. Otherwise the next
				// digest would include the key bytes.
				Hash.Reset();
				// Nonce input is the second half of the expanded seed followed by the message. The
				// same key and message therefore always give the same nonce.
				Hash.Update(HashResult, SB_ED25519_RAW_KEY_LENGTH, SB_ED25519_RAW_KEY_LENGTH);
				Hash.Update(Msg, StartIndex, Count);
				r = Hash.Finish();
				// The 64-byte digest is reduced in place to a scalar before it is used as a
				// multiplier.
				SBEdMath.__Global.SC25519_Reduce(r);
				SBEdMath.__Global.GE25519_ScalarMultFixedBase(ref R, r);
				// The encoding of the nonce point fills Signature[0..32). That half must be
				// written before the challenge hash below reads it.
				SBEdMath.__Global.GE25519_P3_ToBytes(Signature, R);
				Hash.Reset();
				// The challenge hashes R, the public key and the message in that order. The
				// verifier hashes the same three inputs, so the order must match.
				Hash.Update(Signature, 0, SB_ED25519_RAW_KEY_LENGTH);
				Hash.Update(PublicKey, 0, SB_ED25519_RAW_KEY_LENGTH);
				Hash.Update(Msg, StartIndex, Count);
				s = Hash.Finish();
				SBEdMath.__Global.SC25519_Reduce(s);
				// Combines the reduced challenge, the clamped scalar in HashResult and the nonce
				// r, and writes the S half at offset 32.
				SBEdMath.__Global.SC25519_MulAdd(Signature, SB_ED25519_RAW_KEY_LENGTH, s, HashResult, r);
			}
			finally
			{
				// Releases the hash object even when an exception leaves the try block. FreeAndNil
				// takes a ref object, so the field goes through an object-typed copy and is read
				// back, which leaves Hash null.
				object copyOfHash = Hash;
				SBUtils.__Global.FreeAndNil(ref copyOfHash);
				Hash = (SBHashFunction.TElHashFunction) copyOfHash;
			}
		}

		/// <summary>
		/// Ed25519ctx signing. It follows Ed25519_Sign but prefixes both the nonce hash and the
		/// challenge hash with the ctx seed, one context-length byte and the context itself.
		/// </summary>
		public static void Ed25519ctx_Sign(byte[] Msg, int StartIndex, int Count, byte[] Context, byte[] PublicKey, 
			byte[] PrivateKey, byte[] Signature)
		{
			SBHashFunction.TElHashFunction Hash;
			byte[] HashResult;
			byte[] r;
			byte[] s;
			byte[] be448Value;
			SBEdMath.TSBGroupElement25519_P3 R;
			R = new SBEdMath.TSBGroupElement25519_P3();
			if (((PrivateKey != null) ? ((Array) PrivateKey).Length : 0) != SB_ED25519_RAW_KEY_LENGTH || ((PublicKey != null) ? ((Array) PublicKey).Length : 0) != SB_ED25519_RAW_KEY_LENGTH)
				throw new SBBaseClasses.EElBasicCryptoError(SEDDSABadKeyParamLength);
			// Ed25519ctx requires a non-empty context; null and zero-length contexts are rejected.
			// The 255 upper bound lets the length fit in the single byte hashed below.
			if (((Context != null) ? ((Array) Context).Length : 0) == 0 || ((Context != null) ? ((Array) Context).Length : 0) > 255)
				throw new SBBaseClasses.EElBasicCryptoError(SEDDSABadContextParamLength);
			if (((Signature != null) ? ((Array) Signature).Length : 0) < SB_ED25519_SIGNATURE_LENGTH)
				throw new SBBaseClasses.EElBasicCryptoError(SEDDSABadSignatureParamLength);
			SBBufferUtils.__Global.FillByteArray(Signature, 0, ((Signature != null) ? ((Array) Signature).Length : 0), (byte) 0);
			Hash = new SBHashFunction.TElHashFunction(28934, (SBCryptoProv.TElCustomCryptoProvider) null);
			try
			{
				Hash.Update(PrivateKey);
				HashResult = Hash.Finish();
				HashResult[0] = (byte) ((int) HashResult[0] & 0xF8);
				HashResult[31] = (byte) (((int) HashResult[31] & 0x3F) | SB_ED25519_SIGNATURE_LENGTH);
				Hash.Reset();
				Hash.Update((byte[])SB_ED25519_CTX_SEED);
				// Here r holds the one-byte context length (a 5-byte context yields the byte
				// 0x05), not a nonce. The nonce is kept in s, and the challenge in be448Value.
				r = SBBufferUtils.__Global.GetByteArrayFromByte((byte) ((Context != null) ? ((Array) Context).Length : 0));
				Hash.Update(r);
				Hash.Update(Context);
				// After the domain prefix come the second half of the expanded seed and then the
				// message, mirroring the plain variant.
				Hash.Update(HashResult, SB_ED25519_RAW_KEY_LENGTH, SB_ED25519_RAW_KEY_LENGTH);
				Hash.Update(Msg, StartIndex, Count);
				s = Hash.Finish();
				SBEdMath.__Global.SC25519_Reduce(s);
				// The reduced nonce s multiplies the base point, and the encoding of the result
				// becomes the R half of the signature.
				SBEdMath.__Global.GE25519_ScalarMultFixedBase(ref R, s);
				SBEdMath.__Global.GE25519_P3_ToBytes(Signature, R);
				Hash.Reset();
				// The challenge repeats the same domain prefix, reusing the length byte in r,
				// before R, the public key and the message.
				Hash.Update((byte[])SB_ED25519_CTX_SEED);
				Hash.Update(r);
				Hash.Update(Context);
				Hash.Update(Signature, 0, SB_ED25519_RAW_KEY_LENGTH);
				Hash.Update(PublicKey, 0, SB_ED25519_RAW_KEY_LENGTH);
				Hash.Update(Msg, StartIndex, Count);
				be448Value = Hash.Finish();
				SBEdMath.__Global.SC25519_Reduce(be448Value);
				// The nonce is passed as s here because r was reused for the length byte.
				SBEdMath.__Global.SC25519_MulAdd(Signature, SB_ED25519_RAW_KEY_LENGTH, be448Value, HashResult, s);
			}
			finally
			{
				object copyOfHash = Hash;
				SBUtils.__Global.FreeAndNil(ref copyOfHash);
				Hash = (SBHashFunction.TElHashFunction) copyOfHash;
			}
		}

		/// <summary>
		/// Ed25519ph signing. The message is first reduced to a 64-byte prehash phm, either
		/// computed here with the same hash or supplied by the caller, and phm takes the message's
		/// place in both the nonce and challenge hashes.
		/// </summary>
		public static void Ed25519ph_Sign(byte[] Msg, int StartIndex, int Count, bool MsgIsHash, byte[] Context, 
			byte[] PublicKey, byte[] PrivateKey, byte[] Signature)
		{
			SBHashFunction.TElHashFunction Hash;
			byte[] HashResult;
			byte[] r;
			byte[] s;
			byte[] phm;
			byte[] be448Value;
			SBEdMath.TSBGroupElement25519_P3 R;
			R = new SBEdMath.TSBGroupElement25519_P3();
			phm = null;
			if (((PrivateKey != null) ? ((Array) PrivateKey).Length : 0) != SB_ED25519_RAW_KEY_LENGTH || ((PublicKey != null) ? ((Array) PublicKey).Length : 0) != SB_ED25519_RAW_KEY_LENGTH)
				throw new SBBaseClasses.EElBasicCryptoError(SEDDSABadKeyParamLength);
			// Unlike Ed25519ctx, an empty or null context is allowed here; it hashes as a zero
			// length byte with no context bytes.
			if (((Context != null) ? ((Array) Context).Length : 0) > 255)
				throw new SBBaseClasses.EElBasicCryptoError(SEDDSABadContextParamLength);
			if (((Signature != null) ? ((Array) Signature).Length : 0) < SB_ED25519_SIGNATURE_LENGTH)
				throw new SBBaseClasses.EElBasicCryptoError(SEDDSABadSignatureParamLength);
			SBBufferUtils.__Global.FillByteArray(Signature, 0, ((Signature != null) ? ((Array) Signature).Length : 0), (byte) 0);
			Hash = new SBHashFunction.TElHashFunction(28934, (SBCryptoProv.TElCustomCryptoProvider) null);
			try
			{
				// When the caller passes a precomputed digest, it must be exactly 64 bytes, which
				// is checked against the 64-valued signature-length constant. It is copied so that
				// phm owns its bytes.
				if (MsgIsHash)
				{
					if (Count != SB_ED25519_SIGNATURE_LENGTH)
						throw new SBBaseClasses.EElBasicCryptoError(SEDDSABadMessageHashLength);
					SBUtils.__Global.SetLength(ref phm, Count);
					SBBufferUtils.__Global.SBMove(Msg, StartIndex, phm, 0, Count);
				}
				else
				{
					// Computes the prehash with the same hash object. The Reset afterwards is
					// required before the key expansion reuses it.
					Hash.Update(Msg, StartIndex, Count);
					phm = Hash.Finish();
					Hash.Reset();
				}
				Hash.Update(PrivateKey);
				HashResult = Hash.Finish();
				HashResult[0] = (byte) ((int) HashResult[0] & 0xF8);
				HashResult[31] = (byte) (((int) HashResult[31] & 0x3F) | SB_ED25519_SIGNATURE_LENGTH);
				Hash.Reset();
				Hash.Update((byte[])SB_ED25519_PH_SEED);
				r = SBBufferUtils.__Global.GetByteArrayFromByte((byte) ((Context != null) ? ((Array) Context).Length : 0));
				Hash.Update(r);
				Hash.Update(Context);
				Hash.Update(HashResult, SB_ED25519_RAW_KEY_LENGTH, SB_ED25519_RAW_KEY_LENGTH);
				// The prehash, not the raw message, goes into the nonce hash.
				Hash.Update(phm);
				s = Hash.Finish();
				SBEdMath.__Global.SC25519_Reduce(s);
				SBEdMath.__Global.GE25519_ScalarMultFixedBase(ref R, s);
				SBEdMath.__Global.GE25519_P3_ToBytes(Signature, R);
				Hash.Reset();
				Hash.Update((byte[])SB_ED25519_PH_SEED);
				Hash.Update(r);
				Hash.Update(Context);
				Hash.Update(Signature, 0, SB_ED25519_RAW_KEY_LENGTH);
				Hash.Update(PublicKey, 0, SB_ED25519_RAW_KEY_LENGTH);
				// The challenge also ends with phm, so the verifier must prehash the message
				// identically.
				Hash.Update(phm);
				be448Value = Hash.Finish();
				SBEdMath.__Global.SC25519_Reduce(be448Value);
				SBEdMath.__Global.SC25519_MulAdd(Signature, SB_ED25519_RAW_KEY_LENGTH, be448Value, HashResult, s);
			}
			finally
			{
				object copyOfHash = Hash;
				SBUtils.__Global.FreeAndNil(ref copyOfHash);
				Hash = (SBHashFunction.TElHashFunction) copyOfHash;
			}
		}

		/// <summary>
		/// Verifies an Ed25519 signature. Wrong buffer lengths throw. A bad public key, a
		/// non-canonical top of S or a mismatch returns false.
		/// </summary>
		public static bool Ed25519_Verify(byte[] Msg, int StartIndex, int Count, byte[] PublicKey, byte[] Signature)
		{
			bool result;
			SBHashFunction.TElHashFunction Hash;
			SBEdMath.TSBGroupElement25519_P3 A;
			A = new SBEdMath.TSBGroupElement25519_P3();
			SBEdMath.TSBGroupElement25519_P2 R;
			R = new SBEdMath.TSBGroupElement25519_P2();
			byte[] hRAM;
			byte[] RCheck;
			byte[] SBytes;
			hRAM = null;
			RCheck = null;
			SBytes = null;
			if (((PublicKey != null) ? ((Array) PublicKey).Length : 0) != SB_ED25519_RAW_KEY_LENGTH)
				throw new SBBaseClasses.EElBasicCryptoError(SEDDSABadPublicKeyParamLength);
			// Verification requires exactly 64 bytes, whereas signing accepts a larger output
			// buffer.
			if (((Signature != null) ? ((Array) Signature).Length : 0) != SB_ED25519_SIGNATURE_LENGTH)
				throw new SBBaseClasses.EElBasicCryptoError(SEDDSABadSignatureParamLength);
			Hash = new SBHashFunction.TElHashFunction(28934, (SBCryptoProv.TElCustomCryptoProvider) null);
			try
			{
				// Rejects when any of the top three bits of the last S byte are set. The public
				// key must also decode through GE25519_FromBytes_Negative_Vartime, and a false
				// return rejects before any hashing.
				if (((Signature[63] & 0xE0) != 0) || !SBEdMath.__Global.GE25519_FromBytes_Negative_Vartime(ref A, PublicKey))
				{
					result = false;
					return result;
				}
				// Copies the S half, Signature[32..64), into its own 32-byte array for the scalar
				// multiplication.
				SBUtils.__Global.SetLength(ref SBytes, SB_ED25519_RAW_KEY_LENGTH);
				SBBufferUtils.__Global.SBMove(Signature, SB_ED25519_RAW_KEY_LENGTH, SBytes, 0, SB_ED25519_RAW_KEY_LENGTH);
				// Recomputes the challenge from R, the public key and the message in the same
				// order the signer used.
				Hash.Update(Signature, 0, SB_ED25519_RAW_KEY_LENGTH);
				Hash.Update(PublicKey, 0, SB_ED25519_RAW_KEY_LENGTH);
				Hash.Update(Msg, StartIndex, Count);
				hRAM = Hash.Finish();
				SBEdMath.__Global.SC25519_Reduce(hRAM);
				// Runs the double scalar multiplication on the challenge, the decoded key A and
				// the S half. The vartime routine only handles public data here.
				SBEdMath.__Global.GE25519_Double_ScalarMult_Vartime(ref R, hRAM, A, SBytes);
				SBUtils.__Global.SetLength(ref RCheck, SB_ED25519_RAW_KEY_LENGTH);
				SBEdMath.__Global.GE25519_ToBytes(RCheck, R);
				// Valid exactly when the encoding of the computed point matches the signature's R
				// half byte for byte.
				result = SBBufferUtils.__Global.CompareMem(RCheck, 0, Signature, 0, SB_ED25519_RAW_KEY_LENGTH);
				return result;
			}
			finally
			{
				object copyOfHash = Hash;
				SBUtils.__Global.FreeAndNil(ref copyOfHash);
				Hash = (SBHashFunction.TElHashFunction) copyOfHash;
			}
		}

		/// <summary>
		/// Ed25519ctx verification. It matches Ed25519_Verify except that the challenge is prefixed
		/// by the ctx seed, the context-length byte and the context.
		/// </summary>
		public static bool Ed25519ctx_Verify(byte[] Msg, int StartIndex, int Count, byte[] Context, byte[] PublicKey, 
			byte[] Signature)
		{
			bool result;
			SBHashFunction.TElHashFunction Hash;
			SBEdMath.TSBGroupElement25519_P3 A;
			A = new SBEdMath.TSBGroupElement25519_P3();
			SBEdMath.TSBGroupElement25519_P2 R;
			R = new SBEdMath.TSBGroupElement25519_P2();
			byte[] hRAM;
			byte[] RCheck;
			byte[] SBytes;
			hRAM = null;
			RCheck = null;
			SBytes = null;
			if (((PublicKey != null) ? ((Array) PublicKey).Length : 0) != SB_ED25519_RAW_KEY_LENGTH)
				throw new SBBaseClasses.EElBasicCryptoError(SEDDSABadPublicKeyParamLength);
			if (((Signature != null) ? ((Array) Signature).Length : 0) != SB_ED25519_SIGNATURE_LENGTH)
				throw new SBBaseClasses.EElBasicCryptoError(SEDDSABadSignatureParamLength);
			// Same 1..255-byte context rule as Ed25519ctx_Sign. A signature made with an empty
			// context cannot exist for this variant.
			if (((Context != null) ? ((Array) Context).Length : 0) == 0 || ((Context != null) ? ((Array) Context).Length : 0) > 255)
				throw new SBBaseClasses.EElBasicCryptoError(SEDDSABadContextParamLength);
			Hash = new SBHashFunction.TElHashFunction(28934, (SBCryptoProv.TElCustomCryptoProvider) null);
			try
			{
				if (((Signature[63] & 0xE0) != 0) || !SBEdMath.__Global.GE25519_FromBytes_Negative_Vartime(ref A, PublicKey))
				{
					result = false;
					return result;
				}
				SBUtils.__Global.SetLength(ref SBytes, SB_ED25519_RAW_KEY_LENGTH);
				SBBufferUtils.__Global.SBMove(Signature, SB_ED25519_RAW_KEY_LENGTH, SBytes, 0, SB_ED25519_RAW_KEY_LENGTH);
				// The domain prefix must match the signer's byte for byte, or the recomputed point
				// differs and the result is false.
				Hash.Update((byte[])SB_ED25519_CTX_SEED);
				Hash.Update(SBBufferUtils.__Global.GetByteArrayFromByte((byte) ((Context != null) ? ((Array) Context).Length : 0)));
				Hash.Update(Context);
				Hash.Update(Signature, 0, SB_ED25519_RAW_KEY_LENGTH);
				Hash.Update(PublicKey, 0, SB_ED25519_RAW_KEY_LENGTH);
				Hash.Update(Msg, StartIndex, Count);
				hRAM = Hash.Finish();
				SBEdMath.__Global.SC25519_Reduce(hRAM);
				SBEdMath.__Global.GE25519_Double_ScalarMult_Vartime(ref R, hRAM, A, SBytes);
				SBUtils.__Global.SetLength(ref RCheck, SB_ED25519_RAW_KEY_LENGTH);
				SBEdMath.__Global.GE25519_ToBytes(RCheck, R);
				result = SBBufferUtils.__Global.CompareMem(RCheck, 0, Signature, 0, SB_ED25519_RAW_KEY_LENGTH);
				return result;
			}
			finally
			{
				object copyOfHash = Hash;
				SBUtils.__Global.FreeAndNil(ref copyOfHash);
				Hash = (SBHashFunction.TElHashFunction) copyOfHash;
			}
		}

		/// <summary>
		/// Ed25519ph verification. The message is prehashed or taken as a 64-byte digest, exactly
		/// as in Ed25519ph_Sign, before the usual point check.
		/// </summary>
		public static bool Ed25519ph_Verify(byte[] Msg, int StartIndex, int Count, bool MsgIsHash, byte[] Context, 
			byte[] PublicKey, byte[] Signature)
		{
			bool result;
			SBHashFunction.TElHashFunction Hash;
			SBEdMath.TSBGroupElement25519_P3 A;
			A = new SBEdMath.TSBGroupElement25519_P3();
			SBEdMath.TSBGroupElement25519_P2 R;
			R = new SBEdMath.TSBGroupElement25519_P2();
			byte[] hRAM;
			byte[] RCheck;
			byte[] SBytes;
			byte[] phm;
			// Preset to false so the early return on a bad S byte or an undecodable key reports
			// failure.
			result = false;
			hRAM = null;
			RCheck = null;
			SBytes = null;
			phm = null;
			if (((PublicKey != null) ? ((Array) PublicKey).Length : 0) != SB_ED25519_RAW_KEY_LENGTH)
				throw new SBBaseClasses.EElBasicCryptoError(SEDDSABadPublicKeyParamLength);
			if (((Signature != null) ? ((Array) Signature).Length : 0) != SB_ED25519_SIGNATURE_LENGTH)
				throw new SBBaseClasses.EElBasicCryptoError(SEDDSABadSignatureParamLength);
			if (((Context != null) ? ((Array) Context).Length : 0) > 255)
				throw new SBBaseClasses.EElBasicCryptoError(SEDDSABadContextParamLength);
			Hash = new SBHashFunction.TElHashFunction(28934, (SBCryptoProv.TElCustomCryptoProvider) null);
			try
			{
				if (((Signature[63] & 0xE0) != 0) || !SBEdMath.__Global.GE25519_FromBytes_Negative_Vartime(ref A, PublicKey))
				{
					return result;
				}
				// A supplied digest whose Count is not 64 throws rather than returning false. This
				// check runs only after the key and S-byte checks pass.
				if (MsgIsHash)
				{
					if (Count != SB_ED25519_SIGNATURE_LENGTH)
						throw new SBBaseClasses.EElBasicCryptoError(SEDDSABadMessageHashLength);
					SBUtils.__Global.SetLength(ref phm, Count);
					SBBufferUtils.__Global.SBMove(Msg, StartIndex, phm, 0, Count);
				}
				else
				{
					// The prehash uses the same hash object, and the Reset makes the following
					// challenge start fresh.
					Hash.Update(Msg, StartIndex, Count);
					phm = Hash.Finish();
					Hash.Reset();
				}
				SBUtils.__Global.SetLength(ref SBytes, SB_ED25519_RAW_KEY_LENGTH);
				SBBufferUtils.__Global.SBMove(Signature, SB_ED25519_RAW_KEY_LENGTH, SBytes, 0, SB_ED25519_RAW_KEY_LENGTH);
				Hash.Update((byte[])SB_ED25519_PH_SEED);
				Hash.Update(SBBufferUtils.__Global.GetByteArrayFromByte((byte) ((Context != null) ? ((Array) Context).Length : 0)));
				Hash.Update(Context);
				Hash.Update(Signature, 0, SB_ED25519_RAW_KEY_LENGTH);
				Hash.Update(PublicKey, 0, SB_ED25519_RAW_KEY_LENGTH);
				// The challenge ends with the prehash rather than the message, matching
				// Ed25519ph_Sign.
				Hash.Update(phm);
				hRAM = Hash.Finish();
				SBEdMath.__Global.SC25519_Reduce(hRAM);
				SBEdMath.__Global.GE25519_Double_ScalarMult_Vartime(ref R, hRAM, A, SBytes);
				SBUtils.__Global.SetLength(ref RCheck, SB_ED25519_RAW_KEY_LENGTH);
				SBEdMath.__Global.GE25519_ToBytes(RCheck, R);
				result = SBBufferUtils.__Global.CompareMem(RCheck, 0, Signature, 0, SB_ED25519_RAW_KEY_LENGTH);
				return result;
			}
			finally
			{
				object copyOfHash = Hash;
				SBUtils.__Global.FreeAndNil(ref copyOfHash);
				Hash = (SBHashFunction.TElHashFunction) copyOfHash;
			}
		}

		/// <summary>
		/// Derives the Ed25519 public key by hashing the 32-byte seed, clamping the expansion as
		/// the signing routines do, multiplying the base point by it and encoding the result into
		/// PublicKey.
		/// </summary>
		public static void Ed25519_DerivePublicFromPrivateKey(byte[] PrivateKey, byte[] PublicKey)
		{
			SBHashFunction.TElHashFunction Hash;
			byte[] HashResult;
			SBEdMath.TSBGroupElement25519_P3 R;
			R = new SBEdMath.TSBGroupElement25519_P3();
			if (((PrivateKey != null) ? ((Array) PrivateKey).Length : 0) != SB_ED25519_RAW_KEY_LENGTH || ((PublicKey != null) ? ((Array) PublicKey).Length : 0) != SB_ED25519_RAW_KEY_LENGTH)
				throw new SBBaseClasses.EElBasicCryptoError(SEDDSABadKeyParamLength);
			Hash = new SBHashFunction.TElHashFunction(28934, (SBCryptoProv.TElCustomCryptoProvider) null);
			try
			{
				Hash.Update(PrivateKey);
				HashResult = Hash.Finish();
				HashResult[0] = (byte) ((int) HashResult[0] & 0xF8);
				HashResult[31] = (byte) (((int) HashResult[31] & 0x3F) | SB_ED25519_SIGNATURE_LENGTH);
				// The clamped expansion is passed as the scalar. The same clamping appears in
				// every Ed25519 signing routine, so derived keys match the scalar used when
				// signing.
				SBEdMath.__Global.GE25519_ScalarMultFixedBase(ref R, HashResult);
				SBEdMath.__Global.GE25519_P3_ToBytes(PublicKey, R);
			}
			finally
			{
				object copyOfHash = Hash;
				SBUtils.__Global.FreeAndNil(ref copyOfHash);
				Hash = (SBHashFunction.TElHashFunction) copyOfHash;
			}
		}

		/// <summary>
		/// Fills PrivateKey with 32 random bytes and then derives PublicKey from them. Both arrays
		/// must already be 32 bytes long and are overwritten.
		/// </summary>
		public static void Ed25519_GenerateKeys(byte[] PublicKey, byte[] PrivateKey)
		{
			if (((PrivateKey != null) ? ((Array) PrivateKey).Length : 0) != SB_ED25519_RAW_KEY_LENGTH || ((PublicKey != null) ? ((Array) PublicKey).Length : 0) != SB_ED25519_RAW_KEY_LENGTH)
				throw new SBBaseClasses.EElBasicCryptoError(SEDDSABadKeyParamLength);
			SBRandom.__Global.SBRndGenerate(PrivateKey, 0, SB_ED25519_RAW_KEY_LENGTH);
			__Global.Ed25519_DerivePublicFromPrivateKey(PrivateKey, PublicKey);
		}

		/// <summary>
		/// Deterministic Ed448 signing with an optional context of up to 255 bytes. It uses SHAKE
		/// expansions of 114 bytes, 14-word scalars and a fixed-base table, and writes R into the
		/// first 57 bytes, S into the next 56, and 0 into the last byte.
		/// </summary>
		public static void Ed448_Sign(byte[] Msg, int StartIndex, int Count, byte[] Context, byte[] PublicKey, 
			byte[] PrivateKey, byte[] Signature)
		{
			SBSHA3.TSHA3Context SHAContext;
			uint[] s;
			uint[] rh;
			uint[] r;
			SBEdMath.TSBGroupElement448_Extensible R;
			byte[] HashResult;
			byte[] HashBuffer;
			byte[] SBuffer;
			byte[] contextBuffer;
			SBSHA3.TSHA3Context emptySHAContext;
			emptySHAContext = new SBSHA3.TSHA3Context();
			SHAContext = emptySHAContext;
			s = null;
			rh = null;
			r = null;
			SBEdMath.TSBGroupElement448_Extensible emptyTSBGroupElement448_Extensible;
			emptyTSBGroupElement448_Extensible = new SBEdMath.TSBGroupElement448_Extensible();
			R = emptyTSBGroupElement448_Extensible;
			HashBuffer = null;
			SBuffer = null;
			contextBuffer = null;
			if (((PrivateKey != null) ? ((Array) PrivateKey).Length : 0) != SB_ED448_RAW_KEY_LENGTH || ((PublicKey != null) ? ((Array) PublicKey).Length : 0) != SB_ED448_RAW_KEY_LENGTH)
				throw new SBBaseClasses.EElBasicCryptoError(SEDDSABadKeyParamLength);
			if (((Context != null) ? ((Array) Context).Length : 0) > 255)
				throw new SBBaseClasses.EElBasicCryptoError(SEDDSABadContextParamLength);
			// The signature buffer must be exactly 114 bytes here, unlike the Ed25519 signers.
			if (((Signature != null) ? ((Array) Signature).Length : 0) != SB_ED448_SIGNATURE_LENGTH)
				throw new SBBaseClasses.EElBasicCryptoError(SEDDSABadSignatureParamLength);
			SBBufferUtils.__Global.FillByteArray(Signature, 0, ((Signature != null) ? ((Array) Signature).Length : 0), (byte) 0);
			// The private seed is expanded by the SHAKE routine initialised with parameter 32 into
			// 114 bytes. Bytes 0..56 hold the secret scalar, and bytes 57..113 are the nonce
			// prefix.
			SBSHA3.__Global.InitializeSHA3(ref SHAContext, 32);
			SBSHA3.__Global.HashSHA3(ref SHAContext, PrivateKey, 0, SB_ED448_RAW_KEY_LENGTH);
			HashResult = SBSHA3.__Global.FinalizeSHAKE(ref SHAContext, SB_ED448_SIGNATURE_LENGTH);
			// Clamping clears the two low bits of byte 0 and sets the top bit of byte 55. For
			// example, 0x03 becomes 0x00 in byte 0, and 0x00 becomes 0x80 in byte 55.
			HashResult[0] = (byte) ((int) HashResult[0] & 0xFC);
			HashResult[55] = (byte) ((int) HashResult[55] | 0x80);
			SBUtils.__Global.SetLength(ref s, 14);
			// Converts the clamped expansion into the 14-word scalar s used in the final
			// combination.
			SBEdMath.__Global.SC448_BarrettDeserialize(ref s, HashResult);
			SBSHA3.__Global.InitializeSHA3(ref SHAContext, 32);
			// Domain prefix: the Ed448 seed string, one context-length byte, then the context
			// (null hashes as zero bytes). contextBuffer is kept for the challenge hash.
			SBSHA3.__Global.HashSHA3(ref SHAContext, (byte[])SB_ED448_SEED, 0, SB_ED448_SEED.Length());
			contextBuffer = SBBufferUtils.__Global.GetByteArrayFromByte((byte) ((Context != null) ? ((Array) Context).Length : 0));
			SBSHA3.__Global.HashSHA3(ref SHAContext, contextBuffer, 0, ((contextBuffer != null) ? ((Array) contextBuffer).Length : 0));
			SBSHA3.__Global.HashSHA3(ref SHAContext, Context, 0, ((Context != null) ? ((Array) Context).Length : 0));
			// The 57-byte nonce prefix starts at offset 57 of the expansion and is followed by the
			// message.
			SBSHA3.__Global.HashSHA3(ref SHAContext, HashResult, SB_ED448_RAW_KEY_LENGTH, SB_ED448_RAW_KEY_LENGTH);
			SBSHA3.__Global.HashSHA3(ref SHAContext, Msg, StartIndex, Count);
			HashBuffer = SBSHA3.__Global.FinalizeSHAKE(ref SHAContext, SB_ED448_SIGNATURE_LENGTH);
			SBUtils.__Global.SetLength(ref rh, 14);
			// The 114-byte digest is deserialized with reduction into the nonce scalar rh.
			SBEdMath.__Global.SC448_BarrettDeserializeAndReduce(ref rh, HashBuffer, ((HashBuffer != null) ? ((Array) HashBuffer).Length : 0));
			SBEdMath.__Global.GE448_ScalarMultFixedBase(ref R, rh, SBEdMath.TElFixedBaseTable448.GetInstance());
			// The encoded nonce point fills Signature[0..57), which the challenge hash below reads
			// back.
			SBEdMath.__Global.GE448_Extensible_ToBytes(Signature, R);
			// Challenge hash: the same domain prefix, then R, the public key and the message,
			// finalized to 114 bytes and reduced into r.
			SBSHA3.__Global.InitializeSHA3(ref SHAContext, 32);
			SBSHA3.__Global.HashSHA3(ref SHAContext, (byte[])SB_ED448_SEED, 0, SB_ED448_SEED.Length());
			SBSHA3.__Global.HashSHA3(ref SHAContext, contextBuffer, 0, ((contextBuffer != null) ? ((Array) contextBuffer).Length : 0));
			SBSHA3.__Global.HashSHA3(ref SHAContext, Context, 0, ((Context != null) ? ((Array) Context).Length : 0));
			SBSHA3.__Global.HashSHA3(ref SHAContext, Signature, 0, SB_ED448_RAW_KEY_LENGTH);
			SBSHA3.__Global.HashSHA3(ref SHAContext, PublicKey, 0, SB_ED448_RAW_KEY_LENGTH);
			SBSHA3.__Global.HashSHA3(ref SHAContext, Msg, StartIndex, Count);
			HashResult = SBSHA3.__Global.FinalizeSHAKE(ref SHAContext, SB_ED448_SIGNATURE_LENGTH);
			SBUtils.__Global.SetLength(ref r, 14);
			SBEdMath.__Global.SC448_BarrettDeserializeAndReduce(ref r, HashResult, ((HashResult != null) ? ((Array) HashResult).Length : 0));
			// Combines the challenge r and the secret s with the nonce held in rh, and leaves the
			// resulting S scalar in rh.
			SBEdMath.__Global.SC448_BarrettMulOrMac(ref rh, 14, r, 14, s, 14, 4294967295u);
			SBUtils.__Global.SetLength(ref SBuffer, 56);
			// S is serialized to 56 bytes and placed at offset 57, so it occupies
			// Signature[57..113).
			SBEdMath.__Global.SC448_BarrettSerialize(ref SBuffer, rh, 56);
			SBBufferUtils.__Global.SBMove(SBuffer, 0, Signature, SB_ED448_RAW_KEY_LENGTH, 56);
			// The final byte of S is zero. Ed448_Verify rejects any signature whose byte 113 is
			// not zero.
			Signature[113] = 0;
		}

		/// <summary>
		/// Ed448ph signing. Same flow as Ed448_Sign, but the prehash seed replaces the plain seed
		/// and a 64-byte prehash replaces the message in both the nonce and challenge hashes.
		/// </summary>
		public static void Ed448ph_Sign(byte[] Msg, int StartIndex, int Count, bool MsgIsHash, byte[] Context, 
			byte[] PublicKey, byte[] PrivateKey, byte[] Signature)
		{
			SBSHA3.TSHA3Context SHAContext;
			uint[] s;
			uint[] rh;
			uint[] r;
			SBEdMath.TSBGroupElement448_Extensible R;
			byte[] HashResult;
			byte[] HashBuffer;
			byte[] SBuffer;
			byte[] phm;
			byte[] contextBuffer;
			SBSHA3.TSHA3Context emptySHAContext;
			emptySHAContext = new SBSHA3.TSHA3Context();
			SHAContext = emptySHAContext;
			s = null;
			rh = null;
			r = null;
			SBEdMath.TSBGroupElement448_Extensible emptyTSBGroupElement448_Extensible;
			emptyTSBGroupElement448_Extensible = new SBEdMath.TSBGroupElement448_Extensible();
			R = emptyTSBGroupElement448_Extensible;
			HashBuffer = null;
			SBuffer = null;
			phm = null;
			contextBuffer = null;
			if (((PrivateKey != null) ? ((Array) PrivateKey).Length : 0) != SB_ED448_RAW_KEY_LENGTH || ((PublicKey != null) ? ((Array) PublicKey).Length : 0) != SB_ED448_RAW_KEY_LENGTH)
				throw new SBBaseClasses.EElBasicCryptoError(SEDDSABadKeyParamLength);
			if (((Context != null) ? ((Array) Context).Length : 0) > 255)
				throw new SBBaseClasses.EElBasicCryptoError(SEDDSABadContextParamLength);
			if (((Signature != null) ? ((Array) Signature).Length : 0) != SB_ED448_SIGNATURE_LENGTH)
				throw new SBBaseClasses.EElBasicCryptoError(SEDDSABadSignatureParamLength);
			SBBufferUtils.__Global.FillByteArray(Signature, 0, ((Signature != null) ? ((Array) Signature).Length : 0), (byte) 0);
			// A caller-supplied digest must be exactly 64 bytes, which is checked against the
			// 64-valued Ed25519 signature-length constant. Otherwise the message is hashed here by
			// a SHAKE expansion to 64 bytes.
			if (MsgIsHash)
			{
				if (Count != SB_ED25519_SIGNATURE_LENGTH)
					throw new SBBaseClasses.EElBasicCryptoError(SEDDSABadMessageHashLength);
				SBUtils.__Global.SetLength(ref phm, Count);
				SBBufferUtils.__Global.SBMove(Msg, StartIndex, phm, 0, Count);
			}
			else
			{
				SBSHA3.__Global.InitializeSHA3(ref SHAContext, 32);
				SBSHA3.__Global.HashSHA3(ref SHAContext, Msg, StartIndex, Count);
				phm = SBSHA3.__Global.FinalizeSHAKE(ref SHAContext, SB_ED25519_SIGNATURE_LENGTH);
			}
			// The key expansion and clamping are identical to Ed448_Sign, so the same private key
			// gives the same scalar in both variants.
			SBSHA3.__Global.InitializeSHA3(ref SHAContext, 32);
			SBSHA3.__Global.HashSHA3(ref SHAContext, PrivateKey, 0, SB_ED448_RAW_KEY_LENGTH);
			HashResult = SBSHA3.__Global.FinalizeSHAKE(ref SHAContext, SB_ED448_SIGNATURE_LENGTH);
			HashResult[0] = (byte) ((int) HashResult[0] & 0xFC);
			HashResult[55] = (byte) ((int) HashResult[55] | 0x80);
			SBUtils.__Global.SetLength(ref s, 14);
			SBEdMath.__Global.SC448_BarrettDeserialize(ref s, HashResult);
			SBSHA3.__Global.InitializeSHA3(ref SHAContext, 32);
			SBSHA3.__Global.HashSHA3(ref SHAContext, (byte[])SB_ED448_PH_SEED, 0, SB_ED448_PH_SEED.Length());
			contextBuffer = SBBufferUtils.__Global.GetByteArrayFromByte((byte) ((Context != null) ? ((Array) Context).Length : 0));
			SBSHA3.__Global.HashSHA3(ref SHAContext, contextBuffer, 0, ((contextBuffer != null) ? ((Array) contextBuffer).Length : 0));
			SBSHA3.__Global.HashSHA3(ref SHAContext, Context, 0, ((Context != null) ? ((Array) Context).Length : 0));
			SBSHA3.__Global.HashSHA3(ref SHAContext, HashResult, SB_ED448_RAW_KEY_LENGTH, SB_ED448_RAW_KEY_LENGTH);
			// phm takes the message's place in the nonce hash.
			SBSHA3.__Global.HashSHA3(ref SHAContext, phm, 0, ((phm != null) ? ((Array) phm).Length : 0));
			HashBuffer = SBSHA3.__Global.FinalizeSHAKE(ref SHAContext, SB_ED448_SIGNATURE_LENGTH);
			SBUtils.__Global.SetLength(ref rh, 14);
			SBEdMath.__Global.SC448_BarrettDeserializeAndReduce(ref rh, HashBuffer, ((HashBuffer != null) ? ((Array) HashBuffer).Length : 0));
			SBEdMath.__Global.GE448_ScalarMultFixedBase(ref R, rh, SBEdMath.TElFixedBaseTable448.GetInstance());
			SBEdMath.__Global.GE448_Extensible_ToBytes(Signature, R);
			SBSHA3.__Global.InitializeSHA3(ref SHAContext, 32);
			SBSHA3.__Global.HashSHA3(ref SHAContext, (byte[])SB_ED448_PH_SEED, 0, SB_ED448_PH_SEED.Length());
			SBSHA3.__Global.HashSHA3(ref SHAContext, contextBuffer, 0, ((contextBuffer != null) ? ((Array) contextBuffer).Length : 0));
			SBSHA3.__Global.HashSHA3(ref SHAContext, Context, 0, ((Context != null) ? ((Array) Context).Length : 0));
			SBSHA3.__Global.HashSHA3(ref SHAContext, Signature, 0, SB_ED448_RAW_KEY_LENGTH);
			SBSHA3.__Global.HashSHA3(ref SHAContext, PublicKey, 0, SB_ED448_RAW_KEY_LENGTH);
			// phm also takes the message's place in the challenge hash, so verification must
			// prehash the same way.
			SBSHA3.__Global.HashSHA3(ref SHAContext, phm, 0, ((phm != null) ? ((Array) phm).Length : 0));
			HashResult = SBSHA3.__Global.FinalizeSHAKE(ref SHAContext, SB_ED448_SIGNATURE_LENGTH);
			SBUtils.__Global.SetLength(ref r, 14);
			SBEdMath.__Global.SC448_BarrettDeserializeAndReduce(ref r, HashResult, ((HashResult != null) ? ((Array) HashResult).Length : 0));
			SBEdMath.__Global.SC448_BarrettMulOrMac(ref rh, 14, r, 14, s, 14, 4294967295u);
			SBUtils.__Global.SetLength(ref SBuffer, 56);
			SBEdMath.__Global.SC448_BarrettSerialize(ref SBuffer, rh, 56);
			SBBufferUtils.__Global.SBMove(SBuffer, 0, Signature, SB_ED448_RAW_KEY_LENGTH, 56);
			Signature[113] = 0;
		}

		/// <summary>
		/// Verifies an Ed448 signature by rebuilding both sides of the verification equation as
		/// twisted extensible points and comparing them. Wrong lengths throw; undecodable points, a
		/// nonzero last byte or a rejected S return false.
		/// </summary>
		public static bool Ed448_Verify(byte[] Msg, int StartIndex, int Count, byte[] Context, byte[] PublicKey, 
			byte[] Signature)
		{
			bool result;
			SBSHA3.TSHA3Context SHAContext;
			SBEdMath.TSBGroupElement448_TwistedExtensible A;
			A = new SBEdMath.TSBGroupElement448_TwistedExtensible();
			SBEdMath.TSBGroupElement448_TwistedExtensible rca;
			rca = new SBEdMath.TSBGroupElement448_TwistedExtensible();
			SBEdMath.TSBGroupElement448_TwistedExtensible RPrime;
			RPrime = new SBEdMath.TSBGroupElement448_TwistedExtensible();
			SBEdMath.TSBGroupElement448_TwistedProjectiveNiels rla;
			rla = new SBEdMath.TSBGroupElement448_TwistedProjectiveNiels();
			SBEdMath.TSBGroupElement448_Extensible EPublicKey;
			EPublicKey = new SBEdMath.TSBGroupElement448_Extensible();
			SBEdMath.TSBGroupElement448_Extensible ESignature;
			ESignature = new SBEdMath.TSBGroupElement448_Extensible();
			uint[] s;
			uint[] r;
			uint[] h;
			byte[] HBuffer;
			byte[] RBuffer;
			byte[] contextBuffer;
			SBSHA3.TSHA3Context emptySHAContext;
			emptySHAContext = new SBSHA3.TSHA3Context();
			SHAContext = emptySHAContext;
			s = null;
			r = null;
			h = null;
			HBuffer = null;
			RBuffer = null;
			contextBuffer = null;
			if (((PublicKey != null) ? ((Array) PublicKey).Length : 0) != SB_ED448_RAW_KEY_LENGTH)
				throw new SBBaseClasses.EElBasicCryptoError(SEDDSABadPublicKeyParamLength);
			if (((Signature != null) ? ((Array) Signature).Length : 0) != SB_ED448_SIGNATURE_LENGTH)
				throw new SBBaseClasses.EElBasicCryptoError(SEDDSABadSignatureParamLength);
			if (((Context != null) ? ((Array) Context).Length : 0) > 255)
				throw new SBBaseClasses.EElBasicCryptoError(SEDDSABadContextParamLength);
			// Rejects a nonzero byte 113, a public key that fails to decode, and a signature whose
			// leading R point fails to decode. Decoding reads R from the start of Signature.
			if (((Signature[113] != 0) || !SBEdMath.__Global.GE448_Extensible_FromBytes(ref EPublicKey, PublicKey)) || !SBEdMath.__Global.GE448_Extensible_FromBytes(ref ESignature, Signature))
			{
				result = false;
				return result;
			}
			// Copies Signature[57..114) into RBuffer, so despite the name, r holds the signature's
			// S scalar.
			SBUtils.__Global.SetLength(ref RBuffer, SB_ED448_RAW_KEY_LENGTH);
			SBBufferUtils.__Global.SBMove(Signature, SB_ED448_RAW_KEY_LENGTH, RBuffer, 0, SB_ED448_RAW_KEY_LENGTH);
			SBUtils.__Global.SetLength(ref r, 14);
			// A zero return from SC448_BarrettDeserialize rejects the S half before any hashing.
			if (SBEdMath.__Global.SC448_BarrettDeserialize(ref r, RBuffer) == 0u)
			{
				result = false;
				return result;
			}
			// The challenge hash matches the signer's: seed, length byte, context, R, the public
			// key and the message, reduced into h.
			SBSHA3.__Global.InitializeSHA3(ref SHAContext, 32);
			SBSHA3.__Global.HashSHA3(ref SHAContext, (byte[])SB_ED448_SEED, 0, SB_ED448_SEED.Length());
			contextBuffer = SBBufferUtils.__Global.GetByteArrayFromByte((byte) ((Context != null) ? ((Array) Context).Length : 0));
			SBSHA3.__Global.HashSHA3(ref SHAContext, contextBuffer, 0, ((contextBuffer != null) ? ((Array) contextBuffer).Length : 0));
			SBSHA3.__Global.HashSHA3(ref SHAContext, Context, 0, ((Context != null) ? ((Array) Context).Length : 0));
			SBSHA3.__Global.HashSHA3(ref SHAContext, Signature, 0, SB_ED448_RAW_KEY_LENGTH);
			SBSHA3.__Global.HashSHA3(ref SHAContext, PublicKey, 0, SB_ED448_RAW_KEY_LENGTH);
			SBSHA3.__Global.HashSHA3(ref SHAContext, Msg, StartIndex, Count);
			HBuffer = SBSHA3.__Global.FinalizeSHAKE(ref SHAContext, SB_ED448_SIGNATURE_LENGTH);
			SBUtils.__Global.SetLength(ref h, 14);
			SBEdMath.__Global.SC448_BarrettDeserializeAndReduce(ref h, HBuffer, ((HBuffer != null) ? ((Array) HBuffer).Length : 0));
			SBUtils.__Global.SetLength(ref s, 14);
			SBEdMath.__Global.SC448_BarrettDeserialize(ref s, Signature);
			// RPrime is the fixed base point multiplied by the S scalar, computed on the twisted
			// form with the same table the signer used.
			SBEdMath.__Global.GE448_ScalarMultTwistedFixedBase(ref RPrime, r, 448, SBEdMath.TElFixedBaseTable448.GetInstance());
			// A becomes the twisted public key multiplied by h, plus the twisted R point. R is
			// converted to projective Niels form because the addition routine takes that form.
			SBEdMath.__Global.GE448_TwistEven(ref A, EPublicKey);
			SBEdMath.__Global.GE448_ScalarMultTwisted(ref A, h);
			SBEdMath.__Global.GE448_TwistEven(ref rca, ESignature);
			SBEdMath.__Global.GE448_TwistedExtensibleToTwistedPNiels(ref rla, rca);
			SBEdMath.__Global.GE448_AddTwistedPNielsToTwistedExtensible(ref A, rla);
			// Both sides are doubled before comparison, so they are compared in the same twisted
			// representation.
			SBEdMath.__Global.GE448_DoubleTwistedExtensible(ref RPrime);
			SBEdMath.__Global.GE448_DoubleTwistedExtensible(ref A);
			result = SBEdMath.__Global.GE448_EqualTwistedExtensible(A, RPrime);
			return result;
		}

		/// <summary>
		/// Ed448ph verification. It matches Ed448_Verify except that the message is prehashed, or
		/// taken as a 64-byte digest, and the prehash seed is used in the challenge.
		/// </summary>
		public static bool Ed448ph_Verify(byte[] Msg, int StartIndex, int Count, bool MsgIsHash, byte[] Context, 
			byte[] PublicKey, byte[] Signature)
		{
			bool result;
			SBSHA3.TSHA3Context SHAContext;
			SBEdMath.TSBGroupElement448_TwistedExtensible A;
			A = new SBEdMath.TSBGroupElement448_TwistedExtensible();
			SBEdMath.TSBGroupElement448_TwistedExtensible rca;
			rca = new SBEdMath.TSBGroupElement448_TwistedExtensible();
			SBEdMath.TSBGroupElement448_TwistedExtensible RPrime;
			RPrime = new SBEdMath.TSBGroupElement448_TwistedExtensible();
			SBEdMath.TSBGroupElement448_TwistedProjectiveNiels rla;
			rla = new SBEdMath.TSBGroupElement448_TwistedProjectiveNiels();
			SBEdMath.TSBGroupElement448_Extensible EPublicKey;
			EPublicKey = new SBEdMath.TSBGroupElement448_Extensible();
			SBEdMath.TSBGroupElement448_Extensible ESignature;
			ESignature = new SBEdMath.TSBGroupElement448_Extensible();
			uint[] s;
			uint[] r;
			uint[] h;
			byte[] HBuffer;
			byte[] RBuffer;
			byte[] phm;
			byte[] contextBuffer;
			SBSHA3.TSHA3Context emptySHAContext;
			emptySHAContext = new SBSHA3.TSHA3Context();
			SHAContext = emptySHAContext;
			s = null;
			r = null;
			h = null;
			HBuffer = null;
			RBuffer = null;
			contextBuffer = null;
			phm = null;
			if (((PublicKey != null) ? ((Array) PublicKey).Length : 0) != SB_ED448_RAW_KEY_LENGTH)
				throw new SBBaseClasses.EElBasicCryptoError(SEDDSABadPublicKeyParamLength);
			if (((Signature != null) ? ((Array) Signature).Length : 0) != SB_ED448_SIGNATURE_LENGTH)
				throw new SBBaseClasses.EElBasicCryptoError(SEDDSABadSignatureParamLength);
			if (((Context != null) ? ((Array) Context).Length : 0) > 255)
				throw new SBBaseClasses.EElBasicCryptoError(SEDDSABadContextParamLength);
			if (((Signature[113] != 0) || !SBEdMath.__Global.GE448_Extensible_FromBytes(ref EPublicKey, PublicKey)) || !SBEdMath.__Global.GE448_Extensible_FromBytes(ref ESignature, Signature))
			{
				result = false;
				return result;
			}
			SBUtils.__Global.SetLength(ref RBuffer, SB_ED448_RAW_KEY_LENGTH);
			SBBufferUtils.__Global.SBMove(Signature, SB_ED448_RAW_KEY_LENGTH, RBuffer, 0, SB_ED448_RAW_KEY_LENGTH);
			SBUtils.__Global.SetLength(ref r, 14);
			if (SBEdMath.__Global.SC448_BarrettDeserialize(ref r, RBuffer) == 0u)
			{
				result = false;
				return result;
			}
			// This runs after the point and S checks. A supplied digest of the wrong length throws
			// rather than returning false.
			if (MsgIsHash)
			{
				if (Count != SB_ED25519_SIGNATURE_LENGTH)
					throw new SBBaseClasses.EElBasicCryptoError(SEDDSABadMessageHashLength);
				SBUtils.__Global.SetLength(ref phm, Count);
				SBBufferUtils.__Global.SBMove(Msg, StartIndex, phm, 0, Count);
			}
			else
			{
				SBSHA3.__Global.InitializeSHA3(ref SHAContext, 32);
				SBSHA3.__Global.HashSHA3(ref SHAContext, Msg, StartIndex, Count);
				phm = SBSHA3.__Global.FinalizeSHAKE(ref SHAContext, SB_ED25519_SIGNATURE_LENGTH);
			}
			SBSHA3.__Global.InitializeSHA3(ref SHAContext, 32);
			SBSHA3.__Global.HashSHA3(ref SHAContext, (byte[])SB_ED448_PH_SEED, 0, SB_ED448_PH_SEED.Length());
			contextBuffer = SBBufferUtils.__Global.GetByteArrayFromByte((byte) ((Context != null) ? ((Array) Context).Length : 0));
			SBSHA3.__Global.HashSHA3(ref SHAContext, contextBuffer, 0, ((contextBuffer != null) ? ((Array) contextBuffer).Length : 0));
			SBSHA3.__Global.HashSHA3(ref SHAContext, Context, 0, ((Context != null) ? ((Array) Context).Length : 0));
			SBSHA3.__Global.HashSHA3(ref SHAContext, Signature, 0, SB_ED448_RAW_KEY_LENGTH);
			SBSHA3.__Global.HashSHA3(ref SHAContext, PublicKey, 0, SB_ED448_RAW_KEY_LENGTH);
			// The prehash replaces the message at the end of the challenge hash.
			SBSHA3.__Global.HashSHA3(ref SHAContext, phm, 0, ((phm != null) ? ((Array) phm).Length : 0));
			HBuffer = SBSHA3.__Global.FinalizeSHAKE(ref SHAContext, SB_ED448_SIGNATURE_LENGTH);
			SBUtils.__Global.SetLength(ref h, 14);
			SBEdMath.__Global.SC448_BarrettDeserializeAndReduce(ref h, HBuffer, ((HBuffer != null) ? ((Array) HBuffer).Length : 0));
			SBUtils.__Global.SetLength(ref s, 14);
			SBEdMath.__Global.SC448_BarrettDeserialize(ref s, Signature);
			SBEdMath.__Global.GE448_ScalarMultTwistedFixedBase(ref RPrime, r, 448, SBEdMath.TElFixedBaseTable448.GetInstance());
			SBEdMath.__Global.GE448_TwistEven(ref A, EPublicKey);
			SBEdMath.__Global.GE448_ScalarMultTwisted(ref A, h);
			SBEdMath.__Global.GE448_TwistEven(ref rca, ESignature);
			SBEdMath.__Global.GE448_TwistedExtensibleToTwistedPNiels(ref rla, rca);
			SBEdMath.__Global.GE448_AddTwistedPNielsToTwistedExtensible(ref A, rla);
			SBEdMath.__Global.GE448_DoubleTwistedExtensible(ref RPrime);
			SBEdMath.__Global.GE448_DoubleTwistedExtensible(ref A);
			result = SBEdMath.__Global.GE448_EqualTwistedExtensible(A, RPrime);
			return result;
		}

		/// <summary>
		/// Derives the 57-byte Ed448 public key by SHAKE-expanding the seed to 114 bytes, clamping
		/// it as the signers do, and multiplying the fixed base by the resulting scalar.
		/// </summary>
		public static void Ed448_DerivePublicFromPrivateKey(byte[] PrivateKey, byte[] PublicKey)
		{
			SBSHA3.TSHA3Context SHAContext;
			SBEdMath.TSBGroupElement448_Extensible R;
			uint[] s;
			byte[] HashResult;
			SBSHA3.TSHA3Context emptySHAContext;
			emptySHAContext = new SBSHA3.TSHA3Context();
			SHAContext = emptySHAContext;
			SBEdMath.TSBGroupElement448_Extensible emptyTSBGroupElement448_Extensible;
			emptyTSBGroupElement448_Extensible = new SBEdMath.TSBGroupElement448_Extensible();
			R = emptyTSBGroupElement448_Extensible;
			s = null;
			if (((PrivateKey != null) ? ((Array) PrivateKey).Length : 0) != SB_ED448_RAW_KEY_LENGTH || ((PublicKey != null) ? ((Array) PublicKey).Length : 0) != SB_ED448_RAW_KEY_LENGTH)
				throw new SBBaseClasses.EElBasicCryptoError(SEDDSABadKeyParamLength);
			SBSHA3.__Global.InitializeSHA3(ref SHAContext, 32);
			SBSHA3.__Global.HashSHA3(ref SHAContext, PrivateKey, 0, SB_ED448_RAW_KEY_LENGTH);
			HashResult = SBSHA3.__Global.FinalizeSHAKE(ref SHAContext, SB_ED448_SIGNATURE_LENGTH);
			HashResult[0] = (byte) ((int) HashResult[0] & 0xFC);
			HashResult[55] = (byte) ((int) HashResult[55] | 0x80);
			SBUtils.__Global.SetLength(ref s, 14);
			SBEdMath.__Global.SC448_BarrettDeserialize(ref s, HashResult);
			SBEdMath.__Global.GE448_ScalarMultFixedBase(ref R, s, SBEdMath.TElFixedBaseTable448.GetInstance());
			SBEdMath.__Global.GE448_Extensible_ToBytes(PublicKey, R);
		}

		/// <summary>
		/// Fills PrivateKey with 57 random bytes and derives PublicKey. Both buffers must be 57
		/// bytes long and are overwritten.
		/// </summary>
		public static void Ed448_GenerateKeys(byte[] PublicKey, byte[] PrivateKey)
		{
			if (((PrivateKey != null) ? ((Array) PrivateKey).Length : 0) != SB_ED448_RAW_KEY_LENGTH || ((PublicKey != null) ? ((Array) PublicKey).Length : 0) != SB_ED448_RAW_KEY_LENGTH)
				throw new SBBaseClasses.EElBasicCryptoError(SEDDSABadKeyParamLength);
			SBRandom.__Global.SBRndGenerate(PrivateKey, 0, SB_ED448_RAW_KEY_LENGTH);
			__Global.Ed448_DerivePublicFromPrivateKey(PrivateKey, PublicKey);
		}

		/// <summary>
		/// Builds a 144-byte Goldilocks private key from a 32-byte proto seed. The secret scalar is
		/// hashed from the derivation seed and the proto, and the result is stored with its public
		/// key and the proto.
		/// </summary>
		public static void Goldilocks_DerivePrivateKey(byte[] Proto, byte[] PrivateKey)
		{
			SBHashFunction.TElHashFunction Hash;
			byte[] HashResult;
			uint[] y;
			SBEdMath.TSBGroupElement448_TwistedExtensible R;
			SBEdMath.TSBFieldElement448 out_;
			byte[] outBuffer;
			SBEdMath.TSBGroupElement448_TwistedExtensible emptyTSBGroupElement448_TwistedExtensible;
			emptyTSBGroupElement448_TwistedExtensible = new SBEdMath.TSBGroupElement448_TwistedExtensible();
			R = emptyTSBGroupElement448_TwistedExtensible;
			SBEdMath.TSBFieldElement448 emptyTSBFieldElement448;
			emptyTSBFieldElement448 = new SBEdMath.TSBFieldElement448();
			out_ = emptyTSBFieldElement448;
			y = null;
			outBuffer = null;
			// The proto must be 32 bytes, checked through the Ed25519 raw-key constant, and the
			// destination exactly 144 bytes.
			if (((Proto != null) ? ((Array) Proto).Length : 0) != SB_ED25519_RAW_KEY_LENGTH || ((PrivateKey != null) ? ((Array) PrivateKey).Length : 0) != SB_GOLDILOCKS_PRIVATE_KEY_LENGTH)
				throw new SBBaseClasses.EElBasicCryptoError(SEDDSABadKeyParamLength);
			// The proto is stored at offset 112 (the value of the signature-length constant),
			// where Goldilocks_Sign later reads it for nonce derivation.
			SBBufferUtils.__Global.SBMove(Proto, 0, PrivateKey, SB_GOLDILOCKS_SIGNATURE_LENGTH, SB_ED25519_RAW_KEY_LENGTH);
			Hash = new SBHashFunction.TElHashFunction(28934, (SBCryptoProv.TElCustomCryptoProvider) null);
			try
			{
				Hash.Update((byte[])SB_GOLDILOCKS_DERIVEPK_SEED);
				Hash.Update(Proto);
				HashResult = Hash.Finish();
				SBUtils.__Global.SetLength(ref y, 14);
				// The digest is reduced to a 14-word scalar y and serialized as 56 bytes, filling
				// PrivateKey's leading scalar slot.
				SBEdMath.__Global.SC448_BarrettDeserializeAndReduce(ref y, HashResult, ((HashResult != null) ? ((Array) HashResult).Length : 0));
				SBEdMath.__Global.SC448_BarrettSerialize(ref PrivateKey, y, 56);
				// The public point is y times the Goldilocks fixed-base table, computed in twisted
				// form and then untwisted, doubled and serialized into a field element.
				SBEdMath.__Global.GE448_ScalarMultTwistedFixedBase(ref R, y, 448, SBEdMath.TElFixedBaseTable448.GetGoldilocksInstance());
				SBEdMath.__Global.GE448_UntwistAndDoubleAndSerialize(ref out_, R);
				SBUtils.__Global.SetLength(ref outBuffer, 56);
				SBEdMath.__Global.FE448_ToBytes(outBuffer, out_);
				// The 56-byte encoded public key is stored at offset 56, which
				// Goldilocks_GetPublicKeyFromPrivateKey copies out.
				SBBufferUtils.__Global.SBMove(outBuffer, 0, PrivateKey, 56, 56);
			}
			finally
			{
				object copyOfHash = Hash;
				SBUtils.__Global.FreeAndNil(ref copyOfHash);
				Hash = (SBHashFunction.TElHashFunction) copyOfHash;
			}
		}

		/// <summary>
		/// Extracts the public key by copying bytes 56..112 of the private key. No computation or
		/// validation of those bytes takes place.
		/// </summary>
		public static void Goldilocks_GetPublicKeyFromPrivateKey(byte[] PrivateKey, byte[] PublicKey)
		{
			if (((PrivateKey != null) ? ((Array) PrivateKey).Length : 0) != SB_GOLDILOCKS_PRIVATE_KEY_LENGTH)
				throw new SBBaseClasses.EElBasicCryptoError(SEDDSABadSecretKeyParamLength);
			if (((PublicKey != null) ? ((Array) PublicKey).Length : 0) != 56)
				throw new SBBaseClasses.EElBasicCryptoError(SEDDSABadPublicKeyParamLength);
			SBBufferUtils.__Global.SBMove(PrivateKey, 56, PublicKey, 0, 56);
		}

		/// <summary>
		/// Deterministic Goldilocks signing. It derives a nonce from the stored proto and the
		/// message, encodes the nonce point as the first 56 signature bytes, hashes the public key,
		/// that encoding and the message into a challenge, and writes the combined scalar as the
		/// second 56 bytes.
		/// </summary>
		public static void Goldilocks_Sign(byte[] Msg, int StartIndex, int Count, byte[] PrivateKey, byte[] Signature)
		{
			SBHashFunction.TElHashFunction Hash;
			uint[] s;
			uint[] k;
			uint[] ee;
			byte[] hashOutput;
			SBEdMath.TSBGroupElement448_TwistedExtensible R;
			SBEdMath.TSBFieldElement448 e;
			byte[] outBuffer1;
			uint top;
			SBEdMath.TSBGroupElement448_TwistedExtensible emptyTSBGroupElement448_TwistedExtensible;
			emptyTSBGroupElement448_TwistedExtensible = new SBEdMath.TSBGroupElement448_TwistedExtensible();
			R = emptyTSBGroupElement448_TwistedExtensible;
			SBEdMath.TSBFieldElement448 emptyTSBFieldElement448;
			emptyTSBFieldElement448 = new SBEdMath.TSBFieldElement448();
			e = emptyTSBFieldElement448;
			s = null;
			k = null;
			ee = null;
			outBuffer1 = null;
			if (((PrivateKey != null) ? ((Array) PrivateKey).Length : 0) != SB_GOLDILOCKS_PRIVATE_KEY_LENGTH)
				throw new SBBaseClasses.EElBasicCryptoError(SEDDSABadSecretKeyParamLength);
			// Larger signature buffers are accepted. Bytes after 112 are zeroed by the fill below
			// and left zero.
			if (((Signature != null) ? ((Array) Signature).Length : 0) < SB_GOLDILOCKS_SIGNATURE_LENGTH)
				throw new SBBaseClasses.EElBasicCryptoError(SEDDSABadSignatureParamLength);
			SBBufferUtils.__Global.FillByteArray(Signature, 0, ((Signature != null) ? ((Array) Signature).Length : 0), (byte) 0);
			Hash = new SBHashFunction.TElHashFunction(28934, (SBCryptoProv.TElCustomCryptoProvider) null);
			try
			{
				SBUtils.__Global.SetLength(ref s, 14);
				SBUtils.__Global.SetLength(ref k, 14);
				SBUtils.__Global.SetLength(ref ee, 14);
				// The leading 56 bytes of the private key are deserialized as the secret scalar. A
				// zero return throws SEDDSAInvalidSecretKey.
				if (SBEdMath.__Global.SC448_BarrettDeserialize(ref s, PrivateKey) == 0u)
					throw new SBBaseClasses.EElBasicCryptoError(SEDDSAInvalidSecretKey);
				// Nonce input is the nonce seed, the 32-byte proto at offset 112, the message, and
				// the proto again.
				Hash.Update((byte[])SB_GOLDILOCKS_SIGNONCE_SEED);
				Hash.Update(PrivateKey, SB_GOLDILOCKS_SIGNATURE_LENGTH, SB_ED25519_RAW_KEY_LENGTH);
				Hash.Update(Msg, StartIndex, Count);
				Hash.Update(PrivateKey, SB_GOLDILOCKS_SIGNATURE_LENGTH, SB_ED25519_RAW_KEY_LENGTH);
				hashOutput = Hash.Finish();
				SBEdMath.__Global.SC448_BarrettDeserializeAndReduce(ref k, hashOutput, ((hashOutput != null) ? ((Array) hashOutput).Length : 0));
				// The nonce point k·B is doubled here and then untwisted, doubled and serialized
				// again. The verifier's untwist-and-double must land on the same encoding.
				SBEdMath.__Global.GE448_ScalarMultTwistedFixedBase(ref R, k, 448, SBEdMath.TElFixedBaseTable448.GetGoldilocksInstance());
				SBEdMath.__Global.GE448_DoubleTwistedExtensible(ref R);
				SBEdMath.__Global.GE448_UntwistAndDoubleAndSerialize(ref e, R);
				SBUtils.__Global.SetLength(ref outBuffer1, 56);
				SBEdMath.__Global.FE448_ToBytes(outBuffer1, e);
				// Challenge input is the stored public key (private key bytes 56..112), the nonce
				// encoding and the message, matching what Goldilocks_Verify hashes.
				Hash.Reset();
				Hash.Update(PrivateKey, 56, 56);
				Hash.Update(outBuffer1);
				Hash.Update(Msg, StartIndex, Count);
				hashOutput = Hash.Finish();
				SBEdMath.__Global.SC448_BarrettDeserializeAndReduce(ref ee, hashOutput, ((hashOutput != null) ? ((Array) hashOutput).Length : 0));
				// The challenge is negated before it is combined with the secret scalar into k.
				SBEdMath.__Global.SC448_BarrettNegate(ref ee, 14);
				SBEdMath.__Global.SC448_BarrettMulOrMac(ref k, 14, ee, 14, s, 14, 4294967295u);
				// SC448_AddNrExtPacked returns a carry word, which SC448_BarrettReduce folds back
				// in to leave k reduced.
				top = SBEdMath.__Global.SC448_AddNrExtPacked(ref k, k, 14, k, 0, 14, 4294967295u);
				SBEdMath.__Global.SC448_BarrettReduce(ref k, 14, top);
				// The nonce encoding must be copied into Signature[0..56) before outBuffer1 is
				// reused for the serialized scalar.
				SBBufferUtils.__Global.SBMove(outBuffer1, 0, Signature, 0, 56);
				SBEdMath.__Global.SC448_BarrettSerialize(ref outBuffer1, k, 56);
				// The final scalar fills Signature[56..112).
				SBBufferUtils.__Global.SBMove(outBuffer1, 0, Signature, 56, 56);
			}
			finally
			{
				object copyOfHash = Hash;
				SBUtils.__Global.FreeAndNil(ref copyOfHash);
				Hash = (SBHashFunction.TElHashFunction) copyOfHash;
			}
		}

		/// <summary>
		/// Verifies a Goldilocks signature. It recomputes the challenge, combines the decoded
		/// public key and the signature scalar with the fixed base, and compares the serialized
		/// result with the first 56 signature bytes. Wrong lengths throw; every decoding failure
		/// returns false.
		/// </summary>
		public static bool Goldilocks_Verify(byte[] Msg, int StartIndex, int Count, byte[] PublicKey, byte[] Signature)
		{
			bool result;
			SBHashFunction.TElHashFunction Hash;
			SBEdMath.TSBFieldElement448 yRef;
			SBEdMath.TSBFieldElement448 yGiven;
			uint[] sGiven;
			uint[] k;
			SBEdMath.TSBGroupElement448_TwistedExtensible y;
			byte[] resultBuffer;
			byte[] result1;
			SBEdMath.TSBFieldElement448 emptyTSBFieldElement448;
			emptyTSBFieldElement448 = new SBEdMath.TSBFieldElement448();
			yRef = emptyTSBFieldElement448;
			SBEdMath.TSBFieldElement448 emptyTSBFieldElement4482;
			emptyTSBFieldElement4482 = new SBEdMath.TSBFieldElement448();
			yGiven = emptyTSBFieldElement4482;
			sGiven = null;
			k = null;
			SBEdMath.TSBGroupElement448_TwistedExtensible emptyTSBGroupElement448_TwistedExtensible;
			emptyTSBGroupElement448_TwistedExtensible = new SBEdMath.TSBGroupElement448_TwistedExtensible();
			y = emptyTSBGroupElement448_TwistedExtensible;
			resultBuffer = null;
			result1 = null;
			if (((PublicKey != null) ? ((Array) PublicKey).Length : 0) != SB_GOLDILOCKS_PUBLIC_KEY_LENGTH)
				throw new SBBaseClasses.EElBasicCryptoError(SEDDSABadPublicKeyParamLength);
			if (((Signature != null) ? ((Array) Signature).Length : 0) < SB_GOLDILOCKS_SIGNATURE_LENGTH)
				throw new SBBaseClasses.EElBasicCryptoError(SEDDSABadSignatureParamLength);
			Hash = new SBHashFunction.TElHashFunction(28934, (SBCryptoProv.TElCustomCryptoProvider) null);
			try
			{
				// The public key must decode as a field element before anything else is done.
				if (!SBEdMath.__Global.FE448_FromBytes(ref yRef, PublicKey))
				{
					result = false;
					return result;
				}
				SBUtils.__Global.SetLength(ref sGiven, 14);
				SBUtils.__Global.SetLength(ref k, 14);
				SBUtils.__Global.SetLength(ref resultBuffer, 56);
				// The scalar half, Signature[56..112), is copied out and must deserialize to a
				// nonzero result or the signature is rejected.
				SBBufferUtils.__Global.SBMove(Signature, 56, resultBuffer, 0, 56);
				if (SBEdMath.__Global.SC448_BarrettDeserialize(ref sGiven, resultBuffer) == 0u)
				{
					result = false;
					return result;
				}
				// Same challenge input as the signer: the public key, the nonce encoding and the
				// message.
				Hash.Update(PublicKey);
				Hash.Update(Signature, 0, 56);
				Hash.Update(Msg, StartIndex, Count);
				result1 = Hash.Finish();
				SBEdMath.__Global.SC448_BarrettDeserializeAndReduce(ref k, result1, ((result1 != null) ? ((Array) result1).Length : 0));
				// Reads the signer's nonce encoding from the start of Signature as a field element
				// for the final comparison.
				if (!SBEdMath.__Global.FE448_FromBytes(ref yGiven, Signature))
				{
					result = false;
					return result;
				}
				// Lifts the public key's field element to a twisted point, and a zero return
				// rejects it. yRef is then free to hold the recomputed result.
				if (SBEdMath.__Global.GE448_DeserializeAndTwistApprox(ref y, yRef) == 0u)
				{
					result = false;
					return result;
				}
				// Computes the challenge times the public point plus sGiven times the Goldilocks
				// base. Both scalars are handled with a 446-bit bound, and the result is written
				// back into y.
				SBEdMath.__Global.GE448_LinearComboVarFixedVartime(ref y, k, 446, sGiven, 446, SBEdMath.TElFixedBaseTable448.GetGoldilocksInstance());
				// yRef is overwritten with the untwisted, doubled and serialized combination, so
				// it no longer holds the public key.
				SBEdMath.__Global.GE448_UntwistAndDoubleAndSerialize(ref yRef, y);
				// FE448_Equal returns a word, and any nonzero value means the recomputed encoding
				// equals the signature's first half.
				result = SBEdMath.__Global.FE448_Equal(yGiven, yRef) != 0u;
				return result;
			}
			finally
			{
				object copyOfHash = Hash;
				SBUtils.__Global.FreeAndNil(ref copyOfHash);
				Hash = (SBHashFunction.TElHashFunction) copyOfHash;
			}
		}
	}
}
