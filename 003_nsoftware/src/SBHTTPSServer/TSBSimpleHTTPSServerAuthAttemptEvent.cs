/*
 * Declares an authentication-attempt callback; the handler returns its decision by writing the ref
 * Allow parameter.
 */
using System;

namespace SBHTTPSServer
{
	public delegate void TSBSimpleHTTPSServerAuthAttemptEvent(Object Sender, Int64 ConnectionId, String HTTPMethod, String URI, String AuthMethod, String Username, String Password, ref bool Allow);
}
