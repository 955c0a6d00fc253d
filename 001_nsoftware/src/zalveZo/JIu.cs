/*
 * Looks up the MX records for the domain part of an address by sending a DNS query over the base
 * transport. The port defaults to 53, and the server comes from the system setting or the
 * registry. D builds the query with request id f and sends it. When a timeout (tpe) is set, D then
 * waits on lock v until qC, v or tI clears pendingId. qC parses the reply, reports every MX record
 * through v to the owner, and keeps the lowest-preference server in mailServer. pendingId is the
 * shared handshake between the sender and the reply handler.
 */
using zalveZo;

namespace zalveZo
{
    using System;
	
	/// <summary>
	/// The core DNS (Domain Name Service) control.
	/// </summary>
	internal class JIu : KCQ
    {	
	 
        #region Private Members
		private string mailServer = "";
		private string hostName = "";
		/// <summary>
		/// Next request id, kept within 1..32767. It fills the first two header bytes of each
		/// query.
		/// </summary>
		protected internal int f = 1;
        /// <summary>
        /// 0 when no caller is waiting. Otherwise it holds the id being waited for, or -1 while qC
        /// is still reporting the records of the awaited reply.
        /// </summary>
        private int pendingId = 0;
        private string status = "";
        private Jud owner = null;
        #endregion
        
		/// <summary>Creates an instance of the control.
		/// </summary>
        public JIu(object sender, object container) : base(sender, container)
        {
            if (sender is Jud)
            {
                this.owner = (Jud)sender;
            }
            Reset();				
		}

        public override void xP()
        {
            Reset();
        }

        private void Reset()
        {
            mailServer = "";
            hostName = "";
            f = 1;
            pendingId = 0;
            status = "";

            LI(60);

            try
            {
                Q(53);

                // Server discovery runs only when not on Mono. It tries the system setting first,
                // then two registry keys in turn. A KQQ from any step leaves the defaults in
                // place.
                if (Type.GetType("Mono.Runtime") == null)
                {
                    if (!ReadSystemDns())
                    {
                        if (!ReadRegistryDns("SYSTEM\\CurrentControlSet\\Services\\Tcpip\\Parameters"))
                        {
                            ReadRegistryDns("System\\CurrentControlSet\\Services\\VxD\\MSTCP");
                        }
                    }
                }
            }
            catch (KQQ)
            {
            }
        }

        private bool ReadRegistryDns(string sKey)
        {

            if (KKz.M())
            {
                string value = KCr.y(sKey);
                if (value.Length > 0)
                {
                    // A registry value may list several servers separated by spaces or commas.
                    // Only the first one is used.
                    string[] parts = value.Split(new char[] { ' ', ',' });
                    LN(parts[0]);
                    return true;
                }
            }
            return false;
        }

        private bool ReadSystemDns()
        {

            if (KKz.M())
            {
                string dns = KCr.s();
                if (dns != null)
                {
                    LN(dns);
                    return true;
                }
            }
            return false;
        }

        #region Public Methods

