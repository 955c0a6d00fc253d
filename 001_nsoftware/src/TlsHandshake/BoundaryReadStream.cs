using System;
using System.Threading;
using System.Threading.Tasks;
using System.IO;
using Common;


namespace TlsHandshake {
	internal class BoundaryReadStream : Common.StreamAdapter
	{
		private Common.StreamAdapter filter;
		private byte[] boundary;

		private const int INITIAL_SIZE = 20000; // read in chunks of 20k

		private int _totalBytesRead; // Total bytes read from the underlying stream
		private int curIndex; //current read position
		private int windowStart; // the (inclusive) index from which a boundary can be found
		private int bufferLen; // amount of filled data in buffer
		internal System.IO.IOException PendingError;
		private bool isBoundary = false;
		private bool atLeastTwoBoundaries = false;
		private bool _eofReached = false;
		/// <summary>
		/// Grows when a caller asks for more bytes than fit; later refills use the new size.
		/// </summary>
		private int WIN_SIZE = INITIAL_SIZE;
		/// <summary>
		/// Starts past any valid index so that no boundary is reported before the first search.
		/// </summary>
		private int windowEnd = INITIAL_SIZE + 1; // (inclusive) index where a full length boundary is possible
		private byte[] buffer = new byte[INITIAL_SIZE];

		internal BoundaryReadStream(Common.StreamAdapter fltr, byte[] boundary)
		{
			this.filter = fltr;
			this.boundary = boundary;
		}  //BoundaryReadStream

		private void UpdateSearchPastBoundary(){
			// A boundary starting at or after windowStart could run past the filled data, so reads
			// must refill before passing it. For example, bufferLen 20000 and a 10-byte boundary
			// give windowStart 19991.
			this.windowStart = this.bufferLen - this.boundary.Length +1;
			int start = this.curIndex;
			while(true){
				start = ByteBuffer.IndexOfInRange(this.buffer, this.boundary, start, this.bufferLen);
				// With atLeastTwoBoundaries set, a match counts only if the next byte is '-', CR,
				// LF, space or tab. A match whose end reaches the end of the filled data is accepted
				// without this check.
				if(!this.atLeastTwoBoundaries || start == -1 || this.bufferLen <= start + this.boundary.Length){
					break; //end of search
				}
				byte nextCharacter = this.buffer[start + this.boundary.Length];
				if(nextCharacter == '-' || nextCharacter == '\r' || nextCharacter == '\n' || nextCharacter == ' ' || nextCharacter == '\t'){
					break; //found boundary, exit loop
				}
				// The match was followed by another byte, so it is not a boundary; the search goes
				// on after it.
				start+= this.boundary.Length;
			}
			// When no boundary is found, bufferLen+1 is an index that curIndex never reaches while
			// reading, so no boundary is reported.
			this.windowEnd = start != -1 ? start : this.bufferLen+1;	
		}//UpdateSearchPastBoundary
		
		public void SetRequireDelimiter(bool ow){
			this.atLeastTwoBoundaries = ow;
		}//SetRequireDelimiter

		public void SetBoundary(byte[] newBoundary){
			// Clears the flag set by the previous boundary.
			this.isBoundary = false;
			this.boundary = newBoundary;
			// Refills when fewer than a full boundary of bytes remain, so the search can see a
			// complete match.
			if((this.curIndex+newBoundary.Length > this.bufferLen) ){
				UpdateInputBuffer(); //fill buffer with next bytes if necessary
			}
			
			UpdateSearchPastBoundary();
		}//SetBoundary

		public async System.Threading.Tasks.Task SetBoundaryAsync(byte[] newBoundary)
		{
			this.isBoundary = false;
			this.boundary = newBoundary;
			if((this.curIndex+newBoundary.Length > this.bufferLen) ){
				await UpdateInputBufferAsync().ConfigureAwait(false);
			}
			UpdateSearchPastBoundary();
		}//SetBoundaryAsync

