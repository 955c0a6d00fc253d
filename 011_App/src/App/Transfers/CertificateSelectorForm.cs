/*
 * Runs a tabbed dialog for picking a certificate or key from several sources: the user or system
 * certificate store, a PFX file, a PEM or PPK file, public-key or certificate data, or SSH
 * public-key data. A StoreSession, built with the form as its sink, does the listing. The form
 * sets a store type, store and password on it and asks it to list stores or certificates. What the
 * session reports through StoreListed and CertificateListed is gathered into scratch lists, then
 * copied into combo boxes and list views. Whatever the user picks lands in the certificate field,
 * which also enables OK and Clear; SelectedEntry hands it back, and ApplySelectedEntry reopens the
 * matching tab and reloads an earlier entry from the store type, store and password it carries.
 */
namespace App.Transfers {
    using System;
    using System.Collections;
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;
    using System.Globalization;
    using System.Resources;

    class CertificateSelectorForm : Form, ICertificateSink {
        /// <summary>
        /// Invariant culture lets the fixed pattern in ToShortDate parse the same way under any
        /// user culture; only the output of ToShortDateString follows the current culture.
        /// </summary>
        private static IFormatProvider formatProvider = CultureInfo.InvariantCulture;

        // Converts a "dd-MMM-yyyy HH:mm:ss" date string to a short date string.
        private static string ToShortDate(string s) {
            // ParseExact throws FormatException when the text does not match the pattern exactly,
            // and RefreshCertList does not catch it, so one malformed expiration string ends that
            // list refresh with an exception.
            return DateTime.ParseExact(s, "dd-MMM-yyyy HH:mm:ss", formatProvider).ToShortDateString();
        }

        /// <summary>
        /// The parameterless form is the public-key/certificate selector; it passes false to the
        /// main constructor.
        /// </summary>
        public CertificateSelectorForm() : this(false) {
        }

        /// <summary>
        /// The entry currently chosen, or null. SelectCert, SelectStoreItem and the Load methods
        /// set it, ClearCert clears it, and SelectedEntry returns it.
        /// </summary>
        private CertificateEntry certificate = null;
        /// <summary>
        /// Does the store and certificate listing. Its current store type, store and password are
        /// copied into each entry by CertificateListed, so they must be set before listing.
        /// </summary>
        private StoreSession session = null;
        private UserAccountManager userAccounts = null;

        /// <summary>
        /// Scratch buffer that CertificateListed appends to while session.ListCertificates runs;
        /// RefreshCertList clears it before and after reading it.
        /// </summary>
        private ArrayList entries = new ArrayList();
        /// <summary>
        /// Scratch buffer filled by StoreListed during SelectStore and cleared on both sides of
        /// that listing.
        /// </summary>
        private ArrayList storeNames = new ArrayList();
        /// <summary>
        /// When true, CertificateListed drops entries without a private key, the public-key and SSH
        /// tabs are removed, and the PEM browse filter offers only private-key files.
        /// </summary>
        private bool      privateKeyOnly = false;

        public CertificateSelectorForm(bool bPrivKey) {
            // Set before anything else so the tab removals and the first refresh already see the
            // mode.
            privateKeyOnly = bPrivKey;
            InitializeComponent();
            // The session must exist before any tab is removed or selected, because those changes
            // can raise SelectedIndexChanged, and its handler RefreshSelectedTab calls into the
            // session.
            session = new StoreSession(this, this);
            userAccounts = new UserAccountManager();
            // The key-file tab is removed in both modes.
            MainTabs.TabPages.Remove(KeyFileTab);
            
            if (privateKeyOnly) {
                // if this is a private key selector, not a public key / certificate selector
                this.Name = "PrivateKeySelectorForm";
                this.Text = "Select a Private Key";
                MainTabs.TabPages.Remove(PublicKeyTab);
                MainTabs.TabPages.Remove(SshPublicKeyTab);
            }
            // Opens on the user store. The explicit RefreshSelectedTab call afterwards fills the
            // user label and store combo even when setting the tab raises no SelectedIndexChanged.
            MainTabs.SelectedTab = UserStoreTab;
            RefreshSelectedTab(null, null);
        }

