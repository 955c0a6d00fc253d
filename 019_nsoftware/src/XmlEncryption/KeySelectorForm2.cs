/*
 * Implements a modal WinForms dialog for picking a certificate or key from one of several sources:
 * the system or user certificate stores, PFX, PEM and PPK files, a public key or certificate file,
 * an SSH public key, a generic key file, or a PKCS#11 security key. Each tab remembers its current
 * pick in its TabPage.Tag, and UpdateSelection copies the selected tab's Tag into
 * selectedCertificate and enables OK and Clear. Store and certificate listing goes through the
 * CryptoSession. The ICryptoEvents handlers append to the stores and certificates buffers, which
 * the loaders read after each blocking list call returns and then clear. The constructor hides
 * tabs according to its two flags, and a 500 ms timer polls PKCS#11 slots while the Security Key
 * tab is open.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Text;
using System.Resources;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace XmlEncryption
{
	/// <summary>
	/// Summary description for KeySelectorForm.
	/// </summary>
	internal class KeySelectorForm2 : Form, ICryptoEvents
	{
		protected System.Windows.Forms.CheckBox pfxShowPasswordCheck;
		protected System.Windows.Forms.CheckBox ppkShowPasswordCheck;
		protected System.Windows.Forms.CheckBox pemShowPasswordCheck;
		protected System.Windows.Forms.CheckBox keyFileShowPasswordCheck;
		protected System.Windows.Forms.Timer refreshTimer;
		protected Button cancelButton;
		protected Button okButton;
		protected Button clearButton;
		protected TabControl mainTabs;
		protected TabPage systemStoreTab;
		protected TabPage userStoreTab;
		protected TabPage pfxFileTab;
		protected TabPage pemFileTab;
		protected TabPage ppkFileTab;
		protected TabPage publicKeyTab;
		protected TabPage sshPublicKeyTab;
		protected TabPage keyFileTab;
		protected System.Windows.Forms.Label keyFileDescriptionLabel;
		protected GroupBox systemStoreGroup;
		protected GroupBox systemCertificatesGroup;
		protected ComboBox systemStoreCombo;
		protected ListView systemCertList;
		protected ColumnHeader systemIssuedToColumn;
		protected ColumnHeader systemIssuedByColumn;
		protected ColumnHeader systemExpirationColumn;
		protected ColumnHeader systemThumbprintColumn;
		protected GroupBox userCertificatesGroup;
		protected ListView userCertList;
		protected ColumnHeader userIssuedToColumn;
		protected ColumnHeader userIssuedByColumn;
		protected ColumnHeader userExpirationColumn;
		protected ColumnHeader userThumbprintColumn;
		protected GroupBox userStoreGroup;
		protected ComboBox userStoreCombo;
		protected GroupBox userAccountGroup;
		protected System.Windows.Forms.Label currentUserLabel;
		protected Button changeUserButton;
		protected GroupBox pfxCertificatesGroup;
		protected ListView pfxCertList;
		protected ColumnHeader pfxIssuedToColumn;
		protected ColumnHeader pfxIssuedByColumn;
		protected ColumnHeader pfxExpirationColumn;
		protected ColumnHeader pfxThumbprintColumn;
		protected GroupBox pfxFileGroup;
		protected Button browsePfxButton;
		protected Button openPfxButton;
		protected GroupBox publicKeyDataGroup;
		protected TextBox publicKeyDataTextBox;
		protected GroupBox publicKeyFileGroup;
		protected Button openPublicKeyButton;
		protected Button browsePublicKeyButton;
		protected TextBox publicKeyPathTextBox;
		protected OpenFileDialog openFileDialog;
		protected GroupBox pemKeyGroup;
		protected TextBox pemKeyDataTextBox;
		protected GroupBox ppkKeyGroup;
		protected TextBox ppkKeyDataTextBox;
		protected TextBox pfxPathTextBox;
		protected System.Windows.Forms.Label pfxPasswordLabel;
		protected TextBox pfxPasswordTextBox;
		protected System.Windows.Forms.Label pfxFileLabel;
		protected GroupBox pemFileGroup;
		protected System.Windows.Forms.Label pemPasswordLabel;
		protected TextBox pemPasswordTextBox;
		protected System.Windows.Forms.Label pemFileLabel;
		protected Button openPemButton;
		protected TextBox pemPathTextBox;
		protected Button browsePemButton;
		protected GroupBox ppkFileGroup;
		protected System.Windows.Forms.Label ppkPasswordLabel;
		protected TextBox ppkPasswordTextBox;
		protected System.Windows.Forms.Label ppkFileLabel;
		protected Button openPpkButton;
		protected TextBox ppkPathTextBox;
		protected Button browsePpkButton;
		protected GroupBox sshKeyDataGroup;
		protected TextBox sshKeyDataTextBox;
		protected GroupBox sshKeyFileGroup;
		protected Button openSshKeyButton;
		protected Button browseSshKeyButton;
		protected TextBox sshKeyPathTextBox;
		protected GroupBox keyFileGroup;
		protected System.Windows.Forms.Label keyFilePasswordLabel;
		protected TextBox keyFilePasswordTextBox;
		protected System.Windows.Forms.Label keyFileLabel;
		protected Button openKeyFileButton;
		protected TextBox keyFilePathTextBox;
		protected Button browseKeyFileButton;
		protected GroupBox keyDataGroup;
		protected System.Windows.Forms.Label keyFormatLabel;
		protected TextBox keyFormatTextBox;
		protected TextBox keyDataTextBox;
		protected TabPage securityKeyTab;
		protected GroupBox securityKeyGroup;
		protected GroupBox securityKeyDataGroup;
		protected System.Windows.Forms.Label pkcs11LibraryLabel;
		protected TextBox pkcs11LibraryTextBox;
		protected Button browsePkcs11Button;
		protected System.Windows.Forms.Label securityKeyLabel;
		protected ComboBox securityKeySlotCombo;
		protected System.Windows.Forms.Label pinLabel;
		protected TextBox pinTextBox;
		protected Button openSecurityKeyButton;
		protected ListView securityKeyCertList;
		protected ColumnHeader securityKeyIssuedToColumn;
		protected ColumnHeader securityKeyIssuedByColumn;
		protected ColumnHeader securityKeyExpirationColumn;
		protected ColumnHeader securityKeyThumbprintColumn;
		private ResourceManager resourceManager;

		/// <summary>
		/// Invariant culture makes FormatDate read English month abbreviations no matter what
		/// locale the user runs.
		/// </summary>
		private static IFormatProvider invariantCulture = CultureInfo.InvariantCulture;

		/// <summary>
		/// Parses the exact shape "dd-MMM-yyyy HH:mm:ss" and returns the short date in the current
		/// culture; any other shape throws FormatException, which LoadCertificates catches to skip
		/// that row.
		/// </summary>
		private static string FormatDate(string date) {
			return DateTime.ParseExact(date, "dd-MMM-yyyy HH:mm:ss", invariantCulture).ToShortDateString();
		}

		/// <summary>
		/// Default form: a public key selector with the Key File tab removed.
		/// </summary>
		public KeySelectorForm2() : this(false, false) {


		}

		/// <summary>
		/// Mirrors the Tag of the selected tab; only UpdateSelection refreshes it.
		/// </summary>
		private Certificate2 selectedCertificate = null;
		private CryptoSession session = null;
		private CredentialStore credentialStore = null;
		/// <summary>
		/// Scratch buffer filled by FireCertList during ListCertificates; the loaders clear it
		/// before and after every listing so records never carry over between lists.
		/// </summary>
		private ArrayList certificates = new ArrayList(); //Holds certs for other operations
		/// <summary>
		/// Scratch buffer filled by FireStoreList; LoadStoresAsync clears it on both sides of each
		/// listing.
		/// </summary>
		private ArrayList stores = new ArrayList(); //Hold stores for other operations
		/// <summary>
		/// Handed to the user change dialog only when it is non-null.
		/// </summary>
		private System.Collections.Generic.Dictionary<string, string> userSettings = null;

		/// <summary>
		/// In private key mode FireCertList drops entries without a private key, the public key
		/// tabs are removed and the PEM browse filter changes.
		/// </summary>
		private bool isPrivateKeySelector = false;
		/// <summary>
		/// When set, LoadCertificates stops after the first row it adds to the PFX list.
		/// </summary>
		private bool firstCertificateOnly = false; //Filter to first certificate of a PFX file only
		/// <summary>
		/// When set, issuer and subject are shown through ReverseDistinguishedName.
		/// </summary>
		private bool reverseNames = false;

		/// <summary>
		/// Creates a new key selector form
		/// </summary>
		/// <param name="isPrivateKey">True to creates this form as a private key selector</param>
		/// <param name="allowKeyFile">True to allow showing the Key File tab</param>
		public KeySelectorForm2(bool isPrivateKey, bool allowKeyFile)
		 {
			// Stored before anything else because FireCertList reads it during the first
			// certificate listing.
			isPrivateKeySelector = isPrivateKey;


			//
			// Required for Windows.Forms Class Composition Designer support
			//
			InitializeComponent();
			
			// The session must exist before the handler call below, which lists stores through it.
			session = new CryptoSession(this, this);

			credentialStore = new CredentialStore();
			// Tabs are removed rather than hidden, so the other tab-switching code never reaches
			// them.
			if (!allowKeyFile) this.mainTabs.TabPages.Remove(keyFileTab);
			

			if (isPrivateKeySelector)
			{
				this.Name = "PrivateKeySelectorForm";
				this.Text = "Select a Private Key";
				
				// A private key cannot come from these two tabs, so they are dropped.
				this.mainTabs.TabPages.Remove(publicKeyTab);
				this.mainTabs.TabPages.Remove(sshPublicKeyTab);
			}

			this.mainTabs.SelectedTab = userStoreTab;
			// Invoked directly so the user stores and their certificates are loaded for the first
			// tab shown.
			this.MainTabs_SelectedIndexChanged(null, null);

			refreshTimer = new System.Windows.Forms.Timer();
			// Every 500 ms the slot list is compared with the library's current slots so security
			// keys that are plugged in or pulled out show up.
			refreshTimer.Interval = 500;
			refreshTimer.Tick += new System.EventHandler(RefreshTimer_Tick);
			refreshTimer.Start();


			
		}

		void RefreshTimer_Tick(object sender, System.EventArgs e)
		{
			// Polling happens only while the Security Key tab is shown and a library path has been
			// typed.
			if(this.mainTabs.SelectedTab == securityKeyTab && this.pkcs11LibraryTextBox.Text.Length > 0)
			{
				try
				{
					ArrayList slots = ListSlots();
					// A count mismatch is enough; otherwise each formatted slot is compared in
					// order. Reloading only on a difference keeps the user's pick, since FillSlots
					// resets the selection to index 0.
					bool changed = (this.securityKeySlotCombo.Items.Count != slots.Count);
					if(!changed)
					{
						int index = 0;
						foreach(string[] slot in slots)
						{
							string text = FormatSlot(slot);
							if((string)this.securityKeySlotCombo.Items[index] != text)
							{
								changed = true;
								break;
							}
							index++;
						}
					}
					// Example: after a failure the combo holds only the placeholder, count 1; one
					// real slot then matches the count but differs in text, so the list reloads.
					if(changed)
					{
						FillSlots(slots);//reload
					}
				}
				catch(Exception)
				{
					// On any failure the list is emptied and UpdateSlotControls restores the
					// placeholder and disables the PIN box and the Open button.
					this.securityKeySlotCombo.Items.Clear();
					UpdateSlotControls();
				}
			}
		}

		/// <summary>
		/// Designer layout. Each family of controls shares one handler (OpenButton_Click,
		/// BrowseButton_Click, CertList_Click, ShowPasswordCheck_CheckedChanged) that dispatches on
		/// sender. OK starts disabled and carries DialogResult.OK.
		/// </summary>
		private void InitializeComponent()
		{
            ComponentResourceManager resources = new ComponentResourceManager( typeof( KeySelectorForm2 ) );
            this.cancelButton = new System.Windows.Forms.Button();
            this.okButton = new System.Windows.Forms.Button();
            this.clearButton = new System.Windows.Forms.Button();
            this.openFileDialog = new System.Windows.Forms.OpenFileDialog();
            this.mainTabs = new System.Windows.Forms.TabControl();
            this.systemStoreTab = new System.Windows.Forms.TabPage();
            this.systemCertificatesGroup = new System.Windows.Forms.GroupBox();
            this.systemCertList = new System.Windows.Forms.ListView();
            this.systemIssuedToColumn = new System.Windows.Forms.ColumnHeader();
            this.systemIssuedByColumn = new System.Windows.Forms.ColumnHeader();
            this.systemExpirationColumn = new System.Windows.Forms.ColumnHeader();
            this.systemThumbprintColumn = new System.Windows.Forms.ColumnHeader();
            this.systemStoreGroup = new System.Windows.Forms.GroupBox();
            this.systemStoreCombo = new System.Windows.Forms.ComboBox();
            this.userStoreTab = new System.Windows.Forms.TabPage();
            this.userAccountGroup = new System.Windows.Forms.GroupBox();
            this.currentUserLabel = new System.Windows.Forms.Label();
            this.changeUserButton = new System.Windows.Forms.Button();
            this.userCertificatesGroup = new System.Windows.Forms.GroupBox();
            this.userCertList = new System.Windows.Forms.ListView();
            this.userIssuedToColumn = new System.Windows.Forms.ColumnHeader();
            this.userIssuedByColumn = new System.Windows.Forms.ColumnHeader();
            this.userExpirationColumn = new System.Windows.Forms.ColumnHeader();
            this.userThumbprintColumn = new System.Windows.Forms.ColumnHeader();
            this.userStoreGroup = new System.Windows.Forms.GroupBox();
            this.userStoreCombo = new System.Windows.Forms.ComboBox();
            this.pfxFileTab = new System.Windows.Forms.TabPage();
            this.pfxCertificatesGroup = new System.Windows.Forms.GroupBox();
            this.pfxCertList = new System.Windows.Forms.ListView();
            this.pfxIssuedToColumn = new System.Windows.Forms.ColumnHeader();
            this.pfxIssuedByColumn = new System.Windows.Forms.ColumnHeader();
            this.pfxExpirationColumn = new System.Windows.Forms.ColumnHeader();
            this.pfxThumbprintColumn = new System.Windows.Forms.ColumnHeader();
            this.pfxFileGroup = new System.Windows.Forms.GroupBox();
            this.openPfxButton = new System.Windows.Forms.Button();
            this.pfxShowPasswordCheck = new System.Windows.Forms.CheckBox();
            this.pfxPasswordLabel = new System.Windows.Forms.Label();
            this.pfxPathTextBox = new System.Windows.Forms.TextBox();
            this.pfxPasswordTextBox = new System.Windows.Forms.TextBox();
            this.browsePfxButton = new System.Windows.Forms.Button();
            this.pfxFileLabel = new System.Windows.Forms.Label();
            this.pemFileTab = new System.Windows.Forms.TabPage();
            this.pemFileGroup = new System.Windows.Forms.GroupBox();
            this.pemShowPasswordCheck = new System.Windows.Forms.CheckBox();
            this.pemPasswordLabel = new System.Windows.Forms.Label();
            this.pemPasswordTextBox = new System.Windows.Forms.TextBox();
            this.pemFileLabel = new System.Windows.Forms.Label();
            this.openPemButton = new System.Windows.Forms.Button();
            this.pemPathTextBox = new System.Windows.Forms.TextBox();
            this.browsePemButton = new System.Windows.Forms.Button();
            this.pemKeyGroup = new System.Windows.Forms.GroupBox();
            this.pemKeyDataTextBox = new System.Windows.Forms.TextBox();
            this.ppkFileTab = new System.Windows.Forms.TabPage();
            this.ppkFileGroup = new System.Windows.Forms.GroupBox();
            this.ppkShowPasswordCheck = new System.Windows.Forms.CheckBox();
            this.ppkPasswordLabel = new System.Windows.Forms.Label();
            this.ppkPasswordTextBox = new System.Windows.Forms.TextBox();
            this.ppkFileLabel = new System.Windows.Forms.Label();
            this.openPpkButton = new System.Windows.Forms.Button();
            this.ppkPathTextBox = new System.Windows.Forms.TextBox();
            this.browsePpkButton = new System.Windows.Forms.Button();
            this.ppkKeyGroup = new System.Windows.Forms.GroupBox();
            this.ppkKeyDataTextBox = new System.Windows.Forms.TextBox();
            this.publicKeyTab = new System.Windows.Forms.TabPage();
            this.publicKeyDataGroup = new System.Windows.Forms.GroupBox();
            this.publicKeyDataTextBox = new System.Windows.Forms.TextBox();
            this.publicKeyFileGroup = new System.Windows.Forms.GroupBox();
            this.openPublicKeyButton = new System.Windows.Forms.Button();
            this.publicKeyPathTextBox = new System.Windows.Forms.TextBox();
            this.browsePublicKeyButton = new System.Windows.Forms.Button();
            this.sshPublicKeyTab = new System.Windows.Forms.TabPage();
            this.sshKeyFileGroup = new System.Windows.Forms.GroupBox();
            this.openSshKeyButton = new System.Windows.Forms.Button();
            this.sshKeyPathTextBox = new System.Windows.Forms.TextBox();
            this.browseSshKeyButton = new System.Windows.Forms.Button();
            this.sshKeyDataGroup = new System.Windows.Forms.GroupBox();
            this.sshKeyDataTextBox = new System.Windows.Forms.TextBox();
            this.keyFileTab = new System.Windows.Forms.TabPage();
            this.keyFileGroup = new System.Windows.Forms.GroupBox();
            this.keyFileShowPasswordCheck = new System.Windows.Forms.CheckBox();
            this.keyFilePasswordLabel = new System.Windows.Forms.Label();
            this.keyFilePasswordTextBox = new System.Windows.Forms.TextBox();
            this.keyFileLabel = new System.Windows.Forms.Label();
            this.openKeyFileButton = new System.Windows.Forms.Button();
            this.keyFilePathTextBox = new System.Windows.Forms.TextBox();
            this.browseKeyFileButton = new System.Windows.Forms.Button();
            this.keyDataGroup = new System.Windows.Forms.GroupBox();
            this.keyFormatLabel = new System.Windows.Forms.Label();
            this.keyFormatTextBox = new System.Windows.Forms.TextBox();
            this.keyDataTextBox = new System.Windows.Forms.TextBox();
            this.keyFileDescriptionLabel = new System.Windows.Forms.Label();
            this.securityKeyTab = new System.Windows.Forms.TabPage();
            this.securityKeyGroup = new System.Windows.Forms.GroupBox();
            this.securityKeyDataGroup = new System.Windows.Forms.GroupBox();
            this.pkcs11LibraryLabel = new System.Windows.Forms.Label();
            this.pkcs11LibraryTextBox = new System.Windows.Forms.TextBox();
            this.browsePkcs11Button = new System.Windows.Forms.Button();
            this.securityKeyLabel = new System.Windows.Forms.Label();
            this.securityKeySlotCombo = new System.Windows.Forms.ComboBox();
            this.pinLabel = new System.Windows.Forms.Label();
            this.pinTextBox = new System.Windows.Forms.TextBox();
            this.openSecurityKeyButton = new System.Windows.Forms.Button();
            this.securityKeyCertList = new System.Windows.Forms.ListView();
            this.securityKeyIssuedToColumn = new System.Windows.Forms.ColumnHeader();
            this.securityKeyIssuedByColumn = new System.Windows.Forms.ColumnHeader();
            this.securityKeyExpirationColumn = new System.Windows.Forms.ColumnHeader();
            this.securityKeyThumbprintColumn = new System.Windows.Forms.ColumnHeader();
            this.mainTabs.SuspendLayout();
            this.systemStoreTab.SuspendLayout();
            this.systemCertificatesGroup.SuspendLayout();
            this.systemStoreGroup.SuspendLayout();
            this.userStoreTab.SuspendLayout();
            this.userAccountGroup.SuspendLayout();
            this.userCertificatesGroup.SuspendLayout();
            this.userStoreGroup.SuspendLayout();
            this.pfxFileTab.SuspendLayout();
            this.pfxCertificatesGroup.SuspendLayout();
            this.pfxFileGroup.SuspendLayout();
            this.pemFileTab.SuspendLayout();
            this.pemFileGroup.SuspendLayout();
            this.pemKeyGroup.SuspendLayout();
            this.ppkFileTab.SuspendLayout();
            this.ppkFileGroup.SuspendLayout();
            this.ppkKeyGroup.SuspendLayout();
            this.publicKeyTab.SuspendLayout();
            this.publicKeyDataGroup.SuspendLayout();
            this.publicKeyFileGroup.SuspendLayout();
            this.sshPublicKeyTab.SuspendLayout();
            this.sshKeyFileGroup.SuspendLayout();
            this.sshKeyDataGroup.SuspendLayout();
            this.keyFileTab.SuspendLayout();
            this.keyFileGroup.SuspendLayout();
            this.keyDataGroup.SuspendLayout();
            this.securityKeyTab.SuspendLayout();
            this.securityKeyGroup.SuspendLayout();
            this.securityKeyDataGroup.SuspendLayout();
            this.SuspendLayout();
            // 
            // cancelButton
            // 
            this.cancelButton.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
            this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cancelButton.Location = new System.Drawing.Point(525, 334);
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.Size = new System.Drawing.Size(75, 23);
            this.cancelButton.TabIndex = 6;
            this.cancelButton.Text = "&Cancel";
            // 
            // okButton
            // 
            this.okButton.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
            this.okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.okButton.Enabled = false;
            this.okButton.Location = new System.Drawing.Point(444, 334);
            this.okButton.Name = "okButton";
            this.okButton.Size = new System.Drawing.Size(75, 23);
            this.okButton.TabIndex = 5;
            this.okButton.Text = "&OK";
            this.okButton.Click += new System.EventHandler(this.OkButton_Click);
            // 
            // clearButton
            // 
            this.clearButton.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
            this.clearButton.Enabled = false;
            this.clearButton.Location = new System.Drawing.Point(12, 334);
            this.clearButton.Name = "clearButton";
            this.clearButton.Size = new System.Drawing.Size(75, 23);
            this.clearButton.TabIndex = 6;
            this.clearButton.Text = "Clea&r";
            this.clearButton.Click += new System.EventHandler(this.ClearButton_Click);
            // 
            // mainTabs
            // 
            this.mainTabs.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.mainTabs.Controls.Add( this.systemStoreTab );
            this.mainTabs.Controls.Add( this.userStoreTab );
            this.mainTabs.Controls.Add( this.pfxFileTab );
            this.mainTabs.Controls.Add( this.pemFileTab );
            this.mainTabs.Controls.Add( this.ppkFileTab );
            this.mainTabs.Controls.Add( this.publicKeyTab );
            this.mainTabs.Controls.Add( this.sshPublicKeyTab );
            this.mainTabs.Controls.Add( this.keyFileTab );
            this.mainTabs.Controls.Add( this.securityKeyTab );
            this.mainTabs.Location = new System.Drawing.Point(12, 12);
            this.mainTabs.Name = "mainTabs";
            this.mainTabs.SelectedIndex = 0;
            this.mainTabs.Size = new System.Drawing.Size(588, 316);
            this.mainTabs.TabIndex = 7;
            this.mainTabs.SelectedIndexChanged += new System.EventHandler(this.MainTabs_SelectedIndexChanged);
            // 
            // systemStoreTab
            // 
            this.systemStoreTab.Controls.Add( this.systemCertificatesGroup );
            this.systemStoreTab.Controls.Add( this.systemStoreGroup );
            this.systemStoreTab.Location = new System.Drawing.Point(4, 22);
            this.systemStoreTab.Name = "systemStoreTab";
            this.systemStoreTab.Size = new System.Drawing.Size(580, 290);
            this.systemStoreTab.TabIndex = 0;
            this.systemStoreTab.Text = "System Store";
            // 
            // systemCertificatesGroup
            // 
            this.systemCertificatesGroup.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.systemCertificatesGroup.Controls.Add( this.systemCertList );
            this.systemCertificatesGroup.Location = new System.Drawing.Point(3, 55);
            this.systemCertificatesGroup.Name = "systemCertificatesGroup";
            this.systemCertificatesGroup.Size = new System.Drawing.Size(574, 232);
            this.systemCertificatesGroup.TabIndex = 1;
            this.systemCertificatesGroup.TabStop = false;
            this.systemCertificatesGroup.Text = "Certificates";
            // 
            // systemCertList
            // 
            this.systemCertList.AllowColumnReorder = true;
            this.systemCertList.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.systemCertList.Columns.AddRange( new System.Windows.Forms.ColumnHeader[] {
											   this.systemIssuedToColumn,
											   this.systemIssuedByColumn,
											   this.systemExpirationColumn,
											   this.systemThumbprintColumn} );
            this.systemCertList.FullRowSelect = true;
            this.systemCertList.HideSelection = false;
            this.systemCertList.Location = new System.Drawing.Point(6, 19);
            this.systemCertList.MultiSelect = false;
            this.systemCertList.Name = "systemCertList";
            this.systemCertList.Size = new System.Drawing.Size(562, 207);
            this.systemCertList.TabIndex = 0;
            this.systemCertList.UseCompatibleStateImageBehavior = false;
            this.systemCertList.View = System.Windows.Forms.View.Details;
            this.systemCertList.Click += new System.EventHandler(this.CertList_Click);
            // 
            // systemIssuedToColumn
            // 
            this.systemIssuedToColumn.Text = "Issued To";
            this.systemIssuedToColumn.Width = 178;
            // 
            // systemIssuedByColumn
            // 
            this.systemIssuedByColumn.Text = "Issued By";
            this.systemIssuedByColumn.Width = 178;
            // 
            // systemExpirationColumn
            // 
            this.systemExpirationColumn.Text = "Expiration Date";
            this.systemExpirationColumn.Width = 85;
            // 
            // systemThumbprintColumn
            // 
            this.systemThumbprintColumn.Text = "Thumbprint";
            this.systemThumbprintColumn.Width = 120;
            // 
            // systemStoreGroup
            // 
            this.systemStoreGroup.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.systemStoreGroup.Controls.Add( this.systemStoreCombo );
            this.systemStoreGroup.Location = new System.Drawing.Point(3, 3);
            this.systemStoreGroup.Name = "systemStoreGroup";
            this.systemStoreGroup.Size = new System.Drawing.Size(574, 46);
            this.systemStoreGroup.TabIndex = 0;
            this.systemStoreGroup.TabStop = false;
            this.systemStoreGroup.Text = "Store";
            // 
            // systemStoreCombo
            // 
            this.systemStoreCombo.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.systemStoreCombo.Location = new System.Drawing.Point(6, 19);
            this.systemStoreCombo.Name = "systemStoreCombo";
            this.systemStoreCombo.Size = new System.Drawing.Size(562, 21);
            this.systemStoreCombo.TabIndex = 0;
            this.systemStoreCombo.SelectedIndexChanged += new System.EventHandler(this.SystemStoreCombo_SelectedIndexChanged);
            // 
            // userStoreTab
            // 
            this.userStoreTab.Controls.Add( this.userAccountGroup );
            this.userStoreTab.Controls.Add( this.userCertificatesGroup );
            this.userStoreTab.Controls.Add( this.userStoreGroup );
            this.userStoreTab.Location = new System.Drawing.Point(4, 22);
            this.userStoreTab.Name = "userStoreTab";
            this.userStoreTab.Size = new System.Drawing.Size(580, 290);
            this.userStoreTab.TabIndex = 1;
            this.userStoreTab.Text = "User Store";
            // 
            // userAccountGroup
            // 
            this.userAccountGroup.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
            this.userAccountGroup.Controls.Add( this.currentUserLabel );
            this.userAccountGroup.Controls.Add( this.changeUserButton );
            this.userAccountGroup.Location = new System.Drawing.Point(329, 3);
            this.userAccountGroup.Name = "userAccountGroup";
            this.userAccountGroup.Size = new System.Drawing.Size(248, 46);
            this.userAccountGroup.TabIndex = 1;
            this.userAccountGroup.TabStop = false;
            this.userAccountGroup.Text = "User Account";
            // 
            // currentUserLabel
            // 
            this.currentUserLabel.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.currentUserLabel.Location = new System.Drawing.Point(6, 22);
            this.currentUserLabel.Name = "currentUserLabel";
            this.currentUserLabel.Size = new System.Drawing.Size(155, 18);
            this.currentUserLabel.TabIndex = 0;
            this.currentUserLabel.Text = "Current User";
            // 
            // changeUserButton
            // 
            this.changeUserButton.Location = new System.Drawing.Point(167, 17);
            this.changeUserButton.Name = "changeUserButton";
            this.changeUserButton.Size = new System.Drawing.Size(75, 23);
            this.changeUserButton.TabIndex = 1;
            this.changeUserButton.Text = "Change...";
            this.changeUserButton.Click += new System.EventHandler(this.ChangeUserButton_Click);
            // 
            // userCertificatesGroup
            // 
            this.userCertificatesGroup.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.userCertificatesGroup.Controls.Add( this.userCertList );
            this.userCertificatesGroup.Location = new System.Drawing.Point(3, 55);
            this.userCertificatesGroup.Name = "userCertificatesGroup";
            this.userCertificatesGroup.Size = new System.Drawing.Size(574, 232);
            this.userCertificatesGroup.TabIndex = 2;
            this.userCertificatesGroup.TabStop = false;
            this.userCertificatesGroup.Text = "Certificates";
            // 
            // userCertList
            // 
            this.userCertList.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.userCertList.Columns.AddRange( new System.Windows.Forms.ColumnHeader[] {
											  this.userIssuedToColumn,
											  this.userIssuedByColumn,
											  this.userExpirationColumn,
											  this.userThumbprintColumn} );
            this.userCertList.FullRowSelect = true;
            this.userCertList.HideSelection = false;
            this.userCertList.Location = new System.Drawing.Point(6, 19);
            this.userCertList.MultiSelect = false;
            this.userCertList.Name = "userCertList";
            this.userCertList.Size = new System.Drawing.Size(562, 207);
            this.userCertList.TabIndex = 0;
            this.userCertList.UseCompatibleStateImageBehavior = false;
            this.userCertList.View = System.Windows.Forms.View.Details;
            this.userCertList.Click += new System.EventHandler(this.CertList_Click);
            // 
            // userIssuedToColumn
            // 
            this.userIssuedToColumn.Text = "Issued To";
            this.userIssuedToColumn.Width = 178;
            // 
            // userIssuedByColumn
            // 
            this.userIssuedByColumn.Text = "Issued By";
            this.userIssuedByColumn.Width = 178;
            // 
            // userExpirationColumn
            // 
            this.userExpirationColumn.Text = "Expiration Date";
            this.userExpirationColumn.Width = 85;
            // 
            // userThumbprintColumn
            // 
            this.userThumbprintColumn.Text = "Thumbprint";
            this.userThumbprintColumn.Width = 120;
            // 
            // userStoreGroup
            // 
            this.userStoreGroup.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.userStoreGroup.Controls.Add( this.userStoreCombo );
            this.userStoreGroup.Location = new System.Drawing.Point(3, 3);
            this.userStoreGroup.Name = "userStoreGroup";
            this.userStoreGroup.Size = new System.Drawing.Size(320, 46);
            this.userStoreGroup.TabIndex = 0;
            this.userStoreGroup.TabStop = false;
            this.userStoreGroup.Text = "Store";
            // 
            // userStoreCombo
            // 
            this.userStoreCombo.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.userStoreCombo.Location = new System.Drawing.Point(6, 19);
            this.userStoreCombo.Name = "userStoreCombo";
            this.userStoreCombo.Size = new System.Drawing.Size(308, 21);
            this.userStoreCombo.TabIndex = 0;
            this.userStoreCombo.SelectedIndexChanged += new System.EventHandler(this.UserStoreCombo_SelectedIndexChanged);
            // 
            // pfxFileTab
            // 
            this.pfxFileTab.Controls.Add( this.pfxCertificatesGroup );
            this.pfxFileTab.Controls.Add( this.pfxFileGroup );
            this.pfxFileTab.Location = new System.Drawing.Point(4, 22);
            this.pfxFileTab.Name = "pfxFileTab";
            this.pfxFileTab.Size = new System.Drawing.Size(580, 290);
            this.pfxFileTab.TabIndex = 2;
            this.pfxFileTab.Text = "PFX File";
            // 
            // pfxCertificatesGroup
            // 
            this.pfxCertificatesGroup.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.pfxCertificatesGroup.Controls.Add( this.pfxCertList );
            this.pfxCertificatesGroup.Location = new System.Drawing.Point(3, 83);
            this.pfxCertificatesGroup.Name = "pfxCertificatesGroup";
            this.pfxCertificatesGroup.Size = new System.Drawing.Size(574, 204);
            this.pfxCertificatesGroup.TabIndex = 1;
            this.pfxCertificatesGroup.TabStop = false;
            this.pfxCertificatesGroup.Text = "Certificates";
            // 
            // pfxCertList
            // 
            this.pfxCertList.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.pfxCertList.Columns.AddRange( new System.Windows.Forms.ColumnHeader[] {
										      this.pfxIssuedToColumn,
										      this.pfxIssuedByColumn,
										      this.pfxExpirationColumn,
										      this.pfxThumbprintColumn} );
            this.pfxCertList.FullRowSelect = true;
            this.pfxCertList.HideSelection = false;
            this.pfxCertList.Location = new System.Drawing.Point(6, 19);
            this.pfxCertList.MultiSelect = false;
            this.pfxCertList.Name = "pfxCertList";
            this.pfxCertList.Size = new System.Drawing.Size(562, 179);
            this.pfxCertList.TabIndex = 0;
            this.pfxCertList.UseCompatibleStateImageBehavior = false;
            this.pfxCertList.View = System.Windows.Forms.View.Details;
            this.pfxCertList.Click += new System.EventHandler(this.CertList_Click);
            // 
            // pfxIssuedToColumn
            // 
            this.pfxIssuedToColumn.Text = "Issued To";
            this.pfxIssuedToColumn.Width = 178;
            // 
            // pfxIssuedByColumn
            // 
            this.pfxIssuedByColumn.Text = "Issued By";
            this.pfxIssuedByColumn.Width = 178;
            // 
            // pfxExpirationColumn
            // 
            this.pfxExpirationColumn.Text = "Expiration Date";
            this.pfxExpirationColumn.Width = 85;
            // 
            // pfxThumbprintColumn
            // 
            this.pfxThumbprintColumn.Text = "Thumbprint";
            this.pfxThumbprintColumn.Width = 120;
            // 
            // pfxFileGroup
            // 
            this.pfxFileGroup.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.pfxFileGroup.Controls.Add( this.openPfxButton );
            this.pfxFileGroup.Controls.Add( this.pfxShowPasswordCheck );
            this.pfxFileGroup.Controls.Add( this.pfxPasswordLabel );
            this.pfxFileGroup.Controls.Add(this.pfxPathTextBox);
            this.pfxFileGroup.Controls.Add( this.pfxPasswordTextBox );
            this.pfxFileGroup.Controls.Add( this.browsePfxButton );
            this.pfxFileGroup.Controls.Add( this.pfxFileLabel );
            this.pfxFileGroup.Location = new System.Drawing.Point(3, 3);
            this.pfxFileGroup.Name = "pfxFileGroup";
            this.pfxFileGroup.Size = new System.Drawing.Size(574, 74);
            this.pfxFileGroup.TabIndex = 0;
            this.pfxFileGroup.TabStop = false;
            this.pfxFileGroup.Text = "PFX File";
            // 
            // openPfxButton
            // 
            this.openPfxButton.Location = new System.Drawing.Point(493, 45);
            this.openPfxButton.Name = "openPfxButton";
            this.openPfxButton.Size = new System.Drawing.Size(75, 23);
            this.openPfxButton.TabIndex = 6;
            this.openPfxButton.Text = "Op&en";
            this.openPfxButton.UseVisualStyleBackColor = true;
            this.openPfxButton.Click += new System.EventHandler(this.OpenButton_Click);
            // 
            // pfxShowPasswordCheck
            // 
            this.pfxShowPasswordCheck.AutoSize = true;
            this.pfxShowPasswordCheck.Location = new System.Drawing.Point(385, 49);
            this.pfxShowPasswordCheck.Name = "pfxShowPasswordCheck";
            this.pfxShowPasswordCheck.Size = new System.Drawing.Size(102, 17);
            this.pfxShowPasswordCheck.TabIndex = 5;
            this.pfxShowPasswordCheck.Text = "S&how Password";
            this.pfxShowPasswordCheck.UseVisualStyleBackColor = true;
            this.pfxShowPasswordCheck.CheckedChanged += new System.EventHandler(this.ShowPasswordCheck_CheckedChanged);
            // 
            // pfxPasswordLabel
            // 
            this.pfxPasswordLabel.Location = new System.Drawing.Point(6, 50);
            this.pfxPasswordLabel.Name = "pfxPasswordLabel";
            this.pfxPasswordLabel.Size = new System.Drawing.Size(120, 13);
            this.pfxPasswordLabel.TabIndex = 3;
            this.pfxPasswordLabel.Text = "&Password (Optional):";
            // 
            // pfxPathTextBox
            // 
            this.pfxPathTextBox.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.pfxPathTextBox.Location = new System.Drawing.Point(132, 18);
            this.pfxPathTextBox.Name = "pfxPathTextBox";
            this.pfxPathTextBox.Size = new System.Drawing.Size(355, 20);
            this.pfxPathTextBox.TabIndex = 1;
            this.pfxPathTextBox.TextChanged += new System.EventHandler(this.PfxPath_TextChanged);
            // 
            // pfxPasswordTextBox
            // 
            this.pfxPasswordTextBox.Location = new System.Drawing.Point(132, 47);
            this.pfxPasswordTextBox.Name = "pfxPasswordTextBox";
            this.pfxPasswordTextBox.Size = new System.Drawing.Size(200, 20);
            this.pfxPasswordTextBox.TabIndex = 4;
            this.pfxPasswordTextBox.UseSystemPasswordChar = true;
            // 
            // browsePfxButton
            // 
            this.browsePfxButton.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
            this.browsePfxButton.Location = new System.Drawing.Point(493, 16);
            this.browsePfxButton.Name = "browsePfxButton";
            this.browsePfxButton.Size = new System.Drawing.Size(75, 23);
            this.browsePfxButton.TabIndex = 2;
            this.browsePfxButton.Text = "&Browse...";
            this.browsePfxButton.Click += new System.EventHandler(this.BrowseButton_Click);
            // 
            // pfxFileLabel
            // 
            this.pfxFileLabel.Location = new System.Drawing.Point(6, 21);
            this.pfxFileLabel.Name = "pfxFileLabel";
            this.pfxFileLabel.Size = new System.Drawing.Size(120, 13);
            this.pfxFileLabel.TabIndex = 0;
            this.pfxFileLabel.Text = "PFX &File Location:";
            // 
            // pemFileTab
            // 
            this.pemFileTab.Controls.Add( this.pemFileGroup );
            this.pemFileTab.Controls.Add( this.pemKeyGroup );
            this.pemFileTab.Location = new System.Drawing.Point(4, 22);
            this.pemFileTab.Name = "pemFileTab";
            this.pemFileTab.Size = new System.Drawing.Size(580, 290);
            this.pemFileTab.TabIndex = 3;
            this.pemFileTab.Text = "PEM";
            // 
            // pemFileGroup
            // 
            this.pemFileGroup.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.pemFileGroup.Controls.Add( this.pemShowPasswordCheck );
            this.pemFileGroup.Controls.Add(this.pemPasswordLabel);
            this.pemFileGroup.Controls.Add( this.pemPasswordTextBox );
            this.pemFileGroup.Controls.Add(this.pemFileLabel);
            this.pemFileGroup.Controls.Add(this.openPemButton);
            this.pemFileGroup.Controls.Add(this.pemPathTextBox);
            this.pemFileGroup.Controls.Add(this.browsePemButton);
            this.pemFileGroup.Location = new System.Drawing.Point(3, 3);
            this.pemFileGroup.Name = "pemFileGroup";
            this.pemFileGroup.Size = new System.Drawing.Size(574, 74);
            this.pemFileGroup.TabIndex = 0;
            this.pemFileGroup.TabStop = false;
            this.pemFileGroup.Text = "PEM File";
            // 
            // pemShowPasswordCheck
            // 
            this.pemShowPasswordCheck.AutoSize = true;
            this.pemShowPasswordCheck.Location = new System.Drawing.Point(385, 49);
            this.pemShowPasswordCheck.Name = "pemShowPasswordCheck";
            this.pemShowPasswordCheck.Size = new System.Drawing.Size(102, 17);
            this.pemShowPasswordCheck.TabIndex = 5;
            this.pemShowPasswordCheck.Text = "S&how Password";
            this.pemShowPasswordCheck.UseVisualStyleBackColor = true;
            this.pemShowPasswordCheck.CheckedChanged += new System.EventHandler( this.ShowPasswordCheck_CheckedChanged );
            // 
            // pemPasswordLabel
            // 
            this.pemPasswordLabel.Location = new System.Drawing.Point(6, 50);
            this.pemPasswordLabel.Name = "pemPasswordLabel";
            this.pemPasswordLabel.Size = new System.Drawing.Size(120, 13);
            this.pemPasswordLabel.TabIndex = 3;
            this.pemPasswordLabel.Text = "&Password (Optional):";
            // 
            // pemPasswordTextBox
            // 
            this.pemPasswordTextBox.Location = new System.Drawing.Point(132, 47);
            this.pemPasswordTextBox.Name = "pemPasswordTextBox";
            this.pemPasswordTextBox.Size = new System.Drawing.Size(200, 20);
            this.pemPasswordTextBox.TabIndex = 4;
            this.pemPasswordTextBox.UseSystemPasswordChar = true;
            // 
            // pemFileLabel
            // 
            this.pemFileLabel.Location = new System.Drawing.Point(6, 21);
            this.pemFileLabel.Name = "pemFileLabel";
            this.pemFileLabel.Size = new System.Drawing.Size(120, 13);
            this.pemFileLabel.TabIndex = 0;
            this.pemFileLabel.Text = "PEM &File Location:";
            // 
            // openPemButton
            // 
            this.openPemButton.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
            this.openPemButton.Location = new System.Drawing.Point(493, 45);
            this.openPemButton.Name = "openPemButton";
            this.openPemButton.Size = new System.Drawing.Size(75, 23);
            this.openPemButton.TabIndex = 6;
            this.openPemButton.Text = "Op&en";
            this.openPemButton.Click += new System.EventHandler(this.OpenButton_Click);
            // 
            // pemPathTextBox
            // 
            this.pemPathTextBox.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.pemPathTextBox.Location = new System.Drawing.Point(132, 18);
            this.pemPathTextBox.Name = "pemPathTextBox";
            this.pemPathTextBox.Size = new System.Drawing.Size(355, 20);
            this.pemPathTextBox.TabIndex = 1;
            this.pemPathTextBox.TextChanged += new System.EventHandler(this.PemPath_TextChanged);
            // 
            // browsePemButton
            // 
            this.browsePemButton.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
            this.browsePemButton.Location = new System.Drawing.Point(493, 16);
            this.browsePemButton.Name = "browsePemButton";
            this.browsePemButton.Size = new System.Drawing.Size(75, 23);
            this.browsePemButton.TabIndex = 2;
            this.browsePemButton.Text = "&Browse...";
            this.browsePemButton.Click += new System.EventHandler(this.BrowseButton_Click);
            // 
            // pemKeyGroup
            // 
            this.pemKeyGroup.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.pemKeyGroup.Controls.Add(this.pemKeyDataTextBox);
            this.pemKeyGroup.Location = new System.Drawing.Point(3, 83);
            this.pemKeyGroup.Name = "pemKeyGroup";
            this.pemKeyGroup.Size = new System.Drawing.Size(574, 204);
            this.pemKeyGroup.TabIndex = 1;
            this.pemKeyGroup.TabStop = false;
            this.pemKeyGroup.Text = "PEM-Encoded Key";
            // 
            // pemKeyDataTextBox
            // 
            this.pemKeyDataTextBox.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.pemKeyDataTextBox.Font = new System.Drawing.Font("Courier New", 8.25F);
            this.pemKeyDataTextBox.Location = new System.Drawing.Point(6, 19);
            this.pemKeyDataTextBox.Multiline = true;
            this.pemKeyDataTextBox.Name = "pemKeyDataTextBox";
            this.pemKeyDataTextBox.ScrollBars = System.Windows.Forms.ScrollBars.Both;
            this.pemKeyDataTextBox.Size = new System.Drawing.Size(562, 179);
            this.pemKeyDataTextBox.TabIndex = 0;
            // 
            // ppkFileTab
            // 
            this.ppkFileTab.Controls.Add( this.ppkFileGroup );
            this.ppkFileTab.Controls.Add( this.ppkKeyGroup );
            this.ppkFileTab.Location = new System.Drawing.Point(4, 22);
            this.ppkFileTab.Name = "ppkFileTab";
            this.ppkFileTab.Size = new System.Drawing.Size(580, 290);
            this.ppkFileTab.TabIndex = 3;
            this.ppkFileTab.Text = "PPK";
            // 
            // ppkFileGroup
            // 
            this.ppkFileGroup.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.ppkFileGroup.Controls.Add(this.ppkShowPasswordCheck);
            this.ppkFileGroup.Controls.Add(this.ppkPasswordLabel);
            this.ppkFileGroup.Controls.Add(this.ppkPasswordTextBox);
            this.ppkFileGroup.Controls.Add(this.ppkFileLabel);
            this.ppkFileGroup.Controls.Add(this.openPpkButton);
            this.ppkFileGroup.Controls.Add(this.ppkPathTextBox);
            this.ppkFileGroup.Controls.Add(this.browsePpkButton);
            this.ppkFileGroup.Location = new System.Drawing.Point(3, 3);
            this.ppkFileGroup.Name = "ppkFileGroup";
            this.ppkFileGroup.Size = new System.Drawing.Size(574, 74);
            this.ppkFileGroup.TabIndex = 0;
            this.ppkFileGroup.TabStop = false;
            this.ppkFileGroup.Text = "PPK File";
            // 
            // ppkShowPasswordCheck
            // 
            this.ppkShowPasswordCheck.AutoSize = true;
            this.ppkShowPasswordCheck.Location = new System.Drawing.Point(385, 49);
            this.ppkShowPasswordCheck.Name = "ppkShowPasswordCheck";
            this.ppkShowPasswordCheck.Size = new System.Drawing.Size(102, 17);
            this.ppkShowPasswordCheck.TabIndex = 5;
            this.ppkShowPasswordCheck.Text = "S&how Password";
            this.ppkShowPasswordCheck.UseVisualStyleBackColor = true;
            this.ppkShowPasswordCheck.CheckedChanged += new System.EventHandler( this.ShowPasswordCheck_CheckedChanged );
            // 
            // ppkPasswordLabel
            // 
            this.ppkPasswordLabel.Location = new System.Drawing.Point(6, 50);
            this.ppkPasswordLabel.Name = "ppkPasswordLabel";
            this.ppkPasswordLabel.Size = new System.Drawing.Size(120, 13);
            this.ppkPasswordLabel.TabIndex = 3;
            this.ppkPasswordLabel.Text = "&Password (Optional):";
            // 
            // ppkPasswordTextBox
            // 
            this.ppkPasswordTextBox.Location = new System.Drawing.Point(132, 47);
            this.ppkPasswordTextBox.Name = "ppkPasswordTextBox";
            this.ppkPasswordTextBox.Size = new System.Drawing.Size(200, 20);
            this.ppkPasswordTextBox.TabIndex = 4;
            this.ppkPasswordTextBox.UseSystemPasswordChar = true;
            // 
            // ppkFileLabel
            // 
            this.ppkFileLabel.Location = new System.Drawing.Point(6, 21);
            this.ppkFileLabel.Name = "ppkFileLabel";
            this.ppkFileLabel.Size = new System.Drawing.Size(120, 13);
            this.ppkFileLabel.TabIndex = 0;
            this.ppkFileLabel.Text = "PPK &File Location:";
            // 
            // openPpkButton
            // 
            this.openPpkButton.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
            this.openPpkButton.Location = new System.Drawing.Point(493, 45);
            this.openPpkButton.Name = "openPpkButton";
            this.openPpkButton.Size = new System.Drawing.Size(75, 23);
            this.openPpkButton.TabIndex = 6;
            this.openPpkButton.Text = "Op&en";
            this.openPpkButton.Click += new System.EventHandler(this.OpenButton_Click);
            // 
            // ppkPathTextBox
            // 
            this.ppkPathTextBox.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.ppkPathTextBox.Location = new System.Drawing.Point(132, 18);
            this.ppkPathTextBox.Name = "ppkPathTextBox";
            this.ppkPathTextBox.Size = new System.Drawing.Size(355, 20);
            this.ppkPathTextBox.TabIndex = 1;
            this.ppkPathTextBox.TextChanged += new System.EventHandler(this.PpkPath_TextChanged);
            // 
            // browsePpkButton
            // 
            this.browsePpkButton.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
            this.browsePpkButton.Location = new System.Drawing.Point(493, 16);
            this.browsePpkButton.Name = "browsePpkButton";
            this.browsePpkButton.Size = new System.Drawing.Size(75, 23);
            this.browsePpkButton.TabIndex = 2;
            this.browsePpkButton.Text = "&Browse...";
            this.browsePpkButton.Click += new System.EventHandler(this.BrowseButton_Click);
            // 
            // ppkKeyGroup
            // 
            this.ppkKeyGroup.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.ppkKeyGroup.Controls.Add(this.ppkKeyDataTextBox);
            this.ppkKeyGroup.Location = new System.Drawing.Point(3, 83);
            this.ppkKeyGroup.Name = "ppkKeyGroup";
            this.ppkKeyGroup.Size = new System.Drawing.Size(574, 204);
            this.ppkKeyGroup.TabIndex = 1;
            this.ppkKeyGroup.TabStop = false;
            this.ppkKeyGroup.Text = "PEM-Encoded Key";
            // 
            // ppkKeyDataTextBox
            // 
            this.ppkKeyDataTextBox.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.ppkKeyDataTextBox.Font = new System.Drawing.Font("Courier New", 8.25F);
            this.ppkKeyDataTextBox.Location = new System.Drawing.Point(6, 19);
            this.ppkKeyDataTextBox.Multiline = true;
            this.ppkKeyDataTextBox.Name = "ppkKeyDataTextBox";
            this.ppkKeyDataTextBox.ScrollBars = System.Windows.Forms.ScrollBars.Both;
            this.ppkKeyDataTextBox.Size = new System.Drawing.Size(562, 179);
            this.ppkKeyDataTextBox.TabIndex = 0;
            // 
            // publicKeyTab
            // 
            this.publicKeyTab.Controls.Add( this.publicKeyDataGroup );
            this.publicKeyTab.Controls.Add( this.publicKeyFileGroup );
            this.publicKeyTab.Location = new System.Drawing.Point(4, 22);
            this.publicKeyTab.Name = "publicKeyTab";
            this.publicKeyTab.Size = new System.Drawing.Size(580, 290);
            this.publicKeyTab.TabIndex = 4;
            this.publicKeyTab.Text = "Public Key / Certificate";
            // 
            // publicKeyDataGroup
            // 
            this.publicKeyDataGroup.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.publicKeyDataGroup.Controls.Add( this.publicKeyDataTextBox );
            this.publicKeyDataGroup.Location = new System.Drawing.Point(3, 55);
            this.publicKeyDataGroup.Name = "publicKeyDataGroup";
            this.publicKeyDataGroup.Size = new System.Drawing.Size(574, 232);
            this.publicKeyDataGroup.TabIndex = 1;
            this.publicKeyDataGroup.TabStop = false;
            this.publicKeyDataGroup.Text = "Public Key Data";
            // 
            // publicKeyDataTextBox
            // 
            this.publicKeyDataTextBox.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.publicKeyDataTextBox.Font = new System.Drawing.Font("Courier New", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.publicKeyDataTextBox.Location = new System.Drawing.Point(6, 19);
            this.publicKeyDataTextBox.Multiline = true;
            this.publicKeyDataTextBox.Name = "publicKeyDataTextBox";
            this.publicKeyDataTextBox.ScrollBars = System.Windows.Forms.ScrollBars.Both;
            this.publicKeyDataTextBox.Size = new System.Drawing.Size(562, 207);
            this.publicKeyDataTextBox.TabIndex = 0;
            this.publicKeyDataTextBox.ModifiedChanged += new System.EventHandler(this.PublicKeyData_ModifiedChanged);
            // 
            // publicKeyFileGroup
            // 
            this.publicKeyFileGroup.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.publicKeyFileGroup.Controls.Add( this.openPublicKeyButton );
            this.publicKeyFileGroup.Controls.Add(this.publicKeyPathTextBox);
            this.publicKeyFileGroup.Controls.Add( this.browsePublicKeyButton );
            this.publicKeyFileGroup.Location = new System.Drawing.Point(3, 3);
            this.publicKeyFileGroup.Name = "publicKeyFileGroup";
            this.publicKeyFileGroup.Size = new System.Drawing.Size(574, 46);
            this.publicKeyFileGroup.TabIndex = 0;
            this.publicKeyFileGroup.TabStop = false;
            this.publicKeyFileGroup.Text = "Public Key";
            // 
            // openPublicKeyButton
            // 
            this.openPublicKeyButton.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
            this.openPublicKeyButton.Location = new System.Drawing.Point(493, 17);
            this.openPublicKeyButton.Name = "openPublicKeyButton";
            this.openPublicKeyButton.Size = new System.Drawing.Size(75, 23);
            this.openPublicKeyButton.TabIndex = 2;
            this.openPublicKeyButton.Text = "Op&en";
            this.openPublicKeyButton.Click += new System.EventHandler(this.OpenButton_Click);
            // 
            // publicKeyPathTextBox
            // 
            this.publicKeyPathTextBox.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.publicKeyPathTextBox.Location = new System.Drawing.Point(6, 19);
            this.publicKeyPathTextBox.Name = "publicKeyPathTextBox";
            this.publicKeyPathTextBox.Size = new System.Drawing.Size(400, 20);
            this.publicKeyPathTextBox.TabIndex = 0;
            // 
            // browsePublicKeyButton
            // 
            this.browsePublicKeyButton.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
            this.browsePublicKeyButton.Location = new System.Drawing.Point(412, 17);
            this.browsePublicKeyButton.Name = "browsePublicKeyButton";
            this.browsePublicKeyButton.Size = new System.Drawing.Size(75, 23);
            this.browsePublicKeyButton.TabIndex = 1;
            this.browsePublicKeyButton.Text = "&Browse...";
            this.browsePublicKeyButton.Click += new System.EventHandler(this.BrowseButton_Click);
            // 
            // sshPublicKeyTab
            // 
            this.sshPublicKeyTab.Controls.Add( this.sshKeyFileGroup );
            this.sshPublicKeyTab.Controls.Add( this.sshKeyDataGroup );
            this.sshPublicKeyTab.Location = new System.Drawing.Point(4, 22);
            this.sshPublicKeyTab.Name = "sshPublicKeyTab";
            this.sshPublicKeyTab.Size = new System.Drawing.Size(580, 290);
            this.sshPublicKeyTab.TabIndex = 5;
            this.sshPublicKeyTab.Text = "SSH Public Key";
            // 
            // sshKeyFileGroup
            // 
            this.sshKeyFileGroup.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.sshKeyFileGroup.Controls.Add(this.openSshKeyButton);
            this.sshKeyFileGroup.Controls.Add(this.sshKeyPathTextBox);
            this.sshKeyFileGroup.Controls.Add(this.browseSshKeyButton);
            this.sshKeyFileGroup.Location = new System.Drawing.Point(3, 3);
            this.sshKeyFileGroup.Name = "sshKeyFileGroup";
            this.sshKeyFileGroup.Size = new System.Drawing.Size(574, 46);
            this.sshKeyFileGroup.TabIndex = 0;
            this.sshKeyFileGroup.TabStop = false;
            this.sshKeyFileGroup.Text = "SSH Public Key";
            // 
            // openSshKeyButton
            // 
            this.openSshKeyButton.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
            this.openSshKeyButton.Location = new System.Drawing.Point(493, 17);
            this.openSshKeyButton.Name = "openSshKeyButton";
            this.openSshKeyButton.Size = new System.Drawing.Size(75, 23);
            this.openSshKeyButton.TabIndex = 2;
            this.openSshKeyButton.Text = "Op&en";
            this.openSshKeyButton.Click += new System.EventHandler(this.OpenButton_Click);
            // 
            // sshKeyPathTextBox
            // 
            this.sshKeyPathTextBox.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.sshKeyPathTextBox.Location = new System.Drawing.Point(6, 19);
            this.sshKeyPathTextBox.Name = "sshKeyPathTextBox";
            this.sshKeyPathTextBox.Size = new System.Drawing.Size(400, 20);
            this.sshKeyPathTextBox.TabIndex = 0;
            // 
            // browseSshKeyButton
            // 
            this.browseSshKeyButton.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
            this.browseSshKeyButton.Location = new System.Drawing.Point(412, 17);
            this.browseSshKeyButton.Name = "browseSshKeyButton";
            this.browseSshKeyButton.Size = new System.Drawing.Size(75, 23);
            this.browseSshKeyButton.TabIndex = 1;
            this.browseSshKeyButton.Text = "&Browse...";
            this.browseSshKeyButton.Click += new System.EventHandler(this.BrowseButton_Click);
            // 
            // sshKeyDataGroup
            // 
            this.sshKeyDataGroup.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.sshKeyDataGroup.Controls.Add(this.sshKeyDataTextBox);
            this.sshKeyDataGroup.Location = new System.Drawing.Point(3, 55);
            this.sshKeyDataGroup.Name = "sshKeyDataGroup";
            this.sshKeyDataGroup.Size = new System.Drawing.Size(574, 232);
            this.sshKeyDataGroup.TabIndex = 1;
            this.sshKeyDataGroup.TabStop = false;
            this.sshKeyDataGroup.Text = "SSH Public Key Data";
            // 
            // sshKeyDataTextBox
            // 
            this.sshKeyDataTextBox.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.sshKeyDataTextBox.Font = new System.Drawing.Font("Courier New", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.sshKeyDataTextBox.Location = new System.Drawing.Point(6, 19);
            this.sshKeyDataTextBox.Multiline = true;
            this.sshKeyDataTextBox.Name = "sshKeyDataTextBox";
            this.sshKeyDataTextBox.ScrollBars = System.Windows.Forms.ScrollBars.Both;
            this.sshKeyDataTextBox.Size = new System.Drawing.Size(562, 207);
            this.sshKeyDataTextBox.TabIndex = 0;
            this.sshKeyDataTextBox.ModifiedChanged += new System.EventHandler(this.SshKeyData_ModifiedChanged);
            // 
            // keyFileTab
            // 
            this.keyFileTab.Controls.Add( this.keyFileGroup );
            this.keyFileTab.Controls.Add( this.keyDataGroup );
            this.keyFileTab.Location = new System.Drawing.Point(4, 22);
            this.keyFileTab.Name = "keyFileTab";
            this.keyFileTab.Size = new System.Drawing.Size(580, 290);
            this.keyFileTab.TabIndex = 6;
            this.keyFileTab.Text = "Key File";
            // 
            // keyFileGroup
            // 
            this.keyFileGroup.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.keyFileGroup.Controls.Add(this.keyFileShowPasswordCheck);
            this.keyFileGroup.Controls.Add(this.keyFileDescriptionLabel);
            this.keyFileGroup.Controls.Add(this.keyFilePasswordLabel);
            this.keyFileGroup.Controls.Add(this.keyFilePasswordTextBox);
            this.keyFileGroup.Controls.Add(this.keyFileLabel);
            this.keyFileGroup.Controls.Add(this.openKeyFileButton);
            this.keyFileGroup.Controls.Add(this.keyFilePathTextBox);
            this.keyFileGroup.Controls.Add(this.browseKeyFileButton);
            this.keyFileGroup.Location = new System.Drawing.Point(3, 3);
            this.keyFileGroup.Name = "keyFileGroup";
            this.keyFileGroup.Size = new System.Drawing.Size(574, 105);
            this.keyFileGroup.TabIndex = 0;
            this.keyFileGroup.TabStop = false;
            this.keyFileGroup.Text = "Key File";
            // 
            // keyFileShowPasswordCheck
            // 
            this.keyFileShowPasswordCheck.AutoSize = true;
            this.keyFileShowPasswordCheck.Location = new System.Drawing.Point(385, 79);
            this.keyFileShowPasswordCheck.Name = "keyFileShowPasswordCheck";
            this.keyFileShowPasswordCheck.Size = new System.Drawing.Size(102, 17);
            this.keyFileShowPasswordCheck.TabIndex = 3;
            this.keyFileShowPasswordCheck.Text = "S&how Password";
            this.keyFileShowPasswordCheck.UseVisualStyleBackColor = true;
            this.keyFileShowPasswordCheck.CheckedChanged += new System.EventHandler( this.ShowPasswordCheck_CheckedChanged );
            // 
            // keyFileDescriptionLabel
            // 
            this.keyFileDescriptionLabel.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.keyFileDescriptionLabel.ForeColor = System.Drawing.SystemColors.ControlText;
            this.keyFileDescriptionLabel.Location = new System.Drawing.Point(6, 16);
            this.keyFileDescriptionLabel.Name = "keyFileDescriptionLabel";
            this.keyFileDescriptionLabel.Size = new System.Drawing.Size(562, 26);
            this.keyFileDescriptionLabel.TabIndex = 6;
            this.keyFileDescriptionLabel.Text = "Use the Browse button below to select a private key file. Key files of all standard formats are supported including: PFX, PPK, OpenSSH, PEM, etc. After selecting a file enter the password (if any) and press Open to load the key.";
            // 
            // keyFilePasswordLabel
            // 
            this.keyFilePasswordLabel.Location = new System.Drawing.Point(6, 80);
            this.keyFilePasswordLabel.Name = "keyFilePasswordLabel";
            this.keyFilePasswordLabel.Size = new System.Drawing.Size(120, 13);
            this.keyFilePasswordLabel.TabIndex = 3;
            this.keyFilePasswordLabel.Text = "&Password (Optional):";
            // 
            // keyFilePasswordTextBox
            // 
            this.keyFilePasswordTextBox.Location = new System.Drawing.Point(132, 77);
            this.keyFilePasswordTextBox.Name = "keyFilePasswordTextBox";
            this.keyFilePasswordTextBox.Size = new System.Drawing.Size(200, 20);
            this.keyFilePasswordTextBox.TabIndex = 2;
            this.keyFilePasswordTextBox.UseSystemPasswordChar = true;
            // 
            // keyFileLabel
            // 
            this.keyFileLabel.Location = new System.Drawing.Point(6, 51);
            this.keyFileLabel.Name = "keyFileLabel";
            this.keyFileLabel.Size = new System.Drawing.Size(120, 13);
            this.keyFileLabel.TabIndex = 0;
            this.keyFileLabel.Text = "&File Location:";
            // 
            // openKeyFileButton
            // 
            this.openKeyFileButton.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
            this.openKeyFileButton.Location = new System.Drawing.Point(493, 75);
            this.openKeyFileButton.Name = "openKeyFileButton";
            this.openKeyFileButton.Size = new System.Drawing.Size(75, 23);
            this.openKeyFileButton.TabIndex = 4;
            this.openKeyFileButton.Text = "Op&en";
            this.openKeyFileButton.Click += new System.EventHandler(this.OpenButton_Click);
            // 
            // keyFilePathTextBox
            // 
            this.keyFilePathTextBox.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.keyFilePathTextBox.Location = new System.Drawing.Point(132, 48);
            this.keyFilePathTextBox.Name = "keyFilePathTextBox";
            this.keyFilePathTextBox.Size = new System.Drawing.Size(355, 20);
            this.keyFilePathTextBox.TabIndex = 0;
            this.keyFilePathTextBox.TextChanged += new System.EventHandler(this.KeyFilePath_TextChanged);
            // 
            // browseKeyFileButton
            // 
            this.browseKeyFileButton.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
            this.browseKeyFileButton.Location = new System.Drawing.Point(493, 46);
            this.browseKeyFileButton.Name = "browseKeyFileButton";
            this.browseKeyFileButton.Size = new System.Drawing.Size(75, 23);
            this.browseKeyFileButton.TabIndex = 1;
            this.browseKeyFileButton.Text = "&Browse...";
            this.browseKeyFileButton.Click += new System.EventHandler(this.BrowseButton_Click);
            // 
            // keyDataGroup
            // 
            this.keyDataGroup.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.keyDataGroup.Controls.Add(this.keyFormatLabel);
            this.keyDataGroup.Controls.Add(this.keyFormatTextBox);
            this.keyDataGroup.Controls.Add(this.keyDataTextBox);
            this.keyDataGroup.Location = new System.Drawing.Point(3, 114);
            this.keyDataGroup.Name = "keyDataGroup";
            this.keyDataGroup.Size = new System.Drawing.Size(574, 173);
            this.keyDataGroup.TabIndex = 1;
            this.keyDataGroup.TabStop = false;
            this.keyDataGroup.Text = "Key Data";
            // 
            // keyFormatLabel
            // 
            this.keyFormatLabel.Location = new System.Drawing.Point(6, 16);
            this.keyFormatLabel.Name = "keyFormatLabel";
            this.keyFormatLabel.Size = new System.Drawing.Size(120, 13);
            this.keyFormatLabel.TabIndex = 1;
            this.keyFormatLabel.Text = "Key Format :";
            // 
            // keyFormatTextBox
            // 
            this.keyFormatTextBox.Location = new System.Drawing.Point(132, 13);
            this.keyFormatTextBox.Name = "keyFormatTextBox";
            this.keyFormatTextBox.ReadOnly = true;
            this.keyFormatTextBox.Size = new System.Drawing.Size(200, 20);
            this.keyFormatTextBox.TabIndex = 2;
            // 
            // keyDataTextBox
            // 
            this.keyDataTextBox.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.keyDataTextBox.Font = new System.Drawing.Font("Courier New", 8.25F);
            this.keyDataTextBox.Location = new System.Drawing.Point(6, 39);
            this.keyDataTextBox.Multiline = true;
            this.keyDataTextBox.Name = "keyDataTextBox";
            this.keyDataTextBox.ScrollBars = System.Windows.Forms.ScrollBars.Both;
            this.keyDataTextBox.Size = new System.Drawing.Size(562, 128);
            this.keyDataTextBox.TabIndex = 4;
            // 
            // securityKeyTab
            // 
            this.securityKeyTab.Controls.Add( this.securityKeyGroup );
            this.securityKeyTab.Controls.Add( this.securityKeyDataGroup );
            this.securityKeyTab.Location = new System.Drawing.Point(4, 22);
            this.securityKeyTab.Name = "securityKeyTab";
            this.securityKeyTab.Size = new System.Drawing.Size(580, 290);
            this.securityKeyTab.TabIndex = 6;
            this.securityKeyTab.Text = "Security Key";
            // 
            // securityKeyGroup
            // 
            this.securityKeyGroup.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.securityKeyGroup.Controls.Add(this.pkcs11LibraryLabel);
            this.securityKeyGroup.Controls.Add(this.pkcs11LibraryTextBox);
            this.securityKeyGroup.Controls.Add(this.browsePkcs11Button);
            this.securityKeyGroup.Controls.Add(this.securityKeyLabel);
            this.securityKeyGroup.Controls.Add(this.securityKeySlotCombo);
            this.securityKeyGroup.Controls.Add(this.pinLabel);
            this.securityKeyGroup.Controls.Add(this.pinTextBox);
            this.securityKeyGroup.Controls.Add(this.openSecurityKeyButton);
            this.securityKeyGroup.Location = new System.Drawing.Point(3, 3);
            this.securityKeyGroup.Name = "securityKeyGroup";
            this.securityKeyGroup.Size = new System.Drawing.Size(574, 105);
            this.securityKeyGroup.TabIndex = 0;
            this.securityKeyGroup.TabStop = false;
            this.securityKeyGroup.Text = "Security Key";
            // 
            // pkcs11LibraryLabel
            // 
            this.pkcs11LibraryLabel.Location = new System.Drawing.Point(6, 21);
            this.pkcs11LibraryLabel.Name = "pkcs11LibraryLabel";
            this.pkcs11LibraryLabel.Size = new System.Drawing.Size(130, 13);
            this.pkcs11LibraryLabel.TabIndex = 0;
            this.pkcs11LibraryLabel.Text = "PKCS#11 &Library:";
            // 
            // pkcs11LibraryTextBox
            // 
            this.pkcs11LibraryTextBox.Location = new System.Drawing.Point(140, 18);
            this.pkcs11LibraryTextBox.Name = "pkcs11LibraryTextBox";
            this.pkcs11LibraryTextBox.Size = new System.Drawing.Size(347, 20);
            this.pkcs11LibraryTextBox.TabIndex = 1;
            this.pkcs11LibraryTextBox.TextChanged += new System.EventHandler(this.Pkcs11Library_TextChanged);
            // 
            // browsePkcs11Button
            // 
            this.browsePkcs11Button.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
            this.browsePkcs11Button.Location = new System.Drawing.Point(493, 16);
            this.browsePkcs11Button.Name = "browsePkcs11Button";
            this.browsePkcs11Button.Size = new System.Drawing.Size(75, 23);
            this.browsePkcs11Button.TabIndex = 2;
            this.browsePkcs11Button.Text = "&Browse...";
            this.browsePkcs11Button.Click += new System.EventHandler(this.BrowseButton_Click);
            // 
            // securityKeyLabel
            // 
            this.securityKeyLabel.Location = new System.Drawing.Point(6, 51);
            this.securityKeyLabel.Name = "securityKeyLabel";
            this.securityKeyLabel.Size = new System.Drawing.Size(130, 13);
            this.securityKeyLabel.TabIndex = 0;
            this.securityKeyLabel.Text = "Security Key (PKCS #11)";
            // 
            // securityKeySlotCombo
            // 
            this.securityKeySlotCombo.Location = new System.Drawing.Point(140, 48);
            this.securityKeySlotCombo.Name = "securityKeySlotCombo";
            this.securityKeySlotCombo.Size = new System.Drawing.Size(347, 20);
            this.securityKeySlotCombo.TabIndex = 1;
            this.securityKeySlotCombo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.securityKeySlotCombo.Items.Add( "(No security key found)" );
            this.securityKeySlotCombo.SelectedIndex = 0;
            this.securityKeySlotCombo.Enabled = false;
            // 
            // pinLabel
            // 
            this.pinLabel.Location = new System.Drawing.Point(6, 81);
            this.pinLabel.Name = "pinLabel";
            this.pinLabel.Size = new System.Drawing.Size(130, 13);
            this.pinLabel.TabIndex = 0;
            this.pinLabel.Text = "&PIN:";
            // 
            // pinTextBox
            // 
            this.pinTextBox.Location = new System.Drawing.Point(140, 78);
            this.pinTextBox.Name = "pinTextBox";
            this.pinTextBox.Size = new System.Drawing.Size(347, 20);
            this.pinTextBox.UseSystemPasswordChar = true;
            this.pinTextBox.TabIndex = 1;
            this.pinTextBox.Enabled = false;
            // 
            // openSecurityKeyButton
            // 
            this.openSecurityKeyButton.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
            this.openSecurityKeyButton.Location = new System.Drawing.Point(493, 76);
            this.openSecurityKeyButton.Name = "bBrowsePKCS11Lib";
            this.openSecurityKeyButton.Size = new System.Drawing.Size(75, 23);
            this.openSecurityKeyButton.TabIndex = 2;
            this.openSecurityKeyButton.Text = "&Open";
            this.openSecurityKeyButton.Enabled = false;
            this.openSecurityKeyButton.Click += new System.EventHandler(this.OpenSecurityKeyButton_Click);
            // 
            // securityKeyDataGroup
            // 
            this.securityKeyDataGroup.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.securityKeyDataGroup.Controls.Add(this.securityKeyCertList);
            this.securityKeyDataGroup.Location = new System.Drawing.Point(3, 110);
            this.securityKeyDataGroup.Name = "gbSecurityKeyData";
            this.securityKeyDataGroup.Size = new System.Drawing.Size(574, 184);
            this.securityKeyDataGroup.TabIndex = 1;
            this.securityKeyDataGroup.TabStop = false;
            this.securityKeyDataGroup.Text = "Certificates";
            // 
            // securityKeyCertList
            // 
            this.securityKeyCertList.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.securityKeyCertList.Columns.AddRange( new System.Windows.Forms.ColumnHeader[] {
											this.securityKeyIssuedToColumn,
											this.securityKeyIssuedByColumn,
											this.securityKeyExpirationColumn,
											this.securityKeyThumbprintColumn} );
            this.securityKeyCertList.FullRowSelect = true;
            this.securityKeyCertList.HideSelection = false;
            this.securityKeyCertList.Location = new System.Drawing.Point(6, 19);
            this.securityKeyCertList.MultiSelect = false;
            this.securityKeyCertList.Name = "securityKeyCertList";
            this.securityKeyCertList.Size = new System.Drawing.Size(562, 156);
            this.securityKeyCertList.TabIndex = 0;
            this.securityKeyCertList.UseCompatibleStateImageBehavior = false;
            this.securityKeyCertList.View = System.Windows.Forms.View.Details;
            this.securityKeyCertList.Click += new System.EventHandler(this.CertList_Click);
            // 
            // securityKeyIssuedToColumn
            // 
            this.securityKeyIssuedToColumn.Text = "Issued To";
            this.securityKeyIssuedToColumn.Width = 178;
            // 
            // securityKeyIssuedByColumn
            // 
            this.securityKeyIssuedByColumn.Text = "Issued By";
            this.securityKeyIssuedByColumn.Width = 178;
            // 
            // securityKeyExpirationColumn
            // 
            this.securityKeyExpirationColumn.Text = "Expiration Date";
            this.securityKeyExpirationColumn.Width = 85;
            // 
            // securityKeyThumbprintColumn
            // 
            this.securityKeyThumbprintColumn.Text = "Thumbprint";
            this.securityKeyThumbprintColumn.Width = 120;
            // 
            // KeySelectorForm2
            // 
            this.AcceptButton = this.okButton;
            this.CancelButton = this.cancelButton;
            this.ClientSize = new System.Drawing.Size(612, 369);
            this.Controls.Add( this.mainTabs );
            this.Controls.Add( this.okButton );
            this.Controls.Add( this.clearButton );
            this.Controls.Add( this.cancelButton );
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Name = "KeySelectorForm2";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Select a Public Key or Certificate";
            this.mainTabs.ResumeLayout(false);
            this.systemStoreTab.ResumeLayout(false);
            this.systemCertificatesGroup.ResumeLayout(false);
            this.systemStoreGroup.ResumeLayout(false);
            this.userStoreTab.ResumeLayout(false);
            this.userAccountGroup.ResumeLayout(false);
            this.userCertificatesGroup.ResumeLayout(false);
            this.userStoreGroup.ResumeLayout(false);
            this.pfxFileTab.ResumeLayout(false);
            this.pfxCertificatesGroup.ResumeLayout(false);
            this.pfxFileGroup.ResumeLayout(false);
            this.pfxFileGroup.PerformLayout();
            this.pemFileTab.ResumeLayout(false);
            this.pemFileGroup.ResumeLayout(false);
            this.pemFileGroup.PerformLayout();
            this.pemKeyGroup.ResumeLayout(false);
            this.pemKeyGroup.PerformLayout();
            this.ppkFileTab.ResumeLayout(false);
            this.ppkFileGroup.ResumeLayout(false);
            this.ppkFileGroup.PerformLayout();
            this.ppkKeyGroup.ResumeLayout(false);
            this.ppkKeyGroup.PerformLayout();
            this.publicKeyTab.ResumeLayout(false);
            this.publicKeyDataGroup.ResumeLayout(false);
            this.publicKeyDataGroup.PerformLayout();
            this.publicKeyFileGroup.ResumeLayout(false);
            this.publicKeyFileGroup.PerformLayout();
            this.sshPublicKeyTab.ResumeLayout(false);
            this.sshKeyFileGroup.ResumeLayout(false);
            this.sshKeyFileGroup.PerformLayout();
            this.sshKeyDataGroup.ResumeLayout(false);
            this.sshKeyDataGroup.PerformLayout();
            this.keyFileTab.ResumeLayout(false);
            this.keyFileGroup.ResumeLayout(false);
            this.keyFileGroup.PerformLayout();
            this.keyDataGroup.ResumeLayout(false);
            this.keyDataGroup.PerformLayout();
            this.ResumeLayout(false);

		}

		/// <summary>
		/// Clears the selections in three lists and the four path boxes, then nulls every tab's
		/// Tag, so UpdateSelection disables OK and Clear: the path boxes are now empty and
		/// File.Exists("") is false.
		/// </summary>
		private void ClearButton_Click(object sender, System.EventArgs e)
		{
			systemCertList.SelectedItems.Clear();
			userCertList.SelectedItems.Clear();
			pfxCertList.SelectedItems.Clear();
			
			// Each assignment raises that box's TextChanged handler, which also resets its
			// password and key data.
			this.pfxPathTextBox.Text = pemPathTextBox.Text = ppkPathTextBox.Text = keyFilePathTextBox.Text = "";
			
			for(int index = 0; index < this.mainTabs.TabCount; index++)
				this.mainTabs.TabPages[index].Tag = null;
			
			UpdateSelection();
		}

		/// <summary>
		/// OK can be enabled with no selection while a file path exists; in that case the current
		/// tab's Open handler loads the file before closing. If that load fails, its error box is
		/// shown and selectedCertificate stays null.
		/// </summary>
		private void OkButton_Click(object sender, System.EventArgs e)
		{
			if(this.selectedCertificate == null)
			{
				if(this.mainTabs.SelectedTab == this.pemFileTab) OpenButton_Click(this.openPemButton, null);
				else if(this.mainTabs.SelectedTab == this.ppkFileTab) OpenButton_Click(this.openPpkButton, null);
				else if(this.mainTabs.SelectedTab == this.pfxFileTab) OpenButton_Click(this.openPfxButton, null);
				else if(this.mainTabs.SelectedTab == this.publicKeyTab) OpenButton_Click(this.openPublicKeyButton, null);
				else if(this.mainTabs.SelectedTab == this.sshPublicKeyTab) OpenButton_Click(this.openSshKeyButton, null);
				else if(this.mainTabs.SelectedTab == this.keyFileTab) OpenButton_Click(this.openKeyFileButton, null);
			}

			DialogResult = DialogResult.OK;
		}

		/// <summary>
		/// The DesignMode guard keeps the designer from touching the session. The store tabs are
		/// reloaded, and choosing the first store clears their list, so the pick remembered in the
		/// tab's Tag is matched again afterwards.
		/// </summary>
		private async void MainTabs_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			if(!this.DesignMode)
			{
				if(this.mainTabs.SelectedTab == this.systemStoreTab)
				{
					await LoadStoresAsync(1, this.systemStoreCombo);
					// Tag holds the pick made before the reload; SelectCertificate looks for it
					// among the fresh rows.
					SelectCertificate(this.systemCertList, this.systemStoreTab.Tag as Certificate2);
				}
				else if(this.mainTabs.SelectedTab == this.userStoreTab)
				{
					await LoadUserStoresAsync();

					SelectCertificate(this.userCertList, this.userStoreTab.Tag as Certificate2);
				}
				else if(this.mainTabs.SelectedTab == this.pfxFileTab) SelectCertificate(this.pfxCertList, this.pfxFileTab.Tag as Certificate2);

				UpdateSelection();
			}
		}

		void ICryptoEvents.FireCertChain(byte[] certEncoded, string certSubject, string certIssuer, string certSerialNumber, int trustStatus, int trustFlags) {
		}

		/// <summary>
		/// When session.l() is 20, the same value the security key path passes to session.p, the
		/// record takes certEncoded in place of session.e().
		/// </summary>
		void ICryptoEvents.FireCertList(byte[] certEncoded, string certSubject, string certIssuer, string certSerialNumber, bool hasPrivateKey) 
		{
			if(!isPrivateKeySelector || hasPrivateKey)
			{
				if(session.l() == 20)
				{
					certificates.Add(new CertificateRecord(session.l(), certEncoded, session.r(), certEncoded));
				}
				else
				{
					certificates.Add(new CertificateRecord(session.l(), session.e(), session.r(), certEncoded));
				}
			}
		}

		void ICryptoEvents.FireKeyList(string keyName, int keyType, string algorithm, int keyLength) {
		}

		void ICryptoEvents.FireError(int errorCode, string description) {
		}

		void ICryptoEvents.FireStoreList(string certStore)
		{
			// Collected here and read by LoadStoresAsync once the listing call returns.
			this.stores.Add(certStore);
		}

		void ICryptoEvents.FireLog(int logLevel, string message, string logType) {
		}

		/// <summary>
		/// Gets or sets the selected certificate or key; null when nothing is selected.
		/// </summary>
		protected Certificate2 SelectedKey
		{
			get { return this.selectedCertificate; }
			// Works in two passes: the first switch picks the tab from value.e(), the tab handler
			// reloads lists, and the second switch reloads the source into that tab. For example,
			// 2 opens the PFX tab and LoadPfx reopens the file with the stored password. Values
			// absent from both switches leave the tab unchanged and load nothing. null falls back
			// to the system store tab.
			set
			{
				try
				{
					if(value != null)
					{
						switch(value.e())
						{
							case 0: this.mainTabs.SelectedTab = userStoreTab; break;
							case 1: this.mainTabs.SelectedTab = this.systemStoreTab; break;
							case 2: this.mainTabs.SelectedTab = this.pfxFileTab; break;
							case 6: this.mainTabs.SelectedTab = this.pemFileTab; break;
							case 14: this.mainTabs.SelectedTab = this.ppkFileTab; break;
							case 8:
							case 9: this.mainTabs.SelectedTab = this.publicKeyTab; break;
							case 10:
							case 13: this.mainTabs.SelectedTab = this.sshPublicKeyTab; break;
							case 20: this.mainTabs.SelectedTab = this.securityKeyTab; break;
						}
					}
					else
					{
						this.mainTabs.SelectedTab = this.systemStoreTab;
					}


					// LoadStoresAsync has no await inside, so this async call finishes
					// synchronously and the lists are filled before the second switch selects in
					// them.
					MainTabs_SelectedIndexChanged(null, null);

					if(value != null)
					{
						switch(value.e())
						{
							case 0: SelectCertificate(this.userCertList, value); break;
							case 1: SelectCertificate(this.systemCertList, value); break;
							case 2: LoadPfx(value); break;
							case 6: LoadPem(value); break;							
							case 14: LoadPpk(value); break;
							case 8:
							case 9: LoadPublicKey(value); break;
							case 10:
							case 13: LoadSshPublicKey(value); break;
							case 20: LoadSecurityKey(value); break;
						}
					}
				}
				catch(Exception e)
				{
					// Errors are reported to the user here rather than thrown to the caller that
					// sets the property.
					MessageBox.Show(this, e.Message, "Error Reloading Certificate", MessageBoxButtons.OK, MessageBoxIcon.Error);
				}
			}
		}

		private async System.Threading.Tasks.Task LoadUserStoresAsync()
		{
		    string domain = Environment.UserDomainName;
		    String user = Environment.UserName;

		    if (domain.Length > 0)
		    {
		        this.currentUserLabel.Text = domain + "\\" + user;
		    }
		    else
		    {
		        this.currentUserLabel.Text = user;
		    }  
		    
			await LoadStoresAsync(0, this.userStoreCombo);
		}

		/// <summary>
		/// The callers pass 0 for the user stores and 1 for the system stores. Choosing index 0
		/// raises the combo's SelectedIndexChanged, which loads that store's certificates. With no
		/// stores the combo stays empty and the list is not reloaded.
		/// </summary>
		private async System.Threading.Tasks.Task LoadStoresAsync(int storeType, ComboBox combo)
		{
			this.stores.Clear();
			combo.Items.Clear();
			
			this.session.p(storeType);
			if(storeType == 0) this.ListUserStores();
			else if(storeType == 1) this.ListSystemStores();

			foreach(string store in this.stores)
			{
				combo.Items.Add(store);
			}
			if(combo.Items.Count > 0) combo.SelectedIndex = 0;
			this.stores.Clear();

		}


		/// <summary>
		/// The store type and password are set before the store name. The name is passed as bytes
		/// from EncodingHelper2.nJ.
		/// </summary>
		private void SetStore(int storeType, string store, string password)
		{
			session.p(storeType);
			session.T(password);
			session.I(EncodingHelper2.nJ(store));
		}

		/// <summary>
		/// Store certificates are listed with an empty password.
		/// </summary>
		private void UserStoreCombo_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			//User store changed..
			SetStore(0, (string)((ComboBox)sender).SelectedItem, "");
			LoadCertificates(this.userCertList);
		}

		private void SystemStoreCombo_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			//System store changed..
			SetStore(1, (string)((ComboBox)sender).SelectedItem, "");
			LoadCertificates(this.systemCertList);
		}

		/// <summary>
		/// Clears the list and the buffer, lets ListCertificates fill the buffer through
		/// FireCertList, then builds rows in header order from record.B, M, R and x. The record
		/// goes into each row's Tag for CertList_Click and SelectCertificate.
		/// </summary>
		private void LoadCertificates(ListView list)
		{
			list.Items.Clear();
			list.Focus();
			certificates.Clear();

			ListCertificates();

			foreach(CertificateRecord record in certificates)
			{
				// Example: a PFX with three certificates shows only the first when
				// firstCertificateOnly is set.
				if(firstCertificateOnly && list == pfxCertList && list.Items.Count > 0)
				{
					break; //Store filter: firstonly
				}

				ListViewItem item = new ListViewItem();

				// A row that throws while being built, for instance on an unexpected date string,
				// is skipped and the rest still load.
				try
				{
					if(reverseNames)
					{
						item.Text = ReverseDistinguishedName(record.B());
						item.SubItems.Add(ReverseDistinguishedName(record.M()));
					}
					else
					{
						item.Text = record.B();
						item.SubItems.Add(record.M());
					}
					
					item.SubItems.Add(FormatDate(record.R()));
					item.SubItems.Add(record.x());
					item.Tag = record;
					list.Items.Add(item);
				}
				catch(Exception)
				{
					//certificate with a bad subject.. skip it
				}
			}
			certificates.Clear();
		}

		/// <summary>
		/// Splits on commas that are outside double quotes and not escaped by a backslash, trims
		/// the spaces that follow each comma, then joins the parts in reverse with ", ". For
		/// example, "CN=a, O=b, C=c" becomes "C=c, O=b, CN=a", and "CN=\"x, y\", O=b" becomes "O=b,
		/// CN=\"x, y\"". An empty name returns "".
		/// </summary>
		private string ReverseDistinguishedName(string name)
		{
			string result = "";

			//Separate params..
			System.Collections.Generic.List<string> parts = new System.Collections.Generic.List<string>();
			while(name.Length > 0)
			{
				bool inQuotes = false;
				bool commaFound = false; //comma found
				int index = 0;
				for(; index < name.Length; index++)
				{
					char ch = name[index];
					if(ch == '\\')
					{
						// Together with the loop's own increment this steps over the escaped
						// character, so "\," never splits.
						index++; //skip escaped character
						continue;
					}
					if(inQuotes)
					{
						if(ch == '"') inQuotes = false;
						continue;
					}
					else if(ch == '"')
					{
						inQuotes = true;
						continue;
					}
					else if(ch == ',')
					{
						commaFound = true;
						parts.Add(name.Substring(0, index));
						// The remainder after the comma is scanned again from its start.
						name = name.Substring(index+1).TrimStart();
						break;
					}
				}
				// With no separating comma left, the rest of the string is the last part.
				if(!commaFound)
				{
					parts.Add(name);
					name = "";
				}
			}

			//Append params
			for(int partIndex = parts.Count - 1; partIndex >= 0; partIndex--)
			{
				if(result.Length > 0) result += ", ";
				result += parts[partIndex];
			}

			return result;
		}

		/// <summary>
		/// Maps the clicked list to its tab and nulls the Tag first, so a failed load leaves
		/// nothing selected. A row's record is turned into a Certificate2 with p(), handed to
		/// session.d and stored as the tab's pick.
		/// </summary>
		private void CertList_Click(object sender, System.EventArgs e)
		{
			ListView list = sender as ListView;
			
			TabPage page = null;
			if(list == systemCertList) page = this.systemStoreTab;
			if(list == userCertList) page = this.userStoreTab;
			if(list == pfxCertList) page = this.pfxFileTab;
			if(list == securityKeyCertList) page = this.securityKeyTab;

			page.Tag = null;

			try
			{
				if(list != null && list.SelectedItems.Count > 0)
				{
					Certificate2 cert = ((CertificateRecord) list.SelectedItems[0].Tag).p();
					session.d(cert);
					page.Tag = cert;
				}
			}
			catch(Exception ex)
			{
				MessageBox.Show(this, ex.Message, "Error Loading Certificate", MessageBoxButtons.OK, MessageBoxIcon.Error);
			}

			UpdateSelection();
		}

		/// <summary>
		/// Stores cert in the tab's Tag, then looks for a row whose ne() and kx() both equal
		/// cert's. On a match the row is selected and its own instance replaces the Tag; with no
		/// match the passed cert stays in the Tag, so OK remains enabled.
		/// </summary>
		private void SelectCertificate(ListView list, Certificate2 cert)
		{
			list.SelectedItems.Clear();
			list.Focus();

			TabPage page = null;
			if(list == systemCertList) page = this.systemStoreTab;
			if(list == userCertList) page = this.userStoreTab;
			if(list == pfxCertList) page = this.pfxFileTab;

			page.Tag = cert;

			if(cert == null)
			{
				list.SelectedIndices.Clear();
				UpdateSelection();
			}
			else
			{
				//Find the item..
				foreach(ListViewItem item in list.Items)
				{
					Certificate2 itemCert = ((CertificateRecord) item.Tag).p();
					if(itemCert.ne() == cert.ne() && itemCert.kx() == cert.kx())
					{
						item.Selected = true;
						item.Focused = true;
						page.Tag = itemCert;
						break;
					}
				}

				UpdateSelection();

			}
		}

		/// <summary>
		/// Browsing for a PFX goes straight on to the password prompt by passing browsePfxButton to
		/// OpenButton_Click. The other buttons only fill in a path. The final branch handles the
		/// PEM browse button, with a filter chosen by mode.
		/// </summary>
		private void BrowseButton_Click(object sender, System.EventArgs e)
		{
			if(sender == this.browsePfxButton)
			{
				if(BrowseFile(this.pfxPathTextBox, "PFX Files (*.pfx;*.p12)|*.pfx;*.p12"))
				{
					OpenButton_Click(this.browsePfxButton, e);
				}
			}
			else if(sender == this.browsePublicKeyButton) 
			{
				BrowseFile(this.publicKeyPathTextBox, "Certificate Files (*.cer;*.der)|*.cer;*.der");
			}
			else if (sender == browseSshKeyButton)
			{
				BrowseFile(sshKeyPathTextBox, "SSH Public Key Files (*)|*");
			}
			else if (sender == browsePpkButton)
			{
				BrowseFile(ppkPathTextBox, "PuTTY Private Key Files (*.ppk)|*.ppk");
			}
			else if (sender == browsePkcs11Button)
			{
				BrowseFile(pkcs11LibraryTextBox, "PKCS#11 Library (*.dll)|*.dll");
			}
			else if (sender == browseKeyFileButton)
			{
				ShowOpenFileDialog(keyFilePathTextBox, "All Files (*.*)|*.*|PFX Files (*.pfx;*.p12)|*.pfx;*.p12|PuTTY Private Key Files (*.ppk)|*.ppk|Private Key Files (*.pem;*.priv)|*.pem;*.priv", false);
			}
			else
			{
				if(isPrivateKeySelector) BrowseFile(this.pemPathTextBox, "Private Key Files (*.pem;*.priv)|*.pem;*.priv");
				else BrowseFile(this.pemPathTextBox, "Public Key Files (*.pem;*.pub)|*.pem;*.pub|Private Key Files (*.priv)|*.priv");
			}
		}

		private bool BrowseFile(TextBox target, string filter)
		{
			return ShowOpenFileDialog(target, filter, true);
		}

		/// <summary>
		/// Copies the chosen path into target and returns true only when the user confirms the
		/// dialog.
		/// </summary>
		private bool ShowOpenFileDialog(TextBox target, string filter, bool addAllFiles)
		{
			// Adds an All Files entry after the given filter.
			if(addAllFiles) openFileDialog.Filter = filter + "|All Files (*.*)|*.*";
			if(openFileDialog.ShowDialog() == DialogResult.OK)
			{
				target.Text = openFileDialog.FileName;
				return true;
			}
			return false;
		}

		/// <summary>
		/// The path is set first because PfxPath_TextChanged clears the password, the list and the
		/// Tag. The file is then opened as store type 2 with that password, listed and matched
		/// against cert.
		/// </summary>
		private void LoadPfx(Certificate2 cert)
		{
            this.pfxPathTextBox.Text = EncodingHelper2.nP( cert.f() );

            pfxPasswordTextBox.Text = cert.d();

            SetStore( 2, this.pfxPathTextBox.Text, pfxPasswordTextBox.Text );

            LoadCertificates( this.pfxCertList );
            SelectCertificate( this.pfxCertList, cert );
			UpdateSelection();
		}

		/// <summary>
		/// The path is set before the password for the same reason as in LoadPfx. The key data box
		/// gets cert.kn(), then the EncodingHelper2.nP form of nk() on a new line when that text is
		/// not empty.
		/// </summary>
		private void LoadPem(Certificate2 cert)
		{
            this.pemPathTextBox.Text = EncodingHelper2.nP( cert.f() );

            this.pemPasswordTextBox.Text = cert.d();
			
			pemKeyDataTextBox.Text = cert.kn();
			
			string encoded = EncodingHelper2.nP(cert.nk());
			if(encoded.Length > 0) pemKeyDataTextBox.Text += "\r\n" + encoded;

			this.pemFileTab.Tag = cert;
			UpdateSelection();
		}

		private void LoadPpk(Certificate2 cert)
		{
            this.ppkPathTextBox.Text = EncodingHelper2.nP( cert.f() );

			ppkPasswordTextBox.Text = cert.d();
			
			ppkKeyDataTextBox.Text = cert.kn();
			
			string encoded = EncodingHelper2.nP(cert.nk());
			if(encoded.Length > 0) ppkKeyDataTextBox.Text += "\r\n" + encoded;

			this.ppkFileTab.Tag = cert;
			UpdateSelection();
		}

		/// <summary>
		/// ModifiedChanged fires on both transitions; only a user edit, which sets Modified true,
		/// is parsed. Empty text clears the pick. On a parse error Modified is reset so the next
		/// edit fires again.
		/// </summary>
		private void PublicKeyData_ModifiedChanged(object sender, System.EventArgs e)
		{
			if(publicKeyDataTextBox.Modified)
			{
				try
				{
					string text = publicKeyDataTextBox.Text;
					if(text.Length == 0) 
					{
						LoadPublicKey(null);
					}
					else 
					{
						LoadPublicKey(new Certificate2(EncodingHelper2.nJ(text)));
					}
				}
				catch(Exception ex)
				{
					publicKeyDataTextBox.Modified = false;
					MessageBox.Show(this, ex.Message, "Error Parsing Public Key Data", MessageBoxButtons.OK, MessageBoxIcon.Error);
				}
			}
		}

		/// <summary>
		/// When cert.e() is 8, the path box gets the text of f() and the data box the text of nk();
		/// otherwise the path is cleared and the data box shows the text of f(). Modified is reset
		/// so this programmatic write is not taken as an edit.
		/// </summary>
		private void LoadPublicKey(Certificate2 cert)
		{        
			if(cert != null)
			{
				if(cert.e() == 8)
				{
					publicKeyPathTextBox.Text = EncodingHelper2.nP(cert.f());
					publicKeyDataTextBox.Text = EncodingHelper2.nP(cert.nk());
				}
				else
				{
					publicKeyPathTextBox.Text = "";
					publicKeyDataTextBox.Text = EncodingHelper2.nP(cert.f());
				}
			}
			else
			{
				publicKeyPathTextBox.Text = "";
				publicKeyDataTextBox.Text = "";
			}

			publicKeyDataTextBox.Modified = false;
			this.publicKeyTab.Tag = cert;
			UpdateSelection();
		}

		private void SshKeyData_ModifiedChanged(object sender, System.EventArgs e)
		{
			if(sshKeyDataTextBox.Modified)
			{
				try
				{
					string text = sshKeyDataTextBox.Text;
					if(text.Length == 0) 
					{
						LoadSshPublicKey(null);
					}
					else 
					{
						// Pasted SSH text is parsed as type 10 with an empty password.
						LoadSshPublicKey(new Certificate2(10, EncodingHelper2.nJ(text), "", "*"));
					}
				}
				catch(Exception ex)
				{
					sshKeyDataTextBox.Modified = false;
					MessageBox.Show(this, ex.Message, "Error Parsing SSH Public Key Data", MessageBoxButtons.OK, MessageBoxIcon.Error);
				}
			}
		}

		/// <summary>
		/// A null cert clears both the text and the tab's pick.
		/// </summary>
		private void LoadSshPublicKey(Certificate2 cert)
		{
			if(cert != null)
			{
				sshKeyDataTextBox.Text = EncodingHelper2.nP(cert.nk());
			}
			else
			{
				sshKeyDataTextBox.Text = "";
			}

			sshKeyDataTextBox.Modified = false;
			this.sshPublicKeyTab.Tag = cert;
			UpdateSelection();
		}

		/// <summary>
		/// The file is opened as type 99 by OpenButton_Click, and the e() of the result decides the
		/// display: 2 shows a certificate summary, any other value shows the key text. The format
		/// box is written only for 2, 6 and 14 and is left as is for other values.
		/// </summary>
		private void LoadKeyFile(Certificate2 cert)
		{       
			int storeType = cert.e();

			// The path is set before the password because KeyFilePath_TextChanged resets the
			// password box.
			keyFilePathTextBox.Text = EncodingHelper2.nP(cert.f());
			keyFilePasswordTextBox.Text = cert.d();
			
			if(storeType == 2)
			{
				keyDataTextBox.Text = String.Format("Certificate Details: \r\n  Subject: {0}\r\n  Issuer: {1}\r\n  Exp Date: {2}\r\n\r\nNote: If your PFX file contains multiple certificates use the PFX tab to select the desired certificate.", cert.nB(), cert.ne(), cert.nw());
			}
			else
			{
				keyDataTextBox.Text = cert.kn();
				string encoded = EncodingHelper2.nP(cert.nk());
				if(encoded.Length > 0) keyDataTextBox.Text += ("\r\n" + encoded);
			}
			
			if(storeType == 2)
			{
				keyFormatTextBox.Text = "PFX";
			}
			else if(storeType == 6)
			{
				keyFormatTextBox.Text = "PEM";
			}
			else if(storeType == 14)
			{
				keyFormatTextBox.Text = "PPK";
			}

			this.keyFileTab.Tag = cert;
			UpdateSelection();
		}

		/// <summary>
		/// Rebuilds a saved PKCS#11 selection. The bytes of f() are written as uppercase hex, for
		/// example 0x3C as "3C". That hex and d() are passed to PKCS11ParseStore, whose ';' fields
		/// give the library path (0) and the slot id (1). The matching slot is selected, the key is
		/// opened with d() as the PIN, and the row whose thumbprint column equals kQ() is picked.
		/// Every failure ends in one message box.
		/// </summary>
		private void LoadSecurityKey(Certificate2 cert)
		{
			try
			{
				bool slotFound = false; //slot exists
				bool certFound = false; //cert exists

				byte[] store = cert.f();
				int position = 0;
				char[] hex = new char[store.Length * 2];
				for(int index = 0; index < store.Length; index++)
				{
					// The high nibble comes first: values 0 to 9 map to '0' to '9' and 10 to 15
					// map to 'A' to 'F'.
					byte nibble = (byte)(store[index] >> 4);
					hex[position++] = (char) (nibble > 9 ? nibble - 10 + 'A' : nibble + '0');
					nibble = (byte)(store[index] & 0xF);
					hex[position++] = (char) (nibble > 9 ? nibble - 10 + 'A' : nibble + '0');
				}

				string parsed = SetConfig("PKCS11ParseStore=" + new string(hex) + ";" + cert.d());
				string[] fields = parsed.Split(';');

				// Setting this text raises Pkcs11Library_TextChanged, which passes the DLL path to
				// the session before the slots are listed.
				this.pkcs11LibraryTextBox.Text = fields[0];
				FillSlots(ListSlots());
				for( int slotIndex = 0; slotIndex < this.securityKeySlotCombo.Items.Count; slotIndex++ )
				{
					string slotText = this.securityKeySlotCombo.Items[ slotIndex ] as string;
					// A slot id is the text before the first ':' of the string built by
					// FormatSlot.
					position = slotText.IndexOf(":");
					string slotId = slotText.Substring( 0, position );
					if( slotId == fields[ 1 ] )
					{
						this.securityKeySlotCombo.SelectedIndex = slotIndex;
						slotFound = true;
						break;
					}
				}
				if(!slotFound) throw new Exception("PKCS11 Slot doesn't match");

				this.pinTextBox.Text = cert.d();
				OpenSecurityKeyButton_Click(null, null);

				for(int itemIndex = 0; itemIndex < this.securityKeyCertList.Items.Count; itemIndex++)
				{
					ListViewItem item = this.securityKeyCertList.Items[itemIndex];
					if(item.SubItems[3].Text == cert.kQ())
					{
						this.securityKeyCertList.SelectedIndices.Clear();
						this.securityKeyCertList.SelectedIndices.Add(itemIndex);
						this.securityKeyTab.Tag = ((CertificateRecord) item.Tag).p();
						UpdateSelection();
						certFound = true;
						break;
					}
				}
				if(!certFound) throw new Exception("PKCS11 certificate doesn't match");
				
			}
			catch(Exception ex)
			{
				MessageBox.Show(this, "Failed to load PKCS11 certificate: " + ex.Message);
			}
		}

		/// <summary>
		/// Dispatches on the sender and opens the source with the numeric type each tab uses: 2, 6,
		/// 14, 13 and 99, or the single-argument constructor for a public key file. Any failure is
		/// shown as "Error Opening File".
		/// </summary>
		private void OpenButton_Click(object sender, System.EventArgs e)
		{
			try
			{
				if(sender == this.browsePfxButton)
				{
					PfxOpenDialog dialog = new PfxOpenDialog();
					// Keeps asking for the password until the PFX loads or the user cancels. A
					// wrong password shows an error and asks again.
					while(true)
					{
						if(DialogResult.OK == dialog.ShowDialog(this))
						{
							this.pfxPasswordTextBox.Text = dialog.H();
							this.pfxShowPasswordCheck.Checked = dialog.P();
						}
						else
						{
							return; //user cancel
						}

						try
						{
							LoadPfx(new Certificate2(2, this.pfxPathTextBox.Text, this.pfxPasswordTextBox.Text, "*"));
							break;
						}
						catch(Exception ex)
						{
							MessageBox.Show(this, ex.Message, "Error Opening PFX Certificate", MessageBoxButtons.OK, MessageBoxIcon.Error);
						}
					}
				}
				else if(sender == this.openPfxButton)
				{
					LoadPfx(new Certificate2(2, this.pfxPathTextBox.Text, this.pfxPasswordTextBox.Text, "*"));
				}
				else if(sender == this.openPemButton)
				{
					LoadPem(new Certificate2(6, this.pemPathTextBox.Text, this.pemPasswordTextBox.Text, "*"));
				}
				else if(sender == this.openPpkButton)
				{
					LoadPpk(new Certificate2(14, this.ppkPathTextBox.Text, this.ppkPasswordTextBox.Text, "*"));
				}
				else if(sender == this.openPublicKeyButton)
				{
					LoadPublicKey(new Certificate2(this.publicKeyPathTextBox.Text));
				}
				else if (sender == this.openSshKeyButton)
				{
					LoadSshPublicKey(new Certificate2(13, this.sshKeyPathTextBox.Text, "", "*"));
				}
				else if (sender == this.openKeyFileButton)
				{
					LoadKeyFile(new Certificate2(99, this.keyFilePathTextBox.Text, this.keyFilePasswordTextBox.Text, "*"));
				}
			}
			catch(Exception ex)
			{
				MessageBox.Show(this, ex.Message, "Error Opening File", MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}

		/// <summary>
		/// Example: on the PFX tab with no pick but an existing file at the typed path, OK is
		/// enabled so that OkButton_Click can open it. Clear follows OK's enabled state.
		/// </summary>
		private void UpdateSelection()
		{
			Certificate2 cert = this.mainTabs.SelectedTab.Tag as Certificate2;
			this.selectedCertificate = cert;

			okButton.Enabled = this.selectedCertificate != null;
			if(!okButton.Enabled)
			{
				if(this.mainTabs.SelectedTab == this.pfxFileTab)
					okButton.Enabled = File.Exists(this.pfxPathTextBox.Text);
				else if(this.mainTabs.SelectedTab == this.pemFileTab)
					okButton.Enabled = File.Exists(this.pemPathTextBox.Text);
				else if(this.mainTabs.SelectedTab == this.ppkFileTab)
					okButton.Enabled = File.Exists(this.ppkPathTextBox.Text);
				else if(this.mainTabs.SelectedTab == this.publicKeyTab)
					okButton.Enabled = File.Exists(this.publicKeyPathTextBox.Text);
				else if(this.mainTabs.SelectedTab == this.sshPublicKeyTab)
					okButton.Enabled = File.Exists(this.sshKeyPathTextBox.Text);
				else if(this.mainTabs.SelectedTab == this.keyFileTab)
					okButton.Enabled = File.Exists(this.keyFilePathTextBox.Text);
			}
			
			clearButton.Enabled = okButton.Enabled;
		}


		/// <summary>
		/// Passes any saved settings and the resources to the dialog. On OK, credentialStore.N
		/// receives the dialog's K() and B() and the user stores are listed again. On any error
		/// credentialStore.S() runs before the message.
		/// </summary>
		private async void ChangeUserButton_Click(object sender, System.EventArgs e)
		{
			try
			{
				using(UserChangeDialog dialog = new UserChangeDialog())
				{
					if(this.userSettings != null) dialog.R(this.userSettings);
					dialog.V(this.Resources);

					if(dialog.ShowDialog(this) == DialogResult.OK)
					{
						this.credentialStore.N(dialog.K(), dialog.B());
						await LoadUserStoresAsync();
					}
				}
			}
			catch(Exception ex)
			{
				this.credentialStore.S();
				MessageBox.Show(this, ex.Message,  "Failed User Change", MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}


		/// <summary>
		/// A checked box shows the password as plain text; unchecked masks it again.
		/// </summary>
		private void ShowPasswordCheck_CheckedChanged(object sender, System.EventArgs e)
		{
			if(sender == this.pfxShowPasswordCheck)
			{
				pfxPasswordTextBox.UseSystemPasswordChar = !this.pfxShowPasswordCheck.Checked;
			}
			else if(sender == this.pemShowPasswordCheck)
			{
				this.pemPasswordTextBox.UseSystemPasswordChar = !this.pemShowPasswordCheck.Checked;
			}
			else if(sender == this.ppkShowPasswordCheck)
			{
				ppkPasswordTextBox.UseSystemPasswordChar = !this.ppkShowPasswordCheck.Checked;
			}
			else if(sender == this.keyFileShowPasswordCheck)
			{
				this.keyFilePasswordTextBox.UseSystemPasswordChar = !this.keyFileShowPasswordCheck.Checked;
			}
		}

		/// <summary>
		/// Editing a path drops its password, key data and Tag, so a pick made from the old path
		/// cannot be confirmed under the new one.
		/// </summary>
		private void PpkPath_TextChanged(object sender, System.EventArgs e)
		{
			ppkPasswordTextBox.ResetText();
			ppkKeyDataTextBox.ResetText();
			this.ppkFileTab.Tag = null;
			UpdateSelection();
		}

		private void PemPath_TextChanged(object sender, System.EventArgs e)
		{
			this.pemPasswordTextBox.ResetText();
			pemKeyDataTextBox.ResetText();
			this.pemFileTab.Tag = null;
			UpdateSelection();
		}

		private void PfxPath_TextChanged(object sender, System.EventArgs e)
		{
			pfxPasswordTextBox.ResetText();
			this.pfxCertList.Items.Clear(); //clear cert list when path changed..
			this.pfxFileTab.Tag = null;
			UpdateSelection();
		}

		private void KeyFilePath_TextChanged(object sender, System.EventArgs e)
		{
			this.keyFilePasswordTextBox.ResetText();
			this.keyFormatTextBox.ResetText();
			this.keyDataTextBox.ResetText();
			this.keyFileTab.Tag = null;
			UpdateSelection();
		}


		/// <summary>
		/// The resource manager for Localization.
		/// </summary>
		public System.Resources.ResourceManager Resources
		{
			get { return this.resourceManager; }
		}

		/// <summary>
		/// The reply is a set of lines separated by CRLF with ';' fields; fields 0, 2, 4, 5 and 6
		/// are kept as id, description, token label, manufacturer and serial. A line with fewer
		/// than seven fields throws IndexOutOfRangeException to the caller's catch.
		/// </summary>
		private ArrayList ListSlots()
		{
			ArrayList slots = new ArrayList();
			string output = SetConfig("PKCS11ListSlots");
			
			string[] lines = output.Split(new string[]{"\r\n"}, StringSplitOptions.RemoveEmptyEntries);
			for(int index = 0; index < lines.Length; index++)
			{
				string[] fields = lines[index].Split(';');
				string slotId = fields[0];
				string slotDescription = fields[2];
				string tokenLabel = fields[4];
				string tokenManufacturer = fields[5];
				string serialNumber = fields[6];
				slots.Add( new string[]{slotId, slotDescription, tokenLabel, tokenManufacturer, serialNumber} );
			}
			return slots;
		}

		/// <summary>
		/// An empty result leaves the combo empty, and UpdateSlotControls then adds the
		/// placeholder.
		/// </summary>
		private void FillSlots(ArrayList slots)
		{
			this.securityKeySlotCombo.Items.Clear();
			foreach(string[] slot in slots)
			{
				this.securityKeySlotCombo.Items.Add(FormatSlot(slot));
			}
			if(this.securityKeySlotCombo.Items.Count > 0) this.securityKeySlotCombo.SelectedIndex = 0;
			UpdateSlotControls();
		}

		/// <summary>
		/// Example: the fields "0", "D", "L", "M", "S" become "0: L (M, s/n: S, D)". The id before
		/// ':' is what the open and restore code splits back out.
		/// </summary>
		private string FormatSlot(string[] slot)
		{
			string slotId = slot[0];
			string slotDescription = slot[1];
			string tokenLabel = slot[2];
			string tokenManufacturer = slot[3];
			string serialNumber = slot[4];
			return slotId + ": " + tokenLabel + " (" + tokenManufacturer + ", s/n: " + serialNumber + ", " + slotDescription + ")";
		}

		/// <summary>
		/// Sets session type 20, the library path as UTF-8 bytes, the PIN and the slot id taken
		/// before ':', then lists the certificates into rows as LoadCertificates does. Any
		/// exception empties the whole list.
		/// </summary>
		private void OpenSecurityKeyButton_Click(object sender, System.EventArgs e)
		{
			this.securityKeyCertList.Items.Clear();
			this.certificates.Clear();
			try
			{
				string slotId = this.securityKeySlotCombo.SelectedItem == null ? "" : ((string)this.securityKeySlotCombo.SelectedItem).Split(':')[0];

				this.session.p(20);
				this.session.I(Encoding.UTF8.GetBytes(this.pkcs11LibraryTextBox.Text));
				this.session.T(this.pinTextBox.Text);
				SetConfig("PKCS11SlotId=" + slotId);

				ListCertificates();
				foreach(CertificateRecord record in this.certificates)
				{
					ListViewItem item = new ListViewItem();
					if(this.reverseNames)
					{
						item.Text = ReverseDistinguishedName(record.B());
						item.SubItems.Add(ReverseDistinguishedName(record.M()));
					}
					else
					{
						item.Text = record.B();
						item.SubItems.Add(record.M());
					}
					item.SubItems.Add(FormatDate(record.R()));
					item.SubItems.Add(record.x());
					item.Tag = record;
					this.securityKeyCertList.Items.Add(item);                    
				}
			}
			catch(Exception ex)
			{
				this.securityKeyCertList.Items.Clear();
				string message = ex.Message;
				// A recognised CKR_PIN_* code gets a readable prefix while the original text stays
				// appended.
				if(message.Contains("CKR_PIN_INCORRECT")) message = "The specified PIN is incorrect: " + message;
				if(message.Contains("CKR_PIN_INVALID")) message = "The specified PIN contains invalid characters: " + message;
				if(message.Contains("CKR_PIN_LEN_RANGE")) message = "The specified PIN is either too long or too short: " + message;
				if(message.Contains("CKR_PIN_EXPIRED")) message = "The specified PIN is expired: " + message;
				if(message.Contains("CKR_PIN_LOCKED")) message = "An incorrect PIN has been entered too many times. The key is locked: " + message;
				MessageBox.Show(this, message);
			}
		}

		private void UpdateSlotControls()
		{
			// The placeholder keeps one item in the combo, so the timer sees a count of 1 until
			// real slots appear.
			if(this.securityKeySlotCombo.Items.Count == 0)
			{
				this.securityKeySlotCombo.Enabled = false;
				this.securityKeySlotCombo.Items.Add( "(No security key found)" );
				this.securityKeySlotCombo.SelectedIndex = 0;
				this.securityKeyCertList.Items.Clear();
				this.pinTextBox.Enabled = false;
				this.openSecurityKeyButton.Enabled = false;
				this.pinTextBox.Text = "";
			}
			else
			{
				this.securityKeySlotCombo.Enabled = true;
				this.pinTextBox.Enabled = true;
				this.openSecurityKeyButton.Enabled = true;
			}
		}

		private void Pkcs11Library_TextChanged(object sender, System.EventArgs e)
		{
			// Only a path that exists is sent, so typing part of a path does nothing.
			if(File.Exists(pkcs11LibraryTextBox.Text))
			{
				try
				{
					SetConfig("PKCS11DllPath=" + this.pkcs11LibraryTextBox.Text);
				}
				catch(Exception ex)
				{
					MessageBox.Show(this, "Invalid PKCS11 file: " + ex.Message);
				}
			}
		}

		// synchronous methods

		private void ListUserStores() {
			// Blocking on the task with ConfigureAwait(false) means the session's continuation
			// does not need the UI thread, which is blocked here waiting for it.
			this.session.Ay().ConfigureAwait(false).GetAwaiter().GetResult();
		}

		private void ListSystemStores() {
			this.session.Ar().ConfigureAwait(false).GetAwaiter().GetResult();
		}

		private void ListCertificates() {
			this.session.AP().ConfigureAwait(false).GetAwaiter().GetResult();
		}

		private string SetConfig(string setting) {
            // Returns whatever string the session gives for the setting; callers parse it
            // themselves.
            String result = this.session.M( setting ).ConfigureAwait( false ).GetAwaiter().GetResult();
			return result;
		}
	}
}
