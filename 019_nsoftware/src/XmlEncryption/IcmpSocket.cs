using System;
using System.Net;
using System.Net.Sockets;

namespace XmlEncryption
{
	sealed partial class IcmpSocket : ConnectionBase2
	{
		/* Reset all protocol parameters, called by Reset. */
		public override void Reset() {
			Cs(0);
			kwo = 0;
			kwp = 0;
			kwq = false;
			A = false;
			kwr = System.IntPtr.Zero;
			K = false;
			kws = 0;
			c = true;
			kwt = -1;
		}
		
		protected bool GetUseIcmpDll() { return kwq; }
		protected void SetUseIcmpDll(bool j) {
			kwq = j;
			if (kwq) Cs(60);
		}
		
		protected bool GetUseIphlpDll() { return A; }
		protected void SetUseIphlpDll(bool j) {
			A = j;
			if (A) Cs(60);
		}
		
		internal int GetReceiveAllMode() { return kwt; }
		internal void SetReceiveAllMode(int j) {
			try {
				if (kzi != null) {
					if (j >= 0 && j <= (int)3) {
						int bytes = kzi.IOControl(IOControlCode.ReceiveAll, new byte[4]{(byte)j, (byte)0, (byte)0, (byte)0}, CharsetProvider.jhr);
					}
				}
				kwt = j;
			} catch (Exception ex) {
				string jq = "Could not set ReceiveAll: " + EngineException.c(ex);
				throw new EngineException(202, jq);
			}
		}
		
		protected int GetIcmpTimeout() { return ((TcpConnection)this).U()*jlz; }
		
		protected internal override string GetOrSetOption(ConfigReader optData)
		{
			if (optData.S(wUQ.IcmpDLL_02Usage)) {
				if (optData.b()) {
					return GetUseIcmpDll().ToString();
				} else {
					if (!CharsetProvider.W() && optData.l()) throw new EngineException(702, "UseICMPDLL is not supported on this operating system.");
					SetUseIcmpDll(optData.l());
				}
			} else if (optData.S(wUQ.IphlpDLL_02Usage)) {
				if (optData.b()) {
					return GetUseIphlpDll().ToString();
				} else {
					if (!CharsetProvider.W() && optData.l()) throw new EngineException(702, "UseIPHLPDLL is not supported on this operating system.");
					SetUseIphlpDll(optData.l());
				}
			} else if (optData.S("IcmpDllTimeout") || optData.S("IphlpDllTimeout")) {
				if (optData.b()) {
					return ((TcpConnection)this).U().ToString();
				} else {
					if (!CharsetProvider.W()) throw new EngineException(702, optData.c() + " is not supported on this operating system.");
					Cs(optData.n());
				}
			} else if (optData.S("MaxMessageSize")) {
				if (optData.b()) {
					return GetMaxMessageSize().ToString();
				} else {
					SetMaxMessageSize(optData.n());
				}
			} else if (optData.S("MulticastTTL")) {
				if (optData.b()) {
					return GetMulticastTtl().ToString();
				} else {
					SetMulticastTtl(optData.n());
				}
			} else if (optData.S("UseThreads")) {
				if (optData.b()) {
					return c.ToString();
				} else {
					c = optData.l();
				}
			} else if (optData.S("ReceiveAllMode")) {
				if (optData.b()) {
					return GetReceiveAllMode().ToString();
				} else {
					if (!CharsetProvider.W()) throw new EngineException(702, "ReceiveAllMode is not supported on this operating system.");
					SetReceiveAllMode(optData.n());
				}
			} else if (optData.S("UseConnection")) {
				if (optData.b()) {
					return nY().ToString();
				} else {
					U(optData.l());
					return "";
				}
			} else {
				return base.GetOrSetOption(optData);
			}
			return "";
		}
		
