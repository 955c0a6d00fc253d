/*
 * Describes how the object in dtu is encrypted and unlocks it with either a password or recipient
 * certificates. T runs the full sequence: b records the handler type, algorithm and permissions, g
 * keeps calling os until a password or certificate fits, then dtu.Decrypt runs and j copies the
 * matching recipient's certificate and permissions. The password in dun, the caller's certificate
 * in duo and the extra certificates in dup are set through A, K and S before T runs. The public
 * getters report what b and ReadHandlerSettings stored. Subclasses supply os to ask for new
 * credentials and e to hear about each recipient entry.
 */
using System;
using System.ComponentModel;
#pragma warning disable 169,219,162,1574,0436
namespace sbx200N
{
    public abstract class vXc : vBZ
    {
        /// <summary>
        /// Set by b: false when dtu is neither encrypted nor decrypted, true otherwise; w() returns
        /// it.
        /// </summary>
        protected bool duf;
        /// <summary>
        /// Handler kind as set in b: 1 for a password handler, 2 for a public-key handler; starts
        /// at 1.
        /// </summary>
        protected int dug;
        /// <summary>
        /// Stream encryption algorithm code copied by ReadHandlerSettings; 28679 until that runs.
        /// </summary>
        protected int duh;
        protected bool dui;
        protected string duj;
        /// <summary>
        /// Key bits, kept only when the algorithm is 28673 and 0 for any other algorithm; 128 at
        /// construction.
        /// </summary>
        protected int duk;
        /// <summary>
        /// True when a password handler using algorithm 28679 is at revision 6, and also true for
        /// every other handler or algorithm.
        /// </summary>
        protected bool dul;
        /// <summary>
        /// Receives permissions through dum.S, either from a password handler in b or from a
        /// recipient group in j.
        /// </summary>
        protected vBD dum;
        protected string dun;
        /// <summary>
        /// The caller's certificate, tested before any certificate in dup; j replaces it with a
        /// copy of the stored certificate that matched.
        /// </summary>
        protected mA duo;
        protected lX dup;
        /// <summary>
        /// Either the same list object as dup or null, as kept by S; sY hands it out.
        /// </summary>
        protected lX duq;
        /// <summary>
        /// Storage that g builds from duo and dup and attaches to the public-key handler; j
        /// searches it for the matching recipient.
        /// </summary>
        protected SBCustomCertStorage.TElCustomCertStorage dur;
        /// <summary>
        /// Called each time the current credentials fail. The retry afterwards reads dun, duo and
        /// dup again, so os must change them, for example through A or K, for a new attempt to
        /// differ.
        /// </summary>
        protected abstract void os(bool[] cancel);
        /// <summary>
        /// Called by V once for every recipient entry; certificateFound tells whether duo or dup
        /// held a matching certificate with a private key.
        /// </summary>
        protected abstract void e(string issuer, byte[] serialNumber, byte[] subjectKeyId, bool certificateFound);
        /// <summary>
        /// Reads the settings and unlocks the handler but, unlike T, neither calls Decrypt nor
        /// collects permissions with j.
        /// </summary>
        protected void w(object sender)
        {
            b();
            g();
        }
        
        protected void T()
        {
            if (dtu == null)
            {
                return;
            }
            // Already decrypted: no unlocking is needed, so only the settings and the recipient
            // permissions are refreshed.
            if (dtu.Decrypted)
            {
                b();
                j();
            }
            else
            {
                // Neither encrypted nor decrypted: nothing runs. g must come before Decrypt so the
                // handler has its password or CertStorage, and j runs after g because it searches
                // the dur that g rebuilt.
                if (dtu.Encrypted)
                {
                    b();
                    g();
                    dtu.Decrypt();
                    j();
                }
            }
        }
        
