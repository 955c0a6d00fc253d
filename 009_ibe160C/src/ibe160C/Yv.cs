namespace ibe160C {
    // SMTP client of the AS2 receiver, for receipts asked to be mailed back (mailto:).
    internal sealed class Yv {
        private string server = "";
        private int port = 25;
        private string from = "";
        private string headers = "";
        private byte[] body = um.X;
        private CI recipients = new CI();

        public Yv(object owner, object context) {
        }

        /// <summary>Sets the mail server ("host" or "host:port").</summary>
        public void BQ(string value) {
            int colon = (value ?? "").LastIndexOf(':');
            server = colon > 0 ? value.Substring(0, colon) : value ?? "";
            if (colon > 0) port = int.Parse(value.Substring(colon + 1));
        }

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
                    Command(stream, "MAIL FROM:<" + from + ">", 250);
                    for (int i = 0; i < recipients.j(); i++) Command(stream, "RCPT TO:<" + recipients.q(i) + ">", 250);
                    Command(stream, "DATA", 354);
                    string text = headers.TrimEnd('\r', '\n') + "\r\n\r\n" + Pb.Dj(body).Replace("\r\n.", "\r\n..");
                    byte[] data = Pb.DS(text + "\r\n.\r\n");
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
