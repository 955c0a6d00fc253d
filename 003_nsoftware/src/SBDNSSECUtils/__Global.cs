/*
 * Converts between DNS enumerations and their numeric wire codes, and encodes names, addresses and
 * length-prefixed strings into DNS wire form, either to a stream or into a byte array at a moving
 * index. The encoders split a name on dots and feed each label to a shared WriteLabel step through
 * a small state struct, so the label start, label length and output position travel together. The
 * array writers take the buffer and index by ref and leave the index just past the last byte
 * written; the caller must supply an array already large enough. The domain-name helpers work on
 * dotted text: counting labels, taking the rightmost labels, checking suffix membership and
 * ordering names label by label from the right.
 */
using System;
using System.IO;
using System.Text;
using SBConstants;
using SBStringList;
using SBBufferUtils;
using SBBaseClasses;
using SBUtils;
using SBStrUtils;
using SBDNSSECTypes;
using SBDumper;

namespace SBDNSSECUtils
{
    public class __Global
    {
        /// <summary>
        /// Maps the enumeration to its numeric DNS resource record type, e.g. dnsIPv6Address gives
        /// 28. Any member without a case, dnsUnknownResource included, throws EElDNSSECError, so
        /// ResourceCodeToType followed by this method throws for codes it did not recognise.
        /// </summary>
        public static int ResourceTypeToCode(TSBDNSResourceType AType)
        {
            int Result;
            switch (AType)
            {
                case TSBDNSResourceType.dnsIPv4Address:
                    Result = 1;
                    break;
                case TSBDNSResourceType.dnsNameServer:
                    Result = 2;
                    break;
                case TSBDNSResourceType.dnsCanonicalName:
                    Result = 5;
                    break;
                case TSBDNSResourceType.dnsStartOfAuthority:
                    Result = 6;
                    break;
                case TSBDNSResourceType.dnsWellKnownService:
                    Result = 11;
                    break;
                case TSBDNSResourceType.dnsDomainNamePointer:
                    Result = 12;
                    break;
                case TSBDNSResourceType.dnsHostInfo:
                    Result = 13;
                    break;
                case TSBDNSResourceType.dnsMailInfo:
                    Result = 14;
                    break;
                case TSBDNSResourceType.dnsMailExchange:
                    Result = 15;
                    break;
                case TSBDNSResourceType.dnsTextStrings:
                    Result = 16;
                    break;
                case TSBDNSResourceType.dnsIPv6Address:
                    Result = 28;
                    break;
                case TSBDNSResourceType.dnsServiceLocation:
                    Result = 33;
                    break;
                case TSBDNSResourceType.dnsExtensions:
                    Result = 41;
                    break;
                case TSBDNSResourceType.dnsDelegationSigner:
                    Result = 43;
                    break;
                case TSBDNSResourceType.dnsSignature:
                    Result = 46;
                    break;
                case TSBDNSResourceType.dnsNextSecure:
                    Result = 47;
                    break;
                case TSBDNSResourceType.dnsPublicKey:
                    Result = 48;
                    break;
                case TSBDNSResourceType.dnsNextSecure3:
                    Result = 50;
                    break;
                case TSBDNSResourceType.dnsNextSecure3Param:
                    Result = 51;
                    break;
                case TSBDNSResourceType.dnsAll:
                    Result = 255;
                    break;
                default:
                    throw new EElDNSSECError(42802, "Invalid resource type");
            }
            return Result;
        }

