/*
 * Generates and checks one-time passwords, and holds descriptive records for signatures found in
 * an ASiC container. Qva builds a fresh HOTP or TOTP client from its stored key and length on
 * every call and releases it in a finally block. Qvp checks passwords against a user list, picking
 * the HOTP or TOTP check from each user's type, and applies its Delta and BaseTime to every check.
 * Qvs turns hash algorithm names into the numeric identifiers both classes pass on. QvL is filled
 * from a CAdES, XAdES or timestamp signature through S plus one of p, C or H, and keeps CMS option
 * flags as two bit masks. Qvi is a list of QvL items.
 */
using System;
using System.Collections.Generic;
using sbx220w;
using zp;
using SBXMLDefs;
using SBX509;
using SBConstants;
using SBUtils;
using System.Windows.Forms;


#pragma warning disable 1591

namespace sbx220w {
    /// <summary>
    /// Password generator keeping a key, a length and an optional base time; every generate call
    /// checks these and then builds a new library client, so a change made between calls takes
    /// effect on the next call.
    /// </summary>
    [zO("OTPClient", 4611, "")]
    public class Qva: QyD {
        /// <summary>
        /// Set only when the owner passed to the constructor is a Qvv; otherwise it stays null.
        /// </summary>
        protected Qvv H;
        
        
        /// <summary>
        /// Secret key for both HOTP and TOTP; the generate methods refuse a null or zero-length
        /// key.
        /// </summary>
        protected byte[] S;
        
        
        /// <summary>
        /// Password length in digits, 8 by default; zero or negative values are rejected at
        /// generation time, not when set.
        /// </summary>
        protected int j;
        
        
        /// <summary>
        /// TOTP base time; while it holds the empty date, TOTP generation calls GetPassword() with
        /// no time argument.
        /// </summary>
        protected DateTime p;
        
        /// <summary>
        /// Returns the stored array reference itself, so a caller that changes it changes the key
        /// this object uses.
        /// </summary>
        public byte[] V()  {
            return S;
        }
        
        /// <summary>
        /// The stored array comes from SBBufferUtils.CloneArray, not from the caller's reference.
        /// </summary>
        public void Ih(byte[] key)  {
            S = SBBufferUtils.__Global.CloneArray(key);
        }
        
        public int R()  {
            return j;
        }
        
        /// <summary>
        /// No range check here; Iw and V report a non-positive length only when a password is
        /// requested.
        /// </summary>
        public void Is(int length)  {
            j = length;
        }
        
        /// <summary>
        /// Named property read: "BaseTime" is served from p through zE.M and the GL helper from
        /// Ly(); every other name goes to the base class.
        /// </summary>
        protected override string km(string name)  {
            if (SBStrUtils.__Global.StringEquals(name, "BaseTime", true))
                return this.Ly().LB(zE.M(p));
            else
                return base.km(name);
        }
        
        /// <summary>
        /// Named property write, the mirror of km: a "BaseTime" string is parsed by Ly().R, turned
        /// into a DateTime by zE.i and stored in p.
        /// </summary>
        protected override void z(string name, string value)  {
            if (SBStrUtils.__Global.StringEquals(name, "BaseTime", true))
                p = zE.i(this.Ly().R(value));
            else
                base.z(name, value);
        }
        
        /// <summary>
        /// Sets the defaults the generate methods depend on: an empty key, which must be replaced
        /// before any password can be made, a length of 8, and an empty base time, which selects
        /// the no-argument TOTP call.
        /// </summary>
        public Qva(object owner, object data): base(owner, data)  {
            if (owner is Qvv )
                this.H = (( Qvv) (owner));
            S = SBUtils.__Global.EmptyArray();
            j = 8;
            p = SBDateUtils.__Global.EmptyDateTime();
            QOy.f().Q();
        }
        
        public override void Lu()  {
            base.Lu();
        }
        
