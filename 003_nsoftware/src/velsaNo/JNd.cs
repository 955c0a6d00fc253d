/*
 * Plain record of three strings, an HTTP method, a flag and a byte array, with no logic of its
 * own.
 */
using SBBaseClasses;
using SBConstants;
using SBX509;
using velsaNo;
using SBUtils;

namespace velsaNo
{
	internal sealed class JNd
	{
		public string a;

		public string q;

		public string y;

		public SBHTTPSCommon.TSBHTTPMethod K;

		public bool U;

		public byte[] J;
	}
}
