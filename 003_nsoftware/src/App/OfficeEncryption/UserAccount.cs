/*
 * Wraps a TElUniversalUser as a CryptoKeyBase item, adding a separate byte payload and an optional
 * link to a UserStore. Most accessors read or write the wrapped user's fields; setters for
 * password, email, base path, speed limits, key secret and SSH key also call the store's _fv
 * callback when Store is set, its _ml flag is true and the callback exists. Renaming is refused
 * through EncryptionHelpers._dOA when a store is attached and its _mhA flag is false. AssignUser
 * and ReleaseResources pass the wrapped user through EncryptionHelpers._HHA.
 */
namespace App.OfficeEncryption {
    [global::SerializableTypeAttribute("UserAccount", 284, "")]
    public class UserAccount : global::CryptoKeyBase {
        /// <summary>
        /// Both constructors leave Store null; within this class only CopyFrom assigns it, taking
        /// the source's reference.
        /// </summary>
        protected internal global::UserStore Store;
        /// <summary>
        /// Both constructors create FUser, and every accessor dereferences it without a null check.
        /// </summary>
        protected internal global::SBUsers.TElUniversalUser FUser;
        /// <summary>
        /// Set only through CloneArray by SetPayload, SetPayloadRange and the full constructor; the
        /// parameterless constructor leaves it null.
        /// </summary>
        protected internal byte[] PayloadData;
        /// <summary>
        /// Copies the user through AssignUser and the payload through SetPayload, then shares the
        /// source's Store reference, so notifications from this copy reach the same store.
        /// </summary>
        public override void CopyFrom(global::CryptoKeyBase a) {
            UserAccount b = this;
            if (!((object)a is UserAccount)) {
                EncryptionHelpers._06B();
            }
            b.AssignUser(((object)a as UserAccount).NativeUser);
            b.SetPayload(((object)a as UserAccount).Payload);
            Store = ((object)a as UserAccount).Store;
        }
        public override global::CryptoKeyBase CreateItem() {
            global::CryptoKeyBase a = new UserAccount();
            return a;
        }
        /// <summary>
        /// Releases any current user through EncryptionHelpers._HHA, then builds a new
        /// TElUniversalUser with the given user's name and copies the rest with Assign; a null User
        /// fails at User.Name with NullReferenceException.
        /// </summary>
        public void AssignUser(global::SBUsers.TElUniversalUser User) {
            if (FUser != null) {
                object a = FUser;
                EncryptionHelpers._HHA(ref a);
                FUser = (global::SBUsers.TElUniversalUser)a;
            }
            FUser = new global::SBUsers.TElUniversalUser(User.Name);
            FUser.Assign((global::SBUsers.TElCustomUser)User);
        }
        public string GetUserName() {
            string a = FUser.Name;
            return a;
        }
        public void SetUserName(string a) {
            bool b = true;
            // Renaming is allowed when no store is attached or the store's _mhA flag is true;
            // otherwise EncryptionHelpers._dOA is called with code 1048584 and the message text,
            // and this method does not touch the name.
            if (Store == null ? false : !Store._mhA) {
                b = false;
            }
            if (b) {
                FUser.Name = a;
            } else {
                EncryptionHelpers._dOA(1048584, "Cannot change username");
            }
        }
        /// <summary>
        /// With a non-empty salt the result joins salt and password with a colon, so salt "ab" and
        /// password "x1" give "ab:x1"; without a salt it is the password field alone.
        /// </summary>
        public string GetPasswordHash() {
            string a;
            if (!global::SBStrUtils.__Global.StringIsEmpty(FUser.Salt)) {
                a = FUser.Salt + ":" + FUser.Password;
            } else {
                a = FUser.Password;
            }
            return a;
        }
        /// <summary>
        /// Only the password field is written, so with a salt present PasswordHash reads back as
        /// salt, colon and the new value rather than the value set.
        /// </summary>
        public void SetPassword(string a) {
            FUser.Password = a;
            // Notifies the store through _fv with this account, -1, the current user name and 3,
            // only when a store is attached, its _ml flag is set and a callback is registered; the
            // other notifying setters repeat this call.
            if (Store != null && Store._ml && Store._fv != null) {
                Store._fv(this, -1, FUser.Name, 3);
            }
        }
        public string GetEmail() {
            string a = FUser.Email;
            return a;
        }
        public void SetEmail(string a) {
            FUser.Email = a;
            if (Store != null && Store._ml && Store._fv != null) {
                Store._fv(this, -1, FUser.Name, 3);
            }
        }
        public string GetBasePath() {
            string a = FUser.BasePath;
            return a;
        }
        public void SetBasePath(string a) {
            FUser.BasePath = a;
            if (Store != null && Store._ml && Store._fv != null) {
                Store._fv(this, -1, FUser.Name, 3);
            }
        }
        public int GetOutgoingSpeedLimit() {
            int a = FUser.OutgoingSpeedLimit;
            return a;
        }
        public void SetOutgoingSpeedLimit(int a) {
            FUser.OutgoingSpeedLimit = a;
            if (Store != null && Store._ml && Store._fv != null) {
                Store._fv(this, -1, FUser.Name, 3);
            }
        }
        public int GetIncomingSpeedLimit() {
            int a = FUser.IncomingSpeedLimit;
            return a;
        }
        public void SetIncomingSpeedLimit(int a) {
            FUser.IncomingSpeedLimit = a;
            if (Store != null && Store._ml && Store._fv != null) {
                Store._fv(this, -1, FUser.Name, 3);
            }
        }
        public byte[] GetPayload() {
            byte[] a = PayloadData;
            return a;
        }
        public void SetPayload(byte[] a) {
            PayloadData = global::SBBufferUtils.__Global.CloneArray(a);
        }
        public void SetPayloadRange(byte[] a, int b, int c) {
            PayloadData = global::SBBufferUtils.__Global.CloneArray(a, b, c);
        }
        public string GetComment() {
            string a = FUser.Comment;
            return a;
        }
        /// <summary>
        /// Comment, hash algorithm, OTP value, password length, certificate and OTP algorithm
        /// setters write the user without any store notification.
        /// </summary>
        public void SetComment(string a) {
            FUser.Comment = a;
        }
        /// <summary>
        /// The wrapped user's algorithm value is turned into text by AlgorithmRegistry._wQc, and
        /// SetHashAlgorithm maps text back through AlgorithmRegistry._qDB.
        /// </summary>
        public string GetHashAlgorithm() {
            string a = AlgorithmRegistry._wQc(FUser.HashAlgorithm);
            return a;
        }
        public void SetHashAlgorithm(string a) {
            FUser.HashAlgorithm = AlgorithmRegistry._qDB(a);
        }
        public int GetOtpValue() {
            int a = FUser.OTPValue;
            return a;
        }
        public void SetOtpValue(int a) {
            FUser.OTPValue = a;
        }
        public int GetPasswordLength() {
            int a = FUser.PasswordLen;
            return a;
        }
        public void SetPasswordLength(int a) {
            FUser.PasswordLen = a;
        }
        public byte[] GetCertificate() {
            byte[] a = FUser.Cert;
            return a;
        }
        /// <summary>
        /// Hands the array to the user as given, whereas SetCertificateRange first passes the slice
        /// through CloneArray.
        /// </summary>
        public void SetCertificate(byte[] a) {
            FUser.Cert = a;
        }
        public void SetCertificateRange(byte[] a, int b, int c) {
            FUser.Cert = global::SBBufferUtils.__Global.CloneArray(a, b, c);
        }
        /// <summary>
        /// Key secret and SSH key setters, whole-array or range, all trigger the store
        /// notification.
        /// </summary>
        public byte[] GetKeySecret() {
            byte[] a = FUser.KeySecret;
            return a;
        }
        public void SetKeySecret(byte[] a) {
            FUser.KeySecret = a;
            if (Store != null && Store._ml && Store._fv != null) {
                Store._fv(this, -1, FUser.Name, 3);
            }
        }
        public void SetKeySecretRange(byte[] a, int b, int c) {
            FUser.KeySecret = global::SBBufferUtils.__Global.CloneArray(a, b, c);
            if (Store != null && Store._ml && Store._fv != null) {
                Store._fv(this, -1, FUser.Name, 3);
            }
        }
        public byte[] GetSshKey() {
            byte[] a = FUser.SSHKey;
            return a;
        }
        public void SetSshKey(byte[] a) {
            FUser.SSHKey = a;
            if (Store != null && Store._ml && Store._fv != null) {
                Store._fv(this, -1, FUser.Name, 3);
            }
        }
        public void SetSshKeyRange(byte[] a, int b, int c) {
            FUser.SSHKey = global::SBBufferUtils.__Global.CloneArray(a, b, c);
            if (Store != null && Store._ml && Store._fv != null) {
                Store._fv(this, -1, FUser.Name, 3);
            }
        }
        public int GetOtpAlgorithm() {
            int a = FUser.OTPAlgorithm;
            return a;
        }
        public void SetOtpAlgorithm(int a) {
            FUser.OTPAlgorithm = a;
        }
        /// <summary>
        /// Delegates the check entirely to TElUniversalUser.IsValidPassword.
        /// </summary>
        public bool IsPasswordValid(string a) {
            bool b = FUser.IsValidPassword(a);
            return b;
        }
        /// <summary>
        /// A new account wraps a user named "anonymous", has no store and leaves the payload null.
        /// </summary>
        public UserAccount() : base() {
            FUser = new global::SBUsers.TElUniversalUser("anonymous");
            Store = null;
        }
        /// <summary>
        /// Parameters in order: user name, whether salted passwords are used, password, outgoing
        /// and incoming speed limits, base path and payload; the payload is stored through
        /// CloneArray and no store is attached.
        /// </summary>
        [global::DefaultValueAttribute("", true)]
        public UserAccount(string a, bool b, string c, int d, int e, string f, byte[] g) : base() {
            FUser = new global::SBUsers.TElUniversalUser(a);
            FUser.UseSaltedPasswords = b;
            FUser.Password = c;
            FUser.OutgoingSpeedLimit = d;
            FUser.IncomingSpeedLimit = e;
            FUser.BasePath = f;
            PayloadData = global::SBBufferUtils.__Global.CloneArray(g);
            Store = null;
        }
        /// <summary>
        /// The wrapped user goes through EncryptionHelpers._HHA by reference before the base
        /// cleanup runs.
        /// </summary>
        public override void ReleaseResources() {
            object a = FUser;
            EncryptionHelpers._HHA(ref a);
            FUser = (global::SBUsers.TElUniversalUser)a;
            base.ReleaseResources();
        }
        public string UserName {
            get {
                UserAccount a = this;
                return a.GetUserName();
            }
            set {
                UserAccount a = this;
                a.SetUserName(value);
            }
        }
        public string PasswordHash {
            get {
                UserAccount a = this;
                return a.GetPasswordHash();
            }
            set {
                UserAccount a = this;
                a.SetPassword(value);
            }
        }
        public byte[] KeySecret {
            get {
                UserAccount a = this;
                return a.GetKeySecret();
            }
            set {
                UserAccount a = this;
                a.SetKeySecret(value);
            }
        }
        public byte[] SshKey {
            get {
                UserAccount a = this;
                return a.GetSshKey();
            }
            set {
                UserAccount a = this;
                a.SetSshKey(value);
            }
        }
        public byte[] Certificate {
            get {
                UserAccount a = this;
                return a.GetCertificate();
            }
            set {
                UserAccount a = this;
                a.SetCertificate(value);
            }
        }
        public string BasePath {
            get {
                UserAccount a = this;
                return a.GetBasePath();
            }
            set {
                UserAccount a = this;
                a.SetBasePath(value);
            }
        }
        public int OutgoingSpeedLimit {
            get {
                UserAccount a = this;
                return a.GetOutgoingSpeedLimit();
            }
            set {
                UserAccount a = this;
                a.SetOutgoingSpeedLimit(value);
            }
        }
        public int IncomingSpeedLimit {
            get {
                UserAccount a = this;
                return a.GetIncomingSpeedLimit();
            }
            set {
                UserAccount a = this;
                a.SetIncomingSpeedLimit(value);
            }
        }
        public byte[] Payload {
            get {
                UserAccount a = this;
                return a.GetPayload();
            }
            set {
                UserAccount a = this;
                a.SetPayload(value);
            }
        }
        public int OtpAlgorithm {
            get {
                UserAccount a = this;
                return a.GetOtpAlgorithm();
            }
            set {
                UserAccount a = this;
                a.SetOtpAlgorithm(value);
            }
        }
        /// <summary>
        /// Returns the wrapped object itself, hidden from designers by Browsable(false); CopyFrom
        /// reads it from the source account.
        /// </summary>
        [global::BrowsableAttribute(false)]
        public global::SBUsers.TElUniversalUser NativeUser {
            get {
                return FUser;
            }
        }
    }
}