        protected void V(SBPDFSecurity.TElPDFPublicKeySecurityHandler handler)
        {
            // Loops use an inclusive-end idiom: the end starts at count - 1, becomes count inside
            // the guard, and the do-while stops when the index reaches it. A count of 0 gives -1,
            // so the loop body never runs.
            int groupEnd = handler.RecipientGroupCount - 1;
            int groupIndex = 0;
            if (groupIndex <= groupEnd)
            {
                groupEnd++;
                do
                {
                    SBPDFSecurity.TElPDFPublicKeyRecipientGroup group = handler[groupIndex];
                    int recipientEnd = group.RecipientInfoCount - 1;
                    int recipientIndex = 0;
                    if (recipientIndex <= recipientEnd)
                    {
                        recipientEnd++;
                        do
                        {
                            bool found = false;
                            SBX509.TElX509Certificate certificate;
                            if (duo != null)
                            {
                                certificate = duo.at_;
                                // A certificate counts only if it matches this recipient and has a
                                // private key; duo is checked before any certificate in dup.
                                if (group.RecipientInfoMatch(recipientIndex, certificate) ? certificate.PrivateKeyExists : false)
                                {
                                    found = true;
                                }
                            }
                            int certEnd, certIndex;
                            if (found ? false : dup != null)
                            {
                                certEnd = dup.get_Count() - 1;
                                certIndex = 0;
                                if (certIndex <= certEnd)
                                {
                                    certEnd++;
                                    do
                                    {
                                        certificate = dup.x(certIndex).at_;
                                        if (group.RecipientInfoMatch(recipientIndex, certificate) ? certificate.PrivateKeyExists : false)
                                        {
                                            found = true;
                                            // This break leaves only the certificate loop, so e is
                                            // still called for this recipient.
                                            break;
                                        }
                                        certIndex++;
                                    }
                                    while (certIndex != certEnd);
                                }
                            }
                            SBPKCS7Utils.TElPKCS7Issuer issuer = group.get_RecipientInfos(recipientIndex);
                            // Reached for every recipient, found or not, so e sees all entries of
                            // all groups.
                            e(issuer.Issuer.SaveToDNString(), issuer.SerialNumber, issuer.SubjectKeyIdentifier, found);
                            recipientIndex++;
                        }
                        while (recipientIndex != recipientEnd);
                    }
                    groupIndex++;
                }
                while (groupIndex != groupEnd);
            }
        }

        /// <summary>
        /// Uses the same test as V but makes no callbacks and returns true at the first recipient
        /// that any candidate certificate satisfies.
        /// </summary>
        protected bool b(SBPDFSecurity.TElPDFPublicKeySecurityHandler handler)
        {
            bool result = false;
            int groupEnd = handler.RecipientGroupCount - 1;
            int groupIndex = 0;
            if (groupIndex <= groupEnd)
            {
                groupEnd++;
                do
                {
                    SBPDFSecurity.TElPDFPublicKeyRecipientGroup group = handler[groupIndex];
                    int recipientEnd = group.RecipientInfoCount - 1;
                    int recipientIndex = 0;
                    if (recipientIndex <= recipientEnd)
                    {
                        recipientEnd++;
                        do
                        {
                            SBX509.TElX509Certificate certificate;
                            if (duo != null)
                            {
                                certificate = duo.at_;
                                if (group.RecipientInfoMatch(recipientIndex, certificate) ? certificate.PrivateKeyExists : false)
                                {
                                    result = true;
                                    return result;
                                }
                            }
                            if (dup != null)
                            {
                                int certEnd = dup.get_Count() - 1;
                                int certIndex = 0;
                                if (certIndex <= certEnd)
                                {
                                    certEnd++;
                                    do
                                    {
                                        certificate = dup.x(certIndex).at_;
                                        if (group.RecipientInfoMatch(recipientIndex, certificate) ? certificate.PrivateKeyExists : false)
                                        {
                                            result = true;
                                            return result;
                                        }
                                        certIndex++;
                                    }
                                    while (certIndex != certEnd);
                                }
                            }
                            recipientIndex++;
                        }
                        while (recipientIndex != recipientEnd);
                    }
                    groupIndex++;
                }
                while (groupIndex != groupEnd);
            }
            return result;
        }

