/*
 * Decides whether a CRL can be relied on. It first applies rules about how critical the delta-CRL
 * and FreshestCRL extensions are, then uses the shared validation stack to detect loops. Next it
 * collects candidate signer certificates and checks the CRL signature against each one in turn. An
 * untrusted signer has its own chain validated recursively through InternalValidate, followed by a
 * key-usage policy check. Failures never clear bits in the caller's Reason; they only OR more bits
 * in, and the result stays false unless a candidate succeeds.
 */
using System;
#pragma warning disable 219

namespace SBCertValidator
{

	public partial class TElX509CertificateValidator : SBBaseClasses.TSBControlBase
	{
		/// <summary>
		/// Extension bit masks, tested as (Included &amp; flag) == flag against the CRL's or issuer
		/// certificate's Extensions.Included.
		/// </summary>
		private const int CrlExtAuthorityKeyIdentifier = 1;

		private const int CrlExtDeltaCrlIndicator = 8;

		private const int CrlExtFreshestCrl = 32;

		private const int CertExtKeyUsage = 4;

		private const int CrlValidationOk = 0;

		/// <summary>
		/// Reason bits OR'ed into the caller's Reason, so bits already set by earlier checks are
		/// kept.
		/// </summary>
		private const int CrlReasonInvalidExtensions = 128;

		private const int CrlReasonInvalidKeyUsage = 1024;

		private const int CrlReasonPathUnvalidated = 8192;

