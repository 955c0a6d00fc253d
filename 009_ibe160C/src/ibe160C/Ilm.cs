/*
 * Handles one server connection. It sends a framed message taken from a stream, a file or a byte
 * array, and it parses incoming bytes with a four-state machine that tolerates a frame split
 * across any number of reads. State 0 looks for the start byte, and state 1 decides whether the
 * next four bytes are an ACK/NAK reply or the start of a payload. State 2 copies payload up to the
 * end byte into the output stream, file or buffer, and state 3 checks the EOL and, under version
 * 2, answers with ACK or NAK. The sender in o waits on flags that only the parser sets, and the
 * receive deadline is refreshed on each read and cleared once parsing returns to state 0.
 */
using System;
using System.Net.Sockets;
using nsoftware.InEDI;

namespace ibe160C
{
	/// <summary>
	///   Implementation of a Server Connection for MLLPSrv
	/// </summary>
	internal sealed class Ilm : TcpServerConnection
	{
		private string outputFile = "";
		private EngineStream outputStream = null;
		private ur outputData = new ur();
		private IlO server = null;
		private EngineStream outputFileStream = null;
		/// <summary>
		/// Absolute time in milliseconds from EngineClock.F(); -1 means no receive timeout is running.
		/// </summary>
		private long receiveDeadline = -1;

		/// <summary>
		/// Holds -1 before any frame. It is reset to 0 at each start byte and grows with each
		/// payload chunk, so Transfer events report the running total for the current frame.
		/// </summary>
		private long bytesReceived = -1;
		/// <summary>
		/// Parser state 0 to 3, kept across Q calls so that one frame can span several reads.
		/// </summary>
		private int state = 0;
		private string inputFile = "";
		private EngineStream inputStream = null;
		private byte[] inputData = um.X;

		/// <summary>
		/// Set only by the parser in state 1 and cleared at the start of o, which polls them.
		/// </summary>
		private bool ackReceived = false;
		private bool nakReceived = false;
		/// <summary>
		/// Holds a short tail, fewer than four bytes, after a start byte until enough bytes arrive
		/// to compare against the four-byte replies.
		/// </summary>
		private ur ackBuffer = new ur();

		internal Ilm(IlO owner, System.Net.Sockets.Socket socket, Object syncRoot, string connectionId) : base(owner, socket, syncRoot, connectionId)
		{
			this.server = owner;
		}
		/// <summary>
		/// Throws 1117 when not connected. Under the lock it sends the start byte, the payload,
		/// then the end byte and EOL. The payload comes from the input stream if one is set, else
		/// from the named input file, else from inputData. Under version 2 it keeps calling fp
		/// until the parser sees ACK or NAK, throwing 1120 if the connection drops and 670 on NAK.
		/// </summary>
		public void o()
		{
			if (!base.of())
				throw new EdiEngineException(1117, "Action impossible while not connected.");
			// Cleared before sending so a reply left over from an earlier message cannot end the
			// wait below.
			this.ackReceived = this.nakReceived = false;
			lock (this.adf)
			{
				this.ackBuffer.F();
				this.server.x(base.b(), "Beginning outgoing data transfer.");
				var block = new byte[] { this.server.A() };
				this.Bh(block);
				if (this.y() != null)
				{
					this.server.P(base.b(), "Sending data from the input stream.");
					this.Bg(this.y());
				}
				else if (this.l().Length > 0)
				{
					this.server.P(base.b(), "Sending data from the input file \"" + this.l() + "\".");
					this.Bp(this.l());
				}
				else
				{
					this.server.P(base.b(), "Sending data from InputData (" + this.inputData.Length + " bytes).");
					this.Bh(this.b());
				}
				block = new byte[] { this.server.r(), this.server.e() };
				this.Bh(block);
				if (this.server.l())
				{
					this.server.x(base.b(), "MLLP version 2 protocol in use; must wait for a commit acknowledgement.");
					while (!this.ackReceived && !this.nakReceived)
					{
						if (!this.of())
						{
							throw new EdiEngineException(1120, "Connection dropped by remote host.");
						}
						this.fp();
					}
					this.server.x(base.b(), this.ackReceived ? "Received a positive commit acknowledgement (ACK)." : "Received a negative commit acknowledgement (NAK).");
					if (this.nakReceived)
						throw new EdiEngineException(670, "Negative commit acknowledgement (NAK) received from client.");
				}
				this.server.x(base.b(), "Sent data successfully.");
			}
		}

		/// <summary>
		/// Refreshes the deadline before parsing, so the timeout measures silence since the last
		/// read, not the length of the whole frame. Any parse exception goes to z instead of
		/// propagating.
		/// </summary>
		public override void Q(byte[] data, bool ab)
		{
			lock (this.adf)
			{
				base.Q(data, ab);
				try
				{
					if (this.server.S() > 0)
						this.F(this.server.S());
					this.ProcessData(data);
				}
				catch (Exception ex)
				{
					this.z(ex);
				}
			}
		}
		
