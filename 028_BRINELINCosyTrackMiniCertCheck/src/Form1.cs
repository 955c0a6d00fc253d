/*
 * Lets a user load a certificate file, add extra trusted certificates, and run a chain and
 * revocation validation on it, showing progress and results. The load button keeps the certificate
 * in cert4Val and fills the read-only detail boxes. The trust button appends to ListTrusted and
 * lstTrustCert. The validate button builds a new validator from these, writes its events into
 * lstVerlauf, colours the result panel, fills the used CRL, certificate and OCSP lists, and stores
 * the validation log in detailsText for the copy button.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using nsoftware.SecureBlackbox;
using System.Diagnostics;
using BRINELIN.CosyTrack.MiniCertCheck.Properties;


namespace BRINELIN.CosyTrack.MiniCertCheck
{
    public partial class Form1 : Form
    {
        public Form1()
        {
            InitializeComponent();
        }
        



        /// <summary>
        /// Stays null until the first successful load and is used by every later validation until
        /// another file replaces it.
        /// </summary>
        private Certificate cert4Val = null;
        /// <summary>
        /// Created on the first trusted add; entries are never removed, so each added certificate
        /// is passed to all later validations.
        /// </summary>
        private List<Cert> ListTrusted = null;
        /// <summary>
        /// Set only at the end of a validation run, so a run that throws before that point leaves
        /// the previous run's log here.
        /// </summary>
        private string detailsText;

        /// <summary>
        /// The previous run's lists and panel colour are cleared before the dialog opens, so they
        /// are gone even if the dialog is cancelled, while the old certificate stays loaded.
        /// </summary>
        private void ultraButton1_Click(object sender, EventArgs e)
        {
            try
            {
                lstVerlauf.Items.Clear();
                lstUsedCRLs.Items.Clear();
                lstUsedCerts.Items.Clear();
                lstUsedOCSPs.Items.Clear();

                ultraPanel1.Appearance.BackColor = Color.Transparent;

                if (openFileDialog1.ShowDialog() == DialogResult.OK)
                {
                    // If the file cannot be read as a certificate, the constructor throws before
                    // the assignment, so cert4Val and the detail boxes keep their old values and
                    // the message is shown.
                    cert4Val = new Certificate(openFileDialog1.FileName);

                    txtCertFingerprint.Text = cert4Val.Fingerprint;
                    txtCertSubject.Text = cert4Val.Subject;
                    txtCertValidTill.Text = cert4Val.ValidTo;
                    txtCertIssuer.Text = cert4Val.Issuer;
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }



        }

        /// <summary>
        /// Each of the six CertVal handlers only appends to lstVerlauf; btnRunValidate_Click
        /// attaches them to each new validator, and they run while Validate executes.
        /// </summary>
        private void CertVal_OnAfterCertificateValidation(object sender, CertificateValidatorAfterCertificateValidationEventArgs e)
        {
            lstVerlauf.Items.Add(e.Cert + ": " + e.Validity);
        }

        private void CertVal_OnAfterCertificateProcessing(object sender, CertificateValidatorAfterCertificateProcessingEventArgs e)
        {
            lstVerlauf.Items.Add(e.Cert + ": " + e.Validity);
        }

        private void CertVal_OnBeforeCertificateValidation(object sender, CertificateValidatorBeforeCertificateValidationEventArgs e)
        {
            lstVerlauf.Items.Add(e.Cert);
        }

        private void CertVal_OnBeforeCRLDownload(object sender, CertificateValidatorBeforeCRLDownloadEventArgs e)
        {
            lstVerlauf.Items.Add(e.Location);
        }

        private void CertVal_OnBeforeCertificateProcessing(object sender, CertificateValidatorBeforeCertificateProcessingEventArgs e)
        {
            lstVerlauf.Items.Add(e.Cert);
        }

        private void CertVal_OnNotification(object sender, CertificateValidatorNotificationEventArgs e)
        {
            lstVerlauf.Items.Add(e.EventID + ", " + e.EventParam);
            // Validate blocks the UI thread, so this repaints the progress log during a long
            // chain or revocation check.
            lstVerlauf.Refresh();
        }

        /// <summary>
        /// Each chosen file becomes a Cert; lstTrustCert shows its DisplayName, which is the
        /// subject, and the same object goes into ListTrusted, so choosing one file twice gives two
        /// entries.
        /// </summary>
        private void btnAddTrusted_Click(object sender, EventArgs e)
        {
            try
            {

                if (openFileDialog1.ShowDialog() == DialogResult.OK)
                {
                    if (ListTrusted == null)
                    {
                        ListTrusted = new List<Cert>();
                    }
                    var cert = new Certificate(openFileDialog1.FileName);

                    var ct = new Cert() { Certificate = cert, DisplayName = cert.Subject };
                    lstTrustCert.Items.Add(ct);

                    ListTrusted.Add(ct);
                }

            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        private void btnRunValidate_Click(object sender, EventArgs e)
        {

            try
            {
                lstVerlauf.Items.Clear();
                lstUsedCRLs.Items.Clear();
                lstUsedCerts.Items.Clear();
                lstUsedOCSPs.Items.Clear();
                ultraPanel1.Appearance.BackColor = Color.Transparent;
                // A new validator on each click means the handlers below are attached once per
                // instance and nothing from an earlier run carries over.
                CertificateValidator oCertVal = new CertificateValidator();
                oCertVal.RuntimeLicense = "YOUR_RUNTIME_LICENSE";
                oCertVal.Certificate = cert4Val;
                oCertVal.RevocationCheck = CertificateValidatorRevocationChecks.crcAuto;
                oCertVal.UseSystemCertificates = (chbSystemCerts.Checked);

                if (ListTrusted != null && ListTrusted.Count > 0)
                {
                    foreach (var tCert in ListTrusted)
                    {
                        oCertVal.TrustedCertificates.Add(tCert.Certificate);
                    }
                }

                oCertVal.OnNotification += CertVal_OnNotification;
                oCertVal.OnBeforeCertificateProcessing += CertVal_OnBeforeCertificateProcessing;
                oCertVal.OnBeforeCRLDownload += CertVal_OnBeforeCRLDownload;
                oCertVal.OnBeforeCertificateValidation += CertVal_OnBeforeCertificateValidation;
                oCertVal.OnAfterCertificateProcessing += CertVal_OnAfterCertificateProcessing;
                oCertVal.OnAfterCertificateValidation += CertVal_OnAfterCertificateValidation;

                oCertVal.Validate();

                txtChainResult.Text = oCertVal.ChainValidationResult.ToString();
                // Only cvtValid turns the panel green; every other chain result turns it coral.
                if (oCertVal.ChainValidationResult == CertificateValidatorChainValidationResults.cvtValid)
                {
                    ultraPanel1.Appearance.BackColor = Color.Chartreuse;
                }
                else
                {
                    ultraPanel1.Appearance.BackColor = Color.LightCoral;
                }



                // These collections are read after Validate returns and list what the validator
                // reports it used.
                foreach (CRL crl in oCertVal.UsedCRLs)
                {
                    lstUsedCRLs.Items.Add("Issuer: " + crl.Issuer);
                }

                foreach (Certificate cert in oCertVal.UsedCertificates)
                {
                    lstUsedCerts.Items.Add(cert.Subject + " (" + cert.Issuer + ")");
                }

                foreach (OCSPResponse ocsp in oCertVal.UsedOCSPs)
                {
                    lstUsedOCSPs.Items.Add("Issuer: " + ocsp.Issuer);
                }

                detailsText = oCertVal.ValidationLog;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Does nothing while detailsText is null or empty, as before the first completed
        /// validation.
        /// </summary>
        private void btnCopyDetails_Click(object sender, EventArgs e)
        {
            if (!string.IsNullOrEmpty(detailsText))
            {
                Clipboard.SetText(detailsText);
            }
        }

        private void ultraButton2_Click(object sender, EventArgs e)
        {
            Process.Start("https://www.consulting.example");
        }
    }
}