        /// <summary>
        /// Returns at once when dtu is not encrypted. Otherwise it does not return until the
        /// credentials fit, calling os after each failure.
        /// </summary>
        protected void g()
        {
            if (!dtu.Encrypted)
            {
                return;
            }
            if (dtu.EncryptionHandler is SBPDFSecurity.TElPDFPasswordSecurityHandler)
            {
                SBPDFSecurity.TElPDFPasswordSecurityHandler passwordHandler = dtu.EncryptionHandler as SBPDFSecurity.TElPDFPasswordSecurityHandler;
                // The same dun is tried as owner password first and, only if that fails, as user
                // password.
                passwordHandler.OwnerPassword = dun;
                bool valid;
                if (passwordHandler.IsOwnerPasswordValid())
                {
                    valid = true;
                }
                else
                {
                    passwordHandler.UserPassword = dun;
                    valid = passwordHandler.IsUserPasswordValid();
                }
                while (true)
                {
                    if (valid)
                    {
                        break;
                    }
                    // The array built by Di.xx(true) is passed to os, and the value read back by
                    // Di.xp is treated as the cancel flag.
                    bool[] cancelFlag = Di.xx(true);
                    os(cancelFlag);
                    bool cancel = Di.xp(cancelFlag);
                    passwordHandler.OwnerPassword = dun;
                    if (passwordHandler.IsOwnerPasswordValid())
                    {
                        valid = true;
                    }
                    else
                    {
                        passwordHandler.UserPassword = dun;
                        valid = passwordHandler.IsUserPasswordValid();
                    }
                    // With no valid password and cancel set, Di.w is called with code 26214405;
                    // with cancel clear the loop calls os again.
                    if (valid ? false : cancel)
                    {
                        Di.w(26214405, "Invalid password");
                    }
                }
            }
            else
            {
                if (dtu.EncryptionHandler is SBPDFSecurity.TElPDFPublicKeySecurityHandler)
                {
                    SBPDFSecurity.TElPDFPublicKeySecurityHandler publicKeyHandler = dtu.EncryptionHandler as SBPDFSecurity.TElPDFPublicKeySecurityHandler;
                    // V reports every recipient once, before any prompting; b alone decides
                    // whether the loop is left.
                    V(publicKeyHandler);
                    bool found = b(publicKeyHandler);
                    while (true)
                    {
                        if (found)
                        {
                            break;
                        }
                        bool[] cancelFlag = Di.xx(true);
                        os(cancelFlag);
                        bool cancel = Di.xp(cancelFlag);
                        found = b(publicKeyHandler);
                        if (found ? false : cancel)
                        {
                            Di.w(26214406, "Failed to decrypt the file");
                        }
                    }
                    // Once a certificate fits, the storage is rebuilt: the old dur goes through
                    // Di.L and is replaced by a new in-memory storage.
                    object storage = dur;
                    Di.L(ref storage);
                    dur = (SBCustomCertStorage.TElCustomCertStorage)storage;
                    dur = new SBCustomCertStorage.TElMemoryCertStorage((Component)null);
                    // duo's certificate is added before the dup certificates that lm.D handles,
                    // and the result becomes the handler's CertStorage for Decrypt.
                    if (duo != null)
                    {
                        dur.Add(duo.at_, true);
                    }
                    lm.D(dup, dur, false, true);
                    publicKeyHandler.CertStorage = dur;
                }
            }
        }
        
