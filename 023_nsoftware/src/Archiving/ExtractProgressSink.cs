/*
 * Adapts progress callbacks into calls on an ISeekable2 listener. FireProgress passes the byte
 * count and percentage to the listener's Seek, and does nothing when no listener was given. The
 * overwrite, error, begin-file and end-file callbacks are ignored.
 */
namespace Archiving
{
    /* Internal event sink that forwards progress to a listener. */
	internal sealed class ExtractProgressSink : ProgressSinkBase, IProgressListener
	{
		internal ISeekable2 Listener;

		public ExtractProgressSink (ISeekable2 p)
		{
			this.Listener = p;
		}

		public void FireProgress (byte[] bytes, string fileName, long bytesProcessed, int percentProcessed)
		{
			if (this.Listener != null)
				this.Listener.Seek (bytesProcessed, percentProcessed);
		}
		public void FireOverwrite (string[] targetFileName, bool[] doOverwrite)
		{
		}
		public void FireError (string fileName, int errorCode, int systemErrorCode, string description, bool[] retry)
		{
		}
		public void FireBeginFile (int archiveIndex, bool[] doExtract)
		{
		}
		public void FireEndFile (int archiveIndex)
		{
		}

    }
}
