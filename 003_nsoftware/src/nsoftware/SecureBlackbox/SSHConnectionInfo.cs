/*
 * Exposes the negotiated parameters and traffic counters of one SSH connection through
 * SSHConnectionInfo, a read-only wrapper around a ConnectionInfoData record. Every public getter
 * of the wrapper forwards to that record. ConnectionInfoData keeps each value in a public Raw
 * field and fills those fields in bulk from the server's connection object in
 * ImportFromInternalInfo, turning numeric algorithm codes into names through the SBSSHConstants
 * string tables; the fields can also be set one by one or by code. The byte counters and the close
 * reason can be refreshed on each read through an optional UpdateCallback delegate, attached with
 * the InfoUpdated event, before the stored value is returned. Errors of type
 * SecureBlackboxErrorBase raised by the record surface from the wrapper as
 * SecureBlackboxException.
 */
using System;
using Core;

namespace nsoftware.SecureBlackbox {
    /// <summary>
    /// Information about any incoming SSH connection. This is an advanced class, for reading SSH connection parameters.
    /// </summary>
    public class SSHConnectionInfo : ICloneable, IDisposable, IDesignerProperties
    {
        /// <summary>
        /// Backing data object that every property reads through. It is shared, not copied, when
        /// passed to the internal constructor.
        /// </summary>
        private ConnectionInfoData obj;

        /// <summary>
        /// Starts from a fresh ConnectionInfoData, whose constructor runs SetDefaults, so strings
        /// read as empty, numbers as 0 and Version as 2.
        /// </summary>
        public SSHConnectionInfo(){
            obj = new ConnectionInfoData();
        }

        /// <summary>
        /// Wraps an existing data object without copying it. Later changes to that object, such as
        /// an ImportFromInternalInfo call or callback-driven counter updates, show through this
        /// wrapper, and disposing the wrapper disposes that object.
        /// </summary>
        internal SSHConnectionInfo(ConnectionInfoData obj){
            this.obj = obj;
        }

        /// <summary>
        /// Hands back the same instance the wrapper uses, not a copy, so changes made through it
        /// are seen by this wrapper.
        /// </summary>
        internal ConnectionInfoData Unwrap(){
            return obj;
        }
        /// <summary>
        /// Algorithm of the client's key.
        /// </summary>
        [System.ComponentModel.DefaultValue("")]
        public string ClientKeyAlgorithm {
            get {
                // Every getter in this class follows this pattern: the call is forwarded to the
                // data object, and only SecureBlackboxErrorBase is translated into
                // SecureBlackboxException. Other exceptions, including a NullReferenceException
                // after Dispose has cleared obj, pass through unchanged.
                try {
                    return obj.GetClientKeyAlgorithm();
                } catch (SecureBlackboxErrorBase __ex) {
                    throw new SecureBlackboxException(__ex);
                }
            }
        }

        /// <summary>
        /// Key length of the client's key.
        /// </summary>
        [System.ComponentModel.DefaultValue(0)]
        public int ClientKeyBits {
            get {
                try {
                    // Filled from ClientKey.Bits during import, and 0 when the connection had no
                    // client key.
                    return obj.GetClientKeyBits();
                } catch (SecureBlackboxErrorBase __ex) {
                    throw new SecureBlackboxException(__ex);
                }
            }
        }

        /// <summary>
        /// Fingerprint of the client's public key.
        /// </summary>
        [System.ComponentModel.DefaultValue("")]
        public string ClientKeyFingerprint {
            get {
                try {
                    // Holds the client key's SHA-256 fingerprint string after an import, or an
                    // empty string if there was no client key.
                    return obj.GetClientKeyFingerprint();
                } catch (SecureBlackboxErrorBase __ex) {
                    throw new SecureBlackboxException(__ex);
                }
            }
        }

        /// <summary>
        /// When the connection disconnects, this property stores the disconnection reason, as reported by the client.
        /// </summary>
        [System.ComponentModel.DefaultValue("")]
        public string CloseReason {
            get {
                try {
                    // Unlike most getters, this read can first run the data object's update
                    // callback, so the reason reported may be newer than the value captured at
                    // import.
                    return obj.GetCloseReason();
                } catch (SecureBlackboxErrorBase __ex) {
                    throw new SecureBlackboxException(__ex);
                }
            }
        }

        /// <summary>
        /// Compression algorithm used client-to-server.
        /// </summary>
        [System.ComponentModel.DefaultValue("")]
        public string CompressionAlgorithmInbound {
            get {
                try {
                    // Inbound means client-to-server here: the import fills this from the
                    // connection's CS compression code.
                    return obj.GetCompressionInbound();
                } catch (SecureBlackboxErrorBase __ex) {
                    throw new SecureBlackboxException(__ex);
                }
            }
        }

        /// <summary>
        /// Compression algorithm used server-to-client.
        /// </summary>
        [System.ComponentModel.DefaultValue("")]
        public string CompressionAlgorithmOutbound {
            get {
                try {
                    // Outbound means server-to-client: the import fills this from the SC
                    // compression code.
                    return obj.GetCompressionOutbound();
                } catch (SecureBlackboxErrorBase __ex) {
                    throw new SecureBlackboxException(__ex);
                }
            }
        }

