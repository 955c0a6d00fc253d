/*
 * Refers to a list entry either by ListID or by FullName, and the two setters keep these mutually
 * exclusive. Parsing reads both parts from response text. Output writes one of them inside the
 * field's tag, choosing which by whether the owner allows writing.
 */
using System;

namespace App.Transactions {
    internal sealed class ReferenceField : QbField {
		private String listId, fullName, emptyValue;

		internal ReferenceField(Object owner, String initial, String name, String tagName, int requirement, int returnMode, int includeMode) : base(owner, name, tagName, requirement, returnMode, includeMode) {
			this.listId = initial;
			this.fullName = initial;
			// The initial value also serves as the "not set" marker for both parts.
			this.emptyValue = initial;
		}

		internal void SetListId(String id) {
			if (id == null) id = "";
			this.listId = id;
			this.fullName = this.emptyValue;
			SetIncluded(true);
		}

		internal void SetFullName(String name) {
			if (name == null) name = "";
			this.listId = this.emptyValue;
			this.fullName = name;
			SetIncluded(true);
		}

		internal String GetListId() {
			return this.listId;
		}

		internal String GetFullName() {
			return this.fullName;
		}

		/// <summary>
		/// Example "&lt;ListID&gt;80&lt;/ListID&gt;&lt;FullName&gt;A &amp;amp; B&lt;/FullName&gt;"
		/// sets both parts. The offsets 8 and 10 are the lengths of the opening tags, and only the
		/// full name is passed through UnescapeXml.
		/// </summary>
		internal override void SetValue(String newValue) {
			this.listId = this.emptyValue;
			this.fullName = this.emptyValue;
			int start, end;
			if (!newValue.Equals("")) {
				newValue = newValue.Trim();
				start = newValue.IndexOf("<ListID>");
				if (start != -1) {
					end = newValue.IndexOf("</ListID>");
					if (end != -1) {
						this.listId = TextUtility.Substring(newValue, start + 8, end);
					}
				}
				start = newValue.IndexOf("<FullName>");
				if (start != -1) {
					end = newValue.IndexOf("</FullName>");
					if (end != -1) {
						this.fullName = QbXmlRequest.UnescapeXml(TextUtility.Substring(newValue, start + 10, end));
					}
				}
			}
		}

		internal override String GetFormattedValue() {
			try {
				return BuildXml();
			} catch (NativeException) {
				return "";
			}
		}

		/// <summary>
		/// True when either part differs from the initial value.
		/// </summary>
		internal override bool IsEmpty() {
			return !this.listId.Equals(this.emptyValue) || !this.fullName.Equals(this.emptyValue);
		}

		internal override String BuildXml() {
			String xml = "<" + GetTagName() + ">";
			// When the owner allows writing, a set FullName is preferred; otherwise a set ListID
			// is. When neither is set, one element is still written holding the initial value.
			if (OwnerAllowsWrite()) {
				if (!this.fullName.Equals(this.emptyValue)) {
					xml = xml + "<FullName>" + QbXmlRequest.EscapeXml(this.fullName) + "</FullName>";
				} else {
					xml = xml + "<ListID>" + this.listId + "</ListID>";
				}
			} else {
				if (!this.listId.Equals(this.emptyValue)) {
					xml = xml + "<ListID>" + this.listId + "</ListID>";
				} else {
					xml = xml + "<FullName>" + QbXmlRequest.EscapeXml(this.fullName) + "</FullName>";
				}
			}
			xml = xml + "</" + GetTagName() + ">";
			return xml;
		}
    }
}
