// Written from its subclasses and callers (the first-commit TElBuiltInAESSymmetricCrypto, the symmetric crypto context): the base of
// the built-in symmetric ciphers is absent from the first commit (only the members the built block cipher and the context use). It
// runs a 16-byte block cipher (the subclass's EncryptBlock16/DecryptBlock16 over four little-endian words) in ECB, CBC, CTR (big-
// endian counter, or little-endian when CTRLittleEndian) or CFB8, with PKCS #5, ANSI X9.23 or no padding for ECB/CBC. Update keeps
// unprocessed input (and, when decrypting with padding, the last whole block) until Finalize. Output follows the callers' two-pass
// convention: a too small OutSize (or a zero one while input is pending) is set to the size needed (above 0) and nothing is
// processed. GCM (NIST SP 800-38D) keeps its state in the first-commit TSBGCMContext: input is associated data while
// AssociatedData is set (it starts set; clearing it closes the associated data), the tag follows the ciphertext, and a wrong tag
// gives OutSize -1 from FinalizeDecryption (the SBSymmetricCrypto callers' convention). CCM, OCB and ChaCha20-Poly1305 are not
// built (88076).
using System;
using SBCryptoProv;
using SBCryptoProvBuiltIn;
using SBSymmetricCrypto;

namespace SBCryptoProvBuiltInSym
{
	public class TElBuiltInSymmetricCrypto : SBBaseClasses.TSBDisposableBase
	{
		protected internal TElCustomCryptoKey FKeyMaterial;
		protected internal int FKeySize;
		protected internal int FBlockSize;
		protected internal byte[] FOID;
		protected internal TSBBuiltInSymmetricCryptoMode FMode;
		protected internal TSBBuiltInSymmetricCipherPadding FPadding = TSBBuiltInSymmetricCipherPadding.cpPKCS5;
		protected internal bool FCTRLittleEndian;
		internal bool FEncrypting;
		internal byte[] FVector;
		internal byte[] FTail = new byte[0];
		internal TSBGCMContext FGCM;
		internal byte[] FNonce = new byte[0];
		internal int FTagSize = 16;
		internal bool FAssociatedData;

		/// <summary>A block cipher's default mode is CBC.</summary>
		public TElBuiltInSymmetricCrypto(TSBBuiltInSymmetricCryptoMode Mode = TSBBuiltInSymmetricCryptoMode.cmDefault)
		{
			FMode = Mode == TSBBuiltInSymmetricCryptoMode.cmDefault ? TSBBuiltInSymmetricCryptoMode.cmCBC : Mode;
		}

		/// <summary>The OID form the Rabbit and DES classes (SBBuiltInCryptoEngines.cs) chain to; the subclass checks and stores the OID.</summary>
		public TElBuiltInSymmetricCrypto(byte[] AlgOID, TSBBuiltInSymmetricCryptoMode Mode) : this(Mode)
		{
		}

		/// <summary>Four words to a 16-byte block and back, little-endian as Block reads them (the Rabbit class's keystream calls).</summary>
		protected internal void UIntsToBlock16(uint B0, uint B1, uint B2, uint B3, byte[] Block)
		{
			BitConverter.GetBytes(B0).CopyTo(Block, 0); BitConverter.GetBytes(B1).CopyTo(Block, 4);
			BitConverter.GetBytes(B2).CopyTo(Block, 8); BitConverter.GetBytes(B3).CopyTo(Block, 12);
		}

		protected internal void BlockToUints16(byte[] Block, ref uint B0, ref uint B1, ref uint B2, ref uint B3)
		{
			B0 = BitConverter.ToUInt32(Block, 0); B1 = BitConverter.ToUInt32(Block, 4);
			B2 = BitConverter.ToUInt32(Block, 8); B3 = BitConverter.ToUInt32(Block, 12);
		}

		protected internal virtual void SetKeyMaterial(TElCustomCryptoKey Material)
		{
			FKeyMaterial = Material;
		}

		protected internal virtual void ExpandKeyForEncryption() { }
		protected internal virtual void ExpandKeyForDecryption() { }
		protected internal virtual void ExpandSecondaryKeyForEncryption() { }