        /// <summary>
        /// Encryption algorithm used client-to-server.
        /// </summary>
        [System.ComponentModel.DefaultValue("")]
        public string EncryptionAlgorithmInbound {
            get {
                try {
                    // Empty when the imported client-to-server cipher code fell outside the range
                    // the import accepts.
                    return obj.GetEncryptionInbound();
                } catch (SecureBlackboxErrorBase __ex) {
                    throw new SecureBlackboxException(__ex);
                }
            }
        }

        /// <summary>
        /// Encryption algorithm used server-to-client.
        /// </summary>
        [System.ComponentModel.DefaultValue("")]
        public string EncryptionAlgorithmOutbound {
            get {
                try {
                    // Resolved from the server-to-client cipher code through the same cipher name
                    // table as the inbound value.
                    return obj.GetEncryptionOutbound();
                } catch (SecureBlackboxErrorBase __ex) {
                    throw new SecureBlackboxException(__ex);
                }
            }
        }

        /// <summary>
        /// Key length of the algorithm used to encrypt the inbound traffic.  The smaller this value is, the easier it is to brute force encrypted packets. A typical value for SSH2 connections is 128 bits.
        /// </summary>
        [System.ComponentModel.DefaultValue(0)]
        public int InboundEncryptionKeyBits {
            get {
                try {
                    // Copied directly from the connection's client-to-server key size, with no
                    // range check or mapping.
                    return obj.GetInboundKeyBits();
                } catch (SecureBlackboxErrorBase __ex) {
                    throw new SecureBlackboxException(__ex);
                }
            }
        }

        /// <summary>
        /// Key exchange algorithm used.
        /// </summary>
        [System.ComponentModel.DefaultValue("")]
        public string KexAlgorithm {
            get {
                try {
                    // Empty when the imported key exchange code was outside the range accepted by
                    // ImportFromInternalInfo.
                    return obj.GetKexAlgorithm();
                } catch (SecureBlackboxErrorBase __ex) {
                    throw new SecureBlackboxException(__ex);
                }
            }
        }

        /// <summary>
        /// Kex bits.
        /// </summary>
        [System.ComponentModel.DefaultValue(0)]
        public int KexBits {
            get {
                try {
                    // Copied as a plain number from the connection; it is not derived from the
                    // algorithm name.
                    return obj.GetKexBits();
                } catch (SecureBlackboxErrorBase __ex) {
                    throw new SecureBlackboxException(__ex);
                }
            }
        }

        /// <summary>
        /// Key exchange lines for the connection.
        /// </summary>
        [System.ComponentModel.DefaultValue("")]
        public string KexLines {
            get {
                try {
                    // Copied as one string from the connection's KexLines value with no parsing.
                    return obj.GetKexLines();
                } catch (SecureBlackboxErrorBase __ex) {
                    throw new SecureBlackboxException(__ex);
                }
            }
        }

        /// <summary>
        /// Message authentication method used client-to-server.
        /// </summary>
        [System.ComponentModel.DefaultValue("")]
        public string MacAlgorithmInbound {
            get {
                try {
                    // Resolved from the client-to-server MAC code through the MAC name table, or
                    // empty when that code is out of the checked range.
                    return obj.GetMacInbound();
                } catch (SecureBlackboxErrorBase __ex) {
                    throw new SecureBlackboxException(__ex);
                }
            }
        }

        /// <summary>
        /// Message authentication method used server-to-client.
        /// </summary>
        [System.ComponentModel.DefaultValue("")]
        public string MacAlgorithmOutbound {
            get {
                try {
                    // Resolved from the server-to-client MAC code through the same MAC name table.
                    return obj.GetMacOutbound();
                } catch (SecureBlackboxErrorBase __ex) {
                    throw new SecureBlackboxException(__ex);
                }
            }
        }

        /// <summary>
        /// Key length of the algorithm used to encrypt the outbound traffic.  The smaller this value is, the easier it is to brute force encrypted packets. A typical value for SSH2 connections is 128 bits.
        /// </summary>
        [System.ComponentModel.DefaultValue(0)]
        public int OutboundEncryptionKeyBits {
            get {
                try {
                    // Copied directly from the connection's server-to-client key size.
                    return obj.GetOutboundKeyBits();
                } catch (SecureBlackboxErrorBase __ex) {
                    throw new SecureBlackboxException(__ex);
                }
            }
        }

        /// <summary>
        /// Public key algorithm.
        /// </summary>
        [System.ComponentModel.DefaultValue("")]
        public string PublicKeyAlgorithm {
            get {
                try {
                    // Resolved through the SSH2PublicStrings table, separately from the server and
                    // client key algorithm names, which come from the key objects.
                    return obj.GetPublicKeyAlgorithm();
                } catch (SecureBlackboxErrorBase __ex) {
                    throw new SecureBlackboxException(__ex);
                }
            }
        }

        /// <summary>
        /// The IP address of the connected client.
        /// </summary>
        [System.ComponentModel.DefaultValue("")]
        public string RemoteAddress {
            get {
                try {
                    // Set only at construction, by CopyFrom or by import; the data object offers
                    // no setter for it.
                    return obj.GetRemoteAddress();
                } catch (SecureBlackboxErrorBase __ex) {
                    throw new SecureBlackboxException(__ex);
                }
            }
        }

