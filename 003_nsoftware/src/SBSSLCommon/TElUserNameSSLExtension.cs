/*
 * User-name extension (type 6) whose body is a one-byte length followed by the name as at most 255
 * UTF-8 bytes. Setting Name encodes and truncates the string and passes it to SetExtensionData.
 * SetExtensionData stores the raw body and, when the body is well formed, decodes it into
 * FUserName. GetExtensionData rebuilds the body from FUserName, and the Name getter reads back
 * through it.
 */
using System;

using System.Linq;


using SBUtils;
using SBBufferUtils;
using SBConstants;
using SBSSLCommon;
using SBStrUtils;
using SBRDN;
using SBBaseClasses;
using static SBUtils.__Global;
using static SBBufferUtils.__Global;
using static SBStrUtils.__Global;

namespace SBSSLCommon
{
	public class TElUserNameSSLExtension : TElCustomSSLExtension
	{
		internal string FUserName;

		internal void FSetUserName( string User)
		{
			Byte[] Data = StrToUTF8( User);
			int Len = Data == null ? 0 : Data.Length;
			// Names longer than 255 UTF-8 bytes are cut so their length fits in one byte; a
			// 300-byte name is stored as 0xFF followed by its first 255 bytes.
			if (Len > 0xff)
			{
				Len = 0xff;
			}

			Byte[] Buf = new Byte[Len + 1];
			Buf[0] = ( Byte)(Len);
			if (Len > 0)
			{
				SBMove(Data, 0, Buf, 1, Len);
			}

			SetExtensionData( Buf);
		}

		internal string FGetUserName()
		{
			string FUserName = StringOfBytes( GetExtensionData());
			if ((FUserName == null ? 0 : FUserName.Length) != 0)
			{
				FUserName = StringSubstring(FUserName, 1, (int)(FUserName[0]));
			}

			return FUserName;
		}

		protected internal override void SetExtensionType( int  Value)
		{
		}

		protected internal override int GetExtensionType()
		{
			int Result = 6;
			return Result;
		}

		protected internal override void SetExtensionData(Byte[] Value)
		{
			// The base class keeps the raw bytes whatever their shape, while FUserName is updated
			// only for a well-formed body.
			base.SetExtensionData( Value);
			int Len = Value == null ? 0 : Value.Length;
			if (Len < 1)
			{
				return;
			}

			int NameLen = Value[0];
			// A length byte that does not match the remaining bytes leaves FUserName unchanged; 03
			// 61 62 63 is parsed, but 03 61 62 is not.
			if (NameLen != Len - 1)
			{
				return;
			}

			Byte[] FUserNameData;
			FUserNameData = CloneArray( Value, 1, NameLen);
			FUserName = UTF8ToStr( FUserNameData); 
			ReleaseArray( ref FUserNameData);
		}

		protected internal override Byte[] GetExtensionData()
		{
			int Size;
			Byte[] RetVal, Result = default(Byte[]); 
			SetLength( ref Result, 1);
			// A null or empty name gives a one-byte body, 0x00.
			RetVal = StrToUTF8( FUserName);
			Size = RetVal == null ? 0 : RetVal.Length;
			SetLength( ref Result, Size + 1);
			if (Size > 0xff)
			{
				Size = 0xff;
			}

			Result[0] = ( Byte)(Size);
			SBMove(RetVal, 0, Result, 1, Size);
			ReleaseArray( ref RetVal);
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
			int Result = default(int);
			return Result;
		}
		
		public TElUserNameSSLExtension()
			: base()	{}
		
		public override void  Destroy()
		{
			FUserName = "";
			this.Clear();
			base.Destroy();
		}

		public override void  Assign(TElCustomSSLExtension Source)
		{
			if (!(Source is TElUserNameSSLExtension))
			{
				throw new EConvertError("Invalid object type");
			}

			base.Assign( Source);
			// Only the stored name is copied here.
			FUserName = (Source as TElUserNameSSLExtension).FUserName;
		}
	
		public string Name
		{
			// Reads through GetExtensionData, so the result follows FUserName rather than the raw
			// bytes last set.
			get { return FGetUserName(); }
			set { FSetUserName(value); }
		}
	}
}
