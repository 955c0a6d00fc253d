using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.IO.Compression;
using System.Windows.Forms;
using System.Security.Cryptography.X509Certificates;

namespace XmlEncryption
{
	/// <summary>
	///   Forwards Kerberos log output to the owning component.
	/// </summary>
	internal sealed class KerberosLogger : IMailSession
	{
		private HttpTransportBase owner = null;

		/// <summary>
		/// Creates an instance of KerberosLogger with the given parameters.
		/// </summary>
		public KerberosLogger(Object first, Object second, HttpTransportBase n) : base(first, second)
		{
			owner = n;
		}

		/// <summary>
		/// Fires the Log event.
		/// </summary>
		public override void LogMessage(int logLevel, String logMessage, String logType)
		{
			if (owner != null) {
				owner.b(logLevel, "[Kerberos] " + logMessage, "Kerberos");
			}
		}

		/// <summary>
		/// Fires the Log event.
		/// </summary>
		public override void LogDirection(int direction, String description)
		{
			if (owner != null) {
				owner.b((int) 3, "[Kerberos] Direction: " + direction + ", Description: " + description, "Kerberos");
			}
		}

		public void Detach()
		{
			owner = null;
		}
	}
}