		private void UpdateInputBuffer(){
			
			int remainingBytes = this.bufferLen - this.curIndex;
			// Unread bytes are moved to index 0, and windowStart is shifted by the same amount to
			// stay aligned with them.
			Array.Copy(this.buffer, curIndex, this.buffer, 0, remainingBytes); // move leftover data to buffer 0
			this.windowStart -= this.curIndex;
			this.curIndex = 0;
			try {
				int readBytes = this.filter.ReadInto(this.buffer, remainingBytes, WIN_SIZE - remainingBytes);
					// The underlying ReadInto returns -1 at end of stream. The flag is kept and
					// the count is treated as zero.
					if ((_eofReached = (readBytes == -1)))
					{ // if eof
						readBytes = 0; // 0 now
					}
					this.bufferLen = remainingBytes + readBytes;
					this._totalBytesRead += readBytes;
			} catch(System.IO.IOException e) {
				// The error is kept and thrown by the next read call, not here.
				this.PendingError = e;
			}
		}//UpdateInputBuffer

		private async Task UpdateInputBufferAsync()
		{
			int remainingBytes = this.bufferLen - this.curIndex;
			Array.Copy(this.buffer, curIndex, this.buffer, 0, remainingBytes); // move leftover data to buffer 0
			this.windowStart -= this.curIndex;
			this.curIndex = 0;
			try {
				int readBytes = await this.filter.ReadAsyncRange(this.buffer, remainingBytes, WIN_SIZE - remainingBytes).ConfigureAwait(false);
					if ((_eofReached = (readBytes == -1)))
					{
						readBytes = 0;
					}
					this.bufferLen = remainingBytes + readBytes;
					this._totalBytesRead += readBytes;
			} catch(System.IO.IOException e) {
				this.PendingError = e;
			}
		}//UpdateInputBufferAsync

		private void ExtendWildBufferTo(int bufferSize){
			int remainingBytes = this.bufferLen - this.curIndex;
			byte[] oldBuffer = this.buffer;
			// The size is the requested length plus one boundary, so the full request and a
			// trailing boundary both fit. windowStart is recomputed by the caller through
			// UpdateSearchPastBoundary.
			this.buffer = new byte[this.WIN_SIZE = bufferSize];
			Array.Copy(oldBuffer, curIndex, this.buffer, 0, remainingBytes); // move leftover data to buffer 0
			this.curIndex = 0;
			try {
				int readBytes = this.filter.ReadInto(this.buffer, remainingBytes, bufferSize - remainingBytes);
				if ((_eofReached = (readBytes == -1)))
				{ // if eof
					readBytes = 0; // 0 now
				}
				this.bufferLen = remainingBytes + readBytes;
				this._totalBytesRead += readBytes;
			} catch(System.IO.IOException e) {
				this.PendingError = e;
			}
		}//ExtendWildBufferTo

		private async Task ExtendWildBufferToAsync(int bufferSize)
		{
			int remainingBytes = this.bufferLen - this.curIndex;
			byte[] oldBuffer = this.buffer;
			this.buffer = new byte[this.WIN_SIZE = bufferSize];
			Array.Copy(oldBuffer, curIndex, this.buffer, 0, remainingBytes);
			this.curIndex = 0;
			try {
				int readBytes = await this.filter.ReadAsyncRange(this.buffer, remainingBytes, bufferSize - remainingBytes).ConfigureAwait(false);
				if ((_eofReached = (readBytes == -1)))
				{
					readBytes = 0;
				}
				this.bufferLen = remainingBytes + readBytes;
				this._totalBytesRead += readBytes;
			} catch(System.IO.IOException e) {
				this.PendingError = e;
			}
		}//ExtendWildBufferToAsync

		public override int ReadByte()
		{
			if(this.PendingError != null) {
				throw this.PendingError;
			}
			// Once the underlying stream has ended, the bytes still in the buffer are returned as
			// they are, with no boundary check.
			if(_eofReached){
				// eof reach, no action done, no buffer update
				if (this.curIndex >= this.bufferLen) { //we are at the end of the buffer, this is the end of the file
					return -1;
				}
				return this.buffer[this.curIndex++]; //return next byte
			}
			else {

				// Returns -2 once per boundary, after skipping its bytes; HasReachedBoundary then
				// stays true until SetBoundary.
				if (this.curIndex == this.windowEnd) { //we are at the start of a boundary in buffer
					this.curIndex += this.boundary.Length; // skip boundary bytes
					UpdateSearchPastBoundary(); //update boundary window search
					this.isBoundary = true; //set flag for later query
					return -2;
				}
				else {
					// A boundary could straddle the end of the buffer here, so the buffer is
					// refilled before any byte is returned.
					if (this.curIndex >= this.windowStart) { //we are at the start of a window in buffer boundary is more than one byte away
						UpdateInputBuffer(); //update buffer
						UpdateSearchPastBoundary(); //update boundary window search
						return ReadByte(); //and read again
					}
				}

				return this.buffer[this.curIndex++] & 0xff; //return next byte
			}
		}

