/*
 * Forwards IMAP session callbacks to an optional event sink, firing nothing when the sink is null,
 * and some callbacks also append records to lists on the instance. Header, mailbox, message-info
 * and message-part callbacks store an entry only while the matching limit field is -1 or the
 * current count is below a positive limit, but their events still fire for every call. SetProfile
 * picks the FETCH item list, and AppendGmailExtensions reads the same profile to decide whether
 * Gmail search keys are added to a criteria string.
 */
using System;

namespace FtpClient
{
    internal partial class ImapClient : ImapSessionBase
    {
        public virtual void OnIdle(string message, bool[] cancel)
        {
            if (this.eventSink != null)
                this.eventSink.FireIdleInfo(message, cancel);
        }

        public override void OnConnectionStatus(string connectionEvent, int statusCode, string description, string detail)
        {
            // Only three of the four arguments reach the sink; detail is not passed on.
            if (this.eventSink != null)
                this.eventSink.FireConnectionStatus(connectionEvent, statusCode, description);
        }

        public override void OnStartTransfer(int direction)
        {
            if (this.eventSink != null)
                this.eventSink.FireStartTransfer(direction);
        }

        public override void OnEndTransfer(int direction)
        {
            if (this.eventSink != null)
                this.eventSink.FireEndTransfer(direction);
        }

        public virtual void OnHeader(string field, string value)
        {
            if (this.eventSink != null)
                this.eventSink.FireHeader(field, value);
        }

        private void RecordHeader(string field, string value, bool folded)
        {
            // An empty field name marks a folded continuation line, which joins the last stored
            // header. With currentIndex 3, new headers are added only while the count is below 3,
            // but continuation lines still join the third entry once the count is 3.
            if (field.Length == 0 && this.headers.Count > 0 && (this.currentIndex == -1 || this.headers.Count <= this.currentIndex))
            {
                ((HeaderEntry)FtpLogging.ListUtil.GetLast(this.headers)).AppendValue(value, folded);
            }
            else if (field.Length > 0 && (this.currentIndex == -1 || this.headers.Count < this.currentIndex))
            {
                this.headers.Add(new HeaderEntry(field, value));
            }

            // Fires for every header line, including lines that were not stored because the limit
            // was reached.
            this.OnHeader(field, value);
        }

        public override void OnPITrail(int direction, string message)
        {
            // Calls ResetTimeout(0) on every protocol trail line before the event is forwarded.
            this.ResetTimeout(0);
            if (this.eventSink != null)
                this.eventSink.FirePITrail(direction, message);
        }

        public void OnMailboxAcl(string mailbox, string user, string rights)
        {
            if (this.eventSink != null)
                this.eventSink.FireMailboxACL(mailbox, user, rights);
        }

        public virtual void OnMailboxList(string mailbox, string separator, string flags)
        {
            // A lastUid of -1 stores every mailbox, and 0 stores none. With lastUid 2, the first
            // two mailboxes are stored and a third is only reported to the sink.
            if (this.lastUid == -1 || this.lastUid > 0 && this.GetMailboxCount() < this.lastUid)
            {
                ConnectionInfo entry = new ConnectionInfo(mailbox, separator, flags);
                this.mailboxes.Add(entry);
            }

            if (this.eventSink != null)
                this.eventSink.FireMailboxList(mailbox, separator, flags);
        }

        public virtual void OnMessageInfo(string messageId, string subject, string messageDate, string from, string flags, long size, string gmMessageId, string gmThreadId, string gmLabels)
        {
            // These fields are overwritten on every call, even when the entry is not stored, so
            // they keep the Gmail values of the last message reported.
            this.authorizationId = gmMessageId;
            this.messageReference = gmThreadId;
            this.fetchResult = gmLabels;
            if (this.highestUid == -1 || this.highestUid > 0 && this.GetBccCount() < this.highestUid)
            {
                ConnectionDetails info = new ConnectionDetails(messageId, subject, messageDate, from, flags, size, gmMessageId, gmThreadId, gmLabels);
                this.bcc.Add(info);
            }

            // The entry is stored even when isTlsActive suppresses the sink event.
            if (this.eventSink != null && !this.isTlsActive)
                this.eventSink.FireMessageInfo(messageId, subject, messageDate, from, flags, size);
        }

