// Moved out of SBCryptoProvBuiltin.cs, unchanged: that file holds this unit's provider options followed by
// several Core classes (ArrayCache, the error registry, connection-info copier ...) that need the component layer and TLS;
// the options are what the built-in keys and provider need.
using System;
using System.Collections;


using SBUtils;
using SBLists;
using SBConstants;
using SBCryptoProv;



namespace SBCryptoProvBuiltIn
{
	/// <exclude/>
	/// <summary>
	/// 
	/// Description:
	///     Options for the builtin crypto provider.
	/// </summary>
	public class TElBuiltInCryptoProviderOptions : SBCryptoProv.TElCustomCryptoProviderOptions
	{
		/// <summary>
		/// Defaults for these fields are set in Init, not here; Assign copies all eight, so a new
		/// field needs an entry in both places.
		/// </summary>
		protected internal bool FUsePlatformKeyGeneration;
		protected internal bool FRollbackToBuiltInKeyGeneration;
		protected internal bool FUseTimingAttackProtection;
		protected internal bool FAutoVerifyCreatedSignatures;
		protected internal bool FAlignEncryptedDataToKeyLength;
		protected internal bool FUseShortenedDHKeys;
		protected internal TSBHardwareCryptoUsePolicy FHardwareCryptoUsePolicy;
		protected internal bool FSaveECPrivateKeyParameters;
	
		protected internal override void Init()
		{
			// Base defaults are applied first so the values below win for the built-in provider.
			base.Init();
			// Platform key generation is off by default; the rollback flag set next only matters
			// once it is switched on.
			FUsePlatformKeyGeneration = false;
			FRollbackToBuiltInKeyGeneration = true;
			FUseTimingAttackProtection = true;
			FAutoVerifyCreatedSignatures = true;
			FAlignEncryptedDataToKeyLength = true;
			FUseShortenedDHKeys = false;
			FHardwareCryptoUsePolicy = TSBHardwareCryptoUsePolicy.hcupAuto;
			FSaveECPrivateKeyParameters = false;
		}

		
		/// <summary>
		/// Copies crypto provider options from another crypto provider options object.
		/// </summary>
		/// <param name="Options">The options object to copy crypto provider options from.</param>
		public override void Assign(TElCustomCryptoProviderOptions Options)
		{
			// Base options are copied for any options object; the provider-specific fields below
			// are copied only when the source is also built-in options, otherwise they keep their
			// current values.
			base.Assign(Options);

			if (Options is TElBuiltInCryptoProviderOptions)
			{
				FUsePlatformKeyGeneration = (Options as  TElBuiltInCryptoProviderOptions).FUsePlatformKeyGeneration;
				FUseTimingAttackProtection = (Options as  TElBuiltInCryptoProviderOptions).FUseTimingAttackProtection;
				FRollbackToBuiltInKeyGeneration = (Options as  TElBuiltInCryptoProviderOptions).FRollbackToBuiltInKeyGeneration;
				FAutoVerifyCreatedSignatures = (Options as  TElBuiltInCryptoProviderOptions).FAutoVerifyCreatedSignatures;
				FAlignEncryptedDataToKeyLength = (Options as TElBuiltInCryptoProviderOptions).FAlignEncryptedDataToKeyLength;
				FUseShortenedDHKeys = (Options as TElBuiltInCryptoProviderOptions).FUseShortenedDHKeys;
				FHardwareCryptoUsePolicy = (Options as TElBuiltInCryptoProviderOptions).FHardwareCryptoUsePolicy;
				FSaveECPrivateKeyParameters = (Options as TElBuiltInCryptoProviderOptions).FSaveECPrivateKeyParameters;
			}
		}

		public bool UsePlatformKeyGeneration
		{
			get
			{
				return FUsePlatformKeyGeneration;
			}
			set
			{
				FUsePlatformKeyGeneration = value;
			}
		}

		public bool RollbackToBuiltInKeyGeneration
		{
			get
			{
				return FRollbackToBuiltInKeyGeneration;
			}
			set
			{
				FRollbackToBuiltInKeyGeneration = value;
			}
		}

		public bool UseTimingAttackProtection
		{
			get
			{
				return FUseTimingAttackProtection;
			}
			set
			{
				FUseTimingAttackProtection = value;
			}
		}

		public bool AutoVerifyCreatedSignatures
		{
			get
			{
				return FAutoVerifyCreatedSignatures;
			}
			set
			{
				FAutoVerifyCreatedSignatures = value;
			}
		}

		public bool AlignEncryptedDataToKeyLength
		{
			get
			{
				return FAlignEncryptedDataToKeyLength;
			}
			set
			{
				FAlignEncryptedDataToKeyLength = value;
			}
		}

		public bool UseShortenedDHKeys
		{
			get
			{
				return FUseShortenedDHKeys;
			}
			set
			{
				FUseShortenedDHKeys = value;
			}
		}

		public TSBHardwareCryptoUsePolicy HardwareCryptoUsePolicy
		{
			get
			{
				return FHardwareCryptoUsePolicy;
			}
			set
			{
				FHardwareCryptoUsePolicy = value;
			}
		}

		public bool SaveECPrivateKeyParameters
		{
			get
			{
				return FSaveECPrivateKeyParameters;
			}
			set
			{
				FSaveECPrivateKeyParameters = value;
			}

		}

		
	}
}
