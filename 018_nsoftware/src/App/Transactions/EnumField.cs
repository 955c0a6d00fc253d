/*
 * Integer field whose value is an index into a table of names, with index 0 reserved for the empty
 * name. Text is matched against the names first and then read as a number, and output writes the
 * name for the current index.
 */
using System;

namespace App.Transactions {
	internal sealed class EnumField : IntField {
		internal String[] valueNames;
		internal int maxValue;
		internal bool emitEmpty;

		internal EnumField(Object owner, int initial, String name, String tagName, int requirement, int returnMode, int includeMode, int highestValue) : base(owner, initial, name, tagName, requirement, returnMode, includeMode) {
			// Slots 1 to highestValue stay null until SetValueName fills them. SetValue and
			// GetFormattedValue read these slots, so each one must be named first.
			this.valueNames = new String[highestValue + 1];
			this.valueNames[0] = "";
			this.maxValue = highestValue;
			this.emitEmpty = true;
		}

		internal void SetValueName(String valueName, int index) {
			this.valueNames[index] = valueName;
		}

		internal override String GetFormattedValue() {
			if (this.number < 0 || this.number > this.maxValue) {
				return "Internal error! Malformed enumerated field!";
			} else {
				return this.valueNames[this.number];
			}
		}

		/// <summary>
		/// Checks the range before marking the field included, so a bad number leaves both
		/// inclusion and value untouched.
		/// </summary>
		internal override void IncludeAndSet(int newNumber) {
			if (newNumber < 0 || newNumber > this.maxValue) {
				throw new QbStatus(104, "Illegal value " + newNumber + " for enumerated field " + GetTagName());
			}
			base.SetIncluded(true);
			this.SetNumber(newNumber);
		}

		internal override void SetValue(String newValue) {
			bool found;
			int index;
			if (newValue.Equals("")) {
				return;
			}
			found = false;
			// A name match wins over a numeric reading, so "2" is taken as a name first if some
			// slot is named "2".
			for (index = 0; index < this.maxValue + 1; index++) {
				if (this.valueNames[index].Equals(newValue)) {
					found = true;
					this.number = index;
					break;
				}
			}
			if (!found) {
				try {
					this.number = int.Parse(newValue.Trim());
				} catch (FormatException) {
					this.number = 0;
					throw new QbStatus(104, "Unrecognized value " + newValue + " in enumerated field " + GetTagName());
				}
			}
			// Example with maxValue 3: "2" is accepted, while "5" parses but raises status 104.
			if (this.number < 0 || this.number > this.maxValue) {
				throw new QbStatus(104, "Illegal value " + newValue + " for enumerated field " + GetTagName());
			}
		}

		internal override String BuildXml() {
			if (!EmitsEmpty() && GetFormattedValue().Length == 0) {
				return "";
			} else {
				return "<" + GetTagName() + ">" + GetFormattedValue() + "</" + GetTagName() + ">";
			}
		}

		public bool EmitsEmpty() {
			return this.emitEmpty;
		}

		/// <summary>
		/// Despite its name, this only sets emitEmpty, which decides whether BuildXml writes an
		/// element for index 0. IncludeAndSet calls base.SetIncluded to reach the inherited
		/// inclusion flag instead.
		/// </summary>
		public new void SetIncluded(bool emit) {
			this.emitEmpty = emit;
		}

	}
}
