/*
 * Keeps calendar properties as name/value pairs in two parallel lists, which stay aligned because
 * Add appends to both. Get and Set scan the names in insertion order and stop at the first one
 * that euT.JJ matches; Get returns an empty string when none matches. A separate index cursor, set
 * with SetIndex and bounded by GetCount, lets callers walk the pairs through GetName and GetValue.
 */
using nsoftware.async;

namespace ipw240P {
using static MIt;

internal sealed class CalendarProperties {
	private euo names = new euo();
	private euo values = new euo();
	private int index = 0;

	public CalendarProperties() {
	}

	public void Add(string name, string value) {
		names.k(name);
		values.k(value);
	}

	public string Get(string name) {
		for (int i = 0; i < names.s(); i++) {
			if (euT.JJ(name, names.V(i))) {
				return values.V(i);
			}
		}
		return "";
	}

	/// <summary>
	/// Set replaces the value of the first matching name and appends a new pair only when no name
	/// matches, so unlike Add it never creates a duplicate.
	/// </summary>
	public void Set(string name, string value) {
		for (int i = 0; i < names.s(); i++) {
			if (euT.JJ(name, names.V(i))) {
				values.g(i, value);
				return;
			}
		}
		Add(name, value);
	}

	public string GetDisplayName() {
		return Get("displayname");
	}

	public void SetDisplayName(string value) {
		this.Set("displayname", value);
	}

	public string GetHref() {
		return Get("href");
	}

	public void SetHref(string value) {
		this.Set("href", value);
	}

	public string GetColor() {
		return Get("calendar-color");
	}

	public void SetColor(string value) {
		this.Set("calendar-color", value);
	}

	public string GetCTag() {
		return Get("getctag");
	}

	public void SetCTag(string value) {
		this.Set("getctag", value);
	}

	public string GetDescription() {
		return Get("calendar-description");
	}

	public void SetDescription(string value) {
		this.Set("calendar-description", value);
	}

	public int GetCount() {
		return names.s();
	}

	public int GetIndex() {
		return index;
	}

	public void SetIndex(int value) {
		index = value;
	}

	public string GetName() {
		return names.V(index);
	}

	public string GetValue() {
		return values.V(index);
	}

	public object Clone() {
		return MemberwiseClone();
	}
} // end of CalendarProperties

} // end of namespace
