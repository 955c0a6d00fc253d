/*
 * Parses raw HTTP request input for one server connection and hands each request to the
 * HttpServer. In line mode it collects header lines. A "GET" request line is forwarded at once as
 * a URL with an empty body. A Content-Length header followed by the blank line ending the headers
 * switches the connection to raw mode. The body is then gathered until the declared length arrives
 * and is forwarded with the URL "/".
 */
using System;
using System.Net.Sockets;

namespace CertificateTools
{
    internal class HttpConnection : SslConnection
    {
        /// <summary>
        /// True between the blank header line and the point where contentLength bytes have been
        /// collected. While it is true, input is not split into lines.
        /// </summary>
        private bool readingBody;
        private int contentLength;
        private HttpServer mk_HTTPServer;
        private TextBuffer bodyBuffer = new TextBuffer();
        private TextBuffer lineBuffer = new TextBuffer();

    
        internal HttpConnection(HttpServer server, Socket socket, Object syncRoot, String id) : base(server, socket, syncRoot, id)
        {
            mk_HTTPServer = server;
        }

        public void ProcessData(byte[] data, bool lineComplete)
        {
            if (readingBody)
            {
                bodyBuffer.Append(data);
                // The body is only complete once the accumulated bytes reach the declared length.
                // The contentLength > 0 guard stops an empty body from being dispatched.
                if (bodyBuffer.Length() >= contentLength && contentLength > 0)
                {
                    string requestBody = bodyBuffer.GetText();
                    bodyBuffer.Clear();
                    readingBody = false;
                    contentLength = 0;
                    // Line mode is restored before dispatch, so the next request's headers are
                    // read line by line again.
                    SetIsSingleLineMode(true);
                    mk_HTTPServer.Send(connectionId, "/", requestBody);
                }
            }
            else
            {
                lineBuffer.Append(data);
                // A partial line is kept in lineBuffer until the rest of it arrives.
                if (!lineComplete)
                {
                    return;
                }
                if (lineBuffer.StartsWith("GET "))
                {
                    // The line must have text after "GET " and a space at or after offset 5, as in
                    // "GET /cb?code=1 HTTP/1.1". A malformed GET line is dropped.
                    if (lineBuffer.Length() > 5 && lineBuffer.IndexOf(" ", 5) >= 0)
                    {
                        // Slice is given the offset just past "GET " and the position of the last
                        // space. The remaining text is forwarded as the request target.
                        lineBuffer.Slice(4, lineBuffer.LastIndexOf(" "));
                        mk_HTTPServer.Send(connectionId, lineBuffer.GetText(), "");
                    }
                    else
                    {
                        lineBuffer.Clear();
                        return;
                    }
                }
                if (lineBuffer.StartsWith("Content-Length:"))
                {
                    // Removes 16 characters: "Content-Length:" plus one space. For example,
                    // "Content-Length: 42" leaves "42", which is parsed as 42.
                    lineBuffer.RemoveFirst(16);
                    contentLength = lineBuffer.ToInt();
                }
                // An empty line ends the headers. Body mode starts only if a positive
                // Content-Length was seen first; otherwise the request is finished.
                if (lineBuffer.Length() == 0 && contentLength > 0)
                {
                    readingBody = true;
                    SetIsSingleLineMode(false);
                }
                lineBuffer.Clear();
            }
        }

    }
}
