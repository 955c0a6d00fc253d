using System;
using System.Security;

namespace ipw240P {
    /// <summary>
    /// Holds two strings; the no-argument form starts both empty, so the null handling in g(Object)
    /// and h rests on these values.
    /// </summary>
    internal sealed class MQQ {
	private String first;
	private String second;

	public MQQ() : this("", "") {
	}

	public MQQ(String s1, String s2) {
	    first = s1;
	    second = s2;
	}

	public String A() { return first; }

	public String g() { return second; }

	public Object J() {
	    return MemberwiseClone();
	}

	/// <summary>
	/// Returns null only for null input; any object that is not an MQQ gives an empty pair, not an
	/// exception.
	/// </summary>
	public static MQQ g(Object obj) {
	    if (obj == null)
		return null;
	    MQQ out_obj = new MQQ();
	    if (obj is MQQ) {
		MQQ val = (MQQ)obj;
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
	    MQQ out_x = obj == null ? new MQQ() : (MQQ)obj;
	    MQQ out_y = y == null ? new MQQ() : (MQQ)y;
	    return out_x.first.Equals(out_y.first) && out_x.second.Equals(out_y.second);
	}
    }
}
