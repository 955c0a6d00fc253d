/*
 * Sends echo requests to a host and turns ICMP echo replies and destination-unreachable messages
 * into response and error events on the owning sMb. w(host) builds a payload carrying a request id
 * and a send timestamp, then sends it. When ((Ny)this).y() is nonzero and z() is false, it also
 * waits under a lock on aff while YC() holds. Incoming packets reach A, which matches them to the
 * current request id, records source, status and time, and reports through D. Ys, run by the
 * constructor, restores every setting to its default.
 */
using System;
using System.Threading;
using nsoftware.Sys.Internal.Public;

namespace ipw240x
{
    sealed class skE : skh		// Ping client
    {
		private int unreachableCode = -1;
        private int requestId;
        private long sendTime = 0;
        private long responseTime = 0;
        private string responseSource = "";
        private string responseStatus = "";
        int packetSize = 64;
        int dataCharValue = -1;
        
        sMb owner = null;

		internal skE(object du, object zf): base(null, zf)
		{
			if (du is sMb) {
				this.owner = (sMb) du;
			}
            this.Ys();
        }
        
        public override void Ys()
		{
			this.packetSize = 64;
			this.unreachableCode = -1;
			this.requestId = 0;
			this.sendTime = 0L;
			this.responseTime = 0L;
			this.responseSource = "";
			this.responseStatus = "";
			this.dataCharValue = -1;
			this.g(8);
            this.tJ(true);
            this.cuj = false;
			this.bW(60);
		}

        private long GetTimestamp()
		{
			if (NN.N()) {
				try {
					long ticks = sMM.T();
					if (ticks > 0L) {
						return ticks;
					}
				}
				catch (Exception) {
				}
			}
			return Environment.TickCount;
		}

        protected internal override string bk(saF setting)
        {
            // ResponseStatus is read-only: a set request for it fails the DataCharValue test as
            // well and goes to the base class.
            if (setting.w("ResponseStatus") && setting.m())
            {
                return this.responseStatus;
            }
            if (setting.w("DataCharValue"))
            {
                if (setting.m())
                {
                    return "" + this.dataCharValue;
                }
                // A negative value, the default -1, keeps the id, timestamp and 42-filled payload
                // in w(host); any other value is cast to byte (300 becomes 44) and fills the
                // payload from offset 4.
                this.dataCharValue = setting.u();
            }
            else {
                return base.bk(setting);
            }
            return "";
        }

        internal int a()
        {
            return this.packetSize;
        }

        internal void O(int size) {
			// Clamps to 8..65515, so 70000 becomes 65515, and raises ns() through P to at least
			// size + 4 when it is smaller.
			if(size < 8){
				size = 8;
			}
			//if >65515 is 65515
			if(size > 65515){
				size = 65515;
			}
			this.packetSize = size;
            if (size + 4 > this.ns())
			{
				this.P(size + 4);
			}
        }

        protected override bool YY()
		{
			return true;
		}

        internal void g(int value) {
            base.x(value);
        }

        internal int P() {
            return base.iX();
        }

        internal int w() {
            return this.requestId;
        }

        internal string S() {
            return this.responseSource;
        }

        internal int T() {
            return (int)this.responseTime;
        }

        internal string O() {
            return this.responseStatus;
        }

        internal bool q() {
            if (this.YC()) {
                return (this.afi <= 0);
            }
            return true;
        }

        internal void w(string host, string macAddress) {
            // Six 0xFF bytes followed by 16 copies of the decoded MAC form the Wake-on-LAN magic
            // packet; a 6-byte MAC fills exactly 6 + 16 × 6 = 102 bytes.
            Fb sender = new Fb(null, aff);
            byte[] temp = new byte[102];

            byte[] macBytes = saE.sC(saE.a(8, macAddress));
            
            for (int i = 0; i < 6; i++)
            { // destination mac.
                temp[i] = 0xFF;
            }
            for (int i = 0; i < 16; i++)
            { // destination mac - data payload.
                macBytes.CopyTo(temp, 6 + (i * macBytes.Length));
            }
            sender.YQ(host);
            sender.YM(9);
            sender.to(true);
            sender.tW(temp);
        }

