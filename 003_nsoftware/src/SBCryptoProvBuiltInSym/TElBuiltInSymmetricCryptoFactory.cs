// Written from its callers (the built-in crypto context, TElBuiltInExtendedSymmetricCryptoFactory): the built-in symmetric crypto
// factory is absent from the first commit (only the members called). It keeps the registered cipher classes (their metaclasses)
// and creates the first class that supports an algorithm; RegisterDefaultClasses registers the built-in ciphers that are in the
// build (AES; DES and 3DES over the written SBDES: the others need cipher units absent from the first commit).
using System.Collections.Generic;
using SBCryptoProvBuiltIn;

namespace SBCryptoProvBuiltInSym
{
	public partial class TElBuiltInSymmetricCryptoFactory : SBBaseClasses.TSBDisposableBase
	{
		protected internal List<TElBuiltInSymmetricCrypto.MetaClass> FRegisteredClasses = new List<TElBuiltInSymmetricCrypto.MetaClass>();

		public TElBuiltInSymmetricCryptoFactory()
		{
			RegisterDefaultClasses();
		}

		protected internal virtual void RegisterDefaultClasses()
		{
			RegisterClass(TElBuiltInAESSymmetricCrypto.MetaClass.Instance);
			RegisterDESClasses();
		}

		/// <summary>DES and 3DES (TElBuiltInSymmetricCryptoFactory.DES.cs, when the DES classes are built).</summary>
		partial void RegisterDESClasses();

		public void RegisterClass(TElBuiltInSymmetricCrypto.MetaClass Cls)
		{
			FRegisteredClasses.Add(Cls);
		}

		/// <summary>A crypto for AlgID in Mode, or null when no registered class supports it.</summary>
		public TElBuiltInSymmetricCrypto CreateInstance(int AlgID, TSBBuiltInSymmetricCryptoMode Mode = TSBBuiltInSymmetricCryptoMode.cmDefault)
		{
			foreach (var Cls in FRegisteredClasses)
				if (Cls.IsAlgorithmSupported(AlgID))
					return (TElBuiltInSymmetricCrypto)Cls.@new(AlgID, Mode);
			return null;
		}

		public TElBuiltInSymmetricCrypto CreateInstance(byte[] AlgOID, TSBBuiltInSymmetricCryptoMode Mode = TSBBuiltInSymmetricCryptoMode.cmDefault)
		{
			foreach (var Cls in FRegisteredClasses)
				if (Cls.IsAlgorithmSupported(AlgOID))
					return (TElBuiltInSymmetricCrypto)Cls.@new(AlgOID, Mode);
			return null;
		}

		public bool IsAlgorithmSupported(int AlgID)
		{
			foreach (var Cls in FRegisteredClasses)
				if (Cls.IsAlgorithmSupported(AlgID))
					return true;
			return false;
		}

		public bool IsAlgorithmSupported(byte[] AlgOID)
		{
			foreach (var Cls in FRegisteredClasses)
				if (Cls.IsAlgorithmSupported(AlgOID))
					return true;
			return false;
		}

		/// <summary>False (lengths 0) when no registered class supports the algorithm.</summary>
		public bool GetDefaultKeyAndBlockLengths(int AlgID, ref int KeyLen, ref int BlockLen)
		{
			KeyLen = 0; BlockLen = 0;
			foreach (var Cls in FRegisteredClasses)
				if (Cls.IsAlgorithmSupported(AlgID))
				{
					Cls.GetDefaultKeyAndBlockLengths(AlgID, ref KeyLen, ref BlockLen);
					return true;
				}
			return false;
		}

		public bool GetDefaultKeyAndBlockLengths(byte[] AlgOID, ref int KeyLen, ref int BlockLen)
		{
			KeyLen = 0; BlockLen = 0;
			foreach (var Cls in FRegisteredClasses)
				if (Cls.IsAlgorithmSupported(AlgOID))
				{
					Cls.GetDefaultKeyAndBlockLengths(AlgOID, ref KeyLen, ref BlockLen);
					return true;
				}
			return false;
		}
	}
}
