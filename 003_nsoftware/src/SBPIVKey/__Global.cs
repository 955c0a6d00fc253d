/*
 * Drives a smart card's PIV application by building command APDUs as character strings and sending
 * them through SBSCWin's SCTransmit on a caller-supplied card handle. Object reads and writes go
 * through PivGetObjectByID and PivPutData, keyed by the byte-string IDs declared below. Signing,
 * encryption and decryption wrap caller data in tagged GENERAL AUTHENTICATE (INS 87) requests,
 * then use SCParseResponse to copy the first recognised element of the reply into a caller buffer.
 * PIN methods pad every PIN to eight bytes with FF. Most methods return the raw transmit status,
 * with 0 meaning success, and release their response buffers before returning; the key-slot
 * methods act only on references 154, 156, 157 and 158, that is 9A, 9C, 9D and 9E.
 */
using System;
using System.IO;
using SBConstants;

namespace SBPIVKey
{
    public partial class __Global
    {
            public static readonly SBConstants.TByteArrayConst PIV_KEY_HANDLES_ARR = "";

            /// <summary>
            /// Object IDs passed to PivGetObjectByID and PivPutData. Their lengths differ: most are
            /// three bytes, PivDiscoveryObject is one and PivRetiredX509Certificate20 is two. Both
            /// methods derive their length bytes from ObjID.Length(), so the request lengths follow
            /// each ID's size.
            /// </summary>
            internal static readonly SBConstants.TByteArrayConst PivCardCapabilityContainer = "\x5F\xC1\x07";
            internal static readonly SBConstants.TByteArrayConst PivCardAdministrationNumber = "\x5F\xC1\x02";
            /// <summary>
            /// The 9A, 9C, 9D and 9E certificate IDs are the ones SCGetAuthData, PivTestKeyByHandle
            /// and the PivTestAuthCert methods pick for key reference 154, 156, 157 or 158.
            /// </summary>
            internal static readonly SBConstants.TByteArrayConst PivX509CertificateFor9A = "\x5F\xC1\x05";
            internal static readonly SBConstants.TByteArrayConst PivAuthenticationof9BKey = "\x5F\xC1\x03";
            internal static readonly SBConstants.TByteArrayConst PivSecurityObject = "\x5F\xC1\x06";
            internal static readonly SBConstants.TByteArrayConst PivCardholderFacialImage = "\x5F\xC1\x08";
            internal static readonly SBConstants.TByteArrayConst PivX509CertificateFor9E = "\x5F\xC1\x01";
            internal static readonly SBConstants.TByteArrayConst PivX509CertificateFor9C = "\x5F\xC1\x0A";
            internal static readonly SBConstants.TByteArrayConst PivX509CertificateFor9D = "\x5F\xC1\x0B";
            internal static readonly SBConstants.TByteArrayConst PivCardholderFingerprints = "\x5F\xC1\x09";
            /// <summary>
            /// A single-byte ID, so PivGetObjectByID sends an ID length byte of 1 and an Lc of 3
            /// for it.
            /// </summary>
            internal static readonly SBConstants.TByteArrayConst PivDiscoveryObject = '\x7E';
            internal static readonly SBConstants.TByteArrayConst PivCardholderIrisImage = "\x5F\xC1\x0C";
            internal static readonly SBConstants.TByteArrayConst PivPrintedInformation = "\x5F\xC1\x0D";
            internal static readonly SBConstants.TByteArrayConst PivKeyHistoryObject = "\x5F\xC1\x0E";
            internal static readonly SBConstants.TByteArrayConst PivRetiredX509Certificate1 = "\x5F\xC1\x0F";
            internal static readonly SBConstants.TByteArrayConst PivRetiredX509Certificate2 = "\x5F\xC1\x10";
            internal static readonly SBConstants.TByteArrayConst PivRetiredX509Certificate3 = "\x5F\xC1\x11";
            internal static readonly SBConstants.TByteArrayConst PivRetiredX509Certificate4 = "\x5F\xC1\x12";
            internal static readonly SBConstants.TByteArrayConst PivRetiredX509Certificate5 = "\x5F\xC1\x13";
            internal static readonly SBConstants.TByteArrayConst PivRetiredX509Certificate6 = "\x5F\xC1\x14";
            internal static readonly SBConstants.TByteArrayConst PivRetiredX509Certificate7 = "\x5F\xC1\x15";
            internal static readonly SBConstants.TByteArrayConst PivRetiredX509Certificate8 = "\x5F\xC1\x16";
            internal static readonly SBConstants.TByteArrayConst PivRetiredX509Certificate9 = "\x5F\xC1\x17";
            internal static readonly SBConstants.TByteArrayConst PivRetiredX509Certificate10 = "\x5F\xC1\x18";
            internal static readonly SBConstants.TByteArrayConst PivRetiredX509Certificate11 = "\x5F\xC1\x19";
            internal static readonly SBConstants.TByteArrayConst PivRetiredX509Certificate12 = "\x5F\xC1\x1A";
            internal static readonly SBConstants.TByteArrayConst PivRetiredX509Certificate13 = "\x5F\xC1\x1B";
            internal static readonly SBConstants.TByteArrayConst PivRetiredX509Certificate14 = "\x5F\xC1\x1C";
            internal static readonly SBConstants.TByteArrayConst PivRetiredX509Certificate15 = "\x5F\xC1\x1D";
            internal static readonly SBConstants.TByteArrayConst PivRetiredX509Certificate16 = "\x5F\xC1\x1E";
            internal static readonly SBConstants.TByteArrayConst PivRetiredX509Certificate17 = "\x5F\xC1\x1F";
            internal static readonly SBConstants.TByteArrayConst PivRetiredX509Certificate18 = "\x5F\xC1\x20";
            internal static readonly SBConstants.TByteArrayConst PivRetiredX509Certificate19 = "\x5F\xC1\x21";
            internal static readonly SBConstants.TByteArrayConst PivRetiredX509Certificate20 = "\x7F\x61";
            internal static readonly SBConstants.TByteArrayConst PivSecureMessagingKey = "\x5F\xC1\x22";
            internal static readonly SBConstants.TByteArrayConst PivPairingCodeReferenceData = "\x5F\xC1\x23";

