/*
 * Holds three strings, which are empty by default; the third stays empty when only two are given.
 * The class has getters, setters, a shallow clone, a null-aware copy and an equality test that
 * treats null as an empty triplet.
 */
using System;
using System.Security;

namespace ipw240P {
    internal sealed class StringTriplet {
	private string first;
	private string second;
	private string third;

	public StringTriplet() : this("", "", "") {
	}

	public StringTriplet(string s1, string s2) : this(s1, s2, "") {
	}

	public StringTriplet(string s1, string s2, string s3) {
	    first = s1;
	    second = s2;
	    third = s3;
	}

	public String g() {
	    return first;
	}

	public String X() {
	    return second;
	}

	public String Y() {
	    return this.third;
	}

	public void V(String s) {
	    first = s;
	}

	public void X(String s) {
	    second = s;
	}

	public void k(String s) {
	    this.third = s;
	}

	public Object m() {
	    return MemberwiseClone();
	}

	/// <summary>
	/// Null input returns null. Any other type returns an empty triplet rather than an exception.
	/// </summary>
	public static StringTriplet q(Object obj) {
	    if (obj == null)
		return null;
	    StringTriplet out_obj = new StringTriplet();
	    if (obj is StringTriplet) {
		StringTriplet val = (StringTriplet)obj;
		out_obj.first = val.first;
		out_obj.second = val.second;
		out_obj.third = val.third;
	    }
	    return out_obj;
	}

	/// <summary>
	/// Compares the three fields ordinally, one by one. Null on either side stands for three empty
	/// strings.
	/// </summary>
	public static bool s(Object obj, Object y) {
	    StringTriplet out_x = obj == null ? new StringTriplet() : (StringTriplet)obj;
	    StringTriplet out_y = y == null ? new StringTriplet() : (StringTriplet)y;
	    return out_x.first.Equals(out_y.first) && out_x.second.Equals(out_y.second) &&
		out_x.third.Equals(out_y.third);
	}
    }
}
