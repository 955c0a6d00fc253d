/*
 * Declares a single hook that hands over an int handle.
 */
namespace nsoftware.core {
	internal interface IHandleSink {

		void SetHandle(int hdl);
	}
}
