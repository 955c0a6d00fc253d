/*
 * Defines six TLS hello extension classes on top of TElCustomSSLExtension: supported elliptic
 * curves, certificate hash types, heartbeat, signature algorithms, SRP username and extended
 * master secret. Each class reports a fixed type code and ignores attempts to set it. It also
 * reports fixed answers about TLS 1.0 and TLS 1.3 support and TLS 1.3 placement. Where a class
 * overrides the data accessors, SetExtensionData hands the raw bytes to the base class and then
 * parses them into the class's fields, and GetExtensionData rebuilds the payload from those
 * fields. Each Assign checks that the source is the same class and raises EConvertError otherwise,
 * then copies base state before the subclass fields.
 */
using SBSSLCommon;

using System;

using SBBaseClasses;
using SBBufferUtils;
using SBSSLConstants;
using SBStrUtils;
using SBUtils;

namespace SBSSLCommon
{
    /// <summary>
    /// TLS extension for announcing supported elliptic curves (both for client and server)
    /// </summary>
    public class TElECCurvesSSLExtension : TElCustomSSLExtension
    {
        /// <summary>
        /// Curve identifiers in the order they were enabled. SetCurves appends a value only when it
        /// is absent, so a list built through it has no duplicates. The count checks in this class
        /// treat a null array as an empty list.
        /// </summary>
        internal int[] FCurves;

        /// <summary>
        /// Ignored: the type code is fixed by GetExtensionType, so assigned values have no effect.
        /// </summary>
        protected internal override void SetExtensionType(int Value)
        {
        }

        /// <summary>
        /// Fixed TLS extension type code 10, which is the code for the supported elliptic curves
        /// (groups) list.
        /// </summary>
        protected internal override int GetExtensionType()
        {
            int Result = 10;
            return Result;
        }

        protected internal override bool GetSupportedByTLS10()
        {
            bool Result = true;
            return Result;
        }

        /// <summary>
        /// Also offered under TLS 1.3. There it goes in the ClientHello, as GetTLS13Disposition
        /// says, but not in a HelloRetryRequest.
        /// </summary>
        protected internal override bool GetSupportedByTLS13()
        {
            bool Result = true;
            return Result;
        }

        protected internal override bool GetTLS13AllowedInHelloRetryRequest()
        {
            bool Result = false;
            return Result;
        }

        protected internal override TSBSSLExtensionDisposition GetTLS13Disposition()
        {
            TSBSSLExtensionDisposition Result = TSBSSLExtensionDisposition.tedClientHello;
            return Result;
        }

        protected internal override int GetTLS13SupportedDispositions()
        {
            int Result = 5;
            return Result;
        }

        public TElECCurvesSSLExtension()
        {
            // Starts with an empty, non-null list, so no curves are announced until SetCurves adds
            // them.
            SBUtils.__Global.SetLength(ref FCurves, 0);
        }

        public override void Destroy()
        {
            // Order: Clear first, then the curve array is released, and base.Destroy runs last.
            Clear();
            SBUtils.__Global.ReleaseArray(ref FCurves);
            base.Destroy();
        }

        public override void Assign(TElCustomSSLExtension Source)
        {
            // Only the same extension class can be copied. Any other type, and also a null Source,
            // fails the is-test and raises EConvertError before anything is changed.
            if (!(Source is TElECCurvesSSLExtension))
            {
                throw new EConvertError("Invalid object type");
            }
            base.Assign(Source);
            // Base fields are taken first, then the curve list is replaced by CloneArray of the
            // source's list.
            FCurves = SBBufferUtils.__Global.CloneArray(((Source as TElECCurvesSSLExtension))
                .FCurves);
        }

