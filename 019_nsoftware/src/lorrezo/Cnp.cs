/*
 * Wraps one public and one secret key object and fills them either by loading a keyring (Cpp) and
 * selecting a key by user id, or through the static factory. Loading must go in a fixed order: by
 * creates the keyring, W loads it, rY looks the user up, and CopyFrom adopts the match. The read
 * accessors draw on whichever key GetKey picks. Operations that change a key need the secret key,
 * unlock it through rN, apply the change to the secret key, and then either repeat it on the
 * public key or rebuild the public key from the secret one. The gpgState field, together with
 * gpgKeyFile, controls a one-time lazy load of the secret key from a separate key file, which is
 * triggered whenever jX is called.
 */
using System;
using System.Security.Cryptography;

namespace lorrezo
{
    /// <summary>
    /// Either key reference may be null. jG reports the holder as empty only when both are absent,
    /// and it checks the secret key through jX, so that check can itself load the secret key.
    /// </summary>
    internal sealed class Cnp : owT
    {
        // Members
        private Cpu publicKey;
        /// <summary>
        /// May be filled later by LoadGpgSecretKey while gpgState is 1, not only by loading or the
        /// factory.
        /// </summary>
        private Cpu secretKey;
        /// <summary>
        /// Created by by. rY throws when this is null, while rX returns null and P does nothing
        /// instead.
        /// </summary>
        private Cpp keyring;
        /// <summary>
        /// Receives log text, load errors and the user-id and signature listings; jd and ja throw
        /// error 508 when it is absent.
        /// </summary>
        private Cnr monitor;
        /// <summary>
        /// When set, rN asks this handler for the passphrase instead of using the stored one as it
        /// is.
        /// </summary>
        private CnT passphraseHandler;
        /// <summary>
        /// The shown transitions are: rc sets 1 or 0; LoadGpgSecretKey moves 1 to 2, 4 or 8; m
        /// moves 2 to 3. jh tests bit 2, which is set for 2 (binary 10) and 3 (binary 11) but not
        /// for 4 or 8.
        /// </summary>
        private int gpgState;

        /// <summary>
        /// The stored passphrase. rN uses it when no handler is set, and jh passes it on after a
        /// file load.
        /// </summary>
        private owz passphrase = new owz();
        private owz userId = new owz();
        /// <summary>
        /// Reused by N(bool, bool, bool), which clears it at the start of every call.
        /// </summary>
        private owz dump = new owz();
        /// <summary>
        /// Key file path set by rc and carried over by CopyFrom. A positive a() value on it arms
        /// the lazy secret-key load.
        /// </summary>
        private owz gpgKeyFile = new owz();

        /// <summary>
        /// Leaves every reference null, so jG is true and most accessors return empty values until
        /// a key is loaded or assigned.
        /// </summary>
        public Cnp()
        {
            publicKey = null;
            secretKey = null;
            keyring = null;
            monitor = null;
            passphraseHandler = null;
            gpgState = 0;
        }

        /// <summary>
        /// Selects the user with the literal "*", which is passed through to rY unchanged.
        /// </summary>
        public Cnp(string location) : this(location, "*") { }

        public Cnp(byte[] data) : this(data, "*") { }

        /// <summary>
        /// Passes null for both the public and secret parts of the keyring location.
        /// </summary>
        public Cnp(string location, string user)
        {
            s(location, null, null, user);
        }

        public Cnp(string location, string publicPart, string secretPart, string user)
        {
            s(location, publicPart, secretPart, user);
        }

        /// <summary>
        /// The whole array length is used; a null array fails on data.Length before any loading
        /// starts.
        /// </summary>
        public Cnp(byte[] data, string user)
        {
            r(data, data.Length, user);
        }

        /// <summary>
        /// Stores the user id, replaces any existing keyring with a fresh one, loads it and looks
        /// the user up. If there is no match it throws error 114; otherwise it adopts the match's
        /// keys and GPG state but keeps its own passphrase, handler and monitor.
        /// </summary>
        public void s(string location, string publicPart, string secretPart, string user)
        {
            userId.I(user);
            by();
            W(location, publicPart, secretPart);
            Cnp found = rY(user);
            if (found == null)
            {
                throw new oeJ(114, CBa.jw(114));
            }
            CopyFrom(found);
        }

        /// <summary>
        /// Same sequence as the location overload, but it reads only the first length bytes of data
        /// into the new keyring.
        /// </summary>
        public void r(byte[] data, int length, string user)
        {
            userId.I(user);
            by();
            W(data, length);
            Cnp found = rY(user);
            if (found == null)
            {
                throw new oeJ(114, CBa.jw(114));
            }
            CopyFrom(found);
        }

