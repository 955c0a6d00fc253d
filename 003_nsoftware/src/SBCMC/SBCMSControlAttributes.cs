/*
 * Encodes and decodes the values of three control attributes as ASN.1 structures, built with the
 * TElASN1ConstrainedTag and TElASN1SimpleTag tree classes. Each class keeps its decoded fields and
 * returns a fixed OID. SaveToBuffer builds a fresh tag tree and serializes it, and LoadFromBuffer
 * parses a buffer into a tree and walks it, throwing EElCertificateRequestError when the shape
 * does not match; in both cases the temporary tree is freed in a finally block. The status class
 * owns the body part references, pending info and extended fail info it holds, and frees them in
 * Destroy. Each class carries a nested singleton MetaClass that reports the concrete type and can
 * construct a new instance.
 */
using System;

using SBUtils;
using SBASN1;
using SBPKCS10;

using SBAlgorithmIdentifier;
using SBASN1Tree;

using static SBUtils.__Global;
using static SBASN1.__Global;
using static SBASN1Tree.__Global;
using static SBStrUtils.__Global;
using static SBDateUtils.__Global;

namespace SBCMC
{

    /// <summary>
    /// Holds a status value, a list of body part references, an optional status string and at most
    /// one kind of extra information: an integer fail code, pending info, or extended fail info.
    /// The three Has flags select which kind applies.
    /// </summary>
    public class TElCMCStatusInfoV2Attribute : TElControlAttribute
    {
        internal int FCMCStatus;
        /// <summary>
        /// Holds TElBodyPartID and TElBodyPartPath objects, in order; the attribute owns them, and
        /// Destroy frees each one.
        /// </summary>
        internal SBLists.ArrayList FBodyList;
        internal string FStatusString;
        /// <summary>
        /// Selects which kind of extra info SaveToBuffer writes. Loading sets exactly one of the
        /// three flags true, but each setter changes only its own flag, so several can be true at
        /// once after manual assignment.
        /// </summary>
        internal bool FHasFailInfo;
        internal bool FHasPendInfo;
        internal bool FHasExtendedFailInfo;
        internal int FFailInfo;
        /// <summary>
        /// Owned by the attribute: Destroy frees whatever object is held here, including one
        /// assigned through the PendInfo property.
        /// </summary>
        internal TElPendInfo FPendInfo;
        internal TElExtendedFailInfo FExtendedFailInfo;

        /// <summary>
        /// Returns the constant OID shared by every instance; the public OID property reads it
        /// through this method.
        /// </summary>
        protected internal override  byte[] GetOID()
        {
            byte[] result;
			result =  (byte[])SBConstants.__Global.SB_CMC_OID_STATUS_INFO_V2;
			return result;
        }

        internal int GetCMCStatus()
        {
            int result;
            result = FCMCStatus;
            return result;
        }

        /// <summary>
        /// Backs the CMCStatus property setter.
        /// </summary>
        internal void SetCMSStatus(int Value)
        {
            FCMCStatus = Value;
        }

        /// <summary>
        /// Throws ArgumentOutOfRangeException for any index outside 0..Count-1.
        /// </summary>
        internal TElBodyPartReference GetBodyList(int Index)
        {
            TElBodyPartReference result;

            if (Index < 0 || Index >= FBodyList.Count)
                throw new ArgumentOutOfRangeException("Index out of range");
            result = FBodyList[Index] as TElBodyPartReference;

            return result;
        }

        internal int GetBodyListCount()
        {
            int result;
            result = FBodyList.Count;

            return result;
        }

        internal string GetStatusString()
        {
            string result;
            result = FStatusString;

            return result;
        }

        internal void SetStatusString(string Value)
        {
            FStatusString = Value;
        }

        internal bool GetHasPendInfo()
        {
            bool result;
            result = FHasPendInfo;

            return result;
        }

        internal void SetHasPendInfo(bool Value)
        {
            FHasPendInfo = Value;
        }

        internal bool GetHasFailInfo()
        {
            bool result;
            result = FHasFailInfo;

            return result;
        }

        internal void SetHasFailInfo(bool Value)
        {
            FHasFailInfo = Value;
        }

        internal bool GetHasExtendedFailInfo()
        {
            bool result;
            result = FHasExtendedFailInfo;

            return result;
        }

        internal void SetHasExtendedFailInfo(bool Value)
        {
            FHasExtendedFailInfo = Value;
        }

        internal int GetFailInfo()
        {
            int result;
            result = FFailInfo;

            return result;
        }

        internal void SetFailInfo(int Value)
        {
            FFailInfo = Value;
        }

        internal TElPendInfo GetPendInfo()
        {
            TElPendInfo result;
            result = FPendInfo;

            return result;
        }

