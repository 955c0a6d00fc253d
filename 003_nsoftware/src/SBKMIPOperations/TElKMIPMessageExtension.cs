/*
 * Holds a KMIP message extension, made of a vendor identification string, a criticality flag and
 * opaque vendor-extension bytes, and converts it to and from a TElKMIPNode subtree. SaveToNode
 * always writes the criticality flag but writes the other two only when they are non-empty.
 * LoadFromNode clears all three fields before matching children by tag. Fields absent from the
 * node therefore come back as an empty string, false and an empty array.
 */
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
using SBTSPServer;
using SBWinCertStorage;
using SBXMLCore;
using SBXMLDefs;
using SBXMLEnc;
using SBKMIPOperations;
using SBKMIPConstants;
using SBKMIPCommon;
using SBKMIPEncodingCommon;

namespace SBKMIPOperations
{
    public class TElKMIPMessageExtension : TSBDisposableBase
    {
        protected internal string FVendorIdentification;
        protected internal bool FCriticalityIndicator;
        protected internal byte[] FVendorExtension;
        /// <summary>
        /// Stores the result of CloneArray rather than the caller's array itself.
        /// </summary>
        protected internal void SetVendorExtension(byte[] Value)
        {
            FVendorExtension = (byte[])(SBBufferUtils.__Global.CloneArray(Value));
        }
        
        protected internal void Clear()
        {
            FVendorIdentification = "";
            FCriticalityIndicator = false;
            FVendorExtension = (byte[])(SBUtils.__Global.EmptyArray());
        }

        /// <summary>
        /// Clear sets the flag to false and the bytes to an empty array, and the identification is
        /// then replaced by the argument.
        /// </summary>
        public TElKMIPMessageExtension(string VendorIdentification = "")
        {
            Clear();
            FVendorIdentification = VendorIdentification;
        }
        
        public void SaveToNode(SBKMIPEncodingCommon.TElKMIPNode ANode)
        {
            ANode.TagName = (byte[])(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_MESSAGE_EXTENSION);
            ANode.TagType = (byte)(1);
            // An empty identification is left out entirely, so loading the output back yields an
            // empty string again.
            if (FVendorIdentification != "")
            {
                ANode.AddChildNode(new SBKMIPEncodingCommon.TElKMIPNode((byte[])(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_VENDOR_IDENTIFICATION), 7, FVendorIdentification));
            }
            ANode.AddChildNode(new SBKMIPEncodingCommon.TElKMIPNode((byte[])(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_CRITICALITY_INDICATOR), FCriticalityIndicator));
            // A null array counts as length zero, so neither null nor empty bytes produce an
            // extension child.
            if ((FVendorExtension != null ? (int)FVendorExtension.Length : 0) > 0)
            {
                ANode.AddChildNode(new SBKMIPEncodingCommon.TElKMIPNode((byte[])(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_VENDOR_EXTENSION), 1, FVendorExtension));
            }
        }
        
        public void LoadFromNode(SBKMIPEncodingCommon.TElKMIPNode ANode)
        {
            if (SBBufferUtils.__Global.CompareContent((byte[])(ANode.TagName), (byte[])(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_MESSAGE_EXTENSION)))
            {
                Clear();
                // Unknown tags are ignored, and a repeated tag leaves the value from the last
                // matching child.
                for (int i = 0, stop = ANode.ChildNodesCount - 1; i <= stop; i++)
                {
                    if (SBBufferUtils.__Global.CompareContent((byte[])(ANode[i].TagName), (byte[])(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_VENDOR_IDENTIFICATION)))
                    {
                        FVendorIdentification = ANode[i].ValueAsString;
                    }
                    if (SBBufferUtils.__Global.CompareContent((byte[])(ANode[i].TagName), (byte[])(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_CRITICALITY_INDICATOR)))
                    {
                        FCriticalityIndicator = ANode[i].ValueAsBoolean;
                    }
                    if (SBBufferUtils.__Global.CompareContent((byte[])(ANode[i].TagName), (byte[])(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_VENDOR_EXTENSION)))
                    {
                        // Unlike the setter, this keeps the array returned by ValueAsByteArray
                        // without passing it through CloneArray.
                        FVendorExtension = ANode[i].ValueAsByteArray;
                    }
                }
            }
            else
            {
                // A wrong tag raises an error before Clear runs, so the existing fields stay
                // unchanged.
                throw new EElKMIPError("Wrong Tag Name");
            }
        }
        
        public void Assign(TElKMIPMessageExtension Source)
        {
            // Source must not be null; its values are read through the public properties and the
            // bytes are cloned via SetVendorExtension.
            FVendorIdentification = Source.VendorIdentification;
            FCriticalityIndicator = Source.CriticalityIndicator;
            SetVendorExtension(Source.VendorExtension);
        }
        
        public string VendorIdentification
        {
            get
            {
                return FVendorIdentification;
            }

            set
            {
                FVendorIdentification = value;
            }
        }
        
        public bool CriticalityIndicator
        {
            get
            {
                return FCriticalityIndicator;
            }

            set
            {
                FCriticalityIndicator = value;
            }
        }
        
        public byte[] VendorExtension
        {
            get
            {
                return FVendorExtension;
            }

            set
            {
                SetVendorExtension(value);
            }
        }
        
    }

}
