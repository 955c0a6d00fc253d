/*
 * Windows Forms dialog that shows a runtime message and offers two web links. The optional message
 * string is stored before InitializeComponent builds the controls, and it later selects which
 * purchase page to open. Both link handlers clear TopMost first so the opened browser is not held
 * beneath this form, then start the URL through the shell.
 */
using nsoftware.core;
using System;
using System.Windows.Forms;

namespace nsoftware.core {

	/// <summary>
	/// Runtime Message Form
	/// </summary>
	internal partial class ibq42f9	: System.Windows.Forms.Form
	{

        public ibq42f9() : this(null) {
		}

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

        private System.Windows.Forms.Label errorText;
        private System.Windows.Forms.Label errorText2;
        private System.Windows.Forms.LinkLabel licenseLink;
        private System.Windows.Forms.Button button2;
        private System.Windows.Forms.Button button3;
        private System.Windows.Forms.Label aboutLabel1;
        private System.Windows.Forms.Label aboutLabel2;
        private System.Windows.Forms.Label aboutLabel3;
        private System.Windows.Forms.Label aboutLabel4;
        private System.Windows.Forms.Label aboutLabel5;
        private System.Windows.Forms.Label aboutLabel6;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Panel panel2;
        private System.Windows.Forms.PictureBox pictureBox1;
        
        private String message;
        /// <summary>
        /// A null message is the no-argument case and selects the trial page in
        /// PurchaseButtonClick.
        /// </summary>
        public ibq42f9(String message) {
             this.message = message;
			InitializeComponent();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing ) {
			if( disposing ) {
				if(components != null) {
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

        private void LicenseLinkLinkClicked(object sender, LinkLabelLinkClickedEventArgs e) {
            this.TopMost = false;
            String url = "http://www.vendor.example/?abouturl-BB" + productCode + "4A";
            System.Diagnostics.Process.Start(url);
        }

        void OKButtonClick(object sender, EventArgs e) {
            this.Close();
        }

        private void PurchaseButtonClick(object sender, EventArgs e) {
            this.TopMost = false;
            String url = "http://www.vendor.example/";
            // Three cases: a null message opens the trial request with ibq42dc.a() appended, a
            // message containing "EXPIRED" opens the buy page, and any other message opens the
            // about page. The "EXPIRED" match is case-sensitive.
            if (message == null) {
                url = url + "lic/?a=itrial&prod=BB" + productCode + "4A&nodeid=" + ibq42dc.a();
            } else if (message.IndexOf("EXPIRED") != -1) {
                url = url + "buy/?part=BB" + productCode + "-4A&lic";
            } else {
                url = url + "?about-BB" + productCode + "4A&lic";
            }
            System.Diagnostics.Process.Start(url);
        }

        /// <summary>
        /// Inserted into both link URLs.
        /// </summary>
        private static String productCode = "N";
	}
}