        /// <summary>
        /// Returns the user id last stored by s, r, X or P. SignerUserId reads it when mode is 99.
        /// </summary>
        public string O()
        {
            return userId.F();
        }

        /// <summary>
        /// Like most accessors here, it returns an empty value when jG is true; otherwise
        /// GetKey(true) uses the secret key when present and falls back to the public one.
        /// </summary>
        public string y()
        {
            if (jG()) return "";

            Cpu key = GetKey(true);
            return key.B();
        }

        /// <summary>
        /// The string wrappers all fill a fresh buffer through the matching owz overload and return
        /// its text, so with no key they return what an untouched buffer yields.
        /// </summary>
        public string t()
        {
            var output = new owz();
            this.r(output);
            return output.F();

        }

        public void r(owz output)
        {
            if (jG()) return;

            Cpu key = GetKey(true);
            key.e(output);
        }

        public string N()
        {
            var output = new owz();
            X(output);
            return output.F();

        }

        public void X(owz output)
        {
            if (jG()) return;

            Cpu key = GetKey(true);
            key.t(output);
        }

        public string r()
        {
            var output = new owz();
            s(output);
            return output.F();

        }

        public void s(owz output)
        {
            if (jG()) return;

            Cpu key = GetKey(true);
            key.Q(output);
        }

        public string P()
        {
            var output = new owz();
            m(output);
            return output.F();

        }

        /// <summary>
        /// Builds the id from the preferred key with key.J(..., true) and passes it through CBa.Eq
        /// before copying it into output. rN, ja and the dump header all rely on this method.
        /// </summary>
        public void m(owz output)
        {
            if (jG()) return;

            var idBuffer = new owz();
            Cpu key = GetKey(true);
            key.J(idBuffer, true);
            CBa.Eq(idBuffer);
            output.ik(idBuffer.F(), idBuffer.a());
        }

        public string a()
        {
            return passphrase.F();
        }

        /// <summary>
        /// Only stores the value; the secret key receives it the next time rN or jh runs.
        /// </summary>
        public void W(string value)
        {
            passphrase.I(value);
        }

        public string h()
        {
            var output = new owz();
            N(output);
            return output.F();

        }

        public void N(owz output)
        {
            if (jG()) return;

            Cpu key = GetKey(true);
            key.B(output);
        }

        public string X()
        {
            if (jG()) return "";

            Cpu key = GetKey(true);
            return key.Q();
        }

        public int jl()
        {
            if (jG()) return 0;

            Cpu key = GetKey(true);
            return key.r();
        }

        public int jj()
        {
            if (jG()) return 0;

            Cpu key = GetKey(true);
            return key.z();
        }

        /// <summary>
        /// Goes through jX, so calling it can trigger the lazy secret-key load when gpgState is 1.
        /// </summary>
        public bool jb()
        {
            return (jX() != null);
        }

        /// <summary>
        /// Reads the field directly, unlike jM, which may derive a public key from the secret one
        /// and cache it.
        /// </summary>
        public bool ju()
        {
            return (publicKey != null);
        }

        /// <summary>
        /// rW uses this to accept a certificate holder, together with ju.
        /// </summary>
        public bool jO()
        {
            return (publicKey != null && publicKey.J());
        }

        public string jf()
        {
            var output = new owz();
            e(output);
            return output.F();

        }

        public void e(owz output)
        {
            // jy also returns 0 when empty, but the guard keeps output untouched in that case.
            if (jG()) return;
            CBa.GT(jy(), output);
        }

        public int jE()
        {
            if (jG()) return 0;

            Cpu key = GetKey(true);
            return key.c(false);
        }

        public int jy()
        {
            if (jG()) return 0;

            Cpu key = GetKey(true);
            return key.oV();
        }

        public int jq()
        {
            if (jG()) return 0;

            // Unlike most accessors, this one prefers the public key (GetKey(false)); jv, rr, jk
            // and rf do the same.
            Cpu key = GetKey(false);
            return key.oa();
        }

        public string jt()
        {
            var output = new owz();
            c(output);
            return output.F();

        }

        public void c(owz output)
        {
            if (jG()) return;

            Cpu key = GetKey(true);
            key.I(output);
        }

        /// <summary>
        /// With a monitor, the selection is handed to monitor.xj and the keys here stay as they
        /// are. Otherwise, when a keyring was loaded earlier, it selects again from that keyring
        /// without reloading it, throwing 114 on no match. With neither, it does nothing.
        /// </summary>
        public void P(string user)
        {
            if (monitor != null)
            {
                monitor.xj(user);
            }
            else if (keyring != null)
            {
                userId.I(user);
                Cnp found = rY(user);
                if (found == null)
                {
                    throw new oeJ(114, CBa.jw(114));
                }
                CopyFrom(found);
            }
        }