        internal void SetPendInfo(TElPendInfo Value)
        {
            FPendInfo = Value;
        }

        internal TElExtendedFailInfo GetExtendedFailInfo()
        {
            TElExtendedFailInfo result;
            result = FExtendedFailInfo;

            return result;
        }

        internal void SetExtendedFailInfo(TElExtendedFailInfo Value)
        {
            FExtendedFailInfo = Value;
        }

        /// <summary>
        /// Starts with status 0, an empty body list, an empty status string and no extra info.
        /// SaveToBuffer on a fresh instance therefore throws until a body part reference is added.
        /// </summary>
        public TElCMCStatusInfoV2Attribute() : base()
        {
            FCMCStatus = 0;
            FBodyList = new SBLists.ArrayList();
            FStatusString = "";
            FHasFailInfo = false;
            FHasPendInfo = false;
            FHasExtendedFailInfo = false;
            FFailInfo = 0;
            FPendInfo = null;
            FExtendedFailInfo = null;
        }

        /// <summary>
        /// Frees every body part reference before the list itself, then the pending and extended
        /// fail info if present, and calls the base Destroy last. Each FreeAndNil round trip
        /// through Obj writes the nulled value back into its field.
        /// </summary>
        public override void Destroy()
        {
            int i;
            TElBodyPartReference Ref;
            object Obj;

            for (i = 0; i <= (FBodyList.Count - 1); i++) {
                Ref = ((FBodyList[i]) as TElBodyPartReference);
                Obj = Ref;
                FreeAndNil(ref Obj);
            }

            Obj = FBodyList;
            FreeAndNil(ref Obj);
            FBodyList = (SBLists.ArrayList)Obj;

            if (FPendInfo != null) {
                Obj = FPendInfo;
                FreeAndNil(ref Obj);
                FPendInfo = (TElPendInfo)Obj;
            }
            if (FExtendedFailInfo != null) {
                Obj = FExtendedFailInfo;
                FreeAndNil(ref Obj);
                FExtendedFailInfo = (TElExtendedFailInfo)Obj;
            }

            base.Destroy();
        }