            /// <summary>
            /// Signs size bytes of inbuf, starting at index, with the key at hKey in a single
            /// command: a 00 87 11 hKey header, then a 7C element holding an empty 82 and an 81
            /// carrying the data. For size 32, S_TAGPart is 7C 24 82 00 81 20 (6 bytes), so the Lc
            /// byte is 32 + 6 = 38 (0x26). On transmit status 0 the method returns the parse
            /// status, not the transmit status.
            /// </summary>
            [System.Security.SecuritySafeCritical]
            public static uint PivECDSASignature(IntPtr hCard, uint hKey, byte[] inbuf, int index, int size, byte[] outbuf) 
            {
                byte[] Resp = null;

                byte[] sigbuf = null;
                string S_TAGPart = "|" + new string((char)(size + 4), 1) + "\u0082" + "\0" + "\u0081" + new string((char)size, 1);
                string AdditionalPart = "\0" + "\u0087" + "\x11" + new string((char)hKey, 1) + new string((char)(size + SBStrUtils.__Global.SBLength(S_TAGPart)), 1) + S_TAGPart;

                // sigbuf holds a copy of exactly size bytes, so the command tail carries only the
                // requested slice of inbuf.
                SBUtils.__Global.SetLength(ref sigbuf, size);
                SBBufferUtils.__Global.SBMove(inbuf, index, sigbuf, 0, size);

                uint Result = SBSCWin.__Global.SCTransmit(hCard, AdditionalPart + SBUtils.__Global.StringOfBytes(sigbuf), ref Resp);
                // SCParseResponse writes the matched element into outbuf from offset 0 without
                // resizing it, so outbuf must already hold the returned value's length.
                if (Result == 0)
                    Result = SCParseResponse(0x82, Resp, outbuf);

                SBUtils.__Global.ReleaseArray(ref Resp);

                SBUtils.__Global.ReleaseString(ref sigbuf);

                return Result;
            }

            /// <summary>
            /// Builds a padded block from the data and sends it in two GENERAL AUTHENTICATE
            /// commands. The split keeps the first command's header plus data at 255 bytes; the
            /// second command carries the rest of the block.
            /// </summary>
            [System.Security.SecuritySafeCritical]
            public static uint PivRSASignature(IntPtr hCard, uint hKey, byte[] inbuf, int index, int size, byte[] outbuf) 
            {
                byte[] Resp = null;
                int padlen = 4;
                string FinalPart = null;
                string sigbuf = null;
            
                // For data shorter than 252 bytes, padlen brings the block to 256 bytes: size 32
                // gives padlen 224. From 252 bytes up, padlen stays 4 and the block is size + 4
                // bytes.
                if (size+padlen < 256)
                    padlen = 256-size;
                byte[] rsainbuf = null;

                SBUtils.__Global.SetLength(ref rsainbuf, padlen+size); 
            
                // Layout: 00 01, then FF for padlen - 3 bytes starting at index 2, a 00 at padlen
                // - 1, and the data from padlen. With padlen 224 the FF run covers indices 2..222,
                // the 00 sits at 223 and the data fills 224..255.
                SBBufferUtils.__Global.FillByteArray(rsainbuf, 2, (padlen-3), 0xFF);
                rsainbuf[0] = 0x00;
                rsainbuf[1] = 0x01;
                rsainbuf[padlen-1] = 0x00;
                SBBufferUtils.__Global.SBMove(inbuf, index, rsainbuf, padlen, size);

                // Only the first 255 block bytes are taken here; below, this is cut again to 255
                // minus the header length.
                string S_TAGPart = SBUtils.__Global.StringOfBytes(rsainbuf, 0, 255);
           
                // AdditionalPart is ten characters: 7C and 82, a length pair built from the block
                // length >> 8 and the block length + 6, then 82 00, then 81 82 and the block
                // length as high and low parts.
                string AdditionalPart = "|" + "\u0082" + new string((char)((rsainbuf != null ? rsainbuf.Length : 0)>>8), 1) + new string((char)((rsainbuf != null ? rsainbuf.Length : 0)+6), 1) + "\u0082" + "\0" + "\u0081" + "\u0082" + new string((char)((rsainbuf != null ? rsainbuf.Length : 0)>>8), 1) + new string((char)(rsainbuf != null ? rsainbuf.Length : 0), 1);

                string CRPart =  "" + new string((char)hKey, 1) + "\xFF" + AdditionalPart;

                // The ten-character AdditionalPart cuts S_TAGPart to 255 - 10 = 245 bytes, so the
                // first command carries block bytes 0..244.
                SBUtils.__Global.SetLength(ref S_TAGPart, 255 - SBStrUtils.__Global.SBLength(AdditionalPart));

                // tlen records how much of the block went into the first command; it is also where
                // the remainder starts.
                byte tlen = (byte)SBStrUtils.__Global.SBLength(S_TAGPart);

                uint Result = SBSCWin.__Global.SCTransmit(hCard, CRPart + S_TAGPart, ref Resp);
                // The first reply is discarded; only its status decides whether the remainder is
                // sent.
                SBUtils.__Global.ReleaseArray(ref Resp);

                if (Result == 0)
                {
                    // For a 256-byte block, s = 256 - 245 = 11. The second command sends the last
                    // 11 bytes under the header 00 87 07 hKey 0B, followed by a trailing 00.
                    byte s = (byte)((rsainbuf != null ? rsainbuf.Length : 0)-tlen);
                    sigbuf = SBUtils.__Global.StringOfBytes(rsainbuf, tlen, s);
                    FinalPart = "\0" + "\u0087" + "\u0007" + new string((char)hKey, 1) + new string((char)s, 1);
                    Result = SBSCWin.__Global.SCTransmit(hCard, FinalPart + sigbuf + "\0", ref Resp);
                }

                // The method returns the transmit status; the result of SCParseResponse is not
                // assigned to Result here.
                if (SBSCWin.__Global.SCSuccess(Result)) 
                    SCParseResponse(0x82, Resp, outbuf);

                SBUtils.__Global.ReleaseArray(ref Resp);

                SBUtils.__Global.ReleaseArray(ref rsainbuf);

                SBUtils.__Global.ReleaseString(ref CRPart);
                SBUtils.__Global.ReleaseString(ref FinalPart);
                SBUtils.__Global.ReleaseString(ref S_TAGPart);
                SBUtils.__Global.ReleaseString(ref sigbuf);
                SBUtils.__Global.ReleaseString(ref AdditionalPart);

                return Result;
            }
    
