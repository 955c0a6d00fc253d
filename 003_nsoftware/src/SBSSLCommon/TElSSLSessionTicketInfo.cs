/*
 * Stores one session ticket: its opaque bytes, key, nonce, hash and cipher identifiers, server
 * name and an attached session object. Expiry and age are computed on demand from the creation
 * tick count and the lifetime, and a zero lifetime makes the ticket count as expired.
 */
using SBConstants;
using SBX509;
using SBSSLConstants;
using SBRDN;
using SBStrUtils;
using SBUtils;
using SBBaseClasses;
using SBCustomCertStorage;
using SBPEM;
using SBEncoding;
using SBDateUtils;
using SBBufferUtils;

namespace SBSSLCommon
{
	public class TElSSLSessionTicketInfo : SBBaseClasses.TSBDisposableBase
	{
		protected internal uint FCreated;
		protected internal uint FTicketLifetime;
		protected internal uint FTicketAgeAdd;
		protected internal byte[] FTicketNonce;
		protected internal byte[] FTicket;
		protected internal byte[] FKey;
		protected internal int FHashAlgorithm;
		protected internal short FCipherSuite;
		protected internal string FServerName;
		protected internal object FSessInfo;
		protected internal bool FFreeOnRelease;
		
		protected internal bool GetExpired()
		{
			bool result;
			uint tickCount = SBDateUtils.__Global.GetTickCount();
			// The lifetime is multiplied by 1000 before it is compared with the elapsed ticks, and
			// a zero lifetime short-circuits to expired without reading the clock.
			result = (FTicketLifetime != 0)? (SBDateUtils.__Global.TickDiff(FCreated, tickCount) > FTicketLifetime * 1000) : true;
			return result;
		}
		
		protected internal int GetAge()
		{
			int result;
			if (FTicketLifetime == 0)
			{
				// A zero lifetime yields int.MaxValue rather than a real elapsed time.
				result = int.MaxValue;
			}
			else
			{
				result = (int)SBDateUtils.__Global.TickDiff(FCreated, SBDateUtils.__Global.GetTickCount());
			}
			return result;
		}
		
		protected internal int GetObfuscatedAge()
		{
			uint difference = SBDateUtils.__Global.TickDiff(FCreated, SBDateUtils.__Global.GetTickCount());
			// The sum wraps in unchecked uint arithmetic, so 5000 elapsed plus an add of
			// 4294967000 gives 4704, and the cast to int can turn large sums negative.
			int result = (int)(difference + FTicketAgeAdd);
			return result;
		}
		
		public TElSSLSessionTicketInfo() : base()
		{
			// A fresh ticket has zero lifetime, so it reads as expired until TicketLifetime is
			// set.
			FCreated = 0;
			FTicketLifetime = 0;
			FTicketAgeAdd = 0;
			FTicketNonce = SBUtils.__Global.EmptyArray() as byte[];
			FTicket = SBUtils.__Global.EmptyArray() as byte[];
			FKey = SBUtils.__Global.EmptyArray() as byte[];
			FHashAlgorithm = 32767;
			FCipherSuite = 0;
			FServerName = "";
			FSessInfo = null;
			FFreeOnRelease = false;
		}
		
		public void Assign(TElSSLSessionTicketInfo Source)
		{
			FCreated = Source.FCreated;
			FTicketLifetime = Source.FTicketLifetime;
			FTicketAgeAdd = Source.FTicketAgeAdd;
			// Byte arrays are cloned so the copy owns its buffers, while the server name string
			// and session object are shared by reference with Source.
			FTicketNonce = SBBufferUtils.__Global.CloneArray(Source.FTicketNonce);
			FTicket = SBBufferUtils.__Global.CloneArray(Source.FTicket);
			FKey = SBBufferUtils.__Global.CloneArray(Source.FKey);
			FHashAlgorithm = Source.FHashAlgorithm;
			FCipherSuite = Source.FCipherSuite;
			FServerName = Source.FServerName;
			FSessInfo = Source.FSessInfo;
			FFreeOnRelease = Source.FFreeOnRelease;
		}
		
		public byte[] Ticket
		{
			get { return FTicket; }
		}
		
		public byte[] Key
		{
			get { return FKey; }
		}
		
		public int HashAlgorithm
		{
			get { return FHashAlgorithm; }
		}
		
		public short CipherSuite
		{
			get { return FCipherSuite; }
		}
		
		public bool Expired
		{
			get { return GetExpired(); }
		}

		public int Age
		{
			get { return GetAge(); }
		}

		public int ObfuscatedAge
		{
			get { return GetObfuscatedAge(); }
		}
		
		public uint Created
		{
			get { return FCreated; }
		}
		
		public uint TicketLifetime
		{
			get { return FTicketLifetime; }
			set { FTicketLifetime = value; }
		}
		
		public uint TicketAgeAdd
		{
			get { return FTicketAgeAdd; }
		}
		
		public object SessionInfo
		{
			get { return FSessInfo; }
			set { FSessInfo = value; }
		}
		
		public bool FreeOnRelease
		{
			get { return FFreeOnRelease; }
		}
		
	}
}
