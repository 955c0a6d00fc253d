/*
 * Represents a KMIP public key object that wraps a single owned key block. The parameterless
 * constructor creates the block, and the second constructor also sets its key format type. IsSet,
 * Assign, Clear and the serialisation work all delegate to that block. SaveToNode retags the
 * caller's node and has the block write itself into a newly added child. LoadFromNode clears the
 * block and loads it from each key-block child. Destroy releases the block through FreeAndNil
 * before base teardown.
 */
using System;

using SBKMIPAttributes;

using SBKMIPConstants;

using SBKMIPEncodingCommon;

using SBUtils;

using SBBufferUtils;

using static SBBufferUtils.__Global;

using static SBKMIPEncodingCommon.__Global;

namespace SBKMIPCommon
{

    /// <include file='SBKMIPCommon.docs.xml' path="KMIPCommon/members[@name='TElKMIPPublicKeyObject']/*" />
    public class TElKMIPPublicKeyObject : TElKMIPObject
    {
        /// <summary>
        /// Created in the constructor and released in Destroy; this object holds no other state of
        /// its own.
        /// </summary>
        protected internal TElKMIPKeyBlock FKeyBlock;

        protected internal void Clear()
        {
            FKeyBlock.Clear();
        }

        /// <include file='SBKMIPCommon.docs.xml' path="KMIPCommon/members[@name='TElKMIPPublicKeyObject.Create']/*" />
        public TElKMIPPublicKeyObject() : base()
        {
            FKeyBlock = new TElKMIPKeyBlock();
        }

        /// <include file='SBKMIPCommon.docs.xml' path="KMIPCommon/members[@name='TElKMIPPublicKeyObject.Create2']/*" />
        public TElKMIPPublicKeyObject(int KeyFormatType) : this()
        {
            // Chained to the parameterless constructor, so the key block exists before its format
            // type is set.
            FKeyBlock.KeyFormatType = KeyFormatType;
        }

        /// <include file='SBKMIPCommon.docs.xml' path="KMIPCommon/members[@name='TElKMIPPublicKeyObject.Destroy']/*" />
        public override void Destroy()
        {
            // FreeAndNil takes an object reference by ref, so the field is copied into a local and
            // the result is written back to it.
            object tmpObject = FKeyBlock;
            SBUtils.__Global.FreeAndNil(ref tmpObject);
            FKeyBlock = (TElKMIPKeyBlock)tmpObject;
            base.Destroy();
        }

        /// <include file='SBKMIPCommon.docs.xml' path="KMIPCommon/members[@name='TElKMIPPublicKeyObject.IsSet']/*" />
        public override bool IsSet()
        {
            bool Result = FKeyBlock.IsSet();
            return Result;
        }

        /// <include file='SBKMIPCommon.docs.xml' path="KMIPCommon/members[@name='TElKMIPPublicKeyObject.SaveToNode']/*" />
        public override void SaveToNode(TElKMIPNode ANode)
        {
            if (!this.IsSet())
            {
                throw new EElKMIPError("Invalid Object");
            }
            ANode.TagName = SB_KMIP_TAG_PUBLIC_KEY;
            ANode.TagType = 1;
            // AddChildNode(null) appends an empty child and returns its index, which selects that
            // child so the key block writes itself into it.
            FKeyBlock.SaveToNode(ANode[ANode.AddChildNode(null)]);
        }

        /// <include file='SBKMIPCommon.docs.xml' path="KMIPCommon/members[@name='TElKMIPPublicKeyObject.LoadFromNode']/*" />
        public override void LoadFromNode(TElKMIPNode ANode)
        {
            if (CompareContent(ANode.TagName, SB_KMIP_TAG_PUBLIC_KEY))
            {
                this.Clear();
                int i;
                for (i = 0; i <= ANode.ChildNodesCount - 1; i++)
                {
                    // If several key-block children appear, each one is loaded into the same block
                    // in turn; other tags are ignored.
                    if (CompareContent(ANode[i].TagName, SB_KMIP_TAG_KEY_BLOCK))
                    {
                        FKeyBlock.LoadFromNode(ANode[i]);
                        continue;
                    }
                }
                // Fails when the key block is not set after the scan, for example when the node
                // had no key-block child.
                if (!this.IsSet())
                {
                    throw new EElKMIPError("Invalid Object");
                }
            }
            else
            {
                throw new EElKMIPError("Wrong Tag Name");
            }
        }

        /// <include file='SBKMIPCommon.docs.xml' path="KMIPCommon/members[@name='TElKMIPPublicKeyObject.Assign']/*" />
        public override void Assign(TElKMIPObject Source)
        {
            if (!(Source is TElKMIPPublicKeyObject))
            {
                throw new EElKMIPError("Invalid type cast");
            }
            // Copies into the existing block rather than replacing it, so this object keeps
            // ownership of its own instance.
            FKeyBlock.Assign(((TElKMIPPublicKeyObject)Source).KeyBlock);
        }

        /// <include file='SBKMIPCommon.docs.xml' path="KMIPCommon/members[@name='TElKMIPPublicKeyObject.KeyBlock']/*" />
        public TElKMIPKeyBlock KeyBlock
        {
            // Read-only: callers can change the returned block in place but cannot swap out the
            // owned instance.
            get
            {
                return FKeyBlock;
            }
        }

    }
}
