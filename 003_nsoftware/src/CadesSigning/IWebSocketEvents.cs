/*
 * Extends IClientCertEvents with connect, disconnect, keep-alive, and text or binary data events
 * flagged by Last.
 */
using System;

namespace CadesSigning
{
    public interface IWebSocketEvents : IClientCertEvents
    {

        void FireKeepAliveResponse();

        void FireTextData(string Text, bool Last);

        void FireBinaryData(byte[] Buffer, bool Last);


        void FireConnect();

        void FireDisconnect();
    }

};
