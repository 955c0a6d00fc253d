/*
 * Holds the opaque payload of a TLS extension with type 65281 (0xFF01), plus a
 * UseSignalingCipherSuite flag that this class only stores and copies. SetExtensionData parses
 * incoming data into FInfo, and GetExtensionData writes it out behind a one-byte length prefix.
 * The Info setter and Assign store clones, not the caller's array.
 */
using System;
using SBSSLCommon;
using SBConstants;
using SBTypes;
using SBSSLConstants;
using SBUtils;
using SBBaseClasses;
using SBBufferUtils;

namespace SBSSLCommon
{
    public class TElRenegotiationInfoSSLExtension : TElCustomSSLExtension
    {
		internal byte[] FInfo;

		internal bool FUseSignalingCipherSuite;
		
		internal void SetInfo(byte[] Value)
		{
			FInfo = SBBufferUtils.__Global.CloneArray(Value);
		}
		
		protected internal override void SetExtensionType(int Value)
		{
		}
		
		protected internal override int GetExtensionType()
		{
			int result = 65281;
            return result;
		}
		
		protected internal override void SetExtensionData(byte[] Value)
		{
			base.SetExtensionData(Value);
			// Empty input, or a length byte that does not match the remaining size, clears FInfo
			// instead of keeping the old value. Example: {2, A, B} gives FInfo {A, B}, while {3,
			// A, B} gives an empty FInfo.
			if ((Value != null ? ((System.Array)Value).Length : 0) >= 1)
			{
				int len = Value[0];
				if (len == (Value != null ? ((System.Array)Value).Length : 0) - 1)
				{
					SBUtils.__Global.SetLength(ref FInfo, len);
					SBBufferUtils.__Global.SBMove(Value, 1, FInfo, 0, len);
				}
				else
				{
					SBUtils.__Global.SetLength(ref FInfo, 0);
				}
			}
			else
			{
				SBUtils.__Global.SetLength(ref FInfo, 0);
			}
		}
		
		protected internal override byte[] GetExtensionData()
		{
			int len = (FInfo != null) ? ((System.Array)FInfo).Length : 0;
			byte[] result = default(byte[]);
			// An empty payload still produces the single byte {0}, so the serialized data is never
			// empty. Example: Info {A, B} gives {2, A, B}.
			if (len > 0)
			{
				SBUtils.__Global.SetLength(ref result, 1 + len);
				result[0] = (byte) (len & 255);
				SBBufferUtils.__Global.SBMove(FInfo, 0, result, 1, len);
			}
			else
			{
				SBUtils.__Global.SetLength(ref result, 1);
				result[0] = 0;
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
			bool result = false;
			return result;
		}
		
		protected internal override bool GetTLS13AllowedInHelloRetryRequest()
		{
			bool result = false;
			return result;
		}
		
		protected internal override TSBSSLExtensionDisposition GetTLS13Disposition()
		{
            var result = TSBSSLExtensionDisposition.tedUnknown;
            return result;
        }
		
		protected internal override int GetTLS13SupportedDispositions()
		{
			int dispositions, result;
			dispositions = 0;
			result = dispositions;
			return result;
		}

		public TElRenegotiationInfoSSLExtension() : base()
		{
			FUseSignalingCipherSuite = false;
		}
		
		public override void Destroy()
		{
			SBUtils.__Global.ReleaseArray(ref FInfo);
			base.Destroy();
		}
		
		public override void Assign(TElCustomSSLExtension Source)
		{
			if (!(Source is TElRenegotiationInfoSSLExtension))
			{
				throw new EConvertError("Invalid object type");
			}
			base.Assign(Source);
			FInfo = SBBufferUtils.__Global.CloneArray(((TElRenegotiationInfoSSLExtension) Source).FInfo);
			FUseSignalingCipherSuite = ((TElRenegotiationInfoSSLExtension) Source).UseSignalingCipherSuite;
		}
		
		public override void Clear()
		{
			// Only empties the payload. It neither calls base.Clear nor resets
			// UseSignalingCipherSuite.
			SBUtils.__Global.SetLength(ref FInfo, 0);
		}
		
		public byte[] Info 
		{
			get
			{
				// Returns the stored array itself, so changes made through it alter the
				// extension's payload.
				return FInfo;
			}
			set
			{
				SetInfo(value);
			}
		}
		
		public bool UseSignalingCipherSuite 
		{
			get
			{
				return FUseSignalingCipherSuite;
			}
			set
			{
				FUseSignalingCipherSuite = value;
			}
		}
    }
}
