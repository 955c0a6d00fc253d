/*
 * Reads and writes a PKCS#8 PrivateKeyInfo: a DER SEQUENCE holding a version INTEGER of 0, an
 * AlgorithmIdentifier and the key as an OCTET STRING. TElPKCS8PrivateKeyInfo keeps those parts as
 * byte arrays. LoadFromBuffer fills them by walking an ASN.1 tree, SaveToBuffer rebuilds the tree
 * from them, and the stream methods are layered on these two. Loading reports problems as integer
 * codes rather than throwing, and RaisePKCS8Error turns a nonzero code into an EElPKCS8Error for
 * callers that prefer an exception.
 */
using System;
using System.IO;
namespace SBPKCS8
{
	
	public class __Global
	{
		
		/// <summary>
		/// Each SB_PKCS8_ERROR_* code below other than OK is this facility value plus an offset,
		/// from 8961 (+1) to 8969 (+9).
		/// </summary>
		public const int ERROR_FACILITY_PKCS8 = 8960;
		public const int SB_PKCS8_ERROR_OK = 0;
		
		public const int SB_PKCS8_ERROR_INVALID_ASN_DATA = 8961;
		
		public const int SB_PKCS8_ERROR_INVALID_FORMAT = 8962;
		
		public const int SB_PKCS8_ERROR_UNSUPPORTED_ALGORITHM = 8963;
		
		public const int SB_PKCS8_ERROR_INVALID_PASSWORD = 8964;
		
		public const int SB_PKCS8_ERROR_INVALID_VERSION = 8965;
		
		public const int SB_PKCS8_ERROR_INVALID_PARAMETER = 8966;
		
		public const int SB_PKCS8_ERROR_UNKNOWN = 8967;
		
		public const int SB_PKCS8_ERROR_BUFFER_TOO_SMALL = 8968;
		
		public const int SB_PKCS8_ERROR_NO_PRIVATE_KEY = 8969;
		
		/// <summary>
		/// RaisePKCS8Error pairs these texts with the matching codes; sPKCS8Error is used for codes
		/// that have no text of their own.
		/// </summary>
		public const string sInvalidASNData = "Invalid ASN.1 sequence";
		
		public const string sInvalidFormat = "Invalid format";
		
		public const string sInvalidVersion = "Invalid version";
		
		public const string sUnsupportedAlgorithm = "Unsupported algorithm";
		
		public const string sInvalidPassword = "Invalid password";
		
		public const string sBufferTooSmall = "Buffer too small";
		
		public const string sPKCS8Error = "PKCS8 error #%d";
		
		public const string sInvalidParameter = "Invalid internal parameters";
		
		public const string sUnknown = "Unknown error";
		
		/// <summary>
		/// Returns without effect for SB_PKCS8_ERROR_OK and throws for every other value, so it can
		/// wrap any result of LoadFromBuffer or LoadFromStream.
		/// </summary>
		public static void RaisePKCS8Error(int ErrorCode)
		{
			if (ErrorCode != SB_PKCS8_ERROR_OK)
			{
				switch (ErrorCode)
				{
					case SB_PKCS8_ERROR_INVALID_ASN_DATA:
						throw new SBPKCS8.EElPKCS8Error(ErrorCode, SBPKCS8.__Global.sInvalidASNData);
					case SB_PKCS8_ERROR_INVALID_VERSION:
						throw new SBPKCS8.EElPKCS8Error(ErrorCode, SBPKCS8.__Global.sInvalidVersion);
					case SB_PKCS8_ERROR_INVALID_PASSWORD:
						throw new SBPKCS8.EElPKCS8Error(ErrorCode, SBPKCS8.__Global.sInvalidPassword);
					case SB_PKCS8_ERROR_BUFFER_TOO_SMALL:
						throw new SBPKCS8.EElPKCS8Error(ErrorCode, SBPKCS8.__Global.sBufferTooSmall);
					case SB_PKCS8_ERROR_UNSUPPORTED_ALGORITHM:
						throw new SBPKCS8.EElPKCS8Error(ErrorCode, SBPKCS8.__Global.sUnsupportedAlgorithm);
					case SB_PKCS8_ERROR_INVALID_FORMAT:
						throw new SBPKCS8.EElPKCS8Error(ErrorCode, SBPKCS8.__Global.sInvalidFormat);
					case SB_PKCS8_ERROR_INVALID_PARAMETER:
						throw new SBPKCS8.EElPKCS8Error(ErrorCode, SBPKCS8.__Global.sInvalidParameter);
					case SB_PKCS8_ERROR_UNKNOWN:
						throw new SBPKCS8.EElPKCS8Error(ErrorCode, SBPKCS8.__Global.sUnknown);
					// Codes without a case here, such as SB_PKCS8_ERROR_NO_PRIVATE_KEY (8969) or a
					// value from another facility, get the generic format with the code as its
					// integer parameter.
					default:
						throw new SBPKCS8.EElPKCS8Error(ErrorCode, SBPKCS8.__Global.sPKCS8Error, ErrorCode);
				}
			}
		}
	}
	
