/*
 * Derives from UZZ and adds nothing beyond passing the constructor arguments to the base.
 */
namespace ipw240T
{
using nsoftware.ipworks240T.System;

	internal sealed class UEg : UZZ {
		public UEg(object component, object host) : base(component, host) {
		}
	}
}
