/*
 * Builds and parses the byte and text messages that open a tunnel through a proxy: an HTTP CONNECT
 * exchange with an authentication retry, SOCKS4 and SOCKS4a connect requests, and SOCKS5 greeting,
 * login, CONNECT and BIND messages. Every outgoing message is handed to OnHandshakeDataAsync.
 * Incoming HTTP proxy lines are fed through lineReader and handled by a state machine in
 * ProcessConnectResponseAsync, whose progress is kept in pendingStep between calls. The methods
 * share serverName, targetPort, bindHost, bindPort and pendingPrefix, so a SOCKS5 address reply is
 * applied to bind or target fields depending on what earlier calls left in them.
 */
using System;
using System.Text;
using System.Threading.Tasks;

namespace Records
{
    internal partial class ChatSession : ClientBase, IClient
    {
        public async Task ProcessConnectResponseAsync(byte[] buffer, bool eof)
        {
            string msg = "";
            int stindex = 0;
            int mindex = 0;
            string status = "";
            string description = "";
            int statusCode;

            // Every incoming chunk is queued before any check, so data that arrives before an
            // early return is not lost.
            lineReader.Q(buffer);

            // Unless this is the end of input, the call stops here whenever the state's s() check
            // holds, and nothing is parsed.
            if (!eof && ((ConnectionBase)state).s())
                return;

            // The step is read once, so each call handles only the stage that was pending when it
            // began; changes to pendingStep take effect on the next call. The one exception is the
            // jump from headers to body skipping below.
            int step = pendingStep;
            if (step == 1)
            {
                // receive status line
                msg = lineReader.K();
                // For "HTTP/1.0 407 Proxy Authentication Required", stindex is 8 and mindex is 12,
                // so status comes out as "407" and description as "Proxy Authentication Required".
                stindex = msg.IndexOf(" ", StringComparison.Ordinal);
                mindex = msg.IndexOf(" ", stindex + 1, StringComparison.Ordinal);
                status = TextHelper.K(msg, stindex + 1, mindex);
                description = TextHelper.Tp(msg, mindex + 1);
                statusCode = int.Parse(status.Trim());
                // A 2xx reply needs no authentication and goes straight to step 5. A 401 or 407
                // goes on to read headers in step 2. Any other code ends the handshake with error
                // 118.
                if ((statusCode == 401) || (statusCode == 407) || (status[0] == '2'))
                {
                    lineReader.M();
                    pendingStep = (status[0] == '2') ? 5 : 2;
                }
                else
                {
                    await NegotiateNtlmAsync(false, false);
                    ReportFailure(118, msg);
                    string error = "Firewall error while attempting NTLM authentication. Expected 401 or 407 but got: " + statusCode.ToString() + " " + description;
                    throw new TlsException(118, error);
                }
            }
            if (step == 2)
            {
                // receive headers
                msg = lineReader.K();
                string hname = HeaderParser.n(msg);
                string hvalue = HeaderParser.s(msg);
                if (TextHelper.TF(hname, "Content-Length"))
                {
                    contentLength = int.Parse(hvalue.Trim());
                    bytesRead = 0;
                }
                else if (TextHelper.TF(hname, "Proxy-Authenticate"))
                {
                    // The challenge data follows the scheme name and one space. It is passed to
                    // options.p only when something comes after that space.
                    string ntlmString = GetAuthScheme();
                    if (hvalue.Length > ntlmString.Length + 1)
                        options.p(TextHelper.Tp(hvalue, ntlmString.Length + 1));
                    ntlmString = null;
                }
                else if (TextHelper.TF(hname, "Transfer-Encoding"))
                {
                    if ((hvalue.Length > 0) && (TextHelper.TF(hvalue, "Chunked")))
                    {
                        isChunked = true;
                    }
                }
                // End of input with an empty buffer ends the header block. Chunked bodies go next
                // to step 6 to read a chunk size; other bodies go to step 3.
                if ((eof) && (buffer.Length == 0))
                {
                    pendingStep = (isChunked) ? 6 : 3;
                    if (pendingStep == 3)
                    {
                        state.T(EmptyArrays.ContentLength);
                        state.X(false);
                    }
                }
                lineReader.M();
                // With no body, step 3 runs in this same call, so the authenticated CONNECT is
                // sent at once instead of waiting for more data.
                if ((pendingStep == 3) && (contentLength == 0))
                    step = 3;
            }
            if (step == 3)
            {
                // skip body data
                bytesRead += lineReader.p();
                lineReader.M();
                if (bytesRead >= contentLength)
                {
                    state.T(EmptyArrays.UntilClose);
                    state.X(true);
                    // With a chunked body, a non-zero chunk leads back to step 6 for the next size
                    // line. A chunk of size 0 ends the body and the second CONNECT is sent.
                    if ((isChunked) && (contentLength > 0))
                    {
                        pendingStep = 6;
                    }
                    else
                    {
                        // issue a second CONNECT
                        string tempString = GenerateAuthToken(GetAuthScheme(), authInfo.U(), authInfo.V(), GetTargetHost(), options.K());
                        string connectString = "CONNECT " + GetTargetHost() + ":" + GetTargetPort().ToString() + " HTTP/1.0\r\nProxy-Authorization: " + GetAuthScheme() + " " + tempString + "\r\nProxy-Connection: Keep-Alive\r\n" + BuildUserAgentHeader() + "\r\n";
                        await OnHandshakeDataAsync(TextHelper.ToBytes(connectString));
                        isChunked = false;
                        // The counters are cleared so they cannot carry over into the reply to the
                        // second CONNECT.
                        bytesRead = contentLength = 0;
                        pendingStep = 4;
                        tempString = null;
                        connectString = null;
                    }
                }
            }
            if (step == 6)
            {
                // chunking
                if (lineReader.p() > 0)
                {
                    // The chunk size line is hexadecimal, so "1a" gives a contentLength of 26.
                    contentLength = int.Parse(lineReader.K().Trim(), System.Globalization.NumberStyles.HexNumber);
                    bytesRead = 0;
                    pendingStep = 3;
                    state.T(EmptyArrays.ContentLength);
                    state.X(false);
                }
                lineReader.M();
            }
            if (step == 4)
            {
                // final status line
                msg = lineReader.K();
                stindex = msg.IndexOf(" ", StringComparison.Ordinal);
                mindex = msg.IndexOf(" ", stindex + 1, StringComparison.Ordinal);
                status = TextHelper.K(msg, stindex + 1, mindex);
                description = TextHelper.Tp(msg, mindex + 1);
                // After authenticating, only a status beginning with '2' is accepted; 401 or 407
                // no longer pass here.
                if (status[0] != '2')
                {
                    await NegotiateNtlmAsync(false, false);
                    ReportFailure(118, options.K());
                    string error = "Firewall error after NTLM authentication. Expected a status code beginning with 2 but got: " + status + " " + description;
                    throw new TlsException(118, error);
                }

                lineReader.M();
                pendingStep = 5;
            }
            if (step == 5)
            {
                lineReader.M();
                // connect has succeeded
                if ((eof) && (buffer.Length == 0))
                {
                    // The reader settings saved before the exchange are put back before tunnelling
                    // continues.
                    state.X(savedMode);
                    state.T(savedEol);
                    await NegotiateCipherAsync();
                }
            }
        }

