/*
 * Forwards Kerberos reports to an HttpClient2 with a "[Kerberos]" prefix, dropping them silently
 * once Detach clears the client.
 */
namespace CertificateTools
{
	internal class KerberosLogger : ErrorNames
	{
		private HttpClient2 client;

		public KerberosLogger(object owner, object context, HttpClient2 client) : base (owner, context)
		{
			this.client = client;
		}

		/// <summary>
		/// The source argument is ignored, and "Kerberos" is logged instead.
		/// </summary>
		public override void Report(int level, string message, string source)
		{
			if (client != null)
			{
				client.Log(level, "[Kerberos] " + message, "Kerberos");
			}
		}

		public override void ReportDirection(int direction, string description)
		{
			if (client != null)
			{
				// Direction reports always log at level 3.
				client.Log(3, "[Kerberos] Direction: " + direction.ToString() + ", Description: " + description, "Kerberos");
			}
		}

		public void Detach()
		{
			client = null;
		}
	}
}
