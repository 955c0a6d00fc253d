// The RSA-PSS scheme parameter helpers the CAdES signer engine calls, moved unchanged out of CryptoHelpers.cs
// (which stays out of the build: it names the validator, storages, CMS and DC units); and ConvertTimestampType written over
// the built SBCMS timestamp kinds: CryptoHelpers.cs's copy maps another version of TSBCMSTimestampType (tt* names).
namespace Core
{
	public partial class CryptoHelpers
	{
		/// <summary>
		/// The component's timestamp kind (tstGeneric 3, tstESC 4, tstContent 5, tstCertsAndCRLs 6, tstArchive 7, tstArchive2 8,
		/// tstArchive3 9 of nsoftware.SecureBlackbox.Constants) of a CMS timestamp; 0 for the other kinds.
		/// </summary>
		public static int ConvertTimestampType(SBCMS.TSBCMSTimestampType Tt)
		{
			switch (Tt)
			{
				case SBCMS.TSBCMSTimestampType.cvtGeneric: return 3;
				case SBCMS.TSBCMSTimestampType.cvtESC: return 4;
				case SBCMS.TSBCMSTimestampType.cvtContent: return 5;
				case SBCMS.TSBCMSTimestampType.cvtCertsAndCRLs: return 6;
				case SBCMS.TSBCMSTimestampType.cvtArchive: return 7;
				case SBCMS.TSBCMSTimestampType.cvtArchive2: return 8;
				case SBCMS.TSBCMSTimestampType.cvtArchive3: return 9;
				default: return 0;
			}
		}

		/// <summary>
		/// Does nothing for a null certificate or one whose key is not RSA.
		/// </summary>
		public static void ApplyPSSSchemeParamsToCert(SBX509.TElX509Certificate Cert, string SchemeParams, string HashAlgorithm)
		{
			if (!StreamUtils.IsNotNull(Cert) || !(Cert.KeyMaterial is SBPublicKeyCrypto.TElRSAKeyMaterial))
				return;

			ApplyPSSSchemeParamsToKeyMaterial(Cert.KeyMaterial, SchemeParams, HashAlgorithm);
		}

		/// <summary>
		/// Applies RSA-PSS scheme parameters ("Name=Value;...") to RSA key material. Other key
		/// types are left untouched.
		/// </summary>
		public static void ApplyPSSSchemeParamsToKeyMaterial(SBPublicKeyCrypto.TElPublicKeyMaterial KeyMaterial, string SchemeParams, string HashAlgorithm)
		{
			if (!(KeyMaterial is SBPublicKeyCrypto.TElRSAKeyMaterial))
				return;

			bool SaltSizeApplied = false;
			if (!SBStrUtils.__Global.StringIsEmpty(SchemeParams))
			{
				string[] SchemeParamsList;
				string PName, PVal;
				string MGFAlg = "";
				int i;
				int HashForMGF = 32767;
				SchemeParamsList = SBStrUtils.__Global.StringSplit(SchemeParams, ';', true);
				if (SchemeParamsList != null)
					for (i = 0; i < SchemeParamsList.Length; i++)
					{
						// An entry without '=' aborts the whole parse, so fields assigned to
						// earlier entries stay applied to the key material.
						if (!SBStrUtils.__Global.StringSplitPV(SchemeParamsList[i], out PName, out PVal, '='))
							ValueUtilities.ThrowWithCode(0x00100002, "Invalid scheme params value");

						// Names and values are trimmed here, so "SaltSize = 20" is accepted. The
						// other parsers in this class compare names without trimming.
						PName = ValueUtilities.TrimOrEmpty(PName);
						PVal = ValueUtilities.TrimOrEmpty(PVal);

						if (SBStrUtils.__Global.StringEquals(PName, "SaltSize", true))
						{
							(KeyMaterial as SBPublicKeyCrypto.TElRSAKeyMaterial).SaltSize = SBStrUtils.__Global.StrToIntDef(PVal, 0);
							SaltSizeApplied = true;
						}
						else if (SBStrUtils.__Global.StringEquals(PName, "StrLabel", true))
						{
							(KeyMaterial as SBPublicKeyCrypto.TElRSAKeyMaterial).StrLabel = PVal;
						}
						else if (SBStrUtils.__Global.StringEquals(PName, "TrailerField", true))
						{
							(KeyMaterial as SBPublicKeyCrypto.TElRSAKeyMaterial).TrailerField = SBStrUtils.__Global.StrToIntDef(PVal, 0);
						}
						else if (SBStrUtils.__Global.StringEquals(PName, "MGFAlgorithm", true))
						{
							MGFAlg = PVal;
						}
						else if (SBStrUtils.__Global.StringEquals(PName, "MGFHashAlgorithm", true))
						{
							HashForMGF = GetHashAlgorithmId(PVal);
						}
						else if (SBStrUtils.__Global.StringEquals(PName, "Scheme", true))
						{
							// do nothing
						}
						else if (SBStrUtils.__Global.StringEquals(PName, "InputIsHash", true))
						{
							// do nothing
						}
						else
							ValueUtilities.ThrowWithCode(0x00100002, "Invalid scheme params value");
					}
				// This runs even when MGFAlgorithm was absent. An empty name maps to 32767, which
				// is skipped, so the key keeps its MGF.
				i = (int)GetMgfAlgorithmId(MGFAlg, HashForMGF);
				if (i != 32767)
					(KeyMaterial as SBPublicKeyCrypto.TElRSAKeyMaterial).MGFAlgorithm = (int)i;
			}
			// The salt size defaults to the digest length only when the scheme params gave none, a
			// hash name is given, the MGF is 513 and the key is not in rsaPSS format. For example,
			// "SHA256" gives a salt size of 32.
			if (!SaltSizeApplied && (!SBStrUtils.__Global.StringIsEmpty(HashAlgorithm))
					&& ((KeyMaterial as SBPublicKeyCrypto.TElRSAKeyMaterial).MGFAlgorithm == 513)
					&& ((KeyMaterial as SBPublicKeyCrypto.TElRSAKeyMaterial).KeyFormat != SBPublicKeyCrypto.TSBRSAKeyFormat.rsaPSS) )
			{
				int Size = SBUtils.__Global.GetDigestSizeBytes(GetHashAlgorithmId(HashAlgorithm));
				// An unrecognized hash name yields no positive size, so the salt size is left as
				// it was.
				if (Size > 0)
					(KeyMaterial as SBPublicKeyCrypto.TElRSAKeyMaterial).SaltSize = Size;
			}
		}

	}
}
