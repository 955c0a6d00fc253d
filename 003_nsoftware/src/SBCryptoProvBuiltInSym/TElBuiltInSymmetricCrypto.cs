// Written from its subclasses and callers (the first-commit TElBuiltInAESSymmetricCrypto, the symmetric crypto context): the base of
// the built-in symmetric ciphers is absent from the first commit (only the members the built block cipher and the context use). It
// runs a 16-byte block cipher (the subclass's EncryptBlock16/DecryptBlock16 over four little-endian words) in ECB, CBC, CTR (big-
// endian counter, or little-endian when CTRLittleEndian) or CFB8, with PKCS #5, ANSI X9.23 or no padding for ECB/CBC. Update keeps
// unprocessed input (and, when decrypting with padding, the last whole block) until Finalize. Output follows the callers' two-pass
// convention: a too small OutSize is set to the size needed and nothing is processed. The AEAD modes are not built (88076).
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

		bool Padded { get { return (FMode == TSBBuiltInSymmetricCryptoMode.cmECB || FMode == TSBBuiltInSymmetricCryptoMode.cmCBC) && FPadding != TSBBuiltInSymmetricCipherPadding.cpNone; } }

		void Start(bool Encrypting)
		{
			if (FKeyMaterial == null)
				throw new EElSymmetricCryptoError(88070, "Invalid key material");
			if (FMode != TSBBuiltInSymmetricCryptoMode.cmECB && FMode != TSBBuiltInSymmetricCryptoMode.cmCBC && FMode != TSBBuiltInSymmetricCryptoMode.cmCTR && FMode != TSBBuiltInSymmetricCryptoMode.cmCFB8)
				throw new EElSymmetricCryptoError(88076, "Invalid cipher mode of operation");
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
		}

		public virtual void InitializeDecryption()
		{
			Start(false);
			if (FMode == TSBBuiltInSymmetricCryptoMode.cmECB || FMode == TSBBuiltInSymmetricCryptoMode.cmCBC)
				ExpandKeyForDecryption();
			else
				ExpandKeyForEncryption();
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
			int n = Total - Total % FBlockSize;
			if (!FEncrypting && Padded && n == Total && n > 0)
				n -= FBlockSize;
			return n;
		}

		void Update(byte[] InBuffer, int InIndex, int InSize, ref byte[] OutBuffer, int OutIndex, ref int OutSize)
		{
			byte[] All = new byte[FTail.Length + InSize];
			Array.Copy(FTail, All, FTail.Length);
			if (InSize > 0)
				Array.Copy(InBuffer, InIndex, All, FTail.Length, InSize);
			int n = Ready(All.Length);
			if (OutSize < n)
			{
				OutSize = n;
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
			if (OutSize < Last.Length)
			{
				OutSize = Last.Length;
				return;
			}
			Process(Last, Last.Length);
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
			int n = Last.Length;
			if (OutSize < n)
			{
				OutSize = n;
				return;
			}
			Process(Last, n);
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
