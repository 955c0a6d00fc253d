/*
 * Declares a delegate whose handlers get an expected size and can set Stream and FreeOnClose by
 * reference.
 */
using System;
using System.IO;

namespace SBOfficeCommon {

	public delegate void TSBOfficeCreateTemporaryStreamEvent(Object Sender, long ExpectedSize, ref Stream Stream, ref bool FreeOnClose);

}
