using System;
using Core;

namespace nsoftware.SecureBlackbox {
    /// <summary>
    /// Represents an SSH key pair and basic key properties. This is an advanced class, for manipulating SSH keys.
    /// </summary>
    public class SSHKey : ICloneable, IDisposable, IDesignerProperties
    {
        /// <summary>
        /// Every member delegates to this wrapped key; it is null after Dispose.
        /// </summary>
        private SshKey obj;

        /// <summary>
        /// Loads key pair from an SSH-2-style byte blob.
        /// </summary>
        /// <param name="bytes">Key bytes.</param>
        /// <param name="startIndex">Key start index.</param>
        /// <param name="count">Number of bytes in key.</param>
        /// <param name="password">Decryption password for encrypted key blobs and regular PEM-encoded private keys. Specify an empty string for regular private keys.</param>
        public SSHKey(byte[] bytes, int startIndex, int count, string password){
            // Internal errors raised while parsing or decrypting the key are rethrown as
            // SecureBlackboxException.
            try {
                // The input array is cloned so that later changes to the caller's buffer cannot
                // affect the key; a null array is passed through for the inner constructor to
                // handle.
                obj = new SshKey(bytes != null ? ((byte[]) bytes.Clone()) : null, startIndex, count, password);
            } catch (SecureBlackboxErrorBase __ex) {
                throw new SecureBlackboxException(__ex);
            }
        }

        /// <summary>
        /// Loads SSH public key from an SSH-2-style byte blob.
        /// </summary>
        /// <param name="bytes">Key bytes.</param>
        /// <param name="startIndex">Key start index.</param>
        /// <param name="count">Number of bytes in key.</param>
        public SSHKey(byte[] bytes, int startIndex, int count){
            try {
                obj = new SshKey(bytes != null ? ((byte[]) bytes.Clone()) : null, startIndex, count);
            } catch (SecureBlackboxErrorBase __ex) {
                throw new SecureBlackboxException(__ex);
            }
        }

        /// <summary>
        /// Load key from an open .NET stream.
        /// </summary>
        /// <param name="stream">Stream.</param>
        /// <param name="password">Optional password.</param>
        public SSHKey(System.IO.Stream stream, string password){
            try {
                // The stream is passed on unchanged; this wrapper neither copies, rewinds nor
                // closes it.
                obj = new SshKey(stream, password);
            } catch (SecureBlackboxErrorBase __ex) {
                throw new SecureBlackboxException(__ex);
            }
        }

        /// <summary>
        /// Loads SSH key from a .NET stream.
        /// </summary>
        /// <param name="stream">.NET stream containing the key.</param>
        public SSHKey(System.IO.Stream stream){
            try {
                obj = new SshKey(stream);
            } catch (SecureBlackboxErrorBase __ex) {
                throw new SecureBlackboxException(__ex);
            }
        }

        /// <summary>
        /// Loads SSH key from a file.
        /// </summary>
        /// <param name="path">File name to load the key from.</param>
        /// <param name="password">Optional password.</param>
        public SSHKey(string path, string password){
            try {
                obj = new SshKey(path, password);
            } catch (SecureBlackboxErrorBase __ex) {
                throw new SecureBlackboxException(__ex);
            }
        }

        /// <summary>
        /// Loads SSH key from a file.
        /// </summary>
        /// <param name="path">File name to load the key from.</param>
        public SSHKey(string path){
            try {
                obj = new SshKey(path);
            } catch (SecureBlackboxErrorBase __ex) {
                throw new SecureBlackboxException(__ex);
            }
        }

        /// <summary>
        /// Creates an empty key; its properties reflect whatever defaults SshKey provides until key
        /// material is present.
        /// </summary>
        public SSHKey(){
            obj = new SshKey();
        }

        /// <summary>
        /// Wraps an existing key without copying; disposing this wrapper disposes the shared
        /// instance.
        /// </summary>
        internal SSHKey(SshKey obj){
            this.obj = obj;
        }

