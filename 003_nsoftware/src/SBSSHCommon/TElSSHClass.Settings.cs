// Written from their callers (Core/SshSettings.Apply.cs applies the SSHClient component's settings through them,
// Core/SshSession.cs reads the negotiated algorithms): TElSSHClass' algorithm priorities, the base configuration, the
// software name, compression and obfuscation settings, strict KEX mode, the provisional KEXINIT name-lists and the
// KEXINIT-received event. Additive partial of SBSSHCommon/TElSSHClass.cs.
using System;

namespace SBSSHCommon
{
	public partial class TElSSHClass
	{
		// Priorities per table index (higher first); entries of equal priority keep the preference order of
		// UpdateSortedAlgorithms. All 0 (no priorities set): that order unchanged.
		protected internal int[] FKexAlgorithmPriorities = new int[32], FPublicKeyAlgorithmPriorities = new int[61],
			FEncryptionAlgorithmPriorities = new int[37], FMacAlgorithmPriorities = new int[21], FCompressionAlgorithmPriorities = new int[3];
		protected internal string FObfuscationPassword = "";
		protected internal TSSHKexInitReceivedEvent FOnKexInitReceived;

		/// <summary>Whether cipher Index (an SSH_EA_ id) is offered.</summary>
		public bool this[short Index]
		{
			get { return get_EncryptionAlgorithms(Index); }
			set { set_EncryptionAlgorithms(Index, value); }
		}

		public void set_KexAlgorithmPriorities(short Index, int Value) { FKexAlgorithmPriorities[Index] = Value; UpdateSortedAlgorithms(); }
		public void set_PublicKeyAlgorithmPriorities(short Index, int Value) { FPublicKeyAlgorithmPriorities[Index] = Value; UpdateSortedAlgorithms(); }
		public void set_EncryptionAlgorithmPriorities(short Index, int Value) { FEncryptionAlgorithmPriorities[Index] = Value; UpdateSortedAlgorithms(); }
		public void set_MacAlgorithmPriorities(short Index, int Value) { FMacAlgorithmPriorities[Index] = Value; UpdateSortedAlgorithms(); }
		public void set_CompressionAlgorithmPriorities(short Index, int Value) { FCompressionAlgorithmPriorities[Index] = Value; }

		/// <summary>Reorders the preference lists by priority (stable: equal priorities keep their order).</summary>
		protected internal void ApplyAlgorithmPriorities()
		{
			FSortedKexAlgorithms = ByPriority(FSortedKexAlgorithms, FKexAlgorithmPriorities);
			FSortedPublicKeyAlgorithms = ByPriority(FSortedPublicKeyAlgorithms, FPublicKeyAlgorithmPriorities);
			FSortedEncryptionAlgorithms = FSortedRevEncryptionAlgorithms = ByPriority(FSortedEncryptionAlgorithms, FEncryptionAlgorithmPriorities);
			FSortedMacAlgorithms = FSortedRevMacAlgorithms = ByPriority(FSortedMacAlgorithms, FMacAlgorithmPriorities);
		}

		static int[] ByPriority(int[] Sorted, int[] Priorities)
		{
			if (Sorted == null)
				return null;
			int[] Result = (int[])Sorted.Clone();
			int[] Order = new int[Result.Length];
			for (int i = 0; i < Order.Length; i++)
				Order[i] = i;
			Array.Sort(Order, (a, b) => Priorities[Result[a]] != Priorities[Result[b]] ? Priorities[Result[b]].CompareTo(Priorities[Result[a]]) : a.CompareTo(b));
			int[] Copy = new int[Result.Length];
			for (int i = 0; i < Order.Length; i++)
				Copy[i] = Result[Order[i]];
			return Copy;
		}

