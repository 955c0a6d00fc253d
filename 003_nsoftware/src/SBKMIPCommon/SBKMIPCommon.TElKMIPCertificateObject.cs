/*
 * Holds a KMIP certificate object, made of a certificate type of 1 or 2 and the certificate's
 * value bytes. SetCertificateType validates the type for the constructor and the property setter.
 * The value passes through CloneArray when it is set, loaded or assigned. SaveToNode retags the
 * caller's node and appends type and value children. LoadFromNode clears the object, scans the
 * node's children for those two tags and requires both to be present. IsSet, which needs a
 * positive type and a non-empty value, gates both saving and loading.
 */
using System;

using SBKMIPCommon;

using SBKMIPConstants;

using SBKMIPEncodingCommon;

using SBBufferUtils;

using static SBBufferUtils.__Global;

using static SBKMIPEncodingCommon.__Global;


namespace SBKMIPCommon
{

    /// <include file='SBKMIPCommon.docs.xml' path="KMIPCommon/members[@name='TElKMIPCertificateObject']/*" />
    public class TElKMIPCertificateObject : TElKMIPObject
    {
        /// <summary>
        /// 0 after Clear; otherwise only 1 or 2, because the setter and loader reject anything
        /// else.
        /// </summary>
        protected internal int FCertificateType;
        protected internal byte[] FCertificateValue;

        /// <summary>
        /// Any value other than 1 or 2 throws and leaves the current type unchanged.
        /// </summary>
        protected internal void SetCertificateType(int Value)
        {
            switch (Value)
            {
                case 1:
                case 2:
                    {
                        FCertificateType = Value;
                        break;
                    }
                default:
                    {
                        throw new EElKMIPError("Unknown Certificate Type");
                    }

            }
        }

        /// <summary>
        /// The constructor, the property setter and Assign all store the value through this method.
        /// </summary>
        protected internal void SetCertificateValue(byte[] Value)
        {
            FCertificateValue = CloneArray(Value);
        }

        /// <summary>
        /// Type 0 on its own is enough to make IsSet false after this reset.
        /// </summary>
        protected internal void Clear()
        {
            FCertificateType = 0;
            FCertificateValue = SBUtils.__Global.EmptyArray();
        }

        /// <include file='SBKMIPCommon.docs.xml' path="KMIPCommon/members[@name='TElKMIPCertificateObject.Create']/*" />
        public TElKMIPCertificateObject()
        {
            // Starts every instance from the cleared state, which the two-argument constructor
            // inherits by chaining here.
            this.Clear();
        }

        /// <include file='SBKMIPCommon.docs.xml' path="KMIPCommon/members[@name='TElKMIPCertificateObject.Create2']/*" />
        public TElKMIPCertificateObject(int CertificateType, byte[] CertificateValue) : this()
        {   
            // The type is validated first, so an invalid type throws before any value is stored.
            this.SetCertificateType(CertificateType);
            this.SetCertificateValue(CertificateValue);
        }

        /// <include file='SBKMIPCommon.docs.xml' path="KMIPCommon/members[@name='TElKMIPCertificateObject.IsSet']/*" />
        public override bool IsSet()
        {
            // A null value counts as length 0; for example type 2 with a zero-byte array is not
            // set.
            bool Result = FCertificateType > 0 && (FCertificateValue != null ? FCertificateValue.Length : 0) > 0;
            return Result;
        }

        /// <include file='SBKMIPCommon.docs.xml' path="KMIPCommon/members[@name='TElKMIPCertificateObject.SaveToNode']/*" />
        public override void SaveToNode(TElKMIPNode ANode)
        {
            // Refuses to write an object that lacks a type or value bytes.
            if (!IsSet())
            {
                throw new EElKMIPError("Invalid Object");
            }
            // Overwrites the caller's node tag and sets its tag type to 1; any existing children
            // of ANode stay, and the two new nodes are appended after them.
            ANode.TagName = SB_KMIP_TAG_CERTIFICATE;
            ANode.TagType = 1;
            // The type is written with tag type 5 and the value bytes with tag type 8.
            ANode.AddChildNode(new TElKMIPNode(SB_KMIP_TAG_CERTIFICATE_TYPE, 5, FCertificateType, null));
            ANode.AddChildNode(new TElKMIPNode(SB_KMIP_TAG_CERTIFICATE_VALUE, 8, FCertificateValue));
        }

        /// <include file='SBKMIPCommon.docs.xml' path="KMIPCommon/members[@name='TElKMIPCertificateObject.LoadFromNode']/*" />
        public override void LoadFromNode(TElKMIPNode ANode)
        {
            if (CompareContent(ANode.TagName, SB_KMIP_TAG_CERTIFICATE))
            {
                // Clearing first makes a missing child leave its field empty, so the IsSet check
                // below rejects the node.
                this.Clear();
                int i;
                int CertType;
                for (i = 0; i <= ANode.ChildNodesCount - 1; i++)
                {
                    // The continue statements skip the second tag test once a match is found;
                    // unknown tags are ignored, and a repeated tag overwrites the earlier value.
                    if (CompareContent(ANode[i].TagName, SB_KMIP_TAG_CERTIFICATE_TYPE))
                    {
                        // A type other than 1 or 2 aborts the whole load with an exception,
                        // leaving whatever fields were read before it in place.
                        CertType = ANode[i].ValueAsInteger;
                        switch (CertType)
                        {
                            case 1:
                            case 2:
                                {
                                    SetCertificateType(CertType);
                                    break;
                                }
                            default:
                                {
                                    throw new EElKMIPError("Unknown Certificate Type");
                                }

                        }
                        continue;
                    }
                    if (CompareContent(ANode[i].TagName, SB_KMIP_TAG_CERTIFICATE_VALUE))
                    {
                        FCertificateValue = CloneArray(ANode[i].ValueAsByteArray);
                        continue;
                    }
                }
                // A node missing either the type or the value child fails here.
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

        /// <include file='SBKMIPCommon.docs.xml' path="KMIPCommon/members[@name='TElKMIPCertificateObject.Assign']/*" />
        public override void Assign(TElKMIPObject Source)
        {
            // Only another certificate object is accepted; the type is copied directly and the
            // value goes through SetCertificateType's sibling, SetCertificateValue.
            if (!(Source is TElKMIPCertificateObject))
            {
                throw new EElKMIPError("Invalid type cast");
            }
            FCertificateType = ((TElKMIPCertificateObject)Source).CertificateType;
            this.SetCertificateValue(((TElKMIPCertificateObject)Source).CertificateValue);
        }

        /// <include file='SBKMIPCommon.docs.xml' path="KMIPCommon/members[@name='TElKMIPCertificateObject.CertificateType']/*" />
        public int CertificateType
        {
            get
            {
                return FCertificateType;
            }
            set
            {
                SetCertificateType(value);
            }
        }

        /// <include file='SBKMIPCommon.docs.xml' path="KMIPCommon/members[@name='TElKMIPCertificateObject.CertificateValue']/*" />
        public byte[] CertificateValue
        {
            get
            {
                return FCertificateValue;
            }
            // Routes through SetCertificateValue, so property writes pass the value through
            // CloneArray as well.
            set
            {
                SetCertificateValue(value);
            }
        }
    }
}