        public async Task SendSocks4ConnectAsync()
        {
            byte[] address;
            byte[] tunserver;
            byte[] buffer;
            // The code checks for a leading byte of 1 and copies the four bytes after it as the
            // IPv4 address. Any other block makes the code resolve the name and build the block
            // again.
            address = BuildAddressBlock(serverName);
            if (address[0] != 1)
            {
                try
                {
                    serverName = AddressResolver.X(serverName, GetFallbackAddress());
                    address = BuildAddressBlock(serverName);
                }
                catch (Exception)
                {
                    // A failure in resolution or in the rebuild is reported as error 118.
                    throw new TlsException(118, "Firewall error. Only resolved ip addresses are accepted.");
                }
            }
            tunserver = TextHelper.ToBytes(authInfo.U());
            // The 9 extra bytes are the 8-byte header (version, command, two port bytes, four
            // address bytes) and the terminating zero after the user id.
            buffer = new byte[tunserver.Length + 9];
            buffer[0] = 4;
            buffer[1] = 1;
            // The port is stored high byte first. For example, 8080 gives 0x1F then 0x90.
            buffer[2] = (byte)(targetPort >> 8);
            buffer[3] = (byte)(targetPort & 0xff);
            Array.Copy(address, 1, buffer, 4, 4);
            Array.Copy(tunserver, 0, buffer, 8, tunserver.Length);
            buffer[buffer.Length - 1] = 0;
            await OnHandshakeDataAsync(buffer);
        }

        public async Task SendFinishedAsync()
        {
            byte[] buffer = BuildAddressBlock(serverName);
            int bufLen = buffer.Length;
            // The 5 extra bytes are version, command, a reserved zero and the two port bytes
            // around the address block.
            byte[] greeting = new byte[bufLen + 5];
            greeting[0] = 5;
            greeting[1] = 1;
            greeting[2] = 0;
            Array.Copy(buffer, 0, greeting, 3, bufLen);
            greeting[3 + bufLen] = (byte)(targetPort >> 8);
            greeting[4 + bufLen] = (byte)(targetPort & 0xff);
            await OnHandshakeDataAsync(greeting);
        }

        public async Task ReceiveFinishedAsync()
        {
            byte[] buffer = BuildAddressBlock("");
            int bufLen = buffer.Length;
            byte[] greeting = new byte[bufLen + 5];
            greeting[0] = 5;
            // Command 2 is a BIND request. It is sent with an address block built from an empty
            // name and port 0.
            greeting[1] = 2;
            greeting[2] = 0;
            Array.Copy(buffer, 0, greeting, 3, bufLen);
            greeting[3 + bufLen] = 0;
            greeting[4 + bufLen] = 0;
            await OnHandshakeDataAsync(greeting);
        }