        public string jS()
        {
            var output = new owz();
            D(output);
            return output.F();

        }

        public void D(owz output)
        {
            // jM builds the public key from the secret key when only the secret is present; that
            // key is packed and passed to Cnn.V with 1, while K uses the secret key with 2.
            if (!ju() && !jb()) return;

            var packet = new owz();
            Cpu.a(jM(), packet);
            Cnn.V(output, packet.Q(), packet.a(), 1);
        }

        public string jN()
        {
            var output = new owz();
            K(output);
            return output.F();

        }

        public void K(owz output)
        {
            if (!jb()) return;

            var packet = new owz();
            Cpu.a(jX(), packet);
            Cnn.V(output, packet.Q(), packet.a(), 2);
        }

        public byte[] jr()
        {
            var output = new owz();
            J(output);
            return output.Q();
        }

        public void J(owz output)
        {
            // Adds the public key first and then the secret key; when neither is present, output
            // is left untouched.
            var keys = new Cwo();
            if (ju())
            {
                keys.Add(jM());
            }
            if (jb())
            {
                keys.Add(jX());
            }
            if (!(keys.Count > 0))
                return;

            Cpu.h(keys, output);
        }

        public void h(byte[] data)
        {
            X(data, 0, data.Length);
        }

        public void X(byte[] data, int offset, int length)
        {
            // A null array or a non-positive length returns silently, leaving the current keys in
            // place.
            if (data == null || !(length > 0))
                return;

            // This path always selects "*" and overwrites the stored user id, then replaces the
            // keyring with one built from oeu.K over the given slice.
            userId.I("*");
            by();
            W(oeu.K(data, offset, length), length);
            Cnp found = rY("*");
            if (found == null)
            {
                throw new oeJ(114, CBa.jw(114));
            }
            CopyFrom(found);
        }

        /// <summary>
        /// Unlike the guarded accessors, L, z, rq and jv have no jG check, so with no key GetKey
        /// throws error 508.
        /// </summary>
        public void L(owz output)
        {
            Cpu key = GetKey(true);
            key.g(output);
        }

        public void z(owz output)
        {
            Cpu key = GetKey(true);
            key.L(output);
        }

        public void rq(owz output)
        {
            Cpu key = GetKey(true);
            key.J(output);
        }

        public bool jv()
        {
            Cpu key = GetKey(false);
            return key.om();
        }

        public string jC()
        {
            var output = new owz();
            rr(output);
            return output.F();

        }

        public void rr(owz output)
        {
            if (jG()) return;

            Cpu key = GetKey(false);
            key.y(output);
        }

        public int jk()
        {
            if (jG()) return 0;

            Cpu key = GetKey(false);
            return key.oJ();
        }

        public string jP()
        {
            var output = new owz();
            rf(output);
            return output.F();

        }

        public void rf(owz output)
        {
            if (jG()) return;

            Cpu key = GetKey(false);
            key.K(output);
        }

        /// <summary>
        /// jX comes first and may load the secret key, so that a key file holder in state 1 is not
        /// reported as empty.
        /// </summary>
        public bool jG()
        {
            return (jX() == null && publicKey == null);
        }

        public void s(byte sigType, CpB target, int mode)
        {
            // Refresh calls or() on each present key before use; every operation below does this
            // first.
            Refresh();

            if (!jb())
            {
                throw new oeJ(114, "The secret key is not available in the current key.");
            }
            // This overload passes no passphrase and never calls rN, unlike the hash overload
            // below.
            jX().iM(sigType, target, SignerUserId(mode), mode);
        }

        public void s(HashAlgorithm hash, byte sigType, CHC signature, int mode, bool flag)
        {
            Refresh();

            // A null hash returns without signing and without error, but only after Refresh has
            // run.
            if (hash == null) return;
            if (!jb())
            {
                throw new oeJ(114, "The secret key is not available in the current key.");
            }

            var pass = new owz();
            // rN may consult the passphrase handler and unlocks the secret key before g is called.
            rN(pass);
            jX().g(hash, sigType, pass.F(), signature, SignerUserId(mode), mode, flag);
        }

        public bool m(CHC signature, string text, HashAlgorithm hash)
        {
            Refresh();

            if (signature == null || hash == null) return false;
            // Either key passes this check because jM falls back to deriving the public key from
            // the secret one.
            if (!ju() && !jb())
            {
                throw new oeJ(114, "The public key is not available in the current key.");
            }

            return jM().t(signature, text, hash);
        }

