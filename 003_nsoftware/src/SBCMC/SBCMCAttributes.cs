/*
 * Defines several CMC control attribute types. Each one derives from TElControlAttribute, pairs a
 * fixed OID from SBConstants with an ASN.1 encoding of its value, keeps that value in internal
 * fields behind public properties, writes it in SaveToBuffer and parses it back in LoadFromBuffer.
 * LoadFromBuffer throws EElCertificateRequestError with one message for any structural mismatch.
 * The get-CRL and revocation-request attributes build a temporary SBASN1Tree SEQUENCE and write
 * optional items only when those items differ from the defaults the constructor sets. The other
 * four attributes wrap a single byte array as an OCTET STRING. Every class has a nested MetaClass
 * singleton that reports the concrete type and creates fresh instances, and Destroy frees what the
 * class holds before calling the base.
 */
using System;
using System.Linq;

namespace SBCMC
{
    #region Import from SBCMCAttributes

    /// <summary>
    /// Get-CRL control attribute: a required issuer name plus an optional CRL name, time and reason
    /// flags. An unset optional value is recognised by its constructor default (null, OADate 0 or
    /// 0) and is left out of the encoding.
    /// </summary>
    public class TElGetCRLAttribute : TElControlAttribute
    {
        /// <summary>
        /// SaveToBuffer calls SaveToTag on this field without a null check, so it must be assigned
        /// before saving. Destroy frees whatever object is stored here, so an object assigned
        /// through IssuerName becomes owned by this attribute.
        /// </summary>
        internal SBRDN.TElRelativeDistinguishedName FIssuerName;
        /// <summary>
        /// Optional CRL name; null means absent. Destroy frees it in the same way as FIssuerName.
        /// </summary>
        internal SBX509Ext.TElGeneralName FCRLName;
        /// <summary>
        /// Optional time. The value returned by DateTimeFromOADate(0.0) acts as "not set" and
        /// suppresses the field on save.
        /// </summary>
        internal DateTime FTime;
        /// <summary>
        /// Reason flags as an integer passed through WriteReasonFlags and ReadReasonFlags; 0 means
        /// absent and is not written.
        /// </summary>
        internal int FReasonFlags;

        /// <summary>
        /// Supplies the constant OID that the read-only OID property exposes for this attribute
        /// type.
        /// </summary>
        protected internal override byte[] GetOID()
        {
            byte[] result;
            result = SBConstants.__Global.SB_CMC_OID_GET_CRL;
            return result;
        }

        internal SBRDN.TElRelativeDistinguishedName GetIssuerName()
        {
            SBRDN.TElRelativeDistinguishedName result;
            result = FIssuerName;
            return result;
        }

        /// <summary>
        /// Stores the reference as given. Destroy later frees it.
        /// </summary>
        internal void SetIssuerName(SBRDN.TElRelativeDistinguishedName Value)
        {
            FIssuerName = Value;
        }

        internal SBX509Ext.TElGeneralName GetCRLName()
        {
            SBX509Ext.TElGeneralName result;
            result = FCRLName;
            return result;
        }

        internal void SetCRLName(SBX509Ext.TElGeneralName Value)
        {
            FCRLName = Value;
        }

        internal DateTime GetTime()
        {
            DateTime result;
            result = FTime;
            return result;
        }

        internal void SetTime(DateTime Value)
        {
            FTime = Value;
        }

        internal int GetReasons()
        {
            int result;
            result = FReasonFlags;
            return result;
        }

        internal void SetReasons(int Value)
        {
            FReasonFlags = Value;
        }

        /// <summary>
        /// Starts with every optional field in its absent state, so a new attribute encodes only
        /// the issuer name.
        /// </summary>
        public TElGetCRLAttribute()
            :
                base()
        {
            FIssuerName = null;
            FCRLName = null;
            FTime = SBDateUtils.__Global.DateTimeFromOADate((double)(0.0));
            FReasonFlags = 0;
        }

        /// <summary>
        /// FreeAndNil works on an object reference. Each field is therefore copied to TempObj,
        /// freed there, and the nulled TempObj is cast back, which leaves the field null before
        /// base cleanup.
        /// </summary>
        public override void Destroy()
        {
            object TempObj;

            if (FIssuerName != null)
            {
                TempObj = FIssuerName;
                SBUtils.__Global.FreeAndNil(ref TempObj);
                FIssuerName = (SBRDN.TElRelativeDistinguishedName)(TempObj);
            }

            if (FCRLName != null)
            {
                TempObj = FCRLName;
                SBUtils.__Global.FreeAndNil(ref TempObj);
                FCRLName = (SBX509Ext.TElGeneralName)(TempObj);
            }

            base.Destroy();
        }

