using System;
using System.Security;
using SBBufferUtils;
using SBConstants;
using SBRSA;
using SBSCWin;
using SBSHA;
using SBTypes;
using SBUtils;

namespace SBEMVCard
{
	public partial class __Global
	{
		//  The EMVSelectMainApplication function selects the main application in
		//  the selected card and returns its AID in the AID array parameter.
		public static int EmvSelectMainApplication(IntPtr hCard, ref byte[] AID)
		{
			int result = default;
			byte[] AFD = null;
			try
			{
				// The PSE answer puts its tag 88 value into AFD, and the first byte of AFD is used
				// as the SFI of the directory file that is searched below.
				result = EmvFindPSE(hCard, ref AFD);
				if (result != 0)
					return result;
				// Record numbers start at 1. Each pass reads the next directory record looking for
				// tag 4F, and reading continues while the card answers with status 0.
				byte i = 1;
				result = 0;
				do
				{
					result = EmvFindAcceptedApplicationID(hCard, AFD[0], i, ref AID);
					i++;
				}
				while (!(result != 0 || result == 0x6A83));

				// An empty AID means no application ID was found, and the status of the last
				// record read is returned unchanged.
				if ((AID == null ? 0 : AID.Length) == 0)
					return result;
				result = EmvSelectAFD(hCard, AID);
				if (result != 0)
					return result;
			}
			finally
			{
				// Runs on every exit, including the early returns, so the directory buffer is
				// always cleared.
				SBUtils.__Global.SetLength(ref AFD, 0);
			}

			
			return result;
		}

		//  Receives card GPO and RecordsList as file 70, and SDA in BER-TLV
		//  format.
		public static int EmvReadPaymentAppRecords(IntPtr hCard, ref byte[] RecordsList, ref byte[] SDA, ref byte[] AIP)
		{
			int result = default;
			AFL_RECORD_LIST[] AflList = null;
			byte[] CurrRecord = null;
			byte[] Records = null;
			int StoredHdrLen;
			try
			{
				// The AIP from this call is passed straight back to the caller, and AflList drives
				// the record reads below.
				result = EmvGetProcessingOptions(hCard, ref AflList, ref AIP);
				if (result != 0)
					return result;

				uint RecordBodyLen = 0;
				uint SDALen = 0;
				// Byte loop bounds: ali becomes the entry count, and the do-while visits indexes 0
				// to count-1. The guard below skips the loop when there are no entries, since
				// count-1 would wrap to 255 as a byte.
				byte ali = (byte)((AflList == null ? 0 : AflList.Length) - 1);
				byte i = 0;
				if (i < (AflList == null ? 0 : AflList.Length))
				{
					ali++;
					do
					{
						// AuthCounter counts how many of the first records in this AFL entry are
						// also copied into SDA.
						uint AuthCounter = AflList[i].AuthRecordCount;
						byte lastrec = AflList[i].LastRecord;
						byte j = AflList[i].FirstRecord;
						if (j <= lastrec)
						{
							// lastrec is raised by one so that the do-while reads FirstRecord
							// through LastRecord inclusive. For example, records 1 to 3 stop once
							// j reaches 4.
							lastrec++;
							do
							{
								SBUtils.__Global.SetLength(ref CurrRecord, 0);
								// Each record is read from the entry's SFI with template tag 70,
								// and a read failure aborts the whole collection.
								result = EmvDirectoryRecord(hCard, AflList[i].SFI, j, 0x70, false, ref CurrRecord);
								if (result != 0)
									return result;
								uint CurrRecLen = (uint)(CurrRecord == null ? 0 : CurrRecord.Length);
								// Records grows by the size of each record, so it ends up holding
								// all record bodies back to back in AFL order.
								SBUtils.__Global.SetLength(ref Records, (int)(RecordBodyLen + CurrRecLen));
								SBBufferUtils.__Global.SBMove(CurrRecord, 0, Records, (int)RecordBodyLen, (int)CurrRecLen);
								RecordBodyLen += CurrRecLen;
								if (AuthCounter != 0)
								{
									// For AFL entries from index 11 on, the record is read a
									// second time with the last flag set, and that copy goes into
									// SDA instead of the first read.
									if (i >= 11)
									{
										SBUtils.__Global.SetLength(ref CurrRecord, 0);
										result = EmvDirectoryRecord(hCard, AflList[i].SFI, j, 0x70, true, ref CurrRecord);
										if (result != 0)
											return result;
										CurrRecLen = (uint)(CurrRecord == null ? 0 : CurrRecord.Length);
									}

									SBUtils.__Global.SetLength(ref SDA, (int)(SDALen + CurrRecLen));
									SBBufferUtils.__Global.SBMove(CurrRecord, 0, SDA, (int)SDALen, (int)CurrRecLen);
									SDALen += CurrRecLen;
									AuthCounter--;
								}

								j++;
							}
							while (j != lastrec);
						}

						i++;
					}
					while (i != ali);
				}

				// Picks the number of extra BER length bytes for the tag 70 template. Bodies up to
				// 127 bytes use the one-byte short form. For a 300-byte body, 300 > 0xFF gives 2,
				// so the header becomes 70 82 01 2C.
				if (RecordBodyLen > 0xFFFFFF)
					StoredHdrLen = 4;
				else if (RecordBodyLen > 0xFFFF)
					StoredHdrLen = 3;
				else if (RecordBodyLen > 0xFF)
					StoredHdrLen = 2;
				else if (RecordBodyLen > 0x7F)
					StoredHdrLen = 1;
				else
					StoredHdrLen = 0;
				// Total size is the tag byte, the first length byte, any extra length bytes and
				// the body.
				SBUtils.__Global.SetLength(ref RecordsList, StoredHdrLen + 2 + (int)RecordBodyLen);
				RecordsList[0] = 0x70;
				if (StoredHdrLen > 0)
				{
					RecordsList[1] = (byte)(0x80 + StoredHdrLen);
					uint tmp = RecordBodyLen;
					// ali ends at 1, so the loop writes the length big-endian from index
					// StoredHdrLen+1 down to 2. For 300 it writes 0x2C at index 3 and 0x01 at
					// index 2.
					ali = 2;
					i = (byte)(StoredHdrLen + 1);
					if (i >= ali)
					{
						ali--;
						do
						{
							RecordsList[i] = (byte)(tmp & 0xFF);
							tmp >>= 8;
							i--;
						}
						while (i != ali);
					}
				}
				else
					RecordsList[1] = (byte)RecordBodyLen;
				// The body starts right after the header, at offset StoredHdrLen + 2.
				SBBufferUtils.__Global.SBMove(Records, 0, RecordsList, StoredHdrLen + 2, (int)RecordBodyLen);
			}
			finally
			{
				SBUtils.__Global.ReleaseArrays(ref CurrRecord, ref Records);
				// On failure RecordsList is emptied, so a caller never receives a partial
				// template. SDA and AIP keep whatever was collected.
				if (result != 0)
					SBUtils.__Global.SetLength(ref RecordsList, 0);
			}

			return result;
		}

