// Written from their callers (absent from the part): the Qbwcserver component's licence provider
// (it refuses: no licence is ever given, so LicenseManager.Validate fails as on a missing licence),
// its About editor, its exception, and the two preference enums of QWCFileInfo (values as the Web
// Connector engine writes them: pdpNotNeeded/pdpOptional/pdpRequired, umpOptional/umpRequired).
using System;
using System.ComponentModel;
using App.Transactions;

namespace nsoftware.ZenviRio {
	internal sealed class QbwcserverExtraValues : LicenseProvider {
		public override License GetLicense(LicenseContext context, Type type, object instance, bool allowExceptions) {
			return null;
		}
	}

	public class AboutQbwcserverTypeEditor : TypeEditorBase {
		public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value) {
			return p(95, context, provider, value);
		}
	}

	[Serializable()]
	public class ZenviRioQbwcserverException : ZenviRioException {
		protected ZenviRioQbwcserverException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context) { }
		internal ZenviRioQbwcserverException(NativeException e) : base(e) { }
	}

	public enum PersonalDataPrefTypes { pdpNotNeeded, pdpOptional, pdpRequired }

	public enum UnattendedModePrefTypes { umpOptional, umpRequired }
}