        /// <summary>
        /// Builds an ASN.1 SEQUENCE tree and serialises it into Buffer at StartIndex. The result
        /// and the handling of Size come from Tag.SaveToBuffer. The temporary tree is freed in
        /// finally even if encoding throws.
        /// </summary>
        public override bool SaveToBuffer(ref byte[] Buffer, int StartIndex, ref int Size)
        {
            bool result;
            SBASN1Tree.TElASN1ConstrainedTag Tag;
            SBASN1Tree.TElASN1ConstrainedTag GetCRLTag;
            SBASN1Tree.TElASN1SimpleTag InnerTag;
            object TempObj;

            Tag = SBASN1Tree.TElASN1ConstrainedTag.CreateInstance();
            try
            {
                Tag.TagId = (byte)(SBASN1Tree.__Global.SB_ASN1_SEQUENCE);
                // AddField(true) appends a constrained child and returns its index; the issuer
                // name is written into that child.
                GetCRLTag = (SBASN1Tree.TElASN1ConstrainedTag)(Tag.GetField(Tag.AddField(true)));
                FIssuerName.SaveToTag(GetCRLTag);
                // Optional items are appended only when they differ from the constructor defaults,
                // so an attribute holding only an issuer name produces a single child.
                if (FCRLName != null)
                {
                    // AddField(false) appends a simple child, which receives the general name.
                    InnerTag = (SBASN1Tree.TElASN1SimpleTag)(Tag.GetField(Tag.AddField(false)));
                    FCRLName.SaveToTag(InnerTag);
                }

                if (FTime != SBDateUtils.__Global.DateTimeFromOADate((double)(0.0)))
                {
                    InnerTag = (SBASN1Tree.TElASN1SimpleTag)(Tag.GetField(Tag.AddField(false)));
                    // With WriteHeader off, the tag emits Content unchanged. The bytes from
                    // WriteGeneralizedTime therefore form the whole element instead of being
                    // wrapped in a second header.
                    InnerTag.WriteHeader = false;
                    InnerTag.Content = SBASN1.__Global.WriteGeneralizedTime(FTime);
                }

                if (FReasonFlags != 0)
                {
                    InnerTag = (SBASN1Tree.TElASN1SimpleTag)(Tag.GetField(Tag.AddField(false)));
                    InnerTag.WriteHeader = false;
                    // Same header rule as for the time; WriteReasonFlags supplies the encoded
                    // reason flags.
                    InnerTag.Content = __Global.WriteReasonFlags(FReasonFlags);
                }

                result = Tag.SaveToBuffer(ref Buffer, StartIndex, ref Size);
            }
            finally
            {
                TempObj = Tag;
                SBUtils.__Global.FreeAndNil(ref TempObj);
                Tag = (SBASN1Tree.TElASN1ConstrainedTag)(TempObj);
            }

            return result;
        }

        /// <summary>
        /// Parses an encoded get-CRL value from Size bytes at StartIndex and throws on any parse
        /// failure or unexpected shape. Fields assigned before the failure keep their new values,
        /// and the temporary tree is freed in finally.
        /// </summary>
        public override void LoadFromBuffer(byte[] Buffer, int StartIndex, int Size)
        {
            SBASN1Tree.TElASN1ConstrainedTag Tag;
            SBASN1Tree.TElASN1ConstrainedTag GetCRLTag;
            SBASN1Tree.TElASN1CustomTag ItemTag;
            int I;
            bool Processed;
            object TempObj;

            Tag = SBASN1Tree.TElASN1ConstrainedTag.CreateInstance();
            try
            {
                if (!Tag.LoadFromBuffer(Buffer, StartIndex, Size))
                {
                    throw new SBPKCS10.EElCertificateRequestError("Control attribute values is corrupted");
                }

                // The top level must hold exactly one constrained element, whose children carry
                // the issuer name and the optional items.
                if (Tag.Count != 1 || !Tag.GetField(0).IsConstrained)
                {
                    throw new SBPKCS10.EElCertificateRequestError("Control attribute values is corrupted");
                }

                GetCRLTag = (SBASN1Tree.TElASN1ConstrainedTag)(Tag.GetField(0));
                // Accepts 1 to 4 children: the issuer name plus up to three optional items (CRL
                // name, time, reason flags).
                if ((GetCRLTag.Count < 1) || (GetCRLTag.Count > 4))
                {
                    throw new SBPKCS10.EElCertificateRequestError("Control attribute values is corrupted");
                }

                if (!GetCRLTag.GetField(0).IsConstrained)
                {
                    throw new SBPKCS10.EElCertificateRequestError("Control attribute values is corrupted");
                }

                // Every load creates a new name object and stores it in FIssuerName.
                FIssuerName = new SBRDN.TElRelativeDistinguishedName();
                if (!FIssuerName.LoadFromTag((SBASN1Tree.TElASN1ConstrainedTag)(GetCRLTag.GetField(0)), false))
                {
                    throw new SBPKCS10.EElCertificateRequestError("Control attribute values is corrupted");
                }

                I = 1;
                Processed = false;
                while (I < GetCRLTag.Count)
                {
                    ItemTag = GetCRLTag.GetField(I);
                    if (I == 1 && !Processed)
                    {
                        FCRLName = new SBX509Ext.TElGeneralName();
                        if (!FCRLName.LoadFromTag(ItemTag))
                        {
                            TempObj = FCRLName;
                            SBUtils.__Global.FreeAndNil(ref TempObj);
                            FCRLName = (SBX509Ext.TElGeneralName)(TempObj);
                            Processed = true;
                            continue;
                        }
                    }
                    else
                    {
                        // A time may be child 1 (no CRL name) or child 2 (after a CRL name).
                        // Example: for children [issuer, GeneralizedTime, BIT STRING], Count is 3.
                        // If child 1 does not load as a general name, the retry reads it as FTime,
                        // and at I=2 the BIT STRING becomes FReasonFlags.
                        if ((I == 1 || I == 2) && ItemTag.CheckType((byte)(SBASN1Tree.__Global.SB_ASN1_GENERALIZEDTIME), false))
                        {
                            FTime = SBDateUtils.__Global.GeneralizedTimeToDateTime(SBUtils.__Global.StringOfBytes(((SBASN1Tree.TElASN1SimpleTag)(ItemTag)).Content));
                        }
                        else
                        {
                            // Reason flags are accepted at any position after the issuer. A child
                            // that matches neither the time rule nor BIT STRING aborts the load.
                            if (ItemTag.CheckType((byte)(SBASN1Tree.__Global.SB_ASN1_BITSTRING), false))
                            {
                                FReasonFlags = __Global.ReadReasonFlags(((SBASN1Tree.TElASN1SimpleTag)(ItemTag)).Content);
                            }
                            else
                            {
                                throw new SBPKCS10.EElCertificateRequestError("Control attribute values is corrupted");
                            }
                        }
                    }

                    I++;
                }
            }
            finally
            {
                TempObj = Tag;
                SBUtils.__Global.FreeAndNil(ref TempObj);
                Tag = (SBASN1Tree.TElASN1ConstrainedTag)(TempObj);
            }
        }

