using System;
using System.Collections.Generic;
using System.IO;
using System.Numerics;
using System.Text;
using SBPGPEntities;
using SBPGPExceptions;

// The key classes' certification side (absent from the first commit), written from its caller Core.KeyManager (the
// PGPKeyManager engine): key signatures as TElPGPSignature objects (each kept as its packet in the key's packet list),
// user IDs and signatures added and removed, certifications, subkey bindings, direct-key signatures and revocations made
// (v4, RSA PKCS#1 v1.5 or ECDSA) and checked (RFC 4880 5.2.4: the key, subkey and user ID hashed before the signature's hashed
// part), the secret values re-protected under a new passphrase (iterated and salted S2K, OpenPGP CFB, SHA-1 check), and
// RSA and ECDSA keys generated (v4; other algorithms and versions raise).
namespace SBPGPKeys
{
	public delegate void TSBPGPBeforeSignEvent(object Sender, TElPGPSignature Signature, object Subject);

	public partial class TElPGPKeySignature
	{
		/// <summary>The signature as a packet (a finished signature only).</summary>
		internal static byte[] Packet(TElPGPSignature Signature)
		{
			MemoryStream ms = new MemoryStream();
			Signature.SaveToStream(ms);
			if (ms.Length == 0)
				throw new EElPGPInvalidSignatureException("The signature is not finished");
			return ms.ToArray();
		}
	}

	public partial class TElPGPCustomUser
	{
		/// <summary>What a certification hashes for the user ID: 0xB4, four-byte length, the UTF-8 name.</summary>
		protected internal byte[] HashedForm()
		{
			byte[] n = Encoding.UTF8.GetBytes(FName ?? "");
			byte[] r = new byte[n.Length + 5];
			r[0] = 0xB4;
			r[1] = (byte)(n.Length >> 24);
			r[2] = (byte)(n.Length >> 16);
			r[3] = (byte)(n.Length >> 8);
			r[4] = (byte)n.Length;
			Array.Copy(n, 0, r, 5, n.Length);
			return r;
		}

		/// <summary>The user ID packet's place in the owner's packet list (-1: none).</summary>
		protected internal int PacketIndex()
		{
			if (FOwner == null)
				return -1;
			byte[] n = Encoding.UTF8.GetBytes(FName ?? "");
			for (int i = 0; i < FOwner.FPackets.Count; i++)
			{
				byte[] p = FOwner.FPackets[i];
				if (PGPKeyHelper.Tag(p) == 13 && PGPKeyHelper.BodyLength(p) == n.Length &&
					SBPGPUtils.__Global.CompareKeyID(PGPKeyHelper.Slice(p, p.Length - n.Length, n.Length), n))
					return i;
			}
			return -1;
		}

		public int AddSignature(TElPGPSignature Signature)
		{
			TElPGPKeySignature s = new TElPGPKeySignature(TElPGPKeySignature.Packet(Signature));
			int at = PacketIndex();
			if (at >= 0)
			{
				at++;
				while (at < FOwner.FPackets.Count && (PGPKeyHelper.Tag(FOwner.FPackets[at]) == 2 || PGPKeyHelper.Tag(FOwner.FPackets[at]) == 12))
					at++;
				FOwner.FPackets.Insert(at, s.FPacket);
			}
			FSignatures.Add(s);
			return FSignatures.Count - 1;
		}

		public void RemoveSignature(TElPGPSignature Signature)
		{
			TElPGPKeySignature s = Signature as TElPGPKeySignature;
			if (s != null && FSignatures.Remove(s) && FOwner != null)
				FOwner.FPackets.Remove(s.FPacket);
		}
	}

	public partial class TElPGPUserID
	{
		public TElPGPUserID() { }

		public void Assign(TElPGPUserID Source)
		{
			FName = Source.FName;
			FSignatures = new List<TElPGPKeySignature>(Source.FSignatures);
		}
	}

