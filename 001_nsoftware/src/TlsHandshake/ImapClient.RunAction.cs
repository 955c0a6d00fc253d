/*
 * Runs one IMAP client action, chosen by a numeric code, as a sequence of protocol commands on the
 * shared session. Code 0 interrupts whatever is running. When connectionState equals PhaseWrite,
 * the call only writes DONE. Any other non-zero code is refused while another action holds
 * connectionState. Otherwise the code is stored in connectionState, the session is connected first
 * if needed, and the switch builds command text from instance fields and sends it through the
 * command helpers. A finally block clears the busy state and counters, may reconnect after error
 * code 201, and closes outputs after the download actions.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace TlsHandshake
{
    internal partial class ImapClient : TransferSession, IMailSession
    {
        /// <summary>
        /// Attempt is the action code that picks the switch branch below; Input is read only by
        /// action 51, where it names the MIME part.
        /// </summary>
        internal async Task RunActionAsync(int Attempt, string Input)
        {
            // Code 0 is handled before the busy check, so an interrupt can still be issued while
            // another action holds connectionState.
            if (Attempt == 0)
            {
                await InterruptInternalAsync().ConfigureAwait(false);
                return;
            }
            // A non-zero connectionState means an earlier action has not reached the finally block
            // that resets it. So a second action is rejected here unless the state is PhaseWrite.
            if (connectionState != 0 && Attempt != 0 && connectionState != PhaseWrite)
            {
                throw new MailException(FetchBodyReply, @"Busy performing current action.");
            }
            // In the PhaseWrite state the only thing sent is the DONE line, which in IMAP ends an
            // IDLE command. The method returns without touching connectionState, so the running
            // action's own finally block still does the cleanup.
            if (connectionState == PhaseWrite)
            {
                await SendCommandLineAsync("DONE\r\n").ConfigureAwait(false);
                await NotifyProgressAsync(0, "DONE", _NRH()).ConfigureAwait(false);
                return;
            }
            // Session state is reset before every real action, so nothing from the previous
            // command carries into this one.
            ResetSession();
            string Pending;
            // Actions other than 2 (connect/login) and 3 (logout) need a live connection. For an
            // unconnected session, WaitForResponseAsync(2) runs first, and then the saved greeting
            // text is sent if it is non-empty.
            if (!IsConnected3() && Attempt != 2 && Attempt != 3)
            {
                // greeting and accessMode are copied into locals before the await. The values sent
                // at 36 are therefore the ones present when the action began, even if the awaited
                // call changes the fields.
                Pending = greeting;
                int Depth = accessMode;
                await WaitForResponseAsync(2).ConfigureAwait(false);
                if (Pending.Length > 0)
                {
                    await SendRawCommandAsync(Pending, Depth).ConfigureAwait(false);
                }
            }
            // Recording the action code marks the session busy; the check at 17 uses it and the
            // finally block sets it back to 0.
            connectionState = Attempt;
            fetchCount = 0;
            try
            {
                // messageId receives each id read from the SEARCH/SORT reply in action 9.
                string messageId = "";
                // mailboxName is the default address for the SASL mechanisms. The XOAUTH2 path can
                // swap it for the value from resultSink.
                string Address = mailboxName;
                switch (Attempt)
                {
                case 1://NOOP
                await DeleteMailboxAsync("NOOP").ConfigureAwait(false);
                break;
                case 2://CONNECT and LOGIN
                // Only for mechanism 7 (XOAUTH2), and only when both helper checks pass,
                // resultSink is asked for a replacement address before authenticating.
                if (Timeout2 == 7 && StringUtil._Hch(Address) && resultSink._pXd())
                {
                    await resultSink._BhD(true).ConfigureAwait(false);
                    Address = resultSink._1VB();
                }

                // The connect steps are skipped when already connected, so action 2 on an open
                // session only performs the login part below.
                if (!IsConnected3())
                {
                    await NotifyProgressAsync(2, @"Connecting to IMAP server.", _NRH()).ConfigureAwait(false);
                    // The header name and selected mailbox are cleared before a new connection so
                    // no mailbox is treated as selected on it.
                    headerName = "";
                    SetSelectedMailbox("", false);
                    await CompleteUploadAsync().ConfigureAwait(false);
                    bool Running = false;

                    // The IP-version value decides how the connection is prepared. With 0 on the
                    // default port, or with 2, the greeting is read, STARTTLS is sent, and then
                    // ReceiveAsync runs. With 0 on another port, or with 1, ReceiveAsync runs
                    // before the greeting is read. Any other value reads the greeting directly.
                    switch (GetIpVersion())
                    {
                        case 0:
                            if (GetRemotePort() == DefaultPort)
                            {
                                goto case 2;
                            }
                            await ReceiveAsync().ConfigureAwait(false);
                            break;
                        case 2:
                            await ReadResponseAsync().ConfigureAwait(false);
                            // Running records that the greeting was already consumed before
                            // STARTTLS, so the read at 87 does not wait for a second greeting.
                            Running = true;
                            await NotifyProgressAsync(1, ResponseText, _NRH()).ConfigureAwait(false);
                            await DeleteMailboxAsync("STARTTLS").ConfigureAwait(false);
                            await ReceiveAsync().ConfigureAwait(false);
                            break;
                        case 1:
                            await ReceiveAsync().ConfigureAwait(false);
                            break;
                    }
                    if (!Running)
                    {
                        await ReadResponseAsync().ConfigureAwait(false);
                        await NotifyProgressAsync(1, ResponseText, _NRH()).ConfigureAwait(false);
                    }
                }
                // Timeout2 selects the login mechanism; lastResponse and replyBody are passed in
                // the credential positions of every mechanism. A value outside 0–7 sends no login
                // command at all.
                switch (Timeout2)
                {
                    case 0:
                        // Plain LOGIN sends both credentials as quoted strings; the boolean passed
                        // to QuoteString differs between the two arguments.
                        await CopyMessageAsync("LOGIN", ImapResponseParser.QuoteString(lastResponse, true), ImapResponseParser.QuoteString(replyBody, false)).ConfigureAwait(false);
                        break;
                    case 1:
                    {
                        await DeleteMailboxAsync("AUTHENTICATE CRAM-MD5").ConfigureAwait(false);
                        // The server challenge is everything after the first space of the
                        // continuation line. For example, "+ abc" yields "abc", which is
                        // transformed by the StringUtil helpers before and after
                        // BuildAuthResponse.
                        string challenge = StringUtil._05G(ResponseText, ResponseText.IndexOf(@" ", StringComparison.Ordinal) + 1);
                        string cramResponse = StringUtil._PQG(BuildAuthResponse(StringUtil._1wG(challenge), lastResponse, replyBody));
                        await CreateMailboxAsync(cramResponse, true).ConfigureAwait(false);
                        break;
                    }
                    case 2:
                        // NTLM takes two round trips. The first token carries no server data. The
                        // second is built from the server's reply text, taken from the first space
                        // onward, and the boolean flags on the two ListFoldersAsync calls differ.
                        await DeleteMailboxAsync("AUTHENTICATE NTLM").ConfigureAwait(false);
                        await ListFoldersAsync(GenerateNtlmToken("NTLM", lastResponse, replyBody, GetRemoteHost(), ""), false, true).ConfigureAwait(false);
                        await ListFoldersAsync(GenerateNtlmToken("NTLM", lastResponse, replyBody, GetRemoteHost(), StringUtil._05G(ResponseText, ResponseText.IndexOf(@" ", StringComparison.Ordinal))), true, true).ConfigureAwait(false);
                        break;
                    case 3:
                    // Mechanisms 3 and 4 both authenticate with AUTHENTICATE PLAIN, using
                    // mailboxName as the third credential value.
                    case 4:
                    {
                        await DeleteMailboxAsync("AUTHENTICATE PLAIN").ConfigureAwait(false);
                        PlaibribeMexator plainAuth = new PlaibribeMexator();
                        plainAuth.SetCipherType(1);
                        await ListFoldersAsync(plainAuth.BuildCredentials(lastResponse, replyBody, mailboxName), true, true).ConfigureAwait(false);
                        break;
                    }
                    case 7:
                    {
                        BearerAuthenticator bearerAuth = new BearerAuthenticator();
                        bearerAuth.SetCipherType(1);
                        await RenameMailboxAsync("AUTHENTICATE XOAUTH2", bearerAuth.BuildCredentials(lastResponse, replyBody, Address)).ConfigureAwait(false);
                        // A "+ " continuation after the XOAUTH2 command carries the server's error
                        // details, not success. An empty line is sent to end the exchange. The
                        // details are then placed in the exception text.
                        if (ResponseText.StartsWith(@"+ ", StringComparison.Ordinal))
                        {
                            string Tag = StringUtil._05G(ResponseText, 2);
                            Tag = Tag.Trim();
                            Tag = StringUtil._PQG(StringUtil._djj(Tag));
                            await CreateMailboxAsync("\r\n", false).ConfigureAwait(false);
                            throw new MailException(FetchFlagsReply, @"IMAP protocol error.  Invalid SASL XOAUTH2 credentials. " + Tag + ".");
                        }
                        break;
                    }
                    case 5:
                    {
                        DigestAuthenticator2 Options = new DigestAuthenticator2();
                        Options.SetCipherType(1);
                        // The digest URI is "imap/" followed by GetGreeting(), and it is set
                        // before the challenge is processed.
                        Options.SetDigestUri(@"imap/" + GetGreeting());

                        await DeleteMailboxAsync("AUTHENTICATE DIGEST-MD5").ConfigureAwait(false);
                        Options.ProcessChallenge(StringUtil._05G(ResponseText, ResponseText.IndexOf(" ", StringComparison.Ordinal) + 1));
                        string digestResponse = Options.BuildCredentials(lastResponse, replyBody, mailboxName);
                        // The DIGEST-MD5 response is sent with CR/LF pairs removed. The following
                        // empty line answers the server's final step of the exchange.
                        await CreateMailboxAsync(digestResponse.Replace("\r\n", ""), false).ConfigureAwait(false);
                        await CreateMailboxAsync("", true).ConfigureAwait(false);
                        break;
                    }
                    case 6:
                    {
                        await DeleteMailboxAsync("AUTHENTICATE GSSAPI").ConfigureAwait(false);
                        string servicePrincipal = GetErrorMessage();
                        // When GetErrorMessage returns null or empty, the service principal
                        // defaults to "IMAP4/" plus the remote host. For example, host
                        // mail.example.org gives "IMAP4/mail.example.org".
                        if (servicePrincipal == null || servicePrincipal.Length == 0)
                        {
                            servicePrincipal = @"IMAP4/" + GetRemoteHost();
                        }
                        await ListFoldersAsync(GenerateNtlmToken("Kerberos", lastResponse, replyBody, servicePrincipal, ""), false, true).ConfigureAwait(false);
                        // The second GSSAPI step signs the text after the first space of the
                        // server reply using lastResponse.
                        await CreateMailboxAsync(BuildSignedToken(StringUtil._05G(ResponseText, ResponseText.IndexOf(@" ", StringComparison.Ordinal) + 1), lastResponse), true).ConfigureAwait(false);
                        break;
                    }
                }
                break;
                case 3://LOGOUT
                // LOGOUT is only sent on a live connection. ConnectAsync(false) then runs to drop
                // the link, as the progress text says.
                if (IsConnected3())
                {
                    await DeleteMailboxAsync("LOGOUT").ConfigureAwait(false);
                    await NotifyProgressAsync(2, @"Forcing disconnection from IMAP server.", _NRH()).ConfigureAwait(false);
                    await ConnectAsync(false).ConfigureAwait(false);
                }
                break;
                case 4://SELECT mailbox
                // Message counters and the pending tag are cleared before SELECT so values from
                // the previously selected mailbox are not kept. The second argument to
                // SetSelectedMailbox is false here and true for EXAMINE, which IMAP opens
                // read-only.
                lastMessageId = "";
                existsCount = recentCount = 0;
                pendingTag = "";

                await RenameMailboxAsync("SELECT" , DecodeMessageText(currentFolder)).ConfigureAwait(false);
                SetSelectedMailbox(currentFolder, false);
                break;
                case 5://EXAMINE mailbox
                lastMessageId = "";
                existsCount = recentCount = 0;

                await RenameMailboxAsync("EXAMINE" , DecodeMessageText(currentFolder)).ConfigureAwait(false);
                SetSelectedMailbox(currentFolder, true);
                break;
                case 6://CREATE mailbox
                await RenameMailboxAsync("CREATE", DecodeMessageText(currentFolder)).ConfigureAwait(false);
                break;
                case 7://DELETE mailbox
                await RenameMailboxAsync("DELETE", DecodeMessageText(currentFolder)).ConfigureAwait(false);
                break;
                case 8://RENAME mailbox
                await CopyMessageAsync("RENAME", DecodeMessageText(currentFolder), DecodeMessageText(bodyPrefix)).ConfigureAwait(false);
                break;
                case 9://SEARCH or SORT
                // Searching needs a selected mailbox. lastError and toList are cleared first, and
                // after the reply lastError is parsed for the result ids.
                RequireSelectedMailbox();
                lastError = "";
                toList.Clear();
                String searchCommand = "";
                String searchCriteria = subjectPrefix;
                // A non-empty commandText switches to SORT. For example, commandText "DATE" with
                // no _fiE() charset and empty criteria gives "SORT (DATE) UTF-8" with criteria
                // "ALL", since SORT requires both a charset and criteria.
                if (commandText.Length > 0)
                {
                    string sortCharset = _fiE();
                    if (sortCharset.Length == 0)
                    {
                        sortCharset = @"UTF-8";
                    }
                    searchCommand = @"SORT (" + commandText + @") " + sortCharset;

                    if (searchCriteria.Length == 0)
                    {
                        searchCriteria = @"ALL";
                    }
                }
                else
                {
                    searchCommand = @"SEARCH";
                    searchCriteria = AppendGmailArguments(searchCriteria);
                }
                // Search commands get the UID prefix when either isLoggedIn or isDraft is set. The
                // message commands below check isLoggedIn alone.
                if (isLoggedIn || isDraft)
                {
                    searchCommand = @"UID " + searchCommand;
                }

                await RenameMailboxAsync(searchCommand, searchCriteria).ConfigureAwait(false);
                ImapResponseParser Session;
                // When isFlagged is set, each found id is passed to SearchMessagesAsync with the
                // message fields emptied first. Otherwise each id is fetched with fetchItems.
                if (isFlagged)
                {
                    dateString = envelopeDate2 = lastDate = bodyText2 = htmlBody = senderAddress = flagsText = envelopeSubject = contentType = attachmentName = envelopeDate = bodyStructure = charset = envelopeCc = boundary = "";

                    SetMessageBody("");

                    byteCount = 0;
                    headers.Clear();
                    envelopeAddresses.Clear();

                    Session = new ImapResponseParser(StringUtil.EncodeLabel(lastError));

                    // The first two values of the parsed reply are discarded before the id list
                    // starts. The loop stops at the first value that decodes to an empty string.
                    Session.ReadNextValue();
                    Session.ReadNextValue();
                    while ((messageId = DecodeBytes(Session.ReadNextValue())).Length > 0)
                    {
                        // bodyText2 holds the current id while SearchMessagesAsync runs and is
                        // emptied after the last one.
                        bodyText2 = messageId;
                        await SearchMessagesAsync(bodyText2, "", "", "", "", 0, "", "", "").ConfigureAwait(false);
                    }
                    bodyText2 = "";
                }
                else
                {
                    Session = new ImapResponseParser(StringUtil.EncodeLabel(lastError));
                    Session.ReadNextValue();
                    Session.ReadNextValue();
                    // fetchCount is set to StageId for the per-id fetches. The finally block sets
                    // it back to 0.
                    fetchCount = StageId;
                    string fetchCommand = "";
                    if (!isLoggedIn && !isDraft)
                    {
                        fetchCommand = @"FETCH";
                    }
                    else
                    {
                        fetchCommand = @"UID FETCH";
                    }

                    // One FETCH (or UID FETCH) command is sent per id, not one command for the
                    // whole set.
                    while ((messageId = DecodeBytes(Session.ReadNextValue())).Length > 0)
                    {
                        await CopyMessageAsync(fetchCommand, messageId, fetchItems).ConfigureAwait(false);
                    }
                }
                break;
                case 10://APPEND mailbox
                RequireSelectedMailbox();
                // The appended message is the built header block, a blank line, and then the body.
                // With no headers, only the body is sent.
                String appendHeaders = headers.Count > 0 ? BuildHeaderText(true) + "\r\n" : "";
                String appendData = appendHeaders + GetMessageBody();
                String appendFlags = null;
                // appendFlags stays null when neither flags nor commandText2 is set, so APPEND
                // then gets no optional arguments.
                if (flagsText != null && flagsText.Length > 0)
                {
                    appendFlags = WrapParenthesis(flagsText);
                }
                // commandText2 follows the flags after a space, in double quotes; quotes are only
                // added where missing. For example, abc becomes "abc", while "abc" is left
                // unchanged.
                if (commandText2 != null && commandText2.Length > 0)
                {
                    if (appendFlags != null && appendFlags.Length > 0)
                    {
                        appendFlags += @" ";
                    }
                    else
                    {
                        appendFlags = "";
                    }

                    if (!commandText2.StartsWith("\"", StringComparison.Ordinal))
                    {
                        appendFlags += "\"";
                    }

                    appendFlags += commandText2;

                    if (!commandText2.EndsWith("\"", StringComparison.Ordinal))
                    {
                        appendFlags += "\"";
                    }
                }
                await ChangeFlagsAsync(@"APPEND", DecodeMessageText(currentFolder), appendFlags, appendData).ConfigureAwait(false);
                break;
                case 11://COPY message
                RequireSelectedMailbox();

                // Each per-message action first awaits IdleAsync2 before sending its command on
                // searchKey.
                await IdleAsync2().ConfigureAwait(false);
                String copyCommand;
                if (!isLoggedIn)
                {
                    copyCommand = @"COPY";
                }
                else
                {
                    copyCommand = @"UID COPY";
                }

                await CopyMessageAsync(copyCommand, searchKey, DecodeMessageText(currentFolder)).ConfigureAwait(false);
                break;
                case 26://MOVE message
                RequireSelectedMailbox();

                await IdleAsync2().ConfigureAwait(false);
                // isExpunged skips the capability check. Otherwise CheckExistsAsync decides
                // whether the server offers MOVE.
                bool moveSupported = isExpunged;
                if (!moveSupported)
                {
                    moveSupported = await CheckExistsAsync("MOVE").ConfigureAwait(false);
                }
                if (moveSupported)
                {
                    String moveCommand;
                    if (!isLoggedIn)
                    {
                        moveCommand = @"MOVE";
                    }
                    else
                    {
                        moveCommand = @"UID MOVE";
                    }

                    await CopyMessageAsync(moveCommand, searchKey, DecodeMessageText(currentFolder)).ConfigureAwait(false);
                }
                else
                {
                    // Without MOVE, the message is copied and then flagged \Deleted. In IMAP it
                    // only leaves the source mailbox once an EXPUNGE (action 13) or CLOSE (action
                    // 14) follows.
                    String fallbackCopyCommand;
                    if (!isLoggedIn)
                    {
                        fallbackCopyCommand = @"COPY";
                    }
                    else
                    {
                        fallbackCopyCommand = @"UID COPY";
                    }

                    await CopyMessageAsync(fallbackCopyCommand, searchKey, DecodeMessageText(currentFolder)).ConfigureAwait(false);

                    String storeCommand;
                    if (!isLoggedIn)
                    {
                        storeCommand = @"STORE";
                    }
                    else
                    {
                        storeCommand = @"UID STORE";
                    }
                    await CopyMessageAsync(storeCommand, searchKey, @"+FLAGS (\Deleted)").ConfigureAwait(false);
                }

                break;
                // Deleting only sets the \Deleted flag; no EXPUNGE is sent by this action.
                case 27://DELETE message
                RequireSelectedMailbox();

                await IdleAsync2().ConfigureAwait(false);
                String deleteStoreCommand;
                if (!isLoggedIn)
                {
                    deleteStoreCommand = @"STORE";
                }
                else
                {
                    deleteStoreCommand = @"UID STORE";
                }
                await CopyMessageAsync(deleteStoreCommand, searchKey, @"+FLAGS (\Deleted)").ConfigureAwait(false);
                break;
                case 13://EXPUNGE
                RequireSelectedMailbox();

                await DeleteMailboxAsync("EXPUNGE").ConfigureAwait(false);
                break;
                case 12://CHECK mailbox
                RequireSelectedMailbox();

                await DeleteMailboxAsync("CHECK").ConfigureAwait(false);
                break;
                case 14://CLOSE mailbox
                RequireSelectedMailbox();

                await DeleteMailboxAsync("CLOSE").ConfigureAwait(false);
                break;
                case 15://LIST *
                // The mailbox list is cleared before LIST, so it holds only entries from this
                // reply. currentFolder is the pattern and the reference name is empty.
                mailboxes.Clear();

                await RenameMailboxAsync("LIST \"\"", DecodeMessageText(currentFolder)).ConfigureAwait(false);
                break;
                case 16://LSUB *
                // LSUB clears the same list, so it holds only subscribed entries afterwards.
                mailboxes.Clear();

                await RenameMailboxAsync("LSUB \"\"", DecodeMessageText(currentFolder)).ConfigureAwait(false);
                break;
                case 17://SUBSCRIBE
                await RenameMailboxAsync("SUBSCRIBE" , DecodeMessageText(currentFolder)).ConfigureAwait(false);
                break;
                case 18://UNSUBSCRIBE
                await RenameMailboxAsync("UNSUBSCRIBE" , DecodeMessageText(currentFolder)).ConfigureAwait(false);
                break;
                case 19://FETCH message info
                // Result lists and state are cleared before the fetch. Pending then holds the item
                // list from BuildFetchItems.
                toList.Clear();
                ResetState();
                RequireSelectedMailbox();
                await IdleAsync2().ConfigureAwait(false);
                Pending = BuildFetchItems();

                String statusFetchCommand;
                if (!isLoggedIn)
                {
                    statusFetchCommand = @"FETCH";
                }
                else
                {
                    statusFetchCommand = @"UID FETCH";
                }
                await CopyMessageAsync(statusFetchCommand, searchKey, Pending).ConfigureAwait(false);
                // When the fetch asked for BODYSTRUCTURE but no attachments were recorded, it is
                // sent again with RFC822.HEADER in front and fetchCount set to PhaseDone. For
                // example, "(FLAGS BODYSTRUCTURE)" becomes "(RFC822.HEADER FLAGS BODYSTRUCTURE)".
                if (attachments.Count == 0 && Pending.Contains(@" BODYSTRUCTURE"))
                { //try again if nothing returned for bodystructure
                    fetchCount = PhaseDone;
                    if (Pending.StartsWith(@"(", StringComparison.Ordinal))
                    {
                        Pending = StringUtil._05G(Pending,1);
                    }
                    Pending = @"(RFC822.HEADER " + Pending;

                    String retryFetchCommand;
                    if (!isLoggedIn)
                    {
                        retryFetchCommand = @"FETCH";
                    }
                    else
                    {
                        retryFetchCommand = @"UID FETCH";
                    }
                    await CopyMessageAsync(retryFetchCommand, searchKey, Pending).ConfigureAwait(false);
                }
                break;
                case 20://GET HEADER
                RequireSelectedMailbox();

                await IdleAsync2().ConfigureAwait(false);
                // isMarked selects BODY.PEEK, which in IMAP leaves the \Seen flag unchanged, over
                // RFC822.HEADER.
                if (!isMarked)
                {
                    Pending = @"RFC822.HEADER";
                }
                else
                {
                    Pending = @"BODY.PEEK[HEADER]";
                }
                // With isDraft the UID item is requested too, for example "(BODY.PEEK[HEADER]
                // UID)".
                if (isDraft)
                {
                    Pending = @"(" + Pending + @" UID)";
                }

                String headerFetchCommand;
                if (!isLoggedIn)
                {
                    headerFetchCommand = @"FETCH";
                }
                else
                {
                    headerFetchCommand = @"UID FETCH";
                }
                await CopyMessageAsync(headerFetchCommand, searchKey, Pending).ConfigureAwait(false);
                break;
                case 21://GET MESSAGE
                RequireSelectedMailbox();

                await IdleAsync2().ConfigureAwait(false);
                // uidValidity and highestModSeq act as a 1-based inclusive byte range, turned into
                // IMAP's <offset.length>. For example, 1 and 500 give BODY.PEEK[]<0.500>. This
                // partial form always uses PEEK, whatever isMarked says.
                if (uidValidity > 0 || highestModSeq > 0)
                {
                    Pending = "BODY.PEEK[]<" + ((uidValidity != 0 ? uidValidity - 1 : 0) + ".") + ((highestModSeq > 0 ? (highestModSeq - uidValidity + 1) : 0) + ">");
                }
                else if (isEnabled)
                {
                    if (!isMarked)
                    {
                        Pending = @"RFC822";
                    }
                    else
                    {
                        Pending = @"BODY.PEEK[]";
                    }
                }
                else
                {
                    if (!isMarked)
                    {
                        Pending = @"RFC822.TEXT";
                    }
                    else
                    {
                        Pending = @"BODY.PEEK[TEXT]";
                    }
                }
                if (isDraft)
                {
                    Pending = @"(" + Pending + @" UID)";
                }

                String messageFetchCommand;
                if (!isLoggedIn)
                {
                    messageFetchCommand = @"FETCH";
                }
                else
                {
                    messageFetchCommand = @"UID FETCH";
                }
                await CopyMessageAsync(messageFetchCommand, searchKey, Pending).ConfigureAwait(false);
                break;
                case 50://GET ATTACHED FILE
                RequireSelectedMailbox();
                // A part id is required, and the range end may not be below its start. Both values
                // at 0 still pass, and no range is added then.
                if (partNumber.Length == 0 || highestModSeq < uidValidity)
                {
                    throw new MailException(FetchSizeReply, @"A valid PartId is required for this Action.");
                }
                // For example, partNumber "2" with isMarked set gives "BODY.PEEK[2.MIME]", the
                // MIME header of that part only.
                Pending = @"BODY" + (!isMarked ? "" : @".PEEK") + @"[" + partNumber + @".MIME]";

                String mimeFetchCommand;
                if (!isLoggedIn)
                {
                    mimeFetchCommand = @"FETCH";
                }
                else
                {
                    mimeFetchCommand = @"UID FETCH";
                }
                await CopyMessageAsync(mimeFetchCommand, searchKey, Pending).ConfigureAwait(false);
                break;
                case 22://GET ATTACHED FILES
                RequireSelectedMailbox();
                if (partNumber.Length == 0 || highestModSeq < uidValidity)
                {
                    throw new MailException(FetchSizeReply, @"A valid PartId is required for this Action.");
                }
                // For example, partNumber "1.2" with uidValidity 11 and highestModSeq 20 gives
                // "BODY[1.2]<10.10>": offset 11-1 and length 20-11+1.
                Pending = @"BODY" + ((!isMarked) ? "" : @".PEEK") + @"[" + partNumber + @"]";
                if (uidValidity > 0 || highestModSeq > 0)
                {
                    Pending += @"<" + ((uidValidity != 0 ? uidValidity - 1 : 0) + @".") + ((highestModSeq > 0 ? (highestModSeq - uidValidity + 1) : 0) + @">");
                }

                String partFetchCommand;
                if (!isLoggedIn)
                {
                    partFetchCommand = @"FETCH";
                }
                else
                {
                    partFetchCommand = @"UID FETCH";
                }
                await CopyMessageAsync(partFetchCommand, searchKey, Pending).ConfigureAwait(false);
                break;
                case 23://SET FLAGS
                RequireSelectedMailbox();

                await IdleAsync2().ConfigureAwait(false);

                String setFlagsCommand;
                if (!isLoggedIn)
                {
                    setFlagsCommand = @"STORE";
                }
                else
                {
                    setFlagsCommand = @"UID STORE";
                }
                // The three flag actions differ only in the mode constant passed to
                // BuildFlagCommand: StageAppend, FlagAddMode and FlagRemoveMode.
                await CopyMessageAsync(setFlagsCommand, searchKey, BuildFlagCommand(StageAppend)).ConfigureAwait(false);
                break;
                case 24://ADD FLAGS
                RequireSelectedMailbox();

                await IdleAsync2().ConfigureAwait(false);

                String addFlagsCommand;
                if (!isLoggedIn)
                {
                    addFlagsCommand = @"STORE";
                }
                else
                {
                    addFlagsCommand = @"UID STORE";
                }
                await CopyMessageAsync(addFlagsCommand, searchKey, BuildFlagCommand(FlagAddMode)).ConfigureAwait(false);
                break;
                case 25://REMOVE FLAGS
                RequireSelectedMailbox();

                await IdleAsync2().ConfigureAwait(false);

                String removeFlagsCommand;
                if (!isLoggedIn)
                {
                    removeFlagsCommand = @"STORE";
                }
                else
                {
                    removeFlagsCommand = @"UID STORE";
                }
                await CopyMessageAsync(removeFlagsCommand, searchKey, BuildFlagCommand(FlagRemoveMode)).ConfigureAwait(false);
                break;
                case 31://GETACL
                await RenameMailboxAsync("GETACL" , DecodeMessageText(currentFolder)).ConfigureAwait(false);
                break;
                case 32://DELETEACL
                // userName is the identifier argument for DELETEACL. SETACL below sends userName
                // and password joined by one space as its remaining arguments.
                await CopyMessageAsync("DELETEACL", DecodeMessageText(currentFolder), userName).ConfigureAwait(false);
                break;
                case 33://SETACL
                await CopyMessageAsync("SETACL", DecodeMessageText(currentFolder), userName + @" " + password).ConfigureAwait(false);
                break;
                case 51://GET MIME HEADERS
                RequireSelectedMailbox();

                await IdleAsync2().ConfigureAwait(false);
                //Get the header for the entity (MIME)
                sender = "";
                // Input names the part, so "2" with isMarked set becomes "BODY.PEEK[2.MIME]".
                // sender is emptied first.
                Pending = @"BODY" + ((!isMarked) ? "" : @".PEEK") + @"[" + Input + @".MIME]";
                String mimeHeaderFetchCommand;
                if (!isLoggedIn)
                {
                    mimeHeaderFetchCommand = @"FETCH";
                }
                else
                {
                    mimeHeaderFetchCommand = @"UID FETCH";
                }
                await CopyMessageAsync(mimeHeaderFetchCommand, searchKey, Pending).ConfigureAwait(false);

                break;
                case 28:
                // rootFolder is sent as a bare command line.
                await DeleteMailboxAsync(rootFolder).ConfigureAwait(false);
                break;
                case 52://IDLE
                // The current timeout and worker thread are saved, and the timeout is set to 0
                // while IDLE runs. The inner finally restores both even when the IDLE command
                // throws.
                int Retries = GetTimeout();
                SetTimeout8(0);
                Thread Listener = WorkerThread;
                OnStarting();
                try
                {
                    await DeleteMailboxAsync("IDLE").ConfigureAwait(false);
                }
                finally
                {
                    SetTimeout8(Retries);
                    AttachThread(Listener);
                }
                break;
                case 54://CAPABILITY
                await DeleteMailboxAsync("CAPABILITY").ConfigureAwait(false);
                break;
                }
            }
            finally
            {
                // Clearing connectionState here, whether the action succeeded or threw, is what
                // lets the next call past the busy check at 17.
                connectionState = 0;
                OnStarting();
                fetchCount = 0;
                if (_1TB != null)
                {
                    // Error code 201 on _1TB triggers a reconnect attempt. A MailException from it
                    // is swallowed so any exception from the action itself still propagates.
                    // _Fce() runs whenever _1TB is non-null.
                    if (_1TB.GetErrorCode() == 201)
                    {
                        try
                        {
                            await ConnectInternalAsync(false, false).ConfigureAwait(false);
                        }
                        catch (MailException)
                        { }
                    }
                    _Fce();
                }
                // After the message and part downloads (21 and 22), the outputs are closed on both
                // success and failure.
                switch (Attempt)
                {
                    case 21://GET MESSAGE
                    case 22://GET ATTACHED FILES
                        CloseOutputs();
                        break;
                }
            }
        }
    }
}
