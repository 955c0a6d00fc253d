// Absent half of the partial About/licence dialog ibq42f9 (core/ibq42f9.cs): its layout.
using System.Drawing;
using System.Windows.Forms;

namespace nsoftware.core {
	internal partial class ibq42f9 {
		private void InitializeComponent() {
			components = new System.ComponentModel.Container();
			panel1 = new Panel { Dock = DockStyle.Fill };
			panel2 = new Panel { Dock = DockStyle.Bottom, Height = 40 };
			pictureBox1 = new PictureBox { Size = new Size(0, 0) };
			aboutLabel1 = new Label { AutoSize = true, Location = new Point(12, 12), Text = "QuickBooks integration components" };
			aboutLabel2 = new Label(); aboutLabel3 = new Label(); aboutLabel4 = new Label(); aboutLabel5 = new Label(); aboutLabel6 = new Label();
			errorText = new Label { AutoSize = true, Location = new Point(12, 40), Text = message ?? "" };
			errorText2 = new Label();
			licenseLink = new LinkLabel { AutoSize = true, Location = new Point(12, 70), Text = "Licence" };
			licenseLink.LinkClicked += LicenseLinkLinkClicked;
			button2 = new Button { Text = "OK", Location = new Point(12, 8) };
			button2.Click += OKButtonClick;
			button3 = new Button { Text = "Purchase", Location = new Point(100, 8) };
			button3.Click += PurchaseButtonClick;
			panel1.Controls.AddRange(new Control[] { aboutLabel1, errorText, licenseLink, pictureBox1 });
			panel2.Controls.AddRange(new Control[] { button2, button3 });
			Controls.Add(panel1);
			Controls.Add(panel2);
			ClientSize = new Size(420, 150);
			Text = "About";
			AcceptButton = button2;
		}
	}
}
