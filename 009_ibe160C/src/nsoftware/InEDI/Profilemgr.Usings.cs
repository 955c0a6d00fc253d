using ibe_core;
using System.Security.Permissions;


#if !MONO
using System.Windows.Forms;
#endif

namespace nsoftware.InEDI {
}