        /// <summary>
        /// Builds SEQUENCE { INTEGER status, SEQUENCE of body part references, optional UTF8String,
        /// optional extra info } and serializes it into Buffer at StartIndex. Throws when the body
        /// list is empty.
        /// </summary>
        public override bool SaveToBuffer(ref byte[] Buffer, int StartIndex, ref int Size)
        {
            bool result = false;
            TElASN1ConstrainedTag TaggedData;
            TElASN1ConstrainedTag BodyTag;
            TElASN1ConstrainedTag Ref1Path;
            TElASN1SimpleTag Ref1Id;
            TElASN1SimpleTag StatusStr;
            object Ref1;
            int I;

            TaggedData = TElASN1ConstrainedTag.CreateInstance();
            try {
                TaggedData.TagId = SB_ASN1_SEQUENCE;

                // The status INTEGER comes first. StatusStr is reused below as a scratch variable
                // for every simple field.
                StatusStr = (TElASN1SimpleTag)(TaggedData.GetField(TaggedData.AddField(false)));
                ASN1WriteInteger(StatusStr, FCMCStatus);

                if (FBodyList.Count == 0)
                    throw new EElCertificateRequestError("BodyList property should contain at least one value");

                BodyTag = (TElASN1ConstrainedTag)(TaggedData.GetField(TaggedData.AddField(true)));
                BodyTag.TagId = SB_ASN1_SEQUENCE;

                for (I = 0; I <= (FBodyList.Count - 1); I++) {
                    Ref1 = FBodyList[I];

                    // Plain IDs go into simple tags and paths into constrained tags; a reference
                    // of any other class adds no element.
                    if (Ref1 is TElBodyPartID) {
                        Ref1Id = (TElASN1SimpleTag)(BodyTag.GetField(BodyTag.AddField(false)));
                        ((TElBodyPartID)Ref1).SaveToTag((TElASN1CustomTag)Ref1Id);
                    }
                    else if (Ref1 is TElBodyPartPath) {
                        Ref1Path = (TElASN1ConstrainedTag)(BodyTag.GetField(BodyTag.AddField(true)));
                        ((TElBodyPartPath)Ref1).SaveToTag((TElASN1CustomTag)Ref1Path);
                    }
                }

                // A null or empty status string is omitted entirely. WriteHeader is turned off, so
                // the tag adds no header of its own around the bytes WriteUTF8String returns.
                if ((FStatusString != null ? FStatusString.Length : 0) > 0) {
                    StatusStr = (TElASN1SimpleTag)(TaggedData.GetField(TaggedData.AddField(false)));
                    StatusStr.WriteHeader = false;
                    StatusStr.Content = WriteUTF8String(FStatusString);
                }

                // Only one kind of extra info is written, chosen in the order fail info, then pend
                // info, then extended fail info. For example, with HasFailInfo and HasPendInfo
                // both true, only the integer FailInfo appears and PendInfo is not written.
                if (FHasFailInfo) {
                    StatusStr = (TElASN1SimpleTag)(TaggedData.GetField(TaggedData.AddField(false)));
                    // Written as a bare INTEGER, which is the first form LoadFailInfoFromTag
                    // accepts.
                    ASN1WriteInteger(StatusStr, FFailInfo);
                }
                else {
                    // Writes a two-element SEQUENCE: the pend token as an OCTET STRING, then the
                    // pend time as a GeneralizedTime. FPendInfo is read directly, so it must be
                    // set whenever HasPendInfo is true and HasFailInfo is false.
                    if (FHasPendInfo) {
                        Ref1Path = (TElASN1ConstrainedTag)(TaggedData.GetField(TaggedData.AddField(true)));
                        Ref1Path.TagId = SB_ASN1_SEQUENCE;
                        StatusStr = (TElASN1SimpleTag)(Ref1Path.GetField(Ref1Path.AddField(false)));
                        StatusStr.WriteHeader = false;
                        StatusStr.Content = WriteOctetString(FPendInfo.PendToken);
                        StatusStr = (TElASN1SimpleTag)(Ref1Path.GetField(Ref1Path.AddField(false)));
                        StatusStr.WriteHeader = false;
                        StatusStr.Content = WriteGeneralizedTime(FPendInfo.PendTime);
                    }
                    else {
                        if (FHasExtendedFailInfo) {
                            // Writes SEQUENCE { OBJECT IDENTIFIER (universal tag 6) with the
                            // FailInfoOID bytes as content, FailInfoValue emitted unchanged }.
                            // LoadExtendedFailInfo stores the value as a complete encoded element,
                            // so no header is added here.
                            Ref1Path = (TElASN1ConstrainedTag)(TaggedData.GetField(TaggedData.AddField(true)));
                            Ref1Path.TagId = SB_ASN1_SEQUENCE;
                            StatusStr = (TElASN1SimpleTag)(Ref1Path.GetField(Ref1Path.AddField(false)));
                            StatusStr.TagId = 6;
                            StatusStr.Content = FExtendedFailInfo.FailInfoOID;
                            StatusStr = (TElASN1SimpleTag)(Ref1Path.GetField(Ref1Path.AddField(false)));
                            StatusStr.WriteHeader = false;
                            StatusStr.Content = FExtendedFailInfo.FailInfoValue;
                        }
                    }
                }

                // The boolean result and the updated Size come straight from the tree's own
                // SaveToBuffer.
                result = TaggedData.SaveToBuffer(ref Buffer, StartIndex, ref Size);
            }
            finally {
                object Obj = TaggedData;
                FreeAndNil(ref Obj);
                TaggedData = (TElASN1ConstrainedTag)Obj;
            }
            return result;
        }

