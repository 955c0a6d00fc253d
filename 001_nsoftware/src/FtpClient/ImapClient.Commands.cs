/*
 * Sends tagged IMAP commands, routes the server's replies to handlers, and streams message headers
 * and body data out while raising progress and chunk events. HasCapabilityAsync fills the cached
 * Capabilities string on first use by issuing CAPABILITY. SendCommandCoreAsync builds and sends
 * each command line, then reads responses until the tagged reply. ProcessHeaderLinesAsync and
 * WriteBodyChunkAsync write header lines and decoded body data to the data output, or to
 * OutputBuffer when not connected. IdleState and CommandContext are shared mode fields; the code
 * swaps them temporarily and restores them in finally blocks, so later response handling sees the
 * original mode even after an exception.
 */
using System;
using System.Threading.Tasks;
using FtpLogging;

namespace FtpClient
{
    internal partial class ImapClient : ImapSessionBase
    {
        /// <summary>
        /// Checks whether keyword is a whole space-delimited token in Capabilities, fetching the
        /// capabilities first if the cache is empty. Matching is ordinal and case-sensitive, and
        /// needs a space before the token: in "* CAPABILITY IMAP4rev1 IDLE", "IDLE" matches through
        /// EndsWith and "IMAP4rev1" through Contains, but "IMAP" does not match.
        /// </summary>
        private async Task<bool> HasCapabilityAsync(string keyword)
        {
            if (Capabilities.Length == 0)
            {
                if (IdleState == 0)
                {
                    await ExecuteStateAsync(CapabilityState);
                }
                else
                {
                    // While another mode is active, the command is sent directly and IdleState is
                    // switched to CapabilityState only for its duration, so the response loop
                    // handles the reply in capability mode.
                    int savedMode = IdleState;
                    IdleState = CapabilityState;
                    try
                    {
                        await SendSimpleCommandAsync("CAPABILITY");
                    }
                    finally
                    {
                        IdleState = savedMode;
                    }
                }
            }

            // Contains finds a token in the middle of the list; EndsWith covers the last token,
            // which has no trailing space.
            bool result = Capabilities.Contains(string.Concat(" ", keyword, " ")) || Capabilities.EndsWith(string.Concat(" ", keyword), StringComparison.Ordinal);

            return result;
        }

