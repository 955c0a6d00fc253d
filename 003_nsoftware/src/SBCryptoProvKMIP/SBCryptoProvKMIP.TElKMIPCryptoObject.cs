/*
 * Represents an object stored on a KMIP server inside the generic crypto-provider object model.
 * The object is tied to a server-side unique identifier, and reads, attribute edits, size queries
 * and destruction are forwarded to the session held by the owning provider. BindUniqueIdentifier,
 * reached through SetObjectProp, reads the server object to class it as certificate or data and
 * loads its "Object Group" attribute into FKeyID. PutData registers a new certificate and keeps
 * the identifier the server hands back. When no identifier is bound, most calls do nothing or
 * return an empty result.
 */
using System;
using System.IO;

namespace SBCryptoProvKMIP
{
    internal class TElKMIPCryptoObject : SBCryptoProv.TElCustomCryptoObject
    {
        public class MetaClass : SBCryptoProv.TElCustomCryptoObject.MetaClass
        {
            public static readonly MetaClass Instance = new MetaClass();
            protected internal MetaClass() : base() { }

            public override Type ActualType()
            {
                return typeof(TElKMIPCryptoObject);
            }

            public override object @new(SBCryptoProv.TElCustomCryptoProvider CryptoProvider)
            {
                return new TElKMIPCryptoObject(CryptoProvider);
            }
        }

        /// <summary>
        /// Server identifier of the bound object, also returned as the object handle; an empty
        /// string means nothing is bound.
        /// </summary>
        protected internal string FUniqueIdentifier;
        /// <summary>
        /// cotCert, cotData or cotUnknown; set by BindUniqueIdentifier and cleared by Reset and
        /// DestroyObject. PutData depends on it being cotCert.
        /// </summary>
        protected internal TSBKMIPCryptoObjectType FObjectClass;
        /// <summary>
        /// Holds the "Object Group" attribute read at bind time. It is returned as the ID property
        /// and passed as the group when a certificate is registered.
        /// </summary>
        protected internal byte[] FKeyID;

        protected internal override bool GetIsExportable()
        {
            bool result = true;
            return result;
        }

        protected internal override bool GetIsPersistent()
        {
            bool result = true;
            return result;
        }

        protected internal override string GetObjectHandle()
        {
            string result = FUniqueIdentifier;
            return result;
        }

        /// <summary>
        /// The size comes from the server each time through ComputeStoredLength, so every call
        /// costs a read request; unbound objects report 0.
        /// </summary>
        protected internal override long GetSize()
        {
            long result;
            if (!SBStrUtils.__Global.StringIsEmpty(FUniqueIdentifier))
            {
                result = ComputeStoredLength(FUniqueIdentifier);
            }
            else
            {
                result = 0L;
            }
            return result;
        }

        protected internal void SetKeyContainer(SBCryptoProv.TElCustomCryptoKeyContainer Container)
        {
            FKeyContainer = Container;
        }

        protected internal void DestroyObject()
        {
            if (SBStrUtils.__Global.StringIsEmpty(FUniqueIdentifier))
            {
                return;
            }
            // The object is deactivated first if it is active, because KMIP does not allow an
            // object in the Active state to be destroyed.
            var session = (FCryptoProvider as TElKMIPCryptoProvider).FKMIPSession as TElKMIPSession;
            session.DeactivateObjectIfActive(FUniqueIdentifier);
            session.DestroyObject(FUniqueIdentifier);
            // Only the identifier and class are cleared here; FKeyID keeps its old value until the
            // next Reset.
            FUniqueIdentifier = "";
            FObjectClass = TSBKMIPCryptoObjectType.cotUnknown;
        }

        public TElKMIPCryptoObject(SBCryptoProv.TElCustomCryptoProvider CryptoProvider) : base(CryptoProvider)
        {
            Reset();
        }