            /// <summary>
            /// The four encrypt and four decrypt wrappers differ only in the P1 byte they pass (8,
            /// A, C or 0) and in which helper they call. In every case the card's answer is written
            /// back into inbuf from offset 0.
            /// </summary>
            public static uint PivEncryptAES128(IntPtr hCard, byte[] inbuf, int index, int size) 
            {
                return PivCommonTransmit(hCard, 0x8, inbuf, index, size);
            }

            public static uint PivEncryptAES192(IntPtr hCard, byte[] inbuf, int index, int size) 
            {
                return PivCommonTransmit(hCard, 0xa, inbuf, index, size);
            }

            public static uint PivEncryptAES256(IntPtr hCard, byte[] inbuf, int index, int size) 
            {
                return PivCommonTransmit(hCard, 0xc, inbuf, index, size);
            }

            public static uint PivEncrypt3DES(IntPtr hCard, byte[] inbuf, int index, int size) 
            {
                return PivCommonTransmit(hCard, 0x0, inbuf, index, size);
            }

            public static uint PivDecryptAES128(IntPtr hCard, byte[] inbuf, int index, int size) 
            {
                return PivCommonTransmitDecrypt(hCard, 0x8, inbuf, index, size);
            }

            public static uint PivDecryptAES192(IntPtr hCard, byte[] inbuf, int index, int size) 
            {
                return PivCommonTransmitDecrypt(hCard, 0xa, inbuf, index, size);
            }

            public static uint PivDecryptAES256(IntPtr hCard, byte[] inbuf, int index, int size) 
            {
                return PivCommonTransmitDecrypt(hCard, 0xc, inbuf, index, size);
            }

            public static uint PivDecrypt3DES(IntPtr hCard, byte[] inbuf, int index, int size) 
            {
                return PivCommonTransmitDecrypt(hCard, 0x0, inbuf, index, size);
            }

            /// <summary>
            /// Reads the certificate object for hKey through SCGetAuthData and loads it, first
            /// unzipping it with TElGZipReader when the compressed flag is set. Returns null when
            /// the read fails, including for any hKey other than 154, 156, 157 or 158. A
            /// certificate that fails to load is released with FreeAndNil, and cert is reassigned
            /// from freed.
            /// </summary>
            public static SBX509.TElX509Certificate PivGetAuthX509Cert(IntPtr hCard, uint hKey)
            {
                byte[] data = null;
                bool isCompressed = false;
                object freed;

                SBX509.TElX509Certificate cert = null;
                if (SBSCWin.__Global.SCSuccess(SCGetAuthData(hCard, hKey, ref data, ref isCompressed)))
                {
                    // Uncompressed objects are parsed straight from the read bytes, and any parse
                    // exception is swallowed.
                    if (!isCompressed)
                    {
                        cert = new SBX509.TElX509Certificate((SBBaseClasses.TSBComponentBase)null);
                        try
                        {
                            cert.LoadFromBufferAuto(data, 0, data != null ? data.Length : 0, "");
                        }
                        catch (Exception)
                        {
                            freed = cert;
                            SBUtils.__Global.FreeAndNil(ref freed);
                            cert = (SBX509.TElX509Certificate)freed;
                        }

                    }
                    else
                    {
                        MemoryStream zippedStream = new MemoryStream();
                        MemoryStream unzippedStream = new MemoryStream();
                        try
                        {
                            // The compressed bytes are copied into a stream and rewound, so the
                            // reader starts at the first byte rather than at the end of the write.
                            zippedStream.Write(data, 0, data != null ? data.Length : 0);
                            zippedStream.Position = 0;

                            SBArcGZip.TElGZipReader archive = new SBArcGZip.TElGZipReader((SBBaseClasses.TSBComponentBase)null);
                            try
                            {
                                archive.Open(zippedStream);
                                archive.Extract(unzippedStream);
                                // Rewinding the output stream lets LoadFromStreamAuto read the
                                // whole extracted certificate, with the length taken from
                                // unzippedStream.Length.
                                unzippedStream.Position = 0;
                                cert = new SBX509.TElX509Certificate((SBBaseClasses.TSBComponentBase)null);
                                try
                                {
                                    cert.LoadFromStreamAuto(unzippedStream, "", (int) unzippedStream.Length);
                                }
                                catch (Exception)
                                {
                                    freed = cert;
                                    SBUtils.__Global.FreeAndNil(ref freed);
                                    cert = (SBX509.TElX509Certificate)freed;
                                }
                            }
                            finally
                            {
                                // The archive and both streams are freed in finally blocks, so
                                // they are released even if Open or Extract throws. Such
                                // exceptions are not caught here and reach the caller.
                                freed = archive;
                                SBUtils.__Global.FreeAndNil(ref freed);
                            }
                        }
                        finally
                        {
                            freed = zippedStream;
                            SBUtils.__Global.FreeAndNil(ref freed);
                            freed = unzippedStream;
                            SBUtils.__Global.FreeAndNil(ref freed);
                        }
                    }
                    SBUtils.__Global.ReleaseArray(ref data);
                }
                return cert;
            }
        
            /// <summary>
            /// Maps key references 154, 156, 157 and 158 (9A, 9C, 9D, 9E) to the matching
            /// certificate test. Any other value, such as 155, returns false without touching the
            /// card.
            /// </summary>
            public static bool PivTestKeyByHandle(IntPtr hCard, uint hKey) 
            {
                bool Result = false;

                if (hKey == 154)
                    Result = PivTestAuthCert9A(hCard);
                else if (hKey == 156)
                        Result = PivTestAuthCert9C(hCard);
                    else if (hKey == 157)
                            Result = PivTestAuthCert9D(hCard);
                        else if (hKey == 158)
                                Result = PivTestAuthCert9E(hCard);

                return Result;
            }