        /// <summary>
        /// Reverse of ResourceTypeToCode for the same twenty codes; any other value, negative or
        /// large included, yields dnsUnknownResource instead of throwing, so parsing never fails on
        /// an unfamiliar type.
        /// </summary>
        public static TSBDNSResourceType ResourceCodeToType(int ACode)
        {
            TSBDNSResourceType Result;
            switch (ACode)
            {
                case 1:
                    Result = TSBDNSResourceType.dnsIPv4Address;
                    break;
                case 2:
                    Result = TSBDNSResourceType.dnsNameServer;
                    break;
                case 5:
                    Result = TSBDNSResourceType.dnsCanonicalName;
                    break;
                case 6:
                    Result = TSBDNSResourceType.dnsStartOfAuthority;
                    break;
                case 11:
                    Result = TSBDNSResourceType.dnsWellKnownService;
                    break;
                case 12:
                    Result = TSBDNSResourceType.dnsDomainNamePointer;
                    break;
                case 13:
                    Result = TSBDNSResourceType.dnsHostInfo;
                    break;
                case 14:
                    Result = TSBDNSResourceType.dnsMailInfo;
                    break;
                case 15:
                    Result = TSBDNSResourceType.dnsMailExchange;
                    break;
                case 16:
                    Result = TSBDNSResourceType.dnsTextStrings;
                    break;
                case 28:
                    Result = TSBDNSResourceType.dnsIPv6Address;
                    break;
                case 33:
                    Result = TSBDNSResourceType.dnsServiceLocation;
                    break;
                case 41:
                    Result = TSBDNSResourceType.dnsExtensions;
                    break;
                case 43:
                    Result = TSBDNSResourceType.dnsDelegationSigner;
                    break;
                case 46:
                    Result = TSBDNSResourceType.dnsSignature;
                    break;
                case 47:
                    Result = TSBDNSResourceType.dnsNextSecure;
                    break;
                case 48:
                    Result = TSBDNSResourceType.dnsPublicKey;
                    break;
                case 50:
                    Result = TSBDNSResourceType.dnsNextSecure3;
                    break;
                case 51:
                    Result = TSBDNSResourceType.dnsNextSecure3Param;
                    break;
                case 255:
                    Result = TSBDNSResourceType.dnsAll;
                    break;
                default:
                    Result = TSBDNSResourceType.dnsUnknownResource;
                    break;
            }
            return Result;
        }

        /// <summary>
        /// Formats a 16-byte address as eight colon-separated groups, each two-byte pair read by
        /// SwapUInt16 and printed as uppercase hex with no leading zeros, e.g. a group of 0x0DB8
        /// prints "DB8" and a zero group prints "0"; no "::" shortening is produced.
        /// </summary>
        public static string IPv6ToString(byte[] Buffer)
        {
            int i;
            ushort Value;
            StringBuilder sb;
            string Result = SBStrUtils.__Global.EmptyString;
            sb = new StringBuilder();
            try
            {
                // Offsets step 0, 2, ... 14 and the loop ends when i reaches 16, so exactly eight
                // groups and seven colons are written.
                i = 0;
                do
                {
                    Value = SBUtils.__Global.SwapUInt16(Buffer, (uint)i);
                    if (i > 0)
                    {
                        sb.Append(':');
                    }
                    sb.Append(Value.ToString(new string('X', 1)));
                    i += 2;
                } while (i != 16);
            }
            finally
            {
                // The result is taken in finally, so if a read throws part-way the partial text is
                // assigned before the exception propagates.
                Result = sb.ToString();
                sb = null;
            }
            return Result;
        }

        #region Nested Type: StreamWriteState

        /// <summary>
        /// Carries the running state for writing a name to a stream: Buffer holds the whole name's
        /// bytes, Start is the offset of the current label inside it and LabelLength counts that
        /// label's bytes so far.
        /// </summary>
        internal struct StreamWriteState
        {
            public System.IO.Stream Stream;
            public byte LabelLength;
            public byte[] Buffer;
            public int Start;

        }
        #endregion

        #region Nested Type: BufferWriteState

        /// <summary>
        /// Same role as StreamWriteState but for array output: Data holds the name's bytes, Start
        /// and LabelLength locate the current label, and Buffer with Index is the destination and
        /// its next free position.
        /// </summary>
        internal struct BufferWriteState
        {
            public byte[] Buffer;
            public int Index;
            public byte LabelLength;
            public byte[] Data;
            public int Start;

        }
        #endregion

