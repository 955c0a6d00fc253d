/*
 * Checks the license for a platform string; if the check throws, it shows a prompt with a letter
 * code and node id, and on OK opens a licensing page built from those values.
 */
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;

using System.Diagnostics;

namespace nsoftware.SecureBlackbox {
	[EditorBrowsable(EditorBrowsableState.Never)]
	[Browsable(false)]
	[ComVisible(false)]
	public class SecureBlackbox{
	
		public static void CheckLicense(string plat)
{
int codeIndex = 0;
   string serial = null;
   try  {
   		// True only for exactly "nugetcore"; a null plat gives false.
   		velsaNo.o.L = "nugetcore".Equals(plat);
	  	velsaNo.o.U(0, null, ref codeIndex, ref serial, false);
	  } catch (Exception) {
	   	   // codeIndex becomes a letter, so 0 gives 'A' and 2 gives 'C'.
	   	   char code = (char)((int)('A') + codeIndex); string message = "A valid license must be installed before using this product. Click OK below to visit our site and obtain trial keys. [Code {0}: NodeId: {1}]"; if (System.Windows.Forms.MessageBox.Show(String.Format(message, code, velsaNo.c.L()), "SecureBlackbox 2024 .NET Edition", System.Windows.Forms.MessageBoxButtons.OKCancel) == System.Windows.Forms.DialogResult.OK) { string url = "http://licensing.example/lic/?prod=SBNJA"; if (!string.IsNullOrEmpty(plat)) url += "&a=" + plat; url = url + "&code=" + code + "&bld=9550&nodeid=" + velsaNo.c.L() + "&sno=" + serial; Process.Start(url); }  }
}
}
}
