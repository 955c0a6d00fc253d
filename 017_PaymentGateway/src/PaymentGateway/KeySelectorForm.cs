/*
 * A modal dialog that lets the user pick a certificate or key from the Windows user or system
 * certificate stores, a PFX file, a PEM or PPK key file, a certificate file, or SSH public key
 * text. Each tab keeps its own current choice in its TabPage.Tag, and UpdateButtons copies the
 * selected tab's Tag into selectedEntry, which callers read through SelectedEntry after OK. Store
 * names and certificates are loaded through keySource, and this form receives them through its
 * IKeyLoadListener methods. The storeNames and loadedCertificates lists are cleared before and
 * after each load, so they only hold data while one load is running. A private-key-only mode hides
 * the public key tabs and drops certificates that have no private key.
 */
using System;
using System.Drawing;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;

namespace PaymentGateway {
/// <summary>
/// Dialog for selecting a certificate, public key or private key.
/// </summary>
internal class KeySelectorForm : Form, IKeyLoadListener {
protected CheckBox ShowPasswordBox;
protected Label KeyFileHelpLabel;
/// <summary>
/// Hides Form.CancelButton with a field of the same name. InitializeComponent assigns the form
/// property through base.CancelButton.
/// </summary>
protected new Button CancelButton;
protected Button OkButton;
protected Button ClearButton;
protected TabControl MainTabs;
protected TabPage SystemStoreTab;
protected TabPage UserStoreTab;
protected TabPage PfxFileTab;
protected TabPage PemFileTab;
protected TabPage PpkFileTab;
protected TabPage PublicKeyTab;
protected TabPage SshPublicKeyTab;
protected TabPage KeyFileTab;
protected GroupBox StoreGroup;
protected GroupBox SystemCertificatesGroup;
protected ComboBox SystemStoreCombo;
protected ListView SystemCertList;
protected ColumnHeader IssuedToHeader;
protected ColumnHeader IssuedByHeader;
protected ColumnHeader ExpirationHeader;
protected ColumnHeader ThumbprintHeader;
protected GroupBox UserCertificatesGroup;
protected ListView UserCertList;
protected ColumnHeader UserIssuedToHeader;
protected ColumnHeader UserIssuedByHeader;
protected ColumnHeader UserExpirationHeader;
protected ColumnHeader UserThumbprintHeader;
protected GroupBox UserStoreGroup;
protected ComboBox UserStoreCombo;
protected GroupBox UserAccountGroup;
protected GroupBox PfxCertificatesGroup;
protected ListView PfxCertList;
protected ColumnHeader PfxIssuedToHeader;
protected ColumnHeader PfxIssuedByHeader;
protected ColumnHeader PfxExpirationHeader;
protected ColumnHeader PfxThumbprintHeader;
protected GroupBox PfxFileGroup;
protected Button PfxBrowseButton;
protected GroupBox PemKeyGroup;
protected TextBox PemKeyText;
protected GroupBox PpkKeyGroup;
protected TextBox PpkKeyText;
protected TextBox PfxPathBox;
protected GroupBox PublicKeyDataGroup;
protected TextBox PublicKeyDataText;
protected GroupBox PublicKeyGroup;
protected Button PublicKeyOpenButton;
protected Button PublicKeyBrowseButton;
protected TextBox PublicKeyPathBox;
protected OpenFileDialog FileOpenDialog;
protected Label CurrentUserLabel;
protected Button ChangeUserButton;
protected Label PfxPasswordLabel;
protected TextBox PfxPasswordBox;
protected Label PfxFileLabel;
protected GroupBox PemFileGroup;
protected Label PemPasswordLabel;
protected TextBox PemPasswordBox;
protected Label PemFileLabel;
protected Button PemOpenButton;
protected TextBox PemPathBox;
protected Button PemBrowseButton;
protected GroupBox PpkFileGroup;
protected Label PpkPasswordLabel;
protected TextBox PpkPasswordBox;
protected Label PpkFileLabel;
protected Button PpkOpenButton;
protected TextBox PpkPathBox;
protected Button PpkBrowseButton;
protected GroupBox SshKeyDataGroup;
protected TextBox SshKeyDataText;
protected GroupBox SshPublicKeyGroup;
protected Button SshOpenButton;
protected Button SshBrowseButton;
protected TextBox SshPathBox;
protected GroupBox KeyFileGroup;
protected Label KeyFilePasswordLabel;
protected TextBox KeyFilePasswordBox;
protected Label KeyFileLabel;
protected Button KeyFileOpenButton;
protected TextBox KeyFilePathBox;
protected Button KeyFileBrowseButton;
protected GroupBox KeyDataGroup;
protected Label KeyFormatLabel;
protected TextBox KeyFormatBox;
protected TextBox KeyDataText;
private System.Resources.ResourceManager resourceManager;
 /// <summary>
 /// Invariant culture makes the "MMM" month abbreviation parse the same way under any user locale.
 /// </summary>
 private static System.IFormatProvider formatProvider = System.Globalization.CultureInfo.InvariantCulture;
/// <summary>
/// Parses text such as "05-Mar-2030 14:00:00" exactly and returns the short date in the current
/// culture. Text in any other shape makes ParseExact throw a FormatException.
/// </summary>
private static string FormatDate(string value){
return DateTime.ParseExact(value, "dd-MMM-yyyy HH:mm:ss", formatProvider).ToShortDateString();
}
/// <summary>
/// Allows both public and private keys.
/// </summary>
public KeySelectorForm():this(false){ }
/// <summary>
/// Only UpdateButtons assigns this, copying it from the selected tab's Tag.
/// </summary>
private CertificateData selectedEntry = null;
private KeySource keySource = null;
private UserContext userContext = null;
/// <summary>
/// Filled by the certificate callback while FillCertificateList runs keySource.NJ(), and emptied
/// before and after that call.
/// </summary>
private System.Collections.ArrayList loadedCertificates = new System.Collections.ArrayList();
/// <summary>
/// Filled by the store-name callback while LoadStoreNames runs, and emptied before and after.
/// </summary>
private System.Collections.ArrayList storeNames = new System.Collections.ArrayList();
private bool privateKeyOnly = false;
/// <summary>
/// Creates the dialog, optionally limited to private keys.
/// </summary>
public KeySelectorForm(bool privateKeysOnly){
// Must be set before OnTabSelected runs below. That call fills the user store, and the certificate
// callback checks this flag.
this.privateKeyOnly = privateKeysOnly;
InitializeComponent();
// create data cert store objects once for setting default certificate
keySource = new KeySource(this, this);
userContext = new UserContext();
// the key file tab is not used
MainTabs.TabPages.Remove(KeyFileTab);
// skip elements as necessary to adjust to private key selection
if (this.privateKeyOnly) {
this.Name = "PrivateKeySelectorForm";
this.Text = "Select a Private Key";
// In private-key mode the PEM Browse filter also changes (see OnBrowseClick).
MainTabs.TabPages.Remove(PublicKeyTab);
MainTabs.TabPages.Remove(SshPublicKeyTab);
}
// fill in dialog
MainTabs.SelectedTab = UserStoreTab;
// Called directly so the user store combo, its certificate list and the button state are filled
// before the dialog is shown.
OnTabSelected(null, null);
LoadDefaults();
}

/// <summary>
/// Builds and lays out every tab and wires the events. Layout is suspended while properties are set
/// and resumed at the end. OK and Clear start disabled. Because OK carries DialogResult.OK,
/// pressing it closes the dialog unless OnOkClick resets DialogResult.
/// </summary>
void InitializeComponent() {
System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(KeySelectorForm));
CancelButton = new Button();
OkButton = new Button();
ClearButton = new Button();
FileOpenDialog = new OpenFileDialog();
MainTabs = new TabControl();
SystemStoreTab = new TabPage();
SystemCertificatesGroup = new GroupBox();
SystemCertList = new ListView();
IssuedToHeader = new ColumnHeader();
IssuedByHeader = new ColumnHeader();
ExpirationHeader = new ColumnHeader();
ThumbprintHeader = new ColumnHeader();
StoreGroup = new GroupBox();
SystemStoreCombo = new ComboBox();
UserStoreTab = new TabPage();
UserAccountGroup = new GroupBox();
CurrentUserLabel = new Label();
ChangeUserButton = new Button();
UserCertificatesGroup = new GroupBox();
UserCertList = new ListView();
UserIssuedToHeader = new ColumnHeader();
UserIssuedByHeader = new ColumnHeader();
UserExpirationHeader = new ColumnHeader();
UserThumbprintHeader = new ColumnHeader();
UserStoreGroup = new GroupBox();
UserStoreCombo = new ComboBox();
PfxFileTab = new TabPage();
PfxCertificatesGroup = new GroupBox();
PfxCertList = new ListView();
PfxIssuedToHeader = new ColumnHeader();
PfxIssuedByHeader = new ColumnHeader();
PfxExpirationHeader = new ColumnHeader();
PfxThumbprintHeader = new ColumnHeader();
PfxFileGroup = new GroupBox();
ShowPasswordBox = new CheckBox();
PfxPasswordLabel = new Label();
PfxPathBox = new TextBox();
PfxPasswordBox = new TextBox();
PfxBrowseButton = new Button();
PfxFileLabel = new Label();
PemFileTab = new TabPage();
PemFileGroup = new GroupBox();
PemPasswordLabel = new Label();
PemPasswordBox = new TextBox();
PemFileLabel = new Label();
PemOpenButton = new Button();
PemPathBox = new TextBox();
PemBrowseButton = new Button();
PemKeyGroup = new GroupBox();
PemKeyText = new TextBox();
PpkFileTab = new TabPage();
PpkFileGroup = new GroupBox();
PpkPasswordLabel = new Label();
PpkPasswordBox = new TextBox();
PpkFileLabel = new Label();
PpkOpenButton = new Button();
PpkPathBox = new TextBox();
PpkBrowseButton = new Button();
PpkKeyGroup = new GroupBox();
PpkKeyText = new TextBox();
PublicKeyTab = new TabPage();
PublicKeyDataGroup = new GroupBox();
PublicKeyDataText = new TextBox();
PublicKeyGroup = new GroupBox();
PublicKeyOpenButton = new Button();
PublicKeyPathBox = new TextBox();
PublicKeyBrowseButton = new Button();
SshPublicKeyTab = new TabPage();
SshPublicKeyGroup = new GroupBox();
SshOpenButton = new Button();
SshPathBox = new TextBox();
SshBrowseButton = new Button();
SshKeyDataGroup = new GroupBox();
SshKeyDataText = new TextBox();
KeyFileTab = new TabPage();
KeyFileGroup = new GroupBox();
KeyFilePasswordLabel = new Label();
KeyFilePasswordBox = new TextBox();
KeyFileLabel = new Label();
KeyFileOpenButton = new Button();
KeyFilePathBox = new TextBox();
KeyFileBrowseButton = new Button();
KeyDataGroup = new GroupBox();
KeyFormatLabel = new Label();
KeyFormatBox = new TextBox();
KeyDataText = new TextBox();
KeyFileHelpLabel = new Label();
MainTabs.SuspendLayout();
SystemStoreTab.SuspendLayout();
SystemCertificatesGroup.SuspendLayout();
StoreGroup.SuspendLayout();
UserStoreTab.SuspendLayout();
UserAccountGroup.SuspendLayout();
UserCertificatesGroup.SuspendLayout();
UserStoreGroup.SuspendLayout();
PfxFileTab.SuspendLayout();
PfxCertificatesGroup.SuspendLayout();
PfxFileGroup.SuspendLayout();
PemFileTab.SuspendLayout();
PemFileGroup.SuspendLayout();
PemKeyGroup.SuspendLayout();
PpkFileTab.SuspendLayout();
PpkFileGroup.SuspendLayout();
PpkKeyGroup.SuspendLayout();
PublicKeyTab.SuspendLayout();
PublicKeyDataGroup.SuspendLayout();
PublicKeyGroup.SuspendLayout();
SshPublicKeyTab.SuspendLayout();
SshPublicKeyGroup.SuspendLayout();
SshKeyDataGroup.SuspendLayout();
KeyFileTab.SuspendLayout();
KeyFileGroup.SuspendLayout();
KeyDataGroup.SuspendLayout();
SuspendLayout();
// 
// KeyFileHelpLabel
// 
KeyFileHelpLabel.Anchor = ((AnchorStyles)((AnchorStyles.Top | AnchorStyles.Left) | AnchorStyles.Right));
KeyFileHelpLabel.ForeColor = SystemColors.ControlText;
KeyFileHelpLabel.Location =  new System.Drawing.Point(6, 16);
KeyFileHelpLabel.Name = "KeyFileHelpLabel";
KeyFileHelpLabel.Size = new System.Drawing.Size(562, 26);
KeyFileHelpLabel.TabIndex = 6;
KeyFileHelpLabel.Text = "Use the Browse button below to select a private key file. Key files of all standard formats are supported including: PFX, PPK, OpenSSH, PEM, etc. After selecting a file enter the password (if any) and press Open to load the key.";
// 
// CancelButton
// 
CancelButton.Anchor = ((AnchorStyles)(AnchorStyles.Bottom | AnchorStyles.Right));
CancelButton.DialogResult = DialogResult.Cancel;
CancelButton.Location =  new System.Drawing.Point(525, 334);
CancelButton.Name = "KeySelectorForm";
CancelButton.Size = new System.Drawing.Size(75, 23);
CancelButton.TabIndex = 6;
CancelButton.Text = "&Cancel";
// 
// OkButton
// 
OkButton.Anchor = ((AnchorStyles)(AnchorStyles.Bottom | AnchorStyles.Right));
OkButton.DialogResult = DialogResult.OK;
OkButton.Enabled = false;
OkButton.Location =  new System.Drawing.Point(444, 334);
OkButton.Name = "OkButton";
OkButton.Size = new System.Drawing.Size(75, 23);
OkButton.TabIndex = 5;
OkButton.Text = "&OK";
OkButton.Click += new EventHandler(OnOkClick);
// 
// ClearButton
// 
ClearButton.Anchor = ((AnchorStyles)(AnchorStyles.Bottom | AnchorStyles.Right));
ClearButton.Enabled = false;
ClearButton.Location =  new System.Drawing.Point(12, 334);
ClearButton.Name = "ClearButton";
ClearButton.Size = new System.Drawing.Size(75, 23);
ClearButton.TabIndex = 6;
ClearButton.Text = "Clea&r";
ClearButton.Click += new EventHandler(OnClearClick);
// 
// MainTabs
// 
MainTabs.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Bottom) | AnchorStyles.Left) | AnchorStyles.Right));
MainTabs.Controls.Add(this.SystemStoreTab);
MainTabs.Controls.Add(this.UserStoreTab);
MainTabs.Controls.Add(this.PfxFileTab);
MainTabs.Controls.Add(this.PemFileTab);
MainTabs.Controls.Add(this.PpkFileTab);
MainTabs.Controls.Add(this.PublicKeyTab);
MainTabs.Controls.Add(this.SshPublicKeyTab);
MainTabs.Controls.Add(this.KeyFileTab);
MainTabs.Location =  new System.Drawing.Point(12, 12);
MainTabs.Name = "MainTabs";
MainTabs.SelectedIndex = 0;
MainTabs.Size = new System.Drawing.Size(588, 316);
MainTabs.TabIndex = 7;
MainTabs.SelectedIndexChanged += new EventHandler(OnTabSelected);
// 
// SystemStoreTab
// 
SystemStoreTab.Controls.Add(this.SystemCertificatesGroup);
SystemStoreTab.Controls.Add(this.StoreGroup);
SystemStoreTab.Location =  new System.Drawing.Point(4, 22);
SystemStoreTab.Name = "SystemStoreTab";
SystemStoreTab.Size = new System.Drawing.Size(580, 290);
SystemStoreTab.TabIndex = 0;
SystemStoreTab.Text = "System Store";
// 
// SystemCertificatesGroup
// 
SystemCertificatesGroup.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Bottom) | AnchorStyles.Left) | AnchorStyles.Right));
SystemCertificatesGroup.Controls.Add(this.SystemCertList);
SystemCertificatesGroup.Location =  new System.Drawing.Point(3, 55);
SystemCertificatesGroup.Name = "SystemCertificatesGroup";
SystemCertificatesGroup.Size = new System.Drawing.Size(574, 232);
SystemCertificatesGroup.TabIndex = 1;
SystemCertificatesGroup.TabStop = false;
SystemCertificatesGroup.Text = "Certificates";
// 
// SystemCertList
// 
SystemCertList.AllowColumnReorder = true;
SystemCertList.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Bottom) | AnchorStyles.Left) | AnchorStyles.Right));
SystemCertList.Columns.AddRange(new ColumnHeader[] {this.IssuedToHeader, this.IssuedByHeader, this.ExpirationHeader, this.ThumbprintHeader});
SystemCertList.FullRowSelect = true;
SystemCertList.HideSelection = false;
SystemCertList.Location =  new System.Drawing.Point(6, 19);
SystemCertList.MultiSelect = false;
SystemCertList.Name = "SystemCertList";
SystemCertList.Size = new System.Drawing.Size(562, 207);
SystemCertList.TabIndex = 0;
SystemCertList.UseCompatibleStateImageBehavior = false;
SystemCertList.View = System.Windows.Forms.View.Details;
SystemCertList.Click += new EventHandler(OnCertificateListClick);
// 
// IssuedToHeader
// 
IssuedToHeader.Text = "Issued To";
IssuedToHeader.Width = 178;
// 
// IssuedByHeader
// 
IssuedByHeader.Text = "Issued By";
IssuedByHeader.Width = 178;
// 
// ExpirationHeader
// 
ExpirationHeader.Text = "Expiration Date";
ExpirationHeader.Width = 85;
// 
// ThumbprintHeader
// 
ThumbprintHeader.Text = "Thumbprint";
ThumbprintHeader.Width = 120;
// 
// StoreGroup
// 
StoreGroup.Anchor = ((AnchorStyles)((AnchorStyles.Top | AnchorStyles.Left) | AnchorStyles.Right));
StoreGroup.Controls.Add(this.SystemStoreCombo);
StoreGroup.Location =  new System.Drawing.Point(3, 3);
StoreGroup.Name = "StoreGroup";
StoreGroup.Size = new System.Drawing.Size(574, 46);
StoreGroup.TabIndex = 0;
StoreGroup.TabStop = false;
StoreGroup.Text = "Store";
// 
// SystemStoreCombo
// 
SystemStoreCombo.Anchor = ((AnchorStyles)((AnchorStyles.Top | AnchorStyles.Left) | AnchorStyles.Right));
SystemStoreCombo.Location =  new System.Drawing.Point(6, 19);
SystemStoreCombo.Name = "SystemStoreCombo";
SystemStoreCombo.Size = new System.Drawing.Size(562, 21);
SystemStoreCombo.TabIndex = 0;
SystemStoreCombo.SelectedIndexChanged += new EventHandler(OnSystemStoreChanged);
// 
// UserStoreTab
// 
UserStoreTab.Controls.Add(this.UserAccountGroup);
UserStoreTab.Controls.Add(this.UserCertificatesGroup);
UserStoreTab.Controls.Add(this.UserStoreGroup);
UserStoreTab.Location =  new System.Drawing.Point(4, 22);
UserStoreTab.Name = "UserStoreTab";
UserStoreTab.Size = new System.Drawing.Size(580, 290);
UserStoreTab.TabIndex = 1;
UserStoreTab.Text = "User Store";
// 
// UserAccountGroup
// 
UserAccountGroup.Anchor = ((AnchorStyles)(AnchorStyles.Top | AnchorStyles.Right));
UserAccountGroup.Controls.Add(this.CurrentUserLabel);
UserAccountGroup.Controls.Add(this.ChangeUserButton);
UserAccountGroup.Location =  new System.Drawing.Point(329, 3);
UserAccountGroup.Name = "UserAccountGroup";
UserAccountGroup.Size = new System.Drawing.Size(248, 46);
UserAccountGroup.TabIndex = 1;
UserAccountGroup.TabStop = false;
UserAccountGroup.Text = "User Account";
// 
// CurrentUserLabel
// 
CurrentUserLabel.Anchor = ((AnchorStyles)((AnchorStyles.Top | AnchorStyles.Left) | AnchorStyles.Right));
CurrentUserLabel.Location =  new System.Drawing.Point(6, 22);
CurrentUserLabel.Name = "CurrentUserLabel";
CurrentUserLabel.Size = new System.Drawing.Size(155, 18);
CurrentUserLabel.TabIndex = 0;
CurrentUserLabel.Text = "Current User";
// 
// ChangeUserButton
// 
ChangeUserButton.Location =  new System.Drawing.Point(167, 17);
ChangeUserButton.Name = "ChangeUserButton";
ChangeUserButton.Size = new System.Drawing.Size(75, 23);
ChangeUserButton.TabIndex = 1;
ChangeUserButton.Text = "Change...";
ChangeUserButton.Click += new EventHandler(OnChangeUserClick);
// 
// UserCertificatesGroup
// 
UserCertificatesGroup.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Bottom) | AnchorStyles.Left) | AnchorStyles.Right));
UserCertificatesGroup.Controls.Add(this.UserCertList);
UserCertificatesGroup.Location =  new System.Drawing.Point(3, 55);
UserCertificatesGroup.Name = "UserCertificatesGroup";
UserCertificatesGroup.Size = new System.Drawing.Size(574, 232);
UserCertificatesGroup.TabIndex = 2;
UserCertificatesGroup.TabStop = false;
UserCertificatesGroup.Text = "Certificates";
// 
// UserCertList
// 
UserCertList.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Bottom) | AnchorStyles.Left) | AnchorStyles.Right));
UserCertList.Columns.AddRange(new ColumnHeader[] {this.UserIssuedToHeader, this.UserIssuedByHeader, this.UserExpirationHeader, this.UserThumbprintHeader});
UserCertList.FullRowSelect = true;
UserCertList.HideSelection = false;
UserCertList.Location =  new System.Drawing.Point(6, 19);
UserCertList.MultiSelect = false;
UserCertList.Name = "UserCertList";
UserCertList.Size = new System.Drawing.Size(562, 207);
UserCertList.TabIndex = 0;
UserCertList.UseCompatibleStateImageBehavior = false;
UserCertList.View = System.Windows.Forms.View.Details;
UserCertList.Click += new EventHandler(OnCertificateListClick);
// 
// UserIssuedToHeader
// 
UserIssuedToHeader.Text = "Issued To";
UserIssuedToHeader.Width = 178;
// 
// UserIssuedByHeader
// 
UserIssuedByHeader.Text = "Issued By";
UserIssuedByHeader.Width = 178;
// 
// UserExpirationHeader
// 
UserExpirationHeader.Text = "Expiration Date";
UserExpirationHeader.Width = 85;
// 
// UserThumbprintHeader
// 
UserThumbprintHeader.Text = "Thumbprint";
UserThumbprintHeader.Width = 120;
// 
// UserStoreGroup
// 
UserStoreGroup.Anchor = ((AnchorStyles)((AnchorStyles.Top | AnchorStyles.Left) | AnchorStyles.Right));
UserStoreGroup.Controls.Add(this.UserStoreCombo);
UserStoreGroup.Location =  new System.Drawing.Point(3, 3);
UserStoreGroup.Name = "UserStoreGroup";
UserStoreGroup.Size = new System.Drawing.Size(320, 46);
UserStoreGroup.TabIndex = 0;
UserStoreGroup.TabStop = false;
UserStoreGroup.Text = "Store";
// 
// UserStoreCombo
// 
UserStoreCombo.Anchor = ((AnchorStyles)((AnchorStyles.Top | AnchorStyles.Left) | AnchorStyles.Right));
UserStoreCombo.Location =  new System.Drawing.Point(6, 19);
UserStoreCombo.Name = "UserStoreCombo";
UserStoreCombo.Size = new System.Drawing.Size(308, 21);
UserStoreCombo.TabIndex = 0;
UserStoreCombo.SelectedIndexChanged += new EventHandler(OnUserStoreChanged);
// 
// PfxFileTab
// 
PfxFileTab.Controls.Add(this.PfxCertificatesGroup);
PfxFileTab.Controls.Add(this.PfxFileGroup);
PfxFileTab.Location =  new System.Drawing.Point(4, 22);
PfxFileTab.Name = "PfxFileTab";
PfxFileTab.Size = new System.Drawing.Size(580, 290);
PfxFileTab.TabIndex = 2;
PfxFileTab.Text = "PFX File";
// 
// PfxCertificatesGroup
// 
PfxCertificatesGroup.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Bottom) | AnchorStyles.Left) | AnchorStyles.Right));
PfxCertificatesGroup.Controls.Add(this.PfxCertList);
PfxCertificatesGroup.Location =  new System.Drawing.Point(3, 83);
PfxCertificatesGroup.Name = "PfxCertificatesGroup";
PfxCertificatesGroup.Size = new System.Drawing.Size(574, 204);
PfxCertificatesGroup.TabIndex = 1;
PfxCertificatesGroup.TabStop = false;
PfxCertificatesGroup.Text = "Certificates";
// 
// PfxCertList
// 
PfxCertList.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Bottom) | AnchorStyles.Left) | AnchorStyles.Right));
PfxCertList.Columns.AddRange(new ColumnHeader[] {this.PfxIssuedToHeader, this.PfxIssuedByHeader, this.PfxExpirationHeader, this.PfxThumbprintHeader});
PfxCertList.FullRowSelect = true;
PfxCertList.HideSelection = false;
PfxCertList.Location =  new System.Drawing.Point(6, 19);
PfxCertList.MultiSelect = false;
PfxCertList.Name = "PfxCertList";
PfxCertList.Size = new System.Drawing.Size(562, 179);
PfxCertList.TabIndex = 0;
PfxCertList.UseCompatibleStateImageBehavior = false;
PfxCertList.View = System.Windows.Forms.View.Details;
PfxCertList.Click += new EventHandler(OnCertificateListClick);
// 
// PfxIssuedToHeader
// 
PfxIssuedToHeader.Text = "Issued To";
PfxIssuedToHeader.Width = 178;
// 
// PfxIssuedByHeader
// 
PfxIssuedByHeader.Text = "Issued By";
PfxIssuedByHeader.Width = 178;
// 
// PfxExpirationHeader
// 
PfxExpirationHeader.Text = "Expiration Date";
PfxExpirationHeader.Width = 85;
// 
// PfxThumbprintHeader
// 
PfxThumbprintHeader.Text = "Thumbprint";
PfxThumbprintHeader.Width = 120;
// 
// PfxFileGroup
// 
PfxFileGroup.Anchor = ((AnchorStyles)((AnchorStyles.Top | AnchorStyles.Left) | AnchorStyles.Right));
PfxFileGroup.Controls.Add(this.ShowPasswordBox);
PfxFileGroup.Controls.Add(this.PfxPasswordLabel);
PfxFileGroup.Controls.Add(this.PfxPathBox);
PfxFileGroup.Controls.Add(this.PfxPasswordBox);
PfxFileGroup.Controls.Add(this.PfxBrowseButton);
PfxFileGroup.Controls.Add(this.PfxFileLabel);
PfxFileGroup.Location =  new System.Drawing.Point(3, 3);
PfxFileGroup.Name = "PfxFileGroup";
PfxFileGroup.Size = new System.Drawing.Size(574, 74);
PfxFileGroup.TabIndex = 0;
PfxFileGroup.TabStop = false;
PfxFileGroup.Text = "PFX File";
// 
// ShowPasswordBox
// 
ShowPasswordBox.AutoSize = true;
ShowPasswordBox.Location =  new System.Drawing.Point(466, 49);
ShowPasswordBox.Name = "ShowPasswordBox";
ShowPasswordBox.Size = new System.Drawing.Size(102, 17);
ShowPasswordBox.TabIndex = 5;
ShowPasswordBox.Text = "S&how Password";
ShowPasswordBox.UseVisualStyleBackColor = true;
ShowPasswordBox.CheckedChanged += new EventHandler(OnShowPasswordChanged);
// 
// PfxPasswordLabel
// 
PfxPasswordLabel.Location =  new System.Drawing.Point(6, 50);
PfxPasswordLabel.Name = "PfxPasswordLabel";
PfxPasswordLabel.Size = new System.Drawing.Size(120, 13);
PfxPasswordLabel.TabIndex = 3;
PfxPasswordLabel.Text = "&Password (Optional):";
// 
// PfxPathBox
// 
PfxPathBox.Anchor = ((AnchorStyles)((AnchorStyles.Top | AnchorStyles.Left) | AnchorStyles.Right));
PfxPathBox.Location =  new System.Drawing.Point(132, 18);
PfxPathBox.Name = "PfxPathBox";
PfxPathBox.Size = new System.Drawing.Size(328, 20);
PfxPathBox.TabIndex = 1;
PfxPathBox.TextChanged += new EventHandler(OnPfxPathChanged);
// 
// PfxPasswordBox
// 
PfxPasswordBox.Location =  new System.Drawing.Point(132, 47);
PfxPasswordBox.Name = "PfxPasswordBox";
PfxPasswordBox.Size = new System.Drawing.Size(328, 20);
PfxPasswordBox.TabIndex = 4;
PfxPasswordBox.UseSystemPasswordChar = true;
// 
// PfxBrowseButton
// 
PfxBrowseButton.Anchor = ((AnchorStyles)(AnchorStyles.Top | AnchorStyles.Right));
PfxBrowseButton.Location =  new System.Drawing.Point(466, 16);
PfxBrowseButton.Name = "PfxBrowseButton";
PfxBrowseButton.Size = new System.Drawing.Size(75, 23);
PfxBrowseButton.TabIndex = 2;
PfxBrowseButton.Text = "&Browse...";
PfxBrowseButton.Click += new EventHandler(OnBrowseClick);
// 
// PfxFileLabel
// 
PfxFileLabel.Location =  new System.Drawing.Point(6, 21);
PfxFileLabel.Name = "PfxFileLabel";
PfxFileLabel.Size = new System.Drawing.Size(120, 13);
PfxFileLabel.TabIndex = 0;
PfxFileLabel.Text = "PFX &File Location:";
// 
// PemFileTab
// 
PemFileTab.Controls.Add(this.PemFileGroup);
PemFileTab.Controls.Add(this.PemKeyGroup);
PemFileTab.Location =  new System.Drawing.Point(4, 22);
PemFileTab.Name = "PemFileTab";
PemFileTab.Size = new System.Drawing.Size(580, 290);
PemFileTab.TabIndex = 3;
PemFileTab.Text = "PEM";
// 
// PemFileGroup
// 
PemFileGroup.Anchor = ((AnchorStyles)((AnchorStyles.Top | AnchorStyles.Left) | AnchorStyles.Right));
PemFileGroup.Controls.Add(this.PemPasswordLabel);
PemFileGroup.Controls.Add(this.PemPasswordBox);
PemFileGroup.Controls.Add(this.PemFileLabel);
PemFileGroup.Controls.Add(this.PemOpenButton);
PemFileGroup.Controls.Add(this.PemPathBox);
PemFileGroup.Controls.Add(this.PemBrowseButton);
PemFileGroup.Location =  new System.Drawing.Point(3, 3);
PemFileGroup.Name = "PemFileGroup";
PemFileGroup.Size = new System.Drawing.Size(574, 74);
PemFileGroup.TabIndex = 0;
PemFileGroup.TabStop = false;
PemFileGroup.Text = "PEM File";
// 
// PemPasswordLabel
// 
PemPasswordLabel.Location =  new System.Drawing.Point(6, 50);
PemPasswordLabel.Name = "PemPasswordLabel";
PemPasswordLabel.Size = new System.Drawing.Size(120, 13);
PemPasswordLabel.TabIndex = 3;
PemPasswordLabel.Text = "&Password (Optional):";
// 
// PemPasswordBox
// 
PemPasswordBox.Location =  new System.Drawing.Point(132, 47);
PemPasswordBox.Name = "PemPasswordBox";
PemPasswordBox.Size = new System.Drawing.Size(200, 20);
PemPasswordBox.TabIndex = 4;
PemPasswordBox.UseSystemPasswordChar = true;
// 
// PemFileLabel
// 
PemFileLabel.Location =  new System.Drawing.Point(6, 21);
PemFileLabel.Name = "PemFileLabel";
PemFileLabel.Size = new System.Drawing.Size(120, 13);
PemFileLabel.TabIndex = 0;
PemFileLabel.Text = "PEM &File Location:";
// 
// PemOpenButton
// 
PemOpenButton.Anchor = ((AnchorStyles)(AnchorStyles.Top | AnchorStyles.Right));
PemOpenButton.Location =  new System.Drawing.Point(493, 45);
PemOpenButton.Name = "PemOpenButton";
PemOpenButton.Size = new System.Drawing.Size(75, 23);
PemOpenButton.TabIndex = 5;
PemOpenButton.Text = "Op&en";
PemOpenButton.Click += new EventHandler(OnOpenClick);
// 
// PemPathBox
// 
PemPathBox.Anchor = ((AnchorStyles)((AnchorStyles.Top | AnchorStyles.Left) | AnchorStyles.Right));
PemPathBox.Location =  new System.Drawing.Point(132, 18);
PemPathBox.Name = "PemPathBox";
PemPathBox.Size = new System.Drawing.Size(355, 20);
PemPathBox.TabIndex = 1;
PemPathBox.TextChanged += new EventHandler(OnPemPathChanged);
// 
// PemBrowseButton
// 
PemBrowseButton.Anchor = ((AnchorStyles)(AnchorStyles.Top | AnchorStyles.Right));
PemBrowseButton.Location =  new System.Drawing.Point(493, 16);
PemBrowseButton.Name = "PemBrowseButton";
PemBrowseButton.Size = new System.Drawing.Size(75, 23);
PemBrowseButton.TabIndex = 2;
PemBrowseButton.Text = "&Browse...";
PemBrowseButton.Click += new EventHandler(OnBrowseClick);
// 
// PemKeyGroup
// 
PemKeyGroup.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Bottom) | AnchorStyles.Left) | AnchorStyles.Right));
PemKeyGroup.Controls.Add(this.PemKeyText);
PemKeyGroup.Location =  new System.Drawing.Point(3, 83);
PemKeyGroup.Name = "PemKeyGroup";
PemKeyGroup.Size = new System.Drawing.Size(574, 204);
PemKeyGroup.TabIndex = 1;
PemKeyGroup.TabStop = false;
PemKeyGroup.Text = "PEM-Encoded Key";
// 
// PemKeyText
// 
PemKeyText.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Bottom) | AnchorStyles.Left) | AnchorStyles.Right));
PemKeyText.Font = new System.Drawing.Font("Courier New", 8.25F);
PemKeyText.Location =  new System.Drawing.Point(6, 19);
PemKeyText.Multiline = true;
PemKeyText.Name = "PemKeyText";
PemKeyText.ScrollBars = System.Windows.Forms.ScrollBars.Both;
PemKeyText.Size = new System.Drawing.Size(562, 179);
PemKeyText.TabIndex = 0;
// 
// PpkFileTab
// 
PpkFileTab.Controls.Add(this.PpkFileGroup);
PpkFileTab.Controls.Add(this.PpkKeyGroup);
PpkFileTab.Location =  new System.Drawing.Point(4, 22);
PpkFileTab.Name = "PpkFileTab";
PpkFileTab.Size = new System.Drawing.Size(580, 290);
PpkFileTab.TabIndex = 3;
PpkFileTab.Text = "PPK";
// 
// PpkFileGroup
// 
PpkFileGroup.Anchor = ((AnchorStyles)((AnchorStyles.Top | AnchorStyles.Left) | AnchorStyles.Right));
PpkFileGroup.Controls.Add(this.PpkPasswordLabel);
PpkFileGroup.Controls.Add(this.PpkPasswordBox);
PpkFileGroup.Controls.Add(this.PpkFileLabel);
PpkFileGroup.Controls.Add(this.PpkOpenButton);
PpkFileGroup.Controls.Add(this.PpkPathBox);
PpkFileGroup.Controls.Add(this.PpkBrowseButton);
PpkFileGroup.Location =  new System.Drawing.Point(3, 3);
PpkFileGroup.Name = "PpkFileGroup";
PpkFileGroup.Size = new System.Drawing.Size(574, 74);
PpkFileGroup.TabIndex = 0;
PpkFileGroup.TabStop = false;
PpkFileGroup.Text = "PPK File";
// 
// PpkPasswordLabel
// 
PpkPasswordLabel.Location =  new System.Drawing.Point(6, 50);
PpkPasswordLabel.Name = "PpkPasswordLabel";
PpkPasswordLabel.Size = new System.Drawing.Size(120, 13);
PpkPasswordLabel.TabIndex = 3;
PpkPasswordLabel.Text = "&Password (Optional):";
// 
// PpkPasswordBox
// 
PpkPasswordBox.Location =  new System.Drawing.Point(132, 47);
PpkPasswordBox.Name = "PpkPasswordBox";
PpkPasswordBox.Size = new System.Drawing.Size(200, 20);
PpkPasswordBox.TabIndex = 4;
PpkPasswordBox.UseSystemPasswordChar = true;
// 
// PpkFileLabel
// 
PpkFileLabel.Location =  new System.Drawing.Point(6, 21);
PpkFileLabel.Name = "PpkFileLabel";
PpkFileLabel.Size = new System.Drawing.Size(120, 13);
PpkFileLabel.TabIndex = 0;
PpkFileLabel.Text = "PPK &File Location:";
// 
// PpkOpenButton
// 
PpkOpenButton.Anchor = ((AnchorStyles)(AnchorStyles.Top | AnchorStyles.Right));
PpkOpenButton.Location =  new System.Drawing.Point(493, 45);
PpkOpenButton.Name = "PpkOpenButton";
PpkOpenButton.Size = new System.Drawing.Size(75, 23);
PpkOpenButton.TabIndex = 5;
PpkOpenButton.Text = "Op&en";
PpkOpenButton.Click += new EventHandler(OnOpenClick);
// 
// PpkPathBox
// 
PpkPathBox.Anchor = ((AnchorStyles)((AnchorStyles.Top | AnchorStyles.Left) | AnchorStyles.Right));
PpkPathBox.Location =  new System.Drawing.Point(132, 18);
PpkPathBox.Name = "PpkPathBox";
PpkPathBox.Size = new System.Drawing.Size(355, 20);
PpkPathBox.TabIndex = 1;
PpkPathBox.TextChanged += new EventHandler(OnPpkPathChanged);
// 
// PpkBrowseButton
// 
PpkBrowseButton.Anchor = ((AnchorStyles)(AnchorStyles.Top | AnchorStyles.Right));
PpkBrowseButton.Location =  new System.Drawing.Point(493, 16);
PpkBrowseButton.Name = "PpkBrowseButton";
PpkBrowseButton.Size = new System.Drawing.Size(75, 23);
PpkBrowseButton.TabIndex = 2;
PpkBrowseButton.Text = "&Browse...";
PpkBrowseButton.Click += new EventHandler(OnBrowseClick);
// 
// PpkKeyGroup
// 
PpkKeyGroup.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Bottom) | AnchorStyles.Left) | AnchorStyles.Right));
PpkKeyGroup.Controls.Add(this.PpkKeyText);
PpkKeyGroup.Location =  new System.Drawing.Point(3, 83);
PpkKeyGroup.Name = "PpkKeyGroup";
PpkKeyGroup.Size = new System.Drawing.Size(574, 204);
PpkKeyGroup.TabIndex = 1;
PpkKeyGroup.TabStop = false;
PpkKeyGroup.Text = "PEM-Encoded Key";
// 
// PpkKeyText
// 
PpkKeyText.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Bottom) | AnchorStyles.Left) | AnchorStyles.Right));
PpkKeyText.Font = new System.Drawing.Font("Courier New", 8.25F);
PpkKeyText.Location =  new System.Drawing.Point(6, 19);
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
PublicKeyTab.Location =  new System.Drawing.Point(4, 22);
PublicKeyTab.Name = "PublicKeyTab";
PublicKeyTab.Size = new System.Drawing.Size(580, 290);
PublicKeyTab.TabIndex = 4;
PublicKeyTab.Text = "Public Key / Certificate";
// 
// PublicKeyDataGroup
// 
PublicKeyDataGroup.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Bottom) | AnchorStyles.Left) | AnchorStyles.Right));
PublicKeyDataGroup.Controls.Add(this.PublicKeyDataText);
PublicKeyDataGroup.Location =  new System.Drawing.Point(3, 55);
PublicKeyDataGroup.Name = "PublicKeyDataGroup";
PublicKeyDataGroup.Size = new System.Drawing.Size(574, 232);
PublicKeyDataGroup.TabIndex = 1;
PublicKeyDataGroup.TabStop = false;
PublicKeyDataGroup.Text = "Public Key Data";
// 
// PublicKeyDataText
// 
PublicKeyDataText.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Bottom) | AnchorStyles.Left) | AnchorStyles.Right));
PublicKeyDataText.Font = new System.Drawing.Font("Courier New", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((Byte)(0)));
PublicKeyDataText.Location =  new System.Drawing.Point(6, 19);
PublicKeyDataText.Multiline = true;
PublicKeyDataText.Name = "PublicKeyDataText";
PublicKeyDataText.ScrollBars = ((ScrollBars)(ScrollBars.Both));
PublicKeyDataText.Size = new System.Drawing.Size(562, 207);
PublicKeyDataText.TabIndex = 0;
PublicKeyDataText.ModifiedChanged += new EventHandler(OnPublicKeyDataChanged);
// 
// PublicKeyGroup
// 
PublicKeyGroup.Anchor = ((AnchorStyles)((AnchorStyles.Top | AnchorStyles.Left) | AnchorStyles.Right));
PublicKeyGroup.Controls.Add(this.PublicKeyOpenButton);
PublicKeyGroup.Controls.Add(this.PublicKeyPathBox);
PublicKeyGroup.Controls.Add(this.PublicKeyBrowseButton);
PublicKeyGroup.Location =  new System.Drawing.Point(3, 3);
PublicKeyGroup.Name = "PublicKeyGroup";
PublicKeyGroup.Size = new System.Drawing.Size(574, 46);
PublicKeyGroup.TabIndex = 0;
PublicKeyGroup.TabStop = false;
PublicKeyGroup.Text = "Public Key";
// 
// PublicKeyOpenButton
// 
PublicKeyOpenButton.Anchor = ((AnchorStyles)(AnchorStyles.Top | AnchorStyles.Right));
PublicKeyOpenButton.Location =  new System.Drawing.Point(493, 17);
PublicKeyOpenButton.Name = "PublicKeyOpenButton";
PublicKeyOpenButton.Size = new System.Drawing.Size(75, 23);
PublicKeyOpenButton.TabIndex = 2;
PublicKeyOpenButton.Text = "Op&en";
PublicKeyOpenButton.Click += new EventHandler(OnOpenClick);
// 
// PublicKeyPathBox
// 
PublicKeyPathBox.Anchor = ((AnchorStyles)((AnchorStyles.Top | AnchorStyles.Left) | AnchorStyles.Right));
PublicKeyPathBox.Location =  new System.Drawing.Point(6, 19);
PublicKeyPathBox.Name = "PublicKeyPathBox";
PublicKeyPathBox.Size = new System.Drawing.Size(400, 20);
PublicKeyPathBox.TabIndex = 0;
// 
// PublicKeyBrowseButton
// 
PublicKeyBrowseButton.Anchor = ((AnchorStyles)(AnchorStyles.Top | AnchorStyles.Right));
PublicKeyBrowseButton.Location =  new System.Drawing.Point(412, 17);
PublicKeyBrowseButton.Name = "PublicKeyBrowseButton";
PublicKeyBrowseButton.Size = new System.Drawing.Size(75, 23);
PublicKeyBrowseButton.TabIndex = 1;
PublicKeyBrowseButton.Text = "&Browse...";
PublicKeyBrowseButton.Click += new EventHandler(OnBrowseClick);
// 
// SshPublicKeyTab
// 
SshPublicKeyTab.Controls.Add(this.SshPublicKeyGroup);
SshPublicKeyTab.Controls.Add(this.SshKeyDataGroup);
SshPublicKeyTab.Location =  new System.Drawing.Point(4, 22);
SshPublicKeyTab.Name = "SshPublicKeyTab";
SshPublicKeyTab.Size = new System.Drawing.Size(580, 290);
SshPublicKeyTab.TabIndex = 5;
SshPublicKeyTab.Text = "SSH Public Key";
// 
// SshPublicKeyGroup
// 
SshPublicKeyGroup.Anchor = ((AnchorStyles)((AnchorStyles.Top | AnchorStyles.Left) | AnchorStyles.Right));
SshPublicKeyGroup.Controls.Add(this.SshOpenButton);
SshPublicKeyGroup.Controls.Add(this.SshPathBox);
SshPublicKeyGroup.Controls.Add(this.SshBrowseButton);
SshPublicKeyGroup.Location =  new System.Drawing.Point(3, 3);
SshPublicKeyGroup.Name = "SshPublicKeyGroup";
SshPublicKeyGroup.Size = new System.Drawing.Size(574, 46);
SshPublicKeyGroup.TabIndex = 0;
SshPublicKeyGroup.TabStop = false;
SshPublicKeyGroup.Text = "SSH Public Key";
// 
// SshOpenButton
// 
SshOpenButton.Anchor = ((AnchorStyles)(AnchorStyles.Top | AnchorStyles.Right));
SshOpenButton.Location =  new System.Drawing.Point(493, 17);
SshOpenButton.Name = "SshOpenButton";
SshOpenButton.Size = new System.Drawing.Size(75, 23);
SshOpenButton.TabIndex = 2;
SshOpenButton.Text = "Op&en";
SshOpenButton.Click += new EventHandler(OnOpenClick);
// 
// SshPathBox
// 
SshPathBox.Anchor = ((AnchorStyles)((AnchorStyles.Top | AnchorStyles.Left) | AnchorStyles.Right));
SshPathBox.Location =  new System.Drawing.Point(6, 19);
SshPathBox.Name = "SshPathBox";
SshPathBox.Size = new System.Drawing.Size(400, 20);
SshPathBox.TabIndex = 0;
// 
// SshBrowseButton
// 
SshBrowseButton.Anchor = ((AnchorStyles)(AnchorStyles.Top | AnchorStyles.Right));
SshBrowseButton.Location =  new System.Drawing.Point(412, 17);
SshBrowseButton.Name = "SshBrowseButton";
SshBrowseButton.Size = new System.Drawing.Size(75, 23);
SshBrowseButton.TabIndex = 1;
SshBrowseButton.Text = "&Browse...";
SshBrowseButton.Click += new EventHandler(OnBrowseClick);
// 
// SshKeyDataGroup
// 
SshKeyDataGroup.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Bottom) | AnchorStyles.Left) | AnchorStyles.Right));
SshKeyDataGroup.Controls.Add(this.SshKeyDataText);
SshKeyDataGroup.Location =  new System.Drawing.Point(3, 55);
SshKeyDataGroup.Name = "SshKeyDataGroup";
SshKeyDataGroup.Size = new System.Drawing.Size(574, 232);
SshKeyDataGroup.TabIndex = 1;
SshKeyDataGroup.TabStop = false;
SshKeyDataGroup.Text = "SSH Public Key Data";
// 
// SshKeyDataText
// 
SshKeyDataText.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Bottom) | AnchorStyles.Left) | AnchorStyles.Right));
SshKeyDataText.Font = new System.Drawing.Font("Courier New", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((Byte)(0)));
SshKeyDataText.Location =  new System.Drawing.Point(6, 19);
SshKeyDataText.Multiline = true;
SshKeyDataText.Name = "SshKeyDataText";
SshKeyDataText.ScrollBars = ((ScrollBars)(ScrollBars.Both));
SshKeyDataText.Size = new System.Drawing.Size(562, 207);
SshKeyDataText.TabIndex = 0;
SshKeyDataText.ModifiedChanged += new EventHandler(OnSshKeyDataChanged);
// 
// KeyFileTab
// 
KeyFileTab.Controls.Add(this.KeyFileGroup);
KeyFileTab.Controls.Add(this.KeyDataGroup);
KeyFileTab.Location =  new System.Drawing.Point(4, 22);
KeyFileTab.Name = "KeyFileTab";
KeyFileTab.Size = new System.Drawing.Size(580, 290);
KeyFileTab.TabIndex = 6;
KeyFileTab.Text = "Key File";
// 
// KeyFileGroup
// 
KeyFileGroup.Anchor = ((AnchorStyles)((AnchorStyles.Top | AnchorStyles.Left) | AnchorStyles.Right));
KeyFileGroup.Controls.Add(this.KeyFileHelpLabel);
KeyFileGroup.Controls.Add(this.KeyFilePasswordLabel);
KeyFileGroup.Controls.Add(this.KeyFilePasswordBox);
KeyFileGroup.Controls.Add(this.KeyFileLabel);
KeyFileGroup.Controls.Add(this.KeyFileOpenButton);
KeyFileGroup.Controls.Add(this.KeyFilePathBox);
KeyFileGroup.Controls.Add(this.KeyFileBrowseButton);
KeyFileGroup.Location =  new System.Drawing.Point(3, 3);
KeyFileGroup.Name = "KeyFileGroup";
KeyFileGroup.Size = new System.Drawing.Size(574, 105);
KeyFileGroup.TabIndex = 0;
KeyFileGroup.TabStop = false;
KeyFileGroup.Text = "Key File";
// 
// KeyFilePasswordLabel
// 
KeyFilePasswordLabel.Location =  new System.Drawing.Point(6, 80);
KeyFilePasswordLabel.Name = "KeyFilePasswordLabel";
KeyFilePasswordLabel.Size = new System.Drawing.Size(120, 13);
KeyFilePasswordLabel.TabIndex = 3;
KeyFilePasswordLabel.Text = "&Password (Optional):";
// 
// KeyFilePasswordBox
// 
KeyFilePasswordBox.Location =  new System.Drawing.Point(132, 77);
KeyFilePasswordBox.Name = "KeyFilePasswordBox";
KeyFilePasswordBox.Size = new System.Drawing.Size(200, 20);
KeyFilePasswordBox.TabIndex = 2;
KeyFilePasswordBox.UseSystemPasswordChar = true;
// 
// KeyFileLabel
// 
KeyFileLabel.Location =  new System.Drawing.Point(6, 51);
KeyFileLabel.Name = "KeyFileLabel";
KeyFileLabel.Size = new System.Drawing.Size(120, 13);
KeyFileLabel.TabIndex = 0;
KeyFileLabel.Text = "&File Location:";
// 
// KeyFileOpenButton
// 
KeyFileOpenButton.Anchor = ((AnchorStyles)(AnchorStyles.Top | AnchorStyles.Right));
KeyFileOpenButton.Location =  new System.Drawing.Point(493, 75);
KeyFileOpenButton.Name = "KeyFileOpenButton";
KeyFileOpenButton.Size = new System.Drawing.Size(75, 23);
KeyFileOpenButton.TabIndex = 3;
KeyFileOpenButton.Text = "Op&en";
KeyFileOpenButton.Click += new EventHandler(OnOpenClick);
// 
// KeyFilePathBox
// 
KeyFilePathBox.Anchor = ((AnchorStyles)((AnchorStyles.Top | AnchorStyles.Left) | AnchorStyles.Right));
KeyFilePathBox.Location =  new System.Drawing.Point(132, 48);
KeyFilePathBox.Name = "KeyFilePathBox";
KeyFilePathBox.Size = new System.Drawing.Size(355, 20);
KeyFilePathBox.TabIndex = 0;
KeyFilePathBox.TextChanged += new EventHandler(OnKeyFilePathChanged);
// 
// KeyFileBrowseButton
// 
KeyFileBrowseButton.Anchor = ((AnchorStyles)(AnchorStyles.Top | AnchorStyles.Right));
KeyFileBrowseButton.Location =  new System.Drawing.Point(493, 46);
KeyFileBrowseButton.Name = "KeyFileBrowseButton";
KeyFileBrowseButton.Size = new System.Drawing.Size(75, 23);
KeyFileBrowseButton.TabIndex = 1;
KeyFileBrowseButton.Text = "&Browse...";
KeyFileBrowseButton.Click += new EventHandler(OnBrowseClick);
// 
// KeyDataGroup
// 
KeyDataGroup.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Bottom) | AnchorStyles.Left) | AnchorStyles.Right));
KeyDataGroup.Controls.Add(this.KeyFormatLabel);
KeyDataGroup.Controls.Add(this.KeyFormatBox);
KeyDataGroup.Controls.Add(this.KeyDataText);
KeyDataGroup.Location =  new System.Drawing.Point(3, 114);
KeyDataGroup.Name = "KeyDataGroup";
KeyDataGroup.Size = new System.Drawing.Size(574, 173);
KeyDataGroup.TabIndex = 1;
KeyDataGroup.TabStop = false;
KeyDataGroup.Text = "Key Data";
// 
// KeyFormatLabel
// 
KeyFormatLabel.Location =  new System.Drawing.Point(6, 16);
KeyFormatLabel.Name = "KeyFormatLabel";
KeyFormatLabel.Size = new System.Drawing.Size(120, 13);
KeyFormatLabel.TabIndex = 1;
KeyFormatLabel.Text = "Key Format :";
// 
// KeyFormatBox
// 
KeyFormatBox.Location =  new System.Drawing.Point(132, 13);
KeyFormatBox.Name = "KeyFormatBox";
KeyFormatBox.ReadOnly = true;
KeyFormatBox.Size = new System.Drawing.Size(200, 20);
KeyFormatBox.TabIndex = 2;
// 
// KeyDataText
// 
KeyDataText.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Bottom) | AnchorStyles.Left) | AnchorStyles.Right));
KeyDataText.Font = new System.Drawing.Font("Courier New", 8.25F);
KeyDataText.Location =  new System.Drawing.Point(6, 39);
KeyDataText.Multiline = true;
KeyDataText.Name = "KeyDataText";
KeyDataText.ScrollBars = ((ScrollBars)(ScrollBars.Both));
KeyDataText.Size = new System.Drawing.Size(562, 128);
KeyDataText.TabIndex = 4;
// 
// KeySelectorForm
// 
AcceptButton = ((IButtonControl)(this.OkButton));
base.CancelButton = ((IButtonControl)this.CancelButton);
ClientSize =  new System.Drawing.Size(612, 369);
Controls.Add(this.MainTabs);
Controls.Add(this.OkButton);
Controls.Add(this.ClearButton);
Controls.Add(this.CancelButton);
FormBorderStyle = ((FormBorderStyle)(FormBorderStyle.FixedDialog));
Name = "KeySelectorForm";
StartPosition = ((FormStartPosition)(FormStartPosition.CenterParent));
Text = "Select a Public Key or Certificate";
MainTabs.ResumeLayout(false);
SystemStoreTab.ResumeLayout(false);
SystemCertificatesGroup.ResumeLayout(false);
StoreGroup.ResumeLayout(false);
UserStoreTab.ResumeLayout(false);
UserAccountGroup.ResumeLayout(false);
UserCertificatesGroup.ResumeLayout(false);
UserStoreGroup.ResumeLayout(false);
PfxFileTab.ResumeLayout(false);
PfxCertificatesGroup.ResumeLayout(false);
PfxFileGroup.ResumeLayout(false);
PfxFileGroup.PerformLayout();
PemFileTab.ResumeLayout(false);
PemFileGroup.ResumeLayout(false);
PemFileGroup.PerformLayout();
PemKeyGroup.ResumeLayout(false);
PemKeyGroup.PerformLayout();
PpkFileTab.ResumeLayout(false);
PpkFileGroup.ResumeLayout(false);
PpkFileGroup.PerformLayout();
PpkKeyGroup.ResumeLayout(false);
PpkKeyGroup.PerformLayout();
PublicKeyTab.ResumeLayout(false);
PublicKeyDataGroup.ResumeLayout(false);
PublicKeyDataGroup.PerformLayout();
PublicKeyGroup.ResumeLayout(false);
PublicKeyGroup.PerformLayout();
SshPublicKeyTab.ResumeLayout(false);
SshPublicKeyGroup.ResumeLayout(false);
SshPublicKeyGroup.PerformLayout();
SshKeyDataGroup.ResumeLayout(false);
SshKeyDataGroup.PerformLayout();
KeyFileTab.ResumeLayout(false);
KeyFileGroup.ResumeLayout(false);
KeyFileGroup.PerformLayout();
KeyDataGroup.ResumeLayout(false);
KeyDataGroup.PerformLayout();
ResumeLayout(false);
}