            /// <summary>
            /// Sends VERIFY with P2 80 and no PIN data, then reads only the status. Status 0 gives
            /// false. A status with every bit of 63C0 set gives true, and its low four bits become
            /// the tries left: 63C3 sets VerifyCounterLeft to 3. Status 6983 gives false, and any
            /// other status leaves the result true.
            /// </summary>
            [System.Security.SecuritySafeCritical]
            public static bool PivIsVerifyNeeded(IntPtr hCard, ref byte VerifyCounterLeft) 
            {
                byte[] Resp = null;
                bool Result = true;

                // Stays FF unless the status carries a counter, so callers can tell "no counter
                // reported" from a real count.
                VerifyCounterLeft = 0xff;

                uint Res = SBSCWin.__Global.SCTransmit(hCard, "\x00" + " " + "\x00" + "\x80", ref Resp);

                if (Res == 0)
                    Result = false;

                // This is a mask test, so status 0 never matches it; 63CA gives a counter of 10.
                if ((Res & 0x63C0) == 0x63C0)
                {
                    VerifyCounterLeft = (byte)(Res & 0x0F);
                    Result = true;
                }
                else if (Res == 0x6983)
                        Result = false;

                SBUtils.__Global.SetLength(ref Resp, 0);

                return Result;
            }

            /// <summary>
            /// Sends one fixed command built in place and returns only its transmit status; the
            /// reply is discarded.
            /// </summary>
            [System.Security.SecuritySafeCritical]
            public static uint PivGetStatus(IntPtr hCard) 
            {
                byte[] Resp = null;
                uint Result = SBSCWin.__Global.SCTransmit(hCard, "\x80" + "\xf2" + "\x40" + "\x00" + "\x0B" + "\x4F" + "\x09" + "\xa0" + "\x00" + "\x00" + "\x03" + "\x08" + "\x00" + "\x00" + "\x10" + "\x00" + "\x00", ref Resp);
                SBUtils.__Global.ReleaseArray(ref Resp);

                return Result;
            }

            public static uint PivGetCardCapabilityContainer(IntPtr hCard, ref byte[] Data) 
            {
                uint Result = PivGetObjectByID(hCard, PivCardCapabilityContainer, ref Data);
                return Result;
            }

            /// <summary>
            /// Sends SELECT (00 A4 04 00) with Lc 08, eight data bytes and a trailing 00, and
            /// returns only the status. PivSelectGlobalPlatformPackage below differs only in the
            /// selected bytes and in how Resp is released.
            /// </summary>
            [System.Security.SecuritySafeCritical]
            public static uint PivSelectCardManager(IntPtr hCard)
            {
                byte[] Resp = null;
                uint Result = SBSCWin.__Global.SCTransmit(hCard, "\x00" + "\xa4" + "\x04" + "\x00" + "\x08" + "\xa0" + "\x00" + "\x00" + "\x00"+ "\x03" + "\x00" + "\x00" + "\x00" + "\x00", ref Resp); // SELECT

                SBUtils.__Global.SetLength(ref Resp, 0);

                return Result;
            }

            [System.Security.SecuritySafeCritical]
            public static uint PivSelectGlobalPlatformPackage(IntPtr hCard)
            {
                byte[] Resp = null;
                uint Result = SBSCWin.__Global.SCTransmit(hCard, "\x00" + "\xa4" + "\x04" + "\x00" + "\x08" + "\xa0" + "\x00" + "\x00" + "\x01"+ "\x51" + "\x00" + "\x00" + "\x00" + "\x00", ref Resp); // SELECT

                SBUtils.__Global.ReleaseArray(ref Resp);

                return Result;
            }

            /// <summary>
            /// Runs two GENERAL AUTHENTICATE exchanges with P2 set to Key. The first reply is
            /// scanned for a tag 80 element, whose first eight bytes go to CardChallenge. The
            /// second reply is scanned for a tag 82 element, whose first eight bytes are compared
            /// with CardResponse. A non-zero status from either command is returned at once;
            /// otherwise the second command's status is returned.
            /// </summary>
            [System.Security.SecuritySafeCritical]
            public static uint PivMutualAuth(IntPtr hCard, char Key)
            {
                byte[] Resp = null;
                byte[] CardChallenge = new byte[9];
                byte[] CardResponse = new byte[9];
                bool VerificationStatus = false;

                //begin mutual authentication challenge-response
                uint Result = SBSCWin.__Global.SCTransmit(hCard, "\x00" + "\x87" + "\x00" + Key + "" + "", ref Resp);
                if (Result != 0)
                    return Result;
          
                // Reply walk: byte 0 is skipped as the outer tag, and SCGetDataLen and
                // SCGetDataPos at byte 1 give the content length and where it starts. Each inner
                // element is then read as tag, length and value, and i jumps to TagBase + TagLen,
                // the start of the next element. The same walk appears in PivApplicationAdminAuth,
                // SCParseResponse and SCGenerateKeyPair.
                int i = 0;
                i++;
                int Size = (int)SBSCWin.__Global.SCGetDataLen(Resp, i);
                i += SBSCWin.__Global.SCGetDataPos(Resp, i);
                int ICCResponseEnd = i + Size;
                byte TagFound;
                uint TagLen;
                uint TagBase;
                while (i < ICCResponseEnd)
                {
                    TagFound = Resp[i];
                    i++;
                    TagLen = SBSCWin.__Global.SCGetDataLen(Resp, i);
                    TagBase = (uint)(i + SBSCWin.__Global.SCGetDataPos(Resp, i));
                    i = (int)(TagBase + TagLen);
                    if ((int)TagFound == 0x80)
                    {
                        for (int j = 0; j <= 7; j++)
                            CardChallenge[j] = Resp[j + (int)TagBase];
                    }
                }
                SBUtils.__Global.SetLength(ref Resp, 0);

                string InitMutualAuth = "\x00" + "\x87" + "\x00" + Key + "" + "" + "\x18" + "|" + "\x16" + "" + (char)CardResponse[0] + (char)CardResponse[1] + (char)CardResponse[2] + (char)CardResponse[3] + (char)CardResponse[4] + (char)CardResponse[5] + (char)CardResponse[6] + (char)CardResponse[7] + "\x82" + "\x00" + "\x00";
          
                Result = SBSCWin.__Global.SCTransmit(hCard, InitMutualAuth, ref Resp);
                if (Result != 0)
                    return Result;
         
                i = 0;
                i++;
                Size = (int)SBSCWin.__Global.SCGetDataLen(Resp, i);
                i += SBSCWin.__Global.SCGetDataPos(Resp, i);
                ICCResponseEnd = i + Size;
                while (i < ICCResponseEnd)
                {
                    TagFound = Resp[i];
                    i++;
                    TagLen = SBSCWin.__Global.SCGetDataLen(Resp, i);
                    TagBase = (uint)(i + SBSCWin.__Global.SCGetDataPos(Resp, i));
                    i = (int)(TagBase + TagLen);
                    if ((int)TagFound == 0x82)
                    {
                        VerificationStatus = true; 
                        for (int j = 0; j <= 7; j++)
                        {
                            if (CardResponse[j] != Resp[j + (int)TagBase])
                            {
                                VerificationStatus = false;
                                break;
                            }
                        }
                    }
                }
                SBUtils.__Global.SetLength(ref Resp, 0);
         
                return Result;
            }

