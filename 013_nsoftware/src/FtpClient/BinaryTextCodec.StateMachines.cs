/*
 * Hand-written async state machines that stream data from the encoder's input to its output while
 * converting it between binary and text forms. They cover base64 decoding, encoding 5-byte blocks
 * into 8 characters of Base32Alphabet, decoding text through Base32DecodeTable, percent-style hex
 * escaping, URL decoding, ISO-2022-JP conversion in both directions, and uuencoding. Each machine
 * keeps its progress in fields so that MoveNext can return at an await and later resume at the
 * same point. State -2 marks completion, 0 or 1 names the await that is pending, and any other
 * value starts the work from scratch. The conversion machines read the encoder's input, write its
 * output and call ReportProgress as they go, while FlushStateMachine only awaits the encoder's
 * DecodeBase64CoreAsync over those same streams.
 */
using System;
using System.Globalization;
using System.Runtime.CompilerServices;

namespace FtpClient {
  internal sealed partial class BinaryTextCodec : ITimeoutProvider {
    /// <summary>
    /// Awaits DecodeBase64CoreAsync on the encoder's own input and output, passing false, and
    /// completes with that call's outcome; state 0 means that await is still pending.
    /// </summary>
    private sealed class FlushStateMachine : IAsyncStateMachine {
      public int state;
      public AsyncTaskMethodBuilder builder;
      public BinaryTextCodec encoder;
      private TaskAwaiter pendingAwaiter;

      void IAsyncStateMachine.MoveNext() {
        int step = state;
        try {
          TaskAwaiter awaiter;
          if (step == 0) {
            awaiter = pendingAwaiter;
            pendingAwaiter = default(TaskAwaiter);
            state = step = -1;
          } else {
            awaiter = encoder.DecodeBase64CoreAsync(encoder.input, encoder.output, false).GetAwaiter();
            // An incomplete task parks the awaiter in a field and registers MoveNext to run on
            // completion, then returns; on resume, state 0 takes the awaiter back and clears the
            // field so it holds no task reference.
            if (!awaiter.IsCompleted) {
              state = step = 0;
              pendingAwaiter = awaiter;
              FlushStateMachine machine = this;
              builder.AwaitUnsafeOnCompleted(ref awaiter, ref machine);
              return;
            }
          }
          // GetResult rethrows any failure of the awaited call, so the catch below passes it to
          // the builder.
          awaiter.GetResult();
        } catch (Exception ex) {
          state = -2;
          builder.SetException(ex);
          return;
        }
        state = -2;
        builder.SetResult();
      }

      /// <summary>
      /// Left empty because the machine is a class: the builder is handed this instance directly,
      /// so nothing needs to be stored.
      /// </summary>
      void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine stateMachine) {
      }
    }

    /// <summary>
    /// Decodes base64 text from source to destination four symbols at a time, refilling a 64 KiB
    /// buffer as needed; urlSafe also accepts '-' and '_' and lets a short final group be
    /// completed.
    /// </summary>
    private sealed class Base64DecodeState : IAsyncStateMachine {
      public int state;
      public AsyncTaskMethodBuilder builder;
      public StreamAdapter source;
      public StreamAdapter destination;
      public bool urlSafe;
      public BinaryTextCodec encoder;
      private sbyte[] quad;
      private int currentByte;
      private int padCount;
      private byte[] inputBuffer;
      private int inputPosition;
      private int bytesRead;
      private int quadLength;
      private int readCount;
      private int paddingCount;
      private TaskAwaiter<int> pendingAwaiter;

