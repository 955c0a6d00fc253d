using System;
using Common;

#pragma warning disable CS1591

namespace nsoftware.@async.IPWorks {

	/// <summary>   SMPPPITrailEventArgs type. </summary>
	public class SMPPPITrailEventArgs : AsyncEventArgs {

		/// <summary>   The character set to be used for string parameters.</summary>
		internal String Charset;
		
		/// <summary>
		/// 0 for sent, 1 for received.
		/// </summary>
		internal int _Direction;

		/// <summary>
		/// Raw PDU bytes. PDU decodes them with whatever Charset holds on every read.
		/// </summary>
		internal byte[] _PDUB;

		/// <summary>
		/// In SMPP this counts the whole PDU including its 16-byte header, so a header-only PDU has
		/// length 16.
		/// </summary>
		internal int _CommandLength;

		internal int _CommandId;

		internal String _CommandDescription;

		/// <summary>
		/// Text, unlike the numeric CommandId.
		/// </summary>
		internal String _CommandStatus;

		/// <summary>
		/// In SMPP a response carries the same number as its request, which pairs them in the
		/// trail.
		/// </summary>
		internal int _SequenceNumber;

		public SMPPPITrailEventArgs(System.Threading.CancellationToken cancellationToken) : base(cancellationToken) {
		}

		/// <summary>   Indicates whether the data was sent by the client or received from the server.</summary>
		/// <remarks> Possible values are:
		/// 0 (Send)
		/// 1 (Receive) </remarks>
		public int Direction { get { return _Direction; }  }
		
		/// <summary>   The full SMPP PDU (as a byte array).</summary>
		/// <remarks>  
		/// </remarks>
		public byte[] PDUB { get { return _PDUB; }  }
		
		/// <summary>   The &lt;PDU&gt; as a string, for languages that do not handle byte arrays well.</summary>
		/// <remarks>  
		/// </remarks>
		public String PDU { get { return TextCodec.DecodeText(PDUB, Charset); }  }
		
		/// <summary>   Shows the SMPP PDU Command Length.</summary>
		/// <remarks>  
		/// </remarks>
		public int CommandLength { get { return _CommandLength; }  }
		
		/// <summary>   Shows the SMPP PDU Command ID.</summary>
		/// <remarks>  
		/// </remarks>
		public int CommandId { get { return _CommandId; }  }
		
		/// <summary>   Provides a textual description of the PDU Command ID.</summary>
		/// <remarks>  
		/// </remarks>
		public String CommandDescription { get { return _CommandDescription; }  }
		
		/// <summary>   Provides a textual description of the PDU Status code.</summary>
		/// <remarks>  
		/// </remarks>
		public String CommandStatus { get { return _CommandStatus; }  }
		
		/// <summary>   SMPP PDU Command Sequence Number.</summary>
		/// <remarks>  
		/// </remarks>
		public int SequenceNumber { get { return _SequenceNumber; }  }
		

	}
}
