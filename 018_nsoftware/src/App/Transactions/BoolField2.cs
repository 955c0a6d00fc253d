/*
 * Keeps a plain boolean plus a changed marker, so callers can tell whether anything has assigned
 * the field. Text input accepts exact spellings of true or false, or 1 or 0, and the value is
 * written out as "1" or "0".
 */
using System;

namespace App.Transactions {
    internal sealed class BoolField2 : QbField {
		private bool flag;
		private bool defaultFlag;
		private bool changed;

		internal BoolField2(Object owner, bool initial, String name, String tagName, int requirement, int returnMode, int includeMode) : base(owner, name, tagName, requirement, returnMode, includeMode) {
			this.flag = initial;
			this.defaultFlag = initial;
		}

		internal void SetFlag(bool newFlag) {
			this.flag = newFlag;
			this.changed = true;
		}

		internal void IncludeAndSet(bool newFlag) {
			SetIncluded(true);
			SetFlag(newFlag);
		}

		/// <summary>
		/// An empty string leaves both the flag and the changed marker untouched. Matching is
		/// exact, so "TRUE" or " true" raises status 107.
		/// </summary>
		internal override void SetValue(String newValue) {
			if (newValue.Equals("")) {
				return;
			}
			if (newValue.Equals("true")) {
				this.flag = true;
			} else if (newValue.Equals("True")) {
				this.flag = true;
			} else if (newValue.Equals("false")) {
				this.flag = false;
			} else if (newValue.Equals("False")) {
				this.flag = false;
			} else if (newValue.Equals("1")) {
				this.flag = true;
			} else if (newValue.Equals("0")) {
				this.flag = false;
			} else {
				throw new QbStatus(107, "Failure to parse " + newValue + " as boolean (must be 'true' or 'false')");
			}
			this.changed = true;
		}

		internal override String GetFormattedValue() {
			if (this.flag) {
				return "1";
			} else {
				return "0";
			}
		}

		internal bool GetFlag() {
			return this.flag;
		}

		/// <summary>
		/// Reports the changed marker, not the flag, so a field set to false still counts as
		/// holding a value.
		/// </summary>
		internal override bool IsEmpty() {
			return this.changed;
		}

		internal override String BuildXml() {
			return "<" + GetTagName() + ">" + GetFormattedValue() + "</" + GetTagName() + ">";
		}

		/// <summary>
		/// After this, IsEmpty returns false until the next SetFlag or successful SetValue.
		/// </summary>
		internal void ResetChanged() {
			this.changed = false;
		}
    }
}
