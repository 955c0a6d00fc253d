/*
 * Runs an ICMP route trace (dJh) and forwards a datagram component's events to its owner (dJJ).
 * dJh.l(String) sends one probe per hop, passing Gd the 1-based hop number. It then polls under
 * the abgr lock until Ta, fed by incoming packets, sets that hop's m_iThreadStatus slot (1 reply,
 * 2 unreachable, 3 other answer, 4 timed out) or the per-hop limit passes. Each hop has a dJp
 * entry in m_TraceStatusCollection, indexed by hop, and is reported through proto. In async mode
 * each hop also gets a reverse DNS lookup, and m_iTimerCounter lets the trace wait for those
 * lookups before busy clears.
 */
namespace ipw240p 
{
    using System;
    using System.Net;
    using System.Net.Sockets;

    internal sealed class dJh : dhM
	{
		private int m_iMaxHops = 64;
		private int m_iCurrentHop = 0;
		private int m_iMaxProbes = 10;
		private int m_iInitialHopTimeout = 1000;
		private int m_iProcessID;
		private int[] m_iThreadStatus = new int [256];
		private bool m_bAsyncMode = false;
		private AsyncCallback m_ACBDNS;
		private IAsyncResult[] m_ARDNSThread = new IAsyncResult[256];
		private int m_iTimerCounter = 0;
		private dqi m_TraceStatusCollection = new dqi();

		private bool m_bBusy = false;
		private dJx proto = null;
		
		// Construction
		internal dJh(Object sender, Object owner) : base(null, owner)
		{
			if (sender is dJx) {
				proto = (dJx) sender;
			}
			
	        m_ACBDNS = new AsyncCallback(ACBDNS);
			Yd();
		}

		public override void Yd()
		{
			base.Yd();
			this.m_iMaxHops = 64;
			this.m_iCurrentHop = 0;
			this.m_iMaxProbes = 10;
			this.m_iInitialHopTimeout = 1000;
			this.m_iProcessID = 0;
			this.m_iThreadStatus = new int [256];
			this.m_bAsyncMode = false;
			m_iTimerCounter = 0;
			m_TraceStatusCollection = new dqi();
			m_bBusy = false;
			this.KJ(60); 
			((Jel) this).j(true);
			if (System.Environment.OSVersion.Version.Major >  5) {
				M(true);
			}
		}

		/// <summary>
		/// Uses dJl.O() when dof.A() allows it, and falls back to Environment.TickCount when that
		/// call throws or returns zero or less.
		/// </summary>
		private long GetHPTime()
		{
			if (dof.A())
			{
				try
				{
					long llRetVal = dJl.O();
					if (llRetVal > 0) return llRetVal;
				}
				catch (Exception) {}
			}
			return System.Environment.TickCount;
		}

		/// <summary>
		/// Treated as a boolean. Reading returns True only when the hop timeout is 1. Writing true
		/// sets 1 and false sets 1000, so the per-hop limit with 10 probes is 10 or 10000 time
		/// units.
		/// </summary>
		protected internal override String KX(doT e)
		{
			if (e.GN("HopTimeoutInMilliseconds"))
			{
				if (e.l()) 
				{	
					return (m_iInitialHopTimeout == 1 ? true.ToString() : false.ToString()) ?? "";
				}
				else m_iInitialHopTimeout = e.c() ? 1 : 1000;
			}
			else return base.KX(e);
			
			return "";
		}

		private void CallStatusReset()
		{
			m_iCurrentHop = 0;
			for (int i = 0; i < 256; i++) 
			{
				m_iThreadStatus[i] = 0;
			}
			m_TraceStatusCollection.Clear();
		}

		
		public dqi M()
		{
	    	return m_TraceStatusCollection;
		}


		public int B()
		{
			return m_iMaxHops;
		}

		/// <summary>
		/// Negative values clamp to 0, which the trace loop treats as 255 hops.
		/// </summary>
		internal void A(int value)
		{
			m_iMaxHops = value < 0 ? 0 : value;
		}

		internal int l()
		{
			return m_iMaxProbes;
		}

		internal void n(int value)
		{
			m_iMaxProbes = value;
		}

		
		private void setBa(bool newValue)
		{
			if (m_bBusy == newValue) return;
			m_bBusy = newValue;
			base.dP(newValue);
		}