		private ushort CalculateChecksum(byte[] buffer, int offset, int count, byte[] pseudoHeader) {
			int bufLen = count/2+count%2;
			ushort[] asInt = new ushort[bufLen];
			int i = 0;
			int pLen = 0;
			
			if (pseudoHeader != null) {
				pLen = pseudoHeader.Length;
				asInt = new ushort[bufLen + pseudoHeader.Length/2];
				int j = 0;
				for (; i < pLen/2; i++) {
					asInt[i] = BitConverter.ToUInt16(pseudoHeader, j);
					j += 2;
				}
			}
			int pos = 0;
			for (; i < pLen/2+count/2; i++) {
				asInt[i] = BitConverter.ToUInt16(buffer, pos+offset);
				pos += 2;
			}
			if (pos < count) {
				asInt[i] = BitConverter.ToUInt16(new byte[]{buffer[pos+offset], (byte)0}, 0);
			}
			int checksum = 0;
			for (int j = 0; j < asInt.Length; j++) {
				checksum += Convert.ToInt32(asInt[j]);
			}
			checksum = (checksum >> 16) + (checksum & 0xffff);
			checksum += (checksum >> 16);
			return (ushort)~checksum;
		}
		
		protected override SocketType GetSocketType() { return SocketType.Raw; }
		protected override ProtocolType GetProtocolType() { 
			if (kyv) {
				return ProtocolType.IcmpV6;
			}
			else return ProtocolType.Icmp;
		}
		
		protected override void ResolveRemoteEndPoint() {
			if (kzm == null) {
				if (kzr) hx(nj());
				if (kzl == null) {
					throw new EngineException(102, "The RemoteHost address is invalid.");
				}
				kzm = new IPEndPoint(kzl, nA());
			}
		}
		
		protected override void OpenHandle() {
			if (GetUseIcmpDll() || GetUseIphlpDll()) {
				if (kwr == System.IntPtr.Zero) {
					if (GetUseIphlpDll()) {
						kwr = kyv ? NativeIcmp.f() : NativeIcmp.c();
					}
					else {
						kwr = NativeIcmp.S();
					}
				}
				
				if (kwr == System.IntPtr.Zero) {
					string jn = "Can't create ICMP handle: " + NativeIcmp.G();
					throw new EngineException(0, jn);
				}
			} else {
				kzg = kzd > 0 || kzc > 0;
				base.OpenHandle();
			}
		}
		
		protected override void CloseHandle() {
			if (GetUseIcmpDll() || GetUseIphlpDll()) {
				if (kwr != System.IntPtr.Zero) {
					if (GetUseIphlpDll()) {
						NativeIcmp.n(kwr);
					}
					else {
						NativeIcmp.Y(kwr);
					}
				}
				kwr = System.IntPtr.Zero;
			} else {
				base.CloseHandle();
			}
		}

		public override void SendAndWait(byte[] buffer, int offset, int count) {
			if (buffer == null || count == 0) return;
			lock (g) {
				K = false; //Gets set to true in ReceiveMessage() when our echo received
				bool waitForEcho = ((TcpConnection)this).U() > 0 && !GetUseIcmpDll() && !GetUseIphlpDll();
				if (waitForEcho) p();
				
				SendPacket(buffer, offset, count);
				
				while (waitForEcho && Q() && !K) {
					OK();
				}
			}
		}
		