		//  Receives ICC public key (modulus and exponent), and record 70 with the
		//  card data
		public static int EmvGetICCPubKey(IntPtr hCard, byte[] AID, ref byte[] Modulus, ref byte[] Exponent, ref byte[] CardData)
		{
			TMessageDigest160 TempDigest = default(TMessageDigest160);
			int TempPos = 0;
			byte[] Exp = null;
			byte[] ExpRem = null;
			byte[] PubKey = null;
			byte[] PubKeyPlain = null;
			byte[] PubKeyRem = null;
			byte[] KeyCertificate = null;
			byte[] TempBuf = null;
			byte[] TempBuf2 = null;
			byte[] SDA = null;
			byte[] AIP = null;
			byte[] PubKeyExp = null;
			byte[] TagList = null;
			int KeyLen;

			int result;
			try
			{
				// CardData receives the full tag 70 template, and SDA and AIP feed the hash check
				// of the second certificate.
				result = EmvReadPaymentAppRecords(hCard, ref CardData, ref SDA, ref AIP);
				if (result != 0)
					return result;
				// The tag 5A value in TempBuf is later compared with the PAN fields inside both
				// recovered certificates.
				result = (int)EmvFindMasterCardTag(0x5A, false, CardData, 0, ref TempBuf, ref TempPos);
				if (result != 0)
					return result;
				result = (int)EmvFindMasterCardTag(0x5F34, false, CardData, 0, ref TempBuf2, ref TempPos);
				if (result != 0)
					return result;
				// The first byte of the tag 8F value is the index into the CA key tables, so an
				// empty value is rejected before indexing.
				result = (int)EmvFindMasterCardTag(0x8F, false, CardData, 0, ref KeyCertificate, ref TempPos);
				if (result != 0)
					return result;
				if ((KeyCertificate == null ? 0 : KeyCertificate.Length) == 0)
				{
					result = unchecked((int)0x8010000D);
					return result;
				}

				// Exp receives the CA key bytes chosen by the AID prefix and that index, and it
				// serves as the modulus of the first exponentiation.
				result = EmvReadCA(AID, KeyCertificate[0], ref Exp, ref TempDigest);
				if (result != 0)
					return result;
				result = (int)EmvFindMasterCardTag(0x90, false, CardData, 0, ref PubKey, ref TempPos);
				if (result != 0)
					return result;
				result = (int)EmvFindMasterCardTag(0x9F32, false, CardData, 0, ref PubKeyExp, ref TempPos);
				if (result != 0)
					return result;
				// The status of this tag 92 lookup is not tested, so processing continues with
				// whatever ExpRem holds.
				result = (int)EmvFindMasterCardTag(0x92, false, CardData, 0, ref ExpRem, ref TempPos);
				KeyLen = PubKey == null ? 0 : PubKey.Length;
				SBUtils.__Global.SetLength(ref PubKeyRem, KeyLen);
				var antiTimingParams = (TElRSAAntiTimingParams)null;
				// PerformExponentiation takes the modulus, then the exponent, then the base. This
				// raises the tag 90 data to the tag 9F32 exponent modulo the CA key and writes
				// KeyLen bytes into PubKeyRem.
				if (!SBRSA.__Global.PerformExponentiation(Exp, 0, Exp == null ? 0 : Exp.Length, PubKeyExp, 0, PubKeyExp == null ? 0 : PubKeyExp.Length, PubKey, 0, PubKey == null ? 0 : PubKey.Length, PubKeyRem, 0, ref KeyLen, antiTimingParams))
				{
					result = unchecked((int)0x80100004);
					return result;
				}

				// On success PubKeyRem is replaced by the key bytes taken from the recovered
				// block, and it becomes the modulus of the next stage.
				if (!EmvGetCertificateAndRemainder(ref PubKeyRem, ExpRem, PubKeyExp, TempBuf))
				{
					result = unchecked((int)0x80100011);
					return result;
				}

				SBUtils.__Global.SetLength(ref PubKey, 0);
				// The second stage repeats the pattern with tags 9F46 (certificate), 9F47
				// (exponent) and 9F48 (remainder). Buffers are emptied first so each lookup starts
				// from an empty array.
				result = (int)EmvFindMasterCardTag(0x9F46, false, CardData, 0, ref PubKey, ref TempPos);
				if (result != 0)
					return result;
				SBUtils.__Global.SetLength(ref PubKeyExp, 0);
				result = (int)EmvFindMasterCardTag(0x9F47, false, CardData, 0, ref PubKeyExp, ref TempPos);
				if (result != 0)
					return result;
				SBUtils.__Global.SetLength(ref ExpRem, 0);
				result = (int)EmvFindMasterCardTag(0x9F48, false, CardData, 0, ref ExpRem, ref TempPos);
				KeyLen = PubKey == null ? 0 : PubKey.Length;
				SBUtils.__Global.SetLength(ref PubKeyPlain, KeyLen);
				// Here PubKeyRem, the key recovered in the first stage, is the modulus, and the
				// output length starts as the certificate length.
				if (!SBRSA.__Global.PerformExponentiation(PubKeyRem, 0, PubKeyRem == null ? 0 : PubKeyRem.Length, PubKeyExp, 0, PubKeyExp == null ? 0 : PubKeyExp.Length, PubKey, 0, KeyLen, PubKeyPlain, 0, ref KeyLen, antiTimingParams))
				{
					result = unchecked((int)0x80100004);
					return result;
				}

				// If tag 9F4A is present and is anything other than the single byte 0x82, the
				// method returns 0 without setting Modulus or Exponent. If the tag is absent,
				// processing continues.
				result = (int)EmvFindMasterCardTag(0x9F4A, false, CardData, 0, ref TagList, ref TempPos);
				if (result == 0)
					if ((TagList == null ? 0 : TagList.Length) != 1 || TagList[0] != 0x82)
						return result;
				if (!EmvGetKeyRemainderAndExponent(ref PubKeyPlain, ExpRem, PubKeyExp, TempBuf, SDA, AIP))
				{
					result = unchecked((int)0x80100011);
					return result;
				}

				// The outputs are copies, so releasing PubKeyPlain and PubKeyExp in the finally
				// block does not affect them.
				Modulus = SBBufferUtils.__Global.CloneArray(PubKeyPlain);
				Exponent = SBBufferUtils.__Global.CloneArray(PubKeyExp);
			}
			finally
			{
				// Every exit releases the intermediate buffers. CardData, Modulus and Exponent are
				// left to the caller.
				SBUtils.__Global.ReleaseArrays(ref AID, ref SDA, ref TagList, ref TempBuf, ref TempBuf2, ref PubKeyExp, ref KeyCertificate, ref PubKey, ref ExpRem);
				SBUtils.__Global.ReleaseArrays(ref Exp, ref PubKeyRem, ref PubKeyPlain);
			}

			return result;
		}

