/*
 * Converts a KMIP template attribute list to and from a TTLV structure node. Saving picks one of
 * four tag names from the requested template type, marks the node as a structure and then passes
 * it to the inherited list code. Loading accepts any of those four tags, empties the list, and
 * builds one attribute per Attribute child through a factory. Each new item then reads its own
 * child node. The tag variant is not stored, so a loaded list saved with the default type gets the
 * plain template attribute tag.
 */
using System;
using SBKMIPAttributes;
using SBKMIPConstants;
using SBUtils;
using SBBufferUtils;
using SBDumper;
using static SBKMIPEncodingCommon.__Global;
using System.Linq;
using static SBUtils.__Global;
using static SBBufferUtils.__Global;
using static SBDumper.__Global;
namespace SBKMIPAttributes
{
	/// <summary>
	/// <para>Qualified TTLV object class. Models a KMIP Template-Attribute value.</para>
	/// </summary>
	public class TElKMIPTemplateAttribute : TElKMIPAttributesList
	{
		/// <summary>
		/// <para>Saves the attribute to a provided node.</para>
		/// </summary>
		/// <param name="ANode">
		/// <para>The node to save the attribute to.</para>
		/// </param>
		/// <param name="TemplateType">
		/// <para>Template Attribute type.</para>
		/// </param>
		public void SaveToNode(SBKMIPEncodingCommon.TElKMIPNode ANode, 
			SBKMIPConstants.TSBKMIPTemplateAttributeType TemplateType = SBKMIPConstants.TSBKMIPTemplateAttributeType.tatDefault)
		{
			// An unset list is refused before the node is touched, so ANode keeps its old tag and
			// type when this throws.
			if (!IsSet())
				throw new EElKMIPError("Invalid Template Attribute");

			switch (TemplateType)
			{
				case SBKMIPConstants.TSBKMIPTemplateAttributeType.tatDefault:
					ANode.TagName = SB_KMIP_TAG_TEMPLATE_ATTRIBUTE;
					break;
				case SBKMIPConstants.TSBKMIPTemplateAttributeType.tatCommon:
					ANode.TagName = SB_KMIP_TAG_COMMON_TEMPLATE_ATTRIBUTE;
					break;
				case SBKMIPConstants.TSBKMIPTemplateAttributeType.tatPrivate:
					ANode.TagName = SB_KMIP_TAG_PRIVATE_KEY_TEMPLATE_ATTRIBUTE;
					break;
				case SBKMIPConstants.TSBKMIPTemplateAttributeType.tatPublic:
					ANode.TagName = SB_KMIP_TAG_PUBLIC_KEY_TEMPLATE_ATTRIBUTE;
					break;
				// Any other value leaves the node's existing tag name unchanged, but the structure
				// type below is still set.
				default:
					break;
			}

			ANode.TagType = SBKMIPEncodingCommon.TElKMIPValueType.vtStructure;

			// Runs only after the tag name and type are set on ANode.
			SaveToParentNode(ANode);
		}

		/// <summary>
		/// <para>Loads the attribute from a provided node.</para>
		/// </summary>
		/// <param name="ANode">
		/// <para>The node to load the attribute from.</para>
		/// </param>
		public void LoadFromNode(SBKMIPEncodingCommon.TElKMIPNode ANode)
		{
			if (CompareContent(ANode.TagName, SB_KMIP_TAG_TEMPLATE_ATTRIBUTE) ||
					CompareContent(ANode.TagName, SB_KMIP_TAG_COMMON_TEMPLATE_ATTRIBUTE) ||
					CompareContent(ANode.TagName, SB_KMIP_TAG_PRIVATE_KEY_TEMPLATE_ATTRIBUTE) ||
					CompareContent(ANode.TagName, SB_KMIP_TAG_PUBLIC_KEY_TEMPLATE_ATTRIBUTE))
			{

				// The list is cleared only after the tag check passes. If a later child fails, the
				// items added before it remain in the list.
				Clear();

				TElKMIPAttributeFactory Factory = new TElKMIPAttributeFactory();
				try
				{
					for (int i = 0; i <= ANode.ChildNodesCount - 1; i += 1)
					{
						// Children with any other tag are skipped without error.
						if (CompareContent(ANode[i].TagName, SB_KMIP_TAG_ATTRIBUTE))
						{
							try
							{
								int Index = Add(Factory.CreateInstance(ANode[i]));
								// A negative index from Add means the created attribute was not
								// accepted, which aborts the whole load.
								if (Index >= 0)
								{
									GetItems(Index).LoadFromNode(ANode[i]);
								}
								else
									throw new EElKMIPError("Invalid Template Attribute");
							}
							catch (Exception E)
							{
								// Logging happens only when a dumper exists and its level is not
								// ddlNone. The whole parent node is dumped, not just the failing
								// child.
								if (Dumper() != null && !(Dumper().Level == SBDumper.TSBDumperDetailLevel.ddlNone))
								{
									Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlError, InternalObjectID, "KMIPCommon", "SBKMIPAttributes",
										nameof(TElKMIPTemplateAttribute), nameof(LoadFromNode), E.Message);
									Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlError, InternalObjectID, "KMIPCommon", "SBKMIPAttributes",
										nameof(TElKMIPTemplateAttribute), nameof(LoadFromNode),
										"Node with an error:");
									DumperKMIPNode(SBDumper.TSBDumperDetailLevel.ddlError, InternalObjectID, "KMIPCommon", "SBKMIPAttributes",
										nameof(TElKMIPTemplateAttribute), nameof(LoadFromNode), ANode);
								}
								// Rethrowing keeps the original exception and its stack for the
								// caller.
								throw;
							}
						}
					}

				}
				finally
				{
					// Runs whether the loop finishes or throws, so the factory is released on
					// every path.
					object FactoryObj = Factory;
					FreeAndNil(ref FactoryObj);
					Factory = null;
				}
			}
			else
				throw new EElKMIPError("Wrong Tag Name");
		}
	} // TElKMIPTemplateAttribute

} // SBKMIPAttributes
