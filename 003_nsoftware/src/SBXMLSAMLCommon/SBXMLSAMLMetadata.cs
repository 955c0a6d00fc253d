/*
 * Callback receiving prepared SAML metadata; the handler can set ref Abort.
 */
using System;
using System.Buffers.Binary;
using SBUtils;
using SBConstants;

namespace SBXMLSAMLCommon
{
	public delegate void TSBSAMLMetadataPreparedEvent(Object Sender, SBXMLSAMLMetadata.TElSAMLMetadata Metadata, ref bool Abort);
}