        /// <summary>
        /// Null, blank or "NIL" text is ignored. Otherwise each unfolded line raises OnHeader, and
        /// while open and connected it is also written with CRLF and reported as a literal chunk of
        /// part 1.
        /// </summary>
        private async Task ProcessHeaderLinesAsync(string text)
        {
            if (text != null && text.Trim().Length > 0 && !text.Trim().Equals("NIL"))
            {
                int offset = 0;

                if (IsOpen && IsConnected())
                {
                    // The expected total is the raw text length plus 4, while the offsets reported
                    // below count each unfolded line plus 2 and a final 2.
                    Parts[1].TotalLength = text.Length + 4;
                    ReportProgress(1);
                }

                // Unfolding joins continuation lines first, so each array element is one logical
                // header.
                string unfolded = StringUtil.Unfold(text);
                string[] lines = StringUtil.Split(unfolded, "\r\n");

                for (int i = 0; i < lines.Length; i++)
                {
                    if (IsOpen && IsConnected())
                    {
                        try
                        {
                            await WriteDataAsync(StringUtil.GetBytes(lines[i], CharsetEncoder.GetEncoding()), Defaults.CrLf);
                        }
                        catch (OAuthException ex)
                        {
                            RecordError(ex);
                            NotifyError(ex);
                        }

                        // Offsets count characters, not encoded bytes. Two lines "A: b" and "C: d"
                        // report offsets 6 and 12, and the closing CRLF brings the total to 14.
                        offset += lines[i].Length + 2;
                        ReportLiteralChunk(1, offset, lines[i] + "\r\n");
                    }

                    string name = string.Empty;
                    string value = lines[i];

                    // Empty lines and lines starting with whitespace keep an empty name and the
                    // whole line as value. "Subject: Hi" gives name "Subject" and value " Hi",
                    // with the leading space kept.
                    if (lines[i].Length > 0 && !char.IsWhiteSpace(lines[i][0]))
                    {
                        int colon = lines[i].IndexOf(":", StringComparison.Ordinal);
                        if (colon > 0)
                        {
                            name = StringUtil.Substring(value, 0, colon);
                            value = StringUtil.SubstringFrom(value, colon + 1);
                        }
                        else if (colon == 0 && AllowEmptyHeaderName)
                        {
                            // With a colon in the first position and AllowEmptyHeaderName set, the
                            // text after the colon becomes the name and the value is empty, so ":
                            // X" gives name "X". Without the flag, the name stays empty and the
                            // value is the whole line.
                            name = StringUtil.SubstringFrom(value, colon + 1).Trim();
                            value = string.Empty;
                        }
                    }

                    string decoded = DecodeHeaderValue(value);

                    // The last argument is true when decoding changed nothing beyond trimming.
                    OnHeader(name, decoded, decoded.Equals(value.Trim()));
                }

                if (IsOpen && IsConnected())
                {
                    try
                    {
                        // A blank line closes the header block before the end of part 1 is
                        // reported.
                        await WriteDataAsync(Defaults.Empty, Defaults.CrLf);
                    }
                    catch (OAuthException ex)
                    {
                        RecordError(ex);
                        NotifyError(ex);
                    }

                    offset += 2;
                    ReportLiteralChunk(1, offset, "\r\n");
                    ReportLiteralEnd(1);
                }
            }
        }

        /// <summary>
        /// Leftover characters held in decoder from the previous call are prepended to body and the
        /// decoder is cleared, so base64 groups split across calls are decoded whole.
        /// </summary>
        private async Task WriteBodyChunkAsync(ByteCollector decoder, string body, int index)
        {
            if (decoder != null && decoder.GetCount() > 0)
            {
                body = decoder.GetString() + body;
                decoder.Clear();
            }

            byte[] data = null;

            bool appendLineBreak = true;
            try
            {
                string encoding = string.Empty;
                // With UseIdle in part-fetch mode, PartEncoding is used if present; otherwise with
                // UseIdle, LastTag is used. Without UseIdle the encoding stays empty and the body
                // is written as charset-encoded text.
                if (UseIdle && IdleState == PartFetchState) encoding = HasPartEncoding ? PartEncoding : string.Empty;
                else if (UseIdle) encoding = LastTag;

                if (encoding != null && encoding.Length > 0)
                {
                    if (StringUtil.EqualsIgnoreCase(encoding, "base64"))
                    {
                        // Base64 decodes in 4-character groups. A 10-character body keeps its last
                        // 2 characters in decoder for the next call and decodes the first 8.
                        // Without a decoder, the whole body is decoded as it is.
                        if (decoder != null && body.Length % 4 != 0)
                        {
                            int remainder = body.Length % 4;
                            decoder.Append(StringUtil.SubstringFrom(body, body.Length - remainder));
                            body = StringUtil.Substring(body, 0, body.Length - remainder);
                        }

                        data = DecodeBody(1, body);
                        // Decoded base64 bytes get no CRLF, since line breaks are not part of the
                        // decoded data.
                        appendLineBreak = false;
                    }
                    else if (StringUtil.EqualsIgnoreCase(encoding, "quoted-printable"))
                    {
                        data = DecodeBody(2, body);
                        // A trailing "=" is a quoted-printable soft break, so the next line
                        // continues this one and no CRLF is added.
                        appendLineBreak = !body.EndsWith("=", StringComparison.Ordinal);
                    }
                    else if (!StringUtil.EqualsIgnoreCase(encoding, "7bit") && !StringUtil.EqualsIgnoreCase(encoding, "8bit") && !StringUtil.EqualsIgnoreCase(encoding, "binary"))
                    {
                        // Unknown encodings only raise a warning and fall through to plain text
                        // bytes.
                        Warn(UnknownEncodingWarning, "Unknown content encoding \"" + encoding + "\".");
                    }
                }
            }
            catch (OAuthException ex)
            {
                NotifyError(ex);
                RecordError(ex);
                // A decoding error returns without writing data or reporting a chunk.
                return;
            }

            // Data is still null for empty, 7bit, 8bit, binary or unknown encodings, so the text
            // is encoded with the current charset.
            if (data == null) data = CharsetEncoder.GetBytes(body);
            if (appendLineBreak)
            {
                byte[] extended = new byte[data.Length + 2];
                System.Array.Copy(data, 0, extended, 0, data.Length);
                System.Array.Copy(Defaults.CrLf, 0, extended, data.Length, 2);
                data = extended;
                // The CRLF is also added to body so the reported chunk matches the bytes written.
                body += "\r\n";
            }

            if (IsConnected())
            {
                try
                {
                    await WriteDataAsync(data, Defaults.Empty);
                }
                catch (OAuthException ex)
                {
                    RecordError(ex);
                    NotifyError(ex);
                }
            }
            else
            {
                OutputBuffer.Write(data);
            }

            // index is reported as given; this method does not track offsets itself.
            ReportLiteralChunk(1, index, body);
        }

