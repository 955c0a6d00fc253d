using System;
using System.Net.Sockets;

namespace CertificateTools {
    /// <summary>
    /// Sends ICMP echo requests and matches replies by an id placed in the first 4 payload bytes.
    /// It reports the status and timing of each reply and also sends wake-on-LAN packets.
    /// </summary>
    internal class IcmpPinger : RawIcmpSocket {
        /** @summary Initializes ICMPSocket
          *
          *  The ICMPSocket constructor initializes the object for use.
          *  \p parent is a reference to the Client ICMP that constructed this
          *  object.  If \p parent is NULL then the object is running in stand-alone
          *  mode.
          **/
        internal IcmpPinger(object parent, object o) : base(null, o) {
            // events is set only when parent implements IResponseEvents. Otherwise responses and
            // errors are not reported.
            if (parent is IResponseEvents) {
                events = (IResponseEvents)parent;
            }
            Reset();
        }


        private int pingId;            // random number to identify this process when sending packets
        public const int UnreachableErrorCode = 127; // Exception
        private long sendTime;           // stores the time at which the ping was sent
        private long roundTripTime;           // stores the round-trip time of the ping

        private int unreachableCode = -1; // store destination unreachable error value
        private string remoteAddress = "";    // stores the address of the echo
        private string responseStatus = "";      // store print value of success or failure of a ping
        private int packetSize = 64;
        private int dataCharValue = -1;  // option to set data value

        private IResponseEvents events = null;  // reference to the client Ping that owns this object
        

        /** @summary Resets the object state.
          * Resets all the object's properties back to their initial default values
          * and disconnects the object (if connected).  Basically, return all values
          * to what they were when the object was constructed.
          **/
        public override void Reset() {
            packetSize       = 64;

            unreachableCode       = -1;
            pingId       = 0;
            sendTime       = 0;
            roundTripTime       = 0;
            remoteAddress        = "";
            responseStatus       = "";
            dataCharValue       = -1;

            // SetTimeToLive2 stores the ICMP type. 8 is the IPv4 echo request type, and Ping swaps
            // it for 128 on IPv6.
            SetTimeToLive2(8);
            _kk(true);
            padToEven = false;
            // A nonzero retry count makes Ping block until a reply or an unreachable message
            // arrives. It also makes RaiseDataIn accept only replies that carry this pingId.
            SetRetryCount(60);
        }

        /** @summary Returns the current tick count.
          * Uses the native tick counter when it is enabled and available,
          * otherwise the environment's tick count.
          **/
        private long GetTimestamp() {
            // The native counter is used only when it is enabled and returns a positive value.
            // Environment.TickCount is an int and goes negative after about 24.9 days.
            if (ByteConstants._bzf()) {
                try {
                    long l = NetworkNative.GetTickCountMs();
                    if (l > 0) {
                        return l;
                    }
                } catch (Exception) {

                    //  ignore
                }
            }

            return System.Environment.TickCount;
        }



        /** @summary Provides access to certain runtime properties by name.
          * This function gets called when certain properties that need an internal
          * look up are requested from the class.  Call the parent's function to
          * find the value of properties that are not handled.
          **/
        protected internal override string GetOption(PropertyRequest e) {
            // ResponseStatus is read-only here, so a write falls through to the base class. A
            // negative DataCharValue selects the default id, timestamp and '*' pattern.
            switch (e._iZd("ResponseStatus") ? 0 : (e._iZd("DataCharValue") ? 1 : -1)) {
                case 0:
                    if (e._5We()) {
                        return responseStatus;
                    } else {
                        return base.GetOption(e);
                    }

                case 1:
                    if (e._5We()) {
                        return dataCharValue.ToString();
                    } else {
                        dataCharValue = e._oSg();
                    }

                    break;
                default:
                    return base.GetOption(e);
            }

            return "";
        }

        internal int GetPacketSize() {
            return packetSize;
        }

        internal void SetPacketSize(int value) {
            // Ping sends packetSize - 4 payload bytes. At the minimum of 8 the payload holds only
            // the 4-byte id and no timestamp.
            if (value < 8) {
                value = 8;
            }

            if (value > 65515) {
                value = 65515;
            }

            packetSize = value;

            // The maximum message size is only raised, never lowered, so a full packet always
            // fits.
            if (value + 4 > GetMaxMessageSize()) {
                SetMaxMessageSize(value + 4);
            }
        }



        protected override bool IsPingCapable() {
            return true;
        }

        internal void SetTimeToLive2(int value) {
            SetIcmpType(value);
        }