        /// <summary>
        /// A null-safe form of rY: it returns null instead of throwing when no keyring was loaded.
        /// </summary>
        internal Cnp rX(string user)
        {
            if (keyring == null) return null;
            return rY(user);
        }

        internal void rs(CpY data)
        {
            Refresh();

            // A null data argument returns quietly; a missing secret key throws 114.
            if (data == null) return;
            if (!jb())
            {
                throw new oeJ(114, "The secret key is not available in the current key.");
            }

            owz pass = new owz();
            rN(pass);
            jX().r(data, pass.F());
        }

        internal void r(CpY data, int mode)
        {
            Refresh();

            if (data == null) return;
            if (!ju() && !jb())
            {
                throw new oeJ(114, "The public key is not available in the current key.");
            }

            jM().Q(data, SignerUserId(mode), mode);
        }

        /// <summary>
        /// The issuer must hold a secret key, and the passphrase comes from the issuer's own rN
        /// (its handler or stored passphrase). The change is applied to each key held here; when
        /// only the secret key exists, the public key is rebuilt from it afterwards.
        /// </summary>
        internal void e(string user, Cnp issuer, byte level, int mode)
        {
            Refresh();

            if (!issuer.jb())
            {
                throw new oeJ(114, "The secret key is not available in the issuer key.");
            }
            var pass = new owz();
            issuer.rN(pass);
            string signer = SignerUserId(mode);
            if (ju())
            {
                jM().a(issuer.jX(), pass.F(), level, user, signer, mode);
            }
            if (jb())
            {
                jX().a(issuer.jX(), pass.F(), level, user, signer, mode);
                if (!ju())
                {
                    // Setting a new empty key and then calling jX().X(jM()) fills it from the
                    // updated secret key, because jM returns the field just set; the same pattern
                    // recurs below.
                    var newPublic = new Cpu();
                    rv(newPublic);
                    jX().X(jM());
                }
            }
        }

        internal void jd()
        {
            Refresh();
            if (monitor == null)
                throw new oeJ(508, "No UserIdSetMonitor, should not happen!");

            var created = new owz();
            var expires = new owz();
            var algorithm = new owz();
            // User ids come from the secret key when present. The three buffers are cleared on
            // every pass so that values from the previous id do not carry into the next one.
            Cwo userIds = GetKey(true).oB();
            for (int index = 0; index < userIds.Count; index++)
            {
                CpV uid = (CpV)userIds[index];
                long timestamp = uid.K();
                created.s();
                expires.s();
                algorithm.s();
                CBa.GT(uid.O(), algorithm);
                // Timestamps are rendered with the "dd-MMM-yyyy HH:mm:ss" pattern, for example
                // 05-Mar-2021 14:07:09.
                CBa.om(timestamp, "dd-MMM-yyyy HH:mm:ss", created);
                CBa.ou(uid.r(), timestamp, expires);
                monitor.G(uid.e(), uid.I(), CBa.jC(uid.U()), uid.h(), uid.Q(), uid.O(), algorithm.F(), created.F(), expires.F(), uid.F());
            }
        }

