// Absent from the first commit, written from its callers (TElSSHKey.ParsePublicKey, which names ParseSSHCert for the
// "-cert" key names; Core.SshKeyManager's certificate parameters and GenerateCert): OpenSSH certificates (the OpenSSH
// PROTOCOL.certkeys layout: name, nonce, the key's public values, serial, type, key id, principals, validity, critical
// options, extensions, reserved, signature key, signature). Validity 0 and 2^64-1 are the empty dates (no limit); a
// certificate's signature is checked with the signature key it carries.
using System;
using SBBaseClasses;

namespace SBSSHKeyStorage
{
	public partial class TElSSHKey
	{
		static readonly DateTime CertEpoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

		/// <summary>Sets the algorithm from the blob's name and reads the key's public values from an SSH wire blob.</summary>
		bool ParsePublicKeyBlob(byte[] Blob)
		{
			int I = 0;
			string Name = SBStrUtils.__Global.UTF8ToStr(Next(Blob, ref I, Blob.Length));
			FAlgorithm = Name == "ssh-rsa" ? KeyAlgorithmRsa : Name == "ssh-dss" ? KeyAlgorithmDsa : Name.StartsWith("ecdsa-sha2-", StringComparison.Ordinal) ? KeyAlgorithmEc :
				Name == "ssh-ed25519" || Name == "ssh-ed448" ? KeyAlgorithmEd25519 : 65535;
			return FAlgorithm == KeyAlgorithmRsa ? ParsePublicKeyRSA(Blob, Blob.Length) : FAlgorithm == KeyAlgorithmDsa ? ParsePublicKeyDSS(Blob, Blob.Length) :
				FAlgorithm != 65535 && ParsePublicKeyECDSA(Blob, Blob.Length);
		}

		protected internal bool ParseSSHCert(byte[] Blob, int Size)
		{
			try
			{
				int I = 0;
				FCertKeyAlg = Next(Blob, ref I, Size);
				Next(Blob, ref I, Size);
				if (FAlgorithm == KeyAlgorithmRsa)
				{
					FRSAPublicExponent = Next(Blob, ref I, Size);
					FRSAPublicModulus = Next(Blob, ref I, Size);
				}
				else if (FAlgorithm == KeyAlgorithmEc)
				{
					Next(Blob, ref I, Size);
					byte[] Q = Next(Blob, ref I, Size);
					int L = SBSSHConstants.__Global.SSH2EllipticCurvesKeyLengthsTable[FCurveID];
					if (Q.Length != 2 * L + 1)
						return false;
					FECCQX = SBBufferUtils.__Global.CloneArray(Q, 1, L);
					FECCQY = SBBufferUtils.__Global.CloneArray(Q, 1 + L, L);
				}
				else if (FAlgorithm == KeyAlgorithmEd25519)
					FECEdPublic = Next(Blob, ref I, Size);
				else
					return false;
				FCertSerialNumber = (ulong)SBSSHUtils.__Global.ReadUINT64(Blob, I, Size);
				FCertRole = (int)SBSSHUtils.__Global.ReadLength(Blob, I + 8, Size);
				I += 12;
				FCertIdentifier = Next(Blob, ref I, Size);
				byte[] Principals = Next(Blob, ref I, Size);
				for (int P = 0; P < Principals.Length; )
					FCertPrincipals.Add(SBStrUtils.__Global.UTF8ToStr(Next(Principals, ref P, Principals.Length)));
				FCertValidFrom = FromCertTime((ulong)SBSSHUtils.__Global.ReadUINT64(Blob, I, Size));
				FCertValidTo = FromCertTime((ulong)SBSSHUtils.__Global.ReadUINT64(Blob, I + 8, Size));
				I += 16;
				ReadCertOptions(Next(Blob, ref I, Size), FCertCriticalOptions);
				ReadCertOptions(Next(Blob, ref I, Size), FCertExtensions);
				Next(Blob, ref I, Size);
				byte[] SignatureKey = Next(Blob, ref I, Size);
				int SignedSize = I;
				byte[] Signature = Next(Blob, ref I, Size);
				FCertBody = SBBufferUtils.__Global.CloneArray(Blob, 0, Size);
				TrimParams();
				FCertSignatureKey = new TElSSHKey();
				FCertSignatureValid = false;
				if (FCertSignatureKey.ParsePublicKeyBlob(SignatureKey))
				{
					FCertSignatureKey.FIsPublic = true;
					FCertSignatureKey.FKeyMaterial = FCertSignatureKey.TryBuildKeyMaterial();
					FCertSignatureValid = FCertSignatureKey.FKeyMaterial != null &&
						FCertSignatureKey.ValidateSignature(SBBufferUtils.__Global.CloneArray(Blob, 0, SignedSize), Signature);
				}
				return true;
			}
			catch (ESecureBlackboxError)
			{
				return false;
			}
		}

