using System.Security;

namespace KerberosClient {
	using IPWorks.KeyChecks;
internal class TextParameter : MailEntity {
		public TextParameter() : this("", "") { }

		public TextParameter(string name, string value) {
			this.name = name;
			this.value = value;
		}

		private string name = "";
		public void SetName(string value) {
			name = value;
		}
		public string GetName() { return name; }

		private string value = "";
		/// <summary>A space-separated list of terms.</summary>
		public void SetValue(string value) {
			this.value = value;
		}
		public string GetValue() { return value; }

		/// <summary>Appends a term, separated from the previous ones by a space.</summary>
		public void AppendValue(string attribute) 
		{
			// A separating space is added only when something is already present, so the first
			// term never gets a leading space. For example, "a" then "b" gives "a b".
			if (value.Length > 0)
				value += " ";
			
			value += attribute;
		}

		/// <summary>Appends a term, separated from the previous ones by a space only if <c>space</c> is true.</summary>
		public void AppendValueSpaced(string attribute, bool space) 
		{
			// When space is false, the term is glued directly onto the previous text. For example,
			// "a" then "b" gives "ab".
			if ((value.Length > 0) && space)
				value += " ";
			
			value += attribute;
		}

		/// <summary>Returns true if this parameter's name matches the given one.</summary>
		public bool Matches(string type) 
		{
			// The given name is compared against the stored name through the shared text
			// comparison, not by ordinal equality.
			return TextUtil.TextEquals(type, name);
		}
			}
}
