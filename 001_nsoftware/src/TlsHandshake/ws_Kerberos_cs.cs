namespace TlsHandshake
{
    internal class LogMessage : CancellableBase
    {
        protected internal string Text;
        protected internal string Source;
        protected internal string Tag;

        /// <summary>
        /// Fields start as empty strings rather than null.
        /// </summary>
        public LogMessage() : this(string.Empty, string.Empty, string.Empty) { }
        public LogMessage(string text, string source, string tag)
        {
            Text = text;
            Source = source;
            Tag = tag;
        }

        public string GetText()
        {
            return Text;
        }
        public string GetSource()
        {
            return Source;
        }
        public string GetTag()
        {
            return Tag;
        }
        public void SetText(string value)
        {
            Text = value;
        }
        public void SetSource(string value)
        {
            Source = value;
        }
        public void SetTag(string value)
        {
            Tag = value;
        }

        public override object Clone()
        {
            // Shallow copy; the string fields are immutable, so setting them on the clone leaves
            // the original unchanged.
            return MemberwiseClone();
        }
    }


    // KerberosLogger again (kbsecurityreference.cs holds the other copy); this one logs through HttpConnection, not in the build.
#if KERBEROS_HTTP_LOGGER
    internal class KerberosLogger : ErrorText
    {   
        private HttpConnection connection; 

        public KerberosLogger(object first, object second, HttpConnection owner) : base(first, second)
        {
            connection = owner; 
        }

        public override async System.Threading.Tasks.Task LogAsync(int level, string message, string source, System.Threading.CancellationToken cancellationToken)
        {
            // Once Disconnect has run, messages are dropped. The caller's source is replaced by
            // "Kerberos" and the text gets a "[Kerberos] " prefix.
            if (connection != null)
                await connection.LogAsync(level, "[Kerberos] " + message, "Kerberos").ConfigureAwait(false);
        }

        public override async System.Threading.Tasks.Task LogDirectionAsync(int direction, string description, System.Threading.CancellationToken cancellationToken)
        {
            // Direction notices always go out at level 3, e.g. direction 1 with "x" becomes
            // "[Kerberos] Direction: 1, Description: x".
            if (connection != null)
                await connection.LogAsync(3, "[Kerberos] Direction: " + direction + ", Description: " + description, "Kerberos").ConfigureAwait(false);
        }

        /// <summary>
        /// After this, both log methods return without logging.
        /// </summary>
        public void Disconnect()
        {
            connection = null; 
        }
    }
#endif
}