        /// <summary>
        /// Expects Buffer to hold one SEQUENCE of two to four fields: the status INTEGER, the body
        /// list SEQUENCE, then optionally a status string and extra info. Any mismatch throws
        /// EElCertificateRequestError.
        /// </summary>
        public override void LoadFromBuffer(byte[] Buffer, int StartIndex, int Size)
        {
            TElASN1ConstrainedTag TaggedData = TElASN1ConstrainedTag.CreateInstance();

            try {
                // TaggedData serves as a container for the parsed top-level elements, so Count
                // must be exactly 1; a second element after the sequence makes the value invalid.
                if (!TaggedData.LoadFromBuffer(Buffer, StartIndex, Size) ||
                (TaggedData.Count != 1))
                    throw new EElCertificateRequestError("Control attribute values is corrupted");

                if (!TaggedData.GetField(0).IsConstrained)
                    throw new EElCertificateRequestError("Control attribute values is corrupted");

                TElASN1ConstrainedTag Content = (TElASN1ConstrainedTag)(TaggedData.GetField(0));

                // Two fields is the minimum (status and body list) and four the maximum (both
                // optional fields present).
                if (Content.CheckType(SB_ASN1_SEQUENCE, true) == false || Content.Count < 2 || Content.Count > 4)
                    throw new EElCertificateRequestError("Control attribute values is corrupted");

                // The status must be a primitive INTEGER; its value is read with ASN1ReadInteger.
                if (Content.GetField(0).IsConstrained)
                    throw new EElCertificateRequestError("Control attribute values is corrupted");

                TElASN1ConstrainedTag BodyID;
                TElASN1CustomTag Ref1;
                TElASN1SimpleTag Tag;

                Tag = (TElASN1SimpleTag)(Content.GetField(0));

                if (Tag.CheckType(SB_ASN1_INTEGER, false) == false)
                    throw new EElCertificateRequestError("Control attribute values is corrupted");

                FCMCStatus = ASN1ReadInteger(Tag);

                // Field 1 must be a constructed SEQUENCE holding the body part references.
                if (Content.GetField(1).IsConstrained == false)
                    throw new EElCertificateRequestError("Control attribute values is corrupted");

                BodyID = (TElASN1ConstrainedTag)(Content.GetField(1));

                if (BodyID.CheckType(SB_ASN1_SEQUENCE, true) == false)
                    throw new EElCertificateRequestError("Control attribute values is corrupted");

                // The list is rebuilt from the input. An empty body SEQUENCE is accepted here and
                // leaves the list empty, which SaveToBuffer would then refuse.
                FBodyList.Clear();
                // Each INTEGER element becomes a TElBodyPartID and each SEQUENCE becomes a
                // TElBodyPartPath, kept in input order; any other element type aborts the load.
                for (int I = 0; I <= (BodyID.Count - 1); I++) {
                    if (BodyID.GetField(I).CheckType(SB_ASN1_INTEGER, false)) {
                        Tag = (TElASN1SimpleTag)BodyID.GetField(I);

                        TElBodyPartReference Ref = new TElBodyPartID();
                        ((TElBodyPartID)Ref).LoadFromTag(Tag);
                        FBodyList.Add(Ref);
                    }
                    else if (BodyID.GetField(I).CheckType(SB_ASN1_SEQUENCE, true)) {
                        Ref1 = (TElASN1CustomTag)BodyID.GetField(I);

                        TElBodyPartReference Ref = new TElBodyPartPath();
                        ((TElBodyPartPath)Ref).LoadFromTag(Ref1);
                        FBodyList.Add(Ref);
                    }
                    else
                        throw new EElCertificateRequestError("Control attribute values is corrupted");
                }

                // Field 2 is tested for UTF8String (universal tag 12). With three fields, a
                // UTF8String there is the status string and nothing follows, while anything else
                // there is passed on as extra info. With four fields and a status string at index
                // 2, index 3 is the extra info.
                if (Content.Count > 2) {
                    TElASN1CustomTag LastTag = Content.GetField(2);
                    bool IsStatusStr;

                    if (LastTag.CheckType(12, false)) {
                        IsStatusStr = true;

                        Tag = (TElASN1SimpleTag)LastTag;
                        FStatusString = UTF8ToStr(Tag.Content);
                    }
                    else {
                        IsStatusStr = false;
                        LoadFailInfoFromTag(LastTag);
                    }

                    if (IsStatusStr && Content.Count == 4)
                        LoadFailInfoFromTag(Content.GetField(3));
                }
            }
            finally {
                object Obj = TaggedData;
                FreeAndNil(ref Obj);
                TaggedData = (TElASN1ConstrainedTag)Obj;
            }
        }


        /// <summary>
        /// Appends Ref and returns its index; the attribute takes ownership, so Destroy will free
        /// it.
        /// </summary>
        public int AddBodyPartReference(TElBodyPartReference Ref)
        {
            int result;
            result = FBodyList.Add(Ref);

            return result;
        }

        /// <summary>
        /// Only takes the reference out of the list and calls no FreeAndNil on it. Throws
        /// ArgumentOutOfRangeException outside 0..Count-1.
        /// </summary>
        public void RemoveBodyPartReferece(int Idx)
        {
            if (Idx < 0 || Idx >= FBodyList.Count)
                throw new ArgumentOutOfRangeException("Index out of range");

            FBodyList.RemoveAt(Idx);
        }

        /// <summary>
        /// Public surface: each property forwards to its Get or Set method, with no validation on
        /// assignment.
        /// </summary>
        public byte[] OID { get { return GetOID(); } }
        public int CMCStatus { get { return GetCMCStatus(); } set { SetCMSStatus(value); }	}
        /// <summary>
        /// Read-only indexer exposed under the name BodyList; it goes through GetBodyList's range
        /// check.
        /// </summary>
        [System.Runtime.CompilerServices.IndexerName("BodyList")]
        public TElBodyPartReference this[int Index] { get { return GetBodyList(Index); } }

