/*
 * A modal picker that lets the user choose a certificate or key from several sources: the Windows
 * user and machine stores, PFX, PEM and PPK files, a public key or certificate, an SSH public key,
 * a generic key file, and a PKCS#11 security key. Each tab page's Tag holds the Certificate chosen
 * on that tab, and UpdateButtons copies the current tab's Tag into selectedCertificate and enables
 * OK and Clear to match. The shared certMgr is driven by setting its store type, store and
 * password and then calling a List method. The results come back through the ICertMgrEvents
 * callbacks into certList or storeList, which are cleared before and after each use. A timer polls
 * the PKCS#11 slots while the security key tab is shown, and the SelectedCertificate setter
 * restores an earlier choice by switching tab and reloading from the certificate's stored fields.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Resources;
using System.Text;
using System.Windows.Forms;

namespace zalveZo {
  /// <summary>
  /// Implements ICertMgrEvents so that certMgr, which is constructed with this form as its event
  /// sink, reports listed stores and certificates back here.
  /// </summary>
  internal class CertificateSelectorForm : Form, ICertMgrEvents {
    protected CheckBox cbShowPfxPassword;
    protected CheckBox cbShowPpkPassword;
    protected CheckBox cbShowPemPassword;
    protected CheckBox cbShowKeyFilePassword;
    protected Label lKeyFileInfo;
    /// <summary>
    /// Created and wired in the constructor, not in InitializeComponent.
    /// </summary>
    protected Timer timerSecurityKey;
    protected Button bCancel;
    protected Button bOK;
    protected Button bClear;
    protected TabControl tcStores;
    protected TabPage tpSystemStore;
    protected TabPage tpUserStore;
    protected TabPage tpPfx;
    protected TabPage tpPem;
    protected TabPage tpPpk;
    protected TabPage tpPublicKey;
    protected TabPage tpSshPublicKey;
    protected TabPage tpKeyFile;
    protected GroupBox gbSystemStore;
    protected GroupBox gbSystemCerts;
    protected ComboBox cbSystemStore;
    protected ListView lvSystemCerts;
    protected ColumnHeader chSystemIssuedTo;
    protected ColumnHeader chSystemIssuedBy;
    protected ColumnHeader chSystemExpiration;
    protected ColumnHeader chSystemThumbprint;
    protected GroupBox gbUserCerts;
    protected ListView lvUserCerts;
    protected ColumnHeader chUserIssuedTo;
    protected ColumnHeader chUserIssuedBy;
    protected ColumnHeader chUserExpiration;
    protected ColumnHeader chUserThumbprint;
    protected GroupBox gbUserStore;
    protected ComboBox cbUserStore;
    protected GroupBox gbUserAccount;
    protected GroupBox gbPfxCerts;
    protected ListView lvPfxCerts;
    protected ColumnHeader chPfxIssuedTo;
    protected ColumnHeader chPfxIssuedBy;
    protected ColumnHeader chPfxExpiration;
    protected ColumnHeader chPfxThumbprint;
    protected GroupBox gbPfxFile;
    protected Button bBrowsePfx;
    protected Button bOpenPfx;
    protected GroupBox gbPemKey;
    protected TextBox tbPemKey;
    protected GroupBox gbPpkKey;
    protected TextBox tbPpkKey;
    protected TextBox tbPfxFile;
    protected GroupBox gbPublicKeyData;
    protected TextBox tbPublicKeyData;
    protected GroupBox gbPublicKey;
    protected Button bOpenPublicKey;
    protected Button bBrowsePublicKey;
    protected TextBox tbPublicKeyFile;
    protected OpenFileDialog openFileDialog;
    protected Label lUserAccount;
    protected Button bChangeUser;
    protected Label lPfxPassword;
    protected TextBox tbPfxPassword;
    protected Label lPfxFile;
    protected GroupBox gbPemFile;
    protected Label lPemPassword;
    protected TextBox tbPemPassword;
    protected Label lPemFile;
    protected Button bOpenPem;
    protected TextBox tbPemFile;
    protected Button bBrowsePem;
    protected GroupBox gbPpkFile;
    protected Label lPpkPassword;
    protected TextBox tbPpkPassword;
    protected Label lPpkFile;
    protected Button bOpenPpk;
    protected TextBox tbPpkFile;
    protected Button bBrowsePpk;
    protected GroupBox gbSshPublicKeyData;
    protected TextBox tbSshPublicKeyData;
    protected GroupBox gbSshPublicKey;
    protected Button bOpenSshPublicKey;
    protected Button bBrowseSshPublicKey;
    protected TextBox tbSshPublicKeyFile;
    protected GroupBox gbKeyFile;
    protected Label lKeyFilePassword;
    protected TextBox tbKeyFilePassword;
    protected Label lKeyFile;
    protected Button bOpenKeyFile;
    protected TextBox tbKeyFile;
    protected Button bBrowseKeyFile;
    protected GroupBox gbKeyData;
    protected Label lKeyFormat;
    protected TextBox tbKeyFormat;
    protected TextBox tbKeyData;
    protected TabPage tpSecurityKey;
    protected GroupBox gbSecurityKey;
    protected GroupBox gbSecurityKeyData;
    protected Label lPkcs11Library;
    protected TextBox tbPkcs11Library;
    protected Button bBrowsePkcs11Library;
    protected Label lSecurityKey;
    protected ComboBox cbSecurityKey;
    protected Label lPin;
    protected TextBox tbPin;
    protected Button bOpenSecurityKey;
    protected ListView lvSecurityKeyCerts;
    protected ColumnHeader chSecurityKeyIssuedTo;
    protected ColumnHeader chSecurityKeyIssuedBy;
    protected ColumnHeader chSecurityKeyExpiration;
    protected ColumnHeader chSecurityKeyThumbprint;
    private ResourceManager resourceManager;

    private static IFormatProvider invariantCulture = CultureInfo.InvariantCulture;

    /// <summary>
    /// Expects the exact shape "dd-MMM-yyyy HH:mm:ss" under the invariant culture, so "05-Mar-2030
    /// 14:00:00" becomes 3/5/2030 under en-US. Any other shape throws FormatException.
    /// LoadCertificates then silently skips that row, while bOpenSecurityKey_Click drops the whole
    /// list.
    /// </summary>
    private static string FormatDate(string date) {
      return DateTime.ParseExact(date, "dd-MMM-yyyy HH:mm:ss", invariantCulture).ToShortDateString();
    }

    /// <summary>
    /// Public key or certificate mode, with the key file tab removed.
    /// </summary>
    public CertificateSelectorForm() : this(false, false) {
    }

    /// <summary>
    /// Cache of the current tab's Tag, refreshed only by UpdateButtons; bOK_Click and the
    /// SelectedCertificate getter read it.
    /// </summary>
    private Certificate selectedCertificate = null;
    /// <summary>
    /// One instance is shared by every tab. Each operation writes its store type, store and
    /// password first, so whatever was written last is what the next List call uses.
    /// </summary>
    private CertMgrCore certMgr = null;
    private UserImpersonation impersonation = null;
    /// <summary>
    /// Filled by FireCertList during ListStoreCertificates and cleared before and after each
    /// listing.
    /// </summary>
    private ArrayList certList = new ArrayList();
    /// <summary>
    /// Filled by FireStoreList while LoadStoreList runs; it is empty at all other times.
    /// </summary>
    private ArrayList storeList = new ArrayList();
    /// <summary>
    /// Passed to ChangeUserForm only when not null.
    /// </summary>
    private Dictionary<string, string> options = null;
    /// <summary>
    /// When true, FireCertList drops entries without a private key, the public key and SSH tabs are
    /// removed, and the PEM browse filter offers private key files only.
    /// </summary>
    private bool selectPrivateKey = false;
    /// <summary>
    /// Limits the PFX list to its first row.
    /// </summary>
    private bool firstPfxCertificateOnly = false;
    /// <summary>
    /// Shows subject and issuer through ReverseDistinguishedName instead of as reported.
    /// </summary>
    private bool reverseNames = false;

    /// <summary>
    /// certMgr must exist before the call to tcStores_SelectedIndexChanged, because that call lists
    /// stores through it. Tabs are removed before the user store tab is selected. The explicit call
    /// makes the first load happen whether or not the SelectedTab assignment raised the event.
    /// </summary>
    public CertificateSelectorForm(bool selectPrivateKey, bool showKeyFile) {
      this.selectPrivateKey = selectPrivateKey;
      InitializeComponent();
      certMgr = new CertMgrCore((object)this, (object)this);
      impersonation = new UserImpersonation();
      if (!showKeyFile) tcStores.TabPages.Remove(tpKeyFile);
      if (selectPrivateKey) {
        this.Name = "PrivateKeySelectorForm";
        this.Text = "Select a Private Key";
        tcStores.TabPages.Remove(tpPublicKey);
        tcStores.TabPages.Remove(tpSshPublicKey);
      }
      tcStores.SelectedTab = tpUserStore;
      tcStores_SelectedIndexChanged(null, null);
      // Polls every 500 ms. It is paused while the form is hidden and disposed together with the
      // form.
      timerSecurityKey = new Timer();
      timerSecurityKey.Interval = 500;
      timerSecurityKey.Tick += new EventHandler(timerSecurityKey_Tick);
      timerSecurityKey.Start();
      this.VisibleChanged += (s, e) => timerSecurityKey.Enabled = this.Visible;
      this.Disposed += (s, e) => timerSecurityKey.Dispose();
    }

    /// <summary>
    /// Refreshes the slot list only while the security key tab is shown and a library path is
    /// entered. It compares the slot count first and then each FormatSlot string against the combo
    /// items, and refills only on a difference so the user's selection is not reset every tick.
    /// With no slots, the placeholder item makes the count 1 against 0, so the list is refilled on
    /// every tick.
    /// </summary>
    private void timerSecurityKey_Tick(object sender, EventArgs e) {
      if (tcStores.SelectedTab == tpSecurityKey && tbPkcs11Library.Text.Length > 0) {
        try {
          ArrayList slots = ListSlots();
          bool changed = cbSecurityKey.Items.Count != slots.Count;
          if (!changed) {
            int index = 0;
            foreach (string[] slot in slots) {
              string text = FormatSlot(slot);
              if ((string)cbSecurityKey.Items[index] != text) {
                changed = true;
                break;
              }
              index++;
            }
          }
          if (changed) {
            FillSlots(slots);
          }
        } catch (Exception) {
          cbSecurityKey.Items.Clear();
          UpdateSecurityKeyControls();
        }
      }
    }

    /// <summary>
    /// Builds every control with layout suspended. Tabs are added in the order system, user, PFX,
    /// PEM, PPK, public key, SSH, key file, security key. All certificate lists share
    /// lvCerts_Click, all Browse buttons share bBrowse_Click, and every Open button except the
    /// security key's shares bOpen_Click.
    /// </summary>
    private void InitializeComponent() {
      bCancel = new Button();
      bOK = new Button();
      bClear = new Button();
      openFileDialog = new OpenFileDialog();
      tcStores = new TabControl();
      tpSystemStore = new TabPage();
      gbSystemCerts = new GroupBox();
      lvSystemCerts = new ListView();
      chSystemIssuedTo = new ColumnHeader();
      chSystemIssuedBy = new ColumnHeader();
      chSystemExpiration = new ColumnHeader();
      chSystemThumbprint = new ColumnHeader();
      gbSystemStore = new GroupBox();
      cbSystemStore = new ComboBox();
      tpUserStore = new TabPage();
      gbUserAccount = new GroupBox();
      lUserAccount = new Label();
      bChangeUser = new Button();
      gbUserCerts = new GroupBox();
      lvUserCerts = new ListView();
      chUserIssuedTo = new ColumnHeader();
      chUserIssuedBy = new ColumnHeader();
      chUserExpiration = new ColumnHeader();
      chUserThumbprint = new ColumnHeader();
      gbUserStore = new GroupBox();
      cbUserStore = new ComboBox();
      tpPfx = new TabPage();
      gbPfxCerts = new GroupBox();
      lvPfxCerts = new ListView();
      chPfxIssuedTo = new ColumnHeader();
      chPfxIssuedBy = new ColumnHeader();
      chPfxExpiration = new ColumnHeader();
      chPfxThumbprint = new ColumnHeader();
      gbPfxFile = new GroupBox();
      bOpenPfx = new Button();
      cbShowPfxPassword = new CheckBox();
      lPfxPassword = new Label();
      tbPfxFile = new TextBox();
      tbPfxPassword = new TextBox();
      bBrowsePfx = new Button();
      lPfxFile = new Label();
      tpPem = new TabPage();
      gbPemFile = new GroupBox();
      cbShowPemPassword = new CheckBox();
      lPemPassword = new Label();
      tbPemPassword = new TextBox();
      lPemFile = new Label();
      bOpenPem = new Button();
      tbPemFile = new TextBox();
      bBrowsePem = new Button();
      gbPemKey = new GroupBox();
      tbPemKey = new TextBox();
      tpPpk = new TabPage();
      gbPpkFile = new GroupBox();
      cbShowPpkPassword = new CheckBox();
      lPpkPassword = new Label();
      tbPpkPassword = new TextBox();
      lPpkFile = new Label();
      bOpenPpk = new Button();
      tbPpkFile = new TextBox();
      bBrowsePpk = new Button();
      gbPpkKey = new GroupBox();
      tbPpkKey = new TextBox();
      tpPublicKey = new TabPage();
      gbPublicKeyData = new GroupBox();
      tbPublicKeyData = new TextBox();
      gbPublicKey = new GroupBox();
      bOpenPublicKey = new Button();
      tbPublicKeyFile = new TextBox();
      bBrowsePublicKey = new Button();
      tpSshPublicKey = new TabPage();
      gbSshPublicKey = new GroupBox();
      bOpenSshPublicKey = new Button();
      tbSshPublicKeyFile = new TextBox();
      bBrowseSshPublicKey = new Button();
      gbSshPublicKeyData = new GroupBox();
      tbSshPublicKeyData = new TextBox();
      tpKeyFile = new TabPage();
      gbKeyFile = new GroupBox();
      cbShowKeyFilePassword = new CheckBox();
      lKeyFilePassword = new Label();
      tbKeyFilePassword = new TextBox();
      lKeyFile = new Label();
      bOpenKeyFile = new Button();
      tbKeyFile = new TextBox();
      bBrowseKeyFile = new Button();
      gbKeyData = new GroupBox();
      lKeyFormat = new Label();
      tbKeyFormat = new TextBox();
      tbKeyData = new TextBox();
      lKeyFileInfo = new Label();
      tpSecurityKey = new TabPage();
      gbSecurityKey = new GroupBox();
      gbSecurityKeyData = new GroupBox();
      lPkcs11Library = new Label();
      tbPkcs11Library = new TextBox();
      bBrowsePkcs11Library = new Button();
      lSecurityKey = new Label();
      cbSecurityKey = new ComboBox();
      lPin = new Label();
      tbPin = new TextBox();
      bOpenSecurityKey = new Button();
      lvSecurityKeyCerts = new ListView();
      chSecurityKeyIssuedTo = new ColumnHeader();
      chSecurityKeyIssuedBy = new ColumnHeader();
      chSecurityKeyExpiration = new ColumnHeader();
      chSecurityKeyThumbprint = new ColumnHeader();
      tcStores.SuspendLayout();
      tpSystemStore.SuspendLayout();
      gbSystemCerts.SuspendLayout();
      gbSystemStore.SuspendLayout();
      tpUserStore.SuspendLayout();
      gbUserAccount.SuspendLayout();
      gbUserCerts.SuspendLayout();
      gbUserStore.SuspendLayout();
      tpPfx.SuspendLayout();
      gbPfxCerts.SuspendLayout();
      gbPfxFile.SuspendLayout();
      tpPem.SuspendLayout();
      gbPemFile.SuspendLayout();
      gbPemKey.SuspendLayout();
      tpPpk.SuspendLayout();
      gbPpkFile.SuspendLayout();
      gbPpkKey.SuspendLayout();
      tpPublicKey.SuspendLayout();
      gbPublicKeyData.SuspendLayout();
      gbPublicKey.SuspendLayout();
      tpSshPublicKey.SuspendLayout();
      gbSshPublicKey.SuspendLayout();
      gbSshPublicKeyData.SuspendLayout();
      tpKeyFile.SuspendLayout();
      gbKeyFile.SuspendLayout();
      gbKeyData.SuspendLayout();
      tpSecurityKey.SuspendLayout();
      gbSecurityKey.SuspendLayout();
      gbSecurityKeyData.SuspendLayout();
      this.SuspendLayout();
      // bCancel
      bCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
      bCancel.DialogResult = DialogResult.Cancel;
      bCancel.Location = new Point(525, 334);
      bCancel.Name = "bCancel";
      bCancel.Size = new Size(75, 23);
      bCancel.TabIndex = 6;
      bCancel.Text = "&Cancel";
      // bOK
      bOK.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
      bOK.DialogResult = DialogResult.OK;
      bOK.Enabled = false;
      bOK.Location = new Point(444, 334);
      bOK.Name = "bOK";
      bOK.Size = new Size(75, 23);
      bOK.TabIndex = 5;
      bOK.Text = "&OK";
      bOK.Click += new EventHandler(bOK_Click);
      // bClear
      bClear.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
      bClear.Enabled = false;
      bClear.Location = new Point(12, 334);
      bClear.Name = "bClear";
      bClear.Size = new Size(75, 23);
      bClear.TabIndex = 6;
      bClear.Text = "Clea&r";
      bClear.Click += new EventHandler(bClear_Click);
      // tcStores
      tcStores.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
      tcStores.Controls.Add(tpSystemStore);
      tcStores.Controls.Add(tpUserStore);
      tcStores.Controls.Add(tpPfx);
      tcStores.Controls.Add(tpPem);
      tcStores.Controls.Add(tpPpk);
      tcStores.Controls.Add(tpPublicKey);
      tcStores.Controls.Add(tpSshPublicKey);
      tcStores.Controls.Add(tpKeyFile);
      tcStores.Controls.Add(tpSecurityKey);
      tcStores.Location = new Point(12, 12);
      tcStores.Name = "tcStores";
      tcStores.SelectedIndex = 0;
      tcStores.Size = new Size(588, 316);
      tcStores.TabIndex = 7;
      tcStores.SelectedIndexChanged += new EventHandler(tcStores_SelectedIndexChanged);
      // tpSystemStore
      tpSystemStore.Controls.Add(gbSystemCerts);
      tpSystemStore.Controls.Add(gbSystemStore);
      tpSystemStore.Location = new Point(4, 22);
      tpSystemStore.Name = "tpSystemStore";
      tpSystemStore.Size = new Size(580, 290);
      tpSystemStore.TabIndex = 0;
      tpSystemStore.Text = "System Store";
      // gbSystemCerts
      gbSystemCerts.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
      gbSystemCerts.Controls.Add(lvSystemCerts);
      gbSystemCerts.Location = new Point(3, 55);
      gbSystemCerts.Name = "gbSystemCerts";
      gbSystemCerts.Size = new Size(574, 232);
      gbSystemCerts.TabIndex = 1;
      gbSystemCerts.TabStop = false;
      gbSystemCerts.Text = "Certificates";
      // lvSystemCerts
      lvSystemCerts.AllowColumnReorder = true;
      lvSystemCerts.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
      lvSystemCerts.Columns.AddRange(new ColumnHeader[] { chSystemIssuedTo, chSystemIssuedBy, chSystemExpiration, chSystemThumbprint });
      lvSystemCerts.FullRowSelect = true;
      lvSystemCerts.HideSelection = false;
      lvSystemCerts.Location = new Point(6, 19);
      lvSystemCerts.MultiSelect = false;
      lvSystemCerts.Name = "lvSystemCerts";
      lvSystemCerts.Size = new Size(562, 207);
      lvSystemCerts.TabIndex = 0;
      lvSystemCerts.UseCompatibleStateImageBehavior = false;
      lvSystemCerts.View = View.Details;
      lvSystemCerts.Click += new EventHandler(lvCerts_Click);
      chSystemIssuedTo.Text = "Issued To";
      chSystemIssuedTo.Width = 178;
      chSystemIssuedBy.Text = "Issued By";
      chSystemIssuedBy.Width = 178;
      chSystemExpiration.Text = "Expiration Date";
      chSystemExpiration.Width = 85;
      chSystemThumbprint.Text = "Thumbprint";
      chSystemThumbprint.Width = 120;
      // gbSystemStore
      gbSystemStore.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
      gbSystemStore.Controls.Add(cbSystemStore);
      gbSystemStore.Location = new Point(3, 3);
      gbSystemStore.Name = "gbSystemStore";
      gbSystemStore.Size = new Size(574, 46);
      gbSystemStore.TabIndex = 0;
      gbSystemStore.TabStop = false;
      gbSystemStore.Text = "Store";
      // cbSystemStore
      cbSystemStore.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
      cbSystemStore.Location = new Point(6, 19);
      cbSystemStore.Name = "cbSystemStore";
      cbSystemStore.Size = new Size(562, 21);
      cbSystemStore.TabIndex = 0;
      cbSystemStore.SelectedIndexChanged += new EventHandler(cbSystemStore_SelectedIndexChanged);
      // tpUserStore
      tpUserStore.Controls.Add(gbUserAccount);
      tpUserStore.Controls.Add(gbUserCerts);
      tpUserStore.Controls.Add(gbUserStore);
      tpUserStore.Location = new Point(4, 22);
      tpUserStore.Name = "tpUserStore";
      tpUserStore.Size = new Size(580, 290);
      tpUserStore.TabIndex = 1;
      tpUserStore.Text = "User Store";
      // gbUserAccount
      gbUserAccount.Anchor = AnchorStyles.Top | AnchorStyles.Right;
      gbUserAccount.Controls.Add(lUserAccount);
      gbUserAccount.Controls.Add(bChangeUser);
      gbUserAccount.Location = new Point(329, 3);
      gbUserAccount.Name = "gbUserAccount";
      gbUserAccount.Size = new Size(248, 46);
      gbUserAccount.TabIndex = 1;
      gbUserAccount.TabStop = false;
      gbUserAccount.Text = "User Account";
      // lUserAccount
      lUserAccount.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
      lUserAccount.Location = new Point(6, 22);
      lUserAccount.Name = "lUserAccount";
      lUserAccount.Size = new Size(155, 18);
      lUserAccount.TabIndex = 0;
      lUserAccount.Text = "Current User";
      // bChangeUser
      bChangeUser.Location = new Point(167, 17);
      bChangeUser.Name = "bChangeUser";
      bChangeUser.Size = new Size(75, 23);
      bChangeUser.TabIndex = 1;
      bChangeUser.Text = "Change...";
      bChangeUser.Click += new EventHandler(bChangeUser_Click);
      // gbUserCerts
      gbUserCerts.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
      gbUserCerts.Controls.Add(lvUserCerts);
      gbUserCerts.Location = new Point(3, 55);
      gbUserCerts.Name = "gbUserCerts";
      gbUserCerts.Size = new Size(574, 232);
      gbUserCerts.TabIndex = 2;
      gbUserCerts.TabStop = false;
      gbUserCerts.Text = "Certificates";
      // lvUserCerts
      lvUserCerts.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
      lvUserCerts.Columns.AddRange(new ColumnHeader[] { chUserIssuedTo, chUserIssuedBy, chUserExpiration, chUserThumbprint });
      lvUserCerts.FullRowSelect = true;
      lvUserCerts.HideSelection = false;
      lvUserCerts.Location = new Point(6, 19);
      lvUserCerts.MultiSelect = false;
      lvUserCerts.Name = "lvUserCerts";
      lvUserCerts.Size = new Size(562, 207);
      lvUserCerts.TabIndex = 0;
      lvUserCerts.UseCompatibleStateImageBehavior = false;
      lvUserCerts.View = View.Details;
      lvUserCerts.Click += new EventHandler(lvCerts_Click);
      chUserIssuedTo.Text = "Issued To";
      chUserIssuedTo.Width = 178;
      chUserIssuedBy.Text = "Issued By";
      chUserIssuedBy.Width = 178;
      chUserExpiration.Text = "Expiration Date";
      chUserExpiration.Width = 85;
      chUserThumbprint.Text = "Thumbprint";
      chUserThumbprint.Width = 120;
      // gbUserStore
      gbUserStore.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
      gbUserStore.Controls.Add(cbUserStore);
      gbUserStore.Location = new Point(3, 3);
      gbUserStore.Name = "gbUserStore";
      gbUserStore.Size = new Size(320, 46);
      gbUserStore.TabIndex = 0;
      gbUserStore.TabStop = false;
      gbUserStore.Text = "Store";
      // cbUserStore
      cbUserStore.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
      cbUserStore.Location = new Point(6, 19);
      cbUserStore.Name = "cbUserStore";
      cbUserStore.Size = new Size(308, 21);
      cbUserStore.TabIndex = 0;
      cbUserStore.SelectedIndexChanged += new EventHandler(cbUserStore_SelectedIndexChanged);
      // tpPfx
      tpPfx.Controls.Add(gbPfxCerts);
      tpPfx.Controls.Add(gbPfxFile);
      tpPfx.Location = new Point(4, 22);
      tpPfx.Name = "tpPfx";
      tpPfx.Size = new Size(580, 290);
      tpPfx.TabIndex = 2;
      tpPfx.Text = "PFX File";
      // gbPfxCerts
      gbPfxCerts.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
      gbPfxCerts.Controls.Add(lvPfxCerts);
      gbPfxCerts.Location = new Point(3, 83);
      gbPfxCerts.Name = "gbPfxCerts";
      gbPfxCerts.Size = new Size(574, 204);
      gbPfxCerts.TabIndex = 1;
      gbPfxCerts.TabStop = false;
      gbPfxCerts.Text = "Certificates";
      // lvPfxCerts
      lvPfxCerts.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
      lvPfxCerts.Columns.AddRange(new ColumnHeader[] { chPfxIssuedTo, chPfxIssuedBy, chPfxExpiration, chPfxThumbprint });
      lvPfxCerts.FullRowSelect = true;
      lvPfxCerts.HideSelection = false;
      lvPfxCerts.Location = new Point(6, 19);
      lvPfxCerts.MultiSelect = false;
      lvPfxCerts.Name = "lvPfxCerts";
      lvPfxCerts.Size = new Size(562, 179);
      lvPfxCerts.TabIndex = 0;
      lvPfxCerts.UseCompatibleStateImageBehavior = false;
      lvPfxCerts.View = View.Details;
      lvPfxCerts.Click += new EventHandler(lvCerts_Click);
      chPfxIssuedTo.Text = "Issued To";
      chPfxIssuedTo.Width = 178;
      chPfxIssuedBy.Text = "Issued By";
      chPfxIssuedBy.Width = 178;
      chPfxExpiration.Text = "Expiration Date";
      chPfxExpiration.Width = 85;
      chPfxThumbprint.Text = "Thumbprint";
      chPfxThumbprint.Width = 120;
      // gbPfxFile
      gbPfxFile.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
      gbPfxFile.Controls.Add(bOpenPfx);
      gbPfxFile.Controls.Add(cbShowPfxPassword);
      gbPfxFile.Controls.Add(lPfxPassword);
      gbPfxFile.Controls.Add(tbPfxFile);
      gbPfxFile.Controls.Add(tbPfxPassword);
      gbPfxFile.Controls.Add(bBrowsePfx);
      gbPfxFile.Controls.Add(lPfxFile);
      gbPfxFile.Location = new Point(3, 3);
      gbPfxFile.Name = "gbPfxFile";
      gbPfxFile.Size = new Size(574, 74);
      gbPfxFile.TabIndex = 0;
      gbPfxFile.TabStop = false;
      gbPfxFile.Text = "PFX File";
      // bOpenPfx
      bOpenPfx.Location = new Point(493, 45);
      bOpenPfx.Name = "bOpenPfx";
      bOpenPfx.Size = new Size(75, 23);
      bOpenPfx.TabIndex = 6;
      bOpenPfx.Text = "Op&en";
      bOpenPfx.UseVisualStyleBackColor = true;
      bOpenPfx.Click += new EventHandler(bOpen_Click);
      // cbShowPfxPassword
      cbShowPfxPassword.AutoSize = true;
      cbShowPfxPassword.Location = new Point(385, 49);
      cbShowPfxPassword.Name = "cbShowPfxPassword";
      cbShowPfxPassword.Size = new Size(102, 17);
      cbShowPfxPassword.TabIndex = 5;
      cbShowPfxPassword.Text = "S&how Password";
      cbShowPfxPassword.UseVisualStyleBackColor = true;
      cbShowPfxPassword.CheckedChanged += new EventHandler(cbShowPassword_CheckedChanged);
      // lPfxPassword
      lPfxPassword.Location = new Point(6, 50);
      lPfxPassword.Name = "lPfxPassword";
      lPfxPassword.Size = new Size(120, 13);
      lPfxPassword.TabIndex = 3;
      lPfxPassword.Text = "&Password (Optional):";
      // tbPfxFile
      tbPfxFile.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
      tbPfxFile.Location = new Point(132, 18);
      tbPfxFile.Name = "tbPfxFile";
      tbPfxFile.Size = new Size(355, 20);
      tbPfxFile.TabIndex = 1;
      tbPfxFile.TextChanged += new EventHandler(tbPfxFile_TextChanged);
      // tbPfxPassword
      tbPfxPassword.Location = new Point(132, 47);
      tbPfxPassword.Name = "tbPfxPassword";
      tbPfxPassword.Size = new Size(200, 20);
      tbPfxPassword.TabIndex = 4;
      tbPfxPassword.UseSystemPasswordChar = true;
      // bBrowsePfx
      bBrowsePfx.Anchor = AnchorStyles.Top | AnchorStyles.Right;
      bBrowsePfx.Location = new Point(493, 16);
      bBrowsePfx.Name = "bBrowsePfx";
      bBrowsePfx.Size = new Size(75, 23);
      bBrowsePfx.TabIndex = 2;
      bBrowsePfx.Text = "&Browse...";
      bBrowsePfx.Click += new EventHandler(bBrowse_Click);
      // lPfxFile
      lPfxFile.Location = new Point(6, 21);
      lPfxFile.Name = "lPfxFile";
      lPfxFile.Size = new Size(120, 13);
      lPfxFile.TabIndex = 0;
      lPfxFile.Text = "PFX &File Location:";
      // tpPem
      tpPem.Controls.Add(gbPemFile);
      tpPem.Controls.Add(gbPemKey);
      tpPem.Location = new Point(4, 22);
      tpPem.Name = "tpPem";
      tpPem.Size = new Size(580, 290);
      tpPem.TabIndex = 3;
      tpPem.Text = "PEM";
      // gbPemFile
      gbPemFile.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
      gbPemFile.Controls.Add(cbShowPemPassword);
      gbPemFile.Controls.Add(lPemPassword);
      gbPemFile.Controls.Add(tbPemPassword);
      gbPemFile.Controls.Add(lPemFile);
      gbPemFile.Controls.Add(bOpenPem);
      gbPemFile.Controls.Add(tbPemFile);
      gbPemFile.Controls.Add(bBrowsePem);
      gbPemFile.Location = new Point(3, 3);
      gbPemFile.Name = "gbPemFile";
      gbPemFile.Size = new Size(574, 74);
      gbPemFile.TabIndex = 0;
      gbPemFile.TabStop = false;
      gbPemFile.Text = "PEM File";
      // cbShowPemPassword
      cbShowPemPassword.AutoSize = true;
      cbShowPemPassword.Location = new Point(385, 49);
      cbShowPemPassword.Name = "cbShowPemPassword";
      cbShowPemPassword.Size = new Size(102, 17);
      cbShowPemPassword.TabIndex = 5;
      cbShowPemPassword.Text = "S&how Password";
      cbShowPemPassword.UseVisualStyleBackColor = true;
      cbShowPemPassword.CheckedChanged += new EventHandler(cbShowPassword_CheckedChanged);
      // lPemPassword
      lPemPassword.Location = new Point(6, 50);
      lPemPassword.Name = "lPemPassword";
      lPemPassword.Size = new Size(120, 13);
      lPemPassword.TabIndex = 3;
      lPemPassword.Text = "&Password (Optional):";
      // tbPemPassword
      tbPemPassword.Location = new Point(132, 47);
      tbPemPassword.Name = "tbPemPassword";
      tbPemPassword.Size = new Size(200, 20);
      tbPemPassword.TabIndex = 4;
      tbPemPassword.UseSystemPasswordChar = true;
      // lPemFile
      lPemFile.Location = new Point(6, 21);
      lPemFile.Name = "lPemFile";
      lPemFile.Size = new Size(120, 13);
      lPemFile.TabIndex = 0;
      lPemFile.Text = "PEM &File Location:";
      // bOpenPem
      bOpenPem.Anchor = AnchorStyles.Top | AnchorStyles.Right;
      bOpenPem.Location = new Point(493, 45);
      bOpenPem.Name = "bOpenPem";
      bOpenPem.Size = new Size(75, 23);
      bOpenPem.TabIndex = 6;
      bOpenPem.Text = "Op&en";
      bOpenPem.Click += new EventHandler(bOpen_Click);
      // tbPemFile
      tbPemFile.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
      tbPemFile.Location = new Point(132, 18);
      tbPemFile.Name = "tbPemFile";
      tbPemFile.Size = new Size(355, 20);
      tbPemFile.TabIndex = 1;
      tbPemFile.TextChanged += new EventHandler(tbPemFile_TextChanged);
      // bBrowsePem
      bBrowsePem.Anchor = AnchorStyles.Top | AnchorStyles.Right;
      bBrowsePem.Location = new Point(493, 16);
      bBrowsePem.Name = "bBrowsePem";
      bBrowsePem.Size = new Size(75, 23);
      bBrowsePem.TabIndex = 2;
      bBrowsePem.Text = "&Browse...";
      bBrowsePem.Click += new EventHandler(bBrowse_Click);
      // gbPemKey
      gbPemKey.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
      gbPemKey.Controls.Add(tbPemKey);
      gbPemKey.Location = new Point(3, 83);
      gbPemKey.Name = "gbPemKey";
      gbPemKey.Size = new Size(574, 204);
      gbPemKey.TabIndex = 1;
      gbPemKey.TabStop = false;
      gbPemKey.Text = "PEM-Encoded Key";
      // tbPemKey
      tbPemKey.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
      tbPemKey.Font = new Font("Courier New", 8.25f);
      tbPemKey.Location = new Point(6, 19);
      tbPemKey.Multiline = true;
      tbPemKey.Name = "tbPemKey";
      tbPemKey.ScrollBars = ScrollBars.Both;
      tbPemKey.Size = new Size(562, 179);
      tbPemKey.TabIndex = 0;
      // tpPpk
      tpPpk.Controls.Add(gbPpkFile);
      tpPpk.Controls.Add(gbPpkKey);
      tpPpk.Location = new Point(4, 22);
      tpPpk.Name = "tpPpk";
      tpPpk.Size = new Size(580, 290);
      tpPpk.TabIndex = 3;
      tpPpk.Text = "PPK";
      // gbPpkFile
      gbPpkFile.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
      gbPpkFile.Controls.Add(cbShowPpkPassword);
      gbPpkFile.Controls.Add(lPpkPassword);
      gbPpkFile.Controls.Add(tbPpkPassword);
      gbPpkFile.Controls.Add(lPpkFile);
      gbPpkFile.Controls.Add(bOpenPpk);
      gbPpkFile.Controls.Add(tbPpkFile);
      gbPpkFile.Controls.Add(bBrowsePpk);
      gbPpkFile.Location = new Point(3, 3);
      gbPpkFile.Name = "gbPpkFile";
      gbPpkFile.Size = new Size(574, 74);
      gbPpkFile.TabIndex = 0;
      gbPpkFile.TabStop = false;
      gbPpkFile.Text = "PPK File";
      // cbShowPpkPassword
      cbShowPpkPassword.AutoSize = true;
      cbShowPpkPassword.Location = new Point(385, 49);
      cbShowPpkPassword.Name = "cbShowPpkPassword";
      cbShowPpkPassword.Size = new Size(102, 17);
      cbShowPpkPassword.TabIndex = 5;
      cbShowPpkPassword.Text = "S&how Password";
      cbShowPpkPassword.UseVisualStyleBackColor = true;
      cbShowPpkPassword.CheckedChanged += new EventHandler(cbShowPassword_CheckedChanged);
      // lPpkPassword
      lPpkPassword.Location = new Point(6, 50);
      lPpkPassword.Name = "lPpkPassword";
      lPpkPassword.Size = new Size(120, 13);
      lPpkPassword.TabIndex = 3;
      lPpkPassword.Text = "&Password (Optional):";
      // tbPpkPassword
      tbPpkPassword.Location = new Point(132, 47);
      tbPpkPassword.Name = "tbPpkPassword";
      tbPpkPassword.Size = new Size(200, 20);
      tbPpkPassword.TabIndex = 4;
      tbPpkPassword.UseSystemPasswordChar = true;
      // lPpkFile
      lPpkFile.Location = new Point(6, 21);
      lPpkFile.Name = "lPpkFile";
      lPpkFile.Size = new Size(120, 13);
      lPpkFile.TabIndex = 0;
      lPpkFile.Text = "PPK &File Location:";
      // bOpenPpk
      bOpenPpk.Anchor = AnchorStyles.Top | AnchorStyles.Right;
      bOpenPpk.Location = new Point(493, 45);
      bOpenPpk.Name = "bOpenPpk";
      bOpenPpk.Size = new Size(75, 23);
      bOpenPpk.TabIndex = 6;
      bOpenPpk.Text = "Op&en";
      bOpenPpk.Click += new EventHandler(bOpen_Click);
      // tbPpkFile
      tbPpkFile.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
      tbPpkFile.Location = new Point(132, 18);
      tbPpkFile.Name = "tbPpkFile";
      tbPpkFile.Size = new Size(355, 20);
      tbPpkFile.TabIndex = 1;
      tbPpkFile.TextChanged += new EventHandler(tbPpkFile_TextChanged);
      // bBrowsePpk
      bBrowsePpk.Anchor = AnchorStyles.Top | AnchorStyles.Right;
      bBrowsePpk.Location = new Point(493, 16);
      bBrowsePpk.Name = "bBrowsePpk";
      bBrowsePpk.Size = new Size(75, 23);
      bBrowsePpk.TabIndex = 2;
      bBrowsePpk.Text = "&Browse...";
      bBrowsePpk.Click += new EventHandler(bBrowse_Click);
      // gbPpkKey
      gbPpkKey.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
      gbPpkKey.Controls.Add(tbPpkKey);
      gbPpkKey.Location = new Point(3, 83);
      gbPpkKey.Name = "gbPpkKey";
      gbPpkKey.Size = new Size(574, 204);
      gbPpkKey.TabIndex = 1;
      gbPpkKey.TabStop = false;
      gbPpkKey.Text = "PEM-Encoded Key";
      // tbPpkKey
      tbPpkKey.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
      tbPpkKey.Font = new Font("Courier New", 8.25f);
      tbPpkKey.Location = new Point(6, 19);
      tbPpkKey.Multiline = true;
      tbPpkKey.Name = "tbPpkKey";
      tbPpkKey.ScrollBars = ScrollBars.Both;
      tbPpkKey.Size = new Size(562, 179);
      tbPpkKey.TabIndex = 0;
      // tpPublicKey
      tpPublicKey.Controls.Add(gbPublicKeyData);
      tpPublicKey.Controls.Add(gbPublicKey);
      tpPublicKey.Location = new Point(4, 22);
      tpPublicKey.Name = "tpPublicKey";
      tpPublicKey.Size = new Size(580, 290);
      tpPublicKey.TabIndex = 4;
      tpPublicKey.Text = "Public Key / Certificate";
      // gbPublicKeyData
      gbPublicKeyData.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
      gbPublicKeyData.Controls.Add(tbPublicKeyData);
      gbPublicKeyData.Location = new Point(3, 55);
      gbPublicKeyData.Name = "gbPublicKeyData";
      gbPublicKeyData.Size = new Size(574, 232);
      gbPublicKeyData.TabIndex = 1;
      gbPublicKeyData.TabStop = false;
      gbPublicKeyData.Text = "Public Key Data";
      // tbPublicKeyData
      tbPublicKeyData.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
      tbPublicKeyData.Font = new Font("Courier New", 8.25f, FontStyle.Regular, GraphicsUnit.Point, (byte)0);
      tbPublicKeyData.Location = new Point(6, 19);
      tbPublicKeyData.Multiline = true;
      tbPublicKeyData.Name = "tbPublicKeyData";
      tbPublicKeyData.ScrollBars = ScrollBars.Both;
      tbPublicKeyData.Size = new Size(562, 207);
      tbPublicKeyData.TabIndex = 0;
      tbPublicKeyData.ModifiedChanged += new EventHandler(tbPublicKeyData_ModifiedChanged);
      // gbPublicKey
      gbPublicKey.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
      gbPublicKey.Controls.Add(bOpenPublicKey);
      gbPublicKey.Controls.Add(tbPublicKeyFile);
      gbPublicKey.Controls.Add(bBrowsePublicKey);
      gbPublicKey.Location = new Point(3, 3);
      gbPublicKey.Name = "gbPublicKey";
      gbPublicKey.Size = new Size(574, 46);
      gbPublicKey.TabIndex = 0;
      gbPublicKey.TabStop = false;
      gbPublicKey.Text = "Public Key";
      // bOpenPublicKey
      bOpenPublicKey.Anchor = AnchorStyles.Top | AnchorStyles.Right;
      bOpenPublicKey.Location = new Point(493, 17);
      bOpenPublicKey.Name = "bOpenPublicKey";
      bOpenPublicKey.Size = new Size(75, 23);
      bOpenPublicKey.TabIndex = 2;
      bOpenPublicKey.Text = "Op&en";
      bOpenPublicKey.Click += new EventHandler(bOpen_Click);
      // tbPublicKeyFile
      tbPublicKeyFile.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
      tbPublicKeyFile.Location = new Point(6, 19);
      tbPublicKeyFile.Name = "tbPublicKeyFile";
      tbPublicKeyFile.Size = new Size(400, 20);
      tbPublicKeyFile.TabIndex = 0;
      // bBrowsePublicKey
      bBrowsePublicKey.Anchor = AnchorStyles.Top | AnchorStyles.Right;
      bBrowsePublicKey.Location = new Point(412, 17);
      bBrowsePublicKey.Name = "bBrowsePublicKey";
      bBrowsePublicKey.Size = new Size(75, 23);
      bBrowsePublicKey.TabIndex = 1;
      bBrowsePublicKey.Text = "&Browse...";
      bBrowsePublicKey.Click += new EventHandler(bBrowse_Click);
      // tpSshPublicKey
      tpSshPublicKey.Controls.Add(gbSshPublicKey);
      tpSshPublicKey.Controls.Add(gbSshPublicKeyData);
      tpSshPublicKey.Location = new Point(4, 22);
      tpSshPublicKey.Name = "tpSshPublicKey";
      tpSshPublicKey.Size = new Size(580, 290);
      tpSshPublicKey.TabIndex = 5;
      tpSshPublicKey.Text = "SSH Public Key";
      // gbSshPublicKey
      gbSshPublicKey.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
      gbSshPublicKey.Controls.Add(bOpenSshPublicKey);
      gbSshPublicKey.Controls.Add(tbSshPublicKeyFile);
      gbSshPublicKey.Controls.Add(bBrowseSshPublicKey);
      gbSshPublicKey.Location = new Point(3, 3);
      gbSshPublicKey.Name = "gbSshPublicKey";
      gbSshPublicKey.Size = new Size(574, 46);
      gbSshPublicKey.TabIndex = 0;
      gbSshPublicKey.TabStop = false;
      gbSshPublicKey.Text = "SSH Public Key";
      // bOpenSshPublicKey
      bOpenSshPublicKey.Anchor = AnchorStyles.Top | AnchorStyles.Right;
      bOpenSshPublicKey.Location = new Point(493, 17);
      bOpenSshPublicKey.Name = "bOpenSshPublicKey";
      bOpenSshPublicKey.Size = new Size(75, 23);
      bOpenSshPublicKey.TabIndex = 2;
      bOpenSshPublicKey.Text = "Op&en";
      bOpenSshPublicKey.Click += new EventHandler(bOpen_Click);
      // tbSshPublicKeyFile
      tbSshPublicKeyFile.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
      tbSshPublicKeyFile.Location = new Point(6, 19);
      tbSshPublicKeyFile.Name = "tbSshPublicKeyFile";
      tbSshPublicKeyFile.Size = new Size(400, 20);
      tbSshPublicKeyFile.TabIndex = 0;
      // bBrowseSshPublicKey
      bBrowseSshPublicKey.Anchor = AnchorStyles.Top | AnchorStyles.Right;
      bBrowseSshPublicKey.Location = new Point(412, 17);
      bBrowseSshPublicKey.Name = "bBrowseSshPublicKey";
      bBrowseSshPublicKey.Size = new Size(75, 23);
      bBrowseSshPublicKey.TabIndex = 1;
      bBrowseSshPublicKey.Text = "&Browse...";
      bBrowseSshPublicKey.Click += new EventHandler(bBrowse_Click);
      // gbSshPublicKeyData
      gbSshPublicKeyData.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
      gbSshPublicKeyData.Controls.Add(tbSshPublicKeyData);
      gbSshPublicKeyData.Location = new Point(3, 55);
      gbSshPublicKeyData.Name = "gbSshPublicKeyData";
      gbSshPublicKeyData.Size = new Size(574, 232);
      gbSshPublicKeyData.TabIndex = 1;
      gbSshPublicKeyData.TabStop = false;
      gbSshPublicKeyData.Text = "SSH Public Key Data";
      // tbSshPublicKeyData
      tbSshPublicKeyData.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
      tbSshPublicKeyData.Font = new Font("Courier New", 8.25f, FontStyle.Regular, GraphicsUnit.Point, (byte)0);
      tbSshPublicKeyData.Location = new Point(6, 19);
      tbSshPublicKeyData.Multiline = true;
      tbSshPublicKeyData.Name = "tbSshPublicKeyData";
      tbSshPublicKeyData.ScrollBars = ScrollBars.Both;
      tbSshPublicKeyData.Size = new Size(562, 207);
      tbSshPublicKeyData.TabIndex = 0;
      tbSshPublicKeyData.ModifiedChanged += new EventHandler(tbSshPublicKeyData_ModifiedChanged);
      // tpKeyFile
      tpKeyFile.Controls.Add(gbKeyFile);
      tpKeyFile.Controls.Add(gbKeyData);
      tpKeyFile.Location = new Point(4, 22);
      tpKeyFile.Name = "tpKeyFile";
      tpKeyFile.Size = new Size(580, 290);
      tpKeyFile.TabIndex = 6;
      tpKeyFile.Text = "Key File";
      // gbKeyFile
      gbKeyFile.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
      gbKeyFile.Controls.Add(cbShowKeyFilePassword);
      gbKeyFile.Controls.Add(lKeyFileInfo);
      gbKeyFile.Controls.Add(lKeyFilePassword);
      gbKeyFile.Controls.Add(tbKeyFilePassword);
      gbKeyFile.Controls.Add(lKeyFile);
      gbKeyFile.Controls.Add(bOpenKeyFile);
      gbKeyFile.Controls.Add(tbKeyFile);
      gbKeyFile.Controls.Add(bBrowseKeyFile);
      gbKeyFile.Location = new Point(3, 3);
      gbKeyFile.Name = "gbKeyFile";
      gbKeyFile.Size = new Size(574, 105);
      gbKeyFile.TabIndex = 0;
      gbKeyFile.TabStop = false;
      gbKeyFile.Text = "Key File";
      // cbShowKeyFilePassword
      cbShowKeyFilePassword.AutoSize = true;
      cbShowKeyFilePassword.Location = new Point(385, 79);
      cbShowKeyFilePassword.Name = "cbShowKeyFilePassword";
      cbShowKeyFilePassword.Size = new Size(102, 17);
      cbShowKeyFilePassword.TabIndex = 3;
      cbShowKeyFilePassword.Text = "S&how Password";
      cbShowKeyFilePassword.UseVisualStyleBackColor = true;
      cbShowKeyFilePassword.CheckedChanged += new EventHandler(cbShowPassword_CheckedChanged);
      // lKeyFileInfo
      lKeyFileInfo.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
      lKeyFileInfo.ForeColor = SystemColors.ControlText;
      lKeyFileInfo.Location = new Point(6, 16);
      lKeyFileInfo.Name = "lKeyFileInfo";
      lKeyFileInfo.Size = new Size(562, 26);
      lKeyFileInfo.TabIndex = 6;
      lKeyFileInfo.Text = "Use the Browse button below to select a private key file. Key files of all standard formats are supported including: PFX, PPK, OpenSSH, PEM, etc. After selecting a file enter the password (if any) and press Open to load the key.";
      // lKeyFilePassword
      lKeyFilePassword.Location = new Point(6, 80);
      lKeyFilePassword.Name = "lKeyFilePassword";
      lKeyFilePassword.Size = new Size(120, 13);
      lKeyFilePassword.TabIndex = 3;
      lKeyFilePassword.Text = "&Password (Optional):";
      // tbKeyFilePassword
      tbKeyFilePassword.Location = new Point(132, 77);
      tbKeyFilePassword.Name = "tbKeyFilePassword";
      tbKeyFilePassword.Size = new Size(200, 20);
      tbKeyFilePassword.TabIndex = 2;
      tbKeyFilePassword.UseSystemPasswordChar = true;
      // lKeyFile
      lKeyFile.Location = new Point(6, 51);
      lKeyFile.Name = "lKeyFile";
      lKeyFile.Size = new Size(120, 13);
      lKeyFile.TabIndex = 0;
      lKeyFile.Text = "&File Location:";
      // bOpenKeyFile
      bOpenKeyFile.Anchor = AnchorStyles.Top | AnchorStyles.Right;
      bOpenKeyFile.Location = new Point(493, 75);
      bOpenKeyFile.Name = "bOpenKeyFile";
      bOpenKeyFile.Size = new Size(75, 23);
      bOpenKeyFile.TabIndex = 4;
      bOpenKeyFile.Text = "Op&en";
      bOpenKeyFile.Click += new EventHandler(bOpen_Click);
      // tbKeyFile
      tbKeyFile.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
      tbKeyFile.Location = new Point(132, 48);
      tbKeyFile.Name = "tbKeyFile";
      tbKeyFile.Size = new Size(355, 20);
      tbKeyFile.TabIndex = 0;
      tbKeyFile.TextChanged += new EventHandler(tbKeyFile_TextChanged);
      // bBrowseKeyFile
      bBrowseKeyFile.Anchor = AnchorStyles.Top | AnchorStyles.Right;
      bBrowseKeyFile.Location = new Point(493, 46);
      bBrowseKeyFile.Name = "bBrowseKeyFile";
      bBrowseKeyFile.Size = new Size(75, 23);
      bBrowseKeyFile.TabIndex = 1;
      bBrowseKeyFile.Text = "&Browse...";
      bBrowseKeyFile.Click += new EventHandler(bBrowse_Click);
      // gbKeyData
      gbKeyData.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
      gbKeyData.Controls.Add(lKeyFormat);
      gbKeyData.Controls.Add(tbKeyFormat);
      gbKeyData.Controls.Add(tbKeyData);
      gbKeyData.Location = new Point(3, 114);
      gbKeyData.Name = "gbKeyData";
      gbKeyData.Size = new Size(574, 173);
      gbKeyData.TabIndex = 1;
      gbKeyData.TabStop = false;
      gbKeyData.Text = "Key Data";
      // lKeyFormat
      lKeyFormat.Location = new Point(6, 16);
      lKeyFormat.Name = "lKeyFormat";
      lKeyFormat.Size = new Size(120, 13);
      lKeyFormat.TabIndex = 1;
      lKeyFormat.Text = "Key Format :";
      // tbKeyFormat
      tbKeyFormat.Location = new Point(132, 13);
      tbKeyFormat.Name = "tbKeyFormat";
      tbKeyFormat.ReadOnly = true;
      tbKeyFormat.Size = new Size(200, 20);
      tbKeyFormat.TabIndex = 2;
      // tbKeyData
      tbKeyData.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
      tbKeyData.Font = new Font("Courier New", 8.25f);
      tbKeyData.Location = new Point(6, 39);
      tbKeyData.Multiline = true;
      tbKeyData.Name = "tbKeyData";
      tbKeyData.ScrollBars = ScrollBars.Both;
      tbKeyData.Size = new Size(562, 128);
      tbKeyData.TabIndex = 4;
      // tpSecurityKey
      tpSecurityKey.Controls.Add(gbSecurityKey);
      tpSecurityKey.Controls.Add(gbSecurityKeyData);
      tpSecurityKey.Location = new Point(4, 22);
      tpSecurityKey.Name = "tpSecurityKey";
      tpSecurityKey.Size = new Size(580, 290);
      tpSecurityKey.TabIndex = 6;
      tpSecurityKey.Text = "Security Key";
      // gbSecurityKey
      gbSecurityKey.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
      gbSecurityKey.Controls.Add(lPkcs11Library);
      gbSecurityKey.Controls.Add(tbPkcs11Library);
      gbSecurityKey.Controls.Add(bBrowsePkcs11Library);
      gbSecurityKey.Controls.Add(lSecurityKey);
      gbSecurityKey.Controls.Add(cbSecurityKey);
      gbSecurityKey.Controls.Add(lPin);
      gbSecurityKey.Controls.Add(tbPin);
      gbSecurityKey.Controls.Add(bOpenSecurityKey);
      gbSecurityKey.Location = new Point(3, 3);
      gbSecurityKey.Name = "gbSecurityKey";
      gbSecurityKey.Size = new Size(574, 105);
      gbSecurityKey.TabIndex = 0;
      gbSecurityKey.TabStop = false;
      gbSecurityKey.Text = "Security Key";
      // lPkcs11Library
      lPkcs11Library.Location = new Point(6, 21);
      lPkcs11Library.Name = "lPkcs11Library";
      lPkcs11Library.Size = new Size(130, 13);
      lPkcs11Library.TabIndex = 0;
      lPkcs11Library.Text = "PKCS#11 &Library:";
      // tbPkcs11Library
      tbPkcs11Library.Location = new Point(140, 18);
      tbPkcs11Library.Name = "tbPkcs11Library";
      tbPkcs11Library.Size = new Size(347, 20);
      tbPkcs11Library.TabIndex = 1;
      tbPkcs11Library.TextChanged += new EventHandler(tbPkcs11Library_TextChanged);
      // bBrowsePkcs11Library
      bBrowsePkcs11Library.Anchor = AnchorStyles.Top | AnchorStyles.Right;
      bBrowsePkcs11Library.Location = new Point(493, 16);
      bBrowsePkcs11Library.Name = "bBrowsePkcs11Library";
      bBrowsePkcs11Library.Size = new Size(75, 23);
      bBrowsePkcs11Library.TabIndex = 2;
      bBrowsePkcs11Library.Text = "&Browse...";
      bBrowsePkcs11Library.Click += new EventHandler(bBrowse_Click);
      // lSecurityKey
      lSecurityKey.Location = new Point(6, 51);
      lSecurityKey.Name = "lSecurityKey";
      lSecurityKey.Size = new Size(130, 13);
      lSecurityKey.TabIndex = 0;
      lSecurityKey.Text = "Security Key (PKCS #11)";
      // cbSecurityKey
      cbSecurityKey.Location = new Point(140, 48);
      cbSecurityKey.Name = "cbSecurityKey";
      cbSecurityKey.Size = new Size(347, 20);
      cbSecurityKey.TabIndex = 1;
      cbSecurityKey.DropDownStyle = ComboBoxStyle.DropDownList;
      cbSecurityKey.Items.Add("(No security key found)");
      cbSecurityKey.SelectedIndex = 0;
      cbSecurityKey.Enabled = false;
      // lPin
      lPin.Location = new Point(6, 81);
      lPin.Name = "lPin";
      lPin.Size = new Size(130, 13);
      lPin.TabIndex = 0;
      lPin.Text = "&PIN:";
      // tbPin
      tbPin.Location = new Point(140, 78);
      tbPin.Name = "tbPin";
      tbPin.Size = new Size(347, 20);
      tbPin.UseSystemPasswordChar = true;
      tbPin.TabIndex = 1;
      tbPin.Enabled = false;
      // bOpenSecurityKey
      bOpenSecurityKey.Anchor = AnchorStyles.Top | AnchorStyles.Right;
      bOpenSecurityKey.Location = new Point(493, 76);
      bOpenSecurityKey.Name = "bBrowsePKCS11Lib";
      bOpenSecurityKey.Size = new Size(75, 23);
      bOpenSecurityKey.TabIndex = 2;
      bOpenSecurityKey.Text = "&Open";
      bOpenSecurityKey.Enabled = false;
      bOpenSecurityKey.Click += new EventHandler(bOpenSecurityKey_Click);
      // gbSecurityKeyData
      gbSecurityKeyData.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
      gbSecurityKeyData.Controls.Add(lvSecurityKeyCerts);
      gbSecurityKeyData.Location = new Point(3, 110);
      gbSecurityKeyData.Name = "gbSecurityKeyData";
      gbSecurityKeyData.Size = new Size(574, 184);
      gbSecurityKeyData.TabIndex = 1;
      gbSecurityKeyData.TabStop = false;
      gbSecurityKeyData.Text = "Certificates";
      // lvSecurityKeyCerts
      lvSecurityKeyCerts.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
      lvSecurityKeyCerts.Columns.AddRange(new ColumnHeader[] { chSecurityKeyIssuedTo, chSecurityKeyIssuedBy, chSecurityKeyExpiration, chSecurityKeyThumbprint });
      lvSecurityKeyCerts.FullRowSelect = true;
      lvSecurityKeyCerts.HideSelection = false;
      lvSecurityKeyCerts.Location = new Point(6, 19);
      lvSecurityKeyCerts.MultiSelect = false;
      lvSecurityKeyCerts.Name = "lvSecurityKeyCerts";
      lvSecurityKeyCerts.Size = new Size(562, 156);
      lvSecurityKeyCerts.TabIndex = 0;
      lvSecurityKeyCerts.UseCompatibleStateImageBehavior = false;
      lvSecurityKeyCerts.View = View.Details;
      lvSecurityKeyCerts.Click += new EventHandler(lvCerts_Click);
      chSecurityKeyIssuedTo.Text = "Issued To";
      chSecurityKeyIssuedTo.Width = 178;
      chSecurityKeyIssuedBy.Text = "Issued By";
      chSecurityKeyIssuedBy.Width = 178;
      chSecurityKeyExpiration.Text = "Expiration Date";
      chSecurityKeyExpiration.Width = 85;
      chSecurityKeyThumbprint.Text = "Thumbprint";
      chSecurityKeyThumbprint.Width = 120;
      // CertificateSelectorForm
      AcceptButton = bOK;
      CancelButton = bCancel;
      ClientSize = new Size(612, 369);
      this.Controls.Add(tcStores);
      this.Controls.Add(bOK);
      this.Controls.Add(bClear);
      this.Controls.Add(bCancel);
      FormBorderStyle = FormBorderStyle.FixedDialog;
      this.Name = "CertificateSelectorForm";
      StartPosition = FormStartPosition.CenterParent;
      this.Text = "Select a Public Key or Certificate";
      tcStores.ResumeLayout(false);
      tpSystemStore.ResumeLayout(false);
      gbSystemCerts.ResumeLayout(false);
      gbSystemStore.ResumeLayout(false);
      tpUserStore.ResumeLayout(false);
      gbUserAccount.ResumeLayout(false);
      gbUserCerts.ResumeLayout(false);
      gbUserStore.ResumeLayout(false);
      tpPfx.ResumeLayout(false);
      gbPfxCerts.ResumeLayout(false);
      gbPfxFile.ResumeLayout(false);
      gbPfxFile.PerformLayout();
      tpPem.ResumeLayout(false);
      gbPemFile.ResumeLayout(false);
      gbPemFile.PerformLayout();
      gbPemKey.ResumeLayout(false);
      gbPemKey.PerformLayout();
      tpPpk.ResumeLayout(false);
      gbPpkFile.ResumeLayout(false);
      gbPpkFile.PerformLayout();
      gbPpkKey.ResumeLayout(false);
      gbPpkKey.PerformLayout();
      tpPublicKey.ResumeLayout(false);
      gbPublicKeyData.ResumeLayout(false);
      gbPublicKeyData.PerformLayout();
      gbPublicKey.ResumeLayout(false);
      gbPublicKey.PerformLayout();
      tpSshPublicKey.ResumeLayout(false);
      gbSshPublicKey.ResumeLayout(false);
      gbSshPublicKey.PerformLayout();
      gbSshPublicKeyData.ResumeLayout(false);
      gbSshPublicKeyData.PerformLayout();
      tpKeyFile.ResumeLayout(false);
      gbKeyFile.ResumeLayout(false);
      gbKeyFile.PerformLayout();
      gbKeyData.ResumeLayout(false);
      gbKeyData.PerformLayout();
      this.ResumeLayout(false);
    }

    /// <summary>
    /// Assigning the file paths raises their TextChanged handlers, which also reset the passwords,
    /// key text and Tags of those tabs. The loop then clears every tab's Tag, including the store,
    /// public key and security key tabs, before the buttons are recomputed.
    /// </summary>
    private void bClear_Click(object sender, EventArgs e) {
      lvSystemCerts.SelectedItems.Clear();
      lvUserCerts.SelectedItems.Clear();
      lvPfxCerts.SelectedItems.Clear();
      // The chained assignment empties both the PPK and the key file path.
      tbPpkFile.Text = tbKeyFile.Text = "";
      tbPemFile.Text = "";
      tbPfxFile.Text = "";
      for (int index = 0; index < tcStores.TabCount; index++) tcStores.TabPages[index].Tag = null;
      UpdateButtons();
    }

    /// <summary>
    /// OK can be enabled with no certificate yet, when the current file tab names an existing file.
    /// In that case the file is opened here through the same path its Open button uses. The store
    /// and security key tabs have no such fallback.
    /// </summary>
    private void bOK_Click(object sender, EventArgs e) {
      if (selectedCertificate == null) {
        if (tcStores.SelectedTab == tpPem) {
          bOpen_Click(bOpenPem, null);
        } else if (tcStores.SelectedTab == tpPfx) {
          bOpen_Click(bOpenPfx, null);
        } else if (tcStores.SelectedTab == tpPpk) {
          bOpen_Click(bOpenPpk, null);
        } else if (tcStores.SelectedTab == tpPublicKey) {
          bOpen_Click(bOpenPublicKey, null);
        } else if (tcStores.SelectedTab == tpSshPublicKey) {
          bOpen_Click(bOpenSshPublicKey, null);
        } else if (tcStores.SelectedTab == tpKeyFile) {
          bOpen_Click(bOpenKeyFile, null);
        }
      }
      // If the open above failed, its handler already showed the error and the dialog stays open.
      DialogResult = selectedCertificate != null ? DialogResult.OK : DialogResult.None;
    }

    /// <summary>
    /// The DesignMode guard keeps certMgr from being used inside the designer. Entering a store tab
    /// reloads its store list, which selects the first store and, through the combo's handler,
    /// reloads the certificates. The tab's previous Tag certificate is then searched for by issuer
    /// and serial number. The PFX tab only reselects within its existing rows. UpdateButtons runs
    /// on every path so OK reflects the new tab.
    /// </summary>
    private void tcStores_SelectedIndexChanged(object sender, EventArgs e) {
      if (this.DesignMode) return;
      if (tcStores.SelectedTab == tpSystemStore) {
        // Clearing the items resets the combo's index to -1, so setting it to 0 inside
        // LoadStoreList raises cbSystemStore_SelectedIndexChanged and the certificates load.
        LoadStoreList(1, cbSystemStore);
        // SelectCertificate stores the passed certificate in the Tag before searching, so the Tag
        // keeps it even when no row matches.
        SelectCertificate(lvSystemCerts, tpSystemStore.Tag as Certificate);
      } else if (tcStores.SelectedTab == tpUserStore) {
        LoadUserStores();
        SelectCertificate(lvUserCerts, tpUserStore.Tag as Certificate);
      } else if (tcStores.SelectedTab == tpPfx) {
        SelectCertificate(lvPfxCerts, tpPfx.Tag as Certificate);
      }
      UpdateButtons();
    }

    /// <summary>
    /// The chain, key list, error and log callbacks do nothing; only certificate and store listings
    /// feed this form.
    /// </summary>
    void ICertMgrEvents.FireCertChain(byte[] certEncoded, string certSubject, string certIssuer, string certSerialNumber, int trustStatus, int trustInfo) {
    }

    /// <summary>
    /// With selectPrivateKey set, entries without a private key are dropped. For store type 20,
    /// which bOpenSecurityKey_Click sets, the encoded certificate is recorded in the store slot.
    /// For the other types the current CertStore bytes are recorded, together with the store type
    /// and password.
    /// </summary>
    void ICertMgrEvents.FireCertList(byte[] certEncoded, string certSubject, string certIssuer, string certSerialNumber, bool hasPrivateKey) {
      if (!selectPrivateKey || hasPrivateKey) {
        if (certMgr.CertStoreType == 20) {
          certList.Add(new CertificateListEntry(certMgr.CertStoreType, certEncoded, certMgr.CertStorePassword, certEncoded));
        } else {
          certList.Add(new CertificateListEntry(certMgr.CertStoreType, certMgr.CertStore, certMgr.CertStorePassword, certEncoded));
        }
      }
    }

    void ICertMgrEvents.FireKeyList(string keyContainer, int keyType, string algId, int keyLen) {
    }

    void ICertMgrEvents.FireError(int errorCode, string description) {
    }

    /// <summary>
    /// Collected here and copied into a combo by LoadStoreList.
    /// </summary>
    void ICertMgrEvents.FireStoreList(string certStore) {
      storeList.Add(certStore);
    }

    void ICertMgrEvents.FireLog(int logLevel, string message, string logType) {
    }

    /// <summary>
    /// The getter returns the value cached by UpdateButtons. The setter works in two passes. First
    /// it picks the tab from StoreType, or the system store for null. Then it forces the tab's
    /// reload, and finally it loads the certificate's data into that tab. Types not listed, such as
    /// the 99 used for key files, change no tab and load nothing. Errors are shown in a message box
    /// and not rethrown.
    /// </summary>
    protected Certificate SelectedCertificate {
      get {
        return selectedCertificate;
      }
      set {
        try {
          if (value != null) {
            // Types 8 and 9 both go to the public key tab, and 10 and 13 both go to the SSH tab.
            switch (value.StoreType) {
              case 0:
                tcStores.SelectedTab = tpUserStore;
                break;
              case 1:
                tcStores.SelectedTab = tpSystemStore;
                break;
              case 2:
                tcStores.SelectedTab = tpPfx;
                break;
              case 6:
                tcStores.SelectedTab = tpPem;
                break;
              case 14:
                tcStores.SelectedTab = tpPpk;
                break;
              case 8:
              case 9:
                tcStores.SelectedTab = tpPublicKey;
                break;
              case 10:
              case 13:
                tcStores.SelectedTab = tpSshPublicKey;
                break;
              case 20:
                tcStores.SelectedTab = tpSecurityKey;
                break;
            }
          } else {
            tcStores.SelectedTab = tpSystemStore;
          }
          // Called explicitly because assigning the tab that is already selected raises no
          // SelectedIndexChanged.
          tcStores_SelectedIndexChanged(null, null);
          if (value != null) {
            // The user and system stores are already listed by the reload above, so only a
            // reselection is needed. The file and security key tabs must be reopened from the
            // certificate's stored fields.
            switch (value.StoreType) {
              case 0:
                SelectCertificate(lvUserCerts, value);
                break;
              case 1:
                SelectCertificate(lvSystemCerts, value);
                break;
              case 2:
                LoadPfx(value);
                break;
              case 6:
                LoadPem(value);
                break;
              case 14:
                LoadPpk(value);
                break;
              case 8:
              case 9:
                LoadPublicKey(value);
                break;
              case 10:
              case 13:
                LoadSshPublicKey(value);
                break;
              case 20:
                LoadSecurityKey(value);
                break;
            }
          }
        } catch (Exception ex) {
          MessageBox.Show(this, ex.Message, "Error Reloading Certificate", MessageBoxButtons.OK, MessageBoxIcon.Hand);
        }
      }
    }

    private void LoadUserStores() {
      string domain = Environment.UserDomainName;
      string user = Environment.UserName;
      if (domain.Length > 0) {
        lUserAccount.Text = domain + "\\" + user;
      } else {
        lUserAccount.Text = user;
      }
      LoadStoreList(0, cbUserStore);
    }

    /// <summary>
    /// The store type is set before listing, because it also decides which stores certMgr
    /// enumerates. Selecting index 0 at the end raises the combo's SelectedIndexChanged, which
    /// lists the certificates of the first store. When no store is reported, nothing is selected
    /// and the certificate list is not reloaded.
    /// </summary>
    private void LoadStoreList(int storeType, ComboBox comboBox) {
      storeList.Clear();
      comboBox.Items.Clear();
      certMgr.CertStoreType = storeType;
      // Only types 0 and 1 list stores; any other type leaves the combo empty.
      switch (storeType) {
        case 0:
          ListUserStores();
          break;
        case 1:
          ListMachineStores();
          break;
      }
      foreach (string store in storeList) {
        comboBox.Items.Add(store);
      }
      if (comboBox.Items.Count > 0) {
        comboBox.SelectedIndex = 0;
      }
      storeList.Clear();
    }

    /// <summary>
    /// Store names are turned into bytes through EncodingHelper; file-based loaders pass a path
    /// here the same way.
    /// </summary>
    private void SetStore(int storeType, string store, string password) {
      certMgr.CertStoreType = storeType;
      certMgr.CertStorePassword = password;
      certMgr.CertStore = EncodingHelper.GetBytes(store);
    }

    /// <summary>
    /// Store tabs always use an empty store password.
    /// </summary>
    private void cbUserStore_SelectedIndexChanged(object sender, EventArgs e) {
      SetStore(0, (string)((ComboBox)sender).SelectedItem, "");
      LoadCertificates(lvUserCerts);
    }

    private void cbSystemStore_SelectedIndexChanged(object sender, EventArgs e) {
      SetStore(1, (string)((ComboBox)sender).SelectedItem, "");
      LoadCertificates(lvSystemCerts);
    }

    /// <summary>
    /// Asks certMgr for every certificate in the current store. FireCertList fills certList, and
    /// each entry becomes a row of subject, issuer, formatted expiration and thumbprint, with the
    /// entry kept in Tag for lvCerts_Click and SelectCertificate. A row whose fields throw, such as
    /// a date in another shape, is skipped silently.
    /// </summary>
    private void LoadCertificates(ListView listView) {
      listView.Items.Clear();
      listView.Focus();
      certList.Clear();
      ListStoreCertificates();
      foreach (CertificateListEntry entry in certList) {
        // Stops after the first row only for the PFX list and only when firstPfxCertificateOnly is
        // set.
        if (firstPfxCertificateOnly && listView == lvPfxCerts && listView.Items.Count > 0) {
          break;
        }
        ListViewItem item = new ListViewItem();
        try {
          if (reverseNames) {
            item.Text = ReverseDistinguishedName(entry.Subject);
            item.SubItems.Add(ReverseDistinguishedName(entry.Issuer));
          } else {
            item.Text = entry.Subject;
            item.SubItems.Add(entry.Issuer);
          }
          item.SubItems.Add(FormatDate(entry.ExpirationDate));
          item.SubItems.Add(entry.Thumbprint);
          item.Tag = entry;
          listView.Items.Add(item);
        } catch (Exception) {
        }
      }
      certList.Clear();
    }

    /// <summary>
    /// Splits on commas that are neither backslash-escaped nor inside double quotes, trims the
    /// space after each comma, and joins the parts in reverse with ", ". For example, CN=Server,
    /// O="Dept, West", C=US becomes C=US, O="Dept, West", CN=Server. An empty name gives "".
    /// </summary>
    private string ReverseDistinguishedName(string name) {
      string result = "";
      List<string> parts = new List<string>();
      while (name.Length > 0) {
        bool inQuotes = false;
        bool split = false;
        int pos = 0;
        while (pos < name.Length) {
          char ch = name[pos];
          // A backslash skips the character after it, so an escaped comma never splits.
          if (ch == '\\') {
            pos++;
          } else if (inQuotes) {
            if (ch == '"') {
              inQuotes = false;
            }
          } else if (ch == '"') {
            inQuotes = true;
          } else if (ch == ',') {
            split = true;
            parts.Add(name.Substring(0, pos));
            name = name.Substring(pos + 1).TrimStart();
            break;
          }
          pos++;
        }
        // No unquoted comma remains, so the rest of the name is the last part and the outer loop
        // ends.
        if (!split) {
          parts.Add(name);
          name = "";
        }
      }
      for (int index = parts.Count - 1; index >= 0; index--) {
        if (result.Length > 0) result += ", ";
        result += parts[index];
      }
      return result;
    }

    /// <summary>
    /// Maps the clicked list to its tab and clears that tab's Tag first, so a failed load leaves
    /// nothing selected. A selected row's entry is turned into a Certificate, which becomes both
    /// certMgr.Cert and the tab's Tag.
    /// </summary>
    private void lvCerts_Click(object sender, EventArgs e) {
      ListView listView = sender as ListView;
      TabPage page = null;
      if (listView == lvSystemCerts) page = tpSystemStore;
      if (listView == lvUserCerts) page = tpUserStore;
      if (listView == lvPfxCerts) page = tpPfx;
      if (listView == lvSecurityKeyCerts) page = tpSecurityKey;
      page.Tag = null;
      try {
        if (listView != null && listView.SelectedItems.Count > 0) {
          Certificate cert = ((CertificateListEntry)listView.SelectedItems[0].Tag).GetCertificate();
          certMgr.Cert = cert;
          page.Tag = cert;
        }
      } catch (Exception ex) {
        MessageBox.Show(this, ex.Message, "Error Loading Certificate", MessageBoxButtons.OK, MessageBoxIcon.Hand);
      }
      UpdateButtons();
    }

    /// <summary>
    /// Clears the selection, stores the given certificate in the tab's Tag, then walks the rows
    /// matching on issuer and serial number, not thumbprint. A match selects and focuses that row
    /// and replaces the Tag with the row's own Certificate. GetCertificate runs for each row until
    /// a match is found.
    /// </summary>
    private void SelectCertificate(ListView listView, Certificate cert) {
      listView.SelectedItems.Clear();
      listView.Focus();
      TabPage page = null;
      if (listView == lvSystemCerts) page = tpSystemStore;
      if (listView == lvUserCerts) page = tpUserStore;
      if (listView == lvPfxCerts) page = tpPfx;
      page.Tag = cert;
      if (cert == null) {
        listView.SelectedIndices.Clear();
        UpdateButtons();
      } else {
        foreach (ListViewItem item in listView.Items) {
          Certificate itemCert = ((CertificateListEntry)item.Tag).GetCertificate();
          if (itemCert.Issuer == cert.Issuer && itemCert.SerialNumber == cert.SerialNumber) {
            item.Selected = true;
            item.Focused = true;
            page.Tag = itemCert;
            break;
          }
        }
        UpdateButtons();
      }
    }

    /// <summary>
    /// Dispatches on the button that was clicked. A PFX pick goes straight into the password prompt
    /// loop in bOpen_Click. The other Browse buttons only fill their text box, which resets that
    /// tab through its TextChanged handler. The final branches serve the PEM Browse button.
    /// </summary>
    private void bBrowse_Click(object sender, EventArgs e) {
      if (sender == bBrowsePfx) {
        if (BrowseFile(tbPfxFile, "PFX Files (*.pfx;*.p12)|*.pfx;*.p12")) {
          bOpen_Click(bBrowsePfx, e);
        }
      } else if (sender == bBrowsePublicKey) {
        BrowseFile(tbPublicKeyFile, "Certificate Files (*.cer;*.der)|*.cer;*.der");
      } else if (sender == bBrowseSshPublicKey) {
        BrowseFile(tbSshPublicKeyFile, "SSH Public Key Files (*)|*");
      } else if (sender == bBrowsePpk) {
        BrowseFile(tbPpkFile, "PuTTY Private Key Files (*.ppk)|*.ppk");
      } else if (sender == bBrowsePkcs11Library) {
        BrowseFile(tbPkcs11Library, "PKCS#11 Library (*.dll)|*.dll");
      } else if (sender == bBrowseKeyFile) {
        // The filter already begins with All Files, so no second All Files entry is appended.
        BrowseFile(tbKeyFile, "All Files (*.*)|*.*|PFX Files (*.pfx;*.p12)|*.pfx;*.p12|PuTTY Private Key Files (*.ppk)|*.ppk|Private Key Files (*.pem;*.priv)|*.pem;*.priv", false);
      } else if (selectPrivateKey) {
        BrowseFile(tbPemFile, "Private Key Files (*.pem;*.priv)|*.pem;*.priv");
      } else {
        BrowseFile(tbPemFile, "Public Key Files (*.pem;*.pub)|*.pem;*.pub|Private Key Files (*.priv)|*.priv");
      }
    }

    private bool BrowseFile(TextBox textBox, string filter) {
      return BrowseFile(textBox, filter, true);
    }

    /// <summary>
    /// Returns true only when the user confirms a file; the text box is then set to the chosen
    /// path.
    /// </summary>
    private bool BrowseFile(TextBox textBox, string filter, bool addAllFiles) {
      // Appends an All Files choice after the given filter pairs.
      if (addAllFiles) openFileDialog.Filter = filter + "|All Files (*.*)|*.*";
      if (openFileDialog.ShowDialog() == DialogResult.OK) {
        textBox.Text = openFileDialog.FileName;
        return true;
      } else return false;
    }

    /// <summary>
    /// The path is set before the password because changing tbPfxFile raises tbPfxFile_TextChanged,
    /// which clears the password and the list. The store is then reopened as type 2 and listed, and
    /// the given certificate is reselected by issuer and serial number.
    /// </summary>
    private void LoadPfx(Certificate cert) {
      tbPfxFile.Text = EncodingHelper.GetString(cert.Store);
      tbPfxPassword.Text = cert.StorePassword;
      SetStore(2, tbPfxFile.Text, tbPfxPassword.Text);
      LoadCertificates(lvPfxCerts);
      SelectCertificate(lvPfxCerts, cert);
      UpdateButtons();
    }

    /// <summary>
    /// Same ordering rule: setting the path resets the password and key text, so they are filled
    /// afterwards. The key box shows the private key, followed by the encoded certificate on a new
    /// line when there is one.
    /// </summary>
    private void LoadPem(Certificate cert) {
      tbPemFile.Text = EncodingHelper.GetString(cert.Store);
      tbPemPassword.Text = cert.StorePassword;
      tbPemKey.Text = cert.PrivateKey;
      string encoded = EncodingHelper.GetString(cert.Encoded);
      if (encoded.Length > 0) {
        tbPemKey.Text = tbPemKey.Text + "\r\n" + encoded;
      }
      tpPem.Tag = cert;
      UpdateButtons();
    }

    /// <summary>
    /// Mirrors LoadPem for PPK files, including the path-first order forced by
    /// tbPpkFile_TextChanged.
    /// </summary>
    private void LoadPpk(Certificate cert) {
      tbPpkFile.Text = EncodingHelper.GetString(cert.Store);
      tbPpkPassword.Text = cert.StorePassword;
      tbPpkKey.Text = cert.PrivateKey;
      string encoded = EncodingHelper.GetString(cert.Encoded);
      if (encoded.Length > 0) {
        tbPpkKey.Text = tbPpkKey.Text + "\r\n" + encoded;
      }
      tpPpk.Tag = cert;
      UpdateButtons();
    }

    /// <summary>
    /// Acts only when the Modified flag turns true through a user edit. Empty text clears the
    /// selection, and other text is parsed as key data. LoadPublicKey resets Modified, so the next
    /// edit raises this event again. On a parse error Modified is also reset, and the tab's Tag
    /// keeps its previous value.
    /// </summary>
    private void tbPublicKeyData_ModifiedChanged(object sender, EventArgs e) {
      if (tbPublicKeyData.Modified) {
        try {
          string data = tbPublicKeyData.Text;
          if (data.Length == 0) {
            LoadPublicKey(null);
          } else {
            LoadPublicKey(new Certificate(EncodingHelper.GetBytes(data)));
          }
        } catch (Exception ex) {
          tbPublicKeyData.Modified = false;
          MessageBox.Show(this, ex.Message, "Error Parsing Public Key Data", MessageBoxButtons.OK, MessageBoxIcon.Hand);
        }
      }
    }

    /// <summary>
    /// For type 8, Store holds a file path and Encoded holds the data to show. For other types,
    /// Store holds the data itself and the path box is emptied. Modified is reset after the text is
    /// set so these assignments do not count as user edits.
    /// </summary>
    private void LoadPublicKey(Certificate cert) {
      if (cert != null) {
        if (cert.StoreType == 8) {
          tbPublicKeyFile.Text = EncodingHelper.GetString(cert.Store);
          tbPublicKeyData.Text = EncodingHelper.GetString(cert.Encoded);
        } else {
          tbPublicKeyFile.Text = "";
          tbPublicKeyData.Text = EncodingHelper.GetString(cert.Store);
        }
      } else {
        tbPublicKeyFile.Text = "";
        tbPublicKeyData.Text = "";
      }
      tbPublicKeyData.Modified = false;
      tpPublicKey.Tag = cert;
      UpdateButtons();
    }

    /// <summary>
    /// Pasted SSH text is wrapped as a type 10 Certificate with an empty password; an empty box
    /// clears the selection.
    /// </summary>
    private void tbSshPublicKeyData_ModifiedChanged(object sender, EventArgs e) {
      if (tbSshPublicKeyData.Modified) {
        try {
          string data = tbSshPublicKeyData.Text;
          if (data.Length == 0) {
            LoadSshPublicKey(null);
          } else {
            LoadSshPublicKey(new Certificate(10, EncodingHelper.GetBytes(data), "", "*"));
          }
        } catch (Exception ex) {
          tbSshPublicKeyData.Modified = false;
          MessageBox.Show(this, ex.Message, "Error Parsing SSH Public Key Data", MessageBoxButtons.OK, MessageBoxIcon.Hand);
        }
      }
    }

    /// <summary>
    /// Shows the encoded key; the file path box is left as it was.
    /// </summary>
    private void LoadSshPublicKey(Certificate cert) {
      if (cert != null) {
        tbSshPublicKeyData.Text = EncodingHelper.GetString(cert.Encoded);
      } else {
        tbSshPublicKeyData.Text = "";
      }
      tbSshPublicKeyData.Modified = false;
      tpSshPublicKey.Tag = cert;
      UpdateButtons();
    }

    /// <summary>
    /// Reads the StoreType the Certificate reports, which the checks below expect to differ from
    /// the 99 passed by bOpen_Click. A PFX shows a summary, because the file may hold several
    /// certificates. Other formats show the private key plus the encoded data. A type other than 2,
    /// 6 or 14 sets no format text.
    /// </summary>
    private void LoadKeyFile(Certificate cert) {
      int storeType = cert.StoreType;
      // Path first, since tbKeyFile_TextChanged clears the password, format and data boxes.
      tbKeyFile.Text = EncodingHelper.GetString(cert.Store);
      tbKeyFilePassword.Text = cert.StorePassword;
      if (storeType == 2) {
        tbKeyData.Text = string.Format("Certificate Details: \r\n  Subject: {0}\r\n  Issuer: {1}\r\n  Exp Date: {2}\r\n\r\nNote: If your PFX file contains multiple certificates use the PFX tab to select the desired certificate.", cert.Subject, cert.Issuer, cert.ExpirationDate);
      } else {
        tbKeyData.Text = cert.PrivateKey;
        string encoded = EncodingHelper.GetString(cert.Encoded);
        if (encoded.Length > 0) {
          tbKeyData.Text = tbKeyData.Text + "\r\n" + encoded;
        }
      }
      if (storeType == 2) {
        tbKeyFormat.Text = "PFX";
      } else if (storeType == 6) {
        tbKeyFormat.Text = "PEM";
      } else if (storeType == 14) {
        tbKeyFormat.Text = "PPK";
      }
      tpKeyFile.Tag = cert;
      UpdateButtons();
    }

    /// <summary>
    /// Restores a security key choice. The Store bytes are hex-encoded, so bytes 0x0A 0xFF become
    /// "0AFF", and passed with the password to PKCS11ParseStore. The reply split on ';' gives the
    /// library path in field 0 and the slot id in field 1. The slot is chosen, the PIN entered and
    /// the key opened, and the row whose thumbprint column matches is clicked. Any failure becomes
    /// a message box.
    /// </summary>
    private void LoadSecurityKey(Certificate cert) {
      try {
        bool slotFound = false;
        bool certFound = false;
        StringBuilder hex = new StringBuilder();
        foreach (byte b in cert.Store) {
          hex.Append(b.ToString("X2"));
        }
        string parsed = Config("PKCS11ParseStore=" + hex.ToString() + ";" + cert.StorePassword);
        string[] storeParts = parsed.Split(new char[] { ';' });
        // Setting the path raises tbPkcs11Library_TextChanged, which configures the library before
        // the slots are listed.
        tbPkcs11Library.Text = storeParts[0];
        FillSlots(ListSlots());
        for (int index = 0; index < cbSecurityKey.Items.Count; index++) {
          string slotText = cbSecurityKey.Items[index] as string;
          // FormatSlot puts the id before the first colon. The placeholder item has no colon, so
          // Substring throws and the catch reports the failure.
          int colon = slotText.IndexOf(":");
          string slotId = slotText.Substring(0, colon);
          if (slotId == storeParts[1]) {
            cbSecurityKey.SelectedIndex = index;
            slotFound = true;
            break;
          }
        }
        if (!slotFound) throw new Exception("PKCS11 Slot doesn't match");
        tbPin.Text = cert.StorePassword;
        // bOpenSecurityKey_Click reports its own errors and leaves the list empty, so a failed
        // open also ends in the "doesn't match" message.
        bOpenSecurityKey_Click(null, null);
        for (int index = 0; index < lvSecurityKeyCerts.Items.Count; index++) {
          ListViewItem item = lvSecurityKeyCerts.Items[index];
          // Sub item 3 is the thumbprint column.
          if (item.SubItems[3].Text == cert.Thumbprint) {
            lvSecurityKeyCerts.SelectedIndices.Clear();
            lvSecurityKeyCerts.SelectedIndices.Add(index);
            lvCerts_Click(lvSecurityKeyCerts, null);
            certFound = true;
            break;
          }
        }
        if (!certFound) throw new Exception("PKCS11 certificate doesn't match");
      } catch (Exception ex) {
        MessageBox.Show(this, "Failed to load PKCS11 certificate: " + ex.Message);
      }
    }

    /// <summary>
    /// Builds a Certificate from the current tab's fields with a store type per tab: PFX 2, PEM 6,
    /// PPK 14, SSH 13, key file 99, and the single-argument constructor for a public key path. The
    /// loader then fills the tab and its Tag. Errors are shown and swallowed, so bOK_Click judges
    /// success by selectedCertificate.
    /// </summary>
    private void bOpen_Click(object sender, EventArgs e) {
      try {
        // Prompts for a password until the PFX opens or the user cancels. Each failed open shows
        // an error and prompts again. Cancel returns with the path kept but nothing loaded.
        if (sender == bBrowsePfx) {
          PasswordForm passwordForm = new PasswordForm();
          while (true) {
            if (DialogResult.OK == passwordForm.ShowDialog(this)) {
              tbPfxPassword.Text = passwordForm.Password;
              cbShowPfxPassword.Checked = passwordForm.ShowPassword;
            } else {
              return;
            }
            try {
              LoadPfx(new Certificate(2, tbPfxFile.Text, tbPfxPassword.Text, "*"));
              break;
            } catch (Exception ex) {
              MessageBox.Show(this, ex.Message, "Error Opening PFX Certificate", MessageBoxButtons.OK, MessageBoxIcon.Hand);
            }
          }
        } else if (sender == bOpenPfx) {
          LoadPfx(new Certificate(2, tbPfxFile.Text, tbPfxPassword.Text, "*"));
        } else if (sender == bOpenPem) {
          LoadPem(new Certificate(6, tbPemFile.Text, tbPemPassword.Text, "*"));
        } else if (sender == bOpenPpk) {
          LoadPpk(new Certificate(14, tbPpkFile.Text, tbPpkPassword.Text, "*"));
        } else if (sender == bOpenPublicKey) {
          LoadPublicKey(new Certificate(tbPublicKeyFile.Text));
        } else if (sender == bOpenSshPublicKey) {
          LoadSshPublicKey(new Certificate(13, tbSshPublicKeyFile.Text, "", "*"));
        } else if (sender == bOpenKeyFile) {
          LoadKeyFile(new Certificate(99, tbKeyFile.Text, tbKeyFilePassword.Text, "*"));
        }
      } catch (Exception ex) {
        MessageBox.Show(this, ex.Message, "Error Opening File", MessageBoxButtons.OK, MessageBoxIcon.Hand);
      }
    }

    /// <summary>
    /// OK is enabled when the tab holds a certificate or, on a file tab, when its path exists on
    /// disk. For example, on the PEM tab with an existing file not yet opened, OK is enabled while
    /// selectedCertificate is null, and bOK_Click opens the file. Clear always matches OK.
    /// </summary>
    private void UpdateButtons() {
      selectedCertificate = tcStores.SelectedTab.Tag as Certificate;
      bOK.Enabled = selectedCertificate != null;
      if (!bOK.Enabled) {
        if (tcStores.SelectedTab == tpPfx) {
          bOK.Enabled = File.Exists(tbPfxFile.Text);
        } else if (tcStores.SelectedTab == tpPem) {
          bOK.Enabled = File.Exists(tbPemFile.Text);
        } else if (tcStores.SelectedTab == tpPpk) {
          bOK.Enabled = File.Exists(tbPpkFile.Text);
        } else if (tcStores.SelectedTab == tpPublicKey) {
          bOK.Enabled = File.Exists(tbPublicKeyFile.Text);
        } else if (tcStores.SelectedTab == tpSshPublicKey) {
          bOK.Enabled = File.Exists(tbSshPublicKeyFile.Text);
        } else if (tcStores.SelectedTab == tpKeyFile) {
          bOK.Enabled = File.Exists(tbKeyFile.Text);
        }
      }
      bClear.Enabled = bOK.Enabled;
    }

    /// <summary>
    /// On OK, impersonates the entered account and relists its stores. Any failure, including a
    /// failed relist, reverts impersonation and is reported.
    /// </summary>
    private void bChangeUser_Click(object sender, EventArgs e) {
      try {
        ChangeUserForm changeUserForm = new ChangeUserForm();
        if (options != null) changeUserForm.Options = options;
        changeUserForm.Resources = ResourceManager;
        if (changeUserForm.ShowDialog(this) == DialogResult.OK) {
          impersonation.Impersonate(changeUserForm.UserName, changeUserForm.Password);
          LoadUserStores();
        }
      } catch (Exception ex) {
        impersonation.Revert();
        MessageBox.Show(this, ex.Message, "Failed User Change", MessageBoxButtons.OK, MessageBoxIcon.Hand);
      }
    }

    /// <summary>
    /// A checked box shows the password in plain text.
    /// </summary>
    private void cbShowPassword_CheckedChanged(object sender, EventArgs e) {
      if (sender == cbShowPfxPassword) {
        tbPfxPassword.UseSystemPasswordChar = !cbShowPfxPassword.Checked;
      } else if (sender == cbShowPemPassword) {
        tbPemPassword.UseSystemPasswordChar = !cbShowPemPassword.Checked;
      } else if (sender == cbShowPpkPassword) {
        tbPpkPassword.UseSystemPasswordChar = !cbShowPpkPassword.Checked;
      } else if (sender == cbShowKeyFilePassword) {
        tbKeyFilePassword.UseSystemPasswordChar = !cbShowKeyFilePassword.Checked;
      }
    }

    /// <summary>
    /// Any change to a path invalidates what was loaded from it, which is why the loaders set the
    /// path before the password.
    /// </summary>
    private void tbPpkFile_TextChanged(object sender, EventArgs e) {
      tbPpkPassword.ResetText();
      tbPpkKey.ResetText();
      tpPpk.Tag = null;
      UpdateButtons();
    }

    private void tbPemFile_TextChanged(object sender, EventArgs e) {
      tbPemPassword.ResetText();
      tbPemKey.ResetText();
      tpPem.Tag = null;
      UpdateButtons();
    }

    /// <summary>
    /// The PFX tab also clears its certificate rows, since they came from the old file.
    /// </summary>
    private void tbPfxFile_TextChanged(object sender, EventArgs e) {
      tbPfxPassword.ResetText();
      lvPfxCerts.Items.Clear();
      tpPfx.Tag = null;
      UpdateButtons();
    }

    private void tbKeyFile_TextChanged(object sender, EventArgs e) {
      tbKeyFilePassword.ResetText();
      tbKeyFormat.ResetText();
      tbKeyData.ResetText();
      tpKeyFile.Tag = null;
      UpdateButtons();
    }

    /// <summary>
    /// Handed to ChangeUserForm as its Resources.
    /// </summary>
    public ResourceManager ResourceManager {
      get {
        return resourceManager;
      }
    }

    /// <summary>
    /// The reply is CRLF-separated lines of ';'-separated fields. Fields 0, 2, 4, 5 and 6 are kept
    /// in the order FormatSlot reads as id, description, label, model and serial number. A line
    /// with fewer than seven fields throws IndexOutOfRangeException to the caller.
    /// </summary>
    private ArrayList ListSlots() {
      ArrayList slots = new ArrayList();
      string result = Config("PKCS11ListSlots");
      string[] lines = result.Split(new string[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);
      foreach (string line in lines) {
        string[] fields = line.Split(new char[] { ';' });
        slots.Add(new string[] { fields[0], fields[2], fields[4], fields[5], fields[6] });
      }
      return slots;
    }

    /// <summary>
    /// Replaces the items and selects the first. With no slots, UpdateSecurityKeyControls adds the
    /// placeholder back.
    /// </summary>
    private void FillSlots(ArrayList slots) {
      cbSecurityKey.Items.Clear();
      foreach (string[] slot in slots) {
        cbSecurityKey.Items.Add(FormatSlot(slot));
      }
      if (cbSecurityKey.Items.Count > 0) {
        cbSecurityKey.SelectedIndex = 0;
      }
      UpdateSecurityKeyControls();
    }

    /// <summary>
    /// For ["1", "Reader", "Token", "ModelX", "1234"] this gives "1: Token (ModelX, s/n: 1234,
    /// Reader)". The timer compares these strings to detect changes, and the text before the colon
    /// is read back as the slot id.
    /// </summary>
    private string FormatSlot(string[] slot) {
      string slotId = slot[0];
      string description = slot[1];
      string label = slot[2];
      string model = slot[3];
      string serialNumber = slot[4];
      return slotId + ": " + label + " (" + model + ", s/n: " + serialNumber + ", " + description + ")";
    }

    /// <summary>
    /// The slot id is the text before the first ':' of the selected item. certMgr is set to store
    /// type 20 with the library path as UTF-8 bytes and the PIN as password, the slot is
    /// configured, and the certificates are listed. Rows have the same shape as in
    /// LoadCertificates, but here a bad date falls into the catch and empties the whole list.
    /// </summary>
    private void bOpenSecurityKey_Click(object sender, EventArgs e) {
      lvSecurityKeyCerts.Items.Clear();
      certList.Clear();
      try {
        string slotId = cbSecurityKey.SelectedItem == null ? "" : ((string)cbSecurityKey.SelectedItem).Split(new char[] { ':' })[0];
        certMgr.CertStoreType = 20;
        certMgr.CertStore = Encoding.UTF8.GetBytes(tbPkcs11Library.Text);
        certMgr.CertStorePassword = tbPin.Text;
        Config("PKCS11SlotId=" + slotId);
        ListStoreCertificates();
        foreach (CertificateListEntry entry in certList) {
          ListViewItem item = new ListViewItem();
          if (reverseNames) {
            item.Text = ReverseDistinguishedName(entry.Subject);
            item.SubItems.Add(ReverseDistinguishedName(entry.Issuer));
          } else {
            item.Text = entry.Subject;
            item.SubItems.Add(entry.Issuer);
          }
          item.SubItems.Add(FormatDate(entry.ExpirationDate));
          item.SubItems.Add(entry.Thumbprint);
          item.Tag = entry;
          lvSecurityKeyCerts.Items.Add(item);
        }
      } catch (Exception ex) {
        lvSecurityKeyCerts.Items.Clear();
        string message = ex.Message;
        // Recognised PKCS#11 PIN codes get a readable prefix, and the library's message is kept
        // after it. Each check runs on the already prefixed text.
        if (message.Contains("CKR_PIN_INCORRECT")) message = "The specified PIN is incorrect: " + message;
        if (message.Contains("CKR_PIN_INVALID")) message = "The specified PIN contains invalid characters: " + message;
        if (message.Contains("CKR_PIN_LEN_RANGE")) message = "The specified PIN is either too long or too short: " + message;
        if (message.Contains("CKR_PIN_EXPIRED")) message = "The specified PIN is expired: " + message;
        if (message.Contains("CKR_PIN_LOCKED")) message = "An incorrect PIN has been entered too many times. The key is locked: " + message;
        MessageBox.Show(this, message);
      }
    }

    /// <summary>
    /// An empty list gets the disabled placeholder, so Items.Count becomes 1 and the timer sees a
    /// change on every tick while no slot exists. A non-empty list enables the combo, the PIN box
    /// and Open.
    /// </summary>
    private void UpdateSecurityKeyControls() {
      if (cbSecurityKey.Items.Count == 0) {
        cbSecurityKey.Enabled = false;
        cbSecurityKey.Items.Add("(No security key found)");
        cbSecurityKey.SelectedIndex = 0;
        lvSecurityKeyCerts.Items.Clear();
        tbPin.Enabled = false;
        bOpenSecurityKey.Enabled = false;
        tbPin.Text = "";
      } else {
        cbSecurityKey.Enabled = true;
        tbPin.Enabled = true;
        bOpenSecurityKey.Enabled = true;
      }
    }

    /// <summary>
    /// Only a path naming an existing file is sent as PKCS11DllPath, so partial typing is ignored.
    /// A file that exists but is rejected raises a message.
    /// </summary>
    private void tbPkcs11Library_TextChanged(object sender, EventArgs e) {
      if (File.Exists(tbPkcs11Library.Text)) {
        try {
          Config("PKCS11DllPath=" + tbPkcs11Library.Text);
        } catch (Exception ex) {
          MessageBox.Show(this, "Invalid PKCS11 file: " + ex.Message);
        }
      }
    }

    /// <summary>
    /// LoadStoreList reads storeList as soon as this returns, so the FireStoreList callbacks are
    /// expected to have run by then.
    /// </summary>
    private void ListUserStores() {
      certMgr.ListCertificateStores();
    }

    private void ListMachineStores() {
      certMgr.ListMachineStores();
    }

    /// <summary>
    /// FireCertList fills certList during this call; callers read it right after.
    /// </summary>
    private void ListStoreCertificates() {
      certMgr.ListStoreCertificates();
    }

    /// <summary>
    /// Passes one name=value setting to certMgr and returns its text reply, which ListSlots and
    /// LoadSecurityKey parse.
    /// </summary>
    private string Config(string setting) {
      string result = certMgr.Config(setting);
      return result;
    }
  }
}
