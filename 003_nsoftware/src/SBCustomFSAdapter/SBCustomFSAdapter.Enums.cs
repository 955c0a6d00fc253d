/*
 * File seek origins, share modes from exclusive to none, and file kinds, each numbered from zero.
 */
using System.Security.Cryptography;

namespace SBCustomFSAdapter
{
	public enum TSBFileSeekOrigin
	{
		sfsoBegin = 0,
		sfsoCurrent = 1,
		sfsoEnd = 2
	}

	public enum TSBFileShareMode
	{
		ssmExclusive = 0,
		ssmDenyRead = 1,
		ssmDenyWrite = 2,
		ssmNone = 3
	}

	public enum TSBFileType
	{
		sftUnknown = 0,
		sftFile = 1,
		sftDirectory = 2,
		sftSymLink = 3
	}
}