	public partial class TElPGPCustomPublicKey
	{
		/// <summary>The hash algorithm of the key's first signature (SHA-256 when it has none).</summary>
		public int KeyHashAlgorithm
		{
			get
			{
				List<TElPGPKeySignature> sigs = new List<TElPGPKeySignature>(FSignatures);
				TElPGPPublicKey main = this as TElPGPPublicKey;
				if (main != null)
					foreach (TElPGPCustomUser u in main.FUsers)
						sigs.AddRange(u.FSignatures);
				return sigs.Count > 0 && sigs[0].HashAlgorithm > 0 ? sigs[0].HashAlgorithm : 8;
			}
		}

		/// <summary>What a key signature hashes for a key: 0x99, two-byte length, the public-key packet body.</summary>
		protected internal byte[] HashedForm()
		{
			MemoryStream ms = new MemoryStream();
			FEntity.Save(ms, null);
			byte[] packet = ms.ToArray();
			int len = PGPKeyHelper.BodyLength(packet);
			byte[] r = new byte[len + 3];
			r[0] = 0x99;
			r[1] = (byte)(len >> 8);
			r[2] = (byte)len;
			Array.Copy(packet, packet.Length - len, r, 3, len);
			return r;
		}

		/// <summary>The key, preceded by its primary key when it is a subkey, then the user ID when given.</summary>
		protected internal static byte[] Subject(TElPGPCustomPublicKey Key, TElPGPCustomUser User)
		{
			MemoryStream ms = new MemoryStream();
			TElPGPPublicSubkey sub = Key as TElPGPPublicSubkey;
			if (sub != null && sub.Supkey != null)
			{
				byte[] m = sub.Supkey.HashedForm();
				ms.Write(m, 0, m.Length);
			}
			if (Key != null)
			{
				byte[] k = Key.HashedForm();
				ms.Write(k, 0, k.Length);
			}
			if (User != null)
			{
				byte[] u = User.HashedForm();
				ms.Write(u, 0, u.Length);
			}
			return ms.ToArray();
		}

		protected internal bool VerifyOver(byte[] Prefix, TElPGPSignature Signature)
		{
			SBHashFunction.TElHashFunction h = new SBHashFunction.TElHashFunction(SBPGPUtils.__Global.TranslateMDAlgorithmFromPGP(Signature.HashAlgorithm));
			if (Prefix.Length > 0)
				h.Update(Prefix, 0, Prefix.Length);
			return Verify(h, Signature, null);
		}

		/// <summary>A certification (or other signature) over Key and User made by this key.</summary>
		public bool Verify(TElPGPCustomPublicKey Key, TElPGPCustomUser User, TElPGPSignature Signature) { return VerifyOver(Subject(Key, User), Signature); }

		/// <summary>A subkey binding (Key a subkey) or a signature over the key alone.</summary>
		public bool Verify(TElPGPCustomPublicKey Key, TElPGPSignature Signature) { return VerifyOver(Subject(Key, null), Signature); }

		/// <summary>A signature over nothing but itself (standalone, timestamp).</summary>
		public bool Verify(TElPGPSignature Signature) { return VerifyOver(new byte[0], Signature); }

		public bool RevocationVerify(TElPGPCustomPublicKey Key, TElPGPCustomUser User, TElPGPSignature Signature) { return Verify(Key, User, Signature); }
		public bool RevocationVerify(TElPGPCustomPublicKey Key, TElPGPSignature Signature) { return Verify(Key, Signature); }
		public bool DirectVerify(TElPGPCustomPublicKey Key, TElPGPSignature Signature) { return Verify(Key, Signature); }
		public bool DirectRevocationVerify(TElPGPCustomPublicKey Key, TElPGPSignature Signature) { return Verify(Key, Signature); }

		/// <summary>Key-level signatures (direct-key, revocation) of a primary key and subkey signatures.</summary>
		public int SignatureCount { get { return FSignatures.Count; } }
		public TElPGPKeySignature get_Signatures(int Index) { return FSignatures[Index]; }

		/// <summary>Added to the key's packets: before the first user ID of a primary key, at the end for a subkey.</summary>
		public int AddSignature(TElPGPSignature Signature)
		{
			TElPGPKeySignature s = new TElPGPKeySignature(TElPGPKeySignature.Packet(Signature));
			int at = FPackets.Count;
			if (this is TElPGPPublicKey)
				for (int i = 0; i < FPackets.Count; i++)
					if (PGPKeyHelper.Tag(FPackets[i]) == 13 || PGPKeyHelper.Tag(FPackets[i]) == 17)
					{
						at = i;
						break;
					}
			FPackets.Insert(at, s.FPacket);
			FSignatures.Add(s);
			return FSignatures.Count - 1;
		}

