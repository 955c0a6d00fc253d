using System;

#pragma warning disable CS1591

namespace nsoftware.@async.IPWorks {

	/// <summary>   SMPPMessageStatusEventArgs type. </summary>
	public class SMPPMessageStatusEventArgs : AsyncEventArgs {

		/// <summary>   The character set to be used for string parameters.</summary>
		internal String Charset;
		
		internal String _MessageId;

		/// <summary>
		/// Range 0 to 6 per the remarks below. For example, 1 means SM_DELIVERED and 2 means
		/// SM_EXPIRED.
		/// </summary>
		internal int _MessageState;

		/// <summary>
		/// Meaningful when MessageState is not 1 (delivered).
		/// </summary>
		internal int _MessageError;

		/// <summary>
		/// A string, not a DateTime. It is mostly set for states 2, 3 and 6.
		/// </summary>
		internal String _FinalDate;

		public SMPPMessageStatusEventArgs(System.Threading.CancellationToken cancellationToken) : base(cancellationToken) {
		}

		/// <summary>   Contains the identifier of the message.</summary>
		/// <remarks>  
		/// </remarks>
		public String MessageId { get { return _MessageId; }  }
		
		/// <summary>   Indicates the current state of the message.</summary>
		/// <remarks> Valid Values are as follows: 
		/// 0 = SM_ACCEPTED 
		/// 1 = SM_DELIVERED 
		/// 2 = SM_EXPIRED 
		/// 3 = SM_DELETED 
		/// 4 = SM_UNDELIVERABLE 
		/// 5 = SM_UNDEFINED 
		/// 6 = SM_REJECTED </remarks>
		public int MessageState { get { return _MessageState; }  }
		
		/// <summary>   Message Error information and other information if MessageState is not Delivered.</summary>
		/// <remarks>  
		/// </remarks>
		public int MessageError { get { return _MessageError; }  }
		
		/// <summary>   Final DateTime of the message (Mostly applicable for SM_EXPIRED, SM_DELETED or SM_REJECTED).</summary>
		/// <remarks>  
		/// </remarks>
		public String FinalDate { get { return _FinalDate; }  }
		

	}
}