        /// <summary>
        /// The source port used by the connected client.
        /// </summary>
        [System.ComponentModel.DefaultValue(0)]
        public int RemotePort {
            get {
                try {
                    // Like RemoteAddress, this has no setter on the data object and stays 0 unless
                    // set by constructor, copy or import.
                    return obj.GetRemotePort();
                } catch (SecureBlackboxErrorBase __ex) {
                    throw new SecureBlackboxException(__ex);
                }
            }
        }

        /// <summary>
        /// Server key algorithm.
        /// </summary>
        [System.ComponentModel.DefaultValue("")]
        public string ServerKeyAlgorithm {
            get {
                try {
                    // Only the four algorithm codes handled by the import switch produce a name
                    // here. Other codes leave whatever value the field already had, which is empty
                    // for a fresh object.
                    return obj.GetServerKeyAlgorithm();
                } catch (SecureBlackboxErrorBase __ex) {
                    throw new SecureBlackboxException(__ex);
                }
            }
        }

        /// <summary>
        /// Key length used for the signature algorithm used with the host key. The smaller this is, the easier it is to brute force the host integrity signature.
        /// </summary>
        [System.ComponentModel.DefaultValue(0)]
        public int ServerKeyBits {
            get {
                try {
                    // 0 when the connection had no server key at import time.
                    return obj.GetServerKeyBits();
                } catch (SecureBlackboxErrorBase __ex) {
                    throw new SecureBlackboxException(__ex);
                }
            }
        }

        /// <summary>
        /// Fingerprint of the server's public key
        /// </summary>
        [System.ComponentModel.DefaultValue("")]
        public string ServerKeyFingerprint {
            get {
                try {
                    // SHA-256 based, taken from the server key's FingerprintSHA256String.
                    return obj.GetServerKeyFingerprint();
                } catch (SecureBlackboxErrorBase __ex) {
                    throw new SecureBlackboxException(__ex);
                }
            }
        }

        /// <summary>
        /// The name of client software used.
        /// </summary>
        [System.ComponentModel.DefaultValue("")]
        public string ServerSoftwareName {
            get {
                try {
                    // The import fills this from the connection's ClientSoftwareName, so it
                    // reports the client's software name despite the property name.
                    return obj.GetServerSoftwareName();
                } catch (SecureBlackboxErrorBase __ex) {
                    throw new SecureBlackboxException(__ex);
                }
            }
        }

        /// <summary>
        /// Total number of bytes received over the connection.
        /// </summary>
        [System.ComponentModel.DefaultValue(0)]
        public long TotalBytesReceived {
            get {
                try {
                    // Each read may call the update callback. The callback receives all three live
                    // fields by reference and can refresh sent, received and close reason together
                    // before this value is returned.
                    return obj.GetTotalBytesReceived();
                } catch (SecureBlackboxErrorBase __ex) {
                    throw new SecureBlackboxException(__ex);
                }
            }
        }

        /// <summary>
        /// Total number of bytes sent over the connection.
        /// </summary>
        [System.ComponentModel.DefaultValue(0)]
        public long TotalBytesSent {
            get {
                try {
                    // Same refresh as TotalBytesReceived: one read can update all three
                    // callback-backed fields.
                    return obj.GetTotalBytesSent();
                } catch (SecureBlackboxErrorBase __ex) {
                    throw new SecureBlackboxException(__ex);
                }
            }
        }

        /// <summary>
        /// Version of SSH protocol supported by client connected. 
        /// </summary>
        [System.ComponentModel.DefaultValue(2)]
        public int Version {
            get {
                try {
                    // Any stored protocol code other than 1 reads as 2, so this property only ever
                    // returns 1 or 2.
                    return obj.GetVersion();
                } catch (SecureBlackboxErrorBase __ex) {
                    throw new SecureBlackboxException(__ex);
                }
            }
        }

        /// <summary>
        /// Disposes the data object and drops the reference. The null check makes a second call
        /// harmless, but any property read or Clone afterwards fails with a NullReferenceException.
        /// </summary>
        public void Dispose(){
            if (obj != null && obj != null) {
                ((IDisposable) obj).Dispose();
            }
            obj = null;
        }