		//  Receives whole number of remaining pin try attempts.
		[SecuritySafeCritical]
		public static int EmvReadPinTryCounter(IntPtr hCard, ref byte PinTryCounter)
		{
			byte[] AnALowQualityResultFronCard = null;
			byte[] PinTryCounterTemp = null;
			int PinTryCounterPos = 0;
			string ReadPinTryCounterCommand = "\0¤\u0005\0\b\u0080\n\0\0\0\0\0";
			// The counter is cleared first, so any failure or missing tag leaves it at 0.
			PinTryCounter = 0;
			int result = (int)SBSCWin.__Global.SCTransmit(hCard, ReadPinTryCounterCommand, ref AnALowQualityResultFronCard);
			if (result == 0)
			{
				// Only the first byte of the tag 9F17 value is taken as the count.
				result = (int)EmvFindMasterCardTag(0x9F17, false, AnALowQualityResultFronCard, 0, ref PinTryCounterTemp, ref PinTryCounterPos);
				if (result == 0 && PinTryCounterTemp != null && PinTryCounterTemp.Length > 0)
					PinTryCounter = PinTryCounterTemp[0];
			}
			SBUtils.__Global.SetLength(ref AnALowQualityResultFronCard, 0);
			return result;
		}

		// Receives card ID (PAN and PAN sequence number) from the card data
		public static int EmvGetCardID(byte[] CardData, ref byte[] OutBuf)
		{
			byte[] Tmp = null;
			byte[] Tmp2 = null;
			int Idummy = 0;
			int result;
			try
			{
				// The PAN (tag 5A) comes first and the sequence number (tag 5F34) second. For
				// example, an 8-byte PAN and a 1-byte sequence number give a 9-byte OutBuf. If
				// either lookup fails, OutBuf is left untouched.
				result = (int)EmvFindMasterCardTag(0x5A, false, CardData, 0, ref Tmp, ref Idummy);
				if (result != 0)
					return result;
				result = (int)EmvFindMasterCardTag(0x5F34, false, CardData, 0, ref Tmp2, ref Idummy);
				if (result != 0)
					return result;
				OutBuf = SBBufferUtils.__Global.SBConcatArrays(Tmp, Tmp2);
			}
			finally
			{
				SBUtils.__Global.ReleaseArrays(ref Tmp, ref Tmp2);
			}

			return result;
		}

		//  Receives signature as digital Signature using current selected card
		//  and CardData
		public static int EmvSignDigest160(IntPtr hCard, byte[] CardData, TMessageDigest160 Digest, ref byte[] Signature)
		{
			// The digest is turned into a plain byte array, signed through SignDigest and then
			// released. The three wrappers below differ only in the digest size they convert.
			byte[] InDigest = SBBufferUtils.__Global.DigestToBinary160(Digest);
			int result = SignDigest(hCard, CardData, InDigest, ref Signature);
			SBUtils.__Global.ReleaseArray(ref InDigest);
			return result;
		}

		//  Receives signature as digital Signature using current selected card
		//  and CardData
		public static int EmvSignDigest224(IntPtr hCard, byte[] CardData, TMessageDigest224 Digest, ref byte[] Signature)
		{
			byte[] InDigest = SBBufferUtils.__Global.DigestToByteArray224(Digest);
			int result = SignDigest(hCard, CardData, InDigest, ref Signature);
			SBUtils.__Global.ReleaseArray(ref InDigest);
			return result;
		}

		//  Receives signature as digital Signature using current selected card
		//  and CardData
		public static int EmvSignDigest256(IntPtr hCard, byte[] CardData, TMessageDigest256 Digest, ref byte[] Signature)
		{
			byte[] InDigest = SBBufferUtils.__Global.DigestToByteArray256(Digest);
			int result = SignDigest(hCard, CardData, InDigest, ref Signature);
			SBUtils.__Global.ReleaseArray(ref InDigest);
			return result;
		}

		//  Receives signature as digital Signature using current selected card
		//  and CardData
		public static int EmvSignDigest320(IntPtr hCard, byte[] CardData, TMessageDigest320 Digest, ref byte[] Signature)
		{
			byte[] InDigest = SBBufferUtils.__Global.DigestToByteArray320(Digest);
			int result = SignDigest(hCard, CardData, InDigest, ref Signature);
			SBUtils.__Global.ReleaseArray(ref InDigest);
			return result;
		}

