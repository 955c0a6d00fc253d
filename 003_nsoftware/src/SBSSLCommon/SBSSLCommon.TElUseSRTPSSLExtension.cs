/*
 * Builds the body of TLS extension type 14 from a list of SRTP protection profile IDs and an
 * optional MKI byte string. GetExtensionData writes the profiles as a 2-byte length followed by
 * 16-bit big-endian IDs, then a one-byte MKI length and the MKI. AddProfile and the two properties
 * fill the fields, and Assign copies them from another instance of the same class.
 */
using System;

namespace SBSSLCommon
{

	
	public class TElUseSRTPSSLExtension : TElCustomSSLExtension 
	{
		
		internal int[] FSrtpProtectionProfiles;

		internal byte[] FSrtpMKI;
		
	
		protected internal override void SetExtensionType(int Value)
		{
		}
		
		protected internal override int GetExtensionType()
		{
			int Result = 0;
			Result = 14;
			return Result;
		}
		
		protected internal override byte[] GetExtensionData()
		{
			byte[] Result = new byte[0];
			int L = 0;
			{
				int stop14 = 0;
				if (FSrtpProtectionProfiles != null)
					stop14 = FSrtpProtectionProfiles.Length - 1;
				else
					stop14 = -1;
				int i14 = 0;
				if (i14 <= stop14)
					do
					{
						// Each ID is cast to short and split into high and low bytes, so only its
						// low 16 bits are written; 0x0001 becomes 00 01.
						Result = SBBufferUtils.__Global.SBConcatArrays(Result, SBBufferUtils.__Global.GetByteArrayFromBytes((byte)((short)(FSrtpProtectionProfiles[i14]) >> 8), (byte)((short)(FSrtpProtectionProfiles[i14]) & 0xff)));
						i14++;
					}
					while (i14 != stop14 + 1);
			}
			L = Result.Length;
			if (L > 0)
			{
				// The prefix counts bytes, not profiles: two profiles give L = 4 and the prefix 00
				// 04.
				Result = SBBufferUtils.__Global.SBConcatArrays(SBBufferUtils.__Global.GetByteArrayFromBytes((byte)((short)(L) >> 8), (byte)((short)(L) & 0xff)), Result);
			}
			else
			{
				// With no profiles the output begins 00 02 00 00, a list length of 2 followed by
				// one zero ID.
				Result = SBBufferUtils.__Global.SBConcatArrays(SBBufferUtils.__Global.GetByteArrayFromBytes((byte)0x00, (byte)0x02), SBBufferUtils.__Global.GetByteArrayFromBytes((byte)0x00, (byte)0x00));
			}
			// The MKI length must fit in the single length byte written next, so a longer MKI is
			// cut to 255 bytes in the stored field itself.
			if ((((FSrtpMKI == null) ? 0 : FSrtpMKI.Length)) > 255)
				SBUtils.__Global.SetLength(ref FSrtpMKI, 255);
			Result = SBBufferUtils.__Global.SBConcatArrays(Result, SBBufferUtils.__Global.SBConcatArrays((byte)((((FSrtpMKI == null) ? 0 : FSrtpMKI.Length))), FSrtpMKI));
			return Result;
		}
		
		protected internal override bool GetSupportedByTLS10()
		{
			bool Result = false;
			Result = true;
			return Result;
		}
		
		protected internal override bool GetSupportedByTLS13()
		{
			bool Result = false;
			Result = true;
			return Result;
		}
		
		protected internal override bool GetTLS13AllowedInHelloRetryRequest()
		{
			bool Result = false;
			Result = false;
			return Result;
		}
		
		protected internal override TSBSSLExtensionDisposition GetTLS13Disposition()
		{
			TSBSSLExtensionDisposition Result = TSBSSLExtensionDisposition.tedClientHello;
			return Result;
		}
		
		protected internal override int GetTLS13SupportedDispositions()
		{
			int Result = 0;
			Result = 7;
			return Result;
		}

		public TElUseSRTPSSLExtension()
		{
			
		}
		
		public override void Destroy()
		{
			Clear();
			base.Destroy();
		}

		public override void Assign(TElCustomSSLExtension Source)
		{
			
			// The type check runs before base.Assign, so a wrong source type throws before any
			// field is changed.
			if (!(Source is TElUseSRTPSSLExtension))
				throw new SBBaseClasses.EConvertError(Convert.ToString("Invalid object type"));
			base.Assign(Source);
			FSrtpProtectionProfiles = SBBufferUtils.__Global.CloneArray((Source as TElUseSRTPSSLExtension).FSrtpProtectionProfiles);
			FSrtpMKI = SBBufferUtils.__Global.CloneArray((Source as TElUseSRTPSSLExtension).FSrtpMKI);
		}
		
		public void AddProfile(int ProfileID)
		{
			// A null array counts as length 0, so the first call creates a one-element array and
			// the ID goes in the last slot.
			SBUtils.__Global.SetLength(ref FSrtpProtectionProfiles, (((FSrtpProtectionProfiles == null) ? 0 : FSrtpProtectionProfiles.Length)) + 1);
			FSrtpProtectionProfiles[((FSrtpProtectionProfiles == null) ? 0 : FSrtpProtectionProfiles.Length) - 1] = ProfileID;
		}

	
		public int[] SrtpProtectionProfiles
		{
			get { return FSrtpProtectionProfiles; }
			set { FSrtpProtectionProfiles = value; }
		}

		public byte[] SrtpMKI
		{
			get { return FSrtpMKI; }
			set { FSrtpMKI = value; }
		}

	}
	
}
