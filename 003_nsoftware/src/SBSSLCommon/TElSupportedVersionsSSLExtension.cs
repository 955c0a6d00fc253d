/*
 * Converts between a bit set of protocol versions and their two-byte wire pairs, where (3,4)
 * stands for TLS 1.3 down to (3,1) for TLS 1.0. With Server set, the data is one pair, and only
 * (3,4) is recognised. Otherwise the data is a one-byte length followed by pairs. Parsing ORs each
 * recognised pair into FVersions and takes the first one in the list as preferred. SetVersions
 * instead takes the highest enabled version. FVersions starts as TLS 1.2 plus TLS 1.3.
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

	public class TElSupportedVersionsSSLExtension : TElCustomSSLExtension
	{
		/// <summary>
		/// Each version is a single bit so versions can be ORed into FVersions. UNKNOWN (1) also
		/// serves as the "no preference" marker.
		/// </summary>
		private const short SB_PROTOCOL_VERSION_UNKNOWN = 1;
		private const short SB_PROTOCOL_VERSION_TLS10 = 4;
		private const short SB_PROTOCOL_VERSION_TLS11 = 8;
		private const short SB_PROTOCOL_VERSION_TLS12 = 16;
		private const short SB_PROTOCOL_VERSION_TLS13 = 32;
		private const int ED_CLIENT_HELLO = 1;

		protected internal short FVersions;
		protected internal short FPreferredVersion;
		
		protected internal override void SetExtensionType(int Value)
		{
		}
		
		protected internal override int GetExtensionType()
		{
			int result;

			result = 43;
			return result;
		}
		
		protected internal override void SetExtensionData(byte[] Value)
		{
			TElSupportedVersionsSSLExtension __self = this;
			int L;
			int i;
			short cur;
			// Both fields are reset after the base call, so input that is rejected below leaves
			// FVersions at 0 and the preference unknown.
			base.SetExtensionData(Value);
			__self.FVersions = 0;
			__self.FPreferredVersion = SB_PROTOCOL_VERSION_UNKNOWN;
			L = Value != null ? Value.Length : 0;
			if (__self.Server)
			{
				// Server form must be exactly two bytes. Any other length returns with the
				// preference still unknown.
				if (L != 2)
					return;
				if ((Value[0] == 3) && (Value[1] == 4))
					__self.FPreferredVersion = SB_PROTOCOL_VERSION_TLS13;
				else
					__self.FPreferredVersion = SB_PROTOCOL_VERSION_UNKNOWN;
				
			}
			else
			{
				if (L < 1)
					return;
				i = Value[0];
				// The leading byte must equal the number of bytes after it and must be even. For
				// example, [4,3,4,3,3] passes (4 = 5 - 1), but [3,3,4,3] fails.
				if ((i != L - 1) || ((i & 1) != 0))
					return;
				int tempFor = i;
				// i is a byte value, so tempFor is never negative and the loop steps i = 1, 3, ...
				// up to the length byte. Value[i+1] stays within bounds because the length byte
				// equals L - 1. Tracing [4,3,4,3,3]: i=1 gives TLS13 and i=3 gives TLS12, so
				// FVersions = 48 and the preference is TLS13.
				for (i = 1; (tempFor >= 0) ? i <= tempFor : i >= tempFor; i += (tempFor >= 0 ? 2 : -2))
				{
					if ((Value[i] == 3) && (Value[i + 1] == 4))
						cur = SB_PROTOCOL_VERSION_TLS13;
					else if ((Value[i] == 3) && (Value[i + 1] == 3))
						cur = SB_PROTOCOL_VERSION_TLS12;
					else if ((Value[i] == 3) && (Value[i + 1] == 2))
						cur = SB_PROTOCOL_VERSION_TLS11;
					else if ((Value[i] == 3) && (Value[i + 1] == 1))
						cur = SB_PROTOCOL_VERSION_TLS10;
					else
						cur = SB_PROTOCOL_VERSION_UNKNOWN;
					
					// Unrecognised pairs are skipped, and repeats only set a bit again. The
					// preference follows list order, not the highest version.
					if (cur != SB_PROTOCOL_VERSION_UNKNOWN)
					{
						__self.FVersions = (short)(__self.FVersions | cur);
						if (__self.FPreferredVersion == SB_PROTOCOL_VERSION_UNKNOWN)
							__self.FPreferredVersion = cur;
						
					}
				}
				
			}
			
		}
		
		protected internal override byte[] GetExtensionData()
		{
			byte[] result = null;
			TElSupportedVersionsSSLExtension __self = this;
			if (__self.Server)
			{
				// The server form always writes (3,4), whatever FVersions holds.
				SBUtils.__Global.SetLength(ref result, 2);
                result[0] = 3; result[1] = 4;
			}
			else
			{
				// Pairs are appended from highest to lowest version. With the default 48, the
				// output is [4,3,4,3,3], a one-byte length followed by two pairs.
				result = SBUtils.__Global.EmptyArray();
				if (__self.VersionEnabled(SB_PROTOCOL_VERSION_TLS13))
					result = SBBufferUtils.__Global.SBConcatArrays(result, (byte)3, (byte)4);
				if (__self.VersionEnabled(SB_PROTOCOL_VERSION_TLS12))
					result = SBBufferUtils.__Global.SBConcatArrays(result, (byte)3, (byte)3);
				if (__self.VersionEnabled(SB_PROTOCOL_VERSION_TLS11))
					result = SBBufferUtils.__Global.SBConcatArrays(result, (byte)3, (byte)2);
				if (__self.VersionEnabled(SB_PROTOCOL_VERSION_TLS10))
					result = SBBufferUtils.__Global.SBConcatArrays(result, (byte)3, (byte)1);
				result = SBBufferUtils.__Global.SBConcatArrays((byte)(result != null ? result.Length : 0), result);
			}
			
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

			result = false;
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

			result = ED_CLIENT_HELLO;
			return result;
		}
		
		protected internal bool VersionEnabled(short Ver)
		{
			bool result;

			// True only if every bit of Ver is set, so a mask of several versions needs all of
			// them. Ver = 0 returns true.
			result = (Ver & this.FVersions) == Ver;
			return result;
		}
		
		/// <summary>
		/// Unlike parsing, this sets the preference to the highest enabled version. For example, a
		/// value of 24 (TLS11 | TLS12) gives TLS12.
		/// </summary>
		protected internal void SetVersions(short Value)
		{
			TElSupportedVersionsSSLExtension __self = this;
			__self.FVersions = Value;
			if (__self.VersionEnabled(SB_PROTOCOL_VERSION_TLS13))
				__self.FPreferredVersion = SB_PROTOCOL_VERSION_TLS13;
			else if (__self.VersionEnabled(SB_PROTOCOL_VERSION_TLS12))
				__self.FPreferredVersion = SB_PROTOCOL_VERSION_TLS12;
			else if (__self.VersionEnabled(SB_PROTOCOL_VERSION_TLS11))
				__self.FPreferredVersion = SB_PROTOCOL_VERSION_TLS11;
			else if (__self.VersionEnabled(SB_PROTOCOL_VERSION_TLS10))
				__self.FPreferredVersion = SB_PROTOCOL_VERSION_TLS10;
			else
				__self.FPreferredVersion = SB_PROTOCOL_VERSION_UNKNOWN;
			
		}

		public TElSupportedVersionsSSLExtension() : base()
		{
			// The field is assigned directly rather than through SetVersions, so FPreferredVersion
			// keeps its default 0 until Versions is set or data is parsed.
			FVersions = (short)(SB_PROTOCOL_VERSION_TLS12 | SB_PROTOCOL_VERSION_TLS13);
		}
		
		public override void Destroy()
		{
			base.Destroy();
			
		}

		public override void Assign(TElCustomSSLExtension Source)
		{
			if (!(Source is TElSupportedVersionsSSLExtension))
				throw new EConvertError(@"Invalid object type");
			base.Assign(Source);
			// FVersions is assigned directly. FPreferredVersion is not copied from the source.
			FVersions = (Source as TElSupportedVersionsSSLExtension).FVersions;
		}
		
		public short Versions
		{
			get { return FVersions; }
			set 
			{ 	TElSupportedVersionsSSLExtension __self = this;
				__self.SetVersions(value);
			}
		}
		
		public short PreferredVersion
		{
			get { return FPreferredVersion; }
		}

	}
}