		protected internal virtual void EncryptBlock16(ref uint B0, ref uint B1, ref uint B2, ref uint B3)
		{
			throw new EElSymmetricCryptoError(88081, "Unsupported algorithm");
		}

		protected internal virtual void DecryptBlock16(ref uint B0, ref uint B1, ref uint B2, ref uint B3)
		{
			throw new EElSymmetricCryptoError(88081, "Unsupported algorithm");
		}

		/// <summary>An 8-byte block cipher's block (DES, 3DES: SBBuiltInCryptoEngines.cs) as two big-endian halves.</summary>
		protected internal virtual void EncryptBlock8(ref uint B0, ref uint B1)
		{
			throw new EElSymmetricCryptoError(88081, "Unsupported algorithm");
		}

		protected internal virtual void DecryptBlock8(ref uint B0, ref uint B1)
		{
			throw new EElSymmetricCryptoError(88081, "Unsupported algorithm");
		}

		public virtual TElBuiltInSymmetricCrypto.MetaClass GetMetaClass()
		{
			return TElBuiltInSymmetricCrypto.MetaClass.Instance;
		}

		public TElCustomCryptoKey KeyMaterial { get { return FKeyMaterial; } set { SetKeyMaterial(value); } }
		public TSBBuiltInSymmetricCryptoMode Mode { get { return FMode; } }
		public TSBBuiltInSymmetricCipherPadding Padding { get { return FPadding; } set { FPadding = value; } }
		public bool CTRLittleEndian { get { return FCTRLittleEndian; } set { FCTRLittleEndian = value; } }
		public int BlockSize { get { return FBlockSize; } }
		public int KeySize { get { return FKeySize; } }
		public byte[] Nonce { get { return FNonce; } set { FNonce = value ?? new byte[0]; } }
		public int TagSize { get { return FTagSize; } set { FTagSize = value; } }

		/// <summary>Clearing it ends the associated data (its last block is padded into the hash).</summary>
		public bool AssociatedData
		{
			get { return FAssociatedData; }
			set { if (FAssociatedData && !value) GHashPad(FGCM.ASize); FAssociatedData = value; }
		}

		bool Padded { get { return (FMode == TSBBuiltInSymmetricCryptoMode.cmECB || FMode == TSBBuiltInSymmetricCryptoMode.cmCBC) && FPadding != TSBBuiltInSymmetricCipherPadding.cpNone; } }

		void Start(bool Encrypting)
		{
			if (FKeyMaterial == null)
				throw new EElSymmetricCryptoError(88070, "Invalid key material");
			if (FMode != TSBBuiltInSymmetricCryptoMode.cmECB && FMode != TSBBuiltInSymmetricCryptoMode.cmCBC && FMode != TSBBuiltInSymmetricCryptoMode.cmCTR && FMode != TSBBuiltInSymmetricCryptoMode.cmCFB8 && (FMode != TSBBuiltInSymmetricCryptoMode.cmGCM || FBlockSize != 16))
				throw new EElSymmetricCryptoError(88076, "Invalid cipher mode of operation");
			if (FMode == TSBBuiltInSymmetricCryptoMode.cmGCM && (FNonce.Length == 0 || FTagSize < 1 || FTagSize > 16))
				throw new EElSymmetricCryptoError(88070, "Invalid key material");
			FEncrypting = Encrypting;
			FVector = new byte[FBlockSize];
			byte[] IV = FKeyMaterial.IV;
			if (IV != null && IV.Length > 0)
				Array.Copy(IV, FVector, Math.Min(IV.Length, FBlockSize));
			FTail = new byte[0];
		}

		public virtual void InitializeEncryption()
		{
			Start(true);
			ExpandKeyForEncryption();
			if (FMode == TSBBuiltInSymmetricCryptoMode.cmGCM)
				GCMStart();
		}

