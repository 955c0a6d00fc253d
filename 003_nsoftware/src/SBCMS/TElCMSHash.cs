/*
 * Holds a hash algorithm, its parameters and a hash value, and converts them to and from an ASN.1
 * structure. SaveToTag writes a SEQUENCE holding an algorithm identifier and an OCTET STRING.
 * LoadFromTag accepts either that SEQUENCE or a bare OCTET STRING. The byte-array setters store
 * copies made by CloneArray, while the getters return the stored arrays themselves.
 */
namespace SBCMS
{
    public class TElCMSHash : SBBaseClasses.TSBDisposableBase
	{
        protected internal int FHashAlgorithm;
        protected internal byte[] FHashAlgorithmParams;
        protected internal byte[] FHashValue;
        protected internal void SaveToTag(SBASN1Tree.TElASN1ConstrainedTag Tag)
        {
			SBASN1Tree.TElASN1ConstrainedTag t;
			SBASN1Tree.TElASN1SimpleTag s;

			// Tag 48 makes Tag a constructed SEQUENCE. Its first added field is constructed and
			// receives the algorithm identifier; the second is primitive and becomes an OCTET
			// STRING (tag 4) carrying the hash.
			Tag.TagId = 48;
			t = (SBASN1Tree.TElASN1ConstrainedTag)Tag.GetField(Tag.AddField(true));
			SBPKCS7Utils.__Global.SaveAlgorithmIdentifier(t, SBConstants.__Global.GetOIDByAlgorithm(FHashAlgorithm), FHashAlgorithmParams, 0, true);
			s = (SBASN1Tree.TElASN1SimpleTag)Tag.GetField(Tag.AddField(false));
			s.TagId = 4;
			s.Content = FHashValue;
		}
		
		protected internal void LoadFromTag(SBASN1Tree.TElASN1CustomTag  Tag)
		{
			SBASN1Tree.TElASN1ConstrainedTag t;
			SBASN1Tree.TElASN1SimpleTag s;
			byte[] a = null;
			// A bare OCTET STRING carries only the hash, so the algorithm is set to a fixed
			// constant and FHashAlgorithmParams keeps whatever it held before.
			if (Tag.CheckType(4, false))
			{
				FHashAlgorithm = 28929;
				FHashValue = ((SBASN1Tree.TElASN1SimpleTag)Tag).Content;
			}
			else
			{
				// Any other input must be a SEQUENCE of exactly two fields, a constructed SEQUENCE
				// followed by an OCTET STRING; anything else raises EElCMSError.
				if (!Tag.IsConstrained || Tag.TagId != 48 || ((SBASN1Tree.TElASN1ConstrainedTag)Tag).Count != 2 || !((SBASN1Tree.TElASN1ConstrainedTag)Tag).GetField(0).CheckType(48, true) || !((SBASN1Tree.TElASN1ConstrainedTag)Tag).GetField(1).CheckType(4, false))
				{
					throw new EElCMSError(9225, "Invalid other hash");
				}
				t = (SBASN1Tree.TElASN1ConstrainedTag)((SBASN1Tree.TElASN1ConstrainedTag)Tag).GetField(0);
				s = (SBASN1Tree.TElASN1SimpleTag)((SBASN1Tree.TElASN1ConstrainedTag)Tag).GetField(1);
				// The OID is read into the temporary a, mapped to the library's algorithm constant
				// and then released; the parameters go straight into FHashAlgorithmParams.
				SBPKCS7Utils.__Global.ProcessAlgorithmIdentifier(t, ref a, ref FHashAlgorithmParams, false);
				FHashAlgorithm = SBConstants.__Global.GetAlgorithmByOID(a, false);
				SBUtils.__Global.ReleaseArray(ref a);
				FHashValue = s.Content;
			}
		}
		
		protected internal void SetHashAlgorithmParams(byte[] V)
		{
			FHashAlgorithmParams = SBBufferUtils.__Global.CloneArray(V);
		}
		
		protected internal void SetHashValue(byte[] V)
		{
			FHashValue = SBBufferUtils.__Global.CloneArray(V);
		}
		
		public TElCMSHash() : base()
		{
		}
		
		public override void Destroy()
		{
			SBUtils.__Global.ReleaseArrays(ref FHashAlgorithmParams, ref FHashValue);
			base.Destroy();
		}
		
		public void Clear()
		{
			// Clear leaves both arrays empty rather than null, so readers of HashValue or
			// HashAlgorithmParams get a zero-length array.
			FHashAlgorithm = 32767;
			FHashAlgorithmParams = SBUtils.__Global.EmptyArray();
			FHashValue = SBUtils.__Global.EmptyArray();
		}
		
		public int HashAlgorithm
		{
			get
			{
				return FHashAlgorithm;
			}
			
			set
			{
				FHashAlgorithm = value;
			}
		}
		
		public byte[] HashAlgorithmParams
		{
			get
			{
				return FHashAlgorithmParams;
			}
			
			set
			{
				SetHashAlgorithmParams(value);
			}
		}
				
		public byte[] HashValue
		{
			get
			{
				return FHashValue;
			}
			
			set
			{
				SetHashValue(value);
			}
		}
	}
}
