namespace ibe160C {
    // SMTP client of the AS2 receiver, for receipts asked to be mailed back (mailto:), and of the
    // AS1 engine: sends a message, or queues it to a folder and sends the queue later.
    internal sealed class Yv : Jz {
        private string server = "";
        private int port = 25;
        private string from = "";
        private string headers = "";
        private byte[] body = um.X;
        private CI recipients = new CI();
        private string user = "", password = "", subject = "", messageId = "";
        private int authMechanism, sslStartMode = 3;
        private bool acceptAnyServerCert;
        private Yl firewall;
        private nq sslAcceptServerCert, sslCert;

        public Yv(object owner, object context) {
        }

        /// <summary>Sets the mail server ("host" or "host:port").</summary>
        public void BQ(string value) {
            int colon = (value ?? "").LastIndexOf(':');
            server = colon > 0 ? value.Substring(0, colon) : value ?? "";
            if (colon > 0) port = int.Parse(value.Substring(colon + 1));
        }

        public void OO(string value) { server = value ?? ""; }
        public void Og(int value) { port = value; }
        public void Oc(string value) { user = value ?? ""; }
        public void OE(string value) { password = value ?? ""; }
        public void cu(int value) { authMechanism = value; }
        public int d() { return authMechanism; }
        public void Ot(string value) { subject = value ?? ""; }
        public void gc(string value) { messageId = value ?? ""; }
        public string Kl() { return messageId; }
        public void TJ(int value) { sslStartMode = value; }
        public int vl() { return sslStartMode; }
        public void Tz(bool value) { acceptAnyServerCert = value; }
        public void a(bool value) { }
        public void Bx(Yl value) { firewall = value; }
        public Yl oo() { return firewall; }
        public void Tm(nq value) { sslAcceptServerCert = value; }
        public void cR(nq value) { sslCert = value; }

        /// <summary>Sets the sender address.</summary>
        public void Oh(string value) { from = value ?? ""; }

        /// <summary>Sets the message headers.</summary>
        public void OL(string value) { headers = value ?? ""; }

        /// <summary>Sets the message body.</summary>
        public void OY(byte[] value) { body = value ?? um.X; }

        /// <summary>Adds a recipient address (a "mailto:" prefix is dropped).</summary>
        public void Ok(string value) {
            string address = value ?? "";
            if (address.StartsWith("mailto:")) address = address.Substring(7);
            recipients.Add(address);
        }

        /// <summary>Sends the message.</summary>
        public void EB() {
            try {
                using (System.Net.Sockets.TcpClient client = new System.Net.Sockets.TcpClient(server, port)) {
                    System.IO.Stream stream = client.GetStream();
                    Reply(stream, 220);
                    Command(stream, "HELO " + System.Net.Dns.GetHostName(), 250);
                    if (user.Length > 0) {
                        Command(stream, "AUTH LOGIN", 334);
                        Command(stream, System.Convert.ToBase64String(Pb.DS(user)), 334);
                        Command(stream, System.Convert.ToBase64String(Pb.DS(password)), 235);
                    }
                    Command(stream, "MAIL FROM:<" + from + ">", 250);
                    for (int i = 0; i < recipients.j(); i++) Command(stream, "RCPT TO:<" + recipients.q(i) + ">", 250);
                    Command(stream, "DATA", 354);
                    byte[] data = Pb.DS(Pb.Dj(Message()).Replace("\r\n.", "\r\n..") + "\r\n.\r\n");
                    stream.Write(data, 0, data.Length);
                    Reply(stream, 250);
                    Command(stream, "QUIT", 221);
                }
            } catch (System.IO.IOException ex) {
                throw new PA(763, "SMTP error: " + ex.Message);
            } catch (System.Net.Sockets.SocketException ex) {
                throw new PA(763, "SMTP error: " + ex.Message);
            }
        }

        /// <summary>The message text: From and To lines (unless the headers hold them), Subject and Message-ID when set, the headers, the body.</summary>
        private byte[] Message() {
            string text = "";
            string names = "\r\n" + headers.ToLower();
            if (from.Length > 0 && names.IndexOf("\r\nfrom:") < 0) text += "From: " + from + "\r\n";
            if (recipients.j() > 0 && names.IndexOf("\r\nto:") < 0) text += "To: " + string.Join(", ", (string[])recipients.ToArray(typeof(string))) + "\r\n";
            if (subject.Length > 0) text += "Subject: " + subject + "\r\n";
            if (messageId.Length > 0) text += "Message-ID: <" + messageId + ">\r\n";
            return Pb.DS(text + headers.TrimEnd('\r', '\n') + "\r\n\r\n" + Pb.Dj(body));
        }

        /// <summary>Writes the message to a file in the queue folder (its name is returned).</summary>
        public string EL(string folder) {
            string path = System.IO.Path.Combine(folder, (messageId.Length > 0 ? messageId : System.Guid.NewGuid().ToString("N")).Replace('@', '_') + ".queued");
            System.IO.File.WriteAllBytes(path, Pb.DS(from + "\r\n" + string.Join(",", (string[])recipients.ToArray(typeof(string))) + "\r\n" + Pb.Dj(Message())));
            return path;
        }

        /// <summary>Sends every message queued in the folder, deleting each file once sent.</summary>
        public void Et(string folder) {
            foreach (string path in System.IO.Directory.GetFiles(folder, "*.queued")) {
                string[] parts = Pb.Dj(System.IO.File.ReadAllBytes(path)).Split(new string[] { "\r\n" }, 3, System.StringSplitOptions.None);
                from = parts[0];
                recipients = new CI();
                foreach (string to in parts[1].Split(',')) recipients.Add(to);
                subject = messageId = "";
                int end = parts[2].IndexOf("\r\n\r\n");
                headers = parts[2].Substring(0, end + 2);
                body = Pb.DS(parts[2].Substring(end + 4));
                EB();
                System.IO.File.Delete(path);
            }
        }

        private static void Command(System.IO.Stream stream, string line, int expected) {
            byte[] data = Pb.DS(line + "\r\n");
            stream.Write(data, 0, data.Length);
            Reply(stream, expected);
        }

        private static void Reply(System.IO.Stream stream, int expected) {
            string line;
            do {
                System.Text.StringBuilder text = new System.Text.StringBuilder();
                int c;
                while ((c = stream.ReadByte()) >= 0 && c != '\n') if (c != '\r') text.Append((char)c);
                line = text.ToString();
                if (c < 0) throw new PA(763, "SMTP server closed the connection.");
            } while (line.Length > 3 && line[3] == '-');
            if (line.Length < 3 || int.Parse(line.Substring(0, 3)) != expected) throw new PA(763, "SMTP server: " + line);
        }
    }
}
