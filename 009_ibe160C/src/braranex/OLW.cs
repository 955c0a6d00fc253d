/*
 * Error handler that ignores every detail passed to A and only counts the calls. OLU.CountErrors
 * reads the total through Q() to judge whether a segment fits a definition.
 */
namespace braranex
{
	sealed internal class OLW : ORp
	{
		private int errorCount;
		public OLW()
		{
			this.errorCount = 0;
		}
		public void A( int code,  string text,  int position,  string segment,  string element,  string component,  string value,  int level)
		{
			errorCount++;
		}
		public int Q() {
			return this.errorCount;
		}
	} // End class
} // End namespace