		private void ProcessData(byte[] data)
		{
			this.server.P(base.b(), "Receiving " + data.Length + " bytes of data.");
			int offset = 0;
			while (offset < data.Length)
			{
				switch (this.state)
				{
					case 0:
						// If the start byte is not at offset, the skipped bytes are reported as
						// error 671 and logged hex-encoded. If no start byte is found at all, the
						// rest of the read is dropped.
						int index = this.IndexOf(data, this.server.A(), offset);
						if (index != offset)
						{
							byte[] ignored = index < 0 ? Pb.o(data, offset, data.Length - offset) : Pb.o(data, offset, index - offset);
							this.server.K(base.b(), 671, "Data received prior to receiving a start block character; ignoring... (HexEncoded Data: " + Pb.DB(ignored) + ").");
							this.server.x(base.b(), "Data received prior to receiving a start block character; ignoring... (HexEncoded Data: " + Pb.DB(ignored) + ").");
							if (index < 0) return;
						}
						this.server.P(base.b(), "Received a start block character.");
						this.bytesReceived = 0;
						this.outputData.F();
						// Offset stays on the start byte so that state 1 compares it as the first
						// of the four reply bytes.
						offset = index;
						this.state = 1;
						break;
					case 1:
						// Example: a start byte arrives as the last byte of a read while the
						// buffer is empty, giving 0 + 1 < 4. The byte is buffered and parsing
						// resumes with the next read.
						if (this.ackBuffer.H() + data.Length - offset < 4)
						{
							this.ackBuffer.b(Pb.o(data, offset, data.Length - offset));
							offset = data.Length;
						}
						else
						{
							// Buffered bytes are joined with the rest of this read, and parsing
							// continues over the joined array from its first byte.
							if (this.ackBuffer.H() > 0)
							{
								this.ackBuffer.b(Pb.o(data, offset, data.Length - offset));
								data = this.ackBuffer.m();
								this.ackBuffer.F();
								offset = 0;
							}
							byte[] head = Pb.o(data, offset, 4);
							if (Pb.fx(head, this.BuildAck()))
							{
								this.ackReceived = true;
								this.state = 0;
								this.server.T(base.b(), true);
								offset += 4;
							}
							else if (Pb.fx(head, this.BuildNak()))
							{
								this.nakReceived = true;
								this.state = 0;
								this.server.T(base.b(), false);
								offset += 4;
							}
							else
							{
								// The bytes are not a reply, so a payload begins. StartTransfer
								// fires, the output file is opened if one is named, and offset
								// moves past the start byte.
								this.server.H(base.b());
								if (this.S().Length > 0)
								{
									this.outputFileStream = new FileOutputStream(this.S());
								}
								offset++;
								this.state = 2;
							}
						}
						break;
					case 2:
						index = this.IndexOf(data, this.server.r(), offset);
						// With no end byte in this read, the whole remainder is payload and the
						// state stays 2. Example: 10 bytes, offset 1, end byte at 7 gives 6 bytes
						// copied, offset 8, state 3.
						int length = index < 0 ? data.Length - offset : index - offset;
						byte[] chunk = Pb.o(data, offset, length);
						this.bytesReceived += length;
						this.server.P(base.b(), "Received " + length + " bytes of data.");
						this.server.i(base.b(), this.bytesReceived, chunk);
						this.WriteReceivedData(chunk, index >= 0);
						if (index >= 0)
						{
							this.server.P(base.b(), "Received an end block character.");
							this.state = 3;
						}
						offset = index >= 0 ? index + 1 : data.Length;
						break;
					case 3:
						bool[] accept = { true };
						// A wrong byte is not consumed, so after the reply the loop examines it
						// again in state 0.
						if (data[offset] != this.server.e())
						{
							this.server.K(base.b(), 671, "An EOL character was not received immediately after the end block character.");
							this.server.x(base.b(), "An EOL character was not received immediately after the end block character.");
							accept = new bool[] { false };
						}else
						{
							this.server.P(base.b(), "Received an EOL character.");
							offset++;
						}
						// EndTransfer fires in both cases. Under version 2, the AckOut handler can
						// change accept[0] before the reply is chosen.
						this.server.F(base.b());
						if (this.server.l())
						{
							this.server.q(base.b(), accept);
							if (accept[0])
							{
								this.server.x(base.b(), "MLLP version 2 protocol in use; sending positive commit acknowledgement (ACK).");
								this.BU(this.BuildAck());
							}else
							{
								this.server.x(base.b(), "MLLP version 2 protocol in use; sending negative commit acknowledgement (NAK).");
								this.BU(this.BuildNak());
							}
						}
						this.server.x(base.b(), "Received data successfully.");
						this.state = 0;
						break;
					default:
						break;
				}
			}
			// Only a finished frame clears the deadline; a frame still open keeps the deadline set
			// in Q.
			if (this.state == 0)
				receiveDeadline = -1;
		}