        /// <summary>
        /// Emits one label as its length byte followed by that many bytes from Buffer at Start; a
        /// zero length writes just the single zero byte that ends a name.
        /// </summary>
        internal static void WriteLabel(ref  __Global.StreamWriteState State)
        {
            State.Stream.WriteByte(State.LabelLength);
            if (State.LabelLength > 0)
            {
                State.Stream.Write(State.Buffer, State.Start, State.LabelLength);
            }
        }

        public static void WriteDomainName(string Name, Stream Stream)
        {
            __Global.StreamWriteState State;
            int i;
            __Global.StreamWriteState Initial;
            Initial = default(__Global.StreamWriteState);
            State = Initial;
            State.Stream = Stream;
            State.Buffer = SBUtils.__Global.BytesOfString(Name);
            try
            {
                State.LabelLength = 0;
                State.Start = 0;
                int Length;
                if (State.Buffer != null)
                {
                    Length = State.Buffer.Length;
                }
                else
                {
                    Length = 0;
                }
                int Last;
                Last = Length - 1;
                i = 0;
                // The loop visits indexes 0 to Length-1; Last is bumped by one so the do-while can
                // stop on equality after the final byte.
                if (i <= Last)
                {
                    Last++;
                    do
                    {
                        // 46 is the byte value of '.'; reaching one closes the current label,
                        // writes it, and moves Start to the byte after the dot.
                        if (State.Buffer[i] != 46)
                        {
                            // The count is held in a byte, so a label is expected to stay within 0
                            // to 255 bytes for its length prefix to match.
                            State.LabelLength = (byte)(State.LabelLength + (uint)1);
                        }
                        else
                        {
                            WriteLabel(ref State);
                            State.LabelLength = 0;
                            State.Start = i + (int)1;
                        }
                        i++;
                    } while (i != Last);
                }
                // Writes the final label when the name has no trailing dot; with a trailing dot,
                // as in "example.com.", LabelLength is already zero and this step is skipped.
                if (State.LabelLength > 0)
                {
                    WriteLabel(ref State);
                    State.LabelLength = 0;
                }
                // Always writes the zero-length terminator, so every encoded name ends in exactly
                // one zero byte after its last label.
                WriteLabel(ref State);
            }
            finally
            {
                // Releases the byte copy of the name in finally, so it is released whether or not
                // a stream write throws.
                SBUtils.__Global.ReleaseArray(ref State.Buffer);
            }
        }

        /// <summary>
        /// Stores the length byte at Index and, when non-zero, copies the label bytes straight
        /// after it, advancing Index by 1 + LabelLength. No bounds are checked here; the caller's
        /// array must already have room.
        /// </summary>
        internal static void WriteLabel(ref  __Global.BufferWriteState State)
        {
            State.Buffer[State.Index] = State.LabelLength;
            State.Index = State.Index + 1;
            if (State.LabelLength > 0)
            {
                SBBufferUtils.__Global.SBMove(State.Data, State.Start, State.Buffer, State.Index, State.LabelLength);
                State.Index = State.Index + State.LabelLength;
            }
        }

        /// <summary>
        /// Array counterpart of the stream overload: same label splitting and terminator, writing
        /// at Index. For "a.bc" with Index 10, bytes 1 'a' 2 'b' 'c' 0 go to positions 10 to 15 and
        /// Index ends at 16.
        /// </summary>
        public static void WriteDomainName(string Name, ref byte[] Buffer, ref int Index)
        {
            __Global.BufferWriteState State, Initial;
            Initial = default(__Global.BufferWriteState);
            State = Initial;
            State.Buffer = Buffer;
            State.Index = Index;
            try
            {
                State.Data = SBUtils.__Global.BytesOfString(Name);
                State.LabelLength = 0;
                State.Start = 0;
                int Length;
                if (State.Data != null)
                {
                    Length = State.Data.Length;
                }
                else
                {
                    Length = 0;
                }
                int Last;
                int i;
                Last = Length - 1;
                i = 0;
                if (i <= Last)
                {
                    Last++;
                    do
                    {
                        if (State.Data[i] != 46)
                        {
                            State.LabelLength = (byte)(State.LabelLength + (uint)1);
                        }
                        else
                        {
                            WriteLabel(ref State);
                            State.LabelLength = 0;
                            State.Start = i + (int)1;
                        }
                        i++;
                    } while (i != Last);
                }
                if (State.LabelLength > 0)
                {
                    WriteLabel(ref State);
                    State.LabelLength = 0;
                }
                WriteLabel(ref State);
                // The name bytes are released here, inside try, so this step runs only when every
                // label was written.
                SBUtils.__Global.ReleaseArray(ref State.Data);
            }
            finally
            {
                // Copied back in finally, so even if a write throws, the caller's Index reflects
                // the bytes already placed.
                Buffer = State.Buffer;
                Index = State.Index;
            }
        }