        /// <summary>
        /// Builds an HOTP client from the key and length and asks it for the password at the given
        /// counter; the same key and counter always go to the same client call.
        /// </summary>
        [zf("GenerateHOTPPassword")]
        public string Iw(int counter)  {
            // Both checks run through zE.R before any client is built, so a bad key or length is
            // reported before the library is reached.
            if (S == null || S.Length == 0) zE.R(1048578, "Key secret is empty");
            if (j <= 0) zE.R(1048578, "The password length is not set or is negative");
            SBOTPClient.TElHOTPClient client = new SBOTPClient.TElHOTPClient(S, j);
            
            try {
                return client.GetPassword(counter);
            } catch (Exception ex) {
                Qys.Pm(ex);
                return null;
            } finally {
                object obj = client;
                zE.J(ref obj);
                client = (SBOTPClient.TElHOTPClient) obj;
            }
        }
        
        /// <summary>
        /// Builds a TOTP client, sets its hash algorithm and time step, and generates either for
        /// the current moment or for BaseTime.
        /// </summary>
        [zf("GenerateTOTPPassword")]
        public string V(int interval, string hashAlgorithm)  {
            if (S == null || S.Length == 0) zE.R(1048578, "Key secret is empty");
            if (j <= 0) zE.R(1048578, "The password length is not set or is negative");
            SBOTPClient.TElTOTPClient client = new SBOTPClient.TElTOTPClient(S, j);
            string password = null;
            
            try {
                // Qvs.l reports unknown names through zE.R; this call sits outside the inner
                // catch, so that report is not handed to Qys.Pm here, while the finally block
                // still releases the client.
                client.HashAlgorithm = Qvs.l(hashAlgorithm);
                client.TimeInterval = interval;
                try {
                    // The empty date p is the switch: when empty, the library picks the time
                    // itself; when set, the password is computed for p.
                    if (SBDateUtils.__Global.IsEmptyDateTime(p))
                        password = client.GetPassword();
                    else
                        password = client.GetPassword(p);
                } catch (Exception ex) {
                    Qys.Pm(ex);
                }
            } finally {
                object obj = client;
                zE.J(ref obj);
                client = (SBOTPClient.TElTOTPClient) obj;
            }
            return password;
        }
        
        /// <summary>
        /// Returns the one shared fn instance that describes and creates Qva objects.
        /// </summary>
        public override GL Ly()  {
            return Qva.fn.H;
        }
        
        /// <summary>
        /// Descriptor and factory for Qva: Lr gives the type and kF builds a new instance from an
        /// owner and data object.
        /// </summary>
        public class fn: Gi {
            internal static readonly Qva.fn H = new Qva.fn();
            
            public override Type Lr()  {
                return typeof(Qva);
            }
            
            public override object kF(object owner, object data)  {
                return new Qva(owner, data);
            }
            
            public override void Lz()  {
                base.Lz();
            }
            
            public override void IF()  {
                base.IF();
            }
        }
    }
    /// <summary>
    /// Password checker over a user list; the HOTP and TOTP checks can also be called directly with
    /// an explicit key, and all of them use the Delta held in fli.
    /// </summary>
    [zO("OTPServer", 4612, "")]
    public class Qvp: QyD {
        /// <summary>
        /// Set only when the owner passed to the constructor is a QvH.
        /// </summary>
        protected QvH A;
        
        
        /// <summary>
        /// The owned user list; IsPasswordValid always searches this list, whatever C holds.
        /// </summary>
        protected QJs j;
        
        
        /// <summary>
        /// The list reported by l(): either the same object as j or null after S(null).
        /// </summary>
        protected QJs C;
        
        
        /// <summary>
        /// Starts as null here and is only released in Lu.
        /// </summary>
        protected QJm flh;
        
        
        /// <summary>
        /// Delta passed to every HOTP and TOTP server this class creates; read and written as the
        /// "Delta" property.
        /// </summary>
        protected int fli;
        
        
        /// <summary>
        /// TOTP base time; while empty, TOTP checks use the current UTC time.
        /// </summary>
        protected DateTime y;
        
        public QJs l()  {
            return C;
        }
        
        /// <summary>
        /// Copies the given list into the owned list j rather than keeping the caller's object;
        /// passing null clears j, so a later IsPasswordValid for any user name finds no match.
        /// </summary>
        public void S(QJs users)  {
            // A reference-equality test, so passing the list l() returned does nothing, even if
            // its contents have changed since.
            if ((object) users != (object) C) {
                if (users != null) {
                    j.ku(users);
                    C = j;
                } else {
                    j.Clear();
                    C = null;
                }
            }
        }
        
