/*
 * Declares the two hooks a timestamp server raises around signing.
 */
using System.Runtime.InteropServices.ComTypes;
using System.Security.Cryptography;
using SBUtils;
using SBArrayBuilder;
using SBMessages;
using SBConverter;
using SBTPParser;
using SBX509;
using SBPKCS7;
using SBRandom;
using SBASN1Tree;
using SBASN1;
using SBPolicy;
using SBCMS;
using SBCustomCertStorage;
using SBTSPCommon;
using SBHashFunction;
using SBTypes;
using System.Net.Sockets;
using SBStringList;
using SBStringUtils;
using SBSockets;

namespace SBTSPServer
{
	/// <summary>
	/// The before and after hooks share the same signature, receiving the signed CMS message.
	/// </summary>
	public delegate void TSBTSPServerBeforeSignEvent(object Sender, TElSignedCMSMessage CMS);

	public delegate void TSBTSPServerAfterSignEvent(object Sender, TElSignedCMSMessage CMS);

} // namespace SBTSPServer
