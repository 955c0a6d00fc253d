/*
 * Holds the option flags for an EMV smart-card crypto provider, on top of the smart-card options
 * base. Init runs the base initializer, then sets defaults: public-key and non-private operations
 * on, symmetric and hashing operations off, and reported supported algorithms honoured. Assign
 * copies the base settings, then copies the five flags only when the source is also EMV card
 * options. FCardData and FCardHandle are not copied there. The four properties read and write
 * their flags directly, with no checks.
 */
using System;
using SBCryptoProv;
using SBConstants;

namespace SBCryptoProvCardEMV
{
	public class TElEMVCardCryptoProviderOptions : SBCryptoProvCard.TElSmartCardCryptoProviderOptions
	{
		/// <summary>
		/// This flag has no public property in this class, so outside the assembly it changes only
		/// through Assign or a subclass.
		/// </summary>
		protected internal bool FIgnoreReportedSupportedAlgorithms;
		protected internal bool FUseForPublicKeyOperations;
		protected internal bool FUseForSymmetricKeyOperations;
		protected internal bool FUseForHashingOperations;
		protected internal bool FUseForNonPrivateOperations;
		protected internal byte[] FCardData;
		protected internal IntPtr FCardHandle;
		internal static byte[] GO;
		protected internal override void Init()
		{
			base.Init();
			FIgnoreReportedSupportedAlgorithms = false;
			FUseForPublicKeyOperations = true;
			FUseForSymmetricKeyOperations = false;
			FUseForHashingOperations = false;
			FUseForNonPrivateOperations = true;
		}

		public override void Assign(TElCustomCryptoProviderOptions Options)
		{
			base.Assign(Options);
			// The is test is false for null and for other option types. In those cases only
			// base.Assign has any effect, and these flags keep their current values.
			if (Options is TElEMVCardCryptoProviderOptions)
			{
				this.FUseForPublicKeyOperations = (Options as TElEMVCardCryptoProviderOptions).FUseForPublicKeyOperations;
				this.FUseForSymmetricKeyOperations = (Options as TElEMVCardCryptoProviderOptions).FUseForSymmetricKeyOperations;
				this.FUseForHashingOperations = (Options as TElEMVCardCryptoProviderOptions).FUseForHashingOperations;
				this.FUseForNonPrivateOperations = (Options as TElEMVCardCryptoProviderOptions).FUseForNonPrivateOperations;
				this.FIgnoreReportedSupportedAlgorithms = (Options as TElEMVCardCryptoProviderOptions).FIgnoreReportedSupportedAlgorithms;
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
