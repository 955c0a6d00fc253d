/*
 * Streaming text-armor codecs for ArmorStream, each written as a hand-built async state machine.
 * MoveNext resumes at the await recorded in State, which is -1 while running and -2 when finished.
 * The machines share the owner's buffers: x is the output staging buffer with dkw as its fill
 * count, dky holds a 63-byte input window with dkv as its cursor, and dkx with dku give
 * LineBreakWriter a pair of arrays to swap x with. LineDecoder turns length-prefixed lines into
 * bytes. QuotedPrintableWriter fills x with quoted-printable text, LineBreakWriter cuts x into
 * lines, and QuotedPrintableDecoder2 reverses the encoding. The other machines copy Source to
 * Output through a transform, wrapping failures in ArchiveException.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.Versioning;
using System.Text;

namespace XmlEncryption {
	internal sealed partial class ArmorStream : BaseEncoder
	{
		private sealed partial class LineDecoder : IAsyncStateMachine
		{
			/// <summary>
			/// Each line in dky starts with a length character whose value minus 32 is the byte
			/// count, followed by four-character groups of three bytes each. A line starting with
			/// 96 ends decoding. State 0 resumes after the output write and state 1 after the
			/// refill read.
			/// </summary>
			void IAsyncStateMachine.MoveNext()
			{
				int state = State;
				try
				{
					if (state != 0 && state != 1)
					{
						// 32767 marks that no line length has been recorded yet. It is set only on
						// first entry, not on resumption.
						MinLineLength = 32767;
						ShortLineSeen = false;
					}
					try
					{
						while (true)
						{
							TaskAwaiter<int> readAwaiter;
							if (state == 1)
							{
								readAwaiter = ReadAwaiter;
								ReadAwaiter = default(TaskAwaiter<int>);
								State = state = -1;
							}
							else
							{
								TaskAwaiter writeAwaiter;
								if (state == 0)
								{
									writeAwaiter = WriteAwaiter;
									WriteAwaiter = default(TaskAwaiter);
									State = state = -1;
								}
								else
								{
									// A line beginning with 96 is the terminator, so decoding
									// stops without writing anything for it.
									if (Owner.dky[0] == 96)
									{
										break;
									}
									LineLength = Owner.dky[0] - 32;
									// The first line shorter than the 32767 sentinel fixes
									// MinLineLength. Any later line shorter than that sets
									// ShortLineSeen, which lets the next empty read end the loop
									// at once.
									if (LineLength < MinLineLength)
									{
										if (MinLineLength == 32767)
										{
											MinLineLength = LineLength;
										}
										else
										{
											ShortLineSeen = true;
										}
									}
									// dkv starts just after the length character and dkw counts
									// decoded bytes in x. The loop works in whole groups, so it
									// may decode up to two bytes past LineLength, but only
									// LineLength bytes are written.
									Owner.dkv = 1;
									Owner.dkw = 0;
									while (Owner.dkw < LineLength)
									{
										DecodeA = Owner.dky[Owner.dkv++];
										// Character 96 stands for zero, and every other character
										// carries its value minus 32 as six bits.
										DecodeA = DecodeA == 96 ? 0 : DecodeA - 32;
										DecodeB = Owner.dky[Owner.dkv++];
										DecodeB = DecodeB == 96 ? 0 : DecodeB - 32;
										// Four six-bit values a, b, c, d pack into three bytes,
										// and the byte casts keep only the low eight bits of each
										// shifted sum. Example: a=1, b=2, c=3, d=4 give 4, then
										// (32+0) = 32, then (192+4) = 196.
										Owner.x[Owner.dkw++] = (byte)((DecodeA << 2) + (DecodeB >> 4));
										DecodeC = Owner.dky[Owner.dkv++];
										DecodeC = DecodeC == 96 ? 0 : DecodeC - 32;
										Owner.x[Owner.dkw++] = (byte)((DecodeB << 4) + (DecodeC >> 2));
										DecodeD = Owner.dky[Owner.dkv++];
										DecodeD = DecodeD == 96 ? 0 : DecodeD - 32;
										Owner.x[Owner.dkw++] = (byte)((DecodeC << 6) + DecodeD);
									}
									writeAwaiter = Owner.Output.WriteAsync(Owner.x, 0, LineLength).GetAwaiter();
									if (!writeAwaiter.IsCompleted)
									{
										State = 0;
										WriteAwaiter = writeAwaiter;
										LineDecoder self = this;
										// State records where to resume and the awaiter is parked
										// in a field. Returning here lets the builder call
										// MoveNext again once the write completes.
										Builder.AwaitUnsafeOnCompleted(ref writeAwaiter, ref self);
										return;
									}
								}
								writeAwaiter.GetResult();
								// The line ends in LF or CRLF, and either one is skipped so dkv
								// lands on the next length character. A full 45-byte line uses 1 +
								// 60 + 2 = 63 bytes, exactly the window.
								if (Owner.dky[Owner.dkv] == 10)
								{
									Owner.dkv = Owner.dkv + 1;
								}
								else if (Owner.dky[Owner.dkv] == 13 && Owner.dky[Owner.dkv + 1] == 10)
								{
									Owner.dkv = Owner.dkv + 2;
								}
								if (Owner.dkv < 63)
								{
									// Unconsumed bytes slide to the front so the next line again
									// starts at dky[0].
									Array.Copy(Owner.dky, Owner.dkv, Owner.dky, 0, 63 - Owner.dkv);
								}
								// The refill reads up to dkv bytes into the freed tail of the
								// window, starting at offset 63 - dkv.
								readAwaiter = Owner.Source.S(Owner.dky, 63 - Owner.dkv, Owner.dkv).GetAwaiter();
								if (!readAwaiter.IsCompleted)
								{
									State = 1;
									ReadAwaiter = readAwaiter;
									LineDecoder self = this;
									Builder.AwaitUnsafeOnCompleted(ref readAwaiter, ref self);
									return;
								}
							}
							BytesRead = readAwaiter.GetResult();
							ReadCount = BytesRead;
							Owner.Flush();
							// An empty read ends decoding only if ShortLineSeen is already set.
							// Otherwise the flag is set and the loop runs once more, so a second
							// empty read stops it.
							if (ReadCount <= 0)
							{
								if (ShortLineSeen)
								{
									break;
								}
								ShortLineSeen = true;
							}
						}
					}
					catch (Exception ex)
					{
						// Any failure, including read and write errors, surfaces as
						// ArchiveException with code 1.
						Failure = ex;
						throw new ArchiveException(1, "Protocol error.");
					}
				}
				catch (Exception ex)
				{
					State = -2;
					Builder.SetException(ex);
					return;
				}
				State = -2;
				Builder.SetResult();
			}
			/// <summary>
			/// The machine is a reference type, so the builder never needs a separate boxed copy
			/// and there is nothing to store.
			/// </summary>
			void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine a)
			{
			}
		}
		/// <summary>
		/// Encodes the bytes of Owner.Source as quoted-printable text in x, keeping at most one
		/// byte of lookahead.
		/// </summary>
		private sealed class QuotedPrintableWriter : IAsyncStateMachine
		{
			public int State;
			public AsyncTaskMethodBuilder Builder;
			public ArmorStream Owner;
			int CurrentByte;
			/// <summary>
			/// Holds a byte read while checking for CRLF. The value 10 means no lookahead is held,
			/// which works because a 10 read right after a 13 always takes the CRLF path.
			/// </summary>
			int PendingByte;
			TaskAwaiter Awaiter;
			/// <summary>
			/// Takes the held lookahead if there is one, otherwise reads a fresh byte, then clears
			/// the lookahead. A -1 held in PendingByte passes into CurrentByte and ends the main
			/// loop.
			/// </summary>
			void ReadNext()
			{
				if (PendingByte == 10)
				{
					CurrentByte = Owner.Source.Vg();
				}
				else
				{
					CurrentByte = PendingByte;
				}
				Owner.Flush();
				PendingByte = 10;
			}
			/// <summary>
			/// State 0 resumes after a CRLF-triggered wm call, state 1 after a length-triggered wm
			/// call, and state 2 after the final write.
			/// </summary>
			void IAsyncStateMachine.MoveNext()
			{
				int state = State;
				try
				{
					TaskAwaiter awaiter;
					if (state == 2)
					{
						awaiter = Awaiter;
						Awaiter = default(TaskAwaiter);
						State = -1;
						awaiter.GetResult();
					}
					else
					{
						if (state == 0 || state == 1)
						{
							awaiter = Awaiter;
							Awaiter = default(TaskAwaiter);
							State = -1;
							awaiter.GetResult();
							if (state == 0)
							{
								CurrentByte = Owner.Source.Vg();
								Owner.Flush();
							}
							else
							{
								ReadNext();
							}
						}
						else
						{
							CurrentByte = Owner.Source.Vg();
							PendingByte = 10;
							Owner.dkw = 0;
						}
						while (CurrentByte != -1)
						{
							// A CR followed by LF in the source is a hard line break: neither byte
							// is encoded, wm is awaited, and reading starts fresh. If the byte
							// after CR is anything else, it stays in PendingByte and the CR itself
							// is copied or escaped normally.
							if (CurrentByte == 13 && (PendingByte = Owner.Source.Vg()) == 10)
							{
								Owner.Flush();
								awaiter = Owner.wm().GetAwaiter();
								if (!awaiter.IsCompleted)
								{
									State = 0;
									Awaiter = awaiter;
									QuotedPrintableWriter self = this;
									Builder.AwaitUnsafeOnCompleted(ref awaiter, ref self);
									return;
								}
								awaiter.GetResult();
								CurrentByte = Owner.Source.Vg();
								Owner.Flush();
								continue;
							}
							// Bytes that nA accepts are copied as they are. Others become '=' (61)
							// and two characters looked up in dlq by the high and low nibble; for
							// example, 0xC3 uses dlq[12] and then dlq[3].
							if (ArmorStream.nA(CurrentByte))
							{
								Owner.x[Owner.dkw++] = (byte)CurrentByte;
							}
							else
							{
								Owner.x[Owner.dkw++] = 61;
								Owner.x[Owner.dkw++] = (byte)ArmorStream.dlq[CurrentByte >> 4 & 15];
								Owner.x[Owner.dkw++] = (byte)ArmorStream.dlq[CurrentByte & 15];
							}
							// Once x holds more than 76 bytes, wm is awaited before the next byte
							// is added.
							if (Owner.dkw > 76)
							{
								awaiter = Owner.wm().GetAwaiter();
								if (!awaiter.IsCompleted)
								{
									State = 1;
									Awaiter = awaiter;
									QuotedPrintableWriter self = this;
									Builder.AwaitUnsafeOnCompleted(ref awaiter, ref self);
									return;
								}
								awaiter.GetResult();
							}
							ReadNext();
						}
						// Whatever remains in x when the input ends is written without a trailing
						// CRLF.
						if (Owner.dkw > 0)
						{
							awaiter = Owner.Output.WriteAsync(Owner.x, 0, Owner.dkw).GetAwaiter();
							if (!awaiter.IsCompleted)
							{
								State = 2;
								Awaiter = awaiter;
								QuotedPrintableWriter self = this;
								Builder.AwaitUnsafeOnCompleted(ref awaiter, ref self);
								return;
							}
							awaiter.GetResult();
						}
					}
				}
				catch (Exception ex)
				{
					State = -2;
					Builder.SetException(ex);
					return;
				}
				State = -2;
				Builder.SetResult();
			}
			void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine a)
			{
			}
		}
		/// <summary>
		/// Writes the current contents of x as one line ending in CRLF. Any overflow is carried
		/// into the other array of dkx, which then becomes x.
		/// </summary>
		private sealed class LineBreakWriter : IAsyncStateMachine
		{
			public int State;
			public AsyncTaskMethodBuilder Builder;
			public ArmorStream Owner;
			int WriteIndex;
			byte[] SwapBuffer;
			int ScanIndex;
			byte LastByte;
			TaskAwaiter WriteAwaiter;
			void IAsyncStateMachine.MoveNext()
			{
				int state = State;
				try
				{
					TaskAwaiter awaiter;
					if (state == 0)
					{
						awaiter = WriteAwaiter;
						WriteAwaiter = default(TaskAwaiter);
						State = -1;
					}
					else
					{
						WriteIndex = 75;
						// dku alternates between 0 and 1 on each call, so the carried tail goes
						// into the other array of the pair.
						Owner.dku = 1 - Owner.dku;
						SwapBuffer = Owner.dkx[Owner.dku];
						if (Owner.dkw > 76)
						{
							// The cut defaults to index 75. If an '=' appears from index 73
							// through dkw - 3, the cut moves to the first one so a three-character
							// escape is not split. Example: dkw 80 with '=' at 74 cuts at 74 and
							// carries 6 bytes.
							for (ScanIndex = 73; ScanIndex < Owner.dkw - 2; ScanIndex++)
							{
								if (Owner.x[ScanIndex] == 61)
								{
									WriteIndex = ScanIndex;
									break;
								}
							}
							// dkw becomes the length of the carried tail, and x[WriteIndex] is
							// overwritten with the soft-break '='. With the default cut, 75
							// characters plus '=' come before the CRLF.
							Owner.dkw -= WriteIndex;
							Array.Copy(Owner.x, WriteIndex, SwapBuffer, 0, Owner.dkw);
							Owner.x[WriteIndex++] = 61;
						}
						else if (Owner.dkw > 0)
						{
							WriteIndex = Owner.dkw;
							Owner.dkw = 0;
							LastByte = Owner.x[WriteIndex - 1];
							// A trailing space (32) or tab (9) is rewritten as its three-character
							// escape, so the line does not end in whitespace. No tail is carried,
							// so dkw was zeroed first.
							if (LastByte == 32 || LastByte == 9)
							{
								Owner.x[WriteIndex - 1] = 61;
								Owner.x[WriteIndex++] = (byte)ArmorStream.dlq[LastByte >> 4 & 15];
								Owner.x[WriteIndex++] = (byte)ArmorStream.dlq[LastByte & 15];
							}
						}
						else
						{
							// An empty x still produces a bare CRLF line.
							WriteIndex = 0;
						}
						Owner.x[WriteIndex++] = 13;
						Owner.x[WriteIndex++] = 10;
						awaiter = Owner.Output.WriteAsync(Owner.x, 0, WriteIndex).GetAwaiter();
						if (!awaiter.IsCompleted)
						{
							State = 0;
							WriteAwaiter = awaiter;
							LineBreakWriter self = this;
							Builder.AwaitUnsafeOnCompleted(ref awaiter, ref self);
							return;
						}
					}
					awaiter.GetResult();
					// The swap buffer becomes x only after the write finishes, so the carried tail
					// sits at its start and dkw already holds its length.
					Owner.x = SwapBuffer;
				}
				catch (Exception ex)
				{
					State = -2;
					SwapBuffer = null;
					Builder.SetException(ex);
					return;
				}
				State = -2;
				SwapBuffer = null;
				Builder.SetResult();
			}
			void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine a)
			{
			}
		}
		/// <summary>
		/// Awaits Owner.nQ(false) and passes on its completion or exception unchanged.
		/// </summary>
		private sealed class FlushWrapper : IAsyncStateMachine
		{
			public int State;
			public AsyncTaskMethodBuilder Builder;
			public ArmorStream Owner;
			TaskAwaiter Awaiter;
			void IAsyncStateMachine.MoveNext()
			{
				int state = State;
				try
				{
					TaskAwaiter awaiter;
					if (state == 0)
					{
						awaiter = Awaiter;
						Awaiter = default(TaskAwaiter);
						State = -1;
					}
					else
					{
						awaiter = Owner.nQ(false).GetAwaiter();
						if (!awaiter.IsCompleted)
						{
							State = 0;
							Awaiter = awaiter;
							FlushWrapper self = this;
							Builder.AwaitUnsafeOnCompleted(ref awaiter, ref self);
							return;
						}
					}
					awaiter.GetResult();
				}
				catch (Exception ex)
				{
					State = -2;
					Builder.SetException(ex);
					return;
				}
				State = -2;
				Builder.SetResult();
			}
			void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine a)
			{
			}
		}
		/// <summary>
		/// Decodes quoted-printable text from Owner.Source into Owner.Output. When IsLastChunk is
		/// set, malformed escapes are copied through as text; otherwise they raise ArchiveException
		/// with code 1.
		/// </summary>
		private sealed class QuotedPrintableDecoder2 : IAsyncStateMachine
		{
			public int State;
			public AsyncTaskMethodBuilder Builder;
			public bool IsLastChunk;
			public ArmorStream Owner;
			int LookaheadChar;
			byte[] HexBuffer;
			int ReadChar;
			int ReadCount;
			int ReadResult;
			object CaughtError;
			int ErrorFlag;
			ArchiveException ProtocolError;
			int DecodedByte;
			TaskAwaiter<int> ReadHexAwaiter;
			TaskAwaiter WriteAwaiter;
			void IAsyncStateMachine.MoveNext()
			{
				int state = State;
				try
				{
					if (state == 2)
					{
						TaskAwaiter endAwaiter = WriteAwaiter;
						WriteAwaiter = default(TaskAwaiter);
						State = -1;
						endAwaiter.GetResult();
					}
					else
					{
						if (state == 1)
						{
							TaskAwaiter resumeAwaiter = WriteAwaiter;
							WriteAwaiter = default(TaskAwaiter);
							State = state = -1;
							resumeAwaiter.GetResult();
						}
						else if (state != 0)
						{
							// HexBuffer holds either the two bytes after an '=' or the two escape
							// digits.
							HexBuffer = new byte[2];
						}
						// Resuming in state 0 re-enters the loop without reading a new character
						// and continues at the pending two-byte read.
						while (state == 0 || (LookaheadChar = Owner.Source.Vg()) != -1)
						{
							if (state != 0)
							{
								Owner.Flush();
								// Any character other than '=' (61) is copied to the output
								// unchanged.
								if (LookaheadChar != 61)
								{
									Owner.Output.Vq(LookaheadChar);
									continue;
								}
								ReadChar = 0;
								// An '=' at the very end of the input is dropped, and decoding
								// ends.
								if ((ReadChar = Owner.Source.Vg()) == -1)
								{
									break;
								}
								Owner.Flush();
							}
							// The sequence '=' '=' is handled as an escape whose digits follow a
							// soft break. The two bytes after the second '=' must be CRLF, and the
							// character after them becomes the first digit.
							if (state == 0 || ReadChar == 61)
							{
								TaskAwaiter<int> readAwaiter;
								if (state == 0)
								{
									readAwaiter = ReadHexAwaiter;
									ReadHexAwaiter = default(TaskAwaiter<int>);
									State = state = -1;
								}
								else
								{
									readAwaiter = Owner.Source.Vu(HexBuffer).GetAwaiter();
									if (!readAwaiter.IsCompleted)
									{
										State = 0;
										ReadHexAwaiter = readAwaiter;
										QuotedPrintableDecoder2 self = this;
										Builder.AwaitUnsafeOnCompleted(ref readAwaiter, ref self);
										return;
									}
								}
								ReadResult = readAwaiter.GetResult();
								ReadCount = ReadResult;
								Owner.Flush();
								ErrorFlag = 0;
								try
								{
									if (ReadCount != 2)
									{
										throw new ArchiveException(1, "Protocol error.");
									}
									if (HexBuffer[0] == 13 && HexBuffer[1] == 10)
									{
										if ((ReadChar = Owner.Source.Vg()) == -1)
										{
											throw new ArchiveException(1, "Protocol error.");
										}
										Owner.Flush();
									}
									else
									{
										throw new ArchiveException(1, "Protocol error.");
									}
								}
								catch (ArchiveException ex)
								{
									CaughtError = ex;
									ErrorFlag = 1;
								}
								if (ErrorFlag == 1)
								{
									ProtocolError = (ArchiveException)CaughtError;
									// Only code-1 errors in the last chunk are tolerated. In that
									// case the characters already consumed are written literally,
									// and scanning continues.
									if (!IsLastChunk || ProtocolError.H() != 1)
									{
										throw ProtocolError;
									}
									Owner.Output.Vq(LookaheadChar);
									Owner.Output.Vq(ReadChar);
									TaskAwaiter errorAwaiter = Owner.Output.WriteAsync(HexBuffer, 0, ReadCount).GetAwaiter();
									if (!errorAwaiter.IsCompleted)
									{
										State = 1;
										WriteAwaiter = errorAwaiter;
										QuotedPrintableDecoder2 self = this;
										Builder.AwaitUnsafeOnCompleted(ref errorAwaiter, ref self);
										return;
									}
									errorAwaiter.GetResult();
									continue;
								}
								CaughtError = null;
							}
							HexBuffer[0] = (byte)ReadChar;
							// End of input after one digit is an error unless this is the last
							// chunk. In the last chunk, '=' and that single byte are written and
							// decoding stops.
							if ((ReadChar = Owner.Source.Vg()) == -1)
							{
								if (!IsLastChunk)
								{
									throw new ArchiveException(1, "Protocol error.");
								}
								Owner.Output.Vq(StringUtils.nU("="));
								TaskAwaiter tailAwaiter = Owner.Output.WriteAsync(HexBuffer, 0, 1).GetAwaiter();
								if (!tailAwaiter.IsCompleted)
								{
									State = 2;
									WriteAwaiter = tailAwaiter;
									QuotedPrintableDecoder2 self = this;
									Builder.AwaitUnsafeOnCompleted(ref tailAwaiter, ref self);
									return;
								}
								tailAwaiter.GetResult();
								break;
							}
							HexBuffer[1] = (byte)ReadChar;
							Owner.Flush();
							// '=' followed by CRLF is a soft line break and produces no output.
							if (HexBuffer[0] == 13 && HexBuffer[1] == 10)
							{
								continue;
							}
							bool isHex;
							if ((HexBuffer[0] >= 48 && HexBuffer[0] <= 57) || (HexBuffer[0] >= 65 && HexBuffer[0] <= 70) || (HexBuffer[0] >= 97 && HexBuffer[0] <= 102))
							{
								isHex = (HexBuffer[1] >= 48 && HexBuffer[1] <= 57) || (HexBuffer[1] >= 65 && HexBuffer[1] <= 70) || (HexBuffer[1] >= 97 && HexBuffer[1] <= 102);
							}
							else
							{
								isHex = false;
							}
							if (isHex)
							{
								// Each digit's value is its code minus 48 for 0-9, 55 for A-F, or
								// 87 for a-f. Example: "3D" gives 3 << 4 | 13 = 61.
								DecodedByte = (byte)(((HexBuffer[0] - (HexBuffer[0] > 96 ? 87 : HexBuffer[0] > 64 ? 55 : 48)) << 4) & 240);
								DecodedByte |= (byte)((HexBuffer[1] - (HexBuffer[1] > 96 ? 87 : HexBuffer[1] > 64 ? 55 : 48)) & 15);
								Owner.Output.Vq(DecodedByte);
							}
							else
							{
								// A pair that is not two hex digits is kept as '=' plus both
								// characters in the last chunk, and is an error otherwise.
								if (IsLastChunk)
								{
									Owner.Output.Vq(StringUtils.nU("="));
									Owner.Output.Vq(HexBuffer);
								}
								else
								{
									throw new ArchiveException(1, "Protocol error.");
								}
							}
						}
					}
				}
				catch (Exception ex)
				{
					State = -2;
					HexBuffer = null;
					Builder.SetException(ex);
					return;
				}
				State = -2;
				HexBuffer = null;
				Builder.SetResult();
			}
			void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine a)
			{
			}
		}
		/// <summary>
		/// Reads all of Owner.Source.gzs into an Argon2Engine instance that was given Source
		/// through p, then writes the array returned by nY. When Owner.B is set, that array passes
		/// through G with dlo first. Nothing reaches Output until the source is exhausted.
		/// </summary>
		private sealed class CopyEncoder : IAsyncStateMachine
		{
			public int State;
			public AsyncTaskMethodBuilder Builder;
			public string Source;
			public ArmorStream Owner;
			byte[] ReadBuffer;
			int ChunkLength;
			Argon2Engine Encoder;
			byte[] Output;
			int ReadResult;
			byte[] Transformed;
			Exception Failure;
			TaskAwaiter<int> ReadAwaiter;
			TaskAwaiter WriteAwaiter;
			void IAsyncStateMachine.MoveNext()
			{
				int state = State;
				try
				{
					try
					{
						if (state == 1 || state == 2)
						{
							TaskAwaiter resumeAwaiter = WriteAwaiter;
							WriteAwaiter = default(TaskAwaiter);
							State = -1;
							resumeAwaiter.GetResult();
							if (state == 1)
							{
								Transformed = null;
							}
						}
						else
						{
							if (state != 0)
							{
								ReadBuffer = new byte[32768];
								ChunkLength = 0;
								Encoder = new Argon2Engine();
								Encoder.p(Source);
							}
							while (true)
							{
								TaskAwaiter<int> readAwaiter;
								if (state == 0)
								{
									readAwaiter = ReadAwaiter;
									ReadAwaiter = default(TaskAwaiter<int>);
									State = state = -1;
								}
								else
								{
									readAwaiter = Owner.Source.gzs.ReadAsync(ReadBuffer, 0, ReadBuffer.Length).GetAwaiter();
									if (!readAwaiter.IsCompleted)
									{
										State = 0;
										ReadAwaiter = readAwaiter;
										CopyEncoder self = this;
										Builder.AwaitUnsafeOnCompleted(ref readAwaiter, ref self);
										return;
									}
								}
								ReadResult = readAwaiter.GetResult();
								if ((ChunkLength = ReadResult) <= 0)
								{
									break;
								}
								// Each chunk goes to Y with false as the last argument. The call
								// to x with an empty array and true comes only after a read
								// returns zero or less.
								Encoder.Y(ReadBuffer, 0, ChunkLength, false);
							}
							Encoder.x(new byte[0], true);
							Output = Encoder.nY();
							TaskAwaiter awaiter;
							if (Owner.B)
							{
								Transformed = ArmorStream.G(Output, Owner.dlo);
								awaiter = Owner.Output.WriteAsync(Transformed, 0, Transformed.Length).GetAwaiter();
								if (!awaiter.IsCompleted)
								{
									State = 1;
									WriteAwaiter = awaiter;
									CopyEncoder self = this;
									Builder.AwaitUnsafeOnCompleted(ref awaiter, ref self);
									return;
								}
								awaiter.GetResult();
								Transformed = null;
							}
							else
							{
								awaiter = Owner.Output.WriteAsync(Output, 0, Output.Length).GetAwaiter();
								if (!awaiter.IsCompleted)
								{
									State = 2;
									WriteAwaiter = awaiter;
									CopyEncoder self = this;
									Builder.AwaitUnsafeOnCompleted(ref awaiter, ref self);
									return;
								}
								awaiter.GetResult();
							}
						}
						ReadBuffer = null;
						Encoder = null;
						Output = null;
					}
					catch (Exception ex)
					{
						Failure = ex;
						// Every failure, including an ArchiveException, is wrapped in a new
						// ArchiveException.
						throw new ArchiveException(Failure);
					}
				}
				catch (Exception ex)
				{
					State = -2;
					Builder.SetException(ex);
					return;
				}
				State = -2;
				Builder.SetResult();
			}
			void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine a)
			{
			}
		}
		/// <summary>
		/// Copies Owner.Source to Output in reads of up to 4096 bytes, passing each chunk through
		/// ArmorStream.S with dlo. The output buffer is twice the input size, and the count S
		/// returns decides how many bytes are written.
		/// </summary>
		private sealed class BufferedCopier : IAsyncStateMachine
		{
			public int State;
			public AsyncTaskMethodBuilder Builder;
			public ArmorStream Owner;
			byte[] InputBuffer;
			byte[] OutputBuffer;
			int ChunkCount;
			int ReadResult;
			Exception Failure;
			TaskAwaiter WriteAwaiter;
			TaskAwaiter<int> ReadAwaiter;
			void IAsyncStateMachine.MoveNext()
			{
				int state = State;
				try
				{
					try
					{
						if (state != 0 && state != 1)
						{
							InputBuffer = new byte[4096];
							OutputBuffer = new byte[InputBuffer.Length * 2];
							ChunkCount = 0;
						}
						while (true)
						{
							TaskAwaiter<int> readAwaiter;
							if (state == 1)
							{
								readAwaiter = ReadAwaiter;
								ReadAwaiter = default(TaskAwaiter<int>);
								State = state = -1;
							}
							else
							{
								if (state == 0)
								{
									TaskAwaiter resumeAwaiter = WriteAwaiter;
									WriteAwaiter = default(TaskAwaiter);
									State = state = -1;
									resumeAwaiter.GetResult();
								}
								readAwaiter = Owner.Source.S(InputBuffer, 0, InputBuffer.Length).GetAwaiter();
								if (!readAwaiter.IsCompleted)
								{
									State = 1;
									ReadAwaiter = readAwaiter;
									BufferedCopier self = this;
									Builder.AwaitUnsafeOnCompleted(ref readAwaiter, ref self);
									return;
								}
							}
							ReadResult = readAwaiter.GetResult();
							// A read returning zero or less ends the copy.
							if ((ChunkCount = ReadResult) <= 0)
							{
								break;
							}
							Owner.Flush();
							ChunkCount = ArmorStream.S(InputBuffer, 0, OutputBuffer, 0, ChunkCount, Owner.dlo);
							TaskAwaiter writeAwaiter = Owner.Output.WriteAsync(OutputBuffer, 0, ChunkCount).GetAwaiter();
							if (!writeAwaiter.IsCompleted)
							{
								State = 0;
								WriteAwaiter = writeAwaiter;
								BufferedCopier self = this;
								Builder.AwaitUnsafeOnCompleted(ref writeAwaiter, ref self);
								return;
							}
							writeAwaiter.GetResult();
						}
						InputBuffer = null;
						OutputBuffer = null;
					}
					catch (Exception ex)
					{
						Failure = ex;
						throw new ArchiveException(Failure);
					}
				}
				catch (Exception ex)
				{
					State = -2;
					Builder.SetException(ex);
					return;
				}
				State = -2;
				Builder.SetResult();
			}
			void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine a)
			{
			}
		}
		/// <summary>
		/// Awaits ArmorStream.c with the owner's Source and Output and the owner itself, passing on
		/// its outcome.
		/// </summary>
		private sealed class ForwardingWriter : IAsyncStateMachine
		{
			public int State;
			public AsyncTaskMethodBuilder Builder;
			public ArmorStream Owner;
			TaskAwaiter Awaiter;
			void IAsyncStateMachine.MoveNext()
			{
				int state = State;
				try
				{
					TaskAwaiter awaiter;
					if (state == 0)
					{
						awaiter = Awaiter;
						Awaiter = default(TaskAwaiter);
						State = -1;
					}
					else
					{
						awaiter = ArmorStream.c(Owner.Source, Owner.Output, Owner).GetAwaiter();
						if (!awaiter.IsCompleted)
						{
							State = 0;
							Awaiter = awaiter;
							ForwardingWriter self = this;
							Builder.AwaitUnsafeOnCompleted(ref awaiter, ref self);
							return;
						}
					}
					awaiter.GetResult();
				}
				catch (Exception ex)
				{
					State = -2;
					Builder.SetException(ex);
					return;
				}
				State = -2;
				Builder.SetResult();
			}
			void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine a)
			{
			}
		}
		/// <summary>
		/// Decodes hex text from Source into Target in reads of up to 4096 characters.
		/// ArmorStream.w decodes each read into a buffer half the size.
		/// </summary>
		private sealed class HexDecoder : IAsyncStateMachine
		{
			public int State;
			public AsyncTaskMethodBuilder Builder;
			public ByteStream Source;
			public ByteStream Target;
			public ArmorStream Owner;
			int HexLength;
			byte[] HexBuffer;
			byte[] ByteBuffer;
			int ByteCount;
			int ReadResult;
			Exception Failure;
			TaskAwaiter WriteAwaiter;
			TaskAwaiter<int> ReadAwaiter;
			void IAsyncStateMachine.MoveNext()
			{
				int state = State;
				try
				{
					try
					{
						if (state != 0 && state != 1)
						{
							HexLength = 0;
							HexBuffer = new byte[4096];
							ByteBuffer = new byte[HexBuffer.Length / 2];
						}
						while (true)
						{
							TaskAwaiter<int> readAwaiter;
							if (state == 1)
							{
								readAwaiter = ReadAwaiter;
								ReadAwaiter = default(TaskAwaiter<int>);
								State = state = -1;
							}
							else
							{
								if (state == 0)
								{
									TaskAwaiter resumeAwaiter = WriteAwaiter;
									WriteAwaiter = default(TaskAwaiter);
									State = state = -1;
									resumeAwaiter.GetResult();
								}
								readAwaiter = Source.Vu(HexBuffer).GetAwaiter();
								if (!readAwaiter.IsCompleted)
								{
									State = 1;
									ReadAwaiter = readAwaiter;
									HexDecoder self = this;
									Builder.AwaitUnsafeOnCompleted(ref readAwaiter, ref self);
									return;
								}
							}
							ReadResult = readAwaiter.GetResult();
							if ((HexLength = ReadResult) <= 0)
							{
								break;
							}
							// Each read must return an even count on its own. An odd read fails
							// even if the next read would supply the missing digit.
							if (HexLength % 2 != 0)
							{
								throw new ArchiveException(1, "Invalid HEX-encoded data.");
							}
							// Owner may be null, and then no Flush call is made.
							if (Owner != null)
							{
								Owner.Flush();
							}
							ByteCount = ArmorStream.w(HexBuffer, 0, ByteBuffer, 0, HexLength);
							TaskAwaiter writeAwaiter = Target.WriteAsync(ByteBuffer, 0, ByteCount).GetAwaiter();
							if (!writeAwaiter.IsCompleted)
							{
								State = 0;
								WriteAwaiter = writeAwaiter;
								HexDecoder self = this;
								Builder.AwaitUnsafeOnCompleted(ref writeAwaiter, ref self);
								return;
							}
							writeAwaiter.GetResult();
						}
						HexBuffer = null;
						ByteBuffer = null;
					}
					catch (Exception ex)
					{
						Failure = ex;
						throw new ArchiveException(Failure);
					}
				}
				catch (Exception ex)
				{
					State = -2;
					Builder.SetException(ex);
					return;
				}
				State = -2;
				Builder.SetResult();
			}
			void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine a)
			{
			}
		}
		private sealed partial class ParseState : IAsyncStateMachine
		{
			public int State;
			public AsyncTaskMethodBuilder Builder;
			public ArmorStream Owner;
			ByteBuffer4 Encoder;
			int[] Indices;
			string[] Names;
			byte[] Bytes;
			int Count;
			string Text;
			TextBuilder First;
			TextBuilder Second;
			bool IsDone;
			int Start;
			int End;
			char Current;
			string Buffer;
			int Width;
			int Marker;
			int Position;
			TaskAwaiter<int> Awaiter;
		}
	}
}