        public virtual void OnMessagePart(string partId, long size, string contentType, string fileName, string contentEncoding, string parameters, string multipartMode, string contentId, string contentDescription)
        {
            if (this.lowestUid == -1 || this.lowestUid > 0 && this.GetCcCount() < this.lowestUid)
            {
                MessagePart part = new MessagePart(partId, size, contentType, fileName, contentEncoding, parameters, multipartMode, contentId, contentDescription);
                this.bodyParts.Add(part);
            }

            if (this.eventSink != null && !this.isTlsActive)
                this.eventSink.FireMessagePart(partId, size, contentType, fileName, contentEncoding, parameters, multipartMode, contentId, contentDescription);
        }

        public virtual void OnTransfer(int direction, int bytesTransferred, string text)
        {
            if (this.eventSink != null)
                this.eventSink.FireTransfer(direction, bytesTransferred, this.Parts[direction].GetPercentDone(bytesTransferred), text);
        }

        private byte[] NormalizeBody(byte[] body)
        {
            // A body whose decoded text is null, empty or "NIL" in any case is replaced by
            // Defaults.Standard; any other body is returned unchanged.
            return this.NormalizeString(this.DecodeToken(body)).Equals("") ? Defaults.Standard : body;
        }

        private string NormalizeString(string value)
        {
            // "NIL" is matched case-insensitively, so "nil" also becomes an empty string.
            return value != null && !StringUtil.EqualsIgnoreCase(value, "NIL") ? value : "";
        }

        public long GetTotalBytes()
        {
            return this.GetByteCount();
        }

        public void SetProfile(string value)
        {
            this.profile = value;
            // string.Contains is case-sensitive, so a profile of "Gmail" does not match, is not
            // blank, and throws error 202.
            if (this.profile.Contains("gmail"))
                this.fetchItems = "(FLAGS INTERNALDATE RFC822.SIZE ENVELOPE BODYSTRUCTURE X-GM-MSGID X-GM-THRID X-GM-LABELS)";
            else if (StringUtil.IsBlank(this.profile))
            {
                this.fetchItems = "(FLAGS INTERNALDATE RFC822.SIZE ENVELOPE BODYSTRUCTURE)";
            }
            else
            {
                OAuthException ex = new OAuthException(202, "Invalid Profile value: " + value);
                throw ex;
            }
        }

        private string AppendGmailExtensions(string criteria)
        {
            if (this.profile.Contains("gmail"))
            {
                // Backslashes are doubled before quotes are escaped, so the backslashes added for
                // quotes are not doubled again; a"b becomes X-GM-RAW "a\"b". A space is inserted
                // only when the criteria is non-empty and does not already end in one.
                if (this.gmailRaw.Length > 0)
                    criteria = criteria + (criteria.Length > 0 && !criteria.EndsWith(" ", StringComparison.Ordinal) ? " " : "") + "X-GM-RAW \"" + this.gmailRaw.Replace("\\", "\\\\").Replace("\"", "\\\"") + '"';
                if (this.gmailMessageId.Length > 0)
                    criteria = criteria + (criteria.Length > 0 && !criteria.EndsWith(" ", StringComparison.Ordinal) ? " " : "") + "X-GM-MSGID " + this.gmailMessageId;
                if (this.gmailThreadId.Length > 0)
                    criteria = criteria + (criteria.Length > 0 && !criteria.EndsWith(" ", StringComparison.Ordinal) ? " " : "") + "X-GM-THRID " + this.gmailThreadId;
                // One outer parenthesis is stripped from each end, so "(Inbox Work)" adds
                // X-GM-LABELS Inbox Work, and "()" adds nothing.
                string str = this.bodyStructureText;
                if (str.StartsWith("(", StringComparison.Ordinal))
                    str = StringUtil.SubstringFrom(str, 1);
                if (str.EndsWith(")", StringComparison.Ordinal))
                    str = StringUtil.Substring(str, 0, str.Length - 1);
                if (str.Length > 0)
                    criteria = criteria + (criteria.Length > 0 && !criteria.EndsWith(" ", StringComparison.Ordinal) ? " " : "") + "X-GM-LABELS " + str;
            }

            return criteria;
        }
    }
}
