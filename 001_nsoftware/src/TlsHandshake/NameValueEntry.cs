/*
 * Keeps a name and a value in TextBuffer fields, with setters that forward to TextBuffer members.
 * CompareWith hands the text of both entries to CompareEntries, which orders them by name and then
 * by value.
 */
using System;

namespace TlsHandshake
{
	internal class NameValueEntry
		: ICloneable
	{
		private TextBuffer _name = new TextBuffer();
		private TextBuffer _value = new TextBuffer();

		//*
		//* Default constructor for the Object object
		//*
		public NameValueEntry()
		{
		}

		public NameValueEntry(String sName, String sValue)
		{
			// Writes the fields directly, so unlike MetadataHeader no prefix check runs on sName.
			this._name._kFd(sName);
			this._value._kFd(sValue);
		}

		public String GetName()
		{
			return _name._3aF();
		}
		public void SetName(String value)
		{
			_name._kFd(value);
		}
		public void SetNameSegment(String value, int index)
		{
			_name._4wG(value, index);
		}
		public void ReplaceName(String valueT, String valueL)
		{
			_name._6ue(valueT, valueL);
		}

		public String GetValue()
		{
			return _value._3aF();
		}
		public void SetValue(String value)
		{
			_value._kFd(value);
		}
		public void SetValueInt(int value)
		{
			_value._KXf();
			_value._sOh(value);
		}
		public void SetValueLong(long value)
		{
			_value._OSd(value);
		}

		public virtual Object Clone()
		{
			// MemberwiseClone alone leaves the copy and the original pointing at the same two
			// TextBuffer objects, unlike the Clone methods of the other classes here.
			return this.MemberwiseClone();
		}
		internal void AppendToValue(String value)
		{
			_value._YzG(value);
		}
		internal int CompareWith(NameValueEntry t, bool bCaseSensitive)
		{
			return CompareEntries(_name._3aF(), _value._3aF(), t._name._3aF(), t._value._3aF(), bCaseSensitive);
		}
		internal static int CompareEntries(String sMyName, String sMyValue, String sTheirName, String sTheirValue, bool bCaseSensitive)
		{
			// The one bCaseSensitive flag picks the comparer for both name and value, so the two
			// never mix modes; the value is compared only when the names give 0.
			int iRetCode = bCaseSensitive ? TextBuffer._ysB(sMyName, sTheirName) : TextBuffer._4X(sMyName, sTheirName);
			//* if the names are equal, compare the values
			if (iRetCode == 0)
			{
				return (bCaseSensitive) ? TextBuffer._ysB(sMyValue, sTheirValue) : TextBuffer._4X(sMyValue, sTheirValue);
			}
			//* names differ; return their comparison code
			return iRetCode;
		}
	}
}