            /// <summary>
            /// A PUK or new PIN longer than 8 is rejected with SCARD_E_INVALID_PARAMETER before
            /// anything is sent. Both values are padded to 8 bytes with FF, so PUK "1234" becomes
            /// 31 32 33 34 FF FF FF FF. They then go out after 00 2C 00 80 with Lc 10 (16 bytes).
            /// </summary>
            [System.Security.SecuritySafeCritical]
            public static uint PivUnblockApplicationPin(IntPtr hCard, String PUK, String newPin)
            {
                byte[] Resp = null;

                if ((SBStrUtils.__Global.SBLength(PUK) > 8) || (SBStrUtils.__Global.SBLength(newPin) > 8))
                {
                    return SBSCWin.__Global.SCARD_E_INVALID_PARAMETER;
                }

                string PinUnblockingKey = SBStrUtils.__Global.StringPadRight(PUK, '\xff', 8);
                string newPIN = SBStrUtils.__Global.StringPadRight(newPin, '\xff', 8);

                string InitPinReset = "\x00" + ",\x00" + "\x80" + "\x10" + PinUnblockingKey + newPIN;

                uint Result = SBSCWin.__Global.SCTransmit(hCard, InitPinReset, ref Resp);
           
                SBUtils.__Global.SetLength(ref Resp, 0);
                return Result;
            }
        
            /// <summary>
            /// Calls SCGenerateKeyPair with algorithm byte 11 and no input data. The value the
            /// helper stores in its keyid argument (tag 81 or 86) becomes publickey, while the tag
            /// 82 value goes to tData and is dropped.
            /// </summary>
            public static uint PivGenerateECDSA256KeyPair(IntPtr hCard, uint hKey, ref byte[] publickey) 
            {
                byte[] tData = null;

                uint Result = SCGenerateKeyPair(hCard, (byte)hKey, 0x11, ref publickey, ref tData);

                return Result;
            }

            /// <summary>
            /// Same flow as the method above, with algorithm byte 14.
            /// </summary>
            public static uint PivGenerateECDSA384KeyPair(IntPtr hCard, uint hKey, ref byte[] publickey) 
            {
                byte[] tData = null;

                uint Result = SCGenerateKeyPair(hCard, (byte)hKey, 0x14, ref publickey, ref tData);

                return Result;
            }

            /// <summary>
            /// modulus receives the tag 81 (or 86) value and exponent the tag 82 value. An exponent
            /// that is non-null on entry is also appended to the request after an 81 byte, and its
            /// length is added into the request's length bytes.
            /// </summary>
            public static uint PivGenerateRSAKeyPair(IntPtr hCard, uint hKey, ref byte[] modulus, ref byte[] exponent) 
            {
                uint Result = SCGenerateKeyPair(hCard, (byte)hKey, 0x07, ref modulus, ref exponent);

                return Result;
            }

            /// <summary>
            /// Scans the first reply for a tag 81 element and copies its first eight bytes to
            /// CardChallenge. It then transmits the eight CardResponse bytes and returns that
            /// status; a non-zero first status is returned at once.
            /// </summary>
            [System.Security.SecuritySafeCritical]
            public static uint PivApplicationAdminAuth(IntPtr hCard) 
            {
                byte[] Resp = null;
                byte[] CardChallenge = new byte[8];
                byte[] CardResponse = new byte[8];

                uint Result = SBSCWin.__Global.SCTransmit(hCard, "" + "", ref Resp);
                if (Result != 0)
                    return Result;
            
                int i = 0;
                i++;
                int Size = (int)SBSCWin.__Global.SCGetDataLen(Resp, i);
                i += SBSCWin.__Global.SCGetDataPos(Resp, i);
                int ICCResponseEnd = i + Size;
                byte TagFound;
                uint TagLen;
                uint TagBase;
                while (i < ICCResponseEnd)
                {
                    TagFound = Resp[i];
                    i++;
                    TagLen = SBSCWin.__Global.SCGetDataLen(Resp, i);
                    TagBase = (uint)(i + SBSCWin.__Global.SCGetDataPos(Resp, i));
                    i = (int)(TagBase + TagLen);
                    if ((int)TagFound == 0x81)
                    {
                        for (int j = 0; j <= 7; j++)
                            CardChallenge[j] = Resp[j + (int)TagBase];
                    }
                }
                SBUtils.__Global.SetLength(ref Resp, 0);

                string InitMutualAuth = "" + (char)CardResponse[0] + (char)CardResponse[1] + (char)CardResponse[2] + (char)CardResponse[3] + (char)CardResponse[4] + (char)CardResponse[5] + (char)CardResponse[6] + (char)CardResponse[7];

                Result = SBSCWin.__Global.SCTransmit(hCard, InitMutualAuth, ref Resp);

                SBUtils.__Global.SetLength(ref Resp, 0);

                return Result;
            }

            /// <summary>
            /// The global PIN uses P2 00 and the application PIN uses P2 80. Both go through
            /// PivCommonVerify's length check and FF padding.
            /// </summary>
            public static uint PivVerifyGlobal(IntPtr hCard, String PinCode)
            {
                return PivCommonVerify(hCard, PinCode, (char)0x00);
            }

            public static uint PivVerifyCardApp(IntPtr hCard, String PinCode)
            {
                return PivCommonVerify(hCard, PinCode, '\x80');
            }

