/*
 * Holds the option flags for a PIV smart-card crypto provider, on top of the smart-card options
 * base. Init runs the base initializer, then sets defaults that differ from the EMV options.
 * Public-key and symmetric operations are on, while hashing and non-private operations are off.
 * Assign copies the base settings, then the five flags when the source is PIV card options;
 * FCardHandle is not copied. The four properties expose every flag except
 * FIgnoreReportedSupportedAlgorithms, with no validation.
 */
using System;
using SBCryptoProv;
using SBConstants;

namespace SBCryptoProvCardPIV
{
	public class TElPIVCardCryptoProviderOptions : SBCryptoProvCard.TElSmartCardCryptoProviderOptions
	{
		protected internal bool FIgnoreReportedSupportedAlgorithms;
		protected internal bool FUseForPublicKeyOperations;
		protected internal bool FUseForSymmetricKeyOperations;
		protected internal bool FUseForHashingOperations;
		protected internal bool FUseForNonPrivateOperations;
		protected internal IntPtr FCardHandle;
		protected internal override void Init()
		{
			base.Init();
			FIgnoreReportedSupportedAlgorithms = false;
			FUseForPublicKeyOperations = true;
			// Symmetric operations default to on here but to off in the EMV options, so code that
			// assumes one default for both card types will differ.
			FUseForSymmetricKeyOperations = true;
			FUseForHashingOperations = false;
			FUseForNonPrivateOperations = false;
		}

		public override void Assign(TElCustomCryptoProviderOptions Options)
		{
			base.Assign(Options);
			// A null source or a different option type fails this test, so only base.Assign
			// applies and the flags below stay as they were.
			if (Options is TElPIVCardCryptoProviderOptions)
			{
				this.FUseForPublicKeyOperations = (Options as TElPIVCardCryptoProviderOptions).FUseForPublicKeyOperations;
				this.FUseForSymmetricKeyOperations = (Options as TElPIVCardCryptoProviderOptions).FUseForSymmetricKeyOperations;
				this.FUseForHashingOperations = (Options as TElPIVCardCryptoProviderOptions).FUseForHashingOperations;
				this.FUseForNonPrivateOperations = (Options as TElPIVCardCryptoProviderOptions).FUseForNonPrivateOperations;
				this.FIgnoreReportedSupportedAlgorithms = (Options as TElPIVCardCryptoProviderOptions).FIgnoreReportedSupportedAlgorithms;
			}
		}

		public bool UseForPublicKeyOperations
		{
			get
			{
				return FUseForPublicKeyOperations;
			}
			set
			{
				FUseForPublicKeyOperations = value;
			}
		}

		public bool UseForSymmetricKeyOperations
		{
			get
			{
				return FUseForSymmetricKeyOperations;
			}
			set
			{
				FUseForSymmetricKeyOperations = value;
			}
		}

		public bool UseForHashingOperations
		{
			get
			{
				return FUseForHashingOperations;
			}
			set
			{
				FUseForHashingOperations = value;
			}
		}

		public bool UseForNonPrivateOperations
		{
			get
			{
				return FUseForNonPrivateOperations;
			}
			set
			{
				FUseForNonPrivateOperations = value;
			}
		}
	}
}