// clear
private void OnClearClick(object sender, EventArgs e) {
// Clear drops the choice on every tab, not just the visible one.
SystemCertList.SelectedItems.Clear();
UserCertList.SelectedItems.Clear();
PfxCertList.SelectedItems.Clear();
// Each path assignment raises its TextChanged handler, which also empties that tab's password and
// key text. PublicKeyPathBox and SshPathBox are not touched here; only their tabs' Tag is reset
// below.
PfxPathBox.Text = PemPathBox.Text = PpkPathBox.Text = KeyFilePathBox.Text = "";
for (int index = 0; index < MainTabs.TabCount; index++) MainTabs.TabPages[index].Tag = null;
UpdateButtons();
}
// ok
private void OnOkClick(object sender, EventArgs e) {
// With nothing chosen yet, OK runs the current tab's Open first, so a typed path is accepted in
// one click. OnOpenClick reaches UpdateButtons, which sets selectedEntry if the load worked.
if (selectedEntry == null) {
if (MainTabs.SelectedTab == PemFileTab) {
OnOpenClick(PemOpenButton, null);
}
else if (MainTabs.SelectedTab == PpkFileTab) {
OnOpenClick(PpkOpenButton, null);
}
else if (MainTabs.SelectedTab == PublicKeyTab) {
OnOpenClick(PublicKeyOpenButton, null);
}
else if (MainTabs.SelectedTab == SshPublicKeyTab) {
OnOpenClick(SshOpenButton, null);
}
else if (MainTabs.SelectedTab == KeyFileTab) {
OnOpenClick(KeyFileOpenButton, null);
}
}

if (selectedEntry == null) {
// Loading failed or nothing was chosen. Setting DialogResult to None cancels the close that
// OkButton.DialogResult would cause, so the dialog stays open.
DialogResult = DialogResult.None;
}
}
// select tab
private void OnTabSelected(object sender, EventArgs e) {
// Skips store access when the form is shown in the designer.
if (DesignMode) {
return;
}

if (MainTabs.SelectedTab == SystemStoreTab) {
// Store type 1 is used for the system stores and 0 for the user stores, the same numbers that
// ApplySelectedEntry maps to these tabs. Reloading the names refills the list, and the tab's
// earlier choice is then selected again.
LoadStoreNames(1, SystemStoreCombo);
SelectCertificate(SystemCertList, SystemStoreTab.Tag as CertificateData);
}
else if (MainTabs.SelectedTab == UserStoreTab) {
LoadUserStore();
SelectCertificate(UserCertList, UserStoreTab.Tag as CertificateData);
}
else if (MainTabs.SelectedTab == PfxFileTab) {
SelectCertificate(PfxCertList, PfxFileTab.Tag as CertificateData);
}
UpdateButtons();
}
/// <summary>
/// Of the listener callbacks, only the certificate and store-name overloads do any work. The others
/// are empty.
/// </summary>
void IKeyLoadListener.H(byte[] data, string name, string value, string info, int code, int count) { }