        internal void ja()
        {
            Refresh();
            if (monitor == null)
                throw new oeJ(508, "No UserIdSetMonitor, should not happen!");

            var created = new owz();
            var issuerId = new owz();
            var issuerUser = new owz();
            var issuerInfo = new owz();
            Cpu key = GetKey(false);
            Cwo signatures = key.oQ();
            for (int index = 0; index < signatures.Count; index++)
            {
                issuerId.s();
                issuerUser.s();
                Cpa sig = (Cpa)signatures[index];
                // The issuer is looked up in the monitor first and then in the loaded keyring.
                Cnp issuer = monitor.xE(sig.r());
                if (issuer == null && keyring != null)
                {
                    issuer = rY(sig.r());
                }
                if (issuer == null)
                {
                    // An unresolved issuer is reported under sig.r(), and the signature's status
                    // is set to 3.
                    issuerUser.I(sig.r());
                    sig.g(3);
                }
                else
                {
                    issuer.c(issuerId);
                    issuer.s(issuerUser);
                    issuerInfo.I(issuer.y());
                    // When sig.N() is 2 or 4, the stored status is kept. Otherwise the signature
                    // is checked against the issuer's public key and set to 2 if B returns true,
                    // or 1 if not.
                    if (sig.N() != 2 && sig.N() != 4)
                    {
                        CHC sigData = sig.F();
                        CpT sigTarget = sig.Q();
                        if (jM().B(issuer.jM(), sigData, (CpG)sigTarget))
                        {
                            sig.g(2);
                        }
                        else
                        {
                            sig.g(1);
                        }
                    }
                }
                created.s();
                CBa.om(sig.s(), "dd-MMM-yyyy HH:mm:ss", created);
                var ownId = new owz();
                // Recomputed on every pass from the preferred key and sent as the first value of
                // each report.
                c(ownId);
                monitor.i(ownId.F(), issuerUser.F(), issuerId.F(), CBa.jC(sig.a()), issuerInfo.F(), CBa.jf(sig.h()), created.F(), sig.K(), sig.N());
            }
            Cwo subkeys = key.oe();
            for (int index = 0; index < subkeys.Count; index++)
            {
                Cpk subkey = (Cpk)subkeys[index];
                string text = subkey.c();
                // When subkey.V() is true, one extra entry is reported with this key's own ids,
                // the subkey's fields and the fixed values 19 and 2.
                if (subkey.V())
                {
                    issuerUser.s();
                    m(issuerUser);
                    issuerId.s();
                    c(issuerId);
                    created.s();
                    CBa.om(subkey.W(), "dd-MMM-yyyy HH:mm:ss", created);
                    monitor.i(text, issuerUser.F(), issuerId.F(), CBa.jC(subkey.I()), key.B(), CBa.jf(subkey.s()), created.F(), 19, 2);
                }
                for (int i = 0; i < subkey.D(); i++)
                {
                    // Only signatures whose I(i) is 0 are resolved and checked, using the same 3,
                    // 2 or 1 rule as above. Every signature is still reported to the monitor
                    // afterwards.
                    if (subkey.I(i) == 0)
                    {
                        Cnp signer = monitor.xE(subkey.P(i));
                        if (signer == null && keyring != null)
                        {
                            signer = rY(subkey.P(i));
                        }
                        if (signer == null)
                        {
                            subkey.s(i, 3);
                        }
                        else
                        {
                            CHC sigData = subkey.Q(i);
                            Cpe target = subkey.h();
                            if (jM().B(signer.jM(), sigData, (CpG)target))
                            {
                                subkey.s(i, 2);
                            }
                            else
                            {
                                subkey.s(i, 1);
                            }
                            issuerInfo.I(signer.y());
                            issuerId.s();
                            signer.c(issuerId);
                            // Records the resolved signer's id on the subkey signature at index i.
                            subkey.m(i, issuerId.F());
                        }
                    }
                    created.s();
                    CBa.om(subkey.s(i), "dd-MMM-yyyy HH:mm:ss", created);
                    monitor.i(text, subkey.P(i), subkey.e(i), CBa.jC(subkey.X(i)), issuerInfo.F(), CBa.jf(subkey.z(i)), created.F(), subkey.V(i), subkey.I(i));
                }
            }
        }

        internal void n(string algorithm, string curve, int size, int usage, uint lifetime, byte flags)
        {
            Refresh();

            if (!jb())
            {
                throw new oeJ(114, "The secret key is not available in the current key.");
            }

            var pass = new owz();
            rN(pass);
            // The publicKey field is passed as it stands and may be null; the public key is
            // rebuilt only when none exists.
            jX().R(pass.F(), algorithm, curve, size, usage, lifetime, flags, publicKey);
            if (!ju())
            {
                Cpu newPublic = new Cpu();
                rv(newPublic);
                jX().X(jM());
            }
        }

        internal void rm(uint seconds)
        {
            var message = new owz();
            Refresh();
            message.I("Changing expiration time to \"");
            message.B(seconds);
            message.s(" sec\"");
            // The message is logged before the secret-key check, so it appears even when the call
            // then throws 114.
            Log(message.F());
            if (!jb())
            {
                throw new oeJ(114, "The secret key is not available in the current key.");
            }

            var pass = new owz();
            rN(pass);
            // The secret key is passed both as the key being changed and as the signer.
            jX().e(jX(), pass.F(), seconds);
            if (ju())
            {
                jM().e(jX(), pass.F(), seconds);
            }
            else
            {
                var newPublic = new Cpu();
                rv(newPublic);
                jX().X(jM());
            }
            Log("The expiration time is changed");
        }

        internal void X(string newUserId, byte level)
        {
            Refresh();

            if (!jb())
            {
                throw new oeJ(114, "The secret key is not available in the current key.");
            }
            // A user id rejected by CBa.Ex throws error 121 before anything is changed.
            if (!CBa.Ex(newUserId))
            {
                throw new oeJ(121, CBa.jw(121));
            }

            var pass = new owz();
            rN(pass);
            jX().io(jX(), pass.F(), level, newUserId);
            if (ju())
            {
                jM().io(jX(), pass.F(), level, newUserId);
            }
            else
            {
                var newPublic = new Cpu();
                rv(newPublic);
                jX().X(jM());
            }
        }

