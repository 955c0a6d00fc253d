/*
 * Holds the CMS revocation-values attribute: a list of CRLs, a list of OCSP responses and one
 * optional other-revocation pair, and converts them to and from a DER SEQUENCE with optional [0],
 * [1] and [2] members. SetValue clears the lists and parses an encoding into them, dropping any
 * item that fails to load. GetValue rebuilds the encoding from the lists only when
 * FRecalculateValue is set; otherwise it returns a clone of the cached FValue. The add, remove and
 * clear methods and the two other-revocation setters all set FRecalculateValue, so edits show up
 * in the next GetValue. Destroy calls the clear methods, which free the list items, before it
 * frees the lists.
 */
using System;

using SBLists;
using SBUtils;
using SBCRL;
using SBOCSPClient;
using SBConstants;
using SBASN1Tree;
using SBBaseClasses;

namespace SBCMS
{
    public class TElCMSRevocationValues : TElCMSProperty
    {
        /// <summary>
        /// Content bytes of the other-revocation type OID, without tag and length. GetValue writes
        /// them under an OBJECT IDENTIFIER tag (6), and SetValue fills this field from that
        /// element's content.
        /// </summary>
        protected internal byte[] FOtherRevType;

        /// <summary>
        /// Complete encoding, header included, of the element that follows the OID; it is written
        /// back without adding another header.
        /// </summary>
        protected internal byte[] FOtherRevValues;

        /// <summary>
        /// CRL objects kept in encoding order; ClearCRLs and RemoveCRL free them.
        /// </summary>
        protected internal ArrayList FCRLs;

        /// <summary>
        /// OCSP response objects kept in encoding order.
        /// </summary>
        protected internal ArrayList FOCSPResponses;

        protected internal override byte[] GetObjectID()
        {
            byte[] result = SBConstants.__Global.SB_OID_REVOCATION_VALUES;
            return result;
        }

        protected internal int GetCRLCount()
        {
            int result = FCRLs.Count;
            return result;
        }

        protected internal int GetOCSPResponseCount()
        {
            int result = FOCSPResponses.Count;
            return result;
        }

