namespace ibe160C {
    // SFTP engine over the SSH.NET SFTP client: upload (from LocalFile or a stream, from StartByte
    // or appending), download (to LocalFile or a stream), listing, file and folder commands, and
    // file attributes. RemoteFile is taken under RemotePath unless it starts with "/". Direction
    // in the transfer events: 0 upload, 1 download.
    internal class SftpEngine : rf {
        private string localFile = "";
        private string remoteFile = "";
        private string remotePath = "";
        private bool overwrite;
        private long startByte;
        private EngineStream uploadStream, downloadStream;
        private rP fileAttributes;
        private EngineArrayList dirList = new EngineArrayList();
        private EngineArrayList queue = new EngineArrayList();
        private bool busy;
        private rx events;

        public SftpEngine(object owner, object context) : base(owner, context) {
            events = owner as rx;
        }

        protected override Renci.SshNet.BaseClient MakeClient(Renci.SshNet.ConnectionInfo connection) {
            return new Renci.SshNet.SftpClient(connection);
        }

        private Renci.SshNet.SftpClient Sftp() {
            if (!of()) throw new EdiEngineException(1110, "Not logged on.");
            return (Renci.SshNet.SftpClient)ssh;
        }

        public override void k(int statusCode, string description) {
            if (events != null) events.FireConnected(statusCode, description);
        }

        public override void V(int statusCode, string description) {
            if (events != null) events.FireDisconnected(statusCode, description);
        }

        public string GetLocalFile() { return localFile; }
        public new void SetLocalFile(string value) { localFile = value ?? ""; }
        public string GetRemoteFile() { return remoteFile; }
        public new void SetRemoteFile(string value) { remoteFile = value ?? ""; }
        public bool GetOverwrite() { return overwrite; }
        public void SetOverwrite(bool value) { overwrite = value; }
        public long GetStartByte() { return startByte; }
        public void SetStartByte(long value) { startByte = value; }
        public bool IsIdle() { return !busy; }
        public EngineArrayList GetDirList() { return dirList; }
        public void SetDownloadStream(EngineStream stream) { downloadStream = stream; }
        public void SetUploadStream(EngineStream stream) { uploadStream = stream; }

        /// <summary>The remote folder: the server's working folder once logged on.</summary>
        public string GetRemotePath() { return of() ? Sftp().WorkingDirectory : remotePath; }

        public void SetRemotePath(string value) {
            remotePath = value ?? "";
            if (of() && remotePath.Length > 0) Run(() => Sftp().ChangeDirectory(remotePath), "");
        }

        private string Remote(string name) {
            if (name.StartsWith("/") || remotePath.Length == 0) return name;
            return remotePath.TrimEnd('/') + "/" + name;
        }

        private void Run(System.Action action, string file) {
            try {
                action();
            } catch (EdiEngineException) {
                throw;
            } catch (Renci.SshNet.Common.SftpPathNotFoundException ex) {
                throw new EdiEngineException(ex, 1120, "No such file: " + file);
            } catch (Renci.SshNet.Common.SftpPermissionDeniedException ex) {
                throw new EdiEngineException(ex, 1121, "Permission denied: " + file);
            } catch (System.Exception ex) {
                throw new EdiEngineException(ex, 1122, "SFTP error: " + ex.Message);
            }
        }

        /// <summary>Queues a local/remote pair for the next Upload or Download.</summary>
        public void QueueFile(string local, string remote) { queue.Add(new string[] { local ?? "", remote ?? "" }); }
        public void ResetQueue() { queue.Clear(); }

        private System.Collections.Generic.List<string[]> Transfers() {
            System.Collections.Generic.List<string[]> pairs = new System.Collections.Generic.List<string[]>();
            foreach (string[] pair in queue) pairs.Add(pair);
            if (pairs.Count == 0) pairs.Add(new string[] { localFile, remoteFile });
            queue.Clear();
            return pairs;
        }

