/*
 * Holds a three-state boolean for an XML field: 0 means unset, 1 true and 2 false. Text input is
 * read by its first character only, and the state is written out as an element holding "true",
 * "false" or nothing.
 */
using System;

namespace App.Transactions {
    internal sealed class BoolField : QbField {
		private int state = 0;
        private int defaultState = 0;

        internal BoolField() {
        }

		internal BoolField(Object owner, int initial, String name, String tagName, int requirement, int returnMode, int includeMode) : base(owner, name, tagName, requirement, returnMode, includeMode) {
			this.state = initial;
			this.defaultState = initial;
		}

		/// <summary>
		/// Accepts only 0, 1 or 2. Setting a state also marks the field included exactly when the
		/// state is 1 or 2.
		/// </summary>
		internal void SetState(int newState) {
			if (newState < 0 || newState >= 3) {
				throw new QbStatus(104, "Illegal value " + newState + " for enumerated field " + GetTagName());
			}
			this.state = newState;
			SetIncluded(IsEmpty());
		}

		internal override void SetValue(String newValue) {
			if (newValue == null || newValue.Length == 0) {
				this.state = 0;
			} else {
				// Only the first character decides, so "True", "t" and "1abc" all give state 1,
				// while "Yes" raises status 107.
				switch (newValue[0]) {
					case '1':
					case 'T':
					case 't':
						this.state = 1;
						return;
					case '0':
					case 'F':
					case 'f':
						this.state = 2;
						return;
					default:
						throw new QbStatus(107, "Failure to parse " + newValue + " as boolean (must be 'true' or 'false')");
				}
			}
		}

		internal override String GetFormattedValue() {
			switch (this.state) {
				case 0:
					return "";
				case 1:
					return "true";
				case 2:
					return "false";
				default:
					return "";
			}
		}

		internal int GetState() {
			return this.state;
		}

		/// <summary>
		/// Returns true when a value is set (state 1 or 2), not when the field is blank.
		/// </summary>
		internal override bool IsEmpty() {
			return this.state > 0;
		}

		internal override String BuildXml() {
			return "<" + GetTagName() + ">" + GetFormattedValue() + "</" + GetTagName() + ">";
		}

    }
}