		//  Decrypts signature and compares the result with digest. Returns TRUE is
		//  the values are identical
		public static bool EmvVerifySignature(byte[] Digest, byte[] Signature, byte[] Modulus, byte[] Exponent)
		{
			byte[] InDigest = default;
			byte[] Plain = null;
			byte[] nIssuerNumber = null;
			byte[] Exp = null;
			byte[] ChallengeDigest = null;
			byte[] RandomNumber = null;
			byte[] Salt = null;
			byte[] TempBuf = null;
			byte[] TempBuf2 = null;
			int TempPos = 0;
			TMessageDigest160 InDigest160 = default(TMessageDigest160);

			try
			{
				bool result = false;
				// A non-zero lookup status means tag 9F4B is missing, and verification fails with
				// false.
				int plainlen = (int)EmvFindMasterCardTag(0x9F4B, false, Signature, 0, ref Plain, ref TempPos);
				if (plainlen != 0)
					return result;
				int length = Plain == null ? 0 : Plain.Length;
				SBUtils.__Global.SetLength(ref nIssuerNumber, length);
				var antiTimingParams = (TElRSAAntiTimingParams)null;
				// Recovers the signature block with the card key. The output buffer is sized to
				// the signature, and length is updated to the recovered size.
				if (!SBRSA.__Global.PerformExponentiation(Modulus, 0, Modulus == null ? 0 : Modulus.Length, Exponent, 0, Exponent == null ? 0 : Exponent.Length, Plain, 0, length, nIssuerNumber, 0, ref length, antiTimingParams))
					return result;
				// 22 bytes is the minimum that holds the header byte, two format bytes, the
				// 20-byte hash and the trailer.
				if (length < 22 || length > (nIssuerNumber == null ? 0 : nIssuerNumber.Length))
					return result;
				// The recovered block must start with 6A, carry 05 and 01 in bytes 1 and 2, and
				// end with BC. Any mismatch returns false.
				if (nIssuerNumber[0] != 0x6A)
					return result;
				if (nIssuerNumber[length - 1] != 0xBC)
					return result;
				if (nIssuerNumber[1] != 5)
					return result;
				if (nIssuerNumber[2] != 1)
					return result;
				SBUtils.__Global.SetLength(ref TempBuf2, 20);
				// The embedded hash sits just before the trailer. For a 128-byte block it is bytes
				// 107 to 126.
				SBBufferUtils.__Global.SBMove(nIssuerNumber, length - 20 - 1, TempBuf2, 0, 20);
				SBBufferUtils.__Global.BinaryToDigest(TempBuf2, ref InDigest160);
				// The digest is cloned, so the resizing and padding below never change the
				// caller's array.
				InDigest = SBBufferUtils.__Global.CloneArray(Digest);
				int InputDigestLen = InDigest == null ? 0 : InDigest.Length;
				plainlen = (int)EmvFindMasterCardTag(0x9F37, false, Signature, 0, ref TempBuf, ref TempPos);
				if (plainlen != 0)
					return result;
				if ((TempBuf == null ? 0 : TempBuf.Length) == 0)
					return result;
				// The last byte of the tag 9F37 value sets the padded digest length. For example,
				// a 20-byte digest with that byte equal to 32 gets 12 bytes of 0xBB appended.
				int CertLength = TempBuf[(TempBuf == null ? 0 : TempBuf.Length) - 1];
				SBUtils.__Global.SetLength(ref InDigest, CertLength);
				SBBufferUtils.__Global.FillByteArray(InDigest, InputDigestLen, CertLength - InputDigestLen, 0xBB);
				SBUtils.__Global.ReleaseArray(ref Salt);
				// The first hash covers the recovered bytes between the header and the hash, then
				// the tag 9F37 value without its last byte. It must equal the hash taken from the
				// block.
				byte[] HashHead = SBBufferUtils.__Global.CloneArray(nIssuerNumber, 1, length - 22);
				byte[] HashTail = SBBufferUtils.__Global.CloneArray(TempBuf, 0, (TempBuf == null ? 0 : TempBuf.Length) - 1);
				Salt = SBBufferUtils.__Global.SBConcatArrays(HashHead, HashTail);
				SBUtils.__Global.ReleaseArrays(ref HashHead, ref HashTail);
				TMessageDigest160 calcdigest160 = SBSHA.__Global.HashSHA1(Salt);
				if (!SBBufferUtils.__Global.CompareMD160(calcdigest160, InDigest160))
					return result;
				// The second embedded hash starts at byte 4 of the block plus 14. For example,
				// byte 4 equal to 8 puts it at offset 22, and it must end within length.
				int StartOfHash = nIssuerNumber[4] + 5 + 1 + 8;
				if (StartOfHash + 20 > length)
					return result;
				SBBufferUtils.__Global.SBMove(nIssuerNumber, StartOfHash, TempBuf2, 0, 20);
				SBBufferUtils.__Global.BinaryToDigest(TempBuf2, ref InDigest160);
				// These lookups pass true as the second argument. The status of the tag 9F10
				// lookup is not tested before its value is used.
				plainlen = (int)EmvFindMasterCardTag(0x9F27, true, Signature, 0, ref Exp, ref TempPos);
				if (plainlen != 0)
					return result;
				plainlen = (int)EmvFindMasterCardTag(0x9F36, true, Signature, 0, ref ChallengeDigest, ref TempPos);
				if (plainlen != 0)
					return result;
				plainlen = (int)EmvFindMasterCardTag(0x9F10, true, Signature, 0, ref RandomNumber, ref TempPos);
				SBUtils.__Global.ReleaseArray(ref Salt);
				// The second hash covers the padded digest, then the 9F27, 9F36 and 9F10 values in
				// that order, and it must match the hash at StartOfHash for the result to be true.
				Salt = SBBufferUtils.__Global.SBConcatArrays(InDigest, Exp, ChallengeDigest, RandomNumber);
				calcdigest160 = SBSHA.__Global.HashSHA1(Salt);
				if (!SBBufferUtils.__Global.CompareMD160(calcdigest160, InDigest160))
					return result;
				result = true;
				return result;
			}
			finally
			{
				SBUtils.__Global.ReleaseArrays(ref Plain, ref TempBuf2, ref Exp, ref ChallengeDigest, ref RandomNumber, ref nIssuerNumber, ref Salt, ref InDigest);
			}
		}

		//  Analog of EMVVerifySignature for a 160-bit digest
		public static bool EmvVerifyDigest160(TMessageDigest160 Digest, byte[] Signature, byte[] Modulus, byte[] Exponent)
		{
			// Same conversion pattern as the signing wrappers, with the result taken from
			// VerifySignature.
			byte[] InDigest = SBBufferUtils.__Global.DigestToBinary160(Digest);
			bool result = VerifySignature(InDigest, Signature, Modulus, Exponent);
			SBUtils.__Global.ReleaseArray(ref InDigest);
			return result;
		}