        public static void WriteIPv4Address(string Address, ref byte[] Buffer, ref int Index)
        {
            string[] Parts;
            int i;
            Parts = SBStrUtils.__Global.StringSplit(Address, '.', true);
            int Count;
            if (Parts != null)
            {
                Count = Parts.Length;
            }
            else
            {
                Count = 0;
            }
            // Anything that does not split into exactly four parts is rejected before a byte is
            // written.
            if (Count != 4)
            {
                SBUtils.__Global.ReleaseArray(ref Parts);
                throw new EElDNSSECError(42816, "Invalid IPv4 address: {0}", Address);
            }
            int Last;
            Last = 3;
            i = 0;
            if (i <= Last)
            {
                Last++;
                do
                {
                    try
                    {
                        // Convert.ToByte parses decimal text and throws for non-numeric text or
                        // values outside 0 to 255, which sends control to the handler below.
                        Buffer[Index] = System.Convert.ToByte(Parts[i]);
                    }
                    catch (System.Exception E)
                    {
                        // When the shared handler returns true, the original exception is rethrown
                        // unchanged; otherwise it is logged to the dumper, if one is active, and
                        // replaced by EElDNSSECError. Octets parsed before the failure are already
                        // in Buffer and counted in Index.
                        if (SBBaseClasses.__Global.DefaultExceptionHandler(E, ""))
                        {
                            throw;
                        }
                        if (SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != TSBDumperDetailLevel.ddlNone)
                        {
                            SBDumper.__Global.Dumper().WriteException(TSBDumperDetailLevel.ddlDebug, "", "Base", "SBDNSSECUtils", "",
                                "WriteIPv4Address", E);
                        }
                        SBUtils.__Global.ReleaseArray(ref Parts);
                        throw new EElDNSSECError(42816, "Invalid IPv4 address: {0}", Address);
                    }
                    // The index moves one byte per octet, only after that octet was stored
                    // successfully.
                    Index = Index + (int)1;
                    i++;
                } while (i != Last);
            }
        }

        /// <summary>
        /// Writes an address given as eight full hex groups, two bytes per group; a text form that
        /// does not split into exactly eight parts, such as one with "::" shortening, is rejected
        /// with EElDNSSECError.
        /// </summary>
        public static void WriteIPv6Address(string Address, ref byte[] Buffer, ref int Index)
        {
            string[] Parts;
            int i;
            Parts = SBStrUtils.__Global.StringSplit(Address, ':', true);
            int Count;
            if (Parts != null)
            {
                Count = Parts.Length;
            }
            else
            {
                Count = 0;
            }
            if (Count != 8)
            {
                SBUtils.__Global.ReleaseArray(ref Parts);
                throw new EElDNSSECError(42817, "Invalid IPv6 address or unsupported format: {0}", Address);
            }
            int Last;
            Last = 7;
            i = 0;
            if (i <= Last)
            {
                Last++;
                do
                {
                    try
                    {
                        // Each group is parsed as hex into a ushort and handed to SwapUInt16 with
                        // Buffer and Index by ref; the loop itself never advances Index, so any
                        // move past the two bytes comes from that call.
                        SBUtils.__Global.SwapUInt16(ushort.Parse(Parts[i], System.Globalization.NumberStyles.HexNumber), ref Buffer, ref Index);
                    }
                    catch (System.Exception E)
                    {
                        // Same error path as the IPv4 writer: the shared handler may rethrow the
                        // original exception, otherwise the failure is logged and reported as
                        // EElDNSSECError; groups already written stay in Buffer.
                        if (SBBaseClasses.__Global.DefaultExceptionHandler(E, ""))
                        {
                            throw;
                        }
                        if (SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != TSBDumperDetailLevel.ddlNone)
                        {
                            SBDumper.__Global.Dumper().WriteException(TSBDumperDetailLevel.ddlDebug, "", "Base", "SBDNSSECUtils", "",
                                "WriteIPv6Address", E);
                        }
                        SBUtils.__Global.ReleaseArray(ref Parts);
                        throw new EElDNSSECError(42817, "Invalid IPv6 address or unsupported format: {0}", Address);
                    }
                    i++;
                } while (i != Last);
            }
        }

