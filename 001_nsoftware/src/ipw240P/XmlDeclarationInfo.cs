/*
 * Holds the version, encoding and standalone flag of an XML declaration, which default to "1.0",
 * "utf-8" and true; Reset restores those defaults.
 */
using euQ = AeadCipher.CloneableBase;
using System;
namespace ipw240P 
{
    internal sealed class XmlDeclarationInfo : euQ {
        private String version = "1.0";
        private String encoding = "utf-8";
        private bool standalone = true;
        public XmlDeclarationInfo() {
        }
        /// <summary>
        /// Takes the values as given; unlike the setters, it does not map null to "".
        /// </summary>
        public XmlDeclarationInfo(String version, String encoding, bool standalone) {
            this.version = version;
            this.encoding = encoding;
            this.standalone = standalone;
        }
        public void Reset() {
            version = "1.0";
            encoding = "utf-8";
            standalone = true;
        }
        public String GetVersion()
        {
            return version;
        }
        public void SetVersion(String value)
        {
            // The setters store null as "", so HasNoVersion is true after SetVersion(null) or
            // SetVersion("").
            version = (object)value == null ? "" : value;
        }
        public String GetEncoding()
        {
            return encoding;
        }
        public void SetEncoding(String value)
        {
            encoding = (object)value == null ? "" : value;
        }
        public bool IsStandalone()
        {
            return standalone;
        }
        public void SetStandalone(bool value)
        {
            standalone = value;
        }
        public bool HasNoVersion()
        {
            return version.Length <= 0;
        }
        /// <summary>
        /// MemberwiseClone gives a copy that does not change with the original, since the fields
        /// are immutable strings and a bool.
        /// </summary>
        public override Object Clone() {
            return MemberwiseClone();
        }
    }
}