		public virtual void InitializeDecryption()
		{
			Start(false);
			if (FMode == TSBBuiltInSymmetricCryptoMode.cmECB || FMode == TSBBuiltInSymmetricCryptoMode.cmCBC)
				ExpandKeyForDecryption();
			else
				ExpandKeyForEncryption();
			if (FMode == TSBBuiltInSymmetricCryptoMode.cmGCM)
				GCMStart();
		}

		static ulong GetBE(byte[] B, int I)
		{
			ulong R = 0;
			for (int i = 0; i < 8; i++) R = R << 8 | B[I + i];
			return R;
		}

		static void PutBE(ulong V, byte[] B, int I)
		{
			for (int i = 0; i < 8; i++) B[I + i] = (byte)(V >> (56 - 8 * i));
		}

		/// <summary>H = E(0); J0 = nonce || 1 for a 12-byte nonce, else the GHASH of the padded nonce and its bit length.</summary>
		void GCMStart()
		{
			byte[] B = new byte[16];
			Block(B, 0, true);
			FGCM = new TSBGCMContext { H0 = GetBE(B, 0), H1 = GetBE(B, 8), TmpY = new byte[16] };
			if (FNonce.Length == 12)
			{
				FGCM.Ctr0 = GetBE(FNonce, 0);
				FGCM.Ctr1 = (ulong)(FNonce[8] << 24 | FNonce[9] << 16 | FNonce[10] << 8 | FNonce[11]) << 32 | 1;
			}
			else
			{
				GHash(FNonce, 0, FNonce.Length, ref FGCM.ASize);
				GHashPad(FGCM.ASize);
				PutBE(0, B, 0); PutBE((ulong)FNonce.Length * 8, B, 8);
				GHashBlock(B, 0);
				FGCM.Ctr0 = FGCM.Y0; FGCM.Ctr1 = FGCM.Y1;
				FGCM.Y0 = FGCM.Y1 = FGCM.ASize = 0;
			}
			FGCM.IV0 = (uint)(FGCM.Ctr0 >> 32); FGCM.IV1 = (uint)FGCM.Ctr0; FGCM.IV2 = (uint)(FGCM.Ctr1 >> 32); FGCM.IV3 = (uint)FGCM.Ctr1;
			FAssociatedData = true;
		}

		/// <summary>Y = (Y xor X) * H in GF(2^128), bit by bit.</summary>
		void GHashBlock(byte[] B, int I)
		{
			ulong X0 = FGCM.Y0 ^ GetBE(B, I), X1 = FGCM.Y1 ^ GetBE(B, I + 8), Z0 = 0, Z1 = 0, V0 = FGCM.H0, V1 = FGCM.H1;
			for (int i = 0; i < 128; i++)
			{
				if (((i < 64 ? X0 >> (63 - i) : X1 >> (127 - i)) & 1) != 0) { Z0 ^= V0; Z1 ^= V1; }
				bool Lsb = (V1 & 1) != 0;
				V1 = V1 >> 1 | V0 << 63;
				V0 >>= 1;
				if (Lsb) V0 ^= 0xE100000000000000UL;
			}
			FGCM.Y0 = Z0; FGCM.Y1 = Z1;
		}

		/// <summary>Hashes Count bytes, a partial block waiting in TmpY; Size counts the bytes hashed.</summary>
		void GHash(byte[] B, int I, int Count, ref ulong Size)
		{
			for (int k = 0; k < Count; k++)
			{
				FGCM.TmpY[Size % 16] = B[I + k];
				if (++Size % 16 == 0)
					GHashBlock(FGCM.TmpY, 0);
			}
		}

		void GHashPad(ulong Size)
		{
			if (Size % 16 == 0)
				return;
			Array.Clear(FGCM.TmpY, (int)(Size % 16), 16 - (int)(Size % 16));
			GHashBlock(FGCM.TmpY, 0);
		}

