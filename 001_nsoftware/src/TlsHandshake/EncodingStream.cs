/*
 * Presents a CompressionSession as a readable stream. Raw packets are pulled from the inner
 * StreamAdapter and handed to the session, and readers are served from _buffer. Only
 * WriteBytesAsync raises _length, so bytes reach _buffer only through it. Reads refill only when
 * the buffer is empty. End of input is passed to the session once, and reads then return -1.
 */
using System;
using System.Threading.Tasks;
using System.Threading;
using Common;
using Annotations;

namespace TlsHandshake
{
	class EncodingStream : StreamAdapter, IFlushableStream
	{
		private StreamAdapter _inner;
		private CompressionSession _session;
		private int _length;
		private int _position;
		private bool _eof;
		
		byte[] _buffer = new byte[327680];
		
		/// <summary>
		/// The session is given this stream itself, which ties its output to this object.
		/// </summary>
		public EncodingStream(StreamAdapter tl, int mode)
        {
			_inner = tl;
			_session = new CompressionSession(this, new object());
			_session.SetMode(mode);
		}
		
		/// <summary>
		/// Returns the smaller of count and the unread byte count, or -1 when even a refill yields
		/// nothing. For example, with 10 bytes unread, count 4 copies 4 and leaves 6, and count 20
		/// copies all 10.
		/// </summary>
		public override int ReadInto(byte[] buf, int offset, int count)
        {
			if (Available() == 0)
            {
				Fill();
				if (Available() == 0) return -1;
			}

			if (count <= Available())
            {
				Array.Copy(_buffer, _position, buf, offset, count);
				_position += count;
				return count;
			}
			int avail = Available();
			Array.Copy(_buffer, _position, buf, offset, avail);
			_position += avail;
			return avail;
		}
		
		public async override Task<int> ReadAsyncCore(byte[] buf, int offset, int count, CancellationToken token)
        {
			if (Available() == 0)
			{
				await FillAsync().ConfigureAwait(false);
				if (Available() == 0) return -1;
			}

			if (count <= Available())
			{
				Array.Copy(_buffer, _position, buf, offset, count);
				_position += count;
				return count;
			}
			int avail = Available();
			Array.Copy(_buffer, _position, buf, offset, avail);
			_position += avail;
			return avail;
		}

		public override int ReadBuffer(byte[] buf)
        {
			return ReadInto(buf, 0, buf.Length);
		}

		public async override Task<int> ReadAsync(byte[] buf)
        {
			return await ReadAsyncRange(buf, 0, buf.Length).ConfigureAwait(false);
		}

		byte[] _oneByte = new byte[1];
		public override int ReadByte()
        {
			// The mask gives 0 to 255 for a byte, leaving -1 free to mean end of stream.
			int i = ReadInto(_oneByte, 0, 1);
			if (i < 0) return i;
			return (_oneByte[0] & 0xff);
		}

		private int Available()
        {
			return _length - _position;
		}

		public override void Close()
        {
			_inner.Close();
		}
		
		private void Fill()
        {
			byte[] pkt = new byte[64*1024];
			// Rewinding both indices is safe because Fill runs only when every buffered byte has
			// been consumed, and new output then starts at index 0.
			_length = _position = 0;
			// Keeps feeding packets until the session has produced at least one byte or input
			// ends.
			while (Available() == 0)
            {
				int avail = _inner.ReadBuffer(pkt);
				if (avail > 0)
                {
					_session.SetInput(StringUtil.Slice(pkt, 0, avail));
					// Called with false, so the session is not told that input has ended.
					_session.FinishStream(false);
				}
				else
                {
					// A second end-of-input read returns at once without notifying the session
					// again, leaving nothing available so ReadInto returns -1.
					if (_eof) return;
					_session.SetInput(null);
					_session.FinishStream(true);
					_eof = true;
					return;
				}
			}
		}
		
		/// <summary>
		/// Mirrors Fill but awaits the inner read and the session flush instead.
		/// </summary>
		private async Task FillAsync()
        {
			byte[] pkt = new byte[64*1024];
			_length = _position = 0;
			while (Available() == 0)
            {
				int avail = await _inner.ReadAsync(pkt).ConfigureAwait(false);
				if (avail > 0)
                {
					_session.SetInput(StringUtil.Slice(pkt, 0, avail));
					await _session.FlushAsync(false).ConfigureAwait(false);
				}
				else
                {
					if (_eof) return;
					_session.SetInput(null);
					await _session.FlushAsync(true).ConfigureAwait(false);
					_eof = true;
					return;
				}
			}
		}

		public async Task WriteBytesAsync(byte[] buf, CancellationToken token)
		{
			// Copies at _length, after any bytes already buffered. The caller must keep buf within the 327680-byte
			// buffer.
			Array.Copy(buf, 0, _buffer, _length, buf.Length);
			// Advancing _length is what ends the fill loops and lets pending reads return data.
			_length += buf.Length;
		}

		public async Task WriteThroughAsync(byte[] buf, CancellationToken token)
        {
            return;
		}
		
		public async Task ProcessNoOpAsync(int dir, string text, CancellationToken token)
        {
            return;
        }
	}
}
