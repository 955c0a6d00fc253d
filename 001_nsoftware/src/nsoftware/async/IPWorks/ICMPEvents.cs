/*
 * Event argument classes for the ICMP component, each passing a CancellationToken to its
 * AsyncEventArgs base. Values sit in internal fields, writable only within the assembly, and are
 * exposed through read-only properties.
 */
namespace nsoftware.@async.IPWorks { 
	using System.Threading;

	public class ICMPDataInEventArgs : AsyncEventArgs {
		internal string Charset;
		
		internal int _MessageType;
		public int MessageType { get { return _MessageType; } }

		internal int _MessageSubType;
		public int MessageSubType { get { return _MessageSubType; } }

		internal byte[] _MessageDataB;
		/// <summary>
		/// Returns the stored array reference itself, so callers share the same buffer rather than
		/// a copy.
		/// </summary>
		public byte[] MessageDataB { get { return _MessageDataB; } }

		/// <summary>
		/// Passes MessageDataB and the Charset field to TextCodec.DecodeText on every access, so
		/// nothing is cached between reads.
		/// </summary>
		public string MessageData { get { return Common.TextCodec.DecodeText(MessageDataB, Charset); } }
		
		internal int _Checksum;
		public int Checksum { get { return _Checksum; } }

		internal string _SourceAddress;
		public string SourceAddress { get { return _SourceAddress; } }
		
		public ICMPDataInEventArgs(CancellationToken cancellationToken) : base(cancellationToken) {

			
		}
		
	}
	
	
	public class ICMPErrorEventArgs : AsyncEventArgs {
		internal string Charset;
		
		internal int _ErrorCode;
		public int ErrorCode { get { return _ErrorCode; } }

		internal string _Description;
		public string Description { get { return _Description; } }
		
		public ICMPErrorEventArgs(CancellationToken cancellationToken) : base(cancellationToken) {

			
		}
		
	}
	
	
	public class ICMPReadyToSendEventArgs : AsyncEventArgs {
		internal string Charset;
		
		public ICMPReadyToSendEventArgs(CancellationToken cancellationToken) : base(cancellationToken) {

			
		}
		
	}
	
}