        public void SetCurves(int Curve, bool Enabled)
        {
            int I = 0;
            while ((I < ((FCurves != null) ? ((System.Array)FCurves).Length : 0)) && 
                (FCurves[I] != Curve)) I++;
            // Removal keeps the order of the remaining curves by shifting later entries one slot
            // left, then dropping the last slot.
            if ((I < ((FCurves != null) ? ((System.Array)FCurves).Length : 0)) && !(Enabled))
            {
                // Example: with [23,24,25], SetCurves(24,false) finds I=1. The shift gives
                // [23,25,25], and the length cut leaves [23,25].
                while (I < (((FCurves != null) ? ((System.Array)FCurves).Length : 0) - 1))
                {
                    FCurves[I] = FCurves[I + 1];
                    I++;
                }
                SBUtils.__Global.SetLength(ref FCurves, ((FCurves != null) ? ((System.Array)
                    FCurves).Length : 0) - 1);
            }
            else
            {
                // Append case. With [23,25], SetCurves(26,true) ends the search at I=2 (the
                // length), grows the list to 3 and stores 26 in the new last slot.
                if ((I == ((FCurves != null) ? ((System.Array)FCurves).Length : 0)) && 
                    Enabled)
                {
                    SBUtils.__Global.SetLength(ref FCurves, ((FCurves != null) ? ((System.Array)FCurves)
                        .Length : 0) + 1);
                    FCurves[((FCurves != null) ? ((System.Array)FCurves).Length : 0) - 1] = 
                        Curve;
                }
            }
        }

        public bool IsCurveEnabled(int Curve)
        {
            int I;
            bool Result = false;
            // With a null or empty list the upper bound is -1, so the loop body never runs and the
            // result is false.
            for (I = 0; I <= ((FCurves != null) ? ((System.Array)FCurves).Length : 0) - 
                1; I++)
            {
                if (FCurves[I] == Curve)
                {
                    Result = true;
                    break;
                }
            }
            return Result;
        }

        public int GetCurve(int Index)
        {
            // The index is not range-checked here: Index must lie in 0..GetCurveCount()-1,
            // otherwise the array access throws.
            int Result = FCurves[Index];
            return Result;
        }

        public int GetCurveCount()
        {
            int Result = ((FCurves != null) ? ((System.Array)FCurves).Length : 0);
            return Result;
        }
    }

    /// <summary>
    /// TLS extension for announcing the supported certificate hash types.
    /// </summary>
    public class TElCertHashTypesSSLExtension : TElCustomSSLExtension
    {
        /// <summary>
        /// One flag per hash algorithm. The flags decide which codes GetExtensionData writes, and
        /// SetExtensionData sets them from a received list.
        /// </summary>
        internal bool FMD5;

        internal bool FSHA1;

        internal bool FSHA256;

        internal bool FSHA384;

        internal bool FSHA512;

        protected internal override void SetExtensionType(int Value)
        {
        }

        protected internal override int GetExtensionType()
        {
            // Fixed code 1000; the setter above ignores any value assigned to the type.
            int Result = 1000;
            return Result;
        }

        protected internal override void SetExtensionData(byte[] Value)
        {
            int L;
            int I;
            // The raw payload is passed to the base class before parsing. All five flags are
            // cleared first, so only algorithms listed in Value end up enabled. An empty or null
            // Value returns with all five off.
            base.SetExtensionData(Value);
            FMD5 = false;
            FSHA1 = false;
            FSHA256 = false;
            FSHA384 = false;
            FSHA512 = false;
            if ((((object)Value == System.DBNull.Value || Value == null) ? 0 : ((System.Array)Value).Length) < 
                1)
            {
                return;
            }
            // The first byte is the declared count of algorithm codes that follow it.
            L = Value[0];
            // The loop stops at the smaller of the declared count and the bytes actually present.
            // Example: {3,x,y,z,w} has length 5, min(4,3)=3, so bytes 1..3 are read and w is
            // ignored; {9,x} reads only byte 1.
            for (I = 1; I <= Math.Min((((object)Value == System.DBNull.Value || Value == null) ? 0 : ((System.Array)Value).Length) -
                 1, L); I++)
            {
                // Bytes that match none of the five algorithm codes are skipped, and a repeated
                // code just sets the same flag again.
                switch (Value[I])
                {
                    case ((byte)THashAlgorithm.haMD5):
                        {
                            FMD5 = true;
                            break;
                        }

                    case ((byte)THashAlgorithm.haSHA1):
                        {
                            FSHA1 = true;
                            break;
                        }

                    case ((byte)THashAlgorithm.haSHA256):
                        {
                            FSHA256 = true;
                            break;
                        }

                    case ((byte)THashAlgorithm.haSHA384):
                        {
                            FSHA384 = true;
                            break;
                        }

                    case ((byte)THashAlgorithm.haSHA512):
                        {
                            FSHA512 = true;
                            break;
                        }
                }
            }
        }

