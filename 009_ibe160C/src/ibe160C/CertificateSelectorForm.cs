/*
 * Runs a Windows Forms dialog that lets the user pick a certificate or key from a user or machine
 * certificate store, a PFX file, a PEM or PPK key file, a public key or certificate, or an SSH
 * public key. The form is also the event sink of its CertMgr. Store and certificate listing calls
 * on CertManager report each result through FireStoreList and FireCertList into scratch lists,
 * which the caller reads right after the call returns. Whatever the user picks ends up in
 * CurrentCertificate, which the protected Certificate property exposes. The property's setter
 * restores an earlier pick by switching to the matching tab and reloading its source.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Globalization;
using System.Resources;
using System.Windows.Forms;

namespace ibe160C
{
  internal class CertificateSelectorForm : System.Windows.Forms.Form, ICertMgrEvents
  {
    protected System.Windows.Forms.CheckBox cbShowPasswordPEM;
    protected Button CancelFormButton;
    protected Button OKButton;
    protected Button ClearButton;
    protected TabControl MainTabControl;
    protected TabPage SystemTabPage;
    protected TabPage UserTabPage;
    protected TabPage PfxTabPage;
    protected TabPage PemTabPage;
    protected TabPage PpkTabPage;
    protected TabPage PublicTabPage;
    protected TabPage PublicSSHTabPage;
    protected GroupBox SystemStoreBox;
    protected GroupBox CertificatesBox;
    protected ComboBox StoreSelection;
    protected ListView SystemListView;
    protected ColumnHeader ColumnIssuedTo;
    protected ColumnHeader ColumnIssuedBy;
    protected ColumnHeader ColumnExpirationDate;
    protected GroupBox UserCertificatesBox;
    protected ListView UserListView;
    protected ColumnHeader columnHeader1;
    protected ColumnHeader columnHeader2;
    protected ColumnHeader columnHeader3;
    protected GroupBox UserStoreBox;
    protected ComboBox UserStoreSelection;
    protected GroupBox UserAccountBox;
    protected GroupBox PfxCertificatesBox;
    protected ListView PfxListView;
    protected ColumnHeader columnHeader4;
    protected ColumnHeader columnHeader5;
    protected ColumnHeader columnHeader6;
    protected GroupBox PfxFileBox;
    protected Button PfxBrowseButton;
    protected GroupBox PemKeyBox;
    protected TextBox PemKeyText;
    protected GroupBox PpkKeyBox;
    protected TextBox PpkKeyText;
    protected TextBox PfxText;
    protected GroupBox PublicKeyDataBox;
    protected TextBox RawPublicKeyTextBox;
    protected GroupBox PublicKeyBox;
    protected Button PublicKeyOpenButton;
    protected Button PublicKeyBrowseButton;
    protected TextBox PublicKeyTextFile;
    protected OpenFileDialog openFileDialog1;
    protected Label UserNameLabel;
    protected Button ChangeUserButton;
    protected Label PfxPasswordLabel;
    protected TextBox PfxPasswordText;
    protected Label PfxFileLabel;
    protected GroupBox PemFileBox;
    protected Label PemPasswordLabel;
    protected TextBox pemPwd;
    protected Label PemFileLabel;
    protected Button pemOpenButton;
    protected TextBox pemFilename;
    protected Button pemPathBrowseButton;
    protected GroupBox PpkFileBox;
    protected Label PpkPasswordLabel;
    protected TextBox ppkFilePassword;
    protected Label PpkFileLabel;
    protected Button ppkOpenButton;
    protected TextBox ppkPath;
    protected Button ppkPathBrowseButton;
    protected GroupBox SSHPublicKeyDataBox;
    protected TextBox SSHPublicKeyData;
    protected GroupBox SSHPublicKeyBox;
    protected Button SSHPublicKeyOpenButton;
    protected Button SSHPublicKeyBrowseButton;
    protected TextBox SSHPublicKeyFile;
    private ResourceManager resources;

    /// <summary>
    /// Parses the certificate's expiration text with the exact pattern and the invariant culture,
    /// then renders it as a short date in the current culture. A string in any other shape makes
    /// ParseExact throw, and that exception reaches whoever called PopulateCertificateList.
    /// </summary>
    private static string FormatDate(string s)
    {
      return DateTime.ParseExact(s, "dd-MMM-yyyy HH:mm:ss", Culture).ToShortDateString();
    }

    /// <summary>
    /// Builds the form in public-key mode, with privateKeys false, so all seven tabs stay.
    /// </summary>
    public CertificateSelectorForm()
      : this(false)
    {
    }

    /// <summary>
    /// The entry the dialog yields; null means nothing is picked.
    /// </summary>
    private CertificateInfo CurrentCertificate = null;
    /// <summary>
    /// Created with this form as both arguments, so its callbacks land in the ICertMgrEvents
    /// methods below.
    /// </summary>
    private CertMgr CertManager = null;
    /// <summary>
    /// Holds the impersonation started by the Change User button and reverted when that fails.
    /// </summary>
    private UserImpersonator Common = null;

    /// <summary>
    /// Scratch buffer that FireCertList fills during ListStoreCertificates; PopulateCertificateList
    /// clears it before and after each use.
    /// </summary>
    private ArrayList ResultCertificates = new ArrayList();

    /// <summary>
    /// Scratch buffer that FireStoreList fills while LoadCertStore lists store names.
    /// </summary>
    private ArrayList ResultNames = new ArrayList();

    /// <summary>
    /// When true, certificates without a private key are dropped, both public-key tabs are removed
    /// and the PEM browse filter narrows to private key files.
    /// </summary>
    private bool PrivateKeysOnly = false;

    /// <summary>
    /// InitializeComponent must run first, because the later steps touch its controls. The explicit
    /// SelectedIndexChanged call loads the User Store tab's store list whether or not setting
    /// SelectedTab raised the event.
    /// </summary>
    public CertificateSelectorForm(bool privateKeys)
    {
      PrivateKeysOnly = privateKeys;
      InitializeComponent();
      CertManager = new CertMgr(this, this);
      Common = new UserImpersonator();
      if (PrivateKeysOnly)
      {
        this.Name = "PrivateKeySelectorForm";
        this.Text = "Select a Private Key";
        MainTabControl.TabPages.Remove(PublicTabPage);
        MainTabControl.TabPages.Remove(PublicSSHTabPage);
      }
      MainTabControl.SelectedTab = UserTabPage;
      SelectedIndexChanged((object) null, (EventArgs) null);
    }

    /// <summary>
    /// Builds the seven tabs. OK and Clear start disabled and are enabled only once something is
    /// selected. OK and Cancel carry DialogResult values, so either one closes the dialog. The
    /// three certificate list views share List_Click. Every Browse button shares
    /// OpenFilenameBrowse_Click and every file Open button shares BrowseFilenameOpen_Click; both
    /// handlers work out which button was pressed by comparing the sender.
    /// </summary>
    private void InitializeComponent()
    {
      this.CancelFormButton = new Button();
      this.OKButton = new Button();
      this.ClearButton = new Button();
      this.openFileDialog1 = new OpenFileDialog();
      this.MainTabControl = new TabControl();
      this.UserTabPage = new TabPage();
      this.UserAccountBox = new GroupBox();
      this.UserNameLabel = new Label();
      this.ChangeUserButton = new Button();
      this.UserCertificatesBox = new GroupBox();
      this.UserListView = new ListView();
      this.columnHeader1 = new ColumnHeader();
      this.columnHeader2 = new ColumnHeader();
      this.columnHeader3 = new ColumnHeader();
      this.UserStoreBox = new GroupBox();
      this.UserStoreSelection = new ComboBox();
      this.SystemTabPage = new TabPage();
      this.CertificatesBox = new GroupBox();
      this.SystemListView = new ListView();
      this.ColumnIssuedTo = new ColumnHeader();
      this.ColumnIssuedBy = new ColumnHeader();
      this.ColumnExpirationDate = new ColumnHeader();
      this.SystemStoreBox = new GroupBox();
      this.StoreSelection = new ComboBox();
      this.PfxTabPage = new TabPage();
      this.PfxCertificatesBox = new GroupBox();
      this.PfxListView = new ListView();
      this.columnHeader4 = new ColumnHeader();
      this.columnHeader5 = new ColumnHeader();
      this.columnHeader6 = new ColumnHeader();
      this.PfxFileBox = new GroupBox();
      this.cbShowPasswordPEM = new System.Windows.Forms.CheckBox();
      this.PfxPasswordLabel = new Label();
      this.PfxText = new TextBox();
      this.PfxPasswordText = new TextBox();
      this.PfxBrowseButton = new Button();
      this.PfxFileLabel = new Label();
      this.PemTabPage = new TabPage();
      this.PemFileBox = new GroupBox();
      this.PemPasswordLabel = new Label();
      this.pemPwd = new TextBox();
      this.PemFileLabel = new Label();
      this.pemOpenButton = new Button();
      this.pemFilename = new TextBox();
      this.pemPathBrowseButton = new Button();
      this.PemKeyBox = new GroupBox();
      this.PemKeyText = new TextBox();
      this.PpkTabPage = new TabPage();
      this.PpkFileBox = new GroupBox();
      this.PpkPasswordLabel = new Label();
      this.ppkFilePassword = new TextBox();
      this.PpkFileLabel = new Label();
      this.ppkOpenButton = new Button();
      this.ppkPath = new TextBox();
      this.ppkPathBrowseButton = new Button();
      this.PpkKeyBox = new GroupBox();
      this.PpkKeyText = new TextBox();
      this.PublicTabPage = new TabPage();
      this.PublicKeyDataBox = new GroupBox();
      this.RawPublicKeyTextBox = new TextBox();
      this.PublicKeyBox = new GroupBox();
      this.PublicKeyOpenButton = new Button();
      this.PublicKeyTextFile = new TextBox();
      this.PublicKeyBrowseButton = new Button();
      this.PublicSSHTabPage = new TabPage();
      this.SSHPublicKeyDataBox = new GroupBox();
      this.SSHPublicKeyData = new TextBox();
      this.SSHPublicKeyBox = new GroupBox();
      this.SSHPublicKeyOpenButton = new Button();
      this.SSHPublicKeyFile = new TextBox();
      this.SSHPublicKeyBrowseButton = new Button();
      this.MainTabControl.SuspendLayout();
      this.UserTabPage.SuspendLayout();
      this.UserAccountBox.SuspendLayout();
      this.UserCertificatesBox.SuspendLayout();
      this.UserStoreBox.SuspendLayout();
      this.SystemTabPage.SuspendLayout();
      this.CertificatesBox.SuspendLayout();
      this.SystemStoreBox.SuspendLayout();
      this.PfxTabPage.SuspendLayout();
      this.PfxCertificatesBox.SuspendLayout();
      this.PfxFileBox.SuspendLayout();
      this.PemTabPage.SuspendLayout();
      this.PemFileBox.SuspendLayout();
      this.PemKeyBox.SuspendLayout();
      this.PpkTabPage.SuspendLayout();
      this.PpkFileBox.SuspendLayout();
      this.PpkKeyBox.SuspendLayout();
      this.PublicTabPage.SuspendLayout();
      this.PublicKeyDataBox.SuspendLayout();
      this.PublicKeyBox.SuspendLayout();
      this.PublicSSHTabPage.SuspendLayout();
      this.SSHPublicKeyDataBox.SuspendLayout();
      this.SuspendLayout();
      this.CancelFormButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
      this.CancelFormButton.DialogResult = DialogResult.Cancel;
      this.CancelFormButton.Location = new Point(525, 334);
      this.CancelFormButton.Name = nameof(CancelFormButton);
      this.CancelFormButton.Size = new Size(75, 23);
      this.CancelFormButton.TabIndex = 6;
      this.CancelFormButton.Text = "Cancel";
      this.OKButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
      this.OKButton.DialogResult = DialogResult.OK;
      this.OKButton.Location = new Point(444, 334);
      this.OKButton.Name = nameof(OKButton);
      this.OKButton.Size = new Size(75, 23);
      this.OKButton.TabIndex = 5;
      this.OKButton.Text = "OK";
      this.OKButton.Enabled = false;
      this.ClearButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
      this.ClearButton.Location = new Point(12, 334);
      this.ClearButton.Name = nameof(ClearButton);
      this.ClearButton.Size = new Size(75, 23);
      this.ClearButton.TabIndex = 6;
      this.ClearButton.Text = "Clear";
      this.ClearButton.Click += new EventHandler(this.Clear_Click);
      this.ClearButton.Enabled = false;
      this.MainTabControl.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
      this.MainTabControl.Controls.Add((Control) this.SystemTabPage);
      this.MainTabControl.Controls.Add((Control) this.UserTabPage);
      this.MainTabControl.Controls.Add((Control) this.PfxTabPage);
      this.MainTabControl.Controls.Add((Control) this.PemTabPage);
      this.MainTabControl.Controls.Add((Control) this.PpkTabPage);
      this.MainTabControl.Controls.Add((Control) this.PublicTabPage);
      this.MainTabControl.Controls.Add((Control) this.PublicSSHTabPage);
      this.MainTabControl.Location = new Point(12, 12);
      this.MainTabControl.Name = nameof(MainTabControl);
      this.MainTabControl.SelectedIndex = 0;
      this.MainTabControl.Size = new Size(588, 316);
      this.MainTabControl.TabIndex = 7;
      this.MainTabControl.SelectedIndexChanged += new EventHandler(this.SelectedIndexChanged);
      this.SystemTabPage.Controls.Add((Control) this.CertificatesBox);
      this.SystemTabPage.Controls.Add((Control) this.SystemStoreBox);
      this.SystemTabPage.Location = new Point(4, 22);
      this.SystemTabPage.Name = nameof(SystemTabPage);
      this.SystemTabPage.Size = new Size(580, 290);
      this.SystemTabPage.TabIndex = 0;
      this.SystemTabPage.Text = "System Store";
      this.CertificatesBox.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
      this.CertificatesBox.Controls.Add((Control) this.SystemListView);
      this.CertificatesBox.Location = new Point(3, 55);
      this.CertificatesBox.Name = nameof(CertificatesBox);
      this.CertificatesBox.Size = new Size(574, 232);
      this.CertificatesBox.TabIndex = 1;
      this.CertificatesBox.TabStop = false;
      this.CertificatesBox.Text = "Certificates";
      this.SystemListView.AllowColumnReorder = true;
      this.SystemListView.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
      this.SystemListView.Columns.AddRange(new ColumnHeader[3]
      {
        this.ColumnIssuedTo,
        this.ColumnIssuedBy,
        this.ColumnExpirationDate
      });
      this.SystemListView.Location = new Point(6, 19);
      this.SystemListView.Name = nameof(SystemListView);
      this.SystemListView.MultiSelect = false;
      this.SystemListView.HideSelection = false;
      this.SystemListView.FullRowSelect = true;
      this.SystemListView.Size = new Size(562, 207);
      this.SystemListView.TabIndex = 0;
      this.SystemListView.View = View.Details;
      this.SystemListView.Click += new EventHandler(this.List_Click);
      this.ColumnIssuedTo.Text = "Issued To";
      this.ColumnIssuedTo.Width = 204;
      this.ColumnIssuedBy.Text = "Issued By";
      this.ColumnIssuedBy.Width = 204;
      this.ColumnExpirationDate.Text = "Expiration Date";
      this.ColumnExpirationDate.Width = 150;
      this.SystemStoreBox.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
      this.SystemStoreBox.Controls.Add((Control) this.StoreSelection);
      this.SystemStoreBox.Location = new Point(3, 3);
      this.SystemStoreBox.Name = nameof(SystemStoreBox);
      this.SystemStoreBox.Size = new Size(574, 46);
      this.SystemStoreBox.TabIndex = 0;
      this.SystemStoreBox.TabStop = false;
      this.SystemStoreBox.Text = "Store";
      this.StoreSelection.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
      this.StoreSelection.Location = new Point(6, 19);
      this.StoreSelection.Name = nameof(StoreSelection);
      this.StoreSelection.Size = new Size(562, 21);
      this.StoreSelection.TabIndex = 0;
      this.StoreSelection.SelectedIndexChanged += new EventHandler(this.StoreSelection_SelectedIndexChanged);
      this.UserTabPage.Controls.Add((Control) this.UserAccountBox);
      this.UserTabPage.Controls.Add((Control) this.UserCertificatesBox);
      this.UserTabPage.Controls.Add((Control) this.UserStoreBox);
      this.UserTabPage.Location = new Point(4, 22);
      this.UserTabPage.Name = nameof(UserTabPage);
      this.UserTabPage.Size = new Size(580, 290);
      this.UserTabPage.TabIndex = 1;
      this.UserTabPage.Text = "User Store";
      this.UserAccountBox.Anchor = AnchorStyles.Top | AnchorStyles.Right;
      this.UserAccountBox.Controls.Add((Control) this.UserNameLabel);
      this.UserAccountBox.Controls.Add((Control) this.ChangeUserButton);
      this.UserAccountBox.Location = new Point(329, 3);
      this.UserAccountBox.Name = nameof(UserAccountBox);
      this.UserAccountBox.Size = new Size(248, 46);
      this.UserAccountBox.TabIndex = 1;
      this.UserAccountBox.TabStop = false;
      this.UserAccountBox.Text = "User Account";
      this.UserNameLabel.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
      this.UserNameLabel.Location = new Point(6, 22);
      this.UserNameLabel.Name = nameof(UserNameLabel);
      this.UserNameLabel.Size = new Size(155, 18);
      this.UserNameLabel.TabIndex = 0;
      this.UserNameLabel.Text = "Current User";
      this.ChangeUserButton.Location = new Point(167, 17);
      this.ChangeUserButton.Name = nameof(ChangeUserButton);
      this.ChangeUserButton.Size = new Size(75, 23);
      this.ChangeUserButton.TabIndex = 1;
      this.ChangeUserButton.Text = "Change...";
      this.ChangeUserButton.Click += new EventHandler(this.ChangeUserButton_Click);
      this.UserCertificatesBox.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
      this.UserCertificatesBox.Controls.Add((Control) this.UserListView);
      this.UserCertificatesBox.Location = new Point(3, 55);
      this.UserCertificatesBox.Name = nameof(UserCertificatesBox);
      this.UserCertificatesBox.Size = new Size(574, 232);
      this.UserCertificatesBox.TabIndex = 2;
      this.UserCertificatesBox.TabStop = false;
      this.UserCertificatesBox.Text = "Certificates";
      this.UserListView.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
      this.UserListView.Columns.AddRange(new ColumnHeader[3]
      {
        this.columnHeader1,
        this.columnHeader2,
        this.columnHeader3
      });
      this.UserListView.Location = new Point(6, 19);
      this.UserListView.Name = nameof(UserListView);
      this.UserListView.MultiSelect = false;
      this.UserListView.HideSelection = false;
      this.UserListView.FullRowSelect = true;
      this.UserListView.Size = new Size(562, 207);
      this.UserListView.TabIndex = 0;
      this.UserListView.View = View.Details;
      this.UserListView.Click += new EventHandler(this.List_Click);
      this.columnHeader1.Text = "Issued To";
      this.columnHeader1.Width = 204;
      this.columnHeader2.Text = "Issued By";
      this.columnHeader2.Width = 204;
      this.columnHeader3.Text = "Expiration Date";
      this.columnHeader3.Width = 150;
      this.UserStoreBox.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
      this.UserStoreBox.Controls.Add((Control) this.UserStoreSelection);
      this.UserStoreBox.Location = new Point(3, 3);
      this.UserStoreBox.Name = nameof(UserStoreBox);
      this.UserStoreBox.Size = new Size(320, 46);
      this.UserStoreBox.TabIndex = 0;
      this.UserStoreBox.TabStop = false;
      this.UserStoreBox.Text = "Store";
      this.UserStoreSelection.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
      this.UserStoreSelection.Location = new Point(6, 19);
      this.UserStoreSelection.Name = nameof(UserStoreSelection);
      this.UserStoreSelection.Size = new Size(308, 21);
      this.UserStoreSelection.TabIndex = 0;
      this.UserStoreSelection.SelectedIndexChanged += new System.EventHandler(this.UserStoreSelection_SelectedIndexChanged);
      this.PfxTabPage.Controls.Add((Control) this.PfxCertificatesBox);
      this.PfxTabPage.Controls.Add((Control) this.PfxFileBox);
      this.PfxTabPage.Location = new Point(4, 22);
      this.PfxTabPage.Name = nameof(PfxTabPage);
      this.PfxTabPage.Size = new Size(580, 290);
      this.PfxTabPage.TabIndex = 2;
      this.PfxTabPage.Text = "PFX File";
      this.PfxCertificatesBox.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
      this.PfxCertificatesBox.Controls.Add((Control) this.PfxListView);
      this.PfxCertificatesBox.Location = new Point(3, 83);
      this.PfxCertificatesBox.Name = nameof(PfxCertificatesBox);
      this.PfxCertificatesBox.Size = new Size(574, 204);
      this.PfxCertificatesBox.TabIndex = 1;
      this.PfxCertificatesBox.TabStop = false;
      this.PfxCertificatesBox.Text = "Certificates";
      this.PfxListView.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
      this.PfxListView.Columns.AddRange(new ColumnHeader[3]
      {
        this.columnHeader4,
        this.columnHeader5,
        this.columnHeader6
      });
      this.PfxListView.Location = new Point(6, 19);
      this.PfxListView.Name = nameof(PfxListView);
      this.PfxListView.MultiSelect = false;
      this.PfxListView.HideSelection = false;
      this.PfxListView.FullRowSelect = true;
      this.PfxListView.Size = new Size(562, 179);
      this.PfxListView.TabIndex = 0;
      this.PfxListView.View = View.Details;
      this.PfxListView.Click += new EventHandler(this.List_Click);
      this.columnHeader4.Text = "Issued To";
      this.columnHeader4.Width = 204;
      this.columnHeader5.Text = "Issued By";
      this.columnHeader5.Width = 204;
      this.columnHeader6.Text = "Expiration Date";
      this.columnHeader6.Width = 150;
      this.PfxFileBox.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
      this.PfxFileBox.Controls.Add((Control) this.cbShowPasswordPEM);
      this.PfxFileBox.Controls.Add((Control) this.PfxPasswordLabel);
      this.PfxFileBox.Controls.Add((Control) this.PfxText);
      this.PfxFileBox.Controls.Add((Control) this.PfxPasswordText);
      this.PfxFileBox.Controls.Add((Control) this.PfxBrowseButton);
      this.PfxFileBox.Controls.Add((Control) this.PfxFileLabel);
      this.PfxFileBox.Location = new Point(3, 3);
      this.PfxFileBox.Name = nameof(PfxFileBox);
      this.PfxFileBox.Size = new Size(574, 74);
      this.PfxFileBox.TabIndex = 0;
      this.PfxFileBox.TabStop = false;
      this.PfxFileBox.Text = "PFX File";
      this.cbShowPasswordPEM.AutoSize = true;
      this.cbShowPasswordPEM.Location = new System.Drawing.Point(466, 49);
      this.cbShowPasswordPEM.Name = nameof(cbShowPasswordPEM);
      this.cbShowPasswordPEM.Size = new System.Drawing.Size(102, 17);
      this.cbShowPasswordPEM.TabIndex = 5;
      this.cbShowPasswordPEM.Text = "Show Password";
      this.cbShowPasswordPEM.UseVisualStyleBackColor = true;
      this.cbShowPasswordPEM.CheckedChanged += new System.EventHandler(this.ShowPasswordPem_CheckedChanged);
      this.PfxPasswordLabel.Location = new Point(6, 50);
      this.PfxPasswordLabel.Name = nameof(PfxPasswordLabel);
      this.PfxPasswordLabel.Size = new Size(120, 13);
      this.PfxPasswordLabel.TabIndex = 3;
      this.PfxPasswordLabel.Text = "Password (Optional):";
      this.PfxText.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
      this.PfxText.Location = new Point(132, 18);
      this.PfxText.Name = nameof(PfxText);
      this.PfxText.Size = new Size(328, 20);
      this.PfxText.TabIndex = 1;
      this.PfxPasswordText.Location = new Point(132, 47);
      this.PfxPasswordText.Name = nameof(PfxPasswordText);
      this.PfxPasswordText.Size = new Size(328, 20);
      this.PfxPasswordText.TabIndex = 4;
      this.PfxPasswordText.UseSystemPasswordChar = true;
      this.PfxBrowseButton.Anchor = AnchorStyles.Top | AnchorStyles.Right;
      this.PfxBrowseButton.Location = new Point(466, 16);
      this.PfxBrowseButton.Name = nameof(PfxBrowseButton);
      this.PfxBrowseButton.Size = new Size(75, 23);
      this.PfxBrowseButton.TabIndex = 2;
      this.PfxBrowseButton.Text = "Open";
      this.PfxBrowseButton.Click += new EventHandler(this.OpenFilenameBrowse_Click);
      this.PfxFileLabel.Location = new Point(6, 21);
      this.PfxFileLabel.Name = nameof(PfxFileLabel);
      this.PfxFileLabel.Size = new Size(120, 13);
      this.PfxFileLabel.TabIndex = 0;
      this.PfxFileLabel.Text = "PFX File Location:";
      this.PemTabPage.Controls.Add((Control) this.PemFileBox);
      this.PemTabPage.Controls.Add((Control) this.PemKeyBox);
      this.PemTabPage.Location = new Point(4, 22);
      this.PemTabPage.Name = nameof(PemTabPage);
      this.PemTabPage.Size = new Size(580, 290);
      this.PemTabPage.TabIndex = 3;
      this.PemTabPage.Text = "PEM";
      this.PemFileBox.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
      this.PemFileBox.Controls.Add((Control) this.PemPasswordLabel);
      this.PemFileBox.Controls.Add((Control) this.pemPwd);
      this.PemFileBox.Controls.Add((Control) this.PemFileLabel);
      this.PemFileBox.Controls.Add((Control) this.pemOpenButton);
      this.PemFileBox.Controls.Add((Control) this.pemFilename);
      this.PemFileBox.Controls.Add((Control) this.pemPathBrowseButton);
      this.PemFileBox.Location = new Point(3, 3);
      this.PemFileBox.Name = nameof(PemFileBox);
      this.PemFileBox.Size = new Size(574, 74);
      this.PemFileBox.TabIndex = 0;
      this.PemFileBox.TabStop = false;
      this.PemFileBox.Text = "PEM File";
      this.PemPasswordLabel.Location = new Point(6, 50);
      this.PemPasswordLabel.Name = nameof(PemPasswordLabel);
      this.PemPasswordLabel.Size = new Size(120, 13);
      this.PemPasswordLabel.TabIndex = 3;
      this.PemPasswordLabel.Text = "Password (Optional):";
      this.pemPwd.Location = new Point(132, 47);
      this.pemPwd.Name = nameof(pemPwd);
      this.pemPwd.Size = new Size(200, 20);
      this.pemPwd.TabIndex = 4;
      this.pemPwd.UseSystemPasswordChar = true;
      this.PemFileLabel.Location = new Point(6, 21);
      this.PemFileLabel.Name = nameof(PemFileLabel);
      this.PemFileLabel.Size = new Size(120, 13);
      this.PemFileLabel.TabIndex = 0;
      this.PemFileLabel.Text = "PEM File Location:";
      this.pemOpenButton.Anchor = AnchorStyles.Top | AnchorStyles.Right;
      this.pemOpenButton.Location = new Point(493, 45);
      this.pemOpenButton.Name = "bPEMOpen";
      this.pemOpenButton.Size = new Size(75, 23);
      this.pemOpenButton.TabIndex = 5;
      this.pemOpenButton.Text = "Open";
      this.pemOpenButton.Click += new EventHandler(this.BrowseFilenameOpen_Click);
      this.pemFilename.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
      this.pemFilename.Location = new Point(132, 18);
      this.pemFilename.Name = nameof(pemFilename);
      this.pemFilename.Size = new Size(355, 20);
      this.pemFilename.TabIndex = 1;
      this.pemPathBrowseButton.Anchor = AnchorStyles.Top | AnchorStyles.Right;
      this.pemPathBrowseButton.Location = new Point(493, 16);
      this.pemPathBrowseButton.Name = "bPEMBrowse";
      this.pemPathBrowseButton.Size = new Size(75, 23);
      this.pemPathBrowseButton.TabIndex = 2;
      this.pemPathBrowseButton.Text = "Browse...";
      this.pemPathBrowseButton.Click += new EventHandler(this.OpenFilenameBrowse_Click);
      this.PemKeyBox.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
      this.PemKeyBox.Controls.Add((Control) this.PemKeyText);
      this.PemKeyBox.Location = new Point(3, 83);
      this.PemKeyBox.Name = nameof(PemKeyBox);
      this.PemKeyBox.Size = new Size(574, 204);
      this.PemKeyBox.TabIndex = 1;
      this.PemKeyBox.TabStop = false;
      this.PemKeyBox.Text = "PEM-Encoded Key";
      this.PemKeyText.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
      this.PemKeyText.Font = new Font("Courier New", 8.25f);
      this.PemKeyText.Location = new Point(6, 19);
      this.PemKeyText.Multiline = true;
      this.PemKeyText.Name = nameof(PemKeyText);
      this.PemKeyText.ScrollBars = ScrollBars.Both;
      this.PemKeyText.Size = new Size(562, 179);
      this.PemKeyText.TabIndex = 0;
      this.PpkTabPage.Controls.Add((Control) this.PpkFileBox);
      this.PpkTabPage.Controls.Add((Control) this.PpkKeyBox);
      this.PpkTabPage.Location = new Point(4, 22);
      this.PpkTabPage.Name = nameof(PpkTabPage);
      this.PpkTabPage.Size = new Size(580, 290);
      this.PpkTabPage.TabIndex = 3;
      this.PpkTabPage.Text = "PPK";
      this.PpkFileBox.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
      this.PpkFileBox.Controls.Add((Control) this.PpkPasswordLabel);
      this.PpkFileBox.Controls.Add((Control) this.ppkFilePassword);
      this.PpkFileBox.Controls.Add((Control) this.PpkFileLabel);
      this.PpkFileBox.Controls.Add((Control) this.ppkOpenButton);
      this.PpkFileBox.Controls.Add((Control) this.ppkPath);
      this.PpkFileBox.Controls.Add((Control) this.ppkPathBrowseButton);
      this.PpkFileBox.Location = new Point(3, 3);
      this.PpkFileBox.Name = nameof(PpkFileBox);
      this.PpkFileBox.Size = new Size(574, 74);
      this.PpkFileBox.TabIndex = 0;
      this.PpkFileBox.TabStop = false;
      this.PpkFileBox.Text = "PPK File";
      this.PpkPasswordLabel.Location = new Point(6, 50);
      this.PpkPasswordLabel.Name = nameof(PpkPasswordLabel);
      this.PpkPasswordLabel.Size = new Size(120, 13);
      this.PpkPasswordLabel.TabIndex = 3;
      this.PpkPasswordLabel.Text = "Password (Optional):";
      this.ppkFilePassword.Location = new Point(132, 47);
      this.ppkFilePassword.Name = nameof(ppkFilePassword);
      this.ppkFilePassword.Size = new Size(200, 20);
      this.ppkFilePassword.TabIndex = 4;
      this.ppkFilePassword.UseSystemPasswordChar = true;
      this.PpkFileLabel.Location = new Point(6, 21);
      this.PpkFileLabel.Name = nameof(PpkFileLabel);
      this.PpkFileLabel.Size = new Size(120, 13);
      this.PpkFileLabel.TabIndex = 0;
      this.PpkFileLabel.Text = "PPK File Location:";
      this.ppkOpenButton.Anchor = AnchorStyles.Top | AnchorStyles.Right;
      this.ppkOpenButton.Location = new Point(493, 45);
      this.ppkOpenButton.Name = "bPPKOpen";
      this.ppkOpenButton.Size = new Size(75, 23);
      this.ppkOpenButton.TabIndex = 5;
      this.ppkOpenButton.Text = "Open";
      this.ppkOpenButton.Click += new EventHandler(this.BrowseFilenameOpen_Click);
      this.ppkPath.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
      this.ppkPath.Location = new Point(132, 18);
      this.ppkPath.Name = nameof(ppkPath);
      this.ppkPath.Size = new Size(355, 20);
      this.ppkPath.TabIndex = 1;
      this.ppkPathBrowseButton.Anchor = AnchorStyles.Top | AnchorStyles.Right;
      this.ppkPathBrowseButton.Location = new Point(493, 16);
      this.ppkPathBrowseButton.Name = "bPPKBrowse";
      this.ppkPathBrowseButton.Size = new Size(75, 23);
      this.ppkPathBrowseButton.TabIndex = 2;
      this.ppkPathBrowseButton.Text = "Browse...";
      this.ppkPathBrowseButton.Click += new EventHandler(this.OpenFilenameBrowse_Click);
      this.PpkKeyBox.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
      this.PpkKeyBox.Controls.Add((Control) this.PpkKeyText);
      this.PpkKeyBox.Location = new Point(3, 83);
      this.PpkKeyBox.Name = nameof(PpkKeyBox);
      this.PpkKeyBox.Size = new Size(574, 204);
      this.PpkKeyBox.TabIndex = 1;
      this.PpkKeyBox.TabStop = false;
      this.PpkKeyBox.Text = "PEM-Encoded Key";
      this.PpkKeyText.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
      this.PpkKeyText.Font = new Font("Courier New", 8.25f);
      this.PpkKeyText.Location = new Point(6, 19);
      this.PpkKeyText.Multiline = true;
      this.PpkKeyText.Name = nameof(PpkKeyText);
      this.PpkKeyText.ScrollBars = ScrollBars.Both;
      this.PpkKeyText.Size = new Size(562, 179);
      this.PpkKeyText.TabIndex = 0;
      this.PublicTabPage.Controls.Add((Control) this.PublicKeyDataBox);
      this.PublicTabPage.Controls.Add((Control) this.PublicKeyBox);
      this.PublicTabPage.Location = new Point(4, 22);
      this.PublicTabPage.Name = nameof(PublicTabPage);
      this.PublicTabPage.Size = new Size(580, 290);
      this.PublicTabPage.TabIndex = 4;
      this.PublicTabPage.Text = "Public Key / Certificate";
      this.PublicKeyDataBox.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
      this.PublicKeyDataBox.Controls.Add((Control) this.RawPublicKeyTextBox);
      this.PublicKeyDataBox.Location = new Point(3, 55);
      this.PublicKeyDataBox.Name = nameof(PublicKeyDataBox);
      this.PublicKeyDataBox.Size = new Size(574, 232);
      this.PublicKeyDataBox.TabIndex = 1;
      this.PublicKeyDataBox.TabStop = false;
      this.PublicKeyDataBox.Text = "Public Key Data";
      this.RawPublicKeyTextBox.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
      this.RawPublicKeyTextBox.Font = new Font("Courier New", 8.25f, FontStyle.Regular, GraphicsUnit.Point, (byte) 0);
      this.RawPublicKeyTextBox.Location = new Point(6, 19);
      this.RawPublicKeyTextBox.Multiline = true;
      this.RawPublicKeyTextBox.Name = nameof(RawPublicKeyTextBox);
      this.RawPublicKeyTextBox.ScrollBars = ScrollBars.Both;
      this.RawPublicKeyTextBox.Size = new Size(562, 207);
      this.RawPublicKeyTextBox.TabIndex = 0;
      this.RawPublicKeyTextBox.ModifiedChanged += new EventHandler(this.RawPublicKeyTextBox_ModifiedChanged);
      this.PublicKeyBox.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
      this.PublicKeyBox.Controls.Add((Control) this.PublicKeyOpenButton);
      this.PublicKeyBox.Controls.Add((Control) this.PublicKeyTextFile);
      this.PublicKeyBox.Controls.Add((Control) this.PublicKeyBrowseButton);
      this.PublicKeyBox.Location = new Point(3, 3);
      this.PublicKeyBox.Name = nameof(PublicKeyBox);
      this.PublicKeyBox.Size = new Size(574, 46);
      this.PublicKeyBox.TabIndex = 0;
      this.PublicKeyBox.TabStop = false;
      this.PublicKeyBox.Text = "Public Key";
      this.PublicKeyOpenButton.Anchor = AnchorStyles.Top | AnchorStyles.Right;
      this.PublicKeyOpenButton.Location = new Point(493, 17);
      this.PublicKeyOpenButton.Name = nameof(PublicKeyOpenButton);
      this.PublicKeyOpenButton.Size = new Size(75, 23);
      this.PublicKeyOpenButton.TabIndex = 2;
      this.PublicKeyOpenButton.Text = "Open";
      this.PublicKeyOpenButton.Click += new EventHandler(this.BrowseFilenameOpen_Click);
      this.PublicKeyTextFile.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
      this.PublicKeyTextFile.Location = new Point(6, 19);
      this.PublicKeyTextFile.Name = nameof(PublicKeyTextFile);
      this.PublicKeyTextFile.Size = new Size(400, 20);
      this.PublicKeyTextFile.TabIndex = 0;
      this.PublicKeyBrowseButton.Anchor = AnchorStyles.Top | AnchorStyles.Right;
      this.PublicKeyBrowseButton.Location = new Point(412, 17);
      this.PublicKeyBrowseButton.Name = nameof(PublicKeyBrowseButton);
      this.PublicKeyBrowseButton.Size = new Size(75, 23);
      this.PublicKeyBrowseButton.TabIndex = 1;
      this.PublicKeyBrowseButton.Text = "Browse...";
      this.PublicKeyBrowseButton.Click += new EventHandler(this.OpenFilenameBrowse_Click);
      this.PublicSSHTabPage.Controls.Add((Control) this.SSHPublicKeyBox);
      this.PublicSSHTabPage.Controls.Add((Control) this.SSHPublicKeyDataBox);
      this.PublicSSHTabPage.Location = new Point(4, 22);
      this.PublicSSHTabPage.Name = nameof(PublicSSHTabPage);
      this.PublicSSHTabPage.Size = new Size(580, 290);
      this.PublicSSHTabPage.TabIndex = 5;
      this.PublicSSHTabPage.Text = "SSH Public Key";
      this.SSHPublicKeyDataBox.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
      this.SSHPublicKeyDataBox.Controls.Add((Control) this.SSHPublicKeyData);
      this.SSHPublicKeyDataBox.Location = new Point(3, 55);
      this.SSHPublicKeyDataBox.Name = nameof(SSHPublicKeyDataBox);
      this.SSHPublicKeyDataBox.Size = new Size(574, 232);
      this.SSHPublicKeyDataBox.TabIndex = 1;
      this.SSHPublicKeyDataBox.TabStop = false;
      this.SSHPublicKeyDataBox.Text = "SSH Public Key Data";
      this.SSHPublicKeyData.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
      this.SSHPublicKeyData.Font = new Font("Courier New", 8.25f, FontStyle.Regular, GraphicsUnit.Point, (byte) 0);
      this.SSHPublicKeyData.Location = new Point(6, 19);
      this.SSHPublicKeyData.Multiline = true;
      this.SSHPublicKeyData.Name = nameof(SSHPublicKeyData);
      this.SSHPublicKeyData.ScrollBars = ScrollBars.Both;
      this.SSHPublicKeyData.Size = new Size(562, 207);
      this.SSHPublicKeyData.TabIndex = 0;
      this.SSHPublicKeyData.ModifiedChanged += new System.EventHandler(this.SSHPublicKeyData_ModifiedChanged);
      this.SSHPublicKeyBox.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
      this.SSHPublicKeyBox.Controls.Add((Control) this.SSHPublicKeyOpenButton);
      this.SSHPublicKeyBox.Controls.Add((Control) this.SSHPublicKeyFile);
      this.SSHPublicKeyBox.Controls.Add((Control) this.SSHPublicKeyBrowseButton);
      this.SSHPublicKeyBox.Location = new Point(3, 3);
      this.SSHPublicKeyBox.Name = nameof(SSHPublicKeyBox);
      this.SSHPublicKeyBox.Size = new Size(574, 46);
      this.SSHPublicKeyBox.TabIndex = 0;
      this.SSHPublicKeyBox.TabStop = false;
      this.SSHPublicKeyBox.Text = "SSH Public Key";
      this.SSHPublicKeyOpenButton.Anchor = AnchorStyles.Top | AnchorStyles.Right;
      this.SSHPublicKeyOpenButton.Location = new Point(493, 17);
      this.SSHPublicKeyOpenButton.Name = nameof(SSHPublicKeyOpenButton);
      this.SSHPublicKeyOpenButton.Size = new Size(75, 23);
      this.SSHPublicKeyOpenButton.TabIndex = 2;
      this.SSHPublicKeyOpenButton.Text = "Open";
      this.SSHPublicKeyOpenButton.Click += new EventHandler(this.BrowseFilenameOpen_Click);
      this.SSHPublicKeyFile.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
      this.SSHPublicKeyFile.Location = new Point(6, 19);
      this.SSHPublicKeyFile.Name = nameof(SSHPublicKeyFile);
      this.SSHPublicKeyFile.Size = new Size(400, 20);
      this.SSHPublicKeyFile.TabIndex = 0;
      this.SSHPublicKeyBrowseButton.Anchor = AnchorStyles.Top | AnchorStyles.Right;
      this.SSHPublicKeyBrowseButton.Location = new Point(412, 17);
      this.SSHPublicKeyBrowseButton.Name = nameof(SSHPublicKeyBrowseButton);
      this.SSHPublicKeyBrowseButton.Size = new Size(75, 23);
      this.SSHPublicKeyBrowseButton.TabIndex = 1;
      this.SSHPublicKeyBrowseButton.Text = "Browse...";
      this.SSHPublicKeyBrowseButton.Click += new EventHandler(this.OpenFilenameBrowse_Click);
      this.AcceptButton = (IButtonControl) this.OKButton;
      this.CancelButton = (IButtonControl) this.CancelFormButton;
      this.ClientSize = new Size(612, 369);
      this.Controls.Add((Control) this.MainTabControl);
      this.Controls.Add((Control) this.OKButton);
      this.Controls.Add((Control) this.ClearButton);
      this.Controls.Add((Control) this.CancelFormButton);
      this.FormBorderStyle = FormBorderStyle.FixedDialog;
      this.Name = nameof(CertificateSelectorForm);
      this.StartPosition = FormStartPosition.CenterParent;
      this.Text = "Select a Public Key or Certificate";
      this.MainTabControl.ResumeLayout(false);
      this.UserTabPage.ResumeLayout(false);
      this.UserAccountBox.ResumeLayout(false);
      this.UserCertificatesBox.ResumeLayout(false);
      this.UserStoreBox.ResumeLayout(false);
      this.SystemTabPage.ResumeLayout(false);
      this.CertificatesBox.ResumeLayout(false);
      this.SystemStoreBox.ResumeLayout(false);
      this.PfxTabPage.ResumeLayout(false);
      this.PfxCertificatesBox.ResumeLayout(false);
      this.PfxFileBox.ResumeLayout(false);
      this.PfxFileBox.PerformLayout();
      this.PemTabPage.ResumeLayout(false);
      this.PemFileBox.ResumeLayout(false);
      this.PemFileBox.PerformLayout();
      this.PemKeyBox.ResumeLayout(false);
      this.PemKeyBox.PerformLayout();
      this.PpkTabPage.ResumeLayout(false);
      this.PpkFileBox.ResumeLayout(false);
      this.PpkFileBox.PerformLayout();
      this.PpkKeyBox.ResumeLayout(false);
      this.PpkKeyBox.PerformLayout();
      this.PublicTabPage.ResumeLayout(false);
      this.PublicKeyDataBox.ResumeLayout(false);
      this.PublicKeyDataBox.PerformLayout();
      this.PublicKeyBox.ResumeLayout(false);
      this.PublicKeyBox.PerformLayout();
      this.PublicSSHTabPage.ResumeLayout(false);
      this.SSHPublicKeyDataBox.ResumeLayout(false);
      this.SSHPublicKeyDataBox.PerformLayout();
      this.SSHPublicKeyBox.ResumeLayout(false);
      this.SSHPublicKeyBox.PerformLayout();
      this.ResumeLayout(false);
    }

    /// <summary>
    /// Resets only the selections in the three lists and CurrentCertificate. The text boxes on the
    /// file tabs keep their contents, and the OK button's state is not changed.
    /// </summary>
    private void Clear_Click(object sender, EventArgs e)
    {
      SystemListView.SelectedItems.Clear();
      UserListView.SelectedItems.Clear();
      PfxListView.SelectedItems.Clear();
      CurrentCertificate = null;
      ClearButton.Enabled = false;
    }

    /// <summary>
    /// Runs on tab changes and is also called directly, with null arguments, from the constructor
    /// and the Certificate setter. The DesignMode guard keeps CertMgr calls out of the designer.
    /// Every tab switch disables OK until a new selection is made. Only the two store tabs reload;
    /// the file tabs keep what they showed.
    /// </summary>
    private void SelectedIndexChanged(object sender, EventArgs e)
    {
      if (this.DesignMode)
        return;
      OKButton.Enabled = false;
      if (MainTabControl.SelectedTab == SystemTabPage)
        LoadCertStore(1, StoreSelection);
      else if (MainTabControl.SelectedTab == UserTabPage)
        LoadUser();
    }

    void ICertMgrEvents.FireCertChain(
      byte[] encodedCert,
      string subject,
      string issuer,
      string serialNumber,
      int trustStatus,
      int trustInfo)
    {
    }

    /// <summary>
    /// Each certificate reported by ListStoreCertificates becomes a CertificateInfo built from the
    /// manager's current store type, store and password plus the subject name. OpenCertStore must
    /// therefore have set those values before the listing starts.
    /// </summary>
    void ICertMgrEvents.FireCertList(byte[] encodedCert, string subjectName, string issuer, string serialNumber, bool hasPrivateKey)
    {
      if (PrivateKeysOnly && !hasPrivateKey)
        return;
      ResultCertificates.Add((object) new CertificateInfo(CertManager.GetCertStoreType(), CertManager.GetCertStore(), CertManager.GetCertStorePassword(), subjectName));
    }

    /// <summary>
    /// Key list reports are not used by this form.
    /// </summary>
    void ICertMgrEvents.FireKeyList(string privateKey, int keyType, string publicKey, int version)
    {
    }

    /// <summary>
    /// FireError reports are discarded here; the handlers in this form react only to exceptions.
    /// </summary>
    void ICertMgrEvents.FireError(int errorCode, string errStr)
    {
    }

    void ICertMgrEvents.FireStoreList(string storeName)
    {
      ResultNames.Add((object) storeName);
    }

    /// <summary>
    /// The getter returns the current pick. The setter first switches to the tab for the entry's
    /// store type, then reloads that source and reselects the entry.
    /// </summary>
    protected CertificateInfo Certificate
    {
      get
      {
        return this.CurrentCertificate;
      }
      set
      {
        try
        {
          if (value != null)
          {
            // Maps store type codes to tabs: 0 user, 1 system, 2 PFX, 6 PEM, 14 PPK, 8 and 9
            // public key, 10 and 13 SSH. Any other code leaves the current tab as it is.
            switch (value.GetStoreType())
            {
              case 0:
                this.MainTabControl.SelectedTab = this.UserTabPage;
                break;
              case 1:
                this.MainTabControl.SelectedTab = this.SystemTabPage;
                break;
              case 2:
                this.MainTabControl.SelectedTab = this.PfxTabPage;
                break;
              case 6:
                this.MainTabControl.SelectedTab = this.PemTabPage;
                break;
              case 14:
                this.MainTabControl.SelectedTab = this.PpkTabPage;
                break;
              case 8:
              case 9:
                this.MainTabControl.SelectedTab = this.PublicTabPage;
                break;
              case 10:
              case 13:
                this.MainTabControl.SelectedTab = this.PublicSSHTabPage;
                break;
            }
          }
          else
            this.MainTabControl.SelectedTab = this.SystemTabPage;
          // Called explicitly so the store combo boxes are filled before the saved store name is
          // selected in them below.
          this.SelectedIndexChanged((object) null, (EventArgs) null);
          if (value == null)
            return;
          // For the store types, setting SelectedItem raises the combo's handler, which opens that
          // store and fills its list; SelectCert then finds the saved entry by subject.
          switch (value.GetStoreType())
          {
            case 0:
              this.UserStoreSelection.SelectedItem = (object) Utils.BytesToString(value.GetStore());
              this.SelectCert(this.UserListView, value);
              break;
            case 1:
              this.StoreSelection.SelectedItem = (object) Utils.BytesToString(value.GetStore());
              this.SelectCert(this.SystemListView, value);
              break;
            // A PFX file has no combo box, so it is opened here with the saved password and listed
            // before selection.
            case 2:
              this.PfxText.Text = Utils.BytesToString(value.GetStore());
              this.PfxPasswordText.Text = value.GetPassword();
              this.OpenCertStore(2, this.PfxText.Text, this.PfxPasswordText.Text);
              this.PopulateCertificateList(this.PfxListView);
              this.SelectCert(this.PfxListView, value);
              break;
            case 6:
              this.LoadPemCert(value);
              break;
            case 14:
              this.LoadPpkKey(value);
              break;
            case 8:
            case 9:
              this.LoadPublicKey(value);
              break;
            case 10:
            case 13:
              this.LoadSSHPublicKey(value);
              break;
          }
        }
        catch (Exception ex)
        {
          // Any failure is reported in a message box, and the tab already switched above stays
          // selected.
          MessageBox.Show((IWin32Window) this, ex.Message, "Error Reloading Certificate", MessageBoxButtons.OK, MessageBoxIcon.Hand);
        }
      }
    }

    /// <summary>
    /// Shows the name as DOMAIN\name, or the bare user name when there is no domain, then lists the
    /// user stores.
    /// </summary>
    private void LoadUser()
    {
      string domainName = Environment.UserDomainName;
      string userName = Environment.UserName;
      if (domainName.Length > 0)
        this.UserNameLabel.Text = domainName + "\\" + userName;
      else
        this.UserNameLabel.Text = userName;
      this.LoadCertStore(0, this.UserStoreSelection);
    }

    /// <summary>
    /// Clears the scratch list, lets FireStoreList fill it during the listing call and copies it
    /// into the combo box. Selecting index 0 raises the combo's handler, which opens the first
    /// store and fills its list. Types other than 0 and 1 list nothing, which leaves the box empty.
    /// </summary>
    private void LoadCertStore(int type, ComboBox box)
    {
      ResultNames.Clear();
      box.Items.Clear();
      CertManager.SetCertStoreType(type);
      switch (type)
      {
        case 0:
          CertManager.ListUserStores();
          break;
        case 1:
          CertManager.ListMachineStores();
          break;
      }
      foreach (string resultName in ResultNames)
        box.Items.Add((object) resultName);
      if (box.Items.Count > 0)
        box.SelectedIndex = 0;
      ResultNames.Clear();
    }

    /// <summary>
    /// Sets the type, then the password, then the store. Exceptions from these calls propagate, and
    /// the PFX paths rely on that to detect a wrong password.
    /// </summary>
    private void OpenCertStore(int storeType, string store, string password)
    {
      CertManager.SetCertStoreType(storeType);
      CertManager.SetCertStorePassword(password);
      CertManager.SetCertStore(Utils.StringToBytes(store));
    }

    /// <summary>
    /// User stores are opened with an empty password.
    /// </summary>
    private void UserStoreSelection_SelectedIndexChanged(object sender, EventArgs e)
    {
      OpenCertStore(0, (string) ((ComboBox) sender).SelectedItem, "");
      PopulateCertificateList(this.UserListView);
    }

    /// <summary>
    /// Machine stores are opened the same way, with store type 1.
    /// </summary>
    private void StoreSelection_SelectedIndexChanged(object sender, EventArgs e)
    {
      OpenCertStore(1, (string) ((ComboBox) sender).SelectedItem, "");
      PopulateCertificateList(this.SystemListView);
    }

    /// <summary>
    /// Asks CertManager to list the open store, which calls FireCertList once per certificate. Each
    /// row's Tag keeps its CertificateInfo, so clicks map back to it. The first row is selected
    /// automatically, which enables OK; an empty list returns with the buttons untouched.
    /// </summary>
    private void PopulateCertificateList(ListView box)
    {
      box.Items.Clear();
      box.Focus();
      ResultCertificates.Clear();
      CertManager.ListStoreCertificates();
      foreach (CertificateInfo resultCertificate in ResultCertificates)
      {
        ListViewItem listViewItem = new ListViewItem();
        listViewItem.Text = resultCertificate.GetSubject();
        listViewItem.SubItems.Add(resultCertificate.GetIssuer());
        listViewItem.SubItems.Add(FormatDate(resultCertificate.GetExpirationDate()));
        listViewItem.Tag = (object) resultCertificate;
        box.Items.Add(listViewItem);
      }
      ResultCertificates.Clear();
      if (box.Items.Count <= 0)
        return;
      this.SelectCert(box, (CertificateInfo) box.Items[0].Tag);
    }

    /// <summary>
    /// Clicks that leave no item selected are ignored. Otherwise the selected row's entry becomes
    /// the current pick and is passed to CertManager.
    /// </summary>
    private void List_Click(object sender, EventArgs e)
    {
      if (!(!(sender is ListView listView) || listView.SelectedItems.Count <= 0))
      {
        this.CurrentCertificate = (CertificateInfo) listView.SelectedItems[0].Tag;
        this.CertManager.SetCertificate(this.CurrentCertificate);
        this.ClearButton.Enabled = this.OKButton.Enabled = true;
      }
    }

    /// <summary>
    /// Matches rows by subject. The loop does not stop at the first match, so when subjects repeat
    /// CurrentCertificate ends as the last matching row. Unlike List_Click, it does not pass the
    /// choice to CertManager. When nothing matches, no row is selected and the buttons keep their
    /// state.
    /// </summary>
    private void SelectCert(ListView listView, CertificateInfo value)
    {
      listView.SelectedItems.Clear();
      listView.Focus();
      foreach (ListViewItem listViewItem in listView.Items)
      {
        CertificateInfo tag = (CertificateInfo) listViewItem.Tag;
        if (Utils.StringsEqual(value.GetSubject(), tag.GetSubject()))
        {
          listViewItem.Selected = true;
          listViewItem.Focused = true;
          this.CurrentCertificate = tag;
          this.ClearButton.Enabled = this.OKButton.Enabled = true;
        }
      }
    }

    /// <summary>
    /// Works out which Browse button raised the event. The final branch covers the PEM browse
    /// button, the only other sender wired here. A PFX file is opened at once with the typed
    /// password; if that fails, the user is prompted for a password.
    /// </summary>
    private void OpenFilenameBrowse_Click(object sender, EventArgs e)
    {
      if (sender == this.PfxBrowseButton)
      {
        if (this.CertificateFilenameBrowse(this.PfxText, "PFX Files (*.pfx;*.p12)|*.pfx;*.p12"))
        {
          try
          {
            this.OpenCertStore(2, this.PfxText.Text, this.PfxPasswordText.Text);
            this.PopulateCertificateList(this.PfxListView);
          }
          catch (Exception)
          {
            this.PfxPasswordPrompt();
          }
        }
      }
      else if (sender == this.PublicKeyBrowseButton)
        this.CertificateFilenameBrowse(this.PublicKeyTextFile, "Certificate Files (*.cer;*.der)|*.cer;*.der");
      else if (sender == this.SSHPublicKeyBrowseButton)
        this.CertificateFilenameBrowse(this.SSHPublicKeyFile, "SSH Public Key Files (*)|*");
      else if (sender == this.ppkPathBrowseButton)
        this.CertificateFilenameBrowse(this.ppkPath, "PuTTY Private Key Files (*.ppk)|*.ppk");
      else if (this.PrivateKeysOnly)
        this.CertificateFilenameBrowse(this.pemFilename, "Private Key Files (*.pem;*.priv)|*.pem;*.priv");
      else
        this.CertificateFilenameBrowse(this.pemFilename, "Public Key Files (*.pem;*.pub)|*.pem;*.pub|Private Key Files (*.priv)|*.priv");
    }

    /// <summary>
    /// Shows the same password dialog again after each failed attempt, until a password opens the
    /// file or the user cancels. Only a password that worked is copied back into the PFX password
    /// box.
    /// </summary>
    private void PfxPasswordPrompt()
    {
      CertificatePasswordForm certificatePasswordForm = new CertificatePasswordForm();
      bool flag = false;
      while (!flag)
      {
        try
        {
          if (DialogResult.OK == certificatePasswordForm.ShowDialog((IWin32Window) this))
          {
            this.OpenCertStore(2, this.PfxText.Text, certificatePasswordForm.GetPfxPwd());
            this.PopulateCertificateList(this.PfxListView);
            flag = true;
          }
          else
            break;
        }
        catch
        {
          flag = false;
        }
      }
      if (flag)
        this.PfxPasswordText.Text = certificatePasswordForm.GetPfxPwd();
      certificatePasswordForm.Dispose();
    }

    /// <summary>
    /// Appends an All Files entry, so the PFX filter becomes "PFX Files
    /// (*.pfx;*.p12)|*.pfx;*.p12|All Files (*.*)|*.*". Returns true only when the user confirms a
    /// file, after writing its path into the given box.
    /// </summary>
    private bool CertificateFilenameBrowse(TextBox values, string ext)
    {
      this.openFileDialog1.Filter = ext + "|All Files (*.*)|*.*";
      if (this.openFileDialog1.ShowDialog() == DialogResult.OK)
      {
        values.Text = this.openFileDialog1.FileName;
        return true;
      }
      return false;
    }

    /// <summary>
    /// Shows the path, password and encoded key. When the public key text is not empty, it is
    /// appended after a line break. The entry becomes the current pick.
    /// </summary>
    private void LoadPemCert(CertificateInfo value)
    {
      this.pemFilename.Text = Utils.BytesToString(value.GetStore());
      this.pemPwd.Text = value.GetPassword();
      this.PemKeyText.Text = value.GetEncodedKey();
      string str = Utils.BytesToString(value.GetPublicKey());
      if (str.Length > 0)
      {
        TextBox pemKeyText = this.PemKeyText;
        pemKeyText.Text = pemKeyText.Text + "\r\n" + str;
      }
      this.CurrentCertificate = value;
      this.ClearButton.Enabled = this.OKButton.Enabled = true;
    }

    /// <summary>
    /// Same as LoadPemCert, but fills the PPK tab's controls.
    /// </summary>
    private void LoadPpkKey(CertificateInfo value)
    {
      this.ppkPath.Text = Utils.BytesToString(value.GetStore());
      this.ppkFilePassword.Text = value.GetPassword();
      this.PpkKeyText.Text = value.GetEncodedKey();
      string str = Utils.BytesToString(value.GetPublicKey());
      if (str.Length > 0)
      {
        TextBox ppkKeyText = this.PpkKeyText;
        ppkKeyText.Text = ppkKeyText.Text + "\r\n" + str;
      }
      this.CurrentCertificate = value;
      this.ClearButton.Enabled = this.OKButton.Enabled = true;
    }

    /// <summary>
    /// The handler runs whenever the Modified flag flips, and returns while it is false.
    /// LoadPublicKey resets the flag after each load, so the next edit sets it again and triggers a
    /// new parse. Empty text clears the pick.
    /// </summary>
    private void RawPublicKeyTextBox_ModifiedChanged(object sender, EventArgs e)
    {
      if (!this.RawPublicKeyTextBox.Modified)
        return;
      try
      {
        string eaText = this.RawPublicKeyTextBox.Text;
        if (eaText.Length == 0)
          this.LoadPublicKey((CertificateInfo) null);
        else
          this.LoadPublicKey(new CertificateInfo(Utils.StringToBytes(eaText)));
      }
      catch (Exception ex)
      {
        // Resetting the flag after a parse error lets the next keystroke try again.
        this.RawPublicKeyTextBox.Modified = false;
        MessageBox.Show((IWin32Window) this, ex.Message, "Error Parsing Public Key Data", MessageBoxButtons.OK, MessageBoxIcon.Hand);
      }
    }

    /// <summary>
    /// Type 8 comes from a file, so the path and the decoded public key are shown. Any other entry
    /// clears the path and shows its store bytes as text. A null entry disables OK and Clear.
    /// Modified is reset last, so setting Text here cannot start a reparse.
    /// </summary>
    private void LoadPublicKey(CertificateInfo value)
    {
      if (value != null)
      {
        if (value.GetStoreType() == 8)
        {
          this.PublicKeyTextFile.Text = Utils.BytesToString(value.GetStore());
          this.RawPublicKeyTextBox.Text = Utils.BytesToString(value.GetPublicKey());
        }
        else
        {
          this.PublicKeyTextFile.Text = "";
          this.RawPublicKeyTextBox.Text = Utils.BytesToString(value.GetStore());
        }
        this.ClearButton.Enabled = this.OKButton.Enabled = true;
      }
      else
      {
        this.ClearButton.Enabled = this.OKButton.Enabled = false;
      }
      this.RawPublicKeyTextBox.Modified = false;
      this.CurrentCertificate = value;
    }

    /// <summary>
    /// Pasted SSH data is parsed with type 10, while files opened from the SSH tab use type 13; the
    /// Certificate setter maps both codes to this tab.
    /// </summary>
    private void SSHPublicKeyData_ModifiedChanged(object sender, EventArgs e)
    {
      if (!this.SSHPublicKeyData.Modified)
        return;
      try
      {
        string eaText = this.SSHPublicKeyData.Text;
        if (eaText.Length == 0)
          this.LoadSSHPublicKey((CertificateInfo) null);
        else
          this.LoadSSHPublicKey(new CertificateInfo(10, Utils.StringToBytes(eaText), "", "*"));
      }
      catch (Exception ex)
      {
        this.SSHPublicKeyData.Modified = false;
        MessageBox.Show((IWin32Window) this, ex.Message, "Error Parsing SSH Public Key Data", MessageBoxButtons.OK, MessageBoxIcon.Hand);
      }
    }

    /// <summary>
    /// Shows only the public key text; the file path box is left as it is.
    /// </summary>
    private void LoadSSHPublicKey(CertificateInfo value)
    {
      if (value != null)
      {
        this.SSHPublicKeyData.Text = Utils.BytesToString(value.GetPublicKey());
        this.ClearButton.Enabled = this.OKButton.Enabled = true;
      }
      else
      {
        this.ClearButton.Enabled = this.OKButton.Enabled = false;
      }
      this.SSHPublicKeyData.Modified = false;
      this.CurrentCertificate = value;
    }

    /// <summary>
    /// Builds the entry for the pressed Open button: PEM with type 6, PPK with 14, SSH with 13, and
    /// the public key from its path alone. If construction or loading throws, a message box is
    /// shown and the previous pick stays in place.
    /// </summary>
    private void BrowseFilenameOpen_Click(object sender, EventArgs e)
    {
      try
      {
        if (sender == this.pemOpenButton)
          this.LoadPemCert(new CertificateInfo(6, this.pemFilename.Text, this.pemPwd.Text, "*"));
        else if (sender == this.ppkOpenButton)
          this.LoadPpkKey(new CertificateInfo(14, this.ppkPath.Text, this.ppkFilePassword.Text, "*"));
        else if (sender == this.PublicKeyOpenButton)
          this.LoadPublicKey(new CertificateInfo(this.PublicKeyTextFile.Text));
        else if (sender == this.SSHPublicKeyOpenButton)
          this.LoadSSHPublicKey(new CertificateInfo(13, this.SSHPublicKeyFile.Text, "", "*"));
      }
      catch (Exception ex)
      {
        MessageBox.Show((IWin32Window) this, ex.Message, "Error Opening File", MessageBoxButtons.OK, MessageBoxIcon.Hand);
      }
    }

    /// <summary>
    /// After a successful impersonation, LoadUser refreshes the name label and the user store list.
    /// Any failure reverts the impersonation before reporting the error.
    /// </summary>
    private void ChangeUserButton_Click(object sender, EventArgs e)
    {
      try
      {
        ImpersonateForm impersonateForm = new ImpersonateForm();
        impersonateForm.SetResourceManager(this.Resources);
        if (impersonateForm.ShowDialog((IWin32Window) this) == DialogResult.OK)
        {
          this.Common.Impersonate(impersonateForm.GetUserName(), impersonateForm.GetPassword());
          this.LoadUser();
        }
      }
      catch (Exception ex)
      {
        this.Common.RevertImpersonation();
        MessageBox.Show((IWin32Window) this, ex.Message, "Failed User Change", MessageBoxButtons.OK, MessageBoxIcon.Hand);
      }
    }

    /// <summary>
    /// Despite its name, this toggles masking of the PFX password box only.
    /// </summary>
    private void ShowPasswordPem_CheckedChanged(object sender, EventArgs e)
    {
      if (sender != this.cbShowPasswordPEM)
        return;
      this.PfxPasswordText.UseSystemPasswordChar = !cbShowPasswordPEM.Checked;
    }

    /// <summary>
    /// Handed to ImpersonateForm by the Change User handler.
    /// </summary>
    public ResourceManager Resources
    {
      get
      {
        return this.resources;
      }
    }

    /// <summary>
    /// The invariant culture makes FormatDate read English month abbreviations whatever the user's
    /// locale is.
    /// </summary>
    private static IFormatProvider Culture = CultureInfo.InvariantCulture;
  }
}
