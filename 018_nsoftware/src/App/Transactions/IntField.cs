/*
 * Base for numeric fields: holds an int and its initial value, parses trimmed decimal text and
 * writes the number inside the field's tag. The field counts as holding a value whenever the
 * number differs from its initial value.
 */
using System;

namespace App.Transactions {
	internal class IntField : QbField {
		protected internal int number, defaultNumber;

		internal static int[] codes;

		internal IntField() {
		}

		internal IntField(Object owner, int initial, String name, String tagName, int requirement, int returnMode, int includeMode) : base(owner, name, tagName, requirement, returnMode, includeMode) {
			this.number = initial;
			this.defaultNumber = initial;
		}

		internal void SetNumber(int newNumber) {
			this.number = newNumber;
		}

		internal virtual void IncludeAndSet(int newNumber) {
			SetIncluded(true);
			this.SetNumber(newNumber);
		}

		/// <summary>
		/// Empty text leaves the number unchanged. Text that is not an integer raises status 105.
		/// </summary>
		internal override void SetValue(String newValue) {
			if (newValue.Equals("")) {
				return;
			} else {
				int parsed;
				try {
					parsed = int.Parse(newValue.Trim());
				} catch (FormatException) {
					throw new QbStatus(105, "Failure to parse integer " + newValue);
				}
				this.number = parsed;
			}
		}

		internal override String GetFormattedValue() {
			return "" + this.number;
		}

		/// <summary>
		/// Returns the stored number.
		/// </summary>
		internal int GetNumber() {
			return this.number;
		}

		/// <summary>
		/// True means set, so assigning the initial value back makes the field look unset.
		/// </summary>
		internal override bool IsEmpty() {
			return !(this.number == defaultNumber);
		}

		internal override String BuildXml() {
			return "<" + GetTagName() + ">" + this.number + "</" + GetTagName() + ">";
		}

	}
}
