/*
 * Holds a name, a value and a boolean flag set at construction; the shorter constructors default
 * the flag to true, and the parameterless one also uses empty strings. Name and value can be
 * replaced later, but the flag cannot.
 */
using nsoftware.IPWorks;
using System;
using StringBuilder = System.Text.StringBuilder;
using System.Text;

namespace zalveZo
{
	internal sealed class NameValueEntry : KKp
	{
		private string name;
		private string value;
		private bool flag;
		public NameValueEntry()
			: this("", "", true)
		{
		}
		public NameValueEntry(string name, string value)
			: this(name, value, true)
		{
		}
		public NameValueEntry(string name, string value, bool flag)
		{
			this.name = name;
			this.value = value;
			this.flag = flag;
		}
		public string GetName()
		{
			return name;
		}
		public string GetValue()
		{
			return value;
		}
		public bool GetFlag()
		{
			return this.flag;
		}
		public void SetName(string name)
		{
			this.name = name;
		}
		public void SetValue(string value)
		{
			this.value = value;
		}
		/// <summary>
		/// MemberwiseClone makes a shallow copy, so calling the setters on the clone leaves the
		/// original unchanged.
		/// </summary>
		public override System.Object Clone()
		{
			return this.MemberwiseClone();
		}
	}
}
