using System;
using Records;

namespace Records
{
	/// <summary>
	/// The DTLS Connection class, contains all the client connection information and provides callbacks to the client.
	/// </summary>
	internal sealed class DtlsConnection3 : System.ICloneable, IAsyncNotifier
	{

		/// <summary>
		/// DTLSConnection constructor
		/// </summary>
		public DtlsConnection3(IAgentNotifier notifier, object context)
		{
			// The fields are assigned before the record layer is built, because it receives this
			// connection and the same context.
			this.notifier = notifier;
			this.context = context;
			this.recordLayer = new RecordLayer(this, context);
		}
		////////////////////////////////
		// PRIVATE methods and fields //
		////////////////////////////////
		private string hostName = "";
		private string remoteAddress = "";
		private int timeout = 0;
		private string serverName = "";
		private int retries = 0;
		/// <summary>
		/// Starts as connected, so data is queued only after SetConnectedAsync(false) succeeds.
		/// </summary>
		private bool connected = true;
		private System.Collections.Generic.List<byte[]> pendingPackets = new System.Collections.Generic.List<byte[]>();
		private object context = null;
		private RecordLayer recordLayer = null;
		private IAgentNotifier notifier = null;
		/// <summary>
		/// Set HostName
		/// </summary>
		/// <param name="v">Value</param>
		public void SetHostName(string v)
		{
			hostName = v;
		}

		/// <summary>
		/// Set ServerName
		/// </summary>
		/// <param name="v">Value</param>
		public void SetServerName(string v)
		{
			serverName = v;
		}

		/// <summary>
		/// Set Retries
		/// </summary>
		/// <param name="v">Value</param>
		public void SetRetries(int v)
		{
			retries = v;
		}

		/// <summary>
		/// Set RemoteAddress
		/// </summary>
		/// <param name="v">Value</param>
		public void SetRemoteAddress(string v)
		{
			remoteAddress = v;
		}

		/// <summary>
		/// Set Timeout
		/// </summary>
		/// <param name="v">Value</param>
		public void SetTimeout(int v)
		{
			timeout = v;
		}

		/// <summary>
		/// Get RecordLayer
		/// </summary>
		/// <returns>The value</returns>
		public RecordLayer GetRecordLayer()
		{
			return recordLayer;
		}

		/// <summary>
		/// Get HostName
		/// </summary>
		/// <returns>The value</returns>
		public string GetHostName()
		{
			return hostName;
		}

		/// <summary>
		/// Get RemoteAddress
		/// </summary>
		/// <returns>The value</returns>
		public string GetRemoteAddress()
		{
			return remoteAddress;
		}

		/// <summary>
		/// Get Timeout
		/// </summary>
		/// <returns>The value</returns>
		public int GetTimeout()
		{
			return timeout;
		}

		public void NotifyError(int statusCode, string description)
		{
			notifier.NotifyError(this, statusCode, description);
		}

		public async System.Threading.Tasks.Task NotifyErrorAsync(int statusCode, string description)
		{
			await notifier.NotifyErrorAsync(this, statusCode, description);
		}

		public async System.Threading.Tasks.Task SendBytesAsync(byte[] dataB)
		{
			await notifier.SendPacketAsync(this, dataB);
		}

		public async System.Threading.Tasks.Task ReceiveBytesAsync(byte[] boundData)
		{
			await notifier.ReceivePacketAsync(this, boundData);
		}

		public async System.Threading.Tasks.Task FlushAsync()
		{
			// Flushing closes the notifier rather than sending anything still queued.
			await notifier.CloseAsync();
		}

		public void NotifyMessage(int errorCode, string description, string detail)
		{
			notifier.NotifyMessage(this, errorCode, description, detail);
		}

		public void NotifyText(string dataB)
		{
			notifier.NotifyText(this, dataB);
		}

		public void NotifyPacket(byte[] text, string message, string logType, string logLevel, bool[] cancel)
		{
			notifier.NotifyPacket(this, text, message, logType, logLevel, cancel);
		}

		public async System.Threading.Tasks.Task SendOrQueueAsync(byte[] dataB)
		{
			// While disconnected, data is kept in arrival order and sent on reconnect.
			if (connected)
			{
				await recordLayer.nu(dataB);
			}
			else
			{
				pendingPackets.Add(dataB);
			}
		}

		public async System.Threading.Tasks.Task SetConnectedAsync(bool value)
		{
			// Setting the current state again does nothing, so the queue is neither drained nor
			// re-checked.
			if (value == connected)
			{
				return;
			}
			if (value)
			{
				// Connected is set before the queue is drained, so sends arriving during the
				// awaits below go straight to the record layer instead of being added to the list
				// being read.
				connected = true;
				// Feed the queued data.
				int i = 0;
				for (; i < pendingPackets.Count && recordLayer.Lq(); i++)
				{
					await recordLayer.nu(pendingPackets[i]);
				}
				// Only the items already sent are removed; items skipped because Lq() turned
				// false and ended the loop early stay queued.
				pendingPackets.RemoveRange(0, i);
			}
			else
			{
				// Going offline is refused while Lq() is false: a 402 message is sent and the
				// connection stays connected.
				if (!recordLayer.Lq())
				{
					notifier.NotifyMessage(this, 402, "Not connect");
					return;
				}
				connected = false;
			}
		}

		/// <summary>
		/// Not supported in this class.
		/// </summary>
		public object Clone()
		{
			// Cloning always throws with code 702.
			throw new TlsException(702, "Clone is not supported by DTLSConnection.");
		}

	}

}
