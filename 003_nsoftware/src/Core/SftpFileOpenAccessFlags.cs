/*
 * File access rights as single-bit flags, e.g. ReadAccess|WriteAccess = 3.
 */
namespace Core {
	[ClassName("SftpFileOpenAccess")]
	public class SftpFileOpenAccessFlags {
		public const int ReadAccess = 1;
		public const int WriteAccess = 2;
		public const int AppendAccess = 4;
		public const int DeleteAccess = 8;
	}
}