        public async Task NegotiateCipherAsync()
        {
            byte[] tunserver = TextHelper.ToBytes(authInfo.U());
            byte[] buffer = TextHelper.ToBytes(serverName);
            int bufferLen = buffer.Length;
            // The length is an 8-byte header, the user id with its zero, then the host name with
            // its zero. User "u" and host "abc" give 8 + 1 + 1 + 3 + 1 = 14 bytes.
            byte[] greeting = new byte[8 + tunserver.Length + 1 + bufferLen + 1];
            greeting[0] = 4;
            greeting[1] = 1;
            greeting[2] = (byte)(targetPort >> 8);
            greeting[3] = (byte)(targetPort & 0xff);
            greeting[4] = greeting[5] = greeting[6] = 0;
            greeting[7] = 1;
            Array.Copy(tunserver, 0, greeting, 8, tunserver.Length);
            greeting[8 + tunserver.Length] = 0;
            Array.Copy(buffer, 0, greeting, 9 + tunserver.Length, bufferLen);
            greeting[greeting.Length - 1] = 0;
            await OnHandshakeDataAsync(greeting);
        }

        public async Task StartSocks5RequestAsync()
        {
            pendingPrefix = null;
            state.s(5);
            // In the keepPrefix case the bind and target fields are cleared. The first address
            // reply is then stored as the bind address, because ProcessAddressReplyAsync checks
            // for an empty bindHost.
            if (keepPrefix)
            {
                bindHost = "";
                bindPort = 0;
                serverName = "";
                targetPort = 0;
                await ReceiveFinishedAsync();
            }
            else
            {
                await SendFinishedAsync();
            }
        }

        async Task ReceiveRecordAsync(byte[] reply, bool flag)
        {
            // 90 is the SOCKS4 code for a granted request. Other codes are turned into text
            // through replyMessages, indexed from 90. A code outside that table falls back to
            // "<not known>".
            if (reply[1] != 90)
            {
                string dip;
                try
                {
                    dip = reply[1] + ": " + replyMessages[reply[1] - 90];
                }
                catch (Exception)
                {
                    dip = reply[1] + ": <not known>";
                }
                throw new TlsException(118, "Firewall error. " + dip + ".");
            }
            else
            {
                await NegotiateCipherAsync();
            }
        }

        async Task ProcessAddressReplyAsync(byte[] data)
        {
            int i;
            int port;
            // With no address prefix pending, there is no address reply to decode, and the code
            // moves straight on to NegotiateCipherAsync.
            if ((Object)pendingPrefix == null)
            {
                await NegotiateCipherAsync();
                return;
            }
            try
            {
                if (pendingPrefix.EndsWith(".", StringComparison.Ordinal))
                {
                    i = 3;
                    pendingPrefix = pendingPrefix + data[0] + "." + data[1] + "." + data[2];
                }
                else if (pendingPrefix.Length == 0)
                {
                    // An empty prefix means data holds a host name followed by two port bytes.
                    i = data.Length - 2;
                    pendingPrefix = TextHelper.g(data, 0, i);
                }
                else
                {
                    // Otherwise 15 more address bytes are appended, joined by ':', and the port
                    // begins at data[15].
                    for (i = 0; i < 15; i++)
                    {
                        pendingPrefix += TextHelper.UA(data[i]);
                        if (i < 14)
                            pendingPrefix += ":";
                    }
                }
                port = ((data[i] & 0xff) << 8) | (data[i + 1] & 0xff);
            }
            catch (Exception)
            {
                // Any indexing failure from a reply that is too short is reported with the raw
                // address text.
                throw new TlsException(118, "Firewall error. " + TextHelper.UJ(rawAddress) + ".");
            }
            // The first reply fills the empty bind fields and sets pendingStep to 3. A later reply
            // sets the target and continues the handshake.
            if (bindHost.Length == 0)
            {
                bindHost = pendingPrefix;
                bindPort = port;
                pendingStep = 3;
            }
            else
            {
                serverName = pendingPrefix;
                targetPort = port;
                await NegotiateCipherAsync();
            }
            pendingPrefix = null;
        }

        async Task SendSocks5GreetingAsync()
        {
            // Version 5 with two methods offered: 0 (no authentication) and 2 (user name and
            // password).
            byte[] greeting = new byte[] { 5, 2, 0, 2 };
            await OnHandshakeDataAsync(greeting);
        }

        async Task SendSocks5AuthAsync()
        {
            byte[] userBytes = TextHelper.ToBytes(authInfo.U());
            byte[] passwordBytes = TextHelper.ToBytes(authInfo.V());
            // The login message is a version byte of 1, then each of the user name and password
            // with a one-byte length in front.
            byte[] authRequest = new byte[3 + userBytes.Length + passwordBytes.Length];
            authRequest[0] = 1;
            authRequest[1] = (byte)userBytes.Length;
            Array.Copy(userBytes, 0, authRequest, 2, userBytes.Length);
            authRequest[2 + userBytes.Length] = (byte)passwordBytes.Length;
            Array.Copy(passwordBytes, 0, authRequest, 3 + userBytes.Length, passwordBytes.Length);
            await OnHandshakeDataAsync(authRequest);
        }
    }
}
