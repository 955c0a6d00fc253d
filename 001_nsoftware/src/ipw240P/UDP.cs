/*
 * Sends and receives ICMP messages and looks up host and network information. eMM builds each ICMP
 * packet with its checksum and sends it over a raw socket, fragmenting it through eMr when xme is
 * set. When the ICMP or IPHLP DLL setting is on, eMM instead hands the payload to native echo
 * calls in eeu, and every reply becomes a data-in event. Incoming raw packets are parsed and
 * checksum-checked in Bv before they reach jI. eMV caches network parameters and adapters from eeu
 * and resolves names on background threads, tracked in a bounded request list guarded by xtx. Both
 * classes pass configuration strings through WB and forward events only to an owner of the
 * expected type.
 */
using System;
using System.Net.Sockets;
using System.Net;
using System.Collections;
using System.Threading;
using nsoftware.Sys.Internal.Public;

namespace ipw240P
{
	/// <summary>
	/// Adds nothing to eMM beyond a sealed type built with both owner and context.
	/// </summary>
	internal sealed class eMd : eMM
	{
		public eMd(object owner, object context) : base(owner, context)
		{
		}
	}
	/// <summary>
	/// Holds the ICMP message state: type and code for outgoing packets, the choice between raw
	/// sockets and the two native echo paths, the native handle for those paths, and socket options
	/// that xr reapplies once a socket exists.
	/// </summary>
	internal class eMM : eMN
	{
		private byte icmpType = 0;
		private byte icmpCode = 0;
		private bool useIcmpDll = false;
		private bool useIphlpDll = false;
		/// <summary>
		/// Opened in xv and closed in xH, and only while one of the two DLL modes is on; zero means
		/// no handle is open.
		/// </summary>
		private IntPtr icmpHandle = System.IntPtr.Zero;
		/// <summary>
		/// Cleared by DT before sending and set by Bv, which may run on another thread; DT's wait
		/// loop ends when it turns true.
		/// </summary>
		private bool replyReceived = false;
		private int multicastTtl = 0;
		private bool useThreads = true;
		/// <summary>
		/// -1 means no ReceiveAll mode is requested, so rK skips the socket call whenever xr
		/// reapplies it.
		/// </summary>
		private int receiveAllMode = -1;
		
