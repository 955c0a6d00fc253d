/*
 * Sends each outgoing packet over TCP with a 4-byte length prefix and rebuilds incoming
 * length-prefixed packets in a separate buffer per remote host and port, passing each complete one
 * to the owner. ProcessPacket takes the target endpoint from the owner and reconnects when it
 * changes. Bytes that cannot be sent yet wait in _pending until FireReadyToSend flushes them.
 * Error events go to the status sink when one was supplied.
 */
using System;

namespace CertificateTools
{
	internal class PacketReceiver : TcpClientControl
	{
		private ErrorNames _owner;
		private IStatusSink _statusSink;
		private bool _active;
		private bool _deferred;
		private System.Collections.Hashtable _buffers = new System.Collections.Hashtable();
		private ByteBuffer2 _pending = new ByteBuffer2();

		public PacketReceiver(Object statusSink, Object host, ErrorNames owner) : base(null, host)
		{
			_owner = owner;
			if (statusSink is IStatusSink)
			{
				_statusSink = (IStatusSink)statusSink;
			}
		}

		public void SetDeferred(bool deferred)
		{
			_deferred = deferred;
		}

		public bool IsActive()
		{
			return _active;
		}

		public void SetActive(bool active)
		{
			// Throws only when asked to activate while already active, and every call drops partly
			// rebuilt incoming packets.
			if (IsActive() & active)
			{
				throw new NativeException(104, "Control is already Active.");
			}
			_active = active;
			_buffers = new System.Collections.Hashtable();
			
if (!active)
    SetConnection(false);
		}

		public void ProcessPacket(byte[] data, int length)
		{
			if (data == null || length == 0) return;
			// A 10-byte packet becomes 14 bytes with its length in front, the framing that
			// ReceiveData parses.
			data = StringUtil.Concat(StringUtil.IntToBytes(length), data);
			length += 4;

			string remoteHost =_owner.GetRemoteHost();
			int remotePort = _owner.GetRemotePort();

			WaitFor(0);

			if (IsConnected()) {
				// A changed endpoint closes the current connection before reconnecting to the new
				// host and port.
				if ((GetRemoteHost() != remoteHost) || (GetRemotePort() != remotePort))
				{
					SetConnection(false);
					SetRemoteHost(remoteHost);
					SetRemotePort(remotePort);
					
					if (_deferred)
						ConnectDeferred();
					else
						SetConnection(true);
				}
			} 
			else {
				SetLocalHost(_owner.GetLocalHost());
				SetLocalPort(_owner.GetLocalPort());
				SetRemoteHost(remoteHost);
				SetRemotePort(remotePort);

				if (_deferred)
					ConnectDeferred();
				else
					SetConnection(true);
			}

			if (IsConnected())
                SendData(data, 0, length);
            else
			    _pending.AppendRange(data, 0, length);
		}

		private void SetConnection(bool connected)
		{
			SetRetryCount(_owner.GetRetryCount());
			SetConnected(connected);
		}

		private void ConnectDeferred()
		{
			SetLocalBinding(0);
			SetRetryCount(0);
			SetConnected(true);
		}

		private void ReceiveData(byte[] data, string host, int port)
		{
			string key = host + ":" + port.ToString();
			ByteBuffer2 buffer = null;
			if (!_buffers.ContainsKey(key))
			{
				buffer = new ByteBuffer2();
				ThreadWaiter.Put(_buffers, key, buffer);
			} 
			else
			{
				buffer = (ByteBuffer2)ThreadWaiter.Get(_buffers, key);
			}
			buffer.Append(data);

			byte[] bytes = buffer.ToArray();
			// With 4+10+3 bytes buffered and a prefix of 10, one packet is delivered and 3 bytes
			// stay for later data.
			while (bytes.Length >= 4)
			{
				Int32 packetLength = StringUtil.BytesToInt(bytes,0,4);
				// A negative length discards everything buffered for this endpoint.
				if (packetLength < 0)
				{
					buffer.Clear();
					return;
				}
				if ((long)bytes.Length - 4 < packetLength)
				{
					break;
				}
				byte[] packet = new byte[packetLength];
				Array.Copy(bytes, 4, packet, 0, packetLength);
				_owner.OnPacketReceived(packet, host, port);
				buffer.Remove(0, packetLength + 4);
				bytes = buffer.ToArray();
			}
		}

		public override void FireConnected(int code, string description)
		{
			// A successful connection restores the owner's retry count, which ConnectDeferred set
			// to zero.
			if (code == 0)
				SetRetryCount(_owner.GetRetryCount());
		}

		public override void FireDataIn(byte[] data, bool endOfLine)
		{
			ReceiveData(data, GetRemoteHost(), GetRemotePort());
		}

		public override void FireError(int code, string description)
		{
			if (_statusSink != null)
				_statusSink.ReportStatus(code, description);
		}

		public override void FireReadyToSend()
		{
			if(_pending!=null && _pending.Length()>0)
			{
				SendBytesInternal(_pending.ToArray());
				_pending.Clear();
			}
		}
	}
}
