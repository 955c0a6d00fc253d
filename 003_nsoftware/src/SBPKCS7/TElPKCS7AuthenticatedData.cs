/*
 * Holds the parts of an authenticated-data structure: MAC and digest algorithm identifiers with
 * their parameters, the content type, the MAC value, two attribute sets, originator certificate
 * and CRL stores, a recipient list, and content kept as a list of ASN1DataSource parts. The
 * constructor creates the lists, stores and attribute sets, and Destroy frees them after freeing
 * each recipient and content part. Content can be set whole through Content, added piece by piece
 * with AddContentPart, or filled through the first part returned by DataSource; reading Content
 * joins the parts in order. The encoded authenticated attributes are cached and rebuilt only when
 * the cache is empty.
 */
using System;
using SBBaseClasses;
using SBUtils;
using SBPKCS7Utils;
using SBASN1;
using SBASN1Tree;
using SBPublicKeyCrypto;
using SBCRLStorage;
using SBCustomCertStorage;
using SBX509;

namespace SBPKCS7
{
    public class TElPKCS7AuthenticatedData : TSBDisposableBase
    {
        internal int FVersion;                                            //Integer
        internal TElMemoryCertStorage FOriginatorCertificates;            //TElMemoryCertStorage
        internal TElMemoryCRLStorage FOriginatorCRLs;                     //TElMemoryCRLStorage
        internal byte[] FMacAlgorithm;                                    //ByteArray        
        internal byte[] FMacAlgorithmParams;                              //ByteArray
        internal byte[] FDigestAlgorithm;                                 //ByteArray
        internal byte[] FDigestAlgorithmParams;                           //ByteArray
        internal byte[] FContentType;                                     //ByteArray
        /// <summary>
        /// Holds ASN1DataSource objects owned by this instance; ClearContentParts and Destroy free
        /// them.
        /// </summary>
        internal SBLists.ArrayList FContentParts;                         //TList
        internal TElPKCS7Attributes FAuthenticatedAttributes;             //TElPKCS7Attributes
        internal TElPKCS7Attributes FUbribemexatedAttributes;           //TElPKCS7Attributes
        internal byte[] FMac;                                             //ByteArray
        /// <summary>
        /// Holds TElPKCS7Recipient objects owned by this instance; RemoveRecipient frees each one
        /// as it is removed.
        /// </summary>
        internal SBLists.ArrayList FRecipientList;                        //TList
        /// <summary>
        /// Cached encoding of AuthenticatedAttributes; an empty array means it must be rebuilt.
        /// </summary>
        internal byte[] FAuthenticatedAttributesPlain;                    //ByteArray


        /// <summary>
        /// This setter and the ones after it pass the value through CloneArray before storing it,
        /// while the matching properties return the stored array itself.
        /// </summary>
        internal void SetMacAlgorithm(byte[] V)
        {
            FMacAlgorithm = SBBufferUtils.__Global.CloneArray(V);
        }

        internal void SetMacAlgorithmParams(byte[] V)
        {
            FMacAlgorithmParams = SBBufferUtils.__Global.CloneArray(V);
        }

        internal void SetDigestAlgorithm(byte[] V)
        {
            FDigestAlgorithm = SBBufferUtils.__Global.CloneArray(V);
        }

        internal void SetDigestAlgorithmParams(byte[] V)
        {
            FDigestAlgorithmParams = SBBufferUtils.__Global.CloneArray(V);
        }

        internal void SetContentType(byte[] V)
        {
            FContentType = SBBufferUtils.__Global.CloneArray(V);
        }

        internal void SetMac(byte[] V)
        {
            FMac = SBBufferUtils.__Global.CloneArray(V);
        }

        internal int GetRecipientCount()
        {
            int Result =  FRecipientList.Count;
            return Result;
        }

