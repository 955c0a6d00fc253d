using System.Collections;

namespace calvoTro {
    internal sealed class Xfp : XuX {
        private int type;
        private int minLength;
        private int maxLength;
        private fO values = new fO();

        public Xfp() {
            this.type = 0;
            this.minLength = 0;
            this.maxLength = -1;
        }

        public override int Rq() {
            return 1;
        }

        public int O() {
            return this.maxLength;
        }

        public void l(int value) {
            this.maxLength = value;
        }

        public int H() {
            return this.minLength;
        }

        public void I(int value) {
            this.minLength = value;
        }

        public int a() {
            return this.type;
        }

        public void M(int value) {
            this.type = value;
        }

        public void Y(fO list) {
            this.values.V();

            for (int i = 0; i < list.w(); i++) {
                this.values.b(list.x(i));
            }
        }

        public void V(string value) {
            this.values.b(value);
        }

        private System.Collections.Hashtable formats;

        /// <summary>
        /// The value is always appended. Its format is stored under the value only when format is
        /// non-null and non-empty.
        /// </summary>
        public void l(string value, string format) {
            if (this.formats == null) {
                this.formats = new System.Collections.Hashtable();
            }

            this.values.b(value);
            if (format != null && format.Length > 0) {
                St.p(this.formats, value, format);
            }
        }

        /// <summary>
        /// Returns "" when formats was never created or St.a reports 0 or less; otherwise the St.f
        /// result for value is cast to string.
        /// </summary>
        public string O(string value) {
            if (this.formats == null || St.a(this.formats) <= 0) {
                return "";
            } else {
                return (string)St.f(this.formats, value);
            }
        }

        /// <summary>
        /// output.I() runs first, then each value is followed by the separator, the last value
        /// included.
        /// </summary>
        public void e(char separator, fg output) {
            output.I();

            for (int i = 0; i < this.values.w(); i++) {
                output.b(this.values.x(i));
                output.T(separator);
            }
        }

        public bool j() {
            return this.values.w() > 0;
        }

        /// <summary>
        /// True when S() holds and XHJ.G accepts value. Otherwise, with no values any value passes,
        /// and with values XHJ.S must accept value against one of them.
        /// </summary>
        public bool S(string value) {
            if (this.S() && XHJ.G(value)) {
                return true;
            } else {
                if (this.j()) {
                    for (int i = 0; i < this.values.w(); i++) {
                        if (XHJ.S(value, this.values.x(i))) {
                            return true;
                        }
                    }

                    return false;
                } else {
                    return true;
                }
            }
        }

        public void I(string text, int mode) {
            if (!XHJ.G(text)) {
                fg buffer = new fg();
                buffer.R(text, mode);
                fO parts = new fO();
                XHJ.F(buffer.e(), '\0', parts);

                for (int i = 0; i < parts.w(); i++) {
                    this.V(parts.x(i));
                }
            }
        }

        /// <summary>
        /// Rq() is checked before the cast. The two value lists are compared by their w() only, not
        /// entry by entry.
        /// </summary>
        public override bool hs(XuX other) {
            if (other.Rq() != this.Rq()) {
                return false;
            } else if (!base.hs(other)) {
                return false;
            } else {
                Xfp element = (Xfp)other;
                return this.type == element.type && this.minLength == element.minLength && this.maxLength == element.maxLength && this.values.w() == element.values.w();
            }
        }

        public override Vp RU() {
            aB fields = new aB();
            fields.Add(XXQ.H("name", this.F()));
            fields.Add(XXQ.b("type", this.a()));
            fields.Add(XXQ.b("minLen", this.H()));
            fields.Add(XXQ.b("maxLen", this.O()));
            fields.Add(XXQ.b("minOccurs", this.r()));
            fields.Add(XXQ.b("maxOccurs", this.d()));

            fg list = new fg();
            this.e('\0', list);
            fields.Add(XXQ.H("enum", list.e()));

            return XXQ.b("sde", fields, "");
        }
    }
}
