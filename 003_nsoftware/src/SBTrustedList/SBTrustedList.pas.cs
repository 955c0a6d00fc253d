/*
 * Declares the callbacks and a status enum for a trusted-list manager. The callbacks report errors
 * and HTTP response codes, store and download list content by URL, and hook into XML signing
 * before, around and after it.
 */
using System.IO;
using System.Runtime.InteropServices.ComTypes;
using System.Security.Cryptography;
using SBUtils;
using SBHTTPConnector;
using SBConstants;
using SBArrayBuilder;
using SBCustomCertStorage;
using SBX509;
using SBXMLConsts;
using SBRandom;
using SBXMLCompilerTrustedList;
using SBXMLDefs;
using SBXMLWriter;
using SBXMLAuthors;
using SBBase64;
using SBConverter;
using SBXMLEvents;
using SBXMLParser;
using SBXMLUtils;
using SBXMLEventWriter;
using SBXMLReader;
using SBStringTree;
using SBStringUtils;
using SBXMLSecProcessor;
using SBXMLSec;
using SBXMLSig;
using SBXAdES;
using SBDateTime;
using System.Net.Sockets;

namespace SBTrustedList
{
//type
	public delegate void TSBTSLManagerErrorEvent(object Sender, int ErrorCode, string ErrorMsg);

	/// <summary>
	/// Carries only the numeric response code, with no message text.
	/// </summary>
	public delegate void TSBTSLManagerHTTPErrorEvent(object Sender, int ResponseCode);

	/// <summary>
	/// Storing and downloading share one shape: a URL paired with a Stream of the content.
	/// </summary>
	public delegate void TSBTSLManagerStoreTSLEvent(object Sender, string URL, Stream ContentStream);

	public delegate void TSBTSLManagerDownloadTSLEvent(object Sender, string URL, Stream ContentStream);

	/// <summary>
	/// Unknown is the first member, so it is the enum's default value.
	/// </summary>
	public enum TSBTSLXMLSignatureValidationStatus
    {
		Unknown,
		Valid,
		InvalidSignature,
		NoCertificate,
		InvalidReferenceDigest
	}

	/// <summary>
	/// The three signing hooks all receive the same TElXMLSigner and return nothing.
	/// </summary>
	public delegate void TSBTSLBeforeSignEvent(object Sender, TElXMLSigner Signer);

	public delegate void TSBTSLAfterSignEvent(object Sender, TElXMLSigner Signer);

	public delegate void TSBTSLPrepareSignatureEvent(object Sender, TElXMLSigner Signer);
} // namespace SBTrustedList