void IKeyLoadListener.H(byte[] certificate, string subject, string issuer, string thumbprint, bool hasPrivateKey) {
// In private-key mode, certificates without a private key never reach the list.
if(privateKeyOnly && !hasPrivateKey){ return; }
// Each item keeps three values read from keySource at callback time, together with the raw
// certificate bytes.
loadedCertificates.Add(new CertificateItem(this.keySource.o(), this.keySource.F(), this.keySource.L(), certificate));
}

void IKeyLoadListener.H(string text, int code, string info, int count) { }

void IKeyLoadListener.H(int code, string message) { }

void IKeyLoadListener.H(string storeName) {
storeNames.Add(storeName);
}

void IKeyLoadListener.H(int code, string message, string detail) { }


/// <summary>
/// Returns the entry last stored by UpdateButtons, which is the dialog's result after OK.
/// </summary>
protected CertificateData SelectedEntry() {
return selectedEntry;
}

/// <summary>
/// Restores an earlier choice in two passes: first switch to the matching tab and load it through
/// OnTabSelected, then fill in or select the entry. For example, a value of 2 from F() opens the
/// PFX tab, reopens the file with the stored password, relists it and selects the match. Values 8
/// and 9 both go to the public key tab, and 10 and 13 to the SSH tab. Any other value leaves the
/// tab as it was. Any exception ends in a message box and is not rethrown.
/// </summary>
protected void ApplySelectedEntry(CertificateData entry) {
try {
if (entry != null) {
switch (entry.F()) {
case 0:
MainTabs.SelectedTab = UserStoreTab;
break;
case 1:
MainTabs.SelectedTab = SystemStoreTab;
break;
case 2:
MainTabs.SelectedTab = PfxFileTab;
break;
case 6:
MainTabs.SelectedTab = PemFileTab;
break;
case 14:
MainTabs.SelectedTab = PpkFileTab;
break;
case 8:
case 9:
MainTabs.SelectedTab = PublicKeyTab;
break;
case 10:
case 13:
MainTabs.SelectedTab = SshPublicKeyTab;
break;
}
}
else {
// With no entry, the dialog starts on the system store tab.
MainTabs.SelectedTab = SystemStoreTab;
}

OnTabSelected(null, null);
if (entry != null) {
switch (entry.F()) {
case 0:
SelectCertificate(UserCertList, entry);
break;
case 1:
SelectCertificate(SystemCertList, entry);
break;
case 2:
PfxPathBox.Text = ByteTransform.aG(entry.y());
PfxPasswordBox.Text = entry.T();
// The file is reopened with the saved password so the list has items that SelectCertificate can
// match.
OpenStore(2, PfxPathBox.Text, PfxPasswordBox.Text);
FillCertificateList(PfxCertList);
SelectCertificate(PfxCertList, entry);
break;
case 6:
ShowPemKey(entry);
break;
case 14:
ShowPpkKey(entry);
break;
case 8:
case 9:
ShowPublicKey(entry);
break;
case 10:
case 13:
ShowSshPublicKey(entry);
break;
}
}
}
catch (Exception ex) {
MessageBox.Show(this, ex.Message, "Error Reloading Certificate", MessageBoxButtons.OK, MessageBoxIcon.Hand);
}
}

