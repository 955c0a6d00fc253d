/*
 * Declares ZIP archive callbacks. Reads and writes go through handler delegates that carry an
 * opaque UserData object and an Index into Buffer.
 */
using System;

using SBZCommonUnit;

namespace SBZipEntities
{
    public delegate void TSBZipArchiveErrorEvent(object Sender, Int32 ErrorCode, String ErrorMessage,
      ref Boolean TryContinue);

    /// <summary>
    /// Buffer, Written and Last are ref: the handler may swap in a new buffer, reports through
    /// Written how many bytes it stored from Index, and sets Last at the end of the data.
    /// </summary>
    public delegate void TSBZipReadEvent(object Sender, Object UserData, ref byte[] Buffer, 
      Int32 Index, Int32 NeededSize, ref Int32 Written, ref Boolean Last);

    public delegate void TSBZipWriteEvent(object Sender, Object UserData, byte[] Buffer, Int32 Index, 
      Int32 Size);

    public delegate void TSBZipLocalFileHeaderLoadedEvent(object Sender, TElZipLocalFileHeader Header);

    public delegate void TSBZipCentralFileHeaderLoadedEvent(object Sender, TElZipCentralFileHeader Header);

    public delegate void TSBZipDataDescriptorLoadedEvent(object Sender, TElZipLocalFileHeader Header);

    public delegate void TSBZipFileDataEvent(object Sender, TElZipLocalFileHeader Header);

    public delegate void TSBZipCentralDirectoryProcessEvent(object Sender, byte[] Buffer, Int32 Index,
      Int32 Size, ref byte[] ProcessedData, Int32 ProcessedIndex, ref Int32 ProcessedSize);
}
