/*
 * Exposes the certificates and keys held on PKCS#11 tokens through the generic certificate storage
 * interface. Open loads a module named by DLLName, and each OpenSession appends a session to
 * FSessionList and fills two context lists from that session's token objects: FCtxList for
 * certificates and FKeyCtxList for keys. Certificate contexts are parsed lazily: GetCertificates
 * calls UpdateCertificate on first access, which loads the certificate bytes and binds the
 * matching private and public key handles. Add, AddKey, Remove and RemoveKey write or delete token
 * objects and keep the context lists in step, changing them under the write lock of the inherited
 * FSharedResource. Raw token objects are addressed by a flat index that runs across all sessions
 * in list order. Open must come before any session call, and Close stops slot monitoring, closes
 * every session and unloads the module.
 */
using System;
namespace SBPKCS11CertStorage
{
    [SBTypes.PopulateAsyncMethods(true)]
    public class TElPKCS11CertStorage : SBCustomCertStorage.TElCustomCertStorage
    {
        /// <summary>
        /// Factory descriptor returned by GetMetaClass, so code that holds only the metaclass of
        /// the base storage type can create instances of this storage, with or without an owner.
        /// </summary>
        public class MetaClass : SBCustomCertStorage.TElCustomCertStorage.MetaClass
        {
            /// <summary>
            /// Single shared metaclass object; GetMetaClass returns this same instance every time
            /// instead of allocating one.
            /// </summary>
            public static readonly TElPKCS11CertStorage.MetaClass Instance = new TElPKCS11CertStorage.MetaClass();

            protected internal MetaClass()
                : base()
            {
            }

            public override System.Type ActualType()
            {
                return typeof(TElPKCS11CertStorage);
            }

            /// <summary>
            /// Creates a storage with the given owner component; the result is typed as object, so
            /// callers cast it back to the storage type.
            /// </summary>
            public object CreateWithOwner(SBBaseClasses.TSBComponentBase AOwner)
            {
                return new TElPKCS11CertStorage(AOwner);
            }

            public object Create()
            {
                return new TElPKCS11CertStorage();
            }
        }

        public override SBCustomCertStorage.TElCustomCertStorage.MetaClass GetMetaClass()
        {
            return TElPKCS11CertStorage.MetaClass.Instance;
        }

        /// <summary>
        /// Attribute type codes from the PKCS#11 standard, used when reading or writing token
        /// attributes: label, value, issuer, serial number, key type, subject and ID. AddKey writes
        /// CKK_GENERIC_SECRET as the key type of symmetric keys.
        /// </summary>
        private const uint CKA_LABEL = 3;
        private const uint CKA_VALUE = 17;
        private const uint CKA_ISSUER = 129;
        private const uint CKA_SERIAL_NUMBER = 130;
        private const uint CKA_KEY_TYPE = 256;
        private const uint CKA_SUBJECT = 257;
        private const uint CKA_ID = 258;
        private const uint CKK_GENERIC_SECRET = 16;
        /// <summary>
        /// Notification code that HandleNotification maps to flag 1; every other event code is
        /// reported as flag 0.
        /// </summary>
        private const uint CKN_SURRENDER = 0;
        /// <summary>
        /// Handle value 0 is treated throughout as "no object": contexts use it to mark an absent
        /// private or public key, and code skips token calls for it.
        /// </summary>
        private const uint CK_INVALID_HANDLE = 0;

        /// <summary>
        /// Module loaded by Open from FDLLName; Close unloads it and sets this to null, so session
        /// and attribute calls depend on the storage being open.
        /// </summary>
        protected internal SBPKCS11Base.TElPKCS11Module FModule;

        /// <summary>
        /// Counter raised by OpenSession and lowered by each CloseSession; Close and the
        /// single-argument Add read it, while the session index checks use FSessionList.Count.
        /// </summary>
        protected internal int FSessionCount;

        /// <summary>
        /// Sessions opened through this storage. Their order sets the session index taken by the
        /// public methods and the order in which the flat object index walks through objects.
        /// </summary>
        protected internal SBLists.ArrayList FSessionList;

        /// <summary>
        /// Certificate contexts; a certificate's index is its position here. Entries are appended
        /// in the order certificate objects are found, and each may hold a still unparsed
        /// certificate (Cert null).
        /// </summary>
        protected internal SBLists.ArrayList FCtxList;

        /// <summary>
        /// Key contexts built by AddKeyContext; a key's index for GetKeys, GetKeyID, SetKeyID and
        /// RemoveKey is its position here.
        /// </summary>
        protected internal SBLists.ArrayList FKeyCtxList;

        /// <summary>
        /// Sixteen random bytes filled in by the constructor and returned unchanged by UniqueID.
        /// </summary>
        protected internal byte[] FUniqueID;

        protected internal bool FOpened;

        protected internal string FDLLName;

        protected internal SBPKCS11Base.TElPKCSNotifyEvent FOnNotification;

        protected internal SBPKCS11Base.TElPKCSSlotEventEvent FOnSlotEvent;

        /// <summary>
        /// The four platform fields are passed to LoadModule by Open. The constructor sets
        /// alignment 1, the process pointer size, a 4-byte long and no ANSI C padding; changes take
        /// effect only at the next Open.
        /// </summary>
        protected internal int FPlatformPointerSize;

        protected internal int FPlatformLongIntSize;

        protected internal int FPlatformAlignment;

        protected internal bool FPlatformAnsiCPaddingMode;

        /// <summary>
        /// Consumer object registered with each session's slot in OpenSession and removed in
        /// CloseSession; its FOwner points back to this storage.
        /// </summary>
        protected internal TElPKCS11ConsumerCertStorage FPKCS11Consumer;

        /// <summary>
        /// Provider chosen by the caller; when null, GetSuitableCryptoProvider falls back to the
        /// global PKCS#11 provider.
        /// </summary>
        protected internal SBCryptoProv.TElCustomCryptoProvider FCryptoProvider;

        protected internal SBPKCS11Base.TSBPKCS11ThreadingMode FThreadingMode;

        protected internal SBPKCS11Base.TSBPKCS11SlotEventMonitoringMode FSlotEventMonitoringMode;

        protected internal int FSlotEventMonitoringDelay;

        /// <summary>
        /// Slot monitoring thread, created with FreeOnTerminate set; null whenever monitoring is
        /// off or the storage is closed.
        /// </summary>
        protected internal SBThreading.TElThread FMonitoringThread;

        protected internal bool FSynchronizeGUI;

        /// <summary>
        /// Bit set of switches read at the moment of use. The code reads bits 1, 2, 4, 8, 16, 32,
        /// 64, 256, 512, 1024, 2048, 4096, 8192 and 16384, so changing it affects the next call
        /// that checks a bit.
        /// </summary>
        protected internal int FPKCS11Options;

        protected internal SBPKCS11Base.TSBPKCS11TokenAccessMode FTokenAccessMode;

        protected internal TSBPKCS11CertStorageImportOrder FImportOrder;

        protected internal SBPKCS11Base.TElPKCS11NSSParams FNSSParams;

        #region .NET-Specific 

        /// <summary>
        /// Normal GC handle to this object, kept from AllocateHandle in the constructor until
        /// DeallocateHandle in Destroy; while allocated it keeps the storage reachable.
        /// </summary>
        protected internal System.Runtime.InteropServices.GCHandle gchSelf;

        protected internal void AllocateHandle()
        {
            gchSelf = System.Runtime.InteropServices.GCHandle.Alloc(this);
        }

        protected internal void DeallocateHandle()
        {
            // GCHandle.Free needs a handle that is still allocated, so this pairs with the single
            // AllocateHandle call made in the constructor.
            gchSelf.Free();
        }

        #endregion

        /// <summary>
        /// Frees and removes the certificate and key contexts that belong to Session, or all
        /// contexts when Session is null. The index moves on only when nothing is removed, because
        /// RemoveAt shifts later entries down; for example, with contexts A(s1), B(s1), C(s2) and
        /// Session s1, index 0 is removed twice and C stays.
        /// </summary>
        protected internal void ClearCerts(SBPKCS11Base.TElPKCS11SessionInfo Session)
        {
            FSharedResource.WaitToWrite();
            try
            {
                int i = 0;
                while (i < FCtxList.Count)
                {
                    if ((Session == null) || ((FCtxList[i] as TElPKCS11StgCtx).Session == Session))
                    {
                        (FCtxList[i] as TElPKCS11StgCtx).Free();
                        FCtxList.RemoveAt(i);
                    }
                    else
                        i++;
                }
                i = 0;
                while (i < FKeyCtxList.Count)
                {
                    if ((Session == null) || ((FKeyCtxList[i] as TElPKCS11StgCtx).Session == Session))
                    {
                        (FKeyCtxList[i] as TElPKCS11StgCtx).Free();
                        FKeyCtxList.RemoveAt(i);
                    }
                    else
                        i++;
                }
                // Any change to the certificate set invalidates the inherited chain cache, so the
                // base storage rebuilds chains on next use.
                FRebuildChains = true;
            }
            finally
            {
                FSharedResource.Done();
            }
        }

        /// <summary>
        /// Registers a token certificate object without parsing it: Cert stays null so
        /// GetCertificates parses it on first access. The CKA_ID is read from the token now and
        /// kept in FID. This method takes no lock and returns the new position in FCtxList.
        /// </summary>
        protected internal int AddCertContext(SBPKCS11Base.TElPKCS11SessionInfo SessionInfo, SBPKCS11Base.TElPKCS11X509CertificateObject Obj)
        {
            TElPKCS11StgCtx ctx = new TElPKCS11StgCtx();
            ctx.SlotInfo = SessionInfo.Slot;
            ctx.Session = SessionInfo;
            ctx.Handle = Obj.Handle;
            ctx.FObjectLabel = Obj.ObjectLabel;
            byte[] ID = this.GetObjectID(SessionInfo.Handle, Obj.Handle);
            ctx.FID = ID;
            ctx.Cert = null;
            ctx.SetCertStorageName();
            int retval = FCtxList.Add(ctx);
            return retval;
        }

        /// <summary>
        /// Removes only the first context that matches both the session and the object handle; the
        /// object on the token is left alone.
        /// </summary>
        protected internal void RemoveCertContext(SBPKCS11Base.TElPKCS11SessionInfo SessionInfo, uint Handle)
        {
            FSharedResource.WaitToWrite();
            try
            {
                for (int i = 0; i <= FCtxList.Count - 1; i++)
                {
                    if (((FCtxList[i] as TElPKCS11StgCtx).Session == SessionInfo) && ((FCtxList[i] as TElPKCS11StgCtx).Handle == Handle))
                    {
                        (FCtxList[i] as TElPKCS11StgCtx).Free();
                        FCtxList.RemoveAt(i);
                        break;
                    }
                }
            }
            finally
            {
                FSharedResource.Done();
            }
        }

