/*
 * Validates the first certificate chain in a storage at a given time and stores the validity,
 * reason code and log text in inherited members. Each call builds its own
 * TElX509CertificateValidator, copies the stores and attaches it to ChainStateStore; the finally
 * block detaches, disposes and clears them, even if validation throws.
 */
using System;

using SBX509;
using SBCertValidator;
using SBCustomCertStorage;
using SBStrUtils;
using SBConstants;
using SBUtils;

namespace Core
{
	public class CertificateChainValidator : CertValidationSettings
	{
		protected internal TElX509CertificateValidator FCertificateValidator;

		public CertificateChainValidator()
		{
			FCertificateValidator = null;
		}


		public override void DisposeManaged()
		{
			FCertificateValidator = null;
			base.DisposeManaged();
		}


		public void Validate(TElCustomCertStorage Certs, DateTime ValidationTime)
		{
			ResetLabel();
			int ReasonCode = 0;
			int Res = 0;
			TSBCertificateValidity Validity = TSBCertificateValidity.cvChainUnvalidated;

			FCertificateValidator = new TElX509CertificateValidator();
			try
			{
				CopyAllStores();
				ChainStateStore.Attach(FCertificateValidator);

				// Emptying these lists first means only what ApplyCertValidatorSettings adds is
				// used.
				FCertificateValidator.ClearTrustedCertificates();
				FCertificateValidator.ClearBlockedCertificates();
				FCertificateValidator.ClearKnownCertificates();
				FCertificateValidator.ClearKnownCRLs();
				FCertificateValidator.ClearKnownOCSPResponses();
				ApplyCertValidatorSettings(FCertificateValidator);
				FCertificateValidator.LookupCRLByNameIfDPNotPresent = true;

				// -1 marks "no chain"; with ChainCount 0 nothing is validated and the result
				// members are not set here.
				Res = -1;
				if (Certs.ChainCount > 0)
				{
					// The returned value is used as an index into Certs.
					Res = Certs.get_Chains(0);
				}
				
				if (Res > -1)
				{
					FCertificateValidator.Validate(Certs[Res], null, false, ValidationTime, ref Validity, ref ReasonCode);
					ChainDepthLimitValue = CryptoHelpers.ConvertCertificateValidity(Validity);
					ExtraChainFlagsValue = CryptoHelpers.PassThroughInt(ReasonCode);
					ConfigLabelValue = FCertificateValidator.InternalLogger.Log.Text;
				}
			}
			finally
			{
				ChainStateStore.Detach(FCertificateValidator);
				// DisposeAndNull takes a ref object, so the field is passed through a local and
				// cast back.
				var localFCertificateValidator = (object)FCertificateValidator;
				ValueUtilities.DisposeAndNull(ref localFCertificateValidator);
				FCertificateValidator = (TElX509CertificateValidator)localFCertificateValidator;

				ClearStores();
			}
		}
	}
}
