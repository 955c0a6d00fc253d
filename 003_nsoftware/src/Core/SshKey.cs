/*
 * Holds one native SSH key in FKey and exposes its RSA, DSS, ECC and Edwards components,
 * fingerprints, algorithm, format and protection settings through Get methods with matching
 * properties, of which only Comment and Subject can also be written. Each loading constructor
 * starts from an empty native key. It lets a short-lived SshKeyManager read a file, stream or byte
 * range with an optional password, then passes the manager's key to CopyFrom, which clones it into
 * FKey through AssignKey. The instance owns FKey: AssignKey and DisposeManaged hand the old key to
 * DisposeAndNull. Every accessor reads FKey directly, including NativeKey, which returns it
 * without cloning.
 */
namespace Core {
    using System.IO;

    [ParamInfo("SSHKey", 1537, "")]
    public class SshKey : CloneableItem {
        /// <summary>
        /// Replaces this key's contents with a clone of the source's native key, taken through
        /// AssignKey, so the source keeps its own native key object and this one stores a separate
        /// one.
        /// </summary>
        public override void CopyFrom(CloneableItem source) {
            SshKey target = this;
            // A null source also fails this check, because 'is' yields false for null; for a
            // non-null source of another type, the cast below would raise InvalidCastException
            // even if ThrowInvalidObjectType returned normally.
            if (!(source is SshKey))
            {
                ValueUtilities.ThrowInvalidObjectType();
            }

            target.AssignKey(((SshKey)source).NativeKey);
        }

        /// <summary>
        /// Built with the parameterless constructor, so the new instance already holds an empty
        /// native key rather than a null FKey.
        /// </summary>
        public override CloneableItem NewInstance() {
            CloneableItem instance = new SshKey();
            return instance;
        }

        /// <summary>
        /// The native key this wrapper owns; the parameterless constructor sets it, and every Get,
        /// Is and Set method dereferences it with no null check.
        /// </summary>
        protected internal SBSSHKeyStorage.TElSSHKey FKey;

        /// <summary>
        /// Precondition: Key must not be null, since Key.Clone() is called on it. The current key
        /// is released before the clone is taken, and the field is then overwritten with the clone.
        /// </summary>
        public void AssignKey(SBSSHKeyStorage.TElSSHKey Key) {
            if (FKey != null)
            {
                // DisposeAndNull takes an object by ref, so FKey is routed through an object local
                // and cast back, keeping the field in step with whatever the call leaves there.
                object oldKey = FKey;
                ValueUtilities.DisposeAndNull(ref oldKey);
                FKey = (SBSSHKeyStorage.TElSSHKey)oldKey;
            }

            // Storing a clone rather than Key itself means disposing this wrapper later releases
            // only the clone, not the object the caller passed in.
            FKey = Key.Clone();
        }

        /// <summary>
        /// Like most getters below, this reads straight from FKey with no conversion; only
        /// GetCurveName, GetAlgorithmName, GetFlatKeyFormat and GetKeyProtectionAlgorithm translate
        /// the native value first.
        /// </summary>
        public byte[] GetRsaPublicExponent() {
            byte[] value = FKey.RSAPublicExponent;
            return value;
        }

        public byte[] GetRsaPublicModulus() {
            byte[] value = FKey.RSAPublicModulus;
            return value;
        }

        public byte[] GetRsaPrivateExponent() {
            byte[] value = FKey.RSAPrivateExponent;
            return value;
        }

        public byte[] GetDssP() {
            byte[] value = FKey.DSSP;
            return value;
        }

        public byte[] GetDssQ() {
            byte[] value = FKey.DSSQ;
            return value;
        }

        public byte[] GetDssG() {
            byte[] value = FKey.DSSG;
            return value;
        }

        public byte[] GetDssY() {
            byte[] value = FKey.DSSY;
            return value;
        }

        public byte[] GetDssX() {
            byte[] value = FKey.DSSX;
            return value;
        }

        /// <summary>
        /// Translates the native curve identifier into a name through KeyAlgorithmMapper; the raw
        /// CurveID is not exposed by this class.
        /// </summary>
        public string GetCurveName() {
            string value = KeyAlgorithmMapper.GetCurveName(FKey.CurveID);
            return value;
        }

        public byte[] GetEccD() {
            byte[] value = FKey.ECCD;
            return value;
        }

        public byte[] GetEccQx() {
            byte[] value = FKey.ECCQX;
            return value;
        }

        public byte[] GetEccQy() {
            byte[] value = FKey.ECCQY;
            return value;
        }

        public byte[] GetEdPublic() {
            byte[] value = FKey.EdPublic;
            return value;
        }

        public byte[] GetEdPrivate() {
            byte[] value = FKey.EdPrivate;
            return value;
        }

        /// <summary>
        /// The three fingerprint getters return the native key's ready-made strings; no hashing is
        /// done here.
        /// </summary>
        public string GetFingerprintMd5() {
            string value = FKey.FingerprintMD5String;
            return value;
        }

