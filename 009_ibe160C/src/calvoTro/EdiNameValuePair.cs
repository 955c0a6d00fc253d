/*
 * Holds a name and a value, both starting as empty strings, read and replaced through plain
 * getters and setters.
 */
namespace calvoTro
{
	internal sealed class EdiNameValuePair: fC
	{
		private string name = "";

		private string value = "";

		public EdiNameValuePair()
		{
		}

		public EdiNameValuePair(string name, string value)
		{
			this.name = name;
			this.value = value;
		}

		public string GetName()
		{
			return( name);
		}

		public string GetValue()
		{
			return( value);
		}

		public void SetName(string newName)
		{
			name = newName;
		}

		public void SetValue(string newValue)
		{
			value = newValue;
		}
	}
}
