namespace BRINELIN.CosyTrack.MiniCertCheck
{
    partial class Form1
    {
        /// <summary>
        /// Erforderliche Designervariable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Verwendete Ressourcen bereinigen.
        /// </summary>
        /// <param name="disposing">True, wenn verwaltete Ressourcen gelöscht werden sollen; andernfalls False.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Vom Windows Form-Designer generierter Code

        /// <summary>
        /// Erforderliche Methode für die Designerunterstützung.
        /// Der Inhalt der Methode darf nicht mit dem Code-Editor geändert werden.
        /// </summary>
        private void InitializeComponent()
        {
            this.ultraGroupBox1 = new Infragistics.Win.Misc.UltraGroupBox();
            this.lstTrustCert = new System.Windows.Forms.ListBox();
            this.btnAddTrusted = new Infragistics.Win.Misc.UltraButton();
            this.chbSystemCerts = new System.Windows.Forms.CheckBox();
            this.label3 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.txtCertValidTill = new System.Windows.Forms.TextBox();
            this.txtCertFingerprint = new System.Windows.Forms.TextBox();
            this.txtCertSubject = new System.Windows.Forms.TextBox();
            this.ultraButton1 = new Infragistics.Win.Misc.UltraButton();
            this.lstVerlauf = new System.Windows.Forms.ListBox();
            this.openFileDialog1 = new System.Windows.Forms.OpenFileDialog();
            this.ultraGroupBox2 = new Infragistics.Win.Misc.UltraGroupBox();
            this.btnRunValidate = new Infragistics.Win.Misc.UltraButton();
            this.txtChainResult = new System.Windows.Forms.TextBox();
            this.lstUsedCerts = new System.Windows.Forms.ListBox();
            this.lstUsedCRLs = new System.Windows.Forms.ListBox();
            this.lstUsedOCSPs = new System.Windows.Forms.ListBox();
            this.label4 = new System.Windows.Forms.Label();
            this.label5 = new System.Windows.Forms.Label();
            this.label6 = new System.Windows.Forms.Label();
            this.label7 = new System.Windows.Forms.Label();
            this.btnCopyDetails = new Infragistics.Win.Misc.UltraButton();
            this.ultraPanel1 = new Infragistics.Win.Misc.UltraPanel();
            this.txtCertIssuer = new System.Windows.Forms.TextBox();
            this.label8 = new System.Windows.Forms.Label();
            this.ultraButton2 = new Infragistics.Win.Misc.UltraButton();
            this.label9 = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.ultraGroupBox1)).BeginInit();
            this.ultraGroupBox1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.ultraGroupBox2)).BeginInit();
            this.ultraGroupBox2.SuspendLayout();
            this.ultraPanel1.ClientArea.SuspendLayout();
            this.ultraPanel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // ultraGroupBox1
            // 
            this.ultraGroupBox1.Controls.Add(this.label9);
            this.ultraGroupBox1.Controls.Add(this.label8);
            this.ultraGroupBox1.Controls.Add(this.txtCertIssuer);
            this.ultraGroupBox1.Controls.Add(this.lstTrustCert);
            this.ultraGroupBox1.Controls.Add(this.btnAddTrusted);
            this.ultraGroupBox1.Controls.Add(this.chbSystemCerts);
            this.ultraGroupBox1.Controls.Add(this.label3);
            this.ultraGroupBox1.Controls.Add(this.label2);
            this.ultraGroupBox1.Controls.Add(this.label1);
            this.ultraGroupBox1.Controls.Add(this.txtCertValidTill);
            this.ultraGroupBox1.Controls.Add(this.txtCertFingerprint);
            this.ultraGroupBox1.Controls.Add(this.txtCertSubject);
            this.ultraGroupBox1.Controls.Add(this.ultraButton1);
            this.ultraGroupBox1.Dock = System.Windows.Forms.DockStyle.Top;
            this.ultraGroupBox1.Location = new System.Drawing.Point(0, 0);
            this.ultraGroupBox1.Name = "ultraGroupBox1";
            this.ultraGroupBox1.Size = new System.Drawing.Size(800, 183);
            this.ultraGroupBox1.TabIndex = 0;
            this.ultraGroupBox1.Text = " Certificate to validate ";
            // 
            // lstTrustCert
            // 
            this.lstTrustCert.DisplayMember = "DisplayName";
            this.lstTrustCert.FormattingEnabled = true;
            this.lstTrustCert.Location = new System.Drawing.Point(410, 60);
            this.lstTrustCert.Name = "lstTrustCert";
            this.lstTrustCert.Size = new System.Drawing.Size(337, 95);
            this.lstTrustCert.TabIndex = 9;
            this.lstTrustCert.ValueMember = "Certificate";
            // 
            // btnAddTrusted
            // 
            this.btnAddTrusted.Location = new System.Drawing.Point(410, 20);
            this.btnAddTrusted.Name = "btnAddTrusted";
            this.btnAddTrusted.Size = new System.Drawing.Size(153, 23);
            this.btnAddTrusted.TabIndex = 8;
            this.btnAddTrusted.Text = "Add Trusted Cert";
            this.btnAddTrusted.Click += new System.EventHandler(this.btnAddTrusted_Click);
            // 
            // chbSystemCerts
            // 
            this.chbSystemCerts.AutoSize = true;
            this.chbSystemCerts.Checked = true;
            this.chbSystemCerts.CheckState = System.Windows.Forms.CheckState.Checked;
            this.chbSystemCerts.Location = new System.Drawing.Point(287, 23);
            this.chbSystemCerts.Name = "chbSystemCerts";
            this.chbSystemCerts.Size = new System.Drawing.Size(106, 17);
            this.chbSystemCerts.TabIndex = 7;
            this.chbSystemCerts.Text = "Use system certs";
            this.chbSystemCerts.UseVisualStyleBackColor = true;
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(18, 119);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(42, 13);
            this.label3.TabIndex = 6;
            this.label3.Text = "Valid to";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(17, 93);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(56, 13);
            this.label2.TabIndex = 5;
            this.label2.Text = "Fingerprint";
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(17, 67);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(43, 13);
            this.label1.TabIndex = 4;
            this.label1.Text = "Subject";
            // 
            // txtCertValidTill
            // 
            this.txtCertValidTill.Location = new System.Drawing.Point(76, 116);
            this.txtCertValidTill.Name = "txtCertValidTill";
            this.txtCertValidTill.ReadOnly = true;
            this.txtCertValidTill.Size = new System.Drawing.Size(248, 20);
            this.txtCertValidTill.TabIndex = 3;
            // 
            // txtCertFingerprint
            // 
            this.txtCertFingerprint.Location = new System.Drawing.Point(76, 90);
            this.txtCertFingerprint.Name = "txtCertFingerprint";
            this.txtCertFingerprint.ReadOnly = true;
            this.txtCertFingerprint.Size = new System.Drawing.Size(248, 20);
            this.txtCertFingerprint.TabIndex = 2;
            // 
            // txtCertSubject
            // 
            this.txtCertSubject.Location = new System.Drawing.Point(76, 60);
            this.txtCertSubject.Name = "txtCertSubject";
            this.txtCertSubject.ReadOnly = true;
            this.txtCertSubject.Size = new System.Drawing.Size(248, 20);
            this.txtCertSubject.TabIndex = 1;
            // 
            // ultraButton1
            // 
            this.ultraButton1.Location = new System.Drawing.Point(12, 20);
            this.ultraButton1.Name = "ultraButton1";
            this.ultraButton1.Size = new System.Drawing.Size(103, 23);
            this.ultraButton1.TabIndex = 0;
            this.ultraButton1.Text = "Load (File)";
            this.ultraButton1.Click += new System.EventHandler(this.ultraButton1_Click);
            // 
            // lstVerlauf
            // 
            this.lstVerlauf.FormattingEnabled = true;
            this.lstVerlauf.Location = new System.Drawing.Point(571, 25);
            this.lstVerlauf.Name = "lstVerlauf";
            this.lstVerlauf.Size = new System.Drawing.Size(217, 251);
            this.lstVerlauf.TabIndex = 1;
            // 
            // openFileDialog1
            // 
            this.openFileDialog1.DefaultExt = "cer";
            this.openFileDialog1.Filter = "Certs|*.cer|All files|*.*";
            // 
            // ultraGroupBox2
            // 
            this.ultraGroupBox2.Controls.Add(this.ultraButton2);
            this.ultraGroupBox2.Controls.Add(this.ultraPanel1);
            this.ultraGroupBox2.Controls.Add(this.btnCopyDetails);
            this.ultraGroupBox2.Controls.Add(this.label6);
            this.ultraGroupBox2.Controls.Add(this.label5);
            this.ultraGroupBox2.Controls.Add(this.label4);
            this.ultraGroupBox2.Controls.Add(this.lstUsedOCSPs);
            this.ultraGroupBox2.Controls.Add(this.lstUsedCRLs);
            this.ultraGroupBox2.Controls.Add(this.lstUsedCerts);
            this.ultraGroupBox2.Controls.Add(this.btnRunValidate);
            this.ultraGroupBox2.Controls.Add(this.lstVerlauf);
            this.ultraGroupBox2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.ultraGroupBox2.Location = new System.Drawing.Point(0, 183);
            this.ultraGroupBox2.Name = "ultraGroupBox2";
            this.ultraGroupBox2.Size = new System.Drawing.Size(800, 289);
            this.ultraGroupBox2.TabIndex = 2;
            this.ultraGroupBox2.Text = "Validation";
            // 
            // btnRunValidate
            // 
            this.btnRunValidate.Location = new System.Drawing.Point(13, 20);
            this.btnRunValidate.Name = "btnRunValidate";
            this.btnRunValidate.Size = new System.Drawing.Size(102, 23);
            this.btnRunValidate.TabIndex = 2;
            this.btnRunValidate.Text = "Validate!";
            this.btnRunValidate.Click += new System.EventHandler(this.btnRunValidate_Click);
            // 
            // txtChainResult
            // 
            this.txtChainResult.Location = new System.Drawing.Point(60, 14);
            this.txtChainResult.Name = "txtChainResult";
            this.txtChainResult.ReadOnly = true;
            this.txtChainResult.Size = new System.Drawing.Size(100, 20);
            this.txtChainResult.TabIndex = 3;
            // 
            // lstUsedCerts
            // 
            this.lstUsedCerts.FormattingEnabled = true;
            this.lstUsedCerts.Location = new System.Drawing.Point(322, 57);
            this.lstUsedCerts.Name = "lstUsedCerts";
            this.lstUsedCerts.Size = new System.Drawing.Size(241, 69);
            this.lstUsedCerts.TabIndex = 4;
            // 
            // lstUsedCRLs
            // 
            this.lstUsedCRLs.FormattingEnabled = true;
            this.lstUsedCRLs.Location = new System.Drawing.Point(322, 132);
            this.lstUsedCRLs.Name = "lstUsedCRLs";
            this.lstUsedCRLs.Size = new System.Drawing.Size(241, 69);
            this.lstUsedCRLs.TabIndex = 5;
            // 
            // lstUsedOCSPs
            // 
            this.lstUsedOCSPs.FormattingEnabled = true;
            this.lstUsedOCSPs.Location = new System.Drawing.Point(324, 207);
            this.lstUsedOCSPs.Name = "lstUsedOCSPs";
            this.lstUsedOCSPs.Size = new System.Drawing.Size(241, 69);
            this.lstUsedOCSPs.TabIndex = 6;
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(223, 63);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(86, 13);
            this.label4.TabIndex = 7;
            this.label4.Text = "Used certificates";
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(226, 132);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(61, 13);
            this.label5.TabIndex = 8;
            this.label5.Text = "Used CRLs";
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.Location = new System.Drawing.Point(229, 207);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(69, 13);
            this.label6.TabIndex = 9;
            this.label6.Text = "Used OCSPs";
            // 
            // label7
            // 
            this.label7.AutoSize = true;
            this.label7.Location = new System.Drawing.Point(10, 17);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(37, 13);
            this.label7.TabIndex = 10;
            this.label7.Text = "Result";
            // 
            // btnCopyDetails
            // 
            this.btnCopyDetails.Location = new System.Drawing.Point(13, 152);
            this.btnCopyDetails.Name = "btnCopyDetails";
            this.btnCopyDetails.Size = new System.Drawing.Size(153, 23);
            this.btnCopyDetails.TabIndex = 11;
            this.btnCopyDetails.Text = "Details to Clipboard";
            this.btnCopyDetails.Click += new System.EventHandler(this.btnCopyDetails_Click);
            // 
            // ultraPanel1
            // 
            // 
            // ultraPanel1.ClientArea
            // 
            this.ultraPanel1.ClientArea.Controls.Add(this.txtChainResult);
            this.ultraPanel1.ClientArea.Controls.Add(this.label7);
            this.ultraPanel1.Location = new System.Drawing.Point(13, 57);
            this.ultraPanel1.Name = "ultraPanel1";
            this.ultraPanel1.Size = new System.Drawing.Size(182, 48);
            this.ultraPanel1.TabIndex = 12;
            // 
            // txtCertIssuer
            // 
            this.txtCertIssuer.Location = new System.Drawing.Point(76, 143);
            this.txtCertIssuer.Name = "txtCertIssuer";
            this.txtCertIssuer.ReadOnly = true;
            this.txtCertIssuer.Size = new System.Drawing.Size(248, 20);
            this.txtCertIssuer.TabIndex = 10;
            // 
            // label8
            // 
            this.label8.AutoSize = true;
            this.label8.Location = new System.Drawing.Point(17, 146);
            this.label8.Name = "label8";
            this.label8.Size = new System.Drawing.Size(35, 13);
            this.label8.TabIndex = 11;
            this.label8.Text = "Issuer";
            // 
            // ultraButton2
            // 
            this.ultraButton2.Location = new System.Drawing.Point(13, 260);
            this.ultraButton2.Name = "ultraButton2";
            this.ultraButton2.Size = new System.Drawing.Size(133, 23);
            this.ultraButton2.TabIndex = 13;
            this.ultraButton2.Text = "Support && Consulting";
            this.ultraButton2.Click += new System.EventHandler(this.ultraButton2_Click);
            // 
            // label9
            // 
            this.label9.AutoSize = true;
            this.label9.Location = new System.Drawing.Point(742, 20);
            this.label9.Name = "label9";
            this.label9.Size = new System.Drawing.Size(52, 13);
            this.label9.TabIndex = 12;
            this.label9.Text = "v58.1.1.0";
            // 
            // Form1
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(800, 472);
            this.Controls.Add(this.ultraGroupBox2);
            this.Controls.Add(this.ultraGroupBox1);
            this.MaximizeBox = false;
            this.Name = "Form1";
            this.Text = "CosyTrack®.MiniCertCheck";
            ((System.ComponentModel.ISupportInitialize)(this.ultraGroupBox1)).EndInit();
            this.ultraGroupBox1.ResumeLayout(false);
            this.ultraGroupBox1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.ultraGroupBox2)).EndInit();
            this.ultraGroupBox2.ResumeLayout(false);
            this.ultraGroupBox2.PerformLayout();
            this.ultraPanel1.ClientArea.ResumeLayout(false);
            this.ultraPanel1.ClientArea.PerformLayout();
            this.ultraPanel1.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        private Infragistics.Win.Misc.UltraGroupBox ultraGroupBox1;
        private Infragistics.Win.Misc.UltraButton ultraButton1;
        private System.Windows.Forms.ListBox lstVerlauf;
        private System.Windows.Forms.OpenFileDialog openFileDialog1;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.ListBox lstTrustCert;
        private Infragistics.Win.Misc.UltraButton btnAddTrusted;
        private System.Windows.Forms.CheckBox chbSystemCerts;
        private Infragistics.Win.Misc.UltraGroupBox ultraGroupBox2;
        private System.Windows.Forms.TextBox txtChainResult;
        private Infragistics.Win.Misc.UltraButton btnRunValidate;
        private System.Windows.Forms.ListBox lstUsedOCSPs;
        private System.Windows.Forms.ListBox lstUsedCRLs;
        private System.Windows.Forms.ListBox lstUsedCerts;
        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.Label label4;
        private Infragistics.Win.Misc.UltraPanel ultraPanel1;
        private Infragistics.Win.Misc.UltraButton btnCopyDetails;
        private System.Windows.Forms.Label label8;
        private System.Windows.Forms.TextBox txtCertIssuer;
        private System.Windows.Forms.TextBox txtCertValidTill;
        private System.Windows.Forms.TextBox txtCertFingerprint;
        private System.Windows.Forms.TextBox txtCertSubject;
        private Infragistics.Win.Misc.UltraButton ultraButton2;
        private System.Windows.Forms.Label label9;
    }
}
