using System;
using System.ComponentModel;

namespace nsoftware.IPWorks {
	// Licence providers of REST, OAuth, GRPC and XMPP, absent from the shipped files, and of WSClient,
	// whose shipped file (WSClientExtraValues.cs) stays out as it repeats WSServer's event data. They refuse,
	// as the licence classes do: no saved or looked-up key becomes a licence, so the licence
	// returned never carries a key and the component's own key check fails as on a bad key.
	internal abstract class RefusingLicenseProvider : LicenseProvider {
		public override License GetLicense(LicenseContext context, Type type, object instance, bool allowExceptions) {
			if (context == null) {
				return null;
			}
			return new CertificateTools.ComponentLicense(null);
		}
	}

	internal class RESTExtraValues : RefusingLicenseProvider { }

	internal class OAuthExtraValues : RefusingLicenseProvider { }

	internal class GRPCExtraValues : RefusingLicenseProvider { }

	internal class XMPPExtraValues : RefusingLicenseProvider { }

	internal class WSClientExtraValues : RefusingLicenseProvider { }
}
