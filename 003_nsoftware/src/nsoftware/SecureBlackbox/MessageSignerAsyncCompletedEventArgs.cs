/*
 * Carries the error code and description of a finished asynchronous operation; subscribers can
 * only read them, and code in the same assembly sets them through internal fields.
 */
using System;

namespace nsoftware.SecureBlackbox
{
	public class MessagesignerAsyncCompletedEventArgs : EventArgs
	{
		internal int _ErrorCode;
		internal String _Description;
	
		
		/// <include file='MessageSignerEvents.xml' path='remarks/desc[@id="prop-ErrorCode"]/*' />
		public int ErrorCode{
			get {
				return this._ErrorCode;
			}
		}
		/// <include file='MessageSignerEvents.xml' path='remarks/desc[@id="prop-Description"]/*' />
		public String Description{
			get {
				return this._Description;
			}
		}
    }
}