        protected internal override byte[] GetExtensionData()
        {
            int Len;
            byte[] Result = default(byte[]);
            // Six bytes is the most ever needed: one count byte plus one byte for each of the five
            // algorithms.
            SBUtils.__Global.SetLength(ref Result, 6);
            // Len is the next write position; it starts after the count byte at index 0.
            Len = 1;
            // Codes are always written in the fixed order MD5, SHA-1, SHA-256, SHA-384, SHA-512,
            // whatever order they arrived in.
            if (FMD5)
            {
                Result[Len] = ((byte)THashAlgorithm.haMD5);
                Len++;
            }
            if (FSHA1)
            {
                Result[Len] = ((byte)THashAlgorithm.haSHA1);
                Len++;
            }
            if (FSHA256)
            {
                Result[Len] = ((byte)THashAlgorithm.haSHA256);
                Len++;
            }
            if (FSHA384)
            {
                Result[Len] = ((byte)THashAlgorithm.haSHA384);
                Len++;
            }
            if (FSHA512)
            {
                Result[Len] = ((byte)THashAlgorithm.haSHA512);
                Len++;
            }
            // The count byte is the number of codes written. Example: with only SHA1 and SHA256
            // on, Len ends at 3, Result[0]=2, and the array is trimmed to three bytes. With every
            // flag off the result is the single byte 0.
            Result[0] = ((byte)(Len - 1));
            SBUtils.__Global.SetLength(ref Result, Len);
            return Result;
        }

        protected internal override bool GetSupportedByTLS10()
        {
            bool Result = true;
            return Result;
        }

        protected internal override bool GetSupportedByTLS13()
        {
            // Not offered under TLS 1.3; the TLS 1.3 getters below give false, tedUnknown and 0.
            bool Result = false;
            return Result;
        }

        protected internal override bool GetTLS13AllowedInHelloRetryRequest()
        {
            bool Result = false;
            return Result;
        }

        protected internal override TSBSSLExtensionDisposition GetTLS13Disposition()
        {
            TSBSSLExtensionDisposition Result = TSBSSLExtensionDisposition.tedUnknown;
            return Result;
        }

        protected internal override int GetTLS13SupportedDispositions()
        {
            int Result, Temp = default(int);
            Result = Temp;
            return Result;
        }

        public TElCertHashTypesSSLExtension()
        {
            // A new instance enables all five algorithms, and Clear restores that same state.
            // SetExtensionData instead starts from all off.
            FMD5 = true;
            FSHA1 = true;
            FSHA256 = true;
            FSHA384 = true;
            FSHA512 = true;
        }

        public override void Assign(TElCustomSSLExtension Source)
        {
            if (!(Source is TElCertHashTypesSSLExtension))
            {
                throw new EConvertError("Invalid object type");
            }
            base.Assign(Source);
            // Copies each of the five flags from the source after the base state.
            FMD5 = (Source as TElCertHashTypesSSLExtension).FMD5;
            FSHA1 = (Source as TElCertHashTypesSSLExtension).FSHA1;
            FSHA256 = (Source as TElCertHashTypesSSLExtension).FSHA256;
            FSHA384 = (Source as TElCertHashTypesSSLExtension).FSHA384;
            FSHA512 = (Source as TElCertHashTypesSSLExtension).FSHA512;
        }

        public override void Clear()
        {
            base.Clear();
            FMD5 = true;
            FSHA1 = true;
            FSHA256 = true;
            FSHA384 = true;
            FSHA512 = true;
        }

