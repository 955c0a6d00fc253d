/*
 * File open options as single-bit flags that combine with OR, e.g. Read|Write|Create = 11.
 */
namespace Core {
	[ClassName("SftpFileOpenMode")]
	public class SftpFileOpenModes {
		public const int Read = 1;
		public const int Write = 2;
		public const int Append = 4;
		public const int Create = 8;
		public const int Truncate = 16;
		public const int Exclusive = 32;
		public const int Sync = 64;
		public const int Binary = 128;
		public const int Transacted = 256;
		/// <summary>
		/// Each value doubles the last, keeping one distinct bit per option.
		/// </summary>
		public const int Temporary = 512;
		public const int Preserve = 1024;
	}
}