		protected internal bool ValidateCRL(
			SBCustomCertStorage.TElCustomCertStorage AdditionalCertificates, SBCRL.TElAbstractCRL CRL,
			System.DateTime ValidityMoment, System.DateTime CRLCertifiedTime, System.DateTime LastValidityMoment,
			System.DateTime ValidationStartTime, SBLists.ArrayList ValidationStack, ref int Reason)
		{
			var result = default(bool);
			this.GetDefaultLogger().CRLValidationBegin(CRL, ValidityMoment);
			try
			{
				var VStatus = SBX509.TSBCertificateValidity.cvInvalid;
				// A delta CRL must mark its indicator extension critical; if bit 8 is present and
				// the extension is non-critical, the method fails before any signer lookup.
				if (((CRL.Extensions.Included & CrlExtDeltaCrlIndicator) == CrlExtDeltaCrlIndicator) && (!CRL.Extensions.DeltaCRLIndicator.Critical))
				{
					GetDefaultLogger().AddLogEntry("Delta CRL indicator extension is not marked critical");
					Reason |= CrlReasonInvalidExtensions;

					return result;
				}

				// FreshestCRL must be non-critical, and it may not appear on a CRL that also
				// carries the delta indicator.
				if ((CRL.Extensions.Included & CrlExtFreshestCrl) == CrlExtFreshestCrl)
				{
					if (CRL.Extensions.FreshestCRL.Critical)
					{
						GetDefaultLogger().AddLogEntry("CRL FreshestCRL extension is marked critical");
						Reason |= CrlReasonInvalidExtensions;

						return result;
					}

					if ((CRL.Extensions.Included & CrlExtDeltaCrlIndicator) == CrlExtDeltaCrlIndicator)
					{
						GetDefaultLogger().AddLogEntry("Delta CRL contains FreshestCRL extension");
						Reason |= CrlReasonInvalidExtensions;

						return result;
					}
				}

				// The CRL is already being validated further up the stack. With FIgnoreChainLoops
				// the method returns true, but the path-unvalidated reason bit is still set either
				// way.
				if (CRLPresentInStack(CRL, ValidationStack))
				{
					GetDefaultLogger().AddLogEntry("CRL found on stack: chain loop detected, exiting");
					if (FIgnoreChainLoops)
					{
						this.GetDefaultLogger().AddLogEntry("Chain loop ignored, skipping validation");
						VStatus = SBX509.TSBCertificateValidity.cvOk;
						result = true;
					}
					else
						VStatus = SBX509.TSBCertificateValidity.cvChainUnvalidated;
		
					Reason |= CrlReasonPathUnvalidated;
					return result;
				}
		
				// Pushed before any recursive signer validation, so a signer chain that leads back
				// to this CRL hits the check above. The finally block removes it again on every
				// exit path.
				ValidationStack.Add(CRL);
				try
				{
					using (var CACerts = new SBCertValidator.TElX509CACertificateList())
					{
						if ((CrlExtAuthorityKeyIdentifier & CRL.Extensions.Included) == CrlExtAuthorityKeyIdentifier)
						{
							// With an authority key identifier, candidates are searched by issuer
							// name plus key id. When FIgnoreCRLIssuerKeyID is set, a second search
							// with an empty key id adds name-only matches to the same list.
							FindSignerCertificates(AdditionalCertificates, CRL.Issuer, CRL.Extensions.AuthorityKeyIdentifier.KeyIdentifier, ValidityMoment, CACerts);

							if (FIgnoreCRLIssuerKeyID)
								FindSignerCertificates(AdditionalCertificates, CRL.Issuer, SBUtils.__Global.EmptyArray(), ValidityMoment, CACerts);
						}
						else
							FindSignerCertificates(AdditionalCertificates, CRL.Issuer, SBUtils.__Global.EmptyArray(), ValidityMoment, CACerts);
		
						if (CACerts.Count > 0)
						{
							GetDefaultLogger().AddLogEntry(SBStrUtils.__Global.IntToStr(CACerts.Count) + " candidate signing certificate(s) have been found:");
							var loopStop1 = CACerts.Count - 1;
							for (int i = 0, loopStop = loopStop1; i <= loopStop; i++)
							{
								string suffix;
								if (CACerts[i].Trusted)
									suffix = " (trusted)";
								else
									suffix = "";

								GetDefaultLogger().AddLogEntry("  - " + __Global.GetCertIdentifierForLogger(CACerts[i].Certificate, false) + suffix);
							}

							// Candidates are tried in list order, and the first one that yields a
							// true result ends the loop.
							var loopStop2 = CACerts.Count - 1;
							for (int i = 0, loopStop = loopStop2; i <= loopStop; i++)
							{
								var IssuerCert = CACerts[i].Certificate;
								var Trusted = CACerts[i].Trusted;
								var CertifiedTime = CACerts[i].CertifiedTime;
		
								GetDefaultLogger().AddLogEntry("Processing CRL signer " + SBStrUtils.__Global.IntToStr(i + 1) + " of " + SBStrUtils.__Global.IntToStr(CACerts.Count) + " (" + __Global.GetCertIdentifierForLogger(IssuerCert, true) + ")");
		
								// A signature mismatch only logs and moves on to the next
								// candidate; result stays false.
								if (CRL.Validate(IssuerCert) != CrlValidationOk)
									GetDefaultLogger().AddLogEntry("Failed to validate CRL signature");
								else
								{
									if (!Trusted)
									{
										// A signer already on the stack is accepted without
										// recursing, which avoids infinite validation.
										if (!CertificatePresentInStack(IssuerCert, ValidationStack))
										{
											DateTime NewValidityMoment;
	
											GetDefaultLogger().AddLogEntry("Validating CRL signer chain");
		
											// Picks the moment for the inner validation.
											// FFixedValidityMoment uses ThisUpdate; sources 0 or 5
											// use the validation start time; otherwise
											// AdjustValidityMoment decides. Any moment earlier
											// than ThisUpdate is then raised to ThisUpdate.
											if (FFixedValidityMoment)
												NewValidityMoment = CRL.ThisUpdate;
											else
											{
												if ((CRL.Source == 5) || (CRL.Source == 0))
												{
													NewValidityMoment = ValidationStartTime;

													GetDefaultLogger().AddLogEntry("Using the validation start time for the inner validation (" + SBDateUtils.__Global.DateTimeToString(NewValidityMoment) + ")");
												}
												else
													NewValidityMoment = AdjustValidityMoment(ValidityMoment, CRLCertifiedTime, CertifiedTime, LastValidityMoment);
	
												if (SBDateUtils.__Global.DateTimeBefore(NewValidityMoment, CRL.ThisUpdate))
												{
													NewValidityMoment = CRL.ThisUpdate;
													GetDefaultLogger().AddLogEntry("Overriding validity moment with CRL's ThisUpdate time for the inner validation (" + SBDateUtils.__Global.DateTimeToString(NewValidityMoment) + ")");
												}
											}
		
											// InternalValidate reports through VStatus and may add
											// bits to Reason even when a later candidate succeeds.
											InternalValidate(IssuerCert, AdditionalCertificates,
												false, NewValidityMoment, LastValidityMoment, ValidationStartTime,
												ValidationStack, ref VStatus, ref Reason);
										}
										else
										{
											GetDefaultLogger().AddLogEntry("CRL signing certificate is already present in the validation stack, so performing no further validation");

											VStatus = SBX509.TSBCertificateValidity.cvOk;
										}
	
										// Only cvOk from the inner validation, or from the stack
										// shortcut, counts as success.
										result = (VStatus == SBX509.TSBCertificateValidity.cvOk);
		
										if (result)
										{
											GetDefaultLogger().AddLogEntry("CRL validated successfully, just performing a couple of further policy checks");
											
											// policy - only mark CRL invalid in validator if KU is present; otherwise, never mark invalid
											
											// KeyUsage check. MUST be present if KU extension is present.
											if ((IssuerCert.Extensions.Included & CertExtKeyUsage) == CertExtKeyUsage)
											{
												// The CRLSign bit is enforced only when the issuer
												// carries a KeyUsage extension and
												// FIgnoreRevocationKeyUsage is off; a failure here
												// rejects the candidate.
												if ((!IssuerCert.Extensions.KeyUsage.CRLSign) && (!FIgnoreRevocationKeyUsage))
												{
													VStatus = SBX509.TSBCertificateValidity.cvInvalid;
													Reason |= CrlReasonInvalidKeyUsage;
													result = false;
												}
											}
										
											if (!result)
											{
												GetDefaultLogger().AddLogEntry("Policy checks failed");
											}
										}
		
									}
									else
									{
										GetDefaultLogger().AddLogEntry("CRL signer is trusted, no further validation is needed");
										result = true;
									}
		
									// On failure the loop continues, and result is recomputed for
									// each untrusted candidate.
									if (result)
										break;
								}
							}
						}
						else
							GetDefaultLogger().AddLogEntry("CRL signing certificate was not found");
					}
				}
				finally
				{
					ValidationStack.Remove(CRL);
				}
			}
			finally
			{
				// Logged on every exit, including the early returns above, with the final result
				// and the accumulated Reason.
				GetDefaultLogger().CRLValidationEnd(CRL, result, Reason);
			}

			return result;
		}
	}
}
