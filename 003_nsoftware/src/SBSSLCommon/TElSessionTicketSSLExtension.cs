/*
 * Session-ticket extension (type 35) that holds one opaque ticket and writes it out unchanged as
 * the extension body. The ticket is copied in when set and when assigned from another instance,
 * and copied out again by GetExtensionData. It reports TLS 1.0 support but not TLS 1.3.
 */
using System;



using SBUtils;
using SBBufferUtils;
using SBConstants;
using SBSSLCommon;
using SBBaseClasses;
using static SBUtils.__Global;
using static SBBufferUtils.__Global;

namespace SBSSLCommon
{
	public class TElSessionTicketSSLExtension : TElCustomSSLExtension
	{
		/// <summary>
		/// Owned by this object; null and zero length both mean there is no ticket.
		/// </summary>
		internal Byte[] FTicket;
		internal void SetTicket( Byte[] Value)
		{
			// Storing a copy means later changes to the caller's array do not alter the stored
			// ticket.
			FTicket = CloneArray( Value);
		}


		protected internal override void SetExtensionType( int  Value)
		{
		}

		protected internal override int GetExtensionType()
		{
			int Result = 35;
			return Result;
		}

		/// <summary>
		/// Empty data when there is no ticket; otherwise the ticket itself, with no length prefix.
		/// A 300-byte ticket gives 300 bytes in all.
		/// </summary>
		protected internal override Byte[] GetExtensionData()
		{
			Byte[] Result = default(Byte[]);
			// A null ticket counts as length 0, so an unset ticket still yields an empty array
			// rather than null.
			int Len = FTicket == null ? 0 : FTicket.Length;
			if (Len > 0)
			{
				SetLength( ref Result, Len);
				SBMove(FTicket, 0, Result, 0, Len);
			}
			else
			{
				SetLength( ref Result, 0);
			}

			return Result;
		}
		
		protected internal override bool GetSupportedByTLS10()
		{
			bool Result = true;
			return Result;
		}

		protected internal override bool GetSupportedByTLS13()
		{
			bool Result = false;
			return Result;
		}
		
		protected internal override bool GetTLS13AllowedInHelloRetryRequest()
		{
			bool Result = false;
			return Result;
		}
		
		protected internal override TSBSSLExtensionDisposition GetTLS13Disposition()
		{
			TSBSSLExtensionDisposition Result = TSBSSLExtensionDisposition.tedUnknown;
			return Result;
		}
		
		protected internal override int GetTLS13SupportedDispositions()
		{
			int Result = default(int);
			return Result;
		}
		
		public override void  Destroy()
		{
			ReleaseArray( ref FTicket);
			base.Destroy();
		}

		public override void  Assign( TElCustomSSLExtension Source)
		{
			if (!(Source is TElSessionTicketSSLExtension))
			{
				throw new EConvertError("Invalid object type");
			}

			base.Assign( Source);
			// The cast cannot fail after the type check above, and the copy keeps the two
			// extensions from sharing one array.
			FTicket = CloneArray( (Source as TElSessionTicketSSLExtension).FTicket);
		}

		public override void  Clear()
		{
			// Empties the ticket but leaves a zero-length array in place, which GetExtensionData
			// treats the same as null.
			SetLength( ref FTicket, 0);
		}
		
		public Byte[] Ticket 
		{ 
			// Returns the stored array itself, so writes into it change this extension's ticket.
			get { return FTicket; }
			set { SetTicket( value); }
		}
 
	}
}
