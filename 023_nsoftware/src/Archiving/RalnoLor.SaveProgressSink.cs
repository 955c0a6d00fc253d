/*
 * Routes save progress to an IPositionWriter. FireProgress hands the processed byte count and
 * percentage to WriteAt when a listener exists. The overwrite, error, begin-file and end-file
 * callbacks do nothing.
 */
using Archiving;

namespace Archiving
{
	internal sealed class SaveProgressSink : SaveEventSinkBase, IProgressListener
	{
		internal IPositionWriter Listener;

		public SaveProgressSink (IPositionWriter p)
		{
			this.Listener = p;
		}
		
		public void FireProgress (byte[] bytes, string fileName, long bytesProcessed, int percentProcessed)
		{
			if (this.Listener != null)
				this.Listener.WriteAt (bytesProcessed, percentProcessed);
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