		//  Analog of EMVVerifySignature for a 224-bit digest
		public static bool EmvVerifyDigest224(TMessageDigest224 Digest, byte[] Signature, byte[] Modulus, byte[] Exponent)
		{
			byte[] InDigest = SBBufferUtils.__Global.DigestToByteArray224(Digest);
			bool result = VerifySignature(InDigest, Signature, Modulus, Exponent);
			SBUtils.__Global.ReleaseArray(ref InDigest);
			return result;
		}

		//  Analog of EMVVerifySignature for a 256-bit digest
		public static bool EmvVerifyDigest256(TMessageDigest256 Digest, byte[] Signature, byte[] Modulus, byte[] Exponent)
		{
			byte[] InDigest = SBBufferUtils.__Global.DigestToByteArray256(Digest);
			bool result = VerifySignature(InDigest, Signature, Modulus, Exponent);
			SBUtils.__Global.ReleaseArray(ref InDigest);
			return result;
		}

		//  Analog of EMVVerifySignature for a 320-bit digest
		public static bool EmvVerifyDigest320(TMessageDigest320 Digest, byte[] Signature, byte[] Modulus, byte[] Exponent)
		{
			byte[] InDigest = SBBufferUtils.__Global.DigestToByteArray320(Digest);
			bool result = VerifySignature(InDigest, Signature, Modulus, Exponent);
			SBUtils.__Global.ReleaseArray(ref InDigest);
			return result;
		}

		//  This routine receives selected AFD and selects its application with
		//  the Select APDU.
		[SecuritySafeCritical]
		public static int EmvSelectAFD(IntPtr hCard, byte[] AFD)
		{
			byte[] CardAns = null;
			// The command is fixed bytes followed by a one-byte length, the AFD bytes and a
			// trailing zero byte. Each byte is carried as one char of the string.
			string SelectCommand = "\0¤" + new string((char)0x04, 1) + "\0" + new string((char)(short)(AFD == null ? 0 : AFD.Length), 1) + SBUtils.__Global.StringOfBytes(AFD) + "\0";
			int result = (int)SBSCWin.__Global.SCTransmit(hCard, SelectCommand, ref CardAns);

			// Only the transmit status matters, so the card's answer is cleared straight away.
			SBUtils.__Global.SetLength(ref CardAns, 0);
			return result;
		}

		//  EmvGetProcessingOptions issues the Get Processing Options command,
		//  parses its answer, fills the AflList and AIP arrays.
		[SecuritySafeCritical]
		public static int EmvGetProcessingOptions(IntPtr hCard, ref AFL_RECORD_LIST[] AflList, ref byte[] AIP)
		{
			int result;
			byte[] CardAns = null;
			byte[] AF = null;
			int i = 0;
			try
			{
				string GetProcessingOptionsCommand = "";
				result = (int)SBSCWin.__Global.SCTransmit(hCard, GetProcessingOptionsCommand, ref CardAns);
				if (result != 0)
					return result;
				// AIP comes from tag 82 and the raw file locator from tag 94 of the same answer.
				result = (int)EmvFindMasterCardTag(0x82, false, CardAns, 0, ref AIP, ref i);
				if (result != 0)
					return result;
				result = (int)EmvFindMasterCardTag(0x94, false, CardAns, 0, ref AF, ref i);
				if (result != 0)
					return result;
				// Each AFL entry is four bytes, and integer division drops any trailing partial
				// group.
				byte ali = (byte)((AF == null ? 0 : AF.Length) / 4);
				object tempRef_AflList = AflList;
				// The array is passed through an object variable because this SetLength overload
				// takes an object by reference.
				SBUtils.__Global.SetLength(ref tempRef_AflList, ali);
				AflList = (AFL_RECORD_LIST[])tempRef_AflList;
				ali = (byte)((AflList == null ? 0 : AflList.Length) - 1);
				byte j = 0;
				if (j < (AflList == null ? 0 : AflList.Length))
				{
					ali++;
					do
					{
						// The top five bits of the first byte are the SFI. For example, entry 08
						// 01 03 01 gives SFI 1, records 1 to 3, and 1 record used for
						// authentication.
						AflList[j].SFI = (byte)(AF[j * 4] >> 3);
						AflList[j].FirstRecord = AF[j * 4 + 1];
						AflList[j].LastRecord = AF[j * 4 + 2];
						AflList[j].AuthRecordCount = AF[j * 4 + 3];
						j++;
					}
					while (j != ali);
				}
			}
			finally
			{
				SBUtils.__Global.SetLength(ref CardAns, 0);
			}

			return result;
		}

		// When the card reports status 6985 (conditions of use not satisfied),
		// the Get Processing Options command is issued again; any other status is
		// returned unchanged.
		[SecuritySafeCritical]
		public static int EmvResetCard(IntPtr hCard, uint status)
		{
			AFL_RECORD_LIST[] AFL = null;
			byte[] AIP = null;
			int result = (int)status;
			if (status == 0x6985)
			{
				// On success the AFL and AIP from the repeated command are thrown away, so only
				// the status reaches the caller.
				result = EmvGetProcessingOptions(hCard, ref AFL, ref AIP);
				if (result == 0)
				{
					object tempRef_AFL = AFL;
					SBUtils.__Global.SetLength(ref tempRef_AFL, 0);
					AFL = (AFL_RECORD_LIST[])tempRef_AFL;
					SBUtils.__Global.ReleaseArray(ref AIP);
				}
			}
			return result;
		}

		/// <summary>
		/// Reads one directory record and returns the value of tag 4F in it as the application ID.
		/// </summary>
		internal static int EmvFindAcceptedApplicationID(IntPtr hCard, byte SFI, byte RecordNumber, ref byte[] AID) => EmvDirectoryRecord(hCard, SFI, RecordNumber, 0x4F, false, ref AID);