        protected void b()
        {
            // Neither encrypted nor decrypted: duf becomes false and the other settings keep their
            // previous values.
            if (dtu.Encrypted ? false : !dtu.Decrypted)
            {
                duf = false;
                return;
            }
            duf = true;
            if (dtu.EncryptionHandler is SBPDFSecurity.TElPDFPasswordSecurityHandler)
            {
                SBPDFSecurity.TElPDFPasswordSecurityHandler passwordHandler = dtu.EncryptionHandler as SBPDFSecurity.TElPDFPasswordSecurityHandler;
                dug = 1;
                if (duh == 28679)
                {
                    dul = passwordHandler.RevisionNumber == 6;
                }
                // Password permissions are stored here; public-key permissions are set later by j,
                // after a recipient is matched.
                dum.S(passwordHandler.Permissions);
            }
            else
            {
                if (dtu.EncryptionHandler is SBPDFSecurity.TElPDFPublicKeySecurityHandler)
                {
                    dug = 2;
                }
                else
                {
                    // Any other handler type is passed to Di.w with code 26214404, and the other
                    // settings are not filled in.
                    Di.w(26214404, "Unsupported encryption type");
                }
            }
            // This runs last and sets dul from the handler's own algorithm and revision.
            ReadHandlerSettings(dtu.EncryptionHandler);
        }
        
        /// <summary>
        /// Finds which stored certificate unlocks the document and takes its group's permissions;
        /// for a password handler only the Di.L step on duo runs.
        /// </summary>
        protected void j()
        {
            if (dtu.Encrypted ? false : !dtu.Decrypted)
            {
                return;
            }
            // duo goes through Di.L before the search, so if no certificate in dur matches, duo
            // stays as Di.L left it.
            object certificateHolder = duo;
            Di.L(ref certificateHolder);
            duo = (mA)certificateHolder;
            if (dtu.EncryptionHandler is SBPDFSecurity.TElPDFPublicKeySecurityHandler)
            {
                SBPDFSecurity.TElPDFPublicKeySecurityHandler publicKeyHandler = dtu.EncryptionHandler as SBPDFSecurity.TElPDFPublicKeySecurityHandler;
                if (dur != null)
                {
                    int groupEnd = publicKeyHandler.RecipientGroupCount - 1;
                    int groupIndex = 0;
                    if (groupIndex <= groupEnd)
                    {
                        groupEnd++;
                        do
                        {
                            SBPDFSecurity.TElPDFPublicKeyRecipientGroup group = publicKeyHandler[groupIndex];
                            int recipientEnd = group.RecipientInfoCount - 1;
                            int recipientIndex = 0;
                            if (recipientIndex <= recipientEnd)
                            {
                                recipientEnd++;
                                do
                                {
                                    // Every certificate in dur is tried against every recipient;
                                    // for example one group of two recipients and three stored
                                    // certificates gives up to six RecipientInfoMatch calls, and
                                    // the first hit returns at once.
                                    int certEnd = dur.Count - 1;
                                    int certIndex = 0;
                                    if (certIndex <= certEnd)
                                    {
                                        certEnd++;
                                        do
                                        {
                                            if (group.RecipientInfoMatch(recipientIndex, dur[certIndex]))
                                            {
                                                dum.S(group.Permissions);
                                                duo = new mA();
                                                // duo becomes a new mA whose at_ receives a Clone of
                                                // the matching stored certificate.
                                                dur[certIndex].Clone(duo.at_, true);
                                                return;
                                            }
                                            certIndex++;
                                        }
                                        while (certIndex != certEnd);
                                    }
                                    recipientIndex++;
                                }
                                while (recipientIndex != recipientEnd);
                            }
                            groupIndex++;
                        }
                        while (groupIndex != groupEnd);
                    }
                }
                else
                {
                    // Without dur, as when g has not run, permissions come from the first group
                    // only.
                    if (publicKeyHandler.RecipientGroupCount > 0)
                    {
                        dum.S(publicKeyHandler[0].Permissions);
                    }
                }
            }
        }

        public bool w()
        {
            return duf;
        }

        public int I()
        {
            return dug;
        }

        public string D()
        {
            return ZX.xL(duh);
        }

        public bool r()
        {
            return dui;
        }

        public string N()
        {
            return duj;
        }

        public int sT()
        {
            return duk;
        }

        public bool ss()
        {
            return dul;
        }

        public vBD sQ()
        {
            return dum;
        }

        public string sg()
        {
            return dun;
        }

        /// <summary>
        /// Read by g on each try, so a password set here, including from inside os, is used on the
        /// next check.
        /// </summary>
        public void A(string password)
        {
            dun = password;
        }

