/*
 * Builds and sends ICMP messages and turns incoming ones into data-in events, either through a raw
 * socket or, on Windows, through a native ICMP echo handle. In raw-socket mode, SendMessage frames
 * and checksums the packet, and Send can block until ReceiveData sets replyReceived or the socket
 * stops being active. In native mode, SendViaIcmpDll fills a SendRequest and runs IcmpSendWorker
 * either inline or on the thread pool. It then walks the reply buffer and raises one event per
 * reply. Both modes serialize work on syncRoot, and ComputeChecksum is shared by the send and
 * receive paths.
 */
using System;
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace App.Cryptography
{
	/// <summary>
	/// Adds nothing to IcmpSocket and passes both constructor arguments straight through.
	/// </summary>
	internal class IcmpSocketAdapter : IcmpSocket
	{
		public IcmpSocketAdapter(object events, object owner) : base(events, owner) { }
	}
	
	internal class IcmpSocket : SocketBase
	{
	
	//constructors
		public IcmpSocket(object events, object owner) : base(owner) 
		{
			// Events are kept only when the object implements IMessageEvents; otherwise events
			// stays null and RaiseDataIn and RaiseError do nothing.
			if (events is IMessageEvents) this.events = (IMessageEvents)events;
			// The delegate is built once here so that each threaded send can queue the same
			// callback.
			sendCallback = (WaitCallback)IcmpSendWorker;
		}
		
		// error constants
		public const int MessageTooLongError = 118;
		public const int MessageTooShortError = 119;
		/// <summary>
		/// Native status codes sit above this base; the reply switch in SendViaIcmpDll subtracts
		/// IpDestNetUnreachable to index into the same range.
		/// </summary>
		private const int IpStatusBase = 11000;
		private const int IpSuccess = 0;
		private const int IpBufferTooSmall = 11001;
		private const int IpDestNetUnreachable = 11002;
		private const int IpDestHostUnreachable = 11003;
		private const int IpDestProtocolUnreachable = 11004;
		private const int IpDestPortUnreachable = 11005;
		private const int IpNoResources = 11006;
		private const int IpBadOption = 11007;
		private const int IpHardwareError = 11008;
		private const int IpPacketTooBig = 11009;
		private const int IpRequestTimedOut = 11010;
		private const int IpBadRequest = 11011;
		private const int IpBadRoute = 11012;
		private const int IpTtlExpiredTransit = 11013;
		private const int IpTtlExpiredReassembly = 11014;
		private const int IpParameterProblem = 11015;
		private const int IpSourceQuench = 11016;
		private const int IpOptionTooBig = 11017;
		private const int IpBadDestination = 11018;
		
		// private fields
		private byte icmpType;
		private byte icmpCode;
		/// <summary>
		/// When this flag or useIphlpDll is set, sends go through icmpHandle instead of the raw
		/// socket, and Send does not wait for ReceiveData.
		/// </summary>
		private bool useIcmpDll;
		private bool useIphlpDll;
		/// <summary>
		/// Set by ReceiveData and cleared at the start of each Send, so it signals that something
		/// arrived after that send.
		/// </summary>
		private bool replyReceived;
		private int multicastTtl;
		private WaitCallback sendCallback;
		
		private IMessageEvents events;
		/// <summary>
		/// Created at most once in OpenSocket and reused; zero means no native handle exists yet.
		/// </summary>
		private nint icmpHandle = IntPtr.Zero;
		private bool useThreads = true;
		/// <summary>
		/// -1 means not configured, and SetReceiveAllMode stores it without calling IOControl,
		/// because only 0 to 3 reach the socket.
		/// </summary>
		private int receiveAllMode = -1;
		
		/// <summary>
		/// When true, an odd ICMP packet length is rounded up to even before the checksum, so the
		/// last word is zero-padded.
		/// </summary>
		protected bool PadToEven = true;
		
		public override void ResetState() 
		{
			icmpType = 0;
			icmpCode = 0;
			useIcmpDll = false;
			useIphlpDll = false;
			icmpHandle = IntPtr.Zero;
			replyReceived = false;
			multicastTtl = 0;
			useThreads = true;
			receiveAllMode = -1;
		}
		
		protected bool GetUseIcmpDll() 
		{
			return useIcmpDll;
		}
		
		protected void SetUseIcmpDll(bool value) 
		{
			useIcmpDll = value;
			// Turning native mode on also sets the timeout to 60, which GetIcmpTimeout scales for
			// the native call; turning it off leaves the timeout unchanged.
			if(useIcmpDll) SetTimeout(60);
		}
		
		protected bool GetUseIphlpDll() 
		{
			return useIphlpDll;
		}
		
		protected void SetUseIphlpDll(bool value) 
		{
			useIphlpDll = value;
			if(useIphlpDll) SetTimeout(60);
		}

		internal int GetReceiveAllMode()
		{
			return receiveAllMode;
		}

		internal void SetReceiveAllMode(int mode)
		{
			try {
				if(socket != null && mode >= 0 && mode <= 3) {
					// The mode is written as the first byte of a 4-byte input buffer; the socket
					// must exist, or only the field is updated.
					socket.IOControl(IOControlCode.ReceiveAll, new byte[] {(byte)mode, 0, 0, 0}, Constants.EmptyBuffer);
				}
				receiveAllMode = mode;
			} catch(Exception ex) {
				string message = "Could not set ReceiveAll: " + AtomException.Describe(ex);
				throw new AtomException(202, message);
			}
		}

		protected virtual int GetIcmpTimeout() 
		{
			// The stored timeout is multiplied by TimeoutScale for the native calls; for example,
			// a timeout of 60 with a scale of 1000 passes 60000.
			return GetTimeout() * TimeoutScale;
		}
		
		// config
		
		protected internal override string ApplyOption(ConfigArgs option)
		{
			if(option.Matches("UseICMPDLL")) {
				if(option.IsGet()) return GetUseIcmpDll().ToString() ?? "";
				else {
					// Only enabling is rejected off Windows, so setting false still succeeds
					// there.
					if(!Constants.IsWindows() && option.BoolValue()) throw new AtomException(NotSupportedError, "UseICMPDLL is not supported on this operating system.");
					SetUseIcmpDll(option.BoolValue());
				}
			}
			else if(option.Matches("UseIPHLPDLL")) {
				if(option.IsGet()) return GetUseIphlpDll().ToString() ?? "";
				else {
					if(!Constants.IsWindows() && option.BoolValue()) throw new AtomException(NotSupportedError, "UseIPHLPDLL is not supported on this operating system.");
					SetUseIphlpDll(option.BoolValue());
				}
			}
			else if(option.Matches("IcmpDllTimeout") || option.Matches("IphlpDllTimeout")) {
				// Both names read and write the same general timeout used by GetIcmpTimeout.
				if(option.IsGet()) return GetTimeout().ToString() ?? "";
				else {
					if(!Constants.IsWindows()) throw new AtomException(NotSupportedError, option.Name() + " is not supported on this operating system.");
					SetTimeout(option.IntValue());
				}
			}
			else if(option.Matches("MaxMessageSize")) {
				if(option.IsGet()) return GetMaxPayloadSize().ToString() ?? "";
				SetMaxMessageSize(option.IntValue());
			}
			else if(option.Matches("MulticastTTL")) {
				if(option.IsGet()) return GetMulticastTtl().ToString() ?? "";
				SetMulticastTtl(option.IntValue());
			}
			else if(option.Matches("UseThreads")) {
				if(option.IsGet()) return useThreads.ToString() ?? "";
				useThreads = option.BoolValue();
			}
			else if(option.Matches("ReceiveAllMode")) {
				if(option.IsGet()) return GetReceiveAllMode().ToString() ?? "";
				else {
					if(!Constants.IsWindows()) throw new AtomException(NotSupportedError, "ReceiveAllMode is not supported on this operating system.");
					SetReceiveAllMode(option.IntValue());
				}
			}
			else if(option.Matches("UseConnection")) {
				if(!option.IsGet()) SetUseConnection(option.BoolValue());
				else return GetUseConnection().ToString() ?? "";
			}
			else return base.ApplyOption(option);

			return "";
		}

		/// <summary>
		/// Computes the ones'-complement checksum over the optional pseudo-header words followed by
		/// the data words. Words are read in host byte order, and the result is written back the
		/// same way; this is valid because the ones'-complement sum does not depend on byte order.
		/// </summary>
		private ushort ComputeChecksum(byte[] data, int offset, int length, byte[] pseudoHeader)
		{
			// An odd length gets one extra word; for example, length 5 gives 2 + 1 = 3 words, the
			// last one holding the final byte and a zero.
			int wordCount = (length/2) + (length % 2);
			ushort[] words = new ushort[wordCount];
			int wordIndex = 0;
			int headerLength = 0;
			if(pseudoHeader != null) {
				headerLength = pseudoHeader.Length;
				// Reallocates so the pseudo-header words come first; pseudoHeader.Length is
				// assumed to be even (40 at both call sites).
				words = new ushort[wordCount + (pseudoHeader.Length/2)];
				int headerPos = 0;
				for(; wordIndex < headerLength/2; wordIndex++) {
					words[wordIndex] = BitConverter.ToUInt16(pseudoHeader, headerPos);
					headerPos += 2;
				}
			}
			int dataPos = 0;
			for(; wordIndex < (headerLength/2) + (length/2); wordIndex++) {
				words[wordIndex] = BitConverter.ToUInt16(data, dataPos + offset);
				dataPos += 2;
			}
			if(dataPos < length) {
				words[wordIndex] = BitConverter.ToUInt16(new byte[] {data[(dataPos) + offset], 0}, 0);
			}
			int sum = 0;
			for(int i = 0; i < words.Length; i++) {
				sum += Convert.ToInt32(words[i]);
			}
			// Folds carries twice; for example, a sum of 0x1FFFE folds to 0x1 + 0xFFFE = 0xFFFF,
			// the second fold adds 0, and the complement returns 0x0000.
			sum = (sum >> 16) + (sum & 0xFFFF);
			sum += sum >> 16;
			return (ushort)~sum;
		}

		internal void SetIcmpType(int value) 
		{
			// Values outside 0 to 255 are truncated to the low byte.
			icmpType = (byte)value;
		}
		
		internal int GetIcmpType() 
		{
			return icmpType;
		}
		
		internal void SetIcmpCode(int value) 
		{
			icmpCode = (byte)value;
		}
		
		internal int GetIcmpCode() 
		{
			return icmpCode;
		}
		
		protected override SocketType GetSocketType() 
		{
			return SocketType.Raw;
		}

		protected override ProtocolType GetProtocolType()
		{
			if(useIPv6)
				return ProtocolType.IcmpV6;
			else
				return ProtocolType.Icmp;
		}

		/// <summary>
		/// The remote host is resolved lazily and only when it has changed; the endpoint is then
		/// cached until remoteEndPoint is cleared.
		/// </summary>
		protected override void EnsureEndPoint() 
		{
			if(remoteEndPoint == null) {
				if(remoteHostChanged) ResolveRemoteHost(GetRemoteHost());
				if(remoteAddress == null) throw new AtomException(102, "The RemoteHost address is invalid.");
				remoteEndPoint = new IPEndPoint(remoteAddress, GetRemotePort());
			}
		}

		protected override void OpenSocket()
		{
			// Native mode never calls base.OpenSocket, so socket stays null there, and SendMessage
			// routes to SendViaIcmpDll before it touches the socket.
			if(GetUseIcmpDll() || GetUseIphlpDll()) {
				if(icmpHandle == IntPtr.Zero) {
					if(GetUseIphlpDll())
						icmpHandle = useIPv6 ? NativeMethods.Icmp6CreateFile() : NativeMethods.IphlpIcmpCreateFile();
					else
						icmpHandle = NativeMethods.IcmpCreateFile();
				}
				if(icmpHandle == IntPtr.Zero) {
					string message = "Can't create ICMP handle: " + NativeMethods.GetLastErrorText();
					throw new AtomException(0, message); 
				}
			}
			else {
				// Fragmentation is chosen at open time, so later changes to fragmentSize or
				// ipOptionsSize only take effect on the next open.
				fragmenting = fragmentSize > 0 || ipOptionsSize > 0;
				base.OpenSocket();
			}
		}
		
		public override void Send(byte[] data, int offset, int length) 
		{
			if(data == null || length == 0) return;
			
			lock(syncRoot) {
				replyReceived = false;
				
				// The wait applies only in raw-socket mode with a positive timeout; native sends
				// return their replies directly from SendViaIcmpDll.
				bool waitForReply = ((GetTimeout() > 0) && (!GetUseIcmpDll() && !GetUseIphlpDll()));
				
				// The timer is started before sending so that time spent sending counts toward the
				// timeout.
				if(waitForReply) StartTimer();
				SendMessage(data, offset, length); 
				
				while(waitForReply && IsActive() && !replyReceived) DoEvents(); 
			}
		}
		
		/// <summary>
		/// Builds the ICMP header (type, code, checksum) in front of the caller's bytes and sends
		/// it whole or as IP fragments; all of it runs under syncRoot.
		/// </summary>
		internal void SendMessage(byte[] data, int offset, int length) 
		{
			if(data == null || length == 0) return;
			
			lock (syncRoot) 
			{
				if(GetUseIcmpDll() || GetUseIphlpDll()) {
					if(useIPv6 && !GetUseIphlpDll()) throw new AtomException(NotSupportedError, "IPv6 is not supported when the UseICMPDLL configuration is set to true. Please set UseIPHLPDLL instead.");
					SendViaIcmpDll(data, offset, length);
					return;
				}

				if(!IsActive()) throw new AtomException(109, "Control must be Active for this operation.");
				// The check is against the full packet size, not the payload size returned by
				// GetMaxPayloadSize.
				if(length > GetMaxPacketSize()) throw new AtomException(118, "Message can't be longer than MaxMessageSize.");
				
				byte[] pseudoHeader = null;
				
				// Adds the 4 header bytes; for example, 7 payload bytes give 11, and PadToEven
				// makes that 12.
				int packetLength = length + 4;
				if(PadToEven && (packetLength % 2) == 1) packetLength++; 
				
				byte[] packet = new byte[packetLength];
				byte[] addressBytes;
				
				//ipv6 requires a pseudoheader for checksum calculation
				if(useIPv6) {
					// The IPv6 pseudo-header is source address (0-15), destination address
					// (16-31), packet length (32), and next header 58 (36).
					pseudoHeader = new byte[40];
					addressBytes = null;
					
					// The bound local address is preferred; localAddress is used before the socket
					// has a local endpoint.
					if(socket.LocalEndPoint != null)
						addressBytes = ((IPEndPoint)socket.LocalEndPoint).Address.GetAddressBytes();
					else
						addressBytes = localAddress.GetAddressBytes();
					
					Array.Copy(addressBytes, 0, pseudoHeader, 0, addressBytes.Length);
					
					addressBytes = remoteAddress.GetAddressBytes();
					
					Array.Copy(addressBytes, 0, pseudoHeader, 16, addressBytes.Length);
					
					DeviceInfoCodec.WriteInt32(packet.Length, pseudoHeader, 32);
					DeviceInfoCodec.WriteInt32(58, pseudoHeader, 36);
				}
				
				//message
				packet[0] = icmpType;
				packet[1] = icmpCode;
				// The checksum field must be zero while the checksum is computed, then the result
				// replaces it.
				Array.Copy(BitConverter.GetBytes((ushort)0), 0, packet, 2, 2);
				Array.Copy(data, offset, packet, 4, length);
				Array.Copy(BitConverter.GetBytes(ComputeChecksum(packet, 0, packet.Length, pseudoHeader)), 0, packet, 2, 2);
				
				if(!fragmenting) {
					base.Send(packet, 0, packet.Length);
				}
				else {
					// Fragmenting uses the socket's actual endpoints, so the socket must be bound
					// and connected at this point.
					byte[] localBytes = ((IPEndPoint)socket.LocalEndPoint).Address.GetAddressBytes();
					byte[] remoteBytes = ((IPEndPoint)socket.RemoteEndPoint).Address.GetAddressBytes();
					
					IcmpFragmenter fragmenter = new IcmpFragmenter(packet, fragmentSize, fragmentFlags, GetTimeToLive(), (byte)GetProtocolType(), localBytes, remoteBytes);
					byte[] fragment;
					
					while(true) {
						fragment = fragmenter.NextFragment();
						
						// A null fragment ends the loop and returns from the method, after the
						// last fragment has been sent.
						if(fragment == null) return;
						
						base.Send(fragment, 0, fragment.Length);
					}
				}
			}
		}
		
		/// <summary>
		/// Sends one echo through the native handle, then walks the reply buffer and raises a
		/// data-in event for each reply. The buffer is freed on every exit except one: when
		/// ReplyBuffer allocation succeeds but an exception is thrown before the error or loop
		/// paths.
		/// </summary>
		private void SendViaIcmpDll(byte[] data, int offset, int length)
		{
			if(remoteAddress == null) {
				if(remoteHostChanged) ResolveRemoteHost(GetRemoteHost());
				if(remoteAddress == null) throw new AtomException(102, "The RemoteHost address is invalid.");
			}
			
			if(icmpHandle == IntPtr.Zero) throw new AtomException(109, "Control must be Active for this operation.");
			if(length > GetMaxPayloadSize()) throw new AtomException(118, "Message can't be longer than MaxMessageSize.");
			
			SendRequest request = new SendRequest();
			request.Payload = DeviceInfoCodec.CopyRange(data, offset, length);
			request.Options = new NativeMethods.SendOptions();
			// A time-to-live of zero or less falls back to 255.
			request.Options.Ttl = (byte)(GetTimeToLive() > 0 ? GetTimeToLive() : 0xFF);
			request.Options.Tos = icmpType;
			request.Options.Flags = 0;
			request.Options.OptionsSize = 0;
			request.Options.OptionsData = IntPtr.Zero;
			
			if(!timerStarted) StartTimer();
			
			// The reply buffer is sized to the payload limit, so large or multiple replies are
			// capped by MaxMessageSize.
			request.BufferSize = GetMaxPayloadSize();
			request.ReplyBuffer = NativeMethods.AllocBuffer(request.BufferSize);
			request.IsCompleted = false;

			long replyPointer;
			long replySize;

			//async
			if(useThreads) {
				lock(syncRoot) {
					// Monitor.Wait releases syncRoot, including outer holds from Send and
					// SendMessage, so the worker can take the lock. Nothing pulses, so the 10 ms
					// timeout drives the polling.
					ThreadPool.QueueUserWorkItem(sendCallback, request);
					
					while(!request.IsCompleted) {
						DoEvents();
						Monitor.Wait(syncRoot, 10);
					}
					
					StopTimer();
				}
			} 
			//sync
			else IcmpSendWorker(request);
			
			// The worker records failures in Error, including zero replies, so a timed-out send is
			// thrown here as error 201.
			if(request.Error != null) {
				NativeMethods.FreeBuffer(ref request.ReplyBuffer);
				throw request.Error;
			}
			
			replyPointer = (long)request.ReplyBuffer;
			replySize = NativeMethods.GetIpv4ReplySize();
			
			// Replies lie back to back in the buffer; replyPointer advances by the size of each
			// one.
			for(int i = 0; i < request.ReplyCount; i++) {
				int status;
				IntPtr replyData;
				int replyDataSize;
				IPAddress sender;
				if(useIPv6) {
					NativeMethods.ReplyInfo reply = NativeMethods.ReadReply(new System.IntPtr(replyPointer));
					status = (int)reply.Status;
					// For IPv6, reply data is read 36 bytes into each reply, and its length is
					// taken as the sent length.
					replyData = new IntPtr(replyPointer + 36);
					replyDataSize = length;
					replySize = 36 + replyDataSize;
					sender = new IPAddress(reply.Address.AddressBytes);
				}
				else {
					NativeMethods.Ipv4ReplyInfo reply = NativeMethods.ReadIpv4Reply(new System.IntPtr(replyPointer));
					status = reply.Status;
					replyData = reply.Data;
					replyDataSize = reply.DataSize;
					replySize = NativeMethods.GetIpv4ReplySize();
					sender = new IPAddress((long)(uint)reply.Address);
				}
				
				int replyType = 0;
				// Subtracting 11002 maps native statuses onto ICMP types: 11002 to 11005 become
				// type 3 and 11013 to 11014 become type 11. Success (0) gives a negative index and
				// keeps type 0, and 11010 (8) frees the buffer and returns without raising an
				// event.
				switch(status - IpDestNetUnreachable) {
					case (0): 
					case (1):
					case (2):
					case (3): 
						replyType = 3; 
						break;
					case (4): break;
					case (5): break;
					case (6): break;
					case (7): break;
					case (8):
						NativeMethods.FreeBuffer(ref request.ReplyBuffer);
						return;
					case (9): break;
					case (10): break;
					case (11): 
					case (12): 
						replyType = 11; 
						break;
				}
				
				byte[] payload = NativeMethods.CopyFromBuffer(replyData, replyDataSize);
				AddBytesIn(payload.Length);
				// Native replies carry code 0, and the checksum is reported as invalid, because no
				// checksum is available in this mode.
				RaiseDataIn(replyType, 0, payload, false, sender.ToString(), request.ElapsedMilliseconds);
				
				replyPointer += replySize;
			}
			NativeMethods.FreeBuffer(ref request.ReplyBuffer);
		}
		
		/// <summary>
		/// Runs inline or on a pool thread; it resets the request fields, times the native call,
		/// and signals completion through IsCompleted.
		/// </summary>
		private void IcmpSendWorker(object state) 
		{
			SendRequest request = (SendRequest) state;
			
			if(request == null) return;
			
			request.IsCompleted = false;
			request.ReplyCount = 0;
			request.Error = null;
			
			NativeMethods.ClearLastError();
			
			Stopwatch stopwatch = new Stopwatch();
			stopwatch.Start();
			try {
				// Holding syncRoot here works in threaded mode only because the waiting caller has
				// released it inside Monitor.Wait.
				lock (syncRoot) {
					if(GetUseIphlpDll()) {
						if(useIPv6) {
							NativeMethods.SocketAddressInfo source, destination;
							if(localAddress.AddressFamily == AddressFamily.InterNetworkV6) {
								source = new NativeMethods.SocketAddressInfo(0, 0, localAddress.GetAddressBytes(), 0);
							} else {
								source = new NativeMethods.SocketAddressInfo(0, 0, new byte[16], 0);
							}
							
							destination = new NativeMethods.SocketAddressInfo(0, 0, remoteAddress.GetAddressBytes(), 0);
							
							// An IPv4 local address gives a zeroed 16-byte source address, leaving
							// source selection to the system.
							request.ReplyCount = NativeMethods.Icmp6SendEcho2(icmpHandle, IntPtr.Zero, IntPtr.Zero, IntPtr.Zero, ref source, ref destination, request.Payload, (short) request.Payload.Length, ref request.Options, request.ReplyBuffer, request.BufferSize, GetIcmpTimeout()); 
						}
						else {
							request.ReplyCount = NativeMethods.IphlpIcmpSendEcho(icmpHandle, (int)(remoteAddress.Address), request.Payload, (short) request.Payload.Length, ref request.Options, request.ReplyBuffer, request.BufferSize, GetIcmpTimeout()); 
						}
					} else {
						request.ReplyCount = NativeMethods.IcmpSendEcho(icmpHandle, (int)(remoteAddress.Address), request.Payload, (short) request.Payload.Length, ref request.Options, request.ReplyBuffer, request.BufferSize, GetIcmpTimeout()); 
					}
					stopwatch.Stop();
					request.ElapsedMilliseconds = stopwatch.ElapsedMilliseconds;
				}
				
				return;
			} catch (Exception ex) {
				request.Error = ex;
				return;
			} finally {
				stopwatch.Stop();
				request.IsCompleted = true;
				
				// Zero replies always produce an error, replacing any exception caught above. A
				// last error equal to IpRequestTimedOut becomes error 201.
				if(request.ReplyCount == 0) {
					if(NativeMethods.GetLastError() == IpRequestTimedOut) request.Error = new AtomException(201, "Timeout.");
					else request.Error = new AtomException(SystemError, NativeMethods.GetLastErrorText());
				}
			}
		}
		
		internal void SetMaxMessageSize(int size) 
		{
			// Caps the payload at 65516 so the packet limit is at most 65536. For example, size
			// 1000 stores 1020, and GetMaxPayloadSize returns 1000.
			if(size > 0xFFEC) size = 0xFFEC;
			SetMaxPacketSize(size + 20);
		}
		
		internal int GetMaxPayloadSize() 
		{
			return GetMaxPacketSize() - 20;
		}
		
		internal override int GetTimeToLive() 
		{
			if(socket != null) 
			{
				// Read failures are ignored, and the last cached value is returned.
				try {timeToLive = (int)socket.GetSocketOption(
					useIPv6 ? SocketOptionLevel.IPv6 : SocketOptionLevel.IP, 
					SocketOptionName.IpTimeToLive
				);} catch {}
			}
			
			return timeToLive;
		}
		
		internal override void SetTimeToLive(int value) 
		{
			// Zero or negative values become 255, so timeToLive is never 0 after this line.
			timeToLive = value > 0 ? value : 0xFF;
			
			if(socket != null && timeToLive != 0) 
			{
				try {socket.SetSocketOption(
					useIPv6 ? SocketOptionLevel.IPv6 : SocketOptionLevel.IP, 
					SocketOptionName.IpTimeToLive, 
					timeToLive
				);} 
				catch(Exception ex) {
					throw new AtomException(SystemError, "Could not set TimeToLive [" + ex.ToString() + "].");
				}
			}
		}
		
		private int GetMulticastTtl() 
		{
			if(socket != null) 
			{
				try {multicastTtl = (int)socket.GetSocketOption(
					useIPv6 ? SocketOptionLevel.IPv6 : SocketOptionLevel.IP, 
					SocketOptionName.MulticastTimeToLive
				);} catch {}
			}
			
			return multicastTtl;
		}
		
		private void SetMulticastTtl(int value) 
		{
			// Zero or negative values are cached as 1, but the socket receives the value exactly
			// as passed, and only when it is not 0.
			multicastTtl = value > 0 ? value : 1;
			
			if(socket != null && value != 0) 
			{
				try {socket.SetSocketOption(
					useIPv6 ? SocketOptionLevel.IPv6 : SocketOptionLevel.IP, 
					SocketOptionName.MulticastTimeToLive, 
					value
				);} 
				catch(Exception ex) { 
					throw new AtomException(SystemError, "Could not set Multicast TimeToLive [" + ex.ToString() + "].");
				}
			}
		}
		
		/// <summary>
		/// Pushes the cached receive-all mode and multicast TTL onto the socket. If either fails,
		/// the multicast TTL is read back from the socket instead of raising an error.
		/// </summary>
		protected override void ApplyDefaults() 
		{
			try {
				SetReceiveAllMode(receiveAllMode);
				SetMulticastTtl(multicastTtl);
			}
			catch {
				multicastTtl = GetMulticastTtl();
			}
			
			base.ApplyDefaults();
		}

		/// <summary>
		/// IPv6 data starts at the ICMPv6 header. IPv4 data starts with a 20-byte IP header, which
		/// is skipped here; a body of 1 to 7 bytes raises error 119, and nothing or less is
		/// ignored.
		/// </summary>
		public override void ReceiveData(byte[] data, string sourceAddress, int length)
		{
			// Set before parsing, so even a short or malformed message ends the wait in Send.
			replyReceived = true;

			if(useIPv6) {
				int type = data[0];
				int code = data[1];
				int headerSize = 4;
				byte[] payload = new byte[data.Length - headerSize];
				Array.Copy(data, headerSize, payload, 0, payload.Length);
				// The checksum field is saved and then zeroed in data itself, so the caller's
				// buffer is modified.
				ushort receivedChecksum = BitConverter.ToUInt16(data, 2);
				//checksum calc for icmpv6 requires a pseudoheader
				

				Array.Copy(BitConverter.GetBytes((ushort)0), 0, data, 2, 2);
				
				byte[] pseudoHeader = new byte[40];
				// The pseudo-header is built with the source address first and the local address
				// second, because this packet was sent to us.
				byte[] addressBytes = System.Net.IPAddress.Parse(sourceAddress).GetAddressBytes();
				Array.Copy(addressBytes, 0, pseudoHeader, 0, addressBytes.Length);
				if(socket.LocalEndPoint != null)
					addressBytes = ((IPEndPoint)socket.LocalEndPoint).Address.GetAddressBytes();
				else
					addressBytes = localAddress.GetAddressBytes();
				Array.Copy(addressBytes, 0, pseudoHeader, 16, addressBytes.Length);
				DeviceInfoCodec.WriteInt32(data.Length, pseudoHeader, 32);
				DeviceInfoCodec.WriteInt32(58, pseudoHeader, 36);
				
				ushort computedChecksum = ComputeChecksum(data, 0, data.Length, pseudoHeader);
				 
				RaiseDataIn(type, code, payload, (receivedChecksum == computedChecksum), sourceAddress, 0);
				
				return;
			}
			
			int messageLength = data.Length - 20;
			
			if(messageLength <= 0) {
				return;
			}
			
			if(messageLength < 8) {
				AtomException error = new AtomException(MessageTooShortError, "Message too short.");
				RaiseError(error.GetCode(), error.GetErrorText());
				return;
			}

			// Offset 22 is the checksum field of an ICMP header that follows a 20-byte IP header.
			ushort checksum = BitConverter.ToUInt16(data, 22);
			Array.Copy(BitConverter.GetBytes((ushort)0), 0, data, 22, 2);

			// The checksum covers only the ICMP part; for example, a 48-byte datagram gives a
			// 28-byte message, and its 24-byte body is delivered.
			ushort expectedChecksum = ComputeChecksum(data, 20, messageLength, null);
			
			int icmpMessageType = data[20];
			int icmpMessageCode = data[21];
			int icmpHeaderSize = 4;
			byte[] body = new byte[messageLength - icmpHeaderSize];
			Array.Copy(data, 20 + icmpHeaderSize, body, 0, body.Length);

			RaiseDataIn(icmpMessageType, icmpMessageCode, body, (checksum == expectedChecksum), sourceAddress, 0);
		}

		public virtual void RaiseDataIn(int type, int code, byte[] data, bool checksumValid, string sourceAddress, long elapsedMilliseconds)
		{
			// Events fire only when dataInHandler is null. The elapsed time is accepted but not
			// passed on to the events.
			if(events != null && dataInHandler == null) {
				events.FireDataIn(type, code, data, checksumValid ? 1 : 0, sourceAddress);
			}
		}
		public override void RaiseError(int code, string description)
		{
			if(events != null) {
				events.FireError(code, description);
			}
		}
	}
	
	/// <summary>
	/// Carries one native send between SendViaIcmpDll and IcmpSendWorker. The caller fills the
	/// payload, options and buffer; the worker fills ReplyCount, Error, ElapsedMilliseconds and
	/// IsCompleted.
	/// </summary>
	internal class SendRequest
	{
		//constructors
		public SendRequest() {}
		
		/// <summary>
		/// Polled by the waiting caller and set in the worker's finally block.
		/// </summary>
		public bool IsCompleted;
		public int ReplyCount;
		public NativeMethods.SendOptions Options;
		/// <summary>
		/// Allocated by the caller before the send and freed by the caller after reading the
		/// replies.
		/// </summary>
		public nint ReplyBuffer = IntPtr.Zero;
		public int BufferSize;
		public byte[] Payload = new byte[0]; 
		public Exception Error;
		public long ElapsedMilliseconds;
	}
}