		static DateTime FromCertTime(ulong Seconds)
		{
			if (Seconds == 0 || Seconds == ulong.MaxValue)
				return SBDateUtils.__Global.EmptyDateTime();
			return CertEpoch.AddSeconds(Seconds);
		}

		static ulong ToCertTime(DateTime Value, ulong Empty)
		{
			return SBDateUtils.__Global.IsEmptyDateTime(Value) ? Empty : (ulong)(Value.ToUniversalTime() - CertEpoch).TotalSeconds;
		}

		/// <summary>Critical options and extensions: pairs of strings (name, data).</summary>
		static void ReadCertOptions(byte[] Buffer, SBRDN.TElRelativeDistinguishedName Options)
		{
			Options.Clear();
			for (int P = 0; P < Buffer.Length; )
			{
				byte[] Name = Next(Buffer, ref P, Buffer.Length);
				Options.Add(Name, Next(Buffer, ref P, Buffer.Length), 0);
			}
		}

		static byte[] WriteCertOptions(SBRDN.TElRelativeDistinguishedName Options)
		{
			byte[] R = new byte[0];
			for (int i = 0; i < Options.Count; i++)
				R = Cat(R, EncodeString(Options.get_OIDs(i)), EncodeString(Options[i]));
			return R;
		}

		/// <summary>Makes this key an OpenSSH certificate signed by SigningKey, with the certificate fields set on it. With KeepKey
		/// the key held is certified when it is a private key of Algorithm; otherwise a new key is generated (RSA of BitsOrCurve
		/// bits, or the curve BitsOrCurve).</summary>
		public void GenerateCert(int Algorithm, int BitsOrCurve, bool KeepKey, TElSSHKey SigningKey)
		{
			if (!KeepKey || FAlgorithm != Algorithm || !FIsPrivate)
			{
				if (Algorithm == KeyAlgorithmEc)
					GenerateEC(BitsOrCurve);
				else if (Algorithm == KeyAlgorithmEd25519)
					GenerateEdDSA(BitsOrCurve);
				else
					Generate(Algorithm, BitsOrCurve);
			}
			var A = new KeyAlgorithmInfo { Algorithm = FAlgorithm, Key = this, AlgParam = FCurveID };
			byte[] CertAlg = GetCertAlgorithmId(ref A);
			if (CertAlg.Length == 0)
				throw new ESecureBlackboxError(ErrorUnsupportedKeyFormat, "Unsupported certificate key algorithm");
			byte[] Nonce = new byte[32];
			SBRandom.__Global.SBRndGenerate(Nonce, 0, Nonce.Length);
			int K = 0;
			byte[] Plain = GetPublicKeyBlob();
			Next(Plain, ref K, Plain.Length);
			byte[] Principals = new byte[0];
			for (int i = 0; i < FCertPrincipals.Count; i++)
				Principals = Cat(Principals, EncodeString(SBStrUtils.__Global.StrToUTF8(FCertPrincipals[i])));
			byte[] Body = Cat(EncodeString(CertAlg), EncodeString(Nonce), SBBufferUtils.__Global.CloneArray(Plain, K, Plain.Length - K),
				SBBufferUtils.__Global.GetByteArrayFromInt64BE((long)FCertSerialNumber), SBBufferUtils.__Global.GetByteArrayFromDWordBE((uint)FCertRole),
				EncodeString(FCertIdentifier ?? new byte[0]), EncodeString(Principals),
				SBBufferUtils.__Global.GetByteArrayFromInt64BE((long)ToCertTime(FCertValidFrom, 0)), SBBufferUtils.__Global.GetByteArrayFromInt64BE((long)ToCertTime(FCertValidTo, ulong.MaxValue)),
				EncodeString(WriteCertOptions(FCertCriticalOptions)), EncodeString(WriteCertOptions(FCertExtensions)), EncodeString(new byte[0]),
				EncodeString(SigningKey.GetPublicKeyBlob()));
			byte[] Sig = null;
			int R = SigningKey.Sign(Body, ref Sig);
			if (R != 0)
				throw new ESecureBlackboxError(R, "The certificate could not be signed");
			FCertKeyAlg = CertAlg;
			FCertBody = Cat(Body, EncodeString(Sig));
			FCertSignatureKey = SigningKey.Clone();
			FCertSignatureValid = true;
			FKeyFormat = TSBSSHKeyFormat.kfOpenSSHCert;
		}
	}
}