		internal void SendPacket(byte[] buffer, int offset, int count) {
			if (buffer == null || count == 0) return;
			lock (g) {
				if (GetUseIcmpDll() || GetUseIphlpDll()) {
					if (kyv && !GetUseIphlpDll()) {
						throw new EngineException(702, "IPv6 is not supported when the UseICMPDLL configuration is set to true. Please set UseIPHLPDLL instead.");
					}
					SendViaIcmpApi(buffer, offset, count);
				} else {
					if (!Q()) {
						throw new EngineException(109, "Control must be Active for this operation.");
					}
					if (count > nn()) {
						throw new EngineException(118, "Message can't be longer than MaxMessageSize.");
					}

					//We need to calculate our own checksum, since some platforms don't.

					byte[] pheader = null;
					
					int bufferSize = count + 4;
					if (N && bufferSize % 2 == 1) {
						bufferSize++;
					}
					byte[] outbuf = new byte[bufferSize];
					
					//For IPv6, we need to create a pseudo-header
					if (kyv) {
						pheader = new byte[40];

						//Source Address
						byte[] addr = null;
						if (kzi.LocalEndPoint != null) {
							IPEndPoint lep = (IPEndPoint)kzi.LocalEndPoint;
							addr = lep.Address.GetAddressBytes();
						}
						else {
							addr = kzj.GetAddressBytes();
						}
						Array.Copy(addr, 0, pheader, 0, addr.Length);
						
						//Destination Address
						addr = kzl.GetAddressBytes();
						Array.Copy(addr, 0, pheader, 16, addr.Length);
						
						ByteArrayHelper.hM(outbuf.Length, pheader, 32);	//Packet Length (32 bits)
						ByteArrayHelper.hM(58, pheader, 36); //NextHdr (8 bits) Also known as Protocol
					}
					
					outbuf[0] = kwo;  //Type
					outbuf[1] = kwp;  //Code
					Array.Copy(BitConverter.GetBytes((ushort)0), 0, outbuf, 2, 2); //Checksum	
					Array.Copy(buffer, offset, outbuf, 4, count);
					ushort checksum = CalculateChecksum(outbuf, 0, outbuf.Length, pheader);					
					byte[] bytes = BitConverter.GetBytes(checksum);
					Array.Copy(bytes, 0, outbuf, 2, 2);

					if (!kzg) {							
						base.SendAndWait(outbuf, 0, outbuf.Length);
					} else {
						byte[] src = ((IPEndPoint)kzi.LocalEndPoint).Address.GetAddressBytes();
						byte[] dest = ((IPEndPoint)kzi.RemoteEndPoint).Address.GetAddressBytes();
						IcmpFragmenter w = new IcmpFragmenter(outbuf, kzd, kza, GetTimeToLive(), (byte)GetProtocolType(), src, dest);
						
						while (true) {
							byte[] pkg = w.H();
							if (pkg == null) {
								break;
							} else {
								base.SendAndWait(pkg, 0, pkg.Length);
							}
						}
						
					}
				}
			}
		}

