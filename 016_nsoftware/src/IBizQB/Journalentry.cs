using System.Security;
using System.Web;
using System.Drawing.Imaging;
using System.Drawing.Design;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.ComponentModel.Design.Serialization;
using nsoftware.core;

namespace nsoftware.IBizQB{
////////
// Journalentry
////////
[System.ComponentModel.LicenseProvider(typeof(JournalentryExtraValues))]
public partial class Journalentry : System.Web.UI.Control, ibq42e7 {

}

}
