/*
 * Runs a modal dialog where the user picks a key or certificate from one of several sources:
 * system or user certificate stores, PFX, PEM, PPK, public key, SSH public key, any key file, or a
 * PKCS#11 security key. Each tab page's Tag holds the CertificateHandle chosen on that tab.
 * UpdateSelection copies the selected tab's Tag into currentKey and enables OK and Clear to match.
 * Listing goes through the backend, and the form receives the results as its own
 * ICertificateEvents callbacks, which fill storeNames and certItems before the list methods copy
 * them into controls. The CurrentEntry setter works the other way: it moves to the tab that
 * matches a handle and reloads that tab. A 500 ms timer polls the PKCS#11 slots while the security
 * key tab is showing.
 */
using System;
using System.Drawing;
using System.IO;
using System.Text;
using System.Windows.Forms;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Resources;
using System.Runtime.InteropServices;
using System.Drawing.Design;

namespace XmlEncryption {
	#region KeySelectorForm Class
	/// <summary>
	///  A dialog used to select a key or certificate.
	/// </summary>
	/// <remarks>
	/// <para>
	///  Note that the user is not required to select a key from a specific source, and that this dialog
	///  is equally useful for loading key files from disk.
	/// </para>
	/// </remarks>
	internal class KeySelectorForm : Form, ICertificateEvents {
		protected CheckBox ShowPfxPassword;
		protected CheckBox ShowPpkPassword;
		protected CheckBox ShowPemPassword;
		protected CheckBox ShowKeyFilePassword;
		protected Label KeyFileHelpLabel;
		protected Timer RefreshTimer;
		protected Button CancelBtn; 
		protected Button OkBtn;
		protected Button ClearBtn;
		protected TabControl MainTabs;
		protected TabPage SystemStoreTab;
		protected TabPage UserStoreTab;
		protected TabPage PfxTab;
		protected TabPage PemTab;
		protected TabPage PpkTab;
		protected TabPage PublicKeyTab;
		protected TabPage SshKeyTab;
		protected TabPage KeyFileTab;
		protected GroupBox SystemStoreGroup;
		protected GroupBox SystemCertsGroup;
		protected ComboBox SystemStoreCombo;
		protected ListView SystemCertList;
		protected ColumnHeader SystemIssuedToColumn;
		protected ColumnHeader SystemIssuedByColumn;
		protected ColumnHeader SystemExpiryColumn;
		protected ColumnHeader SystemThumbprintColumn;
		protected GroupBox UserCertsGroup;
		protected ListView UserCertList;
		protected ColumnHeader UserIssuedToColumn;
		protected ColumnHeader UserIssuedByColumn;
		protected ColumnHeader UserExpiryColumn;
		protected ColumnHeader UserThumbprintColumn;
		protected GroupBox UserStoreGroup;
		protected ComboBox UserStoreCombo;
		protected GroupBox UserAccountGroup;
		protected GroupBox PfxCertsGroup;
		protected ListView PfxCertList;
		protected ColumnHeader PfxIssuedToColumn;
		protected ColumnHeader PfxIssuedByColumn;
		protected ColumnHeader PfxExpiryColumn;
		protected ColumnHeader PfxThumbprintColumn;
		protected GroupBox PfxFileGroup;
		protected Button PfxBrowseButton;
		protected Button PfxOpenButton;
		protected GroupBox PemKeyGroup;
		protected TextBox PemKeyBox;
		protected GroupBox PpkKeyGroup;
		protected TextBox PpkKeyBox;
		protected TextBox PfxPathBox;
		protected GroupBox PublicKeyDataGroup;
		protected TextBox PublicKeyDataBox;
		protected GroupBox PublicKeyFileGroup;
		protected Button PublicKeyOpenButton;
		protected Button PublicKeyBrowseButton;
		protected TextBox PublicKeyPathBox;
		protected OpenFileDialog KeyFileDialog;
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
		protected TextBox SshKeyDataBox;
		protected GroupBox SshKeyFileGroup;
		protected Button SshOpenButton;
		protected Button SshBrowseButton;
		protected TextBox SshKeyPathBox;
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
		protected TextBox KeyDataBox;
		protected TabPage SecurityKeyTab;
		protected GroupBox SecurityKeyGroup;
		protected GroupBox SecurityKeyCertsGroup;
		protected Label PkcsLibraryLabel;
		protected TextBox PkcsLibraryBox;
		protected Button PkcsBrowseButton;
		protected Label SecurityKeyLabel;
		protected ComboBox SecurityKeyCombo;
		protected Label PinLabel;
		protected TextBox PinBox;
		protected Button SecurityKeyOpenButton;
		protected ListView SecurityKeyCertList;
		protected ColumnHeader SecurityKeyIssuedToColumn;
		protected ColumnHeader SecurityKeyIssuedByColumn;
		protected ColumnHeader SecurityKeyExpiryColumn;
		protected ColumnHeader SecurityKeyThumbprintColumn;

        /// <summary>
        /// Exposed through the ResourceManager property and handed to the user change dialog in
        /// OnChangeUserClick.
        /// </summary>
        private System.Resources.ResourceManager resourceManager;

		// Key and store types understood by the certificate backend
		private const int UserStoreType = 0;
		/// <summary>
		/// CurrentEntry switches on these codes to choose a tab, and CertificateHandle objects are
		/// built with them, so each value must match the code the backend reports for that source.
		/// </summary>
		private const int SystemStoreType = 1;
		private const int PfxFileType = 2;
		private const int PemFileType = 6;
		private const int PublicKeyFileType = 8;
		private const int SshPublicKeyBlobType = 10;
		private const int SshPublicKeyFileType = 13;
		private const int PpkFileType = 14;
		private const int Pkcs11Type = 20;
		private const int AutoDetectType = 99;
        
		/// <summary>
		/// Mirrors the Tag of the selected tab. It is written only by UpdateSelection and read back
		/// through CurrentEntry.
		/// </summary>
		private CertificateHandle currentKey = null;
		private CertBackend backend = null;
		private UserAccountStore userStore = null;
		/// <summary>
		/// Working buffer. It is cleared, then filled by FireCertList while ListCertificates runs,
		/// then copied into a ListView and cleared again.
		/// </summary>
		private System.Collections.ArrayList certItems = new System.Collections.ArrayList();
		/// <summary>
		/// Working buffer that FireStoreList fills during ListStores or ListCertStores.
		/// LoadStoreNames clears it before and after use.
		/// </summary>
		private System.Collections.ArrayList storeNames = new System.Collections.ArrayList();
		/// <summary>
		/// Passed to the user change dialog only when it is non-null.
		/// </summary>
		private System.Collections.Generic.Dictionary<string, string> userSettings = null;
		
		private bool privateKeyOnly = false;     // When true show only private keys
		private bool firstCertOnly = false;     // When true only show the first cert
		private bool reversedSubjects = false;     // When true display the certificate subject/issuer in an alternate order 

		/// <summary>
		/// Dates are parsed with the invariant culture, so month abbreviations must be English
		/// whatever the current culture is.
		/// </summary>
		private static IFormatProvider invariantCulture = System.Globalization.CultureInfo.InvariantCulture;
		// Turns "dd-MMM-yyyy HH:mm:ss" into a short date string
		private static string FormatDate(string s) {
			// ParseExact throws FormatException when the text does not match the pattern exactly.
			// LoadCertificates swallows this and drops that row, while OnSecurityKeyOpenClick
			// clears its whole list.
			return DateTime.ParseExact(s, "dd-MMM-yyyy HH:mm:ss", invariantCulture).ToShortDateString();
		}
		/// <summary>
		///  Constructs an empty KeySelectorForm.
		/// </summary>
		public KeySelectorForm()
			: this(false, false) {
		}

		/// <summary>
		///  Constructs an empty KeySelectorForm.
		/// </summary>
		public KeySelectorForm(bool bPrivateKeySelector, bool WindowsUserLoad) {
			// Must be set before the tab setup below, because it decides which tabs are removed
			// and, later, which browse filter and which FireCertList events apply.
			privateKeyOnly = bPrivateKeySelector;
			// Controls must exist before the backend and the tab removals below use them.
			InitializeComponent();
			backend = new CertBackend(this, this);
			this.userStore = new UserAccountStore();
			
			// Without the Windows user option, the generic key file tab is dropped from the
			// dialog.
			if(!WindowsUserLoad)
				MainTabs.TabPages.Remove(KeyFileTab);

			// Private-key mode removes the tabs that can only yield public keys and renames the
			// dialog.
			if (privateKeyOnly) {
				this.Name = "PrivateKeySelectorForm";
				this.Text = "Select a Private Key";
				MainTabs.TabPages.Remove(PublicKeyTab);
				MainTabs.TabPages.Remove(SshKeyTab);
			}
			// The dialog opens on the user store tab, which loads the current account's store
			// names and certificates.
			MainTabs.SelectedTab = UserStoreTab;
			// Called directly because SelectedIndexChanged fires only when the index actually
			// changes. This makes the first tab load even if no change event was raised.
			OnTabChanged(null, null);

			// The timer is created here rather than in InitializeComponent, and its only job is
			// driving OnRefreshTick.
			RefreshTimer = new Timer();
			RefreshTimer.Interval = 500;
			RefreshTimer.Tick += new EventHandler(OnRefreshTick);
			RefreshTimer.Start();
		}
		
		/// <summary>
		/// Polls the PKCS#11 slot list so devices plugged in or removed while the tab is open
		/// appear without reopening the dialog. It does nothing unless the security key tab is
		/// selected and a library path is entered.
		/// </summary>
		private void OnRefreshTick(object o, EventArgs ea) {
			//check for changes to pkcs11 slots while they update
			if (MainTabs.SelectedTab == SecurityKeyTab && PkcsLibraryBox.Text.Length > 0) {
				
				// GetSlots throws on a bad library or a malformed slot line, so the whole
				// comparison is guarded.
				try {
					// For example, a slot line "1;a;v;b;dev;man;sn" becomes the entry
					// {"1","v","dev","man","sn"}, and that entry formats to "1: dev (man, s/n: sn,
					// v)".
					ArrayList slotDescriptions = GetSlots();
					//check if the slots list has changed
					bool listChanged = !(SecurityKeyCombo.Items.Count == slotDescriptions.Count);

					//if the list appears to be the same, check descriptions one-by-one before assuming
					if (!listChanged) {
						// Compares the formatted text position by position, so a reordered or
						// renamed slot also counts as a change.
						int i = 0;
						string oldItem;
						foreach (string[] slotDesc in slotDescriptions) {
							oldItem = FormatSlotDescription(slotDesc);
							//if the new slot's description does not match the old, the slots lists are different.
							if ((string)SecurityKeyCombo.Items[i] != oldItem) {
								listChanged = true;
								break;
							}
							i++;
						}
					}

					// The combo is rebuilt only on a real change, because UpdateSlotList resets
					// the selection to the first slot and would otherwise undo the user's choice
					// every half second.
					if (listChanged) {
						UpdateSlotList(slotDescriptions);
					}
				} catch (System.Exception) {
					// The pkcs11 library might be invalid, give up on updates in this case
					SecurityKeyCombo.Items.Clear();
					// With the combo emptied, this adds the placeholder item and disables the PIN
					// box, the Open button and the combo.
					UpdateSecurityKeyControls();
				}
			}
		}

