/*
 * Builds the opening requests for proxy tunnels and passes each one as bytes to
 * OnDataReceivedAsync. It covers HTTP CONNECT with Negotiate or NTLM-scheme authorization, SOCKS4,
 * SOCKS4a, and the SOCKS5 greeting, username/password, bind and connect messages. The two HTTP
 * builders also forward any queued payload and then set pendingState to 1. StartFirewallAsync
 * either clears the target fields and runs the handshake or shuts the session down, depending on
 * isLocked. SendStreamAsync copies a stream into the session in buffered segments.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using Common;

#pragma warning disable 1591

namespace TlsHandshake
{
	internal partial class ProxyTunnel : ExpectSession, ISslEvents
	{
		#region IO

		#region CONNECT Protocol

		/// <summary>
		/// Sends an HTTP CONNECT whose Proxy-Authorization value comes straight from
		/// Proxy.GetAuthorization() under the Negotiate scheme.
		/// </summary>
		async System.Threading.Tasks.Task SendNegotiateConnectAsync()
		{
			{
				string host = remoteAddress;
				// IPv6 literals are bracketed so the port separator is unambiguous; for example,
				// "::1" with port 443 becomes "[::1]:443".
				if (NetworkHelpers.IsIPv6String(remoteAddress))
				{
					host = "[" + host + "]";
				}
				// The Host header is dropped only when httpVersion equals "HTTP/1.0", compared
				// case-insensitively. The final "\r\n" follows the user-agent header text.
				string request = "CONNECT " + host + ":" + localPort + " " + httpVersion + "\r\n" + ((!(StringUtil.EqualsIgnoreCase(httpVersion, "HTTP/1.0"))) ? "Host: " + host + ":" + localPort + "\r\n" : "") + "Proxy-Authorization: Negotiate " + Proxy.GetAuthorization() + "\r\nProxy-Connection: Keep-Alive" + "\r\n" + BuildUserAgentHeader() + "\r\n";

				await (OnDataReceivedAsync(StringUtil.ToBytes(request))).ConfigureAwait(false);

				// Queued payload bytes go out right after the request, and only when there are
				// any.
				if (payload.Length != 0)
				{
					await (OnDataReceivedAsync(payload)).ConfigureAwait(false);
				}

				// Set only after the request and any payload have been passed on.
				pendingState = 1;
			}
		}

		#endregion

		#region NTLM Protocol

		async System.Threading.Tasks.Task SendNtlmConnectAsync()
		{
			{
				// The token is computed before SendRequestAsync2 runs and before the CONNECT text
				// is built, and it uses the scheme from GetAuthScheme.
				string authHeader = GenerateNtlmToken(GetAuthScheme(), Proxy.GetUser(), Proxy.GetPassword(), GetRemoteHost(), "");

				await (SendRequestAsync2(2, GetSessionId(), "Info", GetCancellationToken())).ConfigureAwait(false);

				string host = remoteAddress;
				if (NetworkHelpers.IsIPv6String(remoteAddress))
				{
					host = "[" + host + "]";
				}
				string request = "CONNECT " + host + ":" + localPort + " " + httpVersion + "\r\n" + ((!(StringUtil.EqualsIgnoreCase(httpVersion, "HTTP/1.0"))) ? "Host: " + host + ":" + localPort + "\r\n" : "") + "Proxy-Authorization: " + GetAuthScheme() + " " + authHeader + "\r\nProxy-Connection: Keep-Alive" + "\r\n" + BuildUserAgentHeader() + "\r\n";

				await (OnDataReceivedAsync(StringUtil.ToBytes(request))).ConfigureAwait(false);

				if (payload.Length != 0)
				{
					await (OnDataReceivedAsync(payload)).ConfigureAwait(false);
				}

				pendingState = 1;
			}
		}

		#endregion

		#region Socks v4

		async System.Threading.Tasks.Task SendSocks4ConnectAsync()
		{
			{
				byte[] address = BuildAddressBytes(remoteAddress);

				// resolve if unresolved
				if (address[0] != 1) // if it wasn't ip...
				{
					try
					{
						// remoteAddress is overwritten with the resolved form, so later steps see
						// the numeric address. A failure in resolving or rebuilding is reported as
						// a MailException with FirewallErrorCode.
						remoteAddress = NetworkHelpers.ResolveHostAddressString(remoteAddress, GetKeepAliveFlag());
						address = BuildAddressBytes(remoteAddress);
					}
					catch (Exception)
					{
						throw new MailException(FirewallErrorCode, "Firewall error. Only resolved ip addresses are accepted.");
					}
				}

				byte[] user = StringUtil.ToBytes(Proxy.GetUser());
				// The layout is version 4, command 1, the port in bytes 2–3, the address in bytes
				// 4–7, the user id from byte 8, and a zero terminator. For user "ab", that gives 2
				// + 9 = 11 bytes.
				byte[] request = new byte[user.Length + 9];
				request[0] = (byte)0x04;
				request[1] = (byte)0x01;
				// The port is written big-endian, so 1080 (0x0438) becomes 0x04 then 0x38.
				request[2] = (byte)(localPort >> 8);
				request[3] = (byte)(localPort & 0xFF);
				Array.Copy(address, 1, request, 4, 4);
				Array.Copy(user, 0, request, 8, user.Length);
				request[request.Length - 1] = 0;

				await (OnDataReceivedAsync(request)).ConfigureAwait(false);
			}
		}

		#endregion

		#region Socks v4a

		async System.Threading.Tasks.Task SendSocks4aConnectAsync()
		{
			{
				byte[] user = StringUtil.ToBytes(Proxy.GetUser());
				byte[] host = StringUtil.ToBytes(remoteAddress);
				int hostLength = host.Length;

				byte[] request = new byte[8 + user.Length + 1 + hostLength + 1];
				request[0] = (byte)0x04;
				request[1] = (byte)0x01;
				request[2] = (byte)(localPort >> 8);
				request[3] = (byte)(localPort & 0xFF);
				request[4] = (byte)0x00;
				request[5] = (byte)0x00;
				request[6] = (byte)0x00;
				request[7] = (byte)0x01;
				Array.Copy(user, 0, request, 8, user.Length);
				request[8 + user.Length] = (byte)0x00;
				Array.Copy(host, 0, request, 9 + user.Length, hostLength);
				request[request.Length - 1] = (byte)0x00;

				await (OnDataReceivedAsync(request)).ConfigureAwait(false);
			}
		}

		#endregion

		#region Socks v5 - Method Selection

		async System.Threading.Tasks.Task SendSocks5GreetingAsync()
		{
			{
				// The greeting offers two methods: 0x00 (no authentication) and 0x02
				// (username/password).
				byte[] greeting = new byte[4];
				greeting[0] = (byte)0x05;
				greeting[1] = (byte)0x02;
				greeting[2] = (byte)0x00;
				greeting[3] = (byte)0x02;

				await (OnDataReceivedAsync(greeting)).ConfigureAwait(false);
			}
		}

		#endregion

		#region Socks v5 - Username/Password  Auth

		async System.Threading.Tasks.Task SendSocks5AuthAsync()
		{
			{
				byte[] user = StringUtil.ToBytes(Proxy.GetUser());
				byte[] password = StringUtil.ToBytes(Proxy.GetPassword());
				// The layout is version 1, a one-byte user length and the user bytes, then a
				// one-byte password length and the password bytes.
				byte[] request = new byte[3 + user.Length + password.Length];
				request[0] = (byte)0x01;
				request[1] = (byte)user.Length;
				Array.Copy(user, 0, request, 2, user.Length);
				request[2 + user.Length] = (byte)password.Length;
				Array.Copy(password, 0, request, 3 + user.Length, password.Length);

				await (OnDataReceivedAsync(request)).ConfigureAwait(false);
			}
		}

		#endregion

		#region Socks v5 - Bind Request

		async System.Threading.Tasks.Task SendSocks5BindAsync()
		{
			{
				// Command 0x02 requests a bind for the address built from an empty string, and the
				// port bytes are both zero.
				byte[] address = BuildAddressBytes("");
				int addressLength = address.Length;
				byte[] request = new byte[addressLength + 5];
				request[0] = (byte)0x05;
				request[1] = (byte)0x02;
				request[2] = (byte)0x00;
				Array.Copy(address, 0, request, 3, addressLength);
				request[3 + addressLength] = (byte)0x00;
				request[4 + addressLength] = (byte)0x00;

				await (OnDataReceivedAsync(request)).ConfigureAwait(false);
			}
		}

		#endregion

		#region Socks v5 - Connect Request

		async System.Threading.Tasks.Task SendSocks5ConnectAsync()
		{
			{
				// The layout is version 5, command 1, reserved 0, the BuildAddressBytes output
				// including its leading byte, then the port big-endian.
				byte[] address = BuildAddressBytes(remoteAddress);
				int addressLength = address.Length;
				byte[] request = new byte[addressLength + 5];
				request[0] = (byte)0x05;
				request[1] = (byte)0x01;
				request[2] = (byte)0x00;
				Array.Copy(address, 0, request, 3, addressLength);
				request[3 + addressLength] = (byte)(localPort >> 8);
				request[4 + addressLength] = (byte)(localPort & 0xFF);

				await (OnDataReceivedAsync(request)).ConfigureAwait(false);
			}
		}

		#endregion

		#endregion

		#region Connection Establishment

		internal async Task StartFirewallAsync()
		{
			{
				pendingLogMessage = null;
				Transport2.SetBufferSize(5);

				// When locked, LocalHost, ConnectionState, remoteAddress and localPort are cleared
				// before RunHandshakeAsync; otherwise the session is shut down.
				if (isLocked)
				{
					LocalHost = "";
					ConnectionState = 0;
					remoteAddress = "";
					localPort = 0;

					await (RunHandshakeAsync()).ConfigureAwait(false);
				}
				else
				{
					await (ShutdownAsync()).ConfigureAwait(false);
				}
			}
		}

		#endregion

		#region Stream Sending

		internal async Task SendStreamAsync(StreamAdapter stream, bool closeStream)
		{
			try
			{
				try
				{
					// The call fails with error 702 when the transport is non-blocking and
					// GetTimeout() is 0.
					if (!Transport2.GetBlocking() && GetTimeout() == 0)
					{
						throw new MailException(702, "This operation cannot be performed in a non-blocking manner.");
					}

					// When restoreMode is set, ResetSession runs first. The finally block then
					// zeroes LastActivityTicks again and raises OnStarting if SynchronizeEvents is
					// set.
					bool restoreMode = Timeout > 0 && LastActivityTicks == 0L;
					if (restoreMode)
					{
						ResetSession();
					}

					try
					{
						// A GetPriority() result of 0 falls back to a 64 KiB buffer.
						int bufferSize = GetPriority() == 0 ? 65536 : GetPriority();
						byte[] buffer = new byte[bufferSize];
						int bytesRead;
						while ((bytesRead = await (stream.ReadAsyncRange(buffer, 0, buffer.Length)).ConfigureAwait(false)) > 0)
						{
							await (SendSegmentAsync(buffer, 0, bytesRead, 1)).ConfigureAwait(false);
							// cachedValue keeps a running total of the bytes sent, but only while
							// hasCachedValue is set.
							if (hasCachedValue)
							{
								cachedValue = cachedValue + bytesRead;
							}
						}
					}
					finally
					{
						if (restoreMode)
						{
							LastActivityTicks = 0L;
							if (SynchronizeEvents)
							{
								OnStarting();
							}
						}
					}
				}
				catch (IOException ex)
				{
					// IOExceptions from reading or sending are rethrown as MailException 305 with
					// the original message appended.
					throw new MailException(305, "Cannot read from stream: " + MailException.GetMessage(ex));
				}
			}
			finally
			{
				try
				{
					// The stream is closed only if closeStream is true, and IOExceptions during
					// close are ignored so they cannot replace an earlier exception.
					if (closeStream && stream != null)
					{
						stream.Close();
					}
				}
				catch (IOException)
				{
				}
			}
		}

		#endregion
	}
}
