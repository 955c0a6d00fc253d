/*
 * Wraps a stream and reports read progress to a listener, mapping the bytes read out of
 * totalLength onto the range from startProgress to endProgress.
 */
using System;
using nsoftware.core.j2cs;
namespace nsoftware.core
{
	internal class ipw50ah:ipw50n
	{
		private ipw50n source;
		
		private long totalLength;
		private int startProgress;
		private int endProgress;
		private long bytesRead = 0L;
		private long lastReported = 0L;
		private long reportStep;
		private System.Object syncRoot;
		private ipw50ak listener;
		internal ipw50ah(ipw50n stream, long length, int from, int to, ipw50ak progressListener, System.Object lockObject)
		{
			source = stream;
			totalLength = length;
			startProgress = from;
			endProgress = to;
			listener = progressListener;
			syncRoot = lockObject;
			// Bytes per progress unit: 1000 bytes over 0..100 gives 10. An empty or reversed range
			// falls back to one million.
			reportStep = to > from?totalLength / (to - from):1000000L;
		}
		private void  Advance(int count)
		{
			bytesRead += count;
			if (bytesRead - lastReported > reportStep)
			{
				lock (syncRoot)
				{
					// Continuing that example, after 11 bytes the listener gets 0 + 11*100/1000 =
					// 1.
					listener.z(startProgress + (int) (bytesRead * (endProgress - startProgress)/totalLength));
					lastReported = bytesRead;
				}
			}
		}
		public override int b()
		{
			int result = source.b();
			Advance(1);
			return result;
		}
		public override int a(byte[] buffer)
		{
			int result = source.a(buffer);
			Advance(result);
			return result;
		}
		public override int a(byte[] buffer, int offset, int count)
		{
			int result = source.a(buffer, offset, count);
			Advance(result);
			return result;
		}
		public override long a(long count)
		{
			long result = base.a(count);
			// Skipped bytes count toward the total but trigger no report.
			bytesRead += count;
			return result;
		}
		public override void  a()
		{
			source.a();
		}
	}
}