        public int BodyListCount { get { return GetBodyListCount(); } }
        public string StatusString { get { return GetStatusString(); } set { SetStatusString(value); }	}
        public bool HasPendInfo { get { return GetHasPendInfo(); } set { SetHasPendInfo(value); }	}
        public bool HasFailInfo { get { return GetHasFailInfo(); } set { SetHasFailInfo(value); }	}
        public bool HasExtendedFailInfo { get { return GetHasExtendedFailInfo(); } set { SetHasExtendedFailInfo(value); }	}
        public int FailInfo { get { return GetFailInfo(); } set { SetFailInfo(value); }	}
        public TElPendInfo PendInfo { get { return GetPendInfo(); } set { SetPendInfo(value); }	}
        public TElExtendedFailInfo ExtendedFailInfo { get { return GetExtendedFailInfo(); } set { SetExtendedFailInfo(value); }	}
        /// <summary>
        /// Returns the shared MetaClass singleton for this type.
        /// </summary>
        public override TElControlAttribute.MetaClass GetMetaClass()
        {
            TElControlAttribute.MetaClass result;
            result = TElCMCStatusInfoV2Attribute.MetaClass.Instance;
            return result;
        }

        /// <summary>
        /// Stores an integer fail code and makes fail info the sole kind of extra info by clearing
        /// the pend and extended flags.
        /// </summary>
        internal void LoadFailInfo(TElASN1SimpleTag Tag)
        {
            FFailInfo = ASN1ReadInteger(Tag);
            FHasPendInfo = false;
            FHasFailInfo = true;
            FHasExtendedFailInfo = false;
        }

        /// <summary>
        /// Reads a two-field sequence (an OCTET STRING token, then a GeneralizedTime, universal tag
        /// 24) into a new TElPendInfo. On any error the new object is freed and FPendInfo is reset
        /// to null before the exception is rethrown.
        /// </summary>
        internal void LoadPendInfo(TElASN1ConstrainedTag Tag)
        {
            byte[] v;
            string s;
            FPendInfo = new TElPendInfo();
            try {
                TElASN1SimpleTag vv = (TElASN1SimpleTag)Tag.GetField(0);
                if (!vv.CheckType(SB_ASN1_OCTETSTRING, false))
                    throw new EElCertificateRequestError("Control attribute values is corrupted");
                v = vv.Content;
                FPendInfo.FPendToken = v;

                vv = (TElASN1SimpleTag)Tag.GetField(1);
                if (!vv.CheckType(24, false))
                    throw new EElCertificateRequestError("Control attribute values is corrupted");
                v = vv.Content;
                // The time's content bytes are turned into a string byte for byte before
                // GeneralizedTimeToDateTime parses them.
                s = StringOfBytes(v);
                FPendInfo.FPendTime = GeneralizedTimeToDateTime(s);
                // The flags change only after both fields have parsed, so a failure leaves them as
                // they were.
                FHasPendInfo = true;
                FHasFailInfo = false;
                FHasExtendedFailInfo = false;
            }
            catch (System.Exception) {
                object Obj = FPendInfo;
                FreeAndNil(ref Obj);
                FPendInfo = (TElPendInfo)Obj;
                throw;
            }
        }

        /// <summary>
        /// Reads the OID from field 0 and keeps field 1 as its full serialized encoding, header
        /// included, so any element type is accepted there. On error the new object is freed and
        /// the exception rethrown.
        /// </summary>
        internal void LoadExtendedFailInfo(TElASN1ConstrainedTag Tag)
        {
            TElASN1SimpleTag st;
            TElASN1CustomTag Ct;

            byte[] B = null;
            int I;

            FExtendedFailInfo = new TElExtendedFailInfo();
            try {
                st = (TElASN1SimpleTag)Tag.GetField(0);
                if (!st.CheckType(6, false))
                    throw new EElCertificateRequestError("Control attribute values is corrupted");
                FExtendedFailInfo.FailInfoOID = st.Content;

                Ct = Tag.GetField(1);
                // Two-pass serialization. The first SaveToBuffer, called with an empty array and I
                // = 0, leaves the needed length in I; the array is then sized to that length and
                // the second call fills it. The final SetLength trims the array to the length
                // actually written.
                SetLength(ref B, 0);
                I = 0;
                Ct.SaveToBuffer(ref B, 0, ref I);
                SetLength(ref B, I);
                Ct.SaveToBuffer(ref B, 0, ref I);
                SetLength(ref B, I);
                FExtendedFailInfo.FailInfoValue = B;
                ReleaseArray(ref B); // required to reinit array variable
                // Extended fail info becomes the sole kind of extra info once the OID and value
                // are both stored.
                FHasPendInfo = false;
                FHasFailInfo = false;
                FHasExtendedFailInfo = true;
            }
            catch (System.Exception) {
                object Obj = FExtendedFailInfo;
                FreeAndNil(ref Obj);
                FExtendedFailInfo = (TElExtendedFailInfo)Obj;
                throw;
            }
        }

