/*
 * Stores named string properties as two parallel lists with case-insensitive lookup, named
 * shortcuts for a few fixed keys, and a cursor for walking entries by index.
 */
using System;

namespace CertificateTools {
	internal class DavPropertyList {

		public DavPropertyList() {
		}

		public void Add(string a, string b) {
			names.Add(a);
			values.Add(b);
		}

		/// <summary>
		/// Linear scan; the first name matching case-insensitively wins, and a missing name returns
		/// an empty string, the same as a stored empty value.
		/// </summary>
		public string GetValue(string name) {
			for(int x=0;x<names.Count();x++)
				if (StringUtil.EqualsIgnoreCase(name, names.Get(x)))
					return values.Get(x);
			return "";
		}

		/// <summary>
		/// Updates the first match in place, otherwise appends, so setting "DisplayName" after
		/// "displayname" changes the existing entry instead of adding one.
		/// </summary>
		public void SetValue(string name, string value) {
			for(int x=0;x<names.Count();x++)
				if (StringUtil.EqualsIgnoreCase(name, names.Get(x))) {
					values.Set(x, value);
					return;
				}
			Add(name, value);
		}

		public string GetDisplayName() {
			return (GetValue("displayname")); 
		}
		
		public void SetDisplayName(string value) {
			SetValue("displayname", value)
 ; 
		}
		
		public string GetHref() {
			return (GetValue("href")); 
		}
		
		public void SetHref(string value) {
			SetValue("href", value)
 ; 
		}
		
		public string GetCtag() {
			return (GetValue("getctag")); 
		}
		
		public void SetCtag(string value) {
			SetValue("getctag", value)
 ; 
		}
		
		public string GetAddressbookDescription() {
			return (GetValue("addressbook-description")); 
		}
		
		public void SetAddressbookDescription(string value) {
			SetValue("addressbook-description", value)
 ; 
		}
		

		public int Count() {
			return names.Count();
		}

		public int GetCurrentIndex() {
			return currentIndex;
		}

		public void SetCurrentIndex(int value) {
			this.currentIndex = value;
		}

		public string GetCurrentName() {
			return names.Get(this.currentIndex);
		}

		public string GetCurrentValue() {
			return values.Get(this.currentIndex);
		}

		/// <summary>
		/// Shallow copy: the clone shares both lists, so Add or SetValue on either one changes the
		/// other.
		/// </summary>
		public object Clone() {
			return base.MemberwiseClone();
		}

		private int currentIndex = 0;
		private StringList names = new StringList();
		private StringList values = new StringList();
	}
}