		private void SendViaIcmpApi(byte[] send_data, int offset, int count) {
			if (kzl == null)
			{
				if (kzr) hx(nj());
				if (kzl == null)
				{
					throw new EngineException(102, "The RemoteHost address is invalid.");
				}
			}

			if (kwr == System.IntPtr.Zero) {
				throw new EngineException(109, "Control must be Active for this operation.");
			}

			if (count > GetMaxMessageSize()) {
				throw new EngineException(118, "Message can't be longer than MaxMessageSize.");
			}

			RequestRunner z = new RequestRunner();
			z.p = this;
			
			z.kww = new RequestState();
			z.kww.e = ByteArrayHelper.p(send_data, offset, count);
			
			z.kww.h = new NativeIcmp.IcmpOptions();
			z.kww.h.k = (byte)((GetTimeToLive() > 0) ? GetTimeToLive() : 255);
			z.kww.h.E = kwo; //Type
			z.kww.h.w = 0; //Code
			z.kww.h.L = 0;
			z.kww.h.H = System.IntPtr.Zero;

			if (!((TcpConnection)this).C) {
				p();
			}
			z.kww.A = GetMaxMessageSize();
			z.kww.H = NativeIcmp.k(z.kww.A);

			z.kww.Y = false;
			if (c) {
				lock (g) {
					new System.Threading.Thread(new System.Threading.ThreadStart(z.Run)).Start();
					while (!z.kww.Y) {
						OK();
					}
					hh();
				}
			} else {
				ExecuteRequest(z.kww);
			}

			if (z.kww.kwx != null) {
				throw z.kww.kwx;
			}

			long address = (long)z.kww.H;
			long nativeSize = NativeIcmp.r();
			for (int i = 0; i < z.kww.S; i++, address += nativeSize)
			{
				int status;
				System.IntPtr replyDataInMap;
				int replyDataLen;
				IPAddress replyAddr;
				int err;
				byte[] packetData;

				if (kyv) {		
					NativeIcmp.Icmp6Reply echoReply = NativeIcmp.Q((IntPtr)address);
					status = (int)echoReply.H;
					replyDataInMap = new IntPtr(address + 36);
					replyDataLen = (int)send_data.Length;
					nativeSize = (36 + replyDataLen);
					replyAddr = new IPAddress(echoReply.k.lbk);
				} else { 
					NativeIcmp.IcmpReply echoReply = NativeIcmp.v((IntPtr)address);
					status = echoReply.P;
					replyDataInMap = echoReply.lbg;
					replyDataLen = echoReply.p;
					nativeSize = NativeIcmp.r();
					replyAddr = new IPAddress((long)(uint)echoReply.H);
				}
				
				err = 0;
				switch (status)
				{
					case 11002:
					case 11003:
					case 11004:
					case 11005:
						err = 3;
						break;
					case 11013:
					case 11014:
						err = 11;
						break;
					case 11010:
						return;
				}
				packetData = NativeIcmp.S(replyDataInMap, replyDataLen);
				((TcpConnection)this).e(packetData.Length);
				NotifyReceived(err, 0, packetData, false, replyAddr.ToString(), z.kww.K);
			}
			NativeIcmp.G(ref z.kww.H);
		}
		private sealed partial class RequestRunner {
            public RequestRunner() {
            }
            internal void Run() {
            	System.Threading.Thread.CurrentThread.IsBackground = true;
            	p.ExecuteRequest(kww);
            }
        }
		private void ExecuteRequest(object stateObject) {
			RequestState stateObj = (RequestState)stateObject;
			if (stateObj == null) return;
			stateObj.Y = false;
			stateObj.S = 0;
			stateObj.kwx = null;

			NativeIcmp.l();

			System.Diagnostics.Stopwatch sw = new System.Diagnostics.Stopwatch();
			sw.Start();
			try {
				lock (g) {
					if (GetUseIphlpDll()) {
						if (kyv) {
							NativeIcmp.Ipv6Address sourceAddress = (kzj.AddressFamily == AddressFamily.InterNetworkV6) ? 
								new NativeIcmp.Ipv6Address(0, 0u, kzj.GetAddressBytes(), 0u) : 
								new NativeIcmp.Ipv6Address(0, 0u, new byte[16], 0u);

							NativeIcmp.Ipv6Address destinationAddress = new NativeIcmp.Ipv6Address(0, 0u, kzl.GetAddressBytes(), 0u);
							
							stateObj.S = NativeIcmp.c(kwr, System.IntPtr.Zero, System.IntPtr.Zero, System.IntPtr.Zero,
							                   ref sourceAddress, ref destinationAddress,
							                   stateObj.e, (short)stateObj.e.Length, 
							                   ref stateObj.h, stateObj.H, stateObj.A, GetIcmpTimeout());
						} else {
							stateObj.S = NativeIcmp.b(kwr, (int)kzl.Address, 
							                   stateObj.e, (short)stateObj.e.Length, 
							                   ref stateObj.h, stateObj.H, stateObj.A, GetIcmpTimeout());
						}
						
					}
					else {
						stateObj.S = NativeIcmp.G(kwr, (int)kzl.Address, 
						                   stateObj.e, (short)stateObj.e.Length, 
						                   ref stateObj.h, stateObj.H, stateObj.A, GetIcmpTimeout());
					}
					sw.Stop();
					stateObj.K = sw.ElapsedMilliseconds;
				}
			} catch (Exception ex) {
				stateObj.kwx = ex;
			} finally {
				sw.Stop();
				stateObj.Y = true;
				if (stateObj.S == 0) {
					int err2 = NativeIcmp.e();
					if (err2 == 11010) {
						stateObj.kwx = new EngineException(201, "Timeout.");
					} else {
						stateObj.kwx = new EngineException(700, NativeIcmp.G());
					}
				}
			}
		}

		internal void SetMaxMessageSize(int i) { if (i > 65516) i = 65516; l((int)(i+20)); }
		internal int GetMaxMessageSize() { return nn()-20; }
		
		internal override int GetTimeToLive() {
			if (kzi != null) {
				try {
					kyy = (int) kzi.GetSocketOption(kyv ? SocketOptionLevel.IPv6 : SocketOptionLevel.IP
					                                , SocketOptionName.IpTimeToLive);
				} catch {}
			}
			return kyy;
		}

		internal override void SetTimeToLive(int value) {
			kyy = value > 0 ? value : 255;
			if (kzi != null && kyy != 0) {
				try {
					kzi.SetSocketOption(kyv ? SocketOptionLevel.IPv6 : SocketOptionLevel.IP
					                    , SocketOptionName.IpTimeToLive, kyy);
				} catch (Exception ex) {
					throw new EngineException(700, "Could not set TimeToLive [" + ex.ToString() + "].");
				}
			}
		}

		private int GetMulticastTtl() {
			if (kzi != null) {
				try {
					kws = (int) kzi.GetSocketOption(kyv ? SocketOptionLevel.IPv6 : SocketOptionLevel.IP
					                                , SocketOptionName.MulticastTimeToLive);
				} catch {}
			}
			return kws;
		}