        /// <summary>
        /// Read-only, because the OID is fixed for each class.
        /// </summary>
        public byte[] OID
        {
            get { return GetOID(); }
        }

        public SBRDN.TElRelativeDistinguishedName IssuerName
        {
            get { return GetIssuerName(); }
            set { SetIssuerName(value); }
        }

        public SBX509Ext.TElGeneralName CRLName
        {
            get { return  GetCRLName(); }
            set { SetCRLName(value); }
        }

        public DateTime Time
        {
            get { return  GetTime(); }
            set { SetTime(value); }
        }

        public int Reasons
        {
            get { return GetReasons(); }
            set { SetReasons(value); }
        }

        public new class MetaClass : TElControlAttribute.MetaClass
        {
            public new static readonly MetaClass Instance;

            protected internal MetaClass()
            {
            }

            static MetaClass() 
            {
                Instance = new MetaClass();
            }

            /// <summary>
            /// Reports the concrete attribute type to code that holds only the metaclass.
            /// </summary>
            public override Type ActualType()
            {
                return typeof(TElGetCRLAttribute);
            }

            /// <summary>
            /// Creates a new attribute in the default state set by the public constructor.
            /// </summary>
            public override object @new()
            {
                return new TElGetCRLAttribute();
            }
        }


        /// <summary>
        /// Returns the shared singleton rather than a new metaclass object.
        /// </summary>
        public override TElControlAttribute.MetaClass GetMetaClass()
        { return MetaClass.Instance; }
    }


    /// <summary>
    /// Revocation-request control attribute. The issuer name, serial number and reason are always
    /// encoded; the invalidity date, shared secret and comment are encoded only when set.
    /// </summary>
    public class TElRevocationRequestAttribute : TElControlAttribute
    {
        internal SBRDN.TElRelativeDistinguishedName FIssuerName;
        /// <summary>
        /// Serial number held as an int, written with ASN1WriteInteger and read back with
        /// ASN1ReadInteger.
        /// </summary>
        internal int FSerialNumber;
        /// <summary>
        /// Reason code, encoded as ENUMERATED. It defaults to 1 and is always written, so that
        /// default appears in the output unless it is changed.
        /// </summary>
        internal int FReason;
        /// <summary>
        /// Uses the same "not set" value as the get-CRL time: DateTimeFromOADate(0.0).
        /// </summary>
        internal DateTime FInvalidityDate;
        internal byte[] FSharedSecret;
        internal string FComment;


        protected internal override byte[] GetOID()
        {
            byte[] result;
            result = SBConstants.__Global.SB_CMC_OID_REVOKE_REQUEST;
            return result;
        }


        internal SBRDN.TElRelativeDistinguishedName GetIssuerName()
        {
            SBRDN.TElRelativeDistinguishedName result;
            result = FIssuerName;
            return result;
        }

        internal void SetIssuerName(SBRDN.TElRelativeDistinguishedName Value)
        {
            FIssuerName = Value;
        }

        internal int GetSerialNumber()
        {
            int result;
            result = FSerialNumber;
            return result;
        }

        internal void SetSerialNumber(int Value)
        {
            FSerialNumber = Value;
        }

        internal int GetReason()
        {
            int result;
            result = FReason;
            return result;
        }

        internal void SetReason(int Value)
        {
            FReason = Value;
        }

        internal DateTime GetInvalidityDate()
        {
            DateTime result;
            result = FInvalidityDate;
            return result;
        }

        internal void SetInvalidityDate(DateTime Value)
        {
            FInvalidityDate = Value;
        }

