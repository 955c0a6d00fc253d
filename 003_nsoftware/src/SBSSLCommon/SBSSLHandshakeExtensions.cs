/*
 * Defines two TLS handshake extensions: ALPN, which carries application protocol names, and OID
 * filters, which carries OID and value pairs. Each class overrides the base extension hooks to
 * report a fixed type code, TLS version support and TLS 1.3 message placement, and serializes its
 * list into the extension body. Each class owns one list object. The constructor creates it, Clear
 * empties it, Destroy frees it, and Assign copies into it after rejecting sources of any other
 * class.
 */
using SBBaseClasses;
using SBBufferUtils;
using SBConstants;
using SBLists;
using SBRDN;
using SBSSLConstants;
using SBTypes;

/*
 * 	This unit contains definitions of various SSL handshake extensions
 */

namespace SBSSLCommon
{
	///
	/// Represents the Application Layer Protocol Negotiation extension data (ALPN).
	///
	public class TElAppLayerProtocolNegotiationSSLExtension : TElCustomSSLExtension
	{
		// https://tools.ietf.org/html/rfc7301
		// struct {
		//     select (Handshake.msg_type) {
		//         case client_hello:
		//		    opaque ProtocolName<1..2^8-1>;
		//
		//          struct {
		//              ProtocolName protocol_name_list<2..2^16-1>
		//          } ProtocolNameList;
		//
		//       case server_hello:
		//          ProtocolName selected_protocol;
		//    };
		// } ProtocolNameList;
		//

		protected internal TElByteArrayList FProtocolList;

		/// <summary>
		/// The type code is fixed, so assigned values are ignored.
		/// </summary>
		protected internal override void SetExtensionType(int Value)
		{

		}

		protected internal override int GetExtensionType()
		{
			// 0x10 is 16, the ALPN extension code point.
			int result = 0x10;
			return result;
		}

		protected internal override byte[] GetExtensionData()
		{
			byte[] ext = new byte[] { };

			// The buffer starts empty, so an empty protocol list serializes to just the two length
			// bytes 00 00.
			SBUtils.__Global.SetLength(ref ext, 0);

			for (int i = 0; i <= FProtocolList.Count - 1; i++)
			{
				// Each name gets a one-byte length prefix, so "h2" becomes 02 68 32.
				byte[] Protocol = SBBufferUtils.__Global.SBConcatArrays((byte)(((FProtocolList[i]) != null) ? ((FProtocolList[i]).Length) : (0)), FProtocolList[i]);
				ext = SBBufferUtils.__Global.SBConcatArrays(ext, Protocol);
			}

			int Length = (((ext) != null) ? ((ext).Length) : (0));
			// Prepends the total list length as two bytes, high byte first. For "h2" and
			// "http/1.1", the entries take 3 + 9 = 12 bytes, so the body starts 00 0C.
			ext = SBBufferUtils.__Global.SBConcatArrays((byte)(Length >> 8 & 0xFF), (byte)(Length & 0xFF), ext);


			return ext;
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
			TSBSSLExtensionDisposition result = TSBSSLExtensionDisposition.tedClientHello;
			return result;
		}

		protected internal override int GetTLS13SupportedDispositions()
		{
			int result = 5;
			return result;
		}

		public TElAppLayerProtocolNegotiationSSLExtension() : base()
		{
			FProtocolList = new TElByteArrayList();
		}

		/// <summary>
		/// FreeAndNil takes an object reference, so the field goes through a local and ends up
		/// holding its result before the base class is destroyed.
		/// </summary>
		public override void Destroy()
		{
			object o = FProtocolList;
			SBUtils.__Global.FreeAndNil(ref o);
			FProtocolList = (TElByteArrayList)o;

			base.Destroy();
		}

		public override void Clear()
		{
			base.Clear();
			FProtocolList.Clear();
		}

		public override void Assign(TElCustomSSLExtension Source)
		{
			if (!(Source is TElAppLayerProtocolNegotiationSSLExtension))
				throw new EConvertError("Invalid object type");
			base.Assign(Source);
			// Clearing before Assign makes the result equal to the source list rather than an
			// extension of the current one.
			FProtocolList.Clear();
			FProtocolList.Assign(((TElAppLayerProtocolNegotiationSSLExtension)Source).ProtocolList);
		}
		public TElByteArrayList ProtocolList
		{
			get
			{
				return FProtocolList;
			}
		}
	}

	///
	/// Represents the OID filters extension.
	///
	public class TElOIDFiltersSSLExtension : TElCustomSSLExtension
	{
		protected internal TElRelativeDistinguishedName FFilters;

		protected internal override void SetExtensionType(int Value)
		{

		}

		protected internal override int GetExtensionType()
		{
			// 0x30 is 48, the TLS 1.3 oid_filters code point.
			int result = 0x30;
			return result;
		}

		protected internal override byte[] GetExtensionData()
		{
			byte[] ext = new byte[] { };
			int Length = 0;

			SBUtils.__Global.SetLength(ref ext, 0);

			// Each entry is written as one OID-length byte, the OID bytes, a two-byte high-first
			// value length, then the value bytes.
			for (int i = 0; i <= FFilters.Count - 1; i++)
			{
				Length = (((FFilters[i]) != null) ? ((FFilters[i]).Length) : (0));
				byte[] namePart = SBBufferUtils.__Global.SBConcatArrays((byte)(Length >> 8 & 0xFF), (byte)(Length & 0xFF), FFilters[i]);
				// For example, a 3-byte OID with a 5-byte value adds 1 + 3 + 2 + 5 = 11 bytes.
				ext = SBBufferUtils.__Global.SBConcatArrays(ext, SBBufferUtils.__Global.SBConcatArrays((byte)(((FFilters.get_OIDs(i)) != null) ? ((FFilters.get_OIDs(i)).Length) : (0)), FFilters.get_OIDs(i), namePart));
			}

			Length = (((ext) != null) ? ((ext).Length) : (0));
			// Prefixes the whole filter list with its own two-byte length, high byte first. An
			// empty filter set gives 00 00.
			ext = SBBufferUtils.__Global.SBConcatArrays((byte)(Length >> 8 & 0xFF), (byte)(Length & 0xFF), ext);

			return ext;
		}

		protected internal override bool GetSupportedByTLS10()
		{
			// The extension is reported as unsupported before TLS 1.3 and is placed in
			// CertificateRequest below.
			bool result = false;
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
			TSBSSLExtensionDisposition result = TSBSSLExtensionDisposition.tedCertificateRequest;
			return result;
		}

		protected internal override int GetTLS13SupportedDispositions()
		{
			int result = 16;
			return result;
		}

		public TElOIDFiltersSSLExtension() : base()
		{
			FFilters = new TElRelativeDistinguishedName();
		}

		public override void Destroy()
		{
			object o = FFilters;
			SBUtils.__Global.FreeAndNil(ref o);
			FFilters = (TElRelativeDistinguishedName)o;

			base.Destroy();
		}

		public override void Clear()
		{
			base.Clear();
			FFilters.Clear();
		}

		public override void Assign(TElCustomSSLExtension Source)
		{
			if (!(Source is TElOIDFiltersSSLExtension))
				throw new EConvertError("Invalid object type");
			base.Assign(Source);
			FFilters.Clear();
			// This reads the source's field directly; the Filters property returns the same
			// object.
			FFilters.Assign(((TElOIDFiltersSSLExtension)Source).FFilters);
		}
		public TElRelativeDistinguishedName Filters
		{
			get
			{
				return FFilters;
			}
		}
	} // class TElOIDFiltersSSLExtension


}
