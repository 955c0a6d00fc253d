/*
 * Passes reads through to an inner fs and, when a logger is set, sends each byte actually read to
 * logger.j under this stream's name. An optional header is logged once at construction. End of
 * stream (-1, or a count of 0 or less) is not logged, and NG decides whether the inner stream is
 * closed too.
 */
namespace braranex {
    internal sealed class LoggingStream : fs {
		/// <summary>
		/// Shorthand that logs no header and sets closeInner to true.
		/// </summary>
		public LoggingStream(fs inner, ORH logger, string name) : this(inner, logger, name, (string)null, true)
		{
		}

		private string name = "";
		private ORH logger = null;
		private fs inner = null;
		private bool closeInner = true;
		/// <summary>
		/// A reused one-byte buffer, so NJ can log a single byte without allocating.
		/// </summary>
		private byte[] singleByte = new byte[1] {
			default(byte)
		};

		public LoggingStream(fs inner, ORH logger, string name, string header, bool closeInner) {
			this.inner = inner;
			this.logger = logger;
			bool check = !(name == null);
			if (!check)
				name = "";
			this.name = name;
			this.closeInner = closeInner;
			// The header is logged only when there is a logger and the header is non-empty.
			check = !(this.logger != null && header != null) || !(header.Length > 0);
			if (!check)
				this.logger.t(this.name, header);
		}

		public override int Nl()
		{
			return inner.Nl();
		}

		public override int NJ()
		{
			int value = inner.NJ();
			bool check = value == -1;
			if (!check)
			{
				singleByte[0] = (byte)(value & 255);
				check = logger == null;
				if (!check)
					logger.j(name, singleByte, 0, 1);
			}
			return value;
		}

		public override int m(byte[] buffer, int offset, int count)
		{
			count = inner.m(buffer, offset, count);
			if (!(count <= 0 ? true : logger == null))
			{
				logger.j(name, buffer, offset, count);
			}
			return count;
		}

		public override void  NG()
		{
		    // The inner stream is closed when closeInner is true or when it is itself a
		    // LoggingStream; IOExceptions from closing are ignored.
		    if (!(closeInner ? false : !(inner is LoggingStream)))
			{
				try
				{
					inner.NG();
				}
				catch (System.IO.IOException)
				{
				}
			}
		}
    }
}