        /// <summary>
        /// With FRecalculateValue set, this builds a SEQUENCE (tag 48) and adds up to three
        /// members, each only when it has content. A [0] member (tag 160) wraps a SEQUENCE of CRLs.
        /// A [1] member (tag 161) wraps a SEQUENCE of basic OCSP responses. A [2] member (tag 162)
        /// holds the other-revocation pair. The result is then cached in FValue; without the flag,
        /// a clone of FValue is returned.
        /// </summary>
        protected internal override byte[] GetValue()
        {
            TElASN1ConstrainedTag ValueTag = default(TElASN1ConstrainedTag);
            TElASN1ConstrainedTag InnerTag = default(TElASN1ConstrainedTag);
            TElASN1ConstrainedTag SeqTag = default(TElASN1ConstrainedTag);
            TElASN1SimpleTag ChildTag = default(TElASN1SimpleTag);
            // Scratch buffer reused for every item and released in the outer finally.
            byte[] Buf = SBUtils.__Global.EmptyArray();
            int Size = 0;
            int TmpErr = 0;
            byte[] Result = default(byte[]);
            try
            {
                if (FRecalculateValue)
                {
                    ValueTag = TElASN1ConstrainedTag.CreateInstance();
                    try
                    {
                        ValueTag.TagId = (byte)(48);
                        // An empty CRL list emits no [0] member at all, rather than an empty
                        // SEQUENCE.
                        if (GetCRLCount() > 0)
                        {
                            InnerTag = (TElASN1ConstrainedTag)(ValueTag.GetField(ValueTag.AddField(true)));
                            InnerTag.TagId = (byte)(160);
                            SeqTag = (TElASN1ConstrainedTag)(InnerTag.GetField(InnerTag.AddField(true)));
                            SeqTag.TagId = (byte)(48);
                            // Runs TmpErr from 0 to count-1, with TmpErr serving only as an index.
                            // For 2 CRLs, stop is 1, becomes 2 after the increment, and the body
                            // runs for 0 and 1.
                            int stop = GetCRLCount() - 1;
                            TmpErr = 0;
                            if (TmpErr <= stop)
                            {
                                stop++;
                                do
                                {
                                    ChildTag = (TElASN1SimpleTag)(SeqTag.GetField(SeqTag.AddField(false)));
                                    // The header is switched off because Content below is the
                                    // CRL's full encoding.
                                    ChildTag.WriteHeader = false;
                                    // Size starts at 0 so the first save reports the needed
                                    // length; Buf is resized to it, and the second save writes the
                                    // bytes.
                                    Size = 0;
                                    GetCRL(TmpErr).SaveToBuffer(ref Buf, ref Size);
                                    SBUtils.__Global.SetLength(ref Buf, Size);
                                    GetCRL(TmpErr).SaveToBuffer(ref Buf, ref Size);
                                    SBUtils.__Global.SetLength(ref Buf, Size);
                                    ChildTag.Content = Buf;
                                    TmpErr++;
                                } while (TmpErr != stop);
                            }
                        }
                        if (GetOCSPResponseCount() > 0)
                        {
                            InnerTag = (TElASN1ConstrainedTag)(ValueTag.GetField(ValueTag.AddField(true)));
                            InnerTag.TagId = (byte)(161);
                            SeqTag = (TElASN1ConstrainedTag)(InnerTag.GetField(InnerTag.AddField(true)));
                            SeqTag.TagId = (byte)(48);
                            int stop = GetOCSPResponseCount() - 1;
                            TmpErr = 0;
                            if (TmpErr <= stop)
                            {
                                stop++;
                                do
                                {
                                    ChildTag = (TElASN1SimpleTag)(SeqTag.GetField(SeqTag.AddField(false)));
                                    ChildTag.WriteHeader = false;
                                    Size = 0;
                                    // Each response is written in basic form at offset 0 of Buf,
                                    // sized with the same two-pass save.
                                    GetOCSPResponse(TmpErr).SaveBasic(ref Buf, 0, ref Size);
                                    SBUtils.__Global.SetLength(ref Buf, Size);
                                    GetOCSPResponse(TmpErr).SaveBasic(ref Buf, 0, ref Size);
                                    SBUtils.__Global.SetLength(ref Buf, Size);
                                    ChildTag.Content = Buf;
                                    TmpErr++;
                                } while (TmpErr != stop);
                            }
                        }
                        // The [2] member is emitted only when a type OID is set. FOtherRevValues
                        // then follows the OID, unwrapped, inside the SEQUENCE, which is the shape
                        // SetValue reads back.
                        int OtherRevTypeLen = (FOtherRevType != null) ? FOtherRevType.Length : 0;
                        if (OtherRevTypeLen > 0)
                        {
                            InnerTag = (TElASN1ConstrainedTag)(ValueTag.GetField(ValueTag.AddField(true)));
                            InnerTag.TagId = (byte)(162);
                            SeqTag = (TElASN1ConstrainedTag)(InnerTag.GetField(InnerTag.AddField(true)));
                            SeqTag.TagId = (byte)(48);
                            ChildTag = (TElASN1SimpleTag)(SeqTag.GetField(SeqTag.AddField(false)));
                            ChildTag.TagId = (byte)(6);
                            ChildTag.Content = FOtherRevType;
                            ChildTag = (TElASN1SimpleTag)(SeqTag.GetField(SeqTag.AddField(false)));
                            ChildTag.WriteHeader = false;
                            ChildTag.Content = FOtherRevValues;
                        }
                        // The whole tree is sized and then serialized into Result with the same
                        // two-pass save.
                        Size = 0;
                        ValueTag.SaveToBuffer(ref Result, ref Size);
                        SBUtils.__Global.SetLength(ref Result, Size);
                        ValueTag.SaveToBuffer(ref Result, ref Size);
                        SBUtils.__Global.SetLength(ref Result, Size);
                    }
                    finally
                    {
                        // FreeAndNil takes a ref object, hence the local. The finally frees the
                        // tree even when encoding throws.
                        object TagObj = ValueTag;
                        SBUtils.__Global.FreeAndNil(ref TagObj);
                        ValueTag = (TElASN1ConstrainedTag)TagObj;
                    }
                    // The old cached value is released before the new copy is stored.
                    SBUtils.__Global.ReleaseArray(ref FValue);
                    FValue = SBBufferUtils.__Global.CloneArray(Result);
                }
                else
                {
                    Result = SBBufferUtils.__Global.CloneArray(FValue);
                }
            }
            finally
            {
                SBUtils.__Global.ReleaseArray(ref Buf);
            }
            return Result;
        }

