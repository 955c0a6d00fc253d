/*
 * Supports a PKCS#11 certificate storage. TElPKCS11StgCtx holds the state for one token entry:
 * object handles, key type, the certificate and key it owns, and a storage name built from token,
 * slot, module and consumer identifiers. TElPKCS11ConsumerCertStorage receives session rescans,
 * updates, notifications and slot closures and passes each one to its owning TElPKCS11CertStorage.
 * When option bit 4 is set, a rescan or update also calls GetCertificates for every index.
 * TPKCS11InitializeArgsNSS adds a LibraryParams pointer to the initialize-args structure, and the
 * manager section supplies message constants and an exception type.
 */
namespace SBPKCS11CertStorage
{
    using System;

    using SBUtils;
    using SBConstants;
    using SBBaseClasses;
    using SBPKCS11Base;
    using SBPKCS11;
    using SBCustomCertStorage;
    using SBPKCS11CertStorage;
    using SBX509;
    using SBX509Ext;
    using SBAttributes;
    using SBStrUtils;
    using SBMath;
    using SBTypes;
    using SBCustomCrypto;
    using SBRDN;
    using SBBufferUtils;
    using SBPKIBase;

    /// <summary>
    /// Holds one certificate or key entry found on a token. The constructor sets the certificate
    /// kind, zero handles, an empty label and an empty ID, so a new context refers to no token
    /// object until these fields are assigned.
    /// </summary>
    public class TElPKCS11StgCtx : TSBDisposableBase
    {
        protected internal TElPKCS11SlotInfo SlotInfo;
        protected internal TElPKCS11SessionInfo Session;
        protected internal uint Handle;
        protected internal uint PrivKeyHandle; // Private key handle
        protected internal uint PubKeyHandle; // Public key handle
        protected internal uint KeyType;
        /// <summary>
        /// Cert and Key are owned by the context and are freed in Destroy, whereas the slot,
        /// session and PKCS#11 object fields are only referenced.
        /// </summary>
        protected internal TElX509Certificate Cert;
        protected internal TElKeyMaterial Key;
        protected internal string Hash;
        protected internal TElPKCS11CertificateObject FCertObject ;
        protected internal TElPKCS11PrivateKeyObject FKeyObject ;
        protected internal TSBPKCS11StgCtxType FCtxType ;
        protected internal string FObjectLabel ;
        protected internal byte[] FID ;
        
        public TElPKCS11StgCtx() : base()
        {
            FCtxType = TSBPKCS11StgCtxType.sctCertificate;
            Cert = null;
            Key = null;
            PrivKeyHandle = 0;
            Handle = 0;
            PubKeyHandle = 0;
            FObjectLabel = "";
            FID = SBUtils.__Global.EmptyArray();
        }

        /// <summary>
        /// Frees only Cert and Key. SlotInfo, Session, FCertObject and FKeyObject are set to null
        /// without being freed, because their lifetime belongs to the slot and session structures.
        /// Each owned field is copied into an object local, since FreeAndNil takes a ref object and
        /// a ref argument must match that type exactly. The nulled local is then cast back, which
        /// leaves the field null.
        /// </summary>
        public override void Destroy()
        {
            object CertRef = Cert;
            SBUtils.__Global.FreeAndNil(ref CertRef);
            Cert = (TElX509Certificate)CertRef;
            object KeyRef = Key;
            SBUtils.__Global.FreeAndNil(ref KeyRef);
            Key = (TElKeyMaterial)KeyRef;
            SlotInfo = null;
            Session = null;
            FCertObject = null;
            FKeyObject = null;
            base.Destroy();
        }

