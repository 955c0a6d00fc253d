/*
 * Declares the value-selector delegate and an interface for writing bytes, stepping, resetting,
 * starting and detecting the end.
 */
namespace ipw200K
{
    #region Delegates

	internal delegate object SelectorMethod(object o);

    #endregion
    internal interface OctetStreamer
    {
		void setLengths(bool p0);
		void Write(byte[] p0, int p1, int p2);
		void rWrite(int p0);
		void MoveNext();
		void Reset();
		void SetupMatrix(string p0);
		bool intMatrix(string p0);
		void Start();
		bool Ended();
    }
}