		public void RemoveSignature(TElPGPSignature Signature)
		{
			TElPGPKeySignature s = Signature as TElPGPKeySignature;
			if (s != null && FSignatures.Remove(s))
				FPackets.Remove(s.FPacket);
		}
	}

	public partial class TElPGPPublicKey
	{
		public int AddUserID(TElPGPUserID User)
		{
			byte[] n = Encoding.UTF8.GetBytes(User.Name ?? "");
			MemoryStream ms = new MemoryStream();
			Pgp.TElPGPWriter.WritePacket(ms, 13, n);
			FPackets.Add(ms.ToArray());
			User.FOwner = this;
			FUsers.Add(User);
			foreach (TElPGPKeySignature s in User.FSignatures)
				FPackets.Add(s.FPacket);
			return FUsers.Count - 1;
		}

		/// <summary>The user ID and its signatures leave the key.</summary>
		public void RemoveUserID(TElPGPUserID User)
		{
			User.FOwner = this;
			int at = User.PacketIndex();
			if (at >= 0)
			{
				FPackets.RemoveAt(at);
				while (at < FPackets.Count && (PGPKeyHelper.Tag(FPackets[at]) == 2 || PGPKeyHelper.Tag(FPackets[at]) == 12))
					FPackets.RemoveAt(at);
			}
			FUsers.Remove(User);
		}
	}

	public partial class TElPGPCustomSecretKey
	{
		protected internal int FHashAlgorithm = 8;

		public event TSBPGPBeforeSignEvent OnBeforeSign;

		/// <summary>The hash algorithm signatures of this key use when the signature names none.</summary>
		public int HashAlgorithm { get { return FHashAlgorithm; } set { FHashAlgorithm = value; } }
		public int KeyHashAlgorithm { get { return FPublic.KeyHashAlgorithm; } }

		public void ExportSecretKeyMaterial(SBPublicKeyCrypto.TElPublicKeyMaterial Material) { throw new System.NotSupportedException("Exporting a PGP key's material is not supported"); }

		/// <summary>Certification of User on Key: CertificationType 0-3 gives class 0x10-0x13 (generic, persona, casual,
		/// positive).</summary>
		public void Sign(TElPGPCustomPublicKey Key, TElPGPCustomUser User, TElPGPSignature Signature, int CertificationType)
		{
			SignOver(TElPGPCustomPublicKey.Subject(Key, User), Signature, 0x10 + (CertificationType & 3), User);
		}

		/// <summary>A subkey binding (0x18) when Key is a subkey, otherwise a direct-key signature (0x1F).</summary>
		public void Sign(TElPGPCustomPublicKey Key, TElPGPSignature Signature, TElPGPSignature Certification)
		{
			SignOver(TElPGPCustomPublicKey.Subject(Key, null), Signature, Key is TElPGPPublicSubkey ? 0x18 : 0x1F, Key);
		}

		public void DirectSign(TElPGPCustomPublicKey Key, TElPGPSignature Signature)
		{
			SignOver(TElPGPCustomPublicKey.Subject(Key, null), Signature, 0x1F, Key);
		}

		/// <summary>Key (0x20) or subkey (0x28) revocation.</summary>
		public void Revoke(TElPGPCustomPublicKey Key, TElPGPSignature Signature)
		{
			SignOver(TElPGPCustomPublicKey.Subject(Key, null), Signature, Key is TElPGPPublicSubkey ? 0x28 : 0x20, Key);
		}

		/// <summary>Certification revocation (0x30).</summary>
		public void Revoke(TElPGPCustomPublicKey Key, TElPGPCustomUser User, TElPGPSignature Signature, TElPGPSignature Certification)
		{
			SignOver(TElPGPCustomPublicKey.Subject(Key, User), Signature, 0x30, User);
		}

