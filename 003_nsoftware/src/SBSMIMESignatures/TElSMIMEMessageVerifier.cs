/*
 * Adds S/MIME checks on top of the inherited message verifier. Each verify method first runs the
 * base verification, then reads the inherited Attributes collection. It takes the message-digest
 * attribute and compares it with a fresh hash of the content under HashAlgorithm, and it stores
 * any signing-time attribute in FSigningTime through ProcessTime. Verify works on content carried
 * inside the signature and may unwrap it first, while VerifyDetached hashes the buffer the caller
 * supplies.
 */
using System;
using SBHashFunction;
using SBUtils;
using SBMessages;
using SBConstants;
using SBASN1Tree;
using SBCryptoProv;
using SBASN1;
using SBASN1Time;
using SBX509;
using SBPKCS7;
using SBBufferUtils;
using SBDateUtils;
using SBTypes;
using SBBaseClasses;
using static SBUtils.__Global;
using static SBBufferUtils.__Global;
using static SBDateUtils.__Global;
using static SBBaseClasses.__Global;
using static SBSMIMESignatures.__Global;

namespace SBSMIMESignatures
{
	/// <summary>
	///  This class is intended to verify digitally signed S/MIME messages.
	/// </summary>
	[PopulateAsyncMethods(true)]
	public class TElSMIMEMessageVerifier : TElMessageVerifier
	{
		/// <summary>
		/// Result codes returned by both verify methods; zero means success.
		/// </summary>
		private const int SB_ERROR_SUCCESS = 0;
		private const int SB_CMS_ERROR_UNSUPPORTED_FUNCTION = 8200;
		private const int SB_CMS_ERROR_VERIFICATION_FAILED = 8272;
		private const int SB_CMS_ERROR_MISSING_DATA = 8273;
		/// <summary>
		/// Standard ASN.1 tag numbers, used to recognise the encoded digest and time values.
		/// </summary>
		private const byte SB_ASN1_OCTETSTRING = 4;
		private const byte SB_ASN1_UTCTIME = 23;
		private const byte SB_ASN1_GENERALIZEDTIME = 24;

		/// <summary>
		/// Treats null as length zero, so the length checks below never dereference a null array.
		/// </summary>
		private static int ArrayLength(byte[] A)
		{
			return A != null ? A.Length : 0;
		}

		/// <summary>
		/// Expects the raw encoded value: one tag byte, one length byte, then the time text.
		/// Exactly two bytes are skipped. Empty input or any tag other than UTCTime or
		/// GeneralizedTime gives EmptyDateTime.
		/// </summary>
		internal DateTime ProcessTime(byte[] Time)
		{
			byte TagVal = 0;
			
			byte[] Value = null;
			DateTime vResult;
			if(ArrayLength(Time) == 0)
			{
				vResult = EmptyDateTime();

				return vResult;
			}
			TagVal = Time[0];
			SetLength(ref Value, ArrayLength(Time)-2);
			SBMove(Time, 2, Value, 0, ArrayLength(Value));
			if(TagVal == SB_ASN1_UTCTIME)
				vResult = UTCTimeToDateTime(StringOfBytes(Value), false);
			else
				if(TagVal == SB_ASN1_GENERALIZEDTIME)
					vResult = GeneralizedTimeToDateTime(StringOfBytes(Value));
				else
					vResult = EmptyDateTime();

			ReleaseArray(ref Value);

			return vResult;
		}
		
