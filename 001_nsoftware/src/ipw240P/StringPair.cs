using System;
using System.Security;

namespace ipw240P {
    /// <summary>
    /// Holds two strings; the no-argument form starts both empty, so the null handling in g(Object)
    /// and h rests on these values.
    /// </summary>
    internal sealed class StringPair {
	private String first;
	private String second;

	public StringPair() : this("", "") {
	}

	public StringPair(String s1, String s2) {
	    first = s1;
	    second = s2;
	}

	public String A() { return first; }

	public String g() { return second; }

	public Object J() {
	    return MemberwiseClone();
	}

	/// <summary>
	/// Returns null only for null input; any object that is not a StringPair gives an empty pair, not an
	/// exception.
	/// </summary>
	public static StringPair g(Object obj) {
	    if (obj == null)
		return null;
	    StringPair out_obj = new StringPair();
	    if (obj is StringPair) {
		StringPair val = (StringPair)obj;
		out_obj.first = val.first;
		out_obj.second = val.second;
	    }
	    return out_obj;
	}

	/// <summary>
	/// A null argument counts as an empty pair, so null equals ("", ""); a non-null argument of
	/// another type throws on the cast.
	/// </summary>
	public static bool h(Object obj, Object y) {
	    StringPair out_x = obj == null ? new StringPair() : (StringPair)obj;
	    StringPair out_y = y == null ? new StringPair() : (StringPair)y;
	    return out_x.first.Equals(out_y.first) && out_x.second.Equals(out_y.second);
	}
    }
}