        public void Upload() { foreach (string[] pair in Transfers()) Upload(pair[0], pair[1], false); }
        public void Append() { foreach (string[] pair in Transfers()) Upload(pair[0], pair[1], true); }
        public new void Download() { foreach (string[] pair in Transfers()) Download(pair[0], pair[1]); }

        private void Upload(string local, string remote, bool append) {
            Renci.SshNet.SftpClient sftp = Sftp();
            if (Pb.Dp(remote)) throw new EdiEngineException(1111, "RemoteFile is required.");
            System.IO.Stream source = uploadStream != null ? (System.IO.Stream)uploadStream : null;
            if (source == null && Pb.Dp(local)) throw new EdiEngineException(1112, "LocalFile or an upload stream is required.");
            busy = true;
            try {
                Run(() => {
                    if (source == null) source = System.IO.File.OpenRead(local);
                    if (startByte > 0 && source.CanSeek) source.Seek(startByte, System.IO.SeekOrigin.Begin);
                    System.IO.FileMode mode = append ? System.IO.FileMode.Append : startByte > 0 ? System.IO.FileMode.OpenOrCreate : System.IO.FileMode.Create;
                    using (System.IO.Stream target = sftp.Open(Remote(remote), mode, System.IO.FileAccess.Write)) {
                        if (!append && startByte > 0) target.Seek(startByte, System.IO.SeekOrigin.Begin);
                        Copy(0, local, remote, source, target, source.CanSeek ? source.Length : -1);
                    }
                }, remote);
            } finally {
                if (source != null && uploadStream == null) source.Dispose();
                busy = false;
            }
        }

        private void Download(string local, string remote) {
            Renci.SshNet.SftpClient sftp = Sftp();
            if (Pb.Dp(remote)) throw new EdiEngineException(1111, "RemoteFile is required.");
            if (downloadStream == null && Pb.Dp(local)) throw new EdiEngineException(1112, "LocalFile or a download stream is required.");
            if (downloadStream == null && startByte == 0 && !overwrite && System.IO.File.Exists(local)) throw new EdiEngineException(1113, "Local file already exists: " + local);
            busy = true;
            System.IO.Stream target = downloadStream;
            try {
                Run(() => {
                    using (Renci.SshNet.Sftp.SftpFileStream source = sftp.Open(Remote(remote), System.IO.FileMode.Open, System.IO.FileAccess.Read)) {
                        if (startByte > 0) source.Seek(startByte, System.IO.SeekOrigin.Begin);
                        if (target == null) target = new System.IO.FileStream(local, startByte > 0 ? System.IO.FileMode.Append : System.IO.FileMode.Create, System.IO.FileAccess.Write);
                        Copy(1, local, remote, source, target, source.Length);
                    }
                }, remote);
            } finally {
                if (target != null && downloadStream == null) target.Dispose();
                busy = false;
            }
        }

        private void Copy(int direction, string local, string remote, System.IO.Stream source, System.IO.Stream target, long length) {
            if (events != null) events.FireStartTransfer(direction, local, remote);
            byte[] buffer = new byte[32768];
            long done = 0;
            int read;
            while ((read = source.Read(buffer, 0, buffer.Length)) > 0) {
                target.Write(buffer, 0, read);
                done += read;
                bool[] cancel = { false };
                if (events != null) events.FireTransfer(direction, local, remote, done, length > 0 ? (int)(done * 100 / length) : 0, Pb.o(buffer, 0, read), cancel);
                if (cancel[0]) throw new EdiEngineException(1114, "Transfer canceled.");
            }
            target.Flush();
            if (events != null) events.FireEndTransfer(direction, local, remote);
        }