		/// <summary>
		/// When true, q pads an odd packet length to even before the checksum; for a 5-byte
		/// payload, 5 + 4 = 9 becomes 10.
		/// </summary>
		protected bool L = true;
		private eML component = null;
		public eMM(object owner, object context) : base(context)
		{
			// The owner is kept only when it is an eML, and all events are dropped when it isn't.
			if(owner is eML)component = (eML)owner;
		}
		/// <summary>
		/// Returns every field to its initial value, so that a reused object starts with raw-socket
		/// mode, threads on and no ReceiveAll mode.
		/// </summary>
		public override void Tf()
		{
			Wp(0);
			icmpType = 0;
			icmpCode = 0;
			useIcmpDll = false;
			useIphlpDll = false;
			icmpHandle = System.IntPtr.Zero;
			replyReceived = false;
			multicastTtl = 0;
			this.useThreads = true;
			receiveAllMode = -1;
		}
		protected bool i()
		{
			return useIcmpDll;
		}
		/// <summary>
		/// Turning either DLL mode on also calls Wp(60), the same call Tf makes with 0.
		/// </summary>
		protected void ra(bool value)
		{
			useIcmpDll = value;
			if(useIcmpDll)Wp(60);
		}
		protected bool o()
		{
			return useIphlpDll;
		}
		protected void rI(bool value)
		{
			useIphlpDll = value;
			if(useIphlpDll)Wp(60);
		}
		internal int J()
		{
			return receiveAllMode;
		}
		/// <summary>
		/// Stores the mode even when no socket exists yet, so that xr can apply it after the socket
		/// opens. Only modes 0 to 3 reach the socket, as a 4-byte buffer whose first byte is the
		/// mode; any failure comes back as error 202.
		/// </summary>
		internal void rK(int mode)
		{
			try
			{
				if(xmi != null && mode >= 0 && mode <= 3)
				{
					int result = xmi.IOControl(IOControlCode.ReceiveAll, new byte[]{(byte)mode,0,0,0}, euP.xtg);
				}
				receiveAllMode = mode;
			}
			catch(Exception ex)
			{
				string message = "Could not set ReceiveAll: " + euS.R(ex);
				throw new euS(202, message);
			}
		}
		/// <summary>
		/// Timeout passed to the native echo calls: the value of ((MQM)this).b() multiplied by M.
		/// </summary>
		protected virtual int xW()
		{
			return ((MQM)this).b() * M;
		}
		/// <summary>
		/// Walks a chain of configuration names. When config.h() is true, the current value comes
		/// back as text. Otherwise the value from config.J() or config.P() is applied, and "" is
		/// returned. Names that need the native paths throw 702 when euP.X() is false, and
		/// unmatched names go to the base class.
		/// </summary>
		protected internal override string WB(euk config)
		{
			if(config.P(""))
			{
				if(config.h())
				{
					return i().ToString();
				}
				else
				{
					if(!euP.X() && config.J())throw new euS(702, "UseICMPDLL is not supported on this operating system.");
					this.ra(config.J());
				}
			}
			else
			{
				if(config.P(""))
				{
					if(config.h())
					{
						return o().ToString();
					}
					else
					{
						if(!euP.X() && config.J())throw new euS(702, "UseIPHLPDLL is not supported on this operating system.");
						this.rI(config.J());
					}
				}
				else
				{
					// Both timeout names read and write the same value through Wp and
					// ((MQM)this).b().
					if(config.P("IcmpDllTimeout") || config.P("IphlpDllTimeout"))
					{
						if(config.h())
						{
							return ((MQM)this).b().ToString();
						}
						else
						{
							if(!euP.X())throw new euS(702, config.m() + " is not supported on this operating system.");
							Wp(config.P());
						}
					}
					else
					{
						if(config.P("MaxMessageSize"))
						{
							if(config.h())
							{
								return V().ToString();
							}
							else
							{
								aj(config.P());
							}
						}
						else
						{
							if(config.P("MulticastTTL"))
							{
								if(config.h())
								{
									return GetMulticastTtl().ToString();
								}
								else
								{
									this.SetMulticastTtl(config.P());
								}
							}
							else
							{
								if(config.P("UseThreads"))
								{
									if(config.h())
									{
										return this.useThreads.ToString();
									}
									else
									{
										this.useThreads = config.J();
									}
								}
								else
								{
									if(config.P("ReceiveAllMode"))
									{
										if(config.h())
										{
											return this.J().ToString();
										}
										else
										{
											if(!euP.X())throw new euS(702, "ReceiveAllMode is not supported on this operating system.");
											rK(config.P());
										}
									}
									else
									{
										if(config.P("UseConnection"))
										{
											if(config.h())
											{
												return b().ToString();
											}
											else
											{
												// This branch returns "" itself rather than falling
												// through to the common return at the end.
												n(config.J());
												return "";
											}
										}
										else
										{
											return base.WB(config);
										}
									}
								}
							}
						}
					}
				}
			}
			return "";
		}
		/// <summary>
		/// Computes a 16-bit one's-complement checksum over the optional pseudo-header followed by
		/// the data. Words are read in BitConverter's platform order, and the result is written
		/// back with GetBytes in that same order, so the bytes land in the positions the sum
		/// expects.
		/// </summary>
		private ushort Checksum(byte[] data, int offset, int length, byte[] pseudoHeader)
		{
			// One word per byte pair plus one for an odd last byte; 5 bytes give 2 + 1 = 3 words,
			// and a 40-byte pseudo-header adds 20 more.
			int wordCount = length/2 + length%2;
			ushort[] words = new ushort[wordCount];
			int index = 0;
			int headerLength = 0;
			if(pseudoHeader != null)
			{
				headerLength = pseudoHeader.Length;
				words = new ushort[wordCount + pseudoHeader.Length/2];
				int headerOffset = 0;
				for(; index < headerLength / 2; index++)
				{
					words[index] = System.BitConverter.ToUInt16(pseudoHeader,headerOffset);
					headerOffset += 2;
				}
			}
			int dataOffset = 0;
			// The index goes on from where the pseudo-header loop stopped, so data words follow
			// header words in one array.
			for(; index < headerLength/2 + length/2; index++)
			{
				words[index] = System.BitConverter.ToUInt16(data, dataOffset + offset);
				dataOffset += 2;
			}
			if(dataOffset < length)
			{
				// An odd last byte is paired with a zero byte to fill the final word.
				words[index] = System.BitConverter.ToUInt16(new byte[]{data[dataOffset + offset], 0}, 0);
			}
			int sum = 0;
			for(int k = 0; k < words.Length; k++)
			{
				sum += System.Convert.ToInt32(words[k]);
			}
			// Two folds add the carries back into the low 16 bits. For example, 0x1FFFE becomes 1
			// + 0xFFFE = 0xFFFF, and the complement is then 0x0000.
			sum = (sum >> 16) + (sum & 0xffff);
			sum += sum >> 16;
			return (ushort)~sum;
		}
		internal void rL(int value)
		{
			// Only the low byte of the value is kept, since it goes straight into byte 0 of each
			// packet.
			icmpType = (byte)value;
		}
		internal int c()
		{
			return icmpType;
		}
		internal void rZ(int value)
		{
			icmpCode = (byte)value;
		}
		internal int w()
		{
			return icmpCode;
		}
		protected override SocketType xS()
		{
			return SocketType.Raw;
		}
		/// <summary>
		/// xlu selects IPv6 here and across the class: the protocol, the pseudo-header, the native
		/// calls and the reply layout all follow it.
		/// </summary>
		protected override ProtocolType xO()
		{
			if(xlu)
			{
				return ProtocolType.IcmpV6;
			}
			else return ProtocolType.Icmp;
		}
		/// <summary>
		/// Builds the remote endpoint only once, resolving the host first when xmq is set; error
		/// 102 is thrown if no address results.
		/// </summary>
		protected override void xx()
		{
			if(xmm == null)
			{
				if(xmq)
				{
					LV(Sc());
				}
				if(xml == null)
				{
					throw new euS(102, "The RemoteHost address is invalid.");
				}
				xmm = new IPEndPoint(xml, XV());
			}
		}
		/// <summary>
		/// In a DLL mode no socket is made: IPHLP opens a handle for the current address family,
		/// and the ICMP DLL uses one call for both. In raw mode, xme is set before the base opens
		/// the socket, so q knows whether to fragment.
		/// </summary>
		protected override void xv()
		{
			if(i() || o())
			{
				if(icmpHandle == System.IntPtr.Zero)
				{
					if(o())
					{
						if(xlu)
						{
							icmpHandle = eeu.vM();
						}
						else
						{
							icmpHandle = eeu.vj();
						}
					}
					else
					{
						icmpHandle = eeu.vU();
					}
				}
				if(icmpHandle == System.IntPtr.Zero)
				{
					string message = "Can't create ICMP handle: " + eeu.vN();
					throw new euS(0, message);
				}
			}
			else
			{
				xme = xmb > 0 || xma > 0;
				base.xv();
			}
		}
		/// <summary>
		/// Closes the handle with the call that matches the mode that opened it, then zeroes it
		/// either way so that xv will open a new one.
		/// </summary>
		protected override void xH()
		{
			if(i() || o())
			{
				if(icmpHandle != System.IntPtr.Zero)
				{
					if(o())
					{
						eeu.X(icmpHandle);
					}
					else
					{
						eeu.g(icmpHandle);
					}
				}
				icmpHandle = System.IntPtr.Zero;
			}
			else
			{
				base.xH();
			}
		}
		/// <summary>
		/// Sends one message and, in raw mode when ((MQM)this).b() is positive, blocks on TQ until
		/// a reply arrives or OK() turns false. Null or empty input does nothing.
		/// </summary>
		public override void DT(byte[] buffer, int offset, int length)
		{
			if(buffer == null || length == 0)return;
			lock(xtx)
			{
				replyReceived = false;
				bool waitForReply = ((MQM)this).b() > 0 && !i() && !o();
				if(waitForReply)e();
				q(buffer, offset, length);
				while(waitForReply && OK() && !replyReceived)
				{
					TQ();
				}
			}
		}
		/// <summary>
		/// In raw mode, builds a packet of a 4-byte header (type, code, checksum) followed by the
		/// payload. The checksum is computed with its field zeroed, then stored. DLL modes go to
		/// SendEcho, and IPv6 there requires IPHLP.
		/// </summary>
		internal void q(byte[] buffer, int offset, int length)
		{
			if(buffer == null || length == 0)return;
			lock(xtx)
			{
				if(i() || o())
				{
					if(xlu && !o())
					{
						throw new euS(702, "IPv6 is not supported when the UseICMPDLL configuration is set to true. Please set UseIPHLPDLL instead.");
					}
					SendEcho(buffer, offset, length);
				}
				else
				{
					if(!OK())
					{
						throw new euS(109, "Control must be Active for this operation.");
					}
					// The limit is z(), the stored total, rather than V(), which is the limit
					// SendEcho uses.
					if(length > this.z())
					{
						throw new euS(118, "Message can't be longer than MaxMessageSize.");
					}
					byte[] pseudoHeader = null;
					int packetLength = length + 4;
					if(L && packetLength % 2 == 1)
					{
						packetLength++;
					}
					byte[] packet = new byte[packetLength];
					if(xlu)
					{
						// Pseudo-header layout: local address at 0, remote address at 16, and
						// values written at 32 (packet length) and 36 (58, the ICMPv6 protocol
						// value). Its checksum then covers the addresses as well as the message.
						pseudoHeader = new byte[40];
						byte[] addressBytes = null;
						// Uses the socket's bound address when there is one, and falls back to xmj
						// before binding.
						if(xmi.LocalEndPoint != null)
						{
							IPEndPoint localEndPoint = (IPEndPoint)xmi.LocalEndPoint;
							addressBytes = localEndPoint.Address.GetAddressBytes();
						}
						else
						{
							addressBytes = xmj.GetAddressBytes();
						}
						System.Array.Copy((Array)addressBytes, 0, (Array)pseudoHeader, 0, addressBytes.Length);
						addressBytes = xml.GetAddressBytes();
						System.Array.Copy((Array)addressBytes, 0, (Array)pseudoHeader, 16, addressBytes.Length);
						euT.Sr(packet.Length, pseudoHeader, 32);
						euT.Sr(58, pseudoHeader, 36);
					}
					packet[0] = icmpType;
					packet[1] = icmpCode;
					// Zeroes the checksum field so the sum is taken without it.
					System.Array.Copy((Array)System.BitConverter.GetBytes(0), 0, (Array)packet, 2, 2);
					System.Array.Copy((Array)buffer, offset, (Array)packet, 4, length);
					ushort checksum = Checksum(packet, 0, packet.Length, pseudoHeader);
					byte[] checksumBytes = System.BitConverter.GetBytes(checksum);
					System.Array.Copy((Array)checksumBytes, 0, (Array)packet, 2, 2);
					if(!xme)
					{
						base.DT(packet, 0, packet.Length);
					}
					else
					{
						byte[] localAddress = ((IPEndPoint)xmi.LocalEndPoint).Address.GetAddressBytes();
						byte[] remoteAddress = ((IPEndPoint)xmi.RemoteEndPoint).Address.GetAddressBytes();
						// eMr hands back the next fragment from each g() call and null when none
						// are left.
						eMr fragmenter = new eMr(packet, xmb, xly, xG(), (byte)(int)xO(), localAddress, remoteAddress);
						while(true)
						{
							byte[] fragment = fragmenter.g();
							if(fragment == null)
							{
								break;
							}
							base.DT(fragment, 0, fragment.Length);
						}
					}
				}
			}
		}
		/// <summary>
		/// Sends the payload through the native echo call and raises one jI event for each reply
		/// record. Checks run in this order: the remote address (resolved through LV when xmq is
		/// set), then the open handle, then the payload against V().
		/// </summary>
		private void SendEcho(byte[] buffer, int offset, int length)
		{
			EchoTask task = new EchoTask();
			task.Owner = this;
			if(xml == null)
			{
				if(xmq)
				{
					LV(Sc());
				}
				if(xml == null)
				{
					throw new euS(102, "The RemoteHost address is invalid.");
				}
			}
			if(icmpHandle == System.IntPtr.Zero)
			{
				throw new euS(109, "Control must be Active for this operation.");
			}
			if(length > V())
			{
				throw new euS(118, "Message can't be longer than MaxMessageSize.");
			}
			task.State = new eMe();
			task.State.Data = euT.V(buffer, offset, length);
			task.State.Options = default(eeu.VBH);
			// Uses the TTL from xG, or 255 when that is zero or less.
			task.State.Options.O = (byte)(xG() > 0 ? xG() : 255);
			task.State.Options.k = icmpType;
			task.State.Options.B = 0;
			task.State.Options.e = 0;
			task.State.Options.V = System.IntPtr.Zero;
			if(!uxx)
			{
				e();
			}
			task.State.ReplySize = V();
			// The native buffer holds V() bytes. It is freed by eeu.m at the end of the reply
			// loop.
			task.State.ReplyBuffer = eeu.Y(task.State.ReplySize);
			task.State.Done = false;
			// With threads, a background thread runs EchoWorker while this thread pumps TQ until
			// Done is set. Without them, the call blocks inline.
			if(useThreads)
			{
				lock(xtx)
				{
					new System.Threading.Thread(new System.Threading.ThreadStart(task.Run)).Start();
					while(!task.State.Done)
					{
						TQ();
					}
					gf();
				}
			}
			else
			{
				EchoWorker(task.State);
			}
			if(task.State.Error != null)
			{
				throw task.State.Error;
			}
			// Walks the reply records in the native buffer by moving an address forward by each
			// record's size.
			long replyAddress = (long)task.State.ReplyBuffer;
			long replySize = eeu.vp();
			for(int j = 0; j < task.State.ReplyCount; j++, replyAddress += replySize)
			{
				int status;
				IntPtr replyData;
				int replyDataLength;
				System.Net.IPAddress replyFrom;
				if(xlu)
				{
					eeu.Vek reply6 = eeu.s((IntPtr)replyAddress);
					status = (int)reply6.O;
					// An IPv6 record is read as 36 header bytes followed by data of the sent
					// length, so the next record starts 36 + length bytes on.
					replyData = new IntPtr(replyAddress + 36);
					replyDataLength = length;
					replySize = 36 + replyDataLength;
					replyFrom = new System.Net.IPAddress(reply6.R.xpd);
				}
				else
				{
					eeu.VBS reply = eeu.V((IntPtr)replyAddress);
					status = reply.S;
					replyData = reply.b;
					replyDataLength = reply.Q;
					replySize = eeu.vp();
					replyFrom = new System.Net.IPAddress((long)(uint)reply.V);
				}
				int messageType = 0;
				// Maps native status values to the type reported in the event: one group to 3,
				// another to 11, and anything else to 0. Status 11010 ends the walk without firing
				// an event.
				switch(status)
				{
					case 11002:
					case 11003:
					case 11004:
					case 11005:
						messageType = 3;
						break;
					case 11010:
						return;
					case 11013:
					case 11014:
						messageType = 11;
						break;
					default:
						break;
				}
				byte[] replyBytes = eeu.h(replyData, replyDataLength);
				WD(replyBytes.Length);
				// Replies from the native path carry code 0 and are reported with checksum
				// invalid, along with the time measured by EchoWorker.
				jI(messageType, 0, replyBytes, false, replyFrom.ToString(), task.State.ElapsedMs);
			}
			eeu.m(ref task.State.ReplyBuffer);
		}
		/// <summary>
		/// Runs one native echo call and fills the shared eMe, then sets Done so the waiting
		/// SendEcho goes on. It picks IPHLP for IPv6, IPHLP for IPv4, or the ICMP DLL call.
		/// </summary>
		private void EchoWorker(object state)
		{
			eMe request = (eMe)state;
			if(request == null)return;
			request.Done = false;
			request.ReplyCount = 0;
			request.Error = null;
			eeu.vy();
			System.Diagnostics.Stopwatch timer = new System.Diagnostics.Stopwatch();
			timer.Start();
			try
			{
				lock(xtx)
				{
					if(o())
					{
						if(xlu)
						{
							// The source address is xmj when it is IPv6, and otherwise 16 zero
							// bytes.
							eeu.VBZ source = xmj.AddressFamily == System.Net.Sockets.AddressFamily.InterNetworkV6 ? new eeu.VBZ(0, 0u, xmj.GetAddressBytes(), 0u) : new eeu.VBZ(0, 0u, new byte[16], 0u);
							eeu.VBZ destination = new eeu.VBZ(0, 0u, xml.GetAddressBytes(), 0u);
							request.ReplyCount = eeu.R(icmpHandle, System.IntPtr.Zero, System.IntPtr.Zero, System.IntPtr.Zero, ref source, ref destination, request.Data, (short)request.Data.Length, ref request.Options, request.ReplyBuffer, request.ReplySize, xW());
						}
						else
						{
							request.ReplyCount = eeu.u(icmpHandle, (int)xml.Address, request.Data, (short)request.Data.Length, ref request.Options, request.ReplyBuffer, request.ReplySize, xW());
						}
					}
					else
					{
						request.ReplyCount = eeu.R(icmpHandle, (int)xml.Address, request.Data, (short)request.Data.Length, ref request.Options, request.ReplyBuffer, request.ReplySize, xW());
					}
					timer.Stop();
					request.ElapsedMs = timer.ElapsedMilliseconds;
				}
			}
			catch(Exception ex)
			{
				request.Error = ex;
			}
			finally
			{
				timer.Stop();
				request.Done = true;
				// When the call returned no replies, the native error code replaces any caught
				// exception: 11010 becomes error 201 "Timeout.", and anything else becomes 700
				// with eeu.vN()'s text.
				if(request.ReplyCount == 0)
				{
					int errorCode = eeu.vB();
					if(errorCode == 11010)
					{
						request.Error = new euS(201, "Timeout.");
					}
					else
					{
						request.Error = new euS(700, eeu.vN());
					}
				}
			}
		}
		/// <summary>
		/// Stores 20 bytes more than the requested size, and V subtracts them again. For example,
		/// 70000 is clamped to 65516 and stored as 65536, so V returns 65516.
		/// </summary>
		internal void aj(int size)
		{
			if(size > 65516)size = 65516;
			c(size + 20);
		}
		internal int V()
		{
			return this.z() - 20;
		}
		/// <summary>
		/// Refreshes xlx from the socket when one exists; a failed read keeps the cached value.
		/// </summary>
		internal override int xG()
		{
			if(xmi != null)
			{
				try
				{
					xlx = (int)xmi.GetSocketOption(xlu ? SocketOptionLevel.IPv6 : SocketOptionLevel.IP, SocketOptionName.ReuseAddress);
				}
				catch { }
			}
			return xlx;
		}
		/// <summary>
		/// A TTL of zero or less is stored as 255, and that stored value is what is set on the
		/// socket.
		/// </summary>
		internal override void rr(int ttl)
		{
			xlx = ttl > 0 ? ttl : 255;
			if(xmi != null && xlx != 0)
			{
				try
				{
					xmi.SetSocketOption(xlu ? SocketOptionLevel.IPv6 : SocketOptionLevel.IP, SocketOptionName.ReuseAddress, xlx);
				}
				catch(Exception ex)
				{
					throw new euS(700, "Could not set TimeToLive [" + ex.ToString() + "].");
				}
			}
		}
		private int GetMulticastTtl()
		{
			if(xmi != null)
			{
				try
				{
					multicastTtl = (int)xmi.GetSocketOption(xlu ? SocketOptionLevel.IPv6 : SocketOptionLevel.IP, SocketOptionName.MulticastTimeToLive);
				}
				catch { }
			}
			return multicastTtl;
		}
		/// <summary>
		/// The cache holds 1 for a TTL of zero or less, but the socket gets the value as passed and
		/// is skipped when it is 0.
		/// </summary>
		private void SetMulticastTtl(int ttl)
		{
			multicastTtl = ttl > 0 ? ttl : 1;
			if(xmi != null && ttl != 0)
			{
				try
				{
					xmi.SetSocketOption(xlu ? SocketOptionLevel.IPv6 : SocketOptionLevel.IP, SocketOptionName.MulticastTimeToLive, ttl);
				}
				catch(Exception ex)
				{
					throw new euS(700, "Could not set Multicast TimeToLive [" + ex.ToString() + "].");
				}
			}
		}
		/// <summary>
		/// Reapplies the cached ReceiveAll mode and multicast TTL to the new socket. If that fails,
		/// the cache is reloaded from the socket, and base.xr still runs.
		/// </summary>
		protected override void xr()
		{
			try
			{
				rK(receiveAllMode);
				SetMulticastTtl(multicastTtl);
			}
			catch
			{
				multicastTtl = GetMulticastTtl();
			}
			base.xr();
		}
		/// <summary>
		/// Parses a received packet and marks that a reply came. IPv6 packets start at the ICMP
		/// header, while IPv4 packets are taken to carry a 20-byte IP header first. The checksum
		/// field is zeroed and the sum recomputed, so the event can report whether the two match.
		/// </summary>
		public override void Bv(byte[] packet, string remoteAddress, int length)
		{
			replyReceived = true;
			if(xlu)
			{
				int type = packet[0];
				int code = packet[1];
				int headerLength = 4;
				byte[] payload = new byte[packet.Length - headerLength];
				System.Array.Copy((Array)packet, headerLength, (Array)payload, 0, payload.Length);
				ushort receivedChecksum = System.BitConverter.ToUInt16(packet, 2);
				System.Array.Copy((Array)System.BitConverter.GetBytes(0), 0, (Array)packet, 2, 2);
				// For a received packet the roles swap: the remote address is the source at 0 and
				// the local address the destination at 16.
				byte[] pseudoHeader = new byte[16 + 8 + 16];
				byte[] addressBytes = System.Net.IPAddress.Parse(remoteAddress).GetAddressBytes();
				System.Array.Copy((Array)addressBytes, 0, (Array)pseudoHeader, 0, addressBytes.Length);
				if(xmi.LocalEndPoint != null)
				{
					IPEndPoint localEndPoint = (IPEndPoint)xmi.LocalEndPoint;
					addressBytes = localEndPoint.Address.GetAddressBytes();
				}
				else
				{
					addressBytes = xmj.GetAddressBytes();
				}
				System.Array.Copy((Array)addressBytes, 0, (Array)pseudoHeader, 16, addressBytes.Length);
				euT.Sr(packet.Length, pseudoHeader, 32);
				euT.Sr(58, pseudoHeader, 36);
				ushort computedChecksum = Checksum(packet, 0, packet.Length, pseudoHeader);
				jI(type, code, payload, receivedChecksum == computedChecksum, remoteAddress, 0);
			}
			else
			{
				// With the 20-byte IP header removed, an empty remainder is ignored and 1 to 7
				// bytes raise error 119; 8 or more are decoded.
				int icmpLength = packet.Length - 20;
				if(icmpLength <= 0)return;
				if(icmpLength < 8)
				{
					euS error = new euS(119, "Message too short.");
					FireError(error.b(), error.X());
				}
				else
				{
					ushort receivedChecksum = System.BitConverter.ToUInt16(packet, 20 + 2);
					System.Array.Copy((Array)System.BitConverter.GetBytes(0), 0, (Array)packet, 20 + 2, 2);
					ushort computedChecksum = Checksum(packet, 20, icmpLength, null);
					int type = packet[20];
					int code = packet[21];
					int headerLength = 4;
					byte[] payload = new byte[icmpLength - headerLength];
					System.Array.Copy((Array)packet, 20 + headerLength, (Array)payload, 0, payload.Length);
					jI(type, code, payload, receivedChecksum == computedChecksum, remoteAddress, 0);
				}
			}
		}
		/// <summary>
		/// Raises DataIn only when an eML owner exists and xtt is null; the checksum result is
		/// passed as 1 or 0.
		/// </summary>
		public virtual void jI(int type, int code, byte[] data, bool checksumValid, string remoteAddress, long elapsed)
		{
			if(component != null && xtt == null)
			{
				component.FireDataIn(type, code, data, checksumValid ? 1 : 0, remoteAddress);
			}
		}
		public override void FireError(int code, string description)
		{
			if(component != null)
			{
				component.FireError(code, description);
			}
		}
		/// <summary>
		/// Carries the owner and the shared state into a background thread, so that thread can call
		/// the private EchoWorker.
		/// </summary>
		private sealed class EchoTask
		{
			public eMM Owner;
			public eMe State;
			internal void Run()
			{
				System.Threading.Thread.CurrentThread.IsBackground = true;
				Owner.EchoWorker(State);
			}
		}
	}
	/// <summary>
	/// Shared between SendEcho and EchoWorker: the worker fills ReplyCount, Error and ElapsedMs,
	/// and sets Done for the waiting thread.
	/// </summary>
	internal sealed class eMe
	{
		public eeu.VBH Options;
		public bool Done = false;
		public int ReplyCount = 0;
		public byte[] Data = new byte[0];
		public IntPtr ReplyBuffer = System.IntPtr.Zero;
		public int ReplySize = 0;
		public Exception Error = null;
		public long ElapsedMs = 0;
	}
	/// <summary>
	/// Supplies network parameters, adapter details, service lookups, DNS cache calls and name
	/// resolution. The adapter list and the network parameters load lazily and are cached until tj
	/// reloads them.
	/// </summary>
	internal sealed class eMV : MQM
	{
		/// <summary>
		/// Goes up once per queued request and gives each its Id. It never resets, so Ids stay
		/// unique for this object.
		/// </summary>
		private int requestCount = 0;
		private int maxRequests = 1000;
		private System.Collections.ArrayList requests = new System.Collections.ArrayList();
		
