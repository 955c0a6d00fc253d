/*
 * Declares a descriptor callback whose ref Stop lets the handler signal the caller, plus three
 * metadata enums whose zero values are sctTechnical, skuNone and mretUnknown.
 */
using System;

namespace SBXMLSAMLMetadata {
	public delegate void TSBSAMLChooseMetadataDescriptorEvent(Object Sender, TElSAMLEntityDescriptorElement Descriptor, ref bool Stop);

public enum TSBSAMLContactType : int {
	sctTechnical = 0,
	sctSupport = 1,
	sctAdministrative = 2,
	sctBilling = 3,
	sctOther = 4,
}

public enum TSBSAMLKeyUse : int {
	skuNone = 0,
	skuEncryption = 1,
	skuSigning = 2,
}

public enum TSBSAMLMetaRootElementType : int {
	mretUnknown = 0,
	mretSingleEntity = 1,
	mretMultipleEntities = 2,
}

}
