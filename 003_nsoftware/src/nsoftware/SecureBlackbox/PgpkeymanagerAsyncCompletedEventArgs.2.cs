/*
 * Carries an error code and description, settable only within the assembly, for an asynchronous
 * completion event.
 */
using System;

namespace nsoftware.SecureBlackbox {
public class PgpkeymanagerAsyncCompletedEventArgs : EventArgs {
	internal int _ErrorCode;
	public int ErrorCode { get{
		return _ErrorCode;
	}}
	
	internal string _Description;
	public string Description { get{
		return _Description;
	}}
	
}
} // namespace nsoftware.SecureBlackbox
