/*
 * Holds one signed part of an office document as plain fields and exposes them through read-only
 * properties. The fields are filled from one of three signed-entry types or copied from another
 * instance. Each AssignSignedPart overload first calls Reset, so any field its source type does
 * not supply keeps the Reset default instead of a value from an earlier assignment. The properties
 * read through the Get methods, and the canonicalization and hash properties transform the stored
 * numbers as they are read.
 */
using System;

namespace Core
{
	[ParamInfoAttribute("OfficeSignedPart", 4354, "")]
	public class OfficeSignedPart2 : CloneableItem
	{
		public short CanonicalizationMethod;
		public short DigestMethod;
		public byte[] RawContent;
		public string Uri;
		public string MimeType;
		public bool RelationshipPartFlag;
		public int FormatVersion;

		/// <summary>
		/// Of the fields Reset sets, only FormatVersion keeps its default here, and no overload
		/// touches RawContent.
		/// </summary>
		public void AssignSignedPart(SBOfficeSecurity.TElOfficeOpenXMLSignedPart Source)
		{
			Reset();

			this.CanonicalizationMethod = Source.CanonicalizationMethod;
			this.DigestMethod = Source.DigestMethod;
			this.Uri = Source.URI;
			this.MimeType = Source.ContentType;
			this.RelationshipPartFlag = Source.IsRelationshipPart;
		}

		public void AssignSignedPart(SBOfficeSecurity.TElOfficeBinarySignedEntry Source)
		{
			Reset();

			this.DigestMethod = Source.DigestMethod;
			this.Uri = Source.Path;
			this.MimeType = Source.ContentType;
		}

		/// <summary>
		/// This source supplies only a digest method and a path, so CanonicalizationMethod stays 0,
		/// MimeType stays empty and RelationshipPartFlag stays false.
		/// </summary>
		public void AssignSignedPart(SBOfficeSecurity.TElOpenOfficeSignedEntry Source)
		{
			Reset();

			this.DigestMethod = Source.DigestMethod;
			this.Uri = Source.Path;
		}

		/// <summary>
		/// Sets the defaults used by the constructor and by every AssignSignedPart overload, and
		/// leaves RawContent as it is.
		/// </summary>
		public void Reset()
		{
			this.CanonicalizationMethod = 0;

			this.DigestMethod = 3;
			this.Uri = "";
			this.MimeType = "";
			this.RelationshipPartFlag = false;
			this.FormatVersion = 1;
		}

		public override CloneableItem NewInstance()
		{
			CloneableItem result = (new OfficeSignedPart2());

			return result;
		}

		/// <summary>
		/// Copies every field, including RawContent, whose byte array reference is shared with the
		/// source rather than duplicated.
		/// </summary>
		public override void CopyFrom(CloneableItem Source)
		{
			if (!(Source is OfficeSignedPart2))
			{
				ValueUtilities.ThrowInvalidObjectType();
			}

			this.CanonicalizationMethod = ((OfficeSignedPart2)Source).CanonicalizationMethod;
			this.DigestMethod = ((OfficeSignedPart2)Source).DigestMethod;
			this.RawContent = ((OfficeSignedPart2)Source).RawContent;
			this.Uri = ((OfficeSignedPart2)Source).Uri;
			this.MimeType = ((OfficeSignedPart2)Source).MimeType;
			this.RelationshipPartFlag = ((OfficeSignedPart2)Source).RelationshipPartFlag;
			this.FormatVersion = ((OfficeSignedPart2)Source).FormatVersion;
		}

		/// <summary>
		/// Returns values 0 through 7 unchanged and turns anything else into 0, so a stored 9 or -1
		/// is reported as 0.
		/// </summary>
		public int MapCanonicalizationMethod()
		{
			switch (CanonicalizationMethod)
			{
				case 0:
					return 0;
				case 1:
					return 1;
				case 2:
					return 2;
				case 3:
					return 3;
				case 4:
					return 4;
				case 5:
					return 5;
				case 6:
					return 6;
				case 7:
					return 7;
				default:
					return 0;
			}
		}

		/// <summary>
		/// Converts the stored digest method to a hash algorithm through SBXMLSec and then to a
		/// name through CryptoHelpers, so the name is worked out again on each read.
		/// </summary>
		public string GetHashAlgorithmName()
		{
			string result = CryptoHelpers.GetHashAlgorithmName(SBXMLSec.__Global.DigestMethodToHashAlgorithm(DigestMethod));

			return result;
		}

		public string GetUri()
		{
			string result = Uri;

			return result;
		}

		public string GetMimeType()
		{
			string result = MimeType;

			return result;
		}

		public bool GetRelationshipPartFlag()
		{
			bool result = RelationshipPartFlag;

			return result;
		}

		public int GetFormatVersion()
		{
			int result = FormatVersion;

			return result;
		}

		public OfficeSignedPart2()
		{
			Reset();
		}

		[LabelAttribute("XMLCanonicalizationMethod")]
		public int CanonicalizationMethodId
        {
         	get {
         		return MapCanonicalizationMethod();
			}
        }

		public string HashAlgorithm
		{
			get
			{
				return GetHashAlgorithmName();
			}
		}

		public string PartUri
        {
         	get {
         		return GetUri();
			}
        }

		public string ContentType
		{
			get
			{
				return GetMimeType();
			}
		}

		public bool IsRelationshipPart
		{
			get
			{
				return GetRelationshipPartFlag();
			}
		}

		[LabelAttribute("SignatureValidity")]
		public int SignatureValidity
		{
			get
			{
				return GetFormatVersion();
			}
		}

		public override void DisposeManaged()
		{
			base.DisposeManaged();
		}

	}
}
