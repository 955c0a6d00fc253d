using System;

#pragma warning disable CS1591

namespace nsoftware.@async.IPWorks {

	/// <summary>   SMPPMessageInEventArgs type. </summary>
	public class SMPPMessageInEventArgs : AsyncEventArgs {

		/// <summary>   The character set to be used for string parameters.</summary>
		internal String Charset;
		
		internal String _SourceAddress;

		/// <summary>
		/// Kept as a string; no date parsing is done here.
		/// </summary>
		internal String _ScheduleDeliveryTime;

		/// <summary>
		/// Kept as a string, like the schedule delivery time.
		/// </summary>
		internal String _ValidityPeriod;

		/// <summary>
		/// Check the part fields before treating this as the whole text.
		/// </summary>
		internal String _Message;

		/// <summary>
		/// Parts can arrive out of order and mixed with other references. Group them by
		/// MessagePartReference until MessagePartCount are held; for example, count 3 with
		/// reference 7 means three parts share reference 7.
		/// </summary>
		internal int _MessagePart;

		/// <summary>
		/// A value of 0 marks a complete message whose text may repeat across parts. A value of 1
		/// marks a single complete message.
		/// </summary>
		internal int _MessagePartCount;

		/// <summary>
		/// Shared by every part of one multi-part message.
		/// </summary>
		internal int _MessagePartReference;

		internal String _DestinationAddress;

		internal int _ResponseErrorCode;

		/// <summary>
		/// The token goes to the base unchanged.
		/// </summary>
		public SMPPMessageInEventArgs(System.Threading.CancellationToken cancellationToken) : base(cancellationToken) {
		}

		/// <summary>   Source Address of incoming message.</summary>
		/// <remarks>  
		/// </remarks>
		public String SourceAddress { get { return _SourceAddress; }  }
		
		/// <summary>   Schedule Delivery Time of incoming message.</summary>
		/// <remarks>  
		/// </remarks>
		public String ScheduleDeliveryTime { get { return _ScheduleDeliveryTime; }  }
		
		/// <summary>   Validity Period of incoming message.</summary>
		/// <remarks>  
		/// </remarks>
		public String ValidityPeriod { get { return _ValidityPeriod; }  }
		
		/// <summary>   The text of the message, if a complete text message has been received.</summary>
		/// <remarks> Use the &lt;MessagePart&gt;, &lt;MessagePartReference&gt;, and &lt;MessagePartCount&gt; parameters to complete a multi-part message. </remarks>
		public String Message { get { return _Message; }  }
		
		/// <summary>   Specifies the index of the part of the message received.</summary>
		/// <remarks> The number of each part is indicated in this parameter, if the message is a multi-part message.
		/// The total number of parts in the multi-part message is indicated in the &lt;MessagePartCount&gt; parameter.
		/// You can use these parameters along with the &lt;MessagePartReference&gt; parameter to reconstruct the entire message into the &lt;Message&gt; parameter. </remarks>
		public int MessagePart { get { return _MessagePart; }  }
		
		/// <summary>   Specifies the total number of parts (including this part) if the incoming message is a multi-part message.</summary>
		/// <remarks> If the incoming message is a complete message, but the provider has detected that the same text may have been
		/// sent in more than one message part, then this parameter will contain 0. Otherwise this parameter will contain 1.
		/// The parameters &lt;MessagePart&gt; and &lt;MessagePartReference&gt; should also be used when reconstructing the message. </remarks>
		public int MessagePartCount { get { return _MessagePartCount; }  }
		
		/// <summary>   If the message is a part of a multi-part message, this parameter will be set to the part reference which is common to all messages in the multi-part message.</summary>
		/// <remarks> Parts of a multi-part message are not necessarily received in order. To get the whole message, concatenate all the parts with the same reference,
		/// expecting parts of other references to be mixed in. Counting the received parts per message part reference against the part count helps with this. </remarks>
		public int MessagePartReference { get { return _MessagePartReference; }  }
		
		/// <summary>   Destination Address of incoming message.</summary>
		/// <remarks>  
		/// </remarks>
		public String DestinationAddress { get { return _DestinationAddress; }  }
		
		/// <summary>   Response code that will be returned for the receipt of the message.</summary>
		/// <remarks>  
		/// </remarks>
		public int ResponseErrorCode { 
			get { return _ResponseErrorCode; }
			// The only writable member of this event. A handler sets it to choose the response
			// code returned for the received message.
			set { _ResponseErrorCode = value;}
		
		}
		

	}
}
