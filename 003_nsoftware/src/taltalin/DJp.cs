/*
 * Splits a URL into its parts and its query string into parallel name and value lists, then
 * answers lookups by name. G(string) calls dn first, so each parse replaces the previous one.
 * G(string, string) finds the name and returns the value at the same index. ys passes both lists
 * by reference through pW.e and stores back the result before base.ys().
 */
namespace taltalin {
    using System;

    public class DJp  : pr {
        protected string J;
        protected string D;
        protected string a;
        protected string I;
        protected int k;
        protected string f;
        protected string X;
        protected string g;
        /// <summary>
        /// o holds query names and eye the values at matching indexes, so they must always be added
        /// to together.
        /// </summary>
        protected SBStringList.TElStringList o = new SBStringList.TElStringList();
        protected SBStringList.TElStringList eye = new SBStringList.TElStringList();

        protected void dn() {
            this.J = "";
            this.D = "";
            this.a = "";
            this.I = "";
            this.k = 0;
            this.f = "";
            this.X = "";
            this.g = "";
            this.o.Clear();
            this.eye.Clear();
        }

        public DJp() {
            DJp self = this;
            self.dn();
        }

        public override void ys() {
            object list = this.o;
            pW.e(ref list);
            this.o = (SBStringList.TElStringList)list;
            list = this.eye;
            pW.e(ref list);
            this.eye = (SBStringList.TElStringList)list;
            base.ys();
        }

        public void G(string b) {
            DJp self = this;
            ushort port = 0;
            self.dn();
            // ParseURL fills the string fields by reference, and X receives the query part; port
            // is local and is dropped.
            SBStrUtils.__Global.ParseURL(b, true, ref self.J, ref self.D, ref self.a, ref self.I, ref port, ref self.f, ref self.g, ref self.X);
            string query = self.X;
            // A leading '?' is removed so the first name is clean, e.g. "?a=1&b=2" becomes
            // "a=1&b=2".
            if (SBStrUtils.__Global.StringStartsWith(query, "?")) query = SBStrUtils.__Global.StringSubstring(query, 1);
            string[] pairs = SBStrUtils.__Global.StringSplit(query, '&', true);
            string[] parts = pairs;
            int count = (parts != null) ? parts.Length : 0;
            int last = count - 1;
            int index = 0;
            // With a null or empty split result, count is 0 and nothing is added. last is raised
            // by one so the do-while stops after the final piece: two pieces give last 2, so index
            // 0 and 1 are visited.
            if (index <= last) {
                last++;
                do {
                    string name, value;
                    // When StringSplitPV fails, the whole piece becomes the name and its value is
                    // "".
                    if (!SBStrUtils.__Global.StringSplitPV(pairs[index], out name, out value, '=')) {
                        name = pairs[index];
                        value = "";
                    }
                    self.o.Add(name);
                    self.eye.Add(value);
                    index++;
                } while (index != last);
            }
        }

        public string G(string b, string c) {
            DJp self = this;
            int index = self.o.IndexOf(b);
            // A negative index means the name is absent, so the caller's default c is returned.
            if (!(index < 0)) return self.eye[index]; else return c;
        }
    }
}
