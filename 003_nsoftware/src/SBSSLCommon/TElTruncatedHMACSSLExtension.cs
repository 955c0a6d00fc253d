/*
 * Represents an extension that carries no payload. Its output is always an empty array, and
 * incoming data is only passed to the base class. It is marked as supported in TLS 1.0 but not in
 * TLS 1.3, with an unknown TLS 1.3 placement and no allowed dispositions.
 */
using SBCustomCertStorage;
using SBSSLConstants;
using SBConstants;
using SBTypes;
using SBUtils;
using SBBufferUtils;
using SBStrUtils;
using SBASN1;
using SBPEM;
using SBMIME;

namespace SBSSLCommon
{
	using SBBaseClasses;

	public class TElTruncatedHMACSSLExtension : TElCustomSSLExtension
	{
		/// <summary>
		/// Empty, so the fixed type from GetExtensionType cannot be replaced.
		/// </summary>
		protected internal override void SetExtensionType(int Value)
		{
		}
		
		protected internal override int GetExtensionType()
		{
			int result;

			result = 4;
			return result;
		}
		
		protected internal override void SetExtensionData(byte[] Value)
		{
			base.SetExtensionData(Value);
			
		}
		
		protected internal override byte[] GetExtensionData()
		{
			byte[] result;

			result = SBUtils.__Global.EmptyArray();
			return result;
		}
		
		protected internal override bool GetSupportedByTLS10()
		{
			bool result;

			result = true;
			return result;
		}
		
		protected internal override bool GetSupportedByTLS13()
		{
			bool result;

			result = false;
			return result;
		}
		
		protected internal override bool GetTLS13AllowedInHelloRetryRequest()
		{
			bool result;

			result = false;
			return result;
		}
		
		protected internal override TSBSSLExtensionDisposition GetTLS13Disposition()
		{
			TSBSSLExtensionDisposition result;

			result = TSBSSLExtensionDisposition.tedUnknown;
			return result;
		}
		
		protected internal override int GetTLS13SupportedDispositions()
		{
			int result;

			// A mask of 0 sets no placement bits, which matches the unknown disposition and the
			// lack of TLS 1.3 support.
			result = 0;
			return result;
		}
		
		public override void Assign(TElCustomSSLExtension Source)
		{
			// A source of any other type throws EConvertError before base.Assign runs. There is no
			// state of its own to copy.
			if (!(Source is TElTruncatedHMACSSLExtension))
				throw new EConvertError(@"Invalid object type");
			base.Assign(Source);
			
		}

	}
}
