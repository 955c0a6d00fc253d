/*
 * Creates empty KMIP object instances of a concrete kind, picked either from the runtime type of
 * an existing object or from a tag byte array. Both overloads test the candidates in a fixed
 * sequence and return a newly constructed object on the first match. Anything unrecognized raises
 * EElKMIPError. The factory holds no fields, so its calls need no particular order, and Destroy
 * only defers to the base class.
 */
using System;
using SBKMIPConstants;

namespace SBKMIPCommon
{
    public class TElKMIPObjectFactory : SBBaseClasses.TSBDisposableBase
    {
        public TElKMIPObjectFactory() : base()
        {
        }

        public override void Destroy()
        {
            base.Destroy();
        }

        /// <summary>
        /// Only the runtime type of Source is used. The result is a new default-constructed object
        /// of the first listed class that Source is an instance of, with none of Source's contents.
        /// A null Source fails every is test and so reaches the exception.
        /// </summary>
        public TElKMIPObject CreateInstance(TElKMIPObject Source)
        {
            TElKMIPObject Result;
            if (Source is TElKMIPCertificateObject)
                Result = new TElKMIPCertificateObject();
            else if (Source is TElKMIPSymmetricKeyObject)
                Result = new TElKMIPSymmetricKeyObject();
            else if (Source is TElKMIPPublicKeyObject)
                Result = new TElKMIPPublicKeyObject();
            else if (Source is TElKMIPPrivateKeyObject)
                Result = new TElKMIPPrivateKeyObject();
            else if (Source is TElKMIPSplitKeyObject)
                Result = new TElKMIPSplitKeyObject();
            else if (Source is TElKMIPSecretDataObject)
                Result = new TElKMIPSecretDataObject();
            else if (Source is TElKMIPOpaqueObject)
                Result = new TElKMIPOpaqueObject();
            else if (Source is TElKMIPPGPKeyObject)
                Result = new TElKMIPPGPKeyObject();
            else    
                throw new EElKMIPError("Unknown Object");
		    return Result;
        }

        /// <summary>
        /// ATag is matched with CompareContent against each known object tag constant in turn. For
        /// example, a tag matching SB_KMIP_TAG_PUBLIC_KEY yields a new TElKMIPPublicKeyObject.
        /// </summary>
        public TElKMIPObject CreateInstance(byte[] ATag)
        {
            TElKMIPObject Result;
            if (SBBufferUtils.__Global.CompareContent(ATag, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_CERTIFICATE))
                Result = new TElKMIPCertificateObject();
            else if (SBBufferUtils.__Global.CompareContent(ATag, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_SYMMETRIC_KEY))
                Result = new TElKMIPSymmetricKeyObject();
            else if (SBBufferUtils.__Global.CompareContent(ATag, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_PUBLIC_KEY))
                Result = new TElKMIPPublicKeyObject();
            else if (SBBufferUtils.__Global.CompareContent(ATag, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_PRIVATE_KEY))
                Result = new TElKMIPPrivateKeyObject();
            else if (SBBufferUtils.__Global.CompareContent(ATag, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_SPLIT_KEY))
                Result = new TElKMIPSplitKeyObject();
            else if (SBBufferUtils.__Global.CompareContent(ATag, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_SECRET_DATA))
                Result = new TElKMIPSecretDataObject();
            else if (SBBufferUtils.__Global.CompareContent(ATag, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_OPAQUE_OBJECT))
                Result = new TElKMIPOpaqueObject();
            else if (SBBufferUtils.__Global.CompareContent(ATag, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_PGP_KEY))
                Result = new TElKMIPPGPKeyObject();
            else    
                throw new EElKMIPError("Unknown Object");
		    return Result;
        }
    }
}