        internal void w(string host)
		{
            byte[] payload;
            String msg;
			try
			{
				this.responseSource = "";
				if (host == null || host.Length == 0)
				{
					this.to(false);
					return;
				}
				if (((Ny)this).y() != 0)
				{
					this.to(false);
					this.tJ(true);
				}
				this.YQ(host);
				// When ato is set or the resolved address is IPv6, the default 8 from Ys becomes
				// 128, the ICMPv6 echo request type; any other value set through g is kept.
				if(this.ato || (this.aug != null && this.aug.AddressFamily == System.Net.Sockets.AddressFamily.InterNetworkV6)){
				    if(this.P() == 8)
				        this.g(128);
				}
				if (!this.YC() && (((Ny)this).y() == 0 || this.z()))
				{
					this.tJ(false);
				}
				this.unreachableCode = -1;
				// With the default packetSize of 64 the payload is 60 bytes: bytes 0-3 hold
				// requestId, and unless dataCharValue is set, bytes 4-7 hold sendTime and the rest
				// are 42.
				payload = new byte[this.packetSize - 4];
                this.sendTime = this.GetTimestamp();
                // Because + binds tighter than ^, this is (sendTime + previous requestId) XOR this
                // object's hash code.
                this.requestId = (int)(this.sendTime + this.requestId ^ GetHashCode());
				byte[] field = saE.x(this.requestId, 4);
				Array.Copy(field, 0, payload, 0, field.Length);
				if (this.dataCharValue < 0)
				{
					if (payload.Length > 4)
					{
						field = saE.aE(this.sendTime, 4);
						Array.Copy(field, 0, payload, 4, Math.Min(payload.Length - 4,4));
					}
					for (int i = 8; i < payload.Length; i++)
					{	
						payload[i] = 42;
					}
				}
				else
				{
					for (int i = 4; i < payload.Length; i++)
					{	
						payload[i] = (byte)this.dataCharValue;
					}
				}
				if (!this.YC())
				{
					this.to(true);
				}
				this.Cl();
				this.B(payload, 0, payload.Length);
				// With y() zero or z() true the call returns right after sending, and any reply is
				// handled later by A.
				if (((Ny)this).y() == 0 || this.z())
				{
					return;
				}
				bool lockTaken = false;
				try
				{
					// CF runs repeatedly under the aff lock for as long as YC() is true; in this
					// mode A calls to(false) after a matched reply.
					Monitor.Enter(this.aff, ref lockTaken);
					while (this.YC())
					{
						this.CF();
					}
				}
				finally
				{
					if (lockTaken)
					{
						Monitor.Exit(this.aff);
					}
				}
				if (this.unreachableCode != -1)
				{
					msg = this.GetUnreachableMessage(this.unreachableCode);
					this.bo(new sMu(127, msg));
				}
			}
			catch (Exception ex)
			{
				// Both timing fields are zeroed before rethrowing, so T() reads 0 after a failed
				// ping.
				this.responseTime = ((this.sendTime = 0L));
				throw ex;
			}
			finally
			{
				if (((Ny)this).y() != 0 && this.YC() && !this.z())
				{
					this.to(false);
				}
				((NN)this).r();
			}

            
        }


        private string GetUnreachableMessage(int code)
		{
			// Codes 0-12 follow the ICMPv4 destination-unreachable code list; any other code, such
			// as 13, gives "Destination unreachable: 13."
			switch (code)
			{
			case 0:
				return "Network unreachable.";
			case 1:
				return "Host unreachable.";
			case 2:
				return "Protocol unreachable.";
			case 3:
				return "Port unreachable.";
			case 4:
				return "Fragmentation needed and DF is set.";
			case 5:
				return "Source route failed.";
			case 6:
				return "Destination network down.";
			case 7:
				return "Destination host unknown.";
			case 8:
				return "Source host isolated.";
			case 9:
				return "Communication with destination network administratively prohibited.";
			case 10:
				return "Communication with destination host administratively prohibited.";
			case 11:
				return "Network unreachable for this type of service.";
			case 12:
				return "Host unreachable for this type of service.";
			default:
				return String.Format("Destination unreachable: {0}.", code);
			}
		}

        public override void A(int icmpType, int icmpCode, byte[] data, bool flag, string remoteHost, long elapsed)
		{
			int identifier = 0;
			int tripTime = 0;
			string status = "";
			// Types 0, 8 and 129 are ICMPv4 echo reply, ICMPv4 echo request and ICMPv6 echo reply;
			// 1 and 3 are ICMPv6 and ICMPv4 destination unreachable. Type 8 counts only when iE()
			// or iJ() is true.
			switch (icmpType)
			{
			case 0:
			case 8:
			case 129:
				if (icmpType == 8 && !this.iE() && !this.iJ())
				{
					return;
				}
				if (data.Length < 4)
				{
					return;
				}
				identifier = saE.ah(data, 0);
				if (((Ny)this).y() != 0 && identifier != this.requestId)
				{
					return;
				}
				// With the default payload, bytes 4-7 echo the send timestamp, and the trip time
				// becomes now minus that value; with a fill character it stays 0 unless elapsed
				// replaces it.
				tripTime = this.dataCharValue < 0 && data.Length >= 8 ? saE.ah(data, 4) : 0;
				status = "OK";
				break;
			case 1:
			case 3:
				if (data.Length < 32)
				{
					return;
				}
				// The id is read with BitConverter, in machine byte order, at offset 28 of the
				// returned data, so at least 32 bytes are required.
				identifier = BitConverter.ToInt32(data, 28);
				if (((Ny)this).y() != 0 && identifier != this.requestId)
				{
					return;
				}
				this.unreachableCode = icmpCode;
				status = this.GetUnreachableMessage(this.unreachableCode);
				break;
			default:
				return;
			}
			this.responseTime = (int)(this.GetTimestamp() - this.sendTime);
			this.responseSource = remoteHost;
			this.responseStatus = status;
			if (tripTime != 0)
			{
				tripTime = (int)(this.GetTimestamp() - tripTime);
			}
			if (elapsed > 0L && (this.iE() || this.iJ()))
			{
				tripTime = (int)elapsed;
			}
			this.D(identifier, remoteHost, status, tripTime);
			if (((Ny)this).y() != 0 && !this.z())
			{
				this.to(false);
			}
        }

        public override void Q(int code, string description)
		{
			if (this.owner != null)
			{
				this.owner.FireError(code, description);
			}
		}

        public void D(int id, string source, string status, int time)
		{
			if (this.owner != null && ((NN)this).v == null)
			{
				this.owner.FireResponse(id, source, status, time);
			}
		}
    }
}