        /// <summary>
        /// The copy is created by the provider from Params and receives only the identifier and
        /// class, not FKeyID or the key container. The clone therefore refers to the same server
        /// object rather than copying its data.
        /// </summary>
        public override SBCryptoProv.TElCustomCryptoObject Clone(SBCryptoProv.TElCPParameters Params = null)
        {
            TElKMIPCryptoObject result;
            SBCryptoProv.TElCustomCryptoObject tempResult = CryptoProvider.CreateObject(Params);
            result = tempResult as TElKMIPCryptoObject;
            result.FUniqueIdentifier = FUniqueIdentifier;
            result.FObjectClass = FObjectClass;
            return tempResult;
        }

        public override void Clear()
        {
            Reset();
        }

        /// <summary>
        /// Called from the constructor, Clear and BindUniqueIdentifier, so these three fields are
        /// always cleared together.
        /// </summary>
        public override void Reset()
        {
            FUniqueIdentifier = "";
            FObjectClass = TSBKMIPCryptoObjectType.cotUnknown;
            SBUtils.__Global.SetLength(ref FKeyID, 0);
        }

        /// <summary>
        /// Persistentiate, Update and Commit do nothing, since every change is sent to the server
        /// at once through session calls.
        /// </summary>
        public override void Persistentiate(SBCryptoProv.TElCPParameters Params = null)
        {
        }

        public override void Update(SBCryptoProv.TElCPParameters Params = null)
        {
        }

        public override void Commit(SBCryptoProv.TElCPParameters Params = null)
        {
        }