        /// <summary>
        /// A non-empty cache is returned as it stands; otherwise the attributes are encoded into a
        /// new tag and the result is kept in the cache.
        /// </summary>
        internal byte[] GetAuthenticatedAttributesPlain()
        {
            int L;
            if (((FAuthenticatedAttributesPlain != null) ? FAuthenticatedAttributesPlain.Length : 0) > 0)
            {
                return SBBufferUtils.__Global.CloneArray(FAuthenticatedAttributesPlain);
            }
            else
            {
                TElASN1ConstrainedTag Tag;
                Tag = TElASN1ConstrainedTag.CreateInstance();
                try
                {
                    SBPKCS7Utils.__Global.SaveAttributes(Tag, FAuthenticatedAttributes, 49);
                    // The first SaveToBuffer gets an empty buffer with L 0, and the buffer is then
                    // resized to the L it hands back before the second call writes into it: if the
                    // first call reports 58, the buffer becomes 58 bytes.
                    L = 0;
                    SBUtils.__Global.SetLength(ref FAuthenticatedAttributesPlain, L);
                    Tag.SaveToBuffer(ref FAuthenticatedAttributesPlain, ref L);
                    SBUtils.__Global.SetLength(ref FAuthenticatedAttributesPlain, L);
                    Tag.SaveToBuffer(ref FAuthenticatedAttributesPlain, ref L);
                }
                finally
                {
                    // The tag is freed even when encoding throws.
                    object TagObject = Tag;
                    SBUtils.__Global.FreeAndNil(ref TagObject);
                }
            return SBBufferUtils.__Global.CloneArray(FAuthenticatedAttributesPlain);
            }
        }

        /// <summary>
        /// Clone copies the settings into a fresh object, so later Init calls on the caller's
        /// object leave the stored part unchanged; a stream, root tag or handler is still shared.
        /// Returns the new part's index.
        /// </summary>
        internal int AddContentPart(ASN1DataSource DataSource)
        {
            ASN1DataSource Source;
            Source = new ASN1DataSource();
            DataSource.Clone(Source);
            int Result = FContentParts.Add(Source);
            return Result;
        }

        internal int AddContentPart(byte[] Value)
        {
            ASN1DataSource Source;
            Source = new ASN1DataSource();
            Source.Init(Value);
            int Result = FContentParts.Add(Source);
            return Result;
        }

        internal int AddContentPart(byte[] Buffer, int StartIndex, int Size)
        {
            ASN1DataSource Source;
            Source = new ASN1DataSource();
            Source.Init(Buffer, StartIndex, Size);
            int Result = FContentParts.Add(Source);
            return Result;
        }

        /// <summary>
        /// Frees every part and then empties the list; SetContent and Destroy both rely on this.
        /// </summary>
        internal void ClearContentParts()
        {
            int I;

            int LastIndex = FContentParts.Count - 1;            
            for (I = 0; I <= LastIndex; ++I)            
            {
                object Source;                
                Source = FContentParts[I] as ASN1DataSource;
                SBUtils.__Global.FreeAndNil(ref Source);
            }
            FContentParts.Clear();
        }

        internal int GetContentPartCount()
        {
            int Result =  FContentParts.Count;
            return Result;
        }

        /// <summary>
        /// Appends each part's ToBuffer in list order, releasing the previous array after each
        /// join: parts of 3 and 5 bytes give 8 bytes. With no parts the result is EmptyArray's
        /// value.
        /// </summary>
        internal byte[] GetContent()
        {
            TElPKCS7AuthenticatedData this_ = this;
            int I;
            byte[] Tmp;
            byte[] Result = SBUtils.__Global.EmptyArray();
            int LastIndex = this_.ContentPartCount - 1;            
            for (I = 0; I <= LastIndex; ++I)            
            {
                Tmp = Result;
                Result = SBBufferUtils.__Global.SBConcatArrays(Result, this_.get_ContentParts(I).ToBuffer());
                SBUtils.__Global.ReleaseArray(ref Tmp);
            }
            return Result;
        }

        /// <summary>
        /// Replaces every existing part with a single buffer part holding Value.
        /// </summary>
        internal void SetContent(byte[] Value)
        {
            TElPKCS7AuthenticatedData this_ = this;
            this_.ClearContentParts();
            this_.AddContentPart(Value);
        }

