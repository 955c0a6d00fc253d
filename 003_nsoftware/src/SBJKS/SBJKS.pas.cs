/*
 * Declares the alias and password callbacks, each returning bool with its answer in a ref string,
 * and the TJKSEntry record.
 */
using System; using SBJKS; using System.ComponentModel; using System.Collections.Generic; using System.Runtime.InteropServices; using System.Text; using System.IO;
namespace SBJKS {
    public delegate bool TElJKSAliasNeededEvent(SBX509.TElX509Certificate Cert, ref string Alias);
    public delegate bool TElJKSPasswordEvent(string Alias, ref string Password);
    /// <summary>
    /// As a struct, TJKSEntry is copied by value, but the copies share the same EncodedKey and
    /// Certificate_Chain arrays.
    /// </summary>
    public struct TJKSEntry
    {
        public string Alias;
        public System.DateTime CreationDate;
        public byte[] EncodedKey;
        public SBX509.TElX509Certificate[] Certificate_Chain;
    }
}
