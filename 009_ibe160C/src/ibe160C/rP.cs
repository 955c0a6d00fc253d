namespace ibe160C {
    // Attributes of a remote SFTP file: size, type, permission bits and times (Unix seconds, UTC).
    internal sealed class rP {
        private long size;
        private bool directory;
        private int permissions = -1;
        private long modifiedTime = -1, accessTime = -1;

        public rP() {
        }

        public rP(Renci.SshNet.Sftp.SftpFileAttributes attributes) {
            size = attributes.Size;
            directory = attributes.IsDirectory;
            permissions = (attributes.OwnerCanRead ? 256 : 0) | (attributes.OwnerCanWrite ? 128 : 0) | (attributes.OwnerCanExecute ? 64 : 0)
                | (attributes.GroupCanRead ? 32 : 0) | (attributes.GroupCanWrite ? 16 : 0) | (attributes.GroupCanExecute ? 8 : 0)
                | (attributes.OthersCanRead ? 4 : 0) | (attributes.OthersCanWrite ? 2 : 0) | (attributes.OthersCanExecute ? 1 : 0);
            modifiedTime = Seconds(attributes.LastWriteTimeUtc);
            accessTime = Seconds(attributes.LastAccessTimeUtc);
        }

        private static long Seconds(System.DateTime utc) {
            return (long)(utc - new System.DateTime(1970, 1, 1, 0, 0, 0, System.DateTimeKind.Utc)).TotalSeconds;
        }

        private static System.DateTime Time(long seconds) {
            return new System.DateTime(1970, 1, 1, 0, 0, 0, System.DateTimeKind.Utc).AddSeconds(seconds);
        }

        public long Size { get { return size; } }
        public bool IsDir { get { return directory; } }
        /// <summary>Permission bits (octal 777 form); -1 leaves them as they are when the attributes are applied.</summary>
        public int Permissions { get { return permissions; } set { permissions = value; } }
        /// <summary>Last write time; -1 leaves it as it is when the attributes are applied.</summary>
        public long ModifiedTime { get { return modifiedTime; } set { modifiedTime = value; } }
        /// <summary>Last access time; -1 leaves it as it is when the attributes are applied.</summary>
        public long AccessTime { get { return accessTime; } set { accessTime = value; } }

        /// <summary>Writes the permissions and times that are set into the server's attributes.</summary>
        public void ApplyTo(Renci.SshNet.Sftp.SftpFileAttributes attributes) {
            if (permissions >= 0) attributes.SetPermissions((short)System.Convert.ToInt16(System.Convert.ToString(permissions & 511, 8)));
            if (modifiedTime >= 0) attributes.LastWriteTimeUtc = Time(modifiedTime);
            if (accessTime >= 0) attributes.LastAccessTimeUtc = Time(accessTime);
        }

        /// <summary>An ls -l style line for the entry.</summary>
        public string Line(string name) {
            char[] mode = "-rwxrwxrwx".ToCharArray();
            if (directory) mode[0] = 'd';
            for (int bit = 0; bit < 9; bit++) if (permissions < 0 || (permissions & (256 >> bit)) == 0) mode[bit + 1] = '-';
            return new string(mode) + " 1 owner group " + size + " " + Time(modifiedTime).ToString("MMM dd HH:mm", System.Globalization.CultureInfo.InvariantCulture) + " " + name;
        }
    }
}
