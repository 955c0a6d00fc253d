/*
 * Holds the result of one traceroute hop: its address, resolved name, round-trip time, status code
 * and message, plus the send time in StartTime. The trace loop creates one record per hop, reply
 * handling fills in the address and time, and the reverse lookup callback fills in the name.
 */
using System;
#pragma warning disable 1591

namespace FtpClient
{
	/**
	 * Record type for hop events.
	 */
	internal class HopRecord : ICloneable
	{
		/// <summary>
		/// GetHost and SetHost read and write this field, while GetAddress and SetAddress work on
		/// _hostName.
		/// </summary>
		private string _ipAddress;
		private string _hostName;
		private int _elapsed;
		internal long StartTime;
		private int _status;
		private string _message;

		/// <summary>
		/// Leaves _status at 0 and _message null, whereas the parameterless constructor sets both
		/// strings to empty.
		/// </summary>
		public HopRecord(string ipAddr, string hostname, int rtime)
		{
			_ipAddress = ipAddr;
			_hostName = hostname;
			_elapsed = rtime;
		}
		public HopRecord()
		{
			_ipAddress = "";
			_hostName = "";
			_elapsed = 0;
			_status = 0;
			_message = "";
		}

		
		public string GetHost()
		{
			return _ipAddress;
		}
	
		
		public string GetAddress()
		{
			return _hostName;
		}
	
		
		public int GetElapsed()
		{
			return _elapsed;
		}
	
		
		public int GetStatus()
		{
			return _status;
		}
	
		
		public string GetMessage()
		{
			return _message;
		}
	
		
		public void SetHost(string value)
		{
			_ipAddress = value;
		}
	
		
		public void SetAddress(string value)
		{
			_hostName = value;
		}
	
		
		public void SetElapsed(int value)
		{
			_elapsed = value;
		}
	
		
		public void SetStatus(int value)
		{
			_status = value;
		}
	
		
		public void SetMessage(string value)
		{
			_message = value;
		}
	
		/// <summary>
		/// MemberwiseClone makes a shallow copy, which is enough here because every field is a
		/// string or a number.
		/// </summary>
		public Object Clone()
		{
			return this.MemberwiseClone();
		}
	}
}