		/// <summary>
		/// Sends a fixed select command and returns the tag 88 value of the answer in AFD, with the
		/// lookup status as the result.
		/// </summary>
		[SecuritySafeCritical]
		internal static int EmvFindPSE(IntPtr hCard, ref byte[] AFD)
		{
			byte[] ans = null;
			int flen = 0;
			string FindPSECommand = "\0¤\u0004\0\u000e1PAY.SYS.DDF01\0";
			int result = (int)SBSCWin.__Global.SCTransmit(hCard, FindPSECommand, ref ans);
			if (result != 0)
				return result;
			result = (int)EmvFindMasterCardTag(0x88, false, ans, 0, ref AFD, ref flen);
			SBUtils.__Global.SetLength(ref ans, 0);
			return result;
		}

		/// <summary>
		/// Looks up a CA key and its SHA-1 hash by RID and key index. The key is stored as a hex
		/// string and returned in CAKey as binary.
		/// </summary>
		internal static int EmvReadCA(byte[] AID, byte KeyIndex, ref byte[] CAKey, ref TMessageDigest160 CAKeyHash)
		{
			string k = null;
			int result;
			try
			{
				result = 0;
				// Only the first five bytes of the AID, the registered application provider
				// identifier, are compared with the RID constants.
				SBUtils.__Global.SetLength(ref AID, 5);
				if (SBBufferUtils.__Global.CompareMem(AID, (byte[])VisaRID))
				{
					// An index past the end of the table is rejected before the string is read.
					if (KeyIndex >= VISA_CA_KEYS.Length)
					{
						result = unchecked((int)0x8010000D);
						return result;
					}

					k = VISA_CA_KEYS[KeyIndex];
					if (!SBBufferUtils.__Global.StrToDigest160(VISA_CA_SHA1[KeyIndex], ref CAKeyHash))
						result = unchecked((int)0x8010000D);
				}
				else if (SBBufferUtils.__Global.CompareMem(AID, (byte[])MasterCardRID))
				{
					if (KeyIndex >= MASTERCARD_CA_KEYS.Length)
					{
						result = unchecked((int)0x8010000D);
						return result;
					}

					k = MASTERCARD_CA_KEYS[KeyIndex];
					if (!SBBufferUtils.__Global.StrToDigest160(MASTERCARD_CA_SHA1[KeyIndex], ref CAKeyHash))
						result = unchecked((int)0x8010000D);
				}
				else
					result = unchecked((int)0x8010000D);
				// Each key byte takes two hex characters, so a 128-character string gives 64
				// bytes.
				int j = (k == null ? 0 : k.Length) >> 1;
				SBUtils.__Global.SetLength(ref CAKey, j);
				if (!SBBufferUtils.__Global.StringToBinary(k, ref CAKey, ref j))
				{
					result = unchecked((int)0x80100011);
					return result;
				}
			}
			finally
			{
			}

			return result;
		}

		/// <summary>
		/// Checks a recovered certificate block and, on success, replaces Cert with the key bytes
		/// it carries.
		/// </summary>
		internal static bool EmvGetCertificateAndRemainder(ref byte[] Cert, byte[] Remainder, byte[] Exponent, byte[] PAN)
		{
			byte[] HashIn2 = default;
			TMessageDigest160 CertHash = default(TMessageDigest160);
			byte[] Buf = null;
			int length;
			int CertLen;
			bool result;
			try
			{
				length = Cert == null ? 0 : Cert.Length;
				result = false;
				// Needs at least 22 bytes for the fixed layout, and at least four PAN bytes for
				// the comparisons below.
				if (length < 22 || (PAN == null ? 0 : PAN.Length) < 4)
					return result;
				// Byte 13 holds the length of the key that is returned in Cert.
				CertLen = Cert[13];
				if (Cert[0] != 0x6A)
					return result;
				if (Cert[length - 1] != 0xBC)
					return result;
				if (Cert[1] != 2)
					return result;
				if (Cert[11] != 1)
					return result;
				if (Cert[12] != 1)
					return result;
				// Bytes 2 to 5 must match the first four PAN bytes, and a value of 0xFF matches
				// any byte.
				if (Cert[2] != 0xFF && Cert[2] != PAN[0])
					return result;
				if (Cert[3] != 0xFF && Cert[3] != PAN[1])
					return result;
				if (Cert[4] != 0xFF && Cert[4] != PAN[2])
					return result;
				if (Cert[5] != 0xFF && Cert[5] != PAN[3])
					return result;
				SBUtils.__Global.SetLength(ref Buf, 20);
				SBBufferUtils.__Global.SBMove(Cert, length - 20 - 1, Buf, 0, 20);
				SBBufferUtils.__Global.BinaryToDigest(Buf, ref CertHash);
				// The hash input is the block between the header and the hash, then the remainder,
				// then the exponent.
				byte[] PartOnCert = SBBufferUtils.__Global.CloneArray(Cert, 1, length - 22);
				HashIn2 = SBBufferUtils.__Global.SBConcatArrays(PartOnCert, Remainder, Exponent);
				SBUtils.__Global.ReleaseArray(ref PartOnCert);
				TMessageDigest160 calcdigest160 = SBSHA.__Global.HashSHA1(HashIn2);
				if (!SBBufferUtils.__Global.CompareMD160(calcdigest160, CertHash))
					return result;
				if (CertLen > length || 14 + CertLen > (HashIn2 == null ? 0 : HashIn2.Length))
					return result;
				// Byte 15 of Cert is byte 14 of HashIn2, so the key is the recovered key bytes
				// followed by the remainder, cut to CertLen. For example, length 128 and CertLen
				// 112 need HashIn2 to hold at least 126 bytes.
				SBBufferUtils.__Global.SBMove(HashIn2, 14, Cert, 0, CertLen);
				SBUtils.__Global.SetLength(ref Cert, CertLen);
				result = true;
				return result;
			}
			finally
			{
				SBUtils.__Global.ReleaseArrays(ref Buf, ref HashIn2);
			}
		}

