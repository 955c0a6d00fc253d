/*
 * Splits a byte stream written to one file name across numbered files of a fixed size, and reads
 * such a numbered series back as one continuous stream. A run of '?' in the name, found after its
 * first character, is replaced by a zero-padded index starting at 0, so "log??.txt" yields
 * log00.txt, log01.txt and so on. The writer counts the bytes in the open file and opens the next
 * one once the split size is reached. The reader opens the next one when the current file reports
 * nothing available, and stops at the first later file it cannot open. Both keep the name pattern
 * and a running index as state, pass each I/O call on to whichever file is open, and rethrow I/O
 * failures as MailException with a numeric code.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using Common;

namespace TlsHandshake {
	/// <summary>
	/// Splitting is active only when _splitSize is above zero; otherwise all output goes to the
	/// single file opened by the constructor.
	/// </summary>
	internal class RollingFileWriter : StreamAdapter {
        internal StreamAdapter Inner;
		private bool _allowOverwrite=false;
		/// <summary>
		/// Maximum bytes per file; stays 0, turning splitting off, when the requested size is not
		/// positive or the name has no '?' run past its first character.
		/// </summary>
		private long _splitSize=0;
		private long _bytesWritten=0; // Bytes Written

		/// <summary>
		/// Index of the next numbered file, incremented each time a numbered name is built, so
		/// after opening log00 it holds 1.
		/// </summary>
		private int _fileIndex=0;

		/// <summary>
		/// The unchanged name pattern; every roll passes it back to OpenNextFile, which builds the
		/// numbered name from it.
		/// </summary>
		private string _fileName="";
		public RollingFileWriter(string fileName, long lSplit, bool allowOverwrite) {
			_splitSize = lSplit > 0 && fileName.IndexOf("?", StringComparison.Ordinal) > 0 ? lSplit : 0;
			_fileName=fileName;
			_allowOverwrite=allowOverwrite;
			OpenNextFile(fileName);
		}

        private void OpenNextFile(string fileName) {
			try {
				// The previous file is closed before Inner is replaced; a failure here is reported
				// as code 304.
				if ( Inner != null ) {
					Inner.Close ();
				}
			}
			catch(IOException e) {
				throw new MailException(304, "Error closing file \"" + fileName +  "\".");
			}
			// The byte count restarts for each new file, including the first.
			_bytesWritten=0;

			if (_splitSize > 0) {
				if (fileName.IndexOf("?", StringComparison.Ordinal) > 0) {
					int startQuestions = fileName.IndexOf("?", StringComparison.Ordinal);
					int numQuestions = 0;
					for (int i = startQuestions; i < fileName.Length; i++) {
						if (fileName[i] == '?') {
							numQuestions++;
						} else {
							break;
						}
					}
					string numActual = _fileIndex.ToString ();
					// Pads with zeros to the width of the '?' run, e.g. index 7 with three marks
					// gives "007"; an index wider than the run, such as 100 for two marks, is used
					// in full.
					while (numQuestions > numActual.Length) {
						numActual = "0" + numActual;
					}

					fileName = (fileName.Substring(0, startQuestions) + numActual + fileName.Substring(startQuestions + numQuestions));
					_fileIndex++;
				}
			}

			bool fileIsThere;
			fileIsThere = new LocalFile(fileName).Exists();
			
			// Checked for every file of a series, so any existing numbered file stops the roll
			// with code 8 unless overwriting is allowed.
			if (!_allowOverwrite && fileIsThere) {
				throw new MailException(8, "File \"" + fileName + "\" exists and Overwrite is set to false.");
			}

			try {
				Inner = StreamAdapter.Wrap(new ForwardingStream(StreamAdapter.GetStream(new FileWriteAdapter(fileName))));
			} catch(IOException e) {
				throw new MailException(3,"Cannot create file \"" + fileName + "\".");
			}
		}

		public override void WriteString(string s) {
			WriteBuffer (StringUtil._FjH().GetBytes(s));
		}
		
		public override void WriteLong(long x) {
			WriteByte((int)x);
		}
		
		public override void WriteChar(char c) {
			WriteByte(c);
		}

		public override void WriteBuffer(byte[] buffer) {
			WriteBytes(buffer, 0, buffer.Length);
		}
		
		public override void WriteBytes(byte[] buffer, int offset, int count) {
			if (buffer == null) {
				throw new NullReferenceException();
			}

			// Rejects ranges outside the buffer, including an offset plus count that overflows to
			// a negative value; a zero count writes nothing and cannot trigger a roll.
			if ((offset < 0) || (offset > buffer.Length) || (count < 0) || ((offset + count) > buffer.Length) || ((offset + count) < 0)) {
				throw new Exception();
			} else if (count == 0) {
				return;
			}
				
			do { 
				int bytesToWrite = count;
				if ((_splitSize > 0))
				{
					// Writes only what fits in the current file: with a split of 100, 30 bytes
					// already written and 150 given, 70 go here, the file rolls, and the remaining
					// 80 go to the next file.
					bytesToWrite = (int)Math.Min(count, (_splitSize - _bytesWritten));
				}

				Inner.WriteBytes (buffer, offset, bytesToWrite);
				offset = offset + bytesToWrite;
				count = count - bytesToWrite;
				_bytesWritten = _bytesWritten + bytesToWrite;

				// Rolls as soon as the limit is reached, so the next file is created at that point
				// even if no further bytes arrive.
				if ((_splitSize > 0) && (_bytesWritten >= _splitSize)) {
					OpenNextFile(_fileName);
				}

			} while (count > 0);
		}

		/// <summary>
		/// Same chunking as WriteBytes, awaiting each chunk; opening the next file stays
		/// synchronous.
		/// </summary>
		public override async Task WriteAsyncCore(byte[] buffer, int offset, int count, System.Threading.CancellationToken ct) {
			if (buffer == null) {
				throw new NullReferenceException();
			}

			if ((offset < 0) || (offset > buffer.Length) || (count < 0) || ((offset + count) > buffer.Length) || ((offset + count) < 0)) {
				throw new Exception();
			} else if (count == 0) {
				return;
			}
			int currentPos = offset;
			do {
				int bytesToWrite = count;
				if ((_splitSize > 0))
				{
					bytesToWrite = (int)Math.Min(count, (_splitSize - _bytesWritten));
				}
				
				await Inner.WriteAsyncCore (buffer, currentPos, bytesToWrite, ct).ConfigureAwait(false);
				currentPos += bytesToWrite;
				count -= bytesToWrite;
				_bytesWritten = _bytesWritten + bytesToWrite;

				if ((_splitSize > 0) && (_bytesWritten >= _splitSize)) {
					OpenNextFile(_fileName);
				}

			} while (count > 0);
		}

		public override void Flush() {
			Inner.Flush();
		}

		public override async System.Threading.Tasks.Task FlushAsyncCore(System.Threading.CancellationToken cancellationToken)
		{
			await Inner.FlushAsyncCore(cancellationToken).ConfigureAwait(false);
		}

		/// <summary>
		/// Closes only the file currently open; earlier files of a series were closed when the
		/// writer rolled past them.
		/// </summary>
		public override void Close() {
			Inner.Close();
		}

		/// <summary>
		/// Unlike WriteBytes, this checks the limit before writing, so the next file is opened only
		/// when a byte needs it. WriteChar and WriteLong also pass through here.
		/// </summary>
		public override void WriteByte(int value) {
			if ((_splitSize > 0) && (_bytesWritten >= _splitSize)) {
				OpenNextFile(_fileName);
			}

			try	{
				Inner.WriteByte(value);
				_bytesWritten++;
			}
			catch(IOException e) {
				 throw new MailException(3, "Cannot create file \"" + _fileName + "\".");
			}
		}

		/// <summary>
		/// Returns the index the next numbered file would get, which equals the number of numbered
		/// files opened so far.
		/// </summary>
		public int GetFileIndex(){ return _fileIndex;}
    }

	/// <summary>
	/// Reads a name pattern either as a single file or, when it has a '?' run past its first
	/// character, as the series 0, 1, 2 and so on, numbered the same way as the writer.
	/// </summary>
	internal class RollingFileReader : StreamAdapter {
        private StreamAdapter _inner;
		/// <summary>
		/// True while further numbered files may follow; cleared once a later file cannot be
		/// opened.
		/// </summary>
		private bool _isSequence=false;
		private int _fileIndex=0;
		private string _fileName="";
		public RollingFileReader(string fileName) {
			_fileName=fileName;
			OpenNextFile(fileName);
		}

        private void OpenNextFile(string fileName) {
			try {
				if ( _inner != null) {					
					_inner.Close ();
				}
			}
			catch(IOException e) {
				throw new MailException (304, "Error closing file \"" + fileName +  "\".");
			}

			bool fileIsThere;
			// Names without such a run are opened as is and never move on to another file.
			if (fileName.IndexOf("?",StringComparison.Ordinal) > 0) {
				_isSequence=true;
				
				int startQuestions = fileName.IndexOf("?", StringComparison.Ordinal);
				int numQuestions = 0;
				for (int i = startQuestions; i < fileName.Length; i++) {
					if (fileName[i] == '?') {
						numQuestions++;
					} else {
						break;
					}
				}
				string numActual = _fileIndex.ToString();
				while(numQuestions > numActual.Length){
					numActual = "0" + numActual;
				}

				fileName = (fileName.Substring(0, startQuestions) + numActual + fileName.Substring(startQuestions+numQuestions));
				_fileIndex++;
			}

			fileIsThere = new LocalFile(fileName).Exists();
			
			// Only a name without a '?' run gets here with an index of 0, so only such a name
			// fails when missing. A later numbered file that cannot be opened ends the series in the
			// catch below.
			if (_fileIndex <= 0 &&  !fileIsThere) {
				throw new MailException(4, "File \"" + fileName + "\" does not exist.");
			}
			
			try	{
				_inner = StreamAdapter.Wrap(new ReadAheadStream(StreamAdapter.GetStream(new FileReadAdapter(fileName))));
			} catch(IOException e) {
				// _fileIndex is already incremented here, so a value above 1 means a file after
				// the first of the series failed; that ends the series quietly and winds the index
				// back to the failed file's number, while a failure on the first file throws code
				// 4.
				if (_fileIndex > 1) {
					_inner=null;
					_isSequence=false;
					_fileIndex--;
				} else {
					throw new MailException(4,"Cannot open file \"" + fileName + "\" for reading.");
				}
			}
		}

		public override int ReadByte() {
			int out1;
			// Available() itself opens the next file when the current one reports no bytes; once
			// the series has ended, _inner is null and this returns -1.
			if (_isSequence && Available() == 0) {
				OpenNextFile(_fileName);
			}

			if (_inner != null) {
				out1 = _inner.ReadByte();
			} else {
				out1 = -1;
			}

			return out1;
		}

		public override int ReadBuffer(byte[] buffer){ return ReadInto(buffer, 0, buffer.Length);}

		public override async Task<int> ReadAsync(byte[] buffer) {
			return await ReadAsyncRange(buffer, 0, buffer.Length).ConfigureAwait(false);
		}

		/// <summary>
		/// Reads byte by byte through ReadByte, so a single call can span a file boundary in a
		/// series.
		/// </summary>
		public override int ReadInto(byte[] buffer, int offset, int count) {
			if (buffer == null) {
				throw new NullReferenceException ();
			}

			if ((offset < 0) || (offset > buffer.Length) || (count < 0) || ((offset + count) > buffer.Length) || ((offset + count) < 0)) {
				throw new Exception ();
			} else if (count == 0) {
				return 0;
			}
			
			int c = ReadByte();

			// End of data before any byte is read returns -1 rather than 0.
			if (c == -1) {
				return -1;
			}

			buffer[offset] = (byte)c;

			int bytesRead=1;
			// An IOException inside the loop is swallowed and the bytes read so far are returned;
			// asking for 10 with 4 left in the whole series returns 4.
			try {
				while (bytesRead < count) {
					c = ReadByte();
					if (c == -1) {
						break;
					}

					if(buffer != null) {
						buffer[offset+bytesRead] = (byte)c;
					}

					bytesRead++;
				}
			} catch(IOException e) {}

			return bytesRead;
		}

		/// <summary>
		/// Runs the same synchronous byte loop as ReadInto; nothing is awaited, so the returned
		/// task is already complete.
		/// </summary>
		public override async Task<int> ReadAsyncCore(byte[] buffer, int offset, int count, System.Threading.CancellationToken ct){
			if (buffer == null) {
				throw new NullReferenceException ();
			}

			if ((offset < 0) || (offset > buffer.Length) || (count < 0) || ((offset + count) > buffer.Length) || ((offset + count) < 0)) {
				throw new Exception ();
			} else if (count == 0) {
				return 0;
			}
			
			int c = ReadByte();
			
			if (c == -1) {
				return -1;
			}
			
			buffer[offset] = (byte)c;
			
			int bytesRead=1;
			try {
				while (bytesRead < count) {
					c = ReadByte();
					if (c == -1) {
						break;
					}
					
					if(buffer != null) {
						buffer[offset+bytesRead] = (byte)c;
					}
					
					bytesRead++;
				}
			} catch(IOException e) {}
			
			return bytesRead;
		}

		/// <summary>
		/// Skipping, like IsSeekable below, applies only to the file currently open, not to the
		/// series as a whole.
		/// </summary>
		public override long SkipBytes(long x) { return _inner.SkipBytes(x);}

		/// <summary>
		/// In a series, an empty current file is replaced by the next one before the count is
		/// taken; after the series has ended, _inner is null and this returns 0.
		/// </summary>
		public override int Available() { 
			if (_isSequence && _inner.Available() == 0) {
				OpenNextFile(_fileName);
			}

			if (_inner != null) {
				return _inner.Available();
			} else {
				return 0;
			}
		}

		public override void Close() { 
			if (_inner != null) {
				_inner.Close();
			}
		}

		public override bool IsSeekable() {
			return _inner.IsSeekable();
		}

		/// <summary>
		/// Once the series has ended, this holds the number of the file that could not be opened.
		/// </summary>
		public int GetFileIndex() { return _fileIndex; }
    }
}