        /// <summary>
        /// The outer tag must be exactly one SEQUENCE, or error 9219 is thrown. Inside it, [0], [1]
        /// and [2] are each optional but are matched only in that order, with i moving past each
        /// one found. For example, a SEQUENCE holding only [1] and [2] leaves i at 0 after the [0]
        /// test, then matches [1] at position 0 and [2] at position 1. A member out of order is
        /// ignored.
        /// </summary>
        protected internal override void SetValue(byte[] Value)
        {
            // Clear runs first so the lists hold only items from Value, even when parsing stops
            // early or throws.
            Clear();
            base.SetValue(Value);
            TElASN1ConstrainedTag PDTag = default(TElASN1ConstrainedTag);
            TElASN1ConstrainedTag SeqTag = default(TElASN1ConstrainedTag);
            TElASN1ConstrainedTag tmpCRLStore = default(TElASN1ConstrainedTag);
            int i = 0;
            int j = 0;
            int Size = 0;
            byte[] Buf = SBUtils.__Global.EmptyArray();
            int Index = 0;
            bool Invalid = false;
            PDTag = TElASN1ConstrainedTag.CreateInstance();
            try
            {
                if (!PDTag.LoadFromBuffer(Value))
                {
                    throw new EElCMSError(9219, "Invalid revocation values");
                }
                if (PDTag.Count != 1 || !PDTag.GetField(0).CheckType((byte)(48), true))
                {
                    throw new EElCMSError(9219, "Invalid revocation values");
                }
                SeqTag = (TElASN1ConstrainedTag)(PDTag.GetField(0));
                i = 0;
                // An empty SEQUENCE ends parsing with both lists empty.
                if (i >= SeqTag.Count)
                {
                    return;
                }
                if (SeqTag.GetField(i).CheckType((byte)(160), true))
                {
                    tmpCRLStore = (TElASN1ConstrainedTag)(SeqTag.GetField(i));
                    // A [0] member whose content is not a single SEQUENCE is skipped, but i still
                    // moves past it.
                    if (tmpCRLStore.Count == 1 && tmpCRLStore.GetField(0).CheckType((byte)(48), true))
                    {
                        tmpCRLStore = (TElASN1ConstrainedTag)(tmpCRLStore.GetField(0));
                        for (j = 0; j <= tmpCRLStore.Count - 1; j++)
                        {
                            // Each child is re-encoded to bytes and loaded into a newly added CRL.
                            Size = 0;
                            tmpCRLStore.GetField(j).SaveToBuffer(ref Buf, ref Size);
                            SBUtils.__Global.SetLength(ref Buf, Size);
                            tmpCRLStore.GetField(j).SaveToBuffer(ref Buf, ref Size);
                            SBUtils.__Global.SetLength(ref Buf, Size);
                            Index = AddCRL();
                            try
                            {
                                // A non-zero return from LoadFromBuffer marks the CRL invalid.
                                Invalid = this[Index].LoadFromBuffer(Buf, 0, Size) != 0;
                            }
                            catch (Exception E)
                            {
                                // When DefaultExceptionHandler returns true, the exception
                                // propagates; otherwise the CRL counts as invalid.
                                if (SBBaseClasses.__Global.DefaultExceptionHandler(E, ""))
                                    throw;
                                Invalid = true;
                            }
                            if (Invalid)
                            {
                                // An invalid entry is removed at once, so the next AddCRL index
                                // lines up with the list again.
                                RemoveCRL(Index);
                            }
                        }
                    }
                    i++;
                }
                if (i >= SeqTag.Count)
                {
                    return;
                }
                if (SeqTag.GetField(i).CheckType((byte)(161), true))
                {
                    tmpCRLStore = (TElASN1ConstrainedTag)(SeqTag.GetField(i));
                    if (tmpCRLStore.Count == 1 && tmpCRLStore.GetField(0).CheckType((byte)(48), true))
                    {
                        tmpCRLStore = (TElASN1ConstrainedTag)(tmpCRLStore.GetField(0));
                        for (j = 0; j <= tmpCRLStore.Count - 1; j++)
                        {
                            Size = 0;
                            tmpCRLStore.GetField(j).SaveToBuffer(ref Buf, ref Size);
                            SBUtils.__Global.SetLength(ref Buf, Size);
                            tmpCRLStore.GetField(j).SaveToBuffer(ref Buf, ref Size);
                            SBUtils.__Global.SetLength(ref Buf, Size);
                            Index = AddOCSPResponse();
                            try
                            {
                                // A response whose Load throws is removed unless the handler asks
                                // for a rethrow; no return code is checked here.
                                get_OCSPResponses(Index).Load(Buf, 0, Size);
                            }
                            catch (Exception E)
                            {
                                if (SBBaseClasses.__Global.DefaultExceptionHandler(E, ""))
                                    throw;
                                RemoveOCSPResponse(Index);
                            }
                        }
                    }
                    i++;
                }
                if (i >= SeqTag.Count)
                {
                    return;
                }
                if (SeqTag.GetField(i).CheckType((byte)(162), true))
                {
                    tmpCRLStore = (TElASN1ConstrainedTag)(SeqTag.GetField(i));
                    if (tmpCRLStore.Count == 1 && tmpCRLStore.GetField(0).CheckType((byte)(48), true))
                    {
                        tmpCRLStore = (TElASN1ConstrainedTag)(tmpCRLStore.GetField(0));
                        // The [2] content is taken only as an exact pair whose first element is a
                        // primitive OID. Other shapes leave the other-revocation fields as they
                        // were, since Clear does not touch them.
                        if (tmpCRLStore.Count == 2 && tmpCRLStore.GetField(0).CheckType((byte)(6), false))
                        {
                            // Only the OID's content bytes are kept, while the second element is
                            // stored with its header.
                            FOtherRevType = ((TElASN1SimpleTag)(tmpCRLStore.GetField(0))).Content;
                            Size = 0;
                            tmpCRLStore.GetField(1).SaveToBuffer(ref Buf, ref Size);
                            SBUtils.__Global.SetLength(ref Buf, Size);
                            tmpCRLStore.GetField(1).SaveToBuffer(ref Buf, ref Size);
                            SBUtils.__Global.SetLength(ref Buf, Size);
                            FOtherRevValues = SBBufferUtils.__Global.CloneArray(Buf);
                        }
                    }
                }
            }
            finally
            {
                object TagObj = PDTag;
                SBUtils.__Global.FreeAndNil(ref TagObj);
                PDTag = (TElASN1ConstrainedTag)TagObj;
                SBUtils.__Global.ReleaseArray(ref Buf);
            }
            // The early returns above skip this line, leaving FRecalculateValue as Clear set it.
            FRecalculateValue = false;
        }

