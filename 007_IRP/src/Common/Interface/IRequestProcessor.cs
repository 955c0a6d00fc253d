/*
 * Generic contract that runs one request over an ITcp client and returns a T result.
 */
using IRP.Net;

namespace IRP.Common.Interface
{
	interface IRequestProcessor <T>
	{
		T Execute(ITcp client);
	}

}
