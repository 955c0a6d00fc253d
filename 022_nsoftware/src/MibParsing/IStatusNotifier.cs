/*
 * Receives status notices, each a code with text, and progress values.
 */
namespace MibParsing {
	internal interface IStatusNotifier
	{
		void NotifyStatus(int p0, string p1);
        void SetProgress(int p0);
	}
}