/// <summary>
/// Shows "DOMAIN\name", or only the name when the domain is empty. The store combo is then
/// refilled, which reloads the certificate list.
/// </summary>
private void LoadUserStore() {
string domain = Environment.UserDomainName;
string user = Environment.UserName;
if (domain.Length > 0) {
CurrentUserLabel.Text = domain + "\\" + user;
}
else {
CurrentUserLabel.Text = user;
}
LoadStoreNames(0, UserStoreCombo);
}

/// <summary>
/// Clears both buffers and calls S(storeType), then v() for 0 or z() for 1. Any other type collects
/// no names.
/// </summary>
private void LoadStoreNames(int storeType, ComboBox combo) {
storeNames.Clear();
combo.Items.Clear();
keySource.S(storeType);
switch (storeType)
{
case 0:
keySource.v();
break;
case 1:
keySource.z();
break;
default:
break;
}
foreach(String name in storeNames){ combo.Items.Add(name); }
// Setting SelectedIndex to 0 raises SelectedIndexChanged, which opens the first store and fills
// its certificate list. An empty combo stays without a selection, and its certificate list is not
// refilled.
if(combo.Items.Count > 0){ combo.SelectedIndex = 0; }
storeNames.Clear();
}

private void OpenStore(int storeType, string store, string password) {
keySource.S(storeType);
keySource.q(password);
keySource.y(ByteTransform.ao(store));
}