        /// <summary>
        /// Returns the stored array itself, so changes the caller makes to it are seen by the
        /// attribute.
        /// </summary>
        internal byte[] GetSharedSecret()
        {
            byte[] result;
            result = FSharedSecret;
            return result;
        }

        internal void SetSharedSecret(byte[] Value)
        {
            FSharedSecret = SBBufferUtils.__Global.CloneArray(Value);
        }

        internal string GetComment()
        {
            string result;
            result = FComment;
            return result;
        }

        internal void SetComment(string Value)
        {
            FComment = Value;
        }


        /// <summary>
        /// Defaults: no issuer, serial 0, reason 1, no invalidity date, empty secret, empty
        /// comment.
        /// </summary>
        public TElRevocationRequestAttribute()
            :
                base()
        {
            FIssuerName = null;
            FSerialNumber = 0;
            FReason = 1;
            FInvalidityDate = SBDateUtils.__Global.DateTimeFromOADate((double)(0.0));
            FSharedSecret = SBUtils.__Global.EmptyArray();
            FComment = "";
        }

        /// <summary>
        /// Frees only the issuer name, because the other fields are plain values, arrays or
        /// strings.
        /// </summary>
        public override void Destroy()
        {
            object TempObj;

            if (FIssuerName != null)
            {
                TempObj = FIssuerName;
                SBUtils.__Global.FreeAndNil(ref TempObj);
                FIssuerName = (SBRDN.TElRelativeDistinguishedName)(TempObj);
            }

            base.Destroy();
        }

        /// <summary>
        /// Serialises the same way as the get-CRL attribute: a temporary SEQUENCE tree freed in
        /// finally, with the issuer name in a constrained child, so FIssuerName must be non-null.
        /// </summary>
        public override bool SaveToBuffer(ref byte[] Buffer, int StartIndex, ref int Size)
        {
            bool result;
            SBASN1Tree.TElASN1ConstrainedTag Tag;
            SBASN1Tree.TElASN1ConstrainedTag GetCRLTag;
            SBASN1Tree.TElASN1SimpleTag InnerTag;
            object TempObj;

            Tag = SBASN1Tree.TElASN1ConstrainedTag.CreateInstance();
            try
            {
                Tag.TagId = (byte)(SBASN1Tree.__Global.SB_ASN1_SEQUENCE);
                GetCRLTag = (SBASN1Tree.TElASN1ConstrainedTag)(Tag.GetField(Tag.AddField(true)));
                FIssuerName.SaveToTag(GetCRLTag);
                // The serial number and reason are written unconditionally, in this order, after
                // the issuer name.
                InnerTag = (SBASN1Tree.TElASN1SimpleTag)(Tag.GetField(Tag.AddField(false)));
                SBASN1Tree.__Global.ASN1WriteInteger(InnerTag, FSerialNumber);
                InnerTag = (SBASN1Tree.TElASN1SimpleTag)(Tag.GetField(Tag.AddField(false)));
                SBASN1Tree.__Global.ASN1WriteInteger(InnerTag, FReason);
                // The reason goes through the integer writer and is then retagged as ENUMERATED,
                // keeping the integer content.
                InnerTag.TagId = (byte)(SBASN1Tree.__Global.SB_ASN1_ENUMERATED);
                // Optional items follow in a fixed order (date, secret, comment). Each has
                // WriteHeader off, so its pre-encoded Content is emitted as the whole element.
                if (FInvalidityDate != SBDateUtils.__Global.DateTimeFromOADate((double)(0.0)))
                {
                    InnerTag = (SBASN1Tree.TElASN1SimpleTag)(Tag.GetField(Tag.AddField(false)));
                    InnerTag.WriteHeader = false;
                    InnerTag.Content = SBASN1.__Global.WriteGeneralizedTime(FInvalidityDate);
                }

                // A null secret and an empty secret are both treated as absent.
                if ((FSharedSecret != null ? FSharedSecret.Length : 0) > 0)
                {
                    InnerTag = (SBASN1Tree.TElASN1SimpleTag)(Tag.GetField(Tag.AddField(false)));
                    InnerTag.WriteHeader = false;
                    InnerTag.Content = SBASN1.__Global.WriteOctetString(FSharedSecret);
                }

                if ((FComment != null ? FComment.Length : 0) > 0)
                {
                    InnerTag = (SBASN1Tree.TElASN1SimpleTag)(Tag.GetField(Tag.AddField(false)));
                    InnerTag.WriteHeader = false;
                    InnerTag.Content = SBASN1.__Global.WriteUTF8String(FComment);
                }

                result = Tag.SaveToBuffer(ref Buffer, StartIndex, ref Size);
            }
            finally
            {
                TempObj = Tag;
                SBUtils.__Global.FreeAndNil(ref TempObj);
                Tag = (SBASN1Tree.TElASN1ConstrainedTag)(TempObj);
            }

            return result;
        }