		/// <summary>E(J0) xor GHASH(A, C, lengths), cut to TagSize.</summary>
		byte[] GCMTag()
		{
			GHashPad(FGCM.PSize);
			byte[] L = new byte[16], T = new byte[16];
			PutBE(FGCM.ASize * 8, L, 0); PutBE(FGCM.PSize * 8, L, 8);
			GHashBlock(L, 0);
			PutBE((ulong)FGCM.IV0 << 32 | FGCM.IV1, T, 0); PutBE((ulong)FGCM.IV2 << 32 | FGCM.IV3, T, 8);
			Block(T, 0, true);
			PutBE(FGCM.Y0, L, 0); PutBE(FGCM.Y1, L, 8);
			for (int i = 0; i < 16; i++) T[i] ^= L[i];
			return SBBufferUtils.__Global.CloneArray(T, 0, FTagSize);
		}

		void Block(byte[] Buf, int Index, bool Encrypt)
		{
			if (FBlockSize == 8)
			{
				Block8(Buf, Index, Encrypt);
				return;
			}
			uint B0 = BitConverter.ToUInt32(Buf, Index), B1 = BitConverter.ToUInt32(Buf, Index + 4), B2 = BitConverter.ToUInt32(Buf, Index + 8), B3 = BitConverter.ToUInt32(Buf, Index + 12);
			if (Encrypt)
				EncryptBlock16(ref B0, ref B1, ref B2, ref B3);
			else
				DecryptBlock16(ref B0, ref B1, ref B2, ref B3);
			BitConverter.GetBytes(B0).CopyTo(Buf, Index); BitConverter.GetBytes(B1).CopyTo(Buf, Index + 4);
			BitConverter.GetBytes(B2).CopyTo(Buf, Index + 8); BitConverter.GetBytes(B3).CopyTo(Buf, Index + 12);
		}

		void Block8(byte[] Buf, int Index, bool Encrypt)
		{
			uint B0 = (uint)(Buf[Index] << 24 | Buf[Index + 1] << 16 | Buf[Index + 2] << 8 | Buf[Index + 3]);
			uint B1 = (uint)(Buf[Index + 4] << 24 | Buf[Index + 5] << 16 | Buf[Index + 6] << 8 | Buf[Index + 7]);
			if (Encrypt)
				EncryptBlock8(ref B0, ref B1);
			else
				DecryptBlock8(ref B0, ref B1);
			for (int i = 0; i < 4; i++)
			{
				Buf[Index + i] = (byte)(B0 >> (24 - 8 * i));
				Buf[Index + 4 + i] = (byte)(B1 >> (24 - 8 * i));
			}
		}

		void NextCounter()
		{
			for (int i = 0; i < FBlockSize; i++)
			{
				int p = FCTRLittleEndian ? i : FBlockSize - 1 - i;
				if (++FVector[p] != 0)
					break;
			}
		}

		/// <summary>Processes Count bytes (whole blocks for ECB/CBC) in place.</summary>
		void Process(byte[] Buf, int Count)
		{
			int bs = FBlockSize;
			byte[] ks = new byte[bs];
			switch (FMode)
			{
				case TSBBuiltInSymmetricCryptoMode.cmECB:
					for (int o = 0; o < Count; o += bs)
						Block(Buf, o, FEncrypting);
					break;
				case TSBBuiltInSymmetricCryptoMode.cmCBC:
					for (int o = 0; o < Count; o += bs)
						if (FEncrypting)
						{
							for (int i = 0; i < bs; i++) Buf[o + i] ^= FVector[i];
							Block(Buf, o, true);
							Array.Copy(Buf, o, FVector, 0, bs);
						}
						else
						{
							byte[] c = new byte[bs];
							Array.Copy(Buf, o, c, 0, bs);
							Block(Buf, o, false);
							for (int i = 0; i < bs; i++) Buf[o + i] ^= FVector[i];
							FVector = c;
						}
					break;
				case TSBBuiltInSymmetricCryptoMode.cmCTR:
					for (int o = 0; o < Count; o += bs)
					{
						Array.Copy(FVector, ks, bs);
						Block(ks, 0, true);
						for (int i = 0; i < bs && o + i < Count; i++) Buf[o + i] ^= ks[i];
						NextCounter();
					}
					break;
				case TSBBuiltInSymmetricCryptoMode.cmGCM:
					if (!FEncrypting) GHash(Buf, 0, Count, ref FGCM.PSize);
					for (int o = 0; o < Count; o += bs)
					{
						FGCM.Ctr1 = FGCM.Ctr1 & 0xFFFFFFFF00000000UL | (uint)(FGCM.Ctr1 + 1);
						PutBE(FGCM.Ctr0, ks, 0); PutBE(FGCM.Ctr1, ks, 8);
						Block(ks, 0, true);
						for (int i = 0; i < bs && o + i < Count; i++) Buf[o + i] ^= ks[i];
					}
					if (FEncrypting) GHash(Buf, 0, Count, ref FGCM.PSize);
					break;
				case TSBBuiltInSymmetricCryptoMode.cmCFB8:
					for (int o = 0; o < Count; o++)
					{
						Array.Copy(FVector, ks, bs);
						Block(ks, 0, true);
						byte c = FEncrypting ? (byte)(Buf[o] ^ ks[0]) : Buf[o];
						Buf[o] ^= ks[0];
						Array.Copy(FVector, 1, FVector, 0, bs - 1);
						FVector[bs - 1] = c;
					}
					break;
			}
		}

