/*
 * Holds three string values with getters, setters and a shallow copy, and forwards Kerberos log
 * output to a connection's _GJg call with a "[Kerberos]" prefix. The sink logs only while it holds
 * a connection, and Detach ends that.
 */
using System;
using System.ComponentModel;
using System.Net.Sockets;

namespace FtpClient
{
	internal class CredentialInfo : AddressBase
	{
		protected internal String FirstValue;
		protected internal String SecondValue;
		protected internal String ThirdValue;

		/// <summary>
		/// The parameterless constructor sets all three values to empty strings, not null.
		/// </summary>
		public CredentialInfo() : this("", "", "") { }

		public CredentialInfo(String first, String second, String third)
		{
			this.FirstValue = first;
			this.SecondValue = second;
			this.ThirdValue = third;
		}

		public String GetFirstValue()
		{
			return FirstValue;
		}

		public String GetSecondValue()
		{
			return SecondValue;
		}

		public String GetThirdValue()
		{
			return ThirdValue;
		}

		public void SetFirstValue(String value)
		{
			FirstValue = value;
		}

		public void SetSecondValue(String value)
		{
			SecondValue = value;
		}

		public void SetThirdValue(String value)
		{
			ThirdValue = value;
		}

		/// <summary>
		/// MemberwiseClone makes a shallow copy. Both objects share the string references, but a
		/// Set call on either one replaces only its own field.
		/// </summary>
		override public Object Clone() 
		{
			return base.MemberwiseClone();
		}
	}

	internal class KerberosLogSink : KerberosClient2
	{
		private HttpConnection connection;

		public KerberosLogSink(Object receiver, Object obj, HttpConnection connection)
			: base(receiver, obj)
		{
			this.connection = connection;
		}

		public override void LogMessage(int messageLevel, String message, String logType)
		{
			// The logType argument is ignored, and every message is tagged "Kerberos". After
			// Detach, messages are silently dropped.
			if (connection != null)
				connection._GJg(messageLevel, "[Kerberos] " + message, "Kerberos");
		}
		public override void LogDirection(int direction, String text)
		{
			// Direction messages always go out at level 3, whatever their direction value.
			if (connection != null)
				connection._GJg(3, "[Kerberos] Direction: " + direction + ", Description: " + text, "Kerberos");
		}
		public void Detach()
		{
			// Once the reference is cleared, both logging overrides become no-ops.
			connection = null;
		}
	}
}
