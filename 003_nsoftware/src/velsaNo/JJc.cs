using System;

namespace velsaNo
{
    [ad("CRLList", "CRL")]
    public class JJc : ac
    {
        public override ac xy() {
            return new JJc();
        }

        public override aw xg() {
            return new JJw();
        }

        public JJw L(int index) {
            return c(index) as JJw;
        }

        public int q(SBCRL.TElAbstractCRL crl) {
            int result = -1;
            if (!zq.ka(crl)) {
                return result;
            }
            int last = get_Count() - 1;
            int index = 0;
            if (index <= last) {
                last++;
                do {
                    if (crl.Equals(L(index).t_)) {
                        result = index;
                        break;
                    }
                    index++;
                } while (index != last);
            }
            return result;
        }

        public JJc() {
        }

        public override void xC() {
            base.xC();
        }

        public override void Ep(ac source) {
            if (!(source is JJc)) {
                aT.c();
            }
            base.Ep(source);
        }

        public JJw I(int index) {
            return L(index);
        }
    }
}