		/// <summary>
		/// Same check as EmvGetCertificateAndRemainder with a different layout: format byte 4, ten
		/// PAN bytes, key length in byte 19, and SDA and AIP added to the hash input.
		/// </summary>
		internal static bool EmvGetKeyRemainderAndExponent(ref byte[] Cert, byte[] Remainder, byte[] Exponent, byte[] PAN, byte[] SDA, byte[] AIP)
		{
			byte[] ReconstructedArr = default;
			TMessageDigest160 CertHash = default(TMessageDigest160);
			byte[] Buf = null;
			int length;
			int CertLen;
			int j;
			bool result;

			try
			{
				length = Cert == null ? 0 : Cert.Length;
				j = 0;
				result = false;
				if (length < 22 || (PAN == null ? 0 : PAN.Length) < 10)
					return result;
				CertLen = Cert[19];
				if (Cert[0] != 0x6A)
					return result;
				if (Cert[length - 1] != 0xBC)
					return result;
				if (Cert[1] != 4)
					return result;
				if (Cert[17] != 1)
					return result;
				if (Cert[18] != 1)
					return result;
				int LastPanIndex = 11;
				// Bytes 2 to 11 must match PAN bytes 0 to 9, and 0xFF matches any byte.
				for (j = 2; j <= LastPanIndex; j++)
					if (Cert[j] != 0xFF && Cert[j] != PAN[j - 2])
						return result;
				SBUtils.__Global.SetLength(ref Buf, 20);
				SBBufferUtils.__Global.SBMove(Cert, length - 20 - 1, Buf, 0, 20);
				SBBufferUtils.__Global.BinaryToDigest(Buf, ref CertHash);
				byte[] PartOnCert = SBBufferUtils.__Global.CloneArray(Cert, 1, length - 22);
				ReconstructedArr = SBBufferUtils.__Global.SBConcatArrays(PartOnCert, Remainder, Exponent, SDA, AIP);
				SBUtils.__Global.ReleaseArray(ref PartOnCert);
				length = ReconstructedArr == null ? 0 : ReconstructedArr.Length;
				TMessageDigest160 calcdigest160 = SBSHA.__Global.HashSHA1(ReconstructedArr);
				if (!SBBufferUtils.__Global.CompareMD160(calcdigest160, CertHash))
					return result;
				if (CertLen > Cert.Length || 20 + CertLen > length)
					return result;
				// Offset 20 of ReconstructedArr is byte 21 of the block, where the key bytes
				// begin, and Cert is trimmed to CertLen.
				SBBufferUtils.__Global.SBMove(ReconstructedArr, 20, Cert, 0, CertLen);
				SBUtils.__Global.SetLength(ref Cert, CertLen);
				result = true;
				return result;
			}
			finally
			{
				SBUtils.__Global.ReleaseArrays(ref Buf, ref ReconstructedArr);
			}
		}

		/// <summary>
		/// Passes straight through to EmvGenerateSignature.
		/// </summary>
		internal static int SignDigest(IntPtr hCard, byte[] CardData, byte[] Digest, ref byte[] Signature)
		{
			return EmvGenerateSignature(hCard, CardData, Digest, ref Signature);
		}

		/// <summary>
		/// Passes straight through to EmvVerifySignature, which the public verify wrappers reach
		/// through this method.
		/// </summary>
		internal static bool VerifySignature(byte[] Digest, byte[] Signature, byte[] Modulus, byte[] Exponent)
		{
			return EmvVerifySignature(Digest, Signature, Modulus, Exponent);
		}

		/// <summary>
		/// Five-byte RID that EmvReadCA compares with the AID prefix.
		/// </summary>
		internal static readonly TByteArrayConst VisaRID = (TByteArrayConst)"\u00a0\0\0\0\u0003";

		internal static readonly TByteArrayConst MasterCardRID = (TByteArrayConst)"\u00a0\0\0\0\u0004";
		/// <summary>
		/// Hex-encoded CA keys, indexed by the first byte of tag 8F. Entry n pairs with entry n of
		/// MASTERCARD_CA_SHA1, so both arrays must keep the same order.
		/// </summary>
		public static readonly string[] MASTERCARD_CA_KEYS = new string[]{"9E15214212F6308ACA78B80BD986AC287516846C8D548A9ED0A42E7D997C902C3E122D1B9DC30995F4E25C75DD7EE0A0CE293B8CC02B977278EF256D761194924764942FE714FA02E4D57F282BA3B2B62C9E38EF6517823F2CA831BDDF6D363D", "D2010716C9FB5264D8C91A14F4F32F8981EE954F20087ED77CDC5868431728D3637C632CCF2718A4F5D92EA8AB166AB992D2DE24E9FBDC7CAB9729401E91C502D72B39F6866F5C098B1243B132AFEE65F5036E168323116338F8040834B98725", "CF4264E1702D34CA897D1F9B66C5D63691EACC612C8F147116BB22D0C463495BD5BA70FB153848895220B8ADEEC3E7BAB31EA22C1DC9972FA027D54265BEBF0AE3A23A8A09187F21C856607B98BDA6FC908116816C502B3E58A145254EEFEE2A3335110224028B67809DCB8058E24895", "C2490747FE17EB0584C88D47B1602704150ADC88C5B998BD59CE043EDEBF0FFEE3093AC7956AD3B6AD4554C6DE19A178D6DA295BE15D5220645E3C8131666FA4BE5B84FE131EA44B039307638B9E74A8C42564F892A64DF1CB15712B736E3374F1BBB6819371602D8970E97B900793C7C2A89A4A1649A59BE680574DD0B60145", "A6DA428387A502D7DDFB7A74D3F412BE762627197B25435B7A81716A700157DDD06F7CC99D6CA28C2470527E2C03616B9C59217357C2674F583B3BA5C7DCF2838692D023E3562420B4615C439CA97C44DC9A249CFCE7B3BFB22F68228C3AF13329AA4A613CF8DD853502373D62E49AB256D2BC17120E54AEDCED6D96A4287ACC5C04677D4A5A320DB8BEE2F775E5FEC5", "B8048ABC30C90D976336543E3FD7091C8FE4800DF820ED55E7E94813ED00555B573FECA3D84AF6131A651D66CFF4284FB13B635EDD0EE40176D8BF04B7FD1C7BACF9AC7327DFAA8AA72D10DB3B8E70B2DDD811CB4196525EA386ACC33C0D9D4575916469C4E4F53E8E1C912CC618CB22DDE7C3568E90022E6BBA770202E4522A2DD623D180E215BD1D1507FE3DC90CA310D27B3EFCCD8F83DE3052CAD1E48938C68D095AAC91B5F37E28BB49EC7ED597", "CB26FC830B43785B2BCE37C81ED334622F9622F4C89AAE641046B2353433883F307FB7C974162DA72F7A4EC75D9D657336865B8D3023D3D645667625C9A07A6B7A137CF0C64198AE38FC238006FB2603F41F4F3BB9DA1347270F2F5D8C606E420958C5F7D50A71DE30142F70DE468889B5E3A08695B938A50FC980393A9CBCE44AD2D64F630BB33AD3F5F5FD495D31F37818C1D94071342E07F1BEC2194F6035BA5DED3936500EB82DFDA6E8AFB655B1EF3D0D7EBF86B66DD9F29F6B1D324FE8B26CE38AB2013DD13F611E7A594D675C4432350EA244CC34F3873CBA06592987A1D7E852ADC22EF5A2EE28132031E48F74037E3B34AB747F"};