		protected string hostName = "";
		protected string hostAddress = "";
		protected string hostAliases = "";
		protected string otherAddresses = "";
		private string arpAddress = "";
		private string serviceAliases = "";
		private string serviceName = "";
		private string serviceProtocol = "";
		private int servicePort = 0;
		private eea networkParams = null;
		private int adapterIndex = 0;
		private eeF adapter = null;
		private eaa adapters = new eaa();
		private Mcr component = null;
		/// <summary>
		/// Starts true on OS major versions 5 and below and on WinCE; it decides which native
		/// adapter call tj uses.
		/// </summary>
		private bool useOldApi = Environment.OSVersion.Version.Major <= 5 || Environment.OSVersion.Platform == System.PlatformID.WinCE;
		/// <summary>
		/// Loads adapters at once when euP.g() is false and euP.X() is true. Any euS thrown while
		/// loading is swallowed, so construction still succeeds.
		/// </summary>
		internal eMV(object owner, object context) : base(context)
		{
			if(owner is Mcr)
			{
				component = (Mcr)owner;
			}
			try
			{
				if(!euP.g() && euP.X())
				{
					tZ();
				}
			}
			catch(euS) { }
		}
		/// <summary>
		/// When config.h() is true, a setting is read; otherwise it is written. Setting UseOldAPI
		/// reloads the adapters with the new choice. The three DAD-state names can only be read,
		/// and writing them goes to the base class.
		/// </summary>
		protected internal override string WB(euk config)
		{
			if(config.P("MaxRequests"))
			{
				if(config.h())
				{
					return YY().ToString();
				}
				else
				{
					o(config.P());
				}
			}
			else
			{
				if(config.P("UseOldAPI"))
				{
					if(config.h())
					{
						return useOldApi.ToString();
					}
					else
					{
						useOldApi = config.J();
						tj();
					}
				}
				else
				{
					if(config.P("ARPAddress"))
					{
						if(config.h())
						{
							return arpAddress;
						}
						else
						{
							arpAddress = config.g();
						}
					}
					else
					{
						if(config.P("AdapterDadState") && config.h())
						{
							return GetAdapter().G;
						}
						if(config.P("AdapterIPv6DadState") && config.h())
						{
							return GetAdapter().d;
						}
						if(config.P("AdapterOtherDadStates") && config.h())
						{
							return GetAdapter().c;
						}
						return base.WB(config);
					}
				}
			}
			return "";
		}
		public bool h()
		{
			return GetNetworkParams().C;
		}
		public bool t()
		{
			return GetNetworkParams().xpe;
		}
		public string Y()
		{
			return GetNetworkParams().L;
		}
		public string g()
		{
			return GetNetworkParams().S;
		}
		/// <summary>
		/// Maps the node type values 1, 2, 4 and 8 to names. Any other value, 3 included, gives
		/// "OTHER (n)".
		/// </summary>
		public string i()
		{
			switch(GetNetworkParams().b)
			{
				case 1:
					return "BROADCAST";
				case 2:
					return "PEERTOPEER";
				case 4:
					return "MIXED";
				case 8:
					return "HYBRID";
				case 3:
					break;
			}
			return "OTHER (" + this.networkParams.b + ")";
		}
		public string m()
		{
			return GetNetworkParams().X;
		}
		public string s()
		{
			return GetNetworkParams().y;
		}
		public bool b()
		{
			return GetNetworkParams().J;
		}
		/// <summary>
		/// Gives the adapter count and throws 702 when euP.X() is false.
		/// </summary>
		public int R()
		{
			if(!euP.X())
			{
				throw new euS(702, "Functionality not available on " + euW.Y() + ".");
			}
			return adapters.F();
		}
		/// <summary>
		/// Selects the adapter at the index and throws 310 outside 0 to count - 1, so the accessors
		/// below read that entry.
		/// </summary>
		public void i(int index)
		{
			if(index < 0 || index >= adapters.F())
			{
				throw new euS(310, "Adapter index out of range.");
			}
			adapterIndex = index;
			adapter = (eeF)adapters.ay(index);
		}
		public int V()
		{
			return adapterIndex;
		}
		public string e()
		{
			return GetAdapter().y;
		}
		public string th()
		{
			return GetAdapter().V;
		}
		public string tt()
		{
			return GetAdapter().S;
		}
		public string tY()
		{
			return GetAdapter().xpf;
		}
		public int tg()
		{
			return GetAdapter().s;
		}
		public bool ti()
		{
			return GetAdapter().xpg;
		}
		public string tm()
		{
			return GetAdapter().T;
		}
		public string ts()
		{
			return GetAdapter().L;
		}
		public string tK()
		{
			return GetAdapter().k;
		}
		public string tQ()
		{
			return GetAdapter().j;
		}
		public string tb()
		{
			return GetAdapter().q;
		}
		public string tN()
		{
			return GetAdapter().H;
		}
		public string tx()
		{
			return GetAdapter().r;
		}
		public bool tR()
		{
			return GetAdapter().C;
		}
		public string tf()
		{
			return GetAdapter().P;
		}
		public string tV()
		{
			return GetAdapter().M;
		}
		public string ta()
		{
			return GetAdapter().W.ToString();
		}
		public string tL()
		{
			return GetAdapter().n.ToString();
		}
		public string tW()
		{
			return GetAdapter().O;
		}
		public int tD()
		{
			return GetAdapter().R;
		}
		public string te()
		{
			return GetAdapter().U;
		}
		public string tC()
		{
			try
			{
				string address = ts();
				string mask = tb();
				if(euT.JD(address) || euT.JD(mask)) return "";
				string[] addressParts = euT.h(address, ".", true, false);
				string[] maskParts = euT.h(mask, ".", true, false);
				if(addressParts.Length != 4 || maskParts.Length != 4) return "";
				int[] broadcast = new int[4];
				int[] maskBytes = new int[4];
				for(int j = 0; j < 4; j++)
				{
					broadcast[j] = int.Parse(addressParts[j]);
					maskBytes[j] = int.Parse(maskParts[j]);
					broadcast[j] = broadcast[j] | (255 - maskBytes[j]);
				}
				return string.Format("{0}.{1}.{2}.{3}", broadcast[0], broadcast[1], broadcast[2], broadcast[3]);
			}
			catch(Exception)
			{
				return "";
			}
		}
		private eeF GetAdapter()
		{
			if(adapter == null)
			{
				tj();
			}
			return adapter;
		}
		/// <summary>
		/// Throws 702 when euP.g() is true or euP.X() is false; otherwise it loads the parameters
		/// once and caches them.
		/// </summary>
		private eea GetNetworkParams()
		{
			if(euP.g())
			{
				string message = "This functionality is not available on Mono.";
				throw new euS(702, message);
			}
			if(!euP.X())
			{
				throw new euS(702, "Functionality not available on " + euW.Y() + ".");
			}
			if(networkParams == null)
			{
				networkParams = eeu.vQ();
			}
			return networkParams;
		}
		/// <summary>
		/// Empties the list and resets the index before the platform checks, so a failed reload
		/// leaves no adapters. A successful one selects entry 0, which throws 310 when no adapters
		/// are found.
		/// </summary>
		internal void tj()
		{
			adapters.Clear();
			adapterIndex = 0;
			if(euP.g())
			{
				string message = "This functionality is not available on Mono.";
				throw new euS(702, message);
			}
			if(!euP.X())
			{
				throw new euS(702, "Functionality not available on " + euW.Y() + ".");
			}
			eeu.s(ref adapters, useOldApi);
			i(0);
		}
		/// <summary>
		/// Reloads after a DHCP change and selects again by the previous adapter's V value. With no
		/// match, entry 0 stays selected from tj.
		/// </summary>
		internal void tU()
		{
			string adapterName = adapter.V;
			tj();
			for(int k = 0; k < adapters.Count; k++)
			{
				if(((eeF)adapters[k]).V.Equals(adapterName))
				{
					i(k);
					return;
				}
			}
		}
		/// <summary>
		/// Clears the cached host and service results, then reloads adapters, ignoring any failure.
		/// </summary>
		internal void tZ()
		{
			hostName = hostAliases = hostAddress = otherAddresses = "";
			serviceProtocol = arpAddress = serviceAliases = serviceName = "";
			servicePort = 0;
			try
			{
				tj();
			}
			catch(Exception)
			{
			}
		}
		public string Yh()
		{
			if(!euP.X())throw new euS(702, "DisplayDNSCache is not supported on this operating system.");
			return eeo.F(new CDNSAPIDLL.DNSEntryCallback(S));
		}
		public bool Yt()
		{
			if(!euP.X())throw new euS(702, "FlushDNSCache is not supported on this operating system.");
			return eeo.X();
		}
		/// <summary>
		/// The limit can only change while no requests are queued, and throws 132 otherwise.
		/// </summary>
		public void o(int max)
		{
			lock(xtx)
			{
				if(requests.Count > 0)
				{
					throw new euS(132, "Request queue must be empty for this operation.");
				}
				maxRequests = max;
			}
		}
		public int YY()
		{
			return maxRequests;
		}
		/// <summary>
		/// Needs an adapter already selected and with DHCP on; the list then reloads so the
		/// adapter's fields show the new lease.
		/// </summary>
		public void Yg()
		{
			if(adapter == null)
			{
				throw new euS(202, "You must select an adapter before calling DHCPRelease.");
			}
			if(!adapter.xpg)
			{
				throw new euS(202, "The selected adapter does not support DHCP.");
			}
			adapter.b();
			tU();
		}
		public void Yi()
		{
			if(adapter == null)
			{
				throw new euS(202, "You must select an adapter before calling DHCPRenew.");
			}
			if(!adapter.xpg)
			{
				throw new euS(202, "This adapter does not support DHCP.");
			}
			adapter.X();
			tU();
		}
		public string J(string host)
		{
			if(euP.g())
			{
				string message = "This functionality is not available on Mono.";
				throw new euS(702, message);
			}
			if(!euP.X())
			{
				throw new euS(702, "Functionality not available on " + euW.Y() + ".");
			}
			return eeu.m(host, arpAddress);
		}
		internal string c(string address)
		{
			return QueueRequest(address, 1, true);
		}
		internal string w(string name)
		{
			return QueueRequest(name, 2, true);
		}
		/// <summary>
		/// Queues a lookup and starts a background thread for it; kind 1 maps an address to a name,
		/// and kind 2 a name to an address. The full check compares with ==, so it holds only while
		/// the count never goes past maxRequests. With wait, the calling thread pumps TQ until the
		/// worker sets Done. Without it, the result is read at once and is "".
		/// </summary>
		private string QueueRequest(string query, int kind, bool wait)
		{
			ResolveTask task = new ResolveTask();
			lock(xtx)
			{
				task.Owner = this;
				if(requests.Count == maxRequests)
				{
					throw new euS(131, "Request queue is full.");
				}
				task.Request = new eMu(query, kind, ++requestCount, wait);
				requests.Add(task.Request);
				new Thread(new ThreadStart(task.Run)).Start();
			}
			if(wait)
			{
				while(!task.Request.Done)
				{
					TQ();
				}
				gf();
			}
			return task.Request.Result;
		}
		/// <summary>
		/// Drops a trailing %scope from an address's text; for example, fe80::1%4 becomes fe80::1.
		/// </summary>
		private static string StripScope(System.Net.IPAddress address)
		{
			string text = address.ToString();
			int index = text.IndexOf("%", System.StringComparison.Ordinal);
			if(index > 0)
			{
				text = text.Substring(0, index);
			}
			return text;
		}
		/// <summary>
		/// Resolves one request and stores the host name, aliases, primary address and other
		/// addresses. It returns at once if d has already removed the request.
		/// </summary>
		private void ResolveWorker(object state)
		{
			eMu request = (eMu)state;
			if(!requests.Contains(request))
			{
				return;
			}
			System.Net.IPHostEntry entry = null;
			try
			{
				entry = System.Net.Dns.GetHostEntry(request.Query);
			}
			catch(Exception ex)
			{
				string message = "Could not resolve remote host: " + euS.R(ex);
				euS error = new euS(102, message);
				CompleteRequest(request, error);
				return;
			}
			System.Net.IPAddress[] addresses = entry.AddressList;
			string entryHostName = entry.HostName;
			string primaryAddress = "";
			System.Text.StringBuilder otherList = new System.Text.StringBuilder();
			string localIPv4 = null;
			string localIPv6 = null;
			
			// First looks for a resolved address that equals an adapter's L value with a non-empty
			// r value. The loop stops once an IPv4 match is found, and an IPv6 match is used only
			// when no IPv4 one turns up.
			for(int j = 0; j < addresses.Length && localIPv4 == null; j++)
			{
				string address = StripScope(addresses[j]);
				for(int k = 0; k < adapters.Count; k++)
				{
					eeF adapterInfo = (eeF)adapters[k];
					if(address.Equals(adapterInfo.L) && !euT.JD(adapterInfo.r))
					{
						if(localIPv4 == null && addresses[j].AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork)
						{
							localIPv4 = address;
						}
						if(localIPv6 == null && addresses[j].AddressFamily == System.Net.Sockets.AddressFamily.InterNetworkV6)
						{
							localIPv6 = address;
						}
					}
				}
			}
			if(localIPv4 != null)
			{
				primaryAddress = localIPv4;
			}
			else
			{
				if(localIPv6 != null)
				{
					primaryAddress = localIPv6;
				}
			}
			// IPv4 addresses are listed before all others. Each one fills the primary address if
			// it is still empty, and otherwise joins the space-separated list. A primary address
			// chosen from an adapter above is listed again here.
			for(int j = 0; j < addresses.Length; j++)
			{
				if(addresses[j].AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork)
				{
					if(euT.JD(primaryAddress))
					{
						primaryAddress = StripScope(addresses[j]);
					}
					else
					{
						if(otherList.Length > 0)
						{
							otherList.Append(" ");
						}
						otherList.Append(StripScope(addresses[j]));
					}
				}
			}
			for(int j = 0; j < addresses.Length; j++)
			{
				if(addresses[j].AddressFamily != System.Net.Sockets.AddressFamily.InterNetwork)
				{
					if(euT.JD(primaryAddress))
					{
						primaryAddress = StripScope(addresses[j]);
					}
					else
					{
						if(otherList.Length > 0)
						{
							otherList.Append(" ");
						}
						otherList.Append(StripScope(addresses[j]));
					}
				}
			}
			string others = otherList.ToString();
			string aliases = string.Join(" ", entry.Aliases);
			lock(xtx)
			{
				hostName = entryHostName;
				hostAddress = primaryAddress;
				hostAliases = aliases;
				otherAddresses = others;
				// The query replaces the matching looked-up field. For kind 1, the address given
				// is kept as hostAddress and the name is returned. For kind 2, the name given is
				// kept and the primary address is returned.
				switch(request.Kind)
				{
					case 1:
						hostAddress = request.Query;
						request.Result = hostName;
						break;
					case 2:
						hostName = request.Query;
						request.Result = hostAddress;
						break;
				}
				CompleteRequest(request, null);
			}
		}
		/// <summary>
		/// Done is set last, so a caller waiting in QueueRequest goes on only after the request has
		/// left the list and its events have fired.
		/// </summary>
		private void CompleteRequest(eMu request, euS error)
		{
			if(error != null)
			{
				ra(error);
			}
			lock(xtx)
			{
				requests.Remove(request);
			}
			// Fires RequestComplete even when d removed the request first; the Remove above then
			// has no effect.
			m(request.Id, error);
			if(error != null && request.Wait)
			{
				Sp(error);
			}
			request.Done = true;
		}
		internal void P(string address)
		{
			QueueRequest(address, 1, false);
		}
		internal string Ym()
		{
			lock(xtx)
			{
				return hostAddress;
			}
		}
		internal string Ys()
		{
			lock(xtx)
			{
				return hostAliases;
			}
		}
		internal void R(string name)
		{
			QueueRequest(name, 2, false);
		}
		internal string YK()
		{
			lock(xtx)
			{
				return hostName;
			}
		}
		internal string YQ()
		{
			try
			{
				return System.Net.Dns.GetHostName();
			}
			catch(System.IO.IOException)
			{
				return "";
			}
		}
		internal string Yb()
		{
			lock(xtx)
			{
				return otherAddresses;
			}
		}
		/// <summary>
		/// Trims the queue from the oldest end down to count, and a negative count clears it.
		/// Trimmed requests still run if their thread has already passed the Contains check.
		/// </summary>
		internal void d(int count)
		{
			if(count < 0)count = 0;
			lock(xtx)
			{
				while(requests.Count > count)
				{
					requests.RemoveAt(0);
				}
			}
		}
		internal int YN()
		{
			lock(xtx)
			{
				return requests.Count;
			}
		}
		internal int Yx()
		{
			lock(xtx)
			{
				return requestCount;
			}
		}
		internal string YR()
		{
			return serviceAliases;
		}
		internal string Yf()
		{
			return serviceName;
		}
		/// <summary>
		/// The name is stored before the lookup, and eeu.BN fills protocol, aliases and port by
		/// reference. The protocol set by SJ is passed in as well.
		/// </summary>
		internal void Si(string name)
		{
			if(!euP.X())
			{
				throw new euS(702, "Functionality not available on " + euW.Y() + ".");
			}
			serviceName = name;
			eeu.BN(name, ref serviceProtocol, ref serviceAliases, ref servicePort);
		}
		internal int YV()
		{
			return servicePort;
		}
		internal void So(int port)
		{
			if(!euP.X())
			{
				throw new euS(702, "Functionality not available on " + euW.Y() + ".");
			}
			servicePort = port;
			eeu.BM(port, ref serviceProtocol, ref serviceAliases, ref serviceName);
		}
		internal string Ya()
		{
			return serviceProtocol;
		}
		internal void SJ(string protocol)
		{
			serviceProtocol = protocol;
		}
		/// <summary>
		/// Reports success as code 0 with "OK", and otherwise passes on the error's two values.
		/// Nothing fires without an Mcr owner or while xtt is set.
		/// </summary>
		internal void m(int requestId, euS error)
		{
			if(component != null && xtt == null)
			{
				if(error != null)
				{
					component.FireRequestComplete(requestId, error.b(), error.X());
				}
				else
				{
					component.FireRequestComplete(requestId, 0, "OK");
				}
			}
		}
		/// <summary>
		/// Called by eeo.F for each DNS cache entry that Yh requests, and forwards it to the owner.
		/// </summary>
		public void S(string name, int type, int value1, int value2, string data1, string data2, string data3, System.Collections.ArrayList records)
		{
			if(component != null)
			{
				component.FireDNSCacheEntry(name, type, value1, value2, data1, data2, data3);
			}
		}
		public override void FireError(int code, string description)
		{
			if(component != null)
			{
				component.FireError(code, description);
			}
		}
		private sealed class ResolveTask
		{
			public eMu Request;
			public eMV Owner;
			internal void Run()
			{
				System.Threading.Thread.CurrentThread.IsBackground = true;
				Owner.ResolveWorker(Request);
			}
		}
	}
	/// <summary>
	/// One queued lookup: QueueRequest fills Kind, Query, Id and Wait; ResolveWorker sets Result,
	/// and CompleteRequest sets Done for the waiting thread.
	/// </summary>
	internal sealed class eMu
	{
		public int Kind = 0;
		public string Query = "";
		public int Id = 0;
		public bool Wait = false;

		public string Result = "";
		public bool Done = false;
		
		public eMu(string query, int kind, int id, bool wait)
		{
			Query = query;
			Kind = kind;
			Id = id;
			Wait = wait;
		}
	}
}
