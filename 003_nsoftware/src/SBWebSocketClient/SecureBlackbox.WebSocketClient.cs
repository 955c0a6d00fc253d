/*
 * Holds the WebSocket client's fixed error texts for a wrong control type and an unsupported
 * server-requested protocol.
 */
namespace SBWebSocketClient
{
    public static class __Global
    {
        public const string SWrongControl = "Wrong control type. Must be an instance of TElSSLClient.";
        public const string SOptionNotFound = "Server requested unsupported protocol or extension";
    }
}