private void OnUserStoreChanged(object sender, EventArgs e) {
// Stores are opened with an empty password. The selected item is the store name string added by
// LoadStoreNames.
OpenStore(0, (string)((ComboBox)sender).SelectedItem,"");
FillCertificateList(UserCertList);
}

private void OnSystemStoreChanged(object sender, EventArgs e) {
OpenStore(1, (string)((ComboBox)sender).SelectedItem, "");
FillCertificateList(SystemCertList);
}

/// <summary>
/// Clears the view and the buffer, then runs keySource.NJ(), whose callbacks fill
/// loadedCertificates. Each item becomes one row: W() as Issued To, R() as Issued By, K() through
/// FormatDate, and G() as the thumbprint. The item is kept in the row's Tag. A date in an
/// unexpected format throws from here.
/// </summary>
private void FillCertificateList(ListView list) {
list.Items.Clear();
list.Focus();
loadedCertificates.Clear();
keySource.NJ();
foreach (CertificateItem certificate in loadedCertificates) {
ListViewItem item = new ListViewItem();
item.Text = certificate.W();
item.SubItems.Add(certificate.R());
item.SubItems.Add(FormatDate(certificate.K()));
item.SubItems.Add(certificate.G());
item.Tag = certificate;
list.Items.Add(item);
}
loadedCertificates.Clear();
}