        /// <summary>
        /// Parses a revocation request from Size bytes at StartIndex and throws the same corruption
        /// exception for any mismatch; the temporary tree is freed in finally.
        /// </summary>
        public override void LoadFromBuffer(byte[] Buffer, int StartIndex, int Size)
        {
            SBASN1Tree.TElASN1ConstrainedTag Tag;
            SBASN1Tree.TElASN1ConstrainedTag IssuerTag;
            SBASN1Tree.TElASN1CustomTag ItemTag;
            int I;
            object TempObj;

            Tag = SBASN1Tree.TElASN1ConstrainedTag.CreateInstance();
            try
            {
                if (!Tag.LoadFromBuffer(Buffer, StartIndex, Size))
                {
                    throw new SBPKCS10.EElCertificateRequestError("Control attribute values is corrupted");
                }

                if (Tag.Count != 1 || !Tag.GetField(0).IsConstrained)
                {
                    throw new SBPKCS10.EElCertificateRequestError("Control attribute values is corrupted");
                }

                IssuerTag = (SBASN1Tree.TElASN1ConstrainedTag)(Tag.GetField(0));
                // Accepts 3 to 6 children: issuer name, serial number, reason, plus up to three
                // optional items.
                if ((IssuerTag.Count < 3) || (IssuerTag.Count > 6))
                {
                    throw new SBPKCS10.EElCertificateRequestError("Control attribute values is corrupted");
                }

                if (!IssuerTag.GetField(0).IsConstrained)
                {
                    throw new SBPKCS10.EElCertificateRequestError("Control attribute values is corrupted");
                }

                FIssuerName = new SBRDN.TElRelativeDistinguishedName();
                if (!FIssuerName.LoadFromTag((SBASN1Tree.TElASN1ConstrainedTag)(IssuerTag.GetField(0)), false))
                {
                    throw new SBPKCS10.EElCertificateRequestError("Control attribute values is corrupted");
                }

                // Positions 1 and 2 are fixed: an INTEGER serial number, then an ENUMERATED
                // reason, both read with ASN1ReadInteger.
                ItemTag = IssuerTag.GetField(1);
                if (!ItemTag.CheckType((byte)(SBASN1Tree.__Global.SB_ASN1_INTEGER), false))
                {
                    throw new SBPKCS10.EElCertificateRequestError("Control attribute values is corrupted");
                }

                FSerialNumber = SBASN1Tree.__Global.ASN1ReadInteger((SBASN1Tree.TElASN1SimpleTag)(ItemTag));
                ItemTag = IssuerTag.GetField(2);
                if (!ItemTag.CheckType((byte)(SBASN1Tree.__Global.SB_ASN1_ENUMERATED), false))
                {
                    throw new SBPKCS10.EElCertificateRequestError("Control attribute values is corrupted");
                }

                FReason = SBASN1Tree.__Global.ASN1ReadInteger((SBASN1Tree.TElASN1SimpleTag)(ItemTag));
                // Optional children are matched by position and type: a GeneralizedTime only at
                // index 3, an OCTET STRING at index 3 or 4, and a UTF8String at any index.
                // Example: Count 5 with [issuer, INTEGER, ENUMERATED, OCTET STRING, UTF8String]
                // sets the shared secret at I=3 and the comment at I=4, and the invalidity date
                // keeps its "not set" value.
                for (I = 3; I < IssuerTag.Count; I++)
                {
                    ItemTag = IssuerTag.GetField(I);
                    if ((I == 3) && ItemTag.CheckType((byte)(SBASN1Tree.__Global.SB_ASN1_GENERALIZEDTIME), false))
                    {
                        FInvalidityDate = SBDateUtils.__Global.GeneralizedTimeToDateTime(SBUtils.__Global.StringOfBytes(((SBASN1Tree.TElASN1SimpleTag)(ItemTag)).Content));
                    }
                    else
                    {
                        if ((I == 3 || I == 4) && ItemTag.CheckType((byte)(SBASN1Tree.__Global.SB_ASN1_OCTETSTRING), false))
                        {
                            FSharedSecret = ((SBASN1Tree.TElASN1SimpleTag)(ItemTag)).Content;
                        }
                        else
                        {
                            // If several UTF8Strings appear, the last one wins. Any other type at
                            // these positions aborts the load.
                            if (ItemTag.CheckType((byte)(SBASN1Tree.__Global.SB_ASN1_UTF8STRING), false))
                            {
                                FComment = SBStrUtils.__Global.UTF8ToStr(((SBASN1Tree.TElASN1SimpleTag)(ItemTag)).Content);
                            }
                            else
                            {
                                throw new SBPKCS10.EElCertificateRequestError("Control attribute values is corrupted");
                            }
                        }
                    }
                }
            }
            finally
            {
                TempObj = Tag;
                SBUtils.__Global.FreeAndNil(ref TempObj);
                Tag = (SBASN1Tree.TElASN1ConstrainedTag)(TempObj);
            }
        }

        public byte[] OID
        {
            get { return GetOID(); }
        }

        public SBRDN.TElRelativeDistinguishedName IssuerName
        {
            get { return GetIssuerName(); }
            set { SetIssuerName(value); }
        }

        public int SerialNumber
        {
            get { return GetSerialNumber(); }
            set { SetSerialNumber(value); }
        }

        public int Reason
        {
            get { return GetReason(); }
            set { SetReason(value); }
        }

        public DateTime InvalidityDate
        {
            get { return GetInvalidityDate(); }
            set { SetInvalidityDate(value); }
        }