		/// <summary>
		/// Resets the algorithm flags and priorities to the base preset: the algorithms the transport performs (see the
		/// flag initialisers of TElSSHClass.Client.cs). That is the only preset the transport has, so every configuration
		/// value selects it.
		/// </summary>
		public void Configure(TSBSSHPredefinedConfiguration Configuration)
		{
			FKexAlgorithms = Flags(32, SBSSHConstants.__Global.SSH_KEX_CURVE25519);
			FPublicKeyAlgorithms = Flags(61, SBSSHConstants.__Global.SSH_PK_ED25519, SBSSHConstants.__Global.SSH_PK_ECDSA_NIST_P256,
				SBSSHConstants.__Global.SSH_PK_ECDSA_NIST_P384, SBSSHConstants.__Global.SSH_PK_ECDSA_NIST_P521, SBSSHConstants.__Global.SSH_PK_RSA_SHA256, SBSSHConstants.__Global.SSH_PK_RSA_SHA512);
			FEncryptionAlgorithms = Flags(37, SBSSHConstants.__Global.SSH_EA_AES128_CTR, SBSSHConstants.__Global.SSH_EA_AES192_CTR, SBSSHConstants.__Global.SSH_EA_AES256_CTR);
			FMacAlgorithms = Flags(21, SBSSHConstants.__Global.SSH_MA_HMAC_SHA2_256, SBSSHConstants.__Global.SSH_MA_HMAC_SHA2_512, SBSSHConstants.__Global.SSH_MA_HMAC_SHA1);
			FCompressionAlgorithms = Flags(SBSSHConstants.__Global.SSH2CompStrings.Length, SBSSHConstants.__Global.SSH_CA_NONE);
			foreach (int[] P in new[] { FKexAlgorithmPriorities, FPublicKeyAlgorithmPriorities, FEncryptionAlgorithmPriorities, FMacAlgorithmPriorities, FCompressionAlgorithmPriorities })
				Array.Clear(P, 0, P.Length);
			UpdateSortedAlgorithms();
		}

		/// <summary>The software name of the identification string.</summary>
		public string SoftwareName { get { return FSoftwareName; } set { FSoftwareName = value; } }
		/// <summary>Compression is asked for (the compression names are offered first).</summary>
		public bool ForceCompression { get { return FRequestCompression; } set { FRequestCompression = value; } }
		public int CompressionLevel { get { return FCompressionLevel; } set { FCompressionLevel = value; } }
		public bool ObfuscateHandshake { get { return FObfuscateHandshake; } set { FObfuscateHandshake = value; } }
		public string ObfuscationPassword { get { return FObfuscationPassword; } set { FObfuscationPassword = value; } }
		public TSBSSHStrictKexMode StrictKexMode { get { return FStrictKexMode; } set { FStrictKexMode = value; } }

		/// <summary>The algorithm names of the KEXINIT this end would send: kex, host key, ciphers, MACs, compression (each direction).</summary>
		public void GetProvisionalKexInit(SBStringList.TElStringList List)
		{
			foreach (byte[] L in new[] { WriteKexAlgorithms(false), WriteServerHostKeyAlgorithms(false), WriteEncAlgorithmsCS(false),
				WriteEncAlgorithmsSC(false), WriteMACAlgorithmsCS(false), WriteMACAlgorithmsSC(false), WriteCompAlgorithmsCS(false), WriteCompAlgorithmsSC(false) })
				List.Add(SBUtils.__Global.StringOfBytes(L));
		}

		public event TSSHKexInitReceivedEvent OnKexInitReceived { add { FOnKexInitReceived += value; } remove { FOnKexInitReceived -= value; } }

		/// <summary>The peer's KEXINIT name-lists, offered to OnKexInitReceived.</summary>
		protected internal void DoKexInitReceived(string[] Lists)
		{
			if (FOnKexInitReceived == null)
				return;
			SBStringList.TElStringList KexLines = new SBStringList.TElStringList();
			foreach (string L in Lists)
				KexLines.Add(L);
			FOnKexInitReceived(this, KexLines);
		}
	}
}
