using SBUtils;
using SBASN1Tree;
using SBUserContext;
using SBCustomCertStorage;
using SBX509;
using SBRDN;
using SBCryptoProv;
using SBRSA;
using SBPKCS7;
using SBPKCS7Utils;
using SBSimpleSChannel;
using SBURI;
using SBHTTPUtils;
using SBUtilUtils;
using SBConstants;
using SBIPPacketFilter;
using SBRandom;
using SBWinsock;
using SBMIME;
using SBMD5;
using SBSHA;
using SBMessages;
using SBMessageConstants;
using SBHTTPConstants;
using SBHTTPClient;
using SBMIMEConstants;
using SBSimpleMIME;
using SBSocket;
using SBDSA;
using SBDNSUtils;
using SBBinaryTreeUtils;
using SBTypes;
using SBBaseClasses;
using SBSIMD128;
using SBLogger;
using SBBufferUtils;

namespace SBSMIMESignatures
{
	public class __Global
  {
		
	#region Constants
	
		/// <summary>
		/// Indicates that invalid message digest is encountered.
		/// </summary>
		public const int SB_MESSAGE_ERROR_INVALID_MESSAGE_DIGEST = 8272;

		/// <summary>
		/// Indicates that message digest is absent.
		/// </summary>
		public const int SB_MESSAGE_WARNING_OMITTED_MESSAGE_DIGEST = 8273;
	
	#endregion
	
		internal static readonly SBConstants.TByteArrayConst OID_DES_EDE3_CBC = SBConstants.__Global.SB_OID_TRIPLE_DES_CBC;
		
		internal static SBConstants.TByteArrayConst OID_RC2_CBC = SBConstants.__Global.SB_OID_RC2_CBC;
		
		internal static readonly SBConstants.TByteArrayConst OID_CONTENT_TYPE = SBPKCS9.__Global.SB_PKCS9_ID_CONTENT_TYPE;
		
		internal static readonly SBConstants.TByteArrayConst OID_SIGNING_TIME = SBPKCS9.__Global.SB_PKCS9_ID_SIGNING_TIME;
		
		internal static readonly SBConstants.TByteArrayConst OID_MESSAGE_DIGEST = SBPKCS9.__Global.SB_PKCS9_ID_MESSAGE_DIGEST;
		
		internal static readonly SBConstants.TByteArrayConst OID_SMIME_CAPABILITIES = SBConstants.__Global.SB_OID_SMIME_CAPABILITIES;
		
		internal static readonly SBConstants.TByteArrayConst OID_DES_CBC = SBConstants.__Global.SB_OID_DES_CBC;


    #region @Generated@
    public __Global()
    {
    }

    #endregion



		
		internal static void AddAttribute(TElPKCS7Attributes Attributes, byte[] Name, byte[] Value)
		{
			int i = Attributes.Count;
   			Attributes.Count = i + 1;
   			Attributes[i] = Name;
   			Attributes.get_Values(i).Add(Value);
		}
		
	  internal static byte[] FormatContentType()
		{
			byte[] TempBytes;
			byte[] CTypeBytes;
			byte[] result;
			
			TempBytes = SBBufferUtils.__Global.GetByteArrayFromByte(SBConstants.__Global.SB_ASN1_OBJECT);
			CTypeBytes = SBBufferUtils.__Global.GetByteArrayFromByte((byte)SBUtils.__Global.ConstLength(SBConstants.__Global.SB_OID_PKCS7_DATA));
			result = SBBufferUtils.__Global.SBConcatArrays(TempBytes, CTypeBytes, (byte[])SBConstants.__Global.SB_OID_PKCS7_DATA);
			SBUtils.__Global.ReleaseArray(ref TempBytes);
			SBUtils.__Global.ReleaseArray(ref CTypeBytes);
			
			return result;
		}

