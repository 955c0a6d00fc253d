/*
 * Holds a KMIP Link attribute, made of a link type in the range 257 to 267 and the identifier of a
 * linked object. Both constructors call Clear, then set the name to "Link" and mark the attribute
 * as multiple. SaveToNode writes the base attribute data, then appends a value child holding the
 * link type and linked-identifier nodes. LoadFromNode reads those two nodes back from the child
 * index that LoadFromBaseNode returns. Saving and loading both check IsSet, so a link with type 0
 * or an empty identifier can be neither written nor accepted.
 */
using System;

using SBKMIPCommon;

using SBKMIPConstants;

using SBKMIPEncodingCommon;

using SBBufferUtils;

using static SBBufferUtils.__Global;

using static SBKMIPEncodingCommon.__Global;

namespace SBKMIPAttributes
{

    /// <include file='SBKMIPAttributes.docs.xml' path="KMIPAttributes/members[@name='TElKMIPLinkAttribute']/*" />
    public class TElKMIPLinkAttribute : TElKMIPAttribute
    {
        /// <summary>
        /// Zero after Clear means no link type; IsSet counts only values above zero as set.
        /// </summary>
        protected internal int FLinkType;
        protected internal string FObjectIdentifier;

        /// <summary>
        /// Accepts 257 to 267 inclusive; for example 256 or 268 throws and keeps the previous
        /// value.
        /// </summary>
        protected internal void SetLinkType(int Value)
        {
            if (Value >= 257 && Value <= 267)
            {
                FLinkType = Value;
            }
            else
            {
                throw new EElKMIPError("Unknown LinkType");
            }
        }

        /// <summary>
        /// After this reset IsSet reports false until both a type and an identifier are supplied
        /// again.
        /// </summary>
        protected internal override void Clear()
        {
            base.Clear();
            FLinkType = 0;
            FObjectIdentifier = "";
        }

        /// <include file='SBKMIPAttributes.docs.xml' path="KMIPAttributes/members[@name='TElKMIPLinkAttribute.Create']/*" />
        public TElKMIPLinkAttribute() : base()
        {
            // Clear runs first and the name and multiple flag are assigned after it, so the new
            // object holds these two values whatever Clear does to base fields.
            Clear();
            FName = "Link";
            FMultiple = true;
        }

        /// <include file='SBKMIPAttributes.docs.xml' path="KMIPAttributes/members[@name='TElKMIPLinkAttribute.Create2']/*" />
        public TElKMIPLinkAttribute(int LinkType, string ObjectIdentifier, int Index = 0) : this()
        {   
            // Chained to the parameterless constructor, so the name and flag are already in place;
            // an out-of-range LinkType throws here, before the identifier and index are stored.
            SetLinkType(LinkType);
            FObjectIdentifier = ObjectIdentifier;
            FIndex = Index;
        }

        /// <include file='SBKMIPAttributes.docs.xml' path="KMIPAttributes/members[@name='TElKMIPLinkAttribute.IsSet']/*" />
        public override bool IsSet()
        {
            // Needs the base check, a positive type and an identifier other than ""; a null
            // identifier is not equal to "" and so passes this test.
            bool Result = base.IsSet() && (FLinkType > 0 && FObjectIdentifier != "");
            return Result;
        }

        /// <include file='SBKMIPAttributes.docs.xml' path="KMIPAttributes/members[@name='TElKMIPLinkAttribute.SaveToNode']/*" />
        public override void SaveToNode(TElKMIPNode ANode, bool SaveIndex = true)
        {
            // Stops an incomplete link from being written, so a saved value node always carries
            // both children.
            if (!IsSet())
            {
                throw new EElKMIPError("Invalid Attribute");
            }
            base.SaveToNode(ANode, SaveIndex);
            int i;
            // AddChildNode returns the new node's index, which is used to append both children
            // under it: the link type with tag type 5 and the identifier with tag type 7.
            i = ANode.AddChildNode(new TElKMIPNode(SB_KMIP_TAG_ATTRIBUTE_VALUE));
            ANode[i].AddChildNode(new TElKMIPNode(SB_KMIP_TAG_LINK_TYPE, 5, FLinkType, null));
            ANode[i].AddChildNode(new TElKMIPNode(SB_KMIP_TAG_LINKED_OBJECT_IDENTIFIER, 7, FObjectIdentifier));
        }

