/*
 * Event data holding a percent value and a Cancelled flag, public fields starting at 0 and false.
 */
using System;
using System.ComponentModel.Design;
using nsoftware.Sys.Internal.Public;

namespace XmlEncryption
{
    internal sealed class StatusEventArgs : EventArgs
    {
    	public int Percent;
    	public bool Cancelled;
    	public StatusEventArgs()
        {
        }
    }
}
