#if WACOMP
#define NEEDINTZ
#else
#if !WINOLD
#define NEEDINTZ
#endif
#endif
#if WINDOWS
using System.Runtime.CompilerServices;
using System.Runtime.ConstrainedExecution;
#else
#endif

using System;
#if WACOMP
using SBStorage;
#endif
#if !NETCOMPACT
using System.Runtime.InteropServices.ComTypes;
#endif
using System.Security.Cryptography;

using SBConstants;
using SBSocket;
using SBUtils;
using System.Security.Cryptography.X509Certificates;
using System.Net.Sockets;

namespace SBTCPServer
{
//type
	public delegate void TSBTCPServerListeningStartedEvent(object Sender, string Host, int Port);

	public delegate void TSBTCPServerListeningStoppedEvent(object Sender, string Host, int Port);

	public delegate void TSBTCPServerAcceptEvent(object Sender, TElSocket NewSocket, ref bool Accept);

	public delegate void TSBTCPServerInternalExceptionEvent(object Sender, Exception Ex);

	public delegate void TSBTCPServerDisconnectEvent(object Sender);

	public static class __Global
	{
	//const
		public const string SUnsupportedFunction = "Unsupported";
		public const string SFailedBindSocket = "Failed to bind a server socket {0}:{1} (error {2})";
		public const string SFailedListenSocket = "Failed to listen on the socket {0}:{1} (error {2})";
	//end
	}
} // namespace SBTCPServer