        internal int GetTimeToLive2() {
            return GetIcmpType();
        }


        internal int GetPingId() {
            return pingId;
        }


        internal void SetPingId(int id) {
            pingId = id;
        }

        internal string GetRemoteAddress() {
            return remoteAddress;
        }
        
        internal int GetRoundTripTime() {
            return (int) roundTripTime;
        }

        internal string GetResponseStatus() {
            return responseStatus;
        }



        internal bool IsIdle() {
            return (!this._weH() || RetryCount <= 0);
        }

        internal void SendWakeOnLan(string e, string o) {
            DataConnection r = new DataConnection(null, _lxD);
            // A magic packet is six 0xFF bytes followed by the MAC repeated 16 times, so 6 + 16 *
            // 6 = 102 bytes.
            Byte[] bytes = new byte[102]; //6 bytes + 16 * 6 bytes
            Byte[] macAddress = StringUtil.HexToBytes(StringUtil._hrb(8, o));
            int i;

            for (i = 0; i < 6; i++) {
                bytes[i] = 0xFF;
            }

            for (i = 0; i < 16; i++) {
                macAddress.CopyTo(bytes, 6 + (i * macAddress.Length));
            }

            r._gne(e);
            // 9 is the discard port that is commonly used for wake-on-LAN.
            r._dKF(9);
            r._WXf(true);
            r._tVj(bytes);
        }

        internal void Ping(string e) {   // e = destination address
            try {
                remoteAddress = "";

                // An empty destination only deactivates and returns, with no error raised.
                if (e == null || e.Length == 0) {
                    _WXf(false);
                    return;
                }

                if (GetRetryCount() != 0) {
                    _WXf(false);
                    _kk(true);
                }

                _gne(e);

                if (this._T9F || (_sWd != null && this._sWd.AddressFamily == System.Net.Sockets.AddressFamily.InterNetworkV6)) {
                    // Only the default type 8 is replaced with 128, the ICMPv6 echo request. An
                    // explicitly chosen type is kept.
                    if (GetTimeToLive2() == 8) {
                        SetTimeToLive2(128); // ICMPv6 echo request
                    }
                }

                if (!this._weH()) {
                    if (((GetRetryCount() == 0 || _tzd()))) {
                        _kk(false);
                    }
                }

                unreachableCode = -1;
                byte[] buffer = new byte[packetSize - 4];
                sendTime = GetTimestamp();
                // + binds tighter than ^, so this is (sendTime + pingId) ^ GetHashCode(),
                // truncated to int.
                pingId = (int)(sendTime + pingId ^ GetHashCode());
                byte[] rand = StringUtil._UXb(pingId, 4);
                Array.Copy(rand, 0, buffer, 0, rand.Length);
                if (dataCharValue < 0) {
                    if (buffer.Length > 4) {
                        rand = StringUtil._vEG(sendTime, 4);
                        Array.Copy(rand, 0, buffer, 4, Math.Min(buffer.Length - 4, 4));
                    }
                    // The '*' fill starts after the 4-byte id and the 4-byte timestamp.
                    for (int i = 8; i < buffer.Length; i++)
                        buffer[i] = 0x2A;   // * character
                } else {
                    for (int i = 4; i < buffer.Length; i++)
                        buffer[i] = (byte)dataCharValue;
                }

                if (!this._weH()) {
                    _WXf(true);
                }

                ResetSession4();
                this.SendRaw(buffer, 0, buffer.Length);

                // In non-blocking mode the reply is reported later through RaiseDataIn, without
                // waiting here.
                if (((GetRetryCount() == 0 || _tzd()))) {
                    return;
                }

                // RaiseDataIn clears the active state once a matching reply or unreachable message
                // arrives, and that ends this wait.
                lock (_lxD) {
                    while (this._weH()) {
                        WaitRemaining();
                    }
                }

                // An unreachable code recorded during the wait is raised as error 127, with its
                // text as the message.
                if (unreachableCode != -1) {
                    string str = DescribeUnreachable(unreachableCode);
                    _N0G(new NativeException(UnreachableErrorCode, str));
                }
            } catch (Exception ex3) {
                // The timings are zeroed so that a failed ping never reports a stale round-trip
                // time.
                roundTripTime = sendTime = 0L;
                throw ex3;
            } finally {
                // In blocking mode the socket is deactivated if it is still active, for example
                // after an exception.
                if (GetRetryCount() != 0 && this._weH() && !_tzd()) {
                    _WXf(false);
                }
                _LMC();
            }
        }


