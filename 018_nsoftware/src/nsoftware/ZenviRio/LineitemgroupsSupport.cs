// Written from the Lineitemgroups component, which names these types (absent from the part): its
// error event args (filled by its FireError method, as the other components' args are), its licence
// provider (it refuses), its About editor (product 54, as its licence calls give), its group-type
// enum (valued as the engine's GroupType), and its events interface.
using System;

namespace nsoftware.ZenviRio {
	public class LineitemgroupsErrorEventArgs : EventArgs {
		internal string Charset = null;
		internal int _ErrorCode = 0;
		public int ErrorCode { get { return _ErrorCode; } }
		internal string _Description = null;
		public string Description { get { return _Description; } }
	}

	/// <summary>The licence provider: it gives no licence, so LicenseManager.Validate fails as on a missing licence.</summary>
	internal sealed class LineitemgroupsExtraValues : System.ComponentModel.LicenseProvider {
		public override System.ComponentModel.License GetLicense(System.ComponentModel.LicenseContext context, Type type, object instance, bool allowExceptions) {
			return null;
		}
	}

	public class AboutLineitemgroupsTypeEditor : App.Transactions.TypeEditorBase {
		public override object EditValue(System.ComponentModel.ITypeDescriptorContext context, IServiceProvider provider, object value) {
			return p(54, context, provider, value);
		}
	}

	/// <summary>The kind of line group, valued as ItemLineGroup's GroupType (0 the generic item line).</summary>
	public enum LineitemgroupsGroupTypes {
		gtStandardGroup = 0,
		gtCreditMemo = 1,
		gtEstimate = 2,
		gtInvoice = 3,
		gtPurchaseOrder = 4,
		gtSalesOrder = 5,
		gtSalesReceipt = 6
	}
}

namespace App.Transactions {
	/// <summary>The events of the Lineitemgroups component.</summary>
	internal interface TelriRaComponent4 { }
}
