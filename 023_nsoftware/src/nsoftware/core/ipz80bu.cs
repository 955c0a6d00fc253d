/*
 * Lets ipz80be receive decompression progress: ab passes the byte count and percentage to the
 * target's m, while the other four listener callbacks ignore their arguments and do nothing.
 */
using System;

using nsoftware.core.j2cs;

#pragma warning disable 1591

namespace nsoftware.core
{
	internal class ipz80bu : ipz80n
	{
		internal ipz80a6 a = null;

		public ipz80bu(ipz80a6 target)
		{
			a = target;
		}

		public void ab (Byte[] data, string name, long bytesProcessed, int percentDone)
		{
			// With no target the progress report is dropped.
			if (a != null)
				a.m(bytesProcessed, percentDone);
		}

		public void ac (string[] names, bool[] flags)
		{
		}

		public void ad (string name, int code, int index, string message, bool[] flags)
		{
		}

		public void ae (int index, bool[] flags)
		{
		}

		public void af (int index)
		{
		}
	}
}