/// <summary>
/// A click with no selected row leaves the tab's Tag null, which disables OK. Otherwise the row's
/// data comes from E(), is passed to keySource.L, and becomes the tab's choice.
/// </summary>
private void OnCertificateListClick(object sender, EventArgs e) {
ListView list = sender as ListView;
TabPage page = null;
if (list == SystemCertList) page = SystemStoreTab;
if (list == UserCertList) page = UserStoreTab;
if (list == PfxCertList) page = PfxFileTab;
page.Tag = null;
if (list != null && list.SelectedItems.Count > 0) {
CertificateData entry = ((CertificateItem)list.SelectedItems[0].Tag).E();
this.keySource.L(entry);
page.Tag = entry;
}
UpdateButtons();
}

/// <summary>
/// Finds the first row whose GU() and GR() both equal the entry's and stores that row's own object
/// in the tab's Tag. If no row matches, the Tag keeps the given entry, so OK stays enabled for it.
/// </summary>
private void SelectCertificate(ListView list, CertificateData entry) {
list.SelectedItems.Clear();
list.Focus();
TabPage page = null;
if (list == SystemCertList) page = SystemStoreTab;
if (list == UserCertList) page = UserStoreTab;
if (list == PfxCertList) page = PfxFileTab;
page.Tag = entry;
if (entry == null) {
list.SelectedIndices.Clear();
UpdateButtons();
return;
}
foreach (ListViewItem item in list.Items) {
CertificateData candidate = ((CertificateItem)item.Tag).E();
if (candidate.GU() == entry.GU() && candidate.GR() == entry.GR()) {
item.Selected = true;
item.Focused = true;
page.Tag = candidate;
break;
}
}
UpdateButtons();
}