        /// <summary>
        /// Writes one length byte followed by the string's bytes, e.g. "abc" gives 03 61 62 63 and
        /// Index grows by 4; an empty or null string writes a single zero byte.
        /// </summary>
        public static void WriteString(string Str, ref byte[] Buffer, ref int Index)
        {
            int L;
            byte[] Data;
            Data = SBUtils.__Global.BytesOfString(Str);
            byte[] Bytes;
            Bytes = Data;
            int Length;
            if (Bytes != null)
            {
                Length = Bytes.Length;
            }
            else
            {
                Length = 0;
            }
            L = Length;
            // The length is cast to a byte, so the prefix matches the data only when the string's
            // byte length is 0 to 255.
            Buffer[Index] = (byte)L;
            Index = Index + (int)1;
            if (L > 0)
            {
                SBBufferUtils.__Global.SBMove(Data, 0, Buffer, Index, L);
                Index = Index + L;
            }
            SBUtils.__Global.ReleaseArray(ref Data);
        }

        /// <summary>
        /// Maps the enumeration to its numeric response code; unmapped members throw
        /// EElDNSSECError.
        /// </summary>
        public static int ResponseCodeToRCode(TSBDNSResponseCode ACode)
        {
            int Result;
            switch (ACode)
            {
                case SBDNSSECTypes.TSBDNSResponseCode.dnsNoError:
                    Result = 0;
                    break;
                case SBDNSSECTypes.TSBDNSResponseCode.dnsInvalidRequest:
                    Result = 1;
                    break;
                case SBDNSSECTypes.TSBDNSResponseCode.dnsServerError:
                    Result = 2;
                    break;
                case SBDNSSECTypes.TSBDNSResponseCode.dnsNameError:
                    Result = 3;
                    break;
                case SBDNSSECTypes.TSBDNSResponseCode.dnsNotImplemented:
                    Result = 4;
                    break;
                case SBDNSSECTypes.TSBDNSResponseCode.dnsQueryRefused:
                    Result = 5;
                    break;
                case SBDNSSECTypes.TSBDNSResponseCode.dnsNameExists:
                    Result = 6;
                    break;
                case SBDNSSECTypes.TSBDNSResponseCode.dnsRRSetExists:
                    Result = 7;
                    break;
                case SBDNSSECTypes.TSBDNSResponseCode.dnsRRSetNotExists:
                    Result = 8;
                    break;
                case SBDNSSECTypes.TSBDNSResponseCode.dnsNotAuthoritative:
                    Result = 9;
                    break;
                case SBDNSSECTypes.TSBDNSResponseCode.dnsNotInZone:
                    Result = 10;
                    break;
                // Both members share the value 16, so the value alone cannot tell them apart;
                // RCodeToResponseCode needs its UsedInExtensions flag to recover the right one.
                case TSBDNSResponseCode.dnsInvalidVersion:
                case TSBDNSResponseCode.dnsSignatureFailure:
                    Result = 16;
                    break;
                case SBDNSSECTypes.TSBDNSResponseCode.dnsKeyNotRecognized:
                    Result = 17;
                    break;
                case SBDNSSECTypes.TSBDNSResponseCode.dnsSignatureTimeout:
                    Result = 18;
                    break;
                case SBDNSSECTypes.TSBDNSResponseCode.dnsInvalidKeyMode:
                    Result = 19;
                    break;
                case SBDNSSECTypes.TSBDNSResponseCode.dnsDuplicateKeyName:
                    Result = 20;
                    break;
                case SBDNSSECTypes.TSBDNSResponseCode.dnsAlgorithmNotSupported:
                    Result = 21;
                    break;
                case SBDNSSECTypes.TSBDNSResponseCode.dnsBadTruncation:
                    Result = 22;
                    break;
                default:
                    throw new EElDNSSECError(42804, "Invalid response code");
            }
            return Result;
        }

