/*
 * Sends DNS queries over HTTP for a DnsQueryClient, using the inherited HTTP connection, and
 * forwards error and TLS notifications to the event sink. SetReady must be called before use,
 * since it applies the query client's timeout and clears the per-endpoint buffers. WriteAsync
 * builds the request from the query client's DoH method, server URL and query fields.
 * SendBufferedAsync then appends the request body to a buffer for the remote endpoint, hands that
 * buffer to the query client's datagram handler, reads the HTTP response and clears the buffer.
 */
using System;
using System.Collections;
using System.Net.NetworkInformation;
using System.Security.Authentication;
using System.Threading.Tasks;
using Common;
using TlsHandshake;

namespace TlsHandshake
{
	internal class DohClient : HttpConnection, IAsyncChannel
	{

		private DnsQueryClient queryClient;
		private IDnsResponseEvents events;
		private bool ready = false;
		/// <summary>
		/// Maps "host:port" strings to ByteBuffer instances and is replaced with an empty table on
		/// every SetReady call.
		/// </summary>
		private Hashtable buffers = new Hashtable();
	
		#region Public Interface
	
		/// <summary>
		/// The base connection gets a null sink, so events reach the sink only through the events
		/// field set here, and are dropped when the sink does not implement IDnsResponseEvents.
		/// </summary>
		public DohClient(Object eventSink, Object settings, DnsQueryClient client) : base(null, settings)
		{
			SetInternal(true);
			queryClient = client;
			if (eventSink is IDnsResponseEvents)
			    events = (IDnsResponseEvents)eventSink;
		}

	
		public bool IsReady()
		{
			return ready;
		}
	
		public void SetReady(bool value)
		{
			// Activating an already active client throws error 104, while deactivating is always
			// allowed.
			if (IsReady() && value)
				throw (new MailException(104, "Control is already Active."));
			SetTimeout8(queryClient.GetTimeout());
			ready = value;
			buffers = new Hashtable();
		}
		public async Task WriteAsync(byte[] data)
		{
			// Null or empty data sends nothing. A method value other than 0, 1 or 2 skips request
			// setup, but the current request body is still sent.
			if ((data != null) && (data.Length > 0)) 
			{
				int length = data.Length;
				if (queryClient.GetDohMethod() == 0)
				{
					NavigateTo(queryClient.GetServerUrl());
					SetBodySegment(data, 0, length);
					SetUserAgent("application/dns-message");
					SetContentEncoding("application/dns-message");
					await DiscardBytesAsync(2).ConfigureAwait(false);
				} 
				else
				{
					if (queryClient.GetDohMethod() == 1) 
					{
						// The query bytes go base64-encoded in the dns parameter, and '='
						// characters are trimmed from the ends of the whole URL.
						NavigateTo(StringUtil.Trim(queryClient.GetServerUrl() + "?dns=" + StringUtil.ToBase64(data), new Char[] {'='}));
						SetContentEncoding("application/dns-message");
						await DiscardBytesAsync(1).ConfigureAwait(false);
					} 
					else 
					{
						if (queryClient.GetDohMethod() == 2) 
						{
							string url = (queryClient.GetServerUrl() + "?name=" + queryClient.GetQueryName2() 
							              + "&ct=application/dns-json" 
							              + "&do=false" 
							              + "&cd=false" 
							              + "&type=" + (queryClient.GetQueryType() == 100 ? 12 : queryClient.GetQueryType()));
							NavigateTo(url);
							await DiscardBytesAsync(1).ConfigureAwait(false);
						}
					}
				}
				await SendBufferedAsync(this.GetRequestBody(), GetRemoteHost(), GetRemotePort()).ConfigureAwait(false);
			}
		}
	
		private async Task SendBufferedAsync(byte[] data, String host, int port)
		{
			string key;
			key = host + ":" + port.ToString();
			ByteBuffer buffer = null;
			// The first write to an endpoint creates its buffer, and later writes reuse it.
			if ((!(buffers.ContainsKey(key))))
			{
				buffer = new ByteBuffer();
				NetworkHelpers.SyncSet(buffers, key, buffer);
			}
			else
			{
				buffer = (ByteBuffer)NetworkHelpers.SyncGet(buffers, key);
			}
			buffer.AppendBytes(data);
			await queryClient.OnDatagramReceivedAsync(buffer.ToArray(), host, port, GetCancellationToken()).ConfigureAwait(false);
			// A MailException while reading the response is swallowed so that the buffer below is
			// still reset.
			try
			{
				await ReadResponseAsync(false, false).ConfigureAwait(false); //Ignore the response
			} 
			catch (MailException) { }
			buffer.ResetBuffer();
		}

		public override async Task OnErrorAsync(int code, String message, System.Threading.CancellationToken token)
		{
			if (events != null)
				await events.FireError(code, message, token).ConfigureAwait(false);
		}

		public override void RaiseError(int code, String message)
		{
			if (events != null)
				SyncExtensions.WaitSync(events.FireError(code, message, GetCancellationToken()));
		}

		public override async Task FireSSLStatus(String status, System.Threading.CancellationToken token)
		{
			if (events != null)
				await events.FireSSLStatus(GetRemoteHost(), GetRemotePort(), status, token).ConfigureAwait(false);
		}
		
		public override async Task FireSSLServerAuthentication(Byte[] data, String host, String subject, String issuer, Boolean[] checks, System.Threading.CancellationToken token)
		{
			if (events != null)
				await events.FireSSLServerAuthentication(GetRemoteHost(), GetRemotePort(), data, host, subject, issuer, checks, token).ConfigureAwait(false);
		}
	
		public void Reset()
		{
			base.RecordActivity();
		}
		
		public async Task OpenAsync()
		{
			await base.InterruptInternalAsync().ConfigureAwait(false);
		}

		public async Task CloseAsync()
		{
			await base.FinishAsync().ConfigureAwait(false);
		}
		
		#endregion
	}
}