        /// <include file='SBKMIPAttributes.docs.xml' path="KMIPAttributes/members[@name='TElKMIPLinkAttribute.LoadFromNode']/*" />
        public override void LoadFromNode(TElKMIPNode ANode)
        {
            if (CompareContent(ANode.TagName, SB_KMIP_TAG_ATTRIBUTE))
            {
                // Clearing first means a field missing from the node stays at 0 or empty, and the
                // IsSet check below then rejects the node.
                Clear();
                int NodeIdx;
                int j;
                int ELinkType;
                // A negative index means no value node was found, and the else branch raises
                // Invalid Attribute.
                NodeIdx = LoadFromBaseNode(ANode);
                if (NodeIdx >= 0)
                {
                    // Children are scanned in order and unknown tags are skipped; if a tag
                    // repeats, the later occurrence overwrites the earlier one.
                    for (j = 0; j <= ANode[NodeIdx].ChildNodesCount - 1; j++)
                    {
                        if (CompareContent(ANode[NodeIdx][j].TagName, SB_KMIP_TAG_LINK_TYPE))
                        {
                            ELinkType = ANode[NodeIdx][j].ValueAsInteger;
                            if (ELinkType >= 257 && ELinkType <= 267)
                            {
                                SetLinkType(ELinkType);
                            }
                            else
                            {
                                throw new EElKMIPError("Unknown LinkType");
                            }
                        }
                        if (CompareContent(ANode[NodeIdx][j].TagName, SB_KMIP_TAG_LINKED_OBJECT_IDENTIFIER))
                        {
                            FObjectIdentifier = ANode[NodeIdx][j].ValueAsString;
                        }
                    }
                }
                else
                {
                    throw new EElKMIPError("Invalid Attribute");
                }
                // A value node that lacks either child leaves a field empty and fails here.
                if (!IsSet())
                {
                    throw new EElKMIPError("Invalid Attribute");
                }
            }
            else
            {
                throw new EElKMIPError("Wrong Tag Name");
            }
        }

        /// <include file='SBKMIPAttributes.docs.xml' path="KMIPAttributes/members[@name='TElKMIPLinkAttribute.Assign']/*" />
        public override void Assign(TElKMIPAttribute Source)
        {
            // Only another link attribute is accepted; base data is copied first, then the type
            // and identifier are read through the source's properties.
            if (!(Source is TElKMIPLinkAttribute))
            {
                throw new EElKMIPError("Invalid type cast");
            }
            base.Assign(Source);
            FLinkType = ((TElKMIPLinkAttribute)Source).LinkType;
            FObjectIdentifier = ((TElKMIPLinkAttribute)Source).ObjectIdentifier;
        }

        /// <include file='SBKMIPAttributes.docs.xml' path="KMIPAttributes/members[@name='TElKMIPLinkAttribute.LinkType']/*" />
        public int LinkType
        {
            get
            {
                return FLinkType;
            }
            set
            {
                // Goes through SetLinkType, so the 257 to 267 range check applies to property
                // writes too.
                SetLinkType(value);
            }
        }

        /// <include file='SBKMIPAttributes.docs.xml' path="KMIPAttributes/members[@name='TElKMIPLinkAttribute.ObjectIdentifier']/*" />
        public string ObjectIdentifier
        {
            get
            {
                return FObjectIdentifier;
            }
            // No check is made here; an empty string makes IsSet false and blocks SaveToNode.
            set
            {
                FObjectIdentifier = value;
            }
        }
    }
}
