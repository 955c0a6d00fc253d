/*
 * A Windows Forms dialog built around the status string it receives. Its link and button handlers
 * clear TopMost and open a web page in the default browser: a trial page that carries this
 * machine's node id from ipz72b5.a() when the string is null, a purchase page when it contains
 * "EXPIRED", and an about page otherwise.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Diagnostics;

using nsoftware.core;
using nsoftware.core.j2cs;


namespace nsoftware.core {
internal partial class ipz72b7 : Form {
  private Label je;
  private Label jf;
  private LinkLabel c;
  private Button d;
  private Button e;
  private Label f;
  private Label g;
  private Label h;
  private Label i;
  private Label j;
  private Label k;
  private Panel l;
  private Panel m;
  private PictureBox n;
  private String p;
  /// <summary>
  /// Component container, disposed in Dispose only when disposing is true.
  /// </summary>
  private System.ComponentModel.Container o = null;

  public ipz72b7(String sn) {
    p=sn;
    a();
  }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (o != null)
                    o.Dispose();
            }
            base.Dispose(disposing);
        }

private void a(object sender, LinkLabelLinkClickedEventArgs e) {

// TopMost is cleared before the browser starts, so the dialog no longer stays above other windows.
this.TopMost=false;
String url = "http://www.vendor.example/?abouturl-IZ" + q + "7A";
Process.Start(url);
}

private void b(object sender, EventArgs e){
Close();}

private void a(object sender, EventArgs e) {
this.TopMost=false;
String url="http://www.vendor.example/";
// A null p gives the trial request with the node id, p containing "EXPIRED" gives the purchase
// page, and any other value gives the about page.
if(p==null) url = url + "lic/" + "?a=itrial" +"&prod=IZ" + q + "7A" + "&nodeid=" + ipz72b5.a();
else if(p.IndexOf("EXPIRED")!=-1) url = url + "buy/?part=IZ" + q + "-7A" + "&lic";
else url = url + "?about-IZ" + q + "7A" + "&lic";
Process.Start(url);}

/// <summary>
/// q is inserted into the product code of every URL this dialog opens.
/// </summary>
private static string q = Convert.ToString("N");

}
}