            /// <summary>
            /// Each of these three getters reads one object and hands the raw reply to outbuf
            /// unparsed; the caller is left holding that buffer.
            /// </summary>
            public static uint PivGetSMkey(IntPtr hCard, ref byte[] outbuf) 
            {
                byte[] Data = null;
                uint Result = PivGetObjectByID(hCard, PivSecureMessagingKey, ref Data);
                outbuf = Data;
                return Result;
            }

            public static uint PivGetPairingCodeRefData(IntPtr hCard, ref byte[] outbuf) 
            {
                byte[] Data = null;
                uint Result = PivGetObjectByID(hCard, PivPairingCodeReferenceData, ref Data);
                outbuf = Data;
                return Result;
            }

            public static uint PivGetDiscoveryObject(IntPtr hCard, ref byte[] outbuf) 
            {
                byte[] Data = null;
                uint Result = PivGetObjectByID(hCard, PivDiscoveryObject, ref Data);
                outbuf = Data;
                return Result;
            }

            /// <summary>
            /// Each PivTestAuthCert method reports whether GET DATA for its certificate object
            /// succeeds, as judged by SCSuccess. The object bytes are released and never parsed.
            /// </summary>
            public static bool PivTestAuthCert9A(IntPtr hCard) 
            {
                byte[] Data = null;
                bool Result = SBSCWin.__Global.SCSuccess(PivGetObjectByID(hCard, PivX509CertificateFor9A, ref Data));
                SBUtils.__Global.ReleaseArray(ref Data);
                return Result;
            }

            public static bool PivTestAuthCert9C(IntPtr hCard) 
            {
                byte[] Data = null;
                bool Result = SBSCWin.__Global.SCSuccess(PivGetObjectByID(hCard, PivX509CertificateFor9C, ref Data));
                SBUtils.__Global.ReleaseArray(ref Data);
                return Result;
            }

            public static bool PivTestAuthCert9D(IntPtr hCard) 
            {
                byte[] Data = null;
                bool Result = SBSCWin.__Global.SCSuccess(PivGetObjectByID(hCard, PivX509CertificateFor9D, ref Data));
                SBUtils.__Global.ReleaseArray(ref Data);
                return Result;
            }

            public static bool PivTestAuthCert9E(IntPtr hCard) 
            {
                byte[] Data = null;
                bool Result = SBSCWin.__Global.SCSuccess(PivGetObjectByID(hCard, PivX509CertificateFor9E, ref Data));
                SBUtils.__Global.ReleaseArray(ref Data);
                return Result;
            }
        
            [System.Security.SecuritySafeCritical]
            public static uint PivCardHolderAuthVCI(IntPtr hCard, ref byte[] inbuf, ref byte[] outbuf)
            {
                byte[] Resp = null;

                // The caller's inbuf follows the 04 marker, and the three lengths before it grow with
                // its size (64 bytes give 50, 4E and 4C).
                byte l = (byte)(inbuf != null ? inbuf.Length : 0);

                // General Authenticate (87)
                uint Result = SBSCWin.__Global.SCTransmit(hCard, "\x00" + "\x87" + "\x27" + "\x04" + (char)(l + 16) + "|" + (char)(l + 14) + "\x81" + (char)(l + 12) + "\x00" + "\x00" + "\x00" + "\x00" + "\x00" + "\x00" + "\x00" + "\x00" + "\x00" + "\x04" + SBUtils.__Global.StringOfBytes(inbuf) + "\x82" + "\x00" + "\x00", ref Resp);

                // The reply goes to outbuf unparsed, tags included. Because l is a byte cast, an
                // inbuf over 255 bytes wraps: 300 becomes 44.
                outbuf = Resp;

                return Result;
            }

            /// <summary>
            /// Fills ten bytes with the values 0 through 9 and stores them with PivPutData,
            /// returning that call's transmit status.
            /// </summary>
            public static uint PivPutPairingCodeRefData(IntPtr hCard)
            {
                byte[] pivData = null;
                SBUtils.__Global.SetLength(ref pivData, 10);
           
                for (int i = 0; i <= 9; i++)
                    pivData[i] = (byte)i;
            
                uint Result = PivPutData(hCard, PivSecureMessagingKey, pivData);

                return Result;
            }

            /// <summary>
            /// Builds GET DATA as 00 CB 3F FF, Lc = ID length + 2, then 5C, the ID length, the ID
            /// and a trailing 00. A three-byte ID such as PivCardCapabilityContainer gives Lc 5.
            /// The reply lands in Data as received, and callers release it.
            /// </summary>
            [System.Security.SecuritySafeCritical]
            public static uint PivGetObjectByID(IntPtr hCard, SBConstants.TByteArrayConst ObjID, ref byte[] Data) 
            {
                byte len = (byte)ObjID.Length();

                uint Result = SBSCWin.__Global.SCTransmit(hCard, "\x00" + "\xcb" + "\x3f" + "\xff" + (char)(len + 2) + "\x5c" + (char)len + SBUtils.__Global.StringOfBytes((byte[])ObjID) + "\x00", ref Data); // GET DATA

                return Result;
            }

            /// <summary>
            /// Sends PUT DATA (00 DB 3F FF) with CLA fixed at 0, carrying the object ID after 5C
            /// and the caller's bytes after 53 with a one-byte length. Only the status is returned.
            /// Since l is a byte cast, inbuf lengths over 255 wrap.
            /// </summary>
            [System.Security.SecuritySafeCritical]
            public static uint PivPutData(IntPtr hCard, SBConstants.TByteArrayConst objType, byte[] inbuf) 
            {
                byte[] Resp = null;

                byte CLA = (byte)0;

                byte l = (byte)(inbuf != null ? inbuf.Length : 0);

                string TansData = "" + (char)CLA + "\xdb" + "\x3f" + "\xff" + (char)(l + 5 + objType.Length()) + "\x5c" + (char)(l + 3 + objType.Length()) + SBUtils.__Global.StringOfBytes((byte[])objType) + "\x53" + (char)l + SBUtils.__Global.StringOfBytes(inbuf);
                uint Result = SBSCWin.__Global.SCTransmit(hCard, TansData, ref Resp);
                SBUtils.__Global.SetLength(ref Resp, 0);
                return Result;
            }