        protected internal void SetOtherRevType(byte[] Value)
        {
            // Stores a clone and marks the encoding for rebuild.
            FOtherRevType = SBBufferUtils.__Global.CloneArray(Value);
            FRecalculateValue = true;
        }

        protected internal void SetOtherRevValues(byte[] Value)
        {
            FOtherRevValues = SBBufferUtils.__Global.CloneArray(Value);
            FRecalculateValue = true;
        }

        public TElAbstractCRL GetCRL(int Index)
        {
            // The as cast yields null for an entry of another type.
            TElAbstractCRL result = FCRLs[Index] as TElAbstractCRL;
            return result;
        }

        public TElOCSPResponse GetOCSPResponse(int Index)
        {
            TElOCSPResponse result = FOCSPResponses[Index] as TElOCSPResponse;
            return result;
        }

        public TElCMSRevocationValues()
        {
            FCRLs = new ArrayList();
            FOCSPResponses = new ArrayList();
        }

        public override void Destroy()
        {
            // Items are freed before the list objects themselves.
            ClearCRLs();
            ClearOCSPResponses();
            object ListObj = FCRLs;
            SBUtils.__Global.FreeAndNil(ref ListObj);
            FCRLs = (ArrayList)ListObj;
            ListObj = FOCSPResponses;
            SBUtils.__Global.FreeAndNil(ref ListObj);
            FOCSPResponses = (ArrayList)ListObj;
            SBUtils.__Global.ReleaseArrays(ref FOtherRevType, ref FOtherRevValues);
            base.Destroy();
        }

