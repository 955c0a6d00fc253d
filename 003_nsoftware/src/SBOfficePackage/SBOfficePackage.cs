/*
 * Declares two callbacks: one hands back a Stream for a path through ref, and the other passes a
 * Stream to be closed.
 */
using System.IO;
using SBOfficeCommon;
using SBOfficePackage;
using SBUtils;

namespace SBOfficePackage
{
    public delegate void TSBOfficeCloseDataStreamEvent(object Sender, Stream Stream);
    public delegate void TSBOfficeGetDataStreamEvent(object Sender, string Path, ref Stream Stream);
}