        /// <summary>
        /// Builds the CRLF-separated text assigned to Cert.StorageName: the literal PKCS#11, the
        /// token serial, the SHA-1 digest of the certificate as text, the slot ID in decimal, the
        /// module UniqueID, the consumer UniqueID, and a final CRLF. With slot 3 the fourth line
        /// reads 3. If Cert is null the name is not built and Hash is left unchanged. If Cert is
        /// set, SlotInfo, SlotInfo.Module and Session.Consumer must already be assigned.
        /// </summary>
        public void SetCertStorageName()
        {
            string S;
            string HashS;
            // This local shadows the string field Hash, so the field has to be written as
            // this.Hash below.
            TMessageDigest160 Hash;
            byte[] temp = null;
            if (Cert != null)
            {
                S = "PKCS#11\r\n" + SlotInfo.TokenSerial + "\r\n";
                Hash = Cert.GetHashSHA1();
                temp = SBBufferUtils.__Global.DigestToByteArray160(Hash);
                HashS = SBBufferUtils.__Global.BinaryToString(temp);
                S += HashS;
                // Caches the digest text separately so the hash is available without recomputing
                // it from the certificate.
                this.Hash = HashS;
                S = S + "\r\n" + SBStrUtils.__Global.IntToStr(SlotInfo.SlotID);
                S = S + "\r\n" + SBBufferUtils.__Global.BinaryToString(SlotInfo.Module.UniqueID);
                S = S + "\r\n" + SBBufferUtils.__Global.BinaryToString(Session.Consumer.UniqueID);
                S += "\r\n";
                Cert.StorageName = S;
            }
            // Runs on both branches; temp is still null when Cert was null.
            SBUtils.__Global.ReleaseArray(ref temp);
        }
    } /*TElPKCS11StgCtx*/
}

namespace SBPKCS11CertStorage
{
    using System;

    using SBUtils;
    using SBConstants;
    using SBBaseClasses;
    using SBPKCS11Base;
    using SBPKCS11;
    using SBCustomCertStorage;
    using SBPKCS11CertStorage;

    /// <summary>
    /// Passes each consumer callback to FOwner, which must be set before any callback arrives.
    /// </summary>
    public class TElPKCS11ConsumerCertStorage : TElPKCS11Consumer
    {
        protected internal TElPKCS11CertStorage FOwner;
        /// <summary>
        /// Performs a full rescan. Cached object instances are cleared first, so the refreshed list
        /// and the rebuilt certificate contexts are not mixed with objects from an earlier scan.
        /// </summary>
        protected internal override void RescanContents(TElPKCS11SessionInfo Session)
        {
            int I ;
            
            Session.ClearObjectInstances();
            Session.RefreshObjectList();
            FOwner.RefreshCertificateContexts(Session);
            // Bit 4 of PKCS11Options makes the rescan also call GetCertificates for every context
            // index.
            if ((4 & FOwner.PKCS11Options) == 4)
            {
                int Limit = FOwner.Count - 1;
                I = 0;
                if (I <= Limit)
                {
                    Limit += 1;
                    do
                    {
                        FOwner.GetCertificates(I);
                        I ++;
                    }
                    while (I != Limit);
                }
            }
        }
        
        /// <summary>
        /// Performs an incremental pass. Unlike RescanContents it keeps the cached instances, calls
        /// UpdateObjectList instead of RefreshObjectList, and calls UpdateCertificateContexts
        /// instead of RefreshCertificateContexts. The optional GetCertificates loop is the same.
        /// </summary>
        protected internal override void UpdateContents(TElPKCS11SessionInfo Session)
        {
            int I ;
            
            Session.UpdateObjectList();
            FOwner.UpdateCertificateContexts(Session);
            if ((4 & FOwner.PKCS11Options) == 4)
            {
                int Limit = FOwner.Count - 1;
                I = 0;
                if (I <= Limit)
                {
                    Limit += 1;
                    do
                    {
                        FOwner.GetCertificates(I);
                        I ++;
                    }
                    while (I != Limit);
                }
            }
        }
        
        /// <summary>
        /// Closing sessions, handling notifications and supplying the unique ID all pass straight
        /// to the owning storage, so the consumer keeps no state of its own apart from FOwner.
        /// </summary>
        protected internal override void CloseAllSessions(TElPKCS11SlotInfo Slot)
        {
            FOwner.CloseAllSessions(Slot);
        }

