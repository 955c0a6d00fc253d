// Written for the build (lead's decision): the first-commit SBEdDSA/__Global.cs computes over SBEdMath, whose field
// and group element types (TSBFieldElement25519/448, TSBGroupElement25519_*, the fixed-base tables) are absent, so it stays out.
// This copy has the members the built-in EdDSA key and crypto call, with the first-commit signatures, doing the work over
// BouncyCastle's RFC 8032 Ed25519/Ed448. Keys are the 32/57-byte RFC 8032 keys; the "ph" forms take the prehash (SHA-512 for
// Ed25519ph, SHAKE256/64 for Ed448ph) when MsgIsHash is set and compute it otherwise.
using Org.BouncyCastle.Crypto.Digests;
using Org.BouncyCastle.Math.EC.Rfc8032;
using Org.BouncyCastle.Security;

namespace SBEdDSA
{
	public class __Global
	{
		static byte[] Part(byte[] Msg, int StartIndex, int Count)
		{
			byte[] r = new byte[Count];
			if (Count > 0)
				System.Array.Copy(Msg, StartIndex, r, 0, Count);
			return r;
		}

		static byte[] Ph25519(byte[] Msg, int StartIndex, int Count, bool MsgIsHash)
		{
			if (MsgIsHash)
				return Part(Msg, StartIndex, Count);
			var D = new Sha512Digest();
			D.BlockUpdate(Msg, StartIndex, Count);
			byte[] r = new byte[64];
			D.DoFinal(r, 0);
			return r;
		}

		static byte[] Ph448(byte[] Msg, int StartIndex, int Count, bool MsgIsHash)
		{
			if (MsgIsHash)
				return Part(Msg, StartIndex, Count);
			var D = new ShakeDigest(256);
			D.BlockUpdate(Msg, StartIndex, Count);
			byte[] r = new byte[64];
			D.OutputFinal(r, 0, 64);
			return r;
		}

		public static void Ed25519_Sign(byte[] Msg, int StartIndex, int Count, byte[] PublicKey, byte[] PrivateKey, byte[] Signature)
		{
			Ed25519.Sign(PrivateKey, 0, PublicKey, 0, Msg ?? new byte[0], StartIndex, Count, Signature, 0);
		}

		public static void Ed25519ctx_Sign(byte[] Msg, int StartIndex, int Count, byte[] Context, byte[] PublicKey, byte[] PrivateKey, byte[] Signature)
		{
			Ed25519.Sign(PrivateKey, 0, PublicKey, 0, Context ?? new byte[0], Msg ?? new byte[0], StartIndex, Count, Signature, 0);
		}

		public static void Ed25519ph_Sign(byte[] Msg, int StartIndex, int Count, bool MsgIsHash, byte[] Context, byte[] PublicKey, byte[] PrivateKey, byte[] Signature)
		{
			Ed25519.SignPrehash(PrivateKey, 0, PublicKey, 0, Context ?? new byte[0], Ph25519(Msg, StartIndex, Count, MsgIsHash), 0, Signature, 0);
		}

		public static bool Ed25519_Verify(byte[] Msg, int StartIndex, int Count, byte[] PublicKey, byte[] Signature)
		{
			return Signature != null && Signature.Length == 64 && Ed25519.Verify(Signature, 0, PublicKey, 0, Msg ?? new byte[0], StartIndex, Count);
		}

		public static bool Ed25519ctx_Verify(byte[] Msg, int StartIndex, int Count, byte[] Context, byte[] PublicKey, byte[] Signature)
		{
			return Signature != null && Signature.Length == 64 && Ed25519.Verify(Signature, 0, PublicKey, 0, Context ?? new byte[0], Msg ?? new byte[0], StartIndex, Count);
		}

		public static bool Ed25519ph_Verify(byte[] Msg, int StartIndex, int Count, bool MsgIsHash, byte[] Context, byte[] PublicKey, byte[] Signature)
		{
			return Signature != null && Signature.Length == 64 && Ed25519.VerifyPrehash(Signature, 0, PublicKey, 0, Context ?? new byte[0], Ph25519(Msg, StartIndex, Count, MsgIsHash), 0);
		}

		public static void Ed25519_DerivePublicFromPrivateKey(byte[] PrivateKey, byte[] PublicKey)
		{
			Ed25519.GeneratePublicKey(PrivateKey, 0, PublicKey, 0);
		}

		public static void Ed25519_GenerateKeys(byte[] PublicKey, byte[] PrivateKey)
		{
			Ed25519.GeneratePrivateKey(new SecureRandom(), PrivateKey);
			Ed25519.GeneratePublicKey(PrivateKey, 0, PublicKey, 0);
		}

		public static void Ed448_Sign(byte[] Msg, int StartIndex, int Count, byte[] Context, byte[] PublicKey, byte[] PrivateKey, byte[] Signature)
		{
			Ed448.Sign(PrivateKey, 0, PublicKey, 0, Context ?? new byte[0], Msg ?? new byte[0], StartIndex, Count, Signature, 0);
		}

		public static void Ed448ph_Sign(byte[] Msg, int StartIndex, int Count, bool MsgIsHash, byte[] Context, byte[] PublicKey, byte[] PrivateKey, byte[] Signature)
		{
			Ed448.SignPrehash(PrivateKey, 0, PublicKey, 0, Context ?? new byte[0], Ph448(Msg, StartIndex, Count, MsgIsHash), 0, Signature, 0);
		}

		public static bool Ed448_Verify(byte[] Msg, int StartIndex, int Count, byte[] Context, byte[] PublicKey, byte[] Signature)
		{
			return Signature != null && Signature.Length == 114 && Ed448.Verify(Signature, 0, PublicKey, 0, Context ?? new byte[0], Msg ?? new byte[0], StartIndex, Count);
		}

		public static bool Ed448ph_Verify(byte[] Msg, int StartIndex, int Count, bool MsgIsHash, byte[] Context, byte[] PublicKey, byte[] Signature)
		{
			return Signature != null && Signature.Length == 114 && Ed448.VerifyPrehash(Signature, 0, PublicKey, 0, Context ?? new byte[0], Ph448(Msg, StartIndex, Count, MsgIsHash), 0);
		}

		public static void Ed448_DerivePublicFromPrivateKey(byte[] PrivateKey, byte[] PublicKey)
		{
			Ed448.GeneratePublicKey(PrivateKey, 0, PublicKey, 0);
		}

		public static void Ed448_GenerateKeys(byte[] PublicKey, byte[] PrivateKey)
		{
			Ed448.GeneratePrivateKey(new SecureRandom(), PrivateKey);
			Ed448.GeneratePublicKey(PrivateKey, 0, PublicKey, 0);
		}
	}
}