        public byte[] SharedSecret
        {
            get { return GetSharedSecret(); }
            set { SetSharedSecret(value); }
        }

        public string Comment
        {
            get { return GetComment(); }
            set { SetComment(value); }
        }


        
        public new class MetaClass : TElControlAttribute.MetaClass
        {
            public new static readonly MetaClass Instance;

            protected internal MetaClass()
            {
            }

            static MetaClass() 
            {
                Instance = new MetaClass();
            }

            public override Type ActualType()
            {
                return typeof(TElRevocationRequestAttribute);
            }

            public override object @new()
            {
                return new TElRevocationRequestAttribute();
            }
        }


        public override TElControlAttribute.MetaClass GetMetaClass()
        { return MetaClass.Instance;}

    }
    /// <summary>
    /// Registration-information control attribute carrying an opaque byte array encoded as an OCTET
    /// STRING.
    /// </summary>
    public class TElRegistrationInformationAttribute : TElControlAttribute
    {
        /// <summary>
        /// Raw value bytes; empty at first and released in Destroy.
        /// </summary>
        internal byte[] FRegInfo;



        protected internal override byte[] GetOID()
        {
            byte[] result;
            result = SBConstants.__Global.SB_CMC_OID_REG_INFO;
            return result;
        }

        internal byte[] GetRegInfo()
        {
            byte[] result;
            result = FRegInfo;
            return result;
        }

        internal void SetRegInfo(byte[] Value)
        {
            FRegInfo = SBBufferUtils.__Global.CloneArray(Value);
        }


        public TElRegistrationInformationAttribute()
            :
                base()
        {
            FRegInfo = SBUtils.__Global.EmptyArray();
        }

        /// <summary>
        /// Releases the value array before base cleanup.
        /// </summary>
        public override void Destroy()
        {
            SBUtils.__Global.ReleaseArray(ref FRegInfo);
            base.Destroy();
        }

        /// <summary>
        /// Encodes the value with WriteOctetString and copies it into Buffer at StartIndex. If the
        /// encoding is longer than Size, nothing is copied, Size is set to the needed length and
        /// false is returned. For example, a call with Size 0 on a nonempty encoding reports the
        /// length, so the caller can allocate and call again. On success, Size becomes the number
        /// of bytes written.
        /// </summary>
        public override bool SaveToBuffer(ref byte[] Buffer, int StartIndex, ref int Size)
        {
            bool result;
            byte[] EncValue;

            EncValue = SBASN1.__Global.WriteOctetString(FRegInfo);
            try
            {
                if ((EncValue != null ? EncValue.Length : 0) > Size)
                {
                    Size = (EncValue != null ? EncValue.Length : 0);
                    result = false;
                }
                else
                {
                    Size = (EncValue != null ? EncValue.Length : 0);
                    result = true;
                    SBBufferUtils.__Global.SBMove(EncValue, (int)(0), Buffer, StartIndex, Size);
                }

            }
            finally
            {
                // The temporary encoding is released in finally on both paths.
                SBUtils.__Global.ReleaseArray(ref EncValue);
            }
            return result;
        }

        /// <summary>
        /// Copies the Size bytes at StartIndex and reads one simple ASN.1 value and its tag from
        /// them. The value is kept only if it is an OCTET STRING; otherwise the method throws.
        /// </summary>
        public override void LoadFromBuffer(byte[] Buffer, int StartIndex, int Size)
        {
            int Tag = 0;
            byte[] V = SBASN1Tree.__Global.ASN1ReadSimpleValue(SBStrUtils.__Global.SBCopy(Buffer, StartIndex, Size), ref Tag);
            // A zero-length value is rejected too, so an empty OCTET STRING cannot be loaded.
            if ((V != null ? V.Length : 0) == 0 || Tag != SBASN1Tree.__Global.SB_ASN1_OCTETSTRING)
            {
                throw new SBPKCS10.EElCertificateRequestError("Control attribute values is corrupted");
            }

            // The decoded bytes are assigned to the field directly, without going through
            // SetRegInfo.
            FRegInfo = V;
        }

        public byte[] OID
        {
            get { return  GetOID(); }
        }

        public byte[] RegInfo
        {
            get { return GetRegInfo(); }
            set { SetRegInfo(value); }
        }


        
        /// <summary>
        /// Metaclass singleton bound to TElRegistrationInformationAttribute, built the same way as
        /// in the other attributes here.
        /// </summary>
        public new class MetaClass : TElControlAttribute.MetaClass
        {
            public new static readonly MetaClass Instance;

            protected internal MetaClass()
            {
            }

            static MetaClass() 
            {
                Instance = new MetaClass();
            }

            public override Type ActualType()
            {
                return typeof(TElRegistrationInformationAttribute);
            }

            public override object @new()
            {
                return new TElRegistrationInformationAttribute();
            }
        }


        public override TElControlAttribute.MetaClass GetMetaClass()
        { return MetaClass.Instance; }
    }

    /// <summary>
    /// Response-information attribute. Its OCTET STRING layout and buffer rules match
    /// TElRegistrationInformationAttribute; only the OID differs.
    /// </summary>
    public class TElResponseInformationAttribute : TElControlAttribute
    {
        internal byte[] FResponseInfo;


