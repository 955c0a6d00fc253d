/*
 * Wraps a StreamAdapter so reads pass through unchanged while the running count of bytes read is
 * mapped onto a percent range and reported through the message. Every read method forwards to the
 * inner stream and then passes the returned count to ReportProgressAsync. The synchronous reads
 * wait on that task before returning. A report is sent only after more than one interval of bytes
 * has passed since the last one, which gives about one report per percent point.
 */
using System;
using System.Security.Cryptography.X509Certificates;

using Common;
namespace TlsHandshake {
   internal class ThrottledStream : StreamAdapter {
		// Wrapped stream
		private StreamAdapter _innerStream;
		private long _totalLength;
		private int _startPercent;
		private int _endPercent;
		private long _bytesRead;
		private long _lastReportedBytes;
		private long _reportInterval;

		private object _context;
		private MimeMessage _message;

		internal ThrottledStream(
			StreamAdapter innerStream, long totalLength, int startPercent, int endPercent, MimeMessage message, object context) {
			_innerStream = innerStream;
			_totalLength = totalLength;
			_startPercent = startPercent;
			_endPercent = endPercent;
			_message = message;
			_context = context;
			// The interval is the number of bytes per percent point: a total of 1000 over a range
			// of 10 to 60 gives 20. An empty or inverted range uses a fixed interval instead.
			_reportInterval = (endPercent > startPercent) ? _totalLength/(endPercent - startPercent) : 1000000L;
		}

		private async System.Threading.Tasks.Task ReportProgressAsync(int delta) {
			_bytesRead += delta;

			if (_bytesRead - _lastReportedBytes > _reportInterval) {
				// A zero total length would divide by zero, so no percent is sent, but the report
				// mark still moves forward.
				if (_totalLength != 0) {
					// With the numbers above, after 500 bytes this gives 10 + 500*50/1000 = 35
					// percent.
					await _message.FireProgressAsync(_startPercent + (int)(_bytesRead * (_endPercent - _startPercent)/_totalLength)).ConfigureAwait(false);
				}
				_lastReportedBytes = _bytesRead;
			}
		}

		public override int ReadByte() {
			int result = _innerStream.ReadByte();
			SyncExtensions.WaitSync(ReportProgressAsync(1));
			return result;
		}

		public override int ReadBuffer(byte[] buffer) {
			int read = _innerStream.ReadBuffer(buffer);
			SyncExtensions.WaitSync(ReportProgressAsync(read));
			return read;
		}

		public override async System.Threading.Tasks.Task<int> ReadAsync(byte[] buffer) {
			int read = await _innerStream.ReadAsync(buffer).ConfigureAwait(false);
			await ReportProgressAsync(read).ConfigureAwait(false);
			return read;
		}

		public override int ReadInto(byte[] buffer, int offset, int count) {
			int read = _innerStream.ReadInto(buffer, offset, count);
			SyncExtensions.WaitSync(ReportProgressAsync(read));
			return read;
		}

		public override async System.Threading.Tasks.Task<int> ReadAsyncCore(
			byte[] buffer, int offset, int count, System.Threading.CancellationToken cancellationToken) {
			int read = await _innerStream.ReadAsyncCore(buffer, offset, count, cancellationToken).ConfigureAwait(false);
			await ReportProgressAsync(read).ConfigureAwait(false);
			return read;
		}

		public override long SkipBytes(long count) {
			long skipped = _innerStream.SkipBytes(count);
			// Skipped bytes add to the running count without sending a report of their own, so the
			// next read's report includes them.
			_bytesRead += count;
			return skipped;
		}

		public override void Close() {
			_innerStream.Close();
		}
   }
}
