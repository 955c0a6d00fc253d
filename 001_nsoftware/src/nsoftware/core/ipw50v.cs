/*
 * Looks up the mail (MX) servers for an address's domain with a DNS query on port 53. The lookup
 * method a(JString) builds the query and hands it to the base class. When d is positive, it then
 * waits on the lock object until pendingId is cleared or the timeout, d scaled by 1000, runs out.
 * The packet handler parses the reply and reports each MX record and any error through the virtual
 * a(int, ...) callback, which forwards to the owner when that is an ipw50h. A nonzero pendingId
 * means a lookup is outstanding and ties the waiting call to its reply.
 */
using System;
using nsoftware.core.j2cs;
using JString = nsoftware.core.j2cs.ipw50v;
namespace nsoftware.core
{
	internal class ipw50v:ipw50bd
	{
		private const int MaxPreference = 65535;
		private const int DnsPort = 53;
		private JString mailServer = JString.a("");
		private JString lastAddress = JString.a("");
		private int requestId = 1;
		private int pendingId = 0;
		private JString status = JString.a("");
		internal ipw50h h = null;
		public ipw50v(System.Object owner, System.Object lockObject):base(owner, lockObject)
		{
			if (owner is ipw50h)
			{
				h = (ipw50h) owner;
			}
			try
			{
				a(ipw50v.DnsPort);
			}
			catch (ipw50ax)
			{
			}
		}
		public void  b(JString address)
		{
			a(address);
		}
		public int f()
		{
			int result = base.aa();
			return result;
		}
		public void  a(int port)
		{
			base.y(port);
		}
		public JString d()
		{
			JString result = JString.a(base.af());
			return result;
		}
		public void  c(JString address)
		{
			b(JString.a(address));
		}
		public JString b()
		{
			JString result = lastAddress;
			return result;
		}
		public JString a()
		{
			JString result = mailServer;
			return result;
		}
		public int c()
		{
			int result;
			lock (this.ho)
			{
				result = requestId;
			}
			return result;
		}
		public void  b(int id)
		{
			lock (this.ho)
			{
				// Keeps ids to 15 bits: 40000 becomes 7232, and zero or negative input becomes 1.
				requestId = id > 0?(id & 32767):1;
			}
		}
		public JString e()
		{
			JString result = status;
			return result;
		}
		/// <summary>
		/// Decodes a possibly compressed domain name into name and returns the offset just past the
		/// name's start position: after the first pointer if one was followed, else after the zero
		/// byte. Returns packet.Length when the name runs off the packet, so the callers' bounds
		/// checks stop parsing.
		/// </summary>
		private int ReadName(byte[] packet, int offset, ipw50g name)
		{
			int next;
			if (offset >= packet.Length)
			{
				return 0;
			}
			next = 0;
			int jumps = 0;
			while (packet[offset] != 0)
			{
				if ((packet[offset] & 192) > 0)
				{
					// Counting jumps up to the packet length stops pointer loops.
					if (offset + 1 >= packet.Length || ++jumps > packet.Length)
					{
						return packet.Length;
					}
					if (next == 0)
					{
						next = offset + 2;
					}
					// A pointer's low 14 bits give an absolute offset; C0 0C jumps to 12, the
					// first name after the header.
					offset = ((packet[offset] & 63) << 8) + packet[offset + 1];
				}
				else
				{
					if (offset + 1 + packet[offset] > packet.Length)
					{
						return packet.Length;
					}
					if (name.g() > 0)
					{
						name.a('.');
					}
					name.a(JString.a(ipw50bm.a(packet, offset + 1, packet[offset])));
					offset += packet[offset] + 1;
				}
				if (offset >= packet.Length)
				{
					return packet.Length;
				}
			}
			return next > 0?next:offset + 1;
		}
		public override void  a(byte[] packet, JString remoteHost, int remotePort)
		{
			ipw50g queryName = new ipw50g();
			if (packet.Length < 12)
			{
				return ;
			}
			int id = (packet[0] << 8) + packet[1];
			// The low four bits of byte 3 hold the response code.
			int rcode = (packet[3] & 15);
			int ind = 12;
			int qdc;
			int anc;
			if (rcode != 0)
			{
				int switchTemp0 = rcode;
				switch (switchTemp0)
				{
					
					case 1: 
						status = JString.a("Format error");
						break;
					
					case 2: 
						status = JString.a("Server failure");
						break;
					
					case 3: 
						status = JString.a("Name error");
						break;
					
					case 4: 
						status = JString.a("Not implemented");
						break;
					
					case 5: 
						status = JString.a("Refused");
						break;
					
					default: 
						status = JString.a("Unknown Error");
						break;
					
				}
				// Only the first question's name is read here, for the error callback.
				ReadName(packet, ind, queryName);
				a(id, queryName.h(), JString.a(""), 0, 0, rcode, status);
				return ;
			}
			else
			{
				qdc = (packet[4] << 8) + packet[5];
				anc = (packet[6] << 8) + packet[7];
			}
			if (anc == 0)
			{
				status = JString.a("No mail servers were found.");
				// An empty answer is reported with code 100 and an empty query name, since the
				// question has not been parsed yet.
				a(id, queryName.h(), JString.a(""), 0, 0, 100, status);
				return ;
			}
			for (int qi = 0; qi < qdc; qi++)
			{
				if (ind >= packet.Length)
				{
					break;
				}
				// Each question is a name followed by a 2-byte type and a 2-byte class.
				ind = ReadName(packet, ind, queryName) + 4;
			}
			JString ms = JString.a("");
			// Setting pendingId to -1 stops the per-record callbacks, which compare the id with
			// pendingId, from clearing it early. The waiter is notified once, after all records.
			bool deferSignal = (id != 0 && id == pendingId);
			if (deferSignal)
			{
				pendingId = - 1;
			}
			for (int ai = 0; ai < anc; ai++)
			{
				ipw50g abn = new ipw50g();
				if (ind >= packet.Length)
				{
					break;
				}
				ind = ReadName(packet, ind, abn);
				// Ten fixed bytes follow the owner name: type, class, a 4-byte TTL and the data
				// length.
				if (ind + 10 > packet.Length)
				{
					break;
				}
				int typ = (packet[ind] << 8) + packet[ind + 1];
				ind += 2;
				int cls = (packet[ind] << 8) + packet[ind + 1];
				ind += 2;
				int ttl = (packet[ind] << 24) + (packet[ind + 1] << 16) + (packet[ind + 2] << 8) + packet[ind + 3];
				ind += 4;
				int rlen = (packet[ind] << 8) + packet[ind + 1];
				ind += 2;
				if (ind + rlen > packet.Length)
				{
					break;
				}
				// Type 15 with class 1 is an MX record: a 2-byte preference, then the exchange
				// name.
				if (typ == 15 && cls == 1 && rlen > 2)
				{
					int pref = (packet[ind] << 8) + packet[ind + 1];
					abn = new ipw50g();
					ReadName(packet, ind + 2, abn);
					if (pref < ipw50v.MaxPreference)
					{
						// mailServer ends as the last qualifying record in packet order, not the
						// one with the lowest preference.
						ms = abn.h();
					}
					a(id, queryName.h(), abn.h(), pref, ttl, rcode, JString.a("OK"));
				}
				ind += rlen;
			}
			mailServer = ms;
			status = JString.a("Ok");
			if (deferSignal && pendingId == - 1)
			{
				pendingId = 0;
				ipw50b.a(this.ho);
			}
		}
		public void  a(JString address)
		{
			lock (this.ho)
			{
				if (address == null || address.d() == 0)
				{
					mailServer = JString.a("");
					status = JString.a("");
					pendingId = 0;
					try
					{
						e(false);
					}
					catch (ipw50ax)
					{
					}
					return ;
				}
				
				if (pendingId != 0)
				{
					throw new ipw50ax(530);
				}
				
				// With d at zero no pendingId is set, so the call returns after handing off the
				// query without waiting.
				if (((ipw50al)this).d > 0)
				{
					pendingId = requestId;
				}
			}
			mailServer = JString.a("");
			status = JString.a("");
			lastAddress = address;
			byte[] data = ipw50bm.c(address);
			int start = address.a('@') + 1;
			byte[] msg = new byte[13 + address.d() - start + 5];
			int ip = 0;
			msg[ip++] = (byte) (requestId >> 8);
			msg[ip++] = (byte) (requestId & 255); // unique ID
			// 0x0100 sets the recursion-desired bit.
			msg[ip++] = 1;
			msg[ip++] = 0; // 16 bit control
			msg[ip++] = 0;
			msg[ip++] = 1; // 1 question
			msg[ip++] = 0;
			msg[ip++] = 0;
			msg[ip++] = 0;
			msg[ip++] = 0;
			msg[ip++] = 0;
			msg[ip++] = 0;
			int ie;
			do 
			{
				ie = address.b('.', start);
				int length;
				if (ie == - 1)
				{
					length = address.d() - start;
				}
				else
				{
					length = ie - start;
				}
				msg[ip++] = (byte) length;
				ipw50s.a(data, start, msg, ip, length);
				ip += length;
				// After the last label ie is -1, which ends the loop.
				start = ie + 1;
			}
			while (ie != - 1);
			msg[ip++] = 0;
			msg[ip++] = 0;
			msg[ip++] = 15; // 0x000f == MX records
			msg[ip++] = 0;
			msg[ip++] = 1; // 0x0001 == Inet class
			// The next id wraps within 15 bits and skips zero, since zero means no pending lookup.
			requestId++;
			requestId &= 32767;
			if (requestId == 0)
			{
				requestId++;
			}
			try
			{
				long now = ipw50s.a();
				if (!ak())
				{
					e(true);
				}
				base.b(msg);
				lock (this.ho)
				{
					while (ak() && pendingId != 0)
					{
						// Milliseconds left of the d-based timeout, counted from just before the
						// query was handed off; running out throws error 301.
						int remaining = (int) (now + (((ipw50al)this).d * 1000) - ipw50s.a());
						if (remaining <= 0)
						{
							throw new ipw50ax(301, JString.a("Timed out."));
						}
						ab(remaining);
					}
				}
			}
			finally
			{
				lock (this.ho)
				{
					// Cleared on every exit, so later lookups are not refused with error 530.
					pendingId = 0;
				}
			}
		}
		public virtual void  a(int id, JString domain, JString server, int preference, int ttl, int code, JString description)
		{
			// Clears pendingId and notifies the waiting lookup when the reply's id matches the
			// pending one.
			if (id == pendingId)
			{
				pendingId = 0;
				ipw50b.a(this.ho);
			}
			if (h != null)
			{
				h.a(id, domain, server, preference, ttl, code, description);
			}
		}
		public override void  a(ipw50ax error)
		{
			pendingId = 0;
			if (h != null)
			{
				h.a(error.b(), error.c());
			}
		}
	}
}
