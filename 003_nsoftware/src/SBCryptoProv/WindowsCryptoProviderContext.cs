/*
 * Makes a provider context whose overridden factory builds xnW options and whose accessors return
 * the gge field as xnW.
 */
using System.Security.Cryptography;
using SBUtils;
using System.Security.Cryptography.X509Certificates;
using sbx240j;

namespace SBCryptoProv
{
	internal sealed class WindowsCryptoProviderContext : xnL
	{
		/// <summary>
		/// Builds a new xnW from e and ggc on every call.
		/// </summary>
		protected internal override xnt xH() => new xnW(this.e, ggc);

		/// <summary>
		/// The as cast returns null, rather than throwing, when gge holds something other than an
		/// xnW.
		/// </summary>
		protected internal xnW GetWindowsOptions() => this.gge as xnW;

		public xnW WindowsOptions()
		{
			WindowsCryptoProviderContext context = this;
			return context.GetWindowsOptions();
		}

		public WindowsCryptoProviderContext(TElCustomCryptoProvider provider, xnI owner) : base(provider, owner)
		{
		}
	}
}