        /// <summary>
        /// Reverse of ResponseCodeToRCode. Unlisted codes never throw: they fall to dnsPrivate or
        /// dnsUnknownResponse.
        /// </summary>
        public static TSBDNSResponseCode RCodeToResponseCode(int ACode, bool UsedInExtensions = true)
        {
            TSBDNSResponseCode Result;
            switch (ACode)
            {
                case 0:
                    Result = TSBDNSResponseCode.dnsNoError;
                    break;
                case 1:
                    Result = TSBDNSResponseCode.dnsInvalidRequest;
                    break;
                case 2:
                    Result = TSBDNSResponseCode.dnsServerError;
                    break;
                case 3:
                    Result = TSBDNSResponseCode.dnsNameError;
                    break;
                case 4:
                    Result = TSBDNSResponseCode.dnsNotImplemented;
                    break;
                case 5:
                    Result = TSBDNSResponseCode.dnsQueryRefused;
                    break;
                case 6:
                    Result = TSBDNSResponseCode.dnsNameExists;
                    break;
                case 7:
                    Result = TSBDNSResponseCode.dnsRRSetExists;
                    break;
                case 8:
                    Result = TSBDNSResponseCode.dnsRRSetNotExists;
                    break;
                case 9:
                    Result = TSBDNSResponseCode.dnsNotAuthoritative;
                    break;
                case 10:
                    Result = TSBDNSResponseCode.dnsNotInZone;
                    break;
                case 16:
                    // Resolves the shared value 16: the default true gives dnsInvalidVersion,
                    // false gives dnsSignatureFailure, so dnsSignatureFailure survives a round
                    // trip only when false is passed.
                    if (UsedInExtensions)
                    {
                        Result = TSBDNSResponseCode.dnsInvalidVersion;
                    }
                    else
                    {
                        Result = TSBDNSResponseCode.dnsSignatureFailure;
                    }
                    break;
                case 17:
                    Result = TSBDNSResponseCode.dnsKeyNotRecognized;
                    break;
                case 18:
                    Result = TSBDNSResponseCode.dnsSignatureTimeout;
                    break;
                case 19:
                    Result = TSBDNSResponseCode.dnsInvalidKeyMode;
                    break;
                case 20:
                    Result = TSBDNSResponseCode.dnsDuplicateKeyName;
                    break;
                case 21:
                    Result = TSBDNSResponseCode.dnsAlgorithmNotSupported;
                    break;
                case 22:
                    Result = TSBDNSResponseCode.dnsBadTruncation;
                    break;
                default:
                    // Codes from 3841 to 4095, both ends included, map to dnsPrivate; for example
                    // 4000 is dnsPrivate while 23 or 5000 is dnsUnknownResponse.
                    if (ACode >= 3841 && ACode <= 4095)
                    {
                        Result = TSBDNSResponseCode.dnsPrivate;
                    }
                    else
                    {
                        Result = TSBDNSResponseCode.dnsUnknownResponse;
                    }
                    break;
            }
            return Result;
        }