		/// <summary>Makes Signature a finished v4 RSA signature of this key over Prefix: class, algorithms, creation time
		/// and issuer fingerprint hashed, issuer key ID unhashed.</summary>
		protected internal void SignOver(byte[] Prefix, TElPGPSignature Signature, int SigClass, object Subject)
		{
			if (OnBeforeSign != null)
				OnBeforeSign(this, Signature, Subject);
			if (PublicKeyAlgorithm != 1 && PublicKeyAlgorithm != 3 && PublicKeyAlgorithm != 19)
				throw new EElPGPException("Unsupported signing algorithm " + PublicKeyAlgorithm);
			byte[] secret = DecryptSecret();
			if (secret == null)
				throw new EElPGPException("Invalid passphrase for key " + SBPGPUtils.__Global.KeyID2Str(KeyID(), true));
			TElPGPSignatureEntity e = Signature.FSignature;
			e.Version = 4;
			e.SignatureClass = (byte)SigClass;
			e.PublicKeyAlgorithm = PublicKeyAlgorithm;
			if (e.HashAlgorithm == 0)
				e.HashAlgorithm = FHashAlgorithm;
			if (Signature.GetExtensionCount(SBPGPUtils.TSBPGPSignatureExtension.seCreationTime) == 0)
				Signature.CreationTime = DateTime.UtcNow;
			((TElPGPIssuerFPRSignatureSubpacket)Signature[Signature.AddExtension(SBPGPUtils.TSBPGPSignatureExtension.seIssuerFingerprint)]).Fingerprint = KeyFP();
			((TElPGPIssuerKeyIDSignatureSubpacket)Signature[Signature.AddExtension(SBPGPUtils.TSBPGPSignatureExtension.seIssuerKeyID, false)]).KeyID = KeyID();
			e.FHashedPart = null;
			byte[] hp = e.HashedPart;
			MemoryStream toHash = new MemoryStream();
			toHash.Write(Prefix, 0, Prefix.Length);
			toHash.Write(hp, 0, hp.Length);
			toHash.Write(new byte[] { 4, 0xFF, (byte)(hp.Length >> 24), (byte)(hp.Length >> 16), (byte)(hp.Length >> 8), (byte)hp.Length }, 0, 6);
			byte[] prefix, digest;
			using (System.Security.Cryptography.HashAlgorithm h = Pgp.TElPGPWriter.CreateHash(e.HashAlgorithm, out prefix))
				digest = h.ComputeHash(toHash.ToArray());
			SBPGPUtils.TSBPGPSignatureMaterial m = new SBPGPUtils.TSBPGPSignatureMaterial();
			e.LeftBits = (ushort)((digest[0] << 8) | digest[1]);
			if (PublicKeyAlgorithm == 19)
			{
				byte[] scalar = PGPKeyHelper.Take(secret, (((secret[0] << 8) | secret[1]) + 7) / 8 + 2);
				PGPECDSA.Sign(FPublic.FEntity[0], scalar, digest, out m.Value0, out m.Value1);
				e.SignatureMaterial = m;
				e.FHashedPart = hp;
				Signature.FReadOnly = true;
				return;
			}
			int pos = 0;
			BigInteger d = Pgp.TElPGPWriter.ReadMPI(secret, ref pos);
			BigInteger n = Pgp.TElPGPWriter.FromBE(Pgp.TElPGPWriter.MPIValue(FPublic.FEntity[0]));
			int k = (PGPKeyHelper.MPIBits(FPublic.FEntity[0]) + 7) / 8;
			byte[] em = new byte[k];
			em[1] = 1;
			for (int i = 2; i < k - prefix.Length - digest.Length - 1; i++)
				em[i] = 0xFF;
			Array.Copy(prefix, 0, em, k - prefix.Length - digest.Length, prefix.Length);
			Array.Copy(digest, 0, em, k - digest.Length, digest.Length);
			byte[] s = Pgp.TElPGPWriter.ToBE(BigInteger.ModPow(Pgp.TElPGPWriter.FromBE(em), d, n));
			m.Value0 = Pgp.TElPGPWriter.ToMPI(s, s.Length);
			e.SignatureMaterial = m;
			e.FHashedPart = hp;
			Signature.FReadOnly = true;
		}