        internal void t(Cnp revoker, bool sensitive, byte sigType, int mode)
        {
            var revokerId = new owz();
            Refresh();
            // The revoker id is read from the revoker's own preferred key. An id that the secret
            // key already lists through z throws instead of being added a second time.
            revoker.Refresh();
            revoker.s(revokerId);
            if (!jb())
            {
                throw new oeJ(114, "The secret key is not available in the current key.");
            }
            if (jX().z(revokerId.F()))
            {
                throw new oeJ(114, "This key has already been designated as a revoker");
            }

            var pass = new owz();
            string text = SignerUserId(mode);
            rN(pass);
            jX().J(jX(), pass.F(), sigType, revokerId.F(), sensitive, text, mode);
            if (ju())
            {
                jM().J(jX(), pass.F(), sigType, revokerId.F(), sensitive, text, mode);
            }
            else
            {
                var newPublic = new Cpu();
                rv(newPublic);
                jX().X(jM());
            }
        }

        internal void rW(Cnp certificate)
        {
            // Accepts only a holder with a public key for which J() is true. That key is applied
            // through sw to each key held here.
            if (!certificate.jO() || !certificate.ju())
                throw new oeJ(508, "Not revocation cert key, should not happen!");

            if (ju())
            {
                publicKey.sw(certificate.jM());
            }
            if (jb())
            {
                secretKey.sw(certificate.jM());
            }
        }

        /// <summary>
        /// Like e, but it also passes depth and domain, and the signer's passphrase is used for
        /// signing.
        /// </summary>
        internal void f(Cnp signer, string user, byte level, int depth, string domain, int mode)
        {
            Refresh();
            signer.Refresh();
            if (!signer.jb())
            {
                throw new oeJ(114, "The secret key is not available in the current key.");
            }

            var pass = new owz();
            signer.rN(pass);
            string text = SignerUserId(mode);
            if (ju())
            {
                jM().s(signer.jX(), pass.F(), user, level, depth, domain, text, mode);
            }
            if (jb())
            {
                jX().s(signer.jX(), pass.F(), user, level, depth, domain, text, mode);
                if (!ju())
                {
                    var newPublic = new Cpu();
                    rv(newPublic);
                    jX().X(jM());
                }
            }
        }

        internal void s(string user, owz output)
        {
            // Throws 508 unless rT finds the user on the secret or the public key.
            if (!rT(user))
            {
                throw new oeJ(508, "Cannot generate revocation cert, should not happen!");
            }
            jM().m(user, output);
        }

        internal void m(string newPassphrase, bool flag)
        {
            Refresh();
            Log("Changing passphrase");
            if (!jb())
            {
                throw new oeJ(114, "The secret key is not available in the current key.");
            }

            var pass = new owz();
            rN(pass);
            // The key is unlocked with the current passphrase from rN and then given the new one.
            // The stored passphrase field is not updated here.
            jX().s(pass.F(), newPassphrase, flag);
            Log("The passphrase is changed");
            // State 2 becomes 3, which makes rP write the secret key from memory instead of
            // copying the original file, while jh still sees bit 2.
            if (gpgState == 2) gpgState = 3;
        }

        /// <summary>
        /// Callers check jb first, because both branches call methods on jX() directly.
        /// </summary>
        internal void rN(owz output)
        {
            Refresh();
            if (passphraseHandler != null)
            {
                // The handler receives the user id and key id and an array pre-filled with the
                // stored passphrase. Whatever it leaves in answer[0] unlocks the key and is
                // returned in output.
                output.I(a());
                string[] answer = new string[] { output.F() };
                var user = new owz();
                var keyId = new owz();
                c(user);
                m(keyId);
                passphraseHandler.iS(user.F(), keyId.F(), answer);
                jX().a(answer[0]);
                output.I(answer[0]);
                return;
            }
            jX().a(a());
            output.I(a());
        }

        internal bool re(string candidate)
        {
            Refresh();

            if (jX() == null) return false;
            // Any exception from a counts as a rejected candidate; a missing secret key also
            // returns false.
            try
            {
                jX().a(candidate);
            }
            catch (Exception)
            {
                return false;
            }
            return true;
        }

        internal Cpu jM()
        {
            // The derived key is cached in the field, so after the first call ju() reports true
            // even though no public key was loaded.
            if (publicKey == null && jb())
            {
                publicKey = new Cpu();
                jX().X(publicKey);
            }
            return publicKey;
        }

        /// <summary>
        /// ru and rv replace the reference only; the previous key object is dropped.
        /// </summary>
        internal void rv(Cpu key)
        {
            publicKey = key;
        }