        /// <summary>
        /// Maps the enumeration to its opcode byte; value 3 has no member, and dnsUnknownOperation
        /// or any other unmapped member throws EElDNSSECError.
        /// </summary>
        public static byte OperationCodeToOpCode(TSBDNSOperationCode ACode)
        {
            byte Result;
            switch (ACode)
            {
                case TSBDNSOperationCode.dnsStandardQuery:
                    Result = 0;
                    break;
                case TSBDNSOperationCode.dnsInverseQuery:
                    Result = 1;
                    break;
                case TSBDNSOperationCode.dnsStatusRequest:
                    Result = 2;
                    break;
                case TSBDNSOperationCode.dnsNotification:
                    Result = 4;
                    break;
                case TSBDNSOperationCode.dnsUpdate:
                    Result = 5;
                    break;
                default:
                    throw new EElDNSSECError(42803, "Invalid operation code");
            }
            return Result;
        }

        /// <summary>
        /// Reverse of OperationCodeToOpCode; any byte other than 0, 1, 2, 4 or 5 yields
        /// dnsUnknownOperation instead of throwing.
        /// </summary>
        public static TSBDNSOperationCode OpCodeToOperationCode(byte ACode)
        {
            TSBDNSOperationCode Result;
            switch (ACode)
            {
                case 0:
                    Result = TSBDNSOperationCode.dnsStandardQuery;
                    break;
                case 1:
                    Result = TSBDNSOperationCode.dnsInverseQuery;
                    break;
                case 2:
                    Result = TSBDNSOperationCode.dnsStatusRequest;
                    break;
                case 4:
                    Result = TSBDNSOperationCode.dnsNotification;
                    break;
                case 5:
                    Result = TSBDNSOperationCode.dnsUpdate;
                    break;
                default:
                    Result = TSBDNSOperationCode.dnsUnknownOperation;
                    break;
            }
            return Result;
        }

        /// <summary>
        /// Checks buffer bounds. Raises an exception if given offset is beyond the buffer.
        /// </summary>
        public static void CheckBufferBounds(byte[] Buffer, int Offset)
        {
            // A null buffer counts as length 0, so every offset of zero or more throws for it; for
            // a 10-byte buffer offset 9 passes and 10 throws.
            if (Offset >= (Buffer != null ? Buffer.Length : 0))
            {
                throw new EElDNSSECError(42800, "Out of buffer. Offset: {0}. Buffer size: {1}", Offset, (Buffer != null ? Buffer.Length : 0));
            }
        }

        /// <summary>
        /// Check if Subdomain is really a subdomain of Domain
        /// </summary>
        public static bool IsSubdomain(string Subdomain, string Domain)
        {
            int Idx;
            // With an empty Domain, a name with no dot is accepted at once as a single label
            // directly below it.
            bool Result = SBStrUtils.__Global.StringIsEmpty(Domain) && SBStrUtils.__Global.StringIndexOf(Subdomain, '.') < 0;
            if (Result)
            {
                return Result;
            }
            // Idx is where Domain would start if it were a suffix of Subdomain; a negative value
            // means Subdomain is shorter and cannot contain it.
            Idx = (Subdomain != null ? Subdomain.Length : 0) - (Domain != null ? Domain.Length : 0);
            Result = Idx >= 0;
            if (!Result)
            {
                return Result;
            }
            // Compares Domain against the tail of Subdomain that starts at Idx, using the option
            // stored at index 1 of SBConstants' option table.
            Result = String.Compare(Domain, 0, Subdomain, Idx, Domain != null ? Domain.Length : 0, SBConstants.__Global.BoolStringCompareOption[1]) == 0;
            if (!Result)
            {
                return Result;
            }
            if (Idx > 0)
                Result = Subdomain[Idx - 1] == '.';
            return Result;
        }

        /// <summary>
        /// Calculate number of labels in domain name
        /// </summary>
        public static int LabelCount(string Domain)
        {
            int Position;
            int Result = 0;
            // Null or empty text has no labels and returns 0.
            if ((Domain != null ? Domain.Length : 0) == 0)
                return Result;
            Position = -1;
            do
            {
                Position = Domain.IndexOf(".", Position + 1);
                Result++;
            } while (Position >= 0);
            // A leading '*' label is not counted, so "*.example.com" gives 2.
            if (Domain[0] == '*')
                Result--;
            return Result;
        }