        public int AddCRL()
        {
            // Appends an empty CRL with no owner component; the caller fills it through the
            // returned index.
            int result = FCRLs.Add(new TElCertificateRevocationList((TSBComponentBase)null));
            FRecalculateValue = true;
            return result;
        }

        public int AddOCSPResponse()
        {
            int result = FOCSPResponses.Add(new TElOCSPResponse());
            FRecalculateValue = true;
            return result;
        }

        public int IndexOfCRL(TElAbstractCRL Crl)
        {
            int result = 0;
            int i = 0;
            result = -1;
            // Linear search using SameCRL; the result is -1 when the list is empty or no entry
            // matches.
            for (i = 0; i <= FCRLs.Count - 1; i++)
                if ((FCRLs[i] as TElAbstractCRL).SameCRL(Crl))
                {
                    result = i;
                    break;
                }
            return result;
        }

        public int IndexOfOCSPResponse(TElOCSPResponse Resp)
        {
            int result = 0;
            int i = 0;
            result = -1;
            // Linear search using EqualsTo; the result is -1 when the list is empty or no entry
            // matches.
            for (i = 0; i <= FOCSPResponses.Count - 1; i++)
                if ((FOCSPResponses[i] as TElOCSPResponse).EqualsTo(Resp))
                {
                    result = i;
                    break;
                }
            return result;
        }

        public void RemoveCRL(int Index)
        {
            (FCRLs[Index] as TElAbstractCRL).Free();
            FCRLs.RemoveAt(Index);
            FRecalculateValue = true;
        }

        public void RemoveOCSPResponse(int Index)
        {
            FOCSPResponses.RemoveAt(Index);
            FRecalculateValue = true;
        }

        public void ClearCRLs()
        {
            int i = 0;
            for (i = 0; i <= FCRLs.Count - 1; i++)
            {
                (FCRLs[i] as TElAbstractCRL).Free();
            }
            FCRLs.Clear();
            FRecalculateValue = true;
        }

        public void ClearOCSPResponses()
        {
            int i = 0;
            for (i = 0; i <= FOCSPResponses.Count - 1; i++)
            {
                (FOCSPResponses[i] as TElOCSPResponse).Free();
            }
            FOCSPResponses.Clear();
            FRecalculateValue = true;
        }

        /// <summary>
        /// Empties both lists and leaves the other-revocation fields unchanged.
        /// </summary>
        public void Clear()
        {
            ClearCRLs();
            ClearOCSPResponses();
            FRecalculateValue = true;
        }

        /// <summary>
        /// Exposed under the name CRLs; returns the CRL at Index.
        /// </summary>
        [System.Runtime.CompilerServices.IndexerName("CRLs")]
        public TElAbstractCRL this[int Index]
        {
            get { return GetCRL(Index); }
        }

        public TElOCSPResponse get_OCSPResponses(int Index)
        {
            return GetOCSPResponse(Index);
        }

        public int CRLCount
        {
            get { return GetCRLCount(); }
        }

        public int OCSPResponseCount
        {
            get { return GetOCSPResponseCount(); }
        }

        public byte[] OtherRevType
        {
            get { return FOtherRevType; }
            set { SetOtherRevType(value); }
        }

        public byte[] OtherRevValues
        {
            get { return FOtherRevValues; }
            set { SetOtherRevValues(value); }
        }
    }
}