        internal SshKey Unwrap(){
            return obj;
        }
        /// <summary>
        /// Returns key algorithm name.
        /// </summary>
        [System.ComponentModel.DefaultValue("")]
        public string Algorithm {
            get {
                try {
                    return obj.GetAlgorithmName();
                } catch (SecureBlackboxErrorBase __ex) {
                    throw new SecureBlackboxException(__ex);
                }
            }
        }

        /// <summary>
        /// Returns key bit length.
        /// </summary>
        [System.ComponentModel.DefaultValue(0)]
        public int Bits {
            get {
                try {
                    return obj.GetBits();
                } catch (SecureBlackboxErrorBase __ex) {
                    throw new SecureBlackboxException(__ex);
                }
            }
        }

        /// <summary>
        /// Comment for the key.
        /// </summary>
        [System.ComponentModel.DefaultValue("")]
        public string Comment {
            get {
                try {
                    return obj.GetComment();
                } catch (SecureBlackboxErrorBase __ex) {
                    throw new SecureBlackboxException(__ex);
                }
            }
            set {
                try {
                    obj.SetComment(value);
                } catch (SecureBlackboxErrorBase __ex) {
                    throw new SecureBlackboxException(__ex);
                }
            }
        }

        /// <summary>
        /// For EdDSA and ECDSA keys specifies the curve for the key.
        /// </summary>
        [System.ComponentModel.DefaultValue("")]
        public string Curve {
            get {
                try {
                    return obj.GetCurveName();
                } catch (SecureBlackboxErrorBase __ex) {
                    throw new SecureBlackboxException(__ex);
                }
            }
        }

        /// <summary>
        /// DSS key generator (G) value.
        /// </summary>
        public byte[] DssGenerator {
            get {
                try {
                    return obj.GetDssG();
                } catch (SecureBlackboxErrorBase __ex) {
                    throw new SecureBlackboxException(__ex);
                }
            }
        }

        /// <summary>
        /// DSS key modulus (P) value.
        /// </summary>
        public byte[] DssPrime {
            get {
                try {
                    return obj.GetDssP();
                } catch (SecureBlackboxErrorBase __ex) {
                    throw new SecureBlackboxException(__ex);
                }
            }
        }

        /// <summary>
        /// DSS key subprime (Q) value.
        /// </summary>
        public byte[] DssSubprime {
            get {
                try {
                    return obj.GetDssQ();
                } catch (SecureBlackboxErrorBase __ex) {
                    throw new SecureBlackboxException(__ex);
                }
            }
        }

        /// <summary>
        /// DSS key private value.
        /// </summary>
        public byte[] DssPrivateKey {
            get {
                try {
                    return obj.GetDssX();
                } catch (SecureBlackboxErrorBase __ex) {
                    throw new SecureBlackboxException(__ex);
                }
            }
        }

        /// <summary>
        /// DSS key public value.
        /// </summary>
        public byte[] DSSY {
            get {
                try {
                    return obj.GetDssY();
                } catch (SecureBlackboxErrorBase __ex) {
                    throw new SecureBlackboxException(__ex);
                }
            }
        }

        /// <summary>
        /// ECC key private value.
        /// </summary>
        public byte[] ECCD {
            get {
                try {
                    return obj.GetEccD();
                } catch (SecureBlackboxErrorBase __ex) {
                    throw new SecureBlackboxException(__ex);
                }
            }
        }

        /// <summary>
        /// ECC public key X coordinate.
        /// </summary>
        public byte[] EccPublicX {
            get {
                try {
                    return obj.GetEccQx();
                } catch (SecureBlackboxErrorBase __ex) {
                    throw new SecureBlackboxException(__ex);
                }
            }
        }

        /// <summary>
        /// ECC public key Y coordinate.
        /// </summary>
        public byte[] EccPublicY {
            get {
                try {
                    return obj.GetEccQy();
                } catch (SecureBlackboxErrorBase __ex) {
                    throw new SecureBlackboxException(__ex);
                }
            }
        }

