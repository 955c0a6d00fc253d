/*
 * Holds one shared RetrieverRegistrar in a static field that starts out null.
 */
using SBUtils;


namespace Core
{
	internal class InstanceHolder
	{
		public static RetrieverRegistrar SharedInstance = null;
	}

}
