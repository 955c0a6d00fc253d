/*
 * Stores a name and a value string, an integer kind and a long Tag, all starting empty or zero,
 * and can copy itself field by field.
 */
using System;

namespace nsoftware.core
{
	internal class ValueEntry : System.ICloneable
	{
		private string name;
		private string value;
		private int kind;
		internal long Tag=0;

		public ValueEntry()
		{
			name = "";
			value = "";
			kind = 0;
		}

	public string GetName()
	{
		return name;
	}

	public string GetValue()
	{
		return value;
	}

	public int  GetKind()
	{
		return kind;
	}

	public void SetName(string newName)
	{
		name = newName;
	}

	public void SetValue(string newValue)
	{
		value = newValue;
	}

	public void SetKind(int newKind)
	{
		kind = newKind;
	}

	/// <summary>
	/// The setters replace fields instead of changing the strings, so a clone and its source can be
	/// edited independently.
	/// </summary>
	public System.Object Clone()
	{
		return MemberwiseClone();
	}
}
}
