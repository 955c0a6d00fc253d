/*
 * Models the ML-KEM algorithm identifier: it accepts the 512, 768 and 1024 OIDs, takes absent or
 * NULL parameters on load and writes none, and reports itself as a public-key and encryption
 * algorithm, never a signature one.
 */
using System;
using SBUtils;
using SBASN1;
using SBASN1Tree;
using SBAlgorithmIdentifier;
using SBConstants;
using SBStrUtils;
using static SBASN1.__Global;
using static SBBufferUtils.__Global;
using static SBConstants.__Global;

namespace SBAlgorithmIdentifier
{
    using TBytes = System.Byte[];

    using SBBufferUtils;

    public class TElMLKEMAlgorithmIdentifier : TElAlgorithmIdentifier
	{
		internal override void LoadParameters(TElASN1ConstrainedTag Tag)
		{
			// A missing second child or an ASN.1 NULL is accepted; any other parameters value
			// throws.
			if (Tag.Count < 2 || Tag.GetField(1).CheckType(SB_ASN1_NULL, false))
				return;
			else
				throw new EElAlgorithmIdentifierError("Invalid algorithm identifier parameters");
		}
		
		/// <summary>
		/// Adds nothing to the tag.
		/// </summary>
		internal override void SaveParameters(TElASN1ConstrainedTag Tag)
		{
		}
		
		internal override bool CheckAlgorithmOID(TBytes OID)
		{
			bool result = (CompareContent(OID, SB_OID_MLKEM_512) ||
				CompareContent(OID, SB_OID_MLKEM_768) ||
				CompareContent(OID, SB_OID_MLKEM_1024));
			return result;
		}

		internal override void SetAlgorithmOID(TBytes Value)
		{
			base.SetAlgorithmOID(Value);
		}

		internal override bool GetIsSignatureAlgorithm()
		{
			bool result = false;
			return result;
		}

		internal override bool GetIsPublicKeyAlgorithm()
		{
			// The public-key and encryption checks test the current FAlgorithmOID against the same
			// three OIDs.
			bool result = (CompareContent(FAlgorithmOID, SB_OID_MLKEM_512) ||
				CompareContent(FAlgorithmOID, SB_OID_MLKEM_768) ||
				CompareContent(FAlgorithmOID, SB_OID_MLKEM_1024));
			return result;
		}

		internal override bool GetIsEncryptionAlgorithm()
		{
			bool result = (CompareContent(FAlgorithmOID, SB_OID_MLKEM_512) ||
				CompareContent(FAlgorithmOID, SB_OID_MLKEM_768) ||
				CompareContent(FAlgorithmOID, SB_OID_MLKEM_1024));
			return result;
		}

		internal override int GetSignatureHashAlgorithm()
		{
			// There is no hash to report because this is not a signature algorithm.
			int result = SB_CERT_HASH_ALGORITHM_UNKNOWN;
			return result;
		}
		
		public TElMLKEMAlgorithmIdentifier()
		{
			// Starts as the 512 variant until a caller sets another OID.
			AlgorithmOID = SB_OID_MLKEM_512;
		}
		
		public override void Assign(TElAlgorithmIdentifier Source)
		{
			base.Assign(Source);
			// The type check runs after base.Assign, so any non-ML-KEM source throws.
			if (!(Source is TElMLKEMAlgorithmIdentifier))
				throw new EElAlgorithmIdentifierError("Invalid algorithm identifier");
		}
	}
}
