/*
 * Declares a handler delegate that takes a sender, a tar file header and a file name.
 */
using System.Runtime.CompilerServices;


namespace SBTarEntities
{
	public delegate void TSBTarFileHeaderLoadedEvent(object Sender, SBTarEntities.TElTarFileHeader Header, string FileName);
}