        public void D(string sHostName)
        {
            lock(base.v) {
                // Null or empty input cancels: it clears the result, status and pending id and
                // releases the connection. xE relies on this.
                if (sHostName == null || sHostName.Length == 0)
                {
                    mailServer = "";
                    status = "";
                    pendingId = 0;
                    try { CL(false); } catch (KQQ) {}
                    return;
                }

                if (pendingId != 0)
                {
                    throw new KQQ(530, "Busy performing current action.");
                }

                // The call waits only when the timeout is positive. With tpe of 0 or less,
                // pendingId stays 0, D returns right after sending, and results arrive only
                // through v.
                if (tpe > 0)
                {
                    pendingId = f;
                }
            }
            
            mailServer = "";
            status = "";
            hostName = sHostName;

            byte[] nameBytes = KQJ.eg(sHostName);
            int i = sHostName.LastIndexOf('@') + 1;
            int j;
            int len;
            // The size covers 12 header bytes, the labels with their length bytes (domain length +
            // 1), a zero terminator and 4 bytes of type and class. For "b.com" that is 12 + 6 + 1
            // + 4 = 23 = 13 + 5 + 5.
            byte[] payload = new byte[13 + sHostName.Length - i + 5];
            int ptr = 0;

            payload[ptr++] = (byte)(f >> 8);
            payload[ptr++] = (byte)(f & 0xff);
            // A third byte of 0x01 sets recursion desired. Header bytes 4 and 5 give one question,
            // and the other counts are zero.
            payload[ptr++] = 0x01;
            payload[ptr++] = 0;
            payload[ptr++] = 0;
            payload[ptr++] = 1;
            payload[ptr++] = 0;
            payload[ptr++] = 0; 
            payload[ptr++] = 0;
            payload[ptr++] = 0;
            payload[ptr++] = 0;
            payload[ptr++] = 0;
            // Splits the domain at dots into length-prefixed labels, so "b.com" becomes 1 "b" 3
            // "com".
            do {
                j = sHostName.IndexOf('.', i);
                if (j == -1) {
                    len = sHostName.Length - i;
                }
                else {
                    len = j - i;
                }

                payload[ptr++] = (byte)len;
                KQE.s(nameBytes, i, payload, ptr, len);
                ptr += len;
                i = j + 1;
            } while (j != -1);
            payload[ptr++] = 0;
            payload[ptr++] = 0;
            // Query type 15 (MX), class 1 (IN).
            payload[ptr++] = 15;
            payload[ptr++] = 0;
            payload[ptr++] = 1;

            // Advances the id after it has been copied into pendingId and the header. 32767 wraps
            // to 0 and is bumped to 1, so 0 is never sent.
            f++;
            f &= 0x7fff;
            if (f == 0) f++;

            try
            {
                long st = KQE.o();

                if (!NC()) CL(true);
                u(payload);

                // Loops until qC, v or tI clears pendingId or NC() turns false. The remaining time
                // is the start plus tpe*tpg minus now, in KQE.o() units. At zero it throws
                // Timeout, and the finally still clears pendingId.
                lock (base.v) {
                    while (NC() && pendingId != 0) {
                        int tm = (int)(st + tpe*tpg - KQE.o());
                        if (tm <= 0) throw new KQQ(201, "Timeout.");
                        Lv(tm);
                    }
                }
            }
            finally
            {
                lock (base.v) pendingId = 0;
            }
        }

        internal override void xE()
        {
            D(null);
        }

        public int K()
        {
            return Cx();
        }
		public void Q(int iPort)
		{
			this.JC(iPort);
		} 
		public string R()
		{
			return Cf();
		}
		public virtual void LN(string sDNSServer)
		{
			GY(sDNSServer);
		}

        public bool o()
        {
            return (pendingId == 0);
        }

        public string D()
        {
            return mailServer;
        }
		
        public int e()
        {
            lock (base.v)
            {
                return f;
            }
        }
        public void u(int iRequestId)
        {
            lock (base.v)
            {
                // Ids are limited to 1..32767, the same range as the wrap applied after each
                // query.
                if (iRequestId < 1 || iRequestId > 32767)
                {
                    throw new KQQ(202, "RequestId out of range.");
                }
                f = iRequestId;
            }
        }

