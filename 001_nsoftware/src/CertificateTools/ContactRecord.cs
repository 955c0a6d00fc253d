/*
 * Stores six contact text fields with getters and setters, plus static helpers that copy a record
 * and compare two records field by field.
 */
using System;

namespace CertificateTools {
	internal class ContactRecord {
		private string fullName = "";
		private string email = "";
		private string phone = "";
		private string address = "";
		private string organization = "";
		private string note = "";
		
		public ContactRecord() {
			Reset();
		}

		/// <summary>
		/// Also run by the constructor; sets every field back to an empty string.
		/// </summary>
		public void Reset() {
			fullName = "";
			phone = "";
			email = "";
			address = "";
			organization = "";
			note = "";
		}

		public void SetFullName(string value) {
			fullName = value;
		}
		public void SetEmail(string value) {
			email = value;
		}
		public void SetPhone(string value) {
			phone = value;
		}
		public void SetAddress(string value) {
			address = value;
		}
		public void SetOrganization(string value) {
			organization = value;
		}
		public void SetNote(string value) {
			note = value;
		}

		public string GetFullName() {
			return fullName;
		}
		public string GetEmail() {
			return email;
		}
		public string GetPhone() {
			return phone;
		}
		public string GetAddress() {
			return address;
		}
		public string GetOrganization() {
			return organization;
		}
		public string GetNote() {
			return note;
		}

		public object Clone() {
			return MemberwiseClone();
		}
		/// <summary>
		/// Returns null for null, an empty record for any object that is not a ContactRecord, and
		/// otherwise a new record with all six fields copied.
		/// </summary>
		public static ContactRecord FromObject(object a) {
			if (a == null)
				return null;
			
			ContactRecord ob = new ContactRecord();
			
			if (a is ContactRecord) {
				ContactRecord b = (ContactRecord)a;
				ob.fullName = b.fullName;
				ob.email = b.email;
				ob.phone = b.phone;
				ob.address = b.address;
				ob.organization = b.organization;
				ob.note = b.note;
			}
			
			return ob;
		}
		/// <summary>
		/// Either argument may be null and then counts as an empty record, so AreEqual(null, new
		/// ContactRecord()) is true. A non-null argument of another type fails the cast with
		/// InvalidCastException. Comparison is case-sensitive and ordinal.
		/// </summary>
		public static bool AreEqual(object a, object b) {
			ContactRecord oba = a == null ? new ContactRecord() : (ContactRecord) a;
			ContactRecord obb = b == null ? new ContactRecord() : (ContactRecord) b;
			return oba.fullName.Equals(obb.fullName) && oba.email.Equals(obb.email) && oba.phone.Equals(obb.phone) && oba.address.Equals(obb.address) && oba.organization.Equals(obb.organization) && oba.note.Equals(obb.note);
		}
	}
}