		private bool getBa()
		{
			return m_bBusy;
		}

		public bool s()
		{
			return (getBa() == false);
		}
		
		protected override int eJ()
		{
			// Time left is ydm + k() × T − dqG.M(), capped at probes × hop timeout (10 × 1000 =
			// 10000 by default). When nothing is left, the base timeout applies.
			int actualTimeout = (int) (ydm + ((Jel) this).k() * base.T  - dqG.M());
			actualTimeout = System.Math.Min(actualTimeout, l() * m_iInitialHopTimeout);
			if (actualTimeout > 0) {
				return actualTimeout;
			}

			return base.eJ();
		}

		protected override bool eY()
		{
			return false;
		}

		public override void GV(string newValue)
		{
			// An empty value just calls base.dP(false). Any other value is refused with 17312
			// while a trace runs.
			if ( (newValue == null) || (newValue.Length == 0)) {
				base.dP(false);
			} else {
				if (getBa()) {
	                throw new dqJ(17312, "Busy performing current action.");
				}
				
				base.GV(newValue);
			}
		}


		internal bool r()
		{
			return m_bAsyncMode;
		}

		internal void E(bool newValue)
		{
			m_bAsyncMode = newValue;
		}

		
		//  ICMP-specific trace method
		internal void l(String newValue)
		{
			GV(newValue);
			Sz();
			setBa(true);
			CallStatusReset();
			base.pv(newValue);
		
			if (aaxz || aays != null && aays.AddressFamily == AddressFamily.InterNetworkV6) 
			{
				H(128);
			} 
			else 
			{
				H(8);
			}
		
			v(0);
			var hpTime = GetHPTime();
			// The low 24 bits of the clock act as an identifier, and Ta drops replies whose echoed
			// identifier differs.
			m_iProcessID = (int) ((hpTime) & 0x00FFFFFF);
		
			// Byte 0 holds the hop index and bytes 1–3 the identifier, low byte first. Bytes 4–19
			// are 42 and byte 20 stays 0.
			var bytes = new byte[21];
			bytes[1] = (byte) m_iProcessID;
			bytes[2] = (byte) (m_iProcessID >> 8);
			bytes[3] = (byte) (m_iProcessID >> 16);
		
			for (int d = 4; d < 0x14; d++) 
			{
				bytes[d] = 42;
			}

			try 
			{
				m_iTimerCounter = 0;
				dJp item = null;
				m_iCurrentHop = 0;
				for (; m_iCurrentHop < (m_iMaxHops != 0 ? m_iMaxHops : 255) && base.bq(); m_iCurrentHop++) 
				{
					item = new dJp();
					m_TraceStatusCollection.k(item);
					m_ARDNSThread[m_iCurrentHop] = null;
					bytes[0] = (byte) m_iCurrentHop;
					Gd(m_iCurrentHop + 1);
					item.b = GetHPTime();
		                
					// Errors 135 and 201 call YJ() under abgr first. After 135 the send is
					// retried; after 201 the send is skipped but the status wait still runs. Any
					// other code propagates.
					while (true) 
					{ 
						try
						{		
							this.w(bytes, 0, bytes.Length);
							break;
						}
						catch (dqJ ee)
						{
							if (ee.l() != 135 && 
								ee.l() != 201) 
							{														
								throw ee;
							}
							
							lock (abgr)
							{
								YJ();	   
							}
							
							if (ee.l() == 201)
								break;

						}
					}
		
					lock (abgr)
					{
						// The loop exits when Ta sets a nonzero status or bq() turns false. Once
						// probes × hop timeout has passed, the hop is marked 4 with an empty
						// address.
						while (m_iThreadStatus[m_iCurrentHop] == 0 && base.bq()) 
						{
							if (GetHPTime() > item.b + m_iMaxProbes * m_iInitialHopTimeout) 
							{										
								item.M("");
								m_iThreadStatus[m_iCurrentHop] = 4;
								break;
							}
							
							YJ();
						}

						string emsg = "Hop " + m_iCurrentHop;
						// Timed-out hops carry an empty address, so M starts no lookup for them.
						// Counting them here, and hops still at 0, lets the async wait in finally
						// reach m_iCurrentHop.
						if (m_iThreadStatus[m_iCurrentHop] == 4) 
						{
							item.l(-1);
							emsg = emsg + " timed out.";
							item.H(17302);
							item.v(emsg);
							WX(17302, emsg);
							m_iTimerCounter += 1;
						} 
						else if (m_iThreadStatus[m_iCurrentHop] == 2) 
						{
							emsg = emsg + " destination unreachable.";
							item.H(17303);
							item.v(emsg);
							WX(17303, emsg);
						}
						else if (m_iThreadStatus[m_iCurrentHop] == 0) 
						{
							m_iTimerCounter += 1;
						}

						M(m_iCurrentHop, item.s(), item.B());
					}
				}
			}
			finally
			{
				try 
				{
					// Waits until counted hops and DNS callbacks reach the hops sent, or busy
					// clears. Busy is reset even on error.
					if (m_bAsyncMode) 
					{
						lock (abgr)
						{
							while (m_iTimerCounter < m_iCurrentHop && getBa())
							{
								YJ();
							}
						}
					}
				}
				finally
				{
					setBa(false);
				}
			}
		}
		 
