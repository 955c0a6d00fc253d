/*
 * Stores named properties as two parallel string lists, whose entries are kept aligned by index.
 * Lookups scan the names in order with StringUtil._f4b and use the first match; GetValue returns
 * an empty string when nothing matches. SetValue overwrites the first match or appends a new
 * entry. The named accessors wrap these calls with fixed property names. To walk the entries, a
 * caller sets currentIndex and then reads CurrentName and CurrentValue.
 */
#pragma warning disable 1591

using nsoftware.IPWorks;
using TlsHandshake;
using StringList = CertificateTools.StringList;

namespace TlsHandshake {
	internal class DavProperties {
		private int currentIndex;

		private StringList names = new StringList();
		private StringList values = new StringList();

		public DavProperties() {
		}

		/// <summary>
		/// Appends without checking for duplicates. A repeated name adds a second entry, which
		/// GetValue and SetValue never reach because the earlier entry matches first.
		/// </summary>
		public void Add(string name, string value) {
			names.Add(name);
			values.Add(value);
		}

		public string GetValue(string name) {
			for (int i = 0; i < names.Count(); i++) {
				if (StringUtil._f4b(name, names.Get(i)))
					return values.Get(i);
			}
			return "";
		}

		public void SetValue(string name, string value) {
			for (int i = 0; i < names.Count(); i++) {
				if (StringUtil._f4b(name, names.Get(i))) {
					values.Set(i, value);
					return;
				}
			}
			Add(name, value);
		}

		public string GetDisplayName() {
			return GetValue("displayname");
		}

		public void SetDisplayName(string value) {
			SetValue("displayname", value);
		}

		public string GetHref() {
			return GetValue("href");
		}

		public void SetHref(string value) {
			SetValue("href", value);
		}

		public string GetCalendarColor() {
			return GetValue("calendar-color");
		}

		public void SetCalendarColor(string value) {
			SetValue("calendar-color", value);
		}

		public string GetCTag() {
			return GetValue("getctag");
		}

		public void SetCTag(string value) {
			SetValue("getctag", value);
		}

		public string GetCalendarDescription() {
			return GetValue("calendar-description");
		}

		public void SetCalendarDescription(string value) {
			SetValue("calendar-description", value);
		}

		public int Count() {
			return names.Count();
		}

		public int GetCurrentIndex() {
			return currentIndex;
		}

		/// <summary>
		/// The index is stored unchecked, and CurrentName and CurrentValue pass it straight to
		/// StringList.Get.
		/// </summary>
		public void SetCurrentIndex(int index) {
			currentIndex = index;
		}

		public string CurrentName() {
			return names.Get(currentIndex);
		}

        public string CurrentValue() {
            return values.Get(currentIndex);
        }

        public object Clone() {
			return MemberwiseClone();
		}
	}
}
#pragma warning restore 1591
