using System;
using CertificateTools;

namespace nsoftware.IPWorks {
	///<summary>
	///The event args class for the ICMP.DataIn event.
	///</summary>
	public class ICMPDataInEventArgs : System.EventArgs {
		//Charset used to interpret string properties.
		internal string Charset;

		
		
		/// <summary>
		/// Filled by ICMP.FireDataIn from the received message before handlers run; handlers only
		/// read them.
		/// </summary>
		internal int _MessageType;
		
		internal int _MessageSubType;
		
		internal byte[] _MessageDataB;
		
		internal int _Checksum;
		
		internal string _SourceAddress;
		

		///<summary>
		///MessageType, MessageSubType, and MessageData are the values sent by the remote host.
		///</summary>
		public int MessageType { get { return _MessageType; } }

		///<summary>
		///MessageType, MessageSubType, and MessageData are the values sent by the remote host.
		///</summary>
		public int MessageSubType { get { return _MessageSubType; } }

		///<summary>
		///MessageType, MessageSubType, and MessageData are the values sent by the remote host.
		///</summary>
		public byte[] MessageDataB { get { return _MessageDataB; } }

		///<summary>
		///MessageType, MessageSubType, and MessageData are the values sent by the remote host.
		///</summary>
		public string MessageData { 
                // Decoded from the raw bytes with Charset on each read. MessageDataB keeps the
                // exact payload, and MessageData is a new string every time.
                get { 
                  return Asn1Support.EncodingHelper.ToText(MessageDataB, Charset); 
                }
        }
		
		
		///<summary>
		///Checksum is computed over MessageType, MessageSubType, and MessageData.
		///</summary>
		public int Checksum { get { return _Checksum; } }

		///<summary>
		///This is the address of the device that sent the packet.
		///</summary>
		public string SourceAddress { get { return _SourceAddress; } }


      public ICMPDataInEventArgs() {}
	}
}