        internal static string PreviousLabel(string Name, ref int Index)
        {
            int Idx;
            string Result;
            Idx = Index;
            while (Idx >= 0 && Name[Idx] != '.')
            {
                Idx--;
            }
            // No dot left: the label runs from position 0 to Index; if Index was already negative
            // the name is used up and an empty string is returned.
            if (Idx < 0)
            {
                if (Index < 0)
                {
                    Result = SBStrUtils.__Global.EmptyString;
                }
                else
                {
                    Result = SBStrUtils.__Global.StringSubstring(Name, 0, Index + 1);
                }
            }
            else
            {
                Result = SBStrUtils.__Global.StringSubstring(Name, Idx + (int)1, Index - Idx);
            }
            // Index ends below zero once the leftmost label has been returned, which is how
            // callers detect that no labels remain.
            Index = Idx - (int)1;
            return Result;
        }

        /// <summary>
        /// Extract immediate subdomain of the specified level from the domain name
        /// </summary>
        public static string ExtractLabels(string Domain, int Count)
        {
            int Idx;
            string Result;
            // A null or empty domain, or Count of zero, gives an empty string.
            if ((Domain != null ? Domain.Length : 0) == 0 || Count == 0)
            {
                Result = SBStrUtils.__Global.EmptyString;
                return Result;
            }
            for (Idx = (Domain != null ? Domain.Length : 0) - 1; Idx >= 0; Idx--)
            {
                if (Domain[Idx] == '.')
                {
                    Count--;
                    if (Count == 0)
                    {
                        Result = SBStrUtils.__Global.StringSubstring(Domain, Idx + 1);
                        return Result;
                    }
                }
            }
            // Reached when the domain has fewer dots than Count requires, or when Count is
            // negative, and then the whole domain is returned.
            Result = Domain;
            return Result;
        }

        /// <summary>
        /// Compare two domain names
        /// </summary>
        public static int CompareDomainNames(string Name1, string Name2)
        {
            int pos1;
            int pos2;
            string label1;
            string label2;
            int Result;
            if (SBStrUtils.__Global.SameText(Name1, Name2))
            {
                Result = 0;
            }
            else
            {
                // pos1 and pos2 are the last character positions; an empty or null name sorts
                // before any non-empty one.
                pos1 = (Name1 != null ? Name1.Length : 0) - 1;
                pos2 = (Name2 != null ? Name2.Length : 0) - 1;
                if (pos1 < 0)
                {
                    Result = -1;
                }
                else if (pos2 < 0)
                    Result = 1;
                else
                {
                    // Pulls labels pairwise from the right with PreviousLabel and compares them
                    // ignoring case, stopping at the first difference or when either name runs out
                    // of labels.
                    do
                    {
                        label1 = PreviousLabel(Name1, ref pos1);
                        label2 = PreviousLabel(Name2, ref pos2);
                        Result = String.Compare(label1, label2, true);
                    } while (Result == 0 && pos1 >= 0 && pos2 >= 0);

                    SBUtils.__Global.ReleaseString(ref label1);
                    SBUtils.__Global.ReleaseString(ref label2);
                }
                if (Result == 0)
                {
                    if (pos1 < 0 && pos2 >= 0)
                    {
                        Result = -1;
                    }
                    else if (pos2 < 0 && pos1 >= 0)
                    {
                        Result = 1;
                    }
                }
            }
            return Result;
        }

        /// <summary>
        /// Asks GetSystemNameServers to fill SL and reports whether SL holds any entries
        /// afterwards; any exception, including one from a null list, gives false instead of
        /// propagating.
        /// </summary>
        public static bool CheckSystemNameServers(TElStringList SL, bool UseIPv6)
        {
            try
            {
                GetSystemNameServers(SL, UseIPv6);
                return SL.Count > 0;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Returns at once and leaves Servers unchanged, so the list keeps whatever entries it held
        /// before the call.
        /// </summary>
        public static void GetSystemNameServers(TElStringList Servers, bool UseIPv6)
        {
            return;
        }
    }
}
