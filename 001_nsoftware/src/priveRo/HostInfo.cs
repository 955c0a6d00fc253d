/*
 * Stores a host and port pair that can be read, reassigned and cloned.
 */
using jRU = AeadCipher.CloneableBase;
using System;

namespace priveRo
{
    internal sealed class HostInfo : jRU
    {
        string host;
        int port;

        /// <summary>
        /// Defaults to an empty host and port 0.
        /// </summary>
        public HostInfo() : this("", 0) { }

        public HostInfo(string host) : this(host, 0) { }

        public HostInfo(string host, int port)
        {
            this.host = host;
            this.port = port;
        }

        public string v()
        {
            return host;
        }

        public int s()
        {
            return port;
        }

        public void u(string value)
        {
            host = value;
        }

        public void i(int value)
        {
            port = value;
        }

        /// <summary>
        /// A shallow copy, so calling the setters on the copy leaves the original's host and port
        /// unchanged.
        /// </summary>
        public override Object Clone()
        {
            return MemberwiseClone();
        }
    }
}
