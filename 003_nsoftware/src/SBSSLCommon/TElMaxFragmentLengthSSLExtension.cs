/*
 * Stores a maximum-fragment-length choice for a TLS extension with the fixed type number 1 and
 * maps it to and from a one-byte code, where 1 to 4 stand for fl512, fl1024, fl2048 and fl4096.
 * SetExtensionData decodes the first byte into FLength, GetExtensionData encodes FLength back, and
 * the MaxLength property reads or replaces it directly. The constructor and Clear both set fl4096.
 */
using System;
using SBSSLConstants;
using SBSSLCommon;
using SBConstants;
using SBUtils;
using SBBaseClasses;
using SBTypes;

namespace SBSSLCommon
{
    public class TElMaxFragmentLengthSSLExtension : TElCustomSSLExtension
    {
		internal TSBSSLFragmentLength FLength;
		
		/// <summary>
		/// Ignores its argument, so the type always stays the 1 returned by GetExtensionType.
		/// </summary>
		protected internal override void SetExtensionType(int Value)
		{
		}
		
		protected internal override int GetExtensionType()
		{
			int result = 1;
			return result;
		}
		
		protected internal override void SetExtensionData(byte[] Value)
		{
			base.SetExtensionData(Value);
            // Empty data leaves FLength unchanged. Any first byte outside 1 to 4 yields flUnknown,
            // and bytes after the first are never read.
            if ((Value != null ? ((System.Array)Value).Length : 0) > 0)
            {
                switch (Value[0])
                {
                    case 1:
                        FLength = TSBSSLFragmentLength.fl512;

                        break;
                    case 2:
                        FLength = TSBSSLFragmentLength.fl1024;

                        break;
                    case 3:
                        FLength = TSBSSLFragmentLength.fl2048;

                        break;
                    case 4:
                        FLength = TSBSSLFragmentLength.fl4096;

                        break;
                    default:
                        FLength = TSBSSLFragmentLength.flUnknown;

                        break;
                }

            }
        }
		
		protected internal override byte[] GetExtensionData()
		{
			byte[] result = default(byte[]);
			// flUnknown serializes to an empty array instead of a code byte, so a value decoded
			// from an out-of-range byte does not reappear in the output.
			if (FLength != TSBSSLFragmentLength.flUnknown)
			{
				SBUtils.__Global.SetLength(ref result, 1);
				switch (FLength)
				{
					case TSBSSLFragmentLength.fl512:
					{
						result[0] = 1;
						break;
					}
					
					case TSBSSLFragmentLength.fl1024:
					{
						result[0] = 2;
						break;
					}
					
					case TSBSSLFragmentLength.fl2048:
					{
						result[0] = 3;
						break;
					}
					
					case TSBSSLFragmentLength.fl4096:
					{
						result[0] = 4;
						break;
					}
					
				}
				
			}
			else
			{
				result = new byte[0];
			}
			
			return result;
		}
		
		
		protected internal override bool GetSupportedByTLS10()
		{
			bool result = true;
			return result;
		}
		
		protected internal override bool GetSupportedByTLS13()
		{
			bool result = true;
			return result;
		}
		
		protected internal override bool GetTLS13AllowedInHelloRetryRequest()
		{
			bool result = false;
			return result;
		}
		
		protected internal override TSBSSLExtensionDisposition GetTLS13Disposition()
		{
            var result = TSBSSLExtensionDisposition.tedClientHello;
            return result;
        }
		
		protected internal override int GetTLS13SupportedDispositions()
		{
            int result = 5;
            return result;
        }
		
		public TElMaxFragmentLengthSSLExtension() : base()
		{
			FLength =  TSBSSLFragmentLength.fl4096;
		}
		
		
		public override void Assign(TElCustomSSLExtension Source)
		{
			// A null or differently typed source throws EConvertError before anything is copied.
			if (!(Source is TElMaxFragmentLengthSSLExtension))
			{
				throw new EConvertError("Invalid object type");
			}
			base.Assign(Source);
			FLength = ((TElMaxFragmentLengthSSLExtension) Source).FLength;
		}
		
		public override void Clear()
		{
			// Resets to fl4096 rather than flUnknown, so a cleared extension still serializes to
			// the single byte {4}.
			base.Clear();
			FLength = TSBSSLFragmentLength.fl4096;
		}
		
		public TSBSSLFragmentLength MaxLength 
		{
			get
			{
				return FLength;
			}
			set
			{
				FLength = value;
			}
		}
    }
}