        public string GetFingerprintSha1() {
            string value = FKey.FingerprintSHA1String;
            return value;
        }

        public string GetFingerprintSha256() {
            string value = FKey.FingerprintSHA256String;
            return value;
        }

        public string GetAlgorithmName() {
            string value = KeyAlgorithmMapper.GetKeyAlgorithmName(FKey.Algorithm);
            return value;
        }

        public int GetBits() {
            int value = FKey.Bits;
            return value;
        }

        /// <summary>
        /// Converts the native KeyFormat into a plain int through KeyAlgorithmMapper; the
        /// FlatKeyFormat property exposes the result.
        /// </summary>
        public int GetFlatKeyFormat() {
            int value = KeyAlgorithmMapper.GetFlatKeyFormat(FKey.KeyFormat);
            return value;
        }

        /// <summary>
        /// Names the symmetric algorithm recorded for the key's protection, using CryptoHelpers
        /// rather than KeyAlgorithmMapper.
        /// </summary>
        public string GetKeyProtectionAlgorithm() {
            string value = CryptoHelpers.GetSymmetricAlgorithmName(FKey.KeyProtectionAlgorithm);
            return value;
        }

        /// <summary>
        /// IsPrivateKey and IsPublicKey read two separate native flags, so each must be checked on
        /// its own rather than inferred from the other.
        /// </summary>
        public bool IsPrivateKey() {
            bool value = FKey.IsPrivate;
            return value;
        }

        public bool IsPublicKey() {
            bool value = FKey.IsPublic;
            return value;
        }

        public bool IsExtractable() {
            bool value = FKey.IsExtractable;
            return value;
        }

        public int GetKdfRounds() {
            int value = FKey.KDFRounds;
            return value;
        }

        public byte[] GetKdfSalt() {
            byte[] value = FKey.KDFSalt;
            return value;
        }

        public byte[] GetRsaIqmp() {
            byte[] value = FKey.RSAIQMP;
            return value;
        }

        public byte[] GetRsaP() {
            byte[] value = FKey.RSAP;
            return value;
        }

        public byte[] GetRsaQ() {
            byte[] value = FKey.RSAQ;
            return value;
        }

        public string GetComment() {
            string value = FKey.Comment;
            return value;
        }

        /// <summary>
        /// Writes into the owned native key in place; because FKey is a clone, the key it was
        /// copied from is not changed.
        /// </summary>
        public void SetComment(string value) {
            FKey.Comment = value;
        }

        public string GetSubject() {
            string value = FKey.Subject;
            return value;
        }

        public void SetSubject(string value) {
            FKey.Subject = value;
        }

        /// <summary>
        /// Every other constructor chains here, so FKey is set before loading starts, and AssignKey
        /// releases this empty key when CopyFrom replaces it.
        /// </summary>
        public SshKey() {
            FKey = new SBSSHKeyStorage.TElSSHKey();
        }

        /// <summary>
        /// Loads with an empty password; the next overload takes a password for protected key
        /// files.
        /// </summary>
        [MethodInfo("", true)]
        public SshKey(string fileName) : this() {
            SshKeyManager manager = new SshKeyManager(null, null);
            try {
                manager.LoadKeyFromFile(fileName, "");
                // The copy must happen inside the try: the manager is released in the finally
                // block, and only the clone made by CopyFrom remains in this object.
                CopyFrom(manager.Key);
            }
            finally {
                // The manager is released even when loading or copying throws, and that exception
                // still leaves the constructor.
                object disposable = manager;
                ValueUtilities.DisposeAndNull(ref disposable);
                manager = (SshKeyManager)disposable;
            }
        }

        [MethodInfo("", true)]
        public SshKey(string fileName, string password) : this() {
            SshKeyManager manager = new SshKeyManager(null, null);
            try {
                manager.LoadKeyFromFile(fileName, password);
                CopyFrom(manager.Key);
            }
            finally {
                object disposable = manager;
                ValueUtilities.DisposeAndNull(ref disposable);
                manager = (SshKeyManager)disposable;
            }
        }

        /// <summary>
        /// LoadKeyFromStream reads the stream, and this constructor neither closes nor disposes it,
        /// so the caller keeps ownership.
        /// </summary>
        [MethodInfo("", true)]
        public SshKey(Stream stream) : this() {
            SshKeyManager manager = new SshKeyManager(null, null);
            try {
                manager.LoadKeyFromStream(stream, "");
                CopyFrom(manager.Key);
            }
            finally {
                object disposable = manager;
                ValueUtilities.DisposeAndNull(ref disposable);
                manager = (SshKeyManager)disposable;
            }
        }

        [MethodInfo("", true)]
        public SshKey(Stream stream, string password) : this() {
            SshKeyManager manager = new SshKeyManager(null, null);
            try {
                manager.LoadKeyFromStream(stream, password);
                CopyFrom(manager.Key);
            }
            finally {
                object disposable = manager;
                ValueUtilities.DisposeAndNull(ref disposable);
                manager = (SshKeyManager)disposable;
            }
        }