        /// <summary>
        /// Wraps a token key object as key material without reading the key value. Secret keys get
        /// a provider key that carries the session and key handles; public and private keys get key
        /// material from the public key factory for the object's KeyType, with the key handle set.
        /// Other object types produce no material and return -1. Exceptions go to
        /// DefaultExceptionHandler, and when it does not rethrow the result is also -1.
        /// </summary>
        protected internal int AddKeyContext(SBPKCS11Base.TElPKCS11SessionInfo SessionInfo, SBPKCS11Base.TElPKCS11Object Obj)
        {
            int result = -1;
            try
            {
                SBCustomCrypto.TElKeyMaterial KeyMaterial = null;
                if (Obj is SBPKCS11Base.TElPKCS11SecretKeyObject)
                {
                    // Creates an empty provider key; only the session and key handles are then
                    // attached, so operations on it refer to the object on the token.
                    SBCryptoProv.TElCustomCryptoKey Key = SessionInfo.CryptoProvider.CreateKey(28706, 0, null);
                    try
                    {
                        Key.SetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_PKCS11_SESSION_HANDLE, SBCryptoProvUtils.__Global.GetBufferFromInt64((Int64)SessionInfo.Handle));
                        Key.SetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_PKCS11_KEY_HANDLE, SBCryptoProvUtils.__Global.GetBufferFromInt64((Int64)Obj.Handle));
                        KeyMaterial = new SBSymmetricCrypto.TElSymmetricKeyMaterial(Key, SessionInfo.CryptoProvider);
                    }
                    catch (System.Exception)
                    {
                        // On failure the provider key would otherwise be left allocated; it is
                        // released only if the session's provider still exists, and the exception
                        // is then rethrown.
                        if (SBUtils.__Global.IsAlive(SessionInfo.CryptoProvider))
                            SessionInfo.CryptoProvider.ReleaseKey(ref Key);
                        throw;
                    }
                }
                else if ((Obj is SBPKCS11Base.TElPKCS11PublicKeyObject) || (Obj is SBPKCS11Base.TElPKCS11PrivateKeyObject))
                {
                    int KeyType = (Obj as SBPKCS11Base.TElPKCS11KeyObject).KeyType;
                    // Objects whose KeyType is 32767 get no key material, and so no context.
                    if (KeyType != 32767)
                    {
                        SBPublicKeyCrypto.TElPublicKeyCryptoFactory Factory = new SBPublicKeyCrypto.TElPublicKeyCryptoFactory(SessionInfo.CryptoProvider);
                        try
                        {
                            KeyMaterial = Factory.CreateKeyInstance(KeyType);
                        }
                        finally
                        {
                            // FreeAndNil takes its argument as ref object, so the typed variable
                            // is copied into an object variable, freed there and copied back as
                            // null. The same pattern appears throughout this class.
                            object __temp_object1 = Factory;
                            SBUtils.__Global.FreeAndNil(ref __temp_object1);
                            Factory = (SBPublicKeyCrypto.TElPublicKeyCryptoFactory)__temp_object1;
                        }
                        try
                        {
                            // Only the object handle is stored. For a public key object the same
                            // handle is also stored as the public key handle, so lookups through
                            // either property reach the token object.
                            KeyMaterial.CryptoKey.SetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_PKCS11_KEY_HANDLE, SBCryptoProvUtils.__Global.GetBufferFromInt64((Int64)Obj.Handle));
                            if (Obj is SBPKCS11Base.TElPKCS11PublicKeyObject)
                                KeyMaterial.CryptoKey.SetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_PKCS11_PUBKEY_HANDLE, SBCryptoProvUtils.__Global.GetBufferFromInt64((Int64)Obj.Handle));
                        }
                        catch (System.Exception)
                        {
                            // Frees the half-built key material before rethrowing, so a failed
                            // handle assignment does not leave it allocated.
                            object __temp_object2 = KeyMaterial;
                            SBUtils.__Global.FreeAndNil(ref __temp_object2);
                            KeyMaterial = (SBCustomCrypto.TElKeyMaterial)__temp_object2;
                            throw;
                        }
                    }
                }
                // No material means an unsupported object or skipped key type; no context is added
                // and -1 is returned.
                if (KeyMaterial == null)
                    return result;
                TElPKCS11StgCtx Ctx = new TElPKCS11StgCtx();
                Ctx.FCtxType = TSBPKCS11StgCtxType.sctKey;
                Ctx.SlotInfo = SessionInfo.Slot;
                Ctx.Session = SessionInfo;
                Ctx.Handle = Obj.Handle;
                Ctx.FObjectLabel = Obj.ObjectLabel;
                Ctx.FID = this.GetObjectID(SessionInfo.Handle, Obj.Handle);
                Ctx.Cert = null;
                Ctx.Key = KeyMaterial;
                // The index returned is the new entry's position in FKeyCtxList, which GetKeys and
                // RemoveKey accept.
                result = FKeyCtxList.Add(Ctx);
            }
            catch (System.Exception E)
            {
                // DefaultExceptionHandler decides whether the error propagates; when it returns
                // false, the method falls through and returns -1.
                if (SBBaseClasses.__Global.DefaultExceptionHandler(E, this.InternalObjectID))
                    throw;
            }
            return result;
        }

        /// <summary>
        /// Callback entry for module notifications: finds the session with the given handle, maps
        /// CKN_SURRENDER to flag 1 and any other event to 0, and raises OnNotification. It returns
        /// 1 only if a handler set AbortOperation. An unknown session handle returns 0 without
        /// raising the event.
        /// </summary>
        protected internal uint HandleNotification(uint hSession, uint aEvent)
        {
            uint result = 0;
            SBPKCS11Base.TElPKCS11SessionInfo Info = null;
            for (int i = 0; i <= FSessionList.Count - 1; i++)
            {
                if (hSession == (FSessionList[i] as SBPKCS11Base.TElPKCS11SessionInfo).Handle)
                {
                    Info = FSessionList[i] as SBPKCS11Base.TElPKCS11SessionInfo;
                    break;
                }
            }
            if (Info != null)
            {
                uint NotificationFlag;
                switch (aEvent)
                {
                    case CKN_SURRENDER:
                        NotificationFlag = 1;
                        break;
                    default:
                        NotificationFlag = 0;
                        break;
                }
                bool AbortOperation = false;
                DoNotification(Info, NotificationFlag, ref AbortOperation);
                if (AbortOperation)
                    result = 1;
            }
            return result;
        }

        /// <summary>
        /// Virtual so a subclass can react to notifications without subscribing; the base version
        /// just forwards to the OnNotification subscribers.
        /// </summary>
        protected internal virtual void DoNotification(SBPKCS11Base.TElPKCS11SessionInfo SessionInfo, uint NotificationFlag, ref bool AbortOperation)
        {
            if (FOnNotification != null)
                FOnNotification(this, SessionInfo, NotificationFlag, ref AbortOperation);
        }

        /// <summary>
        /// Writes both halves of an asymmetric key to the token. It exports the full (secret) key
        /// material, imports it into a new key on the session's provider with PKCS#11 parameters,
        /// reads back the handles of the created objects and registers each as a key context. It
        /// returns the index of the last context added (the public key's if one was created, else
        /// the private key's) or -1 if neither handle came back.
        /// </summary>
        protected internal int AddAsymmetricKeyPair(int SessionIndex, SBCustomCrypto.TElKeyMaterial KeyMaterial, byte[] KeyLabel, byte[] KeyID, bool Exportable, bool PrivateKeyFirst)
        {
            int Result = -1;
            byte[] P = null;
            byte[] G = null;
            byte[] ExportedSecret = null;
            byte[] PropBuf = null;
            SBCryptoProv.TElCPParameters Params = new SBCryptoProv.TElCPParameters();
            try
            {
                // Objects are always persistent and private. Sensitive is the negation of
                // Exportable, so Exportable=false marks the private key as not extractable from
                // the token.
                Params.Add(SBCryptoProv.__Global.SB_KEYPROP_PKCS11_PERSISTENT, SBCryptoProvUtils.__Global.GetBufferFromBool(true), 0);
                if ((KeyLabel != null) && (KeyLabel.Length > 0))
                    Params.Add(SBCryptoProv.__Global.SB_KEYPROP_PKCS11_LABEL, KeyLabel, 0);
                if ((KeyID != null) && (KeyID.Length > 0))
                    Params.Add(SBCryptoProv.__Global.SB_KEYPROP_PKCS11_ID, KeyID, 0);
                Params.Add(SBCryptoProv.__Global.SB_KEYPROP_PKCS11_SENSITIVE, SBCryptoProvUtils.__Global.GetBufferFromBool(!Exportable), 0);
                Params.Add(SBCryptoProv.__Global.SB_KEYPROP_PKCS11_PRIVATE, SBCryptoProvUtils.__Global.GetBufferFromBool(true), 0);
                // Options bit 2 asks the provider to also create a public key object; without it
                // only the private key handle normally comes back.
                Params.Add(SBCryptoProv.__Global.SB_KEYPROP_PKCS11_CREATE_PUBLIC, SBCryptoProvUtils.__Global.GetBufferFromBool((this.PKCS11Options & 2) == 2), 0);
                // The provider flag means "public first", so it is the negation of
                // PrivateKeyFirst: Add passes true only for csioKeyFirst, and AddKey passes true
                // unless ImportOrder is csioPublicKeyFirst.
                Params.Add(SBCryptoProv.__Global.SB_KEYPROP_PKCS11_PUBLIC_KEY_FIRST, SBCryptoProvUtils.__Global.GetBufferFromBool(!PrivateKeyFirst), 0);

                /*processing algorithm-specific key params */
                if (KeyMaterial is SBPublicKeyCrypto.TElDHKeyMaterial)
                {
                    // Domain parameters are passed as cloned buffers held in P and G, which the
                    // finally block releases; EC keys pass only the curve OID, stored in P.
                    P = SBBufferUtils.__Global.CloneArray((KeyMaterial as SBPublicKeyCrypto.TElDHKeyMaterial).P);
                    G = SBBufferUtils.__Global.CloneArray((KeyMaterial as SBPublicKeyCrypto.TElDHKeyMaterial).G);
                    Params.Add(SBCryptoProv.__Global.SB_KEYPROP_DH_P, P, 0);
                    Params.Add(SBCryptoProv.__Global.SB_KEYPROP_DH_G, G, 0);
                }
                else if (KeyMaterial is SBPublicKeyCrypto.TElECKeyMaterial)
                {
                    P = SBBufferUtils.__Global.CloneArray((KeyMaterial as SBPublicKeyCrypto.TElECKeyMaterial).CurveOID);
                    Params.Add(SBCryptoProv.__Global.SB_KEYPROP_EC_CURVE, P, 0);
                }

                /* add keypair to token */
                SBPKCS11Base.TElPKCS11SessionInfo SessionInfo = FSessionList[SessionIndex] as SBPKCS11Base.TElPKCS11SessionInfo;
                int ExportedSecretLength = 0;
                (KeyMaterial as SBPublicKeyCrypto.TElPublicKeyMaterial).SaveSecret(ref ExportedSecret, 0, ref ExportedSecretLength);
                SBUtils.__Global.SetLength(ref ExportedSecret, ExportedSecretLength);
                (KeyMaterial as SBPublicKeyCrypto.TElPublicKeyMaterial).SaveSecret(ref ExportedSecret, 0, ref ExportedSecretLength);
                SBUtils.__Global.SetLength(ref ExportedSecret, ExportedSecretLength);
                // A fresh key of the same algorithm on the session's provider; importing into it
                // with the parameters above is what creates the objects on the token.
                SBCryptoProv.TElCustomCryptoKey PubKey = SessionInfo.CryptoProvider.CreateKey(KeyMaterial.CryptoKey.Algorithm, 0, null);
                try
                {
                    PubKey.ImportSecret(ExportedSecret, 0, ExportedSecretLength, Params);
                    // The provider reports created objects through key properties. A missing or
                    // zero handle equals CK_INVALID_HANDLE, and that half is simply not
                    // registered.
                    PropBuf = PubKey.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_PKCS11_KEY_HANDLE, SBUtils.__Global.EmptyArray());
                    uint hPrivKey = (uint)SBCryptoProvUtils.__Global.GetInt64PropFromBuffer(PropBuf, 0);
                    if (hPrivKey != CK_INVALID_HANDLE)
                        Result = this.AddKeyContext(SessionInfo, SessionInfo.GetObjectByHandle(hPrivKey));

                    PropBuf = PubKey.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_PKCS11_PUBKEY_HANDLE, SBUtils.__Global.EmptyArray());
                    uint hPubKey = (uint)SBCryptoProvUtils.__Global.GetInt64PropFromBuffer(PropBuf, 0);
                    if (hPubKey != CK_INVALID_HANDLE)
                        Result = this.AddKeyContext(SessionInfo, SessionInfo.GetObjectByHandle(hPubKey));
                }
                finally
                {
                    // Only the temporary provider key is released; the token objects it created
                    // stay reachable through the handles held by the new key contexts.
                    if (SBUtils.__Global.IsAlive(SessionInfo.CryptoProvider))
                        SessionInfo.CryptoProvider.ReleaseKey(ref PubKey);
                }
            }
            finally
            {
                object __temp_object3 = Params;
                SBUtils.__Global.FreeAndNil(ref __temp_object3);
                Params = (SBCryptoProv.TElCPParameters)__temp_object3;
                // Clears the exported key bytes and the parameter copies whether or not the import
                // succeeded.
                SBUtils.__Global.ReleaseArrays(ref PropBuf, ref ExportedSecret, ref P, ref G);
            }
            return Result;
        }

        /// <summary>
        /// Writes only the public half of an asymmetric key. The public part is exported and
        /// imported into a new provider key with the persistence, label, ID and domain parameters,
        /// then any handles reported back are registered as key contexts. As in
        /// AddAsymmetricKeyPair, the result is the index of the last context added or -1.
        /// </summary>
        protected internal int AddAsymmetricPublicKey(int SessionIndex, SBCustomCrypto.TElKeyMaterial KeyMaterial, byte[] KeyLabel, byte[] KeyID, bool Exportable)
        {
            int Result = -1;
            byte[] P = null;
            byte[] G = null;
            byte[] Q = null;
            byte[] ExportedPublicKey = null;
            byte[] PropBuf = null;
            SBCryptoProv.TElCPParameters Params = new SBCryptoProv.TElCPParameters();
            try
            {
                Params.Add(SBCryptoProv.__Global.SB_KEYPROP_PKCS11_PERSISTENT, SBCryptoProvUtils.__Global.GetBufferFromBool(true), 0);
                if ((KeyLabel != null) && (KeyLabel.Length > 0))
                    Params.Add(SBCryptoProv.__Global.SB_KEYPROP_PKCS11_LABEL, KeyLabel, 0);
                if ((KeyID != null) && (KeyID.Length > 0))
                    Params.Add(SBCryptoProv.__Global.SB_KEYPROP_PKCS11_ID, KeyID, 0);

                /*processing algorithm-specific key params */
                if (KeyMaterial is SBPublicKeyCrypto.TElDHKeyMaterial)
                {
                    P = SBBufferUtils.__Global.CloneArray((KeyMaterial as SBPublicKeyCrypto.TElDHKeyMaterial).P);
                    G = SBBufferUtils.__Global.CloneArray((KeyMaterial as SBPublicKeyCrypto.TElDHKeyMaterial).G);
                    Params.Add(SBCryptoProv.__Global.SB_KEYPROP_DH_P, P, 0);
                    Params.Add(SBCryptoProv.__Global.SB_KEYPROP_DH_G, G, 0);
                }
                else if (KeyMaterial is SBPublicKeyCrypto.TElDSAKeyMaterial)
                {
                    P = SBBufferUtils.__Global.CloneArray((KeyMaterial as SBPublicKeyCrypto.TElDSAKeyMaterial).P);
                    Q = SBBufferUtils.__Global.CloneArray((KeyMaterial as SBPublicKeyCrypto.TElDSAKeyMaterial).Q);
                    G = SBBufferUtils.__Global.CloneArray((KeyMaterial as SBPublicKeyCrypto.TElDSAKeyMaterial).G);
                    Params.Add(SBCryptoProv.__Global.SB_KEYPROP_DSA_P, P, 0);
                    Params.Add(SBCryptoProv.__Global.SB_KEYPROP_DSA_Q, Q, 0);
                    Params.Add(SBCryptoProv.__Global.SB_KEYPROP_DSA_G, G, 0);
                }
                else if (KeyMaterial is SBPublicKeyCrypto.TElECKeyMaterial)
                {
                    P = SBBufferUtils.__Global.CloneArray((KeyMaterial as SBPublicKeyCrypto.TElECKeyMaterial).CurveOID);
                    Params.Add(SBCryptoProv.__Global.SB_KEYPROP_EC_CURVE, P, 0);
                }

                /* add public key to token */
                SBPKCS11Base.TElPKCS11SessionInfo SessionInfo = FSessionList[SessionIndex] as SBPKCS11Base.TElPKCS11SessionInfo;
                int ExportedPublicKeyLength = 0;
                (KeyMaterial as SBPublicKeyCrypto.TElPublicKeyMaterial).SavePublic(ref ExportedPublicKey, 0, ref ExportedPublicKeyLength);
                SBUtils.__Global.SetLength(ref ExportedPublicKey, ExportedPublicKeyLength);
                (KeyMaterial as SBPublicKeyCrypto.TElPublicKeyMaterial).SavePublic(ref ExportedPublicKey, 0, ref ExportedPublicKeyLength);
                SBUtils.__Global.SetLength(ref ExportedPublicKey, ExportedPublicKeyLength);
                SBCryptoProv.TElCustomCryptoKey PubKey = SessionInfo.CryptoProvider.CreateKey(KeyMaterial.CryptoKey.Algorithm, 0, null);
                try
                {
                    // ImportPublic creates the token object; the key handle property is checked as
                    // well as the public key handle, and whichever handles are non-zero become key
                    // contexts.
                    PubKey.ImportPublic(ExportedPublicKey, 0, ExportedPublicKeyLength, Params);
                    PropBuf = PubKey.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_PKCS11_KEY_HANDLE, SBUtils.__Global.EmptyArray());
                    uint hPrivKey = (uint)SBCryptoProvUtils.__Global.GetInt64PropFromBuffer(PropBuf, 0);
                    if (hPrivKey != CK_INVALID_HANDLE)
                        Result = this.AddKeyContext(SessionInfo, SessionInfo.GetObjectByHandle(hPrivKey));
                    PropBuf = PubKey.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_PKCS11_PUBKEY_HANDLE, SBUtils.__Global.EmptyArray());
                    uint hPubKey = (uint)SBCryptoProvUtils.__Global.GetInt64PropFromBuffer(PropBuf, 0);
                    if (hPubKey != CK_INVALID_HANDLE)
                        Result = this.AddKeyContext(SessionInfo, SessionInfo.GetObjectByHandle(hPubKey));
                }
                finally
                {
                    if (SBUtils.__Global.IsAlive(SessionInfo.CryptoProvider))
                        SessionInfo.CryptoProvider.ReleaseKey(ref PubKey);
                }
            }
            finally
            {
                object __temp_object4 = Params;
                SBUtils.__Global.FreeAndNil(ref __temp_object4);
                Params = (SBCryptoProv.TElCPParameters)__temp_object4;
                if (Q != null)
                    SBUtils.__Global.ReleaseArrays(ref ExportedPublicKey, ref PropBuf, ref P, ref Q);
                else
                    SBUtils.__Global.ReleaseArrays(ref ExportedPublicKey, ref PropBuf, ref P, ref G);
            }
            return Result;
        }

        /// <summary>
        /// Parses a certificate context and binds its token keys, under the write lock. It creates
        /// the certificate object on first use with the session's provider, loads the token
        /// object's value, copies label, handle and ID onto it, and resets any private key setting.
        /// It then looks for a private key and then a public key matching the subject, ID or label,
        /// and stores their handles on both the context and the certificate's key material. It
        /// throws if the handle no longer refers to an X.509 certificate object.
        /// </summary>
        protected internal SBX509.TElX509Certificate UpdateCertificate(TElPKCS11StgCtx Ctx)
        {
            // Every Dumper block only writes trace text when a dumper exists and its level is not
            // ddlNone; none of them change state.
            if ((SBDumper.__Global.Dumper() != null) && (SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone))
                SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "PKI", "SBPKCS11CertStorage", "TElPKCS11CertStorage", "UpdateCertificate", "Starting UpdateCertificate()");
            FSharedResource.WaitToWrite();
            try
            {
                if (Ctx.Cert == null)
                {
                    // Created once per context and reused on later calls, so repeated updates
                    // refresh the same certificate object that callers may already hold.
                    Ctx.Cert = new SBX509.TElX509Certificate(null);
                    Ctx.Cert.CryptoProvider = Ctx.Session.CryptoProvider;
                }
                if ((SBDumper.__Global.Dumper() != null) && (SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone))
                    SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "PKI", "SBPKCS11CertStorage", "TElPKCS11CertStorage", "UpdateCertificate", "Retrieving certificate PKCS#11 object");

                SBPKCS11Base.TElPKCS11Object Obj = Ctx.Session.GetObjectByHandle(Ctx.Handle);

                if (!(Obj is SBPKCS11Base.TElPKCS11X509CertificateObject))
                    throw new SBCustomCertStorage.EElCertStorageError("Unsupported certificate type");

                if ((SBDumper.__Global.Dumper() != null) && (SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone))
                    SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "PKI", "SBPKCS11CertStorage", "TElPKCS11CertStorage", "UpdateCertificate", "Loading certificate binary into TElX509Certificate object");

                byte[] Buf = (Obj as SBPKCS11Base.TElPKCS11X509CertificateObject).Value;
                // An empty or missing value skips loading; on a first call that leaves the
                // certificate empty.
                if ((Buf != null) && (Buf.Length > 0))
                    Ctx.Cert.LoadFromBuffer(Buf);
                if ((SBDumper.__Global.Dumper() != null) && (SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone))
                {
                    if (Ctx.Cert.KeyMaterial != null)
                        SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "PKI", "SBPKCS11CertStorage", "TElPKCS11CertStorage", "UpdateCertificate", "Cert.KeyMaterial class is " + SBUtils.__Global.GetObjectClassName(Ctx.Cert.KeyMaterial));
                    else
                        SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "PKI", "SBPKCS11CertStorage", "TElPKCS11CertStorage", "UpdateCertificate", "Cert.KeyMaterial is NULL");
                    SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "PKI", "SBPKCS11CertStorage", "TElPKCS11CertStorage", "UpdateCertificate", "Setting auxiliary properties (BelongsTo and StorageName)");
                }
                // The same BelongsTo value is set here and in Add, together with the storage name
                // and the PKCS#11 label, handle and ID, so a certificate taken from this storage
                // can be traced back to its token object.
                Ctx.Cert.BelongsTo = 2;
                
                Ctx.SetCertStorageName();
                Ctx.Cert.PKCS11Label = Ctx.FObjectLabel;
                Ctx.Cert.PKCS11Handle = Ctx.Handle;
                Ctx.Cert.PKCS11ObjectID = Ctx.FID;
                // Key binding is attempted only when the loaded certificate has key material;
                // without it there is nothing to attach handles to.
                if (Ctx.Cert.KeyMaterial != null)
                {
                    if ((SBDumper.__Global.Dumper() != null) && (SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone))
                    {
                        if (Ctx.Cert.KeyMaterial != null)
                            SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "PKI", "SBPKCS11CertStorage", "TElPKCS11CertStorage", "UpdateCertificate", "Cert.KeyMaterial class is " + SBUtils.__Global.GetObjectClassName(Ctx.Cert.KeyMaterial));
                        else
                            SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "PKI", "SBPKCS11CertStorage", "TElPKCS11CertStorage", "UpdateCertificate", "Cert.KeyMaterial is NULL");
                        SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "PKI", "SBPKCS11CertStorage", "TElPKCS11CertStorage", "UpdateCertificate", "Clearing current private key setting");
                    }
                    // Loading an empty key buffer clears any private key state left from an
                    // earlier load, so the handles set below are the only key source.
                    Ctx.Cert.LoadKeyFromBuffer(SBUtils.__Global.EmptyArray());
                    if ((SBDumper.__Global.Dumper() != null) && (SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone))
                    {
                        if (Ctx.Cert.KeyMaterial != null)
                            SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "PKI", "SBPKCS11CertStorage", "TElPKCS11CertStorage", "UpdateCertificate", "Cert.KeyMaterial class is " + SBUtils.__Global.GetObjectClassName(Ctx.Cert.KeyMaterial));
                        else
                            SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "PKI", "SBPKCS11CertStorage", "TElPKCS11CertStorage", "UpdateCertificate", "Cert.KeyMaterial is NULL");
                    }

                    byte[] Subject;
                    byte[] KeyTypeBuf;
                    bool PrivKeySet = false;

                    SBPKCS11Base.TElPKCS11Object KeyObj;
                    if ((SBDumper.__Global.Dumper() != null) && (SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone))
                        SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "PKI", "SBPKCS11CertStorage", "TElPKCS11CertStorage", "UpdateCertificate", "Retrieving object ID");
                    // The ID is read from the token again rather than taken from Ctx.FID, so an ID
                    // changed since the context was built is used for the lookup.
                    byte[] ID = GetObjectID(Ctx.Session.Handle, Ctx.Handle);
                    if ((SBDumper.__Global.Dumper() != null) && (SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone))
                        SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "PKI", "SBPKCS11CertStorage", "TElPKCS11CertStorage", "UpdateCertificate", "Retrieving certificate subject");
                    Subject = SBPKCS11Base.TElPKCS11Utils.GetBufferTypeAttribute(FModule, Ctx.Session.Handle, Ctx.Handle, CKA_SUBJECT, SBUtils.__Global.EmptyArray());
                    if ((SBDumper.__Global.Dumper() != null) && (SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone))
                        SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "PKI", "SBPKCS11CertStorage", "TElPKCS11CertStorage", "UpdateCertificate", "Done, ID is " + SBStrUtils.__Global.IntToStr((ID != null) ? (ID.Length) : (0)) + " bytes length, subject is " + SBStrUtils.__Global.IntToStr((Subject != null) ? (Subject.Length) : (0)) + " bytes length");

                    // With no ID, no subject and no label there is nothing to match on, so both
                    // key handles stay as they were.
                    if (((ID != null) && (ID.Length > 0)) || ((Subject != null) && (Subject.Length > 0)) || ((Ctx.FObjectLabel != null) && (Ctx.FObjectLabel.Length > 0)))
                    {
                        if ((SBDumper.__Global.Dumper() != null) && (SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone))
                            SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "PKI", "SBPKCS11CertStorage", "TElPKCS11CertStorage", "UpdateCertificate", "Looking up for the private key matching certificate's subject or ID");

                        // Options bit 32 is passed through as the lookup's boolean switch; the
                        // label is passed in as well, and the session decides how the three are
                        // matched.
                        KeyObj = Ctx.Session.GetObjectBySubjectLabelOrID(SBPKCS11Base.TSBPKCS11ObjectType.otPrivateKey, Subject, ID, (this.PKCS11Options & 32) == 32, Ctx.FObjectLabel);
                        if (KeyObj != null)
                        {
                            if ((SBDumper.__Global.Dumper() != null) && (SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone))
                            {
                                SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "PKI", "SBPKCS11CertStorage", "TElPKCS11CertStorage", "UpdateCertificate", "Key object found, setting key handle...");
                                if (Ctx.Cert.KeyMaterial != null)
                                    SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "PKI", "SBPKCS11CertStorage", "TElPKCS11CertStorage", "UpdateCertificate", "Cert.KeyMaterial class is " + SBUtils.__Global.GetObjectClassName(Ctx.Cert.KeyMaterial));
                                else
                                    SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "PKI", "SBPKCS11CertStorage", "TElPKCS11CertStorage", "UpdateCertificate", "Cert.KeyMaterial is NULL");
                                if (Ctx.Cert.KeyMaterial != null)
                                {
                                    if (Ctx.Cert.KeyMaterial != null)
                                        SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "PKI", "SBPKCS11CertStorage", "TElPKCS11CertStorage", "UpdateCertificate", "Cert.KeyMaterial class is " + SBUtils.__Global.GetObjectClassName(Ctx.Cert.KeyMaterial));
                                    else
                                        SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "PKI", "SBPKCS11CertStorage", "TElPKCS11CertStorage", "UpdateCertificate", "Cert.KeyMaterial is NULL");
                                }
                            }
                            // The private key handle and session handle go onto the certificate's
                            // key material, so operations with this certificate use the key on the
                            // token.
                            Ctx.Cert.KeyMaterial.KeyHandle = KeyObj.Handle;
                            if ((SBDumper.__Global.Dumper() != null) && (SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone))
                                SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "PKI", "SBPKCS11CertStorage", "TElPKCS11CertStorage", "UpdateCertificate", "...and session handle");
                            Ctx.Cert.KeyMaterial.SessionHandle = Ctx.Session.Handle;
                            if ((SBDumper.__Global.Dumper() != null) && (SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone))
                                SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "PKI", "SBPKCS11CertStorage", "TElPKCS11CertStorage", "UpdateCertificate", "Done");

                            PrivKeySet = true;
                            // Recorded on the context too; Remove uses it to delete the private
                            // key along with the certificate, and GetObjects uses it to return the
                            // key object.
                            Ctx.PrivKeyHandle = KeyObj.Handle;
                            try
                            {
                                if ((SBDumper.__Global.Dumper() != null) && (SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone))
                                    SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "PKI", "SBPKCS11CertStorage", "TElPKCS11CertStorage", "UpdateCertificate", "Retrieving key type attribute");
                                // CKA_KEY_TYPE is kept only when it comes back as exactly 4 bytes,
                                // converted with BitConverter in machine byte order; a buffer of
                                // any other length leaves Ctx.KeyType unchanged.
                                KeyTypeBuf = SBPKCS11Base.TElPKCS11Utils.GetBufferTypeAttribute(this.Module, Ctx.Session.Handle, Ctx.PrivKeyHandle, CKA_KEY_TYPE, SBUtils.__Global.EmptyArray());
                                if ((SBDumper.__Global.Dumper() != null) && (SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone))
                                    SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "PKI", "SBPKCS11CertStorage", "TElPKCS11CertStorage", "UpdateCertificate", "Done, type identifier length is " + SBStrUtils.__Global.IntToStr((KeyTypeBuf != null) ? (KeyTypeBuf.Length) : (0)));
                                if ((KeyTypeBuf != null) && (KeyTypeBuf.Length == 4))
                                    Ctx.KeyType = (uint)System.BitConverter.ToInt32(KeyTypeBuf, 0);
                            }
                            catch (SBCustomCertStorage.EElCertStorageError E)
                            {
                                if ((SBDumper.__Global.Dumper() != null) && (SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone))
                                    SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "PKI", "SBPKCS11CertStorage", "TElPKCS11CertStorage", "UpdateCertificate", "Got EElCertStorageError: " + E.Message);
                                // Storage errors with codes 106 or 17 are treated as "key type
                                // unavailable" and swallowed, leaving the binding in place; any
                                // other error aborts the update.
                                if ((E.ErrorCode != 106) && (E.ErrorCode != 17))
                                    throw;
                            }
                            catch (System.Exception E)
                            {
                                if ((SBDumper.__Global.Dumper() != null) && (SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone))
                                    SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "PKI", "SBPKCS11CertStorage", "TElPKCS11CertStorage", "UpdateCertificate", "Got general exception: " + E.Message);
                                throw;
                            }
                        }
                        else
                        {
                            if ((SBDumper.__Global.Dumper() != null) && (SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone))
                                SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "PKI", "SBPKCS11CertStorage", "TElPKCS11CertStorage", "UpdateCertificate", "Key object not found");
                        }
                        if ((SBDumper.__Global.Dumper() != null) && (SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone))
                            SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "PKI", "SBPKCS11CertStorage", "TElPKCS11CertStorage", "UpdateCertificate", "Retrieving public key object");
                        KeyObj = Ctx.Session.GetObjectBySubjectLabelOrID(SBPKCS11Base.TSBPKCS11ObjectType.otPublicKey, Subject, ID, (this.PKCS11Options & 32) == 32, Ctx.FObjectLabel);
                        if (KeyObj != null)
                        {
                            if ((SBDumper.__Global.Dumper() != null) && (SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone))
                                SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "PKI", "SBPKCS11CertStorage", "TElPKCS11CertStorage", "UpdateCertificate", "Key object found. Setting public key handle.");
                            // The public key handle is always recorded. When no private key was
                            // found it also becomes the material's key handle, so verification and
                            // encryption still go to the token; otherwise it is set only as
                            // PublicKeyHandle.
                            Ctx.PubKeyHandle = KeyObj.Handle;
                            if (!PrivKeySet)
                            {
                                if ((SBDumper.__Global.Dumper() != null) && (SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone))
                                    SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "PKI", "SBPKCS11CertStorage", "TElPKCS11CertStorage", "UpdateCertificate", "Key object found, setting key handle...");
                                Ctx.Cert.KeyMaterial.KeyHandle = KeyObj.Handle;
                                if ((SBDumper.__Global.Dumper() != null) && (SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone))
                                    SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "PKI", "SBPKCS11CertStorage", "TElPKCS11CertStorage", "UpdateCertificate", "...and session handle");
                                Ctx.Cert.KeyMaterial.SessionHandle = Ctx.Session.Handle;
                                if ((SBDumper.__Global.Dumper() != null) && (SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone))
                                    SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "PKI", "SBPKCS11CertStorage", "TElPKCS11CertStorage", "UpdateCertificate", "Done");
                            }
                            else
                                Ctx.Cert.KeyMaterial.PublicKeyHandle = KeyObj.Handle;
                        }
                        else
                        {
                            if ((SBDumper.__Global.Dumper() != null) && (SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone))
                                SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "PKI", "SBPKCS11CertStorage", "TElPKCS11CertStorage", "UpdateCertificate", "Key object not found");
                        }
                    }
                } /* KeyMaterial <> NULL test */
                if ((SBDumper.__Global.Dumper() != null) && (SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone))
                    SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "PKI", "SBPKCS11CertStorage", "TElPKCS11CertStorage", "UpdateCertificate", "Exiting UpdateCertificate()");

                // The same object is stored in Ctx.Cert, so GetCertificates returns it directly on
                // later calls without parsing again.
                return Ctx.Cert;
            }
            finally
            {
                FSharedResource.Done();
            }
        }

        /// <summary>
        /// Replaces any running monitor thread, because the old one is stopped first.
        /// semNoMonitoring therefore ends monitoring. Other modes start a new thread on the current
        /// module that reports through HandleSlotEvent; semSynchronous sets its synchronous flag.
        /// </summary>
        protected internal void StartMonitoringThread(SBPKCS11Base.TSBPKCS11SlotEventMonitoringMode Mode)
        {
            if (FMonitoringThread != null)
                this.StopMonitoringThread();

            if (Mode == SBPKCS11Base.TSBPKCS11SlotEventMonitoringMode.semNoMonitoring)
                return;

            bool Synchronous = Mode == SBPKCS11Base.TSBPKCS11SlotEventMonitoringMode.semSynchronous;
            FMonitoringThread = new SBPKCS11Base.TElSlotEventMonitoringThread(FModule, FSynchronizeGUI, Synchronous, FSlotEventMonitoringDelay);
            // The thread frees itself when it finishes, so StopMonitoringThread only waits and
            // drops the reference.
            FMonitoringThread.FreeOnTerminate = true;
            (FMonitoringThread as SBPKCS11Base.TElSlotEventMonitoringThread).OnSlotEvent += this.HandleSlotEvent;
            FMonitoringThread.Resume();
        }

        /// <summary>
        /// Terminate asks the thread to stop and WaitFor blocks until it has ended, so no slot
        /// event can arrive after this returns; the reference is then cleared.
        /// </summary>
        protected internal void StopMonitoringThread()
        {
            if (FMonitoringThread != null)
            {
                FMonitoringThread.Terminate();
                FMonitoringThread.WaitFor();
                FMonitoringThread = null;
            }
        }

        /// <summary>
        /// Translates the slot ID reported by the monitor into the module's slot info and raises
        /// OnSlotEvent. If no slot matches, the event is still raised with a null slot.
        /// </summary>
        protected internal void HandleSlotEvent(object Sender, uint SlotID)
        {
            SBPKCS11Base.TElPKCS11SlotInfo Info = null;
            for (int i = 0; i <= FModule.SlotCount - 1; i++)
            {
                if (FModule.get_Slot(i).SlotID == SlotID)
                {
                    Info = FModule.get_Slot(i);
                    break;
                }
            }
            if (FOnSlotEvent != null)
                FOnSlotEvent(this, Info);
        }

        protected internal int GetSessionCount()
        {
            int result = FSessionList.Count;
            return result;
        }

        /// <summary>
        /// Returns the caller's provider if one is set, otherwise the global PKCS#11 provider. Open
        /// writes the DLL path onto the result, and OpenSession clones it once for each session.
        /// </summary>
        protected internal SBCryptoProv.TElCustomCryptoProvider GetSuitableCryptoProvider()
        {
            SBCryptoProv.TElCustomCryptoProvider result;
            if (FCryptoProvider != null)
                result = FCryptoProvider;
            else
                result = SBCryptoProvPKCS11.__Global.PKCS11CryptoProvider();
            return result;
        }

        protected internal void SetCryptoProvider(SBCryptoProv.TElCustomCryptoProvider Value)
        {
            FCryptoProvider = Value;
        }

        protected internal bool GetTrySingleThreadedMode()
        {
            // True only for ptmTrySingleThreaded; setting false selects ptmDefault, so any other
            // threading mode set through ThreadingMode is overwritten by that setter.
            bool result = FThreadingMode == SBPKCS11Base.TSBPKCS11ThreadingMode.ptmTrySingleThreaded;
            return result;
        }

        protected internal void SetTrySingleThreadedMode(bool Value)
        {
            if (Value)
                FThreadingMode = SBPKCS11Base.TSBPKCS11ThreadingMode.ptmTrySingleThreaded;
            else
                FThreadingMode = SBPKCS11Base.TSBPKCS11ThreadingMode.ptmDefault;
        }

        /// <summary>
        /// Counts certificate contexts, including ones whose certificate has not been parsed yet.
        /// </summary>
        protected internal override int GetCount()
        {   
            int result = FCtxList.Count;
            return result;
        }

        /// <summary>
        /// Sums the object counts of all sessions; this is the size of the flat object index.
        /// Sessions holding 3 and 5 objects give 8, with flat indexes 0 to 7.
        /// </summary>
        protected internal int GetObjectCount()
        {
            int result = 0;
            for (int i = 0; i <= FSessionList.Count - 1; i++)
                result += (FSessionList[i] as SBPKCS11Base.TElPKCS11SessionInfo).ObjectCount;
            return result;
        }

        protected internal int GetKeyCount()
        {
            int result = FKeyCtxList.Count;
            return result;
        }

        /// <summary>
        /// Reads CKA_ID from the token each call; an empty array is the default passed for when the
        /// attribute yields nothing.
        /// </summary>
        protected internal byte[] GetObjectID(uint hSession, uint hObject)
        {
            byte[] result = SBPKCS11Base.TElPKCS11Utils.GetBufferTypeAttribute(FModule, hSession, hObject, CKA_ID, SBUtils.__Global.EmptyArray());
            return result;
        }

        protected internal void SetObjectID(uint hSession, uint hObject, byte[] Value)
        {
            SBPKCS11Base.TElPKCS11Utils.SetObjectAttribute(FModule, hSession, hObject, CKA_ID, Value);
        }

        /// <summary>
        /// Changing the DLL name while open closes the storage and all its sessions; the caller
        /// must call Open again to load the new module.
        /// </summary>
        protected internal void SetDLLName(string Value)
        {
            if (FDLLName != Value)
            {
                if (FOpened)
                    this.Close();
                FDLLName = Value;
            }
        }

        protected internal bool GetMonitorSlotEvents()
        {
            // Standard and synchronous monitoring both count as "monitoring on"; setting true
            // through SetMonitorSlotEvents always picks semStandard.
            bool result = (FSlotEventMonitoringMode == SBPKCS11Base.TSBPKCS11SlotEventMonitoringMode.semStandard) || (FSlotEventMonitoringMode == SBPKCS11Base.TSBPKCS11SlotEventMonitoringMode.semSynchronous);
            return result;
        }

        protected internal void SetMonitorSlotEvents(bool Value)
        {
            if (Value != this.GetMonitorSlotEvents())
            {
                if (Value)
                    this.SetSlotEventMonitoringMode(SBPKCS11Base.TSBPKCS11SlotEventMonitoringMode.semStandard);
                else
                    this.SetSlotEventMonitoringMode(SBPKCS11Base.TSBPKCS11SlotEventMonitoringMode.semNoMonitoring);
            }
        }

        /// <summary>
        /// While closed only the stored mode changes and Open starts the thread later; while open
        /// the thread is restarted right away in the new mode, or stopped for semNoMonitoring.
        /// </summary>
        protected internal void SetSlotEventMonitoringMode(SBPKCS11Base.TSBPKCS11SlotEventMonitoringMode Value)
        {
            if (Value != FSlotEventMonitoringMode)
            {
                if (!FOpened)
                    FSlotEventMonitoringMode = Value;
                else
                {
                    this.StartMonitoringThread(Value);
                    FSlotEventMonitoringMode = Value;
                }
            }
        }

        protected internal SBPKCS11Base.TElPKCS11SessionInfo GetSession(int Index)
        {
            SBPKCS11Base.TElPKCS11SessionInfo result = FSessionList[Index] as SBPKCS11Base.TElPKCS11SessionInfo;
            return result;
        }

        /// <summary>
        /// Maps a flat object index to the owning session and position by counting objects session
        /// by session. With sessions of 3 and 5 objects, index 4 skips the first three and returns
        /// the second session's object at position 1.
        /// </summary>
        protected internal SBPKCS11Base.TElPKCS11Object GetPKCS11Object(int Index)
        {
            if (Index >= this.GetObjectCount())
                throw new SBPKCS11Base.EElPKCS11Error("Index out of bounds");

            int Counter = 0;
            SBPKCS11Base.TElPKCS11Object result = null;
            for (int i = 0; i < FSessionList.Count; i++)
            {
                SBPKCS11Base.TElPKCS11SessionInfo Info = FSessionList[i] as SBPKCS11Base.TElPKCS11SessionInfo;
                for (int j = 0; j < Info.ObjectCount; j++)
                {
                    if (Counter == Index)
                    {
                        result = Info[j];
                        break;
                    }
                    Counter++;
                }
                if (result != null)
                    break;
            }
            return result;
        }

        /// <summary>
        /// Returns the material built by AddKeyContext; it refers to the token object through
        /// handles and does not hold the key value.
        /// </summary>
        protected internal SBCustomCrypto.TElKeyMaterial GetKeys(int Index)
        {
            if (!FOpened)
                throw new SBCustomCertStorage.EElCertStorageError(88104, "PKCS#11 storage is not opened");
            if ((Index < 0) || (Index > FKeyCtxList.Count - 1))
                throw new SBCustomCertStorage.EElCertStorageError("Index out of bounds");
            SBCustomCrypto.TElKeyMaterial result = (FKeyCtxList[Index] as TElPKCS11StgCtx).Key;
            return result;
        }

        /// <summary>
        /// Reads the ID from the first valid handle in the order: context handle, public key
        /// handle, private key handle. Key contexts from AddKeyContext always have Handle set, so
        /// the other two serve only contexts without it. With no valid handle the result is an
        /// empty array.
        /// </summary>
        protected internal byte[] GetKeyID(int Index)
        {
            if (!FOpened)
                throw new SBCustomCertStorage.EElCertStorageError(88104, "PKCS#11 storage is not opened");
            if ((Index < 0) || (Index > FKeyCtxList.Count - 1))
                throw new SBCustomCertStorage.EElCertStorageError(88104, "Index out of bounds");

            TElPKCS11StgCtx PKCS11Ctx = FKeyCtxList[Index] as TElPKCS11StgCtx;
            byte[] result;
            if (PKCS11Ctx.Handle != CK_INVALID_HANDLE)
                result = this.GetObjectID(PKCS11Ctx.Session.Handle, PKCS11Ctx.Handle);
            else if (PKCS11Ctx.PubKeyHandle != CK_INVALID_HANDLE)
                result = this.GetObjectID(PKCS11Ctx.Session.Handle, PKCS11Ctx.PubKeyHandle);
            else if (PKCS11Ctx.PrivKeyHandle != CK_INVALID_HANDLE)
                result = this.GetObjectID(PKCS11Ctx.Session.Handle, PKCS11Ctx.PrivKeyHandle);
            else
                result = SBUtils.__Global.EmptyArray();
            return result;
        }

        /// <summary>
        /// Unlike GetKeyID, writes the new CKA_ID to every valid handle of the context, so related
        /// objects keep the same ID.
        /// </summary>
        protected internal void SetKeyID(int Index, byte[] Value)
        {
            if (!FOpened)
                throw new SBCustomCertStorage.EElCertStorageError(88104, "PKCS#11 storage is not opened");
            if ((Index < 0) || (Index > FKeyCtxList.Count - 1))
                throw new SBCustomCertStorage.EElCertStorageError(88104, "Index out of bounds");

            TElPKCS11StgCtx PKCS11Ctx = FKeyCtxList[Index] as TElPKCS11StgCtx;
            if (PKCS11Ctx.Handle != CK_INVALID_HANDLE)
                this.SetObjectID(PKCS11Ctx.Session.Handle, PKCS11Ctx.Handle, Value);
            if (PKCS11Ctx.PubKeyHandle != CK_INVALID_HANDLE)
                this.SetObjectID(PKCS11Ctx.Session.Handle, PKCS11Ctx.PubKeyHandle, Value);
            if (PKCS11Ctx.PrivKeyHandle != CK_INVALID_HANDLE)
                this.SetObjectID(PKCS11Ctx.Session.Handle, PKCS11Ctx.PrivKeyHandle, Value);
        }

        /// <summary>
        /// Parses the certificate on first access through UpdateCertificate; later calls return the
        /// cached object without contacting the token.
        /// </summary>
        public override SBX509.TElX509Certificate GetCertificates(int Index)
        {
            if (!FOpened)
                throw new SBCustomCertStorage.EElCertStorageError(88104, "PKCS#11 storage is not opened");
            if ((Index < 0) || (Index > FCtxList.Count - 1))
                throw new SBCustomCertStorage.EElCertStorageError(88104, "Index out of bounds");

            SBX509.TElX509Certificate result = (FCtxList[Index] as TElPKCS11StgCtx).Cert;
            if (result == null)
                result = UpdateCertificate(FCtxList[Index] as TElPKCS11StgCtx);
            return result;
        }

        public TElPKCS11CertStorage(SBBaseClasses.TSBComponentBase AOwner) 
        {
            // New storages try single-threaded module access unless ThreadingMode is changed
            // before Open.
            FThreadingMode = SBPKCS11Base.TSBPKCS11ThreadingMode.ptmTrySingleThreaded;
            FSessionList = new SBLists.ArrayList();
            FCtxList = new SBLists.ArrayList();
            FKeyCtxList = new SBLists.ArrayList();
            // The unique ID is 16 random bytes made here, never changed afterwards and released in
            // Destroy.
            SBUtils.__Global.SetLength(ref FUniqueID, 16);
            SBRandom.__Global.SBRndGenerate(ref FUniqueID, (FUniqueID != null) ? FUniqueID.Length : 0);
            AllocateHandle();
            FPKCS11Consumer = new TElPKCS11ConsumerCertStorage();
            FPKCS11Consumer.FOwner = this;
            FSlotEventMonitoringMode = SBPKCS11Base.TSBPKCS11SlotEventMonitoringMode.semNoMonitoring;
            FSlotEventMonitoringDelay = 1000;
            FSynchronizeGUI = true;
            // The default 42 is bits 2, 8 and 32: bit 2 makes Add and AddAsymmetricKeyPair also
            // create public key objects, bit 8 enables the duplicate-ID search in Add, and bit 32
            // is passed to key lookups.
            FPKCS11Options = 42;
            // Bit 512 is added on every system other than Windows; Open passes it as the last
            // LoadModule argument.
            if (!SBUtils.__Global.IsWindowsOS())
                FPKCS11Options |= 512;
            FTokenAccessMode = SBPKCS11Base.TSBPKCS11TokenAccessMode.tamCompatible;
            FImportOrder = TSBPKCS11CertStorageImportOrder.csioAuto;
            FNSSParams = new SBPKCS11Base.TElPKCS11NSSParams();
            FPlatformAlignment = 1;
            // IntPtr.Size is 4 in a 32-bit process and 8 in a 64-bit one, so the default pointer
            // size matches the running process.
            FPlatformPointerSize = IntPtr.Size;
            FPlatformLongIntSize = 4;
            FPlatformAnsiCPaddingMode = false;
        }

        public TElPKCS11CertStorage()
            : this(null)
        {
        }

        /// <summary>
        /// Tears down in a fixed order: stop monitoring, close (which closes sessions and unloads
        /// the module), free the lists and owned objects, free the GC handle, then let the base
        /// class finish. Close must run before the lists are freed because it walks FSessionList
        /// and the context lists.
        /// </summary>
        public override void Destroy()
        {
            this.StopMonitoringThread();
            this.Close();

            object __temp_object1 = FSessionList;
            SBUtils.__Global.FreeAndNil(ref __temp_object1);
            FSessionList = (SBLists.ArrayList)__temp_object1;

            __temp_object1 = FCtxList;
            SBUtils.__Global.FreeAndNil(ref __temp_object1);
            FCtxList = (SBLists.ArrayList)__temp_object1;

            __temp_object1 = FKeyCtxList;
            SBUtils.__Global.FreeAndNil(ref __temp_object1);
            FKeyCtxList = (SBLists.ArrayList)__temp_object1;

            __temp_object1 = FPKCS11Consumer;
            SBUtils.__Global.FreeAndNil(ref __temp_object1);
            FPKCS11Consumer = (TElPKCS11ConsumerCertStorage)__temp_object1;

            __temp_object1 = FNSSParams;
            SBUtils.__Global.FreeAndNil(ref __temp_object1);
            FNSSParams = (SBPKCS11Base.TElPKCS11NSSParams)__temp_object1;

            DeallocateHandle();
            FModule = null;
            SBUtils.__Global.ReleaseArray(ref FUniqueID);
            FPKCS11Consumer = null;
            FCryptoProvider = null;

            base.Destroy();
        }

        /// <summary>
        /// Base-class entry point: needs an open storage with at least one session, and always
        /// writes to session 0 as non-exportable.
        /// </summary>
        public override void Add(SBX509.TElX509Certificate X509Certificate, bool CopyPrivateKey = true)
        {
            if (!FOpened || (FSessionCount == 0))
                throw new SBCustomCertStorage.EElCertStorageError(88104, "PKCS#11 storage is not opened");
            this.Add(0, X509Certificate, CopyPrivateKey, false);
        }

        public void Add(int SessionIndex, SBX509.TElX509Certificate X509Certificate, bool CopyPrivateKey = true, bool Exportable = false)
        {
            this.Add(SessionIndex, X509Certificate, CopyPrivateKey, Exportable, SBUtils.__Global.EmptyArray(), SBUtils.__Global.EmptyArray());
        }

        /// <summary>
        /// Writes a certificate, and optionally its key, to the given session's token and registers
        /// it. Inputs are checked, then under the write lock the label, subject, issuer, serial, ID
        /// and DER value are collected as attributes and the key is written before or after the
        /// certificate according to the import order. Finally a context holding a clone of the
        /// certificate is added and UpdateCertificate binds the key handles.
        /// </summary>
        public void Add(int SessionIndex, SBX509.TElX509Certificate X509Certificate, bool CopyPrivateKey, bool Exportable, byte[] ID, byte[] KeyLabel)
        {
            SBUtils.__Global.CheckLicenseKey();
            if (SBUtils.__Global.SwSLicenseKeySet() && !SBUtils.__Global.SwSPackageIncluded(1))
                throw new SBBaseClasses.EElLicenseError("Your ZalreNo license key doesn't enable the requested functionality. Please check if you have a license for the components that you are trying to use.");

            byte[] Issuer = null;
            byte[] Subject = null;
            byte[] SerialNumber = null;
            byte[] BlobValue = null;
            byte[] SubjectKeyIdentifier = null;
            byte[] HashValue = null;
            try
            {
                if (!FOpened)
                    throw new SBCustomCertStorage.EElCertStorageError(88104, "PKCS#11 storage is not opened");
                if ((SessionIndex < 0) || (SessionIndex > FSessionList.Count - 1))
                    throw new SBCustomCertStorage.EElCertStorageError(88104, "Index out of bounds");
                // CopyPrivateKey requires the certificate to hold a private key that can be
                // extracted, since it is exported and rewritten on the token; otherwise the call
                // fails before any token change.
                if (CopyPrivateKey && (!X509Certificate.PrivateKeyExists))
                    throw new SBX509.EElX509Error(20483, "Private key not found");
                if ((CopyPrivateKey && X509Certificate.PrivateKeyExists) && (!X509Certificate.PrivateKeyExtractable))
                    throw new SBX509.EElX509Error(20500, "Private key not extractable");

                FSharedResource.WaitToWrite();
                try
                {
                    FRebuildChains = true;

                    byte[] Label;
                    SBPKCS11Base.TElPKCS11SessionInfo Info;
                    SBX509.TName IssuerName;
                    SBX509.TName SubjectName;
                    SBX509.TElX509Certificate Cert;
                    int RetryCounter;
                    int Result;
                    uint ObjHandle;
                    Info = FSessionList[SessionIndex] as SBPKCS11Base.TElPKCS11SessionInfo;
                    Cert = X509Certificate;
                    // Resolved per session, because with csioAuto the token's properties decide
                    // the order.
                    TSBPKCS11CertStorageImportOrder ImportOrder = this.DetermineImportOrder(Info);
                    // The attribute list uses the loaded module's platform layout, not this
                    // storage's platform fields, so it matches the module actually in use.
                    SBPKCS11Base.TElPKCS11AttributeList CertAttrs = new SBPKCS11Base.TElPKCS11AttributeList(FModule.PlatformAlignment, FModule.PlatformPointerSize, FModule.PlatformLongIntSize, FModule.AnsiCPaddingMode);
                    try
                    {
                        if ((KeyLabel != null) && (KeyLabel.Length > 0))
                            Label = SBBufferUtils.__Global.CloneArray(KeyLabel);
                        else
                        {
                            IssuerName = Cert.IssuerName;
                            SubjectName = Cert.SubjectName;
                            // Without an explicit label, the label is "issuer common name |
                            // subject common name", for example "Root CA | Server", and the same
                            // label is later given to the key objects.
                            Label = SBUtils.__Global.BytesOfString(IssuerName.CommonName + " | " + SubjectName.CommonName);
                        }
                        CertAttrs.Add(CKA_LABEL, Label);
                        Subject = Cert.WriteSubject();
                        CertAttrs.Add(CKA_SUBJECT, Subject);
                        Issuer = Cert.WriteIssuer();
                        CertAttrs.Add(CKA_ISSUER, Issuer);
                        SerialNumber = Cert.WriteSerialNumber();
                        CertAttrs.Add(CKA_SERIAL_NUMBER, SerialNumber);
                        /* prepare the ID attribute */
                        if ((ID == null) || (ID.Length == 0))
                        {
                            // Without an explicit ID, the subject key identifier extension is
                            // used, or the certificate's SHA-1 hash when the extension is absent.
                            // Either value is turned into text by BinaryToString and the bytes of
                            // that text become the ID, which is also used for the key objects.
                            SubjectKeyIdentifier = Cert.WriteExtensionSubjectKeyIdentifier();
                            if ((SubjectKeyIdentifier == null) || (SubjectKeyIdentifier.Length == 0))
                            {
                                /* no subject key identifier: derive the ID from the certificate's SHA-1 hash */
                                SBTypes.TMessageDigest160 DigestValue = Cert.GetHashSHA1();
                                HashValue = SBBufferUtils.__Global.DigestToByteArray160(DigestValue);
                                SubjectKeyIdentifier = SBUtils.__Global.BytesOfString(SBBufferUtils.__Global.BinaryToString(HashValue));
                            }
                            else
                            {
                                SubjectKeyIdentifier = SBUtils.__Global.BytesOfString(SBBufferUtils.__Global.BinaryToString(SubjectKeyIdentifier));
                            }

                            /* if search for duplicates flag is set, 
                             * iterate until an original ID is generated*/
                            if ((PKCS11Options & 8) == 8)
                            {
                                // Compares the candidate with the KeyID of every certificate and
                                // key object in all sessions. On a match it draws 20 random bytes,
                                // converts them to text as above and checks again, so the loop
                                // ends only with an ID no listed object uses.
                                byte[] ID2;
                                for (; ; )
                                {
                                    bool ConflictingID = false;
                                    for (RetryCounter = 0; RetryCounter <= ObjectCount - 1; RetryCounter++)
                                    {
                                        if (this.get_Objects(RetryCounter) is SBPKCS11Base.TElPKCS11X509CertificateObject)
                                            ID2 = SBBufferUtils.__Global.CloneArray((this.get_Objects(RetryCounter) as SBPKCS11Base.TElPKCS11X509CertificateObject).KeyID);
                                        else if (this.get_Objects(RetryCounter) is SBPKCS11Base.TElPKCS11KeyObject)
                                            ID2 = SBBufferUtils.__Global.CloneArray((this.get_Objects(RetryCounter) as SBPKCS11Base.TElPKCS11KeyObject).KeyID);
                                        else
                                            ID2 = SBUtils.__Global.EmptyArray();

                                        if (SBBufferUtils.__Global.CompareContent(ID2, SubjectKeyIdentifier))
                                        {
                                            ConflictingID = true;
                                            break;
                                        }
                                    }
                                    if (ConflictingID)
                                    {
                                        SBUtils.__Global.SetLength(ref SubjectKeyIdentifier, 20);
                                        SBRandom.__Global.SBRndGenerate(SubjectKeyIdentifier, 0, (SubjectKeyIdentifier != null) ? SubjectKeyIdentifier.Length : 0);
                                        SubjectKeyIdentifier = SBUtils.__Global.BytesOfString(SBBufferUtils.__Global.BinaryToString(SubjectKeyIdentifier));
                                    }
                                    else
                                        break;
                                }
                            }
                        }
                        else
                            SubjectKeyIdentifier = SBBufferUtils.__Global.CloneArray(ID);
                        CertAttrs.Add(CKA_ID, SubjectKeyIdentifier);

                        // Two-pass save: the first call with an empty buffer sets Result to the
                        // needed size, the buffer is sized to it and the second call writes the
                        // encoded certificate.
                        SBUtils.__Global.SetLength(ref BlobValue, 0);
                        Result = 0;
                        Cert.SaveToBuffer(ref BlobValue, ref Result);
                        SBUtils.__Global.SetLength(ref BlobValue, Result);
                        Cert.SaveToBuffer(ref BlobValue, ref Result);
                        CertAttrs.Add(CKA_VALUE, BlobValue);

                        // Key-first and public-key-first tokens get the key objects before the
                        // certificate; only csioKeyFirst asks for the private key to be written
                        // first.
                        if ((ImportOrder == TSBPKCS11CertStorageImportOrder.csioKeyFirst) || (ImportOrder == TSBPKCS11CertStorageImportOrder.csioPublicKeyFirst))
                        {
                            if ((CopyPrivateKey && Cert.PrivateKeyExists) && Cert.PrivateKeyExtractable)
                                this.AddAsymmetricKeyPair(SessionIndex, Cert.KeyMaterial, Label, SubjectKeyIdentifier, Exportable, (ImportOrder == TSBPKCS11CertStorageImportOrder.csioKeyFirst));
                            else if ((this.PKCS11Options & 2) == 2)
                                this.AddAsymmetricPublicKey(SessionIndex, Cert.KeyMaterial, Label, SubjectKeyIdentifier, Exportable);
                        }

                        // The certificate object is created as a token object, not private and
                        // modifiable. AddObject returns a flat index, which get_Objects turns back
                        // into the object to obtain its handle.
                        Result = this.AddObject(SessionIndex, SBPKCS11Base.TSBPKCS11ObjectType.otX509Certificate, true, false, true, CertAttrs);
                        ObjHandle = this.get_Objects(Result).Handle;
                    }
                    finally
                    {
                        object __temp_object1 = CertAttrs;
                        SBUtils.__Global.FreeAndNil(ref __temp_object1);
                        CertAttrs = (SBPKCS11Base.TElPKCS11AttributeList)__temp_object1;
                    }

                    // Certificate-first tokens get the key objects only after the certificate
                    // exists.
                    if (ImportOrder == TSBPKCS11CertStorageImportOrder.csioCertificateFirst)
                    {
                        if ((CopyPrivateKey && Cert.PrivateKeyExists) && Cert.PrivateKeyExtractable)
                            this.AddAsymmetricKeyPair(SessionIndex, Cert.KeyMaterial, Label, SubjectKeyIdentifier, Exportable, true);
                        else if ((this.PKCS11Options & 2) == 2)
                            this.AddAsymmetricPublicKey(SessionIndex, Cert.KeyMaterial, Label, SubjectKeyIdentifier, Exportable);
                    }

                    // The context holds a clone of the caller's certificate using the session's
                    // provider, so the caller keeps ownership of X509Certificate.
                    TElPKCS11StgCtx Ctx = new TElPKCS11StgCtx();
                    try
                    {
                        Ctx.SlotInfo = Info.Slot;
                        Ctx.Session = Info;
                        Ctx.Handle = ObjHandle;
                        Ctx.Cert = new SBX509.TElX509Certificate(null);
                        X509Certificate.Clone(Ctx.Cert, true);
                        Ctx.Cert.CryptoProvider = Info.CryptoProvider;
                        Ctx.Cert.BelongsTo = 2;
                        Ctx.SetCertStorageName();
                        FCtxList.Add(Ctx);
                    }
                    catch (System.Exception)
                    {
                        // If building the context fails, the partly built context is freed; the
                        // objects already written to the token remain.
                        object __temp_object2 = Ctx;
                        SBUtils.__Global.FreeAndNil(ref __temp_object2);
                        Ctx = (TElPKCS11StgCtx)__temp_object2;
                        throw;
                    }
                    /* ok, certificate is now in an internal storage, just update the context items */
                    this.UpdateCertificate(Ctx);
                }
                finally
                {
                    FSharedResource.Done();
                }
            }
            finally
            {
                // Only drops the local references; the buffers themselves are not wiped here.
                Issuer = null;
                Subject = null;
                SerialNumber = null;
                BlobValue = null;
                SubjectKeyIdentifier = null;
                HashValue = null;
            }
        }

        /// <summary>
        /// Stores a key on the token and returns its position in FKeyCtxList. Symmetric keys become
        /// a new generic-secret object holding the raw key bytes and an optional label. Public-key
        /// material goes to AddAsymmetricKeyPair when CopyPrivateKey is set and the material has a
        /// secret part, otherwise to AddAsymmetricPublicKey. Any other material type raises an
        /// error.
        /// </summary>
        public int AddKey(int SessionIndex, SBCustomCrypto.TElKeyMaterial KeyMaterial, bool CopyPrivateKey = true, bool Exportable = false, byte[] ID = null, byte[] KeyLabel = null)
        {
            SBUtils.__Global.CheckLicenseKey();
            if (SBUtils.__Global.SwSLicenseKeySet() && !SBUtils.__Global.SwSPackageIncluded(1))
                throw new SBBaseClasses.EElLicenseError("Your ZalreNo license key doesn't enable the requested functionality. Please check if you have a license for the components that you are trying to use.");

            if (!FOpened)
                throw new SBCustomCertStorage.EElCertStorageError(88104, "PKCS#11 storage is not opened");
            if ((SessionIndex < 0) || (SessionIndex > FSessionList.Count - 1))
                throw new SBCustomCertStorage.EElCertStorageError(88104, "Index out of bounds");

            SBPKCS11Base.TElPKCS11SessionInfo Info = FSessionList[SessionIndex] as SBPKCS11Base.TElPKCS11SessionInfo;
            byte[] ObjValue = null;
            SBUtils.__Global.SetLength(ref ObjValue, 0);
            try
            {
                if (KeyMaterial is SBSymmetricCrypto.TElSymmetricKeyMaterial)
                {
                    ObjValue = SBBufferUtils.__Global.CloneArray((KeyMaterial as SBSymmetricCrypto.TElSymmetricKeyMaterial).Key);
                    SBPKCS11Base.TElPKCS11AttributeList Attrs = new SBPKCS11Base.TElPKCS11AttributeList(FModule.PlatformAlignment, FModule.PlatformPointerSize, FModule.PlatformLongIntSize, FModule.AnsiCPaddingMode);
                    try
                    {
                        Attrs.Add(CKA_KEY_TYPE, CKK_GENERIC_SECRET);
                        Attrs.Add(CKA_VALUE, ObjValue);
                        if ((KeyLabel != null) && (KeyLabel.Length > 0))
                            Attrs.Add(CKA_LABEL, KeyLabel);
                        // Created as a token object with !Exportable passed as the third flag and
                        // modifiable; the returned session-local index selects the object handed
                        // to AddKeyContext.
                        int Ind = Info.AddObject(SBPKCS11Base.TSBPKCS11ObjectType.otSecretKey, true, !Exportable, true, Attrs);
                        return this.AddKeyContext(Info, Info[Ind]);
                    }
                    finally
                    {
                        object __temp_object3 = Attrs;
                        SBUtils.__Global.FreeAndNil(ref __temp_object3);
                        Attrs = (SBPKCS11Base.TElPKCS11AttributeList)__temp_object3;
                    }
                }
                else if (KeyMaterial is SBPublicKeyCrypto.TElPublicKeyMaterial)
                {
                    if (CopyPrivateKey && (KeyMaterial as SBPublicKeyCrypto.TElPublicKeyMaterial).SecretKey)
                        return this.AddAsymmetricKeyPair(SessionIndex, KeyMaterial, KeyLabel, ID, Exportable, (this.ImportOrder != TSBPKCS11CertStorageImportOrder.csioPublicKeyFirst));
                    else
                        return this.AddAsymmetricPublicKey(SessionIndex, KeyMaterial, KeyLabel, ID, Exportable);
                }
                else
                {
                    throw new SBCustomCertStorage.EElCertStorageError("Unsupported key type");
                }
            }
            finally
            {
                ObjValue = null;
            }
        }

        /// <summary>
        /// Convenience form that always uses session 0; index checks happen in the full overload.
        /// </summary>
        public int AddKey(SBCustomCrypto.TElKeyMaterial KeyMaterial, bool CopyPrivateKey = true, bool Exportable = false, byte[] ID = null, byte[] KeyLabel = null)
        {
            int result = this.AddKey(0, KeyMaterial, CopyPrivateKey, Exportable, ID, KeyLabel);
            return result;
        }

        /// <summary>
        /// Does nothing when not open. Monitoring stops first so no slot event reaches a module
        /// being unloaded. Session close errors go to DefaultExceptionHandler, and when it swallows
        /// them the module is still unloaded and the storage marked closed.
        /// </summary>
        public void Close()
        {
            if (FOpened)
            {
                this.StopMonitoringThread();
                try
                {
                    if (FSessionCount > 0)
                        this.CloseAllSessions(null);
                }
                catch (System.Exception E)
                {
                    if (SBBaseClasses.__Global.DefaultExceptionHandler(E, this.InternalObjectID))
                        throw;
                }
                SBPKCS11Base.__Global.ModuleList.UnloadModule(FModule);
                FModule = null;
                FOpened = false;
            }
        }

        /// <summary>
        /// Closes every session on the given slot, or all sessions when SlotInfo is null. Each
        /// session is logged out first unless options bit 8192 is set. The index is not advanced
        /// after CloseSession because that call removes the session from FSessionList, moving the
        /// next one into position i.
        /// </summary>
        public void CloseAllSessions(SBPKCS11Base.TElPKCS11SlotInfo SlotInfo)
        {
            int i = 0;
            FSharedResource.WaitToWrite();
            try
            {
                while (i < FSessionList.Count)
                {
                    if ((SlotInfo == null) || ((FSessionList[i] as SBPKCS11Base.TElPKCS11SessionInfo).Slot == SlotInfo))
                    {
                        try
                        {
                            SBPKCS11Base.TElPKCS11SessionInfo Info = FSessionList[i] as SBPKCS11Base.TElPKCS11SessionInfo;
                            if ((this.PKCS11Options & 8192) != 8192)
                            {
                                try
                                {
                                    Info.Logout();
                                }
                                catch (System.Exception E)
                                {
                                    if (SBBaseClasses.__Global.DefaultExceptionHandler(E, this.InternalObjectID))
                                        throw;
                                }
                            }
                            this.CloseSession(i);
                        }
                        catch (System.Exception E)
                        {
                            if (SBBaseClasses.__Global.DefaultExceptionHandler(E, this.InternalObjectID))
                                throw;
                        }
                    }
                    else
                        i++;
                }
            }
            finally
            {
                FSharedResource.Done();
            }
        }

        /// <summary>
        /// Loads the PKCS#11 module. It returns at once if already open and needs a non-empty
        /// DLLName. It seeds the random generator, picks how module functions are resolved and
        /// passes the option bits as load flags. The DLL path is given to the crypto provider and
        /// monitoring is started. FOpened is set last, so a failure anywhere leaves the storage
        /// closed.
        /// </summary>
        public void Open()
        {
            SBUtils.__Global.CheckLicenseKey();
            if (SBUtils.__Global.SwSLicenseKeySet() && !SBUtils.__Global.SwSPackageIncluded(1))
                throw new SBBaseClasses.EElLicenseError("Your ZalreNo license key doesn't enable the requested functionality. Please check if you have a license for the components that you are trying to use.");

            if (FOpened)
                return;
            string s = FDLLName;
            if ((s == null ? 0 : s.Length) == 0)
                throw new SBCustomCertStorage.EElCertStorageError("No PKCS#11 provider DLL has been specified");
            SBRandom.__Global.SBRndSeed(SBUtils.__Global.EmptyArray());

            SBPKCS11Base.TSBPKCS11ProcAccess ProcAccess;
            // Bit 256 forces the ppaGetProcAddress access mode; otherwise bit 4096 chooses
            // ppaAutoRelaxed and its absence ppaAuto.
            if ((this.PKCS11Options & 256) == 256)
                ProcAccess = SBPKCS11Base.TSBPKCS11ProcAccess.ppaGetProcAddress;
            else
            {
                if ((this.FPKCS11Options & 4096) == 4096)
                    ProcAccess = SBPKCS11Base.TSBPKCS11ProcAccess.ppaAutoRelaxed;
                else
                    ProcAccess = SBPKCS11Base.TSBPKCS11ProcAccess.ppaAuto;
            }
            FModule = SBPKCS11Base.__Global.ModuleList.LoadModule(FDLLName, ProcAccess, FThreadingMode, (this.PKCS11Options & 1) == 1, false, (this.PKCS11Options & 4) == 4, FNSSParams, (this.PKCS11Options & 64) == 64, (this.PKCS11Options & 16384) == 16384, FPlatformPointerSize, FPlatformLongIntSize, FPlatformAlignment, FPlatformAnsiCPaddingMode, (this.PKCS11Options & 512) == 512);
            this.GetSuitableCryptoProvider().SetProviderProp(SBCryptoProv.__Global.SB_PROVPROP_DLL_PATH, SBStrUtils.__Global.StrToUTF8(FDLLName));

            /* start the monitoring thread */
            this.StartMonitoringThread(FSlotEventMonitoringMode);
            FOpened = true;
        }

        /// <summary>
        /// Closes one session in a fixed order: detach the slot consumer, free its contexts, drop
        /// it from FSessionList, then close it in the module. The counter is lowered even if the
        /// module call throws, because the session is already gone from the list. Later session
        /// indexes shift down by one.
        /// </summary>
        public void CloseSession(int SessionIndex)
        {
            if (!FOpened)
                throw new SBCustomCertStorage.EElCertStorageError(88104, "PKCS#11 storage is not opened");
            if ((SessionIndex < 0) || (SessionIndex > FSessionList.Count - 1))
                throw new SBCustomCertStorage.EElCertStorageError(88104, "Index out of bounds");
            FSharedResource.WaitToWrite();
            try
            {
                SBPKCS11Base.TElPKCS11SessionInfo Info = FSessionList[SessionIndex] as SBPKCS11Base.TElPKCS11SessionInfo;
                Info.Slot.RemoveConsumer(FPKCS11Consumer);
                this.ClearCerts(Info);
                FSessionList.Remove(Info);
                try
                {
                    FModule.CloseSession(Info);
                }
                finally
                {
                    FSessionCount--;
                }
            }
            finally
            {
                FSharedResource.Done();
            }
        }

        /// <summary>
        /// Same steps as the index form, but the session must be one this storage opened; a session
        /// from another storage raises an error before anything changes.
        /// </summary>
        public void CloseSession(SBPKCS11Base.TElPKCS11SessionInfo Session)
        {
            if (!FOpened)
                throw new SBCustomCertStorage.EElCertStorageError(88104, "PKCS#11 storage is not opened");
            int ID = FSessionList.IndexOf(Session);
            if (ID < 0)
                throw new SBCustomCertStorage.EElCertStorageError(88104, "The provided PKCS11 session was created by a different storage component");
            FSharedResource.WaitToWrite();
            try
            {
                Session.Slot.RemoveConsumer(FPKCS11Consumer);
                this.ClearCerts(Session);
                FSessionList.Remove(Session);
                try
                {
                    FModule.CloseSession(Session);
                }
                finally
                {
                    FSessionCount--;
                }
            }
            finally
            {
                FSharedResource.Done();
            }
        }

        /// <summary>
        /// Opens a session on a slot. When options bit 4 is set and the module already has a
        /// session it fails. The module is asked for the session with this storage's consumer and a
        /// flag that is true unless bit 16 is set. The new session gets the access mode, the deep
        /// key lookup flag from bit 2048 and its own clone of the provider tagged with the session
        /// handle. Unless bit 1024 is set, its objects are loaded at once.
        /// </summary>
        public SBPKCS11Base.TElPKCS11SessionInfo OpenSession(int SlotIndex, bool ReadOnly)
        {
            if (!FOpened)
                throw new SBCustomCertStorage.EElCertStorageError(88104, "PKCS#11 storage is not opened");
            if (((this.FPKCS11Options & 4) == 4) && (FModule.SessionCount > 0))
                throw new SBCustomCertStorage.EElCertStorageError("Only one session allowed");

            SBPKCS11Base.TElPKCS11SessionInfo Session = FModule.OpenSessionEx(SlotIndex, ReadOnly, FPKCS11Consumer, ((this.FPKCS11Options & 16) == 0));

            if (Session != null)
            {
                Session.TokenAccessMode = this.FTokenAccessMode;
                Session.UseDeepPrivateKeyLookup = (this.PKCS11Options & 2048) == 2048;
                FSessionList.Add(Session);
                FSessionCount++;
                Session.Slot.AddConsumer(FPKCS11Consumer);
                // Each session gets its own provider clone, so setting the session handle on it
                // does not affect other sessions or the shared provider.
                Session.CryptoProvider = this.GetSuitableCryptoProvider().Clone();
                Session.CryptoProvider.SetProviderProp(SBCryptoProv.__Global.SB_PROVPROP_SESSION_HANDLE, SBCryptoProvUtils.__Global.GetBufferFromInt64((Int64)Session.Handle));
            }
            try
            {
                if ((this.FPKCS11Options & 1024) == 0)
                    this.RefreshObjectList(FSessionList.IndexOf(Session));
            }
            catch (System.Exception E)
            {
                if (SBBaseClasses.__Global.DefaultExceptionHandler(E, this.InternalObjectID))
                    throw;
            }
            SBPKCS11Base.TElPKCS11SessionInfo result = Session;
            return result;
        }

        /// <summary>
        /// Reloads one session's objects from the token and rebuilds that session's certificate and
        /// key contexts. Cached object instances are cleared first and the session is held with
        /// AcquireSession for the whole refresh. With options bit 4 every certificate in the
        /// storage is parsed right away instead of on first access.
        /// </summary>
        public void RefreshObjectList(int SessionIndex)
        {
            if (!FOpened)
                throw new SBCustomCertStorage.EElCertStorageError(88104, "PKCS#11 storage is not opened");
            if ((SessionIndex < 0) || (SessionIndex > FSessionList.Count - 1))
                throw new SBCustomCertStorage.EElCertStorageError(88104, "Index out of bounds");
            SBPKCS11Base.TElPKCS11SessionInfo Session = FSessionList[SessionIndex] as SBPKCS11Base.TElPKCS11SessionInfo;
            Session.ClearObjectInstances();
            Session.AcquireSession();
            try
            {
                Session.RefreshObjectList();

                this.RefreshCertificateContexts(Session);

                if ((this.PKCS11Options & 4) == 4)
                {
                    for (int i = 0; i <= this.Count - 1; i++)
                        this.GetCertificates(i);
                }
            }
            finally
            {
                Session.ReleaseSession();
            }
        }

        /// <summary>
        /// Rebuilds the contexts of one session from its current object list: the old certificate
        /// contexts are freed, one new unparsed context is added per certificate object, then the
        /// same is done for key contexts. Each key is added separately, so one failing key, when
        /// the default handler swallows the error, does not stop the rest. Contexts of other
        /// sessions are left alone.
        /// </summary>
        public void RefreshCertificateContexts(SBPKCS11Base.TElPKCS11SessionInfo SessionInfo)
        {
            int i = 0;

            while (i < FCtxList.Count)
            {
                if ((FCtxList[i] as TElPKCS11StgCtx).Session == SessionInfo)
                {
                    TElPKCS11StgCtx Ctx = FCtxList[i] as TElPKCS11StgCtx;
                    FCtxList.RemoveAt(i);
                    object __temp_object1 = Ctx;
                    SBUtils.__Global.FreeAndNil(ref __temp_object1);
                    Ctx = (TElPKCS11StgCtx)__temp_object1;
                }
                else
                    i++;
            }

            for (i = 0; i <= SessionInfo.ObjectCount - 1; i++)
            {
                if (SessionInfo[i] is SBPKCS11Base.TElPKCS11X509CertificateObject)
                    this.AddCertContext(SessionInfo, SessionInfo[i] as SBPKCS11Base.TElPKCS11X509CertificateObject);
            }

            i = 0;
            while (i < FKeyCtxList.Count)
            {
                if ((FKeyCtxList[i] as TElPKCS11StgCtx).Session == SessionInfo)
                {
                    TElPKCS11StgCtx Ctx = FKeyCtxList[i] as TElPKCS11StgCtx;
                    FKeyCtxList.RemoveAt(i);
                    object __temp_object2 = Ctx;
                    SBUtils.__Global.FreeAndNil(ref __temp_object2);
                    Ctx = (TElPKCS11StgCtx)__temp_object2;
                }
                else
                    i++;
            }

            for (i = 0; i <= SessionInfo.ObjectCount - 1; i++)
            {
                if (SessionInfo[i] is SBPKCS11Base.TElPKCS11KeyObject)
                {
                    try
                    {
                        this.AddKeyContext(SessionInfo, SessionInfo[i]);
                    }
                    catch (System.Exception E)
                    {
                        if (SBBaseClasses.__Global.DefaultExceptionHandler(E, this.InternalObjectID))
                            throw;
                    }
                }
            }
        }

        /// <summary>
        /// Refreshes handles in existing contexts without rebuilding them. The n-th certificate
        /// object of the session is paired with FCtxList[n] and the n-th key object with
        /// FKeyCtxList[n]. Because the pairing is by position only, it stays correct only while
        /// both lists hold this session's entries in the order RefreshCertificateContexts created
        /// them.
        /// </summary>
        public void UpdateCertificateContexts(SBPKCS11Base.TElPKCS11SessionInfo SessionInfo)
        {
            int CertCnt = 0;
            int KeyCnt = 0;
            for (int i = 0; i <= SessionInfo.ObjectCount - 1; i++)
            {
                if ((CertCnt < FCtxList.Count) && (SessionInfo[i] is SBPKCS11Base.TElPKCS11X509CertificateObject))
                {
                    TElPKCS11StgCtx Ctx = FCtxList[CertCnt] as TElPKCS11StgCtx;
                    Ctx.Handle = SessionInfo[i].Handle;
                    bool PrivKeySet = false;
                    byte[] ID = GetObjectID(Ctx.Session.Handle, Ctx.Handle);
                    byte[] Subject = SBPKCS11Base.TElPKCS11Utils.GetBufferTypeAttribute(FModule, Ctx.Session.Handle, Ctx.Handle, CKA_SUBJECT, SBUtils.__Global.EmptyArray());
                    // The same matching as UpdateCertificate: first the private key, then the
                    // public key, each found by subject, ID or label; handles go onto the
                    // certificate's key material only when the certificate has already been
                    // parsed.
                    if (((ID != null) && (ID.Length > 0)) || ((Subject != null) && (Subject.Length > 0)) || ((Ctx.FObjectLabel != null) && (Ctx.FObjectLabel.Length > 0)))
                    {
                        /* first, search for a private key object */
                        SBPKCS11Base.TElPKCS11Object KeyObj = Ctx.Session.GetObjectBySubjectLabelOrID(SBPKCS11Base.TSBPKCS11ObjectType.otPrivateKey, Subject, ID, (this.PKCS11Options & 32) == 32, Ctx.FObjectLabel);
                        if (KeyObj != null)
                        {
                            if ((Ctx.Cert != null) && (Ctx.Cert.KeyMaterial != null))
                            {
                                Ctx.Cert.KeyMaterial.KeyHandle = KeyObj.Handle;
                                Ctx.Cert.KeyMaterial.SessionHandle = Ctx.Session.Handle;
                            }
                            PrivKeySet = true;
                            Ctx.PrivKeyHandle = KeyObj.Handle;
                            try
                            {
                                // Key type is taken only from a 4-byte attribute value; storage
                                // errors with codes 106 or 17 are swallowed, as in
                                // UpdateCertificate.
                                byte[] KeyTypeBuf = SBPKCS11Base.TElPKCS11Utils.GetObjectAttribute(this.Module, Ctx.Session.Handle, Ctx.PrivKeyHandle, CKA_KEY_TYPE);
                                if ((KeyTypeBuf != null) && (KeyTypeBuf.Length == 4))
                                    Ctx.KeyType = (uint)System.BitConverter.ToInt32(KeyTypeBuf, 0);
                            }
                            catch (SBCustomCertStorage.EElCertStorageError E)
                            {
                                if ((E.ErrorCode != 106) && (E.ErrorCode != 17))
                                    throw;
                            }
                        }
                        /* then, the public key object */
                        KeyObj = Ctx.Session.GetObjectBySubjectLabelOrID(SBPKCS11Base.TSBPKCS11ObjectType.otPublicKey, Subject, ID, (this.PKCS11Options & 32) == 32, Ctx.FObjectLabel);
                        if (KeyObj != null)
                        {
                            Ctx.PubKeyHandle = KeyObj.Handle;
                            if (!PrivKeySet && (Ctx.Cert != null) && (Ctx.Cert.KeyMaterial != null))
                            {
                                Ctx.Cert.KeyMaterial.KeyHandle = KeyObj.Handle;
                                Ctx.Cert.KeyMaterial.SessionHandle = Ctx.Session.Handle;
                            }
                        }
                    }
                    CertCnt++;
                }
                if ((KeyCnt < FKeyCtxList.Count) && (SessionInfo[i] is SBPKCS11Base.TElPKCS11KeyObject))
                {
                    TElPKCS11StgCtx Ctx = FKeyCtxList[KeyCnt] as TElPKCS11StgCtx;
                    SBPKCS11Base.TElPKCS11Object KeyObj = SessionInfo[i];
                    if (KeyObj is SBPKCS11Base.TElPKCS11SecretKeyObject)
                    {
                        // Secret keys get both the session and key handle again; public and
                        // private keys get the key handle, plus the public key handle for public
                        // key objects, matching what AddKeyContext set originally.
                        Ctx.Key.CryptoKey.SetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_PKCS11_SESSION_HANDLE, SBCryptoProvUtils.__Global.GetBufferFromInt64((Int64)SessionInfo.Handle));
                        Ctx.Key.CryptoKey.SetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_PKCS11_KEY_HANDLE, SBCryptoProvUtils.__Global.GetBufferFromInt64((Int64)KeyObj.Handle));
                    }
                    else if ((KeyObj is SBPKCS11Base.TElPKCS11PublicKeyObject) || (KeyObj is SBPKCS11Base.TElPKCS11PrivateKeyObject))
                    {
                        Ctx.Key.CryptoKey.SetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_PKCS11_KEY_HANDLE, SBCryptoProvUtils.__Global.GetBufferFromInt64((Int64)KeyObj.Handle));
                        if (KeyObj is SBPKCS11Base.TElPKCS11PublicKeyObject)
                            Ctx.Key.CryptoKey.SetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_PKCS11_PUBKEY_HANDLE, SBCryptoProvUtils.__Global.GetBufferFromInt64((Int64)KeyObj.Handle));
                    }
                    KeyCnt++;
                }
            }
        }

        /// <summary>
        /// Deletes a certificate with its bound private and public key objects from the token, then
        /// frees its context and marks chains for rebuilding. Every remaining certificate is parsed
        /// again so that key bindings and BelongsTo reflect the new token contents; errors there go
        /// to DefaultExceptionHandler. Later certificate indexes shift down by one.
        /// </summary>
        public override void Remove(int Index)
        {
            if (!FOpened)
                throw new SBCustomCertStorage.EElCertStorageError(88104, "PKCS#11 storage is not opened");
            if ((Index < 0) || (Index > FCtxList.Count - 1))
                throw new SBCustomCertStorage.EElCertStorageError(88104, "Index out of bounds");
            FSharedResource.WaitToWrite();
            try
            {
                /* find corresponding session and key objects and remove them from the token*/
                TElPKCS11StgCtx Ctx = FCtxList[Index] as TElPKCS11StgCtx;
                SBPKCS11Base.TElPKCS11SessionInfo Session = Ctx.Session;
                if (Ctx.PrivKeyHandle != CK_INVALID_HANDLE)
                    Session.RemoveObjectByHandle(Ctx.PrivKeyHandle);
                if (Ctx.PubKeyHandle != CK_INVALID_HANDLE)
                    Session.RemoveObjectByHandle(Ctx.PubKeyHandle);
                // The certificate object is removed last, after both key objects that were bound
                // to it.
                Session.RemoveObjectByHandle(Ctx.Handle);
                FCtxList.Remove(Ctx);
                object __temp_object1 = Ctx;
                SBUtils.__Global.FreeAndNil(ref __temp_object1);
                Ctx = (TElPKCS11StgCtx)__temp_object1;
                FRebuildChains = true;
                /* update all contexts, so BelongsTo would be updated properly */
                try
                {
                    for (int i = 0; i <= FCtxList.Count - 1; i++)
                        this.UpdateCertificate(FCtxList[i] as TElPKCS11StgCtx);
                }
                catch (System.Exception E)
                {
                    if (SBBaseClasses.__Global.DefaultExceptionHandler(E, this.InternalObjectID))
                        throw;
                }
            }
            finally
            {
                FSharedResource.Done();
            }
        }

        /// <summary>
        /// Deletes every valid handle of a key context from the token and frees the context; later
        /// key indexes shift down by one. Certificate contexts that referenced the same key objects
        /// are not updated here.
        /// </summary>
        public void RemoveKey(int Index)
        {
            if (!FOpened)
                throw new SBCustomCertStorage.EElCertStorageError(88104, "PKCS#11 storage is not opened");
            if ((Index < 0) || (Index > FKeyCtxList.Count - 1))
                throw new SBCustomCertStorage.EElCertStorageError(88104, "Index out of bounds");
            FSharedResource.WaitToWrite();
            try
            {
                /* find corresponding session and key objects and remove them from the token*/
                TElPKCS11StgCtx Ctx = FKeyCtxList[Index] as TElPKCS11StgCtx;
                SBPKCS11Base.TElPKCS11SessionInfo Session = Ctx.Session;
                if (Ctx.PrivKeyHandle != CK_INVALID_HANDLE)
                    Session.RemoveObjectByHandle(Ctx.PrivKeyHandle);
                if (Ctx.PubKeyHandle != CK_INVALID_HANDLE)
                    Session.RemoveObjectByHandle(Ctx.PubKeyHandle);
                if (Ctx.Handle != CK_INVALID_HANDLE)
                    Session.RemoveObjectByHandle(Ctx.Handle);
                FKeyCtxList.Remove(Ctx);
                object __temp_object1 = Ctx;
                SBUtils.__Global.FreeAndNil(ref __temp_object1);
                Ctx = (TElPKCS11StgCtx)__temp_object1;
            }
            finally
            {
                FSharedResource.Done();
            }
        }

        /// <summary>
        /// Adds a raw object to session 0 and returns its flat index.
        /// </summary>
        public int AddObject(SBPKCS11Base.TSBPKCS11ObjectType ObjectType, bool Token, bool Private, bool Modifiable, SBPKCS11Base.TElPKCS11AttributeList Attributes)
        {
            int result = this.AddObject(0, ObjectType, Token, Private, Modifiable, Attributes);
            return result;
        }

        /// <summary>
        /// Creates an object in one session and turns its session-local index into a flat index by
        /// adding the object counts of all earlier sessions. With sessions of 3 and 4 objects, a
        /// new object at local index 4 in session 1 gets flat index 7.
        /// </summary>
        public int AddObject(int SessionIndex, SBPKCS11Base.TSBPKCS11ObjectType ObjectType, bool Token, bool Private, bool Modifiable, SBPKCS11Base.TElPKCS11AttributeList Attributes)
        {
            int Delta = 0;
            int i;
            for (i = 0; i <= SessionIndex - 1; i++)
                Delta += (FSessionList[i] as SBPKCS11Base.TElPKCS11SessionInfo).ObjectCount;
            SBPKCS11Base.TElPKCS11SessionInfo Sess = FSessionList[SessionIndex] as SBPKCS11Base.TElPKCS11SessionInfo;
            i = Sess.AddObject(ObjectType, Token, Private, Modifiable, Attributes);
            int result = Delta + i;
            return result;
        }

        /// <summary>
        /// Removes the object at a flat index. A certificate object also loses its context, so
        /// Count drops with it; key contexts are not touched. Later flat indexes shift down by one.
        /// </summary>
        public void RemoveObject(int Index)
        {
            if (Index >= this.GetObjectCount())
                throw new SBPKCS11Base.EElPKCS11Error("Index out of bounds");
            int i, j;
            int cnt = 0;
            for (i = 0; i <= FSessionList.Count - 1; i++)
            {
                SBPKCS11Base.TElPKCS11SessionInfo Info = FSessionList[i] as SBPKCS11Base.TElPKCS11SessionInfo;
                bool Exit = false;
                for (j = 0; j <= Info.ObjectCount - 1; j++)
                {
                    if (cnt == Index)
                    {
                        if (Info[j] is SBPKCS11Base.TElPKCS11X509CertificateObject)
                            this.RemoveCertContext(Info, Info[j].Handle);
                        Info.RemoveObject(j);
                        Exit = true;
                        break;
                    }
                    else
                        cnt++;
                }
                if (Exit)
                    break;
            }
        }

        /// <summary>
        /// Same as the index form but finds the object by reference across all sessions, and raises
        /// an error when no session holds it.
        /// </summary>
        public void RemoveObject(SBPKCS11Base.TElPKCS11Object Obj)
        {
            int i, j;
            SBPKCS11Base.TElPKCS11SessionInfo Info;
            bool Exit = false;
            for (i = 0; i <= FSessionList.Count - 1; i++)
            {
                Info = FSessionList[i] as SBPKCS11Base.TElPKCS11SessionInfo;
                for (j = 0; j <= Info.ObjectCount - 1; j++)
                {
                    if (Info[j] == Obj)
                    {
                        if (Info[j] is SBPKCS11Base.TElPKCS11X509CertificateObject)
                            this.RemoveCertContext(Info, Info[j].Handle);
                        Info.RemoveObject(j);
                        Exit = true;
                        break;
                    }
                }
                if (Exit)
                    break;
            }
            if (!Exit)
                throw new SBPKCS11Base.EElPKCS11Error("Object not found");
        }

        /// <summary>
        /// Removes every object in every session, one at a time from flat index 0, until the count
        /// reaches zero.
        /// </summary>
        public void ClearObjects()
        {
            while (this.ObjectCount > 0)
                this.RemoveObject(0);
        }

        /// <summary>
        /// Copies an object inside the session that owns it and returns the copy's flat index: the
        /// copy's local index plus the object counts of all sessions before the owning one. A
        /// copied certificate also gets an unparsed context.
        /// </summary>
        public int CopyObject(int Index, bool Token, bool Private, bool Modifiable, SBPKCS11Base.TElPKCS11AttributeList Attributes)
        {
            SBPKCS11Base.TElPKCS11Object Src = this.get_Objects(Index);
            SBPKCS11Base.TElPKCS11Object Obj;
            int i, j, k;
            SBPKCS11Base.TElPKCS11SessionInfo Info = Src.Session;
            j = Info.CopyObject(Src, Token, Private, Modifiable, Attributes);
            Obj = Info[j];
            if (Obj is SBPKCS11Base.TElPKCS11X509CertificateObject)
                this.AddCertContext(Info, Obj as SBPKCS11Base.TElPKCS11X509CertificateObject);
            k = 0;
            for (i = 0; i <= FSessionList.Count - 1; i++)
            {
                if (FSessionList[i] as SBPKCS11Base.TElPKCS11SessionInfo == Info)
                    break;
                else
                    k += (FSessionList[i] as SBPKCS11Base.TElPKCS11SessionInfo).ObjectCount;
            }
            int result = k + j;
            return result;
        }

        public int CopyObject(SBPKCS11Base.TElPKCS11Object Obj, bool Token, bool Private, bool Modifiable, SBPKCS11Base.TElPKCS11AttributeList Attributes)
        {
            int i, j, k;
            SBPKCS11Base.TElPKCS11SessionInfo Info = Obj.Session;
            j = Info.CopyObject(Obj, Token, Private, Modifiable, Attributes);
            SBPKCS11Base.TElPKCS11Object Obj2 = Info[j];
            if (Obj2 is SBPKCS11Base.TElPKCS11X509CertificateObject)
                this.AddCertContext(Info, Obj2 as SBPKCS11Base.TElPKCS11X509CertificateObject);
            k = 0;
            for (i = 0; i <= FSessionList.Count - 1; i++)
            {
                if (FSessionList[i] as SBPKCS11Base.TElPKCS11SessionInfo == Info)
                    break;
                else
                    k += (FSessionList[i] as SBPKCS11Base.TElPKCS11SessionInfo).ObjectCount;
            }
            int result = k + j;
            return result;
        }

        /// <summary>
        /// Returns the token objects behind a certificate. GetCertificates runs first so the
        /// private and public key handles are resolved. Any handle that does not resolve to the
        /// expected object type gives null in that output.
        /// </summary>
        public void GetObjects(int CertIndex, ref SBPKCS11Base.TElPKCS11X509CertificateObject CertObject, ref SBPKCS11Base.TElPKCS11PrivateKeyObject PrivKeyObject, ref SBPKCS11Base.TElPKCS11PublicKeyObject PubKeyObject)
        {
            this.GetCertificates(CertIndex);
            TElPKCS11StgCtx Ctx = FCtxList[CertIndex] as TElPKCS11StgCtx;
            SBPKCS11Base.TElPKCS11Object CObj = Ctx.Session.GetObjectByHandle(Ctx.Handle);
            SBPKCS11Base.TElPKCS11Object KObj = Ctx.Session.GetObjectByHandle(Ctx.PrivKeyHandle);
            SBPKCS11Base.TElPKCS11Object PObj = Ctx.Session.GetObjectByHandle(Ctx.PubKeyHandle);
            if (CObj is SBPKCS11Base.TElPKCS11X509CertificateObject)
                CertObject = CObj as SBPKCS11Base.TElPKCS11X509CertificateObject;
            else
                CertObject = null;
            if (KObj is SBPKCS11Base.TElPKCS11PrivateKeyObject)
                PrivKeyObject = KObj as SBPKCS11Base.TElPKCS11PrivateKeyObject;
            else
                PrivKeyObject = null;
            if (PObj is SBPKCS11Base.TElPKCS11PublicKeyObject)
                PubKeyObject = PObj as SBPKCS11Base.TElPKCS11PublicKeyObject;
            else
                PubKeyObject = null;
        }

        /// <summary>
        /// With csioAuto, token property 1 selects key-first, else property 5 selects
        /// public-key-first, else the certificate goes first; any fixed setting is returned
        /// unchanged.
        /// </summary>
        internal TSBPKCS11CertStorageImportOrder DetermineImportOrder(SBPKCS11Base.TElPKCS11SessionInfo Sess)
        {
            TSBPKCS11CertStorageImportOrder result;
            if (FImportOrder == TSBPKCS11CertStorageImportOrder.csioAuto)
            {
                if (Sess.get_TokenProps(1))
                    result = TSBPKCS11CertStorageImportOrder.csioKeyFirst;
                else if (Sess.get_TokenProps(5))
                    result = TSBPKCS11CertStorageImportOrder.csioPublicKeyFirst;
                else
                    result = TSBPKCS11CertStorageImportOrder.csioCertificateFirst;
            }
            else
                result = FImportOrder;
            return result;
        }

        /// <summary>
        /// Exposed as the "Certificates" indexer; reading an entry may parse the certificate and
        /// contact the token.
        /// </summary>
        [System.Runtime.CompilerServices.IndexerName("Certificates")]
        public SBX509.TElX509Certificate this[int Index]
        {   
            get
            {
                return GetCertificates(Index);
            }

        }

        [System.Runtime.CompilerServices.SpecialName]
        public SBCustomCrypto.TElKeyMaterial get_Keys(int Index)
        {
            return GetKeys(Index);
        }

        [System.Runtime.CompilerServices.SpecialName]
        public byte[] get_KeyIDs(int Index)
        {
            return GetKeyID(Index);
        }

        [System.Runtime.CompilerServices.SpecialName]
        public void set_KeyIDs(int Index, byte[] value)
        {
            SetKeyID(Index, value);
        }

        [System.Runtime.CompilerServices.SpecialName]
        public SBPKCS11Base.TElPKCS11SessionInfo get_Session(int Index)
        {
            return GetSession(Index);
        }

        [System.Runtime.CompilerServices.SpecialName]
        public SBPKCS11Base.TElPKCS11Object get_Objects(int Index)
        {
            return GetPKCS11Object(Index);
        }


        /// <summary>
        /// Number of certificate contexts; each is a valid index for the Certificates indexer.
        /// </summary>
        public int Count
        {
            get
            {
                return GetCount();
            }
        }

        public int KeyCount
        {
            get
            {
                int result = this.GetKeyCount();
                return result;
            }
        }

        public int ObjectCount
        {
            get
            {
                int result = this.GetObjectCount();
                return result;
            }
        }

        public int SessionCount
        {
            get
            {
                int result = this.GetSessionCount();
                return result;
            }
        }

        public byte[] UniqueID
        {
            get
            {
                return FUniqueID;
            }
        }

        public SBPKCS11Base.TElPKCS11Module Module
        {
            get
            {
                return FModule;
            }
        }

        public bool Opened
        {
            get
            {
                return FOpened;
            }
        }

        /// <summary>
        /// Boolean view of ThreadingMode, read by Open when the module is loaded.
        /// </summary>
        public bool TrySingleThreadedMode
        {
            get
            {
                bool result = this.GetTrySingleThreadedMode();
                return result;
            }

            set
            {
                this.SetTrySingleThreadedMode(value);
            }

        }

        public SBPKCS11Base.TSBPKCS11ThreadingMode ThreadingMode
        {
            get
            {
                return FThreadingMode;
            }

            set
            {
                FThreadingMode = value;
            }

        }

        public bool MonitorSlotEvents
        {
            get
            {
                bool result = this.GetMonitorSlotEvents();
                return result;
            }

            set
            {
                this.SetMonitorSlotEvents(value);
            }

        }

        /// <summary>
        /// Setting this while open restarts or stops the monitor thread at once; while closed it
        /// takes effect at the next Open.
        /// </summary>
        public SBPKCS11Base.TSBPKCS11SlotEventMonitoringMode SlotEventMonitoringMode
        {
            get
            {
                return FSlotEventMonitoringMode;
            }

            set
            {
                this.SetSlotEventMonitoringMode(value);
            }

        }

        /// <summary>
        /// Read only when a monitor thread is created, so a new delay applies after the next
        /// restart.
        /// </summary>
        public int SlotEventMonitoringDelay
        {
            get
            {
                return FSlotEventMonitoringDelay;
            }

            set
            {
                FSlotEventMonitoringDelay = value;
            }

        }

        public bool SynchronizeGUI
        {
            get
            {
                return FSynchronizeGUI;
            }

            set
            {
                FSynchronizeGUI = value;
            }

        }

        /// <summary>
        /// Setting a different name closes an open storage; Open then loads the new module.
        /// </summary>
        public string DLLName
        {
            get
            {
                return FDLLName;
            }

            set
            {
                this.SetDLLName(value);
            }

        }

        /// <summary>
        /// A provider set after Open is used by sessions opened afterwards, but does not get the
        /// DLL path that Open wrote.
        /// </summary>
        public SBCryptoProv.TElCustomCryptoProvider CryptoProvider
        {
            get
            {
                return FCryptoProvider;
            }

            set
            {
                this.SetCryptoProvider(value);
            }

        }

        /// <summary>
        /// No side effects on set; each bit is read when the call that uses it runs.
        /// </summary>
        public int PKCS11Options
        {
            get
            {
                return FPKCS11Options;
            }

            set
            {
                FPKCS11Options = value;
            }

        }

        public SBPKCS11Base.TSBPKCS11TokenAccessMode TokenAccessMode
        {
            get
            {
                return FTokenAccessMode;
            }

            set
            {
                FTokenAccessMode = value;
            }

        }

        public TSBPKCS11CertStorageImportOrder ImportOrder
        {
            get
            {
                return FImportOrder;
            }

            set
            {
                FImportOrder = value;
            }

        }

        public SBPKCS11Base.TElPKCS11NSSParams NSSParams
        {
            get
            {
                return FNSSParams;
            }
        }

        /// <summary>
        /// The platform values matter only when Open loads the module; attribute lists built later
        /// use the loaded module's own values.
        /// </summary>
        public int PlatformPointerSize
        {
            get
            {
                return FPlatformPointerSize;
            }

            set
            {
                FPlatformPointerSize = value;
            }

        }

        public int PlatformLongIntSize
        {
            get
            {
                return FPlatformLongIntSize;
            }

            set
            {
                FPlatformLongIntSize = value;
            }

        }

        public int PlatformAlignment
        {
            get
            {
                return FPlatformAlignment;
            }

            set
            {
                FPlatformAlignment = value;
            }

        }

        public bool PlatformAnsiCPaddingMode
        {
            get
            {
                return FPlatformAnsiCPaddingMode;
            }

            set
            {
                FPlatformAnsiCPaddingMode = value;
            }

        }

        /// <summary>
        /// Raised from DoNotification, which HandleNotification calls when the module reports an
        /// event for a session of this storage.
        /// </summary>
        public event SBPKCS11Base.TElPKCSNotifyEvent OnNotification
        {
            add
            {
                FOnNotification = (SBPKCS11Base.TElPKCSNotifyEvent)Delegate.Combine(FOnNotification, value);
            }

            remove
            {
                FOnNotification = (SBPKCS11Base.TElPKCSNotifyEvent)Delegate.Remove(FOnNotification, value);
            }

        }

        /// <summary>
        /// Raised from HandleSlotEvent on the monitoring thread's callback; the slot argument is
        /// null when the slot ID is unknown to the module.
        /// </summary>
        public event SBPKCS11Base.TElPKCSSlotEventEvent OnSlotEvent
        {
            add
            {
                FOnSlotEvent = (SBPKCS11Base.TElPKCSSlotEventEvent)Delegate.Combine(FOnSlotEvent, value);
            }

            remove
            {
                FOnSlotEvent = (SBPKCS11Base.TElPKCSSlotEventEvent)Delegate.Remove(FOnSlotEvent, value);
            }

        }

    }
}