		public bool HasReachedBoundary()
		{
			return this.isBoundary;
		}

		public override int ReadInto(byte[] b, int off, int len)
		{
			if(this.PendingError != null) {
				throw this.PendingError;
			}

			if(_eofReached) {
				int amountToRead = len < this.bufferLen - this.curIndex ? len : this.bufferLen - this.curIndex;
				// Returns -1 only when no buffered bytes are left; -2 never occurs after end of
				// stream.
				if (amountToRead == 0) return -1;
				System.Array.Copy(this.buffer, this.curIndex, b, off, amountToRead);
				this.curIndex += amountToRead;
				return amountToRead;
			}

			if (this.curIndex == this.windowEnd) {
				this.curIndex += this.boundary.Length;
				UpdateSearchPastBoundary();
				this.isBoundary = true;
				return -2;
			}
			else {
				// Copies only up to the boundary, so this call may return fewer than len bytes and
				// the next call returns -2.
				if (this.curIndex + len >= this.windowEnd && this.windowEnd < this.bufferLen)
				{
					int countToRead = this.windowEnd - this.curIndex;
					System.Array.Copy(this.buffer, this.curIndex, b, off, countToRead);
					this.curIndex = this.windowEnd;
					return countToRead;
				}

				// Need to extend buffer
				if(len + this.boundary.Length > this.WIN_SIZE) {
					ExtendWildBufferTo(len + this.boundary.Length);
					UpdateSearchPastBoundary();
					return ReadInto(b, off, len);
				}

				// Update buffer if at window start
				if (this.curIndex + len > this.windowStart) {
					UpdateInputBuffer();
					UpdateSearchPastBoundary();
					return ReadInto(b, off, len);
				}

				// No boundary issue - direct copy
				System.Array.Copy(this.buffer, this.curIndex, b, off, len);
				this.curIndex += len;
				return len;
			}
		}//ReadInto

		public override async System.Threading.Tasks.Task<int> ReadAsyncCore(byte[] b, int off, int len,
			System.Threading.CancellationToken ct)
		{
			// Same logic as sync but with async buffer operations
			if(this.PendingError != null) {
				throw this.PendingError;
			}

			if(_eofReached) {
				int amountToRead = len < this.bufferLen - this.curIndex ? len : this.bufferLen - this.curIndex;
				if (amountToRead == 0) return -1;
				System.Array.Copy(this.buffer, this.curIndex, b, off, amountToRead);
				this.curIndex += amountToRead;
				return amountToRead;
			}

			if (this.curIndex == this.windowEnd) {
				this.curIndex += this.boundary.Length;
				UpdateSearchPastBoundary();
				this.isBoundary = true;
				return -2;
			}
			else {
				if (this.curIndex + len >= this.windowEnd && this.windowEnd < this.bufferLen)
				{
					int countToRead = this.windowEnd - this.curIndex;
					System.Array.Copy(this.buffer, this.curIndex, b, off, countToRead);
					this.curIndex = this.windowEnd;
					return countToRead;
				}

				// Need to extend buffer - async version
				if(len + this.boundary.Length > this.WIN_SIZE) {
					await ExtendWildBufferToAsync(len + this.boundary.Length).ConfigureAwait(false);
					UpdateSearchPastBoundary();
					return await ReadAsyncCore(b, off, len, ct).ConfigureAwait(false);
				}

				// Update buffer if at window start - async version
				if (this.curIndex + len > this.windowStart) {
					await UpdateInputBufferAsync().ConfigureAwait(false);
					UpdateSearchPastBoundary();
					return await ReadAsyncCore(b, off, len, ct).ConfigureAwait(false);
				}

				// No boundary issue - direct copy
				System.Array.Copy(this.buffer, this.curIndex, b, off, len);
				this.curIndex += len;
				return len;
			}
		}//ReadAsyncCore

