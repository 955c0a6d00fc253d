/*
 * Declares the message-type enum and the callbacks shared by the WebSocket client and server:
 * hooks before a message is sent and after one arrives, binary and text chunks flagged Last,
 * connection close with a Remote flag, and pong.
 */
using System;
namespace SBWebSocketCommon
{
    public enum TSBMsgType
    {
        wmtNone = 0,
        wmtBinary = 1,
        wmtText = 2,
    }
    public delegate void TSBWSBeforeMsgSendEvent(object Sender, TElWebSocketMessage Msg);
    public delegate void TSBWSBinaryDataEvent(object Sender, byte[] Buffer, bool Last);
    public delegate void TSBWSCloseConnectionEvent(object Sender, bool Remote, Int32 CloseDescription);
    public delegate void TSBWSMsgReceivedEvent(object Sender, TElWebSocketMessage Msg);
    public delegate void TSBWSPongEvent(object Sender);
    public delegate void TSBWSTextDataEvent(object Sender, String Text, bool Last);
}