    internal static byte[] FormatSMIMECapabilities()
    {
			SBASN1Tree.TElASN1ConstrainedTag CapsTag;
			SBASN1Tree.TElASN1ConstrainedTag OIDTag;
			SBASN1Tree.TElASN1SimpleTag IDTag;
			int I, Size;
			byte[] Buf;
			byte[] result;
			
			CapsTag = SBASN1Tree.TElASN1ConstrainedTag.CreateInstance();
			try
			{
				CapsTag.TagId = SBConstants.__Global.SB_ASN1_SEQUENCE;
			
				OIDTag = SBASN1Tree.TElASN1CustomTag.op_Implicit(CapsTag.GetField(CapsTag.AddField(true)));
				OIDTag.TagId = SBConstants.__Global.SB_ASN1_SEQUENCE;
				IDTag = SBASN1Tree.TElASN1CustomTag.op_Implicit(OIDTag.GetField(OIDTag.AddField(false)));
				IDTag.TagId = SBConstants.__Global.SB_ASN1_OBJECT;
				IDTag.Content = (byte[])OID_DES_EDE3_CBC;
			
			
				OIDTag = SBASN1Tree.TElASN1CustomTag.op_Implicit(CapsTag.GetField(CapsTag.AddField(true)));
				OIDTag.TagId = SBConstants.__Global.SB_ASN1_SEQUENCE;
			
				IDTag = SBASN1Tree.TElASN1CustomTag.op_Implicit(OIDTag.GetField(OIDTag.AddField(false)));
				IDTag.TagId = SBConstants.__Global.SB_ASN1_OBJECT;
				IDTag.Content = (byte[])OID_RC2_CBC;
			
				IDTag = SBASN1Tree.TElASN1CustomTag.op_Implicit(OIDTag.GetField(OIDTag.AddField(false)));
				IDTag.TagId = SBConstants.__Global.SB_ASN1_INTEGER;
				IDTag.Content = SBUtils.__Global.BytesOfString("\0\u0080");
			
			
				OIDTag = SBASN1Tree.TElASN1CustomTag.op_Implicit(CapsTag.GetField(CapsTag.AddField(true)));
				OIDTag.TagId = SBConstants.__Global.SB_ASN1_SEQUENCE;
			
				IDTag = SBASN1Tree.TElASN1CustomTag.op_Implicit(OIDTag.GetField(OIDTag.AddField(false)));
				IDTag.TagId = SBConstants.__Global.SB_ASN1_OBJECT;
				IDTag.Content = (byte[])SBConstants.__Global.SB_OID_AES128_CBC;
			
			
				OIDTag = SBASN1Tree.TElASN1CustomTag.op_Implicit(CapsTag.GetField(CapsTag.AddField(true)));
				OIDTag.TagId = SBConstants.__Global.SB_ASN1_SEQUENCE;
			
				IDTag = SBASN1Tree.TElASN1CustomTag.op_Implicit(OIDTag.GetField(OIDTag.AddField(false)));
				IDTag.TagId = SBConstants.__Global.SB_ASN1_OBJECT;
				IDTag.Content = (byte[])SBConstants.__Global.SB_OID_AES192_CBC;
			
				OIDTag = SBASN1Tree.TElASN1CustomTag.op_Implicit(CapsTag.GetField(CapsTag.AddField(true)));
				OIDTag.TagId = SBConstants.__Global.SB_ASN1_SEQUENCE;
			
				IDTag = SBASN1Tree.TElASN1CustomTag.op_Implicit(OIDTag.GetField(OIDTag.AddField(false)));
				IDTag.TagId = SBConstants.__Global.SB_ASN1_OBJECT;
				IDTag.Content = (byte[])SBConstants.__Global.SB_OID_AES256_CBC;
				
				OIDTag = SBASN1Tree.TElASN1CustomTag.op_Implicit(CapsTag.GetField(CapsTag.AddField(true)));
				OIDTag.TagId = SBConstants.__Global.SB_ASN1_SEQUENCE;
			
				IDTag = SBASN1Tree.TElASN1CustomTag.op_Implicit(OIDTag.GetField(OIDTag.AddField(false)));
				IDTag.TagId = SBConstants.__Global.SB_ASN1_OBJECT;
				IDTag.Content = (byte[])OID_RC2_CBC;
			
				IDTag = SBASN1Tree.TElASN1CustomTag.op_Implicit(OIDTag.GetField(OIDTag.AddField(false)));
				IDTag.TagId = SBConstants.__Global.SB_ASN1_INTEGER;
				IDTag.Content = SBBufferUtils.__Global.GetByteArrayFromByte(64);

				OIDTag = SBASN1Tree.TElASN1CustomTag.op_Implicit(CapsTag.GetField(CapsTag.AddField(true)));
				OIDTag.TagId = SBConstants.__Global.SB_ASN1_SEQUENCE;
			
				IDTag = SBASN1Tree.TElASN1CustomTag.op_Implicit(OIDTag.GetField(OIDTag.AddField(false)));
				IDTag.TagId = SBConstants.__Global.SB_ASN1_OBJECT;
				IDTag.Content = (byte[])OID_DES_CBC;
				
				OIDTag = SBASN1Tree.TElASN1CustomTag.op_Implicit(CapsTag.GetField(CapsTag.AddField(true)));
				OIDTag.TagId = SBConstants.__Global.SB_ASN1_SEQUENCE;
			
				IDTag = SBASN1Tree.TElASN1CustomTag.op_Implicit(OIDTag.GetField(OIDTag.AddField(false)));
				IDTag.TagId = SBConstants.__Global.SB_ASN1_OBJECT;
				IDTag.Content = (byte[])SBConstants.__Global.SB_OID_SHA1_RSA;

				OIDTag = SBASN1Tree.TElASN1CustomTag.op_Implicit(CapsTag.GetField(CapsTag.AddField(true)));
				OIDTag.TagId = SBConstants.__Global.SB_ASN1_SEQUENCE;
			
				IDTag = SBASN1Tree.TElASN1CustomTag.op_Implicit(OIDTag.GetField(OIDTag.AddField(false)));
				IDTag.TagId = SBConstants.__Global.SB_ASN1_OBJECT;
				IDTag.Content = (byte[])SBConstants.__Global.SB_OID_AES128_GCM;
			
	
				OIDTag = SBASN1Tree.TElASN1CustomTag.op_Implicit(CapsTag.GetField(CapsTag.AddField(true)));
				OIDTag.TagId = SBConstants.__Global.SB_ASN1_SEQUENCE;
			
				IDTag = SBASN1Tree.TElASN1CustomTag.op_Implicit(OIDTag.GetField(OIDTag.AddField(false)));
				IDTag.TagId = SBConstants.__Global.SB_ASN1_OBJECT;
				IDTag.Content = (byte[])SBConstants.__Global.SB_OID_AES192_GCM;
			
				OIDTag = SBASN1Tree.TElASN1CustomTag.op_Implicit(CapsTag.GetField(CapsTag.AddField(true)));
				OIDTag.TagId = SBConstants.__Global.SB_ASN1_SEQUENCE;
			
				IDTag = SBASN1Tree.TElASN1CustomTag.op_Implicit(OIDTag.GetField(OIDTag.AddField(false)));
				IDTag.TagId = SBConstants.__Global.SB_ASN1_OBJECT;
				IDTag.Content = (byte[])SBConstants.__Global.SB_OID_AES256_GCM;
			
				I = 0;
				Buf = SBUtils.__Global.EmptyArray();
				CapsTag.SaveToBuffer(ref Buf, ref I);
				SBUtils.__Global.SetLength(ref Buf, I);
				CapsTag.SaveToBuffer(ref Buf, ref I);
				SBUtils.__Global.SetLength(ref Buf, I);
			}
			finally{
				object tempObject = CapsTag; SBUtils.__Global.FreeAndNil(ref tempObject); CapsTag = (SBASN1Tree.TElASN1ConstrainedTag)tempObject;
			}
			
			result = Buf;
			
			return result;
		}
	}

	public class Unit : __Global
	{
	}
}
