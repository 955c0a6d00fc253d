/*
 * Holds one OCSP response object p, created in each constructor and filled by Jfr from bytes, a
 * file path or a stream, along with the path string k and an optional signature algorithm name
 * eyf. Readers format fields of p: the responder as a name or a key hash, the produced-at time
 * through aT.U and aT.e, and the signature algorithm, where a non-empty eyf takes the place of the
 * one read from p. L writes the basic response into a byte array, and U exposes p so JJq can
 * compare responses.
 */
using System.IO;

namespace velsaNo
{
    [aJ("OCSPResponse", 264, "")]
    public class JJT : aw
    {
        protected internal SBOCSPClient.TElOCSPResponse p;

        protected internal string k;

        protected internal string eyf;

        public override aw xV() {
            return new JJT();
        }

        /// <summary>
        /// Copies the response through Assign and the path k from another JJT; eyf is not copied,
        /// so the target keeps its own algorithm name.
        /// </summary>
        public override void ES(aw source) {
            if (!(source is JJT)) {
                aT.c();
            }
            p.Assign((source as JJT).p);
            k = (source as JJT).k;
        }

        /// <summary>
        /// The first SaveBasic call starts from a null buffer and size 0 and reports a size through
        /// the ref; aT.El gets the buffer and that size, SaveBasic runs again into the result, and
        /// the final buffer goes through aT.El with the size from the second call.
        /// </summary>
        public byte[] L() {
            int size = 0;
            byte[] buffer = default(byte[]);
            p.SaveBasic(ref buffer, 0, ref size);
            buffer = aT.El(buffer, size);
            p.SaveBasic(ref buffer, 0, ref size);
            return aT.El(buffer, size);
        }

        public int q() {
            return p.ResponseCount;
        }

        /// <summary>
        /// A non-empty responder name wins; otherwise a non-empty key hash becomes "SHA1KeyHash:"
        /// plus BinaryToString over all of it, so a 20-byte hash is read from offset 0 with count
        /// 20; with neither, the result is empty.
        /// </summary>
        public string I() {
            if (p.ResponderID.Name.Count > 0) {
                return JfV.I(p.ResponderID.Name);
            } else {
                byte[] keyHash = p.ResponderID.SHA1KeyHash;
                int hashLength;
                if (keyHash != null) {
                    hashLength = keyHash.Length;
                }
                else {
                    hashLength = 0;
                }
                if (hashLength > 0) {
                    byte[] hash = p.ResponderID.SHA1KeyHash;
                    string prefix = "SHA1KeyHash:";
                    byte[] buffer = hash;
                    int offset = 0;
                    byte[] sizeSource = hash;
                    int count;
                    if (hash != null) {
                        count = sizeSource.Length;
                    }
                    else {
                        count = 0;
                    }
                    return prefix + SBBufferUtils.__Global.BinaryToString(buffer, offset, count);
                }
                else {
                    return "";
                }
            }
        }

        public string Y() {
            if (zq.ka(p) && zq.ka(p.ResponderID) && zq.ka(p.ResponderID.Name)) {
                return p.ResponderID.Name.SaveToDNString();
            }
            return "";
        }

        public string b() {
            return aT.U(p.ProducedAt);
        }

        public void f(string value) {
            p.ProducedAt = aT.e(value);
        }

        /// <summary>
        /// A null or empty eyf counts as length 0 and falls back to the name JfV.kg derives from p;
        /// the loading constructors never set eyf, so there it stays null and this fallback
        /// applies.
        /// </summary>
        public string K() {
            string algorithm = eyf;
            int length;
            if (algorithm != null) {
                length = algorithm.Length;
            }
            else {
                length = 0;
            }
            if (length > 0) {
                return eyf;
            }
            return JfV.kg(p.SignatureAlgorithm);
        }

        public void s(string value) {
            eyf = value;
        }

        public string a() {
            return k;
        }

        public void e(string value) {
            k = value;
        }

        /// <summary>
        /// Gives 0 when zq.ka rejects p, otherwise JfV.aw's value for p.Source; v returns the same.
        /// </summary>
        public int w() {
            if (zq.ka(p)) {
                return JfV.aw(p.Source);
            }
            return 0;
        }

        public string G() {
            return eyf;
        }

        public JJT() {
            p = new SBOCSPClient.TElOCSPResponse();
            eyf = "";
        }

        [ae("", true)]
        public JJT(byte[] data, int offset, int count) {
            p = new SBOCSPClient.TElOCSPResponse();
            Jfr.e(p, data, offset, count);
        }

        [ae("", true)]
        public JJT(string path) {
            p = new SBOCSPClient.TElOCSPResponse();
            Jfr.I(p, path);
            k = path;
        }

        [ae("", true)]
        public JJT(Stream stream) {
            p = new SBOCSPClient.TElOCSPResponse();
            Jfr.Y(p, stream);
            k = R();
        }

        /// <summary>
        /// p is put into obj so aT.j can take it by ref, and whatever aT.j leaves in obj is cast
        /// back into p before base.xC runs.
        /// </summary>
        public override void xC() {
            object obj = p;
            aT.j(ref obj);
            p = (SBOCSPClient.TElOCSPResponse)obj;
            base.xC();
        }

        [af(false)]
        public SBOCSPClient.TElOCSPResponse U {
            get {
                return p;
            }
        }

        public string R() {
            return a();
        }

        public int v() {
            return w();
        }
    }
}