        /// <summary>
        /// All properties here are answered from local fields without a server request. The ID
        /// property returns the FKeyID array itself, not a copy. An unknown PropID yields Default.
        /// </summary>
        public override byte[] GetObjectProp(byte[] PropID, byte[] Default = null)
        {
            byte[] result;
            if (SBBufferUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_OBJPROP_KMIP_UNIQUEIDENTIFIER))
            {
                result = SBUtils.__Global.BytesOfString(FUniqueIdentifier);
            }
            else
            {
                if (SBBufferUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_OBJPROP_OBJECT_TYPE))
                {
                    if (FObjectClass == TSBKMIPCryptoObjectType.cotData)
                    {
                        result = SBCryptoProv.__Global.SB_OBJTYPE_DATA;
                    }
                    else if (FObjectClass == TSBKMIPCryptoObjectType.cotCert)
                    {
                        result = SBCryptoProv.__Global.SB_OBJTYPE_X509CERTIFICATE;
                    }
                    else
                    {
                        result = SBCryptoProv.__Global.SB_OBJTYPE_UNKNOWN;
                    }
                }
                else if (SBBufferUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_OBJPROP_ID))
                {
                    result = FKeyID;
                }
                else
                {
                    result = Default;
                }
            }
            return result;
        }

        /// <summary>
        /// Only the unique identifier property is accepted and other IDs are silently ignored. An
        /// empty value leaves the current binding untouched, because BindUniqueIdentifier returns
        /// early.
        /// </summary>
        public override void SetObjectProp(byte[] PropID, byte[] Value)
        {
            if (SBBufferUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_OBJPROP_KMIP_UNIQUEIDENTIFIER))
            {
                BindUniqueIdentifier(SBUtils.__Global.StringOfBytes(Value));
            }
        }

        /// <summary>
        /// AProtected is never changed. An unbound object returns null rather than Default; a bound
        /// one lets the session decide when to fall back to Default.
        /// </summary>
        public override byte[] GetObjectAttribute(byte[] AttrID, ref bool AProtected, byte[] Default = null)
        {
            byte[] result = null;
            if (SBStrUtils.__Global.StringIsEmpty(FUniqueIdentifier))
            {
                return result;
            }
            var session = (FCryptoProvider as TElKMIPCryptoProvider).FKMIPSession as TElKMIPSession;
            result = session.GetAttributeValue(FUniqueIdentifier, AttrID, Default);
            return result;
        }

        public override void SetObjectAttribute(byte[] AttrID, byte[] AttrValue, bool AProtected)
        {
            if (SBStrUtils.__Global.StringIsEmpty(FUniqueIdentifier))
            {
                return;
            }
            var session = (FCryptoProvider as TElKMIPCryptoProvider).FKMIPSession as TElKMIPSession;
            // The attribute is added or edited on the server directly, with nothing cached
            // locally.
            session.AddEditAttribute(FUniqueIdentifier, AttrID, AttrValue);
        }

        /// <summary>
        /// Returns a copy of the server data. Secret data yields bytes only when its key value is
        /// plaintext. An unbound object, one of another class, or one whose value does not match a
        /// case returns an empty array.
        /// </summary>
        public override byte[] GetData()
        {
            byte[] result = SBUtils.__Global.EmptyArray();
            if ((!SBStrUtils.__Global.StringIsEmpty(FUniqueIdentifier)) && (FObjectClass == TSBKMIPCryptoObjectType.cotCert || FObjectClass == TSBKMIPCryptoObjectType.cotData))
            {
                var session = (FCryptoProvider as TElKMIPCryptoProvider).FKMIPSession as TElKMIPSession;
                SBKMIPCommon.TElKMIPObject obj = session.ReadObject(FUniqueIdentifier);
                if (obj is SBKMIPCommon.TElKMIPCertificateObject)
                {
                    result = SBBufferUtils.__Global.CloneArray((obj as SBKMIPCommon.TElKMIPCertificateObject).CertificateValue);
                }
                else if (obj is SBKMIPCommon.TElKMIPSecretDataObject)
                {
                    SBKMIPCommon.TElKMIPKeyValue kv = (obj as SBKMIPCommon.TElKMIPSecretDataObject).KeyBlock.KeyValue;
                    if (kv is SBKMIPCommon.TElKMIPBasePlaintextKeyValue)
                    {
                        result = SBBufferUtils.__Global.CloneArray((kv as SBKMIPCommon.TElKMIPPlaintextKeyValue).KeyMaterial);
                    }
                }
                else if (obj is SBKMIPCommon.TElKMIPOpaqueObject)
                {
                    result = SBBufferUtils.__Global.CloneArray((obj as SBKMIPCommon.TElKMIPOpaqueObject).DataValue);
                }
            }
            return result;
        }

        public override void GetData(Stream Stream)
        {
            // The temporary copy is released after writing, even if the write throws.
            byte[] b = GetData();
            try
            {
                Stream.Write(b, 0, b != null ? b.Length : 0);
            }
            finally
            {
                SBUtils.__Global.ReleaseArray(ref b);
            }
        }

        public override void PutData(Stream Data)
        {
            byte[] buf = null;
            // The buffer is sized from the stream's reported size, and the loop keeps reading
            // until it is full or Read returns 0. If the stream holds fewer bytes than reported,
            // only the bytes actually read (total) are passed on.
            SBUtils.__Global.SetLength(ref buf, (int)SBStreams.__Global.StreamSize(Data));
            try
            {
                int len = buf != null ? buf.Length : 0;
                int total = 0;
                int n;
                while (total < len && (n = Data.Read(buf, total, len - total)) > 0)
                {
                    total += n;
                }
                PutData(buf, 0, total);
            }
            finally
            {
                SBUtils.__Global.ReleaseArray(ref buf);
            }
        }

        /// <summary>
        /// Only an object bound to a certificate can take data. A new X.509 certificate object is
        /// registered under FKeyID as its group, and the identifier the server assigns overwrites
        /// FUniqueIdentifier through the ref argument. FObjectClass stays cotCert, so the object is
        /// then bound to the new entry.
        /// </summary>
        public override void PutData(byte[] Data, int StartIndex, int Count)
        {
            if (FObjectClass == TSBKMIPCryptoObjectType.cotCert)
            {
                TElKMIPSession session = ((FCryptoProvider as TElKMIPCryptoProvider).FKMIPSession as TElKMIPSession);
                SBKMIPCommon.TElKMIPCertificateObject obj = new SBKMIPCommon.TElKMIPCertificateObject();
                try
                {
                    obj.CertificateType = CertificateType.X_509;
                    obj.CertificateValue = SBBufferUtils.__Global.CloneArray(Data, StartIndex, Count);
                    session.RegisterObject(obj, FKeyID, ref FUniqueIdentifier);
                }
                finally
                {
                    // The request object is freed whether or not registration succeeds. It is only
                    // a carrier for the request.
                    object objRef = obj;
                    SBUtils.__Global.FreeAndNil(ref objRef);
                    obj = objRef as SBKMIPCommon.TElKMIPCertificateObject;
                }
            }
            else
            {
                // Data objects and unbound objects cannot be written; this throws error 88124.
                throw new EElKMIPCryptoProviderError(88124, "Cannot change object");
            }
        }

        public override SBCryptoProv.TElCustomCryptoObject.MetaClass GetMetaClass()
        {
            return MetaClass.Instance;
        }

        /// <summary>
        /// For certificates and opaque objects the result is the stored byte length, or 0 if the
        /// value is null. For secret data it is the key block's cryptographic length, which is not
        /// a byte count. Any other object type gives 0.
        /// </summary>
        internal int ComputeStoredLength(string UniqueIdentifier)
        {
            int result;
            if (!SBStrUtils.__Global.StringIsEmpty(UniqueIdentifier))
            {
                var session = (FCryptoProvider as TElKMIPCryptoProvider).FKMIPSession as TElKMIPSession;
                SBKMIPCommon.TElKMIPObject obj = session.ReadObject(UniqueIdentifier);
                if (obj is SBKMIPCommon.TElKMIPCertificateObject)
                {
                    result = (obj as SBKMIPCommon.TElKMIPCertificateObject).CertificateValue != null ? (obj as SBKMIPCommon.TElKMIPCertificateObject).CertificateValue.Length : 0;
                }
                else if (obj is SBKMIPCommon.TElKMIPSecretDataObject)
                {
                    result = (obj as SBKMIPCommon.TElKMIPSecretDataObject).KeyBlock.CryptographicLength;
                }
                else if (obj is SBKMIPCommon.TElKMIPOpaqueObject)
                {
                    result = (obj as SBKMIPCommon.TElKMIPOpaqueObject).DataValue != null ? (obj as SBKMIPCommon.TElKMIPOpaqueObject).DataValue.Length : 0;
                }
                else
                {
                    result = 0;
                }
            }
            else
            {
                result = 0;
            }
            return result;
        }

        /// <summary>
        /// Reset runs before the server read. If the identifier names some other kind of object,
        /// such as a symmetric key, no branch matches and the object is left unbound with
        /// cotUnknown.
        /// </summary>
        internal void BindUniqueIdentifier(string UniqueIdentifier)
        {
            if (SBStrUtils.__Global.StringIsEmpty(UniqueIdentifier))
            {
                return;
            }
            Reset();
            var session = (FCryptoProvider as TElKMIPCryptoProvider).FKMIPSession as TElKMIPSession;
            SBKMIPCommon.TElKMIPObject obj = session.ReadObject(UniqueIdentifier);
            if (obj is SBKMIPCommon.TElKMIPCertificateObject)
            {
                FUniqueIdentifier = UniqueIdentifier;
                FObjectClass = TSBKMIPCryptoObjectType.cotCert;
                FKeyID = session.GetAttributeValue(UniqueIdentifier, SBUtils.__Global.BytesOfString("Object Group"), SBUtils.__Global.EmptyArray());
            }
            else
            {
                // Secret data and opaque objects both map to cotData, so GetObjectProp reports
                // both as the data object type.
                if (obj is SBKMIPCommon.TElKMIPSecretDataObject || obj is SBKMIPCommon.TElKMIPOpaqueObject)
                {
                    FUniqueIdentifier = UniqueIdentifier;
                    FObjectClass = TSBKMIPCryptoObjectType.cotData;
                    FKeyID = session.GetAttributeValue(UniqueIdentifier, SBUtils.__Global.BytesOfString("Object Group"), SBUtils.__Global.EmptyArray());
                }
            }
        }
    }
}