        /// <summary>
        /// Named property read: "Delta" as a number and "BaseTime" through zE.M, both formatted by
        /// the GL helper from Ly(); other names go to the base class.
        /// </summary>
        protected override string km(string name)  {
            if (zE.K(name, "Delta"))
                return this.Ly().LB((long) fli);
            else if (zE.K(name, "BaseTime"))
                return this.Ly().LB(zE.M(y));
            else
                return base.km(name);
        }
        
        /// <summary>
        /// Named property write: "Delta" is parsed to an int by Ly().M, "BaseTime" goes through
        /// Ly().R and zE.i; other names go to the base class.
        /// </summary>
        protected override void z(string name, string value)  {
            if (zE.K(name, "Delta"))
                fli = this.Ly().M(value);
            else if (zE.K(name, "BaseTime"))
                y = zE.i(this.Ly().R(value));
            else
                base.z(name, value);
        }
        
        /// <summary>
        /// The owned list is created here and exposed as C, so the two start as the same object;
        /// BaseTime starts empty.
        /// </summary>
        public Qvp(object owner, object data): base(owner, data)  {
            if (owner is QvH )
                this.A = (( QvH) (owner));
            flh = null;
            j = new QJs() ;
            C = j;
            y = SBDateUtils.__Global.EmptyDateTime();
            QOy.f().Q();
        }
        
        /// <summary>
        /// Releases the owned list and flh through zE.J, writing each result back, before the base
        /// class release runs.
        /// </summary>
        public override void Lu()  {
            object obj = j;
            zE.J(ref obj);
            j = ( QJs) (obj);
            obj = flh;
            zE.J(ref obj);
            flh = ( QJm) (obj);
            base.Lu();
        }
        
        /// <summary>
        /// Finds the first entry whose name matches and whose YI() is 1 or 2, then checks the
        /// password with that entry's stored key, length and counter or interval.
        /// </summary>
        [zf("IsPasswordValid")]
        public bool H(string userName, string password)  {
            bool valid = false;
            bool found = false;
            int count = this.j.get_Count();
            for (int index = 0; index < count; index++) {
                if (SBStrUtils.__Global.StringEquals(this.j.S(index).O(), userName, true)) {
                    // Type 1 runs the HOTP check with l() as the counter; type 2 runs the TOTP
                    // check with l() as the time step and J() as the hash name. A matching entry
                    // of any other type is skipped and the search goes on to later entries.
                    switch (this.j.S(index).YI()) {
                        case 1:
                            valid = this.V(this.j.S(index).E(), this.j.S(index).p(), this.j.S(index).l(), password);
                            found = true;
                            break;
                        case 2:
                            valid = this.V(this.j.S(index).E(), this.j.S(index).p(), this.j.S(index).l(), this.j.S(index).J(), password);
                            found = true;
                            break;
                    }
                    if (found)
                        break;
                }
            }
            // Reached when no entry matched both name and type, so an unknown user and a user with
            // only unsupported types are reported the same way.
            if (found == false) zE.R(0x1800001, "User not found");
            return valid;
        }
        
        /// <summary>
        /// Checks a TOTP password with a new server object whose Delta is fli; the time used is the
        /// current UTC time when BaseTime is empty, otherwise BaseTime.
        /// </summary>
        [zf("IsTOTPPasswordValid")]
        public bool V(byte[] key, int passwordLength, int interval, string hashAlgorithm, string password)  {
            bool valid = false;
            SBOTPServer.TElTOTPServer server = new SBOTPServer.TElTOTPServer(null);
            
            try {
                server.Delta = fli;
                try {
                    if (SBDateUtils.__Global.IsEmptyDateTime(y) != false)
                        valid = server.IsPasswordValid(key, passwordLength, interval, Qvs.l(hashAlgorithm), password, SBDateUtils.__Global.DateTimeUtcNow());
                    else
                        valid = server.IsPasswordValid(key, passwordLength, interval, Qvs.l(hashAlgorithm), password, y);
                } catch (Exception ex) {
                    Qys.Pm(ex);
                }
            } finally {
                object obj = server;
                zE.J(ref obj);
                server = (SBOTPServer.TElTOTPServer) obj;
            }
            return valid;
        }
        
