/*
 * Holds the settings for a remote signing operation: the certificate index, the signature type,
 * whether hashing is done externally, and the curve and DSA sizes. The ECDSA curve number and the
 * curve OID are kept in step. Setting either one through its property derives the other and
 * recomputes the field bit size. Assign copies every setting from another instance and clones the
 * OID buffer.
 */
using SBUtils;

namespace SBPublicKeyCrypto
{
	#pragma warning disable 109, 114, 219, 429, 168, 162
	public class TElRemoteSigningParams : SBBaseClasses.TSBDisposableBase
	{
		protected internal int FCertificateIndex;
		protected internal bool FExternalHashCalculation;
		protected internal TSBRemoteSignatureType FSignatureType;
		protected internal int FECDSACurve;
		protected internal byte[] FECDSACurveOID;
		protected internal int FECDSAFieldBits;
		protected internal int FDSAQBits;

		/// <summary>
		/// Sets FECDSACurve on a temporary domain-parameters object and reads back its field size.
		/// The finally block frees that object even if setting the curve throws.
		/// </summary>
		protected internal void SetupECDSACurveParameters()
		{
			SBECCommon.TElECDomainParameters TempECParams = new SBECCommon.TElECDomainParameters();
			try
			{
				TempECParams.Curve = FECDSACurve;
				FECDSAFieldBits = TempECParams.FieldBits;
			}
			finally
			{
				object TempObj = TempECParams;
				SBUtils.__Global.FreeAndNil(ref TempObj);
				TempECParams = (SBECCommon.TElECDomainParameters)TempObj;
			}
		}
		
		protected internal void SetECDSACurve(int Value)
		{
			// Returning early skips the OID lookup and the field-bit recomputation when the curve
			// has not changed.
			if (FECDSACurve == Value)
				return;
			FECDSACurve = Value;
			FECDSACurveOID = SBECCommon.__Global.GetOIDByCurve(FECDSACurve);
			SetupECDSACurveParameters();
		}
		
		protected internal void SetECDSACurveOID(byte[] Value)
		{
			// Compares buffer content rather than references, so assigning an equal copy of the
			// current OID does nothing.
			if (SBBufferUtils.__Global.CompareContent(FECDSACurveOID, Value))
				return;
			// Stores a clone, so later changes to the caller's array leave this object's OID
			// unchanged.
			FECDSACurveOID = SBBufferUtils.__Global.CloneArray(Value);
			FECDSACurve = SBECCommon.__Global.GetCurveByOID(FECDSACurveOID);
			SetupECDSACurveParameters();
		}

		public TElRemoteSigningParams()
		{
			FCertificateIndex = 0;
			FECDSACurve = 0;
			FECDSACurveOID = SBUtils.__Global.EmptyArray();
			FECDSAFieldBits = 0;
			FDSAQBits = 0;
			FExternalHashCalculation = false;
			FSignatureType = TSBRemoteSignatureType.rstPKCS1;
		}
		
		public override void Destroy()
		{
			// Releases the OID buffer before the base class teardown.
			SBUtils.__Global.ReleaseArray(ref FECDSACurveOID);
			base.Destroy();
		}
		
		public void Assign(SBPublicKeyCrypto.TElRemoteSigningParams Source)
		{
			FCertificateIndex = Source.FCertificateIndex;
			FECDSACurve = Source.FECDSACurve;
			FECDSACurveOID = SBBufferUtils.__Global.CloneArray(Source.FECDSACurveOID);
			FECDSAFieldBits = Source.FECDSAFieldBits;
			FDSAQBits = Source.FDSAQBits;
			FExternalHashCalculation = Source.FExternalHashCalculation;
			FSignatureType = Source.FSignatureType;
		}
		public int CertificateIndex
		{
			get { return FCertificateIndex; }
			set  { FCertificateIndex = value; }
		}

		public bool ExternalHashCalculation
		{
			get { return FExternalHashCalculation; }
			set  { FExternalHashCalculation = value; }
		}

		public TSBRemoteSignatureType SignatureType
		{
			get { return FSignatureType; }
			set  { FSignatureType = value; }
		}

		public int ECDSACurve
		{
			get { return FECDSACurve; }
			set  { SetECDSACurve(value); }
		}

		public byte[] ECDSACurveOID
		{
			get { return FECDSACurveOID; }
			set  { SetECDSACurveOID(value); }
		}

		public int ECDSAFieldBits
		{
			get { return FECDSAFieldBits; }
			// Nothing checks this against the curve, and the next curve or OID change overwrites
			// it.
			set  { FECDSAFieldBits = value; }
		}

		public int DSAQBits
		{
			get { return FDSAQBits; }
			set  { FDSAQBits = value; }
		}

	}
}
