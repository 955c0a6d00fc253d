using System;
using SBBaseClasses;
using SBUtils;
using SBBufferUtils;
using SBDateUtils;
using SBASN1Tree;
using SBHashFunction;
using SBCryptoProv;
using SBCRL;

namespace SBCMS
{
	/// <summary>
	/// Encapsulates information about the CRL referenced in the CRLValidatedID structure.
	/// </summary>
	public class TElCMSCRLValidatedID : TSBDisposableBase
    	{
		/// <summary>
		/// Tag number of a constructed ASN.1 SEQUENCE (0x30).
		/// </summary>
		private const int SB_ASN1_SEQUENCE = 48;
		private const int SB_ALGORITHM_DGST_SHA1 = 28929;
		/// <summary>
		/// Bit in CRL.Extensions.Included that marks the CRL number extension as present.
		/// </summary>
		private const int CRLNumberExtensionFlag = 4;

		/// <summary>
		/// Contains the hash of the CRL data object (the CRL itself).
		/// </summary>
		protected internal TElCMSHash FCRLHash;
		
		/// <summary>
		/// Contains identifying information about the CRL.
		/// </summary>
		protected internal TElCMSCRLIdentifier FCRLIdentifier;

		/// <summary>
		/// Initializes the object contents from the specified ASN.1 tag. 
		/// </summary>
		/// <param name="Tag">ASN.1 tag to load the value from.</param>
		protected internal void LoadFromTag(TElASN1ConstrainedTag Tag)
		{
			// CRLValidatedID ::= SEQUENCE {
			//						CRLHash					OCTET STRING,
			//						CRLIdentifier [0]		CRLIdentifier OPTIONAL
			//                      }
			if ((Tag.TagId != SB_ASN1_SEQUENCE) || (Tag.Count < 1) || (Tag.Count > 2))
				throw new EElCMSError(9220, "Invalid CRL validated ID");

			// The hash is always read from the first field. The identifier is read only when a
			// second field exists and is a constructed sequence; otherwise it keeps its previous
			// contents.
			FCRLHash.LoadFromTag(Tag.GetField(0));
			if ((Tag.Count > 1) && (Tag.GetField(1).CheckType(SB_ASN1_SEQUENCE, true)))
				FCRLIdentifier.LoadFromTag((TElASN1ConstrainedTag)(Tag.GetField(1)));
		}

		/// <summary>
		/// Serializes the object contents to the specified ASN.1 tag. 
		/// </summary>
		/// <param name="Tag">ASN.1 tag to serialize the value to.</param>
		protected internal void SaveToTag(TElASN1ConstrainedTag Tag)
		{
			Tag.TagId = SB_ASN1_SEQUENCE;

			TElASN1ConstrainedTag crlTag = (TElASN1ConstrainedTag)(Tag.GetField(Tag.AddField(true)));
			FCRLHash.SaveToTag(crlTag);

			// The optional identifier is written only when it names an issuer, so an object with
			// an empty issuer encodes as a one-field sequence.
			if (FCRLIdentifier.FIssuer.Count > 0)
			{
				crlTag = (TElASN1ConstrainedTag)(Tag.GetField(Tag.AddField(true)));
				FCRLIdentifier.SaveToTag(crlTag);
			}
		}

		public TElCMSCRLValidatedID() : base()
		{
			FCRLHash = new TElCMSHash();
			FCRLIdentifier = new TElCMSCRLIdentifier();
		}

		public override void Destroy()
		{
			object o;
			o = FCRLHash; SBUtils.__Global.FreeAndNil(ref o); FCRLHash = (TElCMSHash)o;
			o = FCRLIdentifier; SBUtils.__Global.FreeAndNil(ref o); FCRLIdentifier = (TElCMSCRLIdentifier)o;

			base.Destroy();
		}