        protected internal override uint HandleNotification(uint hSession, uint aEvent)
        {
            uint result = FOwner.HandleNotification(hSession, aEvent);
            return result;
        }

        /// <summary>
        /// Returns the owner's UniqueID array itself and does not copy it.
        /// </summary>
        protected internal override byte[] GetUniqueID()
        {
            byte[] result = FOwner.UniqueID;
            return result;
        }
    } /*TElPKCS11ConsumerCertStorage*/
}

namespace SBPKCS11CertStorage
{
    using System;
    using SBUtils;
    using SBConstants;
    using SBCustomCertStorage;
    using SBPKCS11;
    using SBPKCS11CertStorage;
    using SBX509;
    using SBX509Ext;
    using SBAttributes;
    using SBStrUtils;
    using SBMath;
    using SBTypes;
    using SBCustomCrypto;
    using SBRDN;
    using SBPKIBase;
    using SBPKCS11Base;
    using SBPKCS11Common;
    using SBBaseClasses;

    public class Unit : __Global
    {
    }
}

namespace SBPKCS11Common
{
    using System;
    using SBAlgorithmicMath;
    using SBASN1;
    using SBASN1Tree;
    using SBAttributes;
    using SBBaseClasses;
    using SBConstants;
    using SBCustomCertStorage;
    using SBCustomCrypto;
    using SBDynStruct;
    using SBMath;
    using SBPKCS11;
    using SBPKCS11Base;
    using SBPKIBase;
    using SBPublicKeyPVK;
    using SBRandom;
    using SBRDN;
    using SBRSA;
    using SBStrUtils;
    using SBTypes;
    using SBUtils;
    using SBX509;
    using SBX509Ext;

    public class Unit : __Global
    {
    }


    /// <summary>
    /// Initialize arguments whose serialized layout places LibraryParams between flags and
    /// pReserved. The pointer size, long-integer size, alignment and padding mode are given to the
    /// base constructor, so one class can describe the layout for different module ABIs.
    /// </summary>
    public class TPKCS11InitializeArgsNSS : TPKCS11InitializeArgs
    {
        public IntPtr LibraryParams;

        /// <summary>
        /// The write order defines the binary layout and must match the read order in
        /// DoDeserialize: four mutex callback pointers, flags, LibraryParams and pReserved.
        /// Reordering either method would make a round trip put values into the wrong fields.
        /// </summary>
        protected internal override void DoSerialize()
        {
            TPKCS11InitializeArgsNSS Args = this;
            Args.WritePtr(CreateMutex);
            Args.WritePtr(DestroyMutex);
            Args.WritePtr(LockMutex);
            Args.WritePtr(UnlockMutex);
            // flags is widened to a long integer for writing and narrowed back to uint when read.
            Args.WriteLongInt((long)flags);
            Args.WritePtr(LibraryParams);
            Args.WritePtr(pReserved);
        }

        protected internal override void DoDeserialize()
        {
            TPKCS11InitializeArgsNSS Args = this;
            CreateMutex = Args.ReadPtr();
            DestroyMutex = Args.ReadPtr();
            LockMutex = Args.ReadPtr();
            UnlockMutex = Args.ReadPtr();
            flags = (uint)Args.ReadLongInt();
            LibraryParams = Args.ReadPtr();
            pReserved = Args.ReadPtr();
        }

        public TPKCS11InitializeArgsNSS(int Alignment, int PointerSize, int LongIntSize, bool AnsiCPaddingMode) : 
            base(Alignment, PointerSize, LongIntSize, AnsiCPaddingMode)
        {
            // LibraryParams defaults to a null pointer, so serializing an object that was never
            // configured writes a null in that position.
            LibraryParams = SBDynStruct.__Global.NullPtr();
        }

        /// <summary>
        /// Releases nothing of its own and only calls the base Destroy.
        /// </summary>
        public override void Destroy()
        {
            /*TPKCS11InitializeArgsNSS.Destroy*/
            base.Destroy();
        }
    }
}