        /// <summary>
        /// Dispatches on the shape of the extra-info element. An INTEGER goes to LoadFailInfo. A
        /// two-element SEQUENCE goes to LoadPendInfo when it starts with an OCTET STRING, or to
        /// LoadExtendedFailInfo when it starts with an OBJECT IDENTIFIER. A SEQUENCE of any other
        /// size or first element throws.
        /// </summary>
        internal void LoadFailInfoFromTag(TElASN1CustomTag Tag)
        {
            if (Tag.CheckType(SB_ASN1_INTEGER, false)) {
                // some implementations appear to write failInfo incorrectly, encoding is as integer directly
                LoadFailInfo((TElASN1SimpleTag)(Tag));
            }
            else {
                if (Tag.CheckType(SB_ASN1_SEQUENCE, true)) {
                    TElASN1ConstrainedTag Seq = (TElASN1ConstrainedTag)(Tag);
                    if (Seq.Count != 2)
                        throw new EElCertificateRequestError("Control attribute values is corrupted");
                    if (Seq.GetField(0).CheckType(SB_ASN1_OCTETSTRING, false))
                        LoadPendInfo(Seq);
                    else if (Seq.GetField(0).CheckType(6, false))
                        LoadExtendedFailInfo(Seq);
                    else
                        throw new EElCertificateRequestError("Control attribute values is corrupted");
                }
            }
        }

        /// <summary>
        /// Singleton metaclass, created once in the static constructor, that reports
        /// TElCMCStatusInfoV2Attribute as the concrete type and creates new, empty instances of it.
        /// </summary>
        public new class MetaClass : TElControlAttribute.MetaClass
        {
            public static readonly MetaClass Instance;//current instance

            static MetaClass()
            {
                Instance = new MetaClass();
            }


            public override Type ActualType()
            {
                Type Result;
                Result =  typeof(TElCMCStatusInfoV2Attribute);
                
                return Result;
            }

            public override object @new()
            {
                object Result;
                Result = new TElCMCStatusInfoV2Attribute();
                
                return Result;
            }
            protected internal MetaClass()
            {
            }
        }

    }

    /// <summary>
    /// Holds a sequence number, a hash algorithm and a list of trust anchor hashes, encoded as
    /// SEQUENCE { INTEGER, AlgorithmIdentifier, SEQUENCE OF OCTET STRING }.
    /// </summary>
    public class TElPublishTrustAnchorsAttribute : TElControlAttribute
    {
        internal int FSeqNumber;
        /// <summary>
        /// Owned by the attribute: Destroy frees whatever object is held here, including one
        /// assigned through the HashAlgorithm property.
        /// </summary>
        internal TElAlgorithmIdentifier FHashAlgorithm;
        /// <summary>
        /// Each entry holds the raw hash bytes of one anchor and is written as an OCTET STRING.
        /// </summary>
        internal byte[][] FAnchorHashes;

        protected internal override byte[] GetOID()
        {
            byte[] result;
			result =  (byte[])SBConstants.__Global.SB_CMC_OID_TRUSTED_ANCHORS;
			return result;
        }

        internal int GetSeqNumber()
        {
            int result;
            result = FSeqNumber;

            return result;
        }

        internal void SetSeqNumber(int Value)
        {
            FSeqNumber = Value;
        }

        internal TElAlgorithmIdentifier GetHashAlgorithm()
        {
            TElAlgorithmIdentifier result;
            result = FHashAlgorithm;

            return result;
        }

        internal void SetHashAlgorithm(TElAlgorithmIdentifier Value)
        {
            FHashAlgorithm = Value;
        }

        internal byte[][] GetAnchorHashes()
        {
            byte[][] result;
            result = FAnchorHashes;

            return result;
        }

        internal void SetAnchorHashes(byte[][] Value)
        {
            FAnchorHashes = Value;
        }

        /// <summary>
        /// Starts with sequence number 0, no hash algorithm and an empty hash array. SaveToBuffer
        /// dereferences the hash algorithm, so it must be assigned before saving.
        /// </summary>
        public TElPublishTrustAnchorsAttribute() : base()
        {
            FSeqNumber = 0;
            FHashAlgorithm = null;
            SetLength(ref FAnchorHashes, 0);
        }

        /// <summary>
        /// Frees the hash algorithm if one is held, then calls the base Destroy.
        /// </summary>
        public override void Destroy()
        {
            if (FHashAlgorithm != null) {
                object Obj = FHashAlgorithm;
                FreeAndNil(ref Obj);
                FHashAlgorithm = (TElAlgorithmIdentifier)Obj;
            }
            base.Destroy();
        }