		public override int Verify(byte[] InBuffer, ref byte[] OutBuffer, ref int OutSize)
		{
			int result = 0;
			TElASN1ConstrainedTag ContentInfo = null;
			int i = 0;
			TElASN1ConstrainedTag Field = null;
			int TmpSize = 0;
			TElHashFunction hf = null;
			int j = 0;
			byte[] MessageDigestAttr = null;
			byte[] Digest = null;
			object Tmp = null;
			// The base check has to succeed first, because it leaves the signed content in
			// OutBuffer.
			result = base.Verify(InBuffer, ref OutBuffer, ref OutSize);
			if(result != SB_ERROR_SUCCESS)
				return result;
			// Content that starts with 0x30 (an ASN.1 SEQUENCE) is parsed. The bodies of its first
			// constructed element's fields are written back to back from offset 0. For example,
			// fields with 10 and 20 body bytes give OutSize 30. A field that fails to save adds
			// nothing.
			if(OutSize != 0 && OutBuffer[0] == 0x30)
			{
				ContentInfo = TElASN1ConstrainedTag.CreateInstance();
				try
				{
					if(ContentInfo.LoadFromBuffer(OutBuffer))
					{
						if(ContentInfo.Count > 0 && ContentInfo.GetField(0).IsConstrained)
						{
							Field = (TElASN1ConstrainedTag)(ContentInfo.GetField(0));
							i = 0;
							
							int upperBound2 = Field.Count-1;
							j = 0;
							if(j <= upperBound2)
							{
								int stop = upperBound2 + 1;
								do
								{
									// Room left in OutBuffer after the bytes already written.
									TmpSize = OutSize - i;
									// Without the header only content bytes are written, so the
									// tag and length bytes are not hashed.
									Field.GetField(j).WriteHeader = false;
									if(Field.GetField(j).SaveToBuffer(ref OutBuffer, i, ref TmpSize))
										i += TmpSize;
									j++;
								}
								while (!(j == stop));
							}
							OutSize = i;
						}
					}
				}
				finally
				{
					Tmp = ContentInfo;
					FreeAndNil(ref Tmp);
				}
			}
			// Starts empty so that a missing digest attribute shows up as length zero.
			MessageDigestAttr = EmptyArray();
			// Check saved attributes for presence of signing time and message digest
			if(Attributes.Count > 0)
			{
				
				int upperBound3 = Attributes.Count-1;
				j = 0;
				if(j <= upperBound3)
				{
					int stop = upperBound3 + 1;
					do
					{
						// Only the first value of the message-digest attribute is used.
						if(CompareContent(Attributes[j], OID_MESSAGE_DIGEST))
							MessageDigestAttr = CloneArray(Attributes.get_Values(j)[0]);
						else
							if(CompareContent(Attributes[j], OID_SIGNING_TIME) && Attributes.get_Values(j).Count > 0)
								FSigningTime = ProcessTime(Attributes.get_Values(j)[0]);
						j++;
					}
					while (!(j == stop));
				}
			}
			// With no signed attributes or no digest there is nothing to compare, so missing-data
			// is returned.
			if(Attributes.Count == 0 || ArrayLength(MessageDigestAttr) == 0)
			{
				result = SB_CMS_ERROR_MISSING_DATA;
				ReleaseArray(ref MessageDigestAttr);

				return result;
			}
			try
			{
				hf = new TElHashFunction(HashAlgorithm, null);
			}
			catch(Exception E)
			{
				// DefaultExceptionHandler decides whether to rethrow; otherwise the hash algorithm
				// counts as unsupported.
				if (DefaultExceptionHandler(E, InternalObjectID))
					throw;
				result = SB_CMS_ERROR_UNSUPPORTED_FUNCTION;
				ReleaseArray(ref MessageDigestAttr);

				return result;
			}
			try
			{
				// Hashes the content, which is unwrapped when the SEQUENCE branch ran.
				hf.Update(OutBuffer, 0, OutSize);
				Digest = hf.Finish();
			}
			finally
			{
				Tmp = hf;
				FreeAndNil(ref Tmp);
			}
			result = SB_CMS_ERROR_VERIFICATION_FAILED;
			// The attribute must be an OCTET STRING with a one-byte length equal to the digest
			// size. For a 32-byte digest the attribute is 34 bytes: 4, 32, then the digest.
			if(ArrayLength(MessageDigestAttr) == ArrayLength(Digest) + 2 && MessageDigestAttr[0] == SB_ASN1_OCTETSTRING && MessageDigestAttr[1] == ArrayLength(Digest) && CompareMem(MessageDigestAttr, 2, Digest, 0, ArrayLength(Digest)))
				result = SB_ERROR_SUCCESS;
			ReleaseArray(ref MessageDigestAttr);
			ReleaseArray(ref Digest);

			return result;
		}
		
		public override int VerifyDetached(byte[] Buffer, byte[] Signature)
		{
			int result = 0;
			byte[] MessageDigestAttr = null;
			int j = 0;
			byte[] Digest = null;
			TElHashFunction hf = null;
			byte[] SignedInfo = null;
			object Tmp = null;

			try
			{
				// This allocation is replaced by the hash result further down.
				SetLength(ref SignedInfo, ArrayLength(Signature));
				result = base.VerifyDetached(Buffer, Signature);
				if(result != SB_ERROR_SUCCESS)
				{
					return result;
				}
				// Check saved attributes for presence of signing time and message digest

				int upperBound4 = Attributes.Count-1;
				j = 0;
				if(j <= upperBound4)
				{
					int stop = upperBound4 + 1;
					do
					{
						if(CompareContent(Attributes[j], OID_MESSAGE_DIGEST))
							MessageDigestAttr = Attributes.get_Values(j)[0];
						else
							if(CompareContent(Attributes[j], OID_SIGNING_TIME) && Attributes.get_Values(j).Count > 0)
								FSigningTime = ProcessTime(Attributes.get_Values(j)[0]);
						j++;
					}
					while (!(j == stop));
				}
				// With no attributes, result keeps the base success code. Exceptions from the hash
				// constructor propagate, unlike in Verify.
				if(Attributes.Count > 0)
				{
					
					hf = new TElHashFunction(HashAlgorithm, null);
					try
					{
						hf.Update(Buffer, 0, ArrayLength(Buffer));
						SignedInfo = hf.Finish();
					}
					finally
					{
						Tmp = hf;
						FreeAndNil(ref Tmp);
					}
					// An empty hash result is reported as unsupported function.
					if(ArrayLength(SignedInfo) > 0)
					{
						result = SB_CMS_ERROR_VERIFICATION_FAILED;
						// A missing digest attribute has length zero, so the comparison fails and
						// verification-failed is returned.
						if(ArrayLength(MessageDigestAttr) == ArrayLength(SignedInfo) + 2 && MessageDigestAttr[0] == SB_ASN1_OCTETSTRING && MessageDigestAttr[1] == ArrayLength(SignedInfo) && CompareMem(MessageDigestAttr, 2, SignedInfo, 0, ArrayLength(SignedInfo)))
						{
							result = SB_ERROR_SUCCESS;
						}
					}
					else
					{
						result = SB_CMS_ERROR_UNSUPPORTED_FUNCTION;
					}
				}
			}
			finally
			{
				// Runs on every exit path, including the early return after a failed base check.
				ReleaseArray(ref MessageDigestAttr);
				ReleaseArray(ref SignedInfo);
				ReleaseArray(ref Digest);
			}

			return result;
		}
		
	    
	    // An alternative constructor
	    public TElSMIMEMessageVerifier(TSBComponentBase AOwner) : base(AOwner)
	    {
	    }

		public TElSMIMEMessageVerifier() : base()
		{
		}
	}
}