        /// <summary>
        /// Checks an HOTP password at the given counter with a new server object whose Delta is
        /// fli; a failure goes to Qys.Pm and yields false.
        /// </summary>
        [zf("IsHOTPPasswordValid")]
        public bool V(byte[] key, int passwordLength, int counter, string password)  {
            bool valid = false;
            SBOTPServer.TElHOTPServer server = new SBOTPServer.TElHOTPServer(null);
            
            try {
                server.Delta = fli;
                try {
                    valid = server.IsPasswordValid(key, passwordLength, counter, password);
                } catch (Exception ex) {
                    Qys.Pm(ex);
                }
            } finally {
                object obj = server;
                zE.J(ref obj);
                server = (SBOTPServer.TElHOTPServer) obj;
            }
            return valid;
        }
        
        public override GL Ly()  {
            return Qvp.fO.L;
        }
        
        /// <summary>
        /// Descriptor and factory for Qvp: Lr gives the type and kF builds a new instance from an
        /// owner and data object.
        /// </summary>
        public class fO: Gi {
            internal static readonly Qvp.fO L = new Qvp.fO();
            
            public override Type Lr()  {
                return typeof(Qvp);
            }
            
            public override object kF(object owner, object data)  {
                return new Qvp(owner, data);
            }
            
            public override void Lz()  {
                base.Lz();
            }
            
            public override void IF()  {
                base.IF();
            }
        }
    }
    
    /// <summary>
    /// Maps a hash algorithm name to the numeric identifier the OTP classes expect.
    /// </summary>
    public class Qvs {
        /// <summary>
        /// Accepts only "SHA1", "SHA256" and "SHA512"; any other name is reported through zE.R, and
        /// if that call returns, the SHA1 value set first is what comes back.
        /// </summary>
        public static int l(string name)  {
            int result = 0x7301;
            if (SBStrUtils.__Global.StringEquals(name, "SHA1", true))
                result = 0x7301;
            else if (SBStrUtils.__Global.StringEquals(name, "SHA256", true))
                result = 0x7303;
            else if (SBStrUtils.__Global.StringEquals(name, "SHA512", true))
                result = 0x7305;
            else
                zE.R(0x00100001, "Unsupported hash algorithm");
            
            return result;
        }
    }
    /// <summary>
    /// Empty type that carries only its zT attribute name.
    /// </summary>
    [zT("ASiCLevel")]
    public class Qvm {
    }
    /// <summary>
    /// Empty type that carries only its zT attribute name.
    /// </summary>
    [zT("ASiCSignatureType")]
    public class QvE {
    }
    /// <summary>
    /// Empty type that carries only its zT attribute name.
    /// </summary>
    [zT("ASiCExtractionMode")]
    public class Qvb {
    }
    /// <summary>
    /// Record describing one signature in a container: its type, level, file name, covered file
    /// names, an extra string, and CMS option flags held as two bit masks.
    /// </summary>
    [zG("ASiCSignature", 8195, "")]
    public class QvL: iD {
        /// <summary>
        /// Signature type code: 1, 2 or 3 from the library enum, 0 for any other value.
        /// </summary>
        public int flj;
        
        /// <summary>
        /// Level, 1 by default; b accepts 0 to 22.
        /// </summary>
        public int J;
        
        public string F;
        
        /// <summary>
        /// Names of the files the signature covers, without duplicates; the list is owned and
        /// released in Lu.
        /// </summary>
        public SBStringList.TElStringList flk;
        
        public string k;
        
        /// <summary>
        /// Bits of options switched on.
        /// </summary>
        public int A;
        
        /// <summary>
        /// Bits of options switched off; K keeps each bit set in at most one of A and x.
        /// </summary>
        public int x;
        