namespace SBPKCS11Manager
{
    using System;
    using SBAlgorithmicMath;
    using SBASN1;
    using SBASN1Tree;
    using SBAttributes;
    using SBBaseClasses;
    using SBConstants;
    using SBCustomCertStorage;
    using SBCustomCrypto;
    using SBDynStruct;
    using SBMath;
    using SBPKCS11;
    using SBPKCS11Base;
    using SBPKCS11CertStorage;
    using SBPKIBase;
    using SBPublicKeyPVK;
    using SBRandom;
    using SBRDN;
    using SBRSA;
    using SBStrUtils;
    using SBTypes;
    using SBUtils;
    using SBWmiHelpers;
    using SBX509;
    using SBX509Ext;

    /// <summary>
    /// Message texts used by the manager code.
    /// </summary>
    public class __Global 
    {
        public const string SPKCS11ProviderNotOpened = "PKCS#11 storage is not opened";
        public const string SIndexOutOfBounds = "Index out of bounds";
        public const string SObjectOwnerMustBeSpecified = "An owning ElPKCS11Manager for the object must be specified";
        public const string SComponentRequiresElevatedPermissions = "The component requires elevated permissions";
    }

    public class Unit : __Global
    {
    }

    /// <summary>
    /// Every constructor passes its arguments unchanged to EElPKCS11Error, so error codes,
    /// supplementary codes, format parameters and inner exceptions are handled entirely by the base
    /// class.
    /// </summary>
    public class EPKCS11ManagerError : SBPKCS11Base.EElPKCS11Error
    {

        public EPKCS11ManagerError(string AMessage) : 
            base(AMessage)
        {
        }

        public EPKCS11ManagerError(int AErrorCode, string AMessage) : 
            base(AErrorCode, AMessage)
        {
        }

        public EPKCS11ManagerError(int AErrorCode, int ASupplErrorCode, string AMessage) : 
            base(AErrorCode, ASupplErrorCode, AMessage)
        {
        }

        public EPKCS11ManagerError(int AErrorCode, string AMessage, System.Exception InnerException) : 
            base(AErrorCode, AMessage, InnerException)
        {
        }

        public EPKCS11ManagerError(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage) : 
            base(AErrorCode, AMessage, AInsertErrorCodeToMessage)
        {
        }

        public EPKCS11ManagerError(int AErrorCode, string AMessageFormat, string Param1) : 
            base(AErrorCode, AMessageFormat, Param1)
        {
        }

        public EPKCS11ManagerError(int AErrorCode, string AMessageFormat, int Param1) : 
            base(AErrorCode, AMessageFormat, Param1)
        {
        }

        public EPKCS11ManagerError(int AErrorCode, string AMessageFormat, string Param1, int Param2) : 
            base(AErrorCode, AMessageFormat, Param1, Param2)
        {
        }

        public EPKCS11ManagerError(int AErrorCode, string AMessageFormat, int Param1, string Param2) : 
            base(AErrorCode, AMessageFormat, Param1, Param2)
        {
        }

        public EPKCS11ManagerError(int AErrorCode, string AMessageFormat, int Param1, int Param2) : 
            base(AErrorCode, AMessageFormat, Param1, Param2)
        {
        }

        public EPKCS11ManagerError(int AErrorCode, string AMessageFormat, string Param1, string Param2) : 
            base(AErrorCode, AMessageFormat, Param1, Param2)
        {
        }

        public EPKCS11ManagerError(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3) : 
            base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
        {
        }

        public EPKCS11ManagerError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3) : 
            base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
        {
        }

        public EPKCS11ManagerError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4) : 
            base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4)
        {
        }

        public EPKCS11ManagerError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1) : 
            base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
        {
        }

        public EPKCS11ManagerError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1) : 
            base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
        {
        }

        public EPKCS11ManagerError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2) : 
            base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
        {
        }

        public EPKCS11ManagerError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2) : 
            base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
        {
        }

        public EPKCS11ManagerError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2) : 
            base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
        {
        }
    } /*EPKCS11ManagerError*/
}
