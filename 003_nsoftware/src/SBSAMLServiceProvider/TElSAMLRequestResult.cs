/*
 * Pairs a parsed XML document with the SAML status response read from it, so a caller gets both as
 * one read-only result. The constructor stores the two references, and the properties return those
 * same objects.
 */
namespace SBSAMLServiceProvider
{
	using System.IO.Pipes;
	using SBUtils;
	using SBStrUtils;
	using SBEncoding;
	using SBRandom;
	using SBMD;
	using SBDSA;
	using SBMath;
	using SBBLAKE2;
	using SBSHA3;
	using SBAES;
	using SBDES;
	using SBPKCS12;
	using SBRSA;
	using SBConstants;
	using SBGOSTCommon;
	using SBOCSPCommon;
	using SBX509;
	using System.Runtime.Versioning;
	using SBASN1Tree;
	using SBPublicKeyCrypto;
	using SBWinCertStorage;
	using SBXMLDefs;
	using SBXMLSec;
	using SBXMLCore;
	using SBXMLEnc;
	using SBXMLSAMLCore;
	using SBXMLSAMLProtocol;

	/// <summary>
	/// Stores service provider acceptance result.
	/// </summary>
	public class TElSAMLRequestResult
	{
		/// <summary>
		/// Assigned in the constructor and exposed through Doc; no member of this class changes it
		/// afterwards.
		/// </summary>
		internal SBXMLCore.TElXMLDOMDocument FDoc;

		internal SBXMLSAMLProtocol.TElSAMLStatusResponseType FResponse;

		/// <summary>
		/// Stores both arguments as given, without checking either for null.
		/// </summary>
		public TElSAMLRequestResult(SBXMLCore.TElXMLDOMDocument Doc, SBXMLSAMLProtocol.TElSAMLStatusResponseType Response) : base()
		{
			this.FDoc = Doc;
			this.FResponse = Response;
		}

		/// <summary>
		/// Document, containing the request response.
		/// </summary>
		public SBXMLCore.TElXMLDOMDocument Doc
		{
			get
			{
				return this.FDoc;
			}
		}

		/// <summary>
		/// Response.
		/// </summary>
		public SBXMLSAMLProtocol.TElSAMLStatusResponseType Response
		{
			get
			{
				return this.FResponse;
			}
		}
	}
}
