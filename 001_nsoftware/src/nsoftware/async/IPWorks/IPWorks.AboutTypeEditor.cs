/*
 * Holds the product text constant and a virtual EditValue that returns null whatever it is given.
 */
using nsoftware.async.IPWorks;
using System;
using System.ComponentModel;

namespace nsoftware.@async.IPWorks {
	public class AboutTypeEditor {
		internal const string ABOUT_TEXT = "IPWorks 2026 [Build 9785]";

		public virtual Object EditValue(System.ComponentModel.ITypeDescriptorContext context, IServiceProvider provider, Object value)
		{
			return null;
		}

	}
}
