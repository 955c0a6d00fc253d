/*
 * Holds the settings for an X.509 signing operation and converts them to and from a relative
 * distinguished name, where each setting is an attribute keyed by its own OID. SaveToRDN writes
 * the fields through the AddIntAttribute and AddBoolAttribute helpers, which encode integers as
 * little-endian 64-bit byte arrays and booleans via DCBoolToByteArray. LoadFromRDN decodes those
 * same encodings back into the fields. The properties only read and write the fields, so the
 * object can be filled by hand or from an RDN.
 */
namespace SBDCDef
{
	public class TElDCX509SignParameters : SBBaseClasses.TSBDisposableBase
	{
		protected internal bool FUsePSS;
		protected internal bool FFixedPSSParams;
		protected internal int FSaltSize;
		protected internal int FTrailerField;
		protected internal int FMGFAlgorithm;
		
		
		protected internal int FSignatureAlgorithm;
		protected internal bool FDSASignatureRawFormat;
		protected internal bool FExternalHashCalculation;


		/// <summary>
		/// Every field starts at zero or false, so a fresh instance loaded from an RDN that lacks
		/// an attribute keeps that zero or false.
		/// </summary>
		public TElDCX509SignParameters() 
		{
			
			FSignatureAlgorithm = 0;
			FDSASignatureRawFormat = false;
			FExternalHashCalculation = false;
			FUsePSS = false;
			FFixedPSSParams = false;
			FSaltSize = 0;
			FTrailerField = 0;
			FMGFAlgorithm = 0;
		}

		

		public override void Destroy()
		{
			
			base.Destroy();
		}
		
		public void SaveToRDN(SBRDN.TElRelativeDistinguishedName Rdn)
		{
			// The struct only carries the target RDN so the static helpers can append to it;
			// attributes are added in the order written below.
			SignAttributeSet attributeSet = default(SignAttributeSet);
			attributeSet.Rdn = Rdn;
			// The signature algorithm is always written; the raw DSA and external hash flags are
			// written only when true, so a false flag produces no attribute.
			AddIntAttribute(ref attributeSet, SBDCPKIConstants.__Global.SB_OID_DC_X509_SIGNATURE_ALGORITHM, FSignatureAlgorithm);
			if (FDSASignatureRawFormat)
				AddBoolAttribute(ref attributeSet, SBDCPKIConstants.__Global.SB_OID_DC_X509_DSA_SIGNATURE_RAW_FORMAT, FDSASignatureRawFormat);
			if (FExternalHashCalculation)
				AddBoolAttribute(ref attributeSet, SBDCPKIConstants.__Global.SB_OID_DC_X509_EXTERNAL_HASH_CALCULATION, FExternalHashCalculation);
			// The five PSS attributes are written as a group and only when PSS is on; with it off,
			// salt size, trailer field and MGF algorithm are not stored even if nonzero.
			if (FUsePSS)
			{
				AddBoolAttribute(ref attributeSet, SBDCPKIConstants.__Global.SB_OID_DC_X509_USE_PSS, FUsePSS);
				AddBoolAttribute(ref attributeSet, SBDCPKIConstants.__Global.SB_OID_DC_X509_FIXED_PSS_PARAMS, FFixedPSSParams);
				AddIntAttribute(ref attributeSet, SBDCPKIConstants.__Global.SB_OID_DC_X509_PSS_SALT_SIZE, FSaltSize);
				AddIntAttribute(ref attributeSet, SBDCPKIConstants.__Global.SB_OID_DC_X509_PSS_TRAILER_FIELD, FTrailerField);
				AddIntAttribute(ref attributeSet, SBDCPKIConstants.__Global.SB_OID_DC_X509_PSS_MGF_ALGORITHM, FMGFAlgorithm);
			}
		}