            /// <summary>
            /// Reads the certificate object for key reference 154, 156, 157 or 158. Any other hKey
            /// keeps Result at its preset non-zero code and skips the read. After a successful
            /// read, pivData, pivFlags and Data are passed to U by reference. Bit 0 of pivFlags
            /// then sets IsCompressed, which PivGetAuthX509Cert uses to choose between loading
            /// directly and gzip extraction.
            /// </summary>
            internal static uint SCGetAuthData(IntPtr hCard, uint hKey, ref byte[] Data, ref bool IsCompressed)
            {
                byte[] pivData = null;
                byte pivFlags = 0x00;
                uint Result = 0x80100004;

                if (hKey == 154)
                    Result = PivGetObjectByID(hCard, PivX509CertificateFor9A, ref pivData);
                else
                    if (hKey == 156)
                    Result = PivGetObjectByID(hCard, PivX509CertificateFor9C, ref pivData);
                else
                            if (hKey == 157)
                    Result = PivGetObjectByID(hCard, PivX509CertificateFor9D, ref pivData);
                else
                                if (hKey == 158)
                    Result = PivGetObjectByID(hCard, PivX509CertificateFor9E, ref pivData);

                if (Result == 0)
                    U(ref pivData, ref pivFlags, ref Data);

                // pivData is cleared on every path. pivFlags starts at 0, so a failed read always
                // reports IsCompressed false.
                SBUtils.__Global.SetLength(ref pivData, 0);

                if ((pivFlags & 0x01) == 0x01)            
                    IsCompressed = true;            
                else            
                    IsCompressed = false;
            
                return Result;                        
            }

            [System.Security.SecuritySafeCritical]
            internal static uint PivCommonVerify(IntPtr hCard, String PinCode, char P2)
            {
                byte[] Resp = null;
                byte PinLen = (byte)PinCode.Length;
                string TansData;
                uint Result;

                if (PinLen > 8)
                {
                    Result = SBSCWin.__Global.SCARD_E_INVALID_PARAMETER;
                    return Result;
                }

                // PINs longer than 8 were refused above; shorter ones are FF-padded, so "123456"
                // goes out as 31 32 33 34 35 36 FF FF after the five header bytes with Lc 08.
                string PIN = SBStrUtils.__Global.StringPadRight(PinCode, '\xff', 8);

                // VERIFY (00 20)
                string CRPart = "\x00" + " " + "\x00" + P2 + "\x08";

                TansData = CRPart + PIN;

                Result = SBSCWin.__Global.SCTransmit(hCard, TansData, ref Resp);

                SBUtils.__Global.SetLength(ref Resp, 0);

                return Result;
            }

            /// <summary>
            /// Applies the same 8-byte length check and FF padding as PivCommonVerify to both the
            /// old and new values. Lc is 10 (16) because the command carries two 8-byte blocks back
            /// to back.
            /// </summary>
            [System.Security.SecuritySafeCritical]
            internal static uint PivCommonChangeReference(IntPtr hCard, String PinCode, String PinCode1, byte P2)
            {
                byte[] Resp = null;
                byte PinLen = (byte)SBStrUtils.__Global.SBLength(PinCode);
                byte PinLen1 = (byte)SBStrUtils.__Global.SBLength(PinCode1);

                if ((PinLen > 8) || (PinLen1 > 8))
                {
                    return SBSCWin.__Global.SCARD_E_INVALID_PARAMETER;
                }

                string pin = SBStrUtils.__Global.StringPadRight(PinCode, '\xff', 8);
                string pin1 = SBStrUtils.__Global.StringPadRight(PinCode1, '\xff', 8);

                // CHANGE REFERENCE DATA (00 24)
                string CRPart = "\x00" + "$" + "\x00" + (char)P2 + "\x10";

                string TansData = CRPart + pin + pin1;

                uint Result = SBSCWin.__Global.SCTransmit(hCard, TansData, ref Resp);

                SBUtils.__Global.SetLength(ref Resp, 0);

                return Result;
            }

            /// <summary>
            /// Walks the elements inside the outer tag of Resp and stops at the first whose tag is
            /// 80, 81, 82 or 85, then copies that element's value into outbuf from offset 0. The
            /// Tag argument is overwritten by each element's tag, so the value passed in does not
            /// narrow the match. An unmatched element sets a non-zero Result that a later match
            /// does not reset, and then nothing is copied. With no elements, Result stays 0 and a
            /// zero-length move is made.
            /// </summary>
            internal static uint SCParseResponse(int Tag, byte[] Resp, byte[] outbuf)
            {
                uint Result = 0;
                uint TagLen = 0;
                uint TagBase = 0;

                int i = 0;
                i++;
                int Size = (int)SBSCWin.__Global.SCGetDataLen(Resp, i);
                i += SBSCWin.__Global.SCGetDataPos(Resp, i);
                int ICCResponseEnd = i + Size;
                while (i < ICCResponseEnd)
                {
                    Tag = Resp[i];
                    i++;
                    TagLen = SBSCWin.__Global.SCGetDataLen(Resp, i);
                    TagBase = (uint)(i + SBSCWin.__Global.SCGetDataPos(Resp, i));
                    i = (int)(TagBase + TagLen);

                    if (Tag == 0x80)
                        break;
                    else
                        if (Tag == 0x81)
                        break;
                    else
                            if (Tag == 0x82)
                        break;
                    else
                                if (Tag == 0x85)
                        break;
                    else
                        Result = 0x80100011;

                }

                if (Result == 0)
                    SBBufferUtils.__Global.SBMove(Resp, (int)TagBase, outbuf, 0, (int)TagLen);

                return Result;
            }

            [System.Security.SecuritySafeCritical]
            internal static uint SCTransmitExtended(IntPtr hCard, ref byte[] inbuf, ref byte[] outbuf)
            {
                byte[] Resp = null;
                byte Len = 0;
                string Header = "";
                string Padding = new string((char)255, 255 - ((Header != null ? Header.Length : 0) + (inbuf != null ? inbuf.Length : 0)));
                string ss = SBUtils.__Global.StringOfBytes(inbuf);
                SBUtils.__Global.SetLength(ref ss, (inbuf != null ? inbuf.Length : 0) - Len);

                uint Result = SBSCWin.__Global.SCTransmit(hCard, Header + Padding + ss, ref Resp);

                // A failed first transmit is returned at once. Otherwise the second transmit's
                // status is returned, and SCParseResponse's result only affects outbuf.
                if (Result != 0)
                    return Result;

                SBUtils.__Global.SetLength(ref Resp, 0);

                Len = (byte)(SBStrUtils.__Global.SBLength(Header) - 6);

                string w = SBStrUtils.__Global.WideStringOfEx(inbuf, (long)(uint)((inbuf != null ? inbuf.Length : 0) - Len), inbuf != null ? inbuf.Length : 0);

                string pkData = "" + new string((char)Len, 1) + w + "\0";

                Result = SBSCWin.__Global.SCTransmit(hCard, pkData, ref Resp);

                SCParseResponse(0x82, Resp, outbuf);

                SBUtils.__Global.SetLength(ref Resp, 0);

                return Result;
            }