		int Ready(int Total)
		{
			if (FMode == TSBBuiltInSymmetricCryptoMode.cmCFB8)
				return Total;
			if (FMode == TSBBuiltInSymmetricCryptoMode.cmGCM && !FEncrypting)
				Total = Math.Max(0, Total - FTagSize);
			int n = Total - Total % FBlockSize;
			if (!FEncrypting && Padded && n == Total && n > 0)
				n -= FBlockSize;
			return n;
		}

		void Update(byte[] InBuffer, int InIndex, int InSize, ref byte[] OutBuffer, int OutIndex, ref int OutSize)
		{
			if (FMode == TSBBuiltInSymmetricCryptoMode.cmGCM && FAssociatedData)
			{
				GHash(InBuffer, InIndex, InSize, ref FGCM.ASize);
				OutSize = 0;
				return;
			}
			byte[] All = new byte[FTail.Length + InSize];
			Array.Copy(FTail, All, FTail.Length);
			if (InSize > 0)
				Array.Copy(InBuffer, InIndex, All, FTail.Length, InSize);
			int n = Ready(All.Length);
			if (OutSize < n || OutSize == 0 && All.Length > 0)
			{
				OutSize = n > 0 ? n : All.Length;
				return;
			}
			FTail = new byte[All.Length - n];
			Array.Copy(All, n, FTail, 0, FTail.Length);
			Process(All, n);
			Array.Copy(All, 0, OutBuffer, OutIndex, n);
			OutSize = n;
		}

		public void EncryptUpdate(byte[] InBuffer, int InIndex, int InSize, ref byte[] OutBuffer, int OutIndex, ref int OutSize)
		{
			Update(InBuffer, InIndex, InSize, ref OutBuffer, OutIndex, ref OutSize);
		}

		public void DecryptUpdate(byte[] InBuffer, int InIndex, int InSize, ref byte[] OutBuffer, int OutIndex, ref int OutSize)
		{
			Update(InBuffer, InIndex, InSize, ref OutBuffer, OutIndex, ref OutSize);
		}

		/// <summary>Pads and writes the held-back input (ECB/CBC with padding); CTR/CFB8 write the partial tail.</summary>
		public void FinalizeEncryption(ref byte[] OutBuffer, int OutIndex, ref int OutSize)
		{
			byte[] Last = FTail;
			if (Padded)
			{
				int p = FBlockSize - FTail.Length % FBlockSize;
				Last = new byte[FTail.Length + p];
				Array.Copy(FTail, Last, FTail.Length);
				for (int i = FTail.Length; i < Last.Length; i++)
					Last[i] = FPadding == TSBBuiltInSymmetricCipherPadding.cpPKCS5 || i == Last.Length - 1 ? (byte)p : (byte)0;
			}
			else if (FTail.Length > 0 && (FMode == TSBBuiltInSymmetricCryptoMode.cmECB || FMode == TSBBuiltInSymmetricCryptoMode.cmCBC))
				throw new EElSymmetricCryptoError("Invalid input block size");
			int t = FMode == TSBBuiltInSymmetricCryptoMode.cmGCM ? FTagSize : 0;
			if (OutSize < Last.Length + t)
			{
				OutSize = Last.Length + t;
				return;
			}
			Process(Last, Last.Length);
			if (t > 0)
				Last = SBBufferUtils.__Global.SBConcatArrays(Last, GCMTag());
			Array.Copy(Last, 0, OutBuffer, OutIndex, Last.Length);
			OutSize = Last.Length;
			FTail = new byte[0];
		}

