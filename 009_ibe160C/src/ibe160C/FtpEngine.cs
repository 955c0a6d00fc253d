namespace ibe160C {
    // FTP client over the TCP base TcpClientEngineBase: the Ftp component's engine and the AS3 engine's transport.
    // Logs on (USER/PASS/ACCT), changes to the remote path, lists, downloads and uploads (passive
    // or active data connections, TYPE, REST), renames, deletes, makes and removes directories,
    // reads a file's size and time, sends raw commands, and logs off.
    internal sealed class FtpEngine : TcpClientEngineBase {
        private Pu events;
        private string account = "", user = "", password = "", localFile = "", remoteFile = "", remotePath = "", startByte = "", lastReply = "";
        private bool overwrite, passive = true, maskSensitive = true, busy;
        private int transferMode, sslStartMode = 3;
        private EngineStream downloadStream, uploadStream;
        private EngineArrayList dirList = new EngineArrayList();
        private System.IO.MemoryStream received = new System.IO.MemoryStream();

        public FtpEngine(object owner, object context) : base(owner, context) {
            events = owner as Pu;
            SetRemotePort(21);
        }

        public void @if(string value) { account = value ?? ""; }
        public string GetAccount() { return account; }
        public void SetUser(string value) { user = value ?? ""; }
        public new string GetUser() { return user; }
        public void SetPassword(string value) { password = value ?? ""; }
        public string GetPassword() { return password; }
        public void SetRemoteHost(string value) { BQ(value ?? ""); }
        public void SetLocalFile(string value) { localFile = value ?? ""; }
        public new string GetLocalFile() { return localFile; }
        public void SetRemoteFile(string value) { remoteFile = value ?? ""; }
        public string GetRemoteFile() { return remoteFile; }
        public void SetStartByte(string value) { startByte = value ?? ""; }
        public string GetStartByte() { return startByte; }
        public void SetOverwrite(bool value) { overwrite = value; }
        public bool GetOverwrite() { return overwrite; }
        public void SetPassive(bool value) { passive = value; }
        public bool IsPassive() { return passive; }
        public void SetTransferMode(int value) { transferMode = value; if (of()) Type(); }
        public int GetTransferMode() { return transferMode; }
        public void SetSSLStartMode(int value) { sslStartMode = value; }
        public int GetSSLStartMode() { return sslStartMode; }
        public void TQ(bool value) { maskSensitive = value; }
        public bool vY() { return maskSensitive; }
        public new string GetLastReply() { return lastReply; }
        public bool IsIdle() { return !busy; }
        public EngineArrayList GetDirList() { return dirList; }
        public void SetDownloadStream(EngineStream stream) { downloadStream = stream; }
        public void SetUploadStream(EngineStream stream) { uploadStream = stream; }

        /// <summary>Sets the remote path; when logged on, changes to it.</summary>
        public void SetRemotePath(string value) {
            if (of() && (value ?? "").Length > 0) Command("CWD " + value, 250);
            remotePath = value ?? "";
        }

        /// <summary>The remote path (the server's working directory when logged on).</summary>
        public string GetRemotePath() {
            if (!of()) return remotePath;
            string reply = Command("PWD", 257);
            int open = reply.IndexOf('"'), close = reply.LastIndexOf('"');
            return close > open ? reply.Substring(open + 1, close - open - 1) : remotePath;
        }

        /// <summary>Logs on to RemoteHost:RemotePort and changes to the remote path.</summary>
        public new void Logon() {
            received.SetLength(0);
            K(base.GetRemoteHost(), GetRemotePort());
            try {
                Reply(220);
                int code = Code(Command("USER " + user, 230, 331, 332));
                if (code == 331) code = Code(Command("PASS " + password, 230, 202, 332));
                if (code == 332) Command("ACCT " + account, 230, 202);
                if (remotePath.Length > 0) Command("CWD " + remotePath, 250);
                Type();
            } catch (EdiEngineException) {
                ov();
                throw;
            }
        }

        /// <summary>Logs off (QUIT) and disconnects.</summary>
        public void Logoff() {
            try {
                if (of()) Command("QUIT", 221);
            } finally {
                ov();
            }
        }

        /// <summary>Logs on (true) or off (false).</summary>
        public void @is(bool value) {
            if (value) Logon(); else Logoff();
        }

        /// <summary>Sends a command line and reads the reply (any code).</summary>
        public void @in(string value) { Command(value, null); }

        public void DeleteFile(string fileName) { Command("DELE " + fileName, 250); }
        public void MakeDirectory(string directory) { Command("MKD " + directory, 257); }
        public void RemoveDirectory(string directory) { Command("RMD " + directory, 250); }

        /// <summary>Renames RemoteFile to the new name.</summary>
        public void RenameFile(string newName) {
            Command("RNFR " + remoteFile, 350);
            Command("RNTO " + newName, 250);
        }

        /// <summary>Whether RemoteFile exists (SIZE answers it).</summary>
        public new bool GetFileExists() { return Code(Command("SIZE " + remoteFile, 213, 550)) == 213; }

        public long GetFileSize() { return long.Parse(Command("SIZE " + remoteFile, 213).Substring(4).Trim()); }
        public string GetFileTime() { return Command("MDTM " + remoteFile, 213).Substring(4).Trim(); }

        /// <summary>Aborts the transfer in progress.</summary>
        public void Abort() {
            if (of()) Command("ABOR", null);
        }

        /// <summary>Downloads RemoteFile to LocalFile, the download stream, or (neither set) the Transfer event only.</summary>
        public void Download() {
            if (localFile.Length > 0 && System.IO.File.Exists(localFile) && !overwrite && startByte.Length == 0)
                throw new EdiEngineException(118, "Local file already exists and Overwrite is false.");
            System.IO.Stream target = downloadStream != null ? (System.IO.Stream)downloadStream
                : localFile.Length > 0 ? new System.IO.FileStream(localFile, startByte.Length > 0 ? System.IO.FileMode.Append : System.IO.FileMode.Create) : null;
            try {
                Transfer((startByte.Length > 0 ? "REST " + startByte + "\n" : "") + "RETR " + remoteFile, 1, null, target);
            } finally {
                if (target != null && downloadStream == null) target.Close();
            }
        }

        public void Upload() { Upload("STOR " + remoteFile); }
        public void Append() { Upload("APPE " + remoteFile); }
        public void StoreUnique() { Upload("STOU"); }

        private void Upload(string command) {
            System.IO.Stream source = uploadStream != null ? (System.IO.Stream)uploadStream : new System.IO.FileStream(localFile, System.IO.FileMode.Open, System.IO.FileAccess.Read);
            try {
                Transfer(command, 0, source, null);
            } finally {
                if (uploadStream == null) source.Close();
            }
        }

        /// <summary>Lists the names matching RemoteFile (NLST).</summary>
        public void ListDirectory() { List("NLST", false); }

        /// <summary>Lists the entries matching RemoteFile in long form (LIST).</summary>
        public void ListDirectoryLong() { List("LIST", true); }

        private void List(string verb, bool longForm) {
            System.IO.MemoryStream text = new System.IO.MemoryStream();
            Transfer(verb + (remoteFile.Length > 0 ? " " + remoteFile : ""), 1, null, text);
            dirList = new EngineArrayList();
            foreach (string line in Pb.Dj(text.ToArray()).Split(new string[] { "\r\n", "\n" }, System.StringSplitOptions.RemoveEmptyEntries)) {
                string[] parts = line.Split(new char[] { ' ' }, 9, System.StringSplitOptions.RemoveEmptyEntries);
                bool unix = longForm && parts.Length == 9;
                long size = 0;
                if (unix) long.TryParse(parts[4], out size);
                dirList.Add(line);
                if (events != null) events.FireDirList(line, unix ? parts[8] : line, unix && line.StartsWith("d"), size, unix ? parts[5] + " " + parts[6] + " " + parts[7] : "");
            }
        }

        /// <summary>Runs a transfer command over a data connection (passive or active); direction 0 sends source, 1 reads into target.</summary>
        private void Transfer(string commands, int direction, System.IO.Stream source, System.IO.Stream target) {
            busy = true;
            System.Net.Sockets.TcpListener listener = null;
            System.Net.Sockets.TcpClient data = null;
            try {
                if (passive) {
                    string reply = Command("PASV", 227);
                    string[] n = System.Text.RegularExpressions.Regex.Match(reply, @"(\d+),(\d+),(\d+),(\d+),(\d+),(\d+)").Value.Split(',');
                    data = new System.Net.Sockets.TcpClient(n[0] + "." + n[1] + "." + n[2] + "." + n[3], int.Parse(n[4]) * 256 + int.Parse(n[5]));
                } else {
                    System.Net.IPAddress local = ((System.Net.IPEndPoint)Ez()).Address;
                    listener = new System.Net.Sockets.TcpListener(local, 0);
                    listener.Start();
                    int port = ((System.Net.IPEndPoint)listener.LocalEndpoint).Port;
                    Command("PORT " + local.ToString().Replace('.', ',') + "," + port / 256 + "," + port % 256, 200);
                }
                string[] lines = commands.Split('\n');
                for (int i = 0; i < lines.Length - 1; i++) Command(lines[i], 350);
                Command(lines[lines.Length - 1], 125, 150);
                if (listener != null) data = listener.AcceptTcpClient();
                if (events != null) events.FireStartTransfer(direction);
                System.IO.Stream stream = data.GetStream();
                byte[] buffer = new byte[8192];
                long total = 0;
                int count;
                while ((count = direction == 0 ? source.Read(buffer, 0, buffer.Length) : stream.Read(buffer, 0, buffer.Length)) > 0) {
                    byte[] chunk = Pb.o(buffer, 0, count);
                    if (direction == 0) stream.Write(chunk, 0, count); else if (target != null) target.Write(chunk, 0, count);
                    total += count;
                    if (events != null) events.FireTransfer(direction, total, 0, chunk);
                }
                data.Close();
                data = null;
                Reply(226, 250);
                if (events != null) events.FireEndTransfer(direction);
            } catch (System.Exception ex) when (!(ex is EdiEngineException)) {
                throw new EdiEngineException(ex, 1120, "Data connection failed: " + ex.Message);
            } finally {
                if (data != null) data.Close();
                if (listener != null) listener.Stop();
                busy = false;
            }
        }

        private void Type() {
            if (transferMode == 1) Command("TYPE A", 200);
            else if (transferMode == 2) Command("TYPE I", 200);
        }

        /// <summary>Resets: disconnects and clears the settings.</summary>
        public override void ca() {
            base.ca();
            account = user = password = localFile = remoteFile = remotePath = startByte = lastReply = "";
            overwrite = false;
            passive = true;
            transferMode = 0;
            downloadStream = uploadStream = null;
            dirList = new EngineArrayList();
            SetRemotePort(21);
        }

        public override void FireError(int code, string description) {
            if (events != null) events.FireError(code, description);
        }

        public override void Q(byte[] data, bool last) {
            received.Write(data, 0, data.Length);
        }

        private static int Code(string reply) { return int.Parse(reply.Substring(0, 3)); }

        private string Command(string line, params int[] expected) {
            if (events != null) events.FirePITrail(1, maskSensitive && line.StartsWith("PASS ") ? "PASS ********" : line);
            Bh(Pb.DS(line + "\r\n"));
            return Reply(expected);
        }

        /// <summary>Reads a reply (its last line is returned); a code other than the expected ones fails with that code.</summary>
        private string Reply(params int[] expected) {
            string line = Line();
            if (line.Length > 3 && line[3] == '-') {
                string end = line.Substring(0, 3) + " ";
                while (!line.StartsWith(end)) line = Line();
            }
            lastReply = line;
            int code;
            if (line.Length < 3 || !int.TryParse(line.Substring(0, 3), out code)) throw new EdiEngineException(1120, "FTP server: " + line);
            if (expected != null && System.Array.IndexOf(expected, code) < 0) throw new EdiEngineException(code, "FTP server: " + line);
            return line;
        }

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
                if (!of()) throw new EdiEngineException(1120, "FTP server closed the connection.");
                if (EngineClock.F() > deadline) throw new EdiEngineException(1107, "Timeout while waiting for the FTP server.");
                fp();
            }
        }
    }
}
