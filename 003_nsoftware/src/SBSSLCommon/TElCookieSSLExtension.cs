/*
 * Holds an opaque cookie and writes it as a two-byte big-endian length followed by the cookie
 * bytes. The extension type is fixed, and writes to it are ignored. The flag overrides allow it in
 * TLS 1.3 ClientHello and HelloRetryRequest but not in TLS 1.0. Assign takes the source cookie
 * through CloneArray.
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

	public class TElCookieSSLExtension : TElCustomSSLExtension
	{
		private const int ED_CLIENT_HELLO = 1;
		private const int ED_HELLO_RETRY_REQUEST = 32;

		/// <summary>
		/// Starts as an empty array. The Cookie setter stores any value as given, including null,
		/// which GetExtensionData treats as length 0.
		/// </summary>
		protected internal byte[] FCookie;
		
		/// <summary>
		/// Left empty so the type reported by GetExtensionType cannot be changed.
		/// </summary>
		protected internal override void SetExtensionType(int Value)
		{
		}
		
		protected internal override int GetExtensionType()
		{
			int result;

			result = 44;
			return result;
		}
		
		protected internal override byte[] GetExtensionData()
		{
			byte[] result;
			int L;

			// Example: a 300-byte cookie gives L = 300, so the output starts with 0x01 (300 >> 8)
			// and 0x2C (300 & 0xff), followed by the 300 bytes.
			L = FCookie != null ? FCookie.Length : 0;
			result = SBBufferUtils.__Global.SBConcatArrays((byte)((int)((uint)L >> 8) & 0xff), (byte)(L & 0xff), FCookie);
			return result;
		}
		
		protected internal override bool GetSupportedByTLS10()
		{
			bool result;

			result = false;
			return result;
		}
		
		protected internal override bool GetSupportedByTLS13()
		{
			bool result;

			result = true;
			return result;
		}
		
		protected internal override bool GetTLS13AllowedInHelloRetryRequest()
		{
			bool result;

			result = true;
			return result;
		}
		
		protected internal override TSBSSLExtensionDisposition GetTLS13Disposition()
		{
			TSBSSLExtensionDisposition result;

			result = TSBSSLExtensionDisposition.tedClientHello;
			return result;
		}
		
		protected internal override int GetTLS13SupportedDispositions()
		{
			int result;

			// The bits combine to 1 | 32 = 33, so both ClientHello and HelloRetryRequest are
			// allowed placements.
			result = ED_CLIENT_HELLO | ED_HELLO_RETRY_REQUEST;
			return result;
		}

		public TElCookieSSLExtension() : base()
		{
			FCookie = SBUtils.__Global.EmptyArray();
		}
		
		public override void Destroy()
		{
			base.Destroy();
			
		}
		
		public override void Assign(TElCustomSSLExtension Source)
		{
			// The type check comes before base.Assign, so a wrong source throws EConvertError
			// before anything is copied.
			if (!(Source is TElCookieSSLExtension))
				throw new EConvertError(@"Invalid object type");
			base.Assign(Source);
			FCookie = SBBufferUtils.__Global.CloneArray((Source as TElCookieSSLExtension).FCookie);
		}
		
		public byte[] Cookie
		{
			get { return FCookie; }
			set { FCookie = value; }
		}

	}
}
