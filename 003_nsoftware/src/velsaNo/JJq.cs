/*
 * Keeps a list of JJT OCSP response wrappers, with xy and xg making new JJq and JJT objects and f
 * and e returning the entry at an index through an as cast. s scans indexes 0 to Count-1 and
 * returns the first index whose U response EqualsTo the given one, or -1 when none does or zq.ka
 * rejects it.
 */
namespace velsaNo
{
    [ad("OCSPResponseList", "OCSPResponse")]
    public class JJq : ac
    {
        public override ac xy() {
            return new JJq();
        }

        public override aw xg() {
            return new JJT();
        }

        public JJT f(int index) {
            return c(index) as JJT;
        }

        public int s(SBOCSPClient.TElOCSPResponse response) {
            int result = -1;
            if (!zq.ka(response)) {
                return result;
            }
            int last = get_Count() - 1;
            int index = 0;
            if (index <= last) {
                last++;
                do {
                    if (response.EqualsTo(f(index).U)) {
                        result = index;
                        break;
                    }
                    index++;
                } while (index != last);
            }
            return result;
        }

        public JJq() {
        }

        public override void xC() {
            base.xC();
        }

        public override void Ep(ac source) {
            if (!(source is JJq)) {
                aT.c();
            }
            base.Ep(source);
        }

        public JJT e(int index) {
            return f(index);
        }
    }
}
