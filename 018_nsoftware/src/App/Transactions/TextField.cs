/*
 * Base for string fields: keeps the text, its initial value, an optional length limit and whether
 * an empty value is still written. Subclasses such as DateField and TaxIdField change validation
 * by overriding AssignValue, which the base SetValue and IncludeAndSet both call.
 */
using System;

namespace App.Transactions {
	internal class TextField : QbField {
		protected internal String text, defaultText;
		protected internal int maxLength;

		internal bool emitEmpty;

		internal TextField() {
		}

		internal TextField(Object owner, String initial, String name, String tagName, int requirement, int returnMode, int includeMode) : base(owner, name, tagName, requirement, returnMode, includeMode) {
			this.text = initial;
			this.defaultText = initial;
			this.maxLength = 0;
			this.emitEmpty = true;
		}

		internal TextField(Object owner, String initial, String name, String tagName, int requirement, int returnMode, int includeMode, int maximumLength) : base(owner, name, tagName, requirement, returnMode, includeMode) {
			this.text = initial;
			this.defaultText = initial;
			this.maxLength = maximumLength;
			this.emitEmpty = true;
		}

		/// <summary>
		/// Null becomes "". The length limit applies only when the owner allows reading, and a
		/// limit of 0 means no limit.
		/// </summary>
		internal virtual void AssignValue(String newValue) {
			if (newValue == null) {
				this.text = "";
			} else {
				if (!OwnerAllowsRead()) {
					this.text = newValue;
				} else {
					// Too-long text is cut to maxLength before status 101 is raised, so with a
					// limit of 5, "abcdefg" leaves "abcde" stored.
					if (newValue.Length > this.maxLength && this.maxLength != 0) {
						this.text = TextUtility.Substring(newValue, 0, this.maxLength);
						throw new QbStatus(101, "String " + newValue + " too long. Maximum length: " + this.maxLength);
					} else {
						this.text = newValue;
					}
				}
			}
		}

		internal void IncludeAndSet(String newValue) {
			// The field is marked included before the value is checked, so it stays included if
			// AssignValue throws.
			SetIncluded(true);
			AssignValue(newValue);
		}

		internal override void SetValue(String newValue) {
			AssignValue(newValue);
		}

		internal String GetText() {
			return this.text;
		}

		internal override String GetFormattedValue() {
			return this.text;
		}

		internal String GetDefaultText() {
			return this.defaultText;
		}

		internal override bool IsEmpty() {
			return !this.text.Equals(this.defaultText);
		}

		internal override String BuildXml() {
			// Only an empty string is dropped, not text equal to the default. Any other text is
			// escaped inside the field's tag.
			if (!GetEmitEmpty() && this.text.Length == 0) {
				return "";
			} else {
				return "<" + GetTagName() + ">" + QbXmlRequest.EscapeXml(this.text) + "</" + GetTagName() + ">";
			}
		}

		public bool GetEmitEmpty() {
			return this.emitEmpty;
		}

		public void SetEmitEmpty(bool emit) {
			this.emitEmpty = emit;
		}

	}
}