        /// <summary>
        /// Resets the record through Ik, which also empties the file list and clears the option
        /// masks, then copies the type, contents and file name. Covered names come from the
        /// manifest when there is one, otherwise from fileName if it is not empty.
        /// </summary>
        public void S(SBASiCContainer.TElASiCSignature signature, string fileName)  {
            this.Ik();
            switch (signature.SignatureType) {
                case SBASiC.ASiCSignatureType.asiCAdES:
                    flj = 1;
                    break;
                case SBASiC.ASiCSignatureType.asiXAdES:
                    flj = 2;
                    break;
                case SBASiC.ASiCSignatureType.asiTimestamp:
                    flj = 3;
                    break;
                default:
                    flj = 0;
                    break;
            }
            dxe = SBBufferUtils.__Global.CloneArray(signature.Contents);
            F = signature.FileName;
            if (signature.Manifest != null) {
                {
                    int last = signature.Manifest.ReferenceCount - 1;
                    int index = 0;
                    // This loop visits indexes 0 to last; the guard skips it when the manifest has
                    // no references. Entries with no Entry are skipped, and IndexOf keeps names
                    // unique.
                    if (index <= last) {
                        do {
                            if (signature.Manifest[index].Entry != null && flk.IndexOf(signature.Manifest[index].Entry.FileName) < 0)
                                flk.Add(signature.Manifest[index].Entry.FileName);
                            ++index;
                        } while (index != last + 1);
                    }
                }
            } else {
                if (SBStrUtils.__Global.StringIsEmpty(fileName) == false && flk.IndexOf(fileName) < 0)
                    flk.Add(fileName);
            }
        }
        
        /// <summary>
        /// CAdES form: after S, copies the signer's issuer as a DN string, its serial number and
        /// its subject key identifier, but only when both the entry's signature and its signer
        /// exist.
        /// </summary>
        public void p(SBASiCContainer.TElASiCCAdESSignature signature, SBASiCContainer.TElASiCCAdESSignatureEntry entry, string fileName)  {
            this.S(signature, fileName);
            if (entry.Signature != null && entry.Signature.Signer != null) {
                dwv = entry.Signature.Signer.Issuer.SaveToDNString();
                j = SBBufferUtils.__Global.CloneArray(entry.Signature.Signer.SerialNumber);
                dww = SBBufferUtils.__Global.CloneArray(entry.Signature.Signer.SubjectKeyIdentifier);
            }
        }
        
        /// <summary>
        /// XAdES form: after S, adds the file names of the entry's own references, then takes
        /// issuer, serial and key identifier from the first X509Data item in the verifier's
        /// KeyInfo.
        /// </summary>
        public void C(SBASiCContainer.TElASiCXAdESSignature signature, SBASiCContainer.TElASiCXAdESSignatureEntry entry, string fileName)  {
            this.S(signature, fileName);
            {
                int last = entry.ReferenceCount - 1;
                int index = 0;
                if (index <= last) {
                    do {
                        if (entry[index].Entry != null && flk.IndexOf(entry[index].Entry.FileName) < 0)
                            flk.Add(entry[index].Entry.FileName);
                        ++index;
                    } while (index != last + 1);
                }
            }
            // The search stops at the first X509Data item even when it has no issuer-serial pair
            // and no key identifier, so later items are never read.
            if (entry.Verifier != null && (entry.Verifier.Signature != null && entry.Verifier.Signature.KeyInfo != null)) {
                {
                    int last = entry.Verifier.Signature.KeyInfo.Count - 1;
                    int index = 0;
                    if (index <= last) {
                        do {
                            if (entry.Verifier.Signature.KeyInfo[index] is SBXMLSec.TElXMLKeyInfoX509Data) {
                                SBXMLSec.TElXMLKeyInfoX509Data x509Data = entry.Verifier.Signature.KeyInfo[index] as SBXMLSec.TElXMLKeyInfoX509Data;
                                // Only the first issuer-serial pair and the first key identifier
                                // are used, each copied only when its count is above zero.
                                if (x509Data.IssuerSerialCount > 0) {
                                    dwv = x509Data[0].SaveToDNString();
                                    j = SBBufferUtils.__Global.CloneArray(x509Data.get_SerialNumbers(0));
                                }
                                if (x509Data.SKICount > 0)
                                    dww = SBBufferUtils.__Global.CloneArray(x509Data.get_SKIs(0));
                                break;
                            }
                            ++index;
                        } while (index != last + 1);
                    }
                }
            }
        }
        
