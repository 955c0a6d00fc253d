/*
 * Holds a name, host and domain string, with a getter and setter for each, and copies itself field
 * by field through Clone.
 */
namespace CertificateTools
{
	internal class Credentials : CloneableBase
	{
		protected internal string Name;
		protected internal string Host;
		protected internal string Domain;

		/// <summary>
		/// All three fields start as empty strings rather than null.
		/// </summary>
		public Credentials() : this("","","")
		{
		}

		public Credentials(string name, string host, string domain)
		{
			Name = name;
			Host = host;
			Domain = domain;
		}

		public string GetName()
		{
			return Name;
		}

		public string GetHost()
		{
			return Host;
		}

		public string GetDomain()
		{
			return Domain;
		}

		public void SetName(string name)
		{
			Name = name;
		}

		public void SetHost(string host)
		{
			Host = host;
		}

		public void SetDomain(string domain)
		{
			Domain = domain;
		}

		/// <summary>
		/// Setting a field on the copy leaves the original unchanged.
		/// </summary>
		public override object Clone()
		{
			return base.MemberwiseClone();
		}
	}
}