        protected internal override byte[] GetOID()
        {
            byte[] result;
            result = SBConstants.__Global.SB_CMC_OID_RESPONSE_INFO;
            return result;
        }

        internal byte[] GetResponseInfo()
        {
            byte[] result;
            result = FResponseInfo;
            return result;
        }

        internal void SetResponseInfo(byte[] Value)
        {
            FResponseInfo = SBBufferUtils.__Global.CloneArray(Value);
        }

        public TElResponseInformationAttribute()
            :
                base()
        {
            FResponseInfo = SBUtils.__Global.EmptyArray();
        }

        public override void Destroy()
        {
            SBUtils.__Global.ReleaseArray(ref FResponseInfo);
            base.Destroy();
        }

        /// <summary>
        /// Same size-query contract as the other byte-array attributes: returns false with Size set
        /// to the needed length when the space is too small, otherwise copies the encoding and
        /// returns true.
        /// </summary>
        public override bool SaveToBuffer(ref byte[] Buffer, int StartIndex, ref int Size)
        {
            bool result;
            byte[] EncValue;

            EncValue = SBASN1.__Global.WriteOctetString(FResponseInfo);
            try
            {
                if ((EncValue != null ? EncValue.Length : 0) > Size)
                {
                    Size = (EncValue != null ? EncValue.Length : 0);
                    result = false;
                }
                else
                {
                    Size = (EncValue != null ? EncValue.Length : 0);
                    result = true;
                    SBBufferUtils.__Global.SBMove(EncValue, (int)(0), Buffer, StartIndex, Size);
                }

            }
            finally
            {
                SBUtils.__Global.ReleaseArray(ref EncValue);
            }
            return result;
        }

        /// <summary>
        /// Accepts only a nonempty OCTET STRING; anything else throws.
        /// </summary>
        public override void LoadFromBuffer(byte[] Buffer, int StartIndex, int Size)
        {
            int Tag = 0;
            byte[] V = SBASN1Tree.__Global.ASN1ReadSimpleValue(SBStrUtils.__Global.SBCopy(Buffer, StartIndex, Size), ref Tag);
            if ((V != null ? V.Length : 0) == 0 || Tag != SBASN1Tree.__Global.SB_ASN1_OCTETSTRING)
            {
                throw new SBPKCS10.EElCertificateRequestError("Control attribute values is corrupted");
            }

            FResponseInfo = V;
        }

        public byte[] OID
        {
            get { return GetOID(); }
        }

        public byte[] ResponseInfo
        {
            get { return GetResponseInfo(); }
            set { SetResponseInfo(value); }
        }

        /// <summary>
        /// Metaclass singleton bound to TElResponseInformationAttribute.
        /// </summary>
        public new class MetaClass : TElControlAttribute.MetaClass
        {
            public new static readonly MetaClass Instance;

            protected internal MetaClass()
            {
            }

            static MetaClass() 
            {
                Instance = new MetaClass();
            }

            public override Type ActualType()
            {
                return typeof(TElResponseInformationAttribute);
            }

            public override object @new()
            {
                return new TElResponseInformationAttribute();
            }
        }

        public override TElControlAttribute.MetaClass GetMetaClass()
        { return MetaClass.Instance; }

    }
    /// <summary>
    /// Query-pending attribute: a byte array encoded as an OCTET STRING under the query-pending
    /// OID, handled like the registration-information attribute.
    /// </summary>
    public class TElQueryPendingAttribute : TElControlAttribute
    {
        internal byte[] FQueryPending;


        protected internal override byte[] GetOID()
        {
            byte[] result;
            result = SBConstants.__Global.SB_CMC_OID_QUERY_PENDING;
            return result;
        }

        internal byte[] GetQueryPending()
        {
            byte[] result;
            result = FQueryPending;
            return result;
        }

        internal void SetQueryPending(byte[] Value)
        {
            FQueryPending = SBBufferUtils.__Global.CloneArray(Value);
        }
        

        public TElQueryPendingAttribute()
            :
                base()
        {
            FQueryPending = SBUtils.__Global.EmptyArray();
        }

        public override void Destroy()
        {
            SBUtils.__Global.ReleaseArray(ref FQueryPending);
            base.Destroy();
        }

        /// <summary>
        /// Returns false with the required length in Size when Size is too small; otherwise copies
        /// the encoding to StartIndex and returns true.
        /// </summary>
        public override bool SaveToBuffer(ref byte[] Buffer, int StartIndex, ref int Size)
        {
            bool result;
            byte[] EncValue;

            EncValue = SBASN1.__Global.WriteOctetString(FQueryPending);
            try
            {
                if ((EncValue != null ? EncValue.Length : 0) > Size)
                {
                    Size = (EncValue != null ? EncValue.Length : 0);
                    result = false;
                }
                else
                {
                    Size = (EncValue != null ? EncValue.Length : 0);
                    result = true;
                    SBBufferUtils.__Global.SBMove(EncValue, (int)(0), Buffer, StartIndex, Size);
                }

            }
            finally
            {
                SBUtils.__Global.ReleaseArray(ref EncValue);
            }
            return result;
        }