        public object Clone() {
            // The clone wraps whatever CloneObject returns, cast to ConnectionInfoData; the cast
            // throws InvalidCastException if that object has another type.
            return new SSHConnectionInfo((ConnectionInfoData) obj.CloneObject());
        }


        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public string[] GetDescriptiveProps(){
            // Delegates designer metadata only when the data object implements
            // IDesignerProperties; otherwise it reports an empty list.
            if (obj is IDesignerProperties) {
                return ((IDesignerProperties)(((object)obj))).GetDescriptiveProps();
            }
            return new string[0];
        }

        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public bool GetShouldSerialize(){
            // Short-circuits to false when the data object does not implement the interface, so
            // the second call is never made on it.
            return (obj is IDesignerProperties) && (((IDesignerProperties)(((object)obj))).GetShouldSerialize());
        }
    }
}
namespace Core {
    /// <summary>
    /// Plain record of one SSH connection's parameters. Each value lives in a public Raw field with
    /// a Get/Set pair and a forwarding property. RemoteAddress and RemotePort have getters but no
    /// setters, and RawConnectionId has neither; all three are set through the constructor,
    /// CopyFrom or ImportFromInternalInfo.
    /// </summary>
    [ParamInfo("SSHConnectionInfo", 2352, "")]
    public class ConnectionInfoData : CloneableItem {
        /// <summary>
        /// Optional delegate that the two byte-counter getters and the close-reason getter invoke
        /// before reading. It is public, filled through the InfoUpdated event, and not copied by
        /// CopyFrom.
        /// </summary>
        public ConnectionStatsEvent UpdateCallback;
        public string RawEncryptionOutbound;
        public string RawEncryptionInbound;
        public int RawOutboundKeyBits;
        public int RawInboundKeyBits;
        public string RawMacOutbound;
        public string RawMacInbound;
        public string RawServerKeyFingerprint;
        public string RawServerKeyAlgorithm;
        public int RawServerKeyBits;
        public string RawClientKeyFingerprint;
        public string RawClientKeyAlgorithm;
        public int RawClientKeyBits;
        public string RawKexAlgorithm;
        public int RawKexBits;
        public string RawPublicKeyAlgorithm;
        public string RawCompressionOutbound;
        public string RawCompressionInbound;
        /// <summary>
        /// Stored as short. SetVersion accepts only 1 or 2, while SetVersionCode, CopyFrom and
        /// ImportFromInternalInfo store any value, which GetVersion then reads as 2 unless it is 1.
        /// </summary>
        public short RawVersion;
        public string RawServerSoftwareName;
        public long RawTotalBytesSent;
        public long RawTotalBytesReceived;
        public string RawKexLines;
        public string RawCloseReason;
        public string RawRemoteAddress;
        public int RawRemotePort;
        /// <summary>
        /// Set by the three-argument constructor and copied by CopyFrom; no getter in this class
        /// exposes it.
        /// </summary>
        public long RawConnectionId;
        /// <summary>
        /// Plain accessors: each Get returns its Raw field and each Set overwrites it with no
        /// validation, so null may be stored. Only Version and the three callback-backed getters
        /// add logic.
        /// </summary>
        public string GetEncryptionOutbound() {
            string a = RawEncryptionOutbound;
            return a;
        }
        public void SetEncryptionOutbound(string a) {
            RawEncryptionOutbound = a;
        }
        public string GetEncryptionInbound() {
            string a = RawEncryptionInbound;
            return a;
        }
        public void SetEncryptionInbound(string a) {
            RawEncryptionInbound = a;
        }
        public int GetOutboundKeyBits() {
            int a = RawOutboundKeyBits;
            return a;
        }
        public void SetOutboundKeyBits(int a) {
            RawOutboundKeyBits = a;
        }
        public int GetInboundKeyBits() {
            int a = RawInboundKeyBits;
            return a;
        }
        public void SetInboundKeyBits(int a) {
            RawInboundKeyBits = a;
        }
        public string GetMacOutbound() {
            string a = RawMacOutbound;
            return a;
        }
        public void SetMacOutbound(string a) {
            RawMacOutbound = a;
        }
        public string GetMacInbound() {
            string a = RawMacInbound;
            return a;
        }
        public void SetMacInbound(string a) {
            RawMacInbound = a;
        }
        public string GetServerKeyFingerprint() {
            string a = RawServerKeyFingerprint;
            return a;
        }
        public void SetServerKeyFingerprint(string a) {
            RawServerKeyFingerprint = a;
        }
        public string GetClientKeyFingerprint() {
            string a = RawClientKeyFingerprint;
            return a;
        }
        public void SetClientKeyFingerprint(string a) {
            RawClientKeyFingerprint = a;
        }
        public string GetClientKeyAlgorithm() {
            string a = RawClientKeyAlgorithm;
            return a;
        }
        public void SetClientKeyAlgorithm(string a) {
            RawClientKeyAlgorithm = a;
        }
        public string GetServerKeyAlgorithm() {
            string a = RawServerKeyAlgorithm;
            return a;
        }
        public void SetServerKeyAlgorithm(string a) {
            RawServerKeyAlgorithm = a;
        }
        public int GetClientKeyBits() {
            int a = RawClientKeyBits;
            return a;
        }
        public void SetClientKeyBits(int a) {
            RawClientKeyBits = a;
        }
        public string GetKexAlgorithm() {
            string a = RawKexAlgorithm;
            return a;
        }
        public void SetKexAlgorithm(string a) {
            RawKexAlgorithm = a;
        }
        public int GetKexBits() {
            int a = RawKexBits;
            return a;
        }
        public void SetKexBits(int a) {
            RawKexBits = a;
        }
        public string GetPublicKeyAlgorithm() {
            string a = RawPublicKeyAlgorithm;
            return a;
        }
        public void SetPublicKeyAlgorithm(string a) {
            RawPublicKeyAlgorithm = a;
        }
        public int GetServerKeyBits() {
            int a = RawServerKeyBits;
            return a;
        }
        public void SetServerKeyBits(int a) {
            RawServerKeyBits = a;
        }
        public string GetCompressionOutbound() {
            string a = RawCompressionOutbound;
            return a;
        }
        public void SetCompressionOutbound(string a) {
            RawCompressionOutbound = a;
        }
        public string GetCompressionInbound() {
            string a = RawCompressionInbound;
            return a;
        }
        public void SetCompressionInbound(string a) {
            RawCompressionInbound = a;
        }
        /// <summary>
        /// Maps the stored code to a protocol version: 1 stays 1, and every other value, including
        /// 0 or 3, reads as 2, so the result is always 1 or 2.
        /// </summary>
        public int GetVersion() {
            int a;
            switch (RawVersion) {
                case 1:
                    a = 1;
                    break;
                default:
                    a = 2;
                    break;
            }
            return a;
        }
        /// <summary>
        /// Only 1 and 2 are accepted. Any other value, for example 3, goes to
        /// ValueUtilities.ThrowWithCode with an unsupported-version message, and RawVersion is not
        /// assigned in that branch.
        /// </summary>
        public void SetVersion(int a) {
            switch (a) {
                case 1:
                    RawVersion = 1;
                    break;
                case 2:
                    RawVersion = 2;
                    break;
                default:
                    ValueUtilities.ThrowWithCode(0x100004, "Unsupported SSH version");
                    break;
            }
        }
        public string GetServerSoftwareName() {
            string a = RawServerSoftwareName;
            return a;
        }
        public void SetServerSoftwareName(string a) {
            RawServerSoftwareName = a;
        }
        /// <summary>
        /// The callback runs before the read so it can overwrite RawTotalBytesSent,
        /// RawTotalBytesReceived and RawCloseReason by reference. With no handler attached, the
        /// stored value is returned as is.
        /// </summary>
        public long GetTotalBytesSent() {
            if (UpdateCallback != null) {
                UpdateCallback(this, ref RawTotalBytesSent, ref RawTotalBytesReceived, ref RawCloseReason);
            }
            long a = RawTotalBytesSent;
            return a;
        }
        /// <summary>
        /// Setting a counter does not stop an attached callback from replacing the value on the
        /// next read.
        /// </summary>
        public void SetTotalBytesSent(long a) {
            RawTotalBytesSent = a;
        }
        public long GetTotalBytesReceived() {
            // Same callback call as in GetTotalBytesSent, so reading received bytes can also
            // change the sent count and close reason.
            if (UpdateCallback != null) {
                UpdateCallback(this, ref RawTotalBytesSent, ref RawTotalBytesReceived, ref RawCloseReason);
            }
            long a = RawTotalBytesReceived;
            return a;
        }
        public void SetTotalBytesReceived(long a) {
            RawTotalBytesReceived = a;
        }
        public string GetKexLines() {
            string a = RawKexLines;
            return a;
        }
        public void SetKexLines(string a) {
            RawKexLines = a;
        }
        public string GetCloseReason() {
            // The close reason is refreshed through the same three-field callback, so it stays in
            // step with the counters.
            if (UpdateCallback != null) {
                UpdateCallback(this, ref RawTotalBytesSent, ref RawTotalBytesReceived, ref RawCloseReason);
            }
            string a = RawCloseReason;
            return a;
        }
        public void SetCloseReason(string a) {
            RawCloseReason = a;
        }
        /// <summary>
        /// Returns the address captured at construction, copy or import; there is no matching
        /// setter.
        /// </summary>
        public string GetRemoteAddress() {
            string a = RawRemoteAddress;
            return a;
        }
        public int GetRemotePort() {
            int a = RawRemotePort;
            return a;
        }
        /// <summary>
        /// Copies every Raw field from another ConnectionInfoData, including RawConnectionId,
        /// RemoteAddress and RemotePort, but not UpdateCallback. The target therefore keeps its own
        /// callback, or none.
        /// </summary>
        public override void CopyFrom(CloneableItem a) {
            // Wrong argument types are reported through ValueUtilities.ThrowInvalidObjectType; the
            // casts below rely on the argument being a ConnectionInfoData.
            if (!(a is ConnectionInfoData)) {
                ValueUtilities.ThrowInvalidObjectType();
            }
            RawEncryptionOutbound = (a as ConnectionInfoData).RawEncryptionOutbound;
            RawEncryptionInbound = (a as ConnectionInfoData).RawEncryptionInbound;
            RawOutboundKeyBits = (a as ConnectionInfoData).RawOutboundKeyBits;
            RawInboundKeyBits = (a as ConnectionInfoData).RawInboundKeyBits;
            RawMacOutbound = (a as ConnectionInfoData).RawMacOutbound;
            RawMacInbound = (a as ConnectionInfoData).RawMacInbound;
            RawServerKeyFingerprint = (a as ConnectionInfoData).RawServerKeyFingerprint;
            RawServerKeyAlgorithm = (a as ConnectionInfoData).RawServerKeyAlgorithm;
            RawServerKeyBits = (a as ConnectionInfoData).RawServerKeyBits;
            RawClientKeyFingerprint = (a as ConnectionInfoData).RawClientKeyFingerprint;
            RawClientKeyAlgorithm = (a as ConnectionInfoData).RawClientKeyAlgorithm;
            RawClientKeyBits = (a as ConnectionInfoData).RawClientKeyBits;
            RawKexAlgorithm = (a as ConnectionInfoData).RawKexAlgorithm;
            RawKexBits = (a as ConnectionInfoData).RawKexBits;
            RawPublicKeyAlgorithm = (a as ConnectionInfoData).RawPublicKeyAlgorithm;
            RawCompressionOutbound = (a as ConnectionInfoData).RawCompressionOutbound;
            RawCompressionInbound = (a as ConnectionInfoData).RawCompressionInbound;
            RawVersion = (a as ConnectionInfoData).RawVersion;
            RawServerSoftwareName = (a as ConnectionInfoData).RawServerSoftwareName;
            RawTotalBytesSent = (a as ConnectionInfoData).RawTotalBytesSent;
            RawTotalBytesReceived = (a as ConnectionInfoData).RawTotalBytesReceived;
            RawKexLines = (a as ConnectionInfoData).RawKexLines;
            RawCloseReason = (a as ConnectionInfoData).RawCloseReason;
            RawConnectionId = (a as ConnectionInfoData).RawConnectionId;
            RawRemoteAddress = (a as ConnectionInfoData).RawRemoteAddress;
            RawRemotePort = (a as ConnectionInfoData).RawRemotePort;
        }
        /// <summary>
        /// Returns a new record in its default state; no values are copied here.
        /// </summary>
        public override CloneableItem NewInstance() {
            CloneableItem a = new ConnectionInfoData();
            return a;
        }
        /// <summary>
        /// Runs SetDefaults so no string field starts as null and Version starts at 2.
        /// </summary>
        public ConnectionInfoData() {
            SetDefaults();
        }
        /// <summary>
        /// Applies defaults first, then sets the connection id, remote address and port. Every
        /// other field therefore starts empty or zero, with Version at 2.
        /// </summary>
        public ConnectionInfoData(long a, string b, int c) {
            SetDefaults();
            RawConnectionId = a;
            RawRemoteAddress = b;
            RawRemotePort = c;
        }
        /// <summary>
        /// Adds nothing of its own; all cleanup is left to CloneableItem.
        /// </summary>
        public override void DisposeManaged() {
            base.DisposeManaged();
        }
        /// <summary>
        /// Resets every Raw field but leaves UpdateCallback alone: strings become empty, numbers 0,
        /// and RawVersion 2, the same default the public Version property declares.
        /// </summary>
        public void SetDefaults() {
            RawEncryptionOutbound = "";
            RawEncryptionInbound = "";
            RawOutboundKeyBits = 0;
            RawInboundKeyBits = 0;
            RawMacOutbound = "";
            RawMacInbound = "";
            RawServerKeyFingerprint = "";
            RawServerKeyAlgorithm = "";
            RawServerKeyBits = 0;
            RawClientKeyFingerprint = "";
            RawClientKeyAlgorithm = "";
            RawClientKeyBits = 0;
            RawKexAlgorithm = "";
            RawKexBits = 0;
            RawPublicKeyAlgorithm = "";
            RawCompressionOutbound = "";
            RawCompressionInbound = "";
            RawVersion = 2;
            RawServerSoftwareName = "";
            RawTotalBytesSent = 0;
            RawTotalBytesReceived = 0;
            RawKexLines = "";
            RawCloseReason = "";
            RawConnectionId = 0;
            RawRemoteAddress = "";
            RawRemotePort = 0;
        }
        /// <summary>
        /// Fills the record from the server's connection info object. Address, port, key sizes,
        /// version, software name, counters, kex lines and close reason are copied as they are.
        /// Algorithm codes become names through SBSSHConstants tables, and each key contributes its
        /// fingerprint, algorithm name and bit size. Info must not be null, since it is
        /// dereferenced at once.
        /// </summary>
        public void ImportFromInternalInfo(SBSimpleSSHServer.TElSimpleSSHServerConnectionInfo Info) {
            RawRemoteAddress = Info.Address;
            RawRemotePort = Info.Port;
            // Each code is used as a table index only when it lies inside the range checked beside
            // it. A negative or too-large code, for example -1, yields an empty string instead of
            // an index error.
            if (Info.EncryptionAlgorithmSC >= 0 && Info.EncryptionAlgorithmSC<=36) {
                RawEncryptionOutbound = SBSSHConstants.__Global.SSH2CipherStrings[Info.EncryptionAlgorithmSC];
            } else {
                RawEncryptionOutbound = "";
            }
            if (Info.EncryptionAlgorithmCS >= 0 && Info.EncryptionAlgorithmCS<=36) {
                RawEncryptionInbound = SBSSHConstants.__Global.SSH2CipherStrings[Info.EncryptionAlgorithmCS];
            } else {
                RawEncryptionInbound = "";
            }
            // Key sizes are copied without range checks or mapping.
            RawOutboundKeyBits = Info.EncryptionKeyBitsSC;
            RawInboundKeyBits = Info.EncryptionKeyBitsCS;
            // Same guard-then-lookup pattern for the MAC names, each side checked against its own
            // bound.
            if (Info.MacAlgorithmSC >= 0 && Info.MacAlgorithmSC<=36) {
                RawMacOutbound = SBSSHConstants.__Global.SSH2MacStrings[Info.MacAlgorithmSC];
            } else {
                RawMacOutbound = "";
            }
            if (Info.MacAlgorithmCS >= 0 && Info.MacAlgorithmCS<=20) {
                RawMacInbound = SBSSHConstants.__Global.SSH2MacStrings[Info.MacAlgorithmCS];
            } else {
                RawMacInbound = "";
            }
            // A missing server key clears fingerprint, algorithm and bits rather than leaving
            // values from an earlier import.
            if (Info.ServerKey != null) {
                RawServerKeyFingerprint = Info.ServerKey.FingerprintSHA256String;
                // Codes 0 to 3 map to RSA, DSS, ECDSA and EdDSA. With no default branch, any other
                // code leaves RawServerKeyAlgorithm as it was, while fingerprint and bits are
                // still updated.
                switch (Info.ServerKey.Algorithm) {
                    case 0:
                        RawServerKeyAlgorithm = "RSA";
                        break;
                    case 1:
                        RawServerKeyAlgorithm = "DSS";
                        break;
                    case 2:
                        RawServerKeyAlgorithm = "ECDSA";
                        break;
                    case 3:
                        RawServerKeyAlgorithm = "EdDSA";
                        break;
                }
                RawServerKeyBits = Info.ServerKey.Bits;
            } else {
                RawServerKeyFingerprint = "";
                RawServerKeyAlgorithm = "";
                RawServerKeyBits = 0;
            }
            // Mirrors the server key handling: a null client key clears all three client key
            // fields.
            if (Info.ClientKey != null) {
                RawClientKeyFingerprint = Info.ClientKey.FingerprintSHA256String;
                // Same four-code mapping as for the server key; other codes keep the previous
                // algorithm name.
                switch (Info.ClientKey.Algorithm) {
                    case 0:
                        RawClientKeyAlgorithm = "RSA";
                        break;
                    case 1:
                        RawClientKeyAlgorithm = "DSS";
                        break;
                    case 2:
                        RawClientKeyAlgorithm = "ECDSA";
                        break;
                    case 3:
                        RawClientKeyAlgorithm = "EdDSA";
                        break;
                }
                RawClientKeyBits = Info.ClientKey.Bits;
            } else {
                RawClientKeyFingerprint = "";
                RawClientKeyAlgorithm = "";
                RawClientKeyBits = 0;
            }
            // Key exchange names are looked up only for codes inside this range; others give an
            // empty string.
            if (Info.KexAlgorithm >= 0 && Info.KexAlgorithm<=31) {
                RawKexAlgorithm = SBSSHConstants.__Global.SSH2KexStrings[Info.KexAlgorithm];
            } else {
                RawKexAlgorithm = "";
            }
            RawKexBits = Info.KexBits;
            // Public key algorithm codes are checked against their own wider range before the
            // SSH2PublicStrings lookup.
            if (Info.PublicKeyAlgorithm >= 0 && Info.PublicKeyAlgorithm<=60) {
                RawPublicKeyAlgorithm = SBSSHConstants.__Global.SSH2PublicStrings[Info.PublicKeyAlgorithm];
            } else {
                RawPublicKeyAlgorithm = "";
            }
            // Compression tables are indexed only for codes 0 to 2 in either direction.
            if (Info.CompressionAlgorithmSC >= 0 && Info.CompressionAlgorithmSC<=2) {
                RawCompressionOutbound = SBSSHConstants.__Global.SSH2CompStrings[Info.CompressionAlgorithmSC];
            } else {
                RawCompressionOutbound = "";
            }
            if (Info.CompressionAlgorithmCS >= 0 && Info.CompressionAlgorithmCS<=2) {
                RawCompressionInbound = SBSSHConstants.__Global.SSH2CompStrings[Info.CompressionAlgorithmCS];
            } else {
                RawCompressionInbound = "";
            }
            // Stores the raw version code without SetVersion's check; GetVersion later reads
            // anything but 1 as 2.
            RawVersion = Info.Version;
            // The client's software name is stored in the field named for server software, so
            // ServerSoftwareName reports the client's value.
            RawServerSoftwareName = Info.ClientSoftwareName;
            // Import overwrites the counters and close reason, but later reads may still refresh
            // them through UpdateCallback.
            RawTotalBytesSent = Info.TotalBytesSent;
            RawTotalBytesReceived = Info.TotalBytesReceived;
            RawKexLines = Info.KexLines;
            RawCloseReason = Info.CloseReason;
        }
        /// <summary>
        /// The ByCode setters index the SBSSHConstants tables directly, without the range checks
        /// ImportFromInternalInfo applies, so the caller must pass a code that is valid for the
        /// table used.
        /// </summary>
        public void SetEncryptionOutboundByCode(short a) {
            RawEncryptionOutbound = SBSSHConstants.__Global.SSH2CipherStrings[a];
        }
        public void SetEncryptionInboundByCode(short a) {
            RawEncryptionInbound = SBSSHConstants.__Global.SSH2CipherStrings[a];
        }
        public void SetMacOutboundByCode(short a) {
            RawMacOutbound = SBSSHConstants.__Global.SSH2MacStrings[a];
        }
        public void SetMacInboundByCode(short a) {
            RawMacInbound = SBSSHConstants.__Global.SSH2MacStrings[a];
        }
        public void SetCompressionOutboundByCode(short a) {
            RawCompressionOutbound = SBSSHConstants.__Global.SSH2CompStrings[a];
        }
        public void SetCompressionInboundByCode(short a) {
            RawCompressionInbound = SBSSHConstants.__Global.SSH2CompStrings[a];
        }
        /// <summary>
        /// Uses the key exchange table, so the code must be valid for that table, not for the
        /// cipher or MAC tables above.
        /// </summary>
        public void SetKexAlgorithmByCode(short a) {
            RawKexAlgorithm = SBSSHConstants.__Global.SSH2KexStrings[a];
        }
        public void SetPublicKeyAlgorithmByCode(short a) {
            RawPublicKeyAlgorithm = SBSSHConstants.__Global.SSH2PublicStrings[a];
        }
        /// <summary>
        /// Stores the code as given, without the 1-or-2 check of SetVersion; GetVersion reads any
        /// code but 1 as 2.
        /// </summary>
        public void SetVersionCode(short a) {
            RawVersion = a;
        }
        /// <summary>
        /// The properties below forward to the Get and Set methods, so they carry the same
        /// behaviour: Version's setter can throw, and the two counters and CloseReason can run
        /// UpdateCallback when read.
        /// </summary>
        public string EncryptionOutboundAlgorithm {
            get {
                return GetEncryptionOutbound();
            }
            set {
                SetEncryptionOutbound(value);
            }
        }
        public string EncryptionInboundAlgorithm {
            get {
                return GetEncryptionInbound();
            }
            set {
                SetEncryptionInbound(value);
            }
        }
        public int OutboundKeyBits {
            get {
                return GetOutboundKeyBits();
            }
            set {
                SetOutboundKeyBits(value);
            }
        }
        public int InboundKeyBits {
            get {
                return GetInboundKeyBits();
            }
            set {
                SetInboundKeyBits(value);
            }
        }
        public string MacOutboundAlgorithm {
            get {
                return GetMacOutbound();
            }
            set {
                SetMacOutbound(value);
            }
        }
        public string MacInboundAlgorithm {
            get {
                return GetMacInbound();
            }
            set {
                SetMacInbound(value);
            }
        }
        public string ServerKeyFingerprint {
            get {
                return GetServerKeyFingerprint();
            }
            set {
                SetServerKeyFingerprint(value);
            }
        }
        public int ServerKeyBits {
            get {
                return GetServerKeyBits();
            }
            set {
                SetServerKeyBits(value);
            }
        }
        public string ClientKeyFingerprint {
            get {
                return GetClientKeyFingerprint();
            }
            set {
                SetClientKeyFingerprint(value);
            }
        }
        public string ClientKeyAlgorithm {
            get {
                return GetClientKeyAlgorithm();
            }
            set {
                SetClientKeyAlgorithm(value);
            }
        }
        public int ClientKeyBits {
            get {
                return GetClientKeyBits();
            }
            set {
                SetClientKeyBits(value);
            }
        }
        public string KexAlgorithm {
            get {
                return GetKexAlgorithm();
            }
            set {
                SetKexAlgorithm(value);
            }
        }
        public int KexBits {
            get {
                return GetKexBits();
            }
            set {
                SetKexBits(value);
            }
        }
        public string PublicKeyAlgorithm {
            get {
                return GetPublicKeyAlgorithm();
            }
            set {
                SetPublicKeyAlgorithm(value);
            }
        }
        public string CompressionOutboundAlgorithm {
            get {
                return GetCompressionOutbound();
            }
            set {
                SetCompressionOutbound(value);
            }
        }
        public string CompressionInboundAlgorithm {
            get {
                return GetCompressionInbound();
            }
            set {
                SetCompressionInbound(value);
            }
        }
        /// <summary>
        /// The setter rejects anything but 1 or 2, and the getter always yields 1 or 2.
        /// </summary>
        public int Version {
            get {
                return GetVersion();
            }
            set {
                SetVersion(value);
            }
        }
        public string ServerSoftwareName {
            get {
                return GetServerSoftwareName();
            }
            set {
                SetServerSoftwareName(value);
            }
        }
        /// <summary>
        /// Reading this property may change other fields, because the callback refreshes all three
        /// live values at once.
        /// </summary>
        public long TotalBytesSent {
            get {
                return GetTotalBytesSent();
            }
            set {
                SetTotalBytesSent(value);
            }
        }
        public long TotalBytesReceived {
            get {
                return GetTotalBytesReceived();
            }
            set {
                SetTotalBytesReceived(value);
            }
        }
        public string KexLines {
            get {
                return GetKexLines();
            }
            set {
                SetKexLines(value);
            }
        }
        /// <summary>
        /// Reading may run the update callback; writing stores the value, which a later callback
        /// run may overwrite.
        /// </summary>
        public string CloseReason {
            get {
                return GetCloseReason();
            }
            set {
                SetCloseReason(value);
            }
        }
        /// <summary>
        /// Attaches or detaches handlers on the public UpdateCallback field with Delegate.Combine
        /// and Delegate.Remove, so several handlers may be chained. Each runs in turn on a counter
        /// or close-reason read, all receiving the same fields by reference, so the last handler's
        /// writes win.
        /// </summary>
        public event ConnectionStatsEvent InfoUpdated {
            add {
                // Because UpdateCallback is a public field, code that assigns it directly bypasses
                // this event and replaces all chained handlers.
                UpdateCallback = (ConnectionStatsEvent) Delegate.Combine(UpdateCallback, value);
            }
            remove {
                // Removing the last handler leaves UpdateCallback null, which turns off the
                // refresh in the three getters.
                UpdateCallback = (ConnectionStatsEvent) Delegate.Remove(UpdateCallback, value);
            }
        }
    }
}