		internal void M(int HopNumber, string HopAddress, int SampleNumber)
		{
			// Starts at most one lookup per hop, with the zero-based hop as state, then raises the
			// hop event numbered from 1.
			if (m_bAsyncMode && HopAddress.Length > 0 && m_ARDNSThread[HopNumber] == null) 
			{
				m_ARDNSThread[HopNumber] = Dns.BeginResolve(HopAddress, m_ACBDNS, HopNumber);
			}
			p(HopNumber + 1, HopAddress, SampleNumber);
		}

		
    	private void ACBDNS(IAsyncResult ar)
    	{
			int index = (int) ar.AsyncState;
			
			// Stale results are ignored, but every callback, failed lookups included, still
			// increments m_iTimerCounter.
			if (m_ARDNSThread[index] == ar) 
			{ 
				dJp t; 
				t = (dJp) m_TraceStatusCollection.w(index); 
				
				try
				{
					IPHostEntry d = Dns.EndResolve(ar);
					t.p(d.HostName);
				}
				catch (Exception ee)
				{
					t.p("Address could not be resolved. " + ee.Message);
				}
			
				l(index + 1, 0, t.x());
			}
			
			m_iTimerCounter += 1;
		}

		
		public override void Ta(int evID, int evInfo, byte[] evData, bool evAddress, string hopIPAddress, long rtt)
		{
			long tNow = GetHPTime();
			int HopNumber = 0;
			int iEvIDCheck = 0;
			dJp evd;
			int iElapsed;
			
			// Events 0 and 129 set status 1, and events 1, 3 and 11 set 2 or 3; other ids are
			// ignored. Identifier checks run only when neither base.A() nor base.n() is true.
			switch (evID) 
			{
                    case 8:
                        if (!base.A() && !base.n())
                        {
							return;
						}
                        break;
                    case 0:
                    case 129:
						if (!base.A() && !base.n()) 
						{
							if (evData.Length < 4) 
							{
								return;
							}
							
							iEvIDCheck = evData[1] | (evData[2] << 8) | (evData[3] << 16);
							if (!(iEvIDCheck == m_iProcessID)) 
							{
								return;
							}
						}
						
						HopNumber = evData[0];
						m_iThreadStatus[HopNumber] = 1;
						break;
                    case 1:
                    case 3:
                    case 11:
						if (!base.A() && !base.n()) 
						{
							if (evData.Length < 32) 
							{
								return;
							}
							
							int test = aaxz ? 20 : 0;
		                    // The hop byte sits at offset 28 and the identifier at 29–31, or at 48
		                    // and 49–51 when aaxz adds 20.
		                    iEvIDCheck = (evData[29 + test]) | ((evData[29 + test + 1] << 8) + (evData[29 + test + 2] << 16));
							if (!(iEvIDCheck == m_iProcessID)) 
							{
								return;
							}
							
							HopNumber = evData[29 + test - 1];
						} 
						else 
						{
							HopNumber = m_iCurrentHop;
						}
						
						// With aaxz set, event 1 means unreachable (2); otherwise event 3 does.
						// The other ids give 3.
						if (aaxz) 
						{
							m_iThreadStatus[HopNumber] = evID == 1 ? 2 : 3;
						} 
						else 
						{
							m_iThreadStatus[HopNumber] = evID == 3 ? 2 : 3;
						}
                        break;
                    default:
                        return;
				}

				evd = (dJp) m_TraceStatusCollection.w(HopNumber);
				// Elapsed time is the low 32 bits of the difference from the send time, replaced
				// by a positive rtt when base.A() or base.n() is true. At or past probes × hop
				// timeout, the hop becomes a timeout instead of storing the address.
				iElapsed = (int) ((tNow - evd.b)  & 0xffffffff);
				
				if (rtt > 0 && (base.A() || base.n()))
				{
					iElapsed = (int) rtt;
				}
				
				if (iElapsed < (m_iInitialHopTimeout * m_iMaxProbes)) 
				{
					evd.M(hopIPAddress);
					evd.l(iElapsed);
				} 
				else 
				{
					m_iThreadStatus[HopNumber] = 4; //TimedOut
				}

				// A reply calls base.dP(false), the same call setBa(false) makes.
				if (m_iThreadStatus[HopNumber] == 1) 
				{
					base.dP(false);
				}
				
				dqd.g(abgr);
			}