        /// <summary>
        /// Sets all five flags at once. For example, SwitchAll(false) followed by setting one
        /// property announces a single algorithm.
        /// </summary>
        public void SwitchAll(bool Value)
        {
            FMD5 = Value;
            FSHA1 = Value;
            FSHA256 = Value;
            FSHA384 = Value;
            FSHA512 = Value;
        }

        /// <summary>
        /// Specifies whether MD5 hash support is enabled.
        /// </summary>
        public bool MD5
        {
            get
            {
                {
                    return FMD5;
                }
            }

            set
            {
                {
                    FMD5 = value;
                }
            }
        }

        /// <summary>
        /// Specifies whether SHA-1 hash support is enabled.
        /// </summary>
        public bool SHA1
        {
            get
            {
                {
                    return FSHA1;
                }
            }

            set
            {
                {
                    FSHA1 = value;
                }
            }
        }

        /// <summary>
        /// Specifies whether SHA-256 support is enabled.
        /// </summary>
        public bool SHA256
        {
            get
            {
                {
                    return FSHA256;
                }
            }

            set
            {
                {
                    FSHA256 = value;
                }
            }
        }

        /// <summary>
        /// Specifies whether SHA-384 support is enabled.
        /// </summary>
        public bool SHA384
        {
            get
            {
                {
                    return FSHA384;
                }
            }

            set
            {
                {
                    FSHA384 = value;
                }
            }
        }

        /// <summary>
        /// Specifies whether SHA-512 support is enabled.
        /// </summary>
        public bool SHA512
        {
            get
            {
                {
                    return FSHA512;
                }
            }

            set
            {
                {
                    FSHA512 = value;
                }
            }
        }
    }

    public class TElHeartbeatHelloSSLExtension : TElCustomSSLExtension
    {
        /// <summary>
        /// Heartbeat mode byte. SetMode accepts only hmPeerNotAllowedToSend or hmPeerAllowedToSend
        /// for it.
        /// </summary>
        internal byte FMode;

        protected internal byte GetMode()
        {
            byte Result = FMode;
            return Result;
        }

        protected internal void SetMode(byte Value)
        {
            // Any other byte raises EElSSLError and leaves the current mode unchanged.
            if ((Value != ((byte)THeartbeatMode.hmPeerNotAllowedToSend)) && (Value != ((byte)
                THeartbeatMode.hmPeerAllowedToSend)))
            {
                throw new EElSSLError("Invalid heartbeat mode value");
            }
            FMode = Value;
        }

        protected internal override void SetExtensionType(int Value)
        {
        }

        protected internal override int GetExtensionType()
        {
            // Fixed TLS extension type code 15, the heartbeat extension code.
            int Result = 15;
            return Result;
        }

        protected internal override void SetExtensionData(byte[] Value)
        {
            // The base class stores the raw payload first. Value needs at least one byte, or the
            // index throws; the first byte is stored directly as the mode.
            base.SetExtensionData(Value);
            FMode = Value[0];
        }

        protected internal override byte[] GetExtensionData()
        {
            // Rebuilds the inherited FExtensionData as a one-byte payload holding the mode and
            // returns that same array. After each call, the stored data therefore matches the
            // current mode.
            SBUtils.__Global.SetLength(ref FExtensionData, 1);
            FExtensionData[0] = FMode;
            byte[] Result = FExtensionData;
            return Result;
        }

        protected internal override bool GetSupportedByTLS10()
        {
            bool Result = true;
            return Result;
        }

        protected internal override bool GetSupportedByTLS13()
        {
            bool Result = true;
            return Result;
        }

        protected internal override bool GetTLS13AllowedInHelloRetryRequest()
        {
            bool Result = false;
            return Result;
        }

        protected internal override TSBSSLExtensionDisposition GetTLS13Disposition()
        {
            TSBSSLExtensionDisposition Result = TSBSSLExtensionDisposition.tedClientHello;
            return Result;
        }

        protected internal override int GetTLS13SupportedDispositions()
        {
            int Result = 5;
            return Result;
        }