        /// <summary>
        /// Builds all tabs and controls and wires their handlers. Tab changes go to
        /// RefreshSelectedTab, and the two store combos go to ChangeSystemStore and
        /// ChangeUserStore. Clicks on the three certificate lists go to SelectCert, while the PFX
        /// Open button and every Browse button go to BrowseFile. The other Open buttons go to the
        /// OpenFile handler, path TextChanged events to the reset handlers, and ModifiedChanged on
        /// the public-key and SSH data boxes to InputPublicKeyData and InputSSHData. OK starts
        /// disabled and closes the form with DialogResult.OK.
        /// </summary>
        private void InitializeComponent() {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CertificateSelectorForm));
            BtnCancel = new System.Windows.Forms.Button();
            OkButton = new System.Windows.Forms.Button();
            ClearButton = new System.Windows.Forms.Button();
            this.FileOpenDialog = new System.Windows.Forms.OpenFileDialog();
            this.MainTabs = new System.Windows.Forms.TabControl();
            SystemStoreTab = new System.Windows.Forms.TabPage();
            this.SystemCertificatesGroup = new System.Windows.Forms.GroupBox();
            this.SystemCertificatesList = new System.Windows.Forms.ListView();
            this.IssuedToColumn = new System.Windows.Forms.ColumnHeader();
            IssuedByColumn = new System.Windows.Forms.ColumnHeader();
            this.ExpirationColumn = new System.Windows.Forms.ColumnHeader();
            this.ThumbprintColumn = new System.Windows.Forms.ColumnHeader();
            SystemStoreGroup = new System.Windows.Forms.GroupBox();
            SystemStoreCombo = new System.Windows.Forms.ComboBox();
            UserStoreTab = new System.Windows.Forms.TabPage();
            this.UserAccountGroup = new System.Windows.Forms.GroupBox();
            this.CurrentUserLabel = new System.Windows.Forms.Label();
            ChangeUserButton = new System.Windows.Forms.Button();
            UserCertificatesGroup = new System.Windows.Forms.GroupBox();
            UserCertificatesList = new System.Windows.Forms.ListView();
            this.UserIssuedToColumn = new System.Windows.Forms.ColumnHeader();
            this.UserIssuedByColumn = new System.Windows.Forms.ColumnHeader();
            UserExpirationColumn = new System.Windows.Forms.ColumnHeader();
            UserThumbprintColumn = new System.Windows.Forms.ColumnHeader();
            UserStoreGroup = new System.Windows.Forms.GroupBox();
            UserStoreCombo = new System.Windows.Forms.ComboBox();
            PfxTab = new System.Windows.Forms.TabPage();
            this.PfxCertificatesGroup = new System.Windows.Forms.GroupBox();
            this.PfxCertificatesList = new System.Windows.Forms.ListView();
            PfxIssuedToColumn = new System.Windows.Forms.ColumnHeader();
            this.PfxIssuedByColumn = new System.Windows.Forms.ColumnHeader();
            PfxExpirationColumn = new System.Windows.Forms.ColumnHeader();
            PfxThumbprintColumn = new System.Windows.Forms.ColumnHeader();
            this.PfxFileGroup = new System.Windows.Forms.GroupBox();
            ShowPasswordCheckBox = new System.Windows.Forms.CheckBox();
            PfxPasswordLabel = new System.Windows.Forms.Label();
            this.PfxFilePathText = new System.Windows.Forms.TextBox();
            PfxPasswordText = new System.Windows.Forms.TextBox();
            PfxOpenButton = new System.Windows.Forms.Button();
            PfxFileLabel = new System.Windows.Forms.Label();
            PemTab = new System.Windows.Forms.TabPage();
            this.PemFileGroup = new System.Windows.Forms.GroupBox();
            this.PemPasswordLabel = new System.Windows.Forms.Label();
            this.PemPasswordText = new System.Windows.Forms.TextBox();
            PemFileLabel = new System.Windows.Forms.Label();
            this.PemOpenButton = new System.Windows.Forms.Button();
            PemFileText = new System.Windows.Forms.TextBox();
            PemBrowseButton = new System.Windows.Forms.Button();
            PemKeyGroup = new System.Windows.Forms.GroupBox();
            this.PemKeyText = new System.Windows.Forms.TextBox();
            PpkTab = new System.Windows.Forms.TabPage();
            this.PpkFileGroup = new System.Windows.Forms.GroupBox();
            PpkPasswordLabel = new System.Windows.Forms.Label();
            PpkPasswordText = new System.Windows.Forms.TextBox();
            this.PpkFileLabel = new System.Windows.Forms.Label();
            this.PpkOpenButton = new System.Windows.Forms.Button();
            PpkFileText = new System.Windows.Forms.TextBox();
            this.PpkBrowseButton = new System.Windows.Forms.Button();
            this.PpkKeyGroup = new System.Windows.Forms.GroupBox();
            PpkKeyText = new System.Windows.Forms.TextBox();
            PublicKeyTab = new System.Windows.Forms.TabPage();
            this.PublicKeyDataGroup = new System.Windows.Forms.GroupBox();
            PublicKeyDataText = new System.Windows.Forms.TextBox();
            this.PublicKeyGroup = new System.Windows.Forms.GroupBox();
            this.PublicKeyOpenButton = new System.Windows.Forms.Button();
            PublicKeyFileText = new System.Windows.Forms.TextBox();
            PublicKeyBrowseButton = new System.Windows.Forms.Button();
            SshPublicKeyTab = new System.Windows.Forms.TabPage();
            SshKeyGroup = new System.Windows.Forms.GroupBox();
            SshOpenButton = new System.Windows.Forms.Button();
            SshFileText = new System.Windows.Forms.TextBox();
            SshBrowseButton = new System.Windows.Forms.Button();
            this.SshKeyDataGroup = new System.Windows.Forms.GroupBox();
            SshKeyDataText = new System.Windows.Forms.TextBox();
            KeyFileTab = new System.Windows.Forms.TabPage();
            KeyFileGroup = new System.Windows.Forms.GroupBox();
            KeyPasswordLabel = new System.Windows.Forms.Label();
            KeyPasswordText = new System.Windows.Forms.TextBox();
            KeyFileLabel = new System.Windows.Forms.Label();
            KeyOpenButton = new System.Windows.Forms.Button();
            KeyFileText = new System.Windows.Forms.TextBox();
            KeyBrowseButton = new System.Windows.Forms.Button();
            KeyDataGroup = new System.Windows.Forms.GroupBox();
            KeyFormatLabel = new System.Windows.Forms.Label();
            KeyFormatText = new System.Windows.Forms.TextBox();
            KeyDetailsText = new System.Windows.Forms.TextBox();
            KeyFileDescriptionLabel = new System.Windows.Forms.Label();
            this.MainTabs.SuspendLayout();
            SystemStoreTab.SuspendLayout();
            this.SystemCertificatesGroup.SuspendLayout();
            SystemStoreGroup.SuspendLayout();
            UserStoreTab.SuspendLayout();
            this.UserAccountGroup.SuspendLayout();
            UserCertificatesGroup.SuspendLayout();
            UserStoreGroup.SuspendLayout();
            PfxTab.SuspendLayout();
            this.PfxCertificatesGroup.SuspendLayout();
            this.PfxFileGroup.SuspendLayout();
            PemTab.SuspendLayout();
            this.PemFileGroup.SuspendLayout();
            PemKeyGroup.SuspendLayout();
            PpkTab.SuspendLayout();
            this.PpkFileGroup.SuspendLayout();
            this.PpkKeyGroup.SuspendLayout();
            PublicKeyTab.SuspendLayout();
            this.PublicKeyDataGroup.SuspendLayout();
            this.PublicKeyGroup.SuspendLayout();
            SshPublicKeyTab.SuspendLayout();
            SshKeyGroup.SuspendLayout();
            this.SshKeyDataGroup.SuspendLayout();
            KeyFileTab.SuspendLayout();
            KeyFileGroup.SuspendLayout();
            KeyDataGroup.SuspendLayout();
            this.SuspendLayout();
            // 
            // BtnCancel
            // 
            BtnCancel.Anchor = ((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right));
            BtnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            BtnCancel.Location = new System.Drawing.Point(525, 334);
            BtnCancel.Name = "BtnCancel";
            BtnCancel.Size = new System.Drawing.Size(75, 23);
            BtnCancel.TabIndex = 6;
            BtnCancel.Text = "&Cancel";
            // 
            // OkButton
            // 
            OkButton.Anchor = ((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right));
            OkButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            OkButton.Enabled = false;
            OkButton.Location = new System.Drawing.Point(444, 334);
            OkButton.Name = "OkButton";
            OkButton.Size = new System.Drawing.Size(75, 23);
            OkButton.TabIndex = 5;
            OkButton.Text = "&OK";
            // 
            // ClearButton
            // 
            ClearButton.Anchor = ((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right));
            ClearButton.Enabled = false;
            ClearButton.Location = new System.Drawing.Point(12, 334);
            ClearButton.Name = "ClearButton";
            ClearButton.Size = new System.Drawing.Size(75, 23);
            ClearButton.TabIndex = 6;
            ClearButton.Text = "Clea&r";
            ClearButton.Click += new System.EventHandler(ClearCert);
            // 
            // MainTabs
            // 
            this.MainTabs.Anchor = (((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right);
            this.MainTabs.Controls.Add(SystemStoreTab);
            this.MainTabs.Controls.Add(UserStoreTab);
            this.MainTabs.Controls.Add(PfxTab);
            this.MainTabs.Controls.Add(PemTab);
            this.MainTabs.Controls.Add(PpkTab);
            this.MainTabs.Controls.Add(PublicKeyTab);
            this.MainTabs.Controls.Add(SshPublicKeyTab);
            this.MainTabs.Controls.Add(KeyFileTab);
            this.MainTabs.Location = new System.Drawing.Point(12, 12);
            this.MainTabs.Name = "MainTabs";
            this.MainTabs.SelectedIndex = 0;
            this.MainTabs.Size = new System.Drawing.Size(588, 316);
            this.MainTabs.TabIndex = 7;
            this.MainTabs.SelectedIndexChanged += new System.EventHandler(RefreshSelectedTab);
            // 
            // SystemStoreTab
            // 
            SystemStoreTab.Controls.Add(this.SystemCertificatesGroup);
            SystemStoreTab.Controls.Add(SystemStoreGroup);
            SystemStoreTab.Location = new System.Drawing.Point(4, 22);
            SystemStoreTab.Name = "SystemStoreTab";
            SystemStoreTab.Size = new System.Drawing.Size(580, 290);
            SystemStoreTab.TabIndex = 0;
            SystemStoreTab.Text = "System Store";
            // 
            // SystemCertificatesGroup
            // 
            this.SystemCertificatesGroup.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.SystemCertificatesGroup.Controls.Add(this.SystemCertificatesList);
            this.SystemCertificatesGroup.Location = new System.Drawing.Point(3, 55);
            this.SystemCertificatesGroup.Name = "SystemCertificatesGroup";
            this.SystemCertificatesGroup.Size = new System.Drawing.Size(574, 232);
            this.SystemCertificatesGroup.TabIndex = 1;
            this.SystemCertificatesGroup.TabStop = false;
            this.SystemCertificatesGroup.Text = "Certificates";
            // 
            // SystemCertificatesList
            // 
            this.SystemCertificatesList.AllowColumnReorder = true;
            this.SystemCertificatesList.Anchor = (((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right);
            this.SystemCertificatesList.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.IssuedToColumn,
            IssuedByColumn,
            this.ExpirationColumn,
            this.ThumbprintColumn});
            this.SystemCertificatesList.FullRowSelect = true;
            this.SystemCertificatesList.HideSelection = false;
            this.SystemCertificatesList.Location = new System.Drawing.Point(6, 19);
            this.SystemCertificatesList.MultiSelect = false;
            this.SystemCertificatesList.Name = "SystemCertificatesList";
            this.SystemCertificatesList.Size = new System.Drawing.Size(562, 207);
            this.SystemCertificatesList.TabIndex = 0;
            this.SystemCertificatesList.UseCompatibleStateImageBehavior = false;
            this.SystemCertificatesList.View = System.Windows.Forms.View.Details;
            this.SystemCertificatesList.Click += new System.EventHandler(this.SelectCert);
            this.IssuedToColumn.Text = "Issued To";
            this.IssuedToColumn.Width = 178;
            IssuedByColumn.Text = "Issued By";
            IssuedByColumn.Width = 178;
            this.ExpirationColumn.Text = "Expiration Date";
            this.ExpirationColumn.Width = 85;
            this.ThumbprintColumn.Text = "Thumbprint";
            this.ThumbprintColumn.Width = 120;
            // 
            // SystemStoreGroup
            // 
            SystemStoreGroup.Anchor = (((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right));
            SystemStoreGroup.Controls.Add(SystemStoreCombo);
            SystemStoreGroup.Location = new System.Drawing.Point(3, 3);
            SystemStoreGroup.Name = "SystemStoreGroup";
            SystemStoreGroup.Size = new System.Drawing.Size(574, 46);
            SystemStoreGroup.TabIndex = 0;
            SystemStoreGroup.TabStop = false;
            SystemStoreGroup.Text = "Store";
            // 
            // SystemStoreCombo
            // 
            SystemStoreCombo.Anchor = (((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right));
            SystemStoreCombo.Location = new System.Drawing.Point(6, 19);
            SystemStoreCombo.Name = "SystemStoreCombo";
            SystemStoreCombo.Size = new System.Drawing.Size(562, 21);
            SystemStoreCombo.TabIndex = 0;
            SystemStoreCombo.SelectedIndexChanged += new System.EventHandler(ChangeSystemStore);
            // 
            // UserStoreTab
            // 
            UserStoreTab.Controls.Add(this.UserAccountGroup);
            UserStoreTab.Controls.Add(UserCertificatesGroup);
            UserStoreTab.Controls.Add(UserStoreGroup);
            UserStoreTab.Location = new System.Drawing.Point(4, 22);
            UserStoreTab.Name = "UserStoreTab";
            UserStoreTab.Size = new System.Drawing.Size(580, 290);
            UserStoreTab.TabIndex = 1;
            UserStoreTab.Text = "User Store";
            // 
            // UserAccountGroup
            // 
            this.UserAccountGroup.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.UserAccountGroup.Controls.Add(this.CurrentUserLabel);
            this.UserAccountGroup.Controls.Add(ChangeUserButton);
            this.UserAccountGroup.Location = new System.Drawing.Point(329, 3);
            this.UserAccountGroup.Name = "UserAccountGroup";
            this.UserAccountGroup.Size = new System.Drawing.Size(248, 46);
            this.UserAccountGroup.TabIndex = 1;
            this.UserAccountGroup.TabStop = false;
            this.UserAccountGroup.Text = "User Account";
            // 
            // CurrentUserLabel
            // 
            this.CurrentUserLabel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.CurrentUserLabel.Location = new System.Drawing.Point(6, 22);
            this.CurrentUserLabel.Name = "CurrentUserLabel";
            this.CurrentUserLabel.Size = new System.Drawing.Size(155, 18);
            this.CurrentUserLabel.TabIndex = 0;
            this.CurrentUserLabel.Text = "Current User";
            // 
            // ChangeUserButton
            // 
            ChangeUserButton.Location = new System.Drawing.Point(167, 17);
            ChangeUserButton.Name = "ChangeUserButton";
            ChangeUserButton.Size = new System.Drawing.Size(75, 23);
            ChangeUserButton.TabIndex = 1;
            ChangeUserButton.Text = "Change...";
            ChangeUserButton.Click += new System.EventHandler(this.UserAccountChange);
            // 
            // UserCertificatesGroup
            // 
            UserCertificatesGroup.Anchor = (((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right);
            UserCertificatesGroup.Controls.Add(UserCertificatesList);
            UserCertificatesGroup.Location = new System.Drawing.Point(3, 55);
            UserCertificatesGroup.Name = "UserCertificatesGroup";
            UserCertificatesGroup.Size = new System.Drawing.Size(574, 232);
            UserCertificatesGroup.TabIndex = 2;
            UserCertificatesGroup.TabStop = false;
            UserCertificatesGroup.Text = "Certificates";
            // 
            // UserCertificatesList
            // 
            UserCertificatesList.Anchor = (((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right);
            UserCertificatesList.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.UserIssuedToColumn,
            this.UserIssuedByColumn,
            UserExpirationColumn,
            UserThumbprintColumn});
            UserCertificatesList.FullRowSelect = true;
            UserCertificatesList.HideSelection = false;
            UserCertificatesList.Location = new System.Drawing.Point(6, 19);
            UserCertificatesList.MultiSelect = false;
            UserCertificatesList.Name = "UserCertificatesList";
            UserCertificatesList.Size = new System.Drawing.Size(562, 207);
            UserCertificatesList.TabIndex = 0;
            UserCertificatesList.UseCompatibleStateImageBehavior = false;
            UserCertificatesList.View = System.Windows.Forms.View.Details;
            UserCertificatesList.Click += new System.EventHandler(this.SelectCert);
            this.UserIssuedToColumn.Text = "Issued To";
            this.UserIssuedToColumn.Width = 178;
            this.UserIssuedByColumn.Text = "Issued By";
            this.UserIssuedByColumn.Width = 178;
            UserExpirationColumn.Text = "Expiration Date";
            UserExpirationColumn.Width = 85;
            UserThumbprintColumn.Text = "Thumbprint";
            UserThumbprintColumn.Width = 120;
            // 
            // UserStoreGroup
            // 
            UserStoreGroup.Anchor = (((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right));
            UserStoreGroup.Controls.Add(UserStoreCombo);
            UserStoreGroup.Location = new System.Drawing.Point(3, 3);
            UserStoreGroup.Name = "UserStoreGroup";
            UserStoreGroup.Size = new System.Drawing.Size(320, 46);
            UserStoreGroup.TabIndex = 0;
            UserStoreGroup.TabStop = false;
            UserStoreGroup.Text = "Store";
            // 
            // UserStoreCombo
            // 
            UserStoreCombo.Anchor = (((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right));
            UserStoreCombo.Location = new System.Drawing.Point(6, 19);
            UserStoreCombo.Name = "UserStoreCombo";
            UserStoreCombo.Size = new System.Drawing.Size(308, 21);
            UserStoreCombo.TabIndex = 0;
            UserStoreCombo.SelectedIndexChanged += new System.EventHandler(this.ChangeUserStore);
            // 
            // PfxTab
            // 
            PfxTab.Controls.Add(this.PfxCertificatesGroup);
            PfxTab.Controls.Add(this.PfxFileGroup);
            PfxTab.Location = new System.Drawing.Point(4, 22);
            PfxTab.Name = "PfxTab";
            PfxTab.Size = new System.Drawing.Size(580, 290);
            PfxTab.TabIndex = 2;
            PfxTab.Text = "PFX File";
            // 
            // PfxCertificatesGroup
            // 
            this.PfxCertificatesGroup.Anchor = (((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right);
            this.PfxCertificatesGroup.Controls.Add(this.PfxCertificatesList);
            this.PfxCertificatesGroup.Location = new System.Drawing.Point(3, 83);
            this.PfxCertificatesGroup.Name = "PfxCertificatesGroup";
            this.PfxCertificatesGroup.Size = new System.Drawing.Size(574, 204);
            this.PfxCertificatesGroup.TabIndex = 1;
            this.PfxCertificatesGroup.TabStop = false;
            this.PfxCertificatesGroup.Text = "Certificates";
            // 
            // PfxCertificatesList
            // 
            this.PfxCertificatesList.Anchor = (((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right);
            this.PfxCertificatesList.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            PfxIssuedToColumn,
            this.PfxIssuedByColumn,
            PfxExpirationColumn,
            PfxThumbprintColumn});
            this.PfxCertificatesList.FullRowSelect = true;
            this.PfxCertificatesList.HideSelection = false;
            this.PfxCertificatesList.Location = new System.Drawing.Point(6, 19);
            this.PfxCertificatesList.MultiSelect = false;
            this.PfxCertificatesList.Name = "PfxCertificatesList";
            this.PfxCertificatesList.Size = new System.Drawing.Size(562, 179);
            this.PfxCertificatesList.TabIndex = 0;
            this.PfxCertificatesList.UseCompatibleStateImageBehavior = false;
            this.PfxCertificatesList.View = System.Windows.Forms.View.Details;
            this.PfxCertificatesList.Click += new System.EventHandler(this.SelectCert);
            PfxIssuedToColumn.Text = "Issued To";
            PfxIssuedToColumn.Width = 178;
            this.PfxIssuedByColumn.Text = "Issued By";
            this.PfxIssuedByColumn.Width = 178;
            PfxExpirationColumn.Text = "Expiration Date";
            PfxExpirationColumn.Width = 85;
            PfxThumbprintColumn.Text = "Thumbprint";
            PfxThumbprintColumn.Width = 120;
            // 
            // PfxFileGroup
            // 
            this.PfxFileGroup.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.PfxFileGroup.Controls.Add(ShowPasswordCheckBox);
            this.PfxFileGroup.Controls.Add(PfxPasswordLabel);
            this.PfxFileGroup.Controls.Add(this.PfxFilePathText);
            this.PfxFileGroup.Controls.Add(PfxPasswordText);
            this.PfxFileGroup.Controls.Add(PfxOpenButton);
            this.PfxFileGroup.Controls.Add(PfxFileLabel);
            this.PfxFileGroup.Location = new System.Drawing.Point(3, 3);
            this.PfxFileGroup.Name = "PfxFileGroup";
            this.PfxFileGroup.Size = new System.Drawing.Size(574, 74);
            this.PfxFileGroup.TabIndex = 0;
            this.PfxFileGroup.TabStop = false;
            this.PfxFileGroup.Text = "PFX File";
            // 
            // ShowPasswordCheckBox
            // 
            ShowPasswordCheckBox.AutoSize = true;
            ShowPasswordCheckBox.Location = new System.Drawing.Point(466, 49);
            ShowPasswordCheckBox.Name = "ShowPasswordCheckBox";
            ShowPasswordCheckBox.Size = new System.Drawing.Size(102, 17);
            ShowPasswordCheckBox.TabIndex = 5;
            ShowPasswordCheckBox.Text = "S&how Password";
            ShowPasswordCheckBox.UseVisualStyleBackColor = true;
            ShowPasswordCheckBox.CheckedChanged += new System.EventHandler(this.CheckBox_CheckChanged);
            // 
            // PfxPasswordLabel
            // 
            PfxPasswordLabel.Location = new System.Drawing.Point(6, 50);
            PfxPasswordLabel.Name = "PfxPasswordLabel";
            PfxPasswordLabel.Size = new System.Drawing.Size(120, 13);
            PfxPasswordLabel.TabIndex = 3;
            PfxPasswordLabel.Text = "&Password (Optional):";
            // 
            // PfxFilePathText
            // 
            this.PfxFilePathText.Anchor = (((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right));
            this.PfxFilePathText.Location = new System.Drawing.Point(132, 18);
            this.PfxFilePathText.Name = "PfxFilePathText";
            this.PfxFilePathText.Size = new System.Drawing.Size(328, 20);
            this.PfxFilePathText.TabIndex = 1;
            this.PfxFilePathText.TextChanged += new System.EventHandler(this.InputPFXData);
            // 
            // PfxPasswordText
            // 
            PfxPasswordText.Location = new System.Drawing.Point(132, 47);
            PfxPasswordText.Name = "PfxPasswordText";
            PfxPasswordText.Size = new System.Drawing.Size(328, 20);
            PfxPasswordText.TabIndex = 4;
            PfxPasswordText.UseSystemPasswordChar = true;
            // 
            // PfxOpenButton
            // 
            PfxOpenButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            PfxOpenButton.Location = new System.Drawing.Point(466, 16);
            PfxOpenButton.Name = "PfxOpenButton";
            PfxOpenButton.Size = new System.Drawing.Size(75, 23);
            PfxOpenButton.TabIndex = 2;
            PfxOpenButton.Text = "Op&en";
            PfxOpenButton.Click += new System.EventHandler(this.BrowseFile);
            // 
            // PfxFileLabel
            // 
            PfxFileLabel.Location = new System.Drawing.Point(6, 21);
            PfxFileLabel.Name = "PfxFileLabel";
            PfxFileLabel.Size = new System.Drawing.Size(120, 13);
            PfxFileLabel.TabIndex = 0;
            PfxFileLabel.Text = "PFX &File Location:";
            // 
            // PemTab
            // 
            PemTab.Controls.Add(this.PemFileGroup);
            PemTab.Controls.Add(PemKeyGroup);
            PemTab.Location = new System.Drawing.Point(4, 22);
            PemTab.Name = "PemTab";
            PemTab.Size = new System.Drawing.Size(580, 290);
            PemTab.TabIndex = 3;
            PemTab.Text = "PEM";
            // 
            // PemFileGroup
            // 
            this.PemFileGroup.Anchor = (((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right));
            this.PemFileGroup.Controls.Add(this.PemPasswordLabel);
            this.PemFileGroup.Controls.Add(this.PemPasswordText);
            this.PemFileGroup.Controls.Add(PemFileLabel);
            this.PemFileGroup.Controls.Add(this.PemOpenButton);
            this.PemFileGroup.Controls.Add(PemFileText);
            this.PemFileGroup.Controls.Add(PemBrowseButton);
            this.PemFileGroup.Location = new System.Drawing.Point(3, 3);
            this.PemFileGroup.Name = "PemFileGroup";
            this.PemFileGroup.Size = new System.Drawing.Size(574, 74);
            this.PemFileGroup.TabIndex = 0;
            this.PemFileGroup.TabStop = false;
            this.PemFileGroup.Text = "PEM File";
            // 
            // PemPasswordLabel
            // 
            this.PemPasswordLabel.Location = new System.Drawing.Point(6, 50);
            this.PemPasswordLabel.Name = "PemPasswordLabel";
            this.PemPasswordLabel.Size = new System.Drawing.Size(120, 13);
            this.PemPasswordLabel.TabIndex = 3;
            this.PemPasswordLabel.Text = "&Password (Optional):";
            // 
            // PemPasswordText
            // 
            this.PemPasswordText.Location = new System.Drawing.Point(132, 47);
            this.PemPasswordText.Name = "PemPasswordText";
            this.PemPasswordText.Size = new System.Drawing.Size(200, 20);
            this.PemPasswordText.TabIndex = 4;
            this.PemPasswordText.UseSystemPasswordChar = true;
            // 
            // PemFileLabel
            // 
            PemFileLabel.Location = new System.Drawing.Point(6, 21);
            PemFileLabel.Name = "PemFileLabel";
            PemFileLabel.Size = new System.Drawing.Size(120, 13);
            PemFileLabel.TabIndex = 0;
            PemFileLabel.Text = "PEM &File Location:";
            // 
            // PemOpenButton
            // 
            this.PemOpenButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.PemOpenButton.Location = new System.Drawing.Point(493, 45);
            this.PemOpenButton.Name = "PemOpenButton";
            this.PemOpenButton.Size = new System.Drawing.Size(75, 23);
            this.PemOpenButton.TabIndex = 5;
            this.PemOpenButton.Text = "Op&en";
            this.PemOpenButton.Click += new System.EventHandler(this.OpenFile);
            // 
            // PemFileText
            // 
            PemFileText.Anchor = (((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right));
            PemFileText.Location = new System.Drawing.Point(132, 18);
            PemFileText.Name = "PemFileText";
            PemFileText.Size = new System.Drawing.Size(355, 20);
            PemFileText.TabIndex = 1;
            PemFileText.TextChanged += new System.EventHandler(this.InputPEMData);
            // 
            // PemBrowseButton
            // 
            PemBrowseButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            PemBrowseButton.Location = new System.Drawing.Point(493, 16);
            PemBrowseButton.Name = "PemBrowseButton";
            PemBrowseButton.Size = new System.Drawing.Size(75, 23);
            PemBrowseButton.TabIndex = 2;
            PemBrowseButton.Text = "&Browse...";
            PemBrowseButton.Click += new System.EventHandler(this.BrowseFile);
            // 
            // PemKeyGroup
            // 
            PemKeyGroup.Anchor = (((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right);
            PemKeyGroup.Controls.Add(this.PemKeyText);
            PemKeyGroup.Location = new System.Drawing.Point(3, 83);
            PemKeyGroup.Name = "PemKeyGroup";
            PemKeyGroup.Size = new System.Drawing.Size(574, 204);
            PemKeyGroup.TabIndex = 1;
            PemKeyGroup.TabStop = false;
            PemKeyGroup.Text = "PEM-Encoded Key";
            // 
            // PemKeyText
            // 
            this.PemKeyText.Anchor = (((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right);
            this.PemKeyText.Font = new System.Drawing.Font("Courier New", 8.25F);
            this.PemKeyText.Location = new System.Drawing.Point(6, 19);
            this.PemKeyText.Multiline = true;
            this.PemKeyText.Name = "PemKeyText";
            this.PemKeyText.ScrollBars = System.Windows.Forms.ScrollBars.Both;
            this.PemKeyText.Size = new System.Drawing.Size(562, 179);
            this.PemKeyText.TabIndex = 0;
            // 
            // PpkTab
            // 
            PpkTab.Controls.Add(this.PpkFileGroup);
            PpkTab.Controls.Add(this.PpkKeyGroup);
            PpkTab.Location = new System.Drawing.Point(4, 22);
            PpkTab.Name = "PpkTab";
            PpkTab.Size = new System.Drawing.Size(580, 290);
            PpkTab.TabIndex = 3;
            PpkTab.Text = "PPK";
            // 
            // PpkFileGroup
            // 
            this.PpkFileGroup.Anchor = (((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right));
            this.PpkFileGroup.Controls.Add(PpkPasswordLabel);
            this.PpkFileGroup.Controls.Add(PpkPasswordText);
            this.PpkFileGroup.Controls.Add(this.PpkFileLabel);
            this.PpkFileGroup.Controls.Add(this.PpkOpenButton);
            this.PpkFileGroup.Controls.Add(PpkFileText);
            this.PpkFileGroup.Controls.Add(this.PpkBrowseButton);
            this.PpkFileGroup.Location = new System.Drawing.Point(3, 3);
            this.PpkFileGroup.Name = "PpkFileGroup";
            this.PpkFileGroup.Size = new System.Drawing.Size(574, 74);
            this.PpkFileGroup.TabIndex = 0;
            this.PpkFileGroup.TabStop = false;
            this.PpkFileGroup.Text = "PPK File";
            // 
            // PpkPasswordLabel
            // 
            PpkPasswordLabel.Location = new System.Drawing.Point(6, 50);
            PpkPasswordLabel.Name = "PpkPasswordLabel";
            PpkPasswordLabel.Size = new System.Drawing.Size(120, 13);
            PpkPasswordLabel.TabIndex = 3;
            PpkPasswordLabel.Text = "&Password (Optional):";
            // 
            // PpkPasswordText
            // 
            PpkPasswordText.Location = new System.Drawing.Point(132, 47);
            PpkPasswordText.Name = "PpkPasswordText";
            PpkPasswordText.Size = new System.Drawing.Size(200, 20);
            PpkPasswordText.TabIndex = 4;
            PpkPasswordText.UseSystemPasswordChar = true;
            // 
            // PpkFileLabel
            // 
            this.PpkFileLabel.Location = new System.Drawing.Point(6, 21);
            this.PpkFileLabel.Name = "PpkFileLabel";
            this.PpkFileLabel.Size = new System.Drawing.Size(120, 13);
            this.PpkFileLabel.TabIndex = 0;
            this.PpkFileLabel.Text = "PPK &File Location:";
            // 
            // PpkOpenButton
            // 
            this.PpkOpenButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.PpkOpenButton.Location = new System.Drawing.Point(493, 45);
            this.PpkOpenButton.Name = "PpkOpenButton";
            this.PpkOpenButton.Size = new System.Drawing.Size(75, 23);
            this.PpkOpenButton.TabIndex = 5;
            this.PpkOpenButton.Text = "Op&en";
            this.PpkOpenButton.Click += new System.EventHandler(this.OpenFile);
            // 
            // PpkFileText
            // 
            PpkFileText.Anchor = (((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right));
            PpkFileText.Location = new System.Drawing.Point(132, 18);
            PpkFileText.Name = "PpkFileText";
            PpkFileText.Size = new System.Drawing.Size(355, 20);
            PpkFileText.TabIndex = 1;
            PpkFileText.TextChanged += new System.EventHandler(this.InputPPKData);
            // 
            // PpkBrowseButton
            // 
            this.PpkBrowseButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.PpkBrowseButton.Location = new System.Drawing.Point(493, 16);
            this.PpkBrowseButton.Name = "PpkBrowseButton";
            this.PpkBrowseButton.Size = new System.Drawing.Size(75, 23);
            this.PpkBrowseButton.TabIndex = 2;
            this.PpkBrowseButton.Text = "&Browse...";
            this.PpkBrowseButton.Click += new System.EventHandler(this.BrowseFile);
            // 
            // PpkKeyGroup
            // 
            this.PpkKeyGroup.Anchor = (((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right);
            this.PpkKeyGroup.Controls.Add(PpkKeyText);
            this.PpkKeyGroup.Location = new System.Drawing.Point(3, 83);
            this.PpkKeyGroup.Name = "PpkKeyGroup";
            this.PpkKeyGroup.Size = new System.Drawing.Size(574, 204);
            this.PpkKeyGroup.TabIndex = 1;
            this.PpkKeyGroup.TabStop = false;
            this.PpkKeyGroup.Text = "PEM-Encoded Key";
            // 
            // PpkKeyText
            // 
            PpkKeyText.Anchor = (((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right);
            PpkKeyText.Font = new System.Drawing.Font("Courier New", 8.25F);
            PpkKeyText.Location = new System.Drawing.Point(6, 19);
            PpkKeyText.Multiline = true;
            PpkKeyText.Name = "PpkKeyText";
            PpkKeyText.ScrollBars = System.Windows.Forms.ScrollBars.Both;
            PpkKeyText.Size = new System.Drawing.Size(562, 179);
            PpkKeyText.TabIndex = 0;
            // 
            // PublicKeyTab
            // 
            PublicKeyTab.Controls.Add(this.PublicKeyDataGroup);
            PublicKeyTab.Controls.Add(this.PublicKeyGroup);
            PublicKeyTab.Location = new System.Drawing.Point(4, 22);
            PublicKeyTab.Name = "PublicKeyTab";
            PublicKeyTab.Size = new System.Drawing.Size(580, 290);
            PublicKeyTab.TabIndex = 4;
            PublicKeyTab.Text = "Public Key / Certificate";
            // 
            // PublicKeyDataGroup
            // 
            this.PublicKeyDataGroup.Anchor = (((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right);
            this.PublicKeyDataGroup.Controls.Add(PublicKeyDataText);
            this.PublicKeyDataGroup.Location = new System.Drawing.Point(3, 55);
            this.PublicKeyDataGroup.Name = "PublicKeyDataGroup";
            this.PublicKeyDataGroup.Size = new System.Drawing.Size(574, 232);
            this.PublicKeyDataGroup.TabIndex = 1;
            this.PublicKeyDataGroup.TabStop = false;
            this.PublicKeyDataGroup.Text = "Public Key Data";
            // 
            // PublicKeyDataText
            // 
            PublicKeyDataText.Anchor = (((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right);
            PublicKeyDataText.Font = new System.Drawing.Font("Courier New", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            PublicKeyDataText.Location = new System.Drawing.Point(6, 19);
            PublicKeyDataText.Multiline = true;
            PublicKeyDataText.Name = "PublicKeyDataText";
            PublicKeyDataText.ScrollBars = System.Windows.Forms.ScrollBars.Both;
            PublicKeyDataText.Size = new System.Drawing.Size(562, 207);
            PublicKeyDataText.TabIndex = 0;
            PublicKeyDataText.ModifiedChanged += new System.EventHandler(this.InputPublicKeyData);
            // 
            // PublicKeyGroup
            // 
            this.PublicKeyGroup.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.PublicKeyGroup.Controls.Add(this.PublicKeyOpenButton);
            this.PublicKeyGroup.Controls.Add(PublicKeyFileText);
            this.PublicKeyGroup.Controls.Add(PublicKeyBrowseButton);
            this.PublicKeyGroup.Location = new System.Drawing.Point(3, 3);
            this.PublicKeyGroup.Name = "PublicKeyGroup";
            this.PublicKeyGroup.Size = new System.Drawing.Size(574, 46);
            this.PublicKeyGroup.TabIndex = 0;
            this.PublicKeyGroup.TabStop = false;
            this.PublicKeyGroup.Text = "Public Key";
            // 
            // PublicKeyOpenButton
            // 
            this.PublicKeyOpenButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.PublicKeyOpenButton.Location = new System.Drawing.Point(493, 17);
            this.PublicKeyOpenButton.Name = "PublicKeyOpenButton";
            this.PublicKeyOpenButton.Size = new System.Drawing.Size(75, 23);
            this.PublicKeyOpenButton.TabIndex = 2;
            this.PublicKeyOpenButton.Text = "Op&en";
            this.PublicKeyOpenButton.Click += new System.EventHandler(this.OpenFile);
            // 
            // PublicKeyFileText
            // 
            PublicKeyFileText.Anchor = (((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right));
            PublicKeyFileText.Location = new System.Drawing.Point(6, 19);
            PublicKeyFileText.Name = "PublicKeyFileText";
            PublicKeyFileText.Size = new System.Drawing.Size(400, 20);
            PublicKeyFileText.TabIndex = 0;
            // 
            // PublicKeyBrowseButton
            // 
            PublicKeyBrowseButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            PublicKeyBrowseButton.Location = new System.Drawing.Point(412, 17);
            PublicKeyBrowseButton.Name = "PublicKeyBrowseButton";
            PublicKeyBrowseButton.Size = new System.Drawing.Size(75, 23);
            PublicKeyBrowseButton.TabIndex = 1;
            PublicKeyBrowseButton.Text = "&Browse...";
            PublicKeyBrowseButton.Click += new System.EventHandler(this.BrowseFile);
            // 
            // SshPublicKeyTab
            // 
            SshPublicKeyTab.Controls.Add(SshKeyGroup);
            SshPublicKeyTab.Controls.Add(this.SshKeyDataGroup);
            SshPublicKeyTab.Location = new System.Drawing.Point(4, 22);
            SshPublicKeyTab.Name = "SshPublicKeyTab";
            SshPublicKeyTab.Size = new System.Drawing.Size(580, 290);
            SshPublicKeyTab.TabIndex = 5;
            SshPublicKeyTab.Text = "SSH Public Key";
            // 
            // SshKeyGroup
            // 
            SshKeyGroup.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            SshKeyGroup.Controls.Add(SshOpenButton);
            SshKeyGroup.Controls.Add(SshFileText);
            SshKeyGroup.Controls.Add(SshBrowseButton);
            SshKeyGroup.Location = new System.Drawing.Point(3, 3);
            SshKeyGroup.Name = "SshKeyGroup";
            SshKeyGroup.Size = new System.Drawing.Size(574, 46);
            SshKeyGroup.TabIndex = 0;
            SshKeyGroup.TabStop = false;
            SshKeyGroup.Text = "SSH Public Key";
            // 
            // SshOpenButton
            // 
            SshOpenButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            SshOpenButton.Location = new System.Drawing.Point(493, 17);
            SshOpenButton.Name = "SshOpenButton";
            SshOpenButton.Size = new System.Drawing.Size(75, 23);
            SshOpenButton.TabIndex = 2;
            SshOpenButton.Text = "Op&en";
            SshOpenButton.Click += new System.EventHandler(this.OpenFile);
            // 
            // SshFileText
            // 
            SshFileText.Anchor = (((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right));
            SshFileText.Location = new System.Drawing.Point(6, 19);
            SshFileText.Name = "SshFileText";
            SshFileText.Size = new System.Drawing.Size(400, 20);
            SshFileText.TabIndex = 0;
            // 
            // SshBrowseButton
            // 
            SshBrowseButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            SshBrowseButton.Location = new System.Drawing.Point(412, 17);
            SshBrowseButton.Name = "SshBrowseButton";
            SshBrowseButton.Size = new System.Drawing.Size(75, 23);
            SshBrowseButton.TabIndex = 1;
            SshBrowseButton.Text = "&Browse...";
            SshBrowseButton.Click += new System.EventHandler(this.BrowseFile);
            // 
            // SshKeyDataGroup
            // 
            this.SshKeyDataGroup.Anchor = (((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right);
            this.SshKeyDataGroup.Controls.Add(SshKeyDataText);
            this.SshKeyDataGroup.Location = new System.Drawing.Point(3, 55);
            this.SshKeyDataGroup.Name = "SshKeyDataGroup";
            this.SshKeyDataGroup.Size = new System.Drawing.Size(574, 232);
            this.SshKeyDataGroup.TabIndex = 1;
            this.SshKeyDataGroup.TabStop = false;
            this.SshKeyDataGroup.Text = "SSH Public Key Data";
            // 
            // SshKeyDataText
            // 
            SshKeyDataText.Anchor = (((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right);
            SshKeyDataText.Font = new System.Drawing.Font("Courier New", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            SshKeyDataText.Location = new System.Drawing.Point(6, 19);
            SshKeyDataText.Multiline = true;
            SshKeyDataText.Name = "SshKeyDataText";
            SshKeyDataText.ScrollBars = System.Windows.Forms.ScrollBars.Both;
            SshKeyDataText.Size = new System.Drawing.Size(562, 207);
            SshKeyDataText.TabIndex = 0;
            SshKeyDataText.ModifiedChanged += new System.EventHandler(this.InputSSHData);
            // 
            // KeyFileTab
            // 
            KeyFileTab.Controls.Add(KeyFileGroup);
            KeyFileTab.Controls.Add(KeyDataGroup);
            KeyFileTab.Location = new System.Drawing.Point(4, 22);
            KeyFileTab.Name = "KeyFileTab";
            KeyFileTab.Size = new System.Drawing.Size(580, 290);
            KeyFileTab.TabIndex = 6;
            KeyFileTab.Text = "Key File";
            // 
            // KeyFileGroup
            // 
            KeyFileGroup.Anchor = (((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right));
            KeyFileGroup.Controls.Add(KeyFileDescriptionLabel);
            KeyFileGroup.Controls.Add(KeyPasswordLabel);
            KeyFileGroup.Controls.Add(KeyPasswordText);
            KeyFileGroup.Controls.Add(KeyFileLabel);
            KeyFileGroup.Controls.Add(KeyOpenButton);
            KeyFileGroup.Controls.Add(KeyFileText);
            KeyFileGroup.Controls.Add(KeyBrowseButton);
            KeyFileGroup.Location = new System.Drawing.Point(3, 3);
            KeyFileGroup.Name = "KeyFileGroup";
            KeyFileGroup.Size = new System.Drawing.Size(574, 105);
            KeyFileGroup.TabIndex = 0;
            KeyFileGroup.TabStop = false;
            KeyFileGroup.Text = "Key File";
            // 
            // KeyFileDescriptionLabel
            // 
            KeyFileDescriptionLabel.Anchor = (((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right));
            KeyFileDescriptionLabel.ForeColor = System.Drawing.SystemColors.ControlText;
            KeyFileDescriptionLabel.Location = new System.Drawing.Point(6, 16);
            KeyFileDescriptionLabel.Name = "KeyFileDescriptionLabel";
            KeyFileDescriptionLabel.Size = new System.Drawing.Size(562, 26);
            KeyFileDescriptionLabel.TabIndex = 6;
            KeyFileDescriptionLabel.Text = "Use the Browse button below to select a private key file. Key files of all standa" +
                "rd formats are supported including: PFX, PPK, OpenSSH, PEM, etc. After selecting" +
                " a file enter the password (if any) and press Open to load the key.";
            // 
            // KeyPasswordLabel
            // 
            KeyPasswordLabel.Location = new System.Drawing.Point(6, 80);
            KeyPasswordLabel.Name = "KeyPasswordLabel";
            KeyPasswordLabel.Size = new System.Drawing.Size(120, 13);
            KeyPasswordLabel.TabIndex = 3;
            KeyPasswordLabel.Text = "&Password (Optional):";
            // 
            // KeyPasswordText
            // 
            KeyPasswordText.Location = new System.Drawing.Point(132, 77);
            KeyPasswordText.Name = "KeyPasswordText";
            KeyPasswordText.Size = new System.Drawing.Size(200, 20);
            KeyPasswordText.TabIndex = 2;
            KeyPasswordText.UseSystemPasswordChar = true;
            // 
            // KeyFileLabel
            // 
            KeyFileLabel.Location = new System.Drawing.Point(6, 51);
            KeyFileLabel.Name = "KeyFileLabel";
            KeyFileLabel.Size = new System.Drawing.Size(120, 13);
            KeyFileLabel.TabIndex = 0;
            KeyFileLabel.Text = "&File Location:";
            // 
            // KeyOpenButton
            // 
            KeyOpenButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            KeyOpenButton.Location = new System.Drawing.Point(493, 75);
            KeyOpenButton.Name = "KeyOpenButton";
            KeyOpenButton.Size = new System.Drawing.Size(75, 23);
            KeyOpenButton.TabIndex = 3;
            KeyOpenButton.Text = "Op&en";
            KeyOpenButton.Click += new System.EventHandler(this.OpenFile);
            // 
            // KeyFileText
            // 
            KeyFileText.Anchor = (((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right));
            KeyFileText.Location = new System.Drawing.Point(132, 48);
            KeyFileText.Name = "KeyFileText";
            KeyFileText.Size = new System.Drawing.Size(355, 20);
            KeyFileText.TabIndex = 0;
            KeyFileText.TextChanged += new System.EventHandler(this.TextChanged_KeyFile);
            // 
            // KeyBrowseButton
            // 
            KeyBrowseButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            KeyBrowseButton.Location = new System.Drawing.Point(493, 46);
            KeyBrowseButton.Name = "KeyBrowseButton";
            KeyBrowseButton.Size = new System.Drawing.Size(75, 23);
            KeyBrowseButton.TabIndex = 1;
            KeyBrowseButton.Text = "&Browse...";
            KeyBrowseButton.Click += new System.EventHandler(this.BrowseFile);
            // 
            // KeyDataGroup
            // 
            KeyDataGroup.Anchor = (((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right);
            KeyDataGroup.Controls.Add(KeyFormatLabel);
            KeyDataGroup.Controls.Add(KeyFormatText);
            KeyDataGroup.Controls.Add(KeyDetailsText);
            KeyDataGroup.Location = new System.Drawing.Point(3, 114);
            KeyDataGroup.Name = "KeyDataGroup";
            KeyDataGroup.Size = new System.Drawing.Size(574, 173);
            KeyDataGroup.TabIndex = 1;
            KeyDataGroup.TabStop = false;
            KeyDataGroup.Text = "Key Data";
            // 
            // KeyFormatLabel
            // 
            KeyFormatLabel.Location = new System.Drawing.Point(6, 16);
            KeyFormatLabel.Name = "KeyFormatLabel";
            KeyFormatLabel.Size = new System.Drawing.Size(120, 13);
            KeyFormatLabel.TabIndex = 1;
            KeyFormatLabel.Text = "Key Format :";
            // 
            // KeyFormatText
            // 
            KeyFormatText.Location = new System.Drawing.Point(132, 13);
            KeyFormatText.Name = "KeyFormatText";
            KeyFormatText.ReadOnly = true;
            KeyFormatText.Size = new System.Drawing.Size(200, 20);
            KeyFormatText.TabIndex = 2;
            // 
            // KeyDetailsText
            // 
            KeyDetailsText.Anchor = (((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right);
            KeyDetailsText.Font = new System.Drawing.Font("Courier New", 8.25F);
            KeyDetailsText.Location = new System.Drawing.Point(6, 39);
            KeyDetailsText.Multiline = true;
            KeyDetailsText.Name = "KeyDetailsText";
            KeyDetailsText.ScrollBars = System.Windows.Forms.ScrollBars.Both;
            KeyDetailsText.Size = new System.Drawing.Size(562, 128);
            KeyDetailsText.TabIndex = 4;
            // 
            // CertificateSelectorForm
            // 
            this.AcceptButton = OkButton;
            this.CancelButton = BtnCancel;
            this.ClientSize = new System.Drawing.Size(612, 369);
            this.Controls.Add(this.MainTabs);
            this.Controls.Add(OkButton);
            this.Controls.Add(ClearButton);
            this.Controls.Add(BtnCancel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Name = "CertificateSelectorForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Select a Public Key or Certificate";
            this.MainTabs.ResumeLayout(false);
            SystemStoreTab.ResumeLayout(false);
            this.SystemCertificatesGroup.ResumeLayout(false);
            SystemStoreGroup.ResumeLayout(false);
            UserStoreTab.ResumeLayout(false);
            this.UserAccountGroup.ResumeLayout(false);
            UserCertificatesGroup.ResumeLayout(false);
            UserStoreGroup.ResumeLayout(false);
            PfxTab.ResumeLayout(false);
            this.PfxCertificatesGroup.ResumeLayout(false);
            this.PfxFileGroup.ResumeLayout(false);
            this.PfxFileGroup.PerformLayout();
            PemTab.ResumeLayout(false);
            this.PemFileGroup.ResumeLayout(false);
            this.PemFileGroup.PerformLayout();
            PemKeyGroup.ResumeLayout(false);
            PemKeyGroup.PerformLayout();
            PpkTab.ResumeLayout(false);
            this.PpkFileGroup.ResumeLayout(false);
            this.PpkFileGroup.PerformLayout();
            this.PpkKeyGroup.ResumeLayout(false);
            this.PpkKeyGroup.PerformLayout();
            PublicKeyTab.ResumeLayout(false);
            this.PublicKeyDataGroup.ResumeLayout(false);
            this.PublicKeyDataGroup.PerformLayout();
            this.PublicKeyGroup.ResumeLayout(false);
            this.PublicKeyGroup.PerformLayout();
            SshPublicKeyTab.ResumeLayout(false);
            SshKeyGroup.ResumeLayout(false);
            SshKeyGroup.PerformLayout();
            this.SshKeyDataGroup.ResumeLayout(false);
            this.SshKeyDataGroup.PerformLayout();
            KeyFileTab.ResumeLayout(false);
            KeyFileGroup.ResumeLayout(false);
            KeyFileGroup.PerformLayout();
            KeyDataGroup.ResumeLayout(false);
            KeyDataGroup.PerformLayout();
            this.ResumeLayout(false);

        }

        /// <summary>
        /// Empties the three list selections and the four path boxes. Each path box whose text
        /// actually changes raises its TextChanged reset handler, which also clears that tab's
        /// password and key text, and for PFX the certificate list.
        /// </summary>
        private void ClearCert(object sender, System.EventArgs e) {
            this.SystemCertificatesList.SelectedItems.Clear();
            UserCertificatesList.SelectedItems.Clear();
            this.PfxCertificatesList.SelectedItems.Clear();

            this.PfxFilePathText.Text =
            this.PemFileText.Text = 
            this.PpkFileText.Text = 
            this.KeyFileText.Text = "";
			// Drops the selection so SelectedEntry returns null.
			certificate = null;
            ClearButton.Enabled = false;
        }

        /// <summary>
        /// Also raised by MainTabs.SelectedIndexChanged. It disables OK on every tab change, but
        /// only the two store tabs reload anything: system stores (type 1), or user info plus user
        /// stores (type 0).
        /// </summary>
        private void RefreshSelectedTab(object sender, System.EventArgs e) {
            // Skips listing while the form is hosted in the Windows Forms designer.
            if (this.DesignMode) {
                return;
            }
            OkButton.Enabled = false;
            if (this.MainTabs.SelectedTab == SystemStoreTab) {
                SelectStore(1, SystemStoreCombo);
            } else if (this.MainTabs.SelectedTab == UserStoreTab) {
                RefreshUserInfo();
            }
        }

        void ICertificateSink.i(byte[] bData, string strIssName, string strSerNum, string strDate, int nFirst, int nSecond) {
        }

        /// <summary>
        /// Sink callback for each certificate the session lists. The new entry keeps the session's
        /// current store type, store and password together with the data, which is what lets
        /// ApplySelectedEntry later reopen the right tab and store for it.
        /// </summary>
        void ICertificateSink.CertificateListed(byte[] bData, string strIssName, string strSerNum, string strDate, bool hasPrivateKey) {
            // In private-key mode, certificates without a private key never reach entries, so they
            // never appear in any list.
            if (privateKeyOnly && !hasPrivateKey) {
                return;
            }
            entries.Add(new CertificateEntry(session.GetStoreType(), session.GetStore(), session.GetStorePassword(), bData));
        }

        void ICertificateSink.i(string strFirst, int nFirst, string strSecond, int nSecond) {
        }

        void ICertificateSink.i(int nCode, string strText) {
        }

        /// <summary>
        /// Sink callback for each store name; SelectStore copies these into its combo box.
        /// </summary>
        void ICertificateSink.StoreListed(string storeName) {
            this.storeNames.Add(storeName);
        }

        void ICertificateSink.i(int nCode, string strFirst, string strSecond) {
        }

        /// <summary>
        /// Null after ClearCert, or when nothing has been picked yet.
        /// </summary>
        protected CertificateEntry SelectedEntry() {
            return certificate;
        }

        /// <summary>
        /// Restores an earlier entry in three steps: the first switch picks a tab from the store
        /// type, RefreshSelectedTab reloads the store lists, and the second switch reselects or
        /// reloads the entry. A null value shows the system store tab. A store type missing from
        /// both switches, such as 99 from the key-file path, leaves the current tab as it is but
        /// still refreshes it. Any exception is shown in a message box instead of being thrown.
        /// </summary>
        protected void ApplySelectedEntry(CertificateEntry value) {
            try {
                if (value != null) {
                    switch (value.GetStoreType()) {
                        case 0:
                            this.MainTabs.SelectedTab = UserStoreTab;
                            break;
                        case 1:
                            this.MainTabs.SelectedTab = SystemStoreTab;
                            break;
                        case 2:
                            this.MainTabs.SelectedTab = PfxTab;
                            break;
                        case 6:
                            this.MainTabs.SelectedTab = PemTab;
                            break;
                        case 14:
                            this.MainTabs.SelectedTab = PpkTab;
                            break;
                        case 8:
                        case 9:
                            this.MainTabs.SelectedTab = PublicKeyTab;
                            break;
                        case 10:
                        case 13:
                            this.MainTabs.SelectedTab = SshPublicKeyTab;
                            break;
                    }
                } else {
                    this.MainTabs.SelectedTab = SystemStoreTab;
                }
                // Called directly because setting SelectedTab to the tab already shown raises no
                // SelectedIndexChanged, and the store lists must be filled before SelectStoreItem
                // searches them.
                this.RefreshSelectedTab(null, null);
                if (value != null) {
                    switch (value.GetStoreType()) {
                        case 0:
                            this.SelectStoreItem(UserCertificatesList, value);
                            break;
                        case 1:
                            this.SelectStoreItem(this.SystemCertificatesList, value);
                            break;
                        case 2:
                            // The store bytes hold the PFX path as UTF-8. The path is written
                            // before the password because setting it raises InputPFXData, which
                            // would clear a password set earlier.
                            this.PfxFilePathText.Text = ByteSegmentHelper.Utf8ToString(value.GetStore());
                            PfxPasswordText.Text = value.GetStorePassword();
                            // Points the session at the file, lists its certificates, then
                            // reselects the saved entry by subject.
                            this.HandleSelectedPFX(2, this.PfxFilePathText.Text, PfxPasswordText.Text);
                            this.RefreshCertList(this.PfxCertificatesList);
                            this.SelectStoreItem(this.PfxCertificatesList, value);
                            break;
                        case 6:
                            this.LoadPEM(value);
                            break;
                        case 14:
                            this.LoadPPK(value);
                            break;
                        case 8:
                        case 9:
                            this.LoadPublicKeyCert(value);
                            break;
                        case 10:
                        case 13:
                            this.LoadSSHPubKey(value);
                            break;
                    }

                }
            } catch (System.Exception ex) {
                MessageBox.Show(this, ex.Message, "Error Reloading Certificate", MessageBoxButtons.OK, MessageBoxIcon.Hand);
            }
        }

        private void RefreshUserInfo() {
            string strDomain = System.Environment.UserDomainName;
            string strUser = System.Environment.UserName;
            if (strDomain.Length > 0) {
                this.CurrentUserLabel.Text = strDomain + @"\" + strUser;
            } else {
                this.CurrentUserLabel.Text = strUser;
            }
            this.SelectStore(0, UserStoreCombo);
        }

        /// <summary>
        /// Clears the combo and storeNames, sets the session's store type, and lists stores; only
        /// types 0 and 1 trigger a listing, so any other type leaves the combo empty. Names arrive
        /// through StoreListed. Selecting index 0 raises the combo's SelectedIndexChanged, which
        /// loads that store's certificates through ChangeUserStore or ChangeSystemStore. With no
        /// stores nothing is selected, and the certificate list keeps its old rows.
        /// </summary>
        private void SelectStore(int nStoreType, System.Windows.Forms.ComboBox cb) {
            this.storeNames.Clear();
            cb.Items.Clear();
            session.SetStoreType(nStoreType);

            switch (nStoreType) {
                case 0:
                    this.session.ListUserStores();
                    break;
                case 1:
                    session.ListSystemStores();
                    break;
            }

            foreach (string it in storeNames) {
                cb.Items.Add(it);
            }

            if (cb.Items.Count > 0) {
                cb.SelectedIndex = 0;
            }
            this.storeNames.Clear();
        }

        /// <summary>
        /// Used for every store type despite its name. It sets the type, password and store (the
        /// name or path as UTF-8 bytes) on the session, which RefreshCertList and CertificateListed
        /// then rely on. Nothing is listed here.
        /// </summary>
        private void HandleSelectedPFX(int cmd, string file, string pass) {
            session.SetStoreType(cmd);
            session.SetStorePassword(pass);
            session.SetStore(ByteSegmentHelper.StringToUtf8(file));
        }

        private void ChangeUserStore(object sender, System.EventArgs e) {
            // The selected combo item is the store name; user stores are opened with an empty
            // password.
            this.HandleSelectedPFX(0, (string)((System.Windows.Forms.ComboBox)sender).SelectedItem, "");
            this.RefreshCertList(this.UserCertificatesList);
        }

        private void ChangeSystemStore(object sender, System.EventArgs e) {
            // System-store counterpart of ChangeUserStore, using store type 1.
            this.HandleSelectedPFX(1, (string)((System.Windows.Forms.ComboBox)sender).SelectedItem, "");
            this.RefreshCertList(this.SystemCertificatesList);
        }

        /// <summary>
        /// Reloads lv from the session. Clearing entries first means only what CertificateListed
        /// adds during ListCertificates is shown. Each row holds subject, issuer, short expiration
        /// date and thumbprint, and keeps its entry in Tag for SelectCert and SelectStoreItem. The
        /// first row is then selected, which also sets certificate and enables OK and Clear, so a
        /// non-empty store always opens with a selection.
        /// </summary>
        private void RefreshCertList(System.Windows.Forms.ListView lv) {
            lv.Items.Clear();
            lv.Focus();
            this.entries.Clear();

            session.ListCertificates();

            foreach (CertificateEntry cert in this.entries) {
                System.Windows.Forms.ListViewItem item = new System.Windows.Forms.ListViewItem();
                item.Text = cert.GetSubject();
                item.SubItems.Add(cert.GetIssuer());
                item.SubItems.Add(ToShortDate(cert.GetExpirationDate()));
                item.SubItems.Add(cert.GetThumbprint());
                item.Tag = cert;
                lv.Items.Add(item);
            }
            // Cleared again so no entries linger until the next listing.
            entries.Clear();

            if (lv.Items.Count > 0) {
                this.SelectStoreItem(lv, (CertificateEntry)lv.Items[0].Tag);
            }
        }

		/// <summary>
		/// Click handler for the three lists. MultiSelect is off, so SelectedItems[0] is the one
		/// selected row, and with no selection the handler returns without changes. The entry is
		/// handed to the session and becomes the current selection.
		/// </summary>
		private void SelectCert(object sender, System.EventArgs e) {
			System.Windows.Forms.ListView lv = sender as System.Windows.Forms.ListView;
			if (lv == null || lv.SelectedItems.Count <= 0) {
				return;
			}

			certificate = (CertificateEntry)lv.SelectedItems[0].Tag;
			session.SelectCertificate(certificate);
			ClearButton.Enabled = OkButton.Enabled = true;
		}

		/// <summary>
		/// Clears lv's selection, then selects each row whose subject matches cert's subject under
		/// ByteSegmentHelper.EqualsOrdinal. Matching uses the subject only, so when several rows
		/// share a subject, certificate ends as the last match. With no match, the selection stays
		/// empty and certificate is unchanged. Unlike SelectCert, this does not pass the entry to
		/// session.SelectCertificate.
		/// </summary>
		private void SelectStoreItem(System.Windows.Forms.ListView lv, CertificateEntry cert) {
            lv.SelectedItems.Clear();
            lv.Focus();
            foreach (System.Windows.Forms.ListViewItem item in lv.Items) {
                CertificateEntry itemcert = (CertificateEntry)item.Tag;
                if (ByteSegmentHelper.EqualsOrdinal(cert.GetSubject(), itemcert.GetSubject())) {
                    item.Selected = true;
                    item.Focused = true;
                    certificate = itemcert;
                    ClearButton.Enabled = OkButton.Enabled = true;
                }
            }
        }

		/// <summary>
		/// Dispatches on the clicked button; PemBrowseButton is the only remaining wired sender, so
		/// the final else handles it.
		/// </summary>
		private void BrowseFile(object sender, System.EventArgs e) {
            if (sender == PfxOpenButton) {
                // Setting a new path raises InputPFXData, which resets the password box, so when
                // the chosen path differs from the one shown this first try uses an empty
                // password. If loading or listing throws, SelectPFXFile asks for a password.
                if (this.OpenFile(PfxFilePathText, "PFX Files (*.pfx;*.p12)|*.pfx;*.p12")) {
                    try {
                        this.HandleSelectedPFX(2, this.PfxFilePathText.Text, PfxPasswordText.Text);
                        this.RefreshCertList(this.PfxCertificatesList);
                    } catch (System.Exception) {
                        this.SelectPFXFile();
                    }
                }
            } else if (sender == PublicKeyBrowseButton) {
                this.OpenFile(PublicKeyFileText, "Certificate Files (*.cer;*.der)|*.cer;*.der");
            } else if (sender == SshBrowseButton) {
                this.OpenFile(SshFileText, "SSH Public Key Files (*)|*");
            } else if (sender == this.PpkBrowseButton) {
                this.OpenFile(this.PpkFileText, "PuTTY Private Key Files (*.ppk)|*.ppk");
            } else if (sender == KeyBrowseButton) {
                OpenFile(KeyFileText, "All Files (*.*)|*.*|PFX Files (*.pfx;*.p12)|*.pfx;*.p12|PuTTY Private Key Files (*.ppk)|*.ppk|Private Key Files (*.pem;*.priv)|*.pem;*.priv", false);
            } else {
                // In private-key mode only .pem and .priv are offered; otherwise public-key types
                // come first and .priv is the second choice.
                if (privateKeyOnly) {
                    OpenFile(this.PemFileText, "Private Key Files (*.pem;*.priv)|*.pem;*.priv");
                } else {
                    OpenFile(this.PemFileText, "Public Key Files (*.pem;*.pub)|*.pem;*.pub|Private Key Files (*.priv)|*.priv");
                }
            }
        }

        /// <summary>
        /// Repeats the password prompt until the file lists without an exception or the user
        /// cancels. Each failure is swallowed and simply prompts again. On success the accepted
        /// password is copied into the PFX password box, where no later path change clears it.
        /// </summary>
        private void SelectPFXFile() {
            PfxPasswordDialog pfxPassDlg = new PfxPasswordDialog();
            bool passOk = false;
            while (!passOk) {
                try {
                    if (System.Windows.Forms.DialogResult.OK == pfxPassDlg.ShowDialog(this)) {

                        this.HandleSelectedPFX(2, this.PfxFilePathText.Text, pfxPassDlg.GetPfxPassword());
                        this.RefreshCertList(this.PfxCertificatesList);
                        passOk = true;

                    } else {
                        break; // cancel pressed in file password dialog
                    }
                } catch { passOk = false; }
            }
            if (passOk) PfxPasswordText.Text = pfxPassDlg.GetPfxPassword();
            pfxPassDlg.Dispose(); // cleanup
        }

		private bool OpenFile(System.Windows.Forms.TextBox tb, string filter) {
			return this.OpenFile(tb, filter, true);
		}

        /// <summary>
        /// With setFilter true, an "All Files" choice is appended to filter; with false, filter is
        /// not used and the dialog keeps the Filter it last had. Returns true only when a file was
        /// chosen, after writing its path into tb, which raises that box's TextChanged.
        /// </summary>
        private bool OpenFile(System.Windows.Forms.TextBox tb, string filter, bool setFilter) {
            if (setFilter) this.FileOpenDialog.Filter = filter + "|All Files (*.*)|*.*";
            if (this.FileOpenDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK) {
                tb.Text = this.FileOpenDialog.FileName;
                return true;
            } else return false;
        }

        /// <summary>
        /// Fills the PEM tab from an entry: path, password, key text, then the encoded text on a
        /// new line when it is not empty. The path goes first because its TextChanged handler
        /// InputPEMData resets the password and key boxes. The entry then becomes the current
        /// selection.
        /// </summary>
        private void LoadPEM(CertificateEntry cert) {
			PemFileText.Text = ByteSegmentHelper.Utf8ToString(cert.GetStore());
            this.PemPasswordText.Text = cert.GetStorePassword();
            PemKeyText.Text = cert.GetKeyText();

            string intermedKey = ByteSegmentHelper.Utf8ToString(cert.GetEncoded());
            if (intermedKey.Length > 0) {
                this.PemKeyText.Text += "\r\n" + intermedKey;
            }

            certificate = cert;
            ClearButton.Enabled = OkButton.Enabled = true;
        }

        /// <summary>
        /// PPK counterpart of LoadPEM; InputPPKData is the reset handler that the path-first order
        /// avoids.
        /// </summary>
        private void LoadPPK(CertificateEntry cert) {
			PpkFileText.Text = ByteSegmentHelper.Utf8ToString(cert.GetStore());
            PpkPasswordText.Text = cert.GetStorePassword();
            PpkKeyText.Text = cert.GetKeyText();

            string intermedKey = ByteSegmentHelper.Utf8ToString(cert.GetEncoded());
            if (intermedKey.Length > 0) {
                PpkKeyText.Text += "\r\n" + intermedKey;
            }

            certificate = cert;
            ClearButton.Enabled = OkButton.Enabled = true;
        }

        /// <summary>
        /// Runs on ModifiedChanged but acts only when Modified is true, that is after a user edit.
        /// Clearing the box drops the selection and disables OK; any other text is parsed into a
        /// new entry and loaded.
        /// </summary>
        private void InputPublicKeyData(object sender, System.EventArgs e) {
            if (this.PublicKeyDataText.Modified) {
                try {
                    string txt = this.PublicKeyDataText.Text;
                    if (txt.Length == 0) {
                        LoadPublicKeyCert(null);
                    } else {
                        LoadPublicKeyCert(new CertificateEntry(ByteSegmentHelper.StringToUtf8(txt)));
                    }
                } catch (System.Exception ex) {
                    // Resetting Modified lets the next user edit raise ModifiedChanged again, so
                    // the user can correct the text and retry.
                    this.PublicKeyDataText.Modified = false;
                    MessageBox.Show(this, ex.Message, "Error Parsing Public Key Data", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                }
            }
        }

        /// <summary>
        /// Store type 8 shows the file path and its encoded data. Any other type, such as pasted
        /// data, clears the path box and shows the store bytes as text. Null disables OK and Clear.
        /// Modified is reset at the end so this programmatic change does not count as an edit, and
        /// the next user edit raises ModifiedChanged again.
        /// </summary>
        private void LoadPublicKeyCert(CertificateEntry cert) {
            if (cert != null) {
                if (cert.GetStoreType() == 8) {
                    this.PublicKeyFileText.Text = ByteSegmentHelper.Utf8ToString(cert.GetStore());
					this.PublicKeyDataText.Text = ByteSegmentHelper.Utf8ToString(cert.GetEncoded());
                } else {
                    this.PublicKeyFileText.Text = "";
					this.PublicKeyDataText.Text = ByteSegmentHelper.Utf8ToString(cert.GetStore());
                }
                ClearButton.Enabled = OkButton.Enabled = true;
            } else {
                ClearButton.Enabled = OkButton.Enabled = false;
			}
			this.PublicKeyDataText.Modified = false;
            certificate = cert;
        }

        /// <summary>
        /// Mirrors InputPublicKeyData for the SSH box. Pasted text becomes an entry of store type
        /// 10 with an empty password, while a file loaded by OpenFile uses type 13;
        /// ApplySelectedEntry maps both to the SSH tab.
        /// </summary>
        private void InputSSHData(object sender, System.EventArgs e) {
            if (this.SshKeyDataText.Modified) {
                try {
                    string txt = this.SshKeyDataText.Text;
                    if (txt.Length == 0) {
                        LoadSSHPubKey(null);
                    } else {
                        LoadSSHPubKey(new CertificateEntry(10, ByteSegmentHelper.StringToUtf8(txt), "", "*"));
                    }
                } catch (System.Exception ex) {
                    this.SshKeyDataText.Modified = false;
                    MessageBox.Show(this, ex.Message, "Error Parsing SSH Public Key Data", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                }
            }
        }

        /// <summary>
        /// Shows the entry's encoded text, with the same OK/Clear handling and Modified reset as
        /// LoadPublicKeyCert.
        /// </summary>
        private void LoadSSHPubKey(CertificateEntry cert) {
            if (cert != null) {
                this.SshKeyDataText.Text = ByteSegmentHelper.Utf8ToString(cert.GetEncoded());
                ClearButton.Enabled = OkButton.Enabled = true;
            } else {
                ClearButton.Enabled = OkButton.Enabled = false;
			}
			this.SshKeyDataText.Modified = false;
            certificate = cert;
        }

        /// <summary>
        /// Branches on the store type the entry reports, not on the 99 passed in by OpenFile. Type
        /// 2 gets a subject, issuer and expiration summary; other types show key text plus encoded
        /// text. The path is written first because TextChanged_KeyFile clears password, format and
        /// details. The format box is set only for types 2, 6 and 14 and is left untouched
        /// otherwise.
        /// </summary>
        private void LoadKeyFile(CertificateEntry cert) {
            int nType = cert.GetStoreType();
            KeyFileText.Text = ByteSegmentHelper.Utf8ToString(cert.GetStore());
            KeyPasswordText.Text = cert.GetStorePassword();
            if (nType == 2) {  // pfx
                KeyDetailsText.Text = String.Format("Certificate Details: \r\n  Subject: {0}\r\n  Issuer: {1}\r\n  Exp Date: {2}\r\n\r\nNote: If your PFX file contains multiple certificates use the PFX tab to select the desired certificate.", cert.GetSubject(), cert.GetIssuer(), cert.GetExpirationDate());
            } else {
                KeyDetailsText.Text = cert.GetKeyText();
                string intermedKey = ByteSegmentHelper.Utf8ToString(cert.GetEncoded());
                if (intermedKey.Length > 0) {
                    KeyDetailsText.Text += "\r\n" + intermedKey;
                }
            }

            if (nType == 2) {
                this.KeyFormatText.Text = "PFX";
            } else if (nType == 6) {
                this.KeyFormatText.Text = "PEM";
            } else if (nType == 14) {
                this.KeyFormatText.Text = "PPK";
            }
            certificate = cert;
            ClearButton.Enabled = OkButton.Enabled = true;
        }

        /// <summary>
        /// Handles every Open button except the PFX one. It builds an entry from that tab's path
        /// and password with the tab's store type (6 PEM, 14 PPK, 13 SSH, 99 key file; the
        /// public-key entry takes only the path) and loads it. When building the entry throws, the
        /// message is shown and the previous selection stays.
        /// </summary>
        private void OpenFile(object sender, System.EventArgs e) {
            try {
                if (sender == PemOpenButton) {
                    this.LoadPEM(new CertificateEntry(6, this.PemFileText.Text, this.PemPasswordText.Text, "*"));
                } else if (sender == PpkOpenButton) {
                    this.LoadPPK(new CertificateEntry(14, this.PpkFileText.Text, this.PpkPasswordText.Text, "*"));
                } else if (sender == PublicKeyOpenButton) {
                    this.LoadPublicKeyCert(new CertificateEntry(this.PublicKeyFileText.Text));
                } else if (sender == SshOpenButton) {
                    this.LoadSSHPubKey(new CertificateEntry(13, this.SshFileText.Text, "", "*"));
                } else if (sender == KeyOpenButton) {
                    this.LoadKeyFile(new CertificateEntry(99, this.KeyFileText.Text, this.KeyPasswordText.Text, "*"));
                }
            } catch (System.Exception ex) {
                MessageBox.Show(this, ex.Message, "Error Opening File", MessageBoxButtons.OK, MessageBoxIcon.Hand);
            }
        }

        // Change User Account button
        private void UserAccountChange(object sender, System.EventArgs e) {
            try {
                ChangeUserDialog popupUserAccountSelectDlg = new ChangeUserDialog();
                popupUserAccountSelectDlg.ApplyCaptions(this.GetResourceManager());

                if (popupUserAccountSelectDlg.ShowDialog(this) == System.Windows.Forms.DialogResult.OK) {
                    // If switching to the new account fails, the catch block calls RevertToSelf() on the
                    // account manager before reporting the error.
                    this.userAccounts.LogOnAs(popupUserAccountSelectDlg.GetAccount(), popupUserAccountSelectDlg.GetPassword());
                    // Refreshes the user label and relists the user stores once LogOnAs returns.
                    RefreshUserInfo();
                }
            } catch (System.Exception ex) {
                this.userAccounts.RevertToSelf();
                MessageBox.Show(this, ex.Message, "Failed User Change", MessageBoxButtons.OK, MessageBoxIcon.Hand);
            }
        }

        // Show Password checkbox
        private void CheckBox_CheckChanged(object sender, System.EventArgs e) {
            // Only the PFX password box has a show option; checked shows the text in plain form.
            if (sender == ShowPasswordCheckBox) {
                this.PfxPasswordText.UseSystemPasswordChar = !ShowPasswordCheckBox.Checked;
            }
        }

        // PPK controls
        private void InputPPKData(object sender, System.EventArgs e) {
            // A new PPK path makes the password and key text shown for the old path stale, so both
            // are reset.
            this.PpkPasswordText.ResetText();
            this.PpkKeyText.ResetText();
        }

        // PFX controls
        private void InputPFXData(object sender, System.EventArgs e) {
            // A new PFX path resets its password and empties the certificate list; certificate
            // itself is not changed here.
            this.PfxPasswordText.ResetText();
            this.PfxCertificatesList.Items.Clear();
        }

        // PEM controls
        private void InputPEMData(object sender, System.EventArgs e) {
            // A new PEM path resets the password and key text shown for the old path.
            this.PemPasswordText.ResetText();
            this.PemKeyText.ResetText();
        }

        // Key file controls
        private void TextChanged_KeyFile(object sender, System.EventArgs e) {
            // A new key-file path resets the password, format and details shown for the old path.
            this.KeyPasswordText.ResetText();
            this.KeyFormatText.ResetText();
            this.KeyDetailsText.ResetText();
        }

        // Resource manager accessor
        public System.Resources.ResourceManager GetResourceManager() {
            return resources;
        }

        protected System.Windows.Forms.CheckBox ShowPasswordCheckBox;
        protected System.Windows.Forms.Label KeyFileDescriptionLabel;
        protected System.Windows.Forms.Button BtnCancel;
        protected System.Windows.Forms.Button OkButton;
        protected System.Windows.Forms.Button ClearButton;
        protected System.Windows.Forms.TabControl MainTabs;
        protected System.Windows.Forms.TabPage SystemStoreTab;
        protected System.Windows.Forms.TabPage UserStoreTab;
        protected System.Windows.Forms.TabPage PfxTab;
        protected System.Windows.Forms.TabPage PemTab;
        protected System.Windows.Forms.TabPage PpkTab;
        protected System.Windows.Forms.TabPage PublicKeyTab;
        protected System.Windows.Forms.TabPage SshPublicKeyTab;
        protected System.Windows.Forms.TabPage KeyFileTab;
        protected System.Windows.Forms.GroupBox SystemStoreGroup;
        protected System.Windows.Forms.GroupBox SystemCertificatesGroup;
        protected System.Windows.Forms.ComboBox SystemStoreCombo;
        protected System.Windows.Forms.ListView SystemCertificatesList;
        protected System.Windows.Forms.ColumnHeader IssuedToColumn;
        protected System.Windows.Forms.ColumnHeader IssuedByColumn;
        protected System.Windows.Forms.ColumnHeader ExpirationColumn;
        protected System.Windows.Forms.ColumnHeader ThumbprintColumn;
        protected System.Windows.Forms.GroupBox UserCertificatesGroup;
        protected System.Windows.Forms.ListView UserCertificatesList;
        protected System.Windows.Forms.ColumnHeader UserIssuedToColumn;
        protected System.Windows.Forms.ColumnHeader UserIssuedByColumn;
        protected System.Windows.Forms.ColumnHeader UserExpirationColumn;
        protected System.Windows.Forms.ColumnHeader UserThumbprintColumn;
        protected System.Windows.Forms.GroupBox UserStoreGroup;
        protected System.Windows.Forms.ComboBox UserStoreCombo;
        protected System.Windows.Forms.GroupBox UserAccountGroup;
        protected System.Windows.Forms.GroupBox PfxCertificatesGroup;
        protected System.Windows.Forms.ListView PfxCertificatesList;
        protected System.Windows.Forms.ColumnHeader PfxIssuedToColumn;
        protected System.Windows.Forms.ColumnHeader PfxIssuedByColumn;
        protected System.Windows.Forms.ColumnHeader PfxExpirationColumn;
        protected System.Windows.Forms.ColumnHeader PfxThumbprintColumn;
        protected System.Windows.Forms.GroupBox PfxFileGroup;
        protected System.Windows.Forms.Button PfxOpenButton;
        protected System.Windows.Forms.GroupBox PemKeyGroup;
        protected System.Windows.Forms.TextBox PemKeyText;
        protected System.Windows.Forms.GroupBox PpkKeyGroup;
        protected System.Windows.Forms.TextBox PpkKeyText;
        protected System.Windows.Forms.TextBox PfxFilePathText;
        protected System.Windows.Forms.GroupBox PublicKeyDataGroup;
        protected System.Windows.Forms.TextBox PublicKeyDataText;
        protected System.Windows.Forms.GroupBox PublicKeyGroup;
        protected System.Windows.Forms.Button PublicKeyOpenButton;
        protected System.Windows.Forms.Button PublicKeyBrowseButton;
        protected System.Windows.Forms.TextBox PublicKeyFileText;
        protected System.Windows.Forms.OpenFileDialog FileOpenDialog;
        protected System.Windows.Forms.Label CurrentUserLabel;
        protected System.Windows.Forms.Button ChangeUserButton;
        protected System.Windows.Forms.Label PfxPasswordLabel;
        protected System.Windows.Forms.TextBox PfxPasswordText;
        protected System.Windows.Forms.Label PfxFileLabel;
        protected System.Windows.Forms.GroupBox PemFileGroup;
        protected System.Windows.Forms.Label PemPasswordLabel;
        protected System.Windows.Forms.TextBox PemPasswordText;
        protected System.Windows.Forms.Label PemFileLabel;
        protected System.Windows.Forms.Button PemOpenButton;
        protected System.Windows.Forms.TextBox PemFileText;
        protected System.Windows.Forms.Button PemBrowseButton;
        protected System.Windows.Forms.GroupBox PpkFileGroup;
        protected System.Windows.Forms.Label PpkPasswordLabel;
        protected System.Windows.Forms.TextBox PpkPasswordText;
        protected System.Windows.Forms.Label PpkFileLabel;
        protected System.Windows.Forms.Button PpkOpenButton;
        protected System.Windows.Forms.TextBox PpkFileText;
        protected System.Windows.Forms.Button PpkBrowseButton;
        protected System.Windows.Forms.GroupBox SshKeyDataGroup;
        protected System.Windows.Forms.TextBox SshKeyDataText;
        protected System.Windows.Forms.GroupBox SshKeyGroup;
        protected System.Windows.Forms.Button SshOpenButton;
        protected System.Windows.Forms.Button SshBrowseButton;
        protected System.Windows.Forms.TextBox SshFileText;
        protected System.Windows.Forms.GroupBox KeyFileGroup;
        protected System.Windows.Forms.Label KeyPasswordLabel;
        protected System.Windows.Forms.TextBox KeyPasswordText;
        protected System.Windows.Forms.Label KeyFileLabel;
        protected System.Windows.Forms.Button KeyOpenButton;
        protected System.Windows.Forms.TextBox KeyFileText;
        protected System.Windows.Forms.Button KeyBrowseButton;
        protected System.Windows.Forms.GroupBox KeyDataGroup;
        protected System.Windows.Forms.Label KeyFormatLabel;
        protected System.Windows.Forms.TextBox KeyFormatText;
        protected System.Windows.Forms.TextBox KeyDetailsText;
        private ResourceManager resources;
    }
}