        public override bool SaveToBuffer(ref byte[] Buffer, int StartIndex, ref int Size)
        {
            bool result = false;
            TElASN1ConstrainedTag TaggedData;
            TElASN1ConstrainedTag Content;
            TElASN1SimpleTag Tag;
            int I;

            TaggedData = TElASN1ConstrainedTag.CreateInstance();
            try {
                TaggedData.TagId = SB_ASN1_SEQUENCE;

                Tag = (TElASN1SimpleTag)(TaggedData.GetField(TaggedData.AddField(false)));
                ASN1WriteInteger(Tag, FSeqNumber);

                Content = (TElASN1ConstrainedTag)(TaggedData.GetField(TaggedData.AddField(true)));
                // The algorithm identifier fills its own constrained tag through SaveToTag.
                FHashAlgorithm.SaveToTag(Content);
                Content = (TElASN1ConstrainedTag)(TaggedData.GetField(TaggedData.AddField(true)));
                Content.TagId = SB_ASN1_SEQUENCE;
                // A null FAnchorHashes counts as zero entries and yields an empty inner SEQUENCE.
                for (I = 0; I <= ((FAnchorHashes != null ? FAnchorHashes.Length : 0) - 1); I++) {
                    Tag = (TElASN1SimpleTag)(Content.GetField(Content.AddField(false)));
                    Tag.WriteHeader = false;
                    Tag.Content = WriteOctetString(FAnchorHashes[I]);
                }

                result = TaggedData.SaveToBuffer(ref Buffer, StartIndex, ref Size);
            }
            finally {
                object Obj = TaggedData;
                FreeAndNil(ref Obj);
                TaggedData = (TElASN1ConstrainedTag)Obj;
            }
            return result;
        }

        /// <summary>
        /// Accepts exactly one top-level SEQUENCE of three fields, with an INTEGER first and a
        /// SEQUENCE last. Field 1 is handed to TElAlgorithmIdentifier.CreateFromTag, and its result
        /// is stored in FHashAlgorithm.
        /// </summary>
        public override void LoadFromBuffer(byte[] Buffer, int StartIndex, int Size)
        {
            TElASN1ConstrainedTag TaggedData = TElASN1ConstrainedTag.CreateInstance();

            try {
                if (!TaggedData.LoadFromBuffer(Buffer, StartIndex, Size) ||
                (TaggedData.Count != 1))
                    throw new EElCertificateRequestError("Control attribute values is corrupted");

                TElASN1ConstrainedTag Content = (TElASN1ConstrainedTag)(TaggedData.GetField(0));

                if (Content.CheckType(SB_ASN1_SEQUENCE, true) == false || Content.Count != 3 || Content.GetField(0).CheckType(SB_ASN1_INTEGER, false) == false || Content.GetField(2).CheckType(SB_ASN1_SEQUENCE, true) == false)
                    throw new EElCertificateRequestError("Control attribute values is corrupted");

                TElASN1CustomTag TempTag;
                TElASN1SimpleTag TempTagVal;

                TempTag = Content.GetField(0);

                FSeqNumber = ASN1ReadInteger((TElASN1SimpleTag)(TempTag));

                TempTag = Content.GetField(1);

                FHashAlgorithm = TElAlgorithmIdentifier.CreateFromTag((TElASN1ConstrainedTag)TempTag);

                TElASN1ConstrainedTag TaggedAnchorHashes;

                TaggedAnchorHashes = (TElASN1ConstrainedTag)(Content.GetField(2));

                // The array is sized to the element count first. If an element is not an OCTET
                // STRING, the load throws partway, and earlier slots stay filled.
                SetLength(ref FAnchorHashes, TaggedAnchorHashes.Count);

                for (int I = 0; I <= (TaggedAnchorHashes.Count - 1); I++) {
                    TempTagVal = (TElASN1SimpleTag)TaggedAnchorHashes.GetField(I);
                    if (TempTagVal.CheckType(SB_ASN1_OCTETSTRING, false) == false)
                        throw new EElCertificateRequestError("Control attribute values is corrupted");

                    // Stores only the content bytes of each OCTET STRING, that is, the hash
                    // without its tag and length.
                    FAnchorHashes[I] = TempTagVal.Content;
                }
            }
            finally {
                object Obj = TaggedData;
                FreeAndNil(ref Obj);
                TaggedData = (TElASN1ConstrainedTag)Obj;
            }
        }

        public byte[] OID { get { return GetOID(); } }
        public int SeqNumber { get { return GetSeqNumber(); } set { SetSeqNumber(value); }	}
        public TElAlgorithmIdentifier HashAlgorithm { get { return GetHashAlgorithm(); } set { SetHashAlgorithm(value); }	}
        public byte[][] AnchorHashes { get { return GetAnchorHashes(); } set { SetAnchorHashes(value); }	}
        /// <summary>
        /// Returns the shared MetaClass singleton for this type.
        /// </summary>
        public override TElControlAttribute.MetaClass GetMetaClass()
        {
            TElControlAttribute.MetaClass result;
            result = TElPublishTrustAnchorsAttribute.MetaClass.Instance;
            return result;
        }

