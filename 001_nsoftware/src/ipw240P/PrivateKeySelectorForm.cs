/*
 * Runs a modal WinForms dialog where the user picks a certificate or key from one of several
 * sources: system or user certificate stores, PFX, PEM or PPK files, public key or SSH public key
 * data, a generic key file, or a PKCS#11 security key. The choice is exposed as an MQT through
 * SelectedKey. Each tab keeps the MQT it has loaded in its TabPage.Tag, and
 * UpdateFormControlStates copies the selected tab's Tag into qkey_ and enables OK and Clear from
 * it. Listings go through mcm_: the form sets its Usage, Store and Password, asks it to list, and
 * gathers the results from the IMCertEnumList callbacks into store_list_ and certs_. A timer polls
 * for PKCS#11 slots while the Security Key tab is showing.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Resources;
using System.Text;
using System.Windows.Forms;

namespace ipw240P {
    /// <summary>
    /// The form implements both callback interfaces, so the constructor passes this same instance
    /// to MCertMgr as both sinks. Every listing it asks for comes back through the Fire methods
    /// below.
    /// </summary>
    internal class PrivateKeySelectorForm : Form, IMCertEnumList, IMPrivateKey {
        /// <summary>
        /// Each show-password box is routed to CheckBox_CheckedChanged, which unmasks the password
        /// text box on the same tab.
        /// </summary>
        protected CheckBox checkPfxShowPass;
        protected CheckBox checkPpkShowPass;
        protected CheckBox checkPemShowPass;
        protected CheckBox checkKeyFileShowPass;
        protected Label labelKeyFileInfo;
        /// <summary>
        /// Created in the constructor rather than in InitializeComponent, and disposed through the
        /// form's Disposed event.
        /// </summary>
        protected System.Windows.Forms.Timer timerPKCS11Slots;
        protected Button buttonCancel;
        protected Button buttonOK;
        protected Button buttonClear;
        protected TabControl tabControl1;
        protected TabPage tabPageSystemStore;
        protected TabPage tabPageUserStore;
        protected TabPage tabPagePFXFile;
        protected TabPage tabPagePEM;
        protected TabPage tabPagePPK;
        protected TabPage tabPagePublicKey;
        protected TabPage tabPageSSH;
        protected TabPage tabPageKeyFile;
        protected GroupBox groupBoxSystemStore;
        protected GroupBox groupBoxSystemCertificates;
        protected ComboBox comboStoreSLoc;
        protected ListView listViewCertificates;
        protected ColumnHeader columnSystemIssuedTo;
        protected ColumnHeader columnSystemIssuedBy;
        protected ColumnHeader columnSystemExpiration;
        protected ColumnHeader columnSystemThumbprint;
        protected GroupBox groupBoxUserCertificates;
        protected ListView listViewUserStore;
        protected ColumnHeader columnUserIssuedTo;
        protected ColumnHeader columnUserIssuedBy;
        protected ColumnHeader columnUserExpiration;
        protected ColumnHeader columnUserThumbprint;
        protected GroupBox groupBoxUserStore;
        protected ComboBox comboStores;
        protected GroupBox groupBoxUserAccount;
        protected GroupBox groupBoxPFXCertificates;
        protected ListView listViewPFXStore;
        protected ColumnHeader columnPFXIssuedTo;
        protected ColumnHeader columnPFXIssuedBy;
        protected ColumnHeader columnPFXExpiration;
        protected ColumnHeader columnPFXThumbprint;
        protected GroupBox groupBoxPFXFile;
        protected Button buttonPFXBrowse;
        protected Button buttonPFXOpen;
        protected GroupBox groupBoxPEMKey;
        protected TextBox textBoxPrivateKeyCert;
        protected GroupBox groupBoxPPKKey;
        protected TextBox textBoxPPKKey;
        protected TextBox textBoxPFXFile;
        protected GroupBox groupBoxPublicKeyData;
        protected TextBox textBoxPublicKeyData;
        protected GroupBox groupBoxPublicKey;
        protected Button buttonPublicKeyOpen;
        protected Button buttonPublicKeyBrowse;
        protected TextBox textBoxPublicKey;
        protected OpenFileDialog openFileDialog1;
        protected Label labelUser;
        protected Button buttonUserChange;
        protected Label labelPFXPassword;
        protected TextBox textBoxPassword;
        protected Label labelPFXFile;
        protected GroupBox groupBoxPEMFile;
        protected Label labelPEMPassword;
        protected TextBox textBoxPEMPassword;
        protected Label labelPEMFile;
        protected Button buttonPEMOpen;
        protected TextBox textBoxPEM;
        protected Button buttonPEMBrowse;
        protected GroupBox groupBoxPPKFile;
        protected Label labelPPKPassword;
        protected TextBox textBoxPPKPassword;
        protected Label labelPPKFile;
        protected Button buttonPPKOpen;
        protected TextBox textBoxPPKPath;
        protected Button buttonPPKBrowse;
        protected GroupBox groupBoxSSHData;
        protected TextBox textbox_ssh_public_key_;
        protected GroupBox groupBoxSSHPublicKey;
        protected Button buttonSSHOpen;
        protected Button buttonSSHBrowse;
        protected TextBox textbox_ssh_key_file_;
        protected GroupBox groupBoxKeyFile;
        protected Label labelKeyFilePassword;
        protected TextBox textboxKeyFilePassword;
        protected Label labelKeyFilePath;
        protected Button buttonKeyFileOpen;
        protected TextBox textboxKeyFilePath;
        protected Button buttonKeyFileBrowse;
        protected GroupBox groupBoxKeyData;
        protected Label labelKeyFormat;
        protected TextBox textBoxKeyFileKeyType;
        protected TextBox textBoxKeyFileData;
        protected TabPage tabPagePKCS11;
        protected GroupBox groupBoxSecurityKey;
        protected GroupBox groupBoxSecurityKeyData;
        protected Label labelDllPath;
        protected TextBox textBoxDllPath;
        protected Button buttonPKCS11DllBrowse;
        protected Label labelSlots;
        protected ComboBox comboSlots;
        protected Label labelPKCS11Pin;
        protected TextBox textBoxPKCS11Password;
        protected Button buttonPKCS11Open;
        protected ListView listViewPKCS11Store;
        protected ColumnHeader columnPKCS11IssuedTo;
        protected ColumnHeader columnPKCS11IssuedBy;
        protected ColumnHeader columnPKCS11Expiration;
        protected ColumnHeader columnPKCS11Thumbprint;
        /// <summary>
        /// Returned by the Resources property and handed to ChooseCredentialsForm when the user
        /// account is changed.
        /// </summary>
        private ResourceManager resources_;

        // Certificate and key usages
        private const int USAGE_USER_STORE = 0;
        private const int USAGE_SYSTEM_STORE = 1;
        private const int USAGE_PFX_FILE = 2;
        /// <summary>
        /// The usage values are not contiguous. They are written to mcm_.Usage and compared with
        /// MQT.Usage in SelectedKey and LoadKeyFile, so each value here has to agree with the value
        /// those objects report.
        /// </summary>
        private const int USAGE_PEM_KEY_FILE = 6;
        private const int USAGE_PUBLIC_KEY_FILE = 8;
        private const int USAGE_PUBLIC_KEY_BLOB = 9;
        private const int USAGE_SSH_PUBLIC_KEY_BLOB = 10;
        private const int USAGE_SSH_PUBLIC_KEY_FILE = 13;
        private const int USAGE_PPK_FILE = 14;
        private const int USAGE_PKCS11 = 20;
        /// <summary>
        /// Used only to build the MQT for the Key File tab. LoadKeyFile reads the Usage of that MQT
        /// to label the format as PFX, PEM or PPK, and leaves the label unchanged for any other
        /// value.
        /// </summary>
        private const int USAGE_KEY_FILE = 99;

        /// <summary>
        /// Parses the expiry text exactly in the form two-digit day, three-letter month, four-digit
        /// year and 24-hour time, using the invariant culture so English month abbreviations parse
        /// on any machine. It returns the date in the current culture's short format and throws
        /// FormatException on any other shape.
        /// </summary>
        static string ConvertCertificateDateTime(string date) {
            return DateTime.ParseExact(date, "dd-MMM-yyyy HH:mm:ss", invariantCulture).ToShortDateString();
        }

        // Constructors
        public PrivateKeySelectorForm() : this(false, false) {}

        // The currently selected key
        MQT qkey_ = null;
        // Helper component for Certificate Manager functionality
        MCertMgr mcm_ = null;
        /// <summary>
        /// Holds alternate credentials chosen through buttonUserChange_Click; they are set with
        /// SetNegotiate and dropped again if the change fails.
        /// </summary>
        MSystemUserStore system_user_store_ = null;
        // List of certificates returned by the certificate manager
        ArrayList certs_ = new ArrayList();
        // Reflects the StoreList property of the certificate manager
        ArrayList store_list_ = new ArrayList();
        // Negotiation settings for the cert user store
        Dictionary<string, string> negotiation_settings_ = null;
        // Simpler private keys only
        bool simpler_private_keys_ = false;
        /// <summary>
        /// When true, update_cert_list stops after the first item, but only for the PFX list.
        /// </summary>
        bool single_cert_only_ = false;
        /// <summary>
        /// When true, subjects and issuers in every certificate list are shown through
        /// ReverseDistinguishedName.
        /// </summary>
        bool reverse_names_ = false;

        /// <summary>
        /// privatekeyformat turns on the private-key-only mode: the title changes, the public key
        /// and SSH tabs are removed, FireCertList keeps only certificates that have a private key,
        /// and the PEM browse filter offers private key files only. If extended is false, the Key
        /// File tab is removed.
        /// </summary>
        public PrivateKeySelectorForm(bool privatekeyformat, bool extended) {
            // Set before InitializeComponent so the flag is already in place for everything below
            // that reads it.
            simpler_private_keys_ = privatekeyformat;
            InitializeComponent();
            // mcm_ needs the controls to exist, because its callbacks write into lists that the
            // handlers copy into them.
            mcm_ = new MCertMgr(this, this);
            mcm_.SetOwner(this);

            // Starts with no alternate credentials; buttonUserChange_Click fills it.
            system_user_store_ = new MSystemUserStore();

            // Tabs are all added in InitializeComponent and removed here, so the remaining tabs
            // keep their relative order.
            if (!extended)
                tabControl1.TabPages.Remove(tabPageKeyFile);

            // Renames and retitles the dialog; InitializeComponent set the public-key title.
            if (simpler_private_keys_) {
                this.Name = "PrivateKeySelectorForm";
                this.Text = "Select a Private Key";
                // Removed tabs stay as objects, so the SelectedTab comparisons elsewhere simply
                // never match them.
                tabControl1.TabPages.Remove(tabPagePublicKey);
                tabControl1.TabPages.Remove(tabPageSSH);
            }

            // Set the current tab
            tabControl1.SelectedTab = tabPageUserStore;

            // Set up initial state
            tabControl1_SelectedIndexChanged(null, null);

            // Timer to enumerate PKCS slots
            timerPKCS11Slots = new System.Windows.Forms.Timer();
            // Ticks every 500 ms, but OnPKCSTimerTick does work only while the Security Key tab is
            // selected and a library path is entered.
            timerPKCS11Slots.Interval = 500;
            // The handler runs on the UI thread because this is a Windows Forms timer, so it can
            // touch the combo box directly.
            timerPKCS11Slots.Tick += new System.EventHandler(this.OnPKCSTimerTick);
            // Started now, and then kept running only while the form is visible, through the
            // VisibleChanged handler below.
            timerPKCS11Slots.Start();
            // Pauses slot polling whenever the dialog is hidden and resumes it when shown again.
            this.VisibleChanged += (s, e) => timerPKCS11Slots.Enabled = this.Visible;
            // The timer is not in a components container, so it is disposed explicitly along with
            // the form.
            this.Disposed += (s, e) => timerPKCS11Slots.Dispose();
        }

        /// <summary>
        /// Polls the PKCS#11 library for slots and rebuilds comboSlots only when the formatted list
        /// differs. This way a user's slot choice is not reset every half second. For example, if
        /// the combo holds only the "(No security key found)" placeholder and one token appears,
        /// the first formatted string differs, so UpdateCombobox runs.
        /// </summary>
        private void OnPKCSTimerTick(object sender, EventArgs e)
        {
            // Skips polling on other tabs and while the DLL path box is empty, so no library call
            // is made without a path.
            if (tabControl1.SelectedTab == tabPagePKCS11
                && textBoxDllPath.Enabled
                && textBoxDllPath.Text.Length > 0) {
                // ListSlots throws on a bad library or a malformed line; the catch below turns
                // that into the empty-slot state.
                try {
                    // Get list of slots
                    ArrayList slotlist = ListSlots();

                    // Compare the current combobox items with the new list
                    bool update_slotlist = (comboSlots.Items.Count != slotlist.Count);
                    // Counts match, so compare item by item in order; a reordered slot list also
                    // counts as a change.
                    if (!update_slotlist) {
                        int i = 0;
                        foreach (string[] slotparts in slotlist) {
                            string slot = FormatPKCS11Slot(slotparts);
                            // Items are compared as strings because UpdateCombobox stores the
                            // FormatPKCS11Slot text, not the slot parts.
                            if ((string)comboSlots.Items[i] != slot) {
                                update_slotlist = true;
                                break;
                            }

                            ++i;
                        }
                    }

                    // Update the combobox if needed
                    if (update_slotlist) {
                        // Rebuilding resets the selection to the first slot.
                        UpdateCombobox(slotlist);
                    }
                }
                catch (System.Exception) {
                    // On any listing failure the combo is emptied, and UpdateSlotControls then
                    // puts back the placeholder and disables the PIN box and the Open button.
                    comboSlots.Items.Clear();
                    UpdateSlotControls();
                }
            }
        }

        /// <summary>
        /// Builds every control and wires events. All list views share my_list_view_Click, all
        /// Browse buttons share buttonBrowse_Click, and all file Open buttons share
        /// buttonOpen_Click, which tell the tab apart by sender. OK carries DialogResult.OK, but
        /// buttonOK_Click can reset that to None to keep the dialog open.
        /// </summary>
        private void InitializeComponent() {
            buttonCancel = new Button();
            buttonOK = new Button();
            buttonClear = new Button();
            openFileDialog1 = new OpenFileDialog();
            tabControl1 = new TabControl();
            tabPageSystemStore = new TabPage();
            groupBoxSystemCertificates = new GroupBox();
            listViewCertificates = new ListView();
            columnSystemIssuedTo = new ColumnHeader();
            columnSystemIssuedBy = new ColumnHeader();
            columnSystemExpiration = new ColumnHeader();
            columnSystemThumbprint = new ColumnHeader();
            groupBoxSystemStore = new GroupBox();
            comboStoreSLoc = new ComboBox();
            tabPageUserStore = new TabPage();
            groupBoxUserAccount = new GroupBox();
            labelUser = new Label();
            buttonUserChange = new Button();
            groupBoxUserCertificates = new GroupBox();
            listViewUserStore = new ListView();
            columnUserIssuedTo = new ColumnHeader();
            columnUserIssuedBy = new ColumnHeader();
            columnUserExpiration = new ColumnHeader();
            columnUserThumbprint = new ColumnHeader();
            groupBoxUserStore = new GroupBox();
            comboStores = new ComboBox();
            tabPagePFXFile = new TabPage();
            groupBoxPFXCertificates = new GroupBox();
            listViewPFXStore = new ListView();
            columnPFXIssuedTo = new ColumnHeader();
            columnPFXIssuedBy = new ColumnHeader();
            columnPFXExpiration = new ColumnHeader();
            columnPFXThumbprint = new ColumnHeader();
            groupBoxPFXFile = new GroupBox();
            buttonPFXOpen = new Button();
            checkPfxShowPass = new CheckBox();
            labelPFXPassword = new Label();
            textBoxPFXFile = new TextBox();
            textBoxPassword = new TextBox();
            buttonPFXBrowse = new Button();
            labelPFXFile = new Label();
            tabPagePEM = new TabPage();
            groupBoxPEMFile = new GroupBox();
            checkPemShowPass = new CheckBox();
            labelPEMPassword = new Label();
            textBoxPEMPassword = new TextBox();
            labelPEMFile = new Label();
            buttonPEMOpen = new Button();
            textBoxPEM = new TextBox();
            buttonPEMBrowse = new Button();
            groupBoxPEMKey = new GroupBox();
            textBoxPrivateKeyCert = new TextBox();
            tabPagePPK = new TabPage();
            groupBoxPPKFile = new GroupBox();
            checkPpkShowPass = new CheckBox();
            labelPPKPassword = new Label();
            textBoxPPKPassword = new TextBox();
            labelPPKFile = new Label();
            buttonPPKOpen = new Button();
            textBoxPPKPath = new TextBox();
            buttonPPKBrowse = new Button();
            groupBoxPPKKey = new GroupBox();
            textBoxPPKKey = new TextBox();
            tabPagePublicKey = new TabPage();
            groupBoxPublicKeyData = new GroupBox();
            textBoxPublicKeyData = new TextBox();
            groupBoxPublicKey = new GroupBox();
            buttonPublicKeyOpen = new Button();
            textBoxPublicKey = new TextBox();
            buttonPublicKeyBrowse = new Button();
            tabPageSSH = new TabPage();
            groupBoxSSHPublicKey = new GroupBox();
            buttonSSHOpen = new Button();
            textbox_ssh_key_file_ = new TextBox();
            buttonSSHBrowse = new Button();
            groupBoxSSHData = new GroupBox();
            textbox_ssh_public_key_ = new TextBox();
            tabPageKeyFile = new TabPage();
            groupBoxKeyFile = new GroupBox();
            checkKeyFileShowPass = new CheckBox();
            labelKeyFilePassword = new Label();
            textboxKeyFilePassword = new TextBox();
            labelKeyFilePath = new Label();
            buttonKeyFileOpen = new Button();
            textboxKeyFilePath = new TextBox();
            buttonKeyFileBrowse = new Button();
            groupBoxKeyData = new GroupBox();
            labelKeyFormat = new Label();
            textBoxKeyFileKeyType = new TextBox();
            textBoxKeyFileData = new TextBox();
            labelKeyFileInfo = new Label();
            tabPagePKCS11 = new TabPage();
            groupBoxSecurityKey = new GroupBox();
            groupBoxSecurityKeyData = new GroupBox();
            labelDllPath = new Label();
            textBoxDllPath = new TextBox();
            buttonPKCS11DllBrowse = new Button();
            labelSlots = new Label();
            comboSlots = new ComboBox();
            labelPKCS11Pin = new Label();
            textBoxPKCS11Password = new TextBox();
            buttonPKCS11Open = new Button();
            listViewPKCS11Store = new ListView();
            columnPKCS11IssuedTo = new ColumnHeader();
            columnPKCS11IssuedBy = new ColumnHeader();
            columnPKCS11Expiration = new ColumnHeader();
            columnPKCS11Thumbprint = new ColumnHeader();
            tabControl1.SuspendLayout();
            tabPageSystemStore.SuspendLayout();
            groupBoxSystemCertificates.SuspendLayout();
            groupBoxSystemStore.SuspendLayout();
            tabPageUserStore.SuspendLayout();
            groupBoxUserAccount.SuspendLayout();
            groupBoxUserCertificates.SuspendLayout();
            groupBoxUserStore.SuspendLayout();
            tabPagePFXFile.SuspendLayout();
            groupBoxPFXCertificates.SuspendLayout();
            groupBoxPFXFile.SuspendLayout();
            tabPagePEM.SuspendLayout();
            groupBoxPEMFile.SuspendLayout();
            groupBoxPEMKey.SuspendLayout();
            tabPagePPK.SuspendLayout();
            groupBoxPPKFile.SuspendLayout();
            groupBoxPPKKey.SuspendLayout();
            tabPagePublicKey.SuspendLayout();
            groupBoxPublicKeyData.SuspendLayout();
            groupBoxPublicKey.SuspendLayout();
            tabPageSSH.SuspendLayout();
            groupBoxSSHPublicKey.SuspendLayout();
            groupBoxSSHData.SuspendLayout();
            tabPageKeyFile.SuspendLayout();
            groupBoxKeyFile.SuspendLayout();
            groupBoxKeyData.SuspendLayout();
            tabPagePKCS11.SuspendLayout();
            groupBoxSecurityKey.SuspendLayout();
            groupBoxSecurityKeyData.SuspendLayout();
            this.SuspendLayout();
            // buttonCancel
            buttonCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            buttonCancel.DialogResult = DialogResult.Cancel;
            buttonCancel.Location = new Point(525, 334);
            buttonCancel.Name = "buttonCancel";
            buttonCancel.Size = new Size(75, 23);
            buttonCancel.TabIndex = 6;
            buttonCancel.Text = "&Cancel";
            // buttonOK
            buttonOK.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            buttonOK.DialogResult = DialogResult.OK;
            buttonOK.Enabled = false;
            buttonOK.Location = new Point(444, 334);
            buttonOK.Name = "buttonOK";
            buttonOK.Size = new Size(75, 23);
            buttonOK.TabIndex = 5;
            buttonOK.Text = "&OK";
            buttonOK.Click += new EventHandler(buttonOK_Click);
            // buttonClear
            buttonClear.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            buttonClear.Enabled = false;
            buttonClear.Location = new Point(12, 334);
            buttonClear.Name = "buttonClear";
            buttonClear.Size = new Size(75, 23);
            buttonClear.TabIndex = 6;
            buttonClear.Text = "Clea&r";
            buttonClear.Click += new EventHandler(buttonClear_Click);
            // tabControl1
            tabControl1.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            tabControl1.Controls.Add(tabPageSystemStore);
            tabControl1.Controls.Add(tabPageUserStore);
            tabControl1.Controls.Add(tabPagePFXFile);
            tabControl1.Controls.Add(tabPagePEM);
            tabControl1.Controls.Add(tabPagePPK);
            tabControl1.Controls.Add(tabPagePublicKey);
            tabControl1.Controls.Add(tabPageSSH);
            tabControl1.Controls.Add(tabPageKeyFile);
            tabControl1.Controls.Add(tabPagePKCS11);
            tabControl1.Location = new Point(12, 12);
            tabControl1.Name = "tabControl1";
            tabControl1.SelectedIndex = 0;
            tabControl1.Size = new Size(588, 316);
            tabControl1.TabIndex = 7;
            tabControl1.SelectedIndexChanged += new EventHandler(tabControl1_SelectedIndexChanged);
            // tabPageSystemStore
            tabPageSystemStore.Controls.Add(groupBoxSystemCertificates);
            tabPageSystemStore.Controls.Add(groupBoxSystemStore);
            tabPageSystemStore.Location = new Point(4, 22);
            tabPageSystemStore.Name = "tabPageSystemStore";
            tabPageSystemStore.Size = new Size(580, 290);
            tabPageSystemStore.TabIndex = 0;
            tabPageSystemStore.Text = "System Store";
            // groupBoxSystemCertificates
            groupBoxSystemCertificates.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            groupBoxSystemCertificates.Controls.Add(listViewCertificates);
            groupBoxSystemCertificates.Location = new Point(3, 55);
            groupBoxSystemCertificates.Name = "groupBoxSystemCertificates";
            groupBoxSystemCertificates.Size = new Size(574, 232);
            groupBoxSystemCertificates.TabIndex = 1;
            groupBoxSystemCertificates.TabStop = false;
            groupBoxSystemCertificates.Text = "Certificates";
            // listViewCertificates
            listViewCertificates.AllowColumnReorder = true;
            listViewCertificates.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            listViewCertificates.Columns.AddRange(new ColumnHeader[] { columnSystemIssuedTo, columnSystemIssuedBy, columnSystemExpiration, columnSystemThumbprint });
            listViewCertificates.FullRowSelect = true;
            listViewCertificates.HideSelection = false;
            listViewCertificates.Location = new Point(6, 19);
            listViewCertificates.MultiSelect = false;
            listViewCertificates.Name = "listViewCertificates";
            listViewCertificates.Size = new Size(562, 207);
            listViewCertificates.TabIndex = 0;
            listViewCertificates.UseCompatibleStateImageBehavior = false;
            listViewCertificates.View = View.Details;
            listViewCertificates.Click += new EventHandler(my_list_view_Click);
            columnSystemIssuedTo.Text = "Issued To";
            columnSystemIssuedTo.Width = 178;
            columnSystemIssuedBy.Text = "Issued By";
            columnSystemIssuedBy.Width = 178;
            columnSystemExpiration.Text = "Expiration Date";
            columnSystemExpiration.Width = 85;
            columnSystemThumbprint.Text = "Thumbprint";
            columnSystemThumbprint.Width = 120;
            // groupBoxSystemStore
            groupBoxSystemStore.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            groupBoxSystemStore.Controls.Add(comboStoreSLoc);
            groupBoxSystemStore.Location = new Point(3, 3);
            groupBoxSystemStore.Name = "groupBoxSystemStore";
            groupBoxSystemStore.Size = new Size(574, 46);
            groupBoxSystemStore.TabIndex = 0;
            groupBoxSystemStore.TabStop = false;
            groupBoxSystemStore.Text = "Store";
            // comboStoreSLoc
            comboStoreSLoc.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            comboStoreSLoc.Location = new Point(6, 19);
            comboStoreSLoc.Name = "comboStoreSLoc";
            comboStoreSLoc.Size = new Size(562, 21);
            comboStoreSLoc.TabIndex = 0;
            comboStoreSLoc.SelectedIndexChanged += new EventHandler(comboStoreSLoc_SelectedIndexChanged);
            // tabPageUserStore
            tabPageUserStore.Controls.Add(groupBoxUserAccount);
            tabPageUserStore.Controls.Add(groupBoxUserCertificates);
            tabPageUserStore.Controls.Add(groupBoxUserStore);
            tabPageUserStore.Location = new Point(4, 22);
            tabPageUserStore.Name = "tabPageUserStore";
            tabPageUserStore.Size = new Size(580, 290);
            tabPageUserStore.TabIndex = 1;
            tabPageUserStore.Text = "User Store";
            // groupBoxUserAccount
            groupBoxUserAccount.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            groupBoxUserAccount.Controls.Add(labelUser);
            groupBoxUserAccount.Controls.Add(buttonUserChange);
            groupBoxUserAccount.Location = new Point(329, 3);
            groupBoxUserAccount.Name = "groupBoxUserAccount";
            groupBoxUserAccount.Size = new Size(248, 46);
            groupBoxUserAccount.TabIndex = 1;
            groupBoxUserAccount.TabStop = false;
            groupBoxUserAccount.Text = "User Account";
            // labelUser
            labelUser.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            labelUser.Location = new Point(6, 22);
            labelUser.Name = "labelUser";
            labelUser.Size = new Size(155, 18);
            labelUser.TabIndex = 0;
            labelUser.Text = "Current User";
            // buttonUserChange
            buttonUserChange.Location = new Point(167, 17);
            buttonUserChange.Name = "buttonUserChange";
            buttonUserChange.Size = new Size(75, 23);
            buttonUserChange.TabIndex = 1;
            buttonUserChange.Text = "Change...";
            buttonUserChange.Click += new EventHandler(buttonUserChange_Click);
            // groupBoxUserCertificates
            groupBoxUserCertificates.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            groupBoxUserCertificates.Controls.Add(listViewUserStore);
            groupBoxUserCertificates.Location = new Point(3, 55);
            groupBoxUserCertificates.Name = "groupBoxUserCertificates";
            groupBoxUserCertificates.Size = new Size(574, 232);
            groupBoxUserCertificates.TabIndex = 2;
            groupBoxUserCertificates.TabStop = false;
            groupBoxUserCertificates.Text = "Certificates";
            // listViewUserStore
            listViewUserStore.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            listViewUserStore.Columns.AddRange(new ColumnHeader[] { columnUserIssuedTo, columnUserIssuedBy, columnUserExpiration, columnUserThumbprint });
            listViewUserStore.FullRowSelect = true;
            listViewUserStore.HideSelection = false;
            listViewUserStore.Location = new Point(6, 19);
            listViewUserStore.MultiSelect = false;
            listViewUserStore.Name = "listViewUserStore";
            listViewUserStore.Size = new Size(562, 207);
            listViewUserStore.TabIndex = 0;
            listViewUserStore.UseCompatibleStateImageBehavior = false;
            listViewUserStore.View = View.Details;
            listViewUserStore.Click += new EventHandler(my_list_view_Click);
            columnUserIssuedTo.Text = "Issued To";
            columnUserIssuedTo.Width = 178;
            columnUserIssuedBy.Text = "Issued By";
            columnUserIssuedBy.Width = 178;
            columnUserExpiration.Text = "Expiration Date";
            columnUserExpiration.Width = 85;
            columnUserThumbprint.Text = "Thumbprint";
            columnUserThumbprint.Width = 120;
            // groupBoxUserStore
            groupBoxUserStore.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            groupBoxUserStore.Controls.Add(comboStores);
            groupBoxUserStore.Location = new Point(3, 3);
            groupBoxUserStore.Name = "groupBoxUserStore";
            groupBoxUserStore.Size = new Size(320, 46);
            groupBoxUserStore.TabIndex = 0;
            groupBoxUserStore.TabStop = false;
            groupBoxUserStore.Text = "Store";
            // comboStores
            comboStores.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            comboStores.Location = new Point(6, 19);
            comboStores.Name = "comboStores";
            comboStores.Size = new Size(308, 21);
            comboStores.TabIndex = 0;
            comboStores.SelectedIndexChanged += new EventHandler(comboStores_SelectedIndexChanged);
            // tabPagePFXFile
            tabPagePFXFile.Controls.Add(groupBoxPFXCertificates);
            tabPagePFXFile.Controls.Add(groupBoxPFXFile);
            tabPagePFXFile.Location = new Point(4, 22);
            tabPagePFXFile.Name = "tabPagePFXFile";
            tabPagePFXFile.Size = new Size(580, 290);
            tabPagePFXFile.TabIndex = 2;
            tabPagePFXFile.Text = "PFX File";
            // groupBoxPFXCertificates
            groupBoxPFXCertificates.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            groupBoxPFXCertificates.Controls.Add(listViewPFXStore);
            groupBoxPFXCertificates.Location = new Point(3, 83);
            groupBoxPFXCertificates.Name = "groupBoxPFXCertificates";
            groupBoxPFXCertificates.Size = new Size(574, 204);
            groupBoxPFXCertificates.TabIndex = 1;
            groupBoxPFXCertificates.TabStop = false;
            groupBoxPFXCertificates.Text = "Certificates";
            // listViewPFXStore
            listViewPFXStore.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            listViewPFXStore.Columns.AddRange(new ColumnHeader[] { columnPFXIssuedTo, columnPFXIssuedBy, columnPFXExpiration, columnPFXThumbprint });
            listViewPFXStore.FullRowSelect = true;
            listViewPFXStore.HideSelection = false;
            listViewPFXStore.Location = new Point(6, 19);
            listViewPFXStore.MultiSelect = false;
            listViewPFXStore.Name = "listViewPFXStore";
            listViewPFXStore.Size = new Size(562, 179);
            listViewPFXStore.TabIndex = 0;
            listViewPFXStore.UseCompatibleStateImageBehavior = false;
            listViewPFXStore.View = View.Details;
            listViewPFXStore.Click += new EventHandler(my_list_view_Click);
            columnPFXIssuedTo.Text = "Issued To";
            columnPFXIssuedTo.Width = 178;
            columnPFXIssuedBy.Text = "Issued By";
            columnPFXIssuedBy.Width = 178;
            columnPFXExpiration.Text = "Expiration Date";
            columnPFXExpiration.Width = 85;
            columnPFXThumbprint.Text = "Thumbprint";
            columnPFXThumbprint.Width = 120;
            // groupBoxPFXFile
            groupBoxPFXFile.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            groupBoxPFXFile.Controls.Add(buttonPFXOpen);
            groupBoxPFXFile.Controls.Add(checkPfxShowPass);
            groupBoxPFXFile.Controls.Add(labelPFXPassword);
            groupBoxPFXFile.Controls.Add(textBoxPFXFile);
            groupBoxPFXFile.Controls.Add(textBoxPassword);
            groupBoxPFXFile.Controls.Add(buttonPFXBrowse);
            groupBoxPFXFile.Controls.Add(labelPFXFile);
            groupBoxPFXFile.Location = new Point(3, 3);
            groupBoxPFXFile.Name = "groupBoxPFXFile";
            groupBoxPFXFile.Size = new Size(574, 74);
            groupBoxPFXFile.TabIndex = 0;
            groupBoxPFXFile.TabStop = false;
            groupBoxPFXFile.Text = "PFX File";
            // buttonPFXOpen
            buttonPFXOpen.Location = new Point(493, 45);
            buttonPFXOpen.Name = "buttonPFXOpen";
            buttonPFXOpen.Size = new Size(75, 23);
            buttonPFXOpen.TabIndex = 6;
            buttonPFXOpen.Text = "Op&en";
            buttonPFXOpen.UseVisualStyleBackColor = true;
            buttonPFXOpen.Click += new EventHandler(buttonOpen_Click);
            // checkPfxShowPass
            checkPfxShowPass.AutoSize = true;
            checkPfxShowPass.Location = new Point(385, 49);
            checkPfxShowPass.Name = "checkPfxShowPass";
            checkPfxShowPass.Size = new Size(102, 17);
            checkPfxShowPass.TabIndex = 5;
            checkPfxShowPass.Text = "S&how Password";
            checkPfxShowPass.UseVisualStyleBackColor = true;
            checkPfxShowPass.CheckedChanged += new EventHandler(CheckBox_CheckedChanged);
            // labelPFXPassword
            labelPFXPassword.Location = new Point(6, 50);
            labelPFXPassword.Name = "labelPFXPassword";
            labelPFXPassword.Size = new Size(120, 13);
            labelPFXPassword.TabIndex = 3;
            labelPFXPassword.Text = "&Password (Optional):";
            // textBoxPFXFile
            textBoxPFXFile.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            textBoxPFXFile.Location = new Point(132, 18);
            textBoxPFXFile.Name = "textBoxPFXFile";
            textBoxPFXFile.Size = new Size(355, 20);
            textBoxPFXFile.TabIndex = 1;
            textBoxPFXFile.TextChanged += new EventHandler(textBoxPFXChanged);
            // textBoxPassword
            textBoxPassword.Location = new Point(132, 47);
            textBoxPassword.Name = "textBoxPassword";
            textBoxPassword.Size = new Size(200, 20);
            textBoxPassword.TabIndex = 4;
            textBoxPassword.UseSystemPasswordChar = true;
            // buttonPFXBrowse
            buttonPFXBrowse.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            buttonPFXBrowse.Location = new Point(493, 16);
            buttonPFXBrowse.Name = "buttonPFXBrowse";
            buttonPFXBrowse.Size = new Size(75, 23);
            buttonPFXBrowse.TabIndex = 2;
            buttonPFXBrowse.Text = "&Browse...";
            buttonPFXBrowse.Click += new EventHandler(buttonBrowse_Click);
            // labelPFXFile
            labelPFXFile.Location = new Point(6, 21);
            labelPFXFile.Name = "labelPFXFile";
            labelPFXFile.Size = new Size(120, 13);
            labelPFXFile.TabIndex = 0;
            labelPFXFile.Text = "PFX &File Location:";
            // tabPagePEM
            tabPagePEM.Controls.Add(groupBoxPEMFile);
            tabPagePEM.Controls.Add(groupBoxPEMKey);
            tabPagePEM.Location = new Point(4, 22);
            tabPagePEM.Name = "tabPagePEM";
            tabPagePEM.Size = new Size(580, 290);
            tabPagePEM.TabIndex = 3;
            tabPagePEM.Text = "PEM";
            // groupBoxPEMFile
            groupBoxPEMFile.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            groupBoxPEMFile.Controls.Add(checkPemShowPass);
            groupBoxPEMFile.Controls.Add(labelPEMPassword);
            groupBoxPEMFile.Controls.Add(textBoxPEMPassword);
            groupBoxPEMFile.Controls.Add(labelPEMFile);
            groupBoxPEMFile.Controls.Add(buttonPEMOpen);
            groupBoxPEMFile.Controls.Add(textBoxPEM);
            groupBoxPEMFile.Controls.Add(buttonPEMBrowse);
            groupBoxPEMFile.Location = new Point(3, 3);
            groupBoxPEMFile.Name = "groupBoxPEMFile";
            groupBoxPEMFile.Size = new Size(574, 74);
            groupBoxPEMFile.TabIndex = 0;
            groupBoxPEMFile.TabStop = false;
            groupBoxPEMFile.Text = "PEM File";
            // checkPemShowPass
            checkPemShowPass.AutoSize = true;
            checkPemShowPass.Location = new Point(385, 49);
            checkPemShowPass.Name = "checkPemShowPass";
            checkPemShowPass.Size = new Size(102, 17);
            checkPemShowPass.TabIndex = 5;
            checkPemShowPass.Text = "S&how Password";
            checkPemShowPass.UseVisualStyleBackColor = true;
            checkPemShowPass.CheckedChanged += new EventHandler(CheckBox_CheckedChanged);
            // labelPEMPassword
            labelPEMPassword.Location = new Point(6, 50);
            labelPEMPassword.Name = "labelPEMPassword";
            labelPEMPassword.Size = new Size(120, 13);
            labelPEMPassword.TabIndex = 3;
            labelPEMPassword.Text = "&Password (Optional):";
            // textBoxPEMPassword
            textBoxPEMPassword.Location = new Point(132, 47);
            textBoxPEMPassword.Name = "textBoxPEMPassword";
            textBoxPEMPassword.Size = new Size(200, 20);
            textBoxPEMPassword.TabIndex = 4;
            textBoxPEMPassword.UseSystemPasswordChar = true;
            // labelPEMFile
            labelPEMFile.Location = new Point(6, 21);
            labelPEMFile.Name = "labelPEMFile";
            labelPEMFile.Size = new Size(120, 13);
            labelPEMFile.TabIndex = 0;
            labelPEMFile.Text = "PEM &File Location:";
            // buttonPEMOpen
            buttonPEMOpen.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            buttonPEMOpen.Location = new Point(493, 45);
            buttonPEMOpen.Name = "buttonPEMOpen";
            buttonPEMOpen.Size = new Size(75, 23);
            buttonPEMOpen.TabIndex = 6;
            buttonPEMOpen.Text = "Op&en";
            buttonPEMOpen.Click += new EventHandler(buttonOpen_Click);
            // textBoxPEM
            textBoxPEM.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            textBoxPEM.Location = new Point(132, 18);
            textBoxPEM.Name = "textBoxPEM";
            textBoxPEM.Size = new Size(355, 20);
            textBoxPEM.TabIndex = 1;
            textBoxPEM.TextChanged += new EventHandler(textBoxPEMChanged);
            // buttonPEMBrowse
            buttonPEMBrowse.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            buttonPEMBrowse.Location = new Point(493, 16);
            buttonPEMBrowse.Name = "buttonPEMBrowse";
            buttonPEMBrowse.Size = new Size(75, 23);
            buttonPEMBrowse.TabIndex = 2;
            buttonPEMBrowse.Text = "&Browse...";
            buttonPEMBrowse.Click += new EventHandler(buttonBrowse_Click);
            // groupBoxPEMKey
            groupBoxPEMKey.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            groupBoxPEMKey.Controls.Add(textBoxPrivateKeyCert);
            groupBoxPEMKey.Location = new Point(3, 83);
            groupBoxPEMKey.Name = "groupBoxPEMKey";
            groupBoxPEMKey.Size = new Size(574, 204);
            groupBoxPEMKey.TabIndex = 1;
            groupBoxPEMKey.TabStop = false;
            groupBoxPEMKey.Text = "PEM-Encoded Key";
            // textBoxPrivateKeyCert
            textBoxPrivateKeyCert.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            textBoxPrivateKeyCert.Font = new Font("Courier New", 8.25f);
            textBoxPrivateKeyCert.Location = new Point(6, 19);
            textBoxPrivateKeyCert.Multiline = true;
            textBoxPrivateKeyCert.Name = "textBoxPrivateKeyCert";
            textBoxPrivateKeyCert.ScrollBars = ScrollBars.Both;
            textBoxPrivateKeyCert.Size = new Size(562, 179);
            textBoxPrivateKeyCert.TabIndex = 0;
            // tabPagePPK
            tabPagePPK.Controls.Add(groupBoxPPKFile);
            tabPagePPK.Controls.Add(groupBoxPPKKey);
            tabPagePPK.Location = new Point(4, 22);
            tabPagePPK.Name = "tabPagePPK";
            tabPagePPK.Size = new Size(580, 290);
            tabPagePPK.TabIndex = 3;
            tabPagePPK.Text = "PPK";
            // groupBoxPPKFile
            groupBoxPPKFile.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            groupBoxPPKFile.Controls.Add(checkPpkShowPass);
            groupBoxPPKFile.Controls.Add(labelPPKPassword);
            groupBoxPPKFile.Controls.Add(textBoxPPKPassword);
            groupBoxPPKFile.Controls.Add(labelPPKFile);
            groupBoxPPKFile.Controls.Add(buttonPPKOpen);
            groupBoxPPKFile.Controls.Add(textBoxPPKPath);
            groupBoxPPKFile.Controls.Add(buttonPPKBrowse);
            groupBoxPPKFile.Location = new Point(3, 3);
            groupBoxPPKFile.Name = "groupBoxPPKFile";
            groupBoxPPKFile.Size = new Size(574, 74);
            groupBoxPPKFile.TabIndex = 0;
            groupBoxPPKFile.TabStop = false;
            groupBoxPPKFile.Text = "PPK File";
            // checkPpkShowPass
            checkPpkShowPass.AutoSize = true;
            checkPpkShowPass.Location = new Point(385, 49);
            checkPpkShowPass.Name = "checkPpkShowPass";
            checkPpkShowPass.Size = new Size(102, 17);
            checkPpkShowPass.TabIndex = 5;
            checkPpkShowPass.Text = "S&how Password";
            checkPpkShowPass.UseVisualStyleBackColor = true;
            checkPpkShowPass.CheckedChanged += new EventHandler(CheckBox_CheckedChanged);
            // labelPPKPassword
            labelPPKPassword.Location = new Point(6, 50);
            labelPPKPassword.Name = "labelPPKPassword";
            labelPPKPassword.Size = new Size(120, 13);
            labelPPKPassword.TabIndex = 3;
            labelPPKPassword.Text = "&Password (Optional):";
            // textBoxPPKPassword
            textBoxPPKPassword.Location = new Point(132, 47);
            textBoxPPKPassword.Name = "textBoxPPKPassword";
            textBoxPPKPassword.Size = new Size(200, 20);
            textBoxPPKPassword.TabIndex = 4;
            textBoxPPKPassword.UseSystemPasswordChar = true;
            // labelPPKFile
            labelPPKFile.Location = new Point(6, 21);
            labelPPKFile.Name = "labelPPKFile";
            labelPPKFile.Size = new Size(120, 13);
            labelPPKFile.TabIndex = 0;
            labelPPKFile.Text = "PPK &File Location:";
            // buttonPPKOpen
            buttonPPKOpen.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            buttonPPKOpen.Location = new Point(493, 45);
            buttonPPKOpen.Name = "buttonPPKOpen";
            buttonPPKOpen.Size = new Size(75, 23);
            buttonPPKOpen.TabIndex = 6;
            buttonPPKOpen.Text = "Op&en";
            buttonPPKOpen.Click += new EventHandler(buttonOpen_Click);
            // textBoxPPKPath
            textBoxPPKPath.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            textBoxPPKPath.Location = new Point(132, 18);
            textBoxPPKPath.Name = "textBoxPPKPath";
            textBoxPPKPath.Size = new Size(355, 20);
            textBoxPPKPath.TabIndex = 1;
            textBoxPPKPath.TextChanged += new EventHandler(textBoxPPKChanged);
            // buttonPPKBrowse
            buttonPPKBrowse.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            buttonPPKBrowse.Location = new Point(493, 16);
            buttonPPKBrowse.Name = "buttonPPKBrowse";
            buttonPPKBrowse.Size = new Size(75, 23);
            buttonPPKBrowse.TabIndex = 2;
            buttonPPKBrowse.Text = "&Browse...";
            buttonPPKBrowse.Click += new EventHandler(buttonBrowse_Click);
            // groupBoxPPKKey
            groupBoxPPKKey.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            groupBoxPPKKey.Controls.Add(textBoxPPKKey);
            groupBoxPPKKey.Location = new Point(3, 83);
            groupBoxPPKKey.Name = "groupBoxPPKKey";
            groupBoxPPKKey.Size = new Size(574, 204);
            groupBoxPPKKey.TabIndex = 1;
            groupBoxPPKKey.TabStop = false;
            groupBoxPPKKey.Text = "PEM-Encoded Key";
            // textBoxPPKKey
            textBoxPPKKey.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            textBoxPPKKey.Font = new Font("Courier New", 8.25f);
            textBoxPPKKey.Location = new Point(6, 19);
            textBoxPPKKey.Multiline = true;
            textBoxPPKKey.Name = "textBoxPPKKey";
            textBoxPPKKey.ScrollBars = ScrollBars.Both;
            textBoxPPKKey.Size = new Size(562, 179);
            textBoxPPKKey.TabIndex = 0;
            // tabPagePublicKey
            tabPagePublicKey.Controls.Add(groupBoxPublicKeyData);
            tabPagePublicKey.Controls.Add(groupBoxPublicKey);
            tabPagePublicKey.Location = new Point(4, 22);
            tabPagePublicKey.Name = "tabPagePublicKey";
            tabPagePublicKey.Size = new Size(580, 290);
            tabPagePublicKey.TabIndex = 4;
            tabPagePublicKey.Text = "Public Key / Certificate";
            // groupBoxPublicKeyData
            groupBoxPublicKeyData.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            groupBoxPublicKeyData.Controls.Add(textBoxPublicKeyData);
            groupBoxPublicKeyData.Location = new Point(3, 55);
            groupBoxPublicKeyData.Name = "groupBoxPublicKeyData";
            groupBoxPublicKeyData.Size = new Size(574, 232);
            groupBoxPublicKeyData.TabIndex = 1;
            groupBoxPublicKeyData.TabStop = false;
            groupBoxPublicKeyData.Text = "Public Key Data";
            // textBoxPublicKeyData
            textBoxPublicKeyData.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            textBoxPublicKeyData.Font = new Font("Courier New", 8.25f, FontStyle.Regular, GraphicsUnit.Point, 0);
            textBoxPublicKeyData.Location = new Point(6, 19);
            textBoxPublicKeyData.Multiline = true;
            textBoxPublicKeyData.Name = "textBoxPublicKeyData";
            textBoxPublicKeyData.ScrollBars = ScrollBars.Both;
            textBoxPublicKeyData.Size = new Size(562, 207);
            textBoxPublicKeyData.TabIndex = 0;
            textBoxPublicKeyData.ModifiedChanged += new EventHandler(textBoxPublicKeyData_ModifiedChanged);
            // groupBoxPublicKey
            groupBoxPublicKey.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            groupBoxPublicKey.Controls.Add(buttonPublicKeyOpen);
            groupBoxPublicKey.Controls.Add(textBoxPublicKey);
            groupBoxPublicKey.Controls.Add(buttonPublicKeyBrowse);
            groupBoxPublicKey.Location = new Point(3, 3);
            groupBoxPublicKey.Name = "groupBoxPublicKey";
            groupBoxPublicKey.Size = new Size(574, 46);
            groupBoxPublicKey.TabIndex = 0;
            groupBoxPublicKey.TabStop = false;
            groupBoxPublicKey.Text = "Public Key";
            // buttonPublicKeyOpen
            buttonPublicKeyOpen.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            buttonPublicKeyOpen.Location = new Point(493, 17);
            buttonPublicKeyOpen.Name = "buttonPublicKeyOpen";
            buttonPublicKeyOpen.Size = new Size(75, 23);
            buttonPublicKeyOpen.TabIndex = 2;
            buttonPublicKeyOpen.Text = "Op&en";
            buttonPublicKeyOpen.Click += new EventHandler(buttonOpen_Click);
            // textBoxPublicKey
            textBoxPublicKey.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            textBoxPublicKey.Location = new Point(6, 19);
            textBoxPublicKey.Name = "textBoxPublicKey";
            textBoxPublicKey.Size = new Size(400, 20);
            textBoxPublicKey.TabIndex = 0;
            // buttonPublicKeyBrowse
            buttonPublicKeyBrowse.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            buttonPublicKeyBrowse.Location = new Point(412, 17);
            buttonPublicKeyBrowse.Name = "buttonPublicKeyBrowse";
            buttonPublicKeyBrowse.Size = new Size(75, 23);
            buttonPublicKeyBrowse.TabIndex = 1;
            buttonPublicKeyBrowse.Text = "&Browse...";
            buttonPublicKeyBrowse.Click += new EventHandler(buttonBrowse_Click);
            // tabPageSSH
            tabPageSSH.Controls.Add(groupBoxSSHPublicKey);
            tabPageSSH.Controls.Add(groupBoxSSHData);
            tabPageSSH.Location = new Point(4, 22);
            tabPageSSH.Name = "tabPageSSH";
            tabPageSSH.Size = new Size(580, 290);
            tabPageSSH.TabIndex = 5;
            tabPageSSH.Text = "SSH Public Key";
            // groupBoxSSHPublicKey
            groupBoxSSHPublicKey.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            groupBoxSSHPublicKey.Controls.Add(buttonSSHOpen);
            groupBoxSSHPublicKey.Controls.Add(textbox_ssh_key_file_);
            groupBoxSSHPublicKey.Controls.Add(buttonSSHBrowse);
            groupBoxSSHPublicKey.Location = new Point(3, 3);
            groupBoxSSHPublicKey.Name = "groupBoxSSHPublicKey";
            groupBoxSSHPublicKey.Size = new Size(574, 46);
            groupBoxSSHPublicKey.TabIndex = 0;
            groupBoxSSHPublicKey.TabStop = false;
            groupBoxSSHPublicKey.Text = "SSH Public Key";
            // buttonSSHOpen
            buttonSSHOpen.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            buttonSSHOpen.Location = new Point(493, 17);
            buttonSSHOpen.Name = "buttonSSHOpen";
            buttonSSHOpen.Size = new Size(75, 23);
            buttonSSHOpen.TabIndex = 2;
            buttonSSHOpen.Text = "Op&en";
            buttonSSHOpen.Click += new EventHandler(buttonOpen_Click);
            // textbox_ssh_key_file_
            textbox_ssh_key_file_.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            textbox_ssh_key_file_.Location = new Point(6, 19);
            textbox_ssh_key_file_.Name = "textbox_ssh_key_file_";
            textbox_ssh_key_file_.Size = new Size(400, 20);
            textbox_ssh_key_file_.TabIndex = 0;
            // buttonSSHBrowse
            buttonSSHBrowse.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            buttonSSHBrowse.Location = new Point(412, 17);
            buttonSSHBrowse.Name = "buttonSSHBrowse";
            buttonSSHBrowse.Size = new Size(75, 23);
            buttonSSHBrowse.TabIndex = 1;
            buttonSSHBrowse.Text = "&Browse...";
            buttonSSHBrowse.Click += new EventHandler(buttonBrowse_Click);
            // groupBoxSSHData
            groupBoxSSHData.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            groupBoxSSHData.Controls.Add(textbox_ssh_public_key_);
            groupBoxSSHData.Location = new Point(3, 55);
            groupBoxSSHData.Name = "groupBoxSSHData";
            groupBoxSSHData.Size = new Size(574, 232);
            groupBoxSSHData.TabIndex = 1;
            groupBoxSSHData.TabStop = false;
            groupBoxSSHData.Text = "SSH Public Key Data";
            // textbox_ssh_public_key_
            textbox_ssh_public_key_.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            textbox_ssh_public_key_.Font = new Font("Courier New", 8.25f, FontStyle.Regular, GraphicsUnit.Point, 0);
            textbox_ssh_public_key_.Location = new Point(6, 19);
            textbox_ssh_public_key_.Multiline = true;
            textbox_ssh_public_key_.Name = "textbox_ssh_public_key_";
            textbox_ssh_public_key_.ScrollBars = ScrollBars.Both;
            textbox_ssh_public_key_.Size = new Size(562, 207);
            textbox_ssh_public_key_.TabIndex = 0;
            textbox_ssh_public_key_.ModifiedChanged += new EventHandler(textBoxSSHPublicKey_ModifiedChanged);
            // tabPageKeyFile
            tabPageKeyFile.Controls.Add(groupBoxKeyFile);
            tabPageKeyFile.Controls.Add(groupBoxKeyData);
            tabPageKeyFile.Location = new Point(4, 22);
            tabPageKeyFile.Name = "tabPageKeyFile";
            tabPageKeyFile.Size = new Size(580, 290);
            tabPageKeyFile.TabIndex = 6;
            tabPageKeyFile.Text = "Key File";
            // groupBoxKeyFile
            groupBoxKeyFile.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            groupBoxKeyFile.Controls.Add(checkKeyFileShowPass);
            groupBoxKeyFile.Controls.Add(labelKeyFileInfo);
            groupBoxKeyFile.Controls.Add(labelKeyFilePassword);
            groupBoxKeyFile.Controls.Add(textboxKeyFilePassword);
            groupBoxKeyFile.Controls.Add(labelKeyFilePath);
            groupBoxKeyFile.Controls.Add(buttonKeyFileOpen);
            groupBoxKeyFile.Controls.Add(textboxKeyFilePath);
            groupBoxKeyFile.Controls.Add(buttonKeyFileBrowse);
            groupBoxKeyFile.Location = new Point(3, 3);
            groupBoxKeyFile.Name = "groupBoxKeyFile";
            groupBoxKeyFile.Size = new Size(574, 105);
            groupBoxKeyFile.TabIndex = 0;
            groupBoxKeyFile.TabStop = false;
            groupBoxKeyFile.Text = "Key File";
            // checkKeyFileShowPass
            checkKeyFileShowPass.AutoSize = true;
            checkKeyFileShowPass.Location = new Point(385, 79);
            checkKeyFileShowPass.Name = "checkKeyFileShowPass";
            checkKeyFileShowPass.Size = new Size(102, 17);
            checkKeyFileShowPass.TabIndex = 3;
            checkKeyFileShowPass.Text = "S&how Password";
            checkKeyFileShowPass.UseVisualStyleBackColor = true;
            checkKeyFileShowPass.CheckedChanged += new EventHandler(CheckBox_CheckedChanged);
            // labelKeyFileInfo
            labelKeyFileInfo.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            labelKeyFileInfo.ForeColor = SystemColors.ControlText;
            labelKeyFileInfo.Location = new Point(6, 16);
            labelKeyFileInfo.Name = "labelKeyFileInfo";
            labelKeyFileInfo.Size = new Size(562, 26);
            labelKeyFileInfo.TabIndex = 6;
            labelKeyFileInfo.Text = "Use the Browse button below to select a private key file. Key files of all standard formats are supported including: PFX, PPK, OpenSSH, PEM, etc. After selecting a file enter the password (if any) and press Open to load the key.";
            // labelKeyFilePassword
            labelKeyFilePassword.Location = new Point(6, 80);
            labelKeyFilePassword.Name = "labelKeyFilePassword";
            labelKeyFilePassword.Size = new Size(120, 13);
            labelKeyFilePassword.TabIndex = 3;
            labelKeyFilePassword.Text = "&Password (Optional):";
            // textboxKeyFilePassword
            textboxKeyFilePassword.Location = new Point(132, 77);
            textboxKeyFilePassword.Name = "textboxKeyFilePassword";
            textboxKeyFilePassword.Size = new Size(200, 20);
            textboxKeyFilePassword.TabIndex = 2;
            textboxKeyFilePassword.UseSystemPasswordChar = true;
            // labelKeyFilePath
            labelKeyFilePath.Location = new Point(6, 51);
            labelKeyFilePath.Name = "labelKeyFilePath";
            labelKeyFilePath.Size = new Size(120, 13);
            labelKeyFilePath.TabIndex = 0;
            labelKeyFilePath.Text = "&File Location:";
            // buttonKeyFileOpen
            buttonKeyFileOpen.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            buttonKeyFileOpen.Location = new Point(493, 75);
            buttonKeyFileOpen.Name = "buttonKeyFileOpen";
            buttonKeyFileOpen.Size = new Size(75, 23);
            buttonKeyFileOpen.TabIndex = 4;
            buttonKeyFileOpen.Text = "Op&en";
            buttonKeyFileOpen.Click += new EventHandler(buttonOpen_Click);
            // textboxKeyFilePath
            textboxKeyFilePath.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            textboxKeyFilePath.Location = new Point(132, 48);
            textboxKeyFilePath.Name = "textboxKeyFilePath";
            textboxKeyFilePath.Size = new Size(355, 20);
            textboxKeyFilePath.TabIndex = 0;
            textboxKeyFilePath.TextChanged += new EventHandler(textBoxKeyFilePathChanged);
            // buttonKeyFileBrowse
            buttonKeyFileBrowse.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            buttonKeyFileBrowse.Location = new Point(493, 46);
            buttonKeyFileBrowse.Name = "buttonKeyFileBrowse";
            buttonKeyFileBrowse.Size = new Size(75, 23);
            buttonKeyFileBrowse.TabIndex = 1;
            buttonKeyFileBrowse.Text = "&Browse...";
            buttonKeyFileBrowse.Click += new EventHandler(buttonBrowse_Click);
            // groupBoxKeyData
            groupBoxKeyData.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            groupBoxKeyData.Controls.Add(labelKeyFormat);
            groupBoxKeyData.Controls.Add(textBoxKeyFileKeyType);
            groupBoxKeyData.Controls.Add(textBoxKeyFileData);
            groupBoxKeyData.Location = new Point(3, 114);
            groupBoxKeyData.Name = "groupBoxKeyData";
            groupBoxKeyData.Size = new Size(574, 173);
            groupBoxKeyData.TabIndex = 1;
            groupBoxKeyData.TabStop = false;
            groupBoxKeyData.Text = "Key Data";
            // labelKeyFormat
            labelKeyFormat.Location = new Point(6, 16);
            labelKeyFormat.Name = "labelKeyFormat";
            labelKeyFormat.Size = new Size(120, 13);
            labelKeyFormat.TabIndex = 1;
            labelKeyFormat.Text = "Key Format :";
            // textBoxKeyFileKeyType
            textBoxKeyFileKeyType.Location = new Point(132, 13);
            textBoxKeyFileKeyType.Name = "textBoxKeyFileKeyType";
            textBoxKeyFileKeyType.ReadOnly = true;
            textBoxKeyFileKeyType.Size = new Size(200, 20);
            textBoxKeyFileKeyType.TabIndex = 2;
            // textBoxKeyFileData
            textBoxKeyFileData.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            textBoxKeyFileData.Font = new Font("Courier New", 8.25f);
            textBoxKeyFileData.Location = new Point(6, 39);
            textBoxKeyFileData.Multiline = true;
            textBoxKeyFileData.Name = "textBoxKeyFileData";
            textBoxKeyFileData.ScrollBars = ScrollBars.Both;
            textBoxKeyFileData.Size = new Size(562, 128);
            textBoxKeyFileData.TabIndex = 4;
            // tabPagePKCS11
            tabPagePKCS11.Controls.Add(groupBoxSecurityKey);
            tabPagePKCS11.Controls.Add(groupBoxSecurityKeyData);
            tabPagePKCS11.Location = new Point(4, 22);
            tabPagePKCS11.Name = "tabPagePKCS11";
            tabPagePKCS11.Size = new Size(580, 290);
            tabPagePKCS11.TabIndex = 6;
            tabPagePKCS11.Text = "Security Key";
            // groupBoxSecurityKey
            groupBoxSecurityKey.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            groupBoxSecurityKey.Controls.Add(labelDllPath);
            groupBoxSecurityKey.Controls.Add(textBoxDllPath);
            groupBoxSecurityKey.Controls.Add(buttonPKCS11DllBrowse);
            groupBoxSecurityKey.Controls.Add(labelSlots);
            groupBoxSecurityKey.Controls.Add(comboSlots);
            groupBoxSecurityKey.Controls.Add(labelPKCS11Pin);
            groupBoxSecurityKey.Controls.Add(textBoxPKCS11Password);
            groupBoxSecurityKey.Controls.Add(buttonPKCS11Open);
            groupBoxSecurityKey.Location = new Point(3, 3);
            groupBoxSecurityKey.Name = "groupBoxSecurityKey";
            groupBoxSecurityKey.Size = new Size(574, 105);
            groupBoxSecurityKey.TabIndex = 0;
            groupBoxSecurityKey.TabStop = false;
            groupBoxSecurityKey.Text = "Security Key";
            // labelDllPath
            labelDllPath.Location = new Point(6, 21);
            labelDllPath.Name = "labelDllPath";
            labelDllPath.Size = new Size(130, 13);
            labelDllPath.TabIndex = 0;
            labelDllPath.Text = "PKCS#11 &Library:";
            // textBoxDllPath
            textBoxDllPath.Location = new Point(140, 18);
            textBoxDllPath.Name = "textBoxDllPath";
            textBoxDllPath.Size = new Size(347, 20);
            textBoxDllPath.TabIndex = 1;
            textBoxDllPath.TextChanged += new EventHandler(textBoxDllPath_Changed);
            // buttonPKCS11DllBrowse
            buttonPKCS11DllBrowse.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            buttonPKCS11DllBrowse.Location = new Point(493, 16);
            buttonPKCS11DllBrowse.Name = "buttonPKCS11DllBrowse";
            buttonPKCS11DllBrowse.Size = new Size(75, 23);
            buttonPKCS11DllBrowse.TabIndex = 2;
            buttonPKCS11DllBrowse.Text = "&Browse...";
            buttonPKCS11DllBrowse.Click += new EventHandler(buttonBrowse_Click);
            // labelSlots
            labelSlots.Location = new Point(6, 51);
            labelSlots.Name = "labelSlots";
            labelSlots.Size = new Size(130, 13);
            labelSlots.TabIndex = 0;
            labelSlots.Text = "Security Key (PKCS #11)";
            // comboSlots
            comboSlots.Location = new Point(140, 48);
            comboSlots.Name = "comboSlots";
            comboSlots.Size = new Size(347, 20);
            comboSlots.TabIndex = 1;
            comboSlots.DropDownStyle = ComboBoxStyle.DropDownList;
            comboSlots.Items.Add("(No security key found)");
            comboSlots.SelectedIndex = 0;
            comboSlots.Enabled = false;
            // labelPKCS11Pin
            labelPKCS11Pin.Location = new Point(6, 81);
            labelPKCS11Pin.Name = "labelPKCS11Pin";
            labelPKCS11Pin.Size = new Size(130, 13);
            labelPKCS11Pin.TabIndex = 0;
            labelPKCS11Pin.Text = "&PIN:";
            // textBoxPKCS11Password
            textBoxPKCS11Password.Location = new Point(140, 78);
            textBoxPKCS11Password.Name = "textBoxPKCS11Password";
            textBoxPKCS11Password.Size = new Size(347, 20);
            textBoxPKCS11Password.UseSystemPasswordChar = true;
            textBoxPKCS11Password.TabIndex = 1;
            textBoxPKCS11Password.Enabled = false;
            // buttonPKCS11Open
            buttonPKCS11Open.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            buttonPKCS11Open.Location = new Point(493, 76);
            buttonPKCS11Open.Name = "bBrowsePKCS11Lib";
            buttonPKCS11Open.Size = new Size(75, 23);
            buttonPKCS11Open.TabIndex = 2;
            buttonPKCS11Open.Text = "&Open";
            buttonPKCS11Open.Enabled = false;
            buttonPKCS11Open.Click += new EventHandler(buttonPKCS11Open_Click);
            // groupBoxSecurityKeyData
            groupBoxSecurityKeyData.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            groupBoxSecurityKeyData.Controls.Add(listViewPKCS11Store);
            groupBoxSecurityKeyData.Location = new Point(3, 110);
            groupBoxSecurityKeyData.Name = "gbSecurityKeyData";
            groupBoxSecurityKeyData.Size = new Size(574, 184);
            groupBoxSecurityKeyData.TabIndex = 1;
            groupBoxSecurityKeyData.TabStop = false;
            groupBoxSecurityKeyData.Text = "Certificates";
            // listViewPKCS11Store
            listViewPKCS11Store.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            listViewPKCS11Store.Columns.AddRange(new ColumnHeader[] { columnPKCS11IssuedTo, columnPKCS11IssuedBy, columnPKCS11Expiration, columnPKCS11Thumbprint });
            listViewPKCS11Store.FullRowSelect = true;
            listViewPKCS11Store.HideSelection = false;
            listViewPKCS11Store.Location = new Point(6, 19);
            listViewPKCS11Store.MultiSelect = false;
            listViewPKCS11Store.Name = "listViewPKCS11Store";
            listViewPKCS11Store.Size = new Size(562, 156);
            listViewPKCS11Store.TabIndex = 0;
            listViewPKCS11Store.UseCompatibleStateImageBehavior = false;
            listViewPKCS11Store.View = View.Details;
            listViewPKCS11Store.Click += new EventHandler(my_list_view_Click);
            columnPKCS11IssuedTo.Text = "Issued To";
            columnPKCS11IssuedTo.Width = 178;
            columnPKCS11IssuedBy.Text = "Issued By";
            columnPKCS11IssuedBy.Width = 178;
            columnPKCS11Expiration.Text = "Expiration Date";
            columnPKCS11Expiration.Width = 85;
            columnPKCS11Thumbprint.Text = "Thumbprint";
            columnPKCS11Thumbprint.Width = 120;
            // PrivateKeySelectorForm
            AcceptButton = buttonOK;
            CancelButton = buttonCancel;
            ClientSize = new Size(612, 369);
            this.Controls.Add(tabControl1);
            this.Controls.Add(buttonOK);
            this.Controls.Add(buttonClear);
            this.Controls.Add(buttonCancel);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            this.Name = "PublicKeySelectorForm";
            StartPosition = FormStartPosition.CenterParent;
            this.Text = "Select a Public Key or Certificate";
            tabControl1.ResumeLayout(false);
            tabPageSystemStore.ResumeLayout(false);
            groupBoxSystemCertificates.ResumeLayout(false);
            groupBoxSystemStore.ResumeLayout(false);
            tabPageUserStore.ResumeLayout(false);
            groupBoxUserAccount.ResumeLayout(false);
            groupBoxUserCertificates.ResumeLayout(false);
            groupBoxUserStore.ResumeLayout(false);
            tabPagePFXFile.ResumeLayout(false);
            groupBoxPFXCertificates.ResumeLayout(false);
            groupBoxPFXFile.ResumeLayout(false);
            groupBoxPFXFile.PerformLayout();
            tabPagePEM.ResumeLayout(false);
            groupBoxPEMFile.ResumeLayout(false);
            groupBoxPEMFile.PerformLayout();
            groupBoxPEMKey.ResumeLayout(false);
            groupBoxPEMKey.PerformLayout();
            tabPagePPK.ResumeLayout(false);
            groupBoxPPKFile.ResumeLayout(false);
            groupBoxPPKFile.PerformLayout();
            groupBoxPPKKey.ResumeLayout(false);
            groupBoxPPKKey.PerformLayout();
            tabPagePublicKey.ResumeLayout(false);
            groupBoxPublicKeyData.ResumeLayout(false);
            groupBoxPublicKeyData.PerformLayout();
            groupBoxPublicKey.ResumeLayout(false);
            groupBoxPublicKey.PerformLayout();
            tabPageSSH.ResumeLayout(false);
            groupBoxSSHPublicKey.ResumeLayout(false);
            groupBoxSSHPublicKey.PerformLayout();
            groupBoxSSHData.ResumeLayout(false);
            groupBoxSSHData.PerformLayout();
            tabPageKeyFile.ResumeLayout(false);
            groupBoxKeyFile.ResumeLayout(false);
            groupBoxKeyFile.PerformLayout();
            groupBoxKeyData.ResumeLayout(false);
            groupBoxKeyData.PerformLayout();
            tabPagePKCS11.ResumeLayout(false);
            groupBoxSecurityKey.ResumeLayout(false);
            groupBoxSecurityKey.PerformLayout();
            groupBoxSecurityKeyData.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        /// <summary>
        /// Resets the selection on every tab. Assigning the path boxes raises their TextChanged
        /// handlers, which clear passwords, key text and the PFX list. All tab Tags are then
        /// nulled, including tabs whose controls are not touched here.
        /// </summary>
        private void buttonClear_Click(object sender, EventArgs e) {
            listViewCertificates.SelectedItems.Clear();
            listViewUserStore.SelectedItems.Clear();
            listViewPFXStore.SelectedItems.Clear();

            // With the paths now empty, File.Exists fails in UpdateFormControlStates, so OK and
            // Clear end up disabled unless something else supplies a key.
            textBoxPFXFile.Text = textBoxPEM.Text = textBoxPPKPath.Text = textboxKeyFilePath.Text = "";

            for (int i = 0; i < tabControl1.TabCount; i++)
                tabControl1.TabPages[i].Tag = null;

            // qkey_ becomes null here because every Tag was just cleared.
            UpdateFormControlStates();
        }

        /// <summary>
        /// OK can be enabled only because a file exists, before anything is loaded. In that case
        /// this handler first runs the current tab's Open so the key is loaded, and then decides
        /// whether the dialog may close.
        /// </summary>
        private void buttonOK_Click(object sender, EventArgs e) {
            // A key is already loaded on the selected tab, so it is accepted as is.
            if (qkey_ == null) {
                // Each branch calls the shared Open handler with that tab's Open button as the
                // sender, which is how buttonOpen_Click picks the loader.
                if (tabControl1.SelectedTab == tabPagePEM)
                    buttonOpen_Click(buttonPEMOpen, null);
                else if (tabControl1.SelectedTab == tabPagePPK)
                    buttonOpen_Click(buttonPPKOpen, null);
                else if (tabControl1.SelectedTab == tabPagePFXFile)
                    buttonOpen_Click(buttonPFXOpen, null);
                else if (tabControl1.SelectedTab == tabPagePublicKey)
                    buttonOpen_Click(buttonPublicKeyOpen, null);
                else if (tabControl1.SelectedTab == tabPageSSH)
                    buttonOpen_Click(buttonSSHOpen, null);
                else if (tabControl1.SelectedTab == tabPageKeyFile)
                    buttonOpen_Click(buttonKeyFileOpen, null);
                else if (tabControl1.SelectedTab == tabPagePKCS11) {
                    // No PKCS11 key selected so don't exit the dialog
                    DialogResult = DialogResult.None;
                    // A security key needs an explicit certificate pick from the list, so nothing
                    // is opened implicitly.
                    return;
                }
            }

            // If the implicit open above failed, its handler already showed the error and the
            // dialog stays open.
            DialogResult = qkey_ != null ? DialogResult.OK : DialogResult.None;
        }

        /// <summary>
        /// Refreshes the newly selected tab and recomputes OK and Clear. For the store tabs the
        /// store names are enumerated again each time the tab is shown. Selecting the first store
        /// raises the combo's SelectedIndexChanged, which refills the certificate list before
        /// load_list looks for the tab's saved certificate.
        /// </summary>
        private void tabControl1_SelectedIndexChanged(object sender, EventArgs e) {
            // Skips work inside the designer, where there is no certificate manager to query.
            if (this.DesignMode)
                return;

            // The system store tab uses store usage 1, the same value as USAGE_SYSTEM_STORE.
            if (tabControl1.SelectedTab == tabPageSystemStore)
            {
                // Display the list of stores found in the StoreList property
                load_stores(1, comboStoreSLoc);

                // Select the certificate of this tab
                load_list(listViewCertificates, tabPageSystemStore.Tag as MQT);
            }
            else if (tabControl1.SelectedTab == tabPageUserStore)
            {
                // Update the current user string
                load_user_string();

                // Select the certificate of this tab
                load_list(listViewUserStore, tabPageUserStore.Tag as MQT);
            }
            else if (tabControl1.SelectedTab == tabPagePFXFile)
            {
                // The PFX list is not reloaded here; only the previously chosen certificate is
                // selected again.
                load_list(listViewPFXStore, tabPagePFXFile.Tag as MQT);
            }
            // Runs for every tab, so qkey_ always follows the Tag of whichever tab is now
            // selected.
            UpdateFormControlStates();
        }

        /// <summary>
        /// Certificate chain events are not used by this form.
        /// </summary>
        void IMCertEnumList.FireCertChain(byte[] bytes, string subject, string issuer, string validfrom, int position, int count) { }

        /// <summary>
        /// Called once per certificate during EnumerateCertificates. This is the only code here
        /// that adds to certs_. Usage, Store and Password are read from mcm_ at callback time, so
        /// they must be configured before enumeration starts.
        /// </summary>
        void IMCertEnumList.FireCertList(byte[] bytes, string subject, string issuer, string thumbprint, bool haspvtkey)
        {
            // The non-short-circuit | on two bools gives the same result as ||: keep all
            // certificates unless private-key-only mode is on, in which case keep only those with
            // a private key.
            if (!simpler_private_keys_ | haspvtkey) // add all certs to collection, or (if simple key list) private key certs only
            {
                // PKCS11 keys carry the certificate itself as their store
                if (mcm_.Usage == USAGE_PKCS11) {
                    // The raw certificate bytes are passed both as the store and as the
                    // certificate.
                    certs_.Add(new DisplayCert(mcm_.Usage, bytes, mcm_.Password, bytes));
                }
                else {
                    // Captures the store that was selected when enumeration started, so each
                    // DisplayCert can later rebuild its MQT.
                    certs_.Add(new DisplayCert(mcm_.Usage, mcm_.Store, mcm_.Password, bytes));
                }
            }
        }

        /// <summary>
        /// Key list events are not used.
        /// </summary>
        void IMCertEnumList.FireKeyList(string key, int keylength, string storename, int keytype) { }

        /// <summary>
        /// Errors raised during enumeration are ignored here; failures that matter surface as
        /// exceptions from the calls instead.
        /// </summary>
        void IMCertEnumList.FireError(int errorcode, string description) { }

        /// <summary>
        /// Collected during ListStores or ListSystemStores and drained into a combo box by
        /// load_stores.
        /// </summary>
        void IMCertEnumList.FireStoreList(string storename) {
            store_list_.Add(storename);
        }

        /// <summary>
        /// Log events are discarded.
        /// </summary>
        void IMCertEnumList.FireLog(int logLevel, string message, string logType) { }

        /// <summary>
        /// Returns qkey_ as it stood after the last UpdateFormControlStates call.
        /// </summary>
        protected MQT SelectedKey {
            get {
                return qkey_;
            }
            // Works in two passes. First it selects the tab matching value.Usage and refreshes
            // that tab, so the store lists are repopulated. Then it loads the value into that
            // tab's controls, so load_list can find a matching item in the fresh list.
            set {
                try
                {
                    // Usages with no case, such as USAGE_KEY_FILE, leave the current tab selected
                    // and load nothing in the second pass.
                    if (value != null)
                    {
                        switch (value.Usage) {
                            case USAGE_USER_STORE:
                                tabControl1.SelectedTab = tabPageUserStore;
                                break;
                            case USAGE_SYSTEM_STORE:
                                tabControl1.SelectedTab = tabPageSystemStore;
                                break;
                            case USAGE_PFX_FILE:
                                tabControl1.SelectedTab = tabPagePFXFile;
                                break;
                            case USAGE_PEM_KEY_FILE:
                                tabControl1.SelectedTab = tabPagePEM;
                                break;
                            case USAGE_PPK_FILE:
                                tabControl1.SelectedTab = tabPagePPK;
                                break;
                            case USAGE_PUBLIC_KEY_FILE:
                            case USAGE_PUBLIC_KEY_BLOB:
                                tabControl1.SelectedTab = tabPagePublicKey;
                                break;
                            case USAGE_SSH_PUBLIC_KEY_BLOB:
                            case USAGE_SSH_PUBLIC_KEY_FILE:
                                tabControl1.SelectedTab = tabPageSSH;
                                break;
                            case USAGE_PKCS11:
                                tabControl1.SelectedTab = tabPagePKCS11;
                                break;
                        }
                    }
                    else {
                        // A null key falls back to the system store tab.
                        tabControl1.SelectedTab = tabPageSystemStore;
                    }

                    // Reload the text boxes and lists
                    tabControl1_SelectedIndexChanged(null, null);
                    // The Key File tab has no case here, so a key from that tab cannot be restored
                    // through this setter.
                    if (value != null)
                    {
                        switch (value.Usage) {
                            case USAGE_USER_STORE:
                                // load_list selects the item whose issuer and serial number match,
                                // or keeps the given MQT as the tab's key if none matches.
                                load_list(listViewUserStore, value);
                                break;
                            case USAGE_SYSTEM_STORE:
                                load_list(listViewCertificates, value);
                                break;
                            case USAGE_PFX_FILE:
                                // Reopens the PFX with the stored path and password and lists its
                                // certificates again.
                                LoadPFXCertificate(value);
                                break;
                            case USAGE_PEM_KEY_FILE:
                                LoadPEMKeyFile(value);
                                break;
                            case USAGE_PPK_FILE:
                                LoadPPKKeyFile(value);
                                break;
                            case USAGE_PUBLIC_KEY_FILE:
                            case USAGE_PUBLIC_KEY_BLOB:
                                LoadPublicKey(value);
                                break;
                            case USAGE_SSH_PUBLIC_KEY_BLOB:
                            case USAGE_SSH_PUBLIC_KEY_FILE:
                                LoadSSHPublicKey(value);
                                break;
                            case USAGE_PKCS11:
                                // Reopens the token and selects the certificate by thumbprint;
                                // LoadPKCS11 shows its own failures.
                                LoadPKCS11(value);
                                break;
                        }
                    }
                }
                catch (System.Exception ex)
                {
                    // Any failure while restoring is reported, and the dialog stays on whatever
                    // tab was reached.
                    System.Windows.Forms.MessageBox.Show(this, ex.Message, "Error Reloading Certificate",
                      System.Windows.Forms.MessageBoxButtons.OK,
                      System.Windows.Forms.MessageBoxIcon.Error);
                }
            }
        }

        // Show the current user and load the user stores
        private void load_user_string() {
            // Shows the account of the running process, not the credentials saved in
            // system_user_store_. For a domain D and user U the label reads "D\U".
            string domain = System.Environment.UserDomainName;
            string user = System.Environment.UserName;
            // Without a domain name only the user name is shown.
            if (domain.Length > 0) {
                labelUser.Text = domain + @"\" + user;
            }
            else {
                labelUser.Text = user;
            }

            // Store usage 0 matches USAGE_USER_STORE.
            load_stores(0, comboStores);
        }

        // Store load method
        private void load_stores(int storeUsage, ComboBox store) {
            // Store names come back through FireStoreList, so the shared list is cleared first to
            // keep names from an earlier listing out.
            store_list_.Clear();
            store.Items.Clear();
            // Sets the usage before listing so that mcm_ lists the right kind of store.
            mcm_.Usage = storeUsage;

            // Only 0 and 1 trigger a listing; any other value leaves the combo empty.
            switch (storeUsage) {
                case 0:
                    ListUserStores();
                    break;
                case 1:
                    ListSystemStores();
                    break;
            }

            // Add the items to the combo-box
            foreach (string storelocComb in store_list_) {
                // Names are shown in the order the callbacks delivered them.
                store.Items.Add(storelocComb);
            }

            // Selecting the first store raises SelectedIndexChanged, which configures mcm_ for
            // that store and refills the certificate list.
            if (store.Items.Count > 0) {
                store.SelectedIndex = 0;
            }
            // Cleared again so store names do not remain in memory until the next listing.
            store_list_.Clear();
        }

        /// <summary>
        /// Points mcm_ at one certificate source. The store name or file path is stored as bytes,
        /// because DisplayCert and MQT carry the store as bytes.
        /// </summary>
        private void configure_cert_store(int usage, string store, string password)
        {
            mcm_.Usage = usage;
            mcm_.Password = password;
            mcm_.Store = EncodingUtil.StringToBytes(store);
        }

        /// <summary>
        /// User stores are opened without a password.
        /// </summary>
        private void comboStores_SelectedIndexChanged(object sender, EventArgs e) {
            configure_cert_store(0, (string)((ComboBox)sender).SelectedItem, "");

            // update certificate list
            update_cert_list(listViewUserStore);
        }

        /// <summary>
        /// System stores are opened without a password.
        /// </summary>
        private void comboStoreSLoc_SelectedIndexChanged(object sender, EventArgs e) {
            configure_cert_store(1, (string)((ComboBox)sender).SelectedItem, "");

            // update certificate list
            update_cert_list(listViewCertificates);
        }

        // List View methods

        // Populate the Certificate List
        private void update_cert_list(ListView display) {
            // Clear out the certificate list
            display.Items.Clear();
            // display.Focus keeps the list's selection highlight visible, together with
            // HideSelection being false.
            display.Focus();
            // certs_ is emptied before enumeration so only this listing's certificates are shown.
            certs_.Clear();

            // Enumerate the certificates found based on the usage settings and selections made
            EnumerateCertificates();

            // Populate the listview
            foreach (DisplayCert cert in certs_) {
                // single_cert_only_ limits only the PFX list to its first certificate.
                if (single_cert_only_ && display == listViewPFXStore && display.Items.Count > 0) {
                    break;
                }

                ListViewItem item = new ListViewItem();
                // A certificate whose expiry text fails to parse is skipped silently, and the
                // remaining items are still added.
                try {
                    if (reverse_names_) {
                        item.Text = ReverseDistinguishedName(cert.Subject);
                        item.SubItems.Add(ReverseDistinguishedName(cert.Issuer));
                    }
                    else {
                        item.Text = cert.Subject;
                        item.SubItems.Add(cert.Issuer);
                    }

                    // The date needs to be converted from a String to a formatted date
                    item.SubItems.Add(ConvertCertificateDateTime(cert.NotAfter));
                    item.SubItems.Add(cert.Thumbprint);

                    // The DisplayCert is kept on the item so my_list_view_Click and load_list can
                    // rebuild its MQT.
                    item.Tag = cert;
                    display.Items.Add(item);
                }
                catch (System.Exception) {}
            }
            // Cleared afterwards so the enumerated certificate bytes are not kept after the list
            // is built.
            certs_.Clear();
        }

        // Reverse the order of the parts of a distinguished name
        private string ReverseDistinguishedName(string name) {
            // Splits the name at commas that are neither inside double quotes nor escaped by a
            // backslash, then joins the parts in reverse with ", ". For example, 'CN=Test, O="A,
            // B", C=US' becomes 'C=US, O="A, B", CN=Test'. An empty name gives "".
            string result = "";
            List<string> parts = new List<string>();
            while (name.Length > 0) {
                // Each outer pass scans from the start of what is left and cuts off one part.
                bool in_quotes = false;
                bool split = false;
                int pos = 0;
                while (pos < name.Length) {
                    char ch = name[pos];
                    // The character after a backslash is skipped, so an escaped comma or quote
                    // never splits or toggles quoting.
                    if (ch == '\\') {
                        // Skip the escaped character
                        pos++;
                    }
                    else if (in_quotes) {
                        // Inside quotes, only a closing quote matters; commas are kept as part of
                        // the value.
                        if (ch == '"') {
                            in_quotes = false;
                        }
                    }
                    else if (ch == '"') {
                        in_quotes = true;
                    }
                    else if (ch == ',') {
                        split = true;
                        // The part keeps any spaces that sat before the comma; only the spaces
                        // after it are trimmed below.
                        parts.Add(name.Substring(0, pos));
                        // With a trailing comma the remainder is empty, so the outer loop ends
                        // without adding an empty part.
                        name = name.Substring(pos + 1).TrimStart();
                        break;
                    }
                    pos++;
                }

                // No comma was found, so the rest of the string is the last part.
                if (!split) {
                    parts.Add(name);
                    name = "";
                }
            }

            // Iterates backwards so the last part comes first.
            for (int i = parts.Count - 1; i >= 0; i--) {
                if (result.Length > 0)
                    result += ", ";
                result += parts[i];
            }
            return result;
        }

        // This one is shared by all lists
        private void my_list_view_Click(object sender, EventArgs e) {
            // Maps the clicked list to its tab. LoadPKCS11 also calls this directly, with
            // EventArgs set to null, after selecting an item in code.
            System.Windows.Forms.ListView current_list = sender as System.Windows.Forms.ListView;
            System.Windows.Forms.TabPage current_tabpage = null;
            if (current_list == listViewCertificates) current_tabpage = tabPageSystemStore;
            if (current_list == listViewUserStore) current_tabpage = tabPageUserStore;
            if (current_list == listViewPFXStore) current_tabpage = tabPagePFXFile;
            if (current_list == listViewPKCS11Store) current_tabpage = tabPagePKCS11;

            // The tab's key is cleared before selecting, so a failed selection leaves the tab with
            // no key and OK disabled.
            current_tabpage.Tag = null;

            try {
                if (current_list != null && current_list.SelectedItems.Count > 0) {
                    // Only items built by update_cert_list or buttonPKCS11Open_Click carry a
                    // DisplayCert Tag.
                    if (current_list.SelectedItems[0].Tag is DisplayCert) {
                        MQT certificate_mqt = ((DisplayCert)current_list.SelectedItems[0].Tag).GetMqt();
                        // Tells mcm_ which certificate is selected before the tab records it; if
                        // that call throws, the Tag stays null.
                        mcm_.SelectCertificate(certificate_mqt);
                        current_tabpage.Tag = certificate_mqt;
                    }
                }
            }
            catch (System.Exception eX) {
                System.Windows.Forms.MessageBox.Show(this, eX.Message, "Error Loading Certificate",
                    System.Windows.Forms.MessageBoxButtons.OK,
                    System.Windows.Forms.MessageBoxIcon.Error);
            }

            // Runs even after an error so OK and Clear reflect the cleared Tag.
            UpdateFormControlStates();
        }

        /// <summary>
        /// Select the given certificate in the list and store it in the tab of the list.
        /// </summary>
        private void load_list(ListView list_display, MQT certMQT) {
            // Clear the currently selected items
            list_display.SelectedItems.Clear();
            // Handles the system, user and PFX lists only; the tab is chosen by comparing the list
            // instance.
            list_display.Focus();
            TabPage tabpage = null;
            if (list_display == listViewCertificates) tabpage = tabPageSystemStore;
            if (list_display == listViewUserStore) tabpage = tabPageUserStore;
            if (list_display == listViewPFXStore) tabpage = tabPagePFXFile;
            // The given MQT is stored up front, so the tab still has a key even if no list item
            // matches it.
            tabpage.Tag = certMQT;

            if (certMQT == null) {
                // A null key clears the selection, leaving the tab with no key.
                list_display.SelectedIndices.Clear();
                UpdateFormControlStates();
            }
            else {
                foreach (ListViewItem cert_item in list_display.Items) {
                    MQT cur_cert = ((DisplayCert)cert_item.Tag).GetMqt();
                    // Certificates are matched by issuer and serial number; the first match wins.
                    if (cur_cert.Issuer == certMQT.Issuer && cur_cert.SerialNumber == certMQT.SerialNumber) {
                        cert_item.Selected = true;
                        cert_item.Focused = true;
                        // The list's own MQT replaces the one passed in, so the stored key carries
                        // the store details from the current enumeration.
                        tabpage.Tag = cur_cert;
                        break;
                    }
                }

                UpdateFormControlStates();
            }
        }

/* Tab Page Button OnClick methods */
        private void buttonBrowse_Click(object sender, EventArgs e)
        {
            // Browsing for a PFX also opens it straight away. The browse button is passed as the
            // sender so buttonOpen_Click asks for the password first.
            if (sender == buttonPFXBrowse) {
                if (OpenFileDialog("PFX Files (*.pfx;*.p12)|*.pfx;*.p12", textBoxPFXFile))
                    buttonOpen_Click(buttonPFXBrowse, e);
            }

            else if (sender == buttonPublicKeyBrowse) {
                // The other Browse buttons only fill the path; the user presses Open, or OK, to
                // load.
                OpenFileDialog(@"Certificate Files (*.cer;*.der)|*.cer;*.der", textBoxPublicKey);
            }

            else if (sender == buttonSSHBrowse) {
                OpenFileDialog(@"SSH Public Key Files (*)|*", textbox_ssh_key_file_);
            }

            else if (sender == buttonPPKBrowse) {
                OpenFileDialog(@"PuTTY Private Key Files (*.ppk)|*.ppk", textBoxPPKPath);
            }

            else if (sender == buttonPKCS11DllBrowse) {
                OpenFileDialog("PKCS#11 Library (*.dll)|*.dll", textBoxDllPath);
            }

            else if (sender == buttonKeyFileBrowse) {
                // This filter already starts with All Files, so no extra All Files entry is
                // appended.
                OpenFileDialog("All Files (*.*)|*.*|PFX Files (*.pfx;*.p12)|*.pfx;*.p12|PuTTY Private Key Files (*.ppk)|*.ppk|Private Key Files (*.pem;*.priv)|*.pem;*.priv", textboxKeyFilePath, false);
            }

            else if (simpler_private_keys_) {
                // The PEM Browse button has no branch of its own and falls through to the last two
                // filters.
                OpenFileDialog("Private Key Files (*.pem;*.priv)|*.pem;*.priv", textBoxPEM);
            }

            else {
                // Outside private-key-only mode the PEM tab offers public key files first.
                OpenFileDialog("Public Key Files (*.pem;*.pub)|*.pem;*.pub|Private Key Files (*.priv)|*.priv", textBoxPEM);
            }
        }

        /// <summary>
        /// Adds an All Files entry after the given filter.
        /// </summary>
        private bool OpenFileDialog(string filter, TextBox path)
        {
            return OpenFileDialog(filter, path, true);
        }

        /// <summary>
        /// Returns true only when the user confirms a file. Writing the path raises the text box's
        /// TextChanged handler, which resets that tab's password and loaded key.
        /// </summary>
        private bool OpenFileDialog(string filter, TextBox path, bool appendAllFilter)
        {
            if (appendAllFilter)
                openFileDialog1.Filter = filter + "|All Files (*.*)|*.*";
            else
                openFileDialog1.Filter = filter;

            // Shown without an owner, so the dialog attaches to the active window.
            if (openFileDialog1.ShowDialog() == DialogResult.OK) {
                path.Text = openFileDialog1.FileName;
                return true;
            }
            return false;
        }

