/*
 * Builds the KMIP key value object that matches a key value node, or that matches the class of an
 * existing key value. For a node, the tag type of the node and of its key material child decide
 * between wrapped, plaintext and transparent forms. The caller-supplied key format type then picks
 * which transparent class to build. Apart from the wrapped-node case, objects are created with
 * null or no arguments, leaving their contents for the caller to fill. Unrecognised input raises
 * EElKMIPError.
 */
using SBStrUtils;
using SBBufferUtils;
using SBBaseClasses;
using SBKMIPEncodingCommon;
using SBKMIPCommon;
using SBKMIPConstants;
using System.Security.Cryptography;

namespace SBKMIPCommon
#pragma warning disable 1591
{
    public class TElKMIPKeyValueFactory : TSBDisposableBase
    {
        public  TElKMIPKeyValueFactory() : base()
        {
        }

        public override void Destroy()
        {
            base.Destroy();
        }

        /// <summary>
        /// The node path either returns a non-null key value or throws. A wrong tag raises "Wrong
        /// Tag Name", while a missing or unusable key material child raises "Invalid Key Value".
        /// KeyFormatType is only read when the key material child has tag type 1.
        /// </summary>
        public TElKMIPKeyValue CreateInstance(int KeyFormatType, TElKMIPNode ANode)
        {
            int i;
            bool Found;
            TElKMIPKeyValue Result = null;
            if (SBBufferUtils.__Global.CompareContent(ANode.TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_KEY_VALUE))
            {
                // Tag type 8 on the key value node itself short-circuits the child scan: the
                // node's byte array is passed to the wrapped key value. This is the only branch
                // that hands node data to the new object.
                if (ANode.TagType == 8)
                {
                    Result = new TElKMIPWrappedKeyValue(ANode.ValueAsByteArray);
                }
                else
                {
                    Found = false;
                    i = 0;
                    // Children are searched for the first key material tag; children with other
                    // tags are skipped.
                    while (i < ANode.ChildNodesCount)
                    {
                        if (SBBufferUtils.__Global.CompareContent(ANode[i].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_KEY_MATERIAL))
                        {
                            // A key material child with tag type 8 yields a plaintext key value
                            // regardless of KeyFormatType.
                            if (ANode[i].TagType == 8)
                            {
                                Result = new TElKMIPPlaintextKeyValue(null);
                                Found = true;
                            }
                            else if (ANode[i].TagType == 1)
                            {
                                Found = true;
                                // Worked cases: 16 gives an EC private value, 17 an EC public
                                // value, and 10 an RSA private value. Codes 14, 16, 18 and 20 all
                                // share the EC private class, and 15, 17, 19 and 21 the EC public
                                // class.
                                switch (KeyFormatType)
                                {
                                    case 7: 
                                        Result = new TElKMIPTransparentSymmetricKeyValue(null);
                                        break;
                                    case 8: 
                                        Result = new TElKMIPTransparentDSAPrivateKeyValue(null, null, null, null);
                                        break;
                                    case 9: 
                                        Result = new TElKMIPTransparentDSAPublicKeyValue(null, null, null, null);
                                        break;
                                    case 10: 
                                        Result = new TElKMIPTransparentRSAPrivateKeyValue(null);
                                        break;
                                    case 11: 
                                        Result = new TElKMIPTransparentRSAPublicKeyValue(null, null);
                                        break;
                                    case 12: 
                                        Result = new TElKMIPTransparentDHPrivateKeyValue(null, null, null);
                                        break;
                                    case 13: 
                                        Result = new TElKMIPTransparentDHPublicKeyValue(null, null, null);
                                        break;
                                    case 14:
                                    case 16:
                                    case 18:
                                    case 20: 
                                        Result = new TElKMIPTransparentECPrivateKeyValue();
                                        break;
                                    case 15:
                                    case 17:
                                    case 19:
                                    case 21: 
                                        Result = new TElKMIPTransparentECPublicKeyValue();
                                        break;
                                    default: 
                                        // Found is reset so an unlisted format such as 5 falls
                                        // through to the "Invalid Key Value" error below instead
                                        // of returning null.
                                        Found = false;
                                        break;
                                }
                            }
                            else
                            {
                                // Any key material tag type other than 1 or 8 is rejected
                                // immediately.
                                throw new EElKMIPError("Invalid Key Value");
                            }
                            // Stops at the first key material child, so a later duplicate never
                            // overrides the result.
                            break;
                        }
                        i++;
                    }
                    // Reached with Found false when no child had the key material tag or the
                    // format code matched no case.
                    if (!Found)
                    {
                        throw new EElKMIPError("Invalid Key Value");
                    }
                }
            }
            else
            {
                throw new EElKMIPError("Wrong Tag Name");
            }
            return Result;
        }

        /// <summary>
        /// Picks the new object's class by testing Source against each key value class in this
        /// fixed order. Only the class is reproduced; none of Source's values are copied.
        /// </summary>
        public TElKMIPKeyValue CreateInstance(TElKMIPKeyValue Source)
        {
            TElKMIPKeyValue Result;
            if (Source is TElKMIPTransparentECPublicKeyValue)
            {
                Result = new TElKMIPTransparentECPublicKeyValue();
            }
            else if (Source is TElKMIPTransparentECPrivateKeyValue)
            {
                Result = new TElKMIPTransparentECPrivateKeyValue();
            }
            else if (Source is TElKMIPTransparentDHPublicKeyValue)
            {
                Result = new TElKMIPTransparentDHPublicKeyValue(null, null, null);
            }
            else if (Source is TElKMIPTransparentDHPrivateKeyValue)
            {
                Result = new TElKMIPTransparentDHPrivateKeyValue(null, null, null);
            }
            else if (Source is TElKMIPTransparentRSAPublicKeyValue)
            {
                Result = new TElKMIPTransparentRSAPublicKeyValue(null, null);
            }
            else if (Source is TElKMIPTransparentRSAPrivateKeyValue)
            {
                Result = new TElKMIPTransparentRSAPrivateKeyValue(null);
            }
            else if (Source is TElKMIPTransparentDSAPublicKeyValue)
            {
                Result = new TElKMIPTransparentDSAPublicKeyValue(null, null, null, null);
            }
            else if (Source is TElKMIPTransparentDSAPrivateKeyValue)
            {
                Result = new TElKMIPTransparentDSAPrivateKeyValue(null, null, null, null);
            }
            else if (Source is TElKMIPTransparentSymmetricKeyValue)
            {
                Result = new TElKMIPTransparentSymmetricKeyValue(null);
            }
            else if (Source is TElKMIPPlaintextKeyValue)
            {
                Result = new TElKMIPPlaintextKeyValue(null);
            }
            else if (Source is TElKMIPWrappedKeyValue)
            {
                // Unlike the node overload, the wrapped value is created with null rather than
                // with Source's bytes.
                Result = new TElKMIPWrappedKeyValue(null);
            }
            else
            {
                throw new EElKMIPError("Invalid Key Value");
            }
            return Result;
        }
    }
}
#pragma warning restore 1591