        /** @summary Generates a human-readable form of destination unreachable ICMP messages.
          * Returns a human-readable string describing the destination unreachable ICMP messages.
          **/
        private string DescribeUnreachable(int value) {
            switch (value) {
                case 0:       // network unreachable
                    return "Network unreachable.";

                case 1:        // host unreachable
                    return "Host unreachable.";

                case 2:   // protocol unreachable
                    return "Protocol unreachable.";

                case 3:        // port unreachable
                    return "Port unreachable.";

                case 4:        // fragmentation needed and DF set
                    return "Fragmentation needed and DF is set.";

                case 5:         // source route failed
                    return "Source route failed.";

                case 6:        // destination network down
                    return "Destination network down.";

                case 7:        // destination host unknown
                    return "Destination host unknown.";

                case 8:        // source host isolated
                    return "Source host isolated.";

                case 9: // communication with destination network is administratively prohibited
                    return "Communication with destination network administratively prohibited.";

                case 10:    // communication with destination host is administratively prohibited
                    return "Communication with destination host administratively prohibited.";

                case 11:   // network unreachable for TOS
                    return "Network unreachable for this type of service.";

                case 12:      // host unreachable for TOS
                    return "Host unreachable for this type of service.";

                default:                     // generic destination unreachable message
                    return "Destination unreachable: " + value.ToString() + ".";
            }
        }

        public override void RaiseDataIn(int icmpType, int code, byte[] data, bool dataValueUsed, string responder, long reportedTime) {
            int packetId  = 0;
            int elapsed = 0;
            string opStatus = "";

            // Echo requests are accepted only through the native helpers. On a raw socket they are
            // ignored.
            if (icmpType == 8 && !(IsUsingIcmpDll() || IsUsingIphlpDll())) {
                return;   // echo requests are only handled as replies through the native helpers
            }

            switch (icmpType)
            {
                case 8 :      // ICMP Echo Request arrived
                case 0:		  // ICMP echo reply arrived
                case 129:	  // ICMPv6 echo reply arrived
                
                if (data.Length < 4) {
                    return;
                }
                packetId = StringUtil._UeD(data, 0);
                // With a retry count of zero the id is not checked, so any echo reply is reported.
                if (GetRetryCount() != 0 && packetId != pingId) {  //ignore pings that did not originate from this component                          
                    return;
                }
                elapsed = dataCharValue < 0 && data.Length >= 8 ? StringUtil._UeD(data, 4) : 0;
                opStatus = "OK";
                break;
                
                case 1:             // ICMP destination unreachable
                case 3:             // ICMP destination unreachable
                    {
                        if (data.Length < 32) {     // the buffer must hold the sending IP header
                                                    // and the originating ICMP header.
                            return;
                        }

                        // Offset 28 skips a 20-byte IP header and an 8-byte ICMP header, landing
                        // on the first payload bytes, where Ping wrote the id.
                        packetId = BitConverter.ToInt32(data, 28);  //Fetch Destination Unreachable originating id 
                        if (GetRetryCount() != 0 && packetId != pingId) {  //ignore pings that did not originate from this component
                            return;
                        }

                        unreachableCode = code; //get error type 0...13
                        opStatus = DescribeUnreachable(unreachableCode); //convert to string representation                       
                       
                    }
                    break;
                default:
                    return;
            }           
            // The round-trip time is always measured locally from sendTime, whatever time the
            // reply reports.
            roundTripTime = (int)(GetTimestamp() - sendTime);
                      
            remoteAddress = responder;
	        responseStatus = opStatus;

            // A nonzero payload timestamp becomes an elapsed time. Sent at 1000 and received at
            // 1037, it gives 37.
            if (elapsed != 0) {              
                elapsed = (int)(GetTimestamp() - elapsed);
            }
            // A time reported by the native helpers overrides the payload-based value, but only
            // when it is positive.
            if (reportedTime > 0) {
                if (IsUsingIcmpDll() || IsUsingIphlpDll()) {
                    elapsed = (int)reportedTime;
                }
            }
            FireResponse(packetId, responder, opStatus, elapsed);
            if (GetRetryCount() != 0 && !_tzd()) {
                _WXf(false);
            }
  
        }

        public override void RaiseError(int errorCode, string description) {
            if (this.events != null)
                this.events.FireError(errorCode, description);
        }

        public void FireResponse(int requestId, string responder, string description, int responseTime) {
            if (events != null && _BvD == null) {
                events.FireResponse(requestId, responder, description, responseTime);
            }
        }
    }
}
