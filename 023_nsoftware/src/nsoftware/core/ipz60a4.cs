/*
 * A fixed-layout About dialog for the evaluation edition. The constructor stores the license text
 * and builds the header, body labels and two buttons. The buy link and the help button open vendor
 * web pages in the default browser, and OK closes the form. The help button chooses its page from
 * licenseInfo. When it is null, a trial request carrying the node id from ipz60af.a() is opened.
 * Text containing "EXPIRED" opens the purchase page, and any other text opens the about page.
 */
namespace nsoftware.core
{
    using nsoftware.core.j2cs;
    using System;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Drawing;
    using System.Windows.Forms;

    internal class ipz60a4 : Form
    {
        /// <summary>
        /// Null means no license is present, and OnHelpClicked branches on this value.
        /// </summary>
        private string licenseInfo = null;
        private Panel headerPanel;
        private Panel bodyPanel;
        private Label frameLabel;
        private LinkLabel buyLink;
        private Label titleLabel;
        private Label subtitleLabel;
        private PictureBox logoPicture;
        private Label contactLabel;
        private Label evaluationLabel;
        private Label statusLabel;
        private Label visitLabel;
        private Label websiteLabel;
        private Button okButton;
        private Button helpButton;
        private Container components = null;
        /// <summary>
        /// Inserted into every product code the dialog puts into its URLs.
        /// </summary>
        private static string editionCode = "N";

        public ipz60a4(string licenseInfo)
        {
            this.licenseInfo = licenseInfo;
            this.InitializeComponent();
        }

