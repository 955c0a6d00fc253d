/*
 * Holds the WebSocket server's error text for a wrong control type.
 */
namespace SBWebSocketServer
{
    public static class __Global
    {
        public const string SWrongControl = "Wrong control type. Must be an instance of TElSSLServer.";
    }
}
