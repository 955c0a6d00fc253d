/*
 * Holds six strings that start empty. Each string has a setter and a getter, and the two names in
 * each pair differ: the setter R stores what the getter l returns, the setter l feeds c, and so
 * on. The class also offers a reset, a shallow clone, a null-aware copy and a field-by-field
 * equality test.
 */
using System;

namespace ipw240P {
    internal sealed class MQB {
	String value1 = "";
	String value2 = "";
	String value3 = "";
	String value4 = "";
	String value5 = "";
	String value6 = "";

	public MQB() {
	    this.s();
	}

        /// <summary>
        /// Clears all six fields to empty. The constructor calls it, so no field starts out null.
        /// </summary>
        public void s() { 
            value1 = ""; value3 = "";
            value2 = "";
            value4 = "";
            value5 = "";
            value6 = ""; 
        }

        public void s(String s) { value1 = s; }

        public void R(String s) { value2 = s; }

        public void l(String s) { value3 = s; }

        public void c(String s) { value4 = s; }

        public void b(String s) { value5 = s; }

        public void F(String s) { value6 = s; }

        public String R() { return value1; }

        public String l() { return value2; }

        public String c() { return value3; }

        public String b() { return value4; }

        public String F() { return value5; }

        public String m() { return value6; }

        public Object h() {
	    return MemberwiseClone();
	}

	/// <summary>
	/// Null input returns null. An object of any other type returns a new all-empty instance rather
	/// than failing.
	/// </summary>
	public static MQB m(Object obj) {
	    if (obj == null) return null;
	    MQB tmp = new MQB();
	    if (obj is MQB) {
		MQB val = (MQB)obj;
				    tmp.value1 = val.value1;
				    tmp.value2 = val.value2;
				    tmp.value3 = val.value3;
				    tmp.value4 = val.value4;
				    tmp.value5 = val.value5;
				    tmp.value6 = val.value6;

	    }
	    return tmp;
	}

	/// <summary>
	/// A null argument is compared as a fresh all-empty instance, so null equals any MQB whose six
	/// fields are all empty. A non-null argument of another type fails the cast.
	/// </summary>
	public static bool s(Object x, Object y) {
	    MQB x_ = (x == null) ? new MQB() : (MQB)x;
	    MQB y_ = (y == null) ? new MQB() : (MQB)y;
	    return (x_.value1.Equals(y_.value1) && x_.value2.Equals(y_.value2)
		    && x_.value3.Equals(y_.value3) && x_.value4.Equals(y_.value4) && x_.value5.Equals(y_.value5)
			    && x_.value6.Equals(y_.value6));
	}
    }
}
