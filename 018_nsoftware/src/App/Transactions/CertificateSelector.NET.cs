/*
 * Runs a modal dialog where the user picks a certificate or key from a system or user certificate
 * store, a PFX file, a PEM or PPK key file, or a public key or SSH public key given as a file or
 * pasted text. The store tabs work through a CertificateStore created with this form. Store names
 * and certificates come back through this form's ICertificateSink callbacks into the storeNames
 * and certificates buffers. LoadStoreNames and LoadCertificates clear those buffers, make the
 * store calls, copy the results into a combo box or list view, then clear the buffers again. Every
 * route that picks a key ends by setting selectedCertificate and enabling OK and Clear.
 * ApplySelectedCertificate restores an earlier choice by switching to the matching tab first.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Globalization;
using System.Resources;
using System.Runtime.InteropServices;
using System.Web;
using System.Windows.Forms;

namespace App.Transactions
{
    // CertSelectForm
    internal class CertificateSelectorForm: Form, ICertificateSink
    {
        // Controls
        protected CheckBox showPasswordCheckBox;
        protected Button cancelButton;
        protected Button okButton;
        protected Button clearButton;
        protected TabControl tabControl;
        protected TabPage systemStoreTab;
        protected TabPage userStoreTab;
        protected TabPage pfxFileTab;
        protected TabPage pemTab;
        protected TabPage ppkTab;
        protected TabPage publicKeyTab;
        protected TabPage sshPublicKeyTab;
        protected GroupBox systemStoreGroup;
        protected GroupBox systemCertificatesGroup;
        protected ComboBox systemStoreComboBox;
        protected ListView systemCertificatesList;
        protected ColumnHeader systemIssuedToHeader;
        protected ColumnHeader systemIssuedByHeader;
        protected ColumnHeader systemExpirationHeader;
        protected GroupBox userCertificatesGroup;
        protected ListView userCertificatesList;
        protected ColumnHeader userIssuedToHeader;
        protected ColumnHeader userIssuedByHeader;
        protected ColumnHeader userExpirationHeader;
        protected GroupBox userStoreGroup;
        protected ComboBox userStoreComboBox;
        protected GroupBox userAccountGroup;
        protected GroupBox pfxCertificatesGroup;
        protected ListView pfxCertificatesList;
        protected ColumnHeader pfxIssuedToHeader;
        protected ColumnHeader pfxIssuedByHeader;
        protected ColumnHeader pfxExpirationHeader;
        protected GroupBox pfxFileGroup;
        protected Button pfxOpenButton;
        protected GroupBox pemKeyGroup;
        protected TextBox pemKeyTextBox;
        protected GroupBox ppkKeyGroup;
        protected TextBox ppkKeyTextBox;
        protected TextBox pfxPathTextBox;
        protected GroupBox publicKeyDataGroup;
        protected TextBox publicKeyDataTextBox;
        protected GroupBox publicKeyGroup;
        protected Button publicKeyOpenButton;
        protected Button publicKeyBrowseButton;
        protected TextBox publicKeyPathTextBox;
        protected OpenFileDialog openFileDialog;
        protected Label currentUserLabel;
        protected Button changeUserButton;
        protected Label pfxPasswordLabel;
        protected TextBox pfxPasswordTextBox;
        protected Label pfxLocationLabel;
        protected GroupBox pemFileGroup;
        protected Label pemPasswordLabel;
        protected TextBox pemPasswordTextBox;
        protected Label pemLocationLabel;
        protected Button pemOpenButton;
        protected TextBox pemPathTextBox;
        protected Button pemBrowseButton;
        protected GroupBox ppkFileGroup;
        protected Label ppkPasswordLabel;
        protected TextBox ppkPasswordTextBox;
        protected Label ppkLocationLabel;
        protected Button ppkOpenButton;
        protected TextBox ppkPathTextBox;
        protected Button ppkBrowseButton;
        protected GroupBox sshKeyDataGroup;
        protected TextBox sshKeyDataTextBox;
        protected GroupBox sshKeyGroup;
        protected Button sshOpenButton;
        protected Button sshBrowseButton;
        protected TextBox sshPathTextBox;

        // Private Data
        private ResourceManager resourceManager;
        /// <summary>
        /// The current choice. Row clicks, SelectCertificate and the Show* methods set it,
        /// OnClearClick nulls it, and SelectedCertificate returns it.
        /// </summary>
        private CertificateItem selectedCertificate = null;
        private CertificateStore certificateStore = null;
        private UserAccountManager userAccountManager = null;
        /// <summary>
        /// Scratch buffer filled only by the certificate sink callback while LoadCertificates runs;
        /// it is empty before and after each load.
        /// </summary>
        private ArrayList certificates = new ArrayList();
        /// <summary>
        /// Scratch buffer filled only by the store-name sink callback while LoadStoreNames runs; it
        /// is cleared before and after each use.
        /// </summary>
        private ArrayList storeNames = new ArrayList();
        /// <summary>
        /// When true, sink entries without a private key are dropped, the two public-key tabs are
        /// removed and the PEM browse filter offers only private key files.
        /// </summary>
        private bool privateKeyMode = false;

        // Constructors
        public CertificateSelectorForm() : this (false) { }
        public CertificateSelectorForm(bool privateKeyOnly)
        {
            // Stored before anything else reads it, because the tab removal below and later sink
            // callbacks depend on it.
            privateKeyMode = privateKeyOnly;

            // Need to initialize here to prevent overwriting
            // user-set values by the initializer.
            InitializeComponent();

            // Created after InitializeComponent so the store exists before OnTabChanged below
            // loads store names into the combo boxes.
            certificateStore = new CertificateStore(this, this);
            this.userAccountManager = new UserAccountManager();

            // Private key mode renames and retitles the form and removes the two tabs that hold
            // only public data.
            if (privateKeyMode)
            {
                this.Name = "PrivateKeySelectorForm";
                this.Text = "Select a Private Key";
                tabControl.TabPages.Remove(publicKeyTab);
                tabControl.TabPages.Remove(sshPublicKeyTab);
            }

            // The tab control starts on index 0, the system store tab, so this switch can raise
            // SelectedIndexChanged by itself.
            tabControl.SelectedTab = userStoreTab;
            // The direct call makes sure the user store names and current user label are loaded
            // for the first tab shown.
            OnTabChanged(null, null);
        }

        // to be called only within the constructor
        void InitializeComponent()
        {
            // Create Controls
            cancelButton = new Button();
            okButton = new Button();
            clearButton = new Button();
            this.openFileDialog = new OpenFileDialog();
            tabControl = new TabControl();
            userStoreTab = new TabPage();
            userAccountGroup = new GroupBox();
            currentUserLabel = new Label();
            changeUserButton = new Button();
            userCertificatesGroup = new GroupBox();
            userCertificatesList = new ListView();
            userIssuedToHeader = new ColumnHeader();
            userIssuedByHeader = new ColumnHeader();
            userExpirationHeader = new ColumnHeader();
            userStoreGroup = new GroupBox();
            userStoreComboBox = new ComboBox();
            systemStoreTab = new TabPage();
            systemCertificatesGroup = new GroupBox();
            systemCertificatesList = new ListView();
            systemIssuedToHeader = new ColumnHeader();
            systemIssuedByHeader = new ColumnHeader();
            systemExpirationHeader = new ColumnHeader();
            systemStoreGroup = new GroupBox();
            systemStoreComboBox = new ComboBox();
            pfxFileTab = new TabPage();
            pfxCertificatesGroup = new GroupBox();
            pfxCertificatesList = new ListView();
            pfxIssuedToHeader = new ColumnHeader();
            pfxIssuedByHeader = new ColumnHeader();
            pfxExpirationHeader = new ColumnHeader();
            pfxFileGroup = new GroupBox();
            showPasswordCheckBox = new CheckBox();
            pfxPasswordLabel = new Label();
            pfxPathTextBox = new TextBox();
            pfxPasswordTextBox = new TextBox();
            pfxOpenButton = new Button();
            pfxLocationLabel = new Label();
            pemTab = new TabPage();
            pemFileGroup = new GroupBox();
            pemPasswordLabel = new Label();
            pemPasswordTextBox = new TextBox();
            pemLocationLabel = new Label();
            pemOpenButton = new Button();
            pemPathTextBox = new TextBox();
            pemBrowseButton = new Button();
            pemKeyGroup = new GroupBox();
            pemKeyTextBox = new TextBox();
            ppkTab = new TabPage();
            ppkFileGroup = new GroupBox();
            ppkPasswordLabel = new Label();
            ppkPasswordTextBox = new TextBox();
            ppkLocationLabel = new Label();
            ppkOpenButton = new Button();
            ppkPathTextBox = new TextBox();
            ppkBrowseButton = new Button();
            ppkKeyGroup = new GroupBox();
            ppkKeyTextBox = new TextBox();
            publicKeyTab = new TabPage();
            publicKeyDataGroup = new GroupBox();
            publicKeyDataTextBox = new TextBox();
            publicKeyGroup = new GroupBox();
            publicKeyOpenButton = new Button();
            publicKeyPathTextBox = new TextBox();
            publicKeyBrowseButton = new Button();
            sshPublicKeyTab = new TabPage();
            sshKeyDataGroup = new GroupBox();
            sshKeyDataTextBox = new TextBox();
            sshKeyGroup = new GroupBox();
            sshOpenButton = new Button();
            sshPathTextBox = new TextBox();
            sshBrowseButton = new Button();

            // Suspend Layout
            tabControl.SuspendLayout();
            userStoreTab.SuspendLayout();
            userAccountGroup.SuspendLayout();
            userCertificatesGroup.SuspendLayout();
            userStoreGroup.SuspendLayout();
            systemStoreTab.SuspendLayout();
            systemCertificatesGroup.SuspendLayout();
            systemStoreGroup.SuspendLayout();
            pfxFileTab.SuspendLayout();
            pfxCertificatesGroup.SuspendLayout();
            pfxFileGroup.SuspendLayout();
            pemTab.SuspendLayout();
            pemFileGroup.SuspendLayout();
            pemKeyGroup.SuspendLayout();
            ppkTab.SuspendLayout();
            ppkFileGroup.SuspendLayout();
            ppkKeyGroup.SuspendLayout();
            publicKeyTab.SuspendLayout();
            publicKeyDataGroup.SuspendLayout();
            publicKeyGroup.SuspendLayout();
            sshPublicKeyTab.SuspendLayout();
            sshKeyDataGroup.SuspendLayout();
            this.SuspendLayout();

            // bCancel
            cancelButton.Anchor = (AnchorStyles.Bottom | AnchorStyles.Right);
            cancelButton.DialogResult = DialogResult.Cancel;
            cancelButton.Location = new Point(525, 334);
            cancelButton.Name = "cancelButton";
            cancelButton.Size = new Size(75, 23);
            cancelButton.TabIndex = 6;
            cancelButton.Text = "Cancel";

            // bOK
            okButton.Anchor = (AnchorStyles.Bottom | AnchorStyles.Right);
            okButton.DialogResult = DialogResult.OK;
            okButton.Location = new Point(444, 334);
            okButton.Name = "okButton";
            okButton.Size = new Size(75, 23);
            okButton.TabIndex = 5;
            okButton.Text = "OK";
            okButton.Enabled = false;

            // bClear
            clearButton.Anchor = (AnchorStyles.Bottom | AnchorStyles.Right);
            clearButton.Location = new Point(12, 334);
            clearButton.Name = "clearButton";
            clearButton.Size = new Size(75, 23);
            clearButton.TabIndex = 6;
            clearButton.Text = "Clear";
            clearButton.Click += new EventHandler(OnClearClick);
            clearButton.Enabled = false;

            // tcGroup
            tabControl.Anchor = (AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);
            tabControl.Controls.Add(systemStoreTab);
            tabControl.Controls.Add(userStoreTab);
            tabControl.Controls.Add(pfxFileTab);
            tabControl.Controls.Add(pemTab);
            tabControl.Controls.Add(ppkTab);
            tabControl.Controls.Add(publicKeyTab);
            tabControl.Controls.Add(sshPublicKeyTab);
            tabControl.Location = new Point(12, 12);
            tabControl.Name = "tabControl";
            tabControl.SelectedIndex = 0;
            tabControl.Size = new Size(588, 316);
            tabControl.TabIndex = 7;
            tabControl.SelectedIndexChanged += new EventHandler(OnTabChanged);

            // tpSystemStore
            systemStoreTab.Controls.Add(systemCertificatesGroup);
            systemStoreTab.Controls.Add(systemStoreGroup);
            systemStoreTab.Location = new Point(4, 22);
            systemStoreTab.Name = "systemStoreTab";
            systemStoreTab.Size = new Size(580, 290);
            systemStoreTab.TabIndex = 0;
            systemStoreTab.Text = "System Store";

            // gbItems
            systemCertificatesGroup.Anchor = (AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);
            systemCertificatesGroup.Controls.Add(systemCertificatesList);
            systemCertificatesGroup.Location = new Point(3, 55);
            systemCertificatesGroup.Name = "systemCertificatesGroup";
            systemCertificatesGroup.Size = new Size(574, 232);
            systemCertificatesGroup.TabIndex = 1;
            systemCertificatesGroup.TabStop = false;
            systemCertificatesGroup.Text = "Certificates";

            // lvItems
            systemCertificatesList.AllowColumnReorder = true;
            systemCertificatesList.Anchor = (AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);
            systemCertificatesList.Columns.AddRange(new ColumnHeader[] { systemIssuedToHeader, systemIssuedByHeader, systemExpirationHeader });
            systemCertificatesList.Location = new Point(6, 19);
            systemCertificatesList.Name = "systemCertificatesList";
            systemCertificatesList.MultiSelect = false;
            systemCertificatesList.HideSelection = false;
            systemCertificatesList.FullRowSelect = true;
            systemCertificatesList.Size = new Size(562, 207);
            systemCertificatesList.TabIndex = 0;
            systemCertificatesList.View = System.Windows.Forms.View.Details;
            systemCertificatesList.Click += new EventHandler(OnCertificateClick);

            // chIssuedTo
            systemIssuedToHeader.Text = "Issued To";
            systemIssuedToHeader.Width = 204;

            // chIssuedBy
            systemIssuedByHeader.Text = "Issued By";
            systemIssuedByHeader.Width = 204;
            
            // chExpiration
            systemExpirationHeader.Text = "Expiration Date";
            systemExpirationHeader.Width = 150;

            // gbStore
            systemStoreGroup.Anchor = (AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right);
            systemStoreGroup.Controls.Add(systemStoreComboBox);
            systemStoreGroup.Location = new Point(3, 3);
            systemStoreGroup.Name = "systemStoreGroup";
            systemStoreGroup.Size = new Size(574, 46);
            systemStoreGroup.TabIndex = 0;
            systemStoreGroup.TabStop = false;
            systemStoreGroup.Text = "Store";

            // cbStore
            systemStoreComboBox.Anchor = (AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right);
            systemStoreComboBox.Location = new Point(6, 19);
            systemStoreComboBox.Name = "systemStoreComboBox";
            systemStoreComboBox.Size = new Size(562, 21);
            systemStoreComboBox.TabIndex = 0;
            systemStoreComboBox.SelectedIndexChanged += new EventHandler(OnSystemStoreChanged);

            // tpUserStore
            userStoreTab.Controls.Add(userAccountGroup);
            userStoreTab.Controls.Add(userCertificatesGroup);
            userStoreTab.Controls.Add(userStoreGroup);
            userStoreTab.Location = new Point(4, 22);
            userStoreTab.Name = "userStoreTab";
            userStoreTab.Size = new Size(580, 290);
            userStoreTab.TabIndex = 1;
            userStoreTab.Text = "User Store";

            // gbUserAccount
            userAccountGroup.Anchor = (AnchorStyles.Top | AnchorStyles.Right);
            userAccountGroup.Controls.Add(currentUserLabel);
            userAccountGroup.Controls.Add(changeUserButton);
            userAccountGroup.Location = new Point(329, 3);
            userAccountGroup.Name = "userAccountGroup";
            userAccountGroup.Size = new Size(248, 46);
            userAccountGroup.TabIndex = 1;
            userAccountGroup.TabStop = false;
            userAccountGroup.Text = "User Account";

            // lblUserName
            currentUserLabel.Anchor = (AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right);
            currentUserLabel.Location = new Point(6, 22);
            currentUserLabel.Name = "currentUserLabel";
            currentUserLabel.Size = new Size(155, 18);
            currentUserLabel.TabIndex = 0;
            currentUserLabel.Text = "Current User";

            // bUserNameChange
            changeUserButton.Location = new Point(167, 17);
            changeUserButton.Name = "changeUserButton";
            changeUserButton.Size = new Size(75, 23);
            changeUserButton.TabIndex = 1;
            changeUserButton.Text = "Change...";
            changeUserButton.Click += new EventHandler(OnChangeUserClick);

            // gbUserItems
            userCertificatesGroup.Anchor = (AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);
            userCertificatesGroup.Controls.Add(userCertificatesList);
            userCertificatesGroup.Location = new Point(3, 55);
            userCertificatesGroup.Name = "userCertificatesGroup";
            userCertificatesGroup.Size = new Size(574, 232);
            userCertificatesGroup.TabIndex = 2;
            userCertificatesGroup.TabStop = false;
            userCertificatesGroup.Text = "Certificates";

            // lvUserItems
            userCertificatesList.Anchor = (AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);
            userCertificatesList.Columns.AddRange(new ColumnHeader[] { userIssuedToHeader, userIssuedByHeader, userExpirationHeader });
            userCertificatesList.Location = new Point(6, 19);
            userCertificatesList.Name = "userCertificatesList";
            userCertificatesList.MultiSelect = false;
            userCertificatesList.HideSelection = false;
            userCertificatesList.FullRowSelect = true;
            userCertificatesList.Size = new Size(562, 207);
            userCertificatesList.TabIndex = 0;
            userCertificatesList.View = System.Windows.Forms.View.Details;
            userCertificatesList.Click += new EventHandler(OnCertificateClick);

            // chUserIssuedTo
            userIssuedToHeader.Text = "Issued To";
            userIssuedToHeader.Width = 204;

            // chUserIssuedBy
            userIssuedByHeader.Text = "Issued By";
            userIssuedByHeader.Width = 204;

            // chUserExpiration
            userExpirationHeader.Text = "Expiration Date";
            userExpirationHeader.Width = 150;
            
            // gbUserStore
            userStoreGroup.Anchor = (AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right);
            userStoreGroup.Controls.Add(userStoreComboBox);
            userStoreGroup.Location = new Point(3, 3);
            userStoreGroup.Name = "userStoreGroup";
            userStoreGroup.Size = new Size(320, 46);
            userStoreGroup.TabIndex = 0;
            userStoreGroup.TabStop = false;
            userStoreGroup.Text = "Store";

            // cbUserStore
            userStoreComboBox.Anchor = (AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right);
            userStoreComboBox.Location = new Point(6, 19);
            userStoreComboBox.Name = "userStoreComboBox";
            userStoreComboBox.Size = new Size(308, 21);
            userStoreComboBox.TabIndex = 0;
            userStoreComboBox.SelectedIndexChanged += new EventHandler(OnUserStoreChanged);

            // tpPFXFile
            pfxFileTab.Controls.Add(pfxCertificatesGroup);
            pfxFileTab.Controls.Add(pfxFileGroup);
            pfxFileTab.Location = new Point(4, 22);
            pfxFileTab.Name = "pfxFileTab";
            pfxFileTab.Size = new Size(580, 290);
            pfxFileTab.TabIndex = 2;
            pfxFileTab.Text = "PFX File";

            // gbPFXItems
            pfxCertificatesGroup.Anchor = (AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);
            pfxCertificatesGroup.Controls.Add(pfxCertificatesList);
            pfxCertificatesGroup.Location = new Point(3, 83);
            pfxCertificatesGroup.Name = "pfxCertificatesGroup";
            pfxCertificatesGroup.Size = new Size(574, 204);
            pfxCertificatesGroup.TabIndex = 1;
            pfxCertificatesGroup.TabStop = false;
            pfxCertificatesGroup.Text = "Certificates";

            // lvPFXCertificates
            pfxCertificatesList.Anchor = (AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);
            pfxCertificatesList.Columns.AddRange(new ColumnHeader[] { pfxIssuedToHeader, pfxIssuedByHeader, pfxExpirationHeader });
            pfxCertificatesList.Location = new Point(6, 19);
            pfxCertificatesList.Name = "pfxCertificatesList";
            pfxCertificatesList.MultiSelect = false;
            pfxCertificatesList.HideSelection = false;
            pfxCertificatesList.FullRowSelect = true;
            pfxCertificatesList.Size = new Size(562, 179);
            pfxCertificatesList.TabIndex = 0;
            pfxCertificatesList.View = System.Windows.Forms.View.Details;
            pfxCertificatesList.Click += new EventHandler(OnCertificateClick);

            // chPFXIssuedTo
            pfxIssuedToHeader.Text = "Issued To";
            pfxIssuedToHeader.Width = 204;

            // chPFXIssuedBy
            pfxIssuedByHeader.Text = "Issued By";
            pfxIssuedByHeader.Width = 204;

            // chPFXExpiration
            pfxExpirationHeader.Text = "Expiration Date";
            pfxExpirationHeader.Width = 150;

            // gbPFXInfo
            pfxFileGroup.Anchor = (AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right);
            pfxFileGroup.Controls.Add(showPasswordCheckBox);
            pfxFileGroup.Controls.Add(pfxPasswordLabel);
            pfxFileGroup.Controls.Add(pfxPathTextBox);
            pfxFileGroup.Controls.Add(pfxPasswordTextBox);
            pfxFileGroup.Controls.Add(pfxOpenButton);
            pfxFileGroup.Controls.Add(pfxLocationLabel);
            pfxFileGroup.Location = new Point(3, 3);
            pfxFileGroup.Name = "pfxFileGroup";
            pfxFileGroup.Size = new Size(574, 74);
            pfxFileGroup.TabIndex = 0;
            pfxFileGroup.TabStop = false;
            pfxFileGroup.Text = "PFX File";

            // cbShowPfxPassword
            showPasswordCheckBox.AutoSize = true;
            showPasswordCheckBox.Location = new Point(466, 49);
            showPasswordCheckBox.Name = "showPasswordCheckBox";
            showPasswordCheckBox.Size = new Size(102, 17);
            showPasswordCheckBox.TabIndex = 5;
            showPasswordCheckBox.Text = "Show Password";
            showPasswordCheckBox.UseVisualStyleBackColor = true;
            showPasswordCheckBox.CheckedChanged += new EventHandler(OnShowPasswordChanged);

            // lblPFXPassword
            pfxPasswordLabel.Location = new Point(6, 50);
            pfxPasswordLabel.Name = "pfxPasswordLabel";
            pfxPasswordLabel.Size = new Size(120, 13);
            pfxPasswordLabel.TabIndex = 3;
            pfxPasswordLabel.Text = "Password (Optional):";

            // tbPFXPath
            pfxPathTextBox.Anchor = (AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right);
            pfxPathTextBox.Location = new Point(132, 18);
            pfxPathTextBox.Name = "pfxPathTextBox";
            pfxPathTextBox.Size = new Size(328, 20);
            pfxPathTextBox.TabIndex = 1;

            // tbPFXPass
            pfxPasswordTextBox.Location = new Point(132, 47);
            pfxPasswordTextBox.Name = "pfxPasswordTextBox";
            pfxPasswordTextBox.Size = new Size(328, 20);
            pfxPasswordTextBox.TabIndex = 4;
            pfxPasswordTextBox.UseSystemPasswordChar = true;

            // bPFXOpen
            pfxOpenButton.Anchor = (AnchorStyles.Top | AnchorStyles.Right);
            pfxOpenButton.Location = new Point(466, 16);
            pfxOpenButton.Name = "pfxOpenButton";
            pfxOpenButton.Size = new Size(75, 23);
            pfxOpenButton.TabIndex = 2;
            pfxOpenButton.Text = "Open";
            pfxOpenButton.Click += new EventHandler(OnBrowseClick);

            // lblPFXFile
            pfxLocationLabel.Location = new Point(6, 21);
            pfxLocationLabel.Name = "pfxLocationLabel";
            pfxLocationLabel.Size = new Size(120, 13);
            pfxLocationLabel.TabIndex = 0;
            pfxLocationLabel.Text = "PFX File Location:";

            // tpPEMFile
            pemTab.Controls.Add(pemFileGroup);
            pemTab.Controls.Add(pemKeyGroup);
            pemTab.Location = new Point(4, 22);
            pemTab.Name = "pemTab";
            pemTab.Size = new Size(580, 290);
            pemTab.TabIndex = 3;
            pemTab.Text = "PEM";

            // gbPEMInfo
            pemFileGroup.Anchor = (AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right);
            pemFileGroup.Controls.Add(pemPasswordLabel);
            pemFileGroup.Controls.Add(pemPasswordTextBox);
            pemFileGroup.Controls.Add(pemLocationLabel);
            pemFileGroup.Controls.Add(pemOpenButton);
            pemFileGroup.Controls.Add(pemPathTextBox);
            pemFileGroup.Controls.Add(pemBrowseButton);
            pemFileGroup.Location = new Point(3, 3);
            pemFileGroup.Name = "pemFileGroup";
            pemFileGroup.Size = new Size(574, 74);
            pemFileGroup.TabIndex = 0;
            pemFileGroup.TabStop = false;
            pemFileGroup.Text = "PEM File";

            // lblPasswordPEM
            pemPasswordLabel.Location = new Point(6, 50);
            pemPasswordLabel.Name = "pemPasswordLabel";
            pemPasswordLabel.Size = new Size(120, 13);
            pemPasswordLabel.TabIndex = 3;
            pemPasswordLabel.Text = "Password (Optional):";

            // tbPEMPassword
            pemPasswordTextBox.Location = new Point(132, 47);
            pemPasswordTextBox.Name = "pemPasswordTextBox";
            pemPasswordTextBox.Size = new Size(200, 20);
            pemPasswordTextBox.TabIndex = 4;
            pemPasswordTextBox.UseSystemPasswordChar = true;

            // lblPEMFile
            pemLocationLabel.Location = new Point(6, 21);
            pemLocationLabel.Name = "pemLocationLabel";
            pemLocationLabel.Size = new Size(120, 13);
            pemLocationLabel.TabIndex = 0;
            pemLocationLabel.Text = "PEM File Location:";

            // bPEMOpen
            pemOpenButton.Anchor = (AnchorStyles.Top | AnchorStyles.Right);
            pemOpenButton.Location = new Point(493, 45);
            pemOpenButton.Name = "bPEMOpen";
            pemOpenButton.Size = new Size(75, 23);
            pemOpenButton.TabIndex = 5;
            pemOpenButton.Text = "Open";
            pemOpenButton.Click += new EventHandler(OnOpenClick);

            // tbPEMPath
            pemPathTextBox.Anchor = (AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right);
            pemPathTextBox.Location = new Point(132, 18);
            pemPathTextBox.Name = "pemPathTextBox";
            pemPathTextBox.Size = new Size(355, 20);
            pemPathTextBox.TabIndex = 1;

            // bPEMBrowse
            pemBrowseButton.Anchor = (AnchorStyles.Top | AnchorStyles.Right);
            pemBrowseButton.Location = new Point(493, 16);
            pemBrowseButton.Name = "bPEMBrowse";
            pemBrowseButton.Size = new Size(75, 23);
            pemBrowseButton.TabIndex = 2;
            pemBrowseButton.Text = "Browse...";
            pemBrowseButton.Click += new EventHandler(OnBrowseClick);

            // gbPEMX509
            pemKeyGroup.Anchor = (AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);
            pemKeyGroup.Controls.Add(pemKeyTextBox);
            pemKeyGroup.Location = new Point(3, 83);
            pemKeyGroup.Name = "pemKeyGroup";
            pemKeyGroup.Size = new Size(574, 204);
            pemKeyGroup.TabIndex = 1;
            pemKeyGroup.TabStop = false;
            pemKeyGroup.Text = "PEM-Encoded Key";

            // tbPEMX509
            pemKeyTextBox.Anchor = (AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);
            pemKeyTextBox.Font = new Font("Courier New", 8.25F);
            pemKeyTextBox.Location = new Point(6, 19);
            pemKeyTextBox.Multiline = true;
            pemKeyTextBox.Name = "pemKeyTextBox";
            pemKeyTextBox.ScrollBars = ScrollBars.Both;
            pemKeyTextBox.Size = new Size(562, 179);
            pemKeyTextBox.TabIndex = 0;

            // tpPPKFile
            ppkTab.Controls.Add(ppkFileGroup);
            ppkTab.Controls.Add(ppkKeyGroup);
            ppkTab.Location = new Point(4, 22);
            ppkTab.Name = "ppkTab";
            ppkTab.Size = new Size(580, 290);
            ppkTab.TabIndex = 3;
            ppkTab.Text = "PPK";

            // gbPPKInfo
            ppkFileGroup.Anchor = (AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right);
            ppkFileGroup.Controls.Add(ppkPasswordLabel);
            ppkFileGroup.Controls.Add(ppkPasswordTextBox);
            ppkFileGroup.Controls.Add(ppkLocationLabel);
            ppkFileGroup.Controls.Add(ppkOpenButton);
            ppkFileGroup.Controls.Add(ppkPathTextBox);
            ppkFileGroup.Controls.Add(ppkBrowseButton);
            ppkFileGroup.Location = new Point(3, 3);
            ppkFileGroup.Name = "ppkFileGroup";
            ppkFileGroup.Size = new Size(574, 74);
            ppkFileGroup.TabIndex = 0;
            ppkFileGroup.TabStop = false;
            ppkFileGroup.Text = "PPK File";

            // lblPasswordPPK
            ppkPasswordLabel.Location = new Point(6, 50);
            ppkPasswordLabel.Name = "ppkPasswordLabel";
            ppkPasswordLabel.Size = new Size(120, 13);
            ppkPasswordLabel.TabIndex = 3;
            ppkPasswordLabel.Text = "Password (Optional):";

            // tbPPKPassword
            ppkPasswordTextBox.Location = new Point(132, 47);
            ppkPasswordTextBox.Name = "ppkPasswordTextBox";
            ppkPasswordTextBox.Size = new Size(200, 20);
            ppkPasswordTextBox.TabIndex = 4;
            ppkPasswordTextBox.UseSystemPasswordChar = true;

            // lblPPKFile
            ppkLocationLabel.Location = new Point(6, 21);
            ppkLocationLabel.Name = "ppkLocationLabel";
            ppkLocationLabel.Size = new Size(120, 13);
            ppkLocationLabel.TabIndex = 0;
            ppkLocationLabel.Text = "PPK File Location:";

            // bPPKOpen
            ppkOpenButton.Anchor = (AnchorStyles.Top | AnchorStyles.Right);
            ppkOpenButton.Location = new Point(493, 45);
            ppkOpenButton.Name = "bPPKOpen";
            ppkOpenButton.Size = new Size(75, 23);
            ppkOpenButton.TabIndex = 5;
            ppkOpenButton.Text = "Open";
            ppkOpenButton.Click += new EventHandler(OnOpenClick);

            // tbPPKPath
            ppkPathTextBox.Anchor = (AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right);
            ppkPathTextBox.Location = new Point(132, 18);
            ppkPathTextBox.Name = "ppkPathTextBox";
            ppkPathTextBox.Size = new Size(355, 20);
            ppkPathTextBox.TabIndex = 1;

            // bPPKBrowse
            ppkBrowseButton.Anchor = (AnchorStyles.Top | AnchorStyles.Right);
            ppkBrowseButton.Location = new Point(493, 16);
            ppkBrowseButton.Name = "bPPKBrowse";
            ppkBrowseButton.Size = new Size(75, 23);
            ppkBrowseButton.TabIndex = 2;
            ppkBrowseButton.Text = "Browse...";
            ppkBrowseButton.Click += new EventHandler(OnBrowseClick);

            // gbPPK
            ppkKeyGroup.Anchor = (AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);
            ppkKeyGroup.Controls.Add(ppkKeyTextBox);
            ppkKeyGroup.Location = new Point(3, 83);
            ppkKeyGroup.Name = "ppkKeyGroup";
            ppkKeyGroup.Size = new Size(574, 204);
            ppkKeyGroup.TabIndex = 1;
            ppkKeyGroup.TabStop = false;
            ppkKeyGroup.Text = "PEM-Encoded Key";

            // tbPPK
            ppkKeyTextBox.Anchor = (AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);
            ppkKeyTextBox.Font = new Font("Courier New", 8.25F);
            ppkKeyTextBox.Location = new Point(6, 19);
            ppkKeyTextBox.Multiline = true;
            ppkKeyTextBox.Name = "ppkKeyTextBox";
            ppkKeyTextBox.ScrollBars = ScrollBars.Both;
            ppkKeyTextBox.Size = new Size(562, 179);
            ppkKeyTextBox.TabIndex = 0;

            // tpPubKey
            publicKeyTab.Controls.Add(publicKeyDataGroup);
            publicKeyTab.Controls.Add(publicKeyGroup);
            publicKeyTab.Location = new Point(4, 22);
            publicKeyTab.Name = "publicKeyTab";
            publicKeyTab.Size = new Size(580, 290);
            publicKeyTab.TabIndex = 4;
            publicKeyTab.Text = "Public Key / Certificate";

            // gbRawData
            publicKeyDataGroup.Anchor = (AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);
            publicKeyDataGroup.Controls.Add(publicKeyDataTextBox);
            publicKeyDataGroup.Location = new Point(3, 55);
            publicKeyDataGroup.Name = "publicKeyDataGroup";
            publicKeyDataGroup.Size = new Size(574, 232);
            publicKeyDataGroup.TabIndex = 1;
            publicKeyDataGroup.TabStop = false;
            publicKeyDataGroup.Text = "Public Key Data";

            // tbRawData
            publicKeyDataTextBox.Anchor = (AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);
            publicKeyDataTextBox.Font = new Font("Courier New", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            publicKeyDataTextBox.Location = new Point(6, 19);
            publicKeyDataTextBox.Multiline = true;
            publicKeyDataTextBox.Name = "publicKeyDataTextBox";
            publicKeyDataTextBox.ScrollBars = ScrollBars.Both;
            publicKeyDataTextBox.Size = new Size(562, 207);
            publicKeyDataTextBox.TabIndex = 0;
            publicKeyDataTextBox.ModifiedChanged += new EventHandler(OnPublicKeyDataChanged);

            // gbFile
            publicKeyGroup.Anchor = (AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right);
            publicKeyGroup.Controls.Add(publicKeyOpenButton);
            publicKeyGroup.Controls.Add(publicKeyPathTextBox);
            publicKeyGroup.Controls.Add(publicKeyBrowseButton);
            publicKeyGroup.Location = new Point(3, 3);
            publicKeyGroup.Name = "publicKeyGroup";
            publicKeyGroup.Size = new Size(574, 46);
            publicKeyGroup.TabIndex = 0;
            publicKeyGroup.TabStop = false;
            publicKeyGroup.Text = "Public Key";

            // bFileOpen
            publicKeyOpenButton.Anchor = (AnchorStyles.Top | AnchorStyles.Right);
            publicKeyOpenButton.Location = new Point(493, 17);
            publicKeyOpenButton.Name = "publicKeyOpenButton";
            publicKeyOpenButton.Size = new Size(75, 23);
            publicKeyOpenButton.TabIndex = 2;
            publicKeyOpenButton.Text = "Open";
            publicKeyOpenButton.Click += new EventHandler(OnOpenClick);

            // tbFilePath
            publicKeyPathTextBox.Anchor = (AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right);
            publicKeyPathTextBox.Location = new Point(6, 19);
            publicKeyPathTextBox.Name = "publicKeyPathTextBox";
            publicKeyPathTextBox.Size = new Size(400, 20);
            publicKeyPathTextBox.TabIndex = 0;

            // bFileBrowse
            publicKeyBrowseButton.Anchor = (AnchorStyles.Top | AnchorStyles.Right);
            publicKeyBrowseButton.Location = new Point(412, 17);
            publicKeyBrowseButton.Name = "publicKeyBrowseButton";
            publicKeyBrowseButton.Size = new Size(75, 23);
            publicKeyBrowseButton.TabIndex = 1;
            publicKeyBrowseButton.Text = "Browse...";
            publicKeyBrowseButton.Click += new EventHandler(OnBrowseClick);

            // tbSSHPubKey
            sshPublicKeyTab.Controls.Add(sshKeyGroup);
            sshPublicKeyTab.Controls.Add(sshKeyDataGroup);
            sshPublicKeyTab.Location = new Point(4, 22);
            sshPublicKeyTab.Name = "sshPublicKeyTab";
            sshPublicKeyTab.Size = new Size(580, 290);
            sshPublicKeyTab.TabIndex = 5;
            sshPublicKeyTab.Text = "SSH Public Key";

            // gbSSHRawData
            sshKeyDataGroup.Anchor = (AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);
            sshKeyDataGroup.Controls.Add(sshKeyDataTextBox);
            sshKeyDataGroup.Location = new Point(3, 55);
            sshKeyDataGroup.Name = "sshKeyDataGroup";
            sshKeyDataGroup.Size = new Size(574, 232);
            sshKeyDataGroup.TabIndex = 1;
            sshKeyDataGroup.TabStop = false;
            sshKeyDataGroup.Text = "SSH Public Key Data";

            // tbSSHRawData
            sshKeyDataTextBox.Anchor = (AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);
            sshKeyDataTextBox.Font = new Font("Courier New", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            sshKeyDataTextBox.Location = new Point(6, 19);
            sshKeyDataTextBox.Multiline = true;
            sshKeyDataTextBox.Name = "sshKeyDataTextBox";
            sshKeyDataTextBox.ScrollBars = ScrollBars.Both;
            sshKeyDataTextBox.Size = new Size(562, 207);
            sshKeyDataTextBox.TabIndex = 0;
            sshKeyDataTextBox.ModifiedChanged += new EventHandler(OnSshKeyDataChanged);

            // gbSSHFile
            sshKeyGroup.Anchor = (AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right);
            sshKeyGroup.Controls.Add(sshOpenButton);
            sshKeyGroup.Controls.Add(sshPathTextBox);
            sshKeyGroup.Controls.Add(sshBrowseButton);
            sshKeyGroup.Location = new Point(3, 3);
            sshKeyGroup.Name = "sshKeyGroup";
            sshKeyGroup.Size = new Size(574, 46);
            sshKeyGroup.TabIndex = 0;
            sshKeyGroup.TabStop = false;
            sshKeyGroup.Text = "SSH Public Key";

            // bSSHFileOpen
            sshOpenButton.Anchor = (AnchorStyles.Top | AnchorStyles.Right);
            sshOpenButton.Location = new Point(493, 17);
            sshOpenButton.Name = "sshOpenButton";
            sshOpenButton.Size = new Size(75, 23);
            sshOpenButton.TabIndex = 2;
            sshOpenButton.Text = "Open";
            sshOpenButton.Click += new EventHandler(OnOpenClick);

            // tbSSHFilePath
            sshPathTextBox.Anchor = (AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right);
            sshPathTextBox.Location = new Point(6, 19);
            sshPathTextBox.Name = "sshPathTextBox";
            sshPathTextBox.Size = new Size(400, 20);
            sshPathTextBox.TabIndex = 0;

            // bSSHFileBrowse
            sshBrowseButton.Anchor = (AnchorStyles.Top | AnchorStyles.Right);
            sshBrowseButton.Location = new Point(412,17);
            sshBrowseButton.Name = "sshBrowseButton";
            sshBrowseButton.Size = new Size(75, 23);
            sshBrowseButton.TabIndex = 1;
            sshBrowseButton.Text = "Browse...";
            sshBrowseButton.Click += new EventHandler(OnBrowseClick);

            // frmMain
            AcceptButton = okButton;
            CancelButton = cancelButton;
            ClientSize = new Size(612, 369);
            Controls.Add(tabControl);
            Controls.Add(okButton);
            Controls.Add(clearButton);
            Controls.Add(cancelButton);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            Name = "CertificateSelectorForm";
            StartPosition = FormStartPosition.CenterParent;
            Text = "Select a Public Key or Certificate";

            // Resume Layout
            tabControl.ResumeLayout(false);
            userStoreTab.ResumeLayout(false);
            userAccountGroup.ResumeLayout(false);
            userCertificatesGroup.ResumeLayout(false);
            userStoreGroup.ResumeLayout(false);
            systemStoreTab.ResumeLayout(false);
            systemCertificatesGroup.ResumeLayout(false);
            systemStoreGroup.ResumeLayout(false);
            pfxFileTab.ResumeLayout(false);
            pfxCertificatesGroup.ResumeLayout(false);
            pfxFileGroup.ResumeLayout(false);
            pfxFileGroup.PerformLayout();
            pemTab.ResumeLayout(false);
            pemFileGroup.ResumeLayout(false);
            pemFileGroup.PerformLayout();
            pemKeyGroup.ResumeLayout(false);
            pemKeyGroup.PerformLayout();
            ppkTab.ResumeLayout(false);
            ppkFileGroup.ResumeLayout(false);
            ppkFileGroup.PerformLayout();
            ppkKeyGroup.ResumeLayout(false);
            ppkKeyGroup.PerformLayout();
            publicKeyTab.ResumeLayout(false);
            publicKeyDataGroup.ResumeLayout(false);
            publicKeyDataGroup.PerformLayout();
            publicKeyGroup.ResumeLayout(false);
            publicKeyGroup.PerformLayout();
            sshPublicKeyTab.ResumeLayout(false);
            sshKeyDataGroup.ResumeLayout(false);
            sshKeyDataGroup.PerformLayout();
            sshKeyGroup.ResumeLayout(false);
            sshKeyGroup.PerformLayout();
            ResumeLayout(false);
        }

        // Methods
        private void OnClearClick(object sender, EventArgs e)
        {
            // Only the three list views lose their selection. The PEM, PPK and public key text
            // boxes keep their contents.
            systemCertificatesList.SelectedItems.Clear();
            userCertificatesList.SelectedItems.Clear();
            pfxCertificatesList.SelectedItems.Clear();
            selectedCertificate = null;
            clearButton.Enabled = false;
        }

        private void OnTabChanged(object sender, EventArgs e)
        {
            // Keeps the designer from reaching the certificate store.
            if (DesignMode) return;

            // OK is disabled on every tab switch. It comes back only when something on the new tab
            // sets a selection.
            okButton.Enabled = false;

            if (tabControl.SelectedTab == systemStoreTab)
            {
                // Store type 1 is used for the system tab and 0 for the user tab, the same values
                // ApplySelectedCertificate reads from o(). The file and key tabs load nothing
                // here.
                LoadStoreNames(1, systemStoreComboBox);
            }
            else if (tabControl.SelectedTab == userStoreTab)
            {
                LoadUserStores();
            }
        }

        // Methods (ICertificateSink)
        void ICertificateSink.l(byte[] data, string name, string detail, string extra, int first, int second) { }
        /// <summary>
        /// Called once per certificate found. The item is built from the store's current M(), k()
        /// and W() values plus the name, so the byte data, detail and extra arguments are not used.
        /// </summary>
        void ICertificateSink.l(byte[] data, string name, string detail, string extra, bool hasPrivateKey)
        {
            // In private key mode an entry with hasPrivateKey false is never added, so it never
            // reaches the list view.
            if (privateKeyMode && !hasPrivateKey) return;
            certificates.Add(new CertificateItem(certificateStore.M(), certificateStore.k(), certificateStore.W(), name));
        }
        /// <summary>
        /// The remaining sink overloads ignore their calls.
        /// </summary>
        void ICertificateSink.l(string message, int code, string detail, int level) { }
        void ICertificateSink.l(int code, string message) { }
        /// <summary>
        /// Each reported name is appended. LoadStoreNames reads the list after its store calls
        /// return.
        /// </summary>
        void ICertificateSink.l(string storeName)
        {
            storeNames.Add(storeName);
        }

        /// <summary>
        /// Null when nothing is chosen, after Clear, or after emptying the public key or SSH data
        /// box.
        /// </summary>
        protected CertificateItem SelectedCertificate() => selectedCertificate;
        
        /// <summary>
        /// Works in two passes. The first picks the tab from o(), or the system tab for null, and
        /// refreshes the store tabs. The second selects or shows the item on that tab. For example,
        /// o() of 2 opens the PFX tab, fills the path and password from the item, opens and lists
        /// the file, then selects the matching row. Unknown o() values change no tab.
        /// </summary>
        protected void ApplySelectedCertificate(CertificateItem certificate)
        {
            try
            {
                if (certificate != null)
                {
                    switch (certificate.o())
                    {
                        case 0: tabControl.SelectedTab = userStoreTab; break;
                        case 1: tabControl.SelectedTab = systemStoreTab; break;
                        case 2: tabControl.SelectedTab = pfxFileTab; break;
                        case 6: tabControl.SelectedTab = pemTab; break;
                        case 14: tabControl.SelectedTab = ppkTab; break;
                        case 8:
                        case 9: tabControl.SelectedTab = publicKeyTab; break;
                        case 10:
                        case 13: tabControl.SelectedTab = sshPublicKeyTab; break;
                        default: break;
                    }
                }
                else
                {
                    tabControl.SelectedTab = systemStoreTab;
                }

                // Called directly because assigning the tab that is already selected raises no
                // SelectedIndexChanged.
                OnTabChanged(null, null);

                if (certificate != null)
                {
                    switch (certificate.o())
                    {
                        // The match runs only against the certificates of the store now shown in
                        // the combo box, which is the first store after OnTabChanged reloads the
                        // names.
                        case 0: SelectCertificate(userCertificatesList, certificate); break;
                        case 1: SelectCertificate(systemCertificatesList, certificate); break;
                        // PFX items carry their own path through t() and password through V(), so
                        // the file is opened again before the row can be matched.
                        case 2: pfxPathTextBox.Text = CertificateUtil.z(certificate.t()); pfxPasswordTextBox.Text = certificate.V(); OpenStore(2, pfxPathTextBox.Text, pfxPasswordTextBox.Text); LoadCertificates(pfxCertificatesList); SelectCertificate(pfxCertificatesList, certificate); break;
                        case 6: ShowPemKey(certificate); break;
                        case 14: ShowPpkKey(certificate); break;
                        case 8:
                        case 9: ShowPublicKey(certificate); break;
                        case 10:
                        case 13: ShowSshKey(certificate); break;
                        default: break;
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure in either pass is shown in a message box and is not thrown out of
                // this method.
                MessageBox.Show(this, ex.Message, "Error Reloading Certificate", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        void LoadUserStores()
        {
            string localDomain = System.Environment.UserDomainName;
            string actualLogin = System.Environment.UserName;

            // The label shows DOMAIN\name, or only the user name when the domain string is empty.
            if (localDomain.Length > 0)
            {
                currentUserLabel.Text = localDomain + "\\" + actualLogin;
            }
            else
            {
                currentUserLabel.Text = actualLogin;
            }

            LoadStoreNames(0, userStoreComboBox);
        }

        /// <summary>
        /// Fills a combo box with the store names of one type. Selecting index 0 raises
        /// SelectedIndexChanged, which opens that store and loads its certificate list.
        /// </summary>
        void LoadStoreNames(int storeType, ComboBox comboBox)
        {
            storeNames.Clear();
            comboBox.Items.Clear();
            string item;
            // The store type is set before the listing call. Types other than 0 and 1 set it but
            // list nothing, which leaves the combo box empty.
            certificateStore.x(storeType);

            switch (storeType)
            {
                case  0: certificateStore.Z(); break;
                case  1: certificateStore.xj(); break;
                default: break;
            }

            foreach (string name in storeNames)
            {
                item = (string)name;
                comboBox.Items.Add(item);
            }

            // With no names, no store is opened and no certificate list is reloaded.
            if (comboBox.Items.Count > 0)
            {
                comboBox.SelectedIndex = 0;
            }

            // Cleared again so names from this call never carry into the next one.
            storeNames.Clear();
        }
        /// <summary>
        /// The calls run in a fixed order: store type, then password, then D with the store name
        /// converted by fN. The store handlers pass an empty password.
        /// </summary>
        void OpenStore(int storeType, string store, string password)
        {
            certificateStore.x(storeType);
            certificateStore.U(password);
            certificateStore.D(CertificateUtil.fN(store));
        }
        void OnUserStoreChanged(object sender, EventArgs e)
        {
            // SelectedItem is the store name string that LoadStoreNames added.
            OpenStore(0, (string)((ComboBox)sender).SelectedItem, "");
            LoadCertificates(userCertificatesList);
        }
        void OnSystemStoreChanged(object sender, EventArgs e)
        {
            OpenStore(1, (string)((ComboBox)sender).SelectedItem, "");
            LoadCertificates(systemCertificatesList);
        }
        /// <summary>
        /// Fills a list view from the store that OpenStore opened last. Rows come from
        /// certificates, which the sink fills during xx(). The columns are mk(), me() and the
        /// formatted mq(), and the row Tag keeps the item so later clicks can recover it.
        /// </summary>
        void LoadCertificates(ListView list)
        {
            list.Items.Clear();
            list.Focus();
            CertificateItem certificate;
            ListViewItem listItem;
            certificates.Clear();
            certificateStore.xx();

            foreach (CertificateItem item in certificates)
            {
                certificate = (CertificateItem)item;
                listItem = new ListViewItem();
                listItem.Text = certificate.mk();
                listItem.SubItems.Add(certificate.me());
                // FormatDate throws when mq() does not match its pattern. The exception then
                // leaves this method with the list half built.
                listItem.SubItems.Add(FormatDate(certificate.mq()));
                listItem.Tag = certificate;
                list.Items.Add(listItem);
            }

            certificates.Clear();

            // The first row is selected automatically, so OK and Clear become enabled whenever a
            // store has any certificate.
            if (list.Items.Count > 0)
            {
                SelectCertificate(list, (CertificateItem)list.Items[0].Tag);
            }
        }
        void OnCertificateClick(object sender, EventArgs e)
        {
            ListView list = sender as ListView;
            // Clicks that leave no row selected, such as clicks on empty space, change nothing.
            if (list == null || list.SelectedItems.Count == 0) return;
            selectedCertificate = (CertificateItem)list.SelectedItems[0].Tag;
            // The chosen item is passed back to the certificate store before OK and Clear are
            // enabled.
            certificateStore.k(selectedCertificate);
            clearButton.Enabled = okButton.Enabled = true;
        }
        /// <summary>
        /// Rows match when CertificateUtil.c holds for their mk() values. The list's own item is
        /// stored, not the argument. Because MultiSelect is off, the last matching row wins when
        /// several match.
        /// </summary>
        void SelectCertificate(ListView list, CertificateItem certificate)
        {
            list.SelectedItems.Clear();
            list.Focus();
            CertificateItem current;

            foreach (ListViewItem item in list.Items)
            {
                current = (CertificateItem)item.Tag;
                if (CertificateUtil.c(certificate.mk(), current.mk()))
                {
                    item.Selected = true;
                    item.Focused = true;
                    selectedCertificate = current;
                    clearButton.Enabled = okButton.Enabled = true;
                }
            }
        }
        void OnBrowseClick(object sender, EventArgs e)
        {
            // The PFX Open button uses this browse handler. A chosen file is opened and listed at
            // once with the password typed so far.
            if (sender == pfxOpenButton)            // Open PFX file button
            {
                if (BrowseForFile(pfxPathTextBox, "PFX Files (*.pfx;*.p12)|*.pfx;*.p12"))
                {
                    try
                    {
                        OpenStore(2, pfxPathTextBox.Text, pfxPasswordTextBox.Text);
                        LoadCertificates(pfxCertificatesList);
                    }
                    catch (Exception)
                    {
                        // Any failure while opening or listing is handled by asking for a
                        // passphrase.
                        PromptForPfxPassword();
                    }
                }
            }
            else if (sender == publicKeyBrowseButton)       // Open CER file button
            {
                BrowseForFile(publicKeyPathTextBox, "Certificate Files (*.cer;*.der)|*.cer;*.der");
            }
            else if (sender == sshBrowseButton)       // Open SSH Public Key file button
            {
                BrowseForFile(sshPathTextBox, "SSH Public Key Files (*)|*");
            }
            else if (sender == ppkBrowseButton)       // Open SSH Private Key file button
            {
                BrowseForFile(ppkPathTextBox, "PuTTY Private Key Files (*.ppk)|*.ppk");
            }
            else                    // Open PEM file button
            {
                // The final branch serves the PEM browse button, the only other sender wired to
                // this handler.
                if (privateKeyMode)
                {
                    BrowseForFile(pemPathTextBox, "Private Key Files (*.pem;*.priv)|*.pem;*.priv");
                }
                else
                {
                    BrowseForFile(pemPathTextBox, "Public Key Files (*.pem;*.pub)|*.pem;*.pub|Private Key Files (*.priv)|*.priv");
                }
            }
        }

        /// <summary>
        /// Shows the passphrase dialog again after every failed attempt. It stops on success or
        /// when the user leaves with anything but OK.
        /// </summary>
        void PromptForPfxPassword()
        {
            PassphraseDialog dialog = new PassphraseDialog();
            bool opened = false;

            while (!opened)
            {
                try
                {
                    if (DialogResult.OK == dialog.ShowDialog(this))
                    {
                        OpenStore(2, pfxPathTextBox.Text, dialog.V());
                        LoadCertificates(pfxCertificatesList);
                        opened = true;
                    }
                    else
                    {
                        break;
                    }
                }
                catch
                {
                    opened = false;
                }
            }

            // Only a passphrase that opened the file is copied into the password box. The dialog
            // is disposed on both outcomes.
            if (opened) pfxPasswordTextBox.Text = dialog.V();
            dialog.Dispose();
        }

        bool BrowseForFile(TextBox target, string filter)
        {
            // An All Files entry is always appended. For example, the PFX filter becomes "PFX
            // Files (*.pfx;*.p12)|*.pfx;*.p12|All Files (*.*)|*.*".
            openFileDialog.Filter = filter + "|All Files (*.*)|*.*";

            if (openFileDialog.ShowDialog() == DialogResult.OK)
            {
                // The target box gets the file name only on OK. Cancelling leaves the existing
                // path and returns false.
                target.Text = openFileDialog.FileName;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Shows the item's path, password and mp() text. The z(D()) text is appended on a new line
        /// only when it is not empty. The item then becomes the selection.
        /// </summary>
        void ShowPemKey(CertificateItem certificate)
        {
            pemPathTextBox.Text = CertificateUtil.z(certificate.t());
            pemPasswordTextBox.Text = certificate.V();
            pemKeyTextBox.Text = certificate.mp();

            string encoded = CertificateUtil.z(certificate.D());
            if (encoded.Length > 0) pemKeyTextBox.Text += "\r\n" + encoded;

            selectedCertificate = certificate;
            clearButton.Enabled = okButton.Enabled = true;
        }
        /// <summary>
        /// Works like ShowPemKey but fills the PPK tab's controls.
        /// </summary>
        void ShowPpkKey(CertificateItem certificate)
        {
            ppkPathTextBox.Text = CertificateUtil.z(certificate.t());
            ppkPasswordTextBox.Text = certificate.V();
            ppkKeyTextBox.Text = certificate.mp();

            string encoded = CertificateUtil.z(certificate.D());
            if (encoded.Length > 0) ppkKeyTextBox.Text += "\r\n" + encoded;

            selectedCertificate = certificate;
            clearButton.Enabled = okButton.Enabled = true;
        }
        /// <summary>
        /// ModifiedChanged fires only when the flag flips, so only a user edit that sets it true is
        /// handled. Each path resets Modified to false so the next edit raises the event again.
        /// </summary>
        void OnPublicKeyDataChanged(object sender, EventArgs e)
        {
            if (publicKeyDataTextBox.Modified)
            {
                try
                {
                    string text = publicKeyDataTextBox.Text;

                    // An empty box clears the selection and disables OK and Clear.
                    if (text.Length == 0)
                    {
                        ShowPublicKey(null);
                    }
                    else
                    {
                        // Pasted text is converted with fN and wrapped through the byte-array
                        // constructor.
                        byte[] data = CertificateUtil.fN(text);
                        ShowPublicKey(new CertificateItem(data));
                    }
                }
                catch (Exception ex)
                {
                    // Reset on a parse failure too, so the next edit is handled again.
                    publicKeyDataTextBox.Modified = false;
                    MessageBox.Show(this, ex.Message, "Error Parsing Public Key Data", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
        }
        /// <summary>
        /// Items with o() of 8 show their path and the z(D()) data. Other items clear the path and
        /// show z(t()) in the data box. A null item disables OK and Clear.
        /// </summary>
        void ShowPublicKey(CertificateItem certificate)
        {
            if (certificate != null)
            {
                if (certificate.o() == 8)
                {
                    publicKeyPathTextBox.Text = CertificateUtil.z(certificate.t());
                    publicKeyDataTextBox.Text = CertificateUtil.z(certificate.D());
                }
                else
                {
                    publicKeyPathTextBox.Text = "";
                    publicKeyDataTextBox.Text = CertificateUtil.z(certificate.t());
                }

                clearButton.Enabled = okButton.Enabled = true;
            }
            else
            {
                clearButton.Enabled = okButton.Enabled = false;
            }

            // Runs after the text is set, so the handler treats the new text as already processed.
            publicKeyDataTextBox.Modified = false;
            selectedCertificate = certificate;
        }
        void OnSshKeyDataChanged(object sender, EventArgs e)
        {
            if (sshKeyDataTextBox.Modified)
            {
                try
                {
                    string text = sshKeyDataTextBox.Text;

                    if (text.Length == 0)
                    {
                        ShowSshKey(null);
                    }
                    else
                    {
                        byte[] data = CertificateUtil.fN(text);
                        // Pasted SSH data becomes a type 10 item. Opened files become type 13, and
                        // both types map to this tab in ApplySelectedCertificate.
                        ShowSshKey(new CertificateItem(10, data, "", "*"));
                    }
                }
                catch (Exception ex)
                {
                    sshKeyDataTextBox.Modified = false;
                    MessageBox.Show(this, ex.Message, "Error Parsing SSH Public Key Data", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
        }
        /// <summary>
        /// Null disables OK and Clear. Otherwise the z(D()) text replaces the box contents.
        /// </summary>
        void ShowSshKey(CertificateItem certificate)
        {
            if (certificate != null)
            {
                sshKeyDataTextBox.Text = CertificateUtil.z(certificate.D());
                clearButton.Enabled = okButton.Enabled = true;
            }
            else
            {
                clearButton.Enabled = okButton.Enabled = false;
            }
            sshKeyDataTextBox.Modified = false;
            selectedCertificate = certificate;
        }
        /// <summary>
        /// Builds an item from the tab's path and password fields, with type codes 6, 14 and 13
        /// matching the tabs in ApplySelectedCertificate. A failure while building the item shows
        /// an error and keeps the previous selection.
        /// </summary>
        void OnOpenClick(object sender, EventArgs e)
        {
            try
            {
                if (sender == pemOpenButton)
                {
                    ShowPemKey(new CertificateItem(6, pemPathTextBox.Text, pemPasswordTextBox.Text, "*"));
                }
                else if (sender == ppkOpenButton)
                {
                    ShowPpkKey(new CertificateItem(14, ppkPathTextBox.Text, ppkPasswordTextBox.Text, "*"));
                }
                else if (sender == publicKeyOpenButton)
                {
                    ShowPublicKey(new CertificateItem(publicKeyPathTextBox.Text));
                }
                else if (sender == sshOpenButton)
                {
                    ShowSshKey(new CertificateItem(13, sshPathTextBox.Text, "", "*"));
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(this, ex.Message, "Error Opening File", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
        void OnChangeUserClick(object sender, EventArgs e)
        {
            try
            {
                UserChangeDialog dialog = new UserChangeDialog();
                // The dialog receives whatever resourceManager holds through Resources.
                dialog.o(Resources());

                if ((dialog.ShowDialog(this) == DialogResult.OK))
                {
                    // After OK, the dialog's two values go to the account manager, then the user
                    // stores are listed again.
                    userAccountManager.a(dialog.j(), dialog.x());
                    LoadUserStores();
                }
            }
            catch (Exception ex)
            {
                // Q() is called on any failure, including one from LoadUserStores, before the
                // error is shown.
                userAccountManager.Q();
                MessageBox.Show(this, ex.Message, "Failed User Change", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        // Event Handlers
        void OnShowPasswordChanged(object sender, EventArgs e)
        {
            if (sender == showPasswordCheckBox)
            {
                // Only the PFX password box is toggled. The PEM and PPK password boxes stay
                // masked.
                pfxPasswordTextBox.UseSystemPasswordChar = !showPasswordCheckBox.Checked;
            }
        }

        public System.Resources.ResourceManager Resources()
        {
            return resourceManager;
        }

        /// <summary>
        /// The invariant culture lets month abbreviations parse the same way under any user locale.
        /// </summary>
        private static IFormatProvider formatProvider = CultureInfo.InvariantCulture;
        private static string FormatDate(string value)
        {
            // Input must match dd-MMM-yyyy HH:mm:ss exactly, or ParseExact throws FormatException.
            // The result uses the current culture's short date format.
            return DateTime.ParseExact(value, "dd-MMM-yyyy HH:mm:ss", formatProvider).ToShortDateString();
        }
    }

}