		/// <summary>
		/// Imports the information from specified CRL object, using specified hash algorithm.
		/// </summary>
		/// <param name="CRL">The CRL object to import the information from.</param>
		/// <param name="HashAlgorithm">The hash algorithm to use.</param>
		public void Import(TElAbstractCRL CRL, int HashAlgorithm = (int)SB_ALGORITHM_DGST_SHA1)
		{
			byte[] crlData = null;

			try
			{
				FCRLHash.FHashAlgorithm = HashAlgorithm;
				FCRLHash.FHashAlgorithmParams = SBUtils.__Global.EmptyArray();

				// Two passes: the first call with a null buffer only reports the needed size in
				// tmpLength, and the second fills the buffer after SetLength allocates it.
				var tmpLength = 0;
				// store the CRL in a temporary buffer
				CRL.SaveToBuffer(ref crlData, ref tmpLength);
				SBUtils.__Global.SetLength(ref crlData, tmpLength);
				CRL.SaveToBuffer(ref crlData, ref tmpLength);

				// calculate its hash value using a SBHashFunction class object
				var hashFunction = new TElHashFunction(FCRLHash.FHashAlgorithm, (TElCustomCryptoProvider)null);
				try
				{
					hashFunction.Update(crlData, 0, tmpLength);
					FCRLHash.FHashValue = hashFunction.Finish();
				}
				finally
				{
					object o;
					o = hashFunction; SBUtils.__Global.FreeAndNil(ref o); hashFunction = (TElHashFunction)o;
				}

				// store the CRL identifying information
				FCRLIdentifier.FIssuer.Assign(CRL.Issuer);
				FCRLIdentifier.FTime = CRL.ThisUpdate;
				// -1 marks a CRL that carries no number extension.
				if ((CRL.Extensions.Included & CRLNumberExtensionFlag) == CRLNumberExtensionFlag)
					FCRLIdentifier.FNumber = CRL.Extensions.CRLNumber.Number;
				else
					FCRLIdentifier.FNumber = -1;
			}
			finally
			{
				SBUtils.__Global.ReleaseArray(ref crlData);
			}
		}

		/// <summary>
		/// Determines if the specified CRL matches the information stored in this object.
		/// </summary>
		/// <param name="CRL">The CRL object to check for the match with the CMS CRL validation information.</param>
		/// <returns>Returns True if the specified CRL object matches the CMS CRL validation information.</returns>
		public bool CRLMatches(TElAbstractCRL CRL)
		{
			byte[] crlData = null;
			byte[] hashValue = null;
			var result = false;
			try
			{
				try
				{
					// store the CRL in a temporary buffer
					var tmpLength = 0;
					CRL.SaveToBuffer(ref crlData, ref tmpLength);
					SBUtils.__Global.SetLength(ref crlData, tmpLength);
					CRL.SaveToBuffer(ref crlData, ref tmpLength);

					// calculate its hash value using a SBHashFunction class object
					var hashFunction = new TElHashFunction(FCRLHash.FHashAlgorithm, (TElCustomCryptoProvider)null);
					try
					{
						hashFunction.Update(crlData, 0, tmpLength);
						hashValue = hashFunction.Finish();
					}
					finally
					{
						object o;
						o = hashFunction; SBUtils.__Global.FreeAndNil(ref o); hashFunction = (TElHashFunction)o;
					}

					// The hash must always agree. A stored time equal to OADate(0) accepts any
					// ThisUpdate. The number is compared only when the CRL carries the number
					// extension, and a stored number of 0 accepts any value: stored 0 matches CRL
					// number 17, stored 16 does not.
					result = SBBufferUtils.__Global.CompareContent(hashValue, FCRLHash.FHashValue) && 
							((FCRLIdentifier.FTime == CRL.ThisUpdate) || (FCRLIdentifier.FTime == SBDateUtils.__Global.DateTimeFromOADate(0)))
							&& (((CRL.Extensions.Included & CRLNumberExtensionFlag) == 0) || (FCRLIdentifier.FNumber == CRL.Extensions.CRLNumber.Number) ||
							(FCRLIdentifier.FNumber == 0));
				}
				catch (Exception ex)
				{
					// An error during encoding or hashing leaves result false unless the default
					// handler asks for a rethrow.
					if (SBBaseClasses.__Global.DefaultExceptionHandler(ex, ""))
						throw;
				}
			}
			finally
			{
				SBUtils.__Global.ReleaseArray(ref crlData);
				SBUtils.__Global.ReleaseArray(ref hashValue);
			}

			return result;
		}

		/// <summary>
		/// A hash of the CRL to which the CMSCRLValidatedID refers.
		/// </summary>
		public TElCMSHash  CRLHash { get { return FCRLHash; } }
		
		/// <summary>
		/// Identifying information about the CRL being referenced.
		/// </summary>
		public TElCMSCRLIdentifier CRLIdentifier { get { return FCRLIdentifier; } }
    	}
}