/* Load methods */
        private void LoadPFXCertificate(MQT value) {
            // The file and password
            textBoxPFXFile.Text = EncodingUtil.BytesToString(value.Location);
            // The saved password is restored here, after the path change has cleared the box.
            textBoxPassword.Text = value.Password;

            // Load the certificates from the file
            configure_cert_store(USAGE_PFX_FILE, textBoxPFXFile.Text, textBoxPassword.Text);

            // Populate the list
            update_cert_list(listViewPFXStore);

            // Select the specified cert
            load_list(listViewPFXStore, value);

            // load_list has already set the tab's key; this call just makes sure the buttons
            // reflect it.
            UpdateFormControlStates();
        }

        /// <summary>
        /// As with the PFX loader, the path is written first because textBoxPEMChanged clears the
        /// password, key text and tab key.
        /// </summary>
        private void LoadPEMKeyFile(MQT value) {
            textBoxPEM.Text = EncodingUtil.BytesToString(value.Location);
            textBoxPEMPassword.Text = value.Password;
            textBoxPrivateKeyCert.Text = value.PrivateKeyText;
            // A non-empty public key blob is shown under the private key text, separated by CRLF.
            string public_key = EncodingUtil.BytesToString(value.KeyBlob);
            if (public_key.Length > 0) {
                textBoxPrivateKeyCert.Text = textBoxPrivateKeyCert.Text + "\r\n" + public_key;
            }
            // The key is recorded only after the path change, so the TextChanged handler cannot
            // clear it.
            tabPagePEM.Tag = value;
            UpdateFormControlStates();
        }

        /// <summary>
        /// Same order as LoadPEMKeyFile: path first, then password, key text and tab key.
        /// </summary>
        private void LoadPPKKeyFile(MQT value) {
            textBoxPPKPath.Text = EncodingUtil.BytesToString(value.Location);
            textBoxPPKPassword.Text = value.Password;
            textBoxPPKKey.Text = value.PrivateKeyText;
            string public_key = EncodingUtil.BytesToString(value.KeyBlob);
            if (public_key.Length > 0) {
                textBoxPPKKey.Text = textBoxPPKKey.Text + "\r\n" + public_key;
            }
            tabPagePPK.Tag = value;
            UpdateFormControlStates();
        }

        /// <summary>
        /// Reacts only when the user has edited the text. LoadPublicKey sets Modified back to
        /// false, which raises this event again, and the guard makes that second call do nothing.
        /// </summary>
        private void textBoxPublicKeyData_ModifiedChanged(object sender, EventArgs e) {
            if (textBoxPublicKeyData.Modified) {
                try {
                    string data = textBoxPublicKeyData.Text;
                    // Clearing the text removes the tab's key.
                    if (data.Length == 0) {
                        LoadPublicKey(null);
                    }
                    else {
                        // The pasted text is turned into bytes and parsed by the MQT constructor;
                        // a parse failure lands in the catch.
                        LoadPublicKey(new MQT(EncodingUtil.StringToBytes(data)));
                    }
                }
                catch (System.Exception eX) {
                    // Resetting Modified lets the next edit raise the event again.
                    textBoxPublicKeyData.Modified = false;
                    System.Windows.Forms.MessageBox.Show(this, eX.Message, "Error Parsing Public Key Data",
                      System.Windows.Forms.MessageBoxButtons.OK,
                      System.Windows.Forms.MessageBoxIcon.Error);
                }
            }
        }

        /// <summary>
        /// For a file key, shows the path and the key blob read from it. For any other non-null
        /// value, the Location bytes themselves are the pasted data and are shown as text. Null
        /// clears both boxes.
        /// </summary>
        private void LoadPublicKey(MQT value) {
            if (value != null) {
                if (value.Usage == USAGE_PUBLIC_KEY_FILE) {
                    textBoxPublicKey.Text = EncodingUtil.BytesToString(value.Location);
                    textBoxPublicKeyData.Text = EncodingUtil.BytesToString(value.KeyBlob);
                }
                else {
                    textBoxPublicKey.Text = "";
                    textBoxPublicKeyData.Text = EncodingUtil.BytesToString(value.Location);
                }
            }
            else {
                textBoxPublicKey.Text = "";
                textBoxPublicKeyData.Text = "";
            }
            // Marks the text as unchanged so reloading does not look like a user edit.
            textBoxPublicKeyData.Modified = false;
            // The tab keeps the key, or null, that the display now shows.
            tabPagePublicKey.Tag = value;
            UpdateFormControlStates();
        }

        /// <summary>
        /// Same pattern as the public key box: parse only user edits, and reset Modified after an
        /// error so later edits are seen.
        /// </summary>
        private void textBoxSSHPublicKey_ModifiedChanged(object sender, EventArgs e) {
            if (textbox_ssh_public_key_.Modified) {
                try {
                    string data = textbox_ssh_public_key_.Text;
                    if (data.Length == 0) {
                        LoadSSHPublicKey(null);
                    }
                    else {
                        // Pasted SSH data is wrapped as a blob usage with an empty password.
                        LoadSSHPublicKey(new MQT(USAGE_SSH_PUBLIC_KEY_BLOB, EncodingUtil.StringToBytes(data), "", "*"));
                    }
                }
                catch (System.Exception eX) {
                    textbox_ssh_public_key_.Modified = false;
                    System.Windows.Forms.MessageBox.Show(this, eX.Message, "Error Parsing SSH Public Key Data",
                      System.Windows.Forms.MessageBoxButtons.OK,
                      System.Windows.Forms.MessageBoxIcon.Error);
                }
            }
        }

        /// <summary>
        /// Only the key blob is shown; the file path box is left as it is.
        /// </summary>
        private void LoadSSHPublicKey(MQT value) {
            if (value != null) {
                textbox_ssh_public_key_.Text = EncodingUtil.BytesToString(value.KeyBlob);
            }
            else {
                textbox_ssh_public_key_.Text = "";
            }
            textbox_ssh_public_key_.Modified = false;
            tabPageSSH.Tag = value;
            UpdateFormControlStates();
        }

        /// <summary>
        /// Loads a key of any supported file type into the Key File tab. Reading Location and
        /// Password from value first matters, because setting the path raises
        /// textBoxKeyFilePathChanged, which clears the password box and the tab's key.
        /// </summary>
        private void LoadKeyFile(MQT value) {
            int usage = value.Usage;
            textboxKeyFilePath.Text = EncodingUtil.BytesToString(value.Location);
            textboxKeyFilePassword.Text = value.Password;

            // A PFX file shows only a summary of one certificate; the note points users with
            // several certificates to the PFX tab.
            if (usage == USAGE_PFX_FILE) {
                textBoxKeyFileData.Text = string.Format("Certificate Details: \r\n  Subject: {0}\r\n  Issuer: {1}\r\n  Exp Date: {2}\r\n\r\nNote: If your PFX file contains multiple certificates use the PFX tab to select the desired certificate.",
                    value.Subject, value.Issuer, value.ExpirationDate);
            }
            else {
                textBoxKeyFileData.Text = value.PrivateKeyText;
                string public_key = EncodingUtil.BytesToString(value.KeyBlob);
                if (public_key.Length > 0) {
                    textBoxKeyFileData.Text = textBoxKeyFileData.Text + "\r\n" + public_key;
                }
            }

            // The format label is set only for PFX, PEM and PPK usages.
            if (usage == USAGE_PFX_FILE) {
                textBoxKeyFileKeyType.Text = "PFX";
            }
            else if (usage == USAGE_PEM_KEY_FILE) {
                textBoxKeyFileKeyType.Text = "PEM";
            }
            else if (usage == USAGE_PPK_FILE) {
                textBoxKeyFileKeyType.Text = "PPK";
            }

            // Stored last, after the path change handler has run.
            tabPageKeyFile.Tag = value;
            UpdateFormControlStates();
        }

        /// <summary>
        /// Restores a saved PKCS#11 key. mcm_ decodes the saved store into a library path and slot
        /// id, the library is loaded, the matching slot is chosen, the token is opened with the
        /// saved PIN, and the certificate with the saved thumbprint is selected. Any mismatch or
        /// failure ends in one message box.
        /// </summary>
        private void LoadPKCS11(MQT value)
        {
            try {
                bool isCorrectSlot = false;
                bool isCorrectCert = false;

                // Hex encode the store
                System.Text.StringBuilder locsb = new System.Text.StringBuilder();
                // Each byte becomes two uppercase hex digits, so bytes 0x1A, 0x2B give "1A2B".
                foreach (byte b in value.Location) {
                    locsb.AppendFormat("{0:X2}", b);
                }

                // The reply is read as semicolon-separated fields, with the library path first and
                // the slot id second.
                string slotinfo = ConfigureCertMgr("PKCS11ParseStore=" + locsb.ToString() + ";" + value.Password);
                string[] parts = slotinfo.Split(';');
                // Setting the path raises textBoxDllPath_Changed, which configures the library
                // when the file exists, before the slots are listed.
                textBoxDllPath.Text = parts[0];
                UpdateCombobox(ListSlots());

                // Compare slot info
                for (int i = 0; i < comboSlots.Items.Count; ++i) {
                    var slotstring = comboSlots.Items[i] as string;
                    int firstdelim = slotstring.IndexOf(":");
                    // The slot id is the text before the first colon, which FormatPKCS11Slot
                    // places at the start of every item.
                    string slot_id = slotstring.Substring(0, firstdelim);

                    if (slot_id == parts[1]) {
                        comboSlots.SelectedIndex = i;
                        isCorrectSlot = true;
                        break;
                    }
                }

                // If the saved slot is not present, for example because the token was removed,
                // loading stops here.
                if (!isCorrectSlot)
                    throw new System.Exception("PKCS11 Slot doesn't match");

                // Fill the pin
                textBoxPKCS11Password.Text = value.Password;

                // Load the certificates
                buttonPKCS11Open_Click(null, null);

                // Compare cert
                for (int i = 0; i < listViewPKCS11Store.Items.Count; ++i) {
                    ListViewItem item = listViewPKCS11Store.Items[i];
                    // Column index 3 holds the thumbprint, added fourth by buttonPKCS11Open_Click.
                    if (item.SubItems[3].Text == value.Thumbprint) {
                        listViewPKCS11Store.SelectedIndices.Clear();
                        listViewPKCS11Store.SelectedIndices.Add(i);
                        // Simulating the click updates mcm_'s selection and the tab's key in the
                        // same way a real click does.
                        my_list_view_Click(listViewPKCS11Store, null);
                        isCorrectCert = true;
                        break;
                    }
                }

                if (!isCorrectCert)
                    throw new System.Exception("PKCS11 certificate doesn't match");
            }
            catch (System.Exception e) {
                MessageBox.Show(this, "Failed to load PKCS11 certificate: " + e.Message);
            }
        }