		// 160-bit SHA1 digests for those CAKeys
		public static readonly string[] MASTERCARD_CA_SHA1 = new string[]{"EC0A59D35D19F031E9E8CBEC56DB80E22B1DE130", "EA950DD4234FEB7C900C0BE817F64DE66EEEF7C4", "AF1CC1FD1C1BC9BCA07E78DA6CBA2163F169CBB7", "5ADDF21D09278661141179CBEFF272EA384B13BB", "381A035DA58B482EE2AF75F4C3F2CA469BA4AA6C", "EBFA0D5D06D8CE702DA3EAE890701D45E274C845", "F910A1504D5FFB793D94F3B500765E1ABCAD72D9"};
		/// <summary>
		/// Hex-encoded CA keys used when the AID matches VisaRID, indexed the same way and paired
		/// with VISA_CA_SHA1 by position.
		/// </summary>
		public static readonly string[] VISA_CA_KEYS = new string[]{"", "C696034213D7D8546984579D1D0F0EA519CFF8DEFFC429354CF3A871A6F7183F1228DA5C7470C055387100CB935A712C4E2864DF5D64BA93FE7E63E71F25B1E5F5298575EBE1C63AA617706917911DC2A75AC28B251C7EF40F2365912490B939BCA2124A30A28F54402C34AECA331AB67E1E79B285DD5771B5D9FF79EA630B75", "", "B3E5E667506C47CAAFB12A2633819350846697DD65A796E5CE77C57C626A66F70BB630911612AD2832909B8062291BECA46CD33B66A6F9C9D48CED8B4FC8561C8A1D8FB15862C9EB60178DEA2BE1F82236FFCFF4F3843C272179DCDD384D541053DA6A6A0D3CE48FDC2DC4E3E0EEE15F", "", "D0135CE8A4436C7F9D5CC66547E30EA402F98105B71722E24BC08DCC80AB7E71EC23B8CE6A1DC6AC2A8CF55543D74A8AE7B388F9B174B7F0D756C22CBB5974F9016A56B601CCA64C71F04B78E86C501B193A5556D5389ECE4DEA258AB97F52A3", "F934FC032BE59B609A9A649E04446F1B365D1D23A1E6574E490170527EDF32F398326159B39B63D07E95E6276D7FCBB786925182BC0667FBD8F6566B361CA41A38DDF227091B87FA4F47BAC780AC47E15A6A0FB65393EB3473E8D193A07EB579", "A89F25A56FA6DA258C8CA8B40427D927B4A1EB4D7EA326BBB12F97DED70AE5E4480FC9C5E8A972177110A1CC318D06D2F8F5C4844AC5FA79A4DC470BB11ED635699C17081B90F1B984F12E92C1C529276D8AF8EC7F28492097D8CD5BECEA16FE4088F6CFAB4A1B42328A1B996F9278B0B7E3311CA5EF856C2F888474B83612A82E4E00D0CD4069A6783140433D50725F", "D9FD6ED75D51D0E30664BD157023EAA1FFA871E4DA65672B863D255E81E137A51DE4F72BCC9E44ACE12127F87E263D3AF9DD9CF35CA4A7B01E907000BA85D24954C2FCA3074825DDD4C0C8F186CB020F683E02F2DEAD3969133F06F7845166ACEB57CA0FC2603445469811D293BFEFBAFAB57631B3DD91E796BF850A25012F1AE38F05AA5C4D6D03B1DC2E568612785938BBC9B3CD3A910C1DA55A5A9218ACE0F7A21287752682F15832A678D6E1ED0B", "9D912248DE0A4E39C1A7DDE3F6D2588992C1A4095AFBD1824D1BA74847F2BC4926D2EFD904B4B54954CD189A54C5D1179654F8F9B0D2AB5F0357EB642FEDA95D3912C6576945FAB897E7062CAA44A4AA06B8FE6E3DBA18AF6AE3738E30429EE9BE03427C9D64F695FA8CAB4BFE376853EA34AD1D76BFCAD15908C077FFE6DC5521ECEF5D278A96E26F57359FFAEDA19434B937F1AD999DC5C41EB11935B44C18100E857F431A4A5A6BB65114F174C2D7B59FDF237D6BB1DD0916E644D709DED56481477C75D95CDD68254615F7740EC07F330AC5D67BCD75BF23D28A140826C026DBDE971A37CD3EF9B8DF644AC385010501EFC6509D7A41", "9F2701C0909CCBD8C3ED3E071C69F776160022FF3299807ED7A035ED5752770E232D56CC3BE159BD8F0CA8B59435688922F406F55C75639457BBABEFE9A86B2269EF223E34B91AA6DF2CCAD03B4AD4B443D61575CA960845E6C69040101E231D9EF811AD99B0715065A0E661449C41B4B023B7716D1E4AFF1C90704E55AE1225"};

		// 160-bit SHA1 digests for those CAKeys
		public static readonly string[] VISA_CA_SHA1 = new string[]{"", "D34A6A776011C7E7CE3AEC5F03AD2F8CFC5503CC", "", "FE70AB3B4D5A1B9924228ADF8027C758483A8B7E", "", "86DF041E7995023552A79E2623E49180C0CD957A", "A0DF5DAA385AE3E0E21BFD34D9D8A30506B19B12", "B4BC56CC4E88324932CBC643D6898F6FE593B172", "20D213126955DE205ADC2FD2822BD22DE21CF9A8", "1FF80A40173F52D7D27E0F26A146A1C8CCB29046", "833B1947778036B6D759FCE3F618DDEB2749372C"};
	}
}