        public virtual string xY()
        {
            return status;
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Appends the dotted name at offset to buffer. Returns the offset just past the name at
        /// its original position, or data.Length if the data ends early.
        /// </summary>
        private int ReadName(byte[] data, int offset, KdJ buffer)
        {
            if (!(offset < data.Length)) return data.Length;
            int retPtr = 0;
            int jumps = 0;
                
            while (data[offset] != 0)
            {
                // A byte with either top bit set starts a 2-byte compression pointer whose low 14
                // bits give the new offset. For example, C0 0C at offset 30 jumps to 12, and the
                // returned offset becomes 32.
                if ((data[offset] & 0xc0) > 0)
                {
                    if (offset + 2 > data.Length) return (retPtr > 0 ? retPtr : data.Length);
                    if (retPtr == 0) retPtr = offset + 2;
                    // Caps the number of jumps at data.Length, so pointers that loop cannot spin
                    // forever.
                    if (++jumps > data.Length) return retPtr;
                    offset = KQJ.V(data, offset, 2) & 0x3fff;
                }
                else
                {
                    int len = data[offset];
                    if (offset + 1 + len > data.Length) return (retPtr > 0 ? retPtr : data.Length);
                    if (buffer.s() > 0) buffer.GO('.');
                    buffer.GO(KQJ.Cj(data, offset + 1, len));
                    offset += len + 1;
                }
                if (offset >= data.Length) return (retPtr > 0 ? retPtr : data.Length);
            }

            // Without a pointer the name ends after its zero byte, hence offset + 1.
            return (retPtr > 0 ? retPtr : offset+1);
        }

        #endregion

        #region Event Delegation Methods

        public override void qC(byte[] response, string remoteHost, int remotePort)
        {
            KdJ buffer = new KdJ();
            // Replies shorter than the 12-byte header are dropped silently, so a waiting D keeps
            // waiting until its timeout.
            if (response.Length < 12) return;

            int id = KQJ.V(response, 0, 2);
            // The low four bits of the fourth header byte hold the DNS response code, where 0
            // means success.
            int rc = response[3] & 0x0f; 
            int ptr = 12;
            bool ok = false;

            if (rc != 0)
            {
                switch (rc) 
                {
                    case 1: status = "Format error";break;
                    case 2: status = "Server failure";break;
                    case 3: status = "Name error";break;
                    case 4: status = "Not implemented";break;
                    case 5: status = "Refused";break;
                    default: status = "Unknown Error";break;                
                }
                // On error the question name is read only so that v can report which host failed.
                // Because pendingId still equals id, v releases the waiter at once.
                ReadName(response, ptr, buffer);
                v(id, buffer.X(), "", 0, 0, rc, status, ok);
            }
            else 
            {
                int questions = KQJ.V(response, 4, 2);
                int answers = KQJ.V(response, 6, 2);
                int authorities = KQJ.V(response, 8, 2);

                // A reply with no answers is reported through v with code 100, which also releases
                // the waiter.
                if (answers == 0) 
                {
                    status = "No mail servers were found.";
                    v(id, buffer.X(), "", 0, 0, 100, status, ok);
                    return;
                }
                
                // Each question is a name followed by 4 bytes of type and class. These are skipped
                // to reach the answers.
                for (int i = 0; i < questions; i++) 
                {
                    // Read queries too for don't mess up :)
                    ptr = ReadName(response, ptr, buffer) + 4;                    
                }

                string bestServer = "";
                int bestPreference = 65535;
                // Setting pendingId to -1 keeps the per-record v calls from matching it. The
                // waiter in D is therefore released only after mailServer is set below.
                bool deferSignal = (id != 0 && id == pendingId);
                if (deferSignal)
                {
                    pendingId = -1;
                }
 
                for (int i = 0; i < answers; i++) 
                {
                    KdJ name = new KdJ();
                    // Read answers
                    ptr = ReadName(response, ptr, name);
                    // Stops when fewer than the 10 fixed bytes (type, class, TTL, data length)
                    // remain.
                    if (ptr + 10 > response.Length) break;
                    int recordType = KQJ.V(response, ptr, 2); ptr += 2;
                    int recordClass = KQJ.V(response, ptr, 2); ptr += 2;
                    int ttl = KQJ.V(response, ptr, 4); ptr += 4;
                    int dataLength = KQJ.V(response, ptr, 2); ptr += 2;

                    // MX data is a 2-byte preference followed by the exchange name. Other record
                    // types are skipped using their data length.
                    if (recordType == 15 && recordClass == 1 && ptr + 2 <= response.Length) 
                    {
                        int pref = KQJ.V(response, ptr, 2);
                        name = new KdJ();
                        ReadName(response, ptr + 2, name);
                        // Only a strictly lower preference wins, so among equal preferences the
                        // first record is kept.
                        if (pref < bestPreference)
                        {
                            bestPreference = pref;
                            bestServer = name.X();
                        }
                        v(id, buffer.X(), name.X(), pref, ttl, rc, "OK", ok);
                    }
                    ptr += dataLength;
                }
                
                mailServer = bestServer;
                status = "OK";
                // Skipped if tI has reset pendingId in the meantime.
                if (deferSignal && pendingId == -1)
                {
                    pendingId = 0;
                    KQd.s(base.v);
                }
            }
        }

        public virtual int xC()
        {
            return 0;
        }

        public virtual void v(int requestId, string host, string server, int pref, int ttl, int errorCode, string errorText, bool success)
        {
            // A matching id means this is the reply D is waiting for, so the id is cleared and
            // lock v is signalled.
            if (requestId == pendingId)
            {
                pendingId = 0;
                KQd.s(base.v);
            }

            if (owner != null) owner.FireResponse(requestId, host, server, pref, ttl, errorCode, errorText, success);            
        }

        public override void tI(int errorCode, string description)
        {
            // Clearing the pending id lets a waiting D stop looping and return.
            pendingId = 0;
            if (owner != null) owner.FireError(errorCode, description);
        }

        #endregion
	}
}
