using System;
using System.Resources;
using System.ComponentModel;

namespace nsoftware.ZenviRio {

	/// <summary>
	/// Collects additional info about properties and events, for exchange with the internals.
	/// </summary>
	public class BillpaymentExtraValues : System.ComponentModel.LicenseProvider {

		/// <summary>
		/// Reads the RuntimeLicense string from the licensed type's embedded resources.
		/// allowExceptions is ignored and a License object is always returned.
		/// </summary>
		public override License GetLicense(LicenseContext context, Type type,
            object instance, bool allowExceptions) {
			ResourceManager manager = new ResourceManager(type);
			return new QuickBooksLicense(manager.GetString("RuntimeLicense"));
		}
	}
}