        /// <summary>
        /// Singleton metaclass that reports TElPublishTrustAnchorsAttribute as the concrete type
        /// and creates new, empty instances of it.
        /// </summary>
        public new class MetaClass : TElControlAttribute.MetaClass
        {
            public static readonly MetaClass Instance;//current instance

            static MetaClass()
            {
                Instance = new MetaClass();
            }


            public override Type ActualType()
            {
                Type Result;
                Result =  typeof(TElPublishTrustAnchorsAttribute);
                
                return Result;
            }

            public override object @new()
            {
                object Result;
                Result = new TElPublishTrustAnchorsAttribute();
                
                return Result;
            }
            protected internal MetaClass()
            {
            }
        }

    }

    /// <summary>
    /// Carries a single integer value, encoded as one bare ASN.1 INTEGER with no enclosing
    /// sequence.
    /// </summary>
    public class TElAuthenticatedDataAttribute : TElControlAttribute
    {
        internal int FAuthPublish;

        protected internal override byte[] GetOID()
        {
            byte[] result;
			result =  (byte[])SBConstants.__Global.SB_CMC_OID_AUTH_DATA;
			return result;
        }

        internal int GetAuthPublish()
        {
            int result;
            result = FAuthPublish;

            return result;
        }

        internal void SetAuthPublish(int Value)
        {
            FAuthPublish = Value;
        }

        /// <summary>
        /// Starts with the value 0.
        /// </summary>
        public TElAuthenticatedDataAttribute() : base()
        {
            FAuthPublish = 0;
        }

        /// <summary>
        /// Serializes just the INTEGER tag, returning that tag's own SaveToBuffer result and Size.
        /// </summary>
        public override bool SaveToBuffer(ref byte[] Buffer, int StartIndex, ref int Size)
        {
            bool result = false;
            TElASN1SimpleTag Tag;

            Tag = TElASN1SimpleTag.CreateInstance();
            try {
                ASN1WriteInteger(Tag, FAuthPublish);
                result = Tag.SaveToBuffer(ref Buffer, StartIndex, ref Size);
            }
            finally {
                object Obj = Tag;
                FreeAndNil(ref Obj);
                Tag = (TElASN1SimpleTag)Obj;
            }
            return result;
        }

        /// <summary>
        /// Parses Buffer as a container that must hold exactly one element, and that element must
        /// be an INTEGER; its value replaces FAuthPublish.
        /// </summary>
        public override void LoadFromBuffer(byte[] Buffer, int StartIndex, int Size)
        {
            TElASN1ConstrainedTag TaggedData = TElASN1ConstrainedTag.CreateInstance();

            try {
                if (!TaggedData.LoadFromBuffer(Buffer, StartIndex, Size) ||
                (TaggedData.Count != 1))
                    throw new EElCertificateRequestError("Control attribute values is corrupted");

                TElASN1SimpleTag Content = (TElASN1SimpleTag)(TaggedData.GetField(0));

                if (Content.CheckType(SB_ASN1_INTEGER, false) == false)
                    throw new EElCertificateRequestError("Control attribute values is corrupted");

                FAuthPublish = ASN1ReadInteger(Content);
            }
            finally {
                object Obj = TaggedData;
                FreeAndNil(ref Obj);
                TaggedData = (TElASN1ConstrainedTag)Obj;
            }
        }

        public byte[] OID { get { return GetOID(); } }
        public int AuthPublish { get { return GetAuthPublish(); } set { SetAuthPublish(value); }	}
        /// <summary>
        /// Returns the shared MetaClass singleton for this type.
        /// </summary>
        public override TElControlAttribute.MetaClass GetMetaClass()
        {
            TElControlAttribute.MetaClass result;
            result = TElAuthenticatedDataAttribute.MetaClass.Instance;
            return result;
        }

        /// <summary>
        /// Singleton metaclass that reports TElAuthenticatedDataAttribute as the concrete type and
        /// creates new instances of it with value 0.
        /// </summary>
        public new class MetaClass : TElControlAttribute.MetaClass
        {
            public static readonly MetaClass Instance;//current instance

            static MetaClass()
            {
                Instance = new MetaClass();
            }


            public override Type ActualType()
            {
                Type Result;
                Result =  typeof(TElAuthenticatedDataAttribute);
                
                return Result;
            }

            public override object @new()
            {
                object Result;
                Result = new TElAuthenticatedDataAttribute();
                
                return Result;
            }
            protected internal MetaClass()
            {
            }
        }
    }

}