        /// <summary>
        /// Runs state 5 when variant is 1 and state 4 otherwise, with CommandContext set to context
        /// only for that run.
        /// </summary>
        private async Task RunInContextAsync(string context, int variant)
        {
            string savedContext = CommandContext;
            CommandContext = context;
            try
            {
                await ExecuteStateAsync(variant == 1 ? 5 : 4);
            }
            finally
            {
                CommandContext = savedContext;
            }
        }

        private static bool ContainsLineBreak(string value)
        {
            return value != null && value.IndexOfAny(new[] { '\r', '\n' }) >= 0;
        }

        private async Task SendCommandCoreAsync(string command, string argument1, string argument2, string literal, bool readResponse)
        {
            // CR or LF in an argument would end the command line early, so such input is rejected
            // before anything is sent.
            if (ContainsLineBreak(command) || ContainsLineBreak(argument1) || ContainsLineBreak(argument2))
            {
                throw new ArgumentException("Command arguments must not contain line breaks.");
            }

            TextBuilder line = new TextBuilder();
            TextBuilder logLine = new TextBuilder();
            // Tags come from incrementing SessionOptions, giving each command a new tag that the
            // tagged reply is matched against.
            string tag = StringUtil.ToTag(++SessionOptions);

            line.Append(tag).AppendChar(' ');
            line.Append(command);
            logLine.AppendBuilder(line);

            if (argument1 != null)
            {
                // An empty argument is sent as "" so the token is not dropped from the command.
                line.Append(" ").Append(argument1.Length > 0 ? argument1 : "\"\"");
                logLine.Append(" ");
                // Only argument1 of AUTHENTICATE XOAUTH2 and argument2 of LOGIN are masked, and
                // only in the log line; the line sent is unchanged.
                if (command.Equals("AUTHENTICATE XOAUTH2") && HideSensitiveData())
                {
                    logLine.Append("******");
                }
                else
                {
                    logLine.Append(argument1.Length > 0 ? argument1 : "\"\"");
                }
            }

            if (argument2 != null)
            {
                line.Append(" ");
                logLine.Append(" ");
                line.Append(argument2.Length > 0 ? argument2 : "\"\"");
                if (command.Equals("LOGIN") && HideSensitiveData())
                {
                    logLine.Append("******");
                }
                else
                {
                    logLine.Append(argument2.Length > 0 ? argument2 : "\"\"");
                }
            }

            if (literal != null)
            {
                // The literal size is its length in encoded bytes, not in characters, so multibyte
                // characters count at their encoded size.
                int literalLength = CharsetEncoder.GetBytes(literal).Length;
                line.Append(" {").AppendValue(literalLength).Append("}");
                logLine.Append(" {").AppendValue(literalLength).Append("}");
            }

            string commandText = line.Build();
            if (HideSensitiveData())
            {
                Log(0, logLine.Build());
            }
            else
            {
                Log(0, commandText);
            }

            await SendLineAsync(commandText + "\r\n");

            if (readResponse)
            {
                // The first reply is read before the literal is sent, giving the server's
                // continuation a chance to arrive. Without readResponse, the literal follows
                // immediately and no replies are read.
                await ReadLineAsync();
            }

            if (literal != null)
            {
                Log(1, Response);
                Log(0, literal);
                await SendLineAsync(literal);
                await SendBytesAsync(Defaults.CrLf);
            }

            // Each pass handles the current Response and then reads the next line. The loop ends
            // on a continuation in IdleState 2 or on a tagged OK; any other tagged reply throws.
            while (readResponse)
            {
                Log(1, Response);

                if (Response.StartsWith("*", StringComparison.Ordinal))
                {
                    // While sorting, "* SORT 3 1 2" becomes "3,1,2". Other untagged lines clear
                    // the sort result unless IdleState is 9.
                    if (Progress == Sorting)
                    {
                        if (IdleState == 9) StatusText = Response;
                        else SetSortResult(Response.StartsWith("* SORT ", StringComparison.Ordinal) ? StringUtil.SubstringFrom(Response, 7).Replace(' ', ',')
                            : "");
                    }
                    else if (Progress == ListingProgress)
                    {
                        await ProcessFetchResponseAsync();
                    }
                    else
                    {
                        // Untagged lines are handled by the current IdleState; states not listed
                        // ignore them.
                        switch (IdleState)
                        {
                            case 1:
                            case 4:
                            case 5:
                            case 52:
                                ProcessSelectResponse();
                                break;
                            case 9:
                                if (Progress == FetchProgress) await ProcessFetchResponseAsync();
                                else if (!ResponseContains("FETCH")) StatusText = Response;
                                break;
                            case 15:
                            case 16:
                                ProcessListResponse();
                                break;
                            case 19:
                            case 50:
                                await ProcessFetchResponseAsync();
                                break;
                            case 20:
                                await ProcessStatusResponseAsync();
                                break;
                            case 21:
                            case 22:
                                await ProcessMessageListAsync();
                                break;
                            case 31:
                                ProcessQuotaResponse();
                                break;
                            case 51:
                                await ProcessNamespaceResponseAsync();
                                break;
                            case 54:
                                Capabilities = Response;
                                break;
                        }
                    }
                }
                else if (Response.StartsWith("+", StringComparison.Ordinal))
                {
                    // A continuation ends the loop only in IdleState 2, leaving the command open;
                    // in other states reading simply goes on.
                    if (IdleState == 2) break;
                }
                else if (Response.StartsWith(tag, StringComparison.Ordinal))
                {
                    if (Response.StartsWith(string.Concat(tag, " OK "), StringComparison.Ordinal))
                    {
                        break;
                    }
                    else
                    {
                        // A tagged NO or BAD reply becomes an exception that carries the server's
                        // response text.
                        throw new OAuthException(ProtocolErrorCode, string.Concat("IMAP protocol error. ", Response, "."));
                    }
                }

                await ReadLineAsync();
            }
        }

        private async Task ExecuteCommandAsync(string name)
        {
            // These overloads pass null for the missing arguments to the four-argument
            // ExecuteCommandAsync.
            await ExecuteCommandAsync(name, null, null, null);
        }

        private async Task ExecuteCommandAsync(string name, string value)
        {
            await ExecuteCommandAsync(name, value, null, null);
        }

        private async Task ExecuteCommandAsync(string argument1, string argument2, string argument3)
        {
            await ExecuteCommandAsync(argument1, argument2, argument3, null);
        }
    }
}