		public void ChangePassphrase(string NewPassphrase, SBPGPConstants.TSBPGPProtectionType Protection)
		{
			int alg = FEntity.SymmetricAlgorithm > 0 ? FEntity.SymmetricAlgorithm : 9;
			ChangeProtection(NewPassphrase, Protection, alg, 8);
		}

		/// <summary>The secret values, opened with Passphrase, protected anew: none for an empty passphrase, otherwise S2K usage
		/// 254 (iterated and salted S2K with HashAlgorithm, SymmetricAlgorithm in CFB, SHA-1 check).</summary>
		public void ChangeProtection(string NewPassphrase, SBPGPConstants.TSBPGPProtectionType Protection, int SymmetricAlgorithm, int HashAlgorithm)
		{
			byte[] secret = DecryptSecret();
			if (secret == null)
				throw new EElPGPException("Invalid passphrase for key " + SBPGPUtils.__Global.KeyID2Str(KeyID(), true));
			Protect(secret, NewPassphrase, Protection, SymmetricAlgorithm, HashAlgorithm);
		}

		protected internal void Protect(byte[] Secret, string NewPassphrase, SBPGPConstants.TSBPGPProtectionType Protection, int SymmetricAlgorithm, int HashAlgorithm)
		{
			if (string.IsNullOrEmpty(NewPassphrase) || Protection == SBPGPConstants.TSBPGPProtectionType.ptNone)
			{
				int sum = 0;
				foreach (byte b in Secret)
					sum += b;
				byte[] plain = new byte[Secret.Length + 2];
				Array.Copy(Secret, plain, Secret.Length);
				plain[plain.Length - 2] = (byte)(sum >> 8);
				plain[plain.Length - 1] = (byte)sum;
				FEntity.FS2KUsage = 0;
				FEntity.FSymmetricAlgorithm = 0;
				FEntity.FIV = new byte[0];
				FEntity.FEncryptedKey = plain;
				Passphrase = "";
				return;
			}
			TElPGPS2K s2k = new TElPGPS2K();
			s2k.S2KType = 3;
			s2k.HashAlgorithm = HashAlgorithm;
			s2k.Salt = Pgp.TElPGPWriter.Random(8);
			s2k.Count = (byte)(Protection == SBPGPConstants.TSBPGPProtectionType.ptHigh ? 0xFF : 0x60);
			byte[] key = s2k.GetSymmetricKey(NewPassphrase, SBPGPUtils.__Global.SKGetKeySize(SymmetricAlgorithm));
			byte[] iv = Pgp.TElPGPWriter.Random(SBPGPUtils.__Global.SKGetBlockSize(SymmetricAlgorithm));
			byte[] data = new byte[Secret.Length + 20];
			Array.Copy(Secret, data, Secret.Length);
			Array.Copy(PGPKeyHelper.SHA1(Secret, Secret.Length), 0, data, Secret.Length, 20);
			SBSymmetricCrypto.TElSymmetricCrypto crypto = null;
			SBPGPUtils.__Global.SymmetricInitialize(SymmetricAlgorithm, ref crypto, key, iv);
			if (crypto == null)
				throw new EElPGPException("Unsupported symmetric algorithm " + SymmetricAlgorithm);
			byte[] enc = new byte[data.Length];
			int size = enc.Length;
			try
			{
				crypto.Encrypt(data, 0, data.Length, ref enc, 0, ref size);
			}
			finally
			{
				SBPGPUtils.__Global.SymmetricFinalize(ref crypto);
			}
			FEntity.FS2KUsage = 254;
			FEntity.FSymmetricAlgorithm = (byte)SymmetricAlgorithm;
			FEntity.FS2K = s2k;
			FEntity.FIV = iv;
			FEntity.FEncryptedKey = enc;
			Passphrase = NewPassphrase;
		}

