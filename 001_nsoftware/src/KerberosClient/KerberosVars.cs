/*
 * Stores a principal's realm, user name and service name as a copyable value. It also forwards
 * Kerberos log output to an HTTP/2 channel's log event, adding a "[Kerberos]" prefix to each
 * message, until the channel is detached.
 */
namespace KerberosClient
{
	internal class PrincipalInfo : MailEntity
	{
		protected internal string Realm;

		protected internal string UserName;
		
		protected internal string ServiceName;
		
		/// <summary>
		/// Sets every part to an empty string rather than null.
		/// </summary>
		public PrincipalInfo()
			: this("","","")
		{
		}
		
		public PrincipalInfo(string realm, string userName, string serviceName)
		{
			this.Realm = realm;
			this.UserName = userName;
			this.ServiceName = serviceName;
		}
		
		public string GetRealm()
		{
			return this.Realm;
		}
		
		public string GetUserName()
		{
			return this.UserName;
		}
		
		public string GetServiceName()
		{
			return this.ServiceName;
		}
		
		public void SetRealm(string realm)
		{
			this.Realm = realm;
		}
		
		public void SetUserName(string userName)
		{
			this.UserName = userName;
		}
		
		public void SetServiceName(string serviceName)
		{
			this.ServiceName = serviceName;
		}
		
		public override object Clone()
		{
			// The shallow copy shares its string references with the original.
			return base.MemberwiseClone();
		}
	}

	internal class KerberosLogger : CredentialCache3
	{
		private Http2ChannelBase _channel;
		
		public KerberosLogger(object owner, object context, Http2ChannelBase channel)
			: base(owner, context)
		{
			this._channel = channel;
		}
		
		public override void Log(int level, string message, string logType)
		{
			if (this._channel != null)
			{
				// The logType argument is ignored, and "Kerberos" is always reported as the type.
				_channel.FireLog(level, "[Kerberos] " + message, "Kerberos");
			}
		}
		
		public override void WriteLog(int direction, string description)
		{
			if (this._channel != null)
			{
				// Always logs at level 3. For example, direction 1 with "ticket" gives "[Kerberos]
				// Direction: 1, Description: ticket".
				_channel.FireLog(3, "[Kerberos] " + "Direction: " + direction.ToString() + ", " + "Description: " + description, "Kerberos");
			}
		}
		
		public void DetachLogWriter()
		{
			// After this call, Log and WriteLog silently drop their messages.
			this._channel = null;
		}
	}
}
