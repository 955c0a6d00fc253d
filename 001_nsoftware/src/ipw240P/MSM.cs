/*
 * Holds one certificate entry with its subject text and MD5, SHA1 and SHA256 digests of the
 * certificate, each computed on first request and then cached in its own field.
 */
namespace ipw240P {
    using System;
    using System.Security.Cryptography;

    sealed class MSM {
        public string b() {
            if (q.Length == 0 && this.Q != null)
                q = MQI.z("MD5", this.Q.V());
            return q;
        }

        public string J() {
            if (wwf.Length == 0 && this.Q != null)
                wwf = MQI.z("SHA1", this.Q.V());
            return wwf;
        }

        public string w() {
            if (this.d.Length == 0 && this.Q != null)
                this.d = MQI.z("SHA256", this.Q.V());
            return this.d;
        }

        internal String F = "";
        internal String u = "";
        internal String q = "";
        internal String wwf = "";
        internal String d = "";
        internal eJo Q = null;
        /// <summary>
        /// Set on a certificate generated for a key that came without one.
        /// </summary>
        internal bool wwg = false;
    }
}
