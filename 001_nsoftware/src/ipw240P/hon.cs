/*
 * Configures, or first creates, the SSL filter from stored settings, then awaits its Jq.
 */
using System;
using System.Threading.Tasks;

namespace ipw240p
{
	internal sealed partial class hon
	{
		public async System.Threading.Tasks.Task s()
		{
			ConfigureFilter();
			await this.myv.Jq(this);
		}
	}
}
