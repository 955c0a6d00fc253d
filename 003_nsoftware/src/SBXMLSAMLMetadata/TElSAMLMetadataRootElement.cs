/*
 * Gives a helper that tells a single-entity metadata root from a multi-entity one.
 */
using SBUtils;
using SBXMLCore;
using SBXMLSAMLCore;
using SBCustomCertStorage;
using SBStrUtils;
using SBAlgorithmIdentifier;

namespace SBXMLSAMLMetadata
{
	#pragma warning disable 1591

	public class TElSAMLMetadataRootElement : TElSAMLElement
	{
	#pragma warning restore 1591

		/// <summary>
		/// Compares only the local name: EntityDescriptor gives mretSingleEntity,
		/// EntitiesDescriptor gives mretMultipleEntities, and any other name gives mretUnknown. A
		/// null Element throws when LocalName is read.
		/// </summary>
		public static TSBSAMLMetaRootElementType DetectType(SBXMLCore.TElXMLDOMElement Element)
		{
			TSBSAMLMetaRootElementType Result = TSBSAMLMetaRootElementType.mretUnknown;
			if (SBStrUtils.__Global.StringEquals(Element.LocalName, "EntityDescriptor"))
				Result = TSBSAMLMetaRootElementType.mretSingleEntity;
			else
				if (SBStrUtils.__Global.StringEquals(Element.LocalName, "EntitiesDescriptor"))
				Result = TSBSAMLMetaRootElementType.mretMultipleEntities;
			return Result;
		}

		public TElSAMLMetadataRootElement()
		 : base()
		{
		}
	}
}