        /// <summary>
        /// Timestamp form: after S, copies the serial number and the time from TSPInfo when TSPInfo
        /// is present.
        /// </summary>
        public void H(SBASiCContainer.TElASiCTimestamp timestamp, string fileName)  {
            this.S(timestamp, fileName);
            if (timestamp.TSPInfo != null) {
                j = SBBufferUtils.__Global.CloneArray(timestamp.TSPInfo.SerialNumber);
                dxa = timestamp.TSPInfo.Time;
            }
        }
        
        /// <summary>
        /// Reports the 19 CmsOpt property names as known, in addition to those the base class
        /// knows.
        /// </summary>
        protected internal override bool kj(string name)  {
            return base.kj(name) || zE.K(name, "CmsOptInsertMessageDigests")|| zE.K(name, "CmsOptInsertSigningTime")|| zE.K(name, "CmsOptInsertContentType")|| zE.K(name, "CmsOptUseGeneralizedTimeFormat")|| zE.K(name, "CmsOptIncludeCertToMessage")|| zE.K(name, "CmsOptIncludeCertToAttributes")|| zE.K(name, "CmsOptImzagerMIMCompatibility")|| zE.K(name, "CmsOptForceSigningCertificateV2Usage")|| zE.K(name, "CmsOptAnnexKArchiveTimestampV2Mode")|| zE.K(name, "CmsOptDigitPADSSCompatibility")|| zE.K(name, "CmsOptCompareRDNAsStrings")|| zE.K(name, "CmsOptIgnoreDERReqInArchiveTimestamps")|| zE.K(name, "CmsOptSkipEnvContentInfoOnSigArchival")|| zE.K(name, "CmsOptUseGenericSigAlgorithmOIDs")|| zE.K(name, "CmsOptUsePlainContentForTimestampHashes")|| zE.K(name, "CmsOptUseATSHashIndexV1")|| zE.K(name, "CmsOptCheckATSHashIndexElements")|| zE.K(name, "CmsOptDEREncodeContentForATSv2")|| zE.K(name, "CmsOptUseATSHashIndexV3");
        }
        
        /// <summary>
        /// Reads a CmsOpt property as a boolean string: each name has its own bit from 1 up to
        /// 262144, a different power of two each, tested with U(flag).
        /// </summary>
        protected internal override string kc(string name)  {
            if (zE.K(name, "CmsOptInsertMessageDigests"))
                return zp.GL.f().LB(this.U(1));
            else if (zE.K(name, "CmsOptInsertSigningTime"))
                return zp.GL.f().LB(this.U(2));
            else if (zE.K(name, "CmsOptInsertContentType"))
                return zp.GL.f().LB(this.U(4));
            else if (zE.K(name, "CmsOptUseGeneralizedTimeFormat"))
                return zp.GL.f().LB(this.U(8));
            else if (zE.K(name, "CmsOptIncludeCertToMessage"))
                return zp.GL.f().LB(this.U(16));
            else if (zE.K(name, "CmsOptIncludeCertToAttributes"))
                return zp.GL.f().LB(this.U(32));
            else if (zE.K(name, "CmsOptImzagerMIMCompatibility"))
                return zp.GL.f().LB(this.U(64));
            else if (zE.K(name, "CmsOptForceSigningCertificateV2Usage"))
                return zp.GL.f().LB(this.U(128));
            else if (zE.K(name, "CmsOptAnnexKArchiveTimestampV2Mode"))
                return zp.GL.f().LB(this.U(256));
            else if (zE.K(name, "CmsOptDigitPADSSCompatibility"))
                return zp.GL.f().LB(this.U(512));
            else if (zE.K(name, "CmsOptCompareRDNAsStrings"))
                return zp.GL.f().LB(this.U(1024));
            else if (zE.K(name, "CmsOptIgnoreDERReqInArchiveTimestamps"))
                return zp.GL.f().LB(this.U(2048));
            else if (zE.K(name, "CmsOptSkipEnvContentInfoOnSigArchival"))
                return zp.GL.f().LB(this.U(4096));
            else if (zE.K(name, "CmsOptUseGenericSigAlgorithmOIDs"))
                return zp.GL.f().LB(this.U(8192));
            else if (zE.K(name, "CmsOptUsePlainContentForTimestampHashes"))
                return zp.GL.f().LB(this.U(16384));
            else if (zE.K(name, "CmsOptUseATSHashIndexV1"))
                return zp.GL.f().LB(this.U(32768));
            else if (zE.K(name, "CmsOptCheckATSHashIndexElements"))
                return zp.GL.f().LB(this.U(65536));
            else if (zE.K(name, "CmsOptDEREncodeContentForATSv2"))
                return zp.GL.f().LB(this.U(131072));
            else if (zE.K(name, "CmsOptUseATSHashIndexV3"))
                return zp.GL.f().LB(this.U(262144));
            else
                return base.kc(name);
        }
        
