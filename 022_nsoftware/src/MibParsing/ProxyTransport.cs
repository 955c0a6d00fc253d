/*
 * Adapts a UdpChannel so its events go to an ILogSink, but only when the listener given is one;
 * otherwise they are dropped. Whenever TrafficType or OptionValue is non-zero, QoS settings are
 * applied when the socket opens and again just before it closes.
 */
using System;

namespace MibParsing
{
	internal class ProxyTransport:UdpChannel
	{
		private ILogSink sink;
		
		internal ProxyTransport(Object listener, Object owner):base(owner)
		{
			if (listener is ILogSink)
			{
				sink = (ILogSink) listener;
			}
		}
		
		protected override String GetLocalHostName()
		{
			return "";
		}
		
		protected override void Open()
		{
			base.Open();
			if (!(TrafficType == 0 && OptionValue == 0))
				QosHelper.ApplyQosSettings(null, ActiveSocket, ref this.NativeHandle, TrafficType, ref PendingCount, OptionValue);
		}
		
		protected override void CloseSocket()
		{
			// Runs before base.CloseSocket so ActiveSocket is still passed in, here as the first
			// socket rather than the second.
			if (!(TrafficType == 0 && OptionValue == 0))
				QosHelper.ApplyQosSettings(ActiveSocket, null, ref this.NativeHandle, TrafficType, ref PendingCount, OptionValue);
			base.CloseSocket();
		}
		
		protected internal override String GetOption(ISettings settings)
		{
			bool self;
			
			// UseConnection is handled here; any other option goes to the base class.
			self = !settings.E("UseConnection");
			if (!self)
			{
				self = settings.g();
				if (!self)
				{
					SetConnectToRemote(settings.T());
					return "";
				}
				else
				{
					return "" + GetConnectToRemote();
				}
			}
			else
			{
				return base.GetOption(settings);
			}
		}
		
		public override void OnDataReceived(byte[] data, String host, int port)
		{
			if (sink != null && ((FipsSettings)this).H == null)
			{
				sink.ReportErrorDetail(data, host, port);
			}
		}
		
		public override void NotifyError(int code, String description)
		{
			if (sink != null)
			{
				sink.ReportInfo(code, description);
			}
		}
		
		public override void OnWritable()
		{
			if (sink != null && ((FipsSettings)this).H == null)
			{
				sink.ReportError();
			}
		}
	}
}