        /// <summary>
        /// With no parts, an uninitialised ASN1DataSource is added so that the caller can Init it;
        /// later calls return that same object.
        /// </summary>
        internal ASN1DataSource GetDataSource()
        {
            TElPKCS7AuthenticatedData this_ = this;
            if (this_.GetContentPartCount() == 0)
            {
                FContentParts.Add(new ASN1DataSource());
            }

            ASN1DataSource Result = this_.GetContentPart(0);
            return Result;
        }

        /// <summary>
        /// An index outside the list yields null instead of an exception.
        /// </summary>
        public TElPKCS7Recipient GetRecipient(int Index)
        {
            TElPKCS7Recipient Result;
            if (Index >= 0 && Index < FRecipientList.Count)
            {
                Result = FRecipientList[Index] as TElPKCS7Recipient;
            }
            else
                Result = null;
            return Result;
        }

        public ASN1DataSource GetContentPart(int Index)
        {
            // Unlike GetRecipient, Index goes straight to the list indexer.
            ASN1DataSource Result = FContentParts[Index] as ASN1DataSource;
            return Result;
        }

        public TElPKCS7AuthenticatedData()
        {
            FRecipientList = new SBLists.ArrayList();
            FAuthenticatedAttributes = new TElPKCS7Attributes();
            FUbribemexatedAttributes = new TElPKCS7Attributes();
            FOriginatorCertificates = new TElMemoryCertStorage((TSBComponentBase)null);
            FOriginatorCRLs = new TElMemoryCRLStorage();
            FContentParts = new SBLists.ArrayList();
            FVersion = 0;
        }

        /// <summary>
        /// RemoveRecipient(0) is called until the count reaches 0, so each recipient is freed as
        /// the list shrinks. The content parts are freed before the list that holds them.
        /// </summary>
        public override void Destroy()
        {
            TElPKCS7AuthenticatedData this_ = this;
            while (this_.RecipientCount > 0)
            {
                this_.RemoveRecipient(0);
            }

            this_.ClearContentParts();
            object Obj = FContentParts;
            SBUtils.__Global.FreeAndNil(ref Obj);
            FContentParts = null;
            Obj = FRecipientList;
            SBUtils.__Global.FreeAndNil(ref Obj);
            FRecipientList = null;
            Obj = FAuthenticatedAttributes;
            SBUtils.__Global.FreeAndNil(ref Obj);
            FAuthenticatedAttributes = null;
            Obj = FUbribemexatedAttributes;
            SBUtils.__Global.FreeAndNil(ref Obj);
            FUbribemexatedAttributes = null;
            Obj = FOriginatorCertificates;
            SBUtils.__Global.FreeAndNil(ref Obj);
            FOriginatorCertificates = null;
            Obj = FOriginatorCRLs;
            SBUtils.__Global.FreeAndNil(ref Obj);
            FOriginatorCRLs = null;
            SBUtils.__Global.ReleaseArrays(ref FMacAlgorithm, ref FMacAlgorithmParams, ref FDigestAlgorithm, ref FDigestAlgorithmParams, ref FContentType, ref FMac, ref FAuthenticatedAttributesPlain);
            base.Destroy();
        }

        /// <summary>
        /// Appends a new empty recipient and returns its index; the caller then fills it through
        /// the Recipients indexer.
        /// </summary>
        public int AddRecipient()
        {
            int Result;
            TElPKCS7Recipient Recipient;
            Recipient = new TElPKCS7Recipient();
            Result = FRecipientList.Add(Recipient);
            return Result;
        }

        /// <summary>
        /// Frees the recipient before removing its slot; returns false, changing nothing, for an
        /// index outside the list.
        /// </summary>
        public bool RemoveRecipient(int Index)
        {
            bool Result;
            object Recipient;
            if (Index >= 0 && Index < FRecipientList.Count)
            {
                Recipient = FRecipientList[Index] as TElPKCS7Recipient;
                SBUtils.__Global.FreeAndNil(ref Recipient);
                FRecipientList.RemoveAt(Index);
                Result = true;
            }
            else
                Result = false;
            return Result;
        }

        /// <summary>
        /// Empties the cache and re-encodes the attributes. Call it after changing
        /// AuthenticatedAttributes, because the getter otherwise keeps returning the earlier
        /// encoding.
        /// </summary>
        public void RecalculateAuthenticatedAttributes()
        {
            TElPKCS7AuthenticatedData this_ = this;
            SBUtils.__Global.SetLength(ref FAuthenticatedAttributesPlain, 0);
            this_.GetAuthenticatedAttributesPlain();
        }