        /// <summary>
        /// Writes a CmsOpt property: the string is parsed by the GL helper and passed to K with the
        /// same bit kc uses for that name.
        /// </summary>
        protected internal override void kX(string name, string value)  {
            if (zE.K(name, "CmsOptInsertMessageDigests"))
                this.K(1, zp.GL.f().S(value));
            else if (zE.K(name, "CmsOptInsertSigningTime"))
                this.K(2, zp.GL.f().S(value));
            else if (zE.K(name, "CmsOptInsertContentType"))
                this.K(4, zp.GL.f().S(value));
            else if (zE.K(name, "CmsOptUseGeneralizedTimeFormat"))
                this.K(8, zp.GL.f().S(value));
            else if (zE.K(name, "CmsOptIncludeCertToMessage"))
                this.K(16, zp.GL.f().S(value));
            else if (zE.K(name, "CmsOptIncludeCertToAttributes"))
                this.K(32, zp.GL.f().S(value));
            else if (zE.K(name, "CmsOptImzagerMIMCompatibility"))
                this.K(64, zp.GL.f().S(value));
            else if (zE.K(name, "CmsOptForceSigningCertificateV2Usage"))
                this.K(128, zp.GL.f().S(value));
            else if (zE.K(name, "CmsOptAnnexKArchiveTimestampV2Mode"))
                this.K(256, zp.GL.f().S(value));
            else if (zE.K(name, "CmsOptDigitPADSSCompatibility"))
                this.K(512, zp.GL.f().S(value));
            else if (zE.K(name, "CmsOptCompareRDNAsStrings"))
                this.K(1024, zp.GL.f().S(value));
            else if (zE.K(name, "CmsOptIgnoreDERReqInArchiveTimestamps"))
                this.K(2048, zp.GL.f().S(value));
            else if (zE.K(name, "CmsOptSkipEnvContentInfoOnSigArchival"))
                this.K(4096, zp.GL.f().S(value));
            else if (zE.K(name, "CmsOptUseGenericSigAlgorithmOIDs"))
                this.K(8192, zp.GL.f().S(value));
            else if (zE.K(name, "CmsOptUsePlainContentForTimestampHashes"))
                this.K(16384, zp.GL.f().S(value));
            else if (zE.K(name, "CmsOptUseATSHashIndexV1"))
                this.K(32768, zp.GL.f().S(value));
            else if (zE.K(name, "CmsOptCheckATSHashIndexElements"))
                this.K(65536, zp.GL.f().S(value));
            else if (zE.K(name, "CmsOptDEREncodeContentForATSv2"))
                this.K(131072, zp.GL.f().S(value));
            else if (zE.K(name, "CmsOptUseATSHashIndexV3"))
                this.K(262144, zp.GL.f().S(value));
            else
                base.kX(name, value);
        }
        
        /// <summary>
        /// Returns the record to the same state the constructor sets up, after the base class
        /// reset.
        /// </summary>
        public override void Ik()  {
            base.Ik();
            flk.Clear();
            flj = 0;
            J = 1;
            F = "";
            k = "";
            A = 0;
            x = 0;
        }
        