		public void LoadFromRDN(SBRDN.TElRelativeDistinguishedName Rdn)
		{
			// Each entry is matched against the known OIDs. Unknown OIDs are skipped, a field
			// whose OID is absent keeps its current value, and if an OID repeats, the last entry
			// wins. An empty RDN gives last = -1, so the loop does not run.
			for (int i = 0, last = Rdn.Count - 1; i <= last; i++)
			{
				if (SBBufferUtils.__Global.CompareContent(Rdn.get_OIDs(i), SBDCPKIConstants.__Global.SB_OID_DC_X509_SIGNATURE_ALGORITHM))
				{
					// Integers are read as little-endian Int64 from offset 0, mirroring
					// AddIntAttribute, then cast to int.
					FSignatureAlgorithm = (int)(SBBufferUtils.__Global.GetInt64FromByteArrayLE(Rdn[i], 0));
					continue;
				}
				if (SBBufferUtils.__Global.CompareContent(Rdn.get_OIDs(i), SBDCPKIConstants.__Global.SB_OID_DC_X509_DSA_SIGNATURE_RAW_FORMAT))
				{
					FDSASignatureRawFormat = SBDC.__Global.DCByteArrayToBool(Rdn[i], false);
					continue;
				}
				if (SBBufferUtils.__Global.CompareContent(Rdn.get_OIDs(i), SBDCPKIConstants.__Global.SB_OID_DC_X509_EXTERNAL_HASH_CALCULATION))
				{
					FExternalHashCalculation = SBDC.__Global.DCByteArrayToBool(Rdn[i], false);
					continue;
				}
				if (SBBufferUtils.__Global.CompareContent(Rdn.get_OIDs(i), SBDCPKIConstants.__Global.SB_OID_DC_X509_USE_PSS))
				{
					// The raw-format and external-hash flags above pass false as the second
					// argument of DCByteArrayToBool, but both PSS flags pass their current value.
					FUsePSS = SBDC.__Global.DCByteArrayToBool(Rdn[i], FUsePSS);
				}
				else if (SBBufferUtils.__Global.CompareContent(Rdn.get_OIDs(i), SBDCPKIConstants.__Global.SB_OID_DC_X509_FIXED_PSS_PARAMS))
				{
					FFixedPSSParams = SBDC.__Global.DCByteArrayToBool(Rdn[i], FFixedPSSParams);
				}
				else if (SBBufferUtils.__Global.CompareContent(Rdn.get_OIDs(i), SBDCPKIConstants.__Global.SB_OID_DC_X509_PSS_SALT_SIZE))
				{
					FSaltSize = (int)(SBBufferUtils.__Global.GetInt64FromByteArrayLE(Rdn[i], 0));
				}
				else if (SBBufferUtils.__Global.CompareContent(Rdn.get_OIDs(i), SBDCPKIConstants.__Global.SB_OID_DC_X509_PSS_TRAILER_FIELD))
				{
					FTrailerField = (int)(SBBufferUtils.__Global.GetInt64FromByteArrayLE(Rdn[i], 0));
				}
				else if (SBBufferUtils.__Global.CompareContent(Rdn.get_OIDs(i), SBDCPKIConstants.__Global.SB_OID_DC_X509_PSS_MGF_ALGORITHM))
				{
					FMGFAlgorithm = (int)(SBBufferUtils.__Global.GetInt64FromByteArrayLE(Rdn[i], 0));
				}
			}
		}

		public int SignatureAlgorithm
		{
			get
			{
				return FSignatureAlgorithm;
			}
			set
			{
				FSignatureAlgorithm = value;
			}
		}

		public 		bool DSASignatureRawFormat
		{
			get
			{
				return FDSASignatureRawFormat;
			}
			set
			{
				FDSASignatureRawFormat = value;
			}
		}
		
		public bool ExternalHashCalculation
		{
			get
			{
				return FExternalHashCalculation;
			}
			set
			{
				FExternalHashCalculation = value;
			}
		}

		public  bool UsePSS
		{
			get
			{
				return FUsePSS;
			}
			set
			{
				FUsePSS = value;
			}
		}
		
		 public bool FixedPSSParams
		{
			get
			{
				return FFixedPSSParams;
			}
			set
			{
				FFixedPSSParams = value;
			}
		}
		
		public int SaltSize
		{
			get
			{
				return FSaltSize;
			}
			set
			{
				FSaltSize = value;
			}
		}
		
		 public int TrailerField
		{
			get
			{
				return FTrailerField;
			}
			set
			{
				FTrailerField = value;
			}
		}
		
		public int MGFAlgorithm
		{
			get
			{
				return FMGFAlgorithm;
			}
			set
			{
				FMGFAlgorithm = value;
			}
		}
		internal struct SignAttributeSet
		{
			public SBRDN.TElRelativeDistinguishedName Rdn;
		}
		
		internal static void AddAttribute(ref SignAttributeSet attributeSet, byte[] ParID, byte[] ParValue)
		{
			attributeSet.Rdn.Add(ParID, ParValue, 0);
		}

		internal static void AddBoolAttribute(ref SignAttributeSet attributeSet, byte[] ParID, bool Value)
		{
			AddAttribute(ref attributeSet, ParID, SBDC.__Global.DCBoolToByteArray(Value));
		}
		/// <summary>
		/// Integers are widened to 64 bits and stored little-endian, the layout LoadFromRDN reads
		/// back with GetInt64FromByteArrayLE.
		/// </summary>
		internal static void AddIntAttribute(ref SignAttributeSet attributeSet, byte[] ParID, int Value)
		{
			AddAttribute(ref attributeSet, ParID, SBBufferUtils.__Global.GetByteArrayFromInt64LE(Value));
		}
	}
}
