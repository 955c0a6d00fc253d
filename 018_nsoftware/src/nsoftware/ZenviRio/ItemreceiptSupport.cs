// Written from the Itemreceipt component, which names these types (absent from the part): its licence
// provider (it refuses), its About editor (product 53, as its licence calls give), its request-mode
// enum, its exception and its events interface.
using System;

namespace nsoftware.ZenviRio {
	/// <summary>The licence provider: it gives no licence, so LicenseManager.Validate fails as on a missing licence.</summary>
	internal sealed class ItemreceiptExtraValues : System.ComponentModel.LicenseProvider {
		public override System.ComponentModel.License GetLicense(System.ComponentModel.LicenseContext context, Type type, object instance, bool allowExceptions) {
			return null;
		}
	}

	public class AboutItemreceiptTypeEditor : App.Transactions.TypeEditorBase {
		public override object EditValue(System.ComponentModel.ITypeDescriptorContext context, IServiceProvider provider, object value) {
			return p(53, context, provider, value);
		}
	}

	/// <summary>Whether a request is made online or stored offline.</summary>
	public enum ItemreceiptQBRequestModes {
		rmOnline = 0,
		rmOffline = 1
	}

	[Serializable()]
	public class ZenviRioItemreceiptException : ZenviRioException {
		protected ZenviRioItemreceiptException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context) { }
		internal ZenviRioItemreceiptException(App.Transactions.NativeException e) : base(e) { }
	}
}

namespace App.Transactions {
	/// <summary>The events of the Itemreceipt component.</summary>
	internal interface TelriRaComponent3 { }
}
