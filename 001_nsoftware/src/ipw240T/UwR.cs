/*
 * Sends each payload with a 4-byte length prefix to the host and port the owner currently reports,
 * and splits received bytes back into whole messages for the owner. Sending reuses an open
 * connection only when its target still matches, and otherwise disconnects and reconnects first.
 * Framed bytes written while no connection is up wait in pendingData until Dc flushes them.
 * Received bytes collect in a separate buffer per "host:port" until complete frames can be passed
 * to owner.kG. Calling i replaces all of those receive buffers.
 */
namespace ipw240T
{
	using System;
	using System.Collections;

	internal sealed class UwR : UHU
	{
	
		private UwX owner = null;
		private UjD errorSink = null;

		/// <summary>
		/// Holds bytes from one endpoint that do not yet form a complete frame.
		/// </summary>
		private System.Collections.Hashtable receiveBuffers = new System.Collections.Hashtable();
		private bool active = false;
		/// <summary>
		/// Framed outgoing bytes written before a connection existed, already carrying their
		/// prefixes.
		/// </summary>
		private XXX pendingData = new XXX();
	
		//////////////////////////////////////////////////////
		// PUBLIC FUNCTIONS
		//////////////////////////////////////////////////////
		
		public UwR(object errorTarget, object parent, UwX ownerComponent) : base(null, parent)
		{
			owner = ownerComponent;
		
			if(errorTarget is UjD) {
				errorSink = (UjD) errorTarget;
			}
		}
		//////////////////////////////////////////////////////
		public bool d()
		{
			return active;
		}
		//////////////////////////////////////////////////////
		public void i(bool value)
		{
			// Activating twice throws, but every call to i drops all partial receive buffers.
			if(d() & value)
			{
				throw new XUZ(104, "Control is already Active.");
			}
	
			active = value; 
			receiveBuffers = new System.Collections.Hashtable();
	
			if(!value)
			{
				Disconnect(false);
			}
		}
			
	
		//////////////////////////////////////////////////////
		public void d(byte[] data, int length)
		{
	
			//preventive check
			if(data == null || length == 0)
				return;
	
			//Prefix with total length.
			byte[] prefix = XUq.Wb(length);
			// With a 10-byte payload, the 4-byte prefix and payload make 14 bytes, so length
			// becomes 14.
			data = XUq.Al(prefix, data);
			length += 4;
	
			//this gets the host and port
			string host = owner.hN();
			int port = owner.hO();
			YP(0);
	
			// Check to see whether a connection is active or not
			if (this.Yc())
			{
				// A matching host and port reuses the open connection.
				if (!Ci().Equals(host) || Cq() != port)
				{
					// Close any old connections
					Disconnect(false);
	
					// Set the connection parameters
					YZ(host);
					CF(port);
	
					Connect();
				}
			}
			else
			{
				GL(owner.A());
				GM(((UZK)owner).p());
				YZ(host);
				CF(port);
	
				Connect();
			}
	
			if (this.Yc())
			{
				// If we are connected, send packet now
				kZ(data, 0, length);
			}
			else
			{
				// Still unconnected after the attempt, so the frame is queued for Dc.
				pendingData.y(data, 0, length);
			}
		}
		//////////////////////////////////////////////////////
		// PRIVATE FUNCTIONS
		//////////////////////////////////////////////////////
		private void Disconnect(bool connected)
		{
			this.Yk(60);
			this.jI(connected);
			this.Yk(((UYo) owner).m());
		}
		//////////////////////////////////////////////////////
		private void Connect()
		{
			K(0);
			Yk(0);
			jI(true);
		}
	
		//////////////////////////////////////////////////////
		private void ProcessData(byte[] data, string host, int port)
		{
			string key = host + ":" + port;
			XXX buffer = null;
			if (!receiveBuffers.ContainsKey(key))
			{
				buffer = new XXX();
				XXa.o(receiveBuffers, key, buffer);
			}
			else
			{
				buffer = (XXX) XXa.J(receiveBuffers, key);
			}

			//
			// Append data to any data already received
			//
			buffer.Oc(data);
			
			// Wait until the whole length prefix has arrived; every complete message is delivered.
			while (buffer.N() >= 4)
			{
				// Reads the declared payload length from the first four buffered bytes.
				int messageLength = XUq.y(buffer.C(), 0, 4);
				if (messageLength < 0)
				{
					// The framing from this endpoint cannot be followed; drop what was collected.
					receiveBuffers.Remove(key);
					return;
				}

				// With 7 bytes buffered and a declared length of 5, only 3 payload bytes are
				// present, so the loop waits for more data.
				if (buffer.N() - 4 < messageLength)
				{
					break;
				}

				byte[] message = new byte[messageLength];
				Array.Copy(buffer.C(), 4, message, 0, messageLength);
				owner.kG(message, host, port);
				//remove the prefix 4 and the message.
				buffer.d(0, messageLength + 4);
			}
		}
		//////////////////////////////////////////////////////
		// EVENTS 
		//////////////////////////////////////////////////////
		public override void eR(int code, string description)
		{
			if (code == 0)
			{
				this.Yk(((UYo) owner).m());
			}
		}
		
		//////////////////////////////////////////////////////
		public override void eB(byte[] text, bool endOfLine)
		{
			ProcessData(text, Ci(), Cq());
		}
	
		//////////////////////////////////////////////////////
		public override void et(int code, string description)
		{
			errorSink.o(code, description);
		}
			
		//////////////////////////////////////////////////////
		public override void Dc()
		{
			// Send any data that was queued before the connection was made.
			if(pendingData != null && pendingData.N() > 0)
			{
				// Sends everything queued in one call, then empties the queue so nothing is sent
				// twice.
				Cq(pendingData.C());
	
				pendingData.o();
			}
		}
	}
}
