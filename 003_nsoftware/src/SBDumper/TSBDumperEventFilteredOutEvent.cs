/*
 * Declares a callback that takes a sender, detail level, four source names, content bytes and
 * type, and thread and object IDs.
 */
using System;

namespace SBDumper
{
	public delegate void TSBDumperEventFilteredOutEvent(Object Sender, TSBDumperDetailLevel Level, String SourcePackage, String SourceModule, String SourceClass, String SourceMethod, byte[] Content, TSBDumperContentType ContentType, String ThreadID, String ObjectID);
}
