/*
 * Wraps a revocation list object p, built with a null owner in each constructor and loaded by Jfr
 * from a path, stream or byte range, plus the source path b and an optional signature algorithm
 * name eye. Readers return the issuer as a DN string or through JfV.I, the two update times
 * formatted by aT.U, the entry count, the TBS bytes and the whole list as bytes, while setters
 * parse times with aT.e. The authority key identifier is read and written through bit 1 of
 * p.Extensions.Included, and t_ exposes p so JJc can compare lists.
 */
using System.IO;

namespace velsaNo
{
    [aJ("CRL", 263, "")]
    public class JJw : aw
    {
        protected string b;

        protected SBCRLEx.TElCertificateRevocationListEx p;

        protected string eye;

        /// <summary>
        /// Copies the list through Assign and the path b from another JJw; eye is not copied.
        /// </summary>
        public override void ES(aw source) {
            if (!(source is JJw)) {
                aT.c();
            }
            p.Assign((source as JJw).p);
            b = (source as JJw).b;
        }

        public override aw xV() {
            return new JJw();
        }

        public string f() {
            return b;
        }

        public byte[] s() {
            return p.SaveToBuffer();
        }

        public string e() {
            if (zq.ka(p.Issuer)) {
                return p.Issuer.SaveToDNString();
            }
            return "";
        }

        public string P() {
            return JfV.I(p.Issuer);
        }

        public string a() {
            return aT.U(p.ThisUpdate);
        }

        public string U() {
            return aT.U(p.NextUpdate);
        }

        public int j() {
            return p.Count;
        }

        public byte[] M() {
            return p.TBS;
        }

        /// <summary>
        /// Same rule as JJT.K: a null or empty eye, as the loading constructors leave it, falls
        /// back to the name JfV.kg derives from p.
        /// </summary>
        public string c() {
            string algorithm = eye;
            int length;
            if (algorithm != null) {
                length = algorithm.Length;
            }
            else {
                length = 0;
            }
            if (length > 0) {
                return eye;
            }
            return JfV.kg(p.SignatureAlgorithm);
        }

        /// <summary>
        /// The identifier comes back only while bit 1 of Extensions.Included is set; otherwise the
        /// value of aT.P() is returned.
        /// </summary>
        public byte[] L() {
            if ((1 & p.Extensions.Included) == 1) {
                return p.Extensions.AuthorityKeyIdentifier.KeyIdentifier;
            }
            return aT.P();
        }

        /// <summary>
        /// A non-empty identifier sets bit 1 and is stored; null or empty clears the bit with &amp;
        /// 65534, which also drops bits above 15, so Included 5 becomes 4 and 3 becomes 2, and L()
        /// then stops returning the stored identifier.
        /// </summary>
        public void L(byte[] keyIdentifier) {
            byte[] buffer = keyIdentifier;
            int length;
            if (keyIdentifier != null) {
                length = buffer.Length;
            }
            else {
                length = 0;
            }
            if (length > 0) {
                p.Extensions.Included = p.Extensions.Included | 1;
                p.Extensions.AuthorityKeyIdentifier.KeyIdentifier = keyIdentifier;
            } else {
                p.Extensions.Included = p.Extensions.Included & 65534;
            }
        }

        /// <summary>
        /// Gives 0 when zq.ka rejects p, otherwise JfV.aw's value for p.Source; ks returns the
        /// same.
        /// </summary>
        public int X() {
            if (zq.ka(p)) {
                return JfV.aw(p.Source);
            }
            return 0;
        }

        public void P(string value) {
            p.ThisUpdate = aT.e(value);
        }

        public void f(string value) {
            p.NextUpdate = aT.e(value);
        }

        public void n(string value) {
            eye = value;
        }

        public string h() {
            return eye;
        }

        public JJw() {
            p = new SBCRLEx.TElCertificateRevocationListEx((SBBaseClasses.TSBComponentBase)null);
            eye = "";
        }

        [ae("", true)]
        public JJw(string path) {
            p = new SBCRLEx.TElCertificateRevocationListEx((SBBaseClasses.TSBComponentBase)null);
            Jfr.L(p, path);
            b = path;
        }

        [ae("", true)]
        public JJw(Stream stream) {
            p = new SBCRLEx.TElCertificateRevocationListEx((SBBaseClasses.TSBComponentBase)null);
            Jfr.q(p, stream);
            b = v();
        }

        [ae("", true)]
        public JJw(byte[] data, int offset, int count) {
            p = new SBCRLEx.TElCertificateRevocationListEx((SBBaseClasses.TSBComponentBase)null);
            Jfr.d(p, data, offset, count);
        }

        /// <summary>
        /// p goes through aT.j by ref and the result is cast back before base.xC, as in JJT.
        /// </summary>
        public override void xC() {
            object obj = p;
            aT.j(ref obj);
            p = (SBCRLEx.TElCertificateRevocationListEx)obj;
            base.xC();
        }

        public string v() {
            return f();
        }

        [af(false)]
        public SBCRLEx.TElCertificateRevocationListEx t_ {
            get {
                return p;
            }
        }

        public int ks() {
            return X();
        }
    }
}
