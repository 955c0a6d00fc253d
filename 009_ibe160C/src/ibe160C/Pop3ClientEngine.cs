namespace ibe160C {
    // POP3 client of the AS1 engine (As1SenderEngine), over the TCP client base TcpClientEngineBase: connects and logs in,
    // reads the message count, a message's headers (TOP n 0), size (LIST n) and UID (UIDL n),
    // retrieves (RETR n) and deletes (DELE n) messages, and quits.
    internal sealed class Pop3ClientEngine : TcpClientEngineBase {
        private Pg events;
        private int sslStartMode = 3;
        private bool acceptAnyServerCert;
        private string user = "", password = "";
        private int messageCount, messageNumber = 1, messageSize;
        private string headers = "", text = "", uid = "";
        private byte[] body = um.X;
        private System.IO.MemoryStream received = new System.IO.MemoryStream();

        public Pop3ClientEngine(object owner, object context) : base(owner, context) {
            events = owner as Pg;
        }

        public void TJ(int value) { sslStartMode = value; }
        public int vl() { return sslStartMode; }
        public void Tz(bool value) { acceptAnyServerCert = value; }
        public bool vS() { return acceptAnyServerCert; }
        public void e(string value) { BQ(value); }
        public void U(int value) { SetRemotePort(value); }
        public void i(string value) { user = value ?? ""; }
        public string UY() { return user; }
        public void w(string value) { password = value ?? ""; }
        public string Uc() { return password; }
        public int Ur() { return messageCount; }
        public void S(int value) { messageNumber = value; }
        public int Ug() { return messageNumber; }
        public string Uk() { return headers; }
        /// <summary>The header fields of the message retrieved.</summary>
        public EngineArrayList UN() { EngineArrayList fields = new EngineArrayList(); MimeHeaders.F(fields, headers); return fields; }
        public byte[] UV() { return body; }
        public string Ui() { return text; }
        public int Uq() { return messageSize; }
        public string US() { return uid; }
        public string UO() { return Header("From"); }
        public string fW() { return Header("To"); }
        public string Uh() { return Header("Cc"); }
        public string Up() { return Header("Date"); }
        public string UZ() { return Header("Reply-To"); }
        public string Uj() { return Header("Subject"); }

        /// <summary>Connects, logs in and reads the message count.</summary>
        public void U() {
            received.SetLength(0);
            BC(true);
            Reply();
            Command("USER " + user);
            Command("PASS " + password);
            string[] stat = Command("STAT").Split(' ');
            messageCount = stat.Length > 1 ? int.Parse(stat[1]) : 0;
        }

        /// <summary>Reads the current message's headers, size and UID.</summary>
        public void d() {
            string[] list = Command("LIST " + messageNumber).Split(' ');
            messageSize = list.Length > 2 ? int.Parse(list[2]) : 0;
            string[] uidl = Command("UIDL " + messageNumber).Split(' ');
            uid = uidl.Length > 2 ? uidl[2] : "";
            Command("TOP " + messageNumber + " 0");
            Split(MultiLine());
        }

        /// <summary>Retrieves the current message.</summary>
        public void b() {
            Command("RETR " + messageNumber);
            Split(MultiLine());
        }

        /// <summary>Deletes the current message.</summary>
        public void m() {
            Command("DELE " + messageNumber);
        }

        /// <summary>Quits and disconnects.</summary>
        public void T() {
            try {
                if (of()) Command("QUIT");
            } finally {
                ov();
            }
        }

        public override void Q(byte[] data, bool last) {
            received.Write(data, 0, data.Length);
        }

        private void Split(string message) {
            int end = message.IndexOf("\r\n\r\n");
            headers = end < 0 ? message : message.Substring(0, end + 2);
            text = end < 0 ? "" : message.Substring(end + 4);
            body = Pb.DS(text);
            foreach (string line in headers.Replace("\r\n ", " ").Replace("\r\n\t", " ").Split(new string[] { "\r\n" }, System.StringSplitOptions.RemoveEmptyEntries)) {
                int colon = line.IndexOf(':');
                if (colon > 0 && events != null) events.FireHeader(line.Substring(0, colon), line.Substring(colon + 1).Trim());
            }
        }

        private string Header(string name) {
            foreach (string line in headers.Replace("\r\n ", " ").Replace("\r\n\t", " ").Split(new string[] { "\r\n" }, System.StringSplitOptions.None)) {
                if (line.StartsWith(name + ":", System.StringComparison.OrdinalIgnoreCase)) return line.Substring(name.Length + 1).Trim();
            }
            return "";
        }

        private string Command(string line) {
            if (events != null) events.FirePITrail(1, line);
            Bh(Pb.DS(line + "\r\n"));
            return Reply();
        }

        private string Reply() {
            string line = Line();
            if (!line.StartsWith("+OK")) throw new EdiEngineException(770, "POP server: " + line);
            return line;
        }

        private string MultiLine() {
            System.Text.StringBuilder message = new System.Text.StringBuilder();
            string line;
            while ((line = Line()) != ".") message.Append(line.StartsWith("..") ? line.Substring(1) : line).Append("\r\n");
            return message.ToString();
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
                if (!of()) throw new EdiEngineException(770, "POP server closed the connection.");
                if (EngineClock.F() > deadline) throw new EdiEngineException(1107, "Timeout while waiting for the POP server.");
                fp();
            }
        }
    }
}
