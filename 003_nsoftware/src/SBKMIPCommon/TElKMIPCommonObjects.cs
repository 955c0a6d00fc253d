/*
 * Defines the abstract contract every KMIP object here follows: report whether it holds data,
 * write itself to a TElKMIPNode tree, read itself back from one, and copy another object. It also
 * defines a private-key object that fulfils this contract by wrapping one key block. That key
 * block is created in the constructor and released in Destroy. IsSet, Clear and Assign are passed
 * straight to the key block, and the object itself adds only the outer private-key tag around the
 * key block's child node.
 */
using System;
using SBUtils;
using SBBaseClasses;
using SBBufferUtils;
using SBASN1;
using SBASN1Tree;
using SBConstants;
using SBEncoding;
using SBJSON;
using SBMessages;
using SBMIME;
using SBWinCertStorage;
using SBXMLCore;
using SBXMLDefs;
using SBXMLEnc;
using SBKMIPConstants;
using SBKMIPCommon;
using SBKMIPEncodingCommon;

namespace SBKMIPCommon
{
    public abstract class TElKMIPObject : TSBDisposableBase
    {
        public abstract bool IsSet();

        public abstract void SaveToNode(SBKMIPEncodingCommon.TElKMIPNode ANode);

        public abstract void LoadFromNode(SBKMIPEncodingCommon.TElKMIPNode ANode);

        public abstract void Assign(TElKMIPObject Source);

        protected internal TElKMIPObject()
        {
        }
        
    }

    public class TElKMIPPrivateKeyObject : TElKMIPObject
    {
        protected internal TElKMIPKeyBlock FKeyBlock;
        protected internal void Clear()
        {
            FKeyBlock.Clear();
        }

        public TElKMIPPrivateKeyObject() : base()
        {
            FKeyBlock = new TElKMIPKeyBlock();
        }

        /// <summary>
        /// Chains to the parameterless constructor first so the key block exists before its format
        /// type is set.
        /// </summary>
        public TElKMIPPrivateKeyObject(int KeyFormatType) : this()
        {
            FKeyBlock.KeyFormatType = KeyFormatType;
        }

        public override void Destroy()
        {
            // The ref parameter is typed object, so the field goes through an object temporary and
            // is written back from it afterwards.
            object tmpRefParamVar0 = FKeyBlock;
            SBUtils.__Global.FreeAndNil(ref tmpRefParamVar0);
            FKeyBlock = (TElKMIPKeyBlock)(tmpRefParamVar0);
            base.Destroy();
        }
        
        public override bool IsSet()
        {
            bool Result = false;
            Result = FKeyBlock.IsSet();
            return Result;
        }

        public override void SaveToNode(SBKMIPEncodingCommon.TElKMIPNode ANode)
        {
            // Writing an object whose key block holds nothing raises an error instead of producing
            // output.
            if (!IsSet())
            {
                throw new EElKMIPError("Invalid Object");
            }
            ANode.TagName = (byte[])(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_PRIVATE_KEY);
            ANode.TagType = (byte)(1);
            // The key block writes into a new child appended under this node, fetched by the index
            // that AddChildNode returns.
            FKeyBlock.SaveToNode(ANode[ANode.AddChildNode()]);
        }
        
        public override void LoadFromNode(SBKMIPEncodingCommon.TElKMIPNode ANode)
        {
            if (SBBufferUtils.__Global.CompareContent((byte[])(ANode.TagName), (byte[])(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_PRIVATE_KEY)))
            {
                // Clearing first keeps data from an earlier load from surviving when the node has
                // no key-block child.
                Clear();
                for (int i = 0, stop = ANode.ChildNodesCount - 1; i <= stop; i++)
                {
                    // Other child tags are skipped silently, and repeated key-block children are
                    // each loaded into the same key block.
                    if (SBBufferUtils.__Global.CompareContent((byte[])(ANode[i].TagName), (byte[])(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_KEY_BLOCK)))
                    {
                        FKeyBlock.LoadFromNode(ANode[i]);
                    }
                }
                if (!IsSet())
                {
                    throw new EElKMIPError("Invalid Object");
                }
            }
            else
            {
                throw new EElKMIPError("Wrong Tag Name");
            }
        }
        
        public override void Assign(TElKMIPObject Source)
        {
            if (!(Source is TElKMIPPrivateKeyObject))
            {
                throw new EElKMIPError("Invalid type cast");
            }
            // The key block is copied through its own Assign, so this object keeps its own key
            // block instance.
            FKeyBlock.Assign((Source as TElKMIPPrivateKeyObject).KeyBlock);
        }
        
        public TElKMIPKeyBlock KeyBlock
        {
            get
            {
                return FKeyBlock;
            }

        }
        
    }

}