		private void SetMulticastTtl(int value) {
			kws = value > 0 ? value : 1;
			if (kzi != null && value != 0) {
				try {
					kzi.SetSocketOption(kyv ? SocketOptionLevel.IPv6 : SocketOptionLevel.IP
					                    , SocketOptionName.MulticastTimeToLive, value);
				} catch (Exception ex) {
					throw new EngineException(700, "Could not set Multicast TimeToLive [" + ex.ToString() + "].");
				}
			}
		}

		protected override void ApplyOptions() {
			try {
				SetReceiveAllMode(kwt);
				SetMulticastTtl(kws);
			} catch {
				kws = GetMulticastTtl();
			}
			base.ApplyOptions();
		}
		
		public override void ReceiveMessage(byte[] receivedData, string fromAddress, int fromPort)
		{
			K = true;
			if (kyv) {
				if (receivedData.Length <= 0) return;
				if (receivedData.Length < 4) {
					EngineException s3 = new EngineException(119, "Message too short.");
					FireError(s3.S(), s3.c());
					return;
				}
				int type = receivedData[0];
				int code = receivedData[1];

				//4 octets for the type (8), id (16), and seq (16). 
				//Not currently using id or seq.
				int ICMPHdrSize = 4; 
				byte[] data = new byte[receivedData.Length-ICMPHdrSize];
				Array.Copy(receivedData, ICMPHdrSize, data, 0, data.Length);
				
				ushort rChecksum = BitConverter.ToUInt16(receivedData, 2); //Received packet's checksum
				Array.Copy(BitConverter.GetBytes((ushort) 0), 0, receivedData, 2, 2); //Zero'd out while calculating checksum
								
				//V6 Checksum with Pseudo Header
				
				byte[] pheader = new byte[40];
				
				byte[] addr = System.Net.IPAddress.Parse(fromAddress).GetAddressBytes();
				Array.Copy(addr, 0, pheader, 0, addr.Length);
				
				if (kzi.LocalEndPoint != null) {
					IPEndPoint lep = (IPEndPoint)kzi.LocalEndPoint;
					addr = lep.Address.GetAddressBytes();
				}
				else {
					addr = kzj.GetAddressBytes();
				}
				
				Array.Copy(addr,0, pheader, 16, addr.Length);
				
				ByteArrayHelper.hM(receivedData.Length, pheader, 32);	//Packet Length (32 bits)
				ByteArrayHelper.hM(58, pheader, 36); //NextHdr (8 bits) Also known as Protocol
				
				ushort checksum = CalculateChecksum(receivedData, 0, receivedData.Length, pheader);
				
				NotifyReceived(type, code, data, rChecksum == checksum, fromAddress, 0);
				
			} else {
				int count = receivedData.Length - 20;
				if (count <= 0) return;
				else if (count < 8) {
					EngineException s3 = new EngineException(119, "Message too short.");
					FireError(s3.S(), s3.c());
				} else {
					ushort rChecksum = BitConverter.ToUInt16(receivedData, 22); //Received packet's checksum
					Array.Copy(BitConverter.GetBytes((ushort) 0), 0, receivedData, 22, 2); //Zero'd out while calculating checksum
					ushort checksum = CalculateChecksum(receivedData, 20, count, null);
					
					int type = receivedData[20];
					int code = receivedData[21];
					
					//Strip off the ICMP header and deliver the rest of the packet.
					int ICMPHdrSize = 4; //4 octets for the type (8), id (16), and seq (16).
					//Not currently using id or seq.
					byte[] data = new byte[count-ICMPHdrSize];
					Array.Copy(receivedData, 20+ICMPHdrSize, data, 0, data.Length);
					
					NotifyReceived(type, code, data, rChecksum == checksum, fromAddress, 0);
				}
			}
		}

		public void NotifyReceived(int type, int code, byte[] data, bool checksumIsOK, string source, long t) {
			if (kwu != null) {
				if (B == null) {
					kwu.p(type, code, data, checksumIsOK? 1:0, source);
				}
			}
		}
		
		public override void FireError(int errCode, string description) {
			if (kwu != null) {
				kwu.F(errCode, description);
			}
		}
		
	}
}