        internal void rc(string path)
        {
            gpgKeyFile.I(path);

            // A positive a() sets state 1, which arms the lazy load in LoadGpgSecretKey; anything
            // else sets 0.
            if (gpgKeyFile.a() > 0)
            {
                gpgState = 1;
            }
            else
            {
                gpgState = 0;
            }
        }

        internal void rP(string folder)
        {
            var target = new owz();
            var source = new owz();
            // In states 1, 2 and 8 the key files are copied: first the main file named by key.sH
            // plus ".key", then one file per user id. Nothing is copied when gpgKeyFile.K(folder)
            // is true.
            if (gpgState == 1 || gpgState == 2 || gpgState == 8)
            {
                if (gpgKeyFile.K(folder))
                {
                    return;
                }

                var name = new owz();
                Cpu key = GetKey(false);
                key.sH(name);
                name.s(".key");
                CBa.oS(folder, name.F(), target);
                CBa.oS(gpgKeyFile.F(), name.F(), source);
                CBa.GM(source.F(), target.F());
                Cwo userIds = key.oB();
                for (int index = 0; index < userIds.Count; index++)
                {
                    name.s();
                    CpV uid = (CpV)userIds[index];
                    uid.I(name);
                    name.s(".key");
                    CBa.oS(folder, name.F(), target);
                    CBa.oS(gpgKeyFile.F(), name.F(), source);
                    CBa.GM(source.F(), target.F());
                }
                return;
            }
            // In states 0 and 3 the secret key in memory is written out under the same naming, and
            // nothing happens without one. State 4 matches neither branch and writes nothing.
            if (gpgState == 3 || gpgState == 0)
            {
                if (secretKey == null)
                {
                    return;
                }

                var name = new owz();
                Cpu key = GetKey(false);
                key.sH(name);
                name.s(".key");
                CBa.oS(folder, name.F(), target);
                secretKey.se(target.F());
                Cwo userIds = secretKey.oB();
                for (int index = 0; index < userIds.Count; index++)
                {
                    name.s();
                    CpV uid = (CpV)userIds[index];
                    uid.I(name);
                    name.s(".key");
                    CBa.oS(folder, name.F(), target);
                    uid.c(target.F());
                }
                return;
            }
        }

        internal void jh()
        {
            // In state 1 this loads the secret key first. The stored passphrase is then handed on
            // only in states 2 and 3.
            LoadGpgSecretKey();
            if ((gpgState & 2) == 2)
            {
                secretKey.st(passphrase.F());
            }
        }

        /// <summary>
        /// Every read of the secret key that should see a key from the key file goes through here.
        /// ju, ro, rT, GetKey and the dump read the field directly.
        /// </summary>
        internal Cpu jX()
        {
            LoadGpgSecretKey();
            return secretKey;
        }

        internal void ru(Cpu key)
        {
            secretKey = key;
        }

        internal void rA(Cnr value)
        {
            monitor = value;
        }

        internal void rD(CnT handler)
        {
            passphraseHandler = handler;
        }

        internal bool ro(string user)
        {
            // Checks the secret key first, then the public key, skipping either one if it is null;
            // rT follows the same pattern with m.
            return (secretKey != null && secretKey.F(user)) || (publicKey != null && publicKey.F(user));
        }

        internal bool rT(string user)
        {
            return (secretKey != null && secretKey.m(user)) || (publicKey != null && publicKey.m(user));
        }

        internal void rG(int direction)
        {
            // Acts only when both keys exist: 1 copies from the secret key into the public one
            // through ss, 2 does the reverse, and other values are ignored.
            if (ju() && jb())
            {
                if (direction == 1)
                {
                    publicKey.ss(secretKey);
                    return;
                }
                if (direction == 2)
                {
                    secretKey.ss(publicKey);
                }
            }
        }

        /// <summary>
        /// With both keys present, true returns the secret key and false the public one; with only
        /// a secret key, it is returned either way. Because the fields are read directly, a
        /// key-file secret that is not yet loaded counts only after jG or jb has gone through jX.
        /// </summary>
        private Cpu GetKey(bool preferSecret)
        {
            if (preferSecret && secretKey != null) return secretKey;
            if (publicKey != null) return publicKey;
            if (secretKey != null) return secretKey;
            throw new oeJ(508, "No PGPKey, should not happen!");
        }

        private string SignerUserId(int mode)
        {
            // Any mode other than 99 signs as "*"; mode 99 uses the stored user id.
            if (mode != 99)
            {
                return "*";
            }
            return O();
        }

