/*
 * Accepts only names ending in ".queued", compared ordinally (case-sensitive), ignoring the file
 * argument.
 */
using System;
using Common;

namespace TlsHandshake
{
	internal class QueuedFilter : IPatternFilter
	{
		public bool Matches(LocalFile file, string name)
		{
			return name.EndsWith(".queued", StringComparison.Ordinal);
		}

		public QueuedFilter()
		{
		}
	}
}
