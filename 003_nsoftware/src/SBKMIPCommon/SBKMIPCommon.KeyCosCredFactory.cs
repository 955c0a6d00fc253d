/*
 * Chooses and constructs the KMIP credential subclass that matches a numeric credential type, an
 * existing credential, or a parsed credential node. Every overload maps the same three cases: type
 * 1 to a password credential, type 2 to a device credential and type 3 to an attestation
 * credential. Each overload returns a new instance built with empty or default arguments rather
 * than a copy of the input. Anything unrecognised raises EElKMIPError.
 */
using System;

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

    public class TElKMIPCredentialFactory : TSBDisposableBase
    {
        public  TElKMIPCredentialFactory() : base()
        {
        }

        public override void Destroy()
        {
            base.Destroy();
        }

        /// <summary>
        /// Maps the type code straight to an empty credential; for example, 2 gives a device
        /// credential with all six string arguments empty.
        /// </summary>
        public TElKMIPCredential CreateInstance(int CredentialType)
        {
            TElKMIPCredential Result;
            switch (CredentialType)
            {
                case 1: 
                    Result = new TElKMIPPasswordCredential("", "");
                    break;
                case 2: 
                    Result = new TElKMIPDeviceCredential("", "", "", "", "", "");
                    break;
                case 3: 
                    Result = new TElKMIPAttestationCredential();
                    break;
                default: 
                    // Codes outside 1..3, including 0 and negatives, are rejected instead of
                    // producing null.
                    throw new EElKMIPError("Unknown Credential Type");
            }
            return Result;
        }

        /// <summary>
        /// Only the runtime class of Source is examined; its field values are not carried into the
        /// new object, so the caller must populate it separately.
        /// </summary>
        public TElKMIPCredential CreateInstance(TElKMIPCredential Source)
        {
            TElKMIPCredential Result;
            if (Source is TElKMIPPasswordCredential)
            {
                Result = new TElKMIPPasswordCredential("", "");
            }
            else if (Source is TElKMIPDeviceCredential)
            {
                Result = new TElKMIPDeviceCredential("", "", "", "", "", "");
            }
            else if (Source is TElKMIPAttestationCredential)
            {
                Result = new TElKMIPAttestationCredential();
            }
            else
            {
                throw new EElKMIPError("Unknown Credential Type");
            }
            return Result;
        }

        /// <summary>
        /// The node must carry the credential tag, or the method throws. Its children are scanned
        /// in order for a credential-type child, whose integer value selects the class as in the
        /// integer overload.
        /// </summary>
        public TElKMIPCredential CreateInstance(TElKMIPNode ANode)
        {
            int i;
            TElKMIPCredential Result = null;
            if (SBBufferUtils.__Global.CompareContent(ANode.TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_CREDENTIAL))
            {
                i = 0;
                // If no child has the credential-type tag, the loop ends without a match and the
                // method returns null rather than throwing.
                while (i < ANode.ChildNodesCount)
                {
                    if (SBBufferUtils.__Global.CompareContent(ANode[i].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_CREDENTIAL_TYPE))
                    {
                        switch (ANode[i].ValueAsInteger)
                        {
                            case 1: 
                                Result = new TElKMIPPasswordCredential("", "");
                                break;
                            case 2: 
                                Result = new TElKMIPDeviceCredential("", "", "", "", "", "");
                                break;
                            case 3: 
                                Result = new TElKMIPAttestationCredential();
                                break;
                            default: 
                                throw new EElKMIPError("Unknown Credential Type");
                        }
                        // Only the first credential-type child is used; later ones are never read.
                        break;
                    }
                    i++;
                }
            }
            else
            {
                throw new EElKMIPError("Wrong Tag Name");
            }
            return Result;
        }
    }
}
#pragma warning restore 1591