		/// <summary>Decrypts the held-back block and strips the padding; a wrong padding raises EElSymmetricCryptoError.</summary>
		public void FinalizeDecryption(ref byte[] OutBuffer, int OutIndex, ref int OutSize)
		{
			byte[] Last = FTail;
			if ((FMode == TSBBuiltInSymmetricCryptoMode.cmECB || FMode == TSBBuiltInSymmetricCryptoMode.cmCBC) && (Last.Length % FBlockSize != 0 || (Padded && Last.Length == 0)))
				throw new EElSymmetricCryptoError("Invalid input block size");
			int t = FMode == TSBBuiltInSymmetricCryptoMode.cmGCM ? FTagSize : 0;
			if (Last.Length < t)
				throw new EElSymmetricCryptoError("Invalid input block size");
			int n = Last.Length - t;
			if (OutSize < n || OutSize == 0 && t > 0)
			{
				OutSize = n > 0 ? n : t;
				return;
			}
			Process(Last, n);
			if (t > 0 && !SBBufferUtils.__Global.CompareContent(GCMTag(), SBBufferUtils.__Global.CloneArray(Last, n, t)))
			{
				OutSize = -1;
				FTail = new byte[0];
				return;
			}
			if (Padded)
			{
				int p = Last[n - 1];
				bool ok = p >= 1 && p <= FBlockSize;
				for (int i = n - p; ok && i < n - 1; i++)
					if (FPadding == TSBBuiltInSymmetricCipherPadding.cpPKCS5 ? Last[i] != p : Last[i] != 0)
						ok = false;
				if (!ok)
					throw new EElSymmetricCryptoError("Invalid padding");
				n -= p;
			}
			Array.Copy(Last, 0, OutBuffer, OutIndex, n);
			OutSize = n;
			FTail = new byte[0];
		}

		/// <summary>A single shared Instance per class: the factory asks it which algorithms its class supports and creates instances.</summary>
		public class MetaClass
		{
			public static readonly TElBuiltInSymmetricCrypto.MetaClass Instance = new TElBuiltInSymmetricCrypto.MetaClass();

			protected internal MetaClass() { }

			public virtual Type ActualType() { return typeof(TElBuiltInSymmetricCrypto); }

			protected internal virtual bool IsAlgorithmSupported(int AlgID) { return false; }
			protected internal virtual bool IsAlgorithmSupported(int AlgID, int MacAlgID) { return false; }
			protected internal virtual bool IsAlgorithmSupported(byte[] AlgOID) { return false; }
			protected internal virtual void GetDefaultKeyAndBlockLengths(int AlgID, ref int KeyLen, ref int BlockLen) { KeyLen = 0; BlockLen = 0; }
			protected internal virtual void GetDefaultKeyAndBlockLengths(byte[] OID, ref int KeyLen, ref int BlockLen) { KeyLen = 0; BlockLen = 0; }

			public virtual object @new(int AlgID, TSBBuiltInSymmetricCryptoMode Mode) { throw new EElSymmetricCryptoError(88081, "Unsupported algorithm"); }
			public virtual object @new(byte[] AlgOID, TSBBuiltInSymmetricCryptoMode Mode) { throw new EElSymmetricCryptoError(88081, "Unsupported algorithm"); }
			public virtual object @new(TSBBuiltInSymmetricCryptoMode Mode) { throw new EElSymmetricCryptoError(88081, "Unsupported algorithm"); }
		}
	}
}
