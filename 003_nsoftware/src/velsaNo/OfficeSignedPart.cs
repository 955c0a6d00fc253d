/*
 * Describes one signed part of an office document: its canonicalization method, digest method,
 * path or URI, content type, relationship flag and signature validity. Each load method first
 * calls Reset and then copies only the fields that its source type carries, so any field the
 * source lacks keeps its Reset value. Getters and two attributed read-only properties expose the
 * stored values.
 */
using velsaNo;

namespace velsaNo
{
	[aJ("OfficeSignedPart", 4354, "")]
	public class OfficeSignedPart : aw
	{
		public void LoadFromOpenXmlPart(SBOfficeSecurity.TElOfficeOpenXMLSignedPart source)
		{
			OfficeSignedPart self = this;
			self.Reset();
			canonicalizationMethod = source.CanonicalizationMethod;
			digestMethod = source.DigestMethod;
			uri = source.URI;
			contentType = source.ContentType;
			isRelationshipPart = source.IsRelationshipPart;
		}

		public void LoadFromBinaryEntry(SBOfficeSecurity.TElOfficeBinarySignedEntry source)
		{
			OfficeSignedPart self = this;
			self.Reset();
			// Binary entries carry no canonicalization method or relationship flag, so those stay
			// at 0 and false from Reset.
			digestMethod = source.DigestMethod;
			uri = source.Path;
			contentType = source.ContentType;
		}

		public void LoadFromOpenOfficeEntry(SBOfficeSecurity.TElOpenOfficeSignedEntry source)
		{
			OfficeSignedPart self = this;
			self.Reset();
			// OpenOffice entries supply only the digest method and path, so the content type keeps
			// its Reset value.
			digestMethod = source.DigestMethod;
			uri = source.Path;
		}

		/// <summary>
		/// Sets canonicalization to 0, digest method to 3 and validity to 1. digestValue is not
		/// assigned here, so it keeps whatever it held before.
		/// </summary>
		public void Reset()
		{
			canonicalizationMethod = 0;
			digestMethod = 3;
			uri = "";
			contentType = "";
			isRelationshipPart = false;
			signatureValidity = 1;
		}

		public override aw xV()
		{
			return new OfficeSignedPart();
		}

		public override void ES(aw a)
		{
			// The type check runs before the casts below, each of which would give null for any
			// other type.
			if (!(((object) a is OfficeSignedPart))) aT.c();
			canonicalizationMethod = ((object) a as OfficeSignedPart).canonicalizationMethod;
			digestMethod = ((object) a as OfficeSignedPart).digestMethod;
			digestValue = ((object) a as OfficeSignedPart).digestValue;
			uri = ((object) a as OfficeSignedPart).uri;
			contentType = ((object) a as OfficeSignedPart).contentType;
			isRelationshipPart = ((object) a as OfficeSignedPart).isRelationshipPart;
			signatureValidity = ((object) a as OfficeSignedPart).signatureValidity;
		}

		public int GetCanonicalizationMethod()
		{
			// Values 0 through 7 come back unchanged. Any other value, such as 9 or -1, maps to 0,
			// the same as the Reset default.
			switch (canonicalizationMethod)
			{
				case 0:
				{
					return 0;
				}

				case 1:
				{
					return 1;
				}

				case 2:
				{
					return 2;
				}

				case 3:
				{
					return 3;
				}

				case 4:
				{
					return 4;
				}

				case 5:
				{
					return 5;
				}

				case 6:
				{
					return 6;
				}

				case 7:
				{
					return 7;
				}

				default:
				{
					return 0;
				}
			}
		}

		public string GetHashAlgorithm()
		{
			// Converts the stored digest method with the library's DigestMethodToHashAlgorithm and
			// passes that result through JfV.kU to get the returned string.
			return JfV.kU(SBXMLSec.__Global.DigestMethodToHashAlgorithm(digestMethod));
		}

		public string GetUri()
		{
			return uri;
		}

		public string GetContentType()
		{
			return contentType;
		}

		public bool GetIsRelationshipPart()
		{
			return isRelationshipPart;
		}

		public int GetSignatureValidity()
		{
			return signatureValidity;
		}

		public OfficeSignedPart()
		{
			OfficeSignedPart self = this;
			self.Reset();
		}

		public override void xC()
		{
			base.xC();
		}

		public short canonicalizationMethod;

		public short digestMethod;

		public byte[] digestValue;

		public string uri;

		public string contentType;

		public bool isRelationshipPart;

		public int signatureValidity;

		/// <summary>
		/// Reads through GetCanonicalizationMethod, so an out-of-range stored value shows here as
		/// 0.
		/// </summary>
		[ar("XMLCanonicalizationMethod")]
		public int XMLCanonicalizationMethod
		{
			get
			{
				OfficeSignedPart self = this;
				return self.GetCanonicalizationMethod();
			}
		}

		[ar("SignatureValidity")]
		public int SignatureValidity
		{
			get
			{
				OfficeSignedPart self = this;
				return self.GetSignatureValidity();
			}
		}
	}
}
