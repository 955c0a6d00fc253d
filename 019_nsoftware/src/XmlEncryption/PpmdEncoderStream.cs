/*
 * Encodes input bytes with a PPMd model driven by a small state machine kept in State. The first
 * call (State 0) writes a two-byte header that packs order and memory size, allocates the model
 * and moves to State 3. Each later call in State 3 runs one model step and then consumes input
 * through ProcessInput, moving to State 2 when that step returns 1. State 1 writes the header only
 * if none has been written, creates the model if it is absent, runs one step and ends in State 2.
 * EncodeAsync repeats the synchronous logic without awaiting anything.
 */
namespace XmlEncryption {
	using System;
	using System.Threading.Tasks;
	using System.Runtime.CompilerServices;

	sealed class PpmdEncoderStream : EncoderBase
	{
		/// <summary>
		/// Created on the first State 0 or State 1 call, not in the constructor; Allocate(0)
		/// returning false aborts encoding.
		/// </summary>
		PpmdModel model;
		/// <summary>
		/// Set once a header has gone out through State 0 or 3; State 1 reads it to avoid writing a
		/// second header and clears it afterwards.
		/// </summary>
		bool headerWritten = false;
		int order = 16;
		int memorySize = 64;

		public PpmdEncoderStream(int order, int memorySize) 
		{
			this.order = order;
			this.memorySize = memorySize;


			Output = new BitWriter();
			State = 0;
			ProcessedBytes = 0;

			// Input buffer of 65535 bytes, starting empty with both start and length at zero.
			Buffer = new byte[65535];
			BufferLength = 0;
			BufferStart = 0;

			Reset();
		}
		public override int Encode(byte[] buffer, int offset, int count)
		{
			try 
			{	
				switch (State) 
				{
					
					case 0:
						
						// The header packs order-1 in the low bits and memorySize-1 shifted left
						// four, then cuts the result to 16 bits; with order 16 and memorySize 64
						// this is 15 | 1008 = 1023, written low byte first as 255 then 3.
						int num1 = 65535 & (order - 1 | (memorySize - 1 << 4));

						Output.WriteBits(num1 & 0xFF, 8);
						Output.WriteBits(num1 >> 8 & 0xFF, 8);



						model = new PpmdModel(order, memorySize);
						if (!model.Allocate(0)) 
						{
							throw new ArchiveException(153, "Memory allocation for PPMd failed.");
						}

						State = 3;

						headerWritten = true;

						// The model step runs before ProcessInput, so its return value decides the
						// next state while the method returns ProcessInput's count.
						PpmdModel.PpmdEncodeContext firstContext = new PpmdModel.PpmdEncodeContext(this);
						int num2 = this.model.Encode(firstContext, Output);
						int num7 = ProcessInput(buffer, offset, count);
						if (num2 == 1) 
						{
							State = 2;
						}

						return num7;
					case 3:
						
						headerWritten = true;

						PpmdModel.PpmdEncodeContext defaultByteConditional2 = new PpmdModel.PpmdEncodeContext(this);
						int num3 = this.model.Encode(defaultByteConditional2, Output);
						int num4 = ProcessInput(buffer, offset, count);
						if (num3 == 1) 
						{
							State = 2;

							return num4;							
						}
						
						return num4;
					case 1:
						
						if (!headerWritten) 
						{
							int num5 = 65535 & (order - 1 | (memorySize - 1 << 4));
							
							Output.WriteBits(num5 & 0xFF, 8);
							Output.WriteBits(num5 >> 8 & 0xFF, 8);
						}

						if (model == null) 
						{
							model = new PpmdModel(order, memorySize);
							if (!model.Allocate(0)) 
							{
								throw new ArchiveException(153, "Memory allocation for PPMd failed.");
							}
						}

						// Unlike States 0 and 3, this context is built without passing the stream.
						PpmdModel.PpmdEncodeContext defaultByteConditional3 = new PpmdModel.PpmdEncodeContext();
						model.Encode(defaultByteConditional3, Output);

						int num6 = ProcessInput(buffer, offset, count);
						
						State = 2;
						
						headerWritten = false;

						return num6;
				}
				// State 2 and any unknown state do no work and report zero bytes.
				return 0;
			} 
			catch (Exception) 
			{
				// Every failure, including the allocation error 153 raised above, leaves this
				// method as ArchiveException 101.
				throw new ArchiveException(101, "Error encoding data.");
			}
		}

		public override async Task<int> EncodeAsync(byte[] buffer, int offset, int count)
		{
			int result;
			try
			{
				switch (State) {
					case 0:
						
						int header = 65535 & (order - 1 | (memorySize - 1 << 4));

						Output.WriteBits(header & 0xFF, 8);
						Output.WriteBits(header >> 8 & 0xFF, 8);

						model = new PpmdModel(order, memorySize);
						if (!model.Allocate(0)) 
						{
							throw new ArchiveException(153, "Memory allocation for PPMd failed.");
						}

						State = 3;

						headerWritten = true;

						PpmdModel.PpmdEncodeContext firstContext = new PpmdModel.PpmdEncodeContext(this);
						int firstCode = model.Encode(firstContext, Output);
						int firstCount = ProcessInput(buffer, offset, count);
						if (firstCode == 1) 
						{
							State = 2;
						}
						
						result = firstCount;
						break;
					case 3:
						
						headerWritten = true;

						PpmdModel.PpmdEncodeContext context = new PpmdModel.PpmdEncodeContext(this);
						int code = model.Encode(context, Output);
						int written = ProcessInput(buffer, offset, count);
						if (code == 1) 
						{
							State = 2;
						}
						
						result = written;
						break;
					case 1:
						
						if (!headerWritten) 
						{
							int restartHeader = 65535 & (order - 1 | (memorySize - 1 << 4));
						
							Output.WriteBits(restartHeader & 0xFF, 8);
							Output.WriteBits(restartHeader >> 8 & 0xFF, 8);
						}

						if (model == null) 
						{
							model = new PpmdModel(order, memorySize);
							if (!model.Allocate(0)) 
							{
								throw new ArchiveException(153, "Memory allocation for PPMd failed.");
							}
						}

						PpmdModel.PpmdEncodeContext restartContext = new PpmdModel.PpmdEncodeContext();
						model.Encode(restartContext, Output);

						int restartCount = ProcessInput(buffer, offset, count);
						
						State = 2;
						
						headerWritten = false;

						result = restartCount;
						break;
					// A zero result here matches the synchronous path for State 2 and unknown
					// states.
					default:
						result = 0;
						break;
				}
			}
			catch (Exception) 
			{
				throw new ArchiveException(101, "Error encoding data.");
			}
			
			return result;
		}
	}
}