        public TElHeartbeatHelloSSLExtension()
        {
            // New instances default to letting the peer send heartbeat requests.
            FMode = ((byte)THeartbeatMode.hmPeerAllowedToSend);
        }

        public override void Destroy()
        {
            base.Destroy();
        }

        public override void Assign(TElCustomSSLExtension Source)
        {
            if (!(Source is TElHeartbeatHelloSSLExtension))
            {
                throw new EConvertError("Invalid object type");
            }
            base.Assign(Source);
            // The mode is copied field to field, so it does not pass through SetMode.
            FMode = ((TElHeartbeatHelloSSLExtension)Source).FMode;
        }

        /// <summary>
        /// Endpoint Behavior
        /// </summary>
        public byte Mode
        {
            get
            {
                {
                    TElHeartbeatHelloSSLExtension __self = this;
                    return __self.GetMode();
                }
            }

            set
            {
                {
                    TElHeartbeatHelloSSLExtension __self = this;
                    __self.SetMode(value);
                }
            }
        }
    }

    public partial class TElSignatureAlgorithmsSSLExtension : TElCustomSSLExtension
    {
        internal int[] FHashAlgorithms;

        internal int[] FSigAlgorithms;

        protected internal override void SetExtensionType(int Value)
        {
        }

        protected internal override int GetExtensionType()
        {
            // Fixed TLS extension type code 13, the signature algorithms code.
            int Result = 13;
            return Result;
        }

        protected internal override bool GetSupportedByTLS10()
        {
            bool Result = true;
            return Result;
        }

        protected internal override bool GetSupportedByTLS13()
        {
            bool Result = true;
            return Result;
        }

        protected internal override bool GetTLS13AllowedInHelloRetryRequest()
        {
            bool Result = false;
            return Result;
        }

        protected internal override TSBSSLExtensionDisposition GetTLS13Disposition()
        {
            TSBSSLExtensionDisposition Result = TSBSSLExtensionDisposition.tedClientHello;
            return Result;
        }

        protected internal override int GetTLS13SupportedDispositions()
        {
            int Result = 17;
            return Result;
        }

        protected internal int GetCount()
        {
            int Result = ((FHashAlgorithms != null) ? ((System.Array)FHashAlgorithms).Length : 0);
            return Result;
        }

        protected internal void SetCount(int Value)
        {
            int OldLen;
            int I;
            OldLen = ((FHashAlgorithms != null) ? ((System.Array)FHashAlgorithms).Length : 0);
            // Both lists get the new length. Only the slots beyond the old length are zeroed.
            // Example: going from 2 to 4 zeroes indices 2 and 3 in both lists. When shrinking,
            // OldLen exceeds Value-1 and the loop does nothing.
            SBUtils.__Global.SetLength(ref FHashAlgorithms, Value);
            SBUtils.__Global.SetLength(ref FSigAlgorithms, Value);
            for (I = OldLen; I <= Value - 1; I++)
            {
                FHashAlgorithms[I] = 0;
                FSigAlgorithms[I] = 0;
            }
        }

        protected internal int GetHashAlgorithm(int Index)
        {
            // No range check beyond the array's own. Index must be in 0..Count-1, so Count has to
            // be set before any slot is read or written.
            int Result = FHashAlgorithms[Index];
            return Result;
        }

        protected internal void SetHashAlgorithm(int Index, int Value)
        {
            FHashAlgorithms[Index] = Value;
        }

        protected internal int GetSigAlgorithm(int Index)
        {
            int Result = FSigAlgorithms[Index];
            return Result;
        }

        protected internal void SetSigAlgorithm(int Index, int Value)
        {
            FSigAlgorithms[Index] = Value;
        }

        protected internal void SetTLS13Algorithm(int Index, int Value)
        {
            // A 16-bit TLS 1.3 code is split into a pair: the high byte goes to the hash list and
            // the low byte to the signature list. Example: 1283 (0x0503) gives hash 5 and
            // signature 3. Bits above the low 16 are dropped.
            FHashAlgorithms[Index] = ((Value >> 8) & 255);
            FSigAlgorithms[Index] = (Value & 255);
        }

