/*
 * Caches four strings and an int until an MQF element is attached through n, then pushes the
 * cached values onto it. After that, each setter writes to both the element and the cache, and
 * each getter reads from the element instead of the cache. The element must also be an MSx,
 * because one setter and two getters go through that cast.
 */
using System;
using ipworks;

namespace ipw240P {
    internal sealed class MQH {
	private String firstValue;
	private String secondValue;
	private String thirdValue;
	private String fourthValue;

	private MQF element = null;
	private int number = 0;

	public MQH() {
	    fourthValue = thirdValue = secondValue = firstValue = "";
	    number = 0;
	}

	/// <summary>
	/// Calling n again with another element replaces the first one and pushes the same cached
	/// values onto the new one.
	/// </summary>
	public void n(MQF e) {
	    element = e;
	    ((MSx)element).P(thirdValue);
	    element.m(secondValue);
	    element.t(number);
	    element.X(firstValue);
	    element.k(fourthValue);
	}

	public MQF q() {
	    return element;
	}

	public void F(String s) {
	    if (element != null)
		element.X(s);

	    firstValue = s;
	}

	public void q(String s) {
	    if (element != null)
		element.m(s);

	    secondValue = s;
	}

	public void P(String s) {
	    if (element != null)
		((MSx)element).P(s);

	    thirdValue = s;
	}

	public void k(String s) {
	    if (element != null)
		element.k(s);

	    fourthValue = s;
	}

	public void Y(int i) {
	    if (element != null)
		element.t(i);

	    number = i;
	}

	public String Y() {
	    return element == null ? firstValue : ((MSx)element).k();
	}

	public String F() {
	    return element == null ? secondValue : element.q();
	}

	public String k() {
	    return element == null ? thirdValue : ((MSx)element).n();
	}

	public String J() {
	    return element == null ? fourthValue : element.P();
	}

	public int h() {
	    return element == null ? number : element.d();
	}

	public Object t() {
	    return MemberwiseClone();
	}
    }
}