        public mA sb()
        {
            return duo;
        }

        /// <summary>
        /// Passing null skips the copy and leaves duo as Di.L left it; otherwise duo becomes a new
        /// mA holding a Clone of the given certificate.
        /// </summary>
        public void K(mA certificate)
        {
            object certificateHolder = duo;
            Di.L(ref certificateHolder);
            duo = (mA)certificateHolder;
            if (certificate != null)
            {
                duo = new mA();
                certificate.at_.Clone(duo.at_, true);
            }
        }

        public lX sY()
        {
            return duq;
        }

        public void S(lX certificates)
        {
            // Nothing happens when the argument is dup itself or the current duq. Example: with
            // duq equal to dup, passing null clears dup and sets duq to null, and passing null
            // again is then ignored because null equals duq. A different list is handed to dup.tW,
            // after which duq points at dup.
            if (((object)certificates != (object)duq) ? ((object)certificates != (object)dup) : false)
            if (certificates != null)
            {
                dup.tW(certificates);
                duq = dup;
            }
            else
            {
                dup.Clear();
                duq = null;
            }
        }

        /// <summary>
        /// Defaults assume a password handler using algorithm 28679 with 128-bit keys and
        /// revision-6 flag set, until b reads a real handler.
        /// </summary>
        public vXc(object owner, object parent) : base(owner, parent)
        {
            duf = false;
            dug = 1;
            duh = 28679;
            dui = true;
            duk = 128;
            dul = true;
            duj = "";
            dun = "";
            duo = null;
            dup = new lX();
            duq = dup;
            dur = null;
            dum = new vBD();
        }

        /// <summary>
        /// Passes duo, dup, dur and dum through Di.L and drops the duq alias before base.oh runs.
        /// </summary>
        public override void oh()
        {
            object item = duo;
            Di.L(ref item);
            duo = (mA)item;
            item = dup;
            Di.L(ref item);
            dup = (lX)item;
            duq = null;
            item = dur;
            Di.L(ref item);
            dur = (SBCustomCertStorage.TElCustomCertStorage)item;
            item = dum;
            Di.L(ref item);
            dum = (vBD)item;
            base.oh();
        }
        
        [Dv]
        protected string EncryptionHandlerName
        {
            get
            {
                return N();
            }
        }
        [Dv]
        protected bool IsRevision6
        {
            get
            {
                return ss();
            }
        }
        [Dv]
        protected int EncryptionKeyBits
        {
            // Zero unless the stream algorithm is 28673.
            get
            {
                return sT();
            }
        }
        public override Dr.Az oB()
        {
            return vXc.UU.Instance;
        }

        /// <summary>
        /// Called last in b, so its values replace what b set earlier, including dul.
        /// </summary>
        private void ReadHandlerSettings(SBPDF.TElPDFSecurityHandler handler)
        {
            duh = handler.StreamEncryptionAlgorithm;
            if (duh == 28673)
            {
                duk = handler.StreamEncryptionKeyBits;
            }
            else
            {
                duk = 0;
            }
            dui = handler.EncryptMetadata;
            duj = handler.CustomName;
            if (duh == 28679 && handler is SBPDFSecurity.TElPDFPasswordSecurityHandler)
            {
                dul = (handler as SBPDFSecurity.TElPDFPasswordSecurityHandler).RevisionNumber == 6;
            }
            else
            {
                dul = true;
            }
        }

        /// <summary>
        /// Describer for vXc; oB returns its single static Instance, created in the static
        /// constructor.
        /// </summary>
        public class UU : vBZ.Ui
        {
            internal static readonly vXc.UU Instance;
            public UU()
            {
            }

            public override Type oR()
            {
                return typeof(vXc);
            }

            static UU()
            {
                Instance = new vXc.UU();
            }

            public override object C(object owner, object parent)
            {
                // vXc is abstract and cannot be instantiated, so C throws instead of creating an
                // object.
                throw new System.Exception("abstract method");
            }
        }
    }
}
