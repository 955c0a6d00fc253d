/*
 * Runs one IMAP action picked by an integer index: it builds that action's protocol command and
 * sends it through the session's send helpers, and later steps read Response and StatusText after
 * those helpers return. IdleState holds the action in progress. It blocks a second call while one
 * is running, except that any call made during IDLE sends DONE instead. The finally block clears
 * it, handles any pending transfer and tidies up after text or part fetches. If CanIdle() is
 * false, every action except 2 and 3 first runs action 2 and then reselects the mailbox that was
 * open before.
 */
using System;
using System.Threading.Tasks;

namespace FtpClient {
    internal partial class ImapClient : ImapSessionBase {
        /// <summary>
        /// The line argument is read only by action 51, where it supplies the part id placed inside
        /// the BODY[...] section.
        /// </summary>
        public async Task DoActionAsync(int index, string line) {
            // Index 0 returns before the busy check, so pending data can still be processed while
            // another action holds IdleState.
            if (index == 0) {
                await ProcessPendingAsync();
                return;
            }

            // Any nonzero IdleState other than 52 means an action is still running, so a new one
            // is rejected rather than mixing its command into that exchange.
            if (IdleState != 0 && index != 0 && IdleState != 52)
                throw new OAuthException(BusyError, "Busy performing current action.");

            // While IDLE (52) is running, any further call ends it by sending DONE and returns
            // without starting its own action, so the caller must call again to run it.
            if (IdleState == 52) {
                await SendLineAsync("DONE" + "\r\n");
                Log(0, "DONE");
                return;
            }

            ClearLastError();

            // Both values are saved before action 2 runs because the connect path calls
            // SetMailbox("", false), which would otherwise lose them. Action 2 is excluded because
            // it connects on its own, and action 3 is excluded because there is nothing to log out
            // of.
            if (!CanIdle() && index != 2 && index != 3) {
                string response = SavedMailbox;
                int attempts = SavedMailboxMode;
                await RunActionAsync(2);
                if (response.Length > 0)
                    await RestoreMailboxAsync(response, attempts);
            }

            // IdleState is set only after the checks pass. From here until the finally block runs,
            // a concurrent call is rejected, or is turned into DONE when the value is 52.
            IdleState = index;
            Progress = 0;

            try {
                string text = "";
                string response;
                switch (index) {
                    case 1: // Noop
                        await SendSimpleCommandAsync("NOOP");
                        break;
                    case 52: // Idle
                        // The value from GetTimeout() is kept and SetTimeout(0) is applied, so the
                        // IDLE exchange runs with a zero timeout. The finally below restores the
                        // old timeout and the idle worker even if the command throws.
                        var retries = GetTimeout();
                        SetTimeout(0);
                        var worker = IdleWorker;
                        // UpdateState runs after IdleState is already 52, so whatever it publishes
                        // reflects the idle action.
                        UpdateState();
                        try {
                            await SendSimpleCommandAsync("IDLE");
                        } finally {
                            SetTimeout(retries);
                            SetIdleWorker(worker);
                        }
                        break;
                    case 2: // Connect
                        // When CanIdle() is already true, the socket and greeting steps are
                        // skipped and only the login below is sent.
                        if (!CanIdle()) {
                            Log(2, "Connecting to IMAP server.");
                            ServerBanner = ""; SetMailbox("", false);
                            await OpenConnectionAsync();
                            bool isRunning = false;
                            // Mode 1 calls StartTlsAsync before the greeting. Mode 2 reads the
                            // plaintext greeting, sends STARTTLS and then calls StartTlsAsync.
                            // Mode 0 acts like mode 1 unless the remote port equals
                            // ExplicitTlsPort, in which case it jumps to mode 2.
                            switch (GetSslStartMode()) {
                                case 0:
                                    if (GetRemotePort() == ExplicitTlsPort)
                                        goto case 2;
                                    await StartTlsAsync();
                                    break;
                                case 2:
                                    await ReadGreetingAsync();
                                    // isRunning records that the greeting was already read in the
                                    // STARTTLS branch, so it is not read a second time below.
                                    isRunning = true;
                                    Log(1, Response);
                                    await SendSimpleCommandAsync("STARTTLS");
                                    await StartTlsAsync();
                                    break;
                                case 1:
                                    await StartTlsAsync();
                                    break;
                            }

                            if (!isRunning) {
                                await ReadGreetingAsync();
                                Log(1, Response);
                            }
                        }

                        if (AuthMechanism == 0) {
                            // IMAP4 LOGIN
                            await SendCommandArgsAsync("LOGIN", ResponseParser.QuoteString(LoginUser, true), ResponseParser.QuoteString(LoginPassword, false));
                        }
                        else if (AuthMechanism == 1) {
                            // IMAP4 AUTHENTICATE CRAM-MD5
                            await SendSimpleCommandAsync("AUTHENTICATE CRAM-MD5");
                            // The challenge is the text after the first space of the continuation
                            // response. It is Base64-decoded, combined with the user name and
                            // password by ComputeCramMd5, and the result is sent back as the
                            // answer line.
                            string challenge = StringUtil.Mid(Response, Response.IndexOf(" ", StringComparison.Ordinal) + 1);
                            string answer = StringUtil.BytesToString(ComputeCramMd5(StringUtil.FromBase64(challenge), LoginUser, LoginPassword));
                            await SendAuthLineAsync(answer, true);
                        }
                        else if (AuthMechanism == 2) {
                            // IMAP4 AUTHENTICATE NTLM
                            await SendSimpleCommandAsync("AUTHENTICATE NTLM");
                            // NTLM takes two round trips. The first token is built with an empty
                            // challenge, and the second is built from the server's reply text
                            // after the first space.
                            await SendAuthTokenAsync(BuildSecurityToken("NTLM", LoginUser, LoginPassword, GetRemoteHost(), ""), false, true);
                            await SendAuthTokenAsync(BuildSecurityToken("NTLM", LoginUser, LoginPassword, GetRemoteHost(), StringUtil.Mid(Response, Response.IndexOf(" ", StringComparison.Ordinal) + 1)), true, true);
                        }
                        else if ((AuthMechanism == 3) || (AuthMechanism == 4)) {
                            // IMAP4 AUTHENTICATE PLAIN
                            await SendSimpleCommandAsync("AUTHENTICATE PLAIN");
                            // PLAIN is sent as a single token that carries the user, password and
                            // AuthorizationIdentity. Values 3 and 4 both take this path.
                            PlainSasl plainSasl = new PlainSasl();
                            plainSasl.SetMode(1);
                            await SendAuthTokenAsync(plainSasl.BuildResponse(LoginUser, LoginPassword, AuthorizationIdentity), true, true);
                        }
                        else if (AuthMechanism == 7) {
                            // IMAP4 XOAUTH2
                            XOAuth2Sasl xoauth2 = new XOAuth2Sasl();
                            xoauth2.SetMode(1);
                            // XOAUTH2 sends its initial response on the same command line as
                            // AUTHENTICATE XOAUTH2, so no continuation is expected when the login
                            // succeeds.
                            await SendCommandAsync("AUTHENTICATE XOAUTH2", xoauth2.BuildResponse(LoginUser, LoginPassword, AuthorizationIdentity));
                            // A "+ " continuation here means the credentials were refused. The
                            // Base64 text after it is decoded into the error message, and an empty
                            // line is sent to finish the exchange before the exception is thrown.
                            if (Response.StartsWith("+ ", StringComparison.Ordinal)) {
                                string command = StringUtil.Mid(Response, 2);
                                command = command.Trim();
                                command = StringUtil.BytesToString(StringUtil.Base64Decode(command));
                                await SendAuthLineAsync("\r\n", false);
                                throw new OAuthException(ProtocolError, "IMAP protocol error.  Invalid SASL XOAUTH2 credentials. " + command + ".");
                            }
                        }
                        else if (AuthMechanism == 5) {
                            // IMAP4 AUTHENTICATE DIGEST-MD5
                            DigestMd5Sasl listener = new DigestMd5Sasl();
                            listener.SetMode(1);
                            // The digest URI is "imap/" followed by GetServerName(), and it has to
                            // be set before BuildResponse uses it.
                            listener.SetDigestUri("imap/" + GetServerName());
                            await SendSimpleCommandAsync("AUTHENTICATE DIGEST-MD5");
                            listener.SetChallenge(StringUtil.Mid(Response, Response.IndexOf(" ", StringComparison.Ordinal) + 1));
                            string answer = listener.BuildResponse(LoginUser, LoginPassword, AuthorizationIdentity);
                            // Line breaks are removed so the answer goes out as one line. The
                            // empty line that follows completes the exchange after the server's
                            // next continuation.
                            await SendAuthLineAsync(answer.Replace("\r\n", ""), false);
                            await SendAuthLineAsync("", true);
                        }
                        else if (AuthMechanism == 6) {
                            // IMAP4 AUTHENTICATE GSSAPI
                            await SendSimpleCommandAsync("AUTHENTICATE GSSAPI");

                            // If no service principal is configured, "IMAP4/" plus the remote host
                            // is used. For host mail.example.org this gives
                            // "IMAP4/mail.example.org".
                            string principal = GetServicePrincipal();
                            if ((principal == null) || (principal.Length == 0))
                                principal = "IMAP4/" + GetRemoteHost();

                            await SendAuthTokenAsync(BuildSecurityToken("Kerberos", LoginUser, LoginPassword, principal, ""), false, true);
                            // The reply text after the first space is handed to
                            // ProcessKerberosChallenge, and its result is sent as the final GSSAPI
                            // line.
                            await SendAuthLineAsync(ProcessKerberosChallenge(StringUtil.Mid(Response, Response.IndexOf(" ", StringComparison.Ordinal) + 1), LoginUser), true);
                        }
                        break;
                    case 3: // Disconnect
                        // LOGOUT is sent only when CanIdle() is true. After it the connection is
                        // closed explicitly rather than waiting for the server to close it.
                        if (CanIdle()) {
                            await SendSimpleCommandAsync("LOGOUT");
                            Log(2, "Forcing disconnection from IMAP server.");
                            await CloseConnectionAsync(false);
                        }
                        break;
                    case 4: // Select
                        // The mailbox counters are cleared before SELECT so the command's
                        // responses refill them and no values from the previous mailbox remain.
                        // EXAMINE below clears the same fields except UidValidity.
                        MailboxFlags = ""; MessageCount = RecentCount = 0; UidValidity = "";
                        await SendCommandAsync("SELECT", EncodeMailboxName(Mailbox));
                        // The second argument of SetMailbox separates SELECT (false) from EXAMINE
                        // (true).
                        SetMailbox(Mailbox, false);
                        break;
                    case 5: // Examine
                        MailboxFlags = ""; MessageCount = RecentCount = 0;
                        await SendCommandAsync("EXAMINE", EncodeMailboxName(Mailbox));
                        SetMailbox(Mailbox, true);
                        break;
                    case 6: // Create
                        await SendCommandAsync("CREATE", EncodeMailboxName(Mailbox));
                        break;
                    case 7: // Delete
                        await SendCommandAsync("DELETE", EncodeMailboxName(Mailbox));
                        break;
                    case 8: // Rename
                        await SendCommandArgsAsync("RENAME", EncodeMailboxName(Mailbox), EncodeMailboxName(NewMailboxName));
                        break;
                    case 9: // Search
                        // StatusText is cleared before sending, so the ids parsed below come only
                        // from this command's response.
                        ResetState();
                        StatusText = "";
                        ResultItems.Clear();

                        string filter = Filter;
                        // A non-empty SearchCriteria switches to SORT, which needs a charset and a
                        // search key. With SearchCriteria "DATE", an empty charset and an empty
                        // filter, the command becomes SORT (DATE) UTF-8 ALL.
                        if (SearchCriteria.Length > 0) {
                            string charset = Charset();
                            if (charset.Length == 0)
                                charset = "UTF-8";
                            text = "SORT (" + SearchCriteria + ") " + charset;
                            if (filter.Length == 0)
                                filter = "ALL";
                        }
                        else {
                            text = "SEARCH";
                            filter = NormalizeSearchFilter(filter);
                        }
                        // UseUid or IncludeUid both add the UID prefix, so the returned ids are
                        // UIDs and the FETCH commands below use UID FETCH to match.
                        if (UseUid || IncludeUid)
                            text = "UID " + text;

                        await SendCommandAsync(text, filter);

                        if (ReportIdsOnly) {
                            MessageFrom = MessageSubject = MessageDate = MessageId = MessageSender = MessageTo = MessageFlags = MessageCc = MessageBcc = MessageReplyTo = MessageInReplyTo = MessageNetId = MessageContentType = MessageContentEncoding = MessagePriority = "";
                            SetMessageText("");
                            MessageSize = 0;
                            MessageHeaders.Clear();
                            MessageRecipients.Clear();
                            // The first two tokens of StatusText are skipped. Each remaining token
                            // is taken as a message id, and the loop stops at the first empty
                            // token.
                            ResponseParser reader = new ResponseParser(StringUtil.ToBytes(StatusText));
                            reader.ReadNext(); reader.ReadNext();
                            text = Unquote(reader.ReadNext());
                            // In ids-only mode every message field is blanked first, so each
                            // FireMessageInfo event carries only its id and no data left from an
                            // earlier fetch.
                            while (text.Length > 0) {
                                MessageId = text;
                                FireMessageInfo(MessageId, "", "", "", "", 0, "", "", "");
                                text = Unquote(reader.ReadNext());
                            }
                            MessageId = "";
                        }
                        else {
                            ResponseParser reader = new ResponseParser(StringUtil.ToBytes(StatusText));
                            reader.ReadNext(); reader.ReadNext();
                            Progress = 29;
                            text = (UseUid || IncludeUid ? "UID FETCH" : "FETCH");
                            // One FETCH with FetchItems is sent per id, in the order the server
                            // returned them. A search with no results sends no FETCH at all.
                            for (string id = Unquote(reader.ReadNext()); id.Length > 0; id = Unquote(reader.ReadNext()))
                                await SendCommandArgsAsync(text, id, FetchItems);
                        }
                        break;
                    case 10: // Append
                        ResetState();
                        // When custom headers exist, they are built and followed by a blank line
                        // before the body text. Otherwise only the message text is appended.
                        text = (MessageHeaders.Count > 0 ? BuildHeaders(true) + "\r\n" : "") + GetMessageText();
                        string appendOptions = null;
                        if ((MessageFlags != null) && (MessageFlags.Length > 0))
                            appendOptions = FormatFlags(MessageFlags);
                        // InternalDate is added after the flags, separated by a space, and wrapped
                        // in double quotes unless it already starts or ends with one.
                        if ((InternalDate != null) && (InternalDate.Length > 0)) {
                            if ((appendOptions != null) && (appendOptions.Length > 0)) appendOptions += " ";
                            else appendOptions = "";
                            if (!InternalDate.StartsWith("\"", StringComparison.Ordinal))
                                appendOptions += "\"";
                            appendOptions += InternalDate;
                            if (!InternalDate.EndsWith("\"", StringComparison.Ordinal))
                                appendOptions += "\"";
                        }

                        await SendAppendAsync("APPEND", EncodeMailboxName(Mailbox), appendOptions, text);
                        break;
                    case 11: // Copy
                        ResetState();
                        // EnsureSelectedAsync is called before COPY, MOVE, STORE and most FETCH
                        // actions because those commands work on messages of the selected mailbox.
                        await EnsureSelectedAsync();
                        await SendCommandArgsAsync((UseUid ? "UID COPY" : "COPY"), Criteria, EncodeMailboxName(Mailbox));
                        break;
                    case 26: // Move
                        ResetState();
                        await EnsureSelectedAsync();
                        // If neither MoveSupported nor SelectAsync("MOVE") is true, the move is
                        // done as COPY followed by setting \Deleted. The source messages then stay
                        // in the mailbox until EXPUNGE runs.
                        if (MoveSupported || await SelectAsync("MOVE"))
                            await SendCommandArgsAsync((UseUid ? "UID MOVE" : "MOVE"), Criteria, EncodeMailboxName(Mailbox));
                        else {
                            await SendCommandArgsAsync((UseUid ? "UID COPY" : "COPY"), Criteria, EncodeMailboxName(Mailbox));
                            await SendCommandArgsAsync((UseUid ? "UID STORE" : "STORE"), Criteria, "+FLAGS (\\Deleted)");
                        }
                        break;
                    case 27: // Delete
                        ResetState();
                        await EnsureSelectedAsync();
                        // Delete only sets the \Deleted flag. The messages are removed later by an
                        // Expunge or Close action.
                        await SendCommandArgsAsync((UseUid ? "UID STORE" : "STORE"), Criteria, "+FLAGS (\\Deleted)");
                        break;
                    case 12: // Check
                        ResetState();
                        await SendSimpleCommandAsync("CHECK");
                        break;
                    case 13: // Expunge
                        ResetState();
                        await SendSimpleCommandAsync("EXPUNGE");
                        break;
                    case 14: // Close
                        ResetState();
                        await SendSimpleCommandAsync("CLOSE");
                        break;
                    case 15: // ListFolders
                        Folders.Clear();
                        // The empty first argument is the LIST reference name, and Mailbox is used
                        // as the pattern.
                        await SendCommandAsync("LIST \"\"", EncodeMailboxName(Mailbox));
                        break;
                    case 16: // ListSubscribedFolders
                        Folders.Clear();
                        await SendCommandAsync("LSUB \"\"", EncodeMailboxName(Mailbox));
                        break;
                    case 17: // SubscribeFolder
                        await SendCommandAsync("SUBSCRIBE", EncodeMailboxName(Mailbox));
                        break;
                    case 18: // UnsubscribeFolder
                        await SendCommandAsync("UNSUBSCRIBE", EncodeMailboxName(Mailbox));
                        break;
                    case 19: // FetchMessageInfo
                        ResultItems.Clear();
                        ClearMessageParts();
                        ResetState();
                        await EnsureSelectedAsync();
                        // BuildFetchItems supplies the item list that FETCH requests for each
                        // message.
                        response = BuildFetchItems();
                        await SendCommandArgsAsync((UseUid ? "UID FETCH" : "FETCH"), Criteria, response);
                        // If the first fetch produced no MessageParts even though BODYSTRUCTURE
                        // was requested, the fetch is repeated with RFC822.HEADER added. For
                        // example, "(FLAGS BODYSTRUCTURE)" becomes "(RFC822.HEADER FLAGS
                        // BODYSTRUCTURE)".
                        if ((MessageParts.Count == 0) && response.Contains(" BODYSTRUCTURE")) {
                            Progress = 56;
                            if (response.StartsWith("(", StringComparison.Ordinal))
                                response = StringUtil.Mid(response, 1);
                            response = "(RFC822.HEADER " + response;
                            await SendCommandArgsAsync((UseUid ? "UID FETCH" : "FETCH"), Criteria, response);
                        }
                        break;
                    case 20: // FetchMessageHeaders
                        ResetState();
                        await EnsureSelectedAsync();
                        // PeekMode uses BODY.PEEK, while RFC822.HEADER is the other form. When
                        // IncludeUid is set, the item is wrapped together with UID in a list.
                        response = (PeekMode ? "BODY.PEEK[HEADER]" : "RFC822.HEADER");
                        if (IncludeUid) response = "(" + response + " UID)";
                        await SendCommandArgsAsync((UseUid ? "UID FETCH" : "FETCH"), Criteria, response);
                        break;
                    case 21: // FetchMessageText
                        ResetState();
                        await EnsureSelectedAsync();
                        // RangeStart is 1-based and the server offset is 0-based. With RangeStart
                        // 11 and RangeEnd 20, the request is BODY.PEEK[]<10.10>, meaning 10 bytes
                        // starting at offset 10. This ranged branch uses PEEK whatever PeekMode is
                        // set to.
                        if ((RangeStart > 0) || (RangeEnd > 0))
                            response = "BODY.PEEK[]<" + (RangeStart == 0 ? 0 : RangeStart - 1) + "." + (RangeEnd > 0 ? RangeEnd - RangeStart + 1 : 0) + ">";
                        else if (IsCancelled)
                            response = (PeekMode ? "BODY.PEEK[]" : "RFC822");
                        else
                            response = (PeekMode ? "BODY.PEEK[TEXT]" : "RFC822.TEXT");

                        if (IncludeUid) response = "(" + response + " UID)";
                        await SendCommandArgsAsync((UseUid ? "UID FETCH" : "FETCH"), Criteria, response);
                        break;
                    case 50: // FetchMessagePartHeaders
                        ResetState();
                        // The action is rejected when PartId is empty or when RangeEnd is set but
                        // smaller than RangeStart.
                        if ((PartId.Length == 0) || ((RangeEnd > 0) && (RangeEnd < RangeStart)))
                            throw new OAuthException(InvalidPartIdError, "A valid PartId is required for this Action.");
                        // The .MIME suffix requests the part's MIME headers instead of its
                        // content.
                        response = "BODY" + (PeekMode ? ".PEEK" : "") + "[" + PartId + ".MIME]";
                        await SendCommandArgsAsync((UseUid ? "UID FETCH" : "FETCH"), Criteria, response);
                        break;
                    case 22: // FetchMessagePart
                        ResetState();
                        if ((PartId.Length == 0) || ((RangeEnd > 0) && (RangeEnd < RangeStart)))
                            throw new OAuthException(InvalidPartIdError, "A valid PartId is required for this Action.");

                        // The part body can be limited with the same 1-based range rule as action
                        // 21. With PartId "2" and RangeStart 1 to RangeEnd 100, the request is
                        // BODY[2]<0.100>.
                        response = "BODY" + (PeekMode ? ".PEEK" : "") + "[" + PartId + "]";
                        if ((RangeStart > 0) || (RangeEnd > 0)) {
                            response += "<" + (RangeStart == 0 ? 0 : RangeStart - 1) + "." + (RangeEnd > 0 ? RangeEnd - RangeStart + 1 : 0) + ">";
                        }
                        await SendCommandArgsAsync((UseUid ? "UID FETCH" : "FETCH"), Criteria, response);
                        break;
                    case 23: // SetFlags
                        ResetState();
                        await EnsureSelectedAsync();
                        // BuildFlagsCommand receives the action index (23, 24 or 25), which
                        // selects set, add or remove. Actions 24 and 25 call it the same way.
                        await SendCommandArgsAsync((UseUid ? "UID STORE" : "STORE"), Criteria, BuildFlagsCommand(23));
                        break;
                    case 24: // AddFlags
                        ResetState();
                        await EnsureSelectedAsync();
                        await SendCommandArgsAsync((UseUid ? "UID STORE" : "STORE"), Criteria, BuildFlagsCommand(24));
                        break;
                    case 25: // RemoveFlags
                        ResetState();
                        await EnsureSelectedAsync();
                        await SendCommandArgsAsync((UseUid ? "UID STORE" : "STORE"), Criteria, BuildFlagsCommand(25));
                        break;
                    case 31: // GetACL
                        await SendCommandAsync("GETACL", EncodeMailboxName(Mailbox));
                        break;
                    case 32: // DeleteACL
                        await SendCommandArgsAsync("DELETEACL", EncodeMailboxName(Mailbox), Username);
                        break;
                    case 33: // SetACL
                        // Username and Password are joined with a single space and passed as one
                        // argument after the mailbox name.
                        await SendCommandArgsAsync("SETACL", EncodeMailboxName(Mailbox), Username + " " + Password);
                        break;
                    case 51: // FetchPartHeaders
                        ResetState();
                        await EnsureSelectedAsync();
                        // PartHeaders is cleared first so the fetch below fills it fresh, and the
                        // part id comes from the line parameter instead of PartId.
                        PartHeaders = "";
                        response = "BODY" + (PeekMode ? ".PEEK" : "") + "[" + line + ".MIME]";
                        await SendCommandArgsAsync((UseUid ? "UID FETCH" : "FETCH"), Criteria, response);
                        break;
                    case 28: // Custom command
                        // CurrentState is sent unchanged as the whole command text.
                        await SendSimpleCommandAsync(CurrentState);
                        break;
                    case 54: // Capability
                        await SendSimpleCommandAsync("CAPABILITY");
                        break;
                }
            }
            finally {
                // This runs after success or failure. Clearing IdleState lets the next action
                // start, and UpdateState publishes the change.
                IdleState = 0;
                UpdateState();
                Progress = 0;

                // When the pending transfer reports status 201, the session is disconnected and
                // any OAuthException from that is ignored. The transfer is released either way.
                if (PendingTransfer != null) {
                    if (PendingTransfer.GetStatus() == 201) {
                        try { await DisconnectAsync(false, false); } catch (OAuthException) { }
                    }

                    ReleaseTransfer();
                }

                // Cleanup runs only after the two text-fetching actions, 21 and 22.
                if ((index == 21) || (index == 22))
                    Cleanup();
            }
        }
    }
}
