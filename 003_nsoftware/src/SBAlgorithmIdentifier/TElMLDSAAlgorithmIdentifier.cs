/*
 * Describes the ML-DSA family of algorithm identifiers. It accepts six OIDs: three plain ML-DSA
 * levels and three whose constant names pair a level with SHA-512. Each accepted OID is reported
 * as both a signature and a public-key algorithm, never as an encryption one. Parameters must be
 * absent or an ASN.1 NULL when loaded, and none are written when saved. GetSignatureHashAlgorithm
 * returns a separate value only for the SHA-512 variants, and a new instance starts with the
 * SB_OID_MLDSA_44 OID.
 */
using System;
using System.Security;

using SBUtils;
using SBASN1Tree;
using SBConstants;
using SBBufferUtils;

namespace SBAlgorithmIdentifier
{
	/// <summary>
	/// A specialized version of the <see cref="TElAlgorithmIdentifier"/> class that stores ML-DSA algorithm identifier and necessary parameters.
	/// </summary>
	public class TElMLDSAAlgorithmIdentifier : TElAlgorithmIdentifier
	{
		/// <summary>
		/// Field 0 holds the OID, so a count below 2 means there is no parameters field. A second
		/// field is accepted only when CheckType(5, false) matches the ASN.1 NULL tag, and anything
		/// else throws.
		/// </summary>
		internal override void LoadParameters(TElASN1ConstrainedTag Tag)
		{
			// parameters are either absent or NULL
			if ((Tag.Count < 2) || Tag.GetField(1).CheckType(5, false))
			{
				return;
			}
			throw new EElAlgorithmIdentifierError("Invalid algorithm identifier parameters");
		}

		/// <summary>
		/// Writes no parameters field, so a saved identifier carries only its OID even if a NULL
		/// was present when it was loaded.
		/// </summary>
		internal override void SaveParameters(TElASN1ConstrainedTag Tag)
		{
		}

		/// <summary>
		/// Accepts exactly the six ML-DSA OIDs by byte comparison. The same list backs
		/// GetIsSignatureAlgorithm and GetIsPublicKeyAlgorithm, so any OID accepted here reports
		/// true for both.
		/// </summary>
		internal override bool CheckAlgorithmOID(byte[] OID)
		{
			return (
				SBBufferUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_MLDSA_44) ||
				SBBufferUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_MLDSA_65) ||
				SBBufferUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_MLDSA_87) ||
				SBBufferUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_HASH_MLDSA_44_SHA512) ||
				SBBufferUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_HASH_MLDSA_65_SHA512) ||
				SBBufferUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_HASH_MLDSA_87_SHA512)
			);
		}

		internal override void SetAlgorithmOID(byte[] Value)
		{
			base.SetAlgorithmOID(Value);
		}

		internal override bool GetIsSignatureAlgorithm()
		{
			return (
				SBBufferUtils.__Global.CompareContent(FAlgorithmOID, SBConstants.__Global.SB_OID_MLDSA_44) ||
				SBBufferUtils.__Global.CompareContent(FAlgorithmOID, SBConstants.__Global.SB_OID_MLDSA_65) ||
				SBBufferUtils.__Global.CompareContent(FAlgorithmOID, SBConstants.__Global.SB_OID_MLDSA_87) ||
				SBBufferUtils.__Global.CompareContent(FAlgorithmOID, SBConstants.__Global.SB_OID_HASH_MLDSA_44_SHA512) ||
				SBBufferUtils.__Global.CompareContent(FAlgorithmOID, SBConstants.__Global.SB_OID_HASH_MLDSA_65_SHA512) ||
				SBBufferUtils.__Global.CompareContent(FAlgorithmOID, SBConstants.__Global.SB_OID_HASH_MLDSA_87_SHA512)
			);
		}

		internal override bool GetIsPublicKeyAlgorithm()
		{
			return (
				SBBufferUtils.__Global.CompareContent(FAlgorithmOID, SBConstants.__Global.SB_OID_MLDSA_44) ||
				SBBufferUtils.__Global.CompareContent(FAlgorithmOID, SBConstants.__Global.SB_OID_MLDSA_65) ||
				SBBufferUtils.__Global.CompareContent(FAlgorithmOID, SBConstants.__Global.SB_OID_MLDSA_87) ||
				SBBufferUtils.__Global.CompareContent(FAlgorithmOID, SBConstants.__Global.SB_OID_HASH_MLDSA_44_SHA512) ||
				SBBufferUtils.__Global.CompareContent(FAlgorithmOID, SBConstants.__Global.SB_OID_HASH_MLDSA_65_SHA512) ||
				SBBufferUtils.__Global.CompareContent(FAlgorithmOID, SBConstants.__Global.SB_OID_HASH_MLDSA_87_SHA512)
			);
		}

		internal override bool GetIsEncryptionAlgorithm()
		{
			return false;
		}

		/// <summary>
		/// The three SHA-512 OIDs map to 28934, while the plain OIDs and any other value fall
		/// through to 32767.
		/// </summary>
		internal override int GetSignatureHashAlgorithm()
		{
			if (
				SBBufferUtils.__Global.CompareContent(FAlgorithmOID, SBConstants.__Global.SB_OID_HASH_MLDSA_44_SHA512) ||
				SBBufferUtils.__Global.CompareContent(FAlgorithmOID, SBConstants.__Global.SB_OID_HASH_MLDSA_65_SHA512) ||
				SBBufferUtils.__Global.CompareContent(FAlgorithmOID, SBConstants.__Global.SB_OID_HASH_MLDSA_87_SHA512)
			)
			{
				return 28934;
			}

			return 32767;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="TElMLDSAAlgorithmIdentifier"/> class.
		/// </summary>
		public TElMLDSAAlgorithmIdentifier() : base()
		{
			// This is the default OID until AlgorithmOID is set again.
			base.AlgorithmOID = SBConstants.__Global.SB_OID_MLDSA_44;
		}

		/// <summary>
		/// Instructs the object to mimic the supplied object.
		/// </summary>
		/// <param name="Source"><see cref="TElMLDSAAlgorithmIdentifier"/> object to mimic. Must be <see cref="TElMLDSAAlgorithmIdentifier"/> object.</param>
		public override void Assign(TElAlgorithmIdentifier Source)
		{
			base.Assign(Source);
			// Any Source that is not a TElMLDSAAlgorithmIdentifier raises the error, and this
			// check runs after base.Assign has returned.
			if (!(Source as TElMLDSAAlgorithmIdentifier != null))
			{
				throw new EElAlgorithmIdentifierError("Invalid algorithm identifier");
			}
		}
	}
}