      void IAsyncStateMachine.MoveNext() {
        int step = state;
        try {
          // Only a fresh start allocates the arrays; resuming at state 0 keeps the partial quad
          // and the buffer position intact.
          if (step != 0) {
            quad = new sbyte[4];
            inputBuffer = new byte[65536];
            inputPosition = 0;
            bytesRead = 0;
            quadLength = 0;
          }
          while (true) {
            bool endOfInput = false;
            while (quadLength < 4) {
              // A read is needed when the buffer is used up, or when this is a resume whose
              // pending read must be collected.
              if (step == 0 || inputPosition >= bytesRead) {
                TaskAwaiter<int> awaiter;
                if (step == 0) {
                  awaiter = pendingAwaiter;
                  pendingAwaiter = default(TaskAwaiter<int>);
                  state = step = -1;
                } else {
                  inputPosition = 0;
                  awaiter = source.ReadAsync(inputBuffer).GetAwaiter();
                  if (!awaiter.IsCompleted) {
                    state = step = 0;
                    pendingAwaiter = awaiter;
                    Base64DecodeState machine = this;
                    builder.AwaitUnsafeOnCompleted(ref awaiter, ref machine);
                    return;
                  }
                }
                readCount = awaiter.GetResult();
                bytesRead = readCount;
              }
              // Progress is reported once per character, but only when the machine works on the
              // encoder's own streams.
              if (ReferenceEquals(source, encoder.input) && ReferenceEquals(destination, encoder.output)) {
                encoder.ReportProgress();
              }
              // A count of 0 or less ends the input. In url-safe mode a partial group is filled
              // with 99 entries, which the byte count below treats as absent, so two final symbols
              // still give one byte. Otherwise a partial group is dropped and decoding stops.
              if (bytesRead <= 0) {
                if (urlSafe && quadLength > 0) {
                  while (quadLength < 4) {
                    quad[quadLength++] = 99;
                  }
                } else {
                  endOfInput = true;
                }
                break;
              }
              currentByte = inputBuffer[inputPosition++];
              // Symbols with a non-negative table entry are used as is, and in url-safe mode '-'
              // and '_' stand for 62 and 63. Any other byte is skipped, except that strict mode
              // rejects everything but CR, LF, space and tab.
              if (currentByte < Base64TableSize && Base64DecodeTable[currentByte] >= 0) {
                quad[quadLength++] = Base64DecodeTable[currentByte];
              } else if (urlSafe && (currentByte == 45 || currentByte == 95)) {
                if (currentByte == 45) {
                  quad[quadLength++] = 62;
                } else {
                  quad[quadLength++] = 63;
                }
              } else if (encoder.IsStrict() && currentByte != 13 && currentByte != 10 && currentByte != 32 && currentByte != 9) {
                throw new EngineException(26, "Invalid character in base64 data.");
              }
            }
            if (endOfInput) {
              break;
            }
            // Picks how many bytes the group yields: 99 in the last slot gives 2, 99 in the last
            // two slots gives 1, and none gives 3. The first byte is quad[0]'s six bits followed
            // by the top two bits of quad[1]; & 255 drops the bits shifted past a byte.
            padCount = quad[3] == 99 ? quad[2] == 99 ? 1 : 2 : 3;
            paddingCount = padCount;
            destination.Write((quad[0] << 2 | quad[1] >> 4) & 255);
            if (paddingCount >= 2) {
              destination.Write((quad[1] << 4 | quad[2] >> 2) & 255);
            }
            if (paddingCount == 3) {
              destination.Write((quad[2] << 6 | quad[3]) & 255);
            }
            // After a padded final group the read count is negative, so decoding ends; a count of
            // exactly 0 instead starts a new group and reads again.
            if (bytesRead < 0) {
              break;
            }
            quadLength = 0;
          }
        } catch (Exception ex) {
          state = -2;
          // The arrays are released on both exit paths, so a finished machine holds no large
          // buffers.
          quad = null;
          inputBuffer = null;
          builder.SetException(ex);
          return;
        }
        state = -2;
        quad = null;
        inputBuffer = null;
        builder.SetResult();
      }