        /// <summary>
        /// Adopts the other holder's key references, GPG state and key file path. Passphrase,
        /// handler, monitor and keyring stay as they were.
        /// </summary>
        private void CopyFrom(Cnp other)
        {
            ru(other.secretKey);
            rv(other.publicKey);
            gpgState = other.gpgState;
            gpgKeyFile.sH(other.gpgKeyFile);
        }

        private void Refresh()
        {
            if (publicKey != null)
            {
                publicKey.or();
            }

            if (secretKey != null)
            {
                secretKey.or();
            }
        }

        private void LoadGpgSecretKey()
        {
            // Runs only in state 1. Every outcome moves away from 1, so the load is tried at most
            // once until rc is called again.
            if (gpgState != 1)
                return;

            var keyPath = new owz();
            try
            {
                // Resolves the secret key path from the public key. If CBa.El accepts it, a secret
                // key is built from it (state 2); otherwise the state becomes 4.
                publicKey.K(gpgKeyFile.F(), keyPath);
                if (CBa.El(keyPath.F()))
                {
                    secretKey = new Cpu();
                    secretKey.c(publicKey, keyPath.F(), gpgKeyFile.F());
                    gpgState = 2;
                }
                else
                {
                    gpgState = 4;
                }
            }
            catch (oeJ ex)
            {
                if (monitor != null)
                {
                    var message = new owz();
                    message.I("Failed to load GPG2 private key \"");
                    message.s(keyPath.F());
                    message.s("\". Error: ");
                    message.s(oeJ.V(ex));
                    monitor.FireError(117, message.F());
                }
                gpgState = 8;
            }
        }

        private void Log(string message)
        {
            // Without a monitor, log messages are dropped.
            if (monitor != null) monitor.xT(message);
        }

        /// <summary>
        /// Each call discards the previous keyring. The new keyring gets the monitor as it is now,
        /// so a monitor set later with rA does not reach it.
        /// </summary>
        internal void by() // CreateKeyring
        {
            keyring = new Cpp();
            keyring.s(monitor);
        }

        internal void W(string location, string publicPart, string secretPart) // LoadKeyring
        {
            // Throws 508 if by has not run first; both overloads and rY share this guard.
            if (keyring == null)
                throw new oeJ(508, "keyring is null, should not happen!");

            keyring.s(location, publicPart, secretPart);
        }

        internal void W(byte[] data, int length) // LoadKeyring
        {
            if (keyring == null)
                throw new oeJ(508, "keyring is null, should not happen!");

            keyring.e(data, length);
        }

        internal Cnp rY(string user) // GetKeyFromKeyring
        {
            if (keyring == null)
                throw new oeJ(508, "keyring is null, should not happen!");
            return keyring.g(user);
        }

        public string N(bool verbose, bool showPublic, bool showSecret)
        {
            // Clears the shared buffer, so each call returns only this dump. The key id header is
            // empty when jG is true.
            dump.s();

            dump.s("[KeyId: ");
            m(dump);
            dump.s("]\r\n");

            if (showSecret)
            {
                // Reads the field directly, so a secret key not yet loaded from the key file
                // prints ">No Secret Key".
                if (secretKey != null)
                {
                    dump.s(">Secret Key:\r\n");
                    Cwo packets = new Cwo();
                    Cpu.I(secretKey, false, packets);
                    CpG.e(dump, packets, verbose);
                }
                else
                {
                    dump.s(">No Secret Key\r\n");
                }
            }

            if (showPublic)
            {
                if (publicKey != null & showPublic)
                {
                    dump.s(">Public Key:\r\n");
                    Cwo publicPackets = new Cwo();
                    Cpu.I(publicKey, false, publicPackets);
                    CpG.e(dump, publicPackets, verbose);
                }
                else
                {
                    dump.s(">No Public Key\r\n");
                }
            }

            return dump.F();
        }

        public override string ToString()
        {
            // Gives the verbose dump with both sections included.
            return N(true, true, true);
        }

        public static Cnp a(string user, string pass, int keyType, byte hashAlg, byte cipherAlg, byte compressAlg, int keyLength, byte subkeyType, int subkeyLength, int curveId, int subkeyCurveId, uint lifetime, bool makeSubkey, bool extended)
        {
            // The result has no keyring and gpgState 0. The secret key is built by Cpu.n from all
            // parameters, the passphrase is stored, and the public key is filled from the secret
            // key.
            Cnp key = new Cnp();
            key.publicKey = new Cpu();

            key.secretKey = Cpu.n(user, pass, keyType, hashAlg, cipherAlg, compressAlg, keyLength, subkeyType, subkeyLength, curveId, subkeyCurveId, lifetime, makeSubkey, extended);
            key.passphrase.I(pass);
            key.secretKey.X(key.publicKey);
            return key;
        }
    }
}