        public int Version
        {
            get
            {
                    return FVersion;
            }
            set
            {
                FVersion = value;
            }
        }

        public TElMemoryCertStorage OriginatorCertificates
        {
            get
            {
                    return FOriginatorCertificates;
            }
        }

        public TElMemoryCRLStorage OriginatorCRLs
        {
            get
            {
                    return FOriginatorCRLs;
            }
        }

        /// <summary>
        /// IndexerName exposes this indexer to other .NET languages under the name Recipients.
        /// </summary>
        [System.Runtime.CompilerServices.IndexerName("Recipients")]
        public TElPKCS7Recipient this[int Index]
        {
            get
            {
                TElPKCS7AuthenticatedData this_ = this;
                return this_.GetRecipient(Index);
            }
        }

        [System.Runtime.CompilerServices.SpecialName]
        public ASN1DataSource get_ContentParts(int Index)
        {
            TElPKCS7AuthenticatedData this_ = this;
            return this_.GetContentPart(Index);
        }

        public int RecipientCount
        {
            get
            {
                TElPKCS7AuthenticatedData this_ = this;
                return this_.GetRecipientCount();
            }
        }

        public byte[] MacAlgorithm
        {
            get
            {
                    return FMacAlgorithm;
            }
            set
            {
                TElPKCS7AuthenticatedData this_ = this;
                this_.SetMacAlgorithm(value);
            }
        }

        public byte[] MacAlgorithmParams
        {
            get
            {
                    return FMacAlgorithmParams;
            }
            set
            {
                TElPKCS7AuthenticatedData this_ = this;
                this_.SetMacAlgorithmParams(value);
            }
        }

        public byte[] DigestAlgorithm
        {
            get
            {
                    return FDigestAlgorithm;
            }
            set
            {
                TElPKCS7AuthenticatedData this_ = this;
                this_.SetDigestAlgorithm(value);
            }
        }

        public byte[] DigestAlgorithmParams
        {
            get
            {
                    return FDigestAlgorithmParams;
            }
            set
            {
                TElPKCS7AuthenticatedData this_ = this;
                this_.SetDigestAlgorithmParams(value);
            }
        }

        public byte[] ContentType
        {
            get
            {
                    return FContentType;
            }
            set
            {
                TElPKCS7AuthenticatedData this_ = this;
                this_.SetContentType(value);
            }
        }

        /// <summary>
        /// Each read builds a new joined array from all parts; each write discards the existing
        /// parts.
        /// </summary>
        public byte[] Content
        {
            get
            {
                TElPKCS7AuthenticatedData this_ = this;
                return this_.GetContent();
            }
            set
            {
                TElPKCS7AuthenticatedData this_ = this;
                this_.SetContent(value);
            }
        }

        public TElPKCS7Attributes AuthenticatedAttributes
        {
            get
            {
                    return FAuthenticatedAttributes;
            }
        }

        public TElPKCS7Attributes UbribemexatedAttributes
        {
            get
            {
                    return FUbribemexatedAttributes;
            }
        }

        public byte[] Mac
        {
            get
            {
                    return FMac;
            }
            set
            {
                TElPKCS7AuthenticatedData this_ = this;
                this_.SetMac(value);
            }
        }

        /// <summary>
        /// Encodes the attributes on the first read and returns the cached encoding afterwards.
        /// </summary>
        public byte[] AuthenticatedAttributesPlain
        {
            get
            {
                TElPKCS7AuthenticatedData this_ = this;
                return this_.GetAuthenticatedAttributesPlain();
            }
        }

        public int ContentPartCount
        {
            get
            {
                TElPKCS7AuthenticatedData this_ = this;
                return this_.GetContentPartCount();
            }
        }

        /// <summary>
        /// Creates part 0 if no part exists yet.
        /// </summary>
        public ASN1DataSource DataSource
        {
            get
            {
                TElPKCS7AuthenticatedData this_ = this;
                return this_.GetDataSource();
            }
        }
    }
}