      void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine stateMachine) {
      }
    }

    /// <summary>
    /// Encodes the encoder's input in blocks of up to five bytes, each written as eight characters
    /// from Base32Alphabet, with '=' in positions that carry no data.
    /// </summary>
    private sealed class Base64EncodeState : IAsyncStateMachine {
      public int state;
      public AsyncTaskMethodBuilder builder;
      public BinaryTextCodec encoder;
      private byte[] block;
      private int readCount;
      private int padCount;
      private int bytesRead;
      private int blockLength;
      private TaskAwaiter<int> pendingAwaiter;

      void IAsyncStateMachine.MoveNext() {
        int step = state;
        try {
          if (step != 0) {
            block = new byte[5];
            readCount = 0;
            // padCount is an index offset: choosing the alternate alphabet moves every lookup 32
            // entries further into Base32Alphabet.
            padCount = encoder.UseAlternateAlphabet() ? 32 : 0;
          }
          while (true) {
            TaskAwaiter<int> awaiter;
            if (step == 0) {
              awaiter = pendingAwaiter;
              pendingAwaiter = default(TaskAwaiter<int>);
              state = step = -1;
            } else {
              // Each read asks for at most the five-byte block, so each pass handles one group.
              awaiter = encoder.input.ReadAsync(block).GetAwaiter();
              if (!awaiter.IsCompleted) {
                state = step = 0;
                pendingAwaiter = awaiter;
                Base64EncodeState machine = this;
                builder.AwaitUnsafeOnCompleted(ref awaiter, ref machine);
                return;
              }
            }
            bytesRead = awaiter.GetResult();
            readCount = bytesRead;
            encoder.ReportProgress();
            blockLength = readCount;
            // Only -1 ends the loop; a count of 0 writes nothing and reads again.
            if (blockLength == -1) {
              break;
            }
            if (blockLength >= 1 && blockLength <= 5) {
              // Packs the block big-endian into 40 bits, with missing bytes as zero, and character
              // i takes the five bits starting at bit 35-5i. charCount rounds up to whole
              // characters: 1 byte gives 2 characters plus six '=', 2 give 4, 3 give 5, 4 give 7
              // and 5 give 8.
              long bits = 0;
              for (int i = 0; i < 5; i++) {
                bits = bits << 8 | (i < blockLength ? block[i] : 0);
              }
              int charCount = (blockLength * 8 + 4) / 5;
              for (int i = 0; i < 8; i++) {
                if (i < charCount) {
                  encoder.output.Write(Base32Alphabet[(int)((bits >> (35 - 5 * i)) & 31) + padCount]);
                } else {
                  encoder.output.Write('=');
                }
              }
            }
          }
        } catch (Exception ex) {
          state = -2;
          block = null;
          builder.SetException(ex);
          return;
        }
        state = -2;
        block = null;
        builder.SetResult();
      }

      void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine stateMachine) {
      }
    }

    /// <summary>
    /// Decodes text from the encoder's input through Base32DecodeTable in groups of eight symbols,
    /// writing up to five bytes per group.
    /// </summary>
    private sealed class Base32EncodeState : IAsyncStateMachine {
      public int state;
      public AsyncTaskMethodBuilder builder;
      public BinaryTextCodec encoder;
      private sbyte[] quintets;
      private int offset;
      private int currentByte;
      private int groupLength;
      private byte[] inputBuffer;
      private int inputPosition;
      private int inputLength;
      private int quintetCount;
      private int bytesRead;
      private int outputCount;
      private TaskAwaiter<int> pendingAwaiter;

      void IAsyncStateMachine.MoveNext() {
        int step = state;
        try {
          if (step != 0) {
            quintets = new sbyte[8];
            // When the alternate alphabet is chosen, offset moves lookups 128 entries into
            // Base32DecodeTable; codes not below half the table size are never looked up.
            offset = encoder.UseAlternateAlphabet() ? 128 : 0;
            inputBuffer = new byte[65536];
            inputPosition = 0;
            inputLength = 0;
            quintetCount = 0;
          }
          while (true) {
            bool endOfInput = false;
            while (quintetCount < 8) {
              if (step == 0 || inputPosition >= inputLength) {
                TaskAwaiter<int> awaiter;
                if (step == 0) {
                  awaiter = pendingAwaiter;
                  pendingAwaiter = default(TaskAwaiter<int>);
                  state = step = -1;
                } else {
                  inputPosition = 0;
                  awaiter = encoder.input.ReadAsync(inputBuffer).GetAwaiter();
                  if (!awaiter.IsCompleted) {
                    state = step = 0;
                    pendingAwaiter = awaiter;
                    Base32EncodeState machine = this;
                    builder.AwaitUnsafeOnCompleted(ref awaiter, ref machine);
                    return;
                  }
                }
                bytesRead = awaiter.GetResult();
                inputLength = bytesRead;
              }
              // Reported on each pass of the inner loop, which means once per character consumed.
              encoder.ReportProgress();
              // At the end of the input, a partial group of fewer than eight symbols is not
              // written.
              if (inputLength <= 0) {
                endOfInput = true;
                break;
              }
              currentByte = inputBuffer[inputPosition++];
              // A character with a negative table entry is skipped without error.
              if (currentByte < Base32TableSize / 2 && Base32DecodeTable[currentByte + offset] >= 0) {
                quintets[quintetCount++] = Base32DecodeTable[offset + currentByte];
              }
            }
            if (endOfInput) {
              break;
            }
            groupLength = 8;
            // Trailing 99 entries are trimmed to find the symbols that carry data. The count that
            // is left maps to bytes as 8 to 5, 7 to 4, 5 to 3, 4 to 2 and 2 to 1, and any other
            // count writes nothing. For example, seven data symbols followed by one 99 give four
            // bytes.
            while (quintets[groupLength - 1] == 99) {
              groupLength--;
            }
            outputCount = groupLength;
            int byteCount = outputCount == 8 ? 5 : outputCount == 7 ? 4 : outputCount == 5 ? 3 : outputCount == 4 ? 2 : outputCount == 2 ? 1 : 0;
            if (byteCount > 0) {
              // Each byte stitches five-bit symbols together. The first is quintets[0] followed by
              // the top three bits of quintets[1], and the second is the low two bits of
              // quintets[1], all of quintets[2] and the top bit of quintets[3]. & 255 drops the
              // higher bits.
              encoder.output.Write((quintets[0] << 3 | quintets[1] >> 2) & 255);
            }
            if (byteCount > 1) {
              encoder.output.Write((quintets[1] << 6 | quintets[2] << 1 | quintets[3] >> 4) & 255);
            }
            if (byteCount > 2) {
              encoder.output.Write((quintets[3] << 4 | quintets[4] >> 1) & 255);
            }
            if (byteCount > 3) {
              encoder.output.Write((quintets[4] << 7 | quintets[5] << 2 | quintets[6] >> 3) & 255);
            }
            if (byteCount > 4) {
              encoder.output.Write((quintets[6] << 5 | quintets[7]) & 255);
            }
            quintetCount = 0;
          }
        } catch (Exception ex) {
          state = -2;
          quintets = null;
          inputBuffer = null;
          builder.SetException(ex);
          return;
        }
        state = -2;
        quintets = null;
        inputBuffer = null;
        builder.SetResult();
      }

      void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine stateMachine) {
      }
    }

    /// <summary>
    /// Escapes the encoder's input byte by byte: printable ASCII bytes marked safe are copied, and
    /// every other byte becomes '%' followed by two hex digits.
    /// </summary>
    private sealed class QuotedPrintableEncodeState : IAsyncStateMachine {
      public int state;
      public AsyncTaskMethodBuilder builder;
      public BinaryTextCodec encoder;
      private bool[] safeFlags;
      private char[] hexDigits;
      private byte[] buffer;
      private int length;
      private byte[] encodedBuffer;
      private int index;
      private char currentChar;
      private int position;
      private byte currentByte;
      private int readCount;
      private TaskAwaiter pendingAwaiter;
      private TaskAwaiter<int> pendingReadAwaiter;

      void IAsyncStateMachine.MoveNext() {
        int step = state;
        try {
          if (step != 0 && step != 1) {
            // The safe table starts as a copy of allowedChars, indexed by code minus 32, and each
            // exempt character from 32 to 127 is added to it.
            safeFlags = new bool[encoder.allowedChars.Length];
            Array.Copy(encoder.allowedChars, 0, safeFlags, 0, safeFlags.Length);
            for (index = 0; index < encoder.exemptChars.Length; index++) {
              currentChar = encoder.exemptChars[index];
              if (currentChar >= ' ' && currentChar < 128) {
                safeFlags[currentChar - 32] = true;
              }
            }
            // encodedBuffer is reused for every escape: slot 0 stays '%' and only the two digit
            // slots change. For example, byte 0x2F with upperCase gives '%', '2', 'F'.
            hexDigits = encoder.upperCase ? UpperHexDigits : LowerHexDigits;
            buffer = new byte[4096];
            encodedBuffer = new byte[3];
            encodedBuffer[0] = 37;
          }
          while (true) {
            // State 1 means a read is pending and state 0 a write; resuming at 0 skips the read,
            // so the loop continues at the saved position in the current buffer.
            if (step != 0) {
              TaskAwaiter<int> readAwaiter;
              if (step == 1) {
                readAwaiter = pendingReadAwaiter;
                pendingReadAwaiter = default(TaskAwaiter<int>);
                state = step = -1;
              } else {
                readAwaiter = encoder.input.ReadAsync(buffer, 0, buffer.Length).GetAwaiter();
                if (!readAwaiter.IsCompleted) {
                  state = step = 1;
                  pendingReadAwaiter = readAwaiter;
                  QuotedPrintableEncodeState machine = this;
                  builder.AwaitUnsafeOnCompleted(ref readAwaiter, ref machine);
                  return;
                }
              }
              readCount = readAwaiter.GetResult();
              length = readCount;
              // A read of 0 or fewer bytes ends the encoding.
              if (length <= 0) {
                break;
              }
              position = 0;
            }
            for (; position < length; position++) {
              TaskAwaiter writeAwaiter;
              if (step == 0) {
                writeAwaiter = pendingAwaiter;
                pendingAwaiter = default(TaskAwaiter);
                state = step = -1;
              } else {
                currentByte = buffer[position];
                // Bytes outside 32 to 127 are always escaped; inside that range the safe table
                // decides.
                if (currentByte >= 32 && currentByte < 128 && safeFlags[currentByte - 32]) {
                  encoder.output.Write((int)currentByte);
                  continue;
                }
                encodedBuffer[1] = (byte)hexDigits[currentByte >> 4 & 15];
                encodedBuffer[2] = (byte)hexDigits[currentByte & 15];
                // Escapes go through WriteAsync and may suspend here, while safe bytes use the
                // synchronous Write and continue at once.
                writeAwaiter = encoder.output.WriteAsync(encodedBuffer, 0, 3).GetAwaiter();
                if (!writeAwaiter.IsCompleted) {
                  state = step = 0;
                  pendingAwaiter = writeAwaiter;
                  QuotedPrintableEncodeState machine = this;
                  builder.AwaitUnsafeOnCompleted(ref writeAwaiter, ref machine);
                  return;
                }
              }
              writeAwaiter.GetResult();
            }
            // Progress is reported once per buffer read.
            encoder.ReportProgress();
          }
        } catch (Exception ex) {
          state = -2;
          safeFlags = null;
          hexDigits = null;
          buffer = null;
          encodedBuffer = null;
          builder.SetException(ex);
          return;
        }
        state = -2;
        safeFlags = null;
        hexDigits = null;
        buffer = null;
        encodedBuffer = null;
        builder.SetResult();
      }

      void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine stateMachine) {
      }
    }

    /// <summary>
    /// Reads the whole input into memory, then URL-decodes it: '%' followed by two hex digits
    /// becomes that code, '+' becomes a space, and any other character passes through.
    /// </summary>
    private sealed class UrlDecodeState : IAsyncStateMachine {
      public int state;
      public AsyncTaskMethodBuilder builder;
      public BinaryTextCodec encoder;
      private ByteBuffer decoder;
      private byte[] buffer;
      private int readCount;
      private string text;
      private int charCode;
      private int result;
      private int index;
      private char current;
      private Exception error;
      private TaskAwaiter<int> pendingAwaiter;

      void IAsyncStateMachine.MoveNext() {
        int step = state;
        try {
          if (step != 0) {
            decoder = new ByteBuffer();
            buffer = new byte[1000];
          }
          while (true) {
            TaskAwaiter<int> awaiter;
            if (step == 0) {
              awaiter = pendingAwaiter;
              pendingAwaiter = default(TaskAwaiter<int>);
              state = step = -1;
            } else {
              awaiter = encoder.input.ReadAsync(buffer).GetAwaiter();
              if (!awaiter.IsCompleted) {
                state = step = 0;
                pendingAwaiter = awaiter;
                UrlDecodeState machine = this;
                builder.AwaitUnsafeOnCompleted(ref awaiter, ref machine);
                return;
              }
            }
            // Only -1 ends reading; every other count, 0 included, is appended.
            result = awaiter.GetResult();
            readCount = result;
            if (readCount == -1) {
              break;
            }
            encoder.ReportProgress();
            decoder.Append(buffer, 0, readCount);
          }
          // Decoding starts only after all input is gathered, so an escape split across two reads
          // is still seen whole.
          text = ByteSlicer.GetRawString(decoder.ToArray());
          for (index = 0; index < text.Length; index++) {
            current = text[index];
            charCode = current;
            if (current == '%') {
              try {
                // A '%' without two characters that parse as hex fails here; the exception is kept
                // in error, the '%' itself is written and the following characters are handled
                // normally. For example, '%4' at the end makes Substring throw, so '%' and then
                // '4' are written.
                charCode = int.Parse(text.Substring(index + 1, 2), NumberStyles.HexNumber);
                index += 2;
              } catch (Exception ex) {
                error = ex;
              }
            } else if (current == '+') {
              charCode = 32;
            }
            encoder.output.Write(charCode);
          }
        } catch (Exception ex) {
          state = -2;
          decoder = null;
          buffer = null;
          text = null;
          builder.SetException(ex);
          return;
        }
        state = -2;
        decoder = null;
        buffer = null;
        text = null;
        builder.SetResult();
      }

      void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine stateMachine) {
      }
    }

    /// <summary>
    /// Gathers the whole input, turns it into a string with ByteSlicer.GetString and writes that
    /// string's ISO-2022-JP bytes; the conversion runs once, at the end.
    /// </summary>
    private sealed class Iso2022JpDecodeState : IAsyncStateMachine {
      public int state;
      public AsyncTaskMethodBuilder builder;
      public BinaryTextCodec encoder;
      private ByteBuffer decoder;
      private byte[] buffer;
      private int readCount;
      private int result;
      private TaskAwaiter<int> pendingAwaiter;

      void IAsyncStateMachine.MoveNext() {
        int step = state;
        try {
          if (step != 0) {
            decoder = new ByteBuffer();
            buffer = new byte[1000];
          }
          while (true) {
            TaskAwaiter<int> awaiter;
            if (step == 0) {
              awaiter = pendingAwaiter;
              pendingAwaiter = default(TaskAwaiter<int>);
              state = step = -1;
            } else {
              awaiter = encoder.input.ReadAsync(buffer).GetAwaiter();
              if (!awaiter.IsCompleted) {
                state = step = 0;
                pendingAwaiter = awaiter;
                Iso2022JpDecodeState machine = this;
                builder.AwaitUnsafeOnCompleted(ref awaiter, ref machine);
                return;
              }
            }
            result = awaiter.GetResult();
            readCount = result;
            if (readCount == -1) {
              break;
            }
            // Progress is reported once per read while the bytes are still only being collected.
            encoder.ReportProgress();
            decoder.Append(buffer, 0, readCount);
          }
          encoder.output.Write(ByteSlicer.GetBytes(ByteSlicer.GetString(decoder.ToArray()), "ISO-2022-JP"));
        } catch (Exception ex) {
          state = -2;
          decoder = null;
          buffer = null;
          builder.SetException(ex);
          return;
        }
        state = -2;
        decoder = null;
        buffer = null;
        builder.SetResult();
      }

      void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine stateMachine) {
      }
    }

    /// <summary>
    /// Gathers the whole input, reads it as ISO-2022-JP text and writes the string's bytes from
    /// ByteSlicer.GetBytes without a named encoding.
    /// </summary>
    private sealed class Iso2022JpEncodeState : IAsyncStateMachine {
      public int state;
      public AsyncTaskMethodBuilder builder;
      public BinaryTextCodec encoder;
      private ByteBuffer decoder;
      private byte[] buffer;
      private int readCount;
      private int result;
      private TaskAwaiter<int> pendingAwaiter;

      void IAsyncStateMachine.MoveNext() {
        int step = state;
        try {
          if (step != 0) {
            decoder = new ByteBuffer();
            buffer = new byte[1000];
          }
          while (true) {
            TaskAwaiter<int> awaiter;
            if (step == 0) {
              awaiter = pendingAwaiter;
              pendingAwaiter = default(TaskAwaiter<int>);
              state = step = -1;
            } else {
              awaiter = encoder.input.ReadAsync(buffer).GetAwaiter();
              if (!awaiter.IsCompleted) {
                state = step = 0;
                pendingAwaiter = awaiter;
                Iso2022JpEncodeState machine = this;
                builder.AwaitUnsafeOnCompleted(ref awaiter, ref machine);
                return;
              }
            }
            result = awaiter.GetResult();
            readCount = result;
            if (readCount == -1) {
              break;
            }
            encoder.ReportProgress();
            decoder.Append(buffer, 0, readCount);
          }
          encoder.output.Write(ByteSlicer.GetBytes(ByteSlicer.GetString(decoder.ToArray(), "ISO-2022-JP")));
        } catch (Exception ex) {
          state = -2;
          decoder = null;
          buffer = null;
          builder.SetException(ex);
          return;
        }
        state = -2;
        decoder = null;
        buffer = null;
        builder.SetResult();
      }

      void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine stateMachine) {
      }
    }

    /// <summary>
    /// Writes a uuencoded stream: a begin line with the encoder's fileMode and fileName, one line
    /// for every read of up to 45 input bytes, and then a trailer.
    /// </summary>
    private sealed class UuEncodeState : IAsyncStateMachine {
      public int state;
      public AsyncTaskMethodBuilder builder;
      public BinaryTextCodec encoder;
      private int lineLength;
      private int groupValue;
      private int result;
      private TaskAwaiter pendingWriteAwaiter;
      private TaskAwaiter<int> pendingReadAwaiter;

      void IAsyncStateMachine.MoveNext() {
        int step = state;
        try {
          // The header is written only on a fresh start; states 1 and 0 resume a pending read or a
          // pending line write.
          if (step != 0 && step != 1) {
            encoder.output.Write(ByteSlicer.GetBytes("begin " + encoder.fileMode + " " + encoder.fileName + "\r\n"));
          }
          while (true) {
            if (step != 0) {
              TaskAwaiter<int> readAwaiter;
              if (step == 1) {
                readAwaiter = pendingReadAwaiter;
                pendingReadAwaiter = default(TaskAwaiter<int>);
                state = step = -1;
              } else {
                // The input chunk, the line buffer and both positions are encoder fields, so they
                // live on the encoder instance rather than in this machine.
                readAwaiter = encoder.input.ReadAsync(encoder.chunkBuffer, 0, 45).GetAwaiter();
                if (!readAwaiter.IsCompleted) {
                  state = step = 1;
                  pendingReadAwaiter = readAwaiter;
                  UuEncodeState machine = this;
                  builder.AwaitUnsafeOnCompleted(ref readAwaiter, ref machine);
                  return;
                }
              }
              result = readAwaiter.GetResult();
              lineLength = result;
              // Only -1 ends the body; a count of 0 still writes a line that holds just the length
              // character and CRLF.
              if (lineLength == -1) {
                break;
              }
              encoder.ReportProgress();
              // Zeroing the two bytes after the data lets the last three-byte group read zeros
              // when the length is not a multiple of 3, so chunkBuffer needs room for 47 bytes.
              encoder.chunkBuffer[lineLength] = encoder.chunkBuffer[lineLength + 1] = 0;
              // The first character is the line's byte count plus 32; for example, 45 bytes give
              // 'M'.
              encoder.lineOutput[0] = (byte)(lineLength + 32);
              encoder.readPos = 0;
              encoder.outCount = 1;
              for (; encoder.readPos < lineLength; encoder.readPos += 3) {
                int group = encoder.chunkBuffer[encoder.readPos] << 16 | encoder.chunkBuffer[encoder.readPos + 1] << 8 | encoder.chunkBuffer[encoder.readPos + 2];
                // Each three-byte group yields four six-bit values, taken from the top down; a
                // value of 0 is written as '`' and the rest as value plus 32. A full 45-byte line
                // makes 15 groups, so 1 + 60 + 2 = 63 bytes go out.
                for (int shift = 18; shift >= 0; shift -= 6) {
                  groupValue = group >> shift & 63;
                  encoder.lineOutput[encoder.outCount++] = (byte)(groupValue == 0 ? 96 : groupValue + 32);
                }
              }
              encoder.lineOutput[encoder.outCount++] = 13;
              encoder.lineOutput[encoder.outCount++] = 10;
            }
            TaskAwaiter writeAwaiter;
            if (step == 0) {
              writeAwaiter = pendingWriteAwaiter;
              pendingWriteAwaiter = default(TaskAwaiter);
              state = step = -1;
            } else {
              writeAwaiter = encoder.output.WriteAsync(encoder.lineOutput, 0, encoder.outCount).GetAwaiter();
              if (!writeAwaiter.IsCompleted) {
                state = step = 0;
                pendingWriteAwaiter = writeAwaiter;
                UuEncodeState machine = this;
                builder.AwaitUnsafeOnCompleted(ref writeAwaiter, ref machine);
                return;
              }
            }
            writeAwaiter.GetResult();
          }
          // The trailer is a '`' line followed by an end line, each ending in CRLF.
          encoder.output.Write(ByteSlicer.GetBytes("`\r\nend\r\n"));
        } catch (Exception ex) {
          state = -2;
          builder.SetException(ex);
          return;
        }
        state = -2;
        builder.SetResult();
      }

      void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine stateMachine) {
      }
    }

    private sealed partial class PendingStateMachine : System.Runtime.CompilerServices.IAsyncStateMachine {
      public int state;
      public System.Runtime.CompilerServices.AsyncTaskMethodBuilder builder;
      public BinaryTextCodec encoder;
      private int count;
      private int index;
      private int total;
      private int length;
      private int target;
      private int limit;
      private bool done;
      private int offset;
      private int position;
      private System.Exception pendingError;
      private System.Runtime.CompilerServices.TaskAwaiter writeAwaiter;
      private System.Runtime.CompilerServices.TaskAwaiter<int> readAwaiter;

      /// <summary>
      /// The constructor sets nothing, so every field starts at its default value; state, builder
      /// and encoder are public so they can be set from outside.
      /// </summary>
      public PendingStateMachine() {
      }
    }
  }
}