		/// <summary>
		/// Writes to the output stream if one is set, else to the file opened in state 1, else to
		/// the in-memory OutputData buffer. On a file write error the file is closed and dropped
		/// before the exception is rethrown. After the chunk that ends at the end byte, the file is
		/// closed.
		/// </summary>
		private void WriteReceivedData(byte[] chunk, bool last)
		{
			if (this.F() != null)
			{
				this.server.x(base.b(), "Writing received data to the output stream.");
				this.F().cz(chunk);
			}
			else if (this.outputFileStream != null)
			{
				try
				{
					this.server.x(base.b(), "Writing received data to the output file \"" + this.S() + "\").");
					this.outputFileStream.cz(chunk);
				}
				catch (Exception ex)
				{
					try
					{
						this.outputFileStream.EV();
					} catch (Exception) { }
					finally
					{
						this.outputFileStream = null;
					}
					throw ex;
				}
				finally
				{
					if (last && this.outputFileStream != null)
					{
						try
						{
							this.outputFileStream.EV();
						} catch (Exception) { }
						finally
						{
						   this.outputFileStream = null;
						}
					}
				}
			}
			else
			{
				this.server.x(base.b(), "Writing received data to OutputData.");
				this.outputData.b(chunk);
			}
		}

		/// <summary>
		/// Resets the parser to wait for a start byte and closes any open output file, ignoring
		/// close errors. IlO.ch calls this when a deadline passes.
		/// </summary>
		public void x()
		{
			this.receiveDeadline = -1;
			this.bytesReceived = -1;
			this.state = 0;
			if (this.outputFileStream != null)
			{
				try
				{
					this.outputFileStream.EV();
				} catch (Exception) { }
				finally
				{
					this.outputFileStream = null;
				}
			}
		}

		/// <summary>
		/// Closes a still-open output file, reporting error 672, only when the disconnect arrives
		/// mid-frame.
		/// </summary>
		public override void V(int code, string description)
		{
			base.V(code, description);
			if (this.state != 0)
			{
				if (this.outputFileStream != null)
				{
					this.server.K(base.b(), 672, "A network interruption forced the closure of the file stream.");
					try
					{
						this.outputFileStream.EV();
					}catch(Exception)
					{
					}finally
					{
						this.outputFileStream = null;
					}
				}
			}
		}

		//// public properties
		public string S()
		{
			return this.outputFile;
		}

		public void C(string value)
		{
			this.outputFile = value;
		}

		public EngineStream F()
		{
			return this.outputStream;
		}

		public void w(EngineStream value)
		{
			this.outputStream = value;
		}

		/// <summary>
		/// The buffer is cleared at each new start byte, so it holds only the latest frame's
		/// payload written to OutputData.
		/// </summary>
		public byte[] P()
		{
			return this.outputData.m();
		}

		public string l()
		{
			return this.inputFile;
		}

		public void b(string value)
		{
			this.inputFile = value;
		}

		public EngineStream y()
		{
			return this.inputStream;
		}

		public void x(EngineStream value)
		{
			this.inputStream = value;
		}

		public byte[] b()
		{
			return this.inputData;
		}

		public void o(byte[] value, int offset, int length)
		{
			this.inputData = Pb.o(value, offset, length);
		}

		public void T(byte[] value)
		{
			this.inputData = value;
		}

		public long C()
		{
			return this.receiveDeadline;
		}

		/// <summary>
		/// The deadline is in milliseconds on EngineClock.F(). For example, a clock of 50000 plus
		/// 30 seconds gives 80000.
		/// </summary>
		public void F(long seconds)
		{
			this.receiveDeadline = (EngineClock.F() + seconds * 1000);
		}

		//// private helpers
		private int IndexOf(byte[] data, byte value, int start)
		{
			if (data == null || data.Length == 0 || start >= data.Length)
				return -1;

			for(int i = start; i < data.Length; i++)
			{
				if (data[i] == value)
					return i;
			}

			return -1;
		}

		/// <summary>
		/// Builds the four-byte reply of start, ACK, end and EOL, which is 0x0B 0x06 0x1C 0x0D with
		/// the defaults. It is rebuilt from the current settings on each call, so both sending and
		/// matching follow the configured framing.
		/// </summary>
		private byte[] BuildAck()
		{
			byte[] block = new byte[4];
			block[0] = this.server.A();
			block[1] = this.server.C();
			block[2] = this.server.r();
			block[3] = this.server.e();
			return block;
		}

		/// <summary>
		/// Same layout as BuildAck, with the NAK byte in place of ACK.
		/// </summary>
		private byte[] BuildNak()
		{
			byte[] block = new byte[4];
			block[0] = this.server.A();
			block[1] = this.server.H();
			block[2] = this.server.r();
			block[3] = this.server.e();
			return block;
		}
	}
}