        public override void Destroy()
        {
            SBUtils.__Global.ReleaseArray(ref FHashAlgorithms);
            SBUtils.__Global.ReleaseArray(ref FSigAlgorithms);
            base.Destroy();
        }

        public override void Assign(TElCustomSSLExtension Source)
        {
            if (!(Source is TElSignatureAlgorithmsSSLExtension))
            {
                throw new EConvertError("Invalid object type");
            }
            base.Assign(Source);
            TElSignatureAlgorithmsSSLExtension SrcExt = ((Source as TElSignatureAlgorithmsSSLExtension));
            // After the is-test above, the cast cannot yield null, so this branch always runs.
            if (SrcExt != null)
            {
                // Each list takes the length of its counterpart in the source. The copy loop runs
                // over the hash list's length and indexes the signature list at the same
                // positions, so it depends on the source's two lists having equal length.
                SBUtils.__Global.SetLength(ref FHashAlgorithms, ((SrcExt.FHashAlgorithms != null) ? ((System.Array)SrcExt.FHashAlgorithms).Length : 0));
                SBUtils.__Global.SetLength(ref FSigAlgorithms, ((SrcExt.FSigAlgorithms != null) ? ((System.Array)SrcExt.FSigAlgorithms).Length : 0));
                for (int I = 0; I <= ((FHashAlgorithms != null) ? ((System.Array)FHashAlgorithms).Length : 0) - 1; I ++)
                {
                    FHashAlgorithms[I] = SrcExt.FHashAlgorithms[I];
                    FSigAlgorithms[I] = SrcExt.FSigAlgorithms[I];
                }
            }
        }

        public override void Clear()
        {
            // Empties both lists, so Count becomes 0.
            SBUtils.__Global.SetLength(ref FHashAlgorithms, 0);
            SBUtils.__Global.SetLength(ref FSigAlgorithms, 0);
        }

        public void EnableAllSupported(bool UseTLS13Variant)
        {
            TElSignatureAlgorithmsSSLExtension __self = this;
            byte[] all_sig_algs = {(byte)4,(byte)4,(byte)4,(byte)2,(byte)2,(byte)2,(byte)6,
                (byte)6,(byte)5,(byte)5,(byte)3,(byte)3,(byte)3};

            byte[] all_hash_algs = {(byte)1,(byte)2,(byte)3,(byte)1,(byte)2,(byte)3,(byte)
                1,(byte)3,(byte)1,(byte)3,(byte)1,(byte)2,(byte)3};

            int[] all_tls13_algs = {(int)1025,(int)1281,(int)1537,(int)1027,(int)1283,(int)
                1539,(int)2052,(int)2053,(int)2054,(int)2055,(int)2056,(int)2057,(int)2064,(int)
                2065,(int)2308,(int)2309,(int)2310,(int)513,(int)515};

            int I;
            if (UseTLS13Variant)
            {
                // Count is set first because the setters below write by index and do not grow the
                // arrays. The loop bounds 18 and 12 must match the table lengths 19 and 13.
                __self.Count = 19;
                for (I = 0; I <= 18; I++)
                {
                    __self.SetTLS13Algorithm(I, all_tls13_algs[I]);
                }
            }
            else
            {
                __self.Count = 13;
                for (I = 0; I <= 12; I++)
                {
                    __self.SetHashAlgorithm(I, all_sig_algs[I]);
                    __self.SetSigAlgorithm(I, all_hash_algs[I]);
                }
            }
        }