private void OnBrowseClick(object sender, EventArgs e) {
if (sender == PfxBrowseButton) {
// Assigning PfxPathBox.Text raises OnPfxPathChanged, which empties PfxPasswordBox. This first
// attempt therefore uses an empty password, and any failure leads to the password prompt.
if (BrowseForFile(PfxPathBox, "PFX Files (*.pfx;*.p12)|*.pfx;*.p12")) {
try
{
OpenStore(2, PfxPathBox.Text, PfxPasswordBox.Text);
FillCertificateList(PfxCertList);
}
catch (Exception)
{
PromptForPfxPassword();
}
}
}
else if (sender == PublicKeyBrowseButton) {
BrowseForFile(PublicKeyPathBox, "Certificate Files (*.cer;*.der)|*.cer;*.der");
}
else if (sender == SshBrowseButton) {
BrowseForFile(SshPathBox, "SSH Public Key Files (*)|*");
}
else if (sender == PpkBrowseButton) {
BrowseForFile(PpkPathBox, "PuTTY Private Key Files (*.ppk)|*.ppk");
}
else if (sender == KeyFileBrowseButton) {
// Passes false because this filter already begins with an All Files choice.
ShowFileDialog(KeyFilePathBox, "All Files (*.*)|*.*|PFX Files (*.pfx;*.p12)|*.pfx;*.p12|PuTTY Private Key Files (*.ppk)|*.ppk|Private Key Files (*.pem;*.priv)|*.pem;*.priv", false);
}
else {
// Only PemBrowseButton is left. Its filter depends on whether public keys are allowed.
if (privateKeyOnly) {
BrowseForFile(PemPathBox, "Private Key Files (*.pem;*.priv)|*.pem;*.priv");
}
else {
BrowseForFile(PemPathBox, "Public Key Files (*.pem;*.pub)|*.pem;*.pub|Private Key Files (*.priv)|*.priv");
}
}
}

/// <summary>
/// Retries until a load succeeds or the user cancels. Each attempt that throws shows the prompt
/// again. Only a successful password is copied into PfxPasswordBox.
/// </summary>
private void PromptForPfxPassword() {
FilePasswordDialog dialog = new FilePasswordDialog();
bool loaded = false;
while (!loaded) {
try {
if (DialogResult.OK == dialog.ShowDialog(this)){ OpenStore(2, PfxPathBox.Text, dialog.S()); FillCertificateList(PfxCertList); loaded = true; }
else break;
}
catch {
loaded = false;
}
}
if (loaded)  PfxPasswordBox.Text = dialog.S();
dialog.Dispose();
}

private bool BrowseForFile(TextBox target, string filter) {
// Appends an All Files choice, e.g. "PuTTY Private Key Files (*.ppk)|*.ppk|All Files (*.*)|*.*".
return ShowFileDialog(target, filter, true);
}

