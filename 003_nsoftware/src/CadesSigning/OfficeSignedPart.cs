/*
 * Holds a flat snapshot of one signed part of an office document. Each AssignSignedPart overload
 * resets every field to its default and then copies whichever fields its source type offers, and
 * the read-only properties expose the stored values through Get methods. GetCanonicalizationMethod
 * clamps the stored code, and GetDigestAlgorithm converts the digest code to a name through two
 * library mappings.
 */
namespace CadesSigning
{
	[ElementInfo("OfficeSignedPart", 4354, "")]
	public class OfficeSignedPart : SettingsItem
	{
		public int KindCode;
		public short CanonicalizationMethodCode;
		public short DigestMethodCode;
		public byte[] Content;
		public string Uri;
		public string ContentType;
		public bool IsRelationshipPart;
		public int Validity;
		/// <summary>
		/// ResetState runs first so a reused part drops old values; an OpenXML part is the only
		/// source type here that supplies the canonicalization code and the relationship flag.
		/// </summary>
		public void AssignSignedPart(SBOfficeSecurity.TElOfficeOpenXMLSignedPart Source)
		{
			OfficeSignedPart self = this;
			self.ResetState();
			CanonicalizationMethodCode = Source.CanonicalizationMethod;
			DigestMethodCode = Source.DigestMethod;
			Uri = Source.URI;
			ContentType = Source.ContentType;
			IsRelationshipPart = Source.IsRelationshipPart;
		}
		/// <summary>
		/// Binary entries carry no canonicalization code or relationship flag, so those stay at
		/// their ResetState values, 0 and false.
		/// </summary>
		public void AssignSignedPart(SBOfficeSecurity.TElOfficeBinarySignedEntry Source)
		{
			OfficeSignedPart self = this;
			self.ResetState();
			DigestMethodCode = Source.DigestMethod;
			Uri = Source.Path;
			ContentType = Source.ContentType;
		}
		/// <summary>
		/// Only the digest code and path are taken; ContentType keeps its ResetState value.
		/// </summary>
		public void AssignSignedPart(SBOfficeSecurity.TElOpenOfficeSignedEntry Source)
		{
			OfficeSignedPart self = this;
			self.ResetState();
			DigestMethodCode = Source.DigestMethod;
			Uri = Source.Path;
		}
		/// <summary>
		/// Content is not cleared here, so a byte array from earlier use survives a reset.
		/// </summary>
		public void ResetState()
		{
			KindCode = 0;
			CanonicalizationMethodCode = 0;
			DigestMethodCode = 3;
			Uri = "";
			ContentType = "";
			IsRelationshipPart = false;
			Validity = 1;
		}
		public override SettingsItem CreateEmpty()
		{
			SettingsItem item = new OfficeSignedPart();
			return item;
		}
		/// <summary>
		/// Content is copied by reference, so both objects share one byte array afterwards.
		/// </summary>
		public override void CopyFrom(SettingsItem source)
		{
			if (!(source is OfficeSignedPart))
			{
				ErrorUtils.RaiseInvalidSource();
			}
			KindCode = (source as OfficeSignedPart).KindCode;
			CanonicalizationMethodCode = (source as OfficeSignedPart).CanonicalizationMethodCode;
			DigestMethodCode = (source as OfficeSignedPart).DigestMethodCode;
			Content = (source as OfficeSignedPart).Content;
			Uri = (source as OfficeSignedPart).Uri;
			ContentType = (source as OfficeSignedPart).ContentType;
			IsRelationshipPart = (source as OfficeSignedPart).IsRelationshipPart;
			Validity = (source as OfficeSignedPart).Validity;
		}
		public int GetKindCode()
		{
			int result = KindCode;
			return result;
		}
		public int GetCanonicalizationMethod()
		{
			int result;
			// Codes 0 through 7 pass through unchanged and any other code yields 0; for example a
			// stored 9 reads back as 0.
			switch (CanonicalizationMethodCode)
			{
				case 0:
					result = 0;
					break;
				case 1:
					result = 1;
					break;
				case 2:
					result = 2;
					break;
				case 3:
					result = 3;
					break;
				case 4:
					result = 4;
					break;
				case 5:
					result = 5;
					break;
				case 6:
					result = 6;
					break;
				case 7:
					result = 7;
					break;
				default:
					result = 0;
					break;
			}
			return result;
		}
		public string GetDigestAlgorithm()
		{
			// The digest code is first mapped to a hash algorithm by SBXMLSec, then that algorithm
			// is mapped to a name.
			string result = AlgorithmMapper.HashAlgorithmToName(SBXMLSec.__Global.DigestMethodToHashAlgorithm(DigestMethodCode));
			return result;
		}
		public string GetUri()
		{
			string result = Uri;
			return result;
		}
		public string GetContentType()
		{
			string result = ContentType;
			return result;
		}
		public bool GetIsRelationshipPart()
		{
			bool result = IsRelationshipPart;
			return result;
		}
		public int GetValidity()
		{
			int result = Validity;
			return result;
		}
		public OfficeSignedPart()
		{
			OfficeSignedPart self = this;
			self.ResetState();
		}
		public override void ReleaseReferences()
		{
			base.ReleaseReferences();
		}
		public int Kind
		{
			get
			{
				OfficeSignedPart self = this;
				return self.GetKindCode();
			}
		}
		[ElementName("XMLCanonicalizationMethod")]
		public int CanonicalizationMethod
		{
			get
			{
				OfficeSignedPart self = this;
				return self.GetCanonicalizationMethod();
			}
		}
		public string DigestAlgorithm
		{
			get
			{
				OfficeSignedPart self = this;
				return self.GetDigestAlgorithm();
			}
		}
		public string PartUri
		{
			get
			{
				OfficeSignedPart self = this;
				return self.GetUri();
			}
		}
		public string PartContentType
		{
			get
			{
				OfficeSignedPart self = this;
				return self.GetContentType();
			}
		}
		public bool IsRelationship
		{
			get
			{
				OfficeSignedPart self = this;
				return self.GetIsRelationshipPart();
			}
		}
		[ElementName("SignatureValidity")]
		public int SignatureValidity
		{
			get
			{
				OfficeSignedPart self = this;
				return self.GetValidity();
			}
		}
	}
}