			public override void WX(int ecode, string emsg)
			{
				if (proto != null)
				{
					proto.FireError(ecode, emsg);
				}
			}
			
			public void p(int hopNumber, string hopName, int timeElapsed)
			{
				// Hop and resolve events reach proto only while abgo is null, whereas WX forwards
				// errors regardless.
				if (proto != null && abgo == null)
				{
					proto.FireHop(hopNumber, hopName, timeElapsed);
				}
			}
				
			public void l(int hopNumber, int timeElapsed, string hopResolve)
			{
				if (this.proto != null && abgo == null)
				{
					this.proto.FireHopResolved(hopNumber, timeElapsed, hopResolve);
				}
			}
	}    

   /// <summary>
   /// Passes data, ready-to-send and error events to a Jfq owner when one was given.
   /// </summary>
   internal class dJJ : dhy
    {
		private Jfq owner;
		   
        // Construction
		internal dJJ(Object o, Object parent) : base(parent) 
		{
			if (o is Jfq)
			{
				this.owner = (Jfq) o;
			}
		}

		protected override string ee()
		{
			return "";
		}
		
        protected override void eh()
        {
            base.eh();
            // When aayg or aayh is nonzero, calls dha.l after the base step. eW calls it before
            // the base step, with the two socket arguments swapped.
            if ((aayg != 0) || (aayh != 0)) dha.l((Socket) null, aayp, ref aayi, aayg, ref aayj, aayh);
        }

        protected override void eW()
        {
            if ((aayg != 0) || (aayh != 0)) dha.l(aayp, (Socket) null, ref aayi, aayg, ref aayj, aayh);
            base.eW();
        }

        protected internal override string KX(doT e)
        {
        	// UseConnection and AcceptData are readable and writable. DataToSend is write-only:
        	// its text is decoded by dqp.CB and passed to p.
        	if (e.GN("UseConnection"))
        	{
        		if (!e.l())
        		{
	        		j(e.c());
    	    		return "";
        		}
        		else
	        	{
                    return this.g().ToString() ?? "";
                }
        	}
            else if (e.GN("AcceptData"))
            {
		        if (!e.l())
        		{
	        		pI(e.c());
    	    		return "";
        		}
        		else
	        	{
                    return this.CI().ToString() ?? "";
                }            	
            }
            else if (e.GN("DataToSend") && !e.l())
        	{
	        	byte[] b = dqp.CB(e.v());
	        	this.p(b);
	        	return "";
        	}else
   				return base.KX(e);
    	}

   		public override void Ld(byte[] msg, string address, int port)
   		{
   			if (this.owner != null && abgo == null)
   			{
            	this.owner.FireDataIn(msg, address, port);
		   	}
       	}
		
		public override void WX(int errorCode, String description)
		{
			if (this.owner != null)
			{
				this.owner.FireError(errorCode, description);
			}
       	}
       	
       	public override void PY()
       	{
			if (this.owner != null && abgo == null)
       		{
	            this.owner.FireReadyToSend();
       		}
       	}
    }
}