            /// <summary>
            /// Sends 00 87 P1 9B, then a 7C element holding the data as an 81 element plus an empty
            /// 82 request, then Le 00. For a 16-byte block this is Lc 22 (0x16), 7C 14, 81 10, the
            /// 16 bytes, 82 00, 00. Each length is one character, so size + 6 has to fit in a byte.
            /// </summary>
            internal static uint PivCommonTransmit(IntPtr hCard, int P1, byte[] inbuf, int index, int size)
            {
                byte[] sigbuf = null;
                byte[] TMPResp = null;

                SBUtils.__Global.SetLength(ref sigbuf, size);
                SBBufferUtils.__Global.SBMove(inbuf, index, sigbuf, 0, size);

                uint Result = SBSCWin.__Global.SCTransmit(hCard, "\x00" + "\x87" + new string((char)P1, 1) + "\x9b" + new string((char)(size + 6), 1) + "|" + new string((char)(size + 4), 1) + "\x81" + new string((char)size, 1) + SBUtils.__Global.StringOfBytes(sigbuf) + "\x82" + "\x00" + "\x00", ref TMPResp);

                if (Result == 0)
                    Result = SCParseResponse(0x82, TMPResp, inbuf);

                SBUtils.__Global.ReleaseString(ref sigbuf);
                SBUtils.__Global.ReleaseArray(ref TMPResp);

                return Result;
            }

            /// <summary>
            /// Identical to PivCommonTransmit, except that the data travels in an 80 element
            /// instead of 81.
            /// </summary>
            [System.Security.SecuritySafeCritical]
            internal static uint PivCommonTransmitDecrypt(IntPtr hCard, int P1, byte[] inbuf, int index, int size)
            {
                byte[] sigbuf = null;
                byte[] TMPResp = null;

                SBUtils.__Global.SetLength(ref sigbuf, size);
                SBBufferUtils.__Global.SBMove(inbuf, index, sigbuf, 0, size);

                uint Result = SBSCWin.__Global.SCTransmit(hCard, "\x00" + "\x87" + new string((char)P1, 1) + "\x9b" + new string((char)(size + 6), 1) + "|" + new string((char)(size + 4), 1) + "\x80" + new string((char)size, 1) + SBUtils.__Global.StringOfBytes(sigbuf) + "\x82" + "\x00" + "\x00", ref TMPResp);

                if (Result == 0)
                    Result = SCParseResponse(0x82, TMPResp, inbuf);

                SBUtils.__Global.ReleaseString(ref sigbuf);
                SBUtils.__Global.ReleaseArray(ref TMPResp);

                return Result;
            }

            /// <summary>
            /// Sends 47 00 hKey with an AC template holding 80 01 KeyType; with pubkey null the
            /// request is 00 47 00 hKey 05 AC 03 80 01 KeyType 00. The reply walk skips two tag
            /// bytes before the outer length. Tag 81 and 86 values are stored in keyid, a later one
            /// replacing an earlier, and tag 82 in pubkey, each resized to its element length;
            /// other tags are ignored.
            /// </summary>
            [System.Security.SecuritySafeCritical]
            internal static uint SCGenerateKeyPair(IntPtr hCard, byte hKey, byte KeyType, ref byte[] keyid, ref byte[] pubkey)
            {
                byte[] Resp = null;
                byte CLA = 0;

                // inlen comes from pubkey as passed in, so a non-null pubkey adds its length to
                // both length bytes of the request.
                ushort inlen = (ushort)(pubkey != null ? pubkey.Length : 0);

                string sData = "" + (char)CLA + "G\0" + new string((char)hKey, 1) + new string((char)(inlen + 5), 1) + "\xAC" + new string((char)(inlen + 3), 1) + "\x80\x01" + new string((char)KeyType, 1);
                if (pubkey != null)
                    sData += "\x81" + SBUtils.__Global.StringOfBytes(pubkey);
                sData += "\0";

                uint Result = SBSCWin.__Global.SCTransmit(hCard, sData, ref Resp);

                if (Result != 0)
                    return Result;

                int i = 0;
                i += 2;
                int Size = (int)SBSCWin.__Global.SCGetDataLen(Resp, i);
                i += SBSCWin.__Global.SCGetDataPos(Resp, i);
                int ICCResponseEnd = i + Size;
                while (i < ICCResponseEnd)
                {
                    byte TagFound = Resp[i];
                    i++;
                    uint TagLen = SBSCWin.__Global.SCGetDataLen(Resp, i);
                    uint TagBase = (uint)(i + SBSCWin.__Global.SCGetDataPos(Resp, i));
                    i = (int)(TagBase + TagLen);

                    if ((int)TagFound == 0x81)
                    {
                        SBUtils.__Global.SetLength(ref keyid, (int)TagLen);
                        SBBufferUtils.__Global.SBMove(Resp, (int)TagBase, keyid, 0, (int)TagLen);
                    }
                    else
                        if ((int)TagFound == 0x82)
                    {
                        SBUtils.__Global.SetLength(ref pubkey, (int)TagLen);
                        SBBufferUtils.__Global.SBMove(Resp, (int)TagBase, pubkey, 0, (int)TagLen);
                    }
                    else
                    {
                        if ((int)TagFound == 0x86)
                        {
                            SBUtils.__Global.SetLength(ref keyid, (int)TagLen);
                            SBBufferUtils.__Global.SBMove(Resp, (int)TagBase, keyid, 0, (int)TagLen);
                        }
                    }
                }
                SBUtils.__Global.ReleaseArray(ref Resp);
                return Result;
            }
    }
}
