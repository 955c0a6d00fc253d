/*
 * Event data for a container-loaded notification. Its only public member is a writable Cancel
 * flag, which stays false until a handler sets it.
 */
using System;

using sbx220w;

namespace nsoftware.SecureBlackbox
{
	public class AsicsignerContainerLoadedEventArgs : System.EventArgs
	{
		internal string Charset = null;

		public bool Cancel
		{
			get
			{
				return _Cancel;
			}
			set
			{
				_Cancel = value;
			}
		}
		internal bool _Cancel = (bool)false;

    public AsicsignerContainerLoadedEventArgs() : base()
    {


    }
	}
}
