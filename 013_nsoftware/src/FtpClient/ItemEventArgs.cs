/*
 * Event data with an item index and readiness flag, set after construction.
 */
using System;

namespace FtpClient
{       
internal sealed class ItemEventArgs : System.EventArgs {
		public int Index;
		public bool IsReady;
public ItemEventArgs() {}
}
}