        /// <summary>
        /// The array passed to the manager is built by CloneArrayPtr from buffer, offset and count,
        /// and the load uses an empty password.
        /// </summary>
        [MethodInfo("", true)]
        public SshKey(byte[] buffer, int offset, int count) : this() {
            SshKeyManager manager = new SshKeyManager(null, null);
            try {
                manager.LoadKeyFromBytes(SBBufferUtils.__Global.CloneArrayPtr(buffer, offset, count), "");
                CopyFrom(manager.Key);
            }
            finally {
                object disposable = manager;
                ValueUtilities.DisposeAndNull(ref disposable);
                manager = (SshKeyManager)disposable;
            }
        }

        [MethodInfo("", true)]
        public SshKey(byte[] buffer, int offset, int count, string password) : this() {
            SshKeyManager manager = new SshKeyManager(null, null);
            try {
                manager.LoadKeyFromBytes(SBBufferUtils.__Global.CloneArrayPtr(buffer, offset, count), password);
                CopyFrom(manager.Key);
            }
            finally {
                object disposable = manager;
                ValueUtilities.DisposeAndNull(ref disposable);
                manager = (SshKeyManager)disposable;
            }
        }

        /// <summary>
        /// Releases the owned native key through the same object-local round trip as AssignKey,
        /// then lets the base class finish its own cleanup.
        /// </summary>
        public override void DisposeManaged() {
            object oldKey = FKey;
            ValueUtilities.DisposeAndNull(ref oldKey);
            FKey = (SBSSHKeyStorage.TElSSHKey)oldKey;
            base.DisposeManaged();
        }

        /// <summary>
        /// The read-only properties from here down each forward to the matching Get or Is method
        /// and add no logic of their own.
        /// </summary>
        public byte[] RsaPublicExponent { get {
                return GetRsaPublicExponent();
            } }

        public byte[] RsaPublicModulus { get {
                return GetRsaPublicModulus();
            } }

        public byte[] RsaPrivateExponent { get {
                return GetRsaPrivateExponent();
            } }

        public byte[] DssP { get {
                return GetDssP();
            } }

        public byte[] DssQ { get {
                return GetDssQ();
            } }

        public byte[] DssG { get {
                return GetDssG();
            } }

        public byte[] DssY { get {
                return GetDssY();
            } }

        public byte[] DssX { get {
                return GetDssX();
            } }

        public string CurveName { get {
                return GetCurveName();
            } }

        public byte[] EccD { get {
                return GetEccD();
            } }

        public byte[] EccQx { get {
                return GetEccQx();
            } }

        public byte[] EccQy { get {
                return GetEccQy();
            } }

        public byte[] EdPublic { get {
                return GetEdPublic();
            } }

        public byte[] EdPrivate { get {
                return GetEdPrivate();
            } }

        public string FingerprintMd5 { get {
                return GetFingerprintMd5();
            } }

        public string FingerprintSha1 { get {
                return GetFingerprintSha1();
            } }

        public string FingerprintSha256 { get {
                return GetFingerprintSha256();
            } }

        public string AlgorithmName { get {
                return GetAlgorithmName();
            } }

        public int Bits { get {
                return GetBits();
            } }

        /// <summary>
        /// The Label attribute attaches the name SSHKeyFormat to this property; its value comes
        /// from GetFlatKeyFormat.
        /// </summary>
        [Label("SSHKeyFormat")]
        public int FlatKeyFormat { get {
                return GetFlatKeyFormat();
            } }

        public string KeyProtectionAlgorithm { get {
                return GetKeyProtectionAlgorithm();
            } }

        public bool IsPrivate { get {
                return IsPrivateKey();
            } }

        public bool IsPublic { get {
                return IsPublicKey();
            } }

        /// <summary>
        /// C# does not allow a property to share its name with the IsExtractable method in the same
        /// class, so this property has another name while returning the same value.
        /// </summary>
        public bool IsExtractable2 { get {
                return IsExtractable();
            } }

        public int KdfRounds { get {
                return GetKdfRounds();
            } }

        public byte[] KdfSalt { get {
                return GetKdfSalt();
            } }

        public byte[] RsaIqmp { get {
                return GetRsaIqmp();
            } }

        public byte[] RsaP { get {
                return GetRsaP();
            } }

        public byte[] RsaQ { get {
                return GetRsaQ();
            } }

        /// <summary>
        /// Comment and Subject are the only writable properties; setting either changes the owned
        /// native key in place.
        /// </summary>
        public string Comment {
            get {
                return GetComment();
            }
            set {
                SetComment(value);
            }
        }

        public string Subject {
            get {
                return GetSubject();
            }
            set {
                SetSubject(value);
            }
        }

        /// <summary>
        /// Returns the owned native key itself, not a copy: changes made through it alter this
        /// SshKey, and DisposeManaged passes this same object to DisposeAndNull.
        /// </summary>
        [PropertyInfo(false)]
        public SBSSHKeyStorage.TElSSHKey NativeKey { get {
                return FKey;
            } }
    }
}