        /// <summary>
        /// Rejects an empty value or any tag other than OCTET STRING.
        /// </summary>
        public override void LoadFromBuffer(byte[] Buffer, int StartIndex, int Size)
        {
            int Tag = 0;
            byte[] V = SBASN1Tree.__Global.ASN1ReadSimpleValue(SBStrUtils.__Global.SBCopy(Buffer, StartIndex, Size), ref Tag);
            if ((V != null ? V.Length : 0) == 0 || Tag != SBASN1Tree.__Global.SB_ASN1_OCTETSTRING)
            {
                throw new SBPKCS10.EElCertificateRequestError("Control attribute values is corrupted");
            }

            FQueryPending = V;
        }

        public byte[] OID
        {
            get { return GetOID(); }
        }

        public byte[] QueryPending
        {
            get { return GetQueryPending(); }
            set { SetQueryPending(value); }
        }

        /// <summary>
        /// Metaclass singleton bound to TElQueryPendingAttribute.
        /// </summary>
        public new class MetaClass : TElControlAttribute.MetaClass
        {
            public new static readonly MetaClass Instance;

            protected internal MetaClass()
            {
            }

            static MetaClass() 
            {
                Instance = new MetaClass();
            }

            public override Type ActualType()
            {
                return typeof(TElQueryPendingAttribute);
            }

            public override object @new()
            {
                return new TElQueryPendingAttribute();
            }
        }

        public override TElControlAttribute.MetaClass GetMetaClass()
        { return MetaClass.Instance; }


    }
    /// <summary>
    /// PopLinkRandom attribute: a byte array encoded as an OCTET STRING under its own OID, handled
    /// like the other byte-array attributes.
    /// </summary>
    public class TElPopLinkRandomAttribute : TElControlAttribute
    {
        internal byte[] FPopLinkRandom;


        protected internal override byte[] GetOID()
        {
            byte[] result;
            result = SBConstants.__Global.SB_CMC_OID_POP_LINK_RANDOM;
            return result;
        }

        internal byte[] GetPopLinkRandom()
        {
            byte[] result;
            result = FPopLinkRandom;
            return result;
        }

        internal void SetPopLinkRandom(byte[] Value)
        {
            FPopLinkRandom = SBBufferUtils.__Global.CloneArray(Value);
        }



        public TElPopLinkRandomAttribute()
            :
                base()
        {
            FPopLinkRandom = SBUtils.__Global.EmptyArray();
        }

        public override void Destroy()
        {
            SBUtils.__Global.ReleaseArray(ref FPopLinkRandom);
            base.Destroy();
        }

        /// <summary>
        /// Uses the same size-query rule: a Size smaller than the encoding gives false and the
        /// needed length, and nothing is copied.
        /// </summary>
        public override bool SaveToBuffer(ref byte[] Buffer, int StartIndex, ref int Size)
        {
            bool result;
            byte[] EncValue;

            EncValue = SBASN1.__Global.WriteOctetString(FPopLinkRandom);
            try
            {
                if ((EncValue != null ? EncValue.Length : 0) > Size)
                {
                    Size = (EncValue != null ? EncValue.Length : 0);
                    result = false;
                }
                else
                {
                    Size = (EncValue != null ? EncValue.Length : 0);
                    result = true;
                    SBBufferUtils.__Global.SBMove(EncValue, (int)(0), Buffer, StartIndex, Size);
                }

            }
            finally
            {
                SBUtils.__Global.ReleaseArray(ref EncValue);
            }
            return result;
        }

        /// <summary>
        /// Only a nonempty OCTET STRING is accepted into FPopLinkRandom.
        /// </summary>
        public override void LoadFromBuffer(byte[] Buffer, int StartIndex, int Size)
        {
            int Tag = 0;
            byte[] V = SBASN1Tree.__Global.ASN1ReadSimpleValue(SBStrUtils.__Global.SBCopy(Buffer, StartIndex, Size), ref Tag);
            if ((V != null ? V.Length : 0) == 0 || Tag != SBASN1Tree.__Global.SB_ASN1_OCTETSTRING)
            {
                throw new SBPKCS10.EElCertificateRequestError("Control attribute values is corrupted");
            }

            FPopLinkRandom = V;
        }

        public byte[] OID
        {
            get { return GetOID(); }
        }

        public byte[] PopLinkRandom
        {
            get { return GetPopLinkRandom(); }
            set { SetPopLinkRandom(value); }
        }

        /// <summary>
        /// Metaclass singleton bound to TElPopLinkRandomAttribute.
        /// </summary>
        public new class MetaClass : TElControlAttribute.MetaClass
        {
            public new static readonly MetaClass Instance;

            protected internal MetaClass()
            {
            }

            static MetaClass() 
            {
                Instance = new MetaClass();
            }

            public override Type ActualType()
            {
                return typeof(TElPopLinkRandomAttribute);
            }

            public override object @new()
            {
                return new TElPopLinkRandomAttribute();
            }
        }

        public override TElControlAttribute.MetaClass GetMetaClass()
        { return MetaClass.Instance; }

    }
    #endregion
}
