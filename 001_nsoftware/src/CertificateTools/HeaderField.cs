/*
 * A mutable name and value pair used as one table entry; the constructor overwrites the
 * empty-string defaults, and the setters replace either part.
 */
using Asn1Support;

namespace CertificateTools
{
    internal class HeaderField
	{
		private string		name = "";	// name of the header
		private string		value = "";	// value of the header

		public HeaderField( string e, string o)
		{
			name = e;
			value = o;
		}

		public string GetName()
		{
			return name;
		}

		public void SetName( string e)
		{
			name = e;
			return;
		}

        public string GetValue()
        {
			return value;
        }

        public void SetValue( string e)
        {
			value = e;
			return;
        }
    }
}