        /// <summary>Lists RemotePath (RemoteFile, when set, is a file mask with * and ?).</summary>
        public void ListDirectory() {
            Renci.SshNet.SftpClient sftp = Sftp();
            dirList.Clear();
            string folder = remotePath.Length > 0 ? remotePath : sftp.WorkingDirectory;
            string mask = Pb.Dp(remoteFile) ? "*" : remoteFile;
            System.Text.RegularExpressions.Regex match = new System.Text.RegularExpressions.Regex("^" + System.Text.RegularExpressions.Regex.Escape(mask).Replace("\\*", ".*").Replace("\\?", ".") + "$");
            Run(() => {
                foreach (Renci.SshNet.Sftp.ISftpFile entry in sftp.ListDirectory(folder)) {
                    if (entry.Name == "." || entry.Name == ".." || !match.IsMatch(entry.Name)) continue;
                    rP attributes = new rP(entry.Attributes);
                    string line = attributes.Line(entry.Name);
                    dirList.Add(line);
                    if (events != null) events.FireDirList(line, entry.Name, entry.IsDirectory, entry.Length, entry.LastWriteTime.ToString("MM/dd/yyyy HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture));
                }
            }, folder);
        }

        public void DeleteFile(string file) { Renci.SshNet.SftpClient sftp = Sftp(); Run(() => sftp.DeleteFile(Remote(file)), file); }
        public void MakeDirectory(string folder) { Renci.SshNet.SftpClient sftp = Sftp(); Run(() => sftp.CreateDirectory(Remote(folder)), folder); }
        public void RemoveDirectory(string folder) { Renci.SshNet.SftpClient sftp = Sftp(); Run(() => sftp.DeleteDirectory(Remote(folder)), folder); }

        /// <summary>Renames RemoteFile to the new name.</summary>
        public void RenameFile(string newName) {
            Renci.SshNet.SftpClient sftp = Sftp();
            Run(() => sftp.RenameFile(Remote(remoteFile), Remote(newName)), remoteFile);
            remoteFile = newName;
        }

        /// <summary>Whether RemoteFile is there.</summary>
        public bool GetFileExists() {
            Renci.SshNet.SftpClient sftp = Sftp();
            bool exists = false;
            Run(() => exists = sftp.Exists(Remote(remoteFile)), remoteFile);
            return exists;
        }

        /// <summary>The attributes of RemoteFile (those set with SetFileAttributes, until they are applied).</summary>
        public rP GetFileAttributes() {
            if (fileAttributes != null || !of() || Pb.Dp(remoteFile)) return fileAttributes;
            rP attributes = null;
            Run(() => attributes = new rP(Sftp().GetAttributes(Remote(remoteFile))), remoteFile);
            return attributes;
        }

        public void SetFileAttributes(rP value) { fileAttributes = value; }

        /// <summary>Applies the attributes set with SetFileAttributes to RemoteFile.</summary>
        public void UpdateFileAttributes() {
            Renci.SshNet.SftpClient sftp = Sftp();
            if (fileAttributes == null) throw new EdiEngineException(1115, "No file attributes are set.");
            Run(() => {
                Renci.SshNet.Sftp.SftpFileAttributes attributes = sftp.GetAttributes(Remote(remoteFile));
                fileAttributes.ApplyTo(attributes);
                sftp.SetAttributes(Remote(remoteFile), attributes);
            }, remoteFile);
            fileAttributes = null;
        }

        // Raw SSH packets belong to SSH.NET, which gives no access to them.
        public string EncodePacket(byte[] packet) { throw RawPackets(); }
        public byte[] DecodePacket(string packet) { throw RawPackets(); }
        public string GetSSHParam(byte[] payload, string field) { throw RawPackets(); }
        public byte[] GetSSHParamBytes(byte[] payload, string field) { throw RawPackets(); }
        public byte[] SetSSHParam(byte[] payload, string fieldType, string fieldValue) { throw RawPackets(); }

        private static EdiEngineException RawPackets() {
            return new EdiEngineException(1116, "SSH packets are handled by the SSH library and cannot be read or built here.");
        }

        public override void ca() {
            base.ca();
            localFile = remoteFile = remotePath = "";
            overwrite = false;
            startByte = 0;
            uploadStream = downloadStream = null;
            fileAttributes = null;
            dirList.Clear();
            queue.Clear();
        }
    }
}
