/*
 * Declares a single hook that hands over a connection identified by an int.
 */
namespace nsoftware.core {
	internal interface IConnectionSink {

		void SetConnection(int hConnection);
	}
}
