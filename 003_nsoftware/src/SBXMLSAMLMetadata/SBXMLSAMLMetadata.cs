/*
 * Maps SAML metadata enum members to the text values used in XML and back, and exposes those
 * members as constants. Each ToStr function returns null for a value it has no text for, while
 * each StrTo function throws EElSAMLError with code 725009 for text it does not recognise.
 */
namespace SBXMLSAMLMetadata
{
	public class __Global
	{
		/// <summary>
		/// These constants copy enum members, so code can refer to them by their short names
		/// through __Global or Unit.
		/// </summary>
		public const TSBSAMLMetaRootElementType mretUnknown = TSBSAMLMetaRootElementType.mretUnknown;
		public const TSBSAMLMetaRootElementType mretSingleEntity = TSBSAMLMetaRootElementType.mretSingleEntity;
		public const TSBSAMLMetaRootElementType mretMultipleEntities = TSBSAMLMetaRootElementType.mretMultipleEntities;
		public const TSBSAMLKeyUse skuNone = TSBSAMLKeyUse.skuNone;
		public const TSBSAMLKeyUse skuEncryption = TSBSAMLKeyUse.skuEncryption;
		public const TSBSAMLKeyUse skuSigning = TSBSAMLKeyUse.skuSigning;
		public const TSBSAMLContactType sctTechnical = TSBSAMLContactType.sctTechnical;
		public const TSBSAMLContactType sctSupport = TSBSAMLContactType.sctSupport;
		public const TSBSAMLContactType sctAdministrative = TSBSAMLContactType.sctAdministrative;
		public const TSBSAMLContactType sctBilling = TSBSAMLContactType.sctBilling;
		public const TSBSAMLContactType sctOther = TSBSAMLContactType.sctOther;
		public const string SWrongEntityIDTypeValue = "md:entityIDType values are limited to 1024 characters length";
		
		/// <summary>
		/// The five contact types map to lower-case words, for example sctBilling gives "billing".
		/// Any other value gives null.
		/// </summary>
		public static string ContactTypeToStr(TSBSAMLContactType T)
		{
			{
				string stringTemp1;
				if (T == TSBSAMLContactType.sctTechnical)
				{
					stringTemp1 = "technical";
				} else
				{
					if (T == TSBSAMLContactType.sctSupport)
					{
						stringTemp1 = "support";
					} else
					{
						if (T == TSBSAMLContactType.sctAdministrative)
						{
							stringTemp1 = "administrative";
						} else
						{
							if (T == TSBSAMLContactType.sctBilling)
							{
								stringTemp1 = "billing";
							} else
							{
								if (T == TSBSAMLContactType.sctOther)
								{
									stringTemp1 = "other";
								} else
								{
									stringTemp1 = null;
								}
							}
						}
					}
				}
				return stringTemp1;
			}
		}

		/// <summary>
		/// This is the inverse of ContactTypeToStr for its five words. Any other string, including
		/// a null returned by that function, is not matched by these checks and reaches the throw.
		/// </summary>
		public static TSBSAMLContactType StrToContactType(string S)
		{
			TSBSAMLContactType result;
			if (SBStrUtils.__Global.StringEquals(S, "technical"))
			{
				result = TSBSAMLContactType.sctTechnical;
			} else
			{
				if (SBStrUtils.__Global.StringEquals(S, "support"))
				{
					result = TSBSAMLContactType.sctSupport;
				} else
				{
					if (SBStrUtils.__Global.StringEquals(S, "administrative"))
					{
						result = TSBSAMLContactType.sctAdministrative;
					} else
					{
						if (SBStrUtils.__Global.StringEquals(S, "billing"))
						{
							result = TSBSAMLContactType.sctBilling;
						} else
						{
							if (SBStrUtils.__Global.StringEquals(S, "other"))
							{
								result = TSBSAMLContactType.sctOther;
							} else
							{
								throw new SBXMLSAMLCore.EElSAMLError(725009, "Invalid XML element.");
							}
						}
					}
				}
			}
			return result;
		}

		/// <summary>
		/// skuNone has no text form here and yields null, just like an unlisted value.
		/// </summary>
		public static string KeyUsageToStr(TSBSAMLKeyUse U)
		{
			{
				string stringTemp1;
				if (U == TSBSAMLKeyUse.skuEncryption)
				{
					stringTemp1 = "encryption";
				} else
				{
					if (U == TSBSAMLKeyUse.skuSigning)
					{
						stringTemp1 = "signing";
					} else
					{
						stringTemp1 = null;
					}
				}
				return stringTemp1;
			}
		}

		/// <summary>
		/// Only "encryption" and "signing" are accepted, so this function never returns skuNone.
		/// Any other string throws.
		/// </summary>
		public static TSBSAMLKeyUse StrToKeyUsage(string S)
		{
			TSBSAMLKeyUse result;
			if (SBStrUtils.__Global.StringEquals(S, "encryption"))
			{
				result = TSBSAMLKeyUse.skuEncryption;
			} else
			{
				if (SBStrUtils.__Global.StringEquals(S, "signing"))
				{
					result = TSBSAMLKeyUse.skuSigning;
				} else
				{
					throw new SBXMLSAMLCore.EElSAMLError(725009, "Invalid XML element.");
				}
			}
			return result;
		}
	}

	/// <summary>
	/// Being derived from __Global, Unit gives access to all of the constants and conversion
	/// functions above under its own name.
	/// </summary>
	public class Unit : __Global
	{
		public Unit()
		{
		}
	}
}