private bool ShowFileDialog(TextBox target, string filter, bool appendAllFiles) {
if(appendAllFiles){ FileOpenDialog.Filter = filter + "|All Files (*.*)|*.*"; }
if (FileOpenDialog.ShowDialog() == DialogResult.OK) {
// The target box changes only when the user confirms, and that raises its TextChanged handler.
target.Text = FileOpenDialog.FileName;
return true;
}
return false;
}

private void ShowPemKey(CertificateData entry) {
// The path must be set first. Its TextChanged handler clears the password, the key text and the
// Tag, and the lines below then fill them again.
PemPathBox.Text = ByteTransform.aG(entry.y());
PemPasswordBox.Text = entry.T();
PemKeyText.Text = entry.GK();
// When W() holds public key text, it is shown under the private key on a new line.
string publicKey = ByteTransform.aG(entry.W());
if (publicKey.Length > 0) {
PemKeyText.Text += "\r\n" + publicKey;
}
PemFileTab.Tag = entry;
UpdateButtons();
}

private void ShowPpkKey(CertificateData entry) {
// Same order as ShowPemKey: the path first, because OnPpkPathChanged resets the other fields.
PpkPathBox.Text = ByteTransform.aG(entry.y());
PpkPasswordBox.Text = entry.T();
PpkKeyText.Text = entry.GK();
string publicKey = ByteTransform.aG(entry.W());
if (publicKey.Length > 0) {
PpkKeyText.Text += "\r\n" + publicKey;
}
PpkFileTab.Tag = entry;
UpdateButtons();
}

private void OnPublicKeyDataChanged(object sender, EventArgs e) {
// ModifiedChanged also fires when code resets Modified to false, so only user edits are parsed
// here. Empty text clears the choice. On a parse error, Modified is reset so the next edit raises
// the event again.
if (PublicKeyDataText.Modified) {
try {
String text = PublicKeyDataText.Text;
if (text.Length == 0) {
ShowPublicKey(null);
}
else {
ShowPublicKey(new CertificateData(ByteTransform.ao(text)));
}
}
catch (Exception ex) {
PublicKeyDataText.Modified = false;
MessageBox.Show(this, ex.Message, "Error Parsing Public Key Data", MessageBoxButtons.OK, MessageBoxIcon.Hand);
}
}
}

/// <summary>
/// When F() is 8, y() is shown as a path and W() as the key data. For any other entry there is no
/// path and y() itself is shown as the data. Modified is reset last so these assignments are not
/// parsed as user edits.
/// </summary>
private void ShowPublicKey(CertificateData entry) {
if (entry != null) {
if (entry.F() == 8) {
PublicKeyPathBox.Text = ByteTransform.aG(entry.y());
PublicKeyDataText.Text = ByteTransform.aG(entry.W());
}
else {
PublicKeyPathBox.Text = "";
PublicKeyDataText.Text = ByteTransform.aG(entry.y());
}
}
else {
PublicKeyPathBox.Text = "";
PublicKeyDataText.Text = "";
}
PublicKeyDataText.Modified = false;
PublicKeyTab.Tag = entry;
UpdateButtons();
}

private void OnSshKeyDataChanged(object sender, EventArgs e) {
if (SshKeyDataText.Modified) {
try {
String text = SshKeyDataText.Text;
if (text.Length == 0) {
ShowSshPublicKey(null);
}
else {
// Pasted SSH text is built with type 10, an empty password and "*", the same shape the Open button
// uses with type 13 and a file path.
ShowSshPublicKey(new CertificateData(10, ByteTransform.ao(text), "", "*"));
}
}
catch (Exception ex) {
SshKeyDataText.Modified = false;
MessageBox.Show(this, ex.Message, "Error Parsing SSH Public Key Data", MessageBoxButtons.OK, MessageBoxIcon.Hand);
}
}
}

private void ShowSshPublicKey(CertificateData entry) {
if (entry != null) {
SshKeyDataText.Text = ByteTransform.aG(entry.W());
}
else {
SshKeyDataText.Text = "";
}
SshKeyDataText.Modified = false;
SshPublicKeyTab.Tag = entry;
UpdateButtons();
}

/// <summary>
/// For value 2 from F(), a PFX summary is shown: subject GG(), issuer GU() and expiration z().
/// Otherwise the key text is shown. Setting the path first runs OnKeyFilePathChanged, so formats
/// other than PFX, PEM and PPK leave the format box empty.
/// </summary>
private void ShowKeyFile(CertificateData entry) {
int storeType = entry.F();
KeyFilePathBox.Text = ByteTransform.aG(entry.y());
KeyFilePasswordBox.Text = entry.T();
if (storeType == 2) {
KeyDataText.Text = String.Format("Certificate Details: \r\n  Subject: {0}\r\n  Issuer: {1}\r\n  Exp Date: {2}\r\n\r\nNote: If your PFX file contains multiple certificates use the PFX tab to select the desired certificate.", entry.GG(), entry.GU(), entry.z());
}
else {
KeyDataText.Text = entry.GK();
String publicKey = ByteTransform.aG(entry.W());
if (publicKey.Length > 0) {
KeyDataText.Text += "\r\n" + publicKey;
}
}
if (storeType == 2) {
KeyFormatBox.Text = "PFX";
}
else if (storeType == 6) {
KeyFormatBox.Text = "PEM";
} else if(storeType == 14){
KeyFormatBox.Text = "PPK";
}
KeyFileTab.Tag = entry;
UpdateButtons();
}

/// <summary>
/// Builds an entry from the tab's path and password and shows it. When the constructor throws, the
/// error box appears and the tab's Tag stays as the path handler left it.
/// </summary>
private void OnOpenClick(object sender, EventArgs e) {
try {
if (sender == PemOpenButton) {
ShowPemKey(new CertificateData(6, PemPathBox.Text, PemPasswordBox.Text, "*"));
}
else if (sender == PpkOpenButton) {
ShowPpkKey(new CertificateData(14, PpkPathBox.Text, PpkPasswordBox.Text, "*"));
}
else if (sender == PublicKeyOpenButton) {
ShowPublicKey(new CertificateData(PublicKeyPathBox.Text));
}
else if (sender == SshOpenButton) {
ShowSshPublicKey(new CertificateData(13, SshPathBox.Text, "", "*"));
}
else if (sender == KeyFileOpenButton) {
ShowKeyFile(new CertificateData(99, KeyFilePathBox.Text, KeyFilePasswordBox.Text, "*"));
}
}
catch (Exception ex) {
MessageBox.Show(this, ex.Message, "Error Opening File", MessageBoxButtons.OK, MessageBoxIcon.Hand);
}
}

private void UpdateButtons() {
// Copies the visible tab's Tag into selectedEntry. The store tabs enable OK only once a
// certificate is chosen. The file tabs also enable OK for an existing but unopened path, and
// OnOkClick then opens it.
CertificateData current = MainTabs.SelectedTab.Tag as CertificateData;
selectedEntry = current;
OkButton.Enabled = selectedEntry != null;
if (!OkButton.Enabled) {
if (MainTabs.SelectedTab == PemFileTab) {
OkButton.Enabled = System.IO.File.Exists(PemPathBox.Text);
}
else if (MainTabs.SelectedTab == PpkFileTab) {
OkButton.Enabled = System.IO.File.Exists(PpkPathBox.Text);
}
else if (MainTabs.SelectedTab == PublicKeyTab) {
OkButton.Enabled = System.IO.File.Exists(PublicKeyPathBox.Text);
}
else if (MainTabs.SelectedTab == SshPublicKeyTab) {
OkButton.Enabled = System.IO.File.Exists(SshPathBox.Text);
}
else if (MainTabs.SelectedTab == KeyFileTab) {
OkButton.Enabled = System.IO.File.Exists(KeyFilePathBox.Text);
}
}
// Clear is available exactly when OK is.
ClearButton.Enabled = OkButton.Enabled;
}

private void OnChangeUserClick(object sender, EventArgs e) {
try {
UserChangeDialog dialog = new UserChangeDialog();
// The dialog receives this form's resource manager before it is shown.
dialog.L(this.Resources());
if (System.Windows.Forms.DialogResult.OK == dialog.ShowDialog(this)) {
// X() and S() from the dialog are passed to userContext.L, and the user store is then reloaded.
userContext.L(dialog.X(), dialog.S());
LoadUserStore();
}
}
catch (Exception ex) {
// On any failure, the parameterless L() is called before the error is shown.
userContext.L();
MessageBox.Show(this, ex.Message, "Failed User Change", MessageBoxButtons.OK, MessageBoxIcon.Hand);
}
}

private void OnShowPasswordChanged(object sender, EventArgs e) {
if (sender == ShowPasswordBox) {
// The check box unmasks only the PFX password.
PfxPasswordBox.UseSystemPasswordChar = !ShowPasswordBox.Checked;
}
}

private void OnPpkPathChanged(object sender, EventArgs e) {
// Editing a path discards what was loaded from the old one. OK then depends only on whether the
// new path exists.
PpkPasswordBox.ResetText();
PpkKeyText.ResetText();
PpkFileTab.Tag = null;
UpdateButtons();
}

private void OnPemPathChanged(object sender, EventArgs e) {
PemPasswordBox.ResetText();
PemKeyText.ResetText();
PemFileTab.Tag = null;
UpdateButtons();
}

private void OnPfxPathChanged(object sender, EventArgs e) {
PfxPasswordBox.ResetText();
// Editing the PFX path empties the certificate list; it is filled again only by Browse, or by
// ApplySelectedEntry for a saved PFX choice.
PfxCertList.Items.Clear();
PfxFileTab.Tag = null;
UpdateButtons();
}

private void OnKeyFilePathChanged(object sender, EventArgs e) {
KeyFilePasswordBox.ResetText();
KeyFormatBox.ResetText();
KeyDataText.ResetText();
KeyFileTab.Tag = null;
UpdateButtons();
}
/// <summary>
/// Gets the resource manager for this object.
/// </summary>
public System.Resources.ResourceManager Resources() {
return this.resourceManager;
}
private void LoadDefaults() {
}
}
}