	public class EElPKCS8Error : SBBaseClasses.ESecureBlackboxError
	{
		public EElPKCS8Error(string AMessage)
			: base(AMessage)
		{
		}
		
		public EElPKCS8Error(int AErrorCode, string AMessage)
			: base(AErrorCode, AMessage)
		{
		}
		
		public EElPKCS8Error(int AErrorCode, int ASupplErrorCode, string AMessage)
			: base(AErrorCode, ASupplErrorCode, AMessage)
		{
		}
		
		public EElPKCS8Error(int AErrorCode, string AMessage, Exception InnerException)
			: base(AErrorCode, AMessage, InnerException)
		{
		}
		
		public EElPKCS8Error(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage)
			: base(AErrorCode, AMessage, AInsertErrorCodeToMessage)
		{
		}
		
		public EElPKCS8Error(int AErrorCode, string AMessageFormat, string Param1)
			: base(AErrorCode, AMessageFormat, Param1)
		{
		}
		
		public EElPKCS8Error(int AErrorCode, string AMessageFormat, int Param1)
			: base(AErrorCode, AMessageFormat, Param1)
		{
		}
		
		public EElPKCS8Error(int AErrorCode, string AMessageFormat, string Param1, int Param2)
			: base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}
		
		public EElPKCS8Error(int AErrorCode, string AMessageFormat, int Param1, string Param2)
			: base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}
		
		public EElPKCS8Error(int AErrorCode, string AMessageFormat, int Param1, int Param2)
			: base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}
		
		public EElPKCS8Error(int AErrorCode, string AMessageFormat, string Param1, string Param2)
			: base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}
		
		public EElPKCS8Error(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3)
			: base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
		{
		}
		
		public EElPKCS8Error(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3)
			: base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
		{
		}
		
		public EElPKCS8Error(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4)
			: base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4)
		{
		}
		
		public EElPKCS8Error(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1)
			: base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
		{
		}
		
		public EElPKCS8Error(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1)
			: base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
		{
		}
		
		public EElPKCS8Error(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2)
			: base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}
		
		public EElPKCS8Error(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2)
			: base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}
		
		public EElPKCS8Error(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2)
			: base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}
	}
	
	public class Unit : SBPKCS8.__Global
	{
	}
	
	/// <summary>
	/// The fields are protected internal, so code in this assembly or in derived classes can assign
	/// them directly and bypass the CloneArray step that the property setters apply.
	/// </summary>
	public class TElPKCS8PrivateKeyInfo : SBBaseClasses.TSBDisposableBase
	{
		
		protected internal byte[] FPrivateKeyAlgorithm;
		
		protected internal byte[] FPrivateKeyAlgorithmParams;
		
		protected internal byte[] FPrivateKey;
		
		/// <summary>
		/// The property setters route through these methods, which store whatever CloneArray
		/// returns for the given value.
		/// </summary>
		protected internal void SetPrivateKeyAlgorithm(byte[] V)
		{
			FPrivateKeyAlgorithm = SBBufferUtils.__Global.CloneArray(V);
		}
		
		protected internal void SetPrivateKeyAlgorithmParams(byte[] V)
		{
			FPrivateKeyAlgorithmParams = SBBufferUtils.__Global.CloneArray(V);
		}
		
		protected internal void SetPrivateKey(byte[] V)
		{
			FPrivateKey = SBBufferUtils.__Global.CloneArray(V);
		}
		
		/// <summary>
		/// Truncates all three arrays to length zero; LoadFromBuffer calls it first so values from
		/// an earlier load do not carry over into a new one.
		/// </summary>
		protected internal void Clear()
		{
			SBUtils.__Global.SetLength(ref FPrivateKeyAlgorithm, 0);
			SBUtils.__Global.SetLength(ref FPrivateKeyAlgorithmParams, 0);
			SBUtils.__Global.SetLength(ref FPrivateKey, 0);
		}
		
		public TElPKCS8PrivateKeyInfo()
		{
		}
		
		public  override void Destroy()
		{
			SBUtils.__Global.ReleaseArrays(ref FPrivateKeyAlgorithm, ref FPrivateKeyAlgorithmParams, ref FPrivateKey);
			base.Destroy();
		}
		/// <summary>
		/// Returns SB_PKCS8_ERROR_OK or an error code and does not throw for malformed input; after
		/// a failure, fields set before the failing step keep their values and the rest stay empty.
		/// </summary>
		public  int LoadFromBuffer(byte[] Buffer, int StartIndex, int Count)
		{
			int result = 0;
			SBASN1Tree.TElASN1ConstrainedTag Tag = null;
			SBASN1Tree.TElASN1ConstrainedTag PrivateKeyInfoTag = null;
			byte[] FVersion = SBUtils.__Global.EmptyArray();
			this.Clear();
			// The tree is freed in the finally block, so each early return below still releases
			// it.
			Tag = SBASN1Tree.TElASN1ConstrainedTag.CreateInstance();
			try
			{
				if (!Tag.LoadFromBuffer(Buffer, StartIndex, Count))
				{
					result = SBPKCS8.__Global.SB_PKCS8_ERROR_INVALID_ASN_DATA;
					return result;
				}
				// 1
				if ((Tag.Count != 1) || (!Tag.GetField(0).IsConstrained) || (Tag.GetField(0).TagId != 48))
				{
					// Reached when the input parses to other than exactly one top-level element,
					// or when that element is not a constructed SEQUENCE (tag 0x30 = 48).
					result = SBPKCS8.__Global.SB_PKCS8_ERROR_INVALID_FORMAT;
					return result;
				}
				// 2
				PrivateKeyInfoTag = (SBASN1Tree.TElASN1ConstrainedTag)Tag.GetField(0);
				// The SEQUENCE must hold version, algorithm and key, plus optionally a fourth
				// element that is accepted without being read; 2 or 5 elements give
				// INVALID_FORMAT.
				if ((PrivateKeyInfoTag.Count < 3) || (PrivateKeyInfoTag.Count > 4))
				{
					result = SBPKCS8.__Global.SB_PKCS8_ERROR_INVALID_FORMAT;
					return result;
				}
				// 3
				if ((PrivateKeyInfoTag.GetField(0).IsConstrained) || (PrivateKeyInfoTag.GetField(0).TagId != 2))
				{
					// The version must be a primitive INTEGER (tag 2); a constructed or
					// differently tagged first element ends up here.
					result = SBPKCS8.__Global.SB_PKCS8_ERROR_INVALID_FORMAT;
					return result;
				}
				FVersion = ((SBASN1Tree.TElASN1SimpleTag)PrivateKeyInfoTag.GetField(0)).Content;
				// The length test runs first and || stops there, so FVersion[0] is read only when
				// exactly one content byte exists; a two-byte encoding such as 00 00 is rejected
				// as INVALID_VERSION even though its value is 0.
				if ((FVersion != null ? FVersion.Length : 0) != 1 || (FVersion[0] != 0))
				{
					result = SBPKCS8.__Global.SB_PKCS8_ERROR_INVALID_VERSION;
					return result;
				}
				// 4
				result = SBPKCS7Utils.__Global.ProcessAlgorithmIdentifier(PrivateKeyInfoTag.GetField(1), ref FPrivateKeyAlgorithm, ref FPrivateKeyAlgorithmParams, false);
				if (result != SBPKCS8.__Global.SB_PKCS8_ERROR_OK)
				{
					return result;
				}
				// 5
				if ((PrivateKeyInfoTag.GetField(2).IsConstrained) || (PrivateKeyInfoTag.GetField(2).TagId != 4))
				{
					// The key must be a primitive OCTET STRING (tag 4); its content bytes become
					// FPrivateKey as they stand, without the key itself being parsed.
					result = SBPKCS8.__Global.SB_PKCS8_ERROR_INVALID_FORMAT;
					return result;
				}
				FPrivateKey = ((SBASN1Tree.TElASN1SimpleTag)PrivateKeyInfoTag.GetField(2)).Content;
				// 6 attributes are skipped
			}
			finally
			{
				object TempObj = Tag;
				SBUtils.__Global.FreeAndNil(ref TempObj);
				Tag = (SBASN1Tree.TElASN1ConstrainedTag)TempObj;
			}
			return result;
		}
		
		/// <summary>
		/// On entry Count is the room in Buffer from StartIndex; on return it holds the encoded
		/// length whether or not the call succeeded. A Count that is too small returns false
		/// without writing, so a caller can learn the size by passing Count 0, as SaveToStream
		/// does.
		/// </summary>
		public  bool SaveToBuffer(byte[] Buffer, int StartIndex, ref int Count)
		{
			bool result = false;
			byte[] TempBuf = null;
			SBASN1Tree.TElASN1ConstrainedTag Tag = null;
			SBASN1Tree.TElASN1SimpleTag TempInt = null;
			SBASN1Tree.TElASN1ConstrainedTag TempSeq = null;
			int Len = 0;
			Tag = SBASN1Tree.TElASN1ConstrainedTag.CreateInstance();
			try
			{
				Tag.TagId = 48;
				// add version
				TempInt = (SBASN1Tree.TElASN1SimpleTag)Tag.GetField(Tag.AddField(false));
				TempInt.TagId = 2;
				// The version is always written as 0, the only version LoadFromBuffer accepts.
				TempInt.Content = SBBufferUtils.__Global.GetByteArrayFromByte(0);
				// add algorithm id
				TempSeq = (SBASN1Tree.TElASN1ConstrainedTag)Tag.GetField(Tag.AddField(true));
				SBPKCS7Utils.__Global.SaveAlgorithmIdentifier(TempSeq, FPrivateKeyAlgorithm, FPrivateKeyAlgorithmParams, 0, true);
				// add private key octetstring
				TempInt = (SBASN1Tree.TElASN1SimpleTag)Tag.GetField(Tag.AddField(false));
				TempInt.TagId = 4;
				TempInt.Content = FPrivateKey;
				// get / encode output length
				Len = 0;
				Tag.SaveToBuffer(ref TempBuf, ref Len);
				// Example: if the encoding needs 120 bytes and Count is 100, nothing is copied,
				// the method returns false and Count becomes 120.
				if (Len > Count)
				{
					result = false;
				}
				else
				{
					SBUtils.__Global.SetLength(ref TempBuf, Len);
					Tag.SaveToBuffer(ref TempBuf, ref Len);
					SBBufferUtils.__Global.SBMove(TempBuf, 0, Buffer, StartIndex, Len);
					result = true;
				}
				SBUtils.__Global.ReleaseArray(ref TempBuf);
				Count = Len;
			}
			finally
			{
				object TempObj = Tag;
				SBUtils.__Global.FreeAndNil(ref TempObj);
				Tag = (SBASN1Tree.TElASN1ConstrainedTag)TempObj;
			}
			return result;
		}
		
		/// <summary>
		/// Count 0 means the length is taken from StreamSize(Stream); that many bytes are read into
		/// a temporary array and parsed by LoadFromBuffer, whose code is returned.
		/// </summary>
		public  int LoadFromStream(Stream Stream, int Count = 0)
		{
			TElPKCS8PrivateKeyInfo self = this;
			int result = 0;
			byte[] DER = null;
			if (Count == 0)
			{
				Count = (int)(SBStreams.__Global.StreamSize(Stream));
			}
			SBUtils.__Global.SetLength(ref DER, Count);
			if (Count > 0)
			{
				SBStreams.__Global.StreamRead(Stream, DER, 0, Count);
				result = self.LoadFromBuffer(DER, 0, Count);
				SBUtils.__Global.ReleaseArray(ref DER);
			}
			else
			{
				// An empty stream, or a Count that is still zero, yields INVALID_FORMAT without
				// reading.
				result = SBPKCS8.__Global.SB_PKCS8_ERROR_INVALID_FORMAT;
			}
			return result;
		}
		
		/// <summary>
		/// Uses SaveToBuffer's size query: the first call, with a null buffer and Count 0, learns
		/// the length, then DER is sized and encoded for real; nothing is written to Stream if the
		/// second call fails.
		/// </summary>
		public  bool SaveToStream(Stream Stream)
		{
			TElPKCS8PrivateKeyInfo self = this;
			bool result = false;
			byte[] DER = null;
			int Count = 0;
			self.SaveToBuffer(DER, 0, ref Count);
			SBUtils.__Global.SetLength(ref DER, Count);
			result = self.SaveToBuffer(DER, 0, ref Count);
			if (!result)
			{
				return result;
			}
			SBStreams.__Global.StreamWrite(Stream, DER, 0, Count);
			SBUtils.__Global.ReleaseArray(ref DER);
			return result;
		}
		
		/// <summary>
		/// The getters return the stored arrays themselves, so changing an array obtained here
		/// changes this object's data; the setters go through the Set methods and CloneArray.
		/// </summary>
		public byte[] PrivateKeyAlgorithm
		{
			get
			{
				return FPrivateKeyAlgorithm;
			}
			set
			{
				TElPKCS8PrivateKeyInfo self = this;
				self.SetPrivateKeyAlgorithm(value);
			}
		}
		
		public byte[] PrivateKeyAlgorithmParams
		{
			get
			{
				return FPrivateKeyAlgorithmParams;
			}
			set
			{
				TElPKCS8PrivateKeyInfo self = this;
				self.SetPrivateKeyAlgorithmParams(value);
			}
		}
		
		public byte[] PrivateKey
		{
			get
			{
				return FPrivateKey;
			}
			set
			{
				TElPKCS8PrivateKeyInfo self = this;
				self.SetPrivateKey(value);
			}
		}
	}
}
