/*
 * Holds a contact's name, email and role as strings. FromObject copies them into a new instance,
 * and ValueEquals compares all three, case-sensitively.
 */
#pragma warning disable 1591

using System;
using nsoftware.IPWorks;
using TlsHandshake;

namespace TlsHandshake {
	internal class Contact {
		private string name;
		private string email;
		private string role;
		
		/// <summary>
		/// Chains to the three-argument constructor so that every field starts as an empty string
		/// rather than null.
		/// </summary>
		public Contact() : this("", "", "") {}

		public Contact(string name, string email) : this(name, email, "") {}

		public Contact(string name, string email, string role) {
			this.name = name;
			this.email = email;
			this.role = role;
		}

		public string GetName() {
			return name;
		}

		public string GetEmail() {
			return email;
		} 

		public string GetRole() {
			return role;
		}

		public void SetName(string value) {
			name = value;
		}

		public void SetEmail(string value) {
			email = value;
		}

		public void SetRole(string value) {
			role = value;
		}

		public object Clone() {
			return MemberwiseClone();
		}

		/// <summary>
		/// Null returns null. Any non-Contact object returns an empty contact instead of failing.
		/// </summary>
		public static Contact FromObject(object source) {
			if (source == null)
				return null;
			Contact result = new Contact();

			if (source is Contact) {
				Contact other = (source as Contact);
				result.name = other.name;
				result.email = other.email;
				result.role = other.role;
			}
			return result;
		}

		public static bool ValueEquals(object first, object second) {
			// A null argument counts as an empty contact. A non-null argument of another type
			// makes the cast throw InvalidCastException.
			Contact left = (first==null) ? new Contact() : (Contact) first;
			Contact right = (second==null) ? new Contact() : (Contact) second;
			return (left.name.Equals(right.name)) && (left.email.Equals(right.email)) && (left.role.Equals(right.role));
		}
	}
}
#pragma warning restore 1591