        /// <summary>
        /// EdDSA private value.
        /// </summary>
        public byte[] EdPrivate {
            get {
                try {
                    return obj.GetEdPrivate();
                } catch (SecureBlackboxErrorBase __ex) {
                    throw new SecureBlackboxException(__ex);
                }
            }
        }

        /// <summary>
        /// EdDSA public value.
        /// </summary>
        public byte[] EdPublic {
            get {
                try {
                    return obj.GetEdPublic();
                } catch (SecureBlackboxErrorBase __ex) {
                    throw new SecureBlackboxException(__ex);
                }
            }
        }

        /// <summary>
        /// An MD5-based fingerprint of the key, with hex bytes separated by colons.
        /// </summary>
        [System.ComponentModel.DefaultValue("")]
        public string FingerprintMD5 {
            get {
                try {
                    return obj.GetFingerprintMd5();
                } catch (SecureBlackboxErrorBase __ex) {
                    throw new SecureBlackboxException(__ex);
                }
            }
        }

        /// <summary>
        /// A SHA-1-based fingerprint of the key, with hex bytes separated by colons.
        /// </summary>
        [System.ComponentModel.DefaultValue("")]
        public string FingerprintSHA1 {
            get {
                try {
                    return obj.GetFingerprintSha1();
                } catch (SecureBlackboxErrorBase __ex) {
                    throw new SecureBlackboxException(__ex);
                }
            }
        }

        /// <summary>
        /// A SHA-256-based fingerprint of the key, with hex bytes separated by colons.
        /// </summary>
        [System.ComponentModel.DefaultValue("")]
        public string FingerprintSHA256 {
            get {
                try {
                    return obj.GetFingerprintSha256();
                } catch (SecureBlackboxErrorBase __ex) {
                    throw new SecureBlackboxException(__ex);
                }
            }
        }

        /// <summary>
        /// Whether the key is stored in exportable format.
        /// </summary>
        [System.ComponentModel.DefaultValue(false)]
        public bool IsExtractable {
            get {
                try {
                    return obj.IsExtractable();
                } catch (SecureBlackboxErrorBase __ex) {
                    throw new SecureBlackboxException(__ex);
                }
            }
        }

        /// <summary>
        /// Whether the key contains a private key value.
        /// </summary>
        [System.ComponentModel.DefaultValue(false)]
        public bool IsPrivate {
            get {
                try {
                    return obj.IsPrivateKey();
                } catch (SecureBlackboxErrorBase __ex) {
                    throw new SecureBlackboxException(__ex);
                }
            }
        }

        /// <summary>
        /// Whether the key contains a public key value.
        /// </summary>
        [System.ComponentModel.DefaultValue(false)]
        public bool IsPublic {
            get {
                try {
                    return obj.IsPublicKey();
                } catch (SecureBlackboxErrorBase __ex) {
                    throw new SecureBlackboxException(__ex);
                }
            }
        }

        /// <summary>
        /// Number of rounds of encryption that are applied to the underlying key blob.
        /// </summary>
        [System.ComponentModel.DefaultValue(0)]
        public int KDFRounds {
            get {
                try {
                    return obj.GetKdfRounds();
                } catch (SecureBlackboxErrorBase __ex) {
                    throw new SecureBlackboxException(__ex);
                }
            }
        }

        /// <summary>
        /// The encryption key derivation salt.
        /// </summary>
        public byte[] KDFSalt {
            get {
                try {
                    return obj.GetKdfSalt();
                } catch (SecureBlackboxErrorBase __ex) {
                    throw new SecureBlackboxException(__ex);
                }
            }
        }

        /// <summary>
        /// Key storage format.
        /// </summary>
        [System.ComponentModel.DefaultValue(SSHKeyFormats.ckfOpenSSH)]
        public SSHKeyFormats KeyFormat {
            // The flat format code is cast directly to the enum, so a code with no named member
            // comes through as an unnamed numeric value.
            get {
                try {
                    return (SSHKeyFormats) obj.GetFlatKeyFormat();
                } catch (SecureBlackboxErrorBase __ex) {
                    throw new SecureBlackboxException(__ex);
                }
            }
        }