        /// <summary>
        /// The number of hash algorithms in the list.
        /// </summary>
        public int Count
        {
            get
            {
                {
                    TElSignatureAlgorithmsSSLExtension __self = this;
                    return __self.GetCount();
                }
            }

            set
            {
                {
                    TElSignatureAlgorithmsSSLExtension __self = this;
                    __self.SetCount(value);
                }
            }
        }
        /// <summary>
        /// Hash algorithms supported
        /// </summary>
        [System.Runtime.CompilerServices.IndexerName("HashAlgorithms")]
        public int this[int Index]
        {
            // The indexer is exposed to other .NET languages under the name HashAlgorithms. It
            // reads and writes the hash list only.
            get
            {
                {
                    TElSignatureAlgorithmsSSLExtension __self = this;
                    return __self.GetHashAlgorithm(Index);
                }
            }

            set
            {
                {
                    TElSignatureAlgorithmsSSLExtension __self = this;
                    __self.SetHashAlgorithm(Index, value);
                }
            }
        }
        /// <summary>
        /// Signature algorithms supported
        /// </summary>
        public int get_SignatureAlgorithms(int Index)
        {
            {
                TElSignatureAlgorithmsSSLExtension __self = this;
                // Reads the signature list at Index; the same 0..Count-1 range as the hash list
                // applies.
                return __self.GetSigAlgorithm(Index);
            }
        }
        /// <summary>
        /// Signature algorithms supported
        /// </summary>
        public void set_SignatureAlgorithms(int Index, int value)
        {
            {
                TElSignatureAlgorithmsSSLExtension __self = this;
                // Writes only the signature half of the pair at Index; the hash entry is left as
                // it is.
                __self.SetSigAlgorithm(Index, value);
            }
        }
        /// <summary>
        /// Signature algorithms supported for TLS1.3
        /// </summary>
        public int get_TLS13Algorithms(int Index)
        {
            {
                TElSignatureAlgorithmsSSLExtension __self = this;
                return __self.GetTLS13Algorithm(Index);
            }
        }
        /// <summary>
        /// Signature algorithms supported for TLS1.3
        /// </summary>
        public void set_TLS13Algorithms(int Index, int value)
        {
            {
                TElSignatureAlgorithmsSSLExtension __self = this;
                // Writes both lists at Index from one combined code, using the byte split in
                // SetTLS13Algorithm.
                __self.SetTLS13Algorithm(Index, value);
            }
        }

        public TElSignatureAlgorithmsSSLExtension()
        {
        }

    }

    public class TElSRPSSLExtension : TElCustomSSLExtension
    {
        /// <summary>
        /// Username. It starts as an empty string and is set either through Name or by parsing a
        /// received payload.
        /// </summary>
        internal string FUserName;

        internal void FSetUserName(string User)
        {
            FUserName = User;
        }

        internal string FGetUserName()
        {
            string Result = FUserName;
            return Result;
        }

        protected internal override void SetExtensionType(int Value)
        {
        }

        protected internal override int GetExtensionType()
        {
            // Fixed TLS extension type code 12, the SRP extension code.
            int Result = 12;
            return Result;
        }

        protected internal override void SetExtensionData(byte[] Value)
        {
            int L;
            byte nameLen;
            base.SetExtensionData(Value);
            L = (((object)Value == System.DBNull.Value || Value == null) ? 0 : ((System.Array)Value).Length);
            if (L < 1)
            {
                return;
            }
            // The payload is one length byte followed by the UTF-8 name, and the length must equal
            // the number of bytes that follow. Otherwise FUserName keeps its previous value.
            // Example: {3,'a','b','c'} gives L=4 and nameLen=3, so the name becomes "abc";
            // {5,'a','b','c'} is ignored.
            nameLen = Value[0];
            if (nameLen != (L - 1))
            {
                return;
            }
            // Copies the nameLen bytes after the length byte, decodes them as UTF-8, and then
            // releases the temporary copy.
            byte[] val = SBBufferUtils.__Global.CloneArray(Value, 1, nameLen);
            FUserName = SBStrUtils.__Global.UTF8ToStr(val);
            SBUtils.__Global.ReleaseArray(ref val);
        }

        protected internal override byte[] GetExtensionData()
        {
            byte L;
            byte[] Result = default(byte[]);
            SBUtils.__Global.SetLength(ref Result, 1);
            // The name is encoded as UTF-8 and cut to 255 bytes so its length fits in a single
            // byte. The cut counts bytes, so a multi-byte character at the end can be split.
            byte[] T = SBStrUtils.__Global.StrToUTF8(FUserName);
            if (((T != null) ? ((System.Array)T).Length : 0) > 255)
            {
                SBUtils.__Global.SetLength(ref T, 255);
            }
            L = Convert.ToByte(((T != null) ? ((System.Array)T).Length : 0));
            // The result is the length byte followed by the name bytes; for example, "abc" gives
            // {3,'a','b','c'}. The one-byte array allocated above is replaced here.
            Result = SBBufferUtils.__Global.SBConcatArrays(L, T);
            SBUtils.__Global.ReleaseArray(ref T);
            return Result;
        }