		public string ReadAllText(MimeEncoding enc){
			byte[] buffer = new byte[INITIAL_SIZE]; //store bytes in 20kb chunks
			ByteBuffer ms = new ByteBuffer();
			try {
				int bytesread;
				// Stops at -1 (end of data) or -2 (boundary). The boundary bytes are consumed and
				// not included in the result.
				while ((bytesread = this.ReadBuffer(buffer)) >= 0) {
					ms.AppendRange(buffer, 0, bytesread);
				}
				return enc.DecodeBuffer(ms.ToArray());
			} catch(IOException e) {
				// Read errors, including a stored PendingError, are wrapped in MailException.
				throw new MailException(e);
			}
		}//ReadAllText

		public async System.Threading.Tasks.Task<string> ReadAllTextAsync(MimeEncoding enc)
		{
			byte[] buffer = new byte[INITIAL_SIZE]; //store bytes in 20kb chunks
			ByteBuffer ms = new ByteBuffer();
			try {
				int bytesread;
				while ((bytesread = await this.ReadAsync(buffer).ConfigureAwait(false)) >= 0) {
					ms.AppendRange(buffer, 0, bytesread);
				}
				return enc.DecodeBuffer(ms.ToArray());
			} catch(IOException e) {
				throw new MailException(e);
			}
		}//ReadAllTextAsync

		public byte[] ReadAllBytes2() {
			byte[] buffer = new byte[INITIAL_SIZE]; //store bytes in 20kb chunks
			ByteBuffer ms = new ByteBuffer();
			try {
				int bytesread;
				while ((bytesread = this.ReadBuffer(buffer)) >= 0) {
					ms.AppendRange(buffer, 0, bytesread);
				}
				return ms.ToArray();
			} catch(IOException e) {
				throw new MailException(e);
			}
		}//ReadAllBytes2

		public async System.Threading.Tasks.Task<byte[]> ReadAllBytesAsync()
		{
			byte[] buffer = new byte[INITIAL_SIZE]; //store bytes in 20kb chunks
			ByteBuffer ms = new ByteBuffer();
			try {
				int bytesread;
				while ((bytesread = await this.ReadAsync(buffer).ConfigureAwait(false)) >= 0) {
					ms.AppendRange(buffer, 0, bytesread);
				}
				return ms.ToArray();
			} catch(IOException e) {
				throw new MailException(e);
			}
		}//ReadAllBytesAsync

		internal long GetPosition2()
		{
			// Bytes handed to the caller so far, for example 40000 read, bufferLen 20000 and
			// curIndex 5000 give 25000.
			return _totalBytesRead-(this.bufferLen - this.curIndex);
		}//GetPosition2

		internal long GetTotalBytesRead()
		{
			return _totalBytesRead;
		}//GetTotalBytesRead
										   
		internal bool SkipToBoundary()
		{
			//Reads until end of the current part
			byte[] buffer = new byte[INITIAL_SIZE];
			int bytesread;
			try {
				while ((bytesread = ReadBuffer(buffer)) >= 0) { }
			} catch (IOException) {
				throw new MailException(305, "Could not read file.");
			}
			// True if the part ended at a boundary, false if the data ran out first.
			return (bytesread == -2);
		}//SkipToBoundary

		internal async System.Threading.Tasks.Task<bool> SkipToBoundaryAsync()
		{
			byte[] buffer = new byte[INITIAL_SIZE];
			int bytesread;
			try {
				while ((bytesread = await ReadAsync(buffer).ConfigureAwait(false)) >= 0) { }
			} catch (IOException) {
				throw new MailException(305, "Could not read file.");
			}
			return (bytesread == -2);
		}//SkipToBoundaryAsync

		public override void Close()
		{
			// Closing this stream also closes the underlying stream.
			this.filter.Close();
		}//Close
	}//BoundaryReadStream
}
