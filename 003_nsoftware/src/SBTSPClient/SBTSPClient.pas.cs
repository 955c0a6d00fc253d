/*
 * Declares callbacks of a timestamp client. One produces a reply from a request stream, one runs
 * before signing, and one reports errors.
 */
using System.IO;
using System.Runtime.InteropServices.ComTypes;
using System.Security.Cryptography;
using SBUtils;
using SBTypes;
using SBMessages;
using SBHashFunction;
using SBRandom;
using SBX509;
using SBCRL;
using SBCustomCertStorage;
using SBConstants;
using SBPKCS7;
using SBOCSPCommon;
using SBOCSPClient;
using SBPDF;
using SBTSPCommon;
using System.Security.Cryptography.X509Certificates;
using System.Net.Sockets;

namespace SBTSPClient
{
//type
	public delegate void TSBTimestampNeededEvent(object Sender, Stream RequestStream, Stream ReplyStream, ref bool Succeeded);

	/// <summary>
	/// Signer is typed as object, so a handler must cast it to use it.
	/// </summary>
	public delegate void TSBTSPBeforeSignEvent(object Sender, object Signer);

	/// <summary>
	/// ResultCode, ServerResult and FailureInfo are separate ints, so client-side and
	/// server-reported failures arrive side by side.
	/// </summary>
	public delegate void TSBTSPErrorEvent(object Sender, int ResultCode, int ServerResult, int FailureInfo, string StatusString);

} // namespace SBTSPClient