/* Open clicked methods */
        private void buttonOpen_Click(object sender, EventArgs e) {
            // Chooses the loader by sender. Every loader failure is caught and shown here, so
            // buttonOK_Click can call this and then judge success only by qkey_.
            try {
                // Reached only from buttonBrowse_Click right after a PFX file is picked.
                if (sender == buttonPFXBrowse) {
                    DecryptCertificateForm dlg = new DecryptCertificateForm();

                    // Keeps asking for a password until the PFX opens or the user cancels the
                    // password dialog; each failure shows its error and asks again.
                    while (true) {
                        if (DialogResult.OK == dlg.ShowDialog(this)) {
                            textBoxPassword.Text = dlg.Password;
                            // Setting Checked raises CheckBox_CheckedChanged, which unmasks the
                            // password box if the user chose to show it.
                            checkPfxShowPass.Checked = dlg.ShowPass;
                        }
                        else {
                            return;
                        }

                        try {
                            LoadPFXCertificate(new MQT(USAGE_PFX_FILE, textBoxPFXFile.Text, textBoxPassword.Text, "*"));
                            break;
                        }
                        catch (System.Exception eX) {
                            System.Windows.Forms.MessageBox.Show(this, eX.Message, "Error Opening PFX Certificate",
                              System.Windows.Forms.MessageBoxButtons.OK,
                              System.Windows.Forms.MessageBoxIcon.Error);
                        }
                    }
                }

                // Reload the PFX
                else if (sender == buttonPFXOpen) {
                    // Opens the PFX again with whatever path and password are typed now.
                    LoadPFXCertificate(new MQT(USAGE_PFX_FILE, textBoxPFXFile.Text, textBoxPassword.Text, "*"));
                }

                else if (sender == buttonPEMOpen) {
                    LoadPEMKeyFile(new MQT(USAGE_PEM_KEY_FILE, textBoxPEM.Text, textBoxPEMPassword.Text, "*"));
                }

                else if (sender == buttonPPKOpen) {
                    LoadPPKKeyFile(new MQT(USAGE_PPK_FILE, textBoxPPKPath.Text, textBoxPPKPassword.Text, "*"));
                }

                else if (sender == buttonPublicKeyOpen) {
                    // The public key file is opened through the MQT constructor that takes only a
                    // path.
                    LoadPublicKey(new MQT(textBoxPublicKey.Text));
                }

                else if (sender == buttonSSHOpen) {
                    LoadSSHPublicKey(new MQT(USAGE_SSH_PUBLIC_KEY_FILE, textbox_ssh_key_file_.Text, "", "*"));
                }

                else if (sender == buttonKeyFileOpen) {
                    // The Key File tab accepts any format; LoadKeyFile reads the resulting usage
                    // to label it.
                    LoadKeyFile(new MQT(USAGE_KEY_FILE, textboxKeyFilePath.Text, textboxKeyFilePassword.Text, "*"));
                }
            }
            catch (System.Exception eX) {
                System.Windows.Forms.MessageBox.Show(this, eX.Message, "Error Opening File",
                  System.Windows.Forms.MessageBoxButtons.OK,
                  System.Windows.Forms.MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// The only place that writes qkey_. It always follows the selected tab's Tag, so switching
        /// tabs changes the key the dialog will return.
        /// </summary>
        private void UpdateFormControlStates() {
            MQT selected_key_qt = tabControl1.SelectedTab.Tag as MQT;
            qkey_ = selected_key_qt;

            // A loaded key always enables OK.
            buttonOK.Enabled = null != qkey_;

            // Without a loaded key, file tabs still enable OK when their path names an existing
            // file, and buttonOK_Click then opens it. Store and security key tabs need a selected
            // certificate.
            if (!buttonOK.Enabled) {
                if (tabControl1.SelectedTab == tabPagePFXFile)
                {
                    buttonOK.Enabled = System.IO.File.Exists(textBoxPFXFile.Text);
                }
                else if (tabControl1.SelectedTab == tabPagePEM)
                {
                    buttonOK.Enabled = System.IO.File.Exists(textBoxPEM.Text);
                }
                else if (tabControl1.SelectedTab == tabPagePPK)
                {
                    buttonOK.Enabled = System.IO.File.Exists(textBoxPPKPath.Text);
                }
                else if (tabControl1.SelectedTab == tabPagePublicKey)
                {
                    buttonOK.Enabled = System.IO.File.Exists(textBoxPublicKey.Text);
                }
                else if (tabControl1.SelectedTab == tabPageSSH)
                {
                    buttonOK.Enabled = System.IO.File.Exists(textbox_ssh_key_file_.Text);
                }
                else if (tabControl1.SelectedTab == tabPageKeyFile)
                {
                    buttonOK.Enabled = System.IO.File.Exists(textboxKeyFilePath.Text);
                }
            }

            // Clear is enabled exactly when OK is.
            buttonClear.Enabled = buttonOK.Enabled;
        }

        /// <summary>
        /// Lets the user pick other credentials for the user stores. On OK they are saved in
        /// system_user_store_, then the label and the store list are refreshed. Any exception drops
        /// the saved credentials and reports the failure.
        /// </summary>
        private void buttonUserChange_Click(object sender, EventArgs e) {
            try {
                ChooseCredentialsForm dlg = new ChooseCredentialsForm();

                // Set the negotiation settings in the dialog if there are any
                if (negotiation_settings_ != null)
                    dlg.NegotiationFields = negotiation_settings_;

                // Passes on the form's resource manager.
                dlg.Resources = Resources;

                if (DialogResult.OK == dlg.ShowDialog(this)) {
                    // Save the selection
                    system_user_store_.SetNegotiate(dlg.Domain, dlg.Password);

                    // Reloads the user stores, which reselects the first store and refills its
                    // certificate list.
                    load_user_string();
                }
            }
            catch (System.Exception eX) {
                // Failed credential change. Fall back to current user
                system_user_store_.DropNegotiate();

                System.Windows.Forms.MessageBox.Show(this, eX.Message, "Failed User Change",
                  System.Windows.Forms.MessageBoxButtons.OK,
                  System.Windows.Forms.MessageBoxIcon.Error);
            }
        }

/* CheckBox event methods */
        private void CheckBox_CheckedChanged(Object sender, EventArgs e) {
            // A checked box shows the password in plain text; unchecked masks it again.
            if (sender == checkPfxShowPass) {
                textBoxPassword.UseSystemPasswordChar = !checkPfxShowPass.Checked;
            } else if (sender == checkPemShowPass) {
                textBoxPEMPassword.UseSystemPasswordChar = !checkPemShowPass.Checked;
            } else if (sender == checkPpkShowPass) {
                textBoxPPKPassword.UseSystemPasswordChar = !checkPpkShowPass.Checked;
            } else if (sender == checkKeyFileShowPass) {
                textboxKeyFilePassword.UseSystemPasswordChar = !checkKeyFileShowPass.Checked;
            }
        }

/* Textbox change event methods */
        private void textBoxPPKChanged(object sender, EventArgs e) {
            // Editing the PPK path invalidates what was loaded: the password, key text and tab key
            // are cleared. The Load methods rely on this, so they set the password and Tag after
            // the path.
            textBoxPPKPassword.ResetText();
            textBoxPPKKey.ResetText();
            tabPagePPK.Tag = null;
            UpdateFormControlStates();
        }

        /// <summary>
        /// Same reset for the PEM tab.
        /// </summary>
        private void textBoxPEMChanged(object sender, EventArgs e) {
            textBoxPEMPassword.ResetText();
            textBoxPrivateKeyCert.ResetText();
            tabPagePEM.Tag = null;
            UpdateFormControlStates();
        }

        /// <summary>
        /// Also empties the PFX certificate list, since its items came from the previous file.
        /// </summary>
        private void textBoxPFXChanged(object sender, EventArgs e) {
            textBoxPassword.ResetText();
            listViewPFXStore.Items.Clear();
            tabPagePFXFile.Tag = null;
            UpdateFormControlStates();
        }

        /// <summary>
        /// Same reset for the Key File tab, including the format label.
        /// </summary>
        private void textBoxKeyFilePathChanged(object sender, EventArgs e) {
            textboxKeyFilePassword.ResetText();
            textBoxKeyFileKeyType.ResetText();
            textBoxKeyFileData.ResetText();
            tabPageKeyFile.Tag = null;
            UpdateFormControlStates();
        }

        /// <summary>
        /// Read-only; ChooseCredentialsForm receives it in buttonUserChange_Click.
        /// </summary>
        public ResourceManager Resources {
            get {
                return resources_;
            }
        }

/* PKCS11 methods */
        private ArrayList ListSlots() {
            // Asks mcm_ for the slot list as CRLF-separated lines of semicolon-separated fields
            // and keeps fields 0, 2, 4, 5 and 6, in that order, as id, description, label,
            // manufacturer and serial. A line such as "3;a;Desc;b;Lbl;Mfr;77" gives
            // {"3","Desc","Lbl","Mfr","77"}. A line with fewer than seven fields throws, and the
            // callers catch that.
            ArrayList slots = new ArrayList();
            string slotlist = ConfigureCertMgr("PKCS11ListSlots");
            // Blank lines are dropped, so an empty reply gives an empty list.
            string[] lines = slotlist.Split(new string[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);
            for (int i = 0; i < lines.Length; ++i) {
                string[] fields = lines[i].Split(';');
                string slot_id = fields[0];
                string description = fields[2];
                string label = fields[4];
                string manufacturer = fields[5];
                string serial = fields[6];
                slots.Add(new string[] { slot_id, description, label, manufacturer, serial });
            }
            return slots;
        }

        /// <summary>
        /// Rebuilds the slot combo from ListSlots output and selects the first slot. An empty list
        /// is turned into the placeholder state by UpdateSlotControls.
        /// </summary>
        private void UpdateCombobox(ArrayList slotlist) {
            comboSlots.Items.Clear();
            foreach (string[] slotparts in slotlist) {
                comboSlots.Items.Add(FormatPKCS11Slot(slotparts));
            }

            if (comboSlots.Items.Count > 0) {
                comboSlots.SelectedIndex = 0;
            }
            UpdateSlotControls();
        }

        /// <summary>
        /// Builds the display text, slot id first. The same text is compared on each timer tick,
        /// and the id is cut back out before the first colon. The example slot above becomes "3:
        /// Lbl (Mfr, s/n: 77, Desc)".
        /// </summary>
        private string FormatPKCS11Slot(string[] slotparts) {
            string slot_id = slotparts[0];
            string description = slotparts[1];
            string label = slotparts[2];
            string manufacturer = slotparts[3];
            string serial = slotparts[4];
            return slot_id + ": " + label + " (" + manufacturer + ", s/n: " + serial + ", " + description + ")";
        }

        /// <summary>
        /// Opens the selected token with the typed PIN and lists its certificates. FireCertList
        /// stores each certificate's own bytes as its store for this usage.
        /// </summary>
        private void buttonPKCS11Open_Click(object sender, EventArgs e) {
            listViewPKCS11Store.Items.Clear();
            certs_.Clear();
            try {
                // The slot id is the text before the first colon of the selected item.
                string slot_id = comboSlots.SelectedItem == null ? "" : ((string)comboSlots.SelectedItem).Split(':')[0];
                mcm_.Usage = USAGE_PKCS11;
                // The library path is stored as UTF-8 bytes, and the PIN goes in as the password.
                mcm_.Store = Encoding.UTF8.GetBytes(textBoxDllPath.Text);
                mcm_.Password = textBoxPKCS11Password.Text;
                // The slot is chosen through a config setting before enumeration.
                ConfigureCertMgr("PKCS11SlotId=" + slot_id);
                // Unlike update_cert_list, a date that fails to parse in the loop below ends the
                // whole listing in the catch.
                EnumerateCertificates();

                foreach (DisplayCert cert in certs_) {
                    ListViewItem item = new ListViewItem();
                    if (reverse_names_) {
                        item.Text = ReverseDistinguishedName(cert.Subject);
                        item.SubItems.Add(ReverseDistinguishedName(cert.Issuer));
                    }
                    else {
                        item.Text = cert.Subject;
                        item.SubItems.Add(cert.Issuer);
                    }
                    item.SubItems.Add(ConvertCertificateDateTime(cert.NotAfter));
                    item.SubItems.Add(cert.Thumbprint);
                    item.Tag = cert;
                    listViewPKCS11Store.Items.Add(item);
                }
            }
            catch (System.Exception ex) {
                // Partial results are removed so the list never shows a half-listed token.
                listViewPKCS11Store.Items.Clear();
                string message = ex.Message;
                // Known PKCS#11 PIN return codes in the message get a readable prefix; for
                // example, text containing CKR_PIN_INCORRECT is shown as "The specified PIN is
                // incorrect: " followed by the original text.
                if (message.Contains("CKR_PIN_INCORRECT")) message = "The specified PIN is incorrect: " + message;
                if (message.Contains("CKR_PIN_INVALID")) message = "The specified PIN contains invalid characters: " + message;
                if (message.Contains("CKR_PIN_LEN_RANGE")) message = "The specified PIN is either too long or too short: " + message;
                if (message.Contains("CKR_PIN_EXPIRED")) message = "The specified PIN is expired: " + message;
                if (message.Contains("CKR_PIN_LOCKED")) message = "An incorrect PIN has been entered too many times. The key is locked: " + message;
                MessageBox.Show(this, message);
            }
        }

        /// <summary>
        /// An empty combo gets the placeholder item and disables the combo, PIN box and Open
        /// button, and clears the PIN and the certificate list. Because the placeholder counts as
        /// an item, the timer's count check compares against it.
        /// </summary>
        private void UpdateSlotControls() {
            if (comboSlots.Items.Count == 0) {
                comboSlots.Enabled = false;
                comboSlots.Items.Add("(No security key found)");
                comboSlots.SelectedIndex = 0;
                listViewPKCS11Store.Items.Clear();
                textBoxPKCS11Password.Enabled = false;
                buttonPKCS11Open.Enabled = false;
                // The PIN is cleared only when no token is present.
                textBoxPKCS11Password.Text = "";
            }
            else {
                comboSlots.Enabled = true;
                textBoxPKCS11Password.Enabled = true;
                buttonPKCS11Open.Enabled = true;
            }
        }

        /// <summary>
        /// Raised on every keystroke and whenever LoadPKCS11 sets the path; nothing is sent to mcm_
        /// until the text names an existing file.
        /// </summary>
        protected void textBoxDllPath_Changed(object sender, EventArgs e) {
            // Any manually typed path is valid for enumeration.
            if (System.IO.File.Exists(textBoxDllPath.Text)) {
                try {
                    // A file that is not a usable PKCS#11 library is reported here; slot listing
                    // on the next tick then fails into the empty state.
                    ConfigureCertMgr("PKCS11DllPath=" + textBoxDllPath.Text);
                }
                catch (System.Exception ex) {
                    MessageBox.Show(this, "Invalid PKCS11 file: " + ex.Message);
                }
            }
        }

/* Certificate manager helpers */
        private void ListUserStores() {
            // Store names arrive through FireStoreList.
            mcm_.ListStores();
        }

        private void ListSystemStores() {
            // System store names also arrive through FireStoreList.
            mcm_.ListSystemStores();
        }

        private void EnumerateCertificates() {
            // Certificates arrive through FireCertList, using the Usage, Store and Password
            // currently set on mcm_.
            mcm_.ListCertificates();
        }

        private string ConfigureCertMgr(string setting) {
            // Returns the text reply from mcm_; the PKCS#11 code uses it both to send commands and
            // to read slot lists and parsed stores.
            string result = mcm_.Config(setting);
            return result;
        }

/* Unsupported event methods */
        void IMPrivateKey.FireCertificate(byte[] certificate, string subject, byte[] data, string info, int position, int count) { }

        void IMPrivateKey.FireSetupEntropy(byte[] bytes, string name, byte[] data, int length, System.Collections.Hashtable configurationitems, ref byte[] entropy) {
            entropy = null; // Specifies that the values shall be generated by the component automatically.
        }

        /// <summary>
        /// Private key errors are not handled by this form.
        /// </summary>
        void IMPrivateKey.FireError(int errorcode, string description) { }

        /// <summary>
        /// Progress and status events are ignored.
        /// </summary>
        void IMPrivateKey.FireProgress(int current, int total) { }

        void IMPrivateKey.FireStatus(int code, string name, string value, bool flag, string info1, string info2, string info3) { }

        /// <summary>
        /// Used by ConvertCertificateDateTime so parsing does not depend on the user's regional
        /// settings.
        /// </summary>
        private static IFormatProvider invariantCulture = System.Globalization.CultureInfo.InvariantCulture;
    }
}