        private void InitializeComponent()
        {
            this.headerPanel = new Panel();
            this.frameLabel = new Label();
            this.buyLink = new LinkLabel();
            this.titleLabel = new Label();
            this.subtitleLabel = new Label();
            this.logoPicture = new PictureBox();
            this.bodyPanel = new Panel();
            this.contactLabel = new Label();
            this.evaluationLabel = new Label();
            this.statusLabel = new Label();
            this.visitLabel = new Label();
            this.websiteLabel = new Label();
            this.okButton = new Button();
            this.helpButton = new Button();
            this.headerPanel.SuspendLayout();
            this.SuspendLayout();
            this.headerPanel.BackColor = SystemColors.Control;
            this.headerPanel.Controls.Add(this.frameLabel);
            this.headerPanel.Controls.Add(this.buyLink);
            this.headerPanel.Controls.Add(this.titleLabel);
            this.headerPanel.Controls.Add(this.subtitleLabel);
            this.headerPanel.Controls.Add(this.logoPicture);
            this.headerPanel.Location = new Point(8, 8);
            this.headerPanel.Name = "panel1";
            this.headerPanel.Size = new Size(0x160, 0x4c);
            this.headerPanel.TabIndex = 0;
            this.frameLabel.BorderStyle = BorderStyle.FixedSingle;
            this.frameLabel.Location = new Point(8, 8);
            this.frameLabel.Name = "label1";
            this.frameLabel.RightToLeft = RightToLeft.Yes;
            this.frameLabel.Size = new Size(0x134, 0x30);
            this.frameLabel.TabIndex = 4;
            this.buyLink.Anchor = AnchorStyles.Right;
            this.buyLink.FlatStyle = FlatStyle.Flat;
            this.buyLink.Font = new Font("Microsoft Sans Serif", 8.25f, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.buyLink.ForeColor = SystemColors.Highlight;
            this.buyLink.Location = new Point(0x16c, 4);
            this.buyLink.Name = "linkLabel1";
            this.buyLink.Size = new Size(0x1c, 0x78);
            this.buyLink.TabIndex = 2;
            this.buyLink.TabStop = true;
            this.buyLink.Text = "Buy Now";
            this.buyLink.TextAlign = ContentAlignment.MiddleCenter;
            this.buyLink.LinkClicked += new LinkLabelLinkClickedEventHandler(this.OnBuyLinkClicked);
            this.titleLabel.BackColor = SystemColors.Control;
            this.titleLabel.Font = new Font("Microsoft Sans Serif", 10.2f, FontStyle.Bold, GraphicsUnit.Point, 0);
            this.titleLabel.ForeColor = Color.FromArgb(0xe0, 0, 0);
            this.titleLabel.Location = new Point(0x30, 20);
            this.titleLabel.Name = "label2";
            this.titleLabel.Size = new Size(0xe0, 0x18);
            this.titleLabel.TabIndex = 0;
            this.titleLabel.Text = "RalnoLor60 ASP.NET Edition";
            this.subtitleLabel.Font = new Font("Microsoft Sans Serif", 10.2f, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.logoPicture.Image = (Image) AccessProperties.GetEmbeddedResource("Logo48.gif");
            this.logoPicture.Location = new Point(0x10, 0x10);
            this.logoPicture.Name = "pictureBox1";
            this.logoPicture.Size = new Size(0x30, 0x30);
            this.logoPicture.TabIndex = 3;
            this.logoPicture.TabStop = false;
            this.bodyPanel.Anchor = AnchorStyles.Left | AnchorStyles.Top | AnchorStyles.Right;
            this.bodyPanel.BackColor = Color.White;
            this.bodyPanel.Location = new Point(8, 0x58);
            this.bodyPanel.Name = "panel2";
            this.bodyPanel.Size = new Size(0x160, 0x58);
            this.bodyPanel.TabIndex = 1;
            this.contactLabel.BackColor = Color.White;
            this.contactLabel.Font = new Font("Microsoft Sans Serif", 8.25f, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.contactLabel.Location = new Point(0x10, 0xb0);
            this.contactLabel.Name = "label3";
            this.contactLabel.Size = new Size(0x150, 0x20);
            this.contactLabel.TabIndex = 2;
            this.contactLabel.Text = "For further licensing information, please contact sales@vendor.example or call (555) 010-0100.";
            this.evaluationLabel.BackColor = Color.White;
            this.evaluationLabel.Font = new Font("Microsoft Sans Serif", 8.25f, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.evaluationLabel.Location = new Point(8, 0x98);
            this.evaluationLabel.Name = "label4";
            this.evaluationLabel.Size = new Size(360, 0x30);
            this.evaluationLabel.TabIndex = 4;
            this.evaluationLabel.Text = "Remember, you are evaluating RalnoLor. You must purchase a full license to enable you to develop and distribute applications using this component.";
            this.statusLabel.BackColor = Color.White;
            this.statusLabel.ForeColor = SystemColors.HotTrack;
            this.statusLabel.Location = new Point(0x10, 0x60);
            this.statusLabel.Name = "label5";
            this.statusLabel.Size = new Size(0x158, 0x20);
            this.statusLabel.TabIndex = 1;
            this.visitLabel.AutoSize = true;
            this.visitLabel.BackColor = Color.White;
            this.visitLabel.Location = new Point(8, 0x40);
            this.visitLabel.Name = "label6";
            this.visitLabel.Size = new Size(120, 0x10);
            this.visitLabel.TabIndex = 0;
            this.visitLabel.Text = "Visit our website at";
            this.websiteLabel.AutoSize = true;
            this.websiteLabel.BackColor = Color.White;
            this.websiteLabel.ForeColor = SystemColors.HotTrack;
            this.websiteLabel.Location = new Point(120, 0x40);
            this.websiteLabel.Name = "label7";
            this.websiteLabel.Size = new Size(0x88, 0x10);
            this.websiteLabel.TabIndex = 3;
            this.websiteLabel.Text = "www.vendor.example";
            this.okButton.Anchor = AnchorStyles.Right;
            this.okButton.BackColor = SystemColors.Control;
            this.okButton.DialogResult = DialogResult.OK;
            this.okButton.FlatStyle = FlatStyle.Flat;
            this.okButton.Location = new Point(0x10c, 0x118);
            this.okButton.Name = "button1";
            this.okButton.Size = new Size(0x38, 0x18);
            this.okButton.TabIndex = 3;
            this.okButton.Text = "OK";
            this.okButton.Click += new EventHandler(this.OnOkClicked);
            this.helpButton.Anchor = AnchorStyles.Right;
            this.helpButton.BackColor = SystemColors.Control;
            this.helpButton.DialogResult = DialogResult.OK;
            this.helpButton.FlatStyle = FlatStyle.Flat;
            this.helpButton.Location = new Point(0x14c, 0x118);
            this.helpButton.Name = "button2";
            this.helpButton.Size = new Size(0x18, 0x18);
            this.helpButton.TabIndex = 4;
            this.helpButton.Text = "?";
            this.helpButton.Click += new EventHandler(this.OnHelpClicked);
            this.AutoScaleBaseSize = new Size(5, 13);
            this.BackColor = Color.White;
            this.ClientSize = new Size(0x170, 0x138);
            this.Controls.Add(this.helpButton);
            this.Controls.Add(this.okButton);
            this.Controls.Add(this.websiteLabel);
            this.Controls.Add(this.visitLabel);
            this.Controls.Add(this.statusLabel);
            this.Controls.Add(this.evaluationLabel);
            this.Controls.Add(this.contactLabel);
            this.Controls.Add(this.bodyPanel);
            this.Controls.Add(this.headerPanel);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.Name = "AboutForm";
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "About RalnoLor60 ASP.NET Edition";
            this.headerPanel.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void OnBuyLinkClicked(object sender, LinkLabelLinkClickedEventArgs args)
        {
            // Clearing TopMost keeps the dialog from staying above the browser window that opens
            // next.
            base.TopMost = false;
            string str = "http://www.vendor.example/?abouturl-IZ" + editionCode + "6A";
            Process.Start(str);
        }

        private void OnHelpClicked(object sender, EventArgs args)
        {
            base.TopMost = false;
            string url = "http://www.vendor.example/";
            if (this.licenseInfo == null)
            {
                // The node id comes from ipz60af.a(). When host name lookup fails, that method
                // returns a fixed fallback, so the URL is still built.
                url = ipz60c.a(ipz60c.a(ipz60c.a(url), ipz60c.a(ipz60c.a("lic/?a=itrial&prod=IZ" + editionCode + "6A&nodeid="), ipz60af.a())));
                Process.Start(url);
            }
            else if (this.licenseInfo.IndexOf("EXPIRED") != -1)
            {
                // Matched anywhere in licenseInfo, because IndexOf does a substring search.
                url = url + "buy/?part=IZ" + editionCode + "-6A&lic";
                Process.Start(url);
            }
            else
            {
                url = url + "?about-IZ" + editionCode + "6A&lic";
                Process.Start(url);
            }
        }

        private void OnOkClicked(object sender, EventArgs args)
        {
            base.Close();
        }
    }
}