        public override zs Lj()  {
            return new QvL();
        }
        
        /// <summary>
        /// The type check comes before any copying, since the copies below treat source as a QvL;
        /// own fields are copied first and the base class fields last.
        /// </summary>
        public override void ko(zs source)  {
            if (!(source is QvL))
                zE.Y();
            flk.Assign((source as QvL).flk);
            flj = (source as QvL).flj;
            J = (source as QvL).J;
            F = (source as QvL).F;
            k = (source as QvL).k;
            A = (source as QvL).A;
            x = (source as QvL).x;
            base.ko(source);
        }
        
        /// <summary>
        /// Returns the stored type when it is 1, 2 or 3 and 0 for anything else.
        /// </summary>
        public int Q()  {
            switch (flj) {
                case 1:
                    return 1;
                case 2:
                    return 2;
                case 3:
                    return 3;
                default:
                    return 0;
            }
        }
        
        /// <summary>
        /// Only 1, 2 and 3 are accepted; any other value is reported through zE.R.
        /// </summary>
        public void V(int value)  {
            if (value != 1 && value != 2 && value != 3)
                zE.R(0x01000003, "Unsupported signature type");
            flj = value;
        }
        
        public int n()  {
            return J;
        }
        
        /// <summary>
        /// Accepts 0 to 22, so 22 is stored while 23 or -1 is reported through zE.R.
        /// </summary>
        public void b(int value)  {
            if (value >= 0 && value <= 22)
                J = value;
            else
                zE.R(0x01000001, "Unsupported level");
        }
        
        public string O()  {
            return F;
        }
        
        public void l(string value)  {
            F = value;
        }
        
        /// <summary>
        /// Returns the covered file names as the string list's Text.
        /// </summary>
        public string f()  {
            return flk.Text;
        }
        
        public string U()  {
            return k;
        }
        
        public void i(string value)  {
            k = value;
        }
        
        /// <summary>
        /// True only when every bit of flag is set in A; a flag set in x or in neither mask gives
        /// false. For example, after K(8, true), U(8) is true and U(12) is false.
        /// </summary>
        public bool U(int flag)  {
            if ((A & flag) == flag)
                return true;
            else if ((x & flag) == flag)
                return false;
            else
                return false;
        }
        
        /// <summary>
        /// Sets the bits in one mask and clears them in the other. For example, K(4, false) sets
        /// bit 4 in x and clears it in A, and a later K(4, true) reverses both.
        /// </summary>
        public void K(int flag, bool enabled)  {
            if (enabled) {
                A |= flag;
                x &= ~flag;
            } else {
                x |= flag;
                A &= ~flag;
            }
        }
        
        public QvL(): base()  {
            flk = new SBStringList.TElStringList() ;
            flj = 0;
            J = 1;
            F = "";
            k = "";
            A = 0;
            x = 0;
        }
        
        /// <summary>
        /// Releases the owned file list through zE.J before the base class release.
        /// </summary>
        public override void Lu()  {
            object obj = flk;
            zE.J(ref obj);
            flk = ( SBStringList.TElStringList) (obj);
            base.Lu();
        }
    }
    /// <summary>
    /// List of QvL records; new items come from Lq and typed access goes through H or C.
    /// </summary>
    [zr("ASiCSignatureList", "ASiCSignature")]
    public class Qvi: iz, System.Collections.IList {
        public override zm Lc()  {
            return new Qvi();
        }
        
        public override zs Lq()  {
            return new QvL();
        }
        
        /// <summary>
        /// Casts the base item at index to QvL; C does the same.
        /// </summary>
        public  QvL  H(int index)  {
            return ( QvL) (this.E(index));
        }
        
        public Qvi(): base()  { }
        
        public override void Lu()  {
            base.Lu();
        }
        
        /// <summary>
        /// Copies from another list only after checking that it is a Qvi; the copying itself is
        /// done by the base class.
        /// </summary>
        public override void ku(zm source)  {
            if (!(source is Qvi))
                zE.Y();
            base.ku(source);
        }
        
        public  QvL  C(int index)  {
            return this.H(index);
        }
    }
}