		/// <summary>
		/// Builds and lays out every control and wires their events to the handlers below. OK and
		/// Clear start disabled until UpdateSelection enables them. The security key combo starts
		/// disabled and holds only a placeholder item. OK and Cancel carry dialog results, so
		/// either one closes the form.
		/// </summary>
		void InitializeComponent() {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(KeySelectorForm));
            this.CancelBtn = new System.Windows.Forms.Button();
            this.OkBtn = new System.Windows.Forms.Button();
            this.ClearBtn = new System.Windows.Forms.Button();
            this.KeyFileDialog = new System.Windows.Forms.OpenFileDialog();
            this.MainTabs = new System.Windows.Forms.TabControl();
            this.SystemStoreTab = new System.Windows.Forms.TabPage();
            this.SystemCertsGroup = new System.Windows.Forms.GroupBox();
            this.SystemCertList = new System.Windows.Forms.ListView();
            this.SystemIssuedToColumn = new System.Windows.Forms.ColumnHeader();
            this.SystemIssuedByColumn = new System.Windows.Forms.ColumnHeader();
            this.SystemExpiryColumn = new System.Windows.Forms.ColumnHeader();
            this.SystemThumbprintColumn = new System.Windows.Forms.ColumnHeader();
            this.SystemStoreGroup = new System.Windows.Forms.GroupBox();
            this.SystemStoreCombo = new System.Windows.Forms.ComboBox();
            this.UserStoreTab = new System.Windows.Forms.TabPage();
            this.UserAccountGroup = new System.Windows.Forms.GroupBox();
            this.CurrentUserLabel = new System.Windows.Forms.Label();
            this.ChangeUserButton = new System.Windows.Forms.Button();
            this.UserCertsGroup = new System.Windows.Forms.GroupBox();
            this.UserCertList = new System.Windows.Forms.ListView();
            this.UserIssuedToColumn = new System.Windows.Forms.ColumnHeader();
            this.UserIssuedByColumn = new System.Windows.Forms.ColumnHeader();
            this.UserExpiryColumn = new System.Windows.Forms.ColumnHeader();
            this.UserThumbprintColumn = new System.Windows.Forms.ColumnHeader();
            this.UserStoreGroup = new System.Windows.Forms.GroupBox();
            this.UserStoreCombo = new System.Windows.Forms.ComboBox();
            this.PfxTab = new System.Windows.Forms.TabPage();
            this.PfxCertsGroup = new System.Windows.Forms.GroupBox();
            this.PfxCertList = new System.Windows.Forms.ListView();
            this.PfxIssuedToColumn = new System.Windows.Forms.ColumnHeader();
            this.PfxIssuedByColumn = new System.Windows.Forms.ColumnHeader();
            this.PfxExpiryColumn = new System.Windows.Forms.ColumnHeader();
            this.PfxThumbprintColumn = new System.Windows.Forms.ColumnHeader();
            this.PfxFileGroup = new System.Windows.Forms.GroupBox();
            this.PfxOpenButton = new System.Windows.Forms.Button();
            this.ShowPfxPassword = new System.Windows.Forms.CheckBox();
            this.PfxPasswordLabel = new System.Windows.Forms.Label();
            this.PfxPathBox = new System.Windows.Forms.TextBox();
            this.PfxPasswordBox = new System.Windows.Forms.TextBox();
            this.PfxBrowseButton = new System.Windows.Forms.Button();
            this.PfxFileLabel = new System.Windows.Forms.Label();
            this.PemTab = new System.Windows.Forms.TabPage();
            this.PemFileGroup = new System.Windows.Forms.GroupBox();
            this.ShowPemPassword = new System.Windows.Forms.CheckBox();
            this.PemPasswordLabel = new System.Windows.Forms.Label();
            this.PemPasswordBox = new System.Windows.Forms.TextBox();
            this.PemFileLabel = new System.Windows.Forms.Label();
            this.PemOpenButton = new System.Windows.Forms.Button();
            this.PemPathBox = new System.Windows.Forms.TextBox();
            this.PemBrowseButton = new System.Windows.Forms.Button();
            this.PemKeyGroup = new System.Windows.Forms.GroupBox();
            this.PemKeyBox = new System.Windows.Forms.TextBox();
            this.PpkTab = new System.Windows.Forms.TabPage();
            this.PpkFileGroup = new System.Windows.Forms.GroupBox();
            this.ShowPpkPassword = new System.Windows.Forms.CheckBox();
            this.PpkPasswordLabel = new System.Windows.Forms.Label();
            this.PpkPasswordBox = new System.Windows.Forms.TextBox();
            this.PpkFileLabel = new System.Windows.Forms.Label();
            this.PpkOpenButton = new System.Windows.Forms.Button();
            this.PpkPathBox = new System.Windows.Forms.TextBox();
            this.PpkBrowseButton = new System.Windows.Forms.Button();
            this.PpkKeyGroup = new System.Windows.Forms.GroupBox();
            this.PpkKeyBox = new System.Windows.Forms.TextBox();
            this.PublicKeyTab = new System.Windows.Forms.TabPage();
            this.PublicKeyDataGroup = new System.Windows.Forms.GroupBox();
            this.PublicKeyDataBox = new System.Windows.Forms.TextBox();
            this.PublicKeyFileGroup = new System.Windows.Forms.GroupBox();
            this.PublicKeyOpenButton = new System.Windows.Forms.Button();
            this.PublicKeyPathBox = new System.Windows.Forms.TextBox();
            this.PublicKeyBrowseButton = new System.Windows.Forms.Button();
            this.SshKeyTab = new System.Windows.Forms.TabPage();
            this.SshKeyFileGroup = new System.Windows.Forms.GroupBox();
            this.SshOpenButton = new System.Windows.Forms.Button();
            this.SshKeyPathBox = new System.Windows.Forms.TextBox();
            this.SshBrowseButton = new System.Windows.Forms.Button();
            this.SshKeyDataGroup = new System.Windows.Forms.GroupBox();
            this.SshKeyDataBox = new System.Windows.Forms.TextBox();
            this.KeyFileTab = new System.Windows.Forms.TabPage();
            this.KeyFileGroup = new System.Windows.Forms.GroupBox();
            this.ShowKeyFilePassword = new System.Windows.Forms.CheckBox();
            this.KeyFilePasswordLabel = new System.Windows.Forms.Label();
            this.KeyFilePasswordBox = new System.Windows.Forms.TextBox();
            this.KeyFileLabel = new System.Windows.Forms.Label();
            this.KeyFileOpenButton = new System.Windows.Forms.Button();
            this.KeyFilePathBox = new System.Windows.Forms.TextBox();
            this.KeyFileBrowseButton = new System.Windows.Forms.Button();
            this.KeyDataGroup = new System.Windows.Forms.GroupBox();
            this.KeyFormatLabel = new System.Windows.Forms.Label();
            this.KeyFormatBox = new System.Windows.Forms.TextBox();
            this.KeyDataBox = new System.Windows.Forms.TextBox();
            this.KeyFileHelpLabel = new System.Windows.Forms.Label();
            this.SecurityKeyTab = new System.Windows.Forms.TabPage();
            this.SecurityKeyGroup = new System.Windows.Forms.GroupBox();
            this.SecurityKeyCertsGroup = new System.Windows.Forms.GroupBox();
            this.PkcsLibraryLabel = new System.Windows.Forms.Label();
            this.PkcsLibraryBox = new System.Windows.Forms.TextBox();
            this.PkcsBrowseButton = new System.Windows.Forms.Button();
            this.SecurityKeyLabel = new System.Windows.Forms.Label();
            this.SecurityKeyCombo = new System.Windows.Forms.ComboBox();
            this.PinLabel = new System.Windows.Forms.Label();
            this.PinBox = new System.Windows.Forms.TextBox();
            this.SecurityKeyOpenButton = new System.Windows.Forms.Button();
            this.SecurityKeyCertList = new System.Windows.Forms.ListView();
            this.SecurityKeyIssuedToColumn = new System.Windows.Forms.ColumnHeader();
            this.SecurityKeyIssuedByColumn = new System.Windows.Forms.ColumnHeader();
            this.SecurityKeyExpiryColumn = new System.Windows.Forms.ColumnHeader();
            this.SecurityKeyThumbprintColumn = new System.Windows.Forms.ColumnHeader();
            this.MainTabs.SuspendLayout();
            this.SystemStoreTab.SuspendLayout();
            this.SystemCertsGroup.SuspendLayout();
            this.SystemStoreGroup.SuspendLayout();
            this.UserStoreTab.SuspendLayout();
            this.UserAccountGroup.SuspendLayout();
            this.UserCertsGroup.SuspendLayout();
            this.UserStoreGroup.SuspendLayout();
            this.PfxTab.SuspendLayout();
            this.PfxCertsGroup.SuspendLayout();
            this.PfxFileGroup.SuspendLayout();
            this.PemTab.SuspendLayout();
            this.PemFileGroup.SuspendLayout();
            this.PemKeyGroup.SuspendLayout();
            this.PpkTab.SuspendLayout();
            this.PpkFileGroup.SuspendLayout();
            this.PpkKeyGroup.SuspendLayout();
            this.PublicKeyTab.SuspendLayout();
            this.PublicKeyDataGroup.SuspendLayout();
            this.PublicKeyFileGroup.SuspendLayout();
            this.SshKeyTab.SuspendLayout();
            this.SshKeyFileGroup.SuspendLayout();
            this.SshKeyDataGroup.SuspendLayout();
            this.KeyFileTab.SuspendLayout();
            this.KeyFileGroup.SuspendLayout();
            this.KeyDataGroup.SuspendLayout();
            this.SecurityKeyTab.SuspendLayout();
            this.SecurityKeyGroup.SuspendLayout();
            this.SecurityKeyCertsGroup.SuspendLayout();
            this.SuspendLayout();
            // 
            // CancelBtn
            // 
            this.CancelBtn.Anchor = ((AnchorStyles.Bottom | AnchorStyles.Right));
            this.CancelBtn.DialogResult = DialogResult.Cancel;
            this.CancelBtn.Location = new System.Drawing.Point(525, 334);
            this.CancelBtn.Name = "CancelBtn";
            this.CancelBtn.Size = new System.Drawing.Size(75, 23);
            this.CancelBtn.TabIndex = 6;
            this.CancelBtn.Text = "&Cancel";
            // 
            // OkBtn
            // 
            this.OkBtn.Anchor = ((AnchorStyles.Bottom | AnchorStyles.Right));
            this.OkBtn.DialogResult = DialogResult.OK;
            this.OkBtn.Enabled = false;
            this.OkBtn.Location = new System.Drawing.Point(444, 334);
            this.OkBtn.Name = "OkBtn";
            this.OkBtn.Size = new System.Drawing.Size(75, 23);
            this.OkBtn.TabIndex = 5;
            this.OkBtn.Text = "&OK";
            this.OkBtn.Click += new EventHandler(OnOkClick);
            // 
            // ClearBtn
            // 
            this.ClearBtn.Anchor = ((AnchorStyles.Bottom | AnchorStyles.Right));
            this.ClearBtn.Enabled = false;
            this.ClearBtn.Location = new System.Drawing.Point(12, 334);
            this.ClearBtn.Name = "ClearBtn";
            this.ClearBtn.Size = new System.Drawing.Size(75, 23);
            this.ClearBtn.TabIndex = 6;
            this.ClearBtn.Text = "Clea&r";
            this.ClearBtn.Click += new EventHandler(OnClearClick);
            // 
            // MainTabs
            // 
            this.MainTabs.Anchor = ((AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right));
            this.MainTabs.Controls.Add(this.SystemStoreTab);
            this.MainTabs.Controls.Add(this.UserStoreTab);
            this.MainTabs.Controls.Add(this.PfxTab);
            this.MainTabs.Controls.Add(this.PemTab);
            this.MainTabs.Controls.Add(this.PpkTab);
            this.MainTabs.Controls.Add(this.PublicKeyTab);
            this.MainTabs.Controls.Add(this.SshKeyTab);
            this.MainTabs.Controls.Add(this.KeyFileTab);
            this.MainTabs.Controls.Add(this.SecurityKeyTab);
            this.MainTabs.Location = new System.Drawing.Point(12, 12);
            this.MainTabs.Name = "MainTabs";
            this.MainTabs.SelectedIndex = 0;
            this.MainTabs.Size = new System.Drawing.Size(588, 316);
            this.MainTabs.TabIndex = 7;
            this.MainTabs.SelectedIndexChanged += new EventHandler(OnTabChanged);
            // 
            // SystemStoreTab
            // 
            this.SystemStoreTab.Controls.Add(this.SystemCertsGroup);
            this.SystemStoreTab.Controls.Add(this.SystemStoreGroup);
            this.SystemStoreTab.Location = new System.Drawing.Point(4, 22);
            this.SystemStoreTab.Name = "SystemStoreTab";
            this.SystemStoreTab.Size = new System.Drawing.Size(580, 290);
            this.SystemStoreTab.TabIndex = 0;
            this.SystemStoreTab.Text = "System Store";
            // 
            // SystemCertsGroup
            // 
            this.SystemCertsGroup.Anchor = ((AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right));
            this.SystemCertsGroup.Controls.Add(this.SystemCertList);
            this.SystemCertsGroup.Location = new System.Drawing.Point(3, 55);
            this.SystemCertsGroup.Name = "SystemCertsGroup";
            this.SystemCertsGroup.Size = new System.Drawing.Size(574, 232);
            this.SystemCertsGroup.TabIndex = 1;
            this.SystemCertsGroup.TabStop = false;
            this.SystemCertsGroup.Text = "Certificates";
            // 
            // SystemCertList
            // 
            this.SystemCertList.AllowColumnReorder = true;
            this.SystemCertList.Anchor = ((AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right));
            this.SystemCertList.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.SystemIssuedToColumn,
            this.SystemIssuedByColumn,
            this.SystemExpiryColumn,
            this.SystemThumbprintColumn});
            this.SystemCertList.FullRowSelect = true;
            this.SystemCertList.HideSelection = false;
            this.SystemCertList.Location = new System.Drawing.Point(6, 19);
            this.SystemCertList.MultiSelect = false;
            this.SystemCertList.Name = "SystemCertList";
            this.SystemCertList.Size = new System.Drawing.Size(562, 207);
            this.SystemCertList.TabIndex = 0;
            this.SystemCertList.UseCompatibleStateImageBehavior = false;
            this.SystemCertList.View = System.Windows.Forms.View.Details;
            this.SystemCertList.Click += new EventHandler(OnCertListClick);
            // 
            // SystemIssuedToColumn
            // 
            this.SystemIssuedToColumn.Text = "Issued To";
            this.SystemIssuedToColumn.Width = 178;
            // 
            // SystemIssuedByColumn
            // 
            this.SystemIssuedByColumn.Text = "Issued By";
            this.SystemIssuedByColumn.Width = 178;
            // 
            // SystemExpiryColumn
            // 
            this.SystemExpiryColumn.Text = "Expiration Date";
            this.SystemExpiryColumn.Width = 85;
            // 
            // SystemThumbprintColumn
            // 
            this.SystemThumbprintColumn.Text = "Thumbprint";
            this.SystemThumbprintColumn.Width = 120;
            // 
            // SystemStoreGroup
            // 
            this.SystemStoreGroup.Anchor = ((AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right));
            this.SystemStoreGroup.Controls.Add(this.SystemStoreCombo);
            this.SystemStoreGroup.Location = new System.Drawing.Point(3, 3);
            this.SystemStoreGroup.Name = "SystemStoreGroup";
            this.SystemStoreGroup.Size = new System.Drawing.Size(574, 46);
            this.SystemStoreGroup.TabIndex = 0;
            this.SystemStoreGroup.TabStop = false;
            this.SystemStoreGroup.Text = "Store";
            // 
            // SystemStoreCombo
            // 
            this.SystemStoreCombo.Anchor = ((AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right));
            this.SystemStoreCombo.Location = new System.Drawing.Point(6, 19);
            this.SystemStoreCombo.Name = "SystemStoreCombo";
            this.SystemStoreCombo.Size = new System.Drawing.Size(562, 21);
            this.SystemStoreCombo.TabIndex = 0;
            this.SystemStoreCombo.SelectedIndexChanged += new EventHandler(OnSystemStoreChanged);
            // 
            // UserStoreTab
            // 
            this.UserStoreTab.Controls.Add(this.UserAccountGroup);
            this.UserStoreTab.Controls.Add(this.UserCertsGroup);
            this.UserStoreTab.Controls.Add(this.UserStoreGroup);
            this.UserStoreTab.Location = new System.Drawing.Point(4, 22);
            this.UserStoreTab.Name = "UserStoreTab";
            this.UserStoreTab.Size = new System.Drawing.Size(580, 290);
            this.UserStoreTab.TabIndex = 1;
            this.UserStoreTab.Text = "User Store";
            // 
            // UserAccountGroup
            // 
            this.UserAccountGroup.Anchor = ((AnchorStyles.Top | AnchorStyles.Right));
            this.UserAccountGroup.Controls.Add(this.CurrentUserLabel);
            this.UserAccountGroup.Controls.Add(this.ChangeUserButton);
            this.UserAccountGroup.Location = new System.Drawing.Point(329, 3);
            this.UserAccountGroup.Name = "UserAccountGroup";
            this.UserAccountGroup.Size = new System.Drawing.Size(248, 46);
            this.UserAccountGroup.TabIndex = 1;
            this.UserAccountGroup.TabStop = false;
            this.UserAccountGroup.Text = "User Account";
            // 
            // CurrentUserLabel
            // 
            this.CurrentUserLabel.Anchor = ((AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right));
            this.CurrentUserLabel.Location = new System.Drawing.Point(6, 22);
            this.CurrentUserLabel.Name = "CurrentUserLabel";
            this.CurrentUserLabel.Size = new System.Drawing.Size(155, 18);
            this.CurrentUserLabel.TabIndex = 0;
            this.CurrentUserLabel.Text = "Current User";
            // 
            // ChangeUserButton
            // 
            this.ChangeUserButton.Location = new System.Drawing.Point(167, 17);
            this.ChangeUserButton.Name = "ChangeUserButton";
            this.ChangeUserButton.Size = new System.Drawing.Size(75, 23);
            this.ChangeUserButton.TabIndex = 1;
            this.ChangeUserButton.Text = "Change...";
            this.ChangeUserButton.Click += new EventHandler(this.OnChangeUserClick);
            // 
            // UserCertsGroup
            // 
            this.UserCertsGroup.Anchor = ((AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right));
            this.UserCertsGroup.Controls.Add(this.UserCertList);
            this.UserCertsGroup.Location = new System.Drawing.Point(3, 55);
            this.UserCertsGroup.Name = "UserCertsGroup";
            this.UserCertsGroup.Size = new System.Drawing.Size(574, 232);
            this.UserCertsGroup.TabIndex = 2;
            this.UserCertsGroup.TabStop = false;
            this.UserCertsGroup.Text = "Certificates";
            // 
            // UserCertList
            // 
            this.UserCertList.Anchor = ((AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right));
            this.UserCertList.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.UserIssuedToColumn,
            this.UserIssuedByColumn,
            this.UserExpiryColumn,
            this.UserThumbprintColumn});
            this.UserCertList.FullRowSelect = true;
            this.UserCertList.HideSelection = false;
            this.UserCertList.Location = new System.Drawing.Point(6, 19);
            this.UserCertList.MultiSelect = false;
            this.UserCertList.Name = "UserCertList";
            this.UserCertList.Size = new System.Drawing.Size(562, 207);
            this.UserCertList.TabIndex = 0;
            this.UserCertList.UseCompatibleStateImageBehavior = false;
            this.UserCertList.View = System.Windows.Forms.View.Details;
            this.UserCertList.Click += new EventHandler(OnCertListClick);
            // 
            // UserIssuedToColumn
            // 
            this.UserIssuedToColumn.Text = "Issued To";
            this.UserIssuedToColumn.Width = 178;
            // 
            // UserIssuedByColumn
            // 
            this.UserIssuedByColumn.Text = "Issued By";
            this.UserIssuedByColumn.Width = 178;
            // 
            // UserExpiryColumn
            // 
            this.UserExpiryColumn.Text = "Expiration Date";
            this.UserExpiryColumn.Width = 85;
            // 
            // UserThumbprintColumn
            // 
            this.UserThumbprintColumn.Text = "Thumbprint";
            this.UserThumbprintColumn.Width = 120;
            // 
            // UserStoreGroup
            // 
            this.UserStoreGroup.Anchor = ((AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right));
            this.UserStoreGroup.Controls.Add(this.UserStoreCombo);
            this.UserStoreGroup.Location = new System.Drawing.Point(3, 3);
            this.UserStoreGroup.Name = "UserStoreGroup";
            this.UserStoreGroup.Size = new System.Drawing.Size(320, 46);
            this.UserStoreGroup.TabIndex = 0;
            this.UserStoreGroup.TabStop = false;
            this.UserStoreGroup.Text = "Store";
            // 
            // UserStoreCombo
            // 
            this.UserStoreCombo.Anchor = ((AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right));
            this.UserStoreCombo.Location = new System.Drawing.Point(6, 19);
            this.UserStoreCombo.Name = "UserStoreCombo";
            this.UserStoreCombo.Size = new System.Drawing.Size(308, 21);
            this.UserStoreCombo.TabIndex = 0;
            this.UserStoreCombo.SelectedIndexChanged += new EventHandler(OnUserStoreChanged);
            // 
            // PfxTab
            // 
            this.PfxTab.Controls.Add(this.PfxCertsGroup);
            this.PfxTab.Controls.Add(this.PfxFileGroup);
            this.PfxTab.Location = new System.Drawing.Point(4, 22);
            this.PfxTab.Name = "PfxTab";
            this.PfxTab.Size = new System.Drawing.Size(580, 290);
            this.PfxTab.TabIndex = 2;
            this.PfxTab.Text = "PFX File";
            // 
            // PfxCertsGroup
            // 
            this.PfxCertsGroup.Anchor = ((AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right));
            this.PfxCertsGroup.Controls.Add(this.PfxCertList);
            this.PfxCertsGroup.Location = new System.Drawing.Point(3, 83);
            this.PfxCertsGroup.Name = "PfxCertsGroup";
            this.PfxCertsGroup.Size = new System.Drawing.Size(574, 204);
            this.PfxCertsGroup.TabIndex = 1;
            this.PfxCertsGroup.TabStop = false;
            this.PfxCertsGroup.Text = "Certificates";
            // 
            // PfxCertList
            // 
            this.PfxCertList.Anchor = ((AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right));
            this.PfxCertList.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.PfxIssuedToColumn,
            this.PfxIssuedByColumn,
            this.PfxExpiryColumn,
            this.PfxThumbprintColumn});
            this.PfxCertList.FullRowSelect = true;
            this.PfxCertList.HideSelection = false;
            this.PfxCertList.Location = new System.Drawing.Point(6, 19);
            this.PfxCertList.MultiSelect = false;
            this.PfxCertList.Name = "PfxCertList";
            this.PfxCertList.Size = new System.Drawing.Size(562, 179);
            this.PfxCertList.TabIndex = 0;
            this.PfxCertList.UseCompatibleStateImageBehavior = false;
            this.PfxCertList.View = System.Windows.Forms.View.Details;
            this.PfxCertList.Click += new EventHandler(OnCertListClick);
            // 
            // PfxIssuedToColumn
            // 
            this.PfxIssuedToColumn.Text = "Issued To";
            this.PfxIssuedToColumn.Width = 178;
            // 
            // PfxIssuedByColumn
            // 
            this.PfxIssuedByColumn.Text = "Issued By";
            this.PfxIssuedByColumn.Width = 178;
            // 
            // PfxExpiryColumn
            // 
            this.PfxExpiryColumn.Text = "Expiration Date";
            this.PfxExpiryColumn.Width = 85;
            // 
            // PfxThumbprintColumn
            // 
            this.PfxThumbprintColumn.Text = "Thumbprint";
            this.PfxThumbprintColumn.Width = 120;
            // 
            // PfxFileGroup
            // 
            this.PfxFileGroup.Anchor = ((AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right));
            this.PfxFileGroup.Controls.Add(this.PfxOpenButton);
            this.PfxFileGroup.Controls.Add(this.ShowPfxPassword);
            this.PfxFileGroup.Controls.Add(this.PfxPasswordLabel);
            this.PfxFileGroup.Controls.Add(this.PfxPathBox);
            this.PfxFileGroup.Controls.Add(this.PfxPasswordBox);
            this.PfxFileGroup.Controls.Add(this.PfxBrowseButton);
            this.PfxFileGroup.Controls.Add(this.PfxFileLabel);
            this.PfxFileGroup.Location = new System.Drawing.Point(3, 3);
            this.PfxFileGroup.Name = "PfxFileGroup";
            this.PfxFileGroup.Size = new System.Drawing.Size(574, 74);
            this.PfxFileGroup.TabIndex = 0;
            this.PfxFileGroup.TabStop = false;
            this.PfxFileGroup.Text = "PFX File";
            // 
            // PfxOpenButton
            // 
            this.PfxOpenButton.Location = new System.Drawing.Point(493, 45);
            this.PfxOpenButton.Name = "PfxOpenButton";
            this.PfxOpenButton.Size = new System.Drawing.Size(75, 23);
            this.PfxOpenButton.TabIndex = 6;
            this.PfxOpenButton.Text = "Op&en";
            this.PfxOpenButton.UseVisualStyleBackColor = true;
            this.PfxOpenButton.Click += new EventHandler(this.OnOpenClick);
            // 
            // ShowPfxPassword
            // 
            this.ShowPfxPassword.AutoSize = true;
            this.ShowPfxPassword.Location = new System.Drawing.Point(385, 49);
            this.ShowPfxPassword.Name = "ShowPfxPassword";
            this.ShowPfxPassword.Size = new System.Drawing.Size(102, 17);
            this.ShowPfxPassword.TabIndex = 5;
            this.ShowPfxPassword.Text = "S&how Password";
            this.ShowPfxPassword.UseVisualStyleBackColor = true;
            this.ShowPfxPassword.CheckedChanged += new EventHandler(this.OnShowPasswordChanged);
            // 
            // PfxPasswordLabel
            // 
            this.PfxPasswordLabel.Location = new System.Drawing.Point(6, 50);
            this.PfxPasswordLabel.Name = "PfxPasswordLabel";
            this.PfxPasswordLabel.Size = new System.Drawing.Size(120, 13);
            this.PfxPasswordLabel.TabIndex = 3;
            this.PfxPasswordLabel.Text = "&Password (Optional):";
            // 
            // PfxPathBox
            // 
            this.PfxPathBox.Anchor = ((AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right));
            this.PfxPathBox.Location = new System.Drawing.Point(132, 18);
            this.PfxPathBox.Name = "PfxPathBox";
            this.PfxPathBox.Size = new System.Drawing.Size(355, 20);
            this.PfxPathBox.TabIndex = 1;
            this.PfxPathBox.TextChanged += new EventHandler(this.OnPfxPathChanged);
            // 
            // PfxPasswordBox
            // 
            this.PfxPasswordBox.Location = new System.Drawing.Point(132, 47);
            this.PfxPasswordBox.Name = "PfxPasswordBox";
            this.PfxPasswordBox.Size = new System.Drawing.Size(200, 20);
            this.PfxPasswordBox.TabIndex = 4;
            this.PfxPasswordBox.UseSystemPasswordChar = true;
            // 
            // PfxBrowseButton
            // 
            this.PfxBrowseButton.Anchor = ((AnchorStyles.Top | AnchorStyles.Right));
            this.PfxBrowseButton.Location = new System.Drawing.Point(493, 16);
            this.PfxBrowseButton.Name = "PfxBrowseButton";
            this.PfxBrowseButton.Size = new System.Drawing.Size(75, 23);
            this.PfxBrowseButton.TabIndex = 2;
            this.PfxBrowseButton.Text = "&Browse...";
            this.PfxBrowseButton.Click += new EventHandler(OnBrowseClick);
            // 
            // PfxFileLabel
            // 
            this.PfxFileLabel.Location = new System.Drawing.Point(6, 21);
            this.PfxFileLabel.Name = "PfxFileLabel";
            this.PfxFileLabel.Size = new System.Drawing.Size(120, 13);
            this.PfxFileLabel.TabIndex = 0;
            this.PfxFileLabel.Text = "PFX &File Location:";
            // 
            // PemTab
            // 
            this.PemTab.Controls.Add(this.PemFileGroup);
            this.PemTab.Controls.Add(this.PemKeyGroup);
            this.PemTab.Location = new System.Drawing.Point(4, 22);
            this.PemTab.Name = "PemTab";
            this.PemTab.Size = new System.Drawing.Size(580, 290);
            this.PemTab.TabIndex = 3;
            this.PemTab.Text = "PEM";
            // 
            // PemFileGroup
            // 
            this.PemFileGroup.Anchor = ((AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right));
            this.PemFileGroup.Controls.Add(this.ShowPemPassword);
            this.PemFileGroup.Controls.Add(this.PemPasswordLabel);
            this.PemFileGroup.Controls.Add(this.PemPasswordBox);
            this.PemFileGroup.Controls.Add(this.PemFileLabel);
            this.PemFileGroup.Controls.Add(this.PemOpenButton);
            this.PemFileGroup.Controls.Add(this.PemPathBox);
            this.PemFileGroup.Controls.Add(this.PemBrowseButton);
            this.PemFileGroup.Location = new System.Drawing.Point(3, 3);
            this.PemFileGroup.Name = "PemFileGroup";
            this.PemFileGroup.Size = new System.Drawing.Size(574, 74);
            this.PemFileGroup.TabIndex = 0;
            this.PemFileGroup.TabStop = false;
            this.PemFileGroup.Text = "PEM File";
            // 
            // ShowPemPassword
            // 
            this.ShowPemPassword.AutoSize = true;
            this.ShowPemPassword.Location = new System.Drawing.Point(385, 49);
            this.ShowPemPassword.Name = "ShowPemPassword";
            this.ShowPemPassword.Size = new System.Drawing.Size(102, 17);
            this.ShowPemPassword.TabIndex = 5;
            this.ShowPemPassword.Text = "S&how Password";
            this.ShowPemPassword.UseVisualStyleBackColor = true;
            this.ShowPemPassword.CheckedChanged += new EventHandler(this.OnShowPasswordChanged);
            // 
            // PemPasswordLabel
            // 
            this.PemPasswordLabel.Location = new System.Drawing.Point(6, 50);
            this.PemPasswordLabel.Name = "PemPasswordLabel";
            this.PemPasswordLabel.Size = new System.Drawing.Size(120, 13);
            this.PemPasswordLabel.TabIndex = 3;
            this.PemPasswordLabel.Text = "&Password (Optional):";
            // 
            // PemPasswordBox
            // 
            this.PemPasswordBox.Location = new System.Drawing.Point(132, 47);
            this.PemPasswordBox.Name = "PemPasswordBox";
            this.PemPasswordBox.Size = new System.Drawing.Size(200, 20);
            this.PemPasswordBox.TabIndex = 4;
            this.PemPasswordBox.UseSystemPasswordChar = true;
            // 
            // PemFileLabel
            // 
            this.PemFileLabel.Location = new System.Drawing.Point(6, 21);
            this.PemFileLabel.Name = "PemFileLabel";
            this.PemFileLabel.Size = new System.Drawing.Size(120, 13);
            this.PemFileLabel.TabIndex = 0;
            this.PemFileLabel.Text = "PEM &File Location:";
            // 
            // PemOpenButton
            // 
            this.PemOpenButton.Anchor = ((AnchorStyles.Top | AnchorStyles.Right));
            this.PemOpenButton.Location = new System.Drawing.Point(493, 45);
            this.PemOpenButton.Name = "PemOpenButton";
            this.PemOpenButton.Size = new System.Drawing.Size(75, 23);
            this.PemOpenButton.TabIndex = 6;
            this.PemOpenButton.Text = "Op&en";
            this.PemOpenButton.Click += new EventHandler(this.OnOpenClick);
            // 
            // PemPathBox
            // 
            this.PemPathBox.Anchor = ((AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right));
            this.PemPathBox.Location = new System.Drawing.Point(132, 18);
            this.PemPathBox.Name = "PemPathBox";
            this.PemPathBox.Size = new System.Drawing.Size(355, 20);
            this.PemPathBox.TabIndex = 1;
            this.PemPathBox.TextChanged += new EventHandler(OnPemPathChanged);
            // 
            // PemBrowseButton
            // 
            this.PemBrowseButton.Anchor = ((AnchorStyles.Top | AnchorStyles.Right));
            this.PemBrowseButton.Location = new System.Drawing.Point(493, 16);
            this.PemBrowseButton.Name = "PemBrowseButton";
            this.PemBrowseButton.Size = new System.Drawing.Size(75, 23);
            this.PemBrowseButton.TabIndex = 2;
            this.PemBrowseButton.Text = "&Browse...";
            this.PemBrowseButton.Click += new EventHandler(OnBrowseClick);
            // 
            // PemKeyGroup
            // 
            this.PemKeyGroup.Anchor = ((AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right));
            this.PemKeyGroup.Controls.Add(this.PemKeyBox);
            this.PemKeyGroup.Location = new System.Drawing.Point(3, 83);
            this.PemKeyGroup.Name = "PemKeyGroup";
            this.PemKeyGroup.Size = new System.Drawing.Size(574, 204);
            this.PemKeyGroup.TabIndex = 1;
            this.PemKeyGroup.TabStop = false;
            this.PemKeyGroup.Text = "PEM-Encoded Key";
            // 
            // PemKeyBox
            // 
            this.PemKeyBox.Anchor = ((AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right));
            this.PemKeyBox.Font = new System.Drawing.Font("Courier New", 8.25F);
            this.PemKeyBox.Location = new System.Drawing.Point(6, 19);
            this.PemKeyBox.Multiline = true;
            this.PemKeyBox.Name = "PemKeyBox";
            this.PemKeyBox.ScrollBars = System.Windows.Forms.ScrollBars.Both;
            this.PemKeyBox.Size = new System.Drawing.Size(562, 179);
            this.PemKeyBox.TabIndex = 0;
            // 
            // PpkTab
            // 
            this.PpkTab.Controls.Add(this.PpkFileGroup);
            this.PpkTab.Controls.Add(this.PpkKeyGroup);
            this.PpkTab.Location = new System.Drawing.Point(4, 22);
            this.PpkTab.Name = "PpkTab";
            this.PpkTab.Size = new System.Drawing.Size(580, 290);
            this.PpkTab.TabIndex = 3;
            this.PpkTab.Text = "PPK";
            // 
            // PpkFileGroup
            // 
            this.PpkFileGroup.Anchor = ((AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right));
            this.PpkFileGroup.Controls.Add(this.ShowPpkPassword);
            this.PpkFileGroup.Controls.Add(this.PpkPasswordLabel);
            this.PpkFileGroup.Controls.Add(this.PpkPasswordBox);
            this.PpkFileGroup.Controls.Add(this.PpkFileLabel);
            this.PpkFileGroup.Controls.Add(this.PpkOpenButton);
            this.PpkFileGroup.Controls.Add(this.PpkPathBox);
            this.PpkFileGroup.Controls.Add(this.PpkBrowseButton);
            this.PpkFileGroup.Location = new System.Drawing.Point(3, 3);
            this.PpkFileGroup.Name = "PpkFileGroup";
            this.PpkFileGroup.Size = new System.Drawing.Size(574, 74);
            this.PpkFileGroup.TabIndex = 0;
            this.PpkFileGroup.TabStop = false;
            this.PpkFileGroup.Text = "PPK File";
            // 
            // ShowPpkPassword
            // 
            this.ShowPpkPassword.AutoSize = true;
            this.ShowPpkPassword.Location = new System.Drawing.Point(385, 49);
            this.ShowPpkPassword.Name = "ShowPpkPassword";
            this.ShowPpkPassword.Size = new System.Drawing.Size(102, 17);
            this.ShowPpkPassword.TabIndex = 5;
            this.ShowPpkPassword.Text = "S&how Password";
            this.ShowPpkPassword.UseVisualStyleBackColor = true;
            this.ShowPpkPassword.CheckedChanged += new EventHandler(this.OnShowPasswordChanged);
            // 
            // PpkPasswordLabel
            // 
            this.PpkPasswordLabel.Location = new System.Drawing.Point(6, 50);
            this.PpkPasswordLabel.Name = "PpkPasswordLabel";
            this.PpkPasswordLabel.Size = new System.Drawing.Size(120, 13);
            this.PpkPasswordLabel.TabIndex = 3;
            this.PpkPasswordLabel.Text = "&Password (Optional):";
            // 
            // PpkPasswordBox
            // 
            this.PpkPasswordBox.Location = new System.Drawing.Point(132, 47);
            this.PpkPasswordBox.Name = "PpkPasswordBox";
            this.PpkPasswordBox.Size = new System.Drawing.Size(200, 20);
            this.PpkPasswordBox.TabIndex = 4;
            this.PpkPasswordBox.UseSystemPasswordChar = true;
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
            this.PpkOpenButton.Anchor = ((AnchorStyles.Top | AnchorStyles.Right));
            this.PpkOpenButton.Location = new System.Drawing.Point(493, 45);
            this.PpkOpenButton.Name = "PpkOpenButton";
            this.PpkOpenButton.Size = new System.Drawing.Size(75, 23);
            this.PpkOpenButton.TabIndex = 6;
            this.PpkOpenButton.Text = "Op&en";
            this.PpkOpenButton.Click += new EventHandler(this.OnOpenClick);
            // 
            // PpkPathBox
            // 
            this.PpkPathBox.Anchor = ((AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right));
            this.PpkPathBox.Location = new System.Drawing.Point(132, 18);
            this.PpkPathBox.Name = "PpkPathBox";
            this.PpkPathBox.Size = new System.Drawing.Size(355, 20);
            this.PpkPathBox.TabIndex = 1;
            this.PpkPathBox.TextChanged += new EventHandler(this.OnPpkPathChanged);
            // 
            // PpkBrowseButton
            // 
            this.PpkBrowseButton.Anchor = ((AnchorStyles.Top | AnchorStyles.Right));
            this.PpkBrowseButton.Location = new System.Drawing.Point(493, 16);
            this.PpkBrowseButton.Name = "PpkBrowseButton";
            this.PpkBrowseButton.Size = new System.Drawing.Size(75, 23);
            this.PpkBrowseButton.TabIndex = 2;
            this.PpkBrowseButton.Text = "&Browse...";
            this.PpkBrowseButton.Click += new EventHandler(OnBrowseClick);
            // 
            // PpkKeyGroup
            // 
            this.PpkKeyGroup.Anchor = ((AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right));
            this.PpkKeyGroup.Controls.Add(this.PpkKeyBox);
            this.PpkKeyGroup.Location = new System.Drawing.Point(3, 83);
            this.PpkKeyGroup.Name = "PpkKeyGroup";
            this.PpkKeyGroup.Size = new System.Drawing.Size(574, 204);
            this.PpkKeyGroup.TabIndex = 1;
            this.PpkKeyGroup.TabStop = false;
            this.PpkKeyGroup.Text = "PEM-Encoded Key";
            // 
            // PpkKeyBox
            // 
            this.PpkKeyBox.Anchor = ((AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right));
            this.PpkKeyBox.Font = new System.Drawing.Font("Courier New", 8.25F);
            this.PpkKeyBox.Location = new System.Drawing.Point(6, 19);
            this.PpkKeyBox.Multiline = true;
            this.PpkKeyBox.Name = "PpkKeyBox";
            this.PpkKeyBox.ScrollBars = System.Windows.Forms.ScrollBars.Both;
            this.PpkKeyBox.Size = new System.Drawing.Size(562, 179);
            this.PpkKeyBox.TabIndex = 0;
            // 
            // PublicKeyTab
            // 
            this.PublicKeyTab.Controls.Add(this.PublicKeyDataGroup);
            this.PublicKeyTab.Controls.Add(this.PublicKeyFileGroup);
            this.PublicKeyTab.Location = new System.Drawing.Point(4, 22);
            this.PublicKeyTab.Name = "PublicKeyTab";
            this.PublicKeyTab.Size = new System.Drawing.Size(580, 290);
            this.PublicKeyTab.TabIndex = 4;
            this.PublicKeyTab.Text = "Public Key / Certificate";
            // 
            // PublicKeyDataGroup
            // 
            this.PublicKeyDataGroup.Anchor = ((AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right));
            this.PublicKeyDataGroup.Controls.Add(this.PublicKeyDataBox);
            this.PublicKeyDataGroup.Location = new System.Drawing.Point(3, 55);
            this.PublicKeyDataGroup.Name = "PublicKeyDataGroup";
            this.PublicKeyDataGroup.Size = new System.Drawing.Size(574, 232);
            this.PublicKeyDataGroup.TabIndex = 1;
            this.PublicKeyDataGroup.TabStop = false;
            this.PublicKeyDataGroup.Text = "Public Key Data";
            // 
            // PublicKeyDataBox
            // 
            this.PublicKeyDataBox.Anchor = ((AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right));
            this.PublicKeyDataBox.Font = new System.Drawing.Font("Courier New", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.PublicKeyDataBox.Location = new System.Drawing.Point(6, 19);
            this.PublicKeyDataBox.Multiline = true;
            this.PublicKeyDataBox.Name = "PublicKeyDataBox";
            this.PublicKeyDataBox.ScrollBars = System.Windows.Forms.ScrollBars.Both;
            this.PublicKeyDataBox.Size = new System.Drawing.Size(562, 207);
            this.PublicKeyDataBox.TabIndex = 0;
            this.PublicKeyDataBox.ModifiedChanged += new EventHandler(OnPublicKeyDataChanged);
            // 
            // PublicKeyFileGroup
            // 
            this.PublicKeyFileGroup.Anchor = ((AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right));
            this.PublicKeyFileGroup.Controls.Add(this.PublicKeyOpenButton);
            this.PublicKeyFileGroup.Controls.Add(this.PublicKeyPathBox);
            this.PublicKeyFileGroup.Controls.Add(this.PublicKeyBrowseButton);
            this.PublicKeyFileGroup.Location = new System.Drawing.Point(3, 3);
            this.PublicKeyFileGroup.Name = "PublicKeyFileGroup";
            this.PublicKeyFileGroup.Size = new System.Drawing.Size(574, 46);
            this.PublicKeyFileGroup.TabIndex = 0;
            this.PublicKeyFileGroup.TabStop = false;
            this.PublicKeyFileGroup.Text = "Public Key";
            // 
            // PublicKeyOpenButton
            // 
            this.PublicKeyOpenButton.Anchor = ((AnchorStyles.Top | AnchorStyles.Right));
            this.PublicKeyOpenButton.Location = new System.Drawing.Point(493, 17);
            this.PublicKeyOpenButton.Name = "PublicKeyOpenButton";
            this.PublicKeyOpenButton.Size = new System.Drawing.Size(75, 23);
            this.PublicKeyOpenButton.TabIndex = 2;
            this.PublicKeyOpenButton.Text = "Op&en";
            this.PublicKeyOpenButton.Click += new EventHandler(this.OnOpenClick);
            // 
            // PublicKeyPathBox
            // 
            this.PublicKeyPathBox.Anchor = ((AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right));
            this.PublicKeyPathBox.Location = new System.Drawing.Point(6, 19);
            this.PublicKeyPathBox.Name = "PublicKeyPathBox";
            this.PublicKeyPathBox.Size = new System.Drawing.Size(400, 20);
            this.PublicKeyPathBox.TabIndex = 0;
            // 
            // PublicKeyBrowseButton
            // 
            this.PublicKeyBrowseButton.Anchor = ((AnchorStyles.Top | AnchorStyles.Right));
            this.PublicKeyBrowseButton.Location = new System.Drawing.Point(412, 17);
            this.PublicKeyBrowseButton.Name = "PublicKeyBrowseButton";
            this.PublicKeyBrowseButton.Size = new System.Drawing.Size(75, 23);
            this.PublicKeyBrowseButton.TabIndex = 1;
            this.PublicKeyBrowseButton.Text = "&Browse...";
            this.PublicKeyBrowseButton.Click += new EventHandler(OnBrowseClick);
            // 
            // SshKeyTab
            // 
            this.SshKeyTab.Controls.Add(this.SshKeyFileGroup);
            this.SshKeyTab.Controls.Add(this.SshKeyDataGroup);
            this.SshKeyTab.Location = new System.Drawing.Point(4, 22);
            this.SshKeyTab.Name = "SshKeyTab";
            this.SshKeyTab.Size = new System.Drawing.Size(580, 290);
            this.SshKeyTab.TabIndex = 5;
            this.SshKeyTab.Text = "SSH Public Key";
            // 
            // SshKeyFileGroup
            // 
            this.SshKeyFileGroup.Anchor = ((AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right));
            this.SshKeyFileGroup.Controls.Add(this.SshOpenButton);
            this.SshKeyFileGroup.Controls.Add(this.SshKeyPathBox);
            this.SshKeyFileGroup.Controls.Add(this.SshBrowseButton);
            this.SshKeyFileGroup.Location = new System.Drawing.Point(3, 3);
            this.SshKeyFileGroup.Name = "SshKeyFileGroup";
            this.SshKeyFileGroup.Size = new System.Drawing.Size(574, 46);
            this.SshKeyFileGroup.TabIndex = 0;
            this.SshKeyFileGroup.TabStop = false;
            this.SshKeyFileGroup.Text = "SSH Public Key";
            // 
            // SshOpenButton
            // 
            this.SshOpenButton.Anchor = ((AnchorStyles.Top | AnchorStyles.Right));
            this.SshOpenButton.Location = new System.Drawing.Point(493, 17);
            this.SshOpenButton.Name = "SshOpenButton";
            this.SshOpenButton.Size = new System.Drawing.Size(75, 23);
            this.SshOpenButton.TabIndex = 2;
            this.SshOpenButton.Text = "Op&en";
            this.SshOpenButton.Click += new EventHandler(this.OnOpenClick);
            // 
            // SshKeyPathBox
            // 
            this.SshKeyPathBox.Anchor = ((AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right));
            this.SshKeyPathBox.Location = new System.Drawing.Point(6, 19);
            this.SshKeyPathBox.Name = "SshKeyPathBox";
            this.SshKeyPathBox.Size = new System.Drawing.Size(400, 20);
            this.SshKeyPathBox.TabIndex = 0;
            // 
            // SshBrowseButton
            // 
            this.SshBrowseButton.Anchor = ((AnchorStyles.Top | AnchorStyles.Right));
            this.SshBrowseButton.Location = new System.Drawing.Point(412, 17);
            this.SshBrowseButton.Name = "SshBrowseButton";
            this.SshBrowseButton.Size = new System.Drawing.Size(75, 23);
            this.SshBrowseButton.TabIndex = 1;
            this.SshBrowseButton.Text = "&Browse...";
            this.SshBrowseButton.Click += new EventHandler(OnBrowseClick);
            // 
            // SshKeyDataGroup
            // 
            this.SshKeyDataGroup.Anchor = ((AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right));
            this.SshKeyDataGroup.Controls.Add(this.SshKeyDataBox);
            this.SshKeyDataGroup.Location = new System.Drawing.Point(3, 55);
            this.SshKeyDataGroup.Name = "SshKeyDataGroup";
            this.SshKeyDataGroup.Size = new System.Drawing.Size(574, 232);
            this.SshKeyDataGroup.TabIndex = 1;
            this.SshKeyDataGroup.TabStop = false;
            this.SshKeyDataGroup.Text = "SSH Public Key Data";
            // 
            // SshKeyDataBox
            // 
            this.SshKeyDataBox.Anchor = ((AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right));
            this.SshKeyDataBox.Font = new System.Drawing.Font("Courier New", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.SshKeyDataBox.Location = new System.Drawing.Point(6, 19);
            this.SshKeyDataBox.Multiline = true;
            this.SshKeyDataBox.Name = "SshKeyDataBox";
            this.SshKeyDataBox.ScrollBars = System.Windows.Forms.ScrollBars.Both;
            this.SshKeyDataBox.Size = new System.Drawing.Size(562, 207);
            this.SshKeyDataBox.TabIndex = 0;
            this.SshKeyDataBox.ModifiedChanged += new EventHandler(OnSshKeyDataChanged);
            // 
            // KeyFileTab
            // 
            this.KeyFileTab.Controls.Add(this.KeyFileGroup);
            this.KeyFileTab.Controls.Add(this.KeyDataGroup);
            this.KeyFileTab.Location = new System.Drawing.Point(4, 22);
            this.KeyFileTab.Name = "KeyFileTab";
            this.KeyFileTab.Size = new System.Drawing.Size(580, 290);
            this.KeyFileTab.TabIndex = 6;
            this.KeyFileTab.Text = "Key File";
            // 
            // KeyFileGroup
            // 
            this.KeyFileGroup.Anchor = ((AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right));
            this.KeyFileGroup.Controls.Add(this.ShowKeyFilePassword);
            this.KeyFileGroup.Controls.Add(this.KeyFileHelpLabel);
            this.KeyFileGroup.Controls.Add(this.KeyFilePasswordLabel);
            this.KeyFileGroup.Controls.Add(this.KeyFilePasswordBox);
            this.KeyFileGroup.Controls.Add(this.KeyFileLabel);
            this.KeyFileGroup.Controls.Add(this.KeyFileOpenButton);
            this.KeyFileGroup.Controls.Add(this.KeyFilePathBox);
            this.KeyFileGroup.Controls.Add(this.KeyFileBrowseButton);
            this.KeyFileGroup.Location = new System.Drawing.Point(3, 3);
            this.KeyFileGroup.Name = "KeyFileGroup";
            this.KeyFileGroup.Size = new System.Drawing.Size(574, 105);
            this.KeyFileGroup.TabIndex = 0;
            this.KeyFileGroup.TabStop = false;
            this.KeyFileGroup.Text = "Key File";
            // 
            // ShowKeyFilePassword
            // 
            this.ShowKeyFilePassword.AutoSize = true;
            this.ShowKeyFilePassword.Location = new System.Drawing.Point(385, 79);
            this.ShowKeyFilePassword.Name = "ShowKeyFilePassword";
            this.ShowKeyFilePassword.Size = new System.Drawing.Size(102, 17);
            this.ShowKeyFilePassword.TabIndex = 3;
            this.ShowKeyFilePassword.Text = "S&how Password";
            this.ShowKeyFilePassword.UseVisualStyleBackColor = true;
            this.ShowKeyFilePassword.CheckedChanged += new EventHandler(this.OnShowPasswordChanged);
            // 
            // KeyFilePasswordLabel
            // 
            this.KeyFilePasswordLabel.Location = new System.Drawing.Point(6, 80);
            this.KeyFilePasswordLabel.Name = "KeyFilePasswordLabel";
            this.KeyFilePasswordLabel.Size = new System.Drawing.Size(120, 13);
            this.KeyFilePasswordLabel.TabIndex = 3;
            this.KeyFilePasswordLabel.Text = "&Password (Optional):";
            // 
            // KeyFilePasswordBox
            // 
            this.KeyFilePasswordBox.Location = new System.Drawing.Point(132, 77);
            this.KeyFilePasswordBox.Name = "KeyFilePasswordBox";
            this.KeyFilePasswordBox.Size = new System.Drawing.Size(200, 20);
            this.KeyFilePasswordBox.TabIndex = 2;
            this.KeyFilePasswordBox.UseSystemPasswordChar = true;
            // 
            // KeyFileLabel
            // 
            this.KeyFileLabel.Location = new System.Drawing.Point(6, 51);
            this.KeyFileLabel.Name = "KeyFileLabel";
            this.KeyFileLabel.Size = new System.Drawing.Size(120, 13);
            this.KeyFileLabel.TabIndex = 0;
            this.KeyFileLabel.Text = "&File Location:";
            // 
            // KeyFileOpenButton
            // 
            this.KeyFileOpenButton.Anchor = ((AnchorStyles.Top | AnchorStyles.Right));
            this.KeyFileOpenButton.Location = new System.Drawing.Point(493, 75);
            this.KeyFileOpenButton.Name = "KeyFileOpenButton";
            this.KeyFileOpenButton.Size = new System.Drawing.Size(75, 23);
            this.KeyFileOpenButton.TabIndex = 4;
            this.KeyFileOpenButton.Text = "Op&en";
            this.KeyFileOpenButton.Click += new EventHandler(this.OnOpenClick);
            // 
            // KeyFilePathBox
            // 
            this.KeyFilePathBox.Anchor = ((AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right));
            this.KeyFilePathBox.Location = new System.Drawing.Point(132, 48);
            this.KeyFilePathBox.Name = "KeyFilePathBox";
            this.KeyFilePathBox.Size = new System.Drawing.Size(355, 20);
            this.KeyFilePathBox.TabIndex = 0;
            this.KeyFilePathBox.TextChanged += new EventHandler(OnKeyFilePathChanged);
            // 
            // KeyFileBrowseButton
            // 
            this.KeyFileBrowseButton.Anchor = ((AnchorStyles.Top | AnchorStyles.Right));
            this.KeyFileBrowseButton.Location = new System.Drawing.Point(493, 46);
            this.KeyFileBrowseButton.Name = "KeyFileBrowseButton";
            this.KeyFileBrowseButton.Size = new System.Drawing.Size(75, 23);
            this.KeyFileBrowseButton.TabIndex = 1;
            this.KeyFileBrowseButton.Text = "&Browse...";
            this.KeyFileBrowseButton.Click += new EventHandler(OnBrowseClick);
            // 
            // KeyDataGroup
            // 
            this.KeyDataGroup.Anchor = ((AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right));
            this.KeyDataGroup.Controls.Add(this.KeyFormatLabel);
            this.KeyDataGroup.Controls.Add(this.KeyFormatBox);
            this.KeyDataGroup.Controls.Add(this.KeyDataBox);
            this.KeyDataGroup.Location = new System.Drawing.Point(3, 114);
            this.KeyDataGroup.Name = "KeyDataGroup";
            this.KeyDataGroup.Size = new System.Drawing.Size(574, 173);
            this.KeyDataGroup.TabIndex = 1;
            this.KeyDataGroup.TabStop = false;
            this.KeyDataGroup.Text = "Key Data";
            // 
            // KeyFormatLabel
            // 
            this.KeyFormatLabel.Location = new System.Drawing.Point(6, 16);
            this.KeyFormatLabel.Name = "KeyFormatLabel";
            this.KeyFormatLabel.Size = new System.Drawing.Size(120, 13);
            this.KeyFormatLabel.TabIndex = 1;
            this.KeyFormatLabel.Text = "Key Format :";
            // 
            // KeyFormatBox
            // 
            this.KeyFormatBox.Location = new System.Drawing.Point(132, 13);
            this.KeyFormatBox.Name = "KeyFormatBox";
            this.KeyFormatBox.ReadOnly = true;
            this.KeyFormatBox.Size = new System.Drawing.Size(200, 20);
            this.KeyFormatBox.TabIndex = 2;
            // 
            // KeyDataBox
            // 
            this.KeyDataBox.Anchor = ((AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right));
            this.KeyDataBox.Font = new System.Drawing.Font("Courier New", 8.25F);
            this.KeyDataBox.Location = new System.Drawing.Point(6, 39);
            this.KeyDataBox.Multiline = true;
            this.KeyDataBox.Name = "KeyDataBox";
            this.KeyDataBox.ScrollBars = System.Windows.Forms.ScrollBars.Both;
            this.KeyDataBox.Size = new System.Drawing.Size(562, 128);
            this.KeyDataBox.TabIndex = 4;
            // 
            // KeyFileHelpLabel
            // 
            this.KeyFileHelpLabel.Anchor = ((AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right));
            this.KeyFileHelpLabel.ForeColor = System.Drawing.SystemColors.ControlText;
            this.KeyFileHelpLabel.Location = new System.Drawing.Point(6, 16);
            this.KeyFileHelpLabel.Name = "KeyFileHelpLabel";
            this.KeyFileHelpLabel.Size = new System.Drawing.Size(562, 26);
            this.KeyFileHelpLabel.TabIndex = 6;
            this.KeyFileHelpLabel.Text = "Use the Browse button below to select a private key file. Key files of all standa" +
                "rd formats are supported including: PFX, PPK, OpenSSH, PEM, etc. After selecting" +
                " a file enter the password (if any) and press Open to load the key.";
            // 
            // SecurityKeyTab
            // 
            this.SecurityKeyTab.Controls.Add(this.SecurityKeyGroup);
            this.SecurityKeyTab.Controls.Add(this.SecurityKeyCertsGroup);
            this.SecurityKeyTab.Location = new System.Drawing.Point(4, 22);
            this.SecurityKeyTab.Name = "SecurityKeyTab";
            this.SecurityKeyTab.Size = new System.Drawing.Size(580, 290);
            this.SecurityKeyTab.TabIndex = 6;
            this.SecurityKeyTab.Text = "Security Key";
            // 
            // SecurityKeyGroup
            // 
            this.SecurityKeyGroup.Anchor = ((AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right));
            this.SecurityKeyGroup.Controls.Add(this.PkcsLibraryLabel);
            this.SecurityKeyGroup.Controls.Add(this.PkcsLibraryBox);
            this.SecurityKeyGroup.Controls.Add(this.PkcsBrowseButton);
            this.SecurityKeyGroup.Controls.Add(this.SecurityKeyLabel);
            this.SecurityKeyGroup.Controls.Add(this.SecurityKeyCombo);
            this.SecurityKeyGroup.Controls.Add(this.PinLabel);
            this.SecurityKeyGroup.Controls.Add(this.PinBox);
            this.SecurityKeyGroup.Controls.Add(this.SecurityKeyOpenButton);
            this.SecurityKeyGroup.Location = new System.Drawing.Point(3, 3);
            this.SecurityKeyGroup.Name = "SecurityKeyGroup";
            this.SecurityKeyGroup.Size = new System.Drawing.Size(574, 105);
            this.SecurityKeyGroup.TabIndex = 0;
            this.SecurityKeyGroup.TabStop = false;
            this.SecurityKeyGroup.Text = "Security Key";
            // 
            // PkcsLibraryLabel
            // 
            this.PkcsLibraryLabel.Location = new System.Drawing.Point(6, 21);
            this.PkcsLibraryLabel.Name = "PkcsLibraryLabel";
            this.PkcsLibraryLabel.Size = new System.Drawing.Size(130, 13);
            this.PkcsLibraryLabel.TabIndex = 0;
            this.PkcsLibraryLabel.Text = "PKCS#11 &Library:";
            // 
            // PkcsLibraryBox
            // 
            this.PkcsLibraryBox.Location = new System.Drawing.Point(140, 18);
            this.PkcsLibraryBox.Name = "PkcsLibraryBox";
            this.PkcsLibraryBox.Size = new System.Drawing.Size(347, 20);
            this.PkcsLibraryBox.TabIndex = 1;
            this.PkcsLibraryBox.TextChanged += new EventHandler(this.OnPkcsLibraryChanged);
            // 
            // PkcsBrowseButton
            // 
            this.PkcsBrowseButton.Anchor = ((AnchorStyles.Top | AnchorStyles.Right));
            this.PkcsBrowseButton.Location = new System.Drawing.Point(493, 16);
            this.PkcsBrowseButton.Name = "PkcsBrowseButton";
            this.PkcsBrowseButton.Size = new System.Drawing.Size(75, 23);
            this.PkcsBrowseButton.TabIndex = 2;
            this.PkcsBrowseButton.Text = "&Browse...";
            this.PkcsBrowseButton.Click += new EventHandler(OnBrowseClick);
            // 
            // SecurityKeyLabel
            // 
            this.SecurityKeyLabel.Location = new System.Drawing.Point(6, 51);
            this.SecurityKeyLabel.Name = "SecurityKeyLabel";
            this.SecurityKeyLabel.Size = new System.Drawing.Size(130, 13);
            this.SecurityKeyLabel.TabIndex = 0;
            this.SecurityKeyLabel.Text = "Security Key (PKCS #11)";
            // 
            // SecurityKeyCombo
            // 
            this.SecurityKeyCombo.Location = new System.Drawing.Point(140, 48);
            this.SecurityKeyCombo.Name = "SecurityKeyCombo";
            this.SecurityKeyCombo.Size = new System.Drawing.Size(347, 20);
            this.SecurityKeyCombo.TabIndex = 1;
            this.SecurityKeyCombo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.SecurityKeyCombo.Items.Add("(No security key found)");
            this.SecurityKeyCombo.SelectedIndex = 0;
            this.SecurityKeyCombo.Enabled = false;
            // 
            // PinLabel
            // 
            this.PinLabel.Location = new System.Drawing.Point(6, 81);
            this.PinLabel.Name = "PinLabel";
            this.PinLabel.Size = new System.Drawing.Size(130, 13);
            this.PinLabel.TabIndex = 0;
            this.PinLabel.Text = "&PIN:";
            // 
            // PinBox
            // 
            this.PinBox.Location = new System.Drawing.Point(140, 78);
            this.PinBox.Name = "PinBox";
            this.PinBox.Size = new System.Drawing.Size(347, 20);
            this.PinBox.UseSystemPasswordChar = true;
            this.PinBox.TabIndex = 1;
            this.PinBox.Enabled = false;
            // 
            // SecurityKeyOpenButton
            // 
            this.SecurityKeyOpenButton.Anchor = ((AnchorStyles.Top | AnchorStyles.Right));
            this.SecurityKeyOpenButton.Location = new System.Drawing.Point(493, 76);
            this.SecurityKeyOpenButton.Name = "bBrowsePKCS11Lib";
            this.SecurityKeyOpenButton.Size = new System.Drawing.Size(75, 23);
            this.SecurityKeyOpenButton.TabIndex = 2;
            this.SecurityKeyOpenButton.Text = "&Open";
            this.SecurityKeyOpenButton.Enabled = false;
            this.SecurityKeyOpenButton.Click += new EventHandler(OnSecurityKeyOpenClick);
            // 
            // SecurityKeyCertsGroup
            // 
            this.SecurityKeyCertsGroup.Anchor = ((AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right));
            this.SecurityKeyCertsGroup.Controls.Add(this.SecurityKeyCertList);
            this.SecurityKeyCertsGroup.Location = new System.Drawing.Point(3, 110);
            this.SecurityKeyCertsGroup.Name = "gbSecurityKeyData";
            this.SecurityKeyCertsGroup.Size = new System.Drawing.Size(574, 184);
            this.SecurityKeyCertsGroup.TabIndex = 1;
            this.SecurityKeyCertsGroup.TabStop = false;
            this.SecurityKeyCertsGroup.Text = "Certificates";
            // 
            // SecurityKeyCertList
            // 
            this.SecurityKeyCertList.Anchor = ((AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right));
            this.SecurityKeyCertList.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
                this.SecurityKeyIssuedToColumn,
            this.SecurityKeyIssuedByColumn,
            this.SecurityKeyExpiryColumn,
            this.SecurityKeyThumbprintColumn});
            this.SecurityKeyCertList.FullRowSelect = true;
            this.SecurityKeyCertList.HideSelection = false;
            this.SecurityKeyCertList.Location = new System.Drawing.Point(6, 19);
            this.SecurityKeyCertList.MultiSelect = false;
            this.SecurityKeyCertList.Name = "SecurityKeyCertList";
            this.SecurityKeyCertList.Size = new System.Drawing.Size(562, 156);
            this.SecurityKeyCertList.TabIndex = 0;
            this.SecurityKeyCertList.UseCompatibleStateImageBehavior = false;
            this.SecurityKeyCertList.View = System.Windows.Forms.View.Details;
            this.SecurityKeyCertList.Click += new EventHandler(OnCertListClick);
            // 
            // SecurityKeyIssuedToColumn
            // 
            this.SecurityKeyIssuedToColumn.Text = "Issued To";
            this.SecurityKeyIssuedToColumn.Width = 178;
            // 
            // SecurityKeyIssuedByColumn
            // 
            this.SecurityKeyIssuedByColumn.Text = "Issued By";
            this.SecurityKeyIssuedByColumn.Width = 178;
            // 
            // SecurityKeyExpiryColumn
            // 
            this.SecurityKeyExpiryColumn.Text = "Expiration Date";
            this.SecurityKeyExpiryColumn.Width = 85;
            // 
            // SecurityKeyThumbprintColumn
            // 
            this.SecurityKeyThumbprintColumn.Text = "Thumbprint";
            this.SecurityKeyThumbprintColumn.Width = 120;
            // 
            // KeySelectorForm
            // 
            this.AcceptButton = this.OkBtn;
            this.CancelButton = this.CancelBtn;
            this.ClientSize = new System.Drawing.Size(612, 369);
            this.Controls.Add(this.MainTabs);
            this.Controls.Add(this.OkBtn);
            this.Controls.Add(this.ClearBtn);
            this.Controls.Add(this.CancelBtn);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Name = "KeySelectorForm";
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "Select a Public Key or Certificate";
            this.MainTabs.ResumeLayout(false);
            this.SystemStoreTab.ResumeLayout(false);
            this.SystemCertsGroup.ResumeLayout(false);
            this.SystemStoreGroup.ResumeLayout(false);
            this.UserStoreTab.ResumeLayout(false);
            this.UserAccountGroup.ResumeLayout(false);
            this.UserCertsGroup.ResumeLayout(false);
            this.UserStoreGroup.ResumeLayout(false);
            this.PfxTab.ResumeLayout(false);
            this.PfxCertsGroup.ResumeLayout(false);
            this.PfxFileGroup.ResumeLayout(false);
            this.PfxFileGroup.PerformLayout();
            this.PemTab.ResumeLayout(false);
            this.PemFileGroup.ResumeLayout(false);
            this.PemFileGroup.PerformLayout();
            this.PemKeyGroup.ResumeLayout(false);
            this.PemKeyGroup.PerformLayout();
            this.PpkTab.ResumeLayout(false);
            this.PpkFileGroup.ResumeLayout(false);
            this.PpkFileGroup.PerformLayout();
            this.PpkKeyGroup.ResumeLayout(false);
            this.PpkKeyGroup.PerformLayout();
            this.PublicKeyTab.ResumeLayout(false);
            this.PublicKeyDataGroup.ResumeLayout(false);
            this.PublicKeyDataGroup.PerformLayout();
            this.PublicKeyFileGroup.ResumeLayout(false);
            this.PublicKeyFileGroup.PerformLayout();
            this.SshKeyTab.ResumeLayout(false);
            this.SshKeyFileGroup.ResumeLayout(false);
            this.SshKeyFileGroup.PerformLayout();
            this.SshKeyDataGroup.ResumeLayout(false);
            this.SshKeyDataGroup.PerformLayout();
            this.KeyFileTab.ResumeLayout(false);
            this.KeyFileGroup.ResumeLayout(false);
            this.KeyFileGroup.PerformLayout();
            this.KeyDataGroup.ResumeLayout(false);
            this.KeyDataGroup.PerformLayout();
            this.ResumeLayout(false);
		}
		
		// Private members below this point
		private void OnClearClick(object o, EventArgs ea) {
			// Clear empties the file path boxes and every tab's Tag. The path changes also fire
			// their TextChanged handlers, which reset the related password and key boxes.
			SystemCertList.SelectedItems.Clear();
			UserCertList.SelectedItems.Clear();
			PfxCertList.SelectedItems.Clear();
			
			this.PfxPathBox.Text = this.PemPathBox.Text = PpkPathBox.Text = KeyFilePathBox.Text = "";
			// Nulling every Tag means that returning to any tab shows no remembered choice.
			for(int i=0; i< MainTabs.TabCount; i++)
				MainTabs.TabPages[i].Tag = null;
			
			// With the selected tab's Tag now null and the paths empty, this leaves OK and Clear
			// disabled.
			this.UpdateSelection();
		}
		
		/// <summary>
		/// UpdateSelection also enables OK when only a file path exists. In that case currentKey is
		/// null, so the file is opened here before closing.
		/// </summary>
		private void OnOkClick(object o, EventArgs ea) {
			// The PFX and store tabs are not listed, so on those tabs nothing is opened here and
			// only an already chosen entry is returned.
			if (currentKey == null) {
				if(MainTabs.SelectedTab == PemTab) { // read the PEM data if it was not opened yet
					this.OnOpenClick(PemOpenButton, null);
				} else if(MainTabs.SelectedTab == PpkTab) {
					this.OnOpenClick(PpkOpenButton, null);
				} else if(MainTabs.SelectedTab == PublicKeyTab) {
					this.OnOpenClick(PublicKeyOpenButton, null);
				} else if(MainTabs.SelectedTab == SshKeyTab) {
					this.OnOpenClick(SshOpenButton, null);
				} else if(MainTabs.SelectedTab == KeyFileTab) {
					this.OnOpenClick(KeyFileOpenButton, null);
				} 
			}
			// OnOpenClick shows its own error box and does not throw, so the dialog still closes
			// with OK even when that open failed, and currentKey then stays null.
			DialogResult = DialogResult.OK;
		}

		/// <summary>
		/// The store name lists are reloaded every time a store tab is shown. The tab's earlier
		/// choice, kept in its Tag, is then selected again in the rebuilt list.
		/// </summary>
		private void OnTabChanged(object o, EventArgs ea) {
			// In the designer there is no backend to call, so nothing is loaded.
			if (DesignMode)
                return;

			// LoadStoreNames sets the combo's SelectedIndex to 0, which fires the store change
			// handler and refills the certificate list. The previous choice can only be reselected
			// after that.
			if (MainTabs.SelectedTab == SystemStoreTab) {
				LoadStoreNames(SystemStoreType, SystemStoreCombo);
				// The Tag is read before SelectCertificate overwrites it, so the old handle is
				// what gets matched against the new rows.
				SelectCertificate(SystemCertList, SystemStoreTab.Tag as CertificateHandle);
			} else if (MainTabs.SelectedTab == UserStoreTab) {
				LoadUserStores();
				SelectCertificate(UserCertList, UserStoreTab.Tag as CertificateHandle);
			} else if (MainTabs.SelectedTab == PfxTab) {
				SelectCertificate(PfxCertList, PfxTab.Tag as CertificateHandle);
			}
			
			this.UpdateSelection();
		}
		
		/// <summary>
		/// Chain, key list, error and log events are received but ignored. Only FireCertList and
		/// FireStoreList feed the dialog's state.
		/// </summary>
		void ICertificateEvents.FireCertChain(System.Byte[] certificate, string subject, string issuer, string validFrom, int certStatus, int reason) {
			
		}
		
		/// <summary>
		/// Builds one CertListItem per certificate the backend reports. LoadCertificates and
		/// OnSecurityKeyOpenClick read these items after ListCertificates returns.
		/// </summary>
		void ICertificateEvents.FireCertList(System.Byte[] certificate, string subject, string issuer, string validFrom, bool moreCertificates) {
			// In private-key mode only events whose moreCertificates flag is true are kept.
			// Otherwise every event is kept.
			if (!privateKeyOnly || moreCertificates) {
				// When backend.I() equals Pkcs11Type, the certificate bytes go into the second
				// argument in place of backend.T().
				if (backend.I() == Pkcs11Type) {
					certItems.Add(new CertListItem(backend.I(), certificate, backend.v(), certificate));
				} else {
					certItems.Add(new CertListItem(backend.I(), backend.T(), backend.v(), certificate));
				}
			}
			
		}
		
		/// <summary>
		/// Ignored, since no tab lists keys through this callback.
		/// </summary>
		void ICertificateEvents.FireKeyList(string fileName, int fileType, string fileFingerprint, int encAlgorithm) {
			
		}

		void ICertificateEvents.FireError(int e, string m) {
			
		}
		
		/// <summary>
		/// Collected for LoadStoreNames, which moves the names into a combo box once the listing
		/// call returns.
		/// </summary>
		void ICertificateEvents.FireStoreList(string storeName) {
			storeNames.Add(storeName);
		}
		
		void ICertificateEvents.FireLog(int l, string msg, string logType) {
			
		}

		/// <summary>
		///  The key or certificate selected as result of the choice made by the user. Null if no key was selected.
		/// </summary>
		protected CertificateHandle CurrentEntry {
			// Null until some tab has a Tag and UpdateSelection has run.
			get {
				return currentKey;
			}
			// Restores a handle to the UI in two passes. The first switch picks the tab,
			// OnTabChanged reloads it, and the second switch loads the handle's details into that
			// tab. The tab must be selected first, because every Load method ends in
			// UpdateSelection, which reads the selected tab's Tag.
			set {
				// Any failure while reloading shows a message box and leaves the dialog open on
				// whatever tab was reached.
				try {
					if (value != null) {
						// A type code missing from this switch leaves the current tab selected.
						switch (value.Y()) {
						case UserStoreType: { MainTabs.SelectedTab = UserStoreTab; break; }
						case SystemStoreType: { MainTabs.SelectedTab = SystemStoreTab; break; }
						case PfxFileType: { MainTabs.SelectedTab = PfxTab; break; }
						case PemFileType: { MainTabs.SelectedTab = PemTab; break; }
						case PpkFileType: { MainTabs.SelectedTab = PpkTab; break; }
						case PublicKeyFileType:
						// The code one above PublicKeyFileType is also shown on the public key
						// tab. LoadPublicKey treats it as data with no file path.
						case PublicKeyFileType + 1: { MainTabs.SelectedTab = PublicKeyTab; break; }
						case SshPublicKeyBlobType:
						case SshPublicKeyFileType: { MainTabs.SelectedTab = SshKeyTab; break; }
						case Pkcs11Type: { MainTabs.SelectedTab = SecurityKeyTab; break; }
						}
					} 
					else {
						// A null value falls back to the system store tab with nothing selected.
						MainTabs.SelectedTab = SystemStoreTab;
					}

					// Called explicitly because assigning SelectedTab raises no change event when
					// that tab was already selected.
					OnTabChanged(null, null); // Reset UI  

					// For store types, SelectCertificate matches the handle against rows that
					// OnTabChanged has just reloaded. For file types, the file is opened again.
					if (value != null) {
						switch (value.Y()) {
						case UserStoreType: { this.SelectCertificate(UserCertList, value); break; }
						case SystemStoreType: { this.SelectCertificate(SystemCertList, value); break; }
						case PfxFileType: { LoadPfx(value); break; }
						case PemFileType: { this.LoadPem(value); break; }
						case PpkFileType: { this.LoadPpk(value); break; }
						case PublicKeyFileType: 
						case PublicKeyFileType + 1: { this.LoadPublicKey(value); break; }
						case SshPublicKeyBlobType: 
						case SshPublicKeyFileType: { LoadSshPublicKey(value); break; }
						case Pkcs11Type: { this.LoadSecurityKey(value); break; }
						}
					}
				} 
				catch (Exception ex) {
					// The setter reports errors itself, so callers never see an exception from
					// assigning CurrentEntry.
					MessageBox.Show(this, ex.Message, "Error Reloading Certificate", MessageBoxButtons.OK, MessageBoxIcon.Error); 
				}
			}
		}


		private void LoadUserStores() {
			string domain = System.Environment.UserDomainName;
			string un = System.Environment.UserName;
			// For example, domain "CORP" and user "ann" display as "CORP\ann".
			if (domain.Length > 0) {
				CurrentUserLabel.Text = domain + "\\" + un;
			} else {
				CurrentUserLabel.Text = un;
			}
			this.LoadStoreNames(UserStoreType, UserStoreCombo);
        }
		
		/// <summary>
		/// Fills a store combo for the given store type. Selecting its first entry fires the
		/// combo's SelectedIndexChanged handler, which sets the store and loads its certificates.
		/// </summary>
		private void LoadStoreNames(int type, ComboBox cb) {
			// Cleared first so names left from an earlier listing are not added twice.
			storeNames.Clear();
			cb.Items.Clear();
			// The type is passed to the backend before the listing call, as in every other backend
			// sequence in this form.
			backend.G(type);

			switch(type) { 
				case UserStoreType:
					ListStores(); break;
				case SystemStoreType:
					ListCertStores(); break;
			}

			// Relies on FireStoreList having added the names during the ListStores or
			// ListCertStores call above.
			foreach (string storeName in storeNames) {
				cb.Items.Add(storeName);
			}
			// With no stores, no index is set, so the certificate list is not reloaded and keeps
			// its earlier rows.
			if (cb.Items.Count > 0) {
				cb.SelectedIndex = 0;
			}
			// Cleared again so the next listing starts empty.
			storeNames.Clear();
		}
		
		/// <summary>
		/// Passes the type, the password and the store name, converted with ByteArrayHelper.nL, to
		/// the backend in that order. LoadCertificates depends on this having run first.
		/// </summary>
		private void SetStore(int type, string store, string password) {
			backend.G(type);
			backend.e(password);
			backend.l(ByteArrayHelper.nL(store));

			return;
		}
		
		/// <summary>
		/// User stores are opened with an empty password.
		/// </summary>
		private void OnUserStoreChanged(object o, EventArgs ea) {
			SetStore(UserStoreType, (string) ((ComboBox) o).SelectedItem, "");
			this.LoadCertificates(UserCertList);
		}

		private void OnSystemStoreChanged(object o, EventArgs ea) {
			SetStore(SystemStoreType, (string) ((ComboBox) o).SelectedItem, "");
			this.LoadCertificates(SystemCertList);
		}
		
		/// <summary>
		/// Rebuilds the ListView from a fresh certificate listing. Each row keeps its CertListItem
		/// in Tag so that clicks and reselection can get the handle back.
		/// </summary>
		private void LoadCertificates(ListView lv) {

			lv.Items.Clear();
			lv.Focus();
			// certItems is shared with the security key tab, so it must be emptied before
			// FireCertList refills it.
			certItems.Clear();
			ListCertificates();
			foreach (CertListItem cert in certItems) {
				// When firstCertOnly is set, the PFX list stops after its first row. Other lists
				// are never limited.
				if (firstCertOnly && lv == PfxCertList && lv.Items.Count > 0) {
					break;
				}
				ListViewItem li = new ListViewItem();
				// A row whose date fails FormatDate, or whose fields throw, is skipped silently
				// instead of aborting the whole list.
				try {
					if(reversedSubjects) { 
						li.Text = ReverseSubject(cert.k());
						li.SubItems.Add(ReverseSubject(cert.G())); 
					} else {
						li.Text = cert.k();
						li.SubItems.Add(cert.G());
					}
					// Columns are subject, issuer, short expiry date and the value from cert.Q().
					// The fourth column is what LoadSecurityKey matches on.
					li.SubItems.Add(FormatDate(cert.v()));
					li.SubItems.Add(cert.Q());

					li.Tag = cert;

					lv.Items.Add(li);
				} 
				catch (Exception) {
				}
				
			}
			// Emptied again so the next listing starts clean.
			certItems.Clear();
		}
		
		
		// Properly parses a LDAP string into its discrete name-value pairs.  
		// Commas appearing in the "value" part of these pairs are escaped with
		// a '\' character or quoted, and should not be treated as delimiters between them.
		private string ReverseSubject(string source) {
			// Splits on top-level commas only and joins the parts in reverse order with ", ". For
			// example, CN=a, O="b, c", C=US yields the parts CN=a, O="b, c" and C=US, and returns
			// C=US, O="b, c", CN=a. Leading blanks of each later part are trimmed, but blanks
			// before a comma are kept.
			System.String result = "" ;
			System.Collections.Generic.List<string> subStrings = new System.Collections.Generic.List<string>();

			// Tokenize the source string into its individual pairs
			while (source.Length > 0)  {
				// Fastidiously keep track of our state as we're looking through characters
				bool saw_quote = false ;
				bool saw_comma = false ;
				for (int i = 0 ; i < source.Length ; i++)  {
					char c = source[i] ;
					// Skips the backslash and the character after it, so an escaped comma or quote
					// never ends a part or toggles quoting.
					if (c == '\\') {
						// skip over the escaped character                
						i++ ;     
						continue;
					} else if (saw_quote) {
						// Inside quotes, everything up to the closing quote is skipped, including
						// commas.
						if (c == '"') {
							saw_quote = false ;
						}
						continue;
					} else {
						if (c == '"') {
							saw_quote = true ;
							continue;
						} else if (c == ',')  {
							// Each comma ends the part being scanned. The rest is rescanned from
							// its start by the outer while loop.
							saw_comma = true ;
							subStrings.Add(source.Substring(0, i));
							// TrimStart(null) removes leading whitespace.
							source = source.Substring(i + 1).TrimStart(null) ;
							break;
						}
					}
				}
				// The last part, or a string with no top-level comma, is taken whole, and emptying
				// source ends the loop.
				if (!saw_comma) {
					subStrings.Add(source);
					source = "";
				}   
			}

			// Recompose the list of pairs in reverse order
			for (int i = subStrings.Count - 1 ; i >= 0 ; i--) {
				// The separator is added only between parts, so a single part comes back
				// unchanged.
				if (result.Length > 0) result += ", ";
				result += subStrings[i];
			}      
			return result;
		}
				
		/// <summary>
		/// Maps the clicked list to its tab, clears that tab's choice, and stores the selected
		/// row's handle only after backend.f accepts it.
		/// </summary>
		private void OnCertListClick(object o, EventArgs ea) {
			ListView lv = o as ListView;
			TabPage tp = null;
			if (lv == SystemCertList) tp = SystemStoreTab;
			if (lv == UserCertList) tp = UserStoreTab;
			if (lv == PfxCertList) tp = PfxTab;
			if (lv == SecurityKeyCertList) tp = SecurityKeyTab;
			
			// Clearing first means a click on empty space, or a handle that fails to load, leaves
			// the tab with no choice and OK disabled.
			tp.Tag = null;
			try {
				if (lv != null && lv.SelectedItems.Count > 0) {
					// Rows carry their CertListItem in Tag, as set by LoadCertificates and
					// OnSecurityKeyOpenClick.
					CertificateHandle key = ((CertListItem) lv.SelectedItems[0].Tag).Y();
					
					backend.f(key);
					tp.Tag = key;
				} 
			}
			catch (Exception ex) {
				MessageBox.Show(this, ex.Message, "Error Loading Certificate", MessageBoxButtons.OK, MessageBoxIcon.Error); 
			}
			this.UpdateSelection();
		}
		
		/// <summary>
		/// Reselects the row whose handle equals pk on both EA() and wm(). The tab's Tag ends up as
		/// the list's own handle when a row matches, or as pk itself when none does.
		/// </summary>
		private void SelectCertificate(ListView lv, CertificateHandle pk) {
			lv.SelectedItems.Clear();
			lv.Focus();

			TabPage tp = null;
			if (lv == SystemCertList) tp = SystemStoreTab;
			if (lv == UserCertList) tp = UserStoreTab;
			if (lv == PfxCertList) tp = PfxTab;

			// Set before the search, so a handle that matches no row still stays the tab's choice.
			tp.Tag = pk;
			if (pk == null) {
				lv.SelectedIndices.Clear();
				this.UpdateSelection();
			} else {
				foreach (ListViewItem li in lv.Items) {
					CertificateHandle key = ((CertListItem) li.Tag).Y();
					// The first matching row wins, and the loop stops there.
					if (key.EA() == pk.EA() && key.wm() == pk.wm()) {
						li.Selected = true;
						li.Focused = true;
						// The list's own handle replaces pk, so later reads get the handle created
						// by the current listing.
						tp.Tag = key;
						break;
					}
				}
				this.UpdateSelection();
			}
		}
		
		/// <summary>
		/// Picks the file filter by button and fills the matching path box. Only the PFX browse
		/// goes on to open the file, after asking for its password.
		/// </summary>
		private void OnBrowseClick(object o, EventArgs ea) {
			// For PFX, a chosen file leads straight to the password prompt in OnOpenClick.
			// Cancelling the file dialog does nothing.
			if (o == PfxBrowseButton) {
				if(BrowseFile(PfxPathBox, "PFX Files (*.pfx;*.p12)|*.pfx;*.p12")) {
					this.OnOpenClick(PfxBrowseButton,ea);
				}
			} else if (o == PublicKeyBrowseButton) {
				this.BrowseFile(PublicKeyPathBox, "Certificate Files (*.cer;*.der)|*.cer;*.der");
			} else if (o == SshBrowseButton) {
				this.BrowseFile(SshKeyPathBox, "SSH Public Key Files (*)|*");
			} else if (o == PpkBrowseButton) {
				this.BrowseFile(PpkPathBox, "PuTTY Private Key Files (*.ppk)|*.ppk");
			} else if (o == PkcsBrowseButton) {
				this.BrowseFile(PkcsLibraryBox, "PKCS#11 Library (*.dll)|*.dll");
			} else if (o == KeyFileBrowseButton) {
				this.ShowFileDialog(KeyFilePathBox, "All Files (*.*)|*.*|PFX Files (*.pfx;*.p12)|*.pfx;*.p12|PuTTY Private Key Files (*.ppk)|*.ppk|Private Key Files (*.pem;*.priv)|*.pem;*.priv", false);
			} else if (privateKeyOnly) {
				// The PEM browse button is the one left over for the final branches, and
				// private-key mode offers only private key extensions.
				this.BrowseFile(PemPathBox, "Private Key Files (*.pem;*.priv)|*.pem;*.priv");
			} else {
				this.BrowseFile(PemPathBox, "Public Key Files (*.pem;*.pub)|*.pem;*.pub|Private Key Files (*.priv)|*.priv");
			}
		}
						
		/// <summary>
		/// Browsing through this helper always gets "All Files" added as a final filter option.
		/// </summary>
		private bool BrowseFile(TextBox tb, string filter) {
			return ShowFileDialog(tb, filter, true);
		}

		/// <summary>
		/// The filter is changed only when append is true. With append false, the Filter property
		/// must already hold the filter wanted.
		/// </summary>
		private bool ShowFileDialog(TextBox tb, string filter, bool append) {
			// For example, "PPK (*.ppk)|*.ppk" becomes "PPK (*.ppk)|*.ppk|All Files (*.*)|*.*".
			if (append) KeyFileDialog.Filter = filter + "|All Files (*.*)|*.*";
			// Returns true only when the user confirmed a file, which then replaces the box's
			// text.
			if (KeyFileDialog.ShowDialog() == DialogResult.OK) {
				tb.Text = KeyFileDialog.FileName;
                return true;
            } else return false;
			
		}
				
		/// <summary>
		/// Restores a PFX handle: fills the path and password, opens the file as a store, lists its
		/// certificates and reselects the matching one.
		/// </summary>
		private void LoadPfx(CertificateHandle x) {
			// Setting the path fires OnPfxPathChanged, which clears the password box, the
			// certificate list and the tab's Tag. The password must therefore be filled in after
			// this line.
			this.PfxPathBox.Text = ByteArrayHelper.nT(x.Q());
			// The password is read from the handle's f() value and passed on to SetStore below.
			this.PfxPasswordBox.Text = x.f();

			this.SetStore(PfxFileType, this.PfxPathBox.Text, this.PfxPasswordBox.Text);
			this.LoadCertificates(this.PfxCertList);
			// Reselecting sets PfxTab.Tag to the matching row's handle, or to x itself if no row
			// matches.
			this.SelectCertificate(this.PfxCertList, x);
			
			this.UpdateSelection(); 
		}
		
		/// <summary>
		/// Shows the handle's ET() text and, if present, the encoded T() data below it, then makes
		/// the handle the PEM tab's choice.
		/// </summary>
		private void LoadPem(CertificateHandle pk) {
			this.PemPathBox.Text = ByteArrayHelper.nT(pk.Q());
			// Filled after the path, because OnPemPathChanged clears the password and key boxes
			// when the path changes.
			this.PemPasswordBox.Text = pk.f();
			this.PemKeyBox.Text = pk.ET();

			// The encoded block is appended on a new line only when it is not empty.
			string b64 = ByteArrayHelper.nT(pk.T());
			if (b64.Length > 0) {
				this.PemKeyBox.Text += ("\r\n" + b64);
			}
			this.PemTab.Tag = pk;
			this.UpdateSelection();
		}

		/// <summary>
		/// Same steps as LoadPem, applied to the PPK controls and tab.
		/// </summary>
		private void LoadPpk(CertificateHandle o) {
			this.PpkPathBox.Text = ByteArrayHelper.nT(o.Q());
			this.PpkPasswordBox.Text = o.f();
			this.PpkKeyBox.Text = o.ET();
			string b64 = ByteArrayHelper.nT(o.T());
			if (b64.Length > 0) {
				this.PpkKeyBox.Text += ("\r\n" + b64);
			}
			this.PpkTab.Tag = o;
			this.UpdateSelection(); 
		}
		
		/// <summary>
		/// ModifiedChanged fires when the Modified flag flips, so this runs on the first user edit
		/// after LoadPublicKey reset the flag. Empty text clears the tab's choice.
		/// </summary>
		private void OnPublicKeyDataChanged(object o, EventArgs ea) {
			// A false flag here means the flip was a reset by code, not an edit, so nothing is
			// parsed.
			if(PublicKeyDataBox.Modified) {
				try {
					string public_key_data = PublicKeyDataBox.Text.ToString();
					if(public_key_data.Length == 0) {
						LoadPublicKey(null);
					} else {
						LoadPublicKey(new CertificateHandle(ByteArrayHelper.nL(public_key_data)));
					}
				} catch (Exception ex) {
					// Resetting the flag lets the next edit flip it again and trigger another
					// parse attempt.
					PublicKeyDataBox.Modified = false;
					MessageBox.Show(this, ex.Message, "Error Parsing Public Key Data", MessageBoxButtons.OK, MessageBoxIcon.Error); 
				}
			}
		}

		/// <summary>
		/// Fills the public key tab from a handle, or clears it for null. The handle becomes the
		/// tab's Tag either way.
		/// </summary>
		private void LoadPublicKey(CertificateHandle pw) {
			if (pw != null){
				// A handle of PublicKeyFileType shows its file path and its T() data. Any other
				// handle shows its Q() data as the text, with no path.
				if (pw.Y() == PublicKeyFileType) {
					PublicKeyPathBox.Text = ByteArrayHelper.nT(pw.Q());
					PublicKeyDataBox.Text = ByteArrayHelper.nT(pw.T());
				} else {
					PublicKeyPathBox.Text = "";
					PublicKeyDataBox.Text = ByteArrayHelper.nT(pw.Q());
				}
			} else {
				PublicKeyPathBox.Text = "";
				PublicKeyDataBox.Text = "";
			}
			PublicKeyDataBox.Modified = false;	// We explicitly set the text-box's contents, so make sure we don't re-parse them
			this.PublicKeyTab.Tag = pw as Object;
			this.UpdateSelection();
		}
		
		/// <summary>
		/// Same edit-then-parse pattern as OnPublicKeyDataChanged, but the typed text is wrapped as
		/// an SSH public key blob.
		/// </summary>
		private void OnSshKeyDataChanged(object o, EventArgs ea) {
			if (SshKeyDataBox.Modified) {
				try {
					string public_key_data = SshKeyDataBox.Text;
					if(public_key_data.Length == 0) {
						LoadSshPublicKey(null);
					} else {
						// Blob handles carry no password, and the "*" argument matches the one
						// used for every file handle built in OnOpenClick.
						LoadSshPublicKey(new CertificateHandle(SshPublicKeyBlobType, ByteArrayHelper.nL(public_key_data), "", "*"));
					}
				} catch (Exception ex) {
					// Reset so that the next edit raises ModifiedChanged again.
					SshKeyDataBox.Modified = false;
					MessageBox.Show(this, ex.Message, "Error Parsing SSH Public Key Data", MessageBoxButtons.OK, MessageBoxIcon.Error); 
				}
			}
		}

		/// <summary>
		/// Shows the handle's T() data, or nothing for null, and records the handle as the SSH
		/// tab's choice.
		/// </summary>
		private void LoadSshPublicKey(CertificateHandle spk) {
			if (spk != null){
				SshKeyDataBox.Text = ByteArrayHelper.nT(spk.T());
			} else {
				SshKeyDataBox.Text = "";
			}
			// Cleared because assigning Text above is not a user edit and must not be parsed
			// again.
			SshKeyDataBox.Modified = false;
			this.SshKeyTab.Tag = spk;
			this.UpdateSelection();
		}
		
		/// <summary>
		/// Fills the key file tab from a handle opened with AutoDetectType. The format the handle
		/// reports through Y() decides what the data box and format box show.
		/// </summary>
		private void LoadKeyFile(CertificateHandle la) {
			int fmt = la.Y();
			this.KeyFilePathBox.Text = ByteArrayHelper.nT(la.Q());
			// Filled after the path, because OnKeyFilePathChanged clears the password, format and
			// data boxes when the path changes.
			this.KeyFilePasswordBox.Text = la.f();

			if(fmt == PfxFileType) {
				this.KeyDataBox.Text = String.Format("Certificate Details: {0}  Subject: {1}{0}  Issuer: {2}{0}  Exp Date: {3}{0}{0}Note: If your PFX file contains multiple certificates use the PFX tab to select the desired certificate.", "\r\n", la.EY(), la.EA(), la.Ef());
			} else {
				this.KeyDataBox.Text = la.ET();
				string b64 = ByteArrayHelper.nT(la.T());
				if (b64.Length > 0) {
					this.KeyDataBox.Text += ("\r\n" + b64);
				}
			}
			// Only PFX, PEM and PPK are named. Any other format leaves the format box as it was.
			if( fmt == PfxFileType) {
				KeyFormatBox.Text = "PFX";
			} else if( fmt == PemFileType) {
				KeyFormatBox.Text = "PEM";
			} else if( fmt == PpkFileType) {
				KeyFormatBox.Text = "PPK";
			} 
			this.KeyFileTab.Tag = la;
			this.UpdateSelection(); 
		}

		/// <summary>
		/// Restores a PKCS#11 choice. It sets the library path, rebuilds the slot list, selects the
		/// saved slot, enters the PIN, lists the certificates and selects the one whose thumbprint
		/// column equals SSHpk.wN(). Any mismatch ends in a message box.
		/// </summary>
		private void LoadSecurityKey(CertificateHandle SSHpk) {
			try {
				bool foundCert = false;
				bool foundSlot = false;

				//hexify the store info for the dll: "PKCS11ParseStore=HEXIFIEDSTORENAME;PASSWORD"
				byte[] temp = SSHpk.Q();
				// Hex-encodes the handle's Q() bytes into uppercase pairs, for example byte 0x3A
				// becomes "3A", because the Config request embeds the store name as hex text.
				int j = 0;
				char[] hexStoreName = new char[temp.Length * 2];

				for (int i = 0; i < temp.Length; ++i) {
					byte x;

					// High nibble first. A value of 10 or more maps to 'A' through 'F', and
					// anything lower maps to '0' through '9'.
					x = (byte)((temp[i] & 0xf0) >> 4);
					hexStoreName[j++] = (char)(x > 9 ? x - 10 + 'A' : x + '0');

					x = (byte)(temp[i] & 0x0f);
					hexStoreName[j++] = (char)(x > 9 ? x - 10 + 'A' : x + '0');
				}


				//set the pkcs11 lib, pin, slot, and certificate in the UI
				string fullStore = Config("PKCS11ParseStore=" + new string(hexStoreName) + ";" + SSHpk.f());
				// The reply is read as semicolon-separated fields: the library path first, then
				// the slot id.
				string[] storeArr = fullStore.Split(new char[] { ';' });
				//set the dll path
				PkcsLibraryBox.Text = storeArr[0];
				// The slot list is rebuilt directly instead of waiting for the next timer tick.
				UpdateSlotList(GetSlots());
				//select the right slot
				for (int i = 0; i < SecurityKeyCombo.Items.Count; i++) {
					string dev = SecurityKeyCombo.Items[i] as string;
					// A combo entry's slot id is the text before its first colon, as
					// FormatSlotDescription writes it.
					j = dev.IndexOf(":");
					string slotDev = dev.Substring(0, j);
					if (slotDev == storeArr[1]) {
						SecurityKeyCombo.SelectedIndex = i;
						foundSlot = true;
						break;
					}
				}
				// Stops before entering the PIN or listing certificates when the saved slot is no
				// longer present.
				if (!foundSlot)
					throw new Exception("PKCS11 Slot doesn't match");

				//set pin
				PinBox.Text = SSHpk.f();
				//set certificates
				OnSecurityKeyOpenClick(null, null);
				// OnSecurityKeyOpenClick has just refilled the list, so the rows here belong to
				// the selected slot.
				for (int i = 0; i < SecurityKeyCertList.Items.Count; i++) {
                    ListViewItem li = SecurityKeyCertList.Items[i];
					// The fourth column holds the same value that LoadCertificates and
					// OnSecurityKeyOpenClick put there from cert.Q().
					if (li.SubItems[3].Text == SSHpk.wN()) {
						SecurityKeyCertList.SelectedIndices.Clear();
						SecurityKeyCertList.SelectedIndices.Add(i);
						SecurityKeyTab.Tag = ((CertListItem) li.Tag).Y();
						this.UpdateSelection();
						foundCert = true;
						break;
					}
				}
				// Reaching here means the slot opened but no certificate matched.
				if (!foundCert)
					throw new Exception("PKCS11 certificate doesn't match");

			} catch (Exception e) {
				// Errors are shown without being thrown again, so the CurrentEntry setter still
				// completes.
				MessageBox.Show(this,"Failed to load PKCS11 certificate: " + e.Message) ;
			}
		}

		//opens the key or certificate chosen on the current tab
		private void OnOpenClick(object o, EventArgs ea) {
			// Builds a CertificateHandle from the current tab's path and password and loads it
			// into that tab. Any error from building or loading the handle is shown in a message
			// box.
			try {
				// Reached from OnBrowseClick after a PFX file is chosen. The password prompt
				// repeats until the file loads or the user cancels.
				if(o == PfxBrowseButton) {
					PfxOpenDialog pfxp = new PfxOpenDialog();
					// Each pass asks for a password. A load failure shows an error and loops back
					// to the prompt.
					for (;;) {
						if (DialogResult.OK == pfxp.ShowDialog(this)) {
							this.PfxPasswordBox.Text = pfxp.n();
							this.ShowPfxPassword.Checked = pfxp.k();
						} else {
							// Cancelling the password prompt leaves the path filled in but opens
							// nothing.
							return;
						}
						// This inner catch keeps load errors inside the retry loop instead of
						// letting them reach the outer handler.
						try {
							LoadPfx(new CertificateHandle(PfxFileType, PfxPathBox.Text, PfxPasswordBox.Text, "*"));
							break;
						} catch (Exception e) {
							MessageBox.Show(this, e.Message, "Error Opening PFX Certificate", MessageBoxButtons.OK, MessageBoxIcon.Error); 
						}
					}

				} else if(o == PfxOpenButton) {
					// The Open button loads the PFX with whatever password is already in the box,
					// with no prompt and no retry.
					LoadPfx(new CertificateHandle(PfxFileType, PfxPathBox.Text, PfxPasswordBox.Text, "*"));
				} else if(o == PemOpenButton) {
					LoadPem(new CertificateHandle(PemFileType, PemPathBox.Text, PemPasswordBox.Text, "*"));

				} else if(o == PpkOpenButton) {
					LoadPpk(new CertificateHandle(PpkFileType, PpkPathBox.Text, PpkPasswordBox.Text, "*"));

				} else if(o == PublicKeyOpenButton) {
					LoadPublicKey(new CertificateHandle(PublicKeyPathBox.Text));
				
				} else if(o == SshOpenButton) {
					LoadSshPublicKey(new CertificateHandle(SshPublicKeyFileType, SshKeyPathBox.Text, "", "*"));

				} else if(o == KeyFileOpenButton) {
					// AutoDetectType lets the handle decide the format, which LoadKeyFile then
					// reads back through Y().
					LoadKeyFile(new CertificateHandle(AutoDetectType, KeyFilePathBox.Text, KeyFilePasswordBox.Text, "*"));
				}

			} catch (Exception e) {
				// A failed open leaves the tab's earlier Tag in place.
				MessageBox.Show(this, e.Message, "Error Opening File", MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		
		}
		
		/// <summary>
		/// Sets currentKey from the selected tab's Tag. OK is enabled when a key is chosen or, on
		/// file tabs, when the typed path names an existing file. Clear always mirrors OK.
		/// </summary>
		private void UpdateSelection() {
			// A Tag that is not a CertificateHandle reads as null, meaning nothing is selected.
			CertificateHandle key = MainTabs.SelectedTab.Tag as CertificateHandle;
			currentKey = key;
			OkBtn.Enabled = currentKey != null;
			
			// A file that exists but is not opened yet still enables OK. OnOkClick then opens it
			// for every file tab except the PFX tab.
			if (!OkBtn.Enabled) {
				if (MainTabs.SelectedTab == PfxTab) {
					OkBtn.Enabled = System.IO.File.Exists(PfxPathBox.Text);
				} else if (MainTabs.SelectedTab == PemTab) {
					OkBtn.Enabled = System.IO.File.Exists(PemPathBox.Text);
				} else if (MainTabs.SelectedTab == PpkTab) { 
					OkBtn.Enabled = System.IO.File.Exists(PpkPathBox.Text);
				} else if (MainTabs.SelectedTab == PublicKeyTab) {
					OkBtn.Enabled = System.IO.File.Exists(PublicKeyPathBox.Text);
				} else if (MainTabs.SelectedTab == SshKeyTab) {
					OkBtn.Enabled = System.IO.File.Exists(SshKeyPathBox.Text);
				} else if (MainTabs.SelectedTab == KeyFileTab) {
					OkBtn.Enabled = System.IO.File.Exists(KeyFilePathBox.Text);
				}
			}
		
			// Clear is disabled whenever OK is, so an empty tab offers nothing to clear.
			ClearBtn.Enabled = OkBtn.Enabled;
		}
		
		/// <summary>
		/// Lets the user pick another account, passes its details to userStore and reloads the
		/// store names. Any failure calls userStore.b() and reports the error.
		/// </summary>
		private void OnChangeUserClick(object o, EventArgs ea) {
			try {
				UserChangeDialog dlg = new UserChangeDialog();
				// Earlier settings are handed to the dialog only when some exist.
				if (this.userSettings != null) dlg.r(this.userSettings);
				
				dlg.v(ResourceManager);
					
				if (dlg.ShowDialog(this) == DialogResult.OK) {
					// LoadUserStores runs only after the account is set, so the combo lists that
					// account's stores.
					this.userStore.S(dlg.c(), dlg.o());
					this.LoadUserStores();
				}
			} catch (Exception ex) {
				this.userStore.b();
				MessageBox.Show(this, ex.Message, "Failed User Change", MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
 
		}
		
		/// <summary>
		/// Each checkbox controls only its own password box. Checking it shows the text, and
		/// unchecking masks it again.
		/// </summary>
		private void OnShowPasswordChanged(object o, EventArgs ea) {
			if (o == ShowPfxPassword) {
				this.PfxPasswordBox.UseSystemPasswordChar = !ShowPfxPassword.Checked;
			} else if (o == ShowPemPassword) {
				this.PemPasswordBox.UseSystemPasswordChar = !ShowPemPassword.Checked;
			} else if (o == ShowPpkPassword) {
				this.PpkPasswordBox.UseSystemPasswordChar = !ShowPpkPassword.Checked;
			} else if (o == ShowKeyFilePassword) {
				this.KeyFilePasswordBox.UseSystemPasswordChar = !ShowKeyFilePassword.Checked;
			}
		}

		/// <summary>
		/// A new path makes the earlier password, key text and choice stale, so all three are
		/// cleared and OK is recomputed.
		/// </summary>
		private void OnPpkPathChanged(object o, EventArgs ea) {
			this.PpkPasswordBox.ResetText();
			this.PpkKeyBox.ResetText();
			this.PpkTab.Tag = null;
			this.UpdateSelection();
		}

		private void OnPemPathChanged(object o, EventArgs ea) {
			this.PemPasswordBox.ResetText();
			this.PemKeyBox.ResetText();
			this.PemTab.Tag = null;
			this.UpdateSelection();
		}

		/// <summary>
		/// For PFX, the certificate list is emptied as well, since its rows came from the previous
		/// file.
		/// </summary>
		private void OnPfxPathChanged(object o, EventArgs ea) {
			this.PfxPasswordBox.ResetText();
			this.PfxCertList.Items.Clear();
			this.PfxTab.Tag = null;
			this.UpdateSelection();
		}

		/// <summary>
		/// Clearing the format and data boxes keeps an earlier file's details from showing next to
		/// the new path.
		/// </summary>
		private void OnKeyFilePathChanged(object o, EventArgs ea) {
			this.KeyFilePasswordBox.ResetText();
			this.KeyFormatBox.ResetText();
			this.KeyDataBox.ResetText();
			this.KeyFileTab.Tag = null;
			this.UpdateSelection();
		}

        /// <summary>
        /// Read-only. The user change dialog receives it through dlg.v.
        /// </summary>
        public System.Resources.ResourceManager ResourceManager {
            get {
                return resourceManager;
            }
        }
		
		/// <summary>
		/// This method retrieves the list of pkcs11 slots from the PKCS11 dll.
		/// Each element has the form ["slotID", "version", "deviceName", "manufacturerID", "serialNumber"]
		/// </summary>
		/// <returns>An ArrayList of string[5]s containing information about available pkcs11 slots</returns>
		private System.Collections.ArrayList GetSlots() {
			// Each line of the reply that is not empty describes one slot. Empty lines are dropped
			// by the split below.
			ArrayList ret = new ArrayList();

			//parse each slot info
			string slotData = Config("PKCS11ListSlots");
			// Lines are split on CRLF only, so a reply using bare LF separators would come back as
			// one line.
			string[] slots = slotData.Split(new string[] { "\r\n" }, System.StringSplitOptions.RemoveEmptyEntries);
			for (int i = 0; i < slots.Length; i++) {
				// Fields 1 and 3 of each line are skipped. A line with fewer than seven fields
				// throws IndexOutOfRangeException, which callers catch.
				string[] slot = slots[i].Split(new char[] { ';' });
				string id = slot[0];
				string version = slot[2];
				string dev = slot[4];
				string man = slot[5];
				string serial = slot[6];
				// Entry order is id, version, device, manufacturer, serial, which is the order
				// FormatSlotDescription reads.
				ret.Add(new string[] { id, version, dev, man, serial });
			}

			return ret;
		}

		/// <summary>
		/// This method updates the list of pkcs11 slots in the UI.
		/// </summary>
		/// <param name="slotDescriptions">The list of pkcs11 slots to add to the UI.</param>
		private void UpdateSlotList(System.Collections.ArrayList slotDescriptions) {
			// Replaces all entries, including the placeholder, and selects the first slot when any
			// exist.
			SecurityKeyCombo.Items.Clear();
			foreach (string[] slotDesc in slotDescriptions) {
				SecurityKeyCombo.Items.Add(FormatSlotDescription(slotDesc));
			}
			if (SecurityKeyCombo.Items.Count > 0) {
				SecurityKeyCombo.SelectedIndex = 0;
			} 

			// Enables or disables the PIN box, Open button and combo to match whether any slot was
			// found.
			UpdateSecurityKeyControls();
		}

		/// <summary>
		/// This method builds the pkcs11 slot description string "id: dev (man, s/n: serial, version)"
		/// </summary>
		/// <param name="slotInfo">The pkcs11 slot information to use in building the string</param>
		/// <returns></returns>
		private string FormatSlotDescription(string[] slotInfo) {
			// For example, {"1","v2","Token","Maker","123"} formats as "1: Token (Maker, s/n: 123,
			// v2)". The id before the colon is what OnSecurityKeyOpenClick and LoadSecurityKey
			// split back out.
			string id = slotInfo[0];
			string version = slotInfo[1];
			string dev = slotInfo[2];
			string man = slotInfo[3];
			string serial = slotInfo[4];
			return id + ": " + dev + " (" + man + ", s/n: " + serial + ", " + version + ")";
		}

		/// <summary>
		/// This method retrieves the list of certificates from the selected pkcs11 device and loads them into the list in the UI.
		/// </summary>
		private void OnSecurityKeyOpenClick(object o, EventArgs ea) {
			// Lists the certificates on the selected slot using the entered library path and PIN,
			// and shows them in the same four columns as the store lists.
			SecurityKeyCertList.Items.Clear();
			certItems.Clear();
			try {

				// With no selection the slot id is empty. Otherwise it is the text before the
				// first colon.
				string slot = (SecurityKeyCombo.SelectedItem == null ? "" : ((string)SecurityKeyCombo.SelectedItem).Split(new char[] { ':' })[0]);
				backend.G(Pkcs11Type);
				backend.l(System.Text.Encoding.UTF8.GetBytes(PkcsLibraryBox.Text));
				backend.e(PinBox.Text);

				// The slot id must be sent before ListCertificates, after the type, library and
				// PIN have been passed to the backend.
				Config("PKCS11SlotId=" + slot);

				// certItems is filled by FireCertList during this call. Unlike LoadCertificates,
				// it is not cleared afterwards.
				ListCertificates();
				foreach (CertListItem cert in certItems) {
					ListViewItem li = new ListViewItem();
					if (reversedSubjects) {
						li.Text = ReverseSubject(cert.k());
						li.SubItems.Add(ReverseSubject(cert.G()));
					} else {
						li.Text = cert.k();
						li.SubItems.Add(cert.G());
					}
					// A bad date here throws into the outer catch, which empties the whole list
					// instead of skipping one row.
					li.SubItems.Add(FormatDate(cert.v()));
					li.SubItems.Add(cert.Q());

					li.Tag = cert;

					SecurityKeyCertList.Items.Add(li);
				}
			} catch (Exception ex) {
				// Rows added before the failure are removed, so a failed open never shows a
				// partial list.
				SecurityKeyCertList.Items.Clear();
				/* capture the message to help the user decode the problem  *
				 * a little better.  Intended to make the process easier to *
				 * understand.                                               */
				string msg = ex.Message; 
				// Names such as CKR_PIN_INCORRECT are PKCS#11 return codes. A plain explanation is
				// put in front of the original message so the user can still see the raw code.
				if (msg.Contains("CKR_PIN_INCORRECT")) msg = "The specified PIN is incorrect: " + msg;
				if (msg.Contains("CKR_PIN_INVALID")) msg = "The specified PIN contains invalid characters: " + msg;
				if (msg.Contains("CKR_PIN_LEN_RANGE")) msg = "The specified PIN is either too long or too short: " + msg;
				if (msg.Contains("CKR_PIN_EXPIRED")) msg = "The specified PIN is expired: " + msg;
				if (msg.Contains("CKR_PIN_LOCKED")) msg = "An incorrect PIN has been entered too many times. The key is locked: " + msg;
				MessageBox.Show(this, msg);
			}

		}

		/// <summary>
		/// This method disables the pkcs11 certs controls if there are no pkcs11 slots.
		/// </summary>
		private void UpdateSecurityKeyControls() {
			// An empty combo gets the placeholder entry back, and the PIN box, Open button and
			// combo are disabled. The PIN is cleared so it is not reused for another device.
			if (SecurityKeyCombo.Items.Count == 0) {
				SecurityKeyCombo.Enabled = false;
				SecurityKeyCombo.Items.Add("(No security key found)");
				SecurityKeyCombo.SelectedIndex = 0;
				SecurityKeyCertList.Items.Clear();
				PinBox.Enabled = false;
				SecurityKeyOpenButton.Enabled = false;
				PinBox.Text = "";
			} else {
				SecurityKeyCombo.Enabled = true;
				PinBox.Enabled = true;
				SecurityKeyOpenButton.Enabled = true;
			}
		}

		/// <summary>
		/// This method passes the pkcs11 dll to the backend whenever its path is edited in the UI.
		/// </summary>
		private void OnPkcsLibraryChanged(object o, EventArgs ea) {
            // Runs on every keystroke, so the path is passed on only once it names an existing
            // file. Partial paths never reach the backend.
            try {
				// Errors from the backend, such as an invalid library, are shown in a message box
				// and are not thrown again.
				if (System.IO.File.Exists(PkcsLibraryBox.Text)) {
					Config("PKCS11DllPath=" + PkcsLibraryBox.Text);
				}
			} catch (Exception e) {
				MessageBox.Show(this, "Invalid PKCS11 file: " + e.Message);
			}
		}

		/// <summary>
		/// Wrapper for the user store listing. The names arrive through FireStoreList.
		/// </summary>
		private void ListStores() {
			backend.ky();
		}

		private void ListCertStores() {
			backend.kO();
		}

		/// <summary>
		/// Wrapper for the certificate listing. Callers must set the store or slot first, and the
		/// results arrive through FireCertList.
		/// </summary>
		private void ListCertificates() {
			backend.kT();
		}

		/// <summary>
		/// Every PKCS#11 setting and query goes through this single entry point, and the reply is
		/// returned unchanged.
		/// </summary>
		private string Config(string propertyString) {
			string ret = backend.Ci(propertyString);
			return ret;
		}
	}
	#endregion
}