        protected internal override bool GetSupportedByTLS10()
        {
            bool Result = true;
            return Result;
        }

        protected internal override bool GetSupportedByTLS13()
        {
            bool Result = false;
            return Result;
        }

        protected internal override bool GetTLS13AllowedInHelloRetryRequest()
        {
            bool Result = false;
            return Result;
        }

        protected internal override TSBSSLExtensionDisposition GetTLS13Disposition()
        {
            TSBSSLExtensionDisposition Result = TSBSSLExtensionDisposition.tedUnknown;
            return Result;
        }

        protected internal override int GetTLS13SupportedDispositions()
        {
            int Result, Temp = default(int);
            Result = Temp;
            return Result;
        }

        public TElSRPSSLExtension()
        {
            // Starts with an empty name rather than null, so the getter and UTF-8 encoding see a
            // string.
            FUserName = "";
        }

        public override void Destroy()
        {
            // Empties the name, calls Clear, and runs base.Destroy last.
            FUserName = "";
            Clear();
            base.Destroy();
        }

        public override void Assign(TElCustomSSLExtension Source)
        {
            if (!(Source is TElSRPSSLExtension))
            {
                throw new EConvertError("Invalid object type");
            }
            base.Assign(Source);
            FUserName = (Source as TElSRPSSLExtension).FUserName;
        }

        /// <summary>
        /// Username for the SRP protocol
        /// </summary>
        public string Name
        {
            get
            {
                {
                    TElSRPSSLExtension __self = this;
                    return __self.FGetUserName();
                }
            }

            set
            {
                {
                    TElSRPSSLExtension __self = this;
                    __self.FSetUserName(value);
                }
            }
        }
    }

    public class TElExtendedMasterSecretSSLExtension : TElCustomSSLExtension
    {
        protected internal override void SetExtensionType(int Value)
        {
        }

        protected internal override int GetExtensionType()
        {
            // Fixed TLS extension type code 23, the extended master secret code.
            int Result = 23;
            return Result;
        }

        /// <summary>
        /// Incoming payload is ignored and not stored; this extension carries meaning only by being
        /// present.
        /// </summary>
        protected internal override void SetExtensionData(byte[] Value)
        {
        }

        protected internal override byte[] GetExtensionData()
        {
            byte[] Result = default(byte[]);
            // Always returns an empty payload, as a new array on each call.
            SBUtils.__Global.SetLength(ref Result, 0);
            return Result;
        }

        protected internal override bool GetSupportedByTLS10()
        {
            bool Result = true;
            return Result;
        }

        protected internal override bool GetSupportedByTLS13()
        {
            bool Result = true;
            return Result;
        }

        protected internal override bool GetTLS13AllowedInHelloRetryRequest()
        {
            bool Result = false;
            return Result;
        }

        protected internal override TSBSSLExtensionDisposition GetTLS13Disposition()
        {
            TSBSSLExtensionDisposition Result = TSBSSLExtensionDisposition.tedUnknown;
            return Result;
        }

        protected internal override int GetTLS13SupportedDispositions()
        {
            int Result, Temp = default(int);
            Result = Temp;
            return Result;
        }

        public TElExtendedMasterSecretSSLExtension()
        {
        }

        public override void Destroy()
        {
            Clear();
            base.Destroy();
        }

        public override void Assign(TElCustomSSLExtension Source)
        {
            if (!(Source is TElExtendedMasterSecretSSLExtension))
            {
                throw new EConvertError("Invalid object type");
            }
            // This class has no fields of its own, so only base state is copied.
            base.Assign(Source);
        }

    }

}