		/// <summary>A new v4 RSA key (algorithms 1-3) of Bits, or ECDSA key (19) on the NIST curve of Bits, protected with
		/// Passphrase.</summary>
		public void Generate(string Passphrase, int Bits, int Algorithm, byte Version, int ExpirationDays)
		{
			if (Algorithm != 1 && Algorithm != 2 && Algorithm != 3 && Algorithm != 19)
				throw new EElPGPException("Unsupported public key algorithm " + Algorithm);
			if (Version != 4)
				throw new EElPGPException("Unsupported key version " + Version);
			FEntity = new TElPGPSecretKeyEntity();
			FEntity.Version = 4;
			FEntity.Timestamp = DateTime.UtcNow;
			FEntity.Expires = ExpirationDays;
			FEntity.PublicKeyAlgorithm = Algorithm;
			if (Algorithm == 19)
			{
				byte[] oid, point, scalar;
				PGPECDSA.Generate(Bits, out oid, out point, out scalar);
				FEntity[0] = oid;
				FEntity[1] = point;
				Protect(scalar, Passphrase, SBPGPConstants.TSBPGPProtectionType.ptNormal, 9, 8);
				FPublic.FEntity.AssignFromSecret(FEntity);
				return;
			}
			System.Security.Cryptography.RSAParameters p;
			using (System.Security.Cryptography.RSACryptoServiceProvider rsa = new System.Security.Cryptography.RSACryptoServiceProvider(Bits))
			{
				rsa.PersistKeyInCsp = false;
				p = rsa.ExportParameters(true);
			}
			FEntity[0] = Pgp.TElPGPWriter.ToMPI(p.Modulus, p.Modulus.Length);
			FEntity[1] = Pgp.TElPGPWriter.ToMPI(p.Exponent, p.Exponent.Length);
			// OpenPGP's p < q with u = p^-1 mod q: .NET's Q, P and InverseQ (q^-1 mod p) in that role.
			MemoryStream secret = new MemoryStream();
			foreach (byte[] v in new byte[][] { p.D, p.Q, p.P, p.InverseQ })
			{
				byte[] mpi = Pgp.TElPGPWriter.ToMPI(v, v.Length);
				secret.Write(mpi, 0, mpi.Length);
			}
			Protect(secret.ToArray(), Passphrase, SBPGPConstants.TSBPGPProtectionType.ptNormal, 9, 8);
			FPublic.FEntity.AssignFromSecret(FEntity);
		}
	}

	public partial class TElPGPSecretKey
	{
		/// <summary>A key with the user ID certified by itself (positive certification, key flags: certify and sign).</summary>
		public void Generate(string Passphrase, int Bits, int Algorithm, string UserName, byte Version, int ExpirationDays)
		{
			Generate(Passphrase, Bits, Algorithm, Version, ExpirationDays);
			TElPGPUserID user = new TElPGPUserID(UserName);
			PublicKey.AddUserID(user);
			TElPGPSignature sig = new TElPGPSignature();
			if (ExpirationDays > 0)
				sig.KeyExpirationTime = SBPGPUtils.__Global.ConvertDaysToSeconds(ExpirationDays);
			((TElPGPKeyFlagsSignatureSubpacket)sig[sig.AddExtension(SBPGPUtils.TSBPGPSignatureExtension.seKeyFlags)]).FData = new byte[] { (byte)(Algorithm == 2 ? 0x01 : 0x03) };
			Sign(PublicKey, user, sig, 3);
			user.AddSignature(sig);
		}

		/// <summary>As above, with an encryption subkey bound to the key.</summary>
		public void Generate(string Passphrase, int Bits, int Algorithm, int SubkeyBits, int SubkeyAlgorithm, string UserName, byte Version, int ExpirationDays)
		{
			Generate(Passphrase, Bits, Algorithm, UserName, Version, ExpirationDays);
			TElPGPSecretSubkey sub = new TElPGPSecretSubkey();
			sub.Generate(Passphrase, SubkeyBits, SubkeyAlgorithm, Version, ExpirationDays);
			AddSubkey(sub);
			TElPGPSecretSubkey added = this[SubkeyCount - 1];
			TElPGPSignature sig = new TElPGPSignature();
			((TElPGPKeyFlagsSignatureSubpacket)sig[sig.AddExtension(SBPGPUtils.TSBPGPSignatureExtension.seKeyFlags)]).FData = new byte[] { 0x0C };
			Sign(added.PublicKey, sig, null);
			added.PublicKey.AddSignature(sig);
		}
	}
}
