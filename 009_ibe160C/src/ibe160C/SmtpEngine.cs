namespace ibe160C {
    // SMTP client over the TCP base TcpClientEngineBase: the Smtp component's engine, and the mailer of the AS2
    // receiver (receipts asked to be mailed back, mailto:) and of the AS1 engine. Builds the message
    // headers, sends a message (or queues it to a folder and sends the queue later), verifies and
    // expands addresses, and sends raw commands. The HTML mailer (HtmlMailerEngine) builds on it.
    internal class SmtpEngine : TcpClientEngineBase, Jz {
        private PJ events;
        private string server = "";
        private int port = 25;
        private string from = "", sendTo = "", cc = "", bcc = "", subject = "", messageId = "", date = "";
        private string replyTo = "", returnPath = "", deliveryNotificationTo = "", readReceiptTo = "", headers = "";
        private byte[] body = um.X;
        private EngineStream bodyStream;
        private EngineArrayList recipients = new EngineArrayList();
        private string user = "", password = "", lastReply = "";
        private int authMechanism, sslStartMode = 3, importance, priority, sensitivity;
        private bool acceptAnyServerCert, allowExtensions = true, busy;
        private System.IO.MemoryStream received = new System.IO.MemoryStream();

        public SmtpEngine(object owner, object context) : base(owner, context) {
            events = owner as PJ;
        }

        /// <summary>Sets the mail server ("host" or "host:port").</summary>
        public new void BQ(string value) {
            int colon = (value ?? "").LastIndexOf(':');
            server = colon > 0 ? value.Substring(0, colon) : value ?? "";
            if (colon > 0) port = int.Parse(value.Substring(colon + 1));
        }

        public void SetMailServer(string value) { server = value ?? ""; }
        public string GetMailServer() { return server; }
        public void SetMailPort(int value) { port = value; }
        public int GetMailPort() { return port; }
        public void SetUser(string value) { user = value ?? ""; }
        public string GetUser() { return user; }
        public void SetPassword(string value) { password = value ?? ""; }
        public string GetPassword() { return password; }
        public void SetAuthMechanism(int value) { authMechanism = value; }
        int Jz.d() { return authMechanism; }
        string Jz.H() { return lastReply; }
        public void SetSSLStartMode(int value) { sslStartMode = value; }
        public int GetSSLStartMode() { return sslStartMode; }
        public void Tz(bool value) { acceptAnyServerCert = value; }
        public void SetAllowExtensions(bool value) { allowExtensions = value; }
        public bool GetAllowExtensions() { return allowExtensions; }
        public bool IsIdle() { return !busy; }

        public void SetFrom(string value) { from = value ?? ""; }
        public string GetFrom() { return from; }
        public void SetSendTo(string value) { sendTo = value ?? ""; Recipients(); }
        public string GetSendTo() { return sendTo; }
        public void SetCc(string value) { cc = value ?? ""; Recipients(); }
        public string GetCc() { return cc; }
        public void SetBCc(string value) { bcc = value ?? ""; Recipients(); }
        public string GetBCc() { return bcc; }
        public void SetSubject(string value) { subject = value ?? ""; }
        public string GetSubject() { return subject; }
        public void SetMessageId(string value) { messageId = value ?? ""; }
        public string GetMessageId() { return messageId; }
        public void SetMessageDate(string value) { date = value ?? ""; }
        public string GetMessageDate() { return date; }
        public void SetReplyTo(string value) { replyTo = value ?? ""; }
        public string GetReplyTo() { return replyTo; }
        public void SetReturnPath(string value) { returnPath = value ?? ""; }
        public string GetReturnPath() { return returnPath; }
        public void SetDeliveryNotificationTo(string value) { deliveryNotificationTo = value ?? ""; }
        public string GetDeliveryNotificationTo() { return deliveryNotificationTo; }
        public void SetReadReceiptTo(string value) { readReceiptTo = value ?? ""; }
        public string GetReadReceiptTo() { return readReceiptTo; }
        public void SetImportance(int value) { importance = value; }
        public int GetImportance() { return importance; }
        public void SetPriority(int value) { priority = value; }
        public int GetPriority() { return priority; }
        public void SetSensitivity(int value) { sensitivity = value; }
        public int GetSensitivity() { return sensitivity; }

        /// <summary>Sets the other headers (added after the ones built from the settings).</summary>
        public void SetOtherHeaders(string value) { headers = value ?? ""; }
        public string GetOtherHeaders() { return headers; }

        /// <summary>Sets the message body.</summary>
        public void SetMessageB(byte[] value) { body = value ?? um.X; bodyStream = null; }
        public byte[] GetMessageB() { return body; }
        public void SetMessageText(string value) { SetMessageB(Kb.b(value ?? "", GetCharset())); }
        public string GetMessageText() { return Kb.U(body, GetCharset()); }

        /// <summary>Takes the message body from a stream when the message is sent.</summary>
        public void SetMessageStream(EngineStream stream) { bodyStream = stream; }

        /// <summary>The recipients (addresses of SendTo, Cc and BCc).</summary>
        public EngineArrayList GetMessageRecipients() { return recipients; }

        private void Recipients() {
            recipients = new EngineArrayList();
            foreach (string list in new string[] { sendTo, cc, bcc })
                foreach (string address in list.Split(','))
                    if (address.Trim().Length > 0) recipients.Add(address.Trim().StartsWith("mailto:") ? address.Trim().Substring(7) : address.Trim());
        }

        /// <summary>The message headers: From and To lines (unless the other headers hold them), Cc, Subject, Date, Message-ID, Reply-To, Return-Path, the notification addresses, importance, priority and sensitivity (when given), then the other headers.</summary>
        public string GetMessageHeadersString() {
            string text = "";
            string names = "\r\n" + headers.ToLower();
            if (from.Length > 0 && names.IndexOf("\r\nfrom:") < 0) text += "From: " + from + "\r\n";
            if (sendTo.Length > 0 && names.IndexOf("\r\nto:") < 0) text += "To: " + sendTo + "\r\n";
            if (cc.Length > 0) text += "Cc: " + cc + "\r\n";
            if (subject.Length > 0) text += "Subject: " + subject + "\r\n";
            if (date.Length > 0) text += "Date: " + date + "\r\n";
            if (messageId.Length > 0) text += "Message-ID: <" + messageId + ">\r\n";
            if (replyTo.Length > 0) text += "Reply-To: " + replyTo + "\r\n";
            if (returnPath.Length > 0) text += "Return-Path: " + returnPath + "\r\n";
            if (readReceiptTo.Length > 0) text += "Disposition-Notification-To: " + readReceiptTo + "\r\n";
            if (deliveryNotificationTo.Length > 0) text += "Return-Receipt-To: " + deliveryNotificationTo + "\r\n";
            if (importance > 0 && importance < 4) text += "Importance: " + new string[] { "", "high", "normal", "low" }[importance] + "\r\n";
            if (priority > 0 && priority < 4) text += "Priority: " + new string[] { "", "normal", "urgent", "non-urgent" }[priority] + "\r\n";
            if (sensitivity > 0 && sensitivity < 4) text += "Sensitivity: " + new string[] { "", "Personal", "Private", "Company-Confidential" }[sensitivity] + "\r\n";
            string other = headers.TrimEnd('\r', '\n');
            return text + (other.Length > 0 ? other + "\r\n" : "");
        }

        /// <summary>The message headers as fields.</summary>
        public EngineArrayList GetMessageHeaders() {
            EngineArrayList fields = new EngineArrayList();
            foreach (string line in GetMessageHeadersString().Split(new string[] { "\r\n" }, System.StringSplitOptions.RemoveEmptyEntries)) {
                int colon = line.IndexOf(':');
                if (colon > 0) fields.Add(new HeaderField(line.Substring(0, colon), line.Substring(colon + 1).Trim()));
            }
            return fields;
        }

        /// <summary>Clears the message headers.</summary>
        public new void ResetHeaders() {
            from = sendTo = cc = bcc = subject = messageId = date = replyTo = returnPath = deliveryNotificationTo = readReceiptTo = headers = "";
            importance = priority = sensitivity = 0;
            Recipients();
        }

        private byte[] Message() {
            byte[] text = bodyStream == null ? body : Read(bodyStream);
            return Pb.DS(GetMessageHeadersString() + "\r\n" + Pb.Dj(text));
        }

        private static byte[] Read(EngineStream stream) {
            System.IO.MemoryStream data = new System.IO.MemoryStream();
            byte[] buffer = new byte[8192];
            int count;
            while ((count = stream.k(buffer, 0, buffer.Length)) > 0) data.Write(buffer, 0, count);
            return data.ToArray();
        }

        /// <summary>Connects to the mail server and logs in (AUTH LOGIN when a user is set).</summary>
        public new void Connect() {
            received.SetLength(0);
            K(server, port);
            Reply(220);
            Command((allowExtensions ? "EHLO " : "HELO ") + System.Net.Dns.GetHostName(), 250);
            if (user.Length > 0) {
                Command("AUTH LOGIN", 334);
                Command(System.Convert.ToBase64String(Pb.DS(user)), 334);
                Command(System.Convert.ToBase64String(Pb.DS(password)), 235);
            }
        }

        /// <summary>Connects (true) or disconnects (false).</summary>
        public new void SetConnected(bool value) {
            if (value) Connect(); else Disconnect();
        }

        /// <summary>Quits and disconnects.</summary>
        public void Disconnect() {
            try {
                if (of()) Command("QUIT", 221);
            } finally {
                ov();
            }
        }

        /// <summary>Sends the message.</summary>
        public void Send() { Transaction("MAIL"); }

        /// <summary>Sends the message to the recipients' terminals and mailboxes (SAML).</summary>
        public void SendToTerminalAndEmail() { Transaction("SAML"); }

        /// <summary>Sends the message to the recipients' terminals only (SEND).</summary>
        public void SendToTerminalOnly() { Transaction("SEND"); }

        /// <summary>Sends the message to the recipients' terminals, or else their mailboxes (SOML).</summary>
        public void SendToTerminalOrEmail() { Transaction("SOML"); }

        private void Transaction(string verb) {
            bool connected = of();
            busy = true;
            try {
                if (!connected) Connect();
                Command(verb + " FROM:<" + from + ">", 250);
                for (int i = 0; i < recipients.j(); i++) Command("RCPT TO:<" + recipients.q(i) + ">", 250, 251);
                Command("DATA", 354);
                byte[] data = Pb.DS(("\r\n" + Pb.Dj(Message())).Replace("\r\n.", "\r\n..").Substring(2) + "\r\n.\r\n");
                Bh(data);
                if (events != null) events.FireTransfer(0, data.Length, 100);
                Reply(250);
                if (!connected) Disconnect();
            } catch (EdiEngineException) {
                if (!connected) ov();
                throw;
            } finally {
                busy = false;
            }
        }

        /// <summary>Asks the server to verify an address (VRFY).</summary>
        public void Verify(string address) {
            Connected(() => Command("VRFY " + address, 250, 251, 252));
        }

        /// <summary>Asks the server to expand a mailing list (EXPN); each member is reported.</summary>
        public void Expand(string address) {
            Connected(() => {
                foreach (string line in Command("EXPN " + address, 250))
                    if (events is Px) ((Px)events).FireExpand(line.Substring(System.Math.Min(4, line.Length)));
            });
        }

        /// <summary>Sends a command line and reads the reply (any code).</summary>
        public void SetCommand(string value) {
            Command(value, null);
        }

        private void Connected(System.Action action) {
            bool connected = of();
            if (!connected) Connect();
            try {
                action();
            } finally {
                if (!connected) Disconnect();
            }
        }

        /// <summary>Writes the message to a file in the queue folder (its name is returned).</summary>
        public string Queue(string folder) {
            string path = System.IO.Path.Combine(folder, (messageId.Length > 0 ? messageId : System.Guid.NewGuid().ToString("N")).Replace('@', '_') + ".queued");
            System.IO.File.WriteAllBytes(path, Pb.DS(from + "\r\n" + string.Join(",", (string[])recipients.ToArray(typeof(string))) + "\r\n" + Pb.Dj(Message())));
            return path;
        }

        /// <summary>Sends every message queued in the folder, deleting each file once sent.</summary>
        public void ProcessQueue(string folder) {
            foreach (string path in System.IO.Directory.GetFiles(folder, "*.queued")) {
                string[] parts = Pb.Dj(System.IO.File.ReadAllBytes(path)).Split(new string[] { "\r\n" }, 3, System.StringSplitOptions.None);
                ResetHeaders();
                from = parts[0];
                foreach (string to in parts[1].Split(',')) recipients.Add(to);
                int end = parts[2].IndexOf("\r\n\r\n");
                headers = parts[2].Substring(0, end + 2);
                SetMessageB(Pb.DS(parts[2].Substring(end + 4)));
                Send();
                System.IO.File.Delete(path);
            }
        }

        /// <summary>Resets: disconnects and clears the message and the settings.</summary>
        public override void ca() {
            base.ca();
            ResetHeaders();
            server = user = password = lastReply = "";
            port = 25;
            authMechanism = 0;
            sslStartMode = 3;
            allowExtensions = true;
            SetMessageB(um.X);
        }

        public override void FireError(int code, string description) {
            if (events != null) events.FireError(code, description);
        }

        public override void Q(byte[] data, bool last) {
            received.Write(data, 0, data.Length);
        }

        private string[] Command(string line, params int[] expected) {
            if (events != null) events.FirePITrail(1, line);
            Bh(Pb.DS(line + "\r\n"));
            return Reply(expected);
        }

        /// <summary>Reads a reply (all its lines); a code other than the expected ones fails.</summary>
        private string[] Reply(params int[] expected) {
            System.Collections.Generic.List<string> lines = new System.Collections.Generic.List<string>();
            string line;
            do {
                line = Line();
                lines.Add(line);
            } while (line.Length > 3 && line[3] == '-');
            lastReply = line;
            int code;
            if (line.Length < 3 || !int.TryParse(line.Substring(0, 3), out code) || expected != null && System.Array.IndexOf(expected, code) < 0)
                throw new EdiEngineException(763, "SMTP server: " + line);
            return lines.ToArray();
        }

        /// <summary>The next line from the server, waiting for it up to the timeout.</summary>
        private string Line() {
            long deadline = EngineClock.F() + (GetTimeout() > 0 ? GetTimeout() * 1000L : long.MaxValue / 2);
            while (true) {
                byte[] data = received.ToArray();
                int end = System.Array.IndexOf(data, (byte)'\n');
                if (end >= 0) {
                    received.SetLength(0);
                    received.Write(data, end + 1, data.Length - end - 1);
                    string line = Pb.Dj(Pb.o(data, 0, end)).TrimEnd('\r');
                    if (events != null) events.FirePITrail(0, line);
                    return line;
                }
                if (!of()) throw new EdiEngineException(763, "SMTP server closed the connection.");
                if (EngineClock.F() > deadline) throw new EdiEngineException(1107, "Timeout while waiting for the SMTP server.");
                fp();
            }
        }
    }
}