        /// <summary>
        /// Key protection algorithm. Applicable to OpenSSH 1 formatted keys only.
        /// </summary>
        [System.ComponentModel.DefaultValue("")]
        public string KeyProtectionAlgorithm {
            get {
                try {
                    return obj.GetKeyProtectionAlgorithm();
                } catch (SecureBlackboxErrorBase __ex) {
                    throw new SecureBlackboxException(__ex);
                }
            }
        }

        /// <summary>
        /// RSA key public exponent value.
        /// </summary>
        public byte[] RSAExponent {
            get {
                try {
                    return obj.GetRsaPublicExponent();
                } catch (SecureBlackboxErrorBase __ex) {
                    throw new SecureBlackboxException(__ex);
                }
            }
        }

        /// <summary>
        /// RSA key inverse-Q value.
        /// </summary>
        public byte[] RsaInverseQ {
            get {
                try {
                    return obj.GetRsaIqmp();
                } catch (SecureBlackboxErrorBase __ex) {
                    throw new SecureBlackboxException(__ex);
                }
            }
        }

        /// <summary>
        /// RSA key modulus value.
        /// </summary>
        public byte[] RSAModulus {
            get {
                try {
                    return obj.GetRsaPublicModulus();
                } catch (SecureBlackboxErrorBase __ex) {
                    throw new SecureBlackboxException(__ex);
                }
            }
        }

        /// <summary>
        /// RSA key prime-P value.
        /// </summary>
        public byte[] RSAP {
            get {
                try {
                    return obj.GetRsaP();
                } catch (SecureBlackboxErrorBase __ex) {
                    throw new SecureBlackboxException(__ex);
                }
            }
        }

        /// <summary>
        /// RSA key private exponent value.
        /// </summary>
        public byte[] RSAPrivateExponent {
            get {
                try {
                    return obj.GetRsaPrivateExponent();
                } catch (SecureBlackboxErrorBase __ex) {
                    throw new SecureBlackboxException(__ex);
                }
            }
        }

        /// <summary>
        /// RSA key prime-Q value.
        /// </summary>
        public byte[] RsaPrimeQ {
            get {
                try {
                    return obj.GetRsaQ();
                } catch (SecureBlackboxErrorBase __ex) {
                    throw new SecureBlackboxException(__ex);
                }
            }
        }

        /// <summary>
        /// Subject field of the key to use for further processing.
        /// </summary>
        [System.ComponentModel.DefaultValue("")]
        public string Subject {
            get {
                try {
                    return obj.GetSubject();
                } catch (SecureBlackboxErrorBase __ex) {
                    throw new SecureBlackboxException(__ex);
                }
            }
            set {
                try {
                    obj.SetSubject(value);
                } catch (SecureBlackboxErrorBase __ex) {
                    throw new SecureBlackboxException(__ex);
                }
            }
        }

        public void Dispose(){
            // Repeated calls are harmless because obj is null after the first call.
            if (obj != null && obj != null) {
                ((IDisposable) obj).Dispose();
            }
            obj = null;
        }

        public object Clone() {
            // The clone wraps a separate copy, so each instance has to be disposed on its own.
            return new SSHKey((SshKey) obj.CloneObject());
        }


        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public string[] GetDescriptiveProps(){
            // Returns an empty array rather than null when the wrapped key does not implement
            // IDesignerProperties.
            if (obj is IDesignerProperties) {
                return ((IDesignerProperties)(((object)obj))).GetDescriptiveProps();
            }
            return new string[0];
        }

        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public bool GetShouldSerialize(){
            return (obj is IDesignerProperties) && (((IDesignerProperties)(((object)obj))).GetShouldSerialize());
        }
    }
}
